/*
 * Builds the single FormMain that all device tests share and opens its port through the Config
 * dialog, the way a user would. It gives tests reflection access to the form's private controls,
 * fields and handlers. Modal dialogs are answered by a UI timer armed before the click that opens
 * them. Pump keeps the message loop turning so the form's own timers can tick. The register
 * helpers go through Modbus_Poll.modbus to the current target station and fail the test when the
 * unit does not acknowledge.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace UI01.Tests
{
    /// <summary>
    /// One main window for every test, connected to the device stand-in through the Config
    /// dialog as a user does it. Private members of the forms are reached by reflection.
    /// </summary>
    public class Rig : IDisposable
    {
        public const string Port = "/tmp/ui01-tty0";
        public FormMain Form;
        /// <summary>
        /// Captured right after the Config dialog closes, before any test can change the status,
        /// title or menu text.
        /// </summary>
        public string ConfigStatus, ConfigTitle, ConfigMenu;

        public Rig()
        {
            Form = new FormMain();
            Form.Show();
            // Armed before the menu click, because the Interface dialog is modal; the timer
            // answers it from inside the dialog's own message loop.
            Answer("FormInterface", d => { Get<ComboBox>(d, "comboBoxPortName").Text = Port; Click(d, "buttonOK"); });
            Call("configToolStripMenuItem_Click", null, null);
            ConfigStatus = Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text;
            ConfigTitle = Form.Text;
            ConfigMenu = Get<ToolStripMenuItem>("openToolStripMenuItem").Text;
        }

        public void Dispose()
        {
            Modbus_Poll.modbus.Close();
            Form.Dispose();
        }

        public static T Get<T>(object owner, string name)
        {
            Type type = owner.GetType();
            // Walks up the base types, because GetField with these flags does not return private
            // fields declared on a base class.
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
            {
                type = type.BaseType;
            }
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public T Get<T>(string name)
        {
            return Get<T>(Form, name);
        }

        public string Text(string name)
        {
            return Get<Control>(name).Text;
        }

        public string Status
        {
            get { return Get<ToolStripStatusLabel>("toolStripStatusLabelStatus").Text; }
        }

        public object Call(string name, params object[] args)
        {
            return typeof(FormMain).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args);
        }

        public static void Click(object owner, string button)
        {
            Get<Button>(owner, button).PerformClick();
        }

        public void Click(string button)
        {
            Click(Form, button);
        }

        public void Tab(string page)
        {
            TabControl tabs = Get<TabControl>("tabControlMain");
            // Selecting the tab that is already selected raises no change, so InitSelectedTab is
            // called directly. This makes every Tab call set the page up again.
            if (tabs.SelectedTab.Name == page)
            {
                Call("InitSelectedTab", page);
            }
            tabs.SelectedTab = tabs.TabPages[page];
        }

        /// <summary>
        /// Acts on the next dialog whose class is named typeName once it shows, from a timer of
        /// the UI thread: Mono's message box is a MessageBoxForm, its file dialogs a DialogForm.
        /// </summary>
        public static void Answer(string typeName, Action<Form> act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms whose class name matches typeName count.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == typeName);
                if (dialog != null)
                {
                    // Stops before acting, so the handler runs only once even if act opens a
                    // nested modal loop in which the timer could tick again.
                    timer.Stop();
                    act(dialog);
                }
            };
            timer.Start();
        }

        public static void PressButton(Form dialog, string text)
        {
            dialog.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        /// <summary>Types a reference value into the next calibration dialog and presses OK.</summary>
        public static void TypeReference(string text)
        {
            Answer("FormCalInput", d => { Get<TextBox>(d, "textBoxValue").Text = text; Click(d, "buttonOK"); });
        }

        /// <summary>Gives the next file dialog a file name and accepts it.</summary>
        public static void ChooseFile(string path)
        {
            Answer("DialogForm", d =>
            {
                // The DialogForm holds the file dialog in its private owner field, and that
                // dialog's name box and open/save button are private too.
                object fileDialog = Get<object>(d, "owner");
                Get<ComboBox>(fileDialog, "fileNameComboBox").Text = path;
                Get<Button>(fileDialog, "openSaveButton").PerformClick();
            });
        }

        public static void Pump(int ms)
        {
            // Calls DoEvents every 10 ms until ms milliseconds have passed, so timers and dialogs
            // run on this thread.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static ushort[] Regs(ushort addr, ushort count)
        {
            ushort[] buf = new ushort[count];
            Assert.True(Modbus_Poll.modbus.ReadUInt16(Ctrl_Profile.ctrl.unitTargetStationID, addr, count, ref buf));
            return buf;
        }

        public static float Float(ushort addr)
        {
            float v = 0;
            Assert.True(Modbus_Poll.modbus.ReadSingleFloat(Ctrl_Profile.ctrl.unitTargetStationID, addr, ref v));
            return v;
        }

        public static void SetRegs(ushort addr, params ushort[] data)
        {
            // Writes all of data starting at addr. A char such as 'A' converts to ushort on the
            // way in.
            Assert.True(Modbus_Poll.modbus.WriteUInt16(Ctrl_Profile.ctrl.unitTargetStationID, addr, (ushort)data.Length, data));
        }
    }

    /// <summary>
    /// Every class marked Collection("device") shares one Rig, and xUnit runs those classes one
    /// after another, so tests never use the port at the same time. xUnit disposes the Rig after
    /// the last of them, which closes the port.
    /// </summary>
    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<Rig>
    {
    }
}
