/*
 * Factory methods that build sdCurve, sdPolyline, sdMline, sdLwPolyline, sdPolyface and sdSurface
 * objects from point lists, polygons or shape parameters and hand them to this draw area. Most
 * Create methods fill the new object with vertices or geometry and then call AttachEntity. The
 * matching Add methods call that Create method and then AddObject, often followed by Regen. A few
 * builders call InitializeObject instead of either. The polyface builders cover spheres, boxes,
 * extrusions with holes, surfaces of revolution and triangulated planar regions, one of them with
 * planar texture coordinates, and a cubic B-spline surface is built from control points. Small
 * private helpers compute point-list bounds, wrap ring indices and lift 2D points into 3D before
 * sweeping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Normals;

namespace norvoTia.Main
{
	public partial class sdDrawArea : External.Rendering.IDrawArea
	{
        /// <summary>
        /// Wraps each point in an sdVertex owned by the curve, passes it to AddMeshVertex and then
        /// calls InitializeObject. Unlike the one-argument overload, it goes through neither
        /// CreateCurve nor AddObject and does not call Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public Objects.sdCurve AddCurve(sdGeometry.Point3DList pList, int k, int numOfPoint)
		{
			Objects.sdCurve curve = new Objects.sdCurve();
			
			for(int i = 0 ; i < pList.Count ; i ++){					
				curve.AddMeshVertex(new MeshIndex.sdVertex(pList[i],curve));
			}
			
			InitializeObject(curve);
			return curve;
		}

        /// <summary>
        /// CreateCurve has already called AttachEntity, so this overload only adds AddObject and
        /// then a Regen, which runs after the curve has been passed to AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public Objects.sdCurve AddCurve(sdGeometry.Point3DList pList)
		{			
			Objects.sdCurve curve = CreateCurve(pList);
            AddObject(curve);
			curve.Regen();
			return curve;
		}
        /// <summary>
        /// Returns a curve with no vertices that has been attached and added; no Regen is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdCurve AddCurve()
        {
            Objects.sdCurve curve = CreateCurve();
            AddObject(curve);
            return curve;
        }
        /// <summary>
        /// Appends the points in one step through VertexList.AddRange rather than wrapping each in
        /// an sdVertex as the three-argument AddCurve does. The method then calls AttachEntity;
        /// AddObject and Regen are left to callers such as AddCurve.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdCurve CreateCurve(sdGeometry.Point3DList pList)
		{
			Objects.sdCurve curve = new Objects.sdCurve();
			curve.VertexList.AddRange(pList);
			
			
			this.AttachEntity(curve);
			return curve;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdCurve CreateCurve()
        {
            Objects.sdCurve curve = new Objects.sdCurve();
            this.AttachEntity(curve);
            return curve;
        }

        /// <summary>
        /// Every AddPolyline overload that takes points follows one order: a CreatePolyline
        /// overload builds the polyline, Closed is set where a flag is given, AddObject is called,
        /// and Regen comes last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline(sdGeometry.Point3DList pList)
		{
			Objects.sdPolyline polyline = CreatePolyline(pList);
            this.AddObject(polyline);
			polyline.Regen();
			return polyline;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline(sdGeometry.Point3DList pList, bool closed)
		{
			Objects.sdPolyline polyline = CreatePolyline(pList);
			polyline.Closed = closed;
			this.AddObject(polyline);
			polyline.Regen();
			return polyline;
		}
        /// <summary>
        /// Conversion of the 2D points to 3D happens inside CreatePolyline(List&lt;Point2D&gt;).
        /// Closed is assigned before AddObject and Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline(List<sdGeometry.Point2D> pList, bool closed)
		{			
			Objects.sdPolyline polyline = CreatePolyline(pList);
			polyline.Closed = closed;
			this.AddObject(polyline);
			polyline.Regen();
			return polyline;
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline(List<sdGeometry.Point2D> pList)
		{
			Objects.sdPolyline polyline = CreatePolyline(pList);

            this.AddObject(polyline);
			polyline.Regen();
			return polyline;
		}
        /// <summary>
        /// Goes through the layer-and-linetype CreatePolyline, which calls SetObjectProperties
        /// where the other creators call AttachEntity, and then runs the usual AddObject and Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline(sdGeometry.Point3DList pList, string layer, string linetype)
		{
			Objects.sdPolyline polyline = this.CreatePolyline(pList, layer, linetype);

            this.AddObject(polyline);
			polyline.Regen();
			return polyline;
		}
        /// <summary>
        /// Builds the empty polyline inline rather than through CreatePolyline(), then calls
        /// AttachEntity and AddObject; no Regen is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline AddPolyline()
        {

            Objects.sdPolyline polyline = new Objects.sdPolyline();

            this.AttachEntity(polyline);
            this.AddObject(polyline);
            return polyline;
        }
        /// <summary>
        /// Each point becomes an sdVertex that names this polyline as its owner, added in list
        /// order. An empty list yields a polyline with no vertices that is still passed to
        /// AttachEntity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline CreatePolyline(sdGeometry.Point3DList pList)
		{
			Objects.sdPolyline polyline = new Objects.sdPolyline();
			for(int i = 0 ; i < pList.Count ; i ++){					
				polyline.AddMeshVertex(new MeshIndex.sdVertex(pList[i],polyline));
			}
						
			this.AttachEntity(polyline);
			return polyline;
		}
        /// <summary>
        /// Each Point2D is lifted through the Point3D(Point2D) constructor before it is wrapped.
        /// Otherwise this matches the Point3DList overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline CreatePolyline(List<sdGeometry.Point2D> pList)
        {
            Objects.sdPolyline polyline = new Objects.sdPolyline();
            
            for (int i = 0; i < pList.Count; i++)
            {                
                polyline.AddMeshVertex(new MeshIndex.sdVertex(new sdGeometry.Point3D(pList[i]), polyline));
            }
            
            this.AttachEntity(polyline);
            return polyline;
        }
        /// <summary>
        /// Uses the same vertex loop as the Point3DList overload, but ends with
        /// SetObjectProperties(polyline, layer, linetype) instead of AttachEntity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline CreatePolyline(sdGeometry.Point3DList pList, string layer, string linetype)
        {
            Objects.sdPolyline polyline = new Objects.sdPolyline();

            for (int i = 0; i < pList.Count; i++)
            {
                polyline.AddMeshVertex(new MeshIndex.sdVertex(pList[i], polyline));
            }
                        

            SetObjectProperties(polyline, layer, linetype);

            return polyline;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyline CreatePolyline()
		{
			Objects.sdPolyline polyline = new Objects.sdPolyline();
			this.AttachEntity(polyline);
			return polyline;
		}

        /// <summary>
        /// Creates the mline through CreateMline and then calls AddObject; no Regen is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdMline AddMline()
        {
            Objects.sdMline mline = CreateMline();
            AddObject(mline);
            return mline;
        }
        /// <summary>
        /// The mline takes ActiveMLineStyle as its Style before AttachEntity is called, so the
        /// style is in place when the mline is attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdMline CreateMline()
        {
            Objects.sdMline mline = new Objects.sdMline();
            mline.Style = ActiveMLineStyle;
            AttachEntity(mline);
            return mline;
        }
        /// <summary>
        /// Calls InitDrawing before AttachEntity; the point-list creator below keeps the same
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdLwPolyline CreateLwPolyline()
        {
            Objects.sdLwPolyline lw = new Objects.sdLwPolyline();
            InitDrawing(lw);
            AttachEntity(lw);
            return lw;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdLwPolyline AddLwPolyline()
        {
            Objects.sdLwPolyline lwPolyline = CreateLwPolyline();
            AddObject(lwPolyline);
            return lwPolyline;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdLwPolyline AddLwPolyline(sdGeometry.Point3DList pList, bool closed)
        {
            Objects.sdLwPolyline lwPolyline = CreateLwPolyline(pList, closed);
            AddObject(lwPolyline);
            return lwPolyline;
        }
        /// <summary>
        /// Points go in through AddVertex as plain Point3D values, not wrapped in sdVertex as they
        /// are for polylines. Closed is set after all vertices and before AttachEntity.
        /// AddLwPolyline then calls AddObject without a Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdLwPolyline CreateLwPolyline(sdGeometry.Point3DList pList, bool closed)
        {
            Objects.sdLwPolyline lwPolyline = new Objects.sdLwPolyline();
            InitDrawing(lwPolyline);

            for (int j = 0; j < pList.Count; j++)
            {
                lwPolyline.AddVertex(pList[j]);
            }
            lwPolyline.Closed = closed;
            AttachEntity(lwPolyline);
            return lwPolyline;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Reset()
        {
        }

        /// <summary>
        /// Builds the sphere mesh with AddArcPieWithPlanes from the centre, the radius, NV and NH
        /// (28 each by default) and AngleOfRevolve. Texture wrapping is applied only when item is
        /// non-null, and the result is then passed to AddObject. CreateSphere runs the same steps
        /// but leaves AddObject to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddSphere(sdGeometry.Point3D ctr, double radius, SymbolTable.sdTextureItem item, double AngleOfRevolve, int NV = 28, int NH = 28)
        {
            Objects.sdPolyface polyface;

            polyface = CreatePolyface();
            polyface.AddArcPieWithPlanes(ctr, radius, NV, NH, AngleOfRevolve);
            if (item != null)
            {
                polyface.GenerateTextureWrapping(item);
            }
            AddObject(polyface);

            return polyface;
        }

        /// <summary>
        /// Builds a box as a rectangle in the XY plane, centred on the origin, extruded through
        /// zLen and then moved by a ctr-based offset. For example, xLen 4 and yLen 2 give the
        /// corners (-2,-1), (2,-1), (2,1) and (-2,1).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddBox(sdGeometry.Point3D ctr, double xLen, double yLen, double zLen)
        {
            Objects.sdPolyface polyface;
            sdGeometry.Polygon poly;
            double hxLen, hyLen,hzLen;
            // Half extents put the rectangle's corners at plus and minus half of each side length.
            hxLen = xLen / 2;
            hyLen = yLen / 2;
            hzLen = zLen / 2;
            poly = new sdGeometry.Polygon();

            poly.Add(new sdGeometry.Point2D(-hxLen, -hyLen));
            poly.Add(new sdGeometry.Point2D(hxLen, -hyLen));
            poly.Add(new sdGeometry.Point2D(hxLen, hyLen));
            poly.Add(new sdGeometry.Point2D(-hxLen, hyLen));
            // The two-argument CreateExtrudeSurface supplies an empty hole set and calls
            // AttachEntity; AddObject follows below.
            polyface =CreateExtrudeSurface(poly,zLen) ;
            // Move receives ctr lowered by half the height. For example, ctr (1,2,10) with zLen 6
            // gives (1,2,7).
            polyface.Move(ctr + new sdGeometry.Point3D(0, 0, -hzLen));

            AddObject(polyface);

            return polyface;
        }
        /// <summary>
        /// Same mesh and texture steps as AddSphere, without the call to AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreateSphere(sdGeometry.Point3D ctr, double radius, SymbolTable.sdTextureItem item, double AngleOfRevolve, int NV = 28, int NH = 28)
        {
            Objects.sdPolyface polyface;

            polyface = CreatePolyface();
            polyface.AddArcPieWithPlanes(ctr, radius, NV, NH, AngleOfRevolve);
            if (item != null)
            {
                polyface.GenerateTextureWrapping(item);
            }

            return polyface;
        }

        /// <summary>
        /// Triangulates the polygon's profile and builds a polyface through AddPolyface(faceList,
        /// points), which already calls AddObject. It then gives every face texture coordinates
        /// taken from vertex X and Y relative to the polyface's bounding box, and finally wraps
        /// texture ti.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddPolyface(sdGeometry.Polygon poly,SymbolTable.sdTextureItem ti)
        {
            int i;
            // indexs is the identity map 0..Count-1, so the triangulation reports triangle corners
            // by their position in poly.profile.
            int[] indexs = new int[poly.profile.Count];

            for(i = 0; i< poly.profile.Count; i++) {
                indexs[i]=i;
            }

            List<MeshIndex.Face3dDecoy> triangles = sdGeometry.Polygon.TriangulateWithFlags(false,null,poly.profile, indexs,false);
            List<MeshIndex.Face3d> faceList = new List<MeshIndex.Face3d>();
            for( i = 0; i< triangles.Count; i++) {
                // Only the first four Index entries of each triangle are copied into the Face3d.
                faceList.Add(new MeshIndex.Face3d(triangles[i].Index[0], triangles[i].Index[1], triangles[i].Index[2], triangles[i].Index[3]));
            }
            // The texture pass below reads the polyface's VertexList and bounding box, so the mesh
            // has to be built and added first.
            Objects.sdPolyface polyface = AddPolyface(faceList, poly.Convert2Point3Ds());
            Utility.sdBox box = polyface.GetBoundingBox();
            // A single divisor, box.Length, scales both axes, so the XY proportions of the shape
            // are kept in texture space.
            double length=box.Length;
            // set texture coordinate
            for (int j = 0; j < faceList.Count; j++)
            {
                faceList[j].GetBoundingBox(polyface);

                var textureCoorList = new sdGeometry.Point2DList();
                for (int k = 0; k < faceList[j].RealIndex.Length; k++)
                {
                    var index = faceList[j].RealIndex[k];
                    // Example: with box.min (2,4) and Length 10, vertex (7,9) maps to (0.5,0.5)
                    // and vertex (12,4) maps to (1,0). A Length of 0 makes this double division
                    // yield NaN or infinity.
                    var x = (double)(polyface.VertexList[index].X - box.min.X)/ length;
                    var y = (double)(polyface.VertexList[index].Y - box.min.Y) / length;
                    var point = new sdGeometry.Point3D(x, y, 0);
                    textureCoorList.Add(new sdGeometry.Point2D(point));
                }
                // SetTextureCoor receives one coordinate for each RealIndex entry, in the same
                // order as the entries.
                faceList[j].SetTextureCoor(textureCoorList);
            }
            
            polyface.GenerateTextureWrapping(ti);
            return polyface;
        }
        /// <summary>
        /// BuildPlanarMesh and the textured AddPolyface both build through this method, so the
        /// polyfaces they return have already been passed to AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddPolyface(List<MeshIndex.Face3d> faceList, sdGeometry.Point3DList pointList)
        {
            Objects.sdPolyface polyface = this.CreatePolyface(faceList, pointList);
            //必须得在此加入drawarea
            AddObject(polyface);
            return polyface;
        }
        /// <summary>
        /// Builds a polyface with vertices only and hands it to InitializeObject. It adds no faces
        /// and makes no AddObject or Regen call; CreatePolymesh builds the same way but uses
        /// AttachEntity instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddPolyface(sdGeometry.Point3DList pointList)
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            int pointIndex = 0;
            while (pointIndex < pointList.Count)
            {
                polyface.AddMeshVertex(new MeshIndex.sdVertex(pointList[pointIndex], polyface));
                pointIndex++;
            }
            this.InitializeObject(polyface);
            return polyface;
        }
        /// <summary>
        /// Builds a polyface with vertices only, calls AttachEntity and then calls Regen.
        /// CreatePolymesh differs only by skipping the Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreatePolyface(sdGeometry.Point3DList pointList)
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            for (int i = 0; i < pointList.Count; i++)
            {
                polyface.AddMeshVertex(new MeshIndex.sdVertex(pointList[i], polyface));
            }
            this.AttachEntity(polyface);
            polyface.Regen();
            return polyface;
        }
        /// <summary>
        /// Loads every vertex first and then the faces, calls AttachEntity and then Regen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreatePolyface(List<MeshIndex.Face3d> faceList, sdGeometry.Point3DList pointList)
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            for (int i = 0; i < pointList.Count; i++)
            {
                polyface.AddMeshVertex(new MeshIndex.sdVertex(pointList[i], polyface));
            }
            // Faces are added only after all vertices exist, because a face's corners are vertex
            // numbers.
            for (int i = 0; i < faceList.Count; i++)
            {
                polyface.AddFace(faceList[i]);
            }
                        
            this.AttachEntity(polyface);
            polyface.Regen();
            return polyface;
        }
        /// <summary>
        /// Matches CreatePolyface(Point3DList) step for step except that no Regen is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreatePolymesh(sdGeometry.Point3DList pointList)
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            int pointIndex = 0;
            while (pointIndex < pointList.Count)
            {
                polyface.AddMeshVertex(new MeshIndex.sdVertex(pointList[pointIndex], polyface));
                pointIndex++;
            }

            this.AttachEntity(polyface);
            return polyface;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreatePolyface()
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            AttachEntity(polyface);
            return polyface;
        }

        /// <summary>
        /// Builds a B-spline surface from npts by mpts control points.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdSurface AddRationalBSurface(int npts, int mpts, sdGeometry.Point3DList ControlPoint, bool closed)
        {
            Objects.sdSurface surface = new Objects.sdSurface();
            // InitializeObject runs before any control point is added, whereas the polyface
            // builders attach the object after filling it.
            InitializeObject(surface);

            // Control points are taken in the given order. npts and mpts are stored unchanged and
            // are not compared with ControlPoint.Count here.
            for(int i = 0 ; i < ControlPoint.Count ; i ++){
                surface.Vertices.Add(new MeshIndex.sdVertex(ControlPoint[i],surface));
            }
            
            surface.Closed = closed;
            surface.ControlCountU = npts;
            surface.ControlCountV = mpts;
            // Order 4 in both directions means cubic patches, since a B-spline's order is its
            // degree plus one.
            surface.OrderU = 4;
            surface.OrderV = 4;
			
            // RegenSurfaceFaceVertex and UpdateBounds run only after Closed, the control counts
            // and the orders are all set.
            surface.RegenSurfaceFaceVertex();
            surface.UpdateBounds();
            return surface;
        }

        /// <summary>
        /// Sweeps a profile around the axis from p1 to p2 through angle, in numOfPolygon steps.
        /// Each step adds a rotated copy of the profile as a ring of vertices; BuildGridFacesSafe
        /// then joins the rings into faces, after which normals are computed and the wireframe is
        /// turned on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddRevolveSurface(sdGeometry.Point3D p1, sdGeometry.Point3D p2, double angle, sdGeometry.Point3DList poly, int numOfPolygon)
        {
            int pointIndex;
            bool closed = false;
            bool isFullCircle = false;
            // A profile whose last point equals its first is treated as closed, and the duplicate
            // is removed from the caller's list itself. For example, 5 points with the last equal
            // to the first become 4 points with closed set to true. poly must hold at least one
            // point, since its first and last entries are read here.
            if (poly[0].Equal(poly[poly.Count - 1]))
            {
                closed = true;
                poly.RemoveAt(poly.Count - 1);
            }


            int numOfPoly = poly.Count;
            sdGeometry.Point3D[] centerPoly;
            // centerPoly is the ring that is rotated by one step on each pass; the first ring is
            // added unrotated, straight from poly.
            centerPoly = new sdGeometry.Point3D[numOfPoly];
            MeshIndex.sdVertex vertex;
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            for (pointIndex = 0; pointIndex < numOfPoly; pointIndex++)
            {
                vertex = new MeshIndex.sdVertex(poly[pointIndex], polyface);
                polyface.Vertices.Add(vertex);
                centerPoly[pointIndex] = poly[pointIndex];
            }

            int numOfPolygonCur = numOfPolygon;
            // Only an exact 360.0 counts as a full turn; a value such as 359.999 takes the open
            // path.
            if (angle == 360.0)
            {
                isFullCircle = true;
            }
            if (isFullCircle)
            {
                // After a full turn the last ring would land on the first, so one ring fewer is
                // generated. For example, 360 with 10 steps gives 9 new rings at 36 to 324
                // degrees, 10 rings in all.
                numOfPolygonCur = numOfPolygon - 1;
            }
            double ang = angle / numOfPolygon;
            for (int i = 0; i < numOfPolygonCur; i++)
            {
                sdGeometry.sdMatrix matrix = new sdGeometry.sdMatrix();
                matrix.SetIdentity();
                // The same single-step matrix is rebuilt on each pass but applied to the already
                // rotated centerPoly, so the angles add up. For example, 90 with 10 steps gives
                // rings at 9, 18 and so on up to 90, 11 rings in all.
                matrix.Rotate(p1, p2, ang);
                sdGeometry.sdMatrix.TransFormPts(centerPoly, matrix.mat, numOfPoly);
                for (pointIndex = 0; pointIndex < numOfPoly; pointIndex++)
                {
                    vertex = new MeshIndex.sdVertex(centerPoly[pointIndex], polyface);
                    polyface.Vertices.Add(vertex);
                }
            }
            // This is the number of vertices per ring. For example, a 4-point profile with 11
            // rings gives 44 / 11 = 4.
            int numOfVertex = polyface.Vertices.Count / (numOfPolygonCur + 1);
            if (isFullCircle)
            {
                // BuildGridFacesSafe receives the ring size plus isFullCircle and closed as its
                // two flags.
                polyface.BuildGridFacesSafe(numOfVertex, true, closed);
            }
            else
            {
                polyface.BuildGridFacesSafe(numOfVertex, false, closed);
            }
            // Calls InitializeObject; CreateRevolveSurface calls AttachEntity at this point
            // instead.
            this.InitializeObject(polyface);
            polyface.UpdateBounds();
            ((IShadedMesh)polyface).ReComputeFaceAndVertexNormal();
            polyface.WireFrameOn = true;
            return polyface;
        }
        /// <summary>
        /// Repeats AddRevolveSurface with numOfPolygon fixed at 10 and with AttachEntity in place
        /// of InitializeObject. For example, 360 degrees gives 10 rings 36 degrees apart.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreateRevolveSurface(sdGeometry.Point3D p1, sdGeometry.Point3D p2, double angle, sdGeometry.Point3DList poly)
        {
            int pointIndex = 0;
            int numOfPolygon = 10;
            bool closed = false;
            bool isFullCircle = false;
            // As in AddRevolveSurface, a closing duplicate point is removed from the caller's
            // list.
            if (poly[0].Equal(poly[poly.Count - 1]))
            {
                closed = true;
                poly.RemoveAt(poly.Count - 1);
            }


            int numOfPoly = poly.Count;
            sdGeometry.Point3D[] centerPoly;
            centerPoly = new sdGeometry.Point3D[numOfPoly];
            MeshIndex.sdVertex vertex;
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            for (pointIndex = 0; pointIndex < numOfPoly; pointIndex++)
            {
                vertex = new MeshIndex.sdVertex(poly[pointIndex], polyface);
                polyface.Vertices.Add(vertex);
                centerPoly[pointIndex] = poly[pointIndex];
            }

            int numOfPolygonCur = numOfPolygon;
            if (angle == 360.0)
            {
                isFullCircle = true;
            }
            if (isFullCircle)
            {
                numOfPolygonCur = numOfPolygon - 1;
            }
            double ang = angle / numOfPolygon;
            for (int i = 0; i < numOfPolygonCur; i++)
            {
                sdGeometry.sdMatrix matrix = new sdGeometry.sdMatrix();
                matrix.SetIdentity();
                matrix.Rotate(p1, p2, ang);
                sdGeometry.sdMatrix.TransFormPts(centerPoly, matrix.mat, numOfPoly);
                for (pointIndex = 0; pointIndex < numOfPoly; pointIndex++)
                {
                    vertex = new MeshIndex.sdVertex(centerPoly[pointIndex], polyface);
                    polyface.Vertices.Add(vertex);
                }
            }
            int numOfVertex = polyface.Vertices.Count / (numOfPolygonCur + 1);
            if (isFullCircle)
            {
                polyface.BuildGridFacesSafe(numOfVertex, true, closed);
            }
            else
            {
                polyface.BuildGridFacesSafe(numOfVertex, false, closed);
            }
            this.AttachEntity(polyface);
            polyface.UpdateBounds();
            ((IShadedMesh)polyface).ReComputeFaceAndVertexNormal();
            polyface.WireFrameOn = true;
            return polyface;
        }

        /// <summary>
        /// Extrudes the polygon with holes through CreateExtrudeSurface and then calls AddObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddExtrudeSurface(sdGeometry.Polygon poly, sdGeometry.Polygons holes, double h)
        {
            Objects.sdPolyface polyface = CreateExtrudeSurface(poly, holes, h);

            this.AddObject(polyface);
            
            return polyface;

        }
        /// <summary>
        /// Variant with no holes; the empty hole set is supplied by the two-argument
        /// CreateExtrudeSurface.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface AddExtrudeSurface(sdGeometry.Polygon poly, double h)
        {
            Objects.sdPolyface polyface = CreateExtrudeSurface(poly,h);
            this.AddObject(polyface);
            return polyface;
            
        }
        /// <summary>
        /// Flattens the outline and the hole rings into one point array, builds one closed boundary
        /// edge chain per ring, marks each hole with its centroid and triangulates the result. The
        /// result is returned as a polyface that has already been passed to AddObject, or null if
        /// anything inside the try block throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Objects.sdPolyface BuildPlanarMesh(bool walk2ccw, sdGeometry.Polygons holes, List<sdGeometry.Point2D> polygonVertexList)
        {
            int i, j, k;
            double[] vertices2D = null;
            int numOfVertex = 0;
            int[] vertexIndex = null;
            int indexCount = 0;
            double[] holePos = null;
            int numOfHolePos = 0;

            // extract face vertex and index
            k = 0;

            //  process vertex list
            numOfVertex = polygonVertexList.Count;
            // Hole points are counted in as well, so vertices2D holds the outline followed by
            // every hole ring, as x,y pairs.
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    numOfVertex += holes[i].profile.Count;
                }
            }
            vertices2D = new double[numOfVertex * 2];

            for (i = 0; i < polygonVertexList.Count; i++)
            {
                // numOfHolePos only counts points in this pass; it is reset to 0 before it is used
                // as a vertex number.
                vertices2D[k++] = polygonVertexList[i].X; vertices2D[k++] = polygonVertexList[i].Y; numOfHolePos++;
            }
            // process holes list
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    for (j = 0; j < holes[i].profile.Count; j++)
                    {
                        var pt = holes[i].profile[j];
                        vertices2D[k++] = pt.X;
                        vertices2D[k++] = pt.Y;
                        numOfHolePos++;
                    }
                }
            }

            // process index list
            indexCount = numOfVertex;
            // Every ring is closed, so it has as many edges as points, and two ints per edge fill
            // this array exactly.
            vertexIndex = new int[indexCount * (2)];


            //	 process index list for outside polygon

            k = 0; numOfHolePos = 0;
            for (i = 0; i < polygonVertexList.Count - 1; i++)
            {
                vertexIndex[k++] = i; vertexIndex[k++] = i + 1; numOfHolePos++;
            }
            // The closing edge joins the last outline point back to point 0. For example, a
            // 4-point outline gives the edges (0,1), (1,2), (2,3) and (3,0).
            vertexIndex[k++] = polygonVertexList.Count - 1; vertexIndex[k++] = 0; numOfHolePos++;

            // process index list for holes

            int start;
            if (holes != null)
            {
                for (i = 0; i < holes.Count; i++)
                {
                    // start keeps the hole's first vertex number so its closing edge can return
                    // there. For example, a 3-point hole after a 4-point outline gives (4,5),
                    // (5,6) and (6,4).
                    start = numOfHolePos;
                    for (j = 0; j < holes[i].profile.Count - 1; j++)
                    {
                        vertexIndex[k++] = numOfHolePos; vertexIndex[k++] = numOfHolePos + 1; numOfHolePos++;
                    }
                    vertexIndex[k++] = numOfHolePos; vertexIndex[k++] = start; numOfHolePos++;
                }
            }

            //	 Process all hole centers
            if (holes != null)
            {
                // Triangle.NET removes the triangles of the region enclosing each hole point, so
                // each hole is marked by its centroid.
                k = 0;
                holePos = new double[holes.Count * (2)];
                for (i = 0; i < holes.Count; i++)
                {
                    holePos[k++] = holes[i].Centroid.X;
                    holePos[k++] = holes[i].Centroid.Y;
                }
            }

            try
            {
                List<MeshIndex.Face3d> faceList = new List<MeshIndex.Face3d>();
                // The points, boundary edges and hole centres above are triangulated. A triangle
                // corner is the number of its point in vertices2D, which is also its mesh vertex,
                // 1-based in the face; the triangles come counter-clockwise and are turned over
                // unless walk2ccw is set.
                TriangleNet.Geometry.IPolygon polygon = new TriangleNet.Geometry.Polygon();
                // One point and one segment are added per index, which works because the segment
                // count equals the point count.
                for (i = 0; i < numOfVertex; i++)
                {
                    polygon.Points.Add(new TriangleNet.Geometry.Vertex(vertices2D[2 * i], vertices2D[2 * i + 1]));
                    polygon.Segments.Add(new TriangleNet.Geometry.Edge(vertexIndex[2 * i], vertexIndex[2 * i + 1]));
                }
                for (i = 0; holePos != null && i < holePos.Length; i += 2)
                {
                    polygon.Holes.Add(new TriangleNet.Geometry.Point(holePos[i], holePos[i + 1]));
                }
                // Uses default constraint options, quality meshing turned off, and the sweep-line
                // algorithm.
                TriangleNet.Mesh mesh = TriangleNet.Geometry.ExtensionMethods.Triangulate(polygon, new TriangleNet.Meshing.ConstraintOptions(), new global::Meshing.Quality.QualityOptions(false, 0), new TriangleNet.Meshing.Algorithm.SweepLine());
                foreach (TriangleNet.Topology.Triangle tri in mesh.Triangles)
                {
                    MeshIndex.Face3d face = new MeshIndex.Face3d(tri.P0 + 1, tri.P1 + 1, tri.P2 + 1, tri.P0 + 1);
                    if (!walk2ccw)
                    {
                        face.Reverse();
                    }
                    faceList.Add(face);
                }
                var pointList3D = new sdGeometry.Point3DList();
                for (int j1 = 0; j1 < vertices2D.Length; j1 += 2)
                {
                    pointList3D.Add(new sdGeometry.Point3D(vertices2D[j1], vertices2D[j1 + 1], 0));
                }
                Objects.sdPolyface polyface = this.AddPolyface(faceList, pointList3D);
                return polyface;
            }
            catch
            {
            }

            // An exception from building or triangulating the mesh is caught above, and the caller
            // receives this null instead.
            return null;
        }
        /// <summary>
        /// Calls AttachEntity before ExtrudePolygon builds the geometry. Bounds, face and vertex
        /// normals, and the wireframe flag are set after the geometry exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreateExtrudeSurface(sdGeometry.Polygon poly, sdGeometry.Polygons holes, double h)
        {
            Objects.sdPolyface polyface = new Objects.sdPolyface();
            
            AttachEntity(polyface);
            polyface.ExtrudePolygon(poly.profile, holes, h);
            
            polyface.UpdateBounds();
            ((IShadedMesh)polyface).ReComputeFaceAndVertexNormal();
            polyface.WireFrameOn = true;

            return polyface;
        }
        /// <summary>
        /// Passes an empty Polygons so ExtrudePolygon always receives a non-null hole set; AddBox
        /// builds its boxes through this overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Objects.sdPolyface CreateExtrudeSurface(sdGeometry.Polygon poly, double h)
        {
            Objects.sdPolyface polyface =new Objects.sdPolyface();
            
            AttachEntity(polyface);
            sdGeometry.Polygons holes = new sdGeometry.Polygons();
            polyface.ExtrudePolygon(poly.profile, holes, h);

            polyface.UpdateBounds();
            ((IShadedMesh)polyface).ReComputeFaceAndVertexNormal();
            polyface.WireFrameOn = true;
            return polyface;
        }


        /// <summary>
        /// Seeds both max and min with the first point and widens them axis by axis. Because min
        /// never exceeds max, a value that raises max cannot also lower min, so the else-if is
        /// enough. For example, (1,5,0), (3,2,0), (0,4,0) give min (0,2,0) and max (3,5,0). An
        /// empty list fails on poly[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void GetMinMaxBounds(sdGeometry.Point3DList poly,ref sdGeometry.Point3D max,ref sdGeometry.Point3D min) {
            max = poly[0];
            min = poly[0];
            int pointCount = poly.Count;      
        
            for (int i = 1; i < pointCount; i++){      
                if(max.X < poly[i].X)max.X = poly[i].X;
                else if(min.X > poly[i].X)min.X = poly[i].X;
                
                if(max.Y < poly[i].Y)max.Y = poly[i].Y;
                else if(min.Y > poly[i].Y)min.Y = poly[i].Y;
                
                if(max.Z < poly[i].Z)max.Z = poly[i].Z;
                else if(min.Z > poly[i].Z)min.Z = poly[i].Z;
            } 
        }

        /// <summary>
        /// Steps back around a ring of N positions. For N 5, 0 gives 4 and 3 gives 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetPreviousIndex(int N,int V)
        {
            return ((V-1)<0? (N-1):(V-1));
        }
        /// <summary>
        /// Steps forward with wrap-around. For N 5, 4 gives 0 and 2 gives 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetNextIndex(int N,int V)
        {
            return ((V+1)>=N? (V+1)%N:(V+1));
        }

        
        /// <summary>
        /// Lifts each base point through Point3D(Point2D) and passes top, the lifted base and
        /// walk2ccw unchanged to CreateSweptPolyfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        List<Objects.sdPolyface> ExtrudeFromPoint2DList(sdGeometry.Polygon top, sdGeometry.Point2DList base2d, bool walk2ccw)
        {
            sdGeometry.Point3DList base3d = new sdGeometry.Point3DList();
            for (int i = 0; i < base2d.Count; i++)
            {
                base3d.Add(new sdGeometry.Point3D(base2d[i]));
            }
            return CreateSweptPolyfaces(top, base3d, walk2ccw);
        }
        
	}
}
