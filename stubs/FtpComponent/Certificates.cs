/*
 * Stand-in for the FTP component library that the forms use: the machine's certificate stores,
 * read through X509Store. Mono keeps the current user's stores under ~/.config/.mono/certs.
 */
using System;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace Dart.PowerTCP.Ftp
{
	public enum CertificateStoreLocation { CurrentUser, LocalMachine, CurrentService, CurrentUserGroupPolicy, Enterprise, LocalMachineGroupPolicy, Services, Users }

	public enum CertificateStoreName { None, AddressBook, Certificate, CertificateRevocationList, Disallowed, My, Name, Other, Ripe, Root, SecureHostName, Trust, TrustedPeople }

	/// <summary>
	/// A certificate with the fields the certificate dialog lists; X509 is what the TLS handshake
	/// presents, with its private key.
	/// </summary>
	public class Certificate
	{
		internal readonly X509Certificate2 X509;

		internal Certificate(X509Certificate2 x509)
		{
			X509 = x509;
		}

		public string IssuedTo { get { return X509.GetNameInfo(X509NameType.SimpleName, false); } }
		public string IssuerName { get { return X509.GetNameInfo(X509NameType.SimpleName, true); } }
		public string EmailAddress { get { return X509.GetNameInfo(X509NameType.EmailName, false); } }
		public DateTime ExpirationDate { get { return X509.NotAfter; } }
		public string Name { get { return X509.FriendlyName; } }
		public string SerialNumber { get { return X509.SerialNumber; } }

		public X509KeyUsageFlags KeyUsage
		{
			get
			{
				X509KeyUsageExtension usage = X509.Extensions["2.5.29.15"] as X509KeyUsageExtension;
				return usage == null ? X509KeyUsageFlags.None : usage.KeyUsages;
			}
		}
	}

	/// <summary>
	/// The certificates of one store. None names no store, so the location's default one, My, is
	/// read, and read as empty where it was never made; a location other than CurrentUser and
	/// LocalMachine, or another store that does not exist, throws.
	/// </summary>
	public class CertificateStore : IEnumerable
	{
		private readonly ArrayList certificates = new ArrayList();
		public readonly CertificateStoreLocation Location;
		public readonly CertificateStoreName Name;

		public CertificateStore() : this(CertificateStoreLocation.CurrentUser, CertificateStoreName.None)
		{
		}

		public CertificateStore(CertificateStoreLocation location, CertificateStoreName name)
		{
			Location = location;
			Name = name;
			if (location != CertificateStoreLocation.CurrentUser && location != CertificateStoreLocation.LocalMachine)
				throw new NotSupportedException("The store location " + location + " is not available here.");
			X509Store store = new X509Store(name == CertificateStoreName.None ? "My" : name.ToString(), location == CertificateStoreLocation.CurrentUser ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
			store.Open(name == CertificateStoreName.None ? OpenFlags.ReadOnly : OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
			foreach (X509Certificate2 x509 in store.Certificates)
				certificates.Add(new Certificate(x509));
			store.Close();
		}

		public int Count { get { return certificates.Count; } }

		public IEnumerator GetEnumerator()
		{
			return certificates.GetEnumerator();
		}
	}
}
