/*
 * Holds one mesh face as an array of vertex indices into a vertex list owned elsewhere. It turns
 * those indices into geometry, drawing calls, export text and binary records. Most members read
 * coordinates from either the surface set through SetSurface or an sd3dSolid or sdPolyface passed
 * in, so the same indices are read against whichever owner the caller supplies. Most lookups pass
 * each index through Math.Abs, while edge drawing treats a negative index as a marker that
 * suppresses the edge starting there. The surface must be set before calling members that use
 * GetSurface, and Release leaves the object unusable.
 */
using Licensing3;
using Resources;
using Mathematics.RationalNumbers;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Objects.Solid;
using norvoTia.sdGeometry;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace norvoTia.MeshIndex
{
	[Serializable]
	[LicenseProvider(typeof(LicenseKeyProvider))]
	public class Triangle3d
	{
		// Methods

		public void CalTextureCoorEx(sdGeometry.Point3D max, sdGeometry.Point3D min, double size, sd3dSolid pObj, sdGeometry.Point2DList texcor)
		{
			// Projects each corner onto the XY plane as u = (x - min.X) / size and v = (y - min.Y)
			// / size. For min (0,0), size 10 and a vertex at (5,2), this adds (0.5,0.2). Points
			// are appended, so texcor keeps anything already in it, and Z plays no part.
			for (int i = 0; i < this.RealIndex.Length; i++)
			{
				double vx = (double)((pObj.Vertices[this.RealIndex[i]].X - min.X) / size);
				double vy = (double)((pObj.Vertices[this.RealIndex[i]].Y - min.Y) / size);
				sdGeometry.Point2D v2 = new sdGeometry.Point2D(vx, vy);
				texcor.Add(v2);
			}
		}

		/// <summary>
		/// Same planar XY mapping as the solid overload, but it reads the corners from the
		/// polyface's VertexList.
		/// </summary>
		public void CalTextureCoorEx(sdGeometry.Point3D max, sdGeometry.Point3D min, double size, sdPolyface pObj, sdGeometry.Point2DList texcor)
		{

			for (int i = 0; i < this.RealIndex.Length; i++)
			{
				sdGeometry.Point3D pt = pObj.VertexList[this.RealIndex[i]];
				double vx = (double)((pt.X - min.X) / size);
				double vy = (double)((pObj.VertexList[this.RealIndex[i]].Y - min.Y) / size);
				sdGeometry.Point2D v2 = new sdGeometry.Point2D(vx, vy);
				texcor.Add(v2);
			}
		}

		public override string ToString()
		{
			// Joins the first three stored zero-based indices with a separator from the string
			// table, so a face with fewer than three indices throws here.
			return this.RealIndex[0].ToString() + StringTable.GetString2(78) + this.RealIndex[1].ToString() + StringTable.GetString2(
				78) + this.RealIndex[2].ToString();
		}

		/// <summary>
		/// Averages the corner positions on the attached surface, each index weighted equally:
		/// corners (0,0,0), (3,0,0) and (0,3,0) give (1,1,0).
		/// </summary>
		public sdGeometry.Point3D Centroid
		{
			get
			{

				sdGeometry.Point3D point = new sdGeometry.Point3D(0, 0, 0);
				for (int i = 0; i < this.indices.Length; i++)
				{
					int idx = this.indices[i];
					point += this.GetSurface().Vertices[Math.Abs(idx)].Pt;
				}
				int PolyVCount = this.indices.Length;
				point /= PolyVCount;
				return point;
			}

		}

		/// <summary>
		/// Returns copies of the first three corners from the attached surface, or null when no
		/// surface has been set.
		/// </summary>
		internal sdGeometry.Point3D[] GetCornerPoints()
		{
			if (this.GetSurface() != null)
			{
				sdGeometry.Point3D[] pts = new sdGeometry.Point3D[3];
				pts[0] = new sdGeometry.Point3D(this.GetSurface().Vertices[Math.Abs(this.indices[0])].Pt);
				pts[1] = new sdGeometry.Point3D(this.GetSurface().Vertices[Math.Abs(this.indices[1])].Pt);
				pts[2] = new sdGeometry.Point3D(this.GetSurface().Vertices[Math.Abs(this.indices[2])].Pt);
				return pts;
			}
			return null;
		}

		/// <summary>
		/// Owner of the vertices that GetSurface-based members index into; Clone does not carry it
		/// over and Release clears it.
		/// </summary>
		private sdBaseSurface surface
		{
			get;
			set;
		}

		internal sdBaseSurface GetSurface()
		{
			return this.surface;
		}
		internal void SetSurface(sdBaseSurface value)
		{
			this.surface = value;
		}

		/// <summary>
		/// Same averaging as Centroid, but over the Point values of the given solid's vertices.
		/// </summary>
		public sdGeometry.Point3D GetCentroid(sd3dSolid so)
		{
			{
				sdGeometry.Point3D tPoint = new sdGeometry.Point3D(0, 0, 0);
				for (int i = 0; i < this.indices.Length; i++)
				{
					int idx = this.indices[i];
					tPoint += so.Vertices[Math.Abs(idx)].Point;
				}
				int PolyVCount = this.indices.Length;
				tPoint /= PolyVCount;
				return tPoint;
			}
		}

		/// <summary>
		/// Exposes the array itself: the setter stores the caller's array, so edits made through
		/// either reference are shared.
		/// </summary>
		public int[] RealIndex
		{
			set
			{
				this.indices = value;
			}
			get
			{
				return this.indices;
			}
		}

		/// <summary>
		/// Moves each corner vertex by offset in place, then calls Regen on the surface. Any other
		/// face indexing the same vertex entries sees the new positions too. The method returns
		/// true unconditionally.
		/// </summary>
		public bool MoveFace(sdGeometry.Point3D offset)
		{
			for (int i = 0; i < this.indices.Length; i++)
			{
				int idx = this.indices[i];
				this.GetSurface().Vertices[Math.Abs(idx)].Pt += offset;
			}
			this.GetSurface().Regen();
			return true;
		}

		/// <summary>
		/// Rational counterpart of GetSolidPoints: copies the RationalPoint of the first three
		/// corners of the solid.
		/// </summary>
		internal sdGeometry.Point3DRat[] GetRationalPoints(sd3dSolid a)
		{
			sdGeometry.Point3DRat[] pts = new sdGeometry.Point3DRat[3];
			pts[0] = new sdGeometry.Point3DRat(a.Vertices[Math.Abs(this.indices[0])].RationalPoint);
			pts[1] = new sdGeometry.Point3DRat(a.Vertices[Math.Abs(this.indices[1])].RationalPoint);
			pts[2] = new sdGeometry.Point3DRat(a.Vertices[Math.Abs(this.indices[2])].RationalPoint);
			return pts;
		}

		internal sdGeometry.Point3D[] GetSolidPoints(sd3dSolid a)
		{
			sdGeometry.Point3D[] pts = new sdGeometry.Point3D[3];
			pts[0] = new sdGeometry.Point3D(a.Vertices[Math.Abs(this.indices[0])].Point);
			pts[1] = new sdGeometry.Point3D(a.Vertices[Math.Abs(this.indices[1])].Point);
			pts[2] = new sdGeometry.Point3D(a.Vertices[Math.Abs(this.indices[2])].Point);
			return pts;
		}

		/// <summary>
		/// Writes one facet record, with every text fragment taken from the string table. It writes
		/// a lead string, a line holding the normal's x, y and z each followed by a separator, and
		/// an opening line. It then writes one line per corner with x, y and z, and two closing
		/// lines. The normal comes from the solid's Point values; the corners come from ToPoint3D.
		/// </summary>
		internal void ExportStlFacet(StreamWriter sw, sd3dSolid solid)
		{
			sdGeometry.Point3D crossNormalV = this.GetSolidNormal(solid);
			sw.Write(StringTable.GetString2(20466));
			sw.WriteLine(StringTable.GetString2(20472) + crossNormalV.x
				+ StringTable.GetString2(90) + crossNormalV.y + StringTable.GetString2(90) + crossNormalV.z + StringTable.GetString2(90));
			sw.WriteLine(StringTable.GetString2(20502));
			// Only the first three indices are written, whatever the array length.
			for (int j = 0; j < 3; j++)
			{
				sdGeometry.Point3D Pt = solid.Vertices[Math.Abs(this.RealIndex[j])].ToPoint3D();
				sw.WriteLine(StringTable.GetString2(20530) + Pt.x.ToString() + StringTable.GetString2(
					90) + Pt.y.ToString() + StringTable.GetString2(90) + Pt.z.ToString());
			}
			sw.WriteLine(StringTable.GetString2(20558));
			sw.WriteLine(StringTable.GetString2(20580));
		}

		/// <summary>
		/// Takes one-based indices, ignores their sign, and stores them zero-based: (1, 5, -10)
		/// becomes [0, 4, 9].
		/// </summary>
		public Triangle3d(int i1, int i2, int i3)
		{
			this.indices = new int[3];
			this.IsVisible = true;
			this.indices[0] = Math.Abs(i1) - 1;
			this.indices[1] = Math.Abs(i2) - 1;
			this.indices[2] = Math.Abs(i3) - 1;
		}

		/// <summary>
		/// Leaves the three indices at zero for callers that fill them afterwards, such as
		/// Deserialize.
		/// </summary>
		internal Triangle3d()
		{
			this.indices = new int[3];
			this.IsVisible = true;
		}

		/// <summary>
		/// Runs the license check once before the type is first used; if Validate throws, the type
		/// fails to initialize and later uses fail too.
		/// </summary>
		static Triangle3d()
		{
			LicenseManager.Validate(typeof(Triangle3d));
		}

		/// <summary>
		/// Adds this face to each corner vertex's face list on the attached surface. Exceptions are
		/// swallowed, so a failure part way leaves only the earlier vertices registered.
		/// </summary>
		internal void RegisterWithVertices()
		{
			try
			{
				for (int i = 0; i < this.indices.Length; i++)
				{
					int id = this.indices[i];
					this.GetSurface().Vertices[Math.Abs(id)].GetFaces().Add(this);
				}
			}
			catch
			{
			}
		}

		internal void DrawNormalPolygon(IRenderer pRenderer)
		{
			sdGeometry.Point3DList v = new sdGeometry.Point3DList();
			sdGeometry.Point3DList n = new sdGeometry.Point3DList();
			for (int i = 0; i < this.RealIndex.Length; i++)
			{
				v.Add(this.GetSurface().Vertices[Math.Abs(this.RealIndex[i])].point);
				// Every vertex gets the same face normal.
				n.Add(this.GetNormal());
			}
			pRenderer.DrawPolygonVertexNormal(v, n);
		}


		/// <summary>
		/// Draws the closed outline edge by edge from the solid's rational points, skipping any
		/// edge whose starting index is negative. For [2,-5,7] it draws 2→5 and the closing 7→2,
		/// but not -5→7.
		/// </summary>
		internal void DrawOutline(sd3dSolid pObj, IRenderer pRenderer)
		{
			if (RealIndex.Length == 0)
			{
				return;
			}
			sdGeometry.Point3DList pPointS = new sdGeometry.Point3DList();
			int i = 0;
			for (; i < RealIndex.Length - 1; i++)
			{
				if (this.RealIndex[i] >= 0)
				{
					pPointS.Clear();
					pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[i])].RationalPoint.To3D);
					pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[i + 1])].RationalPoint.To3D);
					pRenderer.DrawLine(pPointS, false);
				}
			}
			// After the loop, i is the last position, so this draws the closing edge back to the
			// first corner.
			if (this.RealIndex[i] >= 0)
			{
				pPointS.Clear();
				pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[i])].RationalPoint.To3D);
				pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[0])].RationalPoint.To3D);
				pRenderer.DrawLine(pPointS, false);
			}
		}

		/// <summary>
		/// Draws the solid's corners as one polygon with a single face normal, and counts the draw
		/// in the shared Face3d.DrawCount.
		/// </summary>
		internal void DrawFilledPolygon(sd3dSolid pObj, IRenderer pRenderer)
		{
			if (pObj == null || pObj.Vertices.Count == 0)
			{
				return;
			}
			sdGeometry.Point3DList pPointS = new sdGeometry.Point3DList();
			for (int i = 0; i < this.RealIndex.Length; i++)
			{
				pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[i])].ToPoint3D());
			}
			pRenderer.DrawPolygon(pPointS, GetSolidNormal(pObj));
			Face3d.DrawCount++;
		}

		internal void DrawSmoothPolygon(sd3dSolid pObj, IRenderer pRenderer)
		{
			if (pObj == null || pObj.Vertices.Count == 0)
			{
				return;
			}
			sdGeometry.Point3DList pPointS = new sdGeometry.Point3DList();
			sdGeometry.Point3DList pNormals = new sdGeometry.Point3DList();
			for (int i = 0; i < this.RealIndex.Length; i++)
			{
				pPointS.Add(pObj.Vertices[Math.Abs(this.RealIndex[i])].ToPoint3D());
				// Every entry is the same face normal from GetSolidNormal, recomputed for each
				// corner.
				pNormals.Add(GetSolidNormal(pObj));
			}
			pRenderer.DrawPolygonVertexNormal(pPointS, pNormals);
			Face3d.DrawCount++;
		}

		/// <summary>
		/// Appends a Line3D for each edge, including the closing last-to-first edge, that has id at
		/// either end, matched by absolute index. With [3,5,8] and id 5 it adds 3–5 and 5–8 only.
		/// Exceptions are swallowed, leaving whatever was added before the failure.
		/// </summary>
		internal void CollectEdgesForVertex(int id, ArrayList retList)
		{
			try
			{
				int i = 0;
				for (; i < this.indices.Length - 1; i++)
				{
					if (Math.Abs(this.indices[i]) == id || Math.Abs(this.indices[i + 1]) == id)
					{
						sdGeometry.Line3D pL = new sdGeometry.Line3D(this.GetSurface().Vertices[Math.Abs(this.indices[i])].Pt, this.GetSurface().Vertices[Math.Abs(this.indices[i + 1])].Pt);
						retList.Add(pL);
					}
				}
				if (Math.Abs(this.indices[i]) == (id) || Math.Abs(this.indices[0]) == (id))
				{
					sdGeometry.Line3D pL = new sdGeometry.Line3D(this.GetSurface().Vertices[Math.Abs(this.indices[i])].Pt, this.GetSurface().Vertices[Math.Abs(this.indices[0])].Pt);
					retList.Add(pL);
				}
			}
			catch (Exception)
			{
			}
		}

		internal void DrawWireframe(IRenderer pRenderer)
		{
			this.DrawEdges(pRenderer);
		}

		/// <summary>
		/// Averages the solid's rational points. If anything throws, the sum accumulated so far is
		/// returned undivided, which is the zero point when the first lookup fails.
		/// </summary>
		internal sdGeometry.Point3DRat GetRationalCentroid(sd3dSolid solid)
		{
			sdGeometry.Point3DRat Centroid = new sdGeometry.Point3DRat((Rational)(0), (Rational)(0), (Rational)(0));
			try
			{
				double PolyVCount = this.indices.Length;
				for (int i = 0; i < this.indices.Length; i++)
				{
					int idx = this.indices[i];
					Centroid += solid.Vertices[Math.Abs(idx)].RationalPoint;
				}
				Centroid /= (Rational)PolyVCount;
			}
			catch
			{ }
			return Centroid;
		}

		/// <summary>
		/// Reads from the polyface argument rather than the attached surface, and uses the index as
		/// stored, without Math.Abs.
		/// </summary>
		internal void CallVertexAt(IRenderer pRenderer, sdPolyface sys, int idx)
		{
			pRenderer.CallVertex(sys.VertexList[this.indices[idx]]);
		}

		/// <summary>
		/// Emits the first three corners from the surface's VertexList, plus a fourth when the
		/// array is longer than three. Indices are used as stored.
		/// </summary>
		internal void CallVertices(IRenderer pRenderer)
		{
			pRenderer.CallVertex(this.GetSurface().VertexList[this.indices[0]]);
			pRenderer.CallVertex(this.GetSurface().VertexList[this.indices[1]]);
			pRenderer.CallVertex(this.GetSurface().VertexList[this.indices[2]]);
			if (this.indices.Length > 3)
			{
				pRenderer.CallVertex(this.GetSurface().VertexList[this.indices[3]]);
			}
		}

		/// <summary>
		/// Same edge rule as DrawOutline but with the surface's Pt values; nothing is drawn when
		/// IsVisible is false.
		/// </summary>
		internal void DrawEdges(IRenderer pRenderer)
		{
			if (indices.Length == 0)
			{
				return;
			}
			if (!this.IsVisible)
			{
				return;
			}
			int i;
			sdGeometry.Point3DList pPointS = new sdGeometry.Point3DList();
			for (i = 0; i < this.indices.Length - 1; i++)
			{
				if (this.indices[i] >= 0)
				{
					pPointS.Clear();
					pPointS.Add(this.GetSurface().Vertices[Math.Abs(this.indices[i])].Pt);
					pPointS.Add(this.GetSurface().Vertices[Math.Abs(this.indices[i + 1])].Pt);
					pRenderer.DrawLine(pPointS, false);
				}
			}
			if (this.indices[i] >= 0)
			{
				pPointS.Clear();
				pPointS.Add(this.GetSurface().Vertices[Math.Abs(this.indices[i])].Pt);
				pPointS.Add(this.GetSurface().Vertices[Math.Abs(this.indices[0])].Pt);
				pRenderer.DrawLine(pPointS, false);
			}
		}

		public void SetTextureCoor(sdGeometry.Point2DList pList)
		{
			this.TextureCoords = new sdGeometry.Point2DList(pList);
		}

		/// <summary>
		/// Reverses the winding by swapping the first and third index, so [4,7,9] becomes [9,7,4].
		/// The clone holds the old values while the array is overwritten in place.
		/// </summary>
		public void Reverse()
		{
			int[] PointInx = new int[3];
			PointInx = (int[])this.indices.Clone();
			this.indices[0] = PointInx[2];
			this.indices[1] = PointInx[1];
			this.indices[2] = PointInx[0];
		}

		/// <summary>
		/// Normalizes a in place, then builds X from the fixed vector (0,0,1) and a, and Z from a
		/// and X, normalizing each. X, Z and a then become the matrix columns.
		/// </summary>
		internal void BuildRotationMatrix(sdGeometry.Point3D a, double[,] mt)
		{
			sdGeometry.Point3D Y = new sdGeometry.Point3D(0, 0, 1);
			sdGeometry.Point3D X = new sdGeometry.Point3D(1, 0, 0);
			sdGeometry.Point3D Z = new sdGeometry.Point3D(0, 0, 0);
			a.Normalize();
			X.crossProd(Y, a);
			X.Normalize();
			Z.crossProd(a, X);
			Z.Normalize();
			this.FillMatrix(X, Z, a, mt);
		}

		internal void CollectVertices(sdGeometry.Point3DList pts)
		{
			for (int i = 0; i < this.indices.Length; i++)
			{
				pts.Add(this.GetSurface().VertexList[Math.Abs(this.indices[i])]);
			}
		}

		/// <summary>
		/// Resets mt to identity, then writes x, y and z into its first three columns; entries
		/// outside the 3×3 block keep their identity values.
		/// </summary>
		internal void FillMatrix(sdGeometry.Point3D x, sdGeometry.Point3D y, sdGeometry.Point3D z, double[,] mt)
		{
			sdGeometry.sdMatrix.SetIdentity(mt);
			mt[0, 0] = x.x;
			mt[0, 1] = y.x;
			mt[0, 2] = z.x;
			mt[1, 0] = x.y;
			mt[1, 1] = y.y;
			mt[1, 2] = z.y;
			mt[2, 0] = x.z;
			mt[2, 1] = y.z;
			mt[2, 2] = z.z;
		}

		/// <summary>
		/// Checks each edge of the closed loop, wrapping the last corner to the first with modulo,
		/// so three corners give edges 0–1, 1–2 and 2–0. It returns true for the first edge
		/// strictly closer than testDist.
		/// </summary>
		internal bool IsPointNearEdge(sdGeometry.Point3D P, float testDist)
		{
			sdGeometry.Point3DList pts = new sdGeometry.Point3DList();
			this.CollectVertices(pts);
			for (int i = 0; i < pts.Count; i++)
			{
				sdGeometry.Line3D checkLine = new sdGeometry.Line3D(pts[i], pts[(i + 1) % pts.Count]);
				if (checkLine.distance(P) < testDist)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Seeds both bounds from pts[0], so pts needs at least one point; then it compares every
		/// point per axis against the current bounds. maxPt and minPt are updated through their X,
		/// Y and Z.
		/// </summary>
		internal void GetBounds(ref sdGeometry.Point3D maxPt, ref sdGeometry.Point3D minPt, sdGeometry.Point3DList pts)
		{
			maxPt.X = pts[0].X;
			maxPt.Y = pts[0].Y;
			maxPt.Z = pts[0].Z;
			minPt.X = maxPt.X;
			minPt.Y = maxPt.Y;
			minPt.Z = maxPt.Z;
			int j;
			for (j = 0; j < pts.Count; j++)
			{
				if (maxPt.X < pts[j].X)
				{
					maxPt.X = pts[j].X;
				}
				else if (minPt.X > pts[j].X)
				{
					minPt.X = pts[j].X;
				}
				if (maxPt.Y < pts[j].Y)
				{
					maxPt.Y = pts[j].Y;
				}
				else if (minPt.Y > pts[j].Y)
				{
					minPt.Y = pts[j].Y;
				}
				if (maxPt.Z < pts[j].Z)
				{
					maxPt.Z = pts[j].Z;
				}
				else if (minPt.Z > pts[j].Z)
				{
					minPt.Z = pts[j].Z;
				}
			}
			return;
		}

		/// <summary>
		/// Face normal from the first three surface corners via sdMath.Normal; a face with fewer
		/// than three indices gets the zero vector.
		/// </summary>
		internal sdGeometry.Point3D GetNormal()
		{
			if (this.indices.Length < 3)
			{
				return new sdGeometry.Point3D(0, 0, 0);
			}
			return sdGeometry.sdMath.Normal(new sdGeometry.Point3D[] { this.GetSurface().Vertices[Math.Abs(this.indices[0])].Pt, this.GetSurface().Vertices[Math.Abs(this.indices[1])].Pt, this.GetSurface().Vertices[Math.Abs(this.indices[2])].Pt });
		}

		/// <summary>
		/// Same as GetNormal, but reads the given solid's Point values.
		/// </summary>
		internal norvoTia.sdGeometry.Point3D GetSolidNormal(norvoTia.Objects.Solid.sd3dSolid obj)
		{
			if (this.indices.Length < 3)
			{
				return new sdGeometry.Point3D(0, 0, 0);
			}
			return sdGeometry.sdMath.Normal(new sdGeometry.Point3D[] { obj.Vertices[Math.Abs(this.indices[0])].Point, obj.Vertices[Math.Abs(this.indices[1])].Point, obj.Vertices[Math.Abs(this.indices[2])].Point });
		}

		/// <summary>
		/// Record layout is an int tag of 1, the index count, each index as stored (zero-based,
		/// sign kept), then IsVisible. Deserialize reads the same order back.
		/// </summary>
		internal void Serialize(BinaryWriter sw)
		{
			int type = 1;
			sw.Write(type);
			sw.Write(this.indices.Length);
			for (int i = 0; i < this.indices.Length; i++)
			{
				int d = this.indices[i];
				sw.Write(d);
			}
			sw.Write(this.IsVisible);
		}

		internal void Deserialize(System.IO.BinaryReader s)
		{
			int type = s.ReadInt32();
			switch (type)
			{
				case 1:
					this.ReadData(s);
					break;
				default:
					// Any tag other than 1 throws, with a message from the string table.
					throw new Exception(StringTable.GetString2(16));
			}
		}

		internal void ReadData(System.IO.BinaryReader s)
		{
			int n = s.ReadInt32();
			// The count must fit the existing array, which holds three entries after construction.
			// A smaller count overwrites only the leading indices and leaves the rest as they
			// were.
			if (n < 0 || n > this.indices.Length)
			{
				throw new Exception(StringTable.GetString2(16));
			}
			for (int i = 0; i < n; i++)
			{
				this.indices[i] = s.ReadInt32();
			}
			this.IsVisible = s.ReadBoolean();
		}

		internal Triangle3d Clone()
		{
			// Adds 1 to each index because the constructor subtracts 1, so non-negative indices
			// such as [0,4,9] come out unchanged. The clone gets no surface and needs SetSurface
			// before surface-based calls.
			Triangle3d t = new Triangle3d(this.RealIndex[0] + 1, this.RealIndex[1] + 1, this.RealIndex[2] + 1);
			if (this.TextureCoords != null)
			{
				t.TextureCoords = new sdGeometry.Point2DList(this.TextureCoords);
			}
			t.IsVisible = this.IsVisible;
			return t;
		}

		/// <summary>
		/// Drops the surface, texture coordinates, extra data and indices; afterwards any member
		/// that reads the index array throws NullReferenceException.
		/// </summary>
		internal void Release()
		{
			this.surface = null;
			if (this.TextureCoords != null)
			{
				this.TextureCoords.Clear();
			}
			this.TextureCoords = null;
			this.extraData = null;
			this.indices = null;
		}

		public sdGeometry.Point2DList TextureCoords;
		internal static int ObjectCount;
		/// <summary>
		/// Zero-based corner indices, the same array RealIndex exposes; a negative entry suppresses
		/// the edge that edge drawing would start there.
		/// </summary>
		private int[] indices;
		private double[] extraData;
		internal bool IsFlagged;
		/// <summary>
		/// Checked by DrawEdges and written by Serialize; both constructors start it true.
		/// </summary>
		internal bool IsVisible;
	}
}
