/*
 * Defines the contract every solid kind fulfils, building a mesh, copying itself and reading and
 * writing its own binary data, plus the profile factory ExtrudedSolid uses while reading.
 */
namespace SolidModels
{
	using System.ComponentModel;
	using System.IO;
	using System.Runtime.CompilerServices;

	using norvoTia.Objects;
	using norvoTia.Objects.Solid;
	using norvoTia.sdGeometry;

	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal abstract class SolidBase
	{
		#region Methods

		internal abstract sd3dSolid ToSolid();

		internal abstract SolidBase Clone();

		internal abstract void Serialize(BinaryWriter writer);

		internal abstract void Deserialize(BinaryReader reader);
		/// <summary>
		/// Compares the name read from the stream against four string-table entries, creates the
		/// matching profile and lets it read its own data from the same reader; an unrecognised
		/// name returns null without reading further.
		/// </summary>
		internal virtual sdBase CreateShape(string typeName, BinaryReader reader)
		{
			if (typeName == Resources.StringTable.GetString2(19452))
			{
				var circle = new sdCircle(5);
				circle.Deserialize(reader);
				return circle;
			}
			else if (typeName == Resources.StringTable.GetString2(19472))
			{
				var arc = new ArcEntity();
				arc.Deserialize(reader);
				return arc;
			}
			else if (typeName == Resources.StringTable.GetString2(19486))
			{
				var ellipse = new sdEllipse(5);
				ellipse.Deserialize(reader);
				return ellipse;
			}
			else if (typeName == Resources.StringTable.GetString2(19508))
			{
				var polyline = new sdLwPolyline();
				polyline.Deserialize(reader);
				return polyline;
			}

			return null;
		}

		#endregion

		#region Construction / Destruction

		static SolidBase()
		{
			// Runs once before the type is first used; if Validate throws because no license is
			// granted, the type fails to initialize and later uses fail too.
			LicenseManager.Validate(typeof(SolidBase));
		}

		#endregion
	}
}
