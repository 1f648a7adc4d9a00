/*
 * Loads the proxy values from the current user's registry key into the text boxes when the form
 * opens. It writes them back when OK is pressed, and Cancel writes nothing.
 */
using Microsoft.Win32;

namespace PersonalDocuments
{
	/// <summary>
	/// Options > Connection Settings for Web Update: the proxy that WindowsUpdate.ReadProxySettings reads.
	/// </summary>
	public class ProxySettings : System.Windows.Forms.Form
	{
		private const string KeyName = @"Software\Brivanex Software\Proxy";
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.TextBox txtServer;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblDomain;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public ProxySettings()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblDomain = new System.Windows.Forms.Label();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 16);
			this.lblServer.Size = new System.Drawing.Size(88, 16);
			this.lblServer.Text = "Proxy server:";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(96, 12);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(184, 20);
			this.txtServer.TabIndex = 0;
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(8, 44);
			this.lblPort.Size = new System.Drawing.Size(88, 16);
			this.lblPort.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(96, 40);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(64, 20);
			this.txtPort.TabIndex = 1;
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(8, 72);
			this.lblUser.Size = new System.Drawing.Size(88, 16);
			this.lblUser.Text = "User:";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(96, 68);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(184, 20);
			this.txtUser.TabIndex = 2;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(8, 100);
			this.lblPassword.Size = new System.Drawing.Size(88, 16);
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(96, 96);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(184, 20);
			this.txtPassword.TabIndex = 3;
			// 
			// lblDomain
			// 
			this.lblDomain.Location = new System.Drawing.Point(8, 128);
			this.lblDomain.Size = new System.Drawing.Size(88, 16);
			this.lblDomain.Text = "Domain:";
			// 
			// txtDomain
			// 
			this.txtDomain.Location = new System.Drawing.Point(96, 124);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(184, 20);
			this.txtDomain.TabIndex = 4;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(124, 160);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 5;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(205, 160);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "Cancel";
			// 
			// ProxySettings
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(292, 194);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblServer, this.txtServer, this.lblPort, this.txtPort, this.lblUser, this.txtUser,
				this.lblPassword, this.txtPassword, this.lblDomain, this.txtDomain, this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProxySettings";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Connection Settings for Web Update";
			this.Load += new System.EventHandler(this.ProxySettings_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void ProxySettings_Load(object sender, System.EventArgs e)
		{
			// CreateSubKey is used for reading too, so merely opening the form creates the key if
			// it is absent.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName);
			this.txtServer.Text = key.GetValue("Server", "").ToString();
			// An unset port shows 8080. The port is kept as text, not as a number.
			this.txtPort.Text = key.GetValue("Port", "8080").ToString();
			this.txtUser.Text = key.GetValue("User", "").ToString();
			this.txtPassword.Text = key.GetValue("Password", "").ToString();
			this.txtDomain.Text = key.GetValue("Domain", "").ToString();
			key.Close();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName);
			// Server, port and domain are trimmed, but user and password are saved exactly as
			// typed. OK's DialogResult then closes the form after this handler.
			key.SetValue("Server", this.txtServer.Text.Trim());
			key.SetValue("Port", this.txtPort.Text.Trim());
			key.SetValue("User", this.txtUser.Text);
			key.SetValue("Password", this.txtPassword.Text);
			key.SetValue("Domain", this.txtDomain.Text.Trim());
			key.Close();
		}
	}
}
