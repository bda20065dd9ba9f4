using System.Collections.Generic;
using norvoTia.sdGeometry;

namespace Hull
{
	/// <summary>
	/// Smoothing groups of the face normals meeting at one vertex. The normals of the adjacent
	/// faces are added with the smoothing angle (degrees); Build merges each normal into the
	/// first group whose normal lies within that angle, so faces meeting at a soft edge share one
	/// averaged normal and a crease keeps separate normals.
	/// </summary>
	internal class HullBuilder
	{
		/// <summary>
		/// One added face normal and the smoothing angle it was added with.
		/// </summary>
		internal class NormalEntry
		{
			/// <summary>Unit face normal.</summary>
			internal Point3D Normal;
			internal double Angle;
		}

		/// <summary>
		/// One smoothing group: the normalized sum of its member normals.
		/// </summary>
		internal class NormalGroup
		{
			internal Point3D Normal;
			internal Point3D Sum;
			internal int Count;
		}

		private readonly List<NormalEntry> entries = new List<NormalEntry>();

		internal List<NormalGroup> NormalGroups = new List<NormalGroup>();

		/// <summary>The added face normals.</summary>
		internal List<NormalEntry> Normals
		{
			get { return entries; }
		}

		/// <summary>
		/// Adds a face normal with the smoothing angle in degrees. A zero normal is ignored.
		/// </summary>
		internal void Add(Point3D normal, double angle)
		{
			if (normal.Length() == 0)
			{
				return;
			}
			Point3D n = normal;
			n.Normalize();
			NormalEntry entry = new NormalEntry();
			entry.Normal = n;
			entry.Angle = angle;
			entries.Add(entry);
		}

		/// <summary>
		/// Rebuilds NormalGroups from the added normals.
		/// </summary>
		internal void Build()
		{
			NormalGroups.Clear();
			for (int i = 0; i < entries.Count; i++)
			{
				NormalEntry e = entries[i];
				NormalGroup target = null;
				for (int k = 0; k < NormalGroups.Count; k++)
				{
					if (sdMath.AngleBetweenVectors(NormalGroups[k].Normal, e.Normal) < e.Angle)
					{
						target = NormalGroups[k];
						break;
					}
				}
				if (target == null)
				{
					target = new NormalGroup();
					target.Sum = new Point3D(0, 0, 0);
					NormalGroups.Add(target);
				}
				target.Sum = target.Sum + e.Normal;
				target.Count++;
				Point3D avg = target.Sum;
				// Opposite normals can cancel out; the group then keeps its last member's normal.
				if (avg.Length() > 0)
				{
					avg.Normalize();
					target.Normal = avg;
				}
				else
				{
					target.Normal = e.Normal;
				}
			}
		}
	}
}
