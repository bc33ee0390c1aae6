/*
 * Holds the settings, live readings and completed-test history of one test station, and lets
 * listeners know when they change. Five update events are raised through the public Trigger*
 * methods; each calls a protected On* method that passes this instance in a
 * StationDataUpdatedArgs. Save writes a shallow copy of the object with BinaryFormatter, and Load
 * reads such a file back but copies only a few settings onto this instance. ReplaceWith takes over
 * most state from another instance by reference. TestHistory.ProcessTest uses a SelectModel's
 * bucket and tolerance bands to turn raw tip counts into statistics and a pass or fail result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Drawing;


namespace JaldaTix
{
    /// <summary>
    /// Which side of a station address this data belongs to; ToString prints it as "Left" or
    /// "Right".
    /// </summary>
    public enum StationSide
    {
        Left,
        Right
    }

    /// <summary>
    /// Indices of the unit tree's status images: blank, green, yellow and red.
    /// </summary>
    public enum StationStatusIcons
    {
        N_A,
        Active,
        Repair,
        Failed
    }

    [Serializable]
    public class StationData
    {
        #region Events and Delegates

        /// <summary>
        /// Event payload carrying the station that raised the event; every Trigger* method passes
        /// this instance.
        /// </summary>
        public class StationDataUpdatedArgs : EventArgs
        {
            private StationData _data;
            public StationDataUpdatedArgs(StationData Data)
            {
                _data = Data;
            }

            public StationData Data
            {
                get { return _data; }
            }
        }

        public delegate void StationDataUpdated_Handler(object sender, StationDataUpdatedArgs e);

        /// <summary>
        /// NonSerialized on each event's backing field keeps subscribers out of the BinaryFormatter
        /// stream.
        /// </summary>
        [field: NonSerialized()]
        public event StationDataUpdated_Handler HistoryDataUpdated;
        // Event raised when data changes relating to the Station.
        [field: NonSerialized()]
        public event StationDataUpdated_Handler StationStatusUpdated;
        // Event raised when data changes relating to the Test List.
        [field: NonSerialized()]
        public event StationDataUpdated_Handler TestListUpdated;
        /// <summary>
        /// Raised by TriggerTestProgressUpdate.
        /// </summary>
        [field: NonSerialized()]
        public event StationDataUpdated_Handler TestProgressUpdated;
        // Event raised regularly to update the window relative to Units on the system.
        [field: NonSerialized()]
        public event StationDataUpdated_Handler UnitDataUpdated;

        #endregion Events and Delegates

        #region Public Enums

        [Serializable]
        public enum CommsStates
        {
            unknown = 0,
            ok = 1,
            lostComms = 2,
            error = 3
        }

        /// <summary>
        /// Values are spaced in steps of ten; the constructor starts every station in unknown (51)
        /// until a real state is assigned.
        /// </summary>
        [Serializable]
        public enum CycleStates
        {
            idle = 00,      // Outputs OFF - ready for new instruction.
            filling = 10,   // Filling tank - no outputs.
            full = 20,      // Go signal to nozzles.
            holding = 30,   // Counting Iterations.
            draining = 40,  // Opening drain timer valve.
            drainall = 50,  // Opening drain all timer valve.
            unknown = 51,
        }

        [Serializable]
        public enum StationErrorState
        {
            // No error has occurred,
            NoError = 0,
            // Drain did not drain within the timeout period.
            DrainTooSlow = 1,
            // The float switch did not assert in timeout during filling, or did not go inactive in timeout during holding.
            FloatSwitchFailure = 2,
            // Load cell OL Hi or OL Lo.
            LoadCellError = 3,
            // During iteration, the mass reading is insufficient to be within the expected nozzle output.
            FillOverflowUnderflow = 4,
            // During iteration, the mass reading overflows the catch bucket, and the test is unable to complete.
            FillOverflow = 5,
            // Station has taken longer than expected to firm the bucket mass.
            FillTimeout = 6
        }

        #endregion Public Enums

        #region Public Classes

        /// <summary>
        /// Five nozzle slots, addressed 1 to 5 through the indexer rather than from zero.
        /// </summary>
        [Serializable]
        public class NozzleSet
        {
            [Serializable]
            public class NozzleItem
            {
                public bool IsOpen { get; set; }
                public float? Rate { get; set; }
                public string Serial { get; set; }
            }
            public NozzleItem this[int index]
            {
                get { return getNozzleItem(index); }
                set { setNozzleItem(index, value); }
            }

            /// <summary>
            /// Zero-based store behind the one-based indexer, so nozzle 1 lives in _nozzles[0].
            /// </summary>
            private NozzleItem[] _nozzles = new NozzleItem[5];

            public NozzleSet()
            {
                for (int i = 0; i < 5; i++)
                {
                    _nozzles[i] = new NozzleItem();
                    _nozzles[i].Rate = null;
                    _nozzles[i].Serial = string.Empty;
                    _nozzles[i].IsOpen = false;
                }
            }

            /// <summary>
            /// Accepts 1 to 5 only; index 0 or 6 throws IndexOutOfRangeException. For example,
            /// index 3 returns _nozzles[2].
            /// </summary>
            private NozzleItem getNozzleItem(int index)
            {
                if (index > 0 && index <= 5)
                    return _nozzles[index - 1];
                else
                    throw new IndexOutOfRangeException("Nozzle index between 1 to 5 inclusively must be used.");
            }
            /// <summary>
            /// Same 1 to 5 range as the getter; the given item is stored by reference in that slot.
            /// </summary>
            private void setNozzleItem(int index, NozzleItem item)
            {
                if (index > 0 && index <= 5)
                    _nozzles[index - 1] = item;
                else
                    throw new IndexOutOfRangeException("Nozzle index between 1 to 5 inclusively must be used.");
            }
        }

        [Serializable]
        public class StationSWVersion
        {
            public int Major { get; set; }
            public int Minor { get; set; }
            public int Revision { get; set; }

            /// <summary>
            /// -1 marks a version not yet known, so ToString gives "-1.-1.-1" until the parts are
            /// set.
            /// </summary>
            public StationSWVersion()
            {
                Major = -1;
                Minor = -1;
                Revision = -1;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();

                sb.Append(Major).Append(".");
                sb.Append(Minor).Append(".");
                sb.Append(Revision);

                return sb.ToString();
            }
        }

        [Serializable]
        public class Test
        {
            /// <summary>
            /// Zero-based flags, unlike NozzleSet's indexer; flag i becomes bit i in NozzlesToInt.
            /// </summary>
            private bool[] _nozzles = new bool[5];

            public bool[] Nozzles
            {
                get { return _nozzles; }
                set { _nozzles = value; }
            }
            public int Iterations { get; set; }
            public float Rate { get; set; }

            public int NozzlesToInt()
            {
                return NozzlesToInt(Nozzles);
            }
            /// <summary>
            /// BitArray puts flag i into bit i, CopyTo packs the bits into four bytes, and
            /// BitConverter reads them as an Int32. For example, {true, false, true, false, false}
            /// sets bits 0 and 2 and gives 5. An array of more than 32 flags does not fit the
            /// four-byte buffer, and CopyTo throws.
            /// </summary>
            public static int NozzlesToInt(bool[] Nozzles)
            {
                BitArray ba = new BitArray(Nozzles);

                Byte[] byteArray = new byte[4];
                ba.CopyTo(byteArray, 0);
                return BitConverter.ToInt32(byteArray, 0);
            }
            /// <summary>
            /// Reverses NozzlesToInt but always returns 32 flags, one per bit of the int, not five;
            /// 5 gives true at indexes 0 and 2 and false everywhere else.
            /// </summary>
            public static bool[] GetNozzlesFromInt(int Value)
            {
                BitArray ba = new BitArray(new int[] { Value });

                var vals = new bool[ba.Count];
                ba.CopyTo(vals, 0);
                return vals;
            }
        }

        [Serializable]
        public class TestHistory
        {
            public ulong DatabaseID { get; set; }

            public DateTime TimeStampStart { get; set; }
            public DateTime TimeStampEnd { get; set; }

            public string StationSerial { get; set; }
            public string NozzleRates { get; set; }
            public string NozzleSerials { get; set; }

            public float ExpectedRate { get; set; }
            public int Iterations { get; set; }
            public float MeasureRate { get; set; }
            public float DispensedMass { get; set; }

            /// <summary>
            /// Two counts per row; ProcessTest takes the larger of each pair.
            /// </summary>
            public int[,] TipCounts { get; set; }
            public float TipAverage { get; set; }
            public float TipDeviation { get; set; }
            public float TipDeviationPct { get; set; }
            public int TipSpread { get; set; }
            public float TipSpreadPct { get; set; }
            public bool TestPassed { get; set; }
            public List<string> FailConditions { get; set; }

            /// <summary>
            /// -1 marks statistics that ProcessTest has not filled in yet; TestPassed starts true,
            /// and only a failed check clears it.
            /// </summary>
            public TestHistory()
            {
                TestPassed = true;
                FailConditions = new List<string>();
                TipAverage = -1;
                TipDeviation = -1;
                TipDeviationPct = -1;
                TipSpreadPct = -1;
                MeasureRate = -1;
            }

            /// <summary>
            /// Derives tip statistics from TipCounts and checks the rounded average against the
            /// tightest tolerance band for ExpectedRate. Returns the fail message, or an empty
            /// string if the average is in range.
            /// </summary>
            public string ProcessTest(SelectModel Model)
            {
                string fc = string.Empty;
                int tipSum = 0;
                // tipMin starts at int.MaxValue so the first row replaces it; tipMax starts at 0
                // because counts are compared upward.
                int tipMin = int.MaxValue;
                int tipMax = 0;

                int tipCount;
                int tipTemp = 0;

                // Calculating sums and variances.
                tipCount = TipCounts.Length / 2;
                // The row count is Length / 2, which relies on the second dimension being 2; a 3x2
                // array has length 6 and gives 3 rows.
                for (int i = 0; i < tipCount; i++)
                {
                    // The larger of the row's two counts is taken; a row of 48 and 50 contributes
                    // 50.
                    tipTemp = TipCounts[i, 0] > TipCounts[i, 1] ? TipCounts[i, 0] : TipCounts[i, 1];

                    tipSum += tipTemp;
                    tipMin = tipTemp < tipMin ? tipTemp : tipMin;
                    tipMax = tipTemp > tipMax ? tipTemp : tipMax;
                }

                // Calculating the outputs.
                TipAverage = (float)tipSum / Iterations;
                // The average above divides by Iterations, not by the row count. For example, a
                // sum of 300 with Iterations 3 gives 100; against 98 theoretical tips that is a
                // deviation of 2 and a TipDeviationPct of about 0.0204, which is a fraction, not a
                // percentage.
                TipDeviation = Math.Abs(Model.Bucket.TheoreticalTips - TipAverage);
                TipDeviationPct = TipDeviation / Model.Bucket.TheoreticalTips;

                float maxTol = float.MaxValue;
                // Bands are inclusive at both ends; where several bands contain ExpectedRate, the
                // smallest tolerance wins.
                foreach (TolerancePoint tp in Model.Tolerances)
                {
                    if (ExpectedRate >= tp.Lower && ExpectedRate <= tp.Upper)
                    {
                        if (tp.Tolerance < maxTol)
                            maxTol = tp.Tolerance;
                    }
                }

                // A rate outside every band has no tolerance.
                if (maxTol == float.MaxValue) maxTol = 0;

                // Both limits are rounded to one decimal. With 100 theoretical tips and a
                // tolerance of 0.05, the limits are 105.0 and 95.0; with no matching band, both
                // equal the theoretical count.
                float upperTipLimit = (float)Math.Round(Model.Bucket.TheoreticalTips * (1 + maxTol), 1);
                float lowerTipLimit = (float)Math.Round(Model.Bucket.TheoreticalTips * (1 - maxTol), 1);

                float rTipAverage = (float)Math.Round(TipAverage, 1);
                // The average is also rounded to one decimal before the check, so 94.96 becomes
                // 95.0 and passes against a lower limit of 95.0.
                if (rTipAverage > upperTipLimit || rTipAverage < lowerTipLimit)
                {
                    fc = string.Format("Tip average outside of specification. Average: {0:F1}. Tip Range: {1:F1}-{2:F1}.", rTipAverage, lowerTipLimit, upperTipLimit);
                    // FailConditions is appended to, never cleared here, so calling ProcessTest
                    // twice on a failing test records the message twice.
                    FailConditions.Add(fc);
                    TestPassed = false;
                }

                // If TipCounts has no rows, tipMin stays int.MaxValue and the spread comes out as
                // a large negative number.
                TipSpread = tipMax - tipMin;
                TipSpreadPct = TipSpread / Model.Bucket.TheoreticalTips;

                return fc;
            }
        }

        #endregion Public Classes

        #region Public Properties

        /// <summary>
        /// Defaults for a station that has not reported yet; Load or ReplaceWith later overwrite
        /// parts of these.
        /// </summary>
        public StationData()
        {
            CatchSize = 0;
            CurrentTest = 0;
            CurrentIteration = 0;

            CycleState = CycleStates.unknown;

            History = new List<TestHistory>();

            // Fixed 13-character buffer padded with NUL characters, the same length as
            // StationSerial.
            LoadCellSerial = new char[] { '-', '-', '-', '-', '\0', '\0', '\0', '\0', '\0', '\0', '\0', '\0', '\0' };

            Model = new SelectModel();
            Nozzles = new NozzleSet();
            // One-based nozzle indexes; the default rates double from 25 up to 400.
            Nozzles[1].Rate = 25;
            Nozzles[2].Rate = 50;
            Nozzles[3].Rate = 100;
            Nozzles[4].Rate = 200;
            Nozzles[5].Rate = 400;

            OutputStream = new List<string>();

            RunIn = false;
            RunInCount = 10000;

            StationSerial = new char[] { 'N', 'o', ' ', 'C', 'o', 'm', 'm', 's', ' ', 'y', 'e', 't', '\0' };
            StationVersion = new StationSWVersion();

            Tests = new List<Test>();

            ButtonState = 0x00;
        }

        public byte Address { get; set; }
        public bool AutoPDF { get; set; }
        public bool AutoPrint { get; set; }
        public int ButtonState { get; set; }
        public float CalibratedMass { get; set; }
        public float CalibratedRate { get; set; }
        public float CatchSize { get; set; }
        public CommsStates CommsStatus { get; set; }
        public int CurrentIteration { get; set; }
        public int CurrentNozzle { get; set; }
        public int CurrentTest { get; set; }
        public CycleStates CycleState { get; set; }
        public float DispensedMass { get; set; }
        public float DrainTime { get; set; }
        public StationErrorState ErrorState { get; set; }
        public bool FlagError { get; set; }
        public List<TestHistory> History { get; set; }
        public char[] LoadCellSerial { get; set; }
        public float LoadCellMass { get; set; }
        public float MeasuredRate { get; set; }
        public SelectModel Model { get; set; }
        public NozzleSet Nozzles { get; set; }

        private int[] _tipCount = new int[2];
        public int[] TipCount {
            get { return _tipCount; }
            set {
                // Arrays of length 0, 1 or 2 are accepted as they are; only longer arrays are
                // rejected, and a null value throws when its Length is read.
                if (value.Length <= 2)
                {
                    _tipCount = value;
                }
                else
                    throw new ArgumentException("Supplied array cannot have length longer than 2.");
            }
        }
        public List<string> OutputStream { get; set; }
        /// <summary>
        /// Callers lock on this around OutputStream; ReplaceWith swaps the list reference but keeps
        /// this lock object.
        /// </summary>
        public readonly object OutputStream_lock = new object();
        public Color OutputColour { get; set; }
        public float PercentComplete { get; set; }
        public bool TestBothReedSwitches { get; set; }
        public bool ProcessRunning { get; set; }
        public float PLCCatchSize { get; set; }
        public bool RunIn { get; set; }
        public int RunInCount { get; set; }
        public char[] StationSerial { get; set; }
        public StationSWVersion StationVersion { get; set; }
        public StationSide Side { get; set; }
        public bool TestCompleted { get; set; }
        public List<Test> Tests { get; set; }
        public int TotalIterations { get; set; }
        public bool WettingCycle { get; set; }

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// A missing file is silently ignored. Errors while deserialising are logged rather than
        /// thrown, but a failure to open the file is outside the try block and propagates to the
        /// caller.
        /// </summary>
        public void Load(string FilePath)
        {
            if (File.Exists(FilePath))
            {
                using (Stream openFileStream = System.IO.File.Open(FilePath, FileMode.Open))
                {
                    BinaryFormatter deserializer = new BinaryFormatter();
                    try
                    {
                        Load_ExtractData((StationData)deserializer.Deserialize(openFileStream));
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(String.Format("Failed to load station data.\n{0}", ex.ToString()));
                    }
                }
            }
        }
        /// <summary>
        /// Copies only settings from the loaded instance; live readings, history, serial and
        /// address stay as they were.
        /// </summary>
        private void Load_ExtractData(StationData Data)
        {
            AutoPDF = Data.AutoPDF;
            AutoPrint = Data.AutoPrint;
            Model = Data.Model;
            Nozzles = Data.Nozzles;
            RunIn = Data.RunIn;
            RunInCount = Data.RunInCount;
            TestBothReedSwitches = Data.TestBothReedSwitches;
            Tests = Data.Tests;
            WettingCycle = Data.WettingCycle;
        }

        /// <summary>
        /// Invokes the event only if it has subscribers; each Trigger* method reaches its event
        /// through one of these On* methods.
        /// </summary>
        protected void OnHistoryDataUpdated(StationDataUpdatedArgs e)
        {
            if (HistoryDataUpdated != null)
                HistoryDataUpdated(this, e);
        }
        protected void OnStationStatusUpdated(StationDataUpdatedArgs e)
        {
            if (StationStatusUpdated != null)
                StationStatusUpdated(this, e);
        }
        protected void OnTestListUpdated(StationDataUpdatedArgs e)
        {
            if (TestListUpdated != null)
                TestListUpdated(this, e);
        }
        protected void OnTestProgressUpdated(StationDataUpdatedArgs e)
        {
            if (TestProgressUpdated != null)
                TestProgressUpdated(this, e);
        }
        protected void OnUnitDataUpdated(StationDataUpdatedArgs e)
        {
            if (UnitDataUpdated != null)
                UnitDataUpdated(this, e);
        }

        /// <summary>
        /// Copies by reference, so History, Tests, Nozzles, Model, OutputStream and the tip array
        /// become shared with NewData rather than copied. Address, Side, serials, version and event
        /// subscribers are left unchanged.
        /// </summary>
        public void ReplaceWith(StationData NewData)
        {
            _tipCount = NewData._tipCount;
            AutoPDF = NewData.AutoPDF;
            AutoPrint = NewData.AutoPrint;
            CalibratedMass = NewData.CalibratedMass;
            CalibratedRate = NewData.CalibratedRate;
            CurrentIteration = NewData.CurrentIteration;
            CurrentNozzle = NewData.CurrentNozzle;
            CurrentTest = NewData.CurrentTest;
            CycleState = NewData.CycleState;
            DispensedMass = NewData.DispensedMass;
            ErrorState = NewData.ErrorState;
            History = NewData.History;
            MeasuredRate = NewData.MeasuredRate;
            Model = NewData.Model;
            Nozzles = NewData.Nozzles;
            OutputStream = NewData.OutputStream;
            PercentComplete = NewData.PercentComplete;
            TestBothReedSwitches = NewData.TestBothReedSwitches;
            TestCompleted = NewData.TestCompleted;
            Tests = NewData.Tests;
            TotalIterations = NewData.TotalIterations;
        }

        /// <summary>
        /// Saves the Station data to the specified filepath.
        /// </summary>
        /// <param name="FilePath">Filepath to be used for the save</param>
        public void Save(string FilePath)
        {
            // Need a static copy, otherwise the handlers would attempt to be serialised. The
            // copy's handlers are cleared, so this station keeps its own.
            StationData copy = (StationData)MemberwiseClone();
            // MemberwiseClone copies the delegate references, so clearing them on the copy leaves
            // this instance's subscribers in place.
            copy.HistoryDataUpdated = null;
            copy.StationStatusUpdated = null;
            copy.TestListUpdated = null;
            copy.TestProgressUpdated = null;
            copy.UnitDataUpdated = null;

            // File.Create overwrites any existing file at the path.
            using (Stream SaveFileStream = File.Create(FilePath))
            {
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(SaveFileStream, copy);
            }
        }
        
        /// <summary>
        /// Returns a string for the tolerances based on the list provided in Model.Tolerances.
        /// </summary>
        public static string TolerancesToString(SelectModel Model)
        {
            // Each tolerance point produces three '|'-separated fields: rate range, ± percentage
            // and tip range. For a band from 0 to 50 with tolerance 0.05 and 100 theoretical tips,
            // that is "0 - 50 mm/hr|±5.0 %|95.0 - 105.0". The tip range here is not rounded like
            // ProcessTest's limits, only formatted to one decimal.
            StringBuilder ts = new StringBuilder();

            foreach (TolerancePoint tp in Model.Tolerances)
            {
                ts.AppendFormat("{0} - {1} mm/hr|", tp.Lower.ToString(), tp.Upper.ToString());
                ts.AppendFormat("±{0:F1} %|", tp.Tolerance * 100.0f);

                float tplow = Model.Bucket.TheoreticalTips * (1.0f - tp.Tolerance);
                float tphigh = Model.Bucket.TheoreticalTips * (1.0f + tp.Tolerance);
                ts.AppendFormat("{0:F1} - {1:F1}|", tplow, tphigh);
            }
            if (Model.Tolerances.Count > 0)
            {
                // Drops the trailing '|'; an empty tolerance list returns an empty string.
                ts.Remove(ts.Length - 1, 1);
            }

            return ts.ToString();
        }

        /// <summary>
        /// Returns the Station Address and Side.
        /// </summary>
        public override string ToString()
        {
            // The address is zero-padded to two digits, so address 3 on the left gives "03 Left".
            return string.Format("{0:D2} ", Address) + (Side == StationSide.Left ? "Left" : "Right");
        }

        /// <summary>
        /// Raises the event with this instance as both sender and payload; the same pattern holds
        /// for the four Trigger* methods below.
        /// </summary>
        public void TriggerHistoryDataUpdate()
        {
            OnHistoryDataUpdated(new StationDataUpdatedArgs(this));
        }

        public void TriggerStationStatusUpdate()
        {
            OnStationStatusUpdated(new StationDataUpdatedArgs(this));
        }
        public void TriggerTestListUpdate()
        {
            OnTestListUpdated(new StationDataUpdatedArgs(this));
        }
        public void TriggerTestProgressUpdate()
        {
            OnTestProgressUpdated(new StationDataUpdatedArgs(this));
        }
        public void TriggerUnitDataUpdate()
        {
            OnUnitDataUpdated(new StationDataUpdatedArgs(this));
        }

        #endregion Methods
    }
}
