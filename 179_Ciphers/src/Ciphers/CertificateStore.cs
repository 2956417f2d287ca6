/*
 * Manages a certificate store and its current certificate. For store types below 6 it works
 * through native Windows handles, and many operations for type 6 or above are left to
 * CertificateStoreBase. ImportPfx opens StoreHandle from the store data (types 0 and 1) or from
 * PFX bytes (types 2 and 3). CreateEntry then picks a certificate into certContext, and the key,
 * extension and property readers work from that context. WriteCertificate and the request-signing
 * Resolve build a CERT_INFO with BuildCertificateInfo, sign it with a new key or through
 * SignWithIssuer, and add the result to StoreHandle. StoreHandle, certContext and IsLoaded are
 * shared by these methods; Flush releases them, and it runs before each import and on dispose.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed class CertificateStore : CertificateStoreBase, IRecordStore
	{
		/// <summary>
		/// Native store handle opened by ImportPfx or ImportPrivateKey. While it is zero,
		/// FindCertificate and OpenCertStore fall back to certContext.
		/// </summary>
		protected IntPtr StoreHandle;
		/// <summary>
		/// Set only after a PFX blob was opened into StoreHandle. Flush runs an extra release step
		/// for the store only when it is true, and UpdateRecord clears it on its temporary store
		/// before that store is flushed.
		/// </summary>
		public bool IsLoaded;
		/// <summary>
		/// Current certificate. Release keeps a duplicated reference here and passes the previous
		/// one on. Exists, OpenStream, Remove, ReadText and the other readers for types below 6 act
		/// on it.
		/// </summary>
		private IntPtr certContext;
		internal string StoreName;
		/// <summary>
		/// Session whose engine supplies the issuer in SignWithIssuer; null means this store is its
		/// own issuer. Set by ReplaceRecord.
		/// </summary>
		private FeedSession issuerSession;
		/// <summary>
		/// Set true in the constructor and passed to OpenPfxStore when a PFX is imported.
		/// </summary>
		private bool exportable;
		private CipherBase.ParameterHolder parameters;

		public CertificateStore()
		{
			parameters = new CipherBase.ParameterHolder();
			StoreHandle = IntPtr.Zero;
			IsLoaded = false;
			certContext = IntPtr.Zero;
			StoreName = StringTable.DecodeString(1115147796, 6, null);
			parameters.vector = new MelmeTro.core.j2cs.JavaVector();
			issuerSession = null;
			exportable = true;
		}

		/// <summary>
		/// Runs once, before the first instance is created or a static member is used.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		static CertificateStore()
		{
			ResourceProvider.RegisterResourceResolver();
		}

		/// <summary>
		/// On explicit disposal the native handles are released through Flush before the base class
		/// cleans up; on finalization only the base step runs.
		/// </summary>
		public override void OnDisposing(bool disposing)
		{
			if (disposing)
			{
				Flush();
			}
			base.OnDisposing(disposing);
		}

		/// <summary>
		/// Returns MessageType unchanged; WriteCertificate compares it with 1 to choose its
		/// provider flags.
		/// </summary>
		public int GetStatus()
		{
			int result = MessageType;
			return result;
		}

		/// <summary>
		/// Types 6 and above get the base count. Below 6 the value is only a marker, with -1
		/// meaning certContext is set.
		/// </summary>
		public override int GetCount()
		{
			if (MessageType < 6)
			{
				// With no current certificate the count is 0, so GetKeyAlgorithm reads the key only
				// of a certificate it is given.
				return certContext != IntPtr.Zero ? -1 : 0;
			}
			return base.GetCount();
		}

		/// <summary>
		/// Collects the certificates of the chain built for the handle from GetHandle, each wrapped
		/// in a FeedSession. A zero handle gives an empty array, and native chain errors become
		/// TextCodecException 274.
		/// </summary>
		public override FeedSession[] ListItems(string text)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			IntPtr context = GetHandle();
			if (context != IntPtr.Zero)
			{
				IntPtr chain = IntPtr.Zero;
				try
				{
					chain = MelmeTro.core.j2cs.JavaCollectionEnumeration.ResolveChainContext(context, 'ȷ', 518);
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 274, NodeCursor.Describe<System.Exception>(ex, 812, 809));
				}
				try
				{
					IntPtr chainElement = MelmeTro.core.j2cs.JavaHashtable.GetChainHandle(chain, 683, 757);
					int chainCount = Logger.Ⴐ(chain, 'ɝ', 617);
					// The outer loop walks the chain handles and the inner loop walks the elements
					// of each one. The inner loop stops early when no certificate context can be
					// acquired for an element.
					for (int i = 0; i < chainCount; i++)
					{
						IntPtr element = CertificateEntry.ResolveCertElement(chainElement, 93, 'd');
						int elementCount = CipherState.GetChainLength(chainElement, 'ɕ', 557);
						for (int j = 0; j < elementCount; j++)
						{
							if (CertificateUtilities.AcquireCertContext(element, 'Ⱦ', 562) == IntPtr.Zero)
							{
								break;
							}
							// Acquired again for the value that is kept; the call above only tests
							// for zero.
							IntPtr elementContext = CertificateUtilities.AcquireCertContext(element, 'Ȗ', 538);
							list.Add(new FeedSession(ReadCertificateInfo(elementContext)));
							element = CertificateEntry.ResolveCertElement(element, 385, 'ƻ');
						}
						chainElement = GeneralHelpers.NextChainHandle(chainElement, 177, 219);
					}
				}
				finally
				{
					// The chain is freed even when reading an element throws.
					if (chain != IntPtr.Zero)
					{
						WinSSL.CertFreeCertificateChain(chain);
					}
				}
			}
			// ToArray with the element type gives a typed array, so the cast below holds.
			object result = list.ToArray(typeof(FeedSession));
			return (FeedSession[])result;
		}

		/// <summary>
		/// Types below 6 go to ImportPfx, and so do negative values; higher types go to the base
		/// class.
		/// </summary>
		public override void AppendData(int storeType, byte[] storeData, string password)
		{
			if (storeType < 6)
			{
				ImportPfx(storeType, storeData, password, false);
			}
			else
			{
				base.AppendData(storeType, storeData, password);
			}
		}

		/// <summary>
		/// Flushes, rejects types 4 and 5, and opens StoreHandle for types 0 to 3 when storeData is
		/// present. If it does not throw, it records type, data and password in MessageType,
		/// Challenge and Bundle9. With null storeData nothing is opened but the values are still
		/// recorded, so later calls branch on the new type with a zero handle.
		/// </summary>
		internal void ImportPfx(int storeType, byte[] storeData, string password, bool readOnly)
		{
			// The old certificate and store are released first, so a failed import leaves the
			// store empty rather than half replaced.
			Flush();
			if (storeType == 4 || storeType == 5)
			{
				object message = CipherTransform.JoinAsString<object, object, object>(CertificateSlot.ResolveString(7L, 8, 417221909), (object)storeType, ConfigWriter.DecodeString(1221374554, 7L, 4), 'ʶ', 'ˏ');
				throw new TextCodecException(702, message as string);
			}
			if (storeData != null)
			{
				switch (storeType)
				{
					case 0:
					case 1:
					{
						// Types 0 and 1 differ only in this base flag. readOnly adds 32768, and
						// 16384 is added in both cases: type 1 with readOnly gives 131072 + 32768
						// + 16384 = 180224.
						int flags = storeType == 0 ? 65536 : 131072;
						if (readOnly)
						{
							flags |= 32768;
						}
						flags |= 16384;
						// IsLoaded stays false for these types, so Flush skips its PFX-only step
						// for them.
						StoreHandle = InteropHelpers.ResolveHandle(flags, ByteConverter.DecodeTrimmed(storeData));
						break;
					}
					case 2:
					case 3:
					{
						if (storeType == 3)
						{
							// Type 3 is refused on Windows CE before major version 5.
							System.OperatingSystem os = (System.OperatingSystem)ProviderFactory.GetOSVersion('Ő', 342);
							if (os.Platform == System.PlatformID.WinCE && os.Version.Major < 5)
							{
								object unsupported = StringResolver.DecodeString(null, 1, null, 985243020);
								throw new TextCodecException(702, (string)unsupported);
							}
						}
						// Type 3 treats storeData as the PFX itself. Type 2 treats it as a file
						// path and reads the bytes from that file.
						byte[] pfx = storeData;
						if (storeType == 2)
						{
							pfx = AsymmetricKeyExporter.ReadFileBytes2(ByteConverter.DecodeTrimmed(storeData));
						}
						// Data that fails the ASCII test goes through ByteConverter.WriteInt32
						// with 1 before it is opened; ASCII data is opened as it is.
						if (!ByteConverter.IsAscii(pfx))
						{
							pfx = ByteConverter.WriteInt32(1, pfx);
						}
						try
						{
							StoreHandle = UserImpersonator.OpenPfxStore<string>(pfx, password, exportable, 1012, 'Ϝ');
						}
						catch (NSSystemException ex)
						{
							throw new TextCodecException(ex, 271, NodeCursor.Describe<System.Exception>(ex, 144, 149));
						}
						// Marks the store as opened from a PFX, which Flush checks.
						IsLoaded = true;
						break;
					}
				}
			}
			MessageType = storeType;
			Challenge = storeData;
			Bundle9 = password;
		}

		/// <summary>
		/// Both lookups lead into CreateEntry. This one passes text as the password and data as the
		/// token.
		/// </summary>
		public override ConfigStore Lookup(string text, byte[] data)
		{
			return CreateEntry(StringTable.DecodeString(1115147795, 1, text), StringTable.DecodeString(1115147796, 6, text), text, data);
		}

		public override ConfigStore Lookup(string issuer, string serial)
		{
			// No token is passed. OpenStore uses the issuer-and-serial search only when both
			// strings are non-empty.
			return CreateEntry(issuer, serial, StringTable.DecodeString(1115147797, 7, null), null) as ConfigStore;
		}

		/// <summary>
		/// Saves the password and token in Realm and Token, which SignWithIssuer later uses for the
		/// issuer lookup. Below type 6 the found certificate is written straight into certContext,
		/// and a zero result yields an empty ConfigStore from ReadCertificateInfo.
		/// </summary>
		protected internal override ConfigStore CreateEntry(string issuer, string serial, string password, byte[] data)
		{
			object result;
			Realm = password;
			Token = ByteConverter.Duplicate(data);
			if (MessageType < 6)
			{
				certContext = OpenStore(issuer, serial, Realm, Token);
				result = ReadCertificateInfo(certContext);
			}
			else
			{
				result = base.CreateEntry(issuer, serial, Realm, Token);
			}
			return result as ConfigStore;
		}

		/// <summary>
		/// Searches StoreHandle by issuer and serial when both are non-empty, otherwise by subject
		/// and an optional hash. Native failures are rethrown as TextCodecException 272 with the
		/// original message.
		/// </summary>
		public IntPtr OpenStore(string issuer, string serial, string subject, byte[] hash)
		{
			IntPtr certificate;
			try
			{
				if (issuer.Length > 0 && serial.Length > 0)
				{
					certificate = TeaCore.FindCertIssuerHandle<string, string>(StoreHandle, issuer, serial, 923, 'Ο');
				}
				else
				{
					if (hash != null && hash.Length > 0)
					{
						// A non-empty hash is unwrapped before the search; a null or empty one is
						// passed on as it is.
						hash = AsymmetricKeyExporter.UnwrapBytes(hash);
					}
					// The flag passed is true only for the PFX store types 2 and 3.
					certificate = ManagedHmac.FindCertificate<string>(StoreHandle, subject, hash, MessageType == 3 || MessageType == 2, '΅', 'Ϸ');
				}
			}
			catch (NSSystemException ex)
			{
				throw new TextCodecException(ex, 272, ex.Message);
			}
			return certificate;
		}

		/// <summary>
		/// Builds a ConfigStore from a certificate context; a zero context gives an empty
		/// ConfigStore without any native call. The DER bytes are read once and reused for the
		/// three hash strings.
		/// </summary>
		private static ConfigStore ReadCertificateInfo(IntPtr context)
		{
			ConfigStore info = new ConfigStore();
			if (context != IntPtr.Zero)
			{
				byte[] encoded = (byte[])StreamProcessor.EncodeDer(context, 577, 611);
				info.SetPayload(encoded);
				info.SetAlias(StringDecoder.DecodeCertificateField(context, 86, 38));
				info.SetTitle(MelmeTro.core.ConfigSetting.GetCertExpiration(context, 'Ĉ', 356));
				info.SetVector(ReadExtensions(context));
				info.SetDescription(StringDecoder.DecodeCertificateField(context, 715, 698));
				info.SetFooter(OutputFilter.GetCertValue(context, 410, 'Ƨ'));
				info.SetIndex(HmacBase.GetKeyLength(context, 'ɩ', 555));
				info.SetName(MemoryByteStream.GetCertificateInfo(context, 'ń', 'ĸ'));
				info.SetHeader(MemoryByteStream.GetCertificateInfo(context, '©', 'Ô'));
				info.SetCode(TripleDesEncryptor.GetCertSubject(context, 'Ǟ', 507));
				info.SetNote(AsymmetricKeyExporter.ComputeHashString(StringTable.DecodeString(1115148171, 3, null), encoded));
				info.SetSuffix(AsymmetricKeyExporter.ComputeHashString(StringTable2.DecodeString(1617502828, typeof(TypeRefC), 6), encoded));
				info.SetPrefix(AsymmetricKeyExporter.ComputeHashString(StringTable2.DecodeString(1617502823, typeof(ChunkEncoder), 2), encoded));
				info.SetPageText(CertLib.GetVersion(context));
				info.SetTag(CertLib.GetFriendlyName(context));
			}
			return info;
		}

		/// <summary>
		/// Returns the count sentinel unchanged unless a certificate is loaded or, with none loaded,
		/// one is given. Otherwise it maps the key algorithm name to 1, 2 or 3. It returns 0 when
		/// the name is missing and 255 when it is not recognised.
		/// </summary>
		private int GetKeyAlgorithm(IntPtr context)
		{
			int algorithm = GetCount();
			// Trace: with certContext set, GetCount gives -1 and the name is read. With neither
			// certContext nor a given context it gives 0, which is returned here.
			if (algorithm != -1 && !(algorithm == 0 && context != IntPtr.Zero))
			{
				return algorithm;
			}
			string name = OutputFilter.GetCertValue(context, 973, 'ϰ') as string;
			if (name == null)
			{
				algorithm = 0;
			}
			else if (PrimeSieve.StringEquals<string, string>(name, SecureBlobLoader.DecodeString(6, 1889559628, '\u0098'), 762, '˰'))
			{
				algorithm = 1;
			}
			else if (PrimeSieve.StringEquals<string, string>(name, StringTable.DecodeString(1115145577, 6, null), 620, 'ɦ'))
			{
				algorithm = 2;
			}
			else if (PrimeSieve.StringEquals<string, string>(name, ContextHolder.DecodeString(110437205, 2, typeof(TextHelpers.LayoutBlock7)), 129, '\u008B'))
			{
				algorithm = 3;
			}
			else
			{
				algorithm = 255;
			}
			return algorithm;
		}

		/// <summary>
		/// Returns SettingNode.EmptyBuffer when ReadPublicKey yields nothing. Algorithm codes 0, 3
		/// and 255 fall into that case, because ReadPublicKey builds a key only for 1 and 2.
		/// </summary>
		private byte[] GetPublicKeyBytes(IntPtr context)
		{
			object result = SettingNode.EmptyBuffer;
			IAdapterBase publicKey = ReadPublicKey(context);
			if (publicKey != null)
			{
				result = publicKey.GetBuffer();
			}
			return result as byte[];
		}

		/// <summary>
		/// Turns the certificate's public key into a FeedRecord for algorithm code 1 or 2. A zero
		/// context or any other code gives null.
		/// </summary>
		private FeedRecord ReadPublicKey(IntPtr context)
		{
			object result = null;
			if (context == IntPtr.Zero)
			{
				return null;
			}
			CERT_PUBLIC_KEY_INFO keyInfo = BerStream.ReadPublicKeyInfo(context, ' ', 65);
			int algorithm = GetKeyAlgorithm(context);
			object keyBlob = OidEncoder.ExtractKeyBlob(keyInfo, '\u0010', '\u001F');
			if (algorithm == 1)
			{
				result = new BinaryKeyReader(keyBlob as byte[], StringTable.DecodeString(1115147797, 7, null)).ႭႭ();
			}
			else if (algorithm == 2)
			{
				BerStream reader = new BerStream((byte[])keyBlob);
				BigNumber publicValue = new BigNumber(1, reader.ReadContentBytes());
				// The parameters are a separate DER structure. After ResetToContent the prime,
				// subprime and generator are read in that order, so reordering these reads would
				// mix up the values.
				reader = new BerStream((byte[])(object)ServiceWatcher.GetParamBuffer(keyInfo, 240, 'è'));
				reader.ResetToContent();
				BigNumber prime = new BigNumber(1, reader.ReadContentBytes());
				BigNumber subprime = new BigNumber(1, reader.ReadContentBytes());
				BigNumber generator = new BigNumber(1, reader.ReadContentBytes());
				object dsaKey = new BindingSet(publicValue, prime, subprime, generator);
				ContentLoader loader = (ContentLoader)ContentLoader.Create(SecureBlobLoader.DecodeString(4, 1889560197, '\u001C'));
				result = loader.Parse((CryptoBase)dsaKey);
			}
			return (FeedRecord)result;
		}

		/// <summary>
		/// Below type 6, looks up a certificate by the given subject and data and reads its public
		/// key. For algorithm 1 or 2 the key bytes pass through a charset step before they become a
		/// UTF-8 string.
		/// </summary>
		public override string EncodeToken(string text, byte[] data)
		{
			object encoded;
			if (MessageType < 6)
			{
				IntPtr context = OpenStore(StringTable.DecodeString(1115147797, 7, null), StringTable.DecodeString(1115147802, 8, text), text, data);
				byte[] publicKey = GetPublicKeyBytes(context);
				// With no certContext the count marker is 0, so a non-zero context found above is
				// still inspected. With certContext set the marker is -1, which is inspected too.
				int algorithm = GetKeyAlgorithm(context);
				if (algorithm == 1)
				{
					publicKey = ByteConverter.DecodeWithCharset(publicKey, StringTable2.DecodeString(1617508106, typeof(TextHelpers.LayoutBlock40), 7));
				}
				else if (algorithm == 2)
				{
					publicKey = ByteConverter.DecodeWithCharset(publicKey, ContextHolder.DecodeString(110437184, 7, typeof(CertificateHelper)));
				}
				encoded = ByteConverter.DecodeUtf8(publicKey);
			}
			else
			{
				encoded = base.EncodeToken(text, data);
			}
			return (string)encoded;
		}

		/// <summary>
		/// Reads each extension in turn; NextExtension is given the previous extension, starting
		/// from zero, so the calls must stay in order.
		/// </summary>
		private static MelmeTro.core.j2cs.JavaVector ReadExtensions(IntPtr context)
		{
			MelmeTro.core.j2cs.JavaVector extensions = new MelmeTro.core.j2cs.JavaVector();
			IntPtr extension = IntPtr.Zero;
			int count = Logger.Ⴐ(context, 'ς', 1015);
			for (int i = 0; i < count; i++)
			{
				extension = StreamBuffer.NextExtension(context, extension, 68, 86);
				object oid = OutputFilter.GetCertValue(extension, 533, 'ȫ');
				object value = ReflectiveCryptoProvider.GetCertExtensionValue(extension, 'Ű', 344);
				bool critical = CertificateUtils.TryGetCriticalExtension(extension, 86, 4);
				extensions.Add(new SignedPayload(oid as string, value as byte[], critical));
			}
			return extensions;
		}

		/// <summary>
		/// Below type 6, exports the current certificate's private key through OpenStream and
		/// returns it as text. For these types OpenStream does not use issuer or serial, and
		/// without a key the empty buffer is converted.
		/// </summary>
		public override string Resolve(string issuer, string serial)
		{
			if (MessageType >= 6)
			{
				return base.Resolve(issuer, serial);
			}
			object keyData = SettingNode.EmptyBuffer;
			IAdapterBase source = OpenStream(issuer, serial);
			if (source != null)
			{
				keyData = source.GetBuffer();
			}
			// The algorithm comes from certContext, the same certificate OpenStream exported.
			int algorithm = GetKeyAlgorithm(certContext);
			if (algorithm == 1)
			{
				keyData = ByteConverter.DecodeWithCharset((byte[])keyData, EncodedRecord.DecodeString(null, 2130583976, 3, 2));
			}
			else if (algorithm == 2)
			{
				keyData = ByteConverter.DecodeWithCharset((byte[])keyData, StringDecoder.DecodeString(657491909, typeof(MarshalHelper), 3));
			}
			return ByteConverter.DecodeUtf8((byte[])keyData);
		}

		/// <summary>
		/// Exports the private key of certContext and rebuilds it as a key object, choosing the
		/// layout from GetKeyAlgorithm. Returns null without a current certificate or for codes
		/// other than 1 and 2.
		/// </summary>
		public override FeedSource OpenStream(string issuer, string serial)
		{
			if (MessageType >= 6)
			{
				return base.OpenStream(issuer, serial);
			}
			object result = null;
			if (certContext != IntPtr.Zero)
			{
				IntPtr key = IntPtr.Zero;
				bool freeProvider = false;
				IntPtr providerHandle = IntPtr.Zero;
				int keySpec = 0;
				int keyLength = 0;
				int algorithm = GetKeyAlgorithm(certContext);
				// Property value written to the key before an NCrypt export.
				byte[] exportPolicy = (byte[])(object)ByteConverter.GetBytes32(3);
				try
				{
					// Native failures in this block are thrown as ErrorContext carrying the last
					// error code.
					if (!BlockCipherTransform2.TryAcquirePrivateKey(certContext, 65537, ref providerHandle, ref keySpec, ref freeProvider, 811, '͜'))
					{
						throw new ErrorContext(TeaDecryptor.GetLastErrorCode(731, 686), ControlBinder.GetDomainOrError(770, 858));
					}
					byte[] keyData;
					// A key spec of -1 from TryAcquirePrivateKey selects the NCrypt route. The
					// export property is set, then the key is exported into a 12000-byte buffer
					// and cut to the written length.
					if (keySpec == -1)
					{
						WinSSL.NCryptSetProperty.Invoke(providerHandle, Program.DecryptString(620696934, typeof(FileLocator), 1, null), exportPolicy, exportPolicy.Length, 0u);
						byte[] buffer = new byte[12000];
						int written = 0;
						WinSSL.NCryptExportKey.Invoke(providerHandle, IntPtr.Zero, SecureBlobLoader.DecodeString(7, 1889565317, '©'), IntPtr.Zero, buffer, 12000, ref written, 0);
						keyData = (byte[])(object)ByteConverter.Slice(buffer, 0, written);
					}
					else
					{
						// Otherwise the CryptoAPI route runs: get the user key for keySpec, query
						// the blob length with a null buffer, then export into a buffer of that
						// length.
						if (!WinSSL.CryptGetUserKey.Invoke(providerHandle, keySpec, ref key))
						{
							throw new ErrorContext(TeaDecryptor.GetLastErrorCode(884, 769), ControlBinder.GetDomainOrError(643, 731));
						}
						// The size query counts as failed only when it also leaves keyLength at 0.
						if (!WinSSL.CryptExportKey.Invoke(key, IntPtr.Zero, 7, 0, (byte[])null, ref keyLength) && keyLength == 0)
						{
							string error = ControlBinder.GetDomainOrError(227, 187) as string;
							// An error text that ends with the decoded suffix loses its last two
							// characters before it is wrapped into the message.
							if (Matcher.EndsWithText<string, string>(error, CertificateTools.ResolveLocation('ż', 336), 'Ŋ', 313))
							{
								error = error.Substring(0, error.Length - 2);
							}
							throw new ErrorContext(TeaDecryptor.GetLastErrorCode(792, 877), StringResolver.DecodeString(null, 6, null, 985242981) + error + ContextHolder.DecodeString(110437433, 0, typeof(PathWriter)));
						}
						keyData = new byte[keyLength];
						if (!WinSSL.CryptExportKey.Invoke(key, IntPtr.Zero, 7, 0, keyData, ref keyLength))
						{
							throw new ErrorContext(TeaDecryptor.GetLastErrorCode(100, 17), ControlBinder.GetDomainOrError(646, 734));
						}
					}
					object privateKey = null;
					ContentLoader loader = null;
					// Both routes yield a blob in one layout: a four-byte marker at offset 8, the
					// bit length at offset 12 and the key fields from offset 16 on.
					string magic = ByteConverter.DecodeRange(keyData, 8, 4) as string;
					int bitLength = Decompressor.ReadInt(keyData, 12, 'Ͷ', 848);
					int byteLength = bitLength / 8;
					if (algorithm == 1)
					{
						// A matching marker is refused with TextCodecException 280 before any
						// field is read.
						if (TextMatcher.TextMatch<string, string>(magic, StringDecoder.DecodeString(657496400, typeof(CertificateHelper), 0), 843, 797))
						{
							object message = ConfigWriter.DecodeString(1221374536, 5L, 6);
							throw new TextCodecException(280, (string)message);
						}
						// For a 2048-bit key byteLength is 256 and half is 128. The fields lie at:
						// exponent 16..19, modulus 20..275, prime1 276..403, prime2 404..531,
						// exponent1 532..659, exponent2 660..787, coefficient 788..915, private
						// exponent 916..1171.
						int half = byteLength / 2;
						BigNumber exponent = new BigNumber(1, ReadReversed(keyData, 16, 4));
						BigNumber modulus = new BigNumber(1, ReadReversed(keyData, 20, half * 2));
						BigNumber prime1 = new BigNumber(1, ReadReversed(keyData, 20 + half * 2, half));
						BigNumber prime2 = new BigNumber(1, ReadReversed(keyData, 20 + half * 3, half));
						BigNumber exponent1 = new BigNumber(1, ReadReversed(keyData, 20 + half * 4, half));
						BigNumber exponent2 = new BigNumber(1, ReadReversed(keyData, 20 + half * 5, half));
						BigNumber coefficient = new BigNumber(1, ReadReversed(keyData, 20 + half * 6, half));
						BigNumber privateExponent = new BigNumber(1, ReadReversed(keyData, 20 + half * 7, half * 2));
						privateKey = new StreamCryptoAdapter(modulus, exponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
						loader = ContentLoader.Create(Program.DecryptString(620697665, typeof(DesAlgorithm), 7, null)) as ContentLoader;
					}
					else if (algorithm == 2)
					{
						if (TextMatcher.TextMatch<string, string>(magic, StringResolver.DecodeString(null, 7, null, 985243351), 785, 839))
						{
							object message = StringTable.DecodeString(1115144528, 7, null);
							throw new TextCodecException(280, (string)message);
						}
						// For a 1024-bit key byteLength is 128, with prime 16..143, subprime
						// 144..163, generator 164..291 and private value 292..311. The subprime
						// and private value are fixed at 20 bytes.
						BigNumber prime = new BigNumber(1, ReadReversed(keyData, 16, bitLength / 8));
						BigNumber subprime = new BigNumber(1, ReadReversed(keyData, 16 + byteLength, 20));
						BigNumber generator = new BigNumber(1, ReadReversed(keyData, 36 + byteLength, byteLength));
						BigNumber privateValue = new BigNumber(1, ReadReversed(keyData, 36 + byteLength * 2, 20));
						privateKey = new ContextHolder(privateValue, prime, subprime, generator);
						loader = ContentLoader.Create(SecureBlobLoader.DecodeString(7, 1889560198, '\u0011')) as ContentLoader;
					}
					if (loader != null)
					{
						result = loader.Transform((CryptoBase)privateKey);
					}
				}
				finally
				{
					// Only the CryptoAPI route creates a key handle, and it is destroyed even when
					// parsing throws.
					if (key != IntPtr.Zero)
					{
						WinSSL.CryptDestroyKey.Invoke(key);
					}
				}
			}
			return result as FeedSource;
		}

		/// <summary>
		/// Takes the field with ByteConverter.Slice and reverses the slice's byte order before it
		/// becomes a BigNumber.
		/// </summary>
		private byte[] ReadReversed(byte[] data, int offset, int length)
		{
			byte[] slice = (byte[])(object)ByteConverter.Slice(data, offset, length);
			System.Array.Reverse(slice);
			return slice;
		}

		/// <summary>
		/// Below type 6, true only when a current certificate exists and property 6, queried with a
		/// null buffer, reports a non-zero size.
		/// </summary>
		public override bool Exists(string text)
		{
			if (MessageType >= 6)
			{
				return base.Exists(text);
			}
			if (certContext == IntPtr.Zero)
			{
				return false;
			}
			int size = 0;
			CertificateHelper2.GetCertProperty(certContext, 6, IntPtr.Zero, ref size, 137, 'Í');
			return size > 0;
		}

		public override string ReadText(string text)
		{
			object result;
			if (MessageType < 6)
			{
				result = MemoryByteStream.GetCertificateInfo(certContext, 'ŧ', 'ę');
			}
			else
			{
				result = base.ReadText(text);
			}
			return (string)result;
		}

		/// <summary>
		/// Adds a certificate context to StoreHandle with the caller's flags; native errors become
		/// TextCodecException 282.
		/// </summary>
		internal void AddToStore(IntPtr certificate, int flags)
		{
			try
			{
				SubMainForm.StoreCertificate(StoreHandle, certificate, flags, 250, 241);
			}
			catch (NSSystemException ex)
			{
				throw new TextCodecException(ex, 282, NodeCursor.Describe<System.Exception>(ex, 550, 547));
			}
		}

		/// <summary>
		/// Adds encoded bytes to StoreHandle and returns the new context through context.
		/// WriteCertificate and AppendData free it afterwards.
		/// </summary>
		internal void AddEncodedCertificate(byte[] encoded, int encoding, ref IntPtr context)
		{
			try
			{
				CertificateStoreWriter.AddCertificate(StoreHandle, encoded, encoding, ref context, 'é', 128);
			}
			catch (NSSystemException ex)
			{
				throw new TextCodecException(ex, 282, NodeCursor.Describe<System.Exception>(ex, 437, 432));
			}
		}

		/// <summary>
		/// Enumeration step used by ApplyChanges. With a store it returns the next match after
		/// previous; without one it yields certContext once.
		/// </summary>
		internal IntPtr FindCertificate(int encoding, int findType, IntPtr previous)
		{
			if (StoreHandle != IntPtr.Zero)
			{
				return WinSSL.CertFindCertificateInStore(StoreHandle, encoding, 0, findType, IntPtr.Zero, previous);
			}
			// Trace without a store: previous zero returns certContext. The next call passes
			// certContext back and gets zero, which ends the loop, and with no certContext the
			// first call already returns zero.
			return previous == certContext ? IntPtr.Zero : certContext;
		}

		/// <summary>
		/// Below type 6, deletes the current certificate if there is one and clears certContext. A
		/// failed delete throws TextCodecException 287 and leaves certContext set.
		/// </summary>
		public override void Remove(string text)
		{
			if (MessageType < 6)
			{
				if (certContext != IntPtr.Zero && !ListWriter.DeleteCertificate(certContext, 744, 684))
				{
					object message = ContextHolder.DecodeString(110436396, 0, typeof(AsymmetricKeyExporter));
					throw new TextCodecException(287, message as string);
				}
				certContext = IntPtr.Zero;
			}
			else
			{
				base.Remove(text);
			}
		}

		/// <summary>
		/// Copies each certificate found by FindCertificate into target. Each copy carries the
		/// subject, two text fields, the DER encoding after the charset step, and whether property
		/// 6 is present.
		/// </summary>
		public override void ApplyChanges(CertificateStore2 target)
		{
			if (MessageType >= 6)
			{
				base.ApplyChanges(target);
				return;
			}
			ႤႥ(null);
			IntPtr previous = IntPtr.Zero;
			while (true)
			{
				ႳႷ();
				IntPtr current = FindCertificate(65537, 0, previous);
				// The returned context becomes the starting point for the next search.
				previous = current;
				if (current == IntPtr.Zero)
				{
					break;
				}
				ႳႷ();
				object subject = TripleDesEncryptor.GetCertSubject(current, 'ȡ', 516);
				object field = StringDecoder.DecodeCertificateField(current, 769, 880);
				object info = MemoryByteStream.GetCertificateInfo(current, 'ʂ', '˾');
				int keySize = 0;
				CertificateHelper2.GetCertProperty(current, 6, IntPtr.Zero, ref keySize, 765, 'ʹ');
				object encoded = StreamProcessor.EncodeDer(current, 307, 273);
				encoded = ByteConverter.DecodeWithCharset(encoded as byte[], StringDecoder.DecodeString(657491124, typeof(StreamFrameReader), 6));
				target.AddCertificateWithFlag(encoded as byte[], subject as string, field as string, info as string, keySize > 0);
			}
		}

		/// <summary>
		/// Exports the current certificate as a PFX protected by password: a memory store is
		/// opened, the certificate is added and the store is exported. A missing current
		/// certificate throws TextCodecException 272 and a failed add throws 282.
		/// </summary>
		public override byte[] ReadBytes(string password)
		{
			IntPtr memoryStore = Decompressor.OpenCertStore<string>(2, 0, IntPtr.Zero, 0, null, 370, 334);
			IntPtr context = GetHandle();
			if (context == IntPtr.Zero)
			{
				throw new TextCodecException(272, StringResolver.DecodeString(null, 2, null, 985243355));
			}
			if (!ChildContainer.AddCertificate(memoryStore, context, 3, 152, 152))
			{
				throw new TextCodecException(282, ConfigWriter.DecodeString(1221374488, 14L, 8));
			}
			byte[] result;
			try
			{
				CRYPT_BLOB blob = default(CRYPT_BLOB);
				object exported;
				try
				{
					// The first argument is twice the key length reported for the certificate.
					exported = CertificateHelper.ExportPfxStore<string>(HmacBase.GetKeyLength(context, '˶', 692) * 2, memoryStore, blob, password, 4u, 981, 989);
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 288, NodeCursor.Describe<System.Exception>(ex, 828, 825));
				}
				result = (byte[])exported;
			}
			finally
			{
				// The memory store is closed whether or not the export succeeded.
				if (memoryStore != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(memoryStore, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Imports one certificate from a PFX file into this store; refused when this store is
		/// itself of type 2 or 3.
		/// </summary>
		public override void UpdateRecord(string path, string password, string subject, int flags)
		{
			if (MessageType == 2 || MessageType == 3)
			{
				object message = StringTable2.DecodeString(1617506309, typeof(TextHelpers.LayoutBlock16), 2);
				throw new TextCodecException(282, message as string);
			}
			// A temporary store loads the file through AppendData with type 2. Clearing IsLoaded
			// makes its Flush in the finally block skip the PFX-only step while still releasing
			// the handle.
			CertificateStore source = new CertificateStore();
			IntPtr certificate = IntPtr.Zero;
			try
			{
				source.AppendData(2, ByteConverter.EncodeLatin(path), password);
				source.IsLoaded = false;
				certificate = source.OpenStore(StringTable.DecodeString(1115147792, 2, null), StringTable.DecodeString(1115147798, 4, null), subject, (byte[])null);
				AddToStore(certificate, flags);
			}
			finally
			{
				if (certificate != IntPtr.Zero)
				{
					Logger.Ⴐ(certificate, 'ȍ', 571);
				}
				source.Flush();
			}
		}

		/// <summary>
		/// Creates a certificate signed with its own newly generated key.
		/// </summary>
		public override void SaveRecord(string subject, int serialNumber, int startDays, int validDays, FeedSession session, ConfigStore entry, MelmeTro.core.j2cs.JavaVector extensions, string providerName, int keyFlags, string algorithm)
		{
			WriteCertificate(subject, serialNumber, startDays, validDays, providerName, keyFlags, true, algorithm);
		}

		/// <summary>
		/// Creates a certificate signed by the issuer behind session. Its tag and data become Realm
		/// and Token, and the session is kept so that SignWithIssuer looks the issuer up in the
		/// session's engine.
		/// </summary>
		public override void ReplaceRecord(string subject, int serialNumber, int startDays, int validDays, FeedSession session, ConfigStore entry, MelmeTro.core.j2cs.JavaVector extensions, string providerName, int keyFlags, string algorithm)
		{
			Realm = session.ReadTag();
			Token = session.DecodeData();
			issuerSession = session;
			WriteCertificate(subject, serialNumber, startDays, validDays, providerName, keyFlags, false, algorithm);
		}

		/// <summary>
		/// Generates a key in a new container, builds and signs a certificate for subject and adds
		/// it to StoreHandle. It then links the certificate to the container through a certificate
		/// property. The context and the unmanaged serial number are freed on every exit.
		/// </summary>
		internal void WriteCertificate(string subject, int serialNumber, int startDays, int validDays, string providerName, int keyFlags, bool selfSigned, string algorithm)
		{
			IntPtr context = IntPtr.Zero;
			CAPIBlob nameBlob = new CAPIBlob();
			CryptContextHandle provider = new CryptContextHandle();
			int keySpec = 1;
			CERT_INFO info = default(CERT_INFO);
			try
			{
				System.DateTime now = PrimeSieve.CurrentTime(972, 915);
				// The container name is derived from the current time's ticks.
				string container = KeyStore.DecodeText<object>((object)BufferedCodec.GetTicks(ref now, '˱', 732), 240, '¿') as string;
				uint flags = 8u;
				// Store type 1 switches the provider flags from 8 to 32, and the same type later
				// sets 32 on the certificate property.
				if (GetStatus() == 1)
				{
					flags = 32u;
				}
				provider.AcquireContextWithFlags(providerName, container, flags);
				provider.GenerateKey(keySpec, (uint)keyFlags);
				try
				{
					NodeWriter.WriteName<string, CAPIBlob>(nameBlob, subject, '±', 181);
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 283, NodeCursor.Describe<System.Exception>(ex, 951, 946));
				}
				info = BuildCertificateInfo(HashPipeline.ReadCapiBlob<CAPIBlob>(nameBlob, 333, 306), (long)serialNumber, startDays, validDays, AsymmetricKeyExporter.NormalizeAlgorithmName(algorithm));
				int size = 3000;
				try
				{
					// The generated key's public part is written straight into info, so the signed
					// certificate carries it.
					ListWriter.ExportPublicKey(size, provider.GetProviderHandle(), keySpec, ref info.SubjectPublicKeyInfo, 685, 'ˌ');
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 283, NodeCursor.Describe<System.Exception>(ex, 252, 249));
				}
				// The signing buffer holds 3000 bytes, and self-signing trims it to the length the
				// signer reports.
				byte[] encoded = new byte[size];
				if (selfSigned)
				{
					// Self-signed, so the issuer name is the subject name blob.
					info.Issuer = HashPipeline.ReadCapiBlob<CAPIBlob>(nameBlob, 385, 510);
					try
					{
						SymmetricTransformBase2.SignCertificate(provider.GetProviderHandle(), keySpec, info, info.SignatureAlgorithm, encoded, ref size, 281, 296);
					}
					catch (NSSystemException ex)
					{
						throw new TextCodecException(ex, 283, NodeCursor.Describe<System.Exception>(ex, 782, 779));
					}
					byte[] trimmed = new byte[size];
					System.Array.Copy(encoded, 0, trimmed, 0, size);
					encoded = trimmed;
				}
				else
				{
					encoded = SignWithIssuer(info);
				}
				AddEncodedCertificate(encoded, 3, ref context);
				try
				{
					MelmeTro.core.j2cs.ByteBuffer.ApplyCertificateProperty<string, string>(container, providerName, (uint)(MessageType == 1 ? 32 : 0), keySpec, context, 'Č', 329);
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 282, NodeCursor.Describe<System.Exception>(ex, 767, 762));
				}
			}
			finally
			{
				if (context != IntPtr.Zero)
				{
					WinSSL.CertFreeCertificateContext(context);
				}
				// BuildCertificateInfo allocated the serial bytes with NodeCursor.Allocate; they
				// are released here with FreeHGlobal.
				if (info.SerialNumber.pbData != IntPtr.Zero)
				{
					System.Runtime.InteropServices.Marshal.FreeHGlobal(info.SerialNumber.pbData);
				}
			}
		}

		/// <summary>
		/// Fills a CERT_INFO with version value 2, no extensions, the subject, the serial number,
		/// the signature algorithm and the validity. The serial bytes live in unmanaged memory that
		/// the caller must free.
		/// </summary>
		private CERT_INFO BuildCertificateInfo(CRYPT_BLOB subject, long serialNumber, int startDays, int validDays, string algorithm)
		{
			CERT_INFO info = default(CERT_INFO);
			info.dwVersion = 2u;
			info.cExtension = 0u;
			info.Subject = subject;
			// A zero serial is replaced by the current ticks cast to int. That keeps only the low
			// 32 bits and can give a negative value before it is widened back to long.
			if (serialNumber == 0L)
			{
				System.DateTime time = PrimeSieve.CurrentTime(927, 960);
				serialNumber = (int)BufferedCodec.GetTicks(ref time, '͎', 867);
			}
			byte[] serialBytes = (byte[])(object)TripleDesTransform.LongToBytes(serialNumber, 816, '̑');
			info.SerialNumber.pbData = NodeCursor.Allocate(serialBytes.Length, 46, '\u0007');
			XteaAlgorithm.CopyToUnmanaged(serialBytes, 0, info.SerialNumber.pbData, serialBytes.Length, 'Ά', 1004);
			info.SerialNumber.cbData = serialBytes.Length;
			// The algorithm name gets a trailing NUL character before it is encoded.
			byte[] algorithmBytes = (byte[])(object)ByteConverter.EncodeDefault(ChunkEncoder.ConcatToString<object, object>(algorithm, (object)'\0', 'ʆ', 763));
			CfbDecryptor.SetSignatureAlgorithm(algorithmBytes, ref info, 239, '±');
			System.DateTime current = BlockWriter.Ⴈ('ƅ', 495);
			// Validity starts startDays from the base DateTime and ends validDays after that
			// start. For example, startDays -1 and validDays 365 end 364 days after the base time.
			System.DateTime notBefore = OutputFilter.AddDaysValue(ref current, startDays, '˫', 765);
			MYFILETIME fileTime = default(MYFILETIME);
			// One SYSTEMTIME is filled twice, once per bound, and every field is overwritten each
			// time before conversion.
			SYSTEMTIME systemTime = default(SYSTEMTIME);
			systemTime.wYear = (short)notBefore.Year;
			systemTime.wMonth = (short)notBefore.Month;
			systemTime.wDay = (short)notBefore.Day;
			systemTime.wHour = (short)notBefore.Hour;
			systemTime.wMinute = (short)notBefore.Minute;
			systemTime.wSecond = (short)notBefore.Second;
			systemTime.wMilliseconds = (short)notBefore.Millisecond;
			systemTime.wDayOfWeek = (short)(int)notBefore.DayOfWeek;
			JavaFileConverter.ConvertSystemTime(ref systemTime, ref fileTime, 'ϻ', 961);
			info.NotBefore = fileTime;
			System.DateTime notAfter = notBefore.AddDays((double)validDays);
			systemTime.wYear = (short)notAfter.Year;
			systemTime.wMonth = (short)notAfter.Month;
			systemTime.wDay = (short)notAfter.Day;
			systemTime.wHour = (short)notAfter.Hour;
			systemTime.wMinute = (short)notAfter.Minute;
			systemTime.wSecond = (short)notAfter.Second;
			systemTime.wMilliseconds = (short)notAfter.Millisecond;
			systemTime.wDayOfWeek = (short)(int)notAfter.DayOfWeek;
			// The end time is converted with RtlLib.SystemTimeToFileTime, the start time above
			// with JavaFileConverter.ConvertSystemTime.
			RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
			info.NotAfter = fileTime;
			return info;
		}

		/// <summary>
		/// Signs a certificate request through SignWithIssuer and returns the signed certificate as
		/// text. The request's subject and public key go into a CERT_INFO built by
		/// BuildCertificateInfo.
		/// </summary>
		public override string Resolve(byte[] request, long serialNumber, int startDays, int validDays, string algorithm)
		{
			object requestData;
			try
			{
				// The request is decoded with one framing name first. On any exception the second
				// name is tried, and a failure there propagates.
				requestData = ByteConverter.DecodeFramed(request, EncodedRecord.DecodeString(null, 2130583779, 7, validDays));
			}
			catch
			{
				requestData = ByteConverter.DecodeFramed(request, Program.DecryptString(620692558, typeof(NumericBinder), 0, null));
			}
			int size = 2048;
			byte[] decoded = new byte[size];
			// The decoded request must fit the 2048-byte buffer; if this call returns false a
			// CSystemException is thrown.
			if (!MelmeTro.core.j2cs.CoreStream.Ⴈ(65537, 4, (byte[])requestData, decoded.Length, 0, decoded, ref size, 743, 667))
			{
				throw new CSystemException();
			}
			CERT_REQUEST_INFO requestInfo = CertificateSlot.CreateCertRequest(decoded, 915, 919);
			// Default signature algorithm. The chain below maps five normalized names to other
			// values, keeps this default for a sixth name and uses a further value for any other
			// name.
			object signatureAlgorithm = StringTable2.DecodeString(1617507504, typeof(DerivedKeyStream), 5);
			if (PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 69, 106), SecureBlobLoader.DecodeString(6, 1889560844, '÷'), 36, '.'))
			{
				signatureAlgorithm = StringTable2.DecodeString(1617505091, typeof(ႳႰႳ), 0);
			}
			else if (PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 684, 643), SecureBlobLoader.DecodeString(0, 1889560862, '\u0092'), 192, 'Ê'))
			{
				signatureAlgorithm = StringTable2.DecodeString(1617507503, typeof(ControlAdapter.ItemListAdapter), 5);
			}
			else if (PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 151, 184), SecureBlobLoader.DecodeString(2, 1889561023, '\u0005'), 221, '×'))
			{
				signatureAlgorithm = StringTable2.DecodeString(1617507507, typeof(MelmeTro.core.DsopScopeType), 6);
			}
			else if (PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 346, 373), SecureBlobLoader.DecodeString(3, 1889560901, 'X'), 545, 'ȫ'))
			{
				signatureAlgorithm = StringResolver.DecodeString(null, 4, null, 985242206);
			}
			else if (PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 773, 810), SecureBlobLoader.DecodeString(7, 1889560916, '\u000C'), 972, 'φ'))
			{
				signatureAlgorithm = StringDecoder.DecodeString(657491322, typeof(RecordCodec), 5);
			}
			else if (!PrimeSieve.StringEquals<string, string>(CipherHelpers.NormalizeName<string>(algorithm, 609, 590), SecureBlobLoader.DecodeString(6, 1889560934, 'á'), 585, 'Ƀ'))
			{
				// Reached only when the name matches none of the five names above and not the
				// sixth one either; a match on the sixth keeps the default.
				signatureAlgorithm = CertificateSlot.ResolveString(12L, 7, 417222673);
			}
			CERT_INFO info = BuildCertificateInfo(requestInfo.Subject, serialNumber, startDays, validDays, (string)signatureAlgorithm);
			info.SubjectPublicKeyInfo = requestInfo.SubjectPublicKeyInfo;
			byte[] signed = SignWithIssuer(info);
			byte[] encoded = ByteConverter.DecodeWithCharset(signed, StringDecoder.DecodeString(657491127, typeof(AesCipher2), 5));
			return ByteConverter.DecodeUtf8(encoded);
		}

		/// <summary>
		/// Finds the issuer certificate using Realm and Token, either in this store or in the
		/// issuerSession engine. It puts the issuer's name into info and signs info with the
		/// issuer's private key, returning the output trimmed to its real length.
		/// </summary>
		private byte[] SignWithIssuer(CERT_INFO info)
		{
			int size = 3000;
			byte[] buffer = new byte[size];
			// An engine that is not a CertificateStore gives null here, which leads to
			// TextCodecException 144 below.
			CertificateStore issuerStore = issuerSession == null ? this : issuerSession.GetEngine() as CertificateStore;
			IntPtr issuer = IntPtr.Zero;
			if (issuerStore != null)
			{
				issuer = issuerStore.OpenStore(StringTable.DecodeString(1115147796, 6, null), StringTable.DecodeString(1115147794, 0, null), Realm, Token);
			}
			// The issuer must be found, and ResolveCertElement must return non-zero for it.
			if (issuer == IntPtr.Zero || CertificateEntry.ResolveCertElement(issuer, 573, 'Ȇ') == IntPtr.Zero)
			{
				throw new TextCodecException(144, StringTable.DecodeString(1115144471, 6, null));
			}
			info.Issuer = AlternateSessionHandler.LoadIssuerBlob(issuer, 903, 999);
			IntPtr providerHandle = IntPtr.Zero;
			int keySpec = 0;
			bool freeProvider = false;
			// Without a private key for the issuer, TextCodecException 286 is thrown.
			if (!BlockCipherTransform2.TryAcquirePrivateKey(issuer, 1, ref providerHandle, ref keySpec, ref freeProvider, 163, 'Ô'))
			{
				object message = StringDecoder.DecodeString(657496409, typeof(XteaBlockCore), 6);
				throw new TextCodecException(286, (string)message);
			}
			try
			{
				SymmetricTransformBase2.SignCertificate(providerHandle, keySpec, info, info.SignatureAlgorithm, buffer, ref size, 610, 595);
			}
			catch (NSSystemException ex)
			{
				throw new TextCodecException(ex, 283, NodeCursor.Describe<System.Exception>(ex, 429, 424));
			}
			// The 3000-byte buffer is trimmed to the size reported by the signer.
			byte[] result = new byte[size];
			System.Array.Copy(buffer, 0, result, 0, size);
			return result;
		}

		/// <summary>
		/// Adds an encoded certificate to StoreHandle and ties it to an existing key container. Key
		/// type 2 selects key spec 2, and any other value selects 1.
		/// </summary>
		public override void AppendData(byte[] certificate, string container, string providerName, int keyType)
		{
			IntPtr context = IntPtr.Zero;
			int keySpec = keyType == 2 ? 2 : 1;
			CryptContextHandle provider = new CryptContextHandle();
			try
			{
				provider.AcquireContext(providerName, container);
				object encoded = ByteConverter.DecodeFramed(certificate, StringDecoder.DecodeString(657491130, typeof(TextHelpers.LayoutBlock5), 8));
				// With a container named, the provider's public key is compared with the key read
				// from the certificate, and a mismatch raises TextCodecException 282. The catch
				// below covers NSSystemException only, and when it catches, the certificate is
				// added regardless.
				if (!ByteConverter.IsNullOrBlank(container))
				{
					try
					{
						int size = 3000;
						CERT_PUBLIC_KEY_INFO keyInfo = default(CERT_PUBLIC_KEY_INFO);
						ListWriter.ExportPublicKey(size, provider.GetProviderHandle(), keySpec, ref keyInfo, 220, '½');
						object providerKey = OidEncoder.ExtractKeyBlob(keyInfo, '´', '»');
						PageWriter writer = new PageWriter();
						writer.ႷႭ(encoded as byte[]);
						object certificateKey = null;
						if (writer.Store != null)
						{
							certificateKey = writer.Store.Ⴀ.py.Ⴍ.ႥႨ().Ⴗ;
						}
						if (certificateKey as byte[] == null || !ByteConverter.BytesEqual(providerKey as byte[], (byte[])certificateKey))
						{
							throw new TextCodecException(282, CertificateSlot.ResolveString(5L, 5, 417222108));
						}
					}
					catch (NSSystemException)
					{
					}
				}
				AddEncodedCertificate((byte[])encoded, 3, ref context);
				try
				{
					// Flag 0 is passed here, whereas WriteCertificate passes 32 for store type 1.
					MelmeTro.core.j2cs.ByteBuffer.ApplyCertificateProperty<string, string>(container, providerName, 0u, keySpec, context, 'Ư', 490);
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 282, NodeCursor.Describe<System.Exception>(ex, 44, 41));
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
		/// Below type 6, returns the public key of certContext, or null when there is no current
		/// certificate.
		/// </summary>
		public override FeedRecord CreateCursor(string text, byte[] data)
		{
			object result;
			if (MessageType < 6)
			{
				result = ReadPublicKey(certContext);
			}
			else
			{
				result = base.CreateCursor(text, data);
			}
			return (FeedRecord)result;
		}

		/// <summary>
		/// Creates a certificate context from the bytes after AsymmetricKeyExporter.UnwrapBytes.
		/// Null or empty input and a zero context both throw TextCodecException 280, the second
		/// with the last native error text.
		/// </summary>
		protected internal static IntPtr CreateHandle(byte[] encoded)
		{
			if (encoded == null || encoded.Length == 0)
			{
				object message = SecureBlobLoader.DecodeString(0, 1889565332, 'Y');
				throw new TextCodecException(280, message as string);
			}
			encoded = AsymmetricKeyExporter.UnwrapBytes(encoded);
			IntPtr context = TeaEncryptor.CreateCertificateContextHandle(65537, encoded, encoded.Length, 130, '±');
			if (context == IntPtr.Zero)
			{
				object message = DirectoryScanner.ConcatPaths<string, string>(ConfigWriter.DecodeString(1221374509, 4L, 3), FileWriteStream.GetLastErrorText(123, 88), 'Δ', 961);
				throw new TextCodecException(280, message as string);
			}
			return context;
		}

		/// <summary>
		/// Only for types 6 and above, and only while no context is held: finds the first entry
		/// whose content key equals Realm and creates a context from it. It then hands the result
		/// of OpenCertStore to Release.
		/// </summary>
		public override IntPtr GetHandle()
		{
			if (certContext == IntPtr.Zero && MessageType >= 6)
			{
				OutputHelper match = null;
				for (int i = 0; i < Entries.Count; i++)
				{
					OutputHelper entry = (OutputHelper)Entries.Get(i);
					if (PrimeSieve.StringEquals<string, string>(CertificateStoreBase.ႤႣ(entry.Content), Realm, 482, 'Ǩ'))
					{
						match = entry;
						break;
					}
				}
				if (match != null)
				{
					certContext = CreateHandle(ႨႣ(match.Content));
					// Trace: with no StoreHandle and no CurrentResult, OpenCertStore returns
					// certContext itself, and Release returns at once. With a CurrentResult,
					// ImportPrivateKey runs first, and the certificate found in the new store
					// replaces certContext as a duplicate.
					Release(OpenCertStore(CertificateStoreBase.ႤႣ(match.Content)));
				}
			}
			return certContext;
		}

		/// <summary>
		/// Replaces certContext with a duplicate of context. Passing the context already held does
		/// nothing, and a zero context clears certContext after the old one has been passed on.
		/// </summary>
		public override void Release(IntPtr context)
		{
			if (certContext == context)
			{
				return;
			}
			if (certContext != IntPtr.Zero)
			{
				Logger.Ⴐ(certContext, 'g', 81);
			}
			if (context != IntPtr.Zero)
			{
				// Duplicating gives this store its own reference, separate from the caller's.
				context = WinSSL.CertDuplicateCertificateContext(context);
			}
			certContext = context;
		}

		/// <summary>
		/// Writes exactly length bytes, filling with zeros when data has fewer bytes after offset.
		/// For example, 127 bytes with length 128 write 127 bytes and one zero, and longer data is
		/// cut to length.
		/// </summary>
		private void WritePadded(ByteBuffer2 buffer, byte[] data, int offset, int length)
		{
			int padding = 0;
			if (data.Length - offset < length)
			{
				padding = length - (data.Length - offset);
				length -= padding;
			}
			buffer.AppendRange(data, offset, length);
			for (int i = 0; i < padding; i++)
			{
				buffer.WriteByte(0);
			}
		}

		/// <summary>
		/// Turns the in-memory key in CurrentResult into a native key by building a key blob and
		/// importing it into a named container. The container is linked to certContext, certContext
		/// and its key are exported to a PFX blob, and that blob is reopened as StoreHandle with
		/// IsLoaded set. Called only from OpenCertStore while no store is open.
		/// </summary>
		private void ImportPrivateKey()
		{
			CryptContextHandle provider = new CryptContextHandle();
			CryptContextHandle cleanup = new CryptContextHandle();
			IntPtr memoryStore = IntPtr.Zero;
			CAPIBlob pfxBlob = new CAPIBlob();
			uint flags = 0u;
			int keySpec = 1;
			System.Version version = ((System.OperatingSystem)ProviderFactory.GetOSVersion('µ', 179)).Version;
			// On Windows version 5.0 the first attempt already uses flags 32; elsewhere 0 is tried
			// first.
			if (version.Major == 5 && version.Minor == 0)
			{
				flags = 32u;
			}
			string providerName = null;
			byte[] keyBlob = null;
			if (CurrentResult is SerializedEntry)
			{
				IFolderProvider rsaKey = (IFolderProvider)(object)CurrentResult.Metadata;
				// The bit length is rounded up to a multiple of 8: 2047 gives (2047 + 7) / 8 * 8 =
				// 2048. The first and last values take bits / 8 bytes, and the five in between
				// take bits / 16.
				int bits = (rsaKey.ႳႭ().ႠႳ() + 7) / 8 * 8;
				ByteBuffer2 blob = new ByteBuffer2();
				// A fixed eight-byte header comes first, followed by an encoded marker string, the
				// bit length and the value from GetItems().
				blob.AppendAll(new byte[] { 7, 2, 0, 0, 0, 164, 0, 0 });
				blob.AppendAll(ByteConverter.EncodeDefault(StringDecoder.DecodeString(657496406, typeof(PublicKeyDecoder), 6)));
				blob.AppendAll(RecordCodec.ToBytes(bits, 453, 'Ǝ'));
				blob.AppendAll(RecordCodec.ToBytes(rsaKey.GetItems().ႠႤ(), 417, 'Ǫ'));
				// Each value is reversed in place and padded or cut to its field size, so every
				// field sits at a fixed offset.
				WritePadded(blob, ReverseBytes(rsaKey.ႳႭ().ႠႨ()), 0, bits / 8);
				WritePadded(blob, ReverseBytes(rsaKey.GetFolders().ႠႨ()), 0, bits / 16);
				WritePadded(blob, ReverseBytes(rsaKey.GetFiles().ႠႨ()), 0, bits / 16);
				WritePadded(blob, ReverseBytes(rsaKey.GetParent().ႠႨ()), 0, bits / 16);
				WritePadded(blob, ReverseBytes(rsaKey.GetRoot().ႠႨ()), 0, bits / 16);
				WritePadded(blob, ReverseBytes(rsaKey.GetSelection().ႠႨ()), 0, bits / 16);
				WritePadded(blob, ReverseBytes(rsaKey.ႳႨ().ႠႨ()), 0, bits / 8);
				keyBlob = blob.ToArray();
			}
			else if (CurrentResult is KeyContainerBase)
			{
				// The KeyContainerBase branch writes three bit lengths, fixed filler bytes and
				// then the five values reversed. It also switches to a decoded provider name and
				// key spec 2.
				KeyContainerBase dsaKey = (KeyContainerBase)(object)CurrentResult;
				// The lengths written below come from these results: a 128-byte prime gives 1024.
				byte[] prime = CryptoHelper2.StripLeadingZero(dsaKey.Exponent.ႠႨ());
				byte[] subprime = CryptoHelper2.StripLeadingZero(dsaKey.Modulus.ႠႨ());
				byte[] generator = CryptoHelper2.StripLeadingZero(dsaKey.P.ႠႨ());
				byte[] publicValue = CryptoHelper2.StripLeadingZero(dsaKey.Blinding.ႠႨ());
				byte[] privateValue = CryptoHelper2.StripLeadingZero(dsaKey.D.ႠႨ());
				ByteBuffer2 blob = new ByteBuffer2();
				blob.AppendAll(new byte[] { 7, 3, 0, 0, 0, 34, 0, 0 });
				blob.AppendAll(ByteConverter.EncodeDefault(StringTable.DecodeString(1115144503, 1, null)));
				blob.AppendAll(RecordCodec.ToBytes(prime.Length * 8, 164, 'ï'));
				blob.AppendAll(RecordCodec.ToBytes(subprime.Length * 8, 205, '\u0086'));
				blob.AppendAll(new byte[4]);
				blob.AppendAll(RecordCodec.ToBytes(privateValue.Length * 8, 898, 'ω'));
				blob.AppendAll(new byte[] { 255, 255, 255, 255 });
				blob.AppendAll(new byte[20]);
				// ReverseBytes works in place, so each value first passes through
				// ByteConverter.Duplicate.
				blob.AppendRange(ReverseBytes(ByteConverter.Duplicate(prime)), 0, prime.Length);
				blob.AppendRange(ReverseBytes(ByteConverter.Duplicate(subprime)), 0, subprime.Length);
				blob.AppendRange(ReverseBytes(ByteConverter.Duplicate(generator)), 0, generator.Length);
				blob.AppendRange(ReverseBytes(ByteConverter.Duplicate(publicValue)), 0, publicValue.Length);
				blob.AppendRange(ReverseBytes(ByteConverter.Duplicate(privateValue)), 0, privateValue.Length);
				keyBlob = blob.ToArray();
				providerName = Program.DecryptString(620692568, typeof(ServiceBootstrapper), 0, null);
				keySpec = 2;
			}
			// The container name joins a decoded prefix with a value computed from keyBlob by
			// GetObjectHash.
			string container = ChunkEncoder.ConcatToString<object, object>(CertificateSlot.ResolveString(2L, 5, 417222076), (object)FileWriteStream.GetObjectHash<object>(keyBlob, 'Ŝ', 348), '̉', 884) as string;
			CryptContextHandle.ParseProviderType(ref providerName);
			try
			{
				try
				{
					provider.AcquireContextWithFlags(providerName, container, flags);
				}
				catch
				{
					// A failed acquire is retried once with flags 32, and that value is then used
					// by every later call here.
					flags = 32u;
					provider.AcquireContextWithFlags(providerName, container, flags);
				}
				// The key is imported before ApplyCertificateProperty ties container and
				// certContext together. Both steps come before certContext is put into the memory
				// store and exported.
				provider.ImportKey(keyBlob, 1u);
				MelmeTro.core.j2cs.ByteBuffer.ApplyCertificateProperty<string, string>(container, providerName, flags, keySpec, certContext, 'ƭ', 488);
				memoryStore = Decompressor.OpenCertStore<string>(2, 0, IntPtr.Zero, 0, null, 148, 168);
				// The PFX blob is given a 12000-byte buffer before the export writes into it.
				Sha224Provider.AllocateBlob<CAPIBlob>(pfxBlob, 12000, 957, 'Ξ');
				if (!ChildContainer.AddCertificate(memoryStore, certContext, 3, 956, 956))
				{
					throw new ErrorContext(SegmentDecoder.ComputeStatus(371, 262), ConfigWriter.DecodeString(1221374481, 3L, 1));
				}
				CRYPT_BLOB pfxData = HashPipeline.ReadCapiBlob<CAPIBlob>(pfxBlob, 52, 75);
				if (!MessageEncoder.ExportCertificateStore<string>(memoryStore, pfxData, StringTable.DecodeString(1115145931, 3, null), 4u, 632, 618))
				{
					throw new ErrorContext(SegmentDecoder.ComputeStatus(521, 636), StringTable.DecodeString(1115144492, 5, null));
				}
				try
				{
					// The exported blob becomes the new StoreHandle; a native error here is
					// rethrown as TextCodecException 271.
					StoreHandle = CertLib.OpenPFXStore(pfxData, StringTable.DecodeString(1115145928, 0, null));
				}
				catch (NSSystemException ex)
				{
					throw new TextCodecException(ex, 271, ex.Message);
				}
				IsLoaded = true;
			}
			finally
			{
				if (memoryStore != IntPtr.Zero)
				{
					WinSSL.CertCloseStore(memoryStore, 0);
				}
				// Runs on every exit, failures included, and acquires a second handle for the same
				// container with 16 added to the flags.
				cleanup.AcquireContextWithFlags(providerName, container, flags | 16u);
			}
		}

		/// <summary>
		/// Without a store, this returns certContext, or zero, unless a context is set and a key
		/// result is pending. In that case the key is imported first and the subject is searched in
		/// the resulting store.
		/// </summary>
		public IntPtr OpenCertStore(string subject)
		{
			if (StoreHandle == IntPtr.Zero)
			{
				if (certContext == IntPtr.Zero || CurrentResult == null)
				{
					return certContext;
				}
				ImportPrivateKey();
			}
			IntPtr context;
			try
			{
				// Searches the store by subject only; native errors become TextCodecException 274.
				context = CertificateTools.FindCertificate<string>(StoreHandle, subject, null, 'ƾ', 465);
			}
			catch (NSSystemException ex)
			{
				throw new TextCodecException(ex, 274, ex.Message);
			}
			return context;
		}

		/// <summary>
		/// Reverses the array in place and returns that same array.
		/// </summary>
		private static byte[] ReverseBytes(byte[] data)
		{
			System.Array.Reverse(data, 0, data.Length);
			return data;
		}

		/// <summary>
		/// Passes the current certificate and the store on for release, and runs the extra step for
		/// PFX-opened stores. It then resets all handle fields and StoreName, so a new import can
		/// reuse the instance.
		/// </summary>
		public override void Flush()
		{
			if (certContext != IntPtr.Zero)
			{
				Logger.Ⴐ(certContext, 'ƚ', 428);
			}
			if (IsLoaded)
			{
				BranchNode.Ⴍ(StoreHandle, 258, 373);
			}
			if (StoreHandle != IntPtr.Zero)
			{
				SymmetricCipherBase.ႨႰ(StoreHandle, 0, 409, 499);
			}
			// The fields are reset whether or not the release calls above ran, so later calls see
			// an empty store.
			StoreHandle = IntPtr.Zero;
			IsLoaded = false;
			certContext = IntPtr.Zero;
			StoreName = StringTable.DecodeString(1115147802, 8, null);
		}

		/// <summary>
		/// Returns match.Result(replacement) only when salt XOR key is 77, otherwise null. For
		/// example, key 5 with salt 72 passes, since 5 ^ 72 = 77.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static string ApplyMatch<T0, T1>(T0 match, T1 replacement, int key, char salt) where T0 : System.Text.RegularExpressions.Match where T1 : class
		{
			if ((salt ^ key) - 77 != 0)
			{
				return null;
			}
			return match.Result((string)(object)replacement);
		}

		/// <summary>
		/// Returns size.Height only when key XOR salt is 56, otherwise 9. For example, key 8 with
		/// salt 48 passes, since 8 ^ 48 = 56.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		internal static int ComputeSize(ref System.Drawing.Size size, int key, short salt)
		{
			if ((key ^ salt) - 56 != 0)
			{
				return 9;
			}
			return size.Height;
		}
	}
}
