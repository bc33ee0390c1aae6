/*
 * Stores per-index pairs of counter readings as strings with nozzle details, and appends
 * timestamped messages to a log file on background threads. Log raises a shared thread count and
 * starts a thread whose WriteError appends under a file lock, then lowers the count even when the
 * write fails.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;

namespace JaldaTix
{
    public class CurrentCount
    {
        private string[,] _counts;
    
        public CurrentCount()
        {
            // Ten rows by two columns; a SetCount Index outside 0–9 throws
            // IndexOutOfRangeException.
            _counts = new string[10, 2];
            for (int i = 0; i < 10; i++)
            {
                _counts[i, 0] = string.Empty;
                _counts[i, 1] = string.Empty;
            }
        }

        public string NozzleNumber { get; set; }
        public string NozzleRate { get; set; }

        public void SetCount(int Index, ushort Count1, ushort Count2)
        {
            // For example, SetCount(3, 12, 7) stores "12" and "7" in row 3.
            _counts[Index, 0] = Count1.ToString();
            _counts[Index, 1] = Count2.ToString();
        }

        public string[,] Counts
        {
            // Returns the live array, so callers can change the stored values.
            get { return _counts; }
        }
    }

    public class Logger
    {
        public static int ActiveThreads
        {
            get;
            set;
        }
        public static string Version
        {
            get { return "1.0.0"; }
        }
        #region Logger
        private static readonly string _LogFileName = FormMain.AppDataLoc + "\\ErrorLog.log";

        private static object fileLock = new object();
        private static readonly object countLock = new object();

        public static void Log(string Message)
        {
            // ActiveThreads is raised before the thread starts so a reader never sees zero while a
            // write is pending; its own lock keeps concurrent calls from losing counts.
            lock (countLock) ActiveThreads++;
            Thread LogFile = new Thread(WriteError);
            LogFile.Start(Message);
        }

        private static void WriteError(Object Message)
        {
            try
            {
                // Serialises appends so lines from concurrent threads don't interleave.
                lock (fileLock)
                {
                    using (StreamWriter streamWriter = File.AppendText(_LogFileName))
                    {
                        streamWriter.Write(DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss - "));
                        streamWriter.WriteLine((string)Message);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs whether or not the append failed, so every Log call is balanced by one
                // decrement.
                lock (countLock) ActiveThreads--;
            }

        }
        #endregion
    }
}
