/*
 * Holds an axis-aligned box as two exact rational corners, MinCorner and MaxCorner, and derives
 * sizes, corners, centre and containment from them. The Fit methods overwrite both corners with
 * the bounds of a point list. Expand and Scale return new boxes and leave this one unchanged.
 * Several helpers work only in XY and give a z of 0. The static constructor validates the license
 * before first use.
 */
using norvoTia.sdGeometry;
using Mathematics.RationalNumbers;
using System;
using System.ComponentModel;
using System.IO;

namespace RationalBounds
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class RationalBox
	{
		public norvoTia.sdGeometry.Point3DRat MaxCorner;
		public norvoTia.sdGeometry.Point3DRat MinCorner;

		static RationalBox()
		{
			LicenseManager.Validate(typeof(RationalBox));
		}

		/// <summary>
		/// Largest absolute side length over the three axes; corners (4,1,2) and (1,3,0) give sides
		/// 3, 2 and 2, so the result is 3.
		/// </summary>
		public Rational GetMaxExtent()
		{
			Rational result = (Rational)0;
			result = Rational.Max(Rational.Abs(MaxCorner.x - MinCorner.x), result);
			result = Rational.Max(Rational.Abs(MaxCorner.y - MinCorner.y), result);
			result = Rational.Max(Rational.Abs(MaxCorner.z - MinCorner.z), result);
			return result;
		}

		public RationalBox()
		{
			MaxCorner = new norvoTia.sdGeometry.Point3DRat((Rational)0, (Rational)0, (Rational)0);
			MinCorner = new norvoTia.sdGeometry.Point3DRat((Rational)0, (Rational)0, (Rational)0);
		}

		public RationalBox(norvoTia.sdGeometry.Point3DRat pr1, norvoTia.sdGeometry.Point3DRat pr2)
		{
			MaxCorner = new norvoTia.sdGeometry.Point3DRat((Rational)0, (Rational)0, (Rational)0);
			MinCorner = new norvoTia.sdGeometry.Point3DRat((Rational)0, (Rational)0, (Rational)0);
			MaxCorner = pr1;
			MinCorner = pr2;
		}

		public norvoTia.sdGeometry.Point3DRat GetMaxCornerXY()
		{
			return new norvoTia.sdGeometry.Point3DRat(MaxCorner.X, MaxCorner.Y, (Rational)0);
		}

		public norvoTia.sdGeometry.Point3DRat GetMinCornerXY()
		{
			return new norvoTia.sdGeometry.Point3DRat(MinCorner.X, MinCorner.Y, (Rational)0);
		}

		public norvoTia.sdGeometry.Point3DRat GetMinXMaxYCorner()
		{
			return new norvoTia.sdGeometry.Point3DRat(MinCorner.X, MaxCorner.Y, (Rational)0);
		}

		public norvoTia.sdGeometry.Point3DRat GetMaxXMinYCorner()
		{
			return new norvoTia.sdGeometry.Point3DRat(MaxCorner.X, MinCorner.Y, (Rational)0);
		}

		/// <summary>
		/// XY area only; Abs in both factors keeps it non-negative whichever corner is larger.
		/// </summary>
		public Rational GetArea()
		{
			return GetHeight() * GetWidth();
		}

		/// <summary>
		/// Order is min, (maxX,minY), max, (minX,maxY), which runs round the rectangle; MinCorner
		/// and MaxCorner keep their z while the other two corners have z 0.
		/// </summary>
		public norvoTia.sdGeometry.Point3DRatList GetCorners()
		{
			norvoTia.sdGeometry.Point3DRatList point3DRatList = new norvoTia.sdGeometry.Point3DRatList();
			point3DRatList.Add(MinCorner);
			point3DRatList.Add(new norvoTia.sdGeometry.Point3DRat(MaxCorner.x, MinCorner.y, (Rational)0));
			point3DRatList.Add(MaxCorner);
			point3DRatList.Add(new norvoTia.sdGeometry.Point3DRat(MinCorner.x, MaxCorner.y, (Rational)0));
			return point3DRatList;
		}

		/// <summary>
		/// Strict comparisons exclude the edges, and z is ignored: with corners (0,0) and (4,4),
		/// the point (2,2) is inside but (0,2) is not.
		/// </summary>
		public bool ContainsPoint(norvoTia.sdGeometry.Point3DRat point)
		{
			return point.x > MinCorner.x
				&& point.x < MaxCorner.x
				&& point.y > MinCorner.y
				&& point.y < MaxCorner.y;
		}

		public norvoTia.sdGeometry.Point3DRat GetCenter()
		{
			return MaxCorner.midPoint(MinCorner);
		}

		public Rational GetHeight()
		{
			return Rational.Abs(MaxCorner.Y - MinCorner.Y);
		}

		public Rational GetWidth()
		{
			return Rational.Abs(MaxCorner.X - MinCorner.X);
		}

		public Rational GetDepth()
		{
			return Rational.Abs(MaxCorner.Z - MinCorner.Z);
		}

		public void Translate(norvoTia.sdGeometry.Point3DRat pr)
		{
			MaxCorner += pr;
			MinCorner += pr;
		}

		internal virtual void Serialize(BinaryWriter bw)
		{
			int value = 1;
			bw.Write(value);
		}

		internal virtual void Deserialize(BinaryReader br)
		{
			// Accepts only the version tag 1 that Serialize writes; any other value throws.
			int num = br.ReadInt32();
			if (num == 1)
			{
				ReadBody(br);
				return;
			}
			throw new Exception(Resources.StringTable.GetString2(16));
		}

		internal void ReadBody(BinaryReader br)
		{
		}

		public void FitToPoints(norvoTia.sdGeometry.Point3DRatList points)
		{
			FitToPointRange(points, points.Count);
		}

		/// <summary>
		/// Only the first count points are scanned, beginning from points[0]; an empty list returns
		/// and leaves the corners unchanged.
		/// </summary>
		public void FitToPointRange(norvoTia.sdGeometry.Point3DRatList points, int count)
		{
			if (points.Count == 0)
			{
				return;
			}
			MaxCorner = points[0];
			MinCorner = points[0];
			for (int i = 1; i < count; i++)
			{
				// The else branch is enough because a value above the current maximum cannot also
				// be below the minimum.
				if (MaxCorner.x < points[i].x)
				{
					MaxCorner.x = points[i].x;
				}
				else if (MinCorner.x > points[i].x)
				{
					MinCorner.x = points[i].x;
				}
				if (MaxCorner.y < points[i].y)
				{
					MaxCorner.y = points[i].y;
				}
				else if (MinCorner.y > points[i].y)
				{
					MinCorner.y = points[i].y;
				}
				if (MaxCorner.z < points[i].z)
				{
					MaxCorner.z = points[i].z;
				}
				else if (MinCorner.z > points[i].z)
				{
					MinCorner.z = points[i].z;
				}
			}
		}

		/// <summary>
		/// Reads points[0] with no empty-list check; z on both corners stays as points[0].z.
		/// </summary>
		public void FitToPoints2D(norvoTia.sdGeometry.Point3DRatList points, int count)
		{
			MaxCorner = points[0];
			MinCorner = points[0];
			for (int i = 1; i < count; i++)
			{
				if (MaxCorner.x < points[i].x)
				{
					MaxCorner.x = points[i].x;
				}
				else if (MinCorner.x > points[i].x)
				{
					MinCorner.x = points[i].x;
				}
				if (MaxCorner.y < points[i].y)
				{
					MaxCorner.y = points[i].y;
				}
				else if (MinCorner.y > points[i].y)
				{
					MinCorner.y = points[i].y;
				}
			}
		}

		/// <summary>
		/// Ignores the current size and returns a square with half-side distance around the centre
		/// at z 0; centre (5,5) with distance 2 gives (3,3) to (7,7).
		/// </summary>
		public RationalBox Expand(double distance)
		{
			RationalBox result = new RationalBox();
			result.MinCorner = MinCorner;
			result.MaxCorner = MaxCorner;
			norvoTia.sdGeometry.Point3DRat point3DRat = GetCenter();
			result.MinCorner = new norvoTia.sdGeometry.Point3DRat(point3DRat.x - (Rational)distance, point3DRat.y - (Rational)distance, (Rational)0);
			result.MaxCorner = new norvoTia.sdGeometry.Point3DRat(point3DRat.x + (Rational)distance, point3DRat.y + (Rational)distance, (Rational)0);
			return result;
		}

		public RationalBox Scale(double factor)
		{
			RationalBox result = new RationalBox();
			result.MinCorner = MinCorner;
			result.MaxCorner = MaxCorner;
			norvoTia.sdGeometry.Point3DRat point3DRat = GetCenter();
			norvoTia.sdGeometry.sdMatrixRat sdMatrixRat = new norvoTia.sdGeometry.sdMatrixRat();
			sdMatrixRat.SetIdentity();
			// Both corners go through one matrix that scales by factor in all axes, with the box
			// centre as the fourth argument.
			sdMatrixRat.Scale(factor, factor, factor, point3DRat.To3D);
			sdMatrixRat.TransFormPts(ref result.MinCorner);
			sdMatrixRat.TransFormPts(ref result.MaxCorner);
			return result;
		}
	}
}
