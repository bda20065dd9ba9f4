/*
 * Owner-drawn list box that paints each item as a small outlined swatch followed by the item's
 * text. The colour-array constructor hooks the draw and measure handlers and switches to fixed
 * owner-draw. DrawColorItem then looks up colours by the same index it uses for Items, so the two
 * must stay aligned. AddOwnerDrawStyle and AddStyle read a style value from the control's window,
 * OR in flags and send it back.
 */
#pragma warning disable SYSLIB0044
#pragma warning disable SYSLIB0003
global using System;
global using System.Collections.Generic;
global using System.Drawing;
global using System.Drawing.Drawing2D;
global using System.IO;
global using System.Reflection;
global using System.Resources;
global using System.Windows.Forms;
global using System.Threading;
global using System.Linq;
using Resources;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.IO.Compression;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace ColorEditors
{
[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
partial class ColorListBox : System.Windows.Forms.ListBox
	{
		//using standard Listbox methods
		private Color[] colors;
		/// <summary>
		/// Holds the combined style last sent to the window; each Add call reloads it from the
		/// window first, so flags set earlier by other code are kept.
		/// </summary>
		private ListBoxStyle listBoxStyle;
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)] public static extern int SendMessage(nint hWnd, int msg, int wParam, int lParam);
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddOwnerDrawStyle()
		{
			// Reading the current value before ORing means flags are only ever added, never
			// cleared; reading Handle creates the window if it does not exist yet.
			listBoxStyle = (ListBoxStyle)SendMessage(this.Handle, 4151, 0, 0);
			listBoxStyle |= ListBoxStyle.BorderSelect | ListBoxStyle.DoubleBuffer;
			SendMessage(this.Handle, 4150, 0, (int)listBoxStyle);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStyle(ListBoxStyle style)
		{
			listBoxStyle = (ListBoxStyle)SendMessage(this.Handle, 4151, 0, 0);
			listBoxStyle |= style;
			SendMessage(this.Handle, 4150, 0, (int)listBoxStyle);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ColorListBox()
		{
			// Runs once before the type is first used; LicenseManager.Validate throws when no
			// valid license is granted, so no instance can be created then.
			LicenseManager.Validate(typeof(ColorListBox));
		}
		/// <summary>
		/// Hooks no handlers and leaves colors null, so items are drawn by the base list box.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ColorListBox()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ColorListBox(Color[] itemColors)
		{
			// Each item index is expected to have a matching entry in itemColors; the array
			// reference is stored as given.
			DrawItem += DrawColorItem;
			MeasureItem += MeasureColorItem;
			DrawMode = DrawMode.OwnerDrawFixed;
			colors = itemColors;
		}
		///<summary>
        ///OnPaint
        ///</summary>
		///<param name="e">OnPaint event</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
		}
		///<summary>
        ///Draw Color Rectangle and Color Name
        ///</summary>
		///<param name="sender">Event sender</param>
		///<param name="e">DrawItem event</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DrawColorItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			try
			{
				//Set up the background and foreground    
				//Graphics object is a property of the    
				//DrawItemEventArgs class.    
				e.DrawBackground();
				e.DrawFocusRectangle();
				// The swatch is a square two pixels shorter than the row, e.g. a 16-pixel row
				// gives a 14x14 box and text starting at X + 16.
				int boxSize = (e.Bounds).Height - 2;
				int textX = e.Bounds.X;
				int textY = e.Bounds.Y;
				// Index 8 gets no colour from the array: its square is split along a diagonal into
				// a black upper-left triangle and a white lower-right one, so colors[8] is never
				// read.
				if (e.Index == 8)
				{
					e.Graphics.DrawRectangle(new Pen(Color.Black), e.Bounds.X, e.Bounds.Y, boxSize, boxSize);
					Point[] triangle = new Point[3];
					triangle[0] = new Point(e.Bounds.Left, e.Bounds.Top);
					triangle[1] = new Point(e.Bounds.Left + boxSize, e.Bounds.Top);
					triangle[2] = new Point(e.Bounds.Left, e.Bounds.Bottom);
					e.Graphics.FillPolygon(new SolidBrush(Color.Black), triangle);
					triangle[0] = new Point(e.Bounds.Left, e.Bounds.Bottom);
					triangle[1] = new Point(e.Bounds.Left + boxSize, e.Bounds.Bottom);
					triangle[2] = new Point(e.Bounds.Left + boxSize, e.Bounds.Top);
					e.Graphics.FillPolygon(new SolidBrush(Color.White), triangle);
				}
				else
				{
					e.Graphics.DrawRectangle(new Pen(Color.Black), e.Bounds.X, e.Bounds.Y, boxSize, boxSize);


					// A missing colour entry for this index throws here and is swallowed by the
					// catch below, leaving that row with only its background and focus rectangle.
					e.Graphics.FillRectangle(new SolidBrush(colors[e.Index]), e.Bounds.X, e.Bounds.Y, boxSize, boxSize);
				}
				// The text starts two pixels right of the swatch, level with the row's top edge.
				e.Graphics.DrawString(Items[e.Index].ToString(), new Font("", 8), Brushes.Black, textX + boxSize + 2, textY);
			}
			catch (Exception)
			{
			}
		}
		///<summary>
        ///Measure item
        ///</summary>
		///<param name="sender">Event sender</param>
		///<param name="e">MeasureItemEventArgs param</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MeasureColorItem(object sender, MeasureItemEventArgs e)
		{
			// Sets a fixed 122-pixel item height whenever MeasureItem is raised.
			e.ItemHeight = 122;
		}
	}
}
