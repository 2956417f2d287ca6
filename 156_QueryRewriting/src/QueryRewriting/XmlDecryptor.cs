/*
 * Decrypts encrypted content in an XML document in two stages run by DecryptXml. FindEncryptedData
 * locates EncryptedData and EncryptedKey elements and parses each one into an EncryptedItem.
 * DecryptEncryptedItems then hands both item lists, keyData and keyResolver to an
 * EncryptedDataDecryptor, which reports back to this object. The class also holds the settings
 * those stages read, such as key name, carried key, RSA and MGF1 hash names, OAEP settings and the
 * default algorithm; ReadKeyInfoElement reads and writes them by name. Notification calls are
 * forwarded to the owner when it implements INotificationSink and are otherwise dropped.
 */
namespace QueryRewriting
{
	internal sealed class XmlDecryptor : CryptoSettings2, INotificationSink, IRecordSetter
	{
		private bool oaepEnabled = false;
		private StringList3 encryptedDataElements = new StringList3 ();
		private StringList3 encryptedKeyElements = new StringList3 ();
		private ByteBuffer3 keyData = new ByteBuffer3 ();
		private TextBuilder2 keyName = new TextBuilder2 ();
		private TextBuilder2 carriedKey = new TextBuilder2 ();
		private StringList3 auxElements = new StringList3 ();
		private StringList3 auxNamespaces = new StringList3 ();
		private TextBuilder2 auxText = new TextBuilder2 ();
		private bool busy = false;
		private TextBuilder2 defaultAlgorithm = new TextBuilder2 ();
		private TextBuilder2 rsaHashAlgorithm = new TextBuilder2 ();
		private TextBuilder2 mgf1HashAlgorithm = new TextBuilder2 ();
		private TextBuilder2 oaepParams = new TextBuilder2 ();
		/// <summary>
		/// Supplied through SetKeyResolver and passed unchanged to the decryptor; ResetState sets
		/// it back to null.
		/// </summary>
		private Certificate keyResolver;
		private ObjectList2 auxItems = new ObjectList2 ();
		private ObjectList2 auxCertificates = new ObjectList2 ();
		private ObjectList2 encryptedDataItems = new ObjectList2 ();
		private ObjectList2 encryptedKeyItems = new ObjectList2 ();
		private INotificationSink notificationSink = null;
		public XmlDecryptor (object owner, object context) : base(owner, context)
		{
			if (owner is INotificationSink) {
				notificationSink = (INotificationSink)owner;
			}
			// A PgpException from the initial reset is swallowed, so construction does not fail
			// for that reason; the object is left as far as the reset got.
			try {
				busy = false;
				this.ResetState ();
			} catch (PgpException) {
			}
		}
		public override void NotifyStep(int step, string text) {
			if (notificationSink != null) {
				notificationSink.NotifyStep (step, text);
			}
		}
		public override void SetRecordValue(string name, int index, string value) {
			if (notificationSink != null) {
				notificationSink.SetRecordValue (name, index, value);
			}
		}
		public override void NotifyMessage(string message) {
			if (notificationSink != null) {
				notificationSink.NotifyMessage (message);
			}
		}
		public override void NotifyBlock(long position, int offset, int length, bool[] flags) {
			if (notificationSink != null) {
				notificationSink.NotifyBlock (position, offset, length, flags);
			}
		}
		public void SetKeyResolver(Certificate certificate) {
			keyResolver = certificate;
		}
		public override string GetDefaultAlgorithm() {
			string result = defaultAlgorithm.b ();
			return result;
		}
		public override void SetDigestAlgorithm(string algorithm) {
			defaultAlgorithm.V (algorithm);
		}
		public override void SetOaepEnabled(bool enabled) {
			this.oaepEnabled = enabled;
		}
		public override bool IsOaepEnabled() {
			bool result = this.oaepEnabled;
			return result;
		}
		public override void SetKeyName(string name) {
			keyName.V (name);
		}
		public override string GetKeyName() {
			string result = keyName.b ();
			return result;
		}
		public override void SetCarriedKey(string value) {
			carriedKey.V (value);
		}
		public override string GetCarriedKey() {
			string result = carriedKey.b ();
			return result;
		}
		public void SetRsaHashAlgorithm(string algorithm) {
			rsaHashAlgorithm.V (algorithm);
		}
		public string GetRsaHashAlgorithm() {
			string result = rsaHashAlgorithm.b ();
			return result;
		}
		public string GetMgf1HashAlgorithm() {
			string result = mgf1HashAlgorithm.b ();
			return result;
		}
		public void SetMgf1HashAlgorithm(string algorithm) {
			mgf1HashAlgorithm.V (algorithm);
		}
		public string GetOaepParams() {
			string result = this.oaepParams.b ();
			return result;
		}
		public void SetOaepParams(string value) {
			this.oaepParams.V (value);
		}
		/// <summary>
		/// The stages must run in this order, because items are parsed before decryption. The
		/// finally block runs its closing steps even when either stage throws.
		/// </summary>
		public void DecryptXml() {
			X ("Starting to decrypt XML.");
			base.V ();
			try {
				if (imj != null || this.v) {
					TextBuilder2 text = new TextBuilder2 ();
					this.G (text);
					Z (text.b ());
				}
				R (0, 100, 0, 0);
				FindEncryptedData ();
				DecryptEncryptedItems ();
				R (0, 100, 100, 0);
			} finally {
				X ("Finished decrypting XML.");
				base.O (this.b ());
				Z ("");
			}
		}
		/// <summary>
		/// Any field found null is recreated first, so the reset below never dereferences null.
		/// Every setting then returns to its default: no resolver, OAEP off, SHA1 for both hash
		/// names, and an empty key name, carried key and element lists.
		/// </summary>
		public override void ResetState() {
			base.ResetState();
			if (encryptedKeyElements == null) {
				encryptedKeyElements = new StringList3();
			}
			if (encryptedDataElements == null) {
				encryptedDataElements = new StringList3();
			}
			if (this.auxItems == null) {
				this.auxItems = new ObjectList2();
			}
			if (auxCertificates == null) {
				auxCertificates = new ObjectList2();
			}
			if (encryptedDataItems == null) {
				encryptedDataItems = new ObjectList2();
			}
			if (this.encryptedKeyItems == null) {
				this.encryptedKeyItems = new ObjectList2();
			}
			if (keyData == null) {
				keyData = new ByteBuffer3();
			}
			if (keyName == null) {
				keyName = new TextBuilder2();
			}
			if (auxElements == null) {
				auxElements = new StringList3();
			}
			if (auxNamespaces == null) {
				auxNamespaces = new StringList3();
			}
			if (carriedKey == null) {
				carriedKey = new TextBuilder2();
			}
			if (auxText == null) {
				auxText = new TextBuilder2();
			}
			if (defaultAlgorithm == null) {
				defaultAlgorithm = new TextBuilder2();
			}
			if (rsaHashAlgorithm == null) {
				rsaHashAlgorithm = new TextBuilder2();
			}
			if (mgf1HashAlgorithm == null) {
				mgf1HashAlgorithm = new TextBuilder2();
			}
			if (this.oaepParams == null) {
				this.oaepParams = new TextBuilder2();
			}
			keyResolver = null;
			this.oaepEnabled = false;
			// The default algorithm is 3DES when CryptoEngine.IsFipsOrLegacyAllowed() is true, and
			// AES256 otherwise.
			defaultAlgorithm.V (CryptoEngine.IsFipsOrLegacyAllowed () ? "3DES" : "AES256");
			encryptedKeyElements.t ();
			encryptedDataElements.t ();
			auxElements.t ();
			auxNamespaces.t ();
			rsaHashAlgorithm.V ("SHA1");
			mgf1HashAlgorithm.V ("SHA1");
			this.oaepParams.c ();
			this.auxItems.Clear ();
			auxCertificates.Clear ();
			encryptedDataItems.Clear ();
			this.encryptedKeyItems.Clear ();
			keyData.Y ();
			keyName.c ();
			carriedKey.c ();
			auxText.c ();
			N (2);
		}
		private void FindEncryptedData() {
			EncryptedElementFinder finder = new EncryptedElementFinder ();
			U (5);
			D (20);
			finder.m (this.t ());
			finder.iF (this);
			finder.FindEncryptedElements (encryptedDataElements, encryptedKeyElements);
			// A missing EncryptedData element is an error with code 609, while zero EncryptedKey
			// elements is allowed.
			if (encryptedDataElements.X () == 0) {
				throw new PgpException (609, "Required element \"<EncryptedData>\" is missing.");
			}
			encryptedDataItems.Clear ();
			this.encryptedKeyItems.Clear ();
			U (25);
			D (40);
			for (int index = 0; index < encryptedDataElements.X (); index++) {
				// Each item is added before it is parsed and then fetched back by Count - 1, so a
				// parse failure leaves a partly filled item in the list.
				encryptedDataItems.Add (new EncryptedItem ());
				EncryptedItem item = (EncryptedItem)encryptedDataItems[encryptedDataItems.Count - 1];
				// The progress slices are proportional with integer division. With 3 elements the
				// boundaries are 0, 5, 10 and 15; key items use 10 instead of 15 in the same way.
				int startProgress = 15 * index / encryptedDataElements.X ();
				int endProgress = 15 * (index + 1) / encryptedDataElements.X ();
				Nt (startProgress, 0);
				item.ParseEncryptedElement (encryptedDataElements.c (index), false);
				Nt (endProgress, 0);
			}
			U (45);
			D (55);
			for (int index = 0; index < encryptedKeyElements.X (); index++) {
				this.encryptedKeyItems.Add (new EncryptedItem ());
				EncryptedItem item = (EncryptedItem)this.encryptedKeyItems[this.encryptedKeyItems.Count - 1];
				int startProgress = 10 * index / encryptedKeyElements.X ();
				int endProgress = 10 * (index + 1) / encryptedKeyElements.X ();
				Nt (startProgress, 0);
				item.ParseEncryptedElement (encryptedKeyElements.c (index), true);
				Nt (endProgress, 0);
			}
		}
		private void DecryptEncryptedItems() {
			EncryptedDataDecryptor decryptor = new EncryptedDataDecryptor ();
			U (60);
			D (95);
			this.dQn (true);
			decryptor.m (this.t ());
			decryptor.iF (this);
			// The decryptor receives this object as well as both item lists, the shared keyData
			// buffer and keyResolver.
			decryptor.DecryptEncryptedData (this, encryptedDataItems, this.encryptedKeyItems, keyData, keyResolver);
		}
		/// <summary>
		/// Each recognised name works as a getter or a setter. When reader.k() is true the current
		/// value is returned; otherwise the reader's value is stored and an empty string is
		/// returned. RSAHashAlgorithm and OAEPRSAHashAlgorithm share one setting, as do the two
		/// MGF1 names, and unknown names go to the base class.
		/// </summary>
		protected internal override string ReadKeyInfoElement(ConfigReader reader) {
			if (reader.U ("KeyName")) {
				if (reader.k ()) {
					return GetKeyName ();
				}
				SetKeyName (reader.J ());
			} else if (reader.U ("EncryptedKeyXPath")) {
				if (reader.k ()) {
					return carriedKey.b ();
				}
				carriedKey.V (reader.J ());
			} else if (reader.U("RSAHashAlgorithm") || reader.U("OAEPRSAHashAlgorithm")) {
				if (reader.k ()) {
					return GetRsaHashAlgorithm () ?? "";
				}
				this.SetRsaHashAlgorithm (reader.m ());
			} else if (reader.U("MGF1HashAlgorithm") || reader.U("OAEPMGF1HashAlgorithm")) {
				if (reader.k ()) {
					return this.GetMgf1HashAlgorithm () ?? "";
				}
				SetMgf1HashAlgorithm (reader.m ());
			} else if (reader.U ("OAEPParams")) {
				if (reader.k ()) {
					return GetOaepParams () ?? "";
				}
				SetOaepParams (reader.m ());
			} else if (reader.U ("UseFIPSCompliantAPI")) {
				if (reader.k ()) {
					return base.ReadKeyInfoElement (reader);
				}
				if (CryptoSettings.evv != reader.X ()) {
					base.ReadKeyInfoElement (reader);
					if (CryptoSettings.evv && defaultAlgorithm.yR ("3DES") && !CryptoEngine.IsFipsOrLegacyAllowed ()) {
						defaultAlgorithm.V ("AES256");
					}
				}
			} else {
				return base.ReadKeyInfoElement (reader);
			}
			return "";
		}
	}
}
