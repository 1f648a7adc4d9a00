/*
 * A passive window with a label and a progress bar. Both controls are public, so the caller sets
 * the text and the value directly while it is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PersonalDocuments
{
	/// <summary>
	/// Small topmost window showing the progress of a backup or restore.
	/// </summary>
	public class Progress : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar progressBar1;
		public System.Windows.Forms.Label lblMessage;

		public Progress()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(304, 16);
			// 
			// lblMessage
			// 
			this.lblMessage.Location = new System.Drawing.Point(8, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(304, 16);
			// 
			// Progress
			// 
			this.ClientSize = new System.Drawing.Size(320, 58);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.progressBar1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Progress";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Please wait";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
	}
}
