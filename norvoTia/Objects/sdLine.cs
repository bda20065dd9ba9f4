/*
 * Implements a straight two-point line entity whose start and end live in VertexList at indexes 0
 * and 1, and supplies its cull shape, snap points, grips, drawing paths, editing operations and
 * file output. Editing operations (trim, extend, offset, fillet, chamfer) build a Line3D from the
 * two vertices and work with parametric positions along it, where 0 is the start and 1 the end.
 * New pieces are created through the document. NotifyChanged turns the line type pattern into the
 * lineStartPoints/lineEndPoints dash arrays that RenderGeometry draws, and Regen recomputes bounds
 * before rebuilding those arrays.
 */
using System;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using C = norvoTia.Constants;
using F = norvoTia.sdGeometry;
using norvoTia.Constants;
using norvoTia.Frustum;
using norvoTia.Interface;
using norvoTia.sdGeometry;
using norvoTia.External;
using norvoTia.External.Rendering;
using CullingLines;
using DrawState;
using Drawing.Lines;
using Export;
using FrustumCulling;
using Licensing3;
using SceneObjects;

namespace norvoTia.Objects
{
    /// <summary>
    /// Every method here assumes VertexList holds exactly two points; the plain constructor
    /// guarantees this, the internal one does not until vertices are added.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdLine : sdBase, IUnlitGeometry, IBatchLineRender, IExtendableLine, IFillet, IChamfer, ITrim, IOffset
    {
        /// <summary>
        /// Shared by all sdLine instances; both constructors and OnSelected increment it, and
        /// nothing in this class decrements it.
        /// </summary>
        public static int Counter;

        /// <summary>
        /// The setter only replaces vertex 0; it calls neither UpdateBounds nor NotifyChanged, so a
        /// caller that moves the point should follow with Regen to keep bounds and the dash cache
        /// in step.
        /// </summary>
        public Point3D StartPoint {
            get { return this.VertexList[0]; }
            set { this.VertexList[0] = value; }
        }
        /// <summary>
        /// Same contract as StartPoint, for vertex 1.
        /// </summary>
        public Point3D EndPoint {
            get { return this.VertexList[1]; }
            set { this.VertexList[1] = value; }
        }
        public double Length { get { return this.StartPoint.Distance(this.EndPoint); } }

        /// <summary>
        /// Runs once before the type is first used; LicenseManager.Validate throws when no valid
        /// license is granted, which makes the type initializer fail and every later use of sdLine
        /// raise TypeInitializationException.
        /// </summary>
        static sdLine()
        {
            LicenseManager.Validate(typeof(sdLine));
        }

        /// <summary>
        /// Capacity 2 and the add order fix v0 as StartPoint and v1 as EndPoint.
        /// </summary>
        public sdLine(Point3D v0, Point3D v1)
        {
            Counter = Counter + 1;
            this.VertexList = new Point3DList(2);
            this.VertexList.Add(v0);
            this.VertexList.Add(v1);
        }

        /// <summary>
        /// The list starts empty, so StartPoint, EndPoint and every method that indexes 0 or 1 fail
        /// until two vertices have been added.
        /// </summary>
        internal sdLine()  // just for deserialization
        {
            this.VertexList = new Point3DList(2);
            Counter = Counter + 1;
            
        }

        /// <summary>
        /// Culling sees the entity as one segment between its two vertices.
        /// </summary>
        internal override FrustumCullShape CreateCullInfo()
        {
            FrustumCullShape list = new FrustumCullShape();
            list.Lines.Add(new LineItem(this.VertexList[0], this.VertexList[1]));
            return list;
        }

        /// <summary>
        /// Copies only Count points, because the backing _array may be longer than the live vertex
        /// count; when _array is null, Allpts is left as the caller passed it.
        /// </summary>
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            if (this.VertexList._array != null) {
                Allpts = new Point3D[this.VertexList.Count];
                Array.Copy(this.VertexList._array, 0, Allpts, 0, this.VertexList.Count);
            }
        }
        #region ITrim Members

        /// <summary>
        /// Splits the line at every candidate point whose projection falls strictly inside it,
        /// color-picks the piece under the window position of pt, and returns the lines that remain
        /// once that piece is cut away. It returns an empty list when no point falls inside and
        /// null when nothing is picked. Example: cuts at 0.25 and 0.6 give pieces 0..2; picking
        /// piece 1 returns Start→P(0.25) and P(0.6)→End.
        /// </summary>
        public List<sdSelectBase> Trim(Point3DList pList, Point3D pt)
        {

            Line3D Ln0 = new Line3D(this.VertexList[0], this.VertexList[1]);

            List<sdSelectBase> ObjList = new List<sdSelectBase>();
            List<double> iPosList = new List<double>();
            for (int ptIndex = 0; ptIndex < pList.Count; ptIndex++) {
                
                // calc intersect pos
                double iPos = Ln0.GetIpos(pList[ptIndex]);
                // Cuts at or beyond either end would produce zero-length or reversed pieces, so
                // they are skipped.
                if (iPos <= 0 || iPos >= 1.0) {
                    continue;
                }
                iPosList.Add(iPos);
            }
            
            if (iPosList.Count == 0) {
                return ObjList;
            }

            // Sorting and then bracketing with 0 and 1 makes each neighbouring pair a piece, so
            // the pieces cover the whole line in order. Two equal positions give a zero-length
            // piece, because duplicates are not removed.
            iPosList.Sort();
            iPosList.Insert(0, 0);
            iPosList.Insert(iPosList.Count, 1.0);

            Point3DList pickedList = new Point3DList();

            // pickedList[i] is the point at parameter iPosList[i], so piece i runs from
            // iPosList[i] to iPosList[i + 1].
            for (int iPosIndex = 0; iPosIndex < iPosList.Count; iPosIndex++) {
                pickedList.Add(Ln0.GetPoint(iPosList[iPosIndex]));
            }
            // create new lines
            for (int iPosIndex = 0; iPosIndex < pickedList.Count - 1; iPosIndex++) {
                sdLine newLine = document.CreateLine(pickedList[iPosIndex], pickedList[iPosIndex + 1]);
                // The label stores the piece index, which is read back after picking to learn
                // which span was chosen.
                newLine.Label = iPosIndex + "";
                ObjList.Add(newLine);
            }

            // The pick runs in window coordinates against only the freshly created pieces, with 5
            // passed as the pick size.
            Point3D pointDC = document.GetWindowPoint(pt);
            sdSelectBase selectedObject = document.ActiveRenderer.colorPickingDynamic(new Point2D(pointDC.x, pointDC.y), 5, ObjList);


            if (selectedObject == null) {
                return null;
            }
            sdBase pObj = selectedObject as sdBase;
            int SelectedIndex = Int16.Parse(pObj.Label);

            // remove selectd from list

            for (int i = ObjList.Count - 1; i >= 0; i--) {
                if (selectedObject == ObjList[i]) {
                    ObjList.RemoveAt(i);
                    break;
                }
            }

            // remove sub list
            if (ObjList.Count > 1) {
                for (int i = ObjList.Count - 1; i >= 0; i--) {
                    ObjList.RemoveAt(i);
                }
                // copy

                if (SelectedIndex == 0) {
                    sdLine NLine = document.CreateLine(Ln0.GetPoint(iPosList[1]), Ln0.End);
                    ObjList.Add(NLine);
                }
                else if (SelectedIndex == iPosList.Count - 2) {
                    sdLine NLine = document.CreateLine(Ln0.Start, Ln0.GetPoint(iPosList[iPosList.Count - 2]));
                    ObjList.Add(NLine);
                }
                else {
                    sdLine NLine0 = document.CreateLine(Ln0.Start, Ln0.GetPoint(iPosList[SelectedIndex]));
                    sdLine NLine1 = document.CreateLine(Ln0.GetPoint(iPosList[SelectedIndex + 1]), Ln0.End);

                    ObjList.Add(NLine0);
                    ObjList.Add(NLine1);
                }
                // Each replacement line takes this line's properties through CopyPropertiesTo.
                for (int j = 0; j < ObjList.Count; j++) {
                    this.CopyPropertiesTo(ObjList[j] as sdBase);
                }
                return ObjList;

            }
            for (int j = 0; j < ObjList.Count; j++) {
                this.CopyPropertiesTo(ObjList[j] as sdBase);
            }

            return ObjList;
        }

        /// <summary>
        /// Supplies the midpoint used for midpoint snapping.
        /// </summary>
        internal override void AppendMidPoints(Point3DList pList)
        {
            Point3D middle = this.VertexList[0].midPoint(this.VertexList[1]);
            pList.Add(middle);
        }

        #endregion
        #region IExtendableLine Members

        /// <summary>
        /// Moves whichever endpoint is nearer pt onto pt and reports the movement in disp; ties
        /// move the end. Example: for (0,0,0)→(10,0,0) and pt (12,0,0) the distances are 12 and 2,
        /// so vertex 1 moves, disp is (2,0,0), and the method returns 1. Bounds are not updated
        /// here.
        /// </summary>
        public int UpdateExtendLine(Point3D pt, ref Point3D disp)
        {
            // returns which side changed ( 0/1)
            Point3D v0 = this.VertexList[0];
            if (v0.Distance(pt) < this.VertexList[1].Distance(pt)) {
                disp = pt - this.VertexList[0];
                this.VertexList[0] = pt;
                return 0;
            }
            disp = pt - this.VertexList[1];
            this.VertexList[1] = pt;
            return 1;
        }

        #endregion
        #region IOffset Members

        /// <summary>
        /// Builds a frame from the line direction and the view Z axis, and maps the endpoints and
        /// pos into it with the inverse matrix. It then takes the two points at distance dist on
        /// either side of the start and keeps the side nearer pos. The displacement is mapped back
        /// with M and applied to a clone, which is added to objList. It returns false, adding
        /// nothing, when pos is equally far from both sides.
        /// </summary>
        public bool Offset(double dist, Point3D pos, List<sdBase> objList)
        {
            // creates 1 new line from offset base.

            Point3D[] lnPt = new Point3D[3];
            lnPt[0] = this.VertexList[0];
            lnPt[1] = this.VertexList[1];
            lnPt[2] = this.VertexList[1] + document.ActiveView.AxisZ;
            Point3D disp = sdMath.Vector(lnPt[0], lnPt[1]);
            Point3D v = new Point3D(0.0, 0.0, 0.0);
            // v is perpendicular to both the view Z axis and the line, and w is perpendicular to v
            // and the line; w and disp are the axes passed to GetMatrixAx.
            v.crossProd(document.ActiveView.AxisZ, disp);
            Point3D w = new Point3D(0.0, 0.0, 0.0);
            w.crossProd(v, disp);
            sdMatrix M = new sdMatrix();
            sdMath.GetMatrixAx(w, disp, M);
            sdMatrix Mi = M.Inverse();
            Mi.TransFormPts(lnPt, 2);
            Mi.TransFormPts(ref pos);
            Line3D ln0 = new Line3D(lnPt[0], lnPt[1]);
            Point3D ppt1 = ln0.PerpendicularPoint(0, dist, true);
            Point3D ppt2 = ln0.PerpendicularPoint(0, dist, false);
            double l0 = ppt1.Distance(pos);
            double l1 = ppt2.Distance(pos);
            // Equal distances fall through both branches to return false.
            if (l0 < l1) {
                Point3D offdisp = ppt1 - ln0.Start;
                M.TransFormPts(ref offdisp);
                sdBase newobj = this.Clone();
                newobj.Move(offdisp);
                objList.Add(newobj);
                return true;
            }
            if (l0 > l1) {
                Point3D offdisp = ppt2 - ln0.Start;
                M.TransFormPts(ref offdisp);
                sdBase newobj = this.Clone();
                newobj.Move(offdisp);
                objList.Add(newobj);
                return true;
            }
            return false;

        }

        #endregion
        #region IPlotty Members

        /// <summary>
        /// Grips are both endpoints plus the midpoint; frozen lines show none.
        /// </summary>
        internal override void DrawGrip(IRenderer render, float size)
        {
            if (this.Frozen) {
                return;
            }

            Point3DList list = new Point3DList(this.VertexList);
            list.Add(this.VertexList[0].midPoint(this.VertexList[1]));

            render.DrawVertex(list, size);
        }


        /// <summary>
        /// On equal distances Pt1 is returned.
        /// </summary>
        internal static Point3D FartherPoint(Point3D basePt, Point3D Pt0, Point3D Pt1)
        {
            if (basePt.Distance(Pt0) > basePt.Distance(Pt1)) {
                return Pt0;
            }
            return Pt1;
        }

        #endregion
        #region IFillet Members

        /// <summary>
        /// Fillets only against another sdLine; any other partner returns null. Both lines' vertex
        /// arrays are mapped in place into a frame built from the view Z axis, so CreateFillet
        /// works in that frame. The three arc points are mapped back with M before AddArc. Both
        /// vertex arrays are mapped back with M after the if, whether or not the arc was made, so
        /// the lines end up in world coordinates again. Bounds are then refreshed.
        /// </summary>
        public ArcEntity Fillet(IFillet pObj, double radius)
        {
            ArcEntity Arc = null;
            if (pObj is sdLine) {
                sdLine line = pObj as sdLine;
                Point3DList pickList = new Point3DList();
                sdMatrix M = new sdMatrix();
                sdMath.GetMatrixDxf(Document.ActiveView.AxisZ, M);
                sdMatrix Mi = M.Inverse();
                Mi.TransFormPts(this.VertexList._array);
                Mi.TransFormPts(line.VertexList._array);
                Line3D ln0 = new Line3D(this.VertexList[0], this.VertexList[1]);
                Line3D ln1 = new Line3D(line.VertexList[0], line.VertexList[1]);
                CreateFillet(ref ln0, ref ln1, radius, pickList);
                if (pickList.Count == 3) {
                    // The trimmed lines run from the kept endpoint to the tangent point, as
                    // returned by CreateFillet.
                    this.VertexList[0] = ln0.Start;
                    this.VertexList[1] = ln0.End;
                    line.VertexList[0] = ln1.Start;
                    line.VertexList[1] = ln1.End;
                    M.TransFormPts(pickList._array);
                    Arc = document.AddArc(pickList[0], pickList[1], pickList[2]);
                }
                M.TransFormPts(this.VertexList._array);
                M.TransFormPts(line.VertexList._array);
                this.UpdateBounds();
                line.UpdateBounds();
                document.Refresh();
                return Arc;

            }

            return Arc;
        }

        /// <summary>
        /// Performs the same computation as CreateFillet, but also appends the corner point p3 as a
        /// fourth output point.
        /// </summary>
        internal static void ComputeCornerFillet(ref Line3D ln0, ref Line3D ln1, double radius, Point3DList outPut)
        {
            Point3DList pickList = new Point3DList();
            pickList.Add(ln0.Start.midPoint(ln0.End));
            pickList.Add(ln1.Start.midPoint(ln1.End));
            double filletRadius = radius;
            Point3D p3 = new Point3D(0);
            double iPos0;
            double iPos1;
            sdMath.SegmentIntersection3D(ln0.Start, ln0.End, ln1.Start, ln1.End, out p3, out iPos0, out iPos1);
            Line3D p3toP0 = new Line3D(p3, ln0.Start);
            Line3D p3toP1 = new Line3D(p3, ln1.Start);
            Point3D orginalP0 = ln0.Start;
            Point3D orginalP1 = ln1.Start;
            bool lineFlip0 = false;
            bool lineFlip1 = false;
            if (p3.Equal(ln0.Start)) {
                p3toP0 = new Line3D(p3, ln0.End);
                lineFlip0 = true;
                orginalP0 = ln0.End;
            }
            if (p3.Equal(ln1.Start)) {
                p3toP1 = new Line3D(p3, ln1.End);
                lineFlip1 = true;
                orginalP1 = ln1.End;
            }

            Point3D l0pt = p3toP0.MapPointToLine(pickList[0]);
            double test = p3toP0.GetIpos( l0pt);
            if (test < 0 || test > 1) {
                if (!lineFlip0) {
                    p3toP0 = new Line3D(p3, l0pt);
                    orginalP0 = ln0.End;
                }
            }
            Point3D l1pt = p3toP1.MapPointToLine(pickList[1]);
            double test1 = p3toP1.GetIpos( l1pt);
            if (test1 < 0 || test1 > 1) {
                if (!lineFlip1) {
                    p3toP1 = new Line3D(p3, l1pt);
                    orginalP1 = ln1.End;
                }
            }
            double angleBetween = sdMath.GetAngleBetween2Vec(p3toP0.Vec, p3toP1.Vec);
            angleBetween /= 2.0;
            double step = filletRadius / Math.Tan(sdMath.Toradian(angleBetween));
            Point3D center0 = p3toP0.GetPoint(step / p3toP0.Length);
            Point3D center1 = p3toP1.GetPoint(step / p3toP1.Length);
            double ang = sdMath.GetAngle(p3toP0.Vec, p3toP1.Vec);
            Point3D circleCenter = new Point3D(0, 0, 0);
            
            if (ang < 0) {
                circleCenter = p3toP0.PerpendicularPoint(step / p3toP0.Length, filletRadius, true);
            }
            else {
                circleCenter = p3toP0.PerpendicularPoint(step / p3toP0.Length, filletRadius, false);
            }
            Line3D test0 = new Line3D(circleCenter, p3);
            Point3D filletArcMiddle = test0.GetPoint(filletRadius / test0.Length);
            ln0.Start = orginalP0;
            ln0.End = center0;
            ln1.Start = orginalP1;
            ln1.End = center1;

            outPut.Add(center0);
            outPut.Add( filletArcMiddle);
            outPut.Add(center1);
            outPut.Add(p3);
        }

        /// <summary>
        /// Intersects the two lines at corner p3 and picks, for each line, a direction from the
        /// corner into the line and the endpoint to keep. Tangent points lie r / tan(θ/2) from the
        /// corner, where θ is the angle between the two directions. Example: for perpendicular
        /// lines and r = 2, θ/2 = 45°, tan = 1, so both tangent points are 2 from the corner.
        /// Output is tangent0, arc middle, tangent1; ln1 and ln2 are trimmed to run from the kept
        /// end to their tangent point.
        /// </summary>
        public static void CreateFillet(ref Line3D ln1, ref Line3D ln2, double radius, Point3DList outPut)
        {
            Point3DList pickList = new Point3DList();
            pickList.Add(ln1.Start.midPoint(ln1.End));
            pickList.Add(ln2.Start.midPoint(ln2.End));
            double filletRadius = radius;
            Point3D p3 = new Point3D(0);
            double iPos0;
            double iPos1;
            sdMath.SegmentIntersection3D(ln1.Start, ln1.End, ln2.Start, ln2.End, out p3, out iPos0, out iPos1);
            Line3D p3toP0 = new Line3D(p3, ln1.Start);
            Line3D p3toP1 = new Line3D(p3, ln2.Start);
            Point3D orginalP0 = ln1.Start;
            Point3D orginalP1 = ln2.Start;
            bool lineFlip0 = false;
            bool lineFlip1 = false;
            // When the corner coincides with the start, the start cannot give a direction, so the
            // end is used instead and becomes the kept endpoint.
            if (p3.Equal(ln1.Start)) {
                p3toP0 = new Line3D(p3, ln1.End);
                lineFlip0 = true;
                orginalP0 = ln1.End;
            }
            if (p3.Equal(ln2.Start)) {
                p3toP1 = new Line3D(p3, ln2.End);
                lineFlip1 = true;
                orginalP1 = ln2.End;
            }

            // The line's midpoint projects outside corner→start when the body of the line lies
            // past the start or on the other side of the corner. In that case the direction points
            // at the midpoint, and the end becomes the kept endpoint.
            Point3D l0pt = p3toP0.MapPointToLine(pickList[0]);
            double test = p3toP0.GetIpos( l0pt);
            if (test < 0 || test > 1) {
                if (!lineFlip0) {
                    p3toP0 = new Line3D(p3, l0pt);
                    orginalP0 = ln1.End;
                }
            }
            Point3D l1pt = p3toP1.MapPointToLine(pickList[1]);
            double test1 = p3toP1.GetIpos( l1pt);
            if (test1 < 0 || test1 > 1) {
                if (!lineFlip1) {
                    p3toP1 = new Line3D(p3, l1pt);
                    orginalP1 = ln2.End;
                }
            }
            // The angle is converted with Toradian before Tan, so GetAngleBetween2Vec is taken to
            // return degrees.
            double angleBetween = sdMath.GetAngleBetween2Vec(p3toP0.Vec, p3toP1.Vec);
            angleBetween /= 2.0;
            double step = filletRadius / Math.Tan(sdMath.Toradian(angleBetween));
            Point3D center0 = p3toP0.GetPoint(step / p3toP0.Length);
            Point3D center1 = p3toP1.GetPoint(step / p3toP1.Length);
            // The sign of the signed angle chooses which side of the first direction the arc
            // center lies on.
            double ang = sdMath.GetAngle(p3toP0.Vec, p3toP1.Vec);
            Point3D circleCenter = new Point3D(0, 0, 0);
            
            if (ang < 0) {
                circleCenter = p3toP0.PerpendicularPoint(step / p3toP0.Length, filletRadius, true);
            }
            else {
                circleCenter = p3toP0.PerpendicularPoint(step / p3toP0.Length, filletRadius, false);
            }
            // The arc middle is the point on the center→corner line at distance r from the center.
            Line3D test0 = new Line3D(circleCenter, p3);
            Point3D filletArcMiddle = test0.GetPoint(filletRadius / test0.Length);
            ln1.Start = orginalP0;
            ln1.End = center0;
            ln2.Start = orginalP1;
            ln2.End = center1;

            outPut.Add(center0);
            outPut.Add(filletArcMiddle);
            outPut.Add(center1);

        }
        /// <summary>
        /// Trims this line and the other line toward their intersection, using the same rules as
        /// CreateFillet for choosing directions and kept endpoints. The side is chosen from
        /// pickList[0] and pickList[1], so pickList needs at least two points. Each line ends at
        /// ChamferDist (this line) or ChamferDist1 (other line) from the corner. A connecting line
        /// is added only when both distances are nonzero. With a zero distance GetPoint(0) yields
        /// the corner itself, so that line simply ends at the corner.
        /// </summary>
        public void Chamfer(IChamfer pObj, Point3DList pickList)
        {
            if (pObj is sdLine) {
                double ChamferDist = document.zoomFactor;
                double ChamferDist1 = document.viewCenterX;
                Point3D p3 = new Point3D(0);
                sdLine line = pObj as sdLine;
                if (line.VertexList == null)
                    return;
                double iPos0;
                double iPos1;
                sdMath.SegmentIntersection3D(this.VertexList[0], this.VertexList[1], line.VertexList[0],
                                line.VertexList[1], out p3, out iPos0, out iPos1);
                Line3D p3toP0 = new Line3D(p3, this.VertexList[0]);
                Line3D p3toP1 = new Line3D(p3, line.VertexList[0]);
                Point3D orginalP0 = this.VertexList[0];
                Point3D orginalP1 = line.VertexList[0];
                bool lineFlip0 = false;
                bool lineFlip1 = false;
                if (p3.Equal(this.VertexList[0])) {
                    p3toP0 = new Line3D(p3, this.VertexList[1]);
                    lineFlip0 = true;
                    orginalP0 = this.VertexList[1];
                }
                if (p3.Equal(line.VertexList[0])) {
                    p3toP1 = new Line3D(p3, line.VertexList[1]);
                    lineFlip1 = true;
                    orginalP1 = line.VertexList[1];
                }

                Point3D l0pt = p3toP0.MapPointToLine(pickList[0]);
                double test = p3toP0.GetIpos( l0pt);
                if (test < 0 || test > 1) {
                    if (!lineFlip0) {
                        p3toP0 = new Line3D(p3, l0pt);
                        orginalP0 = this.VertexList[1];
                    }
                }
                Point3D l1pt = p3toP1.MapPointToLine(pickList[1]);
                double test1 = p3toP1.GetIpos( l1pt);
                if (test1 < 0 || test1 > 1) {
                    if (!lineFlip1) {
                        p3toP1 = new Line3D(p3, l1pt);
                        orginalP1 = line.VertexList[1];
                    }
                }
                Point3D ptChamfer0 = p3toP0.GetPoint(ChamferDist / p3toP0.Length);
                Point3D ptChamfer1 = p3toP1.GetPoint(ChamferDist1 / p3toP1.Length);
                this.VertexList[0] = orginalP0;
                this.VertexList[1] = ptChamfer0;
                this.UpdateBounds();
                line.VertexList[0] = orginalP1;
                line.VertexList[1] = ptChamfer1;
                line.UpdateBounds();
                if (ChamferDist != 0.0 && ChamferDist1 != 0.0) {
                    document.AddLine(ptChamfer0, ptChamfer1);
                }
                document.Refresh();
			
            }
        }


        #endregion

        /// <summary>
        /// Adds intersection snap candidates against a second entity. For a line, the hit is kept
        /// when it lies within this segment (0..1 on iPos0); the other segment's parameter is not
        /// checked. Light polylines are tested only on their first and last segments, and a hit is
        /// rejected when it lies within 1E-07 of either end of that polyline segment. Polylines and
        /// other types add nothing.
        /// </summary>
        internal override void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
        {
            double tolerance = 1E-07;
            if (pObj is sdLine) {
                Point3D p3 = new Point3D(0);
                sdLine line = pObj as sdLine;
                if (line.VertexList == null) {
                    return;
                }
                double iPos0;
                double iPos1;
                norvoTia.sdGeometry.sdMath.SegmentIntersection3D(this.VertexList[0], this.VertexList[1], line.VertexList[0],
                                line.VertexList[1], out p3, out iPos0, out iPos1);
                if (iPos0 >= 0.0 && iPos0 <= 1.0) {
                    pList.Add(p3);
                }
                return;
            }
            else {
                if (pObj is sdPolyline) {
                    return;
                }
                else {
                    if (pObj is sdLwPolyline) {
                        Point3DList tempList = new Point3DList();
                        sdLwPolyline lwPL = pObj as sdLwPolyline;
                        // A two-vertex polyline gives one pair; a longer one gives the first
                        // segment and the last segment (last vertex paired with second-to-last).
                        // Fewer than two vertices adds nothing.
                        if (lwPL.VertexList.Count == 2) {
                            tempList.Add(lwPL.VertexList[0]);
                            tempList.Add(lwPL.VertexList[1]);
                        }
                        else if (lwPL.VertexList.Count > 2) {
                            tempList.Add(lwPL.VertexList[0]);
                            tempList.Add(lwPL.VertexList[1]);
                            tempList.Add(lwPL.VertexList[lwPL.VertexList.Count - 1]);
                            tempList.Add(lwPL.VertexList[lwPL.VertexList.Count - 2]);
                        }
                        else {
                            return;
                        }
                        Point3D resultPt = new Point3D();
                        for (int i = 0; i < tempList.Count; i += 2) {
                            double iPos0;
                            double iPos1;
                            sdMath.SegmentIntersection3D(this.VertexList[0], this.VertexList[1], tempList[i],
                                            tempList[i + 1], out resultPt, out iPos0, out iPos1);
                            if ((iPos0 >= 0.0) && (iPos0 <= 1.0) && (Math.Abs(iPos1) > tolerance) && (Math.Abs(iPos1 - 1.0) > tolerance)) {
                                pList.Add(resultPt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The screen point is mapped to the drawing plane and projected onto the line's 2D shadow,
        /// so z plays no part in the projection.
        /// </summary>
        internal override void AppendNearestPoints(Point3DList pList, Point2D pt)
        {
            Point3D p3 = Document.GetMapPoint(pt, false);
            Line2D ln2d = new Line2D();
            Point3D ln = this.VertexList[0];
            ln2d = new Line2D(ln.To2D, this.VertexList[1].To2D);
            pList.Add(ln2d.MapPointToLine(p3).To3D);
        }

        /// <summary>
        /// Gives the foot of the perpendicular from the document's last snap point, passing the
        /// view Z axis to the projection.
        /// </summary>
        internal override void AppendPerpendicularPoints(Point3DList pList)
        {
            Line3D ln = new Line3D(this.VertexList[0], this.VertexList[1]);
            pList.Add(ln.MapPointToLine(Document.LastSnapPoint, Document.ActiveView.AxisZ));
        }

        /// <summary>
        /// Line–line intersections are computed here with LineIntersect, and sp is added only when
        /// it returns true. Selection lines compute their own intersections. Every other entity is
        /// asked for its snap points with this line as the partner; a pObj that is not an sdBase
        /// becomes null from the cast and throws.
        /// </summary>
        internal override void AddSnapPoints(sdSelectBase pObj, List<norvoTia.External.External.SnapPoint> pList)
        {
            if (pObj is sdLine) {
                sdLine line = pObj as sdLine;
                if (line.VertexList == null) {
                    return;
                }
                norvoTia.External.External.SnapPoint sp = new norvoTia.External.External.SnapPoint();
                bool r = LineIntersect(this.VertexList[0], this.VertexList[1], line.VertexList[0],
                                line.VertexList[1], ref sp);
                if (r) {
                    pList.Add(sp);
                }
                return;
            }
            else if (pObj is sdSelectLine) {
                (pObj as sdSelectLine).GetIntersectPoints(this, pList);
            }
            else
                (pObj as sdBase).AddSnapPoints(this, pList);
        }

        internal override void OnSelected()
        {
            sdLine.Counter++;
        }

        /// <summary>
        /// A solid line type clears the cache. Otherwise a copy of the pattern is scaled, leaving
        /// the shared line type untouched, and cut into dash start and end points. Example: pattern
        /// [0.5, 0.25] with LineTypeScale 2 and gLineTypeScale 3 becomes [3, 1.5].
        /// </summary>
        internal override void NotifyChanged()
        {
            if (this.LineTypePtr.linePattern == null) {
                base.ClearLineCache();
                return;
            }
            Point3DList tpList = new Point3DList();
            Point3DList bypList = new Point3DList();
            double[] tempLinePattern = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, tempLinePattern, LineTypePtr.linePattern.Length);
            for (int i = 0; i < tempLinePattern.Length; i++) {
                tempLinePattern[i] *= base.LineTypeScale * document.gLineTypeScale;
            }
            sdMath.GenerateStraightPatternLine(tempLinePattern, base.VertexList, false, tpList, bypList);

            // The arrays are sized to Count because the list's backing arrays may be longer than
            // their contents.
            lineStartPoints = new Point3D[tpList.Count];
            Array.Copy(tpList._array, lineStartPoints, tpList.Count);
            lineEndPoints = new Point3D[bypList.Count];
            Array.Copy(bypList._array, lineEndPoints, bypList.Count);
            tpList.Clear();
            tpList = null;
            bypList.Clear();
            bypList = null;
        }


        internal override void DrawGripOverlay(IRenderer render)
        {

        }


        internal override void CopyVerticesTo(Point3DList pList)
        {
            pList.Add(VertexList[0]);
            pList.Add(VertexList[1]);
        }

        /// <summary>
        /// Draws the bare segment in XOR color, ignoring line type and width.
        /// </summary>
        internal override void RenderOverlay(IRenderer render)
        {
            render.SetXorColor(LineColor._colorOgl);
            render.DrawLine(VertexList, false);
        }

        /// <summary>
        /// When color is requested and the color is not ByBlock, the line's color is set; in a
        /// space view other than 0, pure white is drawn as black. Otherwise the color already set
        /// on the renderer is used.
        /// </summary>
        internal override void DrawColored(bool color)
        {
            IRenderer render = document.ActiveRenderer;
            if (this.Frozen) {
                return;
            }
            if (color &&
                LineColor.ByColor != ByType.ByBlock) {
                System.Drawing.Color rgb = LineColor.RGBColor;
                if (Document.ActiveSpaceView != 0 && rgb.R == 255 && rgb.G == 255 && rgb.B == 255) {
                    render.Set2DColor(0.0f, 0.0f, 0.0f, 1);
                }
                else {
                    render.Set2DColor(LineColor._colorOgl);
                }
            }
            DrawStyledLine(render);
        }

        /// <summary>
        /// A line whose bounding sphere is smaller than the renderer's limit is drawn as a single
        /// point at middlePoint.
        /// </summary>
        internal override void DrawBody(IRenderer render)
        {
            if (this.Frozen) return;
            if (this.BoundingSphereRadius < render.TooSmallLimit) {
                render.DrawSinglePoint(middlePoint);
                return;
            }
            render.DrawLine(this.VertexList, false);
        }

        /// <summary>
        /// Patterned lines draw from the dash arrays built by NotifyChanged, so those must be
        /// rebuilt after any change to vertices or pattern. The width is set only above 1 and is
        /// reset to 1 afterwards.
        /// </summary>
        internal override void RenderGeometry(IRenderer render)
        {
            if (this.Frozen) {
                return;
            }
            render.SetXORBackgroundColor(LineColor._colorOgl);
            if (PenWidth > 1)
                render.SetLineWidth(PenWidth);
            if (LineTypePtr.linePattern == null) {
                render.DrawLine(VertexList, false);
            }
            else {
                render.DrawLinesPrint(lineStartPoints, lineEndPoints);
            }
            if (PenWidth > 1)
                render.SetLineWidth(1);
        }

        /// <summary>
        /// Draws in the same way as DrawBody, including the single-point case for tiny lines.
        /// </summary>
        internal override void Draw(IRenderer render)
        {
            if (this.Frozen) return;
            if (this.BoundingSphereRadius < render.TooSmallLimit) {
                render.DrawSinglePoint(middlePoint);
                return;
            }
            render.DrawLine(this.VertexList, false);
        }

        /// <summary>
        /// Hidden lines are skipped before colors are set, and drawing then goes through
        /// DrawStyledLine.
        /// </summary>
        internal override void RenderShaded(IRenderer render)
        {
            if (this.Frozen) {
                return;
            }
            if (!this.IsVisibleIn(render)) {
                return;
            }
            base.SetDrawColors(render);
            this.DrawStyledLine(render);
        }

        internal override void DrawHighlight(IRenderer render)
        {
            if (this.Frozen) {
                return;
            }
            this.DrawStyledLine(render);
        }

        /// <summary>
        /// Draws on the document's active renderer rather than one passed in; patterned lines use
        /// the base class's line cache.
        /// </summary>
        internal override void DrawWireframe()
        {
            if (this.Frozen) {
                return;
            }
            IRenderer render = document.ActiveRenderer;
            if (this.LineTypePtr.linePattern == null) {
                render.DrawLine(this.VertexList, false);
            }
            else
                this.DrawLineCache(render);
        }
        internal override bool IsSphereInFrustum(sdFrustumClass frus)
        {
            return base.IsSphereInFrustum(frus);
        }

        internal override void UpdateBounds()
        {
            base.UpdateBounds();
        }

        internal override void ExportTo(DrawLists p)
        {
            p.WireObjects.Add(this);
        }

        /// <summary>
        /// The order matters: geometry is reset and bounds recomputed before NotifyChanged rebuilds
        /// the dashes from the current vertices, and only then is needsRegen cleared.
        /// </summary>
        public override void Regen()
        {
            this.ResetLocalGeometry();
            this.UpdateBounds();
            this.NotifyChanged();
            this.needsRegen = false;
        }

        /// <summary>
        /// The width is widened only when PenWidth exceeds 1 and is restored to 1 afterwards, so
        /// later drawing starts at width 1.
        /// </summary>
        internal void DrawStyledLine(IRenderer render)
        {
            if (PenWidth > 1)
                render.SetLineWidth(PenWidth);
            if (this.LineTypePtr.linePattern == null) {
                render.DrawLine(this.VertexList, false);
            }
            else
                this.DrawLineCache(render);
            if (PenWidth > 1)
                render.SetLineWidth(1);
        }

        /// <summary>
        /// Wraps this line with its placement transform, parent and top parent, and adds the
        /// wrapper to the group.
        /// </summary>
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            LineHoldObject t = new LineHoldObject(p, topPa);
            t.pObj = this;
            t.transform = mat;
            list.Objects.Add(t);
        }

        /// <summary>
        /// Transforms a copy of the vertices, so the line itself does not move, but the
        /// axis-aligned box is written into the instance fields maxBoundPoint and minBoundPoint.
        /// The middle is the box center and the radius is half the diagonal. Example: transformed
        /// points (0,0,0) and (2,4,4) give middle (1,2,2) and radius 3. TextLen is left as passed.
        /// </summary>
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            Point3DList tempList = new Point3DList(this.VertexList);
            mat.TransFormPts(tempList, tempList.Count);
            maxBoundPoint.x = tempList[0].x;
            maxBoundPoint.y = tempList[0].y;
            maxBoundPoint.z = tempList[0].z;
            minBoundPoint.x = tempList[0].x;
            minBoundPoint.y = tempList[0].y;
            minBoundPoint.z = tempList[0].z;
            for (int i = 1; i < tempList.Count; i++) {
                if (maxBoundPoint.x < tempList[i].x) {
                    maxBoundPoint.x = tempList[i].x;
                }
                else if (minBoundPoint.x > tempList[i].x) {
                    minBoundPoint.x = tempList[i].x;
                }
                if (maxBoundPoint.y < tempList[i].y) {
                    maxBoundPoint.y = tempList[i].y;
                }
                else if (minBoundPoint.y > tempList[i].y) {
                    minBoundPoint.y = tempList[i].y;
                }
                if (maxBoundPoint.z < tempList[i].z) {
                    maxBoundPoint.z = tempList[i].z;
                }
                else if (minBoundPoint.z > tempList[i].z) {
                    minBoundPoint.z = tempList[i].z;
                }
            }
            middle = maxBoundPoint.midPoint(minBoundPoint);
            boundSphere = middle.Distance(maxBoundPoint);
        }

        /// <summary>
        /// Writes a type tag string, then version 1, then the base data. Deserialize starts at the
        /// version, so the reader must already be past the tag.
        /// </summary>
        public override void Serialize(BinaryWriter writer)
        {
            writer.Write(Resources.StringTable.GetString2(20022));
            int version = 1;
            writer.Write(version);

            base.Serialize(writer);
        }

        public override void Deserialize(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // Only version 1 is accepted; it reads the base data and then the version-1 section.
            // Any other version throws.
            switch (version) {
                case 1:
                    base.Deserialize(reader);
                    Deserialize_v1(reader);
                    break;
                default:
                    throw new Exception(Resources.StringTable.GetString2(16));
            }
        }

        private void Deserialize_v1(BinaryReader reader)
        {
        }

        /// <summary>
        /// Writes the entity type string, the base fields, a subclass marker when the DXF version
        /// supports it, then the start point under group codes 10/20/30 and the end point under
        /// 11/21/31.
        /// </summary>
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            dw.WriteStringValue(0, Resources.StringTable.GetString2(12496));
            base.WriteDxfBody(sw, dw);


            if (dw.IsSupportedVersion()) {
                dw.WriteStringValue(100, Resources.StringTable.GetString2(21326));
            }
            dw.WriteDoubleValue(10, VertexList[0].X);
            dw.WriteDoubleValue(20, VertexList[0].Y);
            dw.WriteDoubleValue(30, VertexList[0].Z);
            dw.WriteDoubleValue(11, VertexList[1].X);
            dw.WriteDoubleValue(21, VertexList[1].Y);
            dw.WriteDoubleValue(31, VertexList[1].Z);
        }

        /// <summary>
        /// The constructor's vertices are cleared so the list is empty when CloneInto fills the
        /// copy, and the copy's bounds are recomputed afterwards.
        /// </summary>
        public override sdBase Clone()
        {
            sdLine line = new sdLine(this.VertexList[0], this.VertexList[1]);
            line.VertexList.Clear();
            this.CloneInto(line);
            line.UpdateBounds();
            return line;
        }
    }





}
