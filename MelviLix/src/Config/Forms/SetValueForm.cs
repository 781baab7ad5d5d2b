/*
 * Asks for one value of the type of the value it is shown with (ShowValue). The value is edited in
 * a GenericValueEditor; OK converts the typed text and closes with DialogResult.OK, leaving the new
 * value in Value. A text that is no value of the type keeps the dialog open with the converter's
 * message.
 */
using System;
using System.Windows.Forms;
using MelviLix.Config.Controls;

namespace MelviLix.Config.Forms
{
    public class SetValueForm : Form
    {
        private Label labelValue;
        private GenericValueEditor valueEditor;
        private Panel pnlBottom;
        private Button btnOK;
        private Button btnCancel;

        public SetValueForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The value set in the dialog; after Cancel it is the value shown.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// Shows the value to start from; its type is the type of the new value (text for null).
        /// </summary>
        public void ShowValue(object value)
        {
            Value = value;
            valueEditor.SetValue(value, value?.GetType() ?? typeof(string));
            labelValue.Text = "Value (" + valueEditor.ValueType.Name + ")";
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!valueEditor.TryCommitText(out string error))
            {
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            Value = valueEditor.Value;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void SetValueForm_Shown(object sender, EventArgs e)
        {
            valueEditor.Focus();
        }

        private void InitializeComponent()
        {
            labelValue = new Label();
            valueEditor = new GenericValueEditor();
            pnlBottom = new Panel();
            btnOK = new Button();
            btnCancel = new Button();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // labelValue
            // 
            labelValue.AutoSize = true;
            labelValue.Location = new System.Drawing.Point(10, 14);
            labelValue.Name = "labelValue";
            labelValue.Text = "Value";
            // 
            // valueEditor
            // 
            valueEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            valueEditor.BorderStyle = BorderStyle.FixedSingle;
            valueEditor.Location = new System.Drawing.Point(10, 34);
            valueEditor.Name = "valueEditor";
            valueEditor.Size = new System.Drawing.Size(334, 22);
            valueEditor.TabIndex = 0;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(178, 9);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 35);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(259, 9);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 35);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(btnOK);
            pnlBottom.Controls.Add(btnCancel);
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new System.Drawing.Size(334, 44);
            // 
            // SetValueForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(354, 120);
            Controls.Add(valueEditor);
            Controls.Add(labelValue);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SetValueForm";
            Padding = new Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Set value";
            Shown += SetValueForm_Shown;
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
