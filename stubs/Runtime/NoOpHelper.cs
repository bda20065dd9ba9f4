// Stand-in for the obfuscator's runtime helper (Runtime.NoOpHelper.Noop) whose calls it inserted at
// the start of methods. The call carries no work of the product; as its name says, it does nothing.
namespace Runtime
{
	public static class NoOpHelper
	{
		public static void Noop()
		{
		}
	}
}
