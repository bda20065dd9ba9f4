/*
 * Holds one palette cell: the color index it stands for and the rectangle it occupies on the
 * control.
 */
using System;
using System.Runtime.CompilerServices;

namespace PaletteModel
{
	using System.ComponentModel;
	using System.Drawing;
	using Licensing3;

	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal class PaletteCell
	{
		public int Index;

		public Rectangle Bounds;

		static PaletteCell()
		{
			LicenseManager.Validate(typeof(PaletteCell));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PaletteCell(Point a, Size b, int c)
		{
			Bounds = new Rectangle(a, b);
			Index = c;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsPoint(Point a)
		{
			if (Bounds.Contains(a))
				return true;
			return false;
		}
	}
}
