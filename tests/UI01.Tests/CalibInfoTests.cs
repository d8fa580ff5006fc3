/*
 * Drives the Calib, Factory and Info tabs of the shared main window and checks what they show and
 * what the unit's registers hold afterwards. Every test class shares one window and one open port,
 * so a change left behind would alter the readings later tests expect. For that reason each test
 * that writes calibration registers reads them first with Rig.Regs and writes them back in a
 * finally block. Calibration buttons open a modal input dialog, so its answer is always scheduled
 * with Rig.TypeReference or Rig.Answer before the click that opens it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace UI01.Tests
{
    [Collection("device")]
    public class CalibInfoTests
    {
        readonly Rig rig;

        public CalibInfoTests(Rig rig)
        {
            this.rig = rig;
        }

        /// <summary>
        /// Writes rh as a float to register 9002 of station 1, and fails the test at once if the
        /// write is not acknowledged. The humidity tests treat this value as what the unit
        /// currently measures.
        /// </summary>
        static void Air(float rh)
        {
            Assert.True(Modbus_Poll.modbus.WriteSingleFloat(1, 9002, rh));
        }

        [Fact]
        public void CalibTabShowsReadingsAndBooks()
        {
            rig.Tab("tabPageCalib");
            Assert.StartsWith("T' 26.", rig.Text("labelTbNow"));
            Assert.Equal("K' 50.0000%", rig.Text("labelRHNow"));
            ListBox rh = rig.Get<ListBox>("listBoxBookRH");
            Assert.Equal(3, rh.Items.Count);
            Assert.Equal("1: 11.1 -> 11.3", rh.Items[0]);
            Assert.Equal(3, rig.Get<ListBox>("listBoxBookTM").Items.Count);
            Assert.Equal(3, rig.Get<int>("InterpBookRH_DataCount"));
        }

        [Fact]
        public void TempOffsetMakesTheProbeReadTheReference()
        {
            rig.Tab("tabPageCalib");
            try
            {
                Rig.TypeReference("27.5");
                rig.Click("buttonCalTemp2_Offset");
                Assert.Equal("Calibration OK", rig.Status);
                // The offset calibration must make register 1024 read the typed reference to three
                // decimal places.
                Assert.Equal(27.5f, Rig.Float(1024), 3);
            }
            finally
            {
                // Writing 0 to register 140 undoes the offset even when an assertion above fails,
                // so it does not carry into later tests.
                Assert.True(Modbus_Poll.modbus.WriteSingleFloat(1, 140, 0f));
            }
        }

        [Fact]
        public void RhUpperAndLowerMoveTheLineAndTheInfoPoints()
        {
            ushort[] saved = Rig.Regs(128, 8);
            try
            {
                rig.Tab("tabPageCalib");
                // Two-point calibration: measured 80 against reference 82, then measured 20
                // against reference 22. That gives a line with slope 1 and offset +2, so with 50
                // written back, register 1084 is expected to read 52.
                Air(80f);
                Rig.TypeReference("82");
                rig.Click("buttonCalRH2_Hi");
                Air(20f);
                Rig.TypeReference("22");
                rig.Click("buttonCalRH2_Lo");
                Assert.Equal("Calibration OK", rig.Status);
                Air(50f);
                Assert.Equal(52f, Rig.Float(1084), 3);
                rig.Tab("tabPageInfo");
                Assert.Equal("82.00", rig.Text("labelInfo_H_H_Humidity"));
                Assert.Equal("22.00", rig.Text("labelInfo_H_L_Humidity"));
                Assert.Equal("18000", rig.Text("labelInfo_H_H_Period"));
            }
            finally
            {
                Air(50f);
                Rig.SetRegs(128, saved);
            }
        }

        [Fact]
        public void FactoryTempButtonsCalibrateUpperAndLowerPoints()
        {
            ushort[] saved = Rig.Regs(136, 4);
            try
            {
                rig.Tab("tabPageFactory");
                Rig.TypeReference("26");
                rig.Click("buttonFatCalTemp_1");
                Assert.Equal("Calibration OK", rig.Status);
                Assert.Equal(new ushort[] { 3000, 2200, 2600, 500 }, Rig.Regs(136, 4));
            }
            finally
            {
                Rig.SetRegs(136, saved);
            }
        }

        [Fact]
        public void CalibrationRefusesTextAndCancelChangesNothing()
        {
            ushort[] before = Rig.Regs(136, 4);
            bool stayedOpen = false;
            // The handler first offers text that is no number and records whether OK left the
            // dialog open, then cancels. The click below returns only once the modal dialog has
            // closed, so stayedOpen is already set when it is checked.
            Rig.Answer("FormCalInput", d =>
            {
                Rig.Get<TextBox>(d, "textBoxValue").Text = "abc";
                Rig.Click(d, "buttonOK");
                stayedOpen = d.Visible;
                Rig.Click(d, "buttonCancel");
            });
            rig.Tab("tabPageCalib");
            rig.Click("buttonCalTemp2_Hi");
            Assert.True(stayedOpen);
            Assert.Equal("User Break", rig.Status);
            // Cancelling must leave the four calibration registers from 136 exactly as they were
            // read at the start.
            Assert.Equal(before, Rig.Regs(136, 4));
        }

        [Fact]
        public void InfoShowsTheUnitAndWritesAndOpensItsFile()
        {
            rig.Tab("tabPageInfo");
            Assert.Equal("THS-SIM-2A-V1", rig.Text("labelInfo_ModelName"));
            Assert.Equal("SIM-FW 1.0.4", rig.Text("labelInfo_FwVer"));
            Assert.Equal("5A3C", rig.Text("labelInfo_FwChkSum"));
            Assert.Equal("4, 1", rig.Text("labelVersionHwAsm"));
            Assert.Equal("Activated", rig.Text("labelInfo_DP"));
            Assert.Equal("-40 ~ 80", rig.Text("labelInfo_TM_Range"));
            Assert.Equal("45.00", rig.Text("labelInfo_T_H_Temperature"));
            Assert.Equal("12.000", rig.Text("labelInfo_DAC1_Curr"));
            Assert.Equal("4000~20000", rig.Text("labelInfo_OUT1_Range"));
            Assert.True(rig.Get<Label>("label110").Visible);

            string file = Path.Combine(Path.GetTempPath(), "ui01-info-" + Guid.NewGuid().ToString("N") + ".txt");
            Rig.ChooseFile(file);
            rig.Click("buttonInfo_Write");
            Assert.Contains("SIM-FW 1.0.4", File.ReadAllText(file));
            // Clearing the label first proves that the value shown afterwards was loaded from the
            // file and not left over.
            rig.Get<Label>("labelInfo_FwVer").Text = "";
            Rig.ChooseFile(file);
            rig.Click("buttonInfo_Open");
            Assert.Equal("SIM-FW 1.0.4", rig.Text("labelInfo_FwVer"));
            File.Delete(file);
        }

        [Fact]
        public void UnparsedCalibrationDateDisablesInfoFiles()
        {
            ushort[] saved = Rig.Regs(81, 5);
            try
            {
                // Overwrites register 81 onward with a value the Info tab cannot show as a
                // calibration date. The tab shows "xx" instead and disables both file buttons.
                Rig.SetRegs(81, 0x7878, 0, 0, 0, 0);
                rig.Tab("tabPageInfo");
                Assert.Equal("xx", rig.Text("labelInfo_RHCalDate"));
                Assert.False(rig.Get<Button>("buttonInfo_Write").Enabled);
                Assert.False(rig.Get<Button>("buttonInfo_Open").Enabled);
            }
            finally
            {
                Rig.SetRegs(81, saved);
            }
        }
    }
}
