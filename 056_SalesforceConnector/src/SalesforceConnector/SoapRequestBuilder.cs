/*
 * Collects the parts of one SOAP call, builds the envelope from them, posts it over HTTP and
 * receives the reply through listener callbacks. Reply bytes on channel 1 go either into a buffer
 * read by GetResponseText or through a text decoder. Errors raised inside callbacks are only
 * recorded and are thrown from Send's finally block once the transfer is over. A fault reporting
 * an invalid session can reset the connection and raise a retry error.
 */
using System;

namespace SalesforceConnector {
	class SoapRequestBuilder : IBulkResponseListener, ICharWriter {
		private IExecutionContext context = null;
		private byte[] binaryResponse = null;
		/// <summary>
		/// Receives chunks from AppendResponseChunk and is replaced by a new list whenever a result
		/// writer is set.
		/// </summary>
		private ResultList responseParts = new ResultList();

		// object된 SOAP XML패킷.
		// 1. header 부분 XML
		private string headerXml = null;

		// 2. object method XML
		private string rawBody = null;

		/// <summary>
		/// Parameters, elements and raw contents are written into the operation element in that
		/// order. Each parameter or element is a one-key dictionary from name to value.
		/// </summary>
		private ResultList rawContents = new ResultList();
		private ResultList elements = new ResultList();
		private ResultList parameters = new ResultList();

		private string namespaceUri = null;
		private string location = null;

		private string endpointUrl = null;
		private string operationName = null;
		/// <summary>
		/// Each entry maps an element name to its attribute text. These open after the parameters
		/// and close after the raw contents, so elements and raw contents sit inside them.
		/// </summary>
		private ResultList wrapperElements = new ResultList();

		// SOAP packet에 기술할 namespace list
		// 일반적으로 최상위 element에 기술될 namespace list를 담는다.
		private ColumnDictionary namespaces = new ColumnDictionary();
		/// <summary>
		/// Copied onto each request in Send and then cleared, so an entry applies to one send only.
		/// </summary>
		private ColumnDictionary httpHeaders = new ColumnDictionary();
		private IResultWriter resultWriter;

		// SOAP 응답 error
		private ConfigurationError error = null;
		private StreamTextDecoder textDecoder = null;

		private bool compressRequest = false;
		private bool bufferResponse = false;
		/// <summary>
		/// Filled by WriteBytes only while bufferResponse is true, and also read for fault text
		/// when Send fails.
		/// </summary>
		private ByteBuffer2 responseBuffer = new ByteBuffer2();

		public SoapRequestBuilder(IExecutionContext ctx) {
			context = ctx;
			// The context is stored first because Reset passes it to GetDecoderReplacement.
			Reset();
		}

		/// <summary>
		/// Clears the request parts, namespaces and result writer, and rebuilds the decoder. It
		/// leaves rawBody, the HTTP headers, the recorded error, the response buffer and parts, and
		/// both flags as they are, so these carry over to the next call unless set again.
		/// </summary>
		public void Reset() {
			this.SetLocation("");
			SetHeaderXml("");
            this.SetOperationName("");
            SetNamespaceUri("");

			elements = new ResultList();
			parameters = new ResultList();
            rawContents = new ResultList();
			this.wrapperElements = new ResultList();
			resultWriter = null;

			SetEndpointUrl("");

			namespaces = new ColumnDictionary();
			textDecoder = new StreamTextDecoder(4096, "utf-8", SalesforceSoapClient.GetDecoderReplacement(context), this);
		}

		private string BuildEnvelope() {
			QueryTextBuilder builder;

			builder = new QueryTextBuilder();
			builder.GD("<?xml version=\"1.0\" encoding=\"utf-8\"?>");

			// Only merge declares the xsi namespace inline; other operations need AddNamespace for
			// it.
			if (operationName.Equals("merge")) {
				builder.GD("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" " + "SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\" xmlns:xsi=\"" + "http://www.w3.org/2001/XMLSchema-instance\"");
			} else {
				builder.GD("<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" " + "SOAP-ENV:encodingStyle=\"http://schemas.xmlsoap.org/soap/encoding/\"");
			}

			DictionaryCursor cursor = namespaces.i();
			while (cursor.oJ()) {
				string prefix = (String)cursor.ow();
				builder.GD(" ");
				if (!SafeStringUtil.Pd(prefix)) {
					builder.GD(":");
					builder.GD(prefix);
				}
				builder.GD("=\"");
				builder.GD((String)namespaces.U(prefix));
				builder.GD("\"");
			}
			builder.GD(">");

			// The Header element is written only when SafeStringUtil.Pd is false for headerXml.
			if (!SafeStringUtil.Pd(headerXml)) {
				builder.GD("<SOAP-ENV:Header>");
				builder.GD(headerXml);
				builder.GD("</SOAP-ENV:Header>");
			}

			builder.GD("<SOAP-ENV:Body>");

			// A raw body, when set, replaces the whole generated operation element, so parameters,
			// wrappers, elements and raw contents are then ignored.
			if (!SafeStringUtil.Pd(GetRawBody())) {
				builder.GD(GetRawBody());
			} else {
				builder.GD("<");
				builder.GD(operationName);
				builder.GD(" ");
				builder.GD(this.namespaceUri);
				builder.GD("\">");

				cursor = parameters.S();
				while (cursor.oJ()) {
					ColumnDictionary parameter = (ColumnDictionary)cursor.ow();

					DictionaryCursor parameterCursor = parameter.i();
					// Each entry holds the single key added by AddParameter, and that key is the
					// name.
					string name = (String)parameterCursor.ow();
					string value = (String)parameter.U(name);
					// Null or empty values are skipped entirely, leaving no empty tag.
					if (value != null && value.Equals("") == false) {
						builder.GD("<");
						builder.GD(name);
						builder.GD(">");
						builder.GD(SafeStringUtil.PS(value));
						builder.GD("</");
						builder.GD(name);
						builder.GD(">");
					}
				}

				// Example: AddParameter("a","1"), AddWrapperElement("w","") and
				// AddElement("b","2") give the tag for a, then <w>, the tag for b, then </w>.
				// Values are passed through SafeStringUtil.PS.
				cursor = wrapperElements.S();
				while (cursor.oJ()) {
					ColumnDictionary wrapper = (ColumnDictionary)cursor.ow();
					DictionaryCursor wrapperCursor = wrapper.i();
					string name = (String)wrapperCursor.ow();
					string attributes = (String)wrapper.U(name);
					builder.GD("<");
					builder.GD(name);
					if (!SafeStringUtil.Pd(attributes)) {
						builder.GD(" ");
						builder.GD(attributes);
					}
					builder.GD(">");
				}

				cursor = elements.S();
				while (cursor.oJ()) {
					ColumnDictionary element = (ColumnDictionary)cursor.ow();

					DictionaryCursor elementCursor = element.i();
					string name = (String)elementCursor.ow();
					string value = (String)element.U(name);
					if (value != null && value.Equals("") == false) {
						builder.GD("<");
						builder.GD(name);
						builder.GD(">");
						builder.GD(SafeStringUtil.PS(value));
						builder.GD("</");
						builder.GD(name);
						builder.GD(">");
					}
				}

				cursor = rawContents.S();
				while (cursor.oJ()) {
					string rawContent = (String)cursor.ow();
					builder.GD(rawContent);
				}

				cursor = wrapperElements.S();
				while (cursor.oJ()) {
					ColumnDictionary wrapper = (ColumnDictionary)cursor.ow();
					DictionaryCursor wrapperCursor = wrapper.i();
					string name = (String)wrapperCursor.ow();
					builder.GD("</");
					builder.GD(name);
					builder.GD(">");
				}

				builder.GD("</");
				builder.GD(operationName);
				builder.GD(">");
			}

			builder.GD("</SOAP-ENV:Body>");
			builder.GD("</SOAP-ENV:Envelope>");

			string ret = builder.ToString();
			return ret;
		}

		/// <summary>
		/// A non-null writer also starts a fresh parts list and response buffer, so output of an
		/// earlier call does not mix in. A null writer keeps both.
		/// </summary>
		public void SetResponseWriter(IResultWriter writer) {
			resultWriter = writer;

			if (writer != null) {
				responseParts = new ResultList();
				responseBuffer = new ByteBuffer2();
			}
		}

		public void SendDefault() {
			SendRequest(true);
		}

		public void SendRequest(bool flag) {
			Send(flag, context.IY());
		}

		public void Send(bool flag, IOptionBag options) {
			if (context == null) {
				throw ErrorMessages.CreateException("SoapException", "Internal MelmeTro error: ctx is null in call to ExecSoapService");
			}

			HttpRequest request = new HttpRequest(options);

			// http 요청시 http header 부분 셋팅
			DictionaryCursor headerCursor = httpHeaders.i();
			while (headerCursor.oJ()) {
				string headerName = (String)headerCursor.ow();
				string headerValue = (string)httpHeaders.U(headerName);
				request.E(headerName, headerValue);
			}
			httpHeaders.Clear();

			SalesforceSoapClient.ConfigureSessionHeaders(request, compressRequest);

			// Http 본문 기술
			request.XN(GetEndpointUrl());
			request.Ib("text/xml; charset=utf-8");
			request.E("SOAPAction", namespaceUri + "/" + operationName);

			HttpBodyWriter writer = new HttpBodyWriter(request, flag);

			// Http 입력/응답 Stream 처리를 위한 이벤트 바인딩
            // handler와 callback 을 연결시키는 역할. (callback 구현 class에서 정의됨)
            writer.d(this);

			try {

				// POST Send Data.
				writer.a(BuildEnvelope());

				// Http 본문 전달 및 전송.
				writer.L();

			} catch (ConfigurationError ex) {

				// The recorded error is cleared before rethrowing because an exception thrown in
				// finally would replace this one.
				if (ex is ConnectionException) {
					error = null;
					throw ex;
				}

				// The fault text is parsed from the buffered response, so it is present only when
				// buffering was on. If parsing fails, the original error's text is thrown instead.
				string responseText = responseBuffer.O();
				if (!SafeStringUtil.Pd(ex.a())) {
					FaultReader faultReader = new FaultReader();
					faultReader.L(true);
					faultReader.U(true);
					try {
						faultReader.m(responseText);
						faultReader.E();
						faultReader.v("/soapenv:envelope/soapenv:body/soapenv:fault/faultstring");
					} catch (Exception) {
						throw new SalesforceJobException(ex.a());
					}
					string faultString = faultReader.R();

					if (faultString.Contains("INVALID_SESSION_ID: Invalid Session ID found in SessionHeader: Illegal Session. Session not found, missing session hash")
						|| faultString.Contains("INVALID_SESSION_ID: This session is not valid for use with the API")) {
						ConfigProvider connection = (ConfigProvider)context.Ar("connection");
						// The session is reset only when no login property has a value and
						// InitiateOAuth matches GETANDREFRESH through SafeStringUtil.yA. The error
						// field is cleared so the finally block lets the code 300 exception
						// through.
						if (!HasAnyConfiguredProperty(connection) && SafeStringUtil.yA(connection.sG("InitiateOAuth"), "GETANDREFRESH")) {
							ContextHelper.E(connection);
							connection.Vk();
							error = null;
							throw new ConnectionException("300", "Invalid session. Retry.");
						}
					}
				    throw new SalesforceJobException(faultString);
				}
			} finally {
				// 파일 출력 스트림을 닫는다.
				try {
					// Closing the result writer is attempted on every exit and its failures are
					// dropped, so writer.O() and the recorded-error check still run.
					if (resultWriter != null) {
						resultWriter.Bq();
					}
				} catch (Exception) {
				}

                writer.O();

				// 오류내용이 포함되어 있다면, 오류를 던짐
				if (error != null) {
					throw error;
				}
			}
		}

		/// <summary>
		/// Returns true on the first name in the comma-separated LoginProperties list whose value
		/// is not blank. Example: 'User,Password' with User blank and Password set gives true. An
		/// empty list gives false.
		/// </summary>
		private static bool HasAnyConfiguredProperty(ConfigProvider connection) {
			string propertyNames = connection.yy(SettingKey.LoginProperties);
			if (SafeStringUtil.Pd(propertyNames) == false) {
				foreach(string propertyName in SafeStringUtil.yD(propertyNames, true, ',')) {
					string value = connection.sG(propertyName);
					if (value != null && value.Trim().Length > 0) return true;
				}
			}

			return false;
		}

		public void AddElement(string key, string value) {
			ColumnDictionary entry = new ColumnDictionary();
			entry.d(key, value);
			this.elements.Add(entry);
		}

		public void AddParameter(string name, string value) {
			ColumnDictionary entry = new ColumnDictionary();
			entry.d( name, value) ;
			parameters.Add(entry);
		}

		public void AddRawContent(string content) {
			rawContents.Add(content);
		}

		public void AddWrapperElement(string name, string attributes) {
			ColumnDictionary entry = new ColumnDictionary();
			entry.d(name, attributes);
			wrapperElements.Add(entry);
		}

		/// <summary>
		/// A namespace name for which SafeStringUtil.Pd is true is stored under the empty key, the
		/// same slot AddDefaultNamespace uses.
		/// </summary>
		public void AddNamespace(string ns, string v) {
			if (!SafeStringUtil.Pd(ns)) {
				namespaces.d(ns, v);
			} else {
				namespaces.d("", v);
			}
		}

		public void AddDefaultNamespace(string ns) {
			namespaces.d("", ns);
		}

		public void SetBufferResponse(bool b) {
			bufferResponse = b;
		}

		public string GetResponseText() {
			string ret = responseBuffer.O();
			return ret;
		}

		public string GetHeaderXml() {
			string header = headerXml;
			return header;
		}

		public void SetHeaderXml(string header) {
			headerXml = header;
		}

		public string GetRawBody() {
			return rawBody;
		}

		public void SetRawBody(string v) {
			rawBody = v;
		}

		public void SetOperationName(string v) {
			operationName = v;
		}

		public void SetNamespaceUri(string uri) {
			this.namespaceUri = uri;
		}

		public void SetLocation(string value) {
			location = value;
		}

		public string GetEndpointUrl() {
			string url = endpointUrl;
			return url;
		}

		public void SetEndpointUrl(string url) {
			endpointUrl = url;
		}

		public void SetCompressRequest(bool b) {
			compressRequest = b;
		}

		public ResultList GetResponseParts() {
			ResultList ret = responseParts;
			return ret;
		}

		public byte[] GetBinaryResponse() {
			byte[] ret = binaryResponse;
			return ret;
		}

		/// <summary>
		/// Keeps only the first non-zero code's message, and a zero code is ignored. The created
		/// error always carries '0' as its code. Example: codes 5 then 7 keep the message of 5.
		/// </summary>
		public void RecordError(int code, string arg) {
			if (code != 0 && error == null) {
				error = new ConfigurationError("" + 0, arg);
			}
		}

		public void SetBinaryResponse(byte[] data, string chset, string charset, string err, bool[] raw) {
			binaryResponse = data;
			return;
		}

		public void AppendResponseChunk(string chunk) {
			responseParts.Add(chunk);
		}

		public void OnProgressMessage(int code, string message) {
			// NOP
		}

		public void OnNamedIntValue(string s, int sockCode, string strSockArg) {
			// NOP
		}

		public void OnCount(int count) {
			// NOP
		}

		public void OnStatus(int code, string text) {
			// NOP
		}

		public void OnAttributeText(string name, string text) {
			// NOP
		}

		public void OnNamedTypedValue(int elvCodeIgnored, string streamName, string strArg) {
			// NOP
		}

		public void OnFlagArray(string name, bool[] preNotifyInputArg) {
			// NOP
		}

		public void OnFullElement(string t, string tss, string script, string z, string error, bool toLog) {
			// NOP
		}

		public void OnDepth(int depth) {
			// NOP
		}

		public void OnNamedValue(string name, int elvCodeIgnored, string strArg) {
			// NOP
		}

		/// <summary>
		/// Characters are passed on only when a result writer is set; otherwise they are dropped.
		/// </summary>
		public void WriteTextChunk(char[] chars, int offset, int count) {
			if (resultWriter != null) {
				resultWriter.wo(chars, offset, count);
			}
		}

		/// <summary>
		/// Handles only channel 1 and stops taking data after the first recorded error. Any
		/// exception is recorded rather than thrown, and errors of other types are wrapped under
		/// the code TextDecoder, so the failure surfaces from Send's finally block.
		/// </summary>
		public void WriteBytes(int channel, byte[] buffer, int offset, int count) {
			if (channel == 1 && error == null) {
				try {
					if (bufferResponse) {
						responseBuffer.y(buffer, offset, count);
					} else {
						textDecoder.U(buffer, offset, count);
					}
				} catch (Exception ex) {
					if (ex is ConfigurationError) {
						error = (ConfigurationError)ex;
					} else {
						error = new ConfigurationError("TextDecoder", SafeStringUtil.qP(ex));
					}
				}
			}

			return;
		}
	}
}
