/*
 * Checks a certificate against a list of supplied certificates. ValidateChain skips the check when
 * there is nothing to check and rejects an expired certificate. Otherwise BuildAndVerifyChain
 * converts each entry with ToX509Certificate, builds an X509 chain, and requires one of the
 * supplied certificates to appear in it.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
	internal sealed class CertificateChainValidator
	{
		/// <summary>
		/// Construction runs Initialize, so a new instance and a reinitialized one start from the
		/// same empty state.
		/// </summary>
		public CertificateChainValidator()
		{
			this.Initialize();
		}

		public void Initialize()
		{
			this.text = "";
			this.items = new ItemList();
		}

		/// <summary>
		/// A null certificate or an empty list means there is nothing to check, so the method
		/// returns without error. Any nonzero CheckExpired result counts as expired.
		/// </summary>
		public static void ValidateChain(CertStoreSettings certificate, ItemList chain)
		{
			if (certificate == null)
			{
				return;
			}
			if (chain.Count == 0)
			{
				return;
			}
			if (certificate.CheckExpired() != 0)
			{
				throw new ArchiveException(690, "The certificate is expired.");
			}
			CertificateChainValidator.BuildAndVerifyChain(certificate, chain);
		}

		/// <summary>
		/// Every exception thrown inside, including this method's own ArchiveException, is caught
		/// and rethrown as a new ArchiveException 690 that carries only the original message.
		/// </summary>
		private static void BuildAndVerifyChain(CertStoreSettings certificate, ItemList chainCertificates)
		{
			try
			{
				X509Certificate2 endCertificate = CertificateChainValidator.ToX509Certificate(certificate);
				X509Chain chain = new X509Chain(false);
				ItemList issuers = new ItemList();
				for (int i = 0; i < chainCertificates.Count; i++)
				{
					X509Certificate2 x509Certificate = CertificateChainValidator.ToX509Certificate((CertStoreSettings)chainCertificates.ItemAt(i));
					chain.ChainPolicy.ExtraStore.Add(x509Certificate);
					issuers.Add(x509Certificate.Thumbprint);
				}
				// Revocation is looked up online, but only for the end certificate.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
				chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EndCertificateOnly;
				// Only an unknown root and an unknown end revocation status are ignored; the chain
				// counts as trusted only if it contains one of the supplied certificates.
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority | X509VerificationFlags.IgnoreEndRevocationUnknown;
				if (!chain.Build(endCertificate))
				{
					throw new ArchiveException(690, "Failed to build certificate chain.");
				}
				// The chain counts as trusted only if it contains one of the supplied certificates,
				// compared by thumbprint.
				if (chain.ChainElements.Count > 0)
				{
					// The last element is used only to name its issuer in the error message.
					X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
					bool trusted = false;
					// Example: with supplied A and B, a chain end -> B -> root passes because B's
					// thumbprint matches. A chain end -> C fails.
					for (int i = 0; i < issuers.Count; i++)
					{
						string issuer = (string)issuers.ItemAt(i);
						if (CertificateChainValidator.ChainContains(chain, issuer))
						{
							trusted = true;
							break;
						}
					}
					if (!trusted)
					{
						throw new ArchiveException(690, "Certificate chain verification failed. The root certificate is not trusted: \"" + root.Issuer + "\"");
					}
				}
			}
			catch (Exception ex)
			{
				throw new ArchiveException(690, ex.Message);
			}
		}

		/// <summary>
		/// Returns true when the chain contains a certificate with the given thumbprint.
		/// </summary>
		private static bool ChainContains(X509Chain chain, string thumbprint)
		{
			foreach (X509ChainElement element in chain.ChainElements)
			{
				if (string.Equals(element.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The native handle is preferred, and any exception from GetHandle is ignored. Only a zero
		/// handle falls back to the store bytes and password. For the listed store types, the bytes
		/// go through StringHelper.Decode first.
		/// </summary>
		private static X509Certificate2 ToX509Certificate(CertStoreSettings certificate)
		{
			IntPtr handle = IntPtr.Zero;
			try
			{
				handle = certificate.GetHandle();
			}
			catch (Exception)
			{
			}
			if (handle != IntPtr.Zero)
			{
				return new X509Certificate2(handle);
			}
			byte[] data = certificate.GetStoreBytes();
			int storeType = certificate.GetStoreType();
			string password = certificate.GetStorePassword();
			if (storeType != 2 && storeType != 11 && storeType != 6 && storeType != 8 && storeType != 13)
			{
				return new X509Certificate2(data, password);
			}
			return new X509Certificate2(StringHelper.Decode(data), password);
		}

		private string text;

		private ItemList items;
	}
}
