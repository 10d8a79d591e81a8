/*
 * Stand-in for the FTP component library that the forms use. Ftp is a Component that speaks FTP
 * through the FluentFTP package: Put and Get move many files in one blocking call, BeginPut and
 * BeginGet move one file in the background. The work runs on a thread of its own; a blocking call
 * runs the events on the caller's thread (keeping the window live when DoEvents is set), a
 * background call through SynchronizingObject. Security maps onto explicit and implicit TLS,
 * Compression onto MODE Z (Full) or a file compressed whole on the server (Archive).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using FluentFTP;

namespace Dart.PowerTCP.Ftp
{
	/// <summary>
	/// The control connection's settings and state.
	/// </summary>
	public class Connection
	{
		public bool DoEvents;
		public ISynchronizeInvoke SynchronizingObject;
		public IPEndPoint RemoteEndPoint;
		public Certificate Certificate;
	}

	public class Ftp : Component
	{
		public string Server = "", Username = "", Password = "", ClientDataPort = "";
		public int ServerPort = 21;
		/// <summary>Milliseconds for connecting and for each read; 0 keeps FluentFTP's own.</summary>
		public int Timeout;
		public FileType FileType = FileType.Binary;
		public bool Passive = true, Restart;
		public Compression Compression;
		public Security Security;
		public object Editor;
		public readonly Connection Connection = new Connection();

		public event PreviewEventHandler Preview;
		public event FtpProgressEventHandler Progress;
		public event SegmentEventHandler Trace;
		public event EventHandler ConnectedChanged;
		public event CertificateReceivedEventHandler CertificateReceived;
		public event EventHandler CertificateRequested;
		public event FileEventHandler EndPut;
		public event FileEventHandler EndGet;

		private FtpClient client;
		private string home;
		private string acceptedCertificate;
		private volatile bool abortTransfer;
		/// <summary>The thread inside Put or Get, which runs the events that the work queues.</summary>
		private Thread caller;
		private readonly Queue<Action> pending = new Queue<Action>();

		public Ftp()
		{
		}

		public Ftp(IContainer container)
		{
			container.Add(this);
		}

		public bool DoEvents
		{
			get { return Connection.DoEvents; }
			set { Connection.DoEvents = value; }
		}

		public ISynchronizeInvoke SynchronizingObject
		{
			get { return Connection.SynchronizingObject; }
			set { Connection.SynchronizingObject = value; }
		}

		public Certificate Certificate
		{
			get { return Connection.Certificate; }
			set { Connection.Certificate = value; }
		}

		public bool Connected
		{
			get { FtpClient c = client; return c != null && c.IsConnected; }
		}

		/// <summary>
		/// Uploads the files in localFolder that match mask to remoteRoot, one FtpFile each.
		/// </summary>
		public FtpFile[] Put(string localFolder, string mask, string remoteRoot, bool recursive, bool synchronize)
		{
			return RunBlocking(delegate
			{
				Connect();
				string root = Resolve(remoteRoot).TrimEnd('/');
				Dictionary<string, long> remote = synchronize ? List(root, true) : null;
				List<string[]> work = new List<string[]>();
				string folder = Path.GetFullPath(localFolder);
				foreach (string local in Directory.GetFiles(folder, "*", recursive ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
				{
					string relative = local.Substring(folder.TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace(Path.DirectorySeparatorChar, '/');
					long size;
					if (Matches(relative, mask) && !(synchronize && remote.TryGetValue(relative, out size) && size == new FileInfo(local).Length))
						work.Add(new string[] { local, root + "/" + relative });
				}
				return TransferAll(work, true);
			});
		}

		/// <summary>
		/// Downloads the files in remoteFolder that match mask to localRoot, one FtpFile each.
		/// </summary>
		public FtpFile[] Get(string remoteFolder, string mask, string localRoot, bool recursive, bool synchronize)
		{
			return RunBlocking(delegate
			{
				Connect();
				string root = Resolve(remoteFolder).TrimEnd('/');
				List<string[]> work = new List<string[]>();
				foreach (KeyValuePair<string, long> file in List(root, recursive))
				{
					string local = Path.Combine(localRoot, file.Key.Replace('/', Path.DirectorySeparatorChar));
					if (Matches(file.Key, mask) && !(synchronize && File.Exists(local) && new FileInfo(local).Length == file.Value))
						work.Add(new string[] { local, root + "/" + file.Key });
				}
				return TransferAll(work, false);
			});
		}

		public void BeginPut(string localFile, string remoteFile, object state)
		{
			Begin(true, localFile, remoteFile);
		}

		public void BeginGet(string remoteFile, string localFile, object state)
		{
			Begin(false, localFile, remoteFile);
		}

		/// <summary>
		/// Logs out and closes the control connection.
		/// </summary>
		public void Close()
		{
			FtpClient c = client;
			if (c == null)
				return;
			try
			{
				c.Disconnect();
			}
			finally
			{
				Drop();
			}
		}

		/// <summary>
		/// Stops whatever runs and drops the connection at once.
		/// </summary>
		public void Abort()
		{
			abortTransfer = true;
			Drop(true);
		}

		/// <summary>
		/// Stops the file in flight; the rest of a Put or Get is skipped.
		/// </summary>
		public void AbortTransfer()
		{
			abortTransfer = true;
		}

		private void Begin(bool put, string local, string remote)
		{
			abortTransfer = false;
			new Thread(delegate ()
			{
				FileEventArgs e = new FileEventArgs();
				try
				{
					Connect();
					TransferOne(put, local, Resolve(remote), 1, 1);
				}
				catch (Exception ex)
				{
					e.Exception = ex;
					Drop();
				}
				Raise(put ? EndPut : EndGet, e);
			}) { IsBackground = true }.Start();
		}

		private FtpFile[] TransferAll(List<string[]> work, bool put)
		{
			FtpFile[] results = new FtpFile[work.Count];
			for (int i = 0; i < work.Count; i++)
			{
				FtpFile file = results[i] = new FtpFile();
				file.RemoteFileName = work[i][1];
				PreviewEventArgs preview = new PreviewEventArgs();
				preview.FileName = put ? work[i][0] : work[i][1];
				if (!abortTransfer)
					Raise(Preview, preview);
				if (abortTransfer)
					file.Status = FtpFileStatus.Aborted;
				else if (preview.Cancel)
					file.Status = FtpFileStatus.Cancelled;
				else
				{
					try
					{
						Connect();
						TransferOne(put, work[i][0], work[i][1], i + 1, work.Count);
						file.Status = FtpFileStatus.FinishedTransfer;
					}
					catch (OperationCanceledException)
					{
						file.Status = FtpFileStatus.Aborted;
						Drop();
					}
					catch (Exception ex)
					{
						file.Exception = ex;
						if (abortTransfer)
							file.Status = FtpFileStatus.Aborted;
						if (!Connected)
							Drop();
					}
				}
			}
			return results;
		}

		/// <summary>
		/// Moves one file. Restart resumes from the length the destination already has; Archive
		/// sends a gzip copy made first and expands what it receives afterwards.
		/// </summary>
		private void TransferOne(bool put, string local, string remote, int current, int total)
		{
			FtpClient c = client;
			string fileName = put ? local : remote;
			bool archive = Compression == Compression.Archive, full = Compression == Compression.Full;
			string temp = archive ? Path.GetTempFileName() : null;
			try
			{
				long offset = 0, length;
				Stream source, target;
				if (put)
				{
					if (archive)
					{
						using (FileStream input = File.OpenRead(local))
						using (GZipStream zip = new GZipStream(File.Create(temp), CompressionMode.Compress))
							input.CopyTo(zip);
					}
					source = File.OpenRead(archive ? temp : local);
					length = source.Length;
					if (Restart && !archive)
					{
						long size = c.GetFileSize(remote, -1);
						if (size > 0 && size <= length)
							offset = size;
					}
					source.Seek(offset, SeekOrigin.Begin);
					int slash = remote.LastIndexOf('/');
					if (slash > 0)
						c.CreateDirectory(remote.Substring(0, slash), true);
					SetMode(c, full);
					target = offset > 0 ? c.OpenAppend(remote, FtpDataType.Binary, false) : c.OpenWrite(remote, FtpDataType.Binary, false);
				}
				else
				{
					length = c.GetFileSize(remote, -1);
					if (Restart && !archive && File.Exists(local) && new FileInfo(local).Length <= length)
						offset = new FileInfo(local).Length;
					string folder = Path.GetDirectoryName(Path.GetFullPath(local));
					Directory.CreateDirectory(folder);
					SetMode(c, full);
					source = c.OpenRead(remote, FtpDataType.Binary, offset, false);
					target = new FileStream(archive ? temp : local, offset > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write);
				}
				Copy(source, target, put, full, offset, length, fileName, current, total);
				FtpReply reply = c.GetReply();
				SetMode(c, false);
				if (!reply.Success)
					throw new IOException(reply.Message);
				if (archive && !put)
				{
					using (GZipStream zip = new GZipStream(File.OpenRead(temp), CompressionMode.Decompress))
					using (FileStream output = File.Create(local))
						zip.CopyTo(output);
				}
				FtpProgressEventArgs done = new FtpProgressEventArgs();
				done.FileName = fileName;
				done.Status = FtpFileStatus.FinishedTransfer;
				done.CurrentFile = current;
				done.TotalFiles = total;
				Raise(Progress, done);
			}
			finally
			{
				if (temp != null)
					File.Delete(temp);
			}
		}

		/// <summary>
		/// Copies source to target, reporting Progress. With MODE Z the data connection carries a
		/// zlib stream: the two header bytes, deflate blocks and the Adler-32 of the plain bytes.
		/// Uploads send stored blocks, one a buffer, as the local server's inflate truncates
		/// uploads that expand past about 128 KB; downloads come deflated.
		/// </summary>
		private void Copy(Stream source, Stream target, bool put, bool full, long position, long length, string fileName, int current, int total)
		{
			Stream data = put ? target : source;
			if (full && put)
				Write(data, 0x78, 0x01);
			else if (full)
				source = new DeflateStream(Skip(data, 2), CompressionMode.Decompress, true);
			uint a = 1, b = 0;
			byte[] buffer = new byte[32768];
			DateTime start = DateTime.Now, shown = DateTime.MinValue;
			long moved = 0;
			int read;
			try
			{
				while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (abortTransfer)
						throw new OperationCanceledException("The transfer was aborted.");
					if (full && put)
					{
						Write(target, 0, (byte)read, (byte)(read >> 8), (byte)~read, (byte)(~read >> 8));
						for (int i = 0; i < read; i++)
						{
							a = (a + buffer[i]) % 65521;
							b = (b + a) % 65521;
						}
					}
					target.Write(buffer, 0, read);
					moved += read;
					position += read;
					if ((DateTime.Now - shown).TotalMilliseconds >= 50 || position >= length)
					{
						shown = DateTime.Now;
						FtpProgressEventArgs e = new FtpProgressEventArgs();
						e.FileName = fileName;
						e.Length = length;
						e.Position = position;
						e.CurrentFile = current - 1;
						e.TotalFiles = total;
						e.TransferRate = (long)(moved / Math.Max((DateTime.Now - start).TotalSeconds, 0.001));
						Raise(Progress, e);
					}
				}
				if (full && put)
				{
					uint adler = (b << 16) | a;
					Write(data, 1, 0, 0, 0xFF, 0xFF, (byte)(adler >> 24), (byte)(adler >> 16), (byte)(adler >> 8), (byte)adler);
				}
			}
			finally
			{
				source.Dispose();
				target.Dispose();
				data.Dispose();
			}
		}

		private static Stream Write(Stream stream, params byte[] bytes)
		{
			stream.Write(bytes, 0, bytes.Length);
			return stream;
		}

		private static Stream Skip(Stream stream, int count)
		{
			while (count-- > 0 && stream.ReadByte() >= 0)
			{
			}
			return stream;
		}

		private void SetMode(FtpClient c, bool full)
		{
			if (Compression != Compression.Full)
				return;
			FtpReply reply = c.Execute(full ? "MODE Z" : "MODE S");
			if (!reply.Success)
				throw new IOException(reply.Message);
		}

		/// <summary>
		/// The files under folder, by path relative to it, with their sizes.
		/// </summary>
		private Dictionary<string, long> List(string folder, bool recursive)
		{
			Dictionary<string, long> files = new Dictionary<string, long>();
			if (!client.DirectoryExists(folder))
				return files;
			foreach (FtpListItem item in client.GetListing(folder, recursive ? FtpListOption.Recursive : FtpListOption.Auto))
			{
				if (item.Type == FtpObjectType.File && item.FullName.StartsWith(folder + "/"))
					files[item.FullName.Substring(folder.Length + 1)] = item.Size;
			}
			return files;
		}

		/// <summary>
		/// A relative path matches when its name, or the name of a folder on it, fits the mask
		/// ("*" any characters, "?" one; "*.*" is every name).
		/// </summary>
		private static bool Matches(string relative, string mask)
		{
			string pattern = "^" + Regex.Escape(mask == "*.*" ? "*" : mask).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
			foreach (string name in relative.Split('/'))
			{
				if (Regex.IsMatch(name, pattern, RegexOptions.IgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// "~" stands for the folder the server puts the user in at login.
		/// </summary>
		private string Resolve(string path)
		{
			path = path.Replace('\\', '/');
			return path.StartsWith("~") ? home.TrimEnd('/') + path.Substring(1) : path;
		}

		private void Connect()
		{
			if (Connected)
				return;
			Drop();
			FtpClient c = new FtpClient(Server, Username, Password, ServerPort);
			c.Config.LogDurations = false;
			c.Config.LogHost = c.Config.LogUserName = true;
			c.LegacyLogger = OnLog;
			c.Config.DataConnectionType = Passive ? FtpDataConnectionType.PASV : FtpDataConnectionType.PORT;
			if (Timeout > 0)
				c.Config.ConnectTimeout = c.Config.ReadTimeout = c.Config.DataConnectionConnectTimeout = c.Config.DataConnectionReadTimeout = Timeout;
			if (Security != Security.None)
			{
				c.Config.EncryptionMode = Security == Security.ExplicitTls ? FtpEncryptionMode.Explicit : FtpEncryptionMode.Implicit;
				c.Config.DataConnectionEncryption = true;
				c.Config.SslProtocols = SslProtocols.Tls12;
				c.ValidateCertificate += OnValidateCertificate;
				if (Certificate == null && AsksForCertificate())
					Raise(CertificateRequested, EventArgs.Empty);
				if (Certificate != null)
					c.Config.ClientCertificates.Add(Certificate.X509);
			}
			acceptedCertificate = null;
			try
			{
				c.Connect();
			}
			catch
			{
				c.Dispose();
				throw;
			}
			client = c;
			home = c.GetWorkingDirectory();
			Connection.RemoteEndPoint = c.SocketRemoteEndPoint;
			Raise(ConnectedChanged, EventArgs.Empty);
		}

		/// <summary>
		/// Forgets the connection and tells so when it was open. Later closes it on another
		/// thread, as a transfer running on it may be waiting for this one.
		/// </summary>
		private void Drop(bool later = false)
		{
			FtpClient c = Interlocked.Exchange(ref client, null);
			if (c == null)
				return;
			WaitCallback close = delegate
			{
				try
				{
					c.Dispose();
				}
				catch
				{
				}
			};
			if (later)
				ThreadPool.QueueUserWorkItem(close);
			else
				close(null);
			Raise(ConnectedChanged, EventArgs.Empty);
		}

		/// <summary>
		/// Opens a TLS session of its own to learn whether the server asks for a client
		/// certificate; Mono asks for one only when the server requests it.
		/// </summary>
		private bool AsksForCertificate()
		{
			bool asked = false;
			using (TcpClient tcp = new TcpClient(Server, ServerPort))
			{
				Stream stream = tcp.GetStream();
				if (Security == Security.ExplicitTls)
				{
					ReadReply(stream);
					Write(stream, Encoding.ASCII.GetBytes("AUTH TLS\r\n"));
					if (!ReadReply(stream).StartsWith("234"))
						return false;
				}
				using (SslStream ssl = new SslStream(stream, false, delegate { return true; }, delegate { asked = true; return null; }))
				{
					try
					{
						ssl.AuthenticateAsClient(Server, new X509CertificateCollection(), SslProtocols.Tls12, false);
					}
					catch (AuthenticationException)
					{
					}
				}
			}
			return asked;
		}

		private static string ReadReply(Stream stream)
		{
			string line;
			do
			{
				StringBuilder text = new StringBuilder();
				int c;
				while ((c = stream.ReadByte()) >= 0 && c != '\n')
					text.Append((char)c);
				line = text.ToString();
			} while (line.Length > 3 && line[3] == '-');
			return line;
		}

		private void OnValidateCertificate(FluentFTP.Client.BaseClient.BaseFtpClient control, FtpSslValidationEventArgs e)
		{
			X509Certificate2 x509 = new X509Certificate2(e.Certificate);
			if (x509.Thumbprint == acceptedCertificate)
			{
				e.Accept = true;
				return;
			}
			CertificateReceivedEventArgs check = new CertificateReceivedEventArgs();
			check.TrustedRoot = (e.PolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == 0;
			check.ValidName = string.Equals(x509.GetNameInfo(X509NameType.DnsName, false), Server, StringComparison.OrdinalIgnoreCase);
			check.ValidDate = DateTime.Now >= x509.NotBefore && DateTime.Now <= x509.NotAfter;
			check.Accept = check.TrustedRoot && check.ValidName && check.ValidDate;
			Raise(CertificateReceived, check);
			e.Accept = check.Accept;
			if (e.Accept)
				acceptedCertificate = x509.Thumbprint;
		}

		/// <summary>
		/// FluentFTP's log lines: "Command:  " before what is sent, "Response: " before each line
		/// of a reply.
		/// </summary>
		private void OnLog(FtpTraceLevel level, string message)
		{
			SegmentEventArgs e = new SegmentEventArgs();
			e.Segment = new Segment();
			e.Segment.Sent = message.StartsWith("Command:  ");
			if (!e.Segment.Sent && !message.StartsWith("Response: "))
				return;
			e.Segment.Text = message.Substring(10).Replace("\r\n", "\n").Replace("\nResponse: ", "\n").Replace("\n", "\r\n");
			Raise(Trace, e);
		}

		/// <summary>
		/// Runs work on a thread of its own while this thread runs the events it raises and, with
		/// DoEvents set, the window's messages.
		/// </summary>
		private FtpFile[] RunBlocking(Func<FtpFile[]> work)
		{
			FtpFile[] result = null;
			Exception error = null;
			Thread thread = new Thread(delegate ()
			{
				try
				{
					result = work();
				}
				catch (Exception ex)
				{
					error = ex;
				}
			});
			thread.IsBackground = true;
			abortTransfer = false;
			caller = Thread.CurrentThread;
			thread.Start();
			while (!thread.Join(10))
			{
				RunPending();
				if (DoEvents)
					Application.DoEvents();
			}
			RunPending();
			caller = null;
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
			return result;
		}

		private void RunPending()
		{
			while (true)
			{
				Action action;
				lock (pending)
				{
					if (pending.Count == 0)
						return;
					action = pending.Dequeue();
				}
				action();
			}
		}

		/// <summary>
		/// Calls handler on the thread inside Put or Get, through SynchronizingObject, or else
		/// here, and returns when it has run.
		/// </summary>
		private void Raise(Delegate handler, EventArgs e)
		{
			if (handler == null)
				return;
			object[] args = new object[] { this, e };
			Thread owner = caller;
			ISynchronizeInvoke sync = SynchronizingObject;
			if (owner != null && owner != Thread.CurrentThread)
			{
				Exception error = null;
				using (ManualResetEvent done = new ManualResetEvent(false))
				{
					lock (pending)
						pending.Enqueue(delegate
						{
							try
							{
								handler.DynamicInvoke(args);
							}
							catch (Exception ex)
							{
								error = ex;
							}
							done.Set();
						});
					done.WaitOne();
				}
				if (error != null)
					throw error;
			}
			else if (owner == null && sync != null && sync.InvokeRequired)
			{
				try
				{
					sync.Invoke(handler, args);
				}
				catch (ObjectDisposedException)
				{
				}
				catch (InvalidOperationException)
				{
				}
			}
			else
				handler.DynamicInvoke(args);
		}
	}
}
