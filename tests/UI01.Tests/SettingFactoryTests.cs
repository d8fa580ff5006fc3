/*
 * Tests the Setting tab, which reads device settings when entered and writes them back on Apply.
 * Also tests the Factory tab's manufacturing mode, board offset, backup and recall, and analog
 * output calibration. Apply can reopen the port and manufacturing mode can move the target
 * station, so each test sets these back and restores registers in finally blocks.
 * Rig.TypeReference must arm the input dialog before each calibration click.
 */
using System.Windows.Forms;
using TE.Controls;
using Xunit;

namespace UI01.Tests
{
    [Collection("device")]
    public class SettingFactoryTests
    {
        readonly Rig rig;

        public SettingFactoryTests(Rig rig)
        {
            this.rig = rig;
        }

        [Fact]
        public void SettingReadsTheUnitAndApplyWritesIt()
        {
            rig.Tab("tabPageSetting");
            Assert.Equal("Read Setting", rig.Status);
            Assert.Equal("9600", rig.Text("comboBoxDeviceBaudRate"));
            Assert.Equal("8N1", rig.Text("comboBoxDeviceFrameType"));
            Assert.Equal(1013.25m, rig.Get<NumericUpDown>("numericUpDownAirPressure").Value);
            Assert.Equal(720, rig.Get<NumericUpDown>("numericUpDownDeviceDPInt_Low").Value);
            Assert.Equal("Off", rig.Text("comboBoxSetDisp_S4"));
            Assert.Equal(6, rig.Get<NumericUpDown>("numericUpDownBrightness").Value);
            try
            {
                rig.Get<NumericUpDown>("numericUpDownPassword").Value = 1234;
                rig.Get<NumericUpDown>("numericUpDownBrightness").Value = 3;
                rig.Get<ComboBox>("comboBoxSetDisp_S4").SelectedIndex = 2;
                rig.Click("buttonSettingApply");
                Assert.Equal("Write Setting", rig.Status);
                // Apply must write the edited controls to the unit: 1234 and 2 into registers 654
                // and 655, and 1 into register 217.
                Assert.Equal(new ushort[] { 1234, 2 }, Rig.Regs(654, 2));
                Assert.Equal(1, Rig.Regs(217, 1)[0]);
            }
            finally
            {
                Rig.SetRegs(654, 0, 5);
                Rig.SetRegs(217, 255);
            }
        }

        [Fact]
        public void NewFrameTypeReopensThePortToMatchTheUnit()
        {
            rig.Tab("tabPageSetting");
            try
            {
                // Frame type position 2 is 8E1. After Apply the app reopens the port with even
                // parity, so the register read below still reaches the unit.
                rig.Get<ComboBox>("comboBoxDeviceFrameType").SelectedIndex = 2;
                rig.Click("buttonSettingApply");
                Assert.Equal("8E1", Ctrl_Profile.ctrl.portDataType);
                Assert.Equal(System.IO.Ports.Parity.Even, Ctrl_Profile.ctrl.portParity);
                Assert.Equal(2, Rig.Regs(50, 1)[0]);
            }
            finally
            {
                // Applying position 0 returns both the unit and the port to the first frame type,
                // which register 50 records as 0.
                rig.Get<ComboBox>("comboBoxDeviceFrameType").SelectedIndex = 0;
                rig.Click("buttonSettingApply");
            }
            Assert.Equal(0, Rig.Regs(50, 1)[0]);
        }

        [Fact]
        public void ManufacturingModeMovesToTheNameStationAndBack()
        {
            rig.Tab("tabPageFactory");
            StateButton mnf = rig.Get<StateButton>("buttonMNF_SW");
            Assert.False(mnf.ActiveState);
            // The first press moves the target to station 7 and leaves 0 in register 276. The
            // second press moves it back to station 1.
            rig.Click("buttonMNF_SW");
            Assert.Equal("Set Manufacturing Mode OK", rig.Status);
            Assert.Equal(7, Ctrl_Profile.ctrl.unitTargetStationID);
            Assert.True(mnf.ActiveState);
            Assert.Equal(0, Rig.Regs(276, 1)[0]);
            rig.Click("buttonMNF_SW");
            Assert.Equal("Set Manufacturing Done OK", rig.Status);
            Assert.Equal(1, Ctrl_Profile.ctrl.unitTargetStationID);
            Assert.False(mnf.ActiveState);

            ushort[] name = Rig.Regs(32, 8);
            try
            {
                // With 'A' as the first name register, the mode is still set but the target stays
                // at station 1.
                Rig.SetRegs(32, 'A');
                rig.Click("buttonMNF_SW");
                Assert.Equal("Set Manufacturing Mode OK", rig.Status);
                Assert.Equal(1, Ctrl_Profile.ctrl.unitTargetStationID);
                rig.Click("buttonMNF_SW");
                Assert.Equal("Set Manufacturing Done OK", rig.Status);
            }
            finally
            {
                // SetStateIdle resets the button even if an assertion failed between presses.
                mnf.SetStateIdle();
                Rig.SetRegs(32, name);
            }
        }

        [Fact]
        public void BoardOffsetCalibratesThenClears()
        {
            rig.Tab("tabPageFactory");
            Rig.TypeReference("30");
            rig.Click("buttonFatCalTemp_Board_Offset");
            Assert.Equal("Calibration OK", rig.Status);
            Assert.Equal(30f, Rig.Float(1076), 1);
            // A second press clears the offset and leaves 0xFFFF in both registers from 1634.
            rig.Click("buttonFatCalTemp_Board_Offset");
            Assert.Equal(new ushort[] { 0xFFFF, 0xFFFF }, Rig.Regs(1634, 2));
        }

        [Fact]
        public void RecallRestoresTheBackedUpCalibration()
        {
            ushort[] saved = Rig.Regs(136, 4);
            rig.Tab("tabPageFactory");
            rig.Click("buttonTemp_Backup");
            Assert.Equal("Backup TM Calib OK", rig.Status);
            // Changing register 139 after the backup gives the recall something to undo.
            Rig.SetRegs(139, 700);
            rig.Click("buttonTemp_Recall");
            Assert.Equal("Recall TM Calib OK", rig.Status);
            Assert.Equal(saved, Rig.Regs(136, 4));
        }

        [Fact]
        public void DacCalibrationDrivesEachPointAndEndsAfterTheLast()
        {
            rig.Tab("tabPageFactory");
            TextBox box = rig.Get<TextBox>("textBoxAnalogOutput");
            // Starting DAC calibration sets DAC 1365 and puts 6667 in register 305.
            rig.Click("buttonAnalogOutputCalib");
            Assert.Equal("Set Output (DAC=1365) Successful", rig.Status);
            Assert.Equal(6667, Rig.Regs(305, 1)[0]);
            foreach (string value in new[] { "6.5", "13" })
            {
                box.Text = value;
                // The handler is called directly with Enter, and each Enter submits the value
                // typed for the current point.
                rig.Call("textBoxAnalogOutput_KeyPress", box, new KeyPressEventArgs('\r'));
            }
            Assert.Equal("Set Output (DAC=1365) Successful", rig.Status);
            // After two values for output 1, register 306 holds 3333 and the label asks for output
            // 2's voltage.
            Assert.Equal(3333, Rig.Regs(306, 1)[0]);
            Assert.Equal("PLEASE INPUT OUT2 VOLTAGE =", rig.Text("labelAnalogOutput"));
            foreach (string value in new[] { "3", "7" })
            {
                box.Text = value;
                rig.Call("textBoxAnalogOutput_KeyPress", box, new KeyPressEventArgs('\r'));
            }
            // Two more values complete output 2 and end the mode, so the button returns to
            // "Enable" and the entry box is disabled.
            Assert.Equal("Exit DAC Mode", rig.Status);
            Assert.Equal("Enable", rig.Text("buttonAnalogOutputCalib"));
            Assert.False(box.Enabled);
        }
    }
}
