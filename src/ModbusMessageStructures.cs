/*
 * Plain data holders for a Modbus exchange: ModbusMessage carries the request fields, sent and
 * received bytes and an exception code, and FailedMessageInfo records a message with no reply or a
 * bad one. Clone copies a message with new arrays.
 */
using System;

namespace JaldaTix
{
    public class FailedMessageInfo
    {
        public enum Failure
        {
            InvalidResponse,
            NoResponse
        }

        public Failure FailureType;
        public bool FlagUser = false;
        public bool MessageRemoved = false;
        public byte[] TxMessage;
        public byte UnitAddress;
        public bool LimitTX;

    }

    public class ModbusMessage : ICloneable
    {
        /// <summary>
        /// Modbus function codes, as MessageType holds them.
        /// </summary>
        public static class MessageTypes
        {
            public const byte ForceSingleCoil = 0x05;
            public const byte WriteMultipleRegister = 0x10;
        }

        public byte UnitAddress;
        public byte MessageType;
        public ushort StartMemory;
        public ushort NumberOfValues;
        public object[] Data;
        public byte[] TxMessage;
        public byte[] RxMessage;
        public byte CommsException;
        public bool Processed;
        public bool LimitTX;
        /// <summary>
        /// Value fields are copied directly, and each non-null array gets its own copy through
        /// Array.Clone, so a null array stays null in the copy.
        /// </summary>
        public object Clone()
        {
            ModbusMessage newItem = new ModbusMessage();
            newItem.CommsException = this.CommsException;
            try
            {
                // Array.Clone is shallow: the copy gets a new Data array, but its elements are the
                // same objects as the original's.
                if ((this.Data)!=null) { newItem.Data = (object[])(this.Data.Clone()); }
            } catch (Exception ex) { }
            newItem.LimitTX = this.LimitTX;
            newItem.MessageType = this.MessageType;
            newItem.NumberOfValues = this.NumberOfValues;
            newItem.Processed = this.Processed;
            try
            {
                // Bytes are values, so this copied reply buffer shares nothing with the original.
                if ((this.RxMessage)!=null) { newItem.RxMessage = (byte[])(this.RxMessage.Clone()); }
            } catch (Exception ex) { }
            newItem.StartMemory = this.StartMemory;
            try 
            { 
                if ((this.TxMessage)!= null) { newItem.TxMessage = (byte[])(this.TxMessage.Clone()); }
            } catch (Exception ex) { }
            newItem.UnitAddress = this.UnitAddress;
            return newItem;
        }
    }
}
