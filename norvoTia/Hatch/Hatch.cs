/*
 * Provides the shared base for hatch boundary edges, each held as an ordered list of points in
 * pList that subclasses fill and that the base treats as a closed loop. Drawing, the frustum test,
 * intersection gathering and the bounds routines all read pList directly, so they reflect whatever
 * points the subclass last produced. UpdateBounds caches a center and radius that IsNear depends
 * on. ReleasePoints leaves pList null, after which the point-based methods can no longer be
 * called.
 */
namespace norvoTia.Hatch {
	[System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public abstract class Hatch
	{
		/// <summary>
		/// Every construction of any subclass increments this and nothing here decrements it, so it
		/// counts hatch objects created in the process.
		/// </summary>
		public static int Counter;

		public int Status;
		protected norvoTia.sdGeometry.Point3DList pList;

		/// <summary>
		/// UpdateBounds caches this as the midpoint of the XY box; until it runs, the center stays
		/// at the origin and the radius at 0, which turns IsNear into a plain distance test from
		/// the origin.
		/// </summary>
		internal norvoTia.sdGeometry.Point3D boundsCenter;
		internal double boundsRadius;

		internal abstract Hatch Clone();

		public abstract void Serialize(System.IO.BinaryWriter writer);
		public abstract void Deserialize(System.IO.BinaryReader reader);
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Hatch()
		{
			pList = new norvoTia.sdGeometry.Point3DList();
			boundsCenter = new norvoTia.sdGeometry.Point3D(0, 0, 0);
			Counter++;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal norvoTia.sdGeometry.Point3D FirstPoint()
		{
			// An empty list yields the origin instead of indexing past the end.
			if (pList.Count == 0)
			{
				return new norvoTia.sdGeometry.Point3D(0, 0, 0);
			}
			return pList[0];
		}

		/// <summary>
		/// Returns the hatch's own list rather than a new one, so changes a caller makes appear in
		/// drawing, bounds and serialization.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual norvoTia.sdGeometry.Point3DList GetPoints()
		{
			return pList;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int PointCount()
		{
			return pList.Count;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsWithinFrustum(norvoTia.Frustum.sdFrustumClass frustum)
		{
			// The result is true only when every point passes PointInFrustum; the loop stops at
			// the first point outside, and an empty list counts as inside.
			for (int i = 0; i < pList.Count; i++)
			{
				if (!frustum.PointInFrustum(pList[i].x, pList[i].y, pList[i].z))
				{
					return false;
				}
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void Draw(norvoTia.External.Rendering.IRenderer render)
		{
			render.Draw2DPolygon(pList);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void DrawOutline(norvoTia.External.Rendering.IRenderer render)
		{
			render.DrawLineLoop(pList);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void CollectClipParameters(norvoTia.sdGeometry.Point3D p0, norvoTia.sdGeometry.Point3D p1, System.Collections.Generic.List<double> dList, double a10x, double a10y)
		{
			// A closed loop needs at least three points, so fewer adds nothing to dList.
			if (pList.Count < 3)
			{
				return;
			}
			double a = 0, b = 0;
			// q is the last index; the loop covers edges 0-1 up to (q-1)-q and the call after it
			// closes q-0, e.g. four square corners give edges 0-1, 1-2, 2-3 and then 3-0.
			int q = (pList.Count - 1);

			// The backing array is read directly, and only indices below Count are touched.
			norvoTia.sdGeometry.Point3D[] l = pList._array;

			for (int i = 0; i < q; i++)
			{
				norvoTia.sdGeometry.sdMath.SolveLinearPair3D(p0, p1, l[i], l[i + 1], out b, out a, a10x, a10y);
				// A crossing counts only when both out values lie in [0,1]; its b value is
				// appended, dList is never cleared here, and one entry can be added per crossed
				// edge.
				if (a >= 0 && a <= 1 && b >= 0 && b <= 1)
				{
					dList.Add(b);
				}
			}
			norvoTia.sdGeometry.sdMath.SolveLinearPair3D(p0, p1, l[q], l[0], out b, out a, a10x, a10y);
			if (a >= 0 && a <= 1 && b >= 0 && b <= 1)
			{
				dList.Add(b);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void CollectLineParameters(norvoTia.sdGeometry.Point3D p0, norvoTia.sdGeometry.Point3D p1, System.Collections.Generic.List<double> dList)
		{
			double a = 0, b = 0;
			// There is no three-point minimum here; the Count > 0 guard on the closing edge keeps
			// an empty list from indexing pList[-1].
			for (int i = 0; i < pList.Count - 1; i++)
			{
				if(norvoTia.sdGeometry.sdMath.SegmentIntersectionParameters(pList[i], pList[i + 1], p0, p1, out a, out b))
				{
					dList.Add(b);
				}
			}
			if (pList.Count > 0 && (norvoTia.sdGeometry.sdMath.SegmentIntersectionParameters(pList[pList.Count - 1], pList[0], p0, p1, out a, out b)))
			{
				dList.Add(b);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void UpdateBounds()
		{
			// An empty list leaves the previously cached center and radius in place.
			if (pList.Count < 1)
			{
				return;
			}

			// Both corners start at the first point, so min ≤ max always holds and the else-if
			// loses nothing when a value raises the maximum.
			norvoTia.sdGeometry.Point3D p0 = pList[0], p1 = pList[0];
			for (int i = 1; i < pList.Count; i++)
			{
				if (p1.X < pList[i].X)
				{
					p1.X = pList[i].X;
				}
				else if (p0.X > pList[i].X)
				{
					p0.X = pList[i].X;
				}

				if (p1.Y < pList[i].Y)
				{
					p1.Y = pList[i].Y;
				}
				else if (p0.Y > pList[i].Y)
				{
					p0.Y = pList[i].Y;
				}
			}
			// Z is dropped, so the bounds form a circle around the XY box: points (0,0), (4,0) and
			// (4,3) give corners (0,0) and (4,3), center (2,1.5) and radius 2.5.
			p0.z = 0; p1.z = 0;
			boundsCenter = p0.midPoint(p1);
			boundsRadius = boundsCenter.Distance(p0);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual bool IsNear(norvoTia.sdGeometry.Point3D pt, double len)
		{
			// A strict comparison is used, so a distance exactly equal to len plus the radius
			// counts as not near.
			double res = boundsCenter.Distance(pt);
			if (res < (len + boundsRadius))
			{
				return true;
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void ExpandWindowBounds(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D min, norvoTia.External.Rendering.IRenderer render)
		{
			// Each point is first mapped to window coordinates by the renderer, and mak/min then
			// widen per axis including z; because of the else-if, both should start with min ≤
			// mak, for example seeded from a real point.
			for (int i = pList.Count, j = 0; j < i; j++)
			{
				norvoTia.sdGeometry.Point3D p = render.GetWindowPointEx(pList._array[j]);

				if (mak.x < p.x)
				{
					mak.x = p.x;
				}
				else if (min.x > p.x)
				{
					min.x = p.x;
				}

				if (mak.y < p.y)
				{
					mak.y = p.y;
				}
				else if (min.y > p.y)
				{
					min.y = p.y;
				}

				if (mak.z < p.z)
				{
					mak.z = p.z;
				}
				else if (min.z > p.z)
				{
					min.z = p.z;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void FindExtremePoints(OffsetTools.BoundsProbe mostLeft, OffsetTools.BoundsProbe mostRight, OffsetTools.BoundsProbe mostTop,
			OffsetTools.BoundsProbe mostBottom, norvoTia.External.Rendering.sdFrustum frus)
		{
			int i = pList.Count;
			double a = 0, b = 0;
			// The frustum gives each point two values: a ranks points from left (smallest) to
			// right (largest) and b from top (smallest) to bottom (largest); separate ifs let one
			// point update several probes.
			for (int j = 0; j < i; j++)
			{
				frus.GetFrustumZoomValue(ref pList._array[j], ref a, ref b);
				if (a < mostLeft.Distance)
				{
					mostLeft.Position = pList._array[j]; mostLeft.Distance = a;
				}
				if (a > mostRight.Distance)
				{
					mostRight.Position = pList._array[j]; mostRight.Distance = a;
				}
				if (b < mostTop.Distance)
				{
					mostTop.Position = pList._array[j]; mostTop.Distance = b;
				}
				if (b > mostBottom.Distance)
				{
					mostBottom.Position = pList._array[j]; mostBottom.Distance = b;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void ExpandBounds(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D min)
		{
			// The same per-axis widening is done in world coordinates, with the same min ≤ mak
			// expectation on entry.
			for (int i = 0; i < pList.Count; i++)
			{
				if (mak.x < pList[i].x)
				{
					mak.x = pList[i].x;
				}
				else if (min.x > pList[i].x)
				{
					min.x = pList[i].x;
				}

				if (mak.y < pList[i].y)
				{
					mak.y = pList[i].y;
				}
				else if (min.y > pList[i].y)
				{
					min.y = pList[i].y;
				}

				if (mak.z < pList[i].z)
				{
					mak.z = pList[i].z;
				}
				else if (min.z > pList[i].z)
				{
					min.z = pList[i].z;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void ExpandBounds(ref norvoTia.sdGeometry.Point3D mak, ref norvoTia.sdGeometry.Point3D min, norvoTia.sdGeometry.sdMatrix mat)
		{
			// A separate list built from pList is transformed, so the extents are measured in the
			// matrix's space while the hatch's own points stay as they are.
			norvoTia.sdGeometry.Point3DList list = new norvoTia.sdGeometry.Point3DList(pList);

			mat.TransFormPts(list, list.Count);

			for (int i = 0; i < list.Count; i++)
			{
				if (mak.x < list[i].x)
				{
					mak.x = list[i].x;
				}
				else if (min.x > list[i].x)
				{
					min.x = list[i].x;
				}

				if (mak.y < list[i].y)
				{
					mak.y = list[i].y;
				}
				else if (min.y > list[i].y)
				{
					min.y = list[i].y;
				}
				if (mak.z < list[i].z)
				{
					mak.z = list[i].z;
				}
				else if (min.z > list[i].z)
				{
					min.z = list[i].z;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void WriteDxf(System.IO.StreamWriter sw, Export.DxfWriter dw)
		{
			// Every subclass here overrides this; any edge type that does not override it throws
			// when written.
			throw new System.Exception();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal virtual void Transform(norvoTia.sdGeometry.sdMatrix matrix)
		{
			// The stored points are moved in place; subclasses that keep defining values override
			// this and regenerate their points instead.
			matrix.TransFormPts(pList, pList.Count);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ReleasePoints()
		{
			// Afterward pList is null, so a later call that reads it, such as PointCount or Draw,
			// throws a NullReferenceException; the null check lets a second call pass.
			if (pList != null)
			{
				pList.Clear();
			}
			pList = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static Hatch() {
			// This runs once before the type is first used; if Validate throws, the failure
			// surfaces as a TypeInitializationException and the type cannot be used.
			System.ComponentModel.LicenseManager.Validate(typeof(Hatch));
		}

	}
}
