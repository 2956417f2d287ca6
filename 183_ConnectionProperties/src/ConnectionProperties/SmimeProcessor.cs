/*
 * Runs an S/MIME message through a fixed chain of stages: decrypt, decompress when the compressed
 * layer sits outside the signature, verify, decompress when it sits inside, then undo the transfer
 * encoding and write the result to the output stream. Data enters either through ProcessMessage,
 * which pulls from a stream, or through ProcessChunk, which has data pushed to it. Each stage
 * strips one inner header block with ExtractHeaders and reads currentHeaders to decide whether to
 * create a SmimeDecryptor, ContentDecompressor or CmsSignatureVerifier. Each helper is handed this
 * instance, and while a helper exists its stage passes bytes to it instead of calling the next
 * stage directly. Once input ends, the helpers are finished in stage order, the digest is taken
 * and the output is flushed; FinishOutput must be called separately to close it.
 */
using System;
using System.IO;
using System.Net.Security;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Windows.Forms;
using System.Data.Common;
using System.Management;
using System.Web.UI;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Security.Authentication;
using System.Transactions;
using System.Web;
using System.Xml.Serialization;
using System.Globalization;



namespace ConnectionProperties {
  /// <summary>
  /// The base class is handed syncRoot and supplies WaitMilliseconds and WaitUntilDeadline, which
  /// the streaming loop and the finishing steps call.
  /// </summary>
  internal sealed class SmimeProcessor : TimedConfigurableBase, ISmimeSink {
    /// <summary>
    /// Header detection, required encryption and required signature are all off, so decryption and
    /// verification start only if SetUseMasterThread or SetVerificationStarted switched them on
    /// beforehand.
    /// </summary>
    internal SmimeProcessor(IMimeContext context, Object syncRoot, BodyStream output) : this(context, syncRoot, output, false, false, false) {
    }

    internal SmimeProcessor(IMimeContext context, Object syncRoot, BodyStream output, bool detect) : this(context, syncRoot, output, detect, false, false) {
    }

    /// <summary>
    /// When false, the content-type tests in ProcessMessage and ProcessDecompressStage
    /// short-circuit, so a stage starts only if its flag (decrypting or verifying) was already set.
    /// </summary>
    private bool detectByHeaders = false;
    /// <summary>
    /// Selects the digest in InitDigest: 1 sha1, 2 md5 (skipped in FIPS mode), 3 sha-224, 4
    /// sha-256, 5 sha-384, 6 sha-512; 0 turns digesting off and makes GetDigest return an empty
    /// array.
    /// </summary>
    private int hashKind = 0;
    /// <summary>
    /// Set when a compressed-data layer is detected; compressedAfterSignature then records whether
    /// it was found before verification (false) or inside the signed content (true), which controls
    /// routing and finishing order.
    /// </summary>
    private bool compressionFound = false;
    private bool compressedAfterSignature = false;
    private bool persistOutput = true;
    private bool decrypting = false;
    /// <summary>
    /// One flag per layer whose inner header block has been stripped; AdvanceHeaderStage sets the
    /// first flag still false, in stage order.
    /// </summary>
    private bool decompressedHeadersFound = false;
    private bool decryptedHeadersFound = false;
    private bool verifiedHeadersFound = false;
    /// <summary>
    /// Keeps the content headers from being hashed more than once when content arrives over several
    /// chunks.
    /// </summary>
    private bool digestHeaderWritten = false;
    private bool stateFlag = true;
    private bool encapsulatedRaw = false;
    private bool requireEncryption = false;
    private bool requireSignature = false;
    private bool verifying = false;
    private bool allowLegacyCipher = true;
    private bool binaryContent = false;
    private bool securityApiMode = false;
    private bool verifyChain = false;
    private bool checkRevocation = false;

    /// <summary>
    /// Empty until finishing fills it, either from the digest engine or, while verifying, from the
    /// verifier's content digest.
    /// </summary>
    private byte[] digest = new byte[ 0];

    /// <summary>
    /// Headers passed to ProcessMessage; later given to MimePartReader when output is wrapped.
    /// </summary>
    private string originalHeaders = "";
    /// <summary>
    /// Header block that announced compressed data; GetSyncRoot returns it.
    /// </summary>
    private string compressedHeaders = "";
    /// <summary>
    /// Header block of the layer being handled now; it is cleared whenever a new layer starts, so
    /// the next ExtractHeaders call fills it from the inner content.
    /// </summary>
    private string currentHeaders = "";
    private string encryptedHeaders = "";
    private string encryptionAlgorithm = "";
    private string recipientInfo = "";
    private string outputPath = "";
    private string recipientCertText = "";
    private string recipientCertFile = "";
    private string signatureAlgorithm = "";
    private string signerName = "";
    private string verifyHeaders = "";
    private string signerInfo = "";
    private string signingTime = "";
    /// <summary>
    /// Collects bytes until a complete header block is found; it is set back to null after each
    /// block, so each layer starts with an empty buffer.
    /// </summary>
    private ByteBuffer headerBuffer = null;
    private bool chunkedAllowed = false;
    private bool base64TransferAllowed = true;

    private BodyStream output = null;
    private Certificate recipientCertificate = null;
    private ObjectList certificateChain = null;
    private Certificate rolloverCertificate = null;
    private ObjectList signerCertificates = null;
    private DigestEngine digestEngine = null;
    private SmimeDecryptor decryptor = null;
    private ContentDecompressor decompressor = null;
    private CmsSignatureVerifier verifier = null;

    /// <summary>
    /// Transfer-encoding is decided once, on the first content chunk; the decoder chosen then is
    /// used for every later chunk.
    /// </summary>
    private bool checkBase64 = true;
    private Base64Decoder base64Decoder = null;
    private bool checkQuotedPrintable = true;
    private QuotedPrintableDecoder quotedPrintableDecoder = null;
    private bool strictVerification = false;
    private bool allowWeakAlgorithms = false;
    private bool verifyAllCerts = false;
    private ILogger logger = null;
    /// <summary>
    /// Passed to MimePartReader when ProcessContentStage wraps the output.
    /// </summary>
    private int outputBufferSize = 0;
    private int decryptorStatus = 0;
    private IMimeContext context;
    private BodyStream inputReader = null;
    private bool ignoreExpiry = false;
    /// <summary>
    /// Comma-separated list checked by CheckSignatureAlgorithm after the verifier completes.
    /// </summary>
    private string requiredSignatureAlgorithms = "";
    private bool keepPartialOutput = false;

    /// <summary>
    /// Stores the settings only; the decryptor, decompressor and verifier are created later, once
    /// the headers show which layers are present.
    /// </summary>
    internal SmimeProcessor(IMimeContext context, Object syncRoot, BodyStream output, bool detect, bool encryptionRequired, bool signatureRequired) : base(syncRoot) {
      this.context = context;
      this.output = output;
      detectByHeaders = detect;
      requireEncryption = encryptionRequired;
      requireSignature = signatureRequired;
    }

      public void SetRequiredSignatureAlgorithms(string algorithms) {
      requiredSignatureAlgorithms = algorithms;
    }

    public void SetIgnoreExpiry(bool value) {
      ignoreExpiry = value;
    }

    /// <summary>
    /// While hashKind is 0 the result is empty even if the verifier stored a content digest;
    /// otherwise the stored digest is passed through StringUtil.D.
    /// </summary>
    public byte[] GetDigest() {
      byte[] result = this.hashKind != 0 ? StringUtil.D(digest, false) : new byte[ 0];
      return result;
    }

    public void SetHashKind(int kind) {
      this.hashKind = kind;
    }

    /// <summary>
    /// The certificate is always stored for decryptors created later; a decryptor that already
    /// exists receives it too, but only after certificate.KO() returns true, else PgpException
    /// 10222 is thrown.
    /// </summary>
    public void SetRecipientCertificate(Certificate certificate) {
      recipientCertificate = certificate;
      bool cond = this.decryptor == null || certificate == null;
      if (!cond) {
        cond = certificate.KO();
        if (!cond) {
          throw new PgpException(10222, "No digital id was specified.");
        }
        this.decryptor.a(certificate);
      }
    }

    /// <summary>
    /// Applied only when a decryptor is created, so it must be set before decryption starts.
    /// </summary>
    public void SetRolloverCertificate(Certificate certificate) {
      rolloverCertificate = certificate;
    }

    public string GetSyncRoot() {
      string result = compressedHeaders;
      return result;
    }

    /// <summary>
    /// Gives non-null content only once output is a MimePartReader, which happens when
    /// encapsulatedRaw was set or the caller passed one in.
    /// </summary>
    public byte[] IsMacOsPlatform() {
      byte[] result;
      bool cond = !(output is MimePartReader);
      if (!cond) {
        result = ((MimePartReader) output).GetContent();
      } else {
        result = null;
      }
      return result;
    }

    public string GetConfig() {
      string result;
      bool cond = !(output is MimePartReader);
      if (!cond) {
        result = ((MimePartReader) output).GetContentType();
      } else {
        result = "";
      }
      return result;
    }

    public string GetPartName() {
      string result;
      bool cond = !(output is MimePartReader);
      if (!cond) {
        result = ((MimePartReader) output).GetFileName();
      } else {
        result = "";
      }
      return result;
    }

    public string GetRecordFileName() {
      string result;
      bool cond = !(output is MimePartReader);
      if (!cond) {
        result = ((MimePartReader) output).GetUniquePath();
      } else {
        result = "";
      }
      return result;
    }

    public void SetPersistOutput(bool value) {
      persistOutput = value;
    }

    /// <summary>
    /// Stores the path that ProcessContentStage later gives to MimePartReader; nothing is measured
    /// here.
    /// </summary>
    public void MeasureLength(string path) {
      this.outputPath = path;
    }

    public void SetLogger(ILogger value) {
      logger = value;
    }

    /// <summary>
    /// Sets decrypting, which makes ProcessMessage and ProcessChunk decrypt whatever the headers
    /// say.
    /// </summary>
    public void SetUseMasterThread(bool value) {
      decrypting = value;
    }

    /// <summary>
    /// When set, an empty currentHeaders in ProcessDecryptStage is taken as a compressed layer.
    /// </summary>
    public void ApplySecurityApiMode(bool value) {
      securityApiMode = value;
    }

    /// <summary>
    /// Passed to the verifier's SetVerboseLogging when the verifier is created.
    /// </summary>
    public void SetVerifyChain(bool value) {
      verifyChain = value;
    }

    /// <summary>
    /// Passed to the verifier's SetValidateChain when the verifier is created.
    /// </summary>
    public void SetCheckRevocation(bool value) {
      checkRevocation = value;
    }

    public string GetUiCulture() {
      string result = encryptedHeaders;
      return result;
    }

    public string GetTimeoutValue() {
      string result = encryptionAlgorithm;
      return result;
    }

      /// <summary>
      /// Maps a content-encryption algorithm OID to a cipher name; RC2 needs a key size of 40, 64
      /// or 128. Any other pair, such as RC2 with size 56, returns the upper-cased OID unchanged. A
      /// null oid fails at ToUpper.
      /// </summary>
      public static string MapCipherName(string oid, int size)
      {
          oid = oid.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
          
          if (oid.Equals("1.2.840.113549.3.2") && size == 40)
          {
              return "RC2CBC40";
          }
          else if (oid.Equals("1.2.840.113549.3.2") && size == 64)
          {
              return "RC2CBC64";
          }
          else if (oid.Equals("1.2.840.113549.3.2") && size == 128)
          {
              return "RC2CBC128";
          }
          else if (oid.Equals("2.16.840.1.101.3.4.1.2"))
          {
              return "AESCBC128";
          }
          else if (oid.Equals("2.16.840.1.101.3.4.1.22"))
          {
              return "AESCBC192";
          }
          else if (oid.Equals("2.16.840.1.101.3.4.1.42"))
          {
              return "AESCBC256";
          }
          else if (oid.Equals("1.2.840.113549.3.7"))
          {
              return "3DES";
          }
          else if (oid.Equals("1.3.14.3.2.7"))
          {
              return "DES";
          }
          else
          {
              return oid;
          }
      }

    /// <summary>
    /// Returns recipientInfo, which is copied from the decryptor at finishing; nothing is thrown
    /// here.
    /// </summary>
    public string ThrowPendingErrors() {
      string result = recipientInfo;
      return result;
    }

    public string GetCurrentHeaders() {
      string result = currentHeaders;
      return result;
    }

    public void SetStateFlag(bool value) {
      stateFlag = value;
    }

    public void SetEncapsulatedRaw(bool value) {
      encapsulatedRaw = value;
    }

    public void SetRecipientCertText(string value) {
      recipientCertText = value;
    }

    public void SetRecipientCertFile(string value) {
      recipientCertFile = value;
    }

    public string GetVerifyHeaders() {
      string result = verifyHeaders;
      return result;
    }

    public string GetSignerInfo() {
      string result = signerInfo;
      return result;
    }

    public void SetVerificationStarted(bool value) {
      this.verifying = value;
    }

    /// <summary>
    /// Null until a verifier exists.
    /// </summary>
    public Certificate GetVerifierCertificate() {
      Certificate result = verifier != null ? verifier.GetSignerCertificate() : null;
      return result;
    }

    /// <summary>
    /// Stored for a verifier created later and forwarded at once to a verifier that already exists.
    /// </summary>
    public void SetCertificateChain(ObjectList chain) {
      this.certificateChain = chain;
      bool cond = this.verifier == null;
      if (!cond) {
        verifier.SetSignerCerts(chain);
      }
    }

    /// <summary>
    /// Creates the list on first use, then passes the whole list on again, so a live verifier sees
    /// every certificate added so far.
    /// </summary>
    public void AddCertificate(Certificate certificate) {
      bool cond = !(this.certificateChain == null);
      if (!cond) {
        certificateChain = new ObjectList( );
      }
      this.certificateChain.Add( certificate);
      this.SetCertificateChain(this.certificateChain);
    }

    public string GetSignatureAlgorithm() {
      string result = signatureAlgorithm;
      return result;
    }

    public string GetSignerName() {
      string result = signerName;
      return result;
    }

    public ObjectList GetSignerCertificates() {
      ObjectList result = signerCertificates;
      return result;
    }

    /// <summary>
    /// Passed to the verifier's SetCanonicalizeLineEndings.
    /// </summary>
    public void SetStrictVerification(bool value) {
      strictVerification = value;
    }

    public void SetAllowWeakAlgorithms(bool value) {
      allowWeakAlgorithms = value;
    }

    /// <summary>
    /// Passed to the verifier's SetRequireRsaPss.
    /// </summary>
    public void SetVerifyAllCerts(bool value) {
      verifyAllCerts = value;
    }

    public void SetOutputBufferSize(int size) {
      outputBufferSize = size;
    }

    public void SetAllowLegacyCipher(bool value) {
      allowLegacyCipher = value;
    }

    public bool IsBinaryContent() {
      bool result = binaryContent;
      return result;
    }

    public void SetChunkedAllowed(bool value) {
      chunkedAllowed = value;
    }

    public void SetBase64TransferAllowed(bool value) {
      base64TransferAllowed = value;
    }

    public void SetKeepPartialOutput(bool value) {
      keepPartialOutput = value;
    }

    /// <summary>
    /// Push entry point. Calls with last false feed data; a call with last true runs only the
    /// finishing steps and does not pass its bytes into the chain. There is no header detection
    /// here: decryption happens only if decrypting was set.
    /// </summary>
    public void ProcessChunk(byte[] data, int offset, int count, bool last) {
      string message;
      bool cond = last;
      if (!cond) {
        cond = !this.decrypting;
        if (!cond) {
          cond = !(this.decryptor == null);
          if (!cond) {
            // The decryptor is created lazily on the first chunk, with the same setup
            // ProcessMessage uses.
            this.decryptor = new SmimeDecryptor(context, this, recipientCertificate, recipientCertText, recipientCertFile);
            decryptor.O(allowLegacyCipher);
            decryptor.g(allowWeakAlgorithms);
            decryptor.E(logger);

            cond = this.rolloverCertificate == null;
            if(!cond) {
              decryptor.a(rolloverCertificate);
            }

            LogText(".input", "==Decryptor==\r\n   Cert         : " + (this.recipientCertificate != null ? ("Issuer(" + this.recipientCertificate.KS() + ") SeriNum(" + this.recipientCertificate.hK() + ") Subject(" + this.recipientCertificate.KR() + ")") : "Null") + "\r\n   RecipientCert: " + this.recipientCertText + "\r\n   RecipCertFile: " + this.recipientCertFile + "\r\n   RolloverCert : " + (this.rolloverCertificate != null ? ("Issuer(" + this.rolloverCertificate.KS() + ") SeriNum(" + this.rolloverCertificate.hK() + ") Subject(" + this.rolloverCertificate.KR() + ")") : "Null"));

            // Clearing the headers makes the decrypt stage read the decrypted content's own header
            // block, and InitDigest restarts the digest so it covers only the inner content.
            this.currentHeaders = "";
            InitDigest();
          }
          this.decryptor.g(data, offset, count);
        }
        else {
          // Checked on every unencrypted chunk, so with requireEncryption set the first such chunk
          // throws PgpException 773.
          cond = !requireEncryption;
          if (!cond) {
            message = "Encryption was expected, and an unencrypted message was received.";
            throw new PgpException(773, message);
          }
          ProcessDecryptStage(data, offset, count, false);
        }
      }
      // Finishing follows the routing of the stage methods: the decryptor, then a decompressor
      // found before verification, then the verifier, then a decompressor found inside the signed
      // content.
      cond = !last;
      if (!cond) {
        cond = this.decryptor == null;
        if (!cond) {
          LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
          decryptor.E();
          LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
          LogInfo(logger, 1, "Finished decrypting");
          this.encryptionAlgorithm = decryptor.w();
          this.recipientInfo = decryptor.c();
          this.binaryContent = decryptor.K();
          // Results are copied out so the getters still work after the decryptor is no longer in
          // use.
          this.decryptorStatus = decryptor.s();
        }
        cond = compressedAfterSignature || decompressor == null;
        if (!cond) {
          decompressor.O();
          LogInfo(logger, 1, "Finished decompressing");
        }
        cond = verifier == null;
        if (!cond) {
          verifier.Complete();
          LogInfo(logger, 1, "Finished verifying");
          this.signatureAlgorithm = verifier.GetDigestAlgorithmName();
          signerCertificates = verifier.GetMatchedSigners();
          this.digest = verifier.GetContentDigest();
          this.signerInfo = verifier.GetSignerName();
          this.signerName = verifier.GetSignatureAlgorithmName();
          this.signingTime = verifier.GetSigningTime();
          // The algorithm check runs only after signatureAlgorithm has been filled from the
          // verifier just above.
          cond = StringUtil.qR(requiredSignatureAlgorithms);
          if (!cond) {
            this.CheckSignatureAlgorithm();
          }
        }
        cond = !compressedAfterSignature || decompressor == null;
        if (!cond) {
          decompressor.O();
          LogInfo(logger, 1, "Finished decompressing");
        }
        // While verifying, the digest already came from the verifier, so the local engine's result
        // is not used.
        cond = this.verifying;
        if (!cond) {
          FinishDigest();
        }
        WaitUntilDeadline();
        cond = output == null;
        if (!cond) {
          try {
            output.Flush();
          } catch (System.IO.IOException writeError) {
            // Write failures are wrapped as PgpException 304, the same code that the content stage
            // and FinishOutput use.
            throw new PgpException(304, "Error writing data (" + PgpException.K(writeError, true) + ").");
          }
        }
      }
    }

    /// <summary>
    /// Pull entry point: detects decryption from the outer headers, reads all of input in chunks
    /// through the chain, then runs the same finishing steps as ProcessChunk.
    /// </summary>
    public void ProcessMessage(string headers, BodyStream input) {
      originalHeaders = headers;
      // The lower-cased headers must contain the line with a CRLF on both sides, so a
      // transfer-encoding header on the very first line does not match.
      bool cond = chunkedAllowed && originalHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("\r\ntransfer-encoding: chunked\r\n");
      if (cond) {
        input = new ArmoredInputStream(input);
      }
      currentHeaders = headers;
      LogText(".input", "==Headers==\r\n" + headers);
      // Decryption starts if decrypting is already set, or if detection is on and the headers
      // contain both "application/pkcs7-mime" and "enveloped-data" in any case; otherwise a
      // required encryption throws 773.
      cond = !decrypting && (!detectByHeaders || currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) == -1 || currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data", StringComparison.Ordinal) == -1);
      if (!cond) {
        LogInfo(logger, 1, "Beginning decryption");
        // The outer headers are kept for GetUiCulture before currentHeaders is cleared for the
        // inner layer.
        this.encryptedHeaders = currentHeaders;
        decrypting = true;
        this.decryptor = new SmimeDecryptor(context, this, recipientCertificate, recipientCertText, recipientCertFile);
        decryptor.O(allowLegacyCipher);
        decryptor.g(allowWeakAlgorithms);
        decryptor.E(logger);

        cond = !(this.rolloverCertificate == null);
        if (cond) {
          decryptor.a(rolloverCertificate);
        }

        this.LogText(".input", "==Decryptor==\r\n   Cert         : " + (this.recipientCertificate != null ? ("Issuer(" + this.recipientCertificate.KS() + ") SeriNum(" + this.recipientCertificate.hK() + ") Subject(" + this.recipientCertificate.KR() + ")") : "Null") + "\r\n   RecipientCert: " + this.recipientCertText + "\r\n   RecipCertFile: " + this.recipientCertFile + "\r\n   RolloverCert : " + (this.rolloverCertificate != null ? ("Issuer(" + this.rolloverCertificate.KS() + ") SeriNum(" + this.rolloverCertificate.hK() + ") Subject(" + this.rolloverCertificate.KR() + ")") : "Null"));

        this.currentHeaders = "";
        InitDigest();
      } else {
        cond = requireEncryption;
        if (cond) {
          string message = "Encryption was expected, and an unencrypted message was received.";
          throw new PgpException(773, message);
        }
      }
      this.LogText(".input", "\r\n\r\n==Input Content==\r\n");
      int read;
      // 262144 bytes (256 KiB) per read; the loop ends when Read returns zero or less.
      byte[] chunk = new byte[ 262144];
      try {
        while ((read = input.Read(chunk)) > 0) {
          LogData(".input", chunk, 0, read);
          this.LogText(".debug", "\r\n===Read " + read + " bytes===\r\n");
          LogData(".debug", chunk, 0, read);

          cond = !(decryptor == null);
          if (cond) {
            // Encrypted input goes to the decryptor; otherwise bytes enter the chain at the
            // decrypt stage with last false.
            decryptor.g(chunk, 0, read);
          } else {
            ProcessDecryptStage(chunk, 0, read, false);
          }

          // Called after every chunk, before the next read.
          WaitMilliseconds(0);
        }

        cond = !(decryptor == null);
        if (cond) {
          LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
          decryptor.E();
          LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
          LogInfo(logger, 1, "Finished decrypting");
          this.encryptionAlgorithm = decryptor.w();
          this.recipientInfo = decryptor.c();
          this.binaryContent = decryptor.K();
          this.decryptorStatus = decryptor.s();
        }
        cond = compressedAfterSignature || decompressor == null;
        if (!cond) {
          decompressor.O();
          LogInfo(logger, 1, "Finished decompressing");
        }
        cond = verifier == null;
        if (!cond) {
          verifier.Complete();
          LogInfo(logger, 1, "Finished verifying");
          this.signatureAlgorithm = verifier.GetDigestAlgorithmName();
          this.signerCertificates = verifier.GetMatchedSigners();
          this.digest = verifier.GetContentDigest();
          this.signerInfo = verifier.GetSignerName();
          this.signerName = verifier.GetSignatureAlgorithmName();
          this.signingTime = verifier.GetSigningTime();
          cond = !StringUtil.qR(this.requiredSignatureAlgorithms);
          if (cond) {
            CheckSignatureAlgorithm();
          }
        }
        cond = !compressedAfterSignature || decompressor == null;
        if (!cond) {
          decompressor.O();
          LogInfo(logger, 1, "Finished decompressing");
        }
        cond = verifying;
        if (!cond) {
          FinishDigest();
        }
        WaitUntilDeadline();
        cond = !(output == null);
        if (cond) {
          try {
            output.Flush();
          } catch (System.IO.IOException writeError) {
            throw new PgpException(304, "Error writing data (" + PgpException.K(writeError, true) + ").");
          }
        }
      } catch (System.IO.IOException ex) {
        cond = !StringUtil.qR(ex.Message);
        if (!cond) {
          throw new PgpException(ex, ex.ToString());
        } else {
          throw new PgpException(ex);
        }
      }
    }

    /// <summary>
    /// First stage. While decrypting, it buffers until the decrypted content's header block is
    /// complete, then looks for a compressed layer and routes the rest onward.
    /// </summary>
    public void ProcessDecryptStage(byte[] data, int offset, int count, bool last) {
      bool cond = !(decryptor == null);
      if (cond) {
        LogData(".decrypt", data, offset, count);
      }
      cond = !decrypting || decryptedHeadersFound;
      if (!cond) {
        // ExtractHeaders returns the bytes after the header block, or an empty array while it is
        // still buffering; the found flag tells which case applies.
        data = ExtractHeaders(data, offset, count, last);
        offset = 0;
        count = data.Length;
        cond = decryptedHeadersFound;
        if (!cond) {
          return;
        }

        cond = !StringUtil.qR(currentHeaders);
        if (cond) {
          LogInfo(logger, 2, "FoundDecryptedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
        }
      }

      // A compressed layer is recognised here only before any decompressor or verifier exists; one
      // found later is handled in ProcessVerifyStage.
      cond = decompressor != null || verifier != null;
      if (!cond) {

        // Decompression starts when the headers contain both "application/pkcs7-mime" and
        // "compressed-data", or when they are empty and securityApiMode is set.
        cond = !(currentHeaders.Length == 0 && securityApiMode) && (!(currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) != -1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", StringComparison.Ordinal) != -1));

        if (!cond) {
          this.compressedHeaders = currentHeaders;
          this.compressionFound = true;
          // false marks this decompressor as sitting before verification, so its finish call comes
          // before the verifier's.
          this.compressedAfterSignature = false;
          this.decompressor = new ContentDecompressor(this, currentHeaders, compressedAfterSignature);
          this.currentHeaders = "";
          this.InitDigest();

          LogInfo(logger, 1, "Beginning decompression");
        }
      }

      // A pre-signature decompressor takes the bytes; otherwise they go straight to the decompress
      // stage.
      cond = compressedAfterSignature || decompressor == null;
      if (!cond) {
        decompressor.b(data, offset, count);
      } else {
        ProcessDecompressStage(data, offset, count, last);
      }
    }

    /// <summary>
    /// Second stage. It strips the decompressed content's header block if a pre-signature
    /// decompressor ran, then decides whether verification starts and routes the bytes onward.
    /// </summary>
    public void ProcessDecompressStage(byte[] data, int offset, int count, bool last) {
      bool cond = !(decompressor == null || compressedAfterSignature);
      if (cond) {
        LogData(".decompress", data, offset, count);
      }
      cond = !compressionFound || compressedAfterSignature || decompressedHeadersFound;
      if (!cond) {
        data = this.ExtractHeaders(data, offset, count, last);
        offset = 0;
        count = data.Length;
        cond = decompressedHeadersFound;
        if (!cond) {
          return;
        }

        cond = !StringUtil.qR(currentHeaders);
        if (cond) {
          LogInfo(logger, 1, "FoundDecompressedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
        }
      }
      cond = !(verifier == null);
      if (!cond) {
        // Verification starts if verifying is already set, or if detection is on and the headers
        // contain "multipart/signed" or "signed-data"; otherwise requireSignature throws 773.
        cond = !verifying && (!detectByHeaders ||  currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed", StringComparison.Ordinal) == -1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-data", StringComparison.Ordinal) == -1);

        if (!cond) {
          LogInfo(logger, 1, "Beginning verification");
          verifyHeaders = currentHeaders;
          verifying = true;
          // The verifier gets the certificate chain collected so far, the signed layer's headers
          // and the expiry setting; the setters below map this class's flags onto it.
          verifier = new CmsSignatureVerifier(context, this, certificateChain, currentHeaders, ignoreExpiry);
          verifier.SetCanonicalizeLineEndings(strictVerification);
          verifier.SetRequireRsaPss(verifyAllCerts);
          verifier.SetInputReader(inputReader);
          verifier.SetLogger(logger);
          verifier.SetVerboseLogging(verifyChain);
          verifier.SetValidateChain(checkRevocation);

          // Cleared so the verify stage reads the signed content's own header block.
          currentHeaders = "";
        }
        else {
          cond = !requireSignature;
          if (!cond) {
            string message = "A signature was expected and not provided.";
            throw new PgpException(773, message);
          }
        }
      }

      cond = verifier == null;
      if (!cond) {
        verifier.ProcessData(data, offset, count);
      } else {
        ProcessVerifyStage(data, offset, count, last);
      }
    }

    /// <summary>
    /// Third stage. Once verification is running it strips the signed content's header block and
    /// checks it for a compressed layer nested inside the signature.
    /// </summary>
    public void ProcessVerifyStage(byte[] data, int offset, int count, bool last) {
      bool cond = !(verifier == null);
      if (cond) {
        LogData(".verify", data, offset, count);
      }
      cond = !verifying || verifiedHeadersFound;
      if (!cond) {
        data = ExtractHeaders(data, offset, count, last);
        offset = 0;
        count = data.Length;
        cond = verifiedHeadersFound;
        if (!cond) {
          return;
        }

        cond = !StringUtil.qR(currentHeaders);
        if (cond) {
          LogInfo(logger, 2, "FoundVerifiedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
        }
      }
      // Checked only while a verifier exists and no decompressor was created yet.
      cond = decompressor != null || verifier == null;
      if (!cond) {
        cond = currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) != -1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data", StringComparison.Ordinal) != -1;
        if (cond) {
          this.compressedHeaders = currentHeaders;
          this.compressionFound = true;
          // true routes this decompressor's input from here and delays its finish until after the
          // verifier completes.
          this.compressedAfterSignature = true;
          this.decompressor = new ContentDecompressor(this, currentHeaders, compressedAfterSignature);
          this.currentHeaders = "";
          InitDigest();

          LogInfo(logger, 1, "Beginning decompression");
        }
      }

      cond = !compressedAfterSignature || decompressor == null;
      if (!cond) {
        decompressor.b(data, offset, count);
      } else {
        ProcessContentStage(data, offset, count, last);
      }
    }

    /// <summary>
    /// Last stage: strips a post-signature decompressor's header block, feeds the digest, undoes
    /// base64 or quoted-printable transfer encoding and writes to output.
    /// </summary>
    public void ProcessContentStage(byte[] data, int offset, int count, bool last) {
      bool cond = !(decompressor == null || !compressedAfterSignature);
      if (cond) {
        LogData(".decompress", data, offset, count);
      }
      cond = !compressedAfterSignature || decompressedHeadersFound;
      if (!cond) {
        data = ExtractHeaders(data, offset, count, last);
        offset = 0;
        count = data.Length;
        cond = decompressedHeadersFound;
        if (!cond) {
          return;
        }
      }
      // The local digest is fed only when not verifying and hashKind is non-zero; the header block
      // plus a blank line is hashed once, then every chunk.
      cond = verifying || hashKind == 0;
      if (!cond) {
        cond = digestHeaderWritten;
        if (!cond) {
          UpdateDigest(StringUtil.nF(currentHeaders + "\r\n\r\n"));
          digestHeaderWritten = true;
        }

        // The range is passed through StringUtil.w and the result is then used from offset 0 to
        // its length.
        data = StringUtil.w(data, offset, count);
        offset = 0;
        count = data.Length;

        UpdateDigestRange(data, offset, count);
      }

      // The digest above sees the bytes before transfer decoding, since decoding happens only
      // after this point.
      cond = !checkBase64;
      if (!cond) {

        // Base64 decoding is chosen only if the headers name it, encapsulatedRaw is off and
        // base64TransferAllowed is on.
        cond = !(currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") && !encapsulatedRaw && base64TransferAllowed);
        if (!cond) {
          base64Decoder = new Base64Decoder();
          LogInfo(logger, 2, "The encapsulated message is Base64 encoded");
        }

        checkBase64 = false;
      }

      cond = !(base64Decoder != null);
      if (!cond) {
        data = base64Decoder.Decode(data, offset, count);
        offset = 0;
        count = data.Length;
      }

      cond = !checkQuotedPrintable;
      if (!cond) {

        // Quoted-printable is also gated by base64TransferAllowed, and like base64 it is decided
        // only once.
        cond = !(currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") && !encapsulatedRaw && base64TransferAllowed);
        if (!cond) {
          quotedPrintableDecoder = new QuotedPrintableDecoder();
          LogInfo(logger, 2, "The encapsulated message is quoted-printable encoded");
        }

        checkQuotedPrintable = false;
      }

      cond = !(quotedPrintableDecoder != null);
      if (!cond) {
        data = quotedPrintableDecoder.a(data, offset, count);
        offset = 0;
        count = data.Length;
      }

      // One-shot: on the first content chunk the existing output is wrapped in a MimePartReader,
      // and the flag is reset so later chunks do not wrap again. The transfer-encoding checks
      // above already saw the flag set.
      cond = !encapsulatedRaw;
      if (!cond) {
        encapsulatedRaw = false;
        // A recorder stream is attached only when a logger is present.
        BodyStream recorder = !(logger != null) ? null : (new DigestTeeStream(null, logger, ".dat"));
        output = new MimePartReader(this.outputPath, currentHeaders, persistOutput, recorder, output, context, originalHeaders, outputBufferSize);
        ((MimePartReader) output).SetWriteOriginal(keepPartialOutput);
      }
      try {
        output.Write(data, offset, count);
      } catch (System.IO.IOException writeError) {
        throw new PgpException(304, "Error writing data (" + PgpException.K(writeError, true) + ").");
      }
    }

    /// <summary>
    /// Closes output; the finishing steps only flush, so callers close through this method once
    /// processing is done.
    /// </summary>
    public void FinishOutput() {
      bool cond = !(output == null);
      if (!cond) {
      } else {
        try {
          output.Close();
        } catch (System.IO.IOException writeError) {
          throw new PgpException(304, "Error writing data (" + PgpException.K(writeError, true) + ").");
        }
      }
    }

    public void SetCurrentHeaders(string headers) {
      currentHeaders = headers;
    }

      /// <summary>
      /// Creates the engine for hashKind and calls c() on it. For hashKind 0, an unknown value, or
      /// md5 in FIPS mode, digestEngine is not replaced, so any earlier engine stays in place.
      /// </summary>
      private void InitDigest() {
      try {
        bool cond = !(this.hashKind == 2) || ConfigurableBase.UseFipsCompliant;
        if (!cond) {
          digestEngine = new DigestEngine("md5");
        }

        cond = !(this.hashKind == 1);
        if (!cond) {
          digestEngine = new DigestEngine("sha1");
        }

        cond = !(this.hashKind == 4);
        if (!cond) {
          digestEngine = new DigestEngine("sha-256");
        }

        cond = !(this.hashKind == 5);
        if (!cond) {
          digestEngine = new DigestEngine("sha-384");
        }

        cond = !(this.hashKind == 6);
        if (!cond) {
          digestEngine = new DigestEngine("sha-512");
        }

        cond = !(this.hashKind == 3);
        if (!cond) {
          digestEngine = new DigestEngine("sha-224");
        }

        cond = !(digestEngine != null);
        if (!cond) {
          digestEngine.c();
        }
      } catch (System.Exception ex) {
        // Any failure, including an unknown algorithm name, becomes PgpException 10220.
        throw new PgpException(10220, "Unknown crypto error: " + PgpException.c(ex));
      }
    }

    /// <summary>
    /// Both digest helpers do nothing when no engine was created.
    /// </summary>
    private void UpdateDigest(byte[] data) {
      bool cond = !(digestEngine != null);
      if (!cond) {
        digestEngine.c(data);
      }
    }

    private void UpdateDigestRange(byte[] data, int offset, int count) {
      bool cond = !(digestEngine != null);
      if (!cond) {
        digestEngine.a(data, offset, count);
      }
    }

    private void FinishDigest() {
      bool cond = !(digestEngine != null);
      if (!cond) {
        this.digest = digestEngine.K();
      }
    }

    /// <summary>
    /// Pure ASCII is converted with StringUtil.nM. Otherwise the bytes are decoded with
    /// StringUtil.ny, and that text is kept only if StringUtil.nU turns it back into bytes that
    /// StringUtil.H finds equal to the originals; if not, it falls back to nM.
    /// </summary>
    private string DecodeHeaderText(byte[] block) {
      bool ascii = true;
      for (int i = 0; i < block.Length; i++) {
        if ((block[i] & 0x80) != 0) {
          ascii = false;
          break;
        }
      }
      bool cond = !ascii;
      if (cond) {
        string decoded = StringUtil.ny(block);
        byte[] encoded = StringUtil.nU(decoded);
        bool mismatch = !StringUtil.H(block, encoded);
        if (!mismatch) {
          return decoded;
        } else {
          return StringUtil.nM(block);
        }
      } else {
        return StringUtil.nM(block);
      }
    }

    /// <summary>
    /// Shared by every stage: it finds the header block of the layer being processed, using the
    /// flags to know which one that is, and returns the bytes that follow it.
    /// </summary>
    private byte[] ExtractHeaders(byte[] data, int offset, int count, bool last) {
      bool cond = !(headerBuffer == null);
      if (!cond) {
        headerBuffer = new ByteBuffer();
      }
      this.headerBuffer.AppendRange(data, offset, count);
      // The end+4 skip below matches a four-byte separator. A separator at index 0 gives end 0 and
      // counts as not found.
      int end = this.headerBuffer.IndexOf(ConfigurableBase.DoubleCrLfBytes);
      byte[] result = new byte[ 0];
      bool test = !(end > 0);
      if (!test) {
        // A block that fails validation is not treated as headers: the whole buffer, separator
        // included, is returned as content and currentHeaders is left as it was.
        test = !IsValidHeaderBlock(this.headerBuffer.Slice(0, end), true);
        if (!test) {
          currentHeaders = DecodeHeaderText(this.headerBuffer.Slice(0, end));
          result = this.headerBuffer.SliceFrom(end+4);
        }
        else {
          result = this.headerBuffer.ToArray();
        }

        this.headerBuffer = null;
        this.AdvanceHeaderStage();
      }
      else {
        // Without a separator, buffering continues unless this is the last call, or more than 4096
        // bytes are held and the lines so far do not parse as headers. For example, 5000 buffered
        // bytes containing a line without a colon-style header are released as content.
        test = last || this.headerBuffer.GetLength() > 4096 && !IsValidHeaderBlock(this.headerBuffer.ToArray(), false);
        if (test) {
          result = this.headerBuffer.ToArray();
          this.headerBuffer = null;
          this.AdvanceHeaderStage();
        }
      }

      return result;
    }

    /// <summary>
    /// Marks the layer whose headers were just taken: decrypted, then decompressed before the
    /// signature, then verified; anything else counts as decompressed inside the signature. The
    /// order matches the stage order, because ExtractHeaders cannot tell which stage called it.
    /// </summary>
    private void AdvanceHeaderStage() {
      bool cond = !(decrypting && !decryptedHeadersFound);
      if (!cond) {
        decryptedHeadersFound = true;
      }
      else {
        cond = !(compressionFound && !compressedAfterSignature && !decompressedHeadersFound);
        if (!cond) {
          decompressedHeadersFound = true;
        }
        else {
          cond = !(verifying && !verifiedHeadersFound);
          if (!cond) {
            verifiedHeadersFound = true;
          }
          else {
            decompressedHeadersFound = true;
          }
        }
      }
    }

    /// <summary>
    /// With complete false, the block may end mid-line, so it is cut at its last CRLF; a block
    /// without any CRLF is rejected.
    /// </summary>
    public static bool IsValidHeaderBlock(byte[] block, bool complete) {
      bool cond = complete;
      if (!cond) {
        int lineEnd = ByteBuffer.LastIndexOf(block, ConfigurableBase.CrLfBytes);
        cond = lineEnd >= 0;
        if (!cond) {
          return false;
        }
        block = StringUtil.w(block, 0, lineEnd);
      }

      bool ascii = true;
      string text = "";
      for (int i = 0; i < block.Length; i++) {
        if ((block[i] & 0x80) != 0) {
          ascii = false;
          break;
        }
      }
      bool isAscii = ascii;
      if (!isAscii) {
        string decoded = StringUtil.ny(block);
        byte[] encoded = StringUtil.nU(decoded);
        bool mismatch = !StringUtil.H(block, encoded);
        if (!mismatch) {
          text = decoded;
        } else {
          // Non-ASCII bytes are accepted only when they decode and re-encode to identical bytes.
          return false;
        }
      } else {
        text = StringUtil.nM(block);
      }

      ObjectList headers = new ObjectList();
      string[] error = new string[] { null };
      HeaderReader.ParseHeadersInto(headers, text, error);
      // A parse error or zero parsed headers means the block is not a header block.
      bool parsed = error[ 0] == null && headers.Count != 0;
      if (!parsed) {
        return false;
      }

      for (int i = 0; i < headers.Count; i++) {
        string name = ((HeaderField) headers[ i]).O();
        for (int j = 0; j < name.Length; j++) {
          char ch = name[ j];
          // Tab and space are rejected first, so the second test leaves only 0x21 to 0x7E and
          // characters above 255. A name containing 0xE9, for example, is rejected.
          bool invalid = ch == '\r' || ch == '\n' || ch == 9 || ch == ' ';
          if (invalid) {
            return false;
          }
          invalid = ch >= ' ' && ch <= '~' || ch > 255 || ch == '\r' || ch == '\n' || ch == 9;
          if (!invalid) {
            return false;
          }         
        }
      }

      return true;
    }

    /// <summary>
    /// Writes only when a logger exists, target.YWz() is at least level and target.YWV() is true;
    /// stage progress uses level 1.
    /// </summary>
    static private void LogInfo(ILogger target, int level, string message) {
      bool cond = !(!(target == null) && target.YWz() >= level && target.YWV());
      if (!cond) {
        target.tt(level, message, "INFO");
      }
    }

    /// <summary>
    /// Text goes through StringUtil.nx and is written to the named channel, such as ".input" or
    /// ".debug", as bytes.
    /// </summary>
    private void LogText(string channel, string text) {
      bool cond = logger == null || !logger.YWV();
      if (!cond) {
        byte[] bytes = StringUtil.nx(text);
        logger.Wo(channel, bytes, 0, bytes.Length);
      }
    }

    private void LogData(string channel, byte[] data, int offset, int count) {
      bool cond = logger == null || !logger.YWV();
      if (!cond) {
        logger.Wo(channel, data, offset, count);
      }
    }

    /// <summary>
    /// Splits the list on commas and compares each entry with signatureAlgorithm after normalising
    /// both through AlgorithmNames.F. An entry that throws counts as no match, and if nothing
    /// matches PgpException 10194 is thrown.
    /// </summary>
    private void CheckSignatureAlgorithm() {
      string[] algorithms = StringUtil.Dm(requiredSignatureAlgorithms, ",");
      bool matched;
      int i;
      bool cond = !(algorithms!=null);
      if (!cond) {
          matched = false;

          for (i = 0; i < algorithms.Length; i++) {
            string algorithm = (string) algorithms[i];
            try {
              cond = !StringUtil.DP(AlgorithmNames.F(algorithm), AlgorithmNames.F(signatureAlgorithm));
              if (!cond) {
                matched = true;
                break;
              }
            } catch (System.Exception) {
            }
          }

          cond = matched;
          if (!cond) {
            throw new PgpException(10194, "The required signature algorithms are: " + requiredSignatureAlgorithms + " , but the signature algorithms is: " + signatureAlgorithm);
          }
      }
    }

    /// <summary>
    /// Scans indexes from offset up to, but not including, the smaller of count and 5000. For
    /// example, with count 10000 the scan stops at index 5000.
    /// </summary>
    public static bool LooksLikeText(byte[] data, int offset, int count) {
      int limit = 5000;
      bool binary;
      bool cond = !(count < 5000);
      if (!cond) {
        limit = count;
      }

      for (int i = offset; i < limit; i++) {
        // Bytes below 43 other than space, CR, LF and tab, and bytes above 122, mark the data as
        // binary; so '!' (33) or '{' (123) makes the result false.
        binary = data[ i] < 43 && data[ i] != 32 && data[ i] != 13 && data[ i] != 10 && data[ i] != 9 || data[ i] > 122;
        if (binary) {
          return false;
        }
      }
      return true;
    }

    public static byte[] colonSeparator = new byte[] {58};
  } 
} 
