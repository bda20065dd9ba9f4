/*
 * Holds a cylinder as Radius, Height and a Segments count and builds it through BuildRingSolid on
 * a new sd3dSolid per call. Clone copies the three values into a new instance; Serialize writes a
 * string tag, version 1, then the fields, and Deserialize, starting after the tag, accepts only
 * version 1 and throws otherwise.
 */
namespace CylinderSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

	internal class CylinderSolid : SolidBase
	{
		#region Variable Declaration

		internal int Segments;
		internal double Height;
		internal double Radius;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			sd3dSolid sd3DSolid = new sd3dSolid();
			sd3DSolid.BuildRingSolid(Radius, Height, Segments, false);
			return sd3DSolid;
		}
		internal override SolidBase Clone()
		{
			CylinderSolid clone = new CylinderSolid(Radius, Height, Segments);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19556));
			int version = 1;
			
			writer.Write(version);
			
			// Stored as Segments (4 bytes), Height and Radius (8 bytes each), the reverse of the
			// constructor's radius, height, segments order; ReadVersion1 must keep matching this
			// sequence.
			writer.Write(Segments);
			writer.Write(Height);
			writer.Write(Radius);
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
			Segments = reader.ReadInt32();
			Height = reader.ReadDouble();
			Radius = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static CylinderSolid()
		{
			LicenseManager.Validate(typeof(CylinderSolid));
		}

		internal CylinderSolid(double radius, double height, int segments)
		{
			Radius = radius;
			Height = height;
			Segments = segments;
		}
		#endregion
	}
}
