/*
 * Event data carrying one colour in two forms, RGB and HSV, both set at construction and only
 * readable afterwards through the two properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using System.Resources;

[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public class ColorChangedEventArgs : EventArgs
{
	private ColorHandler.RGB rgb;

	private ColorHandler.HSV hsv;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public ColorChangedEventArgs(ColorHandler.RGB RGB, ColorHandler.HSV HSV)
	{
		// Both values are stored exactly as given; nothing checks that they describe the same
		// colour.
		this.rgb = RGB;
		this.hsv = HSV;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static ColorChangedEventArgs()
	{
		// Runs once before the type is first used; if no valid license is granted, Validate throws
		// a LicenseException.
		LicenseManager.Validate(typeof(ColorChangedEventArgs));
	}

	public ColorHandler.RGB RGB
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.rgb;
		}
	}

	public ColorHandler.HSV HSV
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return this.hsv;
		}
	}
}
