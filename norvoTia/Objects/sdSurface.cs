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
		internal sdPolyface Polyface;

		internal float[] ColorComponents;

		private int selectedIndex;

		private double spacing;

		private bool locked;

		private bool showVertNum;

		internal int ControlCountU;

		internal int ControlCountV;

		internal int OrderU;

		internal int OrderV;

		internal int ColumnCount;

		internal int RowCount;

		internal bool ClosedFlag;

		private double edgeAngle;

		private List<Face3d> faceList;

		private double[] textureBuffer;

		private double[] vertexBuffer;

		private double[] normalBuffer;

		private int bufferVertexCount;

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
				// Changing the closed state re-evaluates the sample points but leaves the face
				// list as it is.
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
				if (value < 0)
				{
					return;
				}
				this.ColumnCount = value;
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
				// Orders of 1 or less are ignored, because an order of 1 would make the sample
				// step divide by zero.
				if (value <= 1)
				{
					return;
				}
				this.OrderU = value;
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

		/// <summary>
		/// Columns and Rows are set through the fields, not the properties, so no regeneration runs
		/// before control points exist.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sdSurface()
		{
			this.Polyface = new sdPolyface();
			this.ColorComponents = new float[]
			{
				0f,
				0f,
				0f,
				1f
			};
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
			this.RegenSurface();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddFace(Face3d face)
		{
			this.FaceList.Add(face);
			face.SetParentSurface(this);
			face.RegisterWithVertices();
			face.UpdateBounds();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void OffsetVertex(int vertexNum, Point3D vec)
		{
			sdVertex sdVertex = base.Vertices[vertexNum];
			this.RootVertex = sdVertex;
			base.OffsetVertex(vertexNum, vec);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void MoveVertexWindow(int vertexNum, Point2D pt0, Point2D pt1)
		{
			sdVertex sdVertex = base.Vertices[vertexNum];
			this.RootVertex = sdVertex;
			base.MoveVertexWindow(vertexNum, pt0, pt1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override sdBase Clone()
		{
			sdSurface sdSurface = new sdSurface();
			this.CloneInto(sdSurface);
			int count = base.VertexList.Count;
			for (int i = 0; i < count; i++)
			{
				sdSurface.Vertices.Add(new sdVertex(base.VertexList[i], sdSurface));
			}
			// The order of steps matters: the counts and orders must be copied before
			// RegenSurfaceFaceVertex rebuilds the mesh.
			sdSurface.document = this.document;
			sdSurface.ControlCountU = this.ControlCountU;
			sdSurface.ControlCountV = this.ControlCountV;
			sdSurface.OrderU = this.OrderU;
			sdSurface.OrderV = this.OrderV;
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
				base.Vertices[i].UpdateOffset(this.EdgeAngle);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReComputeFaceAndVertexNormal()
		{
			this.ComputeFaceNormal();
			this.ComputeVerticeNormal();
		}

		/// <summary>
		/// Triangulates an outer loop c with hole loops b through the native routine. Point indices
		/// are local: outer points first, then each hole in order, and d maps each local index to a
		/// vertex index. The output arrays have a fixed size of 10000.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TriangulateCap(bool a, Polygons b, List<Point2D> c, int[] d)
		{
			int num = 10000;
			double[] array = new double[num];
			int[] array2 = new int[num];
			int num2 = 0;
			int num3 = 0;
			double[] array3 = null;
			int num4 = 0;
			int[] array4 = null;
			int num5 = 0;
			double[] array5 = null;
			int num6 = 0;
			int num7 = 0;
			int num8 = 0;
			num4 = c.Count;
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					num4 += b[i].profile.Count;
				}
			}
			array3 = new double[num4 * 2];
			for (int i = 0; i < c.Count; i++)
			{
				array3[num8++] = c[i].X;
				array3[num8++] = c[i].Y;
				num7++;
			}
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					for (int j = 0; j < b[i].profile.Count; j++)
					{
						Point2D point2D = b[i].profile[j];
						array3[num8++] = point2D.X;
						array3[num8++] = point2D.Y;
						num7++;
					}
				}
			}
			num5 = num4;
			array4 = new int[num5 * 2];
			num8 = 0;
			num7 = 0;
			// Boundary segments are index pairs. Each loop is closed by a last pair back to its
			// first point, so the outer loop uses c.Count pairs.
			for (int i = 0; i < c.Count - 1; i++)
			{
				array4[num8++] = i;
				array4[num8++] = i + 1;
				num7++;
			}
			array4[num8++] = c.Count - 1;
			array4[num8++] = 0;
			num7++;
			if (b != null)
			{
				for (int i = 0; i < b.Count; i++)
				{
					int num9 = num7;
					for (int j = 0; j < b[i].profile.Count - 1; j++)
					{
						array4[num8++] = num7;
						array4[num8++] = num7 + 1;
						num7++;
					}
					array4[num8++] = num7;
					array4[num8++] = num9;
					num7++;
				}
			}
			if (b != null)
			{
				num8 = 0;
				num6 = b.Count;
				// One centroid per hole is passed so the native routine can tell which regions to
				// leave empty.
				array5 = new double[b.Count * 2];
				for (int i = 0; i < b.Count; i++)
				{
					array5[num8++] = b[i].Centroid.X;
					array5[num8++] = b[i].Centroid.Y;
				}
			}
			else
			{
				num6 = 0;
			}
			sdSurface.Triangulation("", array3, num4, array4, num5, array5, num6, array, ref num2, array2, ref num3);
			for (int i = 0; i < num3; i++)
			{
				int index = d[array2[i * 3]];
				int index2 = d[array2[i * 3 + 1]];
				int index3 = d[array2[i * 3 + 2]];
				// Each triangle is stored as a quad with its last index repeated, keeping all
				// faces four-sided.
				Face3d face3d = new Face3d(index, index2, index3, index3);
				face3d.isDrawable = false;
				this.AddFace(face3d);
			}
		}

		/// <summary>
		/// Builds a prism of depth h along -Z from outline pList with holes. The vertices come in
		/// this order: outline bottom, outline top, hole bottoms, hole tops. The index arrays are
		/// fixed at 200 entries, which caps the outline plus hole point count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ExtrudeFace(List<Point2D> pList, Polygons holes, double h, double textureSize)
		{
			h = -h;
			int count = pList.Count;
			int[] array = new int[200];
			int num = 0;
			int[] array2 = new int[200];
			int num2 = 0;
			int[] array3 = new int[200];
			int num3 = 0;
			int[][] array4 = new int[holes.Count][];
			int[] array5 = new int[holes.Count];
			for (int i = 0; i < holes.Count; i++)
			{
				array4[i] = new int[holes[i].profile.Count * 2];
			}
			for (int i = 0; i < count; i++)
			{
				array[num++] = base.Vertices.Count;
				array3[num3++] = base.Vertices.Count;
				base.Vertices.Add(new sdVertex(pList[i].X, pList[i].Y, 0.0, this));
			}
			for (int i = 0; i < count; i++)
			{
				array2[num2++] = base.Vertices.Count;
				array3[num3++] = base.Vertices.Count;
				base.Vertices.Add(new sdVertex(pList[i].X, pList[i].Y, h, this));
			}
			int num4 = 0;
			// array3 lists the bottom ring then the top ring, which is the layout AddSideFaces
			// expects for a ring of size count.
			this.AddSideFaces(count, ref num4, false, array3);
			for (int i = 0; i < holes.Count; i++)
			{
				for (int j = 0; j < holes[i].profile.Count; j++)
				{
					Point2D point2D = holes[i].profile[j];
					array4[i][array5[i]++] = base.Vertices.Count;
					array[num++] = base.Vertices.Count;
					base.Vertices.Add(new sdVertex(point2D.X, point2D.Y, 0.0, this));
				}
			}
			for (int i = 0; i < holes.Count; i++)
			{
				for (int j = 0; j < holes[i].profile.Count; j++)
				{
					Point2D point2D = holes[i].profile[j];
					array4[i][array5[i]++] = base.Vertices.Count;
					array2[num2++] = base.Vertices.Count;
					base.Vertices.Add(new sdVertex(point2D.X, point2D.Y, h, this));
				}
			}
			this.TriangulateCap(false, holes, pList, array);
			this.TriangulateCap(false, holes, pList, array2);
			for (int i = 0; i < holes.Count; i++)
			{
				num4 = 0;
				this.AddSideFaces(holes[i].profile.Count, ref num4, false, array4[i]);
			}
		}

		/// <summary>
		/// Adds one quad per edge between ring d[b..] and the ring a entries after it. The last
		/// quad wraps back to the ring start num. c reverses the winding, and b advances by a.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddSideFaces(int a, ref int b, bool c, int[] d)
		{
			int num = b;
			if (!c)
			{
				for (int i = 0; i < a - 1; i++)
				{
					Face3d face = new Face3d(d[1 + b], d[1 + a + b], d[a + b], d[b]);
					this.AddFace(face);
					b++;
				}
				Face3d face2 = new Face3d(d[num], d[num + a], d[a + b], d[b]);
				this.AddFace(face2);
				b++;
				return;
			}
			for (int i = 0; i < a - 1; i++)
			{
				Face3d face3 = new Face3d(d[b], d[a + b], d[1 + a + b], d[1 + b]);
				this.AddFace(face3);
				b++;
			}
			Face3d face4 = new Face3d(d[b], d[a + b], d[num + a], d[num]);
			this.AddFace(face4);
			b++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D mak, ref Point3D min)
		{
			if (this.Frozen)
			{
				return;
			}
			base.ExpandBounds(ref mak, ref min);
		}

		/// <summary>
		/// The else-if lets one point update only the max or the min on each axis. The first point
		/// can therefore fail to set the min when the bounds start out equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void ExpandBounds(ref Point3D mak, ref Point3D min, IRenderer render)
		{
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
			double num = 0.0;
			double num2 = 0.0;
			for (int i = 0; i < base.Vertices.Count; i++)
			{
				Point3D point = base.Vertices[i].point;
				frus.GetFrustumZoomValue(ref point, ref num, ref num2);
				if (num < mostLeft.Distance)
				{
					mostLeft.Position = base.Vertices[i].point;
					mostLeft.Distance = num;
				}
				if (num > mostRight.Distance)
				{
					mostRight.Position = base.Vertices[i].point;
					mostRight.Distance = num;
				}
				if (num2 < mostTop.Distance)
				{
					mostTop.Position = base.Vertices[i].point;
					mostTop.Distance = num2;
				}
				if (num2 > mostBottom.Distance)
				{
					mostBottom.Position = base.Vertices[i].point;
					mostBottom.Distance = num2;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void DrawGrip(IRenderer render, float size)
		{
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
			return true;
		}

		/// <summary>
		/// Buffers are sized for four vertices per face. Mixed face sizes still fit, but
		/// primitiveMode follows only the first face.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildFaceBuffers()
		{
			this.bufferVertexCount = 0;
			int count = this.FaceList.Count;
			if (count == 0)
			{
				return;
			}
			this.buffersBuilt = true;
			this.vertexBuffer = new double[count * 4 * 3];
			int num = 0;
			for (int i = 0; i < count; i++)
			{
				Face3d face3d = this.FaceList[i];
				int[] array = new int[face3d.Index.Length];
				for (int j = 0; j < face3d.Index.Length; j++)
				{
					array[j] = Math.Abs(face3d.Index[j]);
					sdVertex sdVertex = base.Vertices[array[j]];
					this.vertexBuffer[num++] = sdVertex.X;
					this.vertexBuffer[num++] = sdVertex.Y;
					this.vertexBuffer[num++] = sdVertex.Z;
					this.bufferVertexCount++;
				}
			}
			this.normalBuffer = new double[count * 4 * 3];
			int num2 = 0;
			for (int i = 0; i < count; i++)
			{
				Face3d face3d2 = this.FaceList[i];
				Point3D point3D = face3d2.ComputeNormal();
				for (int j = 0; j < face3d2.Index.Length; j++)
				{
					this.normalBuffer[num2++] = point3D.X;
					this.normalBuffer[num2++] = point3D.Y;
					this.normalBuffer[num2++] = point3D.Z;
				}
			}
			Face3d face3d3 = this.FaceList[0];
			if (face3d3.Index.Length == 3)
			{
				this.primitiveMode = 0;
			}
			else if (face3d3.Index.Length == 4)
			{
				this.primitiveMode = 1;
			}
			num2 = 0;
			// Texture storage assumes every face has as many coordinates as the first face has
			// indices.
			this.textureBuffer = new double[count * face3d3.Index.Length * 2];
			for (int i = 0; i < count; i++)
			{
				Face3d face3d4 = this.FaceList[i];
				for (int j = 0; j < face3d4.textureCoords.Count; j++)
				{
					this.textureBuffer[num2++] = face3d4.textureCoords[j].X;
					this.textureBuffer[num2++] = face3d4.textureCoords[j].Y;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearPreview(IRenderer a)
		{
		}

		/// <summary>
		/// Adds two triangles for each grid cell, with a as the row length. A negative index marks
		/// an edge as hidden, and this is why BuildFaceBuffers and ToDxfIndex take the absolute
		/// value or keep the sign. The last column of a row only joins back to the row start when f
		/// is set. The method returns where the walk stopped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int AddGridFaces(int a, int b, int c, int d, bool e, bool f)
		{
			int i = c;
			while (i < this.Vertices.Count - d)
			{
				int index;
				int num;
				int num2;
				int num3;
				if ((i + 1) % a == 0)
				{
					if (f)
					{
						index = -i;
						if (i >= this.Vertices.Count - 2 * d)
						{
							num = i + a - b;
						}
						else
						{
							num = -(i + a - b);
						}
						num2 = -(i + 1 - b);
						num3 = i - a + 1;
						this.AddFace(new Face3d(index, num, num2, num2));
						this.AddFace(new Face3d(index, num2, num3, num3));
					}
				}
				else
				{
					index = i;
					if (e && i >= this.Vertices.Count - 2 * d)
					{
						num = i + a - b;
					}
					else
					{
						num = -(i + a - b);
					}
					if ((i + 2) % a == 0)
					{
						num2 = i + a + 1 - b;
					}
					else
					{
						num2 = -(i + a + 1 - b);
					}
					num3 = i + 1;
					this.AddFace(new Face3d(index, num, num2, num2));
					this.AddFace(new Face3d(index, num2, num3, num3));
				}
				i++;
			}
			return i;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void TryAddGridFaces(int a, bool b, bool c)
		{
			try
			{
				// Any exception while building faces is swallowed, so a bad grid leaves faces only
				// partly built and raises no error.
				int num = this.AddGridFaces(a, 0, 0, a, true, c);
				if (b)
				{
					this.AddGridFaces(a, this.Vertices.Count, num, 0, false, c);
				}
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Serialize(BinaryWriter writer)
		{
			// Tag, then format version 2, then base data, then control counts and orders as 16-bit
			// values, then the closed flag. Values above short range are truncated.
			writer.Write(Resources.StringTable.GetString2(22014));
			int value = 2;
			writer.Write(value);
			base.Serialize(writer);
			writer.Write((short)this.ControlCountU);
			writer.Write((short)this.ControlCountV);
			writer.Write((short)this.OrderU);
			writer.Write((short)this.OrderV);
			writer.Write(this.ClosedFlag);
		}

		/// <summary>
		/// Versions 1 and 2 are read, and any other version throws. Version 1 files have no closed
		/// flag, so the field keeps its current value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Deserialize(BinaryReader reader)
		{
			int num = reader.ReadInt32();
			switch (num)
			{
			case 1:
				this.ReadVersion1(reader);
				break;
			case 2:
				this.ReadVersion2(reader);
				break;
			default:
				throw new Exception(Resources.StringTable.GetString2(16));
			}
			this.RegenSurfaceFaceVertex();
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
			// Base deserialization fills VertexList with plain points. They are rebuilt as
			// sdVertex objects owned by this surface.
			Point3DList point3DList = new Point3DList(base.VertexList);
			base.VertexList.Clear();
			int count = point3DList.Count;
			for (int i = 0; i < count; i++)
			{
				base.Vertices.Add(new sdVertex(point3DList[i], this));
			}
			this.ControlCountU = a.ReadInt16();
			this.ControlCountV = a.ReadInt16();
			this.OrderU = a.ReadInt16();
			this.OrderV = a.ReadInt16();
			this.Polyface.document = this.document;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void WriteDxfBody(StreamWriter sw, DxfWriter dw)
		{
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
				sw.WriteLine(base.VertexList[i].X);
				sw.WriteLine(Resources.StringTable.GetString2(11904));
				sw.WriteLine(base.VertexList[i].Y);
				sw.WriteLine(Resources.StringTable.GetString2(12252));
				sw.WriteLine(base.VertexList[i].Z);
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
				// The placeholder location and flag 128 mark the record as a polyface face; its
				// three vertex references follow.
				dw.WriteIntValue(10, 0);
				dw.WriteIntValue(20, 0);
				dw.WriteIntValue(30, 0);
				dw.WriteIntValue(70, 128);
				sw.WriteLine(Resources.StringTable.GetString2(11284));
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

		/// <summary>
		/// DXF vertex numbers are 1-based, and a negative sign marks an invisible edge. Example: 0
		/// becomes 1 and -3 becomes -4. A hidden edge on index 0 cannot be marked, because -0 is 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int ToDxfIndex(int a)
		{
			if (a < 0)
			{
				return a - 1;
			}
			return a + 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegenSurface()
		{
			// Timing uses only the millisecond field, so the printed figure is wrong, even
			// negative, when the run crosses a second boundary.
			DateTime now = DateTime.Now;
			int millisecond = now.Millisecond;
			int num2 = this.ControlCountU;
			int controlCountV = this.ControlCountV;
			int k = this.Columns;
			int l = this.Rows;
			int p = this.DegreeU;
			int q = this.DegreeV;
			int num3 = 0;
			float[] array;
			if (this.Closed)
			{
				// When closed, the first controlCountV points are copied again after the rest so
				// that EvaluateSurface can wrap the u direction. Index 0 is left unused because
				// the evaluator is 1-based.
				array = new float[(base.VertexList.Count + controlCountV) * 4 + 2];
			}
			else
			{
				array = new float[base.VertexList.Count * 4 + 2];
			}
			int num4 = 1;
			for (int i = 0; i < base.VertexList.Count; i++)
			{
				array[num4++] = (float)base.VertexList[i].x;
				array[num4++] = (float)base.VertexList[i].y;
				array[num4++] = (float)base.VertexList[i].z;
				array[num4++] = 1f;
			}
			if (this.Closed)
			{
				for (int i = 0; i < controlCountV; i++)
				{
					array[num4++] = (float)base.VertexList[i].x;
					array[num4++] = (float)base.VertexList[i].y;
					array[num4++] = (float)base.VertexList[i].z;
					array[num4++] = 1f;
				}
				num3 = 1;
			}
			this.EvaluateSurface(array, k, l, num2, controlCountV, p, q, this.Polyface.VertexList, num3);
			this.Polyface.DrawWithAssign(this.document.ActiveRenderer, 1);
			int millisecond2 = DateTime.Now.Millisecond;
			double num5 = (millisecond2 - millisecond) / 1000.0;
			Console.WriteLine(Resources.StringTable.GetString2(22046) + num5);
			this.Polyface.buffersDirty = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegenSurfaceFaceVertex()
		{
			this.Polyface.document = this.document;
			int num = this.ControlCountU;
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
			int num2 = 0;
			int num3 = 1;
			for (int i = 0; i < base.VertexList.Count; i++)
			{
				array[num3++] = (float)base.VertexList[i].x;
				array[num3++] = (float)base.VertexList[i].y;
				array[num3++] = (float)base.VertexList[i].z;
				array[num3++] = 1f;
			}
			if (this.Closed)
			{
				for (int i = 0; i < controlCountV; i++)
				{
					array[num3++] = (float)base.VertexList[i].x;
					array[num3++] = (float)base.VertexList[i].y;
					array[num3++] = (float)base.VertexList[i].z;
					array[num3++] = 1f;
				}
				num2 = 1;
			}
			this.Polyface.Vertices.Clear();
			this.Polyface.VertexList.Clear();
			// Placeholder vertices are added before evaluation. EvaluateSurface writes through
			// VertexList's backing array and does not add to it.
			for (int i = 0; i < p * q; i++)
			{
				this.Polyface.Vertices.Add(new sdVertex(new Point3D(0), this.Polyface));
			}
			this.EvaluateSurface(array, k, l, num, controlCountV, p, q, this.Polyface.VertexList, num2);
			this.Polyface.FaceList.Clear();
			// Faces are rebuilt only after the new sample points exist, because they index into
			// the polyface vertices.
			this.Polyface.BuildGridFacesSafe(q, this.Closed, false);
			this.Polyface.DrawWithAssign(this.document.ActiveRenderer, 1);
			this.Polyface.buffersDirty = true;
		}

		/// <summary>
		/// Evaluates a rational B-spline net into N by W sample points written row by row into vge.
		/// P and Q are the orders, m and M the control counts. Vertices is 1-based with four floats
		/// per control point (x, y, z, weight). When nmin is 1, the u loop runs one row further and
		/// the row index wraps through k % (m + 1).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EvaluateSurface(float[] Vertices, int P, int Q, int m, int M, int N, int W, Point3DList vge, int nmin)
		{
			int num = m + P;
			int num2 = M + Q;
			int[] array = new int[num + 1];
			int[] array2 = new int[num2 + 1];
			float[] array3 = new float[m + 1];
			float[] array4 = new float[M + 1];
			for (int i = 1; i <= num; i++)
			{
				array[i] = 0;
			}
			for (int i = 1; i <= num2; i++)
			{
				array2[i] = 0;
			}
			for (int i = 1; i <= m; i++)
			{
				array3[i] = 0f;
			}
			for (int i = 1; i <= M; i++)
			{
				array4[i] = 0f;
			}
			this.BuildKnotVector(m, P, array);
			this.BuildKnotVector(M, Q, array2);
			// Parameter step per sample. Example: m = 4, P = 3 gives a top knot of 2, so N = 5
			// samples step by 0.5 and land on 0, 0.5, 1, 1.5, 2. N or W equal to 1 divides by
			// zero, which yields infinity in float and does not throw.
			float num3 = array[num] / (float)(N - 1);
			float num4 = array2[num2] / (float)(W - 1);
			float num5 = 0f;
			int num6 = 0;
			Point3D point3D = new Point3D(0.0, 0.0, 0.0);
			for (int i = 1; i <= N; i++)
			{
				// Float steps can fall just short of the top knot, so the last sample is snapped
				// onto it. Without the snap, the half-open span test in BasisFunctions would leave
				// every basis zero at the end.
				if (array[num] - num5 < 5E-06)
				{
					num5 = array[num];
				}
				this.BasisFunctions(P, num5, m, array, array3);
				float num7 = 0f;
				for (int j = 1; j <= W; j++)
				{
					if (array2[num2] - num7 < 5E-06)
					{
						num7 = array2[num2];
					}
					this.BasisFunctions(Q, num7, M, array2, array4);
					// The weighted sum is the divisor that makes the result rational. If every
					// weight or basis is zero it is 0, and the point becomes NaN.
					float num8 = this.WeightSum(Vertices, array3, array4, m, M);
					for (int k = 1; k <= m + nmin; k++)
					{
						if (array3[k % (m + 1)] != 0f)
						{
							int num9 = 4 * M * (k - 1);
							for (int l = 1; l <= M; l++)
							{
								if (array4[l] != 0f)
								{
									int num10 = num9 + 4 * (l - 1) + 1;
									float num11 = array3[k % (m + 1)] * array4[l] / num8;
									point3D.x = point3D.x + (double)(Vertices[num10] * num11);
									point3D.y = point3D.y + (double)(Vertices[num10 + 1] * num11);
									point3D.z = point3D.z + (double)(Vertices[num10 + 2] * num11);
								}
							}
						}
					}
					// Writes straight into the list's backing array. That array must already hold
					// N * W slots, and the list count is not changed here.
					vge._array[num6] = point3D;
					point3D.x = 0.0;
					point3D.y = 0.0;
					point3D.z = 0.0;
					num6++;
					num7 += num4;
				}
				num5 += num3;
			}
		}

		/// <summary>
		/// Fills Knot[1..r+m] as an open uniform (clamped) vector: m equal zeros, rising by one,
		/// then m equal copies of the top. Example: r = 4, m = 3 gives 0 0 0 1 2 2 2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildKnotVector(int r, int m, int[] Knot)
		{
			int num = r + m;
			int num2 = r + 2;
			Knot[1] = 0;
			for (int i = 2; i <= num; i++)
			{
				if (i > m && i < num2)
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
			float num = 0f;
			for (int i = 1; i <= r; i++)
			{
				if (R[i] != 0.0)
				{
					int num2 = 4 * M * (i - 1);
					for (int j = 1; j <= M; j++)
					{
						if (S[j] != 0.0)
						{
							int num3 = num2 + 4 * (j - 1) + 4;
							num += p[num3] * R[i] * S[j];
						}
					}
				}
			}
			return num;
		}

		/// <summary>
		/// Cox–de Boor recursion for order p over the 1-based Knot. It writes the m basis values
		/// into R[1..m]. Spans that repeat a knot are skipped by the nonzero checks, which keeps
		/// the zero-length divisors from being evaluated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BasisFunctions(int p, float u, int m, int[] Knot, float[] R)
		{
			int num = m + p;
			float[] array = new float[num + 1];
			for (int i = 1; i <= num - 1; i++)
			{
				if (u >= Knot[i] && u < Knot[i + 1])
				{
					array[i] = 1f;
				}
				else
				{
					array[i] = 0f;
				}
			}
			for (int j = 2; j <= p; j++)
			{
				for (int i = 1; i <= num - j; i++)
				{
					float num2;
					if (array[i] != 0f)
					{
						num2 = (u - Knot[i]) * array[i] / (Knot[i + j - 1] - Knot[i]);
					}
					else
					{
						num2 = 0f;
					}
					float num3;
					if (array[i + 1] != 0f)
					{
						num3 = (Knot[i + j] - u) * array[i + 1] / (Knot[i + j] - Knot[i + 1]);
					}
					else
					{
						num3 = 0f;
					}
					array[i] = num2 + num3;
				}
			}
			// The half-open test misses u equal to the last knot, so the final basis is forced to
			// 1 there. This gives the curve end on the last control point.
			if (u == Knot[num])
			{
				array[m] = 1f;
			}
			for (int i = 1; i <= m; i++)
			{
				R[i] = array[i];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void CollectPointArray(ref Point3D[] Allpts)
		{
			if (base.VertexList._array != null)
			{
				Allpts = new Point3D[base.VertexList.Count];
				Array.Copy(base.VertexList._array, 0, Allpts, 0, base.VertexList.Count);
			}
		}

		[DllImport("Math.dll", EntryPoint = "triangulation", SetLastError = true)]
		[SuppressUnmanagedCodeSecurity]
		internal static extern void Triangulation(string P, double[] A, int Apts, int[] Dpairs, int Dpts, double[] Hpts, int Hpts2, double[] Outpts, ref int Outpts2, int[] Outpairs, ref int Outpairs2);

		/// <summary>
		/// The licence is checked once, on first use of the type.
		/// </summary>
		static sdSurface()
		{
			LicenseManager.Validate(typeof(sdSurface));
		}
	}
}
