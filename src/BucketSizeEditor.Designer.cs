namespace JaldaTix
{
    partial class BucketSizeEditor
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
            this.tbSizeValue = new System.Windows.Forms.TextBox();
            this.rbUnitsMM = new System.Windows.Forms.RadioButton();
            this.rbUnitsIN = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // tbSizeValue
            // 
            this.tbSizeValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tbSizeValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.tbSizeValue.Location = new System.Drawing.Point(0, 0);
            this.tbSizeValue.Name = "tbSizeValue";
            this.tbSizeValue.Size = new System.Drawing.Size(60, 13);
            this.tbSizeValue.TabIndex = 0;
            this.tbSizeValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbSizeValue_KeyPress);
            // 
            // rbUnitsMM
            // 
            this.rbUnitsMM.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbUnitsMM.AutoSize = true;
            this.rbUnitsMM.Checked = true;
            this.rbUnitsMM.Location = new System.Drawing.Point(62, -2);
            this.rbUnitsMM.Name = "rbUnitsMM";
            this.rbUnitsMM.Size = new System.Drawing.Size(41, 17);
            this.rbUnitsMM.TabIndex = 1;
            this.rbUnitsMM.TabStop = true;
            this.rbUnitsMM.Text = "mm";
            // 
            // rbUnitsIN
            // 
            this.rbUnitsIN.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.rbUnitsIN.AutoSize = true;
            this.rbUnitsIN.Location = new System.Drawing.Point(104, -2);
            this.rbUnitsIN.Name = "rbUnitsIN";
            this.rbUnitsIN.Size = new System.Drawing.Size(33, 17);
            this.rbUnitsIN.TabIndex = 2;
            this.rbUnitsIN.Text = "\"";
            // 
            // BucketSizeEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbUnitsIN);
            this.Controls.Add(this.rbUnitsMM);
            this.Controls.Add(this.tbSizeValue);
            this.Name = "BucketSizeEditor";
            this.Size = new System.Drawing.Size(140, 15);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        public System.Windows.Forms.TextBox tbSizeValue;
        private System.Windows.Forms.RadioButton rbUnitsMM;
        private System.Windows.Forms.RadioButton rbUnitsIN;
    }
}
