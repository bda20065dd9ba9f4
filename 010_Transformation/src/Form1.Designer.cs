namespace Transformation
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.norvoTiaCtrl1 = new norvoTia.Professional.norvoTiaCtrl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.button2 = new System.Windows.Forms.Button();
			this.btSave = new System.Windows.Forms.Button();
			this.btOpen = new System.Windows.Forms.Button();
			this.butOrtho = new System.Windows.Forms.Button();
			this.butPerspective = new System.Windows.Forms.Button();
			this.chkMagnifier = new System.Windows.Forms.CheckBox();
			this.butGouraud = new System.Windows.Forms.Button();
			this.butShade = new System.Windows.Forms.Button();
			this.butWire = new System.Windows.Forms.Button();
			this.butPrint = new System.Windows.Forms.Button();
			this.butImage = new System.Windows.Forms.Button();
			this.butTop = new System.Windows.Forms.Button();
			this.buBottom = new System.Windows.Forms.Button();
			this.butFront = new System.Windows.Forms.Button();
			this.butBack = new System.Windows.Forms.Button();
			this.butLeft = new System.Windows.Forms.Button();
			this.butRight = new System.Windows.Forms.Button();
			this.button5 = new System.Windows.Forms.Button();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.button4 = new System.Windows.Forms.Button();
			this.button3 = new System.Windows.Forms.Button();
			this.button1 = new System.Windows.Forms.Button();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// norvoTiaCtrl1
			// 
			this.norvoTiaCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.norvoTiaCtrl1.Location = new System.Drawing.Point(0, 0);
			this.norvoTiaCtrl1.Name = "norvoTiaCtrl1";
			this.norvoTiaCtrl1.Size = new System.Drawing.Size(657, 620);
			this.norvoTiaCtrl1.TabIndex = 0;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.button2);
			this.panel1.Controls.Add(this.btSave);
			this.panel1.Controls.Add(this.btOpen);
			this.panel1.Controls.Add(this.butOrtho);
			this.panel1.Controls.Add(this.butPerspective);
			this.panel1.Controls.Add(this.chkMagnifier);
			this.panel1.Controls.Add(this.butGouraud);
			this.panel1.Controls.Add(this.butShade);
			this.panel1.Controls.Add(this.butWire);
			this.panel1.Controls.Add(this.butPrint);
			this.panel1.Controls.Add(this.butImage);
			this.panel1.Controls.Add(this.butTop);
			this.panel1.Controls.Add(this.buBottom);
			this.panel1.Controls.Add(this.butFront);
			this.panel1.Controls.Add(this.butBack);
			this.panel1.Controls.Add(this.butLeft);
			this.panel1.Controls.Add(this.butRight);
			this.panel1.Controls.Add(this.button5);
			this.panel1.Controls.Add(this.propertyGrid1);
			this.panel1.Controls.Add(this.button4);
			this.panel1.Controls.Add(this.button3);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Location = new System.Drawing.Point(657, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(214, 642);
			this.panel1.TabIndex = 1;
			this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(107, 224);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(89, 35);
			this.button2.TabIndex = 24;
			this.button2.Text = "Bounding Box Recalculation";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click_2);
			// 
			// btSave
			// 
			this.btSave.Location = new System.Drawing.Point(102, 9);
			this.btSave.Name = "btSave";
			this.btSave.Size = new System.Drawing.Size(95, 25);
			this.btSave.TabIndex = 23;
			this.btSave.Text = "Save As";
			this.btSave.UseVisualStyleBackColor = true;
			this.btSave.Click += new System.EventHandler(this.btSave_Click);
			// 
			// btOpen
			// 
			this.btOpen.Location = new System.Drawing.Point(7, 9);
			this.btOpen.Name = "btOpen";
			this.btOpen.Size = new System.Drawing.Size(90, 25);
			this.btOpen.TabIndex = 22;
			this.btOpen.Text = "Open";
			this.btOpen.UseVisualStyleBackColor = true;
			this.btOpen.Click += new System.EventHandler(this.btOpen_Click);
			// 
			// butOrtho
			// 
			this.butOrtho.Location = new System.Drawing.Point(6, 261);
			this.butOrtho.Name = "butOrtho";
			this.butOrtho.Size = new System.Drawing.Size(90, 25);
			this.butOrtho.TabIndex = 21;
			this.butOrtho.Text = "Orthographic";
			this.butOrtho.UseVisualStyleBackColor = true;
			this.butOrtho.Click += new System.EventHandler(this.button2_Click_1);
			// 
			// butPerspective
			// 
			this.butPerspective.Location = new System.Drawing.Point(102, 261);
			this.butPerspective.Name = "butPerspective";
			this.butPerspective.Size = new System.Drawing.Size(95, 25);
			this.butPerspective.TabIndex = 20;
			this.butPerspective.Text = "Perspective";
			this.butPerspective.UseVisualStyleBackColor = true;
			this.butPerspective.Click += new System.EventHandler(this.button6_Click);
			// 
			// chkMagnifier
			// 
			this.chkMagnifier.AutoSize = true;
			this.chkMagnifier.Location = new System.Drawing.Point(7, 238);
			this.chkMagnifier.Name = "chkMagnifier";
			this.chkMagnifier.Size = new System.Drawing.Size(92, 17);
			this.chkMagnifier.TabIndex = 19;
			this.chkMagnifier.Text = "MagnifierView";
			this.chkMagnifier.UseVisualStyleBackColor = true;
			this.chkMagnifier.CheckedChanged += new System.EventHandler(this.chkMagnifier_CheckedChanged);
			// 
			// butGouraud
			// 
			this.butGouraud.Location = new System.Drawing.Point(134, 129);
			this.butGouraud.Name = "butGouraud";
			this.butGouraud.Size = new System.Drawing.Size(63, 35);
			this.butGouraud.TabIndex = 18;
			this.butGouraud.Text = "Gouraud Shaded";
			this.butGouraud.UseVisualStyleBackColor = true;
			this.butGouraud.Click += new System.EventHandler(this.butGouraud_Click);
			// 
			// butShade
			// 
			this.butShade.Location = new System.Drawing.Point(70, 129);
			this.butShade.Name = "butShade";
			this.butShade.Size = new System.Drawing.Size(58, 35);
			this.butShade.TabIndex = 17;
			this.butShade.Text = "Flat Shaded";
			this.butShade.UseVisualStyleBackColor = true;
			this.butShade.Click += new System.EventHandler(this.butShade_Click);
			// 
			// butWire
			// 
			this.butWire.Location = new System.Drawing.Point(7, 129);
			this.butWire.Name = "butWire";
			this.butWire.Size = new System.Drawing.Size(57, 35);
			this.butWire.TabIndex = 16;
			this.butWire.Text = "Wire";
			this.butWire.UseVisualStyleBackColor = true;
			this.butWire.Click += new System.EventHandler(this.butWire_Click);
			// 
			// butPrint
			// 
			this.butPrint.Location = new System.Drawing.Point(102, 97);
			this.butPrint.Name = "butPrint";
			this.butPrint.Size = new System.Drawing.Size(95, 26);
			this.butPrint.TabIndex = 15;
			this.butPrint.Text = "Print";
			this.butPrint.UseVisualStyleBackColor = true;
			this.butPrint.Click += new System.EventHandler(this.butPrint_Click);
			// 
			// butImage
			// 
			this.butImage.Location = new System.Drawing.Point(7, 97);
			this.butImage.Name = "butImage";
			this.butImage.Size = new System.Drawing.Size(89, 26);
			this.butImage.TabIndex = 14;
			this.butImage.Text = "Save Image";
			this.butImage.UseVisualStyleBackColor = true;
			this.butImage.Click += new System.EventHandler(this.butImage_Click);
			// 
			// butTop
			// 
			this.butTop.Location = new System.Drawing.Point(7, 170);
			this.butTop.Name = "butTop";
			this.butTop.Size = new System.Drawing.Size(57, 23);
			this.butTop.TabIndex = 13;
			this.butTop.Text = "Top";
			this.butTop.UseVisualStyleBackColor = true;
			this.butTop.Click += new System.EventHandler(this.butTop_Click);
			// 
			// buBottom
			// 
			this.buBottom.Location = new System.Drawing.Point(7, 199);
			this.buBottom.Name = "buBottom";
			this.buBottom.Size = new System.Drawing.Size(57, 23);
			this.buBottom.TabIndex = 12;
			this.buBottom.Text = "Bottom";
			this.buBottom.UseVisualStyleBackColor = true;
			this.buBottom.Click += new System.EventHandler(this.buBottom_Click);
			// 
			// butFront
			// 
			this.butFront.Location = new System.Drawing.Point(134, 170);
			this.butFront.Name = "butFront";
			this.butFront.Size = new System.Drawing.Size(65, 23);
			this.butFront.TabIndex = 11;
			this.butFront.Text = "Front";
			this.butFront.UseVisualStyleBackColor = true;
			this.butFront.Click += new System.EventHandler(this.butFront_Click);
			// 
			// butBack
			// 
			this.butBack.Location = new System.Drawing.Point(134, 199);
			this.butBack.Name = "butBack";
			this.butBack.Size = new System.Drawing.Size(63, 23);
			this.butBack.TabIndex = 10;
			this.butBack.Text = "Back";
			this.butBack.UseVisualStyleBackColor = true;
			this.butBack.Click += new System.EventHandler(this.butBack_Click);
			// 
			// butLeft
			// 
			this.butLeft.Location = new System.Drawing.Point(70, 170);
			this.butLeft.Name = "butLeft";
			this.butLeft.Size = new System.Drawing.Size(58, 23);
			this.butLeft.TabIndex = 9;
			this.butLeft.Text = "left";
			this.butLeft.UseVisualStyleBackColor = true;
			this.butLeft.Click += new System.EventHandler(this.butLeft_Click);
			// 
			// butRight
			// 
			this.butRight.Location = new System.Drawing.Point(70, 199);
			this.butRight.Name = "butRight";
			this.butRight.Size = new System.Drawing.Size(58, 23);
			this.butRight.TabIndex = 8;
			this.butRight.Text = "Right";
			this.butRight.UseVisualStyleBackColor = true;
			this.butRight.Click += new System.EventHandler(this.butRight_Click);
			// 
			// button5
			// 
			this.button5.Location = new System.Drawing.Point(6, 37);
			this.button5.Name = "button5";
			this.button5.Size = new System.Drawing.Size(90, 25);
			this.button5.TabIndex = 5;
			this.button5.Text = "Zoom All";
			this.button5.UseVisualStyleBackColor = true;
			this.button5.Click += new System.EventHandler(this.button5_Click);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.propertyGrid1.LineColor = System.Drawing.SystemColors.ControlDark;
			this.propertyGrid1.Location = new System.Drawing.Point(3, 300);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.Size = new System.Drawing.Size(208, 328);
			this.propertyGrid1.TabIndex = 4;
			this.propertyGrid1.ToolbarVisible = false;
			// 
			// button4
			// 
			this.button4.Location = new System.Drawing.Point(102, 68);
			this.button4.Name = "button4";
			this.button4.Size = new System.Drawing.Size(95, 23);
			this.button4.TabIndex = 3;
			this.button4.Text = "Pan";
			this.button4.UseVisualStyleBackColor = true;
			this.button4.Click += new System.EventHandler(this.button4_Click);
			// 
			// button3
			// 
			this.button3.Location = new System.Drawing.Point(7, 68);
			this.button3.Name = "button3";
			this.button3.Size = new System.Drawing.Size(89, 23);
			this.button3.TabIndex = 2;
			this.button3.Text = "3D Orbit";
			this.button3.UseVisualStyleBackColor = true;
			this.button3.Click += new System.EventHandler(this.button3_Click);
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(102, 37);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(95, 25);
			this.button1.TabIndex = 0;
			this.button1.Text = "Zoom Window";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1});
			this.statusStrip1.Location = new System.Drawing.Point(0, 620);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(657, 22);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel1
			// 
			this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			this.toolStripStatusLabel1.Size = new System.Drawing.Size(118, 17);
			this.toolStripStatusLabel1.Text = "toolStripStatusLabel1";
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Location = new System.Drawing.Point(654, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(3, 620);
			this.splitter1.TabIndex = 3;
			this.splitter1.TabStop = false;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(871, 642);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.norvoTiaCtrl1);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.panel1);
			this.Name = "Form1";
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
        }

        #endregion

        private norvoTia.Professional.norvoTiaCtrl norvoTiaCtrl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.PropertyGrid propertyGrid1;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button butTop;
        private System.Windows.Forms.Button buBottom;
        private System.Windows.Forms.Button butFront;
        private System.Windows.Forms.Button butBack;
        private System.Windows.Forms.Button butRight;
        private System.Windows.Forms.Button butLeft;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.Button butPrint;
        private System.Windows.Forms.Button butImage;
        private System.Windows.Forms.Button butGouraud;
        private System.Windows.Forms.Button butShade;
        private System.Windows.Forms.Button butWire;
        private System.Windows.Forms.CheckBox chkMagnifier;
        private System.Windows.Forms.Button butOrtho;
        private System.Windows.Forms.Button butPerspective;
        private System.Windows.Forms.Button btOpen;
        private System.Windows.Forms.Button btSave;
        private System.Windows.Forms.Button button2;
    }
}
