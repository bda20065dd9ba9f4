/*
 * Holds a cone as a radius with Sides and Steps counts; ToSolid hands them to BuildArcPie on a
 * fresh sd3dSolid, so each call returns a separate mesh. Serialize writes a string tag, version 1
 * and the fields; Deserialize expects the tag already read and throws for any other version.
 */
namespace ConeSolids
{
	using System;
	using System.ComponentModel;
	using System.IO;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	using SolidModels;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	
	internal class ConeSolid : SolidBase
	{
		#region Variable Declaration

		internal int Sides;
		internal int Steps;
		internal double Radius;

		#endregion

		#region Methods

		internal override sd3dSolid ToSolid()
		{
			sd3dSolid sd3DSolid = new sd3dSolid();
			sd3DSolid.BuildArcPie(Radius, Sides, Steps, false);
			return sd3DSolid;
		}
		internal override SolidBase Clone()
		{
			ConeSolid clone = new ConeSolid(Radius, Sides, Steps);
			return clone;
		}

		internal override void Serialize(BinaryWriter writer)
		{
			writer.Write(Resources.StringTable.GetString2(19578));
			int version = 1;
			
			writer.Write(version);
			
			// Written as Sides, Steps, Radius (4 + 4 + 8 bytes), unlike the constructor's
			// radius-first order; ReadVersion1 reads in this exact order, and swapping either side
			// would mix the int and double bytes.
			writer.Write(Sides);
			writer.Write(Steps);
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
			Sides = reader.ReadInt32();
			Steps = reader.ReadInt32();
			Radius = reader.ReadDouble();
		}

		#endregion

		#region Construction / Destruction

		static ConeSolid()
		{
			LicenseManager.Validate(typeof(ConeSolid));
		}

		internal ConeSolid(double radius, int sides, int steps)
		{
			Radius = radius;
			Sides = sides;
			Steps = steps;
		}
		#endregion
	}
}
