/*
 * Drives the document library through its main window. Each test calls Begin, which empties the
 * docindexes table and the storage folder, switches off the update timer, points the file dialogs
 * at a fresh temp folder and records the environment variables that End later puts back. Dialogs
 * are answered by registering steps with Answers or Ui.Answer before firing the handler that opens
 * them. Scans come from Tray, which fills the folder named by SCANNER_FOLDER. Results are checked
 * by querying the database with Sql and by reading stored PDFs back as colour indexes with Pages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using PegasusImaging.WinForms.ImagXpress7;
using PegasusImaging.WinForms.SSXBarcode3;
using Xunit;

namespace PersonalDocuments.Tests
{
	public class LibraryTests
	{
		/// <summary>
		/// Sheet colours. Pages reports each stored page as its index here, so a PDF of a red page
		/// then a lime page reads "01".
		/// </summary>
		static readonly Color[] colors = { Color.Red, Color.Lime, Color.Blue, Color.Yellow };
		/// <summary>
		/// Environment variables the tests change. Begin records their values in saved at the same
		/// indexes and End writes them back. The import test reaches XDG_CONFIG_HOME and
		/// XDG_DATA_HOME as vars[1] and vars[2].
		/// </summary>
		static readonly string[] vars = { "SCANNER_FOLDER", "XDG_CONFIG_HOME", "XDG_DATA_HOME" };
		/// <summary>
		/// A folder of its own for each test, since xUnit builds a new instance of the class for
		/// every test; End deletes it with everything in it.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "libtests-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Filled by Classify: for each dialog, its count line with flags, then each document type
		/// its combo offers.
		/// </summary>
		readonly List<string> log = new List<string>();
		/// <summary>
		/// Every dialog handed to a step of Answers, disposed in End before the open forms are
		/// closed.
		/// </summary>
		readonly List<Form> dialogs = new List<Form>();
		string[] saved;

		/// <summary>
		/// Opens a new connection to Form1.databasePath on each call and returns every row as the
		/// ToString of each column; a DELETE yields an empty list.
		/// </summary>
		static List<string[]> Sql(string sql)
		{
			List<string[]> rows = new List<string[]>();
			using (SqliteConnection cn = new SqliteConnection("Data Source=" + Form1.databasePath.Replace('\\', '/')))
			{
				cn.Open();
				using (SqliteDataReader r = new SqliteCommand(sql, cn).ExecuteReader())
					while (r.Read())
						rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => r[i].ToString()).ToArray());
			}
			return rows;
		}

		/// <summary>
		/// Path under Form1.storageFolder with forward slashes: Storage("a.pdf") is the folder plus
		/// "/a.pdf", and with no name it is the folder with a trailing slash.
		/// </summary>
		static string Storage(string name = "")
		{
			return (Form1.storageFolder + "/" + name).Replace('\\', '/');
		}

		Form1 Begin()
		{
			Directory.CreateDirectory(this.dir);
			Ui.ForgetUser();
			// A registered copy: the registration prompt that a stored document arms stays away.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Brivanex Software\Registration"))
				key.SetValue("Personal Documents", 1);
			Form1 f = Ui.Start();
			// The silent update check is not under test here and must not meet another test's update server.
			Ui.Run(() => Ui.Get<Timer>(f, "tmrCheckUpdate").Enabled = false);
			// The file dialogs open in the test's folder (the one remembered may be gone).
			foreach (string d in new[] { "openFileDialog1", "openFileDialog2", "saveFileDialog1" })
				Ui.Get<FileDialog>(f, d).InitialDirectory = this.dir;
			// Each test starts with an empty library: no index rows and no stored files. Document
			// types are not cleared, so a test that adds types removes them itself.
			Sql("DELETE FROM docindexes");
			foreach (string file in Directory.GetFiles(Storage()))
				File.Delete(file);
			// Recorded after the window has started, so End restores the values the test began
			// with.
			this.saved = vars.Select(Environment.GetEnvironmentVariable).ToArray();
			return f;
		}

		/// <summary>
		/// Undoes Begin in order: dialogs and forms go first and Ui.EndMain runs before the
		/// variables are restored and the test folder is deleted. A saved null removes the variable
		/// again.
		/// </summary>
		void End()
		{
			// Mono finalizes a closed dialog's owned forms at exit with their owner's fonts gone: dispose them now.
			Ui.Run(() => this.dialogs.ForEach(x => x.Dispose()));
			Ui.Run(() => Application.OpenForms.Cast<Form>().ToList().ForEach(x => x.Close()));
			Ui.EndMain();
			for (int i = 0; i < vars.Length; i++)
				Environment.SetEnvironmentVariable(vars[i], this.saved[i]);
			Ui.ForgetUser();
			Directory.Delete(this.dir, true);
		}

		/// <summary>
		/// Writes the image into the test folder and disposes it, so callers hand over a new image
		/// such as Page(...).
		/// </summary>
		string Save(Image image, string name, ImageFormat format)
		{
			string path = Path.Combine(this.dir, name);
			using (image)
				image.Save(path, format);
			return path;
		}

		Image Page(Color color)
		{
			// A 600 by 400 page of one colour. Pages reads only its centre pixel, so the whole
			// page carries the colour.
			Bitmap page = new Bitmap(600, 400);
			using (Graphics g = Graphics.FromImage(page))
				g.Clear(color);
			return page;
		}

		/// <summary>
		/// A white page with a Code 39 SEPARATOR barcode and its text, drawn at 20,40. A scanned
		/// sheet like this starts a new document and is not itself stored, so red, lime, separator,
		/// blue gives documents "01" and "2".
		/// </summary>
		Image Separator()
		{
			PICSSXBarcode b = new PICSSXBarcode();
			b.MakeBarcodeStyle = peBarcodeStyle.ssxSimpleBarcodeStyle;
			b.BarcodeType = 2048;
			b.MakeBarcodeValue = "SEPARATOR";
			b.MakeBarcodeShowValue = true;
			b.MakeBarcode();
			Image page = Page(Color.White);
			using (Graphics g = Graphics.FromImage(page))
				g.DrawImage(b.MakeBarcodePic, 20, 40, b.MakeBarcodePic.Width, b.MakeBarcodePic.Height);
			return page;
		}

		/// <summary>The scanner's paper tray: one image file per sheet, in name order.</summary>
		void Tray(params Image[] sheets)
		{
			// A new folder on each call, so the sheets of an earlier tray are not scanned again.
			// The names sheet0.png, sheet1.png and so on keep the given order in ordinal sorting
			// only up to ten sheets.
			string tray = Path.Combine(this.dir, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(tray);
			for (int i = 0; i < sheets.Length; i++)
				using (sheets[i])
					sheets[i].Save(Path.Combine(tray, "sheet" + i + ".png"), ImageFormat.Png);
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", tray);
		}

		/// <summary>Each page of a stored PDF as the index of its colour in <see cref="colors"/>.</summary>
		static string Pages(string pdf)
		{
			return Ui.Run(() =>
			{
				string s = "";
				using (PICImagXpress x = new PICImagXpress())
				{
					x.FileName = pdf;
					// n is read once before the loop. Each pass picks page i and assigns FileName
					// again so that this page is the one loaded.
					for (int i = 1, n = x.Pages; i <= n; i++)
					{
						x.PageNbr = i;
						x.FileName = pdf;
						Bitmap b = (Bitmap)x.Picture;
						Color c = b.GetPixel(b.Width / 2, b.Height / 2);
						// Nearest colour by summed channel difference under 90: a centre pixel of
						// 250,5,5 is 15 from red and gives 0; a pixel with no match appends -1.
						s += Array.FindIndex(colors, k => Math.Abs(k.R - c.R) + Math.Abs(k.G - c.G) + Math.Abs(k.B - c.B) < 90);
					}
				}
				return s;
			});
		}

		/// <summary>The next dialogs titled <paramref name="title"/>, one step each; a dialog already handed to a step is passed over.</summary>
		void Answers(string title, params Action<Form>[] steps)
		{
			// i counts the steps used, and done keeps each dialog already answered, so a repeat of
			// one re-registers without using a step. With two steps, the first new dialog runs
			// step 0 and re-registers; the second runs step 1, i reaches 2, and nothing is
			// registered again.
			int i = 0;
			List<Form> done = new List<Form>();
			Action<Form> next = null;
			next = d =>
			{
				bool again = done.Contains(d);
				if (!again)
				{
					done.Add(d);
					// Kept for End to dispose.
					this.dialogs.Add(d);
					steps[i++](d);
				}
				if (again || i < steps.Length)
					Ui.Answer(title, next);
			};
			Ui.Answer(title, next);
		}

		/// <summary>
		/// The step logs lblCount with " shown" when the main window's browser is visible at the
		/// dialog's file, " at 0,0" when the dialog sits at the origin and " after the prompt was
		/// armed" when tmrRegisterInfo runs, e.g. "Document 1 of 2 shown at 0,0". It then logs the
		/// offered types, sets type and keywords and presses Save.
		/// </summary>
		Action<Form> Classify(string type, string keywords)
		{
			return d =>
			{
				Form1 main = Ui.Get<Form1>(d, "mainForm");
				AxSHDocVw.AxWebBrowser browser = main.axWebBrowser1;
				this.log.Add(Ui.Get<Label>(d, "lblCount").Text + (browser.Visible && browser.LocationURL == Ui.Get<string>(d, "file") ? " shown" : "") + (d.Location == Point.Empty ? " at 0,0" : "") + (main.tmrRegisterInfo.Enabled ? " after the prompt was armed" : ""));
				this.log.AddRange(Ui.Get<ComboBox>(d, "cboType").Items.Cast<string>());
				Ui.Get<ComboBox>(d, "cboType").SelectedItem = type;
				Ui.Get<TextBox>(d, "txtKeywords").Text = keywords;
				Ui.Click(d, "Save");
			};
		}

		/// <summary>Types a path into a file dialog's name box and presses its button, as a user does.</summary>
		static Action<Form> Pick(string path, string button)
		{
			return d =>
			{
				// The name box is the second control whose type is exactly ComboBox; the GetType
				// test leaves out subclasses.
				Ui.All(d).OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = path;
				Ui.Click(d, button);
			};
		}

		/// <summary>
		/// Returns whether the imported file was already shown in the browser before Save raised
		/// the classification dialog. Each Answers call comes before the handler that opens its
		/// dialog.
		/// </summary>
		bool Import(Form1 f, string file, string type, string keywords)
		{
			Answers("Open", Pick(file, "Open"));
			Ui.Fire(f, "btnImportPDF_Activate");
			bool shown = Ui.Run(() => f.axWebBrowser1.Visible && f.axWebBrowser1.LocationURL == file);
			Answers("Document Classification", Classify(type, keywords));
			Ui.Fire(f, "btnSave_Activate");
			return shown;
		}

		static string Find(Form s, string type, string keywords)
		{
			Ui.Get<ComboBox>(s, "cboType").SelectedItem = type;
			Ui.Get<TextBox>(s, "txtKeywords").Text = keywords;
			Ui.Click(s, "Search");
			// Ids of the listed results, comma-joined in list order, or empty when nothing
			// matches.
			return string.Join(",", Ui.Get<ListView>(s, "lvResults").Items.Cast<ListViewItem>().Select(x => x.Text));
		}

		/// <summary>File > Search, then Reassemble on the result with that id (the Reassembly dialog is answered by the caller).</summary>
		void Reassemble(Form1 f, string id)
		{
			Answers("Search Documents", s =>
			{
				Ui.Get<ListView>(s, "lvResults").Items.Cast<ListViewItem>().First(x => x.Text == id).Selected = true;
				// Posted with BeginInvoke, so the click and the close run from the message loop
				// after this step returns.
				s.BeginInvoke(new Action(() =>
				{
					Ui.Click(s, "Reassemble");
					s.Close();
				}));
			});
			Ui.Run(() => Ui.Get<MenuItem>(f, "mnuSearchLibrary").PerformClick());
		}

		[Fact]
		public void SavedScansAreClassifiedOneByOneAndFiledAsPdfs()
		{
			Form1 f = Begin();
			try
			{
				// The separator sheet splits the four sheets into two documents.
				Tray(Page(colors[0]), Page(colors[1]), Separator(), Page(colors[2]));
				Ui.Fire(f, "btnScan_Activate");
				Answers("Document Classification", Classify("Invoice", "power"), Classify("Receipt", "shoes"));
				Ui.Fire(f, "btnSave_Activate");
				// Only the count lines; the type lines that Classify logs are left out.
				Assert.Equal(new[] { "Document 1 of 2 shown at 0,0", "Document 2 of 2 shown at 0,0" }, this.log.Where(s => s.StartsWith("Document ")));
				List<string[]> rows = Sql("SELECT FileName, DocType, Keywords FROM docindexes ORDER BY id");
				Assert.Equal(new[] { "Invoice power", "Receipt shoes" }, rows.Select(r => r[1] + " " + r[2]));
				// Each stored name is 36 hex digits and dashes followed by .pdf.
				Assert.All(rows, r => Assert.Matches(@"^[0-9a-f-]{36}\.pdf$", r[0]));
				Assert.Equal(new[] { "01", "2" }, rows.Select(r => Pages(Storage(r[0]))));
				// Storing arms the registration prompt timer even though Begin marked the copy
				// registered.
				Assert.True(Ui.Run(() => f.tmrRegisterInfo.Enabled));

				// An empty type is refused; Cancel then stores nothing.
				Tray(Page(colors[3]));
				Ui.Fire(f, "btnScan_Activate");
				string message = null;
				// The first step posts Save while no type is chosen. The refusal has the same
				// title, so the second step reads it, closes it and registers Cancel for the
				// classification dialog that is still open.
				Answers("Document Classification", d => d.BeginInvoke(new Action(() => Ui.Click(d, "Save"))), m =>
				{
					message = Ui.TextOf(m);
					m.Close();
					Ui.Answer("Document Classification", d => Ui.Click(d, "Cancel"));
				});
				Ui.Fire(f, "btnSave_Activate");
				Assert.Contains("Please choose a document type", message);
				// Still only the two rows of the first scan.
				Assert.Equal(2, Sql("SELECT id FROM docindexes").Count);
				// Storage holds exactly the two filed PDFs and nothing from the cancelled scan.
				Assert.Equal(rows.Select(r => r[0]).OrderBy(s => s), Directory.GetFiles(Storage()).Select(Path.GetFileName).OrderBy(s => s));
			}
			finally
			{
				End();
			}
		}

		[Fact]
		public void ImportedFilesAreFiledUnderTheirOwnExtensionsAndFoundByTypeAndKeyword()
		{
			Form1 f = Begin();
			try
			{
				List<string> types = null;
				// Adds two types, deletes Medical and records what the list keeps.
				Answers("Document Types", d =>
				{
					foreach (string t in new[] { "Warranty", "Medical" })
					{
						Ui.Get<TextBox>(d, "txtType").Text = t;
						Ui.Click(d, "Add");
					}
					Ui.Get<ListBox>(d, "lstTypes").SelectedItem = "Medical";
					Ui.Click(d, "Delete");
					types = Ui.Get<ListBox>(d, "lstTypes").Items.Cast<string>().ToList();
					d.Close();
				});
				Ui.Fire(f, "mnuDocumentTypeManager_Click");
				Assert.Contains("Warranty", types);
				Assert.DoesNotContain("Medical", types);

				string jpg = Save(Page(colors[1]), "fridge.jpg", ImageFormat.Jpeg);
				string pdf = Path.Combine(this.dir, "statement.pdf");
				// A PDF of one empty page, made with PdfSharp.
				PdfSharp.Pdf.PdfDocument doc = new PdfSharp.Pdf.PdfDocument();
				doc.AddPage();
				doc.Save(pdf);
				// True: the JPG is shown in the browser before it is classified.
				Assert.True(Import(f, jpg, "Warranty", "fridge"));
				// The classification dialog offers the new type and not the deleted one.
				Assert.Contains("Warranty", this.log);
				Assert.DoesNotContain("Medical", this.log);
				Assert.True(Import(f, pdf, "Bank statement", "bank march"));
				List<string[]> rows = Sql("SELECT id, FileName FROM docindexes ORDER BY id");
				// Each file is filed under its own extension and stored byte for byte.
				Assert.Equal(new[] { ".jpg", ".pdf" }, rows.Select(r => Path.GetExtension(r[1])));
				Assert.Equal(File.ReadAllBytes(jpg), File.ReadAllBytes(Storage(rows[0][1])));
				Assert.Equal(File.ReadAllBytes(pdf), File.ReadAllBytes(Storage(rows[1][1])));

				// Open hands the stored file to the desktop's handler for its type: here one that notes what it was given.
				Directory.CreateDirectory(this.dir + "/data/applications");
				File.WriteAllText(this.dir + "/probe.sh", "echo \"$1\" > " + this.dir + "/opened\n");
				File.WriteAllText(this.dir + "/data/applications/probe.desktop", "[Desktop Entry]\nType=Application\nName=probe\nExec=sh " + this.dir + "/probe.sh %f\n");
				File.WriteAllText(this.dir + "/mimeapps.list", "[Default Applications]\napplication/pdf=probe.desktop\n");
				// The desktop reads mimeapps.list under XDG_CONFIG_HOME and
				// applications/probe.desktop under XDG_DATA_HOME, so a PDF opens with probe.sh,
				// which writes its argument into the file opened.
				Environment.SetEnvironmentVariable(vars[1], this.dir);
				Environment.SetEnvironmentVariable(vars[2], this.dir + "/data");
				string[] found = null;
				string a = rows[0][0], b = rows[1][0];
				Answers("Search Documents", s =>
				{
					// Five searches: Warranty finds a, keyword bank finds b, Warranty with bank
					// and Receipt alone find nothing, and All with no keyword finds both.
					found = new[] { Find(s, "Warranty", ""), Find(s, "All", "bank"), Find(s, "Warranty", "bank"), Find(s, "Receipt", ""), Find(s, "All", "") };
					// Items[1] is b, the PDF, because the last search listed a then b.
					Ui.Get<ListView>(s, "lvResults").Items[1].Selected = true;
					Ui.Click(s, "Open");
					s.Close();
				});
				Ui.Fire(f, "btnSearch_Activate");
				// The probe runs as its own process, so the window is pumped up to 100 times until
				// the file opened appears, then once more.
				for (int i = 0; i < 100 && !File.Exists(this.dir + "/opened"); i++)
					Ui.Run(() => Ui.Pump(100));
				Ui.Run(() => Ui.Pump(100));
				Assert.Equal(new[] { a, b, "", "", a + "," + b }, found);
				// echo ends the path with a newline.
				Assert.Equal(Storage(rows[1][1]) + "\n", File.ReadAllText(this.dir + "/opened"));

				// An imported JPG can't be reassembled: a warning, and the document is left as it was.
				Reassemble(f, a);
				Form w = Ui.Find("Warning");
				Assert.Contains("can not be re-assembled", Ui.Run(() => Ui.TextOf(w)));
				// The JPG row keeps its FileName.
				Assert.Equal(rows[0][1], Sql("SELECT FileName FROM docindexes WHERE id = " + a)[0][0]);
			}
			finally
			{
				// Begin does not clear doctypes, so the added types are removed here, even when an
				// assertion fails.
				Sql("DELETE FROM doctypes WHERE TypeName IN ('Warranty', 'Medical')");
				End();
			}
		}

		[Fact]
		public void ReassemblyRebuildsTheStoredPdfInTheNewPageOrder()
		{
			Form1 f = Begin();
			try
			{
				// One document of three pages; the yellow sheet waits in the next tray for the
				// scan done inside the Reassembly dialog.
				Tray(Page(colors[0]), Page(colors[1]), Page(colors[2]));
				Ui.Fire(f, "btnScan_Activate");
				Answers("Document Classification", Classify("Letter", "bank"));
				Ui.Fire(f, "btnSave_Activate");
				string[] row = Sql("SELECT id, FileName FROM docindexes")[0];
				Tray(Page(colors[3]));
				List<string> pages = new List<string>();
				// The dialog title carries the document id.
				Answers("Reassembling document " + row[0], r =>
				{
					TreeView tree = Ui.Get<TreeView>(r, "treeView1");
					// Calls the dialog's handler directly, with the dialog as sender.
					Action<string> step = h => Ui.Call(r, h, r, EventArgs.Empty);
					pages.AddRange(tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
					// Trace: page003 up gives 001,003,002; deleting the first leaves 003,002; the
					// scan then adds page004, the yellow sheet.
					tree.SelectedNode = tree.Nodes[0].Nodes[2];
					step("btnMoveUp_Activate");
					tree.SelectedNode = tree.Nodes[0].Nodes[0];
					step("btnDelete_Activate");
					step("btnScan_Activate");
					pages.AddRange(tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
					step("btnReassemble_Activate");
				});
				Reassemble(f, row[0]);
				Assert.Equal(new[] { "page001", "page002", "page003", "page003", "page002", "page004" }, pages);
				string name = Sql("SELECT FileName FROM docindexes")[0][0];
				// Reassembly files a new PDF and deletes the old one.
				Assert.NotEqual(row[1], name);
				Assert.False(File.Exists(Storage(row[1])));
				// Blue, lime, yellow: colour indexes 2, 1 and 3.
				Assert.Equal("213", Pages(Storage(name)));
			}
			finally
			{
				End();
			}
		}

		[Fact]
		public void StatisticsCountTheLibraryAndABackupRestoresALostFile()
		{
			Form1 f = Begin();
			try
			{
				string jpg = Save(Page(colors[0]), "a.jpg", ImageFormat.Jpeg);
				// The same JPG twice, so Invoice counts two documents.
				Import(f, jpg, "Invoice", "");
				Import(f, jpg, "Invoice", "");
				Import(f, Save(Page(colors[1]), "b.png", ImageFormat.Png), "Receipt", "");
				string[] stats = null;
				Answers("Statistics", s =>
				{
					// lblTotal first, then one "type count" entry per row of lvTypes.
					stats = new[] { Ui.Get<Label>(s, "lblTotal").Text }.Concat(Ui.Get<ListView>(s, "lvTypes").Items.Cast<ListViewItem>()
						.Select(x => x.Text + " " + x.SubItems[1].Text)).ToArray();
					s.Close();
				});
				Ui.Fire(f, "mnuStatistics_Click");
				Assert.Equal(new[] { "Documents in all: 3", "Invoice 2", "Receipt 1" }, stats);

				string zip = Path.Combine(this.dir, "backup.zip");
				Answers("Save to backup file", Pick(zip, "Save"));
				Ui.Fire(f, "mnuBackup_Click");
				string[] stored = Directory.GetFiles(Storage()).Select(Path.GetFileName).ToArray();
				Assert.Equal(3, stored.Length);
				// Entry names are compared without their folders, with backslashes read as
				// separators: the database as index.mdb plus each stored file.
				using (ZipFile z = new ZipFile(zip))
					Assert.Equal(new[] { "index.mdb" }.Concat(stored).OrderBy(s => s),
						z.Cast<ZipEntry>().Select(e => e.Name.Replace('\\', '/').Split('/').Last()).OrderBy(s => s));

				// One stored file is deleted; the restore brings its bytes back and the index
				// still has three rows.
				byte[] lost = File.ReadAllBytes(Storage(stored[1]));
				File.Delete(Storage(stored[1]));
				Answers("Open", Pick(zip, "Open"));
				Ui.Fire(f, "mnuRestoreBackup_Click");
				Assert.Equal(lost, File.ReadAllBytes(Storage(stored[1])));
				Assert.Equal(3, Sql("SELECT id FROM docindexes").Count);

				// A file that is not a zip archive: the restore says so and the program goes on.
				Answers("Open", Pick(jpg, "Open"));
				Ui.Fire(f, "mnuRestoreBackup_Click");
				Assert.NotNull(Ui.Find("Restore failed"));
			}
			finally
			{
				End();
			}
		}
	}
}
