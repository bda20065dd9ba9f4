/*
 * Evaluates a rational B-spline surface. The control points live in the base vertex list, and
 * RegenSurfaceFaceVertex or RegenSurface turn them into the sample points of an owned sdPolyface,
 * which handles much of the drawing, bounds and export. RegenSurfaceFaceVertex rebuilds the
 * polyface's vertices and grid faces. RegenSurface only rewrites sample positions in place, so it
 * relies on the polyface having been sized by an earlier RegenSurfaceFaceVertex. Separately,
 * explicit faces go into FaceList: ExtrudeFace builds a prism whose caps go through a native
 * triangulation routine, and AddGridFaces stitches a row-major vertex grid into triangles. Binary
 * loading reads three format versions and ends by regenerating, and WriteDxfBody writes the
 * control vertices and FaceList as a DXF polyface mesh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using norvoTia.External.Rendering;
using norvoTia.Frustum;
using norvoTia.MeshIndex;
using norvoTia.sdGeometry;
using OffsetTools;
using DrawState;
using Export;

namespace norvoTia.Objects
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class sdSurface : sdBaseSurface, norvoTia.Interface.IShadingstatus, Normals.IShadedMesh, norvoTia.Interface.ILit
	{
		/// <summary>
		/// Receives the sample points from EvaluateSurface and the grid faces, and takes the
		/// shading, drawing, bounds and export calls this class forwards.
		/// </summary>
		internal sdPolyface Polyface;

		internal float[] ColorComponents;

		private int selectedIndex;

		private double spacing;

		private bool locked;

		private bool showVertNum;

		/// <summary>
		/// Control point counts. Points are stored row by row with ControlCountV points per row,
		/// which is how the offsets in EvaluateSurface read them.
		/// </summary>
		internal int ControlCountU;

		internal int ControlCountV;

		/// <summary>
		/// OrderU and OrderV back DegreeU and DegreeV, which reach EvaluateSurface as the sample
		/// counts N and W.
		/// </summary>
		internal int OrderU;

		internal int OrderV;

		/// <summary>
		/// ColumnCount and RowCount reach EvaluateSurface as the orders P and Q of the u and v
		/// directions.
		/// </summary>
		internal int ColumnCount;

		internal int RowCount;

		/// <summary>
		/// When set, the first row of control points is repeated after the last so the u direction
		/// closes.
		/// </summary>
		internal bool ClosedFlag;

		/// <summary>
		/// Passed to every vertex's UpdateOffset in ComputeVerticeNormal; starts at 30.
		/// </summary>
		private double edgeAngle;

		/// <summary>
		/// Explicit faces added through AddFace by ExtrudeFace and AddGridFaces; their indices
		/// point into this surface's Vertices and may be negative.
		/// </summary>
		private List<Face3d> faceList;

		/// <summary>
		/// Flat arrays filled by BuildFaceBuffers: three doubles per face corner for positions and
		/// normals, two for texture coordinates.
		/// </summary>
		private double[] textureBuffer;

		private double[] vertexBuffer;

		private double[] normalBuffer;

		private int bufferVertexCount;

		/// <summary>
		/// 0 when the first face has three indices, 1 when it has four; left unchanged for any
		/// other count.
		/// </summary>
		private int primitiveMode;

		private bool buffersBuilt;

		private System.Collections.ArrayList auxListA;

		private System.Collections.ArrayList auxListB;

		public double EdgeAngle
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.edgeAngle;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.edgeAngle = value;
			}
		}

		public bool Closed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ClosedFlag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.ClosedFlag = value;
				// Only re-evaluates sample positions; the polyface faces are not rebuilt here.
				this.RegenSurface();
			}
		}

		public bool ShowVertNum
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.showVertNum;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.showVertNum = value;
			}
		}

		public int Columns
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ColumnCount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Negative values are ignored; zero is stored and passed on as an order.
				if (value < 0)
				{
					return;
				}
				this.ColumnCount = value;
				// Columns is an order, not a sample count, so the sample grid keeps its size and
				// RegenSurface can refresh the points in place.
				this.RegenSurface();
			}
		}

		public int Rows
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.RowCount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				if (value < 0)
				{
					return;
				}
				this.RowCount = value;
				this.RegenSurface();
			}
		}

		public int DegreeU
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.OrderU;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Values of 1 or less are ignored. DegreeU becomes the sample count N in
				// EvaluateSurface, whose step divides by N - 1, so 2 is the least value that gives
				// a finite step.
				if (value <= 1)
				{
					return;
				}
				this.OrderU = value;
				// A new sample count changes how many polyface vertices and faces exist, hence the
				// full rebuild rather than RegenSurface.
				this.RegenSurfaceFaceVertex();
			}
		}

		public int DegreeV
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.OrderV;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Same lower bound as DegreeU, here for the W sample count along v.
				if (value <= 1)
				{
					return;
				}
				this.OrderV = value;
				this.RegenSurfaceFaceVertex();
			}
		}

		public bool ShadedOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.IsFilled;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The flag is kept in the base IsFilled and mirrored onto the polyface, which does
				// the shaded drawing.
				this.IsFilled = value;
				this.Polyface.ShadedOn = value;
			}
		}

		public bool GouraudOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.IsClosed;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stored in the base IsClosed flag and mirrored onto the polyface.
				this.IsClosed = value;
				this.Polyface.GouraudOn = value;
			}
		}

		public bool WireFrameOn
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.IsVisible;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Stored in the base IsVisible flag and mirrored onto the polyface.
				this.IsVisible = value;
				this.Polyface.WireFrameOn = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal double GetSpacing()
		{
			return this.spacing;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetSpacing(double value)
		{
			this.spacing = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool GetLocked()
		{
			return this.locked;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetLocked(bool value)
		{
			this.locked = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int GetSelectedIndex()
		{
			return this.selectedIndex;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal void SetSelectedIndex(int value)
		{
			this.selectedIndex = value;
		}

		public List<Face3d> FaceList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.faceList;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.faceList = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdSurface()
		{
			// The polyface exists from construction on, since the flag setters and both regenerate
			// methods write to it without checks.
			this.Polyface = new sdPolyface();
			this.ColorComponents = new float[]
			{
				0f,
				0f,
				0f,
				1f
			};
			// Fields are set directly, so no regeneration runs before any control points or
			// document exist.
			this.ColumnCount = 1;
			this.RowCount = 3;
			this.edgeAngle = 30.0;
			this.faceList = new List<Face3d>();
			this.auxListA = new System.Collections.ArrayList();
			this.auxListB = new System.Collections.ArrayList();
			this.spacing = 50.0;
			this.locked = false;
			this.selectedIndex = -1;
			base.VertexList = new Point3DList();
			this.ColumnCount = 1;
			this.RowCount = 3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ApplyMatrix(sdMatrix matrix)
		{
			// Control vertices, object coordinate points and polyface samples are all moved by the
			// same matrix, so the samples follow the control net without re-evaluation.
			this.TransformPoints(base.Vertices, matrix.mat);
			matrix.TransFormPts(this.ocsPoints);
			this.Polyface.ApplyMatrix(matrix);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderOverlay(IRenderer render)
		{
			render.SetXorColor(base.LineColor._colorOgl);
			this.Polyface.RenderOverlay(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetWindowVertex(int vertexNum, Point2D pt0)
		{
			base.SetWindowVertex(vertexNum, pt0);
			// Moving a control point changes the net, so the samples are re-evaluated in place.
			this.RegenSurface();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFace(Face3d face)
		{
			// Every face-building path here goes through AddFace, so each face gets its parent
			// surface, vertex registration and bounds in this order.
			this.FaceList.Add(face);
			face.SetParentSurface(this);
			face.RegisterWithVertices();
			face.UpdateBounds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OffsetVertex(int vertexNum, Point3D vec)
		{
			sdVertex sdVertex = base.Vertices[vertexNum];
			// RootVertex remembers the moved vertex so that Draw in vertex-drag mode draws just
			// that vertex.
			this.RootVertex = sdVertex;
			base.OffsetVertex(vertexNum, vec);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
		{
			sdVertex sdVertex = base.Vertices[vertexNum];
			// Same bookkeeping as OffsetVertex, for a move given in window coordinates.
			this.RootVertex = sdVertex;
			base.MoveVertexWindow(vertexNum, pt0, pt1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			// Fields are copied directly rather than through the properties, whose setters would
			// each trigger a regeneration; one RegenSurfaceFaceVertex at the end rebuilds samples
			// and faces.
			sdSurface sdSurface = new sdSurface();
			this.CloneInto(sdSurface);
			int count = base.VertexList.Count;
			for (int i = 0; i < count; i++)
			{
				// Each control point gets a new sdVertex whose owner is the clone.
				sdSurface.Vertices.Add(new sdVertex(base.VertexList[i], sdSurface));
			}
			// The document must be set before the regeneration below, which reads
			// document.ActiveRenderer.
			sdSurface.document = this.document;
			sdSurface.ControlCountU = this.ControlCountU;
			sdSurface.ControlCountV = this.ControlCountV;
			sdSurface.OrderU = this.OrderU;
			sdSurface.OrderV = this.OrderV;
			sdSurface.ClosedFlag = this.ClosedFlag;
			sdSurface.ColumnCount = this.ColumnCount;
			sdSurface.RowCount = this.RowCount;
			sdSurface.RegenSurfaceFaceVertex();
			sdSurface.UpdateBounds();
			return sdSurface;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ComputeFaceNormal()
		{
			for (int i = 0; i < this.FaceList.Count; i++)
			{
				Face3d face3d = this.FaceList[i];
				face3d.UpdatePlaneFromIndex();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ComputeVerticeNormal()
		{
			for (int i = 0; i < base.Vertices.Count; i++)
			{
				// EdgeAngle is handed to every vertex as it updates its offset.
				base.Vertices[i].UpdateOffset(this.EdgeAngle);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReComputeFaceAndVertexNormal()
		{
			// Face planes are updated before vertex offsets.
			this.ComputeFaceNormal();
			this.ComputeVerticeNormal();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TriangulateCap(bool a, Polygons b, List<Point2D> c, int[] d)
		{
			// Both output buffers have a fixed length of 10000 entries.
			int outputSize = 10000;
			double[] outPoints = new double[outputSize];
			int[] outTriangles = new int[outputSize];
			int outPointCount = 0;
			int triangleCount = 0;
			double[] points = null;
			int pointCount = 0;
			int[] segments = null;
			int segmentCount = 0;
			double[] holeCentroids = null;
			int holeCount = 0;
			int pointIndex = 0;
			int writeIndex = 0;
			// The input point count is the outline plus every hole; an outline of 4 points with
			// one hole of 3 gives pointCount 7 and 14 doubles in points.
			pointCount = c.Count;
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					pointCount += b[i].profile.Count;
				}
			}
			points = new double[pointCount * 2];
			// Points are packed as x,y pairs, outline first, then each hole in order; the index
			// map d must list surface vertices in this same order.
			for (int i = 0; i < c.Count; i++)
			{
				points[writeIndex++] = c[i].X;
				points[writeIndex++] = c[i].Y;
				pointIndex++;
			}
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					for (int j = 0; j < b[i].profile.Count; j++)
					{
						Point2D point2D = b[i].profile[j];
						points[writeIndex++] = point2D.X;
						points[writeIndex++] = point2D.Y;
						pointIndex++;
					}
				}
			}
			// Each loop is closed, so there are as many segments as points: 7 points give 7
			// segments stored as 14 indices.
			segmentCount = pointCount;
			segments = new int[segmentCount * 2];
			writeIndex = 0;
			pointIndex = 0;
			// Outline segments join i to i + 1, and the pair written after the loop closes it from
			// the last point back to 0.
			for (int i = 0; i < c.Count - 1; i++)
			{
				segments[writeIndex++] = i;
				segments[writeIndex++] = i + 1;
				pointIndex++;
			}
			segments[writeIndex++] = c.Count - 1;
			segments[writeIndex++] = 0;
			pointIndex++;
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					// loopStart keeps the hole's first index so its last point can be joined back;
					// after a 4-point outline, a 3-point hole gets segments 4-5, 5-6 and 6-4.
					int loopStart = pointIndex;
					for (int j = 0; j < b[i].profile.Count - 1; j++)
					{
						segments[writeIndex++] = pointIndex;
						segments[writeIndex++] = pointIndex + 1;
						pointIndex++;
					}
					segments[writeIndex++] = pointIndex;
					segments[writeIndex++] = loopStart;
					pointIndex++;
				}
			}
			if (b != null)
			{
				writeIndex = 0;
				// Each hole is identified to the triangulator by one seed point, its centroid.
				holeCount = b.Count;
				holeCentroids = new double[b.Count * 2];
				for (int i = 0; i < b.Count; i++)
				{
					holeCentroids[writeIndex++] = b[i].Centroid.X;
					holeCentroids[writeIndex++] = b[i].Centroid.Y;
				}
			}
			else
			{
				holeCount = 0;
			}
			// The native routine fills outPoints and outTriangles and returns their counts through
			// the ref arguments; triangles are read as index triples into the input point order.
			sdSurface.Triangulation("", points, pointCount, segments, segmentCount, holeCentroids, holeCount, outPoints, ref outPointCount, outTriangles, ref triangleCount);
			for (int i = 0; i < triangleCount; i++)
			{
				// d maps each triangulator index back to a surface vertex. Each triangle becomes a
				// Face3d with its third index repeated as the fourth, and cap faces are marked not
				// drawable.
				int index = d[outTriangles[i * 3]];
				int index2 = d[outTriangles[i * 3 + 1]];
				int index3 = d[outTriangles[i * 3 + 2]];
				Face3d face3d = new Face3d(index, index2, index3, index3);
				face3d.isDrawable = false;
				this.AddFace(face3d);
			}
		}

		/// <summary>
		/// Builds a prism of depth h along -Z from outline pList with holes. The vertices come in
		/// this order: outline bottom, outline top, hole bottoms, hole tops. The index arrays are
		/// sized from the outline and hole point counts.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExtrudeFace(List<Point2D> pList, Polygons holes, double h, double textureSize)
		{
			// With h = 10 the top ring lies at z = -10.
			h = -h;
			int count = pList.Count;
			// capSize counts every outline and hole point, since a cap references one vertex per
			// point.
			int capSize = count;
			for (int i = 0; i < holes.Count; i++)
			{
				capSize += holes[i].profile.Count;
			}
			int[] bottomCap = new int[capSize];
			int bottomCount = 0;
			int[] topCap = new int[capSize];
			int topCount = 0;
			// Each ring array holds a bottom ring followed by a top ring, so it is twice the point
			// count.
			int[] outlineRing = new int[count * 2];
			int outlineRingCount = 0;
			int[][] holeRings = new int[holes.Count][];
			int[] holeRingCounts = new int[holes.Count];
			for (int i = 0; i < holes.Count; i++)
			{
				holeRings[i] = new int[holes[i].profile.Count * 2];
			}
			for (int i = 0; i < count; i++)
			{
				// The index recorded is the current Vertices count, which is the index the vertex
				// added next receives.
				bottomCap[bottomCount++] = base.Vertices.Count;
				outlineRing[outlineRingCount++] = base.Vertices.Count;
				base.Vertices.Add(new sdVertex(pList[i].X, pList[i].Y, 0.0, this));
			}
			for (int i = 0; i < count; i++)
			{
				topCap[topCount++] = base.Vertices.Count;
				outlineRing[outlineRingCount++] = base.Vertices.Count;
				base.Vertices.Add(new sdVertex(pList[i].X, pList[i].Y, h, this));
			}
			int ringStart = 0;
			// outlineRing lists the bottom ring then the top ring, which is the layout AddSideFaces
			// expects for a ring of size count.
			this.AddSideFaces(count, ref ringStart, false, outlineRing);
			// All hole bottoms are added before any hole tops, so for each hole the first loop
			// fills the bottom half of its ring array and the second loop the top half.
			for (int i = 0; i < holes.Count; i++)
			{
				for (int j = 0; j < holes[i].profile.Count; j++)
				{
					Point2D point2D = holes[i].profile[j];
					holeRings[i][holeRingCounts[i]++] = base.Vertices.Count;
					bottomCap[bottomCount++] = base.Vertices.Count;
					base.Vertices.Add(new sdVertex(point2D.X, point2D.Y, 0.0, this));
				}
			}
			for (int i = 0; i < holes.Count; i++)
			{
				for (int j = 0; j < holes[i].profile.Count; j++)
				{
					Point2D point2D = holes[i].profile[j];
					holeRings[i][holeRingCounts[i]++] = base.Vertices.Count;
					topCap[topCount++] = base.Vertices.Count;
					base.Vertices.Add(new sdVertex(point2D.X, point2D.Y, h, this));
				}
			}
			// Both caps use the same outline and holes with different index maps, so their
			// triangles have the same shape at the two heights.
			this.TriangulateCap(false, holes, pList, bottomCap);
			this.TriangulateCap(false, holes, pList, topCap);
			for (int i = 0; i < holes.Count; i++)
			{
				// ringStart is reset because each hole has its own ring array starting at 0.
				ringStart = 0;
				this.AddSideFaces(holes[i].profile.Count, ref ringStart, false, holeRings[i]);
			}
		}

		/// <summary>
		/// Adds one quad per edge between ring d[b..] and the ring a entries after it. The last
		/// quad wraps back to ringStart. c reverses the winding, and b advances by a.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSideFaces(int a, ref int b, bool c, int[] d)
		{
			// ringStart is kept for the closing quad, which joins the last edge back to the first
			// pair.
			int ringStart = b;
			if (!c)
			{
				for (int i = 0; i < a - 1; i++)
				{
					// For a = 4 and b starting at 0 the quads are (d1,d5,d4,d0), (d2,d6,d5,d1),
					// (d3,d7,d6,d2), then the closing (d0,d4,d7,d3).
					Face3d face = new Face3d(d[1 + b], d[1 + a + b], d[a + b], d[b]);
					this.AddFace(face);
					b++;
				}
				Face3d face2 = new Face3d(d[ringStart], d[ringStart + a], d[a + b], d[b]);
				this.AddFace(face2);
				b++;
				return;
			}
			for (int i = 0; i < a - 1; i++)
			{
				// Lists the same corners in the opposite order, so the first quad is
				// (d0,d4,d5,d1).
				Face3d face3 = new Face3d(d[b], d[a + b], d[1 + a + b], d[1 + b]);
				this.AddFace(face3);
				b++;
			}
			Face3d face4 = new Face3d(d[b], d[a + b], d[ringStart + a], d[ringStart]);
			this.AddFace(face4);
			b++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D mak, ref Point3D min)
		{
			// A frozen surface adds nothing to the bounds.
			if (this.Frozen)
			{
				return;
			}
			base.ExpandBounds(ref mak, ref min);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
		{
			// Control vertices, not polyface samples, are projected to window coordinates. On each
			// axis, a value that raises the maximum is not also compared with the minimum.
			for (int i = 0; i < base.Vertices.Count; i++)
			{
				Point3D windowPointEx = render.GetWindowPointEx(base.Vertices[i].point);
				if (mak.X < windowPointEx.X)
				{
					mak.X = windowPointEx.X;
				}
				else if (min.X > windowPointEx.X)
				{
					min.X = windowPointEx.X;
				}
				if (mak.Y < windowPointEx.Y)
				{
					mak.Y = windowPointEx.Y;
				}
				else if (min.Y > windowPointEx.Y)
				{
					min.Y = windowPointEx.Y;
				}
				if (mak.Z < windowPointEx.Z)
				{
					mak.Z = windowPointEx.Z;
				}
				else if (min.Z > windowPointEx.Z)
				{
					min.Z = windowPointEx.Z;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void FindExtremeVertices(BoundsProbe mostLeft, BoundsProbe mostRight, BoundsProbe mostTop, BoundsProbe mostBottom, sdFrustum frus)
		{
			double horizontal = 0.0;
			double vertical = 0.0;
			// The probes come in with starting distances and keep the control vertex with the
			// extreme frustum values: top takes the smallest vertical value, bottom the largest.
			for (int i = 0; i < base.Vertices.Count; i++)
			{
				Point3D point = base.Vertices[i].point;
				frus.GetFrustumZoomValue(ref point, ref horizontal, ref vertical);
				if (horizontal < mostLeft.Distance)
				{
					mostLeft.Position = base.Vertices[i].point;
					mostLeft.Distance = horizontal;
				}
				if (horizontal > mostRight.Distance)
				{
					mostRight.Position = base.Vertices[i].point;
					mostRight.Distance = horizontal;
				}
				if (vertical < mostTop.Distance)
				{
					mostTop.Position = base.Vertices[i].point;
					mostTop.Distance = vertical;
				}
				if (vertical > mostBottom.Distance)
				{
					mostBottom.Position = base.Vertices[i].point;
					mostBottom.Distance = vertical;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawGrip(IRenderer render, float size)
		{
			// Grips are drawn at every control vertex unless the surface is frozen.
			if (!this.Frozen)
			{
				for (int i = 0; i < base.Vertices.Count; i++)
				{
					render.DrawVertex(base.Vertices[i].point, size);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExportTo(DrawLists p)
		{
			this.Polyface.ExportTo(p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsSphereInFrustum(sdFrustumClass frus)
		{
			return this.Polyface.IsSphereInFrustum(frus);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawPickId(ref int counter, IRenderer render)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWithAssign(IRenderer render, int AssignAll)
		{
			this.Polyface.DrawWithAssign(render, AssignAll);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AddMeshVertex(sdVertex vert)
		{
			// Appends to the control vertices without any regeneration.
			base.Vertices.Add(vert);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ShowVertex()
		{
			if (this.ShowVertNum)
			{
				for (int i = 0; i < base.VertexList.Count; i++)
				{
					string s = i.ToString();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawBody(IRenderer render)
		{
			if (this.Frozen)
			{
				return;
			}
			this.Polyface.DrawBody(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Draw(IRenderer render)
		{
			if (this.Frozen)
			{
				return;
			}
			// While a vertex is dragged, only RootVertex is drawn, and nothing is drawn if none
			// was recorded; other modes draw the polyface wireframe.
			if (this.document.DragMode == DrawStateHolder.DragModeType.VertexDrag)
			{
				if (this.RootVertex != null)
				{
					this.RootVertex.Draw(render);
					return;
				}
			}
			else
			{
				this.Polyface.DrawWireframe();
				this.ShowVertex();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawHighlight(IRenderer render)
		{
			if (this.Frozen)
			{
				return;
			}
			// Highlighting draws the explicit FaceList faces rather than the polyface.
			for (int i = 0; i < this.FaceList.Count; i++)
			{
				Face3d face3d = this.FaceList[i];
				face3d.Render(render);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void RenderShaded(IRenderer render)
		{
			if (this.Frozen)
			{
				return;
			}
			this.Polyface.RenderShaded(render);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawWireframe()
		{
			this.Polyface.DrawWireframe();
			this.ShowVertex();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawPolyfaceStatic(IRenderer a)
		{
			this.Polyface.DrawGouraudFaces(a, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DrawShadedObj(IRenderer render)
		{
			this.Polyface.DrawShadedFaces(render, false);
			this.ShowVertex();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void UpdateBounds()
		{
			this.Polyface.UpdateBounds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool IsVisibleIn(IRenderer render)
		{
			// Reports visible for every renderer without testing.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildFaceBuffers()
		{
			// The count is reset first, so an empty face list leaves bufferVertexCount at 0 and
			// returns before any buffer is replaced.
			this.bufferVertexCount = 0;
			int count = this.FaceList.Count;
			if (count == 0)
			{
				return;
			}
			this.buffersBuilt = true;
			// Sized for at most four corners per face at three doubles each; 10 quads need 120
			// doubles.
			this.vertexBuffer = new double[count * 4 * 3];
			int vertexPos = 0;
			for (int i = 0; i < count; i++)
			{
				Face3d face3d = this.FaceList[i];
				int[] array = new int[face3d.Index.Length];
				for (int j = 0; j < face3d.Index.Length; j++)
				{
					// Math.Abs strips the sign that grid faces put on indices, so the sign never
					// selects a different vertex.
					array[j] = Math.Abs(face3d.Index[j]);
					sdVertex sdVertex = base.Vertices[array[j]];
					this.vertexBuffer[vertexPos++] = sdVertex.X;
					this.vertexBuffer[vertexPos++] = sdVertex.Y;
					this.vertexBuffer[vertexPos++] = sdVertex.Z;
					this.bufferVertexCount++;
				}
			}
			this.normalBuffer = new double[count * 4 * 3];
			int writePos = 0;
			for (int i = 0; i < count; i++)
			{
				Face3d face = this.FaceList[i];
				// One face normal is repeated for every corner, giving flat shading per face.
				Point3D point3D = face.ComputeNormal();
				for (int j = 0; j < face.Index.Length; j++)
				{
					this.normalBuffer[writePos++] = point3D.X;
					this.normalBuffer[writePos++] = point3D.Y;
					this.normalBuffer[writePos++] = point3D.Z;
				}
			}
			// The primitive mode and the texture buffer size come from the first face alone, so
			// all faces are taken to have its index count.
			Face3d firstFace = this.FaceList[0];
			if (firstFace.Index.Length == 3)
			{
				this.primitiveMode = 0;
			}
			else if (firstFace.Index.Length == 4)
			{
				this.primitiveMode = 1;
			}
			writePos = 0;
			this.textureBuffer = new double[count * firstFace.Index.Length * 2];
			for (int i = 0; i < count; i++)
			{
				Face3d face = this.FaceList[i];
				// Coordinates are written back to back, so each face must supply one per corner
				// for the offsets to line up with the vertex buffer.
				for (int j = 0; j < face.textureCoords.Count; j++)
				{
					this.textureBuffer[writePos++] = face.textureCoords[j].X;
					this.textureBuffer[writePos++] = face.textureCoords[j].Y;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearPreview(IRenderer a)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int AddGridFaces(int a, int b, int c, int d, bool e, bool f)
		{
			// Walks vertex indices from c up to Count - d over a row-major grid of a vertices per
			// row and adds two triangles per cell, each a quad with its last index repeated. b is
			// subtracted from next-row indices so that a pass starting at the last row can wrap to
			// row 0.
			int i = c;
			while (i < this.Vertices.Count - d)
			{
				int index;
				int nextRowIndex;
				int nextRowNextIndex;
				int nextIndex;
				// The last vertex of a row has no right neighbour; only when f is set is it joined
				// to the row's first vertex, i - a + 1.
				if ((i + 1) % a == 0)
				{
					if (f)
					{
						// BuildFaceBuffers drops the sign with Math.Abs, while ToDxfIndex keeps
						// it; in a DXF polyface face, a negative index marks the edge from that
						// vertex as invisible.
						index = -i;
						if (i >= this.Vertices.Count - 2 * d)
						{
							nextRowIndex = i + a - b;
						}
						else
						{
							nextRowIndex = -(i + a - b);
						}
						nextRowNextIndex = -(i + 1 - b);
						nextIndex = i - a + 1;
						this.AddFace(new Face3d(index, nextRowIndex, nextRowNextIndex, nextRowNextIndex));
						this.AddFace(new Face3d(index, nextRowNextIndex, nextIndex, nextIndex));
					}
				}
				else
				{
					// For a = 4, b = 0 and i = 0 the faces are (0,-4,-5,-5) and (0,-5,1,1); at i =
					// 2 the next-row-next index is 7, positive, because 3 ends its row.
					index = i;
					if (e && i >= this.Vertices.Count - 2 * d)
					{
						nextRowIndex = i + a - b;
					}
					else
					{
						nextRowIndex = -(i + a - b);
					}
					// True when i + 1 is the last vertex of its row.
					if ((i + 2) % a == 0)
					{
						nextRowNextIndex = i + a + 1 - b;
					}
					else
					{
						nextRowNextIndex = -(i + a + 1 - b);
					}
					nextIndex = i + 1;
					this.AddFace(new Face3d(index, nextRowIndex, nextRowNextIndex, nextRowNextIndex));
					this.AddFace(new Face3d(index, nextRowNextIndex, nextIndex, nextIndex));
				}
				i++;
			}
			// Returns where the walk stopped, which TryAddGridFaces uses as the start of the
			// wrapping pass.
			return i;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void TryAddGridFaces(int a, bool b, bool c)
		{
			try
			{
				// The first pass covers every row but the last. With b set, the second starts at
				// the last row and passes Vertices.Count as b, so i + a - Count lands on row 0:
				// with 12 vertices and a = 4 it joins 8..11 to 0..3. An exception in either pass
				// is dropped, and faces added before it remain.
				int stopIndex = this.AddGridFaces(a, 0, 0, a, true, c);
				if (b)
				{
					this.AddGridFaces(a, this.Vertices.Count, stopIndex, 0, false, c);
				}
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
		{
			// Tag, then format version 3, then base data, then control counts and orders as 16-bit
			// values (values above short range are truncated), then the closed flag, then the
			// column and row counts.
			writer.Write(Resources.StringTable.GetString2(22014));
			int value = 3;
			writer.Write(value);
			base.Serialize(writer);
			writer.Write((short)this.ControlCountU);
			writer.Write((short)this.ControlCountV);
			writer.Write((short)this.OrderU);
			writer.Write((short)this.OrderV);
			writer.Write(this.ClosedFlag);
			writer.Write(this.ColumnCount);
			writer.Write(this.RowCount);
		}

		/// <summary>
		/// Versions 1 to 3 are read, and any other version throws. Version 1 files have no closed
		/// flag, so the field keeps its current value; versions 1 and 2 have no column and row
		/// counts, so those keep theirs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(BinaryReader reader)
		{
			// The version is read first, so the type tag written by Serialize has to be consumed
			// before this method runs.
			int version = reader.ReadInt32();
			switch (version)
			{
			case 1:
				this.ReadVersion1(reader);
				break;
			case 2:
				this.ReadVersion2(reader);
				break;
			case 3:
				this.ReadVersion3(reader);
				break;
			default:
				throw new Exception(Resources.StringTable.GetString2(16));
			}
			// Whatever version was read, samples and polyface faces are rebuilt from the loaded
			// control points.
			this.RegenSurfaceFaceVertex();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadVersion3(BinaryReader a)
		{
			// Each newer reader runs the older one first, matching the write order in Serialize.
			this.ReadVersion2(a);
			this.ColumnCount = a.ReadInt32();
			this.RowCount = a.ReadInt32();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadVersion2(BinaryReader a)
		{
			this.ReadVersion1(a);
			this.ClosedFlag = a.ReadBoolean();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadVersion1(BinaryReader a)
		{
			base.Deserialize(a);
			// The loaded points are copied because VertexList is cleared next, and each point is
			// then added back through Vertices as an sdVertex owned by this surface.
			Point3DList point3DList = new Point3DList(base.VertexList);
			base.VertexList.Clear();
			int count = point3DList.Count;
			for (int i = 0; i < count; i++)
			{
				base.Vertices.Add(new sdVertex(point3DList[i], this));
			}
			// Read as 16-bit values and widened to int, matching Serialize.
			this.ControlCountU = a.ReadInt16();
			this.ControlCountV = a.ReadInt16();
			this.OrderU = a.ReadInt16();
			this.OrderV = a.ReadInt16();
			this.Polyface.document = this.document;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
		{
			// Record markers and group codes come from the string table. The body lists vertex and
			// face counts, then one record per control vertex, one per face, and a closing record.
			sw.WriteLine(Resources.StringTable.GetString2(12364));
			base.WriteDxfBody(sw, dw);
			sw.WriteLine(Resources.StringTable.GetString2(12710));
			sw.WriteLine(Resources.StringTable.GetString2(4816));
			sw.WriteLine(Resources.StringTable.GetString2(10414));
			sw.WriteLine(Resources.StringTable.GetString2(15728));
			sw.WriteLine(Resources.StringTable.GetString2(11284));
			sw.WriteLine(base.VertexList.Count);
			sw.WriteLine(Resources.StringTable.GetString2(11336));
			sw.WriteLine(this.FaceList.Count);
			sw.WriteLine(Resources.StringTable.GetString2(3172));
			for (int i = 0; i < base.VertexList.Count; i++)
			{
				sw.WriteLine(Resources.StringTable.GetString2(12974));
				sw.WriteLine(Resources.StringTable.GetString2(11014));
				sw.WriteLine(this.LayerName);
				sw.WriteLine(Resources.StringTable.GetString2(11896));
				// Invariant culture keeps the decimal separator a period whatever the machine's
				// locale.
				sw.WriteLine(base.VertexList[i].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
				sw.WriteLine(Resources.StringTable.GetString2(11904));
				sw.WriteLine(base.VertexList[i].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
				sw.WriteLine(Resources.StringTable.GetString2(12252));
				sw.WriteLine(base.VertexList[i].Z.ToString(System.Globalization.CultureInfo.InvariantCulture));
				sw.WriteLine(Resources.StringTable.GetString2(10414));
				sw.WriteLine(Resources.StringTable.GetString2(22036));
				sw.WriteLine(Resources.StringTable.GetString2(3172));
			}
			for (int i = 0; i < this.FaceList.Count; i++)
			{
				Face3d face3d = this.FaceList[i];
				sw.WriteLine(Resources.StringTable.GetString2(12974));
				sw.WriteLine(Resources.StringTable.GetString2(11014));
				sw.WriteLine(this.LayerName);
				// A face record has a zero position and flag 128, the form DXF uses for polyface
				// face records.
				dw.WriteIntValue(10, 0);
				dw.WriteIntValue(20, 0);
				dw.WriteIntValue(30, 0);
				dw.WriteIntValue(70, 128);
				sw.WriteLine(Resources.StringTable.GetString2(11284));
				// Only the first three indices are written; faces from AddGridFaces and
				// TriangulateCap repeat their third index as the fourth, so for them this is the
				// whole triangle.
				sw.WriteLine(this.ToDxfIndex(face3d.Index[0]));
				sw.WriteLine(Resources.StringTable.GetString2(11336));
				sw.WriteLine(this.ToDxfIndex(face3d.Index[1]));
				sw.WriteLine(Resources.StringTable.GetString2(11344));
				sw.WriteLine(this.ToDxfIndex(face3d.Index[2]));
				sw.WriteLine(Resources.StringTable.GetString2(3172));
			}
			sw.WriteLine(Resources.StringTable.GetString2(12718));
			sw.WriteLine(Resources.StringTable.GetString2(11014));
			sw.WriteLine(this.LayerName);
			sw.WriteLine(Resources.StringTable.GetString2(3172));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int ToDxfIndex(int a)
		{
			// DXF polyface indices start at 1, so the magnitude grows by one and the sign is kept:
			// 0 becomes 1, 5 becomes 6 and -5 becomes -6.
			if (a < 0)
			{
				return a - 1;
			}
			return a + 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegenSurface()
		{
			// Start time for the timing message written to the console at the end.
			DateTime now = DateTime.Now;
			int millisecond = now.Millisecond;
			int controlCountU = this.ControlCountU;
			int controlCountV = this.ControlCountV;
			int k = this.Columns;
			int l = this.Rows;
			int p = this.DegreeU;
			int q = this.DegreeV;
			int extraRow = 0;
			float[] array;
			if (this.Closed)
			{
				// EvaluateSurface reads this array 1-based, so slot 0 is unused; four floats per
				// point, with room for one more row of ControlCountV points when closed.
				array = new float[(base.VertexList.Count + controlCountV) * 4 + 2];
			}
			else
			{
				array = new float[base.VertexList.Count * 4 + 2];
			}
			int writeIndex = 1;
			for (int i = 0; i < base.VertexList.Count; i++)
			{
				array[writeIndex++] = (float)base.VertexList[i].x;
				array[writeIndex++] = (float)base.VertexList[i].y;
				array[writeIndex++] = (float)base.VertexList[i].z;
				// Every weight is 1, so the rational evaluation divides by the plain sum of basis
				// products.
				array[writeIndex++] = 1f;
			}
			if (this.Closed)
			{
				// The first ControlCountV points form the first row; appending them again closes
				// the surface along u, and extraRow = 1 tells EvaluateSurface to count that row.
				for (int i = 0; i < controlCountV; i++)
				{
					array[writeIndex++] = (float)base.VertexList[i].x;
					array[writeIndex++] = (float)base.VertexList[i].y;
					array[writeIndex++] = (float)base.VertexList[i].z;
					array[writeIndex++] = 1f;
				}
				extraRow = 1;
			}
			// Columns and Rows go in as the orders, DegreeU and DegreeV as the sample counts;
			// samples overwrite Polyface.VertexList in place.
			this.EvaluateSurface(array, k, l, controlCountU, controlCountV, p, q, this.Polyface.VertexList, extraRow);
			this.Polyface.DrawWithAssign(this.document.ActiveRenderer, 1);
			int endMillisecond = DateTime.Now.Millisecond;
			double elapsedSeconds = (endMillisecond - millisecond) / 1000.0;
			Console.WriteLine(Resources.StringTable.GetString2(22046) + elapsedSeconds);
			this.Polyface.buffersDirty = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegenSurfaceFaceVertex()
		{
			// The polyface needs the document before DrawWithAssign below reads its active
			// renderer.
			this.Polyface.document = this.document;
			int controlCountU = this.ControlCountU;
			int controlCountV = this.ControlCountV;
			int k = this.Columns;
			int l = this.Rows;
			int p = this.DegreeU;
			int q = this.DegreeV;
			float[] array;
			if (this.Closed)
			{
				array = new float[(base.VertexList.Count + controlCountV) * 4 + 2];
			}
			else
			{
				array = new float[base.VertexList.Count * 4 + 2];
			}
			int extraRow = 0;
			int writeIndex = 1;
			for (int i = 0; i < base.VertexList.Count; i++)
			{
				array[writeIndex++] = (float)base.VertexList[i].x;
				array[writeIndex++] = (float)base.VertexList[i].y;
				array[writeIndex++] = (float)base.VertexList[i].z;
				array[writeIndex++] = 1f;
			}
			if (this.Closed)
			{
				for (int i = 0; i < controlCountV; i++)
				{
					array[writeIndex++] = (float)base.VertexList[i].x;
					array[writeIndex++] = (float)base.VertexList[i].y;
					array[writeIndex++] = (float)base.VertexList[i].z;
					array[writeIndex++] = 1f;
				}
				extraRow = 1;
			}
			// The polyface is reset and given DegreeU times DegreeV placeholder vertices, one per
			// sample; 10 by 8 gives 80.
			this.Polyface.Vertices.Clear();
			this.Polyface.VertexList.Clear();
			for (int i = 0; i < p * q; i++)
			{
				this.Polyface.Vertices.Add(new sdVertex(new Point3D(0), this.Polyface));
			}
			this.EvaluateSurface(array, k, l, controlCountU, controlCountV, p, q, this.Polyface.VertexList, extraRow);
			this.Polyface.FaceList.Clear();
			// DegreeV, the number of samples in each row, and the Closed flag are passed to the
			// polyface's grid face builder.
			this.Polyface.BuildGridFacesSafe(q, this.Closed, false);
			this.Polyface.DrawWithAssign(this.document.ActiveRenderer, 1);
			this.Polyface.buffersDirty = true;
		}

		/// <summary>
		/// Evaluates a rational B-spline net into N by W sample points written row by row into vge.
		/// P and Q are the orders, m and M the control counts. Vertices is 1-based with four floats
		/// per control point (x, y, z, weight). When nmin is 1, the u direction runs over one extra
		/// row of control points.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EvaluateSurface(float[] Vertices, int P, int Q, int m, int M, int N, int W, Point3DList vge, int nmin)
		{
			// With nmin = 1 the u direction has m + 1 control rows, so its knot vector has m + 1 +
			// P entries.
			int knotCountU = m + nmin + P;
			int knotCountV = M + Q;
			int[] knotsU = new int[knotCountU + 1];
			int[] knotsV = new int[knotCountV + 1];
			float[] basisU = new float[m + nmin + 1];
			float[] basisV = new float[M + 1];
			for (int i = 1; i <= knotCountU; i++)
			{
				knotsU[i] = 0;
			}
			for (int i = 1; i <= knotCountV; i++)
			{
				knotsV[i] = 0;
			}
			for (int i = 1; i <= m; i++)
			{
				basisU[i] = 0f;
			}
			for (int i = 1; i <= M; i++)
			{
				basisV[i] = 0f;
			}
			// Both knot vectors are built before sampling; the u one covers the extra row when
			// closed.
			this.BuildKnotVector(m + nmin, P, knotsU);
			this.BuildKnotVector(M, Q, knotsV);
			// Samples are spaced evenly over the full knot range; with a last knot of 2 and N = 5,
			// u takes 0, 0.5, 1, 1.5 and 2.
			float stepU = knotsU[knotCountU] / (float)(N - 1);
			float stepV = knotsV[knotCountV] / (float)(W - 1);
			float u = 0f;
			int sampleIndex = 0;
			Point3D point3D = new Point3D(0.0, 0.0, 0.0);
			for (int i = 1; i <= N; i++)
			{
				// Float steps can fall just short of or past the last knot; snapping to it puts
				// the final sample exactly on the end, where BasisFunctions gives the end control
				// point full weight.
				if (knotsU[knotCountU] - u < 5E-06)
				{
					u = knotsU[knotCountU];
				}
				this.BasisFunctions(P, u, m + nmin, knotsU, basisU);
				float v = 0f;
				for (int j = 1; j <= W; j++)
				{
					if (knotsV[knotCountV] - v < 5E-06)
					{
						v = knotsV[knotCountV];
					}
					this.BasisFunctions(Q, v, M, knotsV, basisV);
					// The denominator of the rational formula, computed once per sample.
					float weightSum = this.WeightSum(Vertices, basisU, basisV, m + nmin, M);
					for (int k = 1; k <= m + nmin; k++)
					{
						// Zero basis values are skipped, so only the few nonzero functions at u
						// and v contribute.
						if (basisU[k] != 0f)
						{
							int rowOffset = 4 * M * (k - 1);
							for (int l = 1; l <= M; l++)
							{
								if (basisV[l] != 0f)
								{
									// The +1 reaches x in the 1-based layout; y and z follow, and
									// the weight sits at +4, where WeightSum reads it.
									int vertexOffset = rowOffset + 4 * (l - 1) + 1;
									float factor = basisU[k] * basisV[l] / weightSum;
									point3D.x = point3D.x + (double)(Vertices[vertexOffset] * factor);
									point3D.y = point3D.y + (double)(Vertices[vertexOffset + 1] * factor);
									point3D.z = point3D.z + (double)(Vertices[vertexOffset + 2] * factor);
								}
							}
						}
					}
					// vge is written by index into its backing array, so it must already hold N
					// times W slots; sample (i, j) goes to (i - 1) * W + j - 1.
					vge._array[sampleIndex] = point3D;
					point3D.x = 0.0;
					point3D.y = 0.0;
					point3D.z = 0.0;
					sampleIndex++;
					v += stepV;
				}
				u += stepU;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildKnotVector(int r, int m, int[] Knot)
		{
			// Knot is 1-based with r + m entries: the first m are 0, then values climb by one to r
			// - m + 1 and the rest repeat it. For r = 4, m = 3, only i = 4 and 5 step up, giving
			// 0,0,0,1,2,2,2.
			int knotCount = r + m;
			int riseEnd = r + 2;
			Knot[1] = 0;
			for (int i = 2; i <= knotCount; i++)
			{
				if (i > m && i < riseEnd)
				{
					Knot[i] = Knot[i - 1] + 1;
				}
				else
				{
					Knot[i] = Knot[i - 1];
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private float WeightSum(float[] p, float[] R, float[] S, int r, int M)
		{
			float sum = 0f;
			for (int i = 1; i <= r; i++)
			{
				if (R[i] != 0.0)
				{
					int rowOffset = 4 * M * (i - 1);
					for (int j = 1; j <= M; j++)
					{
						if (S[j] != 0.0)
						{
							// The weight of control point (i, j) in the 1-based four-float layout.
							int weightIndex = rowOffset + 4 * (j - 1) + 4;
							sum += p[weightIndex] * R[i] * S[j];
						}
					}
				}
			}
			return sum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BasisFunctions(int p, float u, int m, int[] Knot, float[] R)
		{
			int knotCount = m + p;
			float[] basis = new float[knotCount + 1];
			// Order-1 functions are 1 on the half-open span [Knot[i], Knot[i+1]) that holds u and
			// 0 elsewhere, so a repeated knot gives an empty span.
			for (int i = 1; i <= knotCount - 1; i++)
			{
				if (u >= Knot[i] && u < Knot[i + 1])
				{
					basis[i] = 1f;
				}
				else
				{
					basis[i] = 0f;
				}
			}
			// Cox-de Boor recursion raising the order to p in place; rewriting basis[i] is sound
			// because each step reads only basis[i] and basis[i + 1], and the latter is not yet
			// updated.
			for (int j = 2; j <= p; j++)
			{
				for (int i = 1; i <= knotCount - j; i++)
				{
					float leftTerm;
					// A nonzero lower-order value means its span is nonempty, so the denominator
					// is nonzero; testing the value skips the 0/0 cases at repeated knots.
					if (basis[i] != 0f)
					{
						leftTerm = (u - Knot[i]) * basis[i] / (Knot[i + j - 1] - Knot[i]);
					}
					else
					{
						leftTerm = 0f;
					}
					float rightTerm;
					if (basis[i + 1] != 0f)
					{
						rightTerm = (Knot[i + j] - u) * basis[i + 1] / (Knot[i + j] - Knot[i + 1]);
					}
					else
					{
						rightTerm = 0f;
					}
					basis[i] = leftTerm + rightTerm;
				}
			}
			// At the last knot no half-open span holds u, so every function would be 0; setting
			// basis[m] gives the last control point full weight. With knots 0,0,0,1,2,2,2 and u =
			// 2, the sample equals the fourth point.
			if (u == Knot[knotCount])
			{
				basis[m] = 1f;
			}
			// Only the m control-point functions are copied out; higher entries are working space.
			for (int i = 1; i <= m; i++)
			{
				R[i] = basis[i];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			// Copies exactly Count control points; when the backing array is null, Allpts is left
			// as it was.
			if (base.VertexList._array != null)
			{
				Allpts = new Point3D[base.VertexList.Count];
				Array.Copy(base.VertexList._array, 0, Allpts, 0, base.VertexList.Count);
			}
		}

		/// <summary>
		/// Native entry point; TriangulateCap passes an empty first string and gets results back
		/// through its own arrays and the two ref counts.
		/// </summary>
		[DllImport("Math.dll", EntryPoint = "triangulation", SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern void Triangulation(string P, double[] A, int Apts, int[] Dpairs, int Dpts, double[] Hpts, int Hpts2, double[] Outpts, ref int Outpts2, int[] Outpairs, ref int Outpairs2);

		static sdSurface()
		{
			// Runs once before the type is first used; LicenseManager.Validate throws a
			// LicenseException when no valid license is granted.
			LicenseManager.Validate(typeof(sdSurface));
		}
	}
}
