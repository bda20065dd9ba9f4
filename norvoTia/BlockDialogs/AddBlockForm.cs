/*
 * Gathers the settings for ToolAddBlock and either closes through OK or Cancel, or hands the
 * canvas back to the tool for picking. The constructor fills the point boxes and the scope radio
 * from its arguments. ApplyToTool, run only by the two pick buttons, copies the radio choice and
 * the name onto the tool before the form disposes itself. Two flags shared across handlers steer
 * closing: cancelClose lets OnClosing veto a close, and restoreToolOnClose decides whether
 * OnClosed resets drawing on the tool.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using norvoTia.Constants;
using norvoTia.Main;
using norvoTia.sdGeometry;
using norvoTia.Tools;
using Resources;

namespace BlockDialogs
{
    /// <summary>
    /// Collects a block name, base point and object scope for ToolAddBlock, or hands control back
    /// to the canvas so the user can pick a point or objects.
    /// </summary>
    internal class AddBlockForm : Form
    {
        private ToolAddBlock toolAddBlock;
        private sdDrawArea drawArea;
        /// <summary>
        /// True when closing should call InitializeDrawing on the tool; only the two pick handlers
        /// clear it.
        /// </summary>
        private bool restoreToolOnClose;
        /// <summary>
        /// Read by OnClosing to veto a close; set by okButton_Click, and cleared by
        /// cancelButton_Click and the constructor.
        /// </summary>
        private bool cancelClose;
        /// <summary>
        /// Lags behind the radios until SyncBlockTypeFromRadios runs, which happens on the
        /// new-layer radio's change and in ApplyToTool.
        /// </summary>
        internal AddBlockType blockType;
        private IContainer components;
        private Label nameLabel;
        internal TextBox nameTextBox;
        private GroupBox basePointGroupBox;
        private GroupBox objectsGroupBox;
        private Label pickPointLabel;
        private Button pickPointButton;
        private Button selectObjectsButton;
        internal TextBox zTextBox;
        internal TextBox yTextBox;
        internal TextBox xTextBox;
        private Label zLabel;
        private Label yLabel;
        private Label xLabel;
        private RadioButton selectedObjectsRadioButton;
        private RadioButton currentLayerRadioButton;
        private RadioButton newLayerRadioButton;
        private Label selectObjectsLabel;
        private Button okButton;
        private Button cancelButton;
        private Label selectedCountLabel;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AddBlockForm(ToolAddBlock toolAddBlock, sdDrawArea drawArea, Point3D defaultPoint,
            AddBlockType type)
        {
            restoreToolOnClose = true;
            blockType = type;
            this.toolAddBlock = toolAddBlock;
            this.drawArea = drawArea;
            InitializeComponent();
            // Set again after InitializeComponent so closing restores the drawing tool unless a
            // pick button clears it.
            restoreToolOnClose = true;
            xTextBox.Text = defaultPoint.x.ToString();
            yTextBox.Text = defaultPoint.y.ToString();
            zTextBox.Text = defaultPoint.z.ToString();
            // The count is read once here and is not refreshed while the dialog stays open.
            selectedCountLabel.Text = drawArea.Selections.SelectedObjs.Count + ResourceStrings.GetString(228);
            // Any type other than NEW_LAYER or SELECTED_OBJECTS_ON_LAYERS falls through to the
            // current-layer radio, while blockType itself keeps the passed value until the radios
            // are read again.
            if (blockType == AddBlockType.NEW_LAYER)
            {
                // Checking this radio raises newLayerRadioButton_CheckedChanged, which resyncs
                // blockType to the same NEW_LAYER value.
                newLayerRadioButton.Checked = true;
            }
            else if (blockType == AddBlockType.SELECTED_OBJECTS_ON_LAYERS)
            {
                selectedObjectsRadioButton.Checked = true;
            }
            else
            {
                currentLayerRadioButton.Checked = true;
            }

            // Close is allowed by default; only okButton_Click can set this to block it.
            cancelClose = false;
        }

        /// <summary>
        /// Checks every radio in turn, so if none is checked the previous blockType is kept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SyncBlockTypeFromRadios()
        {
            // The three radios share objectsGroupBox and keep the default auto-check, so at most
            // one is checked and these tests cannot overwrite each other.
            if (newLayerRadioButton.Checked)
            {
                blockType = AddBlockType.NEW_LAYER;
            }

            if (selectedObjectsRadioButton.Checked)
            {
                blockType = AddBlockType.SELECTED_OBJECTS_ON_LAYERS;
            }

            if (currentLayerRadioButton.Checked)
            {
                blockType = AddBlockType.CURRENT_LAYER_ONLY;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddBlockForm_Load(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pickPointButton_Click(object sender, EventArgs e)
        {
            // Cleared first so OnClosed does not reset the tool that is being handed the pick.
            restoreToolOnClose = false;
            drawArea.ActiveTool = DrawToolType.AddBlock;
            toolAddBlock.Initialize(drawArea);
            // This is the only step that differs from selectObjectsButton_Click, which sets
            // selectObjs instead.
            toolAddBlock.abst = AddBlockSelectType.pickPt;
            // Must run before Dispose, while the name box and radios can still be read.
            ApplyToTool();
            drawArea.Refresh();
            // Disposing here also disposes components, so nothing on the form may be used after
            // this point.
            Dispose(true);
            Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void selectObjectsButton_Click(object sender, EventArgs e)
        {
            restoreToolOnClose = false;
            drawArea.ActiveTool = DrawToolType.AddBlock;
            toolAddBlock.Initialize(drawArea);
            toolAddBlock.abst = AddBlockSelectType.selectObjs;
            ApplyToTool();
            drawArea.Refresh();
            Dispose(true);
            Close();
        }

        /// <summary>
        /// Copies the scope and name onto the tool; the base point boxes are not passed on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyToTool()
        {
            // Example: the form opens with SELECTED_OBJECTS_ON_LAYERS and the user clicks the
            // current-layer radio; no handler fires, so blockType stays SELECTED_OBJECTS_ON_LAYERS
            // until this call sets CURRENT_LAYER_ONLY.
            SyncBlockTypeFromRadios();
            toolAddBlock.BlockType = blockType;
            toolAddBlock.blkName = nameTextBox.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(CancelEventArgs e)
        {
            // OK and Cancel close through DialogResult, and this veto is what keeps the dialog
            // open after a failed name check.
            if (cancelClose)
            {
                e.Cancel = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosed(EventArgs e)
        {
            // Only a normal close re-initialises drawing; the pick paths leave the add-block tool
            // active.
            if (restoreToolOnClose)
            {
                toolAddBlock.InitializeDrawing(drawArea);
            }

            base.OnClosed(e);
        }

        /// <summary>
        /// Runs on the OK click, before OnClosing checks the close that the button's
        /// DialogResult.OK asks for, so the flag this handler leaves decides whether the dialog
        /// closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void okButton_Click(object sender, EventArgs e)
        {
            // An empty name always blocks the close, whatever the user answers in the message box.
            if (nameTextBox.Text == "")
            {
                cancelClose = true;
                MessageBox.Show(
                    ResourceStrings.GetString(266), ResourceStrings.GetString(328),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }
            else if (drawArea.Blocks.Find(nameTextBox.Text) != null)
            {
                // An existing block name closes the dialog only if the user confirms with Yes.
                DialogResult dialogResult = MessageBox.Show(nameTextBox.Text + ResourceStrings.GetString(352),
                    ResourceStrings.GetString(328), MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question);
                // Example: a name that Blocks.Find already returns shows that name followed by
                // message 352. Yes leaves cancelClose false and the OK close goes ahead; No sets
                // it true, so OnClosing cancels the close.
                if (dialogResult == DialogResult.Yes)
                {
                    cancelClose = false;
                }
                else
                {
                    cancelClose = true;
                }
            }
            else
            {
                // A new, non-empty name clears any veto left by an earlier failed OK.
                cancelClose = false;
            }
        }

        /// <summary>
        /// Only the new-layer radio is wired here; changing between the other two is picked up
        /// later by ApplyToTool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void newLayerRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            SyncBlockTypeFromRadios();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel clears any block left by an earlier OK so the dialog can close.
            cancelClose = false;
        }

        /// <summary>
        /// Also called directly with true by the pick handlers, just before they call Close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls between SuspendLayout and ResumeLayout so their positions apply in
        /// one layout pass. It wires the Click handlers of both pick buttons and of OK and Cancel,
        /// plus the new-layer CheckedChanged and Load. Control names and texts are fetched from
        /// ResourceStrings by index, and the text given to selectedCountLabel here is replaced by
        /// the constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            nameLabel = new Label();
            nameTextBox = new TextBox();
            basePointGroupBox = new GroupBox();
            zTextBox = new TextBox();
            yTextBox = new TextBox();
            xTextBox = new TextBox();
            zLabel = new Label();
            yLabel = new Label();
            xLabel = new Label();
            pickPointLabel = new Label();
            pickPointButton = new Button();
            objectsGroupBox = new GroupBox();
            selectedObjectsRadioButton = new RadioButton();
            currentLayerRadioButton = new RadioButton();
            newLayerRadioButton = new RadioButton();
            selectObjectsLabel = new Label();
            selectObjectsButton = new Button();
            okButton = new Button();
            cancelButton = new Button();
            selectedCountLabel = new Label();
            basePointGroupBox.SuspendLayout();
            objectsGroupBox.SuspendLayout();
            SuspendLayout();
            nameLabel.AutoSize = true;
            nameLabel.Location = new Point(9, 25);
            nameLabel.Name = ResourceStrings.GetString(44);
            nameLabel.Size = new Size(41, 13);
            nameLabel.TabIndex = 0;
            nameLabel.Text = ResourceStrings.GetString(452);
            nameTextBox.Location = new Point(72, 25);
            nameTextBox.Name = ResourceStrings.GetString(468);
            nameTextBox.Size = new Size(260, 20);
            nameTextBox.TabIndex = 1;
            basePointGroupBox.Controls.Add(zTextBox);
            basePointGroupBox.Controls.Add(yTextBox);
            basePointGroupBox.Controls.Add(xTextBox);
            basePointGroupBox.Controls.Add(zLabel);
            basePointGroupBox.Controls.Add(yLabel);
            basePointGroupBox.Controls.Add(xLabel);
            basePointGroupBox.Controls.Add(pickPointLabel);
            basePointGroupBox.Controls.Add(pickPointButton);
            basePointGroupBox.Location = new Point(12, 70);
            basePointGroupBox.Name = ResourceStrings.GetString(492);
            basePointGroupBox.Size = new Size(155, 158);
            basePointGroupBox.TabIndex = 2;
            basePointGroupBox.TabStop = false;
            basePointGroupBox.Text = ResourceStrings.GetString(514);
            zTextBox.Location = new Point(32, 108);
            zTextBox.Name = ResourceStrings.GetString(538);
            zTextBox.Size = new Size(110, 20);
            zTextBox.TabIndex = 7;
            yTextBox.Location = new Point(32, 82);
            yTextBox.Name = ResourceStrings.GetString(550);
            yTextBox.Size = new Size(110, 20);
            yTextBox.TabIndex = 6;
            xTextBox.Location = new Point(32, 56);
            xTextBox.Name = ResourceStrings.GetString(562);
            xTextBox.Size = new Size(110, 20);
            xTextBox.TabIndex = 5;
            zLabel.AutoSize = true;
            zLabel.Location = new Point(6, 108);
            zLabel.Name = ResourceStrings.GetString(574);
            zLabel.Size = new Size(20, 13);
            zLabel.TabIndex = 4;
            zLabel.Text = ResourceStrings.GetString(590);
            yLabel.AutoSize = true;
            yLabel.Location = new Point(6, 85);
            yLabel.Name = ResourceStrings.GetString(600);
            yLabel.Size = new Size(20, 13);
            yLabel.TabIndex = 3;
            yLabel.Text = ResourceStrings.GetString(616);
            xLabel.AutoSize = true;
            xLabel.Location = new Point(6, 60);
            xLabel.Name = ResourceStrings.GetString(626);
            xLabel.Size = new Size(20, 13);
            xLabel.TabIndex = 2;
            xLabel.Text = ResourceStrings.GetString(642);
            pickPointLabel.AutoSize = true;
            pickPointLabel.Location = new Point(44, 25);
            pickPointLabel.Name = ResourceStrings.GetString(652);
            pickPointLabel.Size = new Size(54, 13);
            pickPointLabel.TabIndex = 1;
            pickPointLabel.Text = ResourceStrings.GetString(668);
            pickPointButton.Location = new Point(7, 20);
            pickPointButton.Name = ResourceStrings.GetString(692);
            pickPointButton.Size = new Size(31, 23);
            pickPointButton.TabIndex = 0;
            pickPointButton.Text = ResourceStrings.GetString(692);
            pickPointButton.UseVisualStyleBackColor = true;
            pickPointButton.Click += pickPointButton_Click;
            objectsGroupBox.Controls.Add(selectedCountLabel);
            objectsGroupBox.Controls.Add(selectedObjectsRadioButton);
            objectsGroupBox.Controls.Add(currentLayerRadioButton);
            objectsGroupBox.Controls.Add(newLayerRadioButton);
            objectsGroupBox.Controls.Add(selectObjectsLabel);
            objectsGroupBox.Controls.Add(selectObjectsButton);
            objectsGroupBox.Location = new Point(173, 70);
            objectsGroupBox.Name = ResourceStrings.GetString(714);
            objectsGroupBox.Size = new Size(159, 158);
            objectsGroupBox.TabIndex = 3;
            objectsGroupBox.TabStop = false;
            objectsGroupBox.Text = ResourceStrings.GetString(736);
            selectedObjectsRadioButton.AutoSize = true;
            selectedObjectsRadioButton.Location = new Point(11, 108);
            selectedObjectsRadioButton.Name = ResourceStrings.GetString(754);
            selectedObjectsRadioButton.Size = new Size(56, 17);
            selectedObjectsRadioButton.TabIndex = 5;
            selectedObjectsRadioButton.TabStop = true;
            selectedObjectsRadioButton.Text = ResourceStrings.GetString(768);
            selectedObjectsRadioButton.UseVisualStyleBackColor = true;
            currentLayerRadioButton.AutoSize = true;
            currentLayerRadioButton.Location = new Point(11, 81);
            currentLayerRadioButton.Name = ResourceStrings.GetString(784);
            currentLayerRadioButton.Size = new Size(103, 17);
            currentLayerRadioButton.TabIndex = 4;
            currentLayerRadioButton.TabStop = true;
            currentLayerRadioButton.Text = ResourceStrings.GetString(812);
            currentLayerRadioButton.UseVisualStyleBackColor = true;
            newLayerRadioButton.AutoSize = true;
            newLayerRadioButton.Location = new Point(11, 56);
            newLayerRadioButton.Name = ResourceStrings.GetString(848);
            newLayerRadioButton.Size = new Size(56, 17);
            newLayerRadioButton.TabIndex = 3;
            newLayerRadioButton.TabStop = true;
            newLayerRadioButton.Text = ResourceStrings.GetString(868);
            newLayerRadioButton.UseVisualStyleBackColor = true;
            newLayerRadioButton.CheckedChanged += newLayerRadioButton_CheckedChanged;
            selectObjectsLabel.AutoSize = true;
            selectObjectsLabel.Location = new Point(46, 25);
            selectObjectsLabel.Name = ResourceStrings.GetString(884);
            selectObjectsLabel.Size = new Size(74, 13);
            selectObjectsLabel.TabIndex = 2;
            selectObjectsLabel.Text = ResourceStrings.GetString(900);
            selectObjectsButton.Location = new Point(6, 20);
            selectObjectsButton.Name = ResourceStrings.GetString(932);
            selectObjectsButton.Size = new Size(31, 23);
            selectObjectsButton.TabIndex = 1;
            selectObjectsButton.Text = ResourceStrings.GetString(692);
            selectObjectsButton.UseVisualStyleBackColor = true;
            selectObjectsButton.Click += selectObjectsButton_Click;
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(88, 265);
            okButton.Name = ResourceStrings.GetString(132);
            okButton.Size = new Size(66, 23);
            okButton.TabIndex = 4;
            okButton.Text = ResourceStrings.GetString(150);
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(180, 265);
            cancelButton.Name = ResourceStrings.GetString(960);
            cancelButton.Size = new Size(66, 23);
            cancelButton.TabIndex = 5;
            cancelButton.Text = ResourceStrings.GetString(978);
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += cancelButton_Click;
            selectedCountLabel.AutoSize = true;
            selectedCountLabel.Location = new Point(11, 131);
            selectedCountLabel.Name = ResourceStrings.GetString(994);
            selectedCountLabel.Size = new Size(74, 13);
            selectedCountLabel.TabIndex = 6;
            selectedCountLabel.Text = ResourceStrings.GetString(900);
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(347, 323);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(objectsGroupBox);
            Controls.Add(basePointGroupBox);
            Controls.Add(nameTextBox);
            Controls.Add(nameLabel);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = ResourceStrings.GetString(1020);
            StartPosition = FormStartPosition.CenterParent;
            Text = ResourceStrings.GetString(1048);
            Load += AddBlockForm_Load;
            basePointGroupBox.ResumeLayout(false);
            basePointGroupBox.PerformLayout();
            objectsGroupBox.ResumeLayout(false);
            objectsGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
