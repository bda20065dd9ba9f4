/*
 * Groups direction vectors around a unit-length Center. Callers fill Samples, then call
 * UpdateCenter, which replaces Center with the normalized mean and empties Samples for the next
 * round. HasNearbySample reports whether any current sample lies within angle b of a given vector.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.sdGeometry;
namespace Clustering
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class PointCluster
	{
		public Point3D Center;

		public List<Point3D> Samples;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal PointCluster(Point3D a)
		{
			// Center gets a throwaway zero point before the argument; the argument is not
			// normalized here.
			Center = new Point3D(0.0, 0.0, 0.0);
			Samples = new List<Point3D>();
			Center = a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void UpdateCenter()
		{
			// With no samples the old Center is kept, which also avoids dividing by zero.
			if (Samples.Count == 0)
			{
				return;
			}
			Center = new Point3D(0.0, 0.0, 0.0);
			for (int i = 0; i < Samples.Count; i++)
			{
				Center.X += Samples[i].X;
				Center.Y += Samples[i].Y;
				Center.Z += Samples[i].Z;
			}
			// For example, samples (1,0,0) and (0,1,0) sum to (1,1,0) and average to (0.5,0.5,0),
			// which normalizes to about (0.707,0.707,0).
			Center /= Samples.Count;
			Center.Normalize();
			Samples.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool HasNearbySample(Point3D a, double b)
		{
			for (int i = 0; i < Samples.Count; i++)
			{
				if (sdMath.AngleBetweenVectors(Samples[i], a) < b)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PointCluster()
		{
			LicenseManager.Validate(typeof(PointCluster));
		}
	}
}
