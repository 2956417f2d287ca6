/*
 * Encrypts data for XML encryption and drives the decryption of an XML document. XmlEncryptor is
 * set up by Initialize with AES, DES or 3DES and a prepared init vector. It then either feeds
 * chunks through ProcessBlock, which encodes the cipher output and hands it to a transformer or
 * keeps it in output, or runs whole streams through Transform. XmlDecryptor holds settings read
 * and written through ResolveKeyInfo. On DecryptXml it parses EncryptedData and EncryptedKey nodes
 * and passes them, with the key material, to EncryptedDataDecryptor.
 */
namespace Archiving
{
	/// <summary>
	/// Initialize sets exactly one of the three cipher fields, and every later method picks the
	/// same branch again from AlgorithmUri. Initialize must therefore run before EncryptChunk,
	/// Transform, IsAesGcmAlgorithm or ComputeDigest.
	/// </summary>
	internal sealed class XmlEncryptor : AesAlgorithmBase
	{
		/// <summary>
		/// Holds bytes waiting to be encoded: first the init vector, then cipher output, so that
		/// ProcessBlock can emit whole three-byte groups and carry the rest.
		/// </summary>
		private ByteBuffer pendingBytes = new ByteBuffer();
		private XmlTransformerBase transformer;
		private TextBuffer traceText = new TextBuffer();
		private TextBuffer output = new TextBuffer();
		private DesCipher desCipher;
		private AesCipher aesCipher;
		private TripleDesCipher tripleDesCipher;
		internal static byte[] cachedBytes;
		public XmlEncryptor() : base (null , new object ())
		{
		}
		public void Initialize(XmlTransformerBase target, ByteBuffer key, string algorithm)
		{
			TextBuffer iv = new TextBuffer();
			this.transformer = target;
			this.AlgorithmUri.dRo(algorithm);
			// The init vector is prepared before any cipher is created, because every branch below
			// passes it to the chosen cipher and it is queued at the end.
			this.PrepareInitVector(algorithm, iv);
			this.output.D();
			this.traceText.D();
			if (target != null)
			{
				this.K(((TraceWriterBase)target).V());
			}
			this.e("Starting to encrypt data.");
			this.e(this.ee("Algorithm: {0}.", algorithm));
			if (this.IsAesAlgorithm())
			{
				this.aesCipher = new AesCipher(null, new object());
				// The key size defaults to 128 bits and the later "AES192" and "AES256" tests
				// overwrite it, so an algorithm passing the "AES256" test ends at 256.
				int keySize = 128;
				if (this.eC(this.AlgorithmUri.y(), "AES192"))
				{
					keySize = 192;
				}
				if (this.eC(this.AlgorithmUri.y(), "AES256"))
				{
					keySize = 256;
				}
				this.aesCipher.K(keySize);
				this.aesCipher.c(key.dlv());
				this.aesCipher.n(iv.P());
				// base. selects the inherited check here; the parameterless IsAesGcmAlgorithm
				// declared in this class finishes encryption instead.
				if (base.IsAesGcmAlgorithm())
				{
					this.aesCipher.M(true);
					this.aesCipher.G(128);
					this.aesCipher.b(6);
				}
			}
			else
			{
				// Anything that is not AES and does not pass the "DES" test takes the 3DES branch,
				// which is refused unless IntegerConverter.xH(2) returns true.
				if (TraceWriterBase.s(this.AlgorithmUri.y(), "DES"))
				{
					if (AuthenticatorBase.eeh)
					{
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					this.desCipher = new DesCipher(null, new object());
					this.desCipher.c(key.dlv());
					this.desCipher.n(iv.P());
				}
				else
				{
					if (!IntegerConverter.xH(2))
					{
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					this.tripleDesCipher = new TripleDesCipher(null, new object());
					this.tripleDesCipher.c(key.dlv());
					this.tripleDesCipher.n(iv.P());
				}
			}
			// Queuing the init vector here makes it the first bytes ProcessBlock encodes, ahead of
			// any ciphertext.
			this.pendingBytes.b(iv.P(), iv.j());
		}
		/// <summary>
		/// This is a non-final chunk: cipher output is encoded in whole three-byte groups, and any
		/// remainder waits in pendingBytes for a later call.
		/// </summary>
		public void EncryptChunk(byte[] data)
		{
			this.ProcessBlock(data, false);
		}
		/// <summary>
		/// Stream path: input goes through the chosen cipher straight into destination, without
		/// touching pendingBytes, output or the transformer. When writeIv is true, destination
		/// first receives the cipher's j() value.
		/// </summary>
		public void Transform(NativeStream input, NativeStream destination, bool writeIv)
		{
			if (this.IsAesAlgorithm())
			{
				if (writeIv)
				{
					destination.dgJ(this.aesCipher.j());
				}
				this.aesCipher.YU(input);
				this.aesCipher.YD(destination);
				this.aesCipher.jm();
			}
			else
			{
				if (TraceWriterBase.s(this.AlgorithmUri.y(), "DES"))
				{
					if (AuthenticatorBase.eeh)
					{
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					if (writeIv)
					{
						destination.dgJ(this.desCipher.j());
					}
					this.desCipher.YU(input);
					this.desCipher.YD(destination);
					this.desCipher.jm();
				}
				else
				{
					if (!IntegerConverter.xH(2))
					{
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					if (writeIv)
					{
						destination.dgJ(this.tripleDesCipher.j());
					}
					this.tripleDesCipher.YU(input);
					this.tripleDesCipher.YD(destination);
					this.tripleDesCipher.jm();
				}
			}
		}
		/// <summary>
		/// Finishes a chunked run: a final ProcessBlock call flushes the cipher and all pending
		/// bytes, then the gathered trace text is passed on and cleared. It must follow the last
		/// EncryptChunk.
		/// </summary>
		public void IsAesGcmAlgorithm()
		{
			this.ProcessBlock(AuthenticatorBase.d, true);
			this.e("Encrypting finished.");
			this.A(this.ee("Encrypt result: {0}", this.traceText.y()));
			this.traceText.D();
		}
		/// <summary>
		/// Feeds the text gathered in output to a Base64Codec and returns output after passing it
		/// the codec's result. output only holds text when Initialize was given a null target.
		/// </summary>
		public string ComputeDigest()
		{
			Base64Codec codec = new Base64Codec(null, this.eeo);
			codec.f(1);
			codec.n(this.output.P());
			codec.G();
			codec.O();
			this.output.dRp(codec.q());
			string result = this.output.y();
			return result;
		}
		/// <summary>
		/// Encrypts data with the cipher chosen in Initialize, adds the result to pendingBytes and
		/// emits one encoded chunk, either to the transformer or to output. When the cipher returns
		/// no bytes nothing is emitted, and queued bytes wait for a call that yields output.
		/// </summary>
		private void ProcessBlock(byte[] data, bool final)
		{
			int count = 0;
			byte[] encrypted = null;
			if (this.IsAesAlgorithm())
			{
				encrypted = this.aesCipher.s(data, final);
			}
			else
			{
				if (TraceWriterBase.s(this.AlgorithmUri.y(), "DES"))
				{
					if (AuthenticatorBase.eeh)
					{
						throw new EdiException("DES is not supported in FIPS compliant mode.");
					}
					encrypted = this.desCipher.s(data, final);
				}
				else
				{
					if (!IntegerConverter.xH(2))
					{
						throw new EdiException("3DES is not supported in FIPS compliant mode.");
					}
					encrypted = this.tripleDesCipher.s(data, final);
				}
			}
			if (encrypted.Length > 0)
			{
				this.pendingBytes.dCk(encrypted);
				// Before the final call, only whole three-byte groups are taken. With 10 pending
				// bytes, count is 9 and one byte waits; the final call takes all 10.
				count = this.pendingBytes.dSd() / 3 * 3;
				TextBuffer encoded = new TextBuffer();
				ByteBuffer chunk = new ByteBuffer();
				if (final)
				{
					count = this.pendingBytes.dSd();
				}
				chunk.b(this.pendingBytes.dlv(), count);
				encoded.dRo(ByteConverter.sk(ByteConverter.Yz(chunk.dlv(), false)));
				this.eX(this.pendingBytes, count);
				this.AppendTrace(encoded.y());
				// With a transformer, the text goes to transformer.Ex and is never added to
				// output, so ComputeDigest then has nothing to work on.
				if (this.transformer != null)
				{
					this.transformer.Ex(0, encoded.y());
				}
				else
				{
					this.output.dRu(encoded.y());
				}
			}
		}
		private void AppendTrace(string text)
		{
			if (this.V() != null && this.V().dgo() == 3)
			{
				this.traceText.dRu(text);
			}
		}
		/// <summary>
		/// Picks the IV size in bits, then clears iv and appends the byte count. The GCM test runs
		/// last, so it overrides the AES value: AES gives 128/8 = 16, DES and 3DES give 64/8 = 8,
		/// and AES-GCM gives 96/8 = 12. Any other algorithm leaves 0.
		/// </summary>
		private void PrepareInitVector(string algorithm, TextBuffer iv)
		{
			int size = 0;
			if (this.IsAesAlgorithm())
			{
				size = 128;
			}
			if (TraceWriterBase.s(algorithm, "DES") || TraceWriterBase.s(algorithm, "3DES"))
			{
				size = 64;
			}
			if (base.IsAesGcmAlgorithm())
			{
				size = 96;
			}
			size /= 8;
			iv.D();
			JoseEncodingHelper.AppendInt32(iv, size);
		}
	}
	/// <summary>
	/// Gathers decryption settings, finds encrypted nodes and hands them to EncryptedDataDecryptor.
	/// Report callbacks are forwarded to the owner when the owner is an IDecryptionObserver.
	/// </summary>
	internal sealed class XmlDecryptor : EncryptionDefaults, IDecryptionObserver, IEncryptionHandler
	{
		private bool oaepEnabled;
		private bool decrypting;
		private IDecryptionObserver observer = null;
		private KeyMaterial keyMaterial;
		private StringList encryptedDataNodes = new StringList();
		private StringList encryptedKeyNodes = new StringList();
		private ByteBuffer keyBytes = new ByteBuffer();
		private TextBuffer keyName = new TextBuffer();
		private TextBuffer transformUri = new TextBuffer();
		private StringList extraNames = new StringList();
		private StringList extraValues = new StringList();
		private TextBuffer lastText = new TextBuffer();
		private TextBuffer defaultAlgorithm = new TextBuffer();
		private TextBuffer rsaHashAlgorithm = new TextBuffer();
		private TextBuffer mgf1HashAlgorithm = new TextBuffer();
		private TextBuffer oaepParams = new TextBuffer();
		private ObjectList keyObjects = new ObjectList();
		private ObjectList referenceObjects = new ObjectList();
		private ObjectList encryptedDataElements = new ObjectList();
		private ObjectList encryptedKeyElements = new ObjectList();
		public XmlDecryptor(object owner, object context) : base (owner , context)
		{
			// The observer is fixed at construction. If the owner does not implement
			// IDecryptionObserver, every report method below drops its input.
			if (owner is IDecryptionObserver)
			{
				this.observer = (IDecryptionObserver)owner;
			}
			// An EdiException from Reset is discarded so that construction does not fail on it,
			// which may leave some of the defaults unset.
			try
			{
				this.decrypting = false;
				this.Reset();
			}
			catch (EdiException)
			{
			}
		}
		public override void ReportMessage(int code, string message)
		{
			if (this.observer != null)
			{
				this.observer.ReportMessage(code, message);
			}
		}
		public override void OnEncryptedReference(string uri, int index, string type)
		{
			if (this.observer != null)
			{
				this.observer.OnEncryptedReference(uri, index, type);
			}
		}
		public override void ReportText(string text)
		{
			if (this.observer != null)
			{
				this.observer.ReportText(text);
			}
		}
		public override void ReportBinaryChunk(long position, int offset, int length, bool[] flags)
		{
			if (this.observer != null)
			{
				this.observer.ReportBinaryChunk(position, offset, length, flags);
			}
		}
		public void SetKeyMaterial(KeyMaterial key)
		{
			this.keyMaterial = key;
		}
		public override string GetDefaultAlgorithm()
		{
			string result = this.defaultAlgorithm.y();
			return result;
		}
		public override void OnEncryptionAlgorithm(string algorithm)
		{
			this.defaultAlgorithm.dRo(algorithm);
		}
		public override void SetOaepFlag(bool enabled)
		{
			this.oaepEnabled = enabled;
		}
		public override bool IsOaepEnabled()
		{
			bool result = this.oaepEnabled;
			return result;
		}
		public override void OnKeyName(string name)
		{
			this.keyName.dRo(name);
		}
		public override string GetKeyName()
		{
			string result = this.keyName.y();
			return result;
		}
		public override void OnTransformUri(string uri)
		{
			this.transformUri.dRo(uri);
		}
		public override string GetTransformUri()
		{
			string result = this.transformUri.y();
			return result;
		}
		public void SetRsaHashAlgorithm(string algorithm)
		{
			this.rsaHashAlgorithm.dRo(algorithm);
		}
		public string GetRsaHashAlgorithm()
		{
			string result = this.rsaHashAlgorithm.y();
			return result;
		}
		public string GetMgf1HashAlgorithm()
		{
			string result = this.mgf1HashAlgorithm.y();
			return result;
		}
		public void SetMgf1HashAlgorithm(string algorithm)
		{
			this.mgf1HashAlgorithm.dRo(algorithm);
		}
		public string GetOaepParams()
		{
			string result = this.oaepParams.y();
			return result;
		}
		public void SetOaepParams(string parameters)
		{
			this.oaepParams.dRo(parameters);
		}
		/// <summary>
		/// ParseEncryptedElements must run before DecryptElements, which consumes the element lists
		/// it fills. The finally block runs even when an EdiException is thrown, so the closing
		/// calls and V("") always happen.
		/// </summary>
		public void DecryptXml()
		{
			((TraceWriterBase)this).w("Starting to decrypt XML.");
			this.r();
			try
			{
				if (this.hjh != null || this.hjj)
				{
					TextBuffer text = new TextBuffer();
					this.M(text);
					this.V(text.y());
				}
				this.U(0, 100, 0, 0);
				this.ParseEncryptedElements();
				this.DecryptElements();
				this.U(0, 100, 100, 0);
			}
			finally
			{
				((TraceWriterBase)this).w("Finished decrypting XML.");
				((TraceWriterBase)this).G(((IDataValueAccessor)this).r());
				this.V("");
			}
		}
		/// <summary>
		/// Runs base.Reset first, recreates any null buffer, then restores the defaults. These are:
		/// no key material, OAEP off, SHA1 for both the RSA and MGF1 hashes, and an empty OAEP
		/// parameter. The default algorithm is "3DES" when IntegerConverter.xH(2) is true,
		/// otherwise "AES256".
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			if (this.encryptedKeyNodes == null)
			{
				this.encryptedKeyNodes = new StringList();
			}
			if (this.encryptedDataNodes == null)
			{
				this.encryptedDataNodes = new StringList();
			}
			if (this.keyObjects == null)
			{
				this.keyObjects = new ObjectList();
			}
			if (this.referenceObjects == null)
			{
				this.referenceObjects = new ObjectList();
			}
			if (this.encryptedDataElements == null)
			{
				this.encryptedDataElements = new ObjectList();
			}
			if (this.encryptedKeyElements == null)
			{
				this.encryptedKeyElements = new ObjectList();
			}
			if (this.keyBytes == null)
			{
				this.keyBytes = new ByteBuffer();
			}
			if (this.keyName == null)
			{
				this.keyName = new TextBuffer();
			}
			if (this.extraNames == null)
			{
				this.extraNames = new StringList();
			}
			if (this.extraValues == null)
			{
				this.extraValues = new StringList();
			}
			if (this.transformUri == null)
			{
				this.transformUri = new TextBuffer();
			}
			if (this.lastText == null)
			{
				this.lastText = new TextBuffer();
			}
			if (this.defaultAlgorithm == null)
			{
				this.defaultAlgorithm = new TextBuffer();
			}
			if (this.rsaHashAlgorithm == null)
			{
				this.rsaHashAlgorithm = new TextBuffer();
			}
			if (this.mgf1HashAlgorithm == null)
			{
				this.mgf1HashAlgorithm = new TextBuffer();
			}
			if (this.oaepParams == null)
			{
				this.oaepParams = new TextBuffer();
			}
			this.keyMaterial = null;
			this.oaepEnabled = false;
			this.defaultAlgorithm.dRo(IntegerConverter.xH(2) ? "3DES" : "AES256");
			this.encryptedKeyNodes.y();
			this.encryptedDataNodes.y();
			this.extraNames.y();
			this.extraValues.y();
			this.rsaHashAlgorithm.dRo("SHA1");
			this.mgf1HashAlgorithm.dRo("SHA1");
			this.oaepParams.D();
			this.keyObjects.Clear();
			this.referenceObjects.Clear();
			this.encryptedDataElements.Clear();
			this.encryptedKeyElements.Clear();
			this.keyBytes.dSm();
			this.keyName.D();
			this.transformUri.D();
			this.lastText.D();
			this.P(2);
		}
		/// <summary>
		/// Finds EncryptedData and EncryptedKey nodes and parses each into an EncryptedElement,
		/// with false for data and true for keys. At least one EncryptedData node is required
		/// (error 609), while key nodes may be absent. Both element lists are cleared first, so
		/// repeated calls do not accumulate.
		/// </summary>
		private void ParseEncryptedElements()
		{
			EncryptedDataFinder finder = new EncryptedDataFinder();
			this.t(5);
			this.U(20);
			finder.K(((TraceWriterBase)this).V());
			finder.jl(this);
			finder.FindEncryptedNodes(this.encryptedDataNodes, this.encryptedKeyNodes);
			if (this.encryptedDataNodes.r() == 0)
			{
				throw new EdiException(609, "Required element \"<EncryptedData>\" is missing.");
			}
			this.encryptedDataElements.Clear();
			this.encryptedKeyElements.Clear();
			this.t(25);
			this.U(40);
			for (int i = 0; i < this.encryptedDataNodes.r(); i++)
			{
				EncryptedElement dataElement = new EncryptedElement();
				this.encryptedDataElements.Add(dataElement);
				// Spreads 15 progress units over the data nodes. With 4 nodes, node 1 spans 15*1/4
				// = 3 to 15*2/4 = 7, and integer division makes the last end exactly 15.
				int start = 15 * i / this.encryptedDataNodes.r();
				int end = 15 * (i + 1) / this.encryptedDataNodes.r();
				this.eA(start, 0);
				((EncryptedElement)this.encryptedDataElements[this.encryptedDataElements.Count - 1]).ParseEncryptedElement(this.encryptedDataNodes.dCh(i), false);
				this.eA(end, 0);
			}
			this.t(45);
			this.U(55);
			for (int j = 0; j < this.encryptedKeyNodes.r(); j++)
			{
				EncryptedElement keyElement = new EncryptedElement();
				this.encryptedKeyElements.Add(keyElement);
				// Key nodes share 10 units in the same way. With no key nodes the loop does not
				// run, so the division by a zero count never happens.
				int start = 10 * j / this.encryptedKeyNodes.r();
				int end = 10 * (j + 1) / this.encryptedKeyNodes.r();
				this.eA(start, 0);
				((EncryptedElement)this.encryptedKeyElements[this.encryptedKeyElements.Count - 1]).ParseEncryptedElement(this.encryptedKeyNodes.dCh(j), true);
				this.eA(end, 0);
			}
		}
		/// <summary>
		/// Passes this object, both parsed element lists, keyBytes and the stored key material to
		/// EncryptedDataDecryptor in one call.
		/// </summary>
		private void DecryptElements()
		{
			EncryptedDataDecryptor decryptor = new EncryptedDataDecryptor();
			this.t(60);
			this.U(95);
			this.dlz(true);
			decryptor.K(((TraceWriterBase)this).V());
			decryptor.jl(this);
			decryptor.StartDecryption(this, this.encryptedDataElements, this.encryptedKeyElements, this.keyBytes, this.keyMaterial);
		}
		/// <summary>
		/// Get-or-set dispatch: when item.dlz() is true the named value is returned; otherwise the
		/// item's value is stored and an empty string is returned. Names not handled here go to the
		/// base class.
		/// </summary>
		protected internal override string ResolveKeyInfo(ConfigItem item)
		{
			string text;
			if (item.dCh("KeyName"))
			{
				if (item.dlz())
				{
					text = this.GetKeyName();
				}
				else
				{
					this.OnKeyName(item.dSd());
					text = "";
				}
			}
			else
			{
				// EncryptedKeyXPath is kept in transformUri, the same field OnTransformUri sets,
				// so the two overwrite each other.
				if (item.dCh("EncryptedKeyXPath"))
				{
					if (item.dlz())
					{
						text = this.transformUri.y();
					}
					else
					{
						this.transformUri.dRo(item.dSd());
						text = "";
					}
				}
				else
				{
					// Both spellings of each hash setting share one field, so whichever is set
					// later wins.
					if (item.dCh("RSAHashAlgorithm") || item.dCh("OAEPRSAHashAlgorithm"))
					{
						if (item.dlz())
						{
							text = this.GetRsaHashAlgorithm() ?? "";
						}
						else
						{
							this.SetRsaHashAlgorithm(item.dSW());
							text = "";
						}
					}
					else
					{
						if (item.dCh("MGF1HashAlgorithm") || item.dCh("OAEPMGF1HashAlgorithm"))
						{
							if (item.dlz())
							{
								text = (this.GetMgf1HashAlgorithm() ?? "");
							}
							else
							{
								this.SetMgf1HashAlgorithm(item.dSW());
								text = "";
							}
						}
						else
						{
							if (item.dCh("OAEPParams"))
							{
								if (item.dlz())
								{
									text = (this.GetOaepParams() ?? "");
								}
								else
								{
									this.SetOaepParams(item.dSW());
									text = "";
								}
							}
							else
							{
								if (item.dCh("UseFIPSCompliantAPI"))
								{
									if (item.dlz())
									{
										text = base.ResolveKeyInfo(item);
									}
									else
									{
										// Only a change of the FIPS flag reaches the base class.
										// Once the flag is on and IntegerConverter.xH(2) is false,
										// a default of "3DES" is switched to "AES256".
										if (AuthenticatorBase.eeh != item.dSi())
										{
											base.ResolveKeyInfo(item);
											if (AuthenticatorBase.eeh && this.defaultAlgorithm.dTW("3DES") && !IntegerConverter.xH(2))
											{
												this.defaultAlgorithm.dRo("AES256");
											}
										}
										text = "";
									}
								}
								else
								{
									text = base.ResolveKeyInfo(item);
								}
							}
						}
					}
				}
			}
			return text;
		}
	}
}
