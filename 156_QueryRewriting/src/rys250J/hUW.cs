/*
 * Decrypts xmlenc content during a pass over the document, using EncryptedData and EncryptedKey
 * records (hUV items) prepared beforehand and passed to q. q stores the handler, the lists, the
 * symmetric key and the certificate, resets the indexes and flags, and runs j(). The uv override
 * tracks whether events are inside an EncryptedKey, an EncryptedData or that data's CipherValue.
 * An EncryptedData start tag sets up the hUY decryptor, CipherValue text is fed to it, and the end
 * tag finishes it. Events inside either element are not passed on; all others go to base.uv.
 * Decrypted text comes back through mo, which forwards it to the handler.
 */
namespace rys250J
{
    /// <summary>
    /// The EnDecryptor class, used to decrypt XML encrypted data and encrypted key.
    /// </summary>
    internal sealed class hUW : hjm
    {
        /// <summary>
        /// Receives the algorithm, key name, element details and decrypted output; nDa also resets
        /// it.
        /// </summary>
        private hUj handler;

        private eLF encryptedDatas;

        private eLF encryptedKeys;

        private XYZ symmetricKey;

        private eLA certificate;

        /// <summary>
        /// Position of the last record returned by the sequential fallback in FindEncryptedData; -1
        /// means the first fallback returns entry 0.
        /// </summary>
        private int dataIndex;

        private int keyIndex;

        private bool inEncryptedKey;

        private bool inEncryptedData;

        private bool inCipherValue;

        private hUY decryptor = new hUY();

        private hXc decryptedXml = new hXc();

        /// <summary>
        /// The EnDecryptor constructor.
        /// </summary>
        public hUW() : base(null, new object())
        {
        }

        /// <summary>
        /// Start decrypting XML encrypted data and encrypted key you passed in.
        /// </summary>
        public void q(hUj handler, eLF datas, eLF keys, XYZ key, eLA cert)
        {
            this.handler = handler;
            encryptedDatas = datas;
            encryptedKeys = keys;
            symmetricKey = key;
            certificate = cert;
            // Both indexes start at -1 so each run begins matching from the first record.
            dataIndex = -1;
            keyIndex = -1;
            inEncryptedKey = false;
            inEncryptedData = false;
            inCipherValue = false;
            decryptedXml.c();
            ((hjW)this).e("Starting to decrypt EncryptedData content.");
            j();
            ((hjW)this).e("EncryptedData content decrypted.");
            LogDecryptedXml();
        }

        private void LogDecryptedXml()
        {
            z("Decrypted XML:");
            z(decryptedXml.V());
            // decryptedXml is cleared after logging so the next run starts empty.
            decryptedXml.c();

        }

        /// <summary>
        /// The SAX parser callback when new tag start or a tag finished.
        /// </summary>
        /// <remarks>
        /// Used to recognize encrypted key and encrypted data.
        /// </remarks>
        protected internal override void uv(int eventType, string text, string prefix, string tagName, 
		string namespaceUri)
        {
            bool insideEncrypted = false;
            bool skip = !(eventType == 1);
            if (!skip)
            {
                skip = !b(tagName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedKey = true;
                }

                skip = !b(tagName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedData = true;
                    ((hjW)this).e("Found EncryptedData element start tag, starting to decrypt.");
                    StartDecrypt();
                }

                // Only a CipherValue under the EncryptedData and outside any EncryptedKey counts.
                // A key's CipherValue holds the wrapped key, which StartDecrypt already takes from
                // the prepared record.
                skip = !b(tagName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") || 
				!inEncryptedData || inEncryptedKey;
                if (!skip)
                {
                    inCipherValue = true;
                }
            }

            // Text events (type 0) that arrive while inCipherValue is set are the cipher text and
            // go to the decryptor piece by piece.
            skip = eventType != 0 || !inCipherValue;
            if (!skip)
            {
                DecryptContent(text);
            }

            // insideEncrypted is computed after the start-tag handling and before the end-tag
            // handling. As a result, the start and end tags of EncryptedData and EncryptedKey are
            // suppressed along with everything between them.
            skip = !inEncryptedKey && !inEncryptedData;
            if (!skip)
            {
                insideEncrypted = true;
            }

            skip = !(eventType == 2);
            if (!skip)
            {
                skip = !b(tagName, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedKey = false;
                }

                skip = !b(tagName, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
                if (!skip)
                {
                    inEncryptedData = false;
                    // FinishDecrypt flushes the decryptor's remaining bytes with the final flag
                    // set.
                    FinishDecrypt();
                    ((hjW)this).e("Found EncryptedData element end tag, decrypt succeeded.");
                }

                skip = !b(tagName, "CipherValue", "http://www.w3.org/2001/04/xmlenc#") || 
				!inEncryptedData || inEncryptedKey;
                if (!skip)
                {
                    inCipherValue = false;
                }
            }

            skip = insideEncrypted;
            if (!skip)
            {
                base.uv(eventType, text, prefix, tagName, namespaceUri);
            }
        }

        private void StartDecrypt()
        {
            hXc id = new hXc();
            // The record is chosen by the start tag's Id as returned by VD; with no Id,
            // FindEncryptedData takes the next record in order.
            id.c(VD("Id"));

            hUV data = FindEncryptedData(id.V());
            // The key is looked up by the chosen record's Id, not by the tag's Id.
            hUV key = FindEncryptedKey(data.Y.V());

            string algorithm = N(data.V.V());
            hXc digestMethod = new hXc();
            XYZ decryptedKey, cipherValue;
            bool useOaep;
            hSA rsa;
            hXc mgfAlgorithm, oaepParams, decodedParams;

            if (key != null)
            {
                q(key.e.V(), digestMethod);
            }

            ((hjW)this).e(WD("Algorithm: {0}", algorithm));
            ((hjW)this).e(WD("DigestMethod Algorithm: {0}", digestMethod.V()));

            handler.nvx(algorithm);

            // The key name given to the handler comes from the EncryptedKey's KeyInfo when there
            // is a key. Otherwise it comes from the EncryptedData's KeyInfo, and only when that
            // KeyName is non-empty.
            if (key != null)
            {
                handler.nvt(key.kkb.e.V());
            }
            else
            {
                if (data.kkb.e.q() > 0)
                {
                    handler.nvt(data.kkb.e.V());
                }
            }

            handler.tv(data.Y.V(), W(data.t.V()), data.u.V());

            // Without an EncryptedKey, the symmetric key passed to q is used directly; otherwise
            // the wrapped key is first decrypted with RSA using the certificate.
            if (key == null)
            {
                decryptor.F(this, symmetricKey, algorithm);
            }
            else
            {
                decryptedKey = new XYZ();
                cipherValue = new XYZ();
                useOaep = false;

                cipherValue.s(key.L.V());
                cipherValue.h();
                // OAEP is chosen when BD returns 0 for either OAEP URI; any other key algorithm
                // leaves it off.
                if (BD("http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p", key.V.V()) == 
				 0 || BD("http://www.w3.org/2009/xmlenc11#rsa-oaep", key.V.V()) == 0)
                {
                    ((hjW)this).e("Using OAEP.");
                    useOaep = true;
                }

                rsa = new hSA(null, new object());

                ((hjW)this).e("Starting to decrypt SymmetricKey using input Cert. "
				+ "Algorithm: RSA.");
                rsa.b(useOaep);

                if (useOaep)
                {
                    mgfAlgorithm = new hXc();
                    U(key.s.V(), mgfAlgorithm);

                    // An empty MGF result is replaced by the value U gives for an empty string.
                    if (mgfAlgorithm.q() == 0)
                    {
                        U("", mgfAlgorithm);
                    }

                    rsa.A(mgfAlgorithm.V());

                    // OAEPparams are set only when the key record has them, after hUZ.N has
                    // converted them into decodedParams.
                    if (key.c.q() > 0)
                    {
                        oaepParams = new hXc();
                        decodedParams = new hXc();
                        oaepParams.G(key.c.V());
                        oaepParams.ee();
                        hUZ.N(oaepParams.s(), oaepParams.q(), decodedParams);
                        rsa.i(decodedParams.V());
                    }
                }

                rsa.G(cipherValue.j());

                // When the key has no DigestMethod, SHA1 is passed to rsa.l.
                if (digestMethod.q() > 0)
                {
                    rsa.l(((hjW)this).X(digestMethod.V()));
                }
                else
                {
                    rsa.l(((hjW)this).X("SHA1"));
                }

                rsa.X(certificate);
                rsa.eg();
                decryptedKey.A(rsa.k());

                ((hjW)this).e("SymmetricKey decrypted.");

                // Passing this as the target makes hUY send the plaintext back through mo, and
                // from there to the handler.
                decryptor.F(this, decryptedKey, algorithm);
            }
        }

        private void FinishDecrypt()
        {
            decryptor.nDf();
        }

        private void DecryptContent(string content)
        {
            decryptor.nKK(content);
        }

        private hUV FindEncryptedData(string id)
        {
            hUV data;
            bool skip;
            for (int index = 0; index < encryptedDatas.Count; index++)
            {
                data = (hUV)encryptedDatas[index];
                // A record matches only when id is non-empty and BD reports it equal to the
                // record's Id. A match also moves dataIndex there, so later fallbacks continue
                // after it. Example: with records A, B and C, a tag with Id B sets dataIndex to 1,
                // and a following tag without an Id gets C.
                skip = V(id) <= 0 || BD(id, data.Y.V()) != 0;
                if (!skip)
                {
                    dataIndex = index;
                    return data;
                }
            }

            skip = dataIndex + 1 >= encryptedDatas.Count;
            if (!skip)
            {
                dataIndex++;
                return (hUV)encryptedDatas[dataIndex];
            }

            return null;
        }

        private hUV FindEncryptedKey(string dataId)
        {
            hUV key;
            // With an empty data Id, the next key in order is taken regardless of any
            // ReferenceList.
            bool skip = !(V(dataId) == 0);
            if (!skip)
            {
                skip = keyIndex + 1 >= encryptedKeys.Count;
                if (!skip)
                {
                    keyIndex++;
                    return (hUV)encryptedKeys[keyIndex];
                }

                return null;
            }

            // Otherwise the first key whose DataReference URIs (stored without a leading '#')
            // include dataId is returned, and keyIndex is left unchanged.
            for (int index = 0; index < encryptedKeys.Count; index++)
            {
                key = (hUV)encryptedKeys[index];
                skip = key.h.r(dataId) == -1;
                if (!skip)
                {
                    return key;
                }
            }

            return null;
        }

        ///<remarks>
        /// Internal use only, override to reset the output handler too.
        ///</remarks>
        protected internal override void nDa()
        {
            // The handler is reset after the base processor, so both start the next document from
            // a clean state.
            base.nDa();
            handler.nDa();
        }

        ///<remarks>
        /// Internal use only, override to output decrypted content.
        ///</remarks>
        protected internal override void mo(int position, string content)
        {
            // Decrypted text is kept for LogDecryptedXml only when W() is set and nDB() equals 3;
            // the handler receives it in every case.
            bool quiet = ((hjW)this).W() == null || !(((hjW)this).W().nDB() == 3);
            if (!quiet)
            {
                decryptedXml.G(content);
            }

            handler.mo(position, content);
        }
    }
}
