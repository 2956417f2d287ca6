/*
 * Models one MIME attachment for the OASIS SOAP-with-Attachments security profile. It keeps header
 * values and up to three content buffers: content holds the decoded body, rawContent the
 * transfer-encoded body, and encryptedContent the input to decryption. s() fills content from
 * rawContent, and EncodeContent fills rawContent from encryptedContent or content. J hashes the
 * body, and the headers too under the complete-signature transform; B replaces content with the
 * decrypted result. C should run first, because every buffer is created from tempPath. EE releases
 * all buffers and the source stream.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace dds240O
{
    internal sealed class WHC : dOt
    {
        private WLk description = new WLk();

        private WLk disposition = new WLk();

        private WLk contentId = new WLk();

        private WLk location = new WLk();

        private WLk contentType = new WLk();

        private WLk name = new WLk();

        private WLk fileName = new WLk();

        private WLk encoding = new WLk();

        /// <summary>
        /// Value 2 makes BuildHeaders write "base64" and sends encode and decode through dsX. Any
        /// other value, including the initial -1, writes "binary" and copies bytes unchanged.
        /// </summary>
        private int transferEncoding = -1;

        private WLk digestAlgorithm = new WLk();

        private WLk transform = new WLk();

        private WLk encryptionType = new WLk();

        private bool flagged = false;

        /// <summary>
        /// Passed as the first argument to every WHV buffer created in this class; C sets it once.
        /// </summary>
        private WLk tempPath = new WLk();

        private WHV content = null;

        private WHV encryptedContent = null;

        private WHV rawContent = null;

        private dmg sourceStream = null;

        /// <summary>
        /// When false, Ej returns without touching sourceStream.
        /// </summary>
        private bool ownsSourceStream = true;

        private dmg outputStream = null;

        private bool option = false;

        private bool enabled = true;

        private bool loaded = false;

        private WLk storagePath = new WLk();

        /// <summary>
        /// Cached header block built by BuildHeaders, which rebuilds only when l() reports zero; P
        /// calls h on it so a changed content type is picked up.
        /// </summary>
        private WLk headerBytes = new WLk();

        private long length = 0L;

        private dmg extraStream = null;

        private WLk extra = new WLk();

        private bool initialized = false;

        /// <summary>
        /// Nothing in this class sets it to anything but true, so BuildDisposition always takes the
        /// quoted branch.
        /// </summary>
        private bool quoteParameters = true;

        /// <summary>
        /// The defaults give the content-signature transform (through E(0)),
        /// Attachment-Content-Only encryption and the sha256 digest name.
        /// </summary>
        public WHC()
        {
            E(0);
            encryptionType.J("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
            digestAlgorithm.J("sha256");
        }

        /// <summary>
        /// Only the first call has any effect; a later call with a different text is ignored. With
        /// a non-empty storagePath the content buffer is built from that path and then given
        /// tempPath through v; otherwise it is built under tempPath with an empty second argument.
        /// </summary>
        public void C(string text)
        {
            if (initialized)
            {
                return;
            }
            initialized = true;
            tempPath.J(text);
            if (storagePath.l() > 0)
            {
                content = new WHV(storagePath.ToString());
                content.v(tempPath.R());
            }
            else
            {
                content = new WHV(tempPath.R(), "");
            }
        }

        public void d(WLk wLk)
        {
            wLk.TG(description);
        }

        public void l(WLk wLk)
        {
            wLk.TG(disposition);
        }

        public void v(WLk wLk)
        {
            wLk.TG(location);
        }

        public void o(WLk wLk)
        {
            wLk.TG(contentId);
        }

        public void g(WLk wLk)
        {
            wLk.TG(contentType);
        }

        /// <summary>
        /// The header cache is reset here because the cached block contains the old Content-Type
        /// line.
        /// </summary>
        public void P(string text)
        {
            contentType.J(text);
            headerBytes.h();
        }

        /// <summary>
        /// Writes through GetRawContent(false), so no encoding from content runs before the bytes
        /// are added.
        /// </summary>
        public void d(byte[] array, int num, int num2)
        {
            WHV wHV = GetRawContent(false);
            wHV.a().DH(array, num, num2);
        }

        /// <summary>
        /// When IWz.Dg accepts the text, this reports a match without comparing. Otherwise both
        /// sides are wrapped in angle brackets if needed before IWz.ir compares them, so "a1"
        /// matches a stored "&lt;a1&gt;".
        /// </summary>
        public bool s(string text)
        {
            if (IWz.Dg(text))
            {
                return true;
            }
            string text2 = contentId.R();
            if (!text2.StartsWith("<", StringComparison.Ordinal))
            {
                text2 = "<" + text2 + ">";
            }
            if (!text.StartsWith("<", StringComparison.Ordinal))
            {
                text = "<" + text + ">";
            }
            return IWz.ir(text2, text);
        }

        /// <summary>
        /// Writes headers in a fixed order: Description, Disposition, ID, Location, Type, each
        /// followed by dgz.ewi and each skipped when empty. The order matters because J hashes
        /// these bytes under the complete-signature transform. Description and location first pass
        /// through dPH.w.
        /// </summary>
        public void T(WLk wLk)
        {
            WLk bol = new WLk();
            d(bol);
            bol.J(dPH.w(bol.R()));
            if (bol.l() > 0)
            {
                wLk.T("Content-Description: ");
                wLk.k(bol.x());
                wLk.k(dgz.ewi);
            }
            WLk bol2 = new WLk();
            l(bol2);
            if (bol2.l() > 0)
            {
                wLk.T("Content-Disposition: ");
                wLk.k(bol2.x());
                wLk.k(dgz.ewi);
            }
            WLk bol3 = new WLk();
            o(bol3);
            if (bol3.l() > 0)
            {
                // Brackets are added only when the value neither starts with "<" nor ends with
                // ">". So "a1" becomes "<a1>", while "<a1" and "a1>" stay as they are.
                if (!bol3.Tk("<") && !bol3.TT(">"))
                {
                    WLk wLk3 = new WLk();
                    wLk3.T("<");
                    wLk3.T(bol3.R());
                    wLk3.T(">");
                    bol3.TG(wLk3);
                }
                wLk.T("Content-ID: ");
                wLk.k(bol3.x());
                wLk.k(dgz.ewi);
            }
            WLk bol4 = new WLk();
            v(bol4);
            if (bol4.l() > 0)
            {
                bol4.J(dPH.w(bol4.R()));
                wLk.T("Content-Location: ");
                wLk.k(bol4.x());
                wLk.k(dgz.ewi);
            }
            WLk bol5 = new WLk();
            g(bol5);
            if (bol5.l() > 0)
            {
                wLk.T("Content-Type: ");
                wLk.k(bol5.x());
                wLk.k(dgz.ewi);
            }
        }

        public bool E()
        {
            return flagged;
        }

        public void F(bool bool0)
        {
            flagged = bool0;
        }

        public void i(string text)
        {
            digestAlgorithm.J(text);
        }

        public void a(string text)
        {
            transform.J(text);
        }

        public string m()
        {
            return transform.R();
        }

        /// <summary>
        /// 1 selects the complete-signature transform; 0 and every other value select the
        /// content-signature transform.
        /// </summary>
        public void E(int num)
        {
            int num2 = num;
            if (num2 != 0)
            {
                if (num2 == 1)
                {
                    transform.J("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
                }
                else
                {
                    transform.J("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
                }
            }
            else
            {
                transform.J("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
            }
        }

        public void Q(string text)
        {
            encryptionType.J(text);
        }

        /// <summary>
        /// Returns the stream to digest. When bool0 is set, a source stream exists and content.l()
        /// holds, content is first filled from the source. For text/xml or application/xml the body
        /// is parsed into iId and rewritten with exclusive XML canonicalization. With bool1 the
        /// canonical bytes go to the caller's wHV and content stays untouched; otherwise they
        /// replace content itself. Other types return content's stream unchanged.
        /// </summary>
        public dmg g(bool bool0, WHV wHV, IId iId, bool bool1)
        {
            dmg dmg = null;
            WHV wHV2 = a();
            if (bool0 && Y() != null && content.l())
            {
                LoadFromSource();
            }
            dmg = wHV2.v();
            wHV2.R();
            if (bv(contentType.R()))
            {
                WHX.T(dmg, iId);
                string canonical = WHX.v(iId.v(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
                if (bool1)
                {
                    wHV2.R();
                    wHV.l(IWz.Ji(canonical));
                    wHV.R();
                    dmg = wHV.v();
                }
                else
                {
                    wHV2.l(IWz.Ji(canonical));
                    wHV2.R();
                    dmg = wHV2.v();
                }
            }
            return dmg;
        }

        /// <summary>
        /// Returns false if creating the hashes or feeding the headers throws
        /// CryptographicException, or if hashing the streams throws anything. On success it writes
        /// the main digest into wLk, and the second one into wLk2 when that is non-null.
        /// </summary>
        public bool J(WLk wLk, bool bool0, WLk wLk2, bool bool1)
        {
            if (bool0)
            {
                BuildHeaders();
            }
            // Scratch buffer that g fills with canonical XML when bool1 is set.
            WHV wHV = new WHV(tempPath.R(), "");
            IId iId = new IId();
            dmg stream = g(bool0, wHV, iId, bool1);
            System.Security.Cryptography.HashAlgorithm hashAlgorithm = null;
            System.Security.Cryptography.HashAlgorithm hashAlgorithm2 = null;
            try
            {
                hashAlgorithm = ddq.a(digestAlgorithm.R());
                // A second hash exists only when g parsed XML into iId and iId.Y() is above zero;
                // it digests iId.i() instead of the body stream.
                if (iId.Y() > 0)
                {
                    hashAlgorithm2 = ddq.a(digestAlgorithm.R());
                }
                // Under the complete-signature transform, the header bytes and then Ozk.D are fed
                // to each hash before the body is hashed with ComputeHash.
                if (transform.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform"))
                {
                    WLk wLk3 = new WLk();
                    T(wLk3);
                    byte[] headerData = wLk3.x();
                    hashAlgorithm.TransformBlock(headerData, 0, headerData.Length, null, 0);
                    hashAlgorithm.TransformBlock(Ozk.D, 0, Ozk.D.Length, null, 0);
                    if (hashAlgorithm2 != null)
                    {
                        hashAlgorithm2.TransformBlock(headerData, 0, headerData.Length, null, 0);
                        hashAlgorithm2.TransformBlock(Ozk.D, 0, Ozk.D.Length, null, 0);
                    }
                }
            }
            catch (CryptographicException)
            {
                return false;
            }
            try
            {
                hashAlgorithm.ComputeHash(stream);
                if (hashAlgorithm2 != null)
                {
                    hashAlgorithm2.ComputeHash(iId.i());
                }
            }
            catch (Exception)
            {
                return false;
            }
            wLk.n(ddq.J(hashAlgorithm));
            if (hashAlgorithm2 != null && wLk2 != null)
            {
                wLk2.n(ddq.J(hashAlgorithm2));
            }
            return true;
        }

        /// <summary>
        /// Content-Location and Content-Description come from the header list by exact,
        /// case-sensitive name; any other header is ignored. If a name appears twice, the later
        /// value overwrites the earlier.
        /// </summary>
        public void U(dUy part)
        {
            contentType.J(part.Y());
            contentId.J(part.C());
            disposition.J(part.h());
            int i = 0;
            for (int count = part.n().Count; i < count; i++)
            {
                dqV header = (dqV)part.n()[i];
                if (header.Y().Equals("Content-Location"))
                {
                    location.J(header.d());
                }
                else if (header.Y().Equals("Content-Description"))
                {
                    description.J(header.d());
                }
            }
            encoding.J(part.P());
            transferEncoding = part.s();
            name.J(part.m());
            fileName.J(part.pHK());
        }

        public void J(WLk wLk)
        {
            wLk.TG(encoding);
        }

        /// <summary>
        /// Creates the content buffer lazily, so callers can use it even if C never ran.
        /// </summary>
        public WHV a()
        {
            if (content == null)
            {
                content = new WHV(tempPath.R(), "");
            }
            return content;
        }

        /// <summary>
        /// Parses the source stream through WHX.T and writes the resulting iId.i() into content.
        /// </summary>
        private void LoadFromSource()
        {
            IId iId = new IId();
            WHX.T(Y(), iId);
            content.l(iId.i());
        }

        private WHV GetEncryptedContent()
        {
            if (encryptedContent == null)
            {
                encryptedContent = new WHV(tempPath.R(), "");
            }
            return encryptedContent;
        }

        /// <summary>
        /// Uses the encrypted buffer as input when its l() is false; otherwise it uses content,
        /// loading it from the source first when needed. The raw buffer's writer is taken and
        /// rawContent.x() is called before the copy. Mode 2 runs dsX.pHz after s(1); other modes
        /// copy in 4096-byte chunks until fW returns zero or less.
        /// </summary>
        private void EncodeContent()
        {
            dmg dmg = null;
            WHV wHV = GetEncryptedContent();
            if (!wHV.l())
            {
                wHV.R();
                dmg = wHV.v();
            }
            if (dmg == null)
            {
                if (Y() != null && a().l())
                {
                    LoadFromSource();
                }
                content.R();
                dmg = content.v();
            }
            dmg dmg2 = rawContent.a();
            rawContent.x();
            dsX dsX = new dsX(null, new object());
            dsX.d(dmg);
            dsX.P(dmg2);
            if (transferEncoding == 2)
            {
                dsX.s(1);
                dsX.pHz();
            }
            else
            {
                byte[] array = new byte[4096];
                int num;
                while ((num = dmg.fW(array)) > 0)
                {
                    dmg2.DH(array, 0, num);
                }
            }
        }

        /// <summary>
        /// The reverse of EncodeContent: reads rawContent and writes into content, using dsX.pHI
        /// when transferEncoding is 2.
        /// </summary>
        public void s()
        {
            rawContent.R();
            dmg dmg = rawContent.v();
            dmg dmg2 = a().a();
            content.x();
            dsX dsX = new dsX(null, new object());
            dsX.d(dmg);
            dsX.P(dmg2);
            if (transferEncoding == 2)
            {
                dsX.s(1);
                dsX.pHI();
            }
            else
            {
                byte[] array = new byte[4096];
                int num;
                while ((num = dmg.fW(array)) > 0)
                {
                    dmg2.DH(array, 0, num);
                }
            }
        }

        /// <summary>
        /// Rebuilds disposition only when name or fileName is non-empty; otherwise any existing
        /// disposition is left alone. For example, name "a" and fileName "b.txt" give attachment;
        /// name="a"; filename="b.txt".
        /// </summary>
        private void BuildDisposition()
        {
            if (name.l() > 0 || fileName.l() > 0)
            {
                disposition.J("attachment");
                if (name.l() > 0)
                {
                    if (quoteParameters)
                    {
                        disposition.T("; name=\"" + name.R() + "\"");
                    }
                    else
                    {
                        disposition.T("; name=" + name.R());
                    }
                }
                if (fileName.l() > 0)
                {
                    if (quoteParameters)
                    {
                        disposition.T("; filename=\"" + fileName.R() + "\"");
                    }
                    else
                    {
                        disposition.T("; filename=" + fileName.R());
                    }
                }
            }
        }

        /// <summary>
        /// Appends Content-Transfer-Encoding after the headers from T, then dgz.ewi twice;
        /// BuildDisposition runs first so that T sees the rebuilt disposition.
        /// </summary>
        private void BuildHeaders()
        {
            if (headerBytes.l() != 0)
            {
                return;
            }
            BuildDisposition();
            T(headerBytes);
            headerBytes.k(IWz.Ji("Content-Transfer-Encoding: "));
            if (transferEncoding == 2)
            {
                headerBytes.k(IWz.Ji("base64"));
            }
            else
            {
                headerBytes.k(IWz.Ji("binary"));
            }
            headerBytes.k(dgz.ewi);
            headerBytes.k(dgz.ewi);
        }

        /// <summary>
        /// With encode set, EncodeContent runs only when rawContent.l() holds; with encode false
        /// the buffer is returned as it is.
        /// </summary>
        private WHV GetRawContent(bool encode)
        {
            if (rawContent == null)
            {
                rawContent = new WHV(tempPath.R(), "");
            }
            if (encode && rawContent.l())
            {
                EncodeContent();
            }
            return rawContent;
        }

        /// <summary>
        /// The previous encrypted buffer is released, and the current content becomes the input. If
        /// WHX.T throws, the new output buffer is released and the error is rethrown wrapped in
        /// WIk. Under Attachment-Complete the output starts with headers, which WHX.x applies to
        /// this object. Otherwise the output buffer becomes content directly.
        /// </summary>
        public void B(IIW iiw, string text, WLk wLk)
        {
            if (encryptedContent != null)
            {
                encryptedContent.h();
            }
            encryptedContent = content;
            encryptedContent.R();
            WHV wHV = new WHV(tempPath.R(), "");
            try
            {
                WHX.T(encryptedContent.v(), wHV.a(), text, iiw);
            }
            catch (Exception ex)
            {
                wHV.h();
                throw new WIk(ex);
            }
            if (encryptionType.d("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
            {
                wHV.R();
                try
                {
                    dsj dsj = new dsj(wHV.v(), dgz.W);
                    dsj.Y(false);
                    dsj.w(dgz.W);
                    byte[] array = dsj.l();
                    IIt iIt = new IIt(false);
                    if (array == null || !WHX.x(this, array, iIt))
                    {
                        throw new WIk(1224, "Cannot parse the decrypted attachment heaaders.");
                    }
                    try
                    {
                        // rawContent is swapped for a fresh buffer while WHm.x runs, so its result
                        // lands there and becomes content; the previous raw buffer is then
                        // restored.
                        WHV bol = rawContent;
                        rawContent = new WHV(tempPath.R(), "");
                        WHm.x(this, dsj, wLk);
                        content = rawContent;
                        rawContent = bol;
                    }
                    catch (IOException)
                    {
                        throw new WIk(1224, "Cannot parse the decrypted attachment content.");
                    }
                    return;
                }
                finally
                {
                    // Under Attachment-Complete the output buffer is released here on every path,
                    // because its body has already been copied into a new buffer.
                    wHV.h();
                }
            }
            content = wHV;
        }

        public void Z(bool bool0)
        {
            option = bool0;
        }

        public dmg Y()
        {
            return sourceStream;
        }

        public void bC(IId iId)
        {
            a().m(iId);
        }

        /// <summary>
        /// The stream is set to null even when closing throws IOException, which is ignored.
        /// </summary>
        public void Ej()
        {
            if (!ownsSourceStream)
            {
                return;
            }
            if (sourceStream != null)
            {
                try
                {
                    sourceStream.zq();
                }
                catch (IOException)
                {
                }
                sourceStream = null;
            }
        }

        /// <summary>
        /// Produces "contentId:contentType", for example "&lt;a1&gt;:text/xml".
        /// </summary>
        public override string ToString()
        {
            return contentId.R() + ":" + contentType.R();
        }

        /// <summary>
        /// Releases content, encrypted and raw buffers, then the source stream if this object owns
        /// it.
        /// </summary>
        public void EE()
        {
            if (content != null)
            {
                content.h();
            }
            if (encryptedContent != null)
            {
                encryptedContent.h();
            }
            if (rawContent != null)
            {
                rawContent.h();
            }
            Ej();
        }

        public void bd(WLk wLk)
        {
            wLk.TG(name);
        }

        public void bl(WLk wLk)
        {
            wLk.TG(fileName);
        }

        /// <summary>
        /// g uses this to decide whether the body is canonicalized as XML before hashing.
        /// </summary>
        public static bool bv(string string0)
        {
            return IWz.ir(string0, "text/xml") || IWz.ir(string0, "application/xml");
        }
    }
}
