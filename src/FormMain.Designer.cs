using System.Drawing;
using System.Windows.Forms;
using TE.Controls;

namespace UI01
{
	partial class FormMain
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();
			// menu, status strip, timers
			this.openToolStripMenuItem = new ToolStripMenuItem { Text = "&Open" };
			this.openToolStripMenuItem.Click += openToolStripMenuItem_Click;
			this.configToolStripMenuItem = new ToolStripMenuItem { Text = "&Config" };
			this.configToolStripMenuItem.Click += configToolStripMenuItem_Click;
			this.menuStripMain = new MenuStrip { Items = { this.openToolStripMenuItem, this.configToolStripMenuItem } };
			this.toolStripStatusLabelStatus = new ToolStripStatusLabel();
			// fixed height: the strip would collapse while the status text is empty
			this.statusStripMain = new StatusStrip {
				AutoSize = false, Size = new Size(900, 22), Items = { this.toolStripStatusLabelStatus } };
			this.timerDisplay = new System.Windows.Forms.Timer(this.components) { Interval = 1000 };
			this.timerDisplay.Tick += timerDisplay_Tick;
			this.timerBroadcast = new System.Windows.Forms.Timer(this.components) { Interval = 500 };
			this.timerBroadcast.Tick += timerBroadcast_Tick;
			this.timerEchoTest = new System.Windows.Forms.Timer(this.components) { Interval = 200 };
			this.timerEchoTest.Tick += timerEchoTest_Tick;
			// tab pages (the code finds them by Name); the Display page is sized for the plot's anchors
			this.tabPageOutput = new TabPage { Name = "tabPageOutput", Text = "Output" };
			this.tabPageDisplay = new TabPage { Name = "tabPageDisplay", Text = "Display", Size = new Size(892, 548) };
			this.tabPageCalib = new TabPage { Name = "tabPageCalib", Text = "Calib" };
			this.tabPageSetting = new TabPage { Name = "tabPageSetting", Text = "Setting" };
			this.tabPageInfo = new TabPage { Name = "tabPageInfo", Text = "Info" };
			this.tabPageFactory = new TabPage { Name = "tabPageFactory", Text = "Factory" };
			this.tabPageENG_1 = new TabPage { Name = "tabPageENG_1", Text = "ENG 1" };
			this.tabPageENG_2 = new TabPage { Name = "tabPageENG_2", Text = "ENG 2" };
			this.tabPageENG_3 = new TabPage { Name = "tabPageENG_3", Text = "ENG 3" };
			this.tabPageENG_4 = new TabPage { Name = "tabPageENG_4", Text = "ENG 4" };
			this.tabPageENG_5 = new TabPage { Name = "tabPageENG_5", Text = "ENG 5" };
			// Output
			this.label1 = new Label {
				AutoSize = true, Location = new Point(14, 27),
				Text = "Quantity\n\nOutput type\n\nAnalog range\n\nAnalog lower / upper\n\nAlarm output\n\nSwitch lower / upper\n\nLevel lower / upper\n\nResponse rate" };
			this.comboBoxQuantity1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 24) };
			this.comboBoxQuantity1.SelectedIndexChanged += comboBoxQuantity1_SelectedIndexChanged;
			this.radioButtonVolt1 = new RadioButton { Location = new Point(150, 54), Size = new Size(50, 20), Text = "V" };
			this.radioButtonVolt1.CheckedChanged += radioButtonVolt1_CheckedChanged;
			this.radioButtonCurr1 = new RadioButton { Location = new Point(210, 54), Size = new Size(50, 20), Text = "mA" };
			this.radioButtonCurr1.CheckedChanged += radioButtonCurr1_CheckedChanged;
			this.comboBoxAnalogRange1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 80) };
			this.numericUpDownAnalogLower1 = new NumericUpDown { Location = new Point(150, 108), Maximum = 65535, Minimum = -32768 };
			this.numericUpDownAnalogUpper1 = new NumericUpDown { Location = new Point(280, 108), Maximum = 65535, Minimum = -32768 };
			this.checkBoxAlarmEnable1 = new CheckBox { AutoSize = true, Location = new Point(150, 138), Text = "Alarm" };
			this.checkBoxAlarmEnable1.CheckedChanged += checkBoxAlarmEnable1_CheckedChanged;
			// switch and level limits start disabled, as the unchecked alarm box leaves them
			this.numericUpDownSwitchLower1 = new NumericUpDown {
				Location = new Point(150, 164), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownSwitchUpper1 = new NumericUpDown {
				Location = new Point(280, 164), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownLevelLower1 = new NumericUpDown {
				Location = new Point(150, 192), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownLevelUpper1 = new NumericUpDown {
				Location = new Point(280, 192), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownResponseRate1 = new NumericUpDown { Location = new Point(150, 220), Maximum = 100, Minimum = 1 };
			this.buttonOutputRead1 = new Button {
				Location = new Point(150, 256), Size = new Size(100, 28), Text = "Read", Enabled = false };
			this.buttonOutputRead1.Click += buttonOutputRead1_Click;
			this.buttonOutputApply1 = new Button {
				Location = new Point(280, 256), Size = new Size(100, 28), Text = "Apply", Enabled = false };
			this.buttonOutputApply1.Click += buttonOutputApply1_Click;
			this.groupBoxOut1 = new GroupBox { Location = new Point(8, 8), Size = new Size(428, 300), Text = "Output 1" };
			this.groupBoxOut1.Controls.AddRange(new Control[] {
				this.label1, this.comboBoxQuantity1, this.radioButtonVolt1, this.radioButtonCurr1,
				this.comboBoxAnalogRange1, this.numericUpDownAnalogLower1, this.numericUpDownAnalogUpper1,
				this.checkBoxAlarmEnable1, this.numericUpDownSwitchLower1, this.numericUpDownSwitchUpper1,
				this.numericUpDownLevelLower1, this.numericUpDownLevelUpper1, this.numericUpDownResponseRate1,
				this.buttonOutputRead1, this.buttonOutputApply1 });
			this.label2 = new Label {
				AutoSize = true, Location = new Point(14, 27),
				Text = "Quantity\n\nOutput type\n\nAnalog range\n\nAnalog lower / upper\n\nAlarm output\n\nSwitch lower / upper\n\nLevel lower / upper\n\nResponse rate" };
			this.comboBoxQuantity2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 24) };
			this.comboBoxQuantity2.SelectedIndexChanged += comboBoxQuantity2_SelectedIndexChanged;
			this.radioButtonVolt2 = new RadioButton { Location = new Point(150, 54), Size = new Size(50, 20), Text = "V" };
			this.radioButtonVolt2.CheckedChanged += radioButtonVolt2_CheckedChanged;
			this.radioButtonCurr2 = new RadioButton { Location = new Point(210, 54), Size = new Size(50, 20), Text = "mA" };
			this.radioButtonCurr2.CheckedChanged += radioButtonCurr2_CheckedChanged;
			this.comboBoxAnalogRange2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(150, 80) };
			this.numericUpDownAnalogLower2 = new NumericUpDown { Location = new Point(150, 108), Maximum = 65535, Minimum = -32768 };
			this.numericUpDownAnalogUpper2 = new NumericUpDown { Location = new Point(280, 108), Maximum = 65535, Minimum = -32768 };
			this.checkBoxAlarmEnable2 = new CheckBox { AutoSize = true, Location = new Point(150, 138), Text = "Alarm" };
			this.checkBoxAlarmEnable2.CheckedChanged += checkBoxAlarmEnable2_CheckedChanged;
			this.numericUpDownSwitchLower2 = new NumericUpDown {
				Location = new Point(150, 164), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownSwitchUpper2 = new NumericUpDown {
				Location = new Point(280, 164), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownLevelLower2 = new NumericUpDown {
				Location = new Point(150, 192), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownLevelUpper2 = new NumericUpDown {
				Location = new Point(280, 192), Maximum = 65535, Minimum = -32768, Enabled = false };
			this.numericUpDownResponseRate2 = new NumericUpDown { Location = new Point(150, 220), Maximum = 100, Minimum = 1 };
			this.buttonOutputRead2 = new Button {
				Location = new Point(150, 256), Size = new Size(100, 28), Text = "Read", Enabled = false };
			this.buttonOutputRead2.Click += buttonOutputRead2_Click;
			this.buttonOutputApply2 = new Button {
				Location = new Point(280, 256), Size = new Size(100, 28), Text = "Apply", Enabled = false };
			this.buttonOutputApply2.Click += buttonOutputApply2_Click;
			this.groupBoxOut2 = new GroupBox { Location = new Point(448, 8), Size = new Size(428, 300), Text = "Output 2" };
			this.groupBoxOut2.Controls.AddRange(new Control[] {
				this.label2, this.comboBoxQuantity2, this.radioButtonVolt2, this.radioButtonCurr2,
				this.comboBoxAnalogRange2, this.numericUpDownAnalogLower2, this.numericUpDownAnalogUpper2,
				this.checkBoxAlarmEnable2, this.numericUpDownSwitchLower2, this.numericUpDownSwitchUpper2,
				this.numericUpDownLevelLower2, this.numericUpDownLevelUpper2, this.numericUpDownResponseRate2,
				this.buttonOutputRead2, this.buttonOutputApply2 });
			this.tabPageOutput.Controls.AddRange(new Control[] {
				this.groupBoxOut1, this.groupBoxOut2 });
			// Display
			this.labelQuantity1 = new Label {
				AutoSize = true, Location = new Point(20, 12), Font = new Font("Microsoft Sans Serif", 12F),
				Text = "Output 1" };
			this.labelValue1 = new Label {
				AutoSize = true, Location = new Point(20, 36),
				Font = new Font("Microsoft Sans Serif", 27.75F, FontStyle.Bold), Text = "--" };
			this.labelQuantity2 = new Label {
				AutoSize = true, Location = new Point(460, 12), Font = new Font("Microsoft Sans Serif", 12F),
				Text = "Output 2" };
			this.labelValue2 = new Label {
				AutoSize = true, Location = new Point(460, 36),
				Font = new Font("Microsoft Sans Serif", 27.75F, FontStyle.Bold), Text = "--" };
			this.zedGraphControlPlot = new ZedGraph.ZedGraphControl {
				Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
				Location = new Point(8, 90), Size = new Size(876, 450) };
			this.tabPageDisplay.Controls.AddRange(new Control[] {
				this.labelQuantity1, this.labelValue1, this.labelQuantity2, this.labelValue2, this.zedGraphControlPlot });
			// Calib
			this.labelTbNow = new Label {
				AutoSize = true, Location = new Point(20, 16), Font = new Font("Microsoft Sans Serif", 12F),
				Text = "T' --.--°C" };
			this.labelRHNow = new Label {
				AutoSize = true, Location = new Point(260, 16), Font = new Font("Microsoft Sans Serif", 12F),
				Text = "K' ----%" };
			this.buttonCalTemp2_Hi = new Button { Location = new Point(20, 52), Size = new Size(110, 30), Text = "Temp Upper" };
			this.buttonCalTemp2_Hi.Click += buttonCalTemp2_Hi_Click;
			this.buttonCalTemp2_Lo = new Button { Location = new Point(140, 52), Size = new Size(110, 30), Text = "Temp Lower" };
			this.buttonCalTemp2_Lo.Click += buttonCalTemp2_Lo_Click;
			this.buttonCalTemp2_Offset = new Button { Location = new Point(260, 52), Size = new Size(110, 30), Text = "Temp Offset" };
			this.buttonCalTemp2_Offset.Click += buttonCalTemp2_Offset_Click;
			this.buttonCalRH2_Hi = new Button { Location = new Point(20, 90), Size = new Size(110, 30), Text = "RH Upper" };
			this.buttonCalRH2_Hi.Click += buttonCalRH2_Hi_Click;
			this.buttonCalRH2_Lo = new Button { Location = new Point(140, 90), Size = new Size(110, 30), Text = "RH Lower" };
			this.buttonCalRH2_Lo.Click += buttonCalRH2_Lo_Click;
			this.label3 = new Label { AutoSize = true, Location = new Point(20, 136), Text = "RH interpolation book" };
			this.label4 = new Label { AutoSize = true, Location = new Point(450, 136), Text = "T interpolation book" };
			this.listBoxBookRH = new ListBox { Location = new Point(20, 156), Size = new Size(410, 368) };
			this.listBoxBookTM = new ListBox { Location = new Point(450, 156), Size = new Size(410, 368) };
			this.tabPageCalib.Controls.AddRange(new Control[] {
				this.labelTbNow, this.labelRHNow, this.buttonCalTemp2_Hi, this.buttonCalTemp2_Lo,
				this.buttonCalTemp2_Offset, this.buttonCalRH2_Hi, this.buttonCalRH2_Lo, this.label3, this.label4,
				this.listBoxBookRH, this.listBoxBookTM });
			// Setting
			this.label5 = new Label {
				AutoSize = true, Location = new Point(20, 23),
				Text = "Station ID\n\nBaud rate\n\nFrame type\n\nAir pressure (hPa)\n\nDP interval\n\nDP interval low\n\nLCD lines 1 / 2\n\nLCD lines 3 / 4\n\nPassword\n\nBrightness" };
			this.numericUpDownDeviceID = new NumericUpDown { Location = new Point(170, 20), Maximum = 247, Minimum = 1 };
			this.comboBoxDeviceBaudRate = new ComboBox {
				DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 48),
				Items = { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" }, SelectedIndex = 3 };
			this.comboBoxDeviceFrameType = new ComboBox {
				DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 76),
				Items = { "8N1", "8N2", "8E1", "8E2", "8O1", "8O2" }, SelectedIndex = 0 };
			this.numericUpDownAirPressure = new NumericUpDown { Location = new Point(170, 104), DecimalPlaces = 2, Maximum = 2000 };
			this.numericUpDownDeviceDPInt = new NumericUpDown { Location = new Point(170, 132), Maximum = 32767, Minimum = -32768 };
			this.numericUpDownDeviceDPInt_Low = new NumericUpDown { Location = new Point(170, 160), Maximum = 32767, Minimum = -32768 };
			this.comboBoxSetDisp_S1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 188) };
			this.comboBoxSetDisp_S2 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(300, 188) };
			this.comboBoxSetDisp_S3 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(170, 216) };
			this.comboBoxSetDisp_S4 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(300, 216) };
			this.numericUpDownPassword = new NumericUpDown { Location = new Point(170, 244), Maximum = 9999 };
			this.numericUpDownBrightness = new NumericUpDown { Location = new Point(170, 272), Maximum = 10, Minimum = 1 };
			this.buttonSettingRead = new Button { Location = new Point(170, 308), Size = new Size(100, 28), Text = "Read" };
			this.buttonSettingRead.Click += buttonSettingRead_Click;
			this.buttonSettingApply = new Button { Location = new Point(300, 308), Size = new Size(100, 28), Text = "Apply" };
			this.buttonSettingApply.Click += buttonSettingApply_Click;
			this.tabPageSetting.Controls.AddRange(new Control[] {
				this.label5, this.numericUpDownDeviceID, this.comboBoxDeviceBaudRate, this.comboBoxDeviceFrameType,
				this.numericUpDownAirPressure, this.numericUpDownDeviceDPInt, this.numericUpDownDeviceDPInt_Low,
				this.comboBoxSetDisp_S1, this.comboBoxSetDisp_S2, this.comboBoxSetDisp_S3, this.comboBoxSetDisp_S4,
				this.numericUpDownPassword, this.numericUpDownBrightness, this.buttonSettingRead,
				this.buttonSettingApply });
			// Info
			// Caption lines (blank lines skipped: label6, then label7, label110, label111) match the value labels 1:1,
			// in this order: ModelName, FwVer, FwChkSum, SerialNo, RHCalDate, SensorType, labelVersionHwAsm, DP, 485,
			// TM_Range, DP_Range, H_H_Period, H_L_Period, H_H_Tadc, H_L_Tadc, H_H_Humidity, H_L_Humidity, T_H_Tadc,
			// T_L_Tadc, T_H_Temperature, T_L_Temperature, DAC1_Volt, DAC1_Curr, DAC2_Volt, DAC2_Curr, OUT1_Range, OUT2_Range.
			this.label6 = new Label {
				AutoSize = true, Location = new Point(20, 23),
				Text = "Model\n\nFirmware\n\nChecksum\n\nSerial No.\n\nCalibration Date\n\nSensor Type\n\nVersion (Asm, Hw)\n\nDew Point\n\nRS-485\n\nT Range\n\nTd Range" };
			this.label7 = new Label {
				AutoSize = true, Location = new Point(460, 23),
				Text = "RH Upper Period\n\nRH Lower Period\n\nRH Upper Tadc\n\nRH Lower Tadc\n\nRH Upper (%RH)\n\nRH Lower (%RH)\n\nT Upper Tadc\n\nT Lower Tadc\n\nT Upper (°C)\n\nT Lower (°C)\n\n\n\nOUT1 Voltage (V)\n\nOUT1 Current (mA)\n\nOUT2 Voltage (V)\n\nOUT2 Current (mA)" };
			this.label110 = new Label { AutoSize = true, Location = new Point(460, 443), Text = "OUT1 Span" };
			this.label111 = new Label { AutoSize = true, Location = new Point(460, 471), Text = "OUT2 Span" };
			this.labelInfo_ModelName = new Label { AutoSize = true, Location = new Point(180, 23) };
			this.labelInfo_FwVer = new Label { AutoSize = true, Location = new Point(180, 51) };
			this.labelInfo_FwChkSum = new Label { AutoSize = true, Location = new Point(180, 79) };
			this.labelInfo_SerialNo = new Label { AutoSize = true, Location = new Point(180, 107) };
			this.labelInfo_RHCalDate = new Label { AutoSize = true, Location = new Point(180, 135) };
			this.labelInfo_SensorType = new Label { AutoSize = true, Location = new Point(180, 163) };
			this.labelVersionHwAsm = new Label { AutoSize = true, Location = new Point(180, 191) };
			this.labelInfo_DP = new Label { AutoSize = true, Location = new Point(180, 219) };
			this.labelInfo_485 = new Label { AutoSize = true, Location = new Point(180, 247) };
			this.labelInfo_TM_Range = new Label { AutoSize = true, Location = new Point(180, 275) };
			this.labelInfo_DP_Range = new Label { AutoSize = true, Location = new Point(180, 303) };
			this.labelInfo_H_H_Period = new Label { AutoSize = true, Location = new Point(620, 23) };
			this.labelInfo_H_L_Period = new Label { AutoSize = true, Location = new Point(620, 51) };
			this.labelInfo_H_H_Tadc = new Label { AutoSize = true, Location = new Point(620, 79) };
			this.labelInfo_H_L_Tadc = new Label { AutoSize = true, Location = new Point(620, 107) };
			this.labelInfo_H_H_Humidity = new Label { AutoSize = true, Location = new Point(620, 135) };
			this.labelInfo_H_L_Humidity = new Label { AutoSize = true, Location = new Point(620, 163) };
			this.labelInfo_T_H_Tadc = new Label { AutoSize = true, Location = new Point(620, 191) };
			this.labelInfo_T_L_Tadc = new Label { AutoSize = true, Location = new Point(620, 219) };
			this.labelInfo_T_H_Temperature = new Label { AutoSize = true, Location = new Point(620, 247) };
			this.labelInfo_T_L_Temperature = new Label { AutoSize = true, Location = new Point(620, 275) };
			this.labelInfo_DAC1_Volt = new Label { AutoSize = true, Location = new Point(620, 331) };
			this.labelInfo_DAC1_Curr = new Label { AutoSize = true, Location = new Point(620, 359) };
			this.labelInfo_DAC2_Volt = new Label { AutoSize = true, Location = new Point(620, 387) };
			this.labelInfo_DAC2_Curr = new Label { AutoSize = true, Location = new Point(620, 415) };
			this.labelInfo_OUT1_Range = new Label { AutoSize = true, Location = new Point(620, 443) };
			this.labelInfo_OUT2_Range = new Label { AutoSize = true, Location = new Point(620, 471) };
			this.buttonInfo_Write = new Button {
				Location = new Point(20, 360), Size = new Size(100, 28), Text = "Write", Enabled = false };
			this.buttonInfo_Write.Click += buttonInfo_Write_Click;
			this.buttonInfo_Open = new Button {
				Location = new Point(130, 360), Size = new Size(100, 28), Text = "Open", Enabled = false };
			this.buttonInfo_Open.Click += buttonInfo_Open_Click;
			this.tabPageInfo.Controls.AddRange(new Control[] {
				this.label6, this.label7, this.label110, this.label111, this.labelInfo_ModelName, this.labelInfo_FwVer,
				this.labelInfo_FwChkSum, this.labelInfo_SerialNo, this.labelInfo_RHCalDate, this.labelInfo_SensorType,
				this.labelVersionHwAsm, this.labelInfo_DP, this.labelInfo_485, this.labelInfo_TM_Range,
				this.labelInfo_DP_Range, this.labelInfo_H_H_Period, this.labelInfo_H_L_Period, this.labelInfo_H_H_Tadc,
				this.labelInfo_H_L_Tadc, this.labelInfo_H_H_Humidity, this.labelInfo_H_L_Humidity,
				this.labelInfo_T_H_Tadc, this.labelInfo_T_L_Tadc, this.labelInfo_T_H_Temperature,
				this.labelInfo_T_L_Temperature, this.labelInfo_DAC1_Volt, this.labelInfo_DAC1_Curr,
				this.labelInfo_DAC2_Volt, this.labelInfo_DAC2_Curr, this.labelInfo_OUT1_Range,
				this.labelInfo_OUT2_Range, this.buttonInfo_Write, this.buttonInfo_Open });
			// Factory
			this.buttonMNF_SW = new StateButton {
				Location = new Point(20, 16), Size = new Size(180, 30),
				StateText = new string[] { "Normal Mode", "Manufacturing Mode" } };
			this.buttonMNF_SW.Click += buttonMNF_SW_Click;
			this.label8 = new Label { AutoSize = true, Location = new Point(20, 66), Text = "Analog output calibration" };
			this.buttonAnalogOutputCalibPoint = new Button { Location = new Point(20, 86), Size = new Size(100, 30), Text = "2 Points" };
			this.buttonAnalogOutputCalibPoint.Click += buttonAnalogOutputCalibPoint_Click;
			this.buttonAnalogOutputCalib = new Button { Location = new Point(130, 86), Size = new Size(100, 30), Text = "Enable" };
			this.buttonAnalogOutputCalib.Click += buttonAnalogOutputCalib_Click;
			this.buttonCh1Volt = new Button { Location = new Point(260, 86), Size = new Size(80, 30), Text = "OUT1 V", Enabled = false };
			this.buttonCh1Volt.Click += buttonCh1Volt_Click;
			this.buttonCh1Curr = new Button { Location = new Point(350, 86), Size = new Size(80, 30), Text = "OUT1 mA", Enabled = false };
			this.buttonCh1Curr.Click += buttonCh1Curr_Click;
			this.buttonCh2Volt = new Button { Location = new Point(440, 86), Size = new Size(80, 30), Text = "OUT2 V", Enabled = false };
			this.buttonCh2Volt.Click += buttonCh2Volt_Click;
			this.buttonCh2Curr = new Button { Location = new Point(530, 86), Size = new Size(80, 30), Text = "OUT2 mA", Enabled = false };
			this.buttonCh2Curr.Click += buttonCh2Curr_Click;
			this.labelAnalogOutput = new Label { AutoSize = true, Location = new Point(20, 131), Text = "Output value =" };
			this.textBoxAnalogOutput = new TextBox { Location = new Point(260, 128), Enabled = false };
			this.textBoxAnalogOutput.KeyPress += textBoxAnalogOutput_KeyPress;
			this.labelAnalogOutputUnit = new Label { AutoSize = true, Location = new Point(366, 131), Text = "V" };
			this.label9 = new Label { AutoSize = true, Location = new Point(20, 176), Text = "Sensor calibration" };
			this.buttonFatCalTemp_1 = new Button { Location = new Point(20, 196), Size = new Size(110, 30), Text = "Temp Upper" };
			this.buttonFatCalTemp_1.Click += buttonFatCalTemp_1_Click;
			this.buttonFatCalTemp_2 = new Button { Location = new Point(140, 196), Size = new Size(110, 30), Text = "Temp Lower" };
			this.buttonFatCalTemp_2.Click += buttonFatCalTemp_2_Click;
			this.buttonFatCalTemp_Board_Offset = new StateButton {
				Location = new Point(260, 196), Size = new Size(110, 30),
				StateText = new string[] { "Clear Offset", "Board Offset" }, StateIndex = 1 };
			this.buttonFatCalTemp_Board_Offset.Click += buttonFatCalTemp_Board_Offset_Click;
			this.buttonFatCalRH_1 = new Button { Location = new Point(20, 234), Size = new Size(110, 30), Text = "RH Upper" };
			this.buttonFatCalRH_1.Click += buttonFatCalRH_1_Click;
			this.buttonFatCalRH_2 = new Button { Location = new Point(140, 234), Size = new Size(110, 30), Text = "RH Lower" };
			this.buttonFatCalRH_2.Click += buttonFatCalRH_2_Click;
			this.label10 = new Label { AutoSize = true, Location = new Point(20, 284), Text = "Calibration backup / recall" };
			this.buttonTemp_Backup = new Button { Location = new Point(20, 304), Size = new Size(110, 30), Text = "Temp Backup" };
			this.buttonTemp_Backup.Click += buttonTemp_Backup_Click;
			this.buttonTemp_Recall = new Button { Location = new Point(140, 304), Size = new Size(110, 30), Text = "Temp Recall" };
			this.buttonTemp_Recall.Click += buttonTemp_Recall_Click;
			this.buttonHumidity_Backup = new Button { Location = new Point(270, 304), Size = new Size(110, 30), Text = "RH Backup" };
			this.buttonHumidity_Backup.Click += buttonHumidity_Backup_Click;
			this.buttonHumidity_Recall = new Button { Location = new Point(390, 304), Size = new Size(110, 30), Text = "RH Recall" };
			this.buttonHumidity_Recall.Click += buttonHumidity_Recall_Click;
			this.buttonAll_Backup = new Button { Location = new Point(520, 304), Size = new Size(110, 30), Text = "All Backup" };
			this.buttonAll_Backup.Click += buttonAll_Backup_Click;
			this.buttonAll_Recall = new Button { Location = new Point(640, 304), Size = new Size(110, 30), Text = "All Recall" };
			this.buttonAll_Recall.Click += buttonAll_Recall_Click;
			this.tabPageFactory.Controls.AddRange(new Control[] {
				this.buttonMNF_SW, this.label8, this.buttonAnalogOutputCalibPoint, this.buttonAnalogOutputCalib,
				this.buttonCh1Volt, this.buttonCh1Curr, this.buttonCh2Volt, this.buttonCh2Curr, this.labelAnalogOutput,
				this.textBoxAnalogOutput, this.labelAnalogOutputUnit, this.label9, this.buttonFatCalTemp_1,
				this.buttonFatCalTemp_2, this.buttonFatCalTemp_Board_Offset, this.buttonFatCalRH_1,
				this.buttonFatCalRH_2, this.label10, this.buttonTemp_Backup, this.buttonTemp_Recall,
				this.buttonHumidity_Backup, this.buttonHumidity_Recall, this.buttonAll_Backup, this.buttonAll_Recall });
			// ENG 1
			this.label11 = new Label {
				AutoSize = true, Location = new Point(20, 23),
				Text = "Td max\n\nTd min\n\nTemp coefficient Tb\n\nTemp coefficient Ts\n\nLinear zero\n\nLinear ratio\n\nAssociated RH (%RH)" };
			this.textBox_ENG1_Td_max = new TextBox { Location = new Point(170, 20) };
			this.textBox_ENG1_Td_min = new TextBox { Location = new Point(170, 48) };
			this.textBox_ENG1_TempCoeffi_Tb = new TextBox { Location = new Point(170, 76) };
			this.textBox_ENG1_TempCoeffi_Ts = new TextBox { Location = new Point(170, 104) };
			this.textBox_ENG1_Lin_Zero = new TextBox { Location = new Point(170, 132) };
			this.textBox_ENG1_Lin_Ratio = new TextBox { Location = new Point(170, 160) };
			this.textBox_ENG1_adjRH = new TextBox { Location = new Point(170, 188) };
			this.buttonENG1_adjRH_Enable = new StateButton {
				Location = new Point(280, 186), Size = new Size(130, 26),
				StateText = new string[] { "Assoc. RH Off", "Assoc. RH On" } };
			this.buttonENG1_adjRH_Enable.Click += buttonENG1_adjRH_Enable_Click;
			this.tabPageENG_1.Controls.AddRange(new Control[] {
				this.label11, this.textBox_ENG1_Td_max, this.textBox_ENG1_Td_min, this.textBox_ENG1_TempCoeffi_Tb,
				this.textBox_ENG1_TempCoeffi_Ts, this.textBox_ENG1_Lin_Zero, this.textBox_ENG1_Lin_Ratio,
				this.textBox_ENG1_adjRH, this.buttonENG1_adjRH_Enable });
			// ENG 2
			this.buttonBroadcast_SW = new StateButton {
				Location = new Point(20, 20), Size = new Size(180, 30),
				StateText = new string[] { "Broadcast Test", "Broadcast Test ON" } };
			this.buttonBroadcast_SW.Click += buttonBroadcast_SW_Click;
			this.buttonLinearBroadcast = new StateButton {
				Location = new Point(20, 60), Size = new Size(180, 30),
				StateText = new string[] { "Linear Broadcast", "Linear Broadcast ON" } };
			this.buttonLinearBroadcast.Click += buttonLinearBroadcast_Click;
			this.buttonModbusEchoTest = new StateButton {
				Location = new Point(20, 100), Size = new Size(180, 30),
				StateText = new string[] { "Echo Test", "Echo Test ON" } };
			this.buttonModbusEchoTest.Click += buttonModbusEchoTest_Click;
			this.tabPageENG_2.Controls.AddRange(new Control[] {
				this.buttonBroadcast_SW, this.buttonLinearBroadcast, this.buttonModbusEchoTest });
			// ENG 3
			this.label12 = new Label { AutoSize = true, Location = new Point(20, 20), Text = "Engineering method 0" };
			this.tabPageENG_3.Controls.AddRange(new Control[] {
				this.label12 });
			// ENG 4
			this.buttonENG2_Filter_Check = new Button { Location = new Point(20, 20), Size = new Size(100, 28), Text = "Check" };
			this.buttonENG2_Filter_Check.Click += buttonENG2_Filter_Check_Click;
			this.label13 = new Label { AutoSize = true, Location = new Point(140, 27), Text = "Measurement filter depth:" };
			this.labelENG2_Filter = new Label { AutoSize = true, Location = new Point(310, 27) };
			this.tabPageENG_4.Controls.AddRange(new Control[] {
				this.buttonENG2_Filter_Check, this.label13, this.labelENG2_Filter });
			// ENG 5
			this.labelRHNow2 = new Label {
				AutoSize = true, Location = new Point(20, 16), Font = new Font("Microsoft Sans Serif", 12F),
				Text = "RH' ----%" };
			this.label14 = new Label {
				AutoSize = true, Location = new Point(20, 56),
				Text = "Calibration gas low (%RH)\n\nCalibration gas high (%RH)" };
			this.labelAC2_GasLow = new Label { AutoSize = true, Location = new Point(200, 56) };
			this.labelAC2_GasHigh = new Label { AutoSize = true, Location = new Point(200, 84) };
			this.buttonAC2_Ctrl_Read = new Button { Location = new Point(20, 120), Size = new Size(100, 28), Text = "Read" };
			this.buttonAC2_Ctrl_Read.Click += buttonAC2_Ctrl_Read_Click;
			this.tabPageENG_5.Controls.AddRange(new Control[] {
				this.labelRHNow2, this.label14, this.labelAC2_GasLow, this.labelAC2_GasHigh, this.buttonAC2_Ctrl_Read });
			// tabControlMain
			this.tabControlMain = new TabControl { Dock = DockStyle.Fill };
			this.tabControlMain.Controls.AddRange(new Control[] {
				this.tabPageOutput, this.tabPageDisplay, this.tabPageCalib, this.tabPageSetting, this.tabPageInfo,
				this.tabPageFactory, this.tabPageENG_1, this.tabPageENG_2, this.tabPageENG_3, this.tabPageENG_4,
				this.tabPageENG_5 });
			this.tabControlMain.SelectedIndexChanged += tabControlMain_SelectedIndexChanged;
			// FormMain
			this.ClientSize = new Size(900, 620);
			this.Controls.AddRange(new Control[] { this.tabControlMain, this.statusStripMain, this.menuStripMain });
			this.MainMenuStrip = this.menuStripMain;
			this.Text = "UI01";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Button buttonOutputRead1, buttonOutputApply1, buttonOutputRead2, buttonOutputApply2, buttonCalTemp2_Hi,
			buttonCalTemp2_Lo, buttonCalTemp2_Offset, buttonCalRH2_Hi, buttonCalRH2_Lo, buttonSettingRead, buttonSettingApply,
			buttonInfo_Write, buttonInfo_Open, buttonAnalogOutputCalibPoint, buttonAnalogOutputCalib, buttonCh1Volt,
			buttonCh1Curr, buttonCh2Volt, buttonCh2Curr, buttonFatCalTemp_1, buttonFatCalTemp_2, buttonFatCalRH_1,
			buttonFatCalRH_2, buttonTemp_Backup, buttonTemp_Recall, buttonHumidity_Backup, buttonHumidity_Recall,
			buttonAll_Backup, buttonAll_Recall, buttonENG2_Filter_Check, buttonAC2_Ctrl_Read;
		private CheckBox checkBoxAlarmEnable1, checkBoxAlarmEnable2;
		private ComboBox comboBoxQuantity1, comboBoxAnalogRange1, comboBoxQuantity2, comboBoxAnalogRange2,
			comboBoxDeviceBaudRate, comboBoxDeviceFrameType, comboBoxSetDisp_S1, comboBoxSetDisp_S2, comboBoxSetDisp_S3,
			comboBoxSetDisp_S4;
		private GroupBox groupBoxOut1, groupBoxOut2;
		private Label label1, label2, labelQuantity1, labelValue1, labelQuantity2, labelValue2, labelTbNow, labelRHNow,
			label3, label4, label5, label6, label7, label110, label111, labelInfo_ModelName, labelInfo_FwVer,
			labelInfo_FwChkSum, labelInfo_SerialNo, labelInfo_RHCalDate, labelInfo_SensorType, labelVersionHwAsm, labelInfo_DP,
			labelInfo_485, labelInfo_TM_Range, labelInfo_DP_Range, labelInfo_H_H_Period, labelInfo_H_L_Period,
			labelInfo_H_H_Tadc, labelInfo_H_L_Tadc, labelInfo_H_H_Humidity, labelInfo_H_L_Humidity, labelInfo_T_H_Tadc,
			labelInfo_T_L_Tadc, labelInfo_T_H_Temperature, labelInfo_T_L_Temperature, labelInfo_DAC1_Volt, labelInfo_DAC1_Curr,
			labelInfo_DAC2_Volt, labelInfo_DAC2_Curr, labelInfo_OUT1_Range, labelInfo_OUT2_Range, label8, labelAnalogOutput,
			labelAnalogOutputUnit, label9, label10, label11, label12, label13, labelENG2_Filter, labelRHNow2, label14,
			labelAC2_GasLow, labelAC2_GasHigh;
		private ListBox listBoxBookRH, listBoxBookTM;
		private MenuStrip menuStripMain;
		private NumericUpDown numericUpDownAnalogLower1, numericUpDownAnalogUpper1, numericUpDownSwitchLower1,
			numericUpDownSwitchUpper1, numericUpDownLevelLower1, numericUpDownLevelUpper1, numericUpDownResponseRate1,
			numericUpDownAnalogLower2, numericUpDownAnalogUpper2, numericUpDownSwitchLower2, numericUpDownSwitchUpper2,
			numericUpDownLevelLower2, numericUpDownLevelUpper2, numericUpDownResponseRate2, numericUpDownDeviceID,
			numericUpDownAirPressure, numericUpDownDeviceDPInt, numericUpDownDeviceDPInt_Low, numericUpDownPassword,
			numericUpDownBrightness;
		private RadioButton radioButtonVolt1, radioButtonCurr1, radioButtonVolt2, radioButtonCurr2;
		private StateButton buttonMNF_SW, buttonFatCalTemp_Board_Offset, buttonENG1_adjRH_Enable, buttonBroadcast_SW,
			buttonLinearBroadcast, buttonModbusEchoTest;
		private StatusStrip statusStripMain;
		private System.Windows.Forms.Timer timerDisplay, timerBroadcast, timerEchoTest;
		private TabControl tabControlMain;
		private TabPage tabPageOutput, tabPageDisplay, tabPageCalib, tabPageSetting, tabPageInfo, tabPageFactory,
			tabPageENG_1, tabPageENG_2, tabPageENG_3, tabPageENG_4, tabPageENG_5;
		private TextBox textBoxAnalogOutput, textBox_ENG1_Td_max, textBox_ENG1_Td_min, textBox_ENG1_TempCoeffi_Tb,
			textBox_ENG1_TempCoeffi_Ts, textBox_ENG1_Lin_Zero, textBox_ENG1_Lin_Ratio, textBox_ENG1_adjRH;
		private ToolStripMenuItem openToolStripMenuItem, configToolStripMenuItem;
		private ToolStripStatusLabel toolStripStatusLabelStatus;
		private ZedGraph.ZedGraphControl zedGraphControlPlot;
	}
}
