/*
 * Turns a comma-separated option string into test flags and renders them back as text, and keeps
 * one HTTP request channel per session slot with reset and persistent-auth handling. Server
 * certificates arrive through OnCertificateReceived, which checks them against the configured
 * "sslcert" value by fingerprint-style candidates or an RSA public key, logs each outcome and
 * stores the data that Report later emits as "ssl:" and "error#" entries. ExpectationRules watches
 * response paths while a capture is open, sorting values into status codes, ignored statuses and
 * messages, and BuildMessage turns them into one SinkException. ScopeStack holds a stack of
 * ScopeFrame trees and can write the same name, value or pair into every open frame at once.
 */
using QueryEngine;

namespace QueryEngine {
	using System;
	using System.Data;
	using System.Windows.Forms;
	using System.Security.Cryptography.X509Certificates;
	using System.Net.Security;
	using Globalization = System.Globalization;

/// <summary>
/// Test options for one HTTP test file: boolean switches, skip lists and the line separator
/// detected in the file, filled by Parse and rendered back by ToString.
/// </summary>
internal class TestSpec {

	public bool HasStatusCode = false;
	public bool HasResponseHeaders = false;
	public bool HasRequestHeaders = false;
	public bool HasResponseLines = false;
	public bool HasRequestLines = false;
	public bool ValidateUrl = false;
	public bool ValidateHttpMethod;
	public bool CaseSensitive = false;
	public bool? OptionalFlag = null;
	public bool IgnoreOrder = false;
	public string SkipHeaders;
	public bool ValidateRequestHeaders;
	public bool EncodeRequest;
	public string SkipUrlParameters;
	public string SkipRequestElements;
	public string LineSeparator;
	public string HttpTestFile;
	public bool EncodeResponse = false;
	public bool ResetConnection = false;
	public bool Interrupted = false;
	public bool? OptionalToggle = null;
	public string SpareOption;
	public string SpareOptionA;
	public string SpareOptionB;
	public FeedBuffer ExtraData = new FeedBuffer();

	/// <summary>
	/// The file is read only when the FileSource check is true, so a missing file leaves content
	/// null and the separator at Environment.NewLine. With no options at all, only request and
	/// response lines are compared.
	/// </summary>
	public static TestSpec Parse(string path, string options) {
		 
		string content = null;
	
		TestSpec spec = new TestSpec();
		bool exists = new FileSource(path).O();

		if (exists)
			content = StringUtil.X(path, "utf-8");

		spec.LineSeparator = Environment.NewLine;
		if (exists) {
			// A file that lacks Environment.NewLine but holds "\n" is taken as LF-only; for
			// example, on a system whose NewLine is "\r\n", an LF-only file gets "\n" here. A file
			// with neither keeps the platform default.
			if (!content.Contains(Environment.NewLine)) {
				if (content.Contains("\n")) {
					// It's a LF character
					spec.LineSeparator = "\n";
				}
			}
		}

		spec.HttpTestFile = path;

		if (!StringUtil.yv(options)) {
			spec.HasRequestLines = true;
			spec.HasResponseLines = true;
		} else {
			// Each piece is checked against the keywords in order and the first match wins; an
			// unknown piece is ignored and a repeated one just sets the same flag again.
			string[] parts = StringUtil.Af(options, ",");
			foreach (string part in parts) {
				if (StringUtil.Qn(part, "StatusCode")) {
					spec.HasStatusCode = true;
				} else if (StringUtil.Qn(part, "RequestHeaders")) {
					spec.HasRequestHeaders = true;
				} else if (StringUtil.Qn(part, "ResponseHeaders")) {
					spec.HasResponseHeaders = true;
				} else if (StringUtil.Qn(part, "RequestLines")) {
					spec.HasRequestLines = true;
				} else if (StringUtil.Qn(part, "ResponseLines")) {
					spec.HasResponseLines = true;
				} else if (StringUtil.Qn(part, "ValidateUrl")) {
					spec.ValidateUrl = true;
				} else if (StringUtil.Qn(part, "ValidateHttpMethod")) {
					spec.ValidateHttpMethod = true;
				} else if (StringUtil.Qn(part, "ValidateRequestHeaders")) {
					spec.ValidateRequestHeaders = true;
				} else if (StringUtil.Qn(part, "IgnoreOrder")) {
					spec.IgnoreOrder = true;
				} else if (StringUtil.Qn(part, "CaseInsensitive")) {
					spec.CaseSensitive = true;
				} else if (StringUtil.Qn(part, "EncodeRequest")) {
					spec.EncodeRequest = true;
				} else if (StringUtil.Qn(part, "EncodeResponse")) {
					spec.EncodeResponse = true;
				} else if (StringUtil.Qn(part, "RessetConnection")) {
					spec.ResetConnection = true;
				} else if (StringUtil.Qn(part, "Interrupted")) {
					spec.Interrupted = true;
				} else if (StringUtil.FS(part, "SkipURLParameters=", true)) {
					// The offset passed equals the length of the matched prefix:
					// "SkipURLParameters=" has 18 characters, "SkipRequestElements=" 20 and
					// "SkipHeaders=" 12.
					spec.SkipUrlParameters = StringUtil2.S(part, 18);
				} else if (StringUtil.FS(part, "SkipRequestElements=", true)) {
					spec.SkipRequestElements = StringUtil2.S(part, 20);
				} else if (StringUtil.FS(part, "SkipHeaders=", true)) {
					spec.SkipHeaders = StringUtil2.S(part, 12);
				}
			}
		}

		return spec;
	}



	/// <summary>
	/// Writes each set flag by its option keyword, then LineSeparator, HttpTestFile and the two
	/// skip lists as key=value, in a fixed order and joined by commas. SkipHeaders is not part of
	/// the output.
	/// </summary>
	public override string ToString() {
		TextBuilder builder = new TextBuilder();

		if (HasStatusCode)
			builder.NV("StatusCode");
		if (HasRequestHeaders) {
			AppendSeparator(builder);
			builder.NV("RequestHeaders");
		}
		if (HasResponseHeaders) {
			AppendSeparator(builder);
			builder.NV("ResponseHeaders");
		}
		if (HasRequestLines) {
			AppendSeparator(builder);
			builder.NV("RequestLines");
		}
		if (HasResponseLines) {
			AppendSeparator(builder);
			builder.NV("ResponseLines");
		}
		if (ValidateUrl) {
			AppendSeparator(builder);
			builder.NV("ValidateUrl");
		}
		if (ValidateHttpMethod) {
			AppendSeparator(builder);
			builder.NV("ValidateHttpMethod");
		}
		if (IgnoreOrder) {
			AppendSeparator(builder);
			builder.NV("IgnoreOrder");
		}
		if (ValidateRequestHeaders) {
			AppendSeparator(builder);
			builder.NV("ValidateRequestHeaders");
		}
		if (CaseSensitive) {
			AppendSeparator(builder);
			builder.NV("CaseInsensitive");
		}
		if (EncodeRequest) {
			AppendSeparator(builder);
			builder.NV("EncodeRequest");
		}
		if (EncodeResponse) {
			AppendSeparator(builder);
			builder.NV("EncodeResponse");
		}
		if (ResetConnection) {
			AppendSeparator(builder);
			builder.NV("RessetConnection");
		}
		if (Interrupted) {
			AppendSeparator(builder);
			builder.NV("Interrupted");
		}
		if (!StringUtil.yv(LineSeparator)) {
			AppendSeparator(builder);
			builder.NV("LineSeparator=").NV(LineSeparator);
		}
		if (!StringUtil.yv(HttpTestFile)) {
			AppendSeparator(builder);
			builder.NV("HttpTestFile=").NV(HttpTestFile);
		}
		if (!StringUtil.yv(SkipUrlParameters)) {
			AppendSeparator(builder);
			builder.NV("SkipURLParameters=").NV(SkipUrlParameters);
		}
		if (!StringUtil.yv(SkipRequestElements)) {
			AppendSeparator(builder);
			builder.NV("SkipRequestElements=").NV(SkipRequestElements);
		}
		string text = builder.ToString();


		return text;
	}



	/// <summary>
	/// Writes a comma only once builder.k() is above zero, so no comma comes before the first
	/// entry.
	/// </summary>
	private void AppendSeparator(TextBuilder builder) {
		if (builder.k() > 0)
			builder.NV(",");
	}

} // internal class TestSpec



/// <summary>
/// One request channel bound to a URL and a slot number, with a byte count and an authenticated
/// flag kept next to it.
/// </summary>
internal class ConnectionSession {

	private string url;
	private long transferredBytes;
	private int slot;
	private bool authenticated;
	private SecureRequestChannel channel;

	public ConnectionSession(string address, int slotNumber) {
		url = address;
		channel = new SecureRequestChannel(null);
		slot = slotNumber;

		// The keep-alive and preserve-connection options are set only when an address is given; a
		// null or empty address leaves the channel with its defaults.
		if (url != null && url.Length > 0) {
			channel.qo("KeepAlive=True");
			channel.qo("PreserveConnection=true");
		}

		authenticated = false;
	}



	public bool IsAuthenticated() {
		bool result = authenticated;


		return result;
	}



	public string GetUrl() {
		string result = url;


		return result;
	}



	public long GetTransferredBytes() {
		long result = transferredBytes;


		return result;
	}



	public bool IsReady() {
		bool result = channel.M() && channel.u();


		return result;
	}



	public string GetBody() {
		string result = channel.jM();


		return result;
	}



	public string GetStatusLine() {
		string result = channel.jr();


		return result;
	}



	public string GetHeaders() {
		string result = channel.n();


		return result;
	}



	/// <summary>
	/// The host and scheme are taken from the parsed URI before the full address goes to the
	/// channel; System.Uri throws on a null, relative or malformed address, and then oE is never
	/// reached.
	/// </summary>
	public void SetUrl(string address) {
		ApplyUri(address);
		channel.oE(address);
	}



	public void SetProxy(string proxy) {
		channel.qB(proxy);
	}



	public void SetHost(string host) {
		channel.oD(host);
	}



	/// <summary>
	/// Returns the same channel the session owns, not a new one, so calls made on the result change
	/// this session.
	/// </summary>
	public SecureRequestChannel Attach(IBodyFormatter formatter) {
		channel.B(formatter);
		SecureRequestChannel result = channel;


		return result;
	}



	/// <summary>
	/// A negative count leaves transferredBytes as it was; zero or more replaces it. The formatter
	/// is detached before the reset option is sent.
	/// </summary>
	public void Reset(long bytes) {
		if (bytes >= 0) {
			transferredBytes = bytes;
		}

		channel.B(null);
		channel.qo("ResetTransferredData");
		bool persistentAuth = false;
		int index = 0;
		// The headers are scanned for "Persistent-Auth" before channel.Y and channel.jY run, and
		// the result is applied after them. If the header appears more than once, the last one
		// decides.
		while (index < channel.h()) {
			string header = channel.ox(index);
			if (header.Equals("Persistent-Auth")) {
				string value = channel.oM(index);
				persistentAuth = StringUtil2.k(value, "true");
			}
			index++;
		}
		channel.Y();
		channel.jY();

		if (persistentAuth) {
			channel.qo("PostDataAfterNegotiate=false");
		}
	}


	/// <summary>
	/// Passes zero, so the byte count is cleared rather than kept.
	/// </summary>
	internal void Reset() {
		Reset(0);
	}


	internal void MarkAuthenticated() {
		authenticated = true;
	}


	/// <summary>
	/// A ConnectionRefusedException from detaching or from M(false) is dropped, so closing never
	/// throws that exception to the caller.
	/// </summary>
	internal void Close() {
		try {
			channel.B(null);
			channel.M(false);
		} catch (ConnectionRefusedException) {
		}
	}


	/// <summary>
	/// Uses only Host and Scheme from the URI; the port, path and query are left to the address set
	/// afterwards.
	/// </summary>
	private void ApplyUri(string address) {
		System.Uri uri = new System.Uri(address);
		channel.oz(uri.Host);
		channel.oC(uri.Scheme);
	}

} // internal class ConnectionSession


/// <summary>
/// Checks a server certificate during the handshake, keeps its errors and log lines, and later
/// writes certificate details and errors into the settings context.
/// </summary>
internal class SslCertificateChecker {
	protected internal CellBatch logEntries = new CellBatch();
	protected internal RequestContext2 settings = null;
	protected internal byte[] certData = null;
	protected internal CellBatch errors = new CellBatch();
	protected internal bool isValid = true;
	private string effectiveDate = null;
	private string expirationDate = null;
	private string issuer = null;
	private string subject = null;
	private string serialNumber = null;

	private bool includeSslDetails = true;
	/// <summary>
	/// Details come first, then errors, then settings.Nb; ReportTo keeps that order and ends with
	/// settings.HT instead.
	/// </summary>
	public void Report() {
		if (includeSslDetails)
			ReportSslDetails();
		ReportErrors();
		settings.Nb();
	}



	public void ReportTo(string target, string detail) {
		if (includeSslDetails)
			ReportSslDetails();
		ReportErrors();
		settings.HT(target, detail);
	}



	public void ReportSslDetails() {
		if (certData != null && certData.Length > 0) {
			// A null subject marks the details as not yet read, so the certificate is parsed once
			// and later calls reuse the cached fields.
			if (subject == null) {
				aca certificate = new aca();
				certificate.n(certData);
				effectiveDate = certificate.d();
				issuer = certificate.u();
				serialNumber = certificate.E();
				expirationDate = certificate.S();
				subject = certificate.X();
			}

			settings.HA("ssl:effectivedate", effectiveDate);
			settings.HA("ssl:expirationdate", expirationDate);
			settings.HA("ssl:issuer", issuer);
			settings.HA("ssl:subject", subject);
			settings.HA("ssl:serialnum", serialNumber);
		}

		if (!StringUtil.yv(settings.Qz("")) && NumberParser.X(settings.Qz("")) && logEntries != null) {
			for (int index = 0; index < logEntries.u(); index++) {
				settings.HA("ssl:status#", (string)logEntries.k(index));
			}
		}
	}



	/// <summary>
	/// Errors are written only when the last validation failed; any messages recorded while the
	/// certificate was accepted stay unreported.
	/// </summary>
	public void ReportErrors() {
		if (errors != null && !isValid) {
			for (int index = 0; index < errors.u(); index++) {
				settings.HA("error#", (string)errors.k(index));
			}
		}
	}



	public static void LogValidation(string logFile, string sslCert, byte[] certificate, bool accepted) {
		LogCertificateResult(null, logFile, sslCert, certificate, accepted);
	}



	/// <summary>
	/// Placeholders map to the array: {0} the configured cert, {1} the server certificate as given
	/// by StringUtil.GO, {2} the accepted flag, {3} and {4} the tags, {5} the query id. Any
	/// exception is dropped so that logging cannot change the validation result.
	/// </summary>
	public static void LogCertificateResult(string queryId, string logFile, string sslCert, byte[] certificate, bool accepted) {
		try {
			if (!StringUtil.yv(logFile)) {
				queryId = StringUtil.Qs(queryId, " ");
				LogSink sink = LogSink.Find(logFile);

				if (sink != null)
					sink.WriteTaggedFormatted(4, "[{5}|Q-Id]\t[{3}|{4}] Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new string[] { sslCert, StringUtil.GO(certificate), StringUtil.cs(accepted), "SSL ", "Certif", queryId }, "SSL ", "Certif");
			}
		} catch (System.Exception) {
			// Catch any exceptions so nothing bad happens.
		}
	}



	/// <summary>
	/// Writes a heading line, then one line per certificate with its index, for example "Server
	/// Cert0: [...]" then "Server Cert1: [...]". A null list or missing sink writes nothing.
	/// </summary>
	public static void LogCertificateChain(string logFile, TypedList<byte[]> certificates, bool server) {
		try {
			if (!StringUtil.yv(logFile)) {
				LogSink sink = LogSink.Find(logFile);
				if (sink != null && certificates != null) {
					TextBuilder builder = new TextBuilder();
					if (server) {
						builder.NV("Server Certs:\r\n");
					} else {
						builder.NV("Client Certs:\r\n");
					}

					for (int index = 0; index < certificates.CountItems(); index++) {
						if (server) {
							builder.NV("Server Cert");
						} else {
							builder.NV("Client Cert");
						}
						builder.NV(StringUtil.mw("{0}: [{1}]\r\n", new string[] { index + "", StringUtil.GO(certificates.GetAt(index)) }));
					}

					sink.WriteTagged(5, builder.ToString(), "SSL ", "Certif");
				}
			}
		} catch (System.Exception) {
			// Catch any exceptions so nothing bad happens.
		}
	}



	/// <summary>
	/// With no context the caller's accepted flag is returned unchanged; otherwise the "sslcert"
	/// and "logfile" settings drive the check with no query id.
	/// </summary>
	public static bool ValidateCertificate(RequestContext2 context, byte[] certificate, bool accepted) {
		bool result = accepted;

		if (context == null) {
			return result;
		} else {
			string sslCert = context.Qz("sslcert");
			string logFile = context.Qz("logfile");
			bool valid = ValidateCertificateChain(null, sslCert, logFile, certificate, accepted);
			return valid;
		}
	}



	/// <summary>
	/// Returns true on the first match and logs it; when nothing matches, or parsing throws, the
	/// result is false and the parsed chain, if there is one, is logged as server certificates.
	/// </summary>
	public static bool ValidateCertificateChain(string queryId, string sslCert, string logFile, byte[] certificate, bool accepted) {
		bool valid = false;

		string expected = sslCert;
		TypedList<byte[]> chain = null;

		try {
			// A null or empty value, or "trusted" in any case, defers to the accepted flag from
			// the handshake.
			if (expected != null && expected.Length > 0 && !expected.ToLower().Equals("trusted")) {
				// "*" accepts any certificate without parsing it.
				if (expected.Equals("*")) {
					LogCertificateResult(queryId, logFile, expected, certificate, true);
					return true;
				} else {
					// The collector gathers every certificate the reader reports from the given
					// data; if none are added its list stays null, CountItems then throws inside
					// the try, and the method returns false.
					CertificateCollector collector = new CertificateCollector();
					aca reader = new aca(collector);
					reader.E(9);
					reader.k(certificate);
					reader.q();
					chain = collector.GetCertificates();
					string normalized = "";

					// Spaces and colons are removed and ";" separates candidates; for example
					// "AB:CD EF;1234" becomes "ABCDEF;1234" and then the candidates "ABCDEF" and
					// "1234".
					normalized = expected.Replace(" ", "").Replace(":", "");

					aca current = new aca();
					string[] candidates;
					if (normalized.IndexOf(";") > -1)
						candidates = StringUtil2.L(normalized, ";");
					else
						candidates = new string[] { normalized };

					// Each candidate is compared with both the t() and a() values of every
					// certificate in the chain, candidate by candidate, so the first candidate is
					// tried against the whole chain before the second.
					foreach (string candidate in candidates) {
						for (int index = 0; index < chain.CountItems(); index++) {
							current.n();
							current.n(chain.GetAt(index));

							if (StringUtil2.k(candidate, current.t())) {
								LogCertificateResult(queryId, logFile, expected, certificate, true);
								return true;
							} else if (StringUtil2.k(candidate, current.a())) {
								LogCertificateResult(queryId, logFile, expected, certificate, true);
								return true;
							}
						}
					}

					// The PEM text is read from the original value, not the normalized one; a
					// match means a chain entry and a parsed key are equal by StringUtil.Hm, and
					// it is logged through LogValidation with a null query id.
					if (expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----")) {
						CertificateCollector keyCollector = new CertificateCollector();
						current.n();
						current.X(keyCollector);
						current.E(9);
						current.O(expected);
						current.q();

						TypedList<byte[]> keys = keyCollector.GetCertificates();

						for (int index = 0; index < chain.CountItems(); index++) {
							for (int keyIndex = 0; keyIndex < keys.CountItems(); keyIndex++) {
								if (StringUtil.Hm(chain.GetAt(index), keys.GetAt(keyIndex))) {
									LogValidation(logFile, expected, certificate, true);
									return true;
								}
							}
						}
					}
				}
			} else {
				LogCertificateResult(queryId, logFile, expected, certificate, accepted);
				return accepted;
			}
		} catch (System.Exception) {
			// Any parsing or comparison exception counts as a rejection.
			valid = false;
		}

		if (chain != null) {
			LogCertificateChain(logFile, chain, true);
		}

		return (valid);
	}



	/// <summary>
	/// Receives reader callbacks and keeps only the data handed to AddCertificate, in arrival
	/// order; every other callback is ignored.
	/// </summary>
	private sealed class CertificateCollector : acO {
		private TypedList<byte[]> certificates;



		public TypedList<byte[]> GetCertificates() {
			TypedList<byte[]> result = this.certificates;


			return result;
		}



		public void OnData(byte[] data, string name, string label, string value, int start, int length) {
		}



		/// <summary>
		/// The list is created on the first certificate, so GetCertificates returns null until one
		/// arrives.
		/// </summary>
		public void AddCertificate(byte[] data, string name, string label, string value, bool last) {
			if (this.certificates == null) {
				this.certificates = new TypedList<byte[]>();
			}

			this.certificates.Add(data);
		}



		public void OnHeader(int code, string text) {
		}



		public void OnBody(string name, int start, string value, int length) {
		}



		public void OnText(string text) {
		}



		public void OnEnd(int code, string name, string value) {
		}
	}


	public void OnWarningMessage(string name, int code, string message) {
	}



	public void OnInfoMessage(string name, string message) {
	}



	/// <summary>
	/// Any exception from the settings lookups or from writing the entry is dropped.
	/// </summary>
	public void LogMessage(int level, string message) {
		try {
			bool show = StringUtil.yv(settings.Qz("showlog"));
			if (!show) {
				show = NumberParser.X(settings.Qz("showlog"));
				if (show) {
					settings.HA("log#", message);
				}
			}
		} catch (System.Exception) {
			// Catch any exceptions.
		}
	}



	public void OnStatus(int status) {
	}



	public void OnProgress(int direction, long bytes, int percent) {
	}



	public void OnDataReceived(int direction, long bytes, int percent, string text) {
	}



	public void OnCompleted(int status) {
	}



	/// <summary>
	/// Errors are kept for ReportErrors, which writes them only after a failed validation.
	/// </summary>
	public void RecordError(int code, string message) {
		errors.Add(message);
	}



	/// <summary>
	/// The result is written back into accepted[0] so the caller sees the decision, and the
	/// certificate is kept for ReportSslDetails. If the array is empty, the exception is dropped
	/// and certData is not updated.
	/// </summary>
	public void OnCertificateReceived(byte[] certificate, string subjectName, string issuerName, string status, bool[] accepted) {
		try {
			isValid = accepted[0] = ValidateCertificate(settings, certificate, accepted[0]);
			certData = certificate;
		} catch (System.Exception) {
			// Catch any exceptions
		}
	}



	/// <summary>
	/// The message is kept in logEntries before any file logging, so it stays available to
	/// ReportSslDetails even when the sink throws SinkException.
	/// </summary>
	public void LogLine(string message) {
		logEntries.Add(message);
		try {
			string logFile = settings.Qz("logfile");
			if (!StringUtil.yv(logFile)) {
				LogSink sink = LogSink.Find(logFile);
				// With a connection id, the id fills the query-id slot; otherwise that slot is
				// written as a blank.
				if (!StringUtil.yv(settings.Qz("connectionid"))) {
					sink.WriteTaggedFormatted(5, "[{0}|Q-Id]\t[{2}|{3}] {1}", new string[] { settings.Qz("connectionid"), message, "SSL ", "Certif" }, "SSL ", "Certif");
				} else {
					sink.WriteTaggedFormatted(5, "[ |Q-Id]\t[{2}|{3}] {1}", new string[] { settings.Qz("connectionid"), message, "SSL ", "Certif" }, "SSL ", "Certif");
				}
			}
		} catch (SinkException) {
		}
	}



	protected virtual void ApplySettings(RequestContext2 context) {
	}
} // internal class SslCertificateChecker

/// <summary>
/// Stack of output frames; top is the index of the last frame, so an empty stack has top -1 and
/// Count is top + 1.
/// </summary>
internal class ScopeStack {

	private ValueList<ScopeFrame> frames;
	private int top = -1;
	private bool formatted = true;
	private bool collapseEmpty = true;
	public ScopeStack() {
		frames = new ValueList<ScopeFrame>();
		top = -1;
	}



	public bool IsEmpty() {
		bool result = top < 0;


		return result;
	}



	public int Count() {
		int result = top + 1;


		return result;
	}



	/// <summary>
	/// Every frame is created with formatted output and empty collapsing switched on.
	/// </summary>
	public void Push(string name) {
		frames.Add(new ScopeFrame(name, formatted, collapseEmpty));
		top++;
	}



	/// <summary>
	/// Closes the top frame's tree before removing it; this needs a frame that has had at least one
	/// write, since Close reads its current node.
	/// </summary>
	public void Pop() {
		frames.h(top).Close();

		frames.W(top);
		top--;
	}


	/// <summary>
	/// Returns the top frame's IsEmpty value, so true means the top frame has no open content.
	/// </summary>
	public bool TopHasValue() {
		bool result = frames.h(top).IsEmpty();


		return result;
	}


	public string TopName() {
		string result = frames.h(top).GetValue();


		return result;
	}



	public string TopText() {
		string result = frames.h(top).ToString();


		return result;
	}



	/// <summary>
	/// This and the other methods below apply the same call to every open frame, bottom to top, so
	/// each one receives the same structure.
	/// </summary>
	public void SetAllNames(string name) {
		for (int index = 0; index <= top; index++) {
			frames.h(index).WriteName(name);
		}
	}



	public void CloseAll() {
		for (int index = 0; index <= top; index++) {
			frames.h(index).CloseNode();
		}
	}


	public void AppendAll(string value) {
		for (int index = 0; index <= top; index++) {
			frames.h(index).WriteValue(value);
		}
	}


	public void ResetAll() {
		for (int index = 0; index <= top; index++) {
			frames.h(index).CloseValue();
		}
	}


	public void AddPairAll(string key, string value) {
		for (int index = 0; index <= top; index++) {
			frames.h(index).WritePair(key, value);
		}
	}
} // internal class ScopeStack


/// <summary>
/// Rules that pick values out of a response by path: values matching the rules become status codes,
/// ignored statuses or messages, and a keyed rule can stand as the whole error.
/// </summary>
internal class ExpectationRules : IPathListener {

	protected internal ValueList<string> headerRules = new ValueList<string>();
	protected internal ValueList<string> valueRules = new ValueList<string>();
	protected internal ValueList<string> responseRules = new ValueList<string>();
	protected internal ValueList<string> negativeValueRules = new ValueList<string>();
	protected internal ValueList<string> leadRules = new ValueList<string>();
	protected internal ValueList<string> flagRules = new ValueList<string>();
	protected internal ValueList<string> keyRules = new ValueList<string>();
	protected internal ValueList<ParseErrorInfo> ruleItems = new ValueList<ParseErrorInfo>();
	protected internal static readonly string DefaultStatus = "500";

	private ValueList<string> statusCodes = new ValueList<string>();
	private ValueList<string> ignoredStatuses = new ValueList<string>();
	private ValueList<string> messages = new ValueList<string>();
	private ParseErrorInfo matchedRule = null;
	private bool capturing = false;
	private string capturePrefix = null;
	private string captureStart = null;

	/// <summary>
	/// A matched keyed rule wins outright. Otherwise no messages gives null; for example, messages
	/// "Not found" and "Gone." with codes 404 and 410 give status 404 and "[404] Not found. [410]
	/// Gone. ".
	/// </summary>
	public virtual SinkException BuildMessage() {
		SinkException error = null;

		if (matchedRule != null) {
			return matchedRule;
		}

		// With no status codes the status stays at DefaultStatus "500" and every message is joined
		// without brackets.
		if (messages.k() > 0) {
			string status = DefaultStatus;
			TextBuilder text = new TextBuilder();

			if (statusCodes.k() > 0) {
				status = statusCodes.h(0);
				// Codes and messages are paired by index up to the shorter list, so with three
				// messages and two codes the third message is left out.
				int count = System.Math.Min(messages.k(), statusCodes.k());
				for (int index = 0; index < count; index++) {
					string code = statusCodes.h(index);
					string message = messages.h(index);
					text.NV("[").NV(code).NV("] ").NV(message).NV(((message.EndsWith(".")) ? " " : ". "));
				}
			} else {
				foreach (string message in messages) {
					text.NV(message).NV(((message.EndsWith(".")) ? " " : ". "));
				}
			}

			// When the chosen status matches any ignored status, no error is raised at all.
			foreach (string ignored in ignoredStatuses) {
				if (StringUtil.Qn(status, ignored)) {
					return null;
				}
			}

			error = new SinkException(status, text.ToString());
		}

		return (error);
	}



	/// <summary>
	/// Opens a capture at the first path seen, or at the first that starts with capturePrefix when
	/// one is set, and remembers it so the capture can end there.
	/// </summary>
	public void CaptureResponse(TextBuilder path) {
		string text = path.ToString();
		if (!capturing && (capturePrefix == null || text.StartsWith(capturePrefix))) {
			capturing = true;
			captureStart = text;
		}
	}



	/// <summary>
	/// Values are checked only while a capture is open; seeing the starting path again closes it,
	/// after its own value has been checked.
	/// </summary>
	public void CheckResponse(TextBuilder path, string value) {
		if (capturing) {
			string text = path.ToString();
			if (value != null) {
				ApplyRules(text, value);
			}

			// The capture ends only on the exact path it started at, so nested paths keep it open.
			if (text.Equals(captureStart)) {
				capturing = false;
			}
		}
	}



	/// <summary>
	/// keyRules and ruleItems are parallel lists: the rule at a key's index is tested with CONTAINS
	/// or exact equality, and a later match replaces an earlier one.
	/// </summary>
	private void ApplyRules(string path, string value) {
		if (keyRules != null && keyRules.Contains(path)) {
			ParseErrorInfo rule = ruleItems.h(keyRules.IndexOf(path));
			if (StringUtil.Qn(rule.GetOperator(), "CONTAINS")) {
				if (value.Contains(rule.GetText())) {
					matchedRule = rule;
				}
			} else if (value.Equals(rule.GetText())) {
				matchedRule = rule;
			}
		}

		// Empty values are skipped for the three lists; a non-empty value can land in more than
		// one list if its path matches several rule sets.
		if (value.Length > 0) {
			if (!StringUtil.yv(FindRule(path, valueRules, leadRules))) {
				statusCodes.Add(StringUtil.Tv(value));
			}

			if (!StringUtil.yv(FindRule(path, headerRules, this.negativeValueRules))) {
				ignoredStatuses.Add(StringUtil.Tv(value));
			}

			if (!StringUtil.yv(FindRule(path, responseRules, flagRules))) {
				messages.Add(StringUtil.Tv(value));
			}
		}
	}



	/// <summary>
	/// Exact rules are tried first through StringUtil.Qn, then patterns through StringUtil.HQ; the
	/// first hit is returned and null means no rule applies.
	/// </summary>
	private static string FindRule(string path, ValueList<string> exactRules, ValueList<string> patternRules) {
		foreach (string rule in exactRules) {
			if (StringUtil.Qn(rule, path)) {
				return rule;
			}
		}

		foreach (string pattern in patternRules) {
			if (StringUtil.HQ(pattern, path)) {
				return pattern;
			}
		}

		return null;
	}

} // internal class ExpectationRules

/// <summary>
/// Builds one tree of JsonNodeItem nodes, with current as the write cursor; kind records whether
/// the root holds names, values or both.
/// </summary>
internal sealed class ScopeFrame {

	private string name = "";
	public static int LiteralKind = 0;
	public static int NamedKind = 1;
	public static int MixedKind = 2;
	private int kind = NamedKind;
	private JsonNodeItem current = null;
	private bool empty = true;
	private bool formatted = true;
	private bool collapseEmpty = true;

	public ScopeFrame(string frameName, bool formattedOutput, bool collapse) {
		name = frameName;
		formatted = formattedOutput;
		collapseEmpty = collapse;
	}



	public string GetValue() {
		string result = name;


		return result;
	}



	public bool IsEmpty() {
		bool result = this.empty;


		return result;
	}



	/// <summary>
	/// Renders from the cursor node, not necessarily the root, so the text depends on how far the
	/// cursor has been moved back up.
	/// </summary>
	public override string ToString() {
		TextBuilder builder = new TextBuilder();

		current.h("", builder, formatted);

		// When builder.k() is 2 and the two characters are "[]" or "{}", an empty string is
		// returned, so an empty container writes nothing.
		if (collapseEmpty && builder.k() == 2) {
			if (builder.B(0) == '[' && builder.B(1) == ']') {
				return "";
			} else if (builder.B(0) == '{' && builder.B(1) == '}') {
				return "";
			}
		}

		string text = builder.ToString();

		return text;
	}



	/// <summary>
	/// Needs at least one earlier WriteName or WriteValue, since current is null until then.
	/// </summary>
	public void Close() {
		current.ClearChildNodes();
	}



	/// <summary>
	/// The first name creates the root; each later name adds a child under the cursor and moves
	/// into it, so names nest until CloseNode is called.
	/// </summary>
	public void WriteName(string label) {
		if (current == null) {
			current = new JsonNodeItem(NodeTypeCodes.ValueRoot);
			kind = NamedKind;
		} else {
			JsonNodeItem child = new JsonNodeItem(NodeTypeCodes.ValueRoot);
			child.SetParent(current);
			current.AddChildNode(child);
			current = child;
		}

		current.SetLabel(label);
		this.empty = false;
	}



	/// <summary>
	/// Moves the cursor up one level; at the root it stays in place and the frame is marked empty.
	/// </summary>
	public void CloseNode() {
		if (current.GetParent() != null) {
			current = current.GetParent();
		} else {
			this.empty = true;
		}
	}



	/// <summary>
	/// A value on a new frame makes an array root; a value added directly under a name root marks
	/// the frame as mixed before nesting a child.
	/// </summary>
	public void WriteValue(string label) {
		if (current == null) {
			current = new JsonNodeItem(NodeTypeCodes.ArrayRoot);
			kind = LiteralKind;
		} else {
			if (current.GetParent() == null && current.GetNodeType() == NodeTypeCodes.ValueRoot) {
				kind = MixedKind;
			}

			JsonNodeItem child = new JsonNodeItem(NodeTypeCodes.ArrayRoot);
			child.SetParent(current);
			current.AddChildNode(child);
			current = child;
		}

		current.SetLabel(label);
		this.empty = false;
	}



	public void CloseValue() {
		if (current.GetParent() != null) {
			current = current.GetParent();
		} else {
			this.empty = true;
		}
	}



	/// <summary>
	/// Adds a key/value node under the cursor without moving it, so repeated pairs become siblings;
	/// a WriteName or WriteValue must come first.
	/// </summary>
	public void WritePair(string key, string value) {
		JsonNodeItem pair = new JsonNodeItem(NodeTypeCodes.ObjectRoot, key, value);
		current.AddChildNode(pair);
	}
} // internal class ScopeFrame
}
