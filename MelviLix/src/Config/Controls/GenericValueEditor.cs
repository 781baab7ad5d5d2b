/*
 * Edits one value of any type in a single row: a text box whose text is converted through the
 * type's TypeConverter, an EditorButton that opens the type's UITypeEditor (a drop-down or a dialog),
 * and, when that editor can paint values, a PreviewControl left of the text. A type without its own
 * editor whose converter offers standard values (bool, enums) gets a StandardValuesUIEditor
 * drop-down. It serves as a control of its own (dialogs) and as the editing control of GenericCell.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using MelviLix.Node.Common;
using MelviLix.Object.Namespace;

namespace MelviLix.Config.Controls
{
    public class GenericValueEditor : UserControl, IDataGridViewEditingControl
    {
        private readonly TextBox textBox;
        private readonly EditorButton button;
        private readonly PreviewControl preview;
        private readonly EditorService service;

        private object mValue;
        private Type mValueType = typeof(string);
        private TypeConverter converter;
        private bool mShowPreviewOnly;
        private bool textChanged;
        private bool settingText;

        /// <summary>
        /// True when <see cref="Editor"/> paints values; the preview box and the drop-down list then
        /// show the painted value.
        /// </summary>
        internal bool paintValueSupported;

        public GenericValueEditor()
        {
            service = new EditorService(this);

            textBox = new TextBox
            {
                BorderStyle = BorderStyle.None,
                Dock = DockStyle.Fill
            };
            textBox.TextChanged += TextBox_TextChanged;
            textBox.KeyDown += TextBox_KeyDown;
            textBox.Leave += TextBox_Leave;

            button = new EditorButton
            {
                Dock = DockStyle.Right,
                Width = SystemInformation.VerticalScrollBarWidth,
                Visible = false
            };
            button.Click += Button_Click;

            preview = new PreviewControl(this)
            {
                Dock = DockStyle.Left,
                Width = 22,
                Visible = false
            };
            preview.Click += Button_Click;

            Controls.Add(textBox);
            Controls.Add(preview);
            Controls.Add(button);

            BackColor = SystemColors.Window;
            Height = textBox.PreferredHeight + 2;
            SetValueType(typeof(string));
        }

        /// <summary>
        /// Raised when the value changes through the text, the drop-down or the editor dialog.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// The node whose value is edited; editors derived from EditorBase receive it.
        /// </summary>
        public NodeHost Host { get; set; }

        /// <summary>
        /// The object handed to the editors as ITypeDescriptorContext.Instance.
        /// </summary>
        public object Instance { get; set; }

        /// <summary>
        /// The editor of the value type (or the standard values drop-down); null when the value can
        /// be typed only.
        /// </summary>
        public UITypeEditor Editor { get; private set; }

        public TypeConverter Converter => converter;

        public Type ValueType => mValueType;

        /// <summary>
        /// Shows the painted value only, without its text (e.g. colours); only meaningful when the
        /// editor paints values.
        /// </summary>
        public bool ShowPreviewOnly
        {
            get => mShowPreviewOnly;
            set
            {
                mShowPreviewOnly = value;
                UpdateLayoutMode();
            }
        }

        /// <summary>
        /// The edited value. Setting it keeps the current value type unless none was set for a
        /// non-null value, which then takes the value's own type.
        /// </summary>
        public object Value
        {
            get => mValue;
            set
            {
                if (value != null && (mValueType == null || mValueType == typeof(string) && !(value is string)))
                {
                    SetValueType(value.GetType());
                }
                mValue = value;
                ShowText();
            }
        }

        /// <summary>
        /// Sets the type of the edited value, which selects the converter, the editor and the
        /// preview.
        /// </summary>
        public void SetValueType(Type type)
        {
            mValueType = type ?? typeof(string);
            converter = TypeDescriptor.GetConverter(mValueType);
            Editor = FindEditor(mValueType);
            if (Editor == null && converter != null && converter.GetStandardValuesSupported(service))
            {
                Editor = new StandardValuesUIEditor(this);
            }

            paintValueSupported = Editor != null && Editor.GetPaintValueSupported(service);
            var style = Editor?.GetEditStyle(service) ?? UITypeEditorEditStyle.None;
            button.Visible = style != UITypeEditorEditStyle.None;
            button.IsDialog = style == UITypeEditorEditStyle.Modal;
            textBox.ReadOnly = !CanEditText();
            UpdateLayoutMode();
        }

        /// <summary>
        /// Sets type and value at once, e.g. for a grid cell or a function parameter.
        /// </summary>
        public void SetValue(object value, Type type)
        {
            SetValueType(type ?? value?.GetType());
            mValue = value;
            ShowText();
        }

        /// <summary>
        /// The converter's standard values of the value type; empty when it has none.
        /// </summary>
        public ICollection GetStandardValues()
        {
            if (converter != null && converter.GetStandardValuesSupported(service))
            {
                var values = converter.GetStandardValues(service);
                if (values != null)
                {
                    return values;
                }
            }

            return new object[0];
        }

        /// <summary>
        /// The text shown for a value, as the value type's converter writes it.
        /// </summary>
        public string GetValueAsText(object value)
        {
            return ValueToText(value, converter);
        }

        /// <summary>
        /// Converts the typed text to the value type. Returns false with the converter's message
        /// when the text is not a value of that type; the value is then unchanged.
        /// </summary>
        public bool TryCommitText(out string error)
        {
            error = null;
            if (!textChanged || textBox.ReadOnly)
            {
                return true;
            }

            try
            {
                var newValue = TextToValue(textBox.Text, mValueType, converter, service);
                textChanged = false;
                ChangeValue(newValue);
                return true;
            }
            catch (Exception ex)
            {
                error = "'" + textBox.Text + "' is not a valid value of type " + mValueType.Name + ": " + (ex.InnerException ?? ex).Message;
                return false;
            }
        }

        /// <summary>
        /// Opens the value type's editor (drop-down or dialog) on the current value.
        /// </summary>
        public void OpenEditor()
        {
            if (Editor == null)
            {
                return;
            }

            if (!TryCommitText(out string error))
            {
                MessageBox.Show(FindForm(), error, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (Editor is Editors.EditorBase editorBase)
            {
                editorBase.Host = Host;
            }

            var oldValue = mValue;
            var newValue = Editor.EditValue(service, service, oldValue);
            // Editors of reference types may change the value in place and hand back the same
            // object, so that counts as a change too.
            if (!Equals(newValue, oldValue) || newValue != null && !(newValue is string) && !newValue.GetType().IsValueType)
            {
                ChangeValue(newValue);
            }
        }

        public static string ValueToText(object value, TypeConverter converter = null)
        {
            if (value == null)
            {
                return string.Empty;
            }

            converter = converter != null && converter.CanConvertTo(typeof(string)) ? converter : TypeDescriptor.GetConverter(value.GetType());
            try
            {
                return converter.ConvertToString(null, CultureInfo.CurrentCulture, value);
            }
            catch (Exception)
            {
                return value.ToString();
            }
        }

        public static object TextToValue(string text, Type type, TypeConverter converter = null, ITypeDescriptorContext context = null)
        {
            type = type ?? typeof(string);
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null && string.IsNullOrEmpty(text))
            {
                return null;
            }

            converter = converter ?? TypeDescriptor.GetConverter(type);
            return converter.ConvertFromString(context, CultureInfo.CurrentCulture, text);
        }

        private static UITypeEditor FindEditor(Type type)
        {
            // As for settings (SettingInfoInfo.GetEditor): the project's EditorAttribute on the type
            // wins, then the framework's editor of the type.
            var attributes = type.GetCustomAttributes(typeof(MelviLix.Object.Attributes.EditorAttribute), true);
            if (attributes.Length > 0)
            {
                if (Reflector.CreateInstance(((MelviLix.Object.Attributes.EditorAttribute)attributes[0]).Type) is UITypeEditor own)
                {
                    return own;
                }
            }

            if (type == typeof(string) || type == typeof(object))
            {
                return null;
            }

            return TypeDescriptor.GetEditor(type, typeof(UITypeEditor)) as UITypeEditor;
        }

        private bool CanEditText()
        {
            if (mValueType == typeof(string) || mValueType == typeof(object))
            {
                return true;
            }

            if (converter == null || !converter.CanConvertFrom(service, typeof(string)))
            {
                return false;
            }

            // A closed list of standard values (enums, bool) is picked from the drop-down.
            return !(converter.GetStandardValuesSupported(service) && converter.GetStandardValuesExclusive(service));
        }

        private void UpdateLayoutMode()
        {
            bool previewOnly = paintValueSupported && mShowPreviewOnly;
            preview.Visible = paintValueSupported;
            preview.Dock = previewOnly ? DockStyle.Fill : DockStyle.Left;
            textBox.Visible = !previewOnly;
            preview.Invalidate();
        }

        private void ChangeValue(object newValue)
        {
            mValue = newValue;
            ShowText();
            ValueChanged?.Invoke(this, EventArgs.Empty);
            NotifyGrid();
        }

        private void ShowText()
        {
            settingText = true;
            try
            {
                textBox.Text = GetValueAsText(mValue);
                textChanged = false;
            }
            finally
            {
                settingText = false;
            }
            preview.Invalidate();
        }

        private void NotifyGrid()
        {
            if (EditingControlDataGridView != null)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        /// <summary>
        /// Hands typed text to the grid as a finished edit. Typing alone does not mark the cell
        /// dirty, so a value is not stored for every keystroke.
        /// </summary>
        private void PushTypedText()
        {
            if (textChanged && EditingControlDataGridView != null)
            {
                EditingControlValueChanged = true;
                EditingControlDataGridView.NotifyCurrentCellDirty(true);
            }
        }

        private void TextBox_TextChanged(object sender, EventArgs e)
        {
            if (!settingText)
            {
                textChanged = true;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && EditingControlDataGridView == null)
            {
                if (TryCommitText(out string error))
                {
                    e.SuppressKeyPress = true;
                }
                else
                {
                    MessageBox.Show(FindForm(), error, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            else if (e.KeyCode == Keys.Down && e.Alt)
            {
                e.Handled = true;
                OpenEditor();
            }
        }

        private void TextBox_Leave(object sender, EventArgs e)
        {
            if (EditingControlDataGridView != null)
            {
                PushTypedText();
            }
            else
            {
                // Outside a grid the text is converted when the box is left; a text that is not a
                // value of the type stays in the box until it is corrected (TryCommitText tells).
                TryCommitText(out _);
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            OpenEditor();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            textBox.Enabled = button.Enabled = preview.Enabled = Enabled;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            textBox.Font = Font;
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            textBox.BackColor = BackColor;
            preview.Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (textBox.Visible)
            {
                textBox.Focus();
            }
        }

        #region IDataGridViewEditingControl

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get => textBox.Text;
            set
            {
                settingText = true;
                try
                {
                    textBox.Text = value as string ?? string.Empty;
                }
                finally
                {
                    settingText = false;
                }
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public Cursor EditingPanelCursor => Cursors.Default;

        public bool RepositionEditingControlOnValueChange => false;

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
            ForeColor = textBox.ForeColor = dataGridViewCellStyle.ForeColor;
            var back = dataGridViewCellStyle.BackColor;
            BackColor = back.A < 255 ? SystemColors.Window : back;
        }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.Delete:
                case Keys.Back:
                    return textBox.Visible && !textBox.ReadOnly;
                case Keys.Down:
                    if ((keyData & Keys.Alt) == Keys.Alt)
                    {
                        return true;
                    }
                    break;
            }

            // The grid takes the key (Tab, Enter, arrows) and may end the edit: the typed text is
            // handed over first.
            PushTypedText();
            return !dataGridViewWantsInputKey;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            textChanged = false;
            if (selectAll)
            {
                textBox.SelectAll();
            }
            else
            {
                textBox.SelectionStart = textBox.Text.Length;
            }
        }

        #endregion

        /// <summary>
        /// Context, service provider and editor service handed to the editors: drop-downs open below
        /// this control, dialogs are modal to its form.
        /// </summary>
        private class EditorService : ITypeDescriptorContext, IWindowsFormsEditorService
        {
            private readonly GenericValueEditor owner;
            private ToolStripDropDown dropDown;

            public EditorService(GenericValueEditor owner)
            {
                this.owner = owner;
            }

            public IContainer Container => null;

            public object Instance => owner.Instance ?? owner;

            public PropertyDescriptor PropertyDescriptor => null;

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IWindowsFormsEditorService) || serviceType == typeof(ITypeDescriptorContext))
                {
                    return this;
                }

                return null;
            }

            public bool OnComponentChanging()
            {
                return true;
            }

            public void OnComponentChanged()
            {
            }

            public void CloseDropDown()
            {
                dropDown?.Close();
            }

            public void DropDownControl(Control control)
            {
                if (control == null)
                {
                    return;
                }

                var host = new ToolStripControlHost(control)
                {
                    AutoSize = false,
                    Margin = Padding.Empty,
                    Padding = Padding.Empty,
                    Size = control.Size
                };
                dropDown = new ToolStripDropDown
                {
                    AutoSize = true,
                    Padding = Padding.Empty
                };
                dropDown.Items.Add(host);
                bool closed = false;
                dropDown.Closed += (s, e) => closed = true;
                dropDown.Show(owner, new Point(0, owner.Height));
                control.Focus();

                // Blocks like a modal drop-down until the control closes it (CloseDropDown) or the
                // user clicks elsewhere.
                while (!closed && dropDown.Visible)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(5);
                }

                // The control belongs to its editor, which may show it again: it is taken out of
                // the drop-down before that is disposed, and the host is not disposed with it.
                dropDown.Items.Remove(host);
                control.Parent = null;
                dropDown.Dispose();
                dropDown = null;
            }

            public DialogResult ShowDialog(Form dialog)
            {
                return dialog.ShowDialog(owner.FindForm());
            }
        }
    }
}
