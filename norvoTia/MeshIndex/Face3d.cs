/*
 * A single quad face of a polyface mesh or solid, stored as four signed one-based vertex indices
 * plus a zero-based copy, with geometry always read from a parent's vertex list. Surface-based
 * methods use the parent set by SetParentSurface, while the solid-based variants take the solid as
 * an argument. UpdatePlane, UpdatePlaneFromIndex or UpdatePlaneFromSolid must run before Normal,
 * the draw calls and STL export are used, and UpdateBounds must run before IsInFrustum. The face
 * can also be reversed, cloned, given texture coordinates, and written to or read from a binary
 * stream.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;

using norvoTia.sdGeometry;
using norvoTia.Objects ;  
using norvoTia.Objects.Solid;
using norvoTia.External.Rendering;

namespace norvoTia.MeshIndex {
	[Serializable,System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public class Face3d
	{
		/// <summary>
		/// Signed one-based vertex indices, as passed to the constructor; a negative entry makes
		/// DrawEdges and DrawSolidEdges skip the edge that starts at that vertex.
		/// </summary>
		int[] _index ;  
		/// <summary>
		/// Parent surface whose Vertices and VertexList the surface-based methods read; it is null
		/// until SetParentSurface or CloneForSurface sets it.
		/// </summary>
		norvoTia.Objects.sdBaseSurface _baseSurface ;
		internal sdGeometry.Point2DList textureCoords ;  
		double[] _texRec ;  
		/// <summary>
		/// Zero-based indices derived as Math.Abs(index) - 1, so Face3d(-3, 4, 5, 6) stores {2, 3,
		/// 4, 5} here.
		/// </summary>
		int[] _realIndex ;
		/// <summary>
		/// Half the diagonal of the face's axis-aligned box, set by UpdateBounds and used with
		/// center for frustum tests.
		/// </summary>
		internal double boundingRadius;
		
		internal bool isVisible ;
		internal sdGeometry.Point3D center ; 
		internal sdGeometry.sdPlane plane ;
		/// <summary>
		/// When false, DrawEdges draws nothing; the flag is kept through Serialize, Deserialize and
		/// both clone methods.
		/// </summary>
		internal bool isDrawable ;
		
		/// <summary>
		/// LicenseManager.Validate throws when the provider grants no license, so the type cannot
		/// be initialized or used without one.
		/// </summary>
		static Face3d() {
			System.ComponentModel.LicenseManager.Validate(typeof(Face3d));
		}
		
		/// <summary>
		/// Keeps the signed indices as given and derives each zero-based entry by dropping the sign
		/// and subtracting one.
		/// </summary>
		public Face3d(int i,int j,int k,int l) {
			this._index = new int[4] ;
			_realIndex = new int[4] ;
			plane = new norvoTia.sdGeometry.sdPlane() ;
			isDrawable = true ;  
			_index[0]= i ;
			_index[1] = j;
			_index[2] = k;
			_index[3] = l;
			
			_realIndex[0] = Math.Abs(i)-1;
			_realIndex[1] = Math.Abs(j)-1;
			_realIndex[2] = Math.Abs(k)-1;
			_realIndex[3] = Math.Abs(l)-1;
		}
		
		/// <summary>
		/// Leaves all four indices zero, so ReadIndices or a setter must fill them before any
		/// vertex lookup.
		/// </summary>
		internal Face3d () {   
			_index = new int[4] ;
			_realIndex = new int[4] ;
			plane = new norvoTia.sdGeometry.sdPlane() ;
			isDrawable = true ;
		}
		
		public int[] RealIndex {get {return _realIndex;} set{_realIndex = value;}}
		public sdGeometry.Point2DList TexCor{get {return textureCoords;} set{textureCoords = value;}}
		
		/// <summary>
		/// Only the first three zero-based indices are shown, so {2, 3, 4, 5} prints "2-3-4".
		/// </summary>
		public override string ToString(){
			return _realIndex[0].ToString()+"-"+_realIndex[1].ToString()+"-"+_realIndex[2].ToString() ;
		}
		
		/// <summary>
		/// Averages the parent surface's vertices over all four entries, looking each one up by
		/// Math.Abs of the zero-based index. For example, X values 0, 2, 2 and 0 give X = 1.
		/// </summary>
		public sdGeometry.Point3D Centroid {
			get {
				sdGeometry.Point3D pt = new norvoTia.sdGeometry.Point3D(0,0,0) ;
				int i ;
				int t ;
				for (i = 0 ; i < _realIndex.Length ; i++){
					t = _realIndex[i];
					pt += GetParentSurface().Vertices[Math.Abs(t)].Pt ;
				}
				double m = _realIndex.Length ;
				pt /= m ;
				return pt ;
			}	
		}
		
		/// <summary>
		/// Returns new points for the first three vertices only, which is enough to define a plane,
		/// or null when no parent surface is set.
		/// </summary>
		internal Point3D[] GetVertexPoints() {
			if (GetParentSurface()!=null)
				return new Point3D[3]{new Point3D(GetParentSurface().Vertices[Math.Abs(Index[0])-1].Pt),new Point3D(GetParentSurface().Vertices[Math.Abs(Index[1])-1].Pt),new Point3D(GetParentSurface().Vertices[Math.Abs(Index[2])-1].Pt)} ;
			return null ;
		}
		public int[] Index {get {return _index;} set{_index = value;}}		
		
		/// <summary>
		/// Reads the normal of the cached plane, so it reflects only the last UpdatePlane,
		/// UpdatePlaneFromIndex or UpdatePlaneFromSolid call.
		/// </summary>
		internal Point3D Normal{
			get {
				return plane.normal();
			}
		}
		
		internal norvoTia.Objects.sdBaseSurface GetParentSurface() {
			return _baseSurface ;
		}
		
		internal void SetParentSurface(norvoTia.Objects.sdBaseSurface value) {
			_baseSurface = value ;
		}
		
		/// <summary>
		/// Computes the same average as Centroid, but over the given solid's vertex points instead
		/// of the parent surface.
		/// </summary>
		internal sdGeometry.Point3D ComputeCentroid(norvoTia.Objects.Solid.sd3dSolid pObj) {
			sdGeometry.Point3D tCog = new sdGeometry.Point3D(0,0,0) ;
			int i ;
			int t ;
			for (i = 0 ; i < _realIndex.Length ; i++){
				t = _realIndex[i];
				tCog += pObj.Vertices[Math.Abs(t)].Point ;
			}
			double m = _realIndex.Length ;
			tCog /= m ;
			return tCog ;
		}
		
		/// <summary>
		/// Moves the vertices in the parent surface's shared list, so neighbouring faces that use
		/// the same vertices move too. It then calls Regen on the surface and always returns true.
		/// </summary>
		internal bool Translate(sdGeometry.Point3D tMove) {
			for (int i = 0 ; i < _realIndex.Length ; i++) {
				int ix = _realIndex[i] ;
				GetParentSurface().Vertices[Math.Abs(ix)].Pt += tMove;
			}
			GetParentSurface().Regen() ;
			return true ;
		}
		
		/// <summary>
		/// Copies the exact rational coordinates of the first three vertices of the solid.
		/// </summary>
		internal norvoTia.sdGeometry.Point3DRat[] GetRationalPoints(norvoTia.Objects.Solid.sd3dSolid pObj) {		
			return new Point3DRat[3]{new Point3DRat (pObj.Vertices[Math.Abs(_index[0])-1].RationalPoint),new Point3DRat(pObj.Vertices[Math.Abs(_index[1])-1].RationalPoint),new Point3DRat(pObj.Vertices[Math.Abs(_index[2])-1].RationalPoint) } ;
		}
		
		internal norvoTia.sdGeometry.Point3D[] GetPoints(norvoTia.Objects.Solid.sd3dSolid pObj) {		
			return new Point3D[3]{new Point3D(pObj.Vertices[Math.Abs(_index[0])-1].Point),new Point3D(pObj.Vertices[Math.Abs(_index[1])-1].Point),new Point3D(pObj.Vertices[Math.Abs(_index[2])-1].Point) } ;
		}
		
		/// <summary>
		/// Writes one ASCII STL facet holding a single triangle made of the first three vertices;
		/// the normal comes from the cached plane and is not recomputed here.
		/// </summary>
		internal void ExportStlFacet(StreamWriter pf,norvoTia.Objects.Solid.sd3dSolid pObj){
			pf.Write("facet normal ");
			
			pf.WriteLine(Normal.X+" "+Normal.Y+" "+Normal.Z+" ");
			pf.WriteLine("outer loop");
			for (int i = 0 ; i < 3; i++){
				norvoTia.sdGeometry.Point3D pt = pObj.Vertices[Math.Abs(_index[i])-1].ToPoint3D();
				pf.WriteLine("vertex "+pt.X.ToString()+" "+pt.Y.ToString()+" "+pt.Z.ToString()) ;
			}
			pf.WriteLine("endloop");
			pf.WriteLine("endfacet");
		}

		/// <summary>
		/// With bReverse set, the first and third points are swapped, so indices {1, 2, 3} build
		/// the plane from 3, 2, 1 and its normal points the other way.
		/// </summary>
		internal void UpdatePlane(norvoTia.Objects.Solid.sd3dSolid pObj,bool bReverse) {
			norvoTia.sdGeometry.Point3D[] pPoints = new norvoTia.sdGeometry.Point3D[3];
			try
			{
				if (!bReverse)
				{
					pPoints[0] = pObj.Vertices[Math.Abs(Index[0])-1].RationalPoint.To3D ;
					pPoints[1] = pObj.Vertices[Math.Abs(Index[1])-1].RationalPoint.To3D ;
					pPoints[2] = pObj.Vertices[Math.Abs(Index[2])-1].RationalPoint.To3D ;
				}
				else
				{
					pPoints[0] = pObj.Vertices[Math.Abs(Index[2])-1].RationalPoint.To3D ;
					pPoints[1] = pObj.Vertices[Math.Abs(Index[1])-1].RationalPoint.To3D ;
					pPoints[2] = pObj.Vertices[Math.Abs(Index[0])-1].RationalPoint.To3D ;
				}
			}
			catch{}
			
			plane.Set(pPoints[0],pPoints[1],pPoints[2]) ;
		}
		
		/// <summary>
		/// Adds this face to each of its four vertices' face lists, so every vertex can find the
		/// faces that use it.
		/// </summary>
		internal void RegisterWithVertices() { // Es el encargado de llenar los vertices con los poligonos asociados con esa cara 
			try {
				for (int i = 0 ; i < 4 ; i++){
                    GetParentSurface().Vertices[Math.Abs(_index[i])-1].GetFaces().Add(this) ; // Agrega la cara en el que se encuentra en la lista de vertices.
				}
			}
			catch {}
		}
		
		/// <summary>
		/// ptID is zero-based. Every edge with ptID at either end, including the closing edge from
		/// the last vertex back to the first, is added as a Line3D. For example, indices {1, 2, 3,
		/// 4} with ptID 0 add edges 1-2 and 4-1.
		/// </summary>
		internal void CollectEdgesTouching (int ptID , ArrayList list) {
			try {
				int x ;
				for (x = 0 ; x < Index.Length-1 ; x++){
					if (Math.Abs(Index[x])-1 == ptID || Math.Abs(Index[x+1])-1 == ptID) {
						Line3D tLine = new norvoTia.sdGeometry.Line3D(GetParentSurface().Vertices[Math.Abs(Index[x])-1].Pt,GetParentSurface().Vertices[Math.Abs(Index[x+1])-1].Pt) ;
						list.Add(tLine) ;
					}
				}
				// After the loop, x is the last position, so this tests the closing edge.
				if (Math.Abs(Index[x])-1 == ptID || Math.Abs(Index[0])-1 == ptID) {
					Line3D tLine = new norvoTia.sdGeometry.Line3D(GetParentSurface().Vertices[Math.Abs(Index[x])-1].Pt,GetParentSurface().Vertices[Math.Abs(Index[0])-1].Pt) ;
					list.Add(tLine) ;
				}
			}
			catch (Exception){
			}
		}
		
		/// <summary>
		/// Builds the axis-aligned box of the vertices, seeded with the first vertex, then stores
		/// its midpoint as center and half its diagonal as boundingRadius. For example, corners
		/// (0,0,0) and (4,0,3) give center (2,0,1.5) and radius 2.5.
		/// </summary>
		internal virtual void UpdateBounds() {
			if (_index.Length == 0)
				return ;
			Point3D point1 = GetParentSurface().Vertices[Math.Abs(_index[0])-1].Pt;
			Point3D point2 = new Point3D(0.0,0.0,0.0);
			Point3D point3 = new Point3D(0.0,0.0,0.0);
			point2.X = point1.X;
			point2.Y = point1.Y;
			point2.Z = point1.Z;
			point3.X = point1.X;
			point3.Y = point1.Y;
			point3.Z = point1.Z;
			for (int i = 1; i < _index.Length; i++) {
				Point3D point4 = GetParentSurface().Vertices[Math.Abs(_index[i])-1].Pt;
				// The else is enough because, with both bounds seeded from the first vertex, a
				// value that raises the maximum cannot also be below the minimum.
				if (point2.X < point4.X)
					point2.X = point4.X;
				else
					if (point3.X > point4.X)
						point3.X = point4.X;
				if (point2.Y < point4.Y)
					point2.Y = point4.Y;
				else
					if (point3.Y > point4.Y)
						point3.Y = point4.Y;
				if (point2.Z < point4.Z)
					point2.Z = point4.Z;
				else
					if (point3.Z > point4.Z)
						point3.Z = point4.Z;
			}
			this.center=point2.midPoint(point3) ;
			this.boundingRadius = center.Distance(point2) ;
		}
		
		/// <summary>
		/// Same box and radius computation as the overload above, but reading vertex points from
		/// the given solid.
		/// </summary>
		internal virtual void UpdateBounds(norvoTia.Objects.Solid.sd3dSolid Parent) {
			if (_index.Length == 0)
				return ;
			Point3D point1 = Parent.Vertices[Math.Abs(_index[0])-1].Point;
			Point3D point2 = new Point3D(0.0,0.0,0.0);
			Point3D point3 = new Point3D(0.0,0.0,0.0);
			point2.X = point1.X;
			point2.Y = point1.Y;
			point2.Z = point1.Z;
			point3.X = point1.X;
			point3.Y = point1.Y;
			point3.Z = point1.Z;
			for (int i = 1; i < _index.Length; i++) {
				Point3D point4 = Parent.Vertices[Math.Abs(_index[i])-1].Point;
				if (point2.X < point4.X)
					point2.X = point4.X;
				else
					if (point3.X > point4.X)
						point3.X = point4.X;
				if (point2.Y < point4.Y)
					point2.Y = point4.Y;
				else
					if (point3.Y > point4.Y)
						point3.Y = point4.Y;
				if (point2.Z < point4.Z)
					point2.Z = point4.Z;
				else
					if (point3.Z > point4.Z)
						point3.Z = point4.Z;
			}
			this.center=point2.midPoint(point3) ;
			this.boundingRadius = center.Distance(point2) ;
		}
		
		internal void Render(norvoTia.External.Rendering.IRenderer renderer) { DrawEdges(renderer) ;}
		
		internal void Placeholder1 () {}
		internal void Placeholder2() {}
		internal void Placeholder3 () {}
		internal void Placeholder4 () {}
		
		
		/// <summary>
		/// Sums the rational vertex points and divides by the entry count, so the centroid is exact
		/// rather than rounded.
		/// </summary>
		internal norvoTia.sdGeometry.Point3DRat GetRationalCentroid(norvoTia.Objects.Solid.sd3dSolid pObj) {
			norvoTia.sdGeometry.Point3DRat ptRat = new norvoTia.sdGeometry.Point3DRat((Mathematics.RationalNumbers.Rational)0,(Mathematics.RationalNumbers.Rational)0,(Mathematics.RationalNumbers.Rational)0) ;
			try {
				double div = _realIndex.Length;
                for (int i = 0; i < _realIndex.Length; i++){
					int t = _realIndex[i];
					ptRat += pObj.Vertices[Math.Abs(t)].RationalPoint ;
				}                          
				ptRat /= (Mathematics.RationalNumbers.Rational)div;
			}catch{}
			return ptRat;
		}
		
		/// <summary>
		/// Passes the polyface's VertexList entry at the zero-based index directly, with no sign
		/// handling.
		/// </summary>
		internal void CallVertexAt(norvoTia.External.Rendering.IRenderer rendererInterface , norvoTia.Objects.sdPolyface pObj,int i) {
			rendererInterface.CallVertex(pObj.VertexList[_realIndex[i]]) ;
		}
		
		/// <summary>
		/// Sends all four vertices to the renderer in stored order, so the winding order set by
		/// Reverse is kept.
		/// </summary>
		internal void CallVertices(norvoTia.External.Rendering.IRenderer rendererInterface) {
			rendererInterface.CallVertex(GetParentSurface().VertexList[_realIndex[0]]) ;
			rendererInterface.CallVertex(GetParentSurface().VertexList[_realIndex[1]]) ;
			rendererInterface.CallVertex(GetParentSurface().VertexList[_realIndex[2]]) ;
			rendererInterface.CallVertex(GetParentSurface().VertexList[_realIndex[3]]) ;
		}
		
		/// <summary>
		/// A negative index suppresses the edge that leaves that vertex. For example, {1, -2, 3, 4}
		/// draws 1-2, 3-4 and the closing edge 4-1, but skips 2-3.
		/// </summary>
		internal void DrawEdges(norvoTia.External.Rendering.IRenderer reconstructor) {
			if (_index.Length == 0)
				return;
			if (!this.isDrawable)
				return ;
			int j = 0;
			Point3DList point3dList = new Point3DList();
            for (; j < _index.Length - 1; j++)
            {
                if (_index[j] < 0)
                    continue;
                point3dList.Clear();
                point3dList.Add(GetParentSurface().Vertices[Math.Abs(_index[j])-1].Pt);
                point3dList.Add(GetParentSurface().Vertices[Math.Abs(_index[j+1])-1].Pt);
                reconstructor.DrawLine(point3dList, false);
            }

			// j now equals the last position, so this handles the closing edge back to the first
			// vertex.
			if (_index[j] >= 0){
				point3dList.Clear();
                point3dList.Add(GetParentSurface().Vertices[Math.Abs(_index[j])-1].Pt);
                point3dList.Add(GetParentSurface().Vertices[Math.Abs(_index[0])-1].Pt);
                reconstructor.DrawLine(point3dList,false);
			}
		}
			
		
		/// <summary>
		/// Applies the same negative-index edge rule as DrawEdges, using the solid's rational
		/// points converted to doubles; isDrawable is not checked here.
		/// </summary>
		internal void DrawSolidEdges(norvoTia.Objects.Solid.sd3dSolid Parent , norvoTia.External.Rendering.IRenderer reconstructor) {
			if (_index.Length == 0)
				return ;
			int j ;
			Point3DList point3dList = new Point3DList();
			for (j = 0 ; j < _index.Length-1;j++){
				if (_index[j] >= 0){
					point3dList.Clear();
					point3dList.Add(Parent.Vertices[Math.Abs(_index[j])-1].RationalPoint.To3D);
					point3dList.Add(Parent.Vertices[Math.Abs(_index[j+1])-1].RationalPoint.To3D);
					reconstructor.DrawLine(point3dList,false);
				}
			}
			if (_index[j] >= 0){
				point3dList.Clear();
				point3dList.Add(Parent.Vertices[Math.Abs(_index[j])-1].RationalPoint.To3D);
				point3dList.Add(Parent.Vertices[Math.Abs(_index[0])-1].RationalPoint.To3D);
				reconstructor.DrawLine(point3dList,false);
			}
		}
		
		/// <summary>
		/// Shared by all faces and counts each DrawPolygon or DrawSolidPolygon call.
		/// </summary>
		internal static int DrawCount ;  
		/// <summary>
		/// Tests a sphere around center with boundingRadius, so UpdateBounds must have run for the
		/// current vertex positions first.
		/// </summary>
		internal bool IsInFrustum(norvoTia.External.Rendering.IRenderer pRenderer) {
			if (!pRenderer.Frustum.PointInFrustumEx(center.X,center.Y,center.Z,this.boundingRadius)){
				return false ;
			}
			return true ;
		}
		
		/// <summary>
		/// Draws all four vertices as one polygon with the cached plane normal; nothing is drawn
		/// when the face has no parent surface.
		/// </summary>
		internal void DrawPolygon(External.Rendering.IRenderer pRenderer){
			if (GetParentSurface() == null)
				return ;
				Point3DList data = new Point3DList();
				for (int i = 0 ; i < _index.Length ; i++)
					data.Add(GetParentSurface().Vertices[Math.Abs(_index[i])-1].point) ;
					pRenderer.DrawPolygon(data,Normal) ;
			DrawCount++ ;
		}
		
		/// <summary>
		/// Skips drawing when there is no solid or the solid has no vertices.
		/// </summary>
		internal void DrawSolidPolygon(norvoTia.Objects.Solid.sd3dSolid parent ,  External.Rendering.IRenderer pRenderer){
			if (parent == null || parent.Vertices.Count == 0)
				return ;
				Point3DList data = new Point3DList();
				for (int i = 0 ; i < _index.Length ; i++)
					data.Add(parent.Vertices[Math.Abs(_index[i])-1].ToPoint3D()) ;
					pRenderer.DrawPolygon(data,Normal) ;
			DrawCount++ ;
		}
		
		internal void Draw2DPolygon(External.Rendering.IRenderer pRenderer){
			norvoTia.sdGeometry.Point3DList p = new norvoTia.sdGeometry.Point3DList() ;
			for (int i = 0 ; i < Index.Length ; i++)
				p.Add(GetParentSurface().Vertices[Math.Abs(Index[i])-1].Pt) ;
			pRenderer.Draw2DPolygon(p);
		}
		
		/// <summary>
		/// Pairs every vertex with the unit Z vector as its normal rather than with a computed one.
		/// </summary>
		internal void DrawVertexNormals(External.Rendering.IRenderer pRenderer){
			norvoTia.sdGeometry.Point3DList list = new norvoTia.sdGeometry.Point3DList();
			norvoTia.sdGeometry.Point3DList vList = new norvoTia.sdGeometry.Point3DList();
			for (int i = 0 ; i < Index.Length ; i++) {
				list.Add(GetParentSurface().Vertices[Math.Abs(Index[i])-1].point) ;
				vList.Add(norvoTia.sdGeometry.Point3D.UnitZ) ;
			}
			pRenderer.DrawPolygonVertexNormal(list,vList) ;
		}
		
		/// <summary>
		/// Stores a copy of the list, so later changes to the caller's list do not affect this
		/// face.
		/// </summary>
		public void SetTextureCoor(norvoTia.sdGeometry.Point2DList pList){
			textureCoords = new norvoTia.sdGeometry.Point2DList(pList) ;
		}
		
		/// <summary>
		/// Reverses both index arrays and the texture coordinates together, which flips the winding
		/// while keeping each vertex paired with its texture coordinate. For example, {1, 2, 3, 4}
		/// becomes {4, 3, 2, 1}.
		/// </summary>
		public void Reverse() {
			int[] tmp = new int[4] ;
			int [] tmp1 = new int[4];
			// The clones keep the old order while the original arrays are overwritten in place.
			tmp = (int[])_index.Clone();
			tmp1 = (int[])_realIndex.Clone();
			_index[0] = tmp[3];
			_index[1] = tmp[2];
			_index[2] = tmp[1];
			_index[3] = tmp[0];
			_realIndex[0] = tmp1[3];
			_realIndex[1] = tmp1[2];
			_realIndex[2] = tmp1[1];
			_realIndex[3] = tmp1[0];
			if (textureCoords != null){
				norvoTia.sdGeometry.Point2DList tLpt = new norvoTia.sdGeometry.Point2DList(textureCoords) ;
				textureCoords.Clear();
				for(int i = tLpt.Count-1 ; i >= 0 ; i-- )
					textureCoords.Add(tLpt[i]);
			}
		}
		
		/// <summary>
		/// Rebuilds the cached plane from the first three vertices of the parent surface.
		/// </summary>
		internal void UpdatePlaneFromIndex() {
			if (_index.Length < 2)
				return ;
			norvoTia.sdGeometry.Point3D []pList = new norvoTia.sdGeometry.Point3D[3];
			pList[0] = new norvoTia.sdGeometry.Point3D(GetParentSurface().Vertices[Math.Abs(_index[0])-1].Pt);
			pList[1] = new norvoTia.sdGeometry.Point3D(GetParentSurface().Vertices[Math.Abs(_index[1])-1].Pt);
			pList[2] = new norvoTia.sdGeometry.Point3D(GetParentSurface().Vertices[Math.Abs(_index[2])-1].Pt);
			plane.Set(pList[0],pList[1],pList[2]) ;
		}
		
		/// <summary>
		/// Same as UpdatePlaneFromIndex, but reads the vertex points from the solid.
		/// </summary>
		internal void UpdatePlaneFromSolid(norvoTia.Objects.Solid.sd3dSolid pObj){
			if (_index.Length < 2)
				return ;
			try {
				norvoTia.sdGeometry.Point3D []pList = new norvoTia.sdGeometry.Point3D[3];
				pList[0] = new norvoTia.sdGeometry.Point3D(pObj.Vertices[Math.Abs(_index[0])-1].Point);
				pList[1] = new norvoTia.sdGeometry.Point3D(pObj.Vertices[Math.Abs(_index[1])-1].Point);
				pList[2] = new norvoTia.sdGeometry.Point3D(pObj.Vertices[Math.Abs(_index[2])-1].Point);
				plane.Set(pList[0],pList[1],pList[2]) ;
			}catch{}
		}
		
		/// <summary>
		/// The texture coordinates are the vertex X and Y minus pPointMin, divided by t. For
		/// example, X=5, min 1 and t=2 give 2. The index sign is stripped with Math.Abs, so
		/// negative entries are handled.
		/// </summary>
		internal void ComputeTexCoordsFromSolid(Point3D pRef,Point3D pPointMin,double t, norvoTia.Objects.Solid.sd3dSolid parent  , norvoTia.sdGeometry.Point2DList list) {
			for (int i = 0 ; i < Index.Length ; i++) {
				double tx = ((double)parent.Vertices[Math.Abs(Index[i])-1].X-pPointMin.X)/t ;
				double ty = ((double)parent.Vertices[Math.Abs(Index[i])-1].Y-pPointMin.Y)/t ;
				Point2D tP = new Point2D(tx,ty) ;
				list.Add(tP) ;
			}
		}
		/// <summary>
		/// Appends one coordinate per index, in order, to the caller's texcor; this face's own
		/// textureCoords are not changed.
		/// </summary>
		public void GenerateTextureCoor(Point3D max , Point3D min,double size , norvoTia.Objects.sdPolyface pObj , norvoTia.sdGeometry.Point2DList texcor ){
			for (int i = 0 ; i < Index.Length ; i++){
				double px,py  ;
				// Here too the index sign is stripped with Math.Abs. Each coordinate is the offset from
				// min divided by size.
				norvoTia.sdGeometry.Point3D pt = pObj.VertexList[Math.Abs(Index[i])-1];
				px = ((double)pt.X-min.X)/size;
				py = ((double)pObj.VertexList[Math.Abs(Index[i])-1].Y-min.Y)/size;
				norvoTia.sdGeometry.Point2D p1 = new norvoTia.sdGeometry.Point2D(px,py);
				texcor.Add(p1);
			}
		}
		
		internal void ValidateIndices() {
			for (int i = 0 ; i < Index.Length ; i++){				
			}
		}
		
		/// <summary>
		/// Normalizes pRef, sets pX from crossProd of the world Z axis and pRef, then sets pY from
		/// pRef and pX. These form a frame whose third axis is pRef, and SetMatrixFromAxes writes
		/// it into m.
		/// </summary>
		internal void BuildTransform(Point3D pRef, double [,] m) {
			Point3D pZ = new norvoTia.sdGeometry.Point3D(0,0,1);
			Point3D pX = new norvoTia.sdGeometry.Point3D(1,0,0);
			Point3D pY = new norvoTia.sdGeometry.Point3D(0,0,0);
			pRef.Normalize() ;
			pX.crossProd(pZ,pRef); pX.Normalize();
			pY.crossProd(pRef,pX); pY.Normalize();
			this.SetMatrixFromAxes(pX,pY,pRef,m);
		}

		/// <summary>
		/// Appends the parent surface's VertexList points in index order; the sign of each index is
		/// dropped.
		/// </summary>
		internal void AddVertices(Point3DList list) {
			for (int i = 0 ; i < Index.Length ; i ++){
				list.Add(GetParentSurface().VertexList[Math.Abs(Index[i])-1]) ;
			}
		}
			
		/// <summary>
		/// Starts from identity so entries outside the upper-left 3x3 keep identity values, then
		/// writes x, y and z as the first three columns.
		/// </summary>
		internal void SetMatrixFromAxes(Point3D x , Point3D y , Point3D z , double [,] m) {
			norvoTia.sdGeometry.sdMatrix.SetIdentity(m);
			m[0,0] = x.X ;
			m[0,1] = y.X ;
			m[0,2] = z.X ;
			
			m[1,0] = x.Y ;
			m[1,1] = y.Y ;
			m[1,2] = z.Y ;

			m[2,0] = x.Z ;
			m[2,1] = y.Z ;
			m[2,2] = z.Z ;			
		}		
		
		/// <summary>
		/// Treats the vertices as a closed loop, using the modulo to link the last one back to the
		/// first, and returns true as soon as any edge line is within distance of pClick.
		/// </summary>
		internal bool IsNearEdge(Point3D pClick , float distance ) {
			Point3DList list = new Point3DList ();
			AddVertices(list);
			for (int i = 0 ; i < list.Count ; i++){
				Line3D tLine = new Line3D(list[i],list[(i+1)%list.Count]);
				if (tLine.distance(pClick) < distance)
					return true ;
			}
			return false ;
		}
		
		/// <summary>
		/// Collects vertices by the runtime type of pObj, using VertexList for a polyface and
		/// EVertices for a solid. Any other type adds no points before the box is set.
		/// </summary>
		internal norvoTia.Utility.sdBox GetBoundingBox(norvoTia.Objects.sdBase pObj ) {
			norvoTia.Utility.sdBox _box = new norvoTia.Utility.sdBox();
			norvoTia.sdGeometry.Point3DList list = new norvoTia.sdGeometry.Point3DList() ;
			for (int i = 0 ; i < RealIndex.Length ; i++){
				switch(pObj){
					case sdPolyface pPolyFace :
						list.Add(pObj.VertexList[RealIndex[i]]);
						break;
					case sd3dSolid pSolid:
						list.Add(((sd3dSolid)pObj).EVertices[RealIndex[i]].ToPoint3D());
						break;
				}
			}
			_box.SetBoundingBox(list);
			return _box;
		}
		
		/// <summary>
		/// Refreshes the plane, then maps the vertices through the inverse of the matrix built from
		/// its normal, so they lie in the face's own 2D frame. Each texture coordinate is the
		/// offset from the minimum corner divided by maxCoor; for example, a transformed X of 3
		/// with minimum 1 and maxCoor 4 gives 0.5. Z is ignored and any earlier coordinates are
		/// replaced.
		/// </summary>
		internal void ComputeTextureCoords(double maxCoor) {
			norvoTia.sdGeometry.sdMatrix minv = new norvoTia.sdGeometry.sdMatrix();
			norvoTia.sdGeometry.sdMatrix m = new norvoTia.sdGeometry.sdMatrix();
			this.UpdatePlaneFromIndex();
			norvoTia.sdGeometry.sdMath.GetMatrixDxf(Normal,m);
			minv = m.Inverse() ;
			norvoTia.sdGeometry.Point3DList polyPointList = new norvoTia.sdGeometry.Point3DList() ;
			AddVertices(polyPointList);
			minv.TransFormPts(polyPointList ,polyPointList.Count);
			Point3D pmax = new norvoTia.sdGeometry.Point3D();
			Point3D pmin = new norvoTia.sdGeometry.Point3D();
			this.GetMinMax(ref pmax,ref pmin,polyPointList);
			if (this.textureCoords == null)
				textureCoords = new norvoTia.sdGeometry.Point2DList() ;
			this.textureCoords.Clear();
			for (int i = 0 ; i < Index.Length ; i++){
				double px;
				double py;
				norvoTia.sdGeometry.Point3D pt ;
				norvoTia.sdGeometry.Point3D pt1 = polyPointList[i];
				px = (pt1.X-pmin.X)/maxCoor;
				py = (polyPointList[i].Y-pmin.Y)/maxCoor;
				pt = new norvoTia.sdGeometry.Point3D(px,py,0) ;
				textureCoords.Add(new norvoTia.sdGeometry.Point2D(pt)) ;
			}
		}
		
		/// <summary>
		/// Seeds both bounds from p[0], so the list must hold at least one point, and the results
		/// are written back through the ref parameters.
		/// </summary>
		internal void GetMinMax(ref Point3D pmax, ref Point3D pmin, norvoTia.sdGeometry.Point3DList p) {
			pmax.X = p[0].X ;
			pmax.Y = p[0].Y ;
			pmax.Z = p[0].Z ;
			pmin.X = pmax.X;
			pmin.Y = pmax.Y ;
			pmin.Z = pmax.Z ;

			for (int i = 0 ; i < p.Count ; i ++){
				if (pmax.X < p[i].X)
					pmax.X = p[i].X ;
				else if (pmin.X > p[i].X)
					pmin.X = p[i].X ;
				if (pmax.Y < p[i].Y)
					pmax.Y = p[i].Y ;
				else if (pmin.Y > p[i].Y)
					pmin.Y = p[i].Y ;
				if (pmax.Z < p[i].Z)
					pmax.Z = p[i].Z ;
				else if (pmin.Z > p[i].Z)
					pmin.Z = p[i].Z ;
			}
		}
		
		/// <summary>
		/// Draws the cached normal from Centroid using the parent surface's line colour.
		/// </summary>
		internal void DrawNormal(norvoTia.External.Rendering.IRenderer pRenderer ){
			pRenderer.DrawNormal(this.Normal,Centroid,GetParentSurface().LineColor._colorOgl) ;
		}
		
		/// <summary>
		/// Returns a zero vector when there are fewer than three indices; otherwise it computes the
		/// normal from the first three vertices without updating the cached plane.
		/// </summary>
		internal norvoTia.sdGeometry.Point3D ComputeNormal() {
			if (_index.Length < 3)
				return new norvoTia.sdGeometry.Point3D(0,0,0) ;
			return norvoTia.sdGeometry.sdMath.Normal(new Point3D[]{GetParentSurface().Vertices[Math.Abs(Index[0])-1].Pt,GetParentSurface().Vertices[Math.Abs(Index[1])-1].Pt,GetParentSurface().Vertices[Math.Abs(Index[2])-1].Pt}) ;		
		}
		
		internal norvoTia.sdGeometry.Point3D ComputeNormalFromSolid(norvoTia.Objects.Solid.sd3dSolid pSolid) {
			if (_index.Length < 3)
				return new norvoTia.sdGeometry.Point3D(0,0,0) ;
			return norvoTia.sdGeometry.sdMath.Normal(new Point3D[]{pSolid.Vertices[Math.Abs(Index[0])-1].RationalPoint.To3D,pSolid.Vertices[Math.Abs(Index[1])-1].RationalPoint.To3D,pSolid.Vertices[Math.Abs(Index[2])-1].RationalPoint.To3D}) ;		
		}
		
		/// <summary>
		/// Writes format version 1, the index count, each signed index, and then isDrawable;
		/// Deserialize and ReadIndices read this same layout back.
		/// </summary>
		internal void Serialize(System.IO.BinaryWriter wd) {
			int v = 1;
			wd.Write(v) ;
			wd.Write(_index.Length);
			for (int i = 0 ; i < _index.Length ; i++){
				int t = _index[i] ;
				wd.Write(t) ;
			}
			wd.Write(isDrawable);
		}

		/// <summary>
		/// Reads the version number written by Serialize and throws for any version other than 1.
		/// </summary>
		internal void Deserialize(System.IO.BinaryReader wd) {
			int head = wd.ReadInt32();
			switch (head) {
				case 1:
					ReadIndices(wd);
					break ;
				default :
					throw new Exception ("Invalid reader") ;
			}
		}
		
		/// <summary>
		/// Writes into the existing _index array, so a stored count larger than its length throws.
		/// _realIndex is rebuilt from each entry here.
		/// </summary>
		internal void ReadIndices(BinaryReader wd) {
			int l = wd.ReadInt32();
			for (int i = 0 ; i < l ; i++){
				_index[i] =wd.ReadInt32() ;
				_realIndex[i] = Math.Abs(_index[i])-1;
			}
			isDrawable = wd.ReadBoolean() ;
		}
		
		/// <summary>
		/// Copies the indices, texture coordinates and isDrawable, and attaches the copy to the
		/// given surface. Plane, center and bounds start fresh, so they must be recomputed on the
		/// copy.
		/// </summary>
		internal Face3d CloneForSurface(norvoTia.Objects.sdBaseSurface pNewObject) {
			Face3d newPolyFace = new Face3d(_index[0],_index[1],_index[2],_index[3]);
			if (textureCoords != null)
				newPolyFace.textureCoords = new norvoTia.sdGeometry.Point2DList(textureCoords);
			newPolyFace.SetParentSurface(pNewObject) ;
			newPolyFace.isDrawable = this.isDrawable ;
			return newPolyFace ;
		}
		
		/// <summary>
		/// Matches CloneForSurface but leaves the copy without a parent surface, so it must be set
		/// before any surface-based method is called.
		/// </summary>
		internal Face3d Clone() {
			Face3d newPolyFace = new Face3d(_index[0],_index[1],_index[2],_index[3]);
			if (textureCoords != null)
				newPolyFace.textureCoords = new norvoTia.sdGeometry.Point2DList(textureCoords);
			newPolyFace.isDrawable = this.isDrawable ;
			return newPolyFace;
		}
		
		/// <summary>
		/// Drops the parent and the index arrays, so any later vertex lookup or draw call on this
		/// face will fail.
		/// </summary>
		internal void ReleaseResources(){
			_baseSurface = null;
			if (textureCoords != null)
				textureCoords.Clear();
			textureCoords = null ;
			_texRec = null ;
			_realIndex = null;
			_index = null;
		}
	}
}
