// Station stand-in: answers as the rig's units do, on the other end of a socat pseudo-terminal
// pair, for units 1..N. It speaks the Modbus RTU frames of MODBUS.cs (functions 1, 3, 5, 15, 16,
// CRC checked) with the coil and register map of the program's StationCtrl.
//
// Use: mono StationSim.exe PORTFILE UNITS [--tips L[,R]] [--fault UNIT:Left|Right:STATE] [--cycle SECONDS]
//   --tips   tips counted by the two reed switches in each test cycle (default 104)
//   --fault  that station reports error STATE (StationErrorState number) while its next cycle
//            drains, and holds that cycle until stop returns it to idle
//   --cycle  seconds a cycle takes from filling back to idle (default 6)
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

class Station
{
    public int Side;                 // 0 Left, 1 Right: coils +20, registers +40
    public int State;                // CycleStates: 0 idle, 10 filling, 20 full, 30 holding, 40 draining
    public double Elapsed;
    public bool Testing, RunIn;
    public int Fault = -1;           // error state to report on the next cycle
    public bool Held;                // stopped by a fault where it was, until stop
}

class Unit
{
    public readonly bool[] Coils = new bool[50];
    public readonly ushort[] Registers = new ushort[100];
    public readonly Station[] Stations = { new Station { Side = 0 }, new Station { Side = 1 } };
}

static class StationSim
{
    static readonly object Lock = new object();
    static Unit[] Units;
    static int TipsLeft = 104, TipsRight = 104;
    static double CycleSeconds = 6;

    static void Main(string[] args)
    {
        Units = new Unit[int.Parse(args[1])];
        for (int u = 0; u < Units.Length; u++) Units[u] = NewUnit(u + 1);
        for (int i = 2; i + 1 < args.Length; i += 2)
        {
            string[] v = args[i + 1].Split(',', ':');
            if (args[i] == "--tips") { TipsLeft = int.Parse(v[0]); TipsRight = int.Parse(v[v.Length - 1]); }
            if (args[i] == "--cycle") CycleSeconds = double.Parse(v[0]);
            if (args[i] == "--fault") Units[int.Parse(v[0]) - 1].Stations[v[1] == "Right" ? 1 : 0].Fault = int.Parse(v[2]);
        }
        new Thread(Clock) { IsBackground = true }.Start();

        using (FileStream port = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1))
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[256];
            while (true)
            {
                int n = port.Read(buffer, 0, buffer.Length);
                for (int i = 0; i < n; i++) frame.Add(buffer[i]);
                int length;
                while ((length = FrameLength(frame)) > 0 && frame.Count >= length)
                {
                    byte[] request = frame.GetRange(0, length).ToArray();
                    frame.RemoveRange(0, length);
                    byte[] reply = Crc(request, length) == (request[length - 2] | request[length - 1] << 8) ? Answer(request) : null;
                    if (reply != null)
                    {
                        port.Write(reply, 0, reply.Length);
                        port.Flush();
                    }
                }
                if (length < 0) frame.Clear();
            }
        }
    }

    // Request length by function code; 0 = not known yet, -1 = not a request this stand-in reads.
    static int FrameLength(List<byte> frame)
    {
        if (frame.Count < 2) return 0;
        switch (frame[1])
        {
            case 1: case 3: case 5: return 8;
            case 15: case 16: return frame.Count < 7 ? 0 : 9 + frame[6];
            default: return -1;
        }
    }

    static ushort Crc(byte[] data, int length)
    {
        ushort crc = 0xFFFF;
        for (int i = 0; i < length - 2; i++)
        {
            crc ^= data[i];
            for (int j = 0; j < 8; j++) crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
        }
        return crc;
    }

    static byte[] Answer(byte[] rq)
    {
        if (rq[0] < 1 || rq[0] > Units.Length) return null;
        Unit unit = Units[rq[0] - 1];
        int start = rq[2] << 8 | rq[3], count = rq[4] << 8 | rq[5];
        List<byte> reply = new List<byte> { rq[0], rq[1] };
        lock (Lock)
        {
            switch (rq[1])
            {
                case 1:
                    reply.Add((byte)((count + 7) / 8));
                    for (int b = 0; b < (count + 7) / 8; b++)
                    {
                        byte bits = 0;
                        for (int k = 0; k < 8 && b * 8 + k < count; k++)
                            if (unit.Coils[start + b * 8 + k]) bits |= (byte)(1 << k);
                        reply.Add(bits);
                    }
                    break;
                case 3:
                    reply.Add((byte)(count * 2));
                    for (int r = start; r < start + count; r++) { reply.Add((byte)(unit.Registers[r] >> 8)); reply.Add((byte)unit.Registers[r]); }
                    break;
                case 5:
                    WriteCoil(unit, start, rq[4] == 0xFF);
                    reply.AddRange(new[] { rq[2], rq[3], rq[4], rq[5] });
                    break;
                case 15:
                    // Coil k is bit k % 8 of data byte k / 8, as Modbus packs them.
                    for (int k = 0; k < count; k++) WriteCoil(unit, start + k, (rq[7 + k / 8] & (1 << (k % 8))) != 0);
                    reply.AddRange(new[] { rq[2], rq[3], rq[4], rq[5] });
                    break;
                case 16:
                    for (int r = 0; r < count; r++) unit.Registers[start + r] = (ushort)(rq[7 + 2 * r] << 8 | rq[8 + 2 * r]);
                    reply.AddRange(new[] { rq[2], rq[3], rq[4], rq[5] });
                    break;
            }
        }
        ushort crc = Crc(reply.ToArray(), reply.Count + 2);
        reply.Add((byte)crc);
        reply.Add((byte)(crc >> 8));
        return reply.ToArray();
    }

    static void WriteCoil(Unit unit, int address, bool value)
    {
        Station st = unit.Stations[address >= 20 ? 1 : 0];
        int reg = 40 * st.Side;
        switch (address - 20 * st.Side)
        {
            case 0: // start test cycle
            case 1: // start calibration cycle
            case 2: // start wetting cycle
                if (!value || st.State != 0) break;
                st.Testing = address - 20 * st.Side == 0;
                if (st.Testing && !st.RunIn) { SetFloat(unit, reg + 0, 0); SetFloat(unit, reg + 2, 0); }
                st.Elapsed = 0;
                st.State = 10;
                break;
            case 3: // stop
                if (value) { st.State = 0; st.Held = false; }
                break;
            case 4: // end calibration mode
                break;
            case 5: // run-in pair: clears the counters once, later cycles keep counting
                if (value && !st.RunIn) { SetFloat(unit, reg + 0, 0); SetFloat(unit, reg + 2, 0); }
                st.RunIn = value;
                break;
            case 7: // unlock: clears a fault
                if (value) SetFloat(unit, reg + 6, 0);
                break;
        }
        Show(unit, st);
    }

    // Moves every station's cycle on: filling, full, holding, draining, back to idle.
    static void Clock()
    {
        while (true)
        {
            Thread.Sleep(100);
            lock (Lock)
            {
                foreach (Unit unit in Units)
                    foreach (Station st in unit.Stations)
                    {
                        if (st.State == 0 || st.Held) continue;
                        int reg = 40 * st.Side;
                        double before = st.Elapsed / CycleSeconds;
                        st.Elapsed += 0.1;
                        double fraction = Math.Min(1, st.Elapsed / CycleSeconds);
                        st.State = fraction < 0.25 ? 10 : fraction < 0.35 ? 20 : fraction < 0.5 ? 30 : 40;
                        if (st.State == 40 && st.Fault >= 0)
                        {
                            SetFloat(unit, reg + 6, st.Fault);
                            st.Fault = -1;
                            st.Held = true;
                        }
                        else if (st.Testing && st.State == 40)
                        {
                            // Tips come while the bucket drains, half of the cycle.
                            AddTips(unit, reg + 0, TipsLeft, before, fraction);
                            AddTips(unit, reg + 2, TipsRight, before, fraction);
                        }
                        SetFloat(unit, reg + 14, (float)fraction);
                        SetFloat(unit, reg + 28, (float)(653 * Math.Min(1, fraction * 2)));
                        if (fraction >= 1)
                        {
                            SetFloat(unit, reg + 16, (float)(CycleSeconds / 2));
                            st.State = 0;
                        }
                        Show(unit, st);
                    }
            }
        }
    }

    static void AddTips(Unit unit, int reg, int tips, double before, double now)
    {
        int counted = (int)Math.Floor(tips * Math.Max(0, (Math.Min(now, 1) - 0.5) * 2)) - (int)Math.Floor(tips * Math.Max(0, (before - 0.5) * 2));
        SetFloat(unit, reg, GetFloat(unit, reg) + counted);
    }

    // Cycle state and the coils read back: fill, breathe, and the nozzles of the mask while running.
    static void Show(Unit unit, Station st)
    {
        int reg = 40 * st.Side, coil = st.Side == 0 ? 30 : 38;
        SetFloat(unit, reg + 4, st.State);
        if (st.State == 0) SetFloat(unit, reg + 14, 0);
        int mask = (int)GetFloat(unit, reg + 8);
        unit.Coils[coil] = st.State == 10;
        unit.Coils[coil + 1] = st.State >= 30;
        for (int n = 0; n < 5; n++) unit.Coils[coil + 2 + n] = st.State >= 20 && (mask & (1 << n)) != 0;
    }

    static Unit NewUnit(int address)
    {
        Unit unit = new Unit();
        SetFloat(unit, 80, 1);
        SetFloat(unit, 82, 4);
        SetFloat(unit, 84, address);
        SetText(unit, 88, String.Format("STN{0:D4}", address));
        SetText(unit, 22, String.Format("LC{0:D4}L", address));
        SetText(unit, 62, String.Format("LC{0:D4}R", address));
        return unit;
    }

    // A float's bytes b0..b3 (little-endian) stand as register n = b1 b0 and n + 1 = b3 b2, as
    // MODBUS.BuildMessageStructure writes them and StationCtrl.Decode_0x03_ReadRegisters reads them.
    static void SetFloat(Unit unit, int reg, float value)
    {
        byte[] b = BitConverter.GetBytes(value);
        unit.Registers[reg] = (ushort)(b[1] << 8 | b[0]);
        unit.Registers[reg + 1] = (ushort)(b[3] << 8 | b[2]);
    }

    static float GetFloat(Unit unit, int reg)
    {
        ushort lo = unit.Registers[reg], hi = unit.Registers[reg + 1];
        return BitConverter.ToSingle(new[] { (byte)lo, (byte)(lo >> 8), (byte)hi, (byte)(hi >> 8) }, 0);
    }

    // Four characters a register pair, read back by StationCtrl from the last byte to the first.
    static void SetText(Unit unit, int reg, string text)
    {
        text = text.PadRight(12, '\0');
        for (int i = 0; i < 12; i += 4)
        {
            unit.Registers[reg + i / 2] = (ushort)(text[i + 2] << 8 | text[i + 3]);
            unit.Registers[reg + i / 2 + 1] = (ushort)(text[i] << 8 | text[i + 1]);
        }
    }
}
