/*
 * Shows a small dialog that checks for and installs updates, first for the application and
 * otherwise for its update engine. The constructor loads proxy settings from the current user's
 * registry and enables a one-second timer, and the first tick runs the whole check on the UI
 * thread. Progress events from SoftwareUpdate drive the bar and label. In silent mode the tick
 * shows the form only when an update is found, and the up-to-date and error messages are not
 * shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Brivanex.Internet;

namespace PersonalDocuments
{
	public class WindowsUpdate : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProgress;
		private System.Windows.Forms.ProgressBar progressBar1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private string appVersion = Splash.GetBuildNumber();
		string proxyServer = "proxy.corp.example";
		string proxyUser = "proxyuser";
		string proxyPassword = "<proxy-password>";
		string proxyDomain = "EXAMPLEDOMAIN";
		string proxyPort = "8080";
		private System.Windows.Forms.Timer timer1;
		private bool silent = false;
		private PersonalDocuments.Form1 mainform = null;
		/// <summary>
		/// When silent is true, the up-to-date and error message boxes are not shown, and the form
		/// is shown just before an update starts downloading.
		/// </summary>
		public WindowsUpdate(bool silent, PersonalDocuments.Form1 mainform)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.silent = silent;
			timer1.Enabled = true;
			this.mainform = mainform;
			// This overwrites the field initial values, so SoftwareUpdate receives whatever the
			// registry holds.
			ReadProxySettings();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.lblProgress = new System.Windows.Forms.Label();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// lblProgress
			// 
			this.lblProgress.AutoSize = true;
			this.lblProgress.Location = new System.Drawing.Point(8, 16);
			this.lblProgress.Name = "lblProgress";
			this.lblProgress.Size = new System.Drawing.Size(109, 16);
			this.lblProgress.TabIndex = 0;
			this.lblProgress.Text = "Personal Documents";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(8, 32);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(272, 16);
			this.progressBar1.TabIndex = 1;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 1000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// WindowsUpdate
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 80);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar1);
			this.Controls.Add(this.lblProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WindowsUpdate";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Web Update";
			this.Load += new System.EventHandler(this.WindowsUpdate_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void WindowsUpdate_Load(object sender, System.EventArgs e)
		{
			this.lblProgress.Text = "Personal Documents";
		}

		private void ReadProxySettings()
		{
			Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser;
			// The key is opened writable and created if absent. Missing values then read as empty
			// strings, except Port, which reads as "8080".
			Microsoft.Win32.RegistryKey key = currentUser.OpenSubKey(@"Software\Brivanex Software\Proxy", true);
			if(null == key)
			{
				key = currentUser.CreateSubKey(@"Software\Brivanex Software\Proxy");
			}
			proxyServer = key.GetValue("Server", "").ToString();
			proxyUser = key.GetValue("User", "").ToString();
			proxyPassword = key.GetValue("Password", "").ToString();
			proxyDomain = key.GetValue("Domain", "").ToString();
			proxyPort = key.GetValue("Port", "8080").ToString();
			key.Close();
			currentUser.Close();
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Disabling the timer first makes the check run once; otherwise the timer would tick
			// again every 1000 ms while DoEvents and message boxes pump messages.
			this.timer1.Enabled = false;
			// DoEvents lets the dialog paint before the blocking network work begins.
			System.Windows.Forms.Application.DoEvents();
			try
			{
				string version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
				this.lblProgress.Text = "Checking for new version...";
				System.Windows.Forms.Application.DoEvents();
				string xmlfile = System.Configuration.ConfigurationSettings.AppSettings["UpdateXml"];
				SoftwareUpdate software = new SoftwareUpdate(xmlfile, proxyServer, proxyPort, proxyUser, proxyPassword, proxyDomain);
				software.OnDownloadData += new Brivanex.Internet.SoftwareUpdate.DownloadData(softwareUpdate_OnDownloadData);
				int updatesFound;
				string[] fileToDownload, engineFileToDownload;
				string exeFilePath = System.Windows.Forms.Application.StartupPath + "\\SoftwareUpdater.exe";
				// The engine's version is read before either check so it is ready for the second
				// branch.
				string engineVersion = software.GetAssemblyFileVersion(exeFilePath);
				// An application update takes precedence; the engine is checked only when the
				// application has none, so one tick applies at most one of the two.
				if (software.IsNewVersionAvailable("PERSONAL DOCUMENTS", version, out updatesFound, out fileToDownload) == true)
				{
					if (this.silent == true) this.Show();
					System.Windows.Forms.MessageBox.Show("A new update is available. Your software will be updated, press OK to continue", "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);
					foreach (string fileName in fileToDownload)
					{
						software.Download(fileName);
					}
					// All listed files are downloaded before the updater executable's path is
					// handed to ApplyUpdates.
					software.ApplyUpdates(exeFilePath);
				}
				else if (software.IsNewVersionAvailable("UPDATE ENGINE", engineVersion, out updatesFound, out engineFileToDownload) == true)
				{
					if (this.silent == true) this.Show();
					foreach (string fileName in engineFileToDownload)
					{
						software.Download(fileName);
					}
					software.ApplyEngineUpdates(exeFilePath);
					this.Close();
				}
				else
				{
					if (this.silent == false) System.Windows.Forms.MessageBox.Show("You have the latest version already of Personal Documents", "Done", MessageBoxButtons.OK, MessageBoxIcon.Information);
					this.Close();
				}
			}
			catch(Exception ex)
			{
				// Any failure in checking, downloading or applying ends here, and the form closes
				// whether or not the message is shown.
				if (this.silent == false)
				{
					System.Windows.Forms.MessageBox.Show(ex.Message + "\n\nUnable to perform update. Please check your firewall settings", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				this.Close();
			}
		}
		private void softwareUpdate_OnDownloadData(object sender, Brivanex.Internet.SoftwareUpdateEventArgs e)
		{
			this.progressBar1.Minimum = 0;
			// Maximum is reset on every event before Value is set, because ProgressBar rejects a
			// Value outside Minimum to Maximum. For example, 1200 of 5000 bytes fills 24% of the
			// bar.
			this.progressBar1.Maximum = e.totalDownloadSize;
			this.progressBar1.Value = e.bytesReadSoFar;
			this.lblProgress.Text = "Downloaded " + e.bytesReadSoFar + " bytes of a total of " + e.totalDownloadSize;
			// DoEvents repaints the bar and label between chunks, since the download runs from the
			// tick handler.
			System.Windows.Forms.Application.DoEvents();
		}
	}
}
