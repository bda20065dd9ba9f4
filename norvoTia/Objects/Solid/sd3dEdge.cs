using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using Resources;
using SolidHitRecords;
using SolidHitPoints;
using Mathematics.RationalNumbers;
using System.Linq;
using norvoTia.Objects.Solid;

namespace norvoTia.Objects.Solid
{
	[Serializable]
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public partial class sd3dEdge
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// Shows the length, the number of faces and how many visibility tests have run,
			// separated by table strings.
			return GetEndpointDistance().ToString() + StringTable.GetString2(78) + FacePointers.Count.ToString() + StringTable.GetString2(22140) + visibilityTestCount.ToString();
		}

		internal List<sd3dVertex> Vertices;

		internal List<sd3dFacePointer> FacePointers;

		internal List<sd3dFacePointer> FacePointerSnapshot;

		internal int Index;

		internal int IntersectionValue;

		internal bool Visited;

		internal bool Processed;

		internal bool Marked;

		internal bool IsFresh;

		internal bool IsTemporary;

		internal bool Flagged;

		public static Hashtable MatrixInverse;

		private int visibilityTestCount;

		/// <summary>
		/// Gets the list of vertices of this edge
		/// </summary>
		/// <value>The list of Vertices</value>
		public List<sd3dVertex> PVertexList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return Vertices;
			}
		}

		/// <summary>
		/// Gets the list of faces
		/// </summary>
		/// <value>The list of faces</value>
		public List<sd3dFacePointer> PFaceList
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return FacePointers;
			}
		}

		internal int intersect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return IntersectionValue;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				IntersectionValue = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetState()
		{
			intersect = 0;
			Visited = false;
			Processed = false;
			Marked = false;
			IsFresh = false;
			// The snapshot is a new list, so later changes to FacePointers don't show up in it.
			FacePointerSnapshot = new List<sd3dFacePointer>();
			FacePointerSnapshot.AddRange(FacePointers);
		}

		/// <summary>
		/// Gets the list of Face Objects that are associated with this edge
		/// </summary>
		/// <returns>The list of sd3dface objects</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public List<sd3dFace> GetFaces()
		{
			List<sd3dFace> faces = new List<sd3dFace>();
			for (int i = 0; i < FacePointers.Count; i++)
			{
				faces.Add(FacePointers[i].GetFace());
			}
			return faces;
		}

		/// <summary>
		/// Gets the number of faces that are associated with this 
		/// </summary>
		/// <returns>The count</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetFaceCount()
		{
			return FacePointers.Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdge(bool noInterSegFaceList)
		{
			Vertices = new List<sd3dVertex>();
			FacePointers = new List<sd3dFacePointer>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdge()
		{
			Vertices = new List<sd3dVertex>();
			FacePointers = new List<sd3dFacePointer>();
			Index = -1;
			Processed = false;
			IntersectionValue = 0;
			Visited = false;
			Marked = false;
			IsFresh = true;
			IsTemporary = false;
			FacePointerSnapshot = new List<sd3dFacePointer>();
		}

		/// <summary>
		/// Constructor of edge
		/// </summary>
		/// <param name="a">The first vertex</param>
		/// <param name="b">The second vertex</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdge(sd3dVertex a, sd3dVertex b)
		{
			Vertices = new List<sd3dVertex>();
			FacePointers = new List<sd3dFacePointer>();
			Vertices.Add(a);
			Vertices.Add(b);
			a.AddEdge(this);
			b.AddEdge(this);
			Index = -1;
			Processed = false;
			IntersectionValue = 0;
			Visited = false;
			Marked = false;
			IsFresh = true;
			IsTemporary = false;
			FacePointerSnapshot = new List<sd3dFacePointer>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyFlagTo(sd3dEdge a)
		{
			a.Flagged = Flagged;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void NotifyFace(sd3dFace a)
		{
		}

		/// <summary>
		/// Method to return the line that describes this edge
		/// </summary>
		/// <returns>The line</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Line3D GetLine()
		{
			return new Line3D(Vertices[0].ToPoint3D(), Vertices[1].ToPoint3D());
		}

		/// <summary>
		/// Gets the length of the edge
		/// </summary>
		/// <returns>The Length</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public double Length()
		{
			return Vertices[0].rationalPoint.Distance(Vertices[1].rationalPoint);
		}

		/// <summary>
		/// Method to check if this edge is equal to another edge, regardless of the order of the
		/// vertices
		/// </summary>
		/// <param name="a">The edge to check against</param>
		/// <returns>Yes if they are the same</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasEqualCoordinates(sd3dEdge a)
		{
			if (a.Vertices[0].rationalPoint.Equal(Vertices[0].rationalPoint) && a.Vertices[1].rationalPoint.Equal(Vertices[1].rationalPoint) || a.Vertices[1].rationalPoint.Equal(Vertices[0].rationalPoint) && a.Vertices[0].rationalPoint.Equal(Vertices[1].rationalPoint))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method to return the angle between the two faces that are associated with this edge, if
		/// there are not two faces associated then it returns beck 0
		/// </summary>
		/// <returns>The angle in radians</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double GetDihedralAngle()
		{
			if (FacePointers.Count != 2)
			{
				return 0.0;
			}
			// Both faces cross the same edge vector with their normals, as each uses the edge. The
			// angle between the results is the dihedral angle, and any count other than two faces
			// gives 0.
			Point3DRat first = FacePointers[0].TransformPoint(Vertices[1].rationalPoint - Vertices[0].rationalPoint);
			Point3DRat second = FacePointers[1].TransformPoint(Vertices[1].rationalPoint - Vertices[0].rationalPoint);
			return sdMath.AngleBetweenVectors(first.To3D, second.To3D);
		}

		/// <summary>
		/// Method to return the length of the edge
		/// </summary>
		/// <returns>The edge length</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double GetEndpointDistance()
		{
			return Vertices[0].rationalPoint.Distance(Vertices[1].rationalPoint);
		}

		/// <summary>
		/// Method to return a vector between the two points of this edge using rational numbers
		/// </summary>
		/// <returns>The vector</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Point3DRat GetDirectionVector()
		{
			// This points from the second vertex to the first, the reverse of the vectors built in
			// GetDihedralAngle and GetLine.
			Point3DRat result = Vertices[0].rationalPoint - Vertices[1].rationalPoint;
			return result;
		}

		/// <summary>
		/// Hands the faces of this edge over to the other edge, inserting it at the position of this edge
		/// and flipping the orientation when both edges point in opposite directions.
		/// </summary>
		/// <param name="a">The other edge</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PropagateOrientation(sd3dEdge a)
		{
			Point3DRat otherDirection = sdMath.Vector(a.Vertices[0].rationalPoint, a.Vertices[1].rationalPoint);
			Point3DRat direction = sdMath.Vector(Vertices[0].rationalPoint, Vertices[1].rationalPoint);
			// The dot product sign says whether a runs the same way as this edge. If not, each
			// face's orientation is inverted when a is inserted.
			bool sameDirection = sdMath.DotProductDirection(otherDirection, direction);
			a.Visited = true;
			if (sameDirection)
			{
				for (int i = 0; i < FacePointers.Count; i++)
				{
					int index = FacePointers[i].IndexOfEdge(this);
					bool on = FacePointers[i].IsOn();
					// a goes in at this edge's position in each face so the face's edge loop stays
					// in order.
					FacePointers[i].InsertEdge(a, on, FacePointers[i].GetEdgeFlag(this), index);
					a.AddFacePointer(FacePointers[i].GetFace(), on);
				}
				return;
			}
			for (int j = 0; j < FacePointers.Count; j++)
			{
				int index = FacePointers[j].IndexOfEdge(this);
				bool on = FacePointers[j].IsOn();
				FacePointers[j].InsertEdge(a, !on, FacePointers[j].GetEdgeFlag(this), index);
				a.AddFacePointer(FacePointers[j].GetFace(), !on);
			}
		}

		/// <summary>
		/// Adds the other edge to every face of this edge that does not contain it yet,
		/// oriented according to the direction of this edge.
		/// </summary>
		/// <param name="a">The other edge</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void PropagateOrientationIfMissing(sd3dEdge a)
		{
			Point3DRat otherDirection = sdMath.Vector(a.Vertices[0].rationalPoint, a.Vertices[1].rationalPoint);
			Point3DRat direction = sdMath.Vector(Vertices[0].rationalPoint, Vertices[1].rationalPoint);
			bool sameDirection = sdMath.DotProductDirection(otherDirection, direction);
			a.Visited = true;
			if (sameDirection)
			{
				for (int i = 0; i < FacePointers.Count; i++)
				{
					bool on = FacePointers[i].IsOn();
					if (!FacePointers[i].GetFace().ContainsEdge(a))
					{
						FacePointers[i].AddEdge(a, on, FacePointers[i].GetEdgeFlag(this));
						a.AddFacePointer(FacePointers[i].GetFace(), on);
					}
				}
				return;
			}
			for (int j = 0; j < FacePointers.Count; j++)
			{
				bool on = FacePointers[j].IsOn();
				if (!FacePointers[j].GetFace().ContainsEdge(a))
				{
					FacePointers[j].AddEdge(a, !on, FacePointers[j].GetEdgeFlag(this));
					a.AddFacePointer(FacePointers[j].GetFace(), !on);
				}
			}
		}

		/// <summary>
		/// This method is used to render the edge with the given renderer
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DrawEdge(IRenderer renderer)
		{
			// Only an empty vertex list is guarded. An edge with one vertex would still fail on
			// the index below.
			if (Vertices.Count == 0)
			{
				return;
			}
			renderer.DrawALine(Vertices[0].Point, Vertices[1].Point);
		}

		/// <summary>
		/// Tests the given face against the given face pointers of this edge
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsVisibleFrom(sd3dFace a, List<sd3dFacePointer> b, Point3DRat c)
		{
			return TestVisibilityAngular(a, b, c);
		}

		/// <summary>
		/// Checks whether the given face encloses the points of the first face of this edge
		/// whose plane does not intersect it
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IntersectsPriorFace(sd3dFace a)
		{
			Line3DRat intersectionLine = new Line3DRat(default(Point3DRat), default(Point3DRat));
			for (int i = 0; i < FacePointers.Count; i++)
			{
				// Only the first face whose plane doesn't meet a's plane decides the result; later
				// faces are never looked at.
				if (!FacePointers[i].GetFace().Plane2.intersectEx(a.Plane2, intersectionLine, FacePointers[i].GetFace().VertexList[0].rationalPoint, a.VertexList[0].rationalPoint))
				{
					if (a.AreAllPointsOnPlane(FacePointers[i].GetFace().Plane2.GetEnclosePoints(), 3))
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks whether the given face encloses the points of the first face in the list
		/// whose plane does not intersect it
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsEnclosedByFaces(sd3dFace a, List<sd3dFace> b)
		{
			for (int i = 0; i < b.Count; i++)
			{
				// As above, the first non-intersecting face in b decides, and an empty list gives
				// false.
				if (!b[i].Plane2.CheckForIntersect(a.Plane2))
				{
					if (a.AreAllPointsOnPlane(b[i].Plane2.GetEnclosePoints(), 3))
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Tests the given face against all faces of this edge
		/// </summary>
		/// <param name="a">The face to test</param>
		/// <param name="point">The axis used for the test</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsPointVisible(sd3dFace a, Point3DRat point)
		{
			return TestVisibilityAngular(a, FacePointers, point);
		}

		/// <summary>
		/// Sorts the given face pointers by their angle around this edge and checks whether the
		/// direction of the given face lies inside one of the wedges they form
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool TestVisibilityAngular(sd3dFace a, List<sd3dFacePointer> b, Point3DRat c)
		{
			bool flag = false;
			a.GetRationalNormal();
			visibilityTestCount++;
			List<RayHitRecord> entries = new List<RayHitRecord>();
			for (int j = 0; j < b.Count; j++)
			{
				entries.Add(new RayHitRecord());
			}
			Point3DRat[] crossVectors = new Point3DRat[b.Count];
			int count = b.Count;
			// The face vectors are crossed with the edge direction, using the reversed direction
			// when a face pointer is on. This puts both orientations on the same rotational side
			// around the edge before the angles are compared.
			Point3DRat reverseDirection = sdMath.Vector(Vertices[1].rationalPoint, Vertices[0].rationalPoint);
			Point3DRat direction = sdMath.Vector(Vertices[0].rationalPoint, Vertices[1].rationalPoint);
			for (int k = 0; k < count; k++)
			{
				Point3DRat pt;
				if (b[k].IsOn())
				{
					pt = b[k].GetPointOnEdge(this);
					crossVectors[k] = sdMath.CrossProduct(reverseDirection, pt);
				}
				else
				{
					pt = b[k].GetPointOnEdge(this);
					crossVectors[k] = sdMath.CrossProduct(direction, pt);
				}
			}
			b[0].GetPoint();
			sdMatrixRat matrix = new sdMatrixRat();
			// The inverse of the axis matrix built from c maps the cross products into a frame
			// where the test axis is fixed, so FindAngle gives comparable angles around it.
			sdMath.BuildRationalAxisMatrix(c, matrix);
			matrix = matrix.Inverse();
			matrix.TransFormPts(crossVectors, count);
			for (int l = 0; l < b.Count; l++)
			{
				entries[l].sqr = sdMath.FindAngle(crossVectors[l].To3D);
				// A direction equal to the unit X vector is forced to angle 0, so rounding in
				// FindAngle can't place it at the far end of the sort.
				if (crossVectors[l].EqualVec(Point3DRat.UnitX))
				{
					entries[l].sqr = 0.0;
				}
				entries[l].Location = b[l].GetPoint();
				entries[l].lfp = b[l];
				entries[l].Closest = crossVectors[l];
				matrix.TransFormPts(ref entries[l].Location);
			}
			RayHitRecord swap = new RayHitRecord();
			// This is a bubble sort by angle that runs count minus one passes. After it, entries runs
			// in ascending angle.
			for (int m = 1; m < count; m++)
			{
				for (int n = 0; n < b.Count - 1; n++)
				{
					if (entries[n].sqr > entries[n + 1].sqr)
					{
						swap = entries[n];
						entries[n] = entries[n + 1];
						entries[n + 1] = swap;
					}
				}
			}
			// When the first entry's point lies on the negative side of its own direction, that
			// entry is moved to the end. Pairs must start on a wedge's opening side.
			RotateToStart(entries);
			Point3DRat normalCross = sdMath.CrossProduct(c, a.GetRationalNormal());
			matrix.TransFormPts(ref normalCross);
			// b is reordered in place by angle, so the caller's list keeps the sorted order after
			// this call.
			b.Clear();
			for (int i = 0; i < count; i++)
			{
				b.Add(entries[i].lfp);
			}
			int pairCount = 0;
			// Sorted entries are taken in consecutive pairs (0,1), (2,3) and so on, each pair
			// bounding one wedge. With an odd count the last entry is never tested.
			for (int pairStart = 0; pairStart < entries.Count; pairStart += 2)
			{
				if (pairStart < entries.Count && pairStart + 1 < entries.Count)
				{
					List<RayHitRecord> pair = new List<RayHitRecord>();
					pair.Add(entries[pairStart]);
					pair.Add(entries[pairStart + 1]);
					int side = sdInterectPairRat.SplitEnclosingAreaEx(pair[0].Closest.To2DRat, pair[1].Closest.To2DRat, normalCross.To2DRat);
					// A result of 1 from SplitEnclosingAreaEx means the face's cross vector lies
					// inside this wedge.
					if (side == 1)
					{
						return true;
					}
					pairCount++;
				}
			}
			return false;
		}

		/// <summary>
		/// Same test as the angular visibility test, computed in floating point; reports through the
		/// out parameter when the result is not reliable because angles are too close
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool TestVisibilityChecked(sd3dFace a, List<sd3dFacePointer> b, Point3DRat c, out bool d)
		{
			a.GetRationalNormal();
			visibilityTestCount++;
			// Any two angles closer than 0.1 make the floating point order unreliable, so the
			// method reports d = true and returns early.
			double angleTolerance = 0.1;
			Point3D pt = new Point3D(0.0, 0.0, 0.0);
			sdMatrix matrix = new sdMatrix();
			List<PointHitRecord> entries = new List<PointHitRecord>();
			for (int i = 0; i < b.Count; i++)
			{
				entries.Add(new PointHitRecord());
			}
			Point3D[] crossVectors = new Point3D[b.Count];
			int count = b.Count;
			Point3D reverseDirection = sdMath.Vector(Vertices[1].rationalPoint.To3D, Vertices[0].rationalPoint.To3D);
			Point3D direction = sdMath.Vector(Vertices[0].rationalPoint.To3D, Vertices[1].rationalPoint.To3D);
			for (int j = 0; j < count; j++)
			{
				if (b[j].IsOn())
				{
					pt = b[j].GetPointOnEdge(this).To3D;
					crossVectors[j] = sdMath.CrossProduct(reverseDirection, pt);
				}
				else
				{
					pt = b[j].GetPointOnEdge(this).To3D;
					crossVectors[j] = sdMath.CrossProduct(direction, pt);
				}
			}
			b[0].GetPoint();
			sdMath.GetMatrixDxf(c.To3D, matrix);
			matrix = matrix.Inverse();
			matrix.TransFormPts(crossVectors, count);
			for (int k = 0; k < b.Count; k++)
			{
				entries[k].sqr = sdMath.FindAngle(crossVectors[k]);
				if (crossVectors[k].Equal(Point3D.UnitX))
				{
					entries[k].sqr = 0.0;
				}
				entries[k].Location = b[k].GetPoint().To3D;
				entries[k].lfp = b[k];
				entries[k].Closest = crossVectors[k];
				matrix.TransFormPts(ref entries[k].Location);
			}
			PointHitRecord swap = new PointHitRecord();
			for (int l = 1; l < count; l++)
			{
				for (int m = 0; m < b.Count - 1; m++)
				{
					// The closeness test runs before the swap, so every adjacent pair is checked
					// during the sort, not just the final order.
					if (Math.Abs(entries[m].sqr - entries[m + 1].sqr) < angleTolerance)
					{
						d = true;
						return true;
					}
					if (entries[m].sqr > entries[m + 1].sqr)
					{
						swap = entries[m];
						entries[m] = entries[m + 1];
						entries[m + 1] = swap;
					}
				}
			}
			// If the first entry's point lies on its own line, the side can't be decided, so the
			// result is flagged unreliable.
			if (RotateEntriesToStart(entries))
			{
				d = true;
				return false;
			}
			Point3D crossNormal = sdMath.CrossProduct(c.To3D, a.GetRationalNormal().To3D);
			matrix.TransFormPts(ref crossNormal);
			b.Clear();
			for (int n = 0; n < count; n++)
			{
				b.Add(entries[n].lfp);
			}
			// d is cleared only after every earlier early return has set it, so the out parameter
			// is assigned on every path.
			d = false;
			// For each wedge, the face vector must be at least 0.01 away in angle from both
			// bounds, and the bounds from each other. Otherwise d = true and the result is false.
			double wedgeTolerance = 0.01;
			int pairCount = 0;
			for (int pairStart = 0; pairStart < entries.Count; pairStart += 2)
			{
				if (pairStart < entries.Count && pairStart + 1 < entries.Count)
				{
					List<PointHitRecord> pair = new List<PointHitRecord>();
					pair.Add(entries[pairStart]);
					pair.Add(entries[pairStart + 1]);
					double firstAngle = sdMath.FindAngle(pair[0].Closest);
					double secondAngle = sdMath.FindAngle(pair[1].Closest);
					double faceAngle = sdMath.FindAngle(crossNormal);
					if (Math.Abs(firstAngle - secondAngle) < wedgeTolerance || Math.Abs(firstAngle - faceAngle) < wedgeTolerance || Math.Abs(secondAngle - faceAngle) < wedgeTolerance)
					{
						d = true;
						return false;
					}
					int side = sdInterectPairRat.SplitEnclosingAreaEx(pair[0].Closest.To2DRat, pair[1].Closest.To2DRat, crossNormal.To2DRat);
					if (side == 1)
					{
						return true;
					}
					pairCount++;
				}
			}
			return false;
		}

		/// <summary>
		/// Moves the first entry to the end of the list when its point lies on the negative side
		/// of the line through the origin and its direction
		/// </summary>
		/// <param name="a">The sorted entries</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RotateToStart(List<RayHitRecord> a)
		{
			Line2DRat line = new Line2DRat(new Point2DRat((Rational)0, (Rational)0), a[0].Closest.To2DRat);
			int position = line.PositionOnLine(a[0].Location.To2DRat);
			if (position == -1)
			{
				RayHitRecord first = a[0];
				a.RemoveAt(0);
				a.Add(first);
			}
		}

		/// <summary>
		/// Moves the first entry to the end of the list when its point lies on the negative side
		/// of the line through the origin and its direction
		/// </summary>
		/// <param name="a">The sorted entries</param>
		/// <returns>True if the point of the first entry lies on that line</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool RotateEntriesToStart(List<PointHitRecord> a)
		{
			bool PointOnLine = false;
			Line2D line = new Line2D(new Point2D(0.0, 0.0), a[0].Closest.To2D);
			int position = line.PositionOnLine(a[0].Location.To2D, out PointOnLine);
			if (position == -1)
			{
				PointHitRecord first = a[0];
				a.RemoveAt(0);
				a.Add(first);
			}
			return PointOnLine;
		}

		/// <summary>
		/// Checks whether the given face lies inside the wedge formed by the first two entries
		/// </summary>
		/// <param name="a">The face to test</param>
		/// <param name="b">The sorted entries</param>
		/// <param name="c">The transformation into the plane of the edge</param>
		/// <param name="d">The second vector of the cross product</param>
		/// <param name="e">The first vector of the cross product</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsInsideWedge(sd3dFace a, List<RayHitRecord> b, sdMatrixRat c, Point3DRat d, Point3DRat e)
		{
			Point3DRat pt = b[0].lfp.GetFace().GetRationalNormal();
			c.TransFormPts(ref pt);
			Point3DRat crossVector = sdMath.CrossProduct(e, d);
			c.TransFormPts(ref crossVector);
			Point3DRat firstBound = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			Point3DRat secondBound = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			decimal num = 90m;
			// If the first face's transformed normal equals unit Y, the wedge bounds are swapped
			// so the wedge is always taken from its lower bound to its upper bound.
			if (pt.EqualVec(Point3DRat.UnitY))
			{
				num = -num;
			}
			List<RayHitRecord> orderedEntries = new List<RayHitRecord>();
			if (num > 0m)
			{
				firstBound = b[0].Closest;
				secondBound = b[1].Closest;
				orderedEntries.Add(b[0]);
				orderedEntries.Add(b[1]);
			}
			else
			{
				firstBound = b[1].Closest;
				secondBound = b[0].Closest;
				orderedEntries.Add(b[1]);
				orderedEntries.Add(b[0]);
			}
			// The face vector lies on a wedge bound. If the test face encloses the parallel face,
			// it counts as outside. Otherwise the plane-side test against that bound's face
			// decides, and if that is not behind, the area test below still runs.
			if (firstBound.EqualVec(crossVector))
			{
				List<sd3dFace> wedgeFaces = new List<sd3dFace>();
				wedgeFaces.Add(b[0].lfp.face);
				wedgeFaces.Add(b[1].lfp.face);
				if (IsEnclosedByFaces(a, wedgeFaces))
				{
					return false;
				}
				if (IsBehindFacePlane(b[0], e, d))
				{
					return true;
				}
			}
			else if (secondBound.EqualVec(crossVector))
			{
				List<sd3dFace> wedgeFaces = new List<sd3dFace>();
				wedgeFaces.Add(b[0].lfp.face);
				wedgeFaces.Add(b[1].lfp.face);
				if (IsEnclosedByFaces(a, wedgeFaces))
				{
					return false;
				}
				if (IsBehindFacePlane(b[1], e, d))
				{
					return true;
				}
			}
			bool enclosed = IsEnclosedInArea(firstBound, secondBound, crossVector);
			if (enclosed)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns whether the point offset from the middle of this edge by the cross product
		/// of the given vectors lies behind the plane of the entry's face
		/// </summary>
		/// <param name="a">The entry whose face is tested</param>
		/// <param name="direction">The first vector</param>
		/// <param name="normal">The second vector</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsBehindFacePlane(RayHitRecord a, Point3DRat direction, Point3DRat normal)
		{
			Point3DRat pt = sdMath.CrossProduct(direction, normal);
			// The probe point is the edge midpoint moved by the cross product. It is compared
			// against the face plane without normalising, so only the sign of the distance
			// matters.
			Point3DRat probePoint = Vertices[0].rationalPoint.midPoint(Vertices[1].rationalPoint) + pt;
			bool result = false;
			Rational distance = a.lfp.face.Plane2.PointDistanceFromNonnormalizePlane(probePoint);
			if (distance < (Rational)0)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns whether the point lies in the area enclosed by the two given directions
		/// </summary>
		/// <param name="first">The first direction</param>
		/// <param name="second">The second direction</param>
		/// <param name="point">The point to check</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsEnclosedInArea(Point3DRat first, Point3DRat second, Point3DRat point)
		{
			int side = sdInterectPairRat.SplitEnclosingArea(first, second, point);
			if (side == 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Determines for every unprocessed face of this edge on which side of the given face it lies
		/// </summary>
		/// <param name="a">The face to test against</param>
		/// <param name="b">The base point</param>
		/// <param name="c">The two points that give the direction</param>
		/// <returns>True if a face was found behind the given face</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool UpdateIntersectionPoints(sd3dFace a, Point3DRat b, Point3DRat[] c)
		{
			bool result = false;
			for (int i = 0; i < FacePointers.Count; i++)
			{
				// Only faces that have not yet been classified or built are given a side here.
				// Once a face is found behind (-1), it is marked built and won't be classified
				// again.
				if (FacePointers[i].GetFace().IntersectionCount == 0 && !FacePointers[i].GetFace().IsBuilt)
				{
					// The c[1] to c[0] direction is crossed with each face's normal and added to b,
					// giving one probe point per face.
					Point3DRat direction = sdMath.Vector(c[1], c[0]);
					Point3DRat offset = FacePointers[i].TransformPoint(direction);
					Point3DRat pt;
					pt.x = b.x + offset.x;
					pt.y = b.y + offset.y;
					pt.z = b.z + offset.z;
					FacePointers[i].GetFace().IntersectionCount = a.GetSideOf(pt);
					if (FacePointers[i].GetFace().IntersectionCount == -1)
					{
						FacePointers[i].GetFace().IsBuilt = true;
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Method returns whether the point lies behind the first other face of this edge
		/// </summary>
		/// <param name="a">The face to skip</param>
		/// <param name="b">The Point to check against</param>
		/// <returns>Whether or not the point lies behind that face</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsVisibleFromOtherFace(sd3dFace a, Point3DRat b)
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				// Only the first face other than a is checked, and the result comes from it alone.
				if (!ReferenceEquals(FacePointers[i].GetFace(), a))
				{
					if (FacePointers[i].GetFace().GetSideOf(b) == -1)
					{
						return true;
					}
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Adds a vertex to this edge
		/// </summary>
		/// <param name="a">The vertex</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddVertex(sd3dVertex a)
		{
			Vertices.Add(a);
		}

		/// <summary>
		/// Gets the index of this edge
		/// </summary>
		/// <returns>The index</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetIndex()
		{
			return Index;
		}

		/// <summary>
		/// Sets the index of this edge
		/// </summary>
		/// <param name="a">The index</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetIndex(int a)
		{
			Index = a;
		}

		/// <summary>
		/// Registers this edge with each of its vertices
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RegisterWithVertices()
		{
			for (int i = 0; i < Vertices.Count; i++)
			{
				Vertices[i].AddEdge(this);
			}
		}

		/// <summary>
		/// Returns whether one of the vertices does not know this edge
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasUnlinkedVertex()
		{
			for (int i = 0; i < Vertices.Count; i++)
			{
				if (!Vertices[i].EdgeList.Contains(this))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Method to replace one vertex with another
		/// </summary>
		/// <param name="a">The vertex to replace the old one</param>
		/// <param name="b">The old vertex</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReplaceVertex(sd3dVertex a, sd3dVertex b)
		{
			// Replacing the first vertex inserts at index 0, and replacing the second appends.
			// Either way the edge's direction is kept.
			if (b == Vertices[0])
			{
				Vertices.Remove(b);
				Vertices.Insert(0, a);
			}
			else if (b == Vertices[1])
			{
				Vertices.Remove(b);
				Vertices.Add(a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyFacesTo(sd3dEdge a)
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				bool on = FacePointers[i].IsOn();
				a.Visited = true;
				FacePointers[i].AddEdge(a, on, FacePointers[i].GetEdgeFlag(this));
				a.AddFacePointer(FacePointers[i].GetFace(), on);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddFacePointer(sd3dFace a, bool b)
		{
			// Duplicates are matched on face reference and orientation together, so one face can
			// be held twice with opposite orientations.
			int count = FacePointers.Count;
			for (int i = 0; i < count; i++)
			{
				if (ReferenceEquals(a, FacePointers[i].GetFace()) && b == FacePointers[i].isOn)
				{
					return;
				}
			}
			sd3dFacePointer facePointer = new sd3dFacePointer(a, b);
			FacePointers.Add(facePointer);
		}

		/// <summary>
		/// Removes all face pointers of this edge
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ClearFacePointers()
		{
			FacePointers.Clear();
		}

		/// <summary>
		/// Gets the vertex at the other end of this edge
		/// </summary>
		/// <param name="a">The known vertex</param>
		/// <returns>The other vertex</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dVertex GetOtherVertex(sd3dVertex a)
		{
			// Any vertex that is not the first, even one not on this edge, returns the first
			// vertex.
			if (Vertices[0] == a)
			{
				return Vertices[1];
			}
			return Vertices[0];
		}

		/// <summary>
		/// Returns whether the first face of this edge contains this edge
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsFirstFaceLinked()
		{
			int i = 0;
			// The loop body returns on the first pass, so only the first face pointer is ever
			// checked.
			while (i < FacePointers.Count)
			{
				return FacePointers[i].GetFace().ContainsEdge(this);
			}
			return false;
		}

		/// <summary>
		/// Removes this edge from its vertices
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void DetachFromVertices()
		{
			for (int i = 0; i < Vertices.Count; i++)
			{
				Vertices[i].RemoveEdge(this);
			}
		}

		/// <summary>
		/// Finds the matching boundary edge in the first face of this edge
		/// </summary>
		/// <param name="a">The edge to look for</param>
		/// <returns>The matching edge, or the given edge when there are no faces</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dEdge GetEquivalentEdge(sd3dEdge a)
		{
			int i = 0;
			while (i < FacePointers.Count)
			{
				return FacePointers[i].GetFace().FindMatchingBoundaryEdge(a);
			}
			return a;
		}

		/// <summary>
		/// Removes this edge from its faces, its solid and its vertices
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveFromSolid()
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				FacePointers[i].RemoveEdge(this);
			}
			// The owning solid is reached through the first face, so the face pointers are left in
			// place by the loop above them.
			if (FacePointers.Count > 0 && FacePointers[0].GetFace().OwnerSolid != null)
			{
				FacePointers[0].GetFace().OwnerSolid.RemoveEdge(this);
			}
			DetachFromVertices();
		}

		/// <summary>
		/// Adds the given vertex to all faces of this edge
		/// </summary>
		/// <param name="a">The vertex</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReplaceEndpoint(sd3dVertex a)
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				FacePointers[i].GetFace().AddVertexUnique(a);
				a.AddFace(FacePointers[i].GetFace());
			}
		}

		/// <summary>
		/// Registers this edge with both of its endpoints
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RegisterEndpoints()
		{
			Vertices[0].AddEdge(this);
			Vertices[1].AddEdge(this);
		}

		/// <summary>
		/// Method to check if this edge is equal to another edge, regardless of the order of the
		/// vertices
		/// </summary>
		/// <param name="a">The edge to check against</param>
		/// <returns>Yes if they are the same</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasEqualEndpoints(sd3dEdge a)
		{
			if (a.Vertices[0].rationalPoint.Equal(Vertices[0].rationalPoint) && a.Vertices[1].rationalPoint.Equal(Vertices[1].rationalPoint) || a.Vertices[1].rationalPoint.Equal(Vertices[0].rationalPoint) && a.Vertices[0].rationalPoint.Equal(Vertices[1].rationalPoint))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method to check if both edges use the same vertex objects, in either order
		/// </summary>
		/// <param name="a">The other edge</param>
		/// <returns>True if they are equal</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasSameVertexReferences(sd3dEdge a)
		{
			if (a.Vertices[0] == Vertices[0] && a.Vertices[1] == Vertices[1] || a.Vertices[1] == Vertices[0] && a.Vertices[0] == Vertices[1])
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Method to check if this edge connects the given vertex objects, in either order
		/// </summary>
		/// <param name="a">First vertex</param>
		/// <param name="b">Second vertex</param>
		/// <returns>True if they are equal</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ConnectsVertices(sd3dVertex a, sd3dVertex b)
		{
			if (a == Vertices[0] && b == Vertices[1] || b == Vertices[0] && a == Vertices[1])
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// This method removes a face from this edge, used in many methods for removing 
		/// edges etc..
		/// </summary>
		/// <param name="a">The face to remove from this edge</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveFacePointer(sd3dFace a)
		{
			int count = FacePointers.Count;
			// Only the first pointer to the face is removed. A second pointer with the opposite
			// orientation stays.
			for (int i = 0; i < count; i++)
			{
				if (ReferenceEquals(a, FacePointers[i].GetFace()))
				{
					FacePointers.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// This method toggles the orientation flag of a face of this edge
		/// </summary>
		/// <param name="a">The face that needs to be flipped</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ToggleFaceFlag(sd3dFace a)
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				if (ReferenceEquals(FacePointers[i].GetFace(), a))
				{
					FacePointers[i].isOn = !FacePointers[i].isOn;
					break;
				}
			}
		}

		/// <summary>
		/// Sets the intersection value on the entries of this edge in all of its faces
		/// </summary>
		/// <param name="a">The value</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetIntersectionForFaces(int a)
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				sd3dFace face = FacePointers[i].GetFace();
				for (int j = 0; j < face.EdgePointers2.Count; j++)
				{
					if (face.EdgePointers2[j].GetEdge() == this)
					{
						face.EdgePointers2[j].intersect = a;
					}
				}
			}
		}

		/// <summary>
		/// Sets the states of this edge to be a brand new edge, used for cutting purposes
		/// </summary>
		/// <param name="a">The first vertex</param>
		/// <param name="b">The second vertex</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetVertices(sd3dVertex a, sd3dVertex b)
		{
			// Vertices are appended, not replaced, so this expects an edge created with no
			// vertices.
			Vertices.Add(a);
			Vertices.Add(b);
			a.AddEdge(this);
			b.AddEdge(this);
			intersect = 0;
		}

		/// <summary>
		/// Method to compute an interpolation scalar t that can be applied to the cuts
		/// for UV and UVW coords, which will be calculated in other functions
		/// </summary>
		/// <param name="a">Estimate Point</param>
		/// <param name="b">First Point on Line</param>
		/// <param name="c">Second Point on Line</param>
		/// <returns>The scalar</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal double InterpolateParameter(Point3D a, Point3D b, Point3D c)
		{
			double t;
			// The axis where the endpoints differ most is used as the divisor, which avoids
			// dividing by a near-zero span. For example, b=(0,0,0), c=(1,4,2) and a=(0.5,2,1) use
			// y and give 2/4 = 0.5. If b equals c, every span is zero and the result is NaN or
			// infinite.
			if (Math.Abs(c.x - b.x) < Math.Abs(c.y - b.y))
			{
				if (Math.Abs(c.y - b.y) < Math.Abs(c.z - b.z))
				{
					t = (a.z - b.z) / (c.z - b.z);
				}
				else
				{
					t = (a.y - b.y) / (c.y - b.y);
				}
			}
			else if (Math.Abs(c.x - b.x) < Math.Abs(c.z - b.z))
			{
				t = (a.z - b.z) / (c.z - b.z);
			}
			else
			{
				t = (a.x - b.x) / (c.x - b.x);
			}
			return t;
		}

		/// <summary>
		/// Adds a face pointer unless the same face with the same orientation is already present
		/// </summary>
		/// <param name="a">The face</param>
		/// <param name="b">The orientation flag</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddFacePointerUnique(sd3dFace a, bool b)
		{
			int count = FacePointers.Count;
			for (int i = 0; i < count; i++)
			{
				if (ReferenceEquals(a, FacePointers[i].GetFace()) && b == FacePointers[i].isOn)
				{
					return;
				}
			}
			sd3dFacePointer facePointer = new sd3dFacePointer(a, b);
			FacePointers.Add(facePointer);
		}

		/// <summary>
		/// Writes this edge to the stream
		/// </summary>
		/// <param name="a">The writer</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Serialize(BinaryWriter a)
		{
			// The field order below must match DeserializeVersion3: index, face count, vertex
			// count, face index and orientation pairs, vertex ids, then the flag.
			int version = 3;
			a.Write(version);
			a.Write(Index);
			// Face count is written before vertex count, and both readers expect that order.
			a.Write(FacePointers.Count);
			a.Write(Vertices.Count);
			for (int i = 0; i < FacePointers.Count; i++)
			{
				a.Write(FacePointers[i].GetFaceIndex());
				a.Write(FacePointers[i].IsOn());
			}
			for (int j = 0; j < Vertices.Count; j++)
			{
				a.Write(Vertices[j].GetId());
			}
			a.Write(Flagged);
		}

		/// <summary>
		/// Reads this edge from the stream
		/// </summary>
		/// <param name="a">The reader</param>
		/// <param name="b">The solid that holds the faces and vertices</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Deserialize(BinaryReader a, sd3dSolid b)
		{
			// The leading Int32 selects the layout; Serialize always writes 3, so 1 and 2 are only
			// met when reading older streams. Any other value throws instead of guessing.
			switch (a.ReadInt32())
			{
			case 1:
				DeserializeVersion1(a, b);
				// Version 1 streams carry no flag, so edges loaded from them always come back
				// flagged.
				Flagged = true;
				break;
			case 2:
				DeserializeVersion2(a, b);
				break;
			case 3:
				DeserializeVersion3(a, b);
				break;
			default:
				throw new Exception(StringTable.GetString2(16));
			}
		}

		/// <summary>
		/// Reads an edge stored in format version 3
		/// </summary>
		/// <param name="a">The reader</param>
		/// <param name="b">The solid that holds the faces and vertices</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion3(BinaryReader a, sd3dSolid b)
		{
			int vertexCount = 0;
			int faceCount = 0;
			Index = a.ReadInt32();
			faceCount = a.ReadInt32();
			vertexCount = a.ReadInt32();
			for (int i = 0; i < faceCount; i++)
			{
				int faceIndex = a.ReadInt32();
				bool on = a.ReadBoolean();
				// Face indices must be valid in the solid's face list, so faces have to be loaded
				// before edges. AddFacePointerUnique folds a repeated face and orientation pair
				// into one entry, so the pointer count can end up below the stored count.
				AddFacePointerUnique(b.Faces[faceIndex], on);
			}
			for (int j = 0; j < vertexCount; j++)
			{
				int vertexId = a.ReadInt32();
				// Vertex ids index straight into the solid's vertex list, so vertices must also be
				// loaded first. No AddEdge call is made here, so the vertices don't learn of this
				// edge until RegisterWithVertices or RegisterEndpoints runs.
				AddVertex(b.Vertices[vertexId]);
			}
			Flagged = a.ReadBoolean();
		}

		/// <summary>
		/// Reads an edge stored in format version 2
		/// </summary>
		/// <param name="a">The reader</param>
		/// <param name="b">The solid that holds the faces and vertices</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion2(BinaryReader a, sd3dSolid b)
		{
			DeserializeVersion1(a, b);
			Flagged = a.ReadBoolean();
		}

		/// <summary>
		/// Reads an edge stored in format version 1
		/// </summary>
		/// <param name="a">The reader</param>
		/// <param name="b">The solid that holds the faces and vertices</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DeserializeVersion1(BinaryReader a, sd3dSolid b)
		{
			int vertexCount = 0;
			int faceCount = 0;
			Index = a.ReadInt32();
			faceCount = a.ReadInt32();
			vertexCount = a.ReadInt32();
			for (int i = 0; i < faceCount; i++)
			{
				int faceIndex = a.ReadInt32();
				// In version 1 the orientation is stored as an Int32 and only the value 1 counts
				// as on; version 3 stores it as a Boolean.
				int orientation = a.ReadInt32();
				AddFacePointerUnique(b.Faces[faceIndex], orientation == 1);
			}
			for (int j = 0; j < vertexCount; j++)
			{
				int vertexId = a.ReadInt32();
				AddVertex(b.Vertices[vertexId]);
			}
		}

		/// <summary>
		/// Releases the faces and vertices held by this edge
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReleaseData()
		{
			for (int i = 0; i < FacePointers.Count; i++)
			{
				FacePointers[i].ClearFace();
			}
			Vertices.Clear();
			FacePointers.Clear();
			if (FacePointerSnapshot != null)
			{
				FacePointerSnapshot.Clear();
			}
		}

		/// <summary>
		/// Copies this edge into the given edge, using the faces and vertices of the given solid
		/// </summary>
		/// <param name="a">The target edge</param>
		/// <param name="b">The solid that holds the faces and vertices</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyTo(sd3dEdge a, sd3dSolid b)
		{
			a.Index = Index;
			for (int i = 0; i < FacePointers.Count; i++)
			{
				// FaceId and Id are used as indices into the target solid, so both solids have to
				// number faces and vertices the same way.
				a.AddFacePointerUnique(b.Faces[FacePointers[i].face.FaceId], FacePointers[i].isOn);
			}
			for (int j = 0; j < Vertices.Count; j++)
			{
				a.AddVertex(b.Vertices[Vertices[j].Id]);
			}
			a.Flagged = Flagged;
		}

		/// <summary>
		/// Compares index, face indices and vertex ids with another edge
		/// </summary>
		/// <param name="a">The other edge</param>
		/// <returns>True if they are equivalent</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsEquivalentTo(sd3dEdge a)
		{
			if (Index != a.Index)
			{
				return false;
			}
			if (FacePointers.Count != a.FacePointers.Count)
			{
				return false;
			}
			for (int i = 0; i < FacePointers.Count; i++)
			{
				if (a.FacePointers[i].GetFaceIndex() != FacePointers[i].GetFaceIndex())
				{
					return false;
				}
			}
			// The loop runs over this edge's vertex count, so a must have at least that many
			// vertices.
			for (int j = 0; j < Vertices.Count; j++)
			{
				if (a.Vertices[j].Id != Vertices[j].Id)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sd3dEdge()
		{
			// Licence validation runs once, before first use of the type, and a failure stops the
			// type from loading.
			LicenseManager.Validate(typeof(sd3dEdge));
			MatrixInverse = new Hashtable();
		}
	}
}
