/*
 * A click opens the interface's text dialog and, when it returns non-empty text with a positive
 * height, adds left- and baseline-justified text at the clicked map point and re-initializes the
 * drawing.
 */
using System.ComponentModel;
using System;
using norvoTia.Main;
using norvoTia.Objects;
using norvoTia.External.Rendering;
using norvoTia.Interface;
using norvoTia.Utility;
using norvoTia.Constants;
using System.Windows.Forms; namespace App.TextTool
{
	[LicenseProvider (typeof (Licensing3.LicenseKeyProvider))]
	internal class TextInsertTool : norvoTia.Tools.sdTool
	{
		/// <summary>
		/// Checked before a click opens the dialog, and regenerated and cleared on Escape; the
		/// dialog runs only while it is null.
		/// </summary>
		private norvoTia.Objects.sdImage pendingImage;
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public  TextInsertTool ()
		{
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseDown (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			norvoTia.sdGeometry.Point3D mapPoint;
			double height = 0.0f;
			End = false;
			norvoTia.sdGeometry.Point2D mousePoint = new norvoTia.sdGeometry.Point2D(e.X, e.Y);
			if ((pendingImage == null))
			{
				System.String text = area.Inter.InputTextDialog(out height);
				// Empty text, or a height of zero or less, adds nothing and leaves the tool state
				// as it was.
				if ((text != "" && height > 0))
				{
					mapPoint = area.GetMapPoint(mousePoint);
					area.AddText(text, mapPoint, height, norvoTia.External.Rendering.TextHoriJustification.Left, norvoTia.External.Rendering.TextVertJustification.BaseLine, false);
					InitializeDrawing(area);
					pendingImage = null;
				}
			}
		}
		 /// <summary>
		 /// Mouse moves are ignored; nothing follows the cursor before the click.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseMove (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void OnMouseUp (norvoTia.Main.sdDrawArea area, norvoTia.External.Rendering.sdMouseEventArgs e)
		{
			base.OnMouseUp(area, e);
		}
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] public override void KeyDown (norvoTia.Main.sdDrawArea area, norvoTia.Main.sdKeyEventArgs e)
		{
			// Escape regenerates and drops any pending image, then re-initializes the drawing.
			if ((e.KeyValue == ((int) Keys.Escape)))
			{
				if ((pendingImage != null))
				{
					pendingImage.Regen();
					pendingImage = null;
				}
				InitializeDrawing(area);
			}
		}
		 /// <summary>
		 /// Validates the type through LicenseManager once, before first use; a failed check
		 /// throws.
		 /// </summary>
		 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] static TextInsertTool ()
		{
			LicenseManager.Validate(typeof (TextInsertTool));
		}
	}
}
