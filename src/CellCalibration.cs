/*
 * Runs a step-by-step wizard that checks or calibrates the load cell of one station. A main button
 * (btnMulti) and a second button (btnMultiAlt) drive it; at each step the current Click handler
 * removes itself and attaches the next one. btnMulti.Tag holds the mode: a non-negative value is
 * the index of the next calibration run and reaches 3 once all runs are saved, while -1 means
 * check-only test cycles. Station commands are Modbus coil and register writes queued on the
 * shared MODBUS instance, and the station's side selects which addresses they use. Worker threads
 * and a timer wait on station state, wake early when the station's progress event signals an
 * AutoResetEvent, and hand control back to the UI thread through BeginInvoke or Invoke.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Timers;

namespace JaldaTix
{
    public class CellCalibration : System.Windows.Forms.Form
    {
        /// <summary>
        /// Shared Modbus channel; every station command in this form is queued here through
        /// AddMessage, addressed by the station's UnitAddress.
        /// </summary>
        private static IMODBUS IComms = MODBUS.Instance;

        /// <summary>
        /// Polls station state during a cycle; CalibrationInProgress replaces this instance with a
        /// new 500 ms timer each time a cycle starts, because the stop path disposes the one in
        /// use.
        /// </summary>
        private System.Timers.Timer CalibrateUpdate_Timer = new System.Timers.Timer(500);

        /// <summary>
        /// Signalled by _stationData_TestProgressUpdated so the worker-thread wait loops wake as
        /// soon as station data changes instead of waiting out their full timeout; being
        /// auto-reset, each signal releases one wait.
        /// </summary>
        private AutoResetEvent _areWaiter = new AutoResetEvent(false);

        /// <summary>
        /// 1-based nozzle position chosen in ConfirmNozzleSelection; 0 until then.
        /// </summary>
        private int _nozzleUsed;
        /// <summary>
        /// Nozzle rate in mm/hr typed by the user, written to the station both when a cycle starts
        /// and with the final calibration.
        /// </summary>
        private float _nozzleRate;
        /// <summary>
        /// Weighed mass of each of the three calibration runs, indexed by btnMulti.Tag; -1 marks a
        /// run not yet recorded.
        /// </summary>
        private float[] _calRuns = new float[3] { -1, -1, -1 };
        /// <summary>
        /// Mean of the three runs, or the mass typed in on the manual-entry path; SendCalibration
        /// writes it and waits for the station to report it back.
        /// </summary>
        private float _calAverage;

        /// <summary>
        /// Live data of the station picked in StationSelectionCommon; null until a station is
        /// chosen.
        /// </summary>
        private StationData _stationData;
        /// <summary>
        /// Rack nodes whose child nodes are stations; each station node's Tag holds a StationCtrl.
        /// </summary>
        private TreeNodeCollection _treeNodes;

        /// <summary>
        /// Abort flag: set to 1 by Calibrate_Abort on the UI thread, reset to 0 when a cycle
        /// starts, and read by the timer callback to end the cycle early.
        /// </summary>
        private int _Abort;

        /// <summary>
        /// Nodes supplies the rack and station tree that the station list is built from.
        /// </summary>
        public CellCalibration(TreeNodeCollection Nodes)
            : base()
        {
            InitializeComponent();

            // Must follow InitializeComponent because it reads gbControl and tbInput to place the
            // radio buttons.
            InitNozzleSelection();

            _treeNodes = Nodes;
        }

        /// <summary>
        /// Raised by the station data whenever it updates; releases one waiter blocked on
        /// _areWaiter.
        /// </summary>
        void _stationData_TestProgressUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            _areWaiter.Set();
        }

        #region Select Nozzle
        /// <summary>
        /// Initialises the nozzle selection Radio buttons and attaches the event handlers.
        /// The buttons are hidden and the first one is checked to update the nozzle image.
        /// </summary>
        private void InitNozzleSelection()
        {
            // Create a nozzle selection radio button for each nozzle
            int y = tbInput.Location.Y;

            // Buttons are numbered 1 to 5 to match the names rbNozzle1 to rbNozzle5 that
            // FindControl looks up later.
            for (int loop = 1; loop <= 5; loop++)
            {
                RadioButton rb = new RadioButton();
                rb.Name = "rbNozzle" + loop;
                rb.Text = String.Format("Nozzle {0:D1}", loop);
                rb.Visible = false;
                rb.AutoSize = true;
                // The zero-based Tag doubles as the image index in ilNozzleSelect, which holds
                // five images at indexes 0 to 4.
                rb.Tag = loop - 1;

                // Spreads the five buttons across the group box using integer division: at the
                // designer width of 406, (396 × (loop − 1)) / 5 + 5 gives x = 5, 84, 163, 242 and
                // 321.
                int x = (((this.gbControl.Width - 10) * (loop - 1)) / 5) + 5;

                rb.Location = new System.Drawing.Point(x, y);
                rb.CheckedChanged += new EventHandler(NozzleSelect_CheckedChanged);
                this.gbControl.Controls.Add(rb);
                // Checking the first button runs NozzleSelect_CheckedChanged at once, so the image
                // starts at index 0; because all five sit in the same container, they act as one
                // exclusive group.
                if (loop == 1)
                {
                    rb.Checked = true;
                }
            }
        }

        /// <summary>
        /// Updates the Nozzle Select image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NozzleSelect_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            // CheckedChanged also fires on the button that is being cleared; only the newly
            // checked one sets the image.
            if (rb.Checked)
            {
                lblNozzleSelect.ImageIndex = (int)rb.Tag;
            }
        }

        private void SetupNozzleSelection()
        {
            // A Tag of 0 or more means calibration mode and -1 means check-only; StationSelection
            // or Calibrate_TestOnlyCycle sets it before this runs.
            if ((int)btnMulti.Tag >= 0)
            {
                tbInstructor.Text = "Please select which nozzle will be used for calibration." + Environment.NewLine +
                                        Environment.NewLine +
                                        "Press Next to confirm.";
            }
            else
            {
                tbInstructor.Text = "Please select which nozzle will be used for testing." + Environment.NewLine +
                                        Environment.NewLine +
                                        "Press Next to confirm.";
            }

            btnMulti.Text = "Next";

            tbInput.Visible = false;
            lblNozzleSelect.Visible = true;

            // The buttons live inside gbControl, so FindControl's recursive search is what locates
            // them.
            for (var loop = 1; loop <= 5; loop++)
            {
                Control c = FindControl("rbNozzle" + loop);
                if (c != null)
                {
                    c.Visible = true;
                    if (loop == 1)
                    {
                        c.Focus();
                    }
                }
            }

            // Callers have already detached their own handler from btnMulti, so this becomes its
            // only Click handler for this step.
            btnMulti.Click += new EventHandler(ConfirmNozzleSelection);
        }

        private void ConfirmNozzleSelection(object sender, EventArgs e)
        {
            for (int loop = 1; loop <= 5; loop++)
            {
                RadioButton rb = (RadioButton)FindControl("rbNozzle" + loop);

                if (rb != null)
                {
                    if (rb.Checked)
                    {
                        // Records the 1-based position of the checked button; if none is checked,
                        // _nozzleUsed keeps its previous value.
                        _nozzleUsed = loop;
                    }

                }
                rb.Visible = false;
            }

            lblNozzleUsed.Text = "Using Nozzle: " + _nozzleUsed;
            lblNozzleUsed.Visible = true;

            SetupNozzleRate();      // Setup next cal step
        }

        private void SetupNozzleRate()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Please enter the rate (mm/hr) of the nozzle to be installed in location ");
            sb.Append(_nozzleUsed).AppendLine(".");
            sb.AppendLine("Recommended: 100 mm/hr or 200 mm/hr.").AppendLine();
            sb.Append("Press Next to confirm.");

            tbInstructor.Text = sb.ToString();

            tbInput.Visible = true;
            tbInput.Focus();

            lblInputUnits.Text = "mm/hr";
            lblInputUnits.Visible = true;

            // Removing a newly built delegate works because delegates compare equal by target and
            // method, so this detaches the handler attached in SetupNozzleSelection.
            btnMulti.Click -= new EventHandler(ConfirmNozzleSelection);
            btnMulti.Click += new EventHandler(ConfirmNozzleRate);
        }

        private void ConfirmNozzleRate(object sender, EventArgs e)
        {
            float rate;

            // float.TryParse uses the current culture, so the decimal separator follows system
            // settings; any value it accepts, including zero or a negative number, is taken as the
            // rate.
            if (float.TryParse(tbInput.Text, out rate))
            {
                tbInput.BackColor = SystemColors.Window;
                _nozzleRate = rate;

                lblCalRate.Text = "Calibrating Rate: " + rate.ToString() + " mm/hr";
                lblCalRate.Visible = true;

                tbInput.Visible = false;
                lblInputUnits.Visible = false;

                CheckNozzleInstalled();
                return;
            }

            // On failure the handler stays attached, so pressing Next again retries with the
            // corrected text.
            StringBuilder sb = new StringBuilder().AppendLine("ERROR: Entered value contains invalid characters.");
            sb.Append("Please enter the rate (mm/hr) of the nozzle to be installed in location ");
            sb.Append(_nozzleUsed).AppendLine(".").AppendLine();
            sb.Append("Press Next to confirm.");
            tbInstructor.Text = sb.ToString();

            tbInput.BackColor = Color.Gold;
            tbInput.Focus();
            tbInput.SelectAll();
        }

        private void CheckNozzleInstalled()
        {
            StringBuilder sb = new StringBuilder().Append("Please ensure that a ").Append(_nozzleRate);
            sb.Append(" mm/hr nozzle is installed in location ").Append(_nozzleUsed).AppendLine(" as indicated above.");
            sb.AppendLine().Append("Press Next to confirm.");

            tbInstructor.Text = sb.ToString();

            // From here Next starts the vessel steps; Calibrate_PrepareVessel is also the target
            // of Re-run, Test and each saved run, so every cycle passes through it.
            btnMulti.Click -= new EventHandler(ConfirmNozzleRate);
            btnMulti.Click += new EventHandler(Calibrate_PrepareVessel);
        }
        #endregion

        private void Calibrate_PrepareVessel(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("TARE THE VESSEL MASS").AppendLine();
            sb.AppendLine("Place an empty vessel capable of holding 653 g of water on calibrated scales and tare the mass so the scales read 0 g.");

            // Resets the colours left by the gold warning of Calibrate_PlaceVessel or the red
            // abort or error display of Calibrate_WeighVessel.
            tbInstructor.BackColor = SystemColors.Window;
            tbInstructor.ForeColor = SystemColors.WindowText;
            tbInstructor.Text = sb.ToString();

            lblNozzleSelect.Visible = false;
            tbInput.Visible = false;
            lblInputUnits.Visible = false;

            btnMulti.Text = "Next";
            btnMulti.Visible = true;

            btnMulti.Click -= new EventHandler(Calibrate_PrepareVessel);
            btnMulti.Click += new EventHandler(Calibrate_PlaceVessel);

            // Re-run is hidden during the cycle and its handler removed; Calibrate_WeighVessel
            // attaches it again after each cycle.
            btnMultiAlt.Visible = false;
            btnMultiAlt.Click -= new EventHandler(Calibrate_PrepareVessel);
        }

        private void Calibrate_PlaceVessel(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("PLACE THE VESSEL ON THE RIG").AppendLine();
            sb.AppendLine("Place the vessel on the station to be calibrated.");
            sb.Append("WARNING! Place the vessel so that water will be collected by ALL nozzles.");

            tbInstructor.Text = sb.ToString();

            tbInstructor.BackColor = Color.Gold;

            // Removing Calibrate_StartCycle before adding it keeps a single subscription even if
            // it was already attached, so one click starts only one cycle.
            btnMulti.Click -= new EventHandler(Calibrate_PlaceVessel);
            btnMulti.Click -= new EventHandler(Calibrate_StartCycle);
            btnMulti.Click += new EventHandler(Calibrate_StartCycle);
        }

        private void Calibrate_TestOnlyCycle(object sender, EventArgs e)
        {
            Text = "Load Cell Check";
            lbCellCalibTitle.Text = "        Load Cell Check";

            StationSelectionCommon();

            // -1 selects check-only mode: masses are not stored or averaged, and
            // Calibrate_WeighVessel asks only for a visual check of the weight.
            btnMulti.Tag = -1;

            // SetupStationSelection attached StationSelection to btnMulti and this handler to
            // btnMultiAlt; both are detached so that only the nozzle steps respond.
            btnMulti.Click -= new EventHandler(StationSelection);

            btnMultiAlt.Visible = false;
            btnMultiAlt.Click -= new EventHandler(Calibrate_TestOnlyCycle);
            btnMultiAlt.Click -= new EventHandler(StationSelectionManual);

            SetupNozzleSelection();
        }

        private void Calibrate_StartCycle(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            if ((int)btnMulti.Tag >= 0)
            {
                sb.AppendLine("PERFORMING CALIBRATION CYCLE.").AppendLine();
                sb.AppendLine("Please wait while the station perfoms a calibration cycle...");
            }
            else
            {
                sb.AppendLine("PERFORMING TEST CYCLE.").AppendLine();
                sb.AppendLine("Please wait while the station perfoms a test cycle...");
            }

            tbInstructor.Text = sb.ToString();
            tbInstructor.BackColor = SystemColors.Window;

            // Hidden so a second cycle cannot be started; CalibrationInProgress shows it again as
            // Abort once the station has left idle.
            btnMulti.Visible = false;

            btnMulti.Click -= new EventHandler(Calibrate_StartCycle);

            // The cycle sequence sleeps and blocks on station state, so it runs on its own thread
            // to keep the form responsive.
            Thread t = new Thread(new ThreadStart(Calibrate_RunCycle));
            t.Start();
        }

        /// <summary>
        /// Worker-thread sequence: ends any running cycle, queues the calibration-mode coil, the
        /// nozzle and rate registers and the start coil, waits for the station to leave idle, then
        /// hands back to the UI thread.
        /// </summary>
        private void Calibrate_RunCycle()
        {
            Thread.Sleep(2000); //wait while in idle state
            if (_stationData.CycleState != StationData.CycleStates.idle)
            {
                // Force the current station's cycle to end.
                ModbusMessage EStp = new ModbusMessage();

                EStp.UnitAddress = _stationData.Address;
                EStp.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;

                // Both sides of a station share one UnitAddress and differ only in addresses:
                // coils here are 20 apart (3 and 23) and registers 40 apart (8 and 48, 18 and 58).
                if (_stationData.Side == StationSide.Left)
                {
                    EStp.StartMemory = 3;
                }
                else
                {
                    EStp.StartMemory = 23;
                }

                EStp.Data = new object[] { true };

                IComms.AddMessage(EStp);

                //wait for current cycle to complete before beging calibration
                while (_stationData.CycleState != StationData.CycleStates.idle && (_stationData.CycleState != StationData.CycleStates.unknown))
                {
                    // Each pass waits up to 1 s or until the station data changes; the loop also
                    // treats unknown as finished.
                    _areWaiter.WaitOne(1000);
                }
            }

            ModbusMessage LoadCellCal = new ModbusMessage();

            LoadCellCal.UnitAddress = _stationData.Address;
            LoadCellCal.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;

            if (_stationData.Side == StationSide.Left)
            {
                LoadCellCal.StartMemory = 7;
            }
            else
            {
                LoadCellCal.StartMemory = 27;
            }

            LoadCellCal.Data = new object[] { true };

            IComms.AddMessage(LoadCellCal);

            // Set the nozzle selector
            int nozzleReg = 1 << (_nozzleUsed - 1);

            // The nozzle selector is a single set bit, 1 << (nozzle − 1): nozzle 1 gives 1, nozzle
            // 3 gives 4 and nozzle 5 gives 16, and it is written as a float value such as 4.0.
            ModbusMessage NozzleRate = new ModbusMessage();

            NozzleRate.UnitAddress = _stationData.Address;
            NozzleRate.MessageType = ModbusMessage.MessageTypes.WriteMultipleRegister;

            if (_stationData.Side == StationSide.Left)
            {
                NozzleRate.StartMemory = 08;
            }
            else
            {
                NozzleRate.StartMemory = 48;
            }

            // Each entry is the 4-byte BitConverter form of a float in the machine's byte order,
            // with the selector first and the rate second.
            NozzleRate.Data = new object[2];
            NozzleRate.Data[0] = BitConverter.GetBytes(Convert.ToSingle(nozzleReg));    // Nozzle select        (float = 2 regs)
            NozzleRate.Data[1] = BitConverter.GetBytes(_nozzleRate);                    // Calibration rate     (float = 2 regs)

            IComms.AddMessage(NozzleRate);

            // Queued last, after calibration mode, nozzle selector and rate, so the start command
            // follows the settings in the queue.
            ModbusMessage EnableCal = new ModbusMessage();

            EnableCal.UnitAddress = _stationData.Address;
            EnableCal.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;

            if (_stationData.Side == StationSide.Left)
            {
                EnableCal.StartMemory = 1;
            }
            else
            {
                EnableCal.StartMemory = 21;
            }

            EnableCal.Data = new object[] { true };

            IComms.AddMessage(EnableCal);

            // Polls every 100 ms, or on each data update, until the station reports any state
            // other than idle, unknown included.
            while (_stationData.CycleState == StationData.CycleStates.idle)
            {
                _areWaiter.WaitOne(100);
            }

            // BeginInvoke moves on to the UI thread without blocking this worker, which ends here.
            this.BeginInvoke(new CalibrationInProgress_Delegate(CalibrationInProgress));
        }

        private delegate void CalibrationInProgress_Delegate();

        private void CalibrationInProgress()
        {
            btnMulti.Text = "Abort";
            btnMulti.Visible = true;
            btnMulti.Click += new EventHandler(Calibrate_Abort);

            // Cleared before the timer starts so an abort from an earlier cycle does not end this
            // one at its first tick.
            _Abort = 0;

            // A new timer each cycle, because the stop branch of the Elapsed handler disposes the
            // previous one; with no SynchronizingObject set, its Elapsed event runs on a
            // thread-pool thread.
            CalibrateUpdate_Timer = new System.Timers.Timer(500);
            CalibrateUpdate_Timer.Elapsed += new ElapsedEventHandler(CalibrateUpdate_Timer_Elapsed);
            CalibrateUpdate_Timer.Start();
        }

        /// <summary>
        /// Every 500 ms, writes the cycle status into tbInstructor through tbInstructor_SetText.
        /// Once the station is back to idle or Abort was pressed, it stops the timer, sends the
        /// end-cycle coil if aborted, and passes control to Calibrate_WeighVessel.
        /// </summary>
        private void CalibrateUpdate_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            // The run shown to the user is one more than the stored index: Tag 1 shows (2/3).
            int currentRun = (int)btnMulti.Tag + 1;

            sb.Clear();

            if ((int)btnMulti.Tag >= 0)
            {
                sb.AppendLine("PERFORMING CALIBRATION CYCLE (" + currentRun.ToString() + "/3)").AppendLine();
            }
            else
            {
                sb.AppendLine("PERFORMING TEST CYCLE").AppendLine();
            }
            sb.Append("Please Wait......  Status : ");

            // Any state not listed below, idle included, adds nothing after Status.
            if (_stationData.CycleState == StationData.CycleStates.filling)
                sb.Append("Filling");
            else if (_stationData.CycleState == StationData.CycleStates.full)
                sb.Append("Full");
            else if (_stationData.CycleState == StationData.CycleStates.holding)
                sb.Append("Settling");
            else if (_stationData.CycleState == StationData.CycleStates.draining || _stationData.CycleState == StationData.CycleStates.drainall)
            {
                sb.Append("Draining (");

                // NaN shows ??; otherwise Convert.ToByte rounds to the nearest whole number (99.6
                // shows 100), and a value outside 0 to 255 throws.
                if (float.IsNaN(_stationData.PercentComplete))
                    sb.Append("??");
                else
                    sb.Append(Convert.ToByte(_stationData.PercentComplete));
                sb.Append("%)");
            }
            else if (_stationData.CycleState == StationData.CycleStates.unknown)
                sb.Append("Unknown");

            tbInstructor_SetText(sb.ToString());

            // Stop once the cycle has finished or the user has pressed Abort
            if (_stationData.CycleState == StationData.CycleStates.idle || _Abort != 0)
            {
                // Stopped, unhooked and disposed here; CalibrationInProgress builds a fresh timer
                // for the next cycle.
                CalibrateUpdate_Timer.Stop();
                CalibrateUpdate_Timer.Elapsed -= new ElapsedEventHandler(CalibrateUpdate_Timer_Elapsed);
                CalibrateUpdate_Timer.Dispose();

                btnMulti.Click -= new EventHandler(Calibrate_Abort);

                // Only an abort sends the same end-cycle coil as Calibrate_RunCycle (3 left, 23
                // right); a normal finish sends no command.
                if (_Abort == 1)
                {
                    ModbusMessage EStp = new ModbusMessage();

                    EStp.UnitAddress = _stationData.Address;
                    EStp.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;

                    if (_stationData.Side == StationSide.Left)
                    {
                        EStp.StartMemory = 3;
                    }
                    else
                    {
                        EStp.StartMemory = 23;
                    }

                    EStp.Data = new object[] { true };

                    IComms.AddMessage(EStp);
                }

                // Calibrate_WeighVessel touches controls, so it is posted to the UI thread.
                this.BeginInvoke(new Calibrate_WeighVessel_Delegate(Calibrate_WeighVessel));
            }
        }

        private void Calibrate_Abort(object sender, EventArgs e)
        {
            // Detached at once so a second press before the next tick does nothing more; the timer
            // ends the cycle within about 500 ms.
            btnMulti.Click -= new EventHandler(Calibrate_Abort);

            _Abort = 1;
        }

        delegate void SetTextCallback(string text);

        /// <summary>
        /// Sets tbInstructor from any thread by calling itself again on the UI thread when needed.
        /// </summary>
        private void tbInstructor_SetText(string text)
        {
            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread.
            // If these threads are different, it returns true.
            if (this.tbInstructor.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(tbInstructor_SetText);
                // Invoke is synchronous, so the timer thread waits here until the UI thread has
                // set the text.
                this.Invoke(d, new object[] { text });
            }
            else
            {
                tbInstructor.Text = text;
            }
        }

        private delegate void Calibrate_WeighVessel_Delegate();

        /// <summary>
        /// Runs on the UI thread after a cycle ends and picks one of four outcomes in order: abort,
        /// station error, check-only weighing, or calibration weighing with mass entry.
        /// </summary>
        private void Calibrate_WeighVessel()
        {
            btnMulti.Text = "Next";

            // Abort and error both hide Next, leaving Re-run as the only way forward.
            if (_Abort == 1)
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("ABORT BUTTON PRESSED !!!").AppendLine();
                tbInstructor.ForeColor = Color.White;
                tbInstructor.BackColor = Color.Red;
                tbInstructor.Text = sb.ToString();

                btnMulti.Visible = false;
            }
            else if (_stationData.ErrorState != StationData.StationErrorState.NoError)
            {
                // Error states not matched below leave only the heading text.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("ERROR DETECTED !!!").AppendLine();
                sb.AppendLine("There has been a problem during the calibration :");

                if (_stationData.ErrorState == StationData.StationErrorState.DrainTooSlow)
                    sb.Append("***  Draining Too Slow  ***");
                else if (_stationData.ErrorState == StationData.StationErrorState.FillOverflow)
                    sb.Append("***  Fill Overflow  ***");
                else if (_stationData.ErrorState == StationData.StationErrorState.FillOverflowUnderflow)
                    sb.Append("***  Fill Underflow  ***");
                else if (_stationData.ErrorState == StationData.StationErrorState.FillTimeout)
                    sb.Append("***  Fill Timeout  ***");
                else if (_stationData.ErrorState == StationData.StationErrorState.FloatSwitchFailure)
                    sb.Append("***  Float Switch Failure  ***");
                else if (_stationData.ErrorState == StationData.StationErrorState.LoadCellError)
                    sb.Append("***  Load Cell Error  ***");

                tbInstructor.ForeColor = Color.White;
                tbInstructor.BackColor = Color.Red;           
                tbInstructor.Text = sb.ToString();

                btnMulti.Visible = false;
            }
            else if ((int)btnMulti.Tag < 0)
            {
                // Check-only mode: no mass is stored, and Next goes to CalibrationComplete, which
                // keeps the form in test mode.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("WEIGH VESSEL AND LOG WEIGHT.").AppendLine();
                sb.AppendLine("Place the vessel on the scales and check the value is within 2 g of 653 g.");
                sb.Append("If there were no problems, press Next to continue, otherwise press Re-run.");

                tbInstructor.Text = sb.ToString();

                btnMulti.Visible = true;
                btnMulti.Click += new EventHandler(CalibrationComplete);
            }

            else
            {
                // Calibration mode: Calibrate_SaveRun stores the typed mass under the current Tag.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("WEIGH VESSEL AND LOG WEIGHT.").AppendLine();
                sb.AppendLine("Place the vessel on the scales and enter the measured value (g) below.");
                sb.Append("If there were no problems, press Next to continue, otherwise press Re-run.");

                tbInstructor.Text = sb.ToString();
                tbInput.Text = string.Empty;
                tbInput.Visible = true;
                tbInput.BackColor = SystemColors.Window;
                tbInput.Focus();

                lblInputUnits.Text = "g";
                lblInputUnits.Visible = true;

                btnMulti.Visible = true;

                // Removed first so repeated Re-runs never leave Calibrate_SaveRun attached twice.
                btnMulti.Click -= new EventHandler(Calibrate_SaveRun);
                btnMulti.Click += new EventHandler(Calibrate_SaveRun);
            }

            // Re-run goes back to the vessel steps without changing Tag, so the run is repeated
            // under the same index.
            btnMultiAlt.Text = "Re-run";
            btnMultiAlt.Visible = true;
            btnMultiAlt.Click -= new EventHandler(Calibrate_PrepareVessel);
            // CloseDialog is removed because CalibrationComplete may have attached it to this
            // button as Close.
            btnMultiAlt.Click -= new EventHandler(CloseDialog);
            btnMultiAlt.Click += new EventHandler(Calibrate_PrepareVessel);
        }

        private void Calibrate_SaveRun(object sender, EventArgs e)
        {
            // Tag is the zero-based index of the run being weighed; it moves on only when a valid
            // mass is entered.
            int currRun = (int)btnMulti.Tag;
            float weight;

            if (float.TryParse(tbInput.Text, out weight))
            {
                // Example: with Tag 0 and input 652.5, _calRuns[0] becomes 652.5, currRun becomes
                // 1 and lblRun01 shows 1: 652.5 g.
                _calRuns[currRun] = weight;
                
                currRun++;

                // D2 formatting builds the names lblRun01 to lblRun03 from run numbers 1 to 3.
                Label lblRun = (Label)FindControl(string.Format("lblRun{0:D2}", currRun));
                if (lblRun != null)
                {
                    lblRun.Text = currRun.ToString() + ": " + weight + " g";
                    lblRun.Visible = true;
                }

                btnMulti.Click -= new EventHandler(Calibrate_SaveRun);
                btnMulti.Tag = currRun;
                tbInput.BackColor = SystemColors.Window;

                // After the third run Tag is 3 and the average is taken; earlier runs go straight
                // back to Calibrate_PrepareVessel for the next one.
                if (currRun >= 3)
                {
                    CalculateAverage();
                }
                else
                {
                    Calibrate_PrepareVessel(this, e);
                }
            }
            else
            {
                // On bad input, Tag and the handler stay as they are, so Next retries the same
                // run.
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("WEIGH VESSEL AND LOG WEIGHT.").AppendLine();
                sb.AppendLine("Place the vessel on the scales and enter the measured value (g) below.");
                sb.Append("ERROR: Entered valued contains invalid characters");
                tbInstructor.Text = sb.ToString();
                tbInput.BackColor = Color.Gold;
                tbInput.Focus();
                tbInput.SelectAll();
            }
        }

        private void CalculateAverage()
        {
            float sum = 0;
            foreach (float weight in _calRuns)
            {
                sum += weight;
            }

            // Divides by 3 after Calibrate_SaveRun has filled all three slots: 650, 652 and 654 g
            // give 1956 / 3 = 652 g.
            _calAverage = sum / 3;

            StringBuilder sb = new StringBuilder();

            sb.AppendLine("The calibration data has been collected and is ready to send to the station. Cancelling now will abort the calibration.").AppendLine();
            sb.Append("Press Send to update the calibration data in the station.");

            tbInstructor.Text = sb.ToString();

            tbInput.Visible = false;

            lblInputUnits.Visible = false;
            btnMultiAlt.Visible = false;
            
            btnMulti.Visible = true;
            btnMulti.Text = "Send";

            // Send leads to SendCalibration_Setup, which the manual-entry path shares.
            btnMulti.Click += new EventHandler(SendCalibration_Setup);
        }

        private void SendCalibration_Setup(object sender, EventArgs e)
        {
            tbInstructor.Text = "Please wait while calibration data is sent to the station.";

            btnMulti.Click -= new EventHandler(SendCalibration_Setup);

            // Hidden so Send cannot be pressed twice while the data is being sent.
            btnMulti.Visible = false;

            // Sending waits on the station, so it runs on a worker thread.
            Thread t = new Thread(new ThreadStart(SendCalibration));
            t.Start();
        }

        /// <summary>
        /// Worker-thread step: writes the mass and rate, waits until the station reports the same
        /// calibrated mass, queues the coil that ends calibration mode, then posts
        /// CalibrationComplete to the UI thread.
        /// </summary>
        private void SendCalibration()
        {
            ModbusMessage CalibrateValues = new ModbusMessage();

            CalibrateValues.UnitAddress = _stationData.Address;
            CalibrateValues.MessageType = ModbusMessage.MessageTypes.WriteMultipleRegister;

            if (_stationData.Side == StationSide.Left)
            {
                CalibrateValues.StartMemory = 18;
            }
            else
            {
                CalibrateValues.StartMemory = 58;
            }

            // Mass first, then rate, each as a 4-byte float, starting at 18 on the left side or 58
            // on the right.
            CalibrateValues.Data = new object[2];
            CalibrateValues.Data[0] = BitConverter.GetBytes(_calAverage);
            CalibrateValues.Data[1] = BitConverter.GetBytes(_nozzleRate);

            IComms.AddMessage(CalibrateValues);

            // Starting at float.MaxValue makes the loop run at least once; it exits only when the
            // station's CalibratedMass is within 0.001 of _calAverage, checked after each data
            // update or every 1 s.
            float diffCal = float.MaxValue;
            while (diffCal > 0.001)
            {
                _areWaiter.WaitOne(1000);
                diffCal = Math.Abs(_calAverage - _stationData.CalibratedMass);
            }

            // Queued only after the station has confirmed the new mass.
            ModbusMessage StopCalMode = new ModbusMessage();

            StopCalMode.UnitAddress = _stationData.Address;
            StopCalMode.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;

            if (_stationData.Side == StationSide.Left)
            {
                StopCalMode.StartMemory = 4;
            }
            else
            {
                StopCalMode.StartMemory = 24;
            }

            StopCalMode.Data = new object[] { true };

            IComms.AddMessage(StopCalMode);

            // Passes this and empty EventArgs to match the EventHandler signature under which
            // btnMulti also calls CalibrationComplete.
            this.BeginInvoke(new CalibrationComplete_Delegate(CalibrationComplete), this, new EventArgs());
        }

        private delegate void CalibrationComplete_Delegate(object sender, EventArgs a);

        private void CalibrationComplete(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            // Tag is 3 here after a calibration and -1 after a check-only run, which selects the
            // message.
            if ((int)btnMulti.Tag >= 0)
            {
                sb.AppendLine("The calibration is complete.").AppendLine("You may now complete test runs to check the calibration.");
            }
            else
            {
                sb.AppendLine("That test is complete.").AppendLine("You may now perform another test run to check the calibration.");
            }
            sb.Append("Press Test to begin or press Close when testing is completed.");

            tbInstructor.Text = sb.ToString();

            // Removes the handler attached by the check-only weighing step; on the calibration
            // path nothing is attached, and the removal does nothing.
            btnMulti.Click -= new EventHandler(CalibrationComplete);
           
            // From here every cycle is a check-only test run against the new calibration.
            btnMulti.Tag = -1;
            btnMulti.Visible = true;
            btnMulti.Text = "Test";

            btnMulti.Click += new EventHandler(Calibrate_PrepareVessel);
            btnMulti.Focus();
            
            btnMultiAlt.Visible = true;
            btnMultiAlt.Text = "Close";
            // Added without removing first; Calibrate_WeighVessel removes it again before
            // reattaching Re-run.
            btnMultiAlt.Click += new EventHandler(CloseDialog);

        }

        private void CloseDialog(object sender, EventArgs e)
        {
            this.Close();
        }

        private Control FindControl(string ControlName)
        {
            // Searches all nested controls, because the radio buttons sit inside gbControl;
            // returns the first match, or null if there is none.
            if (this.Controls.Find(ControlName, true).Length > 0)
            {
                return this.Controls.Find(ControlName, true)[0];
            }
            return null;
        }

        /// <summary>
        /// Entry handler that the designer attaches to Start; lists every station as its rack text
        /// and station text joined by a space, the same key StationSelectionCommon matches on.
        /// </summary>
        private void SetupStationSelection(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Please select the station to be checked or calibrated.").AppendLine().AppendLine();
            sb.Append("Press either 'Check Only...' or 'Calibrate...' to continue.");
            tbInstructor.Text = sb.ToString();

            lbStationSelect.Items.Clear();
            foreach (TreeNode rack in _treeNodes)
            {
                foreach (TreeNode station in rack.Nodes)
                {
                    lbStationSelect.Items.Add(rack.Text + " " + station.Text);
                }
            }

            lbStationSelect.Visible = true;
            lbStationSelect.Focus();
            // Needs at least one station: on an empty list, index 0 is out of range and the setter
            // throws.
            lbStationSelect.SelectedIndex = 0;

            btnMulti.Text = "Calibrate...";
            btnMulti.Click -= new EventHandler(SetupStationSelection);
            btnMulti.Click += new EventHandler(StationSelection);
            // Defaults to calibration mode until Check Only sets it to -1.
            btnMulti.Tag = 0;

            btnMultiAlt.Text = "Check Only...";
            btnMultiAlt.Visible = true;
            btnMultiAlt.Click += new EventHandler(Calibrate_TestOnlyCycle);
        }

        /// <summary>
        /// Selects the station, then goes straight to typing in a rate and a mass, skipping the
        /// weighing cycles.
        /// </summary>
        private void StationSelectionManual(object sender, EventArgs e)
        {
            StationSelectionCommon();

            btnMulti.Click -= new EventHandler(StationSelection);

            btnMultiAlt.Click -= new EventHandler(StationSelectionManual);
            btnMultiAlt.Visible = false;

            ManualEntryRate_Setup();
        }

        private void ManualEntryRate_Setup()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Please enter the manually used calibration rate.").AppendLine().AppendLine();
            sb.Append("Press Next to continue.");
            tbInstructor.Text = sb.ToString();

            tbInput.Visible = true;
            tbInput.Text = string.Empty;
            tbInput.Focus();

            lblInputUnits.Text = "mm/hr";
            lblInputUnits.Visible = true;

            btnMultiAlt.Visible = false;

            btnMulti.Text = "Next";
            btnMulti.Click -= new EventHandler(SetupStationSelection);
            // Next now validates the typed rate; ManualEntryRate detaches itself once the value
            // parses.
            btnMulti.Click += new EventHandler(ManualEntryRate);
        }

        private void ManualEntryRate(object sender, EventArgs e)
        {
            float calRate;

            if (float.TryParse(tbInput.Text, out calRate))
            {
                // Stored as the rate that SendCalibration writes together with the mass.
                _nozzleRate = calRate;
                tbInput.BackColor = SystemColors.Window;
                btnMulti.Click -= new EventHandler(ManualEntryRate);

                ManualEntryMass_Setup();
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Please enter the manually used calibration rate.").AppendLine().AppendLine();
                sb.Append("ERROR: Entered valued contains invalid characters");
                tbInstructor.Text = sb.ToString();
                tbInput.BackColor = Color.Gold;
                tbInput.Focus();
                tbInput.SelectAll();
            }
        }

        private void ManualEntryMass_Setup()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Please enter the manually calculated calibration mass.").AppendLine().AppendLine();
            sb.Append("Press Next to continue.");
            tbInstructor.Text = sb.ToString();

            lblInputUnits.Text = "g";
            lblInputUnits.Visible = true;
            tbInput.Visible = true;
            tbInput.Text = string.Empty;
            tbInput.Focus();

            btnMultiAlt.Visible = false;

            btnMulti.Text = "Next";
            btnMulti.Click -= new EventHandler(SetupStationSelection);
            btnMulti.Click += new EventHandler(ManualEntryMass);
        }

        private void ManualEntryMass(object sender, EventArgs e)
        {
            float calMass;

            if (float.TryParse(tbInput.Text, out calMass))
            {
                // Used directly as the mass that SendCalibration writes and waits for the station
                // to report back.
                _calAverage = calMass;
                tbInput.BackColor = SystemColors.Window;
                btnMulti.Click -= new EventHandler(ManualEntryMass);

                SendManualEntry_Setup();
            }
            else
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Please enter the manually calculated calibration mass.").AppendLine().AppendLine();
                sb.Append("ERROR: Entered valued contains invalid characters");
                tbInstructor.Text = sb.ToString();
                tbInput.BackColor = Color.Gold;
                tbInput.Focus();
                tbInput.SelectAll();
            }
        }

        /// <summary>
        /// Same final screen as CalculateAverage, leading to the same SendCalibration_Setup.
        /// </summary>
        private void SendManualEntry_Setup()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("The calibration data has been collected and is ready to send to the station. Cancelling now will abort the calibration.").AppendLine();
            sb.Append("Press Send to update the calibration data in the station.");

            tbInstructor.Text = sb.ToString();

            tbInput.Visible = false;

            lblInputUnits.Visible = false;
            btnMultiAlt.Visible = false;

            btnMulti.Visible = true;
            btnMulti.Text = "Send";

            btnMulti.Click += new EventHandler(SendCalibration_Setup);
        }

        /// <summary>
        /// Finds the station whose rack and station text match the list selection, stores its data
        /// and shows its details; if nothing matches, _stationData keeps its previous value.
        /// </summary>
        private void StationSelectionCommon()
        {
            string selectedStation = (string)lbStationSelect.SelectedItem;

            foreach (TreeNode rack in _treeNodes)
            {
                foreach (TreeNode station in rack.Nodes)
                {
                    string stationName = rack.Text + " " + station.Text;

                    if (selectedStation == stationName)
                    {
                        _stationData = ((StationCtrl)station.Tag).Data;
                        // Subscribed here and removed in Dispose; this event is what signals
                        // _areWaiter for the wait loops.
                        _stationData.TestProgressUpdated += new StationData.StationDataUpdated_Handler(_stationData_TestProgressUpdated);

                        lblStationAddress.Text = "Station: " + selectedStation;
                        lblStationAddress.Visible = true;
                        // String.Join with an empty separator concatenates the elements of the
                        // serial.
                        lblStationSerial.Text = "Station Serial: " + String.Join("", _stationData.StationSerial);
                        lblStationSerial.Visible = true;
                        lblLoadCellSerial.Text = "Load Cell Serial: " + String.Join("", _stationData.LoadCellSerial);
                        lblLoadCellSerial.Visible = true;

                        lbStationSelect.Visible = false;
                    }
                }
            }
        }

        private void StationSelection(object sender, EventArgs e)
        {
            Text = "Load Cell Calibration";
            lbCellCalibTitle.Text = "      Load Cell Calibration";

            StationSelectionCommon();

            // 0 starts calibration at run index 0.
            btnMulti.Tag = 0;

            btnMulti.Click -= new EventHandler(StationSelection);

            btnMultiAlt.Visible = false;
            btnMultiAlt.Click -= new EventHandler(Calibrate_TestOnlyCycle);

            SetupNozzleSelection();
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Unhooks from the station's event so the station data no longer holds a reference to
            // this form or signals its waiter.
            if (disposing && _stationData != null)
            {
                _stationData.TestProgressUpdated -= new StationData.StationDataUpdated_Handler(_stationData_TestProgressUpdated);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout. btnMulti starts with SetupStationSelection as its Click
        /// handler and is the AcceptButton, so Enter runs whichever step handler is attached at the
        /// time. ilNozzleSelect is loaded with five images at indexes 0 to 4, one per nozzle radio
        /// button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CellCalibration));
            this.gbControl = new System.Windows.Forms.GroupBox();
            this.btnMultiAlt = new System.Windows.Forms.Button();
            this.lblInputUnits = new System.Windows.Forms.Label();
            this.tbInstructor = new System.Windows.Forms.TextBox();
            this.tbInput = new System.Windows.Forms.TextBox();
            this.btnMulti = new System.Windows.Forms.Button();
            this.lbCellCalibTitle = new System.Windows.Forms.Label();
            this.lblStationSerial = new System.Windows.Forms.Label();
            this.lblLoadCellSerial = new System.Windows.Forms.Label();
            this.lblRun01 = new System.Windows.Forms.Label();
            this.lblRun02 = new System.Windows.Forms.Label();
            this.lblRun03 = new System.Windows.Forms.Label();
            this.lblRun04 = new System.Windows.Forms.Label();
            this.lblRun05 = new System.Windows.Forms.Label();
            this.lblRun06 = new System.Windows.Forms.Label();
            this.lblRun07 = new System.Windows.Forms.Label();
            this.lblRun08 = new System.Windows.Forms.Label();
            this.lblRun09 = new System.Windows.Forms.Label();
            this.lblRun10 = new System.Windows.Forms.Label();
            this.lblLastCalibration = new System.Windows.Forms.Label();
            this.lblStationAddress = new System.Windows.Forms.Label();
            this.lblNozzleUsed = new System.Windows.Forms.Label();
            this.lblCalRate = new System.Windows.Forms.Label();
            this.ilNozzleSelect = new System.Windows.Forms.ImageList(this.components);
            this.lblNozzleSelect = new System.Windows.Forms.Label();
            this.lbStationSelect = new System.Windows.Forms.ListBox();
            this.gbControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbControl
            // 
            this.gbControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbControl.Controls.Add(this.btnMultiAlt);
            this.gbControl.Controls.Add(this.lblInputUnits);
            this.gbControl.Controls.Add(this.tbInstructor);
            this.gbControl.Controls.Add(this.tbInput);
            this.gbControl.Controls.Add(this.btnMulti);
            this.gbControl.Location = new System.Drawing.Point(12, 239);
            this.gbControl.Name = "gbControl";
            this.gbControl.Size = new System.Drawing.Size(406, 208);
            this.gbControl.TabIndex = 0;
            this.gbControl.TabStop = false;
            this.gbControl.Text = "Control Centre";
            // 
            // btnMultiAlt
            // 
            this.btnMultiAlt.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMultiAlt.Location = new System.Drawing.Point(6, 183);
            this.btnMultiAlt.Name = "btnMultiAlt";
            this.btnMultiAlt.Size = new System.Drawing.Size(125, 23);
            this.btnMultiAlt.TabIndex = 4;
            this.btnMultiAlt.Text = "Start";
            this.btnMultiAlt.UseVisualStyleBackColor = true;
            this.btnMultiAlt.Visible = false;
            // 
            // lblInputUnits
            // 
            this.lblInputUnits.AutoSize = true;
            this.lblInputUnits.Location = new System.Drawing.Point(266, 95);
            this.lblInputUnits.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
            this.lblInputUnits.Name = "lblInputUnits";
            this.lblInputUnits.Size = new System.Drawing.Size(31, 13);
            this.lblInputUnits.TabIndex = 3;
            this.lblInputUnits.Text = "Units";
            this.lblInputUnits.Visible = false;
            // 
            // tbInstructor
            // 
            this.tbInstructor.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbInstructor.BackColor = System.Drawing.SystemColors.Window;
            this.tbInstructor.Location = new System.Drawing.Point(6, 19);
            this.tbInstructor.Multiline = true;
            this.tbInstructor.Name = "tbInstructor";
            this.tbInstructor.ReadOnly = true;
            this.tbInstructor.Size = new System.Drawing.Size(394, 64);
            this.tbInstructor.TabIndex = 0;
            this.tbInstructor.TabStop = false;
            this.tbInstructor.Text = "To begin check or calibration, press Start.";
            // 
            // tbInput
            // 
            this.tbInput.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tbInput.Location = new System.Drawing.Point(143, 91);
            this.tbInput.Margin = new System.Windows.Forms.Padding(3, 3, 1, 3);
            this.tbInput.Name = "tbInput";
            this.tbInput.Size = new System.Drawing.Size(121, 20);
            this.tbInput.TabIndex = 1;
            this.tbInput.Visible = false;
            // 
            // btnMulti
            // 
            this.btnMulti.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnMulti.Location = new System.Drawing.Point(275, 180);
            this.btnMulti.Name = "btnMulti";
            this.btnMulti.Size = new System.Drawing.Size(125, 23);
            this.btnMulti.TabIndex = 2;
            this.btnMulti.Text = "Start";
            this.btnMulti.UseVisualStyleBackColor = true;
            this.btnMulti.Click += new System.EventHandler(this.SetupStationSelection);
            // 
            // lbCellCalibTitle
            // 
            this.lbCellCalibTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top)));
            this.lbCellCalibTitle.AutoSize = true;
            this.lbCellCalibTitle.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCellCalibTitle.Location = new System.Drawing.Point(117, 9);
            this.lbCellCalibTitle.Name = "lbCellCalibTitle";
            this.lbCellCalibTitle.Size = new System.Drawing.Size(211, 19);
            this.lbCellCalibTitle.TabIndex = 1;
            this.lbCellCalibTitle.Text = "Load Cell Check or Calibration";
            this.lbCellCalibTitle.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblStationSerial
            // 
            this.lblStationSerial.AutoSize = true;
            this.lblStationSerial.Location = new System.Drawing.Point(36, 84);
            this.lblStationSerial.Margin = new System.Windows.Forms.Padding(10);
            this.lblStationSerial.Name = "lblStationSerial";
            this.lblStationSerial.Size = new System.Drawing.Size(72, 13);
            this.lblStationSerial.TabIndex = 2;
            this.lblStationSerial.Text = "Station Serial:";
            this.lblStationSerial.Visible = false;
            // 
            // lblLoadCellSerial
            // 
            this.lblLoadCellSerial.AutoSize = true;
            this.lblLoadCellSerial.Location = new System.Drawing.Point(25, 117);
            this.lblLoadCellSerial.Margin = new System.Windows.Forms.Padding(10);
            this.lblLoadCellSerial.Name = "lblLoadCellSerial";
            this.lblLoadCellSerial.Size = new System.Drawing.Size(83, 13);
            this.lblLoadCellSerial.TabIndex = 3;
            this.lblLoadCellSerial.Text = "Load Cell Serial:";
            this.lblLoadCellSerial.Visible = false;
            // 
            // lblRun01
            // 
            this.lblRun01.AutoSize = true;
            this.lblRun01.Location = new System.Drawing.Point(256, 51);
            this.lblRun01.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun01.Name = "lblRun01";
            this.lblRun01.Size = new System.Drawing.Size(16, 13);
            this.lblRun01.TabIndex = 4;
            this.lblRun01.Text = "1:";
            this.lblRun01.Visible = false;
            // 
            // lblRun02
            // 
            this.lblRun02.AutoSize = true;
            this.lblRun02.Location = new System.Drawing.Point(256, 70);
            this.lblRun02.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun02.Name = "lblRun02";
            this.lblRun02.Size = new System.Drawing.Size(16, 13);
            this.lblRun02.TabIndex = 5;
            this.lblRun02.Text = "2:";
            this.lblRun02.Visible = false;
            // 
            // lblRun03
            // 
            this.lblRun03.AutoSize = true;
            this.lblRun03.Location = new System.Drawing.Point(256, 89);
            this.lblRun03.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun03.Name = "lblRun03";
            this.lblRun03.Size = new System.Drawing.Size(16, 13);
            this.lblRun03.TabIndex = 6;
            this.lblRun03.Text = "3:";
            this.lblRun03.Visible = false;
            // 
            // lblRun04
            // 
            this.lblRun04.AutoSize = true;
            this.lblRun04.Location = new System.Drawing.Point(256, 108);
            this.lblRun04.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun04.Name = "lblRun04";
            this.lblRun04.Size = new System.Drawing.Size(16, 13);
            this.lblRun04.TabIndex = 7;
            this.lblRun04.Text = "4:";
            this.lblRun04.Visible = false;
            // 
            // lblRun05
            // 
            this.lblRun05.AutoSize = true;
            this.lblRun05.Location = new System.Drawing.Point(256, 127);
            this.lblRun05.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun05.Name = "lblRun05";
            this.lblRun05.Size = new System.Drawing.Size(16, 13);
            this.lblRun05.TabIndex = 8;
            this.lblRun05.Text = "5:";
            this.lblRun05.Visible = false;
            // 
            // lblRun06
            // 
            this.lblRun06.AutoSize = true;
            this.lblRun06.Location = new System.Drawing.Point(256, 146);
            this.lblRun06.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun06.Name = "lblRun06";
            this.lblRun06.Size = new System.Drawing.Size(16, 13);
            this.lblRun06.TabIndex = 9;
            this.lblRun06.Text = "6:";
            this.lblRun06.Visible = false;
            // 
            // lblRun07
            // 
            this.lblRun07.AutoSize = true;
            this.lblRun07.Location = new System.Drawing.Point(256, 165);
            this.lblRun07.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun07.Name = "lblRun07";
            this.lblRun07.Size = new System.Drawing.Size(16, 13);
            this.lblRun07.TabIndex = 10;
            this.lblRun07.Text = "7:";
            this.lblRun07.Visible = false;
            // 
            // lblRun08
            // 
            this.lblRun08.AutoSize = true;
            this.lblRun08.Location = new System.Drawing.Point(256, 184);
            this.lblRun08.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun08.Name = "lblRun08";
            this.lblRun08.Size = new System.Drawing.Size(16, 13);
            this.lblRun08.TabIndex = 11;
            this.lblRun08.Text = "8:";
            this.lblRun08.Visible = false;
            // 
            // lblRun09
            // 
            this.lblRun09.AutoSize = true;
            this.lblRun09.Location = new System.Drawing.Point(256, 203);
            this.lblRun09.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun09.Name = "lblRun09";
            this.lblRun09.Size = new System.Drawing.Size(16, 13);
            this.lblRun09.TabIndex = 12;
            this.lblRun09.Text = "9:";
            this.lblRun09.Visible = false;
            // 
            // lblRun10
            // 
            this.lblRun10.AutoSize = true;
            this.lblRun10.Location = new System.Drawing.Point(250, 222);
            this.lblRun10.Margin = new System.Windows.Forms.Padding(3);
            this.lblRun10.Name = "lblRun10";
            this.lblRun10.Size = new System.Drawing.Size(22, 13);
            this.lblRun10.TabIndex = 13;
            this.lblRun10.Text = "10:";
            this.lblRun10.Visible = false;
            // 
            // lblLastCalibration
            // 
            this.lblLastCalibration.AutoSize = true;
            this.lblLastCalibration.Location = new System.Drawing.Point(28, 150);
            this.lblLastCalibration.Margin = new System.Windows.Forms.Padding(10);
            this.lblLastCalibration.Name = "lblLastCalibration";
            this.lblLastCalibration.Size = new System.Drawing.Size(80, 13);
            this.lblLastCalibration.TabIndex = 14;
            this.lblLastCalibration.Text = "Last Calibrated:";
            this.lblLastCalibration.Visible = false;
            // 
            // lblStationAddress
            // 
            this.lblStationAddress.AutoSize = true;
            this.lblStationAddress.Location = new System.Drawing.Point(65, 51);
            this.lblStationAddress.Margin = new System.Windows.Forms.Padding(10);
            this.lblStationAddress.Name = "lblStationAddress";
            this.lblStationAddress.Size = new System.Drawing.Size(86, 13);
            this.lblStationAddress.TabIndex = 15;
            this.lblStationAddress.Text = "Station: 01 Right";
            this.lblStationAddress.Visible = false;
            // 
            // lblNozzleUsed
            // 
            this.lblNozzleUsed.AutoSize = true;
            this.lblNozzleUsed.Location = new System.Drawing.Point(36, 183);
            this.lblNozzleUsed.Margin = new System.Windows.Forms.Padding(10);
            this.lblNozzleUsed.Name = "lblNozzleUsed";
            this.lblNozzleUsed.Size = new System.Drawing.Size(72, 13);
            this.lblNozzleUsed.TabIndex = 16;
            this.lblNozzleUsed.Text = "Using Nozzle:";
            this.lblNozzleUsed.Visible = false;
            // 
            // lblCalRate
            // 
            this.lblCalRate.AutoSize = true;
            this.lblCalRate.Location = new System.Drawing.Point(23, 216);
            this.lblCalRate.Margin = new System.Windows.Forms.Padding(10);
            this.lblCalRate.Name = "lblCalRate";
            this.lblCalRate.Size = new System.Drawing.Size(85, 13);
            this.lblCalRate.TabIndex = 17;
            this.lblCalRate.Text = "Calibrating Rate:";
            this.lblCalRate.Visible = false;
            // 
            // ilNozzleSelect
            // 
            this.ilNozzleSelect.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilNozzleSelect.ImageStream")));
            this.ilNozzleSelect.TransparentColor = System.Drawing.Color.Transparent;
            this.ilNozzleSelect.Images.SetKeyName(0, "valve00001.png");
            this.ilNozzleSelect.Images.SetKeyName(1, "valve00010.png");
            this.ilNozzleSelect.Images.SetKeyName(2, "valve00100.png");
            this.ilNozzleSelect.Images.SetKeyName(3, "valve01000.png");
            this.ilNozzleSelect.Images.SetKeyName(4, "valve10000.png");
            // 
            // lblNozzleSelect
            // 
            this.lblNozzleSelect.ImageList = this.ilNozzleSelect;
            this.lblNozzleSelect.Location = new System.Drawing.Point(256, 93);
            this.lblNozzleSelect.Name = "lblNozzleSelect";
            this.lblNozzleSelect.Size = new System.Drawing.Size(100, 100);
            this.lblNozzleSelect.TabIndex = 18;
            this.lblNozzleSelect.Visible = false;
            // 
            // lbStationSelect
            // 
            this.lbStationSelect.FormattingEnabled = true;
            this.lbStationSelect.Location = new System.Drawing.Point(164, 49);
            this.lbStationSelect.Name = "lbStationSelect";
            this.lbStationSelect.Size = new System.Drawing.Size(102, 186);
            this.lbStationSelect.TabIndex = 19;
            this.lbStationSelect.Visible = false;
            // 
            // CellCalibration
            // 
            this.AcceptButton = this.btnMulti;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 459);
            this.Controls.Add(this.lbStationSelect);
            this.Controls.Add(this.lblNozzleSelect);
            this.Controls.Add(this.lblCalRate);
            this.Controls.Add(this.lblNozzleUsed);
            this.Controls.Add(this.lblStationAddress);
            this.Controls.Add(this.lblLastCalibration);
            this.Controls.Add(this.lblRun10);
            this.Controls.Add(this.lblRun09);
            this.Controls.Add(this.lblRun08);
            this.Controls.Add(this.lblRun07);
            this.Controls.Add(this.lblRun06);
            this.Controls.Add(this.lblRun05);
            this.Controls.Add(this.lblRun04);
            this.Controls.Add(this.lblRun03);
            this.Controls.Add(this.lblRun02);
            this.Controls.Add(this.lblRun01);
            this.Controls.Add(this.lblLoadCellSerial);
            this.Controls.Add(this.lblStationSerial);
            this.Controls.Add(this.lbCellCalibTitle);
            this.Controls.Add(this.gbControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "CellCalibration";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Load Cell Check or Calibration";
            this.gbControl.ResumeLayout(false);
            this.gbControl.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.GroupBox gbControl;
        /// <summary>
        /// Read-only instruction box, updated at each step and from the timer thread through
        /// tbInstructor_SetText.
        /// </summary>
        private System.Windows.Forms.TextBox tbInstructor;
        /// <summary>
        /// Single entry box reused for the nozzle rate and for masses.
        /// </summary>
        private System.Windows.Forms.TextBox tbInput;
        /// <summary>
        /// Main wizard button; its Text, visibility and Click handlers change at each step, and its
        /// Tag holds the run index, or -1 for check-only mode.
        /// </summary>
        private System.Windows.Forms.Button btnMulti;
        private System.Windows.Forms.Label lbCellCalibTitle;
        private System.Windows.Forms.Label lblStationSerial;
        private System.Windows.Forms.Label lblLoadCellSerial;
        /// <summary>
        /// Calibrate_SaveRun writes run results into lblRun01 to lblRun03.
        /// </summary>
        private System.Windows.Forms.Label lblRun01;
        private System.Windows.Forms.Label lblRun02;
        private System.Windows.Forms.Label lblRun03;
        private System.Windows.Forms.Label lblRun04;
        private System.Windows.Forms.Label lblRun05;
        private System.Windows.Forms.Label lblRun06;
        private System.Windows.Forms.Label lblRun07;
        private System.Windows.Forms.Label lblRun08;
        private System.Windows.Forms.Label lblRun09;
        private System.Windows.Forms.Label lblRun10;
        private System.Windows.Forms.Label lblLastCalibration;
        private System.Windows.Forms.Label lblStationAddress;
        private System.Windows.Forms.Label lblNozzleUsed;
        private System.Windows.Forms.Label lblCalRate;
        private System.Windows.Forms.ImageList ilNozzleSelect;
        /// <summary>
        /// Shows the ilNozzleSelect image for the checked nozzle radio button.
        /// </summary>
        private System.Windows.Forms.Label lblNozzleSelect;
        private System.Windows.Forms.Label lblInputUnits;
        /// <summary>
        /// Secondary button, used in turn as Check Only, Re-run and Close.
        /// </summary>
        private System.Windows.Forms.Button btnMultiAlt;
        /// <summary>
        /// Lists stations by their rack and station text; StationSelectionCommon reads its selected
        /// item.
        /// </summary>
        private System.Windows.Forms.ListBox lbStationSelect;
    }
}
