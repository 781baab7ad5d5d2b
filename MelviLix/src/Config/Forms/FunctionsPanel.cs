/*
 * Lists one row for each visible function of every subnode of a node, filtered by text and sorted
 * by path, and runs the function a user picks. Each row's Tag keeps its NodeFunctionData, which
 * the Run cell and the context menu read back. RunFunction asks for parameter values when a
 * function has any, then calls it by name through its node's host.
 */
using MelviLix.Config.Controls;
using MelviLix.Forms;
using MelviLix.Node.Attributes;
using MelviLix.Node.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace MelviLix.Config.Forms
{
    public partial class FunctionsPanel : UserControl
    {
        /// <summary>
        /// Set on every ShowNodeFunctions call to the node whose subnodes are listed.
        /// </summary>
        public NodeHost Host;

        public FunctionsPanel()
        {
            InitializeComponent();

            dgvObjects.AutoGenerateColumns = false;
        }

        public void SetFocus()
        {
            dgvObjects.Select();
        }

        public void ShowNodeFunctions(NodeHost host, string filter)
        {
            Host = host;

            // This runs on every filter change; without clearing, each keystroke would append
            // another copy of the rows.
            dgvObjects.Rows.Clear();
            
            List<NodeHost> nodeHostList = host.GetSubnodes();

            // A null, empty or whitespace-only filter lists every subnode. Matching is
            // case-insensitive on path or display text: filter "Pump" becomes "pump" and keeps a
            // subnode with path "/Plant/PUMP1".
            if (!string.IsNullOrWhiteSpace(filter))
            {
                filter = filter.ToLower();

                nodeHostList = nodeHostList.Where(x => x.Path.ToLower().Contains(filter) || x.ToString().ToLower().Contains(filter)).ToList();
            }

            AddRows(nodeHostList);

            dgvObjects.AutoGenerateColumns = false;

            // Detaching before attaching keeps exactly one handler across repeated calls, so one
            // click runs its function once.
            dgvObjects.CellClick -= dgvObjects_CellClick;
            dgvObjects.CellClick += dgvObjects_CellClick;
            dgvObjects.Sort(dgvObjects.Columns[dgvObjects.Columns.IndexOf(Path)], ListSortDirection.Ascending);
        }

        private void AddRows(List<NodeHost> nodeHostList)
        {
            foreach (var nodeHost in nodeHostList)
            {
                foreach (NodeFunctionData value in nodeHost.NodeObject.NodeFunctions)
                {
                    if (!value.Hidden)
                    {
                        // The click and menu handlers cast this Tag back, so every row must carry
                        // its function.
                        DataGridViewRow valueRow = new DataGridViewRow
                        {
                            Tag = value
                        };

                        DataGridViewTextBoxCell pathCell = new DataGridViewTextBoxCell
                        {
                            Value = nodeHost.Path
                        };

                        valueRow.Cells.Add(pathCell);
                        pathCell.ReadOnly = true;

                        DataGridViewTextBoxCell valueNameCell = new DataGridViewTextBoxCell
                        {
                            Value = value.ToString(),
                        };

                        valueRow.Cells.Add(valueNameCell);
                        valueNameCell.ReadOnly = true;

                        DataGridViewButtonCell runCell = new DataGridViewButtonCell
                        {
                            Value = "..."
                        };

                        valueRow.Cells.Add(runCell);

                        dgvObjects.Rows.Add(valueRow);
                    }
                }
            }
        }

        private void dgvObjects_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // The header row has RowIndex -1, so clicking the Run header does nothing.
            if (e.RowIndex >= 0 && e.ColumnIndex == dgvObjects.Columns.IndexOf(RunButton))
            {
                RunFunction((NodeFunctionData)dgvObjects.Rows[e.RowIndex].Tag);
            }
        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = false;

            // Rebuilt on every opening to match the current selection; with no row selected the
            // menu gets no items.
            contextMenuStripType.Items.Clear();

            if (dgvObjects.SelectedRows.Count > 0)
            {
                // Run is enabled only when no selected function takes parameters: with two rows
                // selected and one needing a parameter, it is disabled.
                bool enable = true;
                foreach (DataGridViewRow row in dgvObjects.SelectedRows)
                {
                    if (((NodeFunctionData)row.Tag).Parameters.Length != 0)
                    {
                        enable = false;
                        break;
                    }
                }

                ToolStripMenuItemSvg functionRunMenuItem = new ToolStripMenuItemSvg
                {
                    Text = "Run",
                    Tag = (NodeFunctionData)dgvObjects.SelectedRows[0].Tag,
                    Enabled = enable
                };

                contextMenuStripType.Items.Add(functionRunMenuItem);
            }
        }

        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Every selected row's function runs in turn, in SelectedRows order.
            foreach (DataGridViewRow row in dgvObjects.SelectedRows)
            {
                RunFunction((NodeFunctionData)row.Tag);
            }
        }

        private void RunFunction(NodeFunctionData functionData)
        {
            // Parameterless functions are called with this empty array.
            object[] parameters = new object[] { };
            if (functionData.Parameters.Length != 0)
            {
                List<object> parameterList = new List<object>();
                foreach (var parameterTypeInfo in functionData.Parameters)
                {
                    Type type = Type.GetType(parameterTypeInfo.Type);
                    object parameter = new object();
                    // String has no parameterless constructor, so it starts as an empty string;
                    // other types get a default instance, such as 0 for int.
                    if (type == typeof(string))
                    {
                        parameter = "";
                    }
                    else
                    {
                        parameter = Activator.CreateInstance(type);
                    }

                    parameterList.Add(parameter);
                }

                // The array is taken from the list only on OK; Cancel returns without calling the
                // function.
                using (FunctionRunForm form = new FunctionRunForm())
                {
                    form.Init(null, null, functionData.Parameters, parameterList);
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        parameters = parameterList.ToArray();
                    }
                    else
                    {
                        return;
                    }
                }
            }

            (functionData.NodeObject as NodeBase).Host.CallFunction(functionData.Name, parameters);

        }
    }
}
