/*
 * Runs a modal-style editor for a group of models loaded from an XML file, where each model has a
 * catch size, a list of buckets with one default, and a list of tolerance points. One ModelGroup
 * in _models holds all state. The selected indexes of lbModels and lbBuckets are used directly as
 * indexes into _models.Models and the selected model's Buckets. DrawModelList and DrawBucketList
 * rebuild those list boxes from _models, and DrawRightPanel fills the detail controls from the
 * current selection. Calculate_Values derives a bucket's theoretical capacity and tips per 653 mL
 * from the catch diameter and bucket size. Edits change the objects in memory, and only the Save
 * buttons write them back to the file.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace JaldaTix
{
    public class ManageProducts : Form
    {
        /// <summary>
        /// Built once from FormMain.AppDataLoc when the class is first used. The constructor seeds
        /// this file from the copy under .\Data if it is absent, and Load reads it.
        /// </summary>
        public static readonly string m_ModelInfoFile = FormMain.AppDataLoc + "\\ModelInfo.xml";
        public static readonly Object m_ModelInfoLock = new Object();
        private TextBox tbModelEdit;
        private BucketSizeEditor bseBucketEdit;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// InitializeComponent must run first, because the in-place editors are added as children
        /// of lbModels and lbBuckets, which it creates. The SuspendLayout and ResumeLayout pair
        /// holds back layout until all controls are configured.
        /// </summary>
        public ManageProducts()
        {
            SuspendLayout();
            InitializeComponent();

            //prepare for model editting
            tbModelEdit = new TextBox();
            tbModelEdit.Name = "tbModelEdit";
            tbModelEdit.Location = new Point(0, 0);
            tbModelEdit.Size = new Size(0, 0);
            tbModelEdit.Hide();
            lbModels.Controls.Add(tbModelEdit);
            tbModelEdit.Text = string.Empty;
            tbModelEdit.BackColor = Color.Beige;
            tbModelEdit.BorderStyle = BorderStyle.None;
            tbModelEdit.KeyPress += new KeyPressEventHandler(tbModelEdit_KeyPress);
            tbModelEdit.LostFocus += new System.EventHandler(tbModelEdit_LostFocus);

            //prepare for bucket editting
            bseBucketEdit = new BucketSizeEditor();
            bseBucketEdit.Name = "bseBucketEdit";
            bseBucketEdit.Location = new Point(0, 0);
            bseBucketEdit.Size = new Size(0, 0);
            bseBucketEdit.Hide();
            lbBuckets.Controls.Add(bseBucketEdit);
            bseBucketEdit.Text = string.Empty;
            bseBucketEdit.BackColor = Color.Beige;
            bseBucketEdit.BorderStyle = BorderStyle.None;
            bseBucketEdit.KeyPress += new KeyPressEventHandler(bseBucketEdit_KeyPress);
            bseBucketEdit.LostFocus += new System.EventHandler(bseBucketEdit_LostFocus);

            //prepare the tolerance table
            _tolerances.Columns.Add("rate");
            _tolerances.Columns.Add("tolerance");
            _tolerances.Columns.Add("tipRange");
            dgvTolerances.DataSource = _tolerances;
            dgvTolerances.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;
            dgvTolerances.RowTemplate.Height = 19;
            dgvTolerances.Columns["rate"].Width = 90;
            dgvTolerances.Columns["rate"].HeaderText = "Rate (mm/hr)";
            dgvTolerances.Columns["rate"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            dgvTolerances.Columns["tolerance"].Width = 100;
            dgvTolerances.Columns["tolerance"].HeaderText = "Tolerance +/- (%)";
            dgvTolerances.Columns["tolerance"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            dgvTolerances.Columns["tipRange"].Width = 106;
            dgvTolerances.Columns["tipRange"].HeaderText = "Tip Range";
            dgvTolerances.Columns["tipRange"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.TopCenter;

            // The copy uses a path relative to the working directory, not the executable.
            // Overwrite is passed as true, but the copy only runs when the target is missing.
            if (!System.IO.File.Exists(m_ModelInfoFile))
            {
                System.IO.File.Copy(".\\Data\\ModelInfo.xml", m_ModelInfoFile, true);
            }
            ResumeLayout();
        }

        /// <summary>
        /// These placeholder rows are shown when a list is empty. While one is shown, the list has
        /// one item at index 0 but the backing list is empty, which is why handlers check the
        /// backing Count as well as SelectedIndex.
        /// </summary>
        private string NoModelString = "No model available";
        private string NoBucketString = "No bucket available";

        /// <summary>
        /// The temporary rows are shown while XmlHandler.LoadFile reads the file. They are cleared
        /// before the real list is drawn.
        /// </summary>
        private void ManageProducts_Load(object sender, EventArgs e)
        {
            //display loading message and load the models
            lbModels.Items.Add("Loading file...");
            lbBuckets.Items.Add("No model selected...");
            _models = XmlHandler.LoadFile(m_ModelInfoFile);

            //redraw the model list
            lbModels.Items.Clear();
            // DrawModelList keeps the previous selection, which is -1 after the clear. Selecting
            // index 0 afterwards raises SelectedIndexChanged, and that fills the bucket list and
            // the detail panel for the first model, or for the placeholder row.
            DrawModelList(sender, e);

            //select the first model
            lbModels.SelectedIndex = 0;
        }

        //updates available models
        private void lbModels_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With three rows and index 2 selected, Up is enabled and Down is disabled. With one
            // row, including the placeholder row, both are disabled. The move handlers rely on
            // this, since they do not check the bounds themselves.
            if (lbModels.SelectedItem != null)
            {
                //set arrow visiblity
                if (lbModels.Items.Count > 1)
                {
                    if (lbModels.SelectedIndex == 0)
                    {
                        btnModelUp.Enabled = false;
                    }
                    else
                    {
                        btnModelUp.Enabled = true;
                    }

                    if (lbModels.SelectedIndex == lbModels.Items.Count - 1)
                    {
                        btnModelDown.Enabled = false;
                    }
                    else
                    {
                        btnModelDown.Enabled = true;
                    }
                }
                else
                {
                    btnModelUp.Enabled = false;
                    btnModelDown.Enabled = false;
                }

                //redraw the buckets
                DrawBucketList(sender, e);

                //update the details panel
                DrawRightPanel(sender, e);
            }
        }

        private void lbModels_KeyDown(object sender, KeyEventArgs e)
        {
            // SuppressKeyPress keeps Enter and F2 from also reaching the list box once the editor
            // has taken focus.
            if (e.KeyData == Keys.F2 || e.KeyData == Keys.Return)
            {
                tbModelEdit_Show(sender);
                e.SuppressKeyPress = true;
            }
        }

        private void lbModels_DoubleClick(object sender, EventArgs e)
        {
            tbModelEdit_Show(sender);
        }

        private void btnModelRename_Click(object sender, EventArgs e)
        {
            if (lbModels.SelectedItem != null)
            {
                tbModelEdit_Show(sender);
            }
        }

        private void btnModelAdd_Click(object sender, EventArgs e)
        {
            //check for empty model list
            if (lbModels.Items.Contains(NoModelString))
            {
                lbModels.Items.Clear();
            }

            //create new model and insert at end
            Model newModel = new Model();
            newModel.Name = "New Model";
            _models.Models.Add(newModel);

            //redraw and select the new item
            DrawModelList(sender, e);
            lbModels.SelectedIndex = lbModels.Items.Count - 1;
            // The new row is selected first, so the name editor opens over it and the user can
            // replace "New Model" straight away.
            tbModelEdit_Show(sender);
        }

        private void btnModelRemove_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            // This guard also covers the placeholder row, where SelectedIndex is 0 but there is no
            // model to remove. After removing the last of three models at index 2, DrawModelList
            // clamps the selection to index 1.
            if (_models.Models.Count > 0 && i >= 0)
            {
                _models.Models.RemoveAt(i);
            }
            //redraw the list
            DrawModelList(sender, e);
        }

        /// <summary>
        /// The model is swapped with the one above by removing it and inserting it one place
        /// earlier. SelectedIndex is decremented before the redraw so that DrawModelList keeps the
        /// moved model selected. For example, moving index 2 up puts it at index 1 and leaves index
        /// 1 selected.
        /// </summary>
        private void btnModelUp_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            Model model = _models.Models[i];
            _models.Models.RemoveAt(i);
            _models.Models.Insert(i - 1, model);
            lbModels.SelectedIndex--;

            //redraw the list
            DrawModelList(sender, e);
        }

        /// <summary>
        /// This mirrors btnModelUp_Click. The model is inserted one place later, and the selection
        /// follows it down.
        /// </summary>
        private void btnModelDown_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            Model model = _models.Models[i];
            _models.Models.RemoveAt(i);
            _models.Models.Insert(i + 1, model);
            lbModels.SelectedIndex++;

            //redraw the list
            DrawModelList(sender, e);
        }

        /// <summary>
        /// GetItemRectangle gives the selected row's bounds in lbModels client coordinates, which
        /// is the editor's parent, so the editor exactly covers the row text. The Count check stops
        /// the placeholder row from being edited.
        /// </summary>
        private void tbModelEdit_Show(Object sender)
        {
            int i = lbModels.SelectedIndex;
            if (_models.Models.Count > 0)
            {
                //determine size and placement for the textbox
                Rectangle rect = lbModels.GetItemRectangle(lbModels.SelectedIndex);
                tbModelEdit.Location = new Point(rect.X, rect.Y);
                tbModelEdit.Size = new Size(rect.Width, rect.Height);

                //display the text box for editting
                tbModelEdit.Show();
                tbModelEdit.Text = _models.Models[i].Name;
                tbModelEdit.Focus();
                tbModelEdit.SelectAll();
            }
        }

        private void tbModelEdit_LostFocus(object sender, EventArgs e)
        {
            lbModels_EditModel(sender, e);
        }

        private void tbModelEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter moves focus back to the list. The editor then loses focus, and
            // tbModelEdit_LostFocus commits the name.
            if (e.KeyChar == 13)
            {
                lbModels.Focus();
            }
        }

        /// <summary>
        /// This is the single commit path for a rename, reached through LostFocus. It stores the
        /// trimmed text on the model at the selected index and rebuilds the list, so the row shows
        /// the new name with its catch size.
        /// </summary>
        private void lbModels_EditModel(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            //save the changes in the list
            _models.Models[i].Name = tbModelEdit.Text.Trim();

            //hide the textbox
            tbModelEdit.Hide();

            //redraw the list
            DrawModelList(sender, e);
            lbModels.Focus();
        }

        /// <summary>
        /// Each row reads as the name followed by the catch diameter and its unit. A 200 mm catch
        /// shows "R1 (200 mm)", an inch catch shows a double quote instead of mm, and a model
        /// without a CatchSize shows "??? mm". The selection is read before Items.Clear, because
        /// clearing resets it.
        /// </summary>
        private void DrawModelList(Object sender, EventArgs e)
        {
            lbModels.SuspendLayout();
            int index = lbModels.SelectedIndex;
            lbModels.Items.Clear();

            foreach (Model model in _models.Models)
            {
                StringBuilder modelName = new StringBuilder();
                modelName.Append(model.Name);
                modelName.Append(" (");
                if (model.CatchSize != null)
                {
                    modelName.Append(model.CatchSize.Diameter);
                    modelName.Append(" ");
                    if (model.CatchSize.Units == UnitsType.millimeters)
                    {
                        modelName.Append("mm");
                    }
                    else
                    {
                        modelName.Append("\"");
                    }
                }
                else
                {
                    modelName.Append("??? mm");
                }
                modelName.Append(")");

                lbModels.Items.Add(modelName.ToString());
            }

            // An old index past the end is clamped to the last row. For example, index 4 in a list
            // that now has 3 rows selects index 2. Setting the index after the clear raises
            // SelectedIndexChanged, which redraws the buckets and the detail panel.
            if (lbModels.Items.Count > 0)
            {
                //attempt to maintain selection
                if (lbModels.Items.Count <= index)
                {
                    lbModels.SelectedIndex = lbModels.Items.Count - 1;
                }
                else
                {
                    lbModels.SelectedIndex = index;
                }

                //enable buttons
                btnModelRemove.Enabled = true;
            }
            else
            {
                //display that there are no models
                lbModels.Items.Add(NoModelString);
                lbModels.SelectedIndex = 0;

                //disable buttons
                btnModelRemove.Enabled = false;
            }
            lbModels.ResumeLayout();
        }

        /// <summary>
        /// This applies the same arrow rules as the model list. DrawRightPanel first shows the
        /// stored values, and then Calculate_Values recomputes them for the selected bucket and
        /// redraws the panel.
        /// </summary>
        private void lbBuckets_SelectedIndexChanged(object sender, EventArgs e)
        {
            //set arrow visiblity
            if (lbBuckets.Items.Count > 1)
            {
                if (lbBuckets.SelectedIndex == 0)
                {
                    btnBucketUp.Enabled = false;
                }
                else
                {
                    btnBucketUp.Enabled = true;
                }

                if (lbBuckets.SelectedIndex == lbBuckets.Items.Count - 1)
                {
                    btnBucketDown.Enabled = false;
                }
                else
                {
                    btnBucketDown.Enabled = true;
                }
            }
            else
            {
                btnBucketUp.Enabled = false;
                btnBucketDown.Enabled = false;
            }

            DrawRightPanel(sender, e);
            Calculate_Values(sender, e);
        }

        private void lbBuckets_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.F2 || e.KeyData == Keys.Return)
            {
                bseBucketEdit_Show(sender);
            }
        }

        private void lbBuckets_DoubleClick(object sender, EventArgs e)
        {
            if (lbBuckets.SelectedItem != null)
            {
                bseBucketEdit_Show(sender);
            }
        }

        private void btnBucketRename_Click(object sender, EventArgs e)
        {
            if (lbBuckets.SelectedItem != null)
            {
                bseBucketEdit_Show(sender);
            }
        }

        /// <summary>
        /// A new bucket starts in millimetres with its size left at the default. The first bucket
        /// added to a model becomes its default, so DrawBucketList tags it "&lt;Default&gt;".
        /// </summary>
        private void btnBucketAdd_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;

            //check for empty bucket list
            if (lbBuckets.Items.Contains(NoBucketString))
            {
                lbBuckets.Items.Clear();
            }

            //create new bucket and insert at end
            BucketClass newBucket = new BucketClass();
            newBucket.Units = UnitsType.millimeters;
            _models.Models[i].Buckets.Add(newBucket);
            if (_models.Models[i].Buckets.Count == 1)
            {
                _models.Models[i].DefaultBucket = _models.Models[i].Buckets[0];
            }

            //redraw and select the new item
            DrawBucketList(sender, e);
            lbBuckets.SelectedIndex = lbBuckets.Items.Count - 1;
            bseBucketEdit_Show(sender);
        }

        private void btnBucketRemove_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            // The guard also covers the placeholder row, which sits at index 0 with no bucket
            // behind it.
            if (_models.Models.Count > 0 && i >= 0 && _models.Models[i].Buckets.Count > 0 && j >= 0)
            {
                _models.Models[i].Buckets.RemoveAt(j);
                // A removed default hands over to the first bucket left, as the first bucket added
                // becomes the default.
                if (!_models.Models[i].Buckets.Contains(_models.Models[i].DefaultBucket))
                {
                    _models.Models[i].DefaultBucket = _models.Models[i].Buckets.FirstOrDefault();
                }
            }
            //redraw the list
            DrawBucketList(sender, e);
        }

        /// <summary>
        /// This works like the model move. The decremented index is set before the redraw so the
        /// selection stays on the moved bucket, and the arrow buttons keep j above 0.
        /// </summary>
        private void btnBucketUp_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            BucketClass bucket = _models.Models[i].Buckets[j];
            _models.Models[i].Buckets.RemoveAt(j);
            _models.Models[i].Buckets.Insert(j - 1, bucket);
            lbBuckets.SelectedIndex--;

            //redraw the list
            DrawBucketList(sender, e);
        }

        private void btnBucketDown_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            BucketClass bucket = _models.Models[i].Buckets[j];
            _models.Models[i].Buckets.RemoveAt(j);
            _models.Models[i].Buckets.Insert(j + 1, bucket);
            lbBuckets.SelectedIndex++;

            //redraw the list
            DrawBucketList(sender, e);
        }

        /// <summary>
        /// DrawBucketList moves the "&lt;Default&gt;" tag to the newly chosen row.
        /// </summary>
        private void btnBucketDefault_Click(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            if (_models.Models.Count > 0 && i >= 0 && _models.Models[i].Buckets.Count > 0 && j >= 0)
            {
                _models.Models[i].DefaultBucket = _models.Models[i].Buckets[j];
            }
            DrawBucketList(sender, e);
        }

        /// <summary>
        /// SelectedItem is compared as a string to skip the placeholder row. The editor is loaded
        /// with the bucket's current size and unit before it is shown over the row.
        /// </summary>
        private void bseBucketEdit_Show(Object sender)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            if ((string)lbBuckets.SelectedItem != NoBucketString)
            {
                //determine size and placement for the textbox
                Rectangle rect = lbBuckets.GetItemRectangle(lbBuckets.SelectedIndex);
                bseBucketEdit.Location = new Point(rect.X, rect.Y);
                bseBucketEdit.Size = new Size(rect.Width, rect.Height);

                bseBucketEdit.tbSizeValue.Text = _models.Models[i].Buckets[j].BucketSize.ToString();
                if (_models.Models[i].Buckets[j].Units == UnitsType.millimeters)
                {
                    bseBucketEdit.UnitsMM = true;
                }
                else
                {
                    bseBucketEdit.UnitsMM = false;
                }

                //display the text box for editting
                bseBucketEdit.Show();
                bseBucketEdit.tbSizeValue.Focus();
                bseBucketEdit.tbSizeValue.SelectAll();
            }
        }

        private void bseBucketEdit_LostFocus(object sender, EventArgs e)
        {
            lbBuckets_EditBucket(sender, e);
        }

        private void bseBucketEdit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                lbBuckets.Focus();
            }
        }

        /// <summary>
        /// The size is parsed with Convert.ToSingle, which follows the current culture. If the text
        /// is not a number, OK returns with the editor still open, and Cancel puts back the stored
        /// size and closes the editor without changing the bucket.
        /// </summary>
        private void lbBuckets_EditBucket(object sender, EventArgs e)
        {
            int modelIndex = lbModels.SelectedIndex;
            int bucketIndex = lbBuckets.SelectedIndex;

            try
            {
                // The units are only written after the number parses. A bad number therefore
                // leaves both size and units unchanged.
                float value = Convert.ToSingle(bseBucketEdit.tbSizeValue.Text);
                _models.Models[modelIndex].Buckets[bucketIndex].BucketSize = value;

                if (bseBucketEdit.UnitsMM)
                {
                    _models.Models[modelIndex].Buckets[bucketIndex].Units = UnitsType.millimeters;
                }
                else
                {
                    _models.Models[modelIndex].Buckets[bucketIndex].Units = UnitsType.inches;
                }
            }
            catch (FormatException)
            {
                DialogResult dlg = MessageBox.Show(
                "Please enter a valid number.",
                "Invalid Entry",
                MessageBoxButtons.OKCancel,
                MessageBoxIcon.Warning,
                MessageBoxDefaultButton.Button1);

                if (dlg == DialogResult.OK)
                {
                    // The editor stays open on the bad text for the user to correct.
                    bseBucketEdit.tbSizeValue.Focus();
                    bseBucketEdit.tbSizeValue.SelectAll();
                    return;
                }
                else
                {
                    bseBucketEdit.tbSizeValue.Text = _models.Models[modelIndex].Buckets[bucketIndex].BucketSize.ToString();
                }
            }

            //hide the textbox
            bseBucketEdit.Hide();

            //redraw the list
            DrawBucketList(sender, e);
            lbBuckets.Focus();
        }

        /// <summary>
        /// The bucket list is built from the selected model. When there is no model, an empty Model
        /// is used, so the loop adds no rows and the placeholder row appears.
        /// </summary>
        private void DrawBucketList(Object sender, EventArgs e)
        {
            lbBuckets.SuspendLayout();
            int modelIndex = lbModels.SelectedIndex;
            int bucketIndex = lbBuckets.SelectedIndex;
            // With no models the placeholder row is selected, and an empty model shows no buckets.
            Model model = _models.Models.Count > 0 && modelIndex >= 0 ? _models.Models[modelIndex] : new Model();
            lbBuckets.Items.Clear();

            foreach (BucketClass bucket in model.Buckets)
            {
                StringBuilder bucketName = new StringBuilder();
                // A row reads as the size, the unit, and the default tag, for example "0.2 mm
                // <Default>". An inch bucket shows a double quote in place of mm.
                bucketName.Append(bucket.BucketSize.ToString());
                bucketName.Append(" ");
                if (bucket.Units == UnitsType.millimeters)
                {
                    bucketName.Append("mm");
                }
                else
                {
                    bucketName.Append("\"");
                }
                if (bucket == model.DefaultBucket)
                {
                    bucketName.Append(" <Default>");
                }

                lbBuckets.Items.Add(bucketName.ToString());
            }

            if (lbBuckets.Items.Count > 0)
            {
                //attempt to maintain selection
                if (lbBuckets.Items.Count <= bucketIndex)
                {
                    lbBuckets.SelectedIndex = lbBuckets.Items.Count - 1;
                }
                else
                {
                    lbBuckets.SelectedIndex = bucketIndex;
                }

                // A previous index of -1, such as after switching models with nothing selected,
                // leaves no selection, so the first row is chosen instead.
                if (lbBuckets.SelectedItem == null)
                {
                    lbBuckets.SelectedIndex = 0;
                }

                //enable buttons
                btnBucketRemove.Enabled = true;
            }
            else
            {
                //display that there are no buckets
                lbBuckets.Items.Add(NoBucketString);
                lbBuckets.SelectedIndex = 0;

                //disable buttons
                btnBucketRemove.Enabled = false;
            }

            lbBuckets.ResumeLayout();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            //close the form
            this.Close();
        }

        /// <summary>
        /// The result is computed in millimetres and millilitres. For example, a 200 mm catch has a
        /// 100 mm radius, giving an area of π × 100² ≈ 31,416 mm². A 0.2 mm bucket then gives 6,283
        /// mm³, which is 6.28 mL, and 653 / 6.28 ≈ 103.9 tips. Inch values are multiplied by 25.4
        /// first, so a 0.01" bucket counts as 0.254 mm.
        /// </summary>
        private void Calculate_Values(Object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;
            Model model;
            BucketClass bucket;

            //take values from list
            if (_models.Models.Count > 0 && i >= 0 && _models.Models[i].Buckets.Count > 0 && j >= 0)
            {
                model = _models.Models[i];
                bucket = model.Buckets[j];
            }
            else
            {
                model = null;
                bucket = null;
            }

            //perform calculation
            if (model != null && bucket != null)
            {
                //convert all to mm for calculation
                float bucketSize = bucket.BucketSize;
                if (bucket.Units == UnitsType.inches)
                {
                    bucketSize *= 25.4f;
                }
                float catchRadius = model.CatchSize.Diameter / 2f;
                if (model.CatchSize.Units == UnitsType.inches)
                {
                    catchRadius *= 25.4f;
                }

                //calculate theoretical capacity
                double theoreticalCapacity = Math.PI * Math.Pow(catchRadius, 2.0);
                theoreticalCapacity *= bucketSize;
                theoreticalCapacity /= 1000.0; //convert to mL
                float theoreticalTips = (653f / (float)theoreticalCapacity);

                bucket.TheoreticalCapacity = (float)theoreticalCapacity;
                bucket.TheoreticalTips = theoreticalTips;

                //write the bucket into the lists
                if (model.DefaultBucket == model.Buckets[j])
                {
                    model.DefaultBucket = bucket;
                }
                model.Buckets.RemoveAt(j);
                model.Buckets.Insert(j, bucket);

                //write information to current values if it is edited
                if (_models.DefaultModel == _models.Models[i])
                {
                    _models.DefaultModel = model;
                }
                _models.Models.RemoveAt(i);
                _models.Models.Insert(i, model);

                // The panel is redrawn so the new capacity, tip count and tip ranges show at once.
                DrawRightPanel(sender, e);
            }
        }

        /// <summary>
        /// Both radio buttons sit in one group box, so checking inches unchecks mm and also raises
        /// this handler. That is why the else branch means inches. DrawRightPanel sets these
        /// buttons too, so showing a model whose unit differs also runs this handler.
        /// </summary>
        private void rbCatchSizeMM_CheckedChanged(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            if (_models.Models.Count > 0 && i >= 0)
            {
                Model model = _models.Models[i];
                if (rbCatchSizeMM.Checked)
                {
                    model.CatchSize.Units = UnitsType.millimeters;
                }
                else
                {
                    model.CatchSize.Units = UnitsType.inches;
                }

                //new code to keep eveything updated
                if (_models.DefaultModel == _models.Models[i])
                {
                    _models.DefaultModel = model;
                }
                _models.Models[i] = model;
            }
            Calculate_Values(sender, e);
            DrawModelList(sender, e);
        }

        /// <summary>
        /// Validating runs when focus leaves the box, or through ValidateChildren. Invalid text
        /// sets e.Cancel, which keeps focus in the box. Empty text is not an error: f stays 0, so
        /// clearing the box sets the diameter to 0.
        /// </summary>
        private void tbCatchSize_Validating(Object sender, CancelEventArgs e)
        {
            //take the PROPOSED value of the catch cup (could be anything!!!)
            float f = 0;
            int modelIndex = lbModels.SelectedIndex;
            bool editSuccess = true;

            //add these values to the current set and recalculate
            try
            {
                f = Convert.ToSingle(tbCatchSize.Text);
            }
            catch (FormatException)
            {
                if (tbCatchSize.Text != "" && tbCatchSize.Text != string.Empty)
                {
                    e.Cancel = true;
                    MessageBox.Show(
                        "The entered catch size was not a valid number.\nPlease enter a valid integer or decimal.",
                        "Invalid Value Entered",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);

                    editSuccess = false;
                    tbCatchSize.SelectAll();
                }
            }

            if (editSuccess && _models.Models.Count > 0 && modelIndex >= 0)
            {
                //new code to keep everything updated
                if (_models.DefaultModel == _models.Models[modelIndex])
                {
                    _models.DefaultModel.CatchSize.Diameter = f;
                }
                _models.Models[modelIndex].CatchSize.Diameter = f;

                Calculate_Values(sender, e);
            }

            DrawModelList(sender, e);
        }

        /// <summary>
        /// Enter moves focus to the mm radio button, which makes tbCatchSize_Validating run.
        /// </summary>
        private void tbCatchSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == 13)
            {
                rbCatchSizeMM.Focus();
            }
        }

        /// <summary>
        /// Unlike the catch size handler, this catches any exception from the parse. Empty text
        /// again stores 0. The value is the measured bucket capacity in mL, and Calculate_Values
        /// does not use it.
        /// </summary>
        private void tbPracBucketSize_Validating(object sender, CancelEventArgs e)
        {
            //get practical collection volume of bucket
            float f = 0;
            int modelIndex = lbModels.SelectedIndex;
            int bucketIndex = lbBuckets.SelectedIndex;
            bool editSuccess = true;

            //add these values to the current set and recalculate
            try
            {
                f = Convert.ToSingle(tbPracBucketSize.Text);
            }
            catch
            {
                if (tbPracBucketSize.Text != "" && tbPracBucketSize.Text != string.Empty)
                {
                    e.Cancel = true;
                    MessageBox.Show(
                        "The entered bucket size was not a valid number.\nPlease enter a valid integer or decimal.",
                        "Invalid Value Entered",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    editSuccess = false;
                    tbPracBucketSize.SelectAll();
                }
            }

            if (editSuccess && _models.Models.Count > 0 && modelIndex >= 0 && _models.Models[modelIndex].Buckets.Count > 0 && bucketIndex >= 0)
            {
                Model model = _models.Models[modelIndex];
                BucketClass bucket = model.Buckets[bucketIndex];
                bucket.PracticalCapacity = f;

                //write the bucket into the lists
                if (model.DefaultBucket == model.Buckets[bucketIndex])
                {
                    model.DefaultBucket = bucket;
                }
                model.Buckets[bucketIndex] = bucket;

                //write information to current values if it is edited
                if (_models.DefaultModel == _models.Models[modelIndex])
                {
                    _models.DefaultModel = model;
                }
                _models.Models[modelIndex] = model;

                Calculate_Values(sender, e);
            }
        }

        private void tbPracBucketSize_KeyPress(object sender, KeyPressEventArgs e)
        {
            // ValidateChildren runs the Validating handlers of the form's child controls, so Enter
            // commits the practical capacity without moving focus.
            if (e.KeyChar == 13)
            {
                this.ValidateChildren();
            }
        }

        /// <summary>
        /// The panel is filled from the selected model and bucket. With no model, the controls keep
        /// their previous contents. Capacity is shown to two decimals, as in "6.28 mL", and tips to
        /// one decimal, as in "103.9".
        /// </summary>
        private void DrawRightPanel(object sender, EventArgs e)
        {
            int i = lbModels.SelectedIndex;
            int j = lbBuckets.SelectedIndex;

            if (_models.Models.Count > 0 && i >= 0)
            {
                Model model = _models.Models[i];

                //update catch size
                tbCatchSize.Text = model.CatchSize.Diameter.ToString();

                //set catch size units
                if (model.CatchSize.Units == UnitsType.millimeters)
                {
                    rbCatchSizeMM.Checked = true;
                }
                else
                {
                    rbCatchSizeIN.Checked = true;
                }

                // update tolerance table
                BuildToleranceTable();

                if (model.Buckets.Count > 0 && j >= 0)
                {
                    BucketClass bucket = model.Buckets[j];

                    //update theoretical values
                    StringBuilder theoryBucketCap = new StringBuilder();
                    theoryBucketCap.AppendFormat("{0:F2}", bucket.TheoreticalCapacity);
                    theoryBucketCap.Append(" mL");
                    lblTheoryBucketCap.Text = theoryBucketCap.ToString();
                    lblTheoryTips.Text = String.Format("{0:F1}", bucket.TheoreticalTips);

                    //update practical values
                    tbPracBucketSize.Text = bucket.PracticalCapacity.ToString();
                }
                else
                {
                    lblTheoryBucketCap.Text = "??? mL";
                    lblTheoryTips.Text = "???";
                    tbPracBucketSize.Text = string.Empty;
                }
            }
        }

        /// <summary>
        /// The tolerance is only added if the dialog returns OK. The list is then sorted with
        /// TolerancePoint's default comparer, and BuildToleranceTable checks gaps and overlaps in
        /// that order.
        /// </summary>
        private void btnTolAdd_Click(object sender, EventArgs e)
        {
            ToleranceEditor dlg = new ToleranceEditor();
            dlg.ShowDialog();
            if (dlg.DialogResult == DialogResult.OK)
            {
                int modelIndex = lbModels.SelectedIndex;

                if (_models.Models.Count > 0 && modelIndex >= 0)
                {
                    Model model = _models.Models[modelIndex];

                    //add newly edited item to list
                    model.Tolerances.Add(dlg.Result);

                    //sort the list
                    model.Tolerances.Sort();

                    //push updated value up
                    if (_models.DefaultModel == _models.Models[modelIndex])
                    {
                        _models.DefaultModel = model;
                    }
                    _models.Models.RemoveAt(modelIndex);
                    _models.Models.Insert(modelIndex, model);
                }

                BuildToleranceTable();
            }
        }

        /// <summary>
        /// The table is rebuilt from scratch. Each row holds the rate range as "Lower  to Upper",
        /// the tolerance as a percentage (0.05 becomes 5), and a tip range of the theoretical tips
        /// ± tips × tolerance. With 100 tips and 0.05, the range is "95.0 - 105.0". When no bucket
        /// is selected, tips stays null and the tip range cell is left blank.
        /// </summary>
        private void BuildToleranceTable()
        {
            int bucketIndex = lbBuckets.SelectedIndex;
            bool warning = false;
            float highest = 0;
            float? tips = null;
            float lowest = float.MaxValue;

            float previous = 0;
            _tolerances.Clear();

            Model model;
            int modelIndex = lbModels.SelectedIndex;
            if (_models.Models.Count > 0 && modelIndex >= 0)
            {
                model = _models.Models[modelIndex];
                if (model.Buckets.Count > 0 && bucketIndex >= 0)
                {
                    tips = model.Buckets[bucketIndex].TheoreticalTips;
                }
            }
            else
            {
                model = null;
            }

            if (model != null)
            {
                foreach (TolerancePoint tol in model.Tolerances)
                {
                    DataRow row = _tolerances.NewRow();
                    StringBuilder rateBuilder = new StringBuilder();
                    rateBuilder.Append(tol.Lower);
                    rateBuilder.Append("  to ");
                    rateBuilder.Append(tol.Upper);
                    row["rate"] = rateBuilder.ToString();

                    row["tolerance"] = tol.Tolerance * 100;

                    if (tips != null)
                    {
                        float theoretical = (float)tips;
                        float[] tipRange = new float[2];
                        tipRange[0] = theoretical - (theoretical * tol.Tolerance);
                        tipRange[1] = theoretical + (theoretical * tol.Tolerance);
                        row["tipRange"] = String.Format("{0:F1} - {1:F1}", tipRange[0], tipRange[1]);
                    }

                    _tolerances.Rows.Add(row);

                    //done for validation purposes
                    if (tol.Lower < lowest)
                    {
                        lowest = tol.Lower;
                    }
                    if (tol.Upper > highest)
                    {
                        highest = tol.Upper;
                    }
                }
            }

            //data validation section
            if (model != null)
            {
                // Only the first problem found is shown. A missing zero start is checked before
                // the walk, and each break stops the walk once a warning has been set.
                if (model.Tolerances.Count > 0 && lowest > 0)
                {
                    lblWarningImg.Visible = true;
                    lblWarningTxt.Text = "Minimum rate in tolerance must be 0 mm/hr.";
                    lblWarningTxt.Visible = true;
                    warning = true;
                }

                // Each point's Lower bound is compared with the previous point's Upper bound,
                // starting from 0. For example, with 0–5, 5–10 and 12–20, the walk reports "Gap in
                // tolerance exists between 10 and 12 mm/hr.". If the third point were 8–20
                // instead, it would report an overlap between 8 and 10.
                foreach (TolerancePoint tol in model.Tolerances)
                {
                    if (warning) break;

                    if (tol.Lower > previous)
                    {
                        lblWarningImg.Visible = true;
                        lblWarningTxt.Text = String.Format("Gap in tolerance exists between {0} and {1} mm/hr.", previous, tol.Lower);
                        lblWarningTxt.Visible = true;
                        warning = true;
                    }
                    if (warning) break;

                    if (tol.Lower < previous)
                    {
                        lblWarningImg.Visible = true;
                        lblWarningTxt.Text = String.Format("Overlap in tolerance exists between {0} and {1} mm/hr.", tol.Lower, previous);
                        lblWarningTxt.Visible = true;
                        warning = true;
                    }

                    previous = tol.Upper;
                }

                // The warning labels are hidden only when a model is selected and no problem was
                // found. An empty tolerance list counts as no problem.
                if (!warning)
                {
                    lblWarningImg.Visible = false;
                    lblWarningTxt.Visible = false;
                }
            }
        }

        private void btnTolEdit_Click(object sender, EventArgs e)
        {
            int modelIndex = lbModels.SelectedIndex;

            // Table rows are built one per tolerance in list order, so the index of the current
            // row's table row is the index into Tolerances, however the grid is sorted.
            int editIndex = dgvTolerances.CurrentRow == null ? -1 : _tolerances.Rows.IndexOf(((DataRowView)dgvTolerances.CurrentRow.DataBoundItem).Row);

            if (_models.Models.Count > 0 && modelIndex >= 0 && editIndex >= 0)
            {
                Model model = _models.Models[modelIndex];

                ToleranceEditor dlg = new ToleranceEditor(model.Tolerances[editIndex]);
                dlg.ShowDialog();

                if (dlg.DialogResult == DialogResult.OK)
                {

                    // The edited point replaces the old one at the same index, and the list is
                    // sorted again in case its bounds moved it.
                    model.Tolerances.RemoveAt(editIndex);

                    //edit current value
                    model.Tolerances.Insert(editIndex, dlg.Result);

                    //sort the list
                    model.Tolerances.Sort();

                    if (_models.DefaultModel == _models.Models[modelIndex])
                    {
                        _models.DefaultModel = model;
                    }
                    _models.Models.RemoveAt(modelIndex);
                    _models.Models.Insert(modelIndex, model);

                    //update display
                    BuildToleranceTable();
                }
            }
        }

        private void btnTolDelete_Click(object sender, EventArgs e)
        {
            int modelIndex = lbModels.SelectedIndex;
            // The row is mapped back to its tolerance the same way as in btnTolEdit_Click.
            int toleranceIndex = dgvTolerances.CurrentRow == null ? -1 : _tolerances.Rows.IndexOf(((DataRowView)dgvTolerances.CurrentRow.DataBoundItem).Row);
            if (_models.Models.Count > 0 && modelIndex >= 0 && toleranceIndex >= 0)
            {
                _models.Models[modelIndex].Tolerances.RemoveAt(toleranceIndex);
                BuildToleranceTable();
            }
        }

        /// <summary>
        /// Holds the display rows that BuildToleranceTable rebuilds on every refresh, and that the
        /// edit and delete handlers map back to Tolerances by row position.
        /// </summary>
        private DataTable _tolerances = new DataTable();
        /// <summary>
        /// Holds the whole model group that every handler reads and edits. It starts empty and is
        /// replaced by the loaded group in ManageProducts_Load.
        /// </summary>
        private ModelGroup _models = new ModelGroup();

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The whole group is written to the file, and the form stays open for further edits.
            XmlHandler.SaveFile(_models, m_ModelInfoFile);
        }

        private void btnSaveClose_Click(object sender, EventArgs e)
        {
            XmlHandler.SaveFile(_models, m_ModelInfoFile);
            Close();
        }

        /// <summary>
        /// Releases the designer components container and then the base form's resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates, places and wires every control. rbCatchSizeMM is checked before its
        /// CheckedChanged handler is attached, so the handler does not run during setup. The
        /// tolerance grid is read-only with full-row selection, and users cannot add or delete rows
        /// in it, so tolerances change only through the Add, Edit and Delete buttons.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageProducts));
            this.lbModels = new System.Windows.Forms.ListBox();
            this.lbBuckets = new System.Windows.Forms.ListBox();
            this.btnModelAdd = new System.Windows.Forms.Button();
            this.btnModelRename = new System.Windows.Forms.Button();
            this.btnModelRemove = new System.Windows.Forms.Button();
            this.btnBucketAdd = new System.Windows.Forms.Button();
            this.btnBucketRename = new System.Windows.Forms.Button();
            this.btnBucketRemove = new System.Windows.Forms.Button();
            this.btnBucketDefault = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBucketDown = new System.Windows.Forms.Button();
            this.btnBucketUp = new System.Windows.Forms.Button();
            this.btnModelUp = new System.Windows.Forms.Button();
            this.btnModelDown = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbCatchSizeIN = new System.Windows.Forms.RadioButton();
            this.rbCatchSizeMM = new System.Windows.Forms.RadioButton();
            this.tbCatchSize = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblTheoryTips = new System.Windows.Forms.Label();
            this.lblTheoryBucketCap = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.tbPracBucketSize = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.btnTolAdd = new System.Windows.Forms.Button();
            this.btnTolEdit = new System.Windows.Forms.Button();
            this.btnTolDelete = new System.Windows.Forms.Button();
            this.dgvTolerances = new System.Windows.Forms.DataGridView();
            this.lblWarningTxt = new System.Windows.Forms.Label();
            this.lblWarningImg = new System.Windows.Forms.Label();
            this.btnSaveClose = new System.Windows.Forms.Button();
            this.btnSave = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvTolerances)).BeginInit();
            this.SuspendLayout();
            // 
            // lbModels
            // 
            this.lbModels.FormattingEnabled = true;
            this.lbModels.Location = new System.Drawing.Point(19, 45);
            this.lbModels.Name = "lbModels";
            this.lbModels.ScrollAlwaysVisible = true;
            this.lbModels.Size = new System.Drawing.Size(156, 277);
            this.lbModels.TabIndex = 0;
            this.lbModels.SelectedIndexChanged += new System.EventHandler(this.lbModels_SelectedIndexChanged);
            this.lbModels.DoubleClick += new System.EventHandler(this.lbModels_DoubleClick);
            this.lbModels.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbModels_KeyDown);
            // 
            // lbBuckets
            // 
            this.lbBuckets.FormattingEnabled = true;
            this.lbBuckets.Location = new System.Drawing.Point(235, 45);
            this.lbBuckets.Name = "lbBuckets";
            this.lbBuckets.ScrollAlwaysVisible = true;
            this.lbBuckets.Size = new System.Drawing.Size(156, 277);
            this.lbBuckets.TabIndex = 1;
            this.lbBuckets.SelectedIndexChanged += new System.EventHandler(this.lbBuckets_SelectedIndexChanged);
            this.lbBuckets.DoubleClick += new System.EventHandler(this.lbBuckets_DoubleClick);
            this.lbBuckets.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lbBuckets_KeyDown);
            // 
            // btnModelAdd
            // 
            this.btnModelAdd.Location = new System.Drawing.Point(19, 328);
            this.btnModelAdd.Name = "btnModelAdd";
            this.btnModelAdd.Size = new System.Drawing.Size(75, 23);
            this.btnModelAdd.TabIndex = 2;
            this.btnModelAdd.Text = "Add";
            this.btnModelAdd.UseVisualStyleBackColor = true;
            this.btnModelAdd.Click += new System.EventHandler(this.btnModelAdd_Click);
            // 
            // btnModelRename
            // 
            this.btnModelRename.Location = new System.Drawing.Point(100, 328);
            this.btnModelRename.Name = "btnModelRename";
            this.btnModelRename.Size = new System.Drawing.Size(75, 23);
            this.btnModelRename.TabIndex = 3;
            this.btnModelRename.Text = "Rename";
            this.btnModelRename.UseVisualStyleBackColor = true;
            this.btnModelRename.Click += new System.EventHandler(this.btnModelRename_Click);
            // 
            // btnModelRemove
            // 
            this.btnModelRemove.Location = new System.Drawing.Point(19, 354);
            this.btnModelRemove.Name = "btnModelRemove";
            this.btnModelRemove.Size = new System.Drawing.Size(75, 23);
            this.btnModelRemove.TabIndex = 4;
            this.btnModelRemove.Text = "Remove";
            this.btnModelRemove.UseVisualStyleBackColor = true;
            this.btnModelRemove.Click += new System.EventHandler(this.btnModelRemove_Click);
            // 
            // btnBucketAdd
            // 
            this.btnBucketAdd.Location = new System.Drawing.Point(235, 328);
            this.btnBucketAdd.Name = "btnBucketAdd";
            this.btnBucketAdd.Size = new System.Drawing.Size(75, 23);
            this.btnBucketAdd.TabIndex = 7;
            this.btnBucketAdd.Text = "Add";
            this.btnBucketAdd.UseVisualStyleBackColor = true;
            this.btnBucketAdd.Click += new System.EventHandler(this.btnBucketAdd_Click);
            // 
            // btnBucketRename
            // 
            this.btnBucketRename.Location = new System.Drawing.Point(316, 328);
            this.btnBucketRename.Name = "btnBucketRename";
            this.btnBucketRename.Size = new System.Drawing.Size(75, 23);
            this.btnBucketRename.TabIndex = 8;
            this.btnBucketRename.Text = "Rename";
            this.btnBucketRename.UseVisualStyleBackColor = true;
            this.btnBucketRename.Click += new System.EventHandler(this.btnBucketRename_Click);
            // 
            // btnBucketRemove
            // 
            this.btnBucketRemove.Location = new System.Drawing.Point(235, 357);
            this.btnBucketRemove.Name = "btnBucketRemove";
            this.btnBucketRemove.Size = new System.Drawing.Size(75, 23);
            this.btnBucketRemove.TabIndex = 9;
            this.btnBucketRemove.Text = "Remove";
            this.btnBucketRemove.UseVisualStyleBackColor = true;
            this.btnBucketRemove.Click += new System.EventHandler(this.btnBucketRemove_Click);
            // 
            // btnBucketDefault
            // 
            this.btnBucketDefault.Location = new System.Drawing.Point(316, 357);
            this.btnBucketDefault.Name = "btnBucketDefault";
            this.btnBucketDefault.Size = new System.Drawing.Size(75, 23);
            this.btnBucketDefault.TabIndex = 10;
            this.btnBucketDefault.Text = "Set Default";
            this.btnBucketDefault.UseVisualStyleBackColor = true;
            this.btnBucketDefault.Click += new System.EventHandler(this.btnBucketDefault_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(70, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 19);
            this.label1.TabIndex = 15;
            this.label1.Text = "Model";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(282, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 19);
            this.label2.TabIndex = 16;
            this.label2.Text = "Bucket";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(672, 396);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBucketDown
            // 
            this.btnBucketDown.Image = global::JaldaTix.Properties.Resources.DownArrow;
            this.btnBucketDown.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnBucketDown.Location = new System.Drawing.Point(397, 187);
            this.btnBucketDown.Name = "btnBucketDown";
            this.btnBucketDown.Size = new System.Drawing.Size(24, 24);
            this.btnBucketDown.TabIndex = 14;
            this.btnBucketDown.UseVisualStyleBackColor = true;
            this.btnBucketDown.Click += new System.EventHandler(this.btnBucketDown_Click);
            // 
            // btnBucketUp
            // 
            this.btnBucketUp.Image = global::JaldaTix.Properties.Resources.UpArrow;
            this.btnBucketUp.Location = new System.Drawing.Point(397, 157);
            this.btnBucketUp.Name = "btnBucketUp";
            this.btnBucketUp.Size = new System.Drawing.Size(24, 24);
            this.btnBucketUp.TabIndex = 13;
            this.btnBucketUp.UseVisualStyleBackColor = true;
            this.btnBucketUp.Click += new System.EventHandler(this.btnBucketUp_Click);
            // 
            // btnModelUp
            // 
            this.btnModelUp.Image = global::JaldaTix.Properties.Resources.UpArrow;
            this.btnModelUp.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.btnModelUp.Location = new System.Drawing.Point(181, 157);
            this.btnModelUp.Name = "btnModelUp";
            this.btnModelUp.Size = new System.Drawing.Size(24, 24);
            this.btnModelUp.TabIndex = 12;
            this.btnModelUp.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.btnModelUp.UseVisualStyleBackColor = true;
            this.btnModelUp.Click += new System.EventHandler(this.btnModelUp_Click);
            // 
            // btnModelDown
            // 
            this.btnModelDown.Image = global::JaldaTix.Properties.Resources.DownArrow;
            this.btnModelDown.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
            this.btnModelDown.Location = new System.Drawing.Point(181, 187);
            this.btnModelDown.Name = "btnModelDown";
            this.btnModelDown.Size = new System.Drawing.Size(24, 24);
            this.btnModelDown.TabIndex = 11;
            this.btnModelDown.UseVisualStyleBackColor = true;
            this.btnModelDown.Click += new System.EventHandler(this.btnModelDown_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbCatchSizeIN);
            this.groupBox1.Controls.Add(this.rbCatchSizeMM);
            this.groupBox1.Controls.Add(this.tbCatchSize);
            this.groupBox1.Location = new System.Drawing.Point(452, 45);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(302, 48);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Catch Size";
            // 
            // rbCatchSizeIN
            // 
            this.rbCatchSizeIN.AutoSize = true;
            this.rbCatchSizeIN.Location = new System.Drawing.Point(156, 20);
            this.rbCatchSizeIN.Name = "rbCatchSizeIN";
            this.rbCatchSizeIN.Size = new System.Drawing.Size(56, 17);
            this.rbCatchSizeIN.TabIndex = 2;
            this.rbCatchSizeIN.Text = "inches";
            this.rbCatchSizeIN.UseVisualStyleBackColor = true;
            // 
            // rbCatchSizeMM
            // 
            this.rbCatchSizeMM.AutoSize = true;
            this.rbCatchSizeMM.Checked = true;
            this.rbCatchSizeMM.Location = new System.Drawing.Point(109, 20);
            this.rbCatchSizeMM.Name = "rbCatchSizeMM";
            this.rbCatchSizeMM.Size = new System.Drawing.Size(41, 17);
            this.rbCatchSizeMM.TabIndex = 1;
            this.rbCatchSizeMM.TabStop = true;
            this.rbCatchSizeMM.Text = "mm";
            this.rbCatchSizeMM.UseVisualStyleBackColor = true;
            this.rbCatchSizeMM.CheckedChanged += new System.EventHandler(this.rbCatchSizeMM_CheckedChanged);
            // 
            // tbCatchSize
            // 
            this.tbCatchSize.Location = new System.Drawing.Point(40, 19);
            this.tbCatchSize.Name = "tbCatchSize";
            this.tbCatchSize.Size = new System.Drawing.Size(63, 20);
            this.tbCatchSize.TabIndex = 0;
            this.tbCatchSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbCatchSize_KeyPress);
            this.tbCatchSize.Validating += new System.ComponentModel.CancelEventHandler(this.tbCatchSize_Validating);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.lblTheoryTips);
            this.groupBox2.Controls.Add(this.lblTheoryBucketCap);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Location = new System.Drawing.Point(452, 99);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(301, 49);
            this.groupBox2.TabIndex = 19;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Theoretical Values";
            // 
            // lblTheoryTips
            // 
            this.lblTheoryTips.AutoSize = true;
            this.lblTheoryTips.Location = new System.Drawing.Point(139, 29);
            this.lblTheoryTips.Name = "lblTheoryTips";
            this.lblTheoryTips.Size = new System.Drawing.Size(25, 13);
            this.lblTheoryTips.TabIndex = 3;
            this.lblTheoryTips.Text = "???";
            // 
            // lblTheoryBucketCap
            // 
            this.lblTheoryBucketCap.AutoSize = true;
            this.lblTheoryBucketCap.Location = new System.Drawing.Point(139, 16);
            this.lblTheoryBucketCap.Name = "lblTheoryBucketCap";
            this.lblTheoryBucketCap.Size = new System.Drawing.Size(42, 13);
            this.lblTheoryBucketCap.TabIndex = 2;
            this.lblTheoryBucketCap.Text = "??? mL";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 29);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(127, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Tips per 653mL of Water:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(45, 16);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Bucket Capacity:";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.tbPracBucketSize);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Location = new System.Drawing.Point(452, 154);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(302, 47);
            this.groupBox3.TabIndex = 20;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Practical Value";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(200, 22);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(21, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "mL";
            // 
            // tbPracBucketSize
            // 
            this.tbPracBucketSize.Location = new System.Drawing.Point(100, 19);
            this.tbPracBucketSize.Name = "tbPracBucketSize";
            this.tbPracBucketSize.Size = new System.Drawing.Size(100, 20);
            this.tbPracBucketSize.TabIndex = 1;
            this.tbPracBucketSize.Validating += new System.ComponentModel.CancelEventHandler(this.tbPracBucketSize_Validating);
            this.tbPracBucketSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tbPracBucketSize_KeyPress);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 22);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Bucket Capacity:";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.btnTolAdd);
            this.groupBox4.Controls.Add(this.btnTolEdit);
            this.groupBox4.Controls.Add(this.btnTolDelete);
            this.groupBox4.Controls.Add(this.dgvTolerances);
            this.groupBox4.Location = new System.Drawing.Point(452, 207);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(302, 173);
            this.groupBox4.TabIndex = 21;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Tolerances";
            // 
            // btnTolAdd
            // 
            this.btnTolAdd.Location = new System.Drawing.Point(8, 144);
            this.btnTolAdd.Name = "btnTolAdd";
            this.btnTolAdd.Size = new System.Drawing.Size(75, 23);
            this.btnTolAdd.TabIndex = 3;
            this.btnTolAdd.Text = "Add";
            this.btnTolAdd.UseVisualStyleBackColor = true;
            this.btnTolAdd.Click += new System.EventHandler(this.btnTolAdd_Click);
            // 
            // btnTolEdit
            // 
            this.btnTolEdit.Location = new System.Drawing.Point(114, 144);
            this.btnTolEdit.Name = "btnTolEdit";
            this.btnTolEdit.Size = new System.Drawing.Size(75, 23);
            this.btnTolEdit.TabIndex = 2;
            this.btnTolEdit.Text = "Edit";
            this.btnTolEdit.UseVisualStyleBackColor = true;
            this.btnTolEdit.Click += new System.EventHandler(this.btnTolEdit_Click);
            // 
            // btnTolDelete
            // 
            this.btnTolDelete.Location = new System.Drawing.Point(219, 144);
            this.btnTolDelete.Name = "btnTolDelete";
            this.btnTolDelete.Size = new System.Drawing.Size(75, 23);
            this.btnTolDelete.TabIndex = 1;
            this.btnTolDelete.Text = "Delete";
            this.btnTolDelete.UseVisualStyleBackColor = true;
            this.btnTolDelete.Click += new System.EventHandler(this.btnTolDelete_Click);
            // 
            // dgvTolerances
            // 
            this.dgvTolerances.AllowUserToAddRows = false;
            this.dgvTolerances.AllowUserToDeleteRows = false;
            this.dgvTolerances.AllowUserToResizeColumns = false;
            this.dgvTolerances.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dgvTolerances.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.dgvTolerances.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvTolerances.Dock = System.Windows.Forms.DockStyle.Top;
            this.dgvTolerances.Location = new System.Drawing.Point(3, 16);
            this.dgvTolerances.MultiSelect = false;
            this.dgvTolerances.Name = "dgvTolerances";
            this.dgvTolerances.ReadOnly = true;
            this.dgvTolerances.RowHeadersVisible = false;
            this.dgvTolerances.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgvTolerances.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgvTolerances.Size = new System.Drawing.Size(296, 122);
            this.dgvTolerances.TabIndex = 0;
            // 
            // lblWarningTxt
            // 
            this.lblWarningTxt.AutoSize = true;
            this.lblWarningTxt.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblWarningTxt.Location = new System.Drawing.Point(135, 401);
            this.lblWarningTxt.Name = "lblWarningTxt";
            this.lblWarningTxt.Size = new System.Drawing.Size(154, 13);
            this.lblWarningTxt.TabIndex = 22;
            this.lblWarningTxt.Text = "Minimum rate must be 0 mm/hr.";
            this.lblWarningTxt.Visible = false;
            // 
            // lblWarningImg
            // 
            this.lblWarningImg.Image = global::JaldaTix.Properties.Resources.Warning;
            this.lblWarningImg.Location = new System.Drawing.Point(113, 396);
            this.lblWarningImg.Name = "lblWarningImg";
            this.lblWarningImg.Size = new System.Drawing.Size(23, 23);
            this.lblWarningImg.TabIndex = 23;
            this.lblWarningImg.Visible = false;
            // 
            // btnSaveClose
            // 
            this.btnSaveClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveClose.Location = new System.Drawing.Point(562, 396);
            this.btnSaveClose.Name = "btnSaveClose";
            this.btnSaveClose.Size = new System.Drawing.Size(84, 23);
            this.btnSaveClose.TabIndex = 24;
            this.btnSaveClose.Text = "Save && Close";
            this.btnSaveClose.UseVisualStyleBackColor = true;
            this.btnSaveClose.Click += new System.EventHandler(this.btnSaveClose_Click);
            // 
            // btnSave
            // 
            this.btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSave.Location = new System.Drawing.Point(461, 396);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(75, 23);
            this.btnSave.TabIndex = 25;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // ManageProducts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(765, 431);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnSaveClose);
            this.Controls.Add(this.lblWarningImg);
            this.Controls.Add(this.lblWarningTxt);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnBucketDown);
            this.Controls.Add(this.btnBucketUp);
            this.Controls.Add(this.btnModelUp);
            this.Controls.Add(this.btnModelDown);
            this.Controls.Add(this.btnBucketDefault);
            this.Controls.Add(this.btnBucketRemove);
            this.Controls.Add(this.btnBucketRename);
            this.Controls.Add(this.btnBucketAdd);
            this.Controls.Add(this.btnModelRemove);
            this.Controls.Add(this.btnModelRename);
            this.Controls.Add(this.btnModelAdd);
            this.Controls.Add(this.lbBuckets);
            this.Controls.Add(this.lbModels);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageProducts";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Manage Models and Buckets";
            this.Load += new System.EventHandler(this.ManageProducts_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvTolerances)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// These are the designer-created controls. The selected indexes of lbModels and lbBuckets
        /// are what every handler uses to index into _models.
        /// </summary>
        private ListBox lbModels;
        private ListBox lbBuckets;
        private Button btnModelAdd;
        private Button btnModelRename;
        private Button btnModelRemove;
        private Button btnBucketAdd;
        private Button btnBucketRename;
        private Button btnBucketRemove;
        private Button btnBucketDefault;
        private Button btnModelDown;
        private Button btnModelUp;
        private Button btnBucketUp;
        private Button btnBucketDown;
        private Label label1;
        private Label label2;
        private Button btnCancel;
        private GroupBox groupBox1;
        private RadioButton rbCatchSizeIN;
        private RadioButton rbCatchSizeMM;
        private TextBox tbCatchSize;
        private GroupBox groupBox2;
        private Label lblTheoryTips;
        private Label lblTheoryBucketCap;
        private Label label4;
        private Label label3;
        private GroupBox groupBox3;
        private Label label6;
        private TextBox tbPracBucketSize;
        private Label label5;
        private GroupBox groupBox4;
        /// <summary>
        /// Bound to _tolerances in the constructor. Its current row is mapped back to a DataRow to
        /// find which tolerance to edit or delete.
        /// </summary>
        private DataGridView dgvTolerances;
        private Button btnTolAdd;
        private Button btnTolEdit;
        private Button btnTolDelete;
        /// <summary>
        /// BuildToleranceTable shows these two labels together for the first tolerance problem
        /// found and hides them when none is found.
        /// </summary>
        private Label lblWarningTxt;
        private Label lblWarningImg;
        private Button btnSaveClose;
        private Button btnSave;
    }
}
