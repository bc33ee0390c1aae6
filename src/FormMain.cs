/*
 * Sets up the main window and the program's shared static state: the data folder, the results
 * database, the loaded product models and the serial port link. Static field initializers run in
 * textual order before the static constructor body, so the folder exists and the models are loaded
 * before the database is created. The instance constructor hooks the comms events and fills the
 * port list. Choosing a port saves it in the user settings, then opens that port or closes the
 * current one. Comms events can arrive on other threads, so they are re-run on the UI thread.
 */
using System;
using System.Configuration;
using System.Data.OleDb;
using System.IO;
using System.Windows.Forms;
using JaldaTix.Properties;

namespace JaldaTix
{
    public partial class FormMain : Form
    {
        /// <summary>
        /// The program's data folder. It is created here, before anything logs or saves to it.
        /// </summary>
        public static readonly string AppDataLoc = Directory.CreateDirectory(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "JaldaTix")).FullName;
        /// <summary>
        /// Only the path is set here; this folder is not created.
        /// </summary>
        public static readonly string ImageDirectory = AppDataLoc + "\\Images";
        private static readonly string DBFile = AppDataLoc + "\\TestData.accdb";
        public static readonly string DBFileConnStr = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + DBFile;
        /// <summary>
        /// This relies on AppDataLoc above it being initialized first, because initializers run in
        /// order. The Products dialog reassigns this field.
        /// </summary>
        public static ModelGroup TbrgModels = LoadModels();

        /// <summary>
        /// This is one link shared by every FormMain.
        /// </summary>
        private static IMODBUS IComms = MODBUS.Instance;

        private delegate void UpdatePortState_Delegate(object sender, UpdatePortStateArgs e);
        private delegate void ThrowError_Delegate(object sender, ThrowErrorArgs e);

        /// <summary>
        /// Makes the empty results database from .\Data\TestData.sql when there is none yet.
        /// </summary>
        static FormMain()
        {
            // The SQL script runs only when the database file is missing. The relative .\Data path
            // resolves against the current working directory.
            if (!File.Exists(DBFile))
            {
                using (OleDbConnection database = new OleDbConnection(DBFileConnStr))
                {
                    database.Open();
                    new OleDbCommand(File.ReadAllText(".\\Data\\TestData.sql"), database).ExecuteNonQuery();
                }
            }
        }

        public FormMain()
        {
            InitializeComponent();
            calibMain.ReportInstance = new CalibReports();
            IComms.UpdatePortState += IComms_UpdatePortState;
            IComms.ThrowError += IComms_ThrowError;
            FillPortList();
        }

        /// <summary>
        /// Reads the models from the file ManageProducts saves, seeding it from .\Data first.
        /// </summary>
        private static ModelGroup LoadModels()
        {
            if (!File.Exists(ManageProducts.m_ModelInfoFile))
            {
                // The seed file is copied only when the saved file is missing, so the user's edits
                // are kept.
                File.Copy(".\\Data\\ModelInfo.xml", ManageProducts.m_ModelInfoFile, true);
            }
            return XmlHandler.LoadFile(ManageProducts.m_ModelInfoFile);
        }

        private void FillPortList()
        {
            // The handler is detached while the list is rebuilt, so clearing it and restoring the
            // selection do not save a setting or reopen the port.
            cmbPort.SelectedIndexChanged -= cmbPort_SelectedIndexChanged;
            cmbPort.Items.Clear();
            cmbPort.Items.AddRange(SerialPorts.GetAvailablePorts(Settings.Default.Global_PortName));
            // "Close" is always the last entry, and choosing it closes the port.
            cmbPort.Items.Add("Close");
            cmbPort.SelectedItem = Settings.Default.Global_PortName;
            cmbPort.SelectedIndexChanged += cmbPort_SelectedIndexChanged;
        }

        /// <summary>
        /// The list is rebuilt each time it drops down, so a newly attached port appears.
        /// </summary>
        private void cmbPort_DropDown(object sender, EventArgs e)
        {
            FillPortList();
        }

        private void cmbPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            string name = (string)cmbPort.SelectedItem;
            // "Close" is saved as well, so the next start selects Close again.
            Settings.Default.Global_PortName = name;
            // Mono's settings provider saves an unchanged user setting as empty, so each is set again.
            foreach (SettingsProperty property in Settings.Default.Properties)
                if (property.Attributes[typeof(UserScopedSettingAttribute)] != null)
                    Settings.Default[property.Name] = Settings.Default[property.Name];
            Settings.Default.Save();
            if (name == "Close")
                IComms.SetPortState(SetSerialPortState.Close);
            else
                IComms.SetPortName(name, SetSerialPortState.Open);
        }

        private void IComms_UpdatePortState(object sender, UpdatePortStateArgs e)
        {
            // The port's threads may report before the window is shown or after it is closed.
            if (!IsHandleCreated) return;
            // BeginInvoke queues this same method on the UI thread and returns without waiting, so
            // the port's thread is not held up by the window.
            if (InvokeRequired)
            {
                BeginInvoke(new UpdatePortState_Delegate(IComms_UpdatePortState), new object[] { sender, e });
                return;
            }
            lblPortState.Text = "Port: " + e.PortState.ToString();
        }

        private void IComms_ThrowError(object sender, ThrowErrorArgs e)
        {
            // The port's threads may report before the window is shown or after it is closed.
            if (!IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new ThrowError_Delegate(IComms_ThrowError), new object[] { sender, e });
                return;
            }
            MessageBox.Show(this, e.ErrorMessage, "Communications Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void mnuProducts_Click(object sender, EventArgs e)
        {
            using (ManageProducts products = new ManageProducts())
            {
                products.ShowDialog(this);
            }
            // The models are read again after the dialog closes, so TbrgModels picks up any
            // changes it saved.
            TbrgModels = LoadModels();
        }

        private void mnuCellCalibration_Click(object sender, EventArgs e)
        {
            // The dialog is given the main page's unit tree nodes.
            using (CellCalibration calibration = new CellCalibration(calibMain.tvUnitList.Nodes))
            {
                calibration.ShowDialog(this);
            }
        }
    }
}
