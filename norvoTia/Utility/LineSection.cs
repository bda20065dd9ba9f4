using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.IO;

using norvoTia.Diagnostics;
using norvoTia.Objects;
using norvoTia.sdGeometry;


namespace norvoTia.Utility
{
	/// <summary>
	/// To represent a line section
	/// </summary>
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	public class LineSection
	{
		#region Variables
		internal int StartIndex;

		internal int mP1Index;

		internal int CachedStartIndex;

		internal int CachedCount;

		private double mBulge;

		private double mStartWidth;

		private double mEndWidth;

		internal sdLwPolyline polyline;
		#endregion


		#region Property
		/// <summary>
		/// To a double value specifying the bulge of the section
		/// </summary>
		public double Bulge
		{
			get { return mBulge; }
			set
			{
				mBulge = value;
				// Any change to the shape marks the owner for regeneration. With no owner the
				// value is only stored.
				if (polyline != null)
					polyline.needsRegen = true;
			}
		}

		/// <summary>
		/// To get or set a double value specifying the start width of a line section
		/// </summary>
		public double StartWidth
		{
			get { return mStartWidth; }
			set
			{
				mStartWidth = value;
				if (polyline != null)
					polyline.needsRegen = true;
			}
		}

		/// <summary>
		/// To get or set a double value specifying the end width of a line section
		/// </summary>
		public double EndWidth
		{
			get { return mEndWidth; }
			set
			{
				mEndWidth = value;
				if (polyline != null)
					polyline.needsRegen = true;
			}
		}

		/// <summary>
		/// To get the start vertex of the section
		/// </summary>
		internal Point3D StartVertex() { return polyline.VertexList[StartIndex]; }

		/// <summary>
		/// To get the end vertex of the section
		/// </summary>
		internal Point3D EndVertex() { return polyline.VertexList[mP1Index]; }
		#endregion


		#region constructor
		static LineSection()
		{
			LicenseManager.Validate(typeof(LineSection));
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <exclude />
		internal LineSection()
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sWidth">start width</param>
		/// <param name="eWidth">end width</param>
		/// <param name="b">bulge</param>
		public LineSection(double sWidth, double eWidth, double b)
		{
			StartWidth = sWidth;
			EndWidth = eWidth;
			// The bulge is set through its field, so only the width setters touch needsRegen here.
			mBulge = b;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="p">owning polyline</param>
		/// <param name="i1">start vertex index</param>
		/// <param name="i2">end vertex index</param>
		/// <param name="sWidth">start width</param>
		/// <param name="eWidth">end width</param>
		/// <param name="b">bulge</param>
		internal LineSection(sdLwPolyline p, int i1, int i2, double sWidth, double eWidth, double b)
		{
			polyline = p;
			StartIndex = i1;
			mP1Index = i2;
			StartWidth = sWidth;
			EndWidth = eWidth;
			mBulge = b;
		}
		#endregion


		#region Public methods
		/// <summary>
		/// To set the parameters of the line section
		/// </summary>
		/// <param name="sWidth">start width</param>
		/// <param name="eWidth">end width</param>
		/// <param name="b">bulge</param>
		public void SetValue(double sWidth, double eWidth, double b)
		{
			StartWidth = sWidth;
			EndWidth = eWidth;
			mBulge = b;

			if (polyline != null)
				polyline.needsRegen = true;
		}

		/// <summary>
		/// To write a line section to a stream
		/// </summary>
		/// <param name="stream"></param>
		internal void Save(BinaryWriter stream)
		{
			int version = 1;

			// Every field is written as a version tag followed by a fixed order, and ReadVersion1
			// must read the same order. Indices and counts are narrowed to short, so values above
			// 32767 do not round-trip.
			stream.Write((short)version);

			stream.Write((short)StartIndex);
			stream.Write((short)mP1Index);
			stream.Write((double)Bulge);

			stream.Write((double)StartWidth);
			stream.Write((double)EndWidth);

			stream.Write((short)CachedStartIndex);
			stream.Write((short)CachedCount);
		}

		/// <summary>
		/// To read a line section from a stream
		/// </summary>
		/// <param name="stream"></param>
		internal void Load(BinaryReader stream)
		{
			int version = stream.ReadInt16();
			switch (version)
			{
				case 1:
					ReadVersion1(stream);
					break;

				// Any version other than 1 is rejected before any field is read.
				default:
					throw (new Exception("Invalid section information"));
			}
		}

		/// <summary>
		/// To read a version 1 line section information
		/// </summary>
		/// <param name="stream"></param>
		void ReadVersion1(BinaryReader stream)
		{
			StartIndex = stream.ReadInt16();
			mP1Index = stream.ReadInt16();
			Bulge = stream.ReadDouble();

			StartWidth = stream.ReadDouble();
			EndWidth = stream.ReadDouble();

			CachedStartIndex = stream.ReadInt16();
			CachedCount = stream.ReadInt16();
		}

		/// <summary>
		/// To get a value indicating whether the line has no width
		/// </summary>
		internal bool HasZeroWidth()
		{
			// This needs an owning polyline, because the global width is checked as well as the
			// section widths.
			if ((StartWidth == 0) && (EndWidth == 0) && (polyline.GlobalWidth == 0))
				return true;
			else
				return false;
		}

		/// <summary>
		/// To tesselate the beginning and end point of the 2D polyline
		/// </summary>
		/// <param name="z"></param>
		internal Point3D[] GetSegmentPoints(double z)
		{
			Point3D[] pts;

			// An end index past the vertex list means the section has no drawable points.
			if (mP1Index >= polyline.VertexList.Count)
				return null;

			if (Bulge == 0)
			{
				pts = new Point3D[2];

				pts[0] = StartVertex();
				pts[1] = EndVertex();

				// This records where the caller will append these points, so it must run before
				// they are added to RenderPoints. CollectCachedPoints later reads them back from
				// that position.
				CachedStartIndex = polyline.RenderPoints.Count;
				CachedCount = 2;

				return pts;
			}
			// Circular arc
			else
			{
				// With coincident ends no arc can be formed, so nothing is returned.
				if (StartVertex().Equal(EndVertex(), 0.0001))
					return null;

				// Only the arc points get the elevation added. The straight branch returns the
				// vertices as they are.
				pts = sdMath.ArcThroughTwoPoints(StartVertex(), EndVertex(), Bulge, sdLwPolyline.ClassVersion);

				for (int i = 0; i < pts.Length; i++)
					pts[i].z += z;

				int j = 0;
				// Each consecutive pair of arc points becomes its own two-point segment, so the
				// result can be drawn as a line list. For example, 5 arc points give 4 segments
				// and 8 points.
				Point3D[] pts1 = new Point3D[(pts.Length - 1) * 2];
				for (int i = 0; i < pts.Length - 1; i++)
				{
					pts1[j++] = pts[i];
					pts1[j++] = pts[i + 1];
				}

				CachedStartIndex = polyline.RenderPoints.Count;
				CachedCount = pts1.Length;

				return pts1;
			}
		}

		/// <summary>
		/// To get the number of points of the width polygon of the section
		/// </summary>
		internal int GetPointCount()
		{
			// A section has a polygon if any of its widths is non-zero. For an arc this is 4
			// points for each of the ClassVersion - 1 quads.
			if ((StartWidth != 0) || (EndWidth != 0) || (polyline.GlobalWidth != 0))
			{
				if (Bulge == 0)
					return 4;
				else
					return (4 * (sdLwPolyline.ClassVersion - 1));
			}
			else
				return 0;
		}

		/// <summary>
		/// To tesselate the 2D polyline joint corners
		/// </summary>
		/// <param name="z"></param>
		internal Point3D[] GetWidthPolygon(double z)
		{
			if (mP1Index >= polyline.VertexList.Count)
				return null;

			Point3D[] facets = null;
			if (Bulge == 0)
			{
				Line2D ln = new Line2D(new Point2D(StartVertex().x, StartVertex().y), new Point2D(EndVertex().x, EndVertex().y));

				Point2D[] vertex = new Point2D[4];

				// A global width replaces both section widths. If the global width is negative,
				// the outline collapses to the centre line.
				if (polyline.GlobalWidth != 0)
				{
					if (polyline.GlobalWidth > 0)
					{
						vertex[0] = ln.PerpendicularPoint(polyline.GlobalWidth / 2, true) + ln.Start;
						vertex[1] = ln.PerpendicularPoint(polyline.GlobalWidth / 2, false) + ln.Start;
					}
					else
					{
						vertex[0] = new Point2D(StartVertex().x, StartVertex().y);
						vertex[1] = new Point2D(StartVertex().x, StartVertex().y);
					}

					if (polyline.GlobalWidth > 0)
					{
						vertex[2] = ln.PerpendicularPoint(polyline.GlobalWidth / 2, false) + ln.End;
						vertex[3] = ln.PerpendicularPoint(polyline.GlobalWidth / 2, true) + ln.End;
					}
					else
					{
						vertex[2] = new Point2D(EndVertex().x, EndVertex().y);
						vertex[3] = new Point2D(EndVertex().x, EndVertex().y);
					}
				}
				else
				{

					if (StartWidth > 0)
					{
						vertex[0] = ln.PerpendicularPoint(StartWidth / 2, true) + ln.Start;
						vertex[1] = ln.PerpendicularPoint(StartWidth / 2, false) + ln.Start;
					}
					else
					{
						vertex[0] = new Point2D(StartVertex().x, StartVertex().y);
						vertex[1] = new Point2D(StartVertex().x, StartVertex().y);
					}

					if (EndWidth > 0)
					{
						vertex[2] = ln.PerpendicularPoint(EndWidth / 2, false) + ln.End;
						vertex[3] = ln.PerpendicularPoint(EndWidth / 2, true) + ln.End;
					}
					else
					{
						vertex[2] = new Point2D(EndVertex().x, EndVertex().y);
						vertex[3] = new Point2D(EndVertex().x, EndVertex().y);
					}
				}

				facets = new Point3D[4];

				for (int i = 0; i < 4; i++)
					facets[i] = new Point3D(vertex[i].x, vertex[i].y, z);


				// The width polygon is cached in ExtensionPoints, not RenderPoints.
				// CollectCachedPoints picks the list based on HasZeroWidth for this reason.
				CachedStartIndex = polyline.ExtensionPoints.Count;
				CachedCount = 4;

				return facets;
			}
			else
			{
				if (StartVertex().Equal(EndVertex(), 0.00000001))
					return null;

				int subSegments = sdLwPolyline.ClassVersion;
				Point3D[] origFacets = sdMath.ArcThroughTwoPoints(StartVertex(), EndVertex(), Bulge, subSegments);
				Point3D[] adjFacets = new Point3D[origFacets.Length];

				int itemIndex = 0;
				// For a negative bulge the arc points are reversed, so every quad is built in the
				// same direction of travel.
				if (Bulge < 0)
				{
					for (int i = origFacets.Length - 1; i >= 0; --i)
						adjFacets[itemIndex++] = origFacets[i];
				}
				else
					adjFacets = origFacets;

				itemIndex = 0;
				// This holds 4 points per sub-segment, which matches the count GetPointCount
				// reports for an arc section.
				facets = new Point3D[(subSegments - 1) * 4];
				Point3DList pts1 = new Point3DList();
				double w0 = this.StartWidth / 2;
				// The width change is spread evenly over the quads. For example, with
				// ClassVersion 8, StartWidth 2 and EndWidth 4, w0 starts at 1 and dw is (4-2)/2/7,
				// about 0.143.
				double dw = (this.EndWidth - this.StartWidth) / 2 / (subSegments - 1);

				// A non-zero global width overrides the per-section widths and keeps the width
				// constant along the arc.
				if (polyline.GlobalWidth != 0)
				{
					w0 = polyline.GlobalWidth / 2;
					dw = 0;
				}

				if (Bulge > 0)
				{
					for (int i = 0; i < (adjFacets.Length - 1); ++i)
					{
						Point3D[] tPts = MakeQuad(adjFacets[i], adjFacets[i + 1], w0, (w0 + dw), z);
						pts1.AddRange(tPts);
						// The end corner of the previous quad is moved onto the start corner of
						// this quad, which closes the gap at each bend on the outer side. Index
						// (i-1)*4+2 is the previous quad's third point.
						if (i > 0)
							pts1[(i - 1) * 4 + 2] = tPts[1];
						w0 += dw;
					}
				}
				else
				{
					for (int i = 0; i < (adjFacets.Length - 1); ++i)
					{
						Point3D[] tPts = MakeQuad(adjFacets[i], adjFacets[i + 1], w0, (w0 + dw), z);
						pts1.AddRange(tPts);
						if (i > 0)
							pts1[(i - 1) * 4 + 3] = tPts[0];
						w0 += dw;
					}
				}
				pts1.CopyTo(facets);

				CachedStartIndex = polyline.ExtensionPoints.Count;
				CachedCount = pts1.Count;

				return facets;
			}
		}

		/// <summary>
		/// To append the patterned outline of the section to the given lists
		/// </summary>
		internal void AppendOutline(double z, double[] mat, Point3DList p, Point3DList vl)
		{
			if (mP1Index >= polyline.VertexList.Count)
				return;

			Point3DList pts = null;
			if (Bulge == 0)
			{
				pts = new Point3DList();
				pts.Add(StartVertex());
				pts.Add(EndVertex());

				Point3DList pout = new Point3DList();
				Point3DList vlout = new Point3DList();
				sdMath.GenerateDashedLineSegments(mat, pts, false, pout,
						vlout, this.StartWidth / 2, this.EndWidth / 2, z);

				// If the output has the same count as the input, no dashes were produced, so
				// nothing is appended.
				if (pout.Count == pts.Count)
					return;

				p.AddRange(pout);
				vl.AddRange(vlout);
			}
			else
			{
				if (StartVertex().Equal(EndVertex(), 0.0001))
					return;
				int subSegments = sdLwPolyline.ClassVersion;
				Point3D[] origFacets = sdMath.ArcThroughTwoPoints(StartVertex(), EndVertex(), Bulge, subSegments);
				Point3D[] adjFacets = new Point3D[origFacets.Length];

				int itemIndex = 0;
				if (Bulge < 0)
				{
					for (int i = origFacets.Length - 1; i >= 0; --i)
						adjFacets[itemIndex++] = origFacets[i];
				}
				else
					adjFacets = origFacets;

				Point3DList pout = new Point3DList();
				Point3DList vlout = new Point3DList();
				sdMath.GenerateDashedLineSegments(mat, new Point3DList(adjFacets), false, pout,
						vlout, this.StartWidth / 2, this.EndWidth / 2, z);

				if (pout.Count == adjFacets.Length)
					return;

				p.AddRange(pout);
				vl.AddRange(vlout);
			}
		}

		/// <summary>
		/// To build a long triangles trip
		/// </summary>
		/// <param name="p0">Start point</param>
		/// <param name="p1">End point</param>
		/// <param name="w0">Start width</param>
		/// <param name="w1">End width</param>
		/// <param name="z">Elevation</param>
		internal Point3D[] MakeQuad(Point3D p0, Point3D p1, double w0, double w1, double z)
		{
			Line2D ln = new Line2D(new Point2D(p0.x, p0.y), new Point2D(p1.x, p1.y));

			// Corners go start-left, start-right, end-right, end-left, so the four points run
			// around the quad in order. A width of zero or less collapses that end to the centre
			// point.
			Point2D[] vertex = new Point2D[4];

			Point3D[] facets = null;

			if (w0 > 0)
			{
				vertex[0] = ln.PerpendicularPoint(w0, true) + ln.Start;
				vertex[1] = ln.PerpendicularPoint(w0, false) + ln.Start;
			}
			else
			{
				vertex[0] = new Point2D(p0.x, p0.y);
				vertex[1] = new Point2D(p0.x, p0.y);
			}

			if (w1 > 0)
			{
				vertex[2] = ln.PerpendicularPoint(w1, false) + ln.End;
				vertex[3] = ln.PerpendicularPoint(w1, true) + ln.End;
			}
			else
			{
				vertex[2] = new Point2D(p1.x, p1.y);
				vertex[3] = new Point2D(p1.x, p1.y);
			}
			facets = new Point3D[4];

			for (int i = 0; i < 4; i++)
				facets[i] = new Point3D(vertex[i].x, vertex[i].y, z);

			return facets;
		}


		/// <summary>
		/// To collect the cached points of the section
		/// </summary>
		/// <param name="p3"></param>
		internal void CollectCachedPoints(Point3DList p3)
		{
			try
			{
				if (CachedCount == 0)
					return;

				if (CachedStartIndex >= polyline.RenderPoints.Count)
					return;

				// This branch must match the list that the cached indices were taken from:
				// RenderPoints for zero-width sections and ExtensionPoints for wide ones.
				if (HasZeroWidth())
				{
					if (Bulge == 0)
					{
						p3.Add(polyline.RenderPoints[CachedStartIndex]);
						p3.Add(polyline.RenderPoints[CachedStartIndex + 1]);
					}
					else
					{
						p3.Add(polyline.RenderPoints[CachedStartIndex]);
						p3.Add(polyline.RenderPoints[CachedStartIndex + CachedCount - 1]);
					}
				}
				else
				{
					if (Bulge == 0)
					{
						p3.Add(polyline.ExtensionPoints[CachedStartIndex]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + 1]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + 2]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + 3]);
					}
					else
					{
						p3.Add(polyline.ExtensionPoints[CachedStartIndex]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + 1]);
						// For an arc the points are the two start corners, a point near the middle
						// of the strip, and the two end corners.
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + CachedCount / 2]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + CachedCount - 1]);
						p3.Add(polyline.ExtensionPoints[CachedStartIndex + CachedCount - 2]);
					}
				}
			}
			catch (Exception e)
			{
				new BugLogger(e);
			}
		}

		/// <summary>
		/// To detach the section from its polyline
		/// </summary>
		/// <param name="context"></param>
		internal void Detach(bool context)
		{
			polyline = null;
		}
		#endregion
	}
}
