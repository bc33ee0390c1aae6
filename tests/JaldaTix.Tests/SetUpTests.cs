/*
 * Tests of the set-up dialog on a station built from the default model. SetUp fills in the serial,
 * the wetting cycle, a rate and serial for one nozzle row, and two one-nozzle test rows, then
 * presses OK. The other tests save and load a test list through the dialog's file dialogs,
 * round-trip a station through a file, and close the bucket list when there is no bucket. Each
 * dialog is used only through its fields and handlers and is disposed afterwards.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using JaldaTix;
using Xunit;

public class SetUpTests
{
    private static StationData SetUp()
    {
        StationData station = new StationData();
        station.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
        using (CalibSetUp setup = new CalibSetUp(station))
        {
            Ui.Field<TextBox>(setup, "tbSerial").Text = "SN123";
            Ui.Field<CheckBox>(setup, "cbWettingCycle").Checked = true;
            DataTable nozzles = Ui.Field<DataTable>(setup, "dtNozzles");
            // Row 2 of the nozzle table is the one the station holds as Nozzles[3].
            nozzles.Rows[2]["Rate"] = 120f;
            nozzles.Rows[2]["Serial"] = "N3";
            DataTable tests = Ui.Field<DataTable>(setup, "dtTests");
            foreach (string nozzle in new[] { "Noz3", "Noz4" })
            {
                // Each row ticks a single nozzle column and sets two iterations.
                DataRow row = tests.NewRow();
                row[nozzle] = true;
                row["Iterations"] = 2;
                tests.Rows.Add(row);
            }
            Ui.Call(setup, "btnOK_Click");
        }
        return station;
    }

    [Fact]
    public void OkInTheSetUpDialogWritesTheSetUpToTheStation()
    {
        StationData station = SetUp();
        Assert.Equal("SN123", station.Model.Serial);
        Assert.Equal("N3", station.Nozzles[3].Serial);
        Assert.Equal(2, station.Tests.Count);
        Assert.Equal(120f, station.Tests[0].Rate);
        // The Noz3 test takes the 120 set in row 2. The Noz4 test takes 200 from the row that was
        // left unchanged.
        Assert.Equal(200f, station.Tests[1].Rate);
        Assert.True(station.Tests[1].Nozzles[3]);
        Assert.Equal(2, station.Tests[1].Iterations);
    }

    // Answers the set-up dialog's file dialog with the given file, as the user does.
    private static void Choose(CalibSetUp setup, string dialog, string file)
    {
        Ui.Field<FileDialog>(setup, dialog).FileName = file;
        // The file dialog blocks the handler that opens it, so the answer has to come from a
        // timer. A Windows Forms timer ticks on the UI thread's message loop, which the open
        // dialog keeps running. After 200 ms it clicks the accept button of the last open form,
        // the file dialog, which already holds the file name.
        Timer timer = new Timer { Interval = 200 };
        timer.Tick += (sender, e) =>
        {
            // Disposed first, so the timer ticks only once.
            timer.Dispose();
            ((Button)Application.OpenForms[Application.OpenForms.Count - 1].AcceptButton).PerformClick();
        };
        timer.Start();
    }

    [Fact]
    public void ASavedTestListKeepsTheStationsTestsAndLoadsIntoAnother()
    {
        StationData station = SetUp(), other = new StationData();
        string file = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".tst");
        using (CalibSetUp setup = new CalibSetUp(station))
        {
            Choose(setup, "dlgSaveTest", file);
            Ui.Call(setup, "btnTestSave_Click");
            // Cancel after saving. The assertion below shows that saving the list left the
            // station's tests as they were.
            Ui.Call(setup, "btnCancel_Click");
        }
        Assert.Equal(2, station.Tests.Count);

        other.Nozzles[3].Rate = 120f;
        using (CalibSetUp setup = new CalibSetUp(other))
        {
            Choose(setup, "dlgLoadTest", file);
            Ui.Call(setup, "btnTestLoad_Click");
            // OK writes the loaded list into the second station.
            Ui.Call(setup, "btnOK_Click");
        }
        Assert.Equal(2, other.Tests.Count);
        Assert.True(other.Tests[1].Nozzles[3]);
        Assert.Equal(2, other.Tests[1].Iterations);
    }

    [Fact]
    public void ASavedStationLoadsBackWithItsSetUp()
    {
        StationData station = SetUp();
        string file = Path.GetTempFileName();
        bool updated = false;
        station.TestListUpdated += (sender, e) => updated = true;
        station.Save(file);
        // The handler was attached before Save, so this checks that TriggerTestListUpdate raises
        // TestListUpdated.
        station.TriggerTestListUpdate();
        Assert.True(updated);

        StationData loaded = new StationData();
        loaded.Load(file);
        Assert.Equal(station.Model.Name, loaded.Model.Name);
        Assert.Equal("SN123", loaded.Model.Serial);
        Assert.Equal(120f, loaded.Nozzles[3].Rate);
        Assert.Equal(2, loaded.Tests.Count);
        Assert.Equal(200f, loaded.Tests[1].Rate);
        Assert.True(loaded.WettingCycle);
    }

    [Fact]
    public void ClosingTheBucketListOfAStationWithNoBucketChoosesNone()
    {
        StationData station = new StationData();
        station.Model = FormMain.TbrgModels.DefaultModel.ToSelectModel();
        // A model with no bucket. Closing the list must then leave nothing selected (-1).
        station.Model.Bucket = null;
        using (CalibSetUp setup = new CalibSetUp(station))
        {
            Ui.Call(setup, "cmbBucket_DropDownClosed");
            Assert.Equal(-1, Ui.Field<ComboBox>(setup, "cmbBucket").SelectedIndex);
        }
    }
}
