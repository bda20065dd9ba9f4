namespace Animation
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
            this.components = new System.ComponentModel.Container();
            this.norvoTiaCtrl1 = new norvoTia.Professional.norvoTiaCtrl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.butShaded = new System.Windows.Forms.Button();
            this.buttonWire = new System.Windows.Forms.Button();
            this.buttonGouround = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // norvoTiaCtrl1
            // 
            this.norvoTiaCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.norvoTiaCtrl1.Location = new System.Drawing.Point(0, 0);
            this.norvoTiaCtrl1.Name = "norvoTiaCtrl1";
            this.norvoTiaCtrl1.Size = new System.Drawing.Size(739, 569);
            this.norvoTiaCtrl1.TabIndex = 0;
            this.norvoTiaCtrl1.Load += new System.EventHandler(this.norvoTiaCtrl1_Load);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 10;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonGouround);
            this.panel1.Controls.Add(this.buttonWire);
            this.panel1.Controls.Add(this.butShaded);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(739, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(264, 569);
            this.panel1.TabIndex = 1;
            // 
            // butShaded
            // 
            this.butShaded.Location = new System.Drawing.Point(96, 48);
            this.butShaded.Name = "butShaded";
            this.butShaded.Size = new System.Drawing.Size(75, 23);
            this.butShaded.TabIndex = 0;
            this.butShaded.Text = "Shaded";
            this.butShaded.UseVisualStyleBackColor = true;
            this.butShaded.Click += new System.EventHandler(this.butShaded_Click);
            // 
            // buttonWire
            // 
            this.buttonWire.Location = new System.Drawing.Point(6, 48);
            this.buttonWire.Name = "buttonWire";
            this.buttonWire.Size = new System.Drawing.Size(75, 23);
            this.buttonWire.TabIndex = 1;
            this.buttonWire.Text = "Wire";
            this.buttonWire.UseVisualStyleBackColor = true;
            this.buttonWire.Click += new System.EventHandler(this.buttonWire_Click);
            // 
            // buttonGouround
            // 
            this.buttonGouround.Location = new System.Drawing.Point(177, 48);
            this.buttonGouround.Name = "buttonGouround";
            this.buttonGouround.Size = new System.Drawing.Size(75, 23);
            this.buttonGouround.TabIndex = 2;
            this.buttonGouround.Text = "Ground";
            this.buttonGouround.UseVisualStyleBackColor = true;
            this.buttonGouround.Click += new System.EventHandler(this.buttonGouround_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1003, 569);
            this.Controls.Add(this.norvoTiaCtrl1);
            this.Controls.Add(this.panel1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private norvoTia.Objects.sdBase ConnectingRod;
        private norvoTia.Objects.sdBase crankShaft;
        private norvoTia.Objects.sdBase piston;
        private norvoTia.Objects.sdBase cylinder;
        private norvoTia.Professional.norvoTiaCtrl norvoTiaCtrl1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button buttonGouround;
        private System.Windows.Forms.Button buttonWire;
        private System.Windows.Forms.Button butShaded;
        int frame = 0;
        private System.Collections.Generic.List<AnimateBase> aniMat = new System.Collections.Generic.List<AnimateBase>();
        private System.Collections.Generic.List<norvoTia.Objects.Solid.sd3dSolid> allObject = new System.Collections.Generic.List<norvoTia.Objects.Solid.sd3dSolid>();
    }
}
