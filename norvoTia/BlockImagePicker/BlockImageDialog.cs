/*
 * Builds a fixed-size tool window that shows a list view and OK and Cancel buttons. The list view
 * takes its large, small and state images from one 100x100 ImageList. The list view is internal
 * and the image list public, so the code that opens the dialog can fill them. The constructor only
 * builds the controls, and the buttons close the dialog with their DialogResult.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BlockImagePicker
{
    /// <summary>
    /// Summary description for BlockImageDialog.
    /// </summary>
    internal class BlockImageDialog : System.Windows.Forms.Form
    {
        internal System.Windows.Forms.ListView listView;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// Built with the components container, so it is disposed along with the form through
        /// Dispose rather than on its own.
        /// </summary>
        public System.Windows.Forms.ImageList imageList;

        // Required designer variable.
        private System.ComponentModel.IContainer components = null;


        public BlockImageDialog(norvoTia.Main.sdDrawArea drawArea)
        {
            ComponentsInit();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    // Disposes the container and the ImageList registered with it during
                    // ComponentsInit.
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void ComponentsInit()
        {
            this.components = new System.ComponentModel.Container();
            this.listView = new System.Windows.Forms.ListView();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView.LargeImageList = this.imageList;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.Name = "lvLtypes";
            this.listView.Size = new System.Drawing.Size(480, 384);
            this.listView.SmallImageList = this.imageList;
            this.listView.StateImageList = this.imageList;
            this.listView.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList.ImageSize = new System.Drawing.Size(100, 100);
            this.imageList.TransparentColor = Color.Transparent;
            // 
            // axbutton_ok
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(160, 400);
            this.okButton.Name = "button_ok";
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            // 
            // axbutton_cancel
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(256, 400);
            this.cancelButton.Name = "button_cancel";
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            // 
            // FtypesWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(488, 448);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.listView);
            // The border cannot be resized, so the fixed positions hold: the 480x384 list view at
            // the top-left and the buttons at y=400, inside the 488x448 client area.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FtypesWindow";
            this.Text = "FtypesWindow";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
