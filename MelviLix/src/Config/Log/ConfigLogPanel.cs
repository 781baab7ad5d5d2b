/*
 * Shows stored log records in a paged grid and lets subclasses choose the log table, the columns
 * and how each row is filled. LoadData stores the configuration and calls GetData, which builds a
 * LogFilter from the date picker, the search box and the current page; DownloadData then asks the
 * configuration for that page, and ShowData appends one row per record through the SetRow
 * override. Scrolling near the bottom fetches the next page, while UpdateData pushes live records
 * onto the top only while the grid is scrolled to the top. CurrentPage and CurrentFilter are
 * shared by the paging, search and date handlers, and LoadData must run before any download
 * because every remote call goes through Config. DebugLogPanel adds a recording toggle, and
 * DevicesLogPanel shows a type icon in each row.
 */
using MelviLix.Interfaces;
using MelviLix.Log;
using MelviLix.Log.Common;
using MelviLix.Log.Data;
using MelviLix.Log.Filters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelviLix.Config.Helpers;

namespace MelviLix.Config.Log
{
	/// <summary>
	/// Base panel whose virtual members (TableName, GenerateCloumns, InitSubControls, SetRow,
	/// CheckFilter, EnableSearch, OnLoadData) are the hooks a concrete log view overrides.
	/// </summary>
	public class BaseLogPanel : UserControl
	{
        /// <summary>
        /// One-based page number sent to the server in the filter. Reset to 1 on every fresh load
        /// and incremented by GetNextPage.
        /// </summary>
        public int CurrentPage = 1;
        public IConfig Config;

        private bool mFinalClose;
        private List<DevicesLog> mDataTable;
        /// <summary>
        /// Row icons, each 20 px, loaded in the constructor for subclasses to place in image cells.
        /// </summary>
        public Bitmap alertBmp;
        public Bitmap eventBmp;
        public Bitmap errorBmp;
        /// <summary>
        /// Filter last sent to the server. UpdateData also checks live records against it, so it
        /// must describe what the grid currently shows.
        /// </summary>
        public LogFilter CurrentFilter;

        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.DataGridView dataGridViewEvents;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private MelviLix.Config.Controls.ToolStripButtonSvg toolStripButtonClear;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private MelviLix.Config.Controls.ToolStripMenuItemSvg copyToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private MelviLix.Config.Controls.ToolStripButtonSvg toolStripButtonSvgExport;
        private MelviLix.Config.Controls.ToolStripButtonSvg toolStripButtonUpdate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStrip toolStrip2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel2;
        private System.Windows.Forms.ToolStripTextBox toolStripTextBoxSearch;
        private ToolStripDateTimePicker toolStripDateTimePicker1;
        private MelviLix.Config.Controls.ToolStripButtonSvg toolStripButtonClearSearch;

        /// <summary>
        /// Lets subclasses add columns and rows without touching the designer field directly.
        /// </summary>
        public DataGridView Grid
        {
            get { return dataGridViewEvents; }
        }


        /// <summary>
        /// The virtual InitSubControls and GenerateCloumns run here, before a derived constructor
        /// body executes. Overrides must therefore not depend on anything that body sets.
        /// </summary>
        public BaseLogPanel()
        {
            InitializeComponent();
            InitSubControls();
            Translate();

            alertBmp = BitmapGet.GetCommonIcon("Alert", 20);
            eventBmp = BitmapGet.GetCommonIcon("Info", 20);
            errorBmp = BitmapGet.GetCommonIcon("Error", 20);

            // Columns are added after the icons are loaded and before any data arrives. SetRow
            // looks up cells by the column names created here.
            GenerateCloumns();

            toolStripDateTimePicker1.CheckedDayTime.ValueChanged += CheckedDayTime_ValueChanged;
            toolStripDateTimePicker1.CheckedDayTime.CheckedChanged += CheckedDayTime_CheckedChanged;

            // EnableSearch is read once, here. The base returns false and hides the search
            // controls, while both subclasses return true.
            toolStripLabel2.Visible = toolStripButtonClearSearch.Visible = toolStripTextBoxSearch.Visible = EnableSearch;

            // Holds a default filter until the first GetData replaces it. This lets UpdateData
            // read CurrentFilter before any download.
            CurrentFilter = new LogFilter();
        }

        public void Translate()
        {
            
        }

        /// <summary>
        /// Override to add the grid columns. The names given here are the keys that SetRow uses.
        /// </summary>
        public virtual void GenerateCloumns()
        {

        }

        public virtual void InitSubControls()
        {

        }

        public virtual void OnLoadData()
        {

        }

        public virtual bool EnableSearch
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Override to copy a record into a row. Copy and Export read row.Tag, so overrides are
        /// expected to store the record there.
        /// </summary>
        public virtual void SetRow(LogDataCommon data, DataGridViewRow row)
        {

        }
        /// <summary>
        /// Called by UpdateData only when the filter has search strings. Return true to show the
        /// live record.
        /// </summary>
        public virtual bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            return true;
        }

        /// <summary>
        /// Order matters: Config is stored first because GetData and OnLoadData both call through
        /// it, and OnLoadData runs after the first page is shown.
        /// </summary>
        public void LoadData(IConfig config)
        {
            Config = config;
            GetData(true);
            OnLoadData();
        }

        /// <summary>
        /// With reset, the grid is emptied and the page and date picker go back to their defaults;
        /// without it, the next result set is appended below the existing rows. Any exception is
        /// caught and discarded, so a failed download leaves whatever rows were already there.
        /// </summary>
        public void GetData(bool reset = false)
		{
            try
            {
                if(reset)
                {

                    dataGridViewEvents.Rows.Clear();
                    CurrentPage = 1;

                    // The date handlers are detached while the picker is reset. Otherwise, setting
                    // Checked or Value would fire them, and they would clear the grid and download
                    // again in the middle of this reset.
                    toolStripDateTimePicker1.CheckedDayTime.ValueChanged -= CheckedDayTime_ValueChanged;
                    toolStripDateTimePicker1.CheckedDayTime.CheckedChanged -= CheckedDayTime_CheckedChanged;
                    toolStripDateTimePicker1.CheckedDayTime.Checked = false;
                    toolStripDateTimePicker1.CheckedDayTime.Value = DateTime.Now;

                    toolStripDateTimePicker1.CheckedDayTime.ValueChanged += CheckedDayTime_ValueChanged;
                    toolStripDateTimePicker1.CheckedDayTime.CheckedChanged += CheckedDayTime_CheckedChanged;
                }

                // The filter is rebuilt on every call, so the date, the search text and
                // CurrentPage always come from the current control state.
                CurrentFilter = new LogFilter(toolStripDateTimePicker1.CheckedDayTime.Checked, toolStripDateTimePicker1.CheckedDayTime.Value, toolStripTextBoxSearch.Text, CurrentPage);

                DownloadData();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fetches one page of the current table from the configuration service and appends it.
        /// Unlike GetData, it has no exception handling of its own.
        /// </summary>
        public virtual void DownloadData()
        {
            List<LogDataCommon> list = (List<LogDataCommon>)Config.Configuration.CallFunction("GetDeviceLog", new object[] { TableName, CurrentFilter });
            
            ShowData(list, CurrentFilter);
        }

        public virtual string TableName
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Appends rows in list order at the bottom of the grid, so successive pages stack below
        /// earlier ones.
        /// </summary>
        public void ShowData(List<LogDataCommon> list, LogFilter filter)
		{
            foreach (LogDataCommon data in list)
            {
                int index = Grid.Rows.Add();

                SetRow(data, dataGridViewEvents.Rows[index]);
            }
        }

        /// <summary>
        /// Adds pushed records to the top of the grid, but only while the view is scrolled to the
        /// very top. Otherwise the records are dropped, so the rows the user is reading do not
        /// move.
        /// </summary>
        public void UpdateData(List<LogDataCommon> list)
        {
            try
            {
                // Reverse works in place on the caller's list. Because each record is then
                // inserted at index 0, the original order is kept: [a,b,c] becomes [c,b,a], and
                // inserting c, b, a in turn leaves a,b,c at the top.
                list.Reverse();

                if (dataGridViewEvents.VerticalScrollingOffset == 0)
                {
                    dataGridViewEvents.ClearSelection();

                    foreach (LogDataCommon data in list)
                    {
                        // Records newer than the selected end time are skipped. DateTime.MaxValue
                        // means no end time is set.
                        if (CurrentFilter.EndTime != DateTime.MaxValue && data.Time > CurrentFilter.EndTime)
                        {
                            continue;
                        }

                        // With no search strings every record passes; otherwise the subclass
                        // CheckFilter decides.
                        if (CurrentFilter.SearchStrings.Count == 0 || CheckFilter(data, CurrentFilter))
                        {
                            // An empty grid gets its first row through Add; later rows go in
                            // through Insert at index 0, so row 0 is always the new one.
                            if(dataGridViewEvents.Rows.Count > 0)
                            {
                                dataGridViewEvents.Rows.Insert(0, 1);
                            }
                            else
                            {
                                dataGridViewEvents.Rows.Add();
                            }

                            SetRow(data, dataGridViewEvents.Rows[0]);
                        }

                    }

                    dataGridViewEvents.Refresh();
                }

            }
            catch (Exception)
            {

            }
        }

        public void UpdateLogData(List<LogDataCommon> messages)
        {
            UpdateData(messages);
        }



        /// <summary>
        /// Reloads from page 1, keeping the search text but clearing the date selection, because
        /// GetData(true) resets the picker.
        /// </summary>
        private void toolStripButtonUpdate_Click(object sender, EventArgs e)
        {
            CurrentPage = 1;
            GetData(true);
        }

        /// <summary>
        /// Asks the configuration to clear this panel's table, then reloads from page 1 to show the
        /// result.
        /// </summary>
        public virtual void ClearLog()
        {
            Config.Configuration.CallFunction("ClearLog", new object[] { TableName });

            GetData(true);
        }

        private void toolStripButtonClear_Click(object sender, EventArgs e)
        {
            ClearLog();
        }

        private void toolStripButtonSvgExport_Click(object sender, EventArgs e)
        {
            Export();
        }

        /// <summary>
        /// Loads the next page when the scroll offset passes the total row height minus the grid
        /// height. For example, 100 rows of 22 px give 2200 px; with a 381 px grid, any offset
        /// above 1819 fetches the next page.
        /// </summary>
        private void dataGridViewEvents_Scroll(object sender, ScrollEventArgs e)
        {
            int height = 0;
            foreach(DataGridViewRow row in dataGridViewEvents.Rows)
            {
                height += row.Height;
            }
            if(height - dataGridViewEvents.Height < dataGridViewEvents.VerticalScrollingOffset)
            {
                GetNextPage();
            }

            // Returning to the top reloads from page 1, but only when no date is selected, so a
            // date view keeps its position.
            if(dataGridViewEvents.VerticalScrollingOffset == 0 && !(toolStripDateTimePicker1.CheckedDayTime.Checked))
            {
                GetData(true);
            }
        }

        /// <summary>
        /// GetData rebuilds CurrentFilter from CurrentPage anyway, and without reset the new page
        /// is appended below the existing rows.
        /// </summary>
        private void GetNextPage()
        {
            CurrentPage += 1;
            CurrentFilter.CurrentPage = CurrentPage;
            GetData();
        }

        /// <summary>
        /// Copies the Tag text of the selected rows. Ctrl+C is bound to this through the context
        /// menu item.
        /// </summary>
        private void copyToolStripMenuItemSvg_Click(object sender, EventArgs e)
        {
            if (dataGridViewEvents.SelectedRows.Count == 1)
            {
                Clipboard.SetText(dataGridViewEvents.SelectedRows[0].Tag.ToString());
            }
            else if (dataGridViewEvents.SelectedRows.Count > 1)
            {
                // Rows are sorted by grid index, so the copied text reads top to bottom no matter
                // in which order they were selected.
                var ordered = dataGridViewEvents.SelectedRows.Cast<DataGridViewRow>().OrderBy(x => x.Index);

                StringBuilder builder = new StringBuilder();
                foreach (DataGridViewRow row in ordered)
                {
                    builder.AppendLine(row.Tag.ToString());
                }

                Clipboard.SetText(builder.ToString());
            }
        }

        /// <summary>
        /// Writes every grid row, not just the selected ones, as one line each. Only pages already
        /// loaded are included.
        /// </summary>
        private void Export()
        {
            try
            {
                var dialog = new SaveFileDialog { FileName = "Log " + TableName, Filter = "txt|*.txt" };

                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    using (var file = new System.IO.StreamWriter(dialog.FileName))
                    {
                        foreach (DataGridViewRow row in dataGridViewEvents.Rows)
                        {
                            // WriteLine(object) writes the Tag's ToString text, which is the
                            // record the subclass stored in SetRow.
                            file.WriteLine(row.Tag);
                        }
                    }
                }

            }
            catch (Exception)
            {
                MessageBox.Show(this, "Error saving file.", "norsaVan Config", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Each keystroke empties the grid and reloads page 1 with the new search text. The date
        /// selection is kept because reset is false.
        /// </summary>
        private void toolStripTextBox1_TextChanged(object sender, EventArgs e)
        {
            dataGridViewEvents.Rows.Clear();
            CurrentPage = 1;

            GetData();
        }

        /// <summary>
        /// Switching the date filter on or off starts over from page 1 with the remaining filter
        /// settings.
        /// </summary>
        private void CheckedDayTime_CheckedChanged(object sender, EventArgs e)
        {
            dataGridViewEvents.Rows.Clear();
            CurrentPage = 1;

            GetData();
        }

        /// <summary>
        /// A new date only triggers a reload while the date filter is checked; changing the value
        /// while it is unchecked does nothing.
        /// </summary>
        private void CheckedDayTime_ValueChanged(object sender, EventArgs e)
        {
            if (toolStripDateTimePicker1.CheckedDayTime.Checked)
            {
                CurrentPage = 1;
                CurrentFilter = new LogFilter(toolStripDateTimePicker1.CheckedDayTime.Checked, toolStripDateTimePicker1.CheckedDayTime.Value, toolStripTextBoxSearch.Text, CurrentPage);

                dataGridViewEvents.Rows.Clear();

                // Calls DownloadData directly instead of GetData, so an exception here is not
                // caught by GetData's handler.
                DownloadData();

            }
        }

        /// <summary>
        /// Clearing the text raises TextChanged, and that handler does the reload.
        /// </summary>
        private void toolStripButtonClearSearch_Click(object sender, EventArgs e)
        {
            toolStripTextBoxSearch.Text = "";
        }

        /// <summary>
        /// Lays out two top tool strips and a grid that fills the rest of the panel. Controls are
        /// added grid first, so the strips dock above the grid.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridViewEvents = new System.Windows.Forms.DataGridView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new MelviLix.Config.Controls.ToolStripMenuItemSvg();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonUpdate = new MelviLix.Config.Controls.ToolStripButtonSvg();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButtonSvgExport = new MelviLix.Config.Controls.ToolStripButtonSvg();
            this.toolStripButtonClear = new MelviLix.Config.Controls.ToolStripButtonSvg();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolStrip2 = new System.Windows.Forms.ToolStrip();
            this.toolStripDateTimePicker1 = new ToolStripDateTimePicker();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTextBoxSearch = new System.Windows.Forms.ToolStripTextBox();
            this.toolStripButtonClearSearch = new MelviLix.Config.Controls.ToolStripButtonSvg();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEvents)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewEvents
            // 
            this.dataGridViewEvents.AllowUserToAddRows = false;
            this.dataGridViewEvents.AllowUserToDeleteRows = false;
            this.dataGridViewEvents.AllowUserToResizeRows = false;
            this.dataGridViewEvents.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewEvents.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dataGridViewEvents.ColumnHeadersHeight = 25;
            this.dataGridViewEvents.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridViewEvents.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridViewEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewEvents.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.dataGridViewEvents.EnableHeadersVisualStyles = false;
            this.dataGridViewEvents.Location = new System.Drawing.Point(0, 50);
            this.dataGridViewEvents.Margin = new System.Windows.Forms.Padding(0);
            this.dataGridViewEvents.Name = "dataGridViewEvents";
            this.dataGridViewEvents.RowHeadersVisible = false;
            this.dataGridViewEvents.RowHeadersWidth = 15;
            this.dataGridViewEvents.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            rowsCellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            rowsCellStyle.SelectionForeColor = System.Drawing.Color.White;
            this.dataGridViewEvents.RowsDefaultCellStyle = rowsCellStyle;
            this.dataGridViewEvents.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridViewEvents.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewEvents.Size = new System.Drawing.Size(636, 381);
            this.dataGridViewEvents.TabIndex = 17;
            this.dataGridViewEvents.Scroll += new System.Windows.Forms.ScrollEventHandler(this.dataGridViewEvents_Scroll);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(145, 26);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.ImageSvg = null;
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C;
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(144, 22);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItemSvg_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.BackColor = System.Drawing.Color.White;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(18, 18);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonUpdate,
            this.toolStripSeparator2,
            this.toolStripButtonSvgExport,
            this.toolStripButtonClear});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip1.Size = new System.Drawing.Size(636, 25);
            this.toolStrip1.TabIndex = 96;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButtonUpdate
            // 
            this.toolStripButtonUpdate.ImageSvg = "Download";
            this.toolStripButtonUpdate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonUpdate.Name = "toolStripButtonUpdate";
            this.toolStripButtonUpdate.Size = new System.Drawing.Size(68, 22);
            this.toolStripButtonUpdate.Text = "Refresh";
            this.toolStripButtonUpdate.Click += new System.EventHandler(this.toolStripButtonUpdate_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButtonSvgExport
            // 
            this.toolStripButtonSvgExport.ImageSvg = "Export";
            this.toolStripButtonSvgExport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonSvgExport.Name = "toolStripButtonSvgExport";
            this.toolStripButtonSvgExport.Size = new System.Drawing.Size(62, 22);
            this.toolStripButtonSvgExport.Text = "Export";
            this.toolStripButtonSvgExport.Click += new System.EventHandler(this.toolStripButtonSvgExport_Click);
            // 
            // toolStripButtonClear
            // 
            this.toolStripButtonClear.ImageSvg = "Delete";
            this.toolStripButtonClear.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClear.Name = "toolStripButtonClear";
            this.toolStripButtonClear.Size = new System.Drawing.Size(56, 22);
            this.toolStripButtonClear.Text = "Clear";
            this.toolStripButtonClear.Click += new System.EventHandler(this.toolStripButtonClear_Click);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.HeaderText = "Time";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Type";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.Visible = false;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.HeaderText = "Device";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.Width = 200;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.dataGridViewTextBoxColumn4.HeaderText = "Message";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            // 
            // toolStrip2
            // 
            this.toolStrip2.BackColor = System.Drawing.Color.White;
            this.toolStrip2.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip2.ImageScalingSize = new System.Drawing.Size(18, 18);
            this.toolStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDateTimePicker1,
            this.toolStripLabel2,
            this.toolStripTextBoxSearch,
            this.toolStripButtonClearSearch});
            this.toolStrip2.Location = new System.Drawing.Point(0, 25);
            this.toolStrip2.Name = "toolStrip2";
            this.toolStrip2.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip2.Size = new System.Drawing.Size(636, 25);
            this.toolStrip2.TabIndex = 97;
            this.toolStrip2.Text = "toolStrip2";
            // 
            // toolStripDateTimePicker1
            // 
            this.toolStripDateTimePicker1.Name = "toolStripDateTimePicker1";
            this.toolStripDateTimePicker1.Size = new System.Drawing.Size(180, 22);
            this.toolStripDateTimePicker1.Text = "toolStripDateTimePicker1";
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            this.toolStripLabel2.Size = new System.Drawing.Size(33, 22);
            this.toolStripLabel2.Text = "Filter";
            // 
            // toolStripTextBoxSearch
            // 
            this.toolStripTextBoxSearch.Name = "toolStripTextBoxSearch";
            this.toolStripTextBoxSearch.Size = new System.Drawing.Size(180, 25);
            // Mono lays a tool strip text box out as wide as its text; the minimum keeps this width.
            this.toolStripTextBoxSearch.TextBox.MinimumSize = this.toolStripTextBoxSearch.Size;
            this.toolStripTextBoxSearch.TextChanged += new System.EventHandler(this.toolStripTextBox1_TextChanged);
            // 
            // toolStripButtonClearSearch
            // 
            this.toolStripButtonClearSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButtonClearSearch.ImageSvg = "Delete";
            this.toolStripButtonClearSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonClearSearch.Name = "toolStripButtonClearSearch";
            this.toolStripButtonClearSearch.Size = new System.Drawing.Size(23, 22);
            this.toolStripButtonClearSearch.Text = "Clear";
            this.toolStripButtonClearSearch.Click += new System.EventHandler(this.toolStripButtonClearSearch_Click);
            // 
            // BaseLogPanel
            // 
            this.Controls.Add(this.dataGridViewEvents);
            this.Controls.Add(this.toolStrip2);
            this.Controls.Add(this.toolStrip1);
            this.Name = "ServerLogPanel";
            this.Size = new System.Drawing.Size(636, 431);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewEvents)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    /// <summary>
    /// Log view of debug records, with columns for path, type, name and value and a button that
    /// turns recording on or off on the server.
    /// </summary>
    public class DebugLogPanel : BaseLogPanel
    {
        private MelviLix.Config.Controls.ToolStripButtonSvg toolStripButtonDebug;
        private ToolStrip toolStrip3;
        /// <summary>
        /// Mirrors the server's debug recording state. It is read in OnLoadData and flipped on each
        /// button click.
        /// </summary>
        private bool mMonitor;
        private bool mDebug;

        public override string TableName
        {
            get
            {
                return MelviLix.Log.Data.DebugLog.TableName;
            }
        }
        public DebugLogPanel() : base()
        {

        }

        /// <summary>
        /// Runs from the base constructor, before this class's constructor body, to add the extra
        /// tool strip.
        /// </summary>
        public override void InitSubControls()
        {
            Init();
        }

        public override void OnLoadData()
        {
            // SendToBack moves the strip to the back of the z-order; WinForms docks back controls
            // first, so the strip ends up above the other two.
            toolStrip3.SendToBack();

            // The Click handler is attached only here. Removing it first keeps exactly one
            // subscription even when LoadData runs more than once.
            toolStripButtonDebug.Click -= toolStripButtonDebug_Click;
            mDebug = toolStripButtonDebug.Checked = (bool)Config.Configuration.CallFunction("GetDebugStatus", null);
            toolStripButtonDebug.Click += toolStripButtonDebug_Click;
        }

        public override bool EnableSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sorting is disabled on every column, so the grid keeps the order in which rows were
        /// added, which paging and UpdateData rely on.
        /// </summary>
        public override void GenerateCloumns()
        {
            var colTime = new DataGridViewTextBoxColumn
            {
                HeaderText  = "Time",
                Name        = "Time",
                Width       = 150,
                SortMode    = DataGridViewColumnSortMode.NotSortable
            };

            var colPath = new DataGridViewTextBoxColumn
            {
                HeaderText = "Path",
                Name = "Path",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            var colType = new DataGridViewTextBoxColumn
            {
                HeaderText = "Type",
                Name = "Type",
                Width = 100,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };
            
            var colName = new DataGridViewTextBoxColumn
            {
                HeaderText     = "Name",
                Name       = "Name",
                Width     = 150,
                SortMode    = DataGridViewColumnSortMode.NotSortable
            };

            var colValue = new DataGridViewTextBoxColumn
            {
                HeaderText = "Value",
                Name = "Value",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            Grid.Columns.AddRange(new DataGridViewColumn[] { colTime, colPath, colType, colName, colValue });

        }

        /// <summary>
        /// Fills the cells by the column names from GenerateCloumns and stores the record in Tag
        /// for Copy and Export. The cast assumes every record for this table is a DebugLog.
        /// </summary>
        public override void SetRow(LogDataCommon data, DataGridViewRow theRow)
        {
            DebugLog item = (DebugLog)data;

            theRow.Tag                  = item;
            theRow.Cells["Time"].Value  = item.Time;
            theRow.Cells["Type"].Value  = item.SourceType;
            theRow.Cells["Path"].Value  = item.Path;
            theRow.Cells["Name"].Value  = item.Name;
            theRow.Cells["Value"].Value = item.Value;
        }

        /// <summary>
        /// Case-insensitive substring match on Path against any search string. For example, the
        /// string "Pump" matches the path "plant/pump1".
        /// </summary>
        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            return filter.SearchStrings.Any(s => ((DebugLog)data).Path.ToLower().Contains(s.ToLower()));
        }

        /// <summary>
        /// Builds the recording strip and its button in code. The button starts checked until
        /// OnLoadData reads the real status from the server.
        /// </summary>
        private void Init()
        {
            this.toolStrip3 = new System.Windows.Forms.ToolStrip();
            this.toolStripButtonDebug = new MelviLix.Config.Controls.ToolStripButtonSvg();
            this.toolStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip3
            // 
            this.toolStrip3.BackColor = System.Drawing.Color.White;
            this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDebug});
            this.toolStrip3.Location = new System.Drawing.Point(0, 0);
            this.toolStrip3.Name = "toolStrip3";
            this.toolStrip3.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip3.Size = new System.Drawing.Size(636, 25);
            this.toolStrip3.TabIndex = 98;
            this.toolStrip3.Text = "toolStrip3";
            // 
            // toolStripButtonDebug
            // 
            this.toolStripButtonDebug.Checked = true;
            this.toolStripButtonDebug.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolStripButtonDebug.ImageSvg = "Record";
            this.toolStripButtonDebug.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButtonDebug.Name = "toolStripButtonDebug";
            this.toolStripButtonDebug.Size = new System.Drawing.Size(62, 22);
            this.toolStripButtonDebug.Text = "Record";
            // 
            // DebugLogPanel
            // 
            this.Controls.Add(this.toolStrip3);
            this.Name = "ValueLogPanel";
            // Child index 0 puts the strip at the front until OnLoadData sends it to the back.
            this.Controls.SetChildIndex(this.toolStrip3, 0);
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The button does not check itself on click. This handler flips the state, shows it on the
        /// button and sends the new value to the server.
        /// </summary>
        private void toolStripButtonDebug_Click(object sender, EventArgs e)
        {
            mDebug = toolStripButtonDebug.Checked = !mDebug;
            Config.Configuration.CallFunction("SetDebugStatus", new object[] { toolStripButtonDebug.Checked });
        }
    }

    /// <summary>
    /// Log view of the "Devices" table, with a type icon, time, device name and message in each
    /// row, filtered by device name.
    /// </summary>
    public class DevicesLogPanel : BaseLogPanel
    {
        public override string TableName
        {
            get
            {
                return "Devices";
            }
        }

        /// <summary>
        /// The image column comes first and is named "Image", which SetRow uses to set the type
        /// icon.
        /// </summary>
        public override void GenerateCloumns()
        {
            var imgCol = new DataGridViewImageColumn
            {
                HeaderText = "",
                Name = "Image",
                Width = 25,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            var colTime = new DataGridViewTextBoxColumn
            {
                HeaderText = "Time",
                Name = "Time",
                Width = 150,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            var colPath = new DataGridViewTextBoxColumn
            {
                HeaderText = "Device",
                Name = "Device",
                Width = 200,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            var colMessage = new DataGridViewTextBoxColumn
            {
                HeaderText = "Message",
                Name = "Message",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
                SortMode = DataGridViewColumnSortMode.NotSortable
            };

            Grid.Columns.AddRange(imgCol, colTime, colPath, colMessage);
        }

        public override bool EnableSearch
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stores the record in Tag for Copy and Export. The cast assumes every record for this
        /// table is a DevicesLog.
        /// </summary>
        public override void SetRow(LogDataCommon data, DataGridViewRow theRow)
        {
            DevicesLog item = (DevicesLog)data;

            theRow.Tag = item;

            // Only Alert, Event and Error get an icon; a record of any other type leaves the image
            // cell unset.
            if (item.Type == MessageType.Alert)
            {
                theRow.Cells["Image"].Value = alertBmp;
            }
            if (item.Type == MessageType.Event)
            {
                theRow.Cells["Image"].Value = eventBmp;
            }
            if (item.Type == MessageType.Error)
            {
                theRow.Cells["Image"].Value = errorBmp;
            }

            theRow.Cells["Time"].Value = item.Time;
            theRow.Cells["Device"].Value = item.Device;
            theRow.Cells["Message"].Value = item.Message;
        }

        /// <summary>
        /// Case-insensitive substring match on Device against any search string.
        /// </summary>
        public override bool CheckFilter(LogDataCommon data, LogFilter filter)
        {
            return filter.SearchStrings.Any(s => ((DevicesLog)data).Device.ToLower().Contains(s.ToLower()));
        }
    }

}
