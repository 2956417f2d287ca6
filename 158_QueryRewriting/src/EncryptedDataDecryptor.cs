/*
 * Filters an XML event stream and decrypts each EncryptedData element it meets. DecryptElement
 * stores the parsed element lists, the key and the certificate, resets the indexes and flags, and
 * runs ProcessInputs, which drives HandleEvent. On an EncryptedData start tag, BeginDecryption
 * finds the matching data and key entries, recovers the symmetric key with RSA when an
 * EncryptedKey applies, and starts the shared DataDecryptor. CipherValue text is fed to it, and
 * the end tag finishes it. Decrypted text comes back through WriteEventText to options, while
 * events outside both elements go to the base filter.
 */
namespace QueryRewriting
{
	/// <summary>
	///	The EncryptedDataDecryptor class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class EncryptedDataDecryptor : XmlNamespaceFilter
	{
		private EncryptionOptionsBase options;
		private AssertionList encryptedDataList;
		private AssertionList encryptedKeyList;
		private ByteBuffer symmetricKey;
		private CertificateFingerprint certificate;
		
		/// <summary>
		/// List positions handed out when no Id match is found. -1 means none has been handed out
		/// yet, so the first fallback returns entry 0.
		/// </summary>
		private int dataIndex;
		private int keyIndex;
		
		private bool inEncryptedKey;
		private bool inEncryptedData;
		private bool inCipherValue;
		/// <summary>
		/// A single DataDecryptor is reused for every EncryptedData element, and StartDecryption
		/// resets it each time.
		/// </summary>
		private DataDecryptor decryptor = new DataDecryptor();
		private TextBuffer decryptedXml = new TextBuffer();
		
		public EncryptedDataDecryptor() : base(null, new object())
		{
		}
		
		public void DecryptElement(EncryptionOptionsBase encryptionOptions, AssertionList dataList, AssertionList keyList, ByteBuffer key, CertificateFingerprint keyCertificate)
		{
			this.options = encryptionOptions;
			this.encryptedDataList = dataList;
			this.encryptedKeyList = keyList;
			this.symmetricKey = key;
			this.certificate = keyCertificate;
			this.dataIndex = -1;
			this.keyIndex = -1;
			this.inEncryptedKey = false;
			this.inEncryptedData = false;
			this.inCipherValue = false;
			
			this.decryptedXml.v();
			
			this.W("Starting to decrypt EncryptedData content.");
			
			this.ProcessInputs();
			
			this.W("EncryptedData content decrypted.");
			
			this.LogDecryptedXml();
		}
		
		private void LogDecryptedXml()
		{
			this.decryptedXml.v();
			this.t("Decrypted XML:");
			this.t(this.decryptedXml.L());
		}
		
		/// <summary>
		/// eventType 1 and 2 are treated as start and end tags (the log messages call them that),
		/// and 0 as text. Start-tag flags are set before the pass-through check and end-tag flags
		/// are cleared after it, so the EncryptedData and EncryptedKey tags themselves never reach
		/// the base.
		/// </summary>
		protected internal override void HandleEvent(int eventType, string text, string name, string path, string value)
		{
			bool handled = false;
			
			bool check = eventType == 1;
			
			if (check)
			{
				check = !this.IsPathMatch(path, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedKey = true;
				}
				
				check = !this.IsPathMatch(path, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedData = true;
					this.W("Found EncryptedData element start tag, starting to decrypt.");
					this.BeginDecryption();
				}
				
				// CipherValue counts only inside EncryptedData and outside EncryptedKey, so an
				// EncryptedKey's own cipher value is never fed to the data decryptor.
				check = !this.IsPathMatch(path, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") || !this.inEncryptedData || this.inEncryptedKey;
				if (!check)
				{
					this.inCipherValue = true;
				}
			}
			
			check = eventType != 0 || !this.inCipherValue;
			if (!check)
			{
				this.AppendCipherText(text);
			}
			
			// Any event inside either element is kept from the base filter.
			check = !this.inEncryptedKey && !this.inEncryptedData;
			if (!check)
			{
				handled = true;
			}
			
			check = eventType == 2;
			if (check)
			{
				check = !this.IsPathMatch(path, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedKey = false;
				}
				
				check = !this.IsPathMatch(path, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedData = false;
					this.EndDecryption();
					this.W("Found EncryptedData element end tag, decrypt succeeded.");
				}
				
				check = !this.IsPathMatch(path, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") || !this.inEncryptedData || this.inEncryptedKey;
				if (!check)
				{
					this.inCipherValue = false;
				}
			}
			
			check = handled;
			if (!check)
			{
				base.HandleEvent(eventType, text, name, path, value);
			}
		}
		
		/// <summary>
		/// Reads the Id of the current start tag and looks up the data entry and then its key. With
		/// no key entry, the key passed to DecryptElement is used directly. Otherwise the key
		/// entry's cipher value is decrypted with RSA using the certificate, and the result keys
		/// the decryptor.
		/// </summary>
		private void BeginDecryption()
		{
			TextBuffer elementId = new TextBuffer();
			elementId.k(this.OF("Id"));
			EncryptedElement data = this.FindEncryptedData(elementId.L());
			EncryptedElement key = this.FindEncryptedKey(data.id.L());
			string algorithm = this.N(data.encryptionMethod.L());
			
			TextBuffer digestMethod = new TextBuffer();
			
			bool check = key != null;
			if (check)
			{
				this.i(key.digestMethod.L(), digestMethod);
			}
			
			this.W(this.ON("Algorithm: {0}", algorithm));
			this.W(this.ON("DigestMethod Algorithm: {0}", digestMethod.L()));
			
			this.options.SetAlgorithm(algorithm);
			
			check = key != null;
			if (check)
			{
				// With a key entry, the KeyName from the key's KeyInfo goes to SetDigestMethod.
				// Without one, the data's KeyName is passed only if it is non-empty.
				this.options.SetDigestMethod(key.keyInfo.keyName.L());
			}
			else
			{
				check = data.keyInfo.keyName.q() > 0;
				if (check)
				{
					this.options.SetDigestMethod(data.keyInfo.keyName.L());
				}
			}
			
			this.options.SetCipherParams(data.id.L(), this.v(data.type.L()), data.mimeType.L());
			
			check = key == null;
			if (check)
			{
				this.decryptor.StartDecryption(this, this.symmetricKey, algorithm);
			}
			else
			{
				ByteBuffer decryptedKey = new ByteBuffer();
				ByteBuffer encryptedKey = new ByteBuffer();
				
				bool useOaep = false;
				encryptedKey.u(key.cipherValue.L());
				encryptedKey.k();
				
				// OAEP is used only when C returns 0 for one of the two OAEP URIs against the
				// key's EncryptionMethod.
				check = this.C("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", key.encryptionMethod.L()) != 0 && this.C("http://www.w3.org/2009/xmlenc11#rsa-oaep", key.encryptionMethod.L()) != 0;
				if (!check)
				{
					this.W("Using OAEP.");
					useOaep = true;
				}
				
				RsaKeyDecryptor rsa = new RsaKeyDecryptor(null, new object());
				this.W("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
				
				rsa.D(useOaep);
				
				check = useOaep;
				if (check)
				{
					TextBuffer mgfAlgorithm = new TextBuffer();
					this.N(key.mgfAlgorithm.L(), mgfAlgorithm);
					
					// If the MGF value comes back empty, it is replaced by what N produces from an
					// empty string.
					check = mgfAlgorithm.q() == 0;
					if (check)
					{
						this.N("", mgfAlgorithm);
					}
					
					rsa.ie(mgfAlgorithm.L());
					
					check = key.oaepParams.q() > 0;
					if (check)
					{
						TextBuffer encodedParams = new TextBuffer();
						TextBuffer decodedParams = new TextBuffer();
						
						encodedParams.B(key.oaepParams.L());
						encodedParams.h();
						// The key's OAEP params go through AppendBase64 before they reach rsa.ii.
						EncodingHelper.AppendBase64(encodedParams.M(), encodedParams.q(), decodedParams);
						
						rsa.ii(decodedParams.L());
					}
				}
				
				rsa.j(encryptedKey.u());
				
				// Falls back to SHA1 when the key entry names no digest method.
				check = digestMethod.q() > 0;
				if (check)
				{
					rsa.t(this.D(digestMethod.L()));
				}
				else
				{
					rsa.t(this.D("SHA1"));
				}
				
				rsa.iN(this.certificate);
				rsa.TB();
				decryptedKey.i(rsa.D());
				
				this.W("SymmetricKey decrypted.");
				
				this.decryptor.StartDecryption(this, decryptedKey, algorithm);
			}
		}
		
		private void EndDecryption()
		{
			this.decryptor.Finish();
		}
		
		private void AppendCipherText(string text)
		{
			this.decryptor.SetKeyData(text);
		}
		
		/// <summary>
		/// Returns the first entry whose id matches when A(id) is positive, and records that
		/// position in dataIndex. Otherwise it returns the entry after dataIndex.
		/// </summary>
		private EncryptedElement FindEncryptedData(string id)
		{
			for (int index = 0; index < this.encryptedDataList.Count; index++)
			{
				EncryptedElement element = (EncryptedElement)this.encryptedDataList[index];
				bool different = this.A(id) <= 0 || this.C(id, element.id.L()) != 0;
				
				if (!different)
				{
					this.dataIndex = index;
					return element;
				}
			}
			
			// Example: with three entries and dataIndex -1, calls that find no match return
			// entries 0, 1 and 2, then null. A match moves dataIndex, so later fallbacks continue
			// after the matched entry.
			bool exhausted = this.dataIndex + 1 >= this.encryptedDataList.Count;
			if (!exhausted)
			{
				this.dataIndex++;
				return (EncryptedElement)this.encryptedDataList[this.dataIndex];
			}
			
			return null;
		}
		
		/// <summary>
		/// When A(dataId) is 0, keys are handed out in list order using keyIndex. Otherwise it
		/// returns the first key whose referenceUris contain dataId, or null, and keyIndex is left
		/// as it is.
		/// </summary>
		private EncryptedElement FindEncryptedKey(string dataId)
		{
			bool noId = this.A(dataId) == 0;
			
			if (noId)
			{
				bool exhausted = this.keyIndex + 1 >= this.encryptedKeyList.Count;
				if (!exhausted)
				{
					this.keyIndex++;
					return (EncryptedElement)this.encryptedKeyList[this.keyIndex];
				}
				return null;
			}
			
			for (int index = 0; index < this.encryptedKeyList.Count; index++)
			{
				EncryptedElement element = (EncryptedElement)this.encryptedKeyList[index];
				
				bool referenced = element.referenceUris.o(dataId) != -1;
				if (referenced)
				{
					return element;
				}
			}
			
			return null;
		}
		
		protected internal override void FinishOutput()
		{
			base.FinishOutput();
			this.options.FinishOutput();
		}
		
		/// <summary>
		/// Receives decrypted text from DataDecryptor. A copy is kept for the log only at level 3,
		/// and the text is always forwarded to options.
		/// </summary>
		protected internal override void WriteEventText(int eventType, string text)
		{
			bool skip = this.W() == null || !(this.W().GetLogLevel() == 3);
			if (!skip)
			{
				this.decryptedXml.B(text);
			}
			this.options.WriteEventText(eventType, text);
		}
	} // class EncryptedDataDecryptor
} // namespace QueryRewriting
