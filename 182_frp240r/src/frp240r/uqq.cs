/*
 * Sends an AS2 message over HTTP and checks the MDN receipt that comes back. Mg starts a send.
 * BuildRequest gathers the payload, which is a stream, a file, bytes, a multipart/related body
 * with attachments, or a certificate-exchange body. It then resolves the signature and MIC
 * algorithms, builds the AS2 header block into mp, and passes the data through hlt for signing,
 * encryption or compression. Transmit posts the result, wraps the reply in l and hands it to
 * VerifyReceipt, which checks the signature, disposition, MIC and Message-Id. MP is a resumable
 * variant that stores the built request under hky keyed by an etag, PostToFile writes the request
 * to disk instead, Ap routes named settings to fields, and the InSitu members write status files
 * beside each step.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace frp240r
{
	internal class uqq : YHb, uqr, uqA, uqE
	{

		/// <summary>
		/// Receives every forwarded event. It stays null when the owner passed to the constructor
		/// does not implement uGO, and then every event override below does nothing.
		/// </summary>
		private uGO eventSink;

		/// <summary>
		/// Holds the MIC of the outgoing message; null means it is not yet known. BuildRequest
		/// clears it, several paths fill it from hlt.B(), and CheckDisposition compares the MDN's
		/// Received-Content-MIC against it.
		/// </summary>
		protected internal byte[] w = null;
		/// <summary>
		/// Describes the payload. BuildRequest reads from its rio() stream, then its riU() file,
		/// then its riC() bytes, in that order; riw() and rim() supply the filename and content
		/// type used in the generated headers.
		/// </summary>
		public uNX e = new uNX();
		private uqz certExchange = new uqz();
		private string reservedText = "";
		
		private string reservedText2 = "";
		protected internal bool p = true;

		/// <summary>
		/// hkm is the sending AS2 id and D the receiving one. Sa overwrites both from an incoming
		/// MDN.
		/// </summary>
		public string hkm = "";
		public string D = "";
		public string hkn = "1.2";
		/// <summary>
		/// Disposition-Notification-To value. When it is non-empty an MDN is requested, and MS then
		/// also writes the MDN options and delivery option.
		/// </summary>
		public string hko = "";
		/// <summary>
		/// Default MDN options. ResolveSignatureAlgorithm picks sha-256 from this string because it
		/// appears before sha1.
		/// </summary>
		public string S = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
		/// <summary>
		/// Receipt-delivery-option value. When it is non-empty the requested MDN is treated as
		/// asynchronous rather than expected in the HTTP reply.
		/// </summary>
		public string hkp = "";

		/// <summary>
		/// multipart/related Content-Type set by BuildRelatedBody. When it is non-empty,
		/// BuildRequest uses it instead of e.rim().
		/// </summary>
		public string hkq = "";

		protected internal uPG l = null;
		protected internal uPG hkr = new uPG();
		/// <summary>
		/// Starts as N ("all"), so every log category is enabled until LogOptions is set.
		/// </summary>
		private string logOptions = N;
		private bool logHeadersSeparately = false;

		/// <summary>
		/// Signature algorithm name. ResolveSignatureAlgorithm fills it when empty and lowercases
		/// it before each build.
		/// </summary>
		public string hkw = "";
		protected internal uPd hkx = null;
		public string A = "";
		/// <summary>
		/// Resume directory. When it is non-empty, Mg goes through MP and the stored-request files
		/// are kept there.
		/// </summary>
		public string hky = "";
		public int hkz = 0;

		private YSV attachments = new YSV();
		/// <summary>
		/// Certificate used to verify receipt signatures. VerifyReceipt replaces it with the
		/// certificate the verifier reports.
		/// </summary>
		public YSN J = null;

		/// <summary>
		/// Filled by V(YSN) only while receiptSignerCertType is 1; otherwise a certificate given
		/// there goes into J.
		/// </summary>
		private YSN receiptSignerCert = null;
		private int receiptSignerCertType = 0;
		/// <summary>
		/// Message-Id used by the previous BuildRequest. A second build with the same hlf forces
		/// RefreshMessageId, so consecutive messages get distinct ids.
		/// </summary>
		private string lastMessageId = "";
		/// <summary>
		/// Encoded Message-Id, written by oK and by BuildRequest and readable through the
		/// EncodedMessageId setting.
		/// </summary>
		public string hle = "";
		public string hlf = "";
		private bool hashLogNames = false;
		private bool quoteEncodedMessageId = true;
		/// <summary>
		/// True only when j received an explicit Message-Id; every generated or refreshed id clears
		/// it.
		/// </summary>
		protected internal bool hli = false;

		private bool binarySignature = false;
		private YSV headerNames = new YSV();
		private YSV headerValues = new YSV();
		public string hlm = "";
		/// <summary>
		/// Debug trace appended to throughout a send and returned by the DebugInfo setting.
		/// </summary>
		protected internal string hln = "";
		/// <summary>
		/// Header names are held in fields so that riJ and MS use the same spellings. An empty hlo
		/// or mv also turns off the matching AS2From or AS2To check in BuildRequest, and an empty
		/// mv drops the AS2 header group in MS.
		/// </summary>
		protected internal string hlo = "AS2-From";
		protected internal string mv = "AS2-To";
		protected internal string mm = "AS2-Version";

		protected internal string mf = "EDIINT-Features";
		protected internal string mD = "CEM, multiple-attachments, AS2-Reliability";
		protected internal bool hlp = false;
		/// <summary>
		/// Sized for exactly the 16 names that riJ stores; adding a name there needs a larger
		/// array.
		/// </summary>
		private string[] reservedHeaders = new string[16];
		/// <summary>
		/// Complete outgoing header block built by BuildRequest, and replaced by MP when resuming.
		/// Transmit and PostToFile pass it to pm.
		/// </summary>
		protected internal string mp = "";
		private string etag = "";
		private bool acceptAnySignerCert = false;
		private int sslAcceptServerCertType = 0;
		/// <summary>
		/// Reused by every BuildRelatedBody call and cleared through I() in ZG.
		/// </summary>
		private uOW mimeBuilder = null;
		protected internal VYz hlt = null;
		private string encodeTempDir = "";
		/// <summary>
		/// Temp file created by BufferData when EncodeToTempDir is set. PostToFile and Transmit
		/// delete it in their finally blocks.
		/// </summary>
		private VXz tempFile = null;

		private bool sendContentTransferEncoding = true;
		/// <summary>
		/// Byte count written by the last BufferData; PostToFile sends it as Content-Length.
		/// </summary>
		private long encodedLength = 0L;
		private bool includeHeaders = true;
		private string messageHeaders = "";
		/// <summary>
		/// 0 for a normal payload, 1 for a certificate-exchange request and 2 for a response. Only
		/// the PostToFile setting changes it, and it resets the value to 0 afterwards.
		/// </summary>
		private int cemMode = 0;

		private string customData = "";
		private bool allowMdnWarnings = false;
		private bool useQuotesInHeaders = true;
		private bool normalizeMic = false;
		private bool acceptAnyHashAlgorithm = false;
		private string requiredSignatureAlgorithms = "";
		private string rsaHashAlgorithm = "sha256";
		private string mgf1HashAlgorithm = "";
		private string oaepParams = "";
		private VuT signatureVerifier = null;
		/// <summary>
		/// MIC algorithm code used throughout this class: 0 none, 1 sha1, 2 md5, 3 sha-224, 4
		/// sha-256, 5 sha-384, 6 sha-512.
		/// </summary>
		private int micAlgorithm = 0;
		/// <summary>
		/// Copy of the data passed through bo. Transmit creates it only for InSitu runs, and Y
		/// writes it out for upload items whose e equals uFF.r.
		/// </summary>
		protected internal VXi hmf = null;

		/// <summary>
		/// Copy of the data passed through bU, recreated by each Transmit. gw() is appended on the
		/// last chunk, and Y writes it for receipt items whose e is uFF.r.
		/// </summary>
		protected internal VXi hmg = null;
		/// <summary>
		/// InSitu settings stored by Ap (InSitu-MyId, Data-Dir, Request-Dir and the others).
		/// LoadInSituRequest or the InSitu-File setting copies them into a fresh uSO.
		/// </summary>
		protected internal string mX = "";
		protected internal string mG = "";
		protected internal string mW = "";
		protected internal string mc = "";
		protected internal string my = "";
		protected internal string mA = "";
		protected internal string mq = "";
		/// <summary>
		/// InSitu request and info. While hmh is null, no InSitu status files are written.
		/// </summary>
		protected uST hmh = null;
		protected uSO hmi = null;
		/// <summary>
		/// True only while VerifyReceipt runs for an asynchronous receipt; Y uses it to choose
		/// which receipt content to write.
		/// </summary>
		private bool processingAsyncReceipt = false;

		/// <summary>
		/// The order of steps matters. hkx is built before the last line names its log
		/// "%Timestamp%-sent", NewMessageId gives hlf its first value, and riJ runs after the field
		/// initialisers, so the reserved list sees the header names held in mv, hlo, mm and mf.
		/// </summary>
		public uqq(object owner, object context): base(owner, context)
		{
			if (owner is uGO)
			{
				eventSink = (uGO) owner;
			}
			hkx = new uPd(this);
			mimeBuilder = new uOW(null, context);
			hlt = new VYz(context);
			NewMessageId();
			riJ();
			hj("1.1");
			hB("IPWorks EDI AS2Sender Component - www.nsoftware.com");
			ev(262144);
			hkx.k("%Timestamp%-sent");
		}

		/// <summary>
		/// Lists headers that MS writes itself or that the transport owns. MS skips user-supplied
		/// headers with these names, so none is sent twice. A subclass override must still fit the
		/// 16-slot array.
		/// </summary>
		protected internal virtual void riJ()
		{
			int index = 0;
			reservedHeaders[index++] = "Accept";
			reservedHeaders[index++] = "From";
			reservedHeaders[index++] = "Referer";
			reservedHeaders[index++] = "Pragma";
			reservedHeaders[index++] = "Date";
			reservedHeaders[index++] = mv;
			reservedHeaders[index++] = hlo;
			reservedHeaders[index++] = mm;
			reservedHeaders[index++] = mf;
			reservedHeaders[index++] = "Subject";
			reservedHeaders[index++] = "Message-Id";
			reservedHeaders[index++] = "Disposition-Notification-To";
			reservedHeaders[index++] = "Disposition-Notification-Options";
			reservedHeaders[index++] = "Receipt-Delivery-Option";
			reservedHeaders[index++] = "Host";
			reservedHeaders[index++] = "Content-Length";
		}

		//' <summary>
		//' Resets all of the properties.
		//' </summary>
		public override void ZG()
		{
			// Calls the base reset rKJ first, then restores this class's defaults and builds a new
			// Message-Id and log name. It does not reassign attachments, logOptions, hky, hkq, J
			// or the other certificate fields.
			rKJ();
			hmh = null;
			w = null;
			e = new uNX();
			hkm = "";
			D = "";
			hkn = "1.2";
			hko = "";
			S = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256, sha1";
			hkp = "";
			hkz = 0;
			l = null;
			lastMessageId = "";
			hkw = "";
			hlf = "";
			hli = false;
			hlm = "";
			etag = "";
			encodeTempDir = "";
			pX(null);
			reservedText = "";
			reservedText2 = "";
			headerNames = new YSV();
			headerValues = new YSV();
			mimeBuilder.I();
			sendContentTransferEncoding = true;
			includeHeaders = true;
			messageHeaders = "";
			NewMessageId();
			hkx.k("%Timestamp%-sent");
			hlt.a();
			signatureVerifier = null;
		}

		//' <summary>
		//' The message will be sent from this AS2 ID.
		//' </summary>
		public void a(string value)
		{
			hkm = value;
		}

		public void B(string value)
		{
			D = value;
		}

		public string M()
		{
			string version = hkn;
			return version;
		}

		public void M(string value)
		{
			hkn = value;
		}

		//' <summary>
		//' Specifies the type of data compression used when sending a message.
		//' </summary>
		public int Y()
		{
			int format = hkz;
			return format;
		}

		public void q(int format)
		{
			// Only 0 and 1 are accepted, and BuildRequest compresses when the value is 1. Any
			// other value throws 511 and leaves hkz unchanged.
			bool supported = format == 0 || format == 1;
			if (!supported)
			{
				throw new uXP(511, "Unsupported compression format.");
			}
			hkz = format;
		}


		public uNX L()
		{
			uNX data = e;
			return data;
		}

		public string t()
		{
			string algorithm = hlt.x();
			return algorithm;
		}

		public void x(string value)
		{
			hlt.W(value);
		}

		public void k(string value)
		{
			hkx.B(value);
		}

		public string V()
		{
			string options = logOptions;
			return options;
		}

		public void f(string value)
		{
			logOptions = value;
		}

		protected internal bool g(string category)
		{
			// True when logOptions contains "all" or the category name as an ordinal substring.
			// For example, with "status,errors", g(hks) and g(hkt) are true but g(o) is false. The
			// LogOptions setting lowercases its input, so mixed-case values still match.
			bool enabled = logOptions.IndexOf(N,StringComparison.Ordinal) != - 1 || !(logOptions.IndexOf(category,StringComparison.Ordinal) == - 1);
			return enabled;
		}

		//' <summary>
		//' Specifies the directory where log files are created.
		//' </summary>
		public string q()
		{
			string directory = A;
			return directory;
		}

		public void E(string directory)
		{
			// Stores the directory with a trailing separator from VXz.SI() and creates it if
			// missing. An empty string leaves A cleared and creates nothing. Any failure becomes
			// error 614, and A then holds either nothing or the normalised path.
			A = "";
			if (directory.Equals(""))
			{
				return;
			}
			try
			{
				A = new VXz(directory).V();
				if (!A.EndsWith(Convert.ToString(VXz.SI()), StringComparison.Ordinal))
				{
					A = A + Convert.ToString(VXz.SI());
				}
				if (!new VXz(A).x())
				{
					new VXz(A).Sg();
				}
			}
			catch (Exception ex)
			{
				throw new uXP(614, uXP.d(ex));
			}
		}

		public string E()
		{
			string option = hkp;
			return option;
		}

		public void u(string value)
		{
			hkp = value;
		}

		//' <summary>
		//' Specifies the Disposition-Notification-Options header.
		//' </summary>
		public string O()
		{
			string options = S;
			return options;
		}

		public void I(string options)
		{
			// Expands shorthand names into a full Disposition-Notification-Options string,
			// compared case-insensitively. For example, "SHA-384" becomes the options string
			// ending in "signed-receipt-micalg=optional, sha-384". Any other text, including a
			// full options string, is stored unchanged.
			if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha1") || options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-1"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha1";
			}
			else if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("md5"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, md5";
			}
			else if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-256"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256";
			}
			else if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-384"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-384";
			}
			else if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-512"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-512";
			}
			else if (options.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("sha-224"))
			{
				options = "signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-224";
			}
			S = options;
		}

		public void Y(string value)
		{
			hko = value;
		}

		//' <summary>
		//' The Message-Id header.
		//' </summary>
		public virtual string k()
		{
			string messageId = hlf;
			return messageId;
		}

		public void j(string messageId)
		{
			// There are three cases. An empty string generates a new local part and keeps the
			// current domain. A leading "@" supplies a new domain. Any other text is used verbatim
			// and sets hli.
			hli = false;
			if (messageId.Equals(""))
			{
				RefreshMessageId();
			}
			else if (messageId.StartsWith("@",StringComparison.Ordinal))
			{
				// Example: "@my host.com" becomes "x@my_host_com" after the replacements below.
				// RefreshMessageId then swaps "x" for a generated local part, giving
				// "<generated>@my_host_com".
				messageId = Convert.ToString(VXc.cr(messageId,1));
				char[] invalid = new char[]
				{
					'"',
					'(',
					')',
					'<',
					'>',
					'[',
					']',
					':',
					';',
					'@',
					',',
					'.',
					' ',
					'\t',
					'\r',
					'\n'
				};
				for (int index = 0; index < invalid.Length; index++)
				{
					messageId = messageId.Replace(invalid[index],'_');
				}
				hlf = "x@" + messageId;
				RefreshMessageId();
			}
			else
			{
				hlf = messageId;
				hli = true;
			}
		}

		public void n(string mic)
		{
			// Accepts one or more CRLF-separated lines of the form "<value>, <algorithm>", with
			// suffixes matched case-sensitively. Each recognised line sets both micAlgorithm and
			// w, so when there are several lines the last one wins. An unrecognised line throws
			// 524, and an empty string clears w.
			if (mic.Equals(""))
			{
				w = null;
				return;
			}
			ViT lines = new ViT(mic,"\r\n");
			while (lines.rbS())
			{
				string line = Convert.ToString(lines.rbw());
				if (line.EndsWith(", sha1",StringComparison.Ordinal))
				{
					micAlgorithm = 1;
					// The text before the ", sha1" suffix is converted with VXc.Mi and becomes w;
					// the branches below do the same for their suffixes.
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha1",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", sha-1",StringComparison.Ordinal))
				{
					micAlgorithm = 1;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-1",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", md5",StringComparison.Ordinal))
				{
					micAlgorithm = 2;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", md5",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", sha-256",StringComparison.Ordinal))
				{
					micAlgorithm = 4;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-256",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", sha-384",StringComparison.Ordinal))
				{
					micAlgorithm = 5;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-384",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", sha-512",StringComparison.Ordinal))
				{
					micAlgorithm = 6;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-512",StringComparison.Ordinal))));
				}
				else if (line.EndsWith(", sha-224",StringComparison.Ordinal))
				{
					micAlgorithm = 3;
					w = VXc.Mi(Convert.ToString(VXc.iu(line,0,line.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(", sha-224",StringComparison.Ordinal))));
				}
				else
				{
					string message = "Unrecognized or absent hashing algorithm name in MIC value " + line;
					throw new uXP(524, message);
				}
			}
		}

		public string n()
		{
			string mic = "";
			// If w is still null it is first filled from hlt.B(), so calling this getter can set
			// w. The result is "<VXc.Mq(w)>, <name>\r\n", or "" when no MIC exists; a micAlgorithm
			// of 0 gives the value with no suffix.
			if (!(w != null || hlt == null))
			{
				w = hlt.B();
			}
			if (w != null)
			{
				mic = mic + VXc.Mq(w);
				if (micAlgorithm == 2)
				{
					mic = mic + ", md5\r\n";
				}
				else if (micAlgorithm == 1)
				{
					mic = mic + ", sha1\r\n";
				}
				else if (micAlgorithm == 4)
				{
					mic = mic + ", sha-256\r\n";
				}
				else if (micAlgorithm == 5)
				{
					mic = mic + ", sha-384\r\n";
				}
				else if (micAlgorithm == 6)
				{
					mic = mic + ", sha-512\r\n";
				}
				else if (micAlgorithm == 3)
				{
					mic = mic + ", sha-224\r\n";
				}
			}
			return mic;
		}

		public void V(YSN cert)
		{
			// Where the certificate is stored depends on ReceiptSignerCertType. If a verifier
			// already exists, its certificate list is rebuilt the same way VerifyReceipt builds
			// it: J and receiptSignerCert when either is set, otherwise the first certificate from
			// hlt.M().
			if (receiptSignerCertType == 1)
			{
				receiptSignerCert = cert;
			}
			else
			{
				J = cert;
			}
			if (signatureVerifier == null)
			{
				return;
			}
			YSV certs = new YSV();
			if (J != null || receiptSignerCert != null)
			{
				if (J != null)
				{
					certs.Add(J);
				}
				if (receiptSignerCert != null)
				{
					certs.Add(receiptSignerCert);
				}
			}
			else if (hlt.M().Count > 0)
			{
				certs.Add(hlt.M()[0]);
			}
			signatureVerifier.cN(certs);
		}

		public override void eQ(YSN cert)
		{
			// With SSLAcceptServerCertType 1 the certificate is kept in the inherited V field of
			// YHl instead of going to the base. ZT reads it back from the same place under the
			// same setting.
			if (sslAcceptServerCertType == 1)
			{
				((YHl)this).V = cert;
			}
			else
			{
				base.eQ(cert);
			}
		}

		public override YSN ZT()
		{
			YSN cert;
			if (sslAcceptServerCertType == 1)
			{
				cert = ((YHl)this).V;
			}
			else
			{
				cert = base.ZT();
			}
			return cert;
		}

		public void Sa(uPG mdn)
		{
			string message;
			// Loads an MDN into l and swaps the AS2 identities. The MDN's AS2-From becomes D (our
			// recipient) and its AS2-To becomes hkm, both unquoted with aM. hlf is then taken from
			// l.L(), and hle is re-hashed when HashLogNames is on. Parse errors and an empty hlf
			// are logged by category and then raise 611.
			l = mdn;
			try
			{
				YSV fields = new YSV();
				uVb.h(fields, l.q());
				D = aM(Vui.NT(fields, hlo));
				hkm = aM(Vui.NT(fields, mv));
				// Runs after D and hkm are set because MF builds the InSitu lookup from them. It
				// is attempted only when InSitu-MyId was given.
				if (mX != null && mX.Length > 0)
				{
					LoadInSituRequest();
				}
				hlf = l.L();
				if (hashLogNames)
				{
					hle = aD(hlf);
				}
			}
			catch (Exception ex)
			{
				if (!(hkx.t() || hkx.L()))
				{
					hkx.g();
				}
				message = "Could not parse incoming message as an MDN: " + uXP.d(ex);
				if (g(hks))
				{
					hkx.q(".log", message);
				}
				if (g(hkt))
				{
					hkx.q(".err", message);
				}
				// The raw MDN headers and body go to the .mdn log only when the mdn category is
				// enabled.
				if (g(G))
				{
					hkx.O(".mdn", VXc.MG(l.q() + "\r\n"));
					hkx.O(".mdn", l.O());
				}
				message = "Message was not a valid Message Disposition Notification.";
				throw new uXP(611, message);
			}
			if (!(hlf != null && !hlf.Equals("")))
			{
				message = "Could not parse Message Id in MDN.";
				if (!(hkx.t() || hkx.L()))
				{
					hkx.g();
				}
				if (g(hks))
				{
					hkx.q(".log", message);
				}
				if (g(hkt))
				{
					hkx.q(".err", message);
				}
				if (g(G))
				{
					hkx.O(".mdn", VXc.MG(l.q() + "\r\n"));
					hkx.O(".mdn", l.O());
				}
				message = "Was not able to find a MessageId.";
				throw new uXP(611, message);
			}
		}

		public YSV g()
		{
			YSV certs = hlt.M();
			return certs;
		}

		public string P()
		{
			string algorithm = hkw;
			return algorithm;
		}

		public void SB(string algorithm)
		{
			// Normalises the name through ulb.d, and any uXP from it becomes 601. A non-empty
			// result is also passed to I, so a shorthand such as "sha-256" also rewrites the MDN
			// options to ask for that MIC algorithm.
			try
			{
				hkw = ulb.d(algorithm);
			}
			catch (uXP)
			{
				throw new uXP(601, "Unsupported signature algorithm.");
			}
			if (hkw.Length > 0)
			{
				I(hkw);
			}
		}

		//' <summary>
		//' Specifies the signer's certificate.
		//' </summary>
		public YSN u()
		{
			YSN cert = hlt.q();
			return cert;
		}

		public void SM(YSN cert)
		{
			// A null certificate is allowed and turns signing off, because BuildRequest signs only
			// when u() is non-null. A certificate for which rJr() is false throws 10223.
			bool valid = cert == null || cert.rJr();
			if (!valid)
			{
				throw new uXP(10223, "SigningCert must have a private key.");
			}
			hlt.k(cert);
		}

		//' <summary>
		//' When set, the component will not check the validity of the signer's certificate sent back from
		//' the host.
		//' </summary>
		public bool j()
		{
			bool accept = acceptAnySignerCert;
			return accept;
		}

		public void Sq(bool value)
		{
			acceptAnySignerCert = value;
		}

		public void Sx(bool value)
		{
			hlt.PY(value);
		}

		public void Sk(bool value)
		{
			hlt.n(value);
		}

		//' <summary>
		//' The Subject: header.
		//' </summary>
		public string W()
		{
			string subject = hlm;
			return subject;
		}

		public void Sf(string value)
		{
			hlm = value;
		}

		//' <summary>
		//' A list of one or more file attachments to be sent to the receiver.
		//' </summary>
		public YSV z()
		{
			YSV list = attachments;
			return list;
		}

		public void Sg(string value)
		{
			etag = value;
		}

		public void SE(string value)
		{
			hky = value;
		}

		public string Mr()
		{
			string name = hkx.k();
			return name;
		}

		public void Su(string value)
		{
			hkx.k(value);
		}

		public void SI(string value)
		{
			rsaHashAlgorithm = value;
		}

		public string MM()
		{
			string algorithm = rsaHashAlgorithm;
			return algorithm;
		}

		public string MY()
		{
			string algorithm = mgf1HashAlgorithm;
			return algorithm;
		}

		public void SY(string value)
		{
			mgf1HashAlgorithm = value;
		}

		public void Sj(string value)
		{
			oaepParams = value;
		}

		public string ML()
		{
			string parameters = oaepParams;
			return parameters;
		}

		private void NewMessageId()
		{
			// Both halves come from separate VXc.k() calls, giving "<local>@<domain>".
			string local = VXc.k();
			string domain = VXc.k();
			hlf = local + "@" + domain;
			hli = false;
		}

		private void RefreshMessageId()
		{
			// Keeps everything from the first '@' and replaces only the local part. If this
			// throws, a fully new id is built instead.
			try
			{
				string local = VXc.k();
				hlf = local + VXc.cr(hlf,hlf.IndexOf('@'));
				hli = false;
			}
			catch (Exception)
			{
				NewMessageId();
			}
		}

		public override void bm(int level, string message)
		{
			// Each event override below forwards to eventSink only when one exists.
			if (eventSink != null)
			{
				eventSink.om(level, message);
			}
		}

		public override void bS(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.oU(code, message);
			}
		}

		public override void y(int level, string message)
		{
			if (eventSink != null)
			{
				eventSink.oo(level, message);
			}
		}

		public override void Ti(string name, string description)
		{
			if (eventSink != null)
			{
				eventSink.oS(name, description);
			}
		}

		public override void b(int code)
		{
			if (eventSink != null)
			{
				eventSink.riX(code);
			}
		}

		public override void T(int code)
		{
			if (eventSink != null)
			{
				eventSink.riy(code);
			}
		}

		public override void r(int direction, long bytes, int percent, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.Fb(direction, bytes, percent, data);
			}
		}

		public virtual void @or(string name, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.ow(name, data);
			}
		}

		public override void i(string message)
		{
			// After the base handling, the SSL section of a message is copied to the .log file,
			// starting at the "Negotiated SSL parameters" phrase. This happens only when the
			// inherited G field is the same object as VXE.rbU() and the status category is
			// enabled.
			base.i(message);
			bool skip = ((YHW)this).G == null || !((object)VXE.rbU() == (object)((YHW)this).G);
			if (!skip)
			{
				skip = !g(hks) || !message.Contains("Negotiated SSL parameters");
				if (!skip)
				{
					int start = message.IndexOf("Negotiated SSL parameters",StringComparison.Ordinal);
					message = Convert.ToString(VXc.cr(message,start));
					hkx.q(".log","\r\n" + message + "\r\n");
				}
			}
		}

		public void GS(string name, string value, bool flag1, bool flag2, bool flag3)
		{
		}

		public void JZ(string name, string value, string extra1, string extra2)
		{
		}

		public void FK(string name, string value, string extra, byte[] data)
		{
			if (eventSink != null)
			{
				eventSink.FC(name, value, extra, data);
			}
		}

		public override void bU(byte[] data, bool last)
		{
			// Mirrors each incoming chunk into hmg before the base sees it, and also appends gw()
			// on the final chunk. hmg is null until the first Transmit.
			if (hmg != null)
			{
				hmg.B(data);
				if (last)
				{
					hmg.B(gw());
				}
			}
			base.bU(data, last);
		}

		public override void bo(int direction, byte[] data)
		{
			// Mirrors data into hmf, which only InSitu runs create.
			if (hmf != null)
			{
				hmf.B(data);
			}
			base.bo(direction, data);
		}

		//' <summary>
		//' Gets the index of the specified header field.
		//' </summary>
		public int Sn(string name)
		{
			// Returns the first custom header whose name matches by VXc.cc, or -1 if there is
			// none; a later duplicate name is never found.
			for (int index = 0; index < headerNames.Count; index++)
			{
				if (VXc.cc(name,(string) headerNames[index]))
				{
					return index;
				}
			}
			return -1;
		}

		private bool IsReservedHeader(string name)
		{
			for (int index = 0; index < reservedHeaders.Length; index++)
			{
				if (VXc.cc(name,reservedHeaders[index]))
				{
					return true;
				}
			}
			return false;
		}

		private void ApplyStandardHeaders()
		{
			int index;
			if ((index = Sn("Accept")) != -1)
			{
				hm((string) headerValues[index]);
			}
			if ((index = Sn("From")) != -1)
			{
				hf((string) headerValues[index]);
			}
			if ((index = Sn("Referer")) != -1)
			{
				hK((string) headerValues[index]);
			}
			if ((index = Sn("Pragma")) != -1)
			{
				hD((string) headerValues[index]);
			}
		}

		public string MS()
		{
			// Builds the AS2 header block. The AS2 group (To, From, Version, Features, Date,
			// Subject, Message-Id) is written only when mv is non-empty, and the identities are
			// quoted by aB. A custom Date value replaces the generated one. The MDN options and
			// delivery option follow only when hko is set, and then come custom headers whose
			// names are not reserved.
			string headers = "";
			int index;
			if (!mv.Equals(""))
			{
				headers = headers + Vui.NX(mv,aB(D));
				headers = headers + Vui.NX(hlo,aB(hkm));
				headers = headers + Vui.NX(mm,hkn);
				headers = headers + Vui.NX(mf,mD);
				index = Sn("Date");
				if (index == -1)
				{
					headers = headers + Vui.NX("Date",Mq());
				}
				else
				{
					headers = headers + Vui.NX("Date",(string) headerValues[index]);
				}
				headers = headers + Vui.NX("Subject",hlm);
				// Message-Id is sent in angle brackets. CheckDisposition strips them from the
				// echoed Original-Message-ID before comparing it with hlf.
				headers = headers + Vui.NX("Message-Id","<" + hlf + ">");
			}
			headers = headers + Vui.NX("Disposition-Notification-To",hko);
			if (!hko.Equals(""))
			{
				headers = headers + Vui.NX("Disposition-Notification-Options",S);
				headers = headers + Vui.NX("Receipt-delivery-option",hkp);
			}
			for (index = 0; index < headerNames.Count; index++)
			{
				if (!IsReservedHeader((string) headerNames[index]))
				{
					headers = headers + Vui.NX((string) headerNames[index],(string) headerValues[index]);
				}
			}
			return headers;
		}

		private void ResolveSignatureAlgorithm()
		{
			// When no signature algorithm was set, one is taken from the MDN options with
			// "sha-256" as the fallback. The result is lowercased so the exact comparisons in
			// ResolveMicAlgorithm match.
			if (hkw.Equals(""))
			{
				hkw = s(S,"sha-256");
			}
			hkw = hkw.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static string s(string options, string fallback)
		{
			string algorithm;
			// Returns the algorithm name that appears earliest in options, in canonical spelling.
			// For example, in the default options string "sha-256" sits before "sha1", so
			// "sha-256" is returned. "sha1" is searched first and "sha-1" only when it is absent;
			// dashed SHA-2 names take priority over undashed ones. Null or empty options return
			// fallback.
			if (!(options != null && options.Length > 0))
			{
				return fallback;
			}
			options = options.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int sha1 = options.IndexOf("sha1",StringComparison.Ordinal);
			if (sha1 < 0)
			{
				sha1 = options.IndexOf("sha-1",StringComparison.Ordinal);
			}
			int md5 = options.IndexOf("md5",StringComparison.Ordinal);
			int sha256 = options.IndexOf("sha-256",StringComparison.Ordinal);
			if (sha256 == -1)
			{
				sha256 = options.IndexOf("sha256",StringComparison.Ordinal);
			}
			int sha384 = options.IndexOf("sha-384",StringComparison.Ordinal);
			if (sha384 == -1)
			{
				sha384 = options.IndexOf("sha384",StringComparison.Ordinal);
			}
			int sha512 = options.IndexOf("sha-512",StringComparison.Ordinal);
			if (sha512 == -1)
			{
				sha512 = options.IndexOf("sha512",StringComparison.Ordinal);
			}
			int sha224 = options.IndexOf("sha-224",StringComparison.Ordinal);
			if (sha224 == -1)
			{
				sha224 = options.IndexOf("sha224",StringComparison.Ordinal);
			}
			// first starts at int.MaxValue when no sha1 form was found. If no name is found at all
			// it stays there, matches none of the indexes, and the last branch returns fallback.
			int first = sha1;
			if (first == -1)
			{
				first = int.MaxValue;
			}
			if (md5 != -1)
			{
				first = Math.Min(first,md5);
			}
			if (sha256 != -1)
			{
				first = Math.Min(first,sha256);
			}
			if (sha384 != -1)
			{
				first = Math.Min(first,sha384);
			}
			if (sha512 != -1)
			{
				first = Math.Min(first,sha512);
			}
			if (sha224 != -1)
			{
				first = Math.Min(first,sha224);
			}
			if (first == -1)
			{
				algorithm = fallback;
			}
			else if (first == sha1)
			{
				algorithm = "sha1";
			}
			else if (first == md5)
			{
				algorithm = "md5";
			}
			else if (first == sha256)
			{
				algorithm = "sha-256";
			}
			else if (first == sha384)
			{
				algorithm = "sha-384";
			}
			else if (first == sha512)
			{
				algorithm = "sha-512";
			}
			else if (first == sha224)
			{
				algorithm = "sha-224";
			}
			else
			{
				algorithm = fallback;
			}
			return algorithm;
		}

		private void ResolveMicAlgorithm()
		{
			// A MIC is needed only when the message is signed, or when an MDN with options is
			// requested; otherwise micAlgorithm stays 0. The code follows hkw, so this must run
			// after ResolveSignatureAlgorithm. An unknown name also leaves 0.
			micAlgorithm = 0;
			if (u() == null && (hko.Equals("") || S.Equals("")))
			{
				return;
			}
			string algorithm = hkw.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (algorithm.Equals("sha1"))
			{
				micAlgorithm = 1;
			}
			else if (algorithm.Equals("md5"))
			{
				micAlgorithm = 2;
			}
			else if (algorithm.Equals("sha-256"))
			{
				micAlgorithm = 4;
			}
			else if (algorithm.Equals("sha-384"))
			{
				micAlgorithm = 5;
			}
			else if (algorithm.Equals("sha-512"))
			{
				micAlgorithm = 6;
			}
			else if (algorithm.Equals("sha-224"))
			{
				micAlgorithm = 3;
			}
		}

		//' <summary>
		//' Produces the preamble of a debug log message.
		//' </summary>
		internal static string MD()
		{
			// Builds a "---TIMESTAMP <YSc.L("")> [<VXF.t()>]---" line ending in CRLF;
			// VerifyReceipt writes it ahead of each logged MDN.
			string preamble = "";
			object prefix = preamble;
			object[] parts = new object[]
			{
				prefix,
				"---TIMESTAMP ",
				YSc.L(""),
				" [",
				VXF.t(),
				"]---\r\n"
			};
			preamble = string.Concat(parts);
			return preamble;
		}

		//' <summary>
		//' Static method to produce normalized timestamp strings.
		//' </summary>
		internal static string Mq()
		{
			// The "r" format with the invariant culture gives a UTC HTTP date string ending in
			// "GMT", the form MS uses for the Date header.
			string timestamp = System.DateTime.UtcNow.ToString("r",(IFormatProvider) System.Globalization.DateTimeFormatInfo.InvariantInfo);
			return timestamp;
		}

		private void CheckDisposition(bool checkMic, bool checkMessageId)
		{
			// Parses the MDN's disposition fields from l.I() and throws a coded uXP for each
			// outcome it rejects. Failed, processed/error and processed/failure are checked first,
			// and the text must then contain "processed". The optional MIC and Message-Id checks
			// come next, and warnings come last, so an integrity or id mismatch wins over a
			// warning.
			YSV fields = new YSV();
			uVb.h(fields, l.I());
			string disposition = Vui.NT(fields, "Disposition");
			l.j(disposition);
			string lower = disposition.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			string detail;
			string message;
			int failedIndex = lower.IndexOf("failed/",StringComparison.Ordinal);
			if (failedIndex != -1)
			{
				// "failed/" is 7 characters, so detail starts right after it, for example
				// "Failure: unsupported format".
				detail = VXc.cr(disposition,failedIndex + 7);
				if (VXc.cc(detail,"Failure: unsupported format"))
				{
					throw new uXP(600, "MDN Error: Unsupported signing protocol");
				}
				if (VXc.cc(detail,"Failure: unsupported MIC-algorithms"))
				{
					throw new uXP(601, "MDN Error: Unsupported MIC algorithms");
				}
				throw new uXP(602, "MDN Error: " + detail);
			}
			int errorIndex = lower.IndexOf("processed/error",StringComparison.Ordinal);
			if (errorIndex != -1)
			{
				// Adding 10 skips "processed/", so detail begins with the word after the slash,
				// for example "Error: decryption-failed".
				detail = VXc.cr(disposition,errorIndex + 10);
				if (VXc.cc(detail,"Error: decryption-failed"))
				{
					throw new uXP(611, "MDN Error: Decryption failed.");
				}
				if (VXc.cc(detail,"Error: authentication-failed"))
				{
					throw new uXP(612, "MDN Error: Authentication failed.");
				}
				if (VXc.cc(detail,"Error: integrity-check-failed"))
				{
					throw new uXP(613, "MDN Error: Could not verify content integrity.");
				}
				if (VXc.cc(detail,"Error: unexpected-processing-error"))
				{
					throw new uXP(614, "MDN Error: Unexpected processing error.");
				}
				throw new uXP(615, "MDN Error: " + detail);
			}
			int failureIndex = lower.IndexOf("processed/failure",StringComparison.Ordinal);
			if (failureIndex != -1)
			{
				detail = VXc.cr(disposition,failureIndex + 10);
				throw new uXP(602, "MDN Error: " + detail);
			}
			int processedIndex = lower.IndexOf("processed",StringComparison.Ordinal);
			if (processedIndex == -1)
			{
				throw new uXP(611, "Unable to parse MDN. Disposition: " + disposition);
			}
			if (checkMic)
			{
				string receivedMic = Vui.NT(fields, "Received-Content-MIC");
				if (receivedMic.Equals(""))
				{
					message = "A Message Integrity Check was requested, but not provided in the MDN.";
					throw new uXP(521, message);
				}
				// Received-Content-MIC has the form "<value>, <algorithm>" and is split at the
				// first comma.
				int comma = receivedMic.IndexOf(',');
				if (comma == -1)
				{
					throw new uXP(523, "Unable to parse Message Integrity Check.");
				}
				string algorithm = VXc.cr(receivedMic,comma + 1).Trim();
				algorithm = algorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string received = VXc.iu(receivedMic,0,comma).Trim();
				string expected = "<not calculated for this algorithm>";
				// Maps 8-character names such as "sha2_256" to "sha-256" before matching.
				if (algorithm.Length == 8 && algorithm.StartsWith("sha2_",StringComparison.Ordinal))
				{
					algorithm = algorithm.Replace("sha2_","sha-");
				}
				if (VXc.cc(algorithm,"sha1") || VXc.cc(algorithm,"sha-1"))
				{
					// The receipt's algorithm must match the code chosen for the outgoing MIC. A
					// different code or a null w throws 524 before any value is compared.
					if (!(w != null && micAlgorithm == 1))
					{
						message = "Unexpected SHA1 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else if (VXc.cc(algorithm,"md5"))
				{
					if (!(w != null && micAlgorithm == 2))
					{
						message = "Unexpected MD5 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else if (VXc.cc(algorithm,"sha-256") || VXc.cc(algorithm,"sha256"))
				{
					if (!(w != null && micAlgorithm == 4))
					{
						message = "Unexpected SHA-256 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else if (VXc.cc(algorithm,"sha-384") || VXc.cc(algorithm,"sha384"))
				{
					if (!(w != null && micAlgorithm == 5))
					{
						message = "Unexpected SHA-384 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else if (VXc.cc(algorithm,"sha-512") || VXc.cc(algorithm,"sha512"))
				{
					if (!(w != null && micAlgorithm == 6))
					{
						message = "Unexpected SHA-512 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else if (VXc.cc(algorithm,"sha-224") || VXc.cc(algorithm,"sha224"))
				{
					if (!(w != null && micAlgorithm == 3))
					{
						message = "Unexpected SHA-224 hashing algorithm used. (Check MDNOptions.)";
						throw new uXP(524, message);
					}
					expected = VXc.Mq(w);
				}
				else
				{
					message = "Unsupported " + algorithm + " hashing algorithm used.";
					throw new uXP(524, message);
				}
				// This is an exact string match, so differences in whitespace or case in the
				// received value also fail with 522.
				if (!expected.Equals(received))
				{
					message = "The Message Integrity Check returned by the server is incorrect. Expected: " + expected + "; Received : " + received;
					throw new uXP(522, message);
				}
			}
			if (checkMessageId)
			{
				string originalId = Vui.NT(fields, "Original-Message-ID");
				if (originalId.StartsWith("<",StringComparison.Ordinal))
				{
					originalId = VXc.cr(originalId,1);
				}
				if (originalId.EndsWith(">",StringComparison.Ordinal))
				{
					originalId = VXc.iu(originalId,0,originalId.Length - 1);
				}
				if (!originalId.Equals(hlf))
				{
					message = "The Message ID returned by the server does not match. Expected: " + hlf + "; Received: " + originalId;
					throw new uXP(522, message);
				}
			}
			// AllowMDNWarnings accepts every warning. Otherwise duplicate-document is still
			// accepted, an authentication warning raises 621, and any other warning raises 622.
			if (allowMdnWarnings)
			{
				return;
			}
			int warningIndex = lower.IndexOf("processed/warning",StringComparison.Ordinal);
			if (warningIndex != -1)
			{
				detail = VXc.cr(disposition,warningIndex + 10);
				if (VXc.cc(detail,"Warning: duplicate-document"))
				{
					return;
				}
				if (VXc.cc(detail,"Warning: authentication-failed, processing continued"))
				{
					message = "MDN Warning: Authentication failed, processing continued by receiver.";
					throw new uXP(621, message);
				}
				throw new uXP(622, "MDN Warning: " + detail);
			}
		}

		private void ReadMdnFile(string path)
		{
			// Reads a stored MDN file, splits it at the first YHP.ebo separator into header text
			// and body, and passes both to Sa. Read errors other than uXP become 305, and the
			// stream is closed in every case. A separator that is missing or at offset 0 also
			// throws 305.
			YSA input = null;
			VXi buffer = new VXi();
			try
			{
				input = new Vii(path);
				byte[] chunk = new byte[4096];
				int read = input.rKl(chunk);
				while (read > 0)
				{
					buffer.n(chunk, 0, read);
					read = input.rKl(chunk);
				}
			}
			catch (uXP)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new uXP(305, "Failed to process MDN file (" + uXP.d(ex) + ").");
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.rGv();
						input = null;
					}
					catch (Exception)
					{
					}
				}
			}
			int separator = buffer.rd(YHP.ebo);
			if (separator > 0)
			{
				string headers = VXc.Mh(buffer.h(0,separator));
				byte[] body = buffer.rf(separator + YHP.ebo.Length);
				Sa(new uPG(headers, body, false));
			}
			else
			{
				throw new uXP(305, "Cannot find headers separator(CRLFCRLF) of MDN file.");
			}
		}

		private void ProcessReceipt(bool asyncReceipt)
		{
			// Checks a receipt with the MIC comparison enabled.
			VerifyReceipt(asyncReceipt, false);
		}

		private void VerifyReceipt(bool asyncReceipt, bool skipMicCheck)
		{
			// Keeps the first failure instead of throwing at once, so the InSitu status files can
			// be written with its text; the failure is thrown at the end. A receipt is expected
			// for async processing, or when a synchronous MDN was requested (hko set and hkp
			// empty). A signature is expected when the options contain signed-receipt-protocol,
			// and the MIC is checked only when signed-receipt-micalg is present as well.
			uXP failure = null;
			string message;
			processingAsyncReceipt = asyncReceipt;
			if (g(G))
			{
				hkx.q(".log", MD());
				hkx.O(".mdn", VXc.MG(l.q() + "\r\n"));
				hkx.O(".mdn", l.O());
			}
			bool mdnExpected = asyncReceipt || !hko.Equals("") && hkp.Equals("");
			bool signatureExpected = mdnExpected && !(S.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol",StringComparison.Ordinal) == -1);
			bool checkMic = !skipMicCheck && l.g() && signatureExpected && !(S.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-micalg",StringComparison.Ordinal) == -1);
			// When l.g() is true, the receipt's content type must be one of the two PKCS#7
			// signature types; otherwise 502 is thrown at once.
			if (l.g())
			{
				string contentType = l.c();
				if (!(VXc.cc(contentType,"application/pkcs7-signature") || VXc.cc(contentType,"application/x-pkcs7-signature")))
				{
					message = "The receipt is signed with an unsupported signature format: " + l.c();
					throw new uXP(502, message);
				}
				try
				{
					// The verifier is kept in signatureVerifier so that a later V(YSN) call can
					// replace its certificate list.
					signatureVerifier = new VuT(this, ((YHP)this).J, new ViE(), true);
					signatureVerifier.Av(pN());
					signatureVerifier.cl(normalizeMic);
					signatureVerifier.a(acceptAnyHashAlgorithm);
					signatureVerifier.c(requiredSignatureAlgorithms);
					YSV certs = new YSV();
					if (J != null || receiptSignerCert != null)
					{
						if (J != null)
						{
							certs.Add(J);
						}
						if (receiptSignerCert != null)
						{
							certs.Add(receiptSignerCert);
						}
					}
					else if (hlt.M().Count > 0)
					{
						certs.Add(hlt.M()[0]);
					}
					signatureVerifier.cN(certs);
					signatureVerifier.P(l.q(),new ViA(l.O()));
					// If no certificate was configured, x() returned none and AcceptAnySignerCert
					// is off, 532 is recorded even though the signature itself verified.
					if (!(J != null || receiptSignerCert != null || signatureVerifier.x() != null || acceptAnySignerCert))
					{
						message = "Signature could be verified using the certificate included in the response, but authenticity could not be established.";
						failure = new uXP(532, message);
					}
					// J is overwritten with the certificate the verifier reports.
					J = signatureVerifier.x();
				}
				catch (uXP ex)
				{
					message = "The receipt signature could not be verified: " + ex.Y();
					failure = new uXP((Exception) ex, 532, message);
				}
			}
			else if (signatureExpected)
			{
				message = "The receipt was unsigned, and a signed receipt was expected.";
				failure = new uXP(531, message);
			}
			if (failure == null)
			{
				if (l.I().Length > 0)
				{
					// The disposition is checked only for async receipts or when a
					// Disposition-Notification-To address was set. When l.I() is empty, an
					// expected MDN becomes failure 533.
					if (!(hko.Equals("") && !asyncReceipt))
					{
						try
						{
							CheckDisposition(checkMic, true);
						}
						catch (uXP ex)
						{
							failure = ex;
						}
					}
				}
				else if (mdnExpected)
				{
					message = "An MDN was expected in the HTTP reply, but was not returned.";
					failure = new uXP(533, message);
				}
			}
			object[] trace = new object[]
			{
				hln,
				"[AS2Sender] Doing InSitu? ",
				hmh == null,
				"\r\n"
			};
			hln = string.Concat(trace);
			string error = failure == null ? "" : failure.Y();
			// For InSitu runs, hmh.V.I and hmh.V.O are written as receipt files, followed by
			// hmh.V.k when it is present.
			if (hmh != null && mdnExpected)
			{
				Y(error,hmh.V.I,true);
				Y(error,(uFS) hmh.V.O,true);
				if (hmh.V.k != null)
				{
					Y(error,hmh.V.k,false);
				}
			}
			// The final InSitu status file and file move are skipped for a synchronous reply while
			// an asynchronous MDN with options is still awaited.
			if (!(hmh == null || !asyncReceipt && !hkp.Equals("") && !S.Equals("")))
			{
				Y(error,hmh.inf,false);
				hln = hln + "[AS2Sender, InSitu] Results of moving file: " + hmi.Px(hmh);
			}
			// Cleared before throwing, so later Y calls see a synchronous context again.
			processingAsyncReceipt = false;
			if (failure != null)
			{
				throw failure;
			}
		}

		protected internal virtual uST MF()
		{
			uST request = f(D,hkm);
			return request;
		}

		internal uST f(string recipient, string originator)
		{
			// Delegates to uqX.q, which receives hln by reference and can append to the debug
			// text.
			uST request = uqX.q(recipient,originator,false,hmi,ref hln);
			return request;
		}

		private void LoadInSituRequest()
		{
			// Builds a fresh uSO from the stored InSitu directories and ids, then asks MF for the
			// matching request; when none is found, hmh stays null and InSitu output is off. A
			// non-empty hmh.P names a certificate file under the request directory, and that
			// certificate becomes J.
			hmi = new uSO();
			hmi.P(mG);
			hmi.k(mW);
			hmi.Y(mq);
			hmi.R(my);
			hmi.W(mA);
			hmi.n(mc);
			hmi.x(mX);
			hmh = MF();
			if (hmh == null)
			{
				return;
			}
			hln = hln + "[AS2Sender, InSitu] Found an InSitu test request.\r\n";
			if (!(hmh.P == null || !(hmh.P != "")))
			{
				J = new YSN(System.IO.Path.Combine(mW,hmh.P));
			}
		}

		public virtual void MA()
		{
		}

		public static string s(string text, string oldValue, string newValue)
		{
			string result = text.Replace(oldValue,newValue);
			return result;
		}

		public static string aa(string headers)
		{
			// Unfolds header continuation lines: CRLF plus a space becomes a space, and CRLF plus
			// a tab becomes a tab.
			string unfolded = s(headers,"\r\n "," ");
			string result = s(unfolded,"\r\n\t","\t");
			return result;
		}

		public static string aB(string value)
		{
			string result;
			// Quotes a value only when it contains a space, backslash or double quote. Backslashes
			// are escaped before quotes, so the backslashes added for quotes are not doubled. For
			// example, my "id" becomes "my \"id\"". Null and empty values are returned as given.
			if (!(value != null && value.Length != 0))
			{
				result = value;
			}
			else
			{
				int space = value.IndexOf(" ", StringComparison.Ordinal);
				int backslash = value.IndexOf("\\",StringComparison.Ordinal);
				int quote = value.IndexOf("\"",StringComparison.Ordinal);
				if (!(space != -1 || backslash != -1 || quote != -1))
				{
					result = value;
				}
				else
				{
					string escaped = s(value,"\\","\\\\");
					escaped = s(escaped,"\"","\\\"");
					result = "\"" + escaped + "\"";
				}
			}
			return result;
		}

		public static string aM(string value)
		{
			string result;
			// Reverses aB for values that start with a double quote. It strips the quotes (the
			// closing one only if present), then unescapes \" and then \\. For example, "my
			// \"id\"" gives my "id". Values not starting with a quote are unchanged.
			if (!(value != null && value.Length != 0))
			{
				result = value;
			}
			else if (value[0] != '"')
			{
				result = value;
			}
			else
			{
				string unquoted = value.Trim();
				if (value[value.Length - 1] == '"')
				{
					unquoted = VXc.iu(unquoted,1,unquoted.Length - 1);
				}
				else
				{
					unquoted = VXc.iu(unquoted,1,unquoted.Length);
				}
				unquoted = s(unquoted,"\\\"","\"");
				unquoted = s(unquoted,"\\\\","\\");
				result = unquoted;
			}
			return result;
		}

		protected internal virtual string MO()
		{
			string originator = hkm;
			return originator;
		}

		protected internal virtual string Mk()
		{
			string recipient = D;
			return recipient;
		}

		//' Parses a name-value config string
		protected internal override string Ap(VXM setting)
		{
			// Each branch matches one setting name. When setting.Y() is true the current value is
			// returned; otherwise the new value is applied and "" is returned at the end.
			// Unmatched names go to base.Ap. MessageHeaders, CEMRequestId and MDNDisposition have
			// only read branches, so assigning them falls through to the later branches and
			// finally to base.Ap.
			if (setting.Y("AS2Version"))
			{
				if (setting.Y())
				{
					return M();
				}
				M(setting.M());
			}
			else if (setting.Y("AuthScheme"))
			{
				if (setting.Y())
				{
					return Convert.ToString(jj());
				}
				hR(setting.E());
			}
			else if (setting.Y("BinarySignature"))
			{
				if (setting.Y())
				{
					return Convert.ToString(binarySignature);
				}
				binarySignature = setting.c();
			}
			else if (setting.Y("Data-Dir"))
			{
				// The directory settings here are write-only. They take effect when
				// LoadInSituRequest or InSitu-File builds a uSO, so they must be set before
				// either.
				mG = setting.M();
			}
			else if (setting.Y("DebugInfo"))
			{
				return hln;
			}
			else if (setting.Y("AcceptAnySignerCert"))
			{
				if (setting.Y())
				{
					return Convert.ToString(j());
				}
				Sq(setting.c());
			}
			else if (setting.Y("FollowRedirects"))
			{
				if (setting.Y())
				{
					return Convert.ToString(jd());
				}
				hl(setting.E());
			}
			else if (setting.Y("From"))
			{
				if (setting.Y())
				{
					return jr();
				}
				hf(setting.V());
			}
			else if (setting.Y("GetSSLUrl"))
			{
				if (setting.Y())
				{
					return "";
				}
				((YHb)this).B(setting.V());
			}
			else if (setting.Y("InSitu-Archive-Dir"))
			{
				mA = setting.M();
			}
			else if (setting.Y("InSitu-File"))
			{
				// Builds and parses an InSitu test file right away, using the directory settings
				// made before it.
				hmi = new uSO();
				hmi.x(mX);
				hmi.P(mG);
				hmi.k(mW);
				hmi.Y(mq);
				hmi.R(my);
				hmi.W(mA);
				hmi.n(mc);
				hmi.z(setting.M());
				hln = hln + "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + hmi.inn;
			}
			else if (setting.Y("InSitu-Log-Dir"))
			{
				mc = setting.M();
			}
			else if (setting.Y("InSitu-MyId"))
			{
				mX = setting.M();
			}
			else if (setting.Y("InSitu-Originator"))
			{
				// Reads hmi directly, so it needs InSitu-File or an MDN load to have run first.
				return hmi.j();
			}
			else if (setting.Y("InSitu-Payload-Dir"))
			{
				mq = setting.M();
			}
			else if (setting.Y("InSitu-Recipient"))
			{
				return hmi.R();
			}
			else if (setting.Y("InSitu-Request-Dir"))
			{
				mW = setting.M();
			}
			else if (setting.Y("InSitu-Start"))
			{
				hln = hln + "[AS2Sender, InSitu] Starting InSitu test.";
				// InSitu-Start needs hmi from InSitu-File or an earlier MDN load; without it,
				// error 0 is thrown.
				if (hmi == null)
				{
					throw new uXP(0, "InSituInfo is null.");
				}
				return hmi.PP(this);
			}
			else if (setting.Y("InSitu-Status-Dir"))
			{
				my = setting.M();
			}
			else if (setting.Y("LogOptions"))
			{
				if (setting.Y())
				{
					return V();
				}
				// Stored in lowercase so g's ordinal matching against the lowercase category names
				// works.
				f(setting.M().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (setting.Y("Password"))
			{
				if (setting.Y())
				{
					return rKT();
				}
				pb(setting.V());
			}
			else if (setting.Y("PostToFile"))
			{
				if (setting.Y())
				{
					return "";
				}
				// The value is "<path>[;cemreq|;cemres]". For example, "out.bin;cemreq" writes to
				// out.bin with cemMode 1. A ';' at position 0 is not treated as a separator, and
				// the finally resets cemMode even when writing fails.
				string target = setting.M();
				string mode = "";
				int separator = target.IndexOf(";",StringComparison.Ordinal);
				if (separator > 0)
				{
					mode = VXc.cr(target,separator + 1);
					target = VXc.iu(target,0,separator);
				}
				if (VXc.cc(mode,"cemreq"))
				{
					cemMode = 1;
				}
				else if (VXc.cc(mode,"cemres"))
				{
					cemMode = 2;
				}
				try
				{
					PostToFile(target);
				}
				finally
				{
					cemMode = 0;
				}
			}
			else if (setting.Y("IncludeHeaders"))
			{
				if (setting.Y())
				{
					return includeHeaders ? "True" : "False";
				}
				includeHeaders = setting.c();
			}
			else if (setting.Y("MDNFile"))
			{
				if (setting.Y())
				{
					return "";
				}
				ReadMdnFile(setting.M());
			}
			else if (setting.Y("MessageHeaders") && setting.Y())
			{
				return messageHeaders;
			}
			else if (setting.Y("Subject"))
			{
				if (setting.Y())
				{
					return W();
				}
				Sf(setting.V());
			}
			else if (setting.Y("User"))
			{
				if (setting.Y())
				{
					return rKX();
				}
				pT(setting.V());
			}
			else if (setting.Y("UserAgent"))
			{
				if (setting.Y())
				{
					return ju();
				}
				hB(setting.V());
			}
			else if (setting.Y("EncodedMessageId"))
			{
				if (setting.Y())
				{
					return hle;
				}
				hle = setting.V();
			}
			else if (setting.Y("HashLogNames"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hashLogNames);
				}
				hashLogNames = setting.c();
			}
			else if (setting.Y("QuoteEncodedMessageId"))
			{
				if (setting.Y())
				{
					return Convert.ToString(quoteEncodedMessageId);
				}
				quoteEncodedMessageId = setting.c();
			}
			else if (setting.Y("EncodeToTempDir"))
			{
				if (setting.Y())
				{
					return encodeTempDir;
				}
				encodeTempDir = setting.V();
			}
			else if (setting.Y("LogFilename"))
			{
				if (setting.Y())
				{
					return Mr();
				}
				Su(setting.V());
			}
			else if (setting.Y("SendContentTransferEncoding"))
			{
				if (setting.Y())
				{
					return Convert.ToString(sendContentTransferEncoding);
				}
				sendContentTransferEncoding = setting.c();
			}
			else if (setting.Y("CompressFirst"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hlt.g());
				}
				hlt.Pk(setting.c());
			}
			else if (setting.Y("UsePSS"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hlt.I());
				}
				hlt.PY(setting.c());
			}
			else if (setting.Y("LogDebug"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hkx.riU());
				}
				hkx.u(setting.c());
			}
			else if (setting.Y("LogHeadersToSeparateFile"))
			{
				if (setting.Y())
				{
					return Convert.ToString(logHeadersSeparately);
				}
				logHeadersSeparately = setting.c();
			}
			else if (setting.Y("CEMRequestId") && setting.Y())
			{
				return certExchange.a();
			}
			else if (setting.Y("CEMNormalizeIssuer"))
			{
				if (setting.Y())
				{
					return Convert.ToString(certExchange.I());
				}
				certExchange.g(setting.c());
			}
			else if (setting.Y("SSLAcceptServerCertType"))
			{
				if (setting.Y())
				{
					return Convert.ToString(sslAcceptServerCertType);
				}
				sslAcceptServerCertType = setting.E();
			}
			else if (setting.Y("ReceiptSignerCertType"))
			{
				if (setting.Y())
				{
					return Convert.ToString(receiptSignerCertType);
				}
				receiptSignerCertType = setting.E();
			}
			else if (setting.Y("CustomData"))
			{
				if (setting.Y())
				{
					return customData;
				}
				customData = setting.V();
			}
			else if (setting.Y("MDNDisposition") && setting.Y())
			{
				return l == null ? "" : l.k();
			}
			else if (setting.Y("AllowMDNWarnings"))
			{
				if (setting.Y())
				{
					return Convert.ToString(allowMdnWarnings);
				}
				allowMdnWarnings = setting.c();
			}
			else if (setting.Y("WrapDigestInfo"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hlt.u());
				}
				hlt.PH(setting.c());
			}
			else if (setting.Y("UseOAEP"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hlt.k());
				}
				hlt.n(setting.c());
			}
			else if (setting.Y("NormalizeMIC"))
			{
				if (setting.Y())
				{
					return Convert.ToString(normalizeMic);
				}
				normalizeMic = setting.c();
			}
			else if (setting.Y("RSAHashAlgorithm") || setting.Y("OAEPRSAHashAlgorithm"))
			{
				if (setting.Y())
				{
					return MM() ?? "";
				}
				SI(setting.M());
			}
			else if (setting.Y("MGF1HashAlgorithm") || setting.Y("OAEPMGF1HashAlgorithm"))
			{
				if (setting.Y())
				{
					return MY() ?? "";
				}
				SY(setting.M());
			}
			else if (setting.Y("OAEPParams"))
			{
				if (setting.Y())
				{
					return ML() ?? "";
				}
				Sj(setting.M());
			}
			else if (setting.Y("ApplyB64Encoding"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hlp);
				}
				hlp = setting.c();
			}
			else if (setting.Y("AcceptAnyHashAlgorithm"))
			{
				if (setting.Y())
				{
					return Convert.ToString(acceptAnyHashAlgorithm);
				}
				acceptAnyHashAlgorithm = setting.c();
			}
			else if (setting.Y("RequiredSignatureAlgorithms"))
			{
				if (setting.Y())
				{
					return requiredSignatureAlgorithms;
				}
				requiredSignatureAlgorithms = setting.M();
			}
			else if (setting.Y("UseQuotesInHeaders"))
			{
				if (setting.Y())
				{
					return Convert.ToString(useQuotesInHeaders);
				}
				useQuotesInHeaders = setting.c();
			}
			else if (setting.Y("LazyCreateLogFile"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hkx.n());
				}
				// This setting and IgnoreLoggingErrors return "" straight after applying.
				hkx.d(setting.c());
				return "";
			}
			else if (setting.Y("IgnoreLoggingErrors"))
			{
				if (setting.Y())
				{
					return Convert.ToString(hkx.V());
				}
				hkx.c(setting.c());
				return "";
			}
			else
			{
				return base.Ap(setting);
			}
			return "";
		}

		private YSA BufferData(YSA source)
		{
			// Copies the whole source either into memory, reading 64 KiB at a time, or into a new
			// temp file under EncodeToTempDir, reading 4 KiB at a time. It counts the bytes into
			// encodedLength and returns a stream over the copy. The source is closed in every
			// case, and IOExceptions become 751. A temp file stays in tempFile for the caller to
			// delete.
			tempFile = null;
			YSA output = null;
			int read = 0;
			encodedLength = 0L;
			YSA result;
			try
			{
				bool useTempFile = encodeTempDir != null && encodeTempDir.Length != 0;
				if (!useTempFile)
				{
					VXi buffer = new VXi();
					byte[] chunk = new byte[65536];
					while ((read = source.QU(chunk,0,chunk.Length)) > 0)
					{
						buffer.n(chunk,0,read);
						encodedLength = encodedLength + read;
					}
					result = new ViA(buffer.s(),0,buffer.a());
				}
				else
				{
					tempFile = VXz.W(encodeTempDir);
					output = new Viq(tempFile,false);
					byte[] chunk = new byte[4096];
					while ((read = source.QU(chunk,0,chunk.Length)) > 0)
					{
						output.Qo(chunk,0,read);
						encodedLength = encodedLength + read;
					}
					output.rGA();
					output.rGv();
					result = new Vii(tempFile);
				}
			}
			catch (IOException ex)
			{
				throw new uXP(751, uXP.d(ex));
			}
			finally
			{
				if (output != null)
				{
					try
					{
						output.rGv();
						output = null;
					}
					catch (IOException)
					{
					}
				}
				if (source != null)
				{
					try
					{
						source.rGv();
						source = null;
					}
					catch (IOException)
					{
					}
				}
			}
			return result;
		}

		private YSA BuildRelatedBody(YSA data)
		{
			// Wraps the payload and the attachments in a multipart/related body. The payload part
			// is an attachment named e.riw(), typed e.rim() or application/octet-stream, and each
			// attachment becomes another part. hkq receives the multipart Content-Type naming the
			// boundary, the start part and its type. data is closed and mimeBuilder.j() is called
			// whatever happens.
			if (data == null)
			{
				throw new uXP(613, "EDI Data not specified.");
			}
			byte[] body = null;
			try
			{
				udK mainPart = new udK(data);
				if (useQuotesInHeaders)
				{
					mainPart.j("attachment; name=\"" + e.riw() + "\"; filename=\"" + e.riw() + "\"");
				}
				else
				{
					mainPart.j("attachment; name=" + e.riw() + "; filename=" + e.riw());
				}
				if (!(e.rim() == null || e.rim().Equals("")))
				{
					mainPart.R(e.rim());
				}
				else
				{
					mainPart.R("application/octet-stream");
				}
				YSV parts = mimeBuilder.hF();
				parts.Clear();
				parts.Add(mainPart);
				for (int index = 0; index < attachments.Count; index++)
				{
					uNM attachment = (uNM) attachments[index];
					udK part = new udK();
					if (attachment.x() != null)
					{
						part.Ej(attachment.x());
						part.rKb(attachment.rlC());
						part.j("attachment");
					}
					else
					{
						part.Em(attachment.rlC());
					}
					if (!VXc.MN(attachment.B()))
					{
						part.rKC(attachment.B());
						if (VXc.MN(part.rlC()))
						{
							part.rKb(attachment.B());
						}
					}
					string contentType = attachment.n();
					if (contentType != null && contentType.Length > 0)
					{
						part.R(attachment.n());
					}
					parts.Add(part);
				}
				// Every part gets Content-ID "<mime-part-N>" numbered from 0. part.Y gets 2 when
				// ApplyB64Encoding (hlp) is on and 4 otherwise.
				for (int index = 0; index < parts.Count; index++)
				{
					udK part = (udK) parts[index];
					part.f("");
					part.c("<mime-part-" + index + ">");
					if (hlp)
					{
						part.Y(2);
					}
					else
					{
						part.Y(4);
					}
				}
				mimeBuilder.a();
				if (useQuotesInHeaders)
				{
					hkq = "multipart/related;  boundary=\"" + mimeBuilder.hr() + "\";  start=\"" + mainPart.O() + "\";  type=\"" + mainPart.n() + "\"";
				}
				else
				{
					hkq = "multipart/related;  boundary=" + mimeBuilder.hr() + ";  start=" + mainPart.O() + ";  type=" + mainPart.n();
				}
				body = mimeBuilder.hh();
			}
			finally
			{
				try
				{
					data.rGv();
				}
				catch (IOException)
				{
				}
				mimeBuilder.j();
			}
			// A leading CRLF produced by the builder is dropped so the body does not start with an
			// empty line.
			int offset = 0;
			if (body[0] == 13 && body[1] == 10)
			{
				offset = 2;
			}
			return new ViA(body,offset,body.Length - offset);
		}

		private YSA BuildCemBody(string[] boundary)
		{
			// Builds a certificate-exchange body. It has an XML part from certExchange (request or
			// response XML depending on cemMode) and, for requests only, one certs-only part per
			// certificate from certExchange.g(). The boundary goes back through boundary[0]
			// because BuildRequest needs it for the Content-Type header while this method returns
			// the stream.
			bool isRequest = cemMode == 1;
			YSV certs = certExchange.g();
			// certExchange receives hkm before the XML is generated.
			certExchange.a(hkm);
			string xml = isRequest ? certExchange.x() : certExchange.R();
			uOW builder = new uOW(null, new object());
			YSV parts = builder.hF();
			builder.Bh(false);
			udK xmlPart = new udK();
			xmlPart.EG(VXc.Mk(xml));
			xmlPart.R("application/ediint-cert-exchange+xml");
			xmlPart.c("<" + uqz.P() + ".xml>");
			xmlPart.u("");
			parts.Add(xmlPart);
			for (int index = 0; isRequest && index < certs.Count; index++)
			{
				uqS cert = (uqS) certs[index];
				udK certPart = new udK();
				certPart.EG(cert.W());
				certPart.R("application/pkcs7-mime; smime-type=certs-only");
				certPart.c("<" + cert.q() + ">");
				certPart.u("");
				parts.Add(certPart);
			}
			builder.a();
			boundary[0] = builder.hr();
			YSA body = new ViA(builder.hh());
			return body;
		}

		public virtual bool oK(Vir output, string name)
		{
			// Supplies values for the placeholders AS2To, MessageId and CustomData, writing them
			// to output and returning true; any other name returns false. For MessageId, the
			// surrounding angle brackets are stripped from hlf, the result is encoded with aD when
			// HashLogNames is on (uqc.W otherwise) and stored in hle, and it is wrapped in braces
			// unless QuoteEncodedMessageId is off. An empty hlf gives "NULL".
			if (VXc.cc(name,"AS2To"))
			{
				output.rbU(D);
			}
			else if (VXc.cc(name,"MessageId"))
			{
				string id = hlf;
				if (id == null || id.Length == 0)
				{
					hle = "NULL";
				}
				else
				{
					int start = 0;
					if (id.Length > 0 && id[0] == '<')
					{
						start++;
					}
					int end = id.Length;
					if (id[end - 1] == '>')
					{
						end--;
					}
					id = VXc.iu(id,start,end);
					if (hashLogNames)
					{
						hle = aD(id);
					}
					else
					{
						hle = uqc.W(id);
					}
				}
				if (quoteEncodedMessageId)
				{
					output.rbU("{" + hle + "}");
				}
				else
				{
					output.rbU(hle);
				}
			}
			else if (VXc.cc(name,"CustomData"))
			{
				output.rbU(customData);
			}
			else
			{
				return false;
			}
			return true;
		}

		public static string aD(string value)
		{
			// Computes SHA-1 over the bytes from VXc.Mi(value) and turns VXc.k(8, digest) into
			// text with VXc.Mh. Any failure becomes a uXP.
			try
			{
				HashAlgorithm hash = YAO.c("sha1");
				byte[] digest = hash.ComputeHash(VXc.Mi(value));
				value = VXc.Mh(VXc.k(8,digest));
			}
			catch (Exception ex)
			{
				throw new uXP(ex);
			}
			string result = value;
			return result;
		}

		public YSA Mn()
		{
			// Builds the request with request logging on. MP builds without it and logs only the
			// stream it actually sends.
			YSA data = BuildRequest(true);
			return data;
		}

		private YSA BuildRequest(bool logRequest)
		{
			// Validation, payload selection, algorithm resolution, the Message-Id refresh and
			// header building all happen before hlt transforms the data. Request logging wraps the
			// final stream last, so it records exactly what is sent.
			w = null;
			pX(null);
			hln = hln + "[ --- CAS2Sender --- ]\r\n";
			hln = hln + " AS2From = " + hkm + "\r\n";
			hln = hln + " AS2To = " + D + "\r\n";
			hln = hln + " URL: " + bs() + "\r\n";
			if (!hkx.t())
			{
				hkx.g();
			}
			else
			{
				hkx.Y();
			}
			// AS2From and AS2To are required only when their header names are non-empty.
			if (!hlo.Equals("") && hkm.Equals(""))
			{
				throw new uXP(651, "You must set AS2From before posting.");
			}
			if (!mv.Equals("") && D.Equals(""))
			{
				throw new uXP(651, "You must set AS2To before posting.");
			}
			// InSitu runs record each upload item before anything is sent.
			if (hmh != null && hmh.ind.O != null)
			{
				for (int index = 0; index < hmh.ind.O.Count; index++)
				{
					uFz upload = (uFz) hmh.ind.O[index];
					Y("",(uFS) upload,false);
				}
			}
			YSA data = null;
			string[] boundary = new string[]
			{
				""
			};
			// The payload source is e.rio(), then the file e.riU(), then the bytes e.riC().
			// Attachments turn it into a multipart body, and a non-zero cemMode replaces it with a
			// certificate-exchange body.
			if (cemMode == 0)
			{
				data = e.rio();
				if (data == null)
				{
					if (e.riU() != null && e.riU().Length > 0)
					{
						try
						{
							data = new Vii(e.riU());
						}
						catch (IOException ex)
						{
							string message = "Could not open EDI data file: " + uXP.d(ex);
							throw new uXP(ex, 303, message);
						}
					}
					else if (e.riC() != null)
					{
						data = new ViA(e.riC());
					}
				}
				if (attachments.Count > 0)
				{
					data = BuildRelatedBody(data);
				}
			}
			else
			{
				data = BuildCemBody(boundary);
			}
			ResolveSignatureAlgorithm();
			ResolveMicAlgorithm();
			iV(null);
			he(0L);
			// Ensures two consecutive builds never reuse a Message-Id, even when the caller set it
			// explicitly.
			if (lastMessageId.Equals(hlf))
			{
				RefreshMessageId();
			}
			lastMessageId = hlf;
			ApplyStandardHeaders();
			mp = MS();
			// Encryption needs at least one certificate from g() and a non-empty algorithm from
			// t(). Signing needs a signing certificate, and compression needs format 1.
			bool encrypt = g().Count > 0 && !t().Equals("");
			bool sign = u() != null;
			bool compress = Y() == 1;
			object[] summary = new object[]
			{
				hln,
				"[AS2Sender] Sign: ",
				sign,
				" Encrypt: ",
				encrypt,
				" Compress: ",
				compress,
				"\r\n"
			};
			hln = string.Concat(summary);
			if (g(hks))
			{
				if (!bs().Equals(""))
				{
					hkx.q(".log", "OUTGOING TRANSMISSION TO " + bs() + "\r\n");
				}
				hkx.q(".log", "Originator: " + MO() + "\r\n");
				hkx.q(".log", "Recipient: " + Mk() + "\r\n");
				string state = sign ? "on (" + P() + ")" : "off";
				hkx.q(".log", "Signature: " + state + "\r\n");
				state = encrypt ? "on (" + t() + ")" : "off";
				hkx.q(".log", "Encryption: " + state + "\r\n");
				state = compress ? "on" : "off";
				hkx.q(".log", "Compression: " + state + "\r\n");
				hkx.q(".log", "Filename: " + e.riw() + "\r\n");
				hkx.q(".log", "MDN Requested: ");
				if (!(hko.Equals("") || !hkp.Equals("")))
				{
					hkx.q(".log", "Synchronous\r\n");
				}
				else if (!hko.Equals(""))
				{
					hkx.q(".log", "Asynchronous: " + hkp + "\r\n");
				}
				else
				{
					hkx.q(".log", "None\r\n");
				}
				if (!hko.Equals(""))
				{
					hkx.q(".log", "MDN Signature: " + ((S.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol",StringComparison.Ordinal) != -1) ? "on" : "off"));
				}
			}
			// hlt receives hkx only while the payload category is on, plus the RSA, MGF1 and OAEP
			// settings, before any call to hlt.A.
			hlt.Pl(g(X) ? hkx : null);
			hlt.B(MM());
			hlt.O(MY());
			hlt.E(ML());
			if (g(X))
			{
				data = new ubq(data, hkx, ".dat");
			}
			if (!(sign || encrypt || compress))
			{
				// This is the plain path, used when nothing is signed, encrypted or compressed.
				// With ApplyB64Encoding the payload goes through a VYG encoder into a single MIME
				// part. Its headers are appended to mp, and the MIC is taken from encoder.f() with
				// micAlgorithm forced to 1.
				if (hlp)
				{
					VYG encoder = new VYG(data, "", 1);
					ViE buffer = new ViE();
					uOW builder = new uOW(null, ((YHP)this).J);
					udK part = new udK();
					part.Y(2);
					if (hkq.Equals(""))
					{
						part.R(e.rim());
					}
					else
					{
						part.R(hkq);
					}
					part.Ej(encoder);
					builder.hF().Add(part);
					builder.d(buffer);
					mp = mp + builder.hc();
					micAlgorithm = 1;
					w = VXc.c(encoder.f(),false);
					data = au(buffer);
				}
				else
				{
					// Otherwise hlt.A runs with every transform off, and the payload headers are
					// added directly to the outer header block.
					data = hlt.A(data, false, false, false, "", false, micAlgorithm);
					if (cemMode == 0)
					{
						if (!e.riw().Equals(""))
						{
							if (useQuotesInHeaders)
							{
								mp = mp + Vui.NX("Content-Disposition","Attachment; filename=\"" + e.riw() + "\"");
							}
							else
							{
								mp = mp + Vui.NX("Content-Disposition","Attachment; filename=" + e.riw());
							}
						}
						if (hkq.Equals(""))
						{
							mp = mp + Vui.NX("Content-Type",e.rim());
						}
						else
						{
							mp = mp + Vui.NX("Content-Type",hkq);
						}
					}
					else if (useQuotesInHeaders)
					{
						mp = mp + Vui.NX("Content-Type","multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
					}
					else
					{
						mp = mp + Vui.NX("Content-Type","multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
					}
				}
			}
			else
			{
				// partHeaders describe the payload inside the signed, encrypted or compressed
				// envelope. hlt.f() then gives the envelope's own headers; they are unfolded by aa
				// and, when UseQuotesInHeaders is off, stripped of quotes before joining mp.
				string partHeaders = "";
				if (cemMode == 0)
				{
					if (hkq.Equals(""))
					{
						if (useQuotesInHeaders)
						{
							partHeaders = Vui.NX("Content-Type",e.rim()) + (sendContentTransferEncoding ? Vui.NX("Content-Transfer-Encoding","binary") : "") + Vui.NX("Content-Disposition","Attachment; filename=\"" + e.riw() + "\"");
						}
						else
						{
							partHeaders = Vui.NX("Content-Type",e.rim()) + (sendContentTransferEncoding ? Vui.NX("Content-Transfer-Encoding","binary") : "") + Vui.NX("Content-Disposition","Attachment; filename=" + e.riw());
						}
					}
					else
					{
						// With a multipart/related hkq, only its Content-Type is used, followed by
						// an extra CRLF.
						partHeaders = Vui.NX("Content-Type",hkq) + "\r\n";
					}
				}
				else if (useQuotesInHeaders)
				{
					partHeaders = partHeaders + Vui.NX("Content-Type","multipart/related; type=\"application/ediint-cert-exchange+xml\"; boundary=\"" + boundary[0] + "\"");
				}
				else
				{
					partHeaders = partHeaders + Vui.NX("Content-Type","multipart/related; type=application/ediint-cert-exchange+xml; boundary=" + boundary[0]);
				}
				if (binarySignature)
				{
					hlt.a(true);
				}
				hlt.PP(hkw);
				data = hlt.A(data, encrypt, compress, sign, partHeaders, hlp, micAlgorithm);
				string outerHeaders = hlt.f();
				if (!useQuotesInHeaders)
				{
					outerHeaders = outerHeaders.Replace("\"","");
				}
				mp = mp + aa(outerHeaders);
			}
			// Runs only when both q() (A) and E() (hkp) are non-empty. hle is set from hlf, hashed
			// when HashLogNames is on, and passed to hlt.t together with A, the MDN options and
			// customData.
			if (!(q().Equals("") || E().Equals("")))
			{
				hle = hlf;
				if (hashLogNames)
				{
					hle = aD(hle);
				}
				hlt.t(q(), O(), hle, customData);
			}
			if (logRequest && g(o))
			{
				string logged = mp;
				// Pads the logged copy until it ends with a blank line, so the header block stays
				// separate from the logged body.
				while (!logged.EndsWith("\r\n\r\n",StringComparison.Ordinal))
				{
					logged = logged + "\r\n";
				}
				if (logHeadersSeparately)
				{
					hkx.q(".headers",logged);
				}
				data = new ubq(data, hkx, ".req", logHeadersSeparately ? null : logged, true);
			}
			return data;
		}

		private void PostToFile(string path)
		{
			// Writes the built request to path. With IncludeHeaders the data is buffered first,
			// because Content-Length must be known before the bytes from yf("POST") are written
			// ahead of the body. Otherwise only the body is written, its size counted, and the
			// header text from yh("POST") kept for the MessageHeaders setting. Errors become 614.
			// In every case the MIC is captured, the temp file deleted and both streams closed.
			YSA data = Mn();
			Viq output = null;
			try
			{
				VXz file = new VXz(path);
				output = new Viq(file);
				if (includeHeaders)
				{
					data = BufferData(data);
					pm("Content-Length: " + encodedLength + "\r\n" + mp);
					output.rKJ(yf("POST"));
					byte[] chunk = new byte[4096];
					int read;
					while ((read = data.QU(chunk,0,chunk.Length)) > 0)
					{
						output.Qo(chunk,0,read);
					}
				}
				else
				{
					byte[] chunk = new byte[4096];
					long total = 0L;
					int read;
					while ((read = data.QU(chunk,0,chunk.Length)) > 0)
					{
						output.Qo(chunk,0,read);
						total = total + read;
					}
					pm("Content-Length: " + total + "\r\n" + mp);
					messageHeaders = yh("POST");
				}
			}
			catch (Exception ex)
			{
				throw new uXP(614, uXP.d(ex));
			}
			finally
			{
				try
				{
					if (w == null)
					{
						w = hlt.B();
					}
					data.rGv();
					if (tempFile != null)
					{
						try
						{
							tempFile.k();
							tempFile = null;
						}
						catch (Exception)
						{
						}
					}
				}
				catch (IOException)
				{
				}
				try
				{
					if (output != null)
					{
						output.rGv();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		public void Mg()
		{
			// With a resume directory (hky) set, a fresh resumable send starts through MP after
			// etag is cleared; otherwise the request is built and posted once.
			if (hky.Length > 0)
			{
				etag = "";
				MP();
			}
			else
			{
				YSA data = Mn();
				Transmit(data);
			}
		}

		private string ToHex(byte[] data)
		{
			// Writes two lowercase hex digits per byte; for example {0x0A, 0xFF} gives "0aff".
			StringBuilder hex = new StringBuilder(data.Length * 2);
			foreach (byte value in data)
			{
				hex.AppendFormat("{0:x2}",value);
			}
			string result = hex.ToString();
			return result;
		}

		public string MP()
		{
			// Resumable send. With etag empty, the request is built and stored under hky as
			// <etag>.url, .headers, .body and .info. With etag set through Sg, that stored state
			// is reloaded instead. In both cases the stored headers plus an Etag header go out in
			// a first request, whose reply's Content-Length gives the resume offset. The stored
			// body is then sent from that offset with a Content-Range header, and the method
			// returns the etag.
			string headers = "";
			if (etag.Length == 0)
			{
				VXz directory = new VXz(hky);
				if (!directory.x())
				{
					directory.Sg();
				}
				// Four temp files are filled first and moved to their etag names only in the
				// finally, because the etag depends on w, which is known only after the build.
				VXz urlFile = VXz.W(hky);
				VXz headersFile = VXz.W(hky);
				VXz bodyFile = VXz.W(hky);
				VXz infoFile = VXz.W(hky);
				YSA data = BuildRequest(false);
				Viq bodyOut = null;
				Viq headersOut = null;
				Viq urlOut = null;
				Viq infoOut = null;
				try
				{
					try
					{
						bodyOut = new Viq(bodyFile);
						byte[] chunk = new byte[4096];
						int read;
						while ((read = data.QU(chunk,0,chunk.Length)) > 0)
						{
							bodyOut.Qo(chunk,0,read);
						}
						headersOut = new Viq(headersFile);
						headers = mp;
						headersOut.rKJ(VXc.Mi(headers));
						urlOut = new Viq(urlFile);
						urlOut.rKJ(VXc.Mi(bs()));
						if (w == null)
						{
							w = hlt.B();
						}
						// The .info XML keeps what receipt checking needs after a restart: the
						// Message-Id, the MDN address, the original MIC and the MDN options, plus
						// CustomData when set.
						Vir info = new Vir();
						info.rbU("<RestartMDNVerificationData>\n");
						info.rbU("<MessageId>" + hlf + "</MessageId>\n");
						info.rbU("<MDNTo>" + hko + "</MDNTo>\n");
						info.rbU("<OriginalContentMIC>" + n() + "</OriginalContentMIC>\n");
						info.rbU("<OriginalMDNOptions>" + O() + "</OriginalMDNOptions>\n");
						if (!VXc.MN(customData))
						{
							info.rbU("<CustomData>" + customData + "</CustomData>\n");
						}
						info.rbU("</RestartMDNVerificationData>\n");
						infoOut = new Viq(infoFile);
						infoOut.rKJ(VXc.MG(info.k()));
					}
					catch (Exception ex)
					{
						headersFile.k();
						bodyFile.k();
						urlFile.k();
						infoFile.k();
						throw new uXP(614, uXP.d(ex));
					}
				}
				finally
				{
					// w must be non-null for the etag. When hlt.B() gives nothing, a value is
					// derived with uMW.s from a fresh VXc.k() string.
					if (w == null)
					{
						w = hlt.B();
						if (w == null)
						{
							string seed = VXc.k();
							w = uMW.s(VXc.MG(seed));
						}
					}
					try
					{
						if (data != null)
						{
							data.rGv();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (urlOut != null)
						{
							urlOut.rGv();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (bodyOut != null)
						{
							bodyOut.rGv();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (headersOut != null)
						{
							headersOut.rGv();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (infoOut != null)
						{
							infoOut.rGv();
						}
					}
					catch (IOException)
					{
					}
					// The etag is VXc.R over the recipient id bytes, an underscore, and the hex of
					// w, so the same recipient and MIC give the same name. Any existing file with
					// a target name is deleted before each move.
					etag = VXc.R(VXc.Mi(D)) + "_" + ToHex(w);
					if (g(hku))
					{
						hkx.O(".etag",VXc.Mi(etag));
					}
					string basePath = System.IO.Path.Combine(hky,etag);
					VXz urlTarget = new VXz(basePath + ".url");
					if (urlTarget.x())
					{
						urlTarget.k();
					}
					VXE.DJ(urlFile, urlTarget);
					VXz headersTarget = new VXz(basePath + ".headers");
					if (headersTarget.x())
					{
						headersTarget.k();
					}
					VXE.DJ(headersFile, headersTarget);
					VXz bodyTarget = new VXz(basePath + ".body");
					if (bodyTarget.x())
					{
						bodyTarget.k();
					}
					VXE.DJ(bodyFile, bodyTarget);
					VXz infoTarget = new VXz(basePath + ".info");
					if (infoTarget.x())
					{
						infoTarget.k();
					}
					VXE.DJ(infoFile, infoTarget);
				}
			}
			else
			{
				// Values are restored in this order: CustomData, MIC, options, MDN address, then
				// the Message-Id through j, which marks it explicit. Any error while reading the
				// .info file is ignored and the current values stay.
				VXz infoFile = new VXz(System.IO.Path.Combine(hky,etag + ".info"));
				try
				{
					if (infoFile.x())
					{
						uKW reader = new uKW(null, this);
						reader.dw(true);
						reader.rB(infoFile.V());
						if (reader.dA("/RestartMDNVerificationData/CustomData"))
						{
							customData = reader.rQQ();
						}
						reader.dV("/RestartMDNVerificationData/OriginalContentMIC");
						string mic = reader.rQQ();
						if (mic != null)
						{
							n(mic);
						}
						reader.dV("/RestartMDNVerificationData/OriginalMDNOptions");
						string options = reader.rQQ();
						if (options != null)
						{
							I(options);
						}
						reader.dV("/RestartMDNVerificationData/MDNTo");
						string mdnTo = reader.rQQ();
						if (mdnTo != null)
						{
							Y(mdnTo);
						}
						reader.dV("/RestartMDNVerificationData/MessageId");
						string messageId = reader.rQQ();
						if (messageId != null)
						{
							j(messageId);
						}
					}
				}
				catch (Exception)
				{
				}
				if (!hkx.t())
				{
					hkx.g();
				}
				else
				{
					hkx.Y();
				}
				Vii headersIn = null;
				Vii urlIn = null;
				try
				{
					try
					{
						headersIn = new Vii(System.IO.Path.Combine(hky,etag + ".headers"));
						VXi buffer = new VXi();
						byte[] chunk = new byte[4096];
						int read;
						while ((read = headersIn.rKl(chunk)) > 0)
						{
							buffer.n(chunk,0,read);
						}
						headers = buffer.E();
						// The stored URL is used only when no URL is currently set.
						if (bs().Length == 0)
						{
							urlIn = new Vii(System.IO.Path.Combine(hky,etag + ".url"));
							buffer.I();
							while ((read = urlIn.rKl(chunk)) > 0)
							{
								buffer.n(chunk,0,read);
							}
							@if(buffer.E());
						}
					}
					catch (Exception ex)
					{
						throw new uXP(303, uXP.d(ex));
					}
				}
				finally
				{
					try
					{
						if (headersIn != null)
						{
							headersIn.rGv();
						}
					}
					catch (IOException)
					{
					}
					try
					{
						if (urlIn != null)
						{
							urlIn.rGv();
						}
					}
					catch (IOException)
					{
					}
				}
			}
			headers = Vui.NX("Etag","\"" + etag + "\"") + headers;
			pm(headers);
			// The first request is sent with iz(false), and the previous value is restored even if
			// that request throws.
			bool previous = bh();
			iz(false);
			try
			{
				((YHb)this).a(bs());
			}
			finally
			{
				iz(previous);
			}
			YSV responseHeaders = new YSV();
			uVb.h(responseHeaders, jY());
			// The Content-Length of that reply is taken as the number of bytes already received; a
			// negative value becomes 0.
			long offset = 0L;
			string length = Vui.NT(responseHeaders, "Content-Length");
			if (!(length == null || length.Equals("")))
			{
				offset = VXc.My(length);
			}
			if (offset < 0L)
			{
				offset = 0L;
			}
			YSA body = null;
			try
			{
				try
				{
					VXz storedBody = new VXz(System.IO.Path.Combine(hky,etag + ".body"));
					// Example: for a 1000-byte body and a reply length of 400, the header is
					// "bytes 400-999/1000" and sending starts at byte 400. A reply of 1000 or more
					// clamps offset to 999, and an empty body sends "bytes 0-0/0".
					long size = storedBody.f();
					long last = size - 1L;
					if (!(offset < size))
					{
						offset = last;
					}
					if (size == 0L)
					{
						offset = 0L;
						last = 0L;
					}
					body = new Vii(storedBody);
					headers = Vui.NX("Content-Range","bytes " + offset + "-" + last + "/" + size) + headers;
					if (offset > 0L)
					{
						body.rKG(offset);
					}
					// The Content-Range header goes in front of the stored headers and replaces
					// mp, so Transmit sends this set.
					mp = headers;
					if (g(o))
					{
						if (logHeadersSeparately)
						{
							hkx.q(".headers",mp);
						}
						body = new ubq(body, hkx, ".req", logHeadersSeparately ? null : mp, true);
					}
					Transmit(body);
				}
				catch (uXP)
				{
					throw;
				}
				catch (Exception ex)
				{
					throw new uXP(303, uXP.d(ex));
				}
			}
			finally
			{
				try
				{
					body.rGv();
				}
				catch (Exception)
				{
				}
			}
			return etag;
		}

		private void Transmit(YSA data)
		{
			// Posts data and processes the synchronous reply. When bz() is false, the data is
			// buffered first through BufferData. After sending, the reply headers jY() and body
			// jk() become l and go through ProcessReceipt. Any exception is turned into a uXP and
			// rethrown at the end, after the stream is closed, the temp file deleted, the failure
			// logged and, for InSitu runs that had not yet written their items, the failure status
			// files written.
			bool inSituLogged = false;
			uXP failure = null;
			if (hmh != null)
			{
				hmf = new VXi();
			}
			hmg = new VXi();
			try
			{
				if (bz())
				{
					x(data);
				}
				else
				{
					data = BufferData(data);
					x(data);
				}
				pm(mp);
				((YHb)this).u(bs());
				// w is filled from hlt.B() unless it is already set, or a resume directory is in
				// use outside certificate-exchange mode.
				bool hasMic = hky.Length != 0 && cemMode != 1 && cemMode != 2 || w != null;
				if (!hasMic)
				{
					w = hlt.B();
				}
				if (g(hks))
				{
					hkx.q(".log","\r\nTransmission was successful.\r\n");
				}
				if (hmh != null)
				{
					inSituLogged = true;
					Y("",hmh.ind.e,false);
					if (hmh.ind.imo != null)
					{
						Y("",(uFS) hmh.ind.imo,false);
					}
				}
				l = new uPG(jY(), jk(), false);
				ProcessReceipt(false);
				if (g(hks))
				{
					if (!(hko.Equals("") || !hkp.Equals("")))
					{
						if (S.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol",StringComparison.Ordinal) != -1)
						{
							hkx.q(".log","The MDN was signed and was successfully verified.");
						}
						else
						{
							hkx.q(".log","The MDN was successfully verified.");
						}
					}
					else if (!hkp.Equals(""))
					{
						hkx.q(".log","Verification of receipt is pending an asynchronous MDN.");
					}
				}
			}
			catch (Exception ex)
			{
				failure = new uXP(ex);
			}
			finally
			{
				x((YSA) null);
				if (data != null)
				{
					try
					{
						data.rGv();
						data = null;
					}
					catch (IOException)
					{
					}
				}
				if (tempFile != null)
				{
					try
					{
						tempFile.k();
						tempFile = null;
					}
					catch (Exception)
					{
					}
				}
				// A non-null inherited ebu takes the place of any caught failure.
				if (ebu != null)
				{
					failure = ebu;
				}
				if (failure != null)
				{
					string message = failure.Y();
					hln = hln + "[AS2Sender] ERROR: " + message + "\r\n";
					if (g(hks))
					{
						hkx.q(".log","\r\n\r\nFAILURE: " + message);
					}
					if (g(hkt))
					{
						hkx.q(".err","FAILURE: " + message);
					}
					if (hmh != null && !inSituLogged)
					{
						if (hmh.ind.O != null)
						{
							for (int index = 0; index < hmh.ind.O.Count; index++)
							{
								uFz upload = (uFz) hmh.ind.O[index];
								Y(message,(uFS) upload,false);
							}
						}
						if (hmh.ind.imo != null)
						{
							Y(message,(uFS) hmh.ind.imo,false);
						}
						Y(message,hmh.inf,false);
						hln = hln + "[AS2Sender, InSitu] Results of moving file: " + hmi.Px(hmh);
					}
				}
				if (failure != null)
				{
					throw failure;
				}
			}
		}

		public YSA au(ViE buffer)
		{
			// Calls rGA on the buffer, then wraps buffer.rbS() in a ViA; IOExceptions become 751.
			try
			{
				buffer.rGA();
				return new ViA(buffer.rbS());
			}
			catch (IOException ex)
			{
				throw new uXP(ex, 751, "Error reading stream.");
			}
		}

		public static bool W(byte[] data, string encoding, ViE output)
		{
			// Inflates gzip- or deflate-encoded data into output and returns true. It returns
			// false without writing when data is empty, no encoding is named, or the encoding
			// mentions neither gzip nor deflate. For gzip the header is skipped first; for
			// deflate, inflation starts at offset 0.
			bool result;
			if (!(data != null && data.Length > 0 && !VXc.MN(encoding)))
			{
				result = false;
			}
			else
			{
				encoding = encoding.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (!(encoding.Contains("gzip") || encoding.Contains("deflate")))
				{
					result = false;
				}
				else
				{
					int offset = 0;
					if (encoding.Contains("gzip"))
					{
						byte[] header = data;
						bool valid;
						// A gzip header starts with the bytes 31 and 139, followed by compression
						// method 8 (deflate); anything else throws 102.
						if (header[offset++] == 31 && header[offset++] == 139)
						{
							valid = header[offset++] == 8;
						}
						else
						{
							valid = false;
						}
						if (!valid)
						{
							throw new uXP(102, "The GZIP header is invalid.");
						}
						int flags = header[offset++];
						if ((flags & 208) != 0)
						{
							throw new uXP(102, "The GZIP header is invalid.");
						}
						// Skips the four-byte modification time, then the extra-flags byte and the
						// OS byte.
						offset += 4;
						offset++;
						offset++;
						// Flags 4, 8, 16 and 2 mark optional parts, skipped in that order: an
						// extra field preceded by a two-byte little-endian length, a
						// zero-terminated name, a zero-terminated comment, and a two-byte header
						// CRC.
						if ((flags & 4) != 0)
						{
							int low = header[offset++];
							int high = header[offset++];
							int extraLength = low + (high << 8);
							for (int index = 0; index < extraLength; index++)
							{
								offset++;
							}
						}
						if ((flags & 8) != 0)
						{
							bool more;
							do
							{
								more = offset < header.Length && header[offset++] != 0;
							}
							while (more);
						}
						if ((flags & 16) != 0)
						{
							bool more;
							do
							{
								more = offset < header.Length && header[offset++] != 0;
							}
							while (more);
						}
						if ((flags & 2) != 0)
						{
							offset++;
							offset++;
						}
					}
					VcT inflater = new VcT();
					byte[] chunk = new byte[65536];
					inflater.f(data,offset,data.Length - offset);
					int read;
					// Reads repeatedly until the inflater's u() reports 0.
					do
					{
						read = inflater.L(chunk,0,chunk.Length);
						output.Qo(chunk,0,read);
					}
					while (inflater.u() > 0);
					result = true;
				}
			}
			return result;
		}

		public void aH(uST request)
		{
			// aH and aI let a caller supply the InSitu request and info directly instead of
			// through settings.
			hmh = request;
		}

		public void aI(uSO info)
		{
			hmi = info;
		}

		protected void Y(string message, uFS item, bool receipt)
		{
			// Writes one InSitu status or upload file under hmi.I(). The name is item.w, then
			// "_send" when originator and recipient are the same non-empty id, then ".uld" for uFz
			// items, ".sts" for receipts, or "_P.sts" or "_N.sts" for an empty or non-empty
			// message. For example, item.w "t1", hkm = D = "A" and an empty message give
			// "<dir>t1_send_P.sts". Items whose t is uFF.b are skipped when the message is empty.
			string path = hmi.I();
			if (item.t == uFF.b && message.Equals(""))
			{
				return;
			}
			path = path + item.w;
			if (!(!hkm.Equals(D) || hkm.Equals("")))
			{
				path = path + "_send";
			}
			if ((object) item is uFz)
			{
				path = path + ".uld";
			}
			else if (receipt)
			{
				path = path + ".sts";
			}
			else
			{
				path = path + (message.Equals("") ? "_P.sts" : "_N.sts");
			}
			byte[] content;
			// For upload items, the raw sent bytes come from hmf when e is uFF.r. Otherwise the
			// content is a file from the payload directory when the request lists several
			// payloads, or else the payload bytes or payload file.
			if ((object) item is uFz && !receipt)
			{
				if (((uFz)(object) item).e == uFF.r)
				{
					content = hmf.k();
				}
				else if (hmh.ina.Count > 1)
				{
					try
					{
						uFz upload = (uFz)(object) item;
						// upload.D is a one-based index into hmh.ina.
						int index = upload.D - 1;
						string name = (string) hmh.ina[index];
						FileStream input = new FileStream(System.IO.Path.Combine(mq,name),FileMode.Open,FileAccess.Read);
						content = new byte[input.Length];
						input.Read(content,0,(int) input.Length);
						input.Close();
					}
					catch
					{
						content = null;
					}
				}
				else if (e.riC() != null && e.riC().Length > 0)
				{
					content = e.riC();
				}
				else if (e.riU() != null)
				{
					FileStream input = new FileStream(e.riU(),FileMode.Open,FileAccess.Read);
					content = new byte[input.Length];
					input.Read(content,0,(int) input.Length);
					input.Close();
				}
				else
				{
					content = null;
				}
			}
			else if ((object) item is uFz && receipt && !processingAsyncReceipt)
			{
				// Synchronous receipts use hmg or the MDN fields from l.I(). Asynchronous ones use
				// the MDN headers (for uFF.r items) followed by its body.
				if (((uFz)(object) item).e == uFF.r)
				{
					content = hmg.k();
				}
				else
				{
					content = VXc.MG(l.I());
				}
			}
			else if ((object) item is uFz && receipt && processingAsyncReceipt)
			{
				VXi buffer = new VXi();
				if (((uFz)(object) item).e == uFF.r)
				{
					buffer.B(VXc.MG(l.q() + "\r\n"));
				}
				buffer.B(l.O());
				content = buffer.k();
			}
			else
			{
				// All other items store the message text itself.
				content = VXc.MG(message);
			}
			// Nothing is written when no content could be found.
			if (content == null)
			{
				return;
			}
			// FileMode.Create overwrites any existing file of the same name.
			FileStream output = new FileStream(path,FileMode.Create,FileAccess.Write,FileShare.None);
			output.Write(content,0,content.Length);
			output.Close();
		}

		/// <summary>
		/// Log category names checked by g; N enables all of them.
		/// </summary>
		protected internal static string N = "all";
		protected internal static string hks = "status";

		protected internal static string hkt = "errors";
		protected internal static string o = "request";
		protected internal static string X = "payload";
		protected internal static string G = "mdn";
		protected internal static string hku = "etag";
	}
}
