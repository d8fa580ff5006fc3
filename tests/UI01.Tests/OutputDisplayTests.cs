/*
 * Exercises the Output tab and the Display tab. The Output tab writes and reads back each output's
 * configuration as a block of registers. The Display tab's timer polls both outputs, plots them
 * and stops on a failed read. Tests that change register 384 or the block from 400 put it back in
 * a finally block, then read or re-enter a tab so the window shows the unit's state again. The
 * Display timer only runs while Rig.Pump pumps messages.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace UI01.Tests
{
    [Collection("device")]
    public class OutputDisplayTests
    {
        readonly Rig rig;

        public OutputDisplayTests(Rig rig)
        {
            this.rig = rig;
        }

        /// <summary>
        /// Sets a NumericUpDown by field name; a value outside its Minimum and Maximum throws.
        /// </summary>
        void Set(string name, decimal value)
        {
            rig.Get<NumericUpDown>(name).Value = value;
        }

        [Fact]
        public void OutputApplyWritesTheControlsAndReadBringsThemBack()
        {
            ushort[] saved = Rig.Regs(400, 12);
            try
            {
                rig.Tab("tabPageOutput");
                Assert.Equal("RH", rig.Text("comboBoxQuantity1"));
                Assert.Equal("4-20mA", rig.Text("comboBoxAnalogRange1"));
                Assert.Equal("T", rig.Text("comboBoxQuantity2"));
                Assert.Equal("0-10V", rig.Text("comboBoxAnalogRange2"));
                Assert.Equal(-40, rig.Get<NumericUpDown>("numericUpDownAnalogLower2").Value);

                // Choosing quantity position 3 also resets the upper analog limit to 50000.
                rig.Get<ComboBox>("comboBoxQuantity2").SelectedIndex = 3;
                Assert.Equal(50000, rig.Get<NumericUpDown>("numericUpDownAnalogUpper2").Value);
                rig.Get<ComboBox>("comboBoxAnalogRange2").SelectedIndex = 1;
                rig.Get<CheckBox>("checkBoxAlarmEnable2").Checked = true;
                Set("numericUpDownSwitchLower2", 20);
                Set("numericUpDownSwitchUpper2", 30);
                Set("numericUpDownLevelLower2", 1);
                Set("numericUpDownLevelUpper2", 0);
                Set("numericUpDownResponseRate2", 50);
                rig.Click("buttonOutputApply2");
                Assert.Equal("Write Output 2 Config", rig.Status);
                // Output 2 occupies twelve registers from 400. The block begins with 9 for
                // quantity position 3, so combo positions and register codes differ.
                Assert.Equal(new ushort[] { 9, 0, 0, 5000, 0, 50000, 1, 20, 30, 1, 0, 50 }, Rig.Regs(400, 12));

                // The controls are moved away from what was written, so the read below must fetch
                // the values from the unit.
                rig.Get<ComboBox>("comboBoxQuantity2").SelectedIndex = 0;
                rig.Get<RadioButton>("radioButtonCurr2").Checked = true;
                rig.Click("buttonOutputRead2");
                Assert.Equal("H2O", rig.Text("comboBoxQuantity2"));
                Assert.True(rig.Get<RadioButton>("radioButtonVolt2").Checked);
                Assert.Equal("0-5V", rig.Text("comboBoxAnalogRange2"));
                Assert.Equal(50000, rig.Get<NumericUpDown>("numericUpDownAnalogUpper2").Value);
                Assert.Equal(20, rig.Get<NumericUpDown>("numericUpDownSwitchLower2").Value);

                rig.Tab("tabPageFactory");
                // The Factory tab follows the output type just written: it shows the voltage
                // button for channel 2 and hides the current one.
                Assert.True(rig.Get<Button>("buttonCh2Volt").Visible);
                Assert.False(rig.Get<Button>("buttonCh2Curr").Visible);
            }
            finally
            {
                Rig.SetRegs(400, saved);
                rig.Tab("tabPageOutput");
            }
        }

        [Fact]
        public void UnknownQuantityLeavesTheChoiceBlank()
        {
            rig.Tab("tabPageOutput");
            // 99 matches no known quantity, so the read must leave no item selected.
            Rig.SetRegs(384, 99);
            try
            {
                rig.Click("buttonOutputRead1");
                Assert.Equal("Read Output 1 Config", rig.Status);
                Assert.Equal(-1, rig.Get<ComboBox>("comboBoxQuantity1").SelectedIndex);
                // A selection one past the last quantity also maps to -1.
                Assert.Equal(-1, Ctrl_Profile.ctrl.quantity_sel_to_mb_idx(Ctrl_Profile.ctrl.physical_quantitys.Length));
            }
            finally
            {
                // Restoring 0 and reading again brings the choice back to RH.
                Rig.SetRegs(384, 0);
                rig.Click("buttonOutputRead1");
            }
            Assert.Equal("RH", rig.Text("comboBoxQuantity1"));
        }

        [Fact]
        public void DisplayShowsBothOutputsAndPlotsEverySecond()
        {
            rig.Tab("tabPageDisplay");
            Assert.Equal("RH  %RH", rig.Text("labelQuantity1"));
            Assert.Equal("T  °C", rig.Text("labelQuantity2"));
            Assert.Equal("50.00", rig.Text("labelValue1"));
            Assert.Equal("25.00", rig.Text("labelValue2"));
            var curve = rig.Get<ZedGraph.ZedGraphControl>("zedGraphControlPlot").GraphPane.CurveList[0];
            int points = curve.Points.Count;
            // 2.3 s of pumping spans at least two one-second plot ticks.
            Rig.Pump(2300);
            Assert.True(curve.Points.Count >= points + 2);
            Assert.EndsWith("*", rig.Form.Text);
        }

        [Fact]
        public void ChangedQuantityAsksBeforeThePlotIsReset()
        {
            rig.Tab("tabPageDisplay");
            Rig.Pump(1200);
            string asked = null;
            // Register 384 set to 1 makes output 1 report T instead of RH.
            Rig.SetRegs(384, 1);
            try
            {
                // Re-entering the Display tab with a different quantity shows a message box, and
                // answering Yes lets the plot take the new channel name.
                Rig.Answer("MessageBoxForm", d => { asked = d.Controls.OfType<Label>().Select(l => l.Text).FirstOrDefault(); Rig.PressButton(d, "Yes"); });
                rig.Tab("tabPageDisplay");
                Assert.Equal("T", rig.Get<string[]>("_plot_ch_name")[0]);
                Assert.Equal("T  °C", rig.Text("labelQuantity1"));
            }
            finally
            {
                Rig.SetRegs(384, 0);
                Rig.Pump(1200);
                Rig.Answer("MessageBoxForm", d => Rig.PressButton(d, "Yes"));
                rig.Tab("tabPageDisplay");
            }
            Assert.Equal("RH", rig.Get<string[]>("_plot_ch_name")[0]);
        }

        [Fact]
        public void FailedPollStopsPolling()
        {
            rig.Tab("tabPageDisplay");
            Assert.True(rig.Get<System.Windows.Forms.Timer>("timerDisplay").Enabled);
            // Station 9 never answers, so the next poll fails. Both station fields are set so the
            // title also names station 9.
            Ctrl_Profile.ctrl.unitTargetStationID = Ctrl_Profile.ctrl.unitTargetStationID_Last = 9;
            try
            {
                Rig.Pump(2500);
                Assert.False(rig.Get<System.Windows.Forms.Timer>("timerDisplay").Enabled);
                Assert.Equal("Modbus Communication Error, Stop Polling.", rig.Status);
                Assert.EndsWith("Station 9", rig.Form.Text);
            }
            finally
            {
                Ctrl_Profile.ctrl.unitTargetStationID = Ctrl_Profile.ctrl.unitTargetStationID_Last = 1;
                // Re-entering the Display tab with station 1 restored runs the page setup again.
                rig.Tab("tabPageDisplay");
            }
        }
    }
}
