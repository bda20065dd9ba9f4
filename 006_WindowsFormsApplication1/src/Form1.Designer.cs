namespace WindowsFormsApplication1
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
            this.button3DSolid = new System.Windows.Forms.Button();
            this.buttonSolid = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.buttonZoomAll = new System.Windows.Forms.Button();
            this.buttonMLine = new System.Windows.Forms.Button();
            this.buttonContsLine = new System.Windows.Forms.Button();
            this.buttonRotatedDim = new System.Windows.Forms.Button();
            this.buttonAngularDim = new System.Windows.Forms.Button();
            this.buttonLeader = new System.Windows.Forms.Button();
            this.buttonInsert = new System.Windows.Forms.Button();
            this.buttonPolyface = new System.Windows.Forms.Button();
            this.buttonPolyHatch = new System.Windows.Forms.Button();
            this.buttonImage = new System.Windows.Forms.Button();
            this.button3DFace = new System.Windows.Forms.Button();
            this.buttonPoint = new System.Windows.Forms.Button();
            this.buttonRay = new System.Windows.Forms.Button();
            this.buttonLwPolyline = new System.Windows.Forms.Button();
            this.buttonPolyline = new System.Windows.Forms.Button();
            this.buttonLine = new System.Windows.Forms.Button();
            this.buttonMText = new System.Windows.Forms.Button();
            this.buttonText = new System.Windows.Forms.Button();
            this.buttonEllipse = new System.Windows.Forms.Button();
            this.buttonCircle = new System.Windows.Forms.Button();
            this.buttonArc = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusCoor = new System.Windows.Forms.ToolStripStatusLabel();
            this.panel1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // norvoTiaCtrl1
            // 
            this.norvoTiaCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.norvoTiaCtrl1.Location = new System.Drawing.Point(0, 0);
            this.norvoTiaCtrl1.Name = "norvoTiaCtrl1";
            this.norvoTiaCtrl1.Size = new System.Drawing.Size(819, 704);
            this.norvoTiaCtrl1.TabIndex = 0;
            this.norvoTiaCtrl1.Load += new System.EventHandler(this.norvoTiaCtrl1_Load);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.button3DSolid);
            this.panel1.Controls.Add(this.buttonSolid);
            this.panel1.Controls.Add(this.buttonClear);
            this.panel1.Controls.Add(this.buttonZoomAll);
            this.panel1.Controls.Add(this.buttonMLine);
            this.panel1.Controls.Add(this.buttonContsLine);
            this.panel1.Controls.Add(this.buttonRotatedDim);
            this.panel1.Controls.Add(this.buttonAngularDim);
            this.panel1.Controls.Add(this.buttonLeader);
            this.panel1.Controls.Add(this.buttonInsert);
            this.panel1.Controls.Add(this.buttonPolyface);
            this.panel1.Controls.Add(this.buttonPolyHatch);
            this.panel1.Controls.Add(this.buttonImage);
            this.panel1.Controls.Add(this.button3DFace);
            this.panel1.Controls.Add(this.buttonPoint);
            this.panel1.Controls.Add(this.buttonRay);
            this.panel1.Controls.Add(this.buttonLwPolyline);
            this.panel1.Controls.Add(this.buttonPolyline);
            this.panel1.Controls.Add(this.buttonLine);
            this.panel1.Controls.Add(this.buttonMText);
            this.panel1.Controls.Add(this.buttonText);
            this.panel1.Controls.Add(this.buttonEllipse);
            this.panel1.Controls.Add(this.buttonCircle);
            this.panel1.Controls.Add(this.buttonArc);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(819, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(202, 726);
            this.panel1.TabIndex = 1;
            // 
            // button3DSolid
            // 
            this.button3DSolid.Location = new System.Drawing.Point(16, 360);
            this.button3DSolid.Name = "button3DSolid";
            this.button3DSolid.Size = new System.Drawing.Size(75, 23);
            this.button3DSolid.TabIndex = 23;
            this.button3DSolid.Text = "3D Solid";
            this.button3DSolid.UseVisualStyleBackColor = true;
            this.button3DSolid.Click += new System.EventHandler(this.button3DSolid_Click);
            // 
            // buttonSolid
            // 
            this.buttonSolid.Location = new System.Drawing.Point(16, 331);
            this.buttonSolid.Name = "buttonSolid";
            this.buttonSolid.Size = new System.Drawing.Size(75, 23);
            this.buttonSolid.TabIndex = 22;
            this.buttonSolid.Text = "Solid";
            this.buttonSolid.UseVisualStyleBackColor = true;
            this.buttonSolid.Click += new System.EventHandler(this.buttonSolid_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Location = new System.Drawing.Point(110, 353);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(75, 23);
            this.buttonClear.TabIndex = 21;
            this.buttonClear.Text = "Clear";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // buttonZoomAll
            // 
            this.buttonZoomAll.Location = new System.Drawing.Point(110, 324);
            this.buttonZoomAll.Name = "buttonZoomAll";
            this.buttonZoomAll.Size = new System.Drawing.Size(75, 23);
            this.buttonZoomAll.TabIndex = 20;
            this.buttonZoomAll.Text = "Zoom All";
            this.buttonZoomAll.UseVisualStyleBackColor = true;
            this.buttonZoomAll.Click += new System.EventHandler(this.buttonZoomAll_Click);
            // 
            // buttonMLine
            // 
            this.buttonMLine.Location = new System.Drawing.Point(16, 302);
            this.buttonMLine.Name = "buttonMLine";
            this.buttonMLine.Size = new System.Drawing.Size(75, 23);
            this.buttonMLine.TabIndex = 19;
            this.buttonMLine.Text = "Multi Line";
            this.buttonMLine.UseVisualStyleBackColor = true;
            this.buttonMLine.Click += new System.EventHandler(this.buttonMLine_Click);
            // 
            // buttonContsLine
            // 
            this.buttonContsLine.Location = new System.Drawing.Point(110, 273);
            this.buttonContsLine.Name = "buttonContsLine";
            this.buttonContsLine.Size = new System.Drawing.Size(75, 45);
            this.buttonContsLine.TabIndex = 18;
            this.buttonContsLine.Text = "Construction Line";
            this.buttonContsLine.UseVisualStyleBackColor = true;
            this.buttonContsLine.Click += new System.EventHandler(this.buttonContsLine_Click);
            // 
            // buttonRotatedDim
            // 
            this.buttonRotatedDim.Location = new System.Drawing.Point(110, 231);
            this.buttonRotatedDim.Name = "buttonRotatedDim";
            this.buttonRotatedDim.Size = new System.Drawing.Size(75, 36);
            this.buttonRotatedDim.TabIndex = 17;
            this.buttonRotatedDim.Text = "Rotated Dimension";
            this.buttonRotatedDim.UseVisualStyleBackColor = true;
            this.buttonRotatedDim.Click += new System.EventHandler(this.buttonRotatedDim_Click);
            // 
            // buttonAngularDim
            // 
            this.buttonAngularDim.Location = new System.Drawing.Point(110, 186);
            this.buttonAngularDim.Name = "buttonAngularDim";
            this.buttonAngularDim.Size = new System.Drawing.Size(75, 39);
            this.buttonAngularDim.TabIndex = 16;
            this.buttonAngularDim.Text = "Angular Dimension";
            this.buttonAngularDim.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonAngularDim.UseVisualStyleBackColor = true;
            this.buttonAngularDim.Click += new System.EventHandler(this.buttonAngularDim_Click);
            // 
            // buttonLeader
            // 
            this.buttonLeader.Location = new System.Drawing.Point(110, 157);
            this.buttonLeader.Name = "buttonLeader";
            this.buttonLeader.Size = new System.Drawing.Size(75, 23);
            this.buttonLeader.TabIndex = 15;
            this.buttonLeader.Text = "Leader";
            this.buttonLeader.UseVisualStyleBackColor = true;
            this.buttonLeader.Click += new System.EventHandler(this.buttonLeader_Click);
            // 
            // buttonInsert
            // 
            this.buttonInsert.Location = new System.Drawing.Point(110, 128);
            this.buttonInsert.Name = "buttonInsert";
            this.buttonInsert.Size = new System.Drawing.Size(75, 23);
            this.buttonInsert.TabIndex = 14;
            this.buttonInsert.Text = "Insert";
            this.buttonInsert.UseVisualStyleBackColor = true;
            this.buttonInsert.Click += new System.EventHandler(this.buttonInsert_Click);
            // 
            // buttonPolyface
            // 
            this.buttonPolyface.Location = new System.Drawing.Point(110, 99);
            this.buttonPolyface.Name = "buttonPolyface";
            this.buttonPolyface.Size = new System.Drawing.Size(75, 23);
            this.buttonPolyface.TabIndex = 13;
            this.buttonPolyface.Text = "Polyface";
            this.buttonPolyface.UseVisualStyleBackColor = true;
            this.buttonPolyface.Click += new System.EventHandler(this.buttonPolyface_Click);
            // 
            // buttonPolyHatch
            // 
            this.buttonPolyHatch.Location = new System.Drawing.Point(110, 70);
            this.buttonPolyHatch.Name = "buttonPolyHatch";
            this.buttonPolyHatch.Size = new System.Drawing.Size(75, 23);
            this.buttonPolyHatch.TabIndex = 12;
            this.buttonPolyHatch.Text = "PolyHatch";
            this.buttonPolyHatch.UseVisualStyleBackColor = true;
            this.buttonPolyHatch.Click += new System.EventHandler(this.buttonPolyHatch_Click);
            // 
            // buttonImage
            // 
            this.buttonImage.Location = new System.Drawing.Point(110, 41);
            this.buttonImage.Name = "buttonImage";
            this.buttonImage.Size = new System.Drawing.Size(75, 23);
            this.buttonImage.TabIndex = 11;
            this.buttonImage.Text = "Image";
            this.buttonImage.UseVisualStyleBackColor = true;
            this.buttonImage.Click += new System.EventHandler(this.buttonImage_Click);
            // 
            // button3DFace
            // 
            this.button3DFace.Location = new System.Drawing.Point(110, 12);
            this.button3DFace.Name = "button3DFace";
            this.button3DFace.Size = new System.Drawing.Size(75, 23);
            this.button3DFace.TabIndex = 10;
            this.button3DFace.Text = "3D Face";
            this.button3DFace.UseVisualStyleBackColor = true;
            this.button3DFace.Click += new System.EventHandler(this.button3DFace_Click);
            // 
            // buttonPoint
            // 
            this.buttonPoint.Location = new System.Drawing.Point(16, 273);
            this.buttonPoint.Name = "buttonPoint";
            this.buttonPoint.Size = new System.Drawing.Size(75, 23);
            this.buttonPoint.TabIndex = 9;
            this.buttonPoint.Text = "Point";
            this.buttonPoint.UseVisualStyleBackColor = true;
            this.buttonPoint.Click += new System.EventHandler(this.buttonPoint_Click);
            // 
            // buttonRay
            // 
            this.buttonRay.Location = new System.Drawing.Point(16, 244);
            this.buttonRay.Name = "buttonRay";
            this.buttonRay.Size = new System.Drawing.Size(75, 23);
            this.buttonRay.TabIndex = 8;
            this.buttonRay.Text = "Ray";
            this.buttonRay.UseVisualStyleBackColor = true;
            this.buttonRay.Click += new System.EventHandler(this.buttonRay_Click);
            // 
            // buttonLwPolyline
            // 
            this.buttonLwPolyline.Location = new System.Drawing.Point(16, 215);
            this.buttonLwPolyline.Name = "buttonLwPolyline";
            this.buttonLwPolyline.Size = new System.Drawing.Size(75, 23);
            this.buttonLwPolyline.TabIndex = 7;
            this.buttonLwPolyline.Text = "LwPolyline";
            this.buttonLwPolyline.UseVisualStyleBackColor = true;
            this.buttonLwPolyline.Click += new System.EventHandler(this.buttonLwPolyline_Click);
            // 
            // buttonPolyline
            // 
            this.buttonPolyline.Location = new System.Drawing.Point(16, 186);
            this.buttonPolyline.Name = "buttonPolyline";
            this.buttonPolyline.Size = new System.Drawing.Size(75, 23);
            this.buttonPolyline.TabIndex = 6;
            this.buttonPolyline.Text = "Polyline";
            this.buttonPolyline.UseVisualStyleBackColor = true;
            this.buttonPolyline.Click += new System.EventHandler(this.buttonPolyline_Click);
            // 
            // buttonLine
            // 
            this.buttonLine.Location = new System.Drawing.Point(16, 157);
            this.buttonLine.Name = "buttonLine";
            this.buttonLine.Size = new System.Drawing.Size(75, 23);
            this.buttonLine.TabIndex = 5;
            this.buttonLine.Text = "Line";
            this.buttonLine.UseVisualStyleBackColor = true;
            this.buttonLine.Click += new System.EventHandler(this.buttonLine_Click);
            // 
            // buttonMText
            // 
            this.buttonMText.Location = new System.Drawing.Point(16, 128);
            this.buttonMText.Name = "buttonMText";
            this.buttonMText.Size = new System.Drawing.Size(75, 23);
            this.buttonMText.TabIndex = 4;
            this.buttonMText.Text = "Multi Text";
            this.buttonMText.UseVisualStyleBackColor = true;
            this.buttonMText.Click += new System.EventHandler(this.buttonMText_Click);
            // 
            // buttonText
            // 
            this.buttonText.Location = new System.Drawing.Point(16, 99);
            this.buttonText.Name = "buttonText";
            this.buttonText.Size = new System.Drawing.Size(75, 23);
            this.buttonText.TabIndex = 3;
            this.buttonText.Text = "Text";
            this.buttonText.UseVisualStyleBackColor = true;
            this.buttonText.Click += new System.EventHandler(this.buttonText_Click);
            // 
            // buttonEllipse
            // 
            this.buttonEllipse.Location = new System.Drawing.Point(16, 70);
            this.buttonEllipse.Name = "buttonEllipse";
            this.buttonEllipse.Size = new System.Drawing.Size(75, 23);
            this.buttonEllipse.TabIndex = 2;
            this.buttonEllipse.Text = "Ellipse";
            this.buttonEllipse.UseVisualStyleBackColor = true;
            this.buttonEllipse.Click += new System.EventHandler(this.buttonEllipse_Click);
            // 
            // buttonCircle
            // 
            this.buttonCircle.Location = new System.Drawing.Point(16, 41);
            this.buttonCircle.Name = "buttonCircle";
            this.buttonCircle.Size = new System.Drawing.Size(75, 23);
            this.buttonCircle.TabIndex = 1;
            this.buttonCircle.Text = "Circle";
            this.buttonCircle.UseVisualStyleBackColor = true;
            this.buttonCircle.Click += new System.EventHandler(this.buttonCircle_Click);
            // 
            // buttonArc
            // 
            this.buttonArc.Location = new System.Drawing.Point(16, 12);
            this.buttonArc.Name = "buttonArc";
            this.buttonArc.Size = new System.Drawing.Size(75, 23);
            this.buttonArc.TabIndex = 0;
            this.buttonArc.Text = "Arc";
            this.buttonArc.UseVisualStyleBackColor = true;
            this.buttonArc.Click += new System.EventHandler(this.buttonArc_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusCoor});
            this.statusStrip1.Location = new System.Drawing.Point(0, 704);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(819, 22);
            this.statusStrip1.TabIndex = 2;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusCoor
            // 
            this.toolStripStatusCoor.Name = "toolStripStatusCoor";
            this.toolStripStatusCoor.Size = new System.Drawing.Size(118, 17);
            this.toolStripStatusCoor.Text = "toolStripStatusLabel1";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1021, 726);
            this.Controls.Add(this.norvoTiaCtrl1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panel1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private norvoTia.Professional.norvoTiaCtrl norvoTiaCtrl1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonZoomAll;
        private System.Windows.Forms.Button buttonMLine;
        private System.Windows.Forms.Button buttonContsLine;
        private System.Windows.Forms.Button buttonRotatedDim;
        private System.Windows.Forms.Button buttonAngularDim;
        private System.Windows.Forms.Button buttonLeader;
        private System.Windows.Forms.Button buttonInsert;
        private System.Windows.Forms.Button buttonPolyface;
        private System.Windows.Forms.Button buttonPolyHatch;
        private System.Windows.Forms.Button buttonImage;
        private System.Windows.Forms.Button button3DFace;
        private System.Windows.Forms.Button buttonPoint;
        private System.Windows.Forms.Button buttonRay;
        private System.Windows.Forms.Button buttonLwPolyline;
        private System.Windows.Forms.Button buttonPolyline;
        private System.Windows.Forms.Button buttonLine;
        private System.Windows.Forms.Button buttonMText;
        private System.Windows.Forms.Button buttonText;
        private System.Windows.Forms.Button buttonEllipse;
        private System.Windows.Forms.Button buttonCircle;
        private System.Windows.Forms.Button buttonArc;
        private System.Windows.Forms.Button buttonClear;
        private System.Windows.Forms.Button buttonSolid;
        private System.Windows.Forms.Button button3DSolid;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusCoor;

    }
}
