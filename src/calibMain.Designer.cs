using JaldaTix.Properties;
namespace JaldaTix
{
    partial class CalibMain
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CalibMain));
            this.tvUnitList = new System.Windows.Forms.TreeView();
            this.ilStatus = new System.Windows.Forms.ImageList(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.tmrFlasher = new System.Windows.Forms.Timer(this.components);
            this.tmrCommsUpdate = new System.Windows.Forms.Timer(this.components);
            this.stationCtrl = new JaldaTix.Properties.StationUI();
            this.stnOverview = new StationOverview();
            this.SuspendLayout();
            // 
            // tvUnitList
            // 
            this.tvUnitList.FullRowSelect = true;
            this.tvUnitList.HideSelection = false;
            this.tvUnitList.ImageIndex = 0;
            this.tvUnitList.ImageList = this.ilStatus;
            this.tvUnitList.Location = new System.Drawing.Point(10, 65);
            this.tvUnitList.Name = "tvUnitList";
            this.tvUnitList.SelectedImageIndex = 0;
            this.tvUnitList.ShowRootLines = false;
            this.tvUnitList.Size = new System.Drawing.Size(99, 518);
            this.tvUnitList.TabIndex = 1;
            this.tvUnitList.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvUnitList_BeforeCollapse);
            this.tvUnitList.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvUnitList_BeforeSelect);
            this.tvUnitList.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvUnitList_AfterSelect);
            // 
            // ilStatus
            // 
            this.ilStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilStatus.ImageStream")));
            this.ilStatus.TransparentColor = System.Drawing.Color.Transparent;
            this.ilStatus.Images.SetKeyName(0, "drawing-blank.png");
            this.ilStatus.Images.SetKeyName(1, "drawing-green.png");
            this.ilStatus.Images.SetKeyName(2, "drawing-yellow.png");
            this.ilStatus.Images.SetKeyName(3, "drawing-red.png");
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(45, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(31, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "Units";
            // 
            // tmrFlasher
            // 
            this.tmrFlasher.Enabled = true;
            this.tmrFlasher.Interval = 1000;
            this.tmrFlasher.Tick += new System.EventHandler(this.tmrFlasher_Tick);
            // 
            // tmrCommsUpdate
            // 
            this.tmrCommsUpdate.Enabled = true;
            this.tmrCommsUpdate.Interval = 1000;
            this.tmrCommsUpdate.Tick += new System.EventHandler(this.tmrCommsUpdate_Tick);
            // 
            // stationCtrl
            // 
            this.stationCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stationCtrl.Location = new System.Drawing.Point(115, 0);
            this.stationCtrl.Name = "stationCtrl";
            this.stationCtrl.Size = new System.Drawing.Size(903, 593);
            this.stationCtrl.TabIndex = 2;
            // 
            // stnOverview
            // 
            this.stnOverview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.stnOverview.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.stnOverview.Location = new System.Drawing.Point(117, 54);
            this.stnOverview.Margin = new System.Windows.Forms.Padding(5);
            this.stnOverview.Name = "stnOverview";
            this.stnOverview.Size = new System.Drawing.Size(901, 533);
            this.stnOverview.TabIndex = 4;
            this.stnOverview.Visible = false;
            // 
            // CalibMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.stnOverview);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.stationCtrl);
            this.Controls.Add(this.tvUnitList);
            this.Name = "CalibMain";
            this.Size = new System.Drawing.Size(1018, 593);
            this.Load += new System.EventHandler(this.CalibMain_Load);
            this.Resize += new System.EventHandler(this.CalibMain_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        public System.Windows.Forms.TreeView tvUnitList;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ImageList ilStatus;
        private System.Windows.Forms.Timer tmrFlasher;
        private System.Windows.Forms.Timer tmrCommsUpdate;
        private JaldaTix.Properties.StationUI stationCtrl;
        private StationOverview stnOverview;
    }
}
