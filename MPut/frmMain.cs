/*
 * Runs a single form that uploads local files matching a path and mask to an FTP server through
 * the Ftp component ftp1. Startup loads saved settings, replaying the menu clicks so that ftp1's
 * compression and security match the menus. cmdPut_Click copies the form's values into ftp1 and
 * runs one blocking Put call. Ftp events drive the progress bars, per-file confirmation,
 * certificate checks and the optional trace file, and showResults then summarises the returned
 * files. Closing the form aborts any connection and writes the settings back.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using Dart.PowerTCP.Ftp;

using System.Diagnostics;

namespace MPut
{
   /// <summary>
   /// PowerTCP MPUT Demo
   /// </summary>
   public class frmMain : System.Windows.Forms.Form
   {
      private const string APP_NAME = "PowerTCP MPUT Demo";
      internal System.Windows.Forms.TextBox txtLog;
      internal System.Windows.Forms.CheckBox chkRecursive;
      internal System.Windows.Forms.CheckBox chkPassive;
      internal System.Windows.Forms.TextBox txtWildcard;
      internal System.Windows.Forms.Button cmdAbort;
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
      internal System.Windows.Forms.Button cmdPut;
      internal System.Windows.Forms.TextBox txtRemoteRoot;
      private System.Windows.Forms.MainMenu mainMenu;
      private System.Windows.Forms.MenuItem menuFile;
      private System.Windows.Forms.MenuItem menuFileExit;
      private System.Windows.Forms.MenuItem menuProtocol;
      private System.Windows.Forms.MenuItem menuProtocolNone;
      private System.Windows.Forms.MenuItem menuProtocolExplicit;
      private System.Windows.Forms.MenuItem menuProtocolImplicit;
      private System.Windows.Forms.MenuItem menuServerCert;
      private System.Windows.Forms.MenuItem menuIgnoreCA;
      private System.Windows.Forms.MenuItem menuIgnoreName;
      private System.Windows.Forms.MenuItem menuIgnoreDate;
      private System.Windows.Forms.MenuItem menuClientCert;
      private System.Windows.Forms.MenuItem menuClientCertSelect;
      private System.Windows.Forms.MenuItem menuClientCertRemove;
      private System.Windows.Forms.MenuItem menuHelp;
      private System.Windows.Forms.MenuItem menuAbout;
      internal System.Windows.Forms.Label lblRemoteDirectory;
      private System.Windows.Forms.CheckBox chkSynchronize;
      private Dart.PowerTCP.Ftp.Ftp ftp1;
      private System.Windows.Forms.CheckBox chkConfirm;
      /// <summary>
      /// Set when the user answers Cancel in the per-file confirmation; every later Preview then
      /// skips its file. cmdPut_Click resets it before each upload.
      /// </summary>
      private bool m_Cancel = false;

      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.MenuItem menuCompression;
      private System.Windows.Forms.MenuItem menuArchiveCompression;
      private System.Windows.Forms.MenuItem menuOptions;
      private System.Windows.Forms.Button cmdSelectFiles;
      internal System.Windows.Forms.CheckBox chkRestart;
      private System.Windows.Forms.MenuItem menuNoCompression;
      private System.Windows.Forms.Label lblLocalFiles;
      private System.Windows.Forms.MenuItem menuLogToFile;
      private System.Windows.Forms.PictureBox pictureBox1;
      private System.Windows.Forms.PictureBox pbBackground;
      private System.Windows.Forms.MenuItem menuFullCompression;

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
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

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
      this.txtRemoteRoot = new System.Windows.Forms.TextBox();
      this.lblRemoteDirectory = new System.Windows.Forms.Label();
      this.txtWildcard = new System.Windows.Forms.TextBox();
      this.cmdAbort = new System.Windows.Forms.Button();
      this.cmdPut = new System.Windows.Forms.Button();
      this.lblTotalProgress = new System.Windows.Forms.Label();
      this.lblCurrentFile = new System.Windows.Forms.Label();
      this.ProgressCurrent = new System.Windows.Forms.ProgressBar();
      this.ProgressTotal = new System.Windows.Forms.ProgressBar();
      this.gbFTPServer = new System.Windows.Forms.GroupBox();
      this.txtPass = new System.Windows.Forms.TextBox();
      this.lblPort = new System.Windows.Forms.Label();
      this.txtPort = new System.Windows.Forms.TextBox();
      this.lblPass = new System.Windows.Forms.Label();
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
      this.cmdSelectFiles = new System.Windows.Forms.Button();
      this.lblLocalFiles = new System.Windows.Forms.Label();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this.pbBackground = new System.Windows.Forms.PictureBox();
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
      this.txtLog.Anchor = (((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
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
      // txtRemoteRoot
      // 
      this.txtRemoteRoot.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
         | System.Windows.Forms.AnchorStyles.Right)));
      this.txtRemoteRoot.Location = new System.Drawing.Point(8, 232);
      this.txtRemoteRoot.Name = "txtRemoteRoot";
      this.txtRemoteRoot.Size = new System.Drawing.Size(456, 20);
      this.txtRemoteRoot.TabIndex = 11;
      this.txtRemoteRoot.Text = "";
      // 
      // lblRemoteDirectory
      // 
      this.lblRemoteDirectory.AutoSize = true;
      this.lblRemoteDirectory.Location = new System.Drawing.Point(8, 216);
      this.lblRemoteDirectory.Name = "lblRemoteDirectory";
      this.lblRemoteDirectory.Size = new System.Drawing.Size(95, 16);
      this.lblRemoteDirectory.TabIndex = 55;
      this.lblRemoteDirectory.Text = "Remote Directory:";
      // 
      // txtWildcard
      // 
      this.txtWildcard.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
         | System.Windows.Forms.AnchorStyles.Right)));
      this.txtWildcard.Location = new System.Drawing.Point(8, 184);
      this.txtWildcard.Name = "txtWildcard";
      this.txtWildcard.Size = new System.Drawing.Size(456, 20);
      this.txtWildcard.TabIndex = 9;
      this.txtWildcard.Text = "";
      this.txtWildcard.TextChanged += new System.EventHandler(this.txtFields_TextChanged);
      // 
      // cmdAbort
      // 
      this.cmdAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdAbort.Enabled = false;
      this.cmdAbort.Location = new System.Drawing.Point(472, 296);
      this.cmdAbort.Name = "cmdAbort";
      this.cmdAbort.Size = new System.Drawing.Size(96, 24);
      this.cmdAbort.TabIndex = 13;
      this.cmdAbort.Text = "Abort";
      this.cmdAbort.Click += new System.EventHandler(this.cmdAbort_Click);
      // 
      // cmdPut
      // 
      this.cmdPut.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdPut.Enabled = false;
      this.cmdPut.Location = new System.Drawing.Point(472, 230);
      this.cmdPut.Name = "cmdPut";
      this.cmdPut.Size = new System.Drawing.Size(96, 24);
      this.cmdPut.TabIndex = 12;
      this.cmdPut.Text = "Put Files";
      this.cmdPut.Click += new System.EventHandler(this.cmdPut_Click);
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
      this.gbFTPServer.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                               this.txtPass,
                                                                               this.lblPort,
                                                                               this.txtPort,
                                                                               this.lblPass,
                                                                               this.lblUser,
                                                                               this.txtUser,
                                                                               this.lblHost,
                                                                               this.txtHost});
      this.gbFTPServer.Location = new System.Drawing.Point(8, 72);
      this.gbFTPServer.Name = "gbFTPServer";
      this.gbFTPServer.Size = new System.Drawing.Size(456, 88);
      this.gbFTPServer.TabIndex = 0;
      this.gbFTPServer.TabStop = false;
      this.gbFTPServer.Text = "FTP Server";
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
      this.menuCompression.Text = "C&ompression";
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
      this.ftp1.Editor = this.ftp1;
      this.ftp1.Password = "";
      this.ftp1.Server = "";
      this.ftp1.Username = "";
      this.ftp1.Preview += new Dart.PowerTCP.Ftp.PreviewEventHandler(this.ftp1_Preview);
      this.ftp1.Progress += new Dart.PowerTCP.Ftp.FtpProgressEventHandler(this.ftp1_Progress);
      this.ftp1.CertificateReceived += new Dart.PowerTCP.Ftp.CertificateReceivedEventHandler(this.ftp1_CertificateReceived);
      this.ftp1.ConnectedChanged += new EventHandler(this.ftp1_ConnectedChanged);
      this.ftp1.Trace += new Dart.PowerTCP.Ftp.SegmentEventHandler(this.ftp1_Trace);
      this.ftp1.CertificateRequested += new System.EventHandler(this.ftp1_CertificateRequested);
      // 
      // cmdSelectFiles
      // 
      this.cmdSelectFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.cmdSelectFiles.Location = new System.Drawing.Point(472, 182);
      this.cmdSelectFiles.Name = "cmdSelectFiles";
      this.cmdSelectFiles.Size = new System.Drawing.Size(96, 24);
      this.cmdSelectFiles.TabIndex = 10;
      this.cmdSelectFiles.Text = "Select Files ...";
      this.cmdSelectFiles.Click += new System.EventHandler(this.cmdSelectFiles_Click);
      // 
      // lblLocalFiles
      // 
      this.lblLocalFiles.AutoSize = true;
      this.lblLocalFiles.Location = new System.Drawing.Point(8, 168);
      this.lblLocalFiles.Name = "lblLocalFiles";
      this.lblLocalFiles.Size = new System.Drawing.Size(62, 16);
      this.lblLocalFiles.TabIndex = 60;
      this.lblLocalFiles.Text = "Local Files:";
      // 
      // pictureBox1
      // 
      this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(352, 0);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(225, 60);
      this.pictureBox1.TabIndex = 62;
      this.pictureBox1.TabStop = false;
      this.pictureBox1.Click += new System.EventHandler(this.AllMouse_Click);
      this.pictureBox1.MouseLeave += new System.EventHandler(this.AllMouse_MouseLeave);
      this.pictureBox1.MouseEnter += new System.EventHandler(this.AllMouse_MouseEnter);
      // 
      // pbBackground
      // 
      this.pbBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
         | System.Windows.Forms.AnchorStyles.Right)));
      this.pbBackground.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pbBackground.BackgroundImage")));
      this.pbBackground.Location = new System.Drawing.Point(0, 0);
      this.pbBackground.Name = "pbBackground";
      this.pbBackground.Size = new System.Drawing.Size(576, 60);
      this.pbBackground.TabIndex = 61;
      this.pbBackground.TabStop = false;
      this.pbBackground.Paint += new System.Windows.Forms.PaintEventHandler(this.pbBackground_Paint);
      this.pbBackground.Click += new System.EventHandler(this.AllMouse_Click);
      this.pbBackground.MouseLeave += new System.EventHandler(this.AllMouse_MouseLeave);
      this.pbBackground.MouseEnter += new System.EventHandler(this.AllMouse_MouseEnter);
      // 
      // frmMain
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(576, 547);
      this.Controls.Add(this.pictureBox1);
      this.Controls.Add(this.pbBackground);
      this.Controls.Add(this.ProgressTotal);
      this.Controls.Add(this.ProgressCurrent);
      this.Controls.Add(this.lblLocalFiles);
      this.Controls.Add(this.txtWildcard);
      this.Controls.Add(this.txtLog);
      this.Controls.Add(this.txtRemoteRoot);
      this.Controls.Add(this.lblRemoteDirectory);
      this.Controls.Add(this.lblTotalProgress);
      this.Controls.Add(this.lblCurrentFile);
      this.Controls.Add(this.cmdSelectFiles);
      this.Controls.Add(this.chkConfirm);
      this.Controls.Add(this.chkSynchronize);
      this.Controls.Add(this.chkRestart);
      this.Controls.Add(this.chkRecursive);
      this.Controls.Add(this.chkPassive);
      this.Controls.Add(this.cmdAbort);
      this.Controls.Add(this.cmdPut);
      this.Controls.Add(this.gbFTPServer);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Menu = this.mainMenu;
      this.MinimumSize = new System.Drawing.Size(584, 581);
      this.Name = "frmMain";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "MPut Sample";
      this.Load += new System.EventHandler(this.frmMain_Load);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
      this.gbFTPServer.ResumeLayout(false);
      this.ResumeLayout(false);

      }
      #endregion

      /// <summary>
      /// The main entry point for the application.
      /// </summary>
      [STAThread]
      static void Main()
      {
         Application.Run(new frmMain());
      }

      #region Form Events

      /// <summary>
      /// Clears the log, then restores the saved settings; the title is set last so it reads
      /// APP_NAME and not the designer's caption.
      /// </summary>
      private void frmMain_Load(object sender, System.EventArgs e)
      {
         clearLog();
         getSettings();
         Text = APP_NAME;
      }

      /// <summary>
      /// Abort runs before saveSettings so no connection outlives the form; the settings are still
      /// saved when nothing is connected.
      /// </summary>
      private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
      {
         ftp1.Abort();
         saveSettings ();
      }

      /// <summary>
      /// Shared by the host, port, user, password and wildcard boxes; Put stays disabled while any
      /// of them is empty.
      /// </summary>
      private void txtFields_TextChanged(object sender, System.EventArgs e)
      {
         cmdPut.Enabled = checkSettings();
      }

      /// <summary>
      /// Put blocks inside this handler until every matching file has been handled or the transfer
      /// stops. While it runs, only Abort is enabled, and its click calls AbortTransfer.
      /// </summary>
      private void cmdPut_Click(object sender, System.EventArgs e)
      {
         //confirm that existing files may be replaced, otherwise go no further
         if (!checkReplace()) 
            return;

         enableInterface(false);

         Text = "PowerTCP MPUT Demo [ Getting Local List ... ]";

         try 
         {
            // Must come before the upload so the server, credentials, port, passive and restart
            // options come from the current form values.
            setProperties();
            m_Cancel = false;
            clearLog();
            addLog("Getting local list ...");
            ftp1.FileType = FileType.Binary;

            // The local folder and file mask both come from txtWildcard, for example the text left
            // by cmdSelectFiles. Recursive and Synchronize pass straight through as Put's last two
            // arguments.
            FtpFile[] results = ftp1.Put (
               DartSampleUtils.GetPath (txtWildcard.Text),
               DartSampleUtils.GetFilename (txtWildcard.Text), 
               txtRemoteRoot.Text,
               chkRecursive.Checked,
               chkSynchronize.Checked);

            showResults (results);

            ftp1.Close ();
            addLog("Process complete.");
         }
         catch (Exception ex)
         {
            // Any failure, including a port that is not a number in setProperties, is only logged
            // here. Abort then drops the connection, and the interface is still re-enabled below.
            addLog("ERROR: " + ex.Message);
            ftp1.Abort ();
         }

         enableInterface(true);
      }

      private void cmdAbort_Click(object sender, System.EventArgs e)
      {
         // Stops the Put that is running; the aborted file then shows up in showResults with
         // Aborted status.
         ftp1.AbortTransfer ();
      }

      private void cmdSelectFiles_Click(object sender, System.EventArgs e)
      {
         FolderBrowserDialog dlg = new FolderBrowserDialog ();

         dlg.RootFolder = Environment.SpecialFolder.Desktop;
         dlg.Description = "Please Select a Directory to upload from...";

         // Builds a mask that matches every file in the chosen folder. For example, C:\Data
         // becomes C:\Data\*, while C:\ already ends in a backslash and becomes C:\*.
         if (dlg.ShowDialog () == DialogResult.OK)
         {
            txtWildcard.Text	 = dlg.SelectedPath;
            if (!txtWildcard.Text.EndsWith ("\\"))
               txtWildcard.Text += "\\";

            txtWildcard.Text += "*";
         }

         dlg.Dispose();
      }

      /// <summary>
      /// Restart and Synchronize exclude each other: checking Synchronize clears Restart and
      /// disables it. getSettings also calls this handler to reapply the rule after the compression
      /// menus have reset Restart.
      /// </summary>
      private void chkSynchronize_CheckedChanged(object sender, System.EventArgs e)
      {
         chkRestart.Enabled = !chkSynchronize.Checked;
         if (chkSynchronize.Checked)
            chkRestart.Checked = false;
      }

      #endregion

      #region FTP Events

      private void ftp1_Progress(object sender, Dart.PowerTCP.Ftp.FtpProgressEventArgs e)
      {
         try 
         {
            // The bars are set only when the file's length is known. Maximum is always assigned
            // before Value, so Value does not exceed the new range.
            if (e.Length > 0)
            {
               ProgressCurrent.Maximum = Convert.ToInt32(e.Length);
               ProgressCurrent.Value = Convert.ToInt32(e.Position);
	   
               ProgressTotal.Maximum = Convert.ToInt32(e.TotalFiles);
               ProgressTotal.Value = Convert.ToInt32(e.CurrentFile);
            }

            // A FinishedTransfer status marks the end of one file, so the overall label moves on. Any
            // other status is a mid-file report and updates only the current-file label, using the
            // bar values set above.
            if (e.Status == Dart.PowerTCP.Ftp.FtpFileStatus.FinishedTransfer)
            {
               lblCurrentFile.Text = e.FileName + " uploaded";
               addLog(e.FileName + " uploaded.");
               lblTotalProgress.Text = DartSampleUtils.GetPercentage(e.CurrentFile, e.TotalFiles).ToString("###") + "% of total files uploaded.";
            }
            else
            {
               lblCurrentFile.Text = DartSampleUtils.GetPercentage(ProgressCurrent.Value, ProgressCurrent.Maximum).ToString("###") + "% of " + e.FileName  + " at " + DartSampleUtils.GetTransferRate(e.TransferRate);
            }
         }
         catch (Exception ex)
         {
            addLog("ERROR IN PROGRESS EVENT: " + ex.Message);
         }
      }

      /// <summary>
      /// The title shows the server address only while connected; each change also adds a line to
      /// the log.
      /// </summary>
      private void ftp1_ConnectedChanged(object sender, System.EventArgs e)
      {
         Text = APP_NAME;
      
         if (ftp1.Connected)
         {
            Text += " [ Connected to ";
            Text += ftp1.Connection.RemoteEndPoint.Address.ToString();
            Text += " ]";

            addLog("Connected to " + ftp1.Connection.RemoteEndPoint.Address.ToString());
         }
         else
            addLog("Connection closed");
      }

      /// <summary>
      /// Runs for every command and reply segment, but only writes while Log to File is checked.
      /// </summary>
      private void ftp1_Trace(object sender, Dart.PowerTCP.Ftp.SegmentEventArgs e)
      {
         if (!menuLogToFile.Checked) 
            return;

         System.IO.FileStream file;
         string Output;
         string segmentText = e.Segment.ToString ();

         //keep the password out of the log
         if (e.Segment.Sent && segmentText.StartsWith ("PASS ", StringComparison.OrdinalIgnoreCase))
            segmentText = "PASS ********";

         // The arrow shows the direction of the segment: ---> for sent, <--- for received.
         Output = e.Segment.Sent ? "\r\n---> " : "\r\n<--- ";
         Output += segmentText;

         //append trace output to bottom of existing file
         file = new System.IO.FileStream (System.Windows.Forms.Application.StartupPath + @"\StreamPut.log", System.IO.FileMode.Append, System.IO.FileAccess.Write);

         // Encoding.Default is the system's ANSI code page, so the file is written in that
         // encoding.
         byte[] data = System.Text.Encoding.Default.GetBytes (Output);
         file.Write(data, 0, data.Length );
         file.Close();
      }

      /// <summary>
      /// Called before each file when Confirm is checked. Yes uploads the file and No skips only
      /// this one. Cancel skips this file and sets m_Cancel, so every later file is skipped without
      /// asking.
      /// </summary>
      private void ftp1_Preview(object sender, Dart.PowerTCP.Ftp.PreviewEventArgs e)
      {
         if (!chkConfirm.Checked) 
            return;

         if (!m_Cancel ) 
         {
            DialogResult iReply;

            iReply = MessageBox.Show ("Confirm upload: " + e.FileName + "?", 
               APP_NAME, MessageBoxButtons.YesNoCancel);

            if (iReply != DialogResult.Yes)
               e.Cancel = true;

            if (iReply == DialogResult.Cancel)
               m_Cancel = true;
         }
         else 
         {
            //user has cancelled earlier, skip the remaining files
            e.Cancel = true;
         }
      }

      /// <summary>
      /// Accept starts as true, and each failed check that its Ignore menu does not cover sets it
      /// to false and adds a reason. For example, an untrusted CA with Ignore Untrusted CA checked
      /// plus an expired date lists only the date. The user may then accept anyway.
      /// </summary>
      private void ftp1_CertificateReceived(object sender, Dart.PowerTCP.Ftp.CertificateReceivedEventArgs e)
      {
         string Msg = "The server could not be validated for the following reason(s):";

         e.Accept = true;

         if (!e.TrustedRoot && !menuIgnoreCA.Checked)
         {
            Msg += "\r\n    -The certificate CA was not trusted";
            e.Accept = false;
         }

         if (!e.ValidName && !menuIgnoreName.Checked)
         {
            Msg += "\r\n    -The certificate name was invalid";
            e.Accept = false;
         }

         if (!e.ValidDate && !menuIgnoreDate.Checked)
         {
            Msg += "\r\n    -The certificate date was invalid";
            e.Accept = false;
         }

         if (!e.Accept)
         {
            Msg += "\r\n\r\nDo you wish to override the security check?";
            if (MessageBox.Show(Msg, "Security Alert: Server could not be validated", 
               MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
               e.Accept = true;
            }
         }
      }

      /// <summary>
      /// Prompts only if no client certificate is set yet, then runs the Select menu's handler to
      /// choose one.
      /// </summary>
      private void ftp1_CertificateRequested(object sender, System.EventArgs e)
      {
         if (ftp1.Connection.Certificate == null)
         {
            MessageBox.Show("The server is requesting a client certificate.\r\nPress OK to select one.", "Client Authentication", MessageBoxButtons.OK, MessageBoxIcon.Information);
            menuClientCertSelect.PerformClick ();
         }
      }

      #endregion

      #region About Picture
      private void AllMouse_Click(object sender, System.EventArgs e)
      {
         Process.Start("http://www.ftpvendor.example/ptftpnet.aspx");

      }

      private void AllMouse_MouseEnter(object sender, System.EventArgs e)
      {
         Cursor = System.Windows.Forms.Cursors.Hand;
      }

      private void AllMouse_MouseLeave(object sender, System.EventArgs e)
      {
         Cursor = System.Windows.Forms.Cursors.Arrow;
      }

      private void pbBackground_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
      {
         Font fnt = new Font ("Arial", 14, FontStyle.Bold);

         // Centers the caption vertically in the banner. If the font were 22 pixels high, 60/2 -
         // 22/2 gives a top of 19.
         int MiddleY = (pbBackground.Height / 2) - (fnt.Height / 2);
      

         e.Graphics.DrawString (APP_NAME, fnt, Brushes.Black, 
            10, MiddleY);
         fnt.Dispose ();
      }
      #endregion

      #region Menu

      private void menuFileExit_Click(object sender, System.EventArgs e)
      {
         this.Close ();
      }

      /// <summary>
      /// Compression items work like radio buttons: one is checked and the others are cleared. None
      /// and Full show and enable Restart again.
      /// </summary>
      private void menuNoCompression_Click(object sender, System.EventArgs e)
      {
         menuArchiveCompression.Checked = menuFullCompression.Checked = false;
         chkRestart.Visible = chkRestart.Enabled = true;
         menuNoCompression.Checked = true;
         ftp1.Compression = Dart.PowerTCP.Ftp.Compression.None;
      }

      /// <summary>
      /// Archive compression unchecks Restart and disables it.
      /// </summary>
      private void menuArchiveCompression_Click(object sender, System.EventArgs e)
      {
         menuNoCompression.Checked = menuFullCompression.Checked = false;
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
      /// Each protocol item also resets the port: 21 for None and Explicit, 990 for Implicit.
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

      /// <summary>
      /// If the dialog is cancelled, the certificate, menu text and Remove item all keep their
      /// current state.
      /// </summary>
      private void menuClientCertSelect_Click(object sender, System.EventArgs e)
      {
         CertificateListForm selector = new CertificateListForm();

         if (selector.ShowDialog() == DialogResult.OK)
         {
            ftp1.Certificate = selector.SelectedCertificate;
            menuClientCert.Text = "&Client Certificate " + " [" + ftp1.Connection.Certificate.IssuerName + "]";
            menuClientCertRemove.Enabled = true;
         }
         selector.Dispose();
      }

      /// <summary>
      /// Clears the certificate on the connection and returns the menu to its state before a
      /// certificate was chosen.
      /// </summary>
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
         frmAbout dlg = new frmAbout(APP_NAME) ;

         dlg.ShowDialog();
      }

      #endregion

      #region Methods

      /// <summary>
      /// Counts stored files by starting from the number of results and subtracting each failed,
      /// cancelled or aborted one. For example, 10 results with 1 error, 2 cancelled and 1 aborted
      /// give 6 stored and report 4 skipped. The skipped figure counts errors and cancels as well.
      /// </summary>
      private void showResults(FtpFile[] results)
      {
         bool Aborted = false;

         if (results.GetLength(0) == 0)
         {
            addLog("No matching files found.");
            return;
         }

         long TotalResults = results.GetLength(0);
         foreach (FtpFile f in results) 
         {
            if (f.Exception != null)
            {
               // An exception takes precedence over the status, so a failed file is counted only
               // once.
               addLog ("File error (" + f.RemoteFileName + "): " + f.Exception.Message.Replace ("\r\n", " "));
               TotalResults --;
            }
            else
            {
               if (f.Status == Dart.PowerTCP.Ftp.FtpFileStatus.Cancelled)
               {
                  addLog("Transfer of " + f.RemoteFileName + " was cancelled.");
                  TotalResults --;
               }
               else if (f.Status == Dart.PowerTCP.Ftp.FtpFileStatus.Aborted)
               {
                  addLog("Transfer was aborted while storing " + f.RemoteFileName);
                  Aborted = true;
                  TotalResults --;
               }
            }
         }

         if (Aborted)
            addLog("Transfer aborted. " + (results.GetLength(0) - TotalResults).ToString() + " were skipped.");

         addLog("Successfully stored " + TotalResults.ToString() + " files.");
      }

      /// <summary>
      /// Locks or unlocks all input together, with Abort always in the opposite state; Restart
      /// stays off while Synchronize or Archive excludes it. Re-enabling also resets the labels
      /// and bars; disabling sets the current-file bar back to a 0–100 range.
      /// </summary>
      private void enableInterface (bool enabled)
      {
         cmdPut.Enabled = 
            gbFTPServer.Enabled = 
            txtWildcard.Enabled = 
            txtRemoteRoot.Enabled = 
            chkPassive.Enabled = 
            chkRecursive.Enabled = 
            chkRestart.Enabled =
            chkSynchronize.Enabled = 
            chkConfirm.Enabled = enabled;
         chkRestart.Enabled = enabled && !chkSynchronize.Checked && !menuArchiveCompression.Checked;
         cmdAbort.Enabled = !enabled;

         if (enabled)
         {
            lblCurrentFile.Text = "Current File Progress";
            lblTotalProgress.Text = "Total Progress";
            ProgressTotal.Value = 0;
            ProgressCurrent.Value = 0;
         }
         else
         {
            ProgressCurrent.Maximum = 100;
         }   
      }

      private void clearLog()
      {
         txtLog.Clear ();
      }

      /// <summary>
      /// Adds a line break unless the entry already ends with one; entries shorter than two
      /// characters always get one. If appending would take the text past 32767 characters, the
      /// whole log is cleared first.
      /// </summary>
      private void addLog(string Entry)
      {
         if (Entry.Length > 1) 
         {
            if (Entry.Substring (Entry.Length - 2) != "\r\n")
               Entry += "\r\n";
         }

         if (!txtLog.IsDisposed) 
         {
            if (txtLog.Text.Length + Entry.Length > 32767)
            {
               txtLog.Text = "";
            }
            txtLog.SelectionStart = txtLog.Text.Length;
            txtLog.AppendText(Entry);
         }
      }

      /// <summary>
      /// ServerPort is parsed from txtPort with Convert.ToInt32, which throws on text that is not a
      /// number. Both bars are reset here before the transfer starts.
      /// </summary>
      private void setProperties()
      {
         ftp1.Username = txtUser.Text;
         ftp1.Password = txtPass.Text;
         ftp1.ServerPort = System.Convert.ToInt32 (txtPort.Text);
         ftp1.Server = txtHost.Text;
         ftp1.FileType = Dart.PowerTCP.Ftp.FileType.Binary;
         ftp1.DoEvents = true;
         ftp1.Passive = chkPassive.Checked;
         ftp1.Restart = chkRestart.Checked;
         ProgressTotal.Value = 0;
         ProgressCurrent.Value = 0;
      }

      private bool checkReplace() //do we really want to overwrite the file?
      {
         string warningMessage = "All existing files on the remote host will be replaced.\r\nProceed?";
         if (MessageBox.Show(warningMessage, APP_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            return true;
         else
            return false;
      }

      /// <summary>
      /// Only checks that the fields are not empty; the port is not checked to be numeric here.
      /// </summary>
      private bool checkSettings() //can we enable the interface?
      {
         if ((txtHost.Text == "") ||
            (txtPort.Text == "") ||
            (txtUser.Text == "") ||
            (txtPass.Text == "") ||
            (txtWildcard.Text == ""))
            return false;
         else
            return true;
      }
      #endregion

      #region Settings

      private void getSettings()
      {
         // get user settings
         // or set with defaults:
         chkPassive.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "PASV", true));
         chkRecursive.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Recursive", false));
         chkSynchronize.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Synchronize", false));
         chkConfirm.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Confirm", false));
         chkRestart.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Restart", true));
         txtHost.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Host", "").ToString ();
         txtUser.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "User", "").ToString ();
         txtPass.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Pass", "").ToString ();
         txtWildcard.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Wildcard", Application.StartupPath + "\\*.*").ToString ();
         txtRemoteRoot.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "RemoteRoot", "~/MPUTTest").ToString ();
         menuLogToFile.Checked = System.Convert.ToBoolean (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Log", false));

         // MenuItems[1] is Options, and within it [0] is Compression and [1] is Security Protocol.
         // The saved index selects the submenu item, and PerformClick runs its handler so ftp1 is
         // configured too.
         mainMenu.MenuItems[1].MenuItems[0].MenuItems[System.Convert.ToInt32 (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Compression", "0"))].PerformClick();
         mainMenu.MenuItems[1].MenuItems[1].MenuItems[System.Convert.ToInt32 (DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Protocol", "0"))].PerformClick();
         txtPort.Text = DartSampleUtils.GetDartSampleSettingAsObject (APP_NAME, "Port", "21").ToString ();
         chkSynchronize_CheckedChanged(this, null);
      }

      private void saveSettings ()
      {
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "PASV", chkPassive.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Restart", chkRestart.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Recursive", chkRecursive.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Synchronize", chkSynchronize.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Confirm", chkConfirm.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Port", txtPort.Text);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Host", txtHost.Text);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "User", txtUser.Text);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Pass", txtPass.Text);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Log", menuLogToFile.Checked);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Wildcard", txtWildcard.Text);
         DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "RemoteRoot", txtRemoteRoot.Text);

         // Saves the index of the one checked item in each three-item submenu, in the same form
         // getSettings uses for its PerformClick lookup.
         for (int i = 0; i < 3; i ++) 
         {
            if (mainMenu.MenuItems[1].MenuItems[0].MenuItems[i].Checked)
               DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Compression", i);
            if (mainMenu.MenuItems[1].MenuItems[1].MenuItems[i].Checked)
               DartSampleUtils.SaveDartSampleSettingAsObject (APP_NAME, "Protocol", i);
         }
      }
      #endregion
   }
}
