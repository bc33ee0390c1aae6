using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;

namespace JaldaTix.Properties
{
    /// <summary>
    /// A control that shows one station's unit, test list, live progress and history.
    /// LoadStationControl switches which station it shows.
    /// </summary>
    public class StationUI : UserControl
    {
        private StationCtrl _stationCtrl;
        private StationData _stationData;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.DataGridView dgvHistory;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblUnitCatch;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblUnitSerial;
        private System.Windows.Forms.Label lblUnitBucket;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblUnitModel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblUnitTipsTheo;
        private System.Windows.Forms.Label lblUnitCapPrac;
        private System.Windows.Forms.Label lblUnitCapTheo;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Button btnSetup;
        private System.Windows.Forms.Button btnWetOnly;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.ProgressBar pbTestListProgress;
        private System.Windows.Forms.ListView lvTestList;
        private System.Windows.Forms.ImageList ilTestOverview;
        private System.Windows.Forms.Label lblTestCountLeft;
        private System.Windows.Forms.Label lblTestCountRight;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.Label lblTestTipRange;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label lblTestNoz5;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label lblTestNoz4;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label lblTestNoz3;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label lblTestNoz2;
        private System.Windows.Forms.Label lblTestNoz1;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Label lblTestRateMeasure;
        private System.Windows.Forms.Label lblTestRateExpect;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.RichTextBox rtbTestOutput;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Data.DataSet dsStation;
        private System.Data.DataTable dtHistory;
        private System.Data.DataColumn dcHistoryTestID;
        private System.Data.DataColumn dataColumn2;
        private System.Data.DataColumn dataColumn3;
        private System.Data.DataColumn dataColumn4;
        private System.Data.DataColumn dataColumn5;
        private System.Data.DataColumn dataColumn6;
        private System.Data.DataColumn dataColumn7;
        private System.Data.DataColumn dataColumn8;
        private System.Data.DataColumn dataColumn9;
        private System.Data.DataColumn dataColumn10;
        private System.Data.DataColumn dataColumn11;
        private System.Data.DataColumn dataColumn12;
        private System.Data.DataColumn dataColumn13;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Label lblStationInfo;
        private System.Windows.Forms.ProgressBar pbTestDispensed;
        private System.Data.DataColumn dataColumn1;
        private System.Data.DataColumn dataColumn14;
        private System.Data.DataColumn dataColumn15;
        private System.Windows.Forms.Label lblReedSw2;
        private System.Windows.Forms.Label lblReedSw1;
        private System.Windows.Forms.Label lblTipCount;
        private System.Windows.Forms.DataGridViewTextBoxColumn testDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rateDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AvgRate;
        private System.Windows.Forms.DataGridViewTextBoxColumn test1DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test2DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test3DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test4DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test5DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test6DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test7DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test8DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test9DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn test10DataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn averageDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn deviationDataGridViewTextBoxColumn;

        private delegate void StationDataEvent_Delegate(object sender, StationData.StationDataUpdatedArgs e);

        public StationUI()
        {
            InitializeComponent();
        }

        public void LoadStationControl(StationCtrl Control) 
        {
            // detach events on current station
            if( _stationData != null ) {
                // One control shows one station at a time. Handlers left on the previous station
                // would keep redrawing this control from its events.
                _stationData.HistoryDataUpdated -= _stationData_HistoryDataUpdated;
                _stationData.TestListUpdated -= _stationData_TestListUpdated;
                _stationData.TestProgressUpdated -= _stationData_TestProgressUpdated;
                _stationData.UnitDataUpdated -= _stationData_UnitDataUpdated;
            }
            
            _stationCtrl = Control;
            _stationData = Control.Data;

            // The address is padded to two digits, so station 1 on the right shows "01 Right".
            lblHeader.Text = _stationData.Side == StationSide.Right ? String.Format("{0:D2} Right", _stationData.Address)
                : String.Format("{0:D2} Left", _stationData.Address);

            BuildUnitDetails();
            BuildTestOverview();
            BuildCurrentTest();
            BuildTestHistory();

            // ButtonState 1 is a full test run and 2 is wetting only; any other value is idle.
            if( _stationData.ButtonState == 1 ) { // start
                btnStart.Text = "Abort";
                btnStart.Enabled = true;

                btnWetOnly.Text = "Wet Only";
                btnWetOnly.Enabled = false;

                btnSetup.Enabled = false;
            } else if( _stationData.ButtonState == 2 ) { // wet only
                btnStart.Text = "Start";
                btnStart.Enabled = false;

                btnWetOnly.Text = "Abort";
                btnWetOnly.Enabled = true;

                btnSetup.Enabled = false;
            } else {
                btnStart.Text = "Start";
                btnStart.Enabled = true;

                btnWetOnly.Text = "Wet Only";
                btnWetOnly.Enabled = true;

                btnSetup.Enabled = true;
            }

            // Subscribing after the builds means the first event arrives on labels already filled
            // for this station.
            _stationData.HistoryDataUpdated += _stationData_HistoryDataUpdated;
            _stationData.TestListUpdated += _stationData_TestListUpdated;
            _stationData.TestProgressUpdated += _stationData_TestProgressUpdated;
            _stationData.UnitDataUpdated += _stationData_UnitDataUpdated;
        }

        private void _stationData_UnitDataUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            // Events may arrive before the control has a window or after it is gone. BeginInvoke
            // re-enters the handler on the UI thread; the same pattern serves all four handlers.
            if (!IsHandleCreated) return;
            if (InvokeRequired) {
                BeginInvoke(new StationDataEvent_Delegate(_stationData_UnitDataUpdated), new object[] { sender, e });
                return;
            }

            BuildUnitDetails();
        }

        private void _stationData_TestProgressUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired) {
                BeginInvoke(new StationDataEvent_Delegate(_stationData_TestProgressUpdated), new object[] { sender, e });
                return;
            }

            BuildCurrentTest();
        }

        private void _stationData_TestListUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired) {
                BeginInvoke(new StationDataEvent_Delegate(_stationData_TestListUpdated), new object[] { sender, e });
                return;
            }

            BuildTestOverview();
        }

        private void _stationData_HistoryDataUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired) {
                BeginInvoke(new StationDataEvent_Delegate(_stationData_HistoryDataUpdated), new object[] { sender, e });
                return;
            }

            BuildTestHistory();
        }

        private void BuildCurrentTest() 
        {
            String test = String.Empty;

            StationData.NozzleSet noz = _stationData.Nozzles;
            StationData.Test ct;
            // ct is null once CurrentTest runs past the list, after the last test or when there
            // are none; the labels then show dashes.
            if( _stationData.CurrentTest < _stationData.Tests.Count ) {
                ct = _stationData.Tests[_stationData.CurrentTest];
            } else {
                ct = null;
            }

            lblTestNoz1.SuspendLayout();
            // NozzleSet is indexed 1 to 5, while Test.Nozzles is indexed 0 to 4.
            lblTestNoz1.Text = noz[1].Rate.HasValue
                        ? noz[1].Rate.ToString() + " mm/hr"
                        : "-";
            lblTestNoz1.Text += ((noz[1].Serial != String.Empty) ? " (" + noz[1].Serial + ")" : "");
            if (ct != null) {
                // Grey text marks nozzles not used by the current test. The green background
                // follows IsOpen, whether or not the nozzle is in the test.
                lblTestNoz1.ForeColor = ct.Nozzles[0] ? SystemColors.ControlText : SystemColors.GrayText;
            } else {
                lblTestNoz1.ForeColor = SystemColors.ControlText;
            }
            lblTestNoz1.BackColor = (noz[1].IsOpen ? Color.PaleGreen : SystemColors.Control);
            lblTestNoz1.ResumeLayout();

            lblTestNoz2.SuspendLayout();
            lblTestNoz2.Text = noz[2].Rate.HasValue
                        ? noz[2].Rate.ToString() + " mm/hr"
                        : "-";
            lblTestNoz2.Text += ((noz[2].Serial != String.Empty) ? " (" + noz[2].Serial + ")" : "");
            if (ct != null) {
                lblTestNoz2.ForeColor = ct.Nozzles[1] ? SystemColors.ControlText : SystemColors.GrayText;
            } else {
                lblTestNoz2.ForeColor = SystemColors.ControlText;
            }
            lblTestNoz2.BackColor = (noz[2].IsOpen ? Color.PaleGreen : SystemColors.Control);
            lblTestNoz2.ResumeLayout();

            lblTestNoz3.SuspendLayout();
            lblTestNoz3.Text = noz[3].Rate.HasValue
                        ? noz[3].Rate.ToString() + " mm/hr"
                        : "-";
            lblTestNoz3.Text += ((noz[3].Serial != String.Empty) ? " (" + noz[3].Serial + ")" : "");
            if (ct != null) {
                lblTestNoz3.ForeColor = ct.Nozzles[2] ? SystemColors.ControlText : SystemColors.GrayText;
            } else {
                lblTestNoz3.ForeColor = SystemColors.ControlText;
            }
            lblTestNoz3.BackColor = (noz[3].IsOpen ? Color.PaleGreen : SystemColors.Control);
            lblTestNoz3.ResumeLayout();

            lblTestNoz4.SuspendLayout();
            lblTestNoz4.Text = noz[4].Rate.HasValue
                        ? noz[4].Rate.ToString() + " mm/hr"
                        : "-";
            lblTestNoz4.Text += ((noz[4].Serial != String.Empty) ? " (" + noz[4].Serial + ")" : "");
            if (ct != null) {
                lblTestNoz4.ForeColor = ct.Nozzles[3] ? SystemColors.ControlText : SystemColors.GrayText;
            } else {
                lblTestNoz4.ForeColor = SystemColors.ControlText;
            }
            lblTestNoz4.BackColor = (noz[4].IsOpen ? Color.PaleGreen : SystemColors.Control);
            lblTestNoz4.ResumeLayout();

            lblTestNoz5.SuspendLayout();
            lblTestNoz5.Text = noz[5].Rate.HasValue
                        ? noz[5].Rate.ToString() + " mm/hr"
                        : "-";
            lblTestNoz5.Text += ((noz[5].Serial != String.Empty) ? " (" + noz[5].Serial + ")" : "");
            if (ct != null) {
                lblTestNoz5.ForeColor = ct.Nozzles[4] ? SystemColors.ControlText : SystemColors.GrayText;
            } else {
                lblTestNoz5.ForeColor = SystemColors.ControlText;
            }
            lblTestNoz5.BackColor = (noz[5].IsOpen ? Color.PaleGreen : SystemColors.Control);
            lblTestNoz5.ResumeLayout();

            // determine tolerance band
            float lowestTolerance = float.MaxValue;
            if( ct != null ) {
                foreach( TolerancePoint p in _stationData.Model.Tolerances ) {
                    if( ct.Rate >= p.Lower && ct.Rate <= p.Upper
                        && p.Tolerance < lowestTolerance ) 
                    {
                        lowestTolerance = p.Tolerance;
                    }
                }
                // A rate outside every band has no tolerance, as the test is judged.
                if( lowestTolerance == float.MaxValue ) lowestTolerance = 0;

                if( _stationData.Model.Bucket != null ) {
                    float lowerTip, upperTip;
                    // Tolerance is a fraction of the theoretical tips. For example, 100 tips at
                    // 0.02 gives "98.0 - 102.0".
                    lowerTip = _stationData.Model.Bucket.TheoreticalTips * (1 - lowestTolerance);
                    upperTip = _stationData.Model.Bucket.TheoreticalTips * (1 + lowestTolerance);
                    lblTestTipRange.Text = String.Format("{0:F1} - {1:F1}", lowerTip, upperTip);
                }
            } else {
                lblTestTipRange.Text = "- - -";
            }

            // expected rate
            if( ct != null ) {
                lblTestRateExpect.Text = ct.Rate.ToString() + " mm/hr";
            } else {
                lblTestRateExpect.Text = "-";
            }

            // measured rate
            lblTestRateMeasure.Text = _stationData.MeasuredRate.ToString("0.##") + " mm/hr";

            // Convert.ToInt32 throws on NaN, so a percentage that is not yet known shows as 0.
            pbTestDispensed.Value = float.IsNaN(_stationData.PercentComplete) ? 0
                : Convert.ToInt32(_stationData.PercentComplete);

            // tip counters
            lblTestCountLeft.Text = _stationData.TipCount[0].ToString();
            lblTestCountRight.Text = _stationData.TipCount[1].ToString();

            // station as it reports itself
            lblStationInfo.Text = String.Format("Station {0}   v{1}   Load cell {2}   Cycle: {3}",
                new String(_stationData.StationSerial).TrimEnd('\0'), _stationData.StationVersion,
                new String(_stationData.LoadCellSerial).TrimEnd('\0'), _stationData.CycleState);

            // status output
            lock( _stationData.OutputStream_lock ) {
                // The lines are joined under the lock shared with the writer. The text box is
                // filled after the lock is released.
                test = String.Join(Environment.NewLine, _stationData.OutputStream.ToArray());
            }
            rtbTestOutput.SuspendLayout();
            rtbTestOutput.Text = test;
            rtbTestOutput.ResumeLayout();

            // output colour
            rtbTestOutput.BackColor = _stationData.OutputColour;
        }

        private void BuildTestOverview() {
            int completedIters = 0;
            int endHour, endMins;
            bool started = false, finished = false;
            float totalTime = 0;

            lvTestList.SuspendLayout();
            lvTestList.Items.Clear();
            for( int i = 0; i < _stationData.Tests.Count; i++ ) {
                StationData.Test t = _stationData.Tests[i];
                StringBuilder str = new StringBuilder().Append(t.Iterations);
                str.Append(" x ").Append(t.Rate).Append(" mm/hr");

                float areaCatchCm2 = 3.14159f * _stationData.Model.CatchSize.Diameter
                    * _stationData.Model.CatchSize.Diameter / 4 / 100;
                float timeTaken;
                // A catch area of 1 or less gives no estimate, which keeps a zero or missing
                // diameter out of the division.
                if( areaCatchCm2 > 1 ) {
                    // Hours for one iteration: 653 divided by catch area times rate in tenths,
                    // plus 30 s. For example, diameter 200 gives area 314.159, so at 100 mm/hr it
                    // is 653 / 3141.59 + 0.0083 ≈ 0.216 h.
                    timeTaken = 653 / (areaCatchCm2 * t.Rate/10) + (30f/3600);
                } else {
                    timeTaken = 0;
                }

                // Image 0 marks the running test and image 1 a finished one. During run-in,
                // finished tests are added without an image.
                if( i == _stationData.CurrentTest && !_stationData.TestCompleted ) {
                    completedIters += _stationData.CurrentIteration;
                    str.AppendFormat("... ({0}/{1})", _stationData.CurrentIteration, t.Iterations);
                    lvTestList.Items.Add(str.ToString(), 0);
                    // The remaining iterations of the current test count in full. The running
                    // iteration adds only its unfinished share, and only once an iteration has
                    // started.
                    totalTime += timeTaken * (t.Iterations - _stationData.CurrentIteration);

                    float percent = float.IsNaN(_stationData.PercentComplete) ? 0
                        : Convert.ToInt32(_stationData.PercentComplete);
                    if( _stationData.CurrentIteration != 0 ) {
                        totalTime += timeTaken * (100 - percent) / 100;
                    }
                    if( _stationData.ProcessRunning ) {
                        started = true;
                    }
                } else if( (i < _stationData.CurrentTest) || ((i == _stationData.CurrentTest) && (_stationData.TestCompleted)) ) {
                    completedIters += t.Iterations;
                    if( _stationData.RunIn ) {
                        lvTestList.Items.Add(str.ToString());
                    } else {
                        lvTestList.Items.Add(str.ToString(), 1);
                    }
                    finished = true;
                } else {
                    lvTestList.Items.Add(str.ToString());
                    totalTime += timeTaken * t.Iterations;
                }

                // ensure current test is visible
                if(i == _stationData.CurrentTest ) {
                    // Item index equals test index here, because one item is added per test and
                    // "No tests defined." is added only after the loop.
                    lvTestList.Items[i].EnsureVisible();
                }
            }

            float now = DateTime.Now.TimeOfDay.Hours * 60 + DateTime.Now.Minute;
            // This is the minutes since midnight at the estimated end, wrapped at 1440. For
            // example, at 23:30 with 1.5 h left: (1410 + 90) % 1440 = 60, which gives 01:00.
            float workADay = (now + (60 * totalTime)) % 1440;
            endHour = (int)(workADay / 60);
            endMins = (int)(workADay % 60);

            if( _stationData.RunIn ) {
                columnHeader1.Text = String.Format("Tests : 'Run in' selected - {0} tips", _stationData.RunInCount);
            } else if( _stationData.Tests.Count == 0 ) {
                lvTestList.Items.Add("No tests defined.");
                columnHeader1.Text = "Tests";
            } else if( _stationData.ButtonState == 0 && (totalTime < 0.01f || (finished && !started)) ) {
                columnHeader1.Text = "Tests";
            } else if( _stationData.ButtonState == 0 ) {
                columnHeader1.Text = String.Format("Tests : Will take approximately {0:0.0} hours", totalTime);
            } else if( _stationData.ButtonState == 1 ) {
                // This shows a 12-hour clock: hours 13 to 23 drop 12, and hour 12 and later take
                // "pm".
                columnHeader1.Text = String.Format("Tests : Will finish at approximately {0:00}:{1:00}{2}m ({3:0.0} hours to go)",
                    endHour > 12 ? endHour - 12 : endHour, endMins, endHour < 12 ? 'a' : 'p', totalTime);
            } else if( _stationData.ButtonState == 2 ) {
                columnHeader1.Text = "Tests";
            }

            lvTestList.ResumeLayout();

            pbTestListProgress.SuspendLayout();
            if( !_stationData.RunIn ) {
                // The maximum is one more than the iteration total, so only TestCompleted fills
                // the bar; completedIters alone stops one short.
                if( pbTestListProgress.Maximum != _stationData.TotalIterations + 1 ) {
                    pbTestListProgress.Value = 0;
                    pbTestListProgress.Maximum = _stationData.TotalIterations + 1;
                }
                
                pbTestListProgress.Value = _stationData.TestCompleted ? pbTestListProgress.Maximum : completedIters;
            } else {
                // Run-in progress follows the left tip count against RunInCount; once the count
                // passes it, the bar stays full.
                if( _stationData.TipCount[0] > _stationData.RunInCount ) {
                    pbTestListProgress.Value = pbTestListProgress.Maximum;
                } else {
                    pbTestListProgress.Maximum = _stationData.RunInCount;
                    pbTestListProgress.Value = _stationData.TipCount[0];
                }
            }
            pbTestListProgress.ResumeLayout();

            // When a run completes, the control returns to idle: ButtonState 0 and the buttons
            // show their start captions.
            if( _stationData.TestCompleted ) {
                _stationData.ButtonState = 0;
                btnStart.Text = "Start";
                btnWetOnly.Text = "Wet Only";
                btnSetup.Enabled = true;
            }

            // Both abort handlers leave Start disabled. The buttons come back only here, once the
            // process reports it has stopped.
            if( !_stationData.ProcessRunning && _stationData.ButtonState == 0 ) {
                if( !btnStart.Enabled ) btnStart.Enabled = true;
                if( !btnWetOnly.Enabled ) btnWetOnly.Enabled = true;
            }
        }

        private void BuildTestHistory() {
            dgvHistory.SuspendLayout();

            // The table is rebuilt from scratch on every history update.
            dtHistory.Clear();
            for( int i = 0; i < _stationData.History.Count; i++ ) {
                StationData.TestHistory history = _stationData.History[i];

                DataRow newRow = dtHistory.NewRow();

                // test details
                newRow["Test"] = history.DatabaseID.ToString();
                newRow["Rate"] = history.ExpectedRate.ToString();
                newRow["AvgRate"] = history.MeasureRate >= 0 ? history.MeasureRate.ToString("0.##") : String.Empty;

                // test records
                for( int k = 0; k < history.Iterations; k++ ) {
                    string index = "Test" + (k + 1).ToString();
                    string result = string.Empty;
                    // Negative counts mark an unrecorded iteration. Only when both switches are
                    // negative is the cell left empty.
                    int tips = Math.Max(history.TipCounts[k, 0], history.TipCounts[k, 1]);
                    if( tips >= 0 ) {
                        // Both switch counts appear as "left / right" only outside run-in and when
                        // both reed switches are tested; otherwise the higher count is shown.
                        if( !_stationData.RunIn && _stationData.TestBothReedSwitches ) {
                            result = string.Format("{0:D1} / {1:D1}", history.TipCounts[k, 0], history.TipCounts[k, 1]);
                        } else {
                            result = tips.ToString();
                        }
                    }
                    newRow[index] = result;
                }

                // test averages
                newRow["Average"] = ((history.TipAverage >= 0) ? history.TipAverage.ToString("0.#") : String.Empty);
                // TipDeviation is shown as a magnitude with a sign set by comparing the mean with
                // the theoretical tips. With no bucket the sign is always "+".
                if( _stationData.Model.Bucket == null || history.TipAverage >= _stationData.Model.Bucket.TheoreticalTips ) {
                    newRow["Deviation"] = ((history.TipDeviation >= 0) ? "+" + history.TipDeviation.ToString("0.#") : String.Empty);
                } else {
                    newRow["Deviation"] = ((history.TipDeviation >= 0) ? "-" + history.TipDeviation.ToString("0.#") : String.Empty);
                }

                // add to history
                dtHistory.Rows.Add(newRow);
            }
            dgvHistory.ResumeLayout();
        }

        private void BuildUnitDetails() {
            // UNIT TYPE DETAILS
            lblUnitModel.Text = _stationData.Model.Name;

            if( _stationData.Model.Bucket != null ) {
                lblUnitBucket.Text = _stationData.Model.Bucket.ToString();
                lblUnitCapTheo.Text = string.Format("{0:F2} mL", _stationData.Model.Bucket.TheoreticalCapacity);
                lblUnitCapPrac.Text = _stationData.Model.Bucket.PracticalCapacity.ToString() + " mL";
                lblUnitTipsTheo.Text = string.Format("{0:F1}", _stationData.Model.Bucket.TheoreticalTips);

            } else {
                lblUnitBucket.Text = "No Bucket";
                lblUnitCapTheo.Text = "- - -";
                lblUnitCapPrac.Text = "- - -";
                lblUnitTipsTheo.Text = "- - -";
            }

            lblUnitSerial.Text = _stationData.Model.Serial;
            lblUnitCatch.Text = _stationData.Model.CatchSize.ToString();
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            CalibSetUp setup = new CalibSetUp(_stationData);
            if( setup.ShowDialog() == System.Windows.Forms.DialogResult.OK ) {
                // update test data
                StationData newSetup = setup.StationDetails;
                // Fields are copied onto the existing StationData rather than replacing it,
                // because the station control and these event subscriptions hold that object.
                _stationData.AutoPDF = newSetup.AutoPDF;
                _stationData.AutoPrint = newSetup.AutoPrint;
                _stationData.Model = newSetup.Model;
                _stationData.Nozzles = newSetup.Nozzles;
                _stationData.TestBothReedSwitches = newSetup.TestBothReedSwitches;
                _stationData.Tests = newSetup.Tests;
                // A new setup restarts from the first test and clears the completed flag before
                // the three updates redraw everything.
                _stationData.CurrentTest = 0;
                _stationData.TestCompleted = false;
                _stationData.TriggerUnitDataUpdate();
                _stationData.TriggerTestListUpdate();
                _stationData.TriggerTestProgressUpdate();
            }
            setup.Dispose();
        }
        
        // control buttons
        private void btnStart_Click(object sender, EventArgs e)
        {
            if( _stationData.ButtonState == 1 ) { // start -> abort
                // ButtonState is set before the call, so any update raised during the abort or
                // start already sees the new state.
                _stationData.ButtonState = 0;
                _stationCtrl.AbortProcess();

                btnStart.Text = "Start";
                btnSetup.Enabled = true;
                btnWetOnly.Enabled = true;
                // Start stays disabled after an abort until BuildTestOverview sees the process
                // stopped.
                btnStart.Enabled = false;
            } else {                              // wait -> start
                _stationData.ButtonState = 1;
                _stationCtrl.StartProcess();

                btnSetup.Enabled = false;
                btnStart.Text = "Abort";
                btnWetOnly.Enabled = false;
            }
        }

        private void btnWetOnly_Click(object sender, EventArgs e)
        {
            if( _stationData.ButtonState == 2 ) { // start -> abort
                _stationData.ButtonState = 0;
                _stationCtrl.AbortProcess();

                btnWetOnly.Text = "Wet Only";
                btnSetup.Enabled = true;
                // As with Start, both buttons wait for BuildTestOverview to re-enable them once
                // the process has stopped.
                btnStart.Enabled = false;
                btnWetOnly.Enabled = false;
            } else {                              // wait -> start
                _stationData.ButtonState = 2;
                _stationCtrl.StartWetting();
                
                btnSetup.Enabled = false;
                btnWetOnly.Text = "Abort";
                btnStart.Enabled = false;
                
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.ListViewItem listViewItem1 = new System.Windows.Forms.ListViewItem("5 x 100 mm/hr", 1);
            System.Windows.Forms.ListViewItem listViewItem2 = new System.Windows.Forms.ListViewItem("5 x 200 mm/hr... (2/5)", 0);
            System.Windows.Forms.ListViewItem listViewItem3 = new System.Windows.Forms.ListViewItem("5 x 300 mm/hr");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StationUI));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.dgvHistory = new System.Windows.Forms.DataGridView();
            this.dsStation = new System.Data.DataSet();
            this.dtHistory = new System.Data.DataTable();
            this.dcHistoryTestID = new System.Data.DataColumn();
            this.dataColumn2 = new System.Data.DataColumn();
            this.dataColumn3 = new System.Data.DataColumn();
            this.dataColumn4 = new System.Data.DataColumn();
            this.dataColumn5 = new System.Data.DataColumn();
            this.dataColumn6 = new System.Data.DataColumn();
            this.dataColumn7 = new System.Data.DataColumn();
            this.dataColumn8 = new System.Data.DataColumn();
            this.dataColumn9 = new System.Data.DataColumn();
            this.dataColumn10 = new System.Data.DataColumn();
            this.dataColumn11 = new System.Data.DataColumn();
            this.dataColumn12 = new System.Data.DataColumn();
            this.dataColumn13 = new System.Data.DataColumn();
            this.dataColumn1 = new System.Data.DataColumn();
            this.dataColumn14 = new System.Data.DataColumn();
            this.dataColumn15 = new System.Data.DataColumn();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lblUnitTipsTheo = new System.Windows.Forms.Label();
            this.lblUnitCapPrac = new System.Windows.Forms.Label();
            this.lblUnitCapTheo = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblUnitCatch = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblUnitSerial = new System.Windows.Forms.Label();
            this.lblUnitBucket = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblUnitModel = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pbTestListProgress = new System.Windows.Forms.ProgressBar();
            this.lvTestList = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.ilTestOverview = new System.Windows.Forms.ImageList(this.components);
            this.btnSetup = new System.Windows.Forms.Button();
            this.btnWetOnly = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.lblTestCountLeft = new System.Windows.Forms.Label();
            this.lblTestCountRight = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.lblReedSw2 = new System.Windows.Forms.Label();
            this.lblReedSw1 = new System.Windows.Forms.Label();
            this.lblTipCount = new System.Windows.Forms.Label();
            this.rtbTestOutput = new System.Windows.Forms.RichTextBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.pbTestDispensed = new System.Windows.Forms.ProgressBar();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.lblTestTipRange = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.lblTestNoz5 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.lblTestNoz4 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.lblTestNoz3 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.lblTestNoz2 = new System.Windows.Forms.Label();
            this.lblTestNoz1 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.lblTestRateMeasure = new System.Windows.Forms.Label();
            this.lblTestRateExpect = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.lblHeader = new System.Windows.Forms.Label();
            this.lblStationInfo = new System.Windows.Forms.Label();
            this.testDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rateDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AvgRate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test1DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test2DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test3DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test4DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test5DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test6DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test7DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test8DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test9DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.test10DataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.averageDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.deviationDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvHistory)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsStation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtHistory)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox8.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.dgvHistory);
            this.groupBox1.Location = new System.Drawing.Point(10, 411);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(10);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(908, 166);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Test History";
            // 
            // dgvHistory
            // 
            this.dgvHistory.AllowUserToAddRows = false;
            this.dgvHistory.AllowUserToDeleteRows = false;
            this.dgvHistory.AutoGenerateColumns = false;
            this.dgvHistory.ColumnHeadersHeight = 26;
            this.dgvHistory.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dgvHistory.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.testDataGridViewTextBoxColumn,
            this.rateDataGridViewTextBoxColumn,
            this.AvgRate,
            this.test1DataGridViewTextBoxColumn,
            this.test2DataGridViewTextBoxColumn,
            this.test3DataGridViewTextBoxColumn,
            this.test4DataGridViewTextBoxColumn,
            this.test5DataGridViewTextBoxColumn,
            this.test6DataGridViewTextBoxColumn,
            this.test7DataGridViewTextBoxColumn,
            this.test8DataGridViewTextBoxColumn,
            this.test9DataGridViewTextBoxColumn,
            this.test10DataGridViewTextBoxColumn,
            this.averageDataGridViewTextBoxColumn,
            this.deviationDataGridViewTextBoxColumn});
            this.dgvHistory.DataMember = "dtHistory";
            this.dgvHistory.DataSource = this.dsStation;
            this.dgvHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvHistory.Location = new System.Drawing.Point(3, 16);
            this.dgvHistory.Name = "dgvHistory";
            this.dgvHistory.RowHeadersVisible = false;
            this.dgvHistory.Size = new System.Drawing.Size(902, 147);
            this.dgvHistory.TabIndex = 0;
            // 
            // dsStation
            // 
            this.dsStation.DataSetName = "NewDataSet";
            this.dsStation.Tables.AddRange(new System.Data.DataTable[] {
            this.dtHistory});
            // 
            // dtHistory
            // 
            this.dtHistory.Columns.AddRange(new System.Data.DataColumn[] {
            this.dcHistoryTestID,
            this.dataColumn2,
            this.dataColumn3,
            this.dataColumn4,
            this.dataColumn5,
            this.dataColumn6,
            this.dataColumn7,
            this.dataColumn8,
            this.dataColumn9,
            this.dataColumn10,
            this.dataColumn11,
            this.dataColumn12,
            this.dataColumn13,
            this.dataColumn1,
            this.dataColumn14,
            this.dataColumn15});
            this.dtHistory.TableName = "dtHistory";
            // 
            // dcHistoryTestID
            // 
            this.dcHistoryTestID.Caption = "Test";
            this.dcHistoryTestID.ColumnName = "Test";
            // 
            // dataColumn2
            // 
            this.dataColumn2.ColumnName = "Rate";
            // 
            // dataColumn3
            // 
            this.dataColumn3.ColumnName = "Test1";
            // 
            // dataColumn4
            // 
            this.dataColumn4.ColumnName = "Test2";
            // 
            // dataColumn5
            // 
            this.dataColumn5.ColumnName = "Test3";
            // 
            // dataColumn6
            // 
            this.dataColumn6.ColumnName = "Test4";
            // 
            // dataColumn7
            // 
            this.dataColumn7.ColumnName = "Test5";
            // 
            // dataColumn8
            // 
            this.dataColumn8.ColumnName = "Test6";
            // 
            // dataColumn9
            // 
            this.dataColumn9.ColumnName = "Test7";
            // 
            // dataColumn10
            // 
            this.dataColumn10.ColumnName = "Test8";
            // 
            // dataColumn11
            // 
            this.dataColumn11.ColumnName = "Test9";
            // 
            // dataColumn12
            // 
            this.dataColumn12.ColumnName = "Test10";
            // 
            // dataColumn13
            // 
            this.dataColumn13.ColumnName = "Average";
            // 
            // dataColumn1
            // 
            this.dataColumn1.ColumnName = "Deviation";
            // 
            // dataColumn14
            // 
            this.dataColumn14.ColumnName = "Spread";
            // 
            // dataColumn15
            // 
            this.dataColumn15.Caption = "AvgRate";
            this.dataColumn15.ColumnName = "AvgRate";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.SystemColors.Control;
            this.groupBox2.Controls.Add(this.lblUnitTipsTheo);
            this.groupBox2.Controls.Add(this.lblUnitCapPrac);
            this.groupBox2.Controls.Add(this.lblUnitCapTheo);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.lblUnitCatch);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.lblUnitSerial);
            this.groupBox2.Controls.Add(this.lblUnitBucket);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.lblUnitModel);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new System.Drawing.Point(10, 60);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(10);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(5);
            this.groupBox2.Size = new System.Drawing.Size(441, 164);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Unit Details";
            // 
            // lblUnitTipsTheo
            // 
            this.lblUnitTipsTheo.AutoSize = true;
            this.lblUnitTipsTheo.Location = new System.Drawing.Point(166, 128);
            this.lblUnitTipsTheo.Name = "lblUnitTipsTheo";
            this.lblUnitTipsTheo.Size = new System.Drawing.Size(27, 13);
            this.lblUnitTipsTheo.TabIndex = 13;
            this.lblUnitTipsTheo.Text = "N/A";
            // 
            // lblUnitCapPrac
            // 
            this.lblUnitCapPrac.AutoSize = true;
            this.lblUnitCapPrac.Location = new System.Drawing.Point(166, 113);
            this.lblUnitCapPrac.Name = "lblUnitCapPrac";
            this.lblUnitCapPrac.Size = new System.Drawing.Size(27, 13);
            this.lblUnitCapPrac.TabIndex = 12;
            this.lblUnitCapPrac.Text = "N/A";
            // 
            // lblUnitCapTheo
            // 
            this.lblUnitCapTheo.AutoSize = true;
            this.lblUnitCapTheo.Location = new System.Drawing.Point(166, 98);
            this.lblUnitCapTheo.Name = "lblUnitCapTheo";
            this.lblUnitCapTheo.Size = new System.Drawing.Size(27, 13);
            this.lblUnitCapTheo.TabIndex = 11;
            this.lblUnitCapTheo.Text = "N/A";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(88, 128);
            this.label11.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(72, 13);
            this.label11.TabIndex = 10;
            this.label11.Text = "Tips (Theory):";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(59, 113);
            this.label10.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(101, 13);
            this.label10.TabIndex = 9;
            this.label10.Text = "Capacity (Practical):";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(67, 98);
            this.label9.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(93, 13);
            this.label9.TabIndex = 8;
            this.label9.Text = "Capacity (Theory):";
            // 
            // lblUnitCatch
            // 
            this.lblUnitCatch.AutoSize = true;
            this.lblUnitCatch.Location = new System.Drawing.Point(166, 84);
            this.lblUnitCatch.Name = "lblUnitCatch";
            this.lblUnitCatch.Size = new System.Drawing.Size(27, 13);
            this.lblUnitCatch.TabIndex = 7;
            this.lblUnitCatch.Text = "N/A";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(122, 84);
            this.label7.Margin = new System.Windows.Forms.Padding(3, 8, 3, 1);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(38, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "Catch:";
            // 
            // lblUnitSerial
            // 
            this.lblUnitSerial.AutoSize = true;
            this.lblUnitSerial.Location = new System.Drawing.Point(166, 62);
            this.lblUnitSerial.Name = "lblUnitSerial";
            this.lblUnitSerial.Size = new System.Drawing.Size(27, 13);
            this.lblUnitSerial.TabIndex = 5;
            this.lblUnitSerial.Text = "N/A";
            // 
            // lblUnitBucket
            // 
            this.lblUnitBucket.AutoSize = true;
            this.lblUnitBucket.Location = new System.Drawing.Point(166, 47);
            this.lblUnitBucket.Name = "lblUnitBucket";
            this.lblUnitBucket.Size = new System.Drawing.Size(27, 13);
            this.lblUnitBucket.TabIndex = 4;
            this.lblUnitBucket.Text = "N/A";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(114, 62);
            this.label4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(46, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Serial #:";
            // 
            // lblUnitModel
            // 
            this.lblUnitModel.AutoSize = true;
            this.lblUnitModel.Location = new System.Drawing.Point(166, 32);
            this.lblUnitModel.Name = "lblUnitModel";
            this.lblUnitModel.Size = new System.Drawing.Size(27, 13);
            this.lblUnitModel.TabIndex = 2;
            this.lblUnitModel.Text = "N/A";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(116, 47);
            this.label2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(44, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Bucket:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(121, 32);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Model:";
            // 
            // groupBox3
            // 
            this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox3.Controls.Add(this.pbTestListProgress);
            this.groupBox3.Controls.Add(this.lvTestList);
            this.groupBox3.Controls.Add(this.btnSetup);
            this.groupBox3.Controls.Add(this.btnWetOnly);
            this.groupBox3.Controls.Add(this.btnStart);
            this.groupBox3.Location = new System.Drawing.Point(484, 60);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(10);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(8);
            this.groupBox3.Size = new System.Drawing.Size(434, 164);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Test Overview and Control";
            // 
            // pbTestListProgress
            // 
            this.pbTestListProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbTestListProgress.Location = new System.Drawing.Point(13, 130);
            this.pbTestListProgress.Name = "pbTestListProgress";
            this.pbTestListProgress.Size = new System.Drawing.Size(410, 23);
            this.pbTestListProgress.TabIndex = 4;
            this.pbTestListProgress.Value = 50;
            // 
            // lvTestList
            // 
            this.lvTestList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvTestList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            listViewItem1.StateImageIndex = 0;
            listViewItem2.StateImageIndex = 0;
            listViewItem3.StateImageIndex = 0;
            this.lvTestList.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            listViewItem1,
            listViewItem2,
            listViewItem3});
            this.lvTestList.LargeImageList = this.ilTestOverview;
            this.lvTestList.Location = new System.Drawing.Point(13, 21);
            this.lvTestList.Margin = new System.Windows.Forms.Padding(5);
            this.lvTestList.Name = "lvTestList";
            this.lvTestList.Size = new System.Drawing.Size(327, 101);
            this.lvTestList.SmallImageList = this.ilTestOverview;
            this.lvTestList.TabIndex = 3;
            this.lvTestList.UseCompatibleStateImageBehavior = false;
            this.lvTestList.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Tests";
            this.columnHeader1.Width = 301;
            // 
            // ilTestOverview
            // 
            this.ilTestOverview.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTestOverview.ImageStream")));
            this.ilTestOverview.TransparentColor = System.Drawing.Color.Transparent;
            this.ilTestOverview.Images.SetKeyName(0, "RunCrop.png");
            this.ilTestOverview.Images.SetKeyName(1, "ValidateCrop.png");
            // 
            // btnSetup
            // 
            this.btnSetup.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetup.Location = new System.Drawing.Point(348, 99);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new System.Drawing.Size(75, 23);
            this.btnSetup.TabIndex = 2;
            this.btnSetup.Text = "Setup...";
            this.btnSetup.UseVisualStyleBackColor = true;
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            // 
            // btnWetOnly
            // 
            this.btnWetOnly.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnWetOnly.Location = new System.Drawing.Point(348, 50);
            this.btnWetOnly.Name = "btnWetOnly";
            this.btnWetOnly.Size = new System.Drawing.Size(75, 23);
            this.btnWetOnly.TabIndex = 1;
            this.btnWetOnly.Tag = "";
            this.btnWetOnly.Text = "Wet Only";
            this.btnWetOnly.UseVisualStyleBackColor = true;
            this.btnWetOnly.Click += new System.EventHandler(this.btnWetOnly_Click);
            // 
            // btnStart
            // 
            this.btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnStart.Location = new System.Drawing.Point(348, 21);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(75, 23);
            this.btnStart.TabIndex = 0;
            this.btnStart.Tag = "";
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // lblTestCountLeft
            // 
            this.lblTestCountLeft.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTestCountLeft.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTestCountLeft.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestCountLeft.Location = new System.Drawing.Point(740, 34);
            this.lblTestCountLeft.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.lblTestCountLeft.Name = "lblTestCountLeft";
            this.lblTestCountLeft.Size = new System.Drawing.Size(80, 30);
            this.lblTestCountLeft.TabIndex = 0;
            this.lblTestCountLeft.Text = "0";
            this.lblTestCountLeft.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblTestCountRight
            // 
            this.lblTestCountRight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTestCountRight.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblTestCountRight.Font = new System.Drawing.Font("Microsoft Sans Serif", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestCountRight.Location = new System.Drawing.Point(822, 34);
            this.lblTestCountRight.Margin = new System.Windows.Forms.Padding(1, 0, 3, 0);
            this.lblTestCountRight.Name = "lblTestCountRight";
            this.lblTestCountRight.Size = new System.Drawing.Size(80, 30);
            this.lblTestCountRight.TabIndex = 1;
            this.lblTestCountRight.Text = "0";
            this.lblTestCountRight.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.lblReedSw2);
            this.groupBox4.Controls.Add(this.lblReedSw1);
            this.groupBox4.Controls.Add(this.lblTipCount);
            this.groupBox4.Controls.Add(this.rtbTestOutput);
            this.groupBox4.Controls.Add(this.groupBox8);
            this.groupBox4.Controls.Add(this.groupBox7);
            this.groupBox4.Controls.Add(this.groupBox6);
            this.groupBox4.Controls.Add(this.groupBox5);
            this.groupBox4.Controls.Add(this.lblTestCountRight);
            this.groupBox4.Controls.Add(this.lblTestCountLeft);
            this.groupBox4.Location = new System.Drawing.Point(10, 244);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(10);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(908, 147);
            this.groupBox4.TabIndex = 3;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Current Test";
            // 
            // lblReedSw2
            // 
            this.lblReedSw2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblReedSw2.AutoSize = true;
            this.lblReedSw2.Location = new System.Drawing.Point(828, 16);
            this.lblReedSw2.Name = "lblReedSw2";
            this.lblReedSw2.Size = new System.Drawing.Size(67, 13);
            this.lblReedSw2.TabIndex = 21;
            this.lblReedSw2.Text = "Reed Sw #2";
            this.lblReedSw2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblReedSw1
            // 
            this.lblReedSw1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblReedSw1.AutoSize = true;
            this.lblReedSw1.Location = new System.Drawing.Point(746, 16);
            this.lblReedSw1.Name = "lblReedSw1";
            this.lblReedSw1.Size = new System.Drawing.Size(67, 13);
            this.lblReedSw1.TabIndex = 20;
            this.lblReedSw1.Text = "Reed Sw #1";
            this.lblReedSw1.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // lblTipCount
            // 
            this.lblTipCount.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTipCount.AutoSize = true;
            this.lblTipCount.Location = new System.Drawing.Point(793, 0);
            this.lblTipCount.Name = "lblTipCount";
            this.lblTipCount.Size = new System.Drawing.Size(53, 13);
            this.lblTipCount.TabIndex = 19;
            this.lblTipCount.Text = "Tip Count";
            this.lblTipCount.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // rtbTestOutput
            // 
            this.rtbTestOutput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.rtbTestOutput.Location = new System.Drawing.Point(382, 80);
            this.rtbTestOutput.Name = "rtbTestOutput";
            this.rtbTestOutput.Size = new System.Drawing.Size(520, 46);
            this.rtbTestOutput.TabIndex = 18;
            this.rtbTestOutput.Text = "Waiting to begin test...";
            // 
            // groupBox8
            // 
            this.groupBox8.Controls.Add(this.pbTestDispensed);
            this.groupBox8.Location = new System.Drawing.Point(382, 26);
            this.groupBox8.Name = "groupBox8";
            this.groupBox8.Size = new System.Drawing.Size(237, 42);
            this.groupBox8.TabIndex = 17;
            this.groupBox8.TabStop = false;
            this.groupBox8.Text = "Dispensed";
            // 
            // pbTestDispensed
            // 
            this.pbTestDispensed.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbTestDispensed.Location = new System.Drawing.Point(6, 19);
            this.pbTestDispensed.Name = "pbTestDispensed";
            this.pbTestDispensed.Size = new System.Drawing.Size(225, 17);
            this.pbTestDispensed.TabIndex = 0;
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.lblTestTipRange);
            this.groupBox7.Location = new System.Drawing.Point(208, 26);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(168, 42);
            this.groupBox7.TabIndex = 16;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Tip Range";
            // 
            // lblTestTipRange
            // 
            this.lblTestTipRange.Location = new System.Drawing.Point(34, 19);
            this.lblTestTipRange.Name = "lblTestTipRange";
            this.lblTestTipRange.Size = new System.Drawing.Size(100, 13);
            this.lblTestTipRange.TabIndex = 0;
            this.lblTestTipRange.Text = "101.8 - 105.0";
            this.lblTestTipRange.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.label17);
            this.groupBox6.Controls.Add(this.label18);
            this.groupBox6.Controls.Add(this.lblTestNoz5);
            this.groupBox6.Controls.Add(this.label19);
            this.groupBox6.Controls.Add(this.lblTestNoz4);
            this.groupBox6.Controls.Add(this.label20);
            this.groupBox6.Controls.Add(this.lblTestNoz3);
            this.groupBox6.Controls.Add(this.label21);
            this.groupBox6.Controls.Add(this.lblTestNoz2);
            this.groupBox6.Controls.Add(this.lblTestNoz1);
            this.groupBox6.Location = new System.Drawing.Point(12, 26);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(190, 100);
            this.groupBox6.TabIndex = 15;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Used Nozzles";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(15, 17);
            this.label17.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(16, 13);
            this.label17.TabIndex = 3;
            this.label17.Text = "1:";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(15, 32);
            this.label18.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(16, 13);
            this.label18.TabIndex = 4;
            this.label18.Text = "2:";
            // 
            // lblTestNoz5
            // 
            this.lblTestNoz5.BackColor = System.Drawing.SystemColors.Control;
            this.lblTestNoz5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTestNoz5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTestNoz5.Location = new System.Drawing.Point(37, 77);
            this.lblTestNoz5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestNoz5.Name = "lblTestNoz5";
            this.lblTestNoz5.Size = new System.Drawing.Size(120, 13);
            this.lblTestNoz5.TabIndex = 12;
            this.lblTestNoz5.Text = "-";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(15, 47);
            this.label19.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(16, 13);
            this.label19.TabIndex = 5;
            this.label19.Text = "3:";
            // 
            // lblTestNoz4
            // 
            this.lblTestNoz4.BackColor = System.Drawing.SystemColors.Control;
            this.lblTestNoz4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTestNoz4.Location = new System.Drawing.Point(37, 62);
            this.lblTestNoz4.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestNoz4.Name = "lblTestNoz4";
            this.lblTestNoz4.Size = new System.Drawing.Size(120, 13);
            this.lblTestNoz4.TabIndex = 11;
            this.lblTestNoz4.Text = "-";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(15, 62);
            this.label20.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(16, 13);
            this.label20.TabIndex = 6;
            this.label20.Text = "4:";
            // 
            // lblTestNoz3
            // 
            this.lblTestNoz3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblTestNoz3.Location = new System.Drawing.Point(37, 47);
            this.lblTestNoz3.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestNoz3.Name = "lblTestNoz3";
            this.lblTestNoz3.Size = new System.Drawing.Size(120, 13);
            this.lblTestNoz3.TabIndex = 10;
            this.lblTestNoz3.Text = "-";
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(15, 77);
            this.label21.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(16, 13);
            this.label21.TabIndex = 7;
            this.label21.Text = "5:";
            // 
            // lblTestNoz2
            // 
            this.lblTestNoz2.Location = new System.Drawing.Point(37, 32);
            this.lblTestNoz2.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestNoz2.Name = "lblTestNoz2";
            this.lblTestNoz2.Size = new System.Drawing.Size(120, 13);
            this.lblTestNoz2.TabIndex = 9;
            this.lblTestNoz2.Text = "-";
            // 
            // lblTestNoz1
            // 
            this.lblTestNoz1.Location = new System.Drawing.Point(37, 17);
            this.lblTestNoz1.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestNoz1.Name = "lblTestNoz1";
            this.lblTestNoz1.Size = new System.Drawing.Size(120, 13);
            this.lblTestNoz1.TabIndex = 8;
            this.lblTestNoz1.Text = "-";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.lblTestRateMeasure);
            this.groupBox5.Controls.Add(this.lblTestRateExpect);
            this.groupBox5.Controls.Add(this.label28);
            this.groupBox5.Controls.Add(this.label27);
            this.groupBox5.Location = new System.Drawing.Point(208, 74);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(168, 52);
            this.groupBox5.TabIndex = 14;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Total Nozzle Rate";
            // 
            // lblTestRateMeasure
            // 
            this.lblTestRateMeasure.AutoSize = true;
            this.lblTestRateMeasure.Location = new System.Drawing.Point(75, 32);
            this.lblTestRateMeasure.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestRateMeasure.Name = "lblTestRateMeasure";
            this.lblTestRateMeasure.Size = new System.Drawing.Size(64, 13);
            this.lblTestRateMeasure.TabIndex = 16;
            this.lblTestRateMeasure.Text = "1024 mm/hr";
            // 
            // lblTestRateExpect
            // 
            this.lblTestRateExpect.AutoSize = true;
            this.lblTestRateExpect.Location = new System.Drawing.Point(75, 17);
            this.lblTestRateExpect.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.lblTestRateExpect.Name = "lblTestRateExpect";
            this.lblTestRateExpect.Size = new System.Drawing.Size(58, 13);
            this.lblTestRateExpect.TabIndex = 15;
            this.lblTestRateExpect.Text = "575 mm/hr";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(12, 32);
            this.label28.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(57, 13);
            this.label28.TabIndex = 14;
            this.label28.Text = "Measured:";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(14, 17);
            this.label27.Margin = new System.Windows.Forms.Padding(3, 1, 3, 1);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(55, 13);
            this.label27.TabIndex = 13;
            this.label27.Text = "Expected:";
            // 
            // lblHeader
            // 
            this.lblHeader.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.lblHeader.Font = new System.Drawing.Font("Calibri", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblHeader.Location = new System.Drawing.Point(404, 18);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(120, 25);
            this.lblHeader.TabIndex = 4;
            this.lblHeader.Text = "01 Right";
            this.lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblStationInfo
            // 
            this.lblStationInfo.AutoSize = true;
            this.lblStationInfo.Location = new System.Drawing.Point(10, 44);
            this.lblStationInfo.Name = "lblStationInfo";
            this.lblStationInfo.Size = new System.Drawing.Size(0, 13);
            this.lblStationInfo.TabIndex = 5;
            // 
            // testDataGridViewTextBoxColumn
            // 
            this.testDataGridViewTextBoxColumn.DataPropertyName = "Test";
            this.testDataGridViewTextBoxColumn.HeaderText = "Test";
            this.testDataGridViewTextBoxColumn.Name = "testDataGridViewTextBoxColumn";
            this.testDataGridViewTextBoxColumn.Visible = false;
            // 
            // rateDataGridViewTextBoxColumn
            // 
            this.rateDataGridViewTextBoxColumn.DataPropertyName = "Rate";
            this.rateDataGridViewTextBoxColumn.HeaderText = "Rate (mm/hr)";
            this.rateDataGridViewTextBoxColumn.Name = "rateDataGridViewTextBoxColumn";
            this.rateDataGridViewTextBoxColumn.Width = 80;
            // 
            // AvgRate
            // 
            this.AvgRate.DataPropertyName = "AvgRate";
            this.AvgRate.HeaderText = "Avg Rate";
            this.AvgRate.Name = "AvgRate";
            this.AvgRate.Width = 60;
            // 
            // test1DataGridViewTextBoxColumn
            // 
            this.test1DataGridViewTextBoxColumn.DataPropertyName = "Test1";
            this.test1DataGridViewTextBoxColumn.HeaderText = "Test 1";
            this.test1DataGridViewTextBoxColumn.Name = "test1DataGridViewTextBoxColumn";
            this.test1DataGridViewTextBoxColumn.Width = 60;
            // 
            // test2DataGridViewTextBoxColumn
            // 
            this.test2DataGridViewTextBoxColumn.DataPropertyName = "Test2";
            this.test2DataGridViewTextBoxColumn.HeaderText = "Test 2";
            this.test2DataGridViewTextBoxColumn.Name = "test2DataGridViewTextBoxColumn";
            this.test2DataGridViewTextBoxColumn.Width = 60;
            // 
            // test3DataGridViewTextBoxColumn
            // 
            this.test3DataGridViewTextBoxColumn.DataPropertyName = "Test3";
            this.test3DataGridViewTextBoxColumn.HeaderText = "Test 3";
            this.test3DataGridViewTextBoxColumn.Name = "test3DataGridViewTextBoxColumn";
            this.test3DataGridViewTextBoxColumn.Width = 60;
            // 
            // test4DataGridViewTextBoxColumn
            // 
            this.test4DataGridViewTextBoxColumn.DataPropertyName = "Test4";
            this.test4DataGridViewTextBoxColumn.HeaderText = "Test 4";
            this.test4DataGridViewTextBoxColumn.Name = "test4DataGridViewTextBoxColumn";
            this.test4DataGridViewTextBoxColumn.Width = 60;
            // 
            // test5DataGridViewTextBoxColumn
            // 
            this.test5DataGridViewTextBoxColumn.DataPropertyName = "Test5";
            this.test5DataGridViewTextBoxColumn.HeaderText = "Test 5";
            this.test5DataGridViewTextBoxColumn.Name = "test5DataGridViewTextBoxColumn";
            this.test5DataGridViewTextBoxColumn.Width = 60;
            // 
            // test6DataGridViewTextBoxColumn
            // 
            this.test6DataGridViewTextBoxColumn.DataPropertyName = "Test6";
            this.test6DataGridViewTextBoxColumn.HeaderText = "Test 6";
            this.test6DataGridViewTextBoxColumn.Name = "test6DataGridViewTextBoxColumn";
            this.test6DataGridViewTextBoxColumn.Width = 60;
            // 
            // test7DataGridViewTextBoxColumn
            // 
            this.test7DataGridViewTextBoxColumn.DataPropertyName = "Test7";
            this.test7DataGridViewTextBoxColumn.HeaderText = "Test 7";
            this.test7DataGridViewTextBoxColumn.Name = "test7DataGridViewTextBoxColumn";
            this.test7DataGridViewTextBoxColumn.Width = 60;
            // 
            // test8DataGridViewTextBoxColumn
            // 
            this.test8DataGridViewTextBoxColumn.DataPropertyName = "Test8";
            this.test8DataGridViewTextBoxColumn.HeaderText = "Test 8";
            this.test8DataGridViewTextBoxColumn.Name = "test8DataGridViewTextBoxColumn";
            this.test8DataGridViewTextBoxColumn.Width = 60;
            // 
            // test9DataGridViewTextBoxColumn
            // 
            this.test9DataGridViewTextBoxColumn.DataPropertyName = "Test9";
            this.test9DataGridViewTextBoxColumn.HeaderText = "Test 9";
            this.test9DataGridViewTextBoxColumn.Name = "test9DataGridViewTextBoxColumn";
            this.test9DataGridViewTextBoxColumn.Width = 60;
            // 
            // test10DataGridViewTextBoxColumn
            // 
            this.test10DataGridViewTextBoxColumn.DataPropertyName = "Test10";
            this.test10DataGridViewTextBoxColumn.HeaderText = "Test 10";
            this.test10DataGridViewTextBoxColumn.Name = "test10DataGridViewTextBoxColumn";
            this.test10DataGridViewTextBoxColumn.Width = 60;
            // 
            // averageDataGridViewTextBoxColumn
            // 
            this.averageDataGridViewTextBoxColumn.DataPropertyName = "Average";
            this.averageDataGridViewTextBoxColumn.HeaderText = "Mean (tips)";
            this.averageDataGridViewTextBoxColumn.Name = "averageDataGridViewTextBoxColumn";
            this.averageDataGridViewTextBoxColumn.Width = 75;
            // 
            // deviationDataGridViewTextBoxColumn
            // 
            this.deviationDataGridViewTextBoxColumn.DataPropertyName = "Deviation";
            this.deviationDataGridViewTextBoxColumn.HeaderText = "Deviation (tips)";
            this.deviationDataGridViewTextBoxColumn.Name = "deviationDataGridViewTextBoxColumn";
            this.deviationDataGridViewTextBoxColumn.Width = 90;
            // 
            // StationUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblStationInfo);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "StationUI";
            this.Size = new System.Drawing.Size(928, 587);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgvHistory)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dsStation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtHistory)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox8.ResumeLayout(false);
            this.groupBox7.ResumeLayout(false);
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
