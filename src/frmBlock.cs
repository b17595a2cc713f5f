using System;
using System.Drawing;
using System.Windows.Forms;

namespace Nordeza
{
    /// <summary>The "keyboard not connected" dialog that frmMain shows modally when no Nordeza keyboard is found.</summary>
    public class frmBlock : Form
    {
        private readonly Label messageLabel;
        private readonly Button okButton;

        public frmBlock()
        {
            messageLabel = new Label();
            okButton = new Button();
            SuspendLayout();

            messageLabel.Name = "messageLabel";
            messageLabel.Location = new Point(16, 16);
            messageLabel.Size = new Size(348, 52);
            messageLabel.ForeColor = Color.White;
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            messageLabel.Text = "No Nordeza keyboard was found. Please connect your keyboard.";

            okButton.Name = "okButton";
            okButton.Location = new Point(150, 78);
            okButton.Size = new Size(80, 26);
            okButton.Text = "OK";
            okButton.FlatStyle = FlatStyle.Flat;
            okButton.BackColor = Color.FromArgb(162, 0, 0);
            okButton.ForeColor = Color.White;
            okButton.DialogResult = DialogResult.OK;
            okButton.Click += new EventHandler(OnOkClick);

            AcceptButton = okButton;
            CancelButton = okButton;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(30, 30, 30);
            ClientSize = new Size(380, 116);
            Controls.Add(messageLabel);
            Controls.Add(okButton);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmBlock";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Nordeza";
            TopMost = true;
            ResumeLayout(false);
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
