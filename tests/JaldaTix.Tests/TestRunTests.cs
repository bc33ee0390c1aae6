using System;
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
            Rig.Main.tvUnitList.SelectedNode = Rig.Main.tvUnitList.Nodes[2].Nodes[0];
            StationData data = station.Data;
            data.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
            data.Model.Serial = "SN" + DateTime.Now.Ticks;
            data.TestBothReedSwitches = bothReedSwitches;
            data.WettingCycle = false;
            data.RunIn = false;
            StationData.Test test = new StationData.Test { Iterations = 1, Rate = 100 };
            test.Nozzles[2] = true;
            data.Tests = new System.Collections.Generic.List<StationData.Test> { test };
            // A fault seen by an earlier test stands until this stand-in is polled.
            for (int i = 0; i < 100 && (data.CycleState != StationData.CycleStates.idle || data.ErrorState != StationData.StationErrorState.NoError); i++) Rig.Pump(100);

            data.TestCompleted = false;
            (start ?? (s => s.StartProcess()))(station);
            for (int i = 0; i < 600 && !data.TestCompleted; i++) Rig.Pump(100);
            return data;
        }
    }

    private static object[] StoredRow(StationData data)
    {
        string file = FormMain.DBFileConnStr.Substring(FormMain.DBFileConnStr.IndexOf("Data Source=") + 12).Replace('\\', '/');
        using (SqliteConnection database = new SqliteConnection("Data Source=" + file))
        {
            database.Open();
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
        Assert.Null(StoredRow(data));
    }
}
