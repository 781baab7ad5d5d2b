/*
 * Date and time picker with a check box in front, hosted by ToolStripDateTimePicker in the log
 * panels: when checked, the log shows the messages up to the picked day and time; unchecked, the
 * picker is disabled and no time limit applies. Checked and Value raise their own change events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Log
{
    public class CheckedDayTime : UserControl
    {
        private readonly CheckBox checkBox;
        private readonly DateTimePicker picker;

        public event EventHandler CheckedChanged;
        public event EventHandler ValueChanged;

        public CheckedDayTime()
        {
            checkBox = new CheckBox
            {
                AutoSize = false,
                Dock = DockStyle.Left,
                Width = 18,
                BackColor = Color.Transparent
            };
            picker = new DateTimePicker
            {
                Dock = DockStyle.Fill,
                Format = DateTimePickerFormat.Custom,
                CustomFormat = "dd.MM.yyyy HH:mm:ss",
                Enabled = false,
                Value = DateTime.Now
            };

            Controls.Add(picker);
            Controls.Add(checkBox);

            checkBox.CheckedChanged += CheckBox_CheckedChanged;
            picker.ValueChanged += Picker_ValueChanged;

            BackColor = Color.Transparent;
            Size = new Size(180, 22);
            MinimumSize = Size;
        }

        /// <summary>
        /// True when the picked time limits the log.
        /// </summary>
        public bool Checked
        {
            get => checkBox.Checked;
            set => checkBox.Checked = value;
        }

        /// <summary>
        /// The picked day and time.
        /// </summary>
        public DateTime Value
        {
            get => picker.Value;
            set => picker.Value = value;
        }

        public string CustomFormat
        {
            get => picker.CustomFormat;
            set => picker.CustomFormat = value;
        }

        private void CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            picker.Enabled = checkBox.Checked;
            CheckedChanged?.Invoke(this, e);
        }

        private void Picker_ValueChanged(object sender, EventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
    }
}
