/*
 * Holds the parsed fields of one EncryptedData or EncryptedKey element. ParseEncryptedElement
 * reads them from the element's XML text, including the nested KeyInfo and, for keys, the Ids of
 * the data the key applies to. dig resets every field, and Clone copies them field by field into a
 * new instance.
 */
using System;

namespace Archiving {
	/// <summary>
	/// EncryptedData or EncryptedKey
	/// </summary>
	internal sealed class EncryptedElement : TraceWriterBase, System.ICloneable {
		public bool IsEncryptedKey = false;
		
		public EncryptedElement() {
			dig();
		}

		public override void dig() {
			Id.D();
			EncryptionMethod.D();
			DigestMethod.D();
			ElementType.D();
			CipherValue.D();
			EncryptionProperties.D();
			KeyInfo.dig();
			MgfMethod.D();
			OaepParams.D();
			ReferenceUris.y();
			
			IsEncryptedKey= false;
		}

		/// <summary>
		/// path ends in a {0} placeholder. Each lookup passes it a suffix, such as an empty string
		/// or /EncryptionMethod, so one set of lookups serves both element kinds.
		/// </summary>
		public void ParseEncryptedElement(string xml, bool isKey) {
			IsEncryptedKey= isKey;

			TextBuffer path= new TextBuffer();
			if(isKey) {
				path.dRo("/EncryptedKey{0}");
			}
			else {
				path.dRo("/EncryptedData{0}");
			}
			FeedParser parser = new FeedParser(null, new object());

			parser.Ys(true);
			parser.dRR(xml);
			r(parser, ee(path.y(), ""), "Id", Id);
			r(parser, ee(path.y(), ""), "Type", ElementType);
			// MimeType is read only for EncryptedData; DigestMethod, MGF and OAEPparams only for
			// EncryptedKey.
			if(!isKey) { r(parser, ee(path.y(), ""), "MimeType", MimeType); }
			r(parser, ee(path.y(), "/EncryptionMethod"), "Algorithm", EncryptionMethod);
			if(isKey) {
				r(parser, ee(path.y(), "/EncryptionMethod/DigestMethod"), "Algorithm", DigestMethod);
				r(parser, ee(path.y(), "/EncryptionMethod/MGF"), "Algorithm", MgfMethod);
				M(parser, ee(path.y(), "/EncryptionMethod/OAEPparams"), OaepParams);
			}
			KeyInfo.ParseKeyInfo(null, parser, xml, ee(path.y(), ""), (KeyMaterial) null, false);
			M(parser, ee(path.y(), "/CipherData/CipherValue"), CipherValue);
			if(isKey && parser.YO("/EncryptedKey/ReferenceList/DataReference")) {
				parser.YX("/EncryptedKey/ReferenceList");
				int count = parser.bq();
				// Children are addressed by 1-based position, so a count of 2 reads [1] and then
				// [2].
				for(int i = 0; i < count; i++) {
					TextBuffer uri = new TextBuffer();
					r(parser, eq("/EncryptedKey/ReferenceList/[{0}]", i + 1), "URI", uri);
					if(uri.j() > 0) {
						// A leading '#' goes before storing. Entries can then match the bare Id
						// values that FindEncryptedKey in EncryptedDataDecryptor looks up.
						if(uri.dTa(0) == '#') {
							uri.dTd(1);
						}
						ReferenceUris.dCR(uri.y());
					}
				}
			}
		}
		
		/// <summary>
		/// Fills a fresh instance from each text field, the KeyInfo text fields and
		/// CertificateParsed.
		/// </summary>
		public object Clone() {
			EncryptedElement copy = new EncryptedElement();
			copy.Id.dRo(Id.y());
			copy.EncryptionMethod.dRo(EncryptionMethod.y());
			copy.DigestMethod.dRo(DigestMethod.y());
			copy.MgfMethod.dRo(MgfMethod.y());
			copy.OaepParams.dRo(OaepParams.y());
			copy.ElementType.dRo(ElementType.y());
			copy.MimeType.dRo(MimeType.y());
			copy.CipherValue.dRo(CipherValue.y());
			for(int i = 0; i < ReferenceUris.r(); i++) {
				copy.ReferenceUris.dCR(ReferenceUris.dCh(i));
			}
			copy.EncryptionProperties.dRo(EncryptionProperties.y());
			copy.IsEncryptedKey= IsEncryptedKey;
			copy.KeyInfo.KeyInfoId.dRo(KeyInfo.KeyInfoId.y());
			copy.KeyInfo.KeyName.dRo(KeyInfo.KeyName.y());
			copy.KeyInfo.KeyValue.dRo(KeyInfo.KeyValue.y());
			copy.KeyInfo.X509Data.dRo(KeyInfo.X509Data.y());
			copy.KeyInfo.RetrievalType.dRo(KeyInfo.RetrievalType.y());
			copy.KeyInfo.RetrievalUri.dRo(KeyInfo.RetrievalUri.y());
			copy.KeyInfo.TransformChain.dRo(KeyInfo.TransformChain.y());
			copy.KeyInfo.RawKeyInfo.dRo(KeyInfo.RawKeyInfo.y());
			copy.KeyInfo.ExtraKeyInfo.dRo(KeyInfo.ExtraKeyInfo.y());
			copy.KeyInfo.CertificateParsed = KeyInfo.CertificateParsed;
			return copy;
		}

        public TextBuffer Id = new TextBuffer();
        public  TextBuffer DigestMethod = new  TextBuffer();
        public  TextBuffer EncryptionMethod = new  TextBuffer();
        public  TextBuffer ElementType = new  TextBuffer();
        public  KeyInfoProcessor KeyInfo = new  KeyInfoProcessor();
        public  TextBuffer CipherValue = new  TextBuffer();
        public  TextBuffer MimeType = new  TextBuffer();
        public  TextBuffer MgfMethod = new  TextBuffer();
        public  TextBuffer OaepParams = new  TextBuffer();
        public  StringList ReferenceUris = new  StringList();
        public  TextBuffer EncryptionProperties = new  TextBuffer();
    }
}
