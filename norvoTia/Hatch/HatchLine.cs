/*
 * Represents a straight edge whose points are appended one at a time through AddPoint and kept
 * directly in the base list. Unlike the arc and ellipse, the points themselves are the stored
 * data: serialization writes a count followed by every point, and DXF output uses the first two.
 */
namespace norvoTia.Hatch {
	[System.ComponentModel.LicenseProviderAttribute(typeof(Licensing3.LicenseKeyProvider))]
	public class HatchLine : Hatch
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public HatchLine()
		{
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override Hatch Clone()
		{
			HatchLine h = new HatchLine();
			h.pList.AddRange(pList);
			return h;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddPoint(norvoTia.sdGeometry.Point3D pt)
		{
			// Points are appended with no limit or check, but WriteDxf requires at least two.
			pList.Add(pt);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override void WriteDxf(System.IO.StreamWriter sw, Export.DxfWriter dw)
		{
			dw.WriteIntValue(72, 1);
			// Only pList[0] and pList[1] are written, the start under codes 10/20 and the end
			// under 11/21; any further points are left out.
			dw.WriteDoubleValue(10, pList[0].X);
			dw.WriteDoubleValue(20, pList[0].Y);

			dw.WriteDoubleValue(11, pList[1].X);
			dw.WriteDoubleValue(21, pList[1].Y);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Serialize(System.IO.BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(20650));
			int version = 1;
			writer.Write(version);

			// The count is written first so ReadVersion1 knows how many points follow.
			writer.Write(pList.Count);
			for (int i = 0; i < pList.Count; i++)
			{
				pList[i].Serialize(writer);
			}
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
						throw new System.Exception(Resources.StringTable.GetString2(16));
					}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ReadVersion1(System.IO.BinaryReader reader)
		{
			// Existing points are discarded before loading, so reading into a used object does not
			// append to its old points.
			pList.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				// Each point is read as three doubles in the order x, y, z, so for a round trip
				// Point3D.Serialize must write exactly those three values in that order.
				double px = reader.ReadDouble();
				double py = reader.ReadDouble();
				double pz = reader.ReadDouble();
				pList.Add(new sdGeometry.Point3D(px, py, pz));
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static HatchLine() {
			System.ComponentModel.LicenseManager.Validate(typeof(HatchLine));
		}
	}

}
