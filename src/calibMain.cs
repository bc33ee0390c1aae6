/*
 * Shows the units in a tree, each with a Left and a Right station control, and keeps a round-robin
 * Modbus poll running over one shared comms interface. The constructor builds the tree and its
 * station controls, then a static poll table with two messages per unit; Load opens the port if
 * one is configured and queues the first poll. Each received or failed message queues the next
 * poll, so polling runs as a chain driven by comms events, and per-unit flags cut a silent unit
 * down to its coil read. Two timers refresh the tree icons: one flashes stations flagged with
 * errors, the other shows each unit's comms state. On application exit the port is closed, every
 * station is told to stop, and the UI thread waits for the port to report closed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using JaldaTix.Properties;
using System.Linq;

namespace JaldaTix
{
    public partial class CalibMain : UserControl
    {
        /// <summary>
        /// Flipped on every flasher tick; picks between the repair and blank icon and between the
        /// two tick intervals.
        /// </summary>
        private bool _flashState;

        /// <summary>
        /// These fields are static, so every instance of the control shares one interface, one poll
        /// table and one poll position.
        /// </summary>
        private static IMODBUS IComms = MODBUS.Instance;
        /// <summary>
        /// Laid out unit by unit: entry (addr-1)*2 is the unit's coil read and the next entry its
        /// register read. With 3 units, index 4 is unit 3's coil read.
        /// </summary>
        protected static ModbusMessage[] _PollMessageArray;
        /// <summary>
        /// Next table entry to queue; it is only read and advanced under _pollMessageLock, since
        /// both comms events and Load reach IComms_AddPollingMsg.
        /// </summary>
        private static int _PollMessageArrayIndex = 0;
        private static readonly object _pollMessageLock = new object();
        private static bool StationsDisposed = false;

        const int POLL_MESSAGES_PER_UNIT = 2;
        /// <summary>
        /// One flag per unit, indexed by address minus one. While true, the unit's register read is
        /// skipped and its coil read is sent with LimitTX set.
        /// </summary>
        private static bool[] _PollLimitRetry;
        public bool[] LimitRetryList
        {
            get
            {
                return _PollLimitRetry;
            }
        }

        private CalibReports _reportInstance;
        public CalibReports ReportInstance
        {
            get
            {
                return _reportInstance;
            }
            // The setter passes the new instance down to every station control in the tree.
            set
            {
                _reportInstance = value;
                if(tvUnitList != null)
                {
                    // The overview and spacer nodes have no children, so the inner loop only
                    // reaches station nodes, whose Tag holds a StationCtrl.
                    foreach(TreeNode n in tvUnitList.Nodes)
                    {
                        foreach(TreeNode m in n.Nodes)
                        {
                            ((StationCtrl)m.Tag).ReportInstance = value;
                        }
                    }
                }
            }
        }

        internal static readonly object UnitStateFileLock = new object();

        public CalibMain()
        {
            this.SuspendLayout();
            InitializeComponent();
            
            // The tree must be filled before Nodes[2] is selected below, so this needs at least
            // one configured unit.
            Init_UnitCtrls();
            Init_Modbus();

            tvUnitList.ExpandAll();
            stnOverview.Visible = false;
            // Nodes[2] is unit 01; BeforeSelect cancels a unit node and selects its Left station
            // instead.
            tvUnitList.SelectedNode = tvUnitList.Nodes[2];
            this.ResumeLayout();

            Application.ApplicationExit += Application_ApplicationExit;
        }

        /// <summary>
        /// Handle the closing of the application gracefully
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_ApplicationExit(object sender, EventArgs e)
        {
            //Close the serial port down.
            //This stops all serial comms, should speed up closing the application.
            IComms.SetPortState(SetSerialPortState.Close);

            //Instruct the station controls to terminate tasks.
            foreach(TreeNode n in tvUnitList.Nodes)
            {
                // Each unit node holds a Left and a Right station; both are told the application
                // is exiting.
                foreach(TreeNode m in n.Nodes)
                {
                    ((StationCtrl)m.Tag).ApplicationExiting();
                }
            }

            //Wait for the serial port to be closed.
            while(IComms.PortState != SerialPortState.Closed)
            {
                // Blocks the UI thread in 100 ms steps with no timeout until the interface reports
                // the port closed.
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Takes the thread list as object so it matches a ParameterizedThreadStart; it joins each
        /// thread in turn, then marks the stations disposed and exits the application.
        /// </summary>
        private void ApplicationExit_WaitForThreads(object threads)
        {
            foreach(Thread t in (List<Thread>)threads)
            {
                t.Join();
            }
            StationsDisposed = true;
            Application.Exit();
        }

        /// <summary>
        /// Setup the modbus interface stuff.
        /// - Event handlers
        /// - Polling message construction.
        /// </summary>
        private void Init_Modbus()
        {
            IComms.ReceivedMessage += IComms_ReceivedMessage;
            IComms.FailedMessage += IComms_FailedMessage;

            // Two entries per unit, filled in address order by the loop below.
            _PollMessageArray = new ModbusMessage[JaldaTix.Properties.Settings.Default.NumberOfUnits * POLL_MESSAGES_PER_UNIT];
            for (var addr = 1; addr <= JaldaTix.Properties.Settings.Default.NumberOfUnits; addr++)
            {
                ModbusMessage m;

                //Read Coils (internal status bits, 01 command).
                m = new ModbusMessage();
                m.UnitAddress = (byte)addr;
                m.MessageType = 1;
                m.StartMemory = 0;
                m.NumberOfValues = 50; //only the first 50 bits, we don't know about the rest, so no point trying.
                _PollMessageArray[(addr - 1) * POLL_MESSAGES_PER_UNIT] = m;

                //Read YC switch values.
                m = new ModbusMessage();
                m.UnitAddress = (byte)addr;
                m.MessageType = 3; //YC is a 16-bit register.
                m.StartMemory = 0; //memory address 0 > YC1
                // Reads 100 consecutive 16-bit registers starting at address 0.
                m.NumberOfValues = 100;
                _PollMessageArray[(addr - 1) * POLL_MESSAGES_PER_UNIT + 1] = m;
            }

            // Every unit starts limited, so until it first answers only its coil read is polled.
            _PollLimitRetry = new bool[JaldaTix.Properties.Settings.Default.NumberOfUnits];
            for(int i = 0; i < _PollLimitRetry.Length; i++)
            {
                _PollLimitRetry[i] = true;
            }
        }

        /// <summary>
        /// Create the node setup for the tree list, and create the relevant controls.
        /// </summary>
        private void Init_UnitCtrls()
        {
            // The root order is fixed: index 0 is the overview, index 1 an empty spacer, index 2
            // onward the units. The select, flash and comms handlers all rely on these indexes.
            TreeNode n = new TreeNode();
            n.Name = "overview";
            n.Text = "All Stations";
            tvUnitList.Nodes.Add(n);
            TreeNode spacer = new TreeNode();
            spacer.Name = "spacer1";
            spacer.Text = string.Empty;
            tvUnitList.Nodes.Add(spacer);
            

            for ( int stationAddress = 1;
                stationAddress <= JaldaTix.Properties.Settings.Default.NumberOfUnits;
                stationAddress++ )
            {
                TreeNode nStation = new TreeNode();
                // Address 7 gives the name "addr07" and the text "07".
                nStation.Name = string.Format("addr{0:D2}", stationAddress);
                nStation.Text = string.Format("{0:D2}", stationAddress);
                nStation.ImageIndex = (int)StationStatusIcons.N_A;
                nStation.NodeFont = new System.Drawing.Font(tvUnitList.Font, System.Drawing.FontStyle.Bold);
                
                TreeNode nLHSStation = new TreeNode();
                nLHSStation.Name = nStation.Name + "Left";
                nLHSStation.Text = "Left";
                // Both sides of a unit use the same Modbus address and differ only by side; each
                // is also registered with the overview panel.
                StationCtrl ctrlLHS = new StationCtrl((byte)stationAddress, StationSide.Left);
                ctrlLHS.Data.StationStatusUpdated += StationStatusUpdated;
                nLHSStation.Tag = ctrlLHS;
                stnOverview.AddStation(ctrlLHS.Data);
                nLHSStation.ImageIndex = (int)StationStatusIcons.N_A;
                nStation.Nodes.Add(nLHSStation);
                
                TreeNode nRHSStation = new TreeNode();
                nRHSStation.Name = nStation.Name + "Right";
                nRHSStation.Text = "Right";
                StationCtrl ctrlRHS = new StationCtrl((byte)stationAddress, StationSide.Right);
                ctrlRHS.Data.StationStatusUpdated += StationStatusUpdated;
                nRHSStation.Tag = ctrlRHS;
                stnOverview.AddStation(ctrlRHS.Data);
                nRHSStation.ImageIndex = (int)StationStatusIcons.N_A;
                nStation.Nodes.Add(nRHSStation);

                tvUnitList.Nodes.Add(nStation);
            }
        }

        private void CalibMain_Load(object sender, EventArgs e)
        {
            // A port name of "Close" leaves the port closed, but the first poll is queued either
            // way.
            if (Settings.Default.Global_PortName != "Close")
            {
                IComms.SetPortName(Settings.Default.Global_PortName, SetSerialPortState.Open);
            }
            IComms_AddPollingMsg();
        }

        private void CalibMain_Resize(object sender, EventArgs e)
        {
        }

        private void IComms_FailedMessage(object sender, FailedMessageArgs e)
        {
            // The unit only falls back to limited polling when the interface reports that the
            // failed message was removed; the next poll is queued in every case so the chain keeps
            // going.
            if (e.FailedMessage.MessageRemoved)
            {
                _PollLimitRetry[e.FailedMessage.UnitAddress - 1] = true;
            }
            IComms_AddPollingMsg();
        }

        private void IComms_AddPollingMsg()
        {
            lock (_pollMessageLock)
            {
                // A poll is only added while at most one message is waiting, so polls never pile
                // up; if more are queued, nothing is added and the chain resumes on a later event.
                if (IComms.TXMessageCount <= 1)
                {
                    // Entry index divided by 2 gives the unit, the remainder gives the message
                    // kind (0 coil read, 1 register read).
                    bool addrRetryLimit = _PollLimitRetry[_PollMessageArrayIndex / POLL_MESSAGES_PER_UNIT];
                    int unitMessageIndex = _PollMessageArrayIndex % POLL_MESSAGES_PER_UNIT;
                    // For a limited unit the register read is skipped by jumping to the next
                    // unit's coil read. With 3 units, index 3 (unit 2's register read) moves to 4;
                    // index 5 moves to 6 and wraps to 0.
                    if(addrRetryLimit && (unitMessageIndex != 0))
                    {
                        //Skip messages of this type - due to limits.
                        _PollMessageArrayIndex += (POLL_MESSAGES_PER_UNIT - unitMessageIndex);
                        if(_PollMessageArrayIndex >= _PollMessageArray.Length)
                        {
                            _PollMessageArrayIndex = 0;
                        }
                        // The next unit's message goes with that unit's own limit.
                        addrRetryLimit = _PollLimitRetry[_PollMessageArrayIndex / POLL_MESSAGES_PER_UNIT];
                    }

                    // A clone is queued and LimitTX is set on it, not on the stored table entry.
                    ModbusMessage msg = (ModbusMessage)(_PollMessageArray[_PollMessageArrayIndex].Clone());
                    msg.LimitTX = addrRetryLimit;
                    IComms.AddMessage(msg);
                    _PollMessageArrayIndex++;
                    if (_PollMessageArrayIndex >= _PollMessageArray.Length)
                    {
                        _PollMessageArrayIndex = 0;
                    }
                }
            }

        }

        private void IComms_ReceivedMessage(object sender, ReceivedMessageArgs e)
        {
            // Any reply lifts the unit's limit, so both of its messages are polled from the next
            // round on.
            _PollLimitRetry[e.ReceivedMessage.UnitAddress - 1] = false;
            IComms_AddPollingMsg();
        }

        private void StationStatusUpdated(object sender, StationData.StationDataUpdatedArgs e)
        {
            
        }

        private void tvUnitList_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Level above 0 is a station node. Selecting it clears its error flag and resets its
            // icon, so the flasher stops flashing it.
            if(0 < e.Node.Level)
            {
                //Station node is selected.
                ((StationCtrl)e.Node.Tag).Data.FlagError = false;
                e.Node.ImageIndex = (int)StationStatusIcons.N_A;
                e.Node.SelectedImageIndex = (int)StationStatusIcons.N_A;
                stationCtrl.LoadStationControl((StationCtrl)e.Node.Tag);
                stationCtrl.Visible = true;
                stnOverview.Visible = false;
                return;
            }
            // Only the first root node, the overview, switches to the overview panel; the spacer
            // and unit nodes never get here because BeforeSelect cancels them.
            if((0 == e.Node.Level) && (0 == e.Node.Index))
            {
                //Overview node is selected.
                stnOverview.Visible = true;
                stationCtrl.Visible = false;
            }
        }

        private void tvUnitList_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            // Every collapse is cancelled, so the tree stays fully expanded as ExpandAll left it.
            e.Cancel = true;
        }

        /// <summary>
        /// Prevent some nodes from being selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvUnitList_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode n = e.Node;
            if (0 == n.Level)
            {
                // Index 1 is the spacer and 2 onward are units; both are cancelled, and for a unit
                // the selection moves to its Left station instead.
                if(0 < n.Index)
                {
                    //Just the overview node may be selected.
                    e.Cancel = true;
                }
                if(1 < n.Index)
                {
                    //Select the first station of the unit instead.
                    tvUnitList.SelectedNode = n.FirstNode;
                }
            }
        }

        /// <summary>
        /// Flash faulty nodes in the tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrFlasher_Tick(object sender, EventArgs e)
        {
            tvUnitList.SuspendLayout();
            foreach (TreeNode n in tvUnitList.Nodes)
            {
                // Skips the overview and spacer; only stations with FlagError alternate icons,
                // others keep theirs.
                if(1 < n.Index)
                {
                    //Flash errors.
                    if (((StationCtrl)n.Nodes[0].Tag).Data.FlagError)
                    {
                        n.Nodes[0].ImageIndex = (_flashState) ? (int)StationStatusIcons.Repair : (int)StationStatusIcons.N_A;
                        n.Nodes[0].SelectedImageIndex = (_flashState) ? (int)StationStatusIcons.Repair : (int)StationStatusIcons.N_A;
                    }
                    if (((StationCtrl)n.Nodes[1].Tag).Data.FlagError)
                    {
                        n.Nodes[1].ImageIndex = (_flashState) ? (int)StationStatusIcons.Repair : (int)StationStatusIcons.N_A;
                        n.Nodes[1].SelectedImageIndex = (_flashState) ? (int)StationStatusIcons.Repair : (int)StationStatusIcons.N_A;
                    }
                }
            }
            tvUnitList.ResumeLayout();

            // The interval is chosen before the toggle: a tick that shows the repair icon waits
            // 1750 ms and a tick that shows the blank icon waits 750 ms, so the repair icon stays
            // visible longer.
            tmrFlasher.Interval = (_flashState) ? 1750 : 750;
            _flashState = !_flashState;
        }

        /// <summary>
        /// Change the unit icons according to comms status.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tmrCommsUpdate_Tick(object sender, EventArgs e)
        {
            tvUnitList.SuspendLayout();
            foreach (TreeNode n in tvUnitList.Nodes)
            {
                // The unit node's icon is taken from its Left station alone.
                if(1 < n.Index)
                {
                    //Get comms state - only need one station's state as both sides share the unit.
                    //Station > Unit.
                    if (StationData.CommsStates.ok != ((StationCtrl)n.Nodes[0].Tag).Data.CommsStatus)
                    {
                        n.ImageIndex = (int)StationStatusIcons.Failed; //not ok
                    }
                    else
                    {
                        n.ImageIndex = (int)StationStatusIcons.Active; //ok
                    }
                }
            }
            tvUnitList.ResumeLayout();
        }
    }
}
