/*
 * Walks an XML stream, finds each EncryptedData element and passes its decrypted content on in
 * place of the encrypted markup. On an EncryptedData start tag it pairs the element with its
 * parsed record and key, reports them to the EncryptionDefaults handler, and starts
 * DecryptionTransform. When an EncryptedKey applies, the symmetric key is first unwrapped with
 * RSA. CipherValue text is fed to the decryptor, whose output returns through Ex and goes on to
 * the handler. Everything inside EncryptedData and EncryptedKey is held back from the base output.
 */
using System;

namespace Archiving {
	/// <summary>
	/// ProcEncData
	/// </summary>
	internal sealed class EncryptedDataDecryptor : XmlTransformerBase {
		private EncryptionDefaults handler;
		private ObjectList encryptedDataList, encryptedKeyList;
		private ByteBuffer symmetricKey;
		private KeyMaterial keyMaterial;
		private DecryptionTransform decryptor = new DecryptionTransform();

		/// <summary>
		/// Positions of the last EncryptedData and EncryptedKey entries taken. Elements without a
		/// matching Id are paired in list order after these; -1 means none has been taken yet.
		/// </summary>
		private int dataIndex = -1, keyIndex= -1;
		private bool inEncryptedKey = false, inEncryptedData = false, inCipherValue= false;

		private TextBuffer decryptedXml = new TextBuffer();

		public EncryptedDataDecryptor() : base(null, new object()) {
		}

		public void StartDecryption(EncryptionDefaults encryptionHandler, ObjectList encryptedData, ObjectList encryptedKeys, ByteBuffer key, KeyMaterial certificate) {
			handler = encryptionHandler;
			encryptedDataList = encryptedData;
			encryptedKeyList = encryptedKeys;
			symmetricKey = key;
			keyMaterial = certificate;
			
			// Per-run state is reset, so a second call starts again at the first list entries.
			dataIndex = -1;
			keyIndex= -1;
			inEncryptedKey = false;
			inEncryptedData= false;
			inCipherValue= false;

			decryptedXml.D();

			/// Starting to decrypt EncryptedData content
			e("Starting to decrypt EncryptedData content.");
			/// The pipe starts to process xml
			G();
			/// EncryptedData content decrypted
			e("EncryptedData content decrypted.");

			LogDecryptedXml();
		}

		private void LogDecryptedXml() {
			A("Decrypted XML:");
			A(this.decryptedXml.y());
			this.decryptedXml.D();
		}

		protected internal override void ik(int type, String text, String prefix, String name, String uri) {
			bool handled = false;
			
			// Type 1 is a start tag and type 2 an end tag, as the log messages show; type 0
			// carries text.
			if (type == 1) {
				if (V(name, "EncryptedKey",  "http://www.w3.org/2001/04/xmlenc#")) {
					this.inEncryptedKey = true;
				}
				
				if (V(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedData = true;
					/// Start tag of EncryptedData found, starting to decrypt
					e("Found EncryptedData element start tag, starting to decrypt.");
					this.BeginEncryptedData();
				}
				
				if (V(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")) {
					// The CipherValue of an EncryptedKey nested in EncryptedData is skipped, so
					// only the data's own cipher text reaches the symmetric decryptor.
					if (inEncryptedData && !inEncryptedKey) {
						this.inCipherValue = true;
					}
				}
			}

			if (type == 0 && this.inCipherValue) {
				this.AppendCipherText(text);
			}

			// This is checked after the start flags are set and before the end flags are cleared.
			// The EncryptedData and EncryptedKey tags themselves are therefore also kept from
			// base.ik.
			if (this.inEncryptedKey || inEncryptedData) {
				handled = true;
			}
				
			if (type == 2) {
				if (V(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
					this.inEncryptedKey = false;
				}
				if (V(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedData = false;
					this.EndEncryptedData();
					/// End tag of EncryptedData found, decrypt succeeded
					e("Found EncryptedData element end tag, decrypt succeeded.");
				}

				if (V(name, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")) {
					if (inEncryptedData && !inEncryptedKey) {
						this.inCipherValue = false;
					}
				}
			}
	
			if (!handled) {
				base.ik(type, text, prefix, name, uri);
			}
		}

		private void BeginEncryptedData() {
			TextBuffer dataId= new TextBuffer();
			dataId.dRo(this.TG("Id"));
			EncryptedElement encryptedData = FindEncryptedData(dataId.y());

			// The key is looked up by the data's Id. With an empty Id it is taken by position
			// instead.
			EncryptedElement encryptedKey= FindEncryptedKey(encryptedData.Id.y());
			String algorithm =  ((TraceWriterBase)this).c(encryptedData.EncryptionMethod.y());

			TextBuffer digestMethod= new TextBuffer();
			if(encryptedKey!=null) {
				this.b(encryptedKey.DigestMethod.y(), digestMethod);
			}

			e(ee("Algorithm: {0}", algorithm));
			e(ee("DigestMethod Algorithm: {0}", digestMethod.y()));

			handler.OnEncryptionAlgorithm(algorithm);

			if(encryptedKey!=null) {
				handler.OnKeyName(encryptedKey.KeyInfo.KeyName.y());
			}
			else if(encryptedData.KeyInfo.KeyName.j()>0) {
				handler.OnKeyName(encryptedData.KeyInfo.KeyName.y());
			}
			
			handler.OnEncryptedReference(encryptedData.Id.y(), this.b(encryptedData.ElementType.y()), encryptedData.MimeType.y());
			
			// No EncryptedKey applies, so the symmetric key given to StartDecryption is used
			// directly.
			if(encryptedKey == null) {
				decryptor.BeginDecryption(this, symmetricKey, algorithm);	
			}
			else {
				ByteBuffer keyBytes= new ByteBuffer();
				ByteBuffer cipherBytes = new ByteBuffer();
				
				bool useOaep= false;

				cipherBytes.dCT(encryptedKey.CipherValue.y());
				cipherBytes.dSg();

				// Either OAEP URI turns OAEP on; any other key method leaves useOaep false.
				if(Ba("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", encryptedKey.EncryptionMethod.y())==0 ||
					Ba("http://www.w3.org/2009/xmlenc11#rsa-oaep", encryptedKey.EncryptionMethod.y())==0) {
					e("Using OAEP.");
					useOaep= true;
				}

				CryptoCore rsa= new CryptoCore(null, new object());
			
				e("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
				rsa.D(useOaep);
				if(useOaep) {
					TextBuffer mgfAlgorithm= new TextBuffer();

					q(encryptedKey.MgfMethod.y(), mgfAlgorithm);
					// When the key names no MGF, mgf1sha1 is used.
					if(mgfAlgorithm.j()==0) {
						q("http://www.w3.org/2009/xmlenc11#mgf1sha1", mgfAlgorithm);
					}
					rsa.Z( mgfAlgorithm.y() );

					if(encryptedKey.OaepParams.j()>0) {
						TextBuffer encodedParams = new TextBuffer();
						TextBuffer oaepParams = new TextBuffer();

						encodedParams.dRu(encryptedKey.OaepParams.y());
						encodedParams.V();

						JoseEncodingHelper.AppendHash(encodedParams.P(), encodedParams.j(), oaepParams);
						rsa.xG(oaepParams.y());
					}
				}

				rsa.O(cipherBytes.dlv());
				
				// When the key has no DigestMethod, SHA1 is used.
				if (digestMethod.j() > 0) {
					rsa.M(s(digestMethod.y()));
				}
				else {
					rsa.M(s("SHA1"));
				}
				
				rsa.xr(keyMaterial);
				rsa.bP();

				keyBytes.dCl(rsa.G());

				e("SymmetricKey decrypted.");

				decryptor.BeginDecryption(this, keyBytes, algorithm);		
			}
		}

		private void EndEncryptedData() {
			decryptor.diW();
		}

		private void AppendCipherText(String text) {
			decryptor.dRR(text);
		}

		private EncryptedElement FindEncryptedData(String id) {
			for(int i = 0; i < encryptedDataList.Count; ++i) {
				EncryptedElement item = (EncryptedElement) encryptedDataList[i];
				
				// An item whose Id gives 0 from Ba is returned and its position recorded, so later
				// positional lookups continue after it.
				if(((AuthenticatorBase)this).b(id) > 0 && Ba(id, item.Id.y()) == 0) {
					dataIndex = i;
					return item;
				}
			}

			// Fallback by order: starting from dataIndex -1, the first unmatched call returns
			// entry 0, the next returns entry 1, and null is returned once the list is used up.
			if(dataIndex+1 < encryptedDataList.Count) {
				dataIndex++;
				return (EncryptedElement)encryptedDataList[dataIndex];
			}
			else {
				return null;
			}
		}

		private EncryptedElement FindEncryptedKey(String dataId) {
			// With an Id, only a key whose ReferenceUris lists it is returned, with no positional
			// fallback. Without an Id, keys are handed out in list order through keyIndex.
			if(((AuthenticatorBase)this).b(dataId) != 0) {
				for(int i = 0; i < encryptedKeyList.Count; ++i) {
					EncryptedElement item = (EncryptedElement) encryptedKeyList[i];
				
					if(item.ReferenceUris.dCB(dataId) != -1) {
						return item;
					}
				}
				return null;
			}
			else {
				if(keyIndex+1 < encryptedKeyList.Count) {
					keyIndex++;
					return (EncryptedElement)encryptedKeyList[keyIndex];
				}
				else {
					return null;
				}
			}
		}
			
		protected internal override void dgF() {
			base.dgF();
			handler.dgF();
		}

		/// <summary>
		/// Decrypted text arrives here from DecryptionTransform, because BeginDecryption is given
		/// this instance as its target.
		/// </summary>
		protected internal override void Ex(int index, String text) {
			if (V() != null && V().dgo() == 3) {
				this.decryptedXml.dRu(text);
			}
			
			handler.Ex(index, text);
		}
	}
}
