/*
 * A solid vertex whose exact position is a rational point, with a double copy in Point that only
 * UpdatePoint refreshes. It records its incident edges and faces in EdgeList and FaceList.
 * MergeInto, TransferTo and MergeEdges rewire those edges and faces so that one vertex takes over
 * another's incidences. Marked, Merged, IsFlagged and the intersect flag are set by outside passes
 * and cleared by ResetFlags or Reset. Serialize stores incidences as indices into the owning
 * solid, so Deserialize and CopyTo need that owner's Edges and Faces to be populated and in the
 * same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
namespace norvoTia.Objects.Solid
{
	[Serializable]
	[LicenseProvider(typeof(global::Licensing3.LicenseKeyProvider))]
	public class sd3dVertex
	{
		/// <summary>
		/// Incident edges; AddEdge skips duplicates, but CopyTo appends without checking.
		/// </summary>
		public List<sd3dEdge> EdgeList;

		public List<sd3dFace> FaceList;

		internal bool Marked;

		internal bool Merged;

		internal int Id;

		private bool isIntersecting;

		internal sdBase Owner;

		internal bool IsFlagged;

		/// <summary>
		/// Exact coordinates; the geometry methods here read and write this rather than Point.
		/// </summary>
		internal Point3DRat rationalPoint = default(Point3DRat);

		internal global::Hull.HullBuilder Hull;

		/// <summary>
		/// Double copy of rationalPoint that goes stale after any move until UpdatePoint is called.
		/// </summary>
		public Point3D Point = default(Point3D);

		/// <summary>
		/// Snapshot written only by SavePoint.
		/// </summary>
		internal Point3DRat SavedPoint = default(Point3DRat);

		/// <summary>
		/// Gets or sets a value indicating whether this vertex intersects.
		/// </summary>
		/// <value><c>true</c> if intersect; otherwise, <c>false</c>.</value>
		public bool Intersect
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return isIntersecting;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				isIntersecting = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdatePoint()
		{
			Point = ToPoint3D();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// Each rational coordinate is converted to double with argument 20, and the three
			// values are joined with the same string-table separator.
			return rationalPoint.X.ToDouble(20).ToString() + global::Resources.StringTable.GetString2(90) + rationalPoint.Y.ToDouble(20).ToString() + global::Resources.StringTable.GetString2(90) + rationalPoint.Z.ToDouble(20).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal Point3D ToPoint3D()
		{
			return rationalPoint.To3D;
		}

		public Point3DRat RationalPoint
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rationalPoint;
			}
		}

		public Rational X
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rationalPoint.x;
			}
		}

		public Rational Y
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rationalPoint.y;
			}
		}

		public Rational Z
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return rationalPoint.z;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dVertex(Point3DRat point, sdBase pa)
		{
			EdgeList = new List<sd3dEdge>();
			FaceList = new List<sd3dFace>();
			rationalPoint = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			Hull = new global::Hull.HullBuilder();
			Point = new Point3D(0.0, 0.0, 0.0);
			SavedPoint = default(Point3DRat);
			Owner = pa;
			rationalPoint = point;
			Marked = false;
			isIntersecting = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dVertex(Rational x, Rational y, Rational z, sdBase pa)
		{
			EdgeList = new List<sd3dEdge>();
			FaceList = new List<sd3dFace>();
			rationalPoint = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			Hull = new global::Hull.HullBuilder();
			Point = new Point3D(0.0, 0.0, 0.0);
			SavedPoint = default(Point3DRat);
			Owner = pa;
			rationalPoint = new Point3DRat(x, y, z);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyOffset(Point3DRat a)
		{
			// This multiplies the point by a through Point3DRat's * operator; MovePoint is the
			// additive counterpart.
			rationalPoint *= a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dFace FindOtherFace(Point3DRat a, sd3dSolid b, sd3dFace c)
		{
			for (int i = 0; i < FaceList.Count; i++)
			{
				if (!FaceList[i].ContainsEdgeDirection(a) && FaceList[i].SourceSolid != b && FaceList[i] != c)
				{
					return FaceList[i];
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SavePoint()
		{
			SavedPoint = rationalPoint;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dVertex(int id, sdBase pa)
		{
			EdgeList = new List<sd3dEdge>();
			FaceList = new List<sd3dFace>();
			rationalPoint = new Point3DRat((Rational)0, (Rational)0, (Rational)0);
			Hull = new global::Hull.HullBuilder();
			Point = new Point3D(0.0, 0.0, 0.0);
			SavedPoint = default(Point3DRat);
			Owner = pa;
			Id = id;
			Marked = false;
			isIntersecting = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ResetFlags()
		{
			isIntersecting = false;
			Marked = false;
			Merged = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddEdge(sd3dEdge a)
		{
			if (!EdgeList.Contains(a))
			{
				EdgeList.Add(a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveEdge(sd3dEdge a)
		{
			EdgeList.Remove(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RemoveFace(sd3dFace a)
		{
			FaceList.Remove(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddFace(sd3dFace a)
		{
			if (!FaceList.Contains(a))
			{
				FaceList.Add(a);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetId()
		{
			return Id;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetId(int a)
		{
			Id = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal sd3dFace FindFaceWithoutEdge(sd3dEdge a)
		{
			for (int i = 0; i < FaceList.Count; i++)
			{
				if (!FaceList[i].ContainsEdge2(a))
				{
					return FaceList[i];
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddFacesToSolid(sd3dSolid a)
		{
			for (int i = 0; i < FaceList.Count; i++)
			{
				if (!FaceList[i].IsProcessed && !FaceList[i].IsClipped)
				{
					a.Faces.Add(FaceList[i]);
					FaceList[i].OwnerSolid = a;
					FaceList[i].IsClipped = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectFaces(sd3dSolid a, ObjectListRat b)
		{
			for (int i = 0; i < FaceList.Count; i++)
			{
				// When b.IgnoreSearchingSecondaryAndFace is set, faces with no SourceSolid or with
				// SourceSolid.Kind 11 are also skipped; otherwise SourceSolid is not checked.
				if (!FaceList[i].HasCachedData && (!b.IgnoreSearchingSecondaryAndFace || (FaceList[i].SourceSolid != null && FaceList[i].SourceSolid.Kind != 11)) && !FaceList[i].IsBuilt && !FaceList[i].IsClipped)
				{
					a.Faces.Add(FaceList[i]);
					FaceList[i].OwnerSolid = a;
					FaceList[i].IsClipped = true;
					FaceList[i].IsFlagged = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool ContainsFace(sd3dFace a)
		{
			foreach (sd3dFace face in FaceList)
			{
				if (a == face)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MergeInto(sd3dVertex a)
		{
			if (a == this)
			{
				return;
			}
			// Intersect and Merged are OR-ed, so if either vertex had a flag set, both end up with
			// it.
			if (a.isIntersecting || isIntersecting)
			{
				a.isIntersecting = true;
				isIntersecting = true;
			}
			if (a.Merged || Merged)
			{
				a.Merged = true;
				Merged = true;
			}
			for (int i = 0; i < FaceList.Count; i++)
			{
				// The index is read before the insert so that a takes this vertex's place in the
				// face's vertex order.
				int index = FaceList[i].VertexList.IndexOf(this);
				FaceList[i].InsertVertexUnique(a, index);
				FaceList[i].RemoveVertex(this);
				a.AddFace(FaceList[i]);
			}
			for (int j = 0; j < EdgeList.Count; j++)
			{
				// If this is the first endpoint, the edge is rebuilt as [a, other]. Otherwise this
				// is taken to be at index 1 and replaced, unless a is already at index 0; that
				// edge is skipped and a does not register it.
				if (EdgeList[j].Vertices[0] == this)
				{
					sd3dVertex item = EdgeList[j].Vertices[1];
					EdgeList[j].Vertices.Clear();
					EdgeList[j].Vertices.Add(a);
					EdgeList[j].Vertices.Add(item);
				}
				else
				{
					if (a == EdgeList[j].Vertices[0])
					{
						continue;
					}
					EdgeList[j].Vertices.RemoveAt(1);
					EdgeList[j].Vertices.Add(a);
				}
				a.AddEdge(EdgeList[j]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasIntersectingEdge()
		{
			for (int i = 0; i < EdgeList.Count; i++)
			{
				// Only an intersect value of exactly 1 counts.
				if (EdgeList[i].intersect == 1)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void MovePoint(Point3DRat point)
		{
			rationalPoint += point;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void SetPoint(Point3DRat point)
		{
			rationalPoint = point;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RebuildHull(double a)
		{
			// Normals are cleared first, so a vertex with no faces ends with an empty hull and
			// Build is not called.
			Hull.Normals.Clear();
			if (FaceList.Count == 0)
			{
				return;
			}
			int count = FaceList.Count;
			for (int i = 0; i < count; i++)
			{
				Hull.Add(FaceList[i].ComputeCornerNormal(), a);
			}
			Hull.Build();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void FilterOutliers(List<Point3D> a, double b)
		{
			List<Point3D> original = new List<Point3D>(a);
			Point3D mean = new Point3D(0.0, 0.0, 0.0);
			for (int i = 0; i < a.Count; i++)
			{
				mean.X += a[i].X;
				mean.Y += a[i].Y;
				mean.Z += a[i].Z;
			}
			mean /= a.Count;
			// The loop runs backward so that RemoveAt does not shift entries that are still to be
			// visited.
			for (int num = a.Count - 1; num >= 0; num--)
			{
				double angle = sdMath.AngleBetweenVectors(mean, a[num]);
				if (angle < b)
				{
					continue;
				}
				a.RemoveAt(num);
			}
			// If every vector was rejected, the original list is restored, so a non-empty input
			// never comes back empty.
			if (a.Count == 0)
			{
				a.AddRange(original);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CollectEdgesAlong(Point3DRat a, List<sd3dEdge> b)
		{
			// Appends every edge parallel or antiparallel to a; b is not cleared and is not
			// deduplicated.
			foreach (sd3dEdge sd3dEdge in EdgeList)
			{
				if (!sd3dEdge.GetDirectionVector().Equal(a) && !sd3dEdge.GetDirectionVector().Equal(a.InverseVec()))
				{
					continue;
				}
				b.Add(sd3dEdge);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Render(IRenderer a)
		{
			int count = FaceList.Count;
			for (int i = 0; i < count; i++)
			{
				FaceList[i].DrawEdgesAndHoles(a, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Detach()
		{
			Owner = null;
			EdgeList.Clear();
			FaceList.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Reset()
		{
			EdgeList.Clear();
			FaceList.Clear();
			Marked = false;
			isIntersecting = false;
			Merged = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnUpdate()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void TransferTo(sd3dVertex a)
		{
			// Each incident edge and face is passed a and this to ReplaceVertex and is then
			// registered on a; this vertex keeps its lists.
			for (int i = 0; i < EdgeList.Count; i++)
			{
				EdgeList[i].ReplaceVertex(a, this);
				a.AddEdge(EdgeList[i]);
			}
			for (int j = 0; j < FaceList.Count; j++)
			{
				FaceList[j].ReplaceVertex(a, this);
				a.AddFace(FaceList[j]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void BuildEdgePairs(List<sd3dFace> a, ObjectListRat b)
		{
			List<EdgePairMatching.EdgePairMatcher> pairs = new List<EdgePairMatching.EdgePairMatcher>();
			// For each edge i, only the first later edge with the same vertex references is
			// considered. No pair is formed if that edge's Index is -1 or if it is already part of
			// a recorded pair. The merges run after the scan finishes, so the scan never walks
			// lists that MergeEdges is changing.
			for (int i = 0; i < EdgeList.Count; i++)
			{
				for (int j = i + 1; j < EdgeList.Count; j++)
				{
					if (!EdgeList[i].HasSameVertexReferences(EdgeList[j]))
					{
						continue;
					}
					if (EdgeList[j].Index == -1)
					{
						break;
					}
					bool paired = false;
					for (int k = 0; k < pairs.Count; k++)
					{
						if (pairs[k].MatchesEdgePair(EdgeList[i], EdgeList[j]))
						{
							paired = true;
							break;
						}
					}
					if (paired)
					{
						break;
					}
					EdgePairMatching.EdgePairMatcher pair = new EdgePairMatching.EdgePairMatcher();
					pairs.Add(pair);
					pair.Edges.Add(EdgeList[i]);
					pair.Edges.Add(EdgeList[j]);
					break;
				}
			}
			for (int l = 0; l < pairs.Count; l++)
			{
				MergeEdges(pairs[l].Edges[0], pairs[l].Edges[1], a, b);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void MergeEdges(sd3dEdge a, sd3dEdge b, List<sd3dFace> c, ObjectListRat d)
		{
			// Edge b survives and is marked, and a's faces are copied onto it. Endpoints are
			// matched by orientation: direct (0 to 0, 1 to 1) or reversed (0 to 1, 1 to 0). If a
			// and b share neither arrangement, no vertices merge, but a is still removed.
			if (a == b)
			{
				return;
			}
			sd3dEdge sd3dEdge2 = b;
			sd3dEdge2.Marked = true;
			a.CopyFacesTo(sd3dEdge2);
			if (a.Vertices[0] == b.Vertices[0])
			{
				a.Vertices[0].MergeInto(b.Vertices[0]);
				a.Vertices[1].MergeInto(b.Vertices[1]);
			}
			else if (a.Vertices[0] == b.Vertices[1])
			{
				a.Vertices[0].MergeInto(b.Vertices[1]);
				a.Vertices[1].MergeInto(b.Vertices[0]);
			}
			a.RemoveFromSolid();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IndicesInRange()
		{
			// Checks that each edge index and face part index is below the owning solid's Edges
			// and Faces counts; Owner must be an sd3dSolid.
			sd3dSolid sd3dSolid = this.Owner as sd3dSolid;
			for (int i = 0; i < EdgeList.Count; i++)
			{
				if (EdgeList[i].GetIndex() >= sd3dSolid.Edges.Count)
				{
					return false;
				}
			}
			for (int j = 0; j < FaceList.Count; j++)
			{
				if (FaceList[j].GetPartIndex() >= sd3dSolid.Faces.Count)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Serialize(BinaryWriter writer)
		{
			// Layout: version 1, Id, point, edge count, face count, then the edge indices, then
			// the face part indices.
			int value = 1;
			writer.Write(value);
			writer.Write(Id);
			rationalPoint.Serialize(writer);
			writer.Write(EdgeList.Count);
			writer.Write(FaceList.Count);
			for (int i = 0; i < EdgeList.Count; i++)
			{
				writer.Write(EdgeList[i].GetIndex());
			}
			for (int j = 0; j < FaceList.Count; j++)
			{
				writer.Write(FaceList[j].GetPartIndex());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Deserialize(BinaryReader reader)
		{
			// Existing incidences and flags are cleared first; an unknown version throws with a
			// string-table message.
			Reset();
			int version = reader.ReadInt32();
			if (version == 1)
			{
				ReadVersion1(reader);
				return;
			}
			throw new Exception(global::Resources.StringTable.GetString2(16));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadVersion1(BinaryReader a)
		{
			Id = a.ReadInt32();
			rationalPoint.Deserialize(a);
			int edgeCount = a.ReadInt32();
			int faceCount = a.ReadInt32();
			for (int i = 0; i < edgeCount; i++)
			{
				int index = a.ReadInt32();
				// Indices at or beyond the owner's current counts are dropped without error, so
				// the owner's Edges and Faces must be loaded before vertices.
				if (index < (this.Owner as sd3dSolid).Edges.Count)
				{
					AddEdge((this.Owner as sd3dSolid).Edges[index]);
				}
			}
			for (int j = 0; j < faceCount; j++)
			{
				int index2 = a.ReadInt32();
				if (index2 < (this.Owner as sd3dSolid).Faces.Count)
				{
					AddFace((this.Owner as sd3dSolid).Faces[index2]);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CopyTo(sd3dVertex a)
		{
			// Incidences are mapped by Index and FaceId into a's owning solid and appended to a's
			// existing lists; flags and Owner are not copied.
			a.rationalPoint = rationalPoint;
			a.Id = Id;
			for (int i = 0; i < EdgeList.Count; i++)
			{
				a.EdgeList.Add((a.Owner as sd3dSolid).Edges[EdgeList[i].Index]);
			}
			for (int j = 0; j < FaceList.Count; j++)
			{
				a.FaceList.Add((a.Owner as sd3dSolid).Faces[FaceList[j].FaceId]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool SameAs(sd3dVertex a)
		{
			// Compares the exact point, then edge Index and face FaceId position by position, so
			// the same incidences in a different order compare as unequal.
			if (!rationalPoint.Equal(a.rationalPoint))
			{
				return false;
			}
			if (EdgeList.Count != a.EdgeList.Count)
			{
				return false;
			}
			for (int i = 0; i < EdgeList.Count; i++)
			{
				if (EdgeList[i].Index != a.EdgeList[i].Index)
				{
					return false;
				}
			}
			if (FaceList.Count != a.FaceList.Count)
			{
				return false;
			}
			for (int j = 0; j < FaceList.Count; j++)
			{
				if (FaceList[j].FaceId != a.FaceList[j].FaceId)
				{
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static sd3dVertex()
		{
			// Runs once before first use of the type; LicenseManager.Validate throws a
			// LicenseException if no valid license is granted.
			LicenseManager.Validate(typeof(sd3dVertex));
		}
	}
}
