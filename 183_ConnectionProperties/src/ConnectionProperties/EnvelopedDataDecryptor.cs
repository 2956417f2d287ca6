/*
 * Reads an enveloped CMS message far enough to report who it is encrypted for. DecryptContent
 * reads the input in 4096-byte blocks and strips PEM armor through PemBlockReader, or tests the
 * first block for plain Base-64. It decodes the block if needed and feeds the bytes to ParseChunk,
 * which keeps any unparsed tail in pending for the next block. Once the parsed structure reaches
 * its recipient list, ReadRecipientInfos hands each recipient's issuer name, serial number,
 * encrypted key and algorithm to the host's Wd method, and reading stops.
 */
using System;
using System.Data;
using System.Collections;
using ConnectionProperties;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    internal sealed class EnvelopedDataDecryptor
    {
        private IMimeContext host = null;
        private Pkcs7ContentInfo contentInfo = null;
        /// <summary>
        /// Bytes that contentInfo.hW has not yet consumed; they are placed in front of the next
        /// block.
        /// </summary>
        private byte[] pending = new byte[0];
        /// <summary>
        /// Maps attribute OIDs to the short names used in the issuer string; OIDs not listed appear
        /// as their dotted number.
        /// </summary>
        protected internal System.Collections.Hashtable oidNames = new System.Collections.Hashtable();
        private PemBlockReader pemReader = new PemBlockReader();
        /// <summary>
        /// When true, ReadRecipientInfos reports the algorithm value as found instead of passing it
        /// through SmimeProcessor.MapCipherName; it does not change the issuer text.
        /// </summary>
        private bool useRawIssuer = false;

        internal EnvelopedDataDecryptor(IMimeContext host)
        {
            this.host = host;
            this.contentInfo = new Pkcs7ContentInfo();
            SystemUtil.SyncSet(this.oidNames, "1.2.840.113549.1.9.1", "E");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.3", "CN");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.6", "C");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.7", "L");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.8", "S");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.9", "STREET");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.10", "O");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.11", "OU");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.12", "T");
            SystemUtil.SyncSet(this.oidNames, "2.5.4.17", "PostalCode");
        }
        
        public void SetUseRawIssuer(bool value)
        {
            this.useRawIssuer = value;
        }
        
        public void DecryptContent(string name, BodyStream input)
        {
            Base64Decoder decoder = null;
            // The encoding is settled once: either the PEM reader matches its begin marker, or the
            // first block goes to LooksLikeText.
            bool detectEncoding = true;
            int count = 0;
            int offset = 0;
            byte[] readBuffer = new byte[4096];
            byte[] buffer = readBuffer;

            try
            {
                while ((count = input.Read(readBuffer)) > 0)
                {
                    buffer = readBuffer;
                    offset = 0;
                    if (this.pemReader.Feed(buffer, 0, count))
                    {
                        // From here on, buffer points at the PEM reader's data; input still
                        // reads into readBuffer.
                        buffer = this.pemReader.GetData();
                        offset = this.pemReader.GetOffset();
                        count = this.pemReader.GetLength();
                        // The decoder is created at most once because it keeps a partial Base-64
                        // group between blocks; replacing it would lose bytes.
                        if (decoder == null && this.pemReader.IsComplete())
                        {
                            detectEncoding = false;
                            decoder = new Base64Decoder();
                        }
                    }
                    if (detectEncoding)
                    {
                        if (SmimeProcessor.LooksLikeText(buffer, offset, count))
                        {
                            decoder = new Base64Decoder();
                        }
                        detectEncoding = false;
                    }
                    if (decoder != null)
                    {
                        buffer = decoder.Decode(buffer, offset, count);
                        count = buffer.Length;
                    }
                    this.ParseChunk(buffer, 0, count);
                    // Stops as soon as the envelope's X.glm flag is set, so the rest of the input
                    // is not read.
                    if (this.contentInfo.W.X is lOw && ((lOw)this.contentInfo.W.X).X.glm)
                    {
                        this.ReadRecipientInfos();
                        break;
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // Only I/O errors are wrapped here; the luZ thrown by ReadRecipientInfos passes
                // through unchanged.
                throw new PgpException(e);
            }
        }
        
        private void ReadRecipientInfos()
        {
            try
            {
                lOw envelope = (lOw)this.contentInfo.W.X;
                // Only the PKCS #7 data content type is accepted as the encrypted content.
                if (!envelope.o.G.o.Equals("1.2.840.113549.1.7.1"))
                {
                    throw new PgpException(10193, "Unrecognized encrypted content type.");
                }
                if (envelope.X.U() == 0)
                {
                    throw new PgpException(10192, "No RecipientInfos specified!");
                }

                for (int i2 = 0; i2 < envelope.X.U(); i2++)
                {
                    byte[] encryptedKey = ((lOg)envelope.X.g(i2)).B.l;
                    byte[] serialNumber = ((lOg)envelope.X.g(i2)).U.U.l;
                    // The serial number and the encrypted key both go to the host as upper-case
                    // text, converted with the invariant culture so the result does not depend on
                    // the current locale.
                    string serialHex = StringUtil.ni(serialNumber).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
                    ObjectList rdns = ((lOg)envelope.X.g(i2)).U.B.M.W;
                    string issuer = "";
                    // Distinguished Name
                    for (int i = 0; i < rdns.Count; i++)
                    {
                        RdnAsn rdn = (RdnAsn)rdns[i];
                        ObjectList attributes = rdn.W;
                        for (int i1 = 0; i1 < attributes.Count; i1++)
                        {
                            AttributeAsn attribute = (AttributeAsn)attributes[i1];
                            string oid = attribute.j.o;
                            string value = "";
                            // ASN.1 tag 30 (BMPString) is decoded as UTF-16BE and tag 12
                            // (UTF8String) with StringUtil.ny; any other tag goes through
                            // StringUtil.nR.
                            if (attribute.B.X == 30)
                            {
                                value = StringUtil.Dn(attribute.B.l, "UTF-16BE");
                            }
                            else if (attribute.B.X == 12)
                            {
                                value = StringUtil.ny(attribute.B.l);
                            }
                            else
                            {
                                value = StringUtil.nR(attribute.B.l);
                            }
                            if (SystemUtil.SyncGet(this.oidNames, oid) != null)
                            {
                                oid = (string)SystemUtil.SyncGet(this.oidNames, oid);
                            }
                            // Each attribute is placed in front of what is already built and
                            // joined by CR LF, so the string lists attributes in reverse order.
                            // Example: C=AA followed by CN=b yields CN=b, CR LF, C=AA.
                            issuer = oid + "=" + value + ((issuer.Length <= 0) ? issuer : "\r\n" + issuer);
                        }
                    }

                    string algorithm;
                    if (useRawIssuer)
                    {
                        algorithm = envelope.o.l.n.o;
                    } 
                    else
                    {
                        Asn1Collection parameters = envelope.o.l.c;
                        int keyLength = 0;
                        // The key length stays 0 unless the parameters report v() as true and are
                        // of type lap.
                        if ((parameters.v()) && parameters is lap)
                        {
                            keyLength = ((lap)parameters).M();
                        }
                        algorithm = SmimeProcessor.MapCipherName(envelope.o.l.n.o, keyLength);
                    }

                    this.host.Wd(issuer, serialHex, StringUtil.ni(encryptedKey).ToUpper(System.Globalization.CultureInfo.InvariantCulture), algorithm);
                }
            }
            catch (Exception exception)
            {
                // Any failure, including the two checks above, becomes a luZ with code 10192; a
                // PgpException also adds its own code to the message.
                string message = "Unable to decrypt message: get recipient info - " + PgpException.c(exception);
                if (exception is PgpException)
                {
                    message = string.Concat(new object[]
					{
						message,
						" (Code ",
						((PgpException)exception).w(),
						")"
					});
                }
                throw new luZ(10192, message);
            }
        }

        private int ParseChunk(byte[] input, int start, int count)
        {
            // Example: 3 pending bytes plus a 10-byte block give 13 bytes; if hW consumes 8, the
            // last 5 become the new pending array.
            byte[] data = new byte[this.pending.Length + count];
            Array.Copy(this.pending, 0, data, 0, this.pending.Length);
            Array.Copy(input, start, data, this.pending.Length, count);
            int consumed = this.contentInfo.hW(data, 0);
            this.pending = new byte[data.Length - consumed];
            Array.Copy(data, consumed, this.pending, 0, data.Length - consumed);
            return consumed;
        }
    }
}
