/*
 * UI tests drive the CellCalibration wizard through its private controls, as a user would, while a
 * Peer is held open on a separate port for each test. Rig.Pump is called after each click and
 * while waiting, and results are read back from Rig's station data. One test checks that the mean
 * of three weighings reaches only the chosen side, and the other that aborting returns that side's
 * cycle to idle.
 */
using System;
using System.Windows.Forms;
using JaldaTix;
using Xunit;

public class CalibrationTests
{
    // Presses the wizard's main button, as the user does, once the step shows it.
    private static void Next(CellCalibration wizard)
    {
        Button next = Ui.Field<Button>(wizard, "btnMulti");
        for (int i = 0; i < 300 && !next.Visible; i++) Rig.Pump(100);
        next.PerformClick();
        Rig.Pump(100);
    }

    /// <summary>
    /// Returns the text even if the wanted words never appear, so a timeout shows up as a failed
    /// assert in the caller.
    /// </summary>
    private static string WaitFor(CellCalibration wizard, string text)
    {
        TextBox instructor = Ui.Field<TextBox>(wizard, "tbInstructor");
        for (int i = 0; i < 600 && !instructor.Text.Contains(text); i++) Rig.Pump(100);
        return instructor.Text;
    }

    private static CellCalibration Open(string station, string mode, string rate = "100")
    {
        CellCalibration wizard = new CellCalibration(Rig.Main.tvUnitList.Nodes);
        wizard.Show();
        Next(wizard);
        Ui.Field<ListBox>(wizard, "lbStationSelect").SelectedItem = station;
        // mode names the button that picks the cycle kind, either btnMulti or btnMultiAlt.
        Ui.Field<Button>(wizard, mode).PerformClick();
        ((RadioButton)wizard.Controls.Find("rbNozzle3", true)[0]).Checked = true;
        Next(wizard);
        Ui.Field<TextBox>(wizard, "tbInput").Text = rate;
        Next(wizard);
        return wizard;
    }

    [Fact]
    public void TheMeanOfThreeWeighedRunsIsSentToTheChosenSide()
    {
        using (Peer peer = new Peer("COM24", "2 --cycle 2"))
        using (CellCalibration wizard = Open("02 Right", "btnMulti", "200"))
        {
            TextBox input = Ui.Field<TextBox>(wizard, "tbInput");
            Next(wizard);
            // 652, 653 and 654 average to 653, the mass checked on side 1 below; side 0 must not
            // receive it.
            foreach (string weight in new[] { "652", "653", "654" })
            {
                Next(wizard);
                Next(wizard);
                WaitFor(wizard, "WEIGH VESSEL");
                input.Text = weight;
                Next(wizard);
            }
            Next(wizard);
            Assert.StartsWith("The calibration is complete.", WaitFor(wizard, "The calibration is complete."));
            Assert.Equal(653f, Rig.Station(2, 1).Data.CalibratedMass);
            Assert.NotEqual(653f, Rig.Station(2, 0).Data.CalibratedMass);
            // The cycle ran at the entered rate, written where the station holds its catch size.
            Assert.Equal(200f, Rig.Station(2, 1).Data.PLCCatchSize);
        }
    }

    [Fact]
    public void AbortStopsTheCycleOfTheChosenSide()
    {
        using (Peer peer = new Peer("COM25", "2 --cycle 30"))
        using (CellCalibration wizard = Open("02 Right", "btnMultiAlt"))
        {
            StationData right = Rig.Station(2, 1).Data, left = Rig.Station(2, 0).Data;
            Next(wizard);
            Next(wizard);
            Next(wizard);
            WaitFor(wizard, "Status :");
            Assert.NotEqual(StationData.CycleStates.idle, right.CycleState);
            Assert.Equal(StationData.CycleStates.idle, left.CycleState);
            Next(wizard);
            Assert.StartsWith("ABORT BUTTON PRESSED !!!", WaitFor(wizard, "ABORT"));
            // right was fetched once before the abort, so this wait relies on that object being
            // updated in place; it gives up after 50 pumps.
            for (int i = 0; i < 50 && right.CycleState != StationData.CycleStates.idle; i++) Rig.Pump(100);
            Assert.Equal(StationData.CycleStates.idle, right.CycleState);
        }
    }
}
