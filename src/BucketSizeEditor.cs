using System;
using System.Windows.Forms;

namespace JaldaTix
{
    /// <summary>
    /// Edits a bucket's size and units in place over its row in ManageProducts' bucket list.
    /// Enter in the size box and focus leaving the editor reach the owner as KeyPress and
    /// LostFocus.
    /// </summary>
    public partial class BucketSizeEditor : UserControl
    {
        public BucketSizeEditor()
        {
            InitializeComponent();
        }

        public bool UnitsMM
        {
            get { return rbUnitsMM.Checked; }
            set
            {
                rbUnitsMM.Checked = value;
                rbUnitsIN.Checked = !value;
            }
        }

        private void tbSizeValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            OnLostFocus(e);
        }
    }
}
