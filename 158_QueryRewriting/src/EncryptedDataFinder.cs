/*
 * Scans the XML event stream and captures the full markup of every EncryptedData and EncryptedKey
 * element as strings. FindEncryptedElements clears its own state and the caller's lists, runs
 * ProcessInputs between Ox calls with 0 and 100, then copies the captured strings into the
 * caller's lists and logs them. HandleEvent appends each event's text to the buffer of the element
 * it belongs to and stores a buffer when that element's end tag arrives. An EncryptedKey nested
 * inside EncryptedData is written into both buffers.
 */
namespace QueryRewriting
{
	/// <summary>
	///	The EncryptedDataFinder class.
	/// </summary>
	/// ----------------------------------------------------------------------------------
	internal sealed class EncryptedDataFinder : XmlNamespaceFilter
	{
		private bool inEncryptedData;
		private bool inEncryptedKey;
		private StringList encryptedDataList = new StringList();
		private StringList encryptedKeyList = new StringList();
		private TextBuffer currentData = new TextBuffer();
		private TextBuffer currentKey = new TextBuffer();
		
		public EncryptedDataFinder() : base(null, new object())
		{
		}
		
		public void FindEncryptedElements(StringList dataElements, StringList keyElements)
		{
			((ProcessorBase)this).W("Finding all <EncryptedData> and <EncryptedKey> elements.");
			this.currentData.v();
			this.currentKey.v();
			
			this.encryptedDataList.B();
			this.encryptedKeyList.B();
			this.inEncryptedData = false;
			this.inEncryptedKey = false;
			
			dataElements.B();
			keyElements.B();
			
			Ox(0, 0);
			this.ProcessInputs();
			Ox(100, 0);
			
			((ProcessorBase)this).W(((ProcessorBase)this).OE("Found {0} <EncryptedData> elements.", this.encryptedDataList.k()));
			
			for (int index = 0; index < this.encryptedDataList.k(); index++)
			{
				dataElements.j(this.encryptedDataList.E(index));
				((ProcessorBase)this).W(((ProcessorBase)this).OE("Encrypted Data {0}:", index));
				((ProcessorBase)this).W(this.encryptedDataList.E(index));
			}
			
			((ProcessorBase)this).W(((ProcessorBase)this).OE("Found {0} <EncryptedKey> elements.", this.encryptedKeyList.k()));
			
			for (int index = 0; index < this.encryptedKeyList.k(); index++)
			{
				keyElements.j(this.encryptedKeyList.E(index));
				((ProcessorBase)this).W(((ProcessorBase)this).OE("Encrypted Key {0}:", index));
				((ProcessorBase)this).W(this.encryptedKeyList.E(index));
			}
			
			((ProcessorBase)this).W("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
		}
		
		protected internal override void HandleEvent(int eventType, string text, string name, string path, string value)
		{
			this.OM(StringHelper.qI(text).Length, 0);
			
			bool check = eventType == 2;
			if (check)
			{
				// The end tag completes currentData, which is then stored and cleared. Returning
				// here keeps the same text from being appended again below.
				check = !this.IsPathMatch(path, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedData = false;
					this.currentData.B(text);
					this.encryptedDataList.j(this.currentData.L());
					this.currentData.v();
					return;
				}
				
				check = !this.IsPathMatch(path, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				if (!check)
				{
					this.inEncryptedKey = false;
					this.currentKey.B(text);
					this.encryptedKeyList.j(this.currentKey.L());
					this.currentKey.v();
					
					// The end tag of a nested EncryptedKey is also part of the enclosing
					// EncryptedData markup.
					check = !this.inEncryptedData;
					if (!check)
					{
						this.currentData.B(text);
					}
					return;
				}
			}
			
			check = eventType == 1;
			if (check)
			{
				bool isData = this.IsPathMatch(path, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
				bool isKey = this.IsPathMatch(path, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
				
				check = !isData;
				if (!check)
				{
					this.inEncryptedData = true;
					this.currentData.B(text);
				}
				
				check = !isKey;
				if (!check)
				{
					this.inEncryptedKey = true;
					this.currentKey.B(text);
					
					check = !this.inEncryptedData;
					if (!check)
					{
						this.currentData.B(text);
					}
				}
				
				// The start tags of these two elements were already appended above, so return now
				// to avoid adding them twice.
				check = !isData && !isKey;
				if (!check)
				{
					return;
				}
			}
			
			XmlElementFrame frame = this.GetInputXml();
			string framePath = frame == null ? "" : frame.u();
			
			// Text inside the data's own CipherValue is left out of currentData, so stored
			// EncryptedData strings lack that text. Text inside a nested key is kept, because
			// inEncryptedKey makes this false.
			bool isCipherText = this.inEncryptedData && !this.inEncryptedKey && eventType == 0 && this.IsPathMatch(framePath, "CipherValue", "http://www.w3.org/2001/04/xmlenc#");
			
			check = !this.inEncryptedData ? true : isCipherText;
			if (!check)
			{
				this.currentData.B(text);
			}
			
			check = !this.inEncryptedKey;
			if (!check)
			{
				this.currentKey.B(text);
			}
		}
	} // class EncryptedDataFinder
} // namespace QueryRewriting
