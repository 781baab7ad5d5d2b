/*
 * Asks for the parameter values of a node function before it runs. Each parameter gets a row with
 * its name and type and a GenericValueEditor started on the value given in the list. OK converts
 * every row and writes the values back into that same list, in parameter order, and closes with
 * DialogResult.OK; a row whose text is no value of its type keeps the dialog open with the
 * converter's message. Cancel leaves the list as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Interfaces;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;

namespace MelviLix.Forms
{
    public class FunctionRunForm : Form
    {
        private readonly List<GenericValueEditor> mEditors = new List<GenericValueEditor>();
        private ParameterTypeInfo[] mParameters;
        private List<object> mValues;

        private TableLayoutPanel tableParameters;
        private Panel pnlBottom;
        private Button btnOK;
        private Button btnCancel;

        public FunctionRunForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The configuration and node whose function runs (both may be null); the editors of
        /// node-related parameter types get the node. <paramref name="values"/> holds one start
        /// value for each parameter and receives the values set.
        /// </summary>
        public void Init(IConfig config, NodeHost host, ParameterTypeInfo[] parameters, List<object> values)
        {
            mParameters = parameters ?? new ParameterTypeInfo[0];
            mValues = values ?? new List<object>();
            mEditors.Clear();

            tableParameters.SuspendLayout();
            tableParameters.Controls.Clear();
            tableParameters.RowStyles.Clear();
            tableParameters.RowCount = mParameters.Length + 1;

            for (int i = 0; i < mParameters.Length; i++)
            {
                var parameter = mParameters[i];
                object value = i < mValues.Count ? mValues[i] : null;
                Type type = (parameter.Type != null ? Type.GetType(parameter.Type) : null) ?? value?.GetType() ?? typeof(string);

                var label = new Label
                {
                    AutoSize = true,
                    Anchor = AnchorStyles.Left,
                    Text = parameter.Name + " (" + type.Name + ")"
                };

                var editor = new GenericValueEditor
                {
                    Anchor = AnchorStyles.Left | AnchorStyles.Right,
                    BorderStyle = BorderStyle.FixedSingle,
                    Host = host ?? config?.Configuration,
                    Height = 22,
                    TabIndex = i
                };
                editor.SetValue(value, type);
                mEditors.Add(editor);

                tableParameters.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
                tableParameters.Controls.Add(label, 0, i);
                tableParameters.Controls.Add(editor, 1, i);
            }

            tableParameters.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
            tableParameters.ResumeLayout(true);

            ClientSize = new Size(ClientSize.Width, Math.Min(600, 30 * mParameters.Length + Padding.Vertical + pnlBottom.Height + 20));
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < mEditors.Count; i++)
            {
                if (!mEditors[i].TryCommitText(out string error))
                {
                    MessageBox.Show(this, mParameters[i].Name + ": " + error, Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    mEditors[i].Focus();
                    return;
                }
            }

            for (int i = 0; i < mEditors.Count; i++)
            {
                if (i < mValues.Count)
                {
                    mValues[i] = mEditors[i].Value;
                }
                else
                {
                    mValues.Add(mEditors[i].Value);
                }
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            tableParameters = new TableLayoutPanel();
            pnlBottom = new Panel();
            btnOK = new Button();
            btnCancel = new Button();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // tableParameters
            // 
            tableParameters.AutoScroll = true;
            tableParameters.ColumnCount = 2;
            tableParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableParameters.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableParameters.Dock = DockStyle.Fill;
            tableParameters.Name = "tableParameters";
            tableParameters.TabIndex = 0;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new Point(284, 9);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 35);
            btnOK.TabIndex = 1;
            btnOK.Text = "Run";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(365, 9);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 35);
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
            pnlBottom.Size = new Size(440, 44);
            // 
            // FunctionRunForm
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new Size(460, 200);
            Controls.Add(tableParameters);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FunctionRunForm";
            Padding = new Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Function parameters";
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
