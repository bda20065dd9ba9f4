/*
 * Clips one 3D segment against the inclusive window [RangeStart, RangeEnd], given two length
 * values a caller passes for the segment's ends. Clip returns a new point list and ClipInto
 * appends to the caller's list, and both choose among the same cases in the same order. They share
 * the PastEnd flag, so once one call sees both values past the window, later calls on either
 * method add nothing.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
namespace Drawing.Clipping
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class LineClipper3D
	{
		public Line3D Segment;
		public double RangeStart;
		public double RangeEnd;
		/// <summary>
		/// Set only when both inputs exceed RangeEnd and never cleared in this class.
		/// </summary>
		public bool PastEnd = false;
		/// <summary>
		/// Read once in the constructor. Every parameter below divides by it, so a zero length
		/// gives non-finite values.
		/// </summary>
		public double SegmentLength;
		#region c


		[MethodImpl(MethodImplOptions.NoInlining)]
		public LineClipper3D(Line3D line, double l0, double l1)
		{
			this.Segment = line;
			this.RangeStart = l0;
			this.RangeEnd = l1;
			this.SegmentLength = Segment.Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LineClipper3D()
		{
			// LicenseManager.Validate throws LicenseException when no valid license is granted,
			// which makes the type unusable.
			LicenseManager.Validate(typeof(LineClipper3D));
		}


		#endregion

		#region api

		#region Clear
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Release()
		{
			this.Segment = null;
		}

		#endregion
		#region Contain
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsInRange(double length)
		{
			// Both bounds are inclusive, so values equal to RangeStart or RangeEnd count as
			// inside.
			if (length >= RangeStart && length <= RangeEnd)
			{
				return true;
			}

			return false;
		}


		#endregion
		#region Divide
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Point3DList Clip(double previousLength, double Length)
		{
			Point3DList ptList = new Point3DList();
			// Returns null here, unlike the empty list that the other rejecting cases return.
			if (PastEnd)
			{
				return null;
			}

			if (previousLength < this.RangeStart && Length < this.RangeStart)
			{
				return ptList;
			}

			if (previousLength > this.RangeEnd && Length > this.RangeEnd)
			{
				this.PastEnd = true;
				return ptList;
			}

			// The segment spans the whole window, so both endpoints are kept as they are.
			if (previousLength < this.RangeStart && Length > this.RangeEnd)
			{
				ptList.Add(Segment.Start);
				ptList.Add(Segment.End);
				return ptList;
			}

			if (previousLength < RangeStart && IsInRange(Length))
			{
				ptList.Add(Segment.Start);

				// For example, with RangeStart 2, Length 5 and SegmentLength 4, this gives (5-2)/4
				// = 0.75 for GetPoint.
				double pStep = (Length - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(pStep);
				ptList.Add(pt);

				return ptList;
			}

			if (IsInRange(previousLength) && Length > RangeEnd)
			{
				double po = (previousLength - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(po);
				ptList.Add(pt);
				ptList.Add(Segment.End);


				return ptList;
			}

			if (IsInRange(previousLength) && IsInRange(Length))
			{
				double po = (previousLength - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(po);
				ptList.Add(pt);
				double po2 = (Length - RangeStart) / SegmentLength;
				Point3D pt2 = Segment.GetPoint(po2);
				ptList.Add(pt2);
				return ptList;
			}

			// Reached when no case matches, for example a previousLength in range with Length
			// below RangeStart.
			return ptList;
		}

		#endregion

		#region ClipInto
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClipInto(double pd, double d, Point3DList points)
		{
			// Uses the same cases as Clip, but adds no points where Clip would return null or an
			// empty list.
			if (PastEnd)
			{
				return ;
			}

			if (pd < this.RangeStart && d < this.RangeStart)
			{
				return ;
			}

			if (pd > RangeEnd && d > RangeEnd)
			{
				PastEnd = true;
				return ;
			}

			if (pd < RangeStart && d > RangeEnd)
			{
				points.Add(Segment.Start);
				points.Add(Segment.End);
				return ;
			}

			if (pd < RangeStart && IsInRange(d))
			{
				points.Add(Segment.Start);

				double pStep = (d - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(pStep);
				points.Add(pt);
				return ;
			}

			if (IsInRange(pd) && d > RangeEnd)
			{
				double po = (pd - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(po);
				points.Add(pt);
				points.Add(Segment.End);

				return ;
			}

			if (IsInRange(pd) && IsInRange(d))
			{
				double po = (pd - RangeStart) / SegmentLength;
				Point3D pt = Segment.GetPoint(po);
				points.Add(pt);
				double po2 = (d - RangeStart) / SegmentLength;
				Point3D pt2 = Segment.GetPoint(po2);
				points.Add(pt2);
			}
		}

		#endregion
		#endregion
	}
}
