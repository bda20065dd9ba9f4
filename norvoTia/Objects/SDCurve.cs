/*
 * Keeps a list of control vertices and derives from them a dense polyline of sampled points, which
 * most drawing, culling and point export use. Changing the order or sample count, editing a vertex
 * through the window, applying a matrix or calling Regen resamples through UpdateCurvePoints.
 * UpdateCurvePoints pads the vertices, evaluates a uniform-knot rational B-spline through
 * EvaluateNurbs and ComputeBasis, and pins both ends to the first and last vertex. Selection,
 * snapping, self-intersection and explode work on the straight control polygon instead. Serialize
 * stores the closed flag, order and sample count after the base data under a version number, and
 * Deserialize reads them back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using norvoTia.Constants;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using CullingLines;
using CurveHolders;
using Curves;
using DrawState;
using Export;
using FrustumCulling;
using Geometry5;
using Licensing3;
using NurbsGeometry;
using Resources;
using SceneObjects;

namespace norvoTia.Objects
{
    /// <summary>
    /// Registered with LicenseKeyProvider, which the static constructor checks before the type is
    /// used.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdCurve : sdBase, IUnLitSingleRender
    {
        internal SmoothSurType SmoothingType;

        #region Property

        private bool m_Closed;
        /// <summary>
        /// Sampled curve points, rebuilt from VertexList by UpdateCurvePoints or RebuildPoints;
        /// most draw calls and the cull shape read this list rather than the control vertices.
        /// </summary>
        private Point3DList m_Vertices;
        internal int OutputCount;
        /// <summary>
        /// Passed to EvaluateNurbs as its order argument, where the basis recursion runs up to this
        /// order, so the default 3 gives piecewise quadratic spans.
        /// </summary>
        internal int Degree;
        /// <summary>
        /// Sampling argument that RebuildPoints hands to the Catmull-Rom builder.
        /// </summary>
        private int N_Num;

        public List<double> knotValue;
        public List<double> weight;
        /// <summary>
        /// End tangents passed to NurbsCurve.CreateFromPoints in ComputeFit; both start as the X
        /// axis.
        /// </summary>
        private Vector3D ptendPt0, ptendPt1;

        /// <summary>
        /// Only a flag: it adds the closing segment in selection drawing, ExplodeToLines and
        /// DrawWithLimit, but UpdateCurvePoints ignores it and setting it does not resample.
        /// </summary>
        public bool Closed
        {
            get => m_Closed;
            set => m_Closed = value;
        }

        /// <summary>
        /// Negative values are ignored; any other value resamples at once.
        /// </summary>
        public int Order
        {
            get => Degree;
            set
            {
                if (value < 0)
                    return;
                Degree = value;
                UpdateCurvePoints();
            }
        }

        /// <summary>
        /// Values of 1 or less are ignored, since EvaluateNurbs steps the parameter by the span
        /// length divided by the count minus one.
        /// </summary>
        public int PointCount
        {
            get => OutputCount;
            set
            {
                if (value <= 1)
                    return;
                OutputCount = value;
                UpdateCurvePoints();
            }
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Runs license validation once, before the first instance or static member is used; a
        /// failed validation throws, leaving the type unusable.
        /// </summary>
        static sdCurve()
        {
            LicenseManager.Validate(typeof(sdCurve));
        }

        /// <summary>
        /// Starts with no vertices, so no samples exist until vertices are added and
        /// UpdateCurvePoints or Regen runs.
        /// </summary>
        public sdCurve()
        {
            m_Vertices = new Point3DList();
            OutputCount = 100;
            Degree = 3;
            N_Num = 50;
            knotValue = new List<double>();
            weight = new List<double>();
            ptendPt0 = new Vector3D(1, 0, 0);
            ptendPt1 = new Vector3D(1, 0, 0);
            VertexList = new Point3DList();
        }

        #endregion

        #region Method

        /// <summary>
        /// Builds one cull line per pair of neighbouring samples; i stops at Count - 2, so the
        /// modulo never wraps and no closing segment is added.
        /// </summary>
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape temp = new FrustumCullShape();
            for (int i = 0; i < m_Vertices.Count - 1; i++)
                temp.Lines.Add(new LineItem(m_Vertices[i], m_Vertices[(i + 1) % m_Vertices.Count]));

            return temp;
        }

        /// <summary>
        /// Reports true whatever the Closed flag holds.
        /// </summary>
        internal override bool IsSelfClosed()
        {
            return true;
        }

        /// <summary>
        /// Adds intersections of the control polygon, not the sampled curve, with another line's
        /// first two vertices or with a circle; other object kinds add nothing.
        /// </summary>
        internal override void AddSnapPointList(sdSelectBase pObj, Point3DList pList)
        {
            if (pObj is sdLine)
            {
                Point3D pt = new Point3D(0);
                var pLine = pObj as sdLine;
                for (int i = 0; i < VertexList.Count - 1; i++)
                    if (sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], pLine.VertexList[0], pLine.VertexList[1],
                            ref pt))
                        pList.Add(pt);
            }

            if (pObj is sdCircle)
            {
                var pArc = pObj as sdCircle;
                for (int i = 0; i < VertexList.Count - 1; i++) pArc.CollectLineIntersections(VertexList[i], VertexList[i + 1], pList);
            }
        }

        /// <summary>
        /// Draws each control polygon segment as a temporary sdLine so it takes part in
        /// colour-based selection; after the loop i is the last index, which the closing segment
        /// reuses.
        /// </summary>
        internal override void DrawForSelection(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            int i = 0;
            for (; i < VertexList.Count - 1; i++)
            {
                var line = new sdLine(VertexList[i], VertexList[i + 1]);
                line.DrawForSelection(rend, ColorSelectionList);
            }

            if (Closed)
            {
                var closingLine = new sdLine(VertexList[i], VertexList[0]);
                closingLine.DrawForSelection(rend, ColorSelectionList);
            }
        }

        /// <summary>
        /// Replaces Allpts with a copy of the samples; if the sample list has no backing array,
        /// Allpts is left as passed.
        /// </summary>
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            if (m_Vertices._array != null)
            {
                Allpts = new Point3D[m_Vertices.Count];
                Array.Copy(m_Vertices._array, 0, Allpts, 0, m_Vertices.Count);
            }
        }

        /// <summary>
        /// Adds two vertices per sampled segment, so 100 samples add 198.
        /// </summary>
        internal override void CountPatternVertices(ref int vertNum)
        {
            vertNum = vertNum + (m_Vertices.Count - 1) * 2;
        }

        internal override void CopyVerticesTo(Point3DList pL)
        {
            for (int i = 0; i < m_Vertices.Count; i++) pL.Add(m_Vertices[i]);
        }

        internal override int GetVertexCount()
        {
            return m_Vertices.Count;
        }

        /// <summary>
        /// Tests every pair of control polygon segments i &lt; j, adjacent ones included, and adds
        /// each planar intersection found; n vertices give (n-1)(n-2)/2 tests.
        /// </summary>
        internal void FindSelfIntersections(Point3DList pts)
        {
            var point3D = new Point3D(0);
            for (int i = 0; i < VertexList.Count - 1; i++)
            for (int j = i + 1; j < VertexList.Count - 1; j++)
                if (sdMath.LineSegmentIntersectionPlanar(VertexList[i], VertexList[i + 1], VertexList[j], VertexList[j + 1],
                        ref point3D))
                    pts.Add(point3D);
        }

        /// <summary>
        /// Adds one sdLine per control polygon segment, plus a line from the last vertex back to
        /// the first when Closed is set.
        /// </summary>
        internal void ExplodeToLines(List<sdBase> objl)
        {
            int i = 0;
            for (; i < VertexList.Count - 1; i++) objl.Add(new sdLine(VertexList[i], VertexList[i + 1]));

            if (Closed) objl.Add(new sdLine(VertexList[i], VertexList[0]));
        }

        /// <summary>
        /// These draw methods send the samples to the document's active renderer as an open
        /// polyline; the passed renderer only gets colour state or the size test, and frozen curves
        /// are skipped except in RenderOverlay and DrawWireframe.
        /// </summary>
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
                return;
            render.SetXORBackgroundColor(LineColor._colorOgl);
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void DrawColored(bool color)
        {
            IRenderer hardware = document.ActiveRenderer;
            if (Frozen) return;
            SetDrawColors(hardware);
            hardware.DrawLine(m_Vertices, false);
        }


        /// <summary>
        /// A curve whose bounding sphere is below the renderer's limit is drawn as its middle point
        /// only.
        /// </summary>
        internal override void DrawBody(IRenderer render)
        {
            if (Frozen) return;

            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.middlePoint);
                return;
            }

            var hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void Draw(IRenderer render)
        {
            if (Frozen) return;

            render.Set2DColor(1, 1, 1, 0);
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void RenderShaded(IRenderer render)
        {
            if (Frozen) return;
            SetDrawColors(render);
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void DrawHighlight(IRenderer render)
        {
            if (Frozen) return;
            SetDrawColors(render);
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        internal override void DrawWireframe()
        {
            IRenderer hardware = document.ActiveRenderer;
            hardware.DrawLine(m_Vertices, false);
        }

        /// <summary>
        /// Unlike the other draw methods, draws the control polygon through the passed renderer and
        /// closes it when Closed is set.
        /// </summary>
        internal void DrawWithLimit(IRenderer render)
        {
            if (Frozen) return;

            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(this.middlePoint);
                return;
            }
            SetDrawColors(render);
            render.DrawLine(VertexList, Closed);
        }

        /// <summary>
        /// Only forwards to the base; unlike SetWindowVertex, no resampling follows.
        /// </summary>
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            base.OffsetVertex(vertexNum, vec);
        }

        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            base.MoveVertexWindow(vertexNum, pt0, pt1);
        }
        internal override void ExportTo(DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        /// <summary>
        /// Layout: a string-table tag, version 2, base data, closed flag, order, sample count;
        /// Deserialize starts reading at the version, not at the tag.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(StringTable.GetString2(21174));
            int version = 2;
            writer.Write(version);
            base.Serialize(writer);
            writer.Write(m_Closed);
            writer.Write(Degree);
            writer.Write(OutputCount);
        }

        public override void Deserialize(BinaryReader reader)
        {
            // Version 1 layout is the base data followed by the closed flag; version 2 adds the
            // order and the sample count. It must match the order that Serialize writes. Any other
            // version throws.
            int version = reader.ReadInt32();
            switch (version)
            {
                case 1:
                case 2:
                    base.Deserialize(reader);
                    ReadCurveData(reader, version);
                    break;
                default:
                    throw new Exception(StringTable.GetString2(16));
            }
        }

        private void ReadCurveData(BinaryReader a, int version)
        {
            m_Closed = a.ReadBoolean();
            // Version 1 stored no order or sample count, so such a curve keeps the defaults.
            if (version >= 2)
            {
                Degree = a.ReadInt32();
                OutputCount = a.ReadInt32();
            }
        }

        /// <summary>
        /// Writes nothing for this curve.
        /// </summary>
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
        }

        /// <summary>
        /// Resamples before the base regeneration, then clears needsRegen.
        /// </summary>
        public override void Regen()
        {
            UpdateCurvePoints();
            base.Regen();
            needsRegen = false;
        }

        /// <summary>
        /// Wraps the curve and its transform in a CurveHold and appends it to the group.
        /// </summary>
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            CurveHold a = new CurveHold(p, topPa);
            a.pObj = this;
            a.transform = mat;
            list.Objects.Add(a);
        }

        /// <summary>
        /// Replaces the samples with a Catmull-Rom curve through all control vertices, passing
        /// N_Num to BuildPoints.
        /// </summary>
        internal void RebuildPoints()
        {
            m_Vertices.Clear();
            var bsCurve = new CatmullRomCurve();
            for (int i = 0; i < VertexList.Count; i++) bsCurve.AddPoint(VertexList[i]);

            bsCurve.BuildPoints(N_Num, m_Vertices);
        }

        /// <summary>
        /// Builds the matrix from the normal of the first three points; with fewer than three it
        /// returns a default-constructed matrix.
        /// </summary>
        internal sdMatrix BuildPlaneMatrix(Point3DList pts)
        {
            var matrix = new sdMatrix();
            if (pts.Count > 2)
            {
                var vector = Vector3D.GetTriangleNormal(pts[0], pts[1], pts[2]);
                matrix.ApplyWCS2ECS(new Point3D(vector.X, vector.Y, vector.Z));
            }

            return matrix;
        }

        /// <summary>
        /// Fits a NURBS curve to the vertices in that plane frame; the fitted control points go
        /// back through the inverse matrix into UV, knots into uKnot and weights into vKnot, and
        /// the end derivatives come from the fit. On a null fit UV holds the copied vertices and
        /// both lists stay empty.
        /// </summary>
        internal void ComputeFit(out Point3DList UV, out List<double> uKnot, out List<double> vKnot, out Vector3D Df0,
            out Vector3D Df1)
        {
            bool Is2D = false;
            Df0 = ptendPt0;
            Df1 = ptendPt1;
            uKnot = new List<double>();
            vKnot = new List<double>();
            UV = new Point3DList();
            var pts = new Point3DList();
            foreach (var t in VertexList)
                pts.Add(t);
            var pointsPara = new Point3DList();
            pointsPara.AddRange(pts);
            var matrix = this.BuildPlaneMatrix(pointsPara);
            matrix.TransFormPts(pointsPara, pointsPara.Count);
            var bsCurve = NurbsCurve.CreateFromPoints(pointsPara, Is2D, 8, ptendPt0, ptendPt1,
                out Df0, out Df1);
            if (bsCurve != null)
            {
                uKnot.AddRange(bsCurve.GetKnots());
                vKnot.AddRange(bsCurve.GetWeights());
                UV.AddRange(bsCurve.GetControlPoints());
                var matrix1 = matrix.Inverse();
                matrix1.TransFormPts(UV, UV.Count);
            }
            else
            {
                UV = pts;
            }
        }

        /// <summary>
        /// Repeats the first and last vertex to give k control points, writes their coordinates
        /// 1-based into the array knots and evaluates OutputCount samples; for example, 4 vertices
        /// give k = 6 and coordinates at indices 1 to 18. An exception is swallowed, leaving the
        /// samples as far as they were built.
        /// </summary>
        internal void UpdateCurvePoints()
        {
            if (VertexList.Count == 0)
                return;
            try
            {
                m_Vertices.Clear();
                var k = VertexList.Count + 2;
                var p = Order;
                var knots = new float[k * 3 + 1];
                var weights = new float[k + 1];

                var nap = 1;
                var i = 0;
                // Equal weights cancel in the normalisation inside ComputeBasis, so the rational
                // form reduces to a plain B-spline and the value 10 has no effect.
                for (; i < k + 1; i++) weights[i] = 10;

                knots[nap++] = (float) VertexList[0].x;
                knots[nap++] = (float) VertexList[0].y;
                knots[nap++] = (float) VertexList[0].z;
                for (i = 0; i < VertexList.Count; i++)
                {
                    knots[nap++] = (float) VertexList[i].x;
                    knots[nap++] = (float) VertexList[i].y;
                    knots[nap++] = (float) VertexList[i].z;
                }

                // i equals VertexList.Count here, so this repeats the last vertex.
                knots[nap++] = (float) VertexList[i - 1].x;
                knots[nap++] = (float) VertexList[i - 1].y;
                knots[nap++] = (float) VertexList[i - 1].z;
                // Three slots per sample plus the unused index 0, read back in steps of three from
                // index 1.
                var temp = new float[OutputCount * 3 + 1];
                EvaluateNurbs(k, p, OutputCount, knots, weights, temp, false);

                for (i = 1; i < temp.Length; i += 3) m_Vertices.Add(new Point3D(temp[i], temp[i + 1], temp[i + 2]));
                // The end samples are set to the first and last vertex, so the curve meets them
                // exactly despite float rounding in the parameter.
                if (m_Vertices.Count > 0)
                {
                    m_Vertices[0] = VertexList[0];
                    m_Vertices[m_Vertices.Count - 1] = VertexList[VertexList.Count - 1];
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Evaluates c points of a curve with a control points of order b: d holds coordinates
        /// 1-based, e the weights, and f receives x, y, z from index 1. With knots 0 to a+b-1 the
        /// parameter runs from b-1 to a in c-1 equal steps; a = 6, b = 3, c = 100 steps from 2 to 6
        /// by 4/99.
        /// </summary>
        internal void EvaluateNurbs(int a, int b, int c, float[] d, float[] e, float[] f, bool g)
        {
            int h, i, j, k, l;
            int[] m;
            int n = a + b;
            float o, p;
            var temp = new float[a + 1];
            h = 0;
            for (; h <= a; h++) temp[h] = 0;
            m = new int[n + 1];
            for (h = 0; h <= n; h++) m[h] = 0;
            if (g) FillUniformKnots(a, b, m);
            else FillUniformKnots(a, b, m);
            j = 0;
            p = b - 1;
            o = (float) (a - (b - 1)) / (c - 1);
            for (l = 1; l <= c; l++)
            {
                // Snaps the parameter onto the last knot once accumulated float error brings it
                // within 5e-6 of that knot or past it.
                if (m[n] - p < 5e-6) p = m[n];
                this.ComputeBasis(b, p, a, m, e, temp);
                // Each coordinate sums every control point's coordinate times its basis value; k
                // starts at the coordinate's index and steps by 3 to the next point.
                for (i = 1; i <= 3; i++)
                {
                    k = i;
                    f[j + i] = 0;
                    for (h = 1; h <= a; h++)
                    {
                        float r = temp[h] * d[k];
                        f[j + i] = f[j + i] + r;
                        k = k + 3;
                    }
                }

                j = j + 3;
                p = p + o;
            }
        }

        /// <summary>
        /// Computes a rational basis value at parameter b for each of the c control points, using
        /// the Cox-de Boor recursion up to order a over the 1-based knots d. Order one is 1 on the
        /// half-open span holding b, and each higher order mixes two neighbours, skipping a term
        /// whose lower-order value is zero. The values are scaled by the weights e and divided by
        /// their weighted sum into f, which is all zero if that sum is 0.
        /// </summary>
        internal void ComputeBasis(int a, float b, int c, int[] d, float[] e, float[] f)
        {
            int g = c + a;
            int h, i;
            float j, k, l;
            var m = new float[g];

            for (h = 1; h <= g - 1; h++)
                if (b >= d[h] && b < d[h + 1]) m[h] = 1;
                else m[h] = 0;

            for (i = 2; i <= a; i++)
            {
                for (h = 1; h <= g - i; h++)
                {
                    if (m[h] != 0)
                        j = (b - d[h]) * m[h] / (d[h + i - 1] - d[h]);
                    else
                        j = 0;
                    if (m[h + 1] != 0)
                        k = (d[h + i] - b) * m[h + 1] / (d[h + i] - d[h + 1]);
                    else
                        k = 0;

                    m[h] = j + k;
                }
            }

            // At exactly the last knot no half-open span holds b, so the last basis value is set
            // to 1 directly.
            if (b == d[g]) m[c] = 1;

            l = 0;
            for (h = 1; h <= c; h++) l += m[h] * e[h];
            for (h = 1; h <= c; h++)
                if (l != 0)
                    f[h] = m[h] * e[h] / l;
                else f[h] = 0;
        }

        /// <summary>
        /// Fills c[1..a+b] with 0, 1, 2 up to a+b-1; a = 6, b = 3 gives 0 to 8.
        /// </summary>
        internal void FillUniformKnots(int a, int b, int[] c)
        {
            int d = a + b;
            int nap = 2;
            for (c[1] = 0; nap < d + 1; nap++)
                c[nap] = nap - 1;
        }

        /// <summary>
        /// Fills a clamped vector: the first b knots are 0, values rise by one up to index a+1, and
        /// the rest repeat the last value; a = 6, b = 3 gives 0,0,0,1,2,3,4,4,4.
        /// </summary>
        internal void FillClampedKnots(int a, int b, int[] c)
        {
            int d = a + b;
            int e = a + 2;
            c[1] = 0;
            for (int nap = 2; nap <= d; nap++)
            {
                if (nap > b && nap < e)
                    c[nap] = c[nap - 1] + 1;
                else
                    c[nap] = c[nap - 1];
            }
        }

        /// <summary>
        /// Clears and drops the sample list after the base disposal.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            m_Vertices?.Clear();
            m_Vertices = null;
        }

        /// <summary>
        /// Only appends a control vertex; the samples are not rebuilt until Regen or
        /// UpdateCurvePoints runs.
        /// </summary>
        public void AddVertex(Point3D pt)
        {
            VertexList.Add(pt);
        }

        /// <summary>
        /// CloneInto fills the new curve first; order and sample count are then copied, and the
        /// copy's samples and bounds are rebuilt.
        /// </summary>
        public override sdBase Clone()
        {
            var newCurve = new sdCurve();
            CloneInto(newCurve);
            newCurve.Degree = Degree;
            newCurve.OutputCount = OutputCount;
            newCurve.UpdateCurvePoints();
            newCurve.UpdateBounds();
            return newCurve;
        }

        /// <summary>
        /// Copies the samples, dropping each point within 0.0001 of the one before it; walking
        /// backwards keeps indices valid after RemoveAt. A, A', B with A' near A gives A', B, since
        /// the later point overwrites the earlier slot.
        /// </summary>
        public override void GetAllPoint(Point3DList points)
        {
            var m_VextexList = new Point3DList(m_Vertices);
            for (int i = m_VextexList.Count - 1; i >= 0; i--)
            {
                if (i > 0)
                    if (m_VextexList[i - 1].Equal(m_VextexList[i], 0.0001))
                    {
                        m_VextexList[i - 1] = m_VextexList[i];
                        m_VextexList.RemoveAt(i);
                    }
            }

            points.AddRange(m_VextexList);
        }

        /// <summary>
        /// Rebuilds the samples from the vertices as they stand after the base call.
        /// </summary>
        public override void ApplyMatrix(sdMatrix matrix)
        {
            base.ApplyMatrix(matrix);
            UpdateCurvePoints();
        }

        /// <summary>
        /// Regen resamples after the vertex moves.
        /// </summary>
        public override void SetWindowVertex(int vertexNum, Point2D pt0)
        {
            base.SetWindowVertex(vertexNum, pt0);
            Regen();
        }
        #endregion
    }
}
