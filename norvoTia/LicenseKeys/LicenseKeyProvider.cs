namespace LicenseKeys
{
	/// <summary>
	/// The provider named by [LicenseProvider] on sdDrawArea, NaviBox and DocumentInternal; it works as
	/// Licensing3.LicenseKeyProvider does.
	/// </summary>
	internal class LicenseKeyProvider : Licensing3.LicenseKeyProvider
	{
	}
}
