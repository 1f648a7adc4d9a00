/*
 * Lets a user reorder, delete and add pages of one stored PDF, then saves the result as a new PDF.
 * On load it opens a database connection, looks up the document's file name, writes each PDF page
 * as a TIFF in the cache folder and adds one tree node per page, whose text is also the cache file
 * name stem. The move, delete and scan handlers change only the root node's child list, and a
 * timer sets the toolbar buttons from the current selection. Saving writes the TIFFs in tree order
 * into a fresh PDF and points the index row at it. The old file is deleted only if that update
 * changed a row.
 */
using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using PegasusImaging.WinForms.TwainPro4;
using PegasusImaging.WinForms.ImagXpress7;
using System.Data;
using System.Data.OleDb;

namespace PersonalDocuments
{
	/// <summary>
	/// Editor for one stored PDF document. Its pages are split into TIFFs in the cache folder and
	/// shown as child nodes of a single root node, and the child order is the page order when
	/// saving.
	/// </summary>
	public class Reassembly : System.Windows.Forms.Form
	{	
		PegasusImaging.WinForms.TwainPro4.PICTwainPro _picTwain = null;

		private System.Windows.Forms.TreeView treeView1;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Opened in Reassembly_Load and kept open until Reassembly_Closing, because
		/// BreakDocumentInPages and ReplaceImageReference both run their commands on it.
		/// </summary>
		private OleDbConnection cn = null;

		private string _docid;
		/// <summary>
		/// Set by BreakDocumentInPages to the full storage path of the source PDF, and stays null
		/// when the document is not a PDF; btnReassemble_Activate deletes this file after the index
		/// row is updated.
		/// </summary>
		private string originalFilename = null;
		/// <summary>
		/// Highest page number used in a cache file name so far. It starts at the split page count
		/// and each scan increments it.
		/// </summary>
		private int pageCounter = 0;
        private NETXP.Components.NotifyIconEx _notifyIcon = null;
		private TD.SandBar.ToolBar toolBar1;
		private PegasusImaging.WinForms.ImagXpress7.PICImagXpress picImagXpress1;
		private TD.SandBar.ButtonItem btnMoveUp;
		private TD.SandBar.ButtonItem btnMoveDown;
		private TD.SandBar.ButtonItem btnDelete;
		private TD.SandBar.ButtonItem btnReassemble;
		private TD.SandBar.ButtonItem btnScan;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// The TWAIN and notify-icon objects belong to the caller; this form never disposes them.
		/// </summary>
		public Reassembly(PegasusImaging.WinForms.TwainPro4.PICTwainPro picTwain, NETXP.Components.NotifyIconEx notifyIcon, string docid)
		{
			InitializeComponent();			
			_docid = docid;
			this.Text = "Reassembling document " + docid;
			_picTwain = picTwain;
            _notifyIcon = notifyIcon;
		}

		/// <summary>
		/// Only the designer's components are disposed here; the connection is closed in
		/// Reassembly_Closing.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// The timer is enabled here with its default interval, so timer1_Tick keeps recomputing
		/// the button states while the form is open.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Reassembly));
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.toolBar1 = new TD.SandBar.ToolBar();
            this.btnMoveUp = new TD.SandBar.ButtonItem();
            this.btnMoveDown = new TD.SandBar.ButtonItem();
            this.btnDelete = new TD.SandBar.ButtonItem();
            this.btnReassemble = new TD.SandBar.ButtonItem();
            this.btnScan = new TD.SandBar.ButtonItem();
            this.picImagXpress1 = new PegasusImaging.WinForms.ImagXpress7.PICImagXpress();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Left;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 50);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(168, 292);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // toolBar1
            // 
            this.toolBar1.Buttons.AddRange(new TD.SandBar.ToolbarItemBase[] {
            this.btnMoveUp,
            this.btnMoveDown,
            this.btnDelete,
            this.btnReassemble,
            this.btnScan});
            this.toolBar1.Guid = new System.Guid("bfda4398-877a-4bf2-a81e-6c4a6b67bc38");
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.Size = new System.Drawing.Size(424, 50);
            this.toolBar1.TabIndex = 1;
            this.toolBar1.Text = "toolBar1";
            // 
            // btnMoveUp
            // 
            this.btnMoveUp.Icon = ((System.Drawing.Icon)(resources.GetObject("btnMoveUp.Icon")));
            this.btnMoveUp.ToolTipText = "Move page up";
            this.btnMoveUp.Activate += new System.EventHandler(this.btnMoveUp_Activate);
            // 
            // btnMoveDown
            // 
            this.btnMoveDown.Icon = ((System.Drawing.Icon)(resources.GetObject("btnMoveDown.Icon")));
            this.btnMoveDown.ToolTipText = "Move page down";
            this.btnMoveDown.Activate += new System.EventHandler(this.btnMoveDown_Activate);
            // 
            // btnDelete
            // 
            this.btnDelete.Icon = ((System.Drawing.Icon)(resources.GetObject("btnDelete.Icon")));
            this.btnDelete.ToolTipText = "Delete page";
            this.btnDelete.Activate += new System.EventHandler(this.btnDelete_Activate);
            // 
            // btnReassemble
            // 
            this.btnReassemble.Icon = ((System.Drawing.Icon)(resources.GetObject("btnReassemble.Icon")));
            this.btnReassemble.ToolTipText = "Save changes";
            this.btnReassemble.Activate += new System.EventHandler(this.btnReassemble_Activate);
            // 
            // btnScan
            // 
            this.btnScan.BeginGroup = true;
            this.btnScan.Image = ((System.Drawing.Image)(resources.GetObject("btnScan.Image")));
            this.btnScan.ToolTipText = "Scan more pages";
            this.btnScan.Activate += new System.EventHandler(this.btnScan_Activate);
            // 
            // picImagXpress1
            // 
            this.picImagXpress1.AddOnBehavior = PegasusImaging.WinForms.ImagXpress7.enumAddOnBehavior.picWhenImageIsNull;
            this.picImagXpress1.AlignH = PegasusImaging.WinForms.ImagXpress7.enumAlignH.picAlignCenter;
            this.picImagXpress1.AlignV = PegasusImaging.WinForms.ImagXpress7.enumAlignV.picAlignMiddle;
            this.picImagXpress1.AspectX = 1;
            this.picImagXpress1.AspectY = 1;
            this.picImagXpress1.Async = false;
            this.picImagXpress1.AsyncCancelOnClose = false;
            this.picImagXpress1.AsyncMaxThreads = 4;
            this.picImagXpress1.AsyncPriority = PegasusImaging.WinForms.ImagXpress7.enumAsyncPriority.picThreadNormal;
            this.picImagXpress1.AutoClose = true;
            this.picImagXpress1.AutoInvalidate = true;
            this.picImagXpress1.AutoSize = PegasusImaging.WinForms.ImagXpress7.enumAutoSize.picResizePicControl;
            this.picImagXpress1.BorderType = PegasusImaging.WinForms.ImagXpress7.enumBorderType.picBorderFixedSingle;
            this.picImagXpress1.CancelLoad = false;
            this.picImagXpress1.CancelMode = PegasusImaging.WinForms.ImagXpress7.enumCancelMode.picCancelNone;
            this.picImagXpress1.CancelRemove = false;
            this.picImagXpress1.CompressInMemory = PegasusImaging.WinForms.ImagXpress7.enumCompressInMemory.picNone;
            this.picImagXpress1.CropX = 0;
            this.picImagXpress1.CropY = 0;
            this.picImagXpress1.DIBXPos = -1;
            this.picImagXpress1.DIBYPos = -1;
            this.picImagXpress1.DisplayError = false;
            this.picImagXpress1.DisplayMode = PegasusImaging.WinForms.ImagXpress7.enumPicDisplayMode.picInvalid;
            this.picImagXpress1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picImagXpress1.DrawFillColor = System.Drawing.Color.Black;
            this.picImagXpress1.DrawFillStyle = PegasusImaging.WinForms.ImagXpress7.enumFillStyle.picFillTransparent;
            this.picImagXpress1.DrawMode = PegasusImaging.WinForms.ImagXpress7.enumDrawMode.picCopyPen;
            this.picImagXpress1.DrawStyle = PegasusImaging.WinForms.ImagXpress7.enumBorderStyle.picBorderSolid;
            this.picImagXpress1.DrawWidth = 1;
            this.picImagXpress1.Edition = PegasusImaging.WinForms.ImagXpress7.enumEdition.picEComm;
            this.picImagXpress1.EvalMode = PegasusImaging.WinForms.ImagXpress7.enumEvaluationMode.picEvalHide;
            this.picImagXpress1.FileName = "";
            this.picImagXpress1.FileOffsetUse = PegasusImaging.WinForms.ImagXpress7.enumFileOffsetUse.picOffsetIgnored;
            this.picImagXpress1.FileTimeout = 10000;
            this.picImagXpress1.FTPMode = PegasusImaging.WinForms.ImagXpress7.enumFTPMode.picFTPModePASV;
            this.picImagXpress1.FTPPassword = "";
            this.picImagXpress1.FTPUserName = "";
            this.picImagXpress1.IResUnits = PegasusImaging.WinForms.ImagXpress7.enumIRes.picResInch;
            this.picImagXpress1.IResX = 0;
            this.picImagXpress1.IResY = 0;
            this.picImagXpress1.JPEGCosited = false;
            this.picImagXpress1.JPEGEnhDecomp = true;
            this.picImagXpress1.LoadCropEnabled = false;
            this.picImagXpress1.LoadCropHeight = 0;
            this.picImagXpress1.LoadCropWidth = 0;
            this.picImagXpress1.LoadCropX = 0;
            this.picImagXpress1.LoadCropY = 0;
            this.picImagXpress1.LoadResizeEnabled = false;
            this.picImagXpress1.LoadResizeHeight = 0;
            this.picImagXpress1.LoadResizeMaintainAspectRatio = true;
            this.picImagXpress1.LoadResizeWidth = 0;
            this.picImagXpress1.LoadRotated = PegasusImaging.WinForms.ImagXpress7.enumLoadRotated.picNoRotate;
            this.picImagXpress1.LoadThumbnail = PegasusImaging.WinForms.ImagXpress7.enumLoadThumbnail.picThumbNone;
            this.picImagXpress1.Location = new System.Drawing.Point(168, 50);
            this.picImagXpress1.LZWPassword = "";
            this.picImagXpress1.ManagePalette = true;
            this.picImagXpress1.MaxHeight = 0;
            this.picImagXpress1.MaxWidth = 0;
            this.picImagXpress1.MinHeight = 1;
            this.picImagXpress1.MinWidth = 1;
            this.picImagXpress1.MousePointer = PegasusImaging.WinForms.ImagXpress7.enumMousePointer.picDefault;
            this.picImagXpress1.Multitask = false;
            this.picImagXpress1.Name = "picImagXpress1";
            this.picImagXpress1.Notify = false;
            this.picImagXpress1.NotifyDelay = 0;
            this.picImagXpress1.OLEDropMode = PegasusImaging.WinForms.ImagXpress7.enumOLEDropMode.picOLEDropNone;
            this.picImagXpress1.OwnDIB = true;
            this.picImagXpress1.PageNbr = 0;
            this.picImagXpress1.Pages = 0;
            this.picImagXpress1.Palette = PegasusImaging.WinForms.ImagXpress7.enumPalette.picPalNone;
            this.picImagXpress1.PDFSwapBlackandWhite = false;
            this.picImagXpress1.Persistence = true;
            this.picImagXpress1.PFileName = "";
            this.picImagXpress1.PICPassword = "";
            this.picImagXpress1.Picture = null;
            this.picImagXpress1.PictureEnabled = true;
            this.picImagXpress1.PrinterBanding = false;
            this.picImagXpress1.ProgressEnabled = false;
            this.picImagXpress1.ProgressPct = 10;
            this.picImagXpress1.ProxyServer = "";
            this.picImagXpress1.RaiseExceptions = false;
            this.picImagXpress1.SaveCompressSize = 0;
            this.picImagXpress1.SaveEXIFThumbnailSize = ((short)(0));
            this.picImagXpress1.SaveFileName = "";
            this.picImagXpress1.SaveFileType = PegasusImaging.WinForms.ImagXpress7.enumSaveFileType.picSaveInvalid;
            this.picImagXpress1.SaveGIFInterlaced = false;
            this.picImagXpress1.SaveGIFType = PegasusImaging.WinForms.ImagXpress7.enumGIFType.picGIF87;
            this.picImagXpress1.SaveJLSInterLeave = 0;
            this.picImagXpress1.SaveJLSMaxValue = 0;
            this.picImagXpress1.SaveJLSNear = 0;
            this.picImagXpress1.SaveJLSPoint = 0;
            this.picImagXpress1.SaveJP2Order = PegasusImaging.WinForms.ImagXpress7.enumProgressionOrder.picLRCP;
            this.picImagXpress1.SaveJP2Type = PegasusImaging.WinForms.ImagXpress7.enumJP2Type.picJP2Lossless;
            this.picImagXpress1.SaveJPEGChromFactor = ((short)(10));
            this.picImagXpress1.SaveJPEGCosited = false;
            this.picImagXpress1.SaveJPEGGrayscale = false;
            this.picImagXpress1.SaveJPEGLumFactor = ((short)(10));
            this.picImagXpress1.SaveJPEGProgressive = false;
            this.picImagXpress1.SaveJPEGSubSampling = PegasusImaging.WinForms.ImagXpress7.enumSaveJPEGSubSampling.picSubsampling411;
            this.picImagXpress1.SaveLJPCompMethod = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompMethod.picLJPLossy;
            this.picImagXpress1.SaveLJPCompType = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompType.picLJPLossless;
            this.picImagXpress1.SaveLJPPrediction = ((short)(1));
            this.picImagXpress1.SaveMultiPage = false;
            this.picImagXpress1.SavePBMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.picBinary;
            this.picImagXpress1.SavePDFCompression = PegasusImaging.WinForms.ImagXpress7.enumSavePDFCompression.picCompLZW;
            this.picImagXpress1.SavePDFSwapBlackandWhite = false;
            this.picImagXpress1.SavePGMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.picBinary;
            this.picImagXpress1.SavePNGInterlaced = false;
            this.picImagXpress1.SavePPMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.picBinary;
            this.picImagXpress1.SaveTIFFByteOrder = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFByteOrder.picMotorola;
            this.picImagXpress1.SaveTIFFCompression = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFCompression.picNone;
            this.picImagXpress1.SaveTIFFRowsPerStrip = 0;
            this.picImagXpress1.SaveTileHeight = 0;
            this.picImagXpress1.SaveTileWidth = 0;
            this.picImagXpress1.SaveToBuffer = false;
            this.picImagXpress1.SaveTransparencyColor = System.Drawing.Color.Black;
            this.picImagXpress1.SaveTransparent = PegasusImaging.WinForms.ImagXpress7.enumTransparencyMatch.picNoTransparentColor;
            this.picImagXpress1.SaveWSQBlack = ((short)(0));
            this.picImagXpress1.SaveWSQQuant = 1;
            this.picImagXpress1.SaveWSQWhite = ((short)(255));
            this.picImagXpress1.ScaleResizeToGray = false;
            this.picImagXpress1.ScrollBarLargeChangeH = 10;
            this.picImagXpress1.ScrollBarLargeChangeV = 10;
            this.picImagXpress1.ScrollBars = PegasusImaging.WinForms.ImagXpress7.enumScrollBars.picBothScrollBars;
            this.picImagXpress1.ScrollBarSmallChangeH = 1;
            this.picImagXpress1.ScrollBarSmallChangeV = 1;
            this.picImagXpress1.ShowHourglass = false;
            this.picImagXpress1.Size = new System.Drawing.Size(256, 292);
            this.picImagXpress1.SN = "XXXX-XXXX-XXXX";
            this.picImagXpress1.SpecialTIFFHandling = false;
            this.picImagXpress1.TabIndex = 2;
            this.picImagXpress1.Text = "picImagXpress1";
            this.picImagXpress1.TIFFIFDOffset = 0;
            this.picImagXpress1.Timer = 0;
            this.picImagXpress1.TWAINManufacturer = "";
            this.picImagXpress1.TWAINProductFamily = "";
            this.picImagXpress1.TWAINProductName = "";
            this.picImagXpress1.TWAINVersionInfo = "";
            this.picImagXpress1.UndoEnabled = false;
            this.picImagXpress1.ViewAntialias = true;
            this.picImagXpress1.ViewBrightness = ((short)(0));
            this.picImagXpress1.ViewContrast = ((short)(0));
            this.picImagXpress1.ViewDithered = true;
            this.picImagXpress1.ViewGrayMode = PegasusImaging.WinForms.ImagXpress7.enumGrayMode.picGray;
            this.picImagXpress1.ViewProgressive = false;
            this.picImagXpress1.ViewSmoothing = true;
            this.picImagXpress1.ViewUpdate = true;
            this.picImagXpress1.WMFConvert = false;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // Reassembly
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(424, 342);
            this.Controls.Add(this.picImagXpress1);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.toolBar1);
            this.Name = "Reassembly";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Document Reassembly";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Reassembly_Closing);
            this.Load += new System.EventHandler(this.Reassembly_Load);
            this.ResumeLayout(false);

		}

		#region Event Handlers

		private void Reassembly_Load(object sender, System.EventArgs e)
		{
			// The scanner object outlives this form, so this handler is removed again in
			// Reassembly_Closing; otherwise scans would still reach a closed form.
			this._picTwain.PostScandotNet += new PegasusImaging.WinForms.TwainPro4.PostScanDelegate(this._picTwain_PostScandotNet);
			
			// Empties the cache first so leftover TIFFs from an earlier session cannot mix with
			// this document's pages. Errors are ignored.
			CleanCache();
			
			// The connection is built from Form1.cs and opened before the split, because
			// BreakDocumentInPages queries it.
			this.cn = new OleDbConnection(Form1.cs);
			this.cn.Open();

			// This is the only top-level node, and every other method reaches the pages through
			// Nodes[0].Nodes.
			System.Windows.Forms.TreeNode root = new TreeNode("Document #: " + this._docid);
			root.SelectedImageIndex = 0;
			root.ImageIndex = 0;
			this.treeView1.Nodes.Add(root);

			// Buttons start disabled. BreakDocumentInPages enables move down and delete for
			// documents with more than one page, and timer1_Tick takes over after that.
			this.btnMoveUp.Enabled = this.btnMoveDown.Enabled = this.btnDelete.Enabled = false;
									
			// This is false for non-PDF files, for zero pages, and when the first page TIFF was
			// not written.
			if(!BreakDocumentInPages(_docid))
			{
                _notifyIcon.ShowBalloon("Warning", "The selected document was imported, not scanned so it can not be re-assembled", NETXP.Components.NotifyInfoFlags.Warning, 1000);
				this.Close();
			}
			
			ZoomToFit();
		}
		
		private void btnMoveUp_Activate(object sender, System.EventArgs e)
		{
			// The selected node must be a page above index 0; the timer keeps this button disabled
			// otherwise.
			int index = this.treeView1.SelectedNode.Index;
			// The clone is reinserted and selected, and the original is removed. For example,
			// moving index 3 removes it, leaving the list one shorter, then inserts the clone at
			// index 2, just before its old predecessor.
			TreeNode secondaryNode = this.treeView1.SelectedNode.Clone() as TreeNode;
			this.treeView1.SelectedNode.Remove();
			this.treeView1.Nodes[0].Nodes.Insert(index - 1, secondaryNode);
			this.treeView1.SelectedNode = secondaryNode;
		}

		private void Reassembly_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			this._picTwain.PostScandotNet -= new PegasusImaging.WinForms.TwainPro4.PostScanDelegate(this._picTwain_PostScandotNet);

			// Closing also runs when Load calls Close after a failed split; the connection was
			// opened before the split, so it is open by then.
			if(this.cn.State == ConnectionState.Open)
				this.cn.Close();
		}

		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// The TIFF path is rebuilt from the node text, so renaming a node would break the
			// lookup. Selecting the root jumps to the first page, which raises this event again
			// for that page.
			if(e.Node.Parent != null)
			{
				// Only page nodes have a parent; the root has no file of its own.
				string file = Form1.cacheFolder + "\\" + e.Node.Text + ".tif";
				picImagXpress1.FileName = file;
				picImagXpress1.Refresh();
			}
			else
			{
				//if it is the root node
				if(e.Node.Nodes.Count > 0)
					this.treeView1.SelectedNode = this.treeView1.Nodes[0].Nodes[0];
			}	
		}

		private void btnMoveDown_Activate(object sender, System.EventArgs e)
		{
			int index = this.treeView1.SelectedNode.Index;
			TreeNode secondaryNode = this.treeView1.SelectedNode.Clone() as TreeNode;
			this.treeView1.SelectedNode.Remove();
			// After Remove the list is one shorter, so index + 1 lands one past the old next
			// sibling. With 5 pages, moving index 2 puts it at index 3.
			this.treeView1.Nodes[0].Nodes.Insert(index + 1, secondaryNode);
			this.treeView1.SelectedNode = secondaryNode;
		}

		private void btnDelete_Activate(object sender, System.EventArgs e)
		{
			DeletePage();
		}

		private void btnReassemble_Activate(object sender, System.EventArgs e)
		{
			// A separate, undisplayed PICImagXpress is used for saving, so the viewer control is
			// not touched while the PDF is written.
			PICImagXpress img = new PICImagXpress();
			img.SaveFileType = enumSaveFileType.picSavePDF;
			// The GUID name means the new PDF never overwrites the original, which the index row
			// still references until ReplaceImageReference succeeds.
			string actualFilename = Form1.storageFolder + "\\" + Guid.NewGuid().ToString() + ".pdf";

			TreeNode cacheNode = this.treeView1.Nodes[0];
			string path = null;
			// Each pass appends one TIFF to the same PDF with SaveMultiPage, so the tree order
			// becomes the page order in the file.
			foreach(TreeNode node in cacheNode.Nodes)
			{
				path = Form1.cacheFolder + "\\"  + node.Text + ".tif";
				img.SaveFileName = actualFilename;
				img.FileName = path;
				img.SaveMultiPage = true;
				img.SaveFile();
			}
			img.Dispose();

			//delete the original image once the saved file has taken its place in the index
			if(File.Exists(actualFilename) && this.ReplaceImageReference(this._docid, actualFilename)
				&& File.Exists(this.originalFilename))
				File.Delete(this.originalFilename);

			this.Close();
		}

		private void btnScan_Activate(object sender, System.EventArgs e)
		{
            // Each scan restarts the TWAIN session and asks the user to pick a source. Scanned
            // pages arrive through _picTwain_PostScandotNet. Any exception is reported in a
            // balloon and the form stays open.
            try
            {
                this._picTwain.CloseSession();
                this._picTwain.SelectSource();
                this._picTwain.OpenSession();
                this._picTwain.StartSession();
            }
            catch (System.Exception err)
            {
                this._notifyIcon.ShowBalloon("Warning", "Scanning was cancelled\n\n" + err.Message, NETXP.Components.NotifyInfoFlags.Warning, 1000);
            }
		}

		#endregion

		#region Non Event Handlers

		/// <summary>
		/// Deletes every file directly in the cache folder and leaves subfolders alone. An
		/// exception ends the loop silently, so later files may remain.
		/// </summary>
		private void CleanCache()
		{
			try
			{
				DirectoryInfo di = new DirectoryInfo(Form1.cacheFolder);
				FileInfo[] files = di.GetFiles("*.*");
                foreach (FileInfo file in files)
                {
                    if (File.Exists(file.FullName))
                        File.Delete(file.FullName);
                }
			}
			catch{}
		}

		/// <summary>
		/// Reads the stored FileName for the id. Only names ending in .pdf, compared in lower case,
		/// are split; each page is saved as a TIFF and gets a child node in page order.
		/// </summary>
		private bool BreakDocumentInPages(string docid)
		{
			string query = "SELECT FileName FROM [docindexes] where id = ?";
			OleDbCommand cmd = new OleDbCommand(query, this.cn);
			cmd.Parameters.AddWithValue("@id", docid);
			string filename = cmd.ExecuteScalar().ToString();
			if(filename.ToLower().EndsWith(".pdf"))
			{
				//split it and save the tiffs on the cache folder
				PICImagXpress imgx = new PICImagXpress();
				imgx.FileName = Form1.storageFolder + "\\" + filename;
				this.originalFilename = imgx.FileName;
				imgx.SaveMultiPage = true;
				imgx.Refresh();
				imgx.SaveFileType = enumSaveFileType.picSaveTIFF;
				int pages = imgx.Pages;
				// pageCounter is set before the zero check, so scan numbering continues from the
				// split count.
				this.pageCounter = pages;
				if(pages == 0)
				{
					return false;
				}
				
				for(int i = 1; i <= pages; i++)
				{
					imgx.PageNbr = i;
					imgx.FileName = Form1.storageFolder + "\\" + filename;
					// The node text doubles as the cache file name, so selecting and saving
					// rebuild the path from it. Page 7 gives "page007" and page 12 gives
					// "page012".
					imgx.SaveFileName = Form1.cacheFolder + "\\" + string.Format("page{0:00#}", i) + ".tif";
					imgx.SaveFile();//write the physical tiff

					//writing the first tif to the image to active the img's key
					if(i == 1)
					{
						if(File.Exists(imgx.SaveFileName))
							this.picImagXpress1.FileName = imgx.SaveFileName;
						else
							return false;
					}

					TreeNode subNode = this.treeView1.Nodes[0].Nodes.Add(string.Format("page{0:00#}", i));
					subNode.SelectedImageIndex = 1;
					subNode.ImageIndex = 1;
				}

				this.treeView1.Nodes[0].ExpandAll();
				//active some options
				if(pages > 1)
				{
					this.btnMoveDown.Enabled = true;
					this.btnMoveUp.Enabled = false;
					this.btnDelete.Enabled = true;
				}
				
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Returns true only when the UPDATE changed at least one row. OleDb binds ? parameters by
		/// position, so the two AddWithValue calls must stay in the same order as the placeholders.
		/// </summary>
		private bool ReplaceImageReference(string docid, string filename)
		{
			FileInfo fi = new FileInfo(filename);
			string cmd = "UPDATE [docindexes] SET FileName = ? WHERE id = ?";
			OleDbCommand dbCmd = new OleDbCommand(cmd, this.cn);
			// Only the bare file name is stored, because the loader puts the storage folder in
			// front of it.
			dbCmd.Parameters.AddWithValue("@FileName", fi.Name);
			dbCmd.Parameters.AddWithValue("@id", docid);
                      
			return (dbCmd.ExecuteNonQuery() > 0);
		}

		private void ZoomToFit()
		{
			// Scales the current page so it fits completely in the viewer.
			this.picImagXpress1.ZoomToFit(enumZoomFit.picZoomToFull);
		}

		private void _picTwain_PostScandotNet(int classPtr, int objID, bool Cancel)
		{
			this.pageCounter++;
			// Numbering continues from the split page count, so on a 5-page document the first
			// scan is "page006". Deleting a page never lowers the counter, so a new scan cannot
			// reuse a deleted page's name.
			string name = "page" + string.Format("{0:000}", this.pageCounter);
			string filename = Form1.cacheFolder + "\\" + name + ".tif";
			// The scanned image is written straight into the cache folder, so saving picks it up
			// by its node text like any split page.
			this._picTwain.SaveFile(filename);
			this.picImagXpress1.FileName = filename;

			TreeNode subNode = this.treeView1.Nodes[0].Nodes.Add(name);
			// Selecting the new node raises AfterSelect, which loads the same file into the
			// viewer.
			this.treeView1.SelectedNode = subNode;
			
			ZoomToFit();
		}

		private void DeletePage()
		{
			//delete the file, refresh the list, remove the selectedNode
			string name = this.treeView1.SelectedNode.Text;
			string path = Form1.cacheFolder + "\\" + name + ".tif";
			
			//get the node who will be deleted
			TreeNode nodeBackup = this.treeView1.SelectedNode;

			if(File.Exists(path))
			{
				File.Delete(path);
				
				if(this.treeView1.SelectedNode.Index > 1)
				{
					this.treeView1.SelectedNode = this.treeView1.Nodes[0].Nodes[this.treeView1.SelectedNode.Index - 1];
					this.picImagXpress1.FileName = Form1.cacheFolder + "\\" + this.treeView1.SelectedNode.Text + ".tif";
				}
				else
				{
					if(this.treeView1.Nodes[0].Nodes.Count > 2)
						this.treeView1.SelectedNode = this.treeView1.Nodes[0].Nodes[this.treeView1.SelectedNode.Index + 1];
					else
						if(this.treeView1.Nodes[0].Nodes.Count == 2)
						{
							// With exactly two pages, 1 - Index picks the other page: index 0
							// selects 1 and index 1 selects 0.
							this.treeView1.SelectedNode = this.treeView1.Nodes[0].Nodes[1 - this.treeView1.SelectedNode.Index];
							this.picImagXpress1.FileName = Form1.cacheFolder + "\\" + this.treeView1.SelectedNode.Text + ".tif";
						}
						else
							this.treeView1.SelectedNode = this.treeView1.Nodes[0];
				}
				
				// The node is removed only after another node is selected, so SelectedNode never
				// refers to a detached node. If the file is already gone, nothing changes.
				nodeBackup.Remove();
			}
		}

		#endregion

		/// <summary>
		/// Button states are recomputed on every tick rather than in each handler, so moves,
		/// deletes and scans need not update them.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Saving is only offered while at least one page remains.
			this.btnReassemble.Enabled = this.treeView1.Nodes[0].Nodes.Count > 0;
            
			// Without a selection, or with the root selected, the move and delete buttons are all
			// disabled.
			if(this.treeView1.SelectedNode != null)
			{
				if(this.treeView1.SelectedNode.Parent != null)
				{
					//there is a parent, so there are more nodes
					int totalNodes = this.treeView1.Nodes[0].Nodes.Count;
					int actualIndex = this.treeView1.SelectedNode.Index;

					//activate the down button
					if((actualIndex + 1) < totalNodes)
						this.btnMoveDown.Enabled = true;
					else
						this.btnMoveDown.Enabled = false;

					//activate the up button
					if(actualIndex == 0)
						this.btnMoveUp.Enabled = false;
					else if((actualIndex - 1) >= 0)
						this.btnMoveUp.Enabled = true;
					else
						this.btnMoveUp.Enabled = false;
					this.btnDelete.Enabled = true;
				}
				else
				{
					this.btnDelete.Enabled = false;
					this.btnMoveDown.Enabled = false;
					this.btnMoveUp.Enabled = false;
				}
			}
			else
			{
				this.btnDelete.Enabled = false;
				this.btnMoveDown.Enabled = false;
				this.btnMoveUp.Enabled = false;
			}
		}
	}
}
