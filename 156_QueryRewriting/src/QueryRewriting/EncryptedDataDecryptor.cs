/*
 * Walks an XML document, holds each EncryptedData and EncryptedKey element back from the
 * pass-through output and emits the decrypted content in place of EncryptedData.
 * DecryptEncryptedData stores the parsed EncryptedItem lists, the key and the certificate, then
 * runs the parse. An EncryptedData start tag calls StartDecryption, which picks the matching data
 * and key items and sets up the SymmetricDecryptor. CipherValue text is then streamed into the
 * decryptor, and the end tag finishes it. Decrypted text comes back through AppendText, which
 * hands it to the settings object.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class EncryptedDataDecryptor : XmlProcessorBase
	{
		private CryptoSettings2 settings;
		private ObjectList2 encryptedDataItems;
		private ObjectList2 encryptedKeyItems;
		private ByteBuffer3 symmetricKey;
		private Certificate certificate;
		private int dataIndex;
		private int keyIndex;
		private bool inEncryptedKey;
		private bool inEncryptedData;
		private bool inCipherValue;
		private SymmetricDecryptor decryptor = new SymmetricDecryptor();
		private TextBuilder2 decryptedXml = new TextBuilder2();

		public EncryptedDataDecryptor()
			: base(null, new object())
		{
		}

		public void DecryptEncryptedData(CryptoSettings2 settings, ObjectList2 encryptedData, ObjectList2 encryptedKeys, ByteBuffer3 symmetricKey, Certificate certificate)
		{
			this.settings = settings;
			this.encryptedDataItems = encryptedData;
			this.encryptedKeyItems = encryptedKeys;
			this.symmetricKey = symmetricKey;
			this.certificate = certificate;
			// Both indexes start at -1, so the first sequential lookup in FindEncryptedData or
			// FindEncryptedKey returns item 0.
			this.dataIndex = -1;
			this.keyIndex = -1;
			this.inEncryptedKey = false;
			this.inEncryptedData = false;
			this.inCipherValue = false;
			this.decryptedXml.c();
			this.l("Starting to decrypt EncryptedData content.");
			((XmlParser)this).G();
			this.l("EncryptedData content decrypted.");
			this.LogDecryptedXml();
		}

		private void LogDecryptedXml()
		{
			this.H("Decrypted XML:");
			this.H(this.decryptedXml.b());
			this.decryptedXml.c();
		}

		protected internal override void ProcessEncryptedElement(int eventType, string text, string prefix, string localName, string namespaceUri)
		{
			bool handled = false;
			// Event 1 is treated as a start tag and event 2 as an end tag, as the log messages
			// show. Event 0 only matters for feeding cipher text.
			if (eventType == 1)
			{
				if (this.k(localName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
					this.inEncryptedKey = true;
				if (this.k(localName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
				{
					this.inEncryptedData = true;
					this.l("Found EncryptedData element start tag, starting to decrypt.");
					this.StartDecryption();
				}
				// Only the CipherValue belonging to the data itself is streamed; the
				// inEncryptedKey test excludes the one inside a nested EncryptedKey.
				if (this.k(localName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && this.inEncryptedData && !this.inEncryptedKey)
					this.inCipherValue = true;
			}
			if (eventType == 0 && this.inCipherValue)
				this.AppendCipherValue(text);
			// Every event inside either element, its tags included, is kept from the base handler,
			// so the encrypted markup never reaches the output.
			if (this.inEncryptedKey || this.inEncryptedData)
				handled = true;
			if (eventType == 2)
			{
				if (this.k(localName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
					this.inEncryptedKey = false;
				if (this.k(localName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
				{
					this.inEncryptedData = false;
					// EndDecryption runs the decryptor's final step, so any bytes still held back
					// for this element are decrypted and emitted here.
					this.EndDecryption();
					this.l("Found EncryptedData element end tag, decrypt succeeded.");
				}
				if (this.k(localName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") && this.inEncryptedData && !this.inEncryptedKey)
					this.inCipherValue = false;
			}
			if (!handled)
				base.ProcessEncryptedElement(eventType, text, prefix, localName, namespaceUri);
		}

		private void StartDecryption()
		{
			TextBuilder2 id = new TextBuilder2();
			id.V(this.TS("Id"));
			EncryptedItem encryptedData = this.FindEncryptedData(id.b());
			// The key is looked up by the chosen data item's EncryptionId, not by the tag's Id.
			// When no key item is found, the caller's symmetricKey is used as given.
			EncryptedItem encryptedKey = this.FindEncryptedKey(encryptedData.EncryptionId.b());
			string algorithm = base.c(encryptedData.EncryptionAlgorithm.b());
			TextBuilder2 digestAlgorithm = new TextBuilder2();
			if (encryptedKey != null)
				this.R(encryptedKey.DigestAlgorithm.b(), digestAlgorithm);
			this.l(Ne("Algorithm: {0}", algorithm));
			this.l(Ne("DigestMethod Algorithm: {0}", digestAlgorithm.b()));
			// The data item's algorithm is what goes to SetDigestAlgorithm; the key's DigestMethod
			// is used only for the RSA unwrapping below.
			this.settings.SetDigestAlgorithm(algorithm);
			if (encryptedKey != null)
			{
				// A KeyName on the key item wins. The data item's own KeyName is used only when no
				// key item was found and that name is non-empty.
				this.settings.SetKeyName(encryptedKey.KeyInfo.KeyName.b());
			}
			else if (encryptedData.KeyInfo.KeyName.S() > 0)
				this.settings.SetKeyName(encryptedData.KeyInfo.KeyName.b());
			this.settings.SetRecordValue(encryptedData.EncryptionId.b(), base.k(encryptedData.EncryptionType.b()), encryptedData.MimeType.b());
			if (encryptedKey == null)
			{
				this.decryptor.InitializeDecryption(this, this.symmetricKey, algorithm);
			}
			else
			{
				ByteBuffer3 key = new ByteBuffer3();
				ByteBuffer3 cipherValue = new ByteBuffer3();
				bool useOaep = false;
				cipherValue.O(encryptedKey.CipherValue.b());
				cipherValue.l();
				// OAEP is chosen when D() returns 0 for either the xmlenc rsa-oaep-mgf1p URI or
				// the xmlenc11 rsa-oaep URI; any other key algorithm leaves useOaep false.
				if (this.D("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", encryptedKey.EncryptionAlgorithm.b()) == 0 || this.D("http://www.w3.org/2009/xmlenc11#rsa-oaep", encryptedKey.EncryptionAlgorithm.b()) == 0)
				{
					this.l("Using OAEP.");
					useOaep = true;
				}
				SymmetricKeyDecryptor keyDecryptor = new SymmetricKeyDecryptor(null, new object());
				this.l("Starting to decrypt SymmetricKey using input Cert. Algorithm: RSA.");
				keyDecryptor.q(useOaep);
				if (useOaep)
				{
					TextBuilder2 maskGenAlgorithm = new TextBuilder2();
					this.m(encryptedKey.MaskGenAlgorithm.b(), maskGenAlgorithm);
					if (maskGenAlgorithm.S() == 0)
						this.m("", maskGenAlgorithm);
					keyDecryptor.k(maskGenAlgorithm.b());
					if (encryptedKey.OaepParams.S() > 0)
					{
						TextBuilder2 encodedParams = new TextBuilder2();
						TextBuilder2 decodedParams = new TextBuilder2();
						encodedParams.R(encryptedKey.OaepParams.b());
						encodedParams.J();
						BigEndianWriter.I(encodedParams.Y(), encodedParams.S(), decodedParams);
						keyDecryptor.J(decodedParams.b());
					}
				}
				keyDecryptor.V(cipherValue.c());
				// When the key carries no DigestMethod, SHA1 is passed to Y() instead.
				if (digestAlgorithm.S() > 0)
				{
					keyDecryptor.R(this.Y(digestAlgorithm.b()));
				}
				else
				{
					keyDecryptor.R(this.Y("SHA1"));
				}
				keyDecryptor.O(this.certificate);
				keyDecryptor.LV();
				key.b(keyDecryptor.O());
				this.l("SymmetricKey decrypted.");
				// The unwrapped key is used for this element only; a later element with no key
				// item goes back to the caller's symmetricKey.
				this.decryptor.InitializeDecryption(this, key, algorithm);
			}
		}

		private void EndDecryption()
		{
			this.decryptor.FinishDecryption();
		}

		private void AppendCipherValue(string cipherText)
		{
			this.decryptor.SetAlgorithm(cipherText);
		}

		/// <summary>
		/// The lookup has two stages: an id match comes first, and when none is found the item
		/// after the last one chosen is returned. With three items and dataIndex at -1, an
		/// unmatched call returns item 0. After an id match on item 1, the next unmatched call
		/// returns item 2, and once past the end the result is null.
		/// </summary>
		private EncryptedItem FindEncryptedData(string id)
		{
			for (int index = 0; index < this.encryptedDataItems.Count; ++index)
			{
				EncryptedItem item = (EncryptedItem)this.encryptedDataItems[index];
				if (this.W(id) > 0 && this.D(id, item.EncryptionId.b()) == 0)
				{
					this.dataIndex = index;
					return item;
				}
			}
			EncryptedItem next;
			if (this.dataIndex + 1 < this.encryptedDataItems.Count)
			{
				++this.dataIndex;
				next = (EncryptedItem)this.encryptedDataItems[this.dataIndex];
			}
			else
				next = null;
			return next;
		}

		/// <summary>
		/// When W(dataId) is 0, keys are taken in order using keyIndex. Otherwise the first key
		/// whose DataReferences holds the id is returned, and a miss gives null with no sequential
		/// fallback.
		/// </summary>
		private EncryptedItem FindEncryptedKey(string dataId)
		{
			if (this.W(dataId) == 0)
			{
				EncryptedItem next;
				if (this.keyIndex + 1 < this.encryptedKeyItems.Count)
				{
					++this.keyIndex;
					next = (EncryptedItem)this.encryptedKeyItems[this.keyIndex];
				}
				else
					next = null;
				return next;
			}
			for (int index = 0; index < this.encryptedKeyItems.Count; ++index)
			{
				EncryptedItem item = (EncryptedItem)this.encryptedKeyItems[index];
				if (item.DataReferences.q(dataId) != -1)
					return item;
			}
			return null;
		}

		protected internal override void ResetState()
		{
			base.ResetState();
			this.settings.dnz();
		}

		protected internal override void AppendText(int index, string text)
		{
			// Decrypted text is also kept for LogDecryptedXml, but only when t() exists and its
			// dPj() is 3.
			if (this.t() != null && this.t().dPj() == 3)
				this.decryptedXml.R(text);
			this.settings.Cz(index, text);
		}
	}
}
