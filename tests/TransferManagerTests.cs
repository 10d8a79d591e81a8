/*
 * The Transfer Manager's jobs: its window queues Transfers on the local FTP server and follows
 * them in the list, the labels and the bar.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TransferManager;
using Xunit;

/// <summary>
/// Runs TransferManager's frmMain against the local FTP server. Open fills the server, login, local
/// and remote paths and the log switch. cmdStore and cmdRetrieve each queue a transfer as a row in
/// lvwTransfer. The row leaves the list when the transfer is done, reads Error once retries run
/// out, and is removed at once by Abort. With chkLog set, a trace named xferman-*.log is written in
/// the program folder, and the tests count commands in it.
/// </summary>
public class TransferManagerTests
{
	static frmMain Open(string local, string remote, bool log = false)
	{
		frmMain form = new frmMain();
		form.Show();
		form.txtServer.Text = "127.0.0.1";
		form.txtUser.Text = "test";
		form.txtPassword.Text = "test";
		form.txtLocal.Text = local;
		form.txtRemote.Text = remote;
		form.chkLog.Checked = log;
		return form;
	}

	[Fact]
	public void WindowShowsTheListAndDetails()
	{
		Ui.Run(() =>
		{
			frmMain form = Open("", "");
			// The list has six columns, and the detail labels and progress bar are visible with
			// nothing queued.
			Assert.Equal(6, form.lvwTransfer.Columns.Count);
			Assert.True(form.lblLocalFile.Visible && form.Progress.Visible);
			form.Close();
		});
	}

	[Fact]
	public void UploadAndDownloadArriveWhole()
	{
		string folder = MPutTests.MakeFolder(), name = "t-" + Guid.NewGuid().ToString("N") + ".bin";
		Ui.Run(() =>
		{
			frmMain form = Open(Path.Combine(folder, "a.bin"), "~/" + name);
			form.cmdStore.PerformClick();
			// The row appears right after the click, before the transfer finishes.
			Assert.Single(form.lvwTransfer.Items);
			// An empty list means the transfer has finished and its row was removed.
			Assert.True(Ui.Wait(() => form.lvwTransfer.Items.Count == 0));
			Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "a.bin")), File.ReadAllBytes(Path.Combine(Ui.ServerHome, name)));

			form.txtLocal.Text = Path.Combine(folder, "back.bin");
			form.cmdRetrieve.PerformClick();
			Assert.True(Ui.Wait(() => form.lvwTransfer.Items.Count == 0));
			Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "a.bin")), File.ReadAllBytes(Path.Combine(folder, "back.bin")));
			form.Close();
		});
	}

	static int Count(string log, string text)
	{
		// Occurrences are counted by splitting: the number of pieces minus one. For example, "a X
		// b X" split on "X" gives three pieces, so the count is 2.
		return File.ReadAllText(log).Split(new[] { text }, StringSplitOptions.None).Length - 1;
	}

	/// <summary>Queues a download of a file the server lacks, with a log, and selects its row.</summary>
	static frmMain QueueMissing(string local, out string log)
	{
		// Old logs are deleted first so that the log found afterwards belongs to this queue.
		// SingleOrDefault can still give null if the log has not been written yet, which is why
		// the tests look again.
		foreach (string old in Directory.GetFiles(Application.StartupPath, "xferman-*.log"))
			File.Delete(old);
		frmMain form = Open(local, "~/missing-" + Guid.NewGuid().ToString("N"), true);
		form.cmdRetrieve.PerformClick();
		// Selecting the row fills the detail labels that are checked later.
		form.lvwTransfer.Items[0].Selected = true;
		log = Directory.GetFiles(Application.StartupPath, "xferman-*.log").SingleOrDefault();
		return form;
	}

	[Fact]
	public void FailedDownloadIsRetriedThirtyTimesAndLogged()
	{
		string local = Path.Combine(MPutTests.MakeFolder(), "missing.bin");
		Ui.Run(() =>
		{
			string log;
			frmMain form = QueueMissing(local, out log);
			ListViewItem row = form.lvwTransfer.Items[0];
			// Waits up to 60 for the row's fifth column to read Error, since every attempt on the
			// missing file has to fail first.
			Assert.True(Ui.Wait(() => row.SubItems[4].Text == "Error", 60));
			log = Directory.GetFiles(Application.StartupPath, "xferman-*.log").Single();
			// The trace holds exactly thirty RETR commands, one for each attempt.
			Assert.Equal(30, Count(log, "---> RETR"));
			Assert.Contains("No such file", File.ReadAllText(log));
			Assert.Equal(local, form.lblLocalFile.Text);
			Assert.Equal("Retrieve", form.lblTransferType.Text);
			form.Close();
		});
	}

	[Fact]
	public void AbortRemovesTheRowAndStopsTheTransfer()
	{
		string local = Path.Combine(MPutTests.MakeFolder(), "missing.bin");
		Ui.Run(() =>
		{
			string log;
			frmMain form = QueueMissing(local, out log);
			// Waits until at least two RETR commands are logged, so Abort lands while the download
			// is being retried.
			Assert.True(Ui.Wait(() => (log = Directory.GetFiles(Application.StartupPath, "xferman-*.log").SingleOrDefault()) != null && Count(log, "---> RETR") >= 2));
			form.cmdAbort.PerformClick();
			Assert.Empty(form.lvwTransfer.Items);
			Assert.Equal("", form.lblLocalFile.Text);
			int tries = Count(log, "---> RETR");
			// The condition never holds, so this only lets a short time pass. An unchanged count
			// afterwards shows that no attempt ran after Abort.
			Ui.Wait(() => false, 1);
			Assert.Equal(tries, Count(log, "---> RETR"));
			form.Close();
		});
	}
}
