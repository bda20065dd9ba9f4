// Stand-in for the obfuscator's encrypted string table (Resources.StringTable.GetString2): the
// product hides its own strings behind an id. The table and its decoder are not part of the code,
// so nothing is decoded here: each id gives a placeholder made from the id alone.
using System.Globalization;

namespace Resources
{
	public static class StringTable
	{
		public static string GetString2(int id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
	}
}
