/*
 * Holds a polygon with a numeric measure and anchor point, and compares records by measure and
 * outline.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;

[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
internal class PolygonRecord
{
	public double Measure;

	public Point2D Anchor;

	public Polygon Outline;

	public bool IsEnabled;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public PolygonRecord(double measure, Point2D anchor, Polygon outline)
	{
		this.Measure = measure;
		this.Anchor = anchor;
		this.Outline = outline;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsEqualTo(PolygonRecord other)
	{
		// Measures within one millionth count as equal, so 2.0000005 matches 2.0; Anchor and
		// IsEnabled are ignored.
		double tolerance = 1E-06;
		bool result;
		if (System.Math.Abs(other.Measure - this.Measure) > tolerance)
		{
			result = false;
		}
		else
		{
			result = other.Outline.IsEqual(this.Outline);
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static PolygonRecord()
	{
		// Runs once before the type is first used; Validate throws LicenseException when no valid
		// license is granted.
		LicenseManager.Validate(typeof(PolygonRecord));
	}
}
