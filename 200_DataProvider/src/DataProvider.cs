/*
 * Builds multipart MIME request bodies, reads and writes comma-separated HTTP test options, wraps
 * a reusable connection that tracks negotiation state, and checks server certificates against a
 * configured value. MultiPartMimeRequest collects MimePart objects. WriteTo then sets the request
 * content type with the quoted boundary and attaches one combined stream of delimiters, headers
 * and part bodies. CertificateValidator receives SSL data through HandleSslData and decides
 * acceptance itself or through ValidateCertificate. It then always passes the flag to the
 * pluggable ISerializer handler, which may keep it or force a rejection. The accepted flag travels
 * as a one-element bool array so callees can change it in place.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Transactions;
using System.Management;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data.Design;
using System.Drawing.Design;
namespace DataProvider {
	/// <summary>
	/// Keeps parts in the order they are added. The boundary and content type fall back to the
	/// fields below and can be replaced with the setters, but only before WriteTo or BuildBody
	/// reads them.
	/// </summary>
	internal class MultiPartMimeRequest {
		internal static byte[] DefaultBuffer;
		public void SetBoundary ( string boundary) {
			this.boundary = boundary;
		}
		public void SetContentType ( string contentType ) {
			this.contentType = contentType;
		}
		/// <summary>
		/// The returned part allows AddHeader, AddFormField or AddFileHeaders calls to be chained.
		/// Headers are read only when the body is built, so headers added any time before that are
		/// included.
		/// </summary>
		public MultiPartMimeRequest.MimePart AddPart ( DataStream stream ) {
			MultiPartMimeRequest.MimePart part = new MultiPartMimeRequest.MimePart(stream);
			parts.Add(part);
			return part;
		}
		/// <summary>
		/// Any failure while constructing the FileBody is rethrown as ParseException, carrying the
		/// file name and the original error message.
		/// </summary>
		public MultiPartMimeRequest.MimePart AddFile ( string fileName ) {
			try {
				return AddPart(new FileBody(fileName));
			}
			catch ( System.Exception ex ) {
				throw new ParseException("Could not open file [" + fileName + "]: " + StringUtil.GetErrorMessage(ex));
			}
		}
		/// <summary>
		/// Encodes the text with StringUtil.DefaultEncoding. If encoding throws, the part is still
		/// added, holding a null byte array, rather than the call failing.
		/// </summary>
		public MultiPartMimeRequest.MimePart AddFileBytes ( string data ) {
			byte[] bytes;
			try {
				bytes = StringUtil.GetBytes(data, StringUtil.DefaultEncoding);
			}
			catch ( System.Exception ) {
				bytes = null;
			}
			MultiPartMimeRequest.MimePart part = AddPart(new BinaryValue(bytes));
			return part;
		}
		/// <summary>
		/// Sets a value such as multipart/form-data; boundary="X", then builds and attaches the
		/// whole body. Parts added after this call are therefore not sent. Always returns null.
		/// </summary>
		public string WriteTo ( HttpRequest2 request ) {
			request.SetContentType(contentType + "; boundary=" + QuoteValue(this.boundary));
			request.SetAttachedFile(BuildBody());
			return null;
		}
		public DataStream BuildBody () {
			// A request with zero parts throws ParseException instead of producing a body that
			// holds only a closing delimiter.
			if ( parts.Length() == 0 ) {
				throw new ParseException("MultiPartMimeRequest must have at least one part, empty messages not allowed");
			}
			// One slot holds each part's header block and one holds its body, plus one final slot
			// for the closing delimiter. For example, two parts give 5 streams: header0, body0,
			// header1, body1, close.
			System.IO.Stream[] streams = new System.IO.Stream[parts.Length() * 2 + 1];
			// The first delimiter has no leading CRLF because it opens the body. Later delimiters
			// begin with CRLF, which ends the previous part's content. The close delimiter ends
			// with -- and has no trailing CRLF.
			string firstDelimiter = "--" + this.boundary + "\r\n";
			string delimiter = "\r\n--" + this.boundary + "\r\n";
			string closeDelimiter = "\r\n--" + this.boundary + "--";
			int index = 0;
			ItemEnumerator < MultiPartMimeRequest.MimePart > enumerator = parts.CreateEnumerator();
			try {
				while ( enumerator.MoveNext() ) {
					MultiPartMimeRequest.MimePart part = enumerator.Current;
					// index is 0 only before the first part, so exactly one part gets
					// firstDelimiter.
					string prefix = index == 0 ? firstDelimiter : delimiter;
					streams[index++] = new BinaryValue(part.GetHeaderBytes(prefix));
					streams[index++] = part.GetStream();
				}
			}
			finally {
				// Disposes the enumerator even when reading a part throws.
				if ( enumerator != null ) {
					((System.IDisposable)enumerator).Dispose();
				}
			}
			// After the loop, index equals twice the part count, which is the last free slot.
			streams[index] = new BinaryValue(StringUtil.GetBytes(closeDelimiter, StringUtil.DefaultEncoding));
			DataStream body = new CombinedStream(streams);
			return body;
		}
		/// <summary>
		/// Wraps value in double quotes and puts a backslash before each backslash or double quote.
		/// The first loop only checks whether any such character exists, so the common case is a
		/// plain concatenation. For example, abc becomes "abc" and a"b\c becomes "a\"b\\c". A null
		/// value throws on value.Length.
		/// </summary>
		public static string QuoteValue ( string value ) {
			int index = 0;
			while ( index < value.Length ) {
				if ( value[index] == '\\' || value[index] == '\"' ) {
					break;
				}
				index++;
			}
			if ( index == value.Length ) {
				return "\"" + value + "\"";
			}
			else {
				SqlBuilder builder = new SqlBuilder();
				builder.Append('\"');
				index = 0;
				while ( index < value.Length ) {
					char ch = value[index];
					if ( ch == '\\' || ch == '\"' ) {
						builder.Append('\\');
					}
					builder.Append(ch);
					index++;
				}
				builder.Append('\"');
				return builder.ToString();
			}
		}
		private string contentType = "multipart/form-data";
		/// <summary>
		/// Used unquoted inside the body delimiters and quoted only in the Content-Type value. By
		/// the MIME rules it must not occur inside any part's content.
		/// </summary>
		private string boundary = "####EvdeFen.IHttpService.Boundary.EvdeFen.IHttpService####";
		private RecordList2 < MultiPartMimeRequest.MimePart > parts = new RecordList2 < MultiPartMimeRequest.MimePart >();
		/// <summary>
		/// One body part: an ordered list of header lines plus the content stream. GetHeaderBytes
		/// serializes the headers with the delimiter in front.
		/// </summary>
		public sealed class MimePart {
			private RecordList2 < string > headers;
			private DataStream stream;
			public MimePart ( DataStream stream ) {
				headers = new RecordList2 < string >();
				this.stream = stream;
			}
			public MultiPartMimeRequest.MimePart AddHeader ( string header ) {
				headers.Add(header);
				return this;
			}
			/// <summary>
			/// Adds a form-data disposition with both name and filename quoted, then a fixed
			/// application/octet-stream content type. Returns this same part for chaining.
			/// </summary>
			public MultiPartMimeRequest.MimePart AddFileHeaders ( string name, string fileName) {
				string disposition = "Content-Disposition: form-data; name=" + QuoteValue(name) + "; filename=" + QuoteValue(fileName);
				AddHeader(disposition);
				MultiPartMimeRequest.MimePart part = AddHeader("Content-Type: application/octet-stream");
				return part;
			}
			/// <summary>
			/// Form field parts get only a disposition header, so no Content-Type line is written
			/// for them.
			/// </summary>
			public MultiPartMimeRequest.MimePart AddFormField ( string name ) {
				string disposition = "Content-Disposition: form-data; name=" + QuoteValue(name);
				MultiPartMimeRequest.MimePart part = AddHeader(disposition);
				return part;
			}
			public DataStream GetStream () {
				return stream;
			}
			/// <summary>
			/// Writes the delimiter, each header followed by CRLF, and then one more CRLF. capacity
			/// is the prefix length plus 64 per header plus 2, so a 32-character prefix with two
			/// headers gives 32+128+2 = 162. Returns null if encoding throws.
			/// </summary>
			public byte[] GetHeaderBytes ( string prefix) {
				int capacity = prefix.Length + headers.Length() * 64 + 2;
				SqlBuilder builder = new SqlBuilder(capacity);
				builder.Append(prefix);
				ItemEnumerator < string > enumerator = headers.CreateEnumerator();
				try {
					while ( enumerator.MoveNext() ) {
						string header = enumerator.Current;
						builder.Append(header).Append("\r\n");
					}
				}
				finally {
					if ( enumerator != null ) {
						((System.IDisposable)enumerator).Dispose();
					}
				}
				// This blank line separates the header block from the content stream that
				// BuildBody places right after it.
				builder.Append("\r\n");
				try {
					byte[] bytes = StringUtil.GetBytes(builder.ToString(), StringUtil.DefaultEncoding);
					return bytes;
				}
				catch ( System.Exception ) {
					return null;
				}
			}
		}
	}
	/// <summary>
	/// Settings for an HTTP test run: which request and response parts to report or validate, plus
	/// the skip lists. Parse builds an instance from an option string, and ToString writes a
	/// similar string back.
	/// </summary>
	internal class HttpTestOptions {
		public bool ReportStatusCode;
		public bool ReportResponseHeaders;
		public bool ReportRequestHeaders;
		public bool ReportResponseLines;
		public bool ReportRequestLines;
		public bool ValidateUrl;
		public bool ValidateHttpMethod;
		public bool CaseInsensitive;
		public bool IgnoreOrder;
		public bool ValidateRequestHeaders;
		public bool EncodeRequest;
		public bool EncodeResponse;
		public bool ResetConnection;
		public bool Interrupted;
		public string SkipHeaders;
		public string SkipUrlParameters;
		public string SkipRequestElements;
		public string LineSeparator;
		public string HttpTestFile;
		public string SourceName;
		public string HeaderText;
		public string Comments;
		public string FooterText;
		/// <summary>
		/// Reads the test file as UTF-8 only if it exists, and uses it only to choose the line
		/// separator. Then applies each comma-separated option. Flag names match ignoring case,
		/// unknown items are ignored, and a repeated Skip option replaces the earlier value.
		/// </summary>
		public static HttpTestOptions Parse ( string testFile, string sourceName, string options ) {
			string content = null;
			HttpTestOptions result = new HttpTestOptions();
			bool exists = new PathSeparators(testFile).Exists();
			if ( exists ) {
				content = StringUtil.ReadFileText(testFile, "utf-8");
			}
			// CRLF is the default. It becomes LF only when the file contains LF but no CRLF
			// anywhere, so a file mixing both styles, or a missing file, keeps CRLF.
			result.LineSeparator = "\r\n";
			if ( exists ) {
				if ( !content.Contains("\r\n") ) {
					if ( content.Contains("\n") ) {
						result.LineSeparator = "\n";
					}
				}
			}
			result.HttpTestFile = testFile;
			result.SourceName = sourceName;
			// With no options, only RequestLines and ResponseLines are turned on. LineSeparator,
			// HttpTestFile and SourceName are already set at this point.
			if ( StringUtil.IsNullOrEmpty(options) ) {
				result.ReportRequestLines = true;
				result.ReportResponseLines = true;
				return result;
			}
			string[] items = StringUtil.Split(options, ",");
			foreach ( string item in items ) {
				if ( StringUtil.EqualsIgnoreCase(item, "StatusCode") ) {
					result.ReportStatusCode = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "RequestHeaders") ) {
					result.ReportRequestHeaders = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "ResponseHeaders") ) {
					result.ReportResponseHeaders = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "RequestLines") ) {
					result.ReportRequestLines = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "ResponseLines") ) {
					result.ReportResponseLines = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "ValidateUrl") ) {
					result.ValidateUrl = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "ValidateHttpMethod") ) {
					result.ValidateHttpMethod = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "ValidateRequestHeaders") ) {
					result.ValidateRequestHeaders = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "IgnoreOrder") ) {
					result.IgnoreOrder = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "CaseInsensitive") ) {
					result.CaseInsensitive = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "EncodeRequest") ) {
					result.EncodeRequest = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "EncodeResponse") ) {
					result.EncodeResponse = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "RessetConnection") ) {
					result.ResetConnection = true;
				}
				else if ( StringUtil.EqualsIgnoreCase(item, "Interrupted") ) {
					result.Interrupted = true;
				}
				else if ( StringUtil.StartsWith(item, "SkipURLParameters=", true) ) {
					// 18 is the length of SkipURLParameters=, so SkipURLParameters=a;b stores a;b.
					// The offsets 20 and 12 below are likewise the lengths of their own prefixes.
					result.SkipUrlParameters = StringSlicer.Substring(item, 18);
				}
				else if ( StringUtil.StartsWith(item, "SkipRequestElements=", true) ) {
					result.SkipRequestElements = StringSlicer.Substring(item, 20);
				}
				else if ( StringUtil.StartsWith(item, "SkipHeaders=", true) ) {
					result.SkipHeaders = StringSlicer.Substring(item, 12);
				}
			}
			return result;
		}
		/// <summary>
		/// Writes the enabled flags first, then the non-empty LineSeparator, HttpTestFile and skip
		/// values, joined with commas. For example, StatusCode and ValidateUrl with LineSeparator
		/// "\n" give StatusCode,ValidateUrl,LineSeparator= followed by the newline character. Parse
		/// has no branch for LineSeparator= or HttpTestFile=, so those items are ignored if the
		/// string is parsed again, and SourceName is never written.
		/// </summary>
		public override string ToString () {
			SqlBuilder builder = new SqlBuilder();
			if ( ReportStatusCode ) {
				builder.Append("StatusCode");
			}
			if ( this.ReportRequestHeaders ) {
				this.AppendSeparator(builder);
				builder.Append("RequestHeaders");
			}
			if ( ReportResponseHeaders ) {
				this.AppendSeparator(builder);
				builder.Append("ResponseHeaders");
			}
			if ( ReportRequestLines ) {
				this.AppendSeparator(builder);
				builder.Append("RequestLines");
			}
			if ( ReportResponseLines ) {
				this.AppendSeparator(builder);
				builder.Append("ResponseLines");
			}
			if ( ValidateUrl ) {
				this.AppendSeparator(builder);
				builder.Append("ValidateUrl");
			}
			if ( ValidateHttpMethod ) {
				this.AppendSeparator(builder);
				builder.Append("ValidateHttpMethod");
			}
			if ( this.IgnoreOrder ) {
				this.AppendSeparator(builder);
				builder.Append("IgnoreOrder");
			}
			if ( ValidateRequestHeaders ) {
				this.AppendSeparator(builder);
				builder.Append("ValidateRequestHeaders");
			}
			if ( CaseInsensitive ) {
				this.AppendSeparator(builder);
				builder.Append("CaseInsensitive");
			}
			if ( EncodeRequest ) {
				this.AppendSeparator(builder);
				builder.Append("EncodeRequest");
			}
			if ( this.EncodeResponse ) {
				this.AppendSeparator(builder);
				builder.Append("EncodeResponse");
			}
			if ( this.ResetConnection ) {
				this.AppendSeparator(builder);
				builder.Append("RessetConnection");
			}
			if ( Interrupted ) {
				this.AppendSeparator(builder);
				builder.Append("Interrupted");
			}
			if ( !StringUtil.IsNullOrEmpty(LineSeparator) ) {
				this.AppendSeparator(builder);
				builder.Append("LineSeparator=").Append(LineSeparator);
			}
			if ( !StringUtil.IsNullOrEmpty(this.HttpTestFile) ) {
				this.AppendSeparator(builder);
				builder.Append("HttpTestFile=").Append(this.HttpTestFile);
			}
			if ( !StringUtil.IsNullOrEmpty(SkipHeaders) ) {
				this.AppendSeparator(builder);
				builder.Append("SkipHeaders=").Append(SkipHeaders);
			}
			if ( !StringUtil.IsNullOrEmpty(SkipUrlParameters) ) {
				this.AppendSeparator(builder);
				builder.Append("SkipURLParameters=").Append(SkipUrlParameters);
			}
			if ( !StringUtil.IsNullOrEmpty(SkipRequestElements) ) {
				this.AppendSeparator(builder);
				builder.Append("SkipRequestElements=").Append(SkipRequestElements);
			}
			string text = builder.ToString();
			return text;
		}
		/// <summary>
		/// Adds a comma only when something is already written, so the first item has no leading
		/// comma.
		/// </summary>
		private void AppendSeparator ( SqlBuilder builder ) {
			if ( builder.Length() > 0 ) {
				builder.Append(",");
			}
		}
		public System.Nullable<bool> OptionalFlagOne = default(System.Nullable<bool>);
		public System.Nullable<bool> OptionalFlagTwo = default(System.Nullable<bool>);
		public ByteBuilder ExtraSettings = new ByteBuilder();
	}
	/// <summary>
	/// Wraps one NativeConnection that is reused across requests. Keep-alive settings are applied
	/// only when the endpoint is non-empty. ResetNegotiation clears the last exchange, and it can
	/// turn on post-data readiness when the server reported persistent authentication.
	/// </summary>
	internal class KeepAliveConnection {
		public KeepAliveConnection ( string endpoint, int timeout ) {
			this.endpoint = endpoint;
			// Created with no response listener; UseTransport attaches an event writer later.
			connection = new NativeConnection((IResponseListener)null);
			this.timeout = timeout;
			if ( this.endpoint != null && this.endpoint.Length > 0 ) {
				connection.SetConfig("KeepAlive=True");
				connection.SetConfig("PreserveConnection=true");
			}
			negotiated = false;
		}
		public bool IsNegotiated () {
			return negotiated;
		}
		public string GetEndpoint () {
			return endpoint;
		}
		public long GetTransferredBytes () {
			return transferredBytes;
		}
		/// <summary>
		/// Both checks must pass: a connection that is connected but not keep-alive counts as not
		/// ready.
		/// </summary>
		public bool IsReady () {
			return connection.IsConnected() && connection.IsKeepAlive();
		}
		/// <summary>
		/// postDataReady is set only by ResetNegotiation after a Persistent-Auth value of true, and
		/// nothing in this class clears it again.
		/// </summary>
		public bool IsPostDataReady () {
			return IsReady() && this.postDataReady;
		}
		public string GetRequestText () {
			return connection.GetRequestText();
		}
		public string GetResponseText () {
			return connection.GetResponseText();
		}
		public string GetStatusLine () {
			return connection.GetStatusLine();
		}
		/// <summary>
		/// Host and scheme come from System.Uri before the URL is passed on. A relative or
		/// malformed URL makes the Uri constructor throw before the connection is changed.
		/// </summary>
		public void SetUrl ( string url ) {
			SetHostFromUrl(url);
			connection.SetUrl(url);
		}
		public void AddHeader ( string header ) {
			connection.AddHeader(header);
		}
		public void AddLine ( string line ) {
			connection.AddLine(line);
		}
		/// <summary>
		/// The listener is cast to IEventWriter, so a listener that does not implement it throws
		/// InvalidCastException. The method returns the shared connection field itself.
		/// </summary>
		public NativeConnection UseTransport ( IResponseListener listener ) {
			connection.SetEventWriter((IEventWriter)listener);
			NativeConnection result = connection;
			return result;
		}
		/// <summary>
		/// A negative transferred value leaves the stored byte count unchanged. Reset passes 0,
		/// which zeroes the count.
		/// </summary>
		public void ResetNegotiation ( long transferred ) {
			if ( transferred >= 0L ) {
				transferredBytes = transferred;
			}
			connection.SetEventWriter((IEventWriter)null);
			connection.SetConfig("ResetTransferredData");
			bool persistentAuth = false;
			int index = 0;
			// Response headers are read before Reset and ClearResponse run below. Header names
			// match case-sensitively and values ignore case. If several Persistent-Auth headers
			// occur, the last one decides.
			while ( index < connection.GetResponseHeaderCount() ) {
				string name = connection.GetResponseHeaderName(index);
				if ( name.Equals("Persistent-Auth") ) {
					string value = connection.GetResponseHeaderValue(index);
					persistentAuth = StringSlicer.EqualsIgnoreCase(value, "true");
				}
				index++;
			}
			connection.Reset();
			connection.ClearResponse();
			// Only a true value changes anything. Otherwise any earlier postDataReady value stays
			// as it was.
			if ( persistentAuth ) {
				connection.SetConfig("PostDataAfterNegotiate=false");
				this.postDataReady = true;
			}
		}
		internal void Reset () {
			ResetNegotiation(0L);
		}
		internal void MarkNegotiated () {
			negotiated = true;
		}
		/// <summary>
		/// Detaches the event writer, then disconnects. Only AbortException is swallowed; any other
		/// failure reaches the caller.
		/// </summary>
		internal void Disconnect () {
			try {
				connection.SetEventWriter((IEventWriter)null);
				connection.Disconnect(false);
			}
			catch ( AbortException ) {
			}
		}
		private void SetHostFromUrl ( string url ) {
			System.Uri uri = new System.Uri(url);
			connection.SetHost(uri.Host);
			connection.SetScheme(uri.Scheme);
		}
		private string endpoint;
		private long transferredBytes;
		private int timeout;
		private bool postDataReady = false;
		private bool negotiated;
		private NativeConnection connection;
	}
	internal abstract class ProtocolBase {
	}
	/// <summary>
	/// A handler that makes no decision: SkipValidation leaves the accepted flag unchanged and
	/// RequiresValidation returns false, so HandleSslData runs its own check. The private
	/// constructor keeps Instance the only object.
	/// </summary>
	internal class SkippingSslHandler : ISerializer {
		private SkippingSslHandler () {
		}
		public void SkipValidation ( Logger logger, byte[] certificate, object context, bool[] accepted) {
		}
		public bool RequiresValidation () {
			return false;
		}
		public static SkippingSslHandler Instance = new SkippingSslHandler();
	}
	/// <summary>
	/// Certificate checking and logging, plus per-connection state in Connection, Data, Messages
	/// and Identifiers that the callback methods fill. The static logging helpers catch every
	/// exception, so a logging failure cannot change a validation result.
	/// </summary>
	internal class CertificateValidator {
		/// <summary>
		/// Looks up the logger under the key "logger". A null context, a missing entry or a wrongly
		/// typed entry is caught here, and nothing is logged.
		/// </summary>
		public static void LogCertificateFromConnection ( RequestContext context, string sslCert, byte[] serverCert, bool accepted ) {
			try {
				Logger logger = (Logger)context.GetObject("logger");
				LogCertificate(logger, sslCert, serverCert, accepted);
			}
			catch ( System.Exception ) {
			}
		}
		/// <summary>
		/// Logs at level 2 without an IsEnabled check, unlike the level 4 and level 5 helpers.
		/// </summary>
		public static void LogServerCertificate ( string prefix, Logger logger, string description, bool accepted ) {
			try {
				if ( logger != null ) {
					logger.Log(2, LogEntry.SslCertificateLog.WithPrefix(prefix), "Certificate validation complete. Server Certificate: [{0}] Accepted: {1}", new object[] { description,StringUtil.BoolToString(accepted)	});
				}
			} catch ( System.Exception ) {
			}
		}
		public static void LogCertificate ( Logger logger, string sslCert, byte[] serverCert, bool accepted ) {
			LogUserAuthorizedCertificate(null, logger, sslCert, serverCert, accepted);
		}
		/// <summary>
		/// Checks that level 4 is enabled before encoding serverCert, so the bytes are encoded only
		/// when the entry is logged. LogCertificate reaches this method with a null prefix.
		/// </summary>
		public static void LogUserAuthorizedCertificate ( string prefix, Logger logger, string sslCert, byte[] serverCert, bool accepted ) {
			try {
				if ( logger != null && logger.IsEnabled(4, LogEntry.SslCertificateLog) ) {
					logger.Log(4, LogEntry.SslCertificateLog.WithPrefix(prefix), "Certificate validation complete. User Authorized SSL Cert: [{0}] Server Cert: [{1}] Accepted: {2}", new object[] { sslCert,StringUtil.EncodeBytes(serverCert),StringUtil.BoolToString(accepted)	});
				}
			} catch ( System.Exception ) {
			}
		}
		/// <summary>
		/// Writes a single level-5 entry listing every certificate, numbered from 0, for example
		/// Server Cert0: [encoded bytes] followed by Server Cert1: [...]. A null list writes
		/// nothing.
		/// </summary>
		public static void LogCertificateChain ( Logger logger, RecordList2 < byte[] > certificates, bool isServer ) {
			try {
				if ( logger != null && logger.IsEnabled(5, LogEntry.SslCertificateLog) ) {
					if ( certificates != null ) {
						SqlBuilder builder = new SqlBuilder();
						if ( isServer ) {
							builder.Append("Server Certs:\r\n");
						}
						else {
							builder.Append("Client Certs:\r\n");
						}
						int index = 0;
						while ( index < certificates.Length() ) {
							if ( isServer ) {
								builder.Append("Server Cert");
							}
							else {
								builder.Append("Client Cert");
							}
							builder.Append(StringUtil.Format("{0}: [{1}]\r\n", new string[] { index + "",StringUtil.EncodeBytes(certificates.GetAt(index))
							}));
							index++;
						}
						logger.Log(5, LogEntry.SslCertificateLog, builder.ToString(), new object[] {	});
					}
				}
			} catch ( System.Exception ) {
			}
		}
		/// <summary>
		/// With a null context, the incoming accepted value is returned unchanged. Otherwise the
		/// expected value comes from the "sslcert" entry, and ValidateCertificate makes the
		/// decision.
		/// </summary>
		public static bool ValidateFromConnection ( RequestContext context, byte[] serverCert, bool accepted ) {
			bool result = accepted;
			if ( context != null ) {
				string sslCert = context.GetString("sslcert");
				Logger logger = (Logger)context.GetObject("logger");
				return ValidateCertificate(null, sslCert, logger, serverCert, accepted);
			}
			return result;
		}
		public static bool ValidateNamedCertificate ( string sslCert, Logger logger, byte[] serverCert, bool accepted ) {
			bool result = ValidateCertificate(null, sslCert, logger, serverCert, accepted);
			return result;
		}
		/// <summary>
		/// A null or empty sslCert, or trusted in any case, keeps the caller's accepted value, and
		/// * accepts anything. Any other value is compared with the server chain. There the
		/// incoming accepted value only affects logging, so the method returns false when nothing
		/// matches even if accepted was true. Any exception also gives false.
		/// </summary>
		public static bool ValidateCertificate ( string prefix, string sslCert, Logger logger, byte[] serverCert, bool accepted ) {
			bool result = false;
			string expected = sslCert;
			RecordList2 < byte[] > certificates = null;
			try {
				if ( expected == null || expected.Length == 0 || expected.ToLower().Equals("trusted") ) {
					// The chain is parsed only when the caller already rejected the certificate,
					// and only to log a description of each certificate in it.
					if ( !accepted ) {
						CertificateValidator.CertificateCollector collector = new CertificateValidator.CertificateCollector();
						KeyStoreAdapter reader = new KeyStoreAdapter(collector);
						reader.SetDepth(9);
						reader.AddBytes(serverCert);
						reader.GetOutput();
						certificates = collector.GetCertificates();
						int index = 0;
						while ( index < certificates.Length() ) {
							reader.AddBlob(certificates.GetAt(index));
							string description = FormatCertificate(reader);
							LogServerCertificate(prefix, logger, description, accepted);
							index++;
						}
					}
					LogUserAuthorizedCertificate(prefix, logger, expected, serverCert, accepted);
					return accepted;
				}
				if ( expected.Equals("*") ) {
					LogUserAuthorizedCertificate(prefix, logger, expected, serverCert, true);
					return true;
				}
				CertificateValidator.CertificateCollector chainCollector = new CertificateValidator.CertificateCollector();
				KeyStoreAdapter chainReader = new KeyStoreAdapter(chainCollector);
				chainReader.SetDepth(9);
				chainReader.AddBytes(serverCert);
				chainReader.GetOutput();
				certificates = chainCollector.GetCertificates();
				string normalized = "";
				// Spaces and colons are removed and semicolons split the list, so "AB:CD EF;12:34"
				// becomes the entries ABCDEF and 1234. Each entry is compared, ignoring case, with
				// every chain certificate's GetLabel and then its GetSource. The first match
				// accepts.
				normalized = expected.Replace(" ", "").Replace(":", "");
				KeyStoreAdapter certReader = new KeyStoreAdapter();
				string[] allowedList = normalized.IndexOf(";") > -1 ? StringSlicer.Split(normalized, ";") : new string[] { normalized	};
				foreach ( string allowed in allowedList ) {
					for ( int index = 0; index < certificates.Length(); index++ ) {
						// With several entries, the same certificates are described again for each
						// entry, and they are logged again each time when not accepted.
						certReader.Finish();
						certReader.AddBlob(certificates.GetAt(index));
						string description = FormatCertificate(certReader);
						if ( !accepted ) {
							LogServerCertificate(prefix, logger, description, accepted);
						}
						if ( StringSlicer.EqualsIgnoreCase(allowed, certReader.GetLabel()) ) {
							LogUserAuthorizedCertificate(prefix, logger, expected, serverCert, true);
							return true;
						}
						if ( StringSlicer.EqualsIgnoreCase(allowed, certReader.GetSource()) ) {
							LogUserAuthorizedCertificate(prefix, logger, expected, serverCert, true);
							return true;
						}
					}
				}
				// This check uses the original, unnormalized text. The PEM key text is parsed by
				// the same reader, now attached to a new collector. A key must equal a chain entry
				// byte for byte. Success is logged through LogCertificate, so that entry has no
				// prefix.
				if ( expected.StartsWith("-----BEGIN RSA PUBLIC KEY-----") ) {
					CertificateValidator.CertificateCollector keyCollector = new CertificateValidator.CertificateCollector();
					certReader.Finish();
					certReader.AttachListener(keyCollector);
					certReader.SetDepth(9);
					certReader.AddText(expected);
					certReader.GetOutput();
					RecordList2 < byte[] > keys = keyCollector.GetCertificates();
					for ( int index = 0; index < certificates.Length(); index++ ) {
						for ( int keyIndex = 0; keyIndex < keys.Length(); keyIndex++ ) {
							if ( StringUtil.BytesEqual(certificates.GetAt(index), keys.GetAt(keyIndex)) ) {
								LogCertificate(logger, expected, serverCert, true);
								return true;
							}
						}
					}
				}
			}
			catch ( System.Exception ) {
				result = false;
			}
			// Reached when nothing matched or after an exception. certificates is still null if
			// the exception came before the chain was read.
			if ( certificates != null ) {
				LogCertificateChain(logger, certificates, true);
			}
			return result;
		}
		/// <summary>
		/// Fills the four placeholders from GetService, GetIdentity, GetAction and GetAlias, in
		/// that order, under the labels Subject, SubjectAltNames, Issuer and Expires.
		/// </summary>
		public static string FormatCertificate ( KeyStoreAdapter reader ) {
			string text;
			string format = "Subject: {0} SubjectAltNames: {1} Issuer: {2} Expires: {3}";
			string[] values = new string[4];
			values[0] = reader.GetService();
			values[1] = reader.GetIdentity();
			values[2] = reader.GetAction();
			values[3] = reader.GetAlias();
			text = StringUtil.Format(format, values);
			return text;
		}
		public void OnStatusUpdate ( string status, string detail ) {
		}
		public void OnProgress ( int progress ) {
		}
		public void OnStep ( int step ) {
		}
		/// <summary>
		/// Stores only the message text in Identifiers; the code argument is not kept.
		/// </summary>
		public void RecordMessage ( int code, string message ) {
			this.Identifiers.Add((object)message);
		}
		/// <summary>
		/// accepted is a one-element array that the caller reads back. If the handler does not
		/// require validation and the certificate is not yet accepted, ValidateFromConnection
		/// decides and the certificate is kept in Data. Otherwise the outcome is only logged. The
		/// handler's SkipValidation then always runs, so RejectingSslHandler turns any result into
		/// false. With a null Connection the final lookup throws and is swallowed, so the handler
		/// is not called.
		/// </summary>
		public void HandleSslData ( byte[] certificate, string certEncoding, string certSubject, string certIssuer, bool[] accepted ) {
			if ( !CertificateHandler.RequiresValidation() && !accepted[0] ) {
				try {
					accepted[0] = ValidateFromConnection(Connection, certificate, accepted[0]);
					Data = certificate;
				}
				catch ( System.Exception ) {
				}
			}
			else {
				try {
					LogCertificateFromConnection(Connection, Connection.GetString("sslcert"), certificate, accepted[0]);
				}
				catch ( System.Exception ) {
				}
			}
			try {
				this.CertificateHandler.SkipValidation((Logger)Connection.GetObject("logger"), certificate, Context, accepted);
			}
			catch ( System.Exception ) {
			}
		}
		/// <summary>
		/// The message is stored before logging, so it is kept even if logging fails. It is logged
		/// at level 5, prefixed with the "connectionid" value. Only DetailedException is caught;
		/// other exceptions reach the caller.
		/// </summary>
		public void LogConnectionMessage ( string message ) {
			Messages.Add((object)message);
			try {
				Logger logger = (Logger)Connection.GetObject("logger");
				if ( logger != null ) {
					logger.Log(5, LogEntry.SslCertificateLog.WithPrefix(Connection.GetString("connectionid")), message, new object[] {	});
				}
			}
			catch ( DetailedException ) {
			}
		}
		protected virtual void OnInitialize ( RequestContext context ) {
		}
		protected internal TypeMappingList Messages = new TypeMappingList();
		protected internal RequestContext Connection = null;
		protected internal byte[] Data = null;
		protected internal TypeMappingList Identifiers = new TypeMappingList();
		/// <summary>
		/// Collects certificate bytes from AddCertificate in arrival order and ignores all other
		/// callbacks. The list is created on the first certificate, so GetCertificates returns null
		/// when none arrived. In ValidateCertificate, the Length call then throws into the catch,
		/// which gives false.
		/// </summary>
		private sealed class CertificateCollector : IHeaderWriter {
			private RecordList2 < byte[] > certificates;
			public RecordList2 < byte[] > GetCertificates () {
				return certificates;
			}
			public void OnDataChunk ( byte[] data, string encoding, string subject, string issuer, int offset, int length) {
			}
			public void AddCertificate ( byte[] certificate, string encoding, string subject, string issuer, bool isPrivate) {
				if ( certificates == null ) {
					certificates = new RecordList2 < byte[] >();
				}
				certificates.Add(certificate);
			}
			public void OnLog ( int level, string message ) {
			}
			public void OnWarning ( string message, int code, string detail, int position ) {
			}
			public void OnText ( string text ) {
			}
			public void OnStatus ( int code, string status, string detail) {
			}
		}
		protected internal bool ShouldValidate = true;
		/// <summary>
		/// Defaults to the shared SkippingSslHandler. Setting it to RejectingSslHandler makes
		/// HandleSslData end every check with rejection.
		/// </summary>
		public ISerializer CertificateHandler = SkippingSslHandler.Instance;
		/// <summary>
		/// Passed unchanged to the handler's SkipValidation.
		/// </summary>
		public object Context = null;
	}
	/// <summary>
	/// A handler for a configuration error. RequiresValidation returns true, so HandleSslData skips
	/// its own check. SkipValidation then sets accepted to false and logs at level 1.
	/// </summary>
	internal class RejectingSslHandler : ISerializer {
		private RejectingSslHandler () {
		}
		public void SkipValidation ( Logger logger, byte[] certificate, object context, bool[] accepted) {
			// Overwrites whatever value was decided earlier in HandleSslData.
			accepted[0] = false;
			logger.Log(1, LogEntry.SslCertificateLog, "Cannot validate SSL connection due to configuration error. See the log for details.", new object[] {	});
		}
		public bool RequiresValidation () {
			return true;
		}
		public static RejectingSslHandler Instance = new RejectingSslHandler();
	}
}
