// Stand-in for the product's hidden resource string table (Resources.ResourceStrings.GetString).
// The table is not part of the code, so nothing is decoded here: each id gives a placeholder made
// from the id alone.
using System.Globalization;

namespace Resources
{
	public static class ResourceStrings
	{
		public static string GetString(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
