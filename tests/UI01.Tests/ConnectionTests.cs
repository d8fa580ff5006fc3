using System.Diagnostics;
using System.Windows.Forms;
using Xunit;

namespace UI01.Tests
{
    [Collection("device")]
    public class ConnectionTests
    {
        readonly Rig rig;

        public ConnectionTests(Rig rig)
        {
            this.rig = rig;
        }

        [Fact]
        public void ConfigDialogOpensThePort()
        {
            Assert.True(Ctrl_Profile.ctrl.portOpen);
            Assert.Equal("Open Port", rig.ConfigStatus);
            Assert.EndsWith("Station 1", rig.ConfigTitle);
            Assert.Equal("Cl&ose", rig.ConfigMenu);
        }

        [Fact]
        public void ConfigCancelLeavesThePortAsItWas()
        {
            string title = rig.Form.Text;
            Ctrl_Profile.ctrl.ctrlStatus = "before";
            Rig.Answer("FormInterface", d => Rig.Click(d, "buttonCancel"));
            rig.Call("configToolStripMenuItem_Click", null, null);
            Assert.True(Ctrl_Profile.ctrl.GeneralFlag);
            Assert.True(Modbus_Poll.modbus.IsOpen());
            Assert.Equal("before", Ctrl_Profile.ctrl.ctrlStatus);
            Assert.Equal(title, rig.Form.Text);
        }

        [Fact]
        public void JobsFailCleanlyWhileThePortIsClosed()
        {
            rig.Call("openToolStripMenuItem_Click", null, null);
            try
            {
                Assert.False(Ctrl_Profile.ctrl.portOpen);
                Assert.Equal("&Open", rig.Get<ToolStripMenuItem>("openToolStripMenuItem").Text);
                rig.Call("buttonOutputApply2_Click", null, null);
                Assert.Equal("Write Output 2 Config Error", rig.Status);
                rig.Tab("tabPageCalib");
                Assert.Empty(rig.Get<ListBox>("listBoxBookRH").Items);
                rig.Click("buttonCalTemp2_Offset");
                Assert.Equal("Port Not Open", rig.Status);
                rig.Tab("tabPageInfo");
                Assert.False(rig.Get<Button>("buttonInfo_Write").Enabled);
            }
            finally
            {
                rig.Call("openToolStripMenuItem_Click", null, null);
            }
            Assert.True(Ctrl_Profile.ctrl.portOpen);
            Assert.Equal("Cl&ose", rig.Get<ToolStripMenuItem>("openToolStripMenuItem").Text);
        }

        [Fact]
        public void ExceptionReplyFailsAtOnceWithoutRetries()
        {
            short[] range = new short[4];
            Stopwatch clock = Stopwatch.StartNew();
            Assert.False(Ctrl_Profile.ctrl.ths_meas_range(ref range));
            Assert.True(clock.ElapsedMilliseconds < Ctrl_Profile.ctrl.portReadTimeout);
            Assert.True(Ctrl_Profile.ctrl.ths_reg_alt_mode(true));
            Assert.True(Ctrl_Profile.ctrl.ths_meas_range(ref range));
            Assert.True(Ctrl_Profile.ctrl.ths_reg_alt_mode(false));
            Assert.Equal(new short[] { 80, -40, 60, -60 }, range);
        }

        [Fact]
        public void SilentStationTimesOutAndClosedPortFails()
        {
            ushort v = 0;
            Assert.False(Modbus_Poll.modbus.ReadSingleUInt16(9, 48, ref v));
            Assert.False(new Modbus_Poll().ReadSingleUInt16(1, 48, ref v));
        }

        [Fact]
        public void FloatsGoLowWordFirst()
        {
            Assert.True(Modbus_Poll.modbus.WriteSingleFloat(1, 610, 1.5f));
            Assert.Equal(new ushort[] { 0x0000, 0x3FC0 }, Rig.Regs(610, 2));
        }
    }
}
