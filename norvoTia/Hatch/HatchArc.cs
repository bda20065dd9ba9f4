/*
 * Represents a circular arc edge by its center, radius, start and end angles and a direction flag,
 * and derives the base point list from these values. RebuildPoints turns the values into generated
 * points, reversed for clockwise arcs, and Transform moves the center, scales the radius and then
 * rebuilds. Serialization and DXF output write only the defining values, so after Deserialize the
 * point list is empty until RebuildPoints is called.
 */
namespace norvoTia.Hatch {
	[System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public class HatchArc : Hatch
	{
		internal int SegmentCount;
		public norvoTia.sdGeometry.Point3D center;
		private double radius;
		private double startAngle;
		private double endAngle;
		private bool counterClockWise;

		public double Radius
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return radius;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				radius = value;
			}
		}

		public double StartAngle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return startAngle;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				startAngle = value;
			}
		}

		public double EndAngle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return endAngle;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				endAngle = value;
			}
		}

		public bool counterClockWiseFlag
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return counterClockWise;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				counterClockWise = value;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HatchArc()
		{
			// This value is passed to the point generator on every rebuild.
			SegmentCount = 30;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override Hatch Clone()
		{
			HatchArc h = new HatchArc();
			h.center = center;
			h.Radius = Radius;
			h.StartAngle = StartAngle;
			h.EndAngle = EndAngle;
			h.counterClockWiseFlag = counterClockWiseFlag;
			// The current points are added to the clone's list, so the clone can be drawn without
			// a rebuild.
			h.pList.AddRange(pList);
			return h;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void Transform(norvoTia.sdGeometry.sdMatrix matrix)
		{
			norvoTia.sdGeometry.Point3D scale = new norvoTia.sdGeometry.Point3D(0, 0, 0);
			norvoTia.sdGeometry.sdMath.MatrixColumnMagnitudes(matrix.mat, ref scale);

			// Only scale.x is applied, because a single radius serves every axis; the start and
			// end angles are kept as stored.
			Radius *= scale.x;

			matrix.TransFormPts(ref center);

			// The old points are discarded and regenerated from the moved center and the scaled
			// radius.
			RebuildPoints();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void RebuildPoints()
		{
			// GenerateArcPointsAroundCenter replaces pList with a new list rather than filling the existing one.
			if (counterClockWiseFlag)
			{
				// The center is passed with z set to 0, so the points are generated around a
				// center in the XY plane whatever center.z holds.
				pList = norvoTia.sdGeometry.sdMath.GenerateArcPointsAroundCenter(StartAngle, EndAngle, Radius, SegmentCount,
					new norvoTia.sdGeometry.Point3D(center.x, center.y, 0));
			}
			else
			{
				// For clockwise arcs each angle θ maps to 360-θ and the ends swap; for example,
				// start 30 and end 90 become a generator call from 270 to 330, and the block below
				// reverses the generated order.
				pList = norvoTia.sdGeometry.sdMath.GenerateArcPointsAroundCenter(360 - EndAngle, 360 - StartAngle, Radius, SegmentCount,
					new norvoTia.sdGeometry.Point3D(center.x, center.y, 0));
			}

			if (!counterClockWiseFlag)
			{
				// vList holds the generated points while pList is cleared and refilled from last
				// to first.
				norvoTia.sdGeometry.Point3DList vList = new norvoTia.sdGeometry.Point3DList(pList);
				pList.Clear();
				for (int i = vList.Count - 1; i >= 0; i--)
					pList.Add(vList[i]);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void WriteDxf(System.IO.StreamWriter sw, Export.DxfWriter dw)
		{
			// Only the defining values are written: center x/y under codes 10 and 20, the radius
			// under 40, the stored angles under 50 and 51, and 73 as 1 for counter-clockwise or 0
			// otherwise.
			dw.WriteIntValue(72, 2);

			dw.WriteDoubleValue(10, center.x);
			dw.WriteDoubleValue(20, center.y);
			dw.WriteDoubleValue(40, Radius);

			dw.WriteDoubleValue(50, StartAngle);
			dw.WriteDoubleValue(51, EndAngle);

			if (counterClockWiseFlag)
			{
				dw.WriteIntValue(73, 1);
			}
			else
			{
				dw.WriteIntValue(73, 0);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Serialize(System.IO.BinaryWriter writer)
		{
			// Deserialize begins at the version integer, so the reader of this stream must consume
			// this leading string before calling it.
			writer.Write(Resources.StringTable.GetString2(20630));
			int version = 1;
			writer.Write(version);

			center.Serialize(writer);

			// The field order must match ReadVersion1 exactly: center, radius, start, end, flag.
			writer.Write(Radius);
			writer.Write(StartAngle);
			writer.Write(EndAngle);
			writer.Write(counterClockWiseFlag);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Deserialize(System.IO.BinaryReader reader)
		{
			int version = reader.ReadInt32();
			switch (version)
			{
				case 1:
					{
						ReadVersion1(reader);
						return;
					}
				default:
					{
						// Any version other than 1 throws before a field is read, leaving the arc
						// unchanged.
						throw new System.Exception(Resources.StringTable.GetString2(16));
					}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReadVersion1(System.IO.BinaryReader reader)
		{
			// Points are cleared but not rebuilt here; call RebuildPoints before drawing or
			// measuring the arc.
			pList.Clear();
			center.Deserialize(reader);

			Radius = reader.ReadDouble();
			StartAngle = reader.ReadDouble();
			EndAngle = reader.ReadDouble();
			counterClockWiseFlag = reader.ReadBoolean();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static HatchArc() {
			// The license is validated for this subclass in addition to the check on the base
			// type.
			System.ComponentModel.LicenseManager.Validate(typeof(HatchArc));
		}
	}
}
