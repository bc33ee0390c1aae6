using System;
using System.Threading;
using JaldaTix;
using Xunit;

public class PollingTests
{
    // A read-registers reply for unit 1 whose register 0..1 hold the float 57 (tip count one)
    // and 88..93 the station serial "STN0001", as a station sends them.
    private static byte[] RegisterReply()
    {
        byte[] body = new byte[3 + 200];
        body[0] = 1;
        body[1] = 3;
        body[2] = 200;
        byte[] tips = BitConverter.GetBytes(57f);
        body[3] = tips[1]; body[4] = tips[0]; body[5] = tips[3]; body[6] = tips[2];
        string serial = "STN0001\0\0\0\0\0";
        for (int i = 0; i < 12; i += 4)
        {
            int at = 3 + 2 * (88 + i / 2);
            body[at] = (byte)serial[i + 2]; body[at + 1] = (byte)serial[i + 3];
            body[at + 2] = (byte)serial[i]; body[at + 3] = (byte)serial[i + 1];
        }
        return Peer.WithCrc(body);
    }

    private static ModbusMessage RegisterPoll()
    {
        return new ModbusMessage { UnitAddress = 1, MessageType = 3, StartMemory = 0, NumberOfValues = 100 };
    }

    [Fact]
    public void ARegisterReplyReachesTheStationData()
    {
        StationCtrl station = new StationCtrl(1, StationSide.Left);
        using (Peer peer = new Peer("COM21"))
        {
            MODBUS.Instance.AddMessage(RegisterPoll());
            Assert.Equal(Peer.WithCrc(1, 3, 0, 0, 0, 100), peer.ReadFrame(8));
            peer.Write(RegisterReply());
            for (int i = 0; i < 50 && station.Data.TipCount[0] != 57; i++) Thread.Sleep(100);
        }
        Assert.Equal(57, station.Data.TipCount[0]);
        Assert.Equal("STN0001", new string(station.Data.StationSerial).TrimEnd('\0'));
        Assert.Equal(StationData.CommsStates.ok, station.Data.CommsStatus);
    }

    [Fact]
    public void AReplyWithABadCrcIsNotTaken()
    {
        StationCtrl station = new StationCtrl(1, StationSide.Left);
        FailedMessageInfo failure = null;
        FailedMessage_Handler handler = (sender, e) => failure = e.FailedMessage;
        MODBUS.Instance.FailedMessage += handler;
        using (Peer peer = new Peer("COM22"))
        {
            MODBUS.Instance.AddMessage(RegisterPoll());
            peer.ReadFrame(8);
            byte[] reply = RegisterReply();
            reply[reply.Length - 1] ^= 0xFF;
            peer.Write(reply);
            for (int i = 0; i < 50 && failure == null; i++) Thread.Sleep(100);
        }
        MODBUS.Instance.FailedMessage -= handler;
        Assert.Equal(FailedMessageInfo.Failure.InvalidResponse, failure.FailureType);
        Assert.Equal(0, station.Data.TipCount[0]);
    }
}
