using System.Drawing;
using System.Windows.Forms;

namespace UI01
{
    partial class FormCalInput
    {
        private void InitializeComponent()
        {
            labelGuide = new Label();
            labelQuantity = new Label();
            textBoxValue = new TextBox();
            labelUnit = new Label();
            buttonOK = new Button();
            buttonCancel = new Button();
            labelGuide.Bounds = new Rectangle(12, 12, 360, 30);
            labelQuantity.Bounds = new Rectangle(12, 54, 165, 20);
            textBoxValue.Bounds = new Rectangle(180, 51, 120, 20);
            labelUnit.Bounds = new Rectangle(306, 54, 66, 20);
            buttonOK.Location = new Point(216, 88);
            buttonOK.Text = "OK";
            buttonOK.Click += buttonOK_Click;
            buttonCancel.Location = new Point(297, 88);
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            ClientSize = new Size(384, 123);
            Controls.AddRange(new Control[] { labelGuide, labelQuantity, textBoxValue, labelUnit, buttonOK, buttonCancel });
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Calibration";
        }

        private Label labelGuide, labelQuantity, labelUnit;
        private TextBox textBoxValue;
        private Button buttonOK, buttonCancel;
    }
}
