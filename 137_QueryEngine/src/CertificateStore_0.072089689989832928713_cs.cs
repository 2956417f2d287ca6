using System;
using System.Security.Cryptography;

namespace QueryEngine
{
	/// <summary>
	/// Provides support for accessing and using SSL certificates.
	/// </summary>
	internal sealed class CertificateStore
	{
		/// <summary>
		/// The loaded certificate entries.
		/// </summary>
		private ExtensionList entries = new ExtensionList();

		/// <summary>
		/// The subject used to select a certificate.
		/// </summary>
		private string subject = "";

		private byte[] data = SessionBase.EmptyBytes;

		private string text = "";

		private PemLineBuffer encoder = new PemLineBuffer();

		/// <summary>
		/// The position of selected certificate.
		/// </summary>
		private int selectedIndex = -1;

		private int format = -1;

		/// <summary>
		/// Falls back to the first entry when nothing is selected or the index is out of range;
		/// returns null only when the store is empty.
		/// </summary>
		private CertificateEntry GetCurrentEntry()
		{
			CertificateEntry result;
			if (selectedIndex >= 0 && selectedIndex < entries.Count)
			{
				result = (CertificateEntry)entries[selectedIndex];
			}
			else
			{
				result = ((entries.Count > 0) ? ((CertificateEntry)entries[0]) : null);
			}
			return result;
		}

		private CertificateEntry GetEntry(int index)
		{
			return (CertificateEntry)entries[index];
		}

		/// <summary>
		/// Returns the certificate of the selected entry.
		/// </summary>
		public CertificateData GetActiveCertificate()
		{
			CertificateEntry entry = GetCurrentEntry();
			CertificateData result;
			if (entry == null)
			{
				result = null;
			}
			else if (entry.StoreEntry != null)
			{
				result = entry.StoreEntry.aye;
			}
			else if (entry.KeyPair != null)
			{
				result = entry.KeyPair.Certificate;
			}
			else if (entry.SecondaryEntry != null)
			{
				result = entry.SecondaryEntry.R;
			}
			else if (entry.Extension != null)
			{
				result = entry.Extension.Q;
			}
			else if (entry.ReferenceEntry != null)
			{
				result = entry.ReferenceEntry.w;
			}
			else
			{
				result = entry.Certificate;
			}
			return result;
		}

		/// <summary>
		/// Selects the certificate matching the given subject.
		/// </summary>
		/// <param name="name">The subject to use to find the certificate.</param>
		public void SelectBySubject(string name)
		{
			// Selection is cleared before validation, so an empty name, "*" or a failed lookup
			// leaves the first entry active.
			selectedIndex = -1;
			subject = name;
			if (name == null || name.Length == 0 || name.Equals("*") || entries.Count == 0)
			{
				return;
			}
			// With one entry the selection is made inside that entry's own store rather than among
			// entries, and selectedIndex stays -1.
			if (entries.Count == 1)
			{
				if (((CertificateEntry)entries[0]).StoreEntry != null)
				{
					CertStore val = ((CertificateEntry)entries[0]).StoreEntry;
					int num = ChainValidator.FindCertificateIndex(val.H, name);
					if (num < 0)
					{
						throw new CertificateException(271, "No certificate in the store matches the given subject.");
					}
					val.aye = new CertificateData((ChainNode)val.H[num]);
					val.y = null;
					if (!ByteStringHelper.AN(val.O((string)val.R[num])))
					{
						val.y = new KeyMaterial();
						ChainValidator.eJ(val.y, val.O((string)val.R[num]));
					}
				}
				if (((CertificateEntry)entries[0]).SecondaryEntry != null)
				{
					CertificateRecord val2 = ((CertificateEntry)entries[0]).SecondaryEntry;
					int num = ChainValidator.FindCertificateIndex(val2.c, name);
					if (num < 0)
					{
						throw new CertificateException(271, "No certificate in the store matches the given subject.");
					}
					val2.R = new CertificateData((ChainNode)val2.c[num]);
				}
				// Unlike the other kinds, a missing subject here does not throw.
				if (((CertificateEntry)entries[0]).ReferenceEntry != null)
				{
					BcfksStore val3 = ((CertificateEntry)entries[0]).ReferenceEntry;
					int num = ChainValidator.FindCertificateIndex(val3.ayg, name);
					if (num >= 0)
					{
						val3.w = new CertificateData((ChainNode)val3.ayg[num]);
						ChainValidator.eJ(val3.ayi, (string)val3.ayh[num]);
					}
				}
				return;
			}
			// Adds exactly one item per set entry kind so the list index matches the entry index;
			// this holds only while each entry has one kind set, and a key-only entry adds null.
			ExtensionList val4 = new ExtensionList();
			for (int i = 0; i < entries.Count; i++)
			{
				CertificateEntry val5 = (CertificateEntry)entries[i];
				if (val5.StoreEntry != null)
				{
					val4.Add(val5.StoreEntry.aye.H);
				}
				if (val5.KeyPair != null)
				{
					val4.Add(val5.KeyPair.Certificate.H);
				}
				if (val5.SecondaryEntry != null)
				{
					val4.Add(val5.SecondaryEntry.R.H);
				}
				if (val5.Certificate != null)
				{
					val4.Add(val5.Certificate.H);
				}
				if (val5.KeyMaterial != null)
				{
					val4.Add(null);
				}
				if (val5.Extension != null)
				{
					val4.Add(val5.Extension.Q != null ? val5.Extension.Q.H : null);
				}
				if (val5.ReferenceEntry != null)
				{
					val4.Add(val5.ReferenceEntry.w.H);
				}
			}
			selectedIndex = ChainValidator.FindCertificateIndex(val4, name);
			if (selectedIndex < 0)
			{
				throw new CertificateException(271, "No certificate in the store matches the given subject.");
			}
		}

		public int GetPosition()
		{
			return format;
		}

		public bool HasPrimaryCertificate()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().StoreEntry != null;
		}

		public bool HasLinkedKey()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().KeyPair != null;
		}

		public bool HasSecondaryCertificate()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().SecondaryEntry != null;
		}

		public bool HasTertiaryCertificate()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().Certificate != null;
		}

		public bool HasKeyMaterial()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().KeyMaterial != null;
		}

		public bool HasExtension()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().Extension != null;
		}

		public bool HasReferenceEntry()
		{
			return GetCurrentEntry() != null && GetCurrentEntry().ReferenceEntry != null;
		}

		/// <summary>
		/// returns whether or not the keys in the cert are RSA.
		/// </summary>
		public bool HasRsaKey()
		{
			return GetKeyMaterial() != null && GetKeyMaterial().x();
		}

		/// <summary>
		/// returns whether or not the keys in the cert are DSA.
		/// </summary>
		public bool HasDsaKey()
		{
			return GetKeyMaterial() != null && GetKeyMaterial().L();
		}

		public bool HasEllipticCurveKey()
		{
			return GetKeyMaterial() != null && GetKeyMaterial().M();
		}

		public bool HasSymmetricKey()
		{
			return GetKeyMaterial() != null && GetKeyMaterial().O();
		}

		/// <summary>
		/// returns the RSA key parameters of the certificate.
		/// </summary>
		public RSAParameters ExportRsaParameters()
		{
			RSAParameters result;
			if (!HasRsaKey())
			{
				throw new CertificateException(288, "Cannot export RSA key.");
			}
			result = GetKeyMaterial().H();
			return result;
		}

		/// <summary>
		/// returns the DSA key parameters of the certificate.
		/// </summary>
		public DSAParameters ExportDsaParameters()
		{
			DSAParameters result;
			if (!HasDsaKey())
			{
				throw new CertificateException(288, "Cannot export DSA key.");
			}
			result = GetKeyMaterial().e();
			return result;
		}

		/// <summary>
		/// returns the key of the selected entry.
		/// </summary>
		public KeyMaterial GetKeyMaterial()
		{
			KeyMaterial result;
			if (HasKeyMaterial())
			{
				result = GetCurrentEntry().KeyMaterial;
			}
			else if (HasPrimaryCertificate())
			{
				result = GetCurrentEntry().StoreEntry.y;
			}
			else if (HasLinkedKey())
			{
				result = GetCurrentEntry().KeyPair.Key;
			}
			else if (HasSecondaryCertificate())
			{
				result = GetCurrentEntry().SecondaryEntry.R.F;
			}
			else if (HasTertiaryCertificate())
			{
				result = GetCurrentEntry().Certificate.F;
			}
			else if (HasExtension())
			{
				result = GetCurrentEntry().Extension.R;
			}
			else if (HasReferenceEntry())
			{
				result = GetCurrentEntry().ReferenceEntry.ayi;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Clears all loaded certificates.
		/// </summary>
		public void Reset()
		{
			entries.Clear();
			subject = "";
			data = SessionBase.EmptyBytes;
			text = "";
			encoder.R();
			selectedIndex = -1;
		}

		/// <summary>
		/// Loads certificates from the given text.
		/// </summary>
		/// <param name="path">The certificate text.</param>
		public void LoadFromText(string path)
		{
			LoadFromBytes(ByteStringHelper.AU(path));
		}

		/// <summary>
		/// Provides the content of the certificate file.
		/// </summary>
		/// <param name="certificateData">The content of the certificate file.</param>
		public void LoadFromBytes(byte[] certificateData)
		{
			LoadFromBytesWithPassword(certificateData, "");
		}

		/// <summary>
		/// Data read from text encoding is kept both as text and as decoded bytes; otherwise the
		/// raw bytes are kept as given.
		/// </summary>
		public void LoadFromBytesWithPassword(byte[] certificateData, string password)
		{
			int[] paddingLength = new int[1];
			bool[] decoded = new bool[] { false };
			ChainValidator.ParseInputData(this, certificateData, password, encoder, decoded, paddingLength);
			format = paddingLength[0];
			if (decoded[0])
			{
				text = ByteStringHelper.Ak(certificateData);
				data = ChainValidator.ml(text);
			}
			else
			{
				data = certificateData;
			}
		}

		/// <summary>
		/// Adds a certificate to the cert collection.
		/// </summary>
		/// <param name="cert">The certificate to add to the cert collection.</param>
		public void AddEntry(CertificateEntry cert)
		{
			entries.Add(cert);
		}

		/// <summary>
		/// Adds a key to the cert collection.
		/// </summary>
		/// <param name="cert">The key to add to the cert collection.</param>
		public void AddKey(KeyMaterial cert)
		{
			CertificateEntry val = new CertificateEntry();
			val.KeyMaterial = cert;
			entries.Add(val);
		}

		/// <summary>
		/// Removes a key from the cert collection.
		/// </summary>
		/// <param name="subject">The id of the key to remove from the cert collection.</param>
		public void RemoveKeyById(string subject)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				CertificateEntry val = (CertificateEntry)entries[i];
				// Removes only the first matching key.
				if (val.KeyMaterial != null && val.KeyMaterial.xx().Equals(subject))
				{
					entries.RemoveAt(i);
					break;
				}
			}
		}

		/// <summary>
		/// Returns a matching key from the cert collection.
		/// </summary>
		/// <param name="subject">The id of the key to search for in the cert collection.</param>
		public KeyMaterial FindKeyById(string subject)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				CertificateEntry val = (CertificateEntry)entries[i];
				if (val.KeyMaterial != null && val.KeyMaterial.xx().Equals(subject))
				{
					return val.KeyMaterial;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns all the certificates in the collection.
		/// </summary>
		public ExtensionList GetCertificates()
		{
			ExtensionList val = new ExtensionList();
			for (int i = 0; i < entries.Count; i++)
			{
				CertificateEntry val2 = (CertificateEntry)entries[i];
				if (val2.StoreEntry != null)
				{
					for (int j = 0; j < val2.StoreEntry.H.Count; j++)
					{
						val.Add(new CertificateData((ChainNode)val2.StoreEntry.H[j]));
					}
				}
				else if (val2.SecondaryEntry != null)
				{
					for (int k = 0; k < val2.SecondaryEntry.c.Count; k++)
					{
						val.Add(new CertificateData((ChainNode)val2.SecondaryEntry.c[k]));
					}
				}
				else if (val2.Certificate != null)
				{
					val.Add(val2.Certificate);
				}
				else if (val2.KeyPair != null)
				{
					val.Add(val2.KeyPair.Certificate);
				}
				else if (val2.Extension != null && val2.Extension.Q != null)
				{
					val.Add(val2.Extension.Q);
				}
				else if (val2.ReferenceEntry != null)
				{
					for (int l = 0; l < val2.ReferenceEntry.ayg.Count; l++)
					{
						val.Add(new CertificateData((ChainNode)val2.ReferenceEntry.ayg[l]));
					}
				}
			}
			return val;
		}

		public string GetKeyContainer()
		{
			return encoder.g();
		}

		public void RemoveKeyContainer()
		{
			if (HasPrimaryCertificate())
			{
				GetCurrentEntry().StoreEntry.A();
			}
		}

		/// <summary>
		/// Pairs loaded keys with the certificates that match them.
		/// </summary>
		public bool LinkMatchingKeys()
		{
			bool result = false;
			for (int i = 0; i < entries.Count; i++)
			{
				if (GetEntry(i).KeyMaterial != null && !GetEntry(i).KeyMaterial.O())
				{
					KeyMaterial publicKey = GetEntry(i).KeyMaterial.z();
					for (int j = 0; j < entries.Count; j++)
					{
						if (GetEntry(j).Certificate != null && GetEntry(j).Certificate.F.M(publicKey))
						{
							CertificateKeyPair pair = new CertificateKeyPair();
							pair.Key = GetEntry(i).KeyMaterial;
							pair.Certificate = GetEntry(j).Certificate;
							GetEntry(j).KeyPair = pair;
							GetEntry(j).Certificate = null;
							result = true;
						}
					}
				}
			}
			return result;
		}
	}
}
