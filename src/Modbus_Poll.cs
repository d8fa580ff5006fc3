/*
 * Builds Modbus RTU request frames, sends them on one serial port and checks the replies, giving
 * the rest of the program typed register reads and writes through the shared static instance.
 * Every public read or write goes into Read or Write, which pack values into 16-bit registers, and
 * then into Transact, which adds the CRC, retries on timeouts or bad replies, and validates the
 * echoed fields. Open must succeed before any transfer; until then Transact returns false. The
 * sync lock lets only one caller use the port at a time, so each request and its reply form one
 * unbroken exchange.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;

namespace UI01
{
    // Modbus RTU master over a serial port: functions 03, 06, 08/0 and 16.
    public class Modbus_Poll
    {
        /// <summary>
        /// Single instance shared by all callers; because every transfer takes the sync lock, calls
        /// from several threads wait their turn for the port.
        /// </summary>
        public static Modbus_Poll modbus = new Modbus_Poll();

        /// <summary>
        /// When true, a reply whose first byte is not the addressed station is treated as bad, and
        /// the request is sent again.
        /// </summary>
        public bool CheckStationID;

        private readonly object sync = new object();
        private SerialPort port;
        /// <summary>
        /// Number of attempts per request in Transact; Open keeps it at least 1.
        /// </summary>
        private int maxTrial = 1;
        /// <summary>
        /// When set, Send raises RTS around each transmission.
        /// </summary>
        private bool rs485;

        // Port: open, close, state.
        public bool Open(string name, int rate, int dataBits, Parity parity, StopBits stopBits,
                         int readTimeout, int writeTimeout, int maxTrial, bool rs485)
        {
            lock (sync)
            {
                // Any earlier port is released first; the lock is reentrant, so Close can take it
                // again here.
                Close();
                try
                {
                    port = new SerialPort(name, rate, parity, dataBits, stopBits) { ReadTimeout = readTimeout, WriteTimeout = writeTimeout };
                    port.Open();
                    this.maxTrial = Math.Max(1, maxTrial);
                    this.rs485 = rs485;
                    return true;
                }
                catch (Exception)
                {
                    // With no port left, IsOpen is false and every transfer returns false.
                    port = null;
                    return false;
                }
            }
        }

        public bool Close()
        {
            lock (sync)
            {
                try
                {
                    port?.Close();
                    port = null;
                    return true;
                }
                catch (Exception)
                {
                    // If Close throws, the port field is left as it was.
                    return false;
                }
            }
        }

        public bool IsOpen() => port != null && port.IsOpen;

        // Reads, function 03 (count = number of values; 32-bit values take two registers, low word first).
        public bool ReadUInt16(byte station, ushort addr, ushort count, ref ushort[] buf)
            => Read(station, addr, count, 1, ref buf, Reg);

        public bool ReadInt16(byte station, ushort addr, ushort count, ref short[] buf)
            => Read(station, addr, count, 1, ref buf, (r, i) => (short)Reg(r, i));

        /// <summary>
        /// Join puts the register at the lower address into the low 16 bits, so registers 0x0001
        /// then 0x0002 give 0x00020001.
        /// </summary>
        public bool ReadInt32(byte station, ushort addr, ushort count, ref int[] buf)
            => Read(station, addr, count, 2, ref buf, (r, i) => (int)Join(r, i));

        /// <summary>
        /// The 32 bits are reinterpreted as an IEEE single through a byte round trip, so the host's
        /// byte order cancels out.
        /// </summary>
        public bool ReadFloat(byte station, ushort addr, ushort count, ref float[] buf)
            => Read(station, addr, count, 2, ref buf, (r, i) => BitConverter.ToSingle(BitConverter.GetBytes(Join(r, i)), 0));

        public bool ReadSingleUInt16(byte station, ushort addr, ref ushort value)
        {
            // The value is wrapped in an array and stays unchanged if the read fails, because Read
            // touches buf only after a successful exchange.
            ushort[] b = { value };
            bool ok = ReadUInt16(station, addr, 1, ref b);
            value = b[0];
            return ok;
        }

        public bool ReadSingleFloat(byte station, ushort addr, ref float value)
        {
            float[] b = { value };
            bool ok = ReadFloat(station, addr, 1, ref b);
            value = b[0];
            return ok;
        }

        // Writes: function 06 for one register, function 16 for the rest.
        public bool WriteSingleUInt16(byte station, ushort addr, ushort value)
            => Transact(station, 6, 8, out _, addr, value);

        public bool WriteUInt16(byte station, ushort addr, ushort count, ushort[] data)
            => Write(station, addr, count, 1, data, v => v);

        public bool WriteInt16(byte station, ushort addr, ushort count, short[] data)
            => Write(station, addr, count, 1, data, v => (ushort)v);

        /// <summary>
        /// Each float is split into two registers, low word first, which matches what ReadFloat
        /// expects.
        /// </summary>
        public bool WriteFloat(byte station, ushort addr, ushort count, float[] data)
            => Write(station, addr, count, 2, data, v => BitConverter.ToUInt32(BitConverter.GetBytes(v), 0));

        /// <summary>
        /// Sent with function 16 because one float spans two registers.
        /// </summary>
        public bool WriteSingleFloat(byte station, ushort addr, float value)
            => WriteFloat(station, addr, 1, new[] { value });

        // Diagnostics, function 08 sub-function 0: the reply must equal the request.
        public bool Echo(byte station, ushort data)
            => Transact(station, 8, 8, out _, 0, data);

        /// <summary>
        /// n is the number of registers, and 125 is the Modbus limit for function 03. The expected
        /// reply is station, function, byte count, 2n data bytes and two CRC bytes, so 5 + 2n. For
        /// a broadcast the reply stays null: buf is left untouched, yet the method returns true.
        /// </summary>
        private bool Read<T>(byte station, ushort addr, int count, int width, ref T[] buf, Func<byte[], int, T> conv)
        {
            int n = count * width;
            if (n < 1 || n > 125 || !Transact(station, 3, 5 + 2 * n, out byte[] reply, addr, (ushort)n))
            {
                return false;
            }
            if (reply != null)
            {
                // A null or too-short buf is replaced; a longer one keeps its extra entries
                // unchanged.
                if (buf == null || buf.Length < count)
                {
                    buf = new T[count];
                }
                for (int i = 0; i < count; i++)
                {
                    // Each value begins width registers after the previous one, so conv reads at
                    // register index i * width.
                    buf[i] = conv(reply, i * width);
                }
            }
            return true;
        }

        private bool Write<T>(byte station, ushort addr, int count, int width, T[] data, Func<T, uint> conv)
        {
            int n = count * width;
            // 123 registers is the Modbus limit for function 16. Short data is refused before
            // anything is sent.
            if (data == null || data.Length < count || n < 1 || n > 123)
            {
                return false;
            }
            // The first two words become the request's start address and register count; the
            // values follow.
            ushort[] words = new ushort[n + 2];
            words[0] = addr;
            words[1] = (ushort)n;
            for (int i = 0; i < n; i++)
            {
                // For width 2, i = 0 takes the low 16 bits of value 0 and i = 1 its high 16 bits,
                // so 0x00020001 becomes 0x0001, 0x0002.
                words[i + 2] = (ushort)(conv(data[i / width]) >> (16 * (i % width)));
            }
            return Transact(station, 16, 8, out _, words);
        }

        // One request/reply exchange; reply is null for a broadcast.
        private bool Transact(byte station, byte function, int replyLen, out byte[] reply, params ushort[] words)
        {
            reply = null;
            lock (sync)
            {
                if (!IsOpen())
                {
                    return false;
                }
                // Each word is sent big-endian, high byte first, as Modbus registers are.
                List<byte> frame = new List<byte> { station, function };
                foreach (ushort w in words)
                {
                    frame.Add((byte)(w >> 8));
                    frame.Add((byte)w);
                }
                if (function == 16)
                {
                    // Function 16 needs a byte count of the data bytes at offset 6, after the
                    // start address and register count. For example, two registers make a 10-byte
                    // frame at this point, so 4 is inserted.
                    frame.Insert(6, (byte)(frame.Count - 6));
                }
                // The CRC covers every byte built so far.
                frame.AddRange(BitConverter.GetBytes(Crc16(frame, frame.Count)));
                byte[] req = frame.ToArray();
                for (int trial = 0; trial < maxTrial; trial++)
                {
                    try
                    {
                        // Leftover input, such as a late reply to an earlier try, is dropped so it
                        // cannot be read as the answer to this request.
                        port.DiscardInBuffer();
                        Send(req);
                        // Station 0 is a broadcast, which gets no reply, so success only means the
                        // frame went out.
                        if (station == 0)
                        {
                            return true;
                        }
                        byte[] r = new byte[replyLen];
                        // The first five bytes are enough to tell an exception reply, which is
                        // exactly five bytes long, from a normal one.
                        Receive(r, 0, 5);
                        // Example: reading two registers expects 9 bytes, but a reply carrying
                        // function 0x83 ends at 5, after its exception code and CRC.
                        int len = r[1] == (function | 0x80) ? 5 : replyLen;
                        Receive(r, 5, len - 5);
                        // A corrupt reply, or one from another station, only costs this try; the
                        // loop sends the request again until maxTrial is used up.
                        if (Crc16(r, len - 2) != BitConverter.ToUInt16(r, len - 2) || (CheckStationID && r[0] != station))
                        {
                            continue;
                        }
                        // A well-formed exception reply is the slave refusing the request, so the
                        // method fails at once without retrying.
                        if (len == 5)
                        {
                            return false;
                        }
                        // For function 03 the byte count must be 2n. Functions 06, 08 and 16 must
                        // echo the request's address or sub-function and its value or count. Any
                        // mismatch falls through to the next try.
                        if (r[1] == function && (function == 3 ? r[2] == len - 5 : r[2] == req[2] && r[3] == req[3] && r[4] == req[4] && r[5] == req[5]))
                        {
                            reply = r;
                            return true;
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (Exception)
                    {
                        // Unlike a timeout, which only moves on to the next try, any other error
                        // ends the exchange.
                        return false;
                    }
                }
                return false;
            }
        }

        private void Send(byte[] frame)
        {
            if (!rs485)
            {
                port.Write(frame, 0, frame.Length);
                return;
            }
            // RTS stays high for the whole transmission, and the finally block drops it even if
            // Write throws.
            port.RtsEnable = true;
            try
            {
                port.Write(frame, 0, frame.Length);
                // Waits for the driver's output buffer to empty, giving up after about 1000 polls
                // of 1 ms each.
                for (int t = 0; port.BytesToWrite > 0 && t < 1000; t++)
                {
                    Thread.Sleep(1);
                }
                // Then waits for the frame's time on the line at 11 bits per byte, plus 1 ms. For
                // example, 8 bytes at 9600 baud give 88000 / 9600 = 9, so the wait is 10 ms.
                Thread.Sleep(frame.Length * 11000 / port.BaudRate + 1);
            }
            finally
            {
                port.RtsEnable = false;
            }
        }

        private void Receive(byte[] buf, int offset, int count)
        {
            // Loops until count bytes have arrived. A silent line ends the loop only through the
            // TimeoutException that port.Read throws after ReadTimeout, and Transact counts that
            // as a failed try.
            while (count > 0)
            {
                int n = port.Read(buf, offset, count);
                offset += n;
                count -= n;
            }
        }

        /// <summary>
        /// Register i of a function 03 reply follows the three header bytes and is stored
        /// big-endian.
        /// </summary>
        private static ushort Reg(byte[] reply, int i) => (ushort)(reply[3 + 2 * i] << 8 | reply[4 + 2 * i]);

        private static uint Join(byte[] reply, int i) => (uint)Reg(reply, i + 1) << 16 | Reg(reply, i);

        /// <summary>
        /// This is the standard Modbus CRC-16: it starts at 0xFFFF and uses the reflected
        /// polynomial 0xA001. The length argument lets a received frame be checked without its own
        /// two CRC bytes.
        /// </summary>
        private static ushort Crc16(IList<byte> data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                {
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
                }
            }
            return crc;
        }
    }
}
