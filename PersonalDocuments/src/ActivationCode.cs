/*
 * A modal dialog that compares the typed code with the machine id from Form1, encrypted in ECB
 * mode. On a match it writes the code as a value under the current user's licenses registry key,
 * where later runs can find it. A wrong code shows an error and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using InnovativeSolutions.Encryption;
using Microsoft.Win32;

namespace PersonalDocuments
{
	/// <summary>
	/// Takes the activation code for this computer and stores it when it is the one Form1.ReadActivationKey accepts.
	/// </summary>
	public class ActivationCode : System.Windows.Forms.Form
	{
		private Label lblCode;
		private TextBox txtCode;
		private Button btnOK;
		private Button btnCancel;

		public ActivationCode()
		{
			this.InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblCode = new Label();
			this.txtCode = new TextBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// lblCode
			// 
			this.lblCode.Location = new Point(12, 12);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new Size(336, 20);
			this.lblCode.Text = "Enter the activation code you received for this computer:";
			// 
			// txtCode
			// 
			this.txtCode.Location = new Point(12, 38);
			this.txtCode.Name = "txtCode";
			this.txtCode.Size = new Size(336, 20);
			// 
			// btnOK
			// 
			this.btnOK.Location = new Point(192, 76);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 24);
			this.btnOK.Text = "OK";
			this.btnOK.Click += new EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(273, 76);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 24);
			this.btnCancel.Text = "Cancel";
			// 
			// ActivationCode
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(360, 112);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.txtCode);
			this.Controls.Add(this.lblCode);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ActivationCode";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Enter activation code";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			string code = this.txtCode.Text.Trim();
			// The code must equal the encrypted machine id exactly, case included, after trimming.
			// A null machine id rejects every code.
			if (Form1.MachineId == null || code != new Encrypt("ENCRYPTION_KEY_PLACEHOLDER").EncryptText(Form1.MachineId, CipherMode.ECB))
			{
				MessageBox.Show("The activation code is not valid for this computer.", "Activation",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			RegistryKey licenses = Registry.CurrentUser.CreateSubKey(@"Software\Brivanex Software\Licenses");
			licenses.SetValue("Personal Documents 1.0", code);
			licenses.Close();
			MessageBox.Show("Thank you for activating Personal Documents. Please restart the program.", "Activation",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
