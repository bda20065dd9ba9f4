// Stand-in for the obfuscator's runtime bootstrap (Startup.Bootstrapper.Initialize, called at the
// start of PrintLayoutForm's constructors). The obfuscator's runtime is not part of the code and the
// string-table stand-ins need no setting up, so there is nothing to initialise.
namespace Startup
{
	public static class Bootstrapper
	{
		public static void Initialize()
		{
		}
	}
}
