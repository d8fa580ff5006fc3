/*
 * Modal dialog that asks for one calibration reading: its captions come from slot 0 of the shared
 * Ctrl_Profile.ctrl arrays, and OK stores the parsed number in calInputValue[0] before closing.
 */
using System;
using System.Windows.Forms;

namespace UI01
{
    public partial class FormCalInput : Form
    {
        public FormCalInput()
        {
            InitializeComponent();
            labelGuide.Text = Ctrl_Profile.ctrl.calInputGuideQuantity[0];
            labelQuantity.Text = Ctrl_Profile.ctrl.calInputQuantity[0];
            labelUnit.Text = Ctrl_Profile.ctrl.calInputQuantityUnit[0];
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Unparsable text beeps and selects the text, leaving the dialog open.
            if (float.TryParse(textBoxValue.Text, out float value))
            {
                Ctrl_Profile.ctrl.calInputValue[0] = value;
                DialogResult = DialogResult.OK;
            }
            else
            {
                System.Media.SystemSounds.Beep.Play();
                textBoxValue.SelectAll();
            }
        }
    }
}
