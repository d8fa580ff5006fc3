using System.Drawing;
using System.Windows.Forms;

namespace UI01
{
    partial class FormInterface
    {
        private void InitializeComponent()
        {
            labelCaptions = new Label();
            comboBoxPortName = new ComboBox();
            comboBoxBaudRate = new ComboBox();
            comboBoxFrameType = new ComboBox();
            numericUpDownStation = new NumericUpDown();
            checkBoxOutput1 = new CheckBox();
            checkBoxOutput2 = new CheckBox();
            checkBoxRS485 = new CheckBox();
            buttonOK = new Button();
            buttonCancel = new Button();
            labelCaptions.Bounds = new Rectangle(12, 15, 80, 105);
            labelCaptions.Text = "Port\n\nBaud rate\n\nFrame type\n\nStation";
            comboBoxPortName.Bounds = new Rectangle(100, 12, 160, 21);
            comboBoxBaudRate.Bounds = new Rectangle(100, 39, 160, 21);
            comboBoxBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxBaudRate.Items.AddRange(new object[] { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" });
            comboBoxFrameType.Bounds = new Rectangle(100, 66, 160, 21);
            comboBoxFrameType.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFrameType.Items.AddRange(new object[] { "8N1", "8N2", "8E1", "8E2", "8O1", "8O2" });
            numericUpDownStation.Bounds = new Rectangle(100, 93, 160, 20);
            numericUpDownStation.Minimum = 1;
            numericUpDownStation.Maximum = 247;
            checkBoxOutput1.Bounds = new Rectangle(12, 125, 85, 20);
            checkBoxOutput1.Text = "Output 1";
            checkBoxOutput2.Bounds = new Rectangle(100, 125, 85, 20);
            checkBoxOutput2.Text = "Output 2";
            checkBoxRS485.Bounds = new Rectangle(188, 125, 80, 20);
            checkBoxRS485.Text = "RS-485";
            buttonOK.Location = new Point(104, 156);
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Location = new Point(185, 156);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(272, 191);
            Controls.AddRange(new Control[] {
            labelCaptions, comboBoxPortName, comboBoxBaudRate, comboBoxFrameType, numericUpDownStation,
            checkBoxOutput1, checkBoxOutput2, checkBoxRS485, buttonOK, buttonCancel});
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Interface";
        }

        private Label labelCaptions;
        private ComboBox comboBoxPortName, comboBoxBaudRate, comboBoxFrameType;
        private NumericUpDown numericUpDownStation;
        private CheckBox checkBoxOutput1, checkBoxOutput2, checkBoxRS485;
        private Button buttonOK, buttonCancel;
    }
}
