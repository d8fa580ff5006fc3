/*
 * Drives the main window of a Modbus tool, with Ctrl_Profile.ctrl and Modbus_Poll.modbus as shared
 * state for port settings, output enables and the open connection. Opening the port or applying
 * the interface dialog refills the quantity combo boxes, then calls InitTimerDisplay and
 * InitSelectedTab. Every tab change runs InitSelectedTab, which reads the registers that tab
 * shows. On the display tab it reads two floats from address 0, builds a ZedGraph plot through
 * plot_init with one curve per enabled output, and timerDisplay_Tick then appends one sample per
 * tick through plot_add. Polling resumes only when a plot exists that was built for the current
 * target station.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using TE.Controls;
using System.Timers;

namespace UI01
{
    public partial class FormMain : Form
    {
        // FactoryDacButtonControl argument that resets the point indexes; as a point index the
        // next increment wraps it to 0.
        const int CALIB_INDEX_RESET = 100;
        /// <summary>
        /// Shown on its own as the window title while the port is closed (see InitFormTitle).
        /// </summary>
        const string ModelCode = "UI01";

        ushort[] MenuDataWord = new ushort[2];
        int[] ChOutputPointIdx = new int[4];
        int ChOutputChannelIdx, ChOutputChannelStep, ChOutputChannelMax;
        ushort ChOutputChannelDAC;
        /// <summary>
        /// CalibIdx2Channel and CalibIdx2Type are read together by a calibration index 0–3, so both
        /// must keep four entries in step. Index 1 gives channel 1, type 1; index 2 gives channel
        /// 2, type 0.
        /// </summary>
        int[] CalibIdx2Channel = { 1, 1, 2, 2 };
        int[] CalibIdx2Type = { 0, 1, 0, 1 };
        /// <summary>
        /// Filled from address 1024 each time the calibration tab opens with the port open; the
        /// success of that read is not checked.
        /// </summary>
        float _calib_Tsensor;
        /// <summary>
        /// Holds the last word read from address 512 on the ENG_1 tab; only its bit 0x0002 is used
        /// here, to set the adjusted-RH toggle.
        /// </summary>
        ushort eng1_checkflag_status;
        /// <summary>
        /// The ENG_5 tab reloads data through ModbusToUI(true) only while this count is 0.
        /// </summary>
        int InterpBookRH_DataCount;
        /// <summary>
        /// When set, both port handlers clear it and call ModbusEchoTest(false) before they touch
        /// the port or open the dialog.
        /// </summary>
        bool bModbusEchoTest_Enable;
        ushort broadcastCounter;
        ushort echoData;
        int echoOK, echoFailed;

        /// <summary>
        /// Number format per output, index 0 for output 1. InitSelectedTab sets "F2" when the
        /// quantity's entry in physical_decimal_digit_two_book is true, else "F1".
        /// </summary>
        string[] OutputDisplayFormat = { "F1", "F1" };
        /// <summary>
        /// One entry per output, index 0 for output 1. Its phyQuantity picks the label text, the
        /// plot curve name and the number format.
        /// </summary>
        OutputConfig[] OutputCfg = { new OutputConfig(), new OutputConfig() };
        // Out range bounds: µA for current, mV for voltage, by list position.
        string[] current_ranges = { "4-20mA", "0-20mA" };
        /// <summary>
        /// A list position ties a range name to its two bounds. "4-20mA" at position 0 pairs with
        /// 4000 and 20000 µA; "1-5V" at position 2 pairs with 1000 and 5000 mV.
        /// </summary>
        ushort[] current_range_lower = { 4000, 0 };
        ushort[] current_range_upper = { 20000, 20000 };
        string[] voltage_ranges = { "0-10V", "0-5V", "1-5V" };
        ushort[] voltage_range_lower = { 0, 0, 1000 };
        ushort[] voltage_range_upper = { 10000, 5000, 5000 };

        /// <summary>
        /// Plot state shared by plot_init, plot_add and the display tab. _plot_init stays false
        /// until the first plot_init. _plot_empty is true until a sample follows the latest
        /// plot_init. _plot_channel_num and _plot_ch_name record the curves built, and _plot_x is
        /// the next sample's x value.
        /// </summary>
        bool _plot_init, _plot_empty = true;
        int _plot_channel_num;
        string[] _plot_ch_name;
        int _plot_x;

        public FormMain()
        {
            // InitializeComponent has to run first, because InitFormTitle reads timerDisplay and
            // updateStatusLabel writes to a designer-built label.
            InitializeComponent();
            InitFormTitle();
            updateStatusLabel();
        }

        /// <summary>
        /// Runs the setup for the tab whose Name is passed. Each recognised name ends in its own
        /// return; an unknown name only refreshes the status label at the end. Most branches read
        /// the device only while Ctrl_Profile.ctrl.portOpen is true.
        /// </summary>
        private void InitSelectedTab(string SelectedPageName) 
        {
            if (SelectedPageName == "tabPageOutput")
            {
                // The measuring range is read only inside the alternate register mode. The mode is
                // switched off afterwards whether or not switching it on succeeded.
                if (Ctrl_Profile.ctrl.ths_reg_alt_mode(true))
                {
                    Ctrl_Profile.ctrl.ths_meas_range(ref Ctrl_Profile.ctrl.factoryMeasRange);
                }
                Ctrl_Profile.ctrl.ths_reg_alt_mode(false);

                InitTimerDisplay();
                updateStatusLabel();
                return;
            }

            if (SelectedPageName == "tabPageDisplay")
            {
                // The plot is made visible even with the port closed, so an earlier plot stays on
                // screen; nothing else happens in that case.
                plot_ctrl_Visible(true);

                if (!Ctrl_Profile.ctrl.portOpen)
                {
                    return;
                }

                // bSetcfgError records a failed config read for either output. When set, the
                // quantity labels are still filled, but no live read or plot change follows.
                bool bSetcfgError = false;
                if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                {
                    groupBoxOut1.Enabled = true;
                    if (!output1_read_config())
                    {
                        bSetcfgError = true;
                    }
                }
                else
                {
                    groupBoxOut1.Enabled = false;
                }

                if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                {
                    groupBoxOut2.Enabled = true;
                    if (!output2_read_config())
                    {
                        bSetcfgError = true;
                    }
                }
                else
                {
                    groupBoxOut2.Enabled = false;
                }

                if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                {
                    // The label joins quantity name and unit, both looked up through
                    // quantity_mb_idx_to_sel of the raw phyQuantity. The F2/F1 choice indexes
                    // physical_decimal_digit_two_book with the raw value itself.
                    labelQuantity1.Text = Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)]
                        + "  " + Ctrl_Profile.ctrl.physical_quantitys_unit[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)];
                    if (Ctrl_Profile.ctrl.physical_decimal_digit_two_book[OutputCfg[0].phyQuantity])
                    {
                        OutputDisplayFormat[0] = "F2";
                    }
                    else
                    {
                        OutputDisplayFormat[0] = "F1";
                    }
                }
                else
                {
                    // A disabled output shows "N/A" and clears its value label.
                    labelQuantity1.Text = "N/A";
                    labelValue1.Text = "";
                }
                if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                {
                    labelQuantity2.Text = Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)]
                        + "  " + Ctrl_Profile.ctrl.physical_quantitys_unit[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)];
                    if (Ctrl_Profile.ctrl.physical_decimal_digit_two_book[OutputCfg[1].phyQuantity])
                    {
                        OutputDisplayFormat[1] = "F2";
                    }
                    else
                    {
                        OutputDisplayFormat[1] = "F1";
                    }
                }
                else
                {
                    labelQuantity2.Text = "N/A";
                    labelValue2.Text = "";
                }

                if (bSetcfgError == true)
                {
                    updateStatusLabel();
                    return;
                }

                // The try covers the live read and the plot rebuild. Any exception ends the branch
                // with only a status-label refresh.
                try
                {
                    bool bPlotReset = false;
                    float[] buf = new float[2];
                    // Reads two floats starting at address 0 of the target station: buf[0] is
                    // output 1's value and buf[1] is output 2's.
                    if (Modbus_Poll.modbus.ReadFloat(Ctrl_Profile.ctrl.unitTargetStationID, 0, 2, ref buf))
                    {
                        if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                        {
                            display_ch1(buf[0]);
                        }
                        if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                        {
                            display_ch2(buf[1]);
                        }
                        
                        // ncha counts the enabled outputs, which is also the number of curves a
                        // fresh plot gets.
                        int ncha = 0;
                        if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                        {
                            ncha = ncha + 1;
                        }
                        if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                        {
                            ncha = ncha + 1;
                        }
                        // A reset is needed when no plot exists yet, when the curve count differs,
                        // or when a stored curve name differs from the quantity now configured.
                        // For example, a plot built with two curves gets reset once output 2 is
                        // disabled, because ncha is then 1 against 2.
                        if (!_plot_init)
                        {
                            bPlotReset = true;
                        }
                        else if (_plot_channel_num != ncha)
                        {
                            bPlotReset = true;
                        }
                        else
                        {
                            // With one enabled output, its name sits in slot 0 whichever output it
                            // is. Slot 0 is therefore compared with output 1 when that output is
                            // enabled, otherwise with output 2.
                            if (ncha == 1)
                            {
                                if ((Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                                    && (_plot_ch_name[0] != Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)]))
                                {
                                    bPlotReset = true;
                                }
                                else if ((Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                                    && (_plot_ch_name[0] != Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)]))
                                {
                                    bPlotReset = true;
                                }
                            }
                            else
                            {
                                if (_plot_ch_name[0] != Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)])
                                {
                                    bPlotReset = true;
                                }
                                if (_plot_ch_name[1] != Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)])
                                {
                                    bPlotReset = true;
                                }
                            }
                        }
                        if (bPlotReset)
                        {
                            // The user is asked only when the old plot holds samples; an empty
                            // plot is replaced without asking. Answering No keeps the old plot,
                            // and this path does not start the timer.
                            DialogResult res = DialogResult.Yes;
                            if (!_plot_empty)
                            {
                                res = MessageBox.Show("Output Quantity Is Difference From Current Plot, Reset And Continue?",
    "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            }
                            if (res == DialogResult.Yes)
                            {
                                // i packs the enabled outputs from slot 0, so output 2 lands in
                                // slot 0 when output 1 is disabled. This matches the order in
                                // which timerDisplay_Tick builds its samples.
                                int i = 0;
                                string[] name = new string[ncha];
                                string[] unit = new string[ncha];
                                Color[] curveclr = new Color[ncha];
                                float[] iniy = new float[ncha];

                                if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                                {
                                    name[i] = Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)];
                                    unit[i] = Ctrl_Profile.ctrl.physical_quantitys_unit[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[0].phyQuantity)];
                                    curveclr[i] = Color.Blue;
                                    iniy[i] = buf[0];
                                    i = i + 1;
                                }
                                if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                                {
                                    name[i] = Ctrl_Profile.ctrl.physical_quantitys[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)];
                                    unit[i] = Ctrl_Profile.ctrl.physical_quantitys_unit[Ctrl_Profile.ctrl.quantity_mb_idx_to_sel(OutputCfg[1].phyQuantity)];
                                    curveclr[i] = Color.Green;
                                    iniy[i] = buf[1];
                                }

                                // The fresh plot starts x at 0, with symbol size 3, line width 1
                                // and y from 0 to 100. plot_add then widens y for a first value
                                // outside that range.
                                plot_init(name, unit, curveclr, 0, 3, 1, 0d, 100d);
                                plot_add(iniy);
                                timerDisplay.Start();
                                InitFormTitle();

                                // Recording the station lets timerDisplay_Enable later resume
                                // polling only for this same station.
                                Ctrl_Profile.ctrl.unitTargetStationID_Last = Ctrl_Profile.ctrl.unitTargetStationID;
                            }
                        }
                        else
                        {
                            timerDisplay.Start();
                            InitFormTitle();
                        }
                    }
                    else if (Ctrl_Profile.ctrl.portOpen)
                    {
                        // If the read fails while the port is still open, the error is only
                        // reported; no timer start happens on this path.
                        InitFormTitle();
                        MessageBox.Show("Modbus Communication Error, Stop Polling.",
                            "Modbus Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                catch (Exception)
                {
                    updateStatusLabel();
                    return;
                }

                updateStatusLabel();
                return;
            }
            if (SelectedPageName == "tabPageCalib")
            {
                if (Ctrl_Profile.ctrl.portOpen)
                {
                    // Tb_init runs before the reads. The result of the Tsensor read at 1024 is not
                    // checked, while addresses 1076 and 1084 each fall back to a placeholder text
                    // on failure.
                    Ctrl_Profile.ctrl.Tb_init();
                    Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 1024, ref _calib_Tsensor);

                    float rh = 0;
                    float tb = 0;
                    if (Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 1076, ref tb))
                    {
                        labelTbNow.Text = "T' " + tb.ToString("F2") + "°C";
                    }
                    else
                    {
                        labelTbNow.Text = "T' --.--°C";
                    }
                    if (Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 1084, ref rh))
                    {
                        labelRHNow.Text = "K' " + rh.ToString("F4") + "%";
                    }
                    else
                    {
                        labelRHNow.Text = "K' ----%";
                    }

                    InitTimerDisplay();
                }

                // ModbusToUI runs with true and then false, even when the port is closed.
                ModbusToUI(true);
                ModbusToUI(false);
                updateStatusLabel();
                return;
            }
            if (SelectedPageName == "tabPageSetting")
            {
                // S1 and S2 are shown only for enabled outputs; S3 and S4 are not changed here.
                // The Read button's handler is then called directly, so its sender and e are null.
                comboBoxSetDisp_S1.Visible = Ctrl_Profile.ctrl.unitEnableOutput1;
                comboBoxSetDisp_S2.Visible = Ctrl_Profile.ctrl.unitEnableOutput2;
                buttonSettingRead_Click(null, null);

                InitTimerDisplay();
                updateStatusLabel();
                return;
            }
            if (SelectedPageName == "tabPageInfo")
            {
                // The status text is set first, so the updateStatusLabel at the end of this branch
                // shows it.
                Ctrl_Profile.ctrl.ctrlStatus = "Read THS Information";
                // fval ends true only if ths_read_info succeeds, the calibration date parses, and
                // both register blocks (128 and 304) read. It then enables the Write and Open
                // buttons; with the port closed it stays false and both buttons are disabled.
                bool fval = false;
                if (Ctrl_Profile.ctrl.portOpen)
                {
                    // These labels are cleared first, so old values do not remain when the
                    // alternate-mode reads below fail.
                    labelInfo_DP.Text = "";
                    labelInfo_485.Text = "";
                    labelInfo_TM_Range.Text = "";
                    labelInfo_DP_Range.Text = "";
                    labelInfo_ModelName.Text = "";

                    ushort fv = 0;
                    if (!Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 658, ref fv))
                    {
                        labelVersionHwAsm.Text = "N/A";
                    }
                    else
                    {
                        byte asm, hw;
                        // Address 658 holds two bytes: the low byte is shown first and the high
                        // byte second, both in hex. For example, 0x0312 shows "12, 3".
                        asm = (byte)(fv & 0xff);
                        hw = (byte)(fv >> 8);
                        labelVersionHwAsm.Text = asm.ToString("X") + ", " + hw.ToString("X");
                    }

                    if (Ctrl_Profile.ctrl.ths_reg_alt_mode(true))
                    {
                        if (Ctrl_Profile.ctrl.ths_serial_status(ref Ctrl_Profile.ctrl.factoryOutputMask))
                        {
                            // A clear bit reads as Activated: bit 0x0004 for the DP label and bit
                            // 0x2000 for the 485 label. For example, mask 0x2000 gives DP
                            // Activated and 485 Inactivated.
                            if ((Ctrl_Profile.ctrl.factoryOutputMask & 0x0004) == 0)
                            {
                                labelInfo_DP.Text = "Activated";
                            }
                            else
                            {
                                labelInfo_DP.Text = "Inactivated";
                            }
                            if ((Ctrl_Profile.ctrl.factoryOutputMask & 0x2000) == 0)
                            {
                                labelInfo_485.Text = "Activated";
                            }
                            else
                            {
                                labelInfo_485.Text = "Inactivated";
                            }
                        }

                        if (Ctrl_Profile.ctrl.ths_meas_range(ref Ctrl_Profile.ctrl.factoryMeasRange))
                        {
                            // Each range label shows the odd element first: element 1 ~ element 0,
                            // then element 3 ~ element 2.
                            labelInfo_TM_Range.Text = Ctrl_Profile.ctrl.factoryMeasRange[1].ToString()
                                + " ~ " + Ctrl_Profile.ctrl.factoryMeasRange[0].ToString();
                            labelInfo_DP_Range.Text = Ctrl_Profile.ctrl.factoryMeasRange[3].ToString()
                                + " ~ " + Ctrl_Profile.ctrl.factoryMeasRange[2].ToString();
                        }

                        string strpn = "";
                        if (Ctrl_Profile.ctrl.ths_serial_no(ref strpn))
                        {
                            labelInfo_ModelName.Text = strpn;
                        }
                    }
                    else
                    {
                        fval = false;
                    }
                    // The alternate mode is switched off, whether or not it was switched on,
                    // before the normal-mode reads that follow.
                    Ctrl_Profile.ctrl.ths_reg_alt_mode(false);

                    string fwvstr = "";
                    string snstr = "";
                    ushort chksum = 0xffff;
                    string caldatestr = "";
                    string sensorstr = "";
                    if (Ctrl_Profile.ctrl.ths_read_info(ref fwvstr, ref chksum, ref snstr, ref caldatestr, ref sensorstr))
                    {
                        fval = true;
                        labelInfo_FwVer.Text = fwvstr;
                        labelInfo_SerialNo.Text = snstr;
                        labelInfo_FwChkSum.Text = chksum.ToString("X4");
                        try
                        {
                            // The parsed value is discarded; only whether parsing throws matters.
                            // A failed parse clears fval, but the raw string is still displayed.
                            DateTime.Parse(caldatestr);
                        }
                        catch
                        {
                            fval = false;
                        }
                        labelInfo_RHCalDate.Text = caldatestr;
                        labelInfo_SensorType.Text = sensorstr;
                    }
                    else
                    {
                        fval = false;
                        labelInfo_FwVer.Text = "";
                        labelInfo_SerialNo.Text = "";
                        labelInfo_FwChkSum.Text = "";
                        labelInfo_RHCalDate.Text = "";
                        labelInfo_SensorType.Text = "";
                    }

                    // Twelve words are read from address 128. The period values are 32-bit, with
                    // the high word at the odd index: buf[0]=0x86A0 and buf[1]=0x0001 give 100000.
                    // The humidity and temperature words are hundredths, so 2534 shows 25.34.
                    ushort[] buf = new ushort[12];
                    if (Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 128, 12, ref buf))
                    {
                        labelInfo_H_H_Period.Text = (((uint)buf[1] << 16) | buf[0]).ToString();
                        labelInfo_H_L_Period.Text = (((uint)buf[3] << 16) | buf[2]).ToString();
                        labelInfo_H_H_Tadc.Text = buf[4].ToString();
                        labelInfo_H_L_Tadc.Text = buf[5].ToString();
                        labelInfo_H_H_Humidity.Text = ushort_to_float_div_100(buf[6]).ToString("F2");
                        labelInfo_H_L_Humidity.Text = ushort_to_float_div_100(buf[7]).ToString("F2");
                        labelInfo_T_H_Tadc.Text = buf[8].ToString();
                        labelInfo_T_L_Tadc.Text = buf[9].ToString();
                        labelInfo_T_H_Temperature.Text = ushort_to_float_div_100(buf[10]).ToString("F2");
                        labelInfo_T_L_Temperature.Text = ushort_to_float_div_100(buf[11]).ToString("F2");
                    }
                    else
                    {
                        labelInfo_H_H_Period.Text = "";
                        labelInfo_H_L_Period.Text = "";
                        labelInfo_H_H_Tadc.Text = "";
                        labelInfo_H_L_Tadc.Text = "";
                        labelInfo_H_H_Humidity.Text = "";
                        labelInfo_H_L_Humidity.Text = "";
                        labelInfo_T_H_Tadc.Text = "";
                        labelInfo_T_L_Tadc.Text = "";
                        labelInfo_T_H_Temperature.Text = "";
                        labelInfo_T_L_Temperature.Text = "";
                        fval = false;
                    }

                    // The same 12-element buffer is reused for four words from address 304; only
                    // the first four entries are read and shown. Each is divided by 1000 with
                    // three decimals, so 2500 shows 2.500.
                    if (Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 304, 4, ref buf))
                    {
                        labelInfo_DAC1_Volt.Text = (buf[0] / 1000.0f).ToString("F3");
                        labelInfo_DAC1_Curr.Text = (buf[1] / 1000.0f).ToString("F3");
                        labelInfo_DAC2_Volt.Text = (buf[2] / 1000.0f).ToString("F3");
                        labelInfo_DAC2_Curr.Text = (buf[3] / 1000.0f).ToString("F3");
                    }
                    else
                    {
                        labelInfo_DAC1_Volt.Text = "";
                        labelInfo_DAC1_Curr.Text = "";
                        labelInfo_DAC2_Volt.Text = "";
                        labelInfo_DAC2_Curr.Text = "";
                        fval = false;
                    }

                    // This row and its captions are shown only when factorySupportAoutSpan is set.
                    // Four 32-bit ints are read at 40092 + 1024: OutRange[0]~[1] for output 1 and
                    // [2]~[3] for output 2.
                    if (Ctrl_Profile.ctrl.factorySupportAoutSpan)
                    {
                        int[] OutRange = new int[4];
                        if (Modbus_Poll.modbus.ReadInt32(Ctrl_Profile.ctrl.unitTargetStationID, 40092 + 1024, 4, ref OutRange))
                        {
                            labelInfo_OUT1_Range.Text = OutRange[0] + "~" + OutRange[1];
                            labelInfo_OUT2_Range.Text = OutRange[2] + "~" + OutRange[3];
                        }
                        else
                        {
                            labelInfo_OUT1_Range.Text = labelInfo_OUT2_Range.Text = "N/A";
                        }
                        labelInfo_OUT1_Range.Visible = labelInfo_OUT2_Range.Visible = true;
                        label110.Visible = label111.Visible = true;
                    }
                    else
                    {
                        labelInfo_OUT1_Range.Visible = labelInfo_OUT2_Range.Visible = false;
                        label110.Visible = label111.Visible = false;
                    }
                }

                buttonInfo_Write.Enabled = fval;
                buttonInfo_Open.Enabled = fval;

                InitTimerDisplay();

                updateStatusLabel();
                return;
            }
            if (SelectedPageName == "tabPageFactory")
            {
                // Polling stops and the title is rebuilt, which drops its trailing asterisk. The
                // calibration buttons are then reset to their Enable state.
                timerDisplay.Stop();
                InitFormTitle();

                buttonAnalogOutputCalibPoint.Enabled = true;
                buttonAnalogOutputCalib.Enabled = true;
                buttonAnalogOutputCalib.Text = "Enable";

                factory_update_mnf_label();

                if (Ctrl_Profile.ctrl.portOpen)
                {
                    //活化输出路数
                    if (Ctrl_Profile.ctrl.unitEnableOutput1)
                    {
                        // For each enabled output, exactly one of the Volt and Curr buttons is
                        // visible, chosen by unitOutput1Curr or unitOutput2Curr; a disabled output
                        // hides both. With the port closed, visibility is left as it was.
                        buttonCh1Volt.Visible = !Ctrl_Profile.ctrl.unitOutput1Curr;
                        buttonCh1Curr.Visible = Ctrl_Profile.ctrl.unitOutput1Curr;
                    }
                    else
                    {
                        buttonCh1Volt.Visible = false;
                        buttonCh1Curr.Visible = false;
                    }
                    if (Ctrl_Profile.ctrl.unitEnableOutput2)
                    {
                        buttonCh2Volt.Visible = !Ctrl_Profile.ctrl.unitOutput2Curr;
                        buttonCh2Curr.Visible = Ctrl_Profile.ctrl.unitOutput2Curr;
                    }
                    else
                    {
                        buttonCh2Volt.Visible = false;
                        buttonCh2Curr.Visible = false;
                    }
                }


                updateStatusLabel();
                return;
            }

            #region 工程师模式的标签页管理(精简版)
            if (SelectedPageName == "tabPageENG_1")
            {
                if (Ctrl_Profile.ctrl.portOpen)
                {
                    //读取计算参数
                    Ctrl_Profile.ctrl.ths_factory_unlock();
                    //Td修正
                    short[] buf = new short[2];
                    // ths_factory_unlock runs before these reads, and the success of the reads
                    // here is not checked before display. From address 1626, the first signed word
                    // shows as Td max and the second as Td min.
                    Modbus_Poll.modbus.ReadInt16(Ctrl_Profile.ctrl.unitTargetStationID, 1626, 2, ref buf);
                    textBox_ENG1_Td_max.Text = buf[0].ToString();
                    textBox_ENG1_Td_min.Text = buf[1].ToString();
                    //自适应温度匹配参数修正
                    float[] bufx = new float[2];
                    bufx[0] = 0.5f;
                    bufx[1] = 0.5f;
                    Modbus_Poll.modbus.ReadFloat(Ctrl_Profile.ctrl.unitTargetStationID, 40984, 2, ref bufx);
                    // If a coefficient is not a finite number, both coefficients are set to 0
                    // and written back to the device.
                    if (float.IsNaN(bufx[0]) || float.IsInfinity(bufx[0]) ||
                        float.IsNaN(bufx[1]) || float.IsInfinity(bufx[1]))
                    {
                        bufx[0] = 0;
                        bufx[1] = 0;
                        Modbus_Poll.modbus.WriteFloat(Ctrl_Profile.ctrl.unitTargetStationID, 40984, 2, bufx);
                    }
                    textBox_ENG1_TempCoeffi_Tb.Text = bufx[0].ToString();
                    textBox_ENG1_TempCoeffi_Ts.Text = bufx[1].ToString();
                    //工程校准参数
                    ushort[] bufu = new ushort[2];
                    Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 568, 2, ref bufu);
                    // The two words from 568 are scaled differently: the first is divided by 1000
                    // and the second by 10000. So 1500 shows 1.5 and 12000 shows 1.2.
                    textBox_ENG1_Lin_Zero.Text = (bufu[0]/1000f).ToString();
                    textBox_ENG1_Lin_Ratio.Text = (bufu[1]/10000f).ToString();
                    //关联相对湿度
                    float uval = 0f;
                    Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 40992, ref uval);
                    // The same finite-number check applies here. On failure, 0 is written back.
                    if (float.IsNaN(uval) || float.IsInfinity(uval))
                    {
                        uval = 0.0f;
                        Modbus_Poll.modbus.WriteSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 40992, uval);
                    }
                    textBox_ENG1_adjRH.Text = uval.ToString();
                    //关联相对湿度启动标志位
                    bool eng1_checkflag = false;
                    // The raw word is kept in eng1_checkflag_status. The toggle follows its bit
                    // 0x0002 and stays off if the read fails.
                    if (Modbus_Poll.modbus.ReadSingleUInt16(Ctrl_Profile.ctrl.unitTargetStationID, 512,ref eng1_checkflag_status))
                    {
                        eng1_checkflag = (eng1_checkflag_status & 0x0002) != 0;
                    }
                    buttonENG1_adjRH_Enable.ActiveState = eng1_checkflag;
                }
                else
                {
                    // With the port closed, the toggle is forced off.
                    buttonENG1_adjRH_Enable.ActiveState = false;
                }
                updateStatusLabel();
                return;
            }

            if (SelectedPageName == "tabPageENG_2")
            {
                // Like the factory tab, this stops polling and rebuilds the title so the asterisk
                // goes.
                timerDisplay.Stop();
                InitFormTitle();
                updateStatusLabel();
                return;
            }

            if (SelectedPageName == "tabPageENG_3")
            {
                if (Ctrl_Profile.ctrl.portOpen)
                {
                    // ENG_3 sends factory command 0x0204 with value 0, and ENG_5 sends the same
                    // code with 1. A failure only shows a message, and the branch carries on.
                    if (!Ctrl_Profile.ctrl.ths_factory_command(0x0204, 0x0000))
                    {
                        MessageBox.Show("Modbus Communication Error, Method Selection Failed, Continue?",
                            "Modbus Error", MessageBoxButtons.OK, MessageBoxIcon.Question);
                    }

                }
                updateStatusLabel();
                return;
            }

            if (SelectedPageName == "tabPageENG_4")
            {
                // Calls the filter-check handler directly with null sender and args.
                buttonENG2_Filter_Check_Click(null,null);
                updateStatusLabel();
                return;
            }

            if (SelectedPageName == "tabPageENG_5")
            {
                if (Ctrl_Profile.ctrl.portOpen)
                {
                    //！工程师模式启动
                    if (!Ctrl_Profile.ctrl.ths_factory_command(0x0204, 0x0001))
                    {
                        MessageBox.Show("Modbus Communication Error, Method Selection Failed, Continue?",
                            "Modbus Error", MessageBoxButtons.OK, MessageBoxIcon.Question);
                    }
                    //刷新数据
                    if (InterpBookRH_DataCount ==0)
                    {
                        // Data is reloaded through ModbusToUI(true) only while
                        // InterpBookRH_DataCount is 0.
                        ModbusToUI(true);
                    }
                    //读取校准气体设置                    
                    buttonAC2_Ctrl_Read_Click(null, null);
                    //更新校准气体RH'数据
                    float rh = 0;
                    // RH' from address 1084 is shown with four decimals, or "N/A" when the read
                    // fails.
                    if (Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, 1084, ref rh))
                    {
                        labelRHNow2.Text = "RH' " + rh.ToString("F4") + "%";
                    }
                    else
                    {
                        labelRHNow2.Text = "N/A";
                    }
                    // After the setup reads, polling may resume through InitTimerDisplay.
                    InitTimerDisplay();
                }
                updateStatusLabel();
                return;
            }
            #endregion

            updateStatusLabel();
        }

        /// <summary>
        /// Rebuilds the title from empty on each call. With the port open it shows a fixed label
        /// plus the station number, and a trailing asterisk while the timer runs over an
        /// initialised plot; with the port closed it shows ModelCode alone. For example, station 3
        /// with active polling ends in "Station 3*".
        /// </summary>
        private void InitFormTitle()
        {            
            this.Text = "";
            if (Ctrl_Profile.ctrl.portOpen)
            {
                this.Text = this.Text + "raldania_UI_THM06_V1.0.4-20220426  Station " + Ctrl_Profile.ctrl.unitTargetStationID.ToString();
                if (timerDisplay.Enabled && _plot_init)
                {
                    this.Text += "*";
                }
            }
            else
            {
                this.Text += ModelCode;
            }
            if (this.Text == null)
            {
                this.Text = "";
            }
        }

        /// <summary>
        /// With the port open, enables each output's group box and reads its config. Polling
        /// resumes through timerDisplay_Enable only if every enabled output's config read
        /// succeeded. Does nothing when the port is closed.
        /// </summary>
        private void InitTimerDisplay()
        {
            if (Ctrl_Profile.ctrl.portOpen)
            {
                bool bSetcfgError = false;
                if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
                {
                    groupBoxOut1.Enabled = true;
                    if (!output1_read_config())
                    {
                        bSetcfgError = true;
                    }
                }
                else
                {
                    groupBoxOut1.Enabled = false;
                }
                if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
                {
                    groupBoxOut2.Enabled = true;
                    if (!output2_read_config())
                    {
                        bSetcfgError = true;
                    }
                }
                else
                {
                    groupBoxOut2.Enabled = false;
                }

                if (!bSetcfgError)
                {
                    timerDisplay_Enable();
                }
            }
        }

        private void configToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Both broadcast toggles are forced off before their click handlers are called, so the
            // handlers see the off state; a running echo test is stopped as well.
            buttonBroadcast_SW.ActiveState = buttonLinearBroadcast.ActiveState = false;
            buttonLinearBroadcast_Click(null, null);
            buttonBroadcast_SW_Click(null, null);
            if (this.bModbusEchoTest_Enable)
            {
                this.bModbusEchoTest_Enable = false;
                ModbusEchoTest(false);
            }

            // The menu item is handed over and the cancel flag is cleared before the dialog opens,
            // so a cancel from an earlier run cannot skip this apply.
            Ctrl_Profile.ctrl.portMenuItem = openToolStripMenuItem;
            FormInterface InterForm = new FormInterface();
            Ctrl_Profile.ctrl.interfaceCancelled = false;
            InterForm.ShowDialog(this);
            // When the dialog is cancelled nothing is reapplied, so the combo boxes, buttons and
            // title are left as they were.
            if (Ctrl_Profile.ctrl.interfaceCancelled == true)
            {
                return;
            }

            // After the dialog, the port state is taken from IsOpen. Each list is cleared before
            // it is refilled, so repeated applies do not add duplicate items.
            if (Modbus_Poll.modbus.IsOpen())
            {
                comboBoxQuantity1.Items.Clear();
                comboBoxQuantity2.Items.Clear();
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys)
                {
                    comboBoxQuantity1.Items.Add(item);
                    comboBoxQuantity2.Items.Add(item);
                }

                comboBoxSetDisp_S1.Items.Clear();
                comboBoxSetDisp_S2.Items.Clear();
                comboBoxSetDisp_S3.Items.Clear();
                comboBoxSetDisp_S4.Items.Clear();
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys_LCD)
                {
                    comboBoxSetDisp_S1.Items.Add(item);
                    comboBoxSetDisp_S2.Items.Add(item);
                }
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys_LCD2)
                {
                    comboBoxSetDisp_S3.Items.Add(item);
                    comboBoxSetDisp_S4.Items.Add(item);
                }

                buttonOutputApply1.Enabled = true;
                buttonOutputApply2.Enabled = true;
                buttonOutputRead1.Enabled = true;
                buttonOutputRead2.Enabled = true;
                
                InitTimerDisplay();
                // Any tab other than tabPageOutput reruns its own setup now that the connection
                // may have changed.
                if (tabControlMain.SelectedTab.Name != "tabPageOutput")
                {
                    InitSelectedTab(tabControlMain.SelectedTab.Name);
                }
            }
            else
            {
                buttonOutputApply1.Enabled = false;
                buttonOutputApply2.Enabled = false;
                buttonOutputRead1.Enabled = false;
                buttonOutputRead2.Enabled = false;
            }

            InitFormTitle();
            Ctrl_Profile.ctrl.ctrlStatus = "Open Port";
            updateStatusLabel();
        }

        /// <summary>
        /// Toggles the port: it closes when portOpen is set, and otherwise opens with 8 data bits
        /// and the port settings in Ctrl_Profile.ctrl.
        /// </summary>
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //强制停止广播测试和线性关联广播
            buttonBroadcast_SW.ActiveState = buttonLinearBroadcast.ActiveState = false;
            buttonLinearBroadcast_Click(null, null);
            buttonBroadcast_SW_Click(null, null);
            if (this.bModbusEchoTest_Enable)
            {
                this.bModbusEchoTest_Enable = false;
                ModbusEchoTest(false);
            }

            if (Ctrl_Profile.ctrl.portOpen)
            {
                // The menu text and the timer change only when Close returns true.
                if (Modbus_Poll.modbus.Close() == true)
                {
                    openToolStripMenuItem.Text = "&Open";
                    timerDisplay.Stop();
                }
            }
            else if (Modbus_Poll.modbus.Open(Ctrl_Profile.ctrl.portName, Ctrl_Profile.ctrl.portRate, 8,
                                     Ctrl_Profile.ctrl.portParity, Ctrl_Profile.ctrl.portStopBits,
                                     Ctrl_Profile.ctrl.portReadTimeout, Ctrl_Profile.ctrl.portWriteTimeout,
                                     Ctrl_Profile.ctrl.portMaxTrial, Ctrl_Profile.ctrl.port485) == true)
            {
                // Station-ID checking on replies follows the port485 setting.
                Modbus_Poll.modbus.CheckStationID = Ctrl_Profile.ctrl.port485;
                openToolStripMenuItem.Text = "Cl&ose";

                // portOpen is updated before the lists are refilled and before InitTimerDisplay
                // and InitSelectedTab, because both read it.
                Ctrl_Profile.ctrl.portOpen = Modbus_Poll.modbus.IsOpen();

                comboBoxQuantity1.Items.Clear();
                comboBoxQuantity2.Items.Clear();
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys)
                {
                    comboBoxQuantity1.Items.Add(item);
                    comboBoxQuantity2.Items.Add(item);
                }

                comboBoxSetDisp_S1.Items.Clear();
                comboBoxSetDisp_S2.Items.Clear();
                comboBoxSetDisp_S3.Items.Clear();
                comboBoxSetDisp_S4.Items.Clear();
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys_LCD)
                {
                    comboBoxSetDisp_S1.Items.Add(item);
                    comboBoxSetDisp_S2.Items.Add(item);
                }
                foreach (String item in Ctrl_Profile.ctrl.physical_quantitys_LCD2)
                {
                    comboBoxSetDisp_S3.Items.Add(item);
                    comboBoxSetDisp_S4.Items.Add(item);
                }

                InitTimerDisplay();
                if (tabControlMain.SelectedTab.Name != "tabPageOutput")
                {
                    InitSelectedTab(tabControlMain.SelectedTab.Name);
                }
            }

            // Re-synced after both branches, so a failed open or close still leaves portOpen
            // matching the port; the apply and read buttons then follow it.
            Ctrl_Profile.ctrl.portOpen = Modbus_Poll.modbus.IsOpen();
            if (Ctrl_Profile.ctrl.portOpen)
            {
                buttonOutputApply1.Enabled = true;
                buttonOutputApply2.Enabled = true;
                buttonOutputRead1.Enabled = true;
                buttonOutputRead2.Enabled = true;
            }
            else
            {
                buttonOutputApply1.Enabled = false;
                buttonOutputApply2.Enabled = false;
                buttonOutputRead1.Enabled = false;
                buttonOutputRead2.Enabled = false;
            }

            InitFormTitle();
            Ctrl_Profile.ctrl.ctrlStatus = "Open Port";
            updateStatusLabel();
        }

        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each tab switch runs that tab's setup through InitSelectedTab.
            InitSelectedTab(tabControlMain.SelectedTab.Name);
        }

        private void updateStatusLabel()
        {
            // The label only mirrors ctrlStatus, so callers set ctrlStatus before calling this.
            toolStripStatusLabelStatus.Text = Ctrl_Profile.ctrl.ctrlStatus;
        }

        /// <summary>
        /// Resumes polling only on a plot that was built for the present target station.
        /// </summary>
        private void timerDisplay_Enable()
        {
            // For example, with a plot built at station 1 and the target changed to 2, the timer
            // stays off until the display tab rebuilds the plot and records 2. The title is
            // updated either way.
            if (_plot_init && Ctrl_Profile.ctrl.unitTargetStationID == Ctrl_Profile.ctrl.unitTargetStationID_Last)
            {
                timerDisplay.Start();
            }
            InitFormTitle();
        }

        /// <summary>
        /// On a failed read, the timer stops, so no further ticks run until something restarts it,
        /// and the status shows the error.
        /// </summary>
        private void timerDisplay_Tick(object sender, EventArgs e)
        {
            float[] buf = new float[2];
            if (!Modbus_Poll.modbus.ReadFloat(Ctrl_Profile.ctrl.unitTargetStationID, 0, 2, ref buf))
            {
                timerDisplay.Stop();
                InitFormTitle();
                Ctrl_Profile.ctrl.ctrlStatus = "Modbus Communication Error, Stop Polling.";
                updateStatusLabel();
                return;
            }

            // Enabled channels are packed from slot 0 up, as the plot was built.
            float[] y = new float[2];
            int n = 0;
            if (Ctrl_Profile.ctrl.unitEnableOutput1 == true)
            {
                display_ch1(buf[0]);
                y[n++] = buf[0];
            }
            if (Ctrl_Profile.ctrl.unitEnableOutput2 == true)
            {
                display_ch2(buf[1]);
                y[n++] = buf[1];
            }
            // For example, with only output 2 enabled, y becomes { buf[1] } after resizing to 1,
            // which matches the single curve.
            Array.Resize(ref y, n);
            plot_add(y);
        }

        private void display_ch1(float v)
        {
            // For example, 23.456 shows "23.46" under F2 and "23.5" under F1.
            labelValue1.Text = v.ToString(OutputDisplayFormat[0]);
        }

        private void display_ch2(float v)
        {
            labelValue2.Text = v.ToString(OutputDisplayFormat[1]);
        }

        private void plot_ctrl_Visible(bool visible)
        {
            zedGraphControlPlot.Visible = visible;
        }

        /// <summary>
        /// Replaces all curves with one empty curve per name, each labelled "name unit"; unit and
        /// color must be at least as long as name. The name array is stored by reference in
        /// _plot_ch_name for later comparisons. Resets x to xStart and marks the plot empty.
        /// </summary>
        private void plot_init(string[] name, string[] unit, Color[] color, int xStart, int symbolSize, int lineWidth, double yMin, double yMax)
        {
            ZedGraph.GraphPane pane = zedGraphControlPlot.GraphPane;
            pane.CurveList.Clear();
            pane.Title.Text = "";
            pane.XAxis.Title.Text = "Sample";
            pane.YAxis.Title.Text = "";
            for (int i = 0; i < name.Length; i++)
            {
                ZedGraph.LineItem curve = pane.AddCurve(name[i] + " " + unit[i], new ZedGraph.PointPairList(), color[i], ZedGraph.SymbolType.Circle);
                curve.Symbol.Size = symbolSize;
                curve.Line.Width = lineWidth;
            }
            pane.YAxis.Scale.Min = yMin;
            pane.YAxis.Scale.Max = yMax;
            _plot_x = xStart;
            _plot_init = true;
            _plot_empty = true;
            _plot_channel_num = name.Length;
            _plot_ch_name = name;
            zedGraphControlPlot.AxisChange();
            zedGraphControlPlot.Invalidate();
        }

        /// <summary>
        /// Appends one sample to each curve. The y scale starts at plot_init's range and only
        /// widens to take in a value outside it.
        /// </summary>
        private void plot_add(float[] y)
        {
            // Extra values beyond the curve count, or extra curves beyond the values, are ignored.
            // For example, after a 0–100 init, a value of 120 raises the maximum to 120, and a
            // later 50 does not lower it again. _plot_x advances once per call.
            ZedGraph.GraphPane pane = zedGraphControlPlot.GraphPane;
            for (int i = 0; i < pane.CurveList.Count && i < y.Length; i++)
            {
                pane.CurveList[i].AddPoint(_plot_x, y[i]);
                pane.YAxis.Scale.Min = Math.Min(pane.YAxis.Scale.Min, y[i]);
                pane.YAxis.Scale.Max = Math.Max(pane.YAxis.Scale.Max, y[i]);
            }
            _plot_x++;
            _plot_empty = false;
            zedGraphControlPlot.AxisChange();
            zedGraphControlPlot.Invalidate();
        }

        private float ushort_to_float_div_100(ushort v)
        {
            // For example, 2534 gives 25.34.
            return v / 100f;
        }

    }

    /// <summary>
    /// The fields that the program reads of one output's configuration block, registers 384–395
    /// (output 1) or 400–411 (output 2).
    /// </summary>
    public class OutputConfig
    {
        /// <summary>
        /// A raw quantity code. FormMain converts it through quantity_mb_idx_to_sel for names and
        /// units, but uses it directly as an index into physical_decimal_digit_two_book.
        /// </summary>
        public ushort phyQuantity;
        public ushort outputType;
        public ushort lowerOutRange;
        public ushort upperOutRange;
        public ushort alarmEnable;

        /// <summary>
        /// r must hold at least seven words. r[4] and r[5] are skipped, and r[6] becomes
        /// alarmEnable.
        /// </summary>
        public void FromRegisters(ushort[] r)
        {
            phyQuantity = r[0];
            outputType = r[1];
            lowerOutRange = r[2];
            upperOutRange = r[3];
            alarmEnable = r[6];
        }
    }
}
