/*
 * On load it shows the file in Form1's browser control, opens a database connection with Form1.cs
 * and fills the type list from doctypes. Save copies the file, inserts the index row and shows a
 * tray balloon. Closing closes the connection and destroys the window handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace PersonalDocuments
{
	/// <summary>
	/// Files one document in the library: the file is copied to the storage folder under its own
	/// name and a docindexes row records its bare file name, type, keywords and date.
	/// </summary>
	public class DocumentClassification : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblCount;
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.Label lblKeywords;
		private System.Windows.Forms.TextBox txtKeywords;
		private System.Windows.Forms.Label lblDate;
		private System.Windows.Forms.DateTimePicker dtpDate;
		private System.Windows.Forms.Button btnSave;
		private System.Windows.Forms.Button btnCancel;
		private OleDbConnection cn = null;
		private Form1 mainForm;
		private NETXP.Components.NotifyIconEx notifyIcon;
		private string file;
		/// <summary>
		/// One-based position of this file in the batch. When it equals total, a successful save
		/// enables Form1's tmrRegisterInfo timer.
		/// </summary>
		private int index;
		private int total;

		public DocumentClassification(Form1 mainForm, NETXP.Components.NotifyIconEx notifyIcon, string file, int index, int total)
		{
			InitializeComponent();
			this.mainForm = mainForm;
			this.notifyIcon = notifyIcon;
			this.file = file;
			this.index = index;
			this.total = total;
		}

		private void InitializeComponent()
		{
			this.lblCount = new System.Windows.Forms.Label();
			this.lblType = new System.Windows.Forms.Label();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.lblKeywords = new System.Windows.Forms.Label();
			this.txtKeywords = new System.Windows.Forms.TextBox();
			this.lblDate = new System.Windows.Forms.Label();
			this.dtpDate = new System.Windows.Forms.DateTimePicker();
			this.btnSave = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCount
			// 
			this.lblCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblCount.Location = new System.Drawing.Point(8, 8);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(304, 16);
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(8, 36);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(96, 16);
			this.lblType.Text = "Document type";
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Location = new System.Drawing.Point(112, 32);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(200, 21);
			this.cboType.TabIndex = 0;
			// 
			// lblKeywords
			// 
			this.lblKeywords.Location = new System.Drawing.Point(8, 66);
			this.lblKeywords.Name = "lblKeywords";
			this.lblKeywords.Size = new System.Drawing.Size(96, 16);
			this.lblKeywords.Text = "Keywords";
			// 
			// txtKeywords
			// 
			this.txtKeywords.Location = new System.Drawing.Point(112, 62);
			this.txtKeywords.Name = "txtKeywords";
			this.txtKeywords.Size = new System.Drawing.Size(200, 20);
			this.txtKeywords.TabIndex = 1;
			// 
			// lblDate
			// 
			this.lblDate.Location = new System.Drawing.Point(8, 96);
			this.lblDate.Name = "lblDate";
			this.lblDate.Size = new System.Drawing.Size(96, 16);
			this.lblDate.Text = "Document date";
			// 
			// dtpDate
			// 
			this.dtpDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpDate.Location = new System.Drawing.Point(112, 92);
			this.dtpDate.Name = "dtpDate";
			this.dtpDate.Size = new System.Drawing.Size(200, 20);
			this.dtpDate.TabIndex = 2;
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(156, 128);
			this.btnSave.Name = "btnSave";
			this.btnSave.TabIndex = 3;
			this.btnSave.Text = "Save";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 128);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			// 
			// DocumentClassification
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(320, 160);
			this.Controls.Add(this.lblCount);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.lblKeywords);
			this.Controls.Add(this.txtKeywords);
			this.Controls.Add(this.lblDate);
			this.Controls.Add(this.dtpDate);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocumentClassification";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Document Classification";
			this.Load += new System.EventHandler(this.DocumentClassification_Load);
			this.Closed += new System.EventHandler(this.DocumentClassification_Closed);
			this.ResumeLayout(false);
		}

		private void DocumentClassification_Load(object sender, System.EventArgs e)
		{
			this.lblCount.Text = "Document " + this.index + " of " + this.total;
			this.mainForm.axWebBrowser1.Navigate(this.file);
			this.mainForm.axWebBrowser1.Visible = true;

			// The connection stays open for the dialog's lifetime so that btnSave_Click can reuse
			// it. It is closed in DocumentClassification_Closed.
			this.cn = new OleDbConnection(Form1.cs);
			this.cn.Open();
			OleDbCommand cmd = new OleDbCommand("SELECT TypeName FROM [doctypes] ORDER BY TypeName", this.cn);
			using(OleDbDataReader reader = cmd.ExecuteReader())
			{
				while(reader.Read())
					this.cboType.Items.Add(reader[0].ToString());
			}
		}

		private void DocumentClassification_Closed(object sender, System.EventArgs e)
		{
			if(this.cn != null && this.cn.State == ConnectionState.Open)
				this.cn.Close();
			// Form1 opens the next dialog only when FindWindow no longer finds this title, and a
			// closed modal form keeps its window until it is disposed.
			this.DestroyHandle();
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// The list is a DropDownList, so Text stays empty until a type is picked. An empty
			// doctypes table therefore means nothing can be saved.
			if(this.cboType.Text == "")
			{
				MessageBox.Show("Please choose a document type.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Backslashes become slashes before the name is taken, so a Windows-style path still
			// yields the bare name where '/' is the separator. For example, C:\in\bill.pdf gives
			// bill.pdf.
			string fileName = Path.GetFileName(this.file.Replace('\\', '/'));
			try
			{
				// Overwrite is true, so a stored file of the same name is replaced without a
				// prompt. If the copy throws, the message is shown and no row is inserted.
				File.Copy(this.file.Replace('\\', '/'), (Form1.storageFolder + "\\" + fileName).Replace('\\', '/'), true);
			}
			catch(Exception x)
			{
				MessageBox.Show(x.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// OleDb binds ? placeholders by position, so the parameters must be added in column
			// order. Their names are not used for matching.
			OleDbCommand cmd = new OleDbCommand("INSERT INTO [docindexes] (FileName, DocType, Keywords, DocDate, StoredDate) VALUES (?, ?, ?, ?, ?)", this.cn);
			cmd.Parameters.AddWithValue("@FileName", fileName);
			cmd.Parameters.AddWithValue("@DocType", this.cboType.Text);
			cmd.Parameters.AddWithValue("@Keywords", this.txtKeywords.Text.Trim());
			cmd.Parameters.AddWithValue("@DocDate", this.dtpDate.Value.Date);
			cmd.Parameters.AddWithValue("@StoredDate", DateTime.Now);
			cmd.ExecuteNonQuery();

			this.notifyIcon.ShowBalloon("Document stored", "Document " + this.index + " of " + this.total + " was stored as " + this.cboType.Text + ".", NETXP.Components.NotifyInfoFlags.Info, 1000);
			if (this.index == this.total)
				this.mainForm.tmrRegisterInfo.Enabled = true;
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
