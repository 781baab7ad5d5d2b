/*
 * Message box with a details area for long lists (e.g. the objects that use a node which is about
 * to be deleted). The warning style asks a question and closes with Yes or No; the error style
 * only informs and closes with OK. The icon is the system icon of the given MessageBoxIcon.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelviLix.Config.Forms
{
    public class AdvancedMessageBox : Form
    {
        private PictureBox pictureIcon;
        private Label labelMessage;
        private TextBox textBoxDetails;
        private Panel pnlBottom;
        private Button btnYes;
        private Button btnNo;

        /// <param name="style">Warning asks Yes/No, Error shows OK only.</param>
        /// <param name="message">The text above the details.</param>
        /// <param name="caption">Window title; empty gives the style's name.</param>
        /// <param name="details">Text of the details area (one line per item); empty hides it.</param>
        /// <param name="icon">System icon shown left of the message.</param>
        public AdvancedMessageBox(CMMsgBoxStyle style, string message, string caption, string details, MessageBoxIcon icon)
        {
            InitializeComponent();

            Text = string.IsNullOrEmpty(caption) ? style.ToString() : caption;
            labelMessage.Text = message ?? "";
            textBoxDetails.Text = details ?? "";
            textBoxDetails.Visible = !string.IsNullOrEmpty(details);
            pictureIcon.Image = GetSystemIcon(icon)?.ToBitmap();

            if (style == CMMsgBoxStyle.Warning)
            {
                btnYes.Text = "Yes";
                btnYes.DialogResult = DialogResult.Yes;
                btnNo.Text = "No";
                btnNo.DialogResult = DialogResult.No;
                AcceptButton = btnNo;
                CancelButton = btnNo;
            }
            else
            {
                btnYes.Visible = false;
                btnNo.Text = "OK";
                btnNo.DialogResult = DialogResult.OK;
                AcceptButton = btnNo;
                CancelButton = btnNo;
            }

            if (string.IsNullOrEmpty(details))
            {
                ClientSize = new Size(ClientSize.Width, 150);
            }
        }

        private static Icon GetSystemIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    return SystemIcons.Error;
                case MessageBoxIcon.Exclamation:
                    return SystemIcons.Exclamation;
                case MessageBoxIcon.Question:
                    return SystemIcons.Question;
                case MessageBoxIcon.Information:
                    return SystemIcons.Information;
                default:
                    return null;
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            DialogResult = ((Button)sender).DialogResult;
            Close();
        }

        private void InitializeComponent()
        {
            pictureIcon = new PictureBox();
            labelMessage = new Label();
            textBoxDetails = new TextBox();
            pnlBottom = new Panel();
            btnYes = new Button();
            btnNo = new Button();
            ((System.ComponentModel.ISupportInitialize)pictureIcon).BeginInit();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // pictureIcon
            // 
            pictureIcon.Location = new Point(12, 12);
            pictureIcon.Name = "pictureIcon";
            pictureIcon.Size = new Size(32, 32);
            pictureIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            // 
            // labelMessage
            // 
            labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelMessage.Location = new Point(56, 12);
            labelMessage.Name = "labelMessage";
            labelMessage.Size = new Size(410, 48);
            // 
            // textBoxDetails
            // 
            textBoxDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxDetails.BackColor = SystemColors.Window;
            textBoxDetails.Location = new Point(56, 66);
            textBoxDetails.Multiline = true;
            textBoxDetails.Name = "textBoxDetails";
            textBoxDetails.ReadOnly = true;
            textBoxDetails.ScrollBars = ScrollBars.Both;
            textBoxDetails.Size = new Size(410, 160);
            textBoxDetails.TabStop = false;
            textBoxDetails.WordWrap = false;
            // 
            // btnYes
            // 
            btnYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnYes.Location = new Point(310, 9);
            btnYes.Name = "btnYes";
            btnYes.Size = new Size(75, 35);
            btnYes.TabIndex = 0;
            btnYes.UseVisualStyleBackColor = true;
            btnYes.Click += Button_Click;
            // 
            // btnNo
            // 
            btnNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnNo.Location = new Point(391, 9);
            btnNo.Name = "btnNo";
            btnNo.Size = new Size(75, 35);
            btnNo.TabIndex = 1;
            btnNo.UseVisualStyleBackColor = true;
            btnNo.Click += Button_Click;
            // 
            // pnlBottom
            // 
            pnlBottom.Controls.Add(btnYes);
            pnlBottom.Controls.Add(btnNo);
            pnlBottom.Dock = DockStyle.Bottom;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Size = new Size(478, 50);
            // 
            // AdvancedMessageBox
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(478, 290);
            Controls.Add(pictureIcon);
            Controls.Add(labelMessage);
            Controls.Add(textBoxDetails);
            Controls.Add(pnlBottom);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AdvancedMessageBox";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)pictureIcon).EndInit();
            pnlBottom.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
