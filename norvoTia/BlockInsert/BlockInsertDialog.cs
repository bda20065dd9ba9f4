/*
 * Lets the user pick a block from the draw area's block table and enter a base point, a point and
 * a scale for inserting it. The Load handler fills the combo box from the block table, preselects
 * the area's active insert block name, and then resets every text box. On OK the click handler
 * stores the chosen name back into the draw area and copies the text boxes into BasePoint,
 * InsertPoint and Scale. The caller reads those fields after the dialog closes. Cancel skips that
 * copy, so those fields keep their earlier values.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using norvoTia.Main;
using norvoTia.sdGeometry;

namespace BlockInsert
{
    /// <summary>
    /// Summary description for BlockInsertDialog.
    /// </summary>
    internal class BlockInsertDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label blockNameLabel;
        private System.Windows.Forms.ComboBox blockComboBox;
        private System.Windows.Forms.Button previewButton;
        private System.Windows.Forms.Label scaleLabel;
        private System.Windows.Forms.GroupBox basePointGroupBox;
        private System.Windows.Forms.GroupBox pointGroupBox;
        private System.Windows.Forms.GroupBox rotationGroupBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Internal so other code in the assembly can reach them. ResetFields sets these to "0" and
        /// disables them, so they stay 0 unless such code enables them again.
        /// </summary>
        internal System.Windows.Forms.TextBox BaseZBox;
        internal System.Windows.Forms.TextBox BaseYBox;
        internal System.Windows.Forms.TextBox BaseXBox;
        private System.Windows.Forms.Label baseZLabel;
        private System.Windows.Forms.Label baseYLabel;
        private System.Windows.Forms.Label baseXLabel;
        /// <summary>
        /// These hold the point that ReadPoints copies into InsertPoint. ResetFields starts each
        /// one at "0.0000".
        /// </summary>
        internal System.Windows.Forms.TextBox PointZBox;
        internal System.Windows.Forms.TextBox PointYBox;
        internal System.Windows.Forms.TextBox PointXBox;
        private System.Windows.Forms.Label pointZLabel;
        private System.Windows.Forms.Label pointYLabel;
        private System.Windows.Forms.Label pointXLabel;
        private System.Windows.Forms.Label degreeLabel;
        /// <summary>
        /// ReadPoints parses this box into Scale.
        /// </summary>
        internal System.Windows.Forms.TextBox ScaleBox;
        /// <summary>
        /// Shared with the caller. Load reads its block table and ActiveInsertBlkName, and OK
        /// writes ActiveInsertBlkName back. The last choice is therefore preselected the next time
        /// a dialog opens on the same draw area.
        /// </summary>
        private norvoTia.Main.sdDrawArea drawArea;
        /// <summary>
        /// Both start at the origin in the constructor, and only ReadPoints overwrites them. After
        /// a cancelled dialog they still hold the origin or values from an earlier OK.
        /// </summary>
        internal norvoTia.sdGeometry.Point3D BasePoint;
        internal norvoTia.sdGeometry.Point3D InsertPoint;
        private System.Windows.Forms.CheckBox mousePointCheckBox;
        /// <summary>
        /// Holds the default 0 until ReadPoints runs.
        /// </summary>
        internal double Scale;
        private string blockName;

        /// <summary>
        /// Only stores state and builds controls. The combo box and text boxes are not filled until
        /// the Load event fires when the form is first shown.
        /// </summary>
        public BlockInsertDialog(norvoTia.Main.sdDrawArea drawArea)
        {
            BasePoint = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            InsertPoint = new norvoTia.sdGeometry.Point3D(0, 0, 0);
            blockName = "";
            this.drawArea = drawArea;
            ComponentsInit();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // ComponentsInit never assigns components, so it stays null and only base.Dispose
                // releases the controls.
                if (components != null)
                {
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
            this.blockNameLabel = new System.Windows.Forms.Label();
            this.blockComboBox = new System.Windows.Forms.ComboBox();
            this.previewButton = new System.Windows.Forms.Button();
            this.scaleLabel = new System.Windows.Forms.Label();
            this.basePointGroupBox = new System.Windows.Forms.GroupBox();
            this.mousePointCheckBox = new System.Windows.Forms.CheckBox();
            this.BaseZBox = new System.Windows.Forms.TextBox();
            this.BaseYBox = new System.Windows.Forms.TextBox();
            this.BaseXBox = new System.Windows.Forms.TextBox();
            this.baseZLabel = new System.Windows.Forms.Label();
            this.baseYLabel = new System.Windows.Forms.Label();
            this.baseXLabel = new System.Windows.Forms.Label();
            this.pointGroupBox = new System.Windows.Forms.GroupBox();
            this.PointZBox = new System.Windows.Forms.TextBox();
            this.PointYBox = new System.Windows.Forms.TextBox();
            this.PointXBox = new System.Windows.Forms.TextBox();
            this.pointZLabel = new System.Windows.Forms.Label();
            this.pointYLabel = new System.Windows.Forms.Label();
            this.pointXLabel = new System.Windows.Forms.Label();
            this.rotationGroupBox = new System.Windows.Forms.GroupBox();
            this.degreeLabel = new System.Windows.Forms.Label();
            this.ScaleBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            // Layout is suspended on the form and all three group boxes while children are added,
            // and is resumed at the end of this method.
            this.basePointGroupBox.SuspendLayout();
            this.pointGroupBox.SuspendLayout();
            this.rotationGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.blockNameLabel.Location = new System.Drawing.Point(50, 24);
            this.blockNameLabel.Name = "label1";
            this.blockNameLabel.Size = new System.Drawing.Size(72, 16);
            this.blockNameLabel.TabIndex = 0;
            this.blockNameLabel.Text = "Block Name";
            // 
            // comboBox1
            // 
            this.blockComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.blockComboBox.Location = new System.Drawing.Point(136, 24);
            this.blockComboBox.Name = "comboBox1";
            this.blockComboBox.Size = new System.Drawing.Size(296, 21);
            this.blockComboBox.TabIndex = 1;
            // 
            // button1
            // 
            this.previewButton.Location = new System.Drawing.Point(456, 24);
            this.previewButton.Name = "button1";
            this.previewButton.Size = new System.Drawing.Size(75, 23);
            this.previewButton.TabIndex = 2;
            this.previewButton.Text = "Preview";
            this.previewButton.Click += new System.EventHandler(this.PreviewButton_Click);
            // 
            // label2
            // 
            this.scaleLabel.Location = new System.Drawing.Point(50, 60);
            this.scaleLabel.Name = "label2";
            this.scaleLabel.Size = new System.Drawing.Size(40, 16);
            this.scaleLabel.TabIndex = 3;
            this.scaleLabel.Text = "Scale";
            // 
            // groupBox2
            // 
            this.basePointGroupBox.Controls.Add(this.mousePointCheckBox);
            this.basePointGroupBox.Controls.Add(this.BaseZBox);
            this.basePointGroupBox.Controls.Add(this.BaseYBox);
            this.basePointGroupBox.Controls.Add(this.BaseXBox);
            this.basePointGroupBox.Controls.Add(this.baseZLabel);
            this.basePointGroupBox.Controls.Add(this.baseYLabel);
            this.basePointGroupBox.Controls.Add(this.baseXLabel);
            this.basePointGroupBox.Location = new System.Drawing.Point(34, 100);
            this.basePointGroupBox.Name = "groupBox2";
            this.basePointGroupBox.Size = new System.Drawing.Size(175, 146);
            this.basePointGroupBox.TabIndex = 4;
            this.basePointGroupBox.TabStop = false;
            this.basePointGroupBox.Text = "Insert Point ";
            // 
            // checkBox2
            // 
            this.mousePointCheckBox.AutoSize = true;
            this.mousePointCheckBox.Location = new System.Drawing.Point(19, 114);
            this.mousePointCheckBox.Name = "checkBox2";
            this.mousePointCheckBox.Size = new System.Drawing.Size(113, 17);
            this.mousePointCheckBox.TabIndex = 14;
            this.mousePointCheckBox.Text = "Set Mouse Point";
            this.mousePointCheckBox.UseVisualStyleBackColor = true;
            // 
            // textBox6
            // 
            this.BaseZBox.Location = new System.Drawing.Point(42, 79);
            this.BaseZBox.Name = "textBox6";
            this.BaseZBox.Size = new System.Drawing.Size(110, 20);
            this.BaseZBox.TabIndex = 13;
            // All six coordinate boxes and ScaleBox have TextChanged handlers wired. Only the one
            // for BaseXBox changes anything.
            this.BaseZBox.TextChanged += new System.EventHandler(this.BaseZBox_TextChanged);
            // 
            // textBox5
            // 
            this.BaseYBox.Location = new System.Drawing.Point(42, 53);
            this.BaseYBox.Name = "textBox5";
            this.BaseYBox.Size = new System.Drawing.Size(110, 20);
            this.BaseYBox.TabIndex = 12;
            this.BaseYBox.TextChanged += new System.EventHandler(this.BaseYBox_TextChanged);
            // 
            // textBox4
            // 
            this.BaseXBox.Location = new System.Drawing.Point(42, 27);
            this.BaseXBox.Name = "textBox4";
            this.BaseXBox.Size = new System.Drawing.Size(110, 20);
            this.BaseXBox.TabIndex = 11;
            this.BaseXBox.TextChanged += new System.EventHandler(this.BaseXBox_TextChanged);
            // 
            // label10
            // 
            this.baseZLabel.AutoSize = true;
            this.baseZLabel.Location = new System.Drawing.Point(16, 79);
            this.baseZLabel.Name = "label10";
            this.baseZLabel.Size = new System.Drawing.Size(20, 13);
            this.baseZLabel.TabIndex = 10;
            this.baseZLabel.Text = "iZ:";
            // 
            // label9
            // 
            this.baseYLabel.AutoSize = true;
            this.baseYLabel.Location = new System.Drawing.Point(16, 56);
            this.baseYLabel.Name = "label9";
            this.baseYLabel.Size = new System.Drawing.Size(20, 13);
            this.baseYLabel.TabIndex = 9;
            this.baseYLabel.Text = "iY:";
            // 
            // label8
            // 
            this.baseXLabel.AutoSize = true;
            this.baseXLabel.Location = new System.Drawing.Point(16, 31);
            this.baseXLabel.Name = "label8";
            this.baseXLabel.Size = new System.Drawing.Size(20, 13);
            this.baseXLabel.TabIndex = 8;
            this.baseXLabel.Text = "iX:";
            // 
            // groupBox3
            // 
            this.pointGroupBox.Controls.Add(this.PointZBox);
            this.pointGroupBox.Controls.Add(this.PointYBox);
            this.pointGroupBox.Controls.Add(this.PointXBox);
            this.pointGroupBox.Controls.Add(this.pointZLabel);
            this.pointGroupBox.Controls.Add(this.pointYLabel);
            this.pointGroupBox.Controls.Add(this.pointXLabel);
            this.pointGroupBox.Location = new System.Drawing.Point(215, 100);
            this.pointGroupBox.Name = "groupBox3";
            this.pointGroupBox.Size = new System.Drawing.Size(182, 119);
            this.pointGroupBox.TabIndex = 5;
            this.pointGroupBox.TabStop = false;
            this.pointGroupBox.Text = "Rot Point ";
            // 
            // textBox3
            // 
            this.PointZBox.Location = new System.Drawing.Point(47, 79);
            this.PointZBox.Name = "textBox3";
            this.PointZBox.Size = new System.Drawing.Size(110, 20);
            this.PointZBox.TabIndex = 13;
            this.PointZBox.TextChanged += new System.EventHandler(this.PointZBox_TextChanged);
            // 
            // textBox2
            // 
            this.PointYBox.Location = new System.Drawing.Point(47, 53);
            this.PointYBox.Name = "textBox2";
            this.PointYBox.Size = new System.Drawing.Size(110, 20);
            this.PointYBox.TabIndex = 12;
            this.PointYBox.TextChanged += new System.EventHandler(this.PointYBox_TextChanged);
            // 
            // textBox1
            // 
            this.PointXBox.Location = new System.Drawing.Point(47, 27);
            this.PointXBox.Name = "textBox1";
            this.PointXBox.Size = new System.Drawing.Size(110, 20);
            this.PointXBox.TabIndex = 11;
            this.PointXBox.TextChanged += new System.EventHandler(this.PointXBox_TextChanged);
            // 
            // label3
            // 
            this.pointZLabel.AutoSize = true;
            this.pointZLabel.Location = new System.Drawing.Point(21, 79);
            this.pointZLabel.Name = "label3";
            this.pointZLabel.Size = new System.Drawing.Size(20, 13);
            this.pointZLabel.TabIndex = 10;
            this.pointZLabel.Text = "iZ:";
            // 
            // label5
            // 
            this.pointYLabel.AutoSize = true;
            this.pointYLabel.Location = new System.Drawing.Point(21, 56);
            this.pointYLabel.Name = "label5";
            this.pointYLabel.Size = new System.Drawing.Size(20, 13);
            this.pointYLabel.TabIndex = 9;
            this.pointYLabel.Text = "iY:";
            // 
            // label4
            // 
            this.pointXLabel.AutoSize = true;
            this.pointXLabel.Location = new System.Drawing.Point(21, 31);
            this.pointXLabel.Name = "label4";
            this.pointXLabel.Size = new System.Drawing.Size(20, 13);
            this.pointXLabel.TabIndex = 8;
            this.pointXLabel.Text = "iX:";
            // 
            // groupBox1
            // 
            this.rotationGroupBox.Controls.Add(this.degreeLabel);
            this.rotationGroupBox.Controls.Add(this.ScaleBox);
            this.rotationGroupBox.Location = new System.Drawing.Point(403, 100);
            this.rotationGroupBox.Name = "groupBox1";
            this.rotationGroupBox.Size = new System.Drawing.Size(187, 119);
            this.rotationGroupBox.TabIndex = 6;
            this.rotationGroupBox.TabStop = false;
            this.rotationGroupBox.Text = "Rotate of z -axis";
            // 
            // label11
            // 
            this.degreeLabel.AutoSize = true;
            this.degreeLabel.Location = new System.Drawing.Point(17, 34);
            this.degreeLabel.Name = "label11";
            this.degreeLabel.Size = new System.Drawing.Size(40, 13);
            this.degreeLabel.TabIndex = 13;
            this.degreeLabel.Text = "Degree";
            // 
            // textBox7
            // 
            this.ScaleBox.Location = new System.Drawing.Point(65, 32);
            this.ScaleBox.Name = "textBox7";
            this.ScaleBox.Size = new System.Drawing.Size(110, 20);
            this.ScaleBox.TabIndex = 12;
            this.ScaleBox.TextChanged += new System.EventHandler(this.ScaleBox_TextChanged);
            // 
            // button2
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(239, 265);
            this.okButton.Name = "button_ok";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 7;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // button3
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(343, 265);
            this.cancelButton.Name = "button3";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            // 
            // FinsertWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(602, 301);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.rotationGroupBox);
            this.Controls.Add(this.pointGroupBox);
            this.Controls.Add(this.basePointGroupBox);
            this.Controls.Add(this.scaleLabel);
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.blockComboBox);
            this.Controls.Add(this.blockNameLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FinsertWindow";
            this.Text = "Add Block";
            // Wiring the block list to Load instead of the constructor means the block table is
            // read each time the form is first shown.
            this.Load += new System.EventHandler(this.BlockInsertDialog_Load);
            // Each group box resumes without an immediate layout and then lays out its children
            // once. The form resumes last.
            basePointGroupBox.ResumeLayout(false);
            basePointGroupBox.PerformLayout();
            pointGroupBox.ResumeLayout(false);
            pointGroupBox.PerformLayout();
            rotationGroupBox.ResumeLayout(false);
            rotationGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Maps the current selection to a block. The draw area's active name is set only when the
        /// block table still finds that name, and is cleared otherwise. The text boxes are then
        /// copied into the output fields.
        /// </summary>
        private void OkButton_Click(object sender, System.EventArgs e)
        {
            object selected = blockComboBox.SelectedItem;
            // With nothing selected, for example when the drawing has no blocks, the name becomes
            // "". Find is then skipped, and the active name ends up cleared.
            string name = selected != null ? selected.ToString() : "";

            norvoTia.Objects.sdBlock tmp1 = selected != null ? drawArea.Blocks.Find(name) : null;

            if (tmp1 != null)
            {
                drawArea.ActiveInsertBlkName = name;
            }
            else
            {
                drawArea.ActiveInsertBlkName = "";
            }

            // Runs on every OK, whether or not a block was found, so the point and scale fields
            // are always refreshed.
            ReadPoints();
        }

        /// <summary>
        /// The combo box is filled only when the table has at least one entry. Otherwise it stays
        /// empty with no selection, and the method falls through to ResetFields.
        /// </summary>
        private void BlockInsertDialog_Load(object sender, System.EventArgs e)
        {
            if (drawArea.Blocks.m_blocks.Count >= 1)
            {
                IDictionaryEnumerator tmp1 = drawArea.Blocks.m_blocks.GetEnumerator();

                // Walks the dictionary's entries and adds each block's Name, so the combo box
                // lists names in the order the table enumerates them.
                while (tmp1.MoveNext())
                {
                    norvoTia.Objects.sdBlock tmp2 = tmp1.Value as norvoTia.Objects.sdBlock;

                    blockComboBox.Items.Add(tmp2.Name);
                }

                // Returning here also skips ResetFields, which leaves the text boxes empty.
                if (blockComboBox.Items.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show("Current drawing have no block");
                    return;
                }

                // Selects the first name so that there is always a selection, even when no active
                // name is set or the lookup below is skipped.
                blockComboBox.SelectedIndex = 0;

                if (drawArea.ActiveInsertBlkName != "")
                {
                    // FindString does a case-insensitive prefix match and returns -1 when nothing
                    // matches. A name absent from the list clears the selection. A shorter name
                    // picks the first item that starts with it, for example "Door" matches "Door2"
                    // if that is listed first.
                    blockComboBox.SelectedIndex = blockComboBox.FindString(drawArea.ActiveInsertBlkName);
                }
            }

            ResetFields();

        }

        /// <summary>
        /// Puts every box back to its starting text. Each assignment raises TextChanged, and "0"
        /// parses, so the BaseX handler leaves it alone.
        /// </summary>
        internal void ResetFields()
        {
            BaseXBox.Text = "0";
            BaseYBox.Text = "0";
            BaseZBox.Text = "0";
            // Disabling after setting the text keeps the base point at (0, 0, 0) for the user,
            // since these boxes cannot be edited while disabled.
            BaseXBox.Enabled = false;
            BaseYBox.Enabled = false;
            BaseZBox.Enabled = false;

            PointXBox.Text = "0.0000";
            PointYBox.Text = "0.0000";
            PointZBox.Text = "0.0000";

            // Unless the user edits this box, ReadPoints gives Scale a value of 0.
            ScaleBox.Text = "0";

        }


        /// <summary>
        /// This copies the text boxes into BasePoint, InsertPoint and Scale. BasePoint is read
        /// from the Base boxes and InsertPoint from the Point boxes.
        /// </summary>
        internal void ReadPoints()
        {
            // Each parse uses the current culture and ignores the return value. A box that fails
            // to parse writes 0 into its field. For example, "", "abc" and "-" all give 0, while
            // "2.5" gives 2.5 where the decimal separator is a period.
            double.TryParse(BaseXBox.Text, out this.BasePoint.x);
            double.TryParse(BaseYBox.Text, out this.BasePoint.y);
            double.TryParse(BaseZBox.Text, out this.BasePoint.z);
            double.TryParse(PointXBox.Text, out this.InsertPoint.x);
            double.TryParse(PointYBox.Text, out this.InsertPoint.y);
            double.TryParse(PointZBox.Text, out this.InsertPoint.z);
            double.TryParse(ScaleBox.Text, out this.Scale);
        }

        private void PreviewButton_Click(object sender, System.EventArgs e)
        { }

        /// <summary>
        /// Clears BaseXBox whenever its text stops being a number.
        /// </summary>
        private void BaseXBox_TextChanged(object sender, System.EventArgs e)
        {
            double tmp1 = 0;

            // An empty string fails to parse, so a cleared box stays empty. Typing "-" or "1e" as
            // the start of a longer number also fails, and the box is cleared at that keystroke.
            if (double.TryParse(BaseXBox.Text, out tmp1) == false)
            {
                BaseXBox.Text = "";
            }
        }

        private void BaseYBox_TextChanged(object sender, System.EventArgs e)
        { }

        private void BaseZBox_TextChanged(object sender, System.EventArgs e)
        { }

        private void PointXBox_TextChanged(object sender, System.EventArgs e)
        { }

        private void PointYBox_TextChanged(object sender, System.EventArgs e)
        { }

        private void PointZBox_TextChanged(object sender, System.EventArgs e)
        { }

        private void ScaleBox_TextChanged(object sender, System.EventArgs e)
        { }
    }
}
