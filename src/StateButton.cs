/*
 * A button that cycles through a list of captions on each click. Index 0 shows the normal idle
 * look, and any other index shows light green. The setters keep the index inside the caption list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TE.Controls
{
    /// <summary>A click steps the state, then raises Click.</summary>
    public class StateButton : Button
    {
        private string[] stateText = { "Off", "On" };
        private int stateIndex;

        public string[] StateText
        {
            get { return stateText; }
            set
            {
                // A null or empty list falls back to Off/On, and the index is reapplied so it
                // stays in range and the caption refreshes.
                stateText = value?.Length > 0 ? value : new[] { "Off", "On" };
                StateIndex = stateIndex;
            }
        }

        public int StateIndex
        {
            get { return stateIndex; }
            set
            {
                // Out-of-range values reset to 0.
                stateIndex = value >= 0 && value < stateText.Length ? value : 0;
                Text = stateText[stateIndex];
                BackColor = stateIndex == 0 ? SystemColors.Control : Color.LightGreen;
                UseVisualStyleBackColor = stateIndex == 0;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ActiveState
        {
            get { return stateIndex == 1; }
            set { StateIndex = value ? 1 : 0; }
        }

        public void SetStateActive() => StateIndex = 1;
        public void SetStateIdle() => StateIndex = 0;

        protected override void OnClick(EventArgs e)
        {
            // Click handlers therefore see the new StateIndex; after the last caption it wraps to
            // 0.
            StateIndex = (stateIndex + 1) % stateText.Length;
            base.OnClick(e);
        }
    }
}
