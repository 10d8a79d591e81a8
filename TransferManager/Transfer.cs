/*
 * Runs one FTP upload or download on its own Ftp component and reflects its state in one ListView
 * row and, when that row is active, in the main form's labels and progress bar. Store or Retrieve
 * records the start time and begins an asynchronous put or get. The Progress, Trace and
 * ConnectedChanged events update the counters and last reply, then call updateProgress, which
 * works out percentage, rate and time left. EndGet and EndPut go to endTransfer, which marks the
 * transfer Done or Error and reissues Retrieve for failed downloads. Once the status is Done, the
 * next updateProgress call runs cleanup and removes the row.
 */
using Dart.PowerTCP.Ftp;
using System;
using System.Windows.Forms;

namespace TransferManager
{
	/// <remarks>
	/// This class handles the actual transfer of a file to or from the remote server.
	/// Each transfer runs in it's own instance of an Ftp component.
	/// </remarks>
	public class Transfer
	{
		/// <summary>
		/// Each Transfer owns its own component, so several transfers can run at once without
		/// sharing a connection.
		/// </summary>
		private Ftp Ftp1;
		
		//Local and Remote file names used for the transfer process.
		private string m_LocalFile;
		private string m_RemoteFile;
		
		//Status of the transfer is kept in the status property. It is displayed on the
		//detail column of the listview in the main window.
		private string m_Status;
		
		//The last reply from the server.
		private string m_LastReply;
		
		//Time that the process was started in local file resolution time in
		//10 millionth's of a second.
		private long m_Start;
		
		//Are we storing or retrieving?
		private string m_TransferType;
		
		//Filename for the transfer log
		private string m_LogFileName;
		
		//Is that listitem currently active?/
		private bool m_Active;
		
		//Pointers to the Item and Main form that started the transfer.
		//This allows us to access them to update the progress and other
		//statistics on the display.
		private ListViewItem m_Item;
		private frmMain m_Form;
		
		//Current numeric status of the process. Position complete etc.
		private long m_Count;
		/// <summary>
		/// Total length reported by Progress. It stays 0 until the first Progress event, so
		/// getPercentage gives 0 and getTimeRemaining gives an empty string.
		/// </summary>
		private long m_Size;
		
		//Try this many times before giving up.
		private long m_RetryCount = 30;
		
		//Set if the transfer is aborted - prevents ftp retry
		private bool m_Aborted = false;
		
		/// <summary>
		/// Only configures the component and fields; nothing connects until Store or Retrieve is
		/// called.
		/// </summary>
		public Transfer(ListViewItem item, frmMain form, string server, string username, string password, string localFile, string remoteFile, bool restart, bool createLog, int timeout)
		{
			//Start a new instance of the ftp component for this transfer
			Ftp1 = new Ftp();
			Ftp1.Server = server;
			Ftp1.Username = username;
			Ftp1.Password = password;
			Ftp1.FileType = FileType.Binary;
			Ftp1.Restart = restart;
			Ftp1.Timeout = timeout;
			
			//Call that instances event handlers.
			Ftp1.SynchronizingObject = form;
			// The SynchronizingObject set just above makes these handlers run on the form's
			// thread, so they can change the ListView and labels directly.
			Ftp1.Progress += new FtpProgressEventHandler(Ftp1_Progress);
			Ftp1.EndGet += new FileEventHandler(Ftp1_EndGet);
			Ftp1.EndPut += new FileEventHandler(Ftp1_EndPut);
			Ftp1.Trace += new SegmentEventHandler(Ftp1_Trace);
			Ftp1.ConnectedChanged += new EventHandler(Ftp1_ConnectedChanged);
			
			//Set class variables
			m_Item = item;
			m_Form = form;
			m_LocalFile = localFile;
			m_RemoteFile = remoteFile;
			
			m_Count = 0;
			m_Size = 0;
			
			m_Status = "Queued";
			// A negative start marks a transfer not yet begun; getTransferRate returns an empty
			// string while it stays below zero.
			m_Start = -1;
			
			m_TransferType = "";
			
			m_LogFileName = "";
			
			if (createLog) {
				// Tick-stamped names give each logged transfer its own file in the application
				// folder.
				m_LogFileName = Application.StartupPath + "\\xferman-" + DateTime.Now.Ticks.ToString() + ".log";
			}
		}

		/// <summary>
		/// Write-only; read by updateProgress and cleanup to decide whether the form's detail
		/// labels belong to this transfer.
		/// </summary>
		public bool Active {
			set {
				//We want to know if this item is the current list item so that we can
				//make necessary updates to the interface.
				m_Active = value;
			}
		}

		public void Store()
		{
			//Set status and start time
			m_Status = "Storing ...";
			m_TransferType = "Store";
			// Ticks are 100-nanosecond units, which is why the rate code multiplies by
			// TimeSpan.TicksPerSecond.
			m_Start = DateTime.Now.Ticks;
			//Update progress
			updateProgress();
			//Call Ftp
			Ftp1.BeginPut(m_LocalFile, m_RemoteFile, null);
		}

		public void Retrieve()
		{
			//Set Status and start time
			m_Status = "Retrieving ...";
			m_TransferType = "Retrieve";
			// endTransfer also calls Retrieve on a retry, which resets the start time, so rate and
			// time left are measured from the latest attempt.
			m_Start = DateTime.Now.Ticks;
			//Update Progress
			updateProgress();
			//Call Ftp
			Ftp1.BeginGet(m_RemoteFile, m_LocalFile, null);
		}
		
		public void Cleanup(bool abort)
		{
			cleanup(abort);
		}

		//Ftp Progress event handler
		private void Ftp1_Progress(object sender, FtpProgressEventArgs e)
		{
			//Update transfer length
			m_Count = e.Position;
			m_Size = e.Length;
			//Update Progress
			updateProgress();
		}
		
		//Ftp Connection Change Handler
		private void Ftp1_ConnectedChanged(System.Object sender, System.EventArgs e)
		{
			//Update Progress
			updateProgress();
		}

		//Ftp End File Retrieve Handler
		private void Ftp1_EndGet(object sender, FileEventArgs e)
		{
			endTransfer(e);
		}

		//Ftp End File Store Handler
		private void Ftp1_EndPut(object sender, FileEventArgs e)
		{
			endTransfer(e);
		}

		//Ftp Reply Trace Handler - for Transfer Log
		private void Ftp1_Trace(object sender, SegmentEventArgs e)
		{
			// The log file is opened in Append mode, written and closed for every segment, with
			// "--->" for sent lines and "<---" for received ones.
			if (m_LogFileName != "") {
				string txt;
				if (e.Segment.Sent) {
					txt = "\r\n---> ";
				} else {
					txt = "\r\n<--- ";
				}
				txt = txt + e.Segment.ToString();
				System.IO.FileStream f = new System.IO.FileStream(m_LogFileName, System.IO.FileMode.Append, System.IO.FileAccess.Write);
				byte[] bytes = System.Text.Encoding.Default.GetBytes(txt);
				f.Write(bytes, 0, bytes.Length);
				f.Close();
			}
			//For display on the main form, show the last reply from the remote host.
			if (e.Segment.Sent == false) {
				//Strip the CRLF out to display properly in the column.
				m_LastReply = e.Segment.ToString().Replace("\r\n", " ");
			}
			// Every traced segment also refreshes the display, so the reply column follows the
			// conversation.
			updateProgress();
		}

		//Handles Retrieve and Store End methods
		private void endTransfer(FileEventArgs e)
		{
			if (e.Exception == null) {
				//No Exception, transfer finished
				m_Status = "Done";
				try {
					// Errors from Close are ignored because the transfer has already finished.
					Ftp1.Close();
				} catch {
				}
			} else {
				//An Exception occurred
				m_Status = "Error";
				m_LastReply = e.Exception.Message.Replace(Environment.NewLine, " ");
				updateProgress();
				m_RetryCount -= 1;
				// The count is decremented before this test, so starting from 30 gives at most 30
				// attempts in all. Failed stores are never retried, and an aborted transfer is not
				// retried.
				if (m_RetryCount > 0 & !m_Aborted & m_TransferType == "Retrieve") {
					//Retry the transfer
					Retrieve();
				}
			}
		}

		//Handles the visual output of the transfer progress
		private void updateProgress()
		{
			//Check if done
			if (m_Status == "Done") {
				//Tidy up
				cleanup(false);
			} else {
				//Check if current progress has changed, if so update the listitem
				if (Convert.ToString(getPercentage()) != m_Item.SubItems[3].Text) {
					// Columns 3 to 5 must already exist on the item. Comparing first avoids
					// rewriting cells that have not changed.
					m_Item.SubItems[3].Text = Convert.ToString(getPercentage());
				}
				//Check if Status has changed, if so update the listitem
				if (m_Status != m_Item.SubItems[4].Text) {
					m_Item.SubItems[4].Text = m_Status;
				}
				//Check if LastReply has changed, if so update the listitem
				if (m_LastReply != m_Item.SubItems[5].Text) {
					m_Item.SubItems[5].Text = m_LastReply;
				}
				//Check if this transfer is the selected item, if so update the dispaly
				//on the main form
				if (m_Active) {
					m_Form.lblLocalFile.Text = m_LocalFile;
					m_Form.lblRemoteFile.Text = m_RemoteFile;
					m_Form.lblTransferRate.Text = getTransferRate();
					m_Form.lblTransferType.Text = m_TransferType;
					m_Form.lblTimeRemaining.Text = getTimeRemaining();
					// A maximum of 100 matches the range returned by getPercentage.
					m_Form.Progress.Maximum = 100;
					m_Form.Progress.Value = getPercentage();
				}
			}
		}
		
		//Returns an approx time remaining for the transfer to complete
		private string getTimeRemaining()
		{
			if (m_Size < 1) {
				return "";
			}
			long currentTime = DateTime.Now.Ticks - m_Start;
			if (currentTime < 1) {
				return "";
			}
			// Example: 5,000,000 bytes after 2 s (20,000,000 ticks) gives 2,500,000 B/s; with a
			// size of 10,000,000 the remaining 5,000,000 bytes give 2, shown as "2 Seconds".
			long bytespersecond = m_Count * TimeSpan.TicksPerSecond / currentTime;
			if (bytespersecond < 1) {
				return "";
			}
			long remainingbytes = m_Size - m_Count;
			long timeremaining = remainingbytes / bytespersecond;
			if (timeremaining < 0) {
				timeremaining = 0;
			}

			// The thresholds are strict, so 3600 s shows as "60 Minutes"; 5400 s gives 1.5 hours,
			// which rounds to "2 Hours".
			if (timeremaining > 3600) {
				return (timeremaining / 3600d).ToString("0") + " Hours";
			} else if (timeremaining > 60) {
				return (timeremaining / 60d).ToString("0") + " Minutes";
			} else {
				return timeremaining.ToString("0") + " Seconds";
			}
		}
		
		//Returns percentage complete
		private int getPercentage()
		{
			try {
				if (m_Size > 0) {
					// Integer division truncates, for example 100*250/1000 = 25. If the Int16
					// conversion throws, the catch reports 100.
					return Convert.ToInt16(100 * m_Count / m_Size);
				} else {
					return 0;
				}
			} catch {
				return 100;
			}
		}
		
		//Returns transfer rate in bytes per second
		private string getTransferRate()
		{
			//If no transfer process has been set then return an empty string.
			if (m_Start < 0) {
				return "";
			}
			
			long bytespersecond = 0;
			
			//Work out time elapsed since start of process
			long currentTime = DateTime.Now.Ticks - m_Start;
			if (currentTime > 0) {
				//Work out bytes per second
				bytespersecond = m_Count * TimeSpan.TicksPerSecond / currentTime;
			}
			
			if (bytespersecond > 0) {
				// MBps divides by 1024², but the KBps cut-off is 1000 with a divisor of 1024, so
				// 1010 B/s shows as "1.0 KBps".
				if (bytespersecond > 1048576) { // 1024^2
					return (bytespersecond / 1048576d).ToString("0.0") + " MBps";
				} else if (bytespersecond > 1000) {
					return (bytespersecond / 1024d).ToString("0.0") + " KBps";
				} else {
					return Convert.ToString(bytespersecond) + " Bps";
				}
			} else {
				return "";
			}
		}

		//Clean up the class
		private void cleanup(bool abort)
		{
			//Remove the form tranfer stats if this item is the transfer
			//currently being displayed
			if (m_Active) {
				m_Form.ClearStats();
			}
			
			//Remove the item from the main listview if it is there			
			try {
				// Exceptions are swallowed, so calling cleanup after the row is gone does not
				// throw here.
				m_Form.lvwTransfer.Items.Remove(m_Item);
			} catch {
			}
			
			//If we got the abort flag then abort the transfer.
			if (abort) {
				// The flag is set before Abort so that any failed end event which follows skips
				// the retry in endTransfer.
				m_Aborted = true;
				Ftp1.Abort();
			}
		}
	}
}
