using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using JaldaTix;
using Xunit;

public class PollingTests
{
    // A main window polling meanwhile sends the same register poll for the unit; any is answered.
    private const byte Unit = 2;

    // A read-registers reply for unit 2 whose register 0..1 hold the float 57 (tip count one)
    // and 88..93 the station serial "STN0001", as a station sends them.
    private static byte[] RegisterReply()
    {
        byte[] body = new byte[3 + 200];
        body[0] = Unit;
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
        return new ModbusMessage { UnitAddress = Unit, MessageType = 3, StartMemory = 0, NumberOfValues = 100 };
    }

    // Reads requests until one starts with the given bytes: the unit's register read unless given.
    // The unit's other polls are answered, so that their retries don't hold the line.
    private static byte[] ReadRequest(Peer peer, params byte[] start)
    {
        if (start.Length == 0) start = new byte[] { Unit, 3 };
        // Other requests keep coming, so the search ends at a deadline too.
        DateTime end = DateTime.Now.AddSeconds(30);
        byte[] request;
        while ((request = peer.ReadFrame(7)) != null)
        {
            request = request.Concat(peer.ReadFrame(request[1] == 15 || request[1] == 16 ? request[6] + 2 : 1)).ToArray();
            if (request.Take(start.Length).SequenceEqual(start) || DateTime.Now > end) break;
            if (request[0] == Unit && request[1] == 1) peer.Write(Peer.WithCrc(Unit, 1, 7, 0, 0, 0, 0, 0, 0, 0));
            if (request[0] == Unit && request[1] == 3) peer.Write(RegisterReply());
        }
        return request;
    }

    [Fact]
    public void ARegisterReplyReachesTheStationData()
    {
        StationCtrl station = new StationCtrl(Unit, StationSide.Left);
        using (Peer peer = new Peer("COM21"))
        {
            MODBUS.Instance.AddMessage(RegisterPoll());
            for (int i = 0; i < 5 && station.Data.TipCount[0] != 57; i++)
            {
                Assert.Equal(Peer.WithCrc(Unit, 3, 0, 0, 0, 100), ReadRequest(peer));
                peer.Write(RegisterReply());
                for (int j = 0; j < 20 && station.Data.TipCount[0] != 57; j++) Thread.Sleep(100);
            }
        }
        Assert.Equal(57, station.Data.TipCount[0]);
        Assert.Equal("STN0001", new string(station.Data.StationSerial).TrimEnd('\0'));
        Assert.Equal(StationData.CommsStates.ok, station.Data.CommsStatus);
    }

    [Fact]
    public void AReplyWithABadCrcIsNotTaken()
    {
        StationCtrl station = new StationCtrl(Unit, StationSide.Left);
        FailedMessageInfo failure = null;
        // A main window polling meanwhile also has unanswered requests for the unit; only a reply
        // that came back and was refused counts.
        FailedMessage_Handler handler = (sender, e) =>
        {
            if (e.FailedMessage.UnitAddress == Unit && e.FailedMessage.FailureType == FailedMessageInfo.Failure.InvalidResponse)
                failure = e.FailedMessage;
        };
        MODBUS.Instance.FailedMessage += handler;
        using (Peer peer = new Peer("COM22"))
        {
            MODBUS.Instance.AddMessage(RegisterPoll());
            byte[] reply = RegisterReply();
            reply[reply.Length - 1] ^= 0xFF;
            for (int i = 0; i < 5 && failure == null; i++)
            {
                ReadRequest(peer);
                peer.Write(reply);
                for (int j = 0; j < 20 && failure == null; j++) Thread.Sleep(100);
            }
        }
        MODBUS.Instance.FailedMessage -= handler;
        Assert.NotNull(failure);
        Assert.Equal(0, station.Data.TipCount[0]);
    }

    [Fact]
    public void ChoosingAPortInTheMainWindowSavesItAndOpensIt()
    {
        using (Peer peer = new Peer("COM26"))
        {
            MODBUS.Instance.SetPortState(SetSerialPortState.Close);
            for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Closed; i++) Thread.Sleep(100);
            using (FormMain form = new FormMain())
            {
                System.Windows.Forms.ToolStripComboBox ports = Ui.Field<System.Windows.Forms.ToolStripComboBox>(form, "cmbPort");
                Assert.Contains("COM26", ports.Items.Cast<string>());
                ports.SelectedItem = "COM26";
                for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Open; i++) Thread.Sleep(100);
                Assert.Equal(SerialPortState.Open, MODBUS.Instance.PortState);
                Assert.Equal("COM26", JaldaTix.Properties.Settings.Default.Global_PortName);
                ports.SelectedItem = "Close";
                // The peer closes the port again only once this close has ended, or the second
                // close could end after the next test's open and leave its port without comms.
                for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Closed; i++) Thread.Sleep(100);
            }
        }
    }

    [Fact]
    public void ARefusedReplyIsAskedForOnceMoreAtOnce()
    {
        using (Peer peer = new Peer("COM27"))
        {
            byte[] request = Peer.WithCrc(Unit, 3, 0, 0, 0, 1);
            MODBUS.Instance.AddMessage(new ModbusMessage { UnitAddress = Unit, MessageType = 3, StartMemory = 0, NumberOfValues = 1 });
            Assert.Equal(request, ReadRequest(peer, request));
            byte[] reply = Peer.WithCrc(Unit, 3, 2, 0, 0);
            reply[reply.Length - 1] ^= 0xFF;
            peer.Write(reply);
            // The retry comes even with nothing else queued, and once: the try after it waits
            // for the retry's own reply.
            Assert.Equal(request, peer.ReadFrame(8));
            DateTime retried = DateTime.Now;
            Assert.Equal(request, peer.ReadFrame(8));
            Assert.True(DateTime.Now - retried > TimeSpan.FromSeconds(1.5));
            peer.Write(Peer.WithCrc(Unit, 3, 2, 0, 0));
        }
    }

    [Fact]
    public void WritesGoOutAsModbusFrames()
    {
        using (Peer peer = new Peer("COM28"))
        {
            // A single register: eight bytes, the value high byte first.
            MODBUS.Instance.AddMessage(new ModbusMessage { UnitAddress = Unit, MessageType = 6, StartMemory = 8, Data = new object[] { BitConverter.GetBytes((ushort)0x0102) } });
            byte[] request = ReadRequest(peer, Unit, 6);
            Assert.Equal(Peer.WithCrc(Unit, 6, 0, 8, 1, 2), request);
            peer.Write(request);

            // Coils: the first one in bit 0 of the first byte.
            MODBUS.Instance.AddMessage(new ModbusMessage { UnitAddress = Unit, MessageType = 15, StartMemory = 5, Data = new object[] { true, false, false } });
            request = ReadRequest(peer, Unit, 15);
            Assert.Equal(Peer.WithCrc(Unit, 15, 0, 5, 0, 3, 1, 1), request);
            peer.Write(Peer.WithCrc(request.Take(6).ToArray()));
        }
    }

    [Fact]
    public void APortThatFailsToOpenIsTriedAgainLater()
    {
        File.Delete("COM29");
        MODBUS.Instance.SetPortName("COM29", SetSerialPortState.Open);
        for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Error; i++) Thread.Sleep(100);
        Process socat = Process.Start(new ProcessStartInfo("socat", "PTY,link=COM29,raw,echo=0 PTY,link=peerCOM29,raw,echo=0") { UseShellExecute = false });
        try
        {
            for (int i = 0; i < 450 && MODBUS.Instance.PortState != SerialPortState.Open; i++) Thread.Sleep(100);
            Assert.Equal(SerialPortState.Open, MODBUS.Instance.PortState);
        }
        finally
        {
            MODBUS.Instance.SetPortState(SetSerialPortState.Close);
            for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Closed; i++) Thread.Sleep(100);
            socat.Kill();
            socat.WaitForExit();
        }
    }
}
