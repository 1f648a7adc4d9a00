// Stand-in for Pegasus Imaging ImagXpress 7 (PICImagXpress): loads, shows, edits, saves and prints images with System.Drawing and PDFsharp.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace PegasusImaging.WinForms.ImagXpress7
{
	public enum enumAddOnBehavior { picWhenImageIsNull, pxBIFF5Only, ioa97 }
	public enum enumAlignH { HorizontalBottom, picAlignCenter, pxALIGNH_CENTER = 1 }
	public enum enumAlignV { VerticalRight, picAlignMiddle, pxALIGNV_CENTER = 1 }
	public enum enumAsyncPriority { picThreadNormal, pxASYNCP_NORMAL = 0, dio4 = 4 }
	public enum enumAutoSize { picResizePicControl, pxSIZEALL, Cell }
	public enum enumBorderStyle { Solid, picBorderSolid = 0, pxBORDER_SOLID = 0 }
	public enum enumBorderType { picBorderFixedSingle, pxEDGE_SINK, Shadow }
	public enum enumCancelMode { picCancelNone, pxCANCEL_NONE = 0, Asynch }
	public enum enumCompressInMemory { Default, picNone = 0, pxCOMP_NEVER = 0 }
	public enum enumDrawMode { dioXORPen = 7, picCopyPen = 13, pxCOPY_PEN = 13 }
	public enum enumEdition { Undefined, picEComm, PI_OEM_DOTNET_COMBO }
	public enum enumEvaluationMode { PI_EM_NORMAL, picEvalHide, OCX }
	public enum enumFTPMode { Active, picFTPModePASV, pxFTP_PASSIVE = 1 }
	public enum enumFileOffsetUse { picOffsetIgnored, ioNoFileOffset = 0, Beginning }
	public enum enumFillStyle { DIOFillSolid, picFillTransparent, pxFILL_TRANSPARENT = 1 }
	public enum enumGIFType { picGIF87, ioGIF89, Backwards }
	public enum enumGrayMode { pxVIEW_COLOR, picGray, dioCorrected }
	public enum enumIRes { Inch, picResInch = 0, pxRESUNITS_PIXELCENTIMETER }
	public enum enumJP2Type { pxRECOG_JP2, picJP2Lossless, J2K }
	public enum enumLoadRotated { None, picNoRotate = 0, pxLOADROTATE_NONE = 0 }
	public enum enumLoadThumbnail { picThumbNone, pxTHUMBNAIL_DEFAULTSIZE, UseBest }
	public enum enumMousePointer { Default, DefaultPointer = 0, picDefault = 0 }
	public enum enumOLEDropMode { None, Disable = 0, picOLEDropNone = 0 }
	public enum enumPalette { picPalNone, pxPAL_WEB, Half_tone }
	public enum enumPicDisplayMode { picInvalid, pxMODE_DEVICEDEPENDANT, Image }
	public enum enumPortableType { Binary, picBinary = 0, ioAscii }
	public enum enumProgressionOrder { picLRCP, pxORDER_LRCP = 0, POOrder }
	public enum enumSaveFileType { picSaveInvalid, picSaveTIFF, ioGIF, picSavePDF, ioPDF = 3, ioFTP }
	public enum enumSaveJPEGSubSampling { ss420, picSubsampling411 = 0, pxSUBS_2V1H }
	public enum enumSaveLJPCompMethod { picLJPLossy, pxLJPCOMPM_HISTP, OneDimensionalTop }
	public enum enumSaveLJPCompType { picLJPLossless, pxLJPCOMPT_LOSSY, Horizontal }
	public enum enumSavePDFCompression { picCompLZW, pxcompFAXG42D, AdaptiveGrayScale }
	public enum enumSaveTIFFByteOrder { LittleEndian, picMotorola, pxTIFF_MOTOROLA = 1 }
	public enum enumSaveTIFFCompression { picNone, pxTIFF_NONE = 0, CCITT_G3, pxTIFF_CCITT4 }
	public enum enumScrollBars { None, picBothScrollBars = 3, pxSCROLL_BOTH = 3 }
	public enum enumTransparencyMatch { None, picNoTransparentColor = 0, pxMATCH_OFF = 0 }
	public enum enumZoomFit { ZOOM_BEST_FIT, picZoomToFull = 0 }

	public static class UnlockPICImagXpress
	{
		public static void PS_Unlock(int key1, int key2, int key3, int key4) { }
	}

	internal static class Dib
	{
		static readonly Dictionary<int, Image> table = new Dictionary<int, Image>();
		static int next = 1;

		public static int Add(Image image)
		{
			if (image == null)
				return 0;
			lock (table)
			{
				table[next] = image;
				return next++;
			}
		}

		public static Image Get(int handle)
		{
			Image image;
			lock (table)
				return table.TryGetValue(handle, out image) ? image : null;
		}

		public static void Remove(int handle)
		{
			lock (table)
				table.Remove(handle);
		}

		public static Bitmap Copy(Image image, int page = 0)
		{
			if (image.GetFrameCount(FrameDimension.Page) > 1)
				image.SelectActiveFrame(FrameDimension.Page, page);
			Bitmap copy = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
			float dpi = image.HorizontalResolution;
			copy.SetResolution(dpi > 1 ? dpi : 96, dpi > 1 ? image.VerticalResolution : 96);
			using (Graphics g = Graphics.FromImage(copy))
			{
				g.Clear(Color.White);
				g.DrawImage(image, 0, 0, image.Width, image.Height);
			}
			return copy;
		}
	}

	public class PICImagXpress : ScrollableControl
	{
		private Bitmap image;
		private int dib, loadedPage;
		private float zoom = 1f;
		private string fileName = "";

		public PICImagXpress()
		{
			this.DoubleBuffered = true;
			this.ResizeRedraw = true;
			this.AutoScroll = true;
			this.BackColor = SystemColors.AppWorkspace;
		}

		public enumAddOnBehavior AddOnBehavior { get; set; }
		public enumAlignH AlignH { get; set; }
		public enumAlignV AlignV { get; set; }
		public int AspectX { get; set; }
		public int AspectY { get; set; }
		public bool Async { get; set; }
		public bool AsyncCancelOnClose { get; set; }
		public int AsyncMaxThreads { get; set; }
		public enumAsyncPriority AsyncPriority { get; set; }
		public bool AutoClose { get; set; }
		public bool AutoInvalidate { get; set; }
		public new enumAutoSize AutoSize { get; set; }
		public enumBorderType BorderType { get; set; }
		public bool CancelLoad { get; set; }
		public enumCancelMode CancelMode { get; set; }
		public bool CancelRemove { get; set; }
		public enumCompressInMemory CompressInMemory { get; set; }
		public int CropX { get; set; }
		public int CropY { get; set; }
		public int DIBXPos { get; set; }
		public int DIBYPos { get; set; }
		public bool DisplayError { get; set; }
		public enumPicDisplayMode DisplayMode { get; set; }
		public Color DrawFillColor { get; set; }
		public enumFillStyle DrawFillStyle { get; set; }
		public enumDrawMode DrawMode { get; set; }
		public enumBorderStyle DrawStyle { get; set; }
		public int DrawWidth { get; set; }
		public enumEdition Edition { get; set; }
		public enumEvaluationMode EvalMode { get; set; }
		public enumFileOffsetUse FileOffsetUse { get; set; }
		public int FileTimeout { get; set; }
		public enumFTPMode FTPMode { get; set; }
		public string FTPPassword { get; set; }
		public string FTPUserName { get; set; }
		public enumIRes IResUnits { get; set; }
		public int IResX { get; set; }
		public int IResY { get; set; }
		public bool JPEGCosited { get; set; }
		public bool JPEGEnhDecomp { get; set; }
		public bool LoadCropEnabled { get; set; }
		public int LoadCropHeight { get; set; }
		public int LoadCropWidth { get; set; }
		public int LoadCropX { get; set; }
		public int LoadCropY { get; set; }
		public bool LoadResizeEnabled { get; set; }
		public int LoadResizeHeight { get; set; }
		public bool LoadResizeMaintainAspectRatio { get; set; }
		public int LoadResizeWidth { get; set; }
		public enumLoadRotated LoadRotated { get; set; }
		public enumLoadThumbnail LoadThumbnail { get; set; }
		public string LZWPassword { get; set; }
		public bool ManagePalette { get; set; }
		public int MaxHeight { get; set; }
		public int MaxWidth { get; set; }
		public int MinHeight { get; set; }
		public int MinWidth { get; set; }
		public enumMousePointer MousePointer { get; set; }
		public bool Multitask { get; set; }
		public bool Notify { get; set; }
		public int NotifyDelay { get; set; }
		public enumOLEDropMode OLEDropMode { get; set; }
		public bool OwnDIB { get; set; }
		public int PageNbr { get; set; }
		public int Pages { get; set; }
		public enumPalette Palette { get; set; }
		public bool PDFSwapBlackandWhite { get; set; }
		public bool Persistence { get; set; }
		public string PFileName { get; set; }
		public string PICPassword { get; set; }
		public bool PictureEnabled { get; set; }
		public bool PrinterBanding { get; set; }
		public int PrinterLeft { get; set; }
		public int PrinterTop { get; set; }
		public int PrinterWidth { get; set; }
		public int PrinterHeight { get; set; }
		public bool ProgressEnabled { get; set; }
		public int ProgressPct { get; set; }
		public string ProxyServer { get; set; }
		public bool RaiseExceptions { get; set; }
		public int SaveCompressSize { get; set; }
		public short SaveEXIFThumbnailSize { get; set; }
		public string SaveFileName { get; set; }
		public enumSaveFileType SaveFileType { get; set; }
		public bool SaveGIFInterlaced { get; set; }
		public enumGIFType SaveGIFType { get; set; }
		public int SaveJLSInterLeave { get; set; }
		public int SaveJLSMaxValue { get; set; }
		public int SaveJLSNear { get; set; }
		public int SaveJLSPoint { get; set; }
		public enumProgressionOrder SaveJP2Order { get; set; }
		public enumJP2Type SaveJP2Type { get; set; }
		public short SaveJPEGChromFactor { get; set; }
		public bool SaveJPEGCosited { get; set; }
		public bool SaveJPEGGrayscale { get; set; }
		public short SaveJPEGLumFactor { get; set; }
		public bool SaveJPEGProgressive { get; set; }
		public enumSaveJPEGSubSampling SaveJPEGSubSampling { get; set; }
		public enumSaveLJPCompMethod SaveLJPCompMethod { get; set; }
		public enumSaveLJPCompType SaveLJPCompType { get; set; }
		public short SaveLJPPrediction { get; set; }
		public bool SaveMultiPage { get; set; }
		public enumPortableType SavePBMType { get; set; }
		public enumSavePDFCompression SavePDFCompression { get; set; }
		public bool SavePDFSwapBlackandWhite { get; set; }
		public enumPortableType SavePGMType { get; set; }
		public bool SavePNGInterlaced { get; set; }
		public enumPortableType SavePPMType { get; set; }
		public enumSaveTIFFByteOrder SaveTIFFByteOrder { get; set; }
		public enumSaveTIFFCompression SaveTIFFCompression { get; set; }
		public int SaveTIFFRowsPerStrip { get; set; }
		public int SaveTileHeight { get; set; }
		public int SaveTileWidth { get; set; }
		public bool SaveToBuffer { get; set; }
		public Color SaveTransparencyColor { get; set; }
		public enumTransparencyMatch SaveTransparent { get; set; }
		public short SaveWSQBlack { get; set; }
		public double SaveWSQQuant { get; set; }
		public short SaveWSQWhite { get; set; }
		public bool ScaleResizeToGray { get; set; }
		public int ScrollBarLargeChangeH { get; set; }
		public int ScrollBarLargeChangeV { get; set; }
		public enumScrollBars ScrollBars { get; set; }
		public int ScrollBarSmallChangeH { get; set; }
		public int ScrollBarSmallChangeV { get; set; }
		public bool ShowHourglass { get; set; }
		public string SN { get; set; }
		public bool SpecialTIFFHandling { get; set; }
		public int TIFFIFDOffset { get; set; }
		public int Timer { get; set; }
		public string TWAINManufacturer { get; set; }
		public string TWAINProductFamily { get; set; }
		public string TWAINProductName { get; set; }
		public string TWAINVersionInfo { get; set; }
		public bool UndoEnabled { get; set; }
		public bool ViewAntialias { get; set; }
		public short ViewBrightness { get; set; }
		public short ViewContrast { get; set; }
		public bool ViewDithered { get; set; }
		public enumGrayMode ViewGrayMode { get; set; }
		public bool ViewProgressive { get; set; }
		public bool ViewSmoothing { get; set; }
		public bool ViewUpdate { get; set; }
		public bool WMFConvert { get; set; }

		public float IPZoomF
		{
			get { return this.zoom; }
		}

		public string FileName
		{
			get { return this.fileName; }
			set
			{
				this.fileName = value ?? "";
				this.Load();
			}
		}

		public Image Picture
		{
			get { return this.image; }
			set { this.SetImage(value == null ? null : Dib.Copy(value)); }
		}

		public int hDIB
		{
			get
			{
				if (this.dib == 0)
					this.dib = Dib.Add(this.image);
				return this.dib;
			}
			set
			{
				Image source = Dib.Get(value);
				this.SetImage(source == null ? null : Dib.Copy(source));
			}
		}

		public int PrinterhDC
		{
			set
			{
				if (this.image == null)
					return;
				IntPtr hdc = Hdc(value), own;
				bool busy = GdipReleaseDC(hdc, hdc) == 0;
				Graphics g = Graphics.FromHdc(hdc);
				System.Drawing.Drawing2D.GraphicsState state = g.Save();
				g.PageUnit = GraphicsUnit.Display;
				g.DrawImage(this.image, new RectangleF(this.PrinterLeft / 14.4f, this.PrinterTop / 14.4f, this.PrinterWidth / 14.4f, this.PrinterHeight / 14.4f));
				g.Restore(state);
				own = g.GetHdc();
				g.ReleaseHdc(own);
				if (own == hdc)
					GC.SuppressFinalize(g);
				else
					g.Dispose();
				if (busy)
					GdipGetDC(hdc, out own);
			}
		}

		[DllImport("gdiplus")]
		private static extern int GdipReleaseDC(IntPtr graphics, IntPtr hdc);

		[DllImport("gdiplus")]
		private static extern int GdipGetDC(IntPtr graphics, out IntPtr hdc);

		// The caller hands over an HDC cut to 32 bits. On Mono it is the libgdiplus graphics itself
		// (busy while the caller holds it, shared when printing to PostScript); on 64 bits its high
		// half is taken from a fresh allocation on the same heap.
		private static IntPtr Hdc(int low)
		{
			if (IntPtr.Size == 4)
				return new IntPtr(low);
			IntPtr probe = Marshal.AllocHGlobal(16);
			long high = probe.ToInt64() & unchecked((long)0xFFFFFFFF00000000);
			Marshal.FreeHGlobal(probe);
			return new IntPtr(high | (uint)low);
		}

		public override void Refresh()
		{
			if (this.fileName != "" && Math.Max(this.PageNbr, 1) != this.loadedPage)
				this.Load();
			base.Refresh();
		}

		public void Zoom(float factor)
		{
			this.zoom = Math.Max(factor, 0.05f);
			this.UpdateView();
		}

		public void ZoomToFit(enumZoomFit fit)
		{
			if (this.image != null && this.ClientSize.Width > 0 && this.ClientSize.Height > 0)
				this.zoom = Math.Min((float)this.ClientSize.Width / this.image.Width, (float)this.ClientSize.Height / this.image.Height);
			this.UpdateView();
		}

		public void Rotate(double angle)
		{
			if (this.image == null)
				return;
			int quarter = (((int)Math.Round(angle / 90) % 4) + 4) % 4;
			using (Bitmap argb = new Bitmap(this.image))
			{
				argb.RotateFlip(quarter == 1 ? RotateFlipType.Rotate270FlipNone : quarter == 2 ? RotateFlipType.Rotate180FlipNone : quarter == 3 ? RotateFlipType.Rotate90FlipNone : RotateFlipType.RotateNoneFlipNone);
				this.SetImage(Dib.Copy(argb));
			}
		}

		public void Negate()
		{
			if (this.image == null)
				return;
			Rectangle all = new Rectangle(0, 0, this.image.Width, this.image.Height);
			BitmapData data = this.image.LockBits(all, ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
			byte[] pixels = new byte[data.Stride * data.Height];
			Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
			for (int i = 0; i < pixels.Length; i++)
				pixels[i] ^= 0xFF;
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			this.image.UnlockBits(data);
			this.Changed();
		}

		public void DrawTextString(int x, int y, string text, Color color)
		{
			if (this.image == null)
				return;
			using (Graphics g = Graphics.FromImage(this.image))
			using (SolidBrush brush = new SolidBrush(color))
				g.DrawString(text, this.Font, brush, x, y);
			this.Changed();
		}

		public void SaveFile()
		{
			if (this.image == null)
				throw new InvalidOperationException("No image to save.");
			string path = this.SaveFileName;
			if (this.SaveFileType == enumSaveFileType.ioPDF)
			{
				this.SavePdf(path);
				return;
			}
			using (FileStream file = File.Create(path))
				this.image.Save(file, this.SaveFileType == enumSaveFileType.ioGIF ? ImageFormat.Gif : ImageFormat.Tiff);
		}

		private void SavePdf(string path)
		{
			PdfDocument doc = this.SaveMultiPage && File.Exists(path) && new FileInfo(path).Length > 0
				? PdfReader.Open(new MemoryStream(File.ReadAllBytes(path)), PdfDocumentOpenMode.Modify)
				: new PdfDocument();
			doc.Options.CompressContentStreams = false;
			PdfPage page = doc.AddPage();
			page.Width = XUnit.FromPoint(this.image.Width * 72.0 / this.image.HorizontalResolution);
			page.Height = XUnit.FromPoint(this.image.Height * 72.0 / this.image.VerticalResolution);
			MemoryStream jpeg = new MemoryStream();
			this.image.Save(jpeg, ImageFormat.Jpeg);
			jpeg.Position = 0;
			using (XGraphics gfx = XGraphics.FromPdfPage(page))
			using (XImage picture = XImage.FromStream(jpeg))
				gfx.DrawImage(picture, 0, 0, page.Width.Point, page.Height.Point);
			using (FileStream file = File.Create(path))
				doc.Save(file);
		}

		private void Load()
		{
			this.loadedPage = Math.Max(this.PageNbr, 1);
			if (this.fileName == "")
			{
				this.Pages = 0;
				this.SetImage(null);
				return;
			}
			try
			{
				this.LoadPage(File.ReadAllBytes(this.fileName));
			}
			catch
			{
				this.Pages = 0;
				this.SetImage(null);
				if (this.RaiseExceptions)
					throw;
			}
		}

		private void LoadPage(byte[] bytes)
		{
			if (bytes.Length > 4 && bytes[0] == '%' && bytes[1] == 'P' && bytes[2] == 'D' && bytes[3] == 'F')
			{
				PdfDocument doc = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Import);
				this.Pages = doc.PageCount;
				PdfPage page = doc.Pages[Math.Min(this.loadedPage, doc.PageCount) - 1];
				Image found = PdfImage(page.Elements.GetDictionary("/Resources")) ?? new Bitmap((int)(page.Width.Point * 100 / 72), (int)(page.Height.Point * 100 / 72));
				Bitmap copy = Dib.Copy(found);
				copy.SetResolution((float)(copy.Width * 72 / page.Width.Point), (float)(copy.Height * 72 / page.Height.Point));
				this.SetImage(copy);
				found.Dispose();
				return;
			}
			using (Image loaded = Image.FromStream(new MemoryStream(bytes)))
			{
				this.Pages = loaded.GetFrameCount(FrameDimension.Page);
				this.SetImage(Dib.Copy(loaded, Math.Min(this.loadedPage, this.Pages) - 1));
			}
		}

		private static Image PdfImage(PdfDictionary resources)
		{
			PdfDictionary objects = resources == null ? null : resources.Elements.GetDictionary("/XObject");
			Image best = null;
			if (objects == null)
				return null;
			foreach (string key in objects.Elements.Keys)
			{
				PdfDictionary item = objects.Elements.GetDictionary(key);
				string type = item == null ? null : item.Elements.GetName("/Subtype");
				Image found = type == "/Image" ? DecodeImage(item) : type == "/Form" ? PdfImage(item.Elements.GetDictionary("/Resources")) : null;
				if (found != null && (best == null || found.Width * found.Height > best.Width * best.Height))
					best = found;
			}
			return best;
		}

		private static Image DecodeImage(PdfDictionary item)
		{
			PdfItem filter = item.Elements["/Filter"];
			string filters = filter == null ? "" : filter.ToString();
			if (filters.Contains("/DCTDecode"))
				return Image.FromStream(new MemoryStream(item.Stream.Value));
			if (filters.Replace("/FlateDecode", "").Trim('[', ']', ' ') != "")
				return null;
			byte[] raw = item.Stream.UnfilteredValue;
			int width = item.Elements.GetInteger("/Width"), height = item.Elements.GetInteger("/Height");
			int bits = item.Elements.GetInteger("/BitsPerComponent");
			if (width <= 0 || height <= 0 || (bits != 8 && bits != 1))
				return null;
			int colors = raw.Length / height / ((width * bits + 7) / 8);
			int stride = (width * colors * bits + 7) / 8;
			if (colors != 1 && colors != 3)
				return null;
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			byte[] pixels = new byte[data.Stride * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					for (int c = 0; c < 3; c++)
					{
						int at = y * stride + (colors == 3 ? x * 3 + c : x * bits / 8);
						byte value = bits == 8 ? raw[at] : (byte)((raw[at] >> (7 - x % 8) & 1) * 255);
						pixels[y * data.Stride + x * 3 + (colors == 3 ? 2 - c : c)] = value;
					}
			Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
			bitmap.UnlockBits(data);
			return bitmap;
		}

		private void SetImage(Bitmap value)
		{
			if (this.image != null && this.image != value)
				this.image.Dispose();
			this.image = value;
			this.Changed();
		}

		private void Changed()
		{
			Dib.Remove(this.dib);
			this.dib = 0;
			this.UpdateView();
		}

		private void UpdateView()
		{
			this.AutoScrollMinSize = this.image == null ? Size.Empty : new Size((int)(this.image.Width * this.zoom), (int)(this.image.Height * this.zoom));
			this.Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (this.image == null)
				return;
			Size size = this.AutoScrollMinSize;
			int x = Math.Max((this.ClientSize.Width - size.Width) / 2, 0) + this.AutoScrollPosition.X;
			int y = Math.Max((this.ClientSize.Height - size.Height) / 2, 0) + this.AutoScrollPosition.Y;
			e.Graphics.DrawImage(this.image, x, y, size.Width, size.Height);
		}

		protected override void Dispose(bool disposing)
		{
			Dib.Remove(this.dib);
			if (disposing)
				this.SetImage(null);
			base.Dispose(disposing);
		}
	}
}
