// Stand-in for the certificate manager of the certificate library (193's CertificateManager.cs
// needs that library's Windows store API, which no part holds): it lists the certificates of a
// store through X509Store and reports each to the caller's ICertificateEvents.
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace App.CertificateSelection
{
	internal sealed class CertificateManager
	{
		ICertificateEvents _events;
		int _storeType;
		byte[] _keyBlob;
		string _secret;

		public CertificateManager(object events, object config)
		{
			_events = events as ICertificateEvents;
		}

		public void SetStoreType(int storeType) { _storeType = storeType; }

		public void SetKeyBlob(byte[] keyBlob) { _keyBlob = keyBlob; }

		public void SetSecret(string secret) { _secret = secret; }

		/// <summary>Store type 0 is the user's store, 1 the machine's; the key blob names the store.</summary>
		public void ListCertificates()
		{
			string name = _keyBlob == null || _keyBlob.Length == 0 ? "MY" : Encoding.UTF8.GetString(_keyBlob);
			X509Store store = new X509Store(name, _storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadOnly);
			try
			{
				foreach (X509Certificate2 cert in store.Certificates)
				{
					if (_events != null)
						_events.FireCertList(cert.RawData, cert.Subject, cert.Issuer, cert.SerialNumber, cert.HasPrivateKey);
				}
			}
			finally
			{
				store.Close();
			}
		}
	}
}
