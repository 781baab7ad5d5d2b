/*
 * Edits how a node value is shown: unit, range and decimal places of numbers, the texts of a
 * boolean's two states, and the state descriptions of a mode value. The page shown follows the
 * value's control type (as ValueDataConverter tells them apart). OK stores the settings on the
 * value's host through SetValueUnits; Cancel stores nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Node.Attributes;
using MelviLix.Services.Params;
using MelviLix.ValueTypes;

namespace MelviLix.Config.Forms
{
    public class ValueDataEditor : Form
    {
        private const string ControlBoolean = "NORSAVANTheme.Controls.Boolean, NORSAVANTheme";
        private const string ControlInteger = "NORSAVANTheme.Controls.Integer, NORSAVANTheme";
        private const string ControlDouble = "NORSAVANTheme.Controls.Double, NORSAVANTheme";
        private const string ControlMode = "NORSAVANTheme.Controls.Mode, NORSAVANTheme";

        private NodeValueData mValueData;

        private Label labelName;
        private TabControlWizard tabControl;
        private TabPage tabNumber;
        private TabPage tabBoolean;
        private TabPage tabMode;
        private Label labelUnit;
        private TextBox textBoxUnit;
        private Label labelMin;
        private TextBox textBoxMin;
        private Label labelMax;
        private TextBox textBoxMax;
        private Label labelDecimals;
        private NumericUpDown numericDecimals;
        private Label labelFalse;
        private TextBox textBoxFalse;
        private Label labelTrue;
        private TextBox textBoxTrue;
        private IndexedListBox listDescriptions;
        private TextBox textBoxDescription;
        private Button btnAddDescription;
        private Button btnChangeDescription;
        private Button btnRemoveDescription;
        private Panel pnlBottom;
        private Button btnOK;
        private Button btnCancel;

        public ValueDataEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the settings of <paramref name="valueData"/>, which OK stores on its host.
        /// </summary>
        public void ShowData(NodeValueData valueData)
        {
            mValueData = valueData;
            labelName.Text = (valueData.Host != null ? valueData.Host.Path + " - " : "") + valueData.DisplayName;

            textBoxUnit.Text = valueData.Unit ?? "";
            textBoxMin.Text = valueData.MinValue.ToString(CultureInfo.CurrentCulture);
            textBoxMax.Text = valueData.MaxValue.ToString(CultureInfo.CurrentCulture);
            numericDecimals.Value = Math.Max(numericDecimals.Minimum, Math.Min(numericDecimals.Maximum, valueData.DecimalPlaces));
            textBoxFalse.Text = valueData.TextFalse ?? "";
            textBoxTrue.Text = valueData.TextTrue ?? "";
            listDescriptions.Items.Clear();
            foreach (var description in valueData.Descriptions)
            {
                listDescriptions.Items.Add(description?.ToString() ?? "");
            }

            tabControl.TabPages.Clear();
            switch (valueData.Controls)
            {
                case ControlBoolean:
                    tabControl.TabPages.Add(tabBoolean);
                    break;
                case ControlMode:
                    tabControl.TabPages.Add(tabMode);
                    break;
                default:
                    // Numbers, and values of other types, which have a unit only.
                    tabControl.TabPages.Add(tabNumber);
                    bool number = valueData.Controls == ControlDouble || valueData.Controls == ControlInteger;
                    textBoxMin.Enabled = textBoxMax.Enabled = number;
                    numericDecimals.Enabled = valueData.Controls == ControlDouble;
                    break;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (mValueData == null)
            {
                Close();
                return;
            }

            if (!double.TryParse(textBoxMin.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double min) ||
                !double.TryParse(textBoxMax.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out double max))
            {
                MessageBox.Show(this, "Minimum and maximum must be numbers.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (min > max)
            {
                MessageBox.Show(this, "The minimum can not be greater than the maximum.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            var descriptions = new List<EnumItem>();
            for (int i = 0; i < listDescriptions.Items.Count; i++)
            {
                descriptions.Add(new EnumItem(i, (string)listDescriptions.Items[i]));
            }

            var parameters = new SetValueUnitsParams
            {
                objectName = mValueData.Host?.Path,
                valueName = mValueData.Name,
                Unit = textBoxUnit.Text,
                MinValue = min,
                MaxValue = max,
                DecimalPlaces = (int)numericDecimals.Value,
                TextFalse = textBoxFalse.Text,
                TextTrue = textBoxTrue.Text,
                Descriptions = descriptions
            };

            try
            {
                mValueData.Host.SetValueUnits(mValueData.Name, parameters);
                if (mValueData.Controls == ControlMode)
                {
                    // The state descriptions are a value setting of their own.
                    mValueData.Host.SetValueSetting(mValueData.Name, "Descriptions", descriptions);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error saving the value settings." + Environment.NewLine + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnAddDescription_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBoxDescription.Text))
            {
                return;
            }
            listDescriptions.Items.Add(textBoxDescription.Text.Trim());
            listDescriptions.SelectedIndex = listDescriptions.Items.Count - 1;
        }

        private void btnChangeDescription_Click(object sender, EventArgs e)
        {
            int index = listDescriptions.SelectedIndex;
            if (index < 0 || string.IsNullOrWhiteSpace(textBoxDescription.Text))
            {
                return;
            }
            listDescriptions.Items[index] = textBoxDescription.Text.Trim();
        }

        private void btnRemoveDescription_Click(object sender, EventArgs e)
        {
            // The index of each description is its state number, so the following ones move up.
            int index = listDescriptions.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            listDescriptions.Items.RemoveAt(index);
            listDescriptions.SelectedIndex = Math.Min(index, listDescriptions.Items.Count - 1);
        }

        private void listDescriptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listDescriptions.SelectedItem is string text)
            {
                textBoxDescription.Text = text;
            }
        }

        private static void AddRow(Control parent, Label label, Control edit, string text, int row)
        {
            label.AutoSize = true;
            label.Location = new System.Drawing.Point(10, 15 + row * 30);
            label.Text = text;
            edit.Location = new System.Drawing.Point(130, 12 + row * 30);
            edit.Size = new System.Drawing.Size(200, 20);
            parent.Controls.Add(label);
            parent.Controls.Add(edit);
        }

        private void InitializeComponent()
        {
            labelName = new Label();
            tabControl = new TabControlWizard();
            tabNumber = new TabPage();
            tabBoolean = new TabPage();
            tabMode = new TabPage();
            labelUnit = new Label();
            textBoxUnit = new TextBox();
            labelMin = new Label();
            textBoxMin = new TextBox();
            labelMax = new Label();
            textBoxMax = new TextBox();
            labelDecimals = new Label();
            numericDecimals = new NumericUpDown();
            labelFalse = new Label();
            textBoxFalse = new TextBox();
            labelTrue = new Label();
            textBoxTrue = new TextBox();
            listDescriptions = new IndexedListBox();
            textBoxDescription = new TextBox();
            btnAddDescription = new Button();
            btnChangeDescription = new Button();
            btnRemoveDescription = new Button();
            pnlBottom = new Panel();
            btnOK = new Button();
            btnCancel = new Button();
            tabControl.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // labelName
            // 
            labelName.AutoEllipsis = true;
            labelName.Dock = DockStyle.Top;
            labelName.Name = "labelName";
            labelName.Size = new System.Drawing.Size(360, 24);
            labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabNumber
            // 
            textBoxUnit.Name = "textBoxUnit";
            textBoxMin.Name = "textBoxMin";
            textBoxMax.Name = "textBoxMax";
            numericDecimals.Name = "numericDecimals";
            AddRow(tabNumber, labelUnit, textBoxUnit, "Unit", 0);
            AddRow(tabNumber, labelMin, textBoxMin, "Minimum", 1);
            AddRow(tabNumber, labelMax, textBoxMax, "Maximum", 2);
            numericDecimals.Minimum = 0;
            numericDecimals.Maximum = 10;
            AddRow(tabNumber, labelDecimals, numericDecimals, "Decimal places", 3);
            tabNumber.Name = "tabNumber";
            tabNumber.Text = "Number";
            tabNumber.UseVisualStyleBackColor = true;
            // 
            // tabBoolean
            // 
            textBoxFalse.Name = "textBoxFalse";
            textBoxTrue.Name = "textBoxTrue";
            AddRow(tabBoolean, labelFalse, textBoxFalse, "Text for false", 0);
            AddRow(tabBoolean, labelTrue, textBoxTrue, "Text for true", 1);
            tabBoolean.Name = "tabBoolean";
            tabBoolean.Text = "Boolean";
            tabBoolean.UseVisualStyleBackColor = true;
            // 
            // tabMode
            // 
            listDescriptions.DrawMode = DrawMode.OwnerDrawFixed;
            listDescriptions.ItemHeight = 13;
            listDescriptions.IntegralHeight = false;
            listDescriptions.Location = new System.Drawing.Point(10, 10);
            listDescriptions.Name = "listDescriptions";
            listDescriptions.Size = new System.Drawing.Size(220, 110);
            listDescriptions.SelectedIndexChanged += listDescriptions_SelectedIndexChanged;
            textBoxDescription.Location = new System.Drawing.Point(10, 126);
            textBoxDescription.Name = "textBoxDescription";
            textBoxDescription.Size = new System.Drawing.Size(220, 20);
            btnAddDescription.Location = new System.Drawing.Point(240, 10);
            btnAddDescription.Name = "btnAddDescription";
            btnAddDescription.Size = new System.Drawing.Size(90, 28);
            btnAddDescription.Text = "Add";
            btnAddDescription.UseVisualStyleBackColor = true;
            btnAddDescription.Click += btnAddDescription_Click;
            btnChangeDescription.Location = new System.Drawing.Point(240, 44);
            btnChangeDescription.Name = "btnChangeDescription";
            btnChangeDescription.Size = new System.Drawing.Size(90, 28);
            btnChangeDescription.Text = "Change";
            btnChangeDescription.UseVisualStyleBackColor = true;
            btnChangeDescription.Click += btnChangeDescription_Click;
            btnRemoveDescription.Location = new System.Drawing.Point(240, 78);
            btnRemoveDescription.Name = "btnRemoveDescription";
            btnRemoveDescription.Size = new System.Drawing.Size(90, 28);
            btnRemoveDescription.Text = "Remove";
            btnRemoveDescription.UseVisualStyleBackColor = true;
            btnRemoveDescription.Click += btnRemoveDescription_Click;
            tabMode.Controls.Add(listDescriptions);
            tabMode.Controls.Add(textBoxDescription);
            tabMode.Controls.Add(btnAddDescription);
            tabMode.Controls.Add(btnChangeDescription);
            tabMode.Controls.Add(btnRemoveDescription);
            tabMode.Name = "tabMode";
            tabMode.Text = "States";
            tabMode.UseVisualStyleBackColor = true;
            // 
            // tabControl
            // 
            tabControl.Controls.Add(tabNumber);
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            tabControl.TabIndex = 0;
            // 
            // btnOK
            // 
            btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOK.Location = new System.Drawing.Point(204, 9);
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
            btnCancel.Location = new System.Drawing.Point(285, 9);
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
            pnlBottom.Size = new System.Drawing.Size(360, 44);
            // 
            // ValueDataEditor
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(380, 290);
            Controls.Add(tabControl);
            Controls.Add(labelName);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ValueDataEditor";
            Padding = new Padding(10);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Value settings";
            tabControl.ResumeLayout(false);
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
