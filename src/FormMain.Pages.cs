/*
 * Drives a Modbus device from the form's Output, Setting, Factory, Calib, Info and Engineer pages,
 * using the shared link Modbus_Poll.modbus and the profile object Ctrl_Profile.ctrl. Each output
 * channel has a 12-register block, at 384 for channel 1 and 400 for channel 2. That block is
 * turned into combo boxes, radio buttons and spinners on read, and rebuilt from them on apply. The
 * Setting page also writes serial framing and reopens the port to match. Factory DAC calibration
 * is a state machine over ChOutputChannelIdx, ChOutputPointIdx and the step and limit fields that
 * factory_analog_calib_ui_init sets. Most handlers report their result by setting ctrlStatus and
 * then calling updateStatusLabel.
 */
namespace UI01
{
	using System;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using TE.Controls;

	public partial class FormMain : Form
	{
		/// <summary>
		/// Fires on both check and uncheck, so only the button that becomes checked rebuilds the
		/// list. It refills channel 1's range combo with the current ranges and reselects the range
		/// stored in OutputCfg[0].
		/// </summary>
		void radioButtonCurr1_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonCurr1.Checked) {
				comboBoxAnalogRange1.Items.Clear();
				foreach (string item in current_ranges) {
					comboBoxAnalogRange1.Items.Add(item);
				}
				// Returns -1 when the stored lower and upper pair is not in the current table,
				// which leaves the combo with no selection. With no selection, output_apply_config
				// skips the write.
				comboBoxAnalogRange1.SelectedIndex = output_analogOutRange_to_idx(OutputCfg[0].lowerOutRange, OutputCfg[0].upperOutRange, 1);
			}
		}

		/// <summary>
		/// Channel 2 twin of the handler above, using OutputCfg[1] and the channel 2 controls.
		/// </summary>
		void radioButtonCurr2_CheckedChanged(object sender, EventArgs e)
		{
			if (radioButtonCurr2.Checked) {
				comboBoxAnalogRange2.Items.Clear();
				foreach (string item in current_ranges) {
					comboBoxAnalogRange2.Items.Add(item);
				}
				comboBoxAnalogRange2.SelectedIndex = output_analogOutRange_to_idx(OutputCfg[1].lowerOutRange, OutputCfg[1].upperOutRange, 2);
			}
		}

		/// <summary>
		/// The alarm checkbox decides which limits are editable. Checked locks the analog limits
		/// and unlocks the switch and level limits, and unchecked does the reverse. Only Enabled
		/// changes: output_apply_config still writes every spinner's value whatever its state.
		/// </summary>
		void checkBoxAlarmEnable1_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBoxAlarmEnable1.Checked) {
				numericUpDownAnalogUpper1.Enabled = false;
				numericUpDownAnalogLower1.Enabled = false;
				numericUpDownSwitchUpper1.Enabled = true;
				numericUpDownSwitchLower1.Enabled = true;
				numericUpDownLevelUpper1.Enabled = true;
				numericUpDownLevelLower1.Enabled = true;
			} else {
				numericUpDownAnalogUpper1.Enabled = true;
				numericUpDownAnalogLower1.Enabled = true;
				numericUpDownSwitchUpper1.Enabled = false;
				numericUpDownSwitchLower1.Enabled = false;
				numericUpDownLevelUpper1.Enabled = false;
				numericUpDownLevelLower1.Enabled = false;
			}
		}

		/// <summary>
		/// Channel 2 mirror of the alarm toggle above.
		/// </summary>
		void checkBoxAlarmEnable2_CheckedChanged(object sender, EventArgs e)
		{
			if (checkBoxAlarmEnable2.Checked) {
				numericUpDownAnalogUpper2.Enabled = false;
				numericUpDownAnalogLower2.Enabled = false;
				numericUpDownSwitchUpper2.Enabled = true;
				numericUpDownSwitchLower2.Enabled = true;
				numericUpDownLevelUpper2.Enabled = true;
				numericUpDownLevelLower2.Enabled = true;
			} else {
				numericUpDownAnalogUpper2.Enabled = true;
				numericUpDownAnalogLower2.Enabled = true;
				numericUpDownSwitchUpper2.Enabled = false;
				numericUpDownSwitchLower2.Enabled = false;
				numericUpDownLevelUpper2.Enabled = false;
				numericUpDownLevelLower2.Enabled = false;
			}
		}

		/// <summary>
		/// Presets the response rate to 100 when the quantity maps to Modbus index 0, and to 95 for
		/// any other quantity.
		/// </summary>
		void comboBoxQuantity1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.quantity_sel_to_mb_idx(comboBoxQuantity1.SelectedIndex) == 0) {
				numericUpDownResponseRate1.Value = 100;
			} else {
				numericUpDownResponseRate1.Value = 95;
			}

			// SelectedIndex is -1 when the combo is cleared; this guard keeps -1 from indexing the
			// quantity tables.
			int idx = comboBoxQuantity1.SelectedIndex;
			if (idx != -1)
			{
				// The upper limit goes through output_range_auto_conversion, so quantities above
				// Modbus index 8 show unsigned limits.
				numericUpDownAnalogUpper1.Value = output_range_auto_conversion(idx);
				numericUpDownAnalogLower1.Value = Ctrl_Profile.ctrl.quantity_lower[idx];
			}
		}

		void comboBoxQuantity2_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.quantity_sel_to_mb_idx(comboBoxQuantity2.SelectedIndex) == 0) {
				numericUpDownResponseRate2.Value = 100;
			} else {
				numericUpDownResponseRate2.Value = 95;
			}
			int idx = comboBoxQuantity2.SelectedIndex;
			if (idx != -1)
			{
				numericUpDownAnalogUpper2.Value = output_range_auto_conversion(idx);
				numericUpDownAnalogLower2.Value = Ctrl_Profile.ctrl.quantity_lower[idx];
			}
		}

		/// <summary>
		/// Gives the spinner's upper limit for a quantity combo position. For a Modbus index above
		/// 8, a negative short is reread as its unsigned bit pattern: -1 (0xFFFF) becomes 65535 and
		/// -32768 becomes 32768. Non-negative values, and any quantity at index 8 or below, pass
		/// through as signed.
		/// </summary>
		int output_range_auto_conversion(int idx)
		{
			//sign symbol adjustment
			if (Ctrl_Profile.ctrl.quantity_sel_to_mb_idx(idx) > 8) {
				short data = Ctrl_Profile.ctrl.quantity_upper[idx];
				if (data < 0) {
					return (ushort)data;
				}
			}
			return Ctrl_Profile.ctrl.quantity_upper[idx];
		}

		// ---------------------- Output -------------------------
		void radioButtonVolt1_CheckedChanged(object sender, EventArgs e)
		{
			// Voltage counterpart for channel 1. It loads voltage_ranges and reselects the stored
			// range from the voltage tables.
			if (radioButtonVolt1.Checked) {
				comboBoxAnalogRange1.Items.Clear();
				foreach (string item in voltage_ranges) {
					comboBoxAnalogRange1.Items.Add(item);
				}
				comboBoxAnalogRange1.SelectedIndex = output_analogOutRange_to_idx(OutputCfg[0].lowerOutRange, OutputCfg[0].upperOutRange, 1);
			}
		}

		void radioButtonVolt2_CheckedChanged(object sender, EventArgs e)
		{
			// Voltage counterpart for channel 2.
			if (radioButtonVolt2.Checked) {
				comboBoxAnalogRange2.Items.Clear();
				foreach (string item in voltage_ranges) {
					comboBoxAnalogRange2.Items.Add(item);
				}
				comboBoxAnalogRange2.SelectedIndex = output_analogOutRange_to_idx(OutputCfg[1].lowerOutRange, OutputCfg[1].upperOutRange, 2);
			}
		}

		/// <summary>
		/// Searches the range table pair in order; the pair is chosen by the channel's mA radio
		/// button, so that radio must be set before this is called. An entry matches only when both
		/// its lower and upper equal the arguments, and the first match wins. For example, if
		/// voltage_range_lower[2] == lower and voltage_range_upper[2] == upper, the result is 2.
		/// Any ch other than 1 is treated as channel 2.
		/// </summary>
		int output_analogOutRange_to_idx(ushort lower, ushort upper, int ch)
		{
			bool curr = (ch == 1 ? radioButtonCurr1 : radioButtonCurr2).Checked;
			ushort[] lo = curr ? current_range_lower : voltage_range_lower;
			ushort[] hi = curr ? current_range_upper : voltage_range_upper;
			for (int i = 0; i < lo.Length; i++) {
				if (lo[i] == lower && hi[i] == upper) {
					return i;
				}
			}
			return -1;
		}

		// Register offsets of the spinners that output_values returns, in the same order.
		static readonly int[] OutputValueReg = { 4, 5, 7, 8, 9, 10, 11 };

		/// <summary>
		/// Returns the channel's seven spinners, where position i pairs with register
		/// OutputValueReg[i]. Changing this order without changing that table would move values
		/// into the wrong registers. Any ch other than 1 gives the channel 2 set.
		/// </summary>
		NumericUpDown[] output_values(int ch)
		{
			if (ch == 1) {
				return new NumericUpDown[] { numericUpDownAnalogLower1, numericUpDownAnalogUpper1, numericUpDownSwitchLower1, numericUpDownSwitchUpper1,
					numericUpDownLevelLower1, numericUpDownLevelUpper1, numericUpDownResponseRate1 };
			}
			return new NumericUpDown[] { numericUpDownAnalogLower2, numericUpDownAnalogUpper2, numericUpDownSwitchLower2, numericUpDownSwitchUpper2,
				numericUpDownLevelLower2, numericUpDownLevelUpper2, numericUpDownResponseRate2 };
		}

		/// <summary>
		/// Thin per-channel wrappers used by the Read buttons.
		/// </summary>
		bool output1_read_config()
		{
			return output_read_config(1);
		}

		bool output2_read_config()
		{
			return output_read_config(2);
		}

		/// <summary>
		/// The V/mA handler is called even when the choice did not change, so the range list is
		/// filled. The device's values then overwrite the handlers' presets; quantities above
		/// Modbus index 8 read their limits unsigned, as in output_range_auto_conversion.
		/// </summary>
		bool output_read_config(int ch)
		{
			ushort[] buf = new ushort[12];
			// Reads the channel's whole 12-register block in one request; if the read fails,
			// nothing on the page is touched.
			if (!Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, (ushort)(ch == 1 ? 384 : 400), 12, ref buf)) {
				return false;
			}
			OutputConfig cfg = OutputCfg[ch - 1];
			cfg.FromRegisters(buf);
			// outputType 1 means current (mA); any other value is treated as voltage.
			bool curr = cfg.outputType == 1;
			// The device stores the quantity as a Modbus index; it is turned back into a combo
			// position before being selected.
			int sel = Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(cfg.phyQuantity);
			if (ch == 1) {
				// The profile flag records the output type; factory_analog_calib_ui_init reads it
				// to choose which DAC calibration channels to visit.
				Ctrl_Profile.ctrl.unitOutput1Curr = curr;
				comboBoxQuantity1.SelectedIndex = sel;
				radioButtonCurr1.Checked = curr;
				radioButtonVolt1.Checked = !curr;
				if (curr) {
					radioButtonCurr1_CheckedChanged(null, null);
				} else {
					radioButtonVolt1_CheckedChanged(null, null);
				}
				// Setting the checkbox also sets the spinners' enabled states through its
				// CheckedChanged handler.
				checkBoxAlarmEnable1.Checked = cfg.alarmEnable != 0;
			} else {
				Ctrl_Profile.ctrl.unitOutput2Curr = curr;
				comboBoxQuantity2.SelectedIndex = sel;
				radioButtonCurr2.Checked = curr;
				radioButtonVolt2.Checked = !curr;
				if (curr) {
					radioButtonCurr2_CheckedChanged(null, null);
				} else {
					radioButtonVolt2_CheckedChanged(null, null);
				}
				checkBoxAlarmEnable2.Checked = cfg.alarmEnable != 0;
			}
			NumericUpDown[] num = output_values(ch);
			for (int i = 0; i < num.Length; i++) {
				// Interprets each value register the same way the upper-limit conversion does. For
				// phyQuantity above 8, raw 0xFFFF reads as 65535; otherwise the (short) cast makes
				// it -1.
				int v = cfg.phyQuantity > 8 ? (int)buf[OutputValueReg[i]] : (short)buf[OutputValueReg[i]];
				// Clamps into the spinner's Minimum..Maximum range, because setting
				// NumericUpDown.Value out of range throws. For example, 65535 with a Maximum of
				// 1000 shows 1000.
				num[i].Value = Math.Max(num[i].Minimum, Math.Min(num[i].Maximum, v));
			}
			return true;
		}

		/// <summary>
		/// Builds the 12-register image from the controls and writes it in one request. Register 0
		/// holds the quantity, 1 the type (1 for current), 2 and 3 the range limits, and 6 the
		/// alarm flag. Registers 4, 5 and 7 to 11 come from the spinners, so every register is set.
		/// </summary>
		void output_apply_config(int ch)
		{
			int sel = (ch == 1 ? comboBoxQuantity1 : comboBoxQuantity2).SelectedIndex;
			int range = (ch == 1 ? comboBoxAnalogRange1 : comboBoxAnalogRange2).SelectedIndex;
			bool curr = (ch == 1 ? radioButtonCurr1 : radioButtonCurr2).Checked;
			ushort[] regs = new ushort[12];
			// Without both a quantity and a range selection the image stays zero, and the check
			// below skips the write and reports an error.
			if (sel >= 0 && range >= 0) {
				regs[0] = (ushort)Ctrl_Profile.ctrl.quantity_sel_to_mb_idx(sel);
				regs[1] = (ushort)(curr ? 1 : 0);
				regs[2] = curr ? current_range_lower[range] : voltage_range_lower[range];
				regs[3] = curr ? current_range_upper[range] : voltage_range_upper[range];
				regs[6] = (ushort)((ch == 1 ? checkBoxAlarmEnable1 : checkBoxAlarmEnable2).Checked ? 1 : 0);
				NumericUpDown[] num = output_values(ch);
				for (int i = 0; i < num.Length; i++) {
					// The (int) cast drops any fraction of the decimal. A negative value such as
					// -1 becomes 0xFFFF, the same bits that read_config turns back into -1 for
					// quantities at index 8 or below.
					regs[OutputValueReg[i]] = (ushort)(int)num[i].Value;
				}
			}
			// Only after a successful write are OutputCfg[ch - 1] and the profile's current flag
			// refreshed from what was written, so later range lookups match the device.
			if (sel >= 0 && range >= 0 &&
			    Modbus_Poll.modbus.WriteUInt16(Ctrl_Profile.ctrl.unitTargetStationID, (ushort)(ch == 1 ? 384 : 400), 12, regs)) {
				OutputCfg[ch - 1].FromRegisters(regs);
				if (ch == 1) {
					Ctrl_Profile.ctrl.unitOutput1Curr = curr;
				} else {
					Ctrl_Profile.ctrl.unitOutput2Curr = curr;
				}
				Ctrl_Profile.ctrl.ctrlStatus = "Write Output " + ch + " Config";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Output " + ch + " Config Error";
			}
			updateStatusLabel();
		}

		void buttonOutputRead1_Click(object sender, EventArgs e)
		{
			// Shows a success or error status, depending on whether every step of the channel read
			// succeeded.
			Ctrl_Profile.ctrl.ctrlStatus = output1_read_config() ? "Read Output 1 Config" : "Read Output 1 Config Error";
			updateStatusLabel();
		}

		void buttonOutputRead2_Click(object sender, EventArgs e)
		{
			Ctrl_Profile.ctrl.ctrlStatus = output2_read_config() ? "Read Output 2 Config" : "Read Output 2 Config Error";
			updateStatusLabel();
		}

		void buttonOutputApply1_Click(object sender, EventArgs e)
		{
			// Both Apply buttons share output_apply_config, which sets its own status.
			output_apply_config(1);
		}

		void buttonOutputApply2_Click(object sender, EventArgs e)
		{
			output_apply_config(2);
		}

		// ---------------------- Setting -------------------------
		void buttonSettingRead_Click(object sender, EventArgs e)
		{
			// Seed values for the ref arguments; the controls change only if all three reads below
			// succeed.
			ushort deviceModbusID = 1;
			ushort baudrate = 0;
			ushort frametype = 0;
			float air_pressure = 1013.25f;
			short dpint = 1440;
			short dpint_l = 720;

			ushort[] disp = new ushort[4];
			// The reads run in order and short-circuit, so a failure skips the later reads.
			// Register 214 holds four display selectors, and 654 loads two words into the shared
			// MenuDataWord field. buttonSettingApply_Click changes that field and writes it back.
			if (Ctrl_Profile.ctrl.ths_read_setting(ref deviceModbusID, ref baudrate, ref frametype, ref air_pressure, ref dpint, ref dpint_l) &&
			    Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 214, 4, ref disp) &&
			    Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 654, 2, ref MenuDataWord)) {
				// A NaN pressure is replaced before Convert.ToDecimal, which throws on NaN.
				if (float.IsNaN(air_pressure)){
					air_pressure = 1013.25f;
				}
				if (float.IsNaN(dpint)){
					dpint = 10;
				}
				if (float.IsNaN(dpint_l)){
					dpint_l = 10;
				}
				numericUpDownAirPressure.Value = Convert.ToDecimal(air_pressure);

				numericUpDownDeviceID.Value = deviceModbusID;
				// The baud and frame registers are used directly as combo positions; a value past
				// the item count makes the SelectedIndex setter throw.
				comboBoxDeviceBaudRate.SelectedIndex = baudrate;
				comboBoxDeviceFrameType.SelectedIndex = frametype;
				numericUpDownDeviceDPInt.Value = dpint;
				numericUpDownDeviceDPInt_Low.Value = dpint_l;

				// Displays 1 and 2 use the LCD mapping and displays 3 and 4 the LCD2 mapping;
				// Apply uses the matching reverse mappings.
				comboBoxSetDisp_S1.SelectedIndex = Ctrl_Profile.ctrl.quantity_mb_idx_to_sel_LCD(disp[0]);
				comboBoxSetDisp_S2.SelectedIndex = Ctrl_Profile.ctrl.quantity_mb_idx_to_sel_LCD(disp[1]);
				comboBoxSetDisp_S3.SelectedIndex = Ctrl_Profile.ctrl.quantity_mb_idx_to_sel_LCD2(disp[2]);
				comboBoxSetDisp_S4.SelectedIndex = Ctrl_Profile.ctrl.quantity_mb_idx_to_sel_LCD2(disp[3]);

				// A password above 9999 is shown as 0; for example, 12345 displays 0.
				ushort pwd = MenuDataWord[0];
				if (pwd > 9999) {
					pwd = 0;
				}
 				numericUpDownPassword.Value = pwd;

				// Brightness is the low nibble, clamped to 0–9 and shown as 1–10. For example, a
				// nibble of 0xC is clamped to 9 and shown as 10.
				ushort b = (ushort)(MenuDataWord[1] & 0x000f);
				if (b > 9) {
					b = 9;
				}
				numericUpDownBrightness.Value = b + 1;

				Ctrl_Profile.ctrl.ctrlStatus = "Read Setting";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Read Setting Error";
			}
			updateStatusLabel();
		}

		void buttonSettingApply_Click(object sender, EventArgs e)
		{
			// The combo positions themselves are the baud and frame values sent to the device,
			// mirroring how Read uses the registers as positions.
			float air_pressure = (float)numericUpDownAirPressure.Value;
			ushort deviceModbusID = (ushort)numericUpDownDeviceID.Value;
			ushort baudrate = (ushort)comboBoxDeviceBaudRate.SelectedIndex;
			ushort frametype = (ushort)comboBoxDeviceFrameType.SelectedIndex;
			short dpint = (short)numericUpDownDeviceDPInt.Value;
			short dpint_l = (short)numericUpDownDeviceDPInt_Low.Value;

			short[] disp = new short[4];
			disp[0] = Ctrl_Profile.ctrl.quantity_sel_to_mb_idx_LCD(comboBoxSetDisp_S1.SelectedIndex);
			disp[1] = Ctrl_Profile.ctrl.quantity_sel_to_mb_idx_LCD(comboBoxSetDisp_S2.SelectedIndex);
			disp[2] = Ctrl_Profile.ctrl.quantity_sel_to_mb_idx_LCD2(comboBoxSetDisp_S3.SelectedIndex);
			disp[3] = Ctrl_Profile.ctrl.quantity_sel_to_mb_idx_LCD2(comboBoxSetDisp_S4.SelectedIndex);

			// The password replaces word 0. Word 1 keeps its upper 12 bits from the last read and
			// takes brightness minus 1 in its low nibble: with 0x1234 and brightness 10, the
			// result is 0x1239.
			MenuDataWord[0] = Convert.ToUInt16(numericUpDownPassword.Value);
			ushort b = Convert.ToUInt16(numericUpDownBrightness.Value-1);
			MenuDataWord[1] &= 0xfff0;
			MenuDataWord[1] |= b;

			// The display and menu words are written first; their outcome is saved in writeStatus
			// and shown again after a successful settings write.
			if (Modbus_Poll.modbus.WriteInt16(Ctrl_Profile.ctrl.unitTargetStationID, 214, 4, disp) &&
			    Modbus_Poll.modbus.WriteUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 654, 2, MenuDataWord)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Setting";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Setting Error";
			}
			string writeStatus = Ctrl_Profile.ctrl.ctrlStatus;

			// check current device status
			ushort normal_mode = 0;
			// The prompt appears only when register 276 reads successfully as 0 and the requested
			// ID differs from the present target. Answering No stops here, but the display and
			// menu writes have already gone out.
			if (Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 276, ref normal_mode) &&
			    normal_mode == 0 &&
			    Ctrl_Profile.ctrl.unitTargetStationID != deviceModbusID) {
				string str = "When Device Under Factory Mode, Station ID will be Override (Kept " + Ctrl_Profile.ctrl.unitTargetStationID + "), Continue ?";
				DialogResult confirmed = MessageBox.Show(str, "Confirmation", MessageBoxButtons.YesNo);
				if (confirmed != DialogResult.Yes) {
					if (confirmed == DialogResult.No) {
						Ctrl_Profile.ctrl.ctrlStatus = "User Break";
						updateStatusLabel();
						return;
					}
				}
			}

			// The baud rate is parsed from the combo text, not from its position, so the item
			// texts must be plain integers or Convert.ToInt32 throws.
			if (Ctrl_Profile.ctrl.ths_write_setting(deviceModbusID,baudrate,frametype,air_pressure,dpint, dpint_l)) {
				int bps = Convert.ToInt32(comboBoxDeviceBaudRate.Text);
				string datatype = comboBoxDeviceFrameType.Text;

				if (Ctrl_Profile.ctrl.unitTargetStationID != deviceModbusID ||
				    Ctrl_Profile.ctrl.portRate != bps ||
				    Ctrl_Profile.ctrl.portDataType != datatype) {
					// A framing or baud change needs the port reopened; an ID-only change is
					// handled in the else-if branch below.
					if (Ctrl_Profile.ctrl.portRate != bps || Ctrl_Profile.ctrl.portDataType != datatype) {
						// The six frame types, by position: 0 None/1 stop, 1 None/2, 2 Even/1, 3
						// Even/2, 4 Odd/1, 5 Odd/2.
						System.IO.Ports.Parity[] parity = {System.IO.Ports.Parity.None, System.IO.Ports.Parity.None,
							System.IO.Ports.Parity.Even, System.IO.Ports.Parity.Even,
							System.IO.Ports.Parity.Odd, System.IO.Ports.Parity.Odd };
						System.IO.Ports.StopBits[] stopbits = {System.IO.Ports.StopBits.One, System.IO.Ports.StopBits.Two,
							System.IO.Ports.StopBits.One, System.IO.Ports.StopBits.Two,
							System.IO.Ports.StopBits.One, System.IO.Ports.StopBits.Two };
						// The display timer stops before the port closes so polling does not use a
						// closed port. The target ID follows the new one only when normal_mode is
						// nonzero. normal_mode stays 0 if its read failed, so the old ID is then
						// kept.
						timerDisplay.Stop();
						Modbus_Poll.modbus.Close();
						Ctrl_Profile.ctrl.portOpen = Modbus_Poll.modbus.IsOpen();
						if (normal_mode != 0) {
							Ctrl_Profile.ctrl.unitTargetStationID = (byte)deviceModbusID;
						}
						Ctrl_Profile.ctrl.unitTargetStationID_Last = Ctrl_Profile.ctrl.unitTargetStationID;
						Ctrl_Profile.ctrl.portRate = bps;
						Ctrl_Profile.ctrl.portDataType = datatype;
						Ctrl_Profile.ctrl.portParity = parity[comboBoxDeviceFrameType.SelectedIndex];
						Ctrl_Profile.ctrl.portStopBits = stopbits[comboBoxDeviceFrameType.SelectedIndex];
						// A short pause, then the open handler reopens the port from the profile's
						// updated rate, data type, parity and stop bits.
						System.Threading.Thread.Sleep(100);
						openToolStripMenuItem_Click(null, null);
					} else if (Ctrl_Profile.ctrl.unitTargetStationID != deviceModbusID && normal_mode != 0) {
						timerDisplay.Stop();
						Ctrl_Profile.ctrl.unitTargetStationID_Last = Ctrl_Profile.ctrl.unitTargetStationID = (byte)deviceModbusID;
						timerDisplay_Enable();
					}
				}
				// Restores the saved status so the result of the display and menu writes is what
				// shows.
				Ctrl_Profile.ctrl.ctrlStatus = writeStatus;
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Setting Error";
			}
			updateStatusLabel();
		}

		// ---------------------- Factory -------------------------
		void FactoryDacButtonControl(int selected_id)
		{
			// Has three modes. CALIB_INDEX_RESET enables the controls and resets all four point
			// indexes. -1 disables the controls and returns. 0 to 3 select a channel and type,
			// advance that entry's point index and drive the output to that point's DAC code.
			textBoxAnalogOutput.Clear();
			textBoxAnalogOutput.Focus();

			if (selected_id == CALIB_INDEX_RESET) {
				buttonCh1Volt.Enabled = true;
				buttonCh1Curr.Enabled = true;
				buttonCh2Volt.Enabled = true;
				buttonCh2Curr.Enabled = true;
				textBoxAnalogOutput.Enabled = true;
				ChOutputPointIdx[0] = CALIB_INDEX_RESET;
				ChOutputPointIdx[1] = CALIB_INDEX_RESET;
				ChOutputPointIdx[2] = CALIB_INDEX_RESET;
				ChOutputPointIdx[3] = CALIB_INDEX_RESET;
		    } else {
				buttonCh1Volt.ForeColor = Color.Black;
				buttonCh1Curr.ForeColor = Color.Black;
				buttonCh2Volt.ForeColor = Color.Black;
				buttonCh2Curr.ForeColor = Color.Black;
				ChOutputChannelIdx = selected_id; // 1Volt 1Curr 2Volt 2Curr
				switch (selected_id) {
					case 0:
						labelAnalogOutput.Text = "PLEASE INPUT OUT1 VOLTAGE =";
						labelAnalogOutputUnit.Text = "V";
						buttonCh1Volt.ForeColor = Color.Red;
						break;
					case 1:
						labelAnalogOutput.Text = "PLEASE INPUT OUT1 CURRENT =";
						labelAnalogOutputUnit.Text = "mA";
						buttonCh1Curr.ForeColor = Color.Red;
						break;
					case 2:
						labelAnalogOutput.Text = "PLEASE INPUT OUT2 VOLTAGE =";
						labelAnalogOutputUnit.Text = "V";
						buttonCh2Volt.ForeColor = Color.Red;
						break;
					case 3:
						labelAnalogOutput.Text = "PLEASE INPUT OUT2 CURRENT =";
						labelAnalogOutputUnit.Text = "mA";
						buttonCh2Curr.ForeColor = Color.Red;
						break;
					case -1:
						buttonCh1Volt.Enabled = false;
						buttonCh1Curr.Enabled = false;
						buttonCh2Volt.Enabled = false;
						buttonCh2Curr.Enabled = false;
						textBoxAnalogOutput.Enabled = false;
						return;
				}
				// The point index wraps at factoryCalibDacPointCount. With a count of 3 it runs 0,
				// 1, 2, 0; presetting it to the count, as the channel buttons do, makes the
				// increment wrap to point 0.
				ChOutputPointIdx[selected_id]++;
				if (ChOutputPointIdx[selected_id] >= Ctrl_Profile.ctrl.factoryCalibDacPointCount){
					ChOutputPointIdx[selected_id] = 0;
				}
				// ChOutputChannelDAC keeps the code just sent, so the Enter handler can store the
				// measured value against it.
				ChOutputChannelDAC = Ctrl_Profile.ctrl.ths_dac_calib_get_dac(CalibIdx2Channel[selected_id], CalibIdx2Type[selected_id], ChOutputPointIdx[selected_id]);
				if (Ctrl_Profile.ctrl.ths_dac_calib_set_dac(CalibIdx2Channel[selected_id], CalibIdx2Type[selected_id], ChOutputChannelDAC)) {
					Ctrl_Profile.ctrl.ctrlStatus = "Set Output (DAC=" + ChOutputChannelDAC + ") Successful";
				} else {
					Ctrl_Profile.ctrl.ctrlStatus = "Set Output Failed";
				}
				updateStatusLabel();
			}
		}
		void buttonCh1Volt_Click(object sender, EventArgs e)
		{
			// Presetting to the point count makes FactoryDacButtonControl wrap to point 0, so
			// clicking a channel button always restarts that channel from its first point.
			ChOutputPointIdx[0] = Ctrl_Profile.ctrl.factoryCalibDacPointCount;
			FactoryDacButtonControl(0);
		}
		/// <summary>
		/// Same restart, for calibration index 1 (channel 1 current); the two buttons below do
		/// indexes 2 and 3.
		/// </summary>
		void buttonCh1Curr_Click(object sender, EventArgs e)
		{
			ChOutputPointIdx[1] = Ctrl_Profile.ctrl.factoryCalibDacPointCount;
			FactoryDacButtonControl(1);
		}
		void buttonCh2Volt_Click(object sender, EventArgs e)
		{
			ChOutputPointIdx[2] = Ctrl_Profile.ctrl.factoryCalibDacPointCount;
			FactoryDacButtonControl(2);
		}
		void buttonCh2Curr_Click(object sender, EventArgs e)
		{
			ChOutputPointIdx[3] = Ctrl_Profile.ctrl.factoryCalibDacPointCount;
			FactoryDacButtonControl(3);
		}
		void buttonAnalogOutputCalibPoint_Click(object sender, EventArgs e)
		{
			// The point count cycles from 1 up to factoryCalibDacPointMax and back to 1; with a
			// max of 3 it goes 1, 2, 3, 1. Point selection is locked while DAC mode is on.
			Ctrl_Profile.ctrl.factoryCalibDacPointCount++;
			if (Ctrl_Profile.ctrl.factoryCalibDacPointCount > Ctrl_Profile.ctrl.factoryCalibDacPointMax) {
				Ctrl_Profile.ctrl.factoryCalibDacPointCount = 1;
				buttonAnalogOutputCalibPoint.Text = "1 Point";
			} else {
				buttonAnalogOutputCalibPoint.Text = Ctrl_Profile.ctrl.factoryCalibDacPointCount + " Points";
			}
		}

		void buttonAnalogOutputCalib_Click(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.portOpen) {
				// The enable flag flips before the device call. If entering DAC mode fails, the
				// flag flips back, so the next click tries to enter again.
				Ctrl_Profile.ctrl.factoryCalibDacEnabled = !Ctrl_Profile.ctrl.factoryCalibDacEnabled;
				if (Ctrl_Profile.ctrl.factoryCalibDacEnabled) {
					// On entry, the point button is locked and the first channel is chosen by
					// factory_analog_calib_ui_init. Then the indexes are reset, the first point is
					// driven, and the stored points are cleared for the current count, in that
					// order.
					if (Ctrl_Profile.ctrl.ths_factory_dac(1)) {
						Ctrl_Profile.ctrl.ctrlStatus = "Enter DAC Mode";
						buttonAnalogOutputCalibPoint.Enabled = false; //lock point selection
						buttonAnalogOutputCalib.Text = "Disable";
						factory_analog_calib_ui_init();
						FactoryDacButtonControl(CALIB_INDEX_RESET);       //reset calib index
						FactoryDacButtonControl(ChOutputChannelIdx);  //init DAC
						Ctrl_Profile.ctrl.ths_dac_calib_reset_points(Ctrl_Profile.ctrl.factoryCalibDacPointCount);
					} else {
						Ctrl_Profile.ctrl.ctrlStatus = "Enter DAC Mode Error";
						Ctrl_Profile.ctrl.factoryCalibDacEnabled = false;
						System.Media.SystemSounds.Beep.Play();
					}
				} else {
					// Leaving always disables the DAC controls and unlocks point selection, even
					// when the exit command fails.
					if (Ctrl_Profile.ctrl.ths_factory_dac(0)) {
						Ctrl_Profile.ctrl.ctrlStatus = "Exit DAC Mode";
					} else {
						Ctrl_Profile.ctrl.ctrlStatus = "Exit DAC Mode Error";
					}
					buttonAnalogOutputCalibPoint.Enabled = true; // unlock point selection
					FactoryDacButtonControl(-1);  // lock control
					buttonAnalogOutputCalib.Text = "Enable";
					buttonAnalogOutputCalib.Focus();
				}
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Port Not Open";
			}
			updateStatusLabel();
		}

		void textBoxAnalogOutput_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter records the parsed value against the current channel, type, point and DAC
			// code. A failed write keeps the same point. After the last point of a channel,
			// ChOutputChannelIdx moves by ChOutputChannelStep, and reaching ChOutputChannelMax
			// calls the Enable/Disable handler, which leaves DAC mode. For example, with a count
			// of 2, start 0, step 2 and max 4, the order is 0/p0, 0/p1, 2/p0, 2/p1, then exit.
			if (e.KeyChar == '\r') {
				TextBox tb = (TextBox)sender;
				string str = tb.Text;
				float data;
				// Text that does not parse is ignored on Enter, and nothing is recorded.
				if (float.TryParse(str, out data)) {
					if (!Ctrl_Profile.ctrl.ths_dac_calib_set_point(CalibIdx2Channel[ChOutputChannelIdx], CalibIdx2Type[ChOutputChannelIdx], ChOutputPointIdx[ChOutputChannelIdx],
					ChOutputChannelDAC, data)) {
						Ctrl_Profile.ctrl.ctrlStatus = "Write DAC Point Failed";
						updateStatusLabel();
						return;
					}
					if (ChOutputPointIdx[ChOutputChannelIdx] + 1 >= Ctrl_Profile.ctrl.factoryCalibDacPointCount) {
						ChOutputChannelIdx += ChOutputChannelStep;
						if (ChOutputChannelIdx >= ChOutputChannelMax) {
							buttonAnalogOutputCalib_Click(null,null);
							return;
						}
					}
					FactoryDacButtonControl(ChOutputChannelIdx);
				}
			} else if (e.KeyChar != '\b') {
				TextBox tb = (TextBox)sender;
				string str = tb.Text;
				if (str == string.Empty) {
					if (e.KeyChar == '-' || e.KeyChar == '+') {
						return;
					}
				}
				str += e.KeyChar;
				float data;
				if (!float.TryParse(str, out data)) {
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Chooses the start index, step and end limit over calibration indexes 0 (output 1 V), 1
		/// (output 1 mA), 2 (output 2 V) and 3 (output 2 mA). The Enter sequence then visits only
		/// the configured type of each output.
		/// </summary>
		void factory_analog_calib_ui_init()
		{
			// Check Chx is selected current or voltage
			if (Ctrl_Profile.ctrl.unitEnableOutput1 == true && Ctrl_Profile.ctrl.unitEnableOutput2 == false) {
				if (Ctrl_Profile.ctrl.unitOutput1Curr) {
					ChOutputChannelIdx = 1;     //set ch_1 current
					ChOutputChannelStep = 1;
					ChOutputChannelMax = 2;
				} else {
					ChOutputChannelIdx = 0;     //set ch_1 voltage
					ChOutputChannelStep = 1;
					ChOutputChannelMax = 1;
				}
			} else if (Ctrl_Profile.ctrl.unitEnableOutput1 == false && Ctrl_Profile.ctrl.unitEnableOutput2 == true) {
				if (Ctrl_Profile.ctrl.unitOutput2Curr) {
					ChOutputChannelIdx = 3;     //set ch_2 current
					ChOutputChannelStep = 1;
					ChOutputChannelMax = 4;
				} else {
					ChOutputChannelIdx = 2;     //set ch_2 voltage
					ChOutputChannelStep = 1;
					ChOutputChannelMax = 3;
				}
			} else {
				// Reached when both outputs or neither is enabled. Both mA: 1, then 3, and 5 ends
				// it. Both V: 0, then 2. Output 1 mA with output 2 V: 1, then 2, and 3 reaches the
				// max. Output 1 V with output 2 mA: 0, then 3 with a step of 3.
				if (Ctrl_Profile.ctrl.unitOutput1Curr == true && Ctrl_Profile.ctrl.unitOutput2Curr == true) {
					ChOutputChannelIdx = 1;     //set ch_1 current
					ChOutputChannelStep = 2;
					ChOutputChannelMax = 4;
				} else if (Ctrl_Profile.ctrl.unitOutput1Curr == false && Ctrl_Profile.ctrl.unitOutput2Curr == false) {
					ChOutputChannelIdx = 0;
					ChOutputChannelStep = 2;
					ChOutputChannelMax = 4;
				} else if (Ctrl_Profile.ctrl.unitOutput1Curr == true && Ctrl_Profile.ctrl.unitOutput2Curr == false) {
					ChOutputChannelIdx = 1;
					ChOutputChannelStep = 1;
					ChOutputChannelMax = 3;
				} else {
					ChOutputChannelIdx = 0;
					ChOutputChannelStep = 3;
					ChOutputChannelMax = 4;
				}
			}
		}

		/// <summary>
		/// The Fat temperature buttons reuse the Calib handlers: _1 runs the upper-point
		/// calibration and _2 the lower.
		/// </summary>
		void buttonFatCalTemp_1_Click(object sender, EventArgs e)
		{
			buttonCalTemp2_Hi_Click(sender,e);
		}

		void buttonFatCalTemp_2_Click(object sender, EventArgs e)
		{
			buttonCalTemp2_Lo_Click(sender,e);
		}

		/// <summary>
		/// RH equivalents: _1 runs the upper-point calibration and _2 the lower.
		/// </summary>
		void buttonFatCalRH_1_Click(object sender, EventArgs e)
		{
			buttonCalRH2_Hi_Click(sender,e);
		}

		void buttonFatCalRH_2_Click(object sender, EventArgs e)
		{
			buttonCalRH2_Lo_Click(sender,e);
		}

		void buttonFatCopyCalib_Click(object sender, EventArgs e)
		{

		}
		void buttonTemp_Backup_Click(object sender, EventArgs e)
		{
			// The status text pairs command 1025 with backup and 1026 with recall. Argument 0 is
			// used for temperature and 1 for humidity in these handlers.
			if (Ctrl_Profile.ctrl.ths_factory_command(1025,0)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Backup TM Calib OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Backup TM Calib FAIL";
			}
			updateStatusLabel();

		}
		void buttonTemp_Recall_Click(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.ths_factory_command(1026,0)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall TM Calib OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall TM Calib FAIL";
			}
			updateStatusLabel();

		}
		void buttonHumidity_Backup_Click(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.ths_factory_command(1025,1)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Backup RH Calib OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Backup RH Calib FAIL";
			}
			updateStatusLabel();
		}
		void buttonHumidity_Recall_Click(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.ths_factory_command(1026,1)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall RH Calib OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall RH Calib FAIL";
			}
			updateStatusLabel();
		}

		/// <summary>
		/// Toggles the device between manufacturing mode and normal mode through holding register
		/// 276. The shown code treats 0 as manufacturing mode, because factory_update_mnf_label
		/// shows the button active when 276 reads 0. In both directions the registers are unlocked
		/// first (ths_factory_unlock), and the register is written only if the unlock succeeds.
		/// </summary>
		void buttonMNF_SW_Click(object sender, EventArgs e)
		{
			// With the port closed, the button is forced back to idle and nothing is sent.
			if (!Modbus_Poll.modbus.IsOpen()) {
				buttonMNF_SW.SetStateIdle();
				return;
			}
			if (buttonMNF_SW.ActiveState) {
				if (Ctrl_Profile.ctrl.ths_factory_unlock()) {
					ushort deviceID = 1;
					ushort[] nameWord = new ushort[8];
					// Reads 8 registers from address 32 as a 16-byte name, low byte first in each
					// register; for example, register 0x4241 gives bytes 0x41 then 0x42.
					if (Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 32, (ushort)nameWord.Length,ref nameWord)) {
						byte[] nameByte = new byte[16];
						for (int j = 0; j < nameWord.Length; j++) {
							nameByte[2 * j]    = (byte)nameWord[j];
							nameByte[2 * j +1] = (byte)(nameWord[j] >> 8);
						}
						int p;
						for (p = 0; p < 16; p++) {
							if (nameByte[p] == 0) {
								break;
							}
						}
						// The station ID comes from the last two ASCII digits before the first NUL
						// byte in the 16-byte name. For example, a name ending in "...07" gives
						// (0x30-0x30)*10 + (0x37-0x30) = 7. Only digit characters give a
						// meaningful value. A name shorter than two characters keeps the present
						// target ID, and if there is no NUL byte p ends at 16.
						deviceID = p < 2 ? Ctrl_Profile.ctrl.unitTargetStationID : (ushort)((nameByte[p - 2] - 0x30) * 10 + (nameByte[p - 1] - 0x30));
						if (deviceID == 0) {
							deviceID = 100; // "00" is station 100
						}
						// After 276 is set to 0, a target ID that differs from the one derived
						// from the name is switched after a short pause. The display timer is
						// stopped around the switch.
						if (Modbus_Poll.modbus.WriteSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 276, 0)) {
							if (Ctrl_Profile.ctrl.unitTargetStationID != deviceID) {
								System.Threading.Thread.Sleep(100);
								timerDisplay.Stop();
								Ctrl_Profile.ctrl.unitTargetStationID_Last = Ctrl_Profile.ctrl.unitTargetStationID = (byte)deviceID;
								timerDisplay_Enable();
							}
							Ctrl_Profile.ctrl.ctrlStatus = "Set Manufacturing Mode OK";
						}
					}
				}
			} else {
				if (Ctrl_Profile.ctrl.ths_factory_unlock()) {
					ushort deviceID = 1;
					// Leaving manufacturing mode reads the device's station ID from register 48
					// and sets 276 to 1. If that ID differs, the target switches to it the same
					// way.
					if (Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 48, ref deviceID) &&
					    Modbus_Poll.modbus.WriteSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 276, 1)) {
						if (Ctrl_Profile.ctrl.unitTargetStationID != deviceID) {
							System.Threading.Thread.Sleep(100);
							timerDisplay.Stop();
							Ctrl_Profile.ctrl.unitTargetStationID_Last = Ctrl_Profile.ctrl.unitTargetStationID = (byte)deviceID;
							timerDisplay_Enable();
						}
						Ctrl_Profile.ctrl.ctrlStatus = "Set Manufacturing Done OK";
					}
				}
			}

			// Refreshes the button from register 276 whatever happened above, so it shows the
			// device's actual mode.
			factory_update_mnf_label(); //change state
			updateStatusLabel();
		}
		void buttonAll_Backup_Click(object sender, EventArgs e)
		{
			// The full backup unlocks first; the recall handler below sends its command without an
			// unlock step.
			if (Ctrl_Profile.ctrl.ths_factory_unlock()) {
				if (Ctrl_Profile.ctrl.ths_factory_command(1025,186)) {
					Ctrl_Profile.ctrl.ctrlStatus = "Backup Database OK";
				} else {
					Ctrl_Profile.ctrl.ctrlStatus = "Backup Database FAIL";
				}
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Unlock Modbug Registers FAIL";
			}
			updateStatusLabel();
		}
		void buttonAll_Recall_Click(object sender, EventArgs e)
		{
			if (Ctrl_Profile.ctrl.ths_factory_command(1026,186)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall Database OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Recall Database FAIL";
			}
			updateStatusLabel();
		}

		/// <summary>
		/// The button shows active only when the port is open and register 276 reads 0; a closed
		/// port or a failed read shows idle.
		/// </summary>
		void factory_update_mnf_label() {
			if (Modbus_Poll.modbus.IsOpen()) {
				ushort data = 0;
				if (Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 276, ref data)) {
					if (data == 0) { buttonMNF_SW.SetStateActive(); } else { buttonMNF_SW.SetStateIdle(); }
				} else {
					buttonMNF_SW.SetStateIdle();
				}
			} else {
				buttonMNF_SW.SetStateIdle();
			}
		}

		void buttonCalTemp2_Hi_Click(object sender, EventArgs e)
		{
			// Fills the prompt strings at index 0 of the profile arrays before calib_main_2 runs.
			// The temperature handlers pass 3 and the humidity handlers pass 2; true is used for
			// the upper point and false for the lower.
			Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Place make sure the probe at the Upper reference temperature";
			Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference temperature";
			Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "°C";
			Ctrl_Profile.ctrl.calib_main_2(this, 3, true);
			updateStatusLabel();
		}
		void buttonCalTemp2_Lo_Click(object sender, EventArgs e)
		{
			Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Please make sure the probe at the Lower reference temperature";
			Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference temperature";
			Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "°C";
			Ctrl_Profile.ctrl.calib_main_2(this, 3, false);
			updateStatusLabel();
		}
		void buttonCalTemp2_Offset_Click(object sender, EventArgs e)
		{
			Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Please make sure the probe at the reference temperature";
			Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference temperature";
			Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "°C";
			Ctrl_Profile.ctrl.calib_main_2_offset_2(this, 3);
			updateStatusLabel();
		}
		void buttonFatCalTemp_Board_Offset_Click(object sender, EventArgs e)
		{
			if (!Modbus_Poll.modbus.IsOpen()){
				return;
			}
			// When StateIndex is 1, two 0xFFFF words are written to register 1634. Otherwise a
			// reference-temperature offset calibration runs with code 4.
			if (buttonFatCalTemp_Board_Offset.StateIndex == 1) {
				ushort[] data = {0xFFFF, 0xFFFF};
				Modbus_Poll.modbus.WriteUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 1634, 2, data);
			} else {
				Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Please make sure the unit at the reference temperature";
				Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference temperature";
				Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "°C";
				Ctrl_Profile.ctrl.calib_main_2_offset_2(this, 4);
				updateStatusLabel();
			}
		}

		// ---------------------- Calib -------------------------
		void buttonCalRH2_Hi_Click(object sender, EventArgs e)
		{
			Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Please make sure the probe at the Upper reference humidity";
			Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference humidity";
			Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "%RH";
			// Humidity upper point: the same flow as temperature, with code 2.
			Ctrl_Profile.ctrl.calib_main_2(this, 2, true);
			updateStatusLabel();
		}
		void buttonCalRH2_Lo_Click(object sender, EventArgs e)
		{
			Ctrl_Profile.ctrl.calInputGuideQuantity[0] = "Please make sure the probe at the Lower reference humidity";
			Ctrl_Profile.ctrl.calInputQuantity[0] = "Input reference humidity";
			Ctrl_Profile.ctrl.calInputQuantityUnit[0] = "%RH";
			Ctrl_Profile.ctrl.calib_main_2(this, 2, false);
			updateStatusLabel();
		}

		/// <summary>
		/// Shows the RH book (900) or the T book (950): a point count (0–8), then that many
		/// (measured, reference) float pairs. The list is left empty when the read fails.
		/// </summary>
		void ModbusToUI(bool rh)
		{
			ListBox list = rh ? listBoxBookRH : listBoxBookTM;
			ushort addr = (ushort)(rh ? 900 : 950);
			ushort count = 0;
			float[] book = new float[16];
			// Any failure ends with an empty list: port closed, count unreadable, count above 8,
			// or the float read failing. The count of 2 * count requests two floats per point, so
			// 8 points fill all 16 entries of book.
			if (!Ctrl_Profile.ctrl.portOpen ||
			    !Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, addr, ref count) ||
			    count > 8 ||
			    (count > 0 && !Modbus_Poll.modbus.ReadFloat(Ctrl_Profile.ctrl.unitTargetStationID, (ushort)(addr + 1), (ushort)(2 * count), ref book))) {
				count = 0;
			}
			list.Items.Clear();
			for (int i = 0; i < count; i++) {
				list.Items.Add((i + 1) + ": " + book[2 * i] + " -> " + book[2 * i + 1]);
			}
			// Only the RH book's count is kept, in InterpBookRH_DataCount; a failed read stores 0
			// there.
			if (rh) {
				InterpBookRH_DataCount = count;
			}
		}

		// ---------------------- Info -------------------------
		// The captions of the Info page, one a line of its caption labels, in the order of InfoLabels.
		string[] InfoCaptions()
		{
			// Blank lines are dropped, so the result lines up with InfoLabels only if the caption
			// labels hold exactly one line per label, in the same order.
			return (label6.Text + "\n" + label7.Text + "\n" + label110.Text + "\n" + label111.Text).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}

		Label[] InfoLabels()
		{
			// Holds 27 labels; position i pairs with captions[i] in both Write and Open.
			return new Label[] {
				labelInfo_ModelName, labelInfo_FwVer, labelInfo_FwChkSum, labelInfo_SerialNo, labelInfo_RHCalDate, labelInfo_SensorType, labelVersionHwAsm,
				labelInfo_DP, labelInfo_485, labelInfo_TM_Range, labelInfo_DP_Range,
				labelInfo_H_H_Period, labelInfo_H_L_Period, labelInfo_H_H_Tadc, labelInfo_H_L_Tadc, labelInfo_H_H_Humidity, labelInfo_H_L_Humidity,
				labelInfo_T_H_Tadc, labelInfo_T_L_Tadc, labelInfo_T_H_Temperature, labelInfo_T_L_Temperature,
				labelInfo_DAC1_Volt, labelInfo_DAC1_Curr, labelInfo_DAC2_Volt, labelInfo_DAC2_Curr, labelInfo_OUT1_Range, labelInfo_OUT2_Range };
		}

		void buttonInfo_Write_Click(object sender, EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			Label[] labels = InfoLabels();
			string[] captions = InfoCaptions();
			string[] lines = new string[labels.Length];
			// Each line is "caption: value", for example "caption A: value A", one per label.
			for (int i = 0; i < labels.Length; i++) {
				lines[i] = captions[i] + ": " + labels[i].Text;
			}
			try {
				File.WriteAllLines(dlg.FileName, lines);
				Ctrl_Profile.ctrl.ctrlStatus = "Write Info OK";
			} catch (Exception) {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Info Failed";
			}
			updateStatusLabel();
		}

		void buttonInfo_Open_Click(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			if (dlg.ShowDialog(this) != DialogResult.OK) {
				return;
			}
			Label[] labels = InfoLabels();
			string[] captions = InfoCaptions();
			try {
				foreach (string line in File.ReadAllLines(dlg.FileName)) {
					// The caption is the text before the first ": " and must match a caption
					// exactly. Lines without the separator or with an unknown caption are skipped,
					// and a repeated caption leaves the last value.
					int p = line.IndexOf(": ");
					int i = p < 0 ? -1 : Array.IndexOf(captions, line.Substring(0, p));
					if (i >= 0) {
						labels[i].Text = line.Substring(p + 2);
					}
				}
				Ctrl_Profile.ctrl.ctrlStatus = "Open Info OK";
			} catch (Exception) {
				Ctrl_Profile.ctrl.ctrlStatus = "Open Info Failed";
			}
			updateStatusLabel();
		}

		// ---------------------- Engineer -------------------------
		void buttonENG1_adjRH_Enable_Click(object sender, EventArgs e)
		{
			if (buttonENG1_adjRH_Enable.ActiveState) {
				// Only bit 1 (0x0002) changes, and the whole word is written to register 512. For
				// example, 0x0005 becomes 0x0007 when set, and 0x0007 becomes 0x0005 when cleared.
				eng1_checkflag_status |= 0x0002;
			} else {
				eng1_checkflag_status &= 0xfffd;
			}
			if (Modbus_Poll.modbus.WriteSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 512, eng1_checkflag_status)) {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Associated RH Enable OK";
			} else {
				Ctrl_Profile.ctrl.ctrlStatus = "Write Associated RH Enable Failed";
			}
			updateStatusLabel();
		}

		void buttonBroadcast_SW_Click(object sender, EventArgs e)
		{
			broadcast_button_update(buttonBroadcast_SW);
		}

		void buttonLinearBroadcast_Click(object sender, EventArgs e)
		{
			broadcast_button_update(buttonLinearBroadcast);
		}

		void broadcast_button_update(StateButton button)
		{
			// The two broadcast buttons share one timer. Activating with the port closed returns
			// the button to idle, and the timer stops only when both are idle.
			if (button.ActiveState && Modbus_Poll.modbus.IsOpen()) {
				timerBroadcast.Start();
				return;
			}
			button.SetStateIdle();
			if (!buttonBroadcast_SW.ActiveState && !buttonLinearBroadcast.ActiveState) {
				timerBroadcast.Stop();
			}
		}

		void timerBroadcast_Tick(object sender, EventArgs e)
		{
			// Both broadcasts go to station 0, the Modbus broadcast address. The counter increases
			// by one on each tick.
			if (buttonBroadcast_SW.ActiveState) {
				Modbus_Poll.modbus.WriteSingleUInt16(0, 603, broadcastCounter++);
			}
			if (buttonLinearBroadcast.ActiveState) {
				float rh;
				if (float.TryParse(textBox_ENG1_adjRH.Text, out rh)) {
					Modbus_Poll.modbus.WriteSingleFloat(0, 40992, rh);
				} else {
					// Non-numeric RH text stops only the linear broadcast; the counter broadcast
					// keeps running if it is active.
					buttonLinearBroadcast.SetStateIdle();
					broadcast_button_update(buttonLinearBroadcast);
					Ctrl_Profile.ctrl.ctrlStatus = "Linear Broadcast Stopped, Associated RH Is Not A Number";
					updateStatusLabel();
				}
			}
		}

		void buttonModbusEchoTest_Click(object sender, EventArgs e)
		{
			// The test follows the button's state; ModbusEchoTest starts or stops the timer to
			// match.
			bModbusEchoTest_Enable = buttonModbusEchoTest.ActiveState;
			ModbusEchoTest(bModbusEchoTest_Enable);
		}

		void ModbusEchoTest(bool on)
		{
			if (on) {
				// Starting resets the echo value and both counters, so the totals cover only this
				// run.
				echoData = 0;
				echoOK = echoFailed = 0;
				timerEchoTest.Start();
			} else {
				timerEchoTest.Stop();
				buttonModbusEchoTest.SetStateIdle();
			}
		}

		void timerEchoTest_Tick(object sender, EventArgs e)
		{
			// Each tick sends the next echo value and shows running totals of passes and failures.
			if (Modbus_Poll.modbus.Echo(Ctrl_Profile.ctrl.unitTargetStationID, echoData++)) {
				echoOK++;
			} else {
				echoFailed++;
			}
			Ctrl_Profile.ctrl.ctrlStatus = "Echo Test OK " + echoOK + ", Failed " + echoFailed;
			updateStatusLabel();
		}

		void buttonENG2_Filter_Check_Click(object sender, EventArgs e)
		{
			ushort depth = 0;
			// Shows register 620 as a number, or N/A when the read fails.
			if (Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 620, ref depth)) {
				labelENG2_Filter.Text = depth.ToString();
			} else {
				labelENG2_Filter.Text = "N/A";
			}
		}

		void buttonAC2_Ctrl_Read_Click(object sender, EventArgs e)
		{
			float[] gas = new float[2];
			// Shows two floats from register 630 with two decimals each; both labels show N/A on
			// failure.
			if (Modbus_Poll.modbus.ReadFloat(Ctrl_Profile.ctrl.unitTargetStationID, 630, 2, ref gas)) {
				labelAC2_GasLow.Text = gas[0].ToString("F2");
				labelAC2_GasHigh.Text = gas[1].ToString("F2");
			} else {
				labelAC2_GasLow.Text = labelAC2_GasHigh.Text = "N/A";
			}
		}
	}
}
