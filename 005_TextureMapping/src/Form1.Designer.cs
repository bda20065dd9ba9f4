namespace TextureMapping
{
    partial class Form1
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private norvoTia.Professional.norvoTiaCtrl norvoTiaCtrl1;

        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
         
            this.norvoTiaCtrl1 = new norvoTia.Professional.norvoTiaCtrl();
            this.SuspendLayout();
            // 
            // norvoTiaCtrl1
            // 
            this.norvoTiaCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.norvoTiaCtrl1.Location = new System.Drawing.Point(0, 0);
            this.norvoTiaCtrl1.Name = "norvoTiaCtrl1";
            this.norvoTiaCtrl1.Size = new System.Drawing.Size(753, 553);
            this.norvoTiaCtrl1.TabIndex = 0;
           
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(753, 553);
            this.Controls.Add(this.norvoTiaCtrl1);
            this.Name = "Form1";
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
