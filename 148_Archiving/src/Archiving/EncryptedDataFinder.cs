/*
 * Collects the markup text of every EncryptedData and EncryptedKey element in one pass over a
 * document. Start tags, end tags and contents are appended to one buffer per element kind, and
 * each buffer is stored on its end tag and then cleared. An EncryptedKey inside EncryptedData goes
 * into both buffers, and the EncryptedData copy leaves out its own CipherValue text.
 * FindEncryptedNodes runs the pass with G() and then copies the results to the caller's lists in
 * document order.
 */
using System;

namespace Archiving {
	/// <summary>
	/// Collects the EncryptedData and EncryptedKey elements of a document.
	/// </summary>
	internal sealed class EncryptedDataFinder : XmlTransformerBase {
		private StringList encryptedDataList = new StringList();
        private StringList encryptedKeyList = new StringList();
        private TextBuffer dataBuffer = new TextBuffer();
        private TextBuffer keyBuffer = new TextBuffer();
        
        private bool inEncryptedData = false;
        private bool inEncryptedKey = false;

		public EncryptedDataFinder() : base(null, new object()) {
		}

		public void FindEncryptedNodes(StringList encryptedData, StringList encryptedKeys) {
			e("Finding all <EncryptedData> and <EncryptedKey> elements.");

			dataBuffer.D();
			keyBuffer.D();
			encryptedDataList.y();
			encryptedKeyList.y();
			inEncryptedData = false;
			inEncryptedKey = false;

			encryptedData.y();
			encryptedKeys.y();

			eA(0, 0);
			G();
			eA(100, 0);

			e(eq("Found {0} <EncryptedData> elements.", encryptedDataList.r()));
			for(int i = 0; i < encryptedDataList.r(); ++i) {
				encryptedData.dCR(encryptedDataList.dCh(i));
				e(eq("Encrypted Data {0}:", i));
				e(encryptedDataList.dCh(i));
			}

			e(eq("Found {0} <EncryptedKey> elements.", encryptedKeyList.r()));
			for(int i = 0; i < encryptedKeyList.r(); ++i) {
				encryptedKeys.dCR(encryptedKeyList.dCh(i));
				e(eq("Encrypted Key {0}:", i));
				e(encryptedKeyList.dCh(i));
			}

			e("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
		}

		protected internal override void ik(int type, String text, String prefix, String name, String uri) {
			eU(ByteConverter.sg(text).Length, 0);

			if(type == 2) {
				if(V(name,"EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedData = false;
					// The end tag completes the element's text, which is stored before the buffer
					// is cleared for the next element.
					this.dataBuffer.dRu(text);
					encryptedDataList.dCR(this.dataBuffer.y());
					this.dataBuffer.D();
					return;
				}
				else if(V(name,"EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
					inEncryptedKey = false;
					this.keyBuffer.dRu(text);
					this.encryptedKeyList.dCR(this.keyBuffer.y());
					this.keyBuffer.D();
					// A nested key's end tag also belongs in the enclosing EncryptedData text.
					if(inEncryptedData) {
						this.dataBuffer.dRu(text);
					}
					return;
				}
			}
			if(type == 1) {
				bool isData = V(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				bool isKey = V(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if(isData) {
					inEncryptedData = true;
					this.dataBuffer.dRu(text);
				}
				if(isKey) {
					inEncryptedKey = true;
					this.keyBuffer.dRu(text);
					if(inEncryptedData) {
						this.dataBuffer.dRu(text);
					}
				}

				// These tags are already placed, so the generic appends below must not add them a
				// second time.
				if(isData || isKey) {
					return;
				}
			}

			NamespaceNormalizer current = c();
			String currentName = current == null ? "" : current.r();
			// This is true only for text in a CipherValue of the EncryptedData itself. Such text
			// is left out of dataBuffer, while key text is always kept.
			bool inCipherValue = inEncryptedData && !inEncryptedKey && type == 0 && V(currentName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
			if (inEncryptedData && !inCipherValue) {
				this.dataBuffer.dRu(text);
			}
			if(inEncryptedKey) {
				keyBuffer.dRu(text);
			}
		}
	}
}
