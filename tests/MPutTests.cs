/*
 * MPut's jobs, driven through its window as a user drives it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Drives MPut's main window as a user would, against the local FTP server whose files lie under
/// Ui.ServerHome. MakeFolder and Remote are also used by the MGet and Transfer Manager tests. Each
/// test builds a local folder with MakeFolder, fills the form through Open and presses Put Files
/// through Put. Put always answers a replace prompt with Yes before the answers the test gives.
/// Results are checked on the server's copies, in the log box and in the StreamPut.log trace.
/// </summary>
public class MPutTests
{
	const string APP = "PowerTCP MPUT Demo";

	/// <summary>A local folder of files b0.txt .. b{count-1}.txt, a.bin and sub/c.txt.</summary>
	public static string MakeFolder(int count = 1)
	{
		// The folder is named by a GUID so tests never share files.
		string folder = Path.Combine(Path.GetTempPath(), "ftp-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "sub"));
		// a.bin holds 300000 bytes of i*7 % 251, such as 0, 7, 14 … 245, then 252 % 251 = 1.
		// Binary transfers are checked against this byte for byte.
		File.WriteAllBytes(Path.Combine(folder, "a.bin"), Enumerable.Range(0, 300000).Select(i => (byte)(i * 7 % 251)).ToArray());
		// There are count text files, each holding "hello b" plus its index. With count 3 that
		// makes four top-level files with a.bin.
		for (int i = 0; i < count; i++)
			File.WriteAllText(Path.Combine(folder, "b" + i + ".txt"), "hello b" + i);
		File.WriteAllText(Path.Combine(folder, "sub", "c.txt"), "hello c");
		return folder;
	}

	static MPut.frmMain Open(string folder, string remote)
	{
		MPut.frmMain form = Ui.Start<MPut.frmMain>(APP);
		form.txtHost.Text = "127.0.0.1";
		form.txtUser.Text = "test";
		form.txtPass.Text = "test";
		// The wildcard joins the folder and * with a backslash to select every file in it.
		form.txtWildcard.Text = folder + "\\*";
		form.txtRemoteRoot.Text = "~/" + remote;
		return form;
	}

	/// <summary>Clicks Put Files, answers the replace prompt Yes and the next boxes as given.</summary>
	static Ui.Answers Put(MPut.frmMain form, params DialogResult[] more)
	{
		return Put(form, null, null, more);
	}

	static Ui.Answers Put(MPut.frmMain form, Func<Form, bool> onDialog, Action onMessage, params DialogResult[] more)
	{
		// Yes is put first for the replace prompt that Put raises before anything else, so callers
		// list only the later boxes. The tests count that prompt as Shown[0].
		return Ui.Press(form.cmdPut, onDialog, onMessage, new[] { DialogResult.Yes }.Concat(more).ToArray());
	}

	public static string Remote(string remote, string file = "")
	{
		// With file left empty, Path.Combine returns the folder itself, which
		// ConfirmAsksForEachFile lists with Directory.GetFiles.
		return Path.Combine(Ui.ServerHome, remote, file);
	}


	[Fact]
	public void StartRestoresWhatClosingSaved()
	{
		Ui.Run(() =>
		{
			MPut.frmMain form = Open("/tmp", "saved");
			// Open fills host, user and password, which is enough to enable Put, and clearing the
			// password disables it again.
			Assert.True(form.cmdPut.Enabled);
			form.txtPass.Text = "";
			Assert.False(form.cmdPut.Enabled);
			form.txtPass.Text = "secret";
			form.chkRecursive.Checked = true;
			Ui.Menu(form, 1, 0, 2).PerformClick();
			Ui.Menu(form, 1, 1, 2).PerformClick();
			form.txtPort.Text = "2990";
			// Menu item 0,0 closes and disposes the form, and the new frmMain below reads back
			// what it saved.
			Ui.Menu(form, 0, 0).PerformClick();
			Assert.True(form.IsDisposed);

			form = new MPut.frmMain();
			form.Show();
			Assert.Equal("secret", form.txtPass.Text);
			Assert.Equal("~/saved", form.txtRemoteRoot.Text);
			Assert.True(form.chkRecursive.Checked);
			Assert.True(Ui.Menu(form, 1, 0, 2).Checked);
			Assert.True(Ui.Menu(form, 1, 1, 2).Checked);
			Assert.Equal("2990", form.txtPort.Text);
			Assert.True(form.cmdPut.Enabled);
			form.Close();
		});
	}

	[Fact]
	public void PutUploadsTheFolderRecursively()
	{
		string folder = MakeFolder(), remote = "put-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			form.chkRecursive.Checked = true;
			Put(form);
			// With recursion three files are stored, a.bin, b0.txt and sub/c.txt, and a.bin is
			// compared byte for byte.
			Assert.Contains("Successfully stored 3 files.", form.txtLog.Text);
			Assert.Contains("Process complete.", form.txtLog.Text);
			Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "a.bin")), File.ReadAllBytes(Remote(remote, "a.bin")));
			Assert.Equal("hello c", File.ReadAllText(Remote(remote, "sub/c.txt")));
			form.Close();
		});
	}

	[Fact]
	public void PutWithoutRecursiveLeavesSubfoldersAndWorksActive()
	{
		string folder = MakeFolder(), remote = "put-flat-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			form.chkPassive.Checked = false;
			Put(form);
			// With passive cleared, only the two top-level files are sent in active mode, and the
			// server gets no sub folder.
			Assert.Contains("Successfully stored 2 files.", form.txtLog.Text);
			Assert.False(Directory.Exists(Remote(remote, "sub")));
			form.Close();
		});
	}

	[Fact]
	public void SynchronizeSendsOnlyChangedFilesAndRestartResumes()
	{
		string folder = MakeFolder(), remote = "sync-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			Put(form);
			File.WriteAllText(Path.Combine(folder, "b0.txt"), "changed b0");
			Ui.Find<CheckBox>(form, "chkSynchronize").Checked = true;
			Put(form);
			// Synchronize sends b0.txt alone, because it is the only file changed since the first
			// Put.
			Assert.Contains("Successfully stored 1 files.", form.txtLog.Text);
			Assert.Equal("changed b0", File.ReadAllText(Remote(remote, "b0.txt")));

			// A partial copy on the server is completed from its length on.
			Ui.Find<CheckBox>(form, "chkSynchronize").Checked = false;
			form.chkRestart.Checked = true;
			// The server copy is cut to the seven bytes "XXXXXXX". Restart then sends the local
			// "changed b0" from offset 7, which is " b0", giving "XXXXXXX b0".
			File.WriteAllText(Remote(remote, "b0.txt"), "XXXXXXX");
			Put(form);
			Assert.Equal("XXXXXXX b0", File.ReadAllText(Remote(remote, "b0.txt")));
			form.Close();
		});
	}

	[Fact]
	public void FailuresAreLogged()
	{
		Ui.Run(() =>
		{
			MPut.frmMain form = Open("/tmp", "none");
			// A malformed port, and then a host in the reserved .invalid domain, both fail and log
			// ERROR, and Put is enabled again afterwards.
			form.txtPort.Text = "2x";
			Put(form);
			Assert.Contains("ERROR: ", form.txtLog.Text);
			form.txtPort.Text = "21";
			form.txtHost.Text = "no-such-host.invalid";
			Put(form);
			Assert.Contains("ERROR: ", form.txtLog.Text);
			Assert.True(form.cmdPut.Enabled);
			form.Close();
		});
	}

	[Fact]
	public void ConfirmAsksForEachFile()
	{
		string folder = MakeFolder(3), remote = "confirm-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			Ui.Find<CheckBox>(form, "chkConfirm").Checked = true;
			// There are four top-level files. The four boxes shown are the replace prompt and
			// three confirmations. Yes stores one file, No skips one, and Cancel skips that file
			// and the last one without asking, so three files log "was cancelled" and the trailing
			// Yes goes unused.
			Ui.Answers answers = Put(form, DialogResult.Yes, DialogResult.No, DialogResult.Cancel, DialogResult.Yes);
			Assert.Equal(4, answers.Shown.Count);
			Assert.Contains("Successfully stored 1 files.", form.txtLog.Text);
			Assert.Equal(3, form.txtLog.Text.Split('\n').Count(l => l.Contains("was cancelled")));
			Assert.Single(Directory.GetFiles(Remote(remote)));
			form.Close();
		});
	}

	[Fact]
	public void AbortStopsThePut()
	{
		string folder = MakeFolder(2), remote = "abort-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			Ui.Find<CheckBox>(form, "chkConfirm").Checked = true;
			// MakeFolder(2) gives three top-level files. The onMessage callback presses Abort
			// whenever it runs with Abort enabled, and the result is all three files skipped and
			// none stored.
			Put(form, null, () => { if (form.cmdAbort.Enabled) form.cmdAbort.PerformClick(); }, DialogResult.Yes);
			Assert.Contains("Transfer was aborted while storing", form.txtLog.Text);
			Assert.Contains("Transfer aborted. 3 were skipped.", form.txtLog.Text);
			Assert.Contains("Successfully stored 0 files.", form.txtLog.Text);
			form.Close();
		});
	}

	[Fact]
	public void SelectFilesTakesTheChosenFolder()
	{
		string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "select-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Ui.Run(() =>
		{
			MPut.frmMain form = Open("/tmp", "select");
			using (new Ui.Answers(Dialogs.ChooseFolder(folder)))
				Ui.Click(form, "cmdSelectFiles");
			// MPut keeps the chosen folder as a wildcard, with \* appended.
			Assert.Equal(folder + "\\*", form.txtWildcard.Text);
			form.Close();
		});
	}

	[Fact]
	public void CompressionFullAndArchive()
	{
		string folder = MakeFolder(), remote = "compression-" + Guid.NewGuid().ToString("N");
		string log = Path.Combine(Application.StartupPath, "StreamPut.log");
		File.Delete(log);
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			// Only b*, which here is b0.txt alone, is sent.
			form.txtWildcard.Text = folder + "\\b*";
			Ui.Menu(form, 1, 4).PerformClick();
			// Menu item 1,4 turns on StreamPut.log, and 1,0,2 selects the mode whose trace shows
			// MODE Z.
			Ui.Menu(form, 1, 0, 2).PerformClick();
			Put(form);
			Assert.Contains("---> MODE Z", File.ReadAllText(log));
			Assert.Equal("hello b0", File.ReadAllText(Remote(remote, "b0.txt")));

			Ui.Menu(form, 1, 0, 1).PerformClick();
			// In mode 1,0,1 restart is disabled. The stored b0.txt is a gzip stream that
			// decompresses to the original text.
			Assert.False(form.chkRestart.Enabled);
			Put(form);
			Assert.Contains("Successfully stored 1 files.", form.txtLog.Text);
			using (GZipStream zip = new GZipStream(File.OpenRead(Remote(remote, "b0.txt")), CompressionMode.Decompress))
				Assert.Equal("hello b0", new StreamReader(zip).ReadToEnd());
			form.Close();
		});
	}

	[Fact]
	public void TlsChecksTheServerCertificate()
	{
		string folder = MakeFolder(), remote = "tls-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			using (new Ui.Answers(Dialogs.PickTestClient))
				Ui.Menu(form, 1, 3, 0).PerformClick();
			Ui.Menu(form, 1, 1, 1).PerformClick();
			Ui.Answers answers = Put(form, DialogResult.Yes);
			// Shown[0] is the replace prompt and Shown[1] the certificate warning, which reports
			// an untrusted CA but no name mismatch for 127.0.0.1.
			Assert.Equal(2, answers.Shown.Count);
			Assert.Contains("CA was not trusted", answers.Shown[1]);
			Assert.DoesNotContain("name was invalid", answers.Shown[1]);
			Assert.Contains("Successfully stored 2 files.", form.txtLog.Text);

			// With the CA ignored, a name that is not the certificate's is reported, and No ends it.
			Ui.Menu(form, 1, 2, 0).PerformClick();
			form.txtHost.Text = "localhost";
			// No to the name warning ends the session with an ERROR line in the log.
			answers = Put(form, DialogResult.No);
			Assert.Contains("name was invalid", answers.Shown[1]);
			Assert.DoesNotContain("CA was not trusted", answers.Shown[1]);
			Assert.Contains("ERROR: ", form.txtLog.Text);

			// Implicit TLS on its own port, nothing to report.
			form.txtHost.Text = "127.0.0.1";
			Ui.Menu(form, 1, 1, 2).PerformClick();
			// Choosing menu item 1,1,2 also sets the port to 990.
			Assert.Equal("990", form.txtPort.Text);
			File.Delete(Remote(remote, "b0.txt"));
			answers = Put(form);
			// Only the replace prompt appears, with no certificate warning.
			Assert.Single(answers.Shown);
			Assert.Contains("Successfully stored 2 files.", form.txtLog.Text);
			Assert.Equal("hello b0", File.ReadAllText(Remote(remote, "b0.txt")));
			form.Close();
		});
	}

	[Fact]
	public void ClientCertificateIsPresentedWhenAsked()
	{
		string folder = MakeFolder(), remote = "client-cert-" + Guid.NewGuid().ToString("N");
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			Ui.Menu(form, 1, 1, 1).PerformClick();
			Ui.Menu(form, 1, 2, 0).PerformClick();
			Ui.Answers answers = Put(form, Dialogs.PickTestClient, null, DialogResult.OK);
			// Shown[1] reports the server's request. OK answers that box and PickTestClient
			// answers the certificate dialog that follows.
			Assert.Contains("requesting a client certificate", answers.Shown[1]);
			Assert.Contains("[Test CA]", Ui.Menu(form, 1, 3).Text);
			Assert.Contains("Successfully stored 2 files.", form.txtLog.Text);
			Assert.Contains("Client: CN = Test Client", Dialogs.ServerLog());

			// Menu item 1,3,1 clears the choice: the caption loses the issuer and the clear item
			// disables itself.
			Ui.Menu(form, 1, 3, 1).PerformClick();
			Assert.Equal("&Client Certificate", Ui.Menu(form, 1, 3).Text);
			Assert.False(Ui.Menu(form, 1, 3, 1).Enabled);
			form.Close();
		});
	}

	[Fact]
	public void LogToFileTracesTheSessionWithoutThePassword()
	{
		string folder = MakeFolder(), remote = "trace-" + Guid.NewGuid().ToString("N");
		string log = Path.Combine(Application.StartupPath, "StreamPut.log");
		File.Delete(log);
		Ui.Run(() =>
		{
			MPut.frmMain form = Open(folder, remote);
			Ui.Menu(form, 1, 4).PerformClick();
			Put(form);
			string text = File.ReadAllText(log);
			// The trace records the USER command, a masked PASS, the 230 reply and the STOR
			// commands.
			Assert.Contains("---> USER test", text);
			Assert.Contains("---> PASS ********", text);
			Assert.Contains("<--- 230", text);
			Assert.Contains("---> STOR", text);
			form.Close();
		});
	}

	[Fact]
	public void AboutOpensAndCloses()
	{
		Ui.Run(() =>
		{
			MPut.frmMain form = Open("/tmp", "about");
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
