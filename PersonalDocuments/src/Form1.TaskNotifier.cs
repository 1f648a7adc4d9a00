/*
 * Builds a borderless topmost popup with Form1's notifyBg and notifyClose images and shows it
 * non-modally. ShowTaskNotifier therefore returns at once. The popup closes on its timer tick or
 * when the close label is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PersonalDocuments
{
	public partial class Form1
	{
		/// <summary>
		/// Shows the greeting popup at the bottom right of the screen; it closes itself after 8 seconds.
		/// </summary>
		private void ShowTaskNotifier(string title, string text)
		{
			TaskNotifier notifier = new TaskNotifier(title, text, this.notifyBg.Image, this.notifyClose.Image);
			notifier.Show();
		}

		private class TaskNotifier : System.Windows.Forms.Form
		{
			private IContainer components;
			private Label lblTitle;
			private Label lblText;
			private Label lblClose;
			private Timer timer1;

			public TaskNotifier(string title, string text, Image background, Image close)
			{
				this.InitializeComponent();
				this.Text = title;
				this.lblTitle.Text = title;
				this.lblText.Text = text;
				this.BackgroundImage = background;
				this.lblClose.Image = close;
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				// The position is computed after InitializeComponent has set the size. With no
				// border, Width and Height equal the 262x130 client area. For example, a 1920x1040
				// working area puts the popup at (1650, 902).
				this.Location = new Point(area.Right - this.Width - 8, area.Bottom - this.Height - 8);
			}

			protected override bool ShowWithoutActivation
			{
				// Showing without activation leaves focus in whatever window the user is working
				// in.
				get { return true; }
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && this.components != null)
				{
					this.components.Dispose();
				}
				base.Dispose(disposing);
			}

			private void InitializeComponent()
			{
				this.components = new Container();
				this.lblTitle = new Label();
				this.lblText = new Label();
				this.lblClose = new Label();
				this.timer1 = new Timer(this.components);
				this.SuspendLayout();
				// 
				// lblTitle
				// 
				this.lblTitle.BackColor = Color.Transparent;
				this.lblTitle.Font = new Font("Arial", 9F, FontStyle.Bold);
				this.lblTitle.Location = new Point(10, 10);
				this.lblTitle.Name = "lblTitle";
				this.lblTitle.Size = new Size(220, 18);
				// 
				// lblText
				// 
				this.lblText.BackColor = Color.Transparent;
				this.lblText.Location = new Point(10, 36);
				this.lblText.Name = "lblText";
				this.lblText.Size = new Size(240, 84);
				// 
				// lblClose
				// 
				this.lblClose.BackColor = Color.Transparent;
				this.lblClose.Cursor = Cursors.Hand;
				this.lblClose.Location = new Point(238, 8);
				this.lblClose.Name = "lblClose";
				this.lblClose.Size = new Size(16, 16);
				this.lblClose.Text = "×";
				this.lblClose.TextAlign = ContentAlignment.MiddleCenter;
				this.lblClose.Click += new EventHandler(this.lblClose_Click);
				// 
				// timer1
				// 
				this.timer1.Enabled = true;
				this.timer1.Interval = 8000;
				this.timer1.Tick += new EventHandler(this.timer1_Tick);
				// 
				// TaskNotifier
				// 
				this.BackColor = Color.FromArgb(220, 232, 250);
				this.BackgroundImageLayout = ImageLayout.Stretch;
				this.ClientSize = new Size(262, 130);
				this.Controls.Add(this.lblClose);
				this.Controls.Add(this.lblText);
				this.Controls.Add(this.lblTitle);
				this.FormBorderStyle = FormBorderStyle.None;
				this.Name = "TaskNotifier";
				this.ShowInTaskbar = false;
				this.StartPosition = FormStartPosition.Manual;
				this.TopMost = true;
				this.Paint += new PaintEventHandler(this.TaskNotifier_Paint);
				this.ResumeLayout(false);
			}

			private void TaskNotifier_Paint(object sender, PaintEventArgs e)
			{
				e.Graphics.DrawRectangle(Pens.SteelBlue, 0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1);
			}

			private void lblClose_Click(object sender, EventArgs e)
			{
				this.Close();
			}

			private void timer1_Tick(object sender, EventArgs e)
			{
				// The timer is stopped before closing so it cannot tick again.
				this.timer1.Enabled = false;
				this.Close();
			}
		}
	}
}
