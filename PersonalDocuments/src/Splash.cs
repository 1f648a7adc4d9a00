/*
 * A borderless, topmost splash that shows the assembly version and closes itself when timer1 first
 * ticks, 2.5 seconds after the form is built. The form is 400 by 200, so the activation code row
 * at y 204 shows only when a caller enlarges the form; a caller that keeps it open must also
 * disable the public timer1.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace PersonalDocuments
{
	/// <summary>
	/// The start-up splash; Form1 also shows it as the About box, made taller to show the activation code.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private IContainer components;
		private Panel pnlHeader;
		private Label lblProduct;
		private Label lblVersion;
		private Label lblCopyright;
		private Label lblActivationCode;
		public TextBox txtActivationCode;
		private Button btnOK;
		public Timer timer1;

		public Splash()
		{
			this.InitializeComponent();
			this.lblVersion.Text = "Version " + GetBuildNumber();
		}

		public static string GetBuildNumber()
		{
			// GetEntryAssembly can return null, so this assembly's version is the fallback.
			Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(Splash).Assembly;
			return assembly.GetName().Version.ToString();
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
			this.pnlHeader = new Panel();
			this.lblProduct = new Label();
			this.lblVersion = new Label();
			this.lblCopyright = new Label();
			this.lblActivationCode = new Label();
			this.txtActivationCode = new TextBox();
			this.btnOK = new Button();
			this.timer1 = new Timer(this.components);
			this.pnlHeader.SuspendLayout();
			this.SuspendLayout();
			// 
			// pnlHeader
			// 
			this.pnlHeader.BackColor = Color.FromArgb(0, 51, 102);
			this.pnlHeader.Controls.Add(this.lblProduct);
			this.pnlHeader.Location = new Point(0, 0);
			this.pnlHeader.Name = "pnlHeader";
			this.pnlHeader.Size = new Size(400, 90);
			// 
			// lblProduct
			// 
			this.lblProduct.Font = new Font("Arial", 22F, FontStyle.Bold);
			this.lblProduct.ForeColor = Color.White;
			this.lblProduct.Location = new Point(16, 24);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new Size(370, 42);
			this.lblProduct.Text = "Personal Documents";
			// 
			// lblVersion
			// 
			this.lblVersion.Font = new Font("Arial", 10F, FontStyle.Bold);
			this.lblVersion.Location = new Point(20, 106);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new Size(360, 20);
			// 
			// lblCopyright
			// 
			this.lblCopyright.Location = new Point(20, 150);
			this.lblCopyright.Name = "lblCopyright";
			this.lblCopyright.Size = new Size(360, 36);
			this.lblCopyright.Text = "© Copyright 2005-2006 Brivanex Software\nAll rights reserved.";
			// 
			// lblActivationCode
			// 
			this.lblActivationCode.Location = new Point(12, 209);
			this.lblActivationCode.Name = "lblActivationCode";
			this.lblActivationCode.Size = new Size(96, 16);
			this.lblActivationCode.Text = "Activation code:";
			// 
			// txtActivationCode
			// 
			this.txtActivationCode.Location = new Point(108, 206);
			this.txtActivationCode.Name = "txtActivationCode";
			this.txtActivationCode.ReadOnly = true;
			this.txtActivationCode.Size = new Size(206, 20);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(320, 204);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(68, 24);
			this.btnOK.Text = "OK";
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 2500;
			this.timer1.Tick += new EventHandler(this.timer1_Tick);
			// 
			// Splash
			// 
			this.AcceptButton = this.btnOK;
			this.BackColor = Color.White;
			this.CancelButton = this.btnOK;
			this.ClientSize = new Size(400, 200);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtActivationCode);
			this.Controls.Add(this.lblActivationCode);
			this.Controls.Add(this.lblCopyright);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.pnlHeader);
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "Splash";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Personal Documents";
			this.TopMost = true;
			this.pnlHeader.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void timer1_Tick(object sender, EventArgs e)
		{
			// Disabled first so it does not tick again while the form closes.
			this.timer1.Enabled = false;
			this.Close();
		}
	}
}
