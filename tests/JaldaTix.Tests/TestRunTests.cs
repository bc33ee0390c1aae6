using System;
using System.IO;
using Mono.Data.Sqlite;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JaldaTix;
using Xunit;

public class TestRunTests
{
    // Runs one test of one iteration on unit 01 Left against the station stand-in, polled as the
    // main window polls, and waits for the run to end. The start is the Start button's unless
    // given.
    private static StationData Run(string standInArgs, bool bothReedSwitches, Action<StationCtrl> start = null)
    {
        using (Peer peer = new Peer("COM23", "2 --cycle 3 " + standInArgs))
        {
            StationCtrl station = Rig.Station(1, 0);
            // The user picks the station in the tree, which also clears an earlier run's error flag.
            Rig.Main.tvUnitList.SelectedNode = Rig.Main.tvUnitList.Nodes[0];
            // Selecting node 0 first makes this a real change of selection even when the station
            // was already selected by an earlier run.
            Rig.Main.tvUnitList.SelectedNode = Rig.Main.tvUnitList.Nodes[2].Nodes[0];
            StationData data = station.Data;
            data.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
            // The ticks give every run its own product ID, so StoredRow finds only this run's row.
            data.Model.Serial = "SN" + DateTime.Now.Ticks;
            data.TestBothReedSwitches = bothReedSwitches;
            data.WettingCycle = false;
            data.RunIn = false;
            StationData.Test test = new StationData.Test { Iterations = 1, Rate = 100 };
            test.Nozzles[2] = true;
            data.Tests = new System.Collections.Generic.List<StationData.Test> { test };
            // A fault seen by an earlier test stands until this stand-in is polled.
            for (int i = 0; i < 100 && (data.CycleState != StationData.CycleStates.idle || data.ErrorState != StationData.StationErrorState.NoError); i++) Rig.Pump(100);

            // Cleared before the start, so the wait below is for this run alone.
            data.TestCompleted = false;
            (start ?? (s => s.StartProcess()))(station);
            // At most 600 pumps of 100 ms. Each pump lets the window's handlers run on this
            // thread.
            for (int i = 0; i < 600 && !data.TestCompleted; i++) Rig.Pump(100);
            return data;
        }
    }

    /// <summary>
    /// The database path is everything after the 12 characters of "Data Source=", with backslashes
    /// turned into slashes. For example, "Data Source=data\Test.db" gives "data/Test.db".
    /// </summary>
    private static readonly string DatabaseFile = FormMain.DBFileConnStr.Substring(FormMain.DBFileConnStr.IndexOf("Data Source=") + 12).Replace('\\', '/');

    private static object[] StoredRow(StationData data)
    {
        using (SqliteConnection database = new SqliteConnection("Data Source=" + DatabaseFile))
        {
            database.Open();
            // Columns by index: 0 StationID, 1 Count01L, 2 Count01R, 3 Mean, 4 PassText, 5
            // FailReason. The method returns null when the run stored no row.
            SqliteCommand select = new SqliteCommand("SELECT StationID, Count01L, Count01R, Mean, PassText, FailReason FROM TestData WHERE ProductID = @ProductID", database);
            select.Parameters.AddWithValue("@ProductID", data.Model.Name + "_" + data.Model.Serial);
            System.Data.Common.DbDataReader reader = select.ExecuteReader();
            if (!reader.Read()) return null;
            object[] row = new object[reader.FieldCount];
            reader.GetValues(row);
            return row;
        }
    }

    [Fact]
    public void ATestRunAgainstTheStationIsJudgedAndStored()
    {
        StationData data = Run("--tips 104", false);
        Assert.Equal("Test Complete.", data.OutputStream[0]);
        Assert.True(data.History.Single().TestPassed);
        object[] row = StoredRow(data);
        Assert.Equal("STN0001", row[0]);
        Assert.Equal(104L, Convert.ToInt64(row[1]));
        Assert.Equal(104.0, Convert.ToDouble(row[3]));
        Assert.Equal("Pass", row[4]);
    }

    [Fact]
    public void ReedSwitchesTwoTipsApartFailTheTest()
    {
        StationData data = Run("--tips 104,102", true);
        // On failure, the message shows the cycle state, the comms status and the output lines.
        Assert.True(data.TestCompleted, data.CycleState + " " + data.CommsStatus + " " + String.Join("|", data.OutputStream));
        object[] row = StoredRow(data);
        Assert.Equal("Fail", row[4]);
        Assert.Contains("Reed sw. mismatch", (string)row[5]);
    }

    [Fact]
    public void WetOnlyRunsAWettingCycle()
    {
        StationData data = Run("", false, s => s.StartWetting());
        Assert.Equal("Wetting Cycle Complete.", data.OutputStream[0]);
    }

    [Fact]
    public void AbortDuringATestStopsTheStation()
    {
        StationData data = Run("--cycle 30", false, s =>
        {
            s.StartProcess();
            // Waits up to 30 s for the cycle to reach filling or a later state, so the abort lands
            // during the test. The longer cycle argument keeps the test running meanwhile.
            for (int i = 0; i < 300 && s.Data.CycleState < StationData.CycleStates.filling; i++) Rig.Pump(100);
            s.AbortProcess();
        });
        Assert.Equal("Test aborted by user.", data.OutputStream[0]);
        Assert.Equal(StationData.CycleStates.idle, data.CycleState);
    }

    [Fact]
    public void AFaultDuringATestAbortsItWithTheFaultsText()
    {
        StationData data = Run("--fault 1:Left:1", false);
        Assert.Equal("ERROR.", data.OutputStream[0]);
        Assert.Equal("Drain too slow. Suspected blocked nozzle.", data.OutputStream[1]);
        Assert.Equal(StationData.CycleStates.idle, data.CycleState);
        // A run aborted by a fault stores no row.
        Assert.Null(StoredRow(data));
    }

    [Fact]
    public void AnInchCatchSizeReachesTheStationAsItsRadiusInMillimetres()
    {
        StationData data = Run("", false, s =>
        {
            // The station holds the run's nozzle already, with another catch size.
            MODBUS.Instance.AddMessage(new ModbusMessage { UnitAddress = 1, MessageType = 0x10, StartMemory = 8, Data = new object[] { BitConverter.GetBytes(4f), BitConverter.GetBytes(100f) } });
            for (int i = 0; i < 100 && !(s.Data.CurrentNozzle == 4 && s.Data.PLCCatchSize == 100f); i++) Rig.Pump(100);
            // The TB8 model is chosen after the station holds the other size, so the start has to
            // send its own.
            s.Data.Model = FormMain.TbrgModels.Models.Single(m => m.Name == "TB8").ToSelectModel();
            s.StartProcess();
        });
        Assert.True(data.TestCompleted);
        // 101.6 is 4 × 25.4, a radius of four inches in millimetres.
        Assert.Equal(101.6f, data.PLCCatchSize);
    }

    [Fact]
    public void ATestWhoseResultCannotBeStoredIsAborted()
    {
        // A directory takes the database file's place, so storing the result fails. The finally
        // block puts the file back even if Run throws.
        File.Move(DatabaseFile, DatabaseFile + ".away");
        Directory.CreateDirectory(DatabaseFile);
        StationData data;
        try
        {
            data = Run("--tips 104", false);
        }
        finally
        {
            Directory.Delete(DatabaseFile);
            File.Move(DatabaseFile + ".away", DatabaseFile);
        }
        Assert.Equal("Test aborted due to system error.", data.OutputStream[0]);
        Assert.Equal("Failed to save test data to database.", data.OutputStream[1]);
    }
}
