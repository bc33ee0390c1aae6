/*
 * Implements a modal dialog that edits one tolerance point: a lower and an upper rainfall-rate
 * bound in mm/hr, and a tolerance entered as a percentage. The constructor that takes a point
 * fills the three text boxes through LoadPoint. A shared key filter and a Validated handler on
 * each box warn about bad entries with a balloon tip while the user types and leaves each box.
 * Save runs BuildPoint to parse all three boxes together. Only when BuildPoint returns no error
 * does Result receive the new point and the dialog close with OK; Cancel closes it with Result
 * still null.
 */
#nullable enable
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace JaldaTix
{
    /***********************************************************************
     * : class ToleranceEditor
     * : DESCRIPTION: The classs displays a dialog that allows the user to create/edit
     *              a tolerance point
     * : LANGUAGE: CSharp
     *
     * : REVISION
     * : 3.0.1   2021-09-14 First Version
     ***********************************************************************/

    public class ToleranceEditor : Form
    {
        #region Constructors

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::ToleranceEditor
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        public ToleranceEditor()
        {
            // Must run first, because it creates the text boxes and buttons that the rest of the
            // class reads and writes.
            InitializeComponent();
            // The balloon settings apply to every warning that ShowToolTip raises from any of the
            // three boxes.
            invalidInput.IsBalloon = true;
            invalidInput.ToolTipTitle = "Invalid Input";
            invalidInput.ToolTipIcon = ToolTipIcon.Warning;
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::ToleranceEditor
         * : DESCRIPTION: Create a instance of the tolerance editor dialog
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    TolerancePoint  pt  - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        public ToleranceEditor(TolerancePoint pt)
            : this()
        {
            // Relies on this() having already built the text boxes; the box defaults are
            // overwritten with the given point's values.
            LoadPoint(pt);
        }
        
        #endregion

        #region Public Members

        /// <summary>
        /// Null until Save succeeds, so a caller can read it after the dialog returns OK; it stays
        /// null after Cancel.
        /// </summary>
        public TolerancePoint? Result
        {
            get { return _result; }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Assigned only by BuildPoint on a fully valid parse, which is directly followed by
        /// closing the dialog.
        /// </summary>
        private TolerancePoint? _result = null;
        /// <summary>
        /// Kept outside the designer container, so Dispose releases it separately.
        /// </summary>
        private ToolTip invalidInput = new ToolTip();

        private IContainer? components = null;
        /// <summary>
        /// The null! placeholders are replaced by InitializeComponent, which the constructor calls
        /// before any other member uses them.
        /// </summary>
        private Button btnCancel = null!;
        private Label label4 = null!;
        private Label label3 = null!;
        private TextBox tbTolerance = null!;
        private Label label2 = null!;
        private TextBox tbUpper = null!;
        private Label label1 = null!;
        private TextBox tbLower = null!;
        private Button btnSave = null!;
        private HelpProvider helpProvider1 = null!;

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::BuildPoint
         * : DESCRIPTION: Builds the tolerance point from the input fields
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    (none)
         * : RETURN VALUE:
         * :    string - error message, empty if the point is valid
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private string BuildPoint()
        {
            // The point is filled step by step, and each later step is skipped once an error is
            // recorded, so only the first problem is reported.
            TolerancePoint point = new TolerancePoint();
            string error = string.Empty;

            // The key filter lets only '.' through as the decimal point, so the boxes are read and
            // filled in the invariant culture, whatever the user's culture.
            try
            {
                point.Lower = Convert.ToSingle(tbLower.Text, CultureInfo.InvariantCulture);
                // Negative values are turned into FormatException so that they share the "not a
                // valid number" message path.
                if (point.Lower < 0)
                {
                    throw new FormatException("Value cannot be negative");
                }
            }
            catch (FormatException fex)
            {
                error = "Lower limit rainfall rate - value does not appear to be a valid number.\n" + fex.Message;
            }
            catch (OverflowException oex)
            {
                error = "Lower limit rainfall rate - value is too big.\n" + oex.Message;
            }

            // Tolerance is parsed only if the lower limit was valid.
            if (string.IsNullOrEmpty(error))
            {
                try
                {
                    // The box holds a percentage, but the point stores a fraction: "5" becomes
                    // 0.05.
                    point.Tolerance = Convert.ToSingle(tbTolerance.Text, CultureInfo.InvariantCulture) / 100f;
                    if (point.Tolerance < 0)
                    {
                        throw new FormatException("Value cannot be negative");
                    }
                }
                catch (FormatException)
                {
                    error = "Tolerance - value does not appear to be a number.";
                }
                catch (OverflowException)
                {
                    error = "Tolerance - value is too big.";
                }
            }

            // Upper is parsed last, because its ordering check compares against the already parsed
            // point.Lower.
            if (string.IsNullOrEmpty(error))
            {
                try
                {
                    // The exact text "infinity" (the default, and what tbUpper_Validated writes
                    // into an empty box) means no upper bound and skips both range checks.
                    if (tbUpper.Text == "infinity")
                    {
                        point.Upper = float.PositiveInfinity;
                    }
                    else
                    {
                        point.Upper = Convert.ToSingle(tbUpper.Text, CultureInfo.InvariantCulture);
                        if (point.Upper < 0)
                        {
                            throw new FormatException("Value cannot be negative");
                        }
                        // Equal bounds are rejected as well: lower 10 with upper 10 or upper 5
                        // fails, while lower 10 with upper 10.5 passes.
                        if (point.Upper <= point.Lower)
                        {
                            throw new FormatException("Upper limit value must be greater than lower limit value.");
                        }
                    }
                }
                catch (FormatException fex)
                {
                    error = "Upper limit rainfall rate - value does not appear to be a valid number.\n" + fex.Message;
                }
                catch (OverflowException oex)
                {
                    error = "Upper limit rainfall rate - value is too big.\n" + oex.Message;
                }
            }

            // A failed build leaves _result untouched.
            if (string.IsNullOrWhiteSpace(error))
            {
                _result = point;
            }

            // An empty string means success; btnSave_Click uses it to choose between showing the
            // message and closing.
            return error;
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::LoadPoint
         * : DESCRIPTION: Fills the input fields from a tolerance point
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    TolerancePoint  pt  - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void LoadPoint(TolerancePoint pt)
        {
            tbLower.Text = pt.Lower.ToString(CultureInfo.InvariantCulture);
            // Reverses the division in BuildPoint, so a stored 0.05 is shown as roughly 5 in the
            // percentage box.
            tbTolerance.Text = (pt.Tolerance * 100f).ToString(CultureInfo.InvariantCulture);
            tbUpper.Text = pt.Upper.ToString(CultureInfo.InvariantCulture);
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::ShowToolTip
         * : DESCRIPTION: Shows a warning balloon below the given control
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    object  sender  - (Input)
         * :    string  msg     - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void ShowToolTip(object? sender, string msg)
        {
            // The sender is the text box that raised the key or Validated event; a sender that is
            // not a Control would throw here.
            Control control = (Control)sender!;
            // Shows the balloon only when no static tooltip text has been registered for the
            // control.
            if (string.IsNullOrEmpty(invalidInput.GetToolTip(control)))
            {
                // The offset places the balloon just below the box, 10 pixels in from its right
                // edge; the second call adds a 3000 ms timeout.
                invalidInput.Show(msg, control, control.Width - 10, control.Height);
                invalidInput.Show(msg, control, control.Width - 10, control.Height, 3000);
            }
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::tbLower_Validated
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void*  sender  - (Input)
         * :    EventArgs  e   - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void tbLower_Validated(object? sender, EventArgs e)
        {
            // An empty box is treated as zero and written back, so BuildPoint later sees "0"
            // rather than an empty string.
            if (string.IsNullOrWhiteSpace(tbLower.Text))
            {
                tbLower.Text = "0";
            }

            // These checks only warn; focus has already left the box, and the value is not stored
            // until Save.
            try
            {
                // Test Conversion
                float val = Convert.ToSingle(tbLower.Text, CultureInfo.InvariantCulture);
                if (val < 0)
                {
                    throw new FormatException("Value can't be negative.");
                }
            }
            catch (FormatException fex)
            {
                ShowToolTip(sender, fex.Message);
            }
            catch (OverflowException oex)
            {
                ShowToolTip(sender, oex.Message);
            }
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::tbNumeric_KeyPress
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void*  sender  - (Input)
         * :    KeyPressEventArgs  e   - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void tbNumeric_KeyPress(object? sender, KeyPressEventArgs e)
        {
            // Control characters below 32, such as backspace, characters from 127 up, and '.' all
            // pass unchanged. Of the other printable ASCII characters, only the digits 48 to 57
            // are allowed.
            if (e.KeyChar >= 32 && e.KeyChar < 127 && e.KeyChar != '.')
            {
                if ((e.KeyChar < 48) || (e.KeyChar > 57))
                {
                    // Marking the key handled keeps the character out of the box, for example '-'
                    // or ','.
                    e.Handled = true;
                    ShowToolTip(sender, "Please only use numbers or the decimal point.");
                }
            }
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::tbTolerance_Validated
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void*  sender  - (Input)
         * :    EventArgs  e   - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void tbTolerance_Validated(object? sender, EventArgs e)
        {
            // An empty tolerance becomes 0, meaning an exact match with no allowed deviation.
            if (string.IsNullOrWhiteSpace(tbTolerance.Text))
            {
                tbTolerance.Text = "0";
            }

            try
            {
                // Test Conversion
                float val = Convert.ToSingle(tbTolerance.Text, CultureInfo.InvariantCulture);
                if (val < 0)
                {
                    throw new FormatException("Value can't be negative.");
                }

            }
            catch (FormatException fex)
            {
                ShowToolTip(sender, fex.Message);
            }
            catch (OverflowException oex)
            {
                ShowToolTip(sender, oex.Message);
            }
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::tbUpper_Validated
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void*  sender  - (Input)
         * :    EventArgs  e   - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void tbUpper_Validated(object? sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(tbUpper.Text))
            {
                // An empty upper bound becomes the "infinity" keyword that BuildPoint treats as
                // unbounded.
                tbUpper.Text = "infinity";
            }

            try
            {
                // Test Conversion
                if (tbUpper.Text != "infinity")
                {
                    float val = Convert.ToSingle(tbUpper.Text, CultureInfo.InvariantCulture);
                    if (val < 0)
                    {
                        throw new FormatException("Value can't be negative.");
                    }
                }
            }
            catch (FormatException fex)
            {
                ShowToolTip(sender, fex.Message);
            }
            catch (OverflowException oex)
            {
                ShowToolTip(sender, oex.Message);
            }
        }

        /***********************************************************************
         * : FUNCTION: ToleranceEditor::btnSave_Click
         * : DESCRIPTION:
         * :
         * : LANGUAGE: CSharp
         *
         * : PARAMETERS:
         * :    void*  sender  - (Input)
         * :    EventArgs  e   - (Input)
         * : RETURN VALUE:
         * :    (none)
         * :
         * : REVISION
         * : 3.0.1   2021-09-14 First Version
         ***********************************************************************/
        private void btnSave_Click(object? sender, EventArgs e)
        {
            // All three boxes are parsed again here, whatever the Validated handlers reported
            // earlier.
            string error = BuildPoint();
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBox.Show(error, "Invalid Input", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Setting DialogResult before Close makes ShowDialog return OK to the caller.
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The tooltip is disposed only on an explicit dispose, not from the finalizer path,
            // like the container above.
            if (disposing)
            {
                invalidInput.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls. It wires every text box's KeyPress to the shared numeric
        /// filter and its Validated event to its own handler, and seeds the boxes with "0",
        /// "infinity" and "0". Save is made the AcceptButton, so Enter runs btnSave_Click.
        /// btnCancel is both the CancelButton and has DialogResult Cancel, so Esc or a click closes
        /// the dialog without calling BuildPoint.
        /// </summary>
        private void InitializeComponent()
        {
            btnCancel = new Button();
            label4 = new Label();
            label3 = new Label();
            tbTolerance = new TextBox();
            label2 = new Label();
            tbUpper = new TextBox();
            label1 = new Label();
            tbLower = new TextBox();
            btnSave = new Button();
            helpProvider1 = new HelpProvider();
            SuspendLayout();

            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(186, 93);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;

            label4.AutoSize = true;
            label4.Location = new Point(21, 40);
            label4.Name = "label4";
            label4.Size = new Size(116, 13);
            label4.TabIndex = 0;
            label4.Text = "Tolerance in range: +/-";
            label4.TextAlign = ContentAlignment.TopCenter;

            label3.AutoSize = true;
            label3.Location = new Point(180, 41);
            label3.Name = "label3";
            label3.Size = new Size(15, 13);
            label3.TabIndex = 0;
            label3.Text = "%";

            tbTolerance.Location = new Point(139, 38);
            tbTolerance.Name = "tbTolerance";
            tbTolerance.Size = new Size(40, 20);
            tbTolerance.TabIndex = 3;
            tbTolerance.Text = "0";
            tbTolerance.TextAlign = HorizontalAlignment.Right;
            tbTolerance.KeyPress += tbNumeric_KeyPress;
            tbTolerance.Validated += tbTolerance_Validated;

            label2.AutoSize = true;
            label2.Location = new Point(181, 15);
            label2.Name = "label2";
            label2.Size = new Size(37, 13);
            label2.TabIndex = 0;
            label2.Text = "mm/hr";

            tbUpper.Location = new Point(129, 12);
            tbUpper.Name = "tbUpper";
            tbUpper.Size = new Size(50, 20);
            tbUpper.TabIndex = 2;
            tbUpper.Text = "infinity";
            tbUpper.TextAlign = HorizontalAlignment.Right;
            tbUpper.KeyPress += tbNumeric_KeyPress;
            tbUpper.Validated += tbUpper_Validated;

            label1.AutoSize = true;
            label1.Location = new Point(65, 15);
            label1.Name = "label1";
            label1.Size = new Size(58, 13);
            label1.TabIndex = 0;
            label1.Text = "mm/hr    to";

            tbLower.Location = new Point(12, 12);
            tbLower.Name = "tbLower";
            tbLower.Size = new Size(50, 20);
            tbLower.TabIndex = 1;
            tbLower.Text = "0";
            tbLower.TextAlign = HorizontalAlignment.Right;
            tbLower.KeyPress += tbNumeric_KeyPress;
            tbLower.Validated += tbLower_Validated;

            btnSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnSave.Location = new Point(105, 93);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(75, 23);
            btnSave.TabIndex = 4;
            btnSave.Text = "Save";
            btnSave.UseVisualStyleBackColor = true;
            btnSave.Click += btnSave_Click;

            AcceptButton = btnSave;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(273, 128);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            Controls.Add(label4);
            Controls.Add(label3);
            Controls.Add(tbLower);
            Controls.Add(tbTolerance);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(tbUpper);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ToleranceEditor";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Tolerance";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
