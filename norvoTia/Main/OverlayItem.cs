using System.Drawing;
using System.Runtime.CompilerServices;
using norvoTia.External.Rendering;
using norvoTia.sdGeometry;

namespace norvoTia.Main
{
	/// <summary>
	/// Tooltip box of the drawing area: the text of the object under the cursor, drawn in a
	/// filled frame just below and right of the cursor during the overlay pass. Geometry is the
	/// frame in pixels relative to the cursor; it is built lazily and dropped when Text changes.
	/// </summary>
	internal class OverlayItem
	{
		// Assumed size of one bitmap-font character and the frame margin, in pixels.
		private const double CharWidth = 8;
		private const double CharHeight = 13;
		private const double Margin = 4;
		// Offset of the frame from the cursor, in pixels (x right, y up).
		private const double OffsetX = 16;
		private const double OffsetY = -16;

		private sdDrawArea drawArea;
		private string text = "";

		/// <summary>Frame corners in pixels relative to the cursor; null until built.</summary>
		internal Point3DList Geometry;

		private static readonly Color BackColor = Color.LightYellow;
		private static readonly Color ForeColor = Color.Black;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal OverlayItem(sdDrawArea owner)
		{
			drawArea = owner;
		}

		internal string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return text; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				string v = value ?? "";
				if (v != text)
				{
					text = v;
					Geometry = null;
				}
			}
		}

		/// <summary>
		/// Builds the frame around the current text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Build()
		{
			double w = text.Length * CharWidth + 2 * Margin;
			double h = CharHeight + 2 * Margin;
			Geometry = new Point3DList(4);
			Geometry.Add(new Point3D(OffsetX, OffsetY, 0));
			Geometry.Add(new Point3D(OffsetX + w, OffsetY, 0));
			Geometry.Add(new Point3D(OffsetX + w, OffsetY - h, 0));
			Geometry.Add(new Point3D(OffsetX, OffsetY - h, 0));
		}

		/// <summary>
		/// Draws the frame and the text at the screen point origin (pixels, y from the top).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Draw(sdRenderMisc renderer, Point2D origin)
		{
			if (text.Length == 0 || Geometry == null)
			{
				return;
			}
			Point3D basePt = renderer.GetWorldPointCurrent(new Point3D(origin.X, origin.Y, 0));
			double pixel = renderer.GetPixelSize();
			Point3DList frame = new Point3DList(Geometry.Count);
			for (int i = 0; i < Geometry.Count; i++)
			{
				frame.Add(new Point3D(basePt.x + Geometry[i].x * pixel, basePt.y + Geometry[i].y * pixel, basePt.z));
			}
			renderer.DisableDepthTest();
			renderer.DisableLight();
			renderer.FillPolygon(BackColor, frame);
			renderer.SetColor(ForeColor);
			renderer.DrawPolyline(frame, true);
			Point3D textPt = new Point3D(frame[3].x + Margin * pixel, frame[3].y + Margin * pixel, basePt.z);
			renderer.DrawBitmapText(text, textPt);
			renderer.EnableDepthTest();
		}

		/// <summary>
		/// Drops the frame and the text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ReleaseResources()
		{
			Geometry = null;
			text = "";
		}
	}
}
