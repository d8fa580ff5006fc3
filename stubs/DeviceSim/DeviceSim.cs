// Stand-in for the real THS transmitter (which these machines lack), for testing and trying UI01.
// A Modbus RTU slave on a serial port (argv[0], default /tmp/ui01-tty1) that keeps the register
// map, commands and measurement model that UI01 reads and writes. Every reply is read from the
// registers, recomputed from the simulated air at 9000-9003 before each request is answered.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;

namespace DeviceSim
{
	/// <summary>
	/// Main collects serial bytes and uses Expected to size each frame from its function code; when
	/// too few bytes arrive within 8 ms, whatever is buffered is handled as a frame. Handle drops
	/// frames with a bad CRC or another station number, passes the rest to Device.Process (which
	/// calls Recompute first), and turns a ModbusError into an exception reply. Station 0 frames
	/// are processed but get no reply. Write restores the old register values if a command raises a
	/// ModbusError. After each frame, ApplyPort resets baud, parity and stop bits from registers 49
	/// and 50.
	/// </summary>
	class ModbusError : Exception
	{
		public readonly byte Code;
		public ModbusError(byte code) { Code = code; }
	}

	class Device
	{
		public readonly ushort[] R = new ushort[65536];
		ushort[] store;
		bool unlocked, dacMode;
		int dacOut = -1, dacN = 2;
		ushort dacVal;
		readonly ushort[,] ptDac = new ushort[4, 8];
		readonly float[,] ptVal = new float[4, 8];
		readonly bool[,] ptSet = new bool[4, 8];
		readonly Stopwatch clock = Stopwatch.StartNew();
		double lastSec, tb, board, boardRaw, tLine, tProbe, rhRaw, rh;
		int period, tadc;
		bool tbValid;

		public Device()
		{
			Str(32, 8, "THS-SIM-07");
			R[48] = 1; R[49] = 3; R[50] = 0; SetF(51, 1013.25); R[53] = 1440; R[54] = 720;
			Str(64, 8, "SIM-FW 1.0.4");
			R[72] = 0x5A3C;
			Str(73, 8, "SIM0000001");
			Str(81, 5, "2024-01-15");
			Str(86, 8, "CAP-RH/PT1000");
			SetU32(128, 19000); SetU32(130, 11000); R[132] = 3000; R[133] = 3000; R[134] = 9000; R[135] = 1000;
			R[136] = 3800; R[137] = 2200; R[138] = 4500; R[139] = 500;
			SetF(140, 0);
			R[214] = 0; R[215] = 1; R[216] = 2; R[217] = 255;
			R[276] = 1;
			Output(384, 0, 1, 4000, 20000, 0, 100, 30, 70, 100);
			Output(400, 1, 0, 0, 10000, -40, 80, 10, 40, 95);
			R[569] = 10000;
			R[620] = 8;
			SetF(630, 11.3); SetF(632, 75.3);
			R[655] = 5;
			R[658] = 0x0104;
			R[704] = 80; R[705] = unchecked((ushort)-40); R[706] = 60; R[707] = unchecked((ushort)-60);
			Str(712, 8, "THS-SIM-2A-V1");
			Book(900, 11.1, 11.3, 50.2, 50.0, 75.0, 75.3);
			Book(950, 5.1, 5.0, 25.05, 25.0, 44.9, 45.0);
			R[1626] = 60; R[1627] = unchecked((ushort)-60);
			R[1634] = R[1635] = 0xFFFF;
			SetF(40984, 0.5); SetF(40986, 0.5); SetF(40992, 50.0);
			SetU32(41116, 4000); SetU32(41118, 20000); SetU32(41120, 0); SetU32(41122, 10000);
			SetF(9000, 25.0); SetF(9002, 50.0);
			store = (ushort[])R.Clone();
		}

		void Output(int b, ushort q, ushort type, ushort lo, ushort hi, short alo, short ahi, ushort swl, ushort swh, ushort rate)
		{
			ushort[] v = { q, type, lo, hi, (ushort)alo, (ushort)ahi, 0, swl, swh, 0, 1, rate };
			Array.Copy(v, 0, R, b, v.Length);
		}

		void Book(int a, params double[] p)
		{
			R[a] = (ushort)(p.Length / 2);
			for (int i = 0; i < p.Length; i++) SetF(a + 1 + 2 * i, p[i]);
		}

		public float F(int a) { return BitConverter.ToSingle(BitConverter.GetBytes(R[a] | R[a + 1] << 16), 0); }
		uint U32(int a) { return (uint)(R[a] | R[a + 1] << 16); }
		void SetU32(int a, uint v) { R[a] = (ushort)v; R[a + 1] = (ushort)(v >> 16); }
		void SetF(int a, double v) { SetU32(a, BitConverter.ToUInt32(BitConverter.GetBytes((float)v), 0)); }
		double Off(int a) { float f = F(a); return float.IsNaN(f) || float.IsInfinity(f) ? 0 : f; }

		void Str(int a, int n, string s)
		{
			for (int i = 0; i < n; i++) {
				int lo = 2 * i < s.Length ? s[2 * i] : 0, hi = 2 * i + 1 < s.Length ? s[2 * i + 1] : 0;
				R[a + i] = (ushort)(lo | hi << 8);
			}
		}

		public byte Station()
		{
			if (R[276] != 0) return (byte)R[48];
			var name = Enumerable.Range(0, 16).Select(i => (byte)(R[32 + i / 2] >> (8 * (i % 2)))).TakeWhile(c => c != 0).ToArray();
			if (name.Length < 2) return (byte)R[48];
			int id = (ushort)((name[name.Length - 2] - 0x30) * 10 + (name[name.Length - 1] - 0x30));
			return (byte)(id == 0 ? 100 : id);
		}

		static double Line(double x, double x0, double y0, double x1, double y1, double nominal)
		{
			return y0 + (x - x0) * (x1 != x0 ? (y1 - y0) / (x1 - x0) : nominal);
		}

		double Quantity(int q)
		{
			double h = Math.Max(0.01, Math.Min(100, rh));
			double es = 6.112 * Math.Exp(17.62 * tProbe / (243.12 + tProbe)), e = es * h / 100;
			switch (q) {
				case 0: return rh;
				case 1: return tProbe;
				case 2: double g = Math.Log(h / 100) + 17.62 * tProbe / (243.12 + tProbe); return 243.12 * g / (17.62 - g);
				case 9: return e / (F(51) - e) * 1e6;
				default: return double.NaN;
			}
		}

		double DacOut(int k, ushort d)
		{
			double full = k % 2 == 0 ? 10000 : 20000;
			int first = -1, last = -1;
			for (int p = 0; p < 8; p++)
				if (ptSet[k, p]) { if (first < 0) first = p; last = p; }
			if (first < 0) return d * full / 4095;
			double x0 = ptDac[k, first], y0 = ptVal[k, first] * 1000.0;
			return Line(d, x0, y0, ptDac[k, last], ptVal[k, last] * 1000.0, full / 4095);
		}

		public void Recompute()
		{
			double now = clock.Elapsed.TotalSeconds, t = F(9000), h = F(9002);
			period = (int)Math.Round(10000 + 100 * h);
			tadc = (int)Math.Round(2000 + 40 * t);
			tLine = Line(tadc, R[137], (short)R[139] / 100.0, R[136], (short)R[138] / 100.0, 1 / 40.0);
			tProbe = tLine + Off(140);
			rhRaw = Line(period, U32(130), R[135] / 100.0, U32(128), R[134] / 100.0, 0.01);
			rh = rhRaw * R[569] / 10000.0 + R[568] / 1000.0;
			boardRaw = t + 1.5;
			board = boardRaw + Off(1634);
			if (!tbValid || double.IsNaN(tb)) { tb = board; tbValid = true; }
			tb += (board - tb) * (1 - Math.Exp(-(now - lastSec) / 5.0));
			lastSec = now;
			SetF(1024, tProbe); SetF(1076, tb); SetF(1084, rhRaw);
			for (int o = 0; o < 2; o++) {
				int b = 384 + 16 * o, type = R[b + 1] == 1 ? 1 : 0;
				double v = Quantity(R[b]), lo = R[b + 2], hi = R[b + 3];
				double alo = R[b] > 8 ? R[b + 4] : (double)(short)R[b + 4], ahi = R[b] > 8 ? R[b + 5] : (double)(short)R[b + 5];
				SetF(2 * o, v);
				double y = ahi != alo ? lo + (v - alo) * (hi - lo) / (ahi - alo) : lo;
				y = double.IsNaN(y) ? 0 : Math.Max(Math.Min(lo, hi), Math.Min(Math.Max(lo, hi), y));
				R[304 + 2 * o + type] = (ushort)Math.Round(y);
				R[304 + 2 * o + 1 - type] = 0;
			}
			if (dacMode && dacOut >= 0) {
				R[304 + dacOut] = (ushort)Math.Round(Math.Max(0, Math.Min(65535, DacOut(dacOut, dacVal))));
				R[304 + (dacOut ^ 1)] = 0;
			}
		}

		public void Write(int addr, ushort[] v)
		{
			int end = addr + v.Length;
			Func<int, bool> has = a => addr <= a && a < end;
			Func<int, ushort> val = a => v[a - addr];
			if (end > 65536) throw new ModbusError(2);
			if (R[700] == 0 && addr <= 719 && end > 704) throw new ModbusError(2);
			if (has(276) && !unlocked) throw new ModbusError(4);
			if ((has(48) && (val(48) < 1 || val(48) > 247)) || (has(49) && val(49) > 7) || (has(50) && val(50) > 5))
				throw new ModbusError(3);
			var old = new ushort[v.Length];
			Array.Copy(R, addr, old, 0, v.Length);
			Array.Copy(v, 0, R, addr, v.Length);
			try {
				if (has(601)) Command(R[600], R[601]);
				if (has(629)) DacPoint();
			} catch (ModbusError) {
				Array.Copy(old, 0, R, addr, v.Length);
				throw;
			}
		}

		void Command(int cmd, ushort arg)
		{
			if (cmd == 0x0204) {
				R[602] = arg;
			} else if (cmd == 0x0206) {
				tb = board;
			} else if (cmd == 0x0301) {
				if (arg != 0x0e5f) throw new ModbusError(3);
				unlocked = true;
			} else if (cmd == 1025 || cmd == 1026) {
				int a = arg == 0 ? 136 : arg == 1 ? 128 : arg == 186 ? 0 : -1;
				int n = arg == 0 ? 6 : arg == 1 ? 8 : 65536;
				if (a < 0) throw new ModbusError(3);
				if (cmd == 1025) {
					Array.Copy(R, a, store, a, n);
				} else {
					var air = new ushort[4];
					Array.Copy(R, 9000, air, 0, 4);
					Array.Copy(store, a, R, a, n);
					Array.Copy(air, 0, R, 9000, 4);
				}
			} else if (cmd == 0x0500) {
				if (arg > 1) throw new ModbusError(3);
				dacMode = arg == 1;
				dacOut = -1;
			} else if (cmd == 0x0510) {
				if (arg < 1 || arg > 8) throw new ModbusError(3);
				dacN = arg;
				Array.Clear(ptSet, 0, ptSet.Length);
			} else if (cmd >= 0x0520 && cmd <= 0x0523) {
				if (!dacMode) throw new ModbusError(4);
				if (arg > 4095) throw new ModbusError(3);
				dacOut = cmd - 0x0520;
				dacVal = arg;
			} else if (cmd >= 0x0602 && cmd <= 0x0604) {
				Calibrate(cmd - 0x0600, arg);
			} else {
				throw new ModbusError(3);
			}
		}

		void Calibrate(int idx, int arg)
		{
			double rf = F(610);
			if (double.IsNaN(rf) || Math.Abs(rf) > 320) throw new ModbusError(3);
			ushort x100 = unchecked((ushort)(short)Math.Round(rf * 100));
			if (idx == 2 && arg <= 1) {
				if (rf < 0) throw new ModbusError(3);
				SetU32(130 - 2 * arg, (uint)period);
				R[133 - arg] = (ushort)tadc;
				R[135 - arg] = x100;
			} else if (idx == 3 && arg <= 1) {
				R[137 - arg] = (ushort)tadc;
				R[139 - arg] = x100;
			} else if (idx == 3 && arg == 2) {
				SetF(140, rf - tLine);
			} else if (idx == 4 && arg == 2) {
				SetF(1634, rf - boardRaw);
				tb = board = rf;
			} else {
				throw new ModbusError(3);
			}
		}

		void DacPoint()
		{
			if (!dacMode) throw new ModbusError(4);
			int ch = R[624], type = R[625], p = R[626];
			if (ch < 1 || ch > 2 || type > 1 || p >= dacN) throw new ModbusError(3);
			int k = (ch - 1) * 2 + type;
			ptDac[k, p] = R[627];
			ptVal[k, p] = F(628);
			ptSet[k, p] = true;
		}

		public byte[] Process(byte[] f)
		{
			Recompute();
			int fn = f[1];
			if (fn != 3 && fn != 6 && fn != 8 && fn != 16) throw new ModbusError(1);
			if (f.Length < 6 || (fn != 16 && f.Length != 6)) throw new ModbusError(3);
			int addr = f[2] << 8 | f[3], n = f[4] << 8 | f[5];
			if (fn == 8) {
				if (addr != 0) throw new ModbusError(1);
				return f.Take(6).ToArray();
			}
			if (fn == 6) {
				Write(addr, new[] { (ushort)n });
				return f.Take(6).ToArray();
			}
			if (fn == 16) {
				if (n < 1 || n > 123 || f.Length != 7 + 2 * n || f[6] != 2 * n) throw new ModbusError(3);
				Write(addr, Enumerable.Range(0, n).Select(i => (ushort)(f[7 + 2 * i] << 8 | f[8 + 2 * i])).ToArray());
				return f.Take(6).ToArray();
			}
			if (n < 1 || n > 125) throw new ModbusError(3);
			if (addr + n > 65536) throw new ModbusError(2);
			if (R[700] == 0 && addr <= 719 && addr + n > 704) throw new ModbusError(2);
			var r = new List<byte> { f[0], 3, (byte)(2 * n) };
			for (int i = 0; i < n; i++) { r.Add((byte)(R[addr + i] >> 8)); r.Add((byte)R[addr + i]); }
			return r.ToArray();
		}
	}

	static class Program
	{
		static readonly int[] Bauds = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

		static ushort Crc(IList<byte> b, int n)
		{
			int c = 0xFFFF;
			for (int i = 0; i < n; i++) {
				c ^= b[i];
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? c >> 1 ^ 0xA001 : c >> 1;
			}
			return (ushort)c;
		}

		static int Expected(List<byte> b)
		{
			if (b.Count < 2) return -1;
			if (b[1] == 3 || b[1] == 6 || b[1] == 8) return 8;
			if (b[1] == 16) return b.Count >= 7 ? 9 + b[6] : -1;
			return -1;
		}

		static string Hex(IEnumerable<byte> b) { return string.Join(" ", b.Select(x => x.ToString("X2"))); }

		static void Handle(Device dev, SerialPort port, byte[] f)
		{
			if (f.Length < 4 || Crc(f, f.Length - 2) != (f[f.Length - 2] | f[f.Length - 1] << 8)) {
				Console.WriteLine("drop (bad frame) " + Hex(f));
				return;
			}
			byte st = f[0];
			if (st != 0 && st != dev.Station()) {
				Console.WriteLine("ignore (station " + st + ") " + Hex(f));
				return;
			}
			byte[] reply;
			try {
				reply = dev.Process(f.Take(f.Length - 2).ToArray());
			} catch (ModbusError e) {
				reply = new byte[] { st, (byte)(f[1] | 0x80), e.Code };
			}
			Console.WriteLine("rx " + Hex(f));
			if (st == 0) return;
			ushort c = Crc(reply, reply.Length);
			reply = reply.Concat(new[] { (byte)c, (byte)(c >> 8) }).ToArray();
			port.Write(reply, 0, reply.Length);
			Console.WriteLine("tx " + Hex(reply));
		}

		static void ApplyPort(Device dev, SerialPort port)
		{
			int baud = Bauds[Math.Min(7, (int)dev.R[49])], fr = Math.Min(5, (int)dev.R[50]);
			Parity par = fr < 2 ? Parity.None : fr < 4 ? Parity.Even : Parity.Odd;
			StopBits sb = fr % 2 == 0 ? StopBits.One : StopBits.Two;
			if (port.BaudRate == baud && port.Parity == par && port.StopBits == sb) return;
			try {
				port.BaudRate = baud; port.Parity = par; port.StopBits = sb;
				Console.WriteLine("port now " + baud + " frame " + fr);
			} catch (Exception e) {
				Console.WriteLine("port settings refused: " + e.Message);
			}
		}

		static int Main(string[] args)
		{
			string path = args.Length > 0 ? args[0] : "/tmp/ui01-tty1";
			var dev = new Device();
			var port = new SerialPort(path, 9600, Parity.None, 8, StopBits.One);
			try {
				port.Open();
			} catch (Exception e) {
				Console.WriteLine("cannot open " + path + ": " + e.Message);
				return 1;
			}
			Console.WriteLine("THS stand-in on " + path + ", station " + dev.Station());
			var buf = new List<byte>();
			var rb = new byte[512];
			while (true) {
				int got = 0;
				try {
					port.ReadTimeout = buf.Count == 0 ? SerialPort.InfiniteTimeout : 8;
					got = port.Read(rb, 0, rb.Length);
					if (got == 0) {
						Console.WriteLine("port closed");
						return 1;
					}
				} catch (TimeoutException) {
				} catch (Exception e) {
					Console.WriteLine("port error: " + e.Message);
					return 1;
				}
				buf.AddRange(rb.Take(got));
				while (buf.Count > 0) {
					int need = Expected(buf);
					if (got > 0 && (need < 0 || buf.Count < need)) break;
					int len = need > 0 && need <= buf.Count ? need : buf.Count;
					var f = buf.Take(len).ToArray();
					buf.RemoveRange(0, len);
					Handle(dev, port, f);
					ApplyPort(dev, port);
				}
			}
		}
	}
}
