/*
 * Holds the fields of one EncryptedData or EncryptedKey element, which ParseEncryptedElement reads
 * from its markup through a DavXmlReader. IsKey selects the root element and decides which
 * key-only parts are read. DataReferences lists the data ids a key applies to, and Clone copies
 * the fields into a new item.
 */
using System;
using System.Security.Cryptography;

namespace QueryRewriting
{
	internal sealed class EncryptedItem : CipherProcessorBase, System.ICloneable
	{
		public bool IsKey;
		public TextBuilder2 EncryptionId = new TextBuilder2();
		public TextBuilder2 DigestAlgorithm = new TextBuilder2();
		public TextBuilder2 EncryptionAlgorithm = new TextBuilder2();
		public TextBuilder2 EncryptionType = new TextBuilder2();
		public KeyInfoProcessor KeyInfo = new KeyInfoProcessor();
		public TextBuilder2 CipherValue = new TextBuilder2();
		public TextBuilder2 MimeType = new TextBuilder2();
		public TextBuilder2 MaskGenAlgorithm = new TextBuilder2();
		public TextBuilder2 OaepParams = new TextBuilder2();
		public StringList3 DataReferences = new StringList3();
		public TextBuilder2 ExtraData = new TextBuilder2();

		public EncryptedItem()
		{
			// The constructor resets through the same ResetState a caller uses between parses.
			this.ResetState();
		}

		public override void ResetState()
		{
			this.EncryptionId.c();
			this.EncryptionAlgorithm.c();
			this.DigestAlgorithm.c();
			this.EncryptionType.c();
			this.CipherValue.c();
			this.ExtraData.c();
			this.KeyInfo.ResetState();
			this.MaskGenAlgorithm.c();
			this.OaepParams.c();
			this.DataReferences.t();
			this.IsKey = false;
		}

		public void ParseEncryptedElement(string xml, bool isKey)
		{
			this.IsKey = isKey;
			TextBuilder2 pathFormat = new TextBuilder2();
			// The root chosen here, /EncryptedKey or /EncryptedData, prefixes every path below, so
			// isKey has to match the root of the markup passed in.
			if (isKey)
			{
				pathFormat.V("/EncryptedKey{0}");
			}
			else
			{
				pathFormat.V("/EncryptedData{0}");
			}
			DavXmlReader reader = new DavXmlReader(null, new object());
			reader.qm(true);
			reader.duf(xml);
			this.t(reader, Ne(pathFormat.b(), ""), "Id", this.EncryptionId);
			this.t(reader, Ne(pathFormat.b(), ""), "Type", this.EncryptionType);
			// MimeType is read only for data elements, and DigestMethod, MGF and OAEPparams only
			// for keys; those fields are not read for the other kind.
			if (!isKey)
				this.t(reader, Ne(pathFormat.b(), ""), "MimeType", this.MimeType);
			this.t(reader, Ne(pathFormat.b(), "/EncryptionMethod"), "Algorithm", this.EncryptionAlgorithm);
			if (isKey)
			{
				this.t(reader, Ne(pathFormat.b(), "/EncryptionMethod/DigestMethod"), "Algorithm", this.DigestAlgorithm);
				this.t(reader, Ne(pathFormat.b(), "/EncryptionMethod/MGF"), "Algorithm", this.MaskGenAlgorithm);
				this.E(reader, Ne(pathFormat.b(), "/EncryptionMethod/OAEPparams"), this.OaepParams);
			}
			// KeyInfo is parsed with no context and no certificate, so only its text fields are
			// filled here and no certificate is loaded.
			this.KeyInfo.ParseKeyInfo(null, reader, xml, Ne(pathFormat.b(), ""), null, false);
			this.E(reader, Ne(pathFormat.b(), "/CipherData/CipherValue"), this.CipherValue);
			// Only keys that have at least one DataReference go on to fill DataReferences.
			if (!isKey || !reader.qh("/EncryptedKey/ReferenceList/DataReference"))
				return;
			reader.qR("/EncryptedKey/ReferenceList");
			int count = reader.nA();
			for (int index = 0; index < count; ++index)
			{
				TextBuilder2 reference = new TextBuilder2();
				// References are read by one-based position under ReferenceList, so the first is
				// index + 1 = 1, and empty URIs are skipped.
				this.t(reader, Nm("/EncryptedKey/ReferenceList/[{0}]", index + 1), "URI", reference);
				if (reference.S() > 0)
				{
					// FindEncryptedKey searches the stored entries with an EncryptionId, so a '#'
					// at position 0 is handled by Z(1) before the entry is stored.
					if (reference.RB(0) == '#')
						reference.Z(1);
					this.DataReferences.F(reference.b());
				}
			}
		}

		public object Clone()
		{
			// The clone gets its own TextBuilder2 instances, filled from this item's values, and
			// KeyInfo's text fields and CertificateLoaded are copied one by one.
			EncryptedItem clone = new EncryptedItem();
			clone.EncryptionId.V(this.EncryptionId.b());
			clone.EncryptionAlgorithm.V(this.EncryptionAlgorithm.b());
			clone.DigestAlgorithm.V(this.DigestAlgorithm.b());
			clone.MaskGenAlgorithm.V(this.MaskGenAlgorithm.b());
			clone.OaepParams.V(this.OaepParams.b());
			clone.EncryptionType.V(this.EncryptionType.b());
			clone.MimeType.V(this.MimeType.b());
			clone.CipherValue.V(this.CipherValue.b());
			for (int index = 0; index < this.DataReferences.X(); ++index)
				clone.DataReferences.F(this.DataReferences.c(index));
			clone.ExtraData.V(this.ExtraData.b());
			clone.IsKey = this.IsKey;
			clone.KeyInfo.KeyInfoId.V(this.KeyInfo.KeyInfoId.b());
			clone.KeyInfo.KeyName.V(this.KeyInfo.KeyName.b());
			clone.KeyInfo.KeyValue.V(this.KeyInfo.KeyValue.b());
			clone.KeyInfo.X509Data.V(this.KeyInfo.X509Data.b());
			clone.KeyInfo.RetrievalType.V(this.KeyInfo.RetrievalType.b());
			clone.KeyInfo.RetrievalUri.V(this.KeyInfo.RetrievalUri.b());
			clone.KeyInfo.TransformAlgorithms.V(this.KeyInfo.TransformAlgorithms.b());
			clone.KeyInfo.CachedKeyInfo.V(this.KeyInfo.CachedKeyInfo.b());
			clone.KeyInfo.CustomContent.V(this.KeyInfo.CustomContent.b());
			clone.KeyInfo.CertificateLoaded = this.KeyInfo.CertificateLoaded;
			object result = clone;
			return result;
		}
	}
}
