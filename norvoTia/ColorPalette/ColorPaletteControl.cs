/*
 * Shows an indexed color palette as a grid of clickable cells and lets the user pick an entry with
 * the mouse, through SelectIndex, or with the auto and default buttons. BuildCells lays out
 * PaletteCell objects once, in the constructor that takes a draw area; Paint, MouseMove, MouseDown
 * and SelectIndex all walk the same cells list and look colors up in
 * IndexedColorPalette.ColorTable by cell index. Hover and selection are each kept as an index plus
 * the bounds of the matching cell, which Paint outlines. Subscribers added through
 * AddSelectionChanged are called on a mouse selection and when the control is disposed.
 */
using System;
using System.Runtime.CompilerServices;

namespace ColorPalette
{
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using PaletteModel;
	using norvoTia.Main;
	using Licensing3;
	using ColorPalettes;

	[LicenseProvider(typeof(LicenseKeyProvider))]
	internal partial class ColorPaletteControl : UserControl
	{
		/// <summary>
		/// Written only by AddSelectionChanged and RemoveSelectionChanged, which replace it without
		/// taking a lock.
		/// </summary>
		private ColorChangedHandler selectionChanged;
		private Container components;
		private Panel colorPreviewPanel;
		private Label previewCaptionLabel;
		private Label selectedCaptionLabel;
		private Label selectedIndexLabel;
		private Label titleLabel;
		private Button autoColorButton;
		private Button defaultColorButton;

		/// <summary>
		/// -1 means nothing selected, 0 to 255 a palette entry (0 is also what the default button
		/// sets), and 256 the auto color.
		/// </summary>
		public int selectedIndex;
		public Color selectedColor;
		public Color defaultColor;
		private Label realColorCaptionLabel;

		private Label realColorLabel;
		public Color autoColor;
        internal TextBox indexTextBox;
		private sdDrawArea drawArea;
		/// <summary>
		/// Every cell, in the order used for hit-testing and painting; standardCells and
		/// specialCells hold the same objects a second time.
		/// </summary>
		private ArrayList cells;
		private ArrayList standardCells;
		private ArrayList specialCells;
		/// <summary>
		/// -1 while the pointer is over no cell.
		/// </summary>
		private int hoverIndex;
		private Rectangle hoverBounds;
		private Rectangle selectedBounds;

		static ColorPaletteControl()
		{
			LicenseManager.Validate(typeof(ColorPaletteControl));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddSelectionChanged(ColorChangedHandler handler)
		{
			// Compare-exchange loop: if another thread replaced the handler list between the read
			// and the exchange, the combine is retried on the newer list, so no subscription is
			// lost.
			var current = selectionChanged;
			ColorChangedHandler expected;
			do
			{
				expected = current;
				var combined = (ColorChangedHandler) Delegate.Combine(expected, handler);
				current = Interlocked.CompareExchange(ref selectionChanged, combined, expected);
			} while (!ReferenceEquals(current, expected));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveSelectionChanged(ColorChangedHandler handler)
		{
			// Same retry loop as AddSelectionChanged, removing instead of combining.
			var current = selectionChanged;
			ColorChangedHandler expected;
			do
			{
				expected = current;
				var reduced = (ColorChangedHandler) Delegate.Remove(expected, handler);
				current = Interlocked.CompareExchange(ref selectionChanged, reduced, expected);
			} while (!ReferenceEquals(current, expected));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ColorPaletteControl(sdDrawArea a)
		{
			selectedIndex = -1;
			defaultColor = Color.White;
			autoColor = Color.White;
			cells = new ArrayList();
			standardCells = new ArrayList();
			specialCells = new ArrayList();
			hoverIndex = -1;
			InitializeComponent();
			// Double buffering matters because every mouse move invalidates and repaints the whole
			// grid.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			drawArea = a;
			BuildCells();
			Refresh();
			Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ColorPaletteControl()
		{
			selectedIndex = -1;
			defaultColor = Color.White;
			autoColor = Color.White;
			cells = new ArrayList();
			standardCells = new ArrayList();
			specialCells = new ArrayList();
			hoverIndex = -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildCells()
		{
			// Called with the draw area before any cell exists, so the first paint already reads
			// the table after this update.
			IndexedColorPalette.UpdateContrastColor(drawArea);
			var d = 0;
			var cellDx = 10;
			d += 30;

			int seed, x, y, c;
			// Ten rows of 24 cells, each 10 pixels square, starting 30 pixels down; the row's seed
			// is the index of its first cell and each column adds 10.
			for (y = 0; y < 10; y++)
			{
				seed = -1;
				switch (y)
				{
					default:
						break;
					case 0:
						seed = 18;
						break;
					case 1:
						seed = 16;
						break;
					case 2:
						seed = 14;
						break;
					case 3:
						seed = 12;
						break;
					case 4:
						seed = 10;
						break;
					case 5:
						seed = 11;
						break;
					case 6:
						seed = 13;
						break;
					case 7:
						seed = 15;
						break;
					case 8:
						seed = 17;
						break;
					case 9:
						seed = 19;
						break;
				}
				for (x = 0; x < 24; x++)
				{
					// Row 0, column 3: seed 18 gives index 48, drawn at (35, 30). Seeds 10 to 19
					// with columns 0 to 23 cover indices 10 to 249, each exactly once.
					c = seed + x * 10;

					var t = new PaletteCell(new Point(x * cellDx + 5, y * cellDx + d),
						new Size(cellDx, cellDx), c);
					cells.Add(t);
				}
			}

			// The grid ends at 130, so d of 180 leaves a gap before the larger 20 by 20 swatches.
			d += 150;
			var blockDx = 20;
			var blockDy = 20;
			for (x = 0; x < 9; x++)
			{
				// Standard swatches take indices 1 to 9.
				var t = new PaletteCell(new Point(x * blockDx + 5, d), new Size(blockDx, blockDy), x + 1);
				cells.Add(t);
				standardCells.Add(t);
			}

			// Special swatches sit at 210 and take 250 to 255; with the grid this covers 1 to 255,
			// so index 0 has no cell.
			d += 30;
			var spDx = 20;
			for (x = 0; x < 6; x++)
			{
				var t = new PaletteCell(new Point(x * spDx + 5, d), new Size(blockDx, blockDy), x + 250);
				cells.Add(t);
				specialCells.Add(t);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSelectionChanged()
		{
			// The field is null when nobody has subscribed.
			if (selectionChanged != null)
				selectionChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaintBackground(PaintEventArgs a)
		{
			base.OnPaintBackground(a);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			var numVal = 0;
			// On disposal a typed index from 0 to 255 is committed as the selection and announced;
			// text that does not parse or is out of range is ignored.
			if (indexTextBox != null && int.TryParse(indexTextBox.Text, out numVal))
			{
				if (numVal >= 0 && numVal <= 255)
				{
					selectedIndex = numVal;
					OnSelectionChanged();
				}
			}
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
            colorPreviewPanel = new Panel();
            previewCaptionLabel = new Label();
            selectedCaptionLabel = new Label();
            selectedIndexLabel = new Label();
            titleLabel = new Label();
            autoColorButton = new Button();
            defaultColorButton = new Button();
            realColorCaptionLabel = new Label();
            realColorLabel = new Label();
            indexTextBox = new TextBox();
            SuspendLayout();

            colorPreviewPanel.Location = new Point(200, 264);
            colorPreviewPanel.Name = Resources.StringTable.GetString2(44422);
            colorPreviewPanel.Size = new Size(64, 48);
            colorPreviewPanel.TabIndex = 18;

            previewCaptionLabel.Font = new Font(Resources.StringTable.GetString2(24918), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            previewCaptionLabel.Location = new Point(16, 264);
            previewCaptionLabel.Name = Resources.StringTable.GetString2(44458);
            previewCaptionLabel.Size = new Size(88, 16);
            previewCaptionLabel.TabIndex = 17;
            previewCaptionLabel.Text = Resources.StringTable.GetString2(44494);

            selectedCaptionLabel.Font = new Font(Resources.StringTable.GetString2(24918), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            selectedCaptionLabel.Location = new Point(8, 136);
            selectedCaptionLabel.Name = Resources.StringTable.GetString2(44512);
            selectedCaptionLabel.Size = new Size(72, 16);
            selectedCaptionLabel.TabIndex = 19;
            selectedCaptionLabel.Text = Resources.StringTable.GetString2(44542);

            selectedIndexLabel.Location = new Point(80, 136);
            selectedIndexLabel.Name = Resources.StringTable.GetString2(44572);
            selectedIndexLabel.Size = new Size(56, 23);
            selectedIndexLabel.TabIndex = 20;
            selectedIndexLabel.Text = Resources.StringTable.GetString2(44596);

            titleLabel.Location = new Point(8, 8);
            titleLabel.Name = Resources.StringTable.GetString2(44596);
            titleLabel.Size = new Size(216, 16);
            titleLabel.TabIndex = 21;
            titleLabel.Text = Resources.StringTable.GetString2(44612);

            autoColorButton.Location = new Point(136, 208);
            autoColorButton.Name = Resources.StringTable.GetString2(44642);
            autoColorButton.Size = new Size(56, 23);
            autoColorButton.TabIndex = 22;
            autoColorButton.Text = Resources.StringTable.GetString2(10662);
            autoColorButton.Click += new EventHandler(autoColorButton_Click);

            defaultColorButton.Location = new Point(208, 208);
            defaultColorButton.Name = Resources.StringTable.GetString2(44662);
            defaultColorButton.Size = new Size(56, 23);
            defaultColorButton.TabIndex = 23;
            defaultColorButton.Text = Resources.StringTable.GetString2(10626);
            defaultColorButton.Click += new EventHandler(defaultColorButton_Click);

            realColorCaptionLabel.Font = new Font(Resources.StringTable.GetString2(24918), 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            realColorCaptionLabel.Location = new Point(8, 160);
            realColorCaptionLabel.Name = Resources.StringTable.GetString2(44682);
            realColorCaptionLabel.Size = new Size(72, 16);
            realColorCaptionLabel.TabIndex = 24;
            realColorCaptionLabel.Text = Resources.StringTable.GetString2(44698);

            realColorLabel.Location = new Point(80, 160);
            realColorLabel.Name = Resources.StringTable.GetString2(44724);
            realColorLabel.Size = new Size(200, 16);
            realColorLabel.TabIndex = 25;
            realColorLabel.Text = Resources.StringTable.GetString2(44596);

            indexTextBox.Location = new Point(19, 292);
            indexTextBox.Name = Resources.StringTable.GetString2(44744);
            indexTextBox.Size = new Size(157, 20);
            indexTextBox.TabIndex = 26;
            indexTextBox.TextChanged += new EventHandler(indexTextBox_TextChanged);

            Controls.Add(indexTextBox);
            Controls.Add(realColorLabel);
            Controls.Add(realColorCaptionLabel);
            Controls.Add(defaultColorButton);
            Controls.Add(autoColorButton);
            Controls.Add(titleLabel);
            Controls.Add(selectedIndexLabel);
            Controls.Add(colorPreviewPanel);
            Controls.Add(previewCaptionLabel);
            Controls.Add(selectedCaptionLabel);
            Name = Resources.StringTable.GetString2(44762);
            Size = new Size(288, 368);
            Load += new EventHandler(ColorPaletteControl_Load);
            Paint += new PaintEventHandler(ColorPaletteControl_Paint);
            MouseMove += new MouseEventHandler(ColorPaletteControl_MouseMove);
            MouseDown += new MouseEventHandler(ColorPaletteControl_MouseDown);
            Resize += new EventHandler(ColorPaletteControl_Resize);
            SizeChanged += new EventHandler(ColorPaletteControl_SizeChanged);
            ResumeLayout(false);
            PerformLayout();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_Paint(object a, PaintEventArgs b)
		{
			// Fills each cell with its table color and draws a black border; later outlines are
			// drawn on top.
			for (var i = 0; i < cells.Count; i++)
			{
				var t = cells[i] as PaletteCell;
				b.Graphics.FillRectangle(new SolidBrush((Color) IndexedColorPalette.ColorTable[t.Index]),
					t.Bounds);

				b.Graphics.DrawRectangle(new Pen(Color.Black, 1), t.Bounds);
			}
			// Hover gets a 2-pixel white outline and the selection a WhiteSmoke one, each around
			// the bounds saved when it was set.
			if (hoverIndex != -1)
			{
				b.Graphics.DrawRectangle(new Pen(Color.White, 2), hoverBounds);
			}

			if (selectedIndex != -1)
			{
				b.Graphics.DrawRectangle(new Pen(Color.WhiteSmoke, 2), selectedBounds);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_Load(object a, EventArgs b)
		{
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_Resize(object a, EventArgs b)
		{
			Refresh();
			Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_SizeChanged(object a, EventArgs b)
		{
			Refresh();
			Invalidate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_MouseMove(object a, MouseEventArgs b)
		{
			// Reset first so that leaving every cell shows -1; the first cell containing the
			// pointer wins.
			hoverIndex = -1;
			for (var i = 0; i < cells.Count; i++)
			{
				var t = cells[i] as PaletteCell;
				if (t.ContainsPoint(new Point(b.X, b.Y)))
				{
					hoverIndex = t.Index;
					hoverBounds = t.Bounds;
					break;
				}
			}
			// The color label keeps its previous text when the pointer is over no cell.
			selectedIndexLabel.Text = hoverIndex.ToString();
			if (hoverIndex >= 0)
			{
				var ttC = (Color) IndexedColorPalette.ColorTable[hoverIndex];
				realColorLabel.Text = ttC.ToString();
			}
			Invalidate();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ColorPaletteControl_MouseDown(object a, MouseEventArgs b)
		{
			// A click outside all cells clears the selection and writes -1 to both the label and
			// the text box, but raises no event.
			var numVal = -1;
			selectedIndex = numVal;
			for (var i = 0; i < cells.Count; i++)
			{
				var t = cells[i] as PaletteCell;
				if (t.ContainsPoint(new Point(b.X, b.Y)))
				{
					numVal = t.Index;
					selectedIndex = numVal;
					colorPreviewPanel.BackColor = (Color) IndexedColorPalette.ColorTable[numVal];
                    selectedColor = (Color) IndexedColorPalette.ColorTable[numVal];
					selectedBounds = t.Bounds;
					OnSelectionChanged();
					break;
				}
			}
			selectedIndexLabel.Text = numVal.ToString();
            indexTextBox.Text = numVal.ToString();
			Invalidate();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectIndex(int a)
		{
			// Only 0 to 255 are looked up in the table; the preview is set even for 0, which has
			// no cell, so its labels and outline stay unchanged.
			if (a >= 0 && a <= 255)
			{
				colorPreviewPanel.BackColor = (Color) IndexedColorPalette.ColorTable[a];
				selectedColor = (Color) IndexedColorPalette.ColorTable[a];
				for (var i = 0; i < cells.Count; i++)
				{
					var t = cells[i] as PaletteCell;
					if (t.Index == a)
					{
						hoverBounds = t.Bounds;
						selectedBounds = t.Bounds;
						selectedIndexLabel.Text = a.ToString();
						if (a >= 0)
						{
							var tc = (Color) IndexedColorPalette.ColorTable[a];
							realColorLabel.Text = tc.ToString();
						}
						hoverIndex = a;
						selectedIndex = a;
						Refresh();
						break;
					}
				}
			}
			else
			{
				// Outside 0 to 255 only the text box changes: 256 shows the same text as the auto
				// button, any other value the default button's text.
				if (a == 256)
					indexTextBox.Text = Resources.StringTable.GetString2(10662);
				else
					indexTextBox.Text = Resources.StringTable.GetString2(10626);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void autoColorButton_Click(object a, EventArgs b)
		{
			selectedIndexLabel.Text = Resources.StringTable.GetString2(10662);
			selectedColor = autoColor;
			colorPreviewPanel.BackColor = selectedColor;
			// 256 is the auto sentinel; no event is raised here.
			selectedIndex = 256;
			indexTextBox.Text = Resources.StringTable.GetString2(10662);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void defaultColorButton_Click(object a, EventArgs b)
		{
			selectedIndexLabel.Text = Resources.StringTable.GetString2(10626);
			selectedColor = defaultColor;
			colorPreviewPanel.BackColor = selectedColor;
			// Default shares index 0 with palette entry 0.
			selectedIndex = 0;
			indexTextBox.Text = Resources.StringTable.GetString2(10626);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void indexTextBox_TextChanged(object a, EventArgs b)
		{
		}

	}
}
