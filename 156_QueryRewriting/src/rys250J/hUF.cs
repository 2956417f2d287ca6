/*
 * Scans an XML document and collects the complete text of every xmlenc EncryptedData and
 * EncryptedKey element, stored in the order their end tags arrive. T resets all state, runs j(),
 * then copies the collected strings into the caller's two lists and logs each one. The overridden
 * uv takes each event and appends its text to one or both text buffers, depending on two flags
 * that record whether the current position is inside an EncryptedData or an EncryptedKey. A key
 * nested inside an EncryptedData is stored on its own and is also kept as part of the data's text.
 */
namespace rys250J
{
    /// <summary>
    /// EnDecryptorHelper class, used to help XmlEncDecryptor
    /// finding all <c>EncryptedData</c> and <c>EncryptedKey</c>
    /// element in a XML document and decrypt each of them.
    /// </summary>
    internal sealed class hUF : hjm
    {
        /// <summary>
        /// True between the start and end of an EncryptedData; it decides whether event text is
        /// added to encryptedDataXml.
        /// </summary>
        private bool inEncryptedData;

        private bool inEncryptedKey;

        private XWr encryptedDatas = new XWr();

        private XWr encryptedKeys = new XWr();

        /// <summary>
        /// Text of the element being collected; it is cleared after each end tag so the next
        /// element starts empty.
        /// </summary>
        private hXc encryptedDataXml = new hXc();

        private hXc encryptedKeyXml = new hXc();

        /// <summary>
        /// The EnDecryptorHelper constructor.
        /// </summary>
        public hUF() : base(null, new object())
        {
        }

        /// <summary>
        /// Find all <c>EncryptedKey</c> and <c>EncryptedData</c> elements
        /// and enqueue them in order of their appearance.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        public void T(XWr datas, XWr keys)
        {
            ((hjW)this).e("Finding all <EncryptedData> and <EncryptedKey> elements.");
            encryptedDataXml.c();
            encryptedKeyXml.c();
            encryptedDatas.G();
            encryptedKeys.G();
            // The flags are cleared too, so a pass that stopped partway cannot leave the next pass
            // thinking it is still inside an element.
            inEncryptedData = false;
            inEncryptedKey = false;
            datas.G();
            keys.G();
            WU(0, 0);
            j();
            WU(100, 0);
            ((hjW)this).e(WK("Found {0} <EncryptedData> elements.", encryptedDatas.l()));
            int index;
            // The caller's lists get the strings in the order their end tags were seen.
            for (index = 0; index < encryptedDatas.l(); index++)
            {
                datas.F(encryptedDatas.P(index));
                ((hjW)this).e(WK("Encrypted Data {0}:", index));
                ((hjW)this).e(encryptedDatas.P(index));
            }

            ((hjW)this).e(WK("Found {0} <EncryptedKey> elements.", encryptedKeys.l()));
            for (index = 0; index < encryptedKeys.l(); index++)
            {
                keys.F(encryptedKeys.P(index));
                ((hjW)this).e(WK("Encrypted Key {0}:", index));
                ((hjW)this).e(encryptedKeys.P(index));
            }

            ((hjW)this).e("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
        }

        /// <summary>
        /// Collect the XML text of the <c>EncryptedData</c> and
        /// <c>EncryptedKey</c> elements.
        /// </summary>
        /// <remarks>
        /// Internal use only.
        /// </remarks>
        protected internal override void uv(int eventType, string text, string prefix,
		string tagName, string namespaceUri)
        {
            this.Wr(XYn.nHC(text).Length, 0);
            bool isData, isKey;
            hSZ node;
            string nodeName;
            bool isCipherValueText;
            // End events (type 2) are handled first: the closing text completes the buffered
            // element, which is then stored and cleared.
            bool skip = !(eventType == 2);
            if (!skip)
            {
                skip = !b(tagName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedData = false;
                    encryptedDataXml.G(text);
                    encryptedDatas.F(encryptedDataXml.V());
                    encryptedDataXml.c();
                    return;
                }

                skip = !b(tagName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedKey = false;
                    encryptedKeyXml.G(text);
                    encryptedKeys.F(encryptedKeyXml.V());
                    encryptedKeyXml.c();
                    // A closing EncryptedKey tag inside an EncryptedData is also appended to the
                    // data text, so the stored EncryptedData keeps its nested key whole.
                    skip = !inEncryptedData;
                    if (!skip)
                    {
                        encryptedDataXml.G(text);
                    }

                    return;
                }
            }

            // Start events (type 1) set the flag and then append, so the opening tag is part of
            // the collected text; start tags of these two elements return here and do not reach
            // the general append below.
            skip = !(eventType == 1);
            if (!skip)
            {
                isData = b(tagName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");

                isKey = b(tagName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");

                skip = !isData;
                if (!skip)
                {
                    inEncryptedData = true;
                    encryptedDataXml.G(text);
                }

                skip = !isKey;
                if (!skip)
                {
                    inEncryptedKey = true;
                    encryptedKeyXml.G(text);
                    skip = !inEncryptedData;
                    if (!skip)
                    {
                        encryptedDataXml.G(text);
                    }
                }

                skip = !isData && !isKey;
                if (!skip)
                {
                    return;
                }
            }

            node = V();

            nodeName = node == null ? "" : node.V();

            // Text events (type 0) of the EncryptedData's own CipherValue are left out of the data
            // text. A nested key's CipherValue still goes into both buffers, because this test
            // requires inEncryptedKey to be false.
            isCipherValueText = inEncryptedData && !inEncryptedKey && eventType == 0 && b(nodeName, "CipherValue",
			"http://www.w3.org/2001/04/xmlenc#");
            skip = !inEncryptedData ? true : isCipherValueText;
            if (!skip)
            {
                encryptedDataXml.G(text);
            }

            // Every event inside an EncryptedKey is appended to the key text, including its
            // CipherValue.
            skip = !inEncryptedKey;
            if (!skip)
            {
                encryptedKeyXml.G(text);
            }
        }
    }
}
