/*
 * Dialog that edits the serial link settings held in Ctrl_Profile.ctrl, then reopens the port
 * through Modbus_Poll.modbus. The constructor clamps stored values to what the controls accept. OK
 * writes them back, opens the port, records whether it is open and relabels the port menu item.
 * Closing any other way sets interfaceCancelled.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;

namespace UI01
{
    public partial class FormInterface : Form
    {
        public FormInterface()
        {
            InitializeComponent();
            Ctrl_Profile p = Ctrl_Profile.ctrl;
            comboBoxPortName.Items.AddRange(SerialPort.GetPortNames());
            comboBoxPortName.Text = p.portName;
            int baud = comboBoxBaudRate.Items.IndexOf(p.portRate.ToString());
            // A stored rate that is not in the list falls back to index 3, "9600".
            comboBoxBaudRate.SelectedIndex = baud < 0 ? 3 : baud;
            comboBoxFrameType.SelectedIndex = Math.Max(0, comboBoxFrameType.Items.IndexOf(p.portDataType));
            // Station is clamped into 1..247, the control's range; for example, 0 becomes 1.
            numericUpDownStation.Value = Math.Min(Math.Max(p.unitTargetStationID, (byte)1), (byte)247);
            checkBoxOutput1.Checked = p.unitEnableOutput1;
            checkBoxOutput2.Checked = p.unitEnableOutput2;
            checkBoxRS485.Checked = p.port485;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Both arrays are indexed by the position in the frame-type list: "8E2" at index 3
            // gives Even parity and two stop bits.
            Parity[] parity = { Parity.None, Parity.None, Parity.Even, Parity.Even, Parity.Odd, Parity.Odd };
            StopBits[] stopbits = { StopBits.One, StopBits.Two, StopBits.One, StopBits.Two, StopBits.One, StopBits.Two };
            Ctrl_Profile p = Ctrl_Profile.ctrl;
            int f = comboBoxFrameType.SelectedIndex;
            p.portName = comboBoxPortName.Text;
            p.portRate = Convert.ToInt32(comboBoxBaudRate.Text);
            p.portDataType = comboBoxFrameType.Text;
            p.portParity = parity[f];
            p.portStopBits = stopbits[f];
            p.unitTargetStationID = (byte)numericUpDownStation.Value;
            p.unitEnableOutput1 = checkBoxOutput1.Checked;
            p.unitEnableOutput2 = checkBoxOutput2.Checked;
            p.port485 = checkBoxRS485.Checked;

            if (Modbus_Poll.modbus.Open(p.portName, p.portRate, 8, p.portParity, p.portStopBits,
                                        p.portReadTimeout, p.portWriteTimeout, p.portMaxTrial, p.port485))
            {
                // CheckStationID follows the RS-485 box only after a successful Open.
                Modbus_Poll.modbus.CheckStationID = p.port485;
            }
            p.portOpen = Modbus_Poll.modbus.IsOpen();
            if (p.portMenuItem is ToolStripMenuItem item)
            {
                item.Text = p.portOpen ? "Cl&ose" : "&Open";
            }
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Covers Cancel, Esc and the title-bar close.
            if (DialogResult != DialogResult.OK)
            {
                Ctrl_Profile.ctrl.interfaceCancelled = true;
            }
            base.OnFormClosing(e);
        }
    }
}
