// Stand-in for the obfuscator's runtime helper (Runtime.NoOpHelper.Noop) whose calls it inserted at
// the start of methods. The call carries no work of the product; as its name says, it does nothing.
// The calls are left only in the licence class (App/Licensing/LicensedComponent.cs), kept as given.
namespace Runtime
{
	public static class NoOpHelper
	{
		public static void Noop()
		{
		}
	}
}
