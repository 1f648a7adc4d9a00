using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Web.Services;
using System.Data;
using System.Diagnostics;
using System.Management;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using PegasusImaging.WinForms.ImagXpress7;
using PegasusImaging.WinForms.TwainPro4;
using PegasusImaging.WinForms.SSXBarcode3;

using TD.SandBar;
using NETXP.Controls.Bars;
using Brivanex;
using InnovativeSolutions.Encryption;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip;

namespace PersonalDocuments
{
	/// <summary>
	/// PersonalDocuments is a document management software that helps you organize your scanned and imported documents
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem mnuFile;
		private System.Windows.Forms.MenuItem mnuExit;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem mnuAbout;
		/// <summary>
		/// TWAIN control that runs the scanner sessions. Each acquired page raises PostScandotNet,
		/// which saves it to the cache; the Search dialog receives this same instance.
		/// </summary>
		private PegasusImaging.WinForms.TwainPro4.PICTwainPro picTwainPro1;
        private System.Windows.Forms.Panel panel1;
        private TD.SandBar.ContainerBar containerBar1;
        private TD.SandBar.ContainerBarClientPanel containerBarClientPanel1;
        private System.Windows.Forms.ImageList imageList1;
		private NETXP.Components.NotifyIconEx notifyIconEx1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem mnuDeletePage;
        private System.Windows.Forms.MenuItem mnuActivation;
		private System.Windows.Forms.MenuItem mnuContents;
		private System.Windows.Forms.MenuItem mnuUpdates;
		private System.Windows.Forms.MenuItem mnuConnectionSettings;
		private System.Windows.Forms.MenuItem mnuDocumentTypeManager;
		private System.Windows.Forms.MenuItem mnuSearchLibrary;
		private System.Windows.Forms.MenuItem mnuOptions;
		private System.Windows.Forms.MenuItem mnuFileSeparator1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.MenuItem mnuHelpSeparator1;
		/// <summary>
		/// Viewer for the page selected in the tree. It loads the cache TIFF named after the node
		/// text, and the zoom, rotate and invert buttons act on the image it holds.
		/// </summary>
		private PegasusImaging.WinForms.ImagXpress7.PICImagXpress picImagXpress1;
		/// <summary>
		/// Shows an imported file. Its Visible flag also works as a mode switch: btnSave_Activate
		/// classifies the imported copy when it is visible and assembles PDFs from scanned pages
		/// when it is not.
		/// </summary>
		public AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.Windows.Forms.Panel panel3;
		/// <summary>
		/// Holds one root, document nodes under it and page nodes under those. Every page and
		/// navigation handler identifies nodes by their text prefixes.
		/// </summary>
		private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.Splitter splitter1;
		private TD.SandBar.ToolBar toolBar2;
		private TD.SandBar.ButtonItem btnMoveUp;
		private TD.SandBar.ButtonItem btnMoveDown;
		private TD.SandBar.ButtonItem btnDelete;
		private System.Windows.Forms.MenuItem mnuStartOver;
		/// <summary>
		/// One-shot timer, set to 2500 ms and enabled at the end of Form1_Load; its tick disables
		/// it and starts the update check.
		/// </summary>
		private System.Windows.Forms.Timer tmrCheckUpdate;
        private TD.SandBar.ToolBar toolBar1;
        private TD.SandBar.ButtonItem btnSearch;
        private TD.SandBar.ButtonItem btnScan;
        private TD.SandBar.ButtonItem btnResume;
        private TD.SandBar.ButtonItem btnImportPDF;
        private TD.SandBar.ButtonItem btnSave;
        private TD.SandBar.ButtonItem btnPreviousPage;
        private TD.SandBar.LabelItem lblPageNo;
        private TD.SandBar.ButtonItem btnNextPage;
        private TD.SandBar.ButtonItem btnZoomIn;
        private TD.SandBar.ButtonItem btnZoomOut;
        private TD.SandBar.ButtonItem btnPageFit;
        private TD.SandBar.ButtonItem btnRotateLeft;
        private TD.SandBar.ButtonItem btnRotateRight;
        private TD.SandBar.ButtonItem btnInvert;
        /// <summary>
        /// Path of the GUID-named copy made by btnImportPDF_Activate. It is read by
        /// btnSave_Activate only while the browser pane is visible.
        /// </summary>
        private string externalPDF;
        private NETXP.Components.ImageStore notifyClose;
        private NETXP.Components.ImageStore notifyBg;
        private NETXP.Components.ImageStore imageStore1;
        /// <summary>
        /// Set to 5000 ms and left disabled by InitializeComponent. Whenever it ticks it disables
        /// itself and may offer the registration dialog.
        /// </summary>
        public System.Windows.Forms.Timer tmrRegisterInfo;
        private MenuItem mnuOptionsSeparator1;
        private MenuItem mnuBackup;
        private MenuItem mnuRestoreBackup;
        private OpenFileDialog openFileDialog2;
        private SaveFileDialog saveFileDialog1;
        private MenuItem mnuOptionsSeparator2;
        private MenuItem mnuStatistics;
        private MenuItem mnuDocumentSeparator;
        /// <summary>
        /// Barcode reader used by DetectBarcodeSeparator for every scanned page and also given to
        /// the Barcode dialog from the Options menu.
        /// </summary>
        private PICSSXBarcode picssxBarcode1;
        private MenuItem mnuContextSeparator1;
        private MenuItem mnuSplitDocument;
        private MenuItem mnuDeleteFullDocument;
        private Timer tmrNetworkStatus;
        /// <summary>
        /// Enabled with no interval set, so it ticks at the Timer default of 100 ms and
        /// re-evaluates the move and delete buttons from the current tree selection.
        /// </summary>
        private Timer tmrPageButtons;
        private MenuItem mnuInternetSearch;
        private NETXP.Controls.Bars.StatusBar statusBar1;

        public Form1()
        {
            // The three components are unlocked before InitializeComponent constructs their
            // controls.
            UnlockPICImagXpress.PS_Unlock(1908224293, 373671632, 1341041414, 33592);
            UnlockPICTwainPro.PS_Unlock(1908224293, 373671632, 1341041414, 33592);
            UnlockPICSSXBarcode.PS_Unlock(192674429, 876261495, 1743973295, 4252);
			// InitializeComponent builds every control and wires all the handlers this class
			// relies on, including the post-scan handler on the TWAIN control.
			InitializeComponent();
            // The integrator key is an instance call, so it can only run after InitializeComponent
            // has created picssxBarcode1.
            picssxBarcode1.IntegratorKey(192674429, 876261495, 1743973295, 4252);
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // disposing is true for an explicit Dispose call; only then are the container-owned
            // components (image list, timers, image stores) released. On the finalizer path only
            // the base cleanup runs.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
			
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.mnuFile = new System.Windows.Forms.MenuItem();
            this.mnuDocumentTypeManager = new System.Windows.Forms.MenuItem();
            this.mnuSearchLibrary = new System.Windows.Forms.MenuItem();
            this.mnuFileSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuStartOver = new System.Windows.Forms.MenuItem();
            this.mnuExit = new System.Windows.Forms.MenuItem();
            this.mnuOptions = new System.Windows.Forms.MenuItem();
            this.mnuConnectionSettings = new System.Windows.Forms.MenuItem();
            this.mnuOptionsSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuBackup = new System.Windows.Forms.MenuItem();
            this.mnuRestoreBackup = new System.Windows.Forms.MenuItem();
            this.mnuOptionsSeparator2 = new System.Windows.Forms.MenuItem();
            this.mnuDocumentSeparator = new System.Windows.Forms.MenuItem();
            this.mnuStatistics = new System.Windows.Forms.MenuItem();
            this.mnuInternetSearch = new System.Windows.Forms.MenuItem();
            this.mnuHelp = new System.Windows.Forms.MenuItem();
            this.mnuContents = new System.Windows.Forms.MenuItem();
            this.mnuUpdates = new System.Windows.Forms.MenuItem();
            this.mnuHelpSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuActivation = new System.Windows.Forms.MenuItem();
            this.mnuAbout = new System.Windows.Forms.MenuItem();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.mnuDeletePage = new System.Windows.Forms.MenuItem();
            this.mnuContextSeparator1 = new System.Windows.Forms.MenuItem();
            this.mnuSplitDocument = new System.Windows.Forms.MenuItem();
            this.mnuDeleteFullDocument = new System.Windows.Forms.MenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.picTwainPro1 = new PegasusImaging.WinForms.TwainPro4.PICTwainPro();
            this.panel1 = new System.Windows.Forms.Panel();
            this.containerBar1 = new TD.SandBar.ContainerBar();
            this.containerBarClientPanel1 = new TD.SandBar.ContainerBarClientPanel();
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.picImagXpress1 = new PegasusImaging.WinForms.ImagXpress7.PICImagXpress();
            this.statusBar1 = new NETXP.Controls.Bars.StatusBar();
            this.notifyIconEx1 = new NETXP.Components.NotifyIconEx();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.panel3 = new System.Windows.Forms.Panel();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.toolBar2 = new TD.SandBar.ToolBar();
            this.btnMoveUp = new TD.SandBar.ButtonItem();
            this.btnMoveDown = new TD.SandBar.ButtonItem();
            this.btnDelete = new TD.SandBar.ButtonItem();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.tmrCheckUpdate = new System.Windows.Forms.Timer(this.components);
            this.toolBar1 = new TD.SandBar.ToolBar();
            this.btnSearch = new TD.SandBar.ButtonItem();
            this.btnScan = new TD.SandBar.ButtonItem();
            this.btnResume = new TD.SandBar.ButtonItem();
            this.btnImportPDF = new TD.SandBar.ButtonItem();
            this.btnSave = new TD.SandBar.ButtonItem();
            this.btnPreviousPage = new TD.SandBar.ButtonItem();
            this.lblPageNo = new TD.SandBar.LabelItem();
            this.btnNextPage = new TD.SandBar.ButtonItem();
            this.btnZoomIn = new TD.SandBar.ButtonItem();
            this.btnZoomOut = new TD.SandBar.ButtonItem();
            this.btnPageFit = new TD.SandBar.ButtonItem();
            this.btnRotateLeft = new TD.SandBar.ButtonItem();
            this.btnRotateRight = new TD.SandBar.ButtonItem();
            this.btnInvert = new TD.SandBar.ButtonItem();
            this.notifyClose = new NETXP.Components.ImageStore(this.components);
            this.notifyBg = new NETXP.Components.ImageStore(this.components);
            this.imageStore1 = new NETXP.Components.ImageStore(this.components);
            this.tmrRegisterInfo = new System.Windows.Forms.Timer(this.components);
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tmrNetworkStatus = new System.Windows.Forms.Timer(this.components);
            this.picssxBarcode1 = new PegasusImaging.WinForms.SSXBarcode3.PICSSXBarcode();
            this.tmrPageButtons = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            this.containerBar1.SuspendLayout();
            this.containerBarClientPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuFile,
            this.mnuOptions,
            this.mnuHelp});
            // 
            // mnuFile
            // 
            this.mnuFile.Index = 0;
            this.mnuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuDocumentTypeManager,
            this.mnuSearchLibrary,
            this.mnuFileSeparator1,
            this.mnuStartOver,
            this.mnuExit});
            this.mnuFile.Text = "&File";
            // 
            // mnuDocumentTypeManager
            // 
            this.mnuDocumentTypeManager.Index = 0;
            this.mnuDocumentTypeManager.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
            this.mnuDocumentTypeManager.Text = "&Document type manager";
            this.mnuDocumentTypeManager.Click += new System.EventHandler(this.mnuDocumentTypeManager_Click);
            // 
            // mnuSearchLibrary
            // 
            this.mnuSearchLibrary.Index = 1;
            this.mnuSearchLibrary.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.mnuSearchLibrary.Text = "&Search your document library";
            this.mnuSearchLibrary.Click += new System.EventHandler(this.btnSearch_Activate);
            // 
            // mnuFileSeparator1
            // 
            this.mnuFileSeparator1.Index = 2;
            this.mnuFileSeparator1.Text = "-";
            // 
            // mnuStartOver
            // 
            this.mnuStartOver.Index = 3;
            this.mnuStartOver.Text = "S&tart Over Again";
            this.mnuStartOver.Click += new System.EventHandler(this.mnuStartOver_Click);
            // 
            // mnuExit
            // 
            this.mnuExit.Index = 4;
            this.mnuExit.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.mnuExit.Text = "E&xit";
            this.mnuExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuOptions
            // 
            this.mnuOptions.Index = 1;
            this.mnuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuConnectionSettings,
            this.mnuOptionsSeparator1,
            this.mnuBackup,
            this.mnuRestoreBackup,
            this.mnuOptionsSeparator2,
            this.mnuDocumentSeparator,
            this.mnuStatistics,
            this.mnuInternetSearch});
            this.mnuOptions.Text = "&Options";
            // 
            // mnuConnectionSettings
            // 
            this.mnuConnectionSettings.Index = 0;
            this.mnuConnectionSettings.Text = "&Connection Settings for Web Update";
            this.mnuConnectionSettings.Click += new System.EventHandler(this.mnuConnectionSettings_Click);
            // 
            // mnuOptionsSeparator1
            // 
            this.mnuOptionsSeparator1.Index = 1;
            this.mnuOptionsSeparator1.Text = "-";
            // 
            // mnuBackup
            // 
            this.mnuBackup.Index = 2;
            this.mnuBackup.Text = "Backup data and documents";
            this.mnuBackup.Click += new System.EventHandler(this.mnuBackup_Click);
            // 
            // mnuRestoreBackup
            // 
            this.mnuRestoreBackup.Index = 3;
            this.mnuRestoreBackup.Text = "Restore backup";
            this.mnuRestoreBackup.Click += new System.EventHandler(this.mnuRestoreBackup_Click);
            // 
            // mnuOptionsSeparator2
            // 
            this.mnuOptionsSeparator2.Index = 4;
            this.mnuOptionsSeparator2.Text = "-";
            // 
            // mnuDocumentSeparator
            // 
            this.mnuDocumentSeparator.Index = 5;
            this.mnuDocumentSeparator.Text = "Generate document separator";
            this.mnuDocumentSeparator.Click += new System.EventHandler(this.mnuDocumentSeparator_Click);
            // 
            // mnuStatistics
            // 
            this.mnuStatistics.Index = 6;
            this.mnuStatistics.Text = "View Statistics";
            this.mnuStatistics.Click += new System.EventHandler(this.mnuStatistics_Click);
            // 
            // mnuInternetSearch
            // 
            this.mnuInternetSearch.Index = 7;
            this.mnuInternetSearch.Text = "Search documents via Internet";
            // 
            // mnuHelp
            // 
            this.mnuHelp.Index = 2;
            this.mnuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuContents,
            this.mnuUpdates,
            this.mnuHelpSeparator1,
            this.mnuActivation,
            this.mnuAbout});
            this.mnuHelp.Text = "&Help";
            // 
            // mnuContents
            // 
            this.mnuContents.Index = 0;
            this.mnuContents.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.mnuContents.Text = "Contents";
            this.mnuContents.Click += new System.EventHandler(this.mnuContents_Click);
            // 
            // mnuUpdates
            // 
            this.mnuUpdates.Index = 1;
            this.mnuUpdates.Text = "Check for updates";
            this.mnuUpdates.Click += new System.EventHandler(this.mnuUpdates_Click);
            // 
            // mnuHelpSeparator1
            // 
            this.mnuHelpSeparator1.Index = 2;
            this.mnuHelpSeparator1.Text = "-";
            // 
            // mnuActivation
            // 
            this.mnuActivation.Index = 3;
            this.mnuActivation.Text = "Enter activation code";
            this.mnuActivation.Click += new System.EventHandler(this.mnuActivation_Click);
            // 
            // mnuAbout
            // 
            this.mnuAbout.Index = 4;
            this.mnuAbout.Text = "&About";
            this.mnuAbout.Click += new System.EventHandler(this.mnuAbout_Click);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuDeletePage,
            this.mnuContextSeparator1,
            this.mnuSplitDocument,
            this.mnuDeleteFullDocument});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // mnuDeletePage
            // 
            this.mnuDeletePage.Index = 0;
            this.mnuDeletePage.Text = "Delete Page";
            this.mnuDeletePage.Click += new System.EventHandler(this.mnuDeletePage_Click);
            // 
            // mnuContextSeparator1
            // 
            this.mnuContextSeparator1.Index = 1;
            this.mnuContextSeparator1.Text = "-";
            // 
            // mnuSplitDocument
            // 
            this.mnuSplitDocument.Index = 2;
            this.mnuSplitDocument.Text = "Split document";
            this.mnuSplitDocument.Click += new System.EventHandler(this.mnuSplitDocument_Click);
            // 
            // mnuDeleteFullDocument
            // 
            this.mnuDeleteFullDocument.Index = 3;
            this.mnuDeleteFullDocument.Text = "Delete full document";
            this.mnuDeleteFullDocument.Click += new System.EventHandler(this.mnuDeleteFullDocument_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // picTwainPro1
            // 
            this.picTwainPro1.Caption = "";
            this.picTwainPro1.CaptionHeight = 0;
            this.picTwainPro1.CaptionLeft = 200;
            this.picTwainPro1.CaptionTop = 700;
            this.picTwainPro1.CaptionWidth = 0;
            this.picTwainPro1.ClipCaption = false;
            this.picTwainPro1.CloseOnCancel = true;
            this.picTwainPro1.Debug = false;
            this.picTwainPro1.EnableExtCaps = true;
            this.picTwainPro1.EvalMode = PegasusImaging.WinForms.TwainPro4.tagenumEvaluationMode.PI_EM_NORMAL;
            this.picTwainPro1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.picTwainPro1.ForeColor = System.Drawing.Color.FromArgb(108, 101, 115);
            this.picTwainPro1.FTPPassword = "";
            this.picTwainPro1.FTPUserName = "";
            this.picTwainPro1.HAlign = PegasusImaging.WinForms.TwainPro4.tagenumHAlign.PI_HALIGN_LEFT;
            this.picTwainPro1.Manufacturer = "";
            this.picTwainPro1.MaxImages = -1;
            this.picTwainPro1.PICPassword = "";
            this.picTwainPro1.ProductFamily = "";
            this.picTwainPro1.ProductName = "Personal Documents 1.0";
            this.picTwainPro1.ProxyServer = "";
            this.picTwainPro1.SaveJPEGChromFactor = ((System.Int16)(36));
            this.picTwainPro1.SaveJPEGLumFactor = ((System.Int16)(32));
            this.picTwainPro1.SaveJPEGProgressive = false;
            this.picTwainPro1.SaveJPEGSubSampling = PegasusImaging.WinForms.TwainPro4.tagenumSubSample.PI_SUBS_2V1H;
            this.picTwainPro1.SaveMultiPage = false;
            this.picTwainPro1.SaveTIFFCompression = PegasusImaging.WinForms.TwainPro4.tagenumSaveTIFFCompressionType.PI_STIFF_NONE;
            this.picTwainPro1.ShadowText = true;
            this.picTwainPro1.ShowUI = true;
            this.picTwainPro1.SN = "IMAGING_SERIAL_NUMBER_PLACEHOLDER";
            this.picTwainPro1.TransferMode = PegasusImaging.WinForms.TwainPro4.tagenumTransferMode.PI_TRANSP_NATIVE;
            this.picTwainPro1.VAlign = PegasusImaging.WinForms.TwainPro4.tagenumVAlign.PI_VALIGN_TOP;
            this.picTwainPro1.VersionInfo = "";
            this.picTwainPro1.PostScandotNet += picTwainPro1_PostScandotNet;
            //
            // panel1
            //
            this.panel1.Controls.Add(this.containerBar1);
            this.panel1.Controls.Add(this.statusBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(235, 47);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(637, 370);
            this.panel1.TabIndex = 2;
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // containerBar1
            // 
            this.containerBar1.Closable = false;
            this.containerBar1.Controls.Add(this.containerBarClientPanel1);
            this.containerBar1.DrawActionsButton = false;
            this.containerBar1.Guid = new System.Guid("2ad4b1d2-0a8f-4fcc-9245-d0b17b76cba6");
            this.containerBar1.Location = new System.Drawing.Point(157, 0);
            this.containerBar1.Name = "containerBar1";
            this.containerBar1.Size = new System.Drawing.Size(480, 350);
            this.containerBar1.TabIndex = 0;
            this.containerBar1.Text = "Scanning viewer";
            // 
            // containerBarClientPanel1
            // 
            this.containerBarClientPanel1.Controls.Add(this.axWebBrowser1);
            this.containerBarClientPanel1.Controls.Add(this.picImagXpress1);
            this.containerBarClientPanel1.Location = new System.Drawing.Point(3, 28);
            this.containerBarClientPanel1.Name = "containerBarClientPanel1";
            this.containerBarClientPanel1.Size = new System.Drawing.Size(474, 319);
            this.containerBarClientPanel1.TabIndex = 0;
            //
            // axWebBrowser1
            //
            this.axWebBrowser1.ContainingControl = this;
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(474, 319);
            this.axWebBrowser1.TabIndex = 2;
            this.axWebBrowser1.Visible = false;
            //
            // picImagXpress1
            //
            this.picImagXpress1.AddOnBehavior = PegasusImaging.WinForms.ImagXpress7.enumAddOnBehavior.pxBIFF5Only;
            this.picImagXpress1.AlignH = PegasusImaging.WinForms.ImagXpress7.enumAlignH.pxALIGNH_CENTER;
            this.picImagXpress1.AlignV = PegasusImaging.WinForms.ImagXpress7.enumAlignV.pxALIGNV_CENTER;
            this.picImagXpress1.AspectX = 1;
            this.picImagXpress1.AspectY = 1;
            this.picImagXpress1.Async = false;
            this.picImagXpress1.AsyncCancelOnClose = false;
            this.picImagXpress1.AsyncMaxThreads = 4;
            this.picImagXpress1.AsyncPriority = PegasusImaging.WinForms.ImagXpress7.enumAsyncPriority.pxASYNCP_NORMAL;
            this.picImagXpress1.AutoClose = true;
            this.picImagXpress1.AutoInvalidate = true;
            this.picImagXpress1.AutoSize = PegasusImaging.WinForms.ImagXpress7.enumAutoSize.pxSIZEALL;
            this.picImagXpress1.BorderType = PegasusImaging.WinForms.ImagXpress7.enumBorderType.pxEDGE_SINK;
            this.picImagXpress1.CancelLoad = false;
            this.picImagXpress1.CancelMode = PegasusImaging.WinForms.ImagXpress7.enumCancelMode.pxCANCEL_NONE;
            this.picImagXpress1.CancelRemove = false;
            this.picImagXpress1.CompressInMemory = PegasusImaging.WinForms.ImagXpress7.enumCompressInMemory.pxCOMP_NEVER;
            this.picImagXpress1.CropX = 0;
            this.picImagXpress1.CropY = 0;
            this.picImagXpress1.DIBXPos = -1;
            this.picImagXpress1.DIBYPos = -1;
            this.picImagXpress1.DisplayError = false;
            this.picImagXpress1.DisplayMode = PegasusImaging.WinForms.ImagXpress7.enumPicDisplayMode.pxMODE_DEVICEDEPENDANT;
            this.picImagXpress1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picImagXpress1.DrawFillColor = System.Drawing.Color.Black;
            this.picImagXpress1.DrawFillStyle = PegasusImaging.WinForms.ImagXpress7.enumFillStyle.pxFILL_TRANSPARENT;
            this.picImagXpress1.DrawMode = PegasusImaging.WinForms.ImagXpress7.enumDrawMode.pxCOPY_PEN;
            this.picImagXpress1.DrawStyle = PegasusImaging.WinForms.ImagXpress7.enumBorderStyle.pxBORDER_SOLID;
            this.picImagXpress1.DrawWidth = 1;
            this.picImagXpress1.Edition = PegasusImaging.WinForms.ImagXpress7.enumEdition.PI_OEM_DOTNET_COMBO;
            this.picImagXpress1.EvalMode = PegasusImaging.WinForms.ImagXpress7.enumEvaluationMode.PI_EM_NORMAL;
            this.picImagXpress1.FileName = "";
            this.picImagXpress1.FileOffsetUse = PegasusImaging.WinForms.ImagXpress7.enumFileOffsetUse.ioNoFileOffset;
            this.picImagXpress1.FileTimeout = 10000;
            this.picImagXpress1.FTPMode = PegasusImaging.WinForms.ImagXpress7.enumFTPMode.pxFTP_PASSIVE;
            this.picImagXpress1.FTPPassword = "";
            this.picImagXpress1.FTPUserName = "";
            this.picImagXpress1.IResUnits = PegasusImaging.WinForms.ImagXpress7.enumIRes.pxRESUNITS_PIXELCENTIMETER;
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
            this.picImagXpress1.LoadRotated = PegasusImaging.WinForms.ImagXpress7.enumLoadRotated.pxLOADROTATE_NONE;
            this.picImagXpress1.LoadThumbnail = PegasusImaging.WinForms.ImagXpress7.enumLoadThumbnail.pxTHUMBNAIL_DEFAULTSIZE;
            this.picImagXpress1.Location = new System.Drawing.Point(0, 0);
            this.picImagXpress1.LZWPassword = "";
            this.picImagXpress1.ManagePalette = true;
            this.picImagXpress1.MaxHeight = 0;
            this.picImagXpress1.MaxWidth = 0;
            this.picImagXpress1.MinHeight = 1;
            this.picImagXpress1.MinWidth = 1;
            this.picImagXpress1.MousePointer = PegasusImaging.WinForms.ImagXpress7.enumMousePointer.Default;
            this.picImagXpress1.Multitask = false;
            this.picImagXpress1.Name = "picImagXpress1";
            this.picImagXpress1.Notify = false;
            this.picImagXpress1.NotifyDelay = 0;
            this.picImagXpress1.OLEDropMode = PegasusImaging.WinForms.ImagXpress7.enumOLEDropMode.Disable;
            this.picImagXpress1.OwnDIB = true;
            this.picImagXpress1.PageNbr = 0;
            this.picImagXpress1.Pages = 0;
            this.picImagXpress1.Palette = PegasusImaging.WinForms.ImagXpress7.enumPalette.pxPAL_WEB;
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
            this.picImagXpress1.SaveEXIFThumbnailSize = ((System.Int16)(0));
            this.picImagXpress1.SaveFileName = "";
            this.picImagXpress1.SaveFileType = PegasusImaging.WinForms.ImagXpress7.enumSaveFileType.ioPDF;
            this.picImagXpress1.SaveGIFInterlaced = false;
            this.picImagXpress1.SaveGIFType = PegasusImaging.WinForms.ImagXpress7.enumGIFType.ioGIF89;
            this.picImagXpress1.SaveJLSInterLeave = 0;
            this.picImagXpress1.SaveJLSMaxValue = 0;
            this.picImagXpress1.SaveJLSNear = 0;
            this.picImagXpress1.SaveJLSPoint = 0;
            this.picImagXpress1.SaveJP2Order = PegasusImaging.WinForms.ImagXpress7.enumProgressionOrder.pxORDER_LRCP;
            this.picImagXpress1.SaveJP2Type = PegasusImaging.WinForms.ImagXpress7.enumJP2Type.pxRECOG_JP2;
            this.picImagXpress1.SaveJPEGChromFactor = ((System.Int16)(10));
            this.picImagXpress1.SaveJPEGCosited = false;
            this.picImagXpress1.SaveJPEGGrayscale = false;
            this.picImagXpress1.SaveJPEGLumFactor = ((System.Int16)(10));
            this.picImagXpress1.SaveJPEGProgressive = false;
            this.picImagXpress1.SaveJPEGSubSampling = PegasusImaging.WinForms.ImagXpress7.enumSaveJPEGSubSampling.pxSUBS_2V1H;
            this.picImagXpress1.SaveLJPCompMethod = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompMethod.pxLJPCOMPM_HISTP;
            this.picImagXpress1.SaveLJPCompType = PegasusImaging.WinForms.ImagXpress7.enumSaveLJPCompType.pxLJPCOMPT_LOSSY;
            this.picImagXpress1.SaveLJPPrediction = ((System.Int16)(1));
            this.picImagXpress1.SaveMultiPage = true;
            this.picImagXpress1.SavePBMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.ioAscii;
            this.picImagXpress1.SavePDFCompression = PegasusImaging.WinForms.ImagXpress7.enumSavePDFCompression.pxcompFAXG42D;
            this.picImagXpress1.SavePDFSwapBlackandWhite = false;
            this.picImagXpress1.SavePGMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.ioAscii;
            this.picImagXpress1.SavePNGInterlaced = false;
            this.picImagXpress1.SavePPMType = PegasusImaging.WinForms.ImagXpress7.enumPortableType.ioAscii;
            this.picImagXpress1.SaveTIFFByteOrder = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFByteOrder.pxTIFF_MOTOROLA;
            this.picImagXpress1.SaveTIFFCompression = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFCompression.pxTIFF_NONE;
            this.picImagXpress1.SaveTIFFRowsPerStrip = 0;
            this.picImagXpress1.SaveTileHeight = 0;
            this.picImagXpress1.SaveTileWidth = 0;
            this.picImagXpress1.SaveToBuffer = false;
            this.picImagXpress1.SaveTransparencyColor = System.Drawing.Color.Black;
            this.picImagXpress1.SaveTransparent = PegasusImaging.WinForms.ImagXpress7.enumTransparencyMatch.pxMATCH_OFF;
            this.picImagXpress1.SaveWSQBlack = 0;
            this.picImagXpress1.SaveWSQQuant = ((double)(1));
            this.picImagXpress1.SaveWSQWhite = ((System.Int16)(255));
            this.picImagXpress1.ScaleResizeToGray = false;
            this.picImagXpress1.ScrollBarLargeChangeH = 10;
            this.picImagXpress1.ScrollBarLargeChangeV = 10;
            this.picImagXpress1.ScrollBars = PegasusImaging.WinForms.ImagXpress7.enumScrollBars.pxSCROLL_BOTH;
            this.picImagXpress1.ScrollBarSmallChangeH = 1;
            this.picImagXpress1.ScrollBarSmallChangeV = 1;
            this.picImagXpress1.ShowHourglass = false;
            this.picImagXpress1.Size = new System.Drawing.Size(474, 319);
            this.picImagXpress1.SN = "IMAGING_SERIAL_NUMBER_PLACEHOLDER";
            this.picImagXpress1.SpecialTIFFHandling = false;
            this.picImagXpress1.TabIndex = 1;
            this.picImagXpress1.Text = "picImagXpress1";
            this.picImagXpress1.TIFFIFDOffset = 0;
            this.picImagXpress1.Timer = 0;
            this.picImagXpress1.TWAINManufacturer = "";
            this.picImagXpress1.TWAINProductFamily = "";
            this.picImagXpress1.TWAINProductName = "";
            this.picImagXpress1.TWAINVersionInfo = "";
            this.picImagXpress1.UndoEnabled = false;
            this.picImagXpress1.ViewAntialias = true;
            this.picImagXpress1.ViewBrightness = ((System.Int16)(0));
            this.picImagXpress1.ViewContrast = ((System.Int16)(0));
            this.picImagXpress1.ViewDithered = true;
            this.picImagXpress1.ViewGrayMode = PegasusImaging.WinForms.ImagXpress7.enumGrayMode.pxVIEW_COLOR;
            this.picImagXpress1.ViewProgressive = false;
            this.picImagXpress1.ViewSmoothing = true;
            this.picImagXpress1.ViewUpdate = true;
            this.picImagXpress1.WMFConvert = false;
            //
            // statusBar1
            //
            this.statusBar1.Location = new System.Drawing.Point(0, 350);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(637, 20);
            this.statusBar1.TabIndex = 1;
            this.statusBar1.Text = "© Copyright 2005-2006 Brivanex Software";
            //
            // notifyIconEx1
            //
            this.notifyIconEx1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIconEx1.Icon")));
            this.notifyIconEx1.Text = "Personal Documents 1.5";
            this.notifyIconEx1.Visible = true;
            //
            // openFileDialog1
            //
            this.openFileDialog1.Filter = "Adobe PDF (*.pdf)|*.pdf|Word Documents (*.doc)|*.doc|Excel workbooks (*.xls)|*.x" +
                "ls|JPEG (*.jpg)|*.jpg|TIF files (*.tif)|*.tif|PNG files (*.png)|*.png|GIF files" +
                " (*.gif)|*.gif";
            //
            // panel3
            //
            this.panel3.Controls.Add(this.treeView1);
            this.panel3.Controls.Add(this.toolBar2);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel3.Location = new System.Drawing.Point(0, 47);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(232, 370);
            this.panel3.TabIndex = 9;
            //
            // treeView1
            //
            this.treeView1.AllowDrop = true;
            this.treeView1.ContextMenu = this.contextMenu1;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.FullRowSelect = true;
            this.treeView1.HotTracking = true;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(0, 26);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(232, 344);
            this.treeView1.TabIndex = 1;
            this.treeView1.DragOver += new System.Windows.Forms.DragEventHandler(this.treeView1_DragOver);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.treeView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeView1_DragEnter);
            this.treeView1.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeView1_DragDrop);
            //
            // toolBar2
            //
            this.toolBar2.Buttons.AddRange(new TD.SandBar.ToolbarItemBase[] {
                                              this.btnMoveUp,
                                              this.btnMoveDown,
                                              this.btnDelete});
            this.toolBar2.Guid = new System.Guid("5c983a4f-7e6c-4e98-82a8-d57d817ce42b");
            this.toolBar2.Location = new System.Drawing.Point(0, 0);
            this.toolBar2.Name = "toolBar2";
            this.toolBar2.Size = new System.Drawing.Size(232, 26);
            this.toolBar2.TabIndex = 2;
            this.toolBar2.Text = "toolBar2";
            //
            // btnMoveUp
            //
            this.btnMoveUp.Enabled = false;
            this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
            this.btnMoveUp.ToolTipText = "Move page up";
            this.btnMoveUp.Activate += new System.EventHandler(this.btnMoveUp_Activate);
            //
            // btnMoveDown
            //
            this.btnMoveDown.Enabled = false;
            this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
            this.btnMoveDown.ToolTipText = "Move page down";
            this.btnMoveDown.Activate += new System.EventHandler(this.btnMoveDown_Activate);
            //
            // btnDelete
            //
            this.btnDelete.Enabled = false;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ToolTipText = "Delete page";
            this.btnDelete.Activate += new System.EventHandler(this.btnDelete_Activate);
            //
            // splitter1
            //
            this.splitter1.Location = new System.Drawing.Point(232, 47);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 370);
            this.splitter1.TabIndex = 10;
            this.splitter1.TabStop = false;
            //
            // tmrCheckUpdate
            //
            this.tmrCheckUpdate.Interval = 2500;
            this.tmrCheckUpdate.Tick += new System.EventHandler(this.tmrCheckUpdate_Tick);
            //
            // toolBar1
            //
            this.toolBar1.AddRemoveButtonsVisible = false;
            this.toolBar1.AllowHorizontalDock = false;
            this.toolBar1.AllowVerticalDock = false;
            this.toolBar1.Buttons.AddRange(new TD.SandBar.ToolbarItemBase[] {
                                              this.btnSearch,
                                              this.btnScan,
                                              this.btnResume,
                                              this.btnImportPDF,
                                              this.btnSave,
                                              this.btnPreviousPage,
                                              this.lblPageNo,
                                              this.btnNextPage,
                                              this.btnZoomIn,
                                              this.btnZoomOut,
                                              this.btnPageFit,
                                              this.btnRotateLeft,
                                              this.btnRotateRight,
                                              this.btnInvert});
            this.toolBar1.Closable = false;
            this.toolBar1.DrawActionsButton = false;
            this.toolBar1.Guid = new System.Guid("b1db5a4c-1101-436d-9f4f-ca9e42765931");
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.Size = new System.Drawing.Size(872, 47);
            this.toolBar1.TabIndex = 11;
            this.toolBar1.ButtonClick += new TD.SandBar.ToolBar.ButtonClickEventHandler(this.toolBar1_ButtonClick_1);
            //
            // btnSearch
            //
            this.btnSearch.Image = ((System.Drawing.Image)(resources.GetObject("btnSearch.Image")));
            this.btnSearch.ToolTipText = "Search your document library";
            this.btnSearch.Activate += new System.EventHandler(this.btnSearch_Activate);
            //
            // btnScan
            //
            this.btnScan.BeginGroup = true;
            this.btnScan.Image = ((System.Drawing.Image)(resources.GetObject("btnScan.Image")));
            this.btnScan.ToolTipText = "Scan documents";
            this.btnScan.Activate += new System.EventHandler(this.btnScan_Activate);
            //
            // btnResume
            //
            this.btnResume.Enabled = false;
            this.btnResume.Image = ((System.Drawing.Image)(resources.GetObject("btnResume.Image")));
            this.btnResume.ToolTipText = "Resume document scanning";
            this.btnResume.Activate += new System.EventHandler(this.btnResume_Activate);
            //
            // btnImportPDF
            //
            this.btnImportPDF.Icon = ((System.Drawing.Icon)(resources.GetObject("btnImportPDF.Icon")));
            this.btnImportPDF.IconSize = new System.Drawing.Size(32, 32);
            this.btnImportPDF.ToolTipText = "Import external files (PDF, Word, Excel, JPG, TIFF, PNG, GIF)";
            this.btnImportPDF.Activate += new System.EventHandler(this.btnImportPDF_Activate);
            //
            // btnSave
            //
            this.btnSave.Enabled = false;
            this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
            this.btnSave.ToolTipText = "Save Document";
            this.btnSave.Activate += new System.EventHandler(this.btnSave_Activate);
            //
            // btnPreviousPage
            //
            this.btnPreviousPage.BeginGroup = true;
            this.btnPreviousPage.Enabled = false;
            this.btnPreviousPage.Image = ((System.Drawing.Image)(resources.GetObject("btnPreviousPage.Image")));
            this.btnPreviousPage.ToolTipText = "Previous Page";
            this.btnPreviousPage.Activate += new System.EventHandler(this.btnPreviousPage_Activate);
            //
            // lblPageNo
            //
            this.lblPageNo.Enabled = false;
            this.lblPageNo.Text = "Navigator";
            //
            // btnNextPage
            //
            this.btnNextPage.Enabled = false;
            this.btnNextPage.Image = ((System.Drawing.Image)(resources.GetObject("btnNextPage.Image")));
            this.btnNextPage.ToolTipText = "Next Page";
            this.btnNextPage.Activate += new System.EventHandler(this.btnNextPage_Activate);
            //
            // btnZoomIn
            //
            this.btnZoomIn.BeginGroup = true;
            this.btnZoomIn.Enabled = false;
            this.btnZoomIn.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomIn.Image")));
            this.btnZoomIn.ToolTipText = "Zoom In";
            this.btnZoomIn.Activate += new System.EventHandler(this.btnZoomIn_Activate);
            //
            // btnZoomOut
            //
            this.btnZoomOut.Enabled = false;
            this.btnZoomOut.Image = ((System.Drawing.Image)(resources.GetObject("btnZoomOut.Image")));
            this.btnZoomOut.ToolTipText = "Zoom Out";
            this.btnZoomOut.Activate += new System.EventHandler(this.btnZoomOut_Activate);
            //
            // btnPageFit
            //
            this.btnPageFit.BeginGroup = true;
            this.btnPageFit.Enabled = false;
            this.btnPageFit.Image = ((System.Drawing.Image)(resources.GetObject("btnPageFit.Image")));
            this.btnPageFit.ToolTipText = "View full page";
            this.btnPageFit.Activate += new System.EventHandler(this.btnPageFit_Activate);
            //
            // btnRotateLeft
            //
            this.btnRotateLeft.Enabled = false;
            this.btnRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateLeft.Image")));
            this.btnRotateLeft.ToolTipText = "Rotate Left";
            this.btnRotateLeft.Activate += new System.EventHandler(this.btnRotateLeft_Activate);
            //
            // btnRotateRight
            //
            this.btnRotateRight.Enabled = false;
            this.btnRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("btnRotateRight.Image")));
            this.btnRotateRight.ToolTipText = "Rotate Right";
            this.btnRotateRight.Activate += new System.EventHandler(this.btnRotateRight_Activate);
            //
            // btnInvert
            //
            this.btnInvert.Enabled = false;
            this.btnInvert.Image = ((System.Drawing.Image)(resources.GetObject("btnInvert.Image")));
            this.btnInvert.ToolTipText = "Invert colors";
            this.btnInvert.Activate += new System.EventHandler(this.btnInvert_Activate);
            // 
            // notifyClose
            // 
            this.notifyClose.Image = ((System.Drawing.Image)(resources.GetObject("notifyClose.Image")));
            // 
            // notifyBg
            // 
            this.notifyBg.Image = ((System.Drawing.Image)(resources.GetObject("notifyBg.Image")));
            // 
            // imageStore1
            // 
            this.imageStore1.Image = ((System.Drawing.Image)(resources.GetObject("imageStore1.Image")));
            // 
            // tmrRegisterInfo
            // 
            this.tmrRegisterInfo.Interval = 5000;
            this.tmrRegisterInfo.Tick += new System.EventHandler(this.tmrRegisterInfo_Tick);
            // 
            // openFileDialog2
            // 
            this.openFileDialog2.Filter = "Zip files (*.zip)|*.zip";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "zip";
            this.saveFileDialog1.Filter = "Zip files (*.zip)|*.zip";
            this.saveFileDialog1.Title = "Save to backup file";
            // 
            // tmrNetworkStatus
            // 
            this.tmrNetworkStatus.Enabled = true;
            this.tmrNetworkStatus.Interval = 10000;
            // 
            // picssxBarcode1
            // 
            this.picssxBarcode1.BarcodeDumpImages = false;
            this.picssxBarcode1.BarcodeEdition = PegasusImaging.WinForms.SSXBarcode3.peBarcodeEdition.peBarcodeEdition_Full;
            this.picssxBarcode1.BarcodeInkColor = PegasusImaging.WinForms.SSXBarcode3.peBarcodeInkColor.peBarcodeInkColor_Black;
            this.picssxBarcode1.BarcodeOrientation = PegasusImaging.WinForms.SSXBarcode3.peBarcodeOrientation.peBarcodeOrientation_Normal;
            this.picssxBarcode1.BarcodeType = 0;
            this.picssxBarcode1.DisplayError = true;
            this.picssxBarcode1.Enabled = true;
            this.picssxBarcode1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.picssxBarcode1.ImageSource = PegasusImaging.WinForms.SSXBarcode3.peImageSource.peImageSource_DIB;
            this.picssxBarcode1.MakeBarcodeAdjustBarSize = true;
            this.picssxBarcode1.MakeBarcodeAutoSize = true;
            this.picssxBarcode1.MakeBarcodeBackColor = System.Drawing.Color.White;
            this.picssxBarcode1.MakeBarcodeBarSize = ((System.Int16)(3));
            this.picssxBarcode1.MakeBarcodeBPP = PegasusImaging.WinForms.SSXBarcode3.peBarcodeBPP.peBarcodeBPP_1;
            this.picssxBarcode1.MakeBarcodeBWidth = 10;
            this.picssxBarcode1.MakeBarcodeForeColor = System.Drawing.Color.Black;
            this.picssxBarcode1.MakeBarcodeHeight = 50;
            this.picssxBarcode1.MakeBarcodeMinHeight = 50;
            this.picssxBarcode1.MakeBarcodeShowLDigit = true;
            this.picssxBarcode1.MakeBarcodeShowRDigit = true;
            this.picssxBarcode1.MakeBarcodeShowValue = false;
            this.picssxBarcode1.MakeBarcodeStyle = PegasusImaging.WinForms.SSXBarcode3.peBarcodeStyle.peBarcodeStyle_Simple;
            this.picssxBarcode1.MakeBarcodeUPCNotchPercent = 10;
            this.picssxBarcode1.MakeBarcodeValue = "";
            this.picssxBarcode1.MakeBarcodeValueGap = 3;
            this.picssxBarcode1.MakeBarcodeValueLRGap = 0;
            this.picssxBarcode1.MakeBarcodeValueOFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.picssxBarcode1.MakeBarcodeWidth = 100;
            this.picssxBarcode1.MaxBarcodes = ((System.Int16)(10));
            this.picssxBarcode1.OwnDIB = true;
            this.picssxBarcode1.Picture = null;
            this.picssxBarcode1.PreProcessAction = "";
            this.picssxBarcode1.SN = "BARCODE_SERIAL_NUMBER_PLACEHOLDER";
            this.picssxBarcode1.WriteChecksumChar = 0;
            // 
            // tmrPageButtons
            // 
            this.tmrPageButtons.Enabled = true;
            this.tmrPageButtons.Tick += new System.EventHandler(this.tmrPageButtons_Tick);
            //
            // Form1
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(872, 417);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.toolBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Personal Documents 1.7";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form1_Closing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.containerBar1.ResumeLayout(false);
            this.containerBarClientPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Returns the handle of a top-level window whose class and title match, or 0 when there is
        /// none. With a null class name only the title is compared. btnSave_Activate uses it to
        /// avoid a second classification dialog.
        /// </summary>
        [DllImport("user32.dll", EntryPoint="FindWindow")]
        private static extern int FindWindow( string _ClassName, string _WindowName );
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any control is created, so this precedes the
            // splash and the form.
            Application.EnableVisualStyles();
            Application.DoEvents();
            // The process name is the executable name without extension, so the duplicate check
            // matches any running process with that same name.
            Process current = Process.GetCurrentProcess();
            string processName = current.ProcessName;
            // The current process is counted too, so more than one match means another copy with
            // the same process name is already running, and this one exits.
            if( Process.GetProcessesByName(processName).Length > 1 )
            {
                // The second copy quits without a message and before any window of its own is
                // created.
                Application.ExitThread();
                return;
            }
            // The splash is shown before Form1 is constructed and is not closed here.
            Splash splash = new Splash();
            splash.Show();
            splash.Refresh();
            // Run blocks until Form1 closes. Form1_Load performs the database and license checks,
            // and the form can close itself from there.
            Application.Run(new Form1());
        }
			
            #region Class Variables
            /// <summary>
            /// Folder of raw scanned pages named pageNNN.tif. It stays null until CreateAppFolders
            /// runs and is emptied at load, on every new scan, by CleanUp and when the form closes.
            /// </summary>
            public static string cacheFolder = null;
            /// <summary>
            /// Folder of stored documents, created at load. The backup and restore code rebuild the
            /// same path from the startup folder instead of reading this field.
            /// </summary>
            public static string storageFolder = null;
            /// <summary>
            /// Holds the PDFs built by AssembleDocument and the copies of imported files.
            /// CleanCache empties it together with the cache folder.
            /// </summary>
            public static string assemblyFolder = null;
            /// <summary>
            /// Saved on close as "Library View" and read back at load, defaulting to true when
            /// missing.
            /// </summary>
            public static bool enableLibraryView = true;            
            /// <summary>
            /// Shown in the About box. It stays "TRIAL VERSION" unless ReadActivationKey finds a
            /// matching license, which replaces it with the stored encrypted value.
            /// </summary>
            private static string ActivationCode = "TRIAL VERSION";            
            /// <summary>
            /// Path of the Jet index database in the startup folder. Form1_Load closes the window
            /// if this file is missing.
            /// </summary>
            public static string databasePath = Application.StartupPath+@"\index.mdb";
            /// <summary>
            /// cs is built during static initialization from databasePath, which is declared above
            /// it. Moving it above databasePath would concatenate null, leaving an empty Data
            /// Source. Assigning databasePath later does not change cs.
            /// </summary>
            public static string cs = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" +
                                                  databasePath + ";Persist Security Info=False";
            /// <summary>
            /// Concatenation of model, serial number and interface type of the first listed hard
            /// drive. It is set for licensed and unlicensed copies and sent with the registration
            /// data.
            /// </summary>
            public static string MachineId = null;
            /// <summary>
            /// Shared static table, cleared at the start of every Save before any classification
            /// dialog opens.
            /// </summary>
            public static Hashtable indexTable = new Hashtable();
            /// <summary>
            /// The document node that receives newly scanned pages; each post-scan call resets it
            /// to the root's last child.
            /// </summary>
            private TreeNode workingNode = null;
            /// <summary>
            /// Counts pages across the whole batch, not per document, so every cache file name in
            /// one batch is distinct. A separator page also advances it, leaving a gap in the page
            /// names.
            /// </summary>
            private int pageCounter = 0;
            /// <summary>
            /// Number used in the next document node's text. A new scan resets it to 1, and both
            /// separator pages and Split document raise it.
            /// </summary>
            private int docCounter = 0;
            private int selectedNodeIndex = -1;
            /// <summary>
            /// Single encryptor for both the license values and the trial start time, always used
            /// in ECB mode, so the same input gives the same text and comparisons can be plain
            /// string equality.
            /// </summary>
            private Encrypt enc = new Encrypt("ENCRYPTION_KEY_PLACEHOLDER");
            /// <summary>
            /// True only when a stored license value matches this machine. While false,
            /// AssembleDocument draws the trial notice on every page it writes.
            /// </summary>
            private bool isOk = false;
            /// <summary>
            /// Set when the trial has run out or its start time lies in the future; Form1_Load then
            /// shows the activation dialog and ends the message loop.
            /// </summary>
            private bool isExpired = false;
        #endregion
            #region Exiting The Application
		//Use full to say a kind good bye to you customer
		private void mnuExit_Click(object sender, System.EventArgs e)
		{
			// Close raises Form1_Closing, which empties the cache and assembly folders and writes
			// the registry settings.
			Close();
		}
            #endregion

            #region Loading The Application
            private void panel1_Resize(object sender, System.EventArgs e)
        {
            // The container bar is resized to the whole panel.
            containerBar1.Size =  panel1.Size;
        }
		/// <summary>
		/// Apart of the main start. Required for the functionalities of the application
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
            // The TWAIN control needs the form's window handle as its parent before any session is
            // opened.
            picTwainPro1.hParentWnd = (int)Handle;
            // Resetting the tree first also disables the page toolbar, so no page command is
            // available until pages exist.
            CleanTreeView();
            // CreateAppFolders must run before CleanCache, because it assigns the static folder
            // paths that CleanCache reads. With those paths still null, CleanCache silently does
            // nothing.
            CreateAppFolders();
            CleanCache();
            // Restores the width of the tree panel and the library view flag saved when the form
            // last closed.
            ReadRegistryValues();
            // The database check comes before the license check, so a missing index stops the
            // start before any license or trial data is read or written.
            if( !File.Exists(databasePath) )
            {
                // The check uses the path fixed at static initialization. After the message the
                // form closes and the return skips the license check, the title change and the
                // update timer.
                MessageBox.Show(@"Database " + databasePath + " not found","Critical Error",
                    MessageBoxButtons.OK,MessageBoxIcon.Hand);
                Close();
                return;
            }
            // The Internet search item is hidden on every start.
            mnuInternetSearch.Visible = false;
            // Sets isOk, isExpired, MachineId and ActivationCode and shows the welcome or trial
            // notifier.
            ReadActivationKey();
            if(isExpired)
            {
                // The activation dialog is modal. ExitThread is called whatever it returns, and
                // since the method does not return here the title and update timer lines below
                // still run before the loop ends.
                ActivationCode code = new ActivationCode();
                code.ShowDialog();                
                Application.ExitThread();
            }
            string buildNumber = GetBuildNumber();
            // The window title is replaced at load time with the entry assembly's four-part
            // version.
            Text = "Personal Documents " + buildNumber;
            // The update timer fires once, 2500 ms after the load finishes.
            tmrCheckUpdate.Enabled = true;
        }

        private string GetBuildNumber()
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            AssemblyName entryAssemblyName = entryAssembly.GetName();
            Version verInfo = entryAssemblyName.Version;
            return verInfo.ToString();
        }

        private void ReadActivationKey()
        {
            // util supplies the CPU id compared against the older license value, and hcol lists
            // the drives whose first entry forms MachineId.
            ProcessorUtil util = new ProcessorUtil();
            HardDriveCollection hcol = new HardDriveCollection();
            string cpuId = util.GetCPUId();
            RegistryKey currentUserKey = Registry.CurrentUser;
            // The key is opened writable because the upgrade path writes a new value and deletes
            // the old one. It is null when the key is absent, and then no license branch runs and
            // isOk stays false.
            RegistryKey Licenses = currentUserKey.OpenSubKey
                            (@"Software\Brivanex Software\Licenses",true);
            string msg = "";
            bool upgrade = false;
            // Two license formats are checked. The older value is the encrypted CPU id. The newer
            // value, with the "1.0" suffix, is the encrypted model, serial number and interface
            // type of the first hard drive returned.
            if( Licenses != null )
            {
                //v1.0 requirements
                if( Licenses.GetValue("Personal Documents") != null)
                {                    
                    string storedCode = Licenses.GetValue("Personal Documents").ToString();
                    // The current CPU id is encrypted the same way as at activation, so a match
                    // means the stored value was made on a machine with this CPU id.
                    string newCode = enc.EncryptText(cpuId,
                        System.Security.Cryptography.CipherMode.ECB);
                    if( storedCode == newCode ) 
                    {
                        isOk = true;
                        ActivationCode = storedCode;
                        picTwainPro1.Caption = "";
                        mnuActivation.Visible = false;
                        foreach(HardDrive d in hcol.HardDriveList)
                        {
                            // An older key that still matches is replaced by a drive-based key.
                            // The older value is deleted further down only when upgrade is set,
                            // which happens after the new value has been written.
                            MachineId = d.Model + d.SerialNo + d.InterfaceType;
                            string storeThis = enc.EncryptText(MachineId,
                                System.Security.Cryptography.CipherMode.ECB);
                            ActivationCode = storeThis;
                            // The new drive-based value is written while the key is still open;
                            // the older value is deleted later, after the notifier has been shown.
                            Licenses.SetValue("Personal Documents 1.0", storeThis);
                            upgrade = true;
                            break;
                        }
                    }
                    else
                    {
                        isOk = false;
                    }
                }
                else if( Licenses.GetValue("Personal Documents 1.0") != null )
                {
                    // Only the first drive in the list is compared; the break ends the loop after
                    // one pass. With no drives listed, isOk keeps its earlier value and MachineId
                    // stays null.
                    foreach(HardDrive d in hcol.HardDriveList)
                    {
                        MachineId = d.Model + d.SerialNo + d.InterfaceType;
                        string storeThis = enc.EncryptText(MachineId,
                            System.Security.Cryptography.CipherMode.ECB);
                        string exists = Licenses.GetValue("Personal Documents 1.0").ToString();
                        if( exists == storeThis )
                        {
                            isOk = true;
                            ActivationCode = exists;
                            picTwainPro1.Caption = "";
                            mnuActivation.Visible = false;
                        }
                        else
                        {
                            isOk = false;
                        }
                        break;
                    }
                }
                else
                {
                    isOk = false;
                }
            }
            if( !isOk )
            {                 
                // MachineId is set here as well so an unlicensed copy still has an id to send with
                // registration.
                foreach(HardDrive d in hcol.HardDriveList)
                {
                    MachineId = d.Model + d.SerialNo + d.InterfaceType;
                    break;
                }
                // Days left in the trial, taken from the first-run time stored in the registry.
                int daysLeft = ReadExpirationInfo();
                // A result of 1 still counts as active; 0 or less is expired.
                isExpired = (daysLeft < 1);
                if( !isExpired )
                    msg = "This trial version will expire in " + daysLeft + 
                        " days on " + (DateTime.Now.AddDays(daysLeft)).ToShortDateString();
                else
                    msg = "This trial version has already expired";
                // More than 30 days left is only possible when the stored start time lies after
                // the current clock. For example, a start two days ahead gives 32, and that is
                // treated as expired too.
                if( daysLeft > 30)
                {                    
                    isExpired = true;
                    msg = "This trial version is expired for installing the product in a future date";
                }
                string greet = "";
                // Hours 0 to 11 give morning, 12 to 17 afternoon, and 18 to 23 evening.
                if(DateTime.Now.Hour < 12)
                    greet = "Good Morning, ";
                else if(DateTime.Now.Hour < 18)
                    greet = "Good Afternoon, ";
                else 
                    greet = "Good Evening, ";
                greet += Environment.UserName + "!";
                // The notifier text joins the greeting, the expiry message and the request to
                // register.
                ShowTaskNotifier("Trial Version",greet  + " " + msg + ". Please register now");
            }
            else
            {
                string greet = "";
                if(DateTime.Now.Hour < 12)
                    greet = "Good Morning, ";
                else if(DateTime.Now.Hour < 18)
                    greet = "Good Afternoon, ";
                else 
                    greet = "Good Evening, ";
                greet += Environment.UserName + "!";
                // Licensed copies get a greeting with the long date form of today.
                ShowTaskNotifier("Welcome",greet + " Today is " 
                    + DateTime.Now.ToLongDateString());
            }
            if( upgrade )
            {                
                Licenses.DeleteValue("Personal Documents");
                // The balloon tells the user that a new key was created and can be read in the
                // About box, where ActivationCode now holds the drive-based value.
                notifyIconEx1.ShowBalloon("New activation key",
                    "A new activation key has been generated for you, due to anti-piracy measures, please "+
                    "go to Help->About to get your new key. Thanks", 
                    NETXP.Components.NotifyInfoFlags.Info, 1000);
            }
            // Licenses is null when the license key does not exist at all, so it is closed only
            // when it was opened.
            if(Licenses != null  )
                Licenses.Close();
        }

        private int ReadExpirationInfo()
        {
            RegistryKey currentUserKey = Registry.CurrentUser;			
            string pathToExpiration = @"Software\Microsoft\{69C1F60D-B103-4d81-BC6D-105F3588C7A4}";
            string expObj = "";
            // Opened read-only; when absent, CreateSubKey below returns a writable key so the
            // first-run time can be stored.
            RegistryKey ExpObj = currentUserKey.OpenSubKey(pathToExpiration);
            // On first run the current time is encrypted and stored; every later run reads it
            // back. The text is written with DateTime.ToString and parsed with Convert.ToDateTime,
            // both in the current culture.
            if( ExpObj == null )
            {
                ExpObj = currentUserKey.CreateSubKey(pathToExpiration);
                expObj = DateTime.Now.ToString();
                ExpObj.SetValue("ID",enc.EncryptText(expObj,  
                        System.Security.Cryptography.CipherMode.ECB));
            }
            // The stored value is decrypted back to the date text. Text that does not decrypt to a
            // readable date makes Convert.ToDateTime throw, and nothing in this method catches it.
            expObj = enc.DecryptText(ExpObj.GetValue("ID").ToString(),
                        System.Security.Cryptography.CipherMode.ECB);
            // The trial runs for 30 days from the stored first-run time. If the start is stored
            // now, tmp is start+30, just under 30 days ahead of Now, so ts.Days is 29 and the
            // result is 30. A start 31 days ago gives about -1.x days, Days -1, result 0, which
            // means expired.
            DateTime tmp = Convert.ToDateTime(expObj).AddDays(30);
            // Converting a DateTime with Convert.ToDateTime returns it unchanged; the subtraction
            // gives the time left until the end of the trial.
            TimeSpan ts = Convert.ToDateTime(tmp).Subtract(DateTime.Now);
            return ts.Days + 1;
        }

        private void CleanTreeView()
        {
            // The tree keeps a fixed shape: one root at Nodes[0], documents below it, and pages
            // below those. Page nodes are recognised throughout by a parent whose text starts with
            // "Document".
            treeView1.Nodes.Clear();
            TreeNode rootNode = new TreeNode();
            rootNode.Text = "Scanned Documents";
            rootNode.ExpandAll();
            rootNode.ImageIndex = 0;
            rootNode.SelectedImageIndex = 0;            
            // An empty file name clears the viewer so no page from the previous batch stays on
            // screen.
            picImagXpress1.FileName = "";
            this.treeView1.Nodes.Add(rootNode);            
            // Disables the navigation, zoom, rotate, invert, resume and save buttons; scan and
            // import are not touched here.
            EnableToolbar(false);
        }

        private void CreateAppFolders()
        {
            // Every folder sits under Documents in the startup folder and is created only when
            // missing, so repeated starts keep existing files.
            string baseFolder = Application.StartupPath + @"\Documents";
            if( !Directory.Exists(baseFolder) )
            {
                Directory.CreateDirectory(baseFolder);
            }
            cacheFolder = baseFolder + @"\cache";
            if( !Directory.Exists(cacheFolder) )
            {
                Directory.CreateDirectory(cacheFolder);
            }
            storageFolder = baseFolder + @"\Storage";
            if( !Directory.Exists(storageFolder) )
            {
                Directory.CreateDirectory(storageFolder);
            }
            assemblyFolder = baseFolder + @"\assembly";
            if( !Directory.Exists(assemblyFolder) )
            {
                Directory.CreateDirectory(assemblyFolder);
            }
        }
            #endregion  

            #region Scanning Document
		//Ok. Let's Start scanning to bring magic to you documents
		private void btnScan_Activate(object sender, System.EventArgs e)
		{
            try
            {
                // CleanUp discards any unsaved pages of the previous batch: it empties the cache,
                // rebuilds the tree and re-enables scan and import.
                CleanUp();
                pageCounter = 0;
                // Document numbering restarts at 1 with every new scan. The first document node is
                // created here so the post-scan handler has a LastNode to append to.
                docCounter = 1;
                workingNode = treeView1.Nodes[0].Nodes.Add("Document " + docCounter);               
                CleanCache();            
                // The browser is cleared and hidden so that Save takes the scanned-pages path
                // instead of the imported-file path.
                this.axWebBrowser1.Navigate("about:blank");
                this.axWebBrowser1.Visible = false;
                // Closing first clears a session left open by an interrupted batch. Without it,
                // OpenSession would start on top of the old session.
                picTwainPro1.CloseSession();//make sure scanner is closed
                // Cancelling the source selection throws, which lands in the catch below and
                // leaves an empty tree.
                picTwainPro1.SelectSource();//select scanner
                picTwainPro1.OpenSession(); //open scanner session
                // From here pages arrive through PostScandotNet, one call per acquired image.
                picTwainPro1.StartSession();//start scanning to your service .Net event
            }
            catch (Exception x)
            {
                // Any exception, including a cancelled source selection, resets the tree to the
                // empty root.
                notifyIconEx1.ShowBalloon("Warning","Scanning was cancelled\n\n"+x.Message,NETXP.Components.NotifyInfoFlags.Warning,1000);
                CleanTreeView();
            }
		}

        private void CleanCache()
        {
            try
            {
                // With a null folder path the DirectoryInfo constructor throws, and the empty
                // catch ends the cleanup.
                DirectoryInfo dirInfo = new DirectoryInfo(cacheFolder);
                DirectoryInfo dirInfo2 = new DirectoryInfo(assemblyFolder);
                // Every file in both the cache and assembly folders is removed. The first failure
                // ends the cleanup silently, so files after it may remain.
                FileInfo[] allFiles = dirInfo.GetFiles("*.*");
                FileInfo[] allFiles2 = dirInfo2.GetFiles("*.*");
                foreach (FileInfo file in allFiles)
                {
                    // A file can vanish between listing and deleting; the check keeps that case
                    // from throwing.
                    if (File.Exists(file.FullName) == true)
                    {
                        File.Delete(file.FullName);
                    }
                }
                foreach (FileInfo file in allFiles2)
                {
                    if (File.Exists(file.FullName) == true)
                    {
                        File.Delete(file.FullName);
                    }
                }
            }
            catch
            {
            }
        }
            #endregion

            #region Handling Events

        /// <summary>
        /// The three arguments are not read; the handler works on the image the TWAIN control
        /// currently holds.
        /// </summary>
        private void picTwainPro1_PostScandotNet(int classPtr, int objID, bool Cancel)
        {
            // The counter is raised before the name is built, so the first page of a batch is
            // page001.
            pageCounter++;
            // Page names are zero-padded to three digits, so pageCounter 7 gives "page007". The
            // node text is also the cache file name without ".tif", and every later lookup
            // rebuilds the path from it.
            string pageName = string.Format("page{0:000}",pageCounter);
            string path = cacheFolder + @"\" + pageName + ".tif";
            // The acquired image is written to the cache before the barcode check, which reads it
            // back from this path.
            picTwainPro1.SaveFile(path);            
            // A page that carries a SEPARATOR barcode is saved to the cache but never added to the
            // tree. Save builds documents only from tree nodes, so the separator sheet never
            // reaches a PDF. Two separators in a row leave an empty document node, and Save skips
            // it.
            if( DetectBarcodeSeparator(path, picssxBarcode1) )
            {
                //a new document was detected, continue storing pages but in a new document
                docCounter++;
                workingNode = treeView1.Nodes[0].Nodes.Add("Document " + docCounter);                
            }
            else
            {
                TreeNode parent = null;                
                // Pages always go to the last document node. btnScan_Activate therefore has to
                // create "Document 1" before the session starts, or LastNode would be null here.
                workingNode = treeView1.Nodes[0].LastNode;
                    //ok, it's not an document separator, let's assign to the last document
                parent = workingNode;
                // Page nodes use image index 1 and the root uses 0 in imageList1.
                TreeNode pNew = parent.Nodes.Add(pageName);
                pNew.ImageIndex = 1;
                pNew.SelectedImageIndex = 1;                            
                // Loading the path shows the newly scanned page at once in the viewer.
                picImagXpress1.FileName = path;            
                picImagXpress1.Refresh();

                parent.ExpandAll();
                this.EnableToolbar(true);
                // After the first page, Scan and Import stay disabled until CleanUp, and Next is
                // off because the newest page is the last one.
                this.btnScan.Enabled = false;
                this.btnNextPage.Enabled = false;
                this.btnImportPDF.Enabled = false;
                // Setting SelectedNode raises AfterSelect, which reloads the same file and
                // recomputes the Previous and Next buttons.
                treeView1.SelectedNode = pNew;
                lblPageNo.Text = GetPageNo(treeView1.SelectedNode);
                // Each new page is fitted to the viewer, discarding any zoom set on the previous
                // page.
                ZoomToFit();
            }
        }

        private string GetPageNo(TreeNode selectedNode)
        {
            int i=0;            
            int j = 0;
            // The count runs over all documents. For example, the second page of the second
            // document, after a three-page first document, reads "Page 5 of N". A node that is not
            // a page gives 0.
            foreach(TreeNode doc in treeView1.Nodes[0].Nodes)
            {
                foreach(TreeNode page in doc.Nodes)
                {
                    i++;
                    if( page == selectedNode )
                    {
                        j = i;
                    }
                }
            }
            // When the node is not a page j stays 0, giving for example "Page 0 of 4".
            string msg = string.Format("Page {0} of {1}",j, i);
            return msg;
        }

        /// <summary>
        /// Scan, Import, Move up, Move down and Delete are not part of this group and are switched
        /// elsewhere.
        /// </summary>
        private void EnableToolbar(bool enabled)
        {            
            btnResume.Enabled = enabled;
            btnSave.Enabled = enabled;
            btnPreviousPage.Enabled = enabled;
            btnNextPage.Enabled = enabled;
            lblPageNo.Enabled = enabled;
            btnPageFit.Enabled = enabled;
            btnRotateLeft.Enabled = enabled;
            btnRotateRight.Enabled = enabled;
            btnInvert.Enabled = enabled;
            btnZoomIn.Enabled = enabled;
            btnZoomOut.Enabled = enabled;
        }

		//If the batch scanning (in ADF) was cut, please resume it
		private void btnResume_Activate(object sender, System.EventArgs e)
		{
            // Resume runs no CleanUp, so pageCounter and docCounter continue and new pages go to
            // the last document node.
            try
            {
                picTwainPro1.CloseSession();//close scanner session if left open
                picTwainPro1.OpenSession();//reopen it
                picTwainPro1.StartSession();//start scannning again                
            }
            catch(Exception x)
            {
                notifyIconEx1.ShowBalloon("Scanner error",x.Message,NETXP.Components.NotifyInfoFlags.Error,1000);
            }
		}

        private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // The root has no parent, and page nodes are the only nodes whose parent text starts
            // with "Document".
            if( e.Node.Parent != null )
            {
                if( e.Node.Parent.Text.StartsWith("Document") )
                {
                    String nodeText = e.Node.Text;
                    // The cache path is rebuilt from the node text, which is why moved and cloned
                    // nodes keep their file.
                    String path = cacheFolder + @"\" + nodeText + ".tif";
                    picImagXpress1.FileName = path;
                    
                    picImagXpress1.Refresh();
                    lblPageNo.Text = GetPageNo(e.Node);
                    btnPreviousPage.Enabled = CanPreviousPage();
                    btnNextPage.Enabled = CanNextPage();
                    // selectedNodeIndex is the position within the parent document, not across the
                    // whole batch.
                    selectedNodeIndex = e.Node.Index;
                    mnuSplitDocument.Enabled = true;
                }
                else
                {
                    btnPreviousPage.Enabled = false;
                    btnNextPage.Enabled = false;
                    btnDelete.Enabled = false;
                    mnuSplitDocument.Enabled = false;
                }
            }
            else
            {
                // A root with no children leaves the buttons unchanged.
                if( e.Node.Nodes.Count > 0 )
                {
                    btnPreviousPage.Enabled = false;
                    btnNextPage.Enabled = false;
                    btnDelete.Enabled = false;
                    mnuSplitDocument.Enabled = false;
                }
            }
        }

        private void btnPreviousPage_Activate(object sender, System.EventArgs e)
        {
            // SelectedNode is dereferenced without a null check; the button is enabled only by
            // CanPreviousPage after a page has been selected.
            if( treeView1.SelectedNode.Parent != null )
            {
                if(  treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( treeView1.SelectedNode.PrevNode != null )
                    {
                        // Crossing into the previous document selects its last page. This relies
                        // on CanPreviousPage having disabled the button when that document has no
                        // pages.
                        treeView1.SelectedNode = treeView1.SelectedNode.PrevNode;                        
                    }
                    else
                    {
                        if( treeView1.SelectedNode.Parent.PrevNode != null )
                        {
                            // LastNode is the last page of the previous document.
                            treeView1.SelectedNode = treeView1.SelectedNode.Parent.PrevNode.LastNode;
                        }
                    }
                }
            }
        }

        private void btnNextPage_Activate(object sender, System.EventArgs e)
        {
            if( treeView1.SelectedNode.Parent != null )
            {
                if(  treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( treeView1.SelectedNode.NextNode != null )
                    {
                        treeView1.SelectedNode = treeView1.SelectedNode.NextNode;                        
                    }
                    else
                    {
                        if( treeView1.SelectedNode.Parent.NextNode != null )
                        {
                            // Crossing into the next document selects its first page, under the
                            // same empty-document guard from CanNextPage.
                            treeView1.SelectedNode = treeView1.SelectedNode.Parent.NextNode.FirstNode;
                        }
                    }
                }
            }
        }

        private void btnPageFit_Activate(object sender, System.EventArgs e)
        {
            ZoomToFit();
        }

        private void ZoomToFit()
        {
            // Best fit scales the whole page into the visible viewer area.
            picImagXpress1.ZoomToFit(enumZoomFit.ZOOM_BEST_FIT);
        }

        private void btnZoomIn_Activate(object sender, System.EventArgs e)
        {
            // Each step adds or subtracts 0.1 to or from the current zoom factor, so 1.0 becomes
            // 1.1.
            picImagXpress1.Zoom(picImagXpress1.IPZoomF + 0.1f);
        }

        private void btnZoomOut_Activate(object sender, System.EventArgs e)
        {
            picImagXpress1.Zoom(picImagXpress1.IPZoomF - 0.1f);
        }

        private void btnRotateLeft_Activate(object sender, System.EventArgs e)
        {
            // A positive angle is used for left and a negative one for right.
            picImagXpress1.Rotate(90);
        }

        private void btnRotateRight_Activate(object sender, System.EventArgs e)
        {
            picImagXpress1.Rotate(-90);
        }

        private void btnInvert_Activate(object sender, System.EventArgs e)
        {
            picImagXpress1.Negate();
        }
            #endregion
            
            #region Document Storages

        private void btnSave_Activate(object sender, System.EventArgs e)
        {
            // The shared table is emptied before any classification dialog of this save opens.
            indexTable.Clear();
            ArrayList pdfDocs = new ArrayList();
            
            // A visible browser means an imported file is on display. In that case the copied file
            // is classified as it is, and no PDF is assembled from scanned pages.
            if( !this.axWebBrowser1.Visible )
            {
                // The browser is blanked before PDFs are built from the cache.
                this.axWebBrowser1.Navigate("about:blank");
                ArrayList usedFiles = new ArrayList();
                //foreach document build a pdf file 
                foreach(TreeNode doc in treeView1.Nodes[0].Nodes)
                {                    
                    // The list is reused for each document. This is only correct because
                    // AssembleDocument reads it completely before the next Clear.
                    usedFiles.Clear();
                    foreach( TreeNode page in doc.Nodes)
                    {
                        // The file name comes from the node text, so pages are merged in the order
                        // they appear in the tree after any moves.
                        String imgFile = cacheFolder + @"\" + page.Text + ".tif";
                        if( File.Exists(imgFile) )
                        {
                            usedFiles.Add(imgFile);                        
                        }
                    }
                    if( usedFiles.Count > 0 )
                    {                        
                        // AssembleDocument returns the path of the new PDF in the assembly folder.
                        pdfDocs.Add(AssembleDocument(usedFiles));
                    }
                }
            }
            else
            {
                // Only a single imported file is classified per save.
                pdfDocs.Add(externalPDF);
            }
            int position = 0;
            foreach( String sourceFile in pdfDocs )
            {
                position++;
                // The classification dialog is opened only when no top-level window with that
                // title already exists.
                int wnd = FindWindow(null,"Document Classification");
                // When such a window already exists, this file is passed over and the loop goes on
                // to the next one.
                if( wnd == 0 )
                {                    
                    // position is the 1-based place of this file among the files to classify, and
                    // pdfDocs.Count is their total.
                    DocumentClassification dc = new DocumentClassification(this,notifyIconEx1,
                        sourceFile,position,pdfDocs.Count);
                    dc.Top = 0;
                    dc.Left = 0;
                    dc.TopMost = true;
                    // ShowDialog is modal, so the loop waits for each classification to finish
                    // before opening the next.
                    dc.ShowDialog();
                }
            }
            // CleanUp also empties the assembly folder, deleting the PDFs and import copies built
            // for this save once every dialog has closed.
            CleanUp();
        }

        /// <summary>
        /// Public entry point that returns the form to its empty state: cache and assembly folders
        /// emptied, tree reset, browser hidden and only scan and import enabled.
        /// </summary>
        public void CleanUp()
        {
            CleanCache();
            this.CleanTreeView();
            btnScan.Enabled = true;
            lblPageNo.Text = "Page 0 of 0";
            this.btnImportPDF.Enabled = true;
            this.axWebBrowser1.Visible = false;
            this.btnMoveUp.Enabled = false;
            this.btnMoveDown.Enabled = false;
            this.btnDelete.Enabled = false;
        }

        private string AssembleDocument(ArrayList documentFiles )
        {
            // A separate off-screen instance builds the PDF, so the viewer keeps showing the
            // current page.
            PegasusImaging.WinForms.ImagXpress7.PICImagXpress xpressDoc = new PegasusImaging.WinForms.ImagXpress7.PICImagXpress();            
            string ext = ".pdf";
            xpressDoc.SaveFileType = PegasusImaging.WinForms.ImagXpress7.enumSaveFileType.ioPDF;                
            xpressDoc.SaveMultiPage = true;    
            // A fresh GUID name means each call writes a new PDF, never adding pages to an earlier
            // one.
            string fileName = assemblyFolder + @"\" + Guid.NewGuid() + ext;
            foreach(string imageFile in documentFiles)
            {
                // Each cache TIFF is loaded into the off-screen instance before it is appended.
                xpressDoc.FileName = imageFile;
                // All pages share one output name and SaveMultiPage is true, so each SaveFile adds
                // the page to the same PDF in list order.
                xpressDoc.SaveFileName = fileName;                
                if( !isOk )
                {
                    int x = 20;
                    int y = 10;
                    // The while loop ends at the break, so it acts as an if. The red notice is
                    // drawn once, at (20,10) and (20,40), and only when the image is taller than
                    // 10 pixels.
                    while( y < xpressDoc.Picture.Height)
                    {
                    xpressDoc.Font = new Font("Arial",20);
                    xpressDoc.DrawTextString(x,y,"Trial version of Personal Documents 1.0",Color.Red);
                    xpressDoc.DrawTextString(x,y+30,"http://www.docsoftware.example",Color.Red);
                    break;
                    }
                }
                // Writes the loaded page, with any trial notice drawn on it, as the next page of
                // the PDF.
                xpressDoc.SaveFile();                
            }            
            // The instance is disposed after the last page, before the path is returned to
            // btnSave_Activate.
            xpressDoc.Dispose();
            return fileName;
        }
            #endregion
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This runs on every close, including the close from Form1_Load when the database is
            // missing.
            CleanCache();
            WriteRegistryValues();
        }
        private void WriteRegistryValues()
        {
            RegistryKey rk = Registry.CurrentUser;
            // Opened writable and created when missing, so the first close also creates the
            // settings key.
            RegistryKey setup = rk.OpenSubKey(@"Software\Brivanex Software\Personal Documents",true);
            if(setup == null)
                setup = rk.CreateSubKey(@"Software\Brivanex Software\Personal Documents");
            // treeView1 fills panel3, so its width equals the panel width that ReadRegistryValues
            // restores. An int is stored as a DWORD.
            setup.SetValue("Treeview Width", treeView1.Width);
            // A bool is stored as the string "True" or "False", which Convert.ToBoolean parses on
            // the next start.
            setup.SetValue("Library View",enableLibraryView);
            setup.Close();            
            rk.Close();
        }

        private void ReadRegistryValues()
        {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey setup = rk.OpenSubKey(@"Software\Brivanex Software\Personal Documents",true);            
            if(setup != null)
            {
                // The cast expects "Treeview Width" to exist whenever the key does.
                // WriteRegistryValues always writes it together with "Library View".
                int width = (int)setup.GetValue("Treeview Width");
                panel3.Width = width;
                // "Library View" defaults to true when the value is missing.
                enableLibraryView = Convert.ToBoolean(setup.GetValue("Library View",true));
                setup.Close();
            }
            rk.Close();
        }

        private void menuItem3_Click(object sender, System.EventArgs e)
        {
        }

        private void mnuDocumentTypeManager_Click(object sender, System.EventArgs e)
        {
            DocumentTypes dt = new DocumentTypes();
            dt.ShowDialog();            
        }

        private void menuItem3_Click_1(object sender, System.EventArgs e)
        {
            Search s = new Search(picTwainPro1, this.notifyIconEx1);
            s.ShowDialog();          
        }

        private void treeView1_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
        }

        private void treeView1_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
        }

        private void treeView1_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
        }

        private void treeView1_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {

        }

        private void contextMenu1_Popup(object sender, System.EventArgs e)
        {
            // All three checks dereference SelectedNode, so the menu expects a node to be selected
            // when it opens.
            mnuDeletePage.Enabled = ( (treeView1.SelectedNode.Parent != null) && 
                                        treeView1.SelectedNode.Text.StartsWith("page") );
            // Document nodes start with "Document"; the root text "Scanned Documents" does not, so
            // the root cannot be deleted this way.
            mnuDeleteFullDocument.Enabled = treeView1.SelectedNode.Text.StartsWith("Document");
            mnuSplitDocument.Enabled = ((treeView1.SelectedNode.Parent != null) && 
                treeView1.SelectedNode.Parent.Text.StartsWith("Document"));
        }

        private void mnuDeletePage_Click(object sender, System.EventArgs e)
        {
            DeletePage();
        }

        private void DeletePage()
        {
            // The node text is the file name without extension, for example "page003" maps to
            // page003.tif in the cache.
            String nodeText = treeView1.SelectedNode.Text;
            String path = cacheFolder + @"\" + nodeText + ".tif";
            TreeNode tmp = treeView1.SelectedNode;
            // The node is removed only when its cache file existed. The selection moves to the
            // parent document first, so SelectedNode still points to a node in the tree after the
            // removal.
            if( File.Exists(path) )
            {
                File.Delete(path);
                if( treeView1.SelectedNode.Parent != null)
                    if( treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                    {
                        treeView1.SelectedNode = treeView1.SelectedNode.Parent;
                    }                
                // The removed node is held in tmp because the selection has already moved to the
                // parent.
                tmp.Remove();                
                // With the document node selected the label reads "Page 0 of N", and both
                // navigation checks return false because the document's parent is the root.
                lblPageNo.Text = GetPageNo(treeView1.SelectedNode);
                btnPreviousPage.Enabled = CanPreviousPage();
                btnNextPage.Enabled = CanNextPage();
            }
        }

        private void mnuAbout_Click(object sender, System.EventArgs e)
        {
			// The splash form doubles as the About box; its timer is switched off and the window
			// is made a fixed-size dialog.
			Splash sp=new Splash();
			sp.Text="About";
			sp.timer1.Enabled=false;
			sp.Height=272;
			sp.FormBorderStyle=FormBorderStyle.FixedDialog;
			sp.MinimizeBox=false;
			sp.MaximizeBox=false;
            // The licensed copy shows the stored encrypted value here, the trial shows "TRIAL
            // VERSION".
            sp.txtActivationCode.Text = ActivationCode;
			sp.ShowDialog();
        }

        private void btnSearch_Activate(object sender, System.EventArgs e)
        {
            // Search receives the TWAIN control and the tray icon.
            Search s = new Search(picTwainPro1, this.notifyIconEx1);
            // The Search dialog gets the same TWAIN control. The post-scan handler is detached
            // while the dialog is open so pages scanned there are not added to this tree, and it
            // is reattached afterwards.
            this.picTwainPro1.PostScandotNet -= new PegasusImaging.WinForms.TwainPro4.PostScanDelegate(picTwainPro1_PostScandotNet);
            s.ShowDialog();
            this.picTwainPro1.PostScandotNet += new PegasusImaging.WinForms.TwainPro4.PostScanDelegate(picTwainPro1_PostScandotNet);
        }

        private void RegisterApp()
        {
            try
            {
                // The service is called only when the user confirms the dialog with OK.
                RegisterInfo ri = new RegisterInfo();
                DialogResult dr = ri.ShowDialog();
                if( dr == DialogResult.OK )
                {
                    PersonalDocuments.Register.Register reg = new PersonalDocuments.Register.Register();
                    // The service address comes from the "RegisterService" application setting. A
                    // missing setting throws on ToString and is reported by the catch.
                    reg.Url = System.Configuration.ConfigurationSettings.AppSettings["RegisterService"].ToString();
                    // City and state are sent as one field joined by a space; MachineId stays null
                    // when no drive was listed.
                    bool result = reg.WriteRegistrationInfo(ri.txtLastName.Text,ri.txtFirstName.Text,
                        ri.txtEmail.Text,ri.txtCity.Text + " "+ri.txtState.Text,ri.txtCountry.Text,MachineId);
                    if( result )
                    {
                        notifyIconEx1.ShowBalloon("Thank you","Thank you for registering your information with us",
                            NETXP.Components.NotifyInfoFlags.Info,1000);
                        // The registered flag is written only when the service returns true.
                        MarkAsRegistered();
                    }
                }
            }
            catch(Exception x)
            {
                notifyIconEx1.ShowBalloon("Error with registration","Unable to submit your registration\n\nTech Info: " + 
                    x.Message,NETXP.Components.NotifyInfoFlags.Error,1000);
            }
        }

        public bool DetectBarcodeSeparator(string imageFileName, PICSSXBarcode picssxBarcode)
        {
            bool found = false;
            // A separate off-screen instance is used so the viewer is not changed by the barcode
            // check.
            PegasusImaging.WinForms.ImagXpress7.PICImagXpress xpressDoc = new PegasusImaging.WinForms.ImagXpress7.PICImagXpress();
            xpressDoc.DisplayMode = PegasusImaging.WinForms.ImagXpress7.enumPicDisplayMode.pxMODE_DEVICEDEPENDANT;
            xpressDoc.SaveFileType = PegasusImaging.WinForms.ImagXpress7.enumSaveFileType.ioGIF;
            xpressDoc.SaveTIFFCompression = PegasusImaging.WinForms.ImagXpress7.enumSaveTIFFCompression.pxTIFF_CCITT4;
            xpressDoc.FileName = imageFileName;

            // The Convert folder is created under the startup folder on first use and is not
            // emptied by CleanCache.
            string cachedDir = System.Windows.Forms.Application.StartupPath + @"\Convert";
            if (!Directory.Exists(cachedDir))
            {
                Directory.CreateDirectory(cachedDir);
            }
            // Each call converts the page into its own GUID-named file under the Convert folder.
            // The file is deleted before returning, and the cache page itself is left untouched.
            string cachedFile = cachedDir + @"\" + Guid.NewGuid().ToString() + ".tif";
            xpressDoc.SaveFileName = cachedFile;
            xpressDoc.SaveFile();
            xpressDoc.FileName = cachedFile;
            // The converted copy is reloaded so that its image handle is what the barcode reader
            // analyses.
            xpressDoc.Refresh();
            // SSError is reset first so that an error left from an earlier page cannot hide
            // barcodes found on this one.
            picssxBarcode.SSError = 0;
            // OwnDIB is false, so the barcode control only borrows the DIB handle that xpressDoc
            // loaded from the temporary copy.
            picssxBarcode.OwnDIB = false;
            picssxBarcode.hDIB = xpressDoc.hDIB;
            picssxBarcode.ImageSource = PegasusImaging.WinForms.SSXBarcode3.peImageSource.peImageSource_DIB;
            // Analysis fills NumBarcodes and may set SSError; results are read only when both show
            // success.
            picssxBarcode.AnalyzeBarcode(0, 0, 0, 0);
            if (picssxBarcode.NumBarcodes > 0 && picssxBarcode.SSError == 0)
            {
                // Barcodes are numbered from 1 to NumBarcodes. Any one of them reading exactly
                // "SEPARATOR" marks the page, regardless of its position or of other codes on the
                // page.
                for (int i = 1; i <= picssxBarcode.NumBarcodes; i++)
                {
                    // GetBarcode selects barcode i, after which BarcodeResult holds its decoded
                    // text.
                    picssxBarcode.GetBarcode((short) i);
                    if (picssxBarcode.BarcodeResult == "SEPARATOR")
                    {
                        found = true;
                    }                                
                }
            }
            if (File.Exists(cachedFile) == true)
            {
                File.Delete(cachedFile);
            }
            xpressDoc.Dispose();
            // The temporary copy is deleted and the off-screen instance disposed before the result
            // is returned.
            return found;
        }

        private void MarkAsRegistered()
        {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey rkSubKey = rk.OpenSubKey(@"Software\Brivanex Software\Registration", true);
            if (rkSubKey == null)
                rkSubKey = rk.CreateSubKey(@"Software\Brivanex Software\Registration");
            // The flag is written as the DWORD 1 that RegistrationInfoFound checks.
            rkSubKey.SetValue("Personal Documents", 1);
            rkSubKey.Close();
        }

        private bool RegistrationInfoFound()
        {
            RegistryKey rk = Registry.CurrentUser;
            RegistryKey rkSubKey = rk.OpenSubKey(@"Software\Brivanex Software\Registration", true);
            if (rkSubKey == null)
            {
                rkSubKey = rk.CreateSubKey(@"Software\Brivanex Software\Registration");
                rkSubKey.SetValue("Personal Documents", 0);
            }
            // A value of 1 means registered. A missing key is created with 0 first.
            int value = int.Parse(rkSubKey.GetValue("Personal Documents",0).ToString());
            rkSubKey.Close();
            return value == 1;
        }

        private void mnuActivation_Click(object sender, System.EventArgs e)
        {
            // The activation dialog opens modally and nothing is re-read afterwards in this
            // method.
            ActivationCode code = new ActivationCode();
            code.ShowDialog();
        }

        private void mnuContents_Click(object sender, System.EventArgs e)
        {
            string url = Application.StartupPath + @"\PersonalDocuments.chm";
            // On Unix the help file is opened with xdg-open, with backslashes turned into slashes
            // and the path quoted for spaces; elsewhere the shell opens the file through its
            // association.
            ProcessStartInfo pi = Environment.OSVersion.Platform == PlatformID.Unix ? new ProcessStartInfo("xdg-open", "\"" + url.Replace('\\', '/') + "\"") : new ProcessStartInfo(url);
            System.Diagnostics.Process.Start(pi);
        }

        private void mnuVisit_Click(object sender, System.EventArgs e)
        {
        }

        private void mnuUpdates_Click(object sender, System.EventArgs e)
        {
            // The update form is shown modeless with the flag false; the timer-driven check passes
            // true.
            WindowsUpdate wu = new WindowsUpdate(false, this);
            wu.Show();
        }

        private void mnuConnectionSettings_Click(object sender, System.EventArgs e)
        {
            ProxySettings ps = new ProxySettings();
            ps.ShowDialog();
        }

        private void toolBar1_ButtonClick(object sender, TD.SandBar.ToolBarItemEventArgs e)
        {
          
        }

        private void btnImportPDF_Activate(object sender, System.EventArgs e)
        {            
            if( this.openFileDialog1.ShowDialog() == DialogResult.OK )
            {
                // The selected file is not moved or changed; only a copy is classified.
                FileInfo inputFile = new FileInfo(openFileDialog1.FileName);
                string ext = inputFile.Extension;                
                // FileInfo.Extension is empty for a file without an extension; the dot is then
                // added, giving ".".
                if( !ext.StartsWith(".") )
                {
                    ext = "."+ext;                    
                }                
                // The copy gets a GUID name in the assembly folder, which is what Save classifies.
                // The browser shows the original path.
                externalPDF = assemblyFolder + @"\" + Guid.NewGuid() + ext;
                // File.Copy throws if the target exists, which the fresh GUID name avoids.
                File.Copy(openFileDialog1.FileName,externalPDF);                
                this.axWebBrowser1.Navigate("about:blank");
                this.axWebBrowser1.Visible = true;
                // Switching Dock to None and back to Fill makes the browser lay itself out again
                // after it becomes visible.
                this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.None;
                this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;                
                // The browser displays the original file, relying on whatever viewer is registered
                // for its type.
                this.axWebBrowser1.Navigate(openFileDialog1.FileName);                
                // Save is enabled so the imported copy can be classified; Scan stays enabled as
                // well.
                this.btnSave.Enabled = true;                
            }
        }

        private void btnMoveUp_Activate(object sender, System.EventArgs e)
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if( selectedNode.Parent != null )
            {
                if( selectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( selectedNode.PrevNode != null )
                    {
                        // A clone is inserted at the previous sibling's index and the original is
                        // removed. For example, a page at index 2 is inserted at 1, the original
                        // shifts to 3 and is removed, leaving the clone at 1. The clone keeps the
                        // text, so the cache file name is unchanged.
                        TreeNode tmp = selectedNode.Clone() as TreeNode;                      
                        selectedNode.Parent.Nodes.Insert(selectedNode.PrevNode.Index,tmp);
                        selectedNode.Remove();
                        treeView1.SelectedNode = tmp;                      
                    }
                    else
                    {
                        if( selectedNode.Parent.PrevNode != null )
                        {
                            // From the first page of a document, the page moves to the end of the
                            // previous document.
                            TreeNode parent = selectedNode.Parent.PrevNode;
                            TreeNode tmp = selectedNode.Clone() as TreeNode;                            
                            // Add appends the page as the last page of the previous document.
                            parent.Nodes.Add(tmp);
                            selectedNode.Remove();
                            treeView1.SelectedNode = tmp;
                        }
                    }
                }
            }
        }

        private void btnMoveDown_Activate(object sender, System.EventArgs e)
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if( selectedNode.Parent != null )
            {
                if( selectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( selectedNode.NextNode != null )
                    {
                        TreeNode tmp = selectedNode.Clone() as TreeNode;
                        // Inserting at NextNode.Index+1 places the clone after its next sibling.
                        // For example, a page at 1 with its sibling at 2 is inserted at 3; once
                        // the original is removed, the clone sits at 2.
                        selectedNode.Parent.Nodes.Insert(selectedNode.NextNode.Index+1,tmp);
                        selectedNode.Remove();
                        treeView1.SelectedNode = tmp;
                    }
                    else
                    {
                        if( selectedNode.Parent.NextNode != null )
                        {                            
                            //We need to step in to the next document
                            TreeNode parent = selectedNode.Parent.NextNode;
                            TreeNode tmp = selectedNode.Clone() as TreeNode;                            
                            // Insert at 0 makes the page the first page of the next document.
                            parent.Nodes.Insert(0,tmp);
                            selectedNode.Remove();
                            treeView1.SelectedNode = tmp;
                        }
                    }
                    lblPageNo.Text = GetPageNo(treeView1.SelectedNode);
                }
            }
        }

        private void btnDelete_Activate(object sender, System.EventArgs e)
        {
            DeletePage();
        }

        private void mnuStartOver_Click(object sender, System.EventArgs e)
        {
            // Start Over drops all unsaved pages and any imported file without asking.
            CleanUp();            
        }

        private void tmrCheckUpdate_Tick(object sender, System.EventArgs e)
        {
            // The timer is turned off before the check so the update check runs once.
            this.tmrCheckUpdate.Enabled = false;
            // The update object is created with the flag true and this form, and is not shown
            // here.
            WindowsUpdate wu = new WindowsUpdate(true, this);
        }

        private void toolBar1_ButtonClick_1(object sender, TD.SandBar.ToolBarItemEventArgs e)
        {
            
        }

        private void tmrRegisterInfo_Tick(object sender, System.EventArgs e)
        {
            // The timer is disabled first, so the prompt is tried once per start.
            tmrRegisterInfo.Enabled = false;
            try
            {
                if( !RegistrationInfoFound() )
                {
                    PersonalDocuments.com.selvoro.www.Register reg = 
                        new PersonalDocuments.com.selvoro.www.Register();
                    // The prompt is offered only when the registration service answers. Every
                    // error is swallowed, so an offline start shows nothing.
                    bool isAlive = reg.IsAlive();           
                    if( isAlive )
                        RegisterApp();
                }
            }
            catch
            {
            }
        }

        private void mnuBackup_Click(object sender, System.EventArgs e)
        {
            if( saveFileDialog1.ShowDialog() == DialogResult.OK )
            {
                #region Create zip file
                // The three resources are declared outside try so the catch can close whichever
                // were opened.
                ZipOutputStream zipFile = null;
                FileStream fs = null;
                Progress p = null;
                try
                {
                    string filename = saveFileDialog1.FileName;
                    // File.Create replaces an existing file of the same name.
                    zipFile = new ZipOutputStream(File.Create(filename));
                    //set compression level 1 - 9
                    zipFile.SetLevel(5); //average compression
                    //let's put the database first in the zip file
                    string dbFile = Application.StartupPath + @"\index.mdb";
                    // The database goes into the archive first. Entries are named with full paths,
                    // and restore uses only the file name part.
                    fs = File.OpenRead(dbFile);
                    // Each file is read whole into memory with one Read call before it is written
                    // to its entry.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer,0,buffer.Length);
                    ZipEntry entry = new ZipEntry(dbFile);
                    zipFile.PutNextEntry(entry);
                    zipFile.Write(buffer,0,buffer.Length);
                    fs.Close();
                    //let's put all documents                    
                    string backupPath = Application.StartupPath + @"\Documents\Storage";
                    DirectoryInfo di = new DirectoryInfo(backupPath);
                    FileInfo[] storedDocs = di.GetFiles("*.*");                    
                    p = new Progress();
                    p.Show();
                    p.TopMost = true;
                    p.progressBar1.Minimum = 0;
                    // The progress range covers the stored documents only, not the database entry.
                    p.progressBar1.Maximum = storedDocs.Length;
                    foreach(FileInfo doc in storedDocs)
                    {
                        fs = File.OpenRead(doc.FullName);
                        p.lblMessage.Text = doc.Name;
                        // The bar advances before each file is written, so after the last file
                        // Value equals Maximum.
                        p.progressBar1.Value += 1;
                        Application.DoEvents();
                        buffer = new byte[fs.Length];
                        fs.Read(buffer,0,buffer.Length);
                        entry = new ZipEntry(doc.FullName);
                        zipFile.PutNextEntry(entry);
                        zipFile.Write(buffer,0,buffer.Length);
                        fs.Close();
                    }
                    p.Close();
                    // Finish writes the archive's central directory; Close then closes the output
                    // file.
                    zipFile.Finish();
                    zipFile.Close();
                    notifyIconEx1.ShowBalloon("Backup done","Backup file created on: "+filename,
                        NETXP.Components.NotifyInfoFlags.Info,1000);                    
                }
                catch(Exception x)
                {
                    // On failure the open stream, progress window and archive are closed; the
                    // partly written zip file stays on disk.
                    if( fs != null ) fs.Close();
                    if( p != null ) p.Close();
                    if( zipFile != null ) zipFile.Close();
                    notifyIconEx1.ShowBalloon("Backup failed",x.Message,
                        NETXP.Components.NotifyInfoFlags.Error,1000);
                    
                }
                #endregion
            }
        }

        private void mnuRestoreBackup_Click(object sender, System.EventArgs e)
        {
            if( this.openFileDialog2.ShowDialog() == DialogResult.OK )
            {
                try
                {
                    // The archive is read once beforehand to count entries, so the progress bar has a
                    // maximum.
                    int fileCount = this.GetFileCountInZip(openFileDialog2.FileName);
                    // ExtractArchive reports its own failures, so this catch only sees errors from
                    // opening or counting the archive.
                    ExtractArchive(openFileDialog2.FileName,fileCount);
                }
                catch(Exception x)
                {
                    notifyIconEx1.ShowBalloon("Restore failed",x.Message,
                        NETXP.Components.NotifyInfoFlags.Error,1000);
                }
            }
        }
        public int GetFileCountInZip(string zipFilename)
        {
            int count = 0;
            ZipInputStream zipStream = new ZipInputStream(File.OpenRead(zipFilename));
            try
            {
                while (zipStream.GetNextEntry()!=null)
                {
                    count++;
                }
            }
            finally
            {
                zipStream.Close();
            }
            return count;
        }

        public void ExtractArchive(string zipFilename, int fileCount)
        {
            ZipInputStream s = null;
            FileStream streamWriter = null;
            try
            {                
                // The archive is opened a second time for extraction, after GetFileCountInZip has
                // closed its own stream.
                s = new ZipInputStream(new FileStream(zipFilename, FileMode.Open,FileAccess.Read));
                ZipEntry entry;
                Progress p = new Progress();
                p.progressBar1.Minimum = 0;
                p.progressBar1.Maximum = fileCount;
                p.Show();
                while ((entry = s.GetNextEntry()) != null) 
                {
                    // Directory entries are counted in fileCount but never advance the bar, so
                    // Value cannot pass Maximum.
                    if( !entry.IsDirectory )
                    {
                        // FileInfo is used only to strip the stored full path down to the file
                        // name.
                        FileInfo fi = new FileInfo(entry.Name);
                        p.progressBar1.Value += 1;
                        p.lblMessage.Text = fi.Name;
                        Application.DoEvents();
                        string targetPath;
                        // The database is restored to the startup folder; every other entry goes
                        // to Documents\Storage under its bare file name. An existing file is
                        // deleted and then replaced.
                        if( fi.Name == "index.mdb" )
                        {
                            targetPath = Application.StartupPath+ @"\"+ fi.Name;
                        }
                        else
                        {
                            targetPath = Application.StartupPath+ @"\Documents\Storage\"+ fi.Name;
                        }
                        if (File.Exists(targetPath) == true)
                        {
                            File.Delete(targetPath);
                        }
                        // FileMode.Create also truncates, so the earlier delete and this open both
                        // leave an empty target.
                        streamWriter = new FileStream(targetPath,FileMode.Create,FileAccess.Write);
                        int size = 2048;
                        // Data is copied in chunks of up to 4096 bytes; the initial value of size
                        // is overwritten by the first Read.
                        byte[] data = new byte[4096];
                        while (true)
                        {
                            // Read returns 0 at the end of the current entry, not of the archive,
                            // which ends this copy loop.
                            size = s.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                streamWriter.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        streamWriter.Flush();
                        // Each target is closed before the next entry; the finally closes it again
                        // only if an exception left it open.
                        streamWriter.Close();
                    }                                    
                }
                // The progress window is closed only on the success path.
                p.Close();
                notifyIconEx1.ShowBalloon("Backup restored","Backup was successfully restored",
                    NETXP.Components.NotifyInfoFlags.Info,1000);
            }
            catch(Exception x)
            {
                notifyIconEx1.ShowBalloon("Restore failed",x.Message,
                    NETXP.Components.NotifyInfoFlags.Error,1000);           
            }
            finally
            {
                if (s != null) 
                {
                    // The finally closes the archive stream on both success and failure.
                    s.Close();
                }
                if (streamWriter != null) 
                {
                    streamWriter.Close();
                }
            }
        }        

        private void mnuStatistics_Click(object sender, System.EventArgs e)
        {
            // The statistics dialog opens modally.
            Statistics stats = new Statistics();
            stats.ShowDialog();                        
        }

        private void tmrPageButtons_Tick(object sender, System.EventArgs e)
        {            
            // With no selection all three buttons are disabled.
            if( treeView1.SelectedNode != null )
            {
                if( treeView1.SelectedNode.Parent != null)
                {                    
                    if( treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                    {                        
                        // A page may move when it has a sibling on that side or a neighbouring
                        // document in that direction.
                        btnMoveUp.Enabled = CanMoveUp();
                        btnMoveDown.Enabled = CanMoveDown();
                        btnDelete.Enabled = true;                        
                    }
                    else
                    {
                        btnMoveUp.Enabled = false;
                        btnMoveDown.Enabled = false;
                        btnDelete.Enabled = false;
                    }
                }
                else
                {
                    btnDelete.Enabled = false;
                    btnMoveDown.Enabled = false;
                    btnMoveUp.Enabled = false;
                    // A selected root resets the label to "Page 0 of 0" on each tick.
                    lblPageNo.Text = "Page 0 of 0";
                }
            }
            else
            {
                btnDelete.Enabled = false;
                btnMoveDown.Enabled = false;
                btnMoveUp.Enabled = false;
            }
        }

        /// <summary>
        /// Unlike CanPreviousPage, an empty neighbouring document still counts, because a page can
        /// be moved into it.
        /// </summary>
        private bool CanMoveUp()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if( selectedNode.PrevNode != null )
            {
                return true;
            }
            else
            {
                if( selectedNode.Parent != null )
                {
                    if( selectedNode.Parent.Text.StartsWith("Document") )
                    {
                        if( selectedNode.Parent.PrevNode != null )
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Mirrors CanMoveUp: true with a following sibling or with a following document, even an
        /// empty one.
        /// </summary>
        private bool CanMoveDown()
        {
            TreeNode selectedNode = treeView1.SelectedNode;
            if( selectedNode.NextNode != null )
            {
                return true;
            }
            else
            {
                if( selectedNode.Parent != null )
                {
                    if( selectedNode.Parent.Text.StartsWith("Document") )
                    {
                        if( selectedNode.Parent.NextNode != null )
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
        }

        private bool CanPreviousPage()
        {            
            // SelectedNode is dereferenced without a null check; its callers run with a page or
            // document node selected.
            if( treeView1.SelectedNode.Parent != null )
            {
                if( treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( treeView1.SelectedNode.PrevNode != null )
                    {
                        return true;
                    }
                    else
                    {
                        if( treeView1.SelectedNode.Parent.PrevNode != null )
                        {
                            // A neighbouring document counts only when it has pages; otherwise
                            // navigating into it would select nothing.
                            if(treeView1.SelectedNode.Parent.PrevNode.Nodes.Count > 0)
                                return true;
                            else 
                                return false;
                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        private bool CanNextPage()
        {            
            // Called from AfterSelect and DeletePage; a document node selected gives false because
            // its parent is the root.
            if( treeView1.SelectedNode.Parent != null )
            {
                if( treeView1.SelectedNode.Parent.Text.StartsWith("Document") )
                {
                    if( treeView1.SelectedNode.NextNode != null )
                    {
                        return true;
                    }
                    else
                    {
                        if( treeView1.SelectedNode.Parent.NextNode != null )
                        {
                            if(treeView1.SelectedNode.Parent.NextNode.Nodes.Count > 0)
                                return true;
                            else
                                return false;
                        }
                        return false;
                    }
                }
                return false;
            }
            return false;
        }

        private void mnuDocumentSeparator_Click(object sender, System.EventArgs e)
        {
            // The dialog gets the same barcode control that DetectBarcodeSeparator reads with.
            Barcode barcode = new Barcode(picssxBarcode1);
            barcode.ShowDialog();
        }

        private void mnuSplitDocument_Click(object sender, System.EventArgs e)
        {
            // The counter goes up before naming, so after a batch of two documents the split
            // creates "Document 3".
            docCounter++;
            //Create a new document at last
            TreeNode newDoc = new TreeNode();
            newDoc.Text = "Document " + docCounter;
            //Find all pages on this document
            TreeNode currentPage = treeView1.SelectedNode;
            // The selected page and every page after it in the same document are collected before
            // anything is removed, so removal cannot break the NextNode walk.
            ArrayList nodesFound = new ArrayList();
            // Splitting at the first page moves every page and leaves the old document node empty.
            nodesFound.Add(currentPage);
            TreeNode tmp2 = null;
            TreeNode tmp3 = currentPage;
            while( (tmp2 = tmp3.NextNode) != null )
            {
                tmp3 = tmp2;
                nodesFound.Add(tmp2);
            }
            //Add all these pages to the newly created document
            foreach(TreeNode page in nodesFound )
            {
                // Clones keep the node text, so each page still maps to its cache file.
                TreeNode copy = page.Clone() as TreeNode;
                newDoc.Nodes.Add(copy);
            }
            //remove documents from old document
            foreach(TreeNode page in nodesFound )
            {
                page.Remove();
            }
            // The new document is appended after all existing documents, not directly after the
            // one that was split.
            treeView1.Nodes[0].Nodes.Add(newDoc);
            newDoc.ExpandAll();
        }

        private void mnuDeleteFullDocument_Click(object sender, System.EventArgs e)
        {
            DialogResult result = MessageBox.Show(
                "Are you sure you want to remove this document?","Document",
                MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
            if( result == DialogResult.Yes )
            {
                //delete all pages from this document                                
                bool clean = false;
                // The popup enables this item only for nodes whose text starts with "Document".
                TreeNode node = treeView1.SelectedNode;
                // The selection moves to a neighbouring document before the removal. Page files of
                // the removed document stay in the cache, but Save only reads pages still in the
                // tree.
                if( treeView1.SelectedNode.PrevNode != null )
                {
                    // A previous document is preferred; otherwise the next one is selected.
                    treeView1.SelectedNode = treeView1.SelectedNode.PrevNode;
                }
                else if( treeView1.SelectedNode.NextNode != null )
                {
                    treeView1.SelectedNode = treeView1.SelectedNode.NextNode;
                }
                else
                {
                    //no pages remaining or documents remaining.
                    clean = true;
                }
                node.Remove();                             
                // With a document node selected the label reads "Page 0 of N", where N counts the
                // pages still in the tree.
                lblPageNo.Text = GetPageNo(treeView1.SelectedNode);
                this.picImagXpress1.FileName = "";
                this.picImagXpress1.Refresh();
                // With no document left, the whole view is reset as if Start Over had been chosen.
                if( clean )
                {
                    // Calling the Start Over handler runs CleanUp, emptying the cache and
                    // resetting the toolbar.
                    this.mnuStartOver_Click(this,new EventArgs());
                }
            }
        }
    }
}
