/*
 * Checks how the app opens, closes and fails on its serial link, and how Modbus_Poll treats
 * replies. The port state comes from the Config dialog run once by the shared Rig, so tests that
 * close the port reopen it in a finally block. One test builds its own pair of linked pseudo
 * terminals with socat so a second station can answer. Another pins the word order used for
 * floats.
 */
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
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
            // These values were captured by the Rig constructor right after the Config dialog
            // closed.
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
            // The handler must be armed before the menu click, because the Interface dialog is
            // modal and the click does not return until it closes.
            Rig.Answer("FormInterface", d => Rig.Click(d, "buttonCancel"));
            rig.Call("configToolStripMenuItem_Click", null, null);
            Assert.True(Ctrl_Profile.ctrl.interfaceCancelled);
            Assert.True(Modbus_Poll.modbus.IsOpen());
            Assert.Equal("before", Ctrl_Profile.ctrl.ctrlStatus);
            Assert.Equal(title, rig.Form.Text);
        }

        [Fact]
        public void JobsFailCleanlyWhileThePortIsClosed()
        {
            // The port is open here, so this first toggle closes it. The second toggle, with a
            // path that does not exist, is an open attempt that fails.
            rig.Call("openToolStripMenuItem_Click", null, null);
            try
            {
                Ctrl_Profile.ctrl.portName = "/tmp/ui01-none";
                rig.Call("openToolStripMenuItem_Click", null, null);
                Assert.False(Ctrl_Profile.ctrl.portOpen);
                Assert.Equal("&Open", rig.Get<ToolStripMenuItem>("openToolStripMenuItem").Text);
                Assert.False(rig.Get<Button>("buttonOutputRead1").Enabled);
                Assert.False(rig.Get<Button>("buttonOutputApply2").Enabled);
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
                // Restoring the real port name and toggling again reopens the link for the tests
                // that follow.
                Ctrl_Profile.ctrl.portName = Rig.Port;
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
            // The call must fail in less than one read timeout, which shows that the rejected
            // request is neither waited on nor retried.
            Assert.False(Ctrl_Profile.ctrl.ths_meas_range(ref range));
            Assert.True(clock.ElapsedMilliseconds < Ctrl_Profile.ctrl.portReadTimeout);
            // Alternate register mode makes the same request succeed. It is switched off again
            // before the result is compared, so the mode does not outlast the test.
            Assert.True(Ctrl_Profile.ctrl.ths_reg_alt_mode(true));
            Assert.True(Ctrl_Profile.ctrl.ths_meas_range(ref range));
            Assert.True(Ctrl_Profile.ctrl.ths_reg_alt_mode(false));
            Assert.Equal(new short[] { 80, -40, 60, -60 }, range);
        }

        [Fact]
        public void SilentStationTimesOutAndClosedPortFails()
        {
            ushort v = 0;
            // Station 9 never answers, so this read times out. A Modbus_Poll that was never opened
            // fails without any traffic.
            Assert.False(Modbus_Poll.modbus.ReadSingleUInt16(9, 48, ref v));
            Assert.False(new Modbus_Poll().ReadSingleUInt16(1, 48, ref v));
        }

        [Fact]
        public void ReplyFromAnotherStationFailsOnlyWhileStationsAreChecked()
        {
            File.Delete("/tmp/ui01-bus0");
            File.Delete("/tmp/ui01-bus1");
            // socat links two pseudo terminals. The master talks on bus0, and the thread below
            // answers on bus1 as station 2.
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=/tmp/ui01-bus0 pty,raw,echo=0,link=/tmp/ui01-bus1");
            Modbus_Poll master = new Modbus_Poll();
            try
            {
                // Waits up to 50 × 100 ms = 5 s for socat to create both links.
                for (int i = 0; i < 50 && !(File.Exists("/tmp/ui01-bus0") && File.Exists("/tmp/ui01-bus1")); i++)
                {
                    Thread.Sleep(100);
                }
                using (SerialPort station2 = new SerialPort("/tmp/ui01-bus1", 9600) { ReadTimeout = 3000 })
                {
                    station2.Open();
                    Assert.True(master.Open("/tmp/ui01-bus0", 9600, 8, Parity.None, StopBits.One, 1000, 1000, 1, false));
                    ushort v = 0;
                    foreach (bool check in new[] { true, false })
                    {
                        master.CheckStationID = check;
                        Thread answer = new Thread(() =>
                        {
                            byte[] request = new byte[8];
                            // Read may return fewer bytes than asked for, so it loops until the
                            // whole 8-byte request is in.
                            for (int n = 0; n < 8; n += station2.Read(request, n, 8 - n))
                            {
                            }
                            // The reply comes from station 2, function 3, with two data bytes 0x00
                            // 0x07 and then room for the CRC. The private Crc16 computes the CRC
                            // over the first five bytes, and it is stored low byte first.
                            byte[] reply = { 2, 3, 2, 0, 7, 0, 0 };
                            ushort crc = (ushort)typeof(Modbus_Poll).GetMethod("Crc16", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { reply, 5 });
                            reply[5] = (byte)crc;
                            reply[6] = (byte)(crc >> 8);
                            station2.Write(reply, 0, 7);
                        });
                        answer.Start();
                        // With station checking on, the reply from station 2 must be rejected;
                        // with it off, the same reply is accepted.
                        Assert.Equal(!check, master.ReadSingleUInt16(1, 48, ref v));
                        answer.Join();
                    }
                    // Only the unchecked pass stores a value, so v ends as 7.
                    Assert.Equal(7, v);
                }
            }
            finally
            {
                master.Close();
                socat.Kill();
            }
        }

        [Fact]
        public void FloatsGoLowWordFirst()
        {
            Assert.True(Modbus_Poll.modbus.WriteSingleFloat(1, 610, 1.5f));
            // 1.5f is 0x3FC00000 in IEEE 754. The low word 0x0000 goes to register 610 and the
            // high word 0x3FC0 to register 611.
            Assert.Equal(new ushort[] { 0x0000, 0x3FC0 }, Rig.Regs(610, 2));
        }
    }
}
