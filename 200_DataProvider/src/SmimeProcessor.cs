/*
 * Builds and unpacks S/MIME messages from whole streams. SmimeProcessor encrypts, signs, signs
 * then encrypts, decrypts, verifies, and decrypts then verifies, reading all input through
 * ReadAllBytes and writing MIME headers plus a CMS body to the output. Its settings and results
 * live on the SmimeProcessor2 owner given to its constructor: certificates, algorithm names,
 * encoding flags, the shared MimeDocument Buffer, PreparedHeaders and the digest that
 * ComputeDigest stores. The two-step operations chain the single steps through in-memory streams.
 * AlgorithmTable maps algorithm names to OIDs, two adapter classes route configuration keys to
 * their own SmimeProcessor2, and RandomBytesSource wraps RNGCryptoServiceProvider.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Pkcs;
using System.Runtime.InteropServices;

namespace DataProvider {
  /// <summary>
  /// Two-way lookup between algorithm names and dotted OID strings; several names share one OID, so
  /// the mapping is many-to-one in the name-to-OID direction.
  /// </summary>
  internal sealed class AlgorithmTable {
    public string Name = "";
    public string Oid = "";

    public AlgorithmTable (string name, string oid) {
      Name = name;
      Oid = oid;
    }

    /// <summary>
    /// Linear, case-sensitive scan by Name. An unknown, null or empty name comes back unchanged, so
    /// a caller may pass an OID straight through. Example: "SHA256" gives "2.16.840.1.101.3.4.2.1",
    /// while "sha256" matches nothing and is returned as "sha256".
    /// </summary>
    internal static string GetOid(string name) {
      if ((name != null && name.Length > 0)) {
        for (int i = 0; i < Entries.Length; i++) {
          if (name.Equals(Entries[i].Name)) {
            return Entries[i].Oid;
          }
        }
      }
      return name;
    }

    /// <summary>
    /// Reverse scan by Oid with the same pass-through rule. Because aliases share OIDs, the first
    /// listed name wins: "2.16.840.1.101.3.4.2.1" maps back to "SHA256", never "SHA-256", and
    /// "1.2.840.113549.3.2" maps to "RC2".
    /// </summary>
    internal static string GetName(string oid) {
      if ((oid != null && oid.Length > 0)) {
        for (int i = 0; i < Entries.Length; i++) {
          if (oid.Equals(Entries[i].Oid)) {
            return Entries[i].Name;
          }
        }
      }
      return oid;
    }

    /// <summary>
    /// Order matters to GetName, since the first entry carrying an OID becomes its name; appending
    /// an alias keeps GetName results unchanged, while inserting one earlier changes them.
    /// </summary>
    private static AlgorithmTable[] Entries = new AlgorithmTable[] {
    new AlgorithmTable("RC2", "1.2.840.113549.3.2"),
    new AlgorithmTable("RC2CBC40", "1.2.840.113549.3.2"),
    new AlgorithmTable("RC2CBC64", "1.2.840.113549.3.2"),
    new AlgorithmTable("RC2CBC128", "1.2.840.113549.3.2"),
    new AlgorithmTable("SHA1", "1.3.14.3.2.26"),
    new AlgorithmTable("MD2", "1.2.840.113549.2.2"),
    new AlgorithmTable("MD5", "1.2.840.113549.2.5"),
    new AlgorithmTable("MD2RSA", "1.2.840.113549.1.1.2"),
    new AlgorithmTable("MD4RSA", "1.2.840.113549.1.1.3"),
    new AlgorithmTable("MD5RSA", "1.2.840.113549.1.1.4"),
    new AlgorithmTable("SHA1RSA", "1.2.840.113549.1.1.5"),
    new AlgorithmTable("RC2CBC", "1.2.840.113549.3.2"),
    new AlgorithmTable("RC4", "1.2.840.113549.3.4"),
    new AlgorithmTable("DES", "1.3.14.3.2.7"),
    new AlgorithmTable("3DES", "1.2.840.113549.3.7"),
    new AlgorithmTable("DESCBC", "1.3.14.3.2.7"),
    new AlgorithmTable("3DESCBC", "1.2.840.113549.3.7"),
    new AlgorithmTable("DES_EDE3_CBC", "1.2.840.113549.3.7"),
    new AlgorithmTable("AES", "2.16.840.1.101.3.4.1.2"),
    new AlgorithmTable("AESCBC128", "2.16.840.1.101.3.4.1.2"),
    new AlgorithmTable("AESCBC192", "2.16.840.1.101.3.4.1.22"),
    new AlgorithmTable("AESCBC256", "2.16.840.1.101.3.4.1.42"),
    new AlgorithmTable("AESGCM", "2.16.840.1.101.3.4.1.6"),
    new AlgorithmTable("AESGCM128", "2.16.840.1.101.3.4.1.6"),
    new AlgorithmTable("AESGCM192", "2.16.840.1.101.3.4.1.26"),
    new AlgorithmTable("AESGCM256", "2.16.840.1.101.3.4.1.46"),
    new AlgorithmTable("SHA256", "2.16.840.1.101.3.4.2.1"),
    new AlgorithmTable("SHA-256", "2.16.840.1.101.3.4.2.1"),
    new AlgorithmTable("SHA384", "2.16.840.1.101.3.4.2.2"),
    new AlgorithmTable("SHA-384", "2.16.840.1.101.3.4.2.2"),
    new AlgorithmTable("SHA512", "2.16.840.1.101.3.4.2.3"),
    new AlgorithmTable("SHA-512", "2.16.840.1.101.3.4.2.3"),
    new AlgorithmTable("SHA224", "2.16.840.1.101.3.4.2.4"),
    new AlgorithmTable("SHA-224", "2.16.840.1.101.3.4.2.4")};
  }

  /// <summary>
  /// Each of these three types only forwards a code and message, optionally with an inner
  /// exception, to ArchiveException, so a catch for ArchiveException also catches them.
  /// </summary>
  internal sealed class SmimeException : ArchiveException {
    internal SmimeException (int code, string message) : base (code, message){}
    internal SmimeException (Exception e, int code, string message) : base (e, code, message){}
  }

  internal sealed class SmimeVerifyException : ArchiveException {
    internal SmimeVerifyException (int code, string message) : base (code, message){}
    internal SmimeVerifyException (Exception e, int code, string message) : base (e, code, message){}
  }

  internal sealed class SmimeAuxException : ArchiveException {
    internal SmimeAuxException (int code, string message) : base (code, message){}
    internal SmimeAuxException (Exception e, int code, string message) : base (e, code, message){}
  }

  /// <summary>
  /// Holds only its owner and a callback field; each operation reads settings from the owner and
  /// writes results back to it (PreparedHeaders, the digest, internal headers, SignerCertificate),
  /// so all calls on one instance share the owner's Buffer document.
  /// </summary>
  internal sealed class SmimeProcessor {
    /// <summary>
    /// Given to CryptVerifyMessageSignature as the signer lookup when VerifyMessage finds a signer
    /// certificate already set on the owner.
    /// </summary>
    private nsoftware.Sys.Internal.Public.SystemCrypto.CryptGetSignerCertificateCallbackDelegate signerCertificateCallback;
    private SmimeProcessor2 processor = null;

    public SmimeProcessor(SmimeProcessor2 owner) {
      processor = owner;
    }

    protected internal void Initialize() {
    }

    /// <summary>
    /// Drains the stream in 65536-byte reads until ReadBuffer returns zero or less, appending each
    /// chunk, so the whole message ends up in memory. An IOException is rethrown wrapped in
    /// ArchiveException, so callers see one exception type.
    /// </summary>
    public static byte[] ReadAllBytes(StreamWrapper input) {
      ByteBuffer buffer = new ByteBuffer();
      int i = 0;
      byte[] lMsg = new byte[65536];
      try {
        while ((i = input.ReadBuffer(lMsg)) > 0) {
          buffer.AppendRange(lMsg, 0, i);
        }
      }
      catch (System.IO.IOException e) {
        throw new ArchiveException(e);
      }
      return buffer.ToArray();
    }

    protected internal void Cleanup() {
    }

    /// <summary>
    /// Builds the inner entity as header lines, the header delimiter and the raw input, envelopes
    /// it through EncryptContent, then writes outer application/pkcs7-mime headers and the
    /// envelope. The owner's digest is taken over the plaintext entity, not the ciphertext.
    /// messageHeaders is cleared and refilled; with BufferInput the headers are also written to
    /// output and the list emptied, otherwise the caller must emit them.
    /// </summary>
    public void EncryptMessage(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      // Fails with 10199 before any input is read when the first encryption certificate has no
      // data.
      EnsureEncryptionCertificates();
      ItemList mExtraHeaders = headers.Clone() as ItemList;
      // With no caller headers the inner entity defaults to 8-bit ISO-8859-1 plain text.
      if ((mExtraHeaders.GetCount() == 0)) {
        mExtraHeaders.Add(new FtpCommand("Content-Type", "text/plain; charset=\"iso-8859-1\""));
        mExtraHeaders.Add(new FtpCommand("Content-Transfer-Encoding", "8bit"));
      }
      byte[] content = new ByteBuffer().Append(StringHelper.wr(processor.FormatSettingsLines(mExtraHeaders)))
        .Append(ByteConstants.HeaderDelimiter).Append(SmimeProcessor.ReadAllBytes(input)).ToArray();
      byte[] cmsg = EncryptContent(content);

      // Digest is taken before the reference is dropped; nulling content lets the possibly large
      // buffer be collected while the output is written.
      processor.ComputeDigest(content);
      content = null;

      // Records the inner entity's header text on the owner for reading after the call.
      processor.PreparedHeaders = processor.FormatSettingsLines(mExtraHeaders);

      messageHeaders.Clear();
      messageHeaders.Add(new FtpCommand("Mime-Version", "1.0"));
      messageHeaders.Add(new FtpCommand("Content-Type", "application/pkcs7-mime; smime-type=enveloped-data; name=\"smime.p7m\""));
      if (processor.ApplyBase64Encoding) {
        messageHeaders.Add(new FtpCommand("Content-Transfer-Encoding", "base64"));
      }

      messageHeaders.Add(new FtpCommand("Content-Disposition", "attachment; filename=\"smime.p7m\""));

      // Writing the headers here and clearing the list keeps them from being emitted twice;
      // without BufferInput the stream holds only the body.
      if (processor.BufferInput) {
        output.Write(processor.FormatSettingsLines(messageHeaders) + "\r\n\r\n");
        messageHeaders.Clear();
      }

      // This flag also decided the Content-Transfer-Encoding header above, so header and body stay
      // consistent: StringHelper.yQ output when set, raw envelope bytes otherwise.
      if (processor.ApplyBase64Encoding) {
        output.Write(StringHelper.yQ(cmsg, 0, cmsg.Length));
      }
      else {
        output.Write(cmsg);
      }
    }

    /// <summary>
    /// Produces one of two shapes. With UseTransferEncoding the result is multipart/signed, part 0
    /// holding the clear content and part 1 a detached signature; without it the result is an
    /// opaque signed-data blob. In both cases the bytes signed and digested are part 0's header
    /// text, delimiter and body as they will be sent, which is why the multipart path renders the
    /// whole document and cuts part 0 back out.
    /// </summary>
    public void SignMessage(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      EnsureSigningCertificate();
      // Reuses the owner's shared document: after RunAction(5) and an empty boundary it gets
      // exactly two fresh parts, part 0 for content and part 1 for the signature.
      MimeDocument qUSignedContent = processor.Buffer;
      qUSignedContent.RunAction(5);
      qUSignedContent.SetBoundary("");
      qUSignedContent.GetPartList().Clear();
      qUSignedContent.GetPartList().Add(new MimePart());
      qUSignedContent.GetPartList().Add(new MimePart());

      ItemList mExtraHeaders = headers.Clone() as ItemList;

      if ((mExtraHeaders.GetCount() == 0)) {
        qUSignedContent.GetPart(0).z(0);
        qUSignedContent.GetPart(0).F("text/plain");
        qUSignedContent.GetPart(0).q("charset=\"iso-8859-1\"");
      }
      else {
        qUSignedContent.GetPart(0).z(3);
        qUSignedContent.GetPart(0).Ox(processor.GetHeaders());
      }

      // Read after part 0's headers are set and before a body is attached, so it holds only the
      // content part's header text.
      processor.PreparedHeaders = qUSignedContent.GetPart(0).v();

      byte[] cont = null;

      if (processor.UseTransferEncoding) {
        qUSignedContent.SetBoundaryPrefix("boundary");

        // Maps the hash OID to a micalg parameter; an OID outside these six leaves alg empty and
        // the Content-Type carries no micalg. Example: "2.16.840.1.101.3.4.2.1" yields ";
        // micalg=sha-256".
        string alg = "";
        if (processor.HashAlgorithmName.Equals("1.3.14.3.2.26")) {
          alg = "; micalg=sha1";
        }
        else if (processor.HashAlgorithmName.Equals("1.2.840.113549.2.5")) {
          alg = "; micalg=md5";
        }
        else if (processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.1")) {
          alg = "; micalg=sha-256";
        }
        else if (processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.2")) {
          alg = "; micalg=sha-384";
        }
        else if (processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.3")) {
          alg = "; micalg=sha-512";
        }
        else if (processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.4")) {
          alg = "; micalg=sha-224";
        }

        qUSignedContent.SetContentType("multipart/signed; protocol=\"application/pkcs7-signature\"" + alg);

        qUSignedContent.GetPart(0).Om(SmimeProcessor.ReadAllBytes(input));

        // Part 1 gets placeholder bytes so the document can be rendered before the signature
        // exists; the tail is rebuilt once the signature is known.
        qUSignedContent.GetPart(1).Om(ByteConstants.DefaultKey);

        if (processor.NoBase64Wrapping) {
          qUSignedContent.GetPart(1).z(4);
        }
        else {
          qUSignedContent.GetPart(1).z(2);
        }

        qUSignedContent.GetPart(1).F("application/pkcs7-signature");
        qUSignedContent.GetPart(1).q("name=\"smime.p7s\"");
        qUSignedContent.GetPart(1).j("attachment; filename=\"smime.p7s\"");

        // Renders the full document so the exact wire bytes of part 0 can be located between the
        // first two boundary lines.
        qUSignedContent.RunAction(4);

        ByteBuffer urt = new ByteBuffer();
        urt.AssignBytes(qUSignedContent.GetContentBytes());
        byte[] boundaryBytes = StringHelper.wr(qUSignedContent.GetBoundary());
        // ofs1 skips past the first boundary text and the CRLF after it; ofs2 steps back four
        // bytes from the next boundary text, over the preceding CRLF and the two dashes. Example:
        // boundary "abc" found at 40 and again at 300 gives ofs1 = 45 and ofs2 = 296, so the slice
        // is part 0's headers and body.
        int ofs1 = urt.IndexOfBytes(boundaryBytes) + qUSignedContent.GetBoundary().Length + 2;
        int ofs2 = urt.IndexOfFrom(boundaryBytes, ofs1) - 2 - 2;
        cont = urt.Slice(ofs1, ofs2);
      }
      else {
        // Opaque path: signs part 0's header text, the delimiter and the raw input, with no
        // multipart rendering.
        cont = new ByteBuffer().Append(StringHelper.wr(qUSignedContent.GetPart(0).v()))
          .Append(ByteConstants.HeaderDelimiter).Append(SmimeProcessor.ReadAllBytes(input)).ToArray();
      }

      // Digest covers exactly the bytes handed to SignMessageCore.
      processor.ComputeDigest(cont);

      byte[] private_key = null;

      // private_key receives the owner's computed digest only when HashAlgorithmCode and
      // HashAlgorithmName agree on one of six pairs: 1 with SHA1, 2 with MD5, 4 with SHA256, 5
      // with SHA384, 6 with SHA512, 3 with SHA224. Any other combination leaves it null for
      // SignMessageCore.
      if (processor.HashAlgorithmCode == 1 && processor.HashAlgorithmName.Equals("1.3.14.3.2.26")) {
        private_key = processor.ComputedDigest;
      }
      else if (processor.HashAlgorithmCode == 2 && processor.HashAlgorithmName.Equals("1.2.840.113549.2.5")) {
        private_key = processor.ComputedDigest;
      }
      else if (processor.HashAlgorithmCode == 4 && processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.1")) {
        private_key = processor.ComputedDigest;
      }
      else if (processor.HashAlgorithmCode == 5 && processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.2")) {
        private_key = processor.ComputedDigest;
      }
      else if (processor.HashAlgorithmCode == 6 && processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.3")) {
        private_key = processor.ComputedDigest;
      }
      else if (processor.HashAlgorithmCode == 3 && processor.HashAlgorithmName.Equals("2.16.840.1.101.3.4.2.4")) {
        private_key = processor.ComputedDigest;
      }


      // UseTransferEncoding is passed too; it is the same flag that chose the detached multipart
      // layout above.
      byte[] signature = nsoftware.Sys.Internal.Public.SystemCrypto.SignMessageCore(cont,
        private_key, processor.SigningCertificate.WW(), processor.UseBase64, StringHelper.wr(processor.HashAlgorithmName), processor.UseTransferEncoding);


      if (processor.UseTransferEncoding) {
        ByteBuffer urt2 = new ByteBuffer();

        // RemoveFrom keeps everything except the last boundary length plus 8 bytes, the size of a
        // closing "\r\n--boundary--\r\n" line; that same line is appended again after the
        // signature.
        urt2.AssignBytes(qUSignedContent.GetContentBytes());
        urt2.RemoveFrom(qUSignedContent.GetContentBytes().Length - qUSignedContent.GetBoundary().Length - 8);

        if (processor.NoBase64Wrapping) {
          urt2.Append(signature);
        }
        else {
          urt2.Append(StringHelper.yQ(signature, 0, signature.Length));
        }

        urt2.Append(StringHelper.wr("\r\n--" + qUSignedContent.GetBoundary() + "--\r\n"));

        // With BufferInput the root header text goes into output, padded to end in a blank line:
        // nothing added after CRLFCRLF, one CRLF after a single CRLF, two otherwise. Without it
        // the header text is handed to the owner instead.
        if (processor.BufferInput) {
          string hdrStr = qUSignedContent.GetRootName();
          output.Write(hdrStr);
          if (!hdrStr.EndsWith("\r\n\r\n")) {
            if (hdrStr.EndsWith("\r\n")) {
              output.Write("\r\n");
            }
            else {
              output.Write("\r\n\r\n");
            }
          }
        }
        else {
          processor.SetInternalHeaders(qUSignedContent.GetRootName());
        }

        output.Write(urt2.ToArray());
      }
      else {
        // Opaque path mirrors EncryptMessage's outer header handling, with smime-type=signed-data
        // and headers formatted by FormatHeaders.
        messageHeaders.Clear();
        messageHeaders.Add(new FtpCommand("Mime-Version", "1.0"));
        messageHeaders.Add(new FtpCommand("Content-Type", "application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\""));
        if (processor.ApplyBase64Encoding) {
          messageHeaders.Add(new FtpCommand("Content-Transfer-Encoding", "base64"));
        }

        messageHeaders.Add(new FtpCommand("Content-Disposition", "attachment; filename=\"smime.p7m\""));

        if (processor.BufferInput) {
          output.Write(StringHelper.wr(processor.FormatHeaders(messageHeaders)));
          output.Write("\r\n\r\n");
          messageHeaders.Clear();
        }

        if (processor.ApplyBase64Encoding) {
          output.Write(StringHelper.yQ(signature, 0, signature.Length));
        }
        else {
          output.Write(signature);
        }
      }
    }

    /// <summary>
    /// Signs into a MemoryStream in opaque, unbuffered form, then encrypts that result, so the
    /// outer envelope wraps a signed-data entity. The two owner flags are forced off only for
    /// signing and restored in finally even if signing throws, so the encrypt step sees the
    /// caller's values. extraHeaders collects the signed-data headers and becomes EncryptMessage's
    /// inner header list.
    /// </summary>
    public void SignThenEncrypt(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      bool UseNoHdrs1 = processor.UseTransferEncoding;
      bool UseNoHdrs2 = processor.BufferInput;

      System.IO.MemoryStream ms = new System.IO.MemoryStream();

      ItemList extraHeaders = new ItemList();
      try {
        // UseTransferEncoding off selects the opaque path; BufferInput off keeps headers out of
        // ms, leaving them only in extraHeaders.
        processor.UseTransferEncoding = false;
        processor.BufferInput = false;
        SignMessage(input, (StreamWrapper)(System.IO.Stream)ms, headers, extraHeaders);
      }
      finally {
        processor.UseTransferEncoding = UseNoHdrs1;
        processor.BufferInput = UseNoHdrs2;
      }

      processor.PreparedHeaders = "Content-Type: application/pkcs7-mime; smime-type=signed-data; name=\"smime.p7m\"\r\n";
      if (processor.ApplyBase64Encoding) {
        processor.PreparedHeaders += "Content-Transfer-Encoding: base64\r\n";
      }

      processor.PreparedHeaders += "Content-Disposition: attachment; filename=\"smime.p7m\"\r\n";

      // Writing left ms at its end; rewinding lets the encrypt step read the signed bytes from the
      // start.
      ms.Position = 0;

      EncryptMessage((StreamWrapper)(System.IO.Stream)ms, output, extraHeaders, messageHeaders);
    }

    /// <summary>
    /// Needs a signing certificate because DecryptContent opens its store from SigningCertificate
    /// settings. Input is read whole, passed through FixLineEndings, decrypted into memory, and
    /// WriteContent splits off inner headers before writing the body. The digest is computed over
    /// the input as read, before FixLineEndings.
    /// </summary>
    public void DecryptMessage(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      EnsureSigningCertificate();
      byte[] msg = SmimeProcessor.ReadAllBytes(input);
      System.IO.MemoryStream emdStream = new System.IO.MemoryStream();

      DecryptContent(FixLineEndings(msg), emdStream);

      processor.ComputeDigest(msg);

      WriteContent(emdStream.ToArray(), (System.IO.Stream)output);
    }

    /// <summary>
    /// When the parsed message has at most one part it is verified as opaque signed data; otherwise
    /// part 0 is the signed content and part 1 the detached signature. Either way the content bytes
    /// are digested, written through WriteContent, and the signer handle is passed to
    /// SignerCertificate.z before the finally block frees it.
    /// </summary>
    public void VerifyMessage(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      int cbsig = 0;
      uint dwFlags = (uint)0;

      MimeDocument qContent = processor.Buffer;

      // Open a message to decode.
      nsoftware.Sys.Internal.Public.SMIMECryptProv smimeCryptProv = new nsoftware.Sys.Internal.Public.SMIMECryptProv(processor.CryptoServiceProvider, 0xF0000000);
      // Starts at zero so the finally block frees a context only once a handle has been assigned.
      IntPtr phCertStore = IntPtr.Zero;

      byte[] msg = SmimeProcessor.ReadAllBytes(input);
      nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA cvmp;
      try {
        cvmp = new nsoftware.Sys.Internal.Public.CRYPT_VERIFY_MESSAGE_PARA();
        cvmp.cbSize = Marshal.SizeOf(cvmp);

        cvmp.dwMsgAndCertEncodingType = (uint)65537;
        cvmp.hCryptProv = smimeCryptProv.Deref();

        // A signer already on the owner is supplied through the callback and its handle; otherwise
        // SignerCertificate is replaced by an empty CertStoreSettings and no callback is given, so
        // the native call looks up the signer itself.
        if (HasSignerCertificate()) {
          cvmp.pfnGetSignerCertificate = signerCertificateCallback;
          cvmp.pvGetArg = processor.SignerCertificate.WW();
        }
        else {
          processor.SignerCertificate = new CertStoreSettings();
          cvmp.pfnGetSignerCertificate = null;
          cvmp.pvGetArg = IntPtr.Zero;
        }

        phCertStore = processor.SignerCertificate.WW();

        // Loads the raw input into the shared document with the owner's headers as root, so the
        // part count can pick the path.
        qContent.RunAction(5);
        qContent.SetContentBytes(msg);
        qContent.SetRootName(processor.GetHeaders());
        qContent.RunAction(2);

        if ((qContent.GetPartCount() <= 1)) {
          msg = NormalizeBase64(msg);
          // First call passes no output buffer and only reports the content size in cbsig; the
          // second fills a buffer of that size.
          if (!(nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref cvmp, dwFlags,
            msg, ref cbsig, phCertStore))) {
            throw new ArchiveException(nsoftware.Sys.Internal.Public.RtlLib.GetLastError(),
              nsoftware.Sys.Internal.Public.RtlLib.FormatLastError());
          }

          var Content = new byte[cbsig];

          if (!(nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyMessageSignature(ref cvmp, dwFlags,
            msg, Content, cbsig, phCertStore))) {
            throw new ArchiveException(nsoftware.Sys.Internal.Public.RtlLib.GetLastError(),
              nsoftware.Sys.Internal.Public.RtlLib.FormatLastError());
          }

          msg = new byte[cbsig];
          Array.Copy(Content, 0, msg, 0, cbsig);
          processor.ComputeDigest(msg);

          WriteContent(msg, (System.IO.Stream)output);
        }
        else {
          // The signed bytes are rebuilt as part 0's header text, the delimiter and part 0's body,
          // which must match byte for byte what the signer hashed.
          byte[] surt = new ByteBuffer().AssignBytes(StringHelper.wr(qContent.GetPart(0).v()))
            .Append(ByteConstants.HeaderDelimiter).Append(qContent.ExtractPartBytes(0)).ToArray();
          cbsig = surt.Length;
          byte[] qmcont = qContent.GetPart(1).qq();

          if (!(nsoftware.Sys.Internal.Public.SystemCrypto.CryptVerifyDetachedMessageSignature(ref cvmp, dwFlags, qmcont,
            surt, cbsig, phCertStore))) {
            throw new ArchiveException(nsoftware.Sys.Internal.Public.RtlLib.GetLastError(),
              nsoftware.Sys.Internal.Public.RtlLib.FormatLastError());
          }

          msg = new byte[cbsig];
          Array.Copy(surt, 0, msg, 0, cbsig);
          processor.ComputeDigest(msg);

          WriteContent(msg, (System.IO.Stream)output);
        }

        processor.SignerCertificate.z(phCertStore);
      }
      finally {
        // Runs on each exit path, including a failed verification.
        smimeCryptProv.Release();

        if ((phCertStore != IntPtr.Zero)) {
          nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateContext(phCertStore);
        }
      }
    }

    /// <summary>
    /// Decrypts into memory and verifies the recovered entity, so output receives verified content;
    /// the owner's digest ends up as the one VerifyMessage computes, since it runs last.
    /// </summary>
    public void DecryptAndVerify(StreamWrapper input, StreamWrapper output, ItemList headers, ItemList messageHeaders) {
      MemoryOutputStream encryptResult = new MemoryOutputStream();
      ItemList encryptExtraHeaders = new ItemList();

      DecryptMessage(input, encryptResult, headers, encryptExtraHeaders);

      BufferStream decryptContent = new BufferStream(encryptResult.x());

      VerifyMessage(decryptContent, output, encryptExtraHeaders, messageHeaders);
    }

    /// <summary>
    /// Creates a certificate context for each encryption certificate that has data, then calls
    /// EncryptData with the whole phRecip array. Entries without data leave a zero slot rather than
    /// shrinking the array, so slot i always matches certificate i.
    /// </summary>
    private byte[] EncryptContent(byte[] data) {
      nsoftware.Sys.Internal.Public.SMIMECryptProv smimeCryptProv =
        new nsoftware.Sys.Internal.Public.SMIMECryptProv(processor.CryptoServiceProvider);
      IntPtr[] phRecip = new IntPtr[processor.EncryptionCertificates.GetCount()];
      int nCerts = 0;

      try {
      for (int i = 0; i < processor.EncryptionCertificates.GetCount(); i++) {
        if ((!(((CertStoreSettings) processor.EncryptionCertificates.GetAt(i)).v() == null) && (((CertStoreSettings) processor.EncryptionCertificates.GetAt(i)).v().Length > 0))) {
          byte[] certBytes = ((CertStoreSettings) processor.EncryptionCertificates.GetAt(i)).v();

          var urt = new ByteBuffer().AssignBytes(certBytes);
          byte[] beginMarker = StringHelper.wr("-----BEGIN CERTIFICATE-----");
          int ofs1 = urt.IndexOfBytes(beginMarker);
          if (!(ofs1 == -1)) {
            byte[] endMarker = StringHelper.wr("-----END CERTIFICATE-----");
            int ofs2 = urt.IndexOfBytes(endMarker);
            if (!(ofs2 == -1)) {
              // Keeps only the text between the markers. Example: markers at 0 and 1000 keep the
              // bytes from 27, the begin marker's length, up to 1000.
              certBytes = urt.Slice(ofs1 + beginMarker.Length, ofs2);
            }
          }

          // Input with every byte at 127 or below goes through ToBase64Bytes; any byte above 127
          // leaves certBytes unchanged.
          if (!(ContainsNonAscii(certBytes))) {
            certBytes = ToBase64Bytes(certBytes);
          }

          phRecip[i] = nsoftware.Sys.Internal.Public.WinSSL.CertCreateCertificateContext((uint)65537, certBytes,
            certBytes.Length);

          // Fails with 10280 and the native error in hex; contexts already created are still freed
          // in finally.
          if (phRecip[i] == IntPtr.Zero) {
            throw new ArchiveException(10280, " Error " + nsoftware.Sys.Internal.Public.RtlLib.GetLastError().ToString("x") + ".");
          }

          nCerts++;
        }
        else {
          phRecip[i] = IntPtr.Zero;
        }
      }

      byte[] encrypted =
        nsoftware.Sys.Internal.Public.SystemCrypto.EncryptData(StringHelper.wr(processor.CipherAlgorithmName), data, phRecip, processor.KeySize, smimeCryptProv);

      return encrypted;
      }
      finally {
        // Frees the provider and every non-zero recipient slot on success and failure alike.
        smimeCryptProv.Release();
        for (int i = 0; i < phRecip.Length; i++) {
          if (phRecip[i] != IntPtr.Zero) {
            nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateContext(phRecip[i]);
          }
        }
      }
    }

    /// <summary>
    /// Opens a store through Cor from three SigningCertificate settings, decrypts with it and
    /// writes the plaintext to output. A zero store handle raises 271 before anything is decrypted;
    /// once open, bDV runs in finally.
    /// </summary>
    private void DecryptContent(byte[] encrypted, System.IO.Stream output) {
      Cor cryptEntries = new Cor();

      cryptEntries.QR(processor.SigningCertificate.T(), processor.SigningCertificate.F(), processor.SigningCertificate.B());

      var store = cryptEntries.bVb();
      if ((store == IntPtr.Zero)) {
        throw new ArchiveException(271, "Error opening certificate store.");
      }

      try {
        byte[] msg = nsoftware.Sys.Internal.Public.SystemCrypto.DecryptData(encrypted, store);

        output.Write(msg, 0, msg.Length);
      }
      finally {
        cryptEntries.bDV();
      }
    }

    /// <summary>
    /// Returns true at the first byte above 127; an empty array returns false.
    /// </summary>
    internal static bool ContainsNonAscii(byte[] data) {
      int i = 0;
      while (i < data.Length) {
        if ((data[i] > 127)) {
          return true;
        }
        i++;
      }

      return false;
    }

    /// <summary>
    /// Scans at most the first 5000 bytes. If each is 9, 10, 13, 32 or within 43 to 122, the data
    /// goes through ToBase64Bytes; the first byte outside that set returns the input unchanged.
    /// Example: data starting 0x30 0x82 comes back as is, since 0x82 is 130.
    /// </summary>
    internal static byte[] NormalizeBase64(byte[] data) {
      int busMax = 5000;
      if ((data.Length < 5000)) {
        busMax = data.Length;
      }

      int i = 0;
      while (i < busMax) {
        if (!((data[i] >= 43) || (data[i] == 32) || (data[i] == 13) || (data[i] == 10) || (data[i] == 9)) ||
            (data[i] > 122)) {
          return data;
        }

        i++;
      }

      return ToBase64Bytes(data);
    }

    /// <summary>
    /// Feeds data to a fresh BerBuffer through three calls and returns beJ's result; within this
    /// file it is reached only after a check that the bytes fit a text range.
    /// </summary>
    internal static byte[] ToBase64Bytes(byte[] data) {
      BerBuffer r = new BerBuffer(null, new object());
      r.I(data);
      r.m(1);
      r.Ky(1);
      byte[] result = r.beJ();
      return result;
    }

    /// <summary>
    /// Fails with 10222 before any input is read when the signing certificate handle is zero.
    /// </summary>
    private void EnsureSigningCertificate() {
      if ((processor.SigningCertificate.WW() == IntPtr.Zero)) {
        throw new ArchiveException(10222, "The digital id could not be found.");
      }
    }

    /// <summary>
    /// Only the first entry is checked; later entries without data are skipped by EncryptContent.
    /// </summary>
    private void EnsureEncryptionCertificates() {
      if ((((CertStoreSettings) processor.EncryptionCertificates.GetAt(0)).v() == null)) {
        throw new ArchiveException(10199, "The encryption certificate(s) could not be found.");
      }
    }

    /// <summary>
    /// False for a null certificate or a zero handle; VerifyMessage uses it to choose between
    /// supplying a known signer and letting the native call find one.
    /// </summary>
    private bool HasSignerCertificate() {
      bool result = true;
      if ((processor.SignerCertificate == null || processor.SignerCertificate.WW() == IntPtr.Zero)) {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Splits at the first HeaderTerminator: the bytes before it, minus the last two, become the
    /// owner's internal headers, and everything from the terminator index plus 4 goes to output.
    /// Example: terminator at 50 gives headers from bytes 0 to 52 and a body starting at 54. With
    /// no terminator ofs is 0, headers are left alone and the whole buffer is the body.
    /// </summary>
    private void WriteContent(byte[] data, System.IO.Stream output) {
      ByteBuffer mimeMsg = new ByteBuffer();
      mimeMsg.AssignBytes(data);
      int ofs = mimeMsg.IndexOfBytes(ByteConstants.HeaderTerminator);

      ofs = ofs == -1 ? 0 : ofs + 4;

      if (!(ofs < 2)) {
        processor.SetInternalHeaders(StringHelper.rG(mimeMsg.Slice(0, ofs - 2)));
      }

      byte[] result = mimeMsg.SliceFrom(ofs);

      // An empty body counts only when the leading text looks like headers; otherwise the split is
      // undone.
      if (!(result.Length != 0 || SecureMimeDecoder.LooksLikeHeaders(mimeMsg.Slice(0, ofs - 2), true))) {
        // no separator between headers and body was found, so the whole message is the content
        result = mimeMsg.ToArray();
        processor.SetInternalHeaders("");
      }

      output.Write(result, 0, result.Length);
    }

    /// <summary>
    /// Same 5000-byte scan as NormalizeBase64, but picks between two conversions: StringHelper.q
    /// when a byte outside the set is found, StringHelper.d when every scanned byte is in it.
    /// </summary>
    internal static byte[] FixLineEndings(byte[] data) {
      int busMax = 5000;
      if ((data.Length < 5000)) {
        busMax = data.Length;
      }

      int i = 0;
      while (i < busMax) {
        if (!((data[i] >= 43) || (data[i] == 32) || (data[i] == 13) || (data[i] == 10) || (data[i] == 9)) ||
            (data[i] > 122)) {
          return StringHelper.q(data);
        }

        i++;
      }

      return StringHelper.d(data);
    }
  }

  /// <summary>
  /// Pop3Client subclass that owns its own SmimeProcessor2 and sends security-related configuration
  /// keys to it.
  /// </summary>
  internal sealed class CryptoSettingsProvider : Pop3Client {
    internal SmimeProcessor2 Options;

    public CryptoSettingsProvider (object owner, object context) : base (owner, context) {
      this.Options = new SmimeProcessor2(owner, context);
    }

    public void SetOption(string value) {
      this.Options.SetHashAlgorithm(value);
    }

    /// <summary>
    /// UseCryptoAPI or UseInternalSecurityAPI with a value is applied to the options and then to
    /// the base, returning the base result. Their bare forms and the PSS and OAEP keys are answered
    /// by the options alone. LocalFile bare returns the target path, LocalFile with a value sets it
    /// and returns an empty string, and any other key goes to the base.
    /// </summary>
    protected internal override string GetOption(ConfigEntry entry) {
      if (!entry.IsBareKey() && (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI"))) {
        this.Options.GetSettingValue(entry);

        return base.GetOption(entry);
      }
      else if (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI") || entry.KeyIs("UsePSS") || entry.KeyIs("UseOAEP") ||
               entry.KeyIs("RequirePSS") || entry.KeyIs("RequireOAEP") || entry.KeyIs("OAEPRSAHashAlgorithm") ||
               entry.KeyIs("OAEPMGF1HashAlgorithm") || entry.KeyIs("OAEPParams")) {
        return this.Options.GetSettingValue(entry);
      }
      else if (!entry.KeyIs("LocalFile")) {
        return base.GetOption(entry);
      }
      else if (entry.IsBareKey()) {
        return GetTargetPath();
      }

      this.SetTargetPath(entry.GetValue());

      return "";
    }
  }

  /// <summary>
  /// MailComponentBase subclass whose setters each forward one value to its own SmimeProcessor2:
  /// certificate inclusion, cipher, hash and UseBase64.
  /// </summary>
  internal sealed class RsaSettingsAdapter : MailComponentBase {
    internal SmimeProcessor2 Options;

    public RsaSettingsAdapter (object owner, object context) : base (owner, context) {
      this.Options = new SmimeProcessor2(owner, context);
    }

    public void SetEnabled(bool value) {
      this.Options.SetIncludeCertificates(value);
    }

    public void SetTextValue(string value) {
      this.Options.SetCipherAlgorithm(value);
    }

    public void SetHashOption(string value) {
      this.Options.SetHashAlgorithm(value);
    }

    public void SetFlag(bool value) {
      this.Options.SetUseBase64(value);
    }

    /// <summary>
    /// Same routing as CryptoSettingsProvider.GetOption without the LocalFile branch: valued crypto
    /// API keys reach both options and base, the other listed keys only the options, and the rest
    /// only the base.
    /// </summary>
    protected internal override string GetPaddingMode(ConfigEntry entry) {
      if (!entry.IsBareKey() && (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI"))) {
        this.Options.GetSettingValue(entry);

        return base.GetPaddingMode(entry);
      }
      else if (entry.KeyIs("UseCryptoAPI") || entry.KeyIs("UseInternalSecurityAPI") || entry.KeyIs("UsePSS") || entry.KeyIs("UseOAEP") ||
               entry.KeyIs("RequirePSS") || entry.KeyIs("RequireOAEP") || entry.KeyIs("OAEPRSAHashAlgorithm") ||
               entry.KeyIs("OAEPMGF1HashAlgorithm") || entry.KeyIs("OAEPParams")) {
        return this.Options.GetSettingValue(entry);
      }

      return base.GetPaddingMode(entry);
    }
  }

  /// <summary>
  /// Fills caller buffers from one RNGCryptoServiceProvider created in the constructor; each call
  /// overwrites the whole buffer.
  /// </summary>
  internal sealed class RandomBytesSource {
    private System.Security.Cryptography.RNGCryptoServiceProvider rng;

    public RandomBytesSource () {
      this.rng = new System.Security.Cryptography.RNGCryptoServiceProvider();
    }

    public void FillRandomBytes(byte[] buffer) {
      rng.GetBytes(buffer);
    }
  }
}
