namespace JaldaTix
{
    partial class FormMain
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
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.mnuPort = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbPort = new System.Windows.Forms.ToolStripComboBox();
            this.mnuProducts = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCellCalibration = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblPortState = new System.Windows.Forms.ToolStripStatusLabel();
            this.calibMain = new JaldaTix.CalibMain();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuPort,
            this.cmbPort,
            this.mnuProducts,
            this.mnuCellCalibration});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(1018, 27);
            this.menuStrip.TabIndex = 0;
            // 
            // mnuPort
            // 
            this.mnuPort.Enabled = false;
            this.mnuPort.Name = "mnuPort";
            this.mnuPort.Size = new System.Drawing.Size(41, 23);
            this.mnuPort.Text = "Port:";
            // 
            // cmbPort
            // 
            this.cmbPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPort.Name = "cmbPort";
            this.cmbPort.Size = new System.Drawing.Size(90, 23);
            this.cmbPort.DropDown += new System.EventHandler(this.cmbPort_DropDown);
            // 
            // mnuProducts
            // 
            this.mnuProducts.Name = "mnuProducts";
            this.mnuProducts.Size = new System.Drawing.Size(75, 23);
            this.mnuProducts.Text = "Products...";
            this.mnuProducts.Click += new System.EventHandler(this.mnuProducts_Click);
            // 
            // mnuCellCalibration
            // 
            this.mnuCellCalibration.Name = "mnuCellCalibration";
            this.mnuCellCalibration.Size = new System.Drawing.Size(135, 23);
            this.mnuCellCalibration.Text = "Load Cell Calibration...";
            this.mnuCellCalibration.Click += new System.EventHandler(this.mnuCellCalibration_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblPortState});
            this.statusStrip.Location = new System.Drawing.Point(0, 620);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(1018, 22);
            this.statusStrip.TabIndex = 2;
            // 
            // lblPortState
            // 
            this.lblPortState.Name = "lblPortState";
            this.lblPortState.Size = new System.Drawing.Size(80, 17);
            this.lblPortState.Text = "Port: Closed";
            // 
            // calibMain
            // 
            this.calibMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.calibMain.Location = new System.Drawing.Point(0, 27);
            this.calibMain.Name = "calibMain";
            this.calibMain.Size = new System.Drawing.Size(1018, 593);
            this.calibMain.TabIndex = 1;
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 642);
            this.Controls.Add(this.calibMain);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "FormMain";
            this.Text = "TBRG Calibration Stations";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnuPort;
        private System.Windows.Forms.ToolStripComboBox cmbPort;
        private System.Windows.Forms.ToolStripMenuItem mnuProducts;
        private System.Windows.Forms.ToolStripMenuItem mnuCellCalibration;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblPortState;
        private JaldaTix.CalibMain calibMain;
    }
}
