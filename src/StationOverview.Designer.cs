namespace JaldaTix
{
    partial class StationOverview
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lvStations = new System.Windows.Forms.ListView();
            this.chStation = new System.Windows.Forms.ColumnHeader();
            this.chComms = new System.Windows.Forms.ColumnHeader();
            this.chSerial = new System.Windows.Forms.ColumnHeader();
            this.chVersion = new System.Windows.Forms.ColumnHeader();
            this.chLoadCell = new System.Windows.Forms.ColumnHeader();
            this.chTips = new System.Windows.Forms.ColumnHeader();
            this.chCycle = new System.Windows.Forms.ColumnHeader();
            this.chUnit = new System.Windows.Forms.ColumnHeader();
            this.chStatus = new System.Windows.Forms.ColumnHeader();
            this.tmrRefresh = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lvStations
            // 
            this.lvStations.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.chStation,
            this.chComms,
            this.chSerial,
            this.chVersion,
            this.chLoadCell,
            this.chTips,
            this.chCycle,
            this.chUnit,
            this.chStatus});
            this.lvStations.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvStations.FullRowSelect = true;
            this.lvStations.Name = "lvStations";
            this.lvStations.TabIndex = 0;
            this.lvStations.UseCompatibleStateImageBehavior = false;
            this.lvStations.View = System.Windows.Forms.View.Details;
            // 
            // chStation
            // 
            this.chStation.Text = "Station";
            this.chStation.Width = 70;
            // 
            // chComms
            // 
            this.chComms.Text = "Comms";
            this.chComms.Width = 70;
            // 
            // chSerial
            // 
            this.chSerial.Text = "Station Serial";
            this.chSerial.Width = 100;
            // 
            // chVersion
            // 
            this.chVersion.Text = "Version";
            this.chVersion.Width = 60;
            // 
            // chLoadCell
            // 
            this.chLoadCell.Text = "Load Cell";
            this.chLoadCell.Width = 100;
            // 
            // chTips
            // 
            this.chTips.Text = "Tips";
            this.chTips.Width = 70;
            // 
            // chCycle
            // 
            this.chCycle.Text = "Cycle";
            this.chCycle.Width = 70;
            // 
            // chUnit
            // 
            this.chUnit.Text = "Unit";
            this.chUnit.Width = 130;
            // 
            // chStatus
            // 
            this.chStatus.Text = "Status";
            this.chStatus.Width = 220;
            // 
            // tmrRefresh
            // 
            this.tmrRefresh.Interval = 1000;
            this.tmrRefresh.Tick += new System.EventHandler(this.tmrRefresh_Tick);
            // 
            // StationOverview
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvStations);
            this.Name = "StationOverview";
            this.Size = new System.Drawing.Size(901, 533);
            this.VisibleChanged += new System.EventHandler(this.StationOverview_VisibleChanged);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListView lvStations;
        private System.Windows.Forms.ColumnHeader chStation;
        private System.Windows.Forms.ColumnHeader chComms;
        private System.Windows.Forms.ColumnHeader chSerial;
        private System.Windows.Forms.ColumnHeader chVersion;
        private System.Windows.Forms.ColumnHeader chLoadCell;
        private System.Windows.Forms.ColumnHeader chTips;
        private System.Windows.Forms.ColumnHeader chCycle;
        private System.Windows.Forms.ColumnHeader chUnit;
        private System.Windows.Forms.ColumnHeader chStatus;
        private System.Windows.Forms.Timer tmrRefresh;
    }
}
