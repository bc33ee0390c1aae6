using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.IO.Ports;

namespace JaldaTix
{
    /// <summary>
    /// Singleton that owns the one serial port. Every exchange is one request then one reply. A new
    /// request is not sent until the previous one has been decoded, has failed, or has timed out.
    /// Most state is static and is shared between the caller's thread, the serial port event
    /// thread, the timer threads and the decode thread.
    /// </summary>
    public class MODBUS : IMODBUS
    {
        //Singleton Definition
        protected MODBUS()
        {
            // Any single received byte raises DataReceived. SerialPort_DataStoreCompare then waits
            // until the 3-byte header has arrived.
            SerialPort.ReceivedBytesThreshold = 1;
            SerialPort.Handshake = Handshake.None;
            SerialPort.DataReceived += new SerialDataReceivedEventHandler(SerialPort_DataReceived);

            SerialPort_OpenTimeout.Elapsed += new ElapsedEventHandler(SerialPort_OpenTimeout_Elapsed);
            SerialPort_ReceiveTimeout.Elapsed += new ElapsedEventHandler(SerialPort_ReceiveTimeout_Elapsed);

            // The thread is created but not started, so IsAlive is false and the first
            // SerialPort_Open call can replace and start it.
            m_OpeningThread = new Thread(SerialPort_OpenThread);
        }
        public static MODBUS Instance { get { return instance; } }
        /// <summary>
        /// Created once, when the class is first used. The protected constructor stops other code
        /// from creating a second instance on the same port.
        /// </summary>
        private static readonly MODBUS instance = new MODBUS();

        #region General Functions

        public string FileVersion { get { return VERSION; } }
        //The version of the file

        public string PortName { get { return m_PortName; } }
        //The name of the port

        public SerialPortState PortState { get { return m_PortState; } }
        //The state of the port

        public int TXMessageCount { get { return m_TXBuffer.Count; } }
        //The number of messages waiting to be transmitted

        #endregion

        #region Private Fields

        /// <summary>
        /// The version identifier of the class file
        /// </summary>
        private static readonly string VERSION = "1.0";
        //Version 1.0.0.0 - First Release

        private static bool m_ActiveComms = false;
        //Is there an active communications sequence using master's serial port
        //True while there is an active communications sequence, otherwise false

        private static bool m_LookForHeader = true;
        /// <summary>
        /// Set for the whole open attempt. While it is true, SerialPort_Open does not start another
        /// opening thread and SerialPort_Transmit does not ask for another open.
        /// </summary>
        private static bool m_OpeningPort = false;
        private static readonly object m_OpenLock = new object();
        //Preventing multiple open port attempts from running at same time
        //True while attempting to open the port - protected by m_OpenLock

        public static bool m_AllowComms = false;
        //Prevents message areas sending command first
        //Protected by m_TXLock
        private static ModbusMessage m_CurrentMessage = new ModbusMessage();
        //Stores the incoming buffer, the data being transmitted if any, the message being processed if it exists, and the history

        private static string m_PortName = "Close";
        //The current port name - entered and checked valid in the SetPortName function                
        private static SerialPortState m_PortState = SerialPortState.Closed;
        //The current state of the port
        private static bool m_PortStateSetPoint = false;
        //The Set point of the port
        // true = Open, false = Close
        private static readonly object m_PortOperationLock = new object();
        //Protects the critical sections of opening & closing the port

        private static List<ModbusMessage> m_RXHistory = new List<ModbusMessage>();
        /// <summary>
        /// Holds bytes in arrival order. Index 0 is always the first byte of the reply being
        /// decoded, because the buffer is cleared only after each decode.
        /// </summary>
        private static List<byte> m_RXDataBuffer = new List<byte>();
        //The data received
        private static List<ModbusMessage> m_TXBuffer = new List<ModbusMessage>();
        //Holds the messages for future transmission - protected by m_TXLock

        private static readonly object m_TXLock = new object();
        //Protects the critical areas of adding to and transmitting messages

        private static byte m_TXAttempt = 0;
        /// <summary>
        /// Set after a decode when more work remains, so that SerialPort_Transmit may send again
        /// even though m_TXOccurred is still true.
        /// </summary>
        private static bool m_TXAfterRX = false;

        /// <summary>
        /// True from a write until that exchange ends. It stops a second request being sent while a
        /// reply is still pending.
        /// </summary>
        private static bool m_TXOccurred = false;               


        //Enum to specify the failure type for sending a FailedMessageEvent
        private enum CommsFailureType
        {
            InvalidResponse,
            NoResponse
        }
                

        /// <summary>
        /// Provides access to the system serial ports
        /// </summary>
        private SerialPort SerialPort = new SerialPort("COM9", 38400, Parity.None, 8, StopBits.One);

        //Variables for the serial port data timeout
        private System.Timers.Timer SerialPort_DataTimeout = new System.Timers.Timer(1000.0);
        
        //Variable for the serial port opening timeout
        private System.Timers.Timer SerialPort_OpenTimeout = new System.Timers.Timer(30000.0);

        //Variable for the serial port message response timeout
        private System.Timers.Timer SerialPort_ReceiveTimeout = new System.Timers.Timer(2500);        


        #region Threads
        private static Thread m_OpeningThread;
        // Thread to control the opening and closing of the port
        #endregion

        private static bool m_PortOpenError = false;
        //true if there is a comports error already generated

        #endregion

        #region Private Functions

        #region Serial Port Message Functions

        /// <summary>
        /// Adds a message to the buffer to be transmitted
        /// </summary>
        /// <param name="message">The message to be added to the buffer</param>
        public void AddMessage(ModbusMessage message)
        {
            // The frame, including its CRC, is built before queuing. If building fails, TxMessage
            // comes back null and the message is not queued, so a bad request is only logged and
            // never reaches the port.
            message = BuildMessageStructure(message);

            lock (m_TXLock)
            {
                if (message.TxMessage != null)
                {
                    m_TXBuffer.Add(message);
                }

                TXClearNulls();
            }

            // A transmit is only started here when no exchange is in progress. Otherwise the
            // queued message is picked up by the SerialPort_Transmit call that ends the current
            // exchange, after the reply is decoded or the attempt fails.
            if (!m_ActiveComms)
            {
                SerialPort_Transmit();
            }
        }

        /// <summary>
        /// Takes the meaningful data and converts it into a Modbus message
        /// </summary>
        /// <param name="message">The meaningful data to be converted</param>
        private ModbusMessage BuildMessageStructure(ModbusMessage message)
        {
            // Any exception in this block, including a bad cast of Data items or an over-limit
            // count, is logged and turns into a null TxMessage instead of being thrown to the
            // caller.
            try
            {
                byte[] buffer;
                int byteCount, offset, index;
                byte messageFunction = message.MessageType;
                // Every frame is allocated two bytes longer than its body, and the CRC goes into
                // the last two bytes at the end of this method.
                switch (messageFunction)
                {
                    // Read coils and read holding registers share one layout: address, function,
                    // start (high byte first), count (high byte first), CRC. That makes 8 bytes.
                    case 0x01:
                    case 0x03:
                        message.TxMessage = new byte[8];
                        message.TxMessage[0] = message.UnitAddress;
                        message.TxMessage[1] = message.MessageType;

                        buffer = BitConverter.GetBytes(message.StartMemory);
                        // BitConverter gives the low byte first on a little-endian machine, so
                        // index 1 is the high byte. Modbus sends addresses and counts high byte
                        // first.
                        message.TxMessage[2] = buffer[1];
                        message.TxMessage[3] = buffer[0];

                        buffer = BitConverter.GetBytes(message.NumberOfValues);
                        message.TxMessage[4] = buffer[1];
                        message.TxMessage[5] = buffer[0];
                        break;
                    // Writing a single coil sends FF 00 for on and 00 00 for off. The value comes
                    // from Data[0] as a bool.
                    case 0x05:
                    {
                        message.TxMessage = new byte[8];
                        message.TxMessage[0] = message.UnitAddress;
                        message.TxMessage[1] = message.MessageType;

                        buffer = BitConverter.GetBytes(message.StartMemory);
                        message.TxMessage[2] = buffer[1];
                        message.TxMessage[3] = buffer[0];

                        if ((bool)message.Data[0])
                        {
                            message.TxMessage[4] = 0xFF;
                        }
                        else
                        {
                            message.TxMessage[4] = 0x00;
                        }
                        message.TxMessage[5] = 0x00;
                        break;
                    }
                    case 0x06:
                    {
                        // Eight bytes are allocated. The body covers bytes 0 to 3 plus the two value
                        // bytes of Data[0] from index 4, and the CRC takes the last two bytes.
                        message.TxMessage = new byte[8];
                        message.TxMessage[0] = message.UnitAddress;
                        message.TxMessage[1] = message.MessageType;

                        buffer = BitConverter.GetBytes(message.StartMemory);
                        message.TxMessage[2] = buffer[1];
                        message.TxMessage[3] = buffer[0];

                        //Ignore the entered value and correct the MSB and LSB
                        //Note here that the UDP code has not yet been run, so the value directly from the register is used in this calculation.

                        buffer = ((byte[])message.Data[0]);
                        if (BitConverter.IsLittleEndian)
                        {Array.Reverse(buffer);}
                        // Data[0] must hold two bytes to fit from index 4 without writing past the
                        // array. CopyTo throws otherwise, and that exception is caught below.
                        buffer.CopyTo(message.TxMessage, 4);
                        break;
                    }
                    case 0x0F:
                        // 1968 is the largest coil count a single write-multiple-coils request may
                        // carry in Modbus.
                        if (message.NumberOfValues > 1968)
                        {
                            throw new ArgumentOutOfRangeException("message.NumberOfValues", message.NumberOfValues, "The supplied value exceeds the maximum allowable value");
                        }
                        // One byte for every 8 coils, rounded up. For example, 10 coils give (10 +
                        // 7) / 8 = 2 bytes, and the frame is 9 + 2 = 11 bytes.
                        byteCount = (message.Data.Length + 7) / 8;

                        message.TxMessage = new byte[9 + byteCount];
                        message.TxMessage[0] = message.UnitAddress;
                        message.TxMessage[1] = message.MessageType;

                        buffer = BitConverter.GetBytes(message.StartMemory);
                        message.TxMessage[2] = buffer[1];
                        message.TxMessage[3] = buffer[0];

                        // The coil count written into the frame comes from Data.Length, not from
                        // NumberOfValues. NumberOfValues is used only for the limit check above.
                        buffer = BitConverter.GetBytes((UInt16)message.Data.Length);
                        message.TxMessage[4] = buffer[1];
                        message.TxMessage[5] = buffer[0];

                        message.TxMessage[6] = (byte)byteCount;

                        buffer = new byte[byteCount];
                        index = 0;
                        offset = 0;
                        // As Modbus packs coils, the first item goes in bit 0 of the first byte and
                        // the items fill each byte upward. With 10 items, item 7 goes in bit 7 of
                        // byte 0, and items 8 and 9 in bits 0 and 1 of byte 1.
                        for (int i = 0; i < message.Data.Length; i++)
                        {
                            if ((bool)message.Data[i])
                            {
                                buffer[offset] |= (byte)(1 << index);
                            }
                            index++;
                            if (index >= 8)
                            {
                                index = 0;
                                offset++;
                            }
                        }
                        buffer.CopyTo(message.TxMessage, 7);
                        break;
                    case 0x10:
                    {
                        // 123 registers is the Modbus limit for one write-multiple-registers
                        // request. The check uses NumberOfValues, while the frame size comes from
                        // Data.Length.
                        if (message.NumberOfValues > 123)
                        {
                            throw new ArgumentOutOfRangeException("message.NumberOfValues", message.NumberOfValues, "The supplied value exceeds the maximum allowable value");
                        }
                        // Each Data item is 4 bytes and fills two registers. For 2 items the frame
                        // has 4 registers and 8 data bytes, so 9 + 8 = 17 bytes.
                        message.TxMessage = new byte[9 + (message.Data.Length * 4)];
                        message.TxMessage[0] = message.UnitAddress;
                        message.TxMessage[1] = message.MessageType;

                        buffer = BitConverter.GetBytes(message.StartMemory);
                        message.TxMessage[2] = buffer[1];
                        message.TxMessage[3] = buffer[0];

                        //Register count - each item requires 4 bytes to makeup 2 registers
                        buffer = BitConverter.GetBytes((UInt16)(message.Data.Length * 2));
                        message.TxMessage[4] = buffer[1];
                        message.TxMessage[5] = buffer[0];

                        //Byte count - also each item requires 4 bytes
                        message.TxMessage[6] = (byte)(message.Data.Length * 4);

                        for (int i = 0; i < message.Data.Length; i++)
                        {
                            // Each item must be a byte[] of at least 4 bytes. A shorter array
                            // throws, and the whole message is then dropped.
                            buffer = (byte[])message.Data[i];
                            if (!BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(buffer);
                            }
                            // Each item is sent as two registers, with the register made of bytes
                            // 0 and 1 first and each register high byte first. Bytes b0 b1 b2 b3
                            // go out as b1 b0 b3 b2.
                            message.TxMessage[(i * 4) + 7] = buffer[1];
                            message.TxMessage[(i * 4) + 8] = buffer[0];
                            message.TxMessage[(i * 4) + 9] = buffer[3];
                            message.TxMessage[(i * 4) + 10] = buffer[2];
                        }
                        break;
                    }
                    default:
                        // Function codes not listed above, including the reads 02 and 04, cannot
                        // be sent. The exception is caught below and the message is not queued.
                        throw new NotImplementedException("The supplied function code has not been implemented, please contact your administrator.");
                }
                // The CRC covers everything except the last two bytes, which are still zero. It is
                // placed low byte first, as Modbus RTU requires.
                buffer = BitConverter.GetBytes(CRC16_Calculate(message.TxMessage));
                message.TxMessage[(message.TxMessage.Length - 1)] = buffer[1];
                message.TxMessage[(message.TxMessage.Length - 2)] = buffer[0];
            }
            catch (Exception er)
            {
                Logger.Log(string.Format("Failed to build transmit message.\n{0}", er.ToString()));
                message.TxMessage = null;
            }
            return message;
        }

        /// <summary>
        /// Checks whether a message is waiting in the buffer or is the current message
        /// </summary>
        /// <param name="message">The message to look for</param>
        /// <returns>The position in the buffer plus one, 0 if it is the current message, otherwise -1</returns>
        public int Contains(ModbusMessage message)
        {
            // A message passed in without a built frame is built here so it can be compared by
            // bytes. Two requests count as equal only when their whole frames, including the CRC,
            // match.
            if (message.TxMessage == null)
            {
                message = BuildMessageStructure(message);
            }
            lock (m_TXLock)
            {
                foreach (ModbusMessage queued in m_TXBuffer)
                {
                    if (queued.TxMessage.SequenceEqual(message.TxMessage))
                    {
                        // Returns position plus one, so 0 can stand for the message currently
                        // being sent.
                        return m_TXBuffer.IndexOf(queued) + 1;
                    }
                }
                if (m_CurrentMessage.TxMessage != null && m_CurrentMessage.TxMessage.SequenceEqual(message.TxMessage))
                {
                    return 0;
                }
                return -1;
            }
        }

        /// <summary>
        /// Clears null messages in the buffer
        /// </summary>
        private void TXClearNulls()
        {
            // Removes one null per pass until none are left.
            while (m_TXBuffer.Contains(null))
            {
                m_TXBuffer.Remove(null);
            }
        }

        /// <summary>
        /// Calculates the CRC16
        /// </summary>
        private UInt16 CRC16_Calculate(byte[] message)
        {
            // Modbus CRC-16: starts at 0xFFFF and uses the reflected polynomial 0xA001. The last
            // two bytes of the array are skipped, so the array must include the two CRC slots. For
            // a received frame, this gives the value to compare against its trailing CRC.
            UInt16 CRC = 0xFFFF;
            for (int i = 0; i < message.Length - 2; i++)
            {
                CRC ^= message[i];
                for (int j = 0; j < 8; j++)
                {
                    if ((CRC & 0x0001) != 0)
                    {
                        CRC >>= 1;
                        CRC ^= 0xA001;
                    }
                    else
                    {
                        CRC >>= 1;
                    }
                }
            }
            return CRC;
        }

 
        /// <summary>
        /// Cleans up the receive history
        /// </summary>
        private void RXHistory_Cleanup()
        {
            try
            {
                // Keeps the newest 50 entries and removes the older ones before them.
                if (m_RXHistory.Count > 50)
                {
                    m_RXHistory.RemoveRange(0, m_RXHistory.Count - 50);
                }
            }
            catch
            { }
        }

        #endregion

        #region Serial Port Open/Close Functions
        /// <summary>
        /// Closes COM Port
        /// </summary>
        private void SerialPort_Close()
        {
            // Clearing m_AllowComms stops new requests from being sent. The SerialPort_Transmit
            // call then resets the comms flags when nothing can be sent.
            m_AllowComms = false;
            SerialPort_Transmit();
            //Wait until comms finished up to 30s
            int waitCounter = 6000;
            while (m_ActiveComms)
            {
                Thread.Sleep(5);
                waitCounter--;
                if (waitCounter <= 0) { return; }
            }
            // A short pause before closing, after the last exchange has ended.
            Thread.Sleep(100);
            //Start the closing thread
            ThreadPool.QueueUserWorkItem(new WaitCallback(SerialPort_CloseThread));
        }

        /// <summary>
        /// Thread to close the serial port
        /// </summary>
        /// <param name="AlwaysNull">Not used - nulled off</param>
        private void SerialPort_CloseThread(object AlwaysNull)
        {
            //Lock against opening attempts
            lock (m_PortOperationLock)
            {
                byte ErrorCount = 0;
                bool closeFailed = true;
                // Retries until the port reports closed. General failures stop after the sixth
                // one, with the user error raised.
                while (SerialPort.IsOpen && closeFailed != false)
                {
                    try
                    {
                        m_PortState = SerialPortState.Closing;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Closing));
                        SerialPort.Close();
                        //Check the port is closed and is not just an assumption from above
                        if (!SerialPort.IsOpen)
                        {
                            closeFailed = false;
                        }
                    }
                    catch (InvalidOperationException er)
                    {
                        Logger.Log(string.Format("Error closing port.\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));
                        if (SerialPort.IsOpen)
                        {
                            //Attempt the close again
                            closeFailed = true;
                        }
                    }
                    catch (Exception er)
                    {
                        Logger.Log(string.Format("Error closing port.\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));
                        if (ErrorCount == 5)
                        {
                            //Try for 5 times then rise an error and finish process
                            OnThrowError(new ThrowErrorArgs("Multiple errors have occurred while trying to " +
                            "close the serial port. The program may need to be restarted before communications " +
                            "will operate correctly. If this has occurred while the program was closing, this " +
                            "port may not function until the computer is restarted.\n\nIf the problem " +
                            "persists, please contact NorbeTia Solutions."));
                            closeFailed = false;
                        }
                        else
                        {
                            ErrorCount++;
                        }
                    }
                }
                // Gives the driver a second to release the port before its state is read and a
                // reopen is tried.
                Thread.Sleep(1000);
                if (!SerialPort.IsOpen)
                {
                    m_PortState = SerialPortState.Closed;
                }
                else
                {
                    m_PortState = SerialPortState.Error;
                }
                OnUpdatePortState(new UpdatePortStateArgs(m_PortState));

            }
            //If the state has been set back to open while the port is closing, run the open function again
            if (m_PortStateSetPoint)
            {
                SerialPort_Open();
            }
        }

        /// <summary>
        /// Opens the serial port
        /// </summary>
        private void SerialPort_Open()
        {         
            lock(m_OpenLock)
            {
                //Only allow the open to go through if it isn't already running - prevent crash code
                if (!m_OpeningPort && m_PortStateSetPoint)
                {
                    m_AllowComms = false;
                    if (!m_OpeningThread.IsAlive && m_PortName != "Close")
                    {
                        m_OpeningThread = new Thread(SerialPort_OpenThread);
                        m_OpeningThread.Start();                        
                    }
                }
            }
        }
        /// <summary>
        /// Tries to open the port up to 5 times. After that it starts the 30 s open timer, and the
        /// timer's handler calls SerialPort_Open again. The loop also ends while that timer is
        /// running.
        /// </summary>
        private void SerialPort_OpenThread()
        {
            lock(m_PortOperationLock)
            {
                int AttemptCount = 0;
                bool serialError = true;
                m_OpeningPort = true;
                // An enabled open timer means a retry is already scheduled, so this pass does
                // nothing until the timer fires.
                while ((!SerialPort.IsOpen) && serialError && (m_PortName != string.Empty) && !SerialPort_OpenTimeout.Enabled)
                {
                    try
                    {
                        AttemptCount++;
                        m_PortState = SerialPortState.Opening;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Opening));
                        SerialPort.PortName = m_PortName;
                        SerialPort.Open();
                        if (SerialPort.IsOpen)
                        {
                            serialError = false;
                            m_PortOpenError = false;
                        }

                    }
                    catch (InvalidOperationException er)
                    {
                        //Port already open - shouldn't be possible to get this far
                        Logger.Log(string.Format("Failed to open the serial port as it is already open.\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        { 
                            serialError = true;
                            break;
                        }
                    }
                    catch (ArgumentOutOfRangeException er)
                    {
                        //Invalid baud rate etc
                        Logger.Log(string.Format("Failed to open port due to invalid arguments\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        {
                            serialError = true;
                            break;
                        }

                        // The line settings are put back to 38400 8N1 before the next attempt.
                        // From here on the receive threshold is 3 bytes.
                        SerialPort.BaudRate = 38400;
                        SerialPort.Parity = Parity.None;
                        SerialPort.DataBits = 8;
                        SerialPort.StopBits = StopBits.One;
                        SerialPort.ReceivedBytesThreshold = 3;
                    }
                    catch (ArgumentException er)
                    {
                        //Invalid com port name
                        Logger.Log(string.Format("Failed to open port due to an invalid port name\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        {
                            serialError = true;
                            break;
                        }

                        SerialPort.PortName = m_PortName;
                    }
                    catch (System.IO.IOException er)
                    {
                        //Invalid port
                        Logger.Log(string.Format("Failed to open port as it is in an invalid state.\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        {
                            serialError = true;
                            break;
                        }

                    }
                    catch (UnauthorizedAccessException er)
                    {
                        //Can't open port
                        Logger.Log(string.Format("Failed to open port due to unauthorised access.\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        {
                            serialError = true;
                            break;
                        }
                    }
                    catch (Exception er)
                    {
                        //Generic exception
                        Logger.Log(string.Format("Failed to open port\n{0}", er.ToString()));
                        m_PortState = SerialPortState.Error;
                        OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Error));

                        if (AttemptCount >= 5 && !m_PortOpenError)
                        {
                            serialError = true;
                            m_PortOpenError = true;
                            break;
                        }
                        else if (AttemptCount >= 5)
                        {
                            serialError = true;
                            break;
                        }
                    }
                    // After 5 failures, retries pause for 30 s rather than continuing in a tight
                    // loop. Setting serialError to false ends the while loop.
                    if (serialError && AttemptCount >= 5)
                    {
                        SerialPort_OpenTimeout.Start();
                        serialError = false;
                    }
                }
                if (SerialPort.IsOpen)
                {
                    //Confirm we are allowed to proceed with communications or exit
                    m_PortState = SerialPortState.Open;
                    OnUpdatePortState(new UpdatePortStateArgs(SerialPortState.Open));
                    // Requests may only be sent once the port is confirmed open. The
                    // SerialPort_Transmit call below then sends anything queued while the port was
                    // opening.
                    m_AllowComms = true;
                }
                else
                {
                    // Five failures end the loop, and the open is tried again after 30 s.
                    if (serialError)
                    {
                        SerialPort_OpenTimeout.Start();
                    }
                    // A port that failed to open stays shown as an error while the retry waits.
                    m_PortState = m_PortOpenError ? SerialPortState.Error : SerialPortState.Closed;
                    OnUpdatePortState(new UpdatePortStateArgs(m_PortState));
                }
                m_OpeningPort = false;
            }
            SerialPort_Transmit();
        }
        #endregion

        #region Serial Port Events

        /// <summary>
        /// Handles the decoding of received messages
        /// </summary>
        private void SerialPort_DataDecode()
        {
            // Milliseconds allowed for each expected byte when the timeout for the rest of the
            // frame is set.
            const double processTime = 50.0;
            ushort incCRC = 0;
            ushort calcCRC = 255;
            bool decodeFailed = false;
            byte[] buffer = new byte[3];
            ushort RxDataLength = 0;
            // Decoding works on a copy of the request just sent, so the reply is paired with that
            // request's settings, for example NumberOfValues.
            var msgProcessing = (ModbusMessage)m_CurrentMessage.Clone();

            try
            {
                //Copy the first 3 bytes containing the Unit Address, the Function Code and the BytesToFollow to the buffer
                if (m_RXDataBuffer.Count >= 3)
                {
                    buffer[0] = m_RXDataBuffer[0];
                    buffer[1] = m_RXDataBuffer[1];
                    buffer[2] = m_RXDataBuffer[2];
                }
                else
                {
                    throw new Exception("The message did not contain enough bytes");
                }
            }
            catch (Exception er)
            {
                Logger.Log(string.Format("Failed to read received message.\n{0}", er.ToString()));
                decodeFailed = true;
            }

            //Check the recognised message type - there should only be a need to decode response messages as with all effectse requests have the same return value
            try
            {
                // A MessageType of 0 is taken from the reply's function byte.
                if (msgProcessing.MessageType == 0)
                {
                    msgProcessing.MessageType = buffer[1];
                }
            }
            catch (Exception er)
            {
                if (m_RXDataBuffer != null)
                {
                    Logger.Log(string.Format("Failed to decode function code.\n{0}\n{1}", m_RXDataBuffer.ToArray().ToString(), er.ToString()));
                }
                else
                {
                    Logger.Log(string.Format("Failed to decode function code.\n{0}", er.ToString()));
                }
                decodeFailed = true;
            }

            if (!decodeFailed)
            {
                try
                {
                    switch (buffer[1])
                    {
                        case 0x01:                            
                        case 0x03:
                            {
                                // For reads, byte 2 is the data byte count. The frame is address,
                                // function, count, data, and CRC, which is 5 + count bytes. With
                                // count 4 the frame is 9 bytes and the wait allowed is (4 + 2) ×
                                // 50 = 300 ms.
                                double calcTime = (buffer[2] + 2) * processTime;
                                SerialPort_DataTimeout = new System.Timers.Timer(calcTime);
                                RxDataLength = (ushort)(5 + buffer[2]);

                                // A reply whose function code differs from the request's is
                                // treated as a failed decode and counted against the retry
                                // attempts.
                                if (msgProcessing.TxMessage[1] != buffer[1])
                                { decodeFailed = true; }

                                break;
                            }
                        case 0x05:                    
                        case 0x06:                        
                        case 0x0F:                        
                        case 0x10:                                                        
                            {
                                // Write replies echo 8 bytes, so byte 2 is not a count. The wait
                                // allowed is 250 ms.
                                SerialPort_DataTimeout = new System.Timers.Timer(5.0 * processTime);
                                RxDataLength = 8;

                                if (msgProcessing.TxMessage[1] != buffer[1])
                                { decodeFailed = true; }

                                break;
                            }                        
                        // Exception replies are the request function code plus 0x80, followed by
                        // one exception code and the CRC, which makes 5 bytes.
                        case 0x81:
                        case 0x83:
                        case 0x85:
                        case 0x86:
                        case 0x8F:
                        case 0x90:
                            {
                                //Write a corresponding response message back
                                msgProcessing.MessageType = buffer[1];

                                SerialPort_DataTimeout = new System.Timers.Timer(2.0 * processTime);
                                RxDataLength = 5;
                                break;
                            }                        
                    }
                    //Set the Timeout event
                    SerialPort_DataTimeout.Elapsed += new ElapsedEventHandler(SerialPort_DataTimeout_Elapsed);
                    // The elapsed handler only stops the timer. The loop below treats a stopped
                    // timer as a timeout.
                    SerialPort_DataTimeout.Start();
                    //Wait until the expected number of bytes have been received
                    while (RxDataLength > m_RXDataBuffer.Count)
                    {
                        Thread.Sleep(100);
                        //If the timeout event has occurred while waiting for the message, cause an exception to be raised
                        if (!SerialPort_DataTimeout.Enabled)
                        {
                            throw new TimeoutException("Timeout occured waiting for incoming message");
                        }
                    }
                    //Check the expected number of bytes were received - in case an earlier message was misinterpreted and the buffer was lost
                    if (m_RXDataBuffer.Count >= RxDataLength)
                    {
                        // Only the expected length is kept. Any extra bytes are dropped when the
                        // buffer is cleared after the decode.
                        msgProcessing.RxMessage = new byte[(RxDataLength)];
                        for (int i = 0; i < RxDataLength; i++)
                        {
                            msgProcessing.RxMessage[i] = m_RXDataBuffer[i];
                        }
                    }                    
                }
                catch (ObjectDisposedException er)
                {
                    string inputBuffer = string.Empty;
                    //Copy away the received bytes
                    if (m_RXDataBuffer != null)
                    {
                        try
                        {
                            inputBuffer = "Received: " + BitConverter.ToString(m_RXDataBuffer.ToArray());
                        }
                        catch (Exception)
                        {
                            inputBuffer = "Received data not retrievable";
                        }
                    }
                    else
                    {
                        inputBuffer = "No data in receive buffer";
                    }
                    inputBuffer += "\nDisposed object: " + er.ObjectName;
                    inputBuffer += "\nException data count: " + er.Data.Count.ToString();
                    Logger.Log(string.Format("Failed to read a received message.\n{0}", er.ToString()));
                    decodeFailed = true;                    
                }
                catch (Exception er)
                {
                    if (m_RXDataBuffer != null)
                    {
                        try
                        {
                            string inputBuffer = "Received: " + BitConverter.ToString(m_RXDataBuffer.ToArray());
                        }
                        catch (Exception)
                        {
                        }
                    }
                    Logger.Log(string.Format("Failed to read a received message.\n{0}", er.ToString()));
                    decodeFailed = true;
                }
                finally
                {
                    // Every decode gets a new timer, so this one is unhooked and disposed whatever
                    // the outcome.
                    SerialPort_DataTimeout.Stop();
                    SerialPort_DataTimeout.Elapsed -= new ElapsedEventHandler(SerialPort_DataTimeout_Elapsed);
                    SerialPort_DataTimeout.Dispose();
                }
            }

            if (!decodeFailed)
            {
                try
                {
                    if (msgProcessing.RxMessage.Length > 2)
                    {
                        // The received CRC is low byte first: the last byte is the high byte and
                        // the one before it is the low byte.
                        incCRC = (ushort)(msgProcessing.RxMessage[msgProcessing.RxMessage.Length - 1] << 8);
                        incCRC |= msgProcessing.RxMessage[msgProcessing.RxMessage.Length - 2];
                        calcCRC = CRC16_Calculate(msgProcessing.RxMessage);
                    }
                    else
                    {
                        throw new Exception("Message length too short");
                    }

                    if (calcCRC != incCRC)
                    {
                        throw new Exception("Message CRC failed");
                    }                    
                }
                catch (Exception er)
                {
                    // A CRC failure is logged only after more than 3 attempts. It still counts as
                    // a failed decode every time.
                    if (m_TXAttempt > 3)
                    {
                        Logger.Log(string.Format("Failed to decode CRC of received message.\n{0}", er.ToString()));
                    }
                    decodeFailed = true;
                }
            }

            //From the MODBUS Protocol documentation
            //Function Code Parameters

            //Codes Name			Meaning
            //01		Read Coils				Read ON/OFF status of discrete output (0X references, coils).
            //02		Read Input Status	Read ON/OFF status of discrete inputs (1X references).
            //03		Read HR			Read binary contents of holding registers(4X references).
            //04		Read IR			Read binary contents of input registers (3X references).
            //05		Force Coil		Write ON/OFF state of discrete output (0X references, coils).
            //06		Preset SR	Write binary value into a holding register (4X reference).
            //07		Read Exception Status	Read rapid status of 8 discretes outputs (0X references).
            //08		Diagnostics			Perform diagnostics test (serial line only).
            //09		Program 484	Program parameters in a programmable controller (84 mode only).
            //10		Poll 484			Poll a programmable controller (84 mode only).
            //11		Fetch Comm. Event Counter	Fetch the status word and the event counter from a communications event counter (serial line only).
            //12		Fetch Comm. Event Log	Fetch the status word, event counter, message count and the event log from a communications event counter ( serial line only).
            //13		Program Con	Program parameters in a programmable controller (84 mode only, uses extended memory.
            //14		Poll Con		Poll a programmable controller (84 mode only, uses extended memory).
            //15		Force Multiple Coils	Write ON/OFF state of a sequence of discrete outputs (0X references, coils).
            //16		Preset Multiple Regs	Write binary values into a sequence of holding registers(4X references).
            //17		Report Slave Type	Read description of type, current status, and other information specific to a remote device.
            //18		Program 884/MIC	Program parameters in model 984 PLC (84 mode only, uses extended memory).
            //19		Reset Comm. Link		Clear communications link of failure (serial line only).
            //20		Read General Reference	Read extended memory (984 mode only, uses extended memory).
            //21		Write General Reference	Write extended memory (984 mode only, uses extended memory).
            //22		Mask SR			Mask write to an analog output holding register.
            //23		Read/Write 4X Registers	Read/write a sequence of holding registers (4X references).
            //24		Read FIFO Queue	Read input holding registers (3X references) in FIFO order.
            //All unused function codes are reserved for future use.

            //Normal Response

            //In a normal response, the slave echoes the function code of the original query in the response. For data access functions (codes 01 to 06, and 15 and 16), that action
            //includes performing the read or write that was specified in the query.

            //Exception Response

            //When a non-blank error code is received on a packet request, the MODBUS protocol is designed to respond with the address requested plus 80 hexadecimal (128 decimal)
            //and then follow that with a code that explains what the error was.

            //The following function codes are supported. 01 03 05 06 15 16

            //Error codes				Code				Meaning
            //Illegal Function			01	The function code received in the query is not an allowable action for the slave.
            //Illegal Data Address		02	The data address received in the query is not an allowable address for the slave.
            //Illegal Data Value		03	A value contained in the query's data field is not an allowable value for the slave.
            //Slave Device Failure		04	An unrecoverable error occurred while the slave was attempting to perform the requested action.
            //Acknowledge				05	The slave has accepted the request and is processing it, but a long duration of time will be required. This response is returned to prevent a timeout error from occurring in the master.
            //Slave Device Busy			06	The slave is engaged in processing a long-duration program command. The master should retransmit the message later when the slave is free.
            //Memory parity error		08	The slave attempted to read record file, but detected a parity error in the memory.
            //Gateway path unavailable	0A	The gateway is misconfigured or overloaded.
            //Gateway target failed		0B	No response was obtained from the target device. Usually means that the device is not present on the network.
            if (!decodeFailed)
            {
                switch (msgProcessing.MessageType)
                {
                    case 0x01:
                        {
                            // Coils are packed from bit 0 of the first data byte, at RxMessage[3].
                            // Coil 9 is bit 0 of the second data byte.
                            msgProcessing.Data = new object[msgProcessing.NumberOfValues];
                            int commonOffset = 0;
                            int bufferOffset = 0;
                            for (ushort regOffset = 0; regOffset < msgProcessing.NumberOfValues; regOffset++)
                            {
                                if ((msgProcessing.RxMessage[(3 + bufferOffset)] & (1 << commonOffset)) != 0)
                                {
                                    msgProcessing.Data[regOffset] = true;
                                }
                                else
                                {
                                    msgProcessing.Data[regOffset] = false;
                                }
                                commonOffset++;

                                if (commonOffset >= 8)
                                {
                                    bufferOffset++;
                                    commonOffset = 0;
                                }
                            }
                            break;
                        }
                    case 0x03:                    
                        {
                            msgProcessing.Data = new object[msgProcessing.NumberOfValues];
                            for (ushort i = 0; i < msgProcessing.NumberOfValues; i++)
                            {
                                try
                                {
                                    // Each register is stored with its two bytes swapped to low
                                    // byte first. An index past the end of the reply stores 0
                                    // instead of the bytes.
                                    byte[] value = { msgProcessing.RxMessage[3 + (2 * i) + 1], msgProcessing.RxMessage[3 + (2 * i)] };
                                    msgProcessing.Data[i] = value;
                                }
                                catch (Exception)
                                {
                                    msgProcessing.Data[i] = 0;
                                }
                            }
                            break;
                        }
                    case 0x81:                    
                    case 0x83:                    
                    case 0x85:                    
                    case 0x86:                    
                    case 0x8F:                    
                    case 0x90:
                        {
                            // Byte 2 of an exception reply is the Modbus exception code.
                            msgProcessing.CommsException = msgProcessing.RxMessage[2];                             
                            break;
                        }                    
                }
                // Write echoes have no Data decoded here. They are still recorded and reported so
                // the caller sees them completed.
                m_RXHistory.Add(msgProcessing);
                RXHistory_Cleanup();
                OnReceivedMessage(new ReceivedMessageArgs(msgProcessing));                             
            }         

            // Clearing the buffer and rearming the header check must come before the next
            // transmit, or the next reply would be added to this one.
            m_RXDataBuffer.Clear();
            m_LookForHeader = true;            

            // A failed decode goes through the same retry and removal path as a missing reply,
            // which sends the next request itself.
            if (decodeFailed)
            {
                //Rebuff attempts at high attempts
                SerialPort_FailedComms(CommsFailureType.InvalidResponse);
                return;
            }
            else
            {
                // A good reply resets the attempt count, so the next transmit takes the next
                // queued message.
                m_TXAttempt = 0;
            }

            // When more is queued or a retry is pending, the next request is allowed to go out
            // straight away.
            if (m_TXBuffer.Count != 0 || m_TXAttempt != 0)
            {
                m_TXAfterRX = true;
            }
            else
            {
                m_TXOccurred = false;
            }
            SerialPort_Transmit();
        }

        /// <summary>
        /// Handles the data received event and places the data into the buffer
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // A short pause so more of the frame arrives before reading. This reduces how
                // often small chunks are handled.
                Thread.Sleep(50);
                int DataCount = 0;               
                DataCount = SerialPort.BytesToRead;
                byte[] DataRead = new byte[DataCount];
                if (SerialPort.Read(DataRead, 0, DataCount) > 0)
                {
                    SerialPort_DataStoreCompare(DataRead);
                }
            }
            catch (Exception er)
            {
                Logger.Log(string.Format("Failed to read in bytes from serial port.\n{0}", er.ToString()));
            }
        }

        /// <summary>
        /// Stores the received data and, once the 3 byte header has arrived, starts decoding the data packet.
        /// </summary>
        /// <param name="ReceivedBytes">The data that has been read in from the serial port.</param>
        private void SerialPort_DataStoreCompare(byte[] ReceivedBytes)
        {
            foreach (byte b in ReceivedBytes)
            {                
                m_RXDataBuffer.Add(b);
            }
            // Decoding starts once per frame, when the first 3 bytes are in. Later chunks are only
            // added to the buffer, and the decode thread waits for them.
            if (m_RXDataBuffer.Count >= 3 && m_LookForHeader)
            {
                m_LookForHeader = false;
                // Any bytes arriving count as a response, so the no-response timeout is stopped
                // here and the decode timers take over.
                SerialPort_ReceiveTimeout.Stop();
                Thread RXThread = new Thread(SerialPort_DataDecode);
                RXThread.Start();
            }

        }

        /// <summary>
        /// Stops the data timeout so the decode loop can detect it
        /// </summary>
        private void SerialPort_DataTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            SerialPort_DataTimeout.Stop();
        }

        /// <summary>
        /// Handles failed serial port communications.
        /// </summary>
        private void SerialPort_FailedComms(CommsFailureType FailType)
        {            
            FailedMessageInfo Info = new FailedMessageInfo();           
            // After the fifth attempt, the count is reset so the next transmit takes the next
            // queued message. Listeners are told this one was removed.
            if (m_TXAttempt >= 5)
            {               
                m_TXAttempt = 0;
                Info.MessageRemoved = true;
            }
            else
            {                
                Info.MessageRemoved = false;
            }
            Info.UnitAddress = m_CurrentMessage.UnitAddress;
            Info.LimitTX = m_CurrentMessage.LimitTX;
            switch (FailType)
            {
                case CommsFailureType.InvalidResponse:
                    Info.FailureType = FailedMessageInfo.Failure.InvalidResponse;
                    break;
                case CommsFailureType.NoResponse:
                    Info.FailureType = FailedMessageInfo.Failure.NoResponse;
                    break;
            }
            Info.FlagUser = false;
            // Listeners get their own copy of the failed frame.
            Info.TxMessage = new byte[m_CurrentMessage.TxMessage.Length];
            m_CurrentMessage.TxMessage.CopyTo(Info.TxMessage, 0);
            OnFailedMessage(new FailedMessageArgs(Info));            
            m_TXOccurred = false;
            SerialPort_Transmit();
        }
        #endregion

        #region Serial Port Timeout Event
        /// <summary>
        /// Opening timeout event to open the port again
        /// </summary>        
        private void SerialPort_OpenTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            SerialPort_OpenTimeout.Stop();
            SerialPort_Open();
        }

        private void SerialPort_ReceiveTimeout_Elapsed(object sender, ElapsedEventArgs e)
        {
            SerialPort_ReceiveTimeout.Stop();
            // The bytes of a reply that stopped short are dropped, so the next reply starts the
            // buffer.
            m_RXDataBuffer.Clear();
            SerialPort_FailedComms(CommsFailureType.NoResponse);
        }
        #endregion 

        #region Serial Port Transmit Function

        /// <summary>
        /// Transmit function to determine whether the message to transmit is TX or RX
        /// </summary>
        private void SerialPort_Transmit()
        {
            // Yields the thread before taking the transmit lock.
            Thread.Sleep(0);
                    
            lock (m_TXLock)
            {
                //Check if communications is even allowed.
                bool Send = false;
                // A failed message is retried even when nothing else is queued, unless it is
                // limited to one try.
                if ((m_TXBuffer.Count != 0 || (m_TXAttempt != 0 && !m_CurrentMessage.LimitTX)) && SerialPort.IsOpen)
                {                    
                    //Check it is ok to keep transmitting with no response
                    if (!m_TXOccurred || m_TXAfterRX)
                    {
                        //Check if permission to transmit has been gained
                        if (m_AllowComms)
                        {
                            m_ActiveComms = true;
                            m_TXOccurred = true;
                            m_TXAfterRX = false;
                            if (m_AllowComms)
                            {
                                //Maintain the transmit attempt count
                                if (m_TXAttempt == 0 || (m_CurrentMessage.LimitTX == true && m_TXAttempt > 0))
                                {
                                    m_CurrentMessage = (ModbusMessage)m_TXBuffer[0].Clone();
                                    m_TXBuffer.RemoveAt(0);
                                }                                
                                m_TXAttempt++;                                                                
                                //Transmit the message 
                                Send = false;
                                do
                                {
                                    try
                                    {
                                        // Stale input is thrown away so that old bytes cannot come
                                        // before the new reply in the receive buffer.
                                        SerialPort.DiscardInBuffer();
                                        SerialPort.DiscardOutBuffer();
                                        Thread.Sleep(5);
                                        SerialPort.Write(m_CurrentMessage.TxMessage, 0, m_CurrentMessage.TxMessage.Length);
                                        // The 2.5 s no-response timer starts only after a
                                        // successful write. Its handler reports NoResponse and
                                        // moves on to the next transmit.
                                        SerialPort_ReceiveTimeout.Start();
                                        Send = false;
                                    }
                                    catch (Exception er)
                                    {
                                        Logger.Log(string.Format("Failed to transmit message.\n{0}", er.ToString()));
                                        // A failed write is tried once more, and the attempt count
                                        // goes up for the extra try. A second failure ends the
                                        // loop with no timer started.
                                        if (!Send)
                                        {
                                            Send = true;
                                            m_TXAttempt++;
                                        }
                                        else
                                        {
                                            Send = false;
                                        }
                                    }
                                }
                                while (Send);
                                return;
                            }
                            else
                            {
                                m_ActiveComms = false;
                                m_TXOccurred = false;
                                m_TXAfterRX = false;
                                return;
                            }
                        }
                     
                    }

                }
                // When the port is closed and not being opened, the flags are reset and an open is
                // asked for. That open only goes ahead if the set point is open.
                if(!SerialPort.IsOpen && !m_OpeningPort)
                {
                    m_ActiveComms = false;
                    m_TXOccurred = false;
                    m_TXAfterRX = false;
                    //Try to open the port                    
                    SerialPort_Open();
                }
                else
                {
                    m_ActiveComms = false;
                    m_TXOccurred = false;
                    m_TXAfterRX = false;
                }
            }
        }

        #endregion

        #endregion        
        #region Public Functions

        #region Port Control Functions
        /// <summary>
        /// Sets the port name. An empty string or invalid name will close the port if it is open.
        /// </summary>
        /// <param name="PortName">The new name of the port, invalid names and null strings will close the port.</param>
        /// <returns>True if the port was set to the new name, otherwise false.</returns>
        public bool SetPortName(string PortName)
        {
            string name = string.Empty;
            // An empty name, or a name that only becomes empty after trimming, sets the set point
            // to closed and closes the port. A name that fails the COM check is rejected without
            // changing anything.
            if (PortName != null && PortName != string.Empty)
            {
                try
                {
                    PortName = PortName.Trim();
                    PortName = PortName.ToUpper();
                    // The name must be "COM" followed by a number that fits in Int16, for example
                    // "com3 " becomes "COM3". A name shorter than 3 characters makes Substring
                    // throw, so it counts as invalid.
                    if (PortName.Substring(0, 3) != "COM")
                    {
                        throw new System.FormatException("COM port name must start with COM");
                    }                    
                    System.Convert.ToInt16(PortName.Substring(3, (PortName.Length - 3)));
                    name = PortName;
                }
                catch (Exception er)
                {
                    Logger.Log(string.Format("Failed to set port name.\n{0}", er.ToString()));
                    name = "INVALID";
                }
            }
            if (name == string.Empty)
            {
                m_PortStateSetPoint = false;
                SerialPort_Close();
                return true;
            }
            else if (name == "INVALID")
            {
                return false;
            }
            else
            {
                m_PortName = name;
                //Open and close attempts only happen in here. This bit controls everything.
                if (SerialPort.IsOpen)
                {
                    m_PortStateSetPoint = true;
                    SerialPort_Close();
                }
                else
                {
                    m_PortStateSetPoint = true;
                    // Stopping a pending retry timer lets the open start now instead of waiting up
                    // to 30 s.
                    SerialPort_OpenTimeout.Stop();
                    SerialPort_Open();
                }
                return true;
            }
        }

        /// <summary>
        /// Sets the port name and state. An empty string or invalid name will close the port if it is open.
        /// </summary>
        /// <param name="PortName">The new name of the port, invalid names and null strings will close the port.</param>
        /// <param name="PortState">The set point state of the port.</param>
        /// <returns>True if the port was set to the new name, otherwise false.</returns>
        public bool SetPortName(string PortName, SetSerialPortState PortState)
        {
            string name = string.Empty;
            if (PortName != null && PortName != string.Empty)
            {
                try
                {
                    PortName = PortName.Trim();
                    PortName = PortName.ToUpper();
                    if (PortName.Substring(0, 3) != "COM")
                    {
                        throw new System.FormatException("COM port name must start with COM");
                    }                    
                    System.Convert.ToInt16(PortName.Substring(3, (PortName.Length - 3)));
                    name = PortName;
                }
                catch (Exception er)
                {
                    Logger.Log(string.Format("Failed to set port name.\n{0}", er.ToString()));
                    name = "INVALID";
                }
            }
            if (name == string.Empty)
            {
                // With an empty name, Ignore leaves the port as it is. Any other state closes an
                // open port.
                if (PortState != SetSerialPortState.Ignore)
                {
                    if (SerialPort.IsOpen)
                    {                        
                        m_PortStateSetPoint = false;
                        SerialPort_Close();
                    }
                }
                  
                return true;
            }
            else if (name == "INVALID")
            {
                return false;
            }
            else
            {
                m_PortName = name;
                //Open and close attempts only happen in here. This bit controls everything.
                if (PortState == SetSerialPortState.Open)
                {
                    if (SerialPort.IsOpen)
                    {
                        m_PortStateSetPoint = true;
                        SerialPort_Close();
                    }
                    else
                    {
                        m_PortStateSetPoint = true;
                        SerialPort_OpenTimeout.Stop();
                        SerialPort_Open();
                    }
                }
                else if (PortState == SetSerialPortState.Close)
                {
                    // Close on a port that is not open only stops pending retries and clears the
                    // set point.
                    if (SerialPort.IsOpen)
                    {
                        m_PortStateSetPoint = false;
                        SerialPort_Close();
                    }
                    else
                    {
                        SerialPort_OpenTimeout.Stop();
                        m_PortStateSetPoint = false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Sets the state of the port, closing or opening it as required.
        /// </summary>
        /// <param name="PortState">The set point state of the port.</param>
        public void SetPortState(SetSerialPortState PortState)
        {
            if (PortState == SetSerialPortState.Open)
            {
                // Open on a port that is already open closes it and reopens it through the close
                // thread.
                if (SerialPort.IsOpen)
                {                    
                    m_PortStateSetPoint = true;
                    SerialPort_Close();
                }
                else
                {
                    m_PortStateSetPoint = true;
                    SerialPort_OpenTimeout.Stop();
                    SerialPort_Open();
                }
            }
            else if (PortState == SetSerialPortState.Close)
            {
                if (SerialPort.IsOpen)
                {
                    m_PortStateSetPoint = false;
                    SerialPort_Close();
                }
                else
                {
                    SerialPort_OpenTimeout.Stop();
                    m_PortStateSetPoint = false;
                    // A port in error that is not open is closed as far as the caller is concerned.
                    m_PortState = SerialPortState.Closed;
                    OnUpdatePortState(new UpdatePortStateArgs(m_PortState));
                }
            }
        }
        #endregion

        #endregion

        #region IMODBUS Interface
        #region Events

        /// <summary>
        /// Event to raise on a failed message
        /// </summary>
        public event FailedMessage_Handler FailedMessage;

        protected void OnFailedMessage(FailedMessageArgs e)
        {
            if (FailedMessage != null)
            {
                FailedMessage(this, e);
            }
        }

        /// <summary>
        /// Event to raise on a received message
        /// </summary>
        public event ReceivedMessage_Handler ReceivedMessage;

        protected void OnReceivedMessage(ReceivedMessageArgs e)
        {
            if (ReceivedMessage != null)
            {
                ReceivedMessage(this, e);
            }
        }

        /// <summary>
        /// Event to raise on an error not able to be handled by an UDP
        /// </summary>
        public event ThrowError_Handler ThrowError;

        protected void OnThrowError(ThrowErrorArgs e)
        {
            if (ThrowError != null)
            {
                ThrowError(this, e);
            }
        }

        /// <summary>
        /// Event to raise on a port State Change
        /// </summary>
        public event UpdatePortState_Handler UpdatePortState;

        protected void OnUpdatePortState(UpdatePortStateArgs e)
        {
            if (UpdatePortState != null)
            {
                UpdatePortState(this, e);
            }
        }

        #endregion


        #endregion
    }
}
