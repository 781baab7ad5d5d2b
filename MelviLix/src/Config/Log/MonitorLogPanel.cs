/*
 * Log panel for MonitorLog entries that lays out a five-column grid, fills one row per entry and
 * filters entries by path. It also adds a Record toggle button. When data loads, the toggle reads
 * its state from the configuration's GetMonitorStatus function, and each click pushes the new
 * state through SetMonitorStatus. mMonitor mirrors the button's checked state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using MelviLix.Config.Controls;
using MelviLix.Log.Filters;
using MelviLix.Log.Common;
using MelviLix.Log.Data;

namespace MelviLix.Config.Log
{
	public class MonitorLogPanel : BaseLogPanel
	{
		ToolStripButtonSvg toolStripButtonRecord;
		ToolStrip toolStrip3;
		bool mMonitor;
		bool mDebug;

		private void InitializeComponent()
		{
			this.toolStrip3 = new System.Windows.Forms.ToolStrip();
			this.toolStripButtonRecord = new ToolStripButtonSvg();
			this.toolStrip3.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip3
			// 
			this.toolStrip3.BackColor = System.Drawing.Color.White;
			this.toolStrip3.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRecord});
			this.toolStrip3.Location = new System.Drawing.Point(0, 0);
			this.toolStrip3.Name = "toolStrip3";
			this.toolStrip3.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.toolStrip3.Size = new System.Drawing.Size(636, 25);
			this.toolStrip3.TabIndex = 98;
			this.toolStrip3.Text = "toolStrip3";
			// 
			// toolStripButtonRecord
			// 
			this.toolStripButtonRecord.Checked = true;
			this.toolStripButtonRecord.CheckState = System.Windows.Forms.CheckState.Checked;
			this.toolStripButtonRecord.ImageSvg = "Record";

			this.toolStripButtonRecord.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButtonRecord.Name = "toolStripButtonRecord";
			this.toolStripButtonRecord.Size = new System.Drawing.Size(64, 22);
			this.toolStripButtonRecord.Text = "Record";
			// 
			// MonitorLogPanel
			// 
			this.Controls.Add(this.toolStrip3);
			this.Name = "ValueLogPanel";
			this.Controls.SetChildIndex(this.toolStrip3, 0);
			this.toolStrip3.ResumeLayout(false);
			this.toolStrip3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		public override string TableName => MonitorLog.TableName;

		public MonitorLogPanel()
		{
		}

		/// <summary>
		/// toolStrip3 and the Record button stay null until this runs, so OnLoadData depends on it
		/// having run first.
		/// </summary>
		public override void InitSubControls() 
		{
			InitializeComponent();
		}

		public override void OnLoadData()
		{
			toolStrip3.SendToBack();
			// Removing the handler before adding it keeps repeated loads from subscribing it more
			// than once.
			toolStripButtonRecord.Click -= new EventHandler(toolStripButtonRecord_Click);
			// The result is unboxed to bool, so a null or non-bool return throws here.
			mMonitor = toolStripButtonRecord.Checked = (bool)this.Config.Configuration.CallFunction("GetMonitorStatus", null);
			toolStripButtonRecord.Click += new EventHandler(toolStripButtonRecord_Click);
		}

		public override bool EnableSearch
		{
			get
			{
				return true;
			}
		}

		public override void GenerateCloumns()
		{
			DataGridViewTextBoxColumn headerTime = new DataGridViewTextBoxColumn
			{
				HeaderText = "Time",
				Name = "Time",
				Width = 150,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerPath = new DataGridViewTextBoxColumn
			{
				HeaderText = "Path",
				Name = "Path",
				Width = 150,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerType = new DataGridViewTextBoxColumn
			{
				HeaderText = "Type",
				Name = "Type",
				Width = 100,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerName = new DataGridViewTextBoxColumn
			{
				HeaderText = "Name",
				Name = "Name",
				Width = 150,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			DataGridViewTextBoxColumn headerValue = new DataGridViewTextBoxColumn
			{
				HeaderText = "Value",
				Name = "Value",
				AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill,
				SortMode = DataGridViewColumnSortMode.NotSortable
			};
			Grid.Columns.AddRange(new DataGridViewColumn[]
			{
				headerTime, headerPath, headerType, headerName, headerValue
			});
		}

		public override void SetRow(LogDataCommon data, DataGridViewRow theRow)
		{
			MonitorLog varLog = (MonitorLog)data;
			theRow.Tag = varLog;
			theRow.Cells["Time"].Value = varLog.Time;
			theRow.Cells["Type"].Value = varLog.SourceType;
			theRow.Cells["Path"].Value = varLog.Path;
			theRow.Cells["Name"].Value = varLog.Name;
			theRow.Cells["Value"].Value = varLog.Value;
		}

		public override bool CheckFilter(LogDataCommon data, LogFilter filter)
		{
			// An entry matches if any search string occurs case-insensitively in its Path. For
			// example, "pump" matches "Plant/Pump1". An empty search list makes Any return false.
			return filter.SearchStrings.Any(s => ((MonitorLog)data).Path.ToLower().Contains(s.ToLower()));
		}

		void toolStripButtonRecord_Click(object sender, EventArgs e)
		{
			// Flips the stored flag, shows it on the button, then sends the new state to the
			// configuration.
			mMonitor = toolStripButtonRecord.Checked = !mMonitor;
			this.Config.Configuration.CallFunction("SetMonitorStatus", new object[] { toolStripButtonRecord.Checked });
		}
	}
}
