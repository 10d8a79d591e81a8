/*
 * Runs the whole multi-file FTP download from one Windows Forms window. At load, saved settings
 * fill the controls and replay the compression and protocol menu choices; every text edit
 * re-checks whether Get Files can be enabled. Get Files copies the fields onto the FTP component,
 * locks the interface and runs one blocking Get of the wildcard into the local folder. During that
 * call, the component's Preview, Progress, Trace and certificate events call back into this form
 * to confirm files, update the bars and log, write the traffic file, and accept or reject the
 * server certificate. The result array is then summarized in the log, and on closing any transfer
 * is aborted before the settings are saved.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;

namespace MGet
{
	/// <summary>
	/// PowerTCP MGET (FTP) Demonstration
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
        #region Member Variables

		/// <summary>
		/// This application's name
		/// </summary>
		private const string APP_NAME = "PowerTCP MGET Demo";

		/// <summary>
		/// Set when the user cancels the confirmation of the remaining files
		/// </summary>
		private bool m_Cancel = false;

        #endregion

        #region Form Controls

        internal System.Windows.Forms.CheckBox chkRestart;
		internal System.Windows.Forms.TextBox txtLog;
        internal System.Windows.Forms.CheckBox chkRecursive;
        internal System.Windows.Forms.CheckBox chkPassive;
		internal System.Windows.Forms.TextBox txtLocalRoot;
        internal System.Windows.Forms.TextBox txtWildcard;
        internal System.Windows.Forms.Button cmdAbort;
		internal System.Windows.Forms.Button cmdGet;
		internal System.Windows.Forms.Label lblTotalProgress;
		internal System.Windows.Forms.Label lblCurrentFile;
        internal System.Windows.Forms.ProgressBar ProgressCurrent;
        internal System.Windows.Forms.ProgressBar ProgressTotal;
        internal System.Windows.Forms.GroupBox gbFTPServer;
        internal System.Windows.Forms.Label lblPort;
        internal System.Windows.Forms.TextBox txtPort;
        internal System.Windows.Forms.Label lblPass;
        internal System.Windows.Forms.TextBox txtPass;
        internal System.Windows.Forms.Label lblUser;
        internal System.Windows.Forms.TextBox txtUser;
        internal System.Windows.Forms.Label lblHost;
        internal System.Windows.Forms.TextBox txtHost;
		private System.Windows.Forms.MainMenu mainMenu;
		private System.Windows.Forms.MenuItem menuFile;
		private System.Windows.Forms.MenuItem menuHelp;
		private System.Windows.Forms.MenuItem menuAbout;
		private System.Windows.Forms.MenuItem menuFileExit;
        /// <summary>
        /// FTP component. InitializeComponent sets its SynchronizingObject to this form, so its
        /// events run on the UI thread and can touch controls directly.
        /// </summary>
        private Dart.PowerTCP.Ftp.Ftp ftp1;
        private System.Windows.Forms.MenuItem menuProtocolNone;
        private System.Windows.Forms.MenuItem menuProtocolImplicit;
        private System.Windows.Forms.MenuItem menuProtocolExplicit;
        private System.Windows.Forms.MenuItem menuClientCertSelect;
        private System.Windows.Forms.MenuItem menuClientCertRemove;
		internal System.Windows.Forms.Label lblLocalDirectory;
		internal System.Windows.Forms.Label lblRemoteFiles;
        private System.Windows.Forms.MenuItem menuIgnoreCA;
        private System.Windows.Forms.MenuItem menuIgnoreName;
        private System.Windows.Forms.MenuItem menuIgnoreDate;
        private System.Windows.Forms.MenuItem menuProtocol;
        private System.Windows.Forms.MenuItem menuServerCert;
        private System.Windows.Forms.MenuItem menuClientCert;
		private System.Windows.Forms.CheckBox chkSynchronize;
		private System.Windows.Forms.CheckBox chkConfirm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem menuCompression;
        private System.Windows.Forms.MenuItem menuArchiveCompression;
        private System.Windows.Forms.MenuItem menuOptions;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.Windows.Forms.Button cmdSelectDir;
        private System.Windows.Forms.MenuItem menuNoCompression;
        private System.Windows.Forms.MenuItem menuFullCompression;
        private System.Windows.Forms.MenuItem menuLogToFile;
        private System.Windows.Forms.PictureBox pbBackground;
        private System.Windows.Forms.PictureBox pictureBox1;

        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// InitializeComponent must run before anything else because every handler below assumes
        /// the controls and the FTP component already exist.
        /// </summary>
        public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only a managed dispose releases the container, which also owns the FTP component
			// created with this.components.
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
            this.chkRestart = new System.Windows.Forms.CheckBox();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.chkRecursive = new System.Windows.Forms.CheckBox();
            this.chkPassive = new System.Windows.Forms.CheckBox();
            this.txtLocalRoot = new System.Windows.Forms.TextBox();
            this.lblLocalDirectory = new System.Windows.Forms.Label();
            this.txtWildcard = new System.Windows.Forms.TextBox();
            this.lblRemoteFiles = new System.Windows.Forms.Label();
            this.cmdAbort = new System.Windows.Forms.Button();
            this.cmdGet = new System.Windows.Forms.Button();
            this.lblTotalProgress = new System.Windows.Forms.Label();
            this.lblCurrentFile = new System.Windows.Forms.Label();
            this.ProgressCurrent = new System.Windows.Forms.ProgressBar();
            this.ProgressTotal = new System.Windows.Forms.ProgressBar();
            this.gbFTPServer = new System.Windows.Forms.GroupBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.lblPass = new System.Windows.Forms.Label();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.lblUser = new System.Windows.Forms.Label();
            this.txtUser = new System.Windows.Forms.TextBox();
            this.lblHost = new System.Windows.Forms.Label();
            this.txtHost = new System.Windows.Forms.TextBox();
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuFileExit = new System.Windows.Forms.MenuItem();
            this.menuOptions = new System.Windows.Forms.MenuItem();
            this.menuCompression = new System.Windows.Forms.MenuItem();
            this.menuNoCompression = new System.Windows.Forms.MenuItem();
            this.menuArchiveCompression = new System.Windows.Forms.MenuItem();
            this.menuFullCompression = new System.Windows.Forms.MenuItem();
            this.menuProtocol = new System.Windows.Forms.MenuItem();
            this.menuProtocolNone = new System.Windows.Forms.MenuItem();
            this.menuProtocolExplicit = new System.Windows.Forms.MenuItem();
            this.menuProtocolImplicit = new System.Windows.Forms.MenuItem();
            this.menuServerCert = new System.Windows.Forms.MenuItem();
            this.menuIgnoreCA = new System.Windows.Forms.MenuItem();
            this.menuIgnoreName = new System.Windows.Forms.MenuItem();
            this.menuIgnoreDate = new System.Windows.Forms.MenuItem();
            this.menuClientCert = new System.Windows.Forms.MenuItem();
            this.menuClientCertSelect = new System.Windows.Forms.MenuItem();
            this.menuClientCertRemove = new System.Windows.Forms.MenuItem();
            this.menuLogToFile = new System.Windows.Forms.MenuItem();
            this.menuHelp = new System.Windows.Forms.MenuItem();
            this.menuAbout = new System.Windows.Forms.MenuItem();
            this.chkSynchronize = new System.Windows.Forms.CheckBox();
            this.chkConfirm = new System.Windows.Forms.CheckBox();
            this.ftp1 = new Dart.PowerTCP.Ftp.Ftp(this.components);
            this.cmdSelectDir = new System.Windows.Forms.Button();
            this.pbBackground = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.gbFTPServer.SuspendLayout();
            this.SuspendLayout();
            // 
            // chkRestart
            // 
            this.chkRestart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkRestart.Location = new System.Drawing.Point(472, 126);
            this.chkRestart.Name = "chkRestart";
            this.chkRestart.Size = new System.Drawing.Size(64, 24);
            this.chkRestart.TabIndex = 7;
            this.chkRestart.Text = "Restart";
            // 
            // txtLog
            // 
            this.txtLog.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLog.Location = new System.Drawing.Point(2, 344);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtLog.Size = new System.Drawing.Size(572, 192);
            this.txtLog.TabIndex = 56;
            this.txtLog.TabStop = false;
            this.txtLog.Text = "";
            this.txtLog.WordWrap = false;
            // 
            // chkRecursive
            // 
            this.chkRecursive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkRecursive.Location = new System.Drawing.Point(472, 90);
            this.chkRecursive.Name = "chkRecursive";
            this.chkRecursive.Size = new System.Drawing.Size(80, 24);
            this.chkRecursive.TabIndex = 5;
            this.chkRecursive.Text = "Recursive";
            // 
            // chkPassive
            // 
            this.chkPassive.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkPassive.Location = new System.Drawing.Point(472, 72);
            this.chkPassive.Name = "chkPassive";
            this.chkPassive.Size = new System.Drawing.Size(56, 24);
            this.chkPassive.TabIndex = 4;
            this.chkPassive.Text = "PASV";
            // 
            // txtLocalRoot
            // 
            this.txtLocalRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtLocalRoot.Location = new System.Drawing.Point(8, 184);
            this.txtLocalRoot.Name = "txtLocalRoot";
            this.txtLocalRoot.Size = new System.Drawing.Size(456, 20);
            this.txtLocalRoot.TabIndex = 9;
            this.txtLocalRoot.Text = "";
            this.txtLocalRoot.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // lblLocalDirectory
            // 
            this.lblLocalDirectory.AutoSize = true;
            this.lblLocalDirectory.Location = new System.Drawing.Point(8, 168);
            this.lblLocalDirectory.Name = "lblLocalDirectory";
            this.lblLocalDirectory.Size = new System.Drawing.Size(83, 16);
            this.lblLocalDirectory.TabIndex = 55;
            this.lblLocalDirectory.Text = "Local Directory:";
            // 
            // txtWildcard
            // 
            this.txtWildcard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWildcard.Location = new System.Drawing.Point(8, 232);
            this.txtWildcard.Name = "txtWildcard";
            this.txtWildcard.Size = new System.Drawing.Size(456, 20);
            this.txtWildcard.TabIndex = 11;
            this.txtWildcard.Text = "*";
            this.txtWildcard.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // lblRemoteFiles
            // 
            this.lblRemoteFiles.AutoSize = true;
            this.lblRemoteFiles.Location = new System.Drawing.Point(8, 216);
            this.lblRemoteFiles.Name = "lblRemoteFiles";
            this.lblRemoteFiles.Size = new System.Drawing.Size(74, 16);
            this.lblRemoteFiles.TabIndex = 54;
            this.lblRemoteFiles.Text = "Remote Files:";
            // 
            // cmdAbort
            // 
            this.cmdAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAbort.Location = new System.Drawing.Point(472, 296);
            this.cmdAbort.Name = "cmdAbort";
            this.cmdAbort.Size = new System.Drawing.Size(96, 24);
            this.cmdAbort.TabIndex = 13;
            this.cmdAbort.Text = "Abort";
            this.cmdAbort.Click += new System.EventHandler(this.cmdAbort_Click);
            // 
            // cmdGet
            // 
            this.cmdGet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdGet.Enabled = false;
            this.cmdGet.Location = new System.Drawing.Point(472, 230);
            this.cmdGet.Name = "cmdGet";
            this.cmdGet.Size = new System.Drawing.Size(96, 24);
            this.cmdGet.TabIndex = 12;
            this.cmdGet.Text = "Get Files";
            this.cmdGet.Click += new System.EventHandler(this.cmdGet_Click);
            // 
            // lblTotalProgress
            // 
            this.lblTotalProgress.AutoSize = true;
            this.lblTotalProgress.Location = new System.Drawing.Point(8, 304);
            this.lblTotalProgress.Name = "lblTotalProgress";
            this.lblTotalProgress.Size = new System.Drawing.Size(78, 16);
            this.lblTotalProgress.TabIndex = 53;
            this.lblTotalProgress.Text = "Total Progress";
            // 
            // lblCurrentFile
            // 
            this.lblCurrentFile.AutoSize = true;
            this.lblCurrentFile.Location = new System.Drawing.Point(8, 264);
            this.lblCurrentFile.Name = "lblCurrentFile";
            this.lblCurrentFile.Size = new System.Drawing.Size(112, 16);
            this.lblCurrentFile.TabIndex = 52;
            this.lblCurrentFile.Text = "Current File Progress";
            // 
            // ProgressCurrent
            // 
            this.ProgressCurrent.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressCurrent.Location = new System.Drawing.Point(8, 280);
            this.ProgressCurrent.Name = "ProgressCurrent";
            this.ProgressCurrent.Size = new System.Drawing.Size(456, 16);
            this.ProgressCurrent.TabIndex = 51;
            // 
            // ProgressTotal
            // 
            this.ProgressTotal.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ProgressTotal.Location = new System.Drawing.Point(8, 320);
            this.ProgressTotal.Name = "ProgressTotal";
            this.ProgressTotal.Size = new System.Drawing.Size(456, 16);
            this.ProgressTotal.TabIndex = 50;
            // 
            // gbFTPServer
            // 
            this.gbFTPServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gbFTPServer.Controls.Add(this.lblPort);
            this.gbFTPServer.Controls.Add(this.txtPort);
            this.gbFTPServer.Controls.Add(this.lblPass);
            this.gbFTPServer.Controls.Add(this.txtPass);
            this.gbFTPServer.Controls.Add(this.lblUser);
            this.gbFTPServer.Controls.Add(this.txtUser);
            this.gbFTPServer.Controls.Add(this.lblHost);
            this.gbFTPServer.Controls.Add(this.txtHost);
            this.gbFTPServer.Location = new System.Drawing.Point(8, 72);
            this.gbFTPServer.Name = "gbFTPServer";
            this.gbFTPServer.Size = new System.Drawing.Size(456, 88);
            this.gbFTPServer.TabIndex = 1;
            this.gbFTPServer.TabStop = false;
            this.gbFTPServer.Text = "FTP Server";
            // 
            // lblPort
            // 
            this.lblPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(368, 26);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(28, 16);
            this.lblPort.TabIndex = 22;
            this.lblPort.Text = "Port:";
            // 
            // txtPort
            // 
            this.txtPort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPort.Location = new System.Drawing.Point(400, 24);
            this.txtPort.MaxLength = 5;
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(40, 20);
            this.txtPort.TabIndex = 1;
            this.txtPort.Text = "";
            this.txtPort.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // lblPass
            // 
            this.lblPass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPass.AutoSize = true;
            this.lblPass.Location = new System.Drawing.Point(228, 58);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new System.Drawing.Size(57, 16);
            this.lblPass.TabIndex = 18;
            this.lblPass.Text = "Password:";
            // 
            // txtPass
            // 
            this.txtPass.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtPass.Location = new System.Drawing.Point(288, 56);
            this.txtPass.Name = "txtPass";
            this.txtPass.PasswordChar = '*';
            this.txtPass.Size = new System.Drawing.Size(152, 20);
            this.txtPass.TabIndex = 3;
            this.txtPass.Text = "";
            this.txtPass.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // lblUser
            // 
            this.lblUser.AutoSize = true;
            this.lblUser.Location = new System.Drawing.Point(16, 58);
            this.lblUser.Name = "lblUser";
            this.lblUser.Size = new System.Drawing.Size(31, 16);
            this.lblUser.TabIndex = 14;
            this.lblUser.Text = "User:";
            // 
            // txtUser
            // 
            this.txtUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtUser.Location = new System.Drawing.Point(48, 56);
            this.txtUser.Name = "txtUser";
            this.txtUser.Size = new System.Drawing.Size(152, 20);
            this.txtUser.TabIndex = 2;
            this.txtUser.Text = "";
            this.txtUser.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // lblHost
            // 
            this.lblHost.AutoSize = true;
            this.lblHost.Location = new System.Drawing.Point(16, 26);
            this.lblHost.Name = "lblHost";
            this.lblHost.Size = new System.Drawing.Size(31, 16);
            this.lblHost.TabIndex = 10;
            this.lblHost.Text = "Host:";
            // 
            // txtHost
            // 
            this.txtHost.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtHost.Location = new System.Drawing.Point(48, 24);
            this.txtHost.Name = "txtHost";
            this.txtHost.Size = new System.Drawing.Size(296, 20);
            this.txtHost.TabIndex = 0;
            this.txtHost.Text = "";
            this.txtHost.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFile,
            this.menuOptions,
            this.menuHelp});
            // 
            // menuFile
            // 
            this.menuFile.Index = 0;
            this.menuFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuFileExit});
            this.menuFile.Text = "&File";
            // 
            // menuFileExit
            // 
            this.menuFileExit.Index = 0;
            this.menuFileExit.Text = "E&xit";
            this.menuFileExit.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuOptions
            // 
            this.menuOptions.Index = 1;
            this.menuOptions.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuCompression,
            this.menuProtocol,
            this.menuServerCert,
            this.menuClientCert,
            this.menuLogToFile});
            this.menuOptions.Text = "&Options";
            // 
            // menuCompression
            // 
            this.menuCompression.Index = 0;
            this.menuCompression.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuNoCompression,
            this.menuArchiveCompression,
            this.menuFullCompression});
            this.menuCompression.Text = "C&ompression Options";
            // 
            // menuNoCompression
            // 
            this.menuNoCompression.Checked = true;
            this.menuNoCompression.Index = 0;
            this.menuNoCompression.Text = "&None";
            this.menuNoCompression.Click += new System.EventHandler(this.menuNoCompression_Click);
            // 
            // menuArchiveCompression
            // 
            this.menuArchiveCompression.Index = 1;
            this.menuArchiveCompression.Text = "&Archive";
            this.menuArchiveCompression.Click += new System.EventHandler(this.menuArchiveCompression_Click);
            // 
            // menuFullCompression
            // 
            this.menuFullCompression.Index = 2;
            this.menuFullCompression.Text = "&Full";
            this.menuFullCompression.Click += new System.EventHandler(this.menuFullCompression_Click);
            // 
            // menuProtocol
            // 
            this.menuProtocol.Index = 1;
            this.menuProtocol.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuProtocolNone,
            this.menuProtocolExplicit,
            this.menuProtocolImplicit});
            this.menuProtocol.Text = "Security &Protocol";
            // 
            // menuProtocolNone
            // 
            this.menuProtocolNone.Checked = true;
            this.menuProtocolNone.Index = 0;
            this.menuProtocolNone.Text = "&None";
            this.menuProtocolNone.Click += new System.EventHandler(this.menuProtocolNone_Click);
            // 
            // menuProtocolExplicit
            // 
            this.menuProtocolExplicit.Index = 1;
            this.menuProtocolExplicit.Text = "&Explicit";
            this.menuProtocolExplicit.Click += new System.EventHandler(this.menuProtocolExplicit_Click);
            // 
            // menuProtocolImplicit
            // 
            this.menuProtocolImplicit.Index = 2;
            this.menuProtocolImplicit.Text = "&Implicit";
            this.menuProtocolImplicit.Click += new System.EventHandler(this.menuProtocolImplicit_Click);
            // 
            // menuServerCert
            // 
            this.menuServerCert.Index = 2;
            this.menuServerCert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuIgnoreCA,
            this.menuIgnoreName,
            this.menuIgnoreDate});
            this.menuServerCert.Text = "&Server Certificate";
            // 
            // menuIgnoreCA
            // 
            this.menuIgnoreCA.Index = 0;
            this.menuIgnoreCA.Text = "Ignore &Untrusted CA";
            this.menuIgnoreCA.Click += new System.EventHandler(this.menuIgnoreCA_Click);
            // 
            // menuIgnoreName
            // 
            this.menuIgnoreName.Index = 1;
            this.menuIgnoreName.Text = "Ignore Invalid &Name";
            this.menuIgnoreName.Click += new System.EventHandler(this.menuIgnoreName_Click);
            // 
            // menuIgnoreDate
            // 
            this.menuIgnoreDate.Index = 2;
            this.menuIgnoreDate.Text = "Ignore Invalid &Date";
            this.menuIgnoreDate.Click += new System.EventHandler(this.menuIgnoreDate_Click);
            // 
            // menuClientCert
            // 
            this.menuClientCert.Index = 3;
            this.menuClientCert.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuClientCertSelect,
            this.menuClientCertRemove});
            this.menuClientCert.Text = "&Client Certificate";
            // 
            // menuClientCertSelect
            // 
            this.menuClientCertSelect.Index = 0;
            this.menuClientCertSelect.Text = "&Select";
            this.menuClientCertSelect.Click += new System.EventHandler(this.menuClientCertSelect_Click);
            // 
            // menuClientCertRemove
            // 
            this.menuClientCertRemove.Enabled = false;
            this.menuClientCertRemove.Index = 1;
            this.menuClientCertRemove.Text = "&Remove";
            this.menuClientCertRemove.Click += new System.EventHandler(this.menuClientCertRemove_Click);
            // 
            // menuLogToFile
            // 
            this.menuLogToFile.Index = 4;
            this.menuLogToFile.Text = "&Log to File";
            this.menuLogToFile.Click += new System.EventHandler(this.menuLogToFile_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.Index = 2;
            this.menuHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuAbout});
            this.menuHelp.Text = "&Help";
            // 
            // menuAbout
            // 
            this.menuAbout.Index = 0;
            this.menuAbout.Text = "&About ...";
            this.menuAbout.Click += new System.EventHandler(this.menuAbout_Click);
            // 
            // chkSynchronize
            // 
            this.chkSynchronize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkSynchronize.Location = new System.Drawing.Point(472, 108);
            this.chkSynchronize.Name = "chkSynchronize";
            this.chkSynchronize.Size = new System.Drawing.Size(88, 24);
            this.chkSynchronize.TabIndex = 6;
            this.chkSynchronize.Text = "Synchronize";
            this.chkSynchronize.CheckedChanged += new System.EventHandler(this.chkSynchronize_CheckedChanged);
            // 
            // chkConfirm
            // 
            this.chkConfirm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkConfirm.Location = new System.Drawing.Point(472, 144);
            this.chkConfirm.Name = "chkConfirm";
            this.chkConfirm.Size = new System.Drawing.Size(64, 24);
            this.chkConfirm.TabIndex = 8;
            this.chkConfirm.Text = "Confirm";
            // 
            // ftp1
            // 
            this.ftp1.ClientDataPort = "";
            this.ftp1.Connection.DoEvents = false;
            this.ftp1.Connection.SynchronizingObject = this;
            this.ftp1.Editor = this.ftp1;
            this.ftp1.Password = "";
            this.ftp1.Server = "";
            this.ftp1.SynchronizingObject = this;
            this.ftp1.Username = "";
            this.ftp1.Preview += new Dart.PowerTCP.Ftp.PreviewEventHandler(this.ftp1_Preview);
            this.ftp1.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(this.ftp1_Progress);
            this.ftp1.CertificateReceived += new Dart.PowerTCP.Ftp.CertificateReceivedEventHandler(this.ftp1_CertificateReceived);
            this.ftp1.ConnectedChanged += new System.EventHandler(this.ftp1_ConnectedChanged);
            this.ftp1.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(this.ftp1_Trace);
            this.ftp1.CertificateRequested += new System.EventHandler(this.ftp1_CertificateRequested);
            // 
            // cmdSelectDir
            // 
            this.cmdSelectDir.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSelectDir.Location = new System.Drawing.Point(472, 183);
            this.cmdSelectDir.Name = "cmdSelectDir";
            this.cmdSelectDir.Size = new System.Drawing.Size(96, 23);
            this.cmdSelectDir.TabIndex = 10;
            this.cmdSelectDir.Text = "Select Folder ...";
            this.cmdSelectDir.Click += new System.EventHandler(this.cmdSelectDir_Click);
            // 
            // pbBackground
            // 
            this.pbBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pbBackground.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbBackground.BackgroundImage")));
            this.pbBackground.Location = new System.Drawing.Point(0, 0);
            this.pbBackground.Name = "pbBackground";
            this.pbBackground.Size = new System.Drawing.Size(576, 60);
            this.pbBackground.TabIndex = 57;
            this.pbBackground.TabStop = false;
            this.pbBackground.Click += new System.EventHandler(this.AllMouse_Click);
            this.pbBackground.MouseEnter += new System.EventHandler(this.AllMouse_MouseEnter);
            this.pbBackground.Paint += new System.Windows.Forms.PaintEventHandler(this.pbBackground_Paint);
            this.pbBackground.MouseLeave += new System.EventHandler(this.AllMouse_MouseLeave);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(352, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(225, 60);
            this.pictureBox1.TabIndex = 58;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.AllMouse_Click);
            this.pictureBox1.MouseEnter += new System.EventHandler(this.AllMouse_MouseEnter);
            this.pictureBox1.MouseLeave += new System.EventHandler(this.AllMouse_MouseLeave);
            // 
            // frmMain
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(576, 547);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.pbBackground);
            this.Controls.Add(this.ProgressTotal);
            this.Controls.Add(this.ProgressCurrent);
            this.Controls.Add(this.cmdSelectDir);
            this.Controls.Add(this.chkConfirm);
            this.Controls.Add(this.chkSynchronize);
            this.Controls.Add(this.chkRestart);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.txtLocalRoot);
            this.Controls.Add(this.txtWildcard);
            this.Controls.Add(this.chkRecursive);
            this.Controls.Add(this.chkPassive);
            this.Controls.Add(this.lblLocalDirectory);
            this.Controls.Add(this.lblRemoteFiles);
            this.Controls.Add(this.cmdAbort);
            this.Controls.Add(this.cmdGet);
            this.Controls.Add(this.lblTotalProgress);
            this.Controls.Add(this.lblCurrentFile);
            this.Controls.Add(this.gbFTPServer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(584, 581);
            this.Name = "frmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "MGet Sample";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.gbFTPServer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		#region Event Handlers

        /// <summary>
        /// A single-threaded apartment is required for the folder browser and the other modal
        /// dialogs this form opens.
        /// </summary>
        [STAThread]
		static void Main() 
		{
			Application.Run(new frmMain());
		}

		/// <summary>
		/// clearLog runs before getSettings, and getSettings sets the text boxes, which fires
		/// txtFields_TextChanged and enables Get Files when the restored values are complete.
		/// </summary>
		private void frmMain_Load(object sender, System.EventArgs e)
		{
			clearLog();
			getSettings();

			//Set title at run-time
			this.Text = APP_NAME;
		}

		/// <summary>
		/// The connection is aborted before saving, so closing during a transfer doesn't leave the
		/// Get call running against a disposed form.
		/// </summary>
		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			ftp1.Abort();
			saveSettings();
		}

		/// <summary>
		/// Get Files starts disabled and follows checkSettings on every edit of the five watched
		/// text boxes.
		/// </summary>
		private void txtFields_TextChanged(object sender, System.EventArgs e)
		{
			cmdGet.Enabled = checkSettings();
		}
		private void cmdGet_Click(object sender, System.EventArgs e)
		{
			// Declining the overwrite prompt returns before any property or interface state has
			// changed.
			if (!checkLocalRoot())
				return;
            
			enableInterface(false);
			
			this.Text = APP_NAME + " [ Connecting ... ]";
			try 
			{
				// setProperties must come before the Get call, because Get reads the server,
				// credentials, port, passive and restart values from the component.
				setProperties();
				// The confirm-cancel flag is reset here so a Cancel in a previous run's Preview
				// prompt doesn't skip every file of this one.
				m_Cancel = false;
                clearLog();
                addLog("Connecting ...");
				// A blocking call that connects, lists and downloads. The wildcard text is split
				// by the helpers into a remote path and a file-name pattern, and the last two
				// arguments select recursion and synchronizing.
				Dart.PowerTCP.Ftp.FtpFile[] results = ftp1.Get( 
					DartSampleUtils.GetPath(txtWildcard.Text), 
                    DartSampleUtils.GetFilename(txtWildcard.Text),
					txtLocalRoot.Text,
					chkRecursive.Checked,
					chkSynchronize.Checked
					);

				showResults(results);
				// Close is used only after a normal return, while the catch below uses Abort, so a
				// failed session is dropped rather than closed politely.
				ftp1.Close();
            addLog("Process complete.");
			} 
			catch (Exception ex) 
			{
                addLog("ERROR: " + ex.Message);
				ftp1.Abort();
			}

			// Runs on success and failure alike, so the controls are always unlocked and the
			// progress display reset.
			enableInterface(true);
		}

		private void cmdAbort_Click(object sender, System.EventArgs e)
		{
			// Reachable only while Get is running, since enableInterface(false) is the only place
			// Abort is enabled. It stops the transfer, and Get then returns with Aborted file
			// entries.
			ftp1.AbortTransfer();
		}

		private void cmdSelectDir_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog Browse = new FolderBrowserDialog();
			Browse.RootFolder = System.Environment.SpecialFolder.Desktop;
			Browse.Description = "Please Select a Directory to save to...";
			if (Browse.ShowDialog() == DialogResult.OK)
			{
				txtLocalRoot.Text = Browse.SelectedPath;
			}
			Browse.Dispose();
		}

		/// <summary>
		/// Synchronize and Restart exclude each other: checking Synchronize clears and disables
		/// Restart, and unchecking only re-enables it without restoring its old state.
		/// </summary>
		private void chkSynchronize_CheckedChanged(object sender, System.EventArgs e)
		{
			chkRestart.Enabled = !chkSynchronize.Checked;
			if (chkSynchronize.Checked == true)
				chkRestart.Checked = false;
		}

		private void ftp1_Progress(object sender, Dart.PowerTCP.Ftp.FtpProgressEventArgs e)
		{
            try 
            {
                // The bars are touched only when the file length is known, because a zero Maximum
                // would break the Value assignments. Example: Length 2000 and Position 500 put the
                // current bar at 500 of 2000.
                if (e.Length > 0)
                {
                    ProgressCurrent.Maximum = Convert.ToInt32(e.Length);
                    ProgressCurrent.Value = Convert.ToInt32(e.Position);

                    // The total bar counts files, not bytes. Example: CurrentFile 3 of TotalFiles
                    // 4 shows three quarters.
                    ProgressTotal.Maximum = Convert.ToInt32(e.TotalFiles);
                    ProgressTotal.Value = Convert.ToInt32(e.CurrentFile);
                }
			
                //After the current file has been downloaded, don't continue to update
                //the progress bars since the Length = 0 - causing an exception
                if (e.Status == Dart.PowerTCP.Ftp.FtpFileStatus.FinishedTransfer)
                {
                    lblCurrentFile.Text = e.FileName + " downloaded";
                    addLog(e.FileName + " downloaded.");

                    // The "###" format writes no digits for zero, so a zero percentage shows as
                    // just "%". Example: 3 of 4 files gives "75% of total files downloaded."
                    lblTotalProgress.Text = 
                        DartSampleUtils.GetPercentage(e.CurrentFile, e.TotalFiles).ToString("###") + "% of total files downloaded.";
                }
                else                
                {
                    // The current-file percentage is computed from the bar's own Value and
                    // Maximum, so it reflects the last update that passed the length check above.
                    lblCurrentFile.Text =
                        DartSampleUtils.GetPercentage(ProgressCurrent.Value, ProgressCurrent.Maximum).ToString("###") + 
                        "% of " + 
                        e.FileName + 
                        " at " + 
                        DartSampleUtils.GetTransferRate(e.TransferRate);
                }

                return;
            } 
            catch (Exception exc)
            {
                // Exceptions are logged instead of rethrown, so a display problem never interrupts
                // the transfer that raised the event.
                addLog("ERROR IN PROGRESS EVENT: " + exc.Message);
            }
		}

		/// <summary>
		/// The title is rebuilt from APP_NAME each time, so connect and disconnect never stack
		/// bracketed suffixes.
		/// </summary>
		private void ftp1_ConnectedChanged(object sender, System.EventArgs e)
		{
			this.Text = APP_NAME;

			if (ftp1.Connected)
			{
				this.Text += " [ Connected to ";
				this.Text += ftp1.Connection.RemoteEndPoint.Address.ToString();
				this.Text += " ]";

                addLog("Connected to " + ftp1.Connection.RemoteEndPoint.Address.ToString());
			}
            else
                addLog("Connection closed");
        }

        private void ftp1_Trace(object sender, Dart.PowerTCP.Ftp.SegmentEventArgs e)
        {
            //If not logging to a file, return
            if (!menuLogToFile.Checked)
                return;

            string strTraffic;

            // Each segment starts on a new line, with an arrow marking direction: "--->" for sent
            // and "<---" for received.
            if (e.Segment.Sent)
                strTraffic = "\r\n---> ";
            else
                strTraffic = "\r\n<--- ";

            string strSegment = e.Segment.ToString();
            //Keep the password out of the log file
            if (e.Segment.Sent && strSegment.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
                strSegment = "PASS ********";
            strTraffic += strSegment;

            // The file next to the executable is opened in append mode and closed for every
            // segment, so entries from earlier runs stay and nothing is held open between events.
            FileStream objLog = new FileStream(Application.StartupPath + "\\StreamPut.log", FileMode.Append, FileAccess.Write);
            byte[] data = Encoding.Default.GetBytes(strTraffic);
            objLog.Write(data, 0, data.Length);
            objLog.Close();
            return;
        }

		private void ftp1_Preview(object sender, Dart.PowerTCP.Ftp.PreviewEventArgs e)
		{
			// With Confirm unchecked, every file proceeds, since e.Cancel is left untouched.
			if (!chkConfirm.Checked)
				return;

			if (m_Cancel == false)
			{
				// Yes downloads the file, No skips only this file, and Cancel skips this file and
				// sets m_Cancel so the else branch skips every later file without asking.
				DialogResult result = MessageBox.Show("Confirm download: " + e.FileName + "?", 
					APP_NAME, MessageBoxButtons.YesNoCancel);

				if (result != DialogResult.Yes)
					e.Cancel = true;
				if (result == DialogResult.Cancel)
				{
					m_Cancel = true;
					return;
				}
			}
			else
			{
				e.Cancel = true;
			}
		}

		private void ftp1_CertificateReceived(object sender, Dart.PowerTCP.Ftp.CertificateReceivedEventArgs e)
		{
			string text = "The server could not be validated for the following reason(s):";
			// Acceptance starts as true, and each failed check not waived by its Ignore menu item
			// turns it off and adds a reason line. Example: an untrusted CA with Ignore Untrusted
			// CA checked adds nothing.
			e.Accept = true;

			if (!e.TrustedRoot && !menuIgnoreCA.Checked)
			{
				text += "\r\n    -The certificate CA was not trusted";
				e.Accept = false;
			}

			if (!e.ValidName && !menuIgnoreName.Checked)
			{
				text += "\r\n    -The certificate name was invalid";
				e.Accept = false;
			}

			if (!e.ValidDate && !menuIgnoreDate.Checked)
			{
				text += "\r\n    -The certificate date was invalid";
				e.Accept = false;
			}

			// Only when some check fails is the user asked, and Yes accepts the certificate
			// anyway.
			if (!e.Accept)
			{
                text += "\r\n\r\nDo you wish to override the security check?";
				if (MessageBox.Show(text, "Security Alert: Server could not be validated", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					e.Accept = true;
				}
			}
		}

		// Server is looking for a client certificate
		private void ftp1_CertificateRequested(object sender, System.EventArgs e)
		{
			// The prompt appears only when no client certificate is set. PerformClick runs the
			// select handler synchronously, so any chosen certificate is in place when this
			// handler returns.
			if (ftp1.Connection.Certificate == null)
			{
				MessageBox.Show("The server is requesting a client certificate.\r\nPress OK to select one.",
					"Client Authentication",
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);

				menuClientCertSelect.PerformClick();
			}
		}

		private void AllMouse_Click(object sender, System.EventArgs e)
		{
			System.Diagnostics.Process.Start("http://www.vendor.example/ptftpnet.aspx");
		}

		private void AllMouse_MouseEnter(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.Hand;
		}

		private void AllMouse_MouseLeave(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.Arrow;
		}

		private void pbBackground_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Font FormFont = new Font("Arial", 14, FontStyle.Bold);
			// Centers the text vertically in the banner. Example: a 60-pixel box and a 22-pixel
			// font height give yPos 30 - 11 = 19.
			int yPos = (pbBackground.Height / 2) - (FormFont.Height / 2);
			e.Graphics.DrawString(APP_NAME, FormFont, Brushes.Black, 10, yPos);
			FormFont.Dispose();
		}

		private void menuFileExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

        /// <summary>
        /// The three compression items act as radio buttons: each clears the other two before
        /// checking itself, and the checked index is what saveSettings stores.
        /// </summary>
        private void menuNoCompression_Click(object sender, System.EventArgs e)
        {
			menuArchiveCompression.Checked = menuFullCompression.Checked = false;
			chkRestart.Visible = chkRestart.Enabled = true;
            menuNoCompression.Checked = true;

            ftp1.Compression = Dart.PowerTCP.Ftp.Compression.None;
        }

        private void menuArchiveCompression_Click(object sender, System.EventArgs e)
        {
			menuNoCompression.Checked = menuFullCompression.Checked = false;
			// Archive compression clears and disables Restart, and the other two choices re-enable
			// it without restoring its checked state.
			chkRestart.Enabled = chkRestart.Checked = false;
            menuArchiveCompression.Checked = true;

            ftp1.Compression = Dart.PowerTCP.Ftp.Compression.Archive;
        }

        private void menuFullCompression_Click(object sender, System.EventArgs e)
        {
			menuArchiveCompression.Checked = menuNoCompression.Checked = false;
			chkRestart.Visible = chkRestart.Enabled = true;
            menuFullCompression.Checked = true;

            ftp1.Compression = Dart.PowerTCP.Ftp.Compression.Full;
        }

        /// <summary>
        /// The three protocol items behave as radio buttons too, and each overwrites the port: 21
        /// for none and explicit, 990 for implicit.
        /// </summary>
        private void menuProtocolNone_Click(object sender, System.EventArgs e)
        {
            menuProtocolImplicit.Checked = menuProtocolExplicit.Checked = false;
            menuProtocolNone.Checked = true;
            ftp1.Security = Dart.PowerTCP.Ftp.Security.None;
			txtPort.Text = "21";
		}

        private void menuProtocolExplicit_Click(object sender, System.EventArgs e)
        {
            menuProtocolNone.Checked = menuProtocolImplicit.Checked = false;
            menuProtocolExplicit.Checked = true;
            ftp1.Security = Dart.PowerTCP.Ftp.Security.ExplicitTls;
			txtPort.Text = "21";
		}

        private void menuProtocolImplicit_Click(object sender, System.EventArgs e)
        {
            menuProtocolNone.Checked = menuProtocolExplicit.Checked = false;
            menuProtocolImplicit.Checked = true;
            ftp1.Security = Dart.PowerTCP.Ftp.Security.ImplicitTls;
			txtPort.Text = "990";
		}

		private void menuIgnoreCA_Click(object sender, System.EventArgs e)
		{
			// The three Ignore items are independent toggles read only by
			// ftp1_CertificateReceived.
			menuIgnoreCA.Checked = !menuIgnoreCA.Checked;
		}

		private void menuIgnoreName_Click(object sender, System.EventArgs e)
		{
			menuIgnoreName.Checked = !menuIgnoreName.Checked;
		}

		private void menuIgnoreDate_Click(object sender, System.EventArgs e)
		{
			menuIgnoreDate.Checked = !menuIgnoreDate.Checked;
		}

		private void menuClientCertSelect_Click(object sender, System.EventArgs e)
		{
			CertificateListForm certificateList = new CertificateListForm();
			// Nothing changes if the dialog is dismissed without OK, so an earlier certificate and
			// the enabled Remove item stay as they were.
			if (certificateList.ShowDialog() == DialogResult.OK)
			{
				ftp1.Certificate = certificateList.SelectedCertificate;
				menuClientCert.Text = "&Client Certificate  [" + ftp1.Connection.Certificate.IssuerName + "]";
				menuClientCertRemove.Enabled = true;
			}
			certificateList.Dispose();
		}

		private void menuClientCertRemove_Click(object sender, System.EventArgs e)
		{
			ftp1.Connection.Certificate = null;
			menuClientCert.Text = "&Client Certificate";
			menuClientCertRemove.Enabled = false;
		}

        private void menuLogToFile_Click(object sender, System.EventArgs e)
        {
            menuLogToFile.Checked = !menuLogToFile.Checked;
        }

		private void menuAbout_Click(object sender, System.EventArgs e)
		{
			frmAbout dlg = new frmAbout(APP_NAME);
			dlg.ShowDialog();		
		}		

		#endregion

		#region Methods

        /// <summary>
        /// Iterate through the FtpFile class array and print its contents
        /// </summary>
		private void showResults(Dart.PowerTCP.Ftp.FtpFile[] results)
		{
			bool aborted = false;

            // An empty result array ends the report early, so the success count is never logged as
            // zero.
            if (results.GetLength(0) == 0)
			{
				addLog("No files were downloaded.");
				return;
			}

			// The count starts at the number of returned entries and drops once for each error,
			// cancellation or abort. Example: 5 entries with one error and one abort leave 3.
			long count = results.GetLength(0);

			foreach (Dart.PowerTCP.Ftp.FtpFile file in results)
			{
                if (file.Exception != null)
                {
                    addLog("File error (" + file.RemoteFileName + "): " + file.Exception.Message.Replace("\r\n", " "));
                    count--;
                }
                else if (file.Status == Dart.PowerTCP.Ftp.FtpFileStatus.Cancelled)
                {
                    addLog("Transfer of " + file.RemoteFileName + " was cancelled.");
                    count--;
                }
				else if (file.Status == Dart.PowerTCP.Ftp.FtpFileStatus.Aborted)
				{
					addLog("Transfer was aborted while retrieving " + file.RemoteFileName);
					aborted = true;
					count--;
				}
			}

			// The skipped figure is total minus count, so errors and cancellations are included.
			// In the example above it reports 2.
			if (aborted)
				addLog("Transfer aborted. " + (results.GetLength(0)-count).ToString() + " were skipped.");

			addLog("Successfully retrieved " + count.ToString() + " files.");
        }

        /// <summary>
        /// Enable/Disable Interface
        /// </summary>
		private void enableInterface(bool enabled)
		{
			// A single chained assignment locks or unlocks every input together, and Abort always
			// takes the opposite state. Restart stays off while Synchronize or Archive excludes it.
			cmdGet.Enabled = gbFTPServer.Enabled = txtWildcard.Enabled = txtLocalRoot.Enabled =
				chkPassive.Enabled = chkRecursive.Enabled = chkRestart.Enabled = chkSynchronize.Enabled = chkConfirm.Enabled
				= enabled;
			chkRestart.Enabled = enabled && !chkSynchronize.Checked && !menuArchiveCompression.Checked;
			cmdAbort.Enabled = !enabled;

			// Reset for next transfer
			if (enabled)
			{
				lblCurrentFile.Text = "Current File Progress";
				lblTotalProgress.Text = "Total Progress";
				ProgressTotal.Value = 0;
				ProgressCurrent.Value = 0;
			}
			else
			{
				// Before a run the current bar gets a nonzero Maximum, so resetting Value to 0 and
				// the first percentage read have a valid range.
				ProgressCurrent.Maximum = 100;
			}
		}

        /// <summary>
        /// Clears the Log Window
        /// </summary>
        private void clearLog()
        {
            txtLog.Clear();
        }

        /// <summary>
        /// Appends [Entry] to the Log Window
        /// </summary>
        /// <param name="Entry"></param>
        private void addLog(string Entry)
        {
            // A line break is added unless the entry already ends in one. Entries of zero or one
            // character get none, since the last-two-character check needs at least two.
            if (Entry.Length > 1 && Entry.Substring(Entry.Length - 2) != "\r\n")
                Entry += "\r\n";

            int MaxLogSize = 32767;

            //Check to see if window has been disposed of
            if (!txtLog.IsDisposed)
            {
                // When the new entry would push the log past 32767 characters, the whole log is
                // cleared first. Example: 32700 existing plus 100 new is 32800, so only the new
                // entry remains.
                if ((txtLog.Text.Length + Entry.Length) > MaxLogSize)                
                    txtLog.Text = "";                

                // The caret is moved to the end before appending, so new text always lands after
                // the existing log, whatever the user has selected.
                txtLog.SelectionStart = txtLog.Text.Length;
                txtLog.AppendText(Entry);
            }
        }

        /// <summary>
        /// Set Connection and Control Channel Properties
        /// </summary>
		private void setProperties()
		{
            ftp1.Username = txtUser.Text;
            ftp1.Password = txtPass.Text;
            ftp1.ServerPort = Convert.ToInt32(txtPort.Text);

            ftp1.Server = txtHost.Text;

			// Binary file type is forced for every run, so files are stored byte for byte.
			ftp1.FileType = Dart.PowerTCP.Ftp.FileType.Binary;
            ftp1.DoEvents = true;
			ftp1.Passive = chkPassive.Checked;
			ftp1.Restart = chkRestart.Checked;
            	
			ProgressTotal.Value = 0;
			ProgressCurrent.Value = 0;
        }

		private bool checkLocalRoot()
		{
			if (Directory.Exists(txtLocalRoot.Text))
			{
				string message = txtLocalRoot.Text + " already exists. All existing files will be replaced." 
					+ "\r\nProceed?";

                if (MessageBox.Show(message, APP_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    return true;

				return false;
			}
			return true;
		}

        /// <summary>
        /// Validate FTP server settings
        /// </summary>
        private bool checkSettings()
		{
			//Return true if required settings are present

			if (txtHost.Text != "" && txtPort.Text != "" && txtUser.Text != "" && 
				txtPass.Text != "" && txtWildcard.Text != "")
                return true;

            return false;
		}

        /// <summary>
        /// Get app settings or set defaults
        /// </summary>
        private void getSettings()
		{
            // Each value falls back to the default given as the third argument. Passive and
            // Restart default to on, and the other options default to off.
            chkPassive.Checked = 
                Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "PASV", true));
            chkRecursive.Checked = 
                Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Recursive", false));
			chkSynchronize.Checked = 
				Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Synchronize", false));
			chkConfirm.Checked = 
				Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Confirm", false));
            chkRestart.Checked = 
                Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Restart", true));

			txtHost.Text = 
				DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Host", "").ToString();
            txtUser.Text = 
                DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "User", "").ToString();
            txtPass.Text = 
                DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Pass", "").ToString();
			txtWildcard.Text = 
				DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Wildcard", "~/MGETTest").ToString();
			txtLocalRoot.Text = 
				DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "LocalRoot", Application.StartupPath).ToString();

			menuLogToFile.Checked = 
                Convert.ToBoolean(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Log", false));

			// The saved indexes select the subitems of Options > Compression and Options >
			// Security Protocol, and PerformClick runs their handlers, so the component settings,
			// Restart state and port are applied just as a user click would.
			mainMenu.MenuItems[1].MenuItems[0].MenuItems[Convert.ToInt32(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Compression", "0"))].PerformClick();
            mainMenu.MenuItems[1].MenuItems[1].MenuItems[Convert.ToInt32(DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Protocol", "0"))].PerformClick();
            txtPort.Text = 
                DartSampleUtils.GetDartSampleSettingAsObject(APP_NAME, "Port", "21").ToString();

			// Hack to trigger CheckedChanged
			chkSynchronize_CheckedChanged(this, null);
		}

		private void saveSettings()
		{
            DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "PASV", chkPassive.Checked);
            DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Restart", chkRestart.Checked);
            DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Recursive", chkRecursive.Checked);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Synchronize", chkSynchronize.Checked);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Confirm", chkConfirm.Checked);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Port", txtPort.Text);
            DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Host", txtHost.Text);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "User", txtUser.Text);
            DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Pass", txtPass.Text);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Log", menuLogToFile.Checked);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Wildcard", txtWildcard.Text);
			DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "LocalRoot", txtLocalRoot.Text);

			// Both submenus have exactly three items, and the radio-style handlers leave one
			// checked in each, so one index per menu is stored for getSettings to replay.
			for (int i = 0; i < 3; i++)
			{
				if (mainMenu.MenuItems[1].MenuItems[0].MenuItems[i].Checked)
                    DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Compression", i);

				if (mainMenu.MenuItems[1].MenuItems[1].MenuItems[i].Checked)
                    DartSampleUtils.SaveDartSampleSettingAsObject(APP_NAME, "Protocol", i);
			}
		}        
        #endregion
    }
}
