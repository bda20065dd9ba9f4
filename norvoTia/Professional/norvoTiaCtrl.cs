using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.External.Rendering;
using norvoTia.Main;
using norvoTia.Professional.Misc;
using norvoTia.RenderEngine;
using norvoTia.sdGeometry;
using norvoTia.Utility;
using Printing;

namespace norvoTia.Professional
{
	/// <summary>
	/// The drawing control that forms place: it creates the document (the sdDrawArea constructor
	/// runs the licence check), starts it on this window with an sdRender, turns the WinForms input
	/// into the library's event arguments, paints through DrawScene and drives the frame timer.
	/// The document is started in the constructor, so it is ready before any Load handler runs.
	/// </summary>
	public class norvoTiaCtrl : UserControl, IUserControl
	{
		private sdDrawArea document;

		private PrinterAttribute printerAtt;

		private System.Windows.Forms.Timer frameTimer;

		private bool isStarted;

		private bool isCursorHidden;

		private CursorType cursorType;

		private bool isRuntimeWarned;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public norvoTiaCtrl()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, false);
			cursorType = CursorType.Arrow;

			// The sdGraphics measures text with a Graphics of this window; reading it creates the
			// window handle, which the renderer needs. The handle is made while the control is
			// hidden: Mono creates a visible control along with its handle and raises Load there,
			// before the form has subscribed; hidden, Load comes when the form shows it.
			Visible = false;
			document = new sdDrawArea(this, new sdGraphics(CreateGraphics()));
			document.DocInter.Handle = Handle;
			document.DocInter.InitializationFormApp(true, new sdRender());
			isStarted = true;
			// The input goes on to the document before the form's own handlers run.
			MouseDown += (sender, e) => { Focus(); document.DocInter.DrawArea_MouseDown(this, ToMouseEventArgs(e)); };
			MouseUp += (sender, e) => document.DocInter.DrawArea_MouseUp(this, ToMouseEventArgs(e));
			MouseMove += (sender, e) => document.DocInter.DrawArea_MouseMove(this, ToMouseEventArgs(e));
			MouseWheel += (sender, e) => document.DocInter.DrawArea_MouseWheel(this, ToMouseEventArgs(e));
			MouseDoubleClick += (sender, e) => document.DocInter.DrawArea_MouseDoubleClick(this, ToMouseEventArgs(e));
			MouseEnter += (sender, e) => document.DocInter.DrawArea_MouseEnter(this, e);
			MouseLeave += (sender, e) => document.DocInter.DrawArea_MouseLeave(this, e);
			KeyDown += (sender, e) => document.DocInter.DrawArea_KeyDown(this, new sdKeyEventArgs(e.KeyValue));
			Visible = true;

			frameTimer = new System.Windows.Forms.Timer();
			frameTimer.Interval = 10;
			frameTimer.Tick += OnFrameTimerTick;
			frameTimer.Start();
		}

		/// <summary>
		/// The document shown by this control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public sdDrawArea Document
		{
			get { return document; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public sdBackGroundColor BackgroundColor
		{
			get { return document.BackgroundColor; }
		}

		/// <summary>
		/// Print dialogs and the print document; made on first use, since reading the printer's
		/// paper sizes needs a printer.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public PrinterAttribute PrinterAtt
		{
			get
			{
				if (printerAtt == null)
				{
					printerAtt = new PrinterAttribute(this);
				}
				return printerAtt;
			}
		}

		/// <summary>
		/// Renders the part of the drawing inside box (the selection corners when box is null) into
		/// an image of width by height pixels.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Image SaveImage(sdBox box, int width, int height)
		{
			// A screen image has no page: the page size and world length the renderer reports
			// back are not kept, so no printer is needed (PrinterAtt reads the printer's papers).
			int pageWidth = width;
			int pageHeight = height;
			double worldLength = 0;
			IImageGeneral image = document.RenderGraphic.SaveImage(box, width, height, false, ref pageWidth, ref pageHeight, ref worldLength);
			return (image as ImageGeneral).image;
		}

		/// <summary>
		/// Print preview of box on the page of PrinterAtt (PrinterAttribute.ShowPrintPreview).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ShowPrintPreview(sdBox box)
		{
			IImageGeneral rendered = document.RenderGraphic.SaveImage(box, PrinterAtt.paperWidth, PrinterAtt.paperHeight, true, ref PrinterAtt.paperWidth, ref PrinterAtt.paperHeight, ref PrinterAtt.scale);
			Image image = (rendered as ImageGeneral).image;
			PrintController controller = new PrintController(this);
			controller.SetPreviewImage(image as Bitmap);
			controller.ShowPreview();
			controller.UnhookPrintPage();
		}

		#region frame timer and painting

		/// <summary>
		/// TimerTick runs the document's frame step (animations, flying views and the UpdateFrame
		/// handlers); a true result asks for another frame. Once the runtime limit of an
		/// unlicensed document is reached the timer stops and the warning is shown.
		/// </summary>
		private void OnFrameTimerTick(object sender, EventArgs e)
		{
			if (document.DocInter.TimerTick())
			{
				Invalidate();
			}
			if (document.RuntimeLimitReach && !isRuntimeWarned)
			{
				isRuntimeWarned = true;
				frameTimer.Stop();
				FormRuntimeWarning warning = new FormRuntimeWarning();
				warning.ShowDialog(this);
				warning.Dispose();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The scene covers the whole window, so the background is not erased first.
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if (isStarted)
			{
				document.DocInter.DrawScene();
			}
			base.OnPaint(e);
		}

		#endregion

		#region input

		private static sdMouseEventArgs ToMouseEventArgs(MouseEventArgs e)
		{
			ButtonEnum button = ButtonEnum.none;
			if (e.Button == MouseButtons.Left)
			{
				button = ButtonEnum.Left;
			}
			else if (e.Button == MouseButtons.Right)
			{
				button = ButtonEnum.Right;
			}
			else if (e.Button == MouseButtons.Middle)
			{
				button = ButtonEnum.Middle;
			}
			return new sdMouseEventArgs(button, e.Clicks, e.X, e.Y, e.Delta);
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			// The window is already created and resized while the document is being constructed,
			// before it is started.
			if (isStarted)
			{
				document.DocInter.DrawArea_Resize(this, e);
			}
		}

		#endregion

		#region IUserControl

		public IntPtr HandleOwn
		{
			get { return Handle; }
		}

		/// <summary>
		/// Cursor position in this control's client coordinates.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Point2D CursorPosition
		{
			get
			{
				Point p = PointToClient(Cursor.Position);
				return new Point2D(p.X, p.Y);
			}
			set
			{
				Cursor.Position = PointToScreen(new Point((int)value.X, (int)value.Y));
			}
		}

		public Point2D PointToScreen(Point2D pt)
		{
			Point p = PointToScreen(new Point((int)pt.X, (int)pt.Y));
			return new Point2D(p.X, p.Y);
		}

		public void SetParentText(string str)
		{
			Form form = FindForm();
			if (form != null)
			{
				form.Text = str;
			}
		}

		/// <summary>
		/// Brings back the system cursor hidden by SetCursor(CursorType.none).
		/// </summary>
		public void ShowCursor()
		{
			if (isCursorHidden)
			{
				Cursor.Show();
				isCursorHidden = false;
			}
		}

		public void LoadHandCursor()
		{
			SetCursor(CursorType.Hand);
		}

		/// <summary>
		/// none hides the system cursor, so only the drawing's own cursor is seen.
		/// </summary>
		public void SetCursor(CursorType c)
		{
			cursorType = c;
			if (c == CursorType.none)
			{
				if (!isCursorHidden)
				{
					Cursor.Hide();
					isCursorHidden = true;
				}
				return;
			}
			ShowCursor();
			Cursor = c == CursorType.Hand ? Cursors.Hand : Cursors.Arrow;
		}

		public CursorType GetCursor()
		{
			return cursorType;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (frameTimer != null)
				{
					frameTimer.Stop();
					frameTimer.Dispose();
					frameTimer = null;
				}
				ShowCursor();
				if (document != null)
				{
					document.Dispose(true);
					document = null;
				}
			}
			base.Dispose(disposing);
		}
	}
}
