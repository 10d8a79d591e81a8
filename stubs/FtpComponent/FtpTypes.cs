/*
 * Stand-in for the FTP component library that the forms use: the enums, event data and delegates
 * that the forms name. Ftp.cs holds the component itself, Certificates.cs the certificate store.
 */
using System;

namespace Dart.PowerTCP.Ftp
{
	public enum Compression { None, Archive, Full }

	public enum Security { None, ExplicitTls, ImplicitTls }

	public enum FileType { Binary }

	/// <summary>
	/// Transferring while a file is on its way, FinishedTransfer once it has arrived.
	/// </summary>
	public enum FtpFileStatus { Transferring, FinishedTransfer, Cancelled, Aborted }

	/// <summary>
	/// One file of a Put or Get and how it ended.
	/// </summary>
	public class FtpFile
	{
		public string RemoteFileName;
		public FtpFileStatus Status = FtpFileStatus.Transferring;
		public Exception Exception;
	}

	public class PreviewEventArgs : EventArgs
	{
		public string FileName;
		public bool Cancel;
	}

	public class FtpProgressEventArgs : EventArgs
	{
		public long Length, Position, TotalFiles, CurrentFile, TransferRate;
		public string FileName;
		public FtpFileStatus Status;
	}

	/// <summary>
	/// One command sent or one reply received on the control connection.
	/// </summary>
	public class Segment
	{
		public bool Sent;
		internal string Text;

		public override string ToString()
		{
			return Text;
		}
	}

	public class SegmentEventArgs : EventArgs
	{
		public Segment Segment;
	}

	public class CertificateReceivedEventArgs : EventArgs
	{
		public bool Accept, TrustedRoot, ValidName, ValidDate;
	}

	public class FileEventArgs : EventArgs
	{
		public Exception Exception;
	}

	public delegate void PreviewEventHandler(object sender, PreviewEventArgs e);
	public delegate void FtpProgressEventHandler(object sender, FtpProgressEventArgs e);
	public delegate void SegmentEventHandler(object sender, SegmentEventArgs e);
	public delegate void CertificateReceivedEventHandler(object sender, CertificateReceivedEventArgs e);
	public delegate void FileEventHandler(object sender, FileEventArgs e);
}
