/*
 * Shows one row per station and refreshes a row whenever that station raises any of its four
 * update events. Rows are matched to stations by position: item N in the list view belongs to
 * _stations[N]. Station events may come from other threads and are re-run on the UI thread before
 * the row is found with IndexOf. While the page is visible, a one-second timer also refreshes
 * every row.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace JaldaTix
{
    /// <summary>
    /// The "All Stations" page: one row per station added, kept current by the station's update
    /// events.
    /// </summary>
    public partial class StationOverview : UserControl
    {
        /// <summary>
        /// The index in this list is also the row index in lvStations, so the two must change
        /// together.
        /// </summary>
        private readonly List<StationData> _stations = new List<StationData>();

        private delegate void StationDataEvent_Delegate(object sender, StationData.StationDataUpdatedArgs e);

        public StationOverview()
        {
            InitializeComponent();
        }

        public void AddStation(StationData Data)
        {
            _stations.Add(Data);
            // The blank item gets one empty sub-item per column, so UpdateStation can set every
            // SubItems[i]. The values array must have as many entries as there are columns.
            lvStations.Items.Add(new ListViewItem(new string[lvStations.Columns.Count]));
            // The row is filled before the events are hooked.
            UpdateStation(_stations.Count - 1);
            Data.StationStatusUpdated += Station_Updated;
            Data.TestProgressUpdated += Station_Updated;
            Data.TestListUpdated += Station_Updated;
            Data.UnitDataUpdated += Station_Updated;
        }

        private void Station_Updated(object sender, StationData.StationDataUpdatedArgs e)
        {
            if (!IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new StationDataEvent_Delegate(Station_Updated), new object[] { sender, e });
                return;
            }
            UpdateStation(_stations.IndexOf(e.Data));
        }

        /// <summary>
        /// Comms state changes raise no event, so the shown page is also refreshed each second.
        /// </summary>
        private void StationOverview_VisibleChanged(object sender, EventArgs e)
        {
            // The timer runs only while the page is shown. The direct call brings the page up to
            // date straight away instead of one second later.
            tmrRefresh.Enabled = Visible;
            tmrRefresh_Tick(sender, e);
        }

        private void tmrRefresh_Tick(object sender, EventArgs e)
        {
            for (int i = 0; i < _stations.Count; i++) UpdateStation(i);
        }

        private void UpdateStation(int Index)
        {
            StationData data = _stations[Index];
            string status;
            // OutputStream is guarded by this lock. Only its first line is copied while the lock
            // is held.
            lock (data.OutputStream_lock)
            {
                status = data.OutputStream.Count > 0 ? data.OutputStream[0] : string.Empty;
            }
            string[] values = new string[]
            {
                data.ToString(),
                data.CommsStatus.ToString(),
                new string(data.StationSerial).TrimEnd('\0'),
                data.StationVersion.ToString(),
                new string(data.LoadCellSerial).TrimEnd('\0'),
                String.Format("{0} / {1}", data.TipCount[0], data.TipCount[1]),
                data.CycleState.ToString(),
                String.Format("{0} {1}", data.Model.Name, data.Model.Serial),
                status
            };
            ListViewItem item = lvStations.Items[Index];
            for (int i = 0; i < values.Length; i++)
            {
                item.SubItems[i].Text = values[i];
            }
        }
    }
}
