/*
 * Decrypts the EncryptedData elements of an XML document and holds the options that steer
 * decryption. GetOutputXml loads the input into the base content source, and LoadEncryptedElements
 * finds and parses every EncryptedData and EncryptedKey into EncryptedElement lists.
 * DecryptElements passes those lists, keyBuffer and keyResolver to an EncryptedDataDecryptor.
 * Event callbacks reach the owner only if it implements cpM. Options arrive through GetOption and
 * are kept in TextBuffer fields; the field each accessor reads or writes is noted at that
 * accessor.
 */
namespace QueryRewriting {
	internal sealed class XmlDecryptor : EncryptionOptionsBase, cpM, IEncryptionOptions {
		private bool useOaep;

		private bool isBusy;

		private CertificateFingerprint keyResolver;

		private StringList encryptedDataXml = new StringList();

		private StringList encryptedKeyXml = new StringList();

		private ByteBuffer keyBuffer = new ByteBuffer();

		private TextBuffer digestMethod = new TextBuffer();

		private TextBuffer mgfAlgorithm = new TextBuffer();

		private StringList dataReferences = new StringList();

		private StringList keyReferences = new StringList();

		private TextBuffer scratchBuffer = new TextBuffer();

		private TextBuffer algorithm = new TextBuffer();

		private TextBuffer rsaHashAlgorithm = new TextBuffer();

		private TextBuffer mgfHashAlgorithm = new TextBuffer();

		private TextBuffer oaepParams = new TextBuffer();

		private AssertionList parsedData = new AssertionList();

		private AssertionList parsedKeys = new AssertionList();

		private AssertionList encryptedData = new AssertionList();

		private AssertionList encryptedKeys = new AssertionList();

		/// <summary>
		/// Set only when the constructor's owner implements cpM; each forwarding override does
		/// nothing while it is null.
		/// </summary>
		private cpM callback = null;

		public XmlDecryptor(object owner, object context) : base(owner, context) {
			bool notCallback = !(owner is cpM);
			if (!notCallback) {
				callback = (cpM)owner;
			}
			// An As4Exception from Reset is swallowed, so construction completes even when Reset
			// throws it.
			try {
				isBusy = false;
				Reset();
			} catch (As4Exception) {
			}
		}

		public override void OnError(int code, string message) {
			bool missing = callback == null;
			if (!missing) {
				callback.OnError(code, message);
			}
		}

		public override void SetCipherParams(string name, int value, string extra) {
			bool missing = callback == null;
			if (!missing) {
				callback.SetCipherParams(name, value, extra);
			}
		}

		public override void LogMessage(string message) {
			bool missing = callback == null;
			if (!missing) {
				callback.LogMessage(message);
			}
		}

		public override void ReportProgress(long position, int start, int end, bool[] cancel) {
			bool missing = callback == null;
			if (!missing) {
				callback.ReportProgress(position, start, end, cancel);
			}
		}

		public void SetKeyResolver(CertificateFingerprint resolver) {
			keyResolver = resolver;
		}

		public override string GetDefaultAlgorithm() {
			string value = this.algorithm.L();
			return value;
		}

		public override void SetAlgorithm(string value) {
			this.algorithm.k(value);
		}

		public override void SetUseOaep(bool value) {
			this.useOaep = value;
		}

		public override bool GetUseOaep() {
			bool value = this.useOaep;
			return value;
		}

		public override void SetDigestMethod(string value) {
			digestMethod.k(value);
		}

		public override string GetDigestMethod() {
			string value = digestMethod.L();
			return value;
		}

		public override void SetMgfAlgorithm(string value) {
			mgfAlgorithm.k(value);
		}

		public override string GetMgfAlgorithm() {
			string value = mgfAlgorithm.L();
			return value;
		}

		/// <summary>
		/// Writes rsaHashAlgorithm, which GetInputFile reads back; GetOption routes
		/// RSAHashAlgorithm and OAEPRSAHashAlgorithm here.
		/// </summary>
		public void SetContentSource(string value) {
			this.rsaHashAlgorithm.k(value);
		}

		public string GetInputFile() {
			string value = this.rsaHashAlgorithm.L();
			return value;
		}

		public string GetOutputFile() {
			string value = mgfHashAlgorithm.L();
			return value;
		}

		/// <summary>
		/// Writes mgfHashAlgorithm, which GetOutputFile reads back; GetOption routes the two MGF1
		/// hash options here.
		/// </summary>
		public void LookupNamespace(string value) {
			mgfHashAlgorithm.k(value);
		}

		public string GetInputXml() {
			string value = oaepParams.L();
			return value;
		}

		/// <summary>
		/// Writes oaepParams, which GetInputXml reads back.
		/// </summary>
		public void SetOaepParams(string value) {
			oaepParams.k(value);
		}

		/// <summary>
		/// Runs base input setup, an optional copy of the input into the content source, location
		/// and parsing of encrypted elements, then decryption, reporting progress at 0 and 100.
		/// </summary>
		public void GetOutputXml() {
			this.Y("Starting to decrypt XML.");
			base.GetInputXml();
			try {
				// The input is copied only when there is an input stream or input comes through
				// progress events.
				bool noInput = base.InputStream == null && !base.ReadFromProgressEvent;
				TextBuffer content;
				if (!noInput) {
					content = new TextBuffer();
					this.B(content);
					base.SetContentSource(content.L());
				}
				x(0, 100, 0, 0);
				this.LoadEncryptedElements();
				this.DecryptElements();
				x(0, 100, 100, 0);
			} finally {
				this.Y("Finished decrypting XML.");
				this.s(base.GetContentSource());
				base.SetContentSource("");
			}
		}

		/// <summary>
		/// Null fields are recreated before every field is returned to its default, so Reset also
		/// works on a partly built instance.
		/// </summary>
		public override void Reset() {
			base.Reset();
			bool present = !(encryptedKeyXml == null);
			if (!present) {
				encryptedKeyXml = new StringList();
			}
			present = !(encryptedDataXml == null);
			if (!present) {
				encryptedDataXml = new StringList();
			}
			present = !(parsedData == null);
			if (!present) {
				parsedData = new AssertionList();
			}
			present = !(parsedKeys == null);
			if (!present) {
				parsedKeys = new AssertionList();
			}
			present = !(encryptedData == null);
			if (!present) {
				encryptedData = new AssertionList();
			}
			present = !(encryptedKeys == null);
			if (!present) {
				encryptedKeys = new AssertionList();
			}
			present = !(keyBuffer == null);
			if (!present) {
				keyBuffer = new ByteBuffer();
			}
			present = !(digestMethod == null);
			if (!present) {
				digestMethod = new TextBuffer();
			}
			present = !(dataReferences == null);
			if (!present) {
				dataReferences = new StringList();
			}
			present = !(keyReferences == null);
			if (!present) {
				keyReferences = new StringList();
			}
			present = !(mgfAlgorithm == null);
			if (!present) {
				mgfAlgorithm = new TextBuffer();
			}
			present = !(scratchBuffer == null);
			if (!present) {
				scratchBuffer = new TextBuffer();
			}
			present = !(algorithm == null);
			if (!present) {
				algorithm = new TextBuffer();
			}
			present = !(rsaHashAlgorithm == null);
			if (!present) {
				rsaHashAlgorithm = new TextBuffer();
			}
			present = !(mgfHashAlgorithm == null);
			if (!present) {
				mgfHashAlgorithm = new TextBuffer();
			}
			present = !(oaepParams == null);
			if (!present) {
				oaepParams = new TextBuffer();
			}
			// keyResolver is cleared here, so SetKeyResolver has to be called after any Reset.
			keyResolver = null;
			this.useOaep = false;
			// The default algorithm is 3DES where the platform allows it and AES256 otherwise;
			// both hash settings default to SHA1.
			this.algorithm.k(Platform.IsTripleDesAllowed() ? "3DES" : "AES256");
			encryptedKeyXml.B();
			encryptedDataXml.B();
			dataReferences.B();
			keyReferences.B();
			rsaHashAlgorithm.k("SHA1");
			mgfHashAlgorithm.k("SHA1");
			oaepParams.v();
			parsedData.Clear();
			parsedKeys.Clear();
			encryptedData.Clear();
			encryptedKeys.Clear();
			keyBuffer.G();
			digestMethod.v();
			mgfAlgorithm.v();
			scratchBuffer.v();
			base.SetMatchMode(2);
		}

		/// <summary>
		/// Progress values passed to Ox spread data elements over 0-15 and key elements over 0-10,
		/// e.g. three data elements give 0, 5, 10 and 15.
		/// </summary>
		private void LoadEncryptedElements() {
			EncryptedDataFinder finder = new EncryptedDataFinder();
			P(5);
			k(20);
			((ProcessorBase)finder).L(W());
			finder.CopySettingsFrom(this);
			finder.FindEncryptedElements(encryptedDataXml, encryptedKeyXml);
			// At least one EncryptedData is required; there may be no EncryptedKey elements at
			// all.
			bool missing = encryptedDataXml.k() == 0;
			if (!missing) {
				encryptedData.Clear();
				encryptedKeys.Clear();
				P(25);
				k(40);
				int index;
				for (index = 0; index < encryptedDataXml.k(); index++) {
					EncryptedElement element = new EncryptedElement();
					encryptedData.Add(element);
					// The element is added first and fetched back from the list, so the instance
					// that Load fills is the stored one.
					element = (EncryptedElement)encryptedData[encryptedData.Count - 1];
					int start = 15 * index / encryptedDataXml.k();
					int end = 15 * (index + 1) / encryptedDataXml.k();
					Ox(start, 0);
					element.Load(encryptedDataXml.E(index), false);
					Ox(end, 0);
				}
				P(45);
				k(55);
				for (index = 0; index < encryptedKeyXml.k(); index++) {
					EncryptedElement created = new EncryptedElement();
					encryptedKeys.Add(created);
					EncryptedElement keyElement = (EncryptedElement)encryptedKeys[encryptedKeys.Count - 1];
					int start = 10 * index / encryptedKeyXml.k();
					int end = 10 * (index + 1) / encryptedKeyXml.k();
					Ox(start, 0);
					keyElement.Load(encryptedKeyXml.E(index), true);
					Ox(end, 0);
				}
			} else {
				throw new As4Exception(609, "Required element \"<EncryptedData>\" is missing.");
			}
		}

		private void DecryptElements() {
			EncryptedDataDecryptor decryptor = new EncryptedDataDecryptor();
			P(60);
			k(95);
			// SetIsComplete(true) comes before the decryptor copies this instance's settings.
			SetIsComplete(true);
			((ProcessorBase)decryptor).L(W());
			decryptor.CopySettingsFrom(this);
			decryptor.DecryptElement(this, encryptedData, encryptedKeys, keyBuffer, keyResolver);
		}

		/// <summary>
		/// When option.q() is true the stored value is returned; otherwise the option's value is
		/// stored and "" returned. KeyName is kept in digestMethod and EncryptedKeyXPath in
		/// mgfAlgorithm; names not listed go to the base class.
		/// </summary>
		protected internal override string GetOption(ConfigReader2 option) {
			if (option.k("KeyName")) {
				if (option.q()) {
					return GetDigestMethod();
				}
				SetDigestMethod(option.k());
			} else if (option.k("EncryptedKeyXPath")) {
				if (option.q()) {
					return mgfAlgorithm.L();
				}
				mgfAlgorithm.k(option.k());
			} else if (option.k("RSAHashAlgorithm") || option.k("OAEPRSAHashAlgorithm")) {
				if (option.q()) {
					return (GetInputFile() ?? "");
				}
				SetContentSource(option.P());
			} else if (option.k("MGF1HashAlgorithm") || option.k("OAEPMGF1HashAlgorithm")) {
				if (option.q()) {
					return (GetOutputFile() ?? "");
				}
				LookupNamespace(option.P());
			} else if (option.k("OAEPParams")) {
				if (option.q()) {
					return (GetInputXml() ?? "");
				}
				SetOaepParams(option.P());
			} else if (option.k("UseFIPSCompliantAPI")) {
				if (option.q()) {
					return base.GetOption(option);
				}
				// Nothing happens when the requested value equals EmptyArrays.isFipsEnabled. After
				// a change, if FIPS is now on, the algorithm is 3DES and the platform disallows
				// 3DES, it falls back to AES256.
				bool unchanged = EmptyArrays.isFipsEnabled == option.W();
				if (!unchanged) {
					base.GetOption(option);
					bool keep = !EmptyArrays.isFipsEnabled || !algorithm.z("3DES") || Platform.IsTripleDesAllowed();
					if (!keep) {
						algorithm.k("AES256");
					}
				}
			} else {
				return base.GetOption(option);
			}
			return "";
		}
	}
}
