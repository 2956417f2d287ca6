/*
 * Holds the fields parsed from one EncryptedData or EncryptedKey element. Load reads the element's
 * XML with an XPathXmlReader. Under a root path of /EncryptedData or /EncryptedKey it collects
 * attributes, algorithm URIs, KeyInfo and the cipher value, and for keys also the ReferenceList
 * URIs. Clone creates a new instance and copies the fields one by one. Reset clears the fields
 * between uses.
 */
using System;

namespace QueryRewriting
{
	/// <summary>
	///	The EncryptedElement class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class EncryptedElement : ProcessorBase, System.ICloneable
	{
		public TextBuffer id = new TextBuffer();
		public TextBuffer digestMethod = new TextBuffer();
		public TextBuffer encryptionMethod = new TextBuffer();
		public TextBuffer type = new TextBuffer();
		public KeyInfoProcessor keyInfo = new KeyInfoProcessor();
		public bool isKey;
		public TextBuffer cipherValue = new TextBuffer();
		public TextBuffer mimeType = new TextBuffer();
		public TextBuffer mgfAlgorithm = new TextBuffer();
		public TextBuffer oaepParams = new TextBuffer();
		public StringList referenceUris = new StringList();
		public TextBuffer extraXml = new TextBuffer();
		
		public EncryptedElement() : base()
		{
			this.Reset();
		}
		
		/// <summary>
		/// Clears every text field except mimeType, and also clears keyInfo, the reference list and
		/// isKey.
		/// </summary>
		public override void Reset()
		{
			this.id.v();
			this.encryptionMethod.v();
			this.digestMethod.v();
			this.type.v();
			this.cipherValue.v();
			this.extraXml.v();
			this.keyInfo.Reset();
			this.mgfAlgorithm.v();
			this.oaepParams.v();
			this.referenceUris.B();
			this.isKey = false;
		}
		
		public void Load(string xml, bool isKeyElement)
		{
			this.isKey = isKeyElement;
			
			TextBuffer pathFormat = new TextBuffer();
			bool check = !isKeyElement;
			if (!check)
			{
				// pathFormat holds the root path with a {0} slot for each sub-path used below.
				pathFormat.k("/EncryptedKey{0}");
			}
			else
			{
				pathFormat.k("/EncryptedData{0}");
			}
			
			XPathXmlReader reader = new XPathXmlReader(null, new object());
			reader.ul(true);
			reader.VnK(xml);
			
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), ""), "Id", this.id);
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), ""), "Type", this.type);
			// MimeType is read only for EncryptedData.
			check = isKeyElement;
			if (!check)
			{
				((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), ""), "MimeType", this.mimeType);
			}
			((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), "/EncryptionMethod"), "Algorithm", this.encryptionMethod);
			// Digest, MGF and OAEP params are read only for EncryptedKey. For data elements they
			// keep whatever Reset left.
			check = !isKeyElement;
			if (!check)
			{
				((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), "/EncryptionMethod/DigestMethod"), "Algorithm", this.digestMethod);
				((ProcessorBase)this).u(reader, ((ProcessorBase)this).ON(pathFormat.L(), "/EncryptionMethod/MGF"), "Algorithm", this.mgfAlgorithm);
				((ProcessorBase)this).G(reader, ((ProcessorBase)this).ON(pathFormat.L(), "/EncryptionMethod/OAEPparams"), this.oaepParams);
			}
			
			// KeyInfo is parsed with no task and no certificate, so no certificate is loaded and
			// no error is reported here.
			this.keyInfo.ParseKeyInfo(null, reader, xml, ((ProcessorBase)this).ON(pathFormat.L(), ""), null, false);
			
			((ProcessorBase)this).G(reader, ((ProcessorBase)this).ON(pathFormat.L(), "/CipherData/CipherValue"), this.cipherValue);
			
			// Reference URIs are read only for keys that have at least one DataReference. Empty
			// URIs are skipped, and a URI that starts with '#' goes through h(1) before it is
			// stored. FindEncryptedKey later compares these values with a data Id.
			check = !isKeyElement || !reader.uu("/EncryptedKey/ReferenceList/DataReference");
			if (!check)
			{
				reader.ux("/EncryptedKey/ReferenceList");
				int count = reader.My();
				
				for (int index = 0; index < count; index++)
				{
					TextBuffer uri = new TextBuffer();
					((ProcessorBase)this).u(reader, ((ProcessorBase)this).OE("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", uri);
					
					check = uri.q() > 0;
					if (check)
					{
						check = !(uri.JN(0) == '#');
						if (!check)
						{
							uri.h(1);
						}
						this.referenceUris.j(uri.L());
					}
				}
			}
		}
		
		/// <summary>
		/// The fresh instance owns its own buffers. Each field is filled from this instance's text,
		/// and the keyInfo fields are copied one by one.
		/// </summary>
		public object Clone()
		{
			EncryptedElement copy = new EncryptedElement();
			copy.id.k(this.id.L());
			copy.encryptionMethod.k(this.encryptionMethod.L());
			copy.digestMethod.k(this.digestMethod.L());
			copy.mgfAlgorithm.k(this.mgfAlgorithm.L());
			copy.oaepParams.k(this.oaepParams.L());
			copy.type.k(this.type.L());
			copy.mimeType.k(this.mimeType.L());
			copy.cipherValue.k(this.cipherValue.L());
			
			int index = 0;
			while (index < this.referenceUris.k())
			{
				copy.referenceUris.j(this.referenceUris.E(index));
				index++;
			}
			
			copy.extraXml.k(this.extraXml.L());
			copy.isKey = this.isKey;
			
			copy.keyInfo.id.k(this.keyInfo.id.L());
			copy.keyInfo.keyName.k(this.keyInfo.keyName.L());
			copy.keyInfo.keyValue.k(this.keyInfo.keyValue.L());
			copy.keyInfo.x509Data.k(this.keyInfo.x509Data.L());
			copy.keyInfo.retrievalType.k(this.keyInfo.retrievalType.L());
			copy.keyInfo.retrievalUri.k(this.keyInfo.retrievalUri.L());
			copy.keyInfo.transforms.k(this.keyInfo.transforms.L());
			copy.keyInfo.oaepParams.k(this.keyInfo.oaepParams.L());
			copy.keyInfo.extraContent.k(this.keyInfo.extraContent.L());
			copy.keyInfo.certificateParsed = this.keyInfo.certificateParsed;
			
			object result = copy;
			return result;
		}
	} // class EncryptedElement
} // namespace QueryRewriting
