/*
 * Turns the content and contentType fields into PGP/MIME output, either multipart/encrypted or
 * multipart/signed, and can split and verify a multipart/signed message; each of these replaces
 * both fields. The cryptographic step runs through a provider class loaded by reflection when
 * providerMode is 0, or through a PgpSession set up by ConfigureSession for any other mode; the
 * default is 1. Session callbacks arrive through the ILogSink methods, which may import keys into
 * key entries before passing the call to the owner's sink. In mode 0, LoadProviderAssembly must
 * succeed before any build or verify call, or EnsureProvider throws.
 */
using System;
using System.Reflection;
namespace ConnectionProperties
{
    internal sealed class PgpMimeProcessor : EmptyBytes, ILogSink
    {
        public PgpMimeProcessor(object owner, object context) : base(context)
        {
            this.providerAssemblyPath = "";
            this.verifySession = new PgpSession(this, context);
            // verifySession is created once and used for every internal verification. logSink
            // stays null unless owner implements ILogSink, and then every callback is passed on to
            // it.
            bool noSink = !(owner is ILogSink);
            if (!noSink)
            {
                this.logSink = (ILogSink)owner;
            }
        }

        public int GetSecurityLevel()
        {
            int value = this.securityLevel;
            return value;
        }
        public void SetSecurityLevel(int value)
        {
            // The level is also pushed to verifySession at once. ConfigureSession applies it again
            // to whichever session it sets up.
            this.securityLevel = value;
            this.verifySession.MC(this.securityLevel);
        }
        public void SetSignerKey(byte[] value)
        {
            this.signerKeyBytes = value;
        }
        public void SetSignerCertificate(byte[] value)
        {
            this.signerCertificateBytes = value;
        }
        public byte[] GetContent()
        {
            byte[] value = this.content;
            return value;
        }
        public void SetContent(byte[] value)
        {
            this.content = value;
        }
        public string GetContentType()
        {
            string value = this.contentType;
            return value;
        }
        public void SetContentType(string value)
        {
            this.contentType = value;
        }
        public void SetQuoteBoundary(bool value)
        {
            this.omitBoundaryQuotes = value;
        }
        public void SetSkipHeaders(bool value)
        {
            this.skipHeaders = value;
        }
        public bool GetWrapSignedContent()
        {
            bool value = this.wrapSignedContent;
            return value;
        }
        public void SetWrapSignedContent(bool value)
        {
            this.wrapSignedContent = value;
        }
        public bool GetCanonicalizeOnEncrypt()
        {
            bool value = this.canonicalizeOnEncrypt;
            return value;
        }
        public void SetCanonicalizeOnEncrypt(bool value)
        {
            this.canonicalizeOnEncrypt = value;
        }
        public int GetProviderMode()
        {
            int value = this.providerMode;
            return value;
        }
        public void SetProviderMode(int value)
        {
            this.providerMode = value;
        }
        public bool GetIncludeHeaders()
        {
            bool value = this.includeHeaders;
            return value;
        }
        public void SetIncludeHeaders(bool value)
        {
            this.includeHeaders = value;
        }
        public bool GetCanonicalizeOnSign()
        {
            bool value = this.canonicalizeOnSign;
            return value;
        }
        public void SetCanonicalizeOnSign(bool value)
        {
            this.canonicalizeOnSign = value;
        }
        public bool GetCanonicalizeOnVerify()
        {
            bool value = this.canonicalizeOnVerify;
            return value;
        }
        public void SetCanonicalizeOnVerify(bool value)
        {
            this.canonicalizeOnVerify = value;
        }
        public bool GetEnableCompression()
        {
            bool value = this.enableCompression;
            return value;
        }
        public void SetEnableCompression(bool value)
        {
            this.enableCompression = value;
        }
        public bool GetEnableEncryption()
        {
            bool value = this.enableEncryption;
            return value;
        }
        public void SetEnableEncryption(bool value)
        {
            this.enableEncryption = value;
        }
        public void LoadProviderAssembly(string path)
        {
            try
            {
                // The path is stored before loading, so GetProviderAssemblyPath reports it even
                // when loading fails. The type named by providerTypeName is created through its
                // public parameterless constructor. If the type is missing, GetType returns null
                // and the next line fails. That failure, like any other, is rethrown as
                // EdiException 665 after TargetInvocationException layers are removed to expose
                // the real cause.
                providerAssemblyPath = path;
                Assembly assembly = Assembly.LoadFrom(path);
                this.providerType = assembly.GetType(this.providerTypeName);
                this.providerInstance = this.providerType.InvokeMember("", BindingFlags.CreateInstance | BindingFlags.Instance | BindingFlags.Public, null, null, null);
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }
                throw new EdiException(e, 665, "Unable to load the PGP Provider");
            }
        }
        public string GetProviderAssemblyPath()
        {
            string pathName = this.providerAssemblyPath;
            return pathName;
        }
        private static string MapHashAlgorithm(string algorithm)
        {
            // The lowercased copy is used only for comparison: "PGP-SHA1" gives "sha1", "pgp-md5"
            // gives "md5", and anything else, such as "SHA256", is returned exactly as given.
            string text = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string result;
            if (text.Equals("pgp-sha1"))
            {
                result = "sha1";
            }
            else
            {
                if (text.Equals("pgp-md5"))
                {
                    result = "md5";
                }
                else
                {
                    result = algorithm;
                }
            }
            return result;
        }
        public void BuildEncryptedMime(bool asMime, bool sign)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            // The bytes to encrypt are the content alone. When canonicalizeOnEncrypt is set and
            // asMime is true, StringUtil.kt(contentType) and EmptyBytes.dxh come before the
            // content.
            if (this.canonicalizeOnEncrypt && asMime)
            {
                buffer.m(StringUtil.kt(this.contentType));
                buffer.m(EmptyBytes.dxh);
            }
            buffer.m(this.content);
            byte[] array = buffer.X();
            byte[] array2 = (this.providerMode == 0) ? this.ProviderEncrypt(array, sign) : this.InternalEncrypt(array, sign);
            // With asMime, the ciphertext becomes the second part, after a fixed
            // application/pgp-encrypted part holding "Version: 1", and contentType is rebuilt
            // around the boundary. Without asMime, only content changes, to StringUtil.p of the
            // ciphertext, and contentType stays as it was.
            if (asMime)
            {
                MessageHeaderSet builder = new MessageHeaderSet(null, this);
                builder.gi(false);
                builder.t(this.omitBoundaryQuotes);
                builder.u(this.skipHeaders);
                builder.Dl().Add(new MimeEntity("Content-Type: application/pgp-encrypted", 0, StringUtil.kI("Version: 1\r\n")));
                builder.Dl().Add(new MimeEntity("Content-Type: application/octet-stream", 0, array2));
                builder.u();
                this.content = builder.k();
                // The boundary comes from builder.y() after u(). When omitBoundaryQuotes is false,
                // a boundary b gives boundary="b"; otherwise it gives boundary=b.
                this.contentType = string.Concat(new string[]
                {
                    "Content-Type: multipart/encrypted; protocol=\"application/pgp-encrypted\"; boundary=",
                    this.omitBoundaryQuotes ? "" : "\"",
                    builder.y(),
                    this.omitBoundaryQuotes ? "" : "\""
                });
            }
            else
            {
                this.content = StringUtil.p(array2);
            }
        }
        public void BuildSignedMime(bool asMime)
        {
            ByteBuffer2 buffer = new ByteBuffer2();
            // Follows the same input rule as encryption but uses canonicalizeOnSign, which
            // defaults to false.
            if (this.canonicalizeOnSign && asMime)
            {
                buffer.m(StringUtil.kt(this.contentType));
                buffer.m(EmptyBytes.dxh);
            }
            buffer.m(this.content);
            byte[] array = buffer.X();
            byte[] array2 = (this.providerMode == 0) ? this.ProviderSign(array) : this.InternalSign(array);
            if (asMime)
            {
                MessageHeaderSet builder = new MessageHeaderSet(null, this);
                builder.gi(false);
                builder.t(this.omitBoundaryQuotes);
                builder.u(this.skipHeaders);
                // The first part is either the content with its original contentType header, when
                // wrapSignedContent is set, or the raw content in a part with no header. The
                // detached signature follows as an application/pgp-signature part.
                if (this.wrapSignedContent)
                {
                    builder.Dl().Add(new MimeEntity(this.contentType, 0, this.content));
                }
                else
                {
                    MimeEntity part = new MimeEntity("", -1, this.content);
                    part.e("");
                    builder.Dl().Add(part);
                }
                builder.Dl().Add(new MimeEntity("Content-Type: application/pgp-signature", 0, array2));
                builder.u();
                this.content = builder.k();
                // micalg carries micAlgorithm exactly as stored, while ConfigureSession gives the
                // session the MapHashAlgorithm form. Unlike the encrypted version, this header
                // string ends with CRLF.
                this.contentType = string.Concat(new string[]
                {
                    "Content-Type: multipart/signed; protocol=\"application/pgp-signature\"; micalg=",
                    this.micAlgorithm,
                    "; boundary=",
                    this.omitBoundaryQuotes ? "" : "\"",
                    builder.y(),
                    this.omitBoundaryQuotes ? "" : "\"",
                    "\r\n"
                });
            }
            else
            {
                this.content = StringUtil.p(array2);
            }
        }
        public bool VerifySignedMessage()
        {
            byte[] signature = null;
            byte[] signedData = null;
            // The type check, the parsing and both part checks sit inside this try. Every failure,
            // including the two EdiException 0 cases, comes out as EdiException 665 with the
            // prefix "Unable to verify signature: ".
            try
            {
                MessageHeaderSet builder = new MessageHeaderSet(null, this);
                builder.t(this.omitBoundaryQuotes);
                builder.u(this.skipHeaders);
                if (this.contentType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1)
                {
                    throw new EdiException(0, "Data is not PGP signed data.");
                }
                builder.l(this.contentType);
                builder.D(this.content);
                builder.F();
                // Part 0 is the signed body and part 1 the signature. content and contentType are
                // overwritten with part 0 before part 1's type is checked, so they hold the inner
                // body even if that check throws.
                this.content = builder.z(0).DG();
                this.contentType = builder.z(0).N();
                signature = builder.z(1).DG();
                string signatureType = builder.z(1).C();
                if (signatureType.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pgp-signature", StringComparison.Ordinal) == -1)
                {
                    throw new EdiException(0, "Unable to find PGP signature.");
                }
                ByteBuffer2 buffer = new ByteBuffer2();
                // This flag must match canonicalizeOnSign on the signing side. Otherwise the
                // rebuilt bytes differ from the bytes that were signed.
                if (this.canonicalizeOnVerify)
                {
                    buffer.m(StringUtil.kt(this.contentType));
                    buffer.m(EmptyBytes.dxh);
                }
                buffer.m(this.content);
                signedData = buffer.X();
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }
                string text = "Unable to verify signature: " + EdiException.G(e);
                throw new EdiException(e, 665, text);
            }
            bool result;
            // The verify step is outside the try, so its own error wrapping applies. The provider
            // path can return false, but InternalVerify only returns true or throws.
            if (this.providerMode == 0)
            {
                result = this.ProviderVerify(signature, signedData);
            }
            else
            {
                result = this.InternalVerify(signature, signedData);
            }
            return result;
        }
        private byte[] ProviderEncrypt(byte[] data, bool sign)
        {
            // EnsureProvider runs before the try, so a missing provider is reported with its own
            // message. A null or empty result throws inside the try and is rewrapped by the catch
            // with the same prefix. So is an InvalidCastException raised when the provider returns
            // something other than a byte array.
            string text = "Failure to " + (sign ? "sign and encrypt " : "encrypt ") + "message: ";
            this.EnsureProvider(text + "No PGP provider has been specified");
            byte[] result = null;
            try
            {
                object[] array = new object[]
                {
                    data
                };
                result = (byte[])this.providerType.InvokeMember(sign ? "SignAndEncrypt" : "Encrypt", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this.providerInstance, array);
                if (result == null || result.Length == 0)
                {
                    throw new EdiException(665, text + "data returned from the provider was empty.");
                }
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }
                string message = text + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        private byte[] ProviderSign(byte[] data)
        {
            this.EnsureProvider("Unable to compute signature: No PGP provider has been specified");
            byte[] result = null;
            try
            {
                object[] array = new object[]
                {
                    data
                };
                result = (byte[])this.providerType.InvokeMember("Sign", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this.providerInstance, array);
                if (result == null || result.Length == 0)
                {
                    throw new EdiException(665, "Failure to sign message: data returned from the provider was empty.");
                }
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }
                string message = "Unable to compute signature: " + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        private bool ProviderVerify(byte[] signature, byte[] signedData)
        {
            this.EnsureProvider("Unable to verify signature: No PGP provider has been specified");
            bool result = false;
            try
            {
                object[] array = new object[]
                {
                    signature,
                    signedData
                };
                // A null return fails the cast to bool. Like any provider exception, it is
                // rethrown as EdiException 665.
                result = (bool)this.providerType.InvokeMember("VerifySignature", BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public, null, this.providerInstance, array);
            }
            catch (Exception e)
            {
                while (e is TargetInvocationException)
                {
                    e = e.InnerException;
                }
                string message = "Unable to verify signature: " + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        private void EnsureProvider(string message)
        {
            // The check applies only in providerMode 0, and it checks only that a provider type
            // was loaded; providerInstance is not checked.
            if (this.providerMode == 0)
            {
                if (this.providerType == null)
                {
                    throw new EdiException(665, message);
                }
            }
        }
        private void ConfigureSession(PgpSession session)
        {
            // Each call starts with Qj() and the AutoSelectDSASignatureHashAlgorithm=true setting.
            // The dsaHashAlgorithm value, when given, is passed last through TE, after this
            // default.
            session.Qj();
            session.TE("AutoSelectDSASignatureHashAlgorithm=true");
            session.MC(this.securityLevel);
            PgpKeyEntry signingEntry;
            PgpKeyEntry recipientEntry;
            // Key material comes from signerKeyBytes with signerCertificateBytes when the key
            // bytes are non-null and non-empty, and from keyringPath otherwise. Two separate
            // entries are built from the same source. One gets signerUserId and signerKeyData and
            // goes into l(); the other gets recipientKeyData and is added to both S() and V().
            if (this.signerKeyBytes != null && this.signerKeyBytes.Length > 0)
            {
                signingEntry = new PgpKeyEntry(this.signerKeyBytes, this.signerCertificateBytes, "*");
                recipientEntry = new PgpKeyEntry(this.signerKeyBytes, this.signerCertificateBytes, "*");
            }
            else
            {
                signingEntry = new PgpKeyEntry(this.keyringPath);
                recipientEntry = new PgpKeyEntry(this.keyringPath);
            }
            signingEntry.SetUserId(this.signerUserId);
            signingEntry.ImportKey(this.signerKeyData);
            session.l().Add(signingEntry);
            recipientEntry.ImportKey(this.recipientKeyData);
            session.S().Add(recipientEntry);
            session.V().Add(recipientEntry);
            session.k(true);
            session.C(this.enableCompression);
            session.e(this.enableEncryption);
            // Each optional algorithm is passed to the session only when StringUtil.Gp returns
            // false for it; otherwise the session is not given that setting.
            if (!StringUtil.Gp(this.compressionAlgorithm))
            {
                session.u(this.compressionAlgorithm);
            }
            if (!StringUtil.Gp(this.encryptionAlgorithm))
            {
                session.S(this.encryptionAlgorithm);
            }
            if (!StringUtil.Gp(this.micAlgorithm))
            {
                session.MX(MapHashAlgorithm(this.micAlgorithm));
            }
            if (!StringUtil.Gp(this.dsaHashAlgorithm))
            {
                session.TE("AutoSelectDSASignatureHashAlgorithm=" + this.dsaHashAlgorithm);
            }
        }
        private byte[] InternalEncrypt(byte[] data, bool sign)
        {
            byte[] result;
            try
            {
                // A new session is built for each call and stored as activeSession before it is
                // configured, so OnSender callbacks raised during this operation update this
                // session's V() entry. Qe() is called when sign is true and Qu() otherwise. Errors
                // are wrapped as 665 without removing TargetInvocationException layers.
                PgpSession session = new PgpSession(this, EmptyBytes.dxr);
                this.activeSession = session;
                this.ConfigureSession(session);
                session.Mu(data);
                if (sign)
                {
                    session.Qe();
                }
                else
                {
                    session.Qu();
                }
                result = session.z();
            }
            catch (Exception e)
            {
                string message = "Failure to " + (sign ? "sign and encrypt" : "encrypt") + " message: " + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        private byte[] InternalSign(byte[] data)
        {
            byte[] result;
            try
            {
                // Follows the same pattern as InternalEncrypt, calling G(true) before Qx().
                PgpSession session = new PgpSession(this, EmptyBytes.dxr);
                this.activeSession = session;
                this.ConfigureSession(session);
                session.Mu(data);
                session.G(true);
                session.Qx();
                result = session.z();
            }
            catch (Exception e)
            {
                string message = "Unable to compute signature: " + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        private bool InternalVerify(byte[] signature, byte[] signedData)
        {
            bool result;
            try
            {
                // Reuses the long-lived verifySession instead of creating a new one. The detached
                // signature is passed as a DetachedSignatureData setting built by StringUtil.kM
                // from StringUtil.B(8, signature). Any run of Qo() that does not throw counts as
                // success. Every failure becomes EdiException 665 with the prefix "Unable to
                // decrypt: ", so this method never returns false.
                this.activeSession = this.verifySession;
                this.ConfigureSession(this.verifySession);
                string value = "DetachedSignatureData=" + StringUtil.kM(StringUtil.B(8, signature));
                this.verifySession.TE(value);
                this.verifySession.G(true);
                this.verifySession.Mu(signedData);
                this.verifySession.Qo();
                result = true;
            }
            catch (Exception e)
            {
                string message = "Unable to decrypt: " + EdiException.G(e);
                throw new EdiException(e, 665, message);
            }
            return result;
        }
        public void OnMessage(string name, string value, string[] items)
        {
            if (this.logSink != null)
            {
                this.logSink.OnMessage(name, value, items);
            }
        }
        public void OnRecipient(string key, string detail)
        {
            // Unlike OnSender, this always uses verifySession and never activeSession. When
            // StringUtil.Gp(signerKeyData) is true and l() has entries, the reported key is
            // imported into the first one. The call is then passed to logSink if there is one.
            if (StringUtil.Gp(this.signerKeyData) && this.verifySession.l().Count > 0)
            {
                ((PgpKeyEntry)this.verifySession.l()[0]).ImportKey(key);
            }
            if (this.logSink != null)
            {
                this.logSink.OnRecipient(key, detail);
            }
        }
        public void OnSender(string key, string detail, string extra)
        {
            // Likewise, the reported key fills the first V() entry of the session in use when no
            // recipient key data is set.
            PgpSession session = (this.activeSession != null) ? this.activeSession : this.verifySession;
            if (StringUtil.Gp(this.recipientKeyData) && session.V().Count > 0)
            {
                ((PgpKeyEntry)session.V()[0]).ImportKey(key);
            }
            if (this.logSink != null)
            {
                this.logSink.OnSender(key, detail, extra);
            }
        }
        public void OnProgress(string message, int level)
        {
            // This and the callbacks after it only pass the event on, and they drop it when no
            // owner sink was supplied.
            if (this.logSink != null)
            {
                this.logSink.OnProgress(message, level);
            }
        }
        public void OnWarning(string message)
        {
            if (this.logSink != null)
            {
                this.logSink.OnWarning(message);
            }
        }
        public void OnData(long total, int percent, int direction, bool[] flags)
        {
            if (this.logSink != null)
            {
                this.logSink.OnData(total, percent, direction, flags);
            }
        }
        private PgpSession verifySession;
        private PgpSession activeSession = null;
        /// <summary>
        /// 0 selects the reflection provider; any other value, including this default of 1, selects
        /// the internal PgpSession path.
        /// </summary>
        private int providerMode = 1;
        private string providerAssemblyPath = "";
        private string providerTypeName = "IPWorksGISBPGPProvider";
        private bool includeHeaders = true;
        private Type providerType = null;
        private object providerInstance = null;
        private byte[] content = new byte[0];
        private string contentType = "";
        private bool omitBoundaryQuotes = false;
        private bool wrapSignedContent = true;
        private bool skipHeaders = false;
        /// <summary>
        /// Only encryption adds the header prefix by default. The sign and verify flags both start
        /// false, and a signed message verifies only when they match.
        /// </summary>
        private bool canonicalizeOnEncrypt = true;
        private bool canonicalizeOnSign = false;
        private bool canonicalizeOnVerify = false;
        private byte[] signerKeyBytes = null;
        private byte[] signerCertificateBytes = null;
        private string keyringPath = "";
        private string signerUserId = "";
        private string signerKeyData = "";
        private string recipientKeyData = "";
        /// <summary>
        /// The default micalg value. It is mapped through MapHashAlgorithm only when it is passed
        /// to a session.
        /// </summary>
        private string micAlgorithm = "sha256";
        private string encryptionAlgorithm = "";
        private string compressionAlgorithm = "";
        private string dsaHashAlgorithm = "";
        private bool enableCompression = false;
        private bool enableEncryption = false;
        private ILogSink logSink = null;
        private int securityLevel = 1;
    }
}
