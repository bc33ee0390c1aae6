// Stand-in for System.IO.Ports.SerialPort, compiled into the program on non-Windows builds only.
// Mono's SerialPort cannot run the program's code (ReceivedBytesThreshold throws and Open fails on
// a pseudo-terminal). A port named COMn is the file COMn in the working directory, for example
// a socat pty link; bytes are read by a background thread and DataReceived is raised as they come.
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.IO.Ports
{
    public delegate void SerialDataReceivedEventHandler(object sender, SerialDataReceivedEventArgs e);

    public class SerialDataReceivedEventArgs : EventArgs
    {
    }

    public class SerialPort : IDisposable
    {
        private FileStream _stream;
        private Thread _reader;
        private readonly List<byte> _input = new List<byte>();

        public SerialPort()
        {
        }

        public SerialPort(string portName)
        {
            PortName = portName;
        }

        public SerialPort(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            PortName = portName;
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
        }

        public event SerialDataReceivedEventHandler DataReceived;

        /// <summary>
        /// The library defaults to COM1, 9600 baud, 8 data bits, one stop bit and a threshold of 1;
        /// here these start as null and zero, and none of them affects the file.
        /// </summary>
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public Handshake Handshake { get; set; }
        /// <summary>
        /// This value is stored and ignored, so DataReceived is raised after every read that
        /// returns bytes.
        /// </summary>
        public int ReceivedBytesThreshold { get; set; }

        public bool IsOpen
        {
            get { return _stream != null; }
        }

        public int BytesToRead
        {
            get { lock (_input) return _input.Count; }
        }

        /// <summary>
        /// Only COMn files in the working directory are listed, not the system's ports.
        /// </summary>
        public static string[] GetPortNames()
        {
            List<string> names = new List<string>();
            foreach (string file in Directory.GetFiles("."))
            {
                string name = Path.GetFileName(file);
                if (Regex.IsMatch(name, "^COM[0-9]+$")) names.Add(name);
            }
            return names.ToArray();
        }

        public void Open()
        {
            if (IsOpen) throw new InvalidOperationException("The port is already open.");
            if (!Regex.IsMatch(PortName ?? "", "^COM[0-9]+$")) throw new ArgumentException("The port name is not valid.", "PortName");
            _stream = new FileStream(PortName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            _reader = new Thread(ReadLoop);
            _reader.IsBackground = true;
            _reader.Start(_stream);
        }

        public void Close()
        {
            FileStream stream = _stream;
            _stream = null;
            if (stream == null) return;
            if (_reader != Thread.CurrentThread) _reader.Join();
            stream.Dispose();
        }

        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// This returns 0 when nothing is buffered, where the library's Read blocks until a byte
        /// comes or ReadTimeout runs out.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            lock (_input)
            {
                count = Math.Min(count, _input.Count);
                _input.CopyTo(0, buffer, offset, count);
                _input.RemoveRange(0, count);
                return count;
            }
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            FileStream stream = _stream;
            if (stream == null) throw new InvalidOperationException("The port is closed.");
            stream.Write(buffer, offset, count);
            stream.Flush();
        }

        public void DiscardInBuffer()
        {
            lock (_input) _input.Clear();
        }

        /// <summary>
        /// This does nothing, since Write flushes every write at once.
        /// </summary>
        public void DiscardOutBuffer()
        {
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int poll([In, Out] PollFd[] fds, uint nfds, int timeout);

        // A blocking read on a pty is only left when data comes, so poll with a timeout first.
        private void ReadLoop(object state)
        {
            FileStream stream = (FileStream)state;
            PollFd[] fds = new PollFd[] { new PollFd { fd = (int)stream.SafeFileHandle.DangerousGetHandle(), events = 1 } };
            byte[] buffer = new byte[256];
            while (_stream == stream)
            {
                fds[0].revents = 0;
                if (poll(fds, 1, 100) <= 0 || (fds[0].revents & 1) == 0)
                {
                    if ((fds[0].revents & ~1) != 0) Thread.Sleep(100);
                    continue;
                }
                int n;
                try
                {
                    n = stream.Read(buffer, 0, buffer.Length);
                }
                catch (IOException)
                {
                    continue;
                }
                if (n <= 0) continue;
                lock (_input)
                {
                    for (int i = 0; i < n; i++) _input.Add(buffer[i]);
                }
                SerialDataReceivedEventHandler handler = DataReceived;
                if (handler != null) handler(this, new SerialDataReceivedEventArgs());
            }
        }
    }
}
