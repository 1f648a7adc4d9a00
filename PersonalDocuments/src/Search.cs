/*
 * Lets the user filter the docindexes table by type, keyword and date range, and act on one result
 * row. Search_Load opens a connection from Form1.cs, which later calls share until Search_Closing.
 * It then fills the type list with All followed by each doctypes name and runs a first search with
 * no filters. Open starts the row's file under Form1.storageFolder. Reassemble passes the row id,
 * with the scanner and tray objects given to the constructor, to a Reassembly dialog and then
 * searches again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;

namespace PersonalDocuments
{
	/// <summary>
	/// Finds stored documents by type, keywords and document date; a result can be opened or
	/// reassembled.
	/// </summary>
	public class Search : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblType;
		private System.Windows.Forms.ComboBox cboType;
		private System.Windows.Forms.Label lblKeywords;
		private System.Windows.Forms.TextBox txtKeywords;
		private System.Windows.Forms.CheckBox chkDate;
		private System.Windows.Forms.DateTimePicker dtpFrom;
		private System.Windows.Forms.Label lblTo;
		private System.Windows.Forms.DateTimePicker dtpTo;
		private System.Windows.Forms.Button btnSearch;
		private System.Windows.Forms.ListView lvResults;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.Button btnReassemble;
		private System.Windows.Forms.Button btnClose;
		/// <summary>
		/// Null until Search_Load, so DoSearch cannot run before the form loads.
		/// </summary>
		private OleDbConnection cn = null;
		private PegasusImaging.WinForms.TwainPro4.PICTwainPro picTwain;
		private NETXP.Components.NotifyIconEx notifyIcon;

		public Search(PegasusImaging.WinForms.TwainPro4.PICTwainPro picTwain, NETXP.Components.NotifyIconEx notifyIcon)
		{
			InitializeComponent();
			this.picTwain = picTwain;
			this.notifyIcon = notifyIcon;
		}

		private void InitializeComponent()
		{
			this.lblType = new System.Windows.Forms.Label();
			this.cboType = new System.Windows.Forms.ComboBox();
			this.lblKeywords = new System.Windows.Forms.Label();
			this.txtKeywords = new System.Windows.Forms.TextBox();
			this.chkDate = new System.Windows.Forms.CheckBox();
			this.dtpFrom = new System.Windows.Forms.DateTimePicker();
			this.lblTo = new System.Windows.Forms.Label();
			this.dtpTo = new System.Windows.Forms.DateTimePicker();
			this.btnSearch = new System.Windows.Forms.Button();
			this.lvResults = new System.Windows.Forms.ListView();
			this.btnOpen = new System.Windows.Forms.Button();
			this.btnReassemble = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblType
			// 
			this.lblType.Location = new System.Drawing.Point(8, 12);
			this.lblType.Name = "lblType";
			this.lblType.Size = new System.Drawing.Size(88, 16);
			this.lblType.Text = "Document type";
			// 
			// cboType
			// 
			this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboType.Location = new System.Drawing.Point(104, 8);
			this.cboType.Name = "cboType";
			this.cboType.Size = new System.Drawing.Size(160, 21);
			this.cboType.TabIndex = 0;
			// 
			// lblKeywords
			// 
			this.lblKeywords.Location = new System.Drawing.Point(280, 12);
			this.lblKeywords.Name = "lblKeywords";
			this.lblKeywords.Size = new System.Drawing.Size(64, 16);
			this.lblKeywords.Text = "Keywords";
			// 
			// txtKeywords
			// 
			this.txtKeywords.Location = new System.Drawing.Point(344, 8);
			this.txtKeywords.Name = "txtKeywords";
			this.txtKeywords.Size = new System.Drawing.Size(248, 20);
			this.txtKeywords.TabIndex = 1;
			// 
			// chkDate
			// 
			this.chkDate.Location = new System.Drawing.Point(8, 38);
			this.chkDate.Name = "chkDate";
			this.chkDate.Size = new System.Drawing.Size(96, 20);
			this.chkDate.TabIndex = 2;
			this.chkDate.Text = "Dated from";
			// 
			// dtpFrom
			// 
			this.dtpFrom.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpFrom.Location = new System.Drawing.Point(104, 38);
			this.dtpFrom.Name = "dtpFrom";
			this.dtpFrom.Size = new System.Drawing.Size(160, 20);
			this.dtpFrom.TabIndex = 3;
			// 
			// lblTo
			// 
			this.lblTo.Location = new System.Drawing.Point(280, 42);
			this.lblTo.Name = "lblTo";
			this.lblTo.Size = new System.Drawing.Size(64, 16);
			this.lblTo.Text = "to";
			// 
			// dtpTo
			// 
			this.dtpTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtpTo.Location = new System.Drawing.Point(344, 38);
			this.dtpTo.Name = "dtpTo";
			this.dtpTo.Size = new System.Drawing.Size(160, 20);
			this.dtpTo.TabIndex = 4;
			// 
			// btnSearch
			// 
			this.btnSearch.Location = new System.Drawing.Point(517, 37);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.TabIndex = 5;
			this.btnSearch.Text = "Search";
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// lvResults
			// 
			this.lvResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvResults.Columns.Add("Id", 40, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvResults.Columns.Add("Type", 100, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvResults.Columns.Add("Keywords", 170, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvResults.Columns.Add("Date", 80, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvResults.Columns.Add("File", 190, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvResults.FullRowSelect = true;
			this.lvResults.HideSelection = false;
			this.lvResults.Location = new System.Drawing.Point(8, 68);
			this.lvResults.MultiSelect = false;
			this.lvResults.Name = "lvResults";
			this.lvResults.Size = new System.Drawing.Size(584, 256);
			this.lvResults.TabIndex = 6;
			this.lvResults.View = System.Windows.Forms.View.Details;
			this.lvResults.DoubleClick += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnOpen
			// 
			this.btnOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOpen.Location = new System.Drawing.Point(338, 334);
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.TabIndex = 7;
			this.btnOpen.Text = "Open";
			this.btnOpen.Click += new System.EventHandler(this.btnOpen_Click);
			// 
			// btnReassemble
			// 
			this.btnReassemble.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnReassemble.Location = new System.Drawing.Point(421, 334);
			this.btnReassemble.Name = "btnReassemble";
			this.btnReassemble.Size = new System.Drawing.Size(88, 23);
			this.btnReassemble.TabIndex = 8;
			this.btnReassemble.Text = "Reassemble";
			this.btnReassemble.Click += new System.EventHandler(this.btnReassemble_Click);
			// 
			// btnClose
			// 
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(517, 334);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 9;
			this.btnClose.Text = "Close";
			// 
			// Search
			// 
			this.AcceptButton = this.btnSearch;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(600, 366);
			this.Controls.Add(this.lblType);
			this.Controls.Add(this.cboType);
			this.Controls.Add(this.lblKeywords);
			this.Controls.Add(this.txtKeywords);
			this.Controls.Add(this.chkDate);
			this.Controls.Add(this.dtpFrom);
			this.Controls.Add(this.lblTo);
			this.Controls.Add(this.dtpTo);
			this.Controls.Add(this.btnSearch);
			this.Controls.Add(this.lvResults);
			this.Controls.Add(this.btnOpen);
			this.Controls.Add(this.btnReassemble);
			this.Controls.Add(this.btnClose);
			this.MinimizeBox = false;
			this.Name = "Search";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Search Documents";
			this.Load += new System.EventHandler(this.Search_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Search_Closing);
			this.ResumeLayout(false);
		}

		private void Search_Load(object sender, System.EventArgs e)
		{
			this.cn = new OleDbConnection(Form1.cs);
			this.cn.Open();
			this.cboType.Items.Add("All");
			OleDbCommand cmd = new OleDbCommand("SELECT TypeName FROM [doctypes] ORDER BY TypeName", this.cn);
			using(OleDbDataReader reader = cmd.ExecuteReader())
			{
				while(reader.Read())
					this.cboType.Items.Add(reader[0].ToString());
			}
			this.cboType.SelectedIndex = 0;
			DoSearch();
		}

		private void Search_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(this.cn != null && this.cn.State == ConnectionState.Open)
				this.cn.Close();
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			DoSearch();
		}

		private void btnOpen_Click(object sender, System.EventArgs e)
		{
			if(this.lvResults.SelectedItems.Count == 0)
				return;
			// SubItems[4] is the File column, and every backslash becomes a slash: folder C:\Docs
			// and file 2006\bill.pdf give C:/Docs/2006/bill.pdf.
			string path = (Form1.storageFolder + "\\" + this.lvResults.SelectedItems[0].SubItems[4].Text).Replace('\\', '/');
			try
			{
				Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + path + "\"") : new ProcessStartInfo(path));
			}
			catch(Exception x)
			{
				this.notifyIcon.ShowBalloon("Open failed", path + "\n\n" + x.Message, NETXP.Components.NotifyInfoFlags.Error, 1000);
			}
		}

		private void btnReassemble_Click(object sender, System.EventArgs e)
		{
			if(this.lvResults.SelectedItems.Count == 0)
				return;
			// The item's Text is the Id column; the search afterwards shows the rows as they now
			// stand.
			Reassembly r = new Reassembly(this.picTwain, this.notifyIcon, this.lvResults.SelectedItems[0].Text);
			r.ShowDialog();
			DoSearch();
		}

		private void DoSearch()
		{
			// WHERE 1 = 1 lets each filter below be appended as AND whether or not another came
			// first.
			string query = "SELECT id, DocType, Keywords, DocDate, FileName FROM [docindexes] WHERE 1 = 1";
			ArrayList values = new ArrayList();
			// Index 0 is the All entry added in Search_Load, so it adds no type filter.
			if(this.cboType.SelectedIndex > 0)
			{
				query += " AND DocType = ?";
				values.Add(this.cboType.Text);
			}
			if(this.txtKeywords.Text.Trim() != "")
			{
				query += " AND Keywords LIKE ?";
				// The trimmed text is matched anywhere in Keywords: tax becomes %tax%.
				values.Add("%" + this.txtKeywords.Text.Trim() + "%");
			}
			if(this.chkDate.Checked)
			{
				query += " AND DocDate >= ? AND DocDate <= ?";
				values.Add(this.dtpFrom.Value.Date);
				values.Add(this.dtpTo.Value.Date);
			}
			OleDbCommand cmd = new OleDbCommand(query + " ORDER BY id", this.cn);
			// OLE DB binds ? markers by position, so the shared name does not matter and the
			// values must stay in the order their clauses were appended.
			foreach(object value in values)
				cmd.Parameters.AddWithValue("@value", value);
			this.lvResults.Items.Clear();
			using(OleDbDataReader reader = cmd.ExecuteReader())
			{
				while(reader.Read())
				{
					ListViewItem item = new ListViewItem(reader[0].ToString());
					item.SubItems.Add(reader[1].ToString());
					item.SubItems.Add(reader[2].ToString());
					item.SubItems.Add(String.Format("{0:d}", reader[3]));
					item.SubItems.Add(reader[4].ToString());
					this.lvResults.Items.Add(item);
				}
			}
		}
	}
}
