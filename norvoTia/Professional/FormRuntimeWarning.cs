/*
 * Builds a small fixed tool window, centred on its parent, with a bold label and an OK button; its
 * font family, control names and texts come from resource strings by index.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Resources;

namespace norvoTia.Professional
{
    public class FormRuntimeWarning : Form
    {
        private IContainer components;
        private Label label1;
        /// <summary>
        /// Its OK dialog result closes a modally shown form and returns OK.
        /// </summary>
        private Button button1;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FormRuntimeWarning()
        {
            InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            label1 = new Label();
            button1 = new Button();
            SuspendLayout();
            label1.AutoSize = true;
            label1.Font = new Font(ResourceStrings.GetString(0), 10f, FontStyle.Bold, GraphicsUnit.Point, 0);
            label1.Location = new Point(16, 36);
            label1.Name = ResourceStrings.GetString(44);
            label1.Size = new Size(256, 17);
            label1.TabIndex = 0;
            label1.Text = ResourceStrings.GetString(60);
            button1.DialogResult = DialogResult.OK;
            button1.Location = new Point(102, 75);
            button1.Name = ResourceStrings.GetString(132);
            button1.Size = new Size(75, 23);
            button1.TabIndex = 1;
            button1.Text = ResourceStrings.GetString(150);
            button1.UseVisualStyleBackColor = true;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 118);
            Controls.Add(button1);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = ResourceStrings.GetString(158);
            StartPosition = FormStartPosition.CenterParent;
            Text = ResourceStrings.GetString(198);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
