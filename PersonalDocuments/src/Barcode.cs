/*
 * Builds a separator barcode and checks that it can be read back before allowing it to be printed.
 * The form receives a barcode component from its caller. When the form loads, it sets that
 * component to make a simple barcode with the value "SEPARATOR" and shows the resulting picture in
 * the imaging control. It then decodes the same image, reports the outcome in the two labels and
 * enables or disables Print. Printing opens a print dialog, and the page handler sizes and centres
 * the image in twips before passing the printer's device context to the imaging control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace PersonalDocuments
{    
	public class Barcode : System.Windows.Forms.Form
	{
		// 1 Inch = 1440 twips
		private const int twipsPerInch = 1440;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Label labelStatus;
		private PegasusImaging.WinForms.ImagXpress7.PICImagXpress picImagXpress;
		private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.Label labelResult;
		private System.Windows.Forms.PrintDialog printDialog1;
		private System.Drawing.Printing.PrintDocument printDocument1;
		private PegasusImaging.WinForms.SSXBarcode3.PICSSXBarcode picssxBarcode = null;

		/// <summary>
		/// The caller's component is stored without a check, and GenerateBarcode dereferences it on
		/// Load, so it must not be null.
		/// </summary>
		public Barcode(PegasusImaging.WinForms.SSXBarcode3.PICSSXBarcode picssxBarcode)
		{
			InitializeComponent();
			this.picssxBarcode = picssxBarcode;
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;

		/// <summary>
		/// Close needs no click handler: its DialogResult of Cancel closes the form when the form
		/// is shown modally. The tooltip is created in components, so Dispose releases it.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.picImagXpress = new PegasusImaging.WinForms.ImagXpress7.PICImagXpress();
			this.buttonPrint = new System.Windows.Forms.Button();
			this.buttonClose = new System.Windows.Forms.Button();
			this.labelStatus = new System.Windows.Forms.Label();
			this.labelResult = new System.Windows.Forms.Label();
			this.printDialog1 = new System.Windows.Forms.PrintDialog();
			this.printDocument1 = new System.Drawing.Printing.PrintDocument();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// picImagXpress
			// 
			this.picImagXpress.AddOnBehavior = PegasusImaging.WinForms.ImagXpress7.enumAddOnBehavior.ioa97;
			this.picImagXpress.AlignH = PegasusImaging.WinForms.ImagXpress7.enumAlignH.HorizontalBottom;
			this.picImagXpress.AlignV = PegasusImaging.WinForms.ImagXpress7.enumAlignV.VerticalRight;
			this.picImagXpress.AspectX = 1;
			this.picImagXpress.AspectY = 1;
			this.picImagXpress.Async = false;
			this.picImagXpress.AsyncCancelOnClose = false;
			this.picImagXpress.AsyncMaxThreads = 4;
			this.picImagXpress.AsyncPriority = PegasusImaging.WinForms.ImagXpress7.enumAsyncPriority.dio4;
			this.picImagXpress.AutoClose = true;
			this.picImagXpress.AutoInvalidate = true;
			this.picImagXpress.AutoSize = PegasusImaging.WinForms.ImagXpress7.enumAutoSize.Cell;
			this.picImagXpress.BorderType = PegasusImaging.WinForms.ImagXpress7.enumBorderType.Shadow;
			this.picImagXpress.CancelLoad = false;
			this.picImagXpress.CancelMode = PegasusImaging.WinForms.ImagXpress7.enumCancelMode.Asynch;
			this.picImagXpress.CancelRemove = false;
			this.picImagXpress.CompressInMemory = PegasusImaging.WinForms.ImagXpress7.enumCompressInMemory.Default;
			this.picImagXpress.CropX = 0;
			this.picImagXpress.CropY = 0;
			this.picImagXpress.DIBXPos = -1;
			this.picImagXpress.DIBYPos = -1;
			this.picImagXpress.DisplayError = false;
			this.picImagXpress.DisplayMode = PegasusImaging.WinForms.ImagXpress7.enumPicDisplayMode.Image;
			this.picImagXpress.Dock = System.Windows.Forms.DockStyle.Top;
			this.picImagXpress.DrawFillColor = System.Drawing.Color.Black;
			this.picImagXpress.DrawFillStyle = PegasusImaging.WinForms.ImagXpress7.enumFillStyle.DIOFillSolid;
			this.picImagXpress.DrawMode = PegasusImaging.WinForms.ImagXpress7.enumDrawMode.dioXORPen;
			this.picImagXpress.DrawStyle = PegasusImaging.WinForms.ImagXpress7.enumBorderStyle.Solid;
			this.picImagXpress.DrawWidth = 1;
			this.picImagXpress.Edition = PegasusImaging.WinForms.ImagXpress7.enumEdition.Undefined;
			this.picImagXpress.EvalMode = PegasusImaging.WinForms.ImagXpress7.enumEvaluationMode.OCX;
			this.picImagXpress.FileName = "";
			this.picImagXpress.FileOffsetUse = PegasusImaging.WinForms.ImagXpress7.enumFileOffsetUse.Beginning;
			this.picImagXpress.FileTimeout = 10000;
			this.picImagXpress.FTPMode = PegasusImaging.WinForms.ImagXpress7.enumFTPMode.Active;
			this.picImagXpress.FTPPassword = "";
			this.picImagXpress.FTPUserName = "";
			this.picImagXpress.IResUnits = PegasusImaging.WinForms.ImagXpress7.enumIRes.Inch;
			this.picImagXpress.IResX = 0;
			this.picImagXpress.IResY = 0;
			this.picImagXpress.JPEGCosited = false;
			this.picImagXpress.JPEGEnhDecomp = true;
			this.picImagXpress.LoadCropEnabled = false;
			this.picImagXpress.LoadCropHeight = 0;
			this.picImagXpress.LoadCropWidth = 0;
			this.picImagXpress.LoadCropX = 0;
			this.picImagXpress.LoadCropY = 0;
			this.picImagXpress.LoadResizeEnabled = false;
			this.picImagXpress.LoadResizeHeight = 0;
			this.picImagXpress.LoadResizeMaintainAspectRatio = true;
			this.picImagXpress.LoadResizeWidth = 0;
			this.picImagXpress.LoadRotated = PegasusImaging.WinForms.ImagXpress7.enumLoadRotated.None;
			this.picImagXpress.LoadThumbnail = PegasusImaging.WinForms.ImagXpress7.enumLoadThumbnail.UseBest;
			this.picImagXpress.Location = new System.Drawing.Point(0, 0);
			this.picImagXpress.LZWPassword = "";
			this.picImagXpress.ManagePalette = true;
			this.picImagXpress.MaxHeight = 0;
			this.picImagXpress.MaxWidth = 0;
			this.picImagXpress.MinHeight = 1;
			this.picImagXpress.MinWidth = 1;
			this.picImagXpress.MousePointer = PegasusImaging.WinForms.ImagXpress7.enumMousePointer.DefaultPointer;
			this.picImagXpress.Multitask = false;
			this.picImagXpress.Name = "picImagXpress";
			this.picImagXpress.Notify = false;
			this.picImagXpress.NotifyDelay = 0;
			this.picImagXpress.OLEDropMode = PegasusImaging.WinForms.ImagXpress7.enumOLEDropMode.None;
			this.picImagXpress.OwnDIB = true;
			this.picImagXpress.PageNbr = 0;
			this.picImagXpress.Pages = 0;
			this.picImagXpress.Palette = PegasusImaging.WinForms.ImagXpress7.enumPalette.Half_tone;
			this.picImagXpress.PDFSwapBlackandWhite = false;
			this.picImagXpress.Persistence = true;
			this.picImagXpress.PFileName = "";
			this.picImagXpress.PICPassword = "";
			this.picImagXpress.Picture = null;
			this.picImagXpress.PictureEnabled = true;
			this.picImagXpress.PrinterBanding = false;
			this.picImagXpress.ProgressEnabled = false;
			this.picImagXpress.ProgressPct = 10;
			this.picImagXpress.ProxyServer = "";
			this.picImagXpress.RaiseExceptions = false;
			this.picImagXpress.SaveCompressSize = 0;
			this.picImagXpress.SaveEXIFThumbnailSize = ((short)(0));
			this.picImagXpress.SaveFileName = "";
			this.picImagXpress.SaveFileType = PegasusImaging.WinForms.ImagXpress7.enumSaveFileType.ioFTP;
			this.picImagXpress.SaveGIFInterlaced = false;
			this.picImagXpress.SaveGIFType = PegasusImaging.WinForms.ImagXpress7.enumGIFType.Backwards;
			this.picImagXpress.SaveJLSInterLeave = 0;
			this.picImagXpress.SaveJLSMaxValue = 0;
			this.picImagXpress.SaveJLSNear = 0;
			this.picImagXpress.SaveJLSPoint = 0;
			this.picImagXpress.SaveJP2Order = PegasusImaging.WinForms.ImagXpress7.enumProgressionOrder.POOrder;
			this.picImagXpress.SaveJP2Type = PegasusImaging.WinForms.ImagXpress7.enumJP2Type.J2K;
			this.picImagXpress.SaveJPEGChromFactor = ((short)(10));
			this.picImagXpress.SaveJPEGCosited = false;
			this.picImagXpress.SaveJPEGGrayscale = false;
			this.picImagXpress.SaveJPEGLumFactor = ((short)(10));
			this.picImagXpress.SaveJPEGProgressive = false;
			this.picImagXpress.SaveJPEGSubSampling = PegasusImaging.WinForms.ImagXpress7.enumSaveJPEGSubSampling.ss420;
			this.picImagXpress.SaveLJPCompMethod = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompMethod.OneDimensionalTop;
			this.picImagXpress.SaveLJPCompType = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompType.Horizontal;
			this.picImagXpress.SaveLJPPrediction = ((short)(1));
			this.picImagXpress.SaveMultiPage = false;
			this.picImagXpress.SavePBMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.Binary;
			this.picImagXpress.SavePDFCompression = PegasusImaging.WinForms.ImagXpress7.enumSavePDFCompression.AdaptiveGrayScale;
			this.picImagXpress.SavePDFSwapBlackandWhite = false;
			this.picImagXpress.SavePGMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.Binary;
			this.picImagXpress.SavePNGInterlaced = false;
			this.picImagXpress.SavePPMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.Binary;
			this.picImagXpress.SaveTIFFByteOrder = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFByteOrder.LittleEndian;
			this.picImagXpress.SaveTIFFCompression = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFCompression.CCITT_G3;
			this.picImagXpress.SaveTIFFRowsPerStrip = 0;
			this.picImagXpress.SaveTileHeight = 0;
			this.picImagXpress.SaveTileWidth = 0;
			this.picImagXpress.SaveToBuffer = false;
			this.picImagXpress.SaveTransparencyColor = System.Drawing.Color.Black;
			this.picImagXpress.SaveTransparent = PegasusImaging.WinForms.ImagXpress7.enumTransparencyMatch.None;
			this.picImagXpress.SaveWSQBlack = ((short)(0));
			this.picImagXpress.SaveWSQQuant = 1;
			this.picImagXpress.SaveWSQWhite = ((short)(255));
			this.picImagXpress.ScaleResizeToGray = false;
			this.picImagXpress.ScrollBarLargeChangeH = 10;
			this.picImagXpress.ScrollBarLargeChangeV = 10;
			this.picImagXpress.ScrollBars = PegasusImaging.WinForms.ImagXpress7.enumScrollBars.None;
			this.picImagXpress.ScrollBarSmallChangeH = 1;
			this.picImagXpress.ScrollBarSmallChangeV = 1;
			this.picImagXpress.ShowHourglass = false;
			this.picImagXpress.Size = new System.Drawing.Size(568, 216);
			this.picImagXpress.SN = "YOUR-IMAGXPRESS-SERIAL";
			this.picImagXpress.SpecialTIFFHandling = false;
			this.picImagXpress.TabIndex = 0;
			this.picImagXpress.Text = "picImagXpress1";
			this.picImagXpress.TIFFIFDOffset = 0;
			this.picImagXpress.Timer = 0;
			this.toolTip1.SetToolTip(this.picImagXpress, "Your generated barcode");
			this.picImagXpress.TWAINManufacturer = "";
			this.picImagXpress.TWAINProductFamily = "";
			this.picImagXpress.TWAINProductName = "";
			this.picImagXpress.TWAINVersionInfo = "";
			this.picImagXpress.UndoEnabled = false;
			this.picImagXpress.ViewAntialias = true;
			this.picImagXpress.ViewBrightness = ((short)(0));
			this.picImagXpress.ViewContrast = ((short)(0));
			this.picImagXpress.ViewDithered = true;
			this.picImagXpress.ViewGrayMode = PegasusImaging.WinForms.ImagXpress7.enumGrayMode.dioCorrected;
			this.picImagXpress.ViewProgressive = false;
			this.picImagXpress.ViewSmoothing = true;
			this.picImagXpress.ViewUpdate = true;
			this.picImagXpress.WMFConvert = false;
			// 
			// buttonPrint
			// 
			this.buttonPrint.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonPrint.Location = new System.Drawing.Point(200, 280);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.TabIndex = 1;
			this.buttonPrint.Text = "Print";
			this.toolTip1.SetToolTip(this.buttonPrint, "Print your barcode separators");
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClose.Location = new System.Drawing.Point(288, 280);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 2;
			this.buttonClose.Text = "Close";
			this.toolTip1.SetToolTip(this.buttonClose, "Close this screen");
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.Location = new System.Drawing.Point(8, 224);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(60, 16);
			this.labelStatus.TabIndex = 3;
			this.labelStatus.Text = "labelStatus";
			// 
			// labelResult
			// 
			this.labelResult.AutoSize = true;
			this.labelResult.Location = new System.Drawing.Point(8, 240);
			this.labelResult.Name = "labelResult";
			this.labelResult.Size = new System.Drawing.Size(66, 16);
			this.labelResult.TabIndex = 4;
			this.labelResult.Text = "labelResults";
			// 
			// printDialog1
			// 
			this.printDialog1.Document = this.printDocument1;
			// 
			// printDocument1
			// 
			this.printDocument1.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument1_PrintPage);
			// 
			// Barcode
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 312);
			this.Controls.Add(this.labelResult);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonPrint);
			this.Controls.Add(this.picImagXpress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Barcode";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Barcode";
			this.Load += new System.EventHandler(this.Barcode_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Generating on Load means the barcode, labels and Print state are set before the form is
		/// first shown.
		/// </summary>
		private void Barcode_Load(object sender, System.EventArgs e)
		{
			GenerateBarcode();
		}

		private void GenerateBarcode ()
		{
			picssxBarcode.MakeBarcodeStyle = PegasusImaging.WinForms.SSXBarcode3.peBarcodeStyle.ssxSimpleBarcodeStyle;
			picssxBarcode.BarcodeType = 2048;
			picssxBarcode.MakeBarcodeValue = "SEPARATOR";
			picssxBarcode.MakeBarcodeShowValue = true;
			labelStatus.Text = "";
			picssxBarcode.MakeBarcode();
			picImagXpress.hDIB = 0;
			picImagXpress.Picture = picssxBarcode.MakeBarcodePic;
			// Analysis reads the DIB just made, so detection checks the generated barcode itself.
			picssxBarcode.hDIB = picssxBarcode.MakeBarcodeDIB;
			picssxBarcode.ImageSource = PegasusImaging.WinForms.SSXBarcode3.peImageSource.ssxSourceDIB;

			//analyze barcode
			picssxBarcode.AnalyzeBarcode(0,0,0,0);

			// Print stays enabled only when read-back found a barcode with no error.
			if(picssxBarcode.NumBarcodes > 0 && picssxBarcode.SSError == 0)
			{
				// labelResult is written only in this branch, so when detection fails it keeps its
				// earlier text.
				string stringResult = picssxBarcode.NumBarcodes.ToString() + " barcode(s) found.\n\n";
				// Barcode indices run from 1 to NumBarcodes inclusive.
				for(int i = 1; i <= picssxBarcode.NumBarcodes; i++)
				{
					// GetBarcode selects result i, and only after that do BarcodeCodeName and
					// BarcodeResult describe that symbol.
					picssxBarcode.GetBarcode((short)i);
					stringResult += "Symbol #" + i + "\nType: " + picssxBarcode.BarcodeCodeName + "\n";
					stringResult += "Value: " + picssxBarcode.BarcodeResult + "\n";
				}
				stringResult += "\n";
				labelResult.Text = stringResult;
				labelStatus.Text = "Barcode detection was successful.";
				buttonPrint.Enabled = true;
			}
			else
			{
				labelStatus.Text = "Could not detect any barcodes.";
				buttonPrint.Enabled = false;
			}
		}

		/// <summary>
		/// PrintPage never sets HasMorePages, so each print job produces one page.
		/// </summary>
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{

			// Printing runs only on OK; the dialog's Document is printDocument1, which raises
			// PrintPage.
			if(printDialog1.ShowDialog() == DialogResult.OK)
				printDialog1.Document.Print();
		}

		private void printDocument1_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
		{

			Graphics g = e.Graphics;

			// Converting to decimal keeps fractions, so a width of 827 hundredths becomes 8.27
			// inches (11908.8 twips) rather than being cut to 8.
			decimal PageWidth = e.PageBounds.Width;
			decimal PageHeight = e.PageBounds.Height;
  
			//Convert page size from hundredths of an inch to twips
			decimal widthTemp = PageWidth/100 * twipsPerInch;
			decimal heightTemp = PageHeight/100 * twipsPerInch;

			// Printed barcode is 3.5 inches wide (5040 twips) and 1 inch high.
			picImagXpress.PrinterWidth = 5040;
			picImagXpress.PrinterHeight = twipsPerInch;
			// Centres the barcode on the page in twips, e.g. a page of 850 by 1100 hundredths
			// gives 12240 by 15840 twips, so left = (12240 - 5040) / 2 = 3600 and top = (15840 -
			// 1440) / 2 = 7200.
			picImagXpress.PrinterLeft = (int)((widthTemp - picImagXpress.PrinterWidth) / 2);
			picImagXpress.PrinterTop = (int)((heightTemp - picImagXpress.PrinterHeight) / 2);


			// GetHdc must be paired with ReleaseHdc before the Graphics object is used again. The
			// handle is passed as an int after the position and size are set.
			IntPtr HDC;
			HDC = g.GetHdc();
			picImagXpress.PrinterhDC = (int)HDC;
			g.ReleaseHdc(HDC);
		}
	}
}
