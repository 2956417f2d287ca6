/*
 * Builds, sends and checks AS2 transmissions on top of the HTTP client it extends. A send starts
 * in BuildOutgoingMessage. It picks the payload (the document, a multipart bundle with
 * attachments, or a CEM exchange), settles the signature and MIC algorithms and assembles the AS2
 * headers. It then runs the payload through CryptoEngine for signing, encryption or compression,
 * or through a base64 MIME wrapper. SendData transmits the result, turns the HTTP reply into
 * ReceivedMdn and hands it to VerifyReceipt and CheckDisposition; ContentMic, micAlgorithm and
 * MessageId carry the expected digest and ID from the build step to that check. PostToFile writes
 * the request to a file instead, and ResumeSend stores it under an etag so it can be resent from
 * the byte offset the server reports.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ConnectionProperties
{
    /// <summary>
    /// Most setters only store a value in a field and validate nothing; AS2From and AS2To are
    /// checked only when BuildOutgoingMessage runs, so the identity setters can be called in any
    /// order before a send.
    /// </summary>
    internal class As2MessageSender : HttpRequestClient, IEdiSink, IPartHandler, IMimeContext
    {
    /// <summary>
    /// Set only when the owner passed to the constructor implements IEventListener; while it is
    /// null, every listener-forwarding method in this class returns without doing anything.
    /// </summary>
    private IEventListener listener;
    /// <summary>
    /// Digest of the content as sent. It is filled by the base64 path of BuildOutgoingMessage or
    /// from Crypto.O() after a build, and is restored by SetAccessToken when a stored request is
    /// resumed. CheckDisposition compares its text form with the MDN's Received-Content-MIC, and
    /// ResumeSend hex-encodes it into the etag.
    /// </summary>
    protected internal byte[] ContentMic = null;
    public DocumentInfo Document = new DocumentInfo();
    /// <summary>
    /// Holds the partner name and certificates for CEM exchanges; BuildCemRequest reads it when
    /// cemMode is 1 or 2, and the CEMRequestId and CEMNormalizeIssuer keys expose parts of it.
    /// </summary>
    private CemExchangeDocument cemDocument = new CemExchangeDocument();
    private string auxText = "";
    private string auxText2 = "";
    protected internal bool Enabled = true;
    public string As2From = "";
    public string As2To = "";
    public string As2Version = "1.2";
    public string MdnTo = "";
    /// <summary>
    /// Default receipt request: a signed receipt with sha-256 or sha1 as MIC algorithm. Besides
    /// going out in Disposition-Notification-Options, this text drives VerifyReceipt, which
    /// searches it for "signed-receipt-protocol" and "signed-receipt-micalg". It also supplies the
    /// signature algorithm through FindHashAlgorithm when none is set; for this default that lookup
    /// yields "sha-256" because it occurs before "sha1".
    /// </summary>
    public string MdnOptions = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
    /// <summary>
    /// A non-empty value means the MDN comes back asynchronously. BuildHeaders sends it as
    /// Receipt-delivery-option, and VerifyReceipt then does not expect a receipt in the HTTP reply
    /// unless the caller requires one.
    /// </summary>
    public string AsyncReceiptUrl = "";
    /// <summary>
    /// Set by BuildMultipartContent to the multipart/related type of the attachment bundle; when
    /// non-empty, BuildOutgoingMessage uses it instead of Document.j() as the content type. reset
    /// does not clear it.
    /// </summary>
    public string ContentTypeHeader = "";
    /// <summary>
    /// The last MDN received, built from the HTTP reply in SendData or from a file in
    /// ProcessMdnFile; ParseMdn, VerifyReceipt and CheckDisposition all read it, so it must be set
    /// before they run.
    /// </summary>
    protected internal MimeSignedMessage ReceivedMdn = null;
    protected internal MimeSignedMessage MdnMessage = new MimeSignedMessage();
    /// <summary>
    /// Matched by substring in HasLogOption; it starts as LogAll, so every log category is on until
    /// it is changed.
    /// </summary>
    private string logOptions = LogAll;
    /// <summary>
    /// When true, request headers are written to a separate ".headers" log instead of being placed
    /// in front of the body in the ".req" log.
    /// </summary>
    private bool logHeadersSeparately = false;
    /// <summary>
    /// Empty until set. ResolveSignatureAlgorithm fills it from MdnOptions before each build and
    /// lowercases it, and ResolveMicAlgorithm maps the result to a micAlgorithm code.
    /// </summary>
    public string signatureAlgorithm = "";
    protected internal LogWriter Logger = null;
    public string CertificateFile = "";
    /// <summary>
    /// A non-empty value makes RetryMessage go through ResumeSend, which stores the request files
    /// in this directory under the etag name.
    /// </summary>
    public string restartDir = "";
    /// <summary>
    /// Only 0 or 1 get through SetCompressionFormat; BuildOutgoingMessage compresses when getHost
    /// returns 1.
    /// </summary>
    public int CompressionFormat = 0;
    /// <summary>
    /// Extra parts, each read back as a NodeHandler; when the list is non-empty,
    /// BuildMultipartContent bundles the document and these into one multipart/related body.
    /// </summary>
    private ObjectList attachments = new ObjectList();
    /// <summary>
    /// Certificate trusted for the receipt signature. VerifyReceipt overwrites it with the
    /// certificate that verified the MDN, and PrepareInSituRequest can replace it with one loaded
    /// from the InSitu request directory.
    /// </summary>
    public Certificate VerifyingCert = null;
    /// <summary>
    /// Receives the certificate from SetVerifyingCert instead of VerifyingCert when
    /// receiptSignerCertType is 1; both go into the receipt trust list whenever they are set.
    /// </summary>
    private Certificate receiptSignerCert = null;
    private int receiptSignerCertType = 0;
    /// <summary>
    /// MessageId of the previous build. When the next build finds MessageId unchanged, it
    /// regenerates it, so two builds in a row never send the same ID.
    /// </summary>
    private string lastMessageId = "";
    /// <summary>
    /// Form of the message ID used in log and file names: hashed by ComputeHashId when hashLogNames
    /// is on, otherwise passed through ProfileLoader.EncodeFileName in AppendHeaderValue.
    /// </summary>
    public string EncodedMessageId = "";
    public string MessageId = "";
    private bool hashLogNames = false;
    /// <summary>
    /// AppendHeaderValue wraps EncodedMessageId in braces while this is true, which is the default.
    /// </summary>
    private bool quoteEncodedMessageId = true;
    /// <summary>
    /// True only after SetTokenType stored a caller's ID verbatim; CreateMessageId and
    /// RegenerateMessageId clear it.
    /// </summary>
    protected internal bool FixedMessageId = false;
    private bool binarySignature = false;
    /// <summary>
    /// headerNames and headerValues are parallel lists: the value for headerNames[i] is
    /// headerValues[i]. FindHeaderIndex searches the names, and callers index the values with its
    /// result.
    /// </summary>
    private ObjectList headerNames = new ObjectList();
    private ObjectList headerValues = new ObjectList();
    public string Subject = "";
    protected internal string DebugInfo = "";
    /// <summary>
    /// These header names are fields so they can be changed. An empty As2ToHeader drops the
    /// identity, version, features, Date, Subject and Message-Id headers in BuildHeaders and skips
    /// the AS2To check; an empty As2FromHeader skips only the AS2From check.
    /// </summary>
    protected internal string As2FromHeader = "AS2-From";
    protected internal string As2ToHeader = "AS2-To";
    protected internal string As2VersionHeader = "AS2-Version";
    protected internal string EdiintFeaturesHeader = "EDIINT-Features";
    protected internal string EdiintFeaturesValue = "CEM, multiple-attachments, AS2-Reliability";
    /// <summary>
    /// Selects part encoding 2 instead of 4 for multipart parts. It also triggers the MIME wrapping
    /// path in BuildOutgoingMessage when nothing is signed, encrypted or compressed, and is passed
    /// to Crypto.g otherwise.
    /// </summary>
    protected internal bool ApplyBase64Encoding = false;
    /// <summary>
    /// Filled by InitStandardHeaders. Custom headers with these names are never copied by the
    /// custom-header loop in BuildHeaders, because BuildHeaders or ApplyHttpHeaders emit them, or,
    /// for Host and Content-Length, they are left out on purpose.
    /// </summary>
    private string[] knownHeaderNames = new string[16];
    /// <summary>
    /// Header block for the current request: BuildHeaders output plus the content headers added in
    /// BuildOutgoingMessage. SendData passes it to setOtherHeaders, and ResumeSend saves it to the
    /// .headers file and later prefixes Etag and Content-Range to it.
    /// </summary>
    protected internal string OutgoingHeaders = "";
    /// <summary>
    /// Name of a stored request in restartDir. When it is empty, ResumeSend builds and stores a new
    /// request; otherwise it resends the stored files of that name.
    /// </summary>
    private string etag = "";
    private bool acceptAnySignerCert = false;
    /// <summary>
    /// When this is 1, SetSigningCert and GetSigningCert use base.n instead of the base
    /// implementation.
    /// </summary>
    private int sslAcceptServerCertType = 0;
    /// <summary>
    /// Reused for every multipart build; BuildMultipartContent clears its part list first, so parts
    /// from an earlier build are not carried over.
    /// </summary>
    private MimeMessage mimeMessage = null;
    protected internal CryptoEngine Crypto = null;
    /// <summary>
    /// When set, BufferMessageData spools into a temp file in this directory instead of memory.
    /// </summary>
    private string encodeToTempDir = "";
    /// <summary>
    /// Holds the spool file from BufferMessageData until SendData or PostToFile call tempFile.a()
    /// on it and clear the field.
    /// </summary>
    private FilePath tempFile = null;
    private bool sendContentTransferEncoding = true;
    /// <summary>
    /// Byte count of the last BufferMessageData run; PostToFile uses it as the Content-Length.
    /// </summary>
    private long encodedLength = 0L;
    /// <summary>
    /// With includeHeaders, PostToFile writes the output of encodeHeaders("POST") ahead of the
    /// body. Without it, PostToFile writes only the body and keeps the built headers in
    /// messageHeaders for the MessageHeaders key.
    /// </summary>
    private bool includeHeaders = true;
    private string messageHeaders = "";
    /// <summary>
    /// 0 sends the document, 1 a CEM request with certificates, 2 a CEM response. Only the
    /// PostToFile key sets it, and it goes back to 0 after that single post, even when the post
    /// fails.
    /// </summary>
    private int cemMode = 0;
    private string customData = "";
    /// <summary>
    /// When false, CheckDisposition turns processed/warning dispositions into exceptions, except
    /// duplicate-document.
    /// </summary>
    private bool allowMdnWarnings = false;
    /// <summary>
    /// Chooses quoted or bare parameter values in the Content-Disposition and Content-Type headers
    /// built here; when false, double quotes are also stripped from the header text taken from
    /// Crypto.y().
    /// </summary>
    private bool useQuotesInHeaders = true;
    private bool normalizeMic = false;
    private bool acceptAnyHashAlgorithm = false;
    private string requiredSignatureAlgorithms = "";
    private string rsaHashAlgorithm = "sha256";
    private string mgf1HashAlgorithm = "";
    private string oaepParams = "";
    private SmimeProcessor smime = null;
    /// <summary>
    /// Code of the hash behind ContentMic: 0 none, 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384,
    /// 6 sha-512. ResolveMicAlgorithm, SetAccessToken, FormatOriginalMic and CheckDisposition all
    /// use this numbering and must stay in step.
    /// </summary>
    private int micAlgorithm = 0;
    /// <summary>
    /// ContentBuffer collects the bytes reported to raiseBytesReceived, and ReceiptBuffer collects
    /// the chunks given to receiveData. SendData creates them, ContentBuffer only for an InSitu
    /// test, and WriteInSituFile copies them into status files.
    /// </summary>
    protected internal ByteBuffer ContentBuffer = null;
    protected internal ByteBuffer ReceiptBuffer = null;
    /// <summary>
    /// Directories and identity for InSitu tests, set by the InSitu-* keys. PrepareInSituRequest or
    /// the InSitu-File key copy them into a new InSituInfo, and a non-empty InSituMyId makes
    /// ParseMdn look for a matching test.
    /// </summary>
    protected internal string InSituMyId = "";
    protected internal string InSituDataDir = "";
    protected internal string InSituRequestDir = "";
    protected internal string InSituLogDir = "";
    protected internal string InSituStatusDir = "";
    protected internal string InSituArchiveDir = "";
    protected internal string InSituPayloadDir = "";
    /// <summary>
    /// A non-null InSituTest makes the send and receipt steps write InSitu files; reset clears it
    /// but leaves InSituInfo in place.
    /// </summary>
    protected InSituTest InSituTest = null;
    protected InSituInfo InSituInfo = null;
    /// <summary>
    /// Set from requireReceipt at the start of VerifyReceipt and cleared at its normal end;
    /// WriteInSituFile reads it to choose between the full MDN and the notification or reply bytes.
    /// </summary>
    private bool expectReceipt = false;

	// ***************************************** Constructors *****************************************

	public As2MessageSender(object owner, object syncRoot) : base(owner, syncRoot)
	{
        bool bro;
        // An owner that does not implement IEventListener leaves listener null; the sender still
        // works but raises no events.
        bro = !(owner is IEventListener);
        if (!bro)
        {
            listener = (IEventListener)owner;
        }

		Logger = new LogWriter(this);
		// mimeMessage and Crypto receive the same syncRoot object as the base client.
		mimeMessage = new MimeMessage(null, syncRoot);
		Crypto = new CryptoEngine(syncRoot);

		// The new ID is two StringUtil.a() values joined by '@', so MessageId holds an '@' before
		// any setter runs, which RegenerateMessageId relies on to locate its position.
		CreateMessageId();
		// InitStandardHeaders reads the header-name fields, which the field initializers have
		// already set at this point; a subclass override would run here, before the subclass
		// constructor body.
		InitStandardHeaders();

		// These defaults go through the base client's setters and can be changed afterwards; the
		// UserAgent key in processConfigOption replaces the agent string.
		setHttpVersion("1.1");
		setUserAgent("IPWorks EDI AS2Sender Component - www.edi-vendor.example");
        eC(262144);
		Logger.c("%Timestamp%-sent");
	}

    /// <summary>
    /// Fills knownHeaderNames, the names that the custom-header loop in BuildHeaders skips. The
    /// array size and the number of assignments must match, or an extra assignment throws
    /// IndexOutOfRangeException. The AS2 names are copied from the fields at call time, so changing
    /// As2ToHeader or its siblings later leaves the old names in the list until this runs again.
    /// </summary>
    protected internal virtual void InitStandardHeaders()
    {
        int i = 0; //16 elements
        knownHeaderNames[i++] = "Accept";
        knownHeaderNames[i++] = "From";
        knownHeaderNames[i++] = "Referer";
        knownHeaderNames[i++] = "Pragma";
        knownHeaderNames[i++] = "Date";
        knownHeaderNames[i++] = As2ToHeader;
        knownHeaderNames[i++] = As2FromHeader;
        knownHeaderNames[i++] = As2VersionHeader;
        knownHeaderNames[i++] = EdiintFeaturesHeader;
        knownHeaderNames[i++] = "Subject";
        knownHeaderNames[i++] = "Message-Id";
        knownHeaderNames[i++] = "Disposition-Notification-To";
        knownHeaderNames[i++] = "Disposition-Notification-Options";
        knownHeaderNames[i++] = "Receipt-Delivery-Option";
        knownHeaderNames[i++] = "Host";
        knownHeaderNames[i++] = "Content-Length";
    }

    //**************** Public Methods

    public override void reset()
	{
		// Returns per-message settings to their constructor values. Attachments, VerifyingCert,
		// CertificateFile, restartDir, logOptions, customData, hashLogNames, ContentTypeHeader,
		// InSituInfo, rsaHashAlgorithm, mgf1HashAlgorithm and oaepParams keep their current
		// values.
		base.put();
        InSituTest = null;
		ContentMic = null;
		Document = new DocumentInfo();
		this.As2From = "";
		As2To = "";
		As2Version = "1.2";
		MdnTo = "";
		MdnOptions = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
		AsyncReceiptUrl = "";
		CompressionFormat = 0;
		ReceivedMdn = null;
		lastMessageId = "";
		signatureAlgorithm = "";
		MessageId = "";
		FixedMessageId = false;
		Subject = "";
		etag = "";
		encodeToTempDir = "";
		setContentType(null);
		auxText = "";
		auxText2 = "";
		headerNames = new ObjectList();
		headerValues = new ObjectList();
		mimeMessage.ResetMessage();
		sendContentTransferEncoding = true;
		includeHeaders = true;
		messageHeaders = "";
		// MessageId was cleared above and receives a new ID here. lastMessageId is empty, so the
		// next build keeps this ID instead of regenerating it.
		CreateMessageId();
		Logger.c("%Timestamp%-sent");
        Crypto.a();
        // Dropping smime stops SetVerifyingCert from updating the trust list of an old processor;
        // VerifyReceipt creates a new one for the next receipt.
        smime = null;
	}
 //Reset

    // ******** From/To
    public void SetAs2From(string x)
	{
		this.As2From = x;
	}
 //AS2From

    public void SetAs2To(string x)
	{
		As2To = x;
	}
 //AS2To

	// ******** Http options
	public string GetAs2Version()
	{
		string retVal = As2Version;
		return retVal;
	}
 //AS2Version

	public void SetAs2Version(string x)
	{
		As2Version = x;
	}
 //AS2Version

	// ******** Content options
	public int getHost()
	{
		// Returns CompressionFormat; BuildOutgoingMessage reads the value through this method and
		// compresses when it is 1.
		int retVal = CompressionFormat;
		return retVal;
	}
 //Compression

	public void SetCompressionFormat(int x)
	{
        // Only 0 and 1 are accepted; any other value throws code 511 and leaves CompressionFormat
        // unchanged.
        bool bro = x == 0 || x == 1;
        if (!bro)
        {
            throw new PgpException(511, "Unsupported compression format.");
        }

		CompressionFormat = x;
	}
 //Compression


	public DocumentInfo GetDocument()
	{
		DocumentInfo retVal = Document;
		return retVal;
	}
 //EDIData

	public string GetPullRefToMessageId()
	{
		// Returns Crypto.w(). BuildOutgoingMessage encrypts only when this is non-empty and at
		// least one recipient certificate exists, and it prints this value as the encryption
		// setting in the status log.
		string retVal = Crypto.w();
		return retVal;
	}
 //EncryptionAlgorithm

	public void SetEncryptionAlgorithm(string x)
	{
		Crypto.v(x);
	}
 //EncryptionAlgorithm

	// ******** Logging options
	public void SetPullServiceType(string x)
	{
		Logger.g(x);
	}

	public string GetLogOptions()
	{
		string retVal = this.logOptions;
		return retVal;
	}
 //LogOptions

	public void SetLogOptions2(string x)
	{
		this.logOptions = x;
	}
 //LogOptions

	protected internal bool HasLogOption(string s)
	{
		// True when logOptions contains "all" anywhere or contains s as a substring, compared
		// ordinally and so case-sensitively. Example: with logOptions "status,mdn" the result is
		// true for "mdn" and false for "errors". The LogOptions key lowercases its value before
		// storing it, but SetLogOptions2 stores the value as given.
		bool retVal = (this.logOptions.IndexOf(LogAll, System.StringComparison.Ordinal) != - 1) || !(this.logOptions.IndexOf(s, System.StringComparison.Ordinal) == - 1);
		return retVal;
	}

	public string GetCertificateFile()
	{
		string retVal = CertificateFile;
		return retVal;
	}

	public void SetCertificateFile(string x)
	{
        // The field is cleared first, so an empty argument leaves it empty; BuildOutgoingMessage
        // then skips the Crypto.y call, which needs both this and AsyncReceiptUrl.
        CertificateFile = "";
        // A null argument throws NullReferenceException here, outside the try block, so it is not
        // wrapped in a PgpException.
        bool bro = !(x.Equals(""));
        if (!bro)
        {
            return;
        }
        try
        {
            // The normalized path from FilePath.F() is made to end with FilePath.GH(); a value
            // that already ends with it is kept unchanged.
            CertificateFile = new FilePath(x).F();
            bro = CertificateFile.EndsWith(FilePath.GH().ToString(), System.StringComparison.Ordinal);
            if (!bro)
            {
                CertificateFile = CertificateFile + FilePath.GH();
            }
            // When FilePath.L() is false for the path, FilePath.Gj() is called on it before the
            // stored value is final.
            bro = new FilePath(CertificateFile).L();
            if (!bro)
            {
                new FilePath(CertificateFile).Gj();
            }
        }
        catch (System.Exception exc)
        {
            // Any failure becomes code 614; CertificateFile may then still hold the path assigned
            // above.
            throw new PgpException(614, PgpException.c(exc));
        }
	}

	public string GetAsyncReceiptUrl()
	{
		string retVal = AsyncReceiptUrl;
		return retVal;
	}

	public void SetAction(string x)
	{
		// Stores x in AsyncReceiptUrl; a non-empty value switches the receipt request to
		// asynchronous delivery.
		AsyncReceiptUrl = x;
	}

	public string GetMdnOptions()
	{
		string retVal = MdnOptions;
		return retVal;
	}
 //MDNOptions

	public void SetMdnOptions(string x)
	{
		// Shorthand hash names, matched case-insensitively, expand into a full option string that
		// asks for a signed receipt with only that MIC algorithm; "sha1" and "sha-1" both give the
		// ", sha1" form. Any other text, including a full option string, is stored as given.
		// Example: "SHA-384" becomes the option string ending in "sha-384". A null argument throws
		// on ToLower.
		bool bro = !("sha1".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture))) && !("sha-1".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
		if (!bro)
		{
			x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
		}
		else
		{
            bro = !("md5".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
            if (!bro)
            {
                x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
            }
            else
			{
                bro = !("sha-256".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
                if (!bro)
                {
                    x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
                }
                else
				{
                    bro = !("sha-384".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
                    if (!bro)
                    {
                        x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
                    }
                    else
					{
                        bro = !("sha-512".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
                        if (!bro)
                        {
                            x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
                        }
                        else
						{
                            bro = !("sha-224".Equals(x.ToLower(System.Globalization.CultureInfo.InvariantCulture)));
                            if (!bro)
                            {
                                x = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
                            }
                        }
					}
				}
			}
		}
		MdnOptions = x;
	}
 //MDNOptions

	public void SetMdnTo(string x)
	{
		MdnTo = x;
	}
 //MDNTo

	public virtual string GetMessageId()
	{
		string retVal = MessageId;
		return retVal;
	}
 //MessageId

	public void SetTokenType(string s)
	{
		// Sets the message ID in one of three ways. An empty value makes RegenerateMessageId
		// rebuild the current ID. A value starting with '@' has the text after it sanitized and
		// stored behind an "x@" placeholder before RegenerateMessageId runs. Any other value is
		// stored verbatim and marked fixed.
		FixedMessageId = false;
        bool bro = !(s.Equals(""));
        if (!bro)
        {
            RegenerateMessageId();
        }
        else
        {
            bro = !(s.StartsWith("@", System.StringComparison.Ordinal));
            if (!bro)
            {
                s = StringUtil.DB(s, 1);
                // Each of these 16 characters becomes '_'; example: the text "a.b c" turns into
                // "a_b_c".
                char[] badChars = new char[] {'\"', '(', ')', '<', '>', '[', ']', ':', ';', '@', ',', '.', ' ', '\t', '\r', '\n'};
                int i;
                for (i = 0; i < badChars.Length; i++)
                {
                    s = s.Replace(badChars[i], '_');
                }
                // The "x" placeholder gives the ID a leading part and an '@' that
                // RegenerateMessageId can locate when it rebuilds the ID.
                MessageId = "x@" + s;
                RegenerateMessageId();
            }
            else
            {
                MessageId = s;
                FixedMessageId = true;
            }
        }
    }
 //MessageId

	public void SetAccessToken(string x)
	{
        // Parses a MIC in the form FormatOriginalMic writes: one or more lines of "value,
        // algorithm". For each line, the algorithm suffix sets micAlgorithm with the shared codes,
        // and ContentMic is rebuilt from the line and the position where the suffix starts. With
        // several lines, the last one wins. An empty argument clears ContentMic.
        bool bro = !(x.Equals(""));
        if (!bro)
        {
            ContentMic = null;
        }
        else
        {
            HeaderParser tkn = new HeaderParser(x, "\r\n");
            while (tkn.w())
            {
                string line = tkn.c();
                // Suffixes are matched with case-sensitive EndsWith, so a line ending in ", SHA1"
                // reaches the final branch and throws code 524.
                bro = !(line.EndsWith(", sha1", System.StringComparison.Ordinal));
                if (!bro)
                {
                    micAlgorithm = 1;
                    // Example: for the line "abc=, sha1", micAlgorithm becomes 1 and ContentMic is
                    // built from the line with position 4, where ", sha1" begins.
                    ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha1", System.StringComparison.Ordinal)));
                }
                else
                {
                    bro = !(line.EndsWith(", sha-1", System.StringComparison.Ordinal));
                    if (!bro)
                    {
                        micAlgorithm = 1;
                        ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-1", System.StringComparison.Ordinal)));
                    }
                    else
                    {
                        bro = !(line.EndsWith(", md5", System.StringComparison.Ordinal));
                        if (!bro)
                        {
                            micAlgorithm = 2;
                            ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", md5", System.StringComparison.Ordinal)));
                        }
                        else
                        {
                            bro = !(line.EndsWith(", sha-256", System.StringComparison.Ordinal));
                            if (!bro)
                            {
                                micAlgorithm = 4;
                                ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-256", System.StringComparison.Ordinal)));
                            }
                            else
                            {
                                bro = !(line.EndsWith(", sha-384", System.StringComparison.Ordinal));
                                if (!bro)
                                {
                                    micAlgorithm = 5;
                                    ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-384", System.StringComparison.Ordinal)));
                                }
                                else
                                {
                                    bro = !(line.EndsWith(", sha-512", System.StringComparison.Ordinal));
                                    if (!bro)
                                    {
                                        micAlgorithm = 6;
                                        ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-512", System.StringComparison.Ordinal)));
                                    }
                                    else
                                    {
                                        bro = !(line.EndsWith(", sha-224", System.StringComparison.Ordinal));
                                        if (!bro)
                                        {
                                            micAlgorithm = 3;
                                            ContentMic = StringUtil.nF(StringUtil.wt(line, 0, line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-224", System.StringComparison.Ordinal)));
                                        }
                                        else
                                        {
                                            string emsg = "Unrecognized or absent hashing algorithm name in MIC value " + line;
                                            throw new PgpException(524, emsg);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

	public string FormatOriginalMic()
	{
		string retVal = "";
        // When no MIC has been captured yet, the value is taken from Crypto.O(); if that is also
        // null, the result is the empty string.
        bool bro = ContentMic != null || Crypto == null;
        if (!bro)
        {
            ContentMic = Crypto.O();
        }
        bro = !(ContentMic == null);
		if (bro)
		{
			// The value text comes from StringUtil.nR, the same conversion CheckDisposition uses
			// for its comparison, followed by a suffix that SetAccessToken recognizes, so the
			// saved line can be read back. Example: micAlgorithm 4 gives "<text>, sha-256" plus
			// CRLF; code 0 appends no suffix.
			retVal += StringUtil.nR(ContentMic);
            bro = !(micAlgorithm == 2);
            if (!bro)
            {
                retVal += ", md5\r\n";
            }
            else
            {
                bro = !(micAlgorithm == 1);
                if (!bro)
                {
                    retVal += ", sha1\r\n";
                }
                else
                {
                    bro = !(micAlgorithm == 4);
                    if (!bro)
                    {
                        retVal += ", sha-256\r\n";
                    }
                    else
                    {
                        bro = !(micAlgorithm == 5);
                        if (!bro)
                        {
                            retVal += ", sha-384\r\n";
                        }
                        else
                        {
                            bro = !(micAlgorithm == 6);
                            if (!bro)
                            {
                                retVal += ", sha-512\r\n";
                            }
                            else
                            {
                                bro = !(micAlgorithm == 3);
                                if (!bro)
                                {
                                    retVal += ", sha-224\r\n";
                                }
                            }
                        }
                    }
                }
            }
		}
		return retVal;
	}

	public void SetVerifyingCert(Certificate x)
	{
        // With receiptSignerCertType 1, set through the ReceiptSignerCertType key, the certificate
        // is stored as receiptSignerCert; any other value replaces VerifyingCert.
        bool bro = !(receiptSignerCertType == 1);
        if (!bro)
        {
            this.receiptSignerCert = x;
		}
        else
        {
            VerifyingCert = x;
        }

        // After a receipt has been checked, smime exists and its trust list is rebuilt with the
        // rule VerifyReceipt uses: both explicit certificates when either is set, else the first
        // recipient certificate, else an empty list. Keep the two copies of this rule in step.
        if (smime != null)
        {
            ObjectList trustedReceiptCerts = new ObjectList();
            if (VerifyingCert != null || receiptSignerCert != null)
            {
                if (VerifyingCert != null)
                {
                    trustedReceiptCerts.Add(VerifyingCert);
                }
                if (receiptSignerCert != null)
                {
                    trustedReceiptCerts.Add(receiptSignerCert);
                }
            }
            else if (Crypto.g().Count > 0)
            {
                trustedReceiptCerts.Add(Crypto.g()[0]);
            }
            smime.SetCertificateChain(trustedReceiptCerts);
        }
	}

	public override void SetSigningCert(Certificate x)
	{
        // With sslAcceptServerCertType 1, the certificate goes to base.n instead of the base
        // setter, and GetSigningCert reads from the same place. This override is separate from
        // SetSigningCertificate, whose certificate BuildOutgoingMessage checks to decide whether
        // to sign.
        bool bro = !(sslAcceptServerCertType == 1);
        if (!bro)
        {
            base.n = x;
		}
        else
		{
			base.SetSigningCert(x);
		}
	}

	public override Certificate GetSigningCert()
	{
		Certificate retVal = null;

        bool bro = !(sslAcceptServerCertType == 1);
        if (!bro)
        {
            retVal = base.n;
		}
        else
		{
			retVal = base.GetSigningCert();
		}

		return retVal;
	}

	public void ParseMdn(MimeSignedMessage x)
	{
		// x becomes the current MDN before parsing starts, so ReceivedMdn is set even when parsing
		// fails and the catch block can log its header and data.
		ReceivedMdn = x;

        ObjectList mimeValues;
        bool bro;
        try
        {
            mimeValues = new ObjectList();
            // The AS2 names are swapped because the MDN travels from the partner back to this
            // side. Example: an MDN with AS2-From PARTNER and AS2-To ME sets As2To to PARTNER and
            // As2From to ME.
            HeaderReader.ParseHeaders(mimeValues, ReceivedMdn.GetHeader());
            As2To = UnquoteHeaderValue(CertificateSigner.a(mimeValues, As2FromHeader));
            this.As2From = UnquoteHeaderValue(CertificateSigner.a(mimeValues, As2ToHeader));

            // The InSitu lookup runs after the swap because CreateInSituTest matches on As2To and
            // As2From; it runs only when InSituMyId is non-empty.
            bro = InSituMyId == null || InSituMyId.Length <= 0;
            if (!bro)
            {
                PrepareInSituRequest();
            }
            // MessageId becomes the original ID the MDN refers to, so later logging, hashing and
            // ID checks use that ID.
            MessageId = ReceivedMdn.GetOriginalMessageId();
            bro = !(hashLogNames);
            if (!bro)
            {
                EncodedMessageId = ComputeHashId(MessageId);
            }
        }
        catch (System.Exception exc)
        {
            // This catch handles every exception, including one raised by PrepareInSituRequest. It
            // writes the message to each enabled log category and then reports it as code 611.
            bro = Logger.T() || Logger.w();
            if (!bro)
            {
                Logger.O();
            }

            string logmsg = "Could not parse incoming message as an MDN: " + PgpException.c(exc);
            bro = !(HasLogOption(LogStatus));
            if (!bro)
            {
                Logger.U(".log", logmsg);
            }
            bro = !(HasLogOption(LogErrors));
            if (!bro)
            {
                Logger.U(".err", logmsg);
            }
            bro = !(HasLogOption(LogMdn));
            if (!bro)
            {
                Logger.i(".mdn", StringUtil.nx(ReceivedMdn.GetHeader() + "\r\n"));
                Logger.i(".mdn", ReceivedMdn.GetData());
            }
            string emsg = "Message was not a valid Message Disposition Notification.";
            throw new PgpException(611, emsg);
        }
        // A null or empty original message ID is logged in the same way and also fails with code
        // 611.
        bro = MessageId != null && !MessageId.Equals("");
        if (!bro)
        {
            string logmsg = "Could not parse Message Id in MDN.";
            bro = Logger.T() || Logger.w();
            if (!bro)
            {
                Logger.O();
            }
            bro = !(HasLogOption(LogStatus));
            if (!bro)
            {
                Logger.U(".log", logmsg);
            }
            bro = !(HasLogOption(LogErrors));
            if (!bro)
            {
                Logger.U(".err", logmsg);
            }
            bro = !(HasLogOption(LogMdn));
            if (!bro)
            {
                Logger.i(".mdn", StringUtil.nx(ReceivedMdn.GetHeader() + "\r\n"));
                Logger.i(".mdn", ReceivedMdn.GetData());
            }
            string emsg = "Was not able to find a MessageId.";
            throw new PgpException(611, emsg);
        }
	}

	public ObjectList GetRecipientCerts()
	{
		ObjectList retVal = Crypto.g();
		return retVal;
	}
 //RecipientCerts

	public string GetSignatureAlgorithm()
	{
		string retVal = signatureAlgorithm;
		return retVal;
	}
 //SigAlg

	public void SetSignatureAlgorithm(string x)
	{
        try {
			signatureAlgorithm = EdiHelper.b(x);
        } catch (PgpException) {
			throw new PgpException(601, "Unsupported signature algorithm.");
		}

        bool bro = !(signatureAlgorithm.Length > 0);
        if (!bro)
        {
            SetMdnOptions(signatureAlgorithm);
        }
    }
 //SigAlg

	public Certificate GetSigningCertificate()
	{
		Certificate retVal = Crypto.E();
		return retVal;
	}
 //SigningCert

	public void SetSigningCertificate(Certificate x)
	{
        bool bro = x == null || x.KO();
        if (!bro)
        {
            throw new PgpException(10223, "SigningCert must have a private key.");
        }

        Crypto.F(x);
	}
 //SigningCert

	public bool GetAcceptAnySignerCert()
	{
		bool retVal = acceptAnySignerCert;
		return retVal;
	}

	public void SetAcceptAnySignerCert(bool x)
	{
		acceptAnySignerCert = x;
	}

	public void SetUsePss(bool x)
	{
		Crypto.xk(x);
	}
 //UsePSS

	public void SetUseOaep(bool x)
	{
		Crypto.a(x);
	}
 //UseOAEP

	public string GetSubject()
	{
		string retVal = Subject;
		return retVal;
	}
 //Subject

	public void SetSubject(string x)
	{
		Subject = x;
	}
 //Subject


	public ObjectList GetAttachments()
	{
		ObjectList retVal = attachments;
		return retVal;
	}

	public void SetEtagValue(string x)
	{
		etag = x;
	}

	public void SetRestartDir(string x)
	{
		restartDir = x;
	}

	public string GetLogFilename()
	{
		string retVal = Logger.F();
		return retVal;
	}
 //LogFilename

	public void SetLogFilename(string x)
	{
		Logger.c(x);
	}
 //LogFilename

	public void SetRsaHashAlgorithm(string x)
	{
		rsaHashAlgorithm = x;
	}
 //RSAHashAlgorithm

	public string GetRsaHashAlgorithm()
	{
		string retVal = rsaHashAlgorithm;
		return retVal;
	}
 //RSAHashAlgorithm

	public string GetMgf1HashAlgorithm()
	{
		string retVal = mgf1HashAlgorithm;
		return retVal;
	}
 //MGF1HashAlgorithm

	public void SetMgf1HashAlgorithm(string x)
	{
		mgf1HashAlgorithm = x;
	}
 //MGF1HashAlgorithm

	public void SetOaepParams(string x)
	{
		oaepParams = x;
	}
 //OAEPParams

	public string GetOaepParams()
	{
		string retVal = oaepParams;
		return retVal;
	}
 //OAEPParams



// ***************************************** Subroutines and private functions *****************************************


	// ******** Initialization

	private void CreateMessageId()
	{
		// FixedMessageId is cleared because this ID is generated, not supplied by the caller.
		string x = StringUtil.a();
		string y = StringUtil.a();
		MessageId = x + "@" + y;

		FixedMessageId = false;
	}

	private void RegenerateMessageId()
	{
		// Rebuilds MessageId from a new StringUtil.a() value and the text at the position of its
		// '@', through StringUtil.DB; if that throws, CreateMessageId makes a completely new ID.
		try
		{
			string x = StringUtil.a();
			MessageId = x + StringUtil.DB(MessageId, MessageId.IndexOf('@'));

			FixedMessageId = false;
		}
		catch (System.Exception)
		{
			CreateMessageId();
		}
	}

	// ******** Event firing methods
	public override void raiseStatusEvent(int ei, string ef)
	{
        // Each raise method forwards to listener only when the constructor found one; without a
        // listener the event is dropped.
        bool bro = listener == null;
        if (!bro)
        {
            listener.qC(ei, ef);
        }
    }

	public override void raiseErrorEvent(int ei, string ef)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.qS(ei, ef);
        }
    }


	public override void raiseFailure(int ei, string ef)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.qo(ei, ef);
        }

    }

	public override void raiseHeaderLog(string ef, string et)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.qX(ef, et);
        }

    }

	public override void raiseStartTransfer(int ei)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.Yll(ei);
        }
    }

	public override void raiseEndTransfer(int ei)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.YlW(ei);
        }
    }

	public override void raiseTransferDataRange(int ei, long eL, int eT, byte[] et)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.Wz(ei, eL, eT, et);
        }
    }


	public virtual void OnLogRecord(string e, byte[] data)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.qe(e, data);
        }
    }

	public override void OnSslLog(string e)
	{
		base.OnSslLog(e);

		// Only SSL log text arriving on the master thread reaches the status log, and only when
		// status logging is on and the text contains the "Negotiated SSL parameters" marker. The
		// text is then passed with the marker's position through StringUtil.DB. The base handler
		// runs first in every case.
		bool bro = this.MasterThread != null && (SystemUtil.GetCurrentThread() == this.MasterThread);
		if (bro)
		{
			bro = !(HasLogOption(LogStatus)) || !(e.Contains("Negotiated SSL parameters"));
			if (!bro)
			{

				int i = e.IndexOf("Negotiated SSL parameters", System.StringComparison.Ordinal);
				e = StringUtil.DB(e, i);

				Logger.U(".log", "\r\n" + e + "\r\n");
			}
		}
	}

	// ******** External events

	public void OnRequestPrepared(string s1, string s2, bool b1, bool b2, bool b3)
	{
    }

	public void OnHeaderEvent(string s1, string s2, string s3, string s4)
	{
    }


	public void OnDebugLog(string s1, string s2, string s3, byte[] data)
	{
        bool bro = listener == null;
        if (!bro)
        {
            listener.lm(s1, s2, s3, data);
        }
    }

	// ******** HTTP callbacks
	public override void receiveData(byte[] eT, bool ac)
	{
        // Each chunk is appended to ReceiptBuffer before the base class handles it, and when ac is
        // true Dr() is appended as well; before the first SendData no buffer exists and only the
        // base class runs.
        bool bro = ReceiptBuffer != null;
        if (bro)
        {
            ReceiptBuffer.Append(eT);
            bro = !(ac);
            if (!bro)
            {
                ReceiptBuffer.Append(Dr());
            }
        }

        base.receiveData(eT, ac);
	}

	public override void raiseBytesReceived(int eac, byte[] d)
	{
        // Bytes are copied into ContentBuffer, which exists only during an InSitu send, before the
        // base class sees them.
        bool bro = ContentBuffer != null;
        if (bro)
        {
            ContentBuffer.Append(d);
        }

        base.raiseBytesReceived(eac, d);
	}


	// ******** Utility

	public int FindHeaderIndex(string x)
	{
		int i;
        // Linear search comparing through StringUtil.DP. The first match wins, so with duplicate
        // names the later values are ignored by ApplyHttpHeaders and by the Date lookup; -1 means
        // the name is absent.
        for (i = 0; i < headerNames.Count; i++)
        {
            bool bro = StringUtil.DP(x, (string)headerNames[i]);
            if (bro)
            {
                return i;
            }
        }
        return - 1;
    } //GetMessageHeaderIndex

	private bool IsKnownHeaderName(string x)
	{
		int i;
        for (i = 0; i < knownHeaderNames.Length; i++)
        {
            bool bro = StringUtil.DP(x, knownHeaderNames[i]);
            if (bro)
            {
                return true;
            }
        }
        return false;
    } //IsKnownMessageHeaderName

	private void ApplyHttpHeaders()
	{
		int i;

        // Custom values for these four names go to the base client's setters, because BuildHeaders
        // skips known names when copying custom headers.
        bool bro = (i = FindHeaderIndex("Accept")) != - 1;
        if (bro)
        {
            setAccept((string)headerValues[i]);
        }

        bro = (i = FindHeaderIndex("From")) != - 1;
        if (bro)
        {
            setFrom((string)headerValues[i]);
        }

        bro = (i = FindHeaderIndex("Referer")) != - 1;
        if (bro)
        {
            setReferer((string)headerValues[i]);
        }

        bro = (i = FindHeaderIndex("Pragma")) != - 1;
        if (bro)
        {
            setPragma((string)headerValues[i]);
        }
    }

	/// <summary>
	/// Builds the AS2 header block as text. The identity, version, features, Date, Subject and
	/// Message-Id headers appear only when As2ToHeader is non-empty. The receipt headers follow,
	/// then every custom header whose name is not in knownHeaderNames, in list order.
	/// </summary>
	public string BuildHeaders()
	{
		string hdrs = "";
        bool bro = !(As2ToHeader.Equals(""));
        if (bro)
        {
            hdrs = hdrs + CertificateSigner.D(As2ToHeader, QuoteHeaderValue(As2To));
            hdrs = hdrs + CertificateSigner.D(As2FromHeader, QuoteHeaderValue(this.As2From));
            hdrs = hdrs + CertificateSigner.D(As2VersionHeader, As2Version);
            hdrs = hdrs + CertificateSigner.D(EdiintFeaturesHeader, EdiintFeaturesValue);

            int i = FindHeaderIndex("Date");
            if (i == - 1)
            {
                // Without a custom Date header, the current UTC time in the RFC1123 pattern is
                // used.
                hdrs = hdrs + CertificateSigner.D("Date", GetUtcDateHeader());
            }
            else
            {
                hdrs = hdrs + CertificateSigner.D("Date", (string)headerValues[i]);
            }
            hdrs = hdrs + CertificateSigner.D("Subject", Subject);
            // The ID is wrapped in angle brackets here, and CheckDisposition handles those
            // brackets when it compares the ID echoed in the MDN.
            hdrs = hdrs + CertificateSigner.D("Message-Id", "<" + MessageId + ">");
        }

        // Disposition-Notification-To is passed to CertificateSigner.D even when MdnTo is empty;
        // the options and delivery URL headers follow only when MdnTo is set.
        hdrs = hdrs + CertificateSigner.D("Disposition-Notification-To", MdnTo);
        if (!MdnTo.Equals(""))
        {
            hdrs = hdrs + CertificateSigner.D("Disposition-Notification-Options", MdnOptions);
            hdrs = hdrs + CertificateSigner.D("Receipt-delivery-option", AsyncReceiptUrl);
        }

        for (int j = 0; j < headerNames.Count; j++)
        {
            if (!IsKnownHeaderName((string)headerNames[j]))
            {
                hdrs = hdrs + CertificateSigner.D((string)headerNames[j], (string)headerValues[j]);
            }
        }
        return hdrs;
	}

	private void ResolveSignatureAlgorithm()
	{
		// An explicit signatureAlgorithm wins; otherwise the first hash named in MdnOptions is
		// used, with "sha-256" as the fallback. The result is stored lowercased.
		if (signatureAlgorithm.Equals(""))
		{
			signatureAlgorithm = FindHashAlgorithm(MdnOptions, "sha-256");
		}
		signatureAlgorithm = signatureAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
	}

	// Returns the hashing algorithm named first in the options, or the fallback when none is named.
	public static string FindHashAlgorithm(string options, string fallback)
	{
		if (options == null || options.Length == 0)
		{
			return fallback;
		}

		options = options.ToLower(System.Globalization.CultureInfo.InvariantCulture);

		// Each name is searched in two spellings: sha1 tries "sha1" before "sha-1", and the SHA-2
		// names try the hyphenated form first.
		int sha1Pos = options.IndexOf("sha1", System.StringComparison.Ordinal);
		if (sha1Pos < 0)
		{
			sha1Pos = options.IndexOf("sha-1", System.StringComparison.Ordinal);
		}
		int md5Pos = options.IndexOf("md5", System.StringComparison.Ordinal);
		int sha256Pos = options.IndexOf("sha-256", System.StringComparison.Ordinal);
		if (sha256Pos == -1)
		{
			sha256Pos = options.IndexOf("sha256", System.StringComparison.Ordinal);
		}
		int sha384Pos = options.IndexOf("sha-384", System.StringComparison.Ordinal);
		if (sha384Pos == -1)
		{
			sha384Pos = options.IndexOf("sha384", System.StringComparison.Ordinal);
		}
		int sha512Pos = options.IndexOf("sha-512", System.StringComparison.Ordinal);
		if (sha512Pos == -1)
		{
			sha512Pos = options.IndexOf("sha512", System.StringComparison.Ordinal);
		}
		int sha224Pos = options.IndexOf("sha-224", System.StringComparison.Ordinal);
		if (sha224Pos == -1)
		{
			sha224Pos = options.IndexOf("sha224", System.StringComparison.Ordinal);
		}

		// first starts at int.MaxValue when sha1 is absent, and missing names (-1) are never fed
		// to Math.Min, so only found positions compete. Example with the default MdnOptions:
		// "sha-256" occurs before "sha1", so first equals sha256Pos and "sha-256" is returned.
		int first = sha1Pos == -1 ? int.MaxValue : sha1Pos;
		if (md5Pos != -1)
		{
			first = Math.Min(first, md5Pos);
		}
		if (sha256Pos != -1)
		{
			first = Math.Min(first, sha256Pos);
		}
		if (sha384Pos != -1)
		{
			first = Math.Min(first, sha384Pos);
		}
		if (sha512Pos != -1)
		{
			first = Math.Min(first, sha512Pos);
		}
		if (sha224Pos != -1)
		{
			first = Math.Min(first, sha224Pos);
		}

		// When nothing was found, first stays int.MaxValue, matches none of the positions and the
		// fallback is returned. The returned spellings are the ones ResolveMicAlgorithm and
		// SetMdnOptions recognize.
		if (first == sha1Pos)
		{
			return "sha1";
		}
		if (first == md5Pos)
		{
			return "md5";
		}
		if (first == sha256Pos)
		{
			return "sha-256";
		}
		if (first == sha384Pos)
		{
			return "sha-384";
		}
		if (first == sha512Pos)
		{
			return "sha-512";
		}
		if (first == sha224Pos)
		{
			return "sha-224";
		}
		return fallback;
	}

	private void ResolveMicAlgorithm()
	{
		// Reset first, so a code from a previous send never carries over into this one.
		micAlgorithm = 0;

        // The code stays 0 when there is no signing certificate and no receipt with options is
        // requested. Otherwise signatureAlgorithm is mapped to the shared codes, and an
        // unrecognized name also leaves 0.
        bool bro = this.GetSigningCertificate() == null && (MdnTo.Equals("") || MdnOptions.Equals(""));
        if (!bro)
        {
            string algLwr = signatureAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            bro = !(algLwr.Equals("sha1"));
            if (!bro)
            {
                micAlgorithm = 1;
            }
            else
            {
                bro = !(algLwr.Equals("md5"));
                if (!bro)
                {
                    micAlgorithm = 2;
                }
                else
                {
                    bro = !(algLwr.Equals("sha-256"));
                    if (!bro)
                    {
                        micAlgorithm = 4;
                    }
                    else
                    {
                        bro = !(algLwr.Equals("sha-384"));
                        if (!bro)
                        {
                            micAlgorithm = 5;
                        }
                        else
                        {
                            bro = !(algLwr.Equals("sha-512"));
                            if (!bro)
                            {
                                micAlgorithm = 6;
                            }
                            else
                            {
                                bro = !(algLwr.Equals("sha-224"));
                                if (!bro)
                                {
                                    micAlgorithm = 3;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

	internal static string BuildTimestampLog()
	{
		string msg = "";
		// Produces one line of the form "---TIMESTAMP <DateFormatter.c output> [<Unix
		// milliseconds>]---" ended by CRLF; VerifyReceipt writes it before logging an MDN.
		msg = msg + "---TIMESTAMP " + DateFormatter.c("") + " [" + IoUtil.GetUnixMillis() + "]---\r\n";
		string retVal = msg;
        return retVal;
    }

	internal static string GetUtcDateHeader()
	{
		// The "r" format gives the RFC1123 pattern in GMT, and the invariant format info keeps the
		// day and month names in English whatever the current culture is.
		string retVal = DateTime.UtcNow.ToString("r", System.Globalization.DateTimeFormatInfo.InvariantInfo);
		return retVal;
	}

	/// <summary>
	/// Interprets the MDN's Disposition field and, on request, its MIC and original message ID,
	/// throwing a PgpException with a distinct code for each failure. The "failed/",
	/// "processed/error" and "processed/failure" tests come before the plain "processed" test,
	/// which would also match the last two. Warnings are tested last, so MIC and ID mismatches take
	/// precedence over them.
	/// </summary>
	private void CheckDisposition(bool requireMIC, bool requireMessageId)
	{
		ObjectList mimeValues = new ObjectList();
		HeaderReader.ParseHeaders(mimeValues, ReceivedMdn.GetNotification());
		string disposition = CertificateSigner.a(mimeValues, "Disposition");
		// The raw disposition is stored as ReceivedMdn's user data before any check can throw; the
		// MDNDisposition key reads it back.
		ReceivedMdn.SetUserData(disposition);
        // The searches use a lowercased copy, while the reason text for messages is taken from the
        // original disposition, so the partner's wording is kept.
        string dispositionLwr = disposition.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        int i = dispositionLwr.IndexOf("failed/", System.StringComparison.Ordinal);
        if (i != - 1)
        {
            // Known failure reasons, compared through StringUtil.DP, map to codes 600 and 601; any
            // other failure reason gives 602.
            string reason = StringUtil.DB(disposition, i + "failed/".Length);
            if (StringUtil.DP(reason, "Failure: unsupported format"))
            {
                throw new PgpException(600, "MDN Error: Unsupported signing protocol");
            }
            if (StringUtil.DP(reason, "Failure: unsupported MIC-algorithms"))
            {
                throw new PgpException(601, "MDN Error: Unsupported MIC algorithms");
            }
            throw new PgpException(602, "MDN Error: " + reason);
        }

        i = dispositionLwr.IndexOf("processed/error", System.StringComparison.Ordinal);
        if (i != - 1)
        {
            // Known error reasons map to codes 611 to 614; any other processed/error reason gives
            // 615.
            string reason = StringUtil.DB(disposition, i + 10);
            if (StringUtil.DP(reason, "Error: decryption-failed"))
            {
                throw new PgpException(611, "MDN Error: Decryption failed.");
            }
            if (StringUtil.DP(reason, "Error: authentication-failed"))
            {
                throw new PgpException(612, "MDN Error: Authentication failed.");
            }
            if (StringUtil.DP(reason, "Error: integrity-check-failed"))
            {
                throw new PgpException(613, "MDN Error: Could not verify content integrity.");
            }
            if (StringUtil.DP(reason, "Error: unexpected-processing-error"))
            {
                throw new PgpException(614, "MDN Error: Unexpected processing error.");
            }
            throw new PgpException(615, "MDN Error: " + reason);
        }

        i = dispositionLwr.IndexOf("processed/failure", System.StringComparison.Ordinal);
        if (i != - 1)
        {
            string reason = StringUtil.DB(disposition, i + 10);
            throw new PgpException(602, "MDN Error: " + reason);
        }

        // A disposition that contains none of the forms above and no "processed" at all fails with
        // code 611.
        i = dispositionLwr.IndexOf("processed", System.StringComparison.Ordinal);
        if (i == - 1)
        {
            throw new PgpException(611, "Unable to parse MDN. Disposition: " + disposition);
        }

        if (requireMIC)
        {
            // Received-Content-MIC is expected as "value, algorithm". It is split at the first
            // comma: the value is trimmed, and the algorithm is trimmed and lowercased. A missing
            // field gives 521 and a missing comma 523.
            string mic = CertificateSigner.a(mimeValues, "Received-Content-MIC");
            if (mic.Equals(""))
            {
                string emsg = "A Message Integrity Check was requested, but not provided in the MDN.";
                throw new PgpException(521, emsg);
            }
            int j = mic.IndexOf(',');
            if (j == - 1)
            {
                throw new PgpException(523, "Unable to parse Message Integrity Check.");
            }
            string m2 = StringUtil.DB(mic, j + 1).Trim();
            m2 = m2.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            string rmic = StringUtil.wt(mic, 0, j).Trim();
            string lmic = "<not calculated for this algorithm>";
            // Eight-character names of the form "sha2_NNN" are rewritten to "sha-NNN"; example:
            // "sha2_256" becomes "sha-256". Names of other lengths are left as they are.
            if (m2.Length == 8 && m2.StartsWith("sha2_", System.StringComparison.Ordinal))
            {
                m2 = m2.Replace("sha2_", "sha-");
            }
            // Each algorithm branch requires a local MIC and the matching micAlgorithm code (1, 2,
            // 4, 5, 6 or 3), so a receipt that names a different hash from the one computed
            // locally fails with 524, as does an unknown name.
            if (StringUtil.DP(m2, "sha1") || StringUtil.DP(m2, "sha-1"))
            {
                if (ContentMic == null || micAlgorithm != 1)
                {
                    string emsg = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else if (StringUtil.DP(m2, "md5"))
            {
                if (ContentMic == null || micAlgorithm != 2)
                {
                    string emsg = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else if (StringUtil.DP(m2, "sha-256") || StringUtil.DP(m2, "sha256"))
            {
                if (ContentMic == null || micAlgorithm != 4)
                {
                    string emsg = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else if (StringUtil.DP(m2, "sha-384") || StringUtil.DP(m2, "sha384"))
            {
                if (ContentMic == null || micAlgorithm != 5)
                {
                    string emsg = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else if (StringUtil.DP(m2, "sha-512") || StringUtil.DP(m2, "sha512"))
            {
                if (ContentMic == null || micAlgorithm != 6)
                {
                    string emsg = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else if (StringUtil.DP(m2, "sha-224") || StringUtil.DP(m2, "sha224"))
            {
                if (ContentMic == null || micAlgorithm != 3)
                {
                    string emsg = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
                    throw new PgpException(524, emsg);
                }
                lmic = StringUtil.nR(ContentMic);
            }
            else
            {
                string emsg = "Unsupported " + m2 + " hashing algorithm used.";
                throw new PgpException(524, emsg);
            }
            // The two MIC texts are compared as exact ordinal strings, so any textual difference
            // fails with 522.
            if (!lmic.Equals(rmic))
            {
                string emsg = "The Message Integrity Check returned by the server is incorrect. Expected: " + lmic + "; Received : " + rmic;
                throw new PgpException(522, emsg);
            }
        }

        if (requireMessageId)
        {
            // The angle-bracket checks handle the brackets BuildHeaders puts around Message-Id;
            // the remaining text must equal MessageId exactly, or 522 is thrown.
            string messageId = CertificateSigner.a(mimeValues, "Original-Message-ID");
            if (messageId.StartsWith("<", System.StringComparison.Ordinal))
            {
                messageId = StringUtil.DB(messageId, 1);
            }
            if (messageId.EndsWith(">", System.StringComparison.Ordinal))
            {
                messageId = StringUtil.wt(messageId, 0, messageId.Length - 1);
            }
            if (!messageId.Equals(MessageId))
            {
                string emsg = "The Message ID returned by the server does not match. Expected: " + MessageId + "; Received: " + messageId;
                throw new PgpException(522, emsg);
            }
        }

        // Unless allowMdnWarnings is set, a processed/warning disposition fails: 621 for the
        // authentication warning, 622 for any other; a duplicate-document warning is let through.
        if (!allowMdnWarnings)
        {
            int k = dispositionLwr.IndexOf("processed/warning", System.StringComparison.Ordinal);
            if (k != - 1)
            {
                string warning = StringUtil.DB(disposition, k + 10);
                if (!StringUtil.DP(warning, "Warning: duplicate-document"))
                {
                    if (StringUtil.DP(warning, "Warning: authentication-failed, processing continued"))
                    {
                        string emsg = "MDN Warning: Authentication failed, processing continued by receiver.";
                        throw new PgpException(621, emsg);
                    }
                    throw new PgpException(622, "MDN Warning: " + warning);
                }
            }
        }
    } //VerifyMDN

    /// <summary>
    /// Reads the whole file into memory in 4 KB reads, splits it into header text and body at the
    /// first CRLF CRLF and hands both to ParseMdn; the MDN is only parsed here, not verified.
    /// </summary>
    private void ProcessMdnFile(string filename)
	{
		BodyStream fis = null;
		ByteBuffer baos = new ByteBuffer();
		try
		{
			fis = new FileByteSource(filename);
			byte[] buffer = new byte[1024 * 4];
			int n;
            while ((n = fis.Bz(buffer)) > 0)
            {
                baos.AppendRange(buffer, 0, n);
            }
		}
		catch (PgpException cpe)
		{
			// A PgpException passes through unchanged, other read failures become code 305, and
			// errors while closing the file are ignored.
			throw cpe;
		}
		catch (System.Exception e)
		{
			throw new PgpException(305, "Failed to process MDN file (" + PgpException.c(e) + ").");
		}
		finally
		{
            bool bro = fis == null;
            if (!bro)
            {
                try
                {
                    fis.Yml();
                    fis = null;
                }
                catch (System.Exception)
                {
                }
            }
		}

        // p must be greater than 0, so a file that starts with the separator or has none fails
        // with code 305. Example: for "H: v\r\n\r\nbody", p is 4 and the body starts at index 8.
        int p = baos.IndexOf(ConfigurableBase.DoubleCrLfBytes);
        bool bro2 = !(p > 0);
        if (!bro2)
        {
            string headers = StringUtil.nM(baos.Slice(0, p));
            byte[] body = baos.SliceFrom(p + ConfigurableBase.DoubleCrLfBytes.Length);
            this.ParseMdn(new MimeSignedMessage(headers, body, false));
        }
        else
        {
            throw new PgpException(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
        }
    } //ProcessMDNFile

    /// <summary>
    /// Verifies with forceVerify false, so the MIC is compared whenever the MDN is signed and
    /// MdnOptions ask for both a signed receipt and a MIC algorithm.
    /// </summary>
    private void VerifyReceipt(bool requireReceipt)
	{
		this.VerifyReceipt(requireReceipt, false);
	} //VerifyMDN

    /// <summary>
    /// Checks ReceivedMdn: first the signature, then the disposition, MIC and message ID through
    /// CheckDisposition. Errors are collected in deferred instead of being thrown at once, so the
    /// InSitu files below are still written with the error text before the exception leaves. Only
    /// an unsupported signature protocol (502) is thrown directly.
    /// </summary>
    private void VerifyReceipt(bool requireReceipt, bool forceVerify)
    {
        PgpException deferred = null;
        // expectReceipt stays visible to WriteInSituFile while this method runs and is cleared
        // before it returns normally.
        this.expectReceipt = requireReceipt;
        bool bro = !(this.HasLogOption(LogMdn));
        if (!bro)
        {
            Logger.U(".log", BuildTimestampLog());
            Logger.i(".mdn", StringUtil.nx(ReceivedMdn.GetHeader() + "\r\n"));
            Logger.i(".mdn", ReceivedMdn.GetData());
        }
        // && binds tighter than ||, so an MDN is expected when requireReceipt is true, or when
        // MdnTo is set and no asynchronous URL is given. Example: MdnTo set, AsyncReceiptUrl empty
        // and requireReceipt false give mdnExpected true. With the default MdnOptions, requireSig
        // is then true, and verifyMic is true for a signed MDN.
        bool mdnExpected = requireReceipt || !MdnTo.Equals("") && AsyncReceiptUrl.Equals("");
        bool requireSig = mdnExpected &&
            (MdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
               "signed-receipt-protocol", System.StringComparison.Ordinal) != - 1);
        // Passing true for forceVerify turns off the MIC comparison while the signature is still
        // checked.
        bool verifyMic = !forceVerify && ReceivedMdn.IsMultipartSigned() && requireSig &&
            (MdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                "signed-receipt-micalg", System.StringComparison.Ordinal) != - 1);
        bro = !(ReceivedMdn.IsMultipartSigned());
        if (!bro)
        {
            string sigType = ReceivedMdn.GetSignatureProtocol();
            // Only the two PKCS#7 signature protocol names are accepted; any other protocol throws
            // 502 immediately.
            bro = StringUtil.DP(sigType, "application/pkcs7-signature") || StringUtil.DP(sigType, "application/x-pkcs7-signature");
            if (!bro)
            {
                string emsg = "The receipt is signed with an unsupported signature format: " + ReceivedMdn.GetSignatureProtocol();
                throw new PgpException(502, emsg);
            }

            try
            {
                // A new SmimeProcessor is created for each receipt and kept in smime so
                // SetVerifyingCert can update its trust list later; normalizeMic,
                // acceptAnyHashAlgorithm and requiredSignatureAlgorithms are handed to it here.
                smime = new SmimeProcessor(this, SyncRoot, new ByteAccumulator(), true);
                smime.SetGuiAvailable(IsGuiAvailable());
                smime.SetStrictVerification(normalizeMic);
                smime.SetIgnoreExpiry(acceptAnyHashAlgorithm);
                smime.SetRequiredSignatureAlgorithms(requiredSignatureAlgorithms);

                // Trust list: VerifyingCert and receiptSignerCert when either is set, otherwise
                // the first recipient certificate from Crypto.g(), otherwise empty.
                ObjectList trustedReceiptCerts = new ObjectList();
                bro = (VerifyingCert == null) && (this.receiptSignerCert == null);
                if (!bro)
                {
                    if (!(VerifyingCert == null))
                    {
                        trustedReceiptCerts.Add(VerifyingCert);
                    }
                    if (!(this.receiptSignerCert == null))
                    {
                        trustedReceiptCerts.Add(this.receiptSignerCert);
                    }
                }
                else if (Crypto.g().Count > 0)
                {
                    trustedReceiptCerts.Add(Crypto.g()[0]);
                }

                smime.SetCertificateChain(trustedReceiptCerts);

                smime.ProcessMessage(ReceivedMdn.GetHeader(), new MemoryByteSource(ReceivedMdn.GetData()));

                // With no explicit certificate, no trust entry and acceptAnySignerCert off, the
                // receipt is rejected with 532 even though signature processing raised no error.
                bro = VerifyingCert != null || this.receiptSignerCert != null || trustedReceiptCerts.Count > 0 || acceptAnySignerCert;
                if (!bro)
                {
                    string emsg = "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
                    deferred = new PgpException(532, emsg);
                }
                // VerifyingCert is replaced by the certificate that verified the MDN, so later
                // receipts are checked against it.
                VerifyingCert = smime.GetVerifierCertificate();
            }
            catch (PgpException slte)
            {
                // Any PgpException from setup or processing is recorded as 532, with the original
                // exception kept as the cause.
                string emsg = "The receipt signature could not be verified: " + slte.N();
                deferred = new PgpException(slte, 532, emsg);
            }
        }
        else
        {
            // An unsigned MDN is accepted only when no signature was required; otherwise 531 is
            // recorded.
            bro = !requireSig;
            if (!bro)
            {
                string emsg = "The receipt was unsigned, and a signed receipt was expected.";
                deferred = new PgpException(531, emsg);
            }

        }
        bro = !(deferred == null);
        if (!bro)
        {
            // The disposition checks run only when no error has been recorded and the MDN has a
            // notification part; they are skipped when neither MdnTo nor requireReceipt asks for a
            // receipt. The message ID check is always requested here.
            bro = ReceivedMdn.GetNotification().Length <= 0;
            if (!bro)
            {
                bro = MdnTo.Equals("") && !(requireReceipt);
                if (!bro)
                {
                    try
                    {
                        CheckDisposition(verifyMic, true);
                    }
                    catch (PgpException sme)
                    {
                        deferred = sme;
                    }
                }
            }
            else
            {
                // A reply without a notification fails with 533 only when an MDN in the HTTP reply
                // was expected.
                bro = !(mdnExpected);
                if (!bro)
                {
                    string emsg = "An MDN was expected in the HTTP reply, but was not returned.";
                    deferred = new PgpException(533, emsg);
                }
            }
        }
        DebugInfo = DebugInfo + "[AS2Sender] Doing InSitu? " + (InSituTest == null) + "\r\n";

        // The text of the recorded error goes into the InSitu files; an empty string there means
        // success.
        string logmsg = deferred == null ? "" : deferred.N();
        // For an InSitu test with an expected MDN, the entries under InSituTest.L are written with
        // vSent true, so WriteInSituFile picks receipt data for them; the third entry is optional.
        bro = InSituTest == null || !mdnExpected;
        if (!bro)
        {
            WriteInSituFile(logmsg, InSituTest.L.n, true);
            WriteInSituFile(logmsg, InSituTest.L.B, true);
            bro = InSituTest.L.q == null;
            if (!bro)
            {
                WriteInSituFile(logmsg, InSituTest.L.q, false);
            }
        }
        // The final InSitu file is skipped only in the asynchronous case: requireReceipt false, a
        // non-empty AsyncReceiptUrl and non-empty MdnOptions.
        bro = InSituTest == null || !(requireReceipt) && !(AsyncReceiptUrl.Equals("")) && !(MdnOptions.Equals(""));
        if (!bro)
        {
            WriteInSituFile(logmsg, InSituTest.A, false);
            DebugInfo = DebugInfo + "[AS2Sender, InSitu] Results of moving file: " + InSituInfo.w(InSituTest);
        }
        this.expectReceipt = false;

        bro = deferred == null;
        if (!bro)
        {
            throw deferred;
        }
    } //VerifyMDN

    /// <summary>
    /// Looks up a test by the current partner names, As2To first; when ParseMdn calls this, the
    /// names have already been swapped to this side's view.
    /// </summary>
    protected internal virtual InSituTest CreateInSituTest()
    {
        InSituTest retVal = FindInSituTest(As2To, this.As2From);
        return retVal;
    }

    internal InSituTest FindInSituTest(string s, string s2)
    {
        InSituTest retVal = InSituTestFactory.P(s, s2, false, InSituInfo, ref DebugInfo);
        return retVal;
    }

    /// <summary>
    /// Builds a fresh InSituInfo from the seven InSitu fields and looks up a matching test. When
    /// the test's R value is non-empty, VerifyingCert is loaded from that name combined with
    /// InSituRequestDir.
    /// </summary>
    private void PrepareInSituRequest()
    {
        InSituInfo = new InSituInfo();
        InSituInfo.D(InSituDataDir);
        InSituInfo.y(InSituRequestDir);
        InSituInfo.L(InSituPayloadDir);
        InSituInfo.M(InSituStatusDir);
        InSituInfo.s(InSituArchiveDir);
        InSituInfo.v(InSituLogDir);
        InSituInfo.g(InSituMyId);

        InSituTest = CreateInSituTest();
        bool bro = !(InSituTest != null);
        if (!bro)
        {
            DebugInfo = DebugInfo + "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
            bro = !(InSituTest.R != null && InSituTest.R != "");
            if (!bro)
            {
                VerifyingCert = new Certificate(System.IO.Path.Combine(InSituRequestDir, InSituTest.R));
            }
        }
    } //PrepareInSituRequest

    public virtual void OnBeforeSend()
    {
    }

    //**************** Utilities

    public static string ReplaceAll(string theString, string toReplace, string replaceWith)
    {
        // Ordinal replacement of every occurrence; a null theString throws NullReferenceException.
        string retVal = theString.Replace(toReplace, replaceWith);
        return retVal;
    }

    public static string UnfoldHeader(string value)
    {
        // Removes the CRLF of each folded continuation line but keeps the space or tab that starts
        // it. Example: "a;\r\n b=1" becomes "a; b=1".
        string t = ReplaceAll(value, "\r\n ", " ");
        string t2 = ReplaceAll(t, "\r\n\t", "\t");
        return t2;
    }

    public static string QuoteHeaderValue(string value)
    {
        // Null or empty values come back unchanged. Otherwise the three IndexOf probes decide
        // whether the value is returned as given or escaped and wrapped in double quotes. In the
        // escape step, backslashes are doubled before quotes are escaped, so the backslashes added
        // for quotes are not doubled again. Example: a"b turns into "a\"b" with the surrounding
        // quotes.
        if (!(value == null || value.Length == 0))
        {
            int i = value.IndexOf(" ", System.StringComparison.Ordinal);
            int j = value.IndexOf("\\", System.StringComparison.Ordinal);
            int k = value.IndexOf("\"", System.StringComparison.Ordinal);
            bool bro = !(i != -1 || j != -1 || !(k == -1));
            if (!bro)
            {
                return value;
            }

            var retVal = ReplaceAll(value, "\\", "\\\\");
            retVal = ReplaceAll(retVal, "\"", "\\\"");
            return "\"" + retVal + "\"";
        }
        return value;
    }

    public static string UnquoteHeaderValue(string headerValue)
    {
        // Only values that begin with a double quote are changed; null, empty and unquoted values
        // come back as given. The bounds passed to StringUtil.wt leave out one character at the
        // start, and one at the end only when the untrimmed value ends with a quote. Escaped
        // quotes and doubled backslashes are then turned back.
        if (!(headerValue == null || headerValue.Length == 0 || !(headerValue[0] == '"')))
        {
            string v = headerValue.Trim();
            bool bro;
            bro = headerValue[headerValue.Length - 1] == '"';
            if (bro)
            {
                v = StringUtil.wt(v, "\"".Length, v.Length - "\"".Length);
            }
            else
            {
                v = StringUtil.wt(v, "\"".Length, v.Length);
            }
            v = ReplaceAll(v, "\\\"", "\"");
            v = ReplaceAll(v, "\\\\", "\\");
            return v;
        }
        else
        {
            return headerValue;
        }
    }

    protected internal virtual string GetOriginator()
    {
        string retVal;
        // Used for the Originator and Recipient lines of the status log in BuildOutgoingMessage; a
        // subclass can override it to show other names there.
        retVal = this.As2From;
        return retVal;
    }

    protected internal virtual string GetRecipient()
    {
        string retVal;
        retVal = As2To;
        return retVal;
    }

    /// <summary>
    /// Dispatches one setting by key. A name-only entry returns the current value as text, an entry
    /// with a value sets it and returns the empty string, and unknown keys go to the base class.
    /// Keys tested together with IsNameOnly (MessageHeaders, CEMRequestId, MDNDisposition) are
    /// read-only; given a value, they match no branch and end up in the base class.
    /// </summary>
    protected internal override string processConfigOption(SettingEntry message)
    {
        if (message.MatchesKey("AS2Version"))
        {
            if (message.IsNameOnly())
            {
                return GetAs2Version();
            }
            SetAs2Version(message.GetValueAsString());
        }
        else if (message.MatchesKey("AuthScheme"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(getAuthScheme());
            }
            setAuthScheme(message.GetInteger());
        }
        else if (message.MatchesKey("BinarySignature"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(binarySignature);
            }
            binarySignature = message.GetBool();
        }
        else if (message.MatchesKey("Data-Dir"))
        {
            // The InSitu directory keys have no query branch, so each call assigns. The values
            // take effect only when an InSituInfo is built later.
            InSituDataDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("DebugInfo"))
        {
            return DebugInfo;
        }
        else if (message.MatchesKey("AcceptAnySignerCert"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(GetAcceptAnySignerCert());
            }
            SetAcceptAnySignerCert(message.GetBool());
        }
        else if (message.MatchesKey("FollowRedirects"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(getFollowRedirects());
            }
            setFollowRedirects(message.GetInteger());
        }
        else if (message.MatchesKey("From"))
        {
            if (message.IsNameOnly())
            {
                return getFrom();
            }
            setFrom(message.GetValue());
        }
        else if (message.MatchesKey("GetSSLUrl"))
        {
            if (message.IsNameOnly())
            {
                return "";
            }
            // GetSSLUrl sets its value through base.SetAction, not through this class's SetAction,
            // which would change AsyncReceiptUrl.
            base.SetAction(message.GetValue());
        }
        else if (message.MatchesKey("InSitu-Archive-Dir"))
        {
            InSituArchiveDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("InSitu-File"))
        {
            // Builds a fresh InSituInfo from the current directory fields, so the directory keys
            // must be set before this one. The value is then handed to InSituInfo.c, and its parse
            // log is appended to DebugInfo.
            InSituInfo = new InSituInfo();
            InSituInfo.g(InSituMyId);
            InSituInfo.D(InSituDataDir);
            InSituInfo.y(InSituRequestDir);
            InSituInfo.L(InSituPayloadDir);
            InSituInfo.M(InSituStatusDir);
            InSituInfo.s(InSituArchiveDir);
            InSituInfo.v(InSituLogDir);

            InSituInfo.c(message.GetValueAsString());

            DebugInfo = DebugInfo + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + InSituInfo.P;
        }
        else if (message.MatchesKey("InSitu-Log-Dir"))
        {
            InSituLogDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("InSitu-MyId"))
        {
            InSituMyId = message.GetValueAsString();
        }
        else if (message.MatchesKey("InSitu-Originator"))
        {
            // InSitu-Originator and InSitu-Recipient read from InSituInfo, so InSitu-File or a
            // PrepareInSituRequest run must have created it first.
            return InSituInfo.s();
        }
        else if (message.MatchesKey("InSitu-Payload-Dir"))
        {
            InSituPayloadDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("InSitu-Recipient"))
        {
            return InSituInfo.M();
        }
        else if (message.MatchesKey("InSitu-Request-Dir"))
        {
            InSituRequestDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("InSitu-Start"))
        {
            DebugInfo = DebugInfo + "[AS2Sender, InSitu] Starting InSitu test.";
            if (InSituInfo == null)
            {
                // InSitu-Start refuses to run without an InSituInfo and returns what InSituInfo.R
                // reports for this sender.
                throw new PgpException(0, "InSituInfo is null.");
            }
            return InSituInfo.R(this);
        }
        else if (message.MatchesKey("InSitu-Status-Dir"))
        {
            InSituStatusDir = message.GetValueAsString();
        }
        else if (message.MatchesKey("LogOptions"))
        {
            if (message.IsNameOnly())
            {
                return this.GetLogOptions();
            }
            // The value is stored lowercased so the ordinal substring checks in HasLogOption match
            // the lowercase constants.
            this.SetLogOptions2(message.GetValueAsString().ToLower(System.Globalization.CultureInfo.InvariantCulture));
        }
        else if (message.MatchesKey("Password"))
        {
            if (message.IsNameOnly())
            {
                return getPassword();
            }
            setPassword(message.GetValue());
        }
        else if (message.MatchesKey("PostToFile"))
        {
            if (message.IsNameOnly())
            {
                return "";
            }
            // delim must be greater than 0, so a semicolon at index 0 does not start a CEM suffix.
            // cemMode is set only for this one PostToFile call, and the finally block restores 0
            // even when the post throws.
            string postFile = message.GetValueAsString(), request = "";
            int delim = postFile.IndexOf(";", System.StringComparison.Ordinal);
            if (delim > 0)
            {
                request = StringUtil.DB(postFile, delim + 1);
                postFile = StringUtil.wt(postFile, 0, delim);
            }

            if (StringUtil.DP(request, "cemreq"))
            {
                cemMode = 1;
            }
            else if (StringUtil.DP(request, "cemres"))
            {
                cemMode = 2;
            }

            try
            {
                PostToFile(postFile);
            }
            finally
            {
                cemMode = 0;
            }
        }
        else if (message.MatchesKey("IncludeHeaders"))
        {
            if (message.IsNameOnly())
            {
                return includeHeaders ? "True" : "False";
            }
            includeHeaders = message.GetBool();
        }
        else if (message.MatchesKey("MDNFile"))
        {
            if (message.IsNameOnly())
            {
                return "";
            }
            ProcessMdnFile(message.GetValueAsString());
        }
        else if (message.MatchesKey("MessageHeaders") && message.IsNameOnly())
        {
            return messageHeaders;
        }
        else if (message.MatchesKey("Subject"))
        {
            if (message.IsNameOnly())
            {
                return this.GetSubject();
            }
            SetSubject(message.GetValue());
        }
        else if (message.MatchesKey("User"))
        {
            if (message.IsNameOnly())
            {
                return getUser();
            }
            setUser(message.GetValue());
        }
        else if (message.MatchesKey("UserAgent"))
        {
            if (message.IsNameOnly())
            {
                return getUserAgent();
            }
            setUserAgent(message.GetValue());
        }
        else if (message.MatchesKey("EncodedMessageId"))
        {
            if (message.IsNameOnly())
            {
                return EncodedMessageId;
            }
            EncodedMessageId = message.GetValue();
        }
        else if (message.MatchesKey("HashLogNames"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(hashLogNames);
            }
            hashLogNames = message.GetBool();
        }
        else if (message.MatchesKey("QuoteEncodedMessageId"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(quoteEncodedMessageId);
            }
            quoteEncodedMessageId = message.GetBool();
        }
        else if (message.MatchesKey("EncodeToTempDir"))
        {
            if (message.IsNameOnly())
            {
                return encodeToTempDir;
            }
            encodeToTempDir = message.GetValue();
        }
        else if (message.MatchesKey("LogFilename"))
        {
            if (message.IsNameOnly())
            {
                return this.GetLogFilename();
            }
            SetLogFilename(message.GetValue());
        }
        else if (message.MatchesKey("SendContentTransferEncoding"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(sendContentTransferEncoding);
            }
            sendContentTransferEncoding = message.GetBool();
        }
        else if (message.MatchesKey("CompressFirst"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Crypto.H());
            }
            Crypto.xx(message.GetBool());
        }
        else if (message.MatchesKey("UsePSS"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Crypto.s());
            }
            Crypto.xk(message.GetBool());
        }
        else if (message.MatchesKey("LogDebug"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Logger.YWV());
            }
            Logger.O(message.GetBool());
        }
        else if (message.MatchesKey("LogHeadersToSeparateFile"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(logHeadersSeparately);
            }
            logHeadersSeparately = message.GetBool();
        }
        else if (message.MatchesKey("CEMRequestId") && message.IsNameOnly())
        {
            return cemDocument.GetRequestId();
        }
        else if (message.MatchesKey("CEMNormalizeIssuer"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(cemDocument.GetIncludeDetails());
            }
            cemDocument.SetIncludeDetails(message.GetBool());
        }
        else if (message.MatchesKey("SSLAcceptServerCertType"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(sslAcceptServerCertType);
            }
            sslAcceptServerCertType = message.GetInteger();
        }
        else if (message.MatchesKey("ReceiptSignerCertType"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(receiptSignerCertType);
            }
            receiptSignerCertType = message.GetInteger();
        }
        else if (message.MatchesKey("CustomData"))
        {
            if (message.IsNameOnly())
            {
                return customData;
            }
            customData = message.GetValue();
        }
        else if (message.MatchesKey("MDNDisposition") && message.IsNameOnly())
        {
            // Returns the Disposition field stored by CheckDisposition, or the empty string when
            // no MDN has been received.
            return ReceivedMdn == null ? "" : ReceivedMdn.GetUserData();
        }
        else if (message.MatchesKey("AllowMDNWarnings"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(allowMdnWarnings);
            }
            allowMdnWarnings = message.GetBool();
        }
        else if (message.MatchesKey("WrapDigestInfo"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Crypto.T());
            }
            Crypto.xF(message.GetBool());
        }
        else if (message.MatchesKey("UseOAEP"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Crypto.v());
            }
            Crypto.a(message.GetBool());
        }
        else if (message.MatchesKey("NormalizeMIC"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(normalizeMic);
            }
            normalizeMic = message.GetBool();
        }
        else if (message.MatchesKey("RSAHashAlgorithm") || message.MatchesKey("OAEPRSAHashAlgorithm"))
        {
            if (message.IsNameOnly())
            {
                return this.GetRsaHashAlgorithm() ?? "";
            }
            SetRsaHashAlgorithm(message.GetValueAsString());
        }
        else if (message.MatchesKey("MGF1HashAlgorithm") || message.MatchesKey("OAEPMGF1HashAlgorithm"))
        {
            if (message.IsNameOnly())
            {
                return GetMgf1HashAlgorithm() ?? "";
            }
            SetMgf1HashAlgorithm(message.GetValueAsString());
        }
        else if (message.MatchesKey("OAEPParams"))
        {
            if (message.IsNameOnly())
            {
                return GetOaepParams() ?? "";
            }
            SetOaepParams(message.GetValueAsString());
        }
        else if (message.MatchesKey("ApplyB64Encoding"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(ApplyBase64Encoding);
            }
            ApplyBase64Encoding = message.GetBool();
        }
        else if (message.MatchesKey("AcceptAnyHashAlgorithm"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(acceptAnyHashAlgorithm);
            }
            acceptAnyHashAlgorithm = message.GetBool();
        }
        else if (message.MatchesKey("RequiredSignatureAlgorithms"))
        {
            if (message.IsNameOnly())
            {
                return requiredSignatureAlgorithms;
            }
            requiredSignatureAlgorithms = message.GetValueAsString();
        }
        else if (message.MatchesKey("UseQuotesInHeaders"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(useQuotesInHeaders);
            }
            useQuotesInHeaders = message.GetBool();
        }
        else if (message.MatchesKey("LazyCreateLogFile"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Logger.U());
            }
            Logger.N(message.GetBool());
            return "";
        }
        else if (message.MatchesKey("IgnoreLoggingErrors"))
        {
            if (message.IsNameOnly())
            {
                return string.Concat(Logger.R());
            }
            Logger.U(message.GetBool());
            return "";
        }
        else
        {
            return base.processConfigOption(message);
        }
        // Every setting branch that does not return on its own ends here with the empty string.
        return "";
    }

	/// <summary>
	/// Drains source completely into a temp file, when encodeToTempDir is set, or into memory, and
	/// returns a new stream over the copy, so encodedLength is known before any byte is sent.
	/// source is closed in every case. On the file path, tempFile stays set so the caller can
	/// dispose of the file after use.
	/// </summary>
	private BodyStream BufferMessageData(BodyStream source)
	{
		// tempFile and encodedLength are reset first so values from an earlier call do not survive
		// into this one.
		tempFile = null;
		BodyStream encdStream = null;
		int rc = 0;
		this.encodedLength = 0;
        try
        {
            bool bro = !(encodeToTempDir != null && encodeToTempDir.Length != 0);
            if (!bro)
            {
                tempFile = FilePath.g(encodeToTempDir);
                encdStream = new FileOutputSink(tempFile, false);

                byte[] buffer = new byte[4096];
                while ((rc = source.pm(buffer, 0, buffer.Length)) > 0)
                {
                    encdStream.pY(buffer, 0, rc);
                    this.encodedLength += rc;
                }
                encdStream.Ymp();
                encdStream.Yml();
                return new FileByteSource(tempFile);
            }
            else
            {
                ByteBuffer encdBlock = new ByteBuffer();
                byte[] buffer = new byte[65536];
                while ((rc = source.pm(buffer, 0, buffer.Length)) > 0)
                {
                    encdBlock.AppendRange(buffer, 0, rc);
                    this.encodedLength += rc;
                }
                return new MemoryByteSource(encdBlock.GetBuffer(), 0, encdBlock.GetLength());
            }
        }
        catch (System.IO.IOException s)
        {
            // IO failures become code 751; the streams are still closed in finally, and errors
            // while closing are ignored.
            throw new PgpException(751, PgpException.c(s));
        }
        finally
        {
            bool bro = encdStream == null;
            if (!bro)
            {
                try
                {
                    encdStream.Yml();
                    encdStream = null;
                }
                catch (System.IO.IOException)
                {
                }
            }

            bro = source == null;
            if (!bro)
            {
                try
                {
                    source.Yml();
                    source = null;
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

    } //ReadyMessageData

    /// <summary>
    /// Bundles the main document and each attachment into one multipart/related body built by
    /// mimeMessage, records the matching content type in ContentTypeHeader and returns the encoded
    /// bytes as a new stream. edistream is closed in finally whether or not building succeeds.
    /// </summary>
    private BodyStream BuildMultipartContent(BodyStream edistream)
    {
        bool bro = !(edistream == null);
        if (!bro)
        {
            throw new PgpException(613, "EDI Data not specified.");
        }
        byte[] inEncd = null;
        try
        {
            // The main document is the first part, and topmsg supplies the start and type
            // parameters of ContentTypeHeader below.
            Handler topmsg = new Handler(edistream);

            bro = !(useQuotesInHeaders);
            if (!bro)
            {
                topmsg.Q("attachment; name=\"" + Document.P() + "\"" + "; filename=\"" + Document.P() + "\"");
            }
            else
            {
                topmsg.Q("attachment; name=" + Document.P() + "; filename=" + Document.P());
            }

            // Without a document content type, the part is declared as application/octet-stream.
            bro = Document.j() == null || Document.j().Equals("");
            if (!bro)
            {
                topmsg.E(Document.j());
            }
            else
            {
                topmsg.E("application/octet-stream");
            }

            ObjectList parts = mimeMessage.GetParts();
            // The shared part list is cleared first, so parts from a previous build are never sent
            // again.
            parts.Clear();
            parts.Add(topmsg);

            int i;
            for (i = 0; i < attachments.Count; i++)
            {
                var attachment = (NodeHandler)attachments[i];
                Handler part = new Handler();
                // The branch depends on whether attachment.U() is null; only the non-null branch
                // sets the plain "attachment" disposition on the part.
                bro = attachment.U() == null;
                if (!bro)
                {
                    part.Nl(attachment.U());
                    part.VG(attachment.YmJ());
                    part.Q("attachment");
                }
                else
                {
                    part.NN(attachment.YmJ());
                }
                bro = StringUtil.qR(attachment.s());
                if (!bro)
                {
                    part.Vt(attachment.s());
                    bro = !(StringUtil.qR(part.YmJ()));
                    if (!bro)
                    {
                        part.VG(attachment.s());
                    }
                }

                string contentType = attachment.y();
                bro = contentType == null || !(contentType.Length > 0);
                if (!bro)
                {
                    part.E(attachment.y());
                }
                parts.Add(part);
            }

            // Every part, attachments included, gets the label "<mime-part-0>", "<mime-part-1>"
            // and so on through part.R, plus encoding setting 2 when ApplyBase64Encoding is on and
            // 4 otherwise.
            for (i = 0; i < parts.Count; i++)
            {
                Handler part = (Handler)parts[i];
                part.K("");
                part.R(string.Concat("<mime-part-", i, ">"));
                bro = !(ApplyBase64Encoding);
                if (!bro)
                {
                    part.P(2);
                }
                else
                {
                    part.P(4);
                }
            }

            mimeMessage.GetUiCulture();
            bro = !(useQuotesInHeaders);
            if (!bro)
            {
                // The boundary comes from mimeMessage, so ContentTypeHeader must be built from the
                // same mimeMessage that produces the bytes below.
                ContentTypeHeader = "multipart/related;  boundary=\"" +
                        mimeMessage.GetBoundary() + "\";  start=\"" + topmsg.v() + "\";  type=\"" + topmsg.y() + "\"";
            }
            else
            {
                ContentTypeHeader = "multipart/related;  boundary=" +
                        mimeMessage.GetBoundary() + ";  start=" + topmsg.v() + ";  type=" + topmsg.y();
            }
            inEncd = mimeMessage.GetMessageBytes();
        }
        finally
        {
            try
            {
                edistream.Yml();
            }
            catch (System.IO.IOException)
            {
            }

            mimeMessage.GetConfig();
        }
        int offset = 0;
        // When the generated bytes start with CRLF, the returned stream begins at offset 2,
        // leaving those two bytes out.
        bro = !(inEncd[0] == '\r' && inEncd[1] == '\n');
        if (!bro)
        {
            offset = 2;
        }
        return new MemoryByteSource(inEncd, offset, inEncd.Length - offset);
    }

    /// <summary>
    /// Builds the body of a CEM exchange as its own MimeMessage: an XML part (a request for cemMode
    /// 1, a response otherwise), followed, for requests only, by one certs-only part per
    /// certificate in cemDocument. The boundary is returned through bdryStr[0] because
    /// BuildOutgoingMessage writes the multipart/related Content-Type header itself.
    /// </summary>
    private BodyStream BuildCemRequest(string[] bdryStr)
    {
        bool getList = cemMode == 1;
        ObjectList certs = cemDocument.GetCertificates();
        // The partner name is set from As2From before the XML is generated, so the XML carries
        // this side's identity.
        cemDocument.SetPartnerName(this.As2From);

        string req = getList ? cemDocument.BuildRequestXml() : cemDocument.BuildResponseXml();

        MimeMessage prod = new MimeMessage(null, new object());
        ObjectList filesToSend = prod.GetParts();
        prod.SetEmitBoundaries(false);
        Handler cert = new Handler();
        cert.Nu(StringUtil.nU(req));
        cert.E("application/ediint-cert-exchange+xml");
        cert.R("<" + CemExchangeDocument.CreateDefaultId() + ".xml>");
        cert.b("");
        filesToSend.Add(cert);
        int e = 0;
        while (getList && e < certs.Count)
        {
            CemCertificate c = (CemCertificate)certs[e];
            Handler encdCert = new Handler();
            encdCert.Nu(c.GetCertificateBytes());
            encdCert.E("application/pkcs7-mime; smime-type=certs-only");
            encdCert.R("<" + c.GetContentId() + ">");
            encdCert.b("");
            filesToSend.Add(encdCert);
            e++;
        }


        prod.GetUiCulture();
        bdryStr[0] = prod.GetBoundary();

        return new MemoryByteSource(prod.GetMessageBytes());
    }

    /// <summary>
    /// Writes the value for one placeholder name into message and returns true, or returns false
    /// for a name it does not handle so the caller can fall back. The handled names are AS2To,
    /// MessageId and CustomData.
    /// </summary>
    public virtual bool AppendHeaderValue(TextBuilder message, string type)
    {
        if (StringUtil.DP(type, "AS2To"))
        {
            message.YIA(As2To);
        }
        else if (StringUtil.DP(type, "MessageId"))
        {
            string messageId = MessageId;
            // An empty ID is written as "NULL". Otherwise the bounds l and r exclude one leading
            // '<' and one trailing '>' before the ID is hashed or encoded.
            if (messageId == null || messageId.Length == 0)
            {
                EncodedMessageId = "NULL";
            }
            else
            {
                int l = 0;
                if (messageId.Length > 0 && messageId[0] == '<')
                {
                    l++;
                }
                int r = messageId.Length;
                if (messageId[r - 1] == '>')
                {
                    r--;
                }
                messageId = StringUtil.wt(messageId, l, r);
                if (hashLogNames)
                {
                    EncodedMessageId = ComputeHashId(messageId);
                }
                else
                {
                    EncodedMessageId = ProfileLoader.EncodeFileName(messageId);
                }
            }
            // With quoteEncodedMessageId on (the default), the value is wrapped in braces, for
            // example {abc}.
            if (quoteEncodedMessageId)
            {
                message.YIA("{" + EncodedMessageId + "}");
            }
            else
            {
                message.YIA(EncodedMessageId);
            }
        }
        else if (StringUtil.DP(type, "CustomData"))
        {
            message.YIA(customData);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Hashes the ID with the algorithm BlobHelper.U returns for "sha1" and turns the digest into
    /// text with StringUtil.E(8, ...) and StringUtil.nM. Any failure is rethrown as a PgpException
    /// wrapping the original.
    /// </summary>
    public static string ComputeHashId(string decoded)
    {
        try
        {
            HashAlgorithm md;
            md = BlobHelper.U("sha1");
            byte[] dig = md.ComputeHash(StringUtil.nF(decoded));
            decoded = StringUtil.nM(StringUtil.E(8, dig));
        }
        catch (System.Exception wrapper)
        {
            throw new PgpException(wrapper);
        }
        string encoded = decoded;
        return encoded;
    }

    public BodyStream GetOutgoingMessage()
    {
        // Builds with save set to true, so request logging is applied; ResumeSend builds with save
        // false and logs the request itself.
        BodyStream retVal = BuildOutgoingMessage(true);
        return retVal;
    }

    /// <summary>
    /// Turns the current settings into the request body stream and OutgoingHeaders. In order, it
    /// checks the AS2 names, writes the InSitu start files and chooses the payload. It then
    /// resolves the signature and MIC algorithms, refreshes the message ID and builds the AS2
    /// headers. Finally it passes the payload through Crypto or the base64 wrapper and appends the
    /// content headers. The caller must read and close the returned stream.
    /// </summary>
    private BodyStream BuildOutgoingMessage(bool save)
    {
        // ContentMic is cleared so the MIC checked later belongs to this message, not a previous
        // one.
        ContentMic = null;
        setContentType(null);

        DebugInfo = DebugInfo + "[ --- CAS2Sender --- ]\r\n";
        DebugInfo = DebugInfo + " AS2From = " + this.As2From + "\r\n";
        DebugInfo = DebugInfo + " AS2To = " + As2To + "\r\n";
        DebugInfo = DebugInfo + " URL: " + this.getUrl() + "\r\n";

        bool bro = !(Logger.T());
        if (!bro)
        {
            Logger.O();
        }
        else
        {
            Logger.s();
        }

        // Each identity check is skipped when the matching header name has been set to empty.
        if (!As2FromHeader.Equals("") && this.As2From.Equals(""))
        {
            throw new PgpException(651, "You must set AS2From before posting.");
        }
        if (!As2ToHeader.Equals("") && As2To.Equals(""))
        {
            throw new PgpException(651, "You must set AS2To before posting.");
        }

        int i;
        InSituFileEntry initialXfer;
        // For an InSitu test, each initial-transfer entry is written with no error text before the
        // payload is opened.
        bro = !(InSituTest != null);
        if (!bro)
        {
            bro = !(InSituTest.jtq.c != null);
            if (!bro)
            {
                for (i = 0; i < InSituTest.jtq.c.Count; i++)
                {
                    initialXfer = (InSituFileEntry)InSituTest.jtq.c[i];
                    WriteInSituFile("", initialXfer, false);
                }
            }
        } //End if InSitu

        BodyStream edistream = null;
        string[] bdryPtr = new string[] {""};
        // For a normal send the payload is the stream from Document.E(), else a file opened from
        // Document.R(), else a stream over Document.c(). With attachments and none of these,
        // BuildMultipartContent throws 613.
        bool bro1 = cemMode == 0;
        if (bro1)
        {
            edistream = Document.E();
            bro = !(edistream == null);
            if (!bro)
            {
                bro = !(Document.R() != null && Document.R().Length > 0);
                if (!bro)
                {
                    try
                    {
                        edistream = new FileByteSource(Document.R());
                    }
                    catch (System.IO.IOException ioe)
                    {
                        string emsg = "Could not open EDI data file: " + PgpException.c(ioe);
                        // A data file that cannot be opened fails with code 303, with the IO error
                        // as cause.
                        throw new PgpException(ioe, 303, emsg);
                    }
                }
                else
                {
                    bro = Document.c() == null;
                    if (!bro)
                    {
                        edistream = new MemoryByteSource(Document.c());
                    }
                }
            }

            bro = attachments.Count <= 0;
            if (!bro)
            {
                edistream = BuildMultipartContent(edistream);
            }
        }
        else
        {
            edistream = BuildCemRequest(bdryPtr);
        }

        // Signature resolution must come before MIC resolution, which reads signatureAlgorithm.
        ResolveSignatureAlgorithm();
        ResolveMicAlgorithm();

        setPostData(null);

        setTransferredDataLimit(0);

        // A build whose MessageId equals the previous build's gets a regenerated ID. Example: two
        // GetOutgoingMessage calls in a row send two different IDs, while an ID set to a new value
        // before a build is sent as set.
        bro = !(lastMessageId.Equals(MessageId));
        if (!bro)
        {
            RegenerateMessageId();
        }
        lastMessageId = MessageId;

        ApplyHttpHeaders();
        OutgoingHeaders = BuildHeaders();

        // Encryption needs at least one recipient certificate and a non-empty
        // GetPullRefToMessageId value, signing needs a signing certificate, and compression needs
        // CompressionFormat 1.
        bool encrypt = (GetRecipientCerts().Count > 0) && !((GetPullRefToMessageId()).Equals(""));
        bool sign = !(this.GetSigningCertificate() == null);
        bool zip = this.getHost() == 1;

        DebugInfo = DebugInfo + "[AS2Sender] Sign: " + sign +
            " Encrypt: " + encrypt + " Compress: " + zip + "\r\n";

        bro = !(this.HasLogOption(LogStatus));
        if (!bro)
        {
            bro = this.getUrl().Equals("");
            if (!bro)
            {
                Logger.U(".log", "OUTGOING TRANSMISSION TO " +
                this.getUrl() + "\r\n");
            }
            Logger.U(".log", "Originator: " + GetOriginator() + "\r\n");
            Logger.U(".log", "Recipient: " + GetRecipient() + "\r\n");
            Logger.U(".log", "Signature: "+ ( sign ? "on (" + GetSignatureAlgorithm() + ")" :"off") + "\r\n");
            Logger.U(".log", "Encryption: " +(encrypt ? "on (" + GetPullRefToMessageId() + ")" : "off") + "\r\n");
            Logger.U(".log", "Compression: " + (zip ? "on" : "off") + "\r\n");
            Logger.U(".log", "Filename: " + Document.P() + "\r\n");
            Logger.U(".log", "MDN Requested: ");
            // The log calls the receipt synchronous when MdnTo is set and no AsyncReceiptUrl is
            // given, asynchronous when both are set, and none without MdnTo.
            bro = (MdnTo.Equals("") || !(AsyncReceiptUrl.Equals("")));
            if (!bro) // Synchronous
            {
                Logger.U(".log", "Synchronous\r\n");
            }
            else
            {  // Asynchronous:
                bro = !(MdnTo.Equals(""));
                if (!bro)
                {
                    Logger.U(".log", "None\r\n");
                }
                else
                {
                    Logger.U(".log", "Asynchronous: " + AsyncReceiptUrl + "\r\n");
                }
            }
            if (!(MdnTo.Equals("")))
            {
                Logger.U(".log", "MDN Signature: " + (MdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                    "signed-receipt-protocol", System.StringComparison.Ordinal) != - 1
                    ? "on" : "off"));
            }
        }

        // Crypto receives the logger only when payload logging is on, and null otherwise.
        Crypto.xc(this.HasLogOption(LogPayload) ? Logger : null);

        Crypto.E(this.GetRsaHashAlgorithm()); //RSAHashAlgorithm
        Crypto.P(GetMgf1HashAlgorithm()); //MGF1HashAlgorithm
        Crypto.s(GetOaepParams()); //OAEPParams

        bro = !(this.HasLogOption(LogPayload));
        if (!bro)
        {
            // The payload log stream is placed around edistream before any signing, encryption or
            // compression step, so the .dat log is fed from the payload as chosen above.
            edistream = new LoggingStream(edistream, Logger, ".dat");
        }

        // Without signing, encryption or compression there are two paths. With
        // ApplyBase64Encoding, the payload is wrapped as a single MIME part, and ContentMic is
        // taken from b64out with micAlgorithm forced to 1. Otherwise Crypto.g runs with every
        // option off, and Content-Disposition and Content-Type go straight into the HTTP headers.
        bro = sign || encrypt || zip;
        if (!bro)
        {
            bro = !(ApplyBase64Encoding);
            if (!bro)
            {
                CompressedStream b64out = new CompressedStream(edistream, "", 1);
                ByteAccumulator tmpos = new ByteAccumulator();
                MimeMessage chosprod = new MimeMessage(null, this.SyncRoot);
                Handler cwb64 = new Handler();
                cwb64.P(2);

                bro = !(ContentTypeHeader.Equals(""));
                if (!bro)
                {
                    cwb64.E(Document.j());
                }
                else
                {
                    cwb64.E(ContentTypeHeader);
                }
                cwb64.Nl(b64out);
                chosprod.GetParts().Add(cwb64);

                chosprod.WriteToStream(tmpos);

                OutgoingHeaders = OutgoingHeaders + chosprod.GetPartCharset();

                micAlgorithm = 1;
                ContentMic = StringUtil.D(b64out.y(), false);

                edistream = ReadStreamAsMessage(tmpos);
            }
            else
            {
                edistream = Crypto.g(edistream, false, false, false, "", false, micAlgorithm);
                // A CEM body is declared as multipart/related with the boundary BuildCemRequest
                // returned in bdryPtr[0].
                bro = !(cemMode == 0);
                if (!bro)
                {
                    bro = Document.P().Equals("");
                    if (!bro)
                    {
                        bro = !(useQuotesInHeaders);
                        if (!bro)
                        {
                            OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Disposition", "Attachment; filename=\"" + Document.P() + "\"");
                        }
                        else
                        {
                            OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Disposition", "Attachment; filename=" + Document.P());
                        }
                    }

                    bro = !(ContentTypeHeader.Equals(""));
                    if (!bro)
                    {
                        OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Type", Document.j());
                    }
                    else
                    {
                        OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Type", ContentTypeHeader);
                    }
                }
                else
                {
                    bro = !(useQuotesInHeaders);
                    if (!bro)
                    {
                        OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + bdryPtr[0] + "\"");
                    }
                    else
                    {
                        OutgoingHeaders = OutgoingHeaders + CertificateSigner.D("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + bdryPtr[0]);
                    }
                }
            }
        }
        else
        {
            // With signing, encryption or compression, the content headers are collected in
            // encoding and handed to Crypto.g as the inner MIME headers instead of going into the
            // HTTP headers. The header text from Crypto.y() is then unfolded and appended to
            // OutgoingHeaders.
            string encoding = "";
            bro = !(cemMode == 0);
            if (!bro)
            {
                bro = !(ContentTypeHeader.Equals(""));
                if (!bro)
                {
                    bro = !(useQuotesInHeaders);
                    if (!bro)
                    {
                        encoding = CertificateSigner.D("Content-Type", Document.j()) + (sendContentTransferEncoding ? CertificateSigner.D("Content-Transfer-Encoding", "binary") : "") + CertificateSigner.D("Content-Disposition", "Attachment; filename=\"" + Document.P() + "\"");
                    }
                    else
                    {
                        encoding = CertificateSigner.D("Content-Type", Document.j()) + (sendContentTransferEncoding ? CertificateSigner.D("Content-Transfer-Encoding", "binary") : "") + CertificateSigner.D("Content-Disposition", "Attachment; filename=" + Document.P());
                    }
                }
                else
                {
                    encoding = CertificateSigner.D("Content-Type", ContentTypeHeader) + "\r\n";
                }
            }
            else
            {
                bro = !(useQuotesInHeaders);
                if (!bro)
                {
                    encoding += CertificateSigner.D("Content-Type", "multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + bdryPtr[0] + "\"");
                }
                else
                {
                    encoding += CertificateSigner.D("Content-Type", "multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + bdryPtr[0]);
                }
            }
            bro = !(binarySignature);
            if (!bro)
            {
                Crypto.g(true);
            }

            Crypto.xo(signatureAlgorithm);

            edistream = Crypto.g(edistream, encrypt, zip, sign, encoding, ApplyBase64Encoding, micAlgorithm);

            string originalSource = Crypto.y();
            bro = useQuotesInHeaders;
            if (!bro)
            {
                originalSource = originalSource.Replace("\"", "");
            }
            OutgoingHeaders = OutgoingHeaders + UnfoldHeader(originalSource);
        }

        // With both a CertificateFile and an AsyncReceiptUrl, Crypto.y also receives the MDN
        // options, the message ID (hashed when hashLogNames is on) and customData.
        bro = this.GetCertificateFile().Equals("") || GetAsyncReceiptUrl().Equals("");
        if (!bro)
        {
            EncodedMessageId = MessageId;
            bro = !(hashLogNames);
            if (!bro)
            {
                EncodedMessageId = ComputeHashId(EncodedMessageId);
            }

            Crypto.y(this.GetCertificateFile(), this.GetMdnOptions(), EncodedMessageId, customData);
        }


        // Request logging pads the header block until it ends with a blank line. It then either
        // writes the block to .headers and logs only the body to .req, or puts the block in front
        // of the body in .req.
        bro = !save || !this.HasLogOption(LogRequest);
        if (!bro)
        {
            string header = OutgoingHeaders;
            while (!header.EndsWith("\r\n\r\n", System.StringComparison.Ordinal))
            {
                header += "\r\n";
            }
            bro = !(logHeadersSeparately);
            if (!bro)
            {
                Logger.U(".headers", header);
            }
            edistream = new LoggingStream(edistream, Logger, ".req", logHeadersSeparately ? null : header, true);
        }

        BodyStream retVal = edistream;
        return retVal;
    }

    /// <summary>
    /// Writes the request to fileName instead of sending it. With includeHeaders, the body is
    /// buffered first so Content-Length is known, and the output of encodeHeaders("POST") goes
    /// before the body. Without it, only the body is written, and the headers with the counted
    /// length are kept in messageHeaders.
    /// </summary>
    private void PostToFile(string fileName)
    {
        BodyStream message = GetOutgoingMessage();
        FileOutputSink output = null;
        try
        {
            FilePath target = new FilePath(fileName);
            output = new FileOutputSink(target);
            byte[] buffer = new byte[4096];
            int read = 0;
            if (includeHeaders)
            {
                message = BufferMessageData(message);
                setOtherHeaders("Content-Length: " + this.encodedLength + "\r\n" + OutgoingHeaders);
                output.Vm(encodeHeaders("POST"));
                while ((read = message.pm(buffer, 0, buffer.Length)) > 0)
                {
                    output.pY(buffer, 0, read);
                }
            }
            else
            {
                long written = 0L;
                while ((read = message.pm(buffer, 0, buffer.Length)) > 0)
                {
                    output.pY(buffer, 0, read);
                    written += read;
                }
                setOtherHeaders("Content-Length: " + written + "\r\n" + OutgoingHeaders);
                messageHeaders = this.buildHeaders("POST");
            }
        }
        catch (System.Exception exc)
        {
            // Any failure while writing becomes code 614.
            throw new PgpException(614, PgpException.c(exc));
        }
        finally
        {
            try
            {
                // The finally block fills ContentMic from Crypto.O() when it is still unset,
                // closes the message and calls tempFile.a() on a spool file left by
                // BufferMessageData, ignoring errors from those steps.
                if (ContentMic == null)
                {
                    ContentMic = Crypto.O();
                }
                message.Yml();
                if (tempFile != null)
                {
                    try
                    {
                        tempFile.a();
                        tempFile = null;
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }
            try
            {
                if (output != null)
                {
                    output.Yml();
                }
            }
            catch (System.IO.IOException)
            {
            }
        }
    }

    public void RetryMessage()
    {
        // With a restartDir, the etag is cleared so ResumeSend builds, stores and sends a fresh
        // request. Without one, the message is rebuilt and sent directly; because the ID matches
        // the last build, it gets a new MessageId.
        if (restartDir.Length > 0)
        {
            etag = "";
            ResumeSend();
        }
        else
        {
            BodyStream message = GetOutgoingMessage();
            SendData(message);
        }
    }

    //This function is used to compute filenames to use for persisted data files
    //associated with a transmit.
    private string ToHex(byte[] digest)
    {
        // Two lowercase hex digits per byte; example: the bytes 0x0A and 0xFF give "0aff". A null
        // digest throws NullReferenceException.
        System.Text.StringBuilder buf = new System.Text.StringBuilder(digest.Length * 2);
        foreach (byte b in digest)
            buf.AppendFormat("{0:x2}", b);
        return buf.ToString();
    }

    /// <summary>
    /// Sends a request that can be resumed. With an empty etag, it builds the message and stores
    /// body, headers, URL and MDN verification data under a new etag in restartDir. With an etag
    /// set, it reloads those files and the verification state for that etag. Both paths then call
    /// base.SetAccessToken, read the reply's Content-Length as the offset and send the rest of the
    /// body with Content-Range. Returns the etag.
    /// </summary>
    public string ResumeSend()
    {
        string retVal = "";

        bool bro = !(etag.Length == 0);
        if (!bro)
        {
            FilePath restartFolder = new FilePath(restartDir);
            bro = restartFolder.L();
            if (!bro)
            {
                restartFolder.Gj();
            }

            // The four temp files are written first and are paired with their etag names only
            // after the etag is known.
            FilePath urlTemp = FilePath.g(restartDir);
            FilePath headersTemp = FilePath.g(restartDir);
            FilePath bodyTemp = FilePath.g(restartDir);
            FilePath infoTemp = FilePath.g(restartDir);
            //First transmit and write the following:
            //.url -- url that was sent.
            //.headers -- HTTP headers that were sent.
            //.body -- body of the HTTP request that was sent.
            //.info -- Information associated with MDN message required to verify
            //the MDN when it comes back.

            BodyStream post = BuildOutgoingMessage(false);
            FileOutputSink urlWr = null;
            FileOutputSink headerWr = null;
            FileOutputSink bodyWr = null;
            FileOutputSink infoWr = null;

            try
            {
                bodyWr = new FileOutputSink(bodyTemp);
                byte[] buf = new byte[4096];
                int rd = 0;
                while ((rd = post.pm(buf, 0, buf.Length)) > 0)
                {
                    bodyWr.pY(buf, 0, rd);
                }

                headerWr = new FileOutputSink(headersTemp);
                retVal = OutgoingHeaders;
                headerWr.Vm(StringUtil.nF(retVal));
                urlWr = new FileOutputSink(urlTemp);
                urlWr.Vm(StringUtil.nF(getUrl()));
                bro = !(ContentMic == null);
                if (!bro)
                {
                    ContentMic = Crypto.O();
                }

                // The .info file keeps what receipt verification needs on a later resend:
                // MessageId, MdnTo, the MIC as written by FormatOriginalMic, the MDN options and
                // any customData.
                TextBuilder mdnVerifyData = new TextBuilder();
                mdnVerifyData.YIA("<RestartMDNVerificationData>\n");
                mdnVerifyData.YIA("<MessageId>" + MessageId + "</MessageId>\n");
                mdnVerifyData.YIA("<MDNTo>" + MdnTo + "</MDNTo>\n");
                mdnVerifyData.YIA("<OriginalContentMIC>" + FormatOriginalMic() +
                                   "</OriginalContentMIC>\n");
                mdnVerifyData.YIA("<OriginalMDNOptions>" + this.GetMdnOptions() +
                                   "</OriginalMDNOptions>\n");
                bro = StringUtil.qR(customData);
                if (!bro)
                {
                    mdnVerifyData.YIA("<CustomData>" + customData + "</CustomData>\n");
                }

                mdnVerifyData.YIA("</RestartMDNVerificationData>\n");

                infoWr = new FileOutputSink(infoTemp);
                infoWr.Vm(StringUtil.nx(mdnVerifyData.g()));
            }
            catch (System.Exception exc)
            {
                // On a write failure, a() is called on each of the four temp files and the error
                // becomes code 614.
                headersTemp.a();
                bodyTemp.a();
                urlTemp.a();
                infoTemp.a();
                throw new PgpException(614, PgpException.c(exc));
            }
            finally
            {
                // ContentMic must be set before the etag is formed. Crypto.O() is tried first; if
                // it gives null, DigestEngine.w applied to a new StringUtil.a() value is used.
                bro = !(ContentMic == null);
                if (!bro)
                {
                    ContentMic = Crypto.O();
                    bro = !(ContentMic == null);
                    if (!bro)
                    {
                        string tmp = StringUtil.a();
                        ContentMic = DigestEngine.w(StringUtil.nx(tmp));
                    }
                }

                try
                {
                    if (post != null)
                    {
                        post.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (urlWr != null)
                    {
                        urlWr.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (bodyWr != null)
                    {
                        bodyWr.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (headerWr != null)
                    {
                        headerWr.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (infoWr != null)
                    {
                        infoWr.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }

                //Generate a filename from the MIC
                etag = StringUtil.U(StringUtil.nF(As2To)) + "_" + ToHex(ContentMic);
                // The etag combines StringUtil.U of As2To with the hex form of ContentMic, so it
                // changes with the MIC; with the LogEtag option it is also logged.
                bro = !(this.HasLogOption(LogEtag));
                if (!bro)
                {
                    Logger.i(".etag", StringUtil.nF(etag));
                }

                //Now write it to disk.
                string fn = System.IO.Path.Combine(restartDir, etag);
                // For each of .url, .headers, .body and .info, an existing file with the etag name
                // gets a() called on it before SystemUtil.IsSamePath is called with the temp file
                // and that target.
                FilePath fout = new FilePath(fn + ".url");
                bro = !(fout.L());
                if (!bro)
                {
                    fout.a();
                }
                SystemUtil.IsSamePath(urlTemp, fout);

                fout = new FilePath(fn + ".headers");
                bro = !(fout.L());
                if (!bro)
                {
                    fout.a();
                }
                SystemUtil.IsSamePath(headersTemp, fout);

                fout = new FilePath(fn + ".body");
                bro = !(fout.L());
                if (!bro)
                {
                    fout.a();
                }
                SystemUtil.IsSamePath(bodyTemp, fout);

                fout = new FilePath(fn + ".info");
                bro = !(fout.L());
                if (!bro)
                {
                    fout.a();
                }
                SystemUtil.IsSamePath(infoTemp, fout);
            }
        }
        else
        {
            //resend the data in the specified directory
            FilePath infoFile = new FilePath(System.IO.Path.Combine(
                                  restartDir, etag + ".info"));
            try
            {
                // Restores the verification state saved by the first send. Errors while reading
                // are ignored, so a missing or unreadable .info file leaves the current settings
                // in place and the resend continues.
                bro = !(infoFile.L());
                if (!bro)
                {
                    SoapDocument sr = new SoapDocument(null, this);
                    sr.sV(true);
                    sr.sN(infoFile.F());
                    //We need the CustomData for any AS2 servers who return MDNs
                    //with the wrong MessageId
                    bro = !(sr.sz("/RestartMDNVerificationData/CustomData"));
                    if (!bro)
                    {
                        customData = sr.Rw();
                    }
                    sr.su("/RestartMDNVerificationData/OriginalContentMIC");

                    string originalMic = sr.Rw();
                    bro = !(originalMic != null);
                    if (!bro)
                    {
                        // SetAccessToken parses the FormatOriginalMic text back into ContentMic
                        // and micAlgorithm.
                        this.SetAccessToken(originalMic);
                    }

                    sr.su("/RestartMDNVerificationData/OriginalMDNOptions");

                    string originalOptions = sr.Rw();
                    bro = !(originalOptions != null);
                    if (!bro)
                    {
                        this.SetMdnOptions(originalOptions);
                    }

                    sr.su("/RestartMDNVerificationData/MDNTo");

                    string mdnTo = sr.Rw();
                    bro = !(mdnTo != null);
                    if (!bro)
                    {
                        SetMdnTo(mdnTo);
                    }

                    sr.su("/RestartMDNVerificationData/MessageId");

                    string messageId = sr.Rw();
                    bro = !(messageId != null);
                    if (!bro)
                    {
                        // A stored ID without a leading '@' is set verbatim through SetTokenType,
                        // which marks it fixed.
                        SetTokenType(messageId);
                    }
                }
            }
            catch (System.Exception)
            {
            }

            bro = Logger.T();
            if (!bro)
            {
                Logger.O();
            }
            else
            {
                Logger.s();
            }

            FileByteSource headerReader = null;
            FileByteSource urlReader = null;
            try
            {
                // The saved headers become the base of this request's headers; the saved URL is
                // used only when no URL is set now.
                headerReader = new FileByteSource(System.IO.Path.Combine(restartDir, etag + ".headers"));

                ByteBuffer data = new ByteBuffer();
                byte[] buffer = new byte[4096];
                int l;
                while ((l = headerReader.Bz(buffer)) > 0)
                {
                    data.AppendRange(buffer, 0, l);
                }
                retVal = data.ToText();

                bro = !(getUrl().Length == 0);
                if (!bro)
                {
                    urlReader = new FileByteSource(System.IO.Path.Combine(restartDir, etag + ".url"));
                    data.Reset();
                    while ((l = urlReader.Bz(buffer)) > 0)
                    {
                        data.AppendRange(buffer, 0, l);
                    }
                    setUrl(data.ToText());
                }
            }
            catch (System.Exception exc)
            {
                throw new PgpException(303, PgpException.c(exc));
            }
            finally
            {
                try
                {
                    if (headerReader != null)
                    {
                        headerReader.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
                try
                {
                    if (urlReader != null)
                    {
                        urlReader.Yml();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        }

        // Etag goes in front of the saved headers here, and Content-Range goes in front of both
        // once the offset is known.
        retVal = CertificateSigner.D("Etag", "\"" + etag + "\"") + retVal;
        setOtherHeaders(retVal);

        // Compression is switched off for the base.SetAccessToken call and restored in finally,
        // even if that call throws.
        bool allowCompression = getAllowCompression();
        setAllowCompression(false);
        try {
            base.SetAccessToken(getUrl());
        } finally {
            setAllowCompression(allowCompression);
        }
        ObjectList responseHeaders = new ObjectList();
        HeaderReader.ParseHeaders(responseHeaders, getTransferredHeaderText());
        // Offset rules: a missing Content-Length gives 0, a negative value 0, a value at or beyond
        // the body length the last byte, and an empty body 0-0. Example: a 1000-byte body and a
        // reported 400 give "bytes 400-999/1000" with body.BV(400). A reported 1500 gives "bytes
        // 999-999/1000".
        long offset = 0;
        string contentLength = CertificateSigner.a(responseHeaders, "Content-Length");
        bro = contentLength == null || contentLength.Equals("");
        if (!bro)
        {
            offset = StringUtil.Ga(contentLength);
        }

        bro = !(offset < 0);
        if (!bro)
        {
            offset = 0;
        }
        BodyStream body = null;
        try
        {
            FilePath bodyFile = new FilePath(System.IO.Path.Combine(restartDir, etag + ".body"));
            long total = bodyFile.T();
            long last = total - 1; // inclusive byte range
            bro = offset < total;
            if (!bro)
            {
                offset = last;
            }

            bro = !(total == 0);
            if (!bro)
            {
                offset = 0;
                last = 0;
            }
            body = new FileByteSource(bodyFile);
            retVal = CertificateSigner.D("Content-Range", "bytes " + offset + "-" + last + "/" + total) + retVal;
            bro = !(offset > 0);
            if (!bro)
            {
                body.BV(offset);
            }

            // OutgoingHeaders now holds Content-Range, Etag and the saved headers, in that order;
            // SendData passes them to setOtherHeaders.
            OutgoingHeaders = retVal;
            bro = !(this.HasLogOption(LogRequest));
            if (!bro)
            {
                bro = !(logHeadersSeparately);
                if (!bro)
                {
                    Logger.U(".headers", OutgoingHeaders);
                }
                body = new LoggingStream(body, Logger, ".req", logHeadersSeparately ? null : OutgoingHeaders, true);
            }
            SendData(body);
        }
        catch (PgpException slte)
        {
            // A PgpException passes through unchanged; any other failure while sending becomes
            // code 303.
            throw slte;
        }
        catch (System.Exception exc)
        {
            throw new PgpException(303, PgpException.c(exc));
        }
        finally
        {
            try
            {
                body.Yml();
            }
            catch (System.Exception)
            {
            }
        }

        string result = etag;
        return result;
    } //SendByFileID

    /// <summary>
    /// Transmits edistream, turns the HTTP reply into ReceivedMdn and verifies it. Every error is
    /// held back until cleanup, logging and InSitu files are done, then rethrown. A PendingError
    /// from the base client takes precedence over an error caught here.
    /// </summary>
    private void SendData(BodyStream edistream)
    {
        bool sendsucceeded = false;
        bool bro;
        // ContentBuffer is created only for an InSitu test; ReceiptBuffer is always created, so
        // receiveData collects the reply of every send.
        if (!(InSituTest == null))
        {
            ContentBuffer = new ByteBuffer();
        }
        ReceiptBuffer = new ByteBuffer();

        PgpException deferred = null;
        try
        {
            // With chunked encoding, the stream goes to K as is; otherwise it is buffered first so
            // its full length is known.
            bro = !(getUseChunkedEncoding());
            if (!bro)
            {
                K(edistream);
            }
            else
            {
                edistream = BufferMessageData(edistream);
                K(edistream);
            }

            setOtherHeaders(OutgoingHeaders);
            SetSubprotocol(this.getUrl());
            // && binds tighter than ||, so ContentMic is filled from Crypto.O() unless it is
            // already set or a restartDir is in use outside CEM mode.
            bro = restartDir.Length != 0 && cemMode != 1 && cemMode != 2 || ContentMic != null;
            if (!bro)
            {
                ContentMic = Crypto.O();
            }

            bro = !(this.HasLogOption(LogStatus));
            if (!bro)
            {
                Logger.U(".log", "\r\nTransmission was successful.\r\n");
            }

            bro = InSituTest == null;
            if (!bro)
            {
                // sendsucceeded records that the transfer itself finished, so a later receipt
                // failure does not also write the initial-transfer failure files.
                sendsucceeded = true;
                WriteInSituFile("", InSituTest.jtq.G, false);
                bro = InSituTest.jtq.jtm == null;
                if (!bro)
                {
                    WriteInSituFile("", InSituTest.jtq.jtm, false);
                }
            } //End If InSitu

            // The reply headers and data are read after the transfer above. VerifyReceipt runs
            // without requiring a receipt, so whether one is expected depends on MdnTo and
            // AsyncReceiptUrl.
            ReceivedMdn = new MimeSignedMessage(getTransferredHeaderText(), getTransferredData(), false);
            VerifyReceipt(false);

            bro = !(this.HasLogOption(LogStatus));
            if (!bro)
            {
                // In the status log, a synchronous receipt is reported as verified, with "signed"
                // when MdnOptions asked for a signed receipt; an asynchronous one is reported as
                // pending.
                bro = MdnTo.Equals("") || !AsyncReceiptUrl.Equals("");
                if (!bro)
                {
                    bro = (MdnOptions.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(
                        "signed-receipt-protocol", System.StringComparison.Ordinal) == - 1);
                    if (!bro)
                    {
                        Logger.U(".log", "The MDN was signed and was successfully verified.");
                    }
                    else
                    {
                        Logger.U(".log", "The MDN was successfully verified.");
                    }
                }
                else
                {
                    bro = AsyncReceiptUrl.Equals("");
                    if (!bro)
                    {
                      Logger.U(".log", "Verification of receipt is pending an asynchronous MDN.");
                    }
                }
            }
        }
        catch (System.Exception exc)
        {
            // Every exception, whether a PgpException or not, is wrapped in a new PgpException and
            // held until the finally block.
            deferred = new PgpException(exc);
        }
        finally
        {
            K(null);
            //Close the file even if we have an exception.
            bro = edistream == null;
            if (!bro)
            {
                try
                {
                    edistream.Yml();
                    edistream = null;
                }
                catch (System.IO.IOException)
                {
                }
            }

            bro = tempFile == null;
            if (!bro)
            {
                try
                {
                    tempFile.a();
                    tempFile = null;
                }
                catch (System.Exception)
                {
                }
            }

            // PendingError, when set, replaces the error caught above.
            bro = PendingError == null;
            if (!bro)
            {
                deferred = PendingError;
            }

            bro = deferred == null;
            if (!bro)
            {
                string errorMessage = deferred.N();
                DebugInfo = DebugInfo + "[AS2Sender] ERROR: " + errorMessage + "\r\n";
                bro = !(this.HasLogOption(LogStatus));
                if (!bro)
                {
                    Logger.U(".log", "\r\n\r\nFAILURE: " + errorMessage);
                }

                bro = !(this.HasLogOption(LogErrors));
                if (!bro)
                {
                    Logger.U(".err", "FAILURE: " + errorMessage);
                }

                // Failure files for the initial transfers are written only when the transfer
                // itself did not finish.
                bro = InSituTest == null || sendsucceeded;
                if (!bro)
                {
                    bro = InSituTest.jtq.c == null;
                    if (!bro)
                    {
                        for (int i = 0; i < InSituTest.jtq.c.Count; i++)
                        {
                            InSituFileEntry initialXfer = (InSituFileEntry)InSituTest.jtq.c[i];
                            WriteInSituFile(errorMessage, initialXfer, false);
                        }
                    }

                    bro = InSituTest.jtq.jtm == null;
                    if (!bro)
                    {
                        WriteInSituFile(errorMessage, InSituTest.jtq.jtm, false);
                    }
                    WriteInSituFile(errorMessage, InSituTest.A, false);
                    DebugInfo = DebugInfo + "[AS2Sender, InSitu] Results of moving file: " + InSituInfo.w(InSituTest);
                }
            } //if we had an exception

            if (deferred != null)
            {
                throw deferred;
            }
        }
    } //SendData

    public BodyStream ReadStreamAsMessage(ByteAccumulator eow)
    {
        // Calls eow.Ymp() and returns a stream over the bytes from eow.F(); an IOException becomes
        // code 751.
        try
        {
            eow.Ymp();
            return new MemoryByteSource(eow.F());
        }
        catch (System.IO.IOException ease)
        {
            throw new PgpException(ease, 751, "Error reading stream.");
        }
    }

    /// <summary>
    /// Decompresses data into uncompressed and returns true when the encodings name gzip or
    /// deflate. It returns false without writing anything for null or empty data, when
    /// StringUtil.qR holds for contentEncodings, or for other encodings. For gzip, the header is
    /// parsed first to find where the deflate data starts; for deflate alone, decoding starts at
    /// offset 0.
    /// </summary>
    public static bool InflateContent(byte[] data, string contentEncodings, ByteAccumulator uncompressed)
    {
        if (!(data != null && data.Length > 0 && !StringUtil.qR(contentEncodings)))
        {
            return false;
        }

        // Matching is by substring on the lowercased value, so a list such as "gzip, chunked"
        // still counts as gzip.
        contentEncodings = contentEncodings.ToLower(System.Globalization.CultureInfo.InvariantCulture);
        bool bro = !(contentEncodings.Contains("gzip") || contentEncodings.Contains("deflate"));
        if (!bro)
        {
            return false;
        }
        int pos = 0;


        bro = !(contentEncodings.Contains("gzip"));
        if (!bro)
        {
            byte[] lb = data;

            // The first three bytes must be the gzip ID bytes and the deflate method byte;
            // otherwise code 102 is thrown.
            bro = lb[pos++] == 31 && lb[pos++] == 139 && lb[pos++] == 8;
            if (!bro)
            {
                throw new PgpException(102, "The GZIP header is invalid.");
            }

            int flags = lb[pos++];

            bro = (flags & 208) == 0;
            if (!bro)
            {
                throw new PgpException(102, "The GZIP header is invalid.");
            }

            // Skips the rest of the fixed 10-byte gzip header: four time bytes, the extra-flags
            // byte and the OS byte. Example: with flags 0, the deflate data starts at index 10.
            pos += 4;
            pos++;
            pos++;

            // Flag 4 (extra field): a two-byte little-endian length follows, and that many bytes
            // are skipped; example: the length bytes 6 and 0 skip 6 more bytes.
            bro = !((flags & 4) == 0);
            if (!bro)
            {
                int low = lb[pos++];
                int high = lb[pos++];
                int extraLength = low + (high << 8);
                pos += extraLength;
            }

            // Flags 8 and 16: the zero-terminated file name and comment are skipped up to and
            // including the zero byte, stopping early at the end of the array.
            bro = !((flags & 8) == 0);
            if (!bro)
            {
                do
                {
                    bro = pos < lb.Length && lb[pos++] != 0;
                }
                while (bro);
            }

            bro = !((flags & 16) == 0);

            if (!bro)
            {
                do
                {
                    bro = pos < lb.Length && lb[pos++] != 0;
                }
                while (bro);
            }

            // Flag 2: the two-byte header checksum is skipped.
            bro = !((flags & 2) == 0);
            if (!bro)
            {
                pos += 2;
            }
        }

        DeflateDecoder decompresser = new DeflateDecoder();
        byte[] newbuf = new byte[65536];

        // The decoder is fed from pos to the end, and its output is copied in 64 KB pieces until
        // decompresser.D() returns 0.
        decompresser.a(data, pos, data.Length - pos);
        int getrc;
        do
        {
            getrc = decompresser.M(newbuf, 0, newbuf.Length);
            uncompressed.pY(newbuf, 0, getrc);
        }
        while (decompresser.D() > 0);

        return true;
    } //DecompressContent

    public void SetInSituTest(InSituTest inSitu)
    {
        InSituTest = inSitu;
    } //InSituRequestInfo

    public void SetInSituInfo(InSituInfo info)
    {
        InSituInfo = info;
    } //InSituInfo

    /// <summary>
    /// Writes one InSitu status or upload file. The path is InSituInfo.y() plus vFile.B, with
    /// "_send" when the two AS2 names match, then ".uld" for an InSituFileEntry and a ".sts" form
    /// otherwise. The content depends on the kind of vFile, on vSent and on expectReceipt. When no
    /// content is found, nothing is written.
    /// </summary>
    protected void WriteInSituFile(string anExp, InSituFile vFile, bool vSent)
    {
        string root = InSituInfo.y();
        // When vFile.n is InSituFileKind.G and there is no error text, nothing is written.
        bool bro = vFile.n == InSituFileKind.G && anExp.Equals("");
        if (bro)
        {
            return;
        }
        root = root + vFile.B;

        // Example: As2From "A" and As2To "A" add "_send"; different names, or an empty As2From,
        // add nothing.
        bro = !this.As2From.Equals(As2To) || this.As2From.Equals("");
        if (!bro)
        {
            root = root + "_send";
        }

        bro = !(vFile is InSituFileEntry);
        if (!bro)
        {
            root = root + ".uld";
        }
        else
        {
            // For files that are not entries, vSent true gives ".sts". vSent false records the
            // outcome: "_P.sts" with no error text, "_N.sts" with one.
            bro = !vSent;
            if (!bro)
            {
                root = root + ".sts";
            }
            else
            {
                root = root + ( (anExp.Equals("")) ? "_P.sts" : "_N.sts" );
            }
        }


        byte[] statusV;
        // Entries with vSent false: kind D takes the bytes in ContentBuffer. Other kinds take the
        // payload file selected by entry.x - 1 from InSituTest.j when that list has more than one
        // item, else Document.c() when it has bytes, else the file at Document.R(). A payload file
        // that cannot be read leaves no content.
        bro = !((vFile is InSituFileEntry) && !vSent);
        if (!bro)
        {
            bro = !(((InSituFileEntry)vFile).o == InSituFileKind.D);
            if (!bro)
            {
                statusV = ContentBuffer.ToArray();
            }
            else
            {
                bro = InSituTest.j.Count <= 1;
                if (!bro)
                {
                    try
                    {
                        InSituFileEntry entry = (InSituFileEntry) vFile;
                        int index = entry.x - 1;
                        string payloadName = (string)InSituTest.j[index];
                        FileStream sr = new FileStream(System.IO.Path.Combine(InSituPayloadDir, payloadName),
                                     FileMode.Open, FileAccess.Read);
                        statusV = new byte[sr.Length];
                        sr.Read(statusV, 0, (int)sr.Length);
                        sr.Close();
                    }
                    catch
                    {
                        statusV = null;
                    }
                }
                else
                {
                    bro = Document.c() == null || !(Document.c().Length > 0);
                    if (!bro)
                    {
                        statusV = Document.c();
                    }
                    else
                    {
                        bro = Document.R() == null;
                        if (!bro)
                        {
                            FileStream sr = new FileStream(Document.R(), FileMode.Open, FileAccess.Read);
                            statusV = new byte[sr.Length];
                            sr.Read(statusV, 0, (int)sr.Length);
                            sr.Close();
                        }
                        else
                        {
                            statusV = null;
                        }
                    }
                }
            }
        }
        else
        {
            // Entries with vSent true and no receipt expected: kind D takes ReceiptBuffer, others
            // the notification text. With a receipt expected, they take the MDN data, preceded by
            // its headers for kind D. Files that are not entries get the error text.
            bro = !((vFile is InSituFileEntry) && vSent && !this.expectReceipt);
            if (!bro)
            {
                bro = !(((InSituFileEntry)vFile).o == InSituFileKind.D);
                if (!bro)
                {
                    statusV = ReceiptBuffer.ToArray();
                }
                else
                {
                    statusV = StringUtil.nx(ReceivedMdn.GetNotification());
                }
            }
            else
            {
                bro = !((vFile is InSituFileEntry) && vSent && this.expectReceipt);
                if (!bro)
                {
                    ByteBuffer receiptData = new ByteBuffer();
                    bro = !(((InSituFileEntry)vFile).o == InSituFileKind.D);
                    if (!bro)
                    {
                        receiptData.Append(StringUtil.nx(ReceivedMdn.GetHeader() + "\r\n"));
                    }

                    receiptData.Append(ReceivedMdn.GetData());

                    statusV = receiptData.ToArray();
                }
                else
                {
                    statusV = StringUtil.nx(anExp);
                }
            }
        }

        bro = !(statusV != null);
        if (!bro)
        {
            // FileMode.Create overwrites an existing file, and the content is written in a single
            // call.
            FileStream vFOS = new FileStream(root, FileMode.Create, FileAccess.Write, FileShare.None);
            vFOS.Write(statusV, 0, statusV.Length);
            vFOS.Close();
        }
    } //WriteInSituData

	//****************** Class Elements
	protected internal static string LogAll = "all";
	/// <summary>
	/// Option names tested by HasLogOption. Because matching is by substring, a logOptions value
	/// that contains one of these names enables it, and one containing LogAll enables all of them.
	/// </summary>
	protected internal static string LogStatus = "status";
	protected internal static string LogErrors = "errors";
	protected internal static string LogRequest = "request";
	protected internal static string LogPayload = "payload";
	protected internal static string LogMdn = "mdn";
	protected internal static string LogEtag = "etag";
}
}
