/*
 * Shows the plugin's export options as checkboxes and a number field, read from and written to the
 * static CNavisworksConfig settings. On load each control is set from the config, then
 * enableControls applies the dependency rule. After that, each CheckedChanged or ValueChanged
 * handler writes its control's value straight back to the config. Changes therefore take effect at
 * once, and nothing is reverted when the form closes. Ok only closes the form; the Export Tasks
 * option decides which of the other controls can be edited.
 */
using System;
using System.Windows.Forms;
using valrilix.Properties;

namespace valrilix
{
    public class ExportSettingsForm : Form
    {
        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private PictureBox pictureBox1;
        private CheckBox exportHidden3DObjectsCheckbox;
        private CheckBox exportPropertiesCheckbox;
        private CheckBox exportTasksCheckbox;
        private CheckBox buildResourcesCheckbox;
        private Label limit3DObjectTreeLabel;
        /// <summary>
        /// Holds whole numbers from 0 to 9999999, the limits set in InitializeComponent.
        /// </summary>
        private NumericUpDown limit3DObjectTreeNumber;
        private Button okButton;
        private CheckBox breakLastGroup3DObjectCheckbox;
        private CheckBox exportWireframe3DObjectsCheckbox;
        private CheckBox generateUIDsCheckbox;
        private CheckBox export3DSetsCheckbox;
        private CheckBox enablePropertyFilterCheckbox;
        private Button openPropertyFilterDialogButton;
        private CheckBox optimizeForSynchronizationCheckbox;
        private Button aboutButton;

        public ExportSettingsForm()
        {
            InitializeComponent();
        }

        private void ExportSettingsForm_Load(object sender, EventArgs e)
        {
            // Assigning Checked here can raise the matching CheckedChanged handler, which writes
            // the same value back to the config. Setting the Export Tasks box can also run
            // enableControls before the rest of the controls are loaded, so the explicit call at
            // the end is what guarantees the final enabled state.
            exportHidden3DObjectsCheckbox.Checked = CNavisworksConfig.ExportHidden3DObjects;
            exportWireframe3DObjectsCheckbox.Checked = CNavisworksConfig.ExportWireframeObjects;
            exportPropertiesCheckbox.Checked = CNavisworksConfig.ExportProperties;
            export3DSetsCheckbox.Checked = CNavisworksConfig.Export3DSets;
            exportTasksCheckbox.Checked = CNavisworksConfig.ExportTasks;
            buildResourcesCheckbox.Checked = CNavisworksConfig.BuildResources;
            breakLastGroup3DObjectCheckbox.Checked = CNavisworksConfig.BreakLastGroup3DObject;
            generateUIDsCheckbox.Checked = CNavisworksConfig.GenerateUIDs;
            // NumericUpDown throws if the assigned value lies outside 0 to 9999999, so the stored
            // limit must stay within that range for the form to load.
            limit3DObjectTreeNumber.Value = CNavisworksConfig.Limit3DObjectTreeValue;
            optimizeForSynchronizationCheckbox.Checked = CNavisworksConfig.OptimizeForSynchronization;

            enableControls();
        }

        private void exportHidden3DObjectsCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.ExportHidden3DObjects = exportHidden3DObjectsCheckbox.Checked;
        }

        private void exportWireframe3DObjectsCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.ExportWireframeObjects = exportWireframe3DObjectsCheckbox.Checked;
        }

        private void exportPropertiesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.ExportProperties = exportPropertiesCheckbox.Checked;
        }

        private void export3DSetsCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.Export3DSets = export3DSetsCheckbox.Checked;
        }

        private void exportTasksCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            // The config must be updated before enableControls runs, because that method reads the
            // config rather than this checkbox.
            CNavisworksConfig.ExportTasks = exportTasksCheckbox.Checked;

            enableControls();
        }

        private void buildResourcesCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.BuildResources = buildResourcesCheckbox.Checked;
        }

        private void breakLastGroup3DObjectCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.BreakLastGroup3DObject = breakLastGroup3DObjectCheckbox.Checked;

            enableControls();
        }

        private void optimizeForSynchronizationCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.OptimizeForSynchronization = optimizeForSynchronizationCheckbox.Checked;

            enableControls();
        }

        private void limit3DObjectTreeNumber_ValueChanged(object sender, EventArgs e)
        {
            // The control's range of 0 to 9999999 with no decimal places always fits in an int, so
            // this conversion cannot overflow.
            CNavisworksConfig.Limit3DObjectTreeValue = Convert.ToInt32(limit3DObjectTreeNumber.Value);
        }

        private void generateUIDsCheckbox_CheckedChanged(object sender, EventArgs e)
        {
            CNavisworksConfig.GenerateUIDs = generateUIDsCheckbox.Checked;
        }

        private void openPropertyFilterDialogButton_Click(object sender, EventArgs e)
        {
            // ShowDialog(this) blocks until the filter dialog closes, with this form as its owner.
            // The using block disposes the dialog once it returns.
            using (var form = new PropertyFilterForm {StartPosition = FormStartPosition.CenterParent})
            {
                form.ShowDialog(this);
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The settings were already written by the change handlers, so closing the form is all
            // that is left to do.
            Close();
        }

        /// <summary>
        /// Disables four controls while ExportTasks is set: build resources, explode objects,
        /// optimize for synchronization and the tree limit. For example, if ExportTasks is true,
        /// all four become disabled, but their stored config values stay unchanged and keep their
        /// last settings.
        /// </summary>
        private void enableControls()
        {
            var export = CNavisworksConfig.ExportTasks;

            buildResourcesCheckbox.Enabled = !export;
            breakLastGroup3DObjectCheckbox.Enabled = !export;
            optimizeForSynchronizationCheckbox.Enabled = !export;
            limit3DObjectTreeNumber.Enabled = !export;
        }

        private void aboutButton_Click(object sender, EventArgs e)
        {
            // The About box is shown modally and centred on this form, then disposed when it
            // closes.
            using (var form = new AboutBox {StartPosition = FormStartPosition.CenterParent})
            {
                form.ShowDialog(this);
            }
        }

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container is released only on an explicit Dispose and not from a finalizer. Base
            // disposal always runs afterwards.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pictureBox1 = new PictureBox();
            exportHidden3DObjectsCheckbox = new CheckBox();
            exportPropertiesCheckbox = new CheckBox();
            exportTasksCheckbox = new CheckBox();
            buildResourcesCheckbox = new CheckBox();
            limit3DObjectTreeLabel = new Label();
            limit3DObjectTreeNumber = new NumericUpDown();
            okButton = new Button();
            breakLastGroup3DObjectCheckbox = new CheckBox();
            exportWireframe3DObjectsCheckbox = new CheckBox();
            generateUIDsCheckbox = new CheckBox();
            export3DSetsCheckbox = new CheckBox();
            enablePropertyFilterCheckbox = new CheckBox();
            openPropertyFilterDialogButton = new Button();
            optimizeForSynchronizationCheckbox = new CheckBox();
            aboutButton = new Button();
            ((System.ComponentModel.ISupportInitialize) (pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize) (limit3DObjectTreeNumber)).BeginInit();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            pictureBox1.BackgroundImage = Resources.logo;
            pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            pictureBox1.Location = new System.Drawing.Point(1, 1);
            pictureBox1.Margin = new Padding(0);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(248, 59);
            pictureBox1.TabIndex = 0;
            pictureBox1.TabStop = false;
            // 
            // exportHidden3DObjectsCheckbox
            // 
            exportHidden3DObjectsCheckbox.AutoSize = true;
            exportHidden3DObjectsCheckbox.Location = new System.Drawing.Point(9, 82);
            exportHidden3DObjectsCheckbox.Name = "exportHidden3DObjectsCheckbox";
            exportHidden3DObjectsCheckbox.Size = new System.Drawing.Size(149, 17);
            exportHidden3DObjectsCheckbox.TabIndex = 1;
            exportHidden3DObjectsCheckbox.Text = "Export Hidden 3D Objects";
            exportHidden3DObjectsCheckbox.UseVisualStyleBackColor = true;
            exportHidden3DObjectsCheckbox.CheckedChanged +=
                new EventHandler(exportHidden3DObjectsCheckbox_CheckedChanged);
            // 
            // exportPropertiesCheckbox
            // 
            exportPropertiesCheckbox.AutoSize = true;
            exportPropertiesCheckbox.Location = new System.Drawing.Point(9, 128);
            exportPropertiesCheckbox.Name = "exportPropertiesCheckbox";
            exportPropertiesCheckbox.Size = new System.Drawing.Size(106, 17);
            exportPropertiesCheckbox.TabIndex = 2;
            exportPropertiesCheckbox.Text = "Export Properties";
            exportPropertiesCheckbox.UseVisualStyleBackColor = true;
            exportPropertiesCheckbox.CheckedChanged += new EventHandler(exportPropertiesCheckbox_CheckedChanged);
            // 
            // exportTasksCheckbox
            // 
            exportTasksCheckbox.AutoSize = true;
            exportTasksCheckbox.Location = new System.Drawing.Point(9, 174);
            exportTasksCheckbox.Name = "exportTasksCheckbox";
            exportTasksCheckbox.Size = new System.Drawing.Size(88, 17);
            exportTasksCheckbox.TabIndex = 3;
            exportTasksCheckbox.Text = "Export Tasks";
            exportTasksCheckbox.UseVisualStyleBackColor = true;
            exportTasksCheckbox.CheckedChanged += new EventHandler(exportTasksCheckbox_CheckedChanged);
            // 
            // buildResourcesCheckbox
            // 
            buildResourcesCheckbox.AutoSize = true;
            buildResourcesCheckbox.Location = new System.Drawing.Point(9, 197);
            buildResourcesCheckbox.Name = "buildResourcesCheckbox";
            buildResourcesCheckbox.Size = new System.Drawing.Size(103, 17);
            buildResourcesCheckbox.TabIndex = 4;
            buildResourcesCheckbox.Text = "Build Resources";
            buildResourcesCheckbox.UseVisualStyleBackColor = true;
            buildResourcesCheckbox.CheckedChanged += new EventHandler(buildResourcesCheckbox_CheckedChanged);
            // 
            // limit3DObjectTreeLabel
            // 
            limit3DObjectTreeLabel.AutoSize = true;
            limit3DObjectTreeLabel.Location = new System.Drawing.Point(6, 263);
            limit3DObjectTreeLabel.Name = "limit3DObjectTreeLabel";
            limit3DObjectTreeLabel.Size = new System.Drawing.Size(151, 13);
            limit3DObjectTreeLabel.TabIndex = 6;
            limit3DObjectTreeLabel.Text = "Limit 3D Object Tree Level By:";
            // 
            // limit3DObjectTreeNumber
            // 
            limit3DObjectTreeNumber.Location = new System.Drawing.Point(159, 261);
            limit3DObjectTreeNumber.Maximum = new decimal(new int[] {9999999, 0, 0, 0});
            limit3DObjectTreeNumber.Name = "limit3DObjectTreeNumber";
            limit3DObjectTreeNumber.Size = new System.Drawing.Size(78, 20);
            limit3DObjectTreeNumber.TabIndex = 7;
            limit3DObjectTreeNumber.ValueChanged += new EventHandler(limit3DObjectTreeNumber_ValueChanged);
            // 
            // okButton
            // 
            okButton.Anchor = ((AnchorStyles) ((AnchorStyles.Bottom | AnchorStyles.Right)));
            okButton.Location = new System.Drawing.Point(163, 311);
            okButton.Name = "okButton";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 8;
            okButton.Text = "Ok";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // breakLastGroup3DObjectCheckbox
            // 
            breakLastGroup3DObjectCheckbox.AutoSize = true;
            breakLastGroup3DObjectCheckbox.Location = new System.Drawing.Point(9, 220);
            breakLastGroup3DObjectCheckbox.Name = "breakLastGroup3DObjectCheckbox";
            breakLastGroup3DObjectCheckbox.Size = new System.Drawing.Size(103, 17);
            breakLastGroup3DObjectCheckbox.TabIndex = 9;
            breakLastGroup3DObjectCheckbox.Text = "Explode Objects";
            breakLastGroup3DObjectCheckbox.UseVisualStyleBackColor = true;
            breakLastGroup3DObjectCheckbox.CheckedChanged +=
                new EventHandler(breakLastGroup3DObjectCheckbox_CheckedChanged);
            // 
            // exportWireframe3DObjectsCheckbox
            // 
            exportWireframe3DObjectsCheckbox.AutoSize = true;
            exportWireframe3DObjectsCheckbox.Location = new System.Drawing.Point(9, 105);
            exportWireframe3DObjectsCheckbox.Name = "exportWireframe3DObjectsCheckbox";
            exportWireframe3DObjectsCheckbox.Size = new System.Drawing.Size(163, 17);
            exportWireframe3DObjectsCheckbox.TabIndex = 10;
            exportWireframe3DObjectsCheckbox.Text = "Export Wireframe 3D Objects";
            exportWireframe3DObjectsCheckbox.UseVisualStyleBackColor = true;
            exportWireframe3DObjectsCheckbox.CheckedChanged +=
                new EventHandler(exportWireframe3DObjectsCheckbox_CheckedChanged);
            // 
            // generateUIDsCheckbox
            // 
            generateUIDsCheckbox.AutoSize = true;
            generateUIDsCheckbox.Location = new System.Drawing.Point(9, 287);
            generateUIDsCheckbox.Name = "generateUIDsCheckbox";
            generateUIDsCheckbox.Size = new System.Drawing.Size(196, 17);
            generateUIDsCheckbox.TabIndex = 11;
            generateUIDsCheckbox.Text = "Generate UIDs For New 3D Objects";
            generateUIDsCheckbox.UseVisualStyleBackColor = true;
            generateUIDsCheckbox.CheckedChanged += new EventHandler(generateUIDsCheckbox_CheckedChanged);
            // 
            // export3DSetsCheckbox
            // 
            export3DSetsCheckbox.AutoSize = true;
            export3DSetsCheckbox.Location = new System.Drawing.Point(9, 151);
            export3DSetsCheckbox.Name = "export3DSetsCheckbox";
            export3DSetsCheckbox.Size = new System.Drawing.Size(97, 17);
            export3DSetsCheckbox.TabIndex = 12;
            export3DSetsCheckbox.Text = "Export 3D Filters";
            export3DSetsCheckbox.UseVisualStyleBackColor = true;
            export3DSetsCheckbox.CheckedChanged += new EventHandler(export3DSetsCheckbox_CheckedChanged);
            // 
            // enablePropertyFilterCheckbox
            // 
            enablePropertyFilterCheckbox.AutoSize = true;
            enablePropertyFilterCheckbox.Location = new System.Drawing.Point(118, 176);
            enablePropertyFilterCheckbox.Name = "enablePropertyFilterCheckbox";
            enablePropertyFilterCheckbox.Size = new System.Drawing.Size(126, 17);
            enablePropertyFilterCheckbox.TabIndex = 13;
            enablePropertyFilterCheckbox.Text = "Enable Property Filter";
            enablePropertyFilterCheckbox.UseVisualStyleBackColor = true;
            enablePropertyFilterCheckbox.Visible = false;
            // 
            // openPropertyFilterDialogButton
            // 
            openPropertyFilterDialogButton.Location = new System.Drawing.Point(160, 147);
            openPropertyFilterDialogButton.Name = "openPropertyFilterDialogButton";
            openPropertyFilterDialogButton.Size = new System.Drawing.Size(78, 23);
            openPropertyFilterDialogButton.TabIndex = 14;
            openPropertyFilterDialogButton.Text = "Setup Filter...";
            openPropertyFilterDialogButton.UseVisualStyleBackColor = true;
            openPropertyFilterDialogButton.Visible = false;
            openPropertyFilterDialogButton.Click += new EventHandler(openPropertyFilterDialogButton_Click);
            // 
            // optimizeForSynchronizationCheckbox
            // 
            optimizeForSynchronizationCheckbox.AutoSize = true;
            optimizeForSynchronizationCheckbox.Location = new System.Drawing.Point(9, 243);
            optimizeForSynchronizationCheckbox.Name = "optimizeForSynchronizationCheckbox";
            optimizeForSynchronizationCheckbox.Size = new System.Drawing.Size(162, 17);
            optimizeForSynchronizationCheckbox.TabIndex = 15;
            optimizeForSynchronizationCheckbox.Text = "Optimize For Synchronization";
            optimizeForSynchronizationCheckbox.UseVisualStyleBackColor = true;
            optimizeForSynchronizationCheckbox.CheckedChanged +=
                new EventHandler(optimizeForSynchronizationCheckbox_CheckedChanged);
            // 
            // aboutButton
            // 
            aboutButton.Location = new System.Drawing.Point(9, 311);
            aboutButton.Name = "aboutButton";
            aboutButton.Size = new System.Drawing.Size(75, 23);
            aboutButton.TabIndex = 16;
            aboutButton.Text = "About";
            aboutButton.UseVisualStyleBackColor = true;
            aboutButton.Click += new EventHandler(aboutButton_Click);
            // 
            // ExportSettingsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(250, 346);
            Controls.Add(aboutButton);
            Controls.Add(optimizeForSynchronizationCheckbox);
            Controls.Add(openPropertyFilterDialogButton);
            Controls.Add(enablePropertyFilterCheckbox);
            Controls.Add(export3DSetsCheckbox);
            Controls.Add(generateUIDsCheckbox);
            Controls.Add(exportWireframe3DObjectsCheckbox);
            Controls.Add(breakLastGroup3DObjectCheckbox);
            Controls.Add(okButton);
            Controls.Add(limit3DObjectTreeNumber);
            Controls.Add(limit3DObjectTreeLabel);
            Controls.Add(buildResourcesCheckbox);
            Controls.Add(exportTasksCheckbox);
            Controls.Add(exportPropertiesCheckbox);
            Controls.Add(exportHidden3DObjectsCheckbox);
            Controls.Add(pictureBox1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ExportSettingsForm";
            Text = "Synchro Plugin Settings";
            Load += new EventHandler(ExportSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize) (pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize) (limit3DObjectTreeNumber)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
