/*
 * Holds a Windows certificate store handle and one selected certificate context, and builds
 * certificate data, keys and new certificates from them. For store types 6 and above, most of the
 * lookup and key methods hand off to the base class. For lower types, Load calls OpenStoreData to
 * open a store from the given data. FindCertificate then selects a certificate into
 * certificateContext, and the key export, private-key, comment and delete methods act on that
 * selection, so a search must come first. CreateCertificate and ReadBlock build a CERT_INFO, sign
 * it with a new key container or the issuer's private key, and add or return the encoded result.
 * ClearData releases the context and the store, emptying PFX-derived stores first.
 */
using System;
using System.Collections;
using System.Web;
using nsoftware.Sys.Internal.Public;
using System.Runtime.InteropServices;

namespace SapConnector
{
	/// <summary>
	/// Beside the base fields, the class keeps StoreHandle for the opened store and
	/// certificateContext for the selected certificate. The base fields subjectName and
	/// encodedResult hold the last search key; GetHandle and SignWithIssuer read them later, so
	/// setting them is part of selecting an issuer or entry.
	/// </summary>
	sealed class CertificateStore : CertificateStore2, ICertificateStore
	{
		/// <summary>
		/// Stays zero when no store data was given or after ClearData; FindNextCertificate and
		/// GetCertificateHandle treat zero as "only the single selected certificate exists".
		/// </summary>
		protected IntPtr StoreHandle = IntPtr.Zero;
		public bool OwnsStore = false; // was the store created from a PFX, in which case it needs to be cleaned out upon closing.
		private IntPtr certificateContext = IntPtr.Zero;// The last certificate opened by FindCert for transfer to the certificate object
		internal string Password = "";
		/// <summary>
		/// Set only by SaveStoreAs; when non-null, SignWithIssuer looks for the issuer in that
		/// certificate's store instead of this one.
		/// </summary>
		private Certificate issuerCertificate = null; // The Cert Object. Sometimes, the CreateCert needs this.

		public CertificateStore()
		{
		}
		/// <summary>
		/// Native handles are released only on the disposing path, through ClearData, before the
		/// base class cleans up its own state.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ClearData();
			}
			base.Dispose(disposing);
		}
		public int GetStoreType()
		{
			return keyFormat;
		}

		/// <summary>
		/// For types below 6, -1 means a certificate is selected and its key type must be read from
		/// the certificate itself, as GetPublicKeyType does; 0 means nothing is selected.
		/// </summary>
		public override int GetKeyType()
		{
			if (keyFormat >= 6)
			{
				return base.GetKeyType();
			}
			if (certificateContext != IntPtr.Zero)
			{
				return -1;
			}
			return 0;
		}

		/// <summary>
		/// Builds a chain context for the certificate returned by GetHandle and flattens every
		/// simple chain's elements into one array, in chain order. Returns an empty array when
		/// there is no handle. The chain context is freed in the finally block even if reading an
		/// element throws.
		/// </summary>
		public override Certificate[] GetCertificateChain(string chainRootHash)
		{
			ArrayList arrayList = new ArrayList();
			IntPtr intPtr = GetHandle();
			if (intPtr != IntPtr.Zero)
			{
				IntPtr intPtr2 = IntPtr.Zero;
				try
				{
					intPtr2 = CertMgrLib.GetChainContext(intPtr);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 274, ex.Message);
				}
				try
				{
					// The outer loop walks the simple chains of the chain context; the inner loop
					// walks each chain's elements, stopping at the element count or at the first
					// element without a certificate context.
					IntPtr intPtr3 = CertMgrLib.GetChain(intPtr2);
					int chainCount = CertMgrLib.GetChainCount(intPtr2);
					for (int i = 0; i < chainCount; i++)
					{
						IntPtr intPtr4 = CertMgrLib.GetChainElem(intPtr3);
						int chainElemCount = CertMgrLib.GetChainElemCount(intPtr3);
						int num = 0;
						while (num < chainElemCount && CertMgrLib.GetCertContext(intPtr4) != IntPtr.Zero)
						{
							IntPtr context = CertMgrLib.GetCertContext(intPtr4);
							Certificate certificate = new Certificate(ReadCertificateInfo(context));
							arrayList.Add(certificate);
							intPtr4 = CertMgrLib.GetNextChainElem(intPtr4);
							num++;
						}
						intPtr3 = CertMgrLib.GetNextChain(intPtr3);
					}
					return (Certificate[])arrayList.ToArray(typeof(Certificate));
				}
				finally
				{
					if (intPtr2 != IntPtr.Zero)
					{
						WinSSL.CertFreeCertificateChain(intPtr2);
					}
				}
			}
			return (Certificate[])arrayList.ToArray(typeof(Certificate));
		}
		/// <summary>
		/// Types 6 and above are loaded entirely by the base class; lower types go through
		/// OpenStoreData with write access requested.
		/// </summary>
		public override void Load(int storeType, byte[] storeData, string password)
		{
			if (storeType >= 6)
			{
				base.Load(storeType, storeData, password);
				return;
			}
			OpenStoreData(storeType, storeData, password, false);
		}

		/// <summary>
		/// Clears any previous store and context first, so reopening an instance never leaks the
		/// earlier handles. Types 4 and 5 always fail. With null storeData, no store is opened but
		/// the type, data and password are still recorded.
		/// </summary>
		internal void OpenStoreData(int storeType, byte[] storeData, string password, bool readOnly)
		{
			ClearData();

			if (storeType == 4 || storeType == 5)
			{
				string text = "Functionality not available: cannot open certificate store type \"" + storeType + "\" in Windows.";
				throw new RfcException2(702, text);
			}
			if (storeData != null)
			{
				switch (storeType)
				{
					case 0:
					case 1:
						{
							// Types 0 and 1 differ only in one flag bit; readOnly adds another,
							// and one more bit is set for both types.
							int num = 0;
							if (storeType == 0)
							{
								num |= 65536;
							}
							else
							{
								num |= 131072;
							}
							if (readOnly)
							{
								num |= 32768;
							}
							num |= 16384;
							StoreHandle = CertStoreOpener.OpenStore(num, CertificateEncoder.vG(storeData));
							break;
						}
					case 2:
					case 3:
						{
							// PFX loading is refused on Windows CE below major version 5.
							OperatingSystem osVersion = Environment.OSVersion;
							if (osVersion.Platform == PlatformID.WinCE && osVersion.Version.Major < 5)
							{
								string text2 = "Functionality not available: PFX stores are not supported on Windows CE before version 5.0.";
								throw new RfcException2(702, text2);
							}
							// Type 2 treats storeData as something naming a file whose bytes are
							// read; type 3 uses storeData itself as the PFX bytes.
							byte[] array = storeData;
							if (storeType == 2)
							{
								array = CertificateUtil.ReadFileBytes(CertificateEncoder.vG(storeData));
							}
							// Data failing the vY check is passed through x(1, …) before being
							// opened as PFX.
							if (!CertificateEncoder.vY(array))
							{
								array = CertificateEncoder.x(1, array);
							}
							try
							{
								StoreHandle = CertLib.OpenPFXStore(array, password);
							}
							catch (NSSystemException ex)
							{
								throw new RfcException2(ex, 271, ex.Message);
							}
							// Marks the store as owned so ClearData deletes its certificates
							// before closing it.
							OwnsStore = true;
							break;
						}
				}
			}
			// The type is recorded last, so a failed open leaves keyFormat at its earlier value;
			// note that ClearData has already run by then.
			keyFormat = storeType;
			publicBlob = storeData;
			// The password is kept in the base field comment alongside the store data.
			comment = password;
		}

		public override CertificateInfo FindCertificate(string storeName, byte[] encodedBytes)
		{
			CertificateInfo result = SearchCertificate("", "", storeName, encodedBytes);
			return result;
		}
		public override CertificateInfo FindCertificate(string subject, string issuer)
		{
			CertificateInfo result = SearchCertificate(subject, issuer, "", null);
			return result;
		}

		/// <summary>
		/// Records the store name and converted search bytes in subjectName and encodedResult
		/// before branching. GetHandle and SignWithIssuer reuse these values later. For lower
		/// types, the found context becomes the current selection, and a zero result yields an
		/// empty CertificateInfo.
		/// </summary>
		protected internal override CertificateInfo SearchCertificate(string subject, string issuer, string storeName, byte[] encodedBytes)
		{
			subjectName = storeName;
			encodedResult = CertificateEncoder.w(encodedBytes);
			if (keyFormat >= 6)
			{
				return base.SearchCertificate(subject, issuer, subjectName, encodedResult);
			}
			certificateContext = LocateCertificate(subject, issuer, subjectName, encodedResult);
			return ReadCertificateInfo(certificateContext);
		}

		/// <summary>
		/// A search by subject and issuer is made only when both strings are non-empty. Otherwise
		/// the store name and normalized encoded bytes are used, with the last FindCert argument
		/// true for the PFX types 2 and 3. Native failures become error 272.
		/// </summary>
		public IntPtr LocateCertificate(string subject, string issuer, string storeName, byte[] encodedBytes)
		{
			try
			{
				if (subject.Length > 0 && issuer.Length > 0)
				{
					return CertLib.FindCertIssuer(StoreHandle, subject, issuer);
				}
				if (encodedBytes != null && encodedBytes.Length > 0)
				{
					encodedBytes = CertificateUtil.NormalizeKeyBytes(encodedBytes);
				}
				return CertLib.FindCert(StoreHandle, storeName, encodedBytes, keyFormat == 3 || keyFormat == 2);
			}
			catch (NSSystemException ex)
			{
				throw new RfcException2(ex, 272, ex.Message);
			}
		}

		/// <summary>
		/// A zero context gives an empty CertificateInfo rather than an error. The MD5, SHA-1 and
		/// SHA-256 values are all computed over the same DER bytes.
		/// </summary>
		private static CertificateInfo ReadCertificateInfo(IntPtr certLayer2)
		{
			CertificateInfo info = new CertificateInfo();

			if (certLayer2 == IntPtr.Zero)
			{
				return info;
			}
			byte[] blob = CertLib.GetDEREncoded(certLayer2);
			info.w(blob);
			info.v(CertLib.GetEffectiveDate(certLayer2));
			info.B(CertLib.GetExpirationDate(certLayer2));
			info.d(ReadExtensions(certLayer2));
			info.j(CertLib.GetIssuer(certLayer2));
			info.N(CertLib.GetPublicKeyAlgorithm(certLayer2));
			info.x(CertLib.GetPublicKeyLength(certLayer2));
			info.a(CertLib.GetSerialNumber(certLayer2));
			info.o(CertLib.GetSignatureAlgorithm(certLayer2));
			info.e(CertLib.GetSubject(certLayer2));
			info.H(CertificateUtil.ComputeHashHex("MD5", blob));
			info.k(CertificateUtil.ComputeHashHex("SHA1", blob));
			info.u(CertificateUtil.ComputeHashHex("SHA256", blob));
			info.q(CertLib.GetVersion(certLayer2));
			info.s(CertLib.GetFriendlyName(certLayer2));
			return info;
		}

		/// <summary>
		/// A type is derived from the certificate's algorithm name when GetKeyType returns -1, or
		/// when it returns 0 and a handle is given: "RSA_RSA" gives 1, "X957_DSA" gives 2, any
		/// other name gives 255 and a null name gives 0. Base-class types are returned unchanged
		/// otherwise.
		/// </summary>
		private int GetPublicKeyType(IntPtr handle)
		{
			int keyType = GetKeyType();
			if (keyType == -1 || (keyType == 0 && handle != IntPtr.Zero))
			{
				string algorithm = CertLib.GetPublicKeyAlgorithm(handle);
				if (algorithm == null)
				{
					keyType = 0;
				}
				else if (algorithm.Equals("RSA_RSA"))
				{
					keyType = 1;
				}
				else if (algorithm.Equals("X957_DSA"))
				{
					keyType = 2;
				}
				else
				{
					keyType = 255;
				}
			}
			return keyType;
		}

		/// <summary>
		/// Returns the shared empty buffer EmptyBuffers.L when no key can be read, for example for
		/// a zero handle or an unsupported key type.
		/// </summary>
		private byte[] GetPublicKeyBytes(IntPtr handle)
		{
			byte[] result = EmptyBuffers.L;
			AsymmetricKey publicKey = ReadPublicKey(handle);
			if (publicKey != null)
			{
				result = publicKey.i();
			}
			return result;
		}

		/// <summary>
		/// Returns null for a zero handle or for key types other than 1 and 2.
		/// </summary>
		private AsymmetricKey ReadPublicKey(IntPtr handle)
		{
			AsymmetricKey result = null;
			if (handle != IntPtr.Zero)
			{
				CERT_PUBLIC_KEY_INFO keyInfo = CertLib.GetSubjectPublicKeyInfo(handle);
				int keyType = GetPublicKeyType(handle);
				byte[] keyBlob = CertLib.GetPublicKeyBlob(keyInfo);
				if (keyType == 1)
				{
					result = new RsaPublicKey(keyBlob, "").c();
				}
				else if (keyType == 2)
				{
					// The DSA public value comes from the key blob, while prime, subprime and
					// generator are taken in that order from the separate parameter buffer.
					Asn1Reader reader = new Asn1Reader(keyBlob);
					BigIntegerBytes publicValue = new BigIntegerBytes(1, reader.o());
					byte[] parameters = CertLib.GetParamBuff(keyInfo);
					reader = new Asn1Reader(parameters);
					reader.p();
					BigIntegerBytes prime = new BigIntegerBytes(1, reader.o());
					BigIntegerBytes subprime = new BigIntegerBytes(1, reader.o());
					BigIntegerBytes generator = new BigIntegerBytes(1, reader.o());
					DsaKeyBase dsaKey = new DsaKeyParams(publicValue, prime, subprime, generator);
					CryptoAlgorithmFactory factory = CryptoAlgorithmFactory.M("DSA");
					result = factory.S(dsaKey);
				}
			}
			return result;
		}

		/// <summary>
		/// The certificate is looked up by store name and bytes just for this call and is not
		/// stored as the selection. Keys of type 1 and 2 are wrapped with RSA or DSA PEM labels;
		/// other types are returned unwrapped.
		/// </summary>
		public override string ExportPublicKeyPem(string storeName, byte[] encodedBytes)
		{
			if (keyFormat >= 6)
			{
				return base.ExportPublicKeyPem(storeName, encodedBytes);
			}
			IntPtr handle = LocateCertificate("", "", storeName, encodedBytes);
			byte[] keyBytes = GetPublicKeyBytes(handle);
			int keyType = GetPublicKeyType(handle);
			if (keyType == 1)
			{
				keyBytes = CertificateEncoder.o(keyBytes, "RSA PUBLIC KEY");
			}
			else if (keyType == 2)
			{
				keyBytes = CertificateEncoder.o(keyBytes, "DSA PUBLIC KEY");
			}
			return CertificateEncoder.vG(keyBytes);
		}

		/// <summary>
		/// Extensions are walked by feeding each returned extension pointer back in to get the next
		/// one, starting from zero, for the count the certificate reports.
		/// </summary>
		private static ObjectList ReadExtensions(IntPtr handle)
		{
			ObjectList extensions = new ObjectList();
			IntPtr extension = IntPtr.Zero;
			int count = CertLib.GetExtensionCount(handle);
			for (int i = 0; i < count; i++)
			{
				extension = CertLib.GetNextExtension(handle, extension);
				string oid = CertLib.GetExtensionOid(extension);
				byte[] value = CertLib.GetExtensionValue(extension);
				bool critical = CertLib.GetExtensionCritical(extension);
				extensions.Add(new CertificateExtension(oid, value, critical));
			}
			return extensions;
		}

		/// <summary>
		/// Depends on the current selection: GetKeyPair and GetPublicKeyType both read
		/// certificateContext, so FindCertificate must have run first. With no selection the result
		/// comes from the empty buffer.
		/// </summary>
		public override string ExportPrivateKeyPem(string storeName, string password)
		{
			if (keyFormat >= 6)
			{
				return base.ExportPrivateKeyPem(storeName, password);
			}
			byte[] keyBytes = EmptyBuffers.L;
			PrivateKey privateKey = GetKeyPair(storeName, password);
			if (privateKey != null)
			{
				keyBytes = privateKey.i();
			}
			int keyType = GetPublicKeyType(certificateContext);
			if (keyType == 1)
			{
				keyBytes = CertificateEncoder.o(keyBytes, "RSA PRIVATE KEY");
			}
			else if (keyType == 2)
			{
				keyBytes = CertificateEncoder.o(keyBytes, "DSA PRIVATE KEY");
			}
			return CertificateEncoder.vG(keyBytes);
		}

		/// <summary>
		/// Exports the selected certificate's private key as a key blob and rebuilds it as an RSA
		/// or DSA private key. It returns null when nothing is selected or the key type is neither
		/// 1 nor 2. The key handle is destroyed in the finally block.
		/// </summary>
		public override PrivateKey GetKeyPair(string storeName, string password)
		{
			if (keyFormat >= 6)
			{
				return base.GetKeyPair(storeName, password);
			}
			PrivateKey result = null;
			if (certificateContext != IntPtr.Zero)
			{
				IntPtr keyHandle = IntPtr.Zero;
				bool callerFree = false;
				IntPtr provider = IntPtr.Zero;
				int keySpec = 0;
				int blobLength = 0;
				int keyType = GetPublicKeyType(certificateContext);
				try
				{
					if (!WinSSL.CryptAcquireCertificatePrivateKey(certificateContext, 1, ref provider, ref keySpec, ref callerFree))
					{
						throw new KeyedItem(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}
					if (!WinSSL.CryptGetUserKey(provider, keySpec, ref keyHandle))
					{
						throw new KeyedItem(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}
					// The first export call passes a null buffer only to learn the blob size. It
					// counts as a failure only if no size came back, which the message reports as
					// a non-exportable key.
					if (!WinSSL.CryptExportKey(keyHandle, IntPtr.Zero, 7, 0, null, ref blobLength) && blobLength == 0)
					{
						string error = RtlLib.FormatLastError();
						// The system message ends in a line break, which is cut off so it fits
						// inside the parentheses of the error text.
						if (error.EndsWith(Environment.NewLine))
						{
							error = error.Substring(0, error.Length - 2);
						}
						throw new KeyedItem(RtlLib.GetLastError(), "Failed to export private key: The private key must be marked as exportable (" + error + ").");
					}
					byte[] blob = new byte[blobLength];
					if (!WinSSL.CryptExportKey(keyHandle, IntPtr.Zero, 7, 0, blob, ref blobLength))
					{
						throw new KeyedItem(RtlLib.GetLastError(), RtlLib.FormatLastError());
					}
					DsaKeyBase keyParameters = null;
					CryptoAlgorithmFactory factory = null;
					// The blob carries a four-byte tag at offset 8 and the key bit length at
					// offset 12, so byteLength is the key size in bytes.
					string magic = CertificateEncoder.s(blob, 8, 4);
					int bitLength = BitConverter.ToInt32(blob, 12);
					int byteLength = bitLength / 8;
					if (keyType == 1)
					{
						if (magic != "RSA2")
						{
							throw new RfcException2(280, "The certificate could not be decoded: corrupt RSA key blob.");
						}
						// For example, a 2048-bit key gives byteLength 256 and half 128. The
						// modulus sits at offset 20 with length 256, prime1 at 276, prime2 at 404,
						// exponent1 at 532, exponent2 at 660 and coefficient at 788, each 128
						// long. The private exponent follows at 916 with length 256, so the blob
						// must be at least 1172 bytes.
						int half = byteLength / 2;
						BigIntegerBytes publicExponent = new BigIntegerBytes(1, ReadReversed(blob, 16, 4));
						BigIntegerBytes modulus = new BigIntegerBytes(1, ReadReversed(blob, 20, half * 2));
						BigIntegerBytes prime1 = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 2, half));
						BigIntegerBytes prime2 = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 3, half));
						BigIntegerBytes exponent1 = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 4, half));
						BigIntegerBytes exponent2 = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 5, half));
						BigIntegerBytes coefficient = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 6, half));
						BigIntegerBytes privateExponent = new BigIntegerBytes(1, ReadReversed(blob, 20 + half * 7, half * 2));
						keyParameters = new RsaPrivateKeyParams(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
						factory = CryptoAlgorithmFactory.M("RSA");
					}
					else if (keyType == 2)
					{
						if (magic != "DSS2")
						{
							throw new RfcException2(280, "The certificate could not be decoded: corrupt DSA key blob.");
						}
						// For a 1024-bit key, byteLength is 128: prime at 16 (128 bytes), subprime
						// at 144 (20 bytes), generator at 164 (128 bytes) and the private value at
						// 292 (20 bytes).
						BigIntegerBytes prime = new BigIntegerBytes(1, ReadReversed(blob, 16, byteLength));
						BigIntegerBytes subprime = new BigIntegerBytes(1, ReadReversed(blob, 16 + byteLength, 20));
						BigIntegerBytes generator = new BigIntegerBytes(1, ReadReversed(blob, 36 + byteLength, byteLength));
						BigIntegerBytes privateValue = new BigIntegerBytes(1, ReadReversed(blob, 36 + byteLength * 2, 20));
						keyParameters = new DsaPrivateKeyParams(privateValue, prime, subprime, generator);
						factory = CryptoAlgorithmFactory.M("DSA");
					}
					if (factory != null)
					{
						result = factory.r(keyParameters);
					}
				}
				finally
				{
					if (keyHandle != IntPtr.Zero)
					{
						WinSSL.CryptDestroyKey(keyHandle);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Takes a slice and reverses its byte order, because the exported key blob stores integers
		/// least significant byte first.
		/// </summary>
		private byte[] ReadReversed(byte[] data, int offset, int length)
		{
			byte[] result = CertificateEncoder.P(data, offset, length);
			Array.Reverse(result);
			return result;
		}

		/// <summary>
		/// Only the size of certificate property 6 is queried; a non-zero size means the property
		/// is present. The return value of the call is not checked.
		/// </summary>
		public override bool HasPrivateKey(string storeName)
		{
			if (keyFormat >= 6)
			{
				return base.HasPrivateKey(storeName);
			}
			if (certificateContext == IntPtr.Zero)
			{
				return false;
			}
			int size = 0;
			WinSSL.CertGetCertificateContextProperty(certificateContext, 6, IntPtr.Zero, ref size);
			return size > 0;
		}

		public override string GetComment(string storeName)
		{
			if (keyFormat >= 6)
			{
				return base.GetComment(storeName);
			}
			// Returns the private key container name of the current selection.
			return CertLib.GetPrivateKeyContainer(certificateContext);
		}

		internal void AddCertificate(IntPtr handle, int disposition)
		{
			try
			{
				CertLib.AddCertificateToStore(StoreHandle, handle, disposition);
			}
			catch (NSSystemException ex)
			{
				throw new RfcException2(ex, 282, ex.Message);
			}
		}

		internal void AddEncodedCertificate(byte[] encoded, int disposition, ref IntPtr handle)
		{
			try
			{
				CertLib.AddEncodedCertToStore(StoreHandle, encoded, disposition, ref handle);
			}
			catch (NSSystemException ex)
			{
				throw new RfcException2(ex, 282, ex.Message);
			}
		}

		/// <summary>
		/// Without a store, this imitates enumeration over the single selected certificate. A call
		/// with any other previous value returns certificateContext, and a call passing that
		/// context back returns zero. If nothing is selected, zero comes back at once.
		/// </summary>
		internal IntPtr FindNextCertificate(int encoding, int findType, IntPtr previous)
		{
			if (StoreHandle == IntPtr.Zero)
			{
				return previous == certificateContext ? IntPtr.Zero : certificateContext;
			}
			return WinSSL.CertFindCertificateInStore(StoreHandle, encoding, 0, findType, IntPtr.Zero, previous);
		}

		/// <summary>
		/// Deletes the selected certificate from its store and drops the selection; with no
		/// selection it only resets the field. A failed delete throws error 287 and keeps the
		/// selection.
		/// </summary>
		public override void SetPassword(string storeName)
		{
			if (keyFormat >= 6)
			{
				base.SetPassword(storeName);
				return;
			}
			if (certificateContext != IntPtr.Zero)
			{
				if (!WinSSL.CertDeleteCertificateFromStore(certificateContext))
				{
					throw new RfcException2(287, "Can't delete certificate.");
				}
			}
			certificateContext = IntPtr.Zero;
		}

		public override void WriteCertificates(CertificateVisitor visitor)
		{
			if (keyFormat >= 6)
			{
				base.WriteCertificates(visitor);
				return;
			}
			// Each step passes the last result back as previous, so the Windows enumeration or the
			// single-certificate imitation in FindNextCertificate advances until it returns zero.
			l(null);
			int encoding = 65537;
			IntPtr current = IntPtr.Zero;
			IntPtr previous = IntPtr.Zero;
			while (true)
			{
				w();
				current = FindNextCertificate(encoding, 0, previous);
				previous = current;
				if (current == IntPtr.Zero)
				{
					break;
				}
				w();
				string subject = CertLib.GetSubject(current);
				string issuer = CertLib.GetIssuer(current);
				string serialNumber = CertLib.GetSerialNumber(current);
				int size = 0;
				// The visitor's last argument is true when certificate property 6 has a non-zero
				// size, the same test HasPrivateKey uses.
				WinSSL.CertGetCertificateContextProperty(current, 6, IntPtr.Zero, ref size);
				byte[] encoded = CertLib.GetDEREncoded(current);
				encoded = CertificateEncoder.o(encoded, "CERTIFICATE");
				visitor.R(encoded, subject, issuer, serialNumber, size > 0);
			}
		}

		/// <summary>
		/// Copies the certificate from GetHandle into a new in-memory store and exports that store
		/// as password-protected PFX bytes, which are written to fileName. Failures are reported as
		/// 272 (no certificate), 282 (add), 288 (export), or the caught code with a file message.
		/// </summary>
		public override void DeleteEntry(string fileName, string password)
		{
			IntPtr memoryStore = WinSSL.CertOpenStore(2, 0, IntPtr.Zero, 0, null);
			IntPtr handle = GetHandle();
			if (handle == IntPtr.Zero)
			{
				throw new RfcException2(272, "Cannot find certificate.");
			}
			if (!WinSSL.CertAddCertificateContextToStore(memoryStore, handle, 3))
			{
				throw new RfcException2(282, "Can't add certificate to store.");
			}
			CertificateFileWriter writer = null;
			try
			{
				CRYPT_BLOB blob = default(CRYPT_BLOB);
				byte[] data = null;
				try
				{
					// The twice-the-public-key-length value is passed to the export helper
					// together with the memory store and password.
					data = CertMgrLib.GetPFXExportCertStore(CertLib.GetPublicKeyLength(handle) * 2, memoryStore, blob, password, 4u);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 288, ex.Message);
				}
				try
				{
					writer = new CertificateFileWriter(fileName);
				}
				catch (RfcException2 ex)
				{
					throw new RfcException2(ex.N(), "Can't open certificate file.");
				}
				try
				{
					if (data != null)
					{
						writer.C(data, 0, data.Length);
					}
				}
				catch (RfcException2 ex)
				{
					throw new RfcException2(ex.N(), "Can't write to certificate file.");
				}
			}
			finally
			{
				// The writer and the temporary memory store are closed whether or not the export
				// or the write succeeded.
				if (writer != null)
				{
					writer.EU();
				}
				if (memoryStore != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(memoryStore, 0);
				}
			}
		}

		/// <summary>
		/// Reads a PFX file into a temporary store and copies the certificate matching subject into
		/// this store with the given disposition. PFX stores (types 2 and 3) cannot be targets.
		/// </summary>
		public override void ImportFile(string fileName, string password, string subject, int disposition)
		{
			if (keyFormat == 2 || keyFormat == 3)
			{
				throw new RfcException2(282, "Cannot import certificates into a PFX store.");
			}
			CertificateStore source = new CertificateStore();
			IntPtr handle = IntPtr.Zero;
			try
			{
				source.Load(2, CertificateEncoder.vw(fileName), password);
				// The temporary store is marked as not owned, so ClearData only closes it rather
				// than deleting its certificates first.
				source.OwnsStore = false;
				handle = source.LocateCertificate("", "", subject, null);
				AddCertificate(handle, disposition);
			}
			finally
			{
				if (handle != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(handle);
				}
				source.ClearData();
			}
		}

		/// <summary>
		/// Creates a self-signed certificate; the issuer, info and extension arguments are not used
		/// here.
		/// </summary>
		public override void ExportStore(string subject, int serialNumber, int validDays, Certificate issuer, CertificateInfo info, ObjectList extensions, string providerName, int keyFlags, string signatureAlgorithm)
		{
			CreateCertificate(subject, serialNumber, validDays, providerName, keyFlags, true, signatureAlgorithm);
		}

		public override void SaveStoreAs(string subject, int serialNumber, int validDays, Certificate issuer, CertificateInfo info, ObjectList extensions, string providerName, int keyFlags, string signatureAlgorithm)
		{
			// Sets the search key and issuerCertificate to the issuer, because SignWithIssuer
			// looks it up through subjectName and encodedResult.
			subjectName = issuer.dX();
			encodedResult = issuer.t();
			issuerCertificate = issuer;
			CreateCertificate(subject, serialNumber, validDays, providerName, keyFlags, false, signatureAlgorithm);
		}

		/// <summary>
		/// Creates a new key container named from the current tick count and generates a key with
		/// keySpec 1. The certificate is signed with that key (self-signed) or with the issuer's
		/// private key. It is added to this store and bound to the container. The serial number
		/// memory allocated by BuildCertInfo is freed here in the finally block.
		/// </summary>
		internal void CreateCertificate(string subject, int serialNumber, int validDays, string providerName, int keyFlags, bool selfSigned, string signatureAlgorithm)
		{
			IntPtr context = IntPtr.Zero;
			CAPIBlob nameBlob = new CAPIBlob();
			KeyContainer container = new KeyContainer();
			int keySpec = 1;
			CERT_INFO certInfo = default(CERT_INFO);
			try
			{
				string containerName = string.Concat(DateTime.Now.Ticks);
				uint flags = 8u;
				// Store type 1 selects a different container flag value than the other types.
				if (GetStoreType() == 1)
				{
					flags = 32u;
				}
				container.D(providerName, containerName, flags);
				container.q(keySpec, (uint)keyFlags);
				try
				{
					nameBlob.EncodeName(subject);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 283, ex.Message);
				}
				certInfo = BuildCertInfo(nameBlob.GetBlob(), serialNumber, validDays, CertificateUtil.GetSignatureOid(signatureAlgorithm));
				int length = 3000;
				try
				{
					// Writes the new key's public key information straight into the certificate's
					// SubjectPublicKeyInfo.
					CertMgrLib.CryptExportPublicKeyInfo(length, container.u(), keySpec, ref certInfo.SubjectPublicKeyInfo);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 283, ex.Message);
				}
				byte[] encoded = new byte[length];
				if (selfSigned)
				{
					// A self-signed certificate uses the subject name as its issuer name.
					certInfo.Issuer = nameBlob.GetBlob();
					try
					{
						CertMgrLib.CryptSignAndEncodeCertificate(container.u(), keySpec, certInfo, certInfo.SignatureAlgorithm, encoded, ref length);
					}
					catch (NSSystemException ex)
					{
						throw new RfcException2(ex, 283, ex.Message);
					}
					// The signing call reports the real encoded length, so the fixed 3000-byte
					// buffer is cut to that length.
					byte[] trimmed = new byte[length];
					Array.Copy(encoded, 0, trimmed, 0, length);
					encoded = trimmed;
				}
				else
				{
					encoded = SignWithIssuer(certInfo);
				}
				AddEncodedCertificate(encoded, 3, ref context);
				try
				{
					// Links the stored certificate to the key container; the flag is non-zero only
					// for store type 1, mirroring the container flags above.
					CertMgrLib.CertSetCertificateContextProperty(containerName, providerName, (uint)(keyFormat == 1 ? 32 : 0), keySpec, context);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 282, ex.Message);
				}
			}
			finally
			{
				if (context != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(context);
				}
				if (certInfo.SerialNumber.pbData != IntPtr.Zero)
				{
					Marshal.FreeHGlobal(certInfo.SerialNumber.pbData);
				}
			}
		}

		/// <summary>
		/// Used for request signing with a fixed signature algorithm OID rather than a
		/// caller-chosen one.
		/// </summary>
		private CERT_INFO CreateRequestCertInfo(CRYPT_BLOB subject, long serialNumber, int validDays)
		{
			return BuildCertInfo(subject, serialNumber, validDays, "1.2.840.113549.1.1.5");
		}

		/// <summary>
		/// Returns a CERT_INFO whose serial number points to unmanaged memory from AllocHGlobal;
		/// the caller must free it. The version value 2 is the X.509 encoding of version 3.
		/// </summary>
		private CERT_INFO BuildCertInfo(CRYPT_BLOB subject, long serialNumber, int validDays, string signatureOid)
		{
			CERT_INFO certInfo = default(CERT_INFO);
			certInfo.dwVersion = 2u;
			certInfo.cExtension = 0u;
			certInfo.Subject = subject;
			// A zero serial is replaced by the tick count cut to 32 bits, then widened again, so
			// BitConverter always yields 8 bytes.
			if (serialNumber == 0L)
			{
				serialNumber = (int)DateTime.Now.Ticks;
			}
			byte[] serialBytes = BitConverter.GetBytes(serialNumber);
			certInfo.SerialNumber.pbData = Marshal.AllocHGlobal(serialBytes.Length);
			Marshal.Copy(serialBytes, 0, certInfo.SerialNumber.pbData, serialBytes.Length);
			certInfo.SerialNumber.cbData = serialBytes.Length;
			// The OID string is passed with a trailing zero character appended.
			byte[] oidBytes = CertificateEncoder.vw(signatureOid + '\0');
			CertMgrLib.SetCertInfoSignatureAlg(oidBytes, ref certInfo);
			MYFILETIME fileTime = default(MYFILETIME);
			SYSTEMTIME systemTime = default(SYSTEMTIME);
			RtlLib.GetSystemTime(ref systemTime);
			RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
			certInfo.NotBefore = fileTime;
			// NotAfter reuses the current UTC time of day and changes only year, month and day.
			// With validDays 30 it is the same time 30 days later, and a negative value gives an
			// end date in the past.
			DateTime expiry = DateTime.UtcNow.AddDays(validDays);
			systemTime.wYear = (short)expiry.Year;
			systemTime.wMonth = (short)expiry.Month;
			systemTime.wDay = (short)expiry.Day;
			RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
			certInfo.NotAfter = fileTime;
			return certInfo;
		}

		/// <summary>
		/// Signs a PEM certificate request with the issuer found by the last search. It first tries
		/// the "NEW CERTIFICATE REQUEST" label and falls back to "CERTIFICATE REQUEST" on any
		/// exception. The result is a PEM certificate.
		/// </summary>
		public override string ReadBlock(byte[] request, long serialNumber, int validDays)
		{
			byte[] der;
			try
			{
				der = CertificateEncoder.l(request, "NEW CERTIFICATE REQUEST");
			}
			catch
			{
				der = CertificateEncoder.l(request, "CERTIFICATE REQUEST");
			}
			int size = 2048;
			byte[] buffer = new byte[size];
			// The decoded request must fit the 2048-byte buffer; any decode failure becomes
			// CSystemException.
			if (!WinSSL.CryptDecodeObject(65537, 4, der, buffer.Length, 0, buffer, ref size))
			{
				throw new CSystemException();
			}
			CERT_REQUEST_INFO requestInfo = CertMgrLib.SetCSR(buffer);
			CERT_INFO certInfo = CreateRequestCertInfo(requestInfo.Subject, serialNumber, validDays);
			// The new certificate takes the subject and public key from the request, while its
			// issuer is filled in by SignWithIssuer.
			certInfo.SubjectPublicKeyInfo = requestInfo.SubjectPublicKeyInfo;
			byte[] encoded = SignWithIssuer(certInfo);
			byte[] pem = CertificateEncoder.o(encoded, "CERTIFICATE");
			return CertificateEncoder.vG(pem);
		}

		private byte[] SignWithIssuer(CERT_INFO certInfo)
		{
			int length = 3000;
			byte[] buffer = new byte[length];
			// The issuer is searched in issuerCertificate's store when one was set, otherwise in
			// this store. In both cases the search uses subjectName and encodedResult, so
			// FindCertificate or SaveStoreAs must have set them to the issuer.
			CertificateStore issuerStore = issuerCertificate != null ? issuerCertificate.u() as CertificateStore : this;
			IntPtr issuerContext = IntPtr.Zero;
			if (issuerStore != null)
			{
				issuerContext = issuerStore.LocateCertificate("", "", subjectName, encodedResult);
			}
			// A missing issuer, or an issuer store that is not a CertificateStore, ends here with
			// error 144.
			if (issuerContext == IntPtr.Zero || CertMgrLib.GetCertInfo(issuerContext) == IntPtr.Zero)
			{
				throw new RfcException2(144, "Can't find Issuer certificate.");
			}
			certInfo.Issuer = CertMgrLib.GetIssuerBlob(issuerContext);
			IntPtr provider = IntPtr.Zero;
			int keySpec = 0;
			bool callerFree = false;
			if (!WinSSL.CryptAcquireCertificatePrivateKey(issuerContext, 1, ref provider, ref keySpec, ref callerFree))
			{
				throw new RfcException2(286, "Cannot acquire Issuer private key.");
			}
			try
			{
				CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, certInfo, certInfo.SignatureAlgorithm, buffer, ref length);
			}
			catch (NSSystemException ex)
			{
				throw new RfcException2(ex, 283, ex.Message);
			}
			byte[] result = new byte[length];
			Array.Copy(buffer, 0, result, 0, length);
			return result;
		}

		/// <summary>
		/// Binds an existing key container to a PEM certificate and adds the certificate to this
		/// store. keyType 2 selects key spec 2 and every other value selects 1.
		/// </summary>
		public override void ImportBytes(byte[] data, string containerName, string providerName, int keyType)
		{
			IntPtr context = IntPtr.Zero;
			int keySpec = keyType == 2 ? 2 : 1;
			KeyContainer container = new KeyContainer();
			try
			{
				container.e(providerName, containerName);
				byte[] encoded = CertificateEncoder.l(data, "CERTIFICATE");
				// When the vO check on the container name fails, the container's public key is
				// compared with the certificate's. A mismatch throws error 282, while
				// NSSystemException during the comparison is ignored and the import continues.
				if (!CertificateEncoder.vO(containerName))
				{
					try
					{
						int length = 3000;
						CERT_PUBLIC_KEY_INFO keyInfo = default(CERT_PUBLIC_KEY_INFO);
						CertMgrLib.CryptExportPublicKeyInfo(length, container.u(), keySpec, ref keyInfo);
						byte[] containerKey = CertLib.GetPublicKeyBlob(keyInfo);
						CertificateParser parser = new CertificateParser();
						parser.a(encoded);
						byte[] certificateKey = null;
						if (parser.V != null)
						{
							certificateKey = parser.V.Q.bam.h.q().T;
						}
						if (certificateKey != null && !CertificateEncoder.v(containerKey, certificateKey))
						{
							throw new RfcException2(282, "The public key doesn't match!");
						}
					}
					catch (NSSystemException)
					{
					}
				}
				AddEncodedCertificate(encoded, 3, ref context);
				try
				{
					CertMgrLib.CertSetCertificateContextProperty(containerName, providerName, 0u, keySpec, context);
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 282, ex.Message);
				}
			}
			finally
			{
				if (context != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(context);
				}
			}
		}

		/// <summary>
		/// Returns the public key of the current selection, or null when nothing is selected.
		/// </summary>
		public override AsymmetricKey FindSigningKey(string storeName, byte[] encodedBytes)
		{
			if (keyFormat >= 6)
			{
				return base.FindSigningKey(storeName, encodedBytes);
			}
			return ReadPublicKey(certificateContext);
		}

		/// <summary>
		/// The caller owns the returned context. Null or empty data, and data that Windows cannot
		/// decode, both fail with error 280.
		/// </summary>
		protected internal static IntPtr CreateCertificateContext(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				throw new RfcException2(280, "The certificate could not be decoded: certificate data is empty.");
			}
			data = CertificateUtil.NormalizeKeyBytes(data);
			IntPtr context = WinSSL.CertCreateCertificateContext(65537, data, data.Length);
			if (context == IntPtr.Zero)
			{
				throw new RfcException2(280, "The certificate could not be decoded: " + NSSystem.FormatLastError());
			}
			return context;
		}

		/// <summary>
		/// For types 6 and above, this lazily builds a Windows context the first time. It finds the
		/// base entry whose subject equals subjectName and creates a context from its raw data. If
		/// a private key is held, GetCertificateHandle imports it into a PFX store, and SetHandle
		/// swaps in the context found there. Without a key, the same context is returned and
		/// SetHandle changes nothing.
		/// </summary>
		public override IntPtr GetHandle()
		{
			if (certificateContext == IntPtr.Zero && keyFormat >= 6)
			{
				CertificateEntry found = null;
				for (int i = 0; i < certificates.Count; i++)
				{
					CertificateEntry entry = (CertificateEntry)certificates.d(i);
					if (CertificateStore2.GetSubjectName(entry.Certificate).Equals(subjectName))
					{
						found = entry;
						break;
					}
				}
				if (found != null)
				{
					certificateContext = CreateCertificateContext(GetRawData(found.Certificate));
					SetHandle(GetCertificateHandle(CertificateStore2.GetSubjectName(found.Certificate)));
				}
			}
			return certificateContext;
		}

		/// <summary>
		/// Frees the current context and keeps a duplicate of the new handle, so the caller keeps
		/// ownership of what it passed in. Passing the current value does nothing.
		/// </summary>
		public override void SetHandle(IntPtr handle)
		{
			if (certificateContext != handle)
			{
				if (certificateContext != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(certificateContext);
				}
				if (handle != IntPtr.Zero)
				{
					handle = WinSSL.CertDuplicateCertificateContext(handle);
				}
				certificateContext = handle;
			}
		}

		/// <summary>
		/// Rebuilds the held private key as a key blob and imports it into a temporary container
		/// named from the array's hash code. The container is linked to certificateContext, the
		/// certificate is exported through a memory store to PFX with password "-", and that PFX is
		/// reopened as an owned StoreHandle. GetCertificateHandle can then find the certificate
		/// together with its key.
		/// </summary>
		private void ImportPrivateKey()
		{
			KeyContainer certImportData = new KeyContainer();
			KeyContainer certImportData2 = new KeyContainer();
			IntPtr intPtr = IntPtr.Zero;
			CAPIBlob cAPIBlob = new CAPIBlob();
			uint ptrProv = 0u;
			int num = 1;
			Version version = Environment.OSVersion.Version;
			// Windows version 5.0 starts with container flag value 32; on other versions that
			// value is only used if the first attempt fails.
			if (version.Major == 5 && version.Minor == 0)
			{
				ptrProv = 32u;
			}
			string pwszProvName = null;
			byte[] array = null;
			if (key is RsaKeyHolder)
			{
				IExtendedAccessor rsaKey = (IExtendedAccessor)key.j;
				// Rounds the value up to a multiple of 8; for example 2047 gives 2054 / 8 = 256,
				// then 256 * 8 = 2048.
				int bitLength = (rsaKey.GetBasic().R() + 7) / 8 * 8;
				ByteBuffer buffer = new ByteBuffer();
				buffer.Append(new byte[8] { 7, 2, 0, 0, 0, 164, 0, 0 });
				buffer.Append(CertificateEncoder.vw("RSA2"));
				buffer.Append(BitConverter.GetBytes(bitLength));
				buffer.Append(BitConverter.GetBytes(rsaKey.GetPrimary().U()));
				// The pieces are reversed and appended at bitLength/8, five times bitLength/16,
				// then bitLength/8 bytes, the same layout GetKeyPair reads back.
				buffer.AppendRange(array_reversal(rsaKey.GetBasic().d()), 0, bitLength / 8);
				buffer.AppendRange(array_reversal(rsaKey.GetSecondary().d()), 0, bitLength / 16);
				buffer.AppendRange(array_reversal(rsaKey.GetTertiary().d()), 0, bitLength / 16);
				buffer.AppendRange(array_reversal(rsaKey.GetQuaternary().d()), 0, bitLength / 16);
				buffer.AppendRange(array_reversal(rsaKey.GetQuinary().d()), 0, bitLength / 16);
				buffer.AppendRange(array_reversal(rsaKey.GetSenary().d()), 0, bitLength / 16);
				buffer.AppendRange(array_reversal(rsaKey.GetGroup().d()), 0, bitLength / 8);
				array = buffer.ToArray();
			}
			else if (key is DsaPrivateKey dsaKey)
			{
				byte[] array2 = CryptoUtilities.u(dsaKey.w.d());
				byte[] array3 = CryptoUtilities.u(dsaKey.N.d());
				byte[] array4 = CryptoUtilities.u(dsaKey.C.d());
				byte[] array5 = CryptoUtilities.u(dsaKey.l.d());
				byte[] array6 = CryptoUtilities.u(dsaKey.Q.d());
				ByteBuffer dsaBuffer = new ByteBuffer();
				dsaBuffer.Append(new byte[8] { 7, 3, 0, 0, 0, 34, 0, 0 });
				dsaBuffer.Append(CertificateEncoder.vw("DSS4"));
				// Each DSA length field is written as the byte length of the matching value times
				// 8.
				dsaBuffer.Append(BitConverter.GetBytes(array2.Length * 8));
				dsaBuffer.Append(BitConverter.GetBytes(array3.Length * 8));
				dsaBuffer.Append(new byte[4]);
				dsaBuffer.Append(BitConverter.GetBytes(array6.Length * 8));
				dsaBuffer.Append(new byte[4] { 255, 255, 255, 255 });
				dsaBuffer.Append(new byte[20]);
				dsaBuffer.AppendRange(array_reversal(CertificateEncoder.w(array2)), 0, array2.Length);
				dsaBuffer.AppendRange(array_reversal(CertificateEncoder.w(array3)), 0, array3.Length);
				dsaBuffer.AppendRange(array_reversal(CertificateEncoder.w(array4)), 0, array4.Length);
				dsaBuffer.AppendRange(array_reversal(CertificateEncoder.w(array5)), 0, array5.Length);
				dsaBuffer.AppendRange(array_reversal(CertificateEncoder.w(array6)), 0, array6.Length);
				array = dsaBuffer.ToArray();
				// DSA keys use key spec 2 and a named DSS provider; RSA keys keep spec 1 and the
				// default provider.
				num = 2;
				pwszProvName = "Microsoft Base DSS Cryptographic Provider";
			}
			string text = "pem_key_" + array.GetHashCode();
			uint dwCryptAcquireContextFlags = KeyContainer.x(ref pwszProvName);
			try
			{
				try
				{
					certImportData.D(pwszProvName, text, ptrProv);
				}
				catch
				{
					ptrProv = 32u;
					certImportData.D(pwszProvName, text, ptrProv);
				}
				certImportData.H(array, 1u);
				char[] containerChars = CertificateEncoder.vT(text);
				CertMgrLib.CertSetCertificateContextProperty(text, pwszProvName, ptrProv, num, certificateContext);
				intPtr = WinSSL.CertOpenStore(2, 0, IntPtr.Zero, 0, null);
				cAPIBlob.Allocate(12000);
				if (!WinSSL.CertAddCertificateContextToStore(intPtr, certificateContext, 3))
				{
					throw new KeyedItem(NSSystem.GetLastError(), "Can't add certificate to store.");
				}
				CRYPT_BLOB blob = cAPIBlob.GetBlob();
				if (!WinSSL.PFXExportCertStore(intPtr, blob, "-", 4u))
				{
					throw new KeyedItem(NSSystem.GetLastError(), "Can't export certificate.");
				}
				try
				{
					StoreHandle = CertLib.OpenPFXStore(blob, "-");
				}
				catch (NSSystemException ex)
				{
					throw new RfcException2(ex, 271, ex.Message);
				}
				OwnsStore = true;
			}
			finally
			{
				if (intPtr != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(intPtr, 0);
				}
				// Runs even on failure, calling D again for the same container name with bit 0x10
				// added to the flags.
				certImportData2.D(pwszProvName, text, ptrProv | 0x10);
			}
		}
		/// <summary>
		/// With no store and no private key, the selected context itself is returned. With a
		/// selection and a key, ImportPrivateKey first creates an owned store and the certificate
		/// is then searched there by subject. Search failures become error 274.
		/// </summary>
		public IntPtr GetCertificateHandle(string subject)
		{
			if (StoreHandle == IntPtr.Zero)
			{
				if (certificateContext != IntPtr.Zero && key != null)
				{
					ImportPrivateKey();
				}
				else
				{
					return certificateContext;
				}
			}
			try
			{
				return CertLib.FindCert(StoreHandle, subject, (byte[])null);
			}
			catch (NSSystemException ex)
			{
				throw new RfcException2(ex, 274, ex.Message);
			}
		}

		/// <summary>
		/// Reverses the array in place and returns the same array, so the caller's buffer is
		/// changed too.
		/// </summary>
		private static byte[] array_reversal(byte[] bs)
		{
			Array.Reverse(bs, 0, bs.Length);
			return bs;
		}

		/// <summary>
		/// Safe to call more than once, because every handle is zeroed after it is released. Owned
		/// PFX-derived stores have their certificates deleted before the store is closed.
		/// </summary>
		public override void ClearData()
		{
			if (certificateContext != IntPtr.Zero)
			{
				WinSSL.CertFreeCertificateContext(certificateContext);
			}
			if (OwnsStore)
			{
				CertLib.DeleteCertificatesFromStore(StoreHandle);
			}
			if (StoreHandle != IntPtr.Zero)
			{
				WinSSL.CertCloseStore(StoreHandle, 0);
			}
			StoreHandle = IntPtr.Zero;
			OwnsStore = false;
			certificateContext = IntPtr.Zero;
			Password = "";
		}
	}
}
