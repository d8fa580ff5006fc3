using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

namespace UI01
{
    /// <summary>
    /// Profile of the link and the unit, UI texts, and the THS device protocol. Every protocol
    /// call goes through Modbus_Poll to unitTargetStationID and returns whether it succeeded.
    /// </summary>
    public class Ctrl_Profile
    {
        public static Ctrl_Profile ctrl = new Ctrl_Profile();

        public string portName = "COM1";
        public int portRate = 9600;
        public string portDataType = "8N1";
        public Parity portParity = Parity.None;
        public StopBits portStopBits = StopBits.One;
        public int portReadTimeout = 300;
        public int portWriteTimeout = 300;
        public int portMaxTrial = 3;
        public bool port485 = false;
        public bool portOpen = false;

        public byte unitTargetStationID = 1;
        public byte unitTargetStationID_Last = 1;
        public bool unitEnableOutput1 = true;
        public bool unitEnableOutput2 = true;
        public bool unitOutput1Curr = false;
        public bool unitOutput2Curr = false;

        public bool interfaceCancelled = false;
        public object portMenuItem = null;
        public string ctrlStatus = "";

        public short[] factoryMeasRange = new short[4];
        public ushort factoryOutputMask = 0;
        public bool factorySupportAoutSpan = false;
        public bool factoryCalibDacEnabled = false;
        public int factoryCalibDacPointCount = 2;
        public int factoryCalibDacPointMax = 5;

        public string[] calInputGuideQuantity = { "" };
        public string[] calInputQuantity = { "" };
        public string[] calInputQuantityUnit = { "" };
        public float[] calInputValue = { 0f };

        // Quantity tables, indexed by list position (selection index).
        public string[] physical_quantitys = { "RH", "T", "Td", "H2O" };
        public string[] physical_quantitys_unit = { "%RH", "°C", "°C", "ppmv" };
        public short[] quantity_lower = { 0, -40, -60, 0 };
        // 50000 does not fit a short; it is kept as its 16-bit pattern (-15536).
        public short[] quantity_upper = { 100, 80, 60, unchecked((short)50000) };
        private short[] quantity_mb_idx = { 0, 1, 2, 9 };

        // Indexed by Modbus quantity index.
        public bool[] physical_decimal_digit_two_book = { true, true, false, false, false, false, false, false, false, false };

        public string[] physical_quantitys_LCD = { "RH", "T", "Td", "H2O" };
        private short[] quantity_mb_idx_LCD = { 0, 1, 2, 9 };
        public string[] physical_quantitys_LCD2 = { "Off", "RH", "T", "Td" };
        private short[] quantity_mb_idx_LCD2 = { 255, 0, 1, 2 };

        public int quantity_mb_idx_to_sel(ushort mb_idx)
        {
            return mb_idx_to_sel(quantity_mb_idx, mb_idx);
        }

        public short quantity_sel_to_mb_idx(int sel)
        {
            return sel_to_mb_idx(quantity_mb_idx, sel);
        }

        public int quantity_mb_idx_to_sel_LCD(ushort mb_idx)
        {
            return mb_idx_to_sel(quantity_mb_idx_LCD, mb_idx);
        }

        public short quantity_sel_to_mb_idx_LCD(int sel)
        {
            return sel_to_mb_idx(quantity_mb_idx_LCD, sel);
        }

        public int quantity_mb_idx_to_sel_LCD2(ushort mb_idx)
        {
            return mb_idx_to_sel(quantity_mb_idx_LCD2, mb_idx);
        }

        public short quantity_sel_to_mb_idx_LCD2(int sel)
        {
            return sel_to_mb_idx(quantity_mb_idx_LCD2, sel);
        }

        private static int mb_idx_to_sel(short[] table, ushort mb_idx)
        {
            for (int i = 0; i < table.Length; i++)
            {
                if (table[i] == mb_idx)
                {
                    return i;
                }
            }
            return -1;
        }

        private static short sel_to_mb_idx(short[] table, int sel)
        {
            if (sel < 0 || sel >= table.Length)
            {
                return -1;
            }
            return table[sel];
        }

        // ---------------------- Protocol -------------------------

        /// <summary>Writes the command word and its argument to 600–601 in one request.</summary>
        public bool ths_factory_command(ushort cmd, ushort arg)
        {
            ushort[] data = { cmd, arg };
            return Modbus_Poll.modbus.WriteUInt16(unitTargetStationID, 600, 2, data);
        }

        public bool ths_factory_unlock()
        {
            return ths_factory_command(0x0301, 0x0e5f);
        }

        public bool ths_factory_dac(int on)
        {
            return ths_factory_command(0x0500, (ushort)on);
        }

        public bool Tb_init()
        {
            return ths_factory_command(0x0206, 0);
        }

        public bool ths_reg_alt_mode(bool on)
        {
            return Modbus_Poll.modbus.WriteSingleUInt16(unitTargetStationID, 700, (ushort)(on ? 1 : 0));
        }

        /// <summary>T upper, T lower, DP upper, DP lower; alternate mode only.</summary>
        public bool ths_meas_range(ref short[] range)
        {
            return Modbus_Poll.modbus.ReadInt16(unitTargetStationID, 704, 4, ref range);
        }

        /// <summary>
        /// Reads the serial status mask (alternate mode only). A cleared bit means the feature is
        /// activated; bit 0x0008 is the analog output span.
        /// </summary>
        public bool ths_serial_status(ref ushort mask)
        {
            bool ok = Modbus_Poll.modbus.ReadSingleUInt16(unitTargetStationID, 708, ref mask);
            factorySupportAoutSpan = ok && (mask & 0x0008) == 0;
            return ok;
        }

        public bool ths_serial_no(ref string sn)
        {
            ushort[] buf = new ushort[8];
            if (!Modbus_Poll.modbus.ReadUInt16(unitTargetStationID, 712, 8, ref buf))
            {
                return false;
            }
            sn = regs_to_string(buf, 0, 8);
            return true;
        }

        /// <summary>Reads 64–93: firmware, checksum, serial number, calibration date, sensor.</summary>
        public bool ths_read_info(ref string fw, ref ushort chksum, ref string sn, ref string caldate, ref string sensor)
        {
            ushort[] buf = new ushort[30];
            if (!Modbus_Poll.modbus.ReadUInt16(unitTargetStationID, 64, 30, ref buf))
            {
                return false;
            }
            fw = regs_to_string(buf, 0, 8);
            chksum = buf[8];
            sn = regs_to_string(buf, 9, 8);
            caldate = regs_to_string(buf, 17, 5);
            sensor = regs_to_string(buf, 22, 8);
            return true;
        }

        /// <summary>Reads 48–54: station, baud index, frame index, air pressure, DP intervals.</summary>
        public bool ths_read_setting(ref ushort id, ref ushort baud, ref ushort frame, ref float airp, ref short dpint, ref short dpint_l)
        {
            ushort[] buf = new ushort[7];
            if (!Modbus_Poll.modbus.ReadUInt16(unitTargetStationID, 48, 7, ref buf))
            {
                return false;
            }
            id = buf[0];
            baud = buf[1];
            frame = buf[2];
            airp = BitConverter.ToSingle(BitConverter.GetBytes(((uint)buf[4] << 16) | buf[3]), 0);
            dpint = (short)buf[5];
            dpint_l = (short)buf[6];
            return true;
        }

        public bool ths_write_setting(ushort id, ushort baud, ushort frame, float airp, short dpint, short dpint_l)
        {
            uint bits = BitConverter.ToUInt32(BitConverter.GetBytes(airp), 0);
            ushort[] buf = { id, baud, frame, (ushort)bits, (ushort)(bits >> 16), (ushort)dpint, (ushort)dpint_l };
            return Modbus_Poll.modbus.WriteUInt16(unitTargetStationID, 48, 7, buf);
        }

        /// <summary>
        /// DAC code for calibration point <paramref name="point"/>: the points of
        /// factoryCalibDacPointCount spread evenly inside the 12-bit range. No device traffic.
        /// </summary>
        public ushort ths_dac_calib_get_dac(int ch, int type, int point)
        {
            int n = factoryCalibDacPointCount;
            return (ushort)(4095 * (point + 1) / (n + 1));
        }

        /// <summary>Drives output ch (1, 2), type (0 voltage, 1 current) with a raw DAC code.</summary>
        public bool ths_dac_calib_set_dac(int ch, int type, ushort dac)
        {
            return ths_factory_command((ushort)(0x0520 + (ch - 1) * 2 + type), dac);
        }

        /// <summary>Selects the point at 624–627, then writing the measured value stores it.</summary>
        public bool ths_dac_calib_set_point(int ch, int type, int point, ushort dac, float value)
        {
            ushort[] sel = { (ushort)ch, (ushort)type, (ushort)point, dac };
            return Modbus_Poll.modbus.WriteUInt16(unitTargetStationID, 624, 4, sel)
                && Modbus_Poll.modbus.WriteSingleFloat(unitTargetStationID, 628, value);
        }

        public bool ths_dac_calib_reset_points(int n)
        {
            return ths_factory_command(0x0510, (ushort)n);
        }

        /// <summary>Upper (true) or lower point calibration; idx 2 RH, 3 probe T, 4 board T.</summary>
        public void calib_main_2(Form owner, int idx, bool upper)
        {
            calib_run(owner, idx, (ushort)(upper ? 1 : 0));
        }

        public void calib_main_2_offset_2(Form owner, int idx)
        {
            calib_run(owner, idx, 2);
        }

        /// <summary>
        /// Asks for the reference value, writes it to 610–611 and sends command 0x0600 + idx
        /// with arg. The outcome goes to ctrlStatus.
        /// </summary>
        private void calib_run(Form owner, int idx, ushort arg)
        {
            if (!Modbus_Poll.modbus.IsOpen())
            {
                ctrlStatus = "Port Not Open";
                return;
            }
            using (FormCalInput form = new FormCalInput())
            {
                if (form.ShowDialog(owner) != DialogResult.OK)
                {
                    ctrlStatus = "User Break";
                    return;
                }
            }
            if (Modbus_Poll.modbus.WriteSingleFloat(unitTargetStationID, 610, calInputValue[0])
                && ths_factory_command((ushort)(0x0600 + idx), arg))
            {
                ctrlStatus = "Calibration OK";
            }
            else
            {
                ctrlStatus = "Calibration Failed";
            }
        }

        /// <summary>Two ASCII chars a register, low byte first; stops at the first NUL.</summary>
        private static string regs_to_string(ushort[] regs, int start, int count)
        {
            StringBuilder sb = new StringBuilder(count * 2);
            for (int i = start; i < start + count; i++)
            {
                char lo = (char)(regs[i] & 0xff);
                char hi = (char)(regs[i] >> 8);
                if (lo == '\0')
                {
                    break;
                }
                sb.Append(lo);
                if (hi == '\0')
                {
                    break;
                }
                sb.Append(hi);
            }
            return sb.ToString();
        }
    }
}
