/*
 * The Transfer Manager's main window. The fields at the top hold what a Transfer needs; Upload and
 * Download add a row to the list, create a Transfer for it and start it, so several transfers can
 * run at once, each on its own Ftp component. Selecting a row makes its Transfer the active one,
 * whose files, type, rate, time left and progress the labels and bar below the list show. Abort
 * and closing the window clean up the transfers with the abort flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TransferManager
{
	/// <summary>
	/// Every row in the list carries in its Tag the Transfer started for it, and each handler here
	/// casts the Tag back, so any row added must have one. Queueing passes the field values as they
	/// stand at that moment, so editing the fields later leaves running transfers as they were.
	/// Selection, Abort and closing all walk the rows and set or clean up their Transfers.
	/// ClearStats blanks the detail area so the next active Transfer starts on empty labels.
	/// </summary>
	public class frmMain : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.TextBox txtServer;
		internal System.Windows.Forms.TextBox txtUser;
		internal System.Windows.Forms.TextBox txtPassword;
		internal System.Windows.Forms.TextBox txtLocal;
		internal System.Windows.Forms.TextBox txtRemote;
		internal System.Windows.Forms.NumericUpDown nudTimeout;
		internal System.Windows.Forms.CheckBox chkRestart;
		internal System.Windows.Forms.CheckBox chkLog;
		internal System.Windows.Forms.Button cmdStore;
		internal System.Windows.Forms.Button cmdRetrieve;
		internal System.Windows.Forms.Button cmdAbort;
		internal System.Windows.Forms.ListView lvwTransfer;
		internal System.Windows.Forms.Label lblLocalFile;
		internal System.Windows.Forms.Label lblRemoteFile;
		internal System.Windows.Forms.Label lblTransferType;
		internal System.Windows.Forms.Label lblTransferRate;
		internal System.Windows.Forms.Label lblTimeRemaining;
		internal System.Windows.Forms.ProgressBar Progress;
		private System.Windows.Forms.Label lblServer;
		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblLocal;
		private System.Windows.Forms.Label lblRemote;
		private System.Windows.Forms.Label lblTimeout;

		public frmMain()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblServer = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.lblUser = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblLocal = new System.Windows.Forms.Label();
			this.txtLocal = new System.Windows.Forms.TextBox();
			this.lblRemote = new System.Windows.Forms.Label();
			this.txtRemote = new System.Windows.Forms.TextBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.nudTimeout = new System.Windows.Forms.NumericUpDown();
			this.chkRestart = new System.Windows.Forms.CheckBox();
			this.chkLog = new System.Windows.Forms.CheckBox();
			this.cmdStore = new System.Windows.Forms.Button();
			this.cmdRetrieve = new System.Windows.Forms.Button();
			this.cmdAbort = new System.Windows.Forms.Button();
			this.lvwTransfer = new System.Windows.Forms.ListView();
			this.lblLocalFile = new System.Windows.Forms.Label();
			this.lblRemoteFile = new System.Windows.Forms.Label();
			this.lblTransferType = new System.Windows.Forms.Label();
			this.lblTransferRate = new System.Windows.Forms.Label();
			this.lblTimeRemaining = new System.Windows.Forms.Label();
			this.Progress = new System.Windows.Forms.ProgressBar();
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).BeginInit();
			this.SuspendLayout();
			// 
			// lblServer
			// 
			this.lblServer.Location = new System.Drawing.Point(8, 11);
			this.lblServer.Name = "lblServer";
			this.lblServer.Size = new System.Drawing.Size(64, 16);
			this.lblServer.Text = "Server:";
			// 
			// txtServer
			// 
			this.txtServer.Location = new System.Drawing.Point(72, 8);
			this.txtServer.Name = "txtServer";
			this.txtServer.Size = new System.Drawing.Size(160, 20);
			this.txtServer.TabIndex = 0;
			// 
			// lblUser
			// 
			this.lblUser.Location = new System.Drawing.Point(240, 11);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(40, 16);
			this.lblUser.Text = "User:";
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(280, 8);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(104, 20);
			this.txtUser.TabIndex = 1;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(392, 11);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(64, 16);
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(456, 8);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(104, 20);
			this.txtPassword.TabIndex = 2;
			// 
			// lblLocal
			// 
			this.lblLocal.Location = new System.Drawing.Point(8, 43);
			this.lblLocal.Name = "lblLocal";
			this.lblLocal.Size = new System.Drawing.Size(64, 16);
			this.lblLocal.Text = "Local File:";
			// 
			// txtLocal
			// 
			this.txtLocal.Location = new System.Drawing.Point(72, 40);
			this.txtLocal.Name = "txtLocal";
			this.txtLocal.Size = new System.Drawing.Size(488, 20);
			this.txtLocal.TabIndex = 3;
			// 
			// lblRemote
			// 
			this.lblRemote.Location = new System.Drawing.Point(8, 75);
			this.lblRemote.Name = "lblRemote";
			this.lblRemote.Size = new System.Drawing.Size(64, 16);
			this.lblRemote.Text = "Remote File:";
			// 
			// txtRemote
			// 
			this.txtRemote.Location = new System.Drawing.Point(72, 72);
			this.txtRemote.Name = "txtRemote";
			this.txtRemote.Size = new System.Drawing.Size(488, 20);
			this.txtRemote.TabIndex = 4;
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(8, 107);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(88, 16);
			this.lblTimeout.Text = "Timeout (ms):";
			// 
			// nudTimeout
			// 
			this.nudTimeout.Increment = new decimal(new int[] {1000, 0, 0, 0});
			this.nudTimeout.Location = new System.Drawing.Point(96, 104);
			this.nudTimeout.Maximum = new decimal(new int[] {600000, 0, 0, 0});
			this.nudTimeout.Name = "nudTimeout";
			this.nudTimeout.Size = new System.Drawing.Size(72, 20);
			this.nudTimeout.TabIndex = 5;
			this.nudTimeout.Value = new decimal(new int[] {30000, 0, 0, 0});
			// 
			// chkRestart
			// 
			this.chkRestart.Location = new System.Drawing.Point(184, 102);
			this.chkRestart.Name = "chkRestart";
			this.chkRestart.Size = new System.Drawing.Size(72, 24);
			this.chkRestart.TabIndex = 6;
			this.chkRestart.Text = "Restart";
			// 
			// chkLog
			// 
			this.chkLog.Location = new System.Drawing.Point(264, 102);
			this.chkLog.Name = "chkLog";
			this.chkLog.Size = new System.Drawing.Size(96, 24);
			this.chkLog.TabIndex = 7;
			this.chkLog.Text = "Create Log";
			// 
			// cmdStore
			// 
			this.cmdStore.Location = new System.Drawing.Point(368, 102);
			this.cmdStore.Name = "cmdStore";
			this.cmdStore.Size = new System.Drawing.Size(64, 24);
			this.cmdStore.TabIndex = 8;
			this.cmdStore.Text = "Upload";
			this.cmdStore.Click += new System.EventHandler(this.cmdStore_Click);
			// 
			// cmdRetrieve
			// 
			this.cmdRetrieve.Location = new System.Drawing.Point(432, 102);
			this.cmdRetrieve.Name = "cmdRetrieve";
			this.cmdRetrieve.Size = new System.Drawing.Size(64, 24);
			this.cmdRetrieve.TabIndex = 9;
			this.cmdRetrieve.Text = "Download";
			this.cmdRetrieve.Click += new System.EventHandler(this.cmdRetrieve_Click);
			// 
			// cmdAbort
			// 
			this.cmdAbort.Location = new System.Drawing.Point(496, 102);
			this.cmdAbort.Name = "cmdAbort";
			this.cmdAbort.Size = new System.Drawing.Size(64, 24);
			this.cmdAbort.TabIndex = 10;
			this.cmdAbort.Text = "Abort";
			this.cmdAbort.Click += new System.EventHandler(this.cmdAbort_Click);
			// 
			// lvwTransfer
			// 
			this.lvwTransfer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lvwTransfer.Columns.Add("Local File", 120, HorizontalAlignment.Left);
			this.lvwTransfer.Columns.Add("Remote File", 120, HorizontalAlignment.Left);
			this.lvwTransfer.Columns.Add("Type", 56, HorizontalAlignment.Left);
			this.lvwTransfer.Columns.Add("%", 40, HorizontalAlignment.Right);
			this.lvwTransfer.Columns.Add("Status", 80, HorizontalAlignment.Left);
			this.lvwTransfer.Columns.Add("Last Reply", 200, HorizontalAlignment.Left);
			this.lvwTransfer.FullRowSelect = true;
			this.lvwTransfer.HideSelection = false;
			this.lvwTransfer.Location = new System.Drawing.Point(8, 136);
			this.lvwTransfer.MultiSelect = false;
			this.lvwTransfer.Name = "lvwTransfer";
			this.lvwTransfer.Size = new System.Drawing.Size(552, 184);
			this.lvwTransfer.TabIndex = 11;
			this.lvwTransfer.View = System.Windows.Forms.View.Details;
			this.lvwTransfer.SelectedIndexChanged += new System.EventHandler(this.lvwTransfer_SelectedIndexChanged);
			// 
			// lblLocalFile
			// 
			this.lblLocalFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblLocalFile.Location = new System.Drawing.Point(8, 328);
			this.lblLocalFile.Name = "lblLocalFile";
			this.lblLocalFile.Size = new System.Drawing.Size(272, 16);
			// 
			// lblRemoteFile
			// 
			this.lblRemoteFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.lblRemoteFile.Location = new System.Drawing.Point(288, 328);
			this.lblRemoteFile.Name = "lblRemoteFile";
			this.lblRemoteFile.Size = new System.Drawing.Size(272, 16);
			// 
			// lblTransferType
			// 
			this.lblTransferType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTransferType.Location = new System.Drawing.Point(8, 352);
			this.lblTransferType.Name = "lblTransferType";
			this.lblTransferType.Size = new System.Drawing.Size(88, 16);
			// 
			// lblTransferRate
			// 
			this.lblTransferRate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTransferRate.Location = new System.Drawing.Point(104, 352);
			this.lblTransferRate.Name = "lblTransferRate";
			this.lblTransferRate.Size = new System.Drawing.Size(88, 16);
			// 
			// lblTimeRemaining
			// 
			this.lblTimeRemaining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTimeRemaining.Location = new System.Drawing.Point(200, 352);
			this.lblTimeRemaining.Name = "lblTimeRemaining";
			this.lblTimeRemaining.Size = new System.Drawing.Size(88, 16);
			// 
			// Progress
			// 
			this.Progress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.Progress.Location = new System.Drawing.Point(296, 352);
			this.Progress.Name = "Progress";
			this.Progress.Size = new System.Drawing.Size(264, 16);
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(568, 376);
			this.Controls.Add(this.lblServer);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.lblUser);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblLocal);
			this.Controls.Add(this.txtLocal);
			this.Controls.Add(this.lblRemote);
			this.Controls.Add(this.txtRemote);
			this.Controls.Add(this.lblTimeout);
			this.Controls.Add(this.nudTimeout);
			this.Controls.Add(this.chkRestart);
			this.Controls.Add(this.chkLog);
			this.Controls.Add(this.cmdStore);
			this.Controls.Add(this.cmdRetrieve);
			this.Controls.Add(this.cmdAbort);
			this.Controls.Add(this.lvwTransfer);
			this.Controls.Add(this.lblLocalFile);
			this.Controls.Add(this.lblRemoteFile);
			this.Controls.Add(this.lblTransferType);
			this.Controls.Add(this.lblTransferRate);
			this.Controls.Add(this.lblTimeRemaining);
			this.Controls.Add(this.Progress);
			this.MinimumSize = new System.Drawing.Size(576, 400);
			this.Name = "frmMain";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Transfer Manager";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			((System.ComponentModel.ISupportInitialize)(this.nudTimeout)).EndInit();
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

		/// <summary>
		/// Blanks the detail labels and the bar; Transfer calls it when the active row goes away.
		/// </summary>
		internal void ClearStats()
		{
			// The chained assignment gives all five labels the same empty text in one statement.
			lblLocalFile.Text = lblRemoteFile.Text = lblTransferType.Text = lblTransferRate.Text = lblTimeRemaining.Text = "";
			Progress.Value = 0;
		}

		/// <summary>
		/// Adds a row for the fields' values and starts a Transfer on it. Cells 3 to 5 are the
		/// percentage, status and last reply that Transfer keeps up to date.
		/// </summary>
		private void queueTransfer(bool store)
		{
			// The six strings line up with the six columns added in InitializeComponent: local,
			// remote, type, "%", status and last reply.
			ListViewItem item = new ListViewItem(new string[] { txtLocal.Text, txtRemote.Text, store ? "Upload" : "Download", "0", "Queued", "" });
			lvwTransfer.Items.Add(item);
			// nudTimeout ranges from 0 to 600000, so the cast from decimal to int always fits.
			Transfer transfer = new Transfer(item, this, txtServer.Text, txtUser.Text, txtPassword.Text, txtLocal.Text, txtRemote.Text, chkRestart.Checked, chkLog.Checked, (int)nudTimeout.Value);
			// The Tag is set before Store or Retrieve runs, so the row already carries its
			// Transfer when the transfer starts.
			item.Tag = transfer;
			if (store)
				transfer.Store();
			else
				transfer.Retrieve();
		}

		private void cmdStore_Click(object sender, System.EventArgs e)
		{
			queueTransfer(true);
		}

		private void cmdRetrieve_Click(object sender, System.EventArgs e)
		{
			queueTransfer(false);
		}

		/// <summary>
		/// An aborted transfer is no longer the active one, so what it reports afterwards stays
		/// off the labels.
		/// </summary>
		private void cmdAbort_Click(object sender, System.EventArgs e)
		{
			// The loop runs over a copy of the selection so that it keeps going even if Cleanup
			// removes rows or changes the selection. MultiSelect is off, so at most one row is
			// handled.
			foreach (ListViewItem item in new System.Collections.ArrayList(lvwTransfer.SelectedItems))
			{
				((Transfer)item.Tag).Cleanup(true);
				((Transfer)item.Tag).Active = false;
			}
			// The aborted row was the active one, so its figures are cleared here.
			ClearStats();
		}

		/// <summary>
		/// Only the selected row's Transfer is active, so only it writes to the labels and bar.
		/// </summary>
		private void lvwTransfer_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The labels are cleared before the flags change, so no figures from the old row
			// remain once the new row starts reporting.
			ClearStats();
			foreach (ListViewItem item in lvwTransfer.Items)
				((Transfer)item.Tag).Active = item.Selected;
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The loop runs over a copy of all rows, so every Transfer, finished or not, is
			// cleaned up with the abort flag while the rows change.
			foreach (ListViewItem item in new System.Collections.ArrayList(lvwTransfer.Items))
				((Transfer)item.Tag).Cleanup(true);
		}
	}
}
