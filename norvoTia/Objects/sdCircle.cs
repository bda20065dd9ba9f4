/*
 * Models a circle entity in a 3D CAD scene as a centre vertex (VertexList[0]), four quadrant grips
 * (VertexList[1..4]) and a 40-point world-space outline in pList, all derived from m_dRad and the
 * object coordinate frame held in ocsPoints. RebuildPolygon refills pList and tempPlist from the
 * radius, centre and frame, and OnEnterEdit then copies tempPlist into the grips. Radius and
 * diameter setters, grip edits, moves, scaling, loading and Regen all call RebuildPolygon. The
 * draw paths only read pList and choose a single point, a continuous outline, dashes prepared by
 * NotifyChanged, and an opaque or transparent fill. Other methods find snap points against lines
 * and circles, compute bounds and culling, and handle binary serialization and DXF output.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.External.External;
using norvoTia.sdGeometry;
using norvoTia.Interface;
using FrustumCulling;
using CullingLines;
using OffsetTools;
using DxfImport;
using Export;
using SceneObjects;
using DrawState;
using Drawing.Lines;
using Circles;
using Resources;
using Licensing3;

namespace norvoTia.Objects
{
    /// <summary>
    /// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in
    /// the static constructor below.
    /// </summary>
    [Serializable]
    [LicenseProvider(typeof(LicenseKeyProvider))]
    public class sdCircle : sdBase, IUnlitGeometry, IUnLitSingleRender, IOffset, IPlanarEntity
    {
        /// <summary>
        /// Shared by all instances. Every constructor and OnSelected increment it, and nothing
        /// shown here decrements it.
        /// </summary>
        public static int Counter = 0;
        /// <summary>
        /// This is the outline resolution for every circle. pList is sized from it at construction,
        /// but loops read the current value. Changing it after instances exist leaves their arrays
        /// at the old length.
        /// </summary>
        internal static int PointCount = 40;
        internal int RenderTag;
        bool FillModeE = true;
        public int[] m_nVBOVertices;
        /// <summary>
        /// Holds the radius. Besides the setters, GetAllPoint, ApplyMatrix and Scaling overwrite it
        /// by measuring from the centre to grip 1. RebuildPolygon also assigns it from its
        /// argument.
        /// </summary>
        internal double m_dRad;
        /// <summary>
        /// Holds the world-space outline written by RebuildPolygon. Entry 38 lands on entry 0 at
        /// angle 2π, and entry PointCount-1 is set from entry 0. A draw count of either PointCount
        /// or PointCount-1 therefore still closes the ring.
        /// </summary>
        public Point3D[] pList;
        /// <summary>
        /// Holds the world positions of the local 0°, 90°, 180° and 270° points at the current
        /// radius. They are the source OnEnterEdit copies into grips 1 to 4.
        /// </summary>
        private Point3D[] tempPlist;
        /// <summary>
        /// Holds the fill flag behind FillMode. It is written by Serialize and read back by
        /// ReadCircle.
        /// </summary>
        bool m_bFill;

        public Point3D Centroid
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Returns a fresh Point3D made from the centre vertex. The centroid of a circle is
                // its centre, so this gives the same value as Center.
                return new Point3D(this.VertexList[0]);
            }
        }

        /// <summary>
        ///  FillMode
        /// </summary>
        [Browsable(false)]
        public bool FillMode
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return m_bFill;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                m_bFill = value;
            }
        }

        /// <summary>
        ///  면적 
        /// </summary>
        public double Area
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Squares the radius getter, so a radius of 2 gives 4π ≈ 12.566.
                return (Math.PI * Radius * Radius);
            }
        }

        /// <summary>
        ///  둘레의 길이 
        /// </summary>
        public double Perimeter
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return 2 * Math.PI * Radius;
            }
        }

        /// <summary>
        ///  지름 
        /// </summary>
        public double Diameter
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                // Derived from m_dRad on every read, so a radius of 2.5 gives 5.0.
                return m_dRad * 2.0;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // Stores half the value, so setting 10 gives a radius of 5. The polygon and grips
                // are then rebuilt exactly as the Radius setter does.
                m_dRad = (value / 2);
                RebuildPolygon(m_dRad);
                OnEnterEdit();
            }
        }

        /// <summary>
        ///  반경 
        /// </summary>
        public double Radius
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return m_dRad;
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // Rebuilds the outline and resets grips 1 to 4. Neither setter calls NotifyChanged
                // or UpdateBounds, so dashes and bounds keep the old radius until Regen or another
                // path refreshes them.
                m_dRad = value;
                RebuildPolygon(m_dRad);
                OnEnterEdit();
            }
        }

        /// <summary>
        ///  중점 
        /// </summary>
        public Point3D Center
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                return new Point3D(this.VertexList[0]);
            }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set
            {
                // Converts the absolute target into a shift. For example, a centre at (1,2,0) set
                // to (4,6,0) passes (3,4,0) to OffsetVertex, which moves the frame, centre and all
                // grips together.
                Point3D v = value - VertexList[0];
                this.OffsetVertex(0, v);
            }
        }

        /// <summary>
        ///  법선(Normal) 방향의 x성분
        /// </summary>
        public double NormalX
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                Point3D v = new Point3D(0, 0, 0);
                // Recomputes the vector from ocsPoints[2] to ocsPoints[3] and normalises it on
                // every call. NormalY and NormalZ repeat this work for their own component.
                v = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                v.Normalize();
                return v.X;
            }
        }

        /// <summary>
        ///  법선(Normal) 방향의 y성분
        /// </summary>
        public double NormalY
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                Point3D v = new Point3D(0, 0, 0);
                v = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                v.Normalize();
                return v.Y;
            }
        }

        /// <summary>
        ///  법선(Normal) 방향의 z성분
        /// </summary>
        public double NormalZ
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get
            {
                Point3D v = new Point3D(0, 0, 0);
                v = sdMath.Vector(ocsPoints[2], ocsPoints[3]);
                v.Normalize();
                return v.Z;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        static sdCircle()
        {
            // Runs once before the type is first used. If LicenseManager.Validate rejects the
            // licence it throws, the type initializer fails, and no sdCircle can be created.
            LicenseManager.Validate(typeof(sdCircle));
        }

        /// <summary>
        ///  생성자 
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public sdCircle()
        {
            FillModeE = true;
            m_nVBOVertices = new int[1];

            tempPlist = new Point3D[4];

            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();

            // Allocates five slots: the centre plus four quadrant grips. They are empty here and
            // are filled only after RebuildPolygon and OnEnterEdit run, as Regen or the Radius
            // setter do.
            VertexList = new Point3DList(new Point3D[5]);
            Counter++;

            // The outline array is sized now but not computed, so drawing before any rebuild reads
            // unset entries.
            pList = new Point3D[PointCount];
        }

        /// <summary>
        ///  반경을 설정할 수 있는 생성자 
        /// </summary>
        /// <param name="rad"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal sdCircle(double rad)
        {
            FillModeE = true;
            m_nVBOVertices = new int[1];

            tempPlist = new Point3D[4];

            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();

            VertexList = new Point3DList(new Point3D[5]);

            // Presets the radius only. The outline and grips are still not built until
            // RebuildPolygon runs.
            m_dRad = rad;

            Counter++;

            pList = new Point3D[PointCount];
        }

        /// <summary>
        ///  생성자
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal sdCircle(int k)
        {
            // Builds the same empty state as the parameterless constructor.
            FillModeE = true;

            m_nVBOVertices = new int[1];

            tempPlist = new Point3D[4];

            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();

            VertexList = new Point3DList(new Point3D[5]);
            Counter++;

            pList = new Point3D[PointCount];
        }

        /// <summary>
        ///  바운딩 박스 가져오기
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override FrustumCullShape CreateCullInfo()
        {
            // Builds the culling shape as a closed ring of edges over the points from GetAllPoint.
            FrustumCullShape bbox = new FrustumCullShape();

            Point3DList pList = new Point3DList();
            // GetAllPoint also recomputes m_dRad from the centre and grip 1 as a side effect.
            GetAllPoint(pList);

            for (int i = 0; i < pList.Count; i++)
            {
                // The modulo wraps the last edge back to the first point. With 40 points, edge 39
                // joins point 39 to point 0.
                bbox.Lines.Add(new LineItem(pList[i], pList[(i + 1) % pList.Count]));
            }

            return bbox;
        }

        /// <summary>
        ///  월드 좌표계로부터 평면에 수직인 좌표계까지의 모든 점 배열과 개수를 가져옴
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void CollectPointArray(ref Point3D[] Allpts)
        {
            // Copies the outline into a new array. When pList is null, Allpts is left as the
            // caller passed it.
            if (pList != null)
            {
                Allpts = new Point3D[PointCount];
                Array.Copy(pList, 0, Allpts, 0, PointCount);
            }
        }

        /// <summary>
        ///  오프셋된 객체와 기존 객체와의 교차 좌표점을 구한다. 
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendSnapPointsFor(sdSelectBase pObj, Point3DList pList)
        {
            // Only an sdLine target adds anything. Note that the pList parameter here hides the
            // outline field of the same name.
            if (pObj is sdLine)
            {
                sdLine pLine = pObj as sdLine;
                if (pLine.VertexList == null)
                    return;

                Point3DList pPts = new Point3DList();
                // Intersects the whole infinite line through the two vertices, not just the
                // segment, with the circle.
                CollectLineIntersections(pLine.VertexList[0], pLine.VertexList[1], pPts);
                if (pPts.Count == 0)
                    return;
                Line3D pL = new Line3D(pLine.VertexList[0], pLine.VertexList[1]);
                List<double> Ip = new List<double>();
                int i;
                for (i = 0; i < pPts.Count; i++)
                {
                    // Converts each hit to a line parameter so the hits can be ordered along the
                    // line.
                    Ip.Add(pL.GetIpos(pPts[i]));
                }

                norvoTia.Comparer.DoubleComparer dd = new norvoTia.Comparer.DoubleComparer();
                dd.Ascend = true;
                // Sorts the parameters in ascending order along the line with the project
                // comparer.
                Ip.Sort(dd);

                pPts.Clear();
                for (i = 0; i < Ip.Count; i++)
                {
                    // Keeps only hits beyond the segment's ends. For example, parameters -0.5 and
                    // 0.3 leave only -0.5, which is re-evaluated to a point.
                    if (Ip[i] < 0.0 || Ip[i] > 1.0)
                        pPts.Add(pL.GetPoint(Ip[i]));
                }

                if (pPts.Count == 0)
                {
                    return;
                }

                // When exactly one hit lies outside the segment, it becomes the snap point.
                if (pPts.Count == 1)
                {
                    pList.Add(pPts[0]);
                    return;
                }

                Point3D ptP = pPts[0];
                // When both hits are outside, for example at -0.5 and 1.4, the one closer to the
                // line's first vertex is chosen.
                if (ptP.Distance(pLine.VertexList[0]) < pPts[1].Distance(pLine.VertexList[0])) //If it is, startPt is the nearest one( If they are in the same dirction, it's reversed)
                {
                    pList.Add(pPts[0]);
                }
                else
                {
                    pList.Add(pPts[1]);
                }

            }
        }

        /// <summary>
        ///  원형 객체에 거리를 지정하여 바깥 혹은 안쪽 방향으로 객체 복제
        /// </summary>
        /// <param name="dist"></param>
        /// <param name="pos"></param>
        /// <param name="objList"></param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool Offset(double dist, Point3D pos, List<sdBase> objList)
        {
            // Round-trips the pick through window coordinates so ScreenToWorld can place it in
            // world space. A failed conversion returns false and adds nothing.
            Point3D vDir = document.GetWindowPoint(pos);
            bool bRet = true;

            Point3D pt = ScreenToWorld(new Point2D(vDir.X, vDir.Y), ref bRet);
            if (!bRet)
                return false;

            // Being inside or outside the circle, judged by centre distance, picks the offset
            // direction.
            double distance = pt.Distance(Center);
            if (distance < Radius)
            {// inner
                // An inward offset larger than the radius is refused. An offset equal to the
                // radius is allowed and gives a zero-radius clone.
                if (dist > Radius) {
                    return false;
                }

                sdCircle cir = this.Clone() as sdCircle;
                // Setting the clone's radius rebuilds its outline and grips. For example, radius
                // 10 with offset 3 gives 7.
                cir.Radius = cir.Radius - dist;
                objList.Add(cir);
            }
            else {//outer
                sdCircle cir = this.Clone() as sdCircle;
                // For example, radius 10 with offset 3 picked outside gives 13.
                cir.Radius = cir.Radius + dist;
                objList.Add(cir);
            }

            return true;
        }

        /// <summary>
        ///  중점과 반경으로 구를 그림
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void OnMoveEnd()
        {
            // Asks the active renderer to draw a sphere at the centre with the circle's radius.
            document.ActiveRenderer.DrawSphere( m_dRad, VertexList[0], true);
        }

        /// <summary>
        ///  포인트 리스트 전달
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendQuadrantPoints(Point3DList pList)
        {
            // Supplies the four quadrant grips as they currently stand in VertexList.
            pList.Add(VertexList[1]);
            pList.Add(VertexList[2]);
            pList.Add(VertexList[3]);
            pList.Add(VertexList[4]);
        }

        /// <summary>
        ///  Pick 포인트 리스트 전달
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendNearestPoints(Point3DList pList, Point2D pt)
        {
            // Turns the cursor position into a world point on the map.
            Point3D mapPos = Document.GetMapPoint(pt, false);

            Point3DList pPts = new Point3DList();
            // Intersects the infinite line from the last snap point through the cursor's map point
            // with the circle.
            CollectLineIntersections(Document.LastSnapPoint, mapPos, pPts);
            if (pPts.Count == 0)
            {
                return;
            }

            if (pPts.Count == 1)
            {
                pList.Add(pPts[0]);
                return;
            }

            Point3D ptP = pPts[0];
            // Of two hits, the one nearer the cursor's map point wins.
            if (ptP.Distance(mapPos) < pPts[1].Distance(mapPos)) //If it is, startPt is the nearest one( If they are in the same dirction, it's reversed)
            {
                pList.Add(pPts[0]);
            }
            else
            {
                pList.Add(pPts[1]);
            }


        }

        /// <summary>
        ///  Trim Point List를 전달
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendTangentPoints(Point3DList pList)
        {
            // Solves tangency in the circle's own plane. The last snap point and the centre are
            // mapped by the inverse OCS matrix, and results are mapped back with the forward
            // matrix.
            Point3D ptS = Document.LastSnapPoint;
            Point3D ptD = this.Center;
            sdMatrix mTObj = this.GetOCSMatrix();
            sdMatrix mObjT = new sdMatrix();
            mObjT = mTObj.Inverse();

            mObjT.TransFormPts(ref ptS);
            mObjT.TransFormPts(ref ptD);

            Point2D[] ptRes;
            // The solver takes the local positions as 2D points. When it reports failure, nothing
            // is added.
            bool b = sdMath.TangentPointsFromCircle(new Point2D(ptD), this.Radius, new Point2D(ptS), out ptRes);
            if (b)
            {
                Point3D[] resPoint = new Point3D[2];
                resPoint[0] = new Point3D(ptRes[0]);
                resPoint[1] = new Point3D(ptRes[1]);

                // Returns both tangent points to world space before appending them.
                mTObj.TransFormPts(resPoint);
                pList.AddRange(resPoint);
            }
        }

        /// <summary>
        ///  객체모드에서 다른 객체와 충돌하는 점의 좌표를 전달
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AddSnapPoints(sdSelectBase pObj, List<SnapPoint> pList)
        {
            // Dispatches on the other object's type. Each branch appends snap points for where it
            // meets this circle.
            if (pObj is sdCircle)
            {
                sdCircle pCircle = pObj as sdCircle;

                Point3D p0 = new Point3D(this.VertexList[0]);
                Point3D p1 = new Point3D(pCircle.VertexList[0]);
                double r0 = this.m_dRad;
                double r1 = pCircle.m_dRad;

                double d = p0.Distance(p1); //두 중심점의 거리

                // Centres farther apart than the sum of the radii cannot meet, so the method
                // returns early. For example, radii 2 and 3 with centres 6 apart give no points.
                if (d > r0 + r1)
                    return;

                sdPlane plane0 = new sdPlane();
                // Each circle's plane comes from three of its ocsPoints.
                plane0.Set(this.ocsPoints[3], this.ocsPoints[1], this.ocsPoints[0]);
                sdPlane plane1 = new sdPlane();
                plane1.Set(pCircle.ocsPoints[3], pCircle.ocsPoints[1], pCircle.ocsPoints[0]);
                Line3D pLine = new Line3D(new Point3D(0, 0, 0), new Point3D(0, 0, 0));

                // A failed plane intersection within 1e-2 is treated as parallel planes.
                if (!plane0.intersect(plane1, pLine, 1e-2))
                { // 평행한 경우
                    // Parallel planes only share points when the other centre lies on this plane
                    // within 1e-3.
                    if (plane0.DisFromPlane(p1) > 1E-3)
                        return;
                    sdMatrix mat1 = GetOCSMatrix();
                    sdMatrix matLocal = new sdMatrix();
                    matLocal = mat1.Inverse();

                    matLocal.TransFormPts(ref p0);
                    matLocal.TransFormPts(ref p1);

                    double x1 = 0, y1 = 0, x2 = 0, y2 = 0;
                    // Solves in this circle's local 2D coordinates, and a result of 0 means no
                    // crossing. When there is a result, both returned points are added, even if
                    // the circles only touch.
                    int res = sdMath.circle_circle_intersection(p0.X, p0.Y, r0, p1.X, p1.Y, r1, ref x1, ref y1, ref x2, ref y2);
                    if (res == 0)
                        return;

                    // Uses the local Z of this circle's centre so the mapped-back point lies in
                    // its plane.
                    Point3D pSnap0 = new Point3D(x1, y1, p0.Z);
                    mat1.TransFormPts(ref pSnap0);
                    pList.Add(new SnapPoint(pSnap0, OSnapType.intersection));

                    Point3D pSnap1 = new Point3D(x2, y2, p0.Z);
                    mat1.TransFormPts(ref pSnap1);
                    pList.Add(new SnapPoint(pSnap1, OSnapType.intersection));
                    return;
                }

                // Builds the working line from the negated start and end of the planes'
                // intersection line.
                Point3D lineStart = pLine.Start;
                Point3D lineEnd = pLine.End;
                Point3D xoffset = new Point3D(-lineStart.X, -lineStart.Y, -lineStart.Z);
                Point3D yoffset = new Point3D(-lineEnd.X, -lineEnd.Y, -lineEnd.Z);

                pLine = new Line3D(xoffset, yoffset);

                List<SnapPoint> pPs1 = new List<SnapPoint>();
                // Both calls use infinite-line mode. CollectSegmentIntersections transforms
                // through this circle's OCS matrix even for the other circle's plane and centre.
                CollectSegmentIntersections(pLine.Start, pLine.End, pPs1, false, plane0, p0, r0);

                List<SnapPoint> pPs2 = new List<SnapPoint>();
                CollectSegmentIntersections(pLine.Start, pLine.End, pPs2, false, plane1, p1, r1);

                // Every point on this circle must match a point on the other circle within 1e-4. A
                // single unmatched point makes the method return with nothing added.
                for (int i = 0; i < pPs1.Count; i++)
                {
                    bool ext = false;
                    for (int j = 0; j < pPs2.Count; j++)
                    {
                        if (pPs1[i].point.Distance(pPs2[j].point) < 0.0001)
                        {
                            ext = true;
                            break;
                        }
                    }
                    if (!ext)
                        return;
                }
                // Only points confirmed on both circles reach the output.
                for (int i = 0; i < pPs1.Count; i++)
                {
                    pList.Add(pPs1[i]);
                }

            }
            else if (pObj is sdLine)
            {
                sdLine pLine = pObj as sdLine;

                Point3D p0 = pLine.VertexList[0];
                Point3D p1 = pLine.VertexList[1];

                sdPlane plane0 = new sdPlane();
                plane0.Set(this.ocsPoints[3], this.ocsPoints[1], this.ocsPoints[0]);

                // A plain line is tested as a segment, so hits beyond its endpoints are dropped.
                CollectSegmentIntersections(p0, p1, pList, true, plane0, VertexList[0], m_dRad);
            }
            else if (pObj is sdSelectLine)
            {
                sdSelectLine pLine = pObj as sdSelectLine;

                // A selection line supplies its two endpoints and is tested as a segment.
                Point3D p0 = pLine.Endpoints[0];
                Point3D p1 = pLine.Endpoints[1];

                sdPlane plane0 = new sdPlane();
                plane0.Set(ocsPoints[3], ocsPoints[1], ocsPoints[0]);

                CollectSegmentIntersections(p0, p1, pList, true, plane0, VertexList[0], m_dRad);
            }
            else if (pObj is LineHoldObject)
            {
                sdLine line;
                // A held line is first moved by its holder's display matrix so it is tested where
                // it is shown.
                line = (pObj as sdHoldObj).pObj as sdLine;
                Point3D[] pts = new Point3D[2];
                pts[0] = line.VertexList[0];
                pts[1] = line.VertexList[1];
                (pObj as sdHoldObj).GetDisplayMatrix().TransFormPts(pts);
                Point3D pt0 = pts[0];
                Point3D pt1 = pts[1];

                sdPlane plane0 = new sdPlane();
                plane0.Set(this.ocsPoints[3], this.ocsPoints[1], this.ocsPoints[0]);

                CollectSegmentIntersections(pt0, pt1, pList, true, plane0, VertexList[0], m_dRad);
            }
        }

        /// <summary>
        ///  두 점을 연결하는 선분과 중점이 원의 중점과 일치하는 평면과의 교차점들을 리스트에 전달
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void CollectLineIntersections(Point3D a, Point3D b, Point3DList pList)
        {
            // Builds this circle's plane and intersects the infinite line through a and b, in
            // world coordinates, with it.
            sdPlane pPlane = new sdPlane();
            pPlane.Set(ocsPoints[3], ocsPoints[1], ocsPoints[0]);
            CollectRayIntersections(a, b, pList, false, pPlane, VertexList[0], m_dRad);
            pPlane = null;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool CollectSegmentIntersections(Point3D a, Point3D b, List<SnapPoint> pList, bool bIsSeg, sdPlane pPlane, Point3D c, double r)
        {
            // The signed plane distances classify the line. The product test below relies on their
            // signs.
            double dw1 = pPlane.DisFromPlane(a);
            double dw2 = pPlane.DisFromPlane(b);

            bool bIsCrossTypeCrossing = false;
            // Both ends within 1e-4 of the plane count as a true in-plane intersection. Anything
            // else is reported as an apparent intersection.
            if ((Math.Abs(dw1) < 0.0001) && (Math.Abs(dw2) < 0.0001))
            {
                bIsCrossTypeCrossing = false;
            }
            else
            {
                bIsCrossTypeCrossing = true;
            }

            OSnapType crossType;
            if (bIsCrossTypeCrossing)
            {
                crossType = OSnapType.Apparentintersect;
            }
            else
            {
                crossType = OSnapType.intersection;
            }

            double y1 = 0, y2 = 0;

            // Moves the endpoints and centre into the circle's local frame for the ray solve.
            sdMatrix ms = GetOCSMatrix();
            sdMatrix mo = ms.Inverse();

            // The line is captured in world coordinates before the transform. A matrix transform
            // keeps parameters along a line, so GetPoint on the local parameters yields world
            // points.
            Line3D pLine = new Line3D(a, b);
            mo.TransFormPts(ref a);
            mo.TransFormPts(ref b);
            mo.TransFormPts(ref c);

            // y1 and y2 are line parameters, with 0 at a and 1 at b. When no solution exists, the
            // method returns false with nothing added.
            bool bRet = sdMath.RaySphereSolve(a, b, c, r, ref y1, ref y2);
            if (!bRet)
                return false;


            // In segment mode only parameters from 0 to 1 are kept. For example, 0.2 and 1.3 keep
            // just the first point.
            if (bIsSeg)
            {
                if (y1 >= 0 && y1 <= 1.0)
                    pList.Add(new SnapPoint(pLine.GetPoint(y1), crossType));

                if (y2 >= 0 && y2 <= 1.0)
                    pList.Add(new SnapPoint(pLine.GetPoint(y2), crossType));

            }
            else
            {
                // In infinite-line mode both solutions are added, wherever they fall.
                pList.Add(new SnapPoint(pLine.GetPoint(y1), crossType));
                pList.Add(new SnapPoint(pLine.GetPoint(y2), crossType));
            }

            // An in-plane line is finished here.
            if (!bIsCrossTypeCrossing)
                return true;

            // Both ends on the same side mean the line never pierces the plane. Points added above
            // remain in the list even though false is returned.
            if ((dw1 * dw2) > 0)
            {
                return false;
            }

            // The end points and the centre are mapped back to world before the plane piercing
            // point is found.
            ms.TransFormPts(ref a);
            ms.TransFormPts(ref b);
            ms.TransFormPts(ref c);

            // Finds where the world line pierces the circle's plane.
            Point3D p0 = pPlane.intersectPoint(a, b);

            // The piercing point counts only if it lies on the circle, within 0.001 of the radius.
            if (Math.Abs(p0.Distance(c) - r) < 0.001)
            {
                pList.Add(new SnapPoint(p0, crossType));
            }

            return true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal bool CollectRayIntersections(Point3D a, Point3D b, Point3DList pList, bool bIsSeg, sdPlane pPlane, Point3D c, double r)
        {
            // Works entirely in world coordinates, unlike CollectSegmentIntersections.
            double dw1 = pPlane.DisFromPlane(a);
            double dw2 = pPlane.DisFromPlane(b);

            // With both ends in the plane, the ray-sphere parameters are used directly, where 0 is
            // a and 1 is b.
            if ((Math.Abs(dw1) < 0.0001) && (Math.Abs(dw2) < 0.0001))
            {

                double y1 = 0, y2 = 0;

                // When the ray misses the sphere, it returns false and nothing is added.
                bool bRet = sdMath.RaySphere(a, b, c, r, ref y1, ref y2);
                if (!bRet)
                    return false;

                Line3D pLine = new Line3D(a, b);


                if (bIsSeg)
                {
                    if (y1 >= 0 && y1 <= 1.0)
                        pList.Add(pLine.GetPoint(y1));

                    if (y2 >= 0 && y2 <= 1.0)
                        pList.Add(pLine.GetPoint(y2));

                }
                else
                {
                    pList.Add(pLine.GetPoint(y1));
                    pList.Add(pLine.GetPoint(y2));
                }

                return true;
            }

            // Ends on the same side cannot cross the plane.
            if ((dw1 * dw2) > 0)
            {
                return false;
            }

            // A crossing line touches the circle at most at its plane piercing point. That point
            // is kept only when it lies within 0.001 of the radius.
            Point3D p0 = pPlane.intersectPoint(a, b);

            if (Math.Abs(p0.Distance(c) - r) < 0.001)
            {
                pList.Add(p0);
            }

            return true;
        }

        /// <summary>
        ///  로컬 x,y 축 좌표 구하기
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal virtual void OnEnterEdit()
        {
            // Copies the four world quadrant points from the last RebuildPolygon into grips 1 to
            // 4. Any dragged grip therefore snaps back onto its axis position.
            VertexList[1] = tempPlist[0];
            VertexList[2] = tempPlist[1];
            VertexList[3] = tempPlist[2];
            VertexList[4] = tempPlist[3];
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ResetLocalGeometry()
        {
            // Performs the same copy as OnEnterEdit. It is the override the base class calls.
            VertexList[1] = tempPlist[0];
            VertexList[2] = tempPlist[1];
            VertexList[3] = tempPlist[2];
            VertexList[4] = tempPlist[3];
        }

        /// <summary>
        ///  화면 위치를 지나는 선과 원의 두 교차점을 가까운 순서로 구함
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void GetWindowIntersections(ref Point3D a, ref Point3D b, Point3D c)
        {
            // Maps the given point to window coordinates and back, giving a world point on the
            // view ray. The success flag is not checked.
            Point3D windowPos = document.ActiveRenderer.GetWindowPointEx(c);
            bool ret = false;
            Point3D from = ScreenToWorld(new Point2D(windowPos.X, windowPos.Y), ref ret);

            double y1 = 0, y2 = 0;
            // Casts the ray from that point through the centre, so it always crosses the circle's
            // sphere at two parameters.
            sdMath.RaySphere(from, VertexList[0], VertexList[0], m_dRad, ref y1, ref y2);
            Line3D pLine = new Line3D(from, VertexList[0]);
            a = pLine.GetPoint(y1);
            b = pLine.GetPoint(y2);
            // Swaps the two hits when needed so that a is the one nearer the ray origin.
            if (from.Distance(a) > from.Distance(b))
            {
                Point3D temp = new Point3D(a);
                a = new Point3D(b);
                b = new Point3D(temp);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ExportTo(DrawLists p)
        {
            // Listed for wire drawing only.
            p.WireObjects.Add(this);
        }

        /// <summary>
        ///  로컬 x,y,-x,-y 축의 월드 좌표 구하기
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void RebuildPolygon(double a)
        {
            // Starts from the OCS matrix. The centre translation added below places the local XY
            // outline around the centre in world space.
            sdMatrix ot = GetOCSMatrix();

            int i;
            double ang, freq;
            double perPI = Math.PI * 2;
            // The outline uses 38 steps of 2π/38 ≈ 0.165 rad. Point 38 lands at 2π, on top of
            // point 0, and point 39 is then copied from point 0.
            double perPoint = PointCount - 2; // 0,1픽셀의 점을 두번 그려서(0ps, 39ps) -2를 함
            freq = (perPI) / (perPoint);
            m_dRad = a;
            ang = 0;
            // Also assigns the argument to m_dRad, so every caller's radius takes effect here.
            pList[0] = new Point3D(m_dRad * (Math.Cos(ang)), m_dRad * (Math.Sin(ang)), 0);
            for (i = 1; i < PointCount - 1; i++)
            {
                // Gives the angle i·freq. For example, i = 19 gives π, the point opposite the
                // start.
                ang = (i - 1 + 1) * freq;
                pList[i] = new Point3D(m_dRad * (Math.Cos(ang)), m_dRad * (Math.Sin(ang)), 0);
            }
            // Closes the ring explicitly before the whole array is transformed.
            pList[PointCount - 1] = pList[0];
            // The translation is applied only to this local copy of the OCS matrix.
            ot.Translate(VertexList[0].x, VertexList[0].y, VertexList[0].z);
            ot.TransFormPts(pList, PointCount);
            // The quadrant points at 0°, 90°, 180° and 270° use the same matrix as the outline, so
            // they lie on it.
            tempPlist[0] = new Point3D(m_dRad * (Math.Cos(sdMath.Toradian(0))), m_dRad * (Math.Sin(sdMath.Toradian(0))), 0);
            tempPlist[1] = new Point3D(m_dRad * (Math.Cos(sdMath.Toradian(90))), m_dRad * (Math.Sin(sdMath.Toradian(90))), 0);
            tempPlist[2] = new Point3D(m_dRad * (Math.Cos(sdMath.Toradian(180))), m_dRad * (Math.Sin(sdMath.Toradian(180))), 0);
            tempPlist[3] = new Point3D(m_dRad * (Math.Cos(sdMath.Toradian(270))), m_dRad * (Math.Sin(sdMath.Toradian(270))), 0);
            ot.TransFormPts(tempPlist);
        }


        /// <summary>
        ///  바운딩 박스의 max, min값을 구하기 (x, y, z 각각의 최대, 최소)
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds(ref Point3D max, ref Point3D min)
        {
            // Frozen circles leave the bounds untouched.
            if (Frozen)
                return;

            base.ExpandBounds(ref max, ref min);
        }

        /// <summary>
        ///  바운딩 박스의 max, min값을 구하기
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ExpandBoundsWindow(IRenderer rend, ref Point3D max, ref Point3D mini)
        {
            // Only the depth of the centre in window coordinates is folded in. The x and y values
            // of max and mini are not changed here.
            Point3D t = rend.GetWindowPointEx(this.VertexList[0]);
            if (max.z < t.z)
                max.z = t.z;

            if (mini.z > t.z)
                mini.z = t.z;
        }

        /// <summary>
        ///  절두체내에서 줌할 때 객체가 선정되는지 판정
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override bool IsSphereInFrustum(Frustum.sdFrustumClass frus)
        {
            // Uses the centre and radius as a bounding sphere.
            if (!frus.SphereInFrustum((this.VertexList[0].X), (this.VertexList[0].Y), (this.VertexList[0].Z), (this.m_dRad)))
                return false;

            return true;
        }

        /// <summary>
        ///  속성 : bounding box dirty
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void UpdateBounds()
        {
            base.UpdateBounds();
        }

        /// <summary>
        ///  bounding Box 존재 유무의 판정
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override bool IsSelfClosed()
        {
            return true;
        }

        /// <summary>
        ///  절두체안에 객체의 존재 유무를 판정
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override bool IsVisibleIn(IRenderer render)
        {
            // A document-wide draw flag hides circles entirely.
            if (document.DocInter.DrawOnlyIGouround)
                return false;

            // The sphere test runs with values cast to float.
            if (!render.Frustum.SphereInFrustum((float)(this.VertexList[0].X), (float)(this.VertexList[0].Y), (float)(this.VertexList[0].Z), (float)(this.m_dRad)))
                return false;

            // OnCullPass runs only for circles that pass both tests.
            OnCullPass();

            return true;
        }

        /// <summary>
        ///  Counter ++
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void OnSelected()
        {
            // Increments the same shared counter the constructors increment.
            Counter++;
        }

        /// <summary>
        ///  X-or color 값으로 설정하여 pList에 있는 Point들로 Polygon 형성
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void RenderOverlay(IRenderer render)
        {
            // XOR colouring lets the overlay be drawn and erased by drawing it again.
            render.SetXorColor(LineColor._colorOgl);
            if (this.FillMode)// FillMode==true라면 
            {
                // An alpha below 1 draws only the transparent fill, without an outline.
                if (LineColor._colorOgl[3] < 1.0f)// _colorOgl[3] = alpha값
                {
                    // The 39 points still close the shape, because point 38 coincides with point
                    // 0.
                    render.DrawTranparentPolygon(pList, PointCount - 1);
                }
                else
                {
                    // An opaque fill draws the outline and then the filled polygon.
                    render.DrawLine(pList, PointCount - 1, false);
                    render.Draw2DPolygon(pList, PointCount - 1);
                }
            }
            else
            {
                render.DrawLine(pList, PointCount - 1, false);
            }
        }

        /// <summary>
        ///  draw 1
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void drawer(IRenderer a)
        {
            // Frozen or culled circles draw nothing.
            if (Frozen == true)
                return;

            if (IsVisibleIn(a) == false)
                return;

            // Below the renderer's size limit, the circle collapses to a single point at its
            // centre.
            if (m_dRad < a.TooSmallLimit)
            {
                a.DrawSinglePoint(VertexList[0]);
            }
            else
            {
                if (this.FillMode)
                {
                    if (LineColor._colorOgl[3] < 1.0f)
                    {
                        // A null line pattern means a continuous line over all 40 points.
                        // Otherwise the dash arrays built by NotifyChanged are drawn.
                        if (LineTypePtr.linePattern == null)
                            a.DrawLine(pList, PointCount, false);
                        else
                            DrawLineCache(a);
                        // The fill is drawn after the outline or dashes.
                        a.DrawTranparentPolygon(pList, PointCount - 1);
                    }
                    else
                    {
                        if (LineTypePtr.linePattern == null)
                            a.DrawLine(pList, PointCount, false);
                        else
                            DrawLineCache(a);
                        a.Draw2DPolygon(pList, PointCount - 1);
                    }
                }
                else
                {
                    if (LineTypePtr.linePattern == null)
                        a.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(a);
                }
            }
        }

        /// <summary>
        ///  draw 2
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void DrawBody(IRenderer render)
        {
            // Skips the visibility and size checks. It draws either the fill or the plain outline.
            if (Frozen)
                return;

            if (this.FillMode)
            {
                render.Draw2DPolygon(pList, PointCount - 1);
            }
            else
                render.DrawLine(pList, PointCount - 1, false);
        }

        /// <summary>
        ///  색을 설정하여 그림
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void DrawColored(bool color)
        {
            // Draws with the active renderer. The draw colours are set first only when color is
            // true.
            IRenderer a = document.ActiveRenderer;
            if (Frozen)
                return;

            if (color)
                SetDrawColors(a);

            if (this.FillMode)
            {
                if (LineColor._colorOgl[3] < 1.0f)
                {
                    // Transparent fills use the unlit line colour.
                    a.NoLightColor(LineColor._colorOgl);
                    if (LineTypePtr.linePattern == null)
                        a.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(a);
                    a.DrawTranparentPolygon(pList, PointCount - 1);
                }
                else
                {
                    if (LineTypePtr.linePattern == null)
                        a.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(a);
                    a.Draw2DPolygon(pList, PointCount - 1);
                }
            }
            else
            {
                if (LineTypePtr.linePattern == null)
                    a.DrawLine(pList, PointCount, false);
                else
                    DrawLineCache(a);
            }
        }

        /// <summary>
        ///  표시 상태를 기록하며 그림
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void RenderShaded(IRenderer render)
        {
            // RenderShaded records one of three display outcomes: fail when culled, point when too
            // small, and pass otherwise.
            if (Frozen)
                return;

            if (!IsVisibleIn(render))
            {
                // Records fail for a culled circle before returning.
                InteractionAttributes.DispStatus = DisplayStatus.fail;
                return;
            }

            SetDrawColors(render);
            // Records point for a circle below the size limit and draws only its centre.
            if (m_dRad < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
                InteractionAttributes.DispStatus = DisplayStatus.point;
                return;
            }

            // Records pass before any drawing of the outline or fill.
            InteractionAttributes.DispStatus = DisplayStatus.pass;
            if (this.FillMode)
            {
                if (LineColor._colorOgl[3] < 1.0f)
                {
                    render.NoLightColor(LineColor._colorOgl);
                    if (LineTypePtr.linePattern == null)
                        render.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(render);
                    render.DrawTranparentPolygon(pList, PointCount - 1);
                }
                else
                {
                    if (LineTypePtr.linePattern == null)
                        render.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(render);
                    render.Draw2DPolygon(pList, PointCount - 1);
                }
            }
            else
            {
                if (LineTypePtr.linePattern == null)
                    render.DrawLine(pList, PointCount, false);
                else
                    DrawLineCache(render);
            }

            // Applies the line width only on the full-draw path. The culled and point paths return
            // before reaching this.
            ApplyLineWidth();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void DrawHighlight(IRenderer render)
        {
            // Delegates entirely to drawer, including its frozen and visibility checks.
            drawer(render);
        }

        /// <summary>
        ///  draw 3
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void DrawWireframe()
        {
            // Has no frozen or visibility test. It always draws a continuous outline, never
            // dashes.
            IRenderer a = document.ActiveRenderer;
            if (this.FillMode)
            {
                if (LineColor._colorOgl[3] < 1.0f)
                {
                    a.DrawTranparentPolygon(pList, PointCount - 1);
                }
                else
                {
                    a.DrawLine(pList, PointCount - 1, false);
                    a.Draw2DPolygon(pList, PointCount - 1);
                }
            }
            else
                a.DrawLine(pList, PointCount - 1, false);
        }

        /// <summary>
        ///  draw 4
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void RenderGeometry(IRenderer render)
        {
            if (Frozen)
                return;
            if (IsVisibleIn(render) == false)
                return;
            // Sets an XOR background colour from the line colour. This DrawLine overload takes no
            // point count.
            render.SetXORBackgroundColor(LineColor._colorOgl);
            if (m_dRad < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
            }
            else
            {
                if (this.FillMode)
                {
                    if (LineColor._colorOgl[3] < 1.0f)
                    {
                        if (LineTypePtr.linePattern == null)
                            render.DrawLine(pList, false);
                        else
                            DrawLineCache(render);

                        render.DrawTranparentPolygon(pList, PointCount - 1);
                    }
                    else
                    {
                        if (LineTypePtr.linePattern == null)
                            render.DrawLine(pList, false);
                        else
                            DrawLineCache(render);

                        render.Draw2DPolygon(pList, PointCount - 1);
                    }
                }
                else
                {
                    if (LineTypePtr.linePattern == null)
                        render.DrawLine(pList, false);
                    else
                        DrawLineCache(render);
                }
            }
        }

        /// <summary>
        ///  화면에 객체 그림
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void Draw(IRenderer render)
        {
            // Always draws a continuous outline, ignoring any line pattern. It also skips the
            // visibility test.
            if (Frozen)
                return;

            if (m_dRad < render.TooSmallLimit)
            {
                render.DrawSinglePoint(VertexList[0]);
            }
            else
            {
                if (this.FillMode)
                {
                    if (LineColor._colorOgl[3] < 1.0f)
                    {
                        render.DrawLine(pList, PointCount - 1, false);
                        render.DrawTranparentPolygon(pList, PointCount - 1);
                    }
                    else
                    {
                        render.DrawLine(pList, PointCount - 1, false);
                        render.Draw2DPolygon(pList, PointCount - 1);
                    }
                }
                else
                    render.DrawLine(pList, PointCount - 1, false);
            }
        }

        /// <summary>
        ///  마우스 위치로 window point의 위치를 설정
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void SetWindowVertex(int vertexNum, Point2D pt1)
        {
            // Grip 0 moves the whole circle by the map-space difference between the cursor and the
            // current centre.
            if (vertexNum == 0)
            {
                Point3D pt = VertexList[vertexNum];

                // For example, a centre at (0,0,0) and a cursor mapping to (2,1,0) gives a shift
                // of (2,1,0) for the frame and the centre.
                Point3D p1 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));
                Point3D v = p1 - pt;
                // The four frame points move with the centre so the plane and normal follow.
                for (int k = 0; k < 4; k++)
                {
                    this.ocsPoints[k].X += v.X;
                    this.ocsPoints[k].Y += v.Y;
                    this.ocsPoints[k].Z += v.Z;
                }
                VertexList[vertexNum] += v;
                // The radius is kept, so only the position changes.
                if (VertexList.Count >= 2)
                    RebuildPolygon(m_dRad);

                OnEnterEdit();
            }
            else
            {
                bool ret = false;
                // Other grips set the radius from the world point under the cursor.
                Point3D p = ScreenToWorld(new Point2D(pt1.X, pt1.Y), ref ret);
                if (!ret)
                {
                    // When the screen ray fails, the centre and frame are shifted by GetOcsOffset of
                    // the grip, and the radius is measured to the old grip.
                    Point3D pointEx = GetOcsOffset(VertexList[vertexNum]);
                    for (int k = 0; k < 4; k++)
                    {
                        this.ocsPoints[k].X += pointEx.X;
                        this.ocsPoints[k].Y += pointEx.Y;
                        this.ocsPoints[k].Z += pointEx.Z;
                    }
                    // Shifts the centre by the same offset as the frame. The radius is then taken
                    // as the distance to the grip's old position.
                    VertexList[0] += pointEx;

                    if (VertexList.Count >= 2)
                        RebuildPolygon(VertexList[0].Distance(VertexList[vertexNum]));
                }
                else
                {
                    // Writes the grip before checking it. A NaN result returns early, skipping the
                    // OnEnterEdit and NotifyChanged calls below.
                    VertexList[vertexNum] = p;
                    if (p.IsNaN())
                        return;
                    // For example, a centre at (0,0,0) and a cursor at (3,4,0) give radius 5.
                    if (VertexList.Count >= 2)
                        RebuildPolygon(VertexList[0].Distance(p));
                }

                // Resets all four grips onto their axis positions at the new radius.
                OnEnterEdit();
            }

            // Rebuilds the dash arrays for the new outline.
            NotifyChanged();
        }

        /// <summary>
        ///  키보드로 window point의 위치를 가져옴
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt0"></param>
        /// <param name="vertexNum"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
        {
            // Handles a keyboard move given as a window-space pair, from pt0 to pt1.
            Point3D p0 = VertexList[vertexNum];
            if (vertexNum == 0)
            {
                Point3D q1 = document.GetMapPoint(new Point2D(pt0.X, pt0.Y));
                Point3D q2 = document.GetMapPoint(new Point2D(pt1.X, pt1.Y));

                // For grip 0, the shift is the difference between the two map points, so the
                // centre keeps its offset from the pointer.
                Point3D d = q2 - q1;

                for (int k = 0; k < 4; k++)
                {
                    this.ocsPoints[k].X += d.X;
                    this.ocsPoints[k].Y += d.Y;
                    this.ocsPoints[k].Z += d.Z;
                }

                // The centre vertex moves together with the ocsPoints.
                VertexList[vertexNum] += d;
                if (VertexList.Count >= 2)
                    RebuildPolygon(m_dRad);

                OnEnterEdit();
            }
            else
            {
                // For other grips, only the end position matters.
                SetWindowVertex(vertexNum, pt1);
            }
        }

        /// <summary>
        ///  world vertex 설정
        /// </summary>
        /// <param name="vertexNum"></param>
        /// <param name="point"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void SetWorldVertex(int vertexNum, Point3D point)
        {
            // Sets a grip to a world point. The centre translates the circle, and any other grip
            // resizes it.
            Point3D p0 = VertexList[vertexNum];
            if (vertexNum == 0)
            {
                // For example, a centre at (1,1,0) moved to (4,5,0) shifts the frame and centre by
                // (3,4,0).
                Point3D ov = point - p0;

                for (int k = 0; k < 4; k++)
                {
                    this.ocsPoints[k].X += ov.X;
                    this.ocsPoints[k].Y += ov.Y;
                    this.ocsPoints[k].Z += ov.Z;
                }

                VertexList[vertexNum] += ov;
                if (VertexList.Count >= 2)
                    RebuildPolygon(m_dRad);

                OnEnterEdit();
                return;
            }

            {
                // After this step p0 equals the target point.
                Point3D d = point - p0;
                p0 += d;
                Point3D v2 = point;
                // A noticeable OCS offset of the target, longer than 0.001, shifts the frame and
                // centre before the radius is measured.
                Point3D v3 = GetOcsOffset(p0);
                if (v3.Length() > 0.001)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        this.ocsPoints[k].X += v3.X;
                        this.ocsPoints[k].Y += v3.Y;
                        this.ocsPoints[k].Z += v3.Z;
                    }
                    VertexList[0] += v3;

                    if (VertexList.Count >= 2)
                    {
                        // The radius is the distance from the shifted centre to the target.
                        double tmpRad = VertexList[0].Distance(p0);
                        RebuildPolygon(tmpRad);
                    }
                }
                else
                {
                    // Otherwise the radius is the direct distance to the target. For example,
                    // centre (0,0,0) and target (0,6,0) give 6.
                    p0 = v2;
                    if (v2.IsNaN())
                    {
                        return;
                    }
                    if (VertexList.Count >= 2)
                    {
                        double tmpRad = VertexList[0].Distance(v2);
                        RebuildPolygon(tmpRad);
                    }
                }
                // Moves the grips back onto their axis positions.
                OnEnterEdit();
            }
        }

        /// <summary>
        /// Adds no vertices for circles.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendVertices(Point3DList pList)
        {
        }

        /// <summary>
        ///  중점 값을 Point 리스트에 추가
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AppendCenterPoints(Point3DList pList)
        {
            // Supplies the centre for centre snapping.
            pList.Add(VertexList[0]);
        }

        /// <summary>
        ///  bounding box의 max, min 값의 최신화
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ExpandBounds( ref Point3D max, ref Point3D min, IRenderer render)
        {
            // Projects every outline point, including the closing duplicate, to window
            // coordinates.
            for (int i = 0; i < PointCount; i++)
            {
                Point3D pt = render.GetWindowPointEx(pList[i]);
                // Because of the else-if, a value that raises max is not compared with min in the
                // same step.
                if (max.x < pt.x)
                    max.x = pt.x;
                else if (min.x > pt.x)
                    min.x = pt.x;

                if (max.y < pt.y)
                    max.y = pt.y;
                else if (min.y > pt.y)
                    min.y = pt.y;

                if (max.z < pt.z)
                    max.z = pt.z;
                else if (min.z > pt.z)
                    min.z = pt.z;
            }
        }

        /// <summary>
        ///  절두체 범위 내에 있는 기준점
        /// </summary>
        /// <param name="mostLeft"></param>
        /// <param name="mostRight"></param>
        /// <param name="mostTop"></param>
        /// <param name="mostBottom"></param>
        /// <param name="frus"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, External.Rendering.sdFrustum frus)
        {
            // Scans the outline for the points that reach furthest along each frustum zoom axis.
            int size = PointCount;
            double xval = 0, yval = 0;
            for (int i = 0; i < size; i++)
            {
                Point3D pt = pList[i];
                // pt is passed by ref, so the stored Position is whatever the call leaves in it.
                frus.GetFrustumZoomValue(ref pt, ref xval, ref yval);

                // The smallest x value updates the leftmost probe and the largest updates the
                // rightmost.
                if (xval < mostLeft.Distance)
                {
                    mostLeft.Position = pt;
                    mostLeft.Distance = xval;
                }

                if (xval > mostRight.Distance)
                {
                    mostRight.Position = pt;
                    mostRight.Distance = xval;
                }

                // The smallest y value updates the top probe and the largest updates the bottom.
                if (yval < mostTop.Distance)
                {
                    mostTop.Position = pt;
                    mostTop.Distance = yval;
                }

                if (yval > mostBottom.Distance)
                {
                    mostBottom.Position = pt;
                    mostBottom.Distance = yval;
                }
            }
        }

        /// <summary>
        ///  points 리스트에 모든 점 추가
        /// </summary>
        /// <param name="points"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void GetAllPoint(Point3DList points)
        {
            // Samples the circle independently of pList. It assumes the list starts empty, since
            // the transform and the centre shift both index from 0.
            sdMatrix pOcs = GetOCSMatrix();

            Point3D[] gripPoints = new Point3D[2];
            gripPoints[0] = VertexList[0];

            // CircleRadius
            gripPoints[1] = VertexList[1];

            int i;
            double ang;

            ang = 0;

            // Resets m_dRad to the distance from the centre to grip 1. For example, (0,0,0) to
            // (3,4,0) gives 5.
            m_dRad = Math.Pow(Math.Pow((gripPoints[0].X - gripPoints[1].X), 2) + Math.Pow((gripPoints[0].Y - gripPoints[1].Y), 2) + Math.Pow((gripPoints[0].Z - gripPoints[1].Z), 2), 0.5);

            // Uses 9° steps for 40 points, so the last point is at 351° and 360° is not repeated.
            double perDegree = 360.0 / PointCount;
            for (i = 0; i < PointCount; i++)
            {
                Point3D p = new Point3D(0, 0, 0);
                p.X = (m_dRad * (Math.Cos(sdMath.Toradian(ang))));
                p.Y = (m_dRad * (Math.Sin(sdMath.Toradian(ang))));
                p.Z = 0;

                ang += perDegree;

                points.Add(p);
            }
            // Rotates the local points into the circle's frame. The centre is added afterwards.
            pOcs.TransFormPts(points, PointCount);

            for (i = 0; i < PointCount; i++)
            {
                points[i] += gripPoints[0];
            }
        }

        /// <summary>
        ///  Circle Object Clone
        /// </summary>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override sdBase Clone()
        {
            // Creating the copy bumps the shared counter. Its pre-sized vertex list is cleared
            // before CloneInto fills it.
            sdCircle pObj = new sdCircle();
            pObj.VertexList.Clear();

            CloneInto(pObj);

            // The radius and fill are set after CloneInto copies the base state.
            pObj.m_dRad = this.m_dRad;
            pObj.m_bFill = this.m_bFill;

            // Regen builds the copy's outline, grips, bounds and dashes from the copied state.
            pObj.Regen();

            return pObj;
        }

        /// <summary>
        ///  월드 좌표계 기준의 그립변화를 적용한다.
        /// </summary>
        /// <param name="vertexNum"></param>
        /// <param name="vec"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void OffsetVertex(int vertexNum, Point3D vec)
        {
            // Applies a world-space shift to a grip.
            Point3D p1 = VertexList[vertexNum];

            // Shifting grip 0 moves the frame, centre and all four grips by the same vector. The
            // radius is unchanged.
            if (vertexNum == 0)
            {
                for (int k = 0; k < 4; k++)
                {
                    this.ocsPoints[k].X += vec.X;
                    this.ocsPoints[k].Y += vec.Y;
                    this.ocsPoints[k].Z += vec.Z;
                }
                VertexList[0] += vec;
                VertexList[1] += vec;
                VertexList[2] += vec;
                VertexList[3] += vec;
                VertexList[4] += vec;
                if (VertexList.Count >= 2)
                    RebuildPolygon(m_dRad);

                return;
            }

            // 모니터 좌표계를 기준으로 다시 설정
            p1 += vec;

            Point3D movedPoint = p1;

            bool ret = false;
            // Projects the moved grip to the window and casts it back to get a world point on the
            // view ray.
            Point3D windowPoint = document.GetWindowPoint(movedPoint);

            Point3D rayPoint = ScreenToWorld(new Point2D(windowPoint.X, windowPoint.Y), ref ret);
            if (!ret)
            {
                // When the ray fails, the frame and centre shift by the moved grip's OCS offset.
                // The radius becomes the distance to the moved grip.
                Point3D shift = GetOcsOffset(p1);
                for (int k = 0; k < 4; k++)
                {
                    this.ocsPoints[k].X += shift.X;
                    this.ocsPoints[k].Y += shift.Y;
                    this.ocsPoints[k].Z += shift.Z;
                }

                VertexList[0] += shift;
                if (VertexList.Count >= 2)
                    RebuildPolygon(VertexList[0].Distance(p1));
            }
            else
            {
                // Prints the window point. It also prints the moved grip and the ray point when
                // they differ, using text from the string table.
                document.PrintPoint(StringTable.GetString2(21096), windowPoint);
                if (!p1.Equal(rayPoint))
                {
                    document.PrintPoint(StringTable.GetString2(20802), p1);
                    document.PrintPoint(StringTable.GetString2(20818), rayPoint);
                }

                // A NaN ray point leaves the circle unchanged.
                if (rayPoint.IsNaN())
                    return;
                // The radius becomes the centre's distance to the ray point. This path does not
                // call OnEnterEdit, so grips 1 to 4 keep their old values.
                if (VertexList.Count >= 2)
                    RebuildPolygon(VertexList[0].Distance(rayPoint));
            }
        }

        /// <summary>
        ///  객체를 이동하는 함수
        /// </summary>
        /// <param name="t"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Move(Point3D t)
        {
            // Translates through the base class, then rebuilds the outline at the same radius and
            // refreshes the bounds.
            base.Move(t);
            RebuildPolygon(m_dRad);
            UpdateBounds();
        }

        /// <summary>
        ///  객체에 행렬을 적용하는 함수
        /// </summary>
        /// <param name="mat"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void ApplyMatrix(sdMatrix mat)
        {
            // Transforms vertices, frame and outline in place, without rebuilding from angles.
            mat.TransFormPts(VertexList._array);
            mat.TransFormPts(ocsPoints);
            // Re-measures the radius along grip 1 only. For example, a uniform scale of 2 turns
            // radius 5 into 10.
            m_dRad = VertexList[0].Distance(VertexList[1]);
            // tempPlist is not transformed here, so a later OnEnterEdit copies the positions it
            // held before this matrix.
            mat.TransFormPts(pList, PointCount);

            // The dash arrays are rebuilt only for patterned line types.
            if (LineTypePtr.linePattern == null) return;

            NotifyChanged();
        }

        /// <summary>
        ///  객체를 회전하는 함수
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="angle"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Rotate(Point3D p1, Point3D p2, double angle)
        {
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            // Builds a rotation by angle about the axis through p1 and p2, and reuses ApplyMatrix
            // for it.
            mat.Rotate(p1, p2, angle);
            ApplyMatrix(mat);
            UpdateBounds();
        }

        /// <summary>
        ///  객체의 크기를 조정하는 함수
        /// </summary>
        /// <param name="sx"></param>
        /// <param name="sy"></param>
        /// <param name="sz"></param>
        /// <param name="center"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Scaling(double sx, double sy, double sz, Point3D center)
        {
            // Scales the frame and vertices. The outline is then rebuilt as a circle rather than
            // stretched.
            sdMatrix mat = new sdMatrix();
            mat.SetIdentity();
            mat.Scale(sx, sy, sz, center);
            // The radius is measured again from the scaled centre to the scaled grip 1 before
            // RebuildPolygon draws the outline.
            sdMatrix.TransFormPts(ocsPoints, mat.mat, 4);
            mat.TransFormPts(VertexList._array);
            // The radius follows grip 1. With sx = 2 and sy = 1, a grip on the local X axis at 5
            // gives radius 10, and the outline stays round.
            RebuildPolygon(VertexList[0].Distance(VertexList[1]));
            UpdateBounds();
        }

        /// <summary>
        ///  clean, ocs line pattern을 재생성하는 함수
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Regen()
        {
            // The order matters: the outline and tempPlist come first, then the grips copied from
            // them, then the bounds and dashes based on both.
            RebuildPolygon(m_dRad);
            OnEnterEdit();
            UpdateBounds();
            NotifyChanged();

            // Clears the regeneration flag once everything is rebuilt.
            needsRegen = false;
        }

        /// <summary>
        ///  반경 점의 좌표와 색을 배열에 기록
        /// </summary>
        /// <param name="wireLine"></param>
        /// <param name="colorLine"></param>
        /// <param name="count"></param>
        /// <param name="NumVert"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void WriteWireVertex(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
            // Emits grip 1 as one wire vertex.
            wireLine[count] = (float)VertexList[1].x;
            wireLine[count + 1] = (float)VertexList[1].y;
            wireLine[count + 2] = (float)VertexList[1].z;
            // Copies the first three colour components at the same offset. count then advances by
            // 3 and NumVert by 1.
            Array.Copy(LineColor._colorOgl, 0, colorLine, count, 3);
            count += 3;
            NumVert++;
        }

        /// <summary>
        ///  원 위의 점 리스트 가져오기
        /// </summary>
        /// <param name="numOfPoints"></param>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static Point3DList GetCirclePoint(int numOfPoints, Point3D center, double radius)
        {
            // 원의 Point List를 구함
            if (numOfPoints < 3)
            {
                // 3 포인트 이상을 지정해야 복원 가능하다.
                return null;
            }

            // Lays points on a circle in the world XY plane around the centre. Fewer than 3 points
            // return null.
            Point3DList List = new Point3DList();
            int i;
            double ang, freq;
            double perPI = Math.PI * 2;
            double perPoint = numOfPoints;
            freq = perPI / perPoint;
            for (i = 0; i < numOfPoints; i++)
            {
                // The first point is at angle 0 and no closing duplicate is added. For example, n
                // = 4, r = 2 and centre (1,1,0) give (3,1), (1,3), (-1,1) and (1,-1).
                ang = i * freq;
                Point3D p = new Point3D(0, 0, 0);
                p.X = (radius * (Math.Cos(ang)));
                p.Y = (radius * (Math.Sin(ang)));
                p.Z = 0;

                List.Add(p);
            }

            // The points are built around the origin and then shifted by the centre.
            for (i = 0; i < numOfPoints; i++)
            {
                
                List[i] += center;
            }
            return List;
        }

        /// <summary>
        ///  원 위의 점 리스트 가져오기
        /// </summary>
        /// <param name="numOfPoints"></param>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="reverse"></param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public static List<Point2D> GetCirclePoint(int numOfPoints, Point2D center, double radius, bool reverse)
        {
            // 원의 Point List를 구함
            if (numOfPoints < 3)
            {
                // 3 포인트 이상을 지정해야 복원 가능하다.
                return null;
            }

            var List = new List<Point2D>();
            int i;
            double ang, freq;
            double perPI = Math.PI * 2;
            double perPoint = numOfPoints;
            // Each step is 2π/n. For example, n = 6 gives steps of 60°.
            freq = perPI / perPoint;
            for (i = 0; i < numOfPoints; i++)
            {
                ang = i * freq;
                Point2D p = new Point2D(0, 0);
                p.X = (radius * (Math.Cos(ang)));
                p.Y = (radius * (Math.Sin(ang)));

                List.Add(p);
            }

            for (i = 0; i < numOfPoints; i++)
            {
                List[i] += center;
            }
            // Reversing makes the order clockwise. For n = 4 the list then starts at 270° and ends
            // at 0°.
            if (reverse)
            {
                var NewList = new List<Point2D>(List);
                List.Clear();
                for (i = NewList.Count - 1; i >= 0; i--)
                {
                    List.Add(NewList[i]);
                }
            }
            return List;
        }

        /// <summary>
        ///  파일 읽기나 저장시 필요
        /// </summary>
        /// <param name="id"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AssignId(ref int id)
        {
            // Hands out the current id and advances it, so successive entities get sequential ids.
            EntityId = id;
            id++;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override sdPolyhatch ReadHatch(DxfEntityReader reader)
        {
            // Only filled circles produce a hatch. Unfilled circles return null.
            if (FillMode)
            {
                // Uses the document's first hatch pattern.
                sdPolyhatch hatch = Document.CreatePolyhatch(Document.HatchPatterns[0]);

                // Carries over either the true colour or the colour index, then the by-colour
                // flag.
                if (LineColor.UseTrueType == true)
                {
                    hatch.LineColor.FromSystemColor(LineColor.RGBColor);
                }
                else
                {
                    hatch.LineColor.ColorIndex = LineColor.ColorIndex;
                }
                hatch.LineColor.ByColor = LineColor.ByColor;


                Point3DList tempList = new Point3DList();
                // The boundary path uses all 40 outline points, including the closing duplicate.
                for (int i = 0; i < PointCount; i++)
                {
                    tempList.Add(pList[i]);
                }
                hatch.AddPolyPath(tempList);
                hatch.RegenAll();
                CopyPropertiesTo(hatch);
                return hatch;
            }
            // Returns null for an unfilled circle.
            return null;
        }

        /// <summary>
        ///  시리얼라이징/메모리스트림쓰기/버전
        /// </summary>
        /// <param name="writer"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Serialize(BinaryWriter writer)
        {
            // Writes the type tag and format version first. Deserialize must read back the same
            // fields in the same order.
            writer.Write("circle");
            //버전 관리
            int ver = 1;
            writer.Write(ver);

            // The base-class state goes before the radius and fill.
            base.Serialize(writer);

            // Only the radius and fill are stored. The outline and grips are rebuilt on load.
            writer.Write(m_dRad);
            writer.Write(m_bFill);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Deserialize(BinaryReader reader)
        {
            // Starts at the version number, so the type tag written by Serialize must already have
            // been consumed.
            int ver = reader.ReadInt32();
            switch (ver)
            {
                case 1:
                    base.Deserialize(reader);
                    ReadCircle(reader);
                    
                    break;
                default:
                    // Any version other than 1 throws.
                    throw new Exception("Invalid object type");
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        void ReadCircle(BinaryReader r)
        {
            // Reads fields in the order Serialize wrote them. base.Deserialize must already have
            // restored the centre and frame that RebuildPolygon uses.
            m_dRad = r.ReadDouble();
            m_bFill = r.ReadBoolean();            
            // Rebuilds the outline and grips from the loaded radius.
            RebuildPolygon(m_dRad);
            OnEnterEdit();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
        {
            // Uses the normalised Z axis as the DXF extrusion direction.
            Point3D A_X = AxisZ;
            A_X.Normalize();

            // Writes group 0 with the entity type, then the common entity groups from the base
            // class.
            dw.WriteStringValue(0, "CIRCLE");
            base.WriteDxfBody(sw, dw);

            // The subclass marker in group 100 is written only for DXF versions that support it.
            if (dw.IsSupportedVersion())
            {
                dw.WriteStringValue(100, "AcDbCircle");
            }

            sdMatrix mat = new sdMatrix();
            // Builds the OCS for the extrusion direction. DXF stores a circle's centre in that
            // OCS, so the world centre is mapped through the inverse.
            sdMath.GetOcsMatrix(A_X, mat);

            sdMatrix imat = mat.Inverse();

            Point3D center = Center;
            // Writes the OCS centre as groups 10, 20 and 30.
            imat.TransFormPts(ref center);

            dw.WriteDoubleValue(10, center.x);
            dw.WriteDoubleValue(20, center.y);
            dw.WriteDoubleValue(30, center.z);

            // Writes the radius as group 40.
            dw.WriteDoubleValue(40, m_dRad);

            // Writes the extrusion direction as groups 210, 220 and 230.
            dw.WriteDoubleValue(210, A_X.x);
            dw.WriteDoubleValue(220, A_X.y);
            dw.WriteDoubleValue(230, A_X.z);
        }

        /// <summary>
        ///  OCS matrix 설정
        /// </summary>
        /// <param name="mat"></param>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void SetOCSAxis(sdMatrix mat)
        {
            // Applies the base-class frame change, then transforms the vertices, outline and
            // quadrant points by the same matrix.
            base.SetOCSAxis(mat);
            sdMatrix.TransFormPts(VertexList._array, mat.mat);

            mat.TransFormPts(pList, PointCount);
            mat.TransFormPts(tempPlist);

            // Refreshes the grips from the transformed quadrant points.
            OnEnterEdit();
        }

        /// <summary>
        /// Line Type Pattern을 적용하기 위해 LenType 객체에 여러 좌표를 전달. 
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void NotifyChanged()
        {
            // if radius is zero
            if (Radius == 0) return;

            // null is continuous linetype
            if (LineTypePtr.linePattern == null)
            {
                // A continuous line type drops any cached dashes and returns.
                base.ClearLineCache();
                return;
            }

            // A zero radius returns earlier and leaves any previous dash arrays in place.
            Point3DList on_Points = new Point3DList();
            Point3DList off_Points = new Point3DList();

            Point3DList tempPoints = new Point3DList();
            int i;
            // Uses points 0 to 38. Point 38 coincides with point 0, so the pattern path is closed.
            for (i = 0; i < PointCount - 1; i++)
            {
                tempPoints.Add(pList[i]);
            }

            // Scales a copy of the pattern by the object and document line-type scales. For
            // example, [0.5, 0.25] with scales 2 and 1 gives [1.0, 0.5].
            double[] temp = new double[LineTypePtr.linePattern.Length];
            Array.Copy(LineTypePtr.linePattern, temp, LineTypePtr.linePattern.Length);
            for (int j = 0; j < temp.Length; j++)
            {
                temp[j] = temp[j] * (LineTypeScale * document.gLineTypeScale);
            }
            // Splits the outline into dash start and end points following the scaled pattern.
            sdMath.GenerateStraightPatternLine(temp, tempPoints, false, on_Points, off_Points);

            // The dash start and end arrays are what DrawLineCache draws in the patterned
            // branches.
            lineStartPoints = new Point3D[on_Points.Count];
            Array.Copy(on_Points._array, lineStartPoints, on_Points.Count);

            lineEndPoints = new Point3D[off_Points.Count];
            Array.Copy(off_Points._array, lineEndPoints, off_Points.Count);

            on_Points.Clear();
            on_Points = null;
            off_Points.Clear();
            off_Points = null;
        }

        /// <summary>
        /// Circles add nothing to these wire-line buffers.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert)
        {
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void BuildWireLines(float[] wireLine, float[] colorLine, ref int count, ref int NumVert, sdMatrix mat)
        {
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void GetTransformedBounds(ref Point3D middle, ref double boundSphere, ref double TextLen, sdMatrix mat)
        {
            // Transforms a copy of the vertices so the circle is not changed.
            var tempW = new Point3DList(VertexList);
            mat.TransFormPts(tempW, tempW.Count);
            middle = tempW[0];
            // The bounding sphere is centred on the transformed centre, with radius equal to its
            // distance to transformed grip 1. TextLen is left unchanged.
            boundSphere = middle.Distance(tempW[1]);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal void DrawBody2(IRenderer a)
        {
            // Repeats drawer's fill and line-pattern logic without the frozen, visibility or size
            // checks.
            if (this.FillMode)
            {
                if (LineColor._colorOgl[3] < 1.0f)
                {
                    if (LineTypePtr.linePattern == null)
                        a.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(a);
                    a.DrawTranparentPolygon(pList, PointCount - 1);
                }
                else
                {
                    if (LineTypePtr.linePattern == null)
                        a.DrawLine(pList, PointCount, false);
                    else
                        DrawLineCache(a);
                    a.Draw2DPolygon(pList, PointCount - 1);
                }
            }
            else
            {
                if (LineTypePtr.linePattern == null)
                    a.DrawLine(pList, PointCount, false);
                else
                    DrawLineCache(a);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void AddToHold(ObjectGroups list, sdMatrix mat, sdBase p, sdBase topPa)
        {
            // Wraps this circle with its parent objects and transform and appends the wrapper to
            // the group.
            CircleObject dN = new CircleObject(p, topPa);
            dN.pObj = this;
            dN.transform = mat;
            list.Objects.Add(dN);
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void CopyVerticesTo(Point3DList pL)
        {
            // Copies 39 outline points, matching GetVertexCount.
            for (int i = 0; i < PointCount - 1; i++)
            {
                pL.Add(pList[i]);
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override int GetVertexCount()
        {
            // Excludes the closing duplicate from the count, giving 39.
            return PointCount - 1;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override bool IsCompatibleWith(sdBase pObj)
        {
            // pObj must be an sdCircle, because other is dereferenced without a null check.
            var other = pObj as sdCircle;
            for (int i = 0; i < pList.Length; i++)
            {
                // Compares every outline point with a tolerance of 1e-7. Circles built with
                // different PointCount values would not match in length.
                if (!pList[i].Equal(other.pList[i], 0.0000001))
                    return false;
            }
            return true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal override void ExpandBoundsTransformed(ref Point3D max, ref Point3D mini, sdMatrix mat)
        {
            // Copies the vertices so the transform leaves this circle unchanged.
            var tempW = new Point3DList();
            tempW.AddRange(VertexList);
            Point3D[] point = tempW._array;
            mat.TransFormPts(tempW, tempW.Count);
            // The centre and all four grips are used.
            for (int i = 0; i < tempW.Count; i++)
            {
                // The else-if means a coordinate that raises max is not also compared with mini.
                if (max.x < point[i].x)
                    max.x = point[i].x;
                else if (mini.x > point[i].x)
                    mini.x = point[i].x;

                if (max.y < point[i].y)
                    max.y = point[i].y;
                else if (mini.y > point[i].y)
                    mini.y = point[i].y;

                if (max.z < point[i].z)
                    max.z = point[i].z;
                else if (mini.z > point[i].z)
                    mini.z = point[i].z;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Drops the outline and quadrant arrays after the base class releases its resources.
            // Drawing afterwards would find them null.
            pList = null;
            tempPlist = null;
        }
    }
}
