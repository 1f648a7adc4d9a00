/*
 * Lists, adds and deletes doctypes rows through one connection that is opened on load and closed
 * on Closing. Each change reloads the list from the table.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace PersonalDocuments
{
	/// <summary>
	/// Document type manager: the types offered by the classification dialog.
	/// </summary>
	public class DocumentTypes : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListBox lstTypes;
		private System.Windows.Forms.TextBox txtType;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.Button btnClose;
		private OleDbConnection cn = null;

		public DocumentTypes()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lstTypes = new System.Windows.Forms.ListBox();
			this.txtType = new System.Windows.Forms.TextBox();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnDelete = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lstTypes
			// 
			this.lstTypes.Location = new System.Drawing.Point(8, 8);
			this.lstTypes.Name = "lstTypes";
			this.lstTypes.Size = new System.Drawing.Size(200, 186);
			this.lstTypes.Sorted = true;
			this.lstTypes.TabIndex = 2;
			// 
			// txtType
			// 
			this.txtType.Location = new System.Drawing.Point(8, 204);
			this.txtType.Name = "txtType";
			this.txtType.Size = new System.Drawing.Size(200, 20);
			this.txtType.TabIndex = 0;
			// 
			// btnAdd
			// 
			this.btnAdd.Location = new System.Drawing.Point(216, 202);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.TabIndex = 1;
			this.btnAdd.Text = "Add";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// btnDelete
			// 
			this.btnDelete.Location = new System.Drawing.Point(216, 8);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "Delete";
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(216, 236);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "Close";
			// 
			// DocumentTypes
			// 
			this.AcceptButton = this.btnAdd;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(300, 268);
			this.Controls.Add(this.lstTypes);
			this.Controls.Add(this.txtType);
			this.Controls.Add(this.btnAdd);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DocumentTypes";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Document Types";
			this.Load += new System.EventHandler(this.DocumentTypes_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.DocumentTypes_Closing);
			this.ResumeLayout(false);
		}

		private void DocumentTypes_Load(object sender, System.EventArgs e)
		{
			this.cn = new OleDbConnection(Form1.cs);
			this.cn.Open();
			LoadTypes();
		}

		private void DocumentTypes_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.cn != null && this.cn.State == ConnectionState.Open)
				this.cn.Close();
		}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			string name = this.txtType.Text.Trim();
			if(name == "")
			{
				MessageBox.Show("Please type the name of the new document type.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// Duplicate names are refused by counting matching rows before inserting. The name was
			// trimmed first, so " Bills " and "Bills" are checked as the same name.
			OleDbCommand cmd = new OleDbCommand("SELECT COUNT(*) FROM [doctypes] WHERE TypeName = ?", this.cn);
			cmd.Parameters.AddWithValue("@TypeName", name);
			if(Convert.ToInt32(cmd.ExecuteScalar()) > 0)
			{
				MessageBox.Show("The document type \"" + name + "\" already exists.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			cmd = new OleDbCommand("INSERT INTO [doctypes] (TypeName) VALUES (?)", this.cn);
			cmd.Parameters.AddWithValue("@TypeName", name);
			cmd.ExecuteNonQuery();
			this.txtType.Text = "";
			LoadTypes();
			// Focus returns to the box so several types can be entered in a row. Because Add is
			// the AcceptButton, pressing Enter adds each one.
			this.txtType.Focus();
		}

		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if(this.lstTypes.SelectedItem == null)
				return;
			// Deletes by name, so every row with that name is removed. docindexes rows that use
			// the type are not touched here.
			OleDbCommand cmd = new OleDbCommand("DELETE FROM [doctypes] WHERE TypeName = ?", this.cn);
			cmd.Parameters.AddWithValue("@TypeName", this.lstTypes.SelectedItem.ToString());
			cmd.ExecuteNonQuery();
			LoadTypes();
		}

		private void LoadTypes()
		{
			this.lstTypes.Items.Clear();
			// There is no ORDER BY here because lstTypes.Sorted keeps the list alphabetical
			// whatever order the rows arrive in.
			OleDbCommand cmd = new OleDbCommand("SELECT TypeName FROM [doctypes]", this.cn);
			using(OleDbDataReader reader = cmd.ExecuteReader())
			{
				while(reader.Read())
					this.lstTypes.Items.Add(reader[0].ToString());
			}
		}
	}
}
