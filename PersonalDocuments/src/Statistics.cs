/*
 * On load, opens its own connection from Form1.cs and lists each DocType in docindexes with its
 * row count, ordered by type. It sums the counts into the total label and closes the connection.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.OleDb;

namespace PersonalDocuments
{
	/// <summary>
	/// Counts of the stored documents, in all and per document type.
	/// </summary>
	public class Statistics : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTotal;
		private System.Windows.Forms.ListView lvTypes;
		private System.Windows.Forms.Button btnClose;

		public Statistics()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblTotal = new System.Windows.Forms.Label();
			this.lvTypes = new System.Windows.Forms.ListView();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblTotal
			// 
			this.lblTotal.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblTotal.Location = new System.Drawing.Point(8, 8);
			this.lblTotal.Name = "lblTotal";
			this.lblTotal.Size = new System.Drawing.Size(264, 16);
			// 
			// lvTypes
			// 
			this.lvTypes.Columns.Add("Document type", 170, System.Windows.Forms.HorizontalAlignment.Left);
			this.lvTypes.Columns.Add("Documents", 80, System.Windows.Forms.HorizontalAlignment.Right);
			this.lvTypes.FullRowSelect = true;
			this.lvTypes.Location = new System.Drawing.Point(8, 32);
			this.lvTypes.Name = "lvTypes";
			this.lvTypes.Size = new System.Drawing.Size(264, 176);
			this.lvTypes.TabIndex = 1;
			this.lvTypes.View = System.Windows.Forms.View.Details;
			// 
			// btnClose
			// 
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(197, 216);
			this.btnClose.Name = "btnClose";
			this.btnClose.TabIndex = 0;
			this.btnClose.Text = "Close";
			// 
			// Statistics
			// 
			this.AcceptButton = this.btnClose;
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(280, 248);
			this.Controls.Add(this.lblTotal);
			this.Controls.Add(this.lvTypes);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Statistics";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Statistics";
			this.Load += new System.EventHandler(this.Statistics_Load);
			this.ResumeLayout(false);
		}

		private void Statistics_Load(object sender, System.EventArgs e)
		{
			int total = 0;
			OleDbConnection cn = new OleDbConnection(Form1.cs);
			cn.Open();
			OleDbCommand cmd = new OleDbCommand("SELECT DocType, COUNT(*) FROM [docindexes] GROUP BY DocType ORDER BY DocType", cn);
			using(OleDbDataReader reader = cmd.ExecuteReader())
			{
				while(reader.Read())
				{
					ListViewItem item = new ListViewItem(reader[0].ToString());
					item.SubItems.Add(reader[1].ToString());
					this.lvTypes.Items.Add(item);
					// Convert.ToInt32 accepts whatever numeric type the provider returns for
					// COUNT(*). Counts 3 and 5 give "Documents in all: 8", and an empty table
					// gives 0.
					total += Convert.ToInt32(reader[1]);
				}
			}
			cn.Close();
			this.lblTotal.Text = "Documents in all: " + total;
		}
	}
}
