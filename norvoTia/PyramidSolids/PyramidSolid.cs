/*
 * Holds a pyramid as Width, Height and a Sides count and builds it by passing them to
 * BuildCylinder on a new sd3dSolid per call. Clone copies the values into a new instance;
 * Serialize writes a string tag, version 1 and the fields, and Deserialize, starting after the
 * tag, rejects any other version by throwing.
 */
namespace PyramidSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]

	internal class PyramidSolid : SolidBase
	{
		#region Variable Declaration

		internal int Sides;
		internal double Height;
		internal double Width;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			sd3dSolid sd3DSolid = new sd3dSolid();
			sd3DSolid.BuildCylinder(Width, Height, Sides, false);
			return sd3DSolid;
		}
		internal override SolidBase Clone()
		{
			PyramidSolid clone = new PyramidSolid(Width, Height, Sides);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19604));
			int version = 1;
			
			writer.Write(version);
			
			// Order on disk is Sides (4 bytes), Height and Width (8 bytes each), reversed from the
			// constructor's width, height, sides; ReadVersion1 mirrors it.
			writer.Write(Sides);
			writer.Write(Height);
			writer.Write(Width);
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
			Sides = reader.ReadInt32();
			Height = reader.ReadDouble();
			Width = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static PyramidSolid()
		{
			LicenseManager.Validate(typeof(PyramidSolid));
		}

		internal PyramidSolid(double width, double height, int sides)
		{
			Width = width;
			Height = height;
			Sides = sides;
		}
		#endregion
	}
}
