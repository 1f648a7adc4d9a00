/*
 * A fixed-size dialog with six public text boxes (last name, first name, e-mail, city, state and
 * country) that the caller reads after it closes. OK and Cancel set DialogResult and double as the
 * Enter and Escape buttons, so the caller can tell a confirmed entry from a cancelled one.
 */
namespace PersonalDocuments
{
	/// <summary>
	/// Asks the user for the registration details that Form1.RegisterApp sends to the registration service.
	/// </summary>
	public class RegisterInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblIntro;
		private System.Windows.Forms.Label lblLastName;
		public System.Windows.Forms.TextBox txtLastName;
		private System.Windows.Forms.Label lblFirstName;
		public System.Windows.Forms.TextBox txtFirstName;
		private System.Windows.Forms.Label lblEmail;
		public System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.Label lblCity;
		public System.Windows.Forms.TextBox txtCity;
		private System.Windows.Forms.Label lblState;
		public System.Windows.Forms.TextBox txtState;
		private System.Windows.Forms.Label lblCountry;
		public System.Windows.Forms.TextBox txtCountry;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public RegisterInfo()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Tab indices follow the fields from top to bottom, then OK, then Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblIntro = new System.Windows.Forms.Label();
			this.lblLastName = new System.Windows.Forms.Label();
			this.txtLastName = new System.Windows.Forms.TextBox();
			this.lblFirstName = new System.Windows.Forms.Label();
			this.txtFirstName = new System.Windows.Forms.TextBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.lblCity = new System.Windows.Forms.Label();
			this.txtCity = new System.Windows.Forms.TextBox();
			this.lblState = new System.Windows.Forms.Label();
			this.txtState = new System.Windows.Forms.TextBox();
			this.lblCountry = new System.Windows.Forms.Label();
			this.txtCountry = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblIntro
			// 
			this.lblIntro.Location = new System.Drawing.Point(8, 8);
			this.lblIntro.Size = new System.Drawing.Size(296, 32);
			this.lblIntro.Text = "Please register your copy of Personal Documents. Your details are sent to Brivanex Software.";
			// 
			// lblLastName
			// 
			this.lblLastName.Location = new System.Drawing.Point(8, 52);
			this.lblLastName.Size = new System.Drawing.Size(80, 16);
			this.lblLastName.Text = "Last name:";
			// 
			// txtLastName
			// 
			this.txtLastName.Location = new System.Drawing.Point(88, 48);
			this.txtLastName.Name = "txtLastName";
			this.txtLastName.Size = new System.Drawing.Size(216, 20);
			this.txtLastName.TabIndex = 0;
			// 
			// lblFirstName
			// 
			this.lblFirstName.Location = new System.Drawing.Point(8, 80);
			this.lblFirstName.Size = new System.Drawing.Size(80, 16);
			this.lblFirstName.Text = "First name:";
			// 
			// txtFirstName
			// 
			this.txtFirstName.Location = new System.Drawing.Point(88, 76);
			this.txtFirstName.Name = "txtFirstName";
			this.txtFirstName.Size = new System.Drawing.Size(216, 20);
			this.txtFirstName.TabIndex = 1;
			// 
			// lblEmail
			// 
			this.lblEmail.Location = new System.Drawing.Point(8, 108);
			this.lblEmail.Size = new System.Drawing.Size(80, 16);
			this.lblEmail.Text = "E-mail:";
			// 
			// txtEmail
			// 
			this.txtEmail.Location = new System.Drawing.Point(88, 104);
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(216, 20);
			this.txtEmail.TabIndex = 2;
			// 
			// lblCity
			// 
			this.lblCity.Location = new System.Drawing.Point(8, 136);
			this.lblCity.Size = new System.Drawing.Size(80, 16);
			this.lblCity.Text = "City:";
			// 
			// txtCity
			// 
			this.txtCity.Location = new System.Drawing.Point(88, 132);
			this.txtCity.Name = "txtCity";
			this.txtCity.Size = new System.Drawing.Size(216, 20);
			this.txtCity.TabIndex = 3;
			// 
			// lblState
			// 
			this.lblState.Location = new System.Drawing.Point(8, 164);
			this.lblState.Size = new System.Drawing.Size(80, 16);
			this.lblState.Text = "State:";
			// 
			// txtState
			// 
			this.txtState.Location = new System.Drawing.Point(88, 160);
			this.txtState.Name = "txtState";
			this.txtState.Size = new System.Drawing.Size(216, 20);
			this.txtState.TabIndex = 4;
			// 
			// lblCountry
			// 
			this.lblCountry.Location = new System.Drawing.Point(8, 192);
			this.lblCountry.Size = new System.Drawing.Size(80, 16);
			this.lblCountry.Text = "Country:";
			// 
			// txtCountry
			// 
			this.txtCountry.Location = new System.Drawing.Point(88, 188);
			this.txtCountry.Name = "txtCountry";
			this.txtCountry.Size = new System.Drawing.Size(216, 20);
			this.txtCountry.TabIndex = 5;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(148, 220);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 6;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(229, 220);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			// 
			// RegisterInfo
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(316, 254);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
				this.lblIntro, this.lblLastName, this.txtLastName, this.lblFirstName, this.txtFirstName, this.lblEmail,
				this.txtEmail, this.lblCity, this.txtCity, this.lblState, this.txtState, this.lblCountry, this.txtCountry,
				this.btnOK, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RegisterInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Register Personal Documents";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
