// Stand-in for the product's named resource strings (Res.GetString, global namespace, called from
// sdBackGroundColor.cs and sdBitTextStyle.cs with a resource name such as "m_ERR_VERSION"). The
// resources are not part of the code, so nothing is looked up here: each name gives a placeholder
// made from the name alone.
public static class Res
{
	public static string GetString(string name)
	{
		return name;
	}
}
