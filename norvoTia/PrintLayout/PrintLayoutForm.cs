
/*
 * Shows a print-setup dialog for a drawing. It holds a rendered bitmap of the drawing, draws a
 * scaled preview of it on a page, and lets the user set orientation, margins, display type and a
 * drawing-to-paper scale before a preview or print through one PrintDocument. The public
 * constructor takes its dialogs and document from the control's PrinterAtt, so settings stay with
 * the control between openings. SetPreviewBitmap supplies the full-size bitmap that printing uses
 * and a fifth-size copy for the on-form preview. Margin boxes hold inches, while the document
 * holds hundredths of an inch; ShowMargins and ApplyMargins convert between them. Closing
 * re-initialises the tool's drawing and removes this form's PrintPage handler.
 */
namespace PrintLayout
{
    using System;
    using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Printing;

    using norvoTia.sdGeometry;
    using norvoTia.Main;

    using norvoTia.Tools;
    using norvoTia.Professional;
    using Resources;

    public class PrintLayoutForm : System.Windows.Forms.Form
    {
#region private fields
		/// <summary>
		/// Set by SetPreviewBitmap to the same bitmap object as printBitmap.
		/// </summary>
		private System.Drawing.Image previewImage;
		private string documentText;
        private System.Windows.Forms.PrintPreviewDialog printPreviewDialog;
        private System.Windows.Forms.PageSetupDialog pageSetupDialog;
        private System.Drawing.Printing.PrintDocument printDocument;
        private System.Windows.Forms.PrintDialog printDialog;
        private System.Windows.Forms.Button previewButton;
        private System.Windows.Forms.Button printButton;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.Button pageSetupButton;
        private System.Windows.Forms.RadioButton landscapeRadioButton;
        private System.Windows.Forms.RadioButton portraitRadioButton;
        private System.Windows.Forms.GroupBox orientationGroupBox;
        private System.Windows.Forms.TextBox bottomMarginTextBox;
        private System.Windows.Forms.TextBox rightMarginTextBox;
        private System.Windows.Forms.TextBox topMarginTextBox;
        private System.Windows.Forms.Label bottomMarginLabel;
        private System.Windows.Forms.Label rightMarginLabel;
        private System.Windows.Forms.Label topMarginLabel;
        private System.Windows.Forms.Label leftMarginLabel;
        private System.Windows.Forms.TextBox leftMarginTextBox;
        private System.Windows.Forms.GroupBox marginsGroupBox;
        private System.Windows.Forms.Button testButton;
        private System.Windows.Forms.Button centerMarginsButton;
        private System.Windows.Forms.GroupBox displayTypeGroupBox;
        private System.Windows.Forms.Label displayTypeLabel;
        private System.Windows.Forms.Button calculateButton;
        private System.ComponentModel.IContainer components;
        private norvoTia.Tools.sdTool tool;
        private System.Windows.Forms.ComboBox displayTypeComboBox;
        private System.Windows.Forms.GroupBox scaleGroupBox;
        private System.Windows.Forms.CheckBox standardScaleCheckBox;
        private System.Windows.Forms.Label drawingUnitsLabel;
        private System.Windows.Forms.Label paperUnitsLabel;
        private System.Windows.Forms.TextBox paperUnitsTextBox;
        private System.Windows.Forms.TextBox drawingUnitsTextBox;

        /// <summary>
        /// The drawing area that is rendered for printing and handed back to the tool on close.
        /// </summary>
        private norvoTia.Main.sdDrawArea drawArea;
        private norvoTiaCtrl drawControl;
        /// <summary>
        /// When true, DrawPage clears the page to white before drawing the bitmap.
        /// </summary>
        private bool clearBeforePrint;
        private MainMenu mainMenu;
        /// <summary>
        /// Full-resolution image of the drawing. DrawPage, PaintFullPreview and the centring code
        /// measure it.
        /// </summary>
        private System.Drawing.Bitmap printBitmap;
        /// <summary>
        /// About one fifth the size of printBitmap, made by CreateFilledBitmap. OnFormPaint draws
        /// it.
        /// </summary>
        private System.Drawing.Bitmap previewBitmap;

        /// <summary>
        /// Last numbers read from the scale boxes. ReadUnits falls back to them when a box holds no
        /// number.
        /// </summary>
        private double drawingUnits = 1;
        private double paperUnits = 1;
        /// <summary>
        /// Height of the extra gray strip that OnFormPaint paints below its 320-pixel square.
        /// </summary>
        private int previewExtraHeight = 20;
        /// <summary>
        /// When true, OnClosed calls tool.InitializeDrawing. Both constructors set it to true.
        /// </summary>
        private bool reinitializeOnClose = true;
#endregion

#region initializing
        /// <summary>
        /// Builds its own dialogs and document instead of taking them from a control. drawControl,
        /// drawArea and tool stay unset here, so the handlers that use them need the public
        /// constructor.
        /// </summary>
        internal PrintLayoutForm()
		{
            InitializeComponent();

			printPreviewDialog = new PrintPreviewDialog();
			pageSetupDialog = new PageSetupDialog();
			printDialog = new PrintDialog();
			printDocument = new System.Drawing.Printing.PrintDocument();
            printDocument.DocumentName = ResourceStrings.GetString(2130);

			// All three dialogs share one document, so a setting chosen in one of them shows in
			// the others and in printing.
			printPreviewDialog.Document = printDocument;			
			pageSetupDialog.Document = printDocument;
			printDialog.Document = printDocument;

			printDialog.AllowSelection = true;
			printDialog.AllowSomePages = true;
			               			
			pageSetupDialog.AllowMargins = true;

            portraitRadioButton.Checked = true;

            // Dispose and OnClosed remove this handler again.
            printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);

            printDocument.DefaultPageSettings.PaperSize.PaperName = ResourceStrings.GetString(2162);

			printDocument.PrinterSettings = pageSetupDialog.PrinterSettings;

            reinitializeOnClose = true;
        }

        public PrintLayoutForm(sdTool activeTool, sdDrawArea area, norvoTiaCtrl control)
        {
            drawControl = control;
            InitializeComponent();
            drawArea = area;

            // These objects belong to the control and outlive the form. Margins, orientation and
            // printer choice therefore carry over to the next time the form opens.
            printPreviewDialog   = drawControl.PrinterAtt.previewDialog;
            pageSetupDialog = drawControl.PrinterAtt.setupDlg;
            printDialog = drawControl.PrinterAtt.printDlg;
			printDocument = drawControl.PrinterAtt.document;

            portraitRadioButton.Checked = true;

            tool = activeTool;

            // The document is shared, so this handler has to be removed on close. Otherwise every
            // opening of the form would add one more handler to the same document.
            printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);

            // Index 1 is the second combo item, the one that OnDisplayTypeCommitted maps to
            // PD_CAD. Setting SelectedIndex from code does not raise SelectionChangeCommitted.
            if (drawArea.DocInter.printDisplay == norvoTia.Constants.PrintDisplay.PD_CAD)
            {
                displayTypeComboBox.SelectedIndex = 1;
                calculateButton.Visible = true;
            }
            else
            {
                displayTypeComboBox.SelectedIndex = 0;
                calculateButton.Visible = false;
            }
            ShowMargins();
            // If the box was unchecked, checking it raises OnStandardScaleCheckedChanged, which
            // runs the same two calls as the next lines.
            standardScaleCheckBox.Checked = true;
            UpdateScaleInputs();
            // Writes the default scale into the scale boxes. Through ApplyMargins it also rewrites
            // the document margins from the boxes that ShowMargins has just filled.
            ApplyStandardScale();

            reinitializeOnClose = true;
        }

        private void ReadPaperWidth()
        {
			int paperWidth = printDocument.DefaultPageSettings.PaperSize.Width;

			return;
		}

        /// <summary>
        /// Removing a delegate built from the same method on the same instance matches the one
        /// added earlier. Removing it a second time after OnClosed does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			if (printDocument != null)
			{
				printDocument.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
			}
			printBitmap = null;
            previewImage = null;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
#endregion

#region Windows Forms Designer generated code
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.mainMenu = new System.Windows.Forms.MainMenu(this.components);
			this.previewButton = new System.Windows.Forms.Button();
			this.printButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.pageSetupButton = new System.Windows.Forms.Button();
			this.landscapeRadioButton = new System.Windows.Forms.RadioButton();
			this.portraitRadioButton = new System.Windows.Forms.RadioButton();
			this.orientationGroupBox = new System.Windows.Forms.GroupBox();
			this.bottomMarginTextBox = new System.Windows.Forms.TextBox();
			this.rightMarginTextBox = new System.Windows.Forms.TextBox();
			this.topMarginTextBox = new System.Windows.Forms.TextBox();
			this.bottomMarginLabel = new System.Windows.Forms.Label();
			this.rightMarginLabel = new System.Windows.Forms.Label();
			this.topMarginLabel = new System.Windows.Forms.Label();
			this.leftMarginLabel = new System.Windows.Forms.Label();
			this.leftMarginTextBox = new System.Windows.Forms.TextBox();
			this.marginsGroupBox = new System.Windows.Forms.GroupBox();
			this.centerMarginsButton = new System.Windows.Forms.Button();
			this.testButton = new System.Windows.Forms.Button();
			this.displayTypeGroupBox = new System.Windows.Forms.GroupBox();
			this.displayTypeComboBox = new System.Windows.Forms.ComboBox();
			this.displayTypeLabel = new System.Windows.Forms.Label();
			this.calculateButton = new System.Windows.Forms.Button();
			this.scaleGroupBox = new System.Windows.Forms.GroupBox();
			this.paperUnitsLabel = new System.Windows.Forms.Label();
			this.paperUnitsTextBox = new System.Windows.Forms.TextBox();
			this.drawingUnitsTextBox = new System.Windows.Forms.TextBox();
			this.drawingUnitsLabel = new System.Windows.Forms.Label();
			this.standardScaleCheckBox = new System.Windows.Forms.CheckBox();
			this.orientationGroupBox.SuspendLayout();
			this.marginsGroupBox.SuspendLayout();
			this.displayTypeGroupBox.SuspendLayout();
			this.scaleGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// previewButton
			// 
			this.previewButton.Location = new System.Drawing.Point(267, 351);
			this.previewButton.Name = ResourceStrings.GetString(2170);
			this.previewButton.Size = new System.Drawing.Size(75, 23);
			this.previewButton.TabIndex = 3;
            this.previewButton.Text = ResourceStrings.GetString(2196);
            previewButton.Click += new System.EventHandler(OnPreviewButtonClick);
			// 
			// printButton
			// 
			this.printButton.Location = new System.Drawing.Point(434, 351);
			this.printButton.Name = ResourceStrings.GetString(2214);
			this.printButton.Size = new System.Drawing.Size(80, 23);
			this.printButton.TabIndex = 4;
            this.printButton.Text = ResourceStrings.GetString(2236);
            printButton.Click += new System.EventHandler(OnPrintButtonClick);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(520, 351);
			this.closeButton.Name = ResourceStrings.GetString(2250);
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 5;
            this.closeButton.Text = ResourceStrings.GetString(2250);
            closeButton.Click += new System.EventHandler(OnCloseButtonClick);
			// 
			// pageSetupButton
			// 
			this.pageSetupButton.Location = new System.Drawing.Point(348, 351);
			this.pageSetupButton.Name = ResourceStrings.GetString(2262);
			this.pageSetupButton.Size = new System.Drawing.Size(80, 23);
			this.pageSetupButton.TabIndex = 6;
            this.pageSetupButton.Text = ResourceStrings.GetString(2290);
            pageSetupButton.Click += new System.EventHandler(OnPageSetupButtonClick);
			// 
			// landscapeRadioButton
			// 
			this.landscapeRadioButton.Location = new System.Drawing.Point(40, 24);
			this.landscapeRadioButton.Name = ResourceStrings.GetString(2322);
			this.landscapeRadioButton.Size = new System.Drawing.Size(64, 16);
			this.landscapeRadioButton.TabIndex = 0;
            this.landscapeRadioButton.Text = ResourceStrings.GetString(2346);
            landscapeRadioButton.CheckedChanged += new System.EventHandler(OnLandscapeCheckedChanged);
			// 
			// portraitRadioButton
			// 
			this.portraitRadioButton.Location = new System.Drawing.Point(144, 24);
			this.portraitRadioButton.Name = ResourceStrings.GetString(2366);
			this.portraitRadioButton.Size = new System.Drawing.Size(80, 16);
			this.portraitRadioButton.TabIndex = 1;
            this.portraitRadioButton.Text = ResourceStrings.GetString(2392);
            // 
            // orientationGroupBox
            // 
            this.orientationGroupBox.Controls.Add(this.landscapeRadioButton);
			this.orientationGroupBox.Controls.Add(this.portraitRadioButton);
			this.orientationGroupBox.Location = new System.Drawing.Point(352, 106);
			this.orientationGroupBox.Name = ResourceStrings.GetString(492);
			this.orientationGroupBox.Size = new System.Drawing.Size(240, 48);
			this.orientationGroupBox.TabIndex = 2;
			this.orientationGroupBox.TabStop = false;
            this.orientationGroupBox.Text = ResourceStrings.GetString(2414);
            // 
            // bottomMarginTextBox
            // 
            this.bottomMarginTextBox.Location = new System.Drawing.Point(168, 40);
			this.bottomMarginTextBox.Name = ResourceStrings.GetString(2440);
			this.bottomMarginTextBox.Size = new System.Drawing.Size(56, 20);
			this.bottomMarginTextBox.TabIndex = 7;
			// 
			// rightMarginTextBox
			// 
			this.rightMarginTextBox.Location = new System.Drawing.Point(168, 16);
			this.rightMarginTextBox.Name = ResourceStrings.GetString(2462);
			this.rightMarginTextBox.Size = new System.Drawing.Size(56, 20);
			this.rightMarginTextBox.TabIndex = 6;
			// 
			// topMarginTextBox
			// 
			this.topMarginTextBox.Location = new System.Drawing.Point(48, 40);
			this.topMarginTextBox.Name = ResourceStrings.GetString(2482);
			this.topMarginTextBox.Size = new System.Drawing.Size(56, 20);
			this.topMarginTextBox.TabIndex = 5;
			// 
			// bottomMarginLabel
			// 
			this.bottomMarginLabel.Location = new System.Drawing.Point(120, 40);
			this.bottomMarginLabel.Name = ResourceStrings.GetString(626);
			this.bottomMarginLabel.Size = new System.Drawing.Size(48, 16);
			this.bottomMarginLabel.TabIndex = 3;
            this.bottomMarginLabel.Text = ResourceStrings.GetString(2498);
            // 
            // rightMarginLabel
            // 
            this.rightMarginLabel.Location = new System.Drawing.Point(120, 16);
			this.rightMarginLabel.Name = ResourceStrings.GetString(884);
			this.rightMarginLabel.Size = new System.Drawing.Size(40, 16);
			this.rightMarginLabel.TabIndex = 2;
            this.rightMarginLabel.Text = ResourceStrings.GetString(2518);
            // 
            // topMarginLabel
            // 
            this.topMarginLabel.Location = new System.Drawing.Point(16, 40);
			this.topMarginLabel.Name = ResourceStrings.GetString(652);
			this.topMarginLabel.Size = new System.Drawing.Size(48, 16);
			this.topMarginLabel.TabIndex = 1;
            this.topMarginLabel.Text = ResourceStrings.GetString(2536);
            // 
            // leftMarginLabel
            // 
            this.leftMarginLabel.Location = new System.Drawing.Point(16, 16);
			this.leftMarginLabel.Name = ResourceStrings.GetString(44);
			this.leftMarginLabel.Size = new System.Drawing.Size(32, 16);
			this.leftMarginLabel.TabIndex = 0;
            this.leftMarginLabel.Text = ResourceStrings.GetString(2550);
            // 
            // leftMarginTextBox
            // 
            this.leftMarginTextBox.Location = new System.Drawing.Point(48, 16);
			this.leftMarginTextBox.Name = ResourceStrings.GetString(2566);
			this.leftMarginTextBox.Size = new System.Drawing.Size(56, 20);
			this.leftMarginTextBox.TabIndex = 4;
			// 
			// marginsGroupBox
			// 
			this.marginsGroupBox.Controls.Add(this.bottomMarginTextBox);
			this.marginsGroupBox.Controls.Add(this.rightMarginTextBox);
			this.marginsGroupBox.Controls.Add(this.topMarginTextBox);
			this.marginsGroupBox.Controls.Add(this.bottomMarginLabel);
			this.marginsGroupBox.Controls.Add(this.rightMarginLabel);
			this.marginsGroupBox.Controls.Add(this.topMarginLabel);
			this.marginsGroupBox.Controls.Add(this.leftMarginLabel);
			this.marginsGroupBox.Controls.Add(this.leftMarginTextBox);
			this.marginsGroupBox.Controls.Add(this.centerMarginsButton);
			this.marginsGroupBox.Location = new System.Drawing.Point(352, 8);
			this.marginsGroupBox.Name = ResourceStrings.GetString(714);
			this.marginsGroupBox.Size = new System.Drawing.Size(240, 98);
			this.marginsGroupBox.TabIndex = 7;
			this.marginsGroupBox.TabStop = false;
            this.marginsGroupBox.Text = ResourceStrings.GetString(2584);
            // 
            // centerMarginsButton
            // 
            this.centerMarginsButton.Location = new System.Drawing.Point(82, 66);
			this.centerMarginsButton.Name = ResourceStrings.GetString(2610);
			this.centerMarginsButton.Size = new System.Drawing.Size(104, 23);
			this.centerMarginsButton.TabIndex = 9;
            this.centerMarginsButton.Text = ResourceStrings.GetString(2636);
            centerMarginsButton.Click += new System.EventHandler(OnCenterMarginsButtonClick);
            // 
            // testButton
            // 
            this.testButton.Location = new System.Drawing.Point(22, 351);
			this.testButton.Name = ResourceStrings.GetString(2672);
			this.testButton.Size = new System.Drawing.Size(75, 23);
			this.testButton.TabIndex = 8;
            this.testButton.Text = ResourceStrings.GetString(2702);
            testButton.Visible = false;
            testButton.Click += new System.EventHandler(OnTestButtonClick);
            // 
            // displayTypeGroupBox
            // 
            this.displayTypeGroupBox.Controls.Add(this.displayTypeComboBox);
			this.displayTypeGroupBox.Controls.Add(this.displayTypeLabel);
			this.displayTypeGroupBox.Controls.Add(this.calculateButton);
			this.displayTypeGroupBox.Location = new System.Drawing.Point(352, 154);
			this.displayTypeGroupBox.Name = ResourceStrings.GetString(1480);
			this.displayTypeGroupBox.Size = new System.Drawing.Size(240, 80);
			this.displayTypeGroupBox.TabIndex = 9;
			this.displayTypeGroupBox.TabStop = false;
            this.displayTypeGroupBox.Text = ResourceStrings.GetString(2728);
            // 
            // displayTypeComboBox
            // 
            this.displayTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.displayTypeComboBox.ItemHeight = 13;
			this.displayTypeComboBox.Items.AddRange(new object[] {
															ResourceStrings.GetString(2752),
															ResourceStrings.GetString(2770)});
			
			this.displayTypeComboBox.Location = new System.Drawing.Point(16, 48);
			this.displayTypeComboBox.Name = ResourceStrings.GetString(2786);
			this.displayTypeComboBox.Size = new System.Drawing.Size(121, 21);
			this.displayTypeComboBox.TabIndex = 1;
            displayTypeComboBox.SelectionChangeCommitted += new System.EventHandler(OnDisplayTypeCommitted);
            // 
            // displayTypeLabel
            // 
            this.displayTypeLabel.Location = new System.Drawing.Point(8, 24);
			this.displayTypeLabel.Name = ResourceStrings.GetString(600);
			this.displayTypeLabel.Size = new System.Drawing.Size(100, 16);
			this.displayTypeLabel.TabIndex = 0;
            this.displayTypeLabel.Text = ResourceStrings.GetString(2808);
            // 
            // calculateButton
            // 
            this.calculateButton.Location = new System.Drawing.Point(144, 48);
			this.calculateButton.Name = ResourceStrings.GetString(2838);
			this.calculateButton.Size = new System.Drawing.Size(75, 23);
			this.calculateButton.TabIndex = 10;
			this.calculateButton.Text = ResourceStrings.GetString(2770);
			this.calculateButton.Click += new System.EventHandler(OnCalculateButtonClick);
			// 
			// scaleGroupBox
			// 
			this.scaleGroupBox.Controls.Add(this.paperUnitsLabel);
			this.scaleGroupBox.Controls.Add(this.paperUnitsTextBox);
			this.scaleGroupBox.Controls.Add(this.drawingUnitsTextBox);
			this.scaleGroupBox.Controls.Add(this.drawingUnitsLabel);
			this.scaleGroupBox.Controls.Add(this.standardScaleCheckBox);
			this.scaleGroupBox.Location = new System.Drawing.Point(352, 236);
			this.scaleGroupBox.Name = ResourceStrings.GetString(2860);
			this.scaleGroupBox.Size = new System.Drawing.Size(240, 106);
			this.scaleGroupBox.TabIndex = 10;
			this.scaleGroupBox.TabStop = false;
            this.scaleGroupBox.Text = ResourceStrings.GetString(1408);
            // 
            // paperUnitsLabel
            // 
            this.paperUnitsLabel.Location = new System.Drawing.Point(116, 43);
			this.paperUnitsLabel.Name = ResourceStrings.GetString(1464);
			this.paperUnitsLabel.Size = new System.Drawing.Size(32, 16);
			this.paperUnitsLabel.TabIndex = 4;
            this.paperUnitsLabel.Text = ResourceStrings.GetString(2882);
            // 
            // paperUnitsTextBox
            // 
            this.paperUnitsTextBox.Location = new System.Drawing.Point(28, 43);
			this.paperUnitsTextBox.Name = ResourceStrings.GetString(2896);
			this.paperUnitsTextBox.Size = new System.Drawing.Size(80, 20);
			this.paperUnitsTextBox.TabIndex = 3;
            paperUnitsTextBox.TextChanged += new System.EventHandler(OnPaperUnitsTextChanged);
            // 
            // drawingUnitsTextBox
            // 
            this.drawingUnitsTextBox.Location = new System.Drawing.Point(28, 19);
			this.drawingUnitsTextBox.Name = ResourceStrings.GetString(2926);
			this.drawingUnitsTextBox.Size = new System.Drawing.Size(80, 20);
			this.drawingUnitsTextBox.TabIndex = 2;
			this.drawingUnitsTextBox.TextChanged += new System.EventHandler(this.OnDrawingUnitsTextChanged);
			this.drawingUnitsTextBox.ModifiedChanged += new System.EventHandler(this.OnDrawingUnitsModifiedChanged);
			// 
			// drawingUnitsLabel
			// 
			this.drawingUnitsLabel.Location = new System.Drawing.Point(116, 19);
			this.drawingUnitsLabel.Name = ResourceStrings.GetString(574);
			this.drawingUnitsLabel.Size = new System.Drawing.Size(40, 16);
			this.drawingUnitsLabel.TabIndex = 1;
            this.drawingUnitsLabel.Text = ResourceStrings.GetString(2960);
            // 
            // standardScaleCheckBox
            // 
            this.standardScaleCheckBox.Location = new System.Drawing.Point(28, 75);
			this.standardScaleCheckBox.Name = ResourceStrings.GetString(2972);
			this.standardScaleCheckBox.Size = new System.Drawing.Size(88, 24);
			this.standardScaleCheckBox.TabIndex = 0;
            this.standardScaleCheckBox.Text = ResourceStrings.GetString(2994);
            standardScaleCheckBox.CheckedChanged += new System.EventHandler(OnStandardScaleCheckedChanged);
            // 
            // PrintLayoutForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(602, 387);
			this.Controls.Add(this.scaleGroupBox);
			this.Controls.Add(this.displayTypeGroupBox);
			this.Controls.Add(this.testButton);
			this.Controls.Add(this.marginsGroupBox);
			this.Controls.Add(this.pageSetupButton);
			this.Controls.Add(this.closeButton);
			this.Controls.Add(this.printButton);
			this.Controls.Add(this.previewButton);
			this.Controls.Add(this.orientationGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Menu = this.mainMenu;
			this.MinimizeBox = false;
			this.Name = ResourceStrings.GetString(3022);
			this.Text = ResourceStrings.GetString(3052);
            Load += new System.EventHandler(OnFormLoad);
            this.Paint += new System.Windows.Forms.PaintEventHandler(OnFormPaint);
			this.orientationGroupBox.ResumeLayout(false);
			this.marginsGroupBox.ResumeLayout(false);
			this.marginsGroupBox.PerformLayout();
			this.displayTypeGroupBox.ResumeLayout(false);
			this.scaleGroupBox.ResumeLayout(false);
			this.scaleGroupBox.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

#region my methods
        /// <summary>
        /// Delegates to DrawPage. HasMorePages is left false, so each print job is one page.
        /// </summary>
        private void OnPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
  			DrawPage(e.Graphics);
        }

		/// <summary>
		/// Scales the bitmapSize-sized region at the centre of image to fit inside size, keeping
		/// the aspect ratio, and centres it. For example, with size 200x100, bitmapSize 400x100 and
		/// an image of 500x200: scale is min(0.5, 1) = 0.5. offsetX is 50 and offsetY is 50,
		/// marginX is 0 and marginY is 25. The image is drawn at (-25, 0) with a size of 250x100,
		/// so the centre region fills the width.
		/// </summary>
		internal void DrawScaledBitmap(
			System.Drawing.Bitmap image, 
			Size size, 
			Point3D bitmapSize, 
			System.Drawing.Graphics g)
		{
            int imageWidth = image.Width;
            int imageHeight = image.Height;
			
			float scale = 0;
			float scaleX = 0;
			float scaleY = 0;
			
			scaleX = size.Width  / (float)bitmapSize.x;
			scaleY = size.Height / (float)bitmapSize.y;
			
			if (scaleY < scaleX)
			{
				scale = scaleY;
			}
			else
			{
				scale = scaleX;
			}
			
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; 
			
			// The offsets measure how far the centre region sits inside the image. Drawing the
			// whole image shifted back by them puts that region at the margin point.
			float offsetY = (float)(imageHeight - bitmapSize.y) / 2;
			float offsetX = (float)(imageWidth - bitmapSize.x) / 2;
			
            float marginY = (float)(size.Height - (bitmapSize.y * scale)) / 2;
			float marginX = (float)(size.Width - (bitmapSize.x * scale)) / 2;

			g.DrawImage(image, -offsetX * scale + marginX, -offsetY * scale + marginY, imageWidth * scale, imageHeight * scale);
			return;
		}

		private void DrawPage(System.Drawing.Graphics g)
		{
			// The page Graphics of a print job measures in hundredths of an inch, the same unit as
			// the page bounds and margins that follow.
			if (clearBeforePrint == true)
			{
				g.Clear(System.Drawing.Color.White);
			}
			
			// The page is drawn from the full-resolution printBitmap as PaintFullPreview places it,
			// in the hundredths of an inch of the page bounds and margins: its longer side takes the
			// page's shorter side times the scale of the scale boxes, and it starts at the left and
			// top margins. printBitmap must have been set through SetPreviewBitmap before any print
			// or preview runs.
			System.Drawing.Printing.PageSettings page = printDocument.DefaultPageSettings;
			int maxSide = Math.Max(page.Bounds.Width, page.Bounds.Height);
			// For example, on a 850x1100 page with PrinterAtt.scale 254 and both scale boxes
			// equal, the value is 254*72/(1100*25.4) ≈ 0.6545.
			double resolutionScale = drawControl.PrinterAtt.scale * 72.0 / (maxSide * 25.4) / (ReadUnits(paperUnitsTextBox, paperUnits) / ReadUnits(drawingUnitsTextBox, drawingUnits));
			// Continuing that example with a 2000x1500 bitmap: imageScale is 850*0.6545/2000 ≈
			// 0.278. The image prints at about 556x417 hundredths of an inch.
			double imageScale = Math.Min(page.Bounds.Width, page.Bounds.Height) * resolutionScale / Math.Max(printBitmap.Width, printBitmap.Height);
			g.DrawImage(printBitmap, page.Margins.Left, page.Margins.Top, (float)(printBitmap.Width * imageScale), (float)(printBitmap.Height * imageScale));
            return;
		}

		/// <summary>
		/// Scales source to fit inside size, keeping the aspect ratio, by taking the smaller of the
		/// two axis ratios. For example, a 400x200 source into 100x100 gives scale 0.25 and a
		/// 100x50 image. It goes into a 100x55 bitmap, and the 5 extra rows stay transparent. A
		/// scale that truncates a side to 0 makes the Bitmap constructor throw.
		/// </summary>
		internal static System.Drawing.Image CreateFittedImage(Image source, Size size)
		{
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;

			float scale = 0;
			float scaleX = 0;
			float scaleY = 0;
			
			scaleX = size.Width / (float)sourceWidth;
			scaleY = size.Height / (float)sourceHeight;
			
			if (scaleY < scaleX)
			{
				scale = scaleY;
			}
			else
			{
				scale = scaleX;
			}
			
			int targetWidth = (int)(sourceWidth * scale);
			int targetHeight = (int)(sourceHeight * scale);

			System.Drawing.Bitmap result = new Bitmap(targetWidth, targetHeight + 5);
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result);
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; 

			graphics.DrawImage(source, 0, 0, targetWidth, targetHeight);
			graphics.Dispose();

			return result;
		}
		
		/// <summary>
		/// Scales source to cover size, keeping the aspect ratio, by taking the larger axis ratio.
		/// The result can therefore be bigger than size on one axis. For example, a 400x200 source
		/// into 100x100 gives scale 0.5 and a 200x100 result.
		/// </summary>
		internal static Bitmap CreateFilledBitmap(Bitmap source, Size size)
		{
			int sourceWidth = source.Width;
			int sourceHeight = source.Height;
			
			float scale = 0;
			float scaleX = 0;
			float scaleY = 0;
			
			scaleX = size.Width / (float)sourceWidth;
			scaleY = size.Height / (float)sourceHeight;
			
			if (scaleY > scaleX)
			{
				scale = scaleY;
			}
			else
			{
				scale = scaleX;
			}
			
			int targetWidth = (int)(sourceWidth * scale);
			int targetHeight = (int)(sourceHeight * scale);

			System.Drawing.Bitmap result = new Bitmap(targetWidth, targetHeight);
			System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(result);
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic; 

			graphics.DrawImage(source, 0, 0, targetWidth, targetHeight);
			graphics.Dispose();
			return result;
		}

		/// <summary>
		/// Passing null throws at bitmap.Width. printBitmap and previewImage refer to the caller's
		/// bitmap object itself.
		/// </summary>
		public void SetPreviewBitmap(Bitmap bitmap)
		{
            printBitmap = bitmap;

			// Both target sides are 0.2 of the source, so the two axis ratios are almost equal. A
			// 2000x1500 bitmap gives a 400x300 preview.
			previewBitmap = CreateFilledBitmap(
				bitmap, 
				new Size(
				(int)(bitmap.Width * 0.2),
				(int)(bitmap.Height * 0.2)));

            previewImage = bitmap;
			// Queues a repaint, so OnFormPaint then draws the new previewBitmap.
			this.Invalidate();
		}

		/// <summary>
		/// Draws printBitmap itself, rather than the small copy, onto a page shape inside a
		/// 320-pixel square whose corner is at (10, 10). The page is centred in the square. The
		/// image starts at the page's top-left corner plus the scaled margins and is clipped to the
		/// page.
		/// </summary>
		private void PaintFullPreview(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics graphics = e.Graphics;
            
            double marginLeft = printDocument.DefaultPageSettings.Margins.Left;
            double marginTop = printDocument.DefaultPageSettings.Margins.Top;

			double minSide = 0;
			int maxSide = 0;

            int pageWidth = printDocument.DefaultPageSettings.Bounds.Width;
            int pageHeight = printDocument.DefaultPageSettings.Bounds.Height;
            // 300 is the length in pixels of the page's longer side on screen. For a 850x1100
            // page, pageScale is 300/1100 ≈ 0.2727, so the page is drawn as 231x300 pixels.
            double pageScale = 300;

			if (pageWidth > pageHeight)
			{
                minSide = pageHeight;
                maxSide = pageWidth;
                pageScale = (double)(pageScale / maxSide);
			}
			else
			{
                minSide = pageWidth;
                maxSide = pageHeight;
                pageScale = (double)(pageScale / maxSide);
			}

            double pageToScreen = pageScale;

            double imageScale = 1;

			// Sizes the longer bitmap side to the page's shorter side on screen. In the example,
			// 850*0.2727 ≈ 231.8 pixels, so a 2000-wide bitmap gets imageScale 231.8/2000 after
			// the inversion below.
			if (printBitmap.Width > printBitmap.Height)
			{
                imageScale = printBitmap.Width / (minSide * pageToScreen);
			}
			else
			{
                imageScale = printBitmap.Height / (minSide * pageToScreen);
			}

            imageScale = 1 / imageScale;

            // Ratio of printer output to page size. PrinterAtt.scale is treated as millimetres and
            // converted to points (×72/25.4), then divided by the longest page side in hundredths
            // of an inch. The same expression appears in OnFormPaint, DrawPage,
            // OnCenterMarginsButtonClick and ApplyStandardScale, and all five must stay alike for
            // the preview, the printed page, the centring and the default scale to agree.
            double pageResolution = drawControl.PrinterAtt.scale * 72.0 / (maxSide * 25.4);
			
			// Empty or non-numeric text in a scale box keeps the last value read from it. A drawing
			// value of zero gives an infinite unitRatio and a zero resolutionScale.
			double drawingValue = ReadUnits(drawingUnitsTextBox, drawingUnits);
			double paperValue = ReadUnits(paperUnitsTextBox, paperUnits);

            // Storing the values read makes them the fallback for the next read.
            drawingUnits = drawingValue;
            paperUnits = paperValue;

            double unitRatio = paperValue / drawingValue;
            double resolutionScale = pageResolution / unitRatio;
            imageScale *= resolutionScale;

            System.Drawing.Rectangle imageRect = new System.Drawing.Rectangle(
                0,
                0,
                (int)(printBitmap.Width * imageScale),
                (int)(printBitmap.Height * imageScale));

            System.Drawing.Rectangle pageRect = new System.Drawing.Rectangle(
                0,
                0,
                (int)(pageWidth * pageToScreen),
                (int)(pageHeight * pageToScreen));

			int areaLeft = 10;
			int areaTop = 10;

            // Margins are in hundredths of an inch, like the page bounds, so pageScale maps them to
            // preview pixels.
            int offsetLeft = (int)(marginLeft * pageScale);
            int offsetTop = (int)(marginTop * pageScale);

			int areaSize = 320;
			
			// Integer division. With areaLeft 10 and areaSize 320 this gives 165.
			double centerX = (areaLeft + areaSize)/2;
			double centerY = (areaTop + areaSize)/2;
			double pageLeft = centerX - pageRect.Width / 2.0;
			double pageTop = centerY - pageRect.Height / 2.0;

			if (printBitmap != null)
			{
				System.Drawing.SolidBrush whiteBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);							
				System.Drawing.SolidBrush grayBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Gray);
                
				graphics.FillRectangle(grayBrush, areaLeft, areaTop, areaSize, areaSize + 100);
                graphics.FillRectangle(whiteBrush, (int)pageLeft, (int)pageTop, pageRect.Width, pageRect.Height);

                System.Drawing.RectangleF clipRect = new System.Drawing.RectangleF((int)pageLeft,
                    (int)pageTop, pageRect.Width, pageRect.Height);
				
				// The image is drawn on a separate form Graphics whose clip is the white page
				// rectangle, so any part beyond the page edge is cut off. That Graphics is
				// disposed straight after.
				System.Drawing.Graphics formGraphics = this.CreateGraphics();
				formGraphics.Clip = new System.Drawing.Region(clipRect);
				formGraphics.DrawImage(printBitmap, (int)pageLeft + offsetLeft, (int)pageTop + offsetTop, imageRect.Width, imageRect.Height);
				formGraphics.Dispose();
			}
		}

		/// <summary>
		/// Paints the small page preview in a 320-pixel square at the form's top-left corner. It
		/// reads previewBitmap before its null check, so SetPreviewBitmap must have run before the
		/// first paint. A scale text box that holds no number keeps its last value.
		/// </summary>
		private void OnFormPaint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Drawing.Graphics graphics = e.Graphics;

            double marginLeft = printDocument.DefaultPageSettings.Margins.Left;
            double marginTop = printDocument.DefaultPageSettings.Margins.Top;

			double minSide = 0;
			int maxSide = 0;

            int pageWidth = printDocument.DefaultPageSettings.Bounds.Width;
            int pageHeight = printDocument.DefaultPageSettings.Bounds.Height;
            // Same page-to-screen mapping as PaintFullPreview. The longer page side becomes 300
            // pixels.
            double pageScale = 300;

			if (pageWidth > pageHeight)
			{
                minSide = pageHeight;
                maxSide = pageWidth;
                pageScale = (double)(pageScale / maxSide);
			}
			else
			{
                minSide = pageWidth;
                maxSide = pageHeight;
                pageScale = (double)(pageScale / maxSide);
			}

            double pageToScreen = pageScale;
            double imageScale = 1;

			// Makes the preview bitmap's longer side match the page's shorter side on screen,
			// before the print scale is applied.
			if (previewBitmap.Width > previewBitmap.Height) 
			{
                imageScale = previewBitmap.Width / (minSide * pageToScreen);
			}
			else
			{
                imageScale = previewBitmap.Height / (minSide * pageToScreen);
			}

            imageScale = 1 / imageScale;

            double pageResolution = drawControl.PrinterAtt.scale * 72.0 / (maxSide * 25.4);
			
			double drawingValue = ReadUnits(drawingUnitsTextBox, drawingUnits);
			double paperValue = ReadUnits(paperUnitsTextBox, paperUnits);

            // Storing the values read makes them the fallback for the next paint, centring or
            // print.
            drawingUnits = drawingValue;
            paperUnits = paperValue;

            double unitRatio = paperValue / drawingValue;
            double resolutionScale = pageResolution / unitRatio;
            imageScale *= resolutionScale;

            System.Drawing.Rectangle imageRect = new System.Drawing.Rectangle(
                0,
                0,
                (int)(previewBitmap.Width * imageScale),
                (int)(previewBitmap.Height * imageScale));

            System.Drawing.Rectangle pageRect = new System.Drawing.Rectangle(
                0,
                0,
                (int)(pageWidth * pageToScreen),
                (int)(pageHeight * pageToScreen));

			int areaLeft = 0;
			int areaTop = 0;

            int offsetLeft = (int)(marginLeft * pageScale);
            int offsetTop = (int)(marginTop * pageScale);

			int areaSize = 320;
			
			// (0 + 320) / 2 = 160, the centre of the square in both directions.
			double centerX = (areaLeft + areaSize)/2;
			double centerY = (areaTop + areaSize)/2;

			double pageLeft = centerX - pageRect.Width / 2.0 ;
			double pageTop = centerY - pageRect.Height / 2.0 ;

            // The image is centred on the square and then shifted by the margins. PaintFullPreview
            // instead puts it at the page's top-left corner.
            double imageLeft = centerX - imageRect.Width / 2.0;
            double imageTop = centerY - imageRect.Height / 2.0;

			if (previewBitmap != null)
			{
				System.Drawing.SolidBrush whiteBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);							
				System.Drawing.SolidBrush grayBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Gray);
                
				// Gray backdrop of 320x340 pixels, with previewExtraHeight at 20.
				graphics.FillRectangle(grayBrush, areaLeft, areaTop, areaSize, areaSize + previewExtraHeight);

                graphics.FillRectangle(whiteBrush, (int)pageLeft, (int)pageTop, pageRect.Width, pageRect.Height);

                System.Drawing.RectangleF clipRect = new System.Drawing.RectangleF((int)pageLeft, 
                    (int)pageTop, pageRect.Width, pageRect.Height);

				// Clipping to the page rectangle hides the parts of the image that fall outside
				// the page.
				System.Drawing.Graphics formGraphics = this.CreateGraphics();
				formGraphics.Clip = new System.Drawing.Region(clipRect);
				formGraphics.DrawImage(previewBitmap, (int)imageLeft + offsetLeft, (int)imageTop + offsetTop, imageRect.Width, imageRect.Height);
				formGraphics.Dispose();
			}
		}

		/// <summary>
		/// Only the landscape button has a handler. Both radio buttons sit in one group box, so
		/// this fires when landscape is selected and also when it is cleared, which covers the
		/// portrait choice. Refresh repaints at once with the page bounds for the new orientation.
		/// </summary>
		private void OnLandscapeCheckedChanged(object sender, System.EventArgs e)
		{
			printDocument.DefaultPageSettings.Landscape = landscapeRadioButton.Checked;
			this.Refresh();
		}

		private void OnPrintButtonClick(object sender, System.EventArgs e)
		{
			// Prints at once with the document's current settings, without showing printDialog.
			// The page comes from DrawPage.
			printDocument.Print();
		}

		private void OnPreviewButtonClick(object sender, System.EventArgs e)
		{
			// The preview dialog runs the same PrintPage handler, so what it shows is what
			// DrawPage prints.
			printPreviewDialog.UseAntiAlias = true;
			printPreviewDialog.WindowState = System.Windows.Forms.FormWindowState.Normal;
			printPreviewDialog.ShowDialog();
		}

		private void OnPageSetupButtonClick(object sender, System.EventArgs e)
		{
			// Nothing changes unless the user confirms with OK.
			if  (pageSetupDialog.ShowDialog() == DialogResult.OK)
			{
                printDocument.DefaultPageSettings = pageSetupDialog.PageSettings;
				printDocument.PrinterSettings = pageSetupDialog.PrinterSettings;

				// Under the public constructor, setupDlg is the same dialog as pageSetupDialog, so
				// these lines assign the settings to the object they already came from.
				drawControl.PrinterAtt.setupDlg.PageSettings = pageSetupDialog.PageSettings;
				drawControl.PrinterAtt.setupDlg.PrinterSettings = pageSetupDialog.PrinterSettings;

				norvoTia.External.Rendering.IImageGeneral renderedImage;
				// Renders the drawing again for the new page settings. Paper width, height and
				// scale are passed by ref, so the render can update PrinterAtt's values, which the
				// scale formulas read.
				renderedImage = drawArea.RenderGraphic.PrintingEx(
                    false,
					ref drawControl.PrinterAtt.paperWidth,
					ref drawControl.PrinterAtt.paperHeight,
					ref drawControl.PrinterAtt.scale);

				System.Drawing.Image image = 
                    (renderedImage as norvoTia.Professional.ImageGeneral).image;

				// If the render gives no image, the previous bitmaps stay.
				if (image != null)
				{
					this.SetPreviewBitmap(image as System.Drawing.Bitmap);
				}

				this.Refresh();
			}
		}

        private void OnFormLoad(object sender, System.EventArgs e)
        {
		}

		/// <summary>
		/// testButton is hidden in InitializeComponent. Its click applies the typed margins to the
		/// document.
		/// </summary>
		private void OnTestButtonClick(object sender, System.EventArgs e)
		{
            ApplyMargins();
        }

        /// <summary>
        /// Shows the document margins in inches. The margins are in hundredths of an inch, so 100
        /// shows as 1 in the resource format. A box that comes out empty gets the resource default
        /// instead.
        /// </summary>
        private void ShowMargins()
        {
            leftMarginTextBox.Text = 
                ((double)(printDocument.DefaultPageSettings.Margins.Left / 100.0)).ToString(ResourceStrings.GetString(3078));
            
			rightMarginTextBox.Text = 
                ((double)(printDocument.DefaultPageSettings.Margins.Right / 100.0)).ToString(ResourceStrings.GetString(3078));
            
			topMarginTextBox.Text = 
                ((double)(printDocument.DefaultPageSettings.Margins.Top / 100.0)).ToString(ResourceStrings.GetString(3078));

			bottomMarginTextBox.Text = 
                ((double)(printDocument.DefaultPageSettings.Margins.Bottom / 100.0)).ToString(ResourceStrings.GetString(3078));

			if (leftMarginTextBox.Text == "")
			{
                leftMarginTextBox.Text = ResourceStrings.GetString(3090);
            }

            if (rightMarginTextBox.Text == "")
            {
                rightMarginTextBox.Text = ResourceStrings.GetString(3090);
            }

            if (topMarginTextBox.Text == "")
            {
                topMarginTextBox.Text = ResourceStrings.GetString(3090);
            }
            
			if (bottomMarginTextBox.Text == "")
            {
                bottomMarginTextBox.Text = ResourceStrings.GetString(3090);
            }
        }

        /// <summary>
        /// Any text that double.Parse rejects, including empty text, gives 0. A bad margin box
        /// therefore sets that margin to 0. Parsing uses the current culture.
        /// </summary>
        private double ParseTextBox(TextBox tb)
        {            
			try
			{
				double value = double.Parse(tb.Text);

				return value;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Computes top and left margins that centre the scaled print image on the page. Bounds and
		/// margins are both in hundredths of an inch. Negative values, meaning the image is larger
		/// than the page, are clamped to 0.
		/// </summary>
		private void OnCenterMarginsButtonClick(object sender, System.EventArgs e)
		{
			int maxSide = 0;
            int pageWidth = printDocument.DefaultPageSettings.Bounds.Width;
            int pageHeight = printDocument.DefaultPageSettings.Bounds.Height;

			if (pageWidth > pageHeight)
			{
                maxSide = pageWidth;
			}
			else
			{
                maxSide = pageHeight;
			}

            // Here the image size is printBitmap's pixel size times resolutionScale only. For
            // example, on a 850x1100 page with resolutionScale ≈ 0.6545 and a 1000x800 bitmap, the
            // image is 654.5x523.6. leftSpace is 97.7 and topSpace is 288.2, so the margins become
            // Left 97 and Top 288 after truncation.
            double imageScale = 1;
            double pageResolution = drawControl.PrinterAtt.scale * 72.0 / (maxSide * 25.4);
			
			double drawingValue = ReadUnits(drawingUnitsTextBox, drawingUnits);
			double paperValue = ReadUnits(paperUnitsTextBox, paperUnits);

            drawingUnits = drawingValue;
            paperUnits = paperValue;

            double unitRatio = paperValue / drawingValue;
            double resolutionScale = pageResolution / unitRatio;
            imageScale *= resolutionScale;

            double paperHeight = printDocument.DefaultPageSettings.Bounds.Height;
            double paperWidth = printDocument.DefaultPageSettings.Bounds.Width;

            double imageHeight = imageScale * printBitmap.Height;
            double imageWidth = imageScale * printBitmap.Width;

            double topSpace = (paperHeight - imageHeight) / 2.0;
            double leftSpace = (paperWidth - imageWidth) / 2.0;

            double topInches = topSpace / 100.0;
            double leftInches = leftSpace / 100.0;

            if ((leftInches * 100) < 0) leftInches = 0;
            if ((topInches * 100) < 0) topInches = 0;

            // Only the top and left margins change. The right and bottom margins keep their
            // values.
            printDocument.DefaultPageSettings.Margins.Top = (int)(topInches * 100);
            printDocument.DefaultPageSettings.Margins.Left = (int)(leftInches * 100);

			// ShowMargins writes the new margins into the boxes. ApplyMargins then reads them
			// back, so the document ends up with the margins as the boxes show them, and the form
			// repaints.
			ShowMargins();
			ApplyMargins();
		}

        protected override void OnClosed(System.EventArgs e)
        {
			// Hands the drawing area back to the active tool when the form closes, whatever way it
			// was closed.
			if (reinitializeOnClose == true)
			{
				tool.InitializeDrawing(drawArea);
			}

			// The document belongs to the control and lives on after the form. Without this, later
			// prints would still call DrawPage on the closed form.
			if (printDocument != null)
			{
				printDocument.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(OnPrintPage);
			}

			base.OnClosed(e);
		}

		private void OnCalculateButtonClick(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// When the form is shown with ShowDialog, the button's Cancel result closes the form after
		/// this handler. OnClosed then calls InitializeDrawing a second time.
		/// </summary>
		private void OnCloseButtonClick(object sender, System.EventArgs e)
		{
			tool.InitializeDrawing(drawArea);
		}

		private void OnDisplayTypeCommitted(object sender, System.EventArgs e)
		{
			// Matches the selected text against the same two resource strings that fill the combo
			// box. The first item selects pixel display, renders the drawing again and replaces
			// the bitmaps.
			if (displayTypeComboBox.SelectedItem.ToString() == ResourceStrings.GetString(2752))
			{
                drawArea.DocInter.printDisplay = norvoTia.Constants.PrintDisplay.PD_PIXEL;
                calculateButton.Visible = false;

				norvoTia.External.Rendering.IImageGeneral renderedImage;
				renderedImage = drawArea.RenderGraphic.PrintingEx(
                    false,
					ref drawControl.PrinterAtt.paperWidth,
					ref drawControl.PrinterAtt.paperHeight,
					ref drawControl.PrinterAtt.scale);

				System.Drawing.Image image = 
                    (renderedImage as norvoTia.Professional.ImageGeneral).image;

				this.SetPreviewBitmap(image as System.Drawing.Bitmap);
			}
            else if (displayTypeComboBox.SelectedItem.ToString() == ResourceStrings.GetString(2770))
			{
				drawArea.DocInter.printDisplay = norvoTia.Constants.PrintDisplay.PD_CAD;
                calculateButton.Visible = true;
			}
			else
			{
				calculateButton.Visible = false;
			}
		}

		/// <summary>
		/// Checking the box writes the standard scale. Unchecking it keeps the current values and
		/// only enables the boxes for editing.
		/// </summary>
		private void OnStandardScaleCheckedChanged(object sender, System.EventArgs e)
		{
			if (standardScaleCheckBox.Checked == true)
			{
				ApplyStandardScale();
			}
			
			UpdateScaleInputs();
		}

		/// <summary>
		/// Sets the paper box to pageResolution, so that in the paint and print code
		/// resolutionScale equals pageResolution times the drawing value divided by that paper
		/// value. That is the drawing value itself, up to the rounding of the resource format. For
		/// example, PrinterAtt.scale 254 on a page whose longer side is 1100 gives about 0.6545.
		/// Setting the boxes' text raises their TextChanged handlers.
		/// </summary>
		private void ApplyStandardScale()
		{	
			int maxSide = 0;
            int pageWidth = printDocument.DefaultPageSettings.Bounds.Width;
            int pageHeight = printDocument.DefaultPageSettings.Bounds.Height;

			if (pageWidth > pageHeight)
			{
				maxSide = pageWidth;
			}
			else
			{
				maxSide = pageHeight;
			}

            double pageResolution = drawControl.PrinterAtt.scale * 72.0 / (maxSide * 25.4);

			drawingUnitsTextBox.Text = ResourceStrings.GetString(3096);
			paperUnitsTextBox.Text = pageResolution.ToString(ResourceStrings.GetString(3102));

			// Re-applies the margin boxes and refreshes, so the preview shows the new scale.
			ApplyMargins();
		}

		/// <summary>
		/// While the standard scale is on, both boxes are disabled so they keep the computed
		/// values.
		/// </summary>
		private void UpdateScaleInputs()
		{
			if (standardScaleCheckBox.Checked == true)
			{
                paperUnitsTextBox.Enabled = false;
				drawingUnitsTextBox.Enabled = false;
			}
			else
			{
                paperUnitsTextBox.Enabled = true;
				drawingUnitsTextBox.Enabled = true;
			}
		}

        /// <summary>
        /// Empty boxes first get the resource default. Each box is then read as inches, multiplied
        /// by 100 and truncated to whole hundredths, so "0.75" becomes 75. A new Margins object
        /// replaces the old one, and its constructor throws ArgumentException for a negative value.
        /// </summary>
        private void ApplyMargins()
        {
			if (leftMarginTextBox.Text == "")
			{
                leftMarginTextBox.Text = ResourceStrings.GetString(3090);
            }
            
            if (rightMarginTextBox.Text == "")
			{
                rightMarginTextBox.Text = ResourceStrings.GetString(3090);
            }
            
            if (topMarginTextBox.Text == "")
			{
                topMarginTextBox.Text = ResourceStrings.GetString(3090);
            }

            if (bottomMarginTextBox.Text == "")
			{
                bottomMarginTextBox.Text = ResourceStrings.GetString(3090);
            }

			double left = ParseTextBox(leftMarginTextBox) * 100;
			double right = ParseTextBox(rightMarginTextBox) * 100;
			double top = ParseTextBox(topMarginTextBox) * 100;
			double bottom = ParseTextBox(bottomMarginTextBox) * 100;

            printDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins((int)left,
                (int)right, (int)top, (int)bottom);

            this.Refresh();
        }

        /// <summary>
        /// The number in a scale text box; empty or non-numeric text gives the last value read
        /// from it.
        /// </summary>
        private static double ReadUnits(System.Windows.Forms.TextBox box, double lastValue)
        {
            double value;
            // Parsing uses the current culture, so the decimal separator follows the user's
            // locale.
            return double.TryParse(box.Text, out value) ? value : lastValue;
        }

        /// <summary>
        /// The parsed value is not stored. The paint, print and centring code read the box again
        /// through ReadUnits.
        /// </summary>
        private void OnDrawingUnitsTextChanged(object sender, System.EventArgs e)
        {
			double value = 0;
			double.TryParse(drawingUnitsTextBox.Text, out value);
        }

		private void OnPaperUnitsTextChanged(object sender, System.EventArgs e)
		{
            double value = 0;
			double.TryParse(paperUnitsTextBox.Text, out value);		
		}

        private void OnDrawingUnitsModifiedChanged(object sender, System.EventArgs e)
        {
			double value = 0;
            double.TryParse(paperUnitsTextBox.Text, out value);		
		}	
        #endregion
    }
}
