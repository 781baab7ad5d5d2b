/*
 * Lists values of a node and its subnodes in a grid and writes edits back to each value's node
 * host. Each row keeps its NodeValueData in the row Tag, and the event handlers read it from
 * there. ShowNodeValues and ShowCustomValues fill the grid through AddRows. Edits to the Template
 * and Value columns reach the host through dgvObjects_CellValueChanged. Any code that sets a cell
 * itself detaches that handler first, so the change is not written back again. Context menu and
 * cell click actions apply to all selected rows and then re-read each row from its host with
 * UpdateValueData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelviLix;
using MelviLix.Config.Helpers;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using MelviLix.References;
using MelviLix.Services.Params;
using MelviLix.Config.Controls;
using MelviLix.Config.Media;

namespace MelviLix.Config.Forms
{
    public partial class ValueSettingPanel : UserControl
    {

        /// <summary>
        /// Set by each Show call. AddRows and UpdateValueData resolve image names under its
        /// MainNode, and Value edits are written through its Config.
        /// </summary>
        public NodeHost Host = null;
        /// <summary>
        /// True when ShowNodeValues was called with all set to false; that call also hides the Path
        /// column.
        /// </summary>
        public bool mFilter = false;
        public string SelectedType { get; set; }
        public int NumberOfselected { get; set; }
        private bool mValueMode = false;
        public bool ValueMode { get { return mValueMode; } set { mValueMode = value; } }

        public ValueSettingPanel()
        {
            InitializeComponent();
            // Columns come only from the designer; AddRows builds every cell by hand in designer
            // column order.
            dgvObjects.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Puts value into the Value cell of every row whose value name equals propertyName. Only
        /// the name is compared, so in the all-subnodes view rows of several nodes with the same
        /// name all change. The handler is detached so that the pushed value is not written back
        /// through Host.Config.SetValue. If the assignment throws, the cell keeps its old value and
        /// the handler is still re-attached.
        /// </summary>
        public void RefreshValues(string propertyName, object value)
        {
            foreach (DataGridViewRow gr in dgvObjects.Rows)
            {
                NodeValueData ss = (NodeValueData)gr.Tag;
                if (propertyName == ss.Name)
                {
                    dgvObjects.CellValueChanged -= new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
                    try
                    {
                        gr.Cells[dgvObjects.Columns.IndexOf(Value)].Value = value ; 
                    }
                    catch (Exception)
                    {

                    }
                    dgvObjects.CellValueChanged += new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
                }
            }
        }

        /// <summary>
        /// Clears the grid and refills it. With all, each listed subnode value is looked up again
        /// by node path, and its stored value, template, unit and image are copied onto the fresh
        /// data. The filter is a case-insensitive substring match on display name or node path, and
        /// only this branch applies it. For example, filter "temp" keeps a row named "Room Temp" or
        /// one whose path contains "Temperature". A null or blank filter keeps every row.
        /// </summary>
        public void ShowNodeValues(NodeHost host, bool all, string filter= null)
        {
            dgvObjects.Rows.Clear();
            mFilter = !all;
            Host = host;

            if (all)
            {
                var vals = host.GetSubnodeListWithValues();
                foreach (var val in vals)
                {

                    foreach (var nd in val.Values)
                    {
                        NodeHost no = host.Config.Configuration.GetNode(val.Path);
                        // A node without a NodeObject, or without data for this value name, yields
                        // null, and the value is skipped.
                        NodeValueData ss = no.NodeObject?.GetValueData(nd.Name);
                        if (ss != null)
                        {
                            if (string.IsNullOrWhiteSpace(filter) || ss.DisplayName.ToLower().Contains(filter.ToLower()) || ss.Host.Path.ToLower().Contains(filter.ToLower()))
                            {
                                ss.Value = nd.Value;
                                ss.Template = nd.Template;
                                ss.Unit = nd.Unit;
                                ss.Image = nd.Image;

                                nd.Host = no;
                                AddRows(ss);
                            }
                        }
                    }
                }
            }
            else
            {
                var vals = host.GetNodeValues();
                foreach (var val in vals)
                {
                    foreach (var nd in val.Values)
                    {
                        // In single-node mode the listed entries themselves become rows; only
                        // their Host is resolved from the path.
                        nd.Host = host.Config.Configuration.GetNode(val.Path);
                        AddRows(nd);
                    }
                }
            }
            dgvObjects.AutoGenerateColumns = false;
            // Removing before adding leaves exactly one subscription however often this method
            // runs. Removing a handler that is not attached does nothing.
            dgvObjects.CellValueChanged -= new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
            dgvObjects.CellValueChanged += new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
            dgvObjects.Sort(dgvObjects.Columns[dgvObjects.Columns.IndexOf(Path)], System.ComponentModel.ListSortDirection.Ascending);

            // In single-node mode the Path column is hidden and the Name column takes the freed
            // width.
            if (mFilter)
            {
                Path.Visible = false;
                NameValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
        }

        /// <summary>
        /// Appends to the existing rows without clearing them, and shows only values that have a
        /// template.
        /// </summary>
        public void ShowCustomValues(NodeHost host, List<NodeValueData> customValues)
        {
            Host = host;
            foreach (NodeValueData nd in customValues)
            {
                if (nd.Template != null)
                {
                    AddRows(nd);
                }
            }
            dgvObjects.CellValueChanged -= new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
            dgvObjects.CellValueChanged += new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
        }

        /// <summary>
        /// Cells must be added in the designer column order Path, Name, Type, Template, Image,
        /// Unit, Value, because the handlers find cells by column index.
        /// </summary>
        private void AddRows(NodeValueData vd)
        {
            DataGridViewRow r = new DataGridViewRow() { Tag = vd };
            DataGridViewTextBoxCell tbPath = new DataGridViewTextBoxCell() { Value = vd.Host.Path };
            r.Cells.Add(tbPath);
            tbPath.ReadOnly = true;

            DataGridViewTextBoxCell tbName = new DataGridViewTextBoxCell() { Value = vd.DisplayName };
            r.Cells.Add(tbName);
            tbName.ReadOnly = true;


            DataGridViewTextBoxCell tbType = new DataGridViewTextBoxCell();
            // The type text is the declared ValueType name, else the runtime type of the current
            // value, else empty when both are null.
            if (vd.ValueType != null)
            {
                tbType.Value = vd.ValueType.Name;
            }
            else
            {
                if (vd.Value != null)
                {
                    tbType.Value = vd.Value.GetType().Name;
                }
            }
            r.Cells.Add(tbType);
            tbPath.ReadOnly = true;

            // A combo cell is used only when the value has a template and the host offers at least
            // one template name; otherwise a plain text cell sits in the Template column.
            if (vd.Template != null)
            {
                List<string> vList = vd.GetTemplateList(Host);
                if (vList.Count > 0)
                {
                    // If the current template is not in vList, the grid raises DataError, and
                    // dgvObjects_DataError cancels it.
                    DataGridViewComboBoxCell cbType = new DataGridViewComboBoxCell() { DataSource = vList, Value = vd.Template };
                    r.Cells.Add(cbType);
                }
                else
                {
                    r.Cells.Add(new DataGridViewTextBoxCell());
                }
            }
            else
            {
                r.Cells.Add(new DataGridViewTextBoxCell());
            }

            DataGridViewImageCell icImage = new DataGridViewImageCell();
            // The image name is resolved to a node under Host.MainNode, and that node's 20-pixel
            // icon is shown. If the name does not resolve, or resolves to MainNode itself, the
            // cell gets no value. The Tag keeps the name so that a click can open the image editor
            // on it.
            string icn = vd.GetImage();
            if (!string.IsNullOrEmpty(icn))
            {
                var icNode = Host.MainNode.GetNode(icn);
                if (icNode != null && icNode != Host.MainNode)
                {
                    icImage.Value = icNode.GetIcon(20);
                    icImage.Tag = icn;
                }
            }
            else
            {
                // A 1x1 bitmap fills cells of values without an image, instead of the column's
                // default image for a null value.
                icImage.Value = new Bitmap(1, 1);
            }
            r.Cells.Add(icImage);

            DataGridViewTextBoxCell unitCell = new DataGridViewTextBoxCell() { Value = vd.UnitDescription };
            r.Cells.Add(unitCell);
            unitCell.ReadOnly = true;

            // Holds the raw value. Editing it raises the Value branch of
            // dgvObjects_CellValueChanged.
            GenericCell gcell = new GenericCell() { Value = vd.Value };
            r.Cells.Add(gcell);

            dgvObjects.Rows.Add(r);
        }

        void dgvObjects_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

            DataGridViewRow dgvr = dgvObjects.Rows[e.RowIndex];
            NodeValueData sv = (NodeValueData)dgvr.Tag;

            // A null combo selection is turned into an empty string and written back with the
            // handler detached. Both branches then pass the name, empty or not, to SetTemplate.
            if (e.ColumnIndex == dgvObjects.Columns.IndexOf(Template))
            {
                string itm = (string)dgvObjects[e.ColumnIndex, e.RowIndex].Value;

                if (itm == null)
                {
                    itm = "";
                    dgvObjects.CellValueChanged -= new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
                    try
                    {
                        dgvObjects[e.ColumnIndex, e.RowIndex].Value = itm ; 
                    }
                    catch (Exception)
                    {

                    }
                    dgvObjects.CellValueChanged += new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
                }

                if (!string.IsNullOrEmpty(itm))
                {
                    SetTemplate(dgvr, itm);
                }
                else
                {
                    SetTemplate(dgvr, itm);
                }
            }
            // The new value is sent through the panel Host's Config, together with the row's own
            // node host and value name.
            if (e.ColumnIndex == dgvObjects.Columns.IndexOf(Value))
            {
                object ss =dgvObjects[e.ColumnIndex, e.RowIndex].Value;
                NodeValueData ns = (NodeValueData)dgvObjects.Rows[e.RowIndex].Tag;
                Host.Config.SetValue(ns.Host, ns.Name, ss);
            }
        }

        void dgvObjects_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Commits as soon as the cell becomes dirty, so a combo selection raises
            // CellValueChanged at once rather than only when the cell loses focus.
            dgvObjects.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }


        /// <summary>
        /// Rebuilds the menu on every opening from the selected rows. If no row is selected, no
        /// items are added.
        /// </summary>
        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = false;
            contextMenuStripType.Items.Clear();
            if (dgvObjects.SelectedRows.Count > 0)
            {
                NodeValueData sv = (NodeValueData)dgvObjects.SelectedRows[0].Tag;
                // Rows are compared by their Type against the first selected row. The Templates
                // submenu, Unit and Value are enabled only when every selected row matches.
                bool allSameType = true;
                string tp = sv.Type;

                foreach (var row in dgvObjects.SelectedRows)
                {
                    string sts = ((NodeValueData)((DataGridViewRow)row).Tag).Type;
                    if (tp != sts)
                    {
                        allSameType = false;
                    }
                }

                ToolStripMenuItem tsUnit = new ToolStripMenuItem() { Text = "Templates" };
                contextMenuStripType.Items.Add(tsUnit);

                // Carries the first selected row's image name, which contextMenuStrip1_ItemClicked
                // passes to the image editor.
                ToolStripMenuItem imgTemp = new ToolStripMenuItem() { Text = "Image", Tag=sv.Image };
                contextMenuStripType.Items.Add(imgTemp);

                if (allSameType)
                {
                    // Template names come from the first selected row only, which is valid because
                    // all selected rows share its type.
                    List<String> ls = sv.GetTemplateList(Host);
                    foreach (string itm in ls)
                    {

                        var itm2 = tsUnit.DropDownItems.Add(itm);
                        itm2.Tag = itm;
                        itm2.Click += Item_Click;
                    }
                }
                else
                {
                    tsUnit.Enabled = false;
                }

           
                ToolStripMenuItem unitTemp = new ToolStripMenuItem() { Text = "Unit", Tag = sv,Enabled= allSameType };
                contextMenuStripType.Items.Add(unitTemp); 

                ToolStripMenuItem valTemp = new ToolStripMenuItem() { Text = "Value", Tag = sv,Enabled= allSameType };
                contextMenuStripType.Items.Add(valTemp);

                var itmSep = new ToolStripSeparator();
                contextMenuStripType.Items.Add(itmSep);

                ToolStripMenuItem tsReset = new ToolStripMenuItem() { Text = "Reset", Tag = sv,Enabled=true };
                contextMenuStripType.Items.Add(tsReset);
                // Each item's Click, not the strip's ItemClicked, which Mono does not raise when an
                // item is chosen with Enter.
                foreach (ToolStripItem item in contextMenuStripType.Items)
                    item.Click += contextMenuStrip1_ItemClicked;
            }
        }

        /// <summary>
        /// Applies the clicked template name, carried in the item Tag, to every selected row.
        /// </summary>
        void Item_Click(object sender, EventArgs e)
        {
            if (((ToolStripItem)sender).Tag is string)
            {
                string itm = (string)((ToolStripItem)sender).Tag;

                foreach (DataGridViewRow dgvr in dgvObjects.SelectedRows)
                {
                    NodeValueData sv = (NodeValueData)dgvr.Tag;
                    if (!string.IsNullOrEmpty(itm))
                    {
                        SetTemplate(dgvr, itm);
                    }
                    else
                    {
                        SetTemplate(dgvr, itm);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the item text, so these strings must stay equal to the texts set in
        /// contextMenuStrip1_Opening.
        /// </summary>
        private void contextMenuStrip1_ItemClicked(object sender, EventArgs e)
        {
            ToolStripItem itm = (ToolStripItem)sender;
            if (itm.Text == "Image")
            {
                // The Tag is null when the first selected row has no image; the editor then opens
                // on an empty reference.
                var istr = (itm.Tag as string);
                if (istr != null)
                {
                    SetImage(new ImageReference(istr));
                }
                else
                {
                    SetImage(new ImageReference());
                }
            }

            if (itm.Text == "Unit")
            {
                // The first selected row is the one edited; EditValue then copies its settings to
                // the other selected rows.
                EditValue(dgvObjects.SelectedRows[0]);
            }

            if (itm.Text == "Value")
            {
                // The Tag holds the first selected row's data, whose current value seeds the
                // dialog.
                SetValue((NodeValueData)itm.Tag);
            }

            if (itm.Text == "Reset")
            {
                ResetValue();
            }
        }

        /// <summary>
        /// Stores the template as a host setting, re-reads the row, and then sets the combo cell
        /// with the handler detached.
        /// </summary>
        private void SetTemplate(DataGridViewRow row, string itm)
        {
            NodeValueData sv = (NodeValueData)row.Tag;
            sv.Host.SetValueSetting(sv.Name, "Template", itm);
            UpdateValueData(row);
            UpdateTemplates(row, itm);
        }

        /// <summary>
        /// Opens the image editor as a modal dialog. Only OK with a selected item stores that
        /// item's ObjectName as the Image setting of every selected row; any other result changes
        /// nothing.
        /// </summary>
        private void SetImage(ImageReference ir)
        {
            ImagesEditor ie = new ImagesEditor();
            ImageReference ir2 = ir;
            ie.ShowData(Host.Config, ir2, null);
            ie.ShowDialog();
            if (ie.DialogResult == DialogResult.OK)
            {
                if (ie.SelectedItem != null)
                {
                    foreach (DataGridViewRow dgvr in dgvObjects.SelectedRows)
                    {
                        NodeValueData sv = (NodeValueData)dgvr.Tag;
                        sv.Host.SetValueSetting(sv.Name, "Image", ie.SelectedItem.ObjectName);
                        UpdateValueData(dgvr);
                    }
                }
            }
            ie.Dispose();
        }

        /// <summary>
        /// Re-reads the value from its host and copies the fields into the object the row already
        /// holds, so the row Tag and other references stay valid. Only the Image and Unit cells are
        /// refreshed; the Value cell is left as it is. Returns that same object.
        /// </summary>
        private NodeValueData UpdateValueData(DataGridViewRow row)
        {
            NodeValueData sv = (NodeValueData)row.Tag;
            NodeValueData sv2 = sv.Host.GetValueData(sv.Name);
            sv.Value= sv2.Value;
            sv.Template = sv2.Template;
            sv.Image = sv2.Image;

            sv.TextTrue = sv2.TextTrue;
            sv.TextFalse = sv2.TextFalse;
            sv.Unit = sv2.Unit;
            sv.DecimalPlaces = sv2.DecimalPlaces;
            sv.Descriptions = sv2.Descriptions;
            sv.MaxValue = sv2.MaxValue;
            sv.MinValue = sv2.MinValue;

            DataGridViewImageCell cb = (DataGridViewImageCell)row.Cells[dgvObjects.Columns.IndexOf(Image)];

            var icNode = Host.MainNode.GetNode(sv.GetImage());
            Image ic = icNode != Host.MainNode ? icNode.GetIcon(20) : new Bitmap(1, 1);
            cb.Value = ic;

            DataGridViewTextBoxCell ct = (DataGridViewTextBoxCell)row.Cells[dgvObjects.Columns.IndexOf(Unit)];
            ct.Value = sv.UnitDescription;

            return sv;
        }

        /// <summary>
        /// The dialog edits the given row's data. Without checking the dialog result, the row is
        /// then re-read from its host so that sv holds the saved unit, limits, decimals and texts.
        /// Those settings are then written to every selected row through SetValueUnits.
        /// </summary>
        private void EditValue(DataGridViewRow ir)
        {

            ValueDataEditor ve = new ValueDataEditor();
            ve.ShowData((NodeValueData)ir.Tag);
            ve.ShowDialog();
            ve.Dispose();
            NodeValueData sv = UpdateValueData(ir);

            foreach (DataGridViewRow dgvr in dgvObjects.SelectedRows)
            {
                NodeValueData sv2 = (NodeValueData)dgvr.Tag;
                SetValueUnitsParams sps = new SetValueUnitsParams();
                sps.objectName = sv2.Host.Path;
                sps.valueName = sv2.Name;
                sps.Descriptions = sv.Descriptions;
                sps.DecimalPlaces = sv.DecimalPlaces;
                sps.MaxValue = sv.MaxValue;
                sps.MinValue = sv.MinValue;
                sps.TextFalse = sv.TextFalse;
                sps.TextTrue = sv.TextTrue;
                sps.Unit = sv.Unit;
                sv2.Host.SetValueUnits(sv2.Name, sps);
                UpdateValueData(dgvr);
            }
        }

        /// <summary>
        /// Sets the combo value with the change handler detached so that no template write follows.
        /// Rows whose Template cell is a plain text cell are left unchanged.
        /// </summary>
        private void UpdateTemplates(DataGridViewRow row, string name)
        {
            dgvObjects.CellValueChanged -= new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
            int idx = dgvObjects.Columns.IndexOf(Template);
            DataGridViewComboBoxCell cb = row.Cells[idx] as DataGridViewComboBoxCell;
            if (cb != null)
            {
                cb.Value = name;
            }
            dgvObjects.CellValueChanged += new DataGridViewCellEventHandler(dgvObjects_CellValueChanged);
        }

        /// <summary>
        /// Removes the rows only; Host and the change handler stay as they are.
        /// </summary>
        public void Clear()
        {
            dgvObjects.Rows.Clear();
        }

        public void SetFocus()
        {
            dgvObjects.Select();
        }

        private void dgvObjects_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks arrive with row index -1 and are ignored.
            if (e.RowIndex == -1)
            {
                return;
            }
            if (e.ColumnIndex == dgvObjects.Columns.IndexOf(Image))
            {
                // The Tag set by AddRows holds the image name; it is null when the value has no
                // image.
                string itr =(string) dgvObjects.Rows[e.RowIndex].Cells[dgvObjects.Columns.IndexOf(Image)].Tag;
                SetImage(new ImageReference(itr));
            }

            if (e.ColumnIndex == dgvObjects.Columns.IndexOf(Unit))
            {
                EditValue(dgvObjects.Rows[e.RowIndex]);
            }

        }

        private void dgvObjects_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Suppresses the grid's default error dialog, for example for a template not in the
            // combo list, and keeps the cell's old value.
            e.Cancel = true;
        }


        /// <summary>
        /// On OK, writes the dialog's value into the Value cell of each selected row. Each
        /// assignment raises CellValueChanged, which stores it through Host.Config. For example,
        /// three selected rows lead to three SetValue calls.
        /// </summary>
        private void SetValue(NodeValueData sv)
        {
            SetValueForm sf = new SetValueForm();
            sf.ShowValue(sv.Value);
            sf.ShowDialog();
            if (sf.DialogResult == DialogResult.OK)
            {
                foreach (var ss in dgvObjects.SelectedRows)
                {
                    ((DataGridViewRow)ss).Cells[dgvObjects.Columns.IndexOf(Value)].Value = sf.Value;
                }
            }
            sf.Dispose();
        }

        /// <summary>
        /// Marks each selected value for reset on its host, re-reads it, and shows the refreshed
        /// TemplatePath in the Template combo.
        /// </summary>
        private void ResetValue()
        {
            foreach (DataGridViewRow row in dgvObjects.SelectedRows)
            {
                NodeValueData sv = (NodeValueData)row.Tag;
                sv.Host.SetValueSetting(sv.Name, "Reset", true);
                NodeValueData sd = UpdateValueData(row);
                UpdateTemplates(row, sd.TemplatePath);
            }

        }
    }
}
