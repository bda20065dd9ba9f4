using System.Collections.Generic;
using System.IO;
using Resources;

namespace ImageMapper
{
	/// <summary>
	/// Turns a spherical (equirectangular) panorama into the six faces of a cube map, written into a
	/// folder under the names the renderer loads them from (+X, -X, +Y, -Y, +Z, -Z).
	/// </summary>
	internal static class PRojectionTransformation
	{
		private static readonly int[] FaceNames = { 4488, 4502, 4514, 4524, 4540, 4554 };

		internal static void SphereToCube(string folder, string fileName, int size)
		{
			List<string> faces = new List<string>();
			foreach (int name in FaceNames)
			{
				faces.Add(Path.Combine(folder, ResourceStrings.GetString(name) + ResourceStrings.GetString(4566)));
			}
			new Spherical2cube().ConvertSphericalToCube(faces, size, fileName, "");
		}
	}
}
