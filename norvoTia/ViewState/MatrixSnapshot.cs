/*
 * One saved view matrix kept as a plain array of doubles; a new snapshot starts with 16 zeros
 * until a caller replaces the array.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Resources;

namespace ViewState
{
	[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
	internal class MatrixSnapshot
	{
		public double[] Matrix;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MatrixSnapshot()
		{
			this.Matrix = new double[16];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MatrixSnapshot()
		{
			LicenseManager.Validate(typeof(MatrixSnapshot));
		}
	}
}
