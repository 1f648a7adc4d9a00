// Stand-in for Pegasus Imaging TwainPro 4 (PICTwainPro): the scanner is the folder named by SCANNER_FOLDER, its image files being the pages in name order.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using PegasusImaging.WinForms.ImagXpress7;

namespace PegasusImaging.WinForms.TwainPro4
{
	public delegate void PostScanDelegate(int classPtr, int objID, bool Cancel);

	public enum tagenumEvaluationMode { PI_EM_NORMAL }
	public enum tagenumHAlign { PI_HALIGN_LEFT }
	public enum tagenumVAlign { PI_VALIGN_TOP }
	public enum tagenumSubSample { PI_SUBS_2V1H }
	public enum tagenumSaveTIFFCompressionType { PI_STIFF_NONE }
	public enum tagenumTransferMode { PI_TRANSP_NATIVE }

	public static class UnlockPICTwainPro
	{
		public static void PS_Unlock(int key1, int key2, int key3, int key4) { }
	}

	public class PICTwainPro : Component
	{
		private static readonly string[] imageTypes = { ".tif", ".tiff", ".jpg", ".jpeg", ".png", ".gif", ".bmp" };
		private string folder, page;

		public event PostScanDelegate PostScandotNet;

		public string Caption { get; set; }
		public int CaptionHeight { get; set; }
		public int CaptionLeft { get; set; }
		public int CaptionTop { get; set; }
		public int CaptionWidth { get; set; }
		public bool ClipCaption { get; set; }
		public bool CloseOnCancel { get; set; }
		public bool Debug { get; set; }
		public bool EnableExtCaps { get; set; }
		public tagenumEvaluationMode EvalMode { get; set; }
		public Font Font { get; set; }
		public Color ForeColor { get; set; }
		public string FTPPassword { get; set; }
		public string FTPUserName { get; set; }
		public tagenumHAlign HAlign { get; set; }
		public int hParentWnd { get; set; }
		public string Manufacturer { get; set; }
		public int MaxImages { get; set; }
		public string PICPassword { get; set; }
		public string ProductFamily { get; set; }
		public string ProductName { get; set; }
		public string ProxyServer { get; set; }
		public short SaveJPEGChromFactor { get; set; }
		public short SaveJPEGLumFactor { get; set; }
		public bool SaveJPEGProgressive { get; set; }
		public tagenumSubSample SaveJPEGSubSampling { get; set; }
		public bool SaveMultiPage { get; set; }
		public tagenumSaveTIFFCompressionType SaveTIFFCompression { get; set; }
		public bool ShadowText { get; set; }
		public bool ShowUI { get; set; }
		public string SN { get; set; }
		public tagenumTransferMode TransferMode { get; set; }
		public tagenumVAlign VAlign { get; set; }
		public string VersionInfo { get; set; }

		private static string Scanner()
		{
			string path = Environment.GetEnvironmentVariable("SCANNER_FOLDER");
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				throw new InvalidOperationException("No scanner found: set SCANNER_FOLDER to a folder of page images.");
			return path;
		}

		public void SelectSource()
		{
			// Opens no source selection dialog, unlike the TWAIN control; it only throws when
			// SCANNER_FOLDER names no folder.
			Scanner();
		}

		public void OpenSession()
		{
			this.folder = Scanner();
		}

		public void StartSession()
		{
			if (this.folder == null)
				throw new InvalidOperationException("No scanner session is open.");
			// MaxImages is not consulted: every image file in the folder is delivered.
			string[] pages = Directory.GetFiles(this.folder).Where(f => imageTypes.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).ToArray();
			foreach (string next in pages)
			{
				this.page = next;
				if (this.PostScandotNet != null)
					this.PostScandotNet(0, 0, false);
			}
		}

		public void CloseSession()
		{
			this.folder = null;
			this.page = null;
		}

		public void SaveFile(string path)
		{
			if (this.page == null)
				throw new InvalidOperationException("No scanned page to save.");
			using (Image scanned = Image.FromStream(new MemoryStream(File.ReadAllBytes(this.page))))
			using (Bitmap copy = Dib.Copy(scanned))
			using (FileStream file = File.Create(path))
				copy.Save(file, ImageFormat.Tiff);
		}
	}
}
