/*
 * Holds a box as three doubles and rebuilds its mesh on request: ToSolid passes Width, Height and
 * Depth to BuildBox on a fresh sd3dSolid, Clone copies them into a new instance, and the serialize
 * pair stores them in binary. Serialize writes a string tag first, but Deserialize begins at the
 * version number, so whatever reads the stream must consume that tag before calling it.
 */
namespace BoxSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	
	internal class BoxSolid : SolidBase
	{
		#region Variable Declaration

		internal double Width;
		internal double Height;
		internal double Depth;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			sd3dSolid sd3DSolid = new sd3dSolid();
			sd3DSolid.BuildBox(Width, Height, Depth, false);
			return sd3DSolid;
		}
		internal override SolidBase Clone()
		{
			BoxSolid clone = new BoxSolid(Width, Height, Depth);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19536));
			int version = 1;
			
			// After the tag the layout is an Int32 version, then Width, Height and Depth as 8-byte
			// doubles, 28 bytes in all.
			writer.Write(version);
			
			writer.Write(Width);
			writer.Write(Height);
			writer.Write(Depth);
		}

		internal override void Deserialize(BinaryReader reader)
		{
			int value = reader.ReadInt32();
			int version = value;
			// Only version 1 is understood; any other value throws before a field is read, so the
			// fields stay as they were.
			if (version == 1)
			{
				ReadVersion1(reader);
				return;
			};
			throw new Exception(Resources.StringTable.GetString2(16));
		}
		private void ReadVersion1(BinaryReader reader)
		{
			Width = reader.ReadDouble();
			Height = reader.ReadDouble();
			Depth = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static BoxSolid()
		{
			LicenseManager.Validate(typeof(BoxSolid));
		}

		internal BoxSolid(double width, double height, double depth)
		{
			Width = width;
			Height = height;
			Depth = depth;
		}
		#endregion
	}
}
