using System.Collections.Generic;
using norvoTia.sdGeometry;

namespace FontGlyphs
{
	/// <summary>
	/// Points traced by a vector-font glyph or string, kept for measuring: the bounds, the
	/// extents and the right end of the text.
	/// </summary>
	internal class GlyphPath : List<Point3D>
	{
		/// <summary>
		/// Lowest x, y and z of the points; the origin for an empty path.
		/// </summary>
		internal Point3D GetMin()
		{
			if (Count == 0)
			{
				return default(Point3D);
			}
			Point3D min = this[0];
			for (int i = 1; i < Count; i++)
			{
				Point3D p = this[i];
				if (p.x < min.x) min.x = p.x;
				if (p.y < min.y) min.y = p.y;
				if (p.z < min.z) min.z = p.z;
			}
			return min;
		}

		/// <summary>
		/// Highest x, y and z of the points; the origin for an empty path.
		/// </summary>
		internal Point3D GetMax()
		{
			if (Count == 0)
			{
				return default(Point3D);
			}
			Point3D max = this[0];
			for (int i = 1; i < Count; i++)
			{
				Point3D p = this[i];
				if (p.x > max.x) max.x = p.x;
				if (p.y > max.y) max.y = p.y;
				if (p.z > max.z) max.z = p.z;
			}
			return max;
		}

		internal double GetWidth()
		{
			return GetMax().x - GetMin().x;
		}

		internal double GetHeight()
		{
			return GetMax().y - GetMin().y;
		}

		/// <summary>
		/// Vertical extent of the points, from the lowest to the highest.
		/// </summary>
		internal double GetExtent()
		{
			return GetHeight();
		}

		/// <summary>
		/// Right end of the path: its highest x.
		/// </summary>
		internal double GetRight()
		{
			return GetMax().x;
		}

		/// <summary>
		/// Adds a horizontal rule (underline or overline) at end.y from the left end of the path
		/// to end.x.
		/// </summary>
		internal void AddRuleTo(Point3D end)
		{
			double left = GetMin().x;
			Add(new Point3D(left, end.y, end.z));
			Add(end);
		}
	}
}
