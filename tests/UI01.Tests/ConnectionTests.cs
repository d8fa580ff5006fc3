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
    }
}
