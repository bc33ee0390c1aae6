/*
 * Declares the contract between callers and a serial Modbus link, plus the types that pass through
 * it. Callers queue messages with AddMessage and drive the port with SetPortName and SetPortState.
 * Results come back through four events, each carrying one of the argument classes below. Every
 * argument class takes its values in its constructor and exposes them only through getters, so
 * handlers cannot change what they receive.
 */
using System;

namespace JaldaTix
{
    #region "Enums and Delegates"

    /// <summary>
    /// Besides Closed, Open and Error, this has the in-between values Opening and Closing; it is
    /// read through PortState and delivered by UpdatePortState.
    /// </summary>
    public enum SerialPortState
    {
        Closed,
        Opening,
        Open,
        Closing,
        Error
    }

    /// <summary>
    /// Requested state passed to SetPortName and SetPortState; it has no in-between or error
    /// values, and Ignore is a third choice beside Open and Close.
    /// </summary>
    public enum SetSerialPortState
    {
        Open,
        Close,
        Ignore
    }

    /// <summary>
    /// Each delegate uses the sender plus EventArgs pattern and pairs with the argument class of
    /// the same prefix.
    /// </summary>
    public delegate void FailedMessage_Handler(object sender, FailedMessageArgs e);
    public delegate void ReceivedMessage_Handler(object sender, ReceivedMessageArgs e);
    public delegate void ThrowError_Handler(object sender, ThrowErrorArgs e);
    public delegate void UpdatePortState_Handler(object sender, UpdatePortStateArgs e);

    #endregion

    #region "Interface"

    /// <summary>
    /// The serial link to the stations, as the controls use it.
    /// </summary>
    public interface IMODBUS
    {
        event FailedMessage_Handler FailedMessage;
        event ReceivedMessage_Handler ReceivedMessage;
        event ThrowError_Handler ThrowError;
        event UpdatePortState_Handler UpdatePortState;

        SerialPortState PortState { get; }
        int TXMessageCount { get; }

        /// <summary>
        /// Messages go in through AddMessage, and TXMessageCount gives a count as an int.
        /// </summary>
        void AddMessage(ModbusMessage message);
        bool SetPortName(string PortName, SetSerialPortState PortState);
        void SetPortState(SetSerialPortState PortState);
    }

    #endregion

    #region "Event Arguments"

    /// <summary>
    /// The constructor stores its argument without a null check, so a handler can receive a null
    /// FailedMessage.
    /// </summary>
    public class FailedMessageArgs : EventArgs
    {
        private FailedMessageInfo m_FailedMessage;
        public FailedMessageArgs(FailedMessageInfo FailedMessage)
        {
            m_FailedMessage = FailedMessage;
        }

        public FailedMessageInfo FailedMessage
        {
            get { return m_FailedMessage; }
        }
    }

    public class ReceivedMessageArgs : EventArgs
    {
        private ModbusMessage m_ReceivedMessage;
        public ReceivedMessageArgs(ModbusMessage ReceivedMessage)
        {
            m_ReceivedMessage = ReceivedMessage;
        }

        public ModbusMessage ReceivedMessage
        {
            get { return m_ReceivedMessage; }
        }
    }

    /// <summary>
    /// ErrorMessage is kept exactly as passed, null or empty included.
    /// </summary>
    public class ThrowErrorArgs : EventArgs
    {
        private string m_ErrorMessage;
        public ThrowErrorArgs(string ErrorMessage)
        {
            m_ErrorMessage = ErrorMessage;
        }

        public string ErrorMessage
        {
            get { return m_ErrorMessage; }
        }
    }


    public class UpdatePortStateArgs : EventArgs
    {
        private SerialPortState m_PortState;
        public UpdatePortStateArgs(SerialPortState PortState)
        {
            m_PortState = PortState;
        }

        public SerialPortState PortState
        {
            get { return m_PortState; }
        }
    }


    public class NozzleDataUpdateArgs : EventArgs
    {
        /// <summary>
        /// These string.Empty defaults never survive, because the constructor always overwrites
        /// them with the passed values, including null.
        /// </summary>
        private string m_Nozzle1Serial = string.Empty;
        private string m_Nozzle2Serial = string.Empty;
        private string m_Nozzle3Serial = string.Empty;
        private int m_Nozzle1Rate;
        private int m_Nozzle2Rate;
        private int m_Nozzle3Rate;
        private int m_UnitAddress;
        private string m_UnitSide = string.Empty;

        /// <summary>
        /// After address and side, the arguments come as rate then serial for nozzles 1 to 3. All
        /// rates are int and all serials are string, so swapped nozzles still compile.
        /// </summary>
        public NozzleDataUpdateArgs(int Address, string Side, int Noz1Rate, string Noz1Ser, int Noz2Rate, string Noz2Ser
            , int Noz3Rate, string Noz3Ser)
        {
            m_UnitAddress = Address;
            m_UnitSide = Side;
            m_Nozzle1Rate = Noz1Rate;
            m_Nozzle1Serial = Noz1Ser;
            m_Nozzle2Rate = Noz2Rate;
            m_Nozzle2Serial = Noz2Ser;
            m_Nozzle3Rate = Noz3Rate;
            m_Nozzle3Serial = Noz3Ser;
        }

        public int UnitAddress
        {
            get { return m_UnitAddress; }
        }
        public string UnitSide
        {
            get { return m_UnitSide; }
        }

        public int Nozzle1Rate
        {
            get { return m_Nozzle1Rate; }
        }
        public string Nozzle1Serial
        {
            get { return m_Nozzle1Serial; }
        }

        public int Nozzle2Rate
        {
            get { return m_Nozzle2Rate; }
        }
        public string Nozzle2Serial
        {
            get { return m_Nozzle2Serial; }
        }

        public int Nozzle3Rate
        {
            get { return m_Nozzle3Rate; }
        }
        public string Nozzle3Serial
        {
            get { return m_Nozzle3Serial; }
        }
    }

    #endregion
}
