// Stand-in for the certificate class of the certificate library the server window was built
// with, which is not in this tree: it holds a certificate's store, store type, password and
// subject, and reads subject and thumbprint from an encoded X.509 certificate.
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace App.CertificateSelection
{
	internal sealed class ClientCertificate
	{
		int _storeType;
		byte[] _store;
		string _storePassword;
		string _subject;
		string _thumbprint;

		public ClientCertificate(byte[] encoded)
		{
			X509Certificate2 cert = new X509Certificate2(encoded);
			_store = encoded;
			_subject = cert.Subject;
			_thumbprint = cert.Thumbprint;
		}

		public ClientCertificate(int storeType, string store, string storePassword, string subject)
		{
			_storeType = storeType;
			_store = store == null ? null : Encoding.UTF8.GetBytes(store);
			_storePassword = storePassword;
			_subject = subject;
		}

		public int GetStoreType() { return _storeType; }

		public byte[] GetStore() { return _store; }

		public string GetStorePassword() { return _storePassword; }

		public string GetSubject() { return _subject; }

		public string GetThumbprint() { return _thumbprint; }
	}
}
