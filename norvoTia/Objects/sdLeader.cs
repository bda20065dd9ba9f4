/*
 * Models a leader annotation: a polyline whose first vertex carries an arrow block and whose last
 * vertex can be tied to a text object. Edits change VertexList and ocsPoints. RegenAll then
 * rebuilds the display polyline dimLinePoints, reconfigures arrowBlocks[0] and refreshes bounds,
 * and drawing, culling, exploding and DXF output all read that rebuilt state. So any change to the
 * vertices has to be followed by RegenAll or Regen before those paths run. Arrow size, gap and
 * scale live in a private dimStyleSettings copied from a named style in the document. When the
 * annotation is an sdMText, the end vertex is kept on the text's edge using an offset recorded
 * against the text's first vertex. Binary output is version 3, holding the base data, the style,
 * the arrow block name and an optional annotation handle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.MeshIndex;
using norvoTia.Objects;
using norvoTia.Constants;
using norvoTia.SymbolTable;
using norvoTia.sdGeometry;
using norvoTia.Interface;
using System.ComponentModel;
using norvoTia.Main;
using ArrowSymbols.Primary;
using FrustumCulling;
using CullingLines;
using OffsetTools;
using DrawState;
using SceneObjects;
using LeaderHolders;
using Export;
using Converters.DimStyle;
using Licensing3;

namespace norvoTia.Objects
{
    // -------------------------------------------------------------
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdLeader : sdBase, IUnlitGeometry, IUnLitSingleRender, IRegenAll, IDimension
    {
        /// <summary>
        /// Shared by all instances and never reset in this class; both the constructor and
        /// OnSelected increment it.
        /// </summary>
        public static int Counter = 0;
        //-------------------------------------------------------------
        private bool initTextTransMat = true;
        /// <summary>
        /// Set once here; nothing in this class reads it.
        /// </summary>
        bool hyperlink = true;
        //-------------------------------------------------------------
        internal Point3D[] dimLinePoints = new Point3D[4];
        /// <summary>
        /// Text form of the annotation's identity: the hash code from AssignAnnotation, the entity
        /// id from Serialize, or the string read back by ReadVersion_2. Deserialize fills only this
        /// string, not annotationObject.
        /// </summary>
        internal string annotationHandle = "";
        internal sdBase annotationObject = null;

        /// <summary>
        /// The end vertex minus the annotation's first vertex. With the end at (12,5,0) and the
        /// text vertex at (10,4,0) it holds (2,1,0), and ApplyAnnotationOffset adds it back to the
        /// text's current position.
        /// </summary>
        internal Point3D annotationOffset = new Point3D(0, 0, 0);
        /// <summary>
        /// Only index 0 is created by the constructor; SetPurged is the one place that checks index
        /// 1 for null before using it.
        /// </summary>
        internal DimensionArrow[] arrowBlocks = new DimensionArrow[2];
        /// <summary>
        /// A per-leader copy of a named style, owned by this leader. SetDimStyle copies values into
        /// it instead of sharing the document's instance.
        /// </summary>
        internal sdDimStyle dimStyleSettings;
        internal DimType dimType;
        //-------------------------------------------------------------
        public double ArrowSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleSettings.ArrowSize;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Marks the size as set on this leader. The DimStyle setter clears the lock again
                // before copying a named style.
                dimStyleSettings.ArrowSizeLocked = true;
                dimStyleSettings.ArrowSize = value;
                // Only flags the change. UpdateArrowBlock reads ArrowSize * OverallScale, so the
                // arrow keeps its old size until Regen or RegenAll runs.
                needsRegen = true;
            }
        }
        //-------------------------------------------------------------
        /** Gap of leader line from text */  
        public double DimGap
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleSettings.DimGapValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Acts only when the value differs. It re-snaps the end and copies the vertices
                // into dimLinePoints without calling RegenAll, so the arrow and bounds are not
                // refreshed here. It indexes VertexList up to dimLinePoints.Length - 2, so it
                // needs at least that many vertices.
                if (dimStyleSettings.DimGapValue != value)
                {
                    dimStyleSettings.DimGapValue = value;  
                    SnapEndToAnnotation();
                    for (int i = 0; i < dimLinePoints.Length - 1; i++)
                    {
                        dimLinePoints[i] = VertexList[i];
                    }
                    dimLinePoints[dimLinePoints.Length - 1] = VertexList[VertexList.Count - 1];
                }
            }
        }
        //-------------------------------------------------------------
        [TypeConverter(typeof(DimStyleConverter))]
        public string DimStyle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return dimStyleSettings.Name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Without a document there is no style table, and the assigned name is ignored.
                if (document == null) return;
                // Unlocked first, so the arrow size comes from the named style instead of a value
                // pinned through the ArrowSize setter.
                dimStyleSettings.ArrowSizeLocked = false;
                sdDimStyle ds = document.DimStyles.Find(value);
                SetDimStyle(ds);
            }
        }
        //-------------------------------------------------------------
        public string ArrowBlock1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return arrowBlocks[0].BlockName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            { 
                // UpdateArrowBlock configures the arrow from the current geometry, so the new
                // block takes the existing position, direction and size at once.
                arrowBlocks[0].BlockName = value;
                UpdateArrowBlock();
            }
        }
        //-------------------------------------------------------------
        public double OverallScale
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return dimStyleSettings.OverallScaleValue;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Equal values return early and leave needsRegen as it was.
                if (dimStyleSettings.OverallScaleValue == value) return; 
                dimStyleSettings.OverallScaleValue = value;
                needsRegen = true;
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        static sdLeader()
        {
            // Runs once, before the type is first used. LicenseManager.Validate throws a
            // LicenseException when no valid license is granted, and then no leader can be
            // created.
            LicenseManager.Validate(typeof(sdLeader));
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal sdLeader(sdDrawArea d)
            : base()
        {
            // The document has to be assigned before the arrow and the style are built, because
            // both take it as a constructor argument.
            Counter++;
            VertexList = new Point3DList(4);
            document = d;
            arrowBlocks[0] = new DimensionArrow(this, d);
            dimStyleSettings = new sdDimStyle(document);
            dimStyleSettings.OwnerEntity = this;
        }

        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RealignToOcs()
        {
            // Applies a transform's scale to the leader's scale. min receives values computed from
            // the world matrix by MatrixColumnMagnitudes, and its y component multiplies
            // OverallScale at the end. For example, min.y = 2 turns an OverallScale of 1.5 into 3.
            sdMatrix curcsMatrix = GetOCSMatrix();
            sdMatrix worldcsMatrix = GetOCSMatrix(false);

            Point3D min = new Point3D(0, 0, 0);
            sdMath.MatrixColumnMagnitudes(worldcsMatrix.mat, ref min);
            ResetOcsAxes();
            //Change the point to local system
            curcsMatrix.TransFormPts(ocsPoints);

            Point3D vector = ocsPoints[2] - ocsPoints[3];
            vector.Normalize();

            Point3D[] vec = new Point3D[2];
            vec[0] = ocsPoints[0];
            vec[1] = ocsPoints[3];

            //change to world
            if (vector.x == 0 && vector.y == 0 && vector.z == 1)
            {
                //same axis
                worldcsMatrix.SetIdentity();
            }
            else
            {
                sdMatrix tmpMat = new sdMatrix();
                sdMath.GetOcsMatrix(vector, tmpMat);
                worldcsMatrix = tmpMat.Inverse();

                worldcsMatrix.TransFormPts(vec);
            }

            Point3D centerToP0 = vec[0] - vec[1];
            double angle = sdMath.FindAngle(centerToP0); //no use; 
            // Goes through the OverallScale setter, so needsRegen is raised only when the product
            // differs from the current value.
            OverallScale *= min.y;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool GetPurged()
        {
            // Returns the stored flag directly instead of deferring to the base implementation.
            return isPurged;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void SetPurged(bool value)
        {
            // Purge state spreads to the style and to each arrow insert. The lookup by NameText
            // expects the document to hold a style with that name, because the result is used
            // without a null check.
            base.SetPurged(value);
            sdDimStyle style = document.DimStyles.Find(dimStyleSettings.NameText);
            style.SetPurged(value);
            if (arrowBlocks[0] != null)
                arrowBlocks[0].Insert.SetPurged(value);
            if (arrowBlocks[1] != null)
                arrowBlocks[1].Insert.SetPurged(value);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            // Adds one cull line per consecutive pair of display points. For [v0, v1, v2, v2] that
            // gives v0-v1, v1-v2 and a zero-length v2-v2, followed by the arrow's edges.
            FrustumCullShape trace = new FrustumCullShape();

            for (int i = 0; i < dimLinePoints.Length - 1; i++)
                trace.Lines.Add(new LineItem(dimLinePoints[i], dimLinePoints[i + 1]));

            arrowBlocks[0].ExportEdges(trace);

            return trace;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void EndCopyMotion(bool undo)
        {
            // Finishes a vertex drag. With no preview entities there is nothing to commit, and the
            // method leaves all state untouched.
            if (editEntities == null) return;
            Point3D P1 = VertexList[motionState.Index];
            
            // Snapping takes over only when object snap is on and a snap type is chosen. The
            // vertex then goes to the snap's world point instead of the pointer's screen position.
            if (document.ObjectSnap && document.Osnap.SnapType != 0)
            {
                P1 = document.Osnap.WorldPoint;
                SetWorldVertex(motionState.Index, document.Osnap.WorldPoint);
            }
            else SetWindowVertex(motionState.Index, motionState.ScreenPoint);

            if (undo == true)
            {
                // The move is registered with the document only when undo is true, together with
                // P1 and the dragged vertex index.
                document.MoveObject(this, P1, motionState.Index); //drag vertex
            }
            // 10000 appears to act as a marker on motionState.ScreenPoint for the finished motion;
            // motionState is cleared a few lines later.
            motionState.ScreenPoint.X = 10000;

            if (editEntities != null)
            {
                for (int i = 0; i < editEntities.Count; i++)
                {
                    if (editEntities[i] is sdDimRotated)
                    {
                        sdDimRotated dim = (sdDimRotated)editEntities[i];
                        break;
                    }
                }
                for (int i = 0; i < editEntities.Count; i++)
                {
                    // Each temporary preview entity is disposed before the list is dropped.
                    editEntities[i].Dispose(true);
                }
                editEntities.Clear();
                editEntities = null;
            }
            motionState = null;

            if (editVertexIndices != null)
            {
                editVertexIndices.Clear();
                editVertexIndices = null;
            }
            // Temporary preview objects are disposed of before the document's list of objects in
            // motion is cleared, then the leader is regenerated from its committed vertices.
            document.Objects.Clear();
            Regen();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual void OffsetVertex(int vertexNum, Point3D vec)
        {
            // SetWorldVertex applies its computed change through this virtual method, so an
            // override changes how world-space edits land on the vertex.
            VertexList[vertexNum] += vec;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetOCSAxis(sdMatrix mat)
        {
            // After the base class applies the matrix to the OCS, the same matrix transforms the
            // vertex array, and RegenAll rebuilds the display points and the arrow from the
            // result.
            base.SetOCSAxis(mat);
            sdMatrix.TransFormPts(VertexList._array, mat.mat);
            RegenAll();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectEntities(List<sdBase> col)
        {
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            base.UpdateBounds();
        }
        //-------------------------------------------------------------
        //derived implementation
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // The leader is listed as a wire object and its arrow as an annotation, so the two are
            // processed as separate items.
            p.WireObjects.Add(this);
            // The arrow is active only when the leader is shown.
            if (dimLinePoints.Length > 0)
            {
                arrowBlocks[0].IsActive = !IsHidden;
                p.Annotations.Add(arrowBlocks[0]);
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            // Selection only bumps the shared Counter; it changes no geometry or state on this
            // leader.
            Counter++;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
        {

        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawForSelectionPoint(IRenderer rend, List<sdSelectBase> ColorSelectionList)
        {
            // Color picking: the selection id bytes are scaled to the 0-1 range, so 128 becomes
            // about 0.502. The leader is drawn as a point or a body and then appended to the list.
            AssignSelectionColor();

            rend.Set2DColor(new float[] { 
                selectionColorId[0] / 255f, 
                selectionColorId[1] / 255f, 
                selectionColorId[2] / 255f
            });
            if (InteractionAttributes.DispStatus == DisplayStatus.point)
            {
                rend.DrawSinglePoint(middlePoint);
            }
            else DrawBody(rend);

            ColorSelectionList.Add(this);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendWireVertices(float[] a, float[] colorLine, ref int count, ref int NumVert, Point3D[] pts0)
        {
        }
         //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D min, IRenderer render)
        {
            // Grows the caller's window-space box in place. The arrow's bounds go in first, then
            // each vertex after GetWindowPointEx maps it to window coordinates, so the caller must
            // seed max and min.
            arrowBlocks[0].UpdateBounds(ref max, ref min, render);
           
            for (int i = 0; i < VertexList.Count; i++)
            {
                Point3D pt = render.GetWindowPointEx(VertexList[i]);
                if (max.x < pt.x)
                {
                    max.x = pt.x;
                }
                else if (min.x > pt.x)
                {
                    min.x = pt.x;
                }

                if (max.y < pt.y)
                {
                    max.y = pt.y;
                }
                else if (min.y > pt.y)
                {
                    min.y = pt.y;
                }

                if (max.z < pt.z)
                {
                    max.z = pt.z;
                }
                else if (min.z > pt.z)
                {
                    min.z = pt.z;
                }

            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
        {
            // Each vertex is mapped through the frustum's zoom values. "Top" keeps the smallest y1
            // and "bottom" the largest, while left and right track x1 the same way.
            double x1 = 0, y1 = 0;
            for (int i = 0; i < VertexList.Count; i++)
            {
                Point3D pt = VertexList[i];
                frus.GetFrustumZoomValue(ref pt, ref x1, ref y1);
                if (x1 < mostLeft.Distance)
                {
                    mostLeft.Position = pt;
                    mostLeft.Distance = x1;
                }
                if (x1 > mostRight.Distance)
                {
                    mostRight.Position = pt;
                    mostRight.Distance = x1;
                }

                if (y1 < mostTop.Distance)
                {
                    mostTop.Position = pt;
                    mostTop.Distance = y1;
                }
                if (y1 > mostBottom.Distance)
                {
                    mostBottom.Position = pt;
                    mostBottom.Distance = y1;
                }
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // Replaces Allpts with a new array of exactly Count points. When the backing array is
            // null, Allpts is left untouched.
            if (VertexList._array != null)
            {
                Allpts = new Point3D[VertexList.Count];
                Array.Copy(VertexList._array, 0, Allpts, 0, VertexList.Count);
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere ,ref double TextLen, sdMatrix mat)
        {
            // An empty leader returns without writing any output, so middle, boundSphere and
            // TextLen keep the caller's values.
            if (VertexList.Count == 0) return;
            Point3DList pts = new Point3DList(VertexList);
            //transform locate pts_local = mat*pts_local;
            mat.TransFormPts(pts, pts.Count);
            // Overwrites the instance's maxBoundPoint and minBoundPoint as well. For transformed
            // points (0,0,0) and (4,2,0), middle is (2,1,0) and boundSphere is sqrt(5), about
            // 2.236.
            maxBoundPoint = pts[0];
            minBoundPoint = pts[0];
            Point3D[] pts1 = pts._array;
            for (int i = 1, size = pts.Count; i < size; i++)
            {
                if (maxBoundPoint.x < pts1[i].x)
                {
                    maxBoundPoint.x = pts1[i].x;
                }
                else if (minBoundPoint.x > pts1[i].x)
                {
                    minBoundPoint.x = pts1[i].x;
                }

                if (maxBoundPoint.y < pts1[i].y)
                {
                    maxBoundPoint.y = pts1[i].y;
                }
                else if (minBoundPoint.y > pts1[i].y)
                {
                    minBoundPoint.y = pts1[i].y;
                }

                if (maxBoundPoint.z < pts1[i].z)
                {
                    maxBoundPoint.z = pts1[i].z;
                }
                else if (minBoundPoint.z > pts1[i].z)
                {
                    minBoundPoint.z = pts1[i].z;
                }
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase pa, sdBase topPa)
        {
            // The leader is wrapped with its parent, its top parent and the accumulated transform,
            // so the holder carries the context it was collected in.
            LeaderHold a = new LeaderHold(pa, topPa);
            a.pObj = this;
            a.transform = mat;
            list.Objects.Add(a);
        }
        //-------------------------------------------------------------
        //special draw
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawOutline(IRenderer render, bool Poverlapped, double vx, double vy)
        {
            // Only the overlapped case sets the leader's colors first. Otherwise the line and the
            // arrow take whatever color the renderer already has.
            if (Poverlapped)
            {
                SetDrawColors(render);
                render.DrawLine(dimLinePoints, false);
                arrowBlocks[0].DrawInsert(render, false);
            }
            else
            {
                render.DrawLine(dimLinePoints, false);
                arrowBlocks[0].DrawInsert(render, false);
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            IRenderer pRend = document.Renderer;
            // Frozen leaders return before any color is set or anything is drawn.
            if (Frozen) return;
            SetDrawColors(pRend);
            pRend.DrawLine(dimLinePoints, false);
            arrowBlocks[0].DrawInsert(pRend, false);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // The XOR color is set before DrawLeaderLines.
            render.SetXorColor(LineColor._colorOgl);
            DrawLeaderLines(render);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            // Draws nothing with no vertices. Below the renderer's TooSmallLimit the leader
            // collapses to one point at middlePoint; otherwise it draws the full polyline and the
            // arrow.
            if (Frozen) return;

            if (VertexList.Count > 0)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                else DrawLeaderWithArrow(render, false);
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen) return;
            // Draws with the XOR background color and, unlike DrawBody, has no too-small check.
            render.SetXORBackgroundColor(LineColor._colorOgl);

            render.DrawLine(dimLinePoints, false);
            arrowBlocks[0].DrawInsert(render, false);
            
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            // Draws only the polyline; the arrow block is left out on this path.
            if (VertexList.Count > 0)
            {
                if (BoundingSphereRadius < render.TooSmallLimit)
                {
                    render.DrawSinglePoint(middlePoint);
                    return;
                }
                else render.DrawLine(dimLinePoints, false);
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            // DrawHighlight, DrawWireframe, RenderShaded and RenderOverlay all share
            // DrawLeaderLines, so changing that method changes every one of those modes.
            DrawLeaderLines(render);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            IRenderer pRend = document.Renderer;
            DrawLeaderLines(pRend);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            DrawLeaderLines(render);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawVertexSegment(int indexA, int indexB, IRenderer render)
        {
            float[] colorLine = new float[4];
            //white color
            colorLine[0] = 1;
            colorLine[1] = 1;
            colorLine[2] = 1;
            colorLine[3] = 1;
            Point3DList pts = new Point3DList();
            // Both indices must be valid vertex indices; the segment joins the stored vertices,
            // not the display points.
            pts.Add(VertexList[indexA]);
            pts.Add(VertexList[indexB]);
            render.DrawLine(pts, false);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetState()
        {
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void UpdateArrowBlock()
        {
            // Needs at least two vertices. The arrow sits at VertexList[0], is oriented by the OCS
            // vector and the first segment's direction, and is sized ArrowSize * OverallScale, so
            // 2.5 at a scale of 4 gives 10.
            Point3D vec = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
            Point3D yAxis = new Point3D(0, 0, 0);
            yAxis = sdMath.Vector(VertexList[1], VertexList[0]);


            arrowBlocks[0].Configure(vec, yAxis, VertexList[0], LineColor.RGBColor, dimStyleSettings.ArrowSize * OverallScale);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegenAll()
        {
            // Fills every display slot but the last from the vertices, repeating the previous slot
            // once the vertices run out. With four slots and two vertices this gives [v0, v1, v1,
            // v1]. It needs at least one vertex to index the last one, and UpdateArrowBlock needs
            // two.
            for (int i = 0; i < dimLinePoints.Length - 1; i++)
            {
                if (i < VertexList.Count)
                {
                    dimLinePoints[i] = VertexList[i];
                }
                else
                {
                    dimLinePoints[i] = dimLinePoints[i - 1];
                }
            }
            dimLinePoints[dimLinePoints.Length - 1] = VertexList[VertexList.Count - 1];
            UpdateArrowBlock();


            // Bounds are refreshed after the arrow is configured and before NotifyChanged, so
            // listeners see the updated extent.
            UpdateBounds();
            NotifyChanged();

            needsRegen = false;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SnapEndToAnnotation()
        {
            // Only an sdMText has the bottom edge the end is snapped to; a leader on any other
            // annotation keeps its own end.
            if (annotationObject is sdMText && IsOnAnnotationPlane())
            {
                sdMText mtext = annotationObject as sdMText;
                // The edge runs between the text's first two bounding corners. It is moved so that
                // it starts at the text's first vertex plus annotationOffset.
                Line3D line = new Line3D(mtext.BoundingCorners[0], mtext.BoundingCorners[1]);
                Point3D tmp = annotationObject.VertexList[0] + annotationOffset - line.Start;
                line.Move(tmp);
                // t is the gap as a fraction of the edge length: a gap of 0.5 at scale 2 on an
                // edge of length 10 gives t = 0.1. A zero-length edge makes t infinite or NaN
                // under double division instead of throwing.
                double t = DimGap * OverallScale / line.Length;

                Point3D pt = line.GetPoint(t);

                // Only the stored end vertex changes. dimLinePoints keeps its old values until the
                // display array is copied again.
                VertexList[VertexList.Count - 1] = pt;
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsOnAnnotationPlane()
        {
            // Measures the leader's first vertex against the plane through the annotation's OCS
            // points 0, 1 and 3. A distance of up to 0.001 counts as on the plane.
            double d = sdMath.PointDistanceFromPlane(new Point3D[] { 
                annotationObject.ocsPoints[0],
                annotationObject.ocsPoints[1],
                annotationObject.ocsPoints[3]
            }, VertexList[0]);
            if (d > 0.001)
                return false;
            else
                return true;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CaptureAnnotationOffset()
        {
            if (annotationObject != null)
            {
                // Records where the end sits relative to the annotation, so ApplyAnnotationOffset
                // can restore the same relation after the annotation moves.
                annotationOffset = VertexList[VertexList.Count - 1] - annotationObject.VertexList[0];
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ApplyAnnotationOffset()
        {
            if (annotationObject != null)
            {
                // When the leader is off the annotation's plane, the method returns silently and
                // the end stays where it is.
                if (!IsOnAnnotationPlane()) return;
                Point3D pt = annotationOffset + annotationObject.VertexList[0];
                // SetWorldVertex also runs SnapEndToAnnotation, so for an sdMText the end lands on
                // the snapped edge point rather than exactly at the text position plus the offset.
                SetWorldVertex(VertexList.Count - 1, pt);
                RegenAll();
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            // The base-class regeneration entry point, which delegates to RegenAll.
            RegenAll();
            needsRegen = false;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawLeaderLines(IRenderer render)
        {
            // Frozen leaders are skipped, and leaders below TooSmallLimit draw as one point.
            // Otherwise the colors are set, then the polyline and the arrow are drawn.
            if (Frozen) return;
            if (BoundingSphereRadius < render.TooSmallLimit)
            {
                render.DrawSinglePoint(middlePoint);
                return;
            }
            SetDrawColors(render);
            render.DrawLine(dimLinePoints, false);
            arrowBlocks[0].DrawInsert(render, false);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<sdBase> ExplodeBlock(bool Add)
        {
            // Returns one line per consecutive pair of display points, including zero-length pairs
            // from repeated slots, plus the arrow's own pieces.
            List<sdBase> list = new List<sdBase>();
            for (int i = 0; i < dimLinePoints.Length - 1; i++)
                list.Add(Document.CreateLine(dimLinePoints[i], dimLinePoints[i + 1]));
            list.AddRange(arrowBlocks[0].ExplodeToList());
            return list;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DrawLeaderWithArrow(IRenderer render, bool notocsDraw)
        {
            render.DrawLine(dimLinePoints, false);
            // Here the arrow goes through HideInsert, whereas DrawLeaderLines uses DrawInsert.
            arrowBlocks[0].HideInsert(render);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetVertexFromWindow(int vertexNum, Point2D pt1)
        {
            bool b = false;
            // ScreenToWorld reports through b how the screen point was resolved. The two branches
            // either move just this vertex or shift everything else.
            Point3D vec = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref b);

            if (!b)
            {
                // When b is false, the four OCS points and every other vertex shift by
                // GetOcsOffset of this vertex, and this vertex keeps its stored value.
                Point3D translate = GetOcsOffset(VertexList[vertexNum]);
                for (int j = 0; j < 4; j++)
                {
                    ocsPoints[j].X += translate.X;
                    ocsPoints[j].Y += translate.Y;
                    ocsPoints[j].Z += translate.Z;
                }

                for (int i = 0; i < VertexList.Count; i++)
                {
                    if (i != vertexNum)
                        VertexList[i] += translate;
                }
            }
            else
            {
                //change pt
                VertexList[vertexNum] = vec;
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            Point3D vertex = VertexList[vertexNum];
            Point3D modelPoint0 = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
            Point3D modelPoint1 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
            Point3D translate = modelPoint1 - modelPoint0;
            // Where the vertex ends up depends on pt1 alone through SetVertexFromWindow, and
            // RegenAll then rebuilds the display.
            SetVertexFromWindow(vertexNum, pt1);
            RegenAll();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // Writes a header string from the string table, then the version number. The field
            // order after that must match what ReadVersion_2 reads.
            writer.Write(Resources.StringTable.GetString2(20422));
            int version = 3;
            writer.Write(version);

            base.Serialize(writer);

            dimStyleSettings.Serialize(writer);
            writer.Write(arrowBlocks[0].BlockName);
            if (annotationObject != null)
            {
                // The annotation's entity id is set before it is turned into text, so the handle
                // written matches the id used elsewhere in the document.
                document.GetEntityID(ref annotationObject.EntityId);
                annotationHandle = annotationObject.EntityId.ToString();
                writer.Write(true);
                writer.Write(annotationHandle);
            }
            else
                writer.Write(false);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // Versions 1 and 2 restore only the base data. Version 3 also restores the style, the
            // arrow name and the annotation handle, and any other version throws.
            switch (version)
            {
                case 1:
                    base.Deserialize(reader);
                    break;
                case 2:
                    ReadVersion_1(reader);
                    break;
                case 3:
                    ReadVersion_2(reader);
                    break;
                default:
                    throw new Exception("norvoTia:Cannot deserialize sdLeader object.");
            }
            // The display array is sized to Count + 1, as CreateLeader and Clone size it, rather
            // than the fixed 4 of the constructor.
            dimLinePoints = new Point3D[VertexList.Count + 1];
            RegenAll();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadVersion_1(BinaryReader reader)
        {
            base.Deserialize(reader);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadVersion_1_1(BinaryReader reader)
        {
            ReadVersion_1(reader);
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ReadVersion_2(BinaryReader reader)
        {
            ReadVersion_1_1(reader);
            // A fresh style object replaces the one built by the constructor before its fields are
            // read from the stream.
            dimStyleSettings = new sdDimStyle(document);
            dimStyleSettings.Deserialize(reader);
            arrowBlocks[0].BlockName = reader.ReadString();
            bool TextExists = reader.ReadBoolean();
            if (TextExists == true)
                annotationHandle = reader.ReadString();
            else
                annotationHandle = "";
            // This runs with the display array as it stood before Deserialize resizes it, and
            // Deserialize then calls RegenAll a second time.
            RegenAll();
        }
        //-------------------------------------------------------------
        // dxf output
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void ExportDxf(StreamWriter sw, DxfWriter dw)
        {

        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            // The entity is written as group-code and value pairs. The 100 subclass markers go out
            // only when the writer reports a supported version.
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12558));
            dw.WriteHandle(EntityId);
            if (dw.IsSupportedVersion())
                dw.WriteStringValue(100, Resources.StringTable.GetString2(12990));
            dw.WriteStringValue(8, LayerName);

            WriteDxfCommon(sw, dw);

            if (dw.IsSupportedVersion())
                dw.WriteStringValue(100, Resources.StringTable.GetString2(20442));

            dw.WriteStringValue(3, DimStyle);
            // Code 73 is written only when an annotation is attached, while code 75 is always
            // written as 1.
            if (annotationObject != null)
                dw.WriteIntValue(73, 0);
            dw.WriteIntValue(75, 1);

            if (annotationObject is sdMText)
            {
                dw.WriteDoubleValue(40, 0);
                dw.WriteDoubleValue(41, 0);
            }

            {
                // The vertex count written under code 76 equals the display array length, which
                // matches the loop below that writes every entry as 10, 20 and 30 coordinate
                // codes.
                dw.WriteIntValue(76, dimLinePoints.Length);
                // The second-to-last point is changed only for the export and is restored from
                // endPts after the loop, so the in-memory polyline is left as it was.
                Point3D endPts = dimLinePoints[dimLinePoints.Length - 2];
                dimLinePoints[dimLinePoints.Length - 2].x = dimLinePoints[dimLinePoints.Length - 2].x - 2;
                if (dimLinePoints.Length >= 2)
                {
                    // The second-to-last entry becomes the midpoint of the last and third-to-last
                    // entries: (10,0,0) and (0,0,0) give (5,0,0). Reading index Length - 3 needs
                    // at least three entries.
                    dimLinePoints[dimLinePoints.Length - 2] = dimLinePoints[dimLinePoints.Length - 1].midPoint(dimLinePoints[dimLinePoints.Length - 3]);
                }
                for (int i = 0; i < dimLinePoints.Length; i++)
                {
                    dw.WriteDoubleValue(10, dimLinePoints[i].x);
                    dw.WriteDoubleValue(20, dimLinePoints[i].y);
                    dw.WriteDoubleValue(30, dimLinePoints[i].z);
                }
                dimLinePoints[dimLinePoints.Length - 2] = endPts;
            }
            if (annotationObject is sdMText)
            {
                dw.WriteIntegerCode(340, annotationObject.EntityId);
            }
            // The annotation offset is written under codes 213, 223 and 233 whether or not an
            // annotation is attached.
            dw.WriteDoubleValue(213, annotationOffset.x);
            dw.WriteDoubleValue(223, annotationOffset.y);
            dw.WriteDoubleValue(233, annotationOffset.z);

            // The normal is taken from the OCS points. It is written under 210, 220 and 230 only
            // when it differs from (0,0,1), which is the DXF default extrusion.
            Point3D norm = ocsPoints[2] - ocsPoints[3];
            norm.Normalize();
            if (!norm.Equal(new Point3D(0, 0, 1)))
            {
                dw.WriteDoubleValue(210, norm.x);
                dw.WriteDoubleValue(220, norm.y);
                dw.WriteDoubleValue(230, norm.z);
            }

            // Extended data for the style overrides: each override is a 1070 code number followed
            // by its value, with 41 paired with ArrowSize and 147 with DimGap.
            dw.WriteStringValue(1001, "ACAD");
            dw.WriteStringValue(1000, "DSTYLE");
            dw.WriteStringValue(1002, "{");

            // -------style override

            dw.WriteIntValue(1070, 176);
            dw.WriteIntValue(1070, 0);

            dw.WriteIntValue(1070, 41);
            dw.WriteDoubleValue(1040, ArrowSize);

            dw.WriteIntValue(1070, 147);
            dw.WriteDoubleValue(1040, DimGap);

            dw.WriteIntValue(1070, 77);
            dw.WriteIntValue(1070, 0);

            dw.WriteStringValue(1002, "}");
        }
        //-------------------------------------------------------------
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            // After this runs, arrowBlocks and dimStyleSettings are null, so any drawing,
            // regeneration or property access that indexes them will throw.
            annotationObject = null;
            base.Dispose(disposing);
            arrowBlocks = null;

            if (dimStyleSettings != null)
                dimStyleSettings.ReleaseReferences();
            dimStyleSettings = null;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetDimStyle(sdDimStyle ds)
        {
            try
            {
                // Any exception from Copy is swallowed, and the setter returns normally whatever
                // state the copy left behind.
                dimStyleSettings.Copy(ds);
            }
            catch
            { }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AssignAnnotation(sdBase pObj)
        {
            // Any object can be stored, but only an sdMText gets the back-link, a regen, an offset
            // capture and a hash-code handle. For other objects the handle is left unchanged.
            annotationObject = pObj;
            if (pObj is sdMText)
            {
                (pObj as sdMText).Leader = this;
                (pObj as sdMText).RegenAll();
                CaptureAnnotationOffset();
                annotationHandle = pObj.GetHashCode().ToString();
            }
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            // Brings the requested world point onto the leader's OCS plane. The vector
            // PlaneScaledNormal returns for the plane through LL, LR and UV is subtracted from the
            // point.
            Point3D old = VertexList[vertexNum];

            Point3D newPoint = new Point3D(0, 0, 0);
            Point3D LL = ocsPoints[0];
            Point3D UV = ocsPoints[1];
            Point3D LR = ocsPoints[3];

            Point3D lVertex = sdMath.PlaneScaledNormal(new Point3D[] { 
                new Point3D(LL), new Point3D(LR), new Point3D(UV) }, point);
            newPoint.X = point.X - lVertex.X;
            newPoint.Y = point.Y - lVertex.Y;
            newPoint.Z = point.Z - lVertex.Z;

            Point3D offset = new Point3D(0, 0, 0);
            // Applied as a delta from the old vertex: old (1,1,0) and target (3,1,0) give an
            // offset of (2,0,0). No regeneration happens here, so callers must call RegenAll.
            offset.X = newPoint.X - old.X;
            offset.Y = newPoint.Y - old.Y;
            offset.Z = newPoint.Z - old.Z;
            OffsetVertex(vertexNum, offset);
            SnapEndToAnnotation();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            Point3D vertex = VertexList[vertexNum];
            SetVertexFromWindow(vertexNum, pt1);
            // The display is rebuilt before the offset is captured, so after a manual drag the new
            // relation between the end and the text is the one remembered.
            RegenAll();
            CaptureAnnotationOffset();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            // The clone is built from the same document. CloneInto copies the base state, and the
            // vertex list is then cleared and rebuilt through AddMeshVertex. The annotation link
            // is not carried over.
            sdLeader newObj = new sdLeader(document);
            CloneInto(newObj);
            newObj.VertexList.Clear();
            newObj.arrowBlocks[0].BlockName = arrowBlocks[0].BlockName;
            newObj.dimStyleSettings.Copy(dimStyleSettings);
            // Justification values are assigned again after the style Copy, so the clone carries
            // this leader's values for them.
            newObj.dimStyleSettings.TextHorJustValue = dimStyleSettings.TextHorJustValue;
            newObj.dimStyleSettings.TextVerJustValue = dimStyleSettings.TextVerJustValue;

            newObj.arrowBlocks[0].BlockName = ArrowBlock1;
            newObj.dimLinePoints = new Point3D[VertexList.Count + 1];
            // Assigning through the setter locks the clone's arrow size, so a later DimStyle
            // change unlocks it before copying.
            newObj.ArrowSize = ArrowSize;

            for (int i = 0; i < VertexList.Count; i++)
            {
                sdVertex v = new sdVertex(VertexList[i], newObj);
                newObj.AddMeshVertex(v);
            }
            newObj.RegenAll();
            return newObj;
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            base.ApplyMatrix(mat);
            // RealignToOcs folds the transform's scale into OverallScale, and RegenAll then
            // rebuilds the arrow at the new size.
            RealignToOcs();
            RegenAll();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(Point3D p1, Point3D p2, double angle)
        {
            base.Rotate(p1, p2, angle);
            // The base class rotates the geometry, and RegenAll rebuilds the display points and
            // the arrow from the rotated vertices.
            RegenAll();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            int i = 0;
            // A pure translation shifts the display points, OCS points, vertices and arrow in
            // place instead of regenerating them, so the arrow's orientation and size stay the
            // same.
            for (; i < dimLinePoints.Length; i++)
                dimLinePoints[i] += t;
            for (i = 0; i < 4; i++)
            {
                ocsPoints[i].x += t.x
                    ;
                ocsPoints[i].y += t.y;
                ocsPoints[i].Z += t.Z;
            }
            
            for(i = 0; i < VertexList.Count; i ++ )  
                VertexList[i] += t;
            
            arrowBlocks[0].MoveInsert(t);
            UpdateBounds();
        }
        //-------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Scaling(double sx, double sy, double sz, Point3D center)
        {
            // Scaling leaves OverallScale unchanged, so the arrow keeps its size while the
            // vertices are scaled about the center.
            base.Scaling(sx, sy, sz, center);
            RegenAll();
        }
        //-------------------------------------------------------------
    }
}
