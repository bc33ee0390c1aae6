/*
 * Start-up tests: the unit tree the main window builds, a station update that arrives after the
 * window closed, and the station page showing history for a model without a bucket.
 */
using System.Data;
using System.Threading;
using System.Windows.Forms;
using JaldaTix;
using Xunit;

public class StartTests
{
    [Fact]
    public void MainWindowHostsAStationControlForEachSideOfEachUnit()
    {
        using (FormMain form = new FormMain())
        {
            CalibMain main = (CalibMain)form.Controls["calibMain"];
            TreeNodeCollection nodes = main.tvUnitList.Nodes;
            Assert.Equal("All Stations", nodes[0].Text);
            // Node 0 is "All Stations", and unit n sits at index n + 1. Four units, for example,
            // give six nodes, with unit 1 at index 2.
            Assert.Equal(2 + JaldaTix.Properties.Settings.Default.NumberOfUnits, nodes.Count);
            for (int unit = 1; unit <= JaldaTix.Properties.Settings.Default.NumberOfUnits; unit++)
            {
                TreeNode node = nodes[unit + 1];
                Assert.Equal(unit.ToString("D2"), node.Text);
                // Child 0 of a unit node is its Left station and child 1 its Right; both share the
                // main control's report.
                StationCtrl left = (StationCtrl)node.Nodes[0].Tag, right = (StationCtrl)node.Nodes[1].Tag;
                Assert.Equal(StationSide.Left, left.Data.Side);
                Assert.Equal(StationSide.Right, right.Data.Side);
                Assert.Equal(unit, left.Data.Address);
                Assert.Same(main.ReportInstance, left.ReportInstance);
            }
        }
    }

    [Fact]
    public void AStationUpdateArrivingAfterTheMainWindowClosedIsDropped()
    {
        FormMain form = new FormMain();
        form.Show();
        TreeView units = ((CalibMain)form.Controls["calibMain"]).tvUnitList;
        // Unit 01's Left station is selected, so the window shows it when it closes.
        units.SelectedNode = units.Nodes[2].Nodes[0];
        StationData data = ((StationCtrl)units.SelectedNode.Tag).Data;
        form.Close();
        System.Exception failure = null;
        // The update is raised from another thread, as a poll would raise it. Its exception is
        // kept for the assertion, because an exception left unhandled on that thread would end the
        // test process instead of failing the test.
        Thread poll = new Thread(() =>
        {
            try { data.TriggerTestProgressUpdate(); }
            catch (System.Exception ex) { failure = ex; }
        });
        poll.Start();
        poll.Join();
        Assert.Null(failure);
    }

    [Fact]
    public void TheStationPageShowsTheHistoryOfAModelWithNoBucket()
    {
        using (JaldaTix.Properties.StationUI page = new JaldaTix.Properties.StationUI())
        {
            StationCtrl station = new StationCtrl(2, StationSide.Right);
            station.Data.Model.Bucket = null;
            // The history's TipAverage of 104 must show as the text "104" in the Average column.
            station.Data.History.Add(new StationData.TestHistory { ExpectedRate = 100, Iterations = 1, TipCounts = new int[,] { { 104, 104 } }, TipAverage = 104 });
            page.LoadStationControl(station);
            Assert.Equal("104", Ui.Field<DataTable>(page, "dtHistory").Rows[0]["Average"]);
        }
    }
}
