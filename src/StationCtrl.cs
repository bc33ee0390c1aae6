/*
 * Drives one side of a station over a shared MODBUS link: it queues coil and register writes,
 * decodes the replies addressed to its unit into the shared StationData, and runs calibration
 * tests or a wetting cycle on a worker thread. The comms events decode replies on their own thread
 * and signal two AutoResetEvents, and the worker thread waits on those while polling Data for
 * cycle state, error state, tip counts and nozzle selection. A run starts with StartProcess or
 * StartWetting, which must come before AbortProcess because both create the
 * CancellationTokenSource that every wait loop checks. Each finished test is written to the test
 * database, and the run may end by printing or saving a PDF report. Progress text lives in a
 * three-line Data.OutputStream, which is always changed under Data.OutputStream_lock.
 */
using System;
using System.Data.OleDb;
using System.Text;
using System.Threading;
using System.Xml;

namespace JaldaTix
{
    public class StationCtrl
    {
        #region Initialisation

        /// <summary>
        /// One comms object shared by every StationCtrl, so each instance receives every reply and
        /// failure on the link and must filter by its own address.
        /// </summary>
        private static IMODBUS IComms = MODBUS.Instance;
        /// <summary>
        /// Base path for the saved unit state. The unit address and side are appended to it, so
        /// each station side reads and writes its own file.
        /// </summary>
        private static string _stateFile = FormMain.AppDataLoc + @"\Unit";
        /// <summary>
        /// Set by the register decoder when the nozzle-number register arrives.
        /// Process_SelectNozzles waits on it so that it can recheck the read-back values as soon as
        /// a reply lands.
        /// </summary>
        private AutoResetEvent _nozNumReader = new AutoResetEvent(false);
        /// <summary>
        /// Set whenever a cycle-state or error-state register is decoded. The wait loops use
        /// WaitOne with a timeout, so a missed signal only delays them until the next poll and does
        /// not block them.
        /// </summary>
        private AutoResetEvent _arstState = new AutoResetEvent(false);
        /// <summary>
        /// Three lines that Process_Abort copies into the output stream. Each abort cause fills
        /// them in before it cancels the token, so the user sees why the run stopped.
        /// </summary>
        private String[] _abortText = new string[] { string.Empty, string.Empty, string.Empty };

        /// <summary>
        /// Last value read for each coil, where null means the read threw or the station answered
        /// with an exception code 0x04.
        /// </summary>
        private bool?
            rtuFillRead,
            rtuBreatheRead,
            rtuNzl1Read,
            rtuNzl2Read,
            rtuNzl3Read,
            rtuNzl4Read,
            rtuNzl5Read;

        /// <summary>
        /// Worker thread running Process_Run or RunWettingCycleOnly. A new one is created on each
        /// start.
        /// </summary>
        private Thread _process;
        /// <summary>
        /// Cancellation source for the current run. It stays null until StartProcess or
        /// StartWetting first runs, and every abort path calls Cancel on it.
        /// </summary>
        private CancellationTokenSource _canceller;

        /// <summary>
        /// State shared with the rest of the application. The decoders write to it from the comms
        /// thread while the worker thread reads it.
        /// </summary>
        public StationData Data { get; set; }

        /// <summary>
        /// Report engine used only when AutoPrint is on. If it is left null the print call throws,
        /// Process_AutoPrint catches that and the run reports a failed auto-print.
        /// </summary>
        public CalibReports ReportInstance { get; set; }

        /// <summary>
        /// Builds the station state, picks a model, restores any saved state and subscribes to the
        /// comms events. It sends no messages, so Data only fills with station values once replies
        /// to other requests arrive.
        /// </summary>
        public StationCtrl(byte Address, StationSide Side)
        {
            Data = new StationData();
            Data.Address = Address;
            Data.Side = Side;

            // The default model wins. Otherwise the first listed model is used, and with no models
            // at all Data.Model stays as StationData set it.
            if (FormMain.TbrgModels.DefaultModel != null)
                Data.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
            else if (FormMain.TbrgModels.Models.Count > 0)
                Data.Model = FormMain.TbrgModels.Models[0].ToSelectModel();

            // The path is the base plus the address and the side's enum name. For example, address
            // 2 on the Left side uses the base path followed by 2Left. ApplicationExiting saves to
            // the same path.
            Data.Load(_stateFile + Data.Address.ToString() + Data.Side.ToString());

            // The handlers are attached to the shared singleton and are never detached in the
            // shown code, so the object stays reachable for as long as the comms object is.
            IComms.ReceivedMessage += new ReceivedMessage_Handler(IComms_ReceivedMessage);
            IComms.FailedMessage += new FailedMessage_Handler(IComms_FailedMessage);
        }

        /// <summary>
        /// Cancels a run only if one has ever been started, because _canceller is null before then,
        /// and then saves the state to the file the constructor loaded.
        /// </summary>
        public void ApplicationExiting()
        {
            if (_canceller != null) AbortProcess();
            Data.Save(_stateFile + Data.Address.ToString() + Data.Side.ToString());
        }

        /// <summary>
        /// Writes a minimal UTF-8 XML file holding only a UnitStateInfo root with a
        /// FileInfo/FileVersion element. Any existing file at that path is overwritten.
        /// </summary>
        private void CurrentState_CreateStateFile(String File)
        {
            XmlTextWriter currentStateFileWriter = new XmlTextWriter(File, Encoding.UTF8);
            currentStateFileWriter.Formatting = Formatting.Indented;
            currentStateFileWriter.WriteStartDocument();
            currentStateFileWriter.WriteStartElement("UnitStateInfo");
            //Set up the file versioning first
            currentStateFileWriter.WriteStartElement("FileInfo");
            currentStateFileWriter.WriteStartElement("FileVersion");
            currentStateFileWriter.WriteString("1.0b");
            currentStateFileWriter.WriteEndElement();
            currentStateFileWriter.WriteEndElement();
            currentStateFileWriter.WriteEndElement();  //End Header
            currentStateFileWriter.WriteEndDocument(); //End Document
            currentStateFileWriter.Flush();
            currentStateFileWriter.Close();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles messages to this unit that the comms layer gave up on or throttled. Messages for
        /// other addresses are ignored.
        /// </summary>
        private void IComms_FailedMessage(object sender, FailedMessageArgs e)
        {
            if (e.FailedMessage.UnitAddress == Data.Address)
            {
                // Only a removed message that was not throttled is logged, so LimitTX failures
                // mark comms as lost without filling the log.
                if (e.FailedMessage.MessageRemoved && !e.FailedMessage.LimitTX)
                    Logger.Log(String.Format("Message failed. No response from station {0}.", Data.Address));

                // Either condition flags lost comms. It is cleared only when
                // IComms_ReceivedMessage next gets any reply from this address.
                if (e.FailedMessage.MessageRemoved || e.FailedMessage.LimitTX)
                    Data.CommsStatus = StationData.CommsStates.lostComms;
            }
        }

        /// <summary>
        /// Sends each reply for this address to a decoder by function code. The 0x8x and 0x90 codes
        /// are exception replies, grouped as coil or register exceptions.
        /// </summary>
        private void IComms_ReceivedMessage(object sender, ReceivedMessageArgs e)
        {
            ModbusMessage message = e.ReceivedMessage;
            if (message.UnitAddress == Data.Address)
            {
                switch (message.MessageType)
                {
                    case 0x01:
                        Decode_0x01_ReadCoils(message);
                        break;
                    case 0x03:
                        Decode_0x03_ReadRegisters(message);
                        break;
                    case 0x0F:
                        Decode_0x0F_WriteMultipleCoils(message);
                        break;
                    case 0x10:
                        Decode_0x10_WriteMultipleRegisters(message);
                        break;
                    case 0x81:
                    case 0x85:
                    case 0x8F:
                        Decode_0x81_85_8F_CoilException(message);
                        break;
                    case 0x83:
                    case 0x86:
                    case 0x90:
                        Decode_0x83_86_90_RegisterException(message);
                        break;
                }
                // Comms are marked OK after any reply from this address, including exception
                // replies and function codes that no case handles.
                Data.CommsStatus = StationData.CommsStates.ok;
            }
        }

        #endregion

        #region Decorders

        /// <summary>
        /// Maps a coil-read reply onto the fill, breathe and five nozzle coil fields. The position
        /// is the value's offset within the reply minus 30 on the Left side or 38 on the other
        /// side, so offsets 30 to 36 on the left, or 38 to 44 on the right, land in cases 0 to 6.
        /// Values outside those offsets fall through the switch.
        /// </summary>
        private void Decode_0x01_ReadCoils(ModbusMessage Message)
        {
            int PlcMemory = 0;
            bool? result = null;
            // The end address is computed in ushort, so StartMemory plus NumberOfValues wraps past
            // 65535.
            ushort max = (ushort)(Message.StartMemory + Message.NumberOfValues);
            int coilPos = 0;

            for (int addr = Message.StartMemory; addr < max; addr++)
            {
                PlcMemory = addr - Message.StartMemory;
                try
                {
                    // A missing index or a value that cannot convert to bool throws. The throw is
                    // turned into null, so the coil reads as unknown.
                    result = Convert.ToBoolean(Message.Data[PlcMemory]);
                }
                catch (Exception)
                {
                    result = null;
                }

                if (Data.Side == StationSide.Left)
                    coilPos = PlcMemory - 30;
                else
                    coilPos = PlcMemory - 38;

                switch (coilPos)
                {
                    case 0:
                        rtuFillRead = result;
                        break;
                    case 1:
                        rtuBreatheRead = result;
                        break;
                    case 2:
                        rtuNzl1Read = result;
                        // Nozzle coils map onto Nozzles[1] to Nozzles[5]. A null read counts as
                        // closed, while the raw field keeps the null.
                        Data.Nozzles[1].IsOpen = result ??  false;
                        break;
                    case 3:
                        rtuNzl2Read = result;
                        Data.Nozzles[2].IsOpen = result ?? false;
                        break;
                    case 4:
                        rtuNzl3Read = result;
                        Data.Nozzles[3].IsOpen = result ?? false;
                        break;
                    case 5:
                        rtuNzl4Read = result;
                        Data.Nozzles[4].IsOpen = result ?? false;
                        break;
                    case 6:
                        rtuNzl5Read = result;
                        Data.Nozzles[5].IsOpen = result ?? false;
                        break;
                }
            }
        }

        /// <summary>
        /// Decodes register replies as 32-bit floats, one float per pair of registers, and copies
        /// them into Data by position. A progress update is raised once at the end if any
        /// progress-related value changed.
        /// </summary>
        private void Decode_0x03_ReadRegisters(ModbusMessage Message)
        {
            int PlcMemory = 0;
            float? result = null;
            byte[] resultBytes = new byte[4];
            ushort max = (ushort)(Message.StartMemory + Message.NumberOfValues);
            int registerPos = 0;
            bool refreshProgress = false;

            // Steps by 2 because each float spans two registers. Data[PlcMemory] and
            // Data[PlcMemory + 1] are the low and high halves of the float.
            for (int addr = Message.StartMemory; addr < max; addr += 2)
            {
                PlcMemory = addr - Message.StartMemory;
                try
                {
                    // The buffer is recreated on every pass, so a failed copy leaves zeros rather
                    // than the previous float's bytes. The serial-character cases read these bytes
                    // even when the conversion failed.
                    resultBytes = new byte[4];
                    ((byte[])Message.Data[PlcMemory]).CopyTo(resultBytes, 0);
                    ((byte[])Message.Data[(PlcMemory + 1)]).CopyTo(resultBytes, 2);
                    // The bytes are decoded in machine byte order. Data[PlcMemory] fills bytes 0
                    // and 1, and Data[PlcMemory + 1] fills bytes 2 and 3.
                    result = BitConverter.ToSingle(resultBytes, 0);
                }
                catch (Exception)
                {
                    result = null;
                }

                // Positions are register addresses, so a reply that starts past 0 lands right.
                if (Data.Side == StationSide.Left)
                    registerPos = addr;
                else
                    registerPos = addr - 40;

                // Each case is the register offset of one value on the station's side. For
                // example, a Right-side reply starting at 40 gives addr 44 and position 4, which
                // is the cycle state.
                switch (registerPos)
                {
                    case 0:
                        try
                        { Data.TipCount[0] = Convert.ToInt16(result); }
                        catch (Exception)
                        { Data.TipCount[0] = -1; }
                        // Tip counts go through Convert.ToInt16 from a boxed float. A null value
                        // converts to 0, and a value outside the Int16 range throws and is stored
                        // as -1.
                        refreshProgress = true;
                        break;
                    case 2:
                        try
                        { Data.TipCount[1] = Convert.ToInt16(result); }
                        catch (Exception)
                        { Data.TipCount[1] = -1; }
                        refreshProgress = true;
                        break;
                    case 4:
                        // The float is converted to an int and cast to the enum. A null value
                        // gives 0, and an unlisted number is kept as is, so later switches on
                        // CycleState take their default branch.
                        Data.CycleState = (StationData.CycleStates)Convert.ToInt32(result);
                        // Wakes any loop waiting on a cycle or error change. Error states signal
                        // the same event as cycle states.
                        _arstState.Set();
                        refreshProgress = true;
                        break;
                    case 6:
                        Data.ErrorState = (StationData.StationErrorState)Convert.ToInt32(result);
                        _arstState.Set();
                        break;
                    case 8:
                        // A null read leaves CurrentNozzle and the event alone, so
                        // Process_SelectNozzles keeps waiting and resends its write rather than
                        // accepting a bad value.
                        if (result == null) break;
                        try
                        { Data.CurrentNozzle = (int)result; }
                        catch (Exception)
                        { Data.CurrentNozzle = 0; }
                        _nozNumReader.Set();
                        refreshProgress = true;
                        break;
                    case 10:
                        // NaN marks an unreadable float. Because NaN never equals any value, a
                        // failed catch-size read keeps Process_SelectNozzles resending its write.
                        Data.PLCCatchSize = (result != null ? result.Value : float.NaN);
                        break;
                    case 12:
                        Data.MeasuredRate = (result != null ? result.Value : float.NaN);
                        refreshProgress = true;
                        break;
                    case 14:
                        // The station sends a fraction, and it is scaled to a percentage. For
                        // example, 0.42 becomes 42.
                        Data.PercentComplete = (result != null ? result.Value * 100f : float.NaN);
                        refreshProgress = true;
                        break;
                    case 16:
                        Data.DrainTime = (result != null ? result.Value : float.NaN);
                        break;
                    case 18:
                        Data.CalibratedMass = (result != null ? result.Value : float.NaN);
                        break;
                    case 20:
                        Data.CalibratedRate = (result != null ? result.Value : float.NaN);
                        break;
                    case 22:
                        // Each register pair carries four characters, taken from the highest byte
                        // down. The three pairs at 22, 24 and 26 fill LoadCellSerial[0..11].
                        Data.LoadCellSerial[0] = (char)(resultBytes[3]);
                        Data.LoadCellSerial[1] = (char)(resultBytes[2]);
                        Data.LoadCellSerial[2] = (char)(resultBytes[1]);
                        Data.LoadCellSerial[3] = (char)(resultBytes[0]);
                        break;
                    case 24:
                        Data.LoadCellSerial[4] = (char)(resultBytes[3]);
                        Data.LoadCellSerial[5] = (char)(resultBytes[2]);
                        Data.LoadCellSerial[6] = (char)(resultBytes[1]);
                        Data.LoadCellSerial[7] = (char)(resultBytes[0]);
                        break;
                    case 26:
                        Data.LoadCellSerial[8] = (char)(resultBytes[3]);
                        Data.LoadCellSerial[9] = (char)(resultBytes[2]);
                        Data.LoadCellSerial[10] = (char)(resultBytes[1]);
                        Data.LoadCellSerial[11] = (char)(resultBytes[0]);
                        break;
                    case 28:
                        Data.LoadCellMass = (result != null ? result.Value : float.NaN);
                        break;
                }

                // This is keyed on the register address, not the side-adjusted one, because both
                // sides read the same shared block.
                switch (addr)
                {
                    // Registers 80 to 92 hold the version numbers and the station serial. A
                    // missing version part is stored as -1, and each update raises a station
                    // status refresh.
                    case 80:
                        Data.StationVersion.Major = (result != null ? Convert.ToInt32(result.Value) : -1);
                        Data.TriggerStationStatusUpdate();
                        break;
                    case 82:
                        Data.StationVersion.Minor = (result != null ? Convert.ToInt32(result.Value) : -1);
                        Data.TriggerStationStatusUpdate();
                        break;
                    case 84:
                        Data.StationVersion.Revision = (result != null ? Convert.ToInt32(result.Value) : -1);
                        Data.TriggerStationStatusUpdate();
                        break;
                    case 88:
                        Data.StationSerial[0] = (char)(resultBytes[3]);
                        Data.StationSerial[1] = (char)(resultBytes[2]);
                        Data.StationSerial[2] = (char)(resultBytes[1]);
                        Data.StationSerial[3] = (char)(resultBytes[0]);
                        Data.TriggerStationStatusUpdate();
                        break;
                    case 90:
                        Data.StationSerial[4] = (char)(resultBytes[3]);
                        Data.StationSerial[5] = (char)(resultBytes[2]);
                        Data.StationSerial[6] = (char)(resultBytes[1]);
                        Data.StationSerial[7] = (char)(resultBytes[0]);
                        Data.TriggerStationStatusUpdate();
                        break;
                    case 92:
                        Data.StationSerial[8] = (char)(resultBytes[3]);
                        Data.StationSerial[9] = (char)(resultBytes[2]);
                        Data.StationSerial[10] = (char)(resultBytes[1]);
                        Data.StationSerial[11] = (char)(resultBytes[0]);
                        Data.TriggerStationStatusUpdate();
                        break;
                }
            }
            // Raised only after the whole reply is applied, so listeners see a consistent set of
            // values rather than one update per register.
            if (refreshProgress) Data.TriggerTestProgressUpdate();
        }

        private void Decode_0x0F_WriteMultipleCoils(ModbusMessage Message)
        {
            int PlcMemory = 0;
            bool? result = null;
            ushort max = (ushort)(Message.StartMemory + Message.NumberOfValues);

            for (int addr = Message.StartMemory; addr < max; addr++)
            {
                try
                {
                    PlcMemory = addr - Message.StartMemory;
                    result = Convert.ToBoolean(Message.Data[PlcMemory]);
                }
                catch (Exception)
                {
                    result = null;
                }
            }
        }

        /// <summary>
        /// A write-registers reply goes through the read decoder, so the values written come back
        /// through the same mapping. For example, the nozzle write at 8 on the Left or 48 on the
        /// other side lands on positions 8 and 10, which updates CurrentNozzle and PLCCatchSize and
        /// signals _nozNumReader.
        /// </summary>
        private void Decode_0x10_WriteMultipleRegisters(ModbusMessage Message)
        {
            Decode_0x03_ReadRegisters(Message);
        }

        /// <summary>
        /// Handles exception replies to coil requests. Codes 1 to 3 are ignored. Code 4 clears the
        /// affected coil reads to null and marks their nozzles closed, using the same offset
        /// mapping as Decode_0x01_ReadCoils.
        /// </summary>
        private void Decode_0x81_85_8F_CoilException(ModbusMessage Message)
        {
            switch (Message.CommsException)
            {
                case 0x01:
                case 0x02:
                case 0x03:
                    break;
                // Exception code 0x04 is handled by walking the requested range, because the reply
                // itself carries no values.
                case 0x04:
                    int PlcMemory = 0;
                    ushort max = (ushort)(Message.StartMemory + Message.NumberOfValues);
                    int coilPos = 0;

                    for (int addr = Message.StartMemory; addr < max; addr++)
                    {
                        PlcMemory = addr - Message.StartMemory;
                        if (Data.Side == StationSide.Left)
                            coilPos = PlcMemory - 30;
                        else
                            coilPos = PlcMemory - 38;

                        switch (coilPos)
                        {
                            case 0:
                                rtuFillRead = null;
                                break;
                            case 1:
                                rtuBreatheRead = null;
                                break;
                            case 2:
                                rtuNzl1Read = null;
                                Data.Nozzles[1].IsOpen = false;
                                break;
                            case 3:
                                rtuNzl2Read = null;
                                Data.Nozzles[2].IsOpen = false;
                                break;
                            case 4:
                                rtuNzl3Read = null;
                                Data.Nozzles[3].IsOpen = false;
                                break;
                            case 5:
                                rtuNzl4Read = null;
                                Data.Nozzles[4].IsOpen = false;
                                break;
                            case 6:
                                rtuNzl5Read = null;
                                Data.Nozzles[5].IsOpen = false;
                                break;
                        }
                    }
                    break;
            }
        }

        private void Decode_0x83_86_90_RegisterException(ModbusMessage Message)
        {
            switch (Message.CommsException)
            {
                case 0x01:
                case 0x02:
                case 0x03:
                    break;
            }
        }

        #endregion

        #region Test Methods

        /// <summary>
        /// Worker-thread body for a full test run. It stops any running cycle, unlocks the station,
        /// sets run-in mode, clears faults, optionally wets the unit, then runs each test's
        /// iterations, records history, writes the database and produces reports. Every stage
        /// checks the token, and any cancellation ends with Process_Abort. The token arrives boxed
        /// as an object because the thread was started with ParameterizedThreadStart.
        /// </summary>
        private void Process_Run(object CancelToken)
        {
            CancellationToken CancelToken_Cast = (CancellationToken)CancelToken;
            try
            {
                // Run flags and history are reset first, so listeners refreshed by
                // TriggerTestListUpdate see a fresh run. FlagError is not cleared here.
                Data.ProcessRunning = true;
                Data.TriggerTestListUpdate();
                Data.TestCompleted = false;
                Data.History.Clear();
                // The output stream always holds three lines: a heading, an iteration line and a
                // phase line. Later code replaces single lines with RemoveAt and Insert, which
                // relies on the count staying at three.
                lock (Data.OutputStream_lock)
                {
                    Data.OutputStream.Clear();
                    Data.OutputStream.Add("Preparing test process...");
                    Data.OutputStream.Add(string.Empty);
                    Data.OutputStream.Add(string.Empty);
                    Data.OutputColour = System.Drawing.SystemColors.Window;
                }
                Data.TriggerTestProgressUpdate();

                // stop any running cycle
                if (!CancelToken_Cast.IsCancellationRequested) StopRunningCycle(CancelToken_Cast);

                // unlock station
                if (!CancelToken_Cast.IsCancellationRequested)
                {
                    // Writes true to coil 7 on the Left side or 27 on the other, which the comment
                    // above calls unlocking. The code then waits at most about one second, 10
                    // polls of 100 ms, for the error state to read NoError, and carries on whether
                    // it clears or not.
                    ModbusMessage unlock = new ModbusMessage();
                    unlock.UnitAddress = Data.Address;
                    unlock.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                    if (Data.Side == StationSide.Left)
                        unlock.StartMemory = 7;
                    else
                        unlock.StartMemory = 27;
                    unlock.Data = new object[1];
                    unlock.Data[0] = true;
                    IComms.AddMessage(unlock);

                    for (int i = 0; i < 10; i++)
                    {
                        Thread.Sleep(100);
                        if (Data.ErrorState == StationData.StationErrorState.NoError) break;
                    }
                }

                // get number of runs
                if (!CancelToken_Cast.IsCancellationRequested)
                {
                    // The total is the sum of every test's iterations and is used only for
                    // display. Run-in mode can loop past it because it repeats the test list.
                    Data.TotalIterations = Process_GetRuns();
                    Data.TriggerTestListUpdate();
                }

                // set to run-in mode
                if (!CancelToken_Cast.IsCancellationRequested)
                {
                    // Run-in writes true to two coils starting at 5 on the Left side or 25 on the
                    // other, using function code 0x0F. It then waits until both tip counters read
                    // 0 or less, or until the run is cancelled. Normal runs write false to the
                    // single coil at 5 or 25.
                    if (Data.RunIn)
                    {
                        ModbusMessage runIn = new ModbusMessage();
                        runIn.UnitAddress = Data.Address;
                        runIn.MessageType = 0x0F;
                        if (Data.Side == StationSide.Left)
                            runIn.StartMemory = 5;
                        else
                            runIn.StartMemory = 25;
                        runIn.Data = new object[]
                        {
                            true,
                            true
                        };
                        IComms.AddMessage(runIn);

                        while (Data.TipCount[0] > 0 || Data.TipCount[1] > 0)
                        {
                            Thread.Sleep(100);
                            if (CancelToken_Cast.IsCancellationRequested) break;
                        }
                    }
                    else
                    {
                        ModbusMessage runIn = new ModbusMessage();
                        runIn.UnitAddress = Data.Address;
                        runIn.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                        if (Data.Side == StationSide.Left)
                            runIn.StartMemory = 5;
                        else
                            runIn.StartMemory = 25;
                        runIn.Data = new object[]
                        {
                            false
                        };
                        IComms.AddMessage(runIn);
                    }
                }

                // check for floats or other faults
                if (Data.ErrorState != StationData.StationErrorState.NoError)
                {
                    // Only float-switch and load-cell faults abort here. Other error states get a
                    // second unlock and a wait until the error clears, so a fault that never
                    // clears holds the run in this loop until it is cancelled.
                    if (Data.ErrorState == StationData.StationErrorState.FloatSwitchFailure ||
                        Data.ErrorState == StationData.StationErrorState.LoadCellError)
                        Process_ErrorStateAbort();
                    if (!CancelToken_Cast.IsCancellationRequested)
                    {
                        ModbusMessage unlock = new ModbusMessage();
                        unlock.UnitAddress = Data.Address;
                        unlock.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                        if (Data.Side == StationSide.Left)
                            unlock.StartMemory = 7;
                        else
                            unlock.StartMemory = 27;
                        unlock.Data = new object[1];
                        unlock.Data[0] = true;
                        IComms.AddMessage(unlock);

                        while (Data.ErrorState != StationData.StationErrorState.NoError)
                        {
                            if (CancelToken_Cast.IsCancellationRequested) break;
                            _arstState.WaitOne(1000);
                        }
                    }
                }

                // wetting cycle if selected
                if (Data.WettingCycle && !Data.RunIn && !CancelToken_Cast.IsCancellationRequested) WettingCycle(CancelToken_Cast);

                // start process
                for (int testIdx = 0; testIdx < Data.Tests.Count; testIdx++)
                {
                    // Each test resets the heading line, appends a history entry, runs its
                    // iterations and then scores the result. The index can be reset inside the
                    // loop in run-in mode, so this loop can run more than Tests.Count times.
                    if (CancelToken_Cast.IsCancellationRequested) break;

                    StationData.Test test = Data.Tests[testIdx];
                    Data.CurrentTest = testIdx;
                    Data.TriggerTestListUpdate();
                    int histPos = 0;

                    //prepare test
                    if (CancelToken_Cast.IsCancellationRequested) break;
                    lock (Data.OutputStream_lock)
                    {
                        Data.OutputColour = System.Drawing.SystemColors.Window;
                        Data.OutputStream.RemoveAt(0);
                        if (Data.RunIn)
                            Data.OutputStream.Insert(0, String.Format("Running in unit with {0:D0} tips...", Data.RunInCount));
                        else
                            Data.OutputStream.Insert(0, String.Format("Running test {0:D1} ({1} mm/hr)", testIdx + 1, test.Rate.ToString()));
                    }
                    Data.TriggerTestProgressUpdate();
                    Data.TriggerTestListUpdate();

                    // Every tip-count slot starts at -1, so iterations cut short by cancellation
                    // or by the run-in limit stay marked as not run in the history and in the
                    // database.
                    StationData.TestHistory hist = new StationData.TestHistory();
                    hist.ExpectedRate = test.Rate;
                    hist.TipCounts = new int[test.Iterations, 2];
                    for (int i = 0; i < test.Iterations; i++)
                    {
                        hist.TipCounts[i, 0] = -1;
                        hist.TipCounts[i, 1] = -1;
                    }
                    hist.Iterations = test.Iterations;
                    hist.TestPassed = true;
                    hist.FailConditions = new System.Collections.Generic.List<String>();
                    hist.TimeStampStart = DateTime.Now;
                    Data.History.Add(hist);
                    // The index of the entry is kept so that each update can replace that same
                    // slot. Since later replacements always write hist back there, the list shows
                    // current values whether or not Add stored a copy.
                    histPos = Data.History.Count - 1;

                    if (CancelToken_Cast.IsCancellationRequested) break;
                    StringBuilder nozlist1 = new StringBuilder();
                    StringBuilder nozlist2 = new StringBuilder();
                    // Builds pipe-separated rate and serial lists for the nozzles this test uses,
                    // mapping flag positions 0 to 4 onto Nozzles[1] to Nozzles[5]. For example,
                    // nozzles 1 and 3 with rates 2.5 and 10 give "2.5|10". A nozzle with no rate
                    // is written as "null".
                    for (int nozPos = 0; nozPos < 5; nozPos++)
                    {
                        if (test.Nozzles[nozPos])
                        {
                            nozlist1.Append(Data.Nozzles[nozPos + 1].Rate != null ? Data.Nozzles[nozPos + 1].Rate.Value.ToString() : "null").Append("|");
                            nozlist2.Append(Data.Nozzles[nozPos + 1].Serial).Append("|");
                        }
                    }
                    // Drops the trailing pipe that each Append pair leaves behind.
                    nozlist1.Remove(nozlist1.Length - 1, 1);
                    nozlist2.Remove(nozlist2.Length - 1, 1);
                    hist.NozzleRates = nozlist1.ToString();
                    hist.NozzleSerials = nozlist2.ToString();

                    Data.TriggerHistoryDataUpdate();

                    // Baseline tip counts, used only in run-in mode, where each iteration's count
                    // is the difference from the counters read before the cycle starts.
                    int[] TipCounts = new int[2];
                    for (int iterPos = 0; iterPos < test.Iterations; iterPos++)
                    {
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        Data.CurrentIteration = iterPos + 1;
                        Data.PercentComplete = 0f;
                        lock (Data.OutputStream_lock)
                        {
                            Data.OutputStream.RemoveAt(1);
                            Data.OutputStream.Insert(1, String.Format("Preparing iteration {0:D1}/{1:D1}...", iterPos + 1, test.Iterations));
                        }
                        Data.TriggerTestProgressUpdate();
                        Data.TriggerTestListUpdate();


                        // select nozzles
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        // Blocks until the station reads back the requested nozzle mask and catch
                        // size, or until the run is cancelled.
                        Process_SelectNozzles(test.NozzlesToInt());

                        // store tip count registers
                        if (Data.RunIn)
                        {
                            TipCounts[0] = Data.TipCount[0];
                            TipCounts[1] = Data.TipCount[1];
                        }

                        // check for floats or other faults
                        if (Data.ErrorState != StationData.StationErrorState.NoError) Process_ErrorStateAbort();

                        // start process
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        // Writes true to coil 0 on the Left side or 20 on the other to start the
                        // cycle, then waits until the cycle state reaches filling or beyond. This
                        // relies on the CycleStates enum order.
                        ModbusMessage startProcess = new ModbusMessage();
                        startProcess.UnitAddress = Data.Address;
                        startProcess.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                        if (Data.Side == StationSide.Left)
                            startProcess.StartMemory = 0;
                        else
                            startProcess.StartMemory = 20;
                        startProcess.Data = new object[]
                        {
                            true
                        };
                        IComms.AddMessage(startProcess);

                        while (Data.CycleState < StationData.CycleStates.filling)
                        {
                            if (CancelToken_Cast.IsCancellationRequested) break;
                            _arstState.WaitOne(1000);
                        }

                        // wait 
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        lock (Data.OutputStream_lock)
                        {
                            Data.OutputStream.RemoveAt(1);
                            Data.OutputStream.Insert(1, String.Format("Running iteration {0:D1}/{1:D1}", iterPos + 1, test.Iterations));
                            Data.OutputStream.RemoveAt(2);
                            Data.OutputStream.Insert(2, "Filling");
                        }
                        Data.TriggerTestProgressUpdate();

                        // wait for the tips to run
                        while (Data.CycleState >= StationData.CycleStates.filling)
                        {
                            // Any error state during the cycle aborts through
                            // Process_ErrorStateAbort, which cancels the token, and the next line
                            // then leaves the loop.
                            if (Data.ErrorState != StationData.StationErrorState.NoError) Process_ErrorStateAbort();
                            if (CancelToken_Cast.IsCancellationRequested) break;
                            _arstState.WaitOne(1000);
                            lock (Data.OutputStream_lock)
                            {
                                Data.OutputStream.RemoveAt(2);
                                switch (Data.CycleState)
                                {
                                    case StationData.CycleStates.filling:
                                        Data.OutputStream.Insert(2, "Filling");
                                        break;
                                    case StationData.CycleStates.full: // fall through
                                    case StationData.CycleStates.holding:
                                        Data.OutputStream.Insert(2, "Settling");
                                        break;
                                    case StationData.CycleStates.draining: // fall through
                                    case StationData.CycleStates.drainall:
                                        Data.OutputStream.Insert(2, "Draining");
                                        break;
                                    case StationData.CycleStates.idle:
                                        Data.OutputStream.Insert(2, "Waiting");
                                        break;
                                    default:
                                        Data.OutputStream.Insert(2, "State unknown");
                                        break;
                                }
                            }
                            Data.TriggerTestProgressUpdate();
                        }

                        // update test
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        lock (Data.OutputStream_lock)
                        {
                            Data.OutputStream.RemoveAt(2);
                            Data.OutputStream.Insert(2, "Waiting");
                        }
                        Data.TriggerTestProgressUpdate();

                        // wait for settle
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        // A fixed five-second pause after the cycle leaves the filling range,
                        // before the tip counts are read. The pause is not interrupted by
                        // cancellation.
                        Thread.Sleep(5000);

                        // check tip counts
                        if (CancelToken_Cast.IsCancellationRequested) break;
                        if (Data.RunIn)
                        {
                            // Run-in stores the tips counted during this iteration only. For
                            // example, counters of 120 before and 132 after give 12. Normal runs
                            // store the counters as read.
                            hist.TipCounts[iterPos, 0] = Data.TipCount[0] - TipCounts[0];
                            hist.TipCounts[iterPos, 1] = Data.TipCount[1] - TipCounts[1];
                        }
                        else
                        {
                            hist.TipCounts[iterPos, 0] = Data.TipCount[0];
                            hist.TipCounts[iterPos, 1] = Data.TipCount[1];
                        }
                        // Running mean of the measured rate: the old mean is multiplied by the
                        // number of earlier iterations, the new reading is added and the total is
                        // divided by the new count. For example, readings of 10 then 12 give 10,
                        // then (10×1 + 12) / 2 = 11. On the first pass iterPos is 0, so any
                        // earlier MeasureRate is ignored.
                        float measurate = hist.MeasureRate * iterPos;
                        measurate += Data.MeasuredRate;
                        hist.MeasureRate = measurate / (iterPos + 1);
                        Data.History.RemoveAt(histPos);
                        Data.History.Insert(histPos, hist);
                        Data.TriggerHistoryDataUpdate();

                        // When both reed switches are tested, counters that differ by 2 or more
                        // fail the test. For example, 50 against 52 fails and 50 against 51
                        // passes. Run-in skips this check.
                        if (Data.TestBothReedSwitches && Math.Abs(Data.TipCount[0] - Data.TipCount[1]) >= 2 && !Data.RunIn)
                        {
                            hist.FailConditions.Add(
                                String.Format("Reed sw. mismatch - {0} mm/hr test {1:D1} ({2:D1}/{3:D1}).",
                                test.Rate.ToString(), ( iterPos + 1 ), Data.TipCount[0], Data.TipCount[1] ));
                            hist.TestPassed = false;
                        }

                        // Run-in stops iterating as soon as either counter reaches RunInCount.
                        if (Data.RunIn && ( Data.TipCount[0] >= Data.RunInCount || Data.TipCount[1] >= Data.RunInCount ))
                            break;
                    }

                    // cool-down
                    if (CancelToken_Cast.IsCancellationRequested) break;
                    lock (Data.OutputStream_lock)
                    {
                        Data.OutputStream.RemoveAt(0);
                        if (Data.RunIn)
                            Data.OutputStream.Insert(0, String.Format("Running in unit with {0:D0} tips...", Data.RunInCount));
                        else
                            Data.OutputStream.Insert(0, String.Format("Processing test {0:D1} ({1} mm/hr)...", testIdx + 1, test.Rate.ToString()));
                        Data.OutputStream.RemoveAt(1);
                        Data.OutputStream.Insert(1, String.Empty);
                        Data.OutputStream.RemoveAt(2);
                        Data.OutputStream.Insert(2, String.Empty);
                    }
                    Data.TriggerTestProgressUpdate();

                    // A non-empty result from ProcessTest is the failure text. Outside run-in mode
                    // it becomes the abort text and sets FlagError, but the loop cancels only
                    // after the history is stored and the database written, so failed tests are
                    // still recorded.
                    String result = hist.ProcessTest(Data.Model);
                    if (result != String.Empty && !Data.RunIn)
                    {
                        _abortText[0] = "Process aborted due to test failure.";
                        _abortText[1] = result;
                        _abortText[2] = String.Empty;
                        Data.FlagError = true;
                        Data.TriggerStationStatusUpdate();
                    }

                    hist.TimeStampEnd = DateTime.Now;
                    // The database ID is the two-digit address, then 0 for Left or 1 otherwise,
                    // then the end time as yyyyMMddHHmmss. For example, address 3 on the Left side
                    // gives 030 followed by 14 time digits, 17 digits in all, which fits in a
                    // UInt64. Two tests on the same side ending in the same second get the same
                    // ID.
                    String histID = String.Empty;
                    StringBuilder histIDBldr = new StringBuilder();
                    histIDBldr.AppendFormat("{0:D2}", Data.Address);
                    histIDBldr.Append(Data.Side == StationSide.Left ? "0" : "1");
                    histIDBldr.AppendFormat("{0}", hist.TimeStampEnd.ToString("yyyyMMddHHmmss"));
                    histID = histIDBldr.ToString();
                    hist.DatabaseID = UInt64.Parse(histID);
                    Data.History.RemoveAt(histPos);
                    Data.History.Insert(histPos, hist);
                    Data.TriggerHistoryDataUpdate();

                    // write to database
                    if (CancelToken_Cast.IsCancellationRequested) break;
                    // Run-in results are never written to the test database.
                    if (!Data.RunIn) Process_WriteDatabase(hist);

                    // Setting testIdx to -1 on the last test makes the loop's increment restart at
                    // test 0, so run-in cycles through the test list until either counter reaches
                    // RunInCount or the run is cancelled.
                    if (Data.RunIn)
                    {
                        // reset the test sequence
                        if (testIdx == Data.Tests.Count - 1)
                            testIdx = -1;
                        // break if done.
                        if (Data.TipCount[0] >= Data.RunInCount || Data.TipCount[1] >= Data.RunInCount)
                            break;
                    }

                    // A flagged error cancels the run here, and the shared exit path below then
                    // shows the abort text set by whichever step flagged it.
                    if (Data.FlagError)
                    {
                        _canceller.Cancel();
                        break;
                    }
                }

                //cleanup / report
                lock (Data.OutputStream_lock)
                {
                    // Final reporting still runs after a break from the test loop. Printing and
                    // PDF output are skipped on cancellation.
                    Data.OutputStream.Clear();
                    Data.OutputStream.Add("Finishing test...");
                    Data.OutputStream.Add(string.Empty);
                    Data.OutputStream.Add(string.Empty);
                }
                Data.TriggerTestProgressUpdate();

                // print
                if (!Data.RunIn && Data.AutoPrint && !CancelToken_Cast.IsCancellationRequested)
                {
                    lock (Data.OutputStream_lock)
                    {
                        Data.OutputStream.RemoveAt(0);
                        Data.OutputStream.Insert(0, "Printing Report...");
                    }
                    Data.TriggerTestProgressUpdate();
                    if (!Process_AutoPrint())
                    {
                        lock (Data.OutputStream_lock)
                        {
                            Data.OutputStream.RemoveAt(1);
                            Data.OutputStream.Insert(1, "Failed to auto-print report.");
                        }
                        Data.TriggerTestProgressUpdate();
                    }
                }

                // pdf
                if (!Data.RunIn && Data.AutoPDF && !CancelToken_Cast.IsCancellationRequested)
                {
                    lock (Data.OutputStream_lock)
                    {
                        Data.OutputStream.RemoveAt(0);
                        Data.OutputStream.Insert(0, "Generating PDF Report...");
                    }
                    Data.TriggerTestProgressUpdate();
                    if (!Process_AutoPDF())
                    {
                        lock (Data.OutputStream_lock)
                        {
                            Data.OutputStream.RemoveAt(2);
                            Data.OutputStream.Insert(2, "Failed to auto-PDF report.");
                        }
                        Data.TriggerTestProgressUpdate();
                    }
                }

            }
            catch (Exception ex)
            {
                // An exception from any stage is logged and turned into a cancellation with its
                // own abort text, so the exit path below always runs and resets the run flags.
                Logger.Log(String.Format("Unhandled Exception\n{0}", ex.ToString()));
                _abortText[0] = "Test aborted due to unhandled exception.";
                _abortText[1] = "See error log for details.";
                _abortText[2] = String.Empty;
                _canceller.Cancel();
            }

            // Cancellation shows the abort text in red and sends stop commands. Otherwise the
            // heading becomes "Test Complete." on green. Either way the run flags are cleared so a
            // new run can start.
            if (CancelToken_Cast.IsCancellationRequested) Process_Abort();
            if (!CancelToken_Cast.IsCancellationRequested)
            {
                lock (Data.OutputStream_lock)
                {
                    Data.OutputStream.RemoveAt(0);
                    Data.OutputStream.Insert(0, "Test Complete.");
                    Data.OutputColour = System.Drawing.Color.LightGreen;
                }
            }

            Data.TriggerTestProgressUpdate();
            Data.ProcessRunning = false;
            Data.TestCompleted = true;
            Data.TriggerTestListUpdate();
        }

        /// <summary>
        /// Sends stop commands, writing true to coil 3 on the Left side or 23 on the other, until
        /// the cycle reads idle. It makes at most 10 attempts with up to 10 waits of 500 ms each,
        /// so it can take about 50 seconds. Cancellation only ends the current wait, and the outer
        /// loop still sends the remaining attempts.
        /// </summary>
        private void StopRunningCycle(CancellationToken CancelToken)
        {
            int retry = 10;
            while (Data.CycleState != StationData.CycleStates.idle && retry > 0)
            {
                --retry;
                ModbusMessage stop = new ModbusMessage();
                stop.UnitAddress = Data.Address;
                stop.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                if (Data.Side == StationSide.Left)
                    stop.StartMemory = 3;
                else
                    stop.StartMemory = 23;
                stop.Data = new object[]
                {
                    true
                };
                IComms.AddMessage(stop);

                int stopwait = 10;
                while (Data.CycleState != StationData.CycleStates.idle && stopwait > 0)
                {
                    _arstState.WaitOne(500);
                    stopwait--;
                    if (CancelToken.IsCancellationRequested) break;
                }
            }
        }

        /// <summary>
        /// Worker-thread body for a standalone wetting cycle. It stops any running cycle, runs one
        /// wetting cycle and then shows either the abort text or a completion message. An exception
        /// is only logged, and the run flags are not reset in that case.
        /// </summary>
        private void RunWettingCycleOnly(Object CancelToken)
        {
            CancellationToken CancelToken_Cast = (CancellationToken)CancelToken;
            try
            {
                Data.ProcessRunning = true;
                Data.TriggerTestListUpdate();
                Data.TestCompleted = false;
                lock (Data.OutputStream_lock)
                {
                    Data.OutputStream.Clear();
                    Data.OutputStream.Add("Preparing wetting cycle...");
                    Data.OutputStream.Add(string.Empty);
                    Data.OutputStream.Add(string.Empty);
                    Data.OutputColour = System.Drawing.Color.Yellow;
                }
                Data.TriggerTestProgressUpdate();

                StopRunningCycle(CancelToken_Cast);
                WettingCycle(CancelToken_Cast);
                if (CancelToken_Cast.IsCancellationRequested) Process_Abort();
                if (!CancelToken_Cast.IsCancellationRequested)
                {
                    lock (Data.OutputStream_lock)
                    {
                        Data.OutputStream.Clear();
                        Data.OutputStream.Add("Wetting Cycle Complete.");
                        Data.OutputStream.Add(string.Empty);
                        Data.OutputStream.Add(string.Empty);
                    }
                }
                Data.TriggerTestProgressUpdate();
                Data.ProcessRunning = false;
                Data.TestCompleted = true;
                Data.TriggerTestListUpdate();
            }
            catch (Exception ex)
            {
                Logger.Log(String.Format("Unhandled exception.\n{0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Runs one wetting cycle with the highest-rated nozzle that any configured test uses,
        /// starting it with coil 2 on the Left side or 22 on the other. It then waits for the cycle
        /// to begin and end. The output stream is rewritten to three fresh lines in yellow.
        /// </summary>
        private void WettingCycle(CancellationToken CancelToken)
        {
            //prepare run
            lock (Data.OutputStream_lock)
            {
                Data.OutputStream.Clear();
                Data.OutputStream.Add("Running wetting cycle...");
                Data.OutputStream.Add(string.Empty);
                Data.OutputStream.Add(string.Empty);
                Data.OutputColour = System.Drawing.Color.Yellow;
            }
            Data.TriggerTestProgressUpdate();

            //find largest nozzle sizes in tests, also counts for number of tests using them.
            int[] nozUse = new int[5];
            // Counts how many tests use each of the five nozzle positions. Only whether a count is
            // above zero matters below.
            foreach (StationData.Test test in Data.Tests)
                for (int i = 0; i < 5; i++)
                    if (test.Nozzles[i]) nozUse[i]++;

            //find largest used nozzle and select
            int nozValue = -1;
            float nozRate = 0f;
            // Picks the used nozzle with the greatest known rate. Nozzles with no rate, or with a
            // rate of 0 or less, are never picked.
            for (int i = 0; i < 5; i++)
                if (nozUse[i] > 0 && Data.Nozzles[i + 1].Rate != null && Data.Nozzles[i + 1].Rate > nozRate)
                {
                    nozValue = i;
                    nozRate = Data.Nozzles[i + 1].Rate.Value;
                }
            // The chosen index becomes a one-bit mask. For example, index 2 gives 1 << 2 = 4. With
            // no usable nozzle the mask is 1, which selects the first nozzle.
            if (nozValue > -1) nozValue = 1 << nozValue; else nozValue = 1;

            // Called before the cancellation check, so selection runs and blocks even for an
            // already-cancelled run until it sees the token.
            Process_SelectNozzles(nozValue);

            // check for floats or other faults
            if (Data.ErrorState != StationData.StationErrorState.NoError) Process_ErrorStateAbort();

            // start process
            if (!CancelToken.IsCancellationRequested)
            {
                ModbusMessage startProcess = new ModbusMessage();
                startProcess.UnitAddress = Data.Address;
                startProcess.MessageType = ModbusMessage.MessageTypes.ForceSingleCoil;
                if (Data.Side == StationSide.Left)
                    startProcess.StartMemory = 2;
                else
                    startProcess.StartMemory = 22;
                startProcess.Data = new object[]
                        {
                            true
                        };
                IComms.AddMessage(startProcess);
            }

            // Unlike the start command above, this wait runs even when the cycle was not started.
            // It then depends on cancellation or the cycle state to end.
            while (Data.CycleState < StationData.CycleStates.filling)
            {
                if (CancelToken.IsCancellationRequested) break;
                _arstState.WaitOne(1000);
            }

            // wait 
            if (!CancelToken.IsCancellationRequested)
            {
                lock (Data.OutputStream_lock)
                {
                    Data.OutputStream.RemoveAt(2);
                    Data.OutputStream.Insert(2, "Filling");
                }
                Data.TriggerTestProgressUpdate();
            }

            // wait for the tips to run
            WaitForCycle(CancelToken);
        }

        /// <summary>
        /// Waits while the cycle state is filling or later, refreshing the phase line after each
        /// signal or one-second timeout. An error state aborts through Process_ErrorStateAbort.
        /// </summary>
        private void WaitForCycle(CancellationToken CancelToken)
        {
            while (Data.CycleState >= StationData.CycleStates.filling)
            {
                if (Data.ErrorState != StationData.StationErrorState.NoError) Process_ErrorStateAbort();
                if (CancelToken.IsCancellationRequested) break;
                _arstState.WaitOne(1000);
                // The second check stops a cancelled run from rewriting the phase line after
                // Process_Abort may already have replaced the stream.
                if (CancelToken.IsCancellationRequested) break;
                lock (Data.OutputStream_lock)
                {
                    Data.OutputStream.RemoveAt(2);
                    switch (Data.CycleState)
                    {
                        case StationData.CycleStates.filling:
                            Data.OutputStream.Insert(2, "Filling");
                            break;
                        case StationData.CycleStates.full: // fall through
                        case StationData.CycleStates.holding:
                            Data.OutputStream.Insert(2, "Settling");
                            break;
                        case StationData.CycleStates.draining: // fall through
                        case StationData.CycleStates.drainall:
                            Data.OutputStream.Insert(2, "Draining");
                            break;
                        case StationData.CycleStates.idle:
                            Data.OutputStream.Insert(2, "Waiting");
                            break;
                        default:
                            Data.OutputStream.Insert(2, "State unknown");
                            break;
                    }
                }
                Data.TriggerTestProgressUpdate();
            }
        }

        /// <summary>
        /// Sums the iterations of all tests. It returns 0 when there are no tests.
        /// </summary>
        private int Process_GetRuns()
        {
            int iter = 0;
            foreach (StationData.Test test in Data.Tests)
                iter += test.Iterations;
            return iter;
        }

        /// <summary>
        /// Shows the three abort lines in red, then sends stop commands. It passes a fresh,
        /// never-cancelled token, so the stop attempts are not cut short by the run's own
        /// cancellation.
        /// </summary>
        private void Process_Abort()
        {
            lock (Data.OutputStream_lock)
            {
                Data.OutputStream.Clear();
                Data.OutputStream.Add(_abortText[0]);
                Data.OutputStream.Add(_abortText[1]);
                Data.OutputStream.Add(_abortText[2]);
                Data.OutputColour = System.Drawing.Color.Tomato;
            }

            // A default CancellationToken can never be cancelled, so StopRunningCycle runs its
            // full retry loop here.
            StopRunningCycle(new CancellationToken());
        }

        /// <summary>
        /// Turns the current error state into abort text, cancels the run and sets FlagError. Error
        /// states not listed in the switch leave the first two abort lines as they were.
        /// </summary>
        private void Process_ErrorStateAbort()
        {
            switch (Data.ErrorState)
            {
                case StationData.StationErrorState.DrainTooSlow:
                    _abortText[0] = "ERROR.";
                    _abortText[1] = "Drain too slow. Suspected blocked nozzle.";
                    break;
                case StationData.StationErrorState.FillOverflow:
                    _abortText[0] = "CRITICAL ERROR!";
                    _abortText[1] = "Fill overflow detected.";
                    break;
                case StationData.StationErrorState.FillOverflowUnderflow:
                    _abortText[0] = "ERROR.";
                    _abortText[1] = "Suspected fill overflow or slow fill rate.";
                    break;
                case StationData.StationErrorState.FillTimeout:
                    _abortText[0] = "ERROR.";
                    _abortText[1] = "Fill timeout occurred without fill detected.";
                    break;
                case StationData.StationErrorState.FloatSwitchFailure:
                    _abortText[0] = "CRITICAL ERROR!";
                    _abortText[1] = "Suspected float switch failure.";
                    break;
                case StationData.StationErrorState.LoadCellError:
                    _abortText[0] = "CRITICAL ERROR!";
                    _abortText[1] = "Suspected load cell error or failure.";
                    break;
            }
            // The third line is always blanked, so an earlier cause's detail line never shows
            // alongside the new message.
            _abortText[2] = String.Empty;
            _canceller.Cancel();
            Data.FlagError = true;
            Data.TriggerTestProgressUpdate();
        }

        /// <summary>
        /// Selects nozzles by a bitmask and sends the catch-size radius. Both are written as floats
        /// to registers 8 and 10 on the Left side, or 48 and 50 on the other. Nothing is written
        /// when the station already reports both values.
        /// </summary>
        private void Process_SelectNozzles(int NozzleValue)
        {
            // The radius goes to the station in millimetres. A millimetre diameter is halved, and
            // an inch diameter is multiplied by 12.7, which is 25.4 / 2, e.g. 8 in gives 101.6 mm.
            float CatchSizeRadius = Data.Model.CatchSize.Units == UnitsType.millimeters ?
                Data.Model.CatchSize.Diameter / 2f :
                Data.Model.CatchSize.Diameter * 12.7f;
            // The comparison is exact float equality, so the station must echo the same float
            // value. A NaN catch size, from a failed read, never matches and forces a write.
            if (Data.CurrentNozzle != NozzleValue || Data.PLCCatchSize != CatchSizeRadius)
            {
                ModbusMessage selectNozzle = new ModbusMessage();
                selectNozzle.UnitAddress = Data.Address;
                selectNozzle.MessageType = ModbusMessage.MessageTypes.WriteMultipleRegister;
                if (Data.Side == StationSide.Left)
                    selectNozzle.StartMemory = 8;
                else
                    selectNozzle.StartMemory = 48;
                // Each value is a four-byte float, sent as one array entry. The register decoder
                // reads it back as two registers from the same position.
                selectNozzle.Data = new object[2];
                selectNozzle.Data[0] = BitConverter.GetBytes(Convert.ToSingle(NozzleValue));
                selectNozzle.Data[1] = BitConverter.GetBytes(CatchSizeRadius);

                // Flush nozzle selection
                _nozNumReader.Reset();
                // The write is resent every 5 seconds until the nozzle and catch size registers read
                // back equal the requested values. A station that never confirms keeps this loop
                // running until the process is cancelled.
                while (Data.CurrentNozzle != NozzleValue || Data.PLCCatchSize != CatchSizeRadius)
                {
                    // Reads the shared _canceller rather than a passed token, so StartProcess or
                    // StartWetting must have run before this is called.
                    if (_canceller.Token.IsCancellationRequested) return;
                    IComms.AddMessage(selectNozzle);
                    // Returns early when the nozzle register is decoded, otherwise after 5
                    // seconds, and the loop then rechecks both values.
                    _nozNumReader.WaitOne(5000);
                }
            }
        }

        /// <summary>
        /// Adds or updates the unit record, then inserts one TestData row for the finished test.
        /// Failing to open the database or to insert aborts the run with a system-error message.
        /// Failures while building the command are only logged.
        /// </summary>
        private void Process_WriteDatabase(StationData.TestHistory Test)
        {
            // The unit record is written first, on its own connection. An exception it does not
            // catch itself propagates to Process_Run and aborts the run as an unhandled exception.
            Process_WriteDatabase_Unit();

            using (OleDbConnection Database = new OleDbConnection(FormMain.DBFileConnStr))
            {
                try
                {
                    // insert query.
                    OleDbCommand Insert = new OleDbCommand
                    (
                        "INSERT INTO TestData (TestID, ProductID, StationID, TestDate, TestTime, NozzleRates, " +
                        "NozzleSerials, TotalRate, Count01L, Count01R, Count02L, Count02R, Count03L, Count03R, Count04L, Count04R, " +
                        "Count05L, Count05R, Count06L, Count06R, Count07L, Count07R, Count08L, Count08R, Count09L, Count09R, " +
                        "Count10L, Count10R, Tests, Mean, Deviation, DeviationPct, Spread, Pass, PassText, FailReason) VALUES " +
                        "(@TestTestID, @TestProductID, @TestStationID, @TestTestDate, @TestTestTime, @TestNozzleRates, " +
                        "@TestNozzleSerials, @TestTotalRate, @TestCount01L, @TestCount01R, @TestCount02L, @TestCount02R, @TestCount03L, @TestCount03R, @TestCount04L, @TestCount04R, " +
                        "@TestCount05L, @TestCount05R, @TestCount06L, @TestCount06R, @TestCount07L, @TestCount07R, @TestCount08L, @TestCount08R, @TestCount09L, @TestCount09R, " +
                        "@TestCount10L, @TestCount10R, @TestTests, @TestMean, @TestDeviation, @TestDeviationPct, @TestSpread, @TestPass, @TestPassText, " +
                        "@TestFailReason)",
                        Database
                    );
                    // OleDb binds text-command parameters by position, not by name, so these
                    // AddWithValue calls must stay in the same order as the placeholders in the
                    // INSERT.
                    Insert.Parameters.AddWithValue("TestTestID", Test.DatabaseID);
                    Insert.Parameters.AddWithValue("TestProductID", String.Format("{0}_{1}", Data.Model.Name, Data.Model.Serial));
                    Insert.Parameters.AddWithValue("TestStationID", new String(Data.StationSerial).TrimEnd('\0'));
                    // The date is stored as text in day/month/year order with zero padding, and
                    // the time in the machine's long time format.
                    Insert.Parameters.AddWithValue("TestTestDate", String.Format("{0:D2}/{1:D2}/{2:D4}", Test.TimeStampEnd.Day,
                        Test.TimeStampEnd.Month, Test.TimeStampEnd.Year));
                    Insert.Parameters.AddWithValue("TestTestTime", Test.TimeStampEnd.ToLongTimeString());
                    Insert.Parameters.AddWithValue("TestNozzleRates", Test.NozzleRates);
                    Insert.Parameters.AddWithValue("TestNozzleSerials", Test.NozzleSerials);
                    Insert.Parameters.AddWithValue("TestTotalRate", String.Format("{0:F3}", Test.ExpectedRate));
                    // There are always ten pairs of count columns. Iterations beyond the test's
                    // count are written as -1, and iterations past the tenth are not stored.
                    for (int CountPos = 1; CountPos <= 10; CountPos++)
                    {
                        if (CountPos <= Test.Iterations)
                        {
                            Insert.Parameters.AddWithValue(String.Format("Count{0:D2}L", CountPos), Test.TipCounts[CountPos - 1, 0]);
                            Insert.Parameters.AddWithValue(String.Format("Count{0:D2}R", CountPos), Test.TipCounts[CountPos - 1, 1]);
                        }
                        else
                        {
                            Insert.Parameters.AddWithValue(String.Format("Count{0:D2}L", CountPos), -1);
                            Insert.Parameters.AddWithValue(String.Format("Count{0:D2}R", CountPos), -1);
                        }
                    }
                    Insert.Parameters.AddWithValue("TestTests", Test.Iterations);
                    // The mean and deviation are rounded to 1 decimal place, and the percentages
                    // to 4.
                    Insert.Parameters.AddWithValue("TestMean", Math.Round(Test.TipAverage, 1));
                    Insert.Parameters.AddWithValue("TestDeviation", Math.Round(Test.TipDeviation, 1));
                    Insert.Parameters.AddWithValue("TestDeviationPct", Math.Round(Test.TipDeviationPct, 4));
                    Insert.Parameters.AddWithValue("TestSpread", Math.Round(Test.TipSpreadPct, 4));
                    Insert.Parameters.AddWithValue("TestPass", Test.TestPassed);
                    if (Test.TestPassed)
                        Insert.Parameters.AddWithValue("TestPassText", "Pass");
                    else
                        Insert.Parameters.AddWithValue("TestPassText", "Fail");
                    StringBuilder failconBuilder = new StringBuilder();
                    foreach (String failcon in Test.FailConditions)
                        failconBuilder.AppendLine(failcon);
                    Insert.Parameters.AddWithValue("TestFailReason", failconBuilder.ToString());

                    // An InvalidOperationException is ignored, so the State check below decides
                    // whether the insert runs or the run is aborted.
                    try
                    {
                        Database.Open();
                    }
                    catch (InvalidOperationException) { }
                    catch (OleDbException ex)
                    {
                        Logger.Log(String.Format("Failed to open test database\n{0}", ex.ToString()));
                    }

                    try
                    {
                        // A connection that failed to open is still Closed, and that case throws
                        // into the catch below, which aborts the run. An open that threw
                        // InvalidOperationException is treated as usable if the state is not
                        // Closed.
                        if (Database.State != System.Data.ConnectionState.Closed)
                            Insert.ExecuteNonQuery();
                        else
                            throw new InvalidOperationException("The test database is not open.");
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(String.Format("Failed to save test data.\n{0}", ex.ToString()));
                        // Database failures abort the run and set FlagError. The abort text is
                        // shown after the test loop ends.
                        _abortText[0] = "Test aborted due to system error.";
                        _abortText[1] = "Failed to save test data to database.";
                        _abortText[2] = String.Empty;
                        _canceller.Cancel();
                        Data.FlagError = true;
                    }

                }
                catch (Exception ex)
                {
                    Logger.Log(String.Format("Failed to write test data to database.\n{0}", ex.ToString()));
                }
            }
        }

        /// <summary>
        /// User abort: sets the abort text and cancels. The worker thread notices at its next token
        /// check. Calling this before any start finds _canceller null.
        /// </summary>
        public void AbortProcess()
        {
            _abortText[0] = "Test aborted by user.";
            _abortText[1] = String.Empty;
            _abortText[2] = String.Empty;
            _canceller.Cancel();
        }

        /// <summary>
        /// Adds or updates the Units row for the current model and serial. A SELECT decides between
        /// UPDATE and INSERT. Errors while building the commands or running the UPDATE or INSERT
        /// are only logged.
        /// </summary>
        private void Process_WriteDatabase_Unit()
        {
            using (OleDbConnection Database = new OleDbConnection(FormMain.DBFileConnStr))
            {
                // Each command starts as an empty OleDbCommand, so a failure while building it
                // leaves that empty command in place rather than null.
                OleDbCommand existCheck = new OleDbCommand();
                try
                {
                    existCheck = new OleDbCommand
                    (
                        "SELECT * FROM Units WHERE Model=[@UnitModel] AND SerialNumber=[@UnitSerialNumber]",
                        Database
                    );
                    // Parameters are bound by position under OleDb, so the order here must match
                    // Model then SerialNumber in the query.
                    existCheck.Parameters.AddWithValue("@UnitModel", Data.Model.Name);
                    existCheck.Parameters.AddWithValue("@UnitSerialNumber", Data.Model.Serial);
                }
                catch (Exception ex)
                {
                    Logger.Log(String.Format("Failed to build unit find query.\n{0}", ex.ToString()));
                }

                OleDbCommand Update = new OleDbCommand();
                try
                {
                    // The update is matched on ProductID, which is built as name_serial, while the
                    // existence check searches by Model and SerialNumber. Both identify the same
                    // unit only while ProductID stays equal to that concatenation.
                    Update = new OleDbCommand
                    (
                        "UPDATE Units SET " +
                        "BucketSize=@UnitBucketSize, LastOperation=@UnitLastOperation, " +
                        "TheoreticalBucketCapacity=@UnitTheoreticalBucketCapacity, " +
                        "PracticalBucketCapacity=@UnitPracticalBucketCapacity, " +
                        "TheoreticalTips=@UnitTheoreticalTips, TipTols=@UnitTipTols " +
                        "WHERE ProductID=[@UnitProductID]",
                        Database
                    );
                    Update.Parameters.AddWithValue("@UnitBucketSize", Data.Model.Bucket.ToString());
                    // The last-operation time is stored as an OLE Automation date, a double
                    // counting days.
                    Update.Parameters.AddWithValue("@UnitLastOperation", DateTime.Now.ToOADate());
                    Update.Parameters.AddWithValue("@UnitTheoreticalBucketCapacity", Data.Model.Bucket.TheoreticalCapacity.ToString());
                    Update.Parameters.AddWithValue("@UnitPracticalBucketCapacity", Data.Model.Bucket.PracticalCapacity.ToString());
                    Update.Parameters.AddWithValue("@UnitTheoreticalTips", String.Format("{0:F1}", Data.Model.Bucket.TheoreticalTips));
                    Update.Parameters.AddWithValue("@UnitTipTols", StationData.TolerancesToString(Data.Model));
                    Update.Parameters.AddWithValue("@UnitProductID", String.Format("{0}_{1}", Data.Model.Name, Data.Model.Serial));
                }
                catch (Exception ex)
                {
                    Logger.Log(String.Format("Failed to build unit update query.\n{0}", ex.ToString()));
                }

                OleDbCommand Insert = new OleDbCommand();
                try
                {
                    // The insert also stores CatchSize, which the update leaves unchanged. Its
                    // parameter order follows the column list.
                    Insert = new OleDbCommand
                    (
                        "INSERT INTO Units(ProductID, Model, SerialNumber, CatchSize, BucketSize, " +
                        "TheoreticalBucketCapacity, PracticalBucketCapacity, TheoreticalTips, TipTols, LastOperation) VALUES " +
                        "([@UnitProductID], [@UnitModel], [@UnitSerialNumber], @UnitCatchSize, @UnitBucketSize, " +
                        "@UnitTheoreticalBucketCapacity, @UnitPracticalBucketCapacity, @UnitTheoreticalTips, @UnitTipTols, @UnitLastOperation)",
                        Database
                    );
                    Insert.Parameters.AddWithValue("@UnitProductID", String.Format("{0}_{1}", Data.Model.Name, Data.Model.Serial));
                    Insert.Parameters.AddWithValue("@UnitModel", Data.Model.Name);
                    Insert.Parameters.AddWithValue("@UnitSerialNumber", Data.Model.Serial);
                    Insert.Parameters.AddWithValue("@UnitCatchSize", Data.Model.CatchSize.ToString());
                    Insert.Parameters.AddWithValue("@UnitBucketSize", Data.Model.Bucket.ToString());
                    Insert.Parameters.AddWithValue("@UnitTheoreticalBucketCapacity", Data.Model.Bucket.TheoreticalCapacity.ToString());
                    Insert.Parameters.AddWithValue("@UnitPracticalBucketCapacity", Data.Model.Bucket.PracticalCapacity.ToString());
                    Insert.Parameters.AddWithValue("@UnitTheoreticalTips", String.Format("{0:F1}", Data.Model.Bucket.TheoreticalTips));
                    Insert.Parameters.AddWithValue("@UnitTipTols", StationData.TolerancesToString(Data.Model));
                    Insert.Parameters.AddWithValue("@UnitLastOperation", DateTime.Now.ToOADate());
                }
                catch (Exception ex)
                {
                    Logger.Log(String.Format("Failed to build unit insert query.\n{0}", ex.ToString()));
                }

                try
                {
                    // An InvalidOperationException from Open is ignored, and an OleDbException is
                    // logged. The State check below then skips all the queries when the connection
                    // did not open.
                    Database.Open();
                }
                catch (InvalidOperationException) { }
                catch (OleDbException ex)
                {
                    Logger.Log(String.Format("Failed to open test database.\n{0}", ex.ToString()));
                }

                if (Database.State != System.Data.ConnectionState.Closed)
                {
                    // The reader is closed before the next command runs on the same connection.
                    // This check is outside any try, so a failing SELECT propagates to the caller.
                    var existing = existCheck.ExecuteReader();
                    bool exists = existing.HasRows;
                    existing.Close();
                    if (exists)
                    {
                        try
                        {
                            Update.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(String.Format("Failed to execute unit update query.\n{0}", ex.ToString()));
                        }
                    }
                    else
                    {
                        try
                        {
                            Insert.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(String.Format("Failed to execute unit insert query.\n{0}", ex.ToString()));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints the report through ReportInstance. It returns false, after logging, on any
        /// exception, including a null ReportInstance.
        /// </summary>
        private bool Process_AutoPrint()
        {
            bool success = false;
            try
            {
                ReportInstance.AutoPrintReport(Data);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log(String.Format("Unable to auto-print report.{0}{1}", Environment.NewLine, ex.ToString()));
            }
            return success;
        }

        /// <summary>
        /// Saves the PDF through the static CalibReports call, logging and returning false on any
        /// exception.
        /// </summary>
        private bool Process_AutoPDF()
        {
            bool success = false;
            try
            {
                CalibReports.AutoPDF(Data);
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Log(String.Format("Unable to auto-PDF report.{0}{1}", Environment.NewLine, ex.ToString()));
            }
            return success;
        }

        #endregion

        /// <summary>
        /// Starts a full test run on a new thread with a new cancellation source. The source is
        /// replaced on every call, so AbortProcess affects only the latest run.
        /// </summary>
        public void StartProcess()
        {
            _canceller = new CancellationTokenSource();
            _process = new Thread(new ParameterizedThreadStart(Process_Run));
            _process.Start(_canceller.Token);
        }

        public void StartWetting()
        {
            // Starts a standalone wetting cycle the same way. It shares _canceller and _process
            // with StartProcess, so starting one while the other runs leaves the earlier run
            // unreachable through AbortProcess.
            _canceller = new CancellationTokenSource();
            _process = new Thread(new ParameterizedThreadStart(RunWettingCycleOnly));
            _process.Start(_canceller.Token);
        }
    }
}
