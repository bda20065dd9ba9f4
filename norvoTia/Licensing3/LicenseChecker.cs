namespace Licensing3
{
	/// <summary>
	/// The provider named by [LicenseProvider] on sd3dFace and sd3dFacePointer; it works as
	/// LicenseKeyProvider does.
	/// </summary>
	internal class LicenseChecker : LicenseKeyProvider
	{
	}
}
