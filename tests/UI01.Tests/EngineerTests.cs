/*
 * Covers the engineering tabs: their displayed parameters, the toggle buttons that set flags and
 * start broadcast and echo timers, and the register that entering a tab writes. The timers only
 * run while Rig.Pump hands control to the message loop. Closing and reopening the port clears the
 * state they leave behind.
 */
using TE.Controls;
using Xunit;

namespace UI01.Tests
{
    [Collection("device")]
    public class EngineerTests
    {
        readonly Rig rig;

        public EngineerTests(Rig rig)
        {
            this.rig = rig;
        }

        [Fact]
        public void Eng1ShowsParametersAndItsButtonSetsAndClearsTheFlag()
        {
            rig.Tab("tabPageENG_1");
            Assert.Equal("60", rig.Text("textBox_ENG1_Td_max"));
            Assert.Equal("1", rig.Text("textBox_ENG1_Lin_Ratio"));
            Assert.Equal("50", rig.Text("textBox_ENG1_adjRH"));
            rig.Click("buttonENG1_adjRH_Enable");
            // Each press flips bit 0x0002 of register 512, so two presses leave that bit as it
            // was.
            Assert.Equal(2, Rig.Regs(512, 1)[0] & 0x0002);
            rig.Click("buttonENG1_adjRH_Enable");
            Assert.Equal(0, Rig.Regs(512, 1)[0] & 0x0002);
        }

        [Fact]
        public void Eng2BroadcastsAndEchoesUntilThePortIsReopened()
        {
            rig.Tab("tabPageENG_2");
            // Register 603 is read before the broadcasts so the test can show that it changed.
            ushort counter = Rig.Regs(603, 1)[0];
            rig.Get<System.Windows.Forms.TextBox>("textBox_ENG1_adjRH").Text = "42.5";
            rig.Click("buttonBroadcast_SW");
            rig.Click("buttonLinearBroadcast");
            rig.Click("buttonModbusEchoTest");
            // Gives the broadcast and echo timers 1.3 s of message loop to run.
            Rig.Pump(1300);
            Assert.NotEqual(counter, Rig.Regs(603, 1)[0]);
            Assert.Equal(42.5f, Rig.Float(40992));
            Assert.StartsWith("Echo Test OK ", rig.Status);
            Assert.EndsWith(", Failed 0", rig.Status);
            // At least one echo must have succeeded, so a count of zero is refused.
            Assert.NotEqual("Echo Test OK 0, Failed 0", rig.Status);

            // Closing and reopening the port must put all three buttons back to idle and stop both
            // timers.
            rig.Call("openToolStripMenuItem_Click", null, null);
            rig.Call("openToolStripMenuItem_Click", null, null);
            Assert.True(Ctrl_Profile.ctrl.portOpen);
            foreach (string name in new[] { "buttonBroadcast_SW", "buttonLinearBroadcast", "buttonModbusEchoTest" })
            {
                Assert.False(rig.Get<StateButton>(name).ActiveState);
            }
            Assert.False(rig.Get<System.Windows.Forms.Timer>("timerBroadcast").Enabled);
            Assert.False(rig.Get<System.Windows.Forms.Timer>("timerEchoTest").Enabled);
            // Puts register 40992 back to 50 after the broadcast wrote 42.5.
            Assert.True(Modbus_Poll.modbus.WriteSingleFloat(1, 40992, 50f));
        }

        [Fact]
        public void LinearBroadcastStopsOnTextThatIsNoNumber()
        {
            rig.Tab("tabPageENG_2");
            rig.Get<System.Windows.Forms.TextBox>("textBox_ENG1_adjRH").Text = "x";
            rig.Click("buttonLinearBroadcast");
            // Text that is no number must end the broadcast within 0.7 s of timer ticks.
            Rig.Pump(700);
            Assert.False(rig.Get<StateButton>("buttonLinearBroadcast").ActiveState);
            Assert.False(rig.Get<System.Windows.Forms.Timer>("timerBroadcast").Enabled);
        }

        [Fact]
        public void Eng3To5SelectTheMethodAndShowFilterAndGas()
        {
            rig.Tab("tabPageENG_3");
            // Entering ENG_3 leaves 0 in register 602; entering ENG_5 leaves 1.
            Assert.Equal(0, Rig.Regs(602, 1)[0]);
            rig.Tab("tabPageENG_4");
            Assert.Equal("8", rig.Text("labelENG2_Filter"));
            rig.Tab("tabPageENG_5");
            Assert.Equal(1, Rig.Regs(602, 1)[0]);
            Assert.Equal("11.30", rig.Text("labelAC2_GasLow"));
            Assert.Equal("75.30", rig.Text("labelAC2_GasHigh"));
            Assert.StartsWith("RH' 50.0", rig.Text("labelRHNow2"));
        }
    }
}
