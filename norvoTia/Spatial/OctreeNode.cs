/*
 * Stores tagged 3D points in a tree of axis-aligned boxes that splits a full leaf into eight
 * children, and answers spatial queries by recursing only into children whose bounds pass a
 * distance, sphere, box or frustum test. Entries live in one of two per-node lists. PushEntry and
 * InsertEntry fill PendingEntries and trigger Subdivide once a leaf exceeds Capacity;
 * InsertSpanningEntry fills Entries and never splits. The frustum, unique, list and box queries
 * read Entries, while the pending, nearest and between-radii queries read PendingEntries, so a
 * caller must query the list it filled. Only leaves hold entries after a split, since Subdivide
 * empties the parent's pending list and pushes each entry down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using App.Licensing;
using norvoTia.External.Rendering;
using norvoTia.Objects;
using norvoTia.Objects.Solid;


namespace Spatial {

	/// <summary>
	/// The static constructor runs LicenseManager.Validate against this attribute's provider before
	/// any node can be created.
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class OctreeNode {
		public override string ToString() {
			// Prints the box centre's x, y and z and its radius; the number format and separator
			// strings are fetched from the resource string table.
			return this.Bounds.Center.x.ToString(Resources.StringTable.GetString2(10652)) + Resources.StringTable.GetString2(90) + this.Bounds.Center.y.ToString(Resources.StringTable.GetString2(10652)) + Resources.StringTable.GetString2(90) + this.Bounds.Center.z.ToString(Resources.StringTable.GetString2(10652)) + Resources.StringTable.GetString2(90) + this.Bounds.Radius.ToString();
		}

		/// <summary>
		/// Both lists are synchronized ArrayList wrappers, so single calls are locked but
		/// enumerating them in the query methods is not. Id is taken from the shared static
		/// counter, which is then advanced along with TotalCreated.
		/// </summary>
		internal OctreeNode(float maxX, float minX, float maxY, float minY, float maxZ, float minZ, int capacity, float minNodeSize) {
			this.Bounds = new Cuboid(maxX, minX, maxY, minY, maxZ, minZ);
			this.Capacity = capacity;
			this.MinNodeSize = minNodeSize;
			this.PendingEntries = ArrayList.Synchronized(new ArrayList(10));
			this.Entries = ArrayList.Synchronized(new ArrayList(10));
			this.Id = OctreeNode.NextNodeId;
			OctreeNode.NextNodeId++;
			OctreeNode.TotalCreated++;
		}

		/// <summary>
		/// Passes -1 as MinNodeSize, the value Subdivide treats as no size floor; Subdivide builds
		/// every child through this overload.
		/// </summary>
		internal OctreeNode(float maxX, float minX, float maxY, float minY, float maxZ, float minZ, int capacity) : this(maxX, minX, maxY, minY, maxZ, minZ, capacity, -1f) {
		}

		/// <summary>
		/// Children is assigned only by Subdivide and never reset to null, so a node that has split
		/// stays an interior node.
		/// </summary>
		public bool HasChildren() {
			return this.Children != null;
		}

		public object Remove(float x, float y, float z, object tag) {
			return this.RemoveEntry(new LicensedComponent(x, y, z, tag));
		}

		/// <summary>
		/// Matches by reference equality of Tag, not by position, and removes only the first match.
		/// At a leaf only PendingEntries is searched; at an interior node the coordinates pick the
		/// single leaf to search, so an entry stored elsewhere is not found. Returns the removed
		/// tag, or null.
		/// </summary>
		public object RemoveEntry(LicensedComponent entry) {
			if (this.Children == null) {
				for (int i = 0; i < this.PendingEntries.Count; i++) {
					LicensedComponent current = (LicensedComponent)this.PendingEntries[i];
					if (entry.Tag == current.Tag) {
						this.PendingEntries.RemoveAt(i);
						return current.Tag;
					}
				}
			} else {
				OctreeNode leaf = this.FindLeaf(entry.X, entry.Y, entry.Z);
				if (leaf != null) {
					return leaf.RemoveEntry(entry);
				}
			}
			return null;
		}

		protected internal void Subdivide(bool withRadius) {
			// Stops splitting only when all three extents are below MinNodeSize. For example, with
			// MinNodeSize 2 and extents 1, 1 and 3 the node still splits. When it returns here,
			// the entries stay put and the next insert over Capacity tries again.
			if (this.MinNodeSize != -1f && Math.Abs(this.Bounds.MaxZ - this.Bounds.MinZ) < (double)this.MinNodeSize && Math.Abs(this.Bounds.MaxX - this.Bounds.MinX) < (double)this.MinNodeSize && Math.Abs(this.Bounds.MaxY - this.Bounds.MinY) < (double)this.MinNodeSize) {
				return;
			}
			// Midpoint per axis: for MinX 0 and MaxX 10, midX = 10 - 10 * 0.5 = 5.
			float midZ = (float)(this.Bounds.MaxZ - (this.Bounds.MaxZ - this.Bounds.MinZ) * 0.5);
			float midX = (float)(this.Bounds.MaxX - (this.Bounds.MaxX - this.Bounds.MinX) * 0.5);
			float midY = (float)(this.Bounds.MaxY - (this.Bounds.MaxY - this.Bounds.MinY) * 0.5);
			// Even indices take the low X half and odd ones the high X half; indices 0, 1, 4 and 5
			// take the upper Y half; 0 to 3 take the upper Z half.
			this.Children = new OctreeNode[8];
			this.Children[0] = new OctreeNode(midX, this.Bounds.MinX, this.Bounds.MaxY, midY, this.Bounds.MaxZ, midZ, this.Capacity);
			this.Children[1] = new OctreeNode(this.Bounds.MaxX, midX, this.Bounds.MaxY, midY, this.Bounds.MaxZ, midZ, this.Capacity);
			this.Children[2] = new OctreeNode(midX, this.Bounds.MinX, midY, this.Bounds.MinY, this.Bounds.MaxZ, midZ, this.Capacity);
			this.Children[3] = new OctreeNode(this.Bounds.MaxX, midX, midY, this.Bounds.MinY, this.Bounds.MaxZ, midZ, this.Capacity);
			this.Children[4] = new OctreeNode(midX, this.Bounds.MinX, this.Bounds.MaxY, midY, midZ, this.Bounds.MinZ, this.Capacity);
			this.Children[5] = new OctreeNode(this.Bounds.MaxX, midX, this.Bounds.MaxY, midY, midZ, this.Bounds.MinZ, this.Capacity);
			this.Children[6] = new OctreeNode(midX, this.Bounds.MinX, midY, this.Bounds.MinY, midZ, this.Bounds.MinZ, this.Capacity);
			this.Children[7] = new OctreeNode(this.Bounds.MaxX, midX, midY, this.Bounds.MinY, midZ, this.Bounds.MinZ, this.Capacity);
			// The pending list is copied and then cleared before redistribution. Because Children
			// is now set, each PushEntry or InsertEntry call below routes the entry into a child
			// rather than back into this node. Only PendingEntries is handed down; Entries is left
			// as is.
			ArrayList oldEntries = (ArrayList)this.PendingEntries.Clone();
			this.PendingEntries.Clear();
			IEnumerator enumerator = oldEntries.GetEnumerator();
			while (enumerator.MoveNext()) {
				if (!withRadius) {
					this.PushEntry((LicensedComponent)enumerator.Current);
				} else {
					this.InsertEntry((LicensedComponent)enumerator.Current);
				}
			}
		}

		/// <summary>
		/// Returns null when the point is outside this node's box. If several children contain the
		/// point, the lowest index is taken. A node without children returns itself.
		/// </summary>
		protected internal OctreeNode FindLeaf(float x, float y, float z) {
			if (this.Bounds.ContainsPoint(x, y, z)) {
				if (this.Children != null) {
					for (int i = 0; i < this.Children.Length; i++) {
						if (this.Children[i].Bounds.ContainsPoint(x, y, z)) {
							return this.Children[i].FindLeaf(x, y, z);
						}
					}
				} else {
					return this;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when the sphere misses this node's box; otherwise it returns every leaf
		/// below it whose box the sphere touches, so one call can yield many leaves.
		/// </summary>
		protected internal List<OctreeNode> GetLeavesIntersecting(float x, float y, float z, float radius) {
			if (!this.Bounds.IntersectsSphere(x, y, z, radius)) {
				return null;
			}
			List<OctreeNode> list = new List<OctreeNode>();
			if (this.Children != null) {
				for (int i = 0; i < this.Children.Length; i++) {
					List<OctreeNode> childLeaves = this.Children[i].GetLeavesIntersecting(x, y, z, radius);
					if (childLeaves != null) {
						list.AddRange(childLeaves);
					}
				}
				return list;
			}
			List<OctreeNode> self = new List<OctreeNode>();
			self.Add(this);
			return self;
		}

		public bool Add(float x, float y, float z, object tag) {
			return this.PushEntry(new LicensedComponent(x, y, z, tag));
		}

		public bool AddWithRadius(float x, float y, float z, object tag, float radius) {
			return this.InsertEntry(new LicensedComponent(x, y, z, tag, radius));
		}

		/// <summary>
		/// Unlike AddWithRadius, the entry goes into Entries, which never causes a split.
		/// </summary>
		public bool AddWithRadiusNoSplit(float x, float y, float z, object tag, float radius) {
			return this.InsertSpanningEntry(new LicensedComponent(x, y, z, tag, radius));
		}

		/// <summary>
		/// Calls ClearTag on every entry in both lists before emptying them, then recurses.
		/// Children are kept, so the tree's shape survives a clear.
		/// </summary>
		internal void ClearRecursive() {
			for (int i = 0; i < this.Entries.Count; i++) {
				if (this.Entries[i] is LicensedComponent) {
					(this.Entries[i] as LicensedComponent).ClearTag();
				}
			}
			this.Entries.Clear();
			for (int j = 0; j < this.PendingEntries.Count; j++) {
				if (this.PendingEntries[j] is LicensedComponent) {
					(this.PendingEntries[j] as LicensedComponent).ClearTag();
				}
			}
			this.PendingEntries.Clear();
			if (this.Children != null) {
				for (int k = 0; k < this.Children.Length; k++) {
					this.Children[k].ClearRecursive();
				}
			}
		}

		/// <summary>
		/// At an interior node, Weight is used as a radius, and the same entry object is stored in
		/// every leaf that the sphere touches. It returns false only when the sphere misses this
		/// node entirely.
		/// </summary>
		public bool InsertSpanningEntry(LicensedComponent entry) {
			if (this.Children == null) {
				this.Entries.Add(entry);
				return true;
			}
			List<OctreeNode> list = this.GetLeavesIntersecting(entry.X, entry.Y, entry.Z, entry.Weight);
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					list[i].InsertSpanningEntry(entry);
				}
				if (list.Count >= 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Like PushEntry but spreads the entry, using Weight as a radius, into every touching
		/// leaf, so one entry can sit in several leaves and each copy counts toward that leaf's
		/// Capacity.
		/// </summary>
		public bool InsertEntry(LicensedComponent entry) {
			if (this.Children == null) {
				this.PendingEntries.Add(entry);
				// AllSamePosition tracks whether every pending entry shares the first entry's
				// coordinates. For example, with Capacity 4 and five entries at one point the node
				// does not split, which prevents endless splitting of coincident points.
				if (this.PendingEntries.Count == 1) {
					this.AllSamePosition = true;
					this.FirstX = entry.X;
					this.FirstY = entry.Y;
					this.FirstZ = entry.Z;
				} else if (this.FirstX != entry.X || this.FirstY != entry.Y || this.FirstZ != entry.Z) {
					this.AllSamePosition = false;
				}
				if (this.PendingEntries.Count > this.Capacity && !this.AllSamePosition) {
					this.Subdivide(true);
				}
				return true;
			}
			List<OctreeNode> list = this.GetLeavesIntersecting(entry.X, entry.Y, entry.Z, entry.Weight);
			if (list != null) {
				for (int i = 0; i < list.Count; i++) {
					list[i].InsertEntry(entry);
				}
				if (list.Count >= 0) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Stores the entry in exactly one leaf, chosen by its coordinates. A leaf accepts any
		/// point even outside its box, but at an interior node a point outside the root box makes
		/// FindLeaf return null and the call return false.
		/// </summary>
		public bool PushEntry(LicensedComponent entry) {
			if (this.Children == null) {
				this.PendingEntries.Add(entry);
				if (this.PendingEntries.Count == 1) {
					this.AllSamePosition = true;
					this.FirstX = entry.X;
					this.FirstY = entry.Y;
					this.FirstZ = entry.Z;
				} else if (this.FirstX != entry.X || this.FirstY != entry.Y || this.FirstZ != entry.Z) {
					this.AllSamePosition = false;
				}
				if (this.PendingEntries.Count > this.Capacity && !this.AllSamePosition) {
					this.Subdivide(false);
				}
				return true;
			}
			OctreeNode leaf = this.FindLeaf(entry.X, entry.Y, entry.Z);
			return leaf != null && leaf.PushEntry(entry);
		}

		/// <summary>
		/// Each tag must be an sdBase. isFlagged marks items already returned so an item stored in
		/// several leaves is listed once; it is set here and never cleared, so the caller must
		/// reset it between calls. Leaves and children are culled by their bounding sphere.
		/// </summary>
		public List<sdBase> FindInFrustum(sdFrustum frustum) {
			List<sdBase> list = new List<sdBase>();
			if (this.Children == null) {
				if (frustum.SphereInFrustum((float)this.Bounds.Center.x, (float)this.Bounds.Center.y, (float)this.Bounds.Center.z, this.Bounds.Radius)) {
					foreach (LicensedComponent entry in this.Entries) {
						sdBase item = entry.Tag as sdBase;
						if (!item.isFlagged) {
							list.Add(item);
							item.isFlagged = true;
						}
					}
				}
				return list;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				norvoTia.sdGeometry.Point3D center = this.Children[i].Bounds.Center;
				if (frustum.SphereInFrustum((float)center.X, (float)center.Y, (float)center.Z, this.Children[i].Bounds.Radius)) {
					List<sdBase> childItems = this.Children[i].FindInFrustum(frustum);
					list.AddRange(childItems);
				}
			}
			return list;
		}

		/// <summary>
		/// Same culling as FindInFrustum, but duplicates are removed with a Hashtable keyed by the
		/// tag itself, so no flags are touched.
		/// </summary>
		public Hashtable FindUniqueInFrustum(sdFrustum frustum) {
			Hashtable hashtable = new Hashtable();
			if (this.Children == null) {
				if (frustum.SphereInFrustum((float)this.Bounds.Center.x, (float)this.Bounds.Center.y, (float)this.Bounds.Center.z, this.Bounds.Radius)) {
					foreach (LicensedComponent entry in this.Entries) {
						if (!hashtable.Contains(entry.Tag)) {
							hashtable.Add(entry.Tag, entry.Tag);
						}
					}
				}
				return hashtable;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				norvoTia.sdGeometry.Point3D center = this.Children[i].Bounds.Center;
				if (frustum.SphereInFrustum((float)center.X, (float)center.Y, (float)center.Z, this.Children[i].Bounds.Radius)) {
					Hashtable childItems = this.Children[i].FindUniqueInFrustum(frustum);
					IDictionaryEnumerator enumerator = childItems.GetEnumerator();
					while (enumerator.MoveNext()) {
						if (!hashtable.Contains(enumerator.Value)) {
							hashtable.Add(enumerator.Value, enumerator.Value);
						}
					}
				}
			}
			return hashtable;
		}

		/// <summary>
		/// Exact per-entry test with strict &lt;. An entry at (3, 4, 0) is 5 away from the origin,
		/// so a radius of 5 excludes it. Children are pruned by the distance from the point to
		/// their box.
		/// </summary>
		public Hashtable FindWithinRadius(double x, double y, double z, double radius) {
			Hashtable hashtable = new Hashtable();
			if (this.Children == null) {
				foreach (LicensedComponent entry in this.Entries) {
					double distance = Math.Sqrt(Math.Pow(x - entry.X, 2.0) + Math.Pow(y - entry.Y, 2.0) + Math.Pow(z - entry.Z, 2.0));
					if (distance < radius && !hashtable.Contains(entry.Tag)) {
						hashtable.Add(entry.Tag, entry.Tag);
					}
				}
				return hashtable;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				double childDistance = this.Children[i].Bounds.DistanceToPointDouble(x, y, z);
				if (childDistance < radius) {
					Hashtable childItems = this.Children[i].FindWithinRadius(x, y, z, radius);
					IDictionaryEnumerator enumerator = childItems.GetEnumerator();
					while (enumerator.MoveNext()) {
						if (!hashtable.Contains(enumerator.Value)) {
							hashtable.Add(enumerator.Value, enumerator.Value);
						}
					}
				}
			}
			return hashtable;
		}

		/// <summary>
		/// Coarse test. A leaf passes if its bounding sphere touches the query sphere, and then all
		/// its entries are returned with no per-entry distance check. For example, with radius 1, a
		/// node radius of 2 and a centre 2.5 away, 2.5 &lt; 3, so every entry comes back even if
		/// farther than 1.
		/// </summary>
		public Hashtable FindUniqueWithinRadius(double x, double y, double z, double radius) {
			Hashtable hashtable = new Hashtable();
			if (this.Children == null) {
				double distance = this.Bounds.Center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
				if (distance < radius + Bounds.Radius) {
					foreach (LicensedComponent entry in this.Entries) {
						if (!hashtable.Contains(entry.Tag)) {
							hashtable.Add(entry.Tag, entry.Tag);
						}
					}
				}
				return hashtable;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				norvoTia.sdGeometry.Point3D center = this.Children[i].Bounds.Center;
				double childDistance = center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
				if (childDistance < radius + Children[i].Bounds.Radius) {
					Hashtable childItems = this.Children[i].FindUniqueWithinRadius(x, y, z, radius);
					IDictionaryEnumerator enumerator = childItems.GetEnumerator();
					while (enumerator.MoveNext()) {
						if (!hashtable.Contains(enumerator.Value)) {
							hashtable.Add(enumerator.Value, enumerator.Value);
						}
					}
				}
			}
			return hashtable;
		}

		/// <summary>
		/// Same coarse sphere test as FindUniqueWithinRadius, but results are appended to a list,
		/// so a tag stored in several leaves appears several times.
		/// </summary>
		public ArrayList FindListWithinRadius(double x, double y, double z, double radius) {
			ArrayList arrayList = new ArrayList();
			if (this.Children == null) {
				double distance = this.Bounds.Center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
				if (distance < radius + Bounds.Radius) {
					foreach (LicensedComponent entry in this.Entries) {
						arrayList.Add(entry.Tag);
					}
				}
				return arrayList;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				norvoTia.sdGeometry.Point3D center = this.Children[i].Bounds.Center;
				double childDistance = center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
				if (childDistance < radius + Children[i].Bounds.Radius) {
					ArrayList childItems = this.Children[i].FindListWithinRadius(x, y, z, radius);
					arrayList.AddRange(childItems);
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Children are pruned by both the box overlap and the sphere test, but at a leaf only the
		/// sphere test runs, so min and max do not filter individual entries. Duplicates are kept.
		/// </summary>
		public ArrayList FindWithinBox(double x, double y, double z, double radius, norvoTia.sdGeometry.Point3D min, norvoTia.sdGeometry.Point3D max) {
			ArrayList arrayList = new ArrayList();
			if (this.Children == null) {
				double distance = this.Bounds.Center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
				if (distance < radius + Bounds.Radius) {
					foreach (LicensedComponent entry in this.Entries) {
						arrayList.Add(entry.Tag);
					}
				}
				return arrayList;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				if (this.BoundsOverlap(this.Children[i].Bounds.Min, this.Children[i].Bounds.Max, min, max)) {
					norvoTia.sdGeometry.Point3D center = this.Children[i].Bounds.Center;
					double childDistance = center.Distance(new norvoTia.sdGeometry.Point3D(x, y, z));
					if (childDistance < radius + Children[i].Bounds.Radius) {
						ArrayList childItems = this.Children[i].FindWithinBox(x, y, z, radius, min, max);
						arrayList.AddRange(childItems);
					}
				}
			}
			return arrayList;
		}

		internal bool BoundsOverlap(norvoTia.sdGeometry.Point3D minA, norvoTia.sdGeometry.Point3D maxA, norvoTia.sdGeometry.Point3D minB, norvoTia.sdGeometry.Point3D maxB) {
			// Per-axis interval overlap widened by Tolerance on each side, so touching boxes
			// count. For example, maxA.x 5 and minB.x equal to 5 + Tolerance still overlap.
			return maxA.x >= minB.x - sdInterectPairRat.Tolerance && minA.x <= maxB.x + sdInterectPairRat.Tolerance && maxA.y >= minB.y - sdInterectPairRat.Tolerance && minA.y <= maxB.y + sdInterectPairRat.Tolerance && maxA.z >= minB.z - sdInterectPairRat.Tolerance && minA.z <= maxB.z + sdInterectPairRat.Tolerance;
		}

		/// <summary>
		/// Exact per-entry distance test with strict &lt;, like FindWithinRadius, but over
		/// PendingEntries and returning a list that may repeat tags.
		/// </summary>
		public ArrayList FindPendingWithinRadius(double x, double y, double z, double radius) {
			ArrayList arrayList = new ArrayList();
			if (this.Children == null) {
				foreach (LicensedComponent entry in this.PendingEntries) {
					double distance = Math.Sqrt(Math.Pow(x - entry.X, 2.0) + Math.Pow(y - entry.Y, 2.0) + Math.Pow(z - entry.Z, 2.0));
					if (distance < radius) {
						arrayList.Add(entry.Tag);
					}
				}
				return arrayList;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				double childDistance = this.Children[i].Bounds.DistanceToPointDouble(x, y, z);
				if (childDistance < radius) {
					ArrayList childItems = this.Children[i].FindPendingWithinRadius(x, y, z, radius);
					arrayList.AddRange(childItems);
				}
			}
			return arrayList;
		}

		/// <summary>
		/// In a leaf, maxDistance shrinks to each closer hit, so the closest entry under the bound
		/// wins and ties keep the earlier entry. Across children the original bound is passed to
		/// each child, and any non-null child result replaces the previous one.
		/// </summary>
		public object FindNearest(double x, double y, double z, double maxDistance) {
			object result = null;
			if (this.Children == null) {
				foreach (LicensedComponent entry in this.PendingEntries) {
					double distance = Math.Sqrt(Math.Pow(x - entry.X, 2.0) + Math.Pow(y - entry.Y, 2.0) + Math.Pow(z - entry.Z, 2.0));
					if (distance < maxDistance) {
						maxDistance = distance;
						result = entry.Tag;
					}
				}
				return result;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				double childDistance = this.Children[i].Bounds.DistanceToPointDouble(x, y, z);
				if (childDistance < maxDistance) {
					object obj = this.Children[i].FindNearest(x, y, z, maxDistance);
					if (obj != null) {
						result = obj;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// At a leaf, the inner bound is inclusive and the outer bound exclusive. With inner 2 and
		/// outer 5, a distance of 2 is kept and 5 is dropped. Differences are taken in float before
		/// widening.
		/// </summary>
		public ArrayList FindBetweenRadii(float x, float y, float z, double innerRadius, double outerRadius) {
			ArrayList arrayList = new ArrayList();
			if (this.Children == null) {
				foreach (LicensedComponent entry in this.PendingEntries) {
					double distance = Math.Sqrt(Math.Pow((double)(x - entry.X), 2.0) + Math.Pow((double)(y - entry.Y), 2.0) + Math.Pow((double)(z - entry.Z), 2.0));
					if (distance >= innerRadius && distance < outerRadius) {
						arrayList.Add(entry.Tag);
					}
				}
				return arrayList;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				double childDistance = this.Children[i].Bounds.DistanceToPoint(x, y, z);
				// A child is visited when its box distance is above innerRadius and at most
				// outerRadius, and it contributes at most one tag: the result of
				// FindNearestInRadius with innerRadius as the bound.
				if (childDistance > innerRadius && childDistance <= outerRadius) {
					object obj = this.Children[i].FindNearestInRadius(x, y, z, innerRadius);
					if (obj != null) {
						arrayList.Add(obj);
					}
				}
			}
			return arrayList;
		}

		/// <summary>
		/// Same search as FindNearest but with float coordinates and the float DistanceToPoint for
		/// pruning; it is called by FindBetweenRadii.
		/// </summary>
		public object FindNearestInRadius(float x, float y, float z, double maxDistance) {
			object result = null;
			if (this.Children == null) {
				foreach (LicensedComponent entry in this.PendingEntries) {
					double distance = Math.Sqrt(Math.Pow((double)(x - entry.X), 2.0) + Math.Pow((double)(y - entry.Y), 2.0) + Math.Pow((double)(z - entry.Z), 2.0));
					if (distance < maxDistance) {
						maxDistance = distance;
						result = entry.Tag;
					}
				}
				return result;
			}
			for (int i = 0; i < this.Children.Length; i++) {
				double childDistance = this.Children[i].Bounds.DistanceToPoint(x, y, z);
				if (childDistance < maxDistance) {
					object obj = this.Children[i].FindNearestInRadius(x, y, z, maxDistance);
					if (obj != null) {
						result = obj;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Draws corners 0 to 3 and 4 to 7 as two closed loops, joins them with the edges 0-4, 1-5,
		/// 2-6 and 3-7, and then repeats this for every descendant.
		/// </summary>
		public void DrawBounds(IRenderer renderer) {
			norvoTia.sdGeometry.Point3D[] corners = this.Bounds.GetCorners();
			renderer.DrawLine(corners[0], corners[1]);
			renderer.DrawLine(corners[1], corners[2]);
			renderer.DrawLine(corners[2], corners[3]);
			renderer.DrawLine(corners[3], corners[0]);
			renderer.DrawLine(corners[4], corners[5]);
			renderer.DrawLine(corners[5], corners[6]);
			renderer.DrawLine(corners[6], corners[7]);
			renderer.DrawLine(corners[7], corners[4]);
			renderer.DrawLine(corners[0], corners[4]);
			renderer.DrawLine(corners[3], corners[7]);
			renderer.DrawLine(corners[2], corners[6]);
			renderer.DrawLine(corners[1], corners[5]);
			if (this.Children != null) {
				for (int i = 0; i < this.Children.Length; i++) {
					this.Children[i].DrawBounds(renderer);
				}
			}
		}

		static OctreeNode() {
			LicenseManager.Validate(typeof(OctreeNode));
			// AllNodes is created here, but this class never adds to it.
			OctreeNode.AllNodes = new List<OctreeNode>();
			OctreeNode.NextNodeId = 0;
			OctreeNode.TotalCreated = 0;
		}

		public static List<OctreeNode> AllNodes;

		/// <summary>
		/// Next Id to hand out; it is shared by every node and only ever incremented.
		/// </summary>
		public static int NextNodeId;

		/// <summary>
		/// Entries added by InsertSpanningEntry; read by the frustum, unique, list and box queries.
		/// </summary>
		protected internal ArrayList Entries;

		/// <summary>
		/// Entries added by PushEntry and InsertEntry; their count is checked against Capacity to
		/// trigger a split.
		/// </summary>
		protected internal ArrayList PendingEntries;

		protected internal OctreeNode[] Children;

		/// <summary>
		/// Pending entries a leaf may hold before it tries to split; a split occurs when the count
		/// is strictly greater.
		/// </summary>
		protected internal int Capacity;

		protected internal float MinNodeSize;

		public Cuboid Bounds;

		/// <summary>
		/// With FirstX, FirstY and FirstZ, this is reset by the first pending entry of a leaf and
		/// cleared once any later entry differs from it.
		/// </summary>
		protected internal bool AllSamePosition;

		protected internal float FirstX;

		protected internal float FirstY;

		protected internal float FirstZ;

		public static int TotalCreated;

		public int Id;
	}
}
