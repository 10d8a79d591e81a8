/*
 * MGet's jobs, driven through its window as a user drives it.
 */
extern alias MGetProgram;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using frmMain = MGetProgram::MGet.frmMain;

/// <summary>
/// Drives MGet's main window as a user would, against the local FTP server whose files lie under
/// Ui.ServerHome. Each test makes a remote folder with MakeRemote, fills the form through Open and
/// presses Get Files through Ui.Press. Ui.Press answers the message boxes with the given results in
/// the order the boxes appear. Results are checked in the log box, in the downloaded files and, for
/// traces, in StreamPut.log beside the program. Menu items are reached by position through Ui.Menu.
/// </summary>
public class MGetTests
{
	const string APP = "PowerTCP MGET Demo";

	/// <summary>A folder on the server made like MPutTests.MakeFolder, and its name.</summary>
	static string MakeRemote(int count = 1)
	{
		// A fresh GUID name on each call keeps tests from sharing or colliding on server folders.
		string remote = "g-" + Guid.NewGuid().ToString("N");
		// The folder is built locally by MPutTests.MakeFolder and moved under the server home, so
		// the server holds a.bin, b0.txt and onward, and sub/c.txt without any upload.
		Directory.Move(MPutTests.MakeFolder(count), Path.Combine(Ui.ServerHome, remote));
		return remote;
	}

	static frmMain Open(string remote, string local)
	{
		frmMain form = Ui.Start<frmMain>(APP);
		form.txtHost.Text = "127.0.0.1";
		form.txtUser.Text = "test";
		form.txtPass.Text = "test";
		form.txtWildcard.Text = "~/" + remote + "/*";
		form.txtLocalRoot.Text = local;
		return form;
	}

	static string NewLocal()
	{
		// This path does not exist yet, so the first Get into it raises no replace prompt and a
		// second Get does.
		return Path.Combine(Path.GetTempPath(), "mget-" + Guid.NewGuid().ToString("N"));
	}

	/// <summary>Clicks Get Files and answers the message boxes as given.</summary>
	static Ui.Answers Get(frmMain form, params DialogResult[] answers)
	{
		// With no callbacks, only the listed message-box answers are given.
		return Get(form, null, null, answers);
	}

	static Ui.Answers Get(frmMain form, Func<Form, bool> onDialog, Action onMessage, params DialogResult[] answers)
	{
		return Ui.Press(form.cmdGet, onDialog, onMessage, answers);
	}


	[Fact]
	public void StartRestoresWhatClosingSaved()
	{
		Ui.Run(() =>
		{
			frmMain form = Ui.Start<frmMain>(APP);
			// These are the defaults before anything is saved: the program's own folder and
			// ~/MGETTest.
			Assert.Equal(Application.StartupPath, form.txtLocalRoot.Text);
			Assert.Equal("~/MGETTest", form.txtWildcard.Text);
			form.txtHost.Text = "127.0.0.1";
			form.txtUser.Text = "test";
			// With the password still empty Get is disabled, and filling the password enables it.
			Assert.False(form.cmdGet.Enabled);
			form.txtPass.Text = "secret";
			Assert.True(form.cmdGet.Enabled);
			form.txtLocalRoot.Text = "/tmp/saved";
			// Two menu choices and the port are changed so the reopened form can show that all of
			// them were kept.
			Ui.Menu(form, 1, 0, 1).PerformClick();
			Ui.Menu(form, 1, 1, 1).PerformClick();
			form.txtPort.Text = "2121";
			// Menu item 0,0 closes the form, which saves its settings, and the new frmMain below
			// reads them back.
			Ui.Menu(form, 0, 0).PerformClick();

			form = new frmMain();
			form.Show();
			Assert.Equal("secret", form.txtPass.Text);
			Assert.Equal("/tmp/saved", form.txtLocalRoot.Text);
			Assert.True(Ui.Menu(form, 1, 0, 1).Checked);
			Assert.True(Ui.Menu(form, 1, 1, 1).Checked);
			Assert.Equal("2121", form.txtPort.Text);
			Assert.True(form.cmdGet.Enabled);
			form.Close();
		});
	}

	[Fact]
	public void GetDownloadsTheFolderRecursively()
	{
		string remote = MakeRemote(), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			form.chkRecursive.Checked = true;
			Get(form);
			// With recursion three files arrive: a.bin, b0.txt and sub/c.txt.
			Assert.Contains("Successfully retrieved 3 files.", form.txtLog.Text);
			Assert.Contains("Process complete.", form.txtLog.Text);
			// a.bin holds 300000 patterned bytes, so a byte-for-byte compare catches a transfer
			// that is truncated or altered.
			Assert.Equal(File.ReadAllBytes(MPutTests.Remote(remote, "a.bin")), File.ReadAllBytes(Path.Combine(local, "a.bin")));
			Assert.Equal("hello c", File.ReadAllText(Path.Combine(local, "sub", "c.txt")));

			// The folder exists now: No to the replace prompt leaves it alone.
			form.txtLog.Clear();
			// No answers the replace prompt for the existing local folder, and nothing is
			// transferred or logged.
			Ui.Answers answers = Get(form, DialogResult.No);
			Assert.Contains("already exists", answers.Shown[0]);
			Assert.Equal("", form.txtLog.Text);
			form.Close();
		});
	}

	[Fact]
	public void GetWithoutRecursiveLeavesSubfoldersAndWorksActive()
	{
		string remote = MakeRemote(), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			// Clearing passive makes the transfer run in active mode.
			form.chkPassive.Checked = false;
			Get(form);
			// Only the two top-level files arrive, and no local sub folder is created.
			Assert.Contains("Successfully retrieved 2 files.", form.txtLog.Text);
			Assert.False(Directory.Exists(Path.Combine(local, "sub")));
			form.Close();
		});
	}

	[Fact]
	public void SynchronizeFetchesOnlyChangedFilesAndRestartResumes()
	{
		string remote = MakeRemote(), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			Get(form);
			// The local b0.txt now differs from the server's copy, so synchronize should fetch
			// only that file.
			File.WriteAllText(Path.Combine(local, "b0.txt"), "old");
			Ui.Find<CheckBox>(form, "chkSynchronize").Checked = true;
			// Yes answers the replace prompt for the existing local folder.
			Get(form, DialogResult.Yes);
			Assert.Contains("Successfully retrieved 1 files.", form.txtLog.Text);
			Assert.Equal("hello b0", File.ReadAllText(Path.Combine(local, "b0.txt")));

			Ui.Find<CheckBox>(form, "chkSynchronize").Checked = false;
			form.chkRestart.Checked = true;
			// With restart on, the five local bytes "XXXXX" count as already received, so the
			// server's "hello b0" is fetched from offset 5. That adds " b0" and gives "XXXXX b0".
			File.WriteAllText(Path.Combine(local, "b0.txt"), "XXXXX");
			Get(form, DialogResult.Yes);
			Assert.Equal("XXXXX b0", File.ReadAllText(Path.Combine(local, "b0.txt")));
			form.Close();
		});
	}

	[Fact]
	public void FailuresAreLogged()
	{
		Ui.Run(() =>
		{
			frmMain form = Open("none", NewLocal());
			// A port that is not a number, and after it a wrong password, each end with an ERROR
			// line in the log.
			form.txtPort.Text = "x";
			Get(form);
			Assert.Contains("ERROR: ", form.txtLog.Text);
			form.txtPort.Text = "21";
			form.txtPass.Text = "wrong";
			Get(form);
			Assert.Contains("ERROR: ", form.txtLog.Text);
			// After a failure the Get button can be used again.
			Assert.True(form.cmdGet.Enabled);
			form.Close();
		});
	}

	[Fact]
	public void ConfirmAsksForEachFile()
	{
		string remote = MakeRemote(3), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			Ui.Find<CheckBox>(form, "chkConfirm").Checked = true;
			// MakeRemote(3) gives four top-level files. Yes takes the first, No skips the second
			// and Cancel ends the asking, so three boxes appear and one file lands. The last Yes
			// is never used.
			Ui.Answers answers = Get(form, DialogResult.Yes, DialogResult.No, DialogResult.Cancel, DialogResult.Yes);
			Assert.Equal(3, answers.Shown.Count);
			Assert.Contains("Successfully retrieved 1 files.", form.txtLog.Text);
			Assert.Single(Directory.GetFiles(local));
			form.Close();
		});
	}

	[Fact]
	public void AbortStopsTheFileInFlight()
	{
		string remote = MakeRemote(), local = NewLocal();
		// SetLength makes a 200 MiB file (200L << 20 = 209715200 bytes) without writing data,
		// large enough that the download is still running when Abort fires.
		using (FileStream big = File.Create(MPutTests.Remote(remote, "big.bin")))
			big.SetLength(200L << 20);
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			form.txtWildcard.Text = "~/" + remote + "/big.bin";
			using (Timer abort = new Timer())
			{
				abort.Interval = 20;
				// This Windows Forms timer ticks on the UI thread every 20 ms while Get runs. It
				// presses Abort only once the button is enabled and the progress bar has moved, so
				// the abort lands mid-file.
				abort.Tick += delegate { if (form.cmdAbort.Enabled && form.ProgressCurrent.Value > 0) form.cmdAbort.PerformClick(); };
				abort.Start();
				Get(form);
			}
			Assert.Contains("Transfer was aborted while retrieving", form.txtLog.Text);
			Assert.Contains("Transfer aborted. 1 were skipped.", form.txtLog.Text);
			// The partial local copy is shorter than the server's file.
			Assert.True(new FileInfo(Path.Combine(local, "big.bin")).Length < 200L << 20);
			form.Close();
		});
	}

	[Fact]
	public void SelectDirTakesTheChosenFolder()
	{
		// ChooseFolder picks only among the folders directly under the browser's first node, so
		// the test folder is made on the Desktop.
		string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "select-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Ui.Run(() =>
		{
			frmMain form = Open("select", "/tmp");
			using (new Ui.Answers(Dialogs.ChooseFolder(folder)))
				Ui.Click(form, "cmdSelectDir");
			Assert.Equal(folder, form.txtLocalRoot.Text);
			form.Close();
		});
	}

	[Fact]
	public void CompressionFullAndArchive()
	{
		string remote = MakeRemote(), local = NewLocal();
		// StreamPut.log is deleted first so that the assertions read only this run's trace.
		string log = Path.Combine(Application.StartupPath, "StreamPut.log");
		File.Delete(log);
		// The server holds z.gz, a gzip of the three bytes "ABC".
		using (GZipStream zip = new GZipStream(File.Create(MPutTests.Remote(remote, "z.gz")), CompressionMode.Compress))
			zip.Write(new byte[] { 65, 66, 67 }, 0, 3);
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			// Menu item 1,4 turns on the trace file, and 1,0,2 selects the mode whose trace shows
			// MODE Z.
			Ui.Menu(form, 1, 4).PerformClick();
			Ui.Menu(form, 1, 0, 2).PerformClick();
			form.txtWildcard.Text = "~/" + remote + "/a.bin";
			Get(form);
			Assert.Contains("---> MODE Z", File.ReadAllText(log));
			Assert.Equal(File.ReadAllBytes(MPutTests.Remote(remote, "a.bin")), File.ReadAllBytes(Path.Combine(local, "a.bin")));

			// In mode 1,0,1, z.gz arrives unpacked as "ABC", and Yes answers the replace prompt.
			Ui.Menu(form, 1, 0, 1).PerformClick();
			form.txtWildcard.Text = "~/" + remote + "/z.gz";
			Get(form, DialogResult.Yes);
			Assert.Equal("ABC", File.ReadAllText(Path.Combine(local, "z.gz")));
			form.Close();
		});
	}

	[Fact]
	public void TlsChecksTheServerCertificate()
	{
		string remote = MakeRemote(), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			// The client certificate is chosen first, through menu item 1,3,0 and the certificate
			// dialog.
			using (new Ui.Answers(Dialogs.PickTestClient))
				Ui.Menu(form, 1, 3, 0).PerformClick();
			Ui.Menu(form, 1, 1, 1).PerformClick();
			// Yes accepts the server certificate whose CA is not trusted, and the download goes
			// on.
			Ui.Answers answers = Get(form, DialogResult.Yes);
			Assert.Contains("CA was not trusted", answers.Shown[0]);
			Assert.Contains("Successfully retrieved 2 files.", form.txtLog.Text);

			// After 1,2,0 and 1,1,2, and with the local folder removed so that no replace prompt
			// appears, the Get shows no box at all.
			Ui.Menu(form, 1, 2, 0).PerformClick();
			Ui.Menu(form, 1, 1, 2).PerformClick();
			Directory.Delete(local, true);
			answers = Get(form);
			Assert.Empty(answers.Shown);
			Assert.Equal("hello b0", File.ReadAllText(Path.Combine(local, "b0.txt")));
			form.Close();
		});
	}

	[Fact]
	public void ClientCertificateIsPresentedWhenAsked()
	{
		string remote = MakeRemote(), local = NewLocal();
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			Ui.Menu(form, 1, 1, 2).PerformClick();
			Ui.Menu(form, 1, 2, 0).PerformClick();
			// OK answers the message box about the server's request, and PickTestClient answers
			// the certificate dialog.
			Ui.Answers answers = Get(form, Dialogs.PickTestClient, null, DialogResult.OK);
			Assert.Contains("requesting a client certificate", answers.Shown[0]);
			// Menu item 1,3 shows the chosen certificate's issuer in brackets.
			Assert.Contains("[Test CA]", Ui.Menu(form, 1, 3).Text);
			Assert.Contains("Successfully retrieved 2 files.", form.txtLog.Text);
			// The server's TLS log shows that the certificate was actually presented, not only
			// chosen.
			Assert.Contains("Client: CN = Test Client", Dialogs.ServerLog());
			form.Close();
		});
	}

	[Fact]
	public void LogToFileTracesTheSessionWithoutThePassword()
	{
		string remote = MakeRemote(), local = NewLocal();
		string log = Path.Combine(Application.StartupPath, "StreamPut.log");
		File.Delete(log);
		Ui.Run(() =>
		{
			frmMain form = Open(remote, local);
			Ui.Menu(form, 1, 4).PerformClick();
			Get(form);
			string text = File.ReadAllText(log);
			// The password is masked in the trace, and the plain "PASS test" must not appear.
			Assert.Contains("---> PASS ********", text);
			Assert.DoesNotContain("PASS test", text);
			Assert.Contains("---> RETR", text);
			form.Close();
		});
	}

	[Fact]
	public void AboutOpensAndCloses()
	{
		Ui.Run(() =>
		{
			frmMain form = Ui.Start<frmMain>(APP);
			string title = null;
			// The About box is closed with its cmdOK button, and its caption is kept for the
			// check.
			using (new Ui.Answers(f => { title = f.Text; Ui.Click(f, "cmdOK"); return true; }))
				Ui.Menu(form, 2, 0).PerformClick();
			Assert.Equal("About " + APP, title);
			form.Close();
		});
	}
}
