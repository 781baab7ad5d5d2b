/*
 * Grid column and cell for values of any type. The cell keeps the value itself (double, bool,
 * enum, colour, ...), shows it as its type's converter writes it, with a painted preview where the
 * type's editor paints values, and edits it with a GenericValueEditor of the value's type. The
 * edited value goes back into the cell with its own type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using MelviLix.Config.Controls;

namespace MelviLix.Config.Helpers
{
    public class GenericColumn : DataGridViewColumn
    {
        public GenericColumn() : base(new GenericCell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get => base.CellTemplate;
            set
            {
                if (value != null && !(value is GenericCell))
                {
                    throw new InvalidCastException("The cell template of a GenericColumn must be a GenericCell.");
                }
                base.CellTemplate = value;
            }
        }
    }

    /// <summary>
    /// Derives from DataGridViewCell itself: a text box cell would put its own text box editing
    /// control in place of the GenericValueEditor on some runtimes (Mono).
    /// </summary>
    public class GenericCell : DataGridViewCell
    {
        /// <summary>
        /// Type of the value; when not set the type of the current value is used (string for
        /// null).
        /// </summary>
        public Type ValueTypeOfValue { get; set; }

        public override Type EditType => typeof(GenericValueEditor);

        public override bool KeyEntersEditMode(KeyEventArgs e)
        {
            // Printable keys and F2 start editing, as in a text box cell.
            return e.KeyCode == Keys.F2 || !e.Control && !e.Alt && (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.Z || e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.Divide || e.KeyCode == Keys.Space || e.KeyCode >= Keys.OemSemicolon && e.KeyCode <= Keys.OemBackslash);
        }

        public override Type FormattedValueType => typeof(string);

        public override Type ValueType
        {
            get => ValueTypeOfValue ?? Value?.GetType() ?? typeof(object);
            set => ValueTypeOfValue = value == typeof(object) ? null : value;
        }

        public override object DefaultNewRowValue => null;

        public override object Clone()
        {
            var cell = (GenericCell)base.Clone();
            cell.ValueTypeOfValue = ValueTypeOfValue;
            return cell;
        }

        private Type EditedType => ValueTypeOfValue ?? GetValue(RowIndex)?.GetType() ?? typeof(string);

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            if (DataGridView.EditingControl is GenericValueEditor editor)
            {
                editor.EditingControlDataGridView = DataGridView;
                editor.EditingControlRowIndex = rowIndex;
                editor.EditingControlValueChanged = false;
                editor.Instance = OwningRow?.Tag;
                editor.SetValue(GetValue(rowIndex), EditedType);
                editor.EditingControlFormattedValue = initialFormattedValue as string ?? editor.GetValueAsText(editor.Value);
            }
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            if (DataGridView != null && DataGridView.EditingControl is GenericValueEditor editor && DataGridView.CurrentCell == this)
            {
                // The editor holds the value with its type, also one picked in a drop-down or dialog
                // that has no text form.
                if (!editor.TryCommitText(out string error))
                {
                    throw new FormatException(error);
                }
                return editor.Value;
            }

            return GenericValueEditor.TextToValue(formattedValue as string, EditedType);
        }

        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            return GenericValueEditor.ValueToText(value);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            var borders = BorderWidths(advancedBorderStyle);
            var bounds = new Rectangle(cellBounds.X + borders.Left, cellBounds.Y + borders.Top, cellBounds.Width - borders.Left - borders.Right, cellBounds.Height - borders.Top - borders.Bottom);
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            bool selected = (cellState & DataGridViewElementStates.Selected) != 0 && (paintParts & DataGridViewPaintParts.SelectionBackground) != 0;
            if ((paintParts & DataGridViewPaintParts.Background) != 0 || selected)
            {
                using (var brush = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                {
                    graphics.FillRectangle(brush, bounds);
                }
            }

            if ((paintParts & DataGridViewPaintParts.ContentForeground) == 0)
            {
                return;
            }

            var content = new Rectangle(bounds.X + cellStyle.Padding.Left, bounds.Y + cellStyle.Padding.Top, bounds.Width - cellStyle.Padding.Horizontal, bounds.Height - cellStyle.Padding.Vertical);
            var editor = GetPaintingEditor(value);
            if (editor != null)
            {
                // A preview box of 20 pixels with 2 pixels of margin goes ahead of the text.
                var box = new Rectangle(content.X + 2, content.Y + 2, 20, Math.Max(1, content.Height - 5));
                editor.PaintValue(value, graphics, box);
                graphics.DrawRectangle(SystemPens.WindowText, box);
                content.X += 24;
                content.Width -= 24;
            }

            var text = formattedValue as string;
            if (!string.IsNullOrEmpty(text) && content.Width > 0)
            {
                var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
                if (cellStyle.Alignment == DataGridViewContentAlignment.MiddleRight || cellStyle.Alignment == DataGridViewContentAlignment.TopRight || cellStyle.Alignment == DataGridViewContentAlignment.BottomRight)
                {
                    flags |= TextFormatFlags.Right;
                }
                TextRenderer.DrawText(graphics, text, cellStyle.Font, content, selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor, flags);
            }
        }

        private static UITypeEditor GetPaintingEditor(object value)
        {
            if (value == null || value is string)
            {
                return null;
            }

            try
            {
                var editor = TypeDescriptor.GetEditor(value.GetType(), typeof(UITypeEditor)) as UITypeEditor;
                return editor != null && editor.GetPaintValueSupported() ? editor : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
