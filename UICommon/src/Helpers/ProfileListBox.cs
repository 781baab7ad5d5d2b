/*
 * Shows a scrollable list of connection profiles, with one child panel per profile, sorted by
 * LastTime in ascending order. Each row paints itself by finding its own index in Controls and
 * reading the profile at that index in Items, so the order of Controls and the order of Items must
 * stay the same. A left click selects a row and raises Connect, a right click selects it and
 * raises RightClick, and a double click only selects.
 */
using MelviLix.Client.Data;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace UICommon.Helpers
{
    public class ProfileListBox : Panel
    {
        /// <summary>
        /// Index into both Controls and mItems. It starts at 0 and is set to -1 whenever Items is
        /// replaced.
        /// </summary>
        int mSelectedIndex;
        /// <summary>
        /// Row height in pixels, used for each row panel, the scroll height and the paint layout.
        /// </summary>
        private int mHeight = 45;
        /// <summary>
        /// Stays null until Items is first set, so rows, and therefore click and paint events,
        /// exist only after that.
        /// </summary>
        private List<ConnectionProfile> mItems;

        /// <summary>
        /// Raised with the clicked profile for any mouse button other than right.
        /// </summary>
        public event EditClickedDelegate Connect;
        /// <summary>
        /// Raised with the clicked profile on a right click.
        /// </summary>
        public event DeleteClickedDelegate RightClick;

        public int SelectedIndex
        {
            get
            {
                return mSelectedIndex;
            }
            set
            {
                mSelectedIndex = value;

                // Scrolls only when the index is below the row count. For example, index 5 with 3
                // rows skips scrolling but still repaints.
                if (this.Controls.Count > mSelectedIndex)
                {
                    this.ScrollControlIntoView(this.Controls[mSelectedIndex]);
                }

                this.Invalidate();
            }
        }


        /// <summary>
        /// Holds the last profile assigned through SelectedItem. Replacing Items resets the index
        /// but not this value.
        /// </summary>
        private ConnectionProfile mSelectedItem { get; set; }

        public ConnectionProfile SelectedItem
        {
            get
            {
                return mSelectedItem;
            }
            set
            {
                // Null is ignored and the previous selection stays in place.
                if (value == null)
                {
                    return;
                }

                mSelectedItem = value;

                // The index is found with Equals, and a profile not in the list gives -1. Items
                // must already be set, because mItems is null until then.
                SelectedIndex = mItems.IndexOf(mSelectedItem);
            }
        }

        public List<ConnectionProfile> Items
        {
            get
            {
                return mItems;
            }
            set
            {
                // A null list is ignored and the current rows stay.
                if (value == null)
                {
                    return;
                }
                // Stores a sorted copy, so later changes to the caller's list do not reach the
                // rows. OrderBy is stable, so profiles with equal LastTime values keep their input
                // order.
                mItems = value.OrderBy(x => x.LastTime).ToList();
                // Sets the field directly, so the setter's scroll and repaint do not run.
                mSelectedIndex = -1;

                // Removed rows are disposed: left alive, they still get paint messages with no item behind them.
                foreach (Control row in this.Controls.Cast<Control>().ToList()) row.Dispose();

                // The scroll height is the sum of the row heights. For example, 4 profiles × 45 =
                // 180 pixels.
                this.AutoScrollMinSize = new Size(0, mItems.Count * mHeight);

                // Adds one row per profile in sorted order, so each row's Controls index equals
                // its profile's index in mItems.
                foreach (ConnectionProfile item in mItems)
                {
                    System.Windows.Forms.Panel holder = new Panel();
                    holder.Height = mHeight;
                    // With Top docking, each later-added row stacks above the earlier ones, so the
                    // newest LastTime appears first on screen.
                    holder.Dock = DockStyle.Top;

                    // Add item Panel to Controls collection
                    holder.Paint += new PaintEventHandler(pan_Paint);
                    holder.MouseClick += new MouseEventHandler(pan_Click);
                    // Entering a row focuses the list, as entering the list itself does, so key
                    // input reaches it.
                    holder.MouseEnter += ProfileListBox_Enter;
                    holder.DoubleClick += new EventHandler(pan_DoubleClick);

                    this.Controls.Add(holder);
                }
            }
        }

        /// <summary>
        /// Turns on AutoScroll so that the AutoScrollMinSize set by Items shows a scrollbar once
        /// the rows exceed the visible height.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ProfileListBox
            // 
            this.AutoScroll = true;
            this.ResumeLayout(false);

        }

        public ProfileListBox()
        {
            InitializeComponent();
            // Hovering over the list takes focus, so keys reach it without a click.
            this.MouseEnter += new EventHandler(ProfileListBox_Enter);
            this.BackColor = System.Drawing.Color.Transparent;
        }

        void ProfileListBox_Enter(object sender, EventArgs e)
        { this.Focus(); }

        /// <summary>
        /// Treats Return as an input key so it reaches this control's key events instead of the
        /// form's dialog-key handling. Other keys follow the base rule.
        /// </summary>
        protected override bool IsInputKey(Keys key)
        {
            if (key == Keys.Return || base.IsInputKey(key))
            {
                return true;
            }
            else
                return base.IsInputKey(key);
        }


        /// <summary>
        /// Maps the clicked row to its profile through the row's Controls index and selects it. It
        /// then raises RightClick for the right button and Connect for any other button.
        /// </summary>
        void pan_Click(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                SelectedIndex = this.Controls.IndexOf((Control)sender);

                // SelectedItem looks the index up again through mItems. If the same profile
                // appears twice by Equals, IndexOf returns the first position, so the selection
                // moves to the earlier row.
                SelectedItem = mItems[SelectedIndex];

                // Raised after the selection is set, so handlers can read SelectedItem.
                RightClick(SelectedItem);

                Invalidate();
            }
            else
            {
                SelectedIndex = this.Controls.IndexOf((Control)sender);

                SelectedItem = mItems[SelectedIndex];

                Connect(SelectedItem);

                Invalidate();
            }
        }

        /// <summary>
        /// Only selects. A double click fires MouseClick on its first click, so Connect has already
        /// been raised by then.
        /// </summary>
        void pan_DoubleClick(object sender, EventArgs e)
        {
            SelectedIndex = this.Controls.IndexOf((Control)sender);

            SelectedItem = mItems[SelectedIndex];
        }

        /// <summary>
        /// Redraws one row: the profile's ToString in bold on the first line, GetInfoText below it,
        /// both kept left of a 30-pixel strip, then a gray line along the bottom edge.
        /// </summary>
        void pan_Paint(object sender, PaintEventArgs e)
        {
            Control ctl = (Control)sender;

            // Depends on the row's Controls index matching its mItems index.
            int Index = this.Controls.IndexOf((Control)sender);
            bool Selected = (Index == SelectedIndex);
            string strName = Items[Index].UserName;
            string strStatus = Items[Index].GetInfoText();
            int intOffsetX = 3;
            int intButtonWidth = 30;
            // With the default height this is (45 - 30) / 2 = 7.
            int intButtonOffsetY = (mHeight - intButtonWidth) / 2;
            Pen pen;
            SolidBrush brush;
            SolidBrush logoBrush;

            if (Selected)
            {
                brush = new SolidBrush(System.Drawing.Color.Black);
                logoBrush = new SolidBrush(System.Drawing.Color.White);
                System.Drawing.Font fntTitle = new Font("Arial", 8, FontStyle.Regular);
                System.Drawing.Font fntName = new Font("Arial", 12, FontStyle.Bold);

                // Draws the name at x 3, y 6, clipped to the width left of the strip. For example,
                // a 300-pixel row gives 300 - 30 - 6 = 264 pixels.
                e.Graphics.DrawString(Items[Index].ToString(), fntName, brush, new Rectangle(intOffsetX, intOffsetX + 3, ctl.Width - intButtonWidth - 2 * intOffsetX, ctl.Height));
                // Draws the status 18 pixels lower, at y 24, with the same width.
                e.Graphics.DrawString(strStatus, fntTitle, brush, new Rectangle(intOffsetX, intOffsetX + 21, ctl.Width - intButtonWidth - 2 * intOffsetX, ctl.Height));

                // Brushes and fonts are created for each paint and disposed right after, so
                // repeated repaints do not accumulate GDI handles.
                logoBrush.Dispose();
                brush.Dispose();
                fntTitle.Dispose();
                fntName.Dispose();
            }
            else
            {
                brush = new SolidBrush(System.Drawing.Color.Black);
                System.Drawing.Font fntTitle = new Font("Arial", 8, FontStyle.Regular);
                System.Drawing.Font fntName = new Font("Arial", 12, FontStyle.Bold);

                e.Graphics.DrawString(Items[Index].ToString(), fntName, brush, new Rectangle(intOffsetX, intOffsetX + 3, ctl.Width - intButtonWidth - 2 * intOffsetX, ctl.Height));
                e.Graphics.DrawString(strStatus, fntTitle, brush, new Rectangle(intOffsetX, intOffsetX + 21, ctl.Width - intButtonWidth - 2 * intOffsetX, ctl.Height));

                brush.Dispose();
                fntTitle.Dispose();
                fntName.Dispose();
            }

            pen = new Pen(Color.DarkGray);
            // Draws the separator at y 44 on a 45-pixel row, the last pixel row inside the panel.
            e.Graphics.DrawLine(pen, 0, mHeight - 1, ctl.Width, mHeight - 1);
            pen.Dispose();
        }

        /// <summary>
        /// Both delegates receive the profile that was clicked.
        /// </summary>
        public delegate void EditClickedDelegate(ConnectionProfile profile);
        public delegate void DeleteClickedDelegate(ConnectionProfile profile);
    }
}
