using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using JaldaTix;

/// <summary>
/// The station end of a socat pseudo-terminal pair whose other end is the port MODBUS opens:
/// the test itself, or the station stand-in when its arguments are given.
/// </summary>
public sealed class Peer : IDisposable
{
    private readonly Process _socat;
    private readonly Process _standIn;
    private readonly FileStream _stream;
    private readonly List<byte> _pending = new List<byte>();
    private readonly byte[] _buffer = new byte[256];
    private Task<int> _read;

    public Peer(string portName, string standInArgs = null)
    {
        string peerName = "peer" + portName;
        File.Delete(portName);
        File.Delete(peerName);
        _socat = Process.Start(new ProcessStartInfo("socat", String.Format("PTY,link={0},raw,echo=0 PTY,link={1},raw,echo=0", portName, peerName)) { UseShellExecute = false });
        for (int i = 0; i < 50 && !(File.Exists(portName) && File.Exists(peerName)); i++) Thread.Sleep(100);
        if (standInArgs == null)
            _stream = new FileStream(peerName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
        else
            _standIn = Process.Start(new ProcessStartInfo("mono", "StationSim.exe " + peerName + " " + standInArgs) { UseShellExecute = false });
        MODBUS.Instance.SetPortName(portName, SetSerialPortState.Open);
        for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Open; i++) Thread.Sleep(100);
    }

    /// <summary>
    /// Reads the next request frame of the given length, or null when none comes in time.
    /// </summary>
    public byte[] ReadFrame(int length)
    {
        DateTime end = DateTime.Now.AddSeconds(10);
        while (_pending.Count < length)
        {
            // A read that timed out is still pending and is waited on again: a new one would
            // wait for it without end.
            if (_read == null) _read = _stream.ReadAsync(_buffer, 0, _buffer.Length);
            if (!_read.Wait(end - DateTime.Now)) return null;
            for (int i = 0; i < _read.Result; i++) _pending.Add(_buffer[i]);
            _read = null;
        }
        byte[] frame = _pending.GetRange(0, length).ToArray();
        _pending.RemoveRange(0, length);
        return frame;
    }

    public void Write(byte[] frame)
    {
        _stream.Write(frame, 0, frame.Length);
        _stream.Flush();
    }

    /// <summary>
    /// Appends the Modbus CRC, low byte first.
    /// </summary>
    public static byte[] WithCrc(params byte[] body)
    {
        ushort crc = 0xFFFF;
        foreach (byte b in body)
        {
            crc ^= b;
            for (int j = 0; j < 8; j++) crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
        }
        byte[] frame = new byte[body.Length + 2];
        body.CopyTo(frame, 0);
        frame[body.Length] = (byte)crc;
        frame[body.Length + 1] = (byte)(crc >> 8);
        return frame;
    }

    public void Dispose()
    {
        MODBUS.Instance.SetPortState(SetSerialPortState.Close);
        for (int i = 0; i < 100 && MODBUS.Instance.PortState != SerialPortState.Closed; i++) Thread.Sleep(100);
        if (_stream != null) _stream.Dispose();
        if (_standIn != null) _standIn.Kill();
        _socat.Kill();
        _socat.WaitForExit();
    }
}
