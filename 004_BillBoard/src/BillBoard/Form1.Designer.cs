namespace BillBoard
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.norvoTiaCtrl1 = new norvoTia.Professional.norvoTiaCtrl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // norvoTiaCtrl1
            // 
            this.norvoTiaCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.norvoTiaCtrl1.Location = new System.Drawing.Point(0, 0);
            this.norvoTiaCtrl1.Name = "norvoTiaCtrl1";
            this.norvoTiaCtrl1.Size = new System.Drawing.Size(549, 462);
            this.norvoTiaCtrl1.TabIndex = 0;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 1;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(549, 462);
            this.Controls.Add(this.norvoTiaCtrl1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
        }
    }
}
