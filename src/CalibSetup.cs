/*
 * A dialog for editing one StationData's calibration setup: the gauge model, bucket and serial,
 * five nozzle rates and serials, the test options, and an ordered list of tests that each pick a
 * subset of nozzles and an iteration count. Nozzles and tests sit in two DataTables of one
 * DataSet, each bound to its own grid. Option, model and serial controls write into the station as
 * soon as they change, while nozzle and test rows are copied back only by OK. After most edits,
 * UpdateTestTable recomputes each test's TotalRate from the nozzle rates, and then
 * CheckMissingNozzleRates paints orange every nozzle or test cell that needs a rate or serial it
 * lacks. Test lists can be saved to and loaded from files with DataContractSerializer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace JaldaTix
{
    public class CalibSetUp : Form
    {
        /// <summary>
        /// Set by the OK and Cancel handlers just before Close. It keeps its default if the form
        /// closes any other way.
        /// </summary>
        public DialogResult Result { get; set; }
        
        /// <summary>
        /// The model catalogue. cmbModel items are added in the order of _models.Models, so a combo
        /// index is used directly as a list index.
        /// </summary>
        private ModelGroup _models;
        /// <summary>
        /// Null after the parameterless constructor. Every handler that writes to it expects the
        /// constructor that takes a station.
        /// </summary>
        private StationData _station;
        /// <summary>
        /// The tests grid's current text editor, captured in dgvTests_EditingControlShowing so the
        /// key and text filters can read and rewrite it.
        /// </summary>
        private DataGridViewTextBoxEditingControl txtEditor;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblHead;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox tbSerial;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox cmbModel;
        private System.Windows.Forms.ComboBox cmbBucket;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox gbNozzles;
        private System.Windows.Forms.DataGridView dgvNozzles;
        private System.Windows.Forms.Label label5;
        private System.Data.DataSet dsSetUp;
        private System.Data.DataTable dtNozzles;
        private System.Data.DataColumn dcNozNum;
        private System.Data.DataColumn dcNozRate;
        private System.Data.DataColumn dcNozSer;
        private System.Windows.Forms.DataGridViewTextBoxColumn nozzleDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rateDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn serialDataGridViewTextBoxColumn;
        private System.Windows.Forms.Label lblNozIndicator;
        private System.Data.DataTable dtTests;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Windows.Forms.GroupBox gbTest;
        private System.Windows.Forms.DataGridView dgvTests;
        private System.Data.DataColumn dataColumn8;
        private System.Windows.Forms.Button btnTestUp;
        private System.Windows.Forms.Button btnTestRemove;
        private System.Windows.Forms.Button btnTestAdd;
        private System.Windows.Forms.Button btnTestDown;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Noz1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Noz2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Noz3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Noz4;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Noz5;
        private System.Windows.Forms.DataGridViewTextBoxColumn TotalRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn Iterations;
        private System.Windows.Forms.Button btnTestSave;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnTestLoad;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbAutoPDF;
        private System.Windows.Forms.CheckBox cbAutoPrint;
        private System.Windows.Forms.CheckBox cbBothSwitches;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbRunInCount;
        private System.Windows.Forms.CheckBox cbRunIn;
        private System.Windows.Forms.CheckBox cbWettingCycle;
        private System.Windows.Forms.SaveFileDialog dlgSaveTest;
        private System.Windows.Forms.OpenFileDialog dlgLoadTest;

        public StationData StationDetails
        {
            get 
            { 
                return _station; 
            }
        }

        /// <summary>
        /// Builds the controls, adds the five nozzle rows and loads the catalogue, but sets no
        /// station.
        /// </summary>
        public CalibSetUp()
        {
            InitializeComponent();
            InitNozzleTable();

            _models = FormMain.TbrgModels;
            lblHead.Text = "Set Up - No Station";
        }

        /// <summary>
        /// this() runs first, so the five nozzle rows already exist when InitNozzleData fills them
        /// by index. TotalRate is computed last, once both the nozzle and test rows are loaded.
        /// </summary>
        public CalibSetUp(StationData station)
            : this()
        {
            _station = station;
            lblHead.Text = "Set Up - " + _station.ToString();

            InitModelData(station.Model);
            InitOptions();
            InitNozzleData(station.Nozzles);
            InitTestData(station.Tests);
            CheckMissingNozzleRates();

            UpdateTestTable();
            return;
        }

        /// <summary>
        /// Each model appears as its name followed by its catch size in parentheses, and the
        /// station's model is selected by the same text. If nothing matches, SelectedIndex stays -1
        /// and the bucket list stays empty.
        /// </summary>
        private void InitModelData(SelectModel Model)
        {
            cmbModel.Items.Clear();
            cmbBucket.Items.Clear();
            int idx;

            foreach (Model mod in _models.Models)
            {
                cmbModel.Items.Add(mod.Name + " (" + 
                                   mod.CatchSize.ToString() + ")" );
            }
            cmbModel.SelectedItem = Model.Name + " (" + 
                                    Model.CatchSize.ToString() + ")";

            idx = cmbModel.SelectedIndex;
            if (idx >= 0) 
                foreach (BucketClass bucket in _models.Models[idx].Buckets)
                {
                    cmbBucket.Items.Add(bucket.ToString());
                }

            // The bucket is also matched by its text. A bucket missing from the list leaves
            // nothing selected.
            if( Model.Bucket != null )
                cmbBucket.SelectedItem = Model.Bucket.ToString();

            tbSerial.Text = Model.Serial;
        }
        /// <summary>
        /// The station's nozzles are indexed 1 to 5, while the table rows are 0 to 4. A null rate
        /// becomes DBNull so the Rate cell shows empty.
        /// </summary>
        private void InitNozzleData(StationData.NozzleSet Nozzles)
        {
            for (int i = 1; i <= 5; i++)
            {
                dtNozzles.Rows[i - 1]["Rate"] = Nozzles[i].Rate.HasValue ? (object)Nozzles[i].Rate.Value : DBNull.Value;
                dtNozzles.Rows[i - 1]["Serial"] = Nozzles[i].Serial;
            }
        }
        /// <summary>
        /// Nozzle is the table's primary key with a unique constraint, so this may run only once
        /// per table.
        /// </summary>
        private void InitNozzleTable()
        {
            DataRow row;

            for (int i = 1; i <=5; i ++)
            {
                row = dtNozzles.NewRow();
                row["Nozzle"] = i.ToString();
                dtNozzles.Rows.Add(row);
            }
        }
        /// <summary>
        /// Setting Checked or Text raises the same change handlers a user would, and they write the
        /// same values back to the station. The count text is set before cbRunIn, so the RunIn
        /// handler parses the loaded count and disables the other options when RunIn is true.
        /// </summary>
        private void InitOptions()
        {
            cbBothSwitches.Checked = _station.TestBothReedSwitches;
            cbAutoPDF.Checked = _station.AutoPDF;
            cbAutoPrint.Checked = _station.AutoPrint;
            tbRunInCount.Text = _station.RunInCount.ToString();
            cbWettingCycle.Checked = _station.WettingCycle;
            cbRunIn.Checked = _station.RunIn;
        }
        /// <summary>
        /// Table columns 1 to 5 are Noz1 to Noz5 because column 0 is Test, while test.Nozzles is
        /// 0-based. TotalRate stays empty until UpdateTestTable fills it.
        /// </summary>
        private void InitTestData(List<StationData.Test> Tests)
        {
            DataRow row;

            foreach (StationData.Test test in Tests)
            {
                row = dtTests.NewRow();
                for (int i = 1; i <= 5; i++)
                    row[i] = test.Nozzles[i - 1];
                row["Iterations"] = test.Iterations;
                dtTests.Rows.Add(row);
            }
        }

        /// <summary>
        /// Only records the result. Changes the option and model handlers already wrote into the
        /// station stay there.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }
        /// <summary>
        /// Nozzles are stored first. BuildTests recomputes the totals from the table's nozzle rates
        /// and drops every test whose total is not above zero.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Result = System.Windows.Forms.DialogResult.OK;
            BuildNozzles();
            _station.Tests = BuildTests();
            this.Close();
        }
        /// <summary>
        /// The new row gets Iterations 5 from the column default and empty nozzle flags, so its
        /// total becomes 0. The grid does not add rows itself, so the last grid row is the new one.
        /// </summary>
        private void btnTestAdd_Click(object sender, EventArgs e)
        {
            dtTests.Rows.Add(dtTests.NewRow());
            btnTestRemove.Enabled = true;
            dgvTests.CurrentCell = dgvTests.Rows[dgvTests.Rows.Count - 1].Cells[0];
            UpdateTestTable();
            CheckMissingNozzleRates();
        }
        /// <summary>
        /// None of the grid's columns is sortable, so a grid row index is also the table row index.
        /// </summary>
        private void btnTestRemove_Click(object sender, EventArgs e)
        {
            if (dgvTests.CurrentCell == null)
                return;
            dtTests.Rows.RemoveAt(dgvTests.CurrentCell.RowIndex);
            dtTests.AcceptChanges();
            if (dtTests.Rows.Count == 0)
                btnTestRemove.Enabled = false;
        }

        /// <summary>
        /// Field maps DBNull to null, so an empty Rate or Serial cell stores null in the station.
        /// </summary>
        private void BuildNozzles()
        {
            float? Rate;
            string Serial;

            for (int idx = 1; idx <= 5; idx++)
            {
                Rate = dtNozzles.Rows[idx - 1].Field<float?>("Rate");
                _station.Nozzles[idx].Rate = Rate;
                Serial = dtNozzles.Rows[idx - 1].Field<string>("Serial");
                _station.Nozzles[idx].Serial = Serial;
            }
        }
        /// <summary>
        /// UpdateTestTable runs first so every TotalRate reflects the current nozzle rates. Empty
        /// flags become false and empty Iterations becomes 0. Only tests with a total above zero
        /// are returned. For example, nozzles 1 and 2 at 10 and 25 give 35 and the test is kept,
        /// while a test whose only nozzle has no rate totals 0 and is dropped.
        /// </summary>
        private List<StationData.Test> BuildTests()
        {
            List<StationData.Test> listTests = new List<StationData.Test>();
            bool? sel = false;

            UpdateTestTable();

            foreach (DataRow row in dtTests.Rows)
            {
                StationData.Test test = new StationData.Test();
                for (int idx = 0; idx < 5; idx++)
                {
                    sel = row.Field<bool?>(idx + 1);
                    test.Nozzles[idx] = sel.HasValue ? sel.Value : false;
                }
                int? Iterations = row.Field<int?>("Iterations");
                test.Iterations = Iterations.HasValue ? Iterations.Value : 0;
                float? rate = row.Field<float?>("TotalRate");
                test.Rate = rate.HasValue ? rate.Value : float.NaN;
                if (rate.HasValue && rate.Value > 0.0F)
                    listTests.Add(test);
            }
            return listTests;
        }

        /// <summary>
        /// Subscribing here keeps selection changes raised while the form is built from reaching
        /// the handler, which reads CurrentCell. The check runs again because its coloring skips
        /// nozzle rows the grid does not hold yet.
        /// </summary>
        private void CalibSetUp_Load(object sender, EventArgs e)
        {
            dgvNozzles.SelectionChanged += dgvNozzles_SelectionChanged;
            CheckMissingNozzleRates();
        }


        private void cbBothSwitches_CheckedChanged(object sender, EventArgs e)
        {
            _station.TestBothReedSwitches = cbBothSwitches.Checked;
        }
        /// <summary>
        /// While RunIn is on, the count is stored only if the box text parses, and the four other
        /// options are disabled without changing their checked state or station values. Turning
        /// RunIn off enables them again.
        /// </summary>
        private void cbRunIn_CheckedChanged(object sender, EventArgs e)
        {
            if (cbRunIn.Checked == true)
            {
                tbRunInCount.Enabled = true;
                _station.RunIn = true;
                int count;
                if (int.TryParse(tbRunInCount.Text, out count))
                    _station.RunInCount = count;
                cbWettingCycle.Enabled = false;
                cbAutoPDF.Enabled = false;
                cbAutoPrint.Enabled = false;
                cbBothSwitches.Enabled = false;
            }
            else
            {
                tbRunInCount.Enabled = false;
                _station.RunIn = false;
                cbWettingCycle.Enabled = true;
                cbAutoPDF.Enabled = true;
                cbAutoPrint.Enabled = true;
                cbBothSwitches.Enabled = true;
            }
        }
        private void cbWettingCycle_CheckedChanged(object sender, EventArgs e)
        {
            _station.WettingCycle = cbWettingCycle.Checked;
        }
        /// <summary>
        /// Closing the list with nothing selected puts back the station's current bucket, matched
        /// by its text.
        /// </summary>
        private void cmbBucket_DropDownClosed(object sender, EventArgs e)
        {
            if (cmbBucket.SelectedIndex == -1 && _station.Model.Bucket != null)
            {
                cmbBucket.SelectedItem = _station.Model.Bucket.ToString();
            }
        }
        /// <summary>
        /// Needs a selected model, because both combo indexes are used directly as indexes into the
        /// catalogue and its Buckets list.
        /// </summary>
        private void cmbBucket_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int midx = cmbModel.SelectedIndex;
            Model mod = _models.Models[midx];
            int idx = cmbBucket.SelectedIndex;
            _station.Model.Bucket = mod.Buckets[idx];
        }
        /// <summary>
        /// Closing with nothing selected restores the station's model by its display text.
        /// </summary>
        private void cmbModel_DropDownClosed(object sender, EventArgs e)
        {
            if (cmbModel.SelectedIndex == -1)
            {
                cmbModel.SelectedItem = _station.Model.Name + " (" + _station.Model.CatchSize.ToString() + ")";
            }
        }
        /// <summary>
        /// The station model is replaced only when the name or the catch-size text differs.
        /// Re-picking the same entry therefore keeps the current bucket. A replacement takes the
        /// serial from the text box, refills the bucket list, and selects the new model's own
        /// bucket.
        /// </summary>
        private void cmbModel_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int midx = cmbModel.SelectedIndex;
            Model mod = _models.Models[midx];
            SelectModel selMod = mod.ToSelectModel();
            selMod.Serial = tbSerial.Text;

            if (selMod.Name != _station.Model.Name ||
                (selMod.Name == _station.Model.Name && 
                 selMod.CatchSize.ToString() != _station.Model.CatchSize.ToString() ))
            {
                _station.Model = selMod;
                cmbBucket.Items.Clear();
                foreach (BucketClass bucket in mod.Buckets)
                {
                    cmbBucket.Items.Add(bucket.ToString());
                }
                cmbBucket.SelectedItem = selMod.Bucket.ToString();
            }
        }

        /// <summary>
        /// The first pass ORs every test's flags to find which nozzles any test uses. The second
        /// treats a rate of zero or less as missing (NaN counts as present) and paints a used
        /// nozzle's Rate or Serial cell orange when it is missing. The third paints each selected
        /// nozzle cell orange when that nozzle lacks a rate or serial, and paints TotalRate orange
        /// if any of them did. For example, if a test uses nozzle 2 and its rate is 0, the nozzle 2
        /// Rate cell, that test's Noz2 cell and its TotalRate all turn orange.
        /// </summary>
        private void CheckMissingNozzleRates()
        {
            bool[] TestNozzle = new bool[5];
            float?[] NozzleRate = new float?[5];
            string[] NozzleSerial = new string[5];
            bool? sel = false;
            bool error = false;

            foreach (DataRow row in dtTests.Rows)
            {
                for (int i = 1; i <= 5; i++)
                {
                    sel = row.Field<bool?>(i);
                    if (sel.HasValue)
                        TestNozzle[i - 1] = TestNozzle[i - 1] || sel.Value;
                }
            }
            for (int i = 0; i < dtNozzles.Rows.Count; i++)
            {
                NozzleRate[i] = dtNozzles.Rows[i].Field<Nullable<float>>("Rate");
                NozzleSerial[i] = dtNozzles.Rows[i].Field<string>("Serial");
                if (NozzleRate[i].HasValue && !float.IsNaN(NozzleRate[i].Value) && (NozzleRate[i].GetValueOrDefault() <= 0))
                    NozzleRate[i] = null;
                // Column 0 of the nozzle grid is never restyled, so copying its color clears the
                // orange and lets the row or alternating-row color show again.
                if (dgvNozzles.Rows.Count > i)
                {
                    if (TestNozzle[i] && !NozzleRate[i].HasValue)
                        dgvNozzles.Rows[i].Cells[1].Style.BackColor = System.Drawing.Color.DarkOrange;
                    else if (dgvNozzles.Rows.Count > 1)
                        dgvNozzles.Rows[i].Cells[1].Style.BackColor = dgvNozzles.Rows[i].Cells[0].Style.BackColor;

                    if ((TestNozzle[i] && String.IsNullOrEmpty(NozzleSerial[i])))
                        dgvNozzles.Rows[i].Cells[2].Style.BackColor = System.Drawing.Color.DarkOrange;
                    else if (dgvNozzles.Rows.Count > 1)
                        dgvNozzles.Rows[i].Cells[2].Style.BackColor = dgvNozzles.Rows[i].Cells[0].Style.BackColor;

                }
            }
            // Grid rows and table rows line up because the grid is bound in table order and cannot
            // be sorted. The Iterations cell, which is never restyled, serves as the neutral
            // color.
            for (int row = 0; row < dgvTests.Rows.Count; row++)
            {
                error = false;
                for (int col = 1; col <= 5; col++)
                {
                    sel = dtTests.Rows[row].Field<bool?>(col);
                    if (sel.HasValue && sel.Value)
                    {
                        if (NozzleRate[col - 1].HasValue && !String.IsNullOrEmpty(NozzleSerial[col - 1]))
                            dgvTests.Rows[row].Cells["Noz" + col.ToString()].Style.BackColor =
                           dgvTests.Rows[row].Cells["Iterations"].Style.BackColor;
                        else
                        {
                            dgvTests.Rows[row].Cells["Noz" + col.ToString()].Style.BackColor = System.Drawing.Color.DarkOrange;
                            error = true;
                        }
                    }
                    else if (sel.HasValue && !sel.Value)
                    {
                        dgvTests.Rows[row].Cells["Noz" + col.ToString()].Style.BackColor =
                           dgvTests.Rows[row].Cells["Iterations"].Style.BackColor;
                    }
                    if (error)
                        dgvTests.Rows[row].Cells["TotalRate"].Style.BackColor = System.Drawing.Color.DarkOrange;
                    else
                        dgvTests.Rows[row].Cells["TotalRate"].Style.BackColor =
                            dgvTests.Rows[row].Cells["Iterations"].Style.BackColor;
                }
            }
        }
        /// <summary>
        /// Clearing the other grid's selection leaves only the focused grid highlighted.
        /// </summary>
        private void dgvNozzles_Enter(object sender, EventArgs e)
        {
            dgvTests.ClearSelection();
        }
        /// <summary>
        /// Delete or Backspace outside edit mode empties a Rate or Serial cell to DBNull. The
        /// read-only number column is skipped.
        /// </summary>
        private void dgvNozzles_KeyDown(object sender, KeyEventArgs e)
        {
            if (dgvNozzles.CurrentCell.ColumnIndex > 0)
                if (!dgvNozzles.IsCurrentCellInEditMode)
                    if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                    {
                        dgvNozzles.CurrentCell.Value = DBNull.Value;
                    }
        }
        /// <summary>
        /// The image name is "valve" followed by a 5-digit binary pattern with only this nozzle's
        /// bit set. For example, row index 2 is nozzle 3, and 1&lt;&lt;2 = 4 gives "100", padded to
        /// "00100".
        /// </summary>
        private void dgvNozzles_SelectionChanged(object sender, EventArgs e)
        {
            int Nozzle = dgvNozzles.CurrentCell.RowIndex + 1;
            lblNozIndicator.Text = Nozzle.ToString();
            string pat = (Convert.ToString(1 << (Nozzle - 1), 2)).PadLeft(5, '0');
            lblNozIndicator.Image = (Image)(Properties.Resources.ResourceManager.GetObject("valve" + pat));

            CheckMissingNozzleRates();

            UpdateTestTable();
        }
        /// <summary>
        /// A check box click is held as an uncommitted edit. Committing it pushes the value into
        /// the table now, so the total and colors update at once.
        /// </summary>
        private void dgvTests_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            dgvTests.CommitEdit(DataGridViewDataErrorContexts.Commit);
            UpdateTestTable();
            CheckMissingNozzleRates();
        }
        private void dgvTests_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex > 0)
            {
                UpdateTestTable();
                CheckMissingNozzleRates();
            }
        }
        private void dgvTests_Click(object sender, EventArgs e)
        {
            UpdateTestTable();
            CheckMissingNozzleRates();
        }
        private void dgvTests_Enter(object sender, EventArgs e)
        {
            dgvNozzles.ClearSelection();
        }
        /// <summary>
        /// Row headers are renumbered 1..n after every add or remove, so they follow moves and
        /// deletions.
        /// </summary>
        private void dgvTests_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            SetDgvTestsHeaderCell(sender, e);
        }
        private void dgvTests_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
            SetDgvTestsHeaderCell(sender, e);
        }

        /// <summary>
        /// Resets only the Rate column. Serial cells keep any orange.
        /// </summary>
        private void ResetNozzleErrors()
        {
            foreach (DataGridViewRow row in dgvNozzles.Rows)
            {
                row.Cells[1].Style.BackColor = row.Cells[0].Style.BackColor;
            }
        }
        private void SetDgvTestsHeaderCell(Object sender, EventArgs e)
        {
            foreach (DataGridViewRow row in dgvTests.Rows)
            {
                row.HeaderCell.Value = (row.Index + 1).ToString();
            }
        }

        /// <summary>
        /// Setting the text from InitOptions also runs this handler and stores the same count
        /// again.
        /// </summary>
        private void tbRunInCount_TextChanged(object sender, EventArgs e)
        {
            try
            {
                // Empty, non-numeric or too large text throws. The box turns gold and RunInCount
                // keeps its previous value.
                int val = Convert.ToInt32(tbRunInCount.Text);
                tbRunInCount.BackColor = SystemColors.Window;
                _station.RunInCount = val;
            }
            catch (FormatException) { tbRunInCount.BackColor = Color.Gold; }
            catch (OverflowException) { tbRunInCount.BackColor = Color.Gold; }
        }
        /// <summary>
        /// Writes into the current model object. A later model change copies this text into the new
        /// one.
        /// </summary>
        private void tbSerial_TextChanged(object sender, EventArgs e)
        {
            _station.Model.Serial = tbSerial.Text;
        }
        /// <summary>
        /// Equals(true) is false for both DBNull and false, so only a checked flag counts. A
        /// checked nozzle N adds 1&lt;&lt;(N-1) to the mask and its rate to the total. Returns true
        /// when that nozzle has no rate, which then adds 0.
        /// </summary>
        private bool UpdateNozzleSelection_Nozzle(int Row, int Nozzle, ref int NozzleSelect, ref float TotalRate)
        {
            bool undefinedRate = false;
            if (dtTests.Rows[Row]["Noz" + Nozzle.ToString()].Equals(true))
            {
                NozzleSelect += 1 << (Nozzle - 1);
                float? Rate = dtNozzles.Rows[Nozzle - 1].Field<float?>("Rate");
                if (Rate.HasValue)
                    TotalRate += Rate.Value;
                else
                    undefinedRate = true;
            }
            return undefinedRate;
        }
        /// <summary>
        /// Missing rates add nothing to TotalRate. For example, nozzles 1 and 3 at 12.5 and 20 give
        /// TotalRate 32.5 and mask 1+4=5, shown as "00101". The indicator shows that mask, with no
        /// number, only for the focused grid's current row.
        /// </summary>
        private void UpdateTestTable()
        {
            for (int row = 0; row < dtTests.Rows.Count; row++)
            {
                int col, bits = 0;
                float TotalRate = 0;
                DataRow dr = dtTests.Rows[row];
                for (col = 1; col <= 5; col++)
                {
                    UpdateNozzleSelection_Nozzle(row, col, ref bits, ref TotalRate);
                }
                dr["TotalRate"] = TotalRate;

                dgvTests.Refresh();
                if (dgvTests.Focused && 
                    dgvTests.CurrentCell != null && 
                    dgvTests.CurrentCell.RowIndex == row)
                {
                    string bitpat = Convert.ToString(bits, 2).PadLeft(5, '0');
                    lblNozIndicator.Text = string.Empty;
                    lblNozIndicator.Image = (Image)(Properties.Resources.ResourceManager.GetObject("valve" + bitpat));
                }
            }
        }

        private void cbAutoPrint_CheckedChanged(object sender, EventArgs e)
        {
            _station.AutoPrint = cbAutoPrint.Checked;
        }
        private void cbAutoPDF_CheckedChanged(object sender, EventArgs e)
        {
            _station.AutoPDF = cbAutoPDF.Checked;
        }

        /// <summary>
        /// A DataRow cannot be added to its table twice, so the values are copied into a new row
        /// through ItemArray before the original is removed. The copy is then inserted one place
        /// up, and the selection follows it. The top row is left alone.
        /// </summary>
        private void btnTestUp_Click(object sender, EventArgs e)
        {
            if (dgvTests.SelectedCells.Count > 0)
            {
                int Row = dgvTests.SelectedCells[0].RowIndex;
                int Col = dgvTests.SelectedCells[0].ColumnIndex;
                if (Row > 0)
                {
                    var row = dtTests.NewRow();
                    row.ItemArray = dtTests.Rows[Row].ItemArray;
                    dtTests.Rows.RemoveAt(Row);
                    dtTests.Rows.InsertAt(row, Row - 1);
                    UpdateTestTable();
                    CheckMissingNozzleRates();
                    dgvTests.SelectedCells[0].Selected = false;
                    dgvTests[Col, Row - 1].Selected = true;
                }
            }
        }
        /// <summary>
        /// Same move one place down. The last row is left alone.
        /// </summary>
        private void btnTestDown_Click(object sender, EventArgs e)
        {
            if (dgvTests.SelectedCells.Count > 0)
            {
                int Row = dgvTests.SelectedCells[0].RowIndex;
                int Col = dgvTests.SelectedCells[0].ColumnIndex;
                if (Row < dtTests.Rows.Count - 1)
                {
                    var row = dtTests.NewRow();
                    row.ItemArray = dtTests.Rows[Row].ItemArray;
                    dtTests.Rows.RemoveAt(Row);
                    dtTests.Rows.InsertAt(row, Row + 1);
                    UpdateTestTable();
                    CheckMissingNozzleRates();
                    dgvTests.SelectedCells[0].Selected = false;
                    dgvTests[Col, Row + 1].Selected = true;
                }
            }
        }

        /// <summary>
        /// Through BuildTests the saved list drops zero-total tests and carries the totals computed
        /// from the current nozzle rates.
        /// </summary>
        private void btnTestSave_Click(object sender, EventArgs e)
        {
            DialogResult status;
            List<StationData.Test> dataTests;

            status = dlgSaveTest.ShowDialog();
            if (status == System.Windows.Forms.DialogResult.OK)
            {
                dataTests = BuildTests();
                // OpenFile already created or truncated the file, so a failed write is logged and
                // the user is told.
                using (Stream stream = dlgSaveTest.OpenFile())
                {
                    var serializer = new DataContractSerializer(typeof(List<StationData.Test>));
                    try
                    {
                        serializer.WriteObject(stream, dataTests);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Failed to save test list file." + Environment.NewLine +
                                   ex.ToString());
                        MessageBox.Show("The test list could not be saved.", "Save Test List", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// A successful read replaces the whole list rather than appending to it. Loaded totals are
        /// recomputed from the current nozzle rates. If the read throws, the table is untouched and
        /// the failure is only logged.
        /// </summary>
        private void btnTestLoad_Click(object sender, EventArgs e)
        {
            DialogResult status;
            List<StationData.Test> tests = new List<StationData.Test>();

            status = dlgLoadTest.ShowDialog();
            if (status == System.Windows.Forms.DialogResult.OK)
            {
                using (Stream stream = dlgLoadTest.OpenFile())
                {
                    var serializer = new DataContractSerializer(typeof(List<StationData.Test>));
                    try
                    {
                        tests = (List<StationData.Test>)serializer.ReadObject(stream);
                        dtTests.Clear();
                        InitTestData(tests);
                        UpdateTestTable();
                        CheckMissingNozzleRates();
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("Failed to load test list file." + Environment.NewLine +
                                   ex.ToString());
                    }
                }
            }
        }

        private void dgvTests_EditingControlShowing(object sender,
            DataGridViewEditingControlShowingEventArgs e)
        {
            // Only text cells raise this event, since check box cells edit without an editing
            // control. That is why the cast holds for the TotalRate and Iterations columns.
            // The grid reuses its editing control, so the handlers are removed before they are
            // added again.
            txtEditor = (DataGridViewTextBoxEditingControl)dgvTests.EditingControl;
            txtEditor.KeyPress -= txtEditor_KeyPress;
            txtEditor.TextChanged -= txtEditor_TextChanged;
            txtEditor.KeyPress += txtEditor_KeyPress;
            txtEditor.TextChanged += txtEditor_TextChanged;
        }
        /// <summary>
        /// Blocks printable ASCII characters other than digits, including the decimal point. Space,
        /// control keys such as Backspace, and characters from 127 up pass through.
        /// </summary>
        private void txtEditor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (((e.KeyChar < '0') && (e.KeyChar > ' ')) ||
                ((e.KeyChar > '9') && (e.KeyChar < 127)))
                e.Handled = true;
        }
        /// <summary>
        /// In both the TotalRate and Iterations editors, an integer above 10 is replaced by "10"
        /// with the caret after it. For example, typing "12" yields "10".
        /// </summary>
        private void txtEditor_TextChanged(object sender, EventArgs e)
        {
            int val;
            if (int.TryParse(txtEditor.Text, out val))
                if (val > 10)
                {
                    txtEditor.Text = "10";
                    txtEditor.SelectionStart = 2;
                }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// dtTests column order is Test, Noz1 to Noz5, TotalRate, Iterations, and the index-based
        /// loops above rely on it. The tests grid has no Test column, so a grid column index is one
        /// less than the matching table column index.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle nozzlesAltRowStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle nozzlesHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle nozzlesRowStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle testsAltRowStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle testsHeaderStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.lblHead = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.tbSerial = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmbModel = new System.Windows.Forms.ComboBox();
            this.cmbBucket = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.gbNozzles = new System.Windows.Forms.GroupBox();
            this.dgvNozzles = new System.Windows.Forms.DataGridView();
            this.nozzleDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.serialDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dsSetUp = new System.Data.DataSet();
            this.dtNozzles = new System.Data.DataTable();
            this.dcNozNum = new System.Data.DataColumn();
            this.dcNozRate = new System.Data.DataColumn();
            this.dcNozSer = new System.Data.DataColumn();
            this.dtTests = new System.Data.DataTable();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.lblNozIndicator = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.gbTest = new System.Windows.Forms.GroupBox();
            this.btnTestLoad = new System.Windows.Forms.Button();
            this.btnTestSave = new System.Windows.Forms.Button();
            this.btnTestRemove = new System.Windows.Forms.Button();
            this.btnTestAdd = new System.Windows.Forms.Button();
            this.btnTestDown = new System.Windows.Forms.Button();
            this.btnTestUp = new System.Windows.Forms.Button();
            this.dgvTests = new System.Windows.Forms.DataGridView();
            this.Noz1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Noz2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Noz3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Noz4 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Noz5 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.TotalRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Iterations = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cbWettingCycle = new System.Windows.Forms.CheckBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbRunInCount = new System.Windows.Forms.TextBox();
            this.cbRunIn = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbAutoPDF = new System.Windows.Forms.CheckBox();
            this.cbAutoPrint = new System.Windows.Forms.CheckBox();
            this.cbBothSwitches = new System.Windows.Forms.CheckBox();
            this.dlgSaveTest = new System.Windows.Forms.SaveFileDialog();
            this.dlgLoadTest = new System.Windows.Forms.OpenFileDialog();
            this.groupBox1.SuspendLayout();
            this.gbNozzles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvNozzles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsSetUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtNozzles)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTests)).BeginInit();
            this.gbTest.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTests)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblHead
            // 
            this.lblHead.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblHead.Font = new System.Drawing.Font("Arial Black", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHead.Location = new System.Drawing.Point(142, 9);
            this.lblHead.Name = "lblHead";
            this.lblHead.Size = new System.Drawing.Size(200, 23);
            this.lblHead.TabIndex = 0;
            this.lblHead.Text = "Set Up - No Station";
            this.lblHead.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(267, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Serial #:";
            // 
            // tbSerial
            // 
            this.tbSerial.Location = new System.Drawing.Point(319, 53);
            this.tbSerial.Name = "tbSerial";
            this.tbSerial.Size = new System.Drawing.Size(100, 20);
            this.tbSerial.TabIndex = 2;
            this.tbSerial.TextChanged += new System.EventHandler(this.tbSerial_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(34, 29);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(39, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Model:";
            // 
            // cmbModel
            // 
            this.cmbModel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbModel.FormattingEnabled = true;
            this.cmbModel.Location = new System.Drawing.Point(79, 26);
            this.cmbModel.Name = "cmbModel";
            this.cmbModel.Size = new System.Drawing.Size(121, 21);
            this.cmbModel.TabIndex = 4;
            this.cmbModel.SelectionChangeCommitted += new System.EventHandler(this.cmbModel_SelectionChangeCommitted);
            this.cmbModel.DropDownClosed += new System.EventHandler(this.cmbModel_DropDownClosed);
            // 
            // cmbBucket
            // 
            this.cmbBucket.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBucket.FormattingEnabled = true;
            this.cmbBucket.Location = new System.Drawing.Point(79, 53);
            this.cmbBucket.Name = "cmbBucket";
            this.cmbBucket.Size = new System.Drawing.Size(121, 21);
            this.cmbBucket.TabIndex = 5;
            this.cmbBucket.SelectionChangeCommitted += new System.EventHandler(this.cmbBucket_SelectionChangeCommitted);
            this.cmbBucket.DropDownClosed += new System.EventHandler(this.cmbBucket_DropDownClosed);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(67, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Bucket Size:";
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.cmbModel);
            this.groupBox1.Controls.Add(this.tbSerial);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.cmbBucket);
            this.groupBox1.Location = new System.Drawing.Point(12, 45);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(461, 90);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Tipping Bucket Rain Gauge";
            // 
            // gbNozzles
            // 
            this.gbNozzles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbNozzles.Controls.Add(this.dgvNozzles);
            this.gbNozzles.Location = new System.Drawing.Point(12, 243);
            this.gbNozzles.Name = "gbNozzles";
            this.gbNozzles.Size = new System.Drawing.Size(257, 151);
            this.gbNozzles.TabIndex = 8;
            this.gbNozzles.TabStop = false;
            this.gbNozzles.Text = "Nozzles";
            // 
            // dgvNozzles
            // 
            this.dgvNozzles.AllowUserToAddRows = false;
            this.dgvNozzles.AllowUserToDeleteRows = false;
            this.dgvNozzles.AllowUserToResizeColumns = false;
            this.dgvNozzles.AllowUserToResizeRows = false;
            nozzlesAltRowStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.dgvNozzles.AlternatingRowsDefaultCellStyle = nozzlesAltRowStyle;
            this.dgvNozzles.AutoGenerateColumns = false;
            this.dgvNozzles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dgvNozzles.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            nozzlesHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            nozzlesHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            nozzlesHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            nozzlesHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            nozzlesHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            nozzlesHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            nozzlesHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvNozzles.ColumnHeadersDefaultCellStyle = nozzlesHeaderStyle;
            this.dgvNozzles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvNozzles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.nozzleDataGridViewTextBoxColumn,
            this.rateDataGridViewTextBoxColumn,
            this.serialDataGridViewTextBoxColumn});
            this.dgvNozzles.DataMember = "Nozzles";
            this.dgvNozzles.DataSource = this.dsSetUp;
            this.dgvNozzles.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvNozzles.Location = new System.Drawing.Point(3, 16);
            this.dgvNozzles.MultiSelect = false;
            this.dgvNozzles.Name = "dgvNozzles";
            this.dgvNozzles.RowHeadersVisible = false;
            nozzlesRowStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgvNozzles.RowsDefaultCellStyle = nozzlesRowStyle;
            this.dgvNozzles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dgvNozzles.Size = new System.Drawing.Size(251, 132);
            this.dgvNozzles.TabIndex = 0;
            this.dgvNozzles.Enter += new System.EventHandler(this.dgvNozzles_Enter);
            this.dgvNozzles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgvNozzles_KeyDown);
            // 
            // nozzleDataGridViewTextBoxColumn
            // 
            this.nozzleDataGridViewTextBoxColumn.DataPropertyName = "Nozzle";
            this.nozzleDataGridViewTextBoxColumn.HeaderText = "#";
            this.nozzleDataGridViewTextBoxColumn.Name = "nozzleDataGridViewTextBoxColumn";
            this.nozzleDataGridViewTextBoxColumn.ReadOnly = true;
            this.nozzleDataGridViewTextBoxColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.nozzleDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.nozzleDataGridViewTextBoxColumn.Width = 50;
            // 
            // rateDataGridViewTextBoxColumn
            // 
            this.rateDataGridViewTextBoxColumn.DataPropertyName = "Rate";
            this.rateDataGridViewTextBoxColumn.HeaderText = "Rate (mm/hr)";
            this.rateDataGridViewTextBoxColumn.Name = "rateDataGridViewTextBoxColumn";
            this.rateDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // serialDataGridViewTextBoxColumn
            // 
            this.serialDataGridViewTextBoxColumn.DataPropertyName = "Serial";
            this.serialDataGridViewTextBoxColumn.HeaderText = "Serial #";
            this.serialDataGridViewTextBoxColumn.Name = "serialDataGridViewTextBoxColumn";
            this.serialDataGridViewTextBoxColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dsSetUp
            // 
            this.dsSetUp.DataSetName = "SetUp";
            this.dsSetUp.Tables.AddRange(new System.Data.DataTable[] {
            this.dtNozzles,
            this.dtTests});
            // 
            // dtNozzles
            // 
            this.dtNozzles.Columns.AddRange(new System.Data.DataColumn[] {
            this.dcNozNum,
            this.dcNozRate,
            this.dcNozSer});
            this.dtNozzles.Constraints.AddRange(new System.Data.Constraint[] {
            new System.Data.UniqueConstraint("Constraint1", new string[] {
                        "Nozzle"}, true)});
            this.dtNozzles.MinimumCapacity = 5;
            this.dtNozzles.PrimaryKey = new System.Data.DataColumn[] {
        this.dcNozNum};
            this.dtNozzles.TableName = "Nozzles";
            // 
            // dcNozNum
            // 
            this.dcNozNum.AllowDBNull = false;
            this.dcNozNum.AutoIncrement = true;
            this.dcNozNum.AutoIncrementSeed = ((long)(1));
            this.dcNozNum.ColumnName = "Nozzle";
            this.dcNozNum.DataType = typeof(int);
            // 
            // dcNozRate
            // 
            this.dcNozRate.ColumnName = "Rate";
            this.dcNozRate.DataType = typeof(float);
            // 
            // dcNozSer
            // 
            this.dcNozSer.ColumnName = "Serial";
            // 
            // dtTests
            // 
            this.dtTests.Columns.AddRange(new System.Data.DataColumn[] {
            this.dataColumn1,
            this.dataColumn2,
            this.dataColumn3,
            this.dataColumn4,
            this.dataColumn5,
            this.dataColumn6,
            this.dataColumn7,
            this.dataColumn8});
            this.dtTests.TableName = "Tests";
            // 
            // dataColumn1
            // 
            this.dataColumn1.AutoIncrementSeed = ((long)(1));
            this.dataColumn1.ColumnName = "Test";
            this.dataColumn1.DataType = typeof(int);
            this.dataColumn1.ReadOnly = true;
            // 
            // dataColumn2
            // 
            this.dataColumn2.ColumnName = "Noz1";
            this.dataColumn2.DataType = typeof(bool);
            // 
            // dataColumn3
            // 
            this.dataColumn3.ColumnName = "Noz2";
            this.dataColumn3.DataType = typeof(bool);
            // 
            // dataColumn4
            // 
            this.dataColumn4.ColumnName = "Noz3";
            this.dataColumn4.DataType = typeof(bool);
            // 
            // dataColumn5
            // 
            this.dataColumn5.ColumnName = "Noz4";
            this.dataColumn5.DataType = typeof(bool);
            // 
            // dataColumn6
            // 
            this.dataColumn6.ColumnName = "Noz5";
            this.dataColumn6.DataType = typeof(bool);
            // 
            // dataColumn7
            // 
            this.dataColumn7.ColumnName = "TotalRate";
            this.dataColumn7.DataType = typeof(float);
            // 
            // dataColumn8
            // 
            this.dataColumn8.ColumnName = "Iterations";
            this.dataColumn8.DataType = typeof(int);
            this.dataColumn8.DefaultValue = 5;
            // 
            // lblNozIndicator
            // 
            this.lblNozIndicator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblNozIndicator.BackColor = System.Drawing.Color.Transparent;
            this.lblNozIndicator.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNozIndicator.Image = global::JaldaTix.Properties.Resources.valve00001;
            this.lblNozIndicator.Location = new System.Drawing.Point(325, 267);
            this.lblNozIndicator.Name = "lblNozIndicator";
            this.lblNozIndicator.Size = new System.Drawing.Size(100, 100);
            this.lblNozIndicator.TabIndex = 3;
            this.lblNozIndicator.Text = "1";
            this.lblNozIndicator.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label5
            // 
            this.label5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(330, 367);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(90, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Front - Top Down";
            // 
            // gbTest
            // 
            this.gbTest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbTest.Controls.Add(this.btnTestLoad);
            this.gbTest.Controls.Add(this.btnTestSave);
            this.gbTest.Controls.Add(this.btnTestRemove);
            this.gbTest.Controls.Add(this.btnTestAdd);
            this.gbTest.Controls.Add(this.btnTestDown);
            this.gbTest.Controls.Add(this.btnTestUp);
            this.gbTest.Controls.Add(this.dgvTests);
            this.gbTest.Location = new System.Drawing.Point(12, 406);
            this.gbTest.Name = "gbTest";
            this.gbTest.Size = new System.Drawing.Size(461, 195);
            this.gbTest.TabIndex = 9;
            this.gbTest.TabStop = false;
            this.gbTest.Text = "Tests";
            // 
            // btnTestLoad
            // 
            this.btnTestLoad.Image = global::JaldaTix.Properties.Resources.openHS;
            this.btnTestLoad.Location = new System.Drawing.Point(413, 102);
            this.btnTestLoad.Name = "btnTestLoad";
            this.btnTestLoad.Size = new System.Drawing.Size(36, 24);
            this.btnTestLoad.TabIndex = 18;
            this.btnTestLoad.UseVisualStyleBackColor = true;
            this.btnTestLoad.Click += new System.EventHandler(this.btnTestLoad_Click);
            // 
            // btnTestSave
            // 
            this.btnTestSave.Image = global::JaldaTix.Properties.Resources.saveHS;
            this.btnTestSave.Location = new System.Drawing.Point(374, 102);
            this.btnTestSave.Name = "btnTestSave";
            this.btnTestSave.Size = new System.Drawing.Size(36, 24);
            this.btnTestSave.TabIndex = 17;
            this.btnTestSave.UseVisualStyleBackColor = true;
            this.btnTestSave.Click += new System.EventHandler(this.btnTestSave_Click);
            // 
            // btnTestRemove
            // 
            this.btnTestRemove.Location = new System.Drawing.Point(374, 72);
            this.btnTestRemove.Name = "btnTestRemove";
            this.btnTestRemove.Size = new System.Drawing.Size(75, 24);
            this.btnTestRemove.TabIndex = 16;
            this.btnTestRemove.Text = "Remove";
            this.btnTestRemove.UseVisualStyleBackColor = true;
            this.btnTestRemove.Click += new System.EventHandler(this.btnTestRemove_Click);
            // 
            // btnTestAdd
            // 
            this.btnTestAdd.Location = new System.Drawing.Point(374, 42);
            this.btnTestAdd.Name = "btnTestAdd";
            this.btnTestAdd.Size = new System.Drawing.Size(75, 24);
            this.btnTestAdd.TabIndex = 15;
            this.btnTestAdd.Text = "Add";
            this.btnTestAdd.UseVisualStyleBackColor = true;
            this.btnTestAdd.Click += new System.EventHandler(this.btnTestAdd_Click);
            // 
            // btnTestDown
            // 
            this.btnTestDown.Image = global::JaldaTix.Properties.Resources._112_DownArrowShort_Blue_16x16_72;
            this.btnTestDown.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnTestDown.Location = new System.Drawing.Point(344, 92);
            this.btnTestDown.Name = "btnTestDown";
            this.btnTestDown.Size = new System.Drawing.Size(24, 24);
            this.btnTestDown.TabIndex = 14;
            this.btnTestDown.UseVisualStyleBackColor = true;
            this.btnTestDown.Click += new System.EventHandler(this.btnTestDown_Click);
            // 
            // btnTestUp
            // 
            this.btnTestUp.Image = global::JaldaTix.Properties.Resources._112_UpArrowShort_Blue_16x16_72;
            this.btnTestUp.Location = new System.Drawing.Point(344, 62);
            this.btnTestUp.Name = "btnTestUp";
            this.btnTestUp.Size = new System.Drawing.Size(24, 24);
            this.btnTestUp.TabIndex = 13;
            this.btnTestUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnTestUp.UseVisualStyleBackColor = true;
            this.btnTestUp.Click += new System.EventHandler(this.btnTestUp_Click);
            // 
            // dgvTests
            // 
            this.dgvTests.AllowUserToAddRows = false;
            testsAltRowStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.dgvTests.AlternatingRowsDefaultCellStyle = testsAltRowStyle;
            this.dgvTests.AutoGenerateColumns = false;
            this.dgvTests.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            testsHeaderStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            testsHeaderStyle.BackColor = System.Drawing.SystemColors.Control;
            testsHeaderStyle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            testsHeaderStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            testsHeaderStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            testsHeaderStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            testsHeaderStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.dgvTests.ColumnHeadersDefaultCellStyle = testsHeaderStyle;
            this.dgvTests.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTests.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Noz1,
            this.Noz2,
            this.Noz3,
            this.Noz4,
            this.Noz5,
            this.TotalRate,
            this.Iterations});
            this.dgvTests.DataMember = "Tests";
            this.dgvTests.DataSource = this.dsSetUp;
            this.dgvTests.Dock = System.Windows.Forms.DockStyle.Left;
            this.dgvTests.Location = new System.Drawing.Point(3, 16);
            this.dgvTests.MultiSelect = false;
            this.dgvTests.Name = "dgvTests";
            this.dgvTests.RowHeadersWidth = 50;
            this.dgvTests.RowTemplate.DefaultCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            this.dgvTests.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvTests.ShowEditingIcon = false;
            this.dgvTests.Size = new System.Drawing.Size(335, 176);
            this.dgvTests.TabIndex = 0;
            this.dgvTests.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTests_CellContentClick);
            this.dgvTests.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgvTests_CellValueChanged);
            this.dgvTests.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.dgvTests_EditingControlShowing);
            this.dgvTests.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dgvTests_RowsAdded);
            this.dgvTests.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.dgvTests_RowsRemoved);
            this.dgvTests.Click += new System.EventHandler(this.dgvTests_Click);
            this.dgvTests.Enter += new System.EventHandler(this.dgvTests_Enter);
            // 
            // Noz1
            // 
            this.Noz1.DataPropertyName = "Noz1";
            this.Noz1.HeaderText = "#1";
            this.Noz1.Name = "Noz1";
            this.Noz1.Width = 25;
            // 
            // Noz2
            // 
            this.Noz2.DataPropertyName = "Noz2";
            this.Noz2.HeaderText = "#2";
            this.Noz2.Name = "Noz2";
            this.Noz2.Width = 25;
            // 
            // Noz3
            // 
            this.Noz3.DataPropertyName = "Noz3";
            this.Noz3.HeaderText = "#3";
            this.Noz3.Name = "Noz3";
            this.Noz3.Width = 25;
            // 
            // Noz4
            // 
            this.Noz4.DataPropertyName = "Noz4";
            this.Noz4.HeaderText = "#4";
            this.Noz4.Name = "Noz4";
            this.Noz4.Width = 25;
            // 
            // Noz5
            // 
            this.Noz5.DataPropertyName = "Noz5";
            this.Noz5.HeaderText = "#5";
            this.Noz5.Name = "Noz5";
            this.Noz5.Width = 25;
            // 
            // TotalRate
            // 
            this.TotalRate.DataPropertyName = "TotalRate";
            this.TotalRate.HeaderText = "Rate";
            this.TotalRate.Name = "TotalRate";
            this.TotalRate.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.TotalRate.Width = 70;
            // 
            // Iterations
            // 
            this.Iterations.DataPropertyName = "Iterations";
            this.Iterations.HeaderText = "Iterations";
            this.Iterations.Name = "Iterations";
            this.Iterations.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Iterations.Width = 70;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(398, 615);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(317, 615);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 11;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.Controls.Add(this.cbWettingCycle);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.tbRunInCount);
            this.groupBox2.Controls.Add(this.cbRunIn);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.cbAutoPDF);
            this.groupBox2.Controls.Add(this.cbAutoPrint);
            this.groupBox2.Controls.Add(this.cbBothSwitches);
            this.groupBox2.Location = new System.Drawing.Point(12, 141);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(461, 89);
            this.groupBox2.TabIndex = 12;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Test Options";
            // 
            // cbWettingCycle
            // 
            this.cbWettingCycle.AutoSize = true;
            this.cbWettingCycle.Location = new System.Drawing.Point(221, 65);
            this.cbWettingCycle.Name = "cbWettingCycle";
            this.cbWettingCycle.Size = new System.Drawing.Size(92, 17);
            this.cbWettingCycle.TabIndex = 7;
            this.cbWettingCycle.Text = "Wetting Cycle";
            this.cbWettingCycle.UseVisualStyleBackColor = true;
            this.cbWettingCycle.CheckedChanged += new System.EventHandler(this.cbWettingCycle_CheckedChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(218, 42);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(30, 13);
            this.label6.TabIndex = 6;
            this.label6.Text = "Tips:";
            // 
            // tbRunInCount
            // 
            this.tbRunInCount.Enabled = false;
            this.tbRunInCount.Location = new System.Drawing.Point(254, 39);
            this.tbRunInCount.Name = "tbRunInCount";
            this.tbRunInCount.Size = new System.Drawing.Size(50, 20);
            this.tbRunInCount.TabIndex = 5;
            this.tbRunInCount.Text = "10000";
            this.tbRunInCount.TextChanged += new System.EventHandler(this.tbRunInCount_TextChanged);
            // 
            // cbRunIn
            // 
            this.cbRunIn.AutoSize = true;
            this.cbRunIn.Location = new System.Drawing.Point(221, 19);
            this.cbRunIn.Name = "cbRunIn";
            this.cbRunIn.Size = new System.Drawing.Size(58, 17);
            this.cbRunIn.TabIndex = 4;
            this.cbRunIn.Text = "Run In";
            this.cbRunIn.UseVisualStyleBackColor = true;
            this.cbRunIn.CheckedChanged += new System.EventHandler(this.cbRunIn_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(150, 39);
            this.label1.TabIndex = 3;
            this.label1.Text = "When selected, a test for reed\r\nswitch mismatch is performed\r\nat the end of the test.";
            // 
            // cbAutoPDF
            // 
            this.cbAutoPDF.AutoSize = true;
            this.cbAutoPDF.Location = new System.Drawing.Point(377, 42);
            this.cbAutoPDF.Name = "cbAutoPDF";
            this.cbAutoPDF.Size = new System.Drawing.Size(72, 17);
            this.cbAutoPDF.TabIndex = 2;
            this.cbAutoPDF.Text = "Auto-PDF";
            this.cbAutoPDF.UseVisualStyleBackColor = true;
            this.cbAutoPDF.CheckedChanged += new System.EventHandler(this.cbAutoPDF_CheckedChanged);
            // 
            // cbAutoPrint
            // 
            this.cbAutoPrint.AutoSize = true;
            this.cbAutoPrint.Location = new System.Drawing.Point(377, 19);
            this.cbAutoPrint.Name = "cbAutoPrint";
            this.cbAutoPrint.Size = new System.Drawing.Size(72, 17);
            this.cbAutoPrint.TabIndex = 1;
            this.cbAutoPrint.Text = "Auto-Print";
            this.cbAutoPrint.UseVisualStyleBackColor = true;
            this.cbAutoPrint.CheckedChanged += new System.EventHandler(this.cbAutoPrint_CheckedChanged);
            // 
            // cbBothSwitches
            // 
            this.cbBothSwitches.AutoSize = true;
            this.cbBothSwitches.Checked = true;
            this.cbBothSwitches.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbBothSwitches.Location = new System.Drawing.Point(6, 19);
            this.cbBothSwitches.Name = "cbBothSwitches";
            this.cbBothSwitches.Size = new System.Drawing.Size(139, 17);
            this.cbBothSwitches.TabIndex = 0;
            this.cbBothSwitches.Text = "Test both reed switches";
            this.cbBothSwitches.UseVisualStyleBackColor = true;
            this.cbBothSwitches.CheckedChanged += new System.EventHandler(this.cbBothSwitches_CheckedChanged);
            // 
            // dlgSaveTest
            // 
            this.dlgSaveTest.DefaultExt = "tst";
            this.dlgSaveTest.FileName = "SavedTest";
            this.dlgSaveTest.Filter = "Test files|*.tst|All files|*.*";
            this.dlgSaveTest.Title = "Save Test List";
            // 
            // dlgLoadTest
            // 
            this.dlgLoadTest.DefaultExt = "*.tst";
            this.dlgLoadTest.FileName = "SavedTest.tst";
            this.dlgLoadTest.Filter = "Test files|*.tst|All files|*.*";
            this.dlgLoadTest.Title = "Load Test List";
            // 
            // CalibSetUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(485, 650);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblNozIndicator);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.gbTest);
            this.Controls.Add(this.gbNozzles);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.lblHead);
            this.Name = "CalibSetUp";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Test Set Up";
            this.Load += new System.EventHandler(this.CalibSetUp_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.gbNozzles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvNozzles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsSetUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtNozzles)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtTests)).EndInit();
            this.gbTest.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTests)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
