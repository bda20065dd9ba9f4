/*
 * Holds a tiled solid as Width and Depth plus Columns and Rows counts and builds it through
 * BuildRevolution on a new sd3dSolid per call. Clone copies all four values into a new instance;
 * Serialize writes a string tag, version 1 and the fields, while Deserialize starts after the tag
 * and throws for any version but 1.
 */
namespace TiledSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

	internal class TiledSolid : SolidBase
	{
		#region Variable Declaration

		internal int Columns;
		internal int Rows;
		internal double Width;
		internal double Depth;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			sd3dSolid sd3DSolid = new sd3dSolid();
			sd3DSolid.BuildRevolution(Width, Depth, Columns, Rows, false);
			return sd3DSolid;
		}
		internal override SolidBase Clone()
		{
			TiledSolid clone = new TiledSolid(Width, Depth, Columns, Rows);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19634));
			int version = 1;
			
			writer.Write(version);
			
			// Written as Columns, Rows (4 bytes each), then Width, Depth (8 bytes each), 24 bytes
			// after the version and not in the constructor's width-first order; ReadVersion1 reads
			// them back in this order.
			writer.Write(Columns);
			writer.Write(Rows);
			writer.Write(Width);
			writer.Write(Depth);
		}

		internal override void Deserialize(BinaryReader reader)
		{
			int value = reader.ReadInt32();
			int version = value;
			if (version == 1)
			{
				ReadVersion1(reader);
				return;
			};
			throw new Exception(Resources.StringTable.GetString2(16));
		}
		private void ReadVersion1(BinaryReader reader)
		{
			Columns = reader.ReadInt32();
			Rows = reader.ReadInt32();
			Width = reader.ReadDouble();
			Depth = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static TiledSolid()
		{
			LicenseManager.Validate(typeof(TiledSolid));
		}

		internal TiledSolid(double width, double depth, int columns, int rows)
		{
			Depth = depth;
			Width = width;
			Columns = columns;
			Rows = rows;
		}
		#endregion
	}
}
