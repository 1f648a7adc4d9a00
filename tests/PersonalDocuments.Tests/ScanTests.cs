/*
 * Tests the scanning window on five 600 by 780 sheets that the constructor writes into a fresh
 * temp folder and names in SCANNER_FOLDER. Sheets 1, 2, 4 and 5 carry a black bar whose place
 * gives the page number, and sheet 3 a SEPARATOR barcode. Each test starts Form1, usually through
 * Scan, fires toolbar and menu handlers by name and reads the outcome as text: Tree for the
 * document tree, Label for the page counter, Enabled for toolbar items and Mark for a picture in
 * the viewer or in a saved PDF. Dispose closes every window, restores SCANNER_FOLDER and deletes
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PegasusImaging.WinForms.ImagXpress7;
using PegasusImaging.WinForms.SSXBarcode3;
using TD.SandBar;
using Xunit;

namespace PersonalDocuments.Tests
{
	public class ScanTests : IDisposable
	{
		/// <summary>
		/// A fresh folder per test, since xUnit builds a new instance for each.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "scan-" + Guid.NewGuid());
		/// <summary>
		/// The value before the test, put back in Dispose.
		/// </summary>
		readonly string scanner = Environment.GetEnvironmentVariable("SCANNER_FOLDER");
		Form1 f;

		public ScanTests()
		{
			Directory.CreateDirectory(dir);
			// Pages 1 to 5; page 3 is the separator.
			for (int i = 1; i <= 5; i++)
				Page(i, i == 3 ? "SEPARATOR" : null);
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", dir);
			Ui.ForgetUser();
		}

		public void Dispose()
		{
			// The windows close before the folder they scanned is deleted.
			Stop();
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", scanner);
			Directory.Delete(dir, true);
			Ui.ForgetUser();
		}

		/// <summary>Closes the window and all it left open (greetings, balloons), then waits until its message loop has ended, so that the next Ui.Start does not run inside it.</summary>
		void Stop()
		{
			Ui.Run(() =>
			{
				// Closes in the reverse order of Application.OpenForms, so later forms go before
				// the main window.
				foreach (Form o in Application.OpenForms.Cast<Form>().Reverse().ToArray())
					o.Close();
			});
			this.f = null;
			Ui.EndMain();
		}

		/// <summary>A white page with a black mark whose place tells page i, or with a barcode made as Barcode.GenerateBarcode makes it.</summary>
		void Page(int i, string barcode)
		{
			using (Bitmap b = new Bitmap(600, 780))
			using (Graphics g = Graphics.FromImage(b))
			{
				g.Clear(Color.White);
				g.DrawString("Invoice - page " + i, new Font(FontFamily.GenericSansSerif, 20), Brushes.Black, 50, 120);
				// Page i's bar spans x from 100i to 100i+59 and y from 300 to 499; page 2's covers
				// 200 to 259.
				if (barcode == null)
					g.FillRectangle(Brushes.Black, 100 * i, 300, 60, 200);
				else
				{
					PICSSXBarcode bc = new PICSSXBarcode { MakeBarcodeStyle = peBarcodeStyle.ssxSimpleBarcodeStyle, BarcodeType = 2048, MakeBarcodeValue = barcode, MakeBarcodeShowValue = true };
					bc.MakeBarcode();
					g.DrawImage(bc.MakeBarcodePic, 50, 400, bc.MakeBarcodePic.Width, bc.MakeBarcodePic.Height);
				}
				// page{0:000} names page 6 page006.png, so ordinal name order is page order.
				b.Save(Path.Combine(dir, string.Format("page{0:000}.png", i)));
			}
		}

		static bool Dark(Bitmap b, int x, int y)
		{
			// Brightness below 0.3 counts as dark.
			return b.GetPixel(x, y).GetBrightness() < 0.3;
		}

		/// <summary>The page whose mark the image carries (0: none), with "r" when the red trial notice is drawn at its top.</summary>
		static string Mark(Bitmap b)
		{
			// Samples y 400 at x 100k+30 for k 1 to 5: page 4's bar is dark at 430, giving 4. When
			// no sample is dark, FirstOrDefault gives 0.
			int i = Enumerable.Range(1, 5).FirstOrDefault(k => Dark(b, 100 * k + 30, 400));
			// The notice is sought in rows 10 to 69 and columns 20 to 419 as any pixel with red
			// above 150 and green and blue below 110.
			bool red = Enumerable.Range(10, 60).Any(y => Enumerable.Range(20, 400).Any(x => { Color c = b.GetPixel(x, y); return c.R > 150 && c.G < 110 && c.B < 110; }));
			return i + (red ? "r" : "");
		}

		TreeView T
		{
			get { return Ui.Get<TreeView>(this.f, "treeView1"); }
		}

		PICImagXpress Viewer
		{
			get { return Ui.Get<PICImagXpress>(this.f, "picImagXpress1"); }
		}

		/// <summary>The tree as "document:pages|...", e.g. "1:1,2|2:4,5".</summary>
		string Tree()
		{
			// Substring(9) drops "Document " and Substring(4) drops "page". TrimStart turns "005"
			// into "5" and "010" into "10", and an empty document gives "2:".
			return Ui.Run(() => string.Join("|", this.T.Nodes[0].Nodes.Cast<TreeNode>().Select(d => d.Text.Substring(9) + ":" +
				string.Join(",", d.Nodes.Cast<TreeNode>().Select(p => p.Text.Substring(4).TrimStart('0'))))));
		}

		void Select(string text)
		{
			Ui.Run(() =>
			{
				// Searches documents and their pages in tree order for the first exact text match.
				// The pump lets timer-driven updates such as the page buttons run.
				this.T.SelectedNode = this.T.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(d => new[] { d }.Concat(d.Nodes.Cast<TreeNode>())).First(n => n.Text == text);
				Ui.Pump(200);
			});
		}

		Bitmap Shown
		{
			// Callers read this inside Ui.Run.
			get { return (Bitmap)this.Viewer.Picture; }
		}

		string Label
		{
			get { return Ui.Run(() => Ui.Get<LabelItem>(this.f, "lblPageNo").Text); }
		}

		string Enabled(params string[] items)
		{
			// An enabled item gives its name without the first three letters and a disabled one
			// gives "-", e.g. "-,Resume,Save".
			return Ui.Run(() => string.Join(",", items.Select(i => Ui.Get<ToolbarItemBase>(this.f, i).Enabled ? i.Substring(3) : "-")));
		}

		void Scan()
		{
			this.f = Ui.Start();
			Ui.Fire(this.f, "btnScan_Activate");
		}

		[Fact]
		public void ScanStartsADocumentAtEachSeparatorAndResumeFeedsTheFolderAgain()
		{
			// A folder that does not exist: the scan is cancelled with a warning and the tree
			// stays empty under its root.
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", dir + "-none");
			Scan();
			Form warning = Ui.Find("Warning");
			Assert.Contains("Scanning was cancelled", Ui.Run(() => Ui.TextOf(warning)));
			Ui.Run(() => warning.Close());
			Assert.Equal("", Tree());
			Assert.Equal("Scanned Documents", Ui.Run(() => this.T.Nodes[0].Text));

			Environment.SetEnvironmentVariable("SCANNER_FOLDER", dir);
			Ui.Fire(this.f, "btnScan_Activate");
			// The separator sheet is dropped and starts document 2. The last page is selected, and
			// the counter counts the four kept pages.
			Assert.Equal("1:1,2|2:4,5", Tree());
			Assert.Equal("page005", Ui.Run(() => this.T.SelectedNode.Text));
			Assert.Equal("Page 4 of 4", Label);
			Assert.Equal("-,Resume,Save", Enabled("btnScan", "btnResume", "btnSave"));

			// A barcode other than SEPARATOR keeps its page; Resume goes on counting pages.
			Page(6, "INVOICE 6");
			// Resume scans all six sheets again as pages 6 to 11. Pages 6 and 7 join document 2;
			// page 8 is the separator and starts document 3 with 9, 10 and 11, the last being the
			// INVOICE 6 sheet.
			Ui.Fire(this.f, "btnResume_Activate");
			Assert.Equal("1:1,2|2:4,5,6,7|3:9,10,11", Tree());
			Assert.Equal("Page 9 of 9", Label);
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", null);
			// With SCANNER_FOLDER unset, the scanner's no-folder message is shown and the tree is
			// left as it was.
			Ui.Fire(this.f, "btnResume_Activate");
			warning = Ui.Find("Scanner error");
			Assert.Contains("No scanner found", Ui.Run(() => Ui.TextOf(warning)));
			Ui.Run(() => warning.Close());
			Assert.Equal("1:1,2|2:4,5,6,7|3:9,10,11", Tree());

			// Start over empties the tree and the cache folder and leaves only Scan enabled.
			Ui.Fire(this.f, "mnuStartOver_Click");
			Assert.Equal("", Tree());
			Assert.Equal("Page 0 of 0", Label);
			Assert.Empty(Directory.GetFiles(Form1.cacheFolder.Replace('\\', '/')));
			Assert.Equal("Scan,-,-", Enabled("btnScan", "btnResume", "btnSave"));
			// A new scan numbers documents and pages from 1 again.
			Environment.SetEnvironmentVariable("SCANNER_FOLDER", dir);
			Ui.Fire(this.f, "btnScan_Activate");
			// The folder now holds page006, so document 2 gets pages 4, 5 and 6.
			Assert.Equal("1:1,2|2:4,5,6", Tree());
		}

		[Fact]
		public void SelectedPagesAreShownNavigatedZoomedRotatedAndInverted()
		{
			Scan();
			// The viewer fills the panel above its status bar (panel1_Resize fits the container bar to the panel).
			Assert.True(Ui.Run(() =>
			{
				// Maps a control's client area into the form's client coordinates, so both
				// controls are compared in one space.
				Func<Control, Rectangle> at = c => this.f.RectangleToClient(c.RectangleToScreen(c.ClientRectangle));
				Rectangle v = at(this.Viewer), s = at(Ui.Get<Control>(this.f, "statusBar1"));
				return v.Left >= s.Left && v.Right <= s.Right && v.Bottom <= s.Top;
			}));
			// tmrPageButtons drives tmrPageButtons_Tick: the move and delete buttons follow the selection by themselves.
			Select("page001");
			// page001 is first in its document, so Move Up is off.
			Assert.Equal("-,MoveDown,Delete", Enabled("btnMoveUp", "btnMoveDown", "btnDelete"));
			// The viewer shows the page's TIFF copy.
			Assert.EndsWith("page001.tif", Ui.Run(() => this.Viewer.FileName));
			Assert.Equal("1", Ui.Run(() => Mark(this.Shown)));
			Assert.Equal("Page 1 of 4", Label);
			Assert.Equal("-,NextPage", Enabled("btnPreviousPage", "btnNextPage"));
			Select("page005");
			Assert.Equal("MoveUp,-,Delete", Enabled("btnMoveUp", "btnMoveDown", "btnDelete"));
			Assert.Equal("PreviousPage,-", Enabled("btnPreviousPage", "btnNextPage"));
			Select("Document 1");
			Assert.Equal("-,-,-", Enabled("btnMoveUp", "btnMoveDown", "btnDelete"));

			Select("page001");
			// Next crosses from document 1 into document 2, where page 4 is the third kept page,
			// and stops at the last page.
			string[] next = { "2 Page 2 of 4", "4 Page 3 of 4", "5 Page 4 of 4", "5 Page 4 of 4" };
			foreach (string n in next)
			{
				Ui.Fire(this.f, "btnNextPage_Activate");
				Assert.Equal(n, Ui.Run(() => Mark(this.Shown)) + " " + Label);
			}
			// Two steps back from page 5: first 4, then 2.
			Ui.Fire(this.f, "btnPreviousPage_Activate");
			Ui.Fire(this.f, "btnPreviousPage_Activate");
			Assert.Equal("2 Page 2 of 4", Ui.Run(() => Mark(this.Shown)) + " " + Label);

			Ui.Fire(this.f, "btnPageFit_Activate");
			// Fit zoom is the smaller of the two client-to-page ratios. Zoom In adds 0.1 and each
			// Zoom Out takes 0.1, checked to three decimals.
			float fit = Ui.Run(() => Math.Min(this.Viewer.ClientSize.Width / 600f, this.Viewer.ClientSize.Height / 780f));
			Assert.Equal(fit, Ui.Run(() => this.Viewer.IPZoomF), 3);
			Ui.Fire(this.f, "btnZoomIn_Activate");
			Assert.Equal(fit + 0.1f, Ui.Run(() => this.Viewer.IPZoomF), 3);
			Ui.Fire(this.f, "btnZoomOut_Activate");
			Ui.Fire(this.f, "btnZoomOut_Activate");
			Assert.Equal(fit - 0.1f, Ui.Run(() => this.Viewer.IPZoomF), 3);

			// Left turns counter-clockwise: the mark of page 2 at (230, 400) goes to (400, 599 - 230).
			Ui.Fire(this.f, "btnRotateLeft_Activate");
			Assert.Equal("780x600 True", Ui.Run(() => { Bitmap b = this.Shown; return b.Width + "x" + b.Height + " " + Dark(b, 400, 369); }));
			Ui.Fire(this.f, "btnRotateRight_Activate");
			// A right turn undoes it: 600 by 780, with the mark back at 230,400.
			Assert.Equal("600x780 True", Ui.Run(() => { Bitmap b = this.Shown; return b.Width + "x" + b.Height + " " + Dark(b, 230, 400); }));
			Ui.Fire(this.f, "btnInvert_Activate");
			// Inverting makes the bar light and the white margin at 10,700 dark.
			Assert.Equal("False True", Ui.Run(() => { Bitmap b = this.Shown; return Dark(b, 230, 400) + " " + Dark(b, 10, 700); }));
		}

		[Fact]
		public void PagesAndDocumentsAreMovedSplitAndDeleted()
		{
			Scan();
			Select("page002");
			Ui.Fire(this.f, "btnMoveUp_Activate");
			// page002 goes up within document 1; a second Move Up at the top of the document
			// changes nothing.
			Assert.Equal("1:2,1|2:4,5", Tree());
			Ui.Fire(this.f, "btnMoveUp_Activate");
			Assert.Equal("1:2,1|2:4,5", Tree());
			Select("page001");
			Ui.Fire(this.f, "btnMoveDown_Activate");
			// Move Down on the last page of document 1 moves it to the top of document 2 and keeps
			// it selected.
			Assert.Equal("1:2|2:1,4,5", Tree());
			Assert.Equal("page001", Ui.Run(() => this.T.SelectedNode.Text));
			Ui.Fire(this.f, "btnMoveUp_Activate");
			Assert.Equal("1:2,1|2:4,5", Tree());
			Select("page004");
			Ui.Fire(this.f, "btnMoveDown_Activate");
			// page004 goes below page005, and the counter shows it as the fourth page.
			Assert.Equal("1:2,1|2:5,4", Tree());
			Assert.Equal("Page 4 of 4", Label);

			// Split moves the selected page and those after it to a new document at the end.
			Select("page001");
			// Document 1 holds 2,1, so only page 1 moves, into new document 3.
			Ui.Fire(this.f, "mnuSplitDocument_Click");
			Assert.Equal("1:2|2:5,4|3:1", Tree());

			Select("page005");
			Ui.Fire(this.f, "btnDelete_Activate");
			Assert.Equal("1:2|2:4|3:1", Tree());
			// Deleting a page selects its document, whose counter reads Page 0 of the three pages
			// left, and removes the page's cache file.
			Assert.Equal("Document 2 Page 0 of 3", Ui.Run(() => this.T.SelectedNode.Text) + " " + Label);
			Assert.False(File.Exists(Form1.cacheFolder + @"\page005.tif"));
			Select("page004");
			Ui.Fire(this.f, "contextMenu1_Popup");
			// With a page selected, the context menu offers Delete Page but not Delete Document.
			Assert.True(Ui.Run(() => Ui.Get<MenuItem>(this.f, "mnuDeletePage").Enabled && !Ui.Get<MenuItem>(this.f, "mnuDeleteFullDocument").Enabled));
			Ui.Fire(this.f, "mnuDeletePage_Click");
			// The emptied document stays in the tree.
			Assert.Equal("1:2|2:|3:1", Tree());

			Select("Document 2");
			Ui.Fire(this.f, "contextMenu1_Popup");
			Assert.True(Ui.Run(() => Ui.Get<MenuItem>(this.f, "mnuDeleteFullDocument").Enabled));
			// In the confirmation titled Document, No keeps the document; Yes deletes it and
			// selects Document 1.
			Ui.Answer("Document", m => Ui.Click(m, "No"));
			Ui.Fire(this.f, "mnuDeleteFullDocument_Click");
			Assert.Equal("1:2|2:|3:1", Tree());
			Ui.Answer("Document", m => Ui.Click(m, "Yes"));
			Ui.Fire(this.f, "mnuDeleteFullDocument_Click");
			Assert.Equal("1:2|3:1", Tree());
			Assert.Equal("Document 1", Ui.Run(() => this.T.SelectedNode.Text));
			Ui.Answer("Document", m => Ui.Click(m, "Yes"));
			Ui.Fire(this.f, "mnuDeleteFullDocument_Click");
			// Numbers are not reused: the remaining document is still Document 3.
			Assert.Equal("3:1", Tree());
			// Deleting the last document starts over.
			Select("Document 3");
			Ui.Answer("Document", m => Ui.Click(m, "Yes"));
			Ui.Fire(this.f, "mnuDeleteFullDocument_Click");
			Assert.Equal("", Tree());
			// The scan button is enabled again and the cache folder emptied.
			Assert.Equal("Page 0 of 0 Scan", Label + " " + Enabled("btnScan"));
			Assert.Empty(Directory.GetFiles(Form1.cacheFolder.Replace('\\', '/')));
		}

		/// <summary>Saves, answering each classification dialog with Cancel, and gives for each PDF it was handed
		/// whether it lies in the assembly folder and is one of n, then the marks of its pages.</summary>
		List<string> Save(int n)
		{
			List<string> pdfs = new List<string>();
			Action<Form> answer = null;
			answer = d =>
			{
				string file = Ui.Get<string>(d, "file").Replace('\\', '/');
				// Text before the colon: whether the PDF lies in Form1.assemblyFolder and the
				// dialog mentions "of n".
				string s = (Path.GetDirectoryName(file) == Form1.assemblyFolder.Replace('\\', '/') && Ui.TextOf(d).Contains("of " + n)) + ":";
				foreach (PdfPage p in PdfReader.Open(file, PdfDocumentOpenMode.Import).Pages)
				{
					PdfDictionary images = p.Elements.GetDictionary("/Resources").Elements.GetDictionary("/XObject");
					// Each page holds a single image XObject, whose stream is decoded as a bitmap
					// for Mark.
					using (Bitmap b = new Bitmap(new MemoryStream(images.Elements.GetDictionary(images.Elements.Keys.Single()).Stream.Value)))
						s += Mark(b) + ",";
				}
				pdfs.Add(s);
				// While more PDFs are due, the next dialog's answer is registered before Cancel is
				// clicked.
				if (pdfs.Count < n)
					Ui.Answer("Document Classification", answer);
				Ui.Click(d, "Cancel");
			};
			Ui.Answer("Document Classification", answer);
			Ui.Fire(this.f, "btnSave_Activate");
			// Cancelling every dialog still clears the tree and the assembly folder.
			Assert.Equal("", Tree());
			Assert.Empty(Directory.GetFiles(Form1.assemblyFolder.Replace('\\', '/')));
			return pdfs;
		}

		[Fact]
		public void SaveMakesOnePdfPerDocumentInTreeOrderWithTheTrialNoticeOnEveryPage()
		{
			Scan();
			Select("page005");
			Ui.Fire(this.f, "btnMoveUp_Activate");
			Select("page001");
			Ui.Fire(this.f, "mnuSplitDocument_Click");
			// page005 up gives 2:5,4. Splitting at page001 moves 1 and 2 to document 3 and leaves
			// document 1 empty.
			Assert.Equal("1:|2:5,4|3:1,2", Tree());
			// An empty document is not a page to go back to, and Save skips it.
			Select("page005");
			Assert.Equal("-,NextPage", Enabled("btnPreviousPage", "btnNextPage"));
			// Two PDFs with the empty document skipped, and every page marked r for the trial
			// notice.
			Assert.Equal(new[] { "True:5r,4r,", "True:1r,2r," }, Save(2));
		}

		[Fact]
		public void SeparatorDialogReadsItsBarcodeBackAndPrintsItCentred()
		{
			// The default printer is a cups-pdf queue: each job becomes a PDF in the folder named by Out.
			string printed = File.ReadLines("/etc/cups/cups-pdf.conf").Last(l => l.StartsWith("Out ")).Substring(4).Trim();
			// PDFs already there are left out of the search for the new job.
			string[] before = Directory.GetFiles(printed, "*.pdf");
			this.f = Ui.Start();
			string text = null;
			Ui.Answer("Barcode", b =>
			{
				text = Ui.TextOf(b);
				// Registered inside the Barcode step so that it answers the print dialog that
				// Print opens. Print and Close are posted, so they run after this step returns.
				Ui.Answer("Print", p => Ui.Click(p, "OK"));
				b.BeginInvoke(new Action(() =>
				{
					Ui.Click(b, "Print");
					Ui.Click(b, "Close");
				}));
			});
			Ui.Fire(this.f, "mnuDocumentSeparator_Click");
			Assert.Contains("1 barcode(s) found.", text);
			Assert.Contains("Value: SEPARATOR", text);
			Assert.Contains("Barcode detection was successful.", text);
			// The main window stays open after the Barcode dialog closes.
			Assert.True(Ui.Run(() => this.f.Visible));

			string pdf = null;
			// Up to 300 waits of 100 ms for the new PDF, then up to 50 tries to open it, since it
			// may still be being written.
			for (int i = 0; i < 300 && pdf == null; i++)
			{
				Thread.Sleep(100);
				pdf = Directory.GetFiles(printed, "*.pdf").Except(before).FirstOrDefault();
			}
			Assert.NotNull(pdf);
			int pages = 0;
			for (int i = 0; i < 50 && pages == 0; i++)
			{
				try { pages = PdfReader.Open(pdf, PdfDocumentOpenMode.Import).PageCount; }
				catch (Exception) { Thread.Sleep(100); }
			}
			Assert.Equal(1, pages);
			string png = Path.Combine(dir, "printed.png");
			// Ghostscript renders the page at 100 dpi into a PNG in the test folder.
			using (System.Diagnostics.Process gs = System.Diagnostics.Process.Start("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=png16m -r100 -sOutputFile=" + png + " " + pdf))
				gs.WaitForExit();
			File.Delete(pdf);

			// 3.5 by 1 inch in the middle of the page, at 100 dots an inch.
			using (Bitmap sheet = new Bitmap(png))
			{
				int w = sheet.Width, h = sheet.Height;
				List<Point> dark = new List<Point>();
				// Only every second row is sampled.
				for (int y = 0; y < h; y += 2)
					for (int x = 0; x < w; x++)
						if (Dark(sheet, x, y))
							dark.Add(new Point(x, y));
				// Enough dark pixels for a barcode, but not a filled page.
				Assert.InRange(dark.Count, 3000, 20000);
				// The left plus the right edge is near the width when the mark is centred: on an
				// 850-wide sheet, a left edge of 250 and a right edge of 600 give 850.
				Assert.InRange(dark.Min(p => p.X) + dark.Max(p => p.X), w - 5, w + 5);
				// The left edge lies from where a 350-dot mark would start to 40 dots further in;
				// the top is within 5 dots below, and the bottom within 10 above, a 100-dot-high
				// box.
				Assert.InRange(dark.Min(p => p.X), (w - 350) / 2, (w - 350) / 2 + 40);
				Assert.InRange(dark.Min(p => p.Y), (h - 100) / 2, (h - 100) / 2 + 5);
				Assert.InRange(dark.Max(p => p.Y), (h + 100) / 2 - 10, (h + 100) / 2);
			}
		}
	}
}
