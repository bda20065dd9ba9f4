/*
 * Modal colour picker dialog with two tabs, an indexed palette and a true-colour panel, closed by
 * OK or Cancel. The sdDrawArea passed in is handed to the palette control while the form's
 * controls are built. Change events from both tabs are wired on Load and track which source was
 * used last. The OK click then copies the colour from the visible tab into the public fields that
 * callers read after the dialog closes.
 */
#pragma warning disable SYSLIB0044
#pragma warning disable SYSLIB0003
using Resources;
using System.Numerics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.IO.Compression;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using norvoTia.Main;
using ColorPalette;
namespace norvoTia.cForm
{
[LicenseProvider(typeof(Licensing3.LicenseKeyProvider))]
public class FormColor : Form
	{
		///<summary>
        ///Required designer variable.
        ///</summary>
        private TabControl tabControl;
		private TabPage paletteTabPage;
		private TabPage trueColorTabPage;
		private ColorPalette.ColorPaletteControl colorPalette;
		private TrueColorPanel trueColorPanel;
		private Button okButton;
		private Button cancelButton;
		// The container object for designer-managed components. This member supports the Windows Forms infrastructure.
		private Container components = null;
		/// <summary>
		/// Results read by the caller; set by SelectColor and by the OK click, and left untouched
		/// when the dialog is cancelled.
		/// </summary>
		public Color selectedRGBColor;
		public int selectedColorIndex = 0;
		private norvoTia.Main.sdDrawArea drawArea;
		private bool isTrueColor = false;
		/// <summary>
		/// Reads and writes the palette control's auto colour directly; the form keeps no copy of
		/// it.
		/// </summary>
		public Color ByLayer
		{
		    [MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return colorPalette.autoColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				colorPalette.autoColor = value;
			}
		}
		public Color ByBlock
		{
		    [MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return colorPalette.defaultColor;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				colorPalette.defaultColor = value;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static FormColor()
		{
			LicenseManager.Validate(typeof(FormColor));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FormColor(norvoTia.Main.sdDrawArea draw)
		{
			
			// Must be stored before InitializeComponent, which passes it to the palette control's
			// constructor.
			drawArea = draw;
			//
            // Required for Windows Form Designer support
            //
            InitializeComponent();
			// The change handlers are hooked on Load, once both controls already exist.
			Load += FormColor_Load;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FormColor_Load(object sender, System.EventArgs e)
		{
			colorPalette.AddSelectionChanged(OnPaletteSelectionChanged);
			trueColorPanel.AddColorChanged(OnTrueColorChanged);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnTrueColorChanged()
		{
			// isTrueColor follows the last control that raised a change until OK is pressed, when
			// the tab that is showing decides it. Callers reading IsTrueColor and selectedRGBColor
			// after OK see them come from the same control.
			isTrueColor = true;
			// The palette index box stays disabled while a true colour is the latest choice; a
			// palette change enables it again.
			colorPalette.indexTextBox.Enabled = false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPaletteSelectionChanged()
		{
			isTrueColor = false;
			colorPalette.indexTextBox.Enabled = true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsTrueColor()
		{
			return isTrueColor;
		}
		///<summary>
        ///Clean up any resources being used.
        ///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Designer components are disposed only on an explicit Dispose; the finalizer path
			// skips them.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		///<summary>
        ///Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			tabControl = new System.Windows.Forms.TabControl();
			paletteTabPage = new System.Windows.Forms.TabPage();
			colorPalette = new ColorPalette.ColorPaletteControl(drawArea);
			trueColorTabPage = new System.Windows.Forms.TabPage();
			trueColorPanel = new TrueColorPanel();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			tabControl.SuspendLayout();
			paletteTabPage.SuspendLayout();
			trueColorTabPage.SuspendLayout();
			this.SuspendLayout();
			//
			//tabControl
			//
			tabControl.Controls.Add(paletteTabPage);
			tabControl.Controls.Add(trueColorTabPage);
			tabControl.Dock = System.Windows.Forms.DockStyle.Top;
			tabControl.Location = new System.Drawing.Point(0, 0);
			tabControl.Name = StringTable.GetString2(45210);
			tabControl.SelectedIndex = 0;
			tabControl.Size = new System.Drawing.Size(282, 344);
			tabControl.TabIndex = 0;
			//
			//paletteTabPage
			//
			paletteTabPage.Controls.Add(colorPalette);
			paletteTabPage.Location = new System.Drawing.Point(4, 22);
			paletteTabPage.Name = StringTable.GetString2(45236);
			paletteTabPage.Size = new System.Drawing.Size(274, 318);
			paletteTabPage.TabIndex = 0;
			paletteTabPage.Text = StringTable.GetString2(45266);
			//
			//colorPalette
			//
			colorPalette.Dock = System.Windows.Forms.DockStyle.Fill;
			colorPalette.Location = new System.Drawing.Point(0, 0);
			colorPalette.Name = StringTable.GetString2(45292);
			colorPalette.Size = new System.Drawing.Size(274, 318);
			colorPalette.TabIndex = 0;
			//
			//trueColorTabPage
			//
			trueColorTabPage.Controls.Add(trueColorPanel);
			trueColorTabPage.Location = new System.Drawing.Point(4, 22);
			trueColorTabPage.Name = StringTable.GetString2(45310);
			trueColorTabPage.Size = new System.Drawing.Size(274, 318);
			trueColorTabPage.TabIndex = 1;
			trueColorTabPage.Text = StringTable.GetString2(45338);
			//
			//trueColorPanel
			//
			trueColorPanel.Color = System.Drawing.Color.White;
			trueColorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			trueColorPanel.Location = new System.Drawing.Point(0, 0);
			trueColorPanel.Name = StringTable.GetString2(45362);
			trueColorPanel.Size = new System.Drawing.Size(274, 318);
			trueColorPanel.TabIndex = 0;
			//
			//okButton
			//
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Location = new System.Drawing.Point(48, 352);
			okButton.Name = StringTable.GetString2(45382);
			okButton.Size = new System.Drawing.Size(75, 23);
			okButton.TabIndex = 1;
			okButton.Text = StringTable.GetString2(45400);
			okButton.Click += okButton_Click;
			//
			//cancelButton
			//
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Location = new System.Drawing.Point(176, 352);
			cancelButton.Name = StringTable.GetString2(45408);
			cancelButton.Size = new System.Drawing.Size(75, 23);
			cancelButton.TabIndex = 0;
			cancelButton.Text = StringTable.GetString2(45426);
			//
			//FormColor
			//
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(282, 392);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(tabControl);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			MaximizeBox = false;
			this.Name = StringTable.GetString2(45442);
			ShowIcon = false;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = StringTable.GetString2(45464);
			Load += OnFormLoad;
			this.SizeChanged += FormColor_SizeChanged;
			tabControl.ResumeLayout(false);
			paletteTabPage.ResumeLayout(false);
			trueColorTabPage.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Refresh repaints at once, and Invalidate then queues another paint.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FormColor_SizeChanged(object sender, System.EventArgs e)
		{
			this.Refresh();
			this.Invalidate();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Tab 0 is the palette page, the first one added. On the true-colour tab only the RGB
			// value changes, and selectedColorIndex keeps its previous value.
			if (tabControl.SelectedIndex == 0)
			{
				selectedRGBColor = colorPalette.selectedColor;
				selectedColorIndex = colorPalette.selectedIndex;
				isTrueColor = false;
			}
			else
			{
				selectedRGBColor = trueColorPanel.Color;
				isTrueColor = true;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SelectColor(int color)
		{
			// Preselects a palette index and copies its colour and index into the result fields,
			// so cancelling the dialog leaves these preset values.
			colorPalette.SelectIndex(color);
			selectedRGBColor = colorPalette.selectedColor;
			selectedColorIndex = colorPalette.selectedIndex;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormLoad(object sender, System.EventArgs e)
		{
		}
	}
}
