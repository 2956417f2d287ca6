/*
 * Collects, during one parse, the markup of every EncryptedData and EncryptedKey element so that
 * each can later be parsed on its own. OnEncryptedElement appends each event's text to the builder
 * of the element it lies in, and an end tag moves the finished string into a list.
 * FindEncryptedElements runs the parse, then copies both lists into the caller's lists and logs
 * each entry.
 */
namespace QueryRewriting
{
	internal sealed class EncryptedElementFinder : XmlProcessorBase
	{
		private bool insideEncryptedData;
		private bool insideEncryptedKey;
		private StringList3 encryptedDataElements = new StringList3();
		private StringList3 encryptedKeyElements = new StringList3();
		private TextBuilder2 currentEncryptedData = new TextBuilder2();
		private TextBuilder2 currentEncryptedKey = new TextBuilder2();

		public EncryptedElementFinder()
			: base(null, new object())
		{
		}

		public void FindEncryptedElements(StringList3 encryptedData, StringList3 encryptedKeys)
		{
			this.l("Finding all <EncryptedData> and <EncryptedKey> elements.");
			this.currentEncryptedData.c();
			this.currentEncryptedKey.c();
			this.encryptedDataElements.t();
			this.encryptedKeyElements.t();
			this.insideEncryptedData = false;
			this.insideEncryptedKey = false;
			encryptedData.t();
			encryptedKeys.t();
			this.Nt(0, 0);
			((XmlParser)this).G();
			this.Nt(100, 0);
			this.l(Nm("Found {0} <EncryptedData> elements.", this.encryptedDataElements.X()));
			// Each list keeps the order in which end tags closed its elements.
			for (int index = 0; index < this.encryptedDataElements.X(); ++index)
			{
				encryptedData.F(this.encryptedDataElements.c(index));
				this.l(Nm("Encrypted Data {0}:", index));
				this.l(this.encryptedDataElements.c(index));
			}
			this.l(Nm("Found {0} <EncryptedKey> elements.", this.encryptedKeyElements.X()));
			for (int index = 0; index < this.encryptedKeyElements.X(); ++index)
			{
				encryptedKeys.F(this.encryptedKeyElements.c(index));
				this.l(Nm("Encrypted Key {0}:", index));
				this.l(this.encryptedKeyElements.c(index));
			}
			this.l("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
		}

		protected internal override void OnEncryptedElement(int eventType, string text, string prefix, string localName, string namespaceUri)
		{
			this.NY(StringHelper2.aY(text).Length, 0);
			if (eventType == 2)
			{
				if (this.k(localName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#"))
				{
					this.insideEncryptedData = false;
					this.currentEncryptedData.R(text);
					this.encryptedDataElements.F(this.currentEncryptedData.b());
					this.currentEncryptedData.c();
					return;
				}
				if (this.k(localName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#"))
				{
					this.insideEncryptedKey = false;
					this.currentEncryptedKey.R(text);
					this.encryptedKeyElements.F(this.currentEncryptedKey.b());
					this.currentEncryptedKey.c();
					// A nested EncryptedKey's end tag is also written into the enclosing
					// EncryptedData's text, so the stored EncryptedData keeps its inner key
					// markup.
					if (this.insideEncryptedData)
						this.currentEncryptedData.R(text);
					return;
				}
			}
			if (eventType == 1)
			{
				bool isEncryptedData = this.k(localName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				bool isEncryptedKey = this.k(localName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if (isEncryptedData)
				{
					this.insideEncryptedData = true;
					this.currentEncryptedData.R(text);
				}
				if (isEncryptedKey)
				{
					this.insideEncryptedKey = true;
					this.currentEncryptedKey.R(text);
					// The same holds for a nested key's start tag, which goes into both builders.
					if (this.insideEncryptedData)
						this.currentEncryptedData.R(text);
				}
				if (isEncryptedData || isEncryptedKey)
					return;
			}
			XmlCurrentNode currentNode = this.G();
			// The text of the data's own CipherValue is left out of the stored EncryptedData
			// string. Text under a nested EncryptedKey, its CipherValue included, is kept in both
			// builders.
			bool isCipherValueText = this.insideEncryptedData && !this.insideEncryptedKey && (eventType == 0 && this.k(currentNode != null ? currentNode.F() : "", "CipherValue", "http://www.w3.org/2001/04/xmlenc#"));
			if (this.insideEncryptedData && !isCipherValueText)
				this.currentEncryptedData.R(text);
			if (this.insideEncryptedKey)
				this.currentEncryptedKey.R(text);
		}
	}
}
