/*
 * Passes a wrapped stream's data through unchanged while hashing it, starting with a block of
 * headers that readers receive first and that is hashed along with the body. The buffer starts
 * filled with the headers, and each refill reads the next block from the source and adds it to the
 * digest. The first refill that finds no data finalizes the digest once. When MDN parameters were
 * set, that refill also writes a small XML file holding the MIC line, the MDN options and any
 * custom data. GetDigest and BuildMicHeader only have results once the source is exhausted.
 */
using DataProvider;
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
    internal sealed class MicHashingStream: StreamWrapper
    {
        /// <summary>
        /// position is the next byte to hand out and length is the end of valid bytes in the
        /// buffer; length drops to 0 or below at the end of data.
        /// </summary>
        private int position;
        private int micAlgorithm = 0;
        private int length = 0;
        private bool finished = false;
        /// <summary>
        /// The encoded headers are copied into this buffer whole, so they must fit in its 65536
        /// bytes.
        /// </summary>
        private byte[] buffer = new byte[65536];
        /// <summary>
        /// Null until Finish runs, and stays null when micAlgorithm selects no digest.
        /// </summary>
        private byte[] digest = null;
        private String mdnDirectory = "";
        private String mdnOptions = "";
        private String mdnFileName = "";
        private String customData = "";
        private StreamWrapper source = null;
        private Digest hash = null;

        public MicHashingStream(StreamWrapper source, String headers, int micAlgorithm)
        {
            this.source = source;
            this.micAlgorithm = micAlgorithm;
            InitDigest();
            // Non-empty headers are made to end with a blank line: "A: b" gets CRLF CRLF, "A:
            // b\r\n" gets one more CRLF, and text already ending in CRLF CRLF is left alone.
            if (!(headers.Length <= 0 || headers.EndsWith("\r\n\r\n", StringComparison.Ordinal)))
            {
                if (headers.EndsWith("\r\n", StringComparison.Ordinal))
                {
                    headers += "\r\n";
                }
                else
                {
                    headers += "\r\n\r\n";
                }
            }
            byte[] headerBytes = StringHelper.rZ(headers);
            // The headers count toward the MIC and are also the first bytes readers receive.
            UpdateDigest(headerBytes);
            IoUtil.CopyRange(headerBytes, 0, buffer, 0, headerBytes.Length);
            this.length = headerBytes.Length;
        }

        /// <summary>
        /// These values are read only once, in Finish, so they must be set before the source runs
        /// out.
        /// </summary>
        public void SetMdnParameters(String directory, String options, String fileName, String data)
        {
            mdnDirectory = directory;
            mdnOptions = options;
            mdnFileName = fileName;
            customData = data;
        }

        public byte[] GetDigest()
        {
            // Returns the field itself, which is null before the end of data.
            byte[] result = digest;
            return result;
        }

        public byte[] GetDigestCopy()
        {
            var copy = digest == null ? null : StringHelper.s(digest, false);
            return copy;
        }

        public override int ReadNextByte()
        {
            int result;
            if (position >= this.length)
            {
                FillBuffer();
            }
            // If the refill hit the end, length is 0 or negative and -1 is returned; Finish has
            // already run by then.
            if (this.length <= 0)
            {
                result = (-1);
            }
            else
            {
                byte[] data = buffer;
                int current;
                position = (current = position) + 1;
                result = data[current] & 255;
            }
            return result;
        }

        public override int ReadBuffer(byte[] target)
        {
            int read = ReadInto(target, 0, target.Length);
            return read;
        }

        public override int ReadInto(byte[] target, int offset, int count)
        {
            // The first byte is read on its own so that an immediate end gives -1, while a later
            // end only shortens the count, e.g. asking for 10 bytes with 3 left returns 3.
            int first = ReadNextByte();
            int result;
            if (first == (-1))
            {
                result = (-1);
            }
            else
            {
                target[offset] = (byte) first;
                int read = 1;
                while (read < count)
                {
                    if (position >= this.length)
                    {
                        FillBuffer();
                    }
                    if (this.length <= 0)
                    {
                        break;
                    }
                    int chunk = System.Math.Min(count - read, this.length - position);
                    SystemUtils.CopyBytes(buffer, position, target, offset + read, chunk);
                    read += chunk;
                    position += chunk;
                }
                result = read;
            }
            return result;
        }

        public override int RemainingLength()
        {
            // Bytes still in the buffer are not included; only the source's figure is returned.
            int remaining = source.RemainingLength();
            return remaining;
        }

        public override void CloseStream()
        {
            source.CloseStream();
        }

        private void FillBuffer()
        {
            // Each block is hashed as it is read, so the digest keeps pace with what readers have
            // received.
            this.length = source.ReadInto(buffer, 0, buffer.Length);
            position = 0;
            if (this.length <= 0)
            {
                Finish();
            }
            else
            {
                this.UpdateDigest(buffer, 0, this.length);
            }
        }

        private void InitDigest()
        {
            try
            {
                // Codes map to digests as 1 sha1, 2 md5 (only when legacy hashes are allowed), 3
                // sha-224, 4 sha-256, 5 sha-384 and 6 sha-512; any other code leaves hash null,
                // and data then passes through with no digest.
                if (micAlgorithm == 2 && ProtocolConstants.AllowLegacyHash)
                {
                    hash = new Digest("md5");
                }
                if (micAlgorithm == 1)
                {
                    hash = new Digest("sha1");
                }
                if (micAlgorithm == 4)
                {
                    hash = new Digest("sha-256");
                }
                if (micAlgorithm == 5)
                {
                    hash = new Digest("sha-384");
                }
                if (micAlgorithm == 6)
                {
                    hash = new Digest("sha-512");
                }
                if (micAlgorithm == 3)
                {
                    hash = new Digest("sha-224");
                }
                if (hash != null)
                {
                    hash.g();
                }
            }
            catch (System.Exception ex)
            {
                // Digest setup failures become error 10220, carrying the inner message.
                throw new CryptoException(10220, "Unknown crypto error: " + CryptoException.A(ex));
            }
        }

        private void UpdateDigest(byte[] data)
        {
            if (hash != null)
            {
                hash.p(data);
            }
        }

        private void UpdateDigest(byte[] data, int offset, int count)
        {
            if (hash != null)
            {
                hash.U(data, offset, count);
            }
        }

        private void Finish()
        {
            // The finished flag makes this run once, even though every refill at the end of data
            // calls it.
            if (!finished)
            {
                finished = true;
                if (hash != null)
                {
                    digest = hash.j();
                }
                // The MDN file is written only when a directory was set; an empty directory skips
                // it.
                if (!mdnDirectory.Equals(""))
                {
                    var builder = new TextBuilder2();
                    builder.byu("<AsyncMDNVerificationData>\n");
                    builder.byu("<OriginalContentMIC>" + BuildMicHeader() + "</OriginalContentMIC>\n");
                    builder.byu("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n");
                    if (!StringHelper.yC(customData))
                    {
                        builder.byu("<CustomData>" + customData + "</CustomData>\n");
                    }
                    builder.byu("</AsyncMDNVerificationData>\n");
                    FileHandle file = new FileHandle(mdnDirectory, mdnFileName);
                    byte[] data = StringHelper.rZ(builder.d());
                    FileWriteStream writer = null;
                    try
                    {
                        writer = new FileWriteStream(file);
                        writer.WriteRange(data, 0, data.Length);
                    }
                    catch (System.IO.IOException ex)
                    {
                        // Write errors become 10614, while errors on closing are swallowed in the
                        // finally block.
                        throw new CryptoException(ex,10614,CryptoException.A(ex));
                    }
                    finally
                    {
                        try
                        {
                            if (writer != null)
                            {
                                writer.CloseStream();
                            }
                        }
                        catch (System.IO.IOException)
                        {
                        }
                    }
                }
            }
        }

        public String BuildMicHeader()
        {
            // The result is the encoded digest followed by ", ", the algorithm name and CRLF, e.g.
            // "<digest text>, sha-256\r\n"; it is empty while there is no digest, which includes
            // code 2 when legacy hashes are disallowed.
            string header = "";
            if (digest != null)
            {
                header += StringHelper.rf(this.GetDigestCopy());
                if (micAlgorithm == 2)
                {
                    header += ", md5\r\n";
                }
                else
                {
                    if (micAlgorithm == 1)
                    {
                        header += ", sha1\r\n";
                    }
                    else
                    {
                        if (micAlgorithm == 4)
                        {
                            header += ", sha-256\r\n";
                        }
                        else
                        {
                            if (micAlgorithm == 5)
                            {
                                header += ", sha-384\r\n";
                            }
                            else
                            {
                                if (micAlgorithm == 6)
                                {
                                    header += ", sha-512\r\n";
                                }
                                else
                                {
                                    if (micAlgorithm == 3)
                                    {
                                        header += ", sha-224\r\n";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            string result = header;
            return result;
        }
    }
}
