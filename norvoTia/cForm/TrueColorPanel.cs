/*
 * Keeps one colour, three 0-255 up-down boxes and a preview panel in step. A box edit rebuilds the
 * colour from all three boxes, and setting Color writes the colour back into the boxes. Either
 * path ends by calling the changed handlers once. The updating flag stops the setter's own box
 * writes from counting as edits.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using ColorPalette;

namespace norvoTia.cForm
{
	/// <summary>
	/// True-colour page of the colour dialog: red, green and blue boxes (0-255) with a preview of
	/// the resulting colour. Every change of the colour, from the boxes or through Color, calls
	/// the handlers added with AddColorChanged.
	/// </summary>
	internal class TrueColorPanel : UserControl
	{
		private ColorChangedHandler colorChanged;
		private readonly NumericUpDown redBox;
		private readonly NumericUpDown greenBox;
		private readonly NumericUpDown blueBox;
		private readonly Panel previewPanel;
		private Color color = Color.White;
		/// <summary>
		/// True only while ShowColor writes the boxes. Without it, setting Color could raise the
		/// change up to three extra times, with half-updated colours.
		/// </summary>
		private bool updating;

		public TrueColorPanel()
		{
			redBox = CreateBox(0);
			greenBox = CreateBox(1);
			blueBox = CreateBox(2);
			Controls.Add(CreateLabel("R", 0));
			Controls.Add(CreateLabel("G", 1));
			Controls.Add(CreateLabel("B", 2));
			Controls.Add(redBox);
			Controls.Add(greenBox);
			Controls.Add(blueBox);
			previewPanel = new Panel();
			previewPanel.BorderStyle = BorderStyle.FixedSingle;
			previewPanel.Location = new Point(12, 12 + 3 * 30);
			previewPanel.Size = new Size(120, 60);
			Controls.Add(previewPanel);
			// Puts the starting white (255, 255, 255) into the boxes, which start at 0, and tints
			// the preview. No handler is called here.
			ShowColor();
		}

		private Label CreateLabel(string text, int row)
		{
			Label label = new Label();
			label.Text = text;
			label.AutoSize = true;
			label.Location = new Point(12, 14 + row * 30);
			return label;
		}

		private NumericUpDown CreateBox(int row)
		{
			NumericUpDown box = new NumericUpDown();
			box.Minimum = 0;
			box.Maximum = 255;
			box.Location = new Point(36, 12 + row * 30);
			box.Size = new Size(96, 20);
			box.ValueChanged += OnBoxChanged;
			return box;
		}

		/// <summary>
		/// The chosen colour.
		/// </summary>
		public Color Color
		{
			get { return color; }
			set
			{
				// Rebuilt from R, G and B only, so a translucent value is stored as opaque.
				color = Color.FromArgb(value.R, value.G, value.B);
				ShowColor();
				RaiseColorChanged();
			}
		}

		public void AddColorChanged(ColorChangedHandler handler)
		{
			// Compare-and-swap loop: if another thread changed colorChanged between the read and
			// the exchange, the combine is redone, so no handler is lost.
			ColorChangedHandler current = colorChanged;
			ColorChangedHandler expected;
			do
			{
				expected = current;
				ColorChangedHandler combined = (ColorChangedHandler)Delegate.Combine(expected, handler);
				current = Interlocked.CompareExchange(ref colorChanged, combined, expected);
			} while (!ReferenceEquals(current, expected));
		}

		private void ShowColor()
		{
			updating = true;
			redBox.Value = color.R;
			greenBox.Value = color.G;
			blueBox.Value = color.B;
			updating = false;
			previewPanel.BackColor = color;
		}

		private void OnBoxChanged(object sender, EventArgs e)
		{
			if (updating)
			{
				return;
			}
			color = Color.FromArgb((int)redBox.Value, (int)greenBox.Value, (int)blueBox.Value);
			previewPanel.BackColor = color;
			RaiseColorChanged();
		}

		private void RaiseColorChanged()
		{
			// Copied to a local so the delegate cannot change between the null test and the call.
			ColorChangedHandler handler = colorChanged;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
