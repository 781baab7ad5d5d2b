/*
 * Shows the function grid for one node in a sizable dialog and keeps it in step with the filter
 * box. Every change to the filter text, including clearing it, reloads the grid. Window bounds are
 * restored on construction and saved on closing.
 */
using MelviLix.Config.Helpers;
using MelviLix.Node.Common;
using System;
using System.Windows.Forms;

namespace MelviLix.Config.Forms
{
    public partial class FunctionsForm : Form
    {
        private readonly NodeHost mHost;

        public FunctionsForm(NodeHost host)
        {
            mHost = host;

            InitializeComponent();

            // Runs after InitializeComponent, which sets ClientSize and StartPosition and would
            // otherwise overwrite the restored bounds.
            AppDataStorage.ApplyFormBounds(this);
        }

        /// <summary>
        /// The constructor and Load never fill the grid, so a caller must call this once before the
        /// rows appear.
        /// </summary>
        public void ShowNodeFunctions()
        {
            functionsPanel.ShowNodeFunctions(mHost, toolStripTextBoxSearch.Text);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void FunctionsForm_Load(object sender, EventArgs e)
        {
            functionsPanel.SetFocus();
        }

        private void FunctionsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            AppDataStorage.SaveFormBounds(this);
        }

        private void toolStripButtonClearSearch_Click(object sender, EventArgs e)
        {
            // Clearing raises TextChanged, which reloads the unfiltered list without a separate
            // call.
            toolStripTextBoxSearch.Clear();
        }

        private void toolStripTextBoxSearch_TextChanged(object sender, EventArgs e)
        {
            ShowNodeFunctions();
        }
    }
}
