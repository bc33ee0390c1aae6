using System.Threading;
using System.Windows.Forms;
using JaldaTix;

/// <summary>
/// One main window, shown, polls the units for every test that runs a station, as in the program.
/// </summary>
public static class Rig
{
    public static readonly FormMain Form = Show(new FormMain());

    private static FormMain Show(FormMain form)
    {
        form.Show();
        return form;
    }

    public static CalibMain Main
    {
        get { return (CalibMain)Form.Controls["calibMain"]; }
    }

    /// <summary>
    /// The station control of a unit's side (0 Left, 1 Right) in the main window's tree.
    /// </summary>
    public static StationCtrl Station(int unit, int side)
    {
        return (StationCtrl)Main.tvUnitList.Nodes[unit + 1].Nodes[side].Tag;
    }

    public static void Pump(int milliseconds)
    {
        Application.DoEvents();
        Thread.Sleep(milliseconds);
    }
}
