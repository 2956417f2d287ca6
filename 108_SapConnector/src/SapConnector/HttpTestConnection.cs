/*
 * Sends a configured HTTP request, or, when a test-file setting is present, checks the prepared
 * request against that file and loads a canned response from it instead. PrepareRequest is the
 * entry point. It sends a real request through HttpRequest when HttpUtil.AK returns true for the
 * "__httptestfile" context value, and otherwise hands off to ValidateRequest. Both paths leave
 * response text in FormFieldName, response bytes in RequestBody and lowercased response headers in
 * base.CookieJar, which ReadHost, ReadBytes, OpenStream and ReadLabel read back. The
 * IHttpForwarder methods relay each event to forwarder when it is non-null and update the status,
 * cookie and header state kept here. Multipart bodies are built around UploadData, which
 * CreateBoundary derives from Authorization.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace SapConnector
{
	/// <summary>
	/// HTTP client that forwards transfer events and can replay canned
	/// responses from a test file.
	/// </summary>    
	internal class HttpTestConnection : HttpRequestTemplate, IHttpForwarder
	{

		public HttpTestConnection()
		{
		}

		/// <summary>
		/// Returned by GetEngineBanner and sent as the UserAgent option in PrepareRequest.
		/// </summary>
		protected internal string EngineBanner = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";
		/// <summary>
		/// Holds the data most recently passed to SetResponseBody.
		/// </summary>
		private byte[] responseBody = null;

		/// <summary>
		/// Builds a boundary from the current tick count wrapped in fixed markers and stores it in
		/// Authorization. UploadData then holds "--" plus that boundary, encoded with EncodingName,
		/// which is the delimiter line placed between multipart parts. Callers only invoke this
		/// after checking Authorization with HttpUtil.AK, so a boundary made once is reused for
		/// every later part of the same body.
		/// </summary>
		private void CreateBoundary()
		{
			this.Authorization = "####MelmeTro.IHttpService." +
				Convert.ToString(DateTime.Now.Ticks) +
				".MelmeTro.IHttpService####";

			UploadData = HttpUtil.YL("--" + this.Authorization, EncodingName);
		}

		/// <summary>
		/// Validates the request against a test file and loads the canned response from it.
		/// </summary>
		public void ValidateRequest()
		{
			// The test script comes from the "__httptestfile" context value, passed through
			// HttpUtil.m.
			string testFile = HttpUtil.m(base.Context.Sr("__httptestfile"));
			// CRLF is kept if present, LF is used otherwise, and an empty separator is used when
			// neither appears; with an empty separator the option-line loop below is skipped
			// entirely.
			string lineBreak = "\r\n";
			if (testFile.IndexOf("\r\n") > -1)
			{
			}
			else if (testFile.IndexOf("\n") > -1)
			{
				lineBreak = "\n";
			}
			else
			{
				lineBreak = "";
			}

			string validationType = "xml";
			int headerStart = -1;
			int headerEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			bool caseSensitive = true;

			string[] lines = HttpUtil.Yp(testFile, lineBreak);

			if (lineBreak.Length > 0)
			{
				for (int lineIndex = 0, step = 0; true; )
				{
					if (lineIndex >= lines.Length)
					{
						// Raised when NextData points past the end of the file.
						throw new TestFailureException("The working line: " + lineIndex + " is greater than file lines.");
					}
					int nextData = -1;
					string[] options = HttpUtil.Yj(lines[lineIndex], '|');
					for (int n = 0, count = options.Length; n < count; n++)
					{
						options[n] = options[n].Trim();
						// Options are matched by lowercase prefix, and the Substring offsets equal
						// each prefix's length. A range needs a comma after at least one
						// character; "RequestLines=3,7" gives requestStart 3 and requestEnd 7
						// through HttpUtil.Av, while a value with no comma leaves the range
						// unchanged.
						if (options[n].ToLower().StartsWith("requestlines="))
						{
							options[n] = options[n].Substring(13);
							if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length)
							{
								requestStart = HttpUtil.Av(options[n].Substring(0, options[n].IndexOf(",")));
								requestEnd = HttpUtil.Av(options[n].Substring(options[n].IndexOf(",") + 1));
							}
						}
						else if (options[n].ToLower().StartsWith("responselines="))
						{
							options[n] = options[n].Substring(14);
							if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length)
							{
								responseStart = HttpUtil.Av(options[n].Substring(0, options[n].IndexOf(",")));
								responseEnd = HttpUtil.Av(options[n].Substring(options[n].IndexOf(",") + 1));
							}
						}
						else if (options[n].ToLower().StartsWith("responseheaders="))
						{
							options[n] = options[n].Substring(16);
							if (options[n].IndexOf(",") > 0 && options[n].IndexOf(",") < options[n].Length)
							{
								headerStart = HttpUtil.Av(options[n].Substring(0, options[n].IndexOf(",")));
								headerEnd = HttpUtil.Av(options[n].Substring(options[n].IndexOf(",") + 1));
							}
						}
						else if (options[n].ToLower().StartsWith("validaterequest="))
						{
							// Keeps the case as written; it is lowercased only when compared
							// below.
							validationType = options[n].Substring(16);
						}
						else if (options[n].ToLower().Equals("caseinsensitive"))
						{
							// Needs the exact word with no value; it affects name and prefix
							// comparisons in CompareXml and CompareJson.
							caseSensitive = false;
						}
						else if (options[n].ToLower().StartsWith("nextdata="))
						{
							// A 1-based line number; the jump below subtracts one to turn it into
							// an array index.
							nextData = HttpUtil.Av(options[n].Substring(9));
						}
						else if (options[n].ToLower().StartsWith("validateurl="))
						{
							string expectedUrl = options[n].Substring(12);
							// Exact, case-sensitive comparison with base.Url; a mismatch throws at
							// once, before any later option on the same line is read.
							if (!expectedUrl.Equals(base.Url))
							{
								throw new TestFailureException("The submitted url does not match the expected url.\r\nSubmitted " + base.Url + ".\r\nExpected " + expectedUrl);
							}
						}
						else if (options[n].ToLower().StartsWith("validatehttpmethod="))
						{
							string expectedMethod = options[n].Substring(19);
							if (!StringUtil.i(expectedMethod, this.HttpMethod))
							{
								throw new TestFailureException("The submitted method does not match the expected method. Submitted " + this.HttpMethod + ". Expected " + expectedMethod + ".");
							}
						}
					}
					// Stops on a line without NextData, or on the line whose step number equals
					// testStep; in the second case testStep is advanced so the next call goes one
					// link further.
					if (nextData == -1)
					{
						break;
					}
					else if (step == testStep)
					{
						testStep++;
						break;
					}
					step++;

					lineIndex = nextData - 1;
				}
			}

			string expectedRequest = "";
			string response = "";
			bool hasRequest = false;

			// A range is in use when either bound was set. It is valid only if start is at least
			// 1, end is not below start, and end does not exceed the line count. With 10 lines,
			// RequestLines=2,4 collects lines[1] to lines[3], each followed by CRLF whatever
			// separator the file used, while RequestLines=0,3 throws.
			if (requestEnd > -1 || requestStart > -1)
			{
				hasRequest = true;
				if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
				{
					for (int i = requestStart - 1; i < requestEnd; i++)
					{
						expectedRequest += lines[i] + "\r\n";
					}
				}
				else
				{
					throw new TestFailureException("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
			}

			// Each header line is split at its first ": ", and the name is stored lowercased in
			// base.CookieJar, where ReadLabel later finds "content-type". Any exception while
			// splitting a line is reported as a malformed-header test failure.
			if (headerEnd > -1 || headerStart > -1)
			{
				if (headerEnd > headerStart - 1 && headerStart - 1 > -1 && headerEnd <= lines.Length)
				{
					for (int i = headerStart - 1; i < headerEnd; i++)
					{
						string line = lines[i];
						try
						{
							string name = StringUtil.A(line, 0, line.IndexOf(": "));
							string value = StringUtil.m(line, line.IndexOf(": ") + 2);
							base.CookieJar.J(name.ToLower(), value);
						}
						catch (Exception)
						{
							throw new TestFailureException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
						}
					}
				}
				else
				{
					throw new TestFailureException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
			}

			// Same range rules as RequestLines; when no ResponseLines are given, response stays
			// empty.
			if (responseEnd > -1 || responseStart > -1)
			{
				if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
				{
					for (int i = responseStart - 1; i < responseEnd; i++)
					{
						response += lines[i] + "\r\n";
					}
				}
				else
				{
					throw new TestFailureException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
			}

			// The submitted request is taken from RequestUrl and checked against the expected
			// lines. A result from HttpUtil.AK on it fails the test before any format comparison.
			if (hasRequest)
			{
				if (HttpUtil.AK(RequestUrl))
				{
					throw new TestFailureException("Component failed to submit postdata when postdata was expected.");
				}
				// Both texts are loaded into XmlNode with ResolveXPathOnSet turned off, each is
				// pointed at its first element with "/[1]", and CompareXml then walks them
				// together.
				if (validationType.ToLower().Equals("xml"))
				{
					XmlNode actualXml = new XmlNode();
					XmlNode expectedXml = new XmlNode();
					actualXml.hw("ResolveXPathOnSet=false");
					expectedXml.hw("ResolveXPathOnSet=false");
					actualXml.hh(RequestUrl);
					expectedXml.hh(expectedRequest);
					actualXml.z("/[1]");
					expectedXml.z("/[1]");
					CompareXml(actualXml, expectedXml, caseSensitive);
				}
				else if (validationType.ToLower().Equals("json"))
				{
					// Both texts are loaded into JsonNode and positioned at the root "/" before
					// CompareJson walks them.
					JsonNode actualJson = new JsonNode();
					JsonNode expectedJson = new JsonNode();
					actualJson.N(RequestUrl);
					expectedJson.N(expectedRequest);
					actualJson.G("/");
					expectedJson.G("/");
					CompareJson(actualJson, expectedJson, caseSensitive);
				}
				else if (validationType.ToLower().Equals("text"))
				{
					// Text mode compares trimmed strings exactly; CaseInsensitive has no effect
					// here.
					if (!expectedRequest.Trim().Equals(RequestUrl.Trim()))
					{
						throw new TestFailureException("The submitted request text does not match the expected request text.");
					}
				}
				else
				{
					throw new TestFailureException("Unable to validate a request of type " + validationType + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}

			// The canned response becomes the response text, and HttpUtil.OQ of it becomes the
			// response bytes, mirroring what a live request leaves in these two fields.
			FormFieldName = response;
			RequestBody = HttpUtil.OQ(response);
			if (forwarder != null)
			{
				// Forwards the response bytes in pieces of at most 1024. For 2500 bytes, end moves
				// 0→1024→2048→2500, giving chunks of 1024, 1024 and 452; an empty body forwards
				// nothing.
				int start = 0;
				for (int end = 0; end < RequestBody.Length;)
				{
					start = end;
					end += (end + 1024) < RequestBody.Length ? 1024 : (RequestBody.Length - end);
					byte[] chunk = new byte[end - start];
					for (int i = 0; i < chunk.Length; ++i)
					{
						chunk[i] = RequestBody[start + i];
					}
					forwarder.ForwardChunk(1, end - start, 10, chunk);
				}
			}
		}

		/// <summary>
		/// Compares the current element of each node and throws on the first difference. It checks,
		/// in order, name, prefix, child count, attribute count, then each attribute's name, prefix
		/// and value, then the element value, and finally recurses into children by position. Names
		/// and prefixes follow caseSensitive, but attribute and element values are always compared
		/// exactly.
		/// </summary>
		private void CompareXml(XmlNode actual, XmlNode expected, bool caseSensitive)
		{
			// With caseSensitive false only the lowercased names must match; with it true the
			// exact names must match.
			if (!(caseSensitive || expected.N().ToLower().Equals(actual.N().ToLower())) || (caseSensitive && !(expected.N().Equals(actual.N()))))
			{
				throw new TestFailureException("Element names do not match. Expected " + expected.N() + " but found " + actual.N());
			}
			if (!(caseSensitive || expected.Y().ToLower().Equals(actual.Y().ToLower())) || (caseSensitive && !(expected.Y().Equals(actual.Y()))))
			{
				throw new TestFailureException("Prefixes do not match. For element " + expected.N() + " expected prefix " + expected.Y() + " but found " + actual.Y());
			}
			if (expected.i() != actual.i())
			{
				throw new TestFailureException("Children count does not match for element " + expected.N() + ".");
			}
			if (expected.G() != actual.G())
			{
				throw new TestFailureException("Attribute count does not match for element " + expected.N() + ".");
			}
			for (int i = 0; i < expected.G(); ++i)
			{
				if ((caseSensitive && !(expected.R(i).Equals(actual.R(i)))) || (!caseSensitive && !(expected.R(i).ToLower().Equals(actual.R(i).ToLower()))))
				{
					throw new TestFailureException("Attributes do not match for element " + expected.N() + ". Expected attribute named " + expected.R(i) + " but instead found " + actual.R(i) + ".");
				}
				if ((caseSensitive && !(expected.A(i).Equals(actual.A(i)))) || (!caseSensitive && !(expected.A(i).ToLower().Equals(actual.A(i).ToLower()))))
				{
					throw new TestFailureException("Attribute prefixes do not match for element " + expected.N() + " attribute " +
						expected.R(i) + ". Expected prefix " + expected.A(i) +
						" but instead found " + actual.A(i) + ".");
				}
				if (!expected.s(i).Equals(actual.s(i)))
				{
					throw new TestFailureException("Attribute values do not match for element " + expected.N() + " attribute " +
						expected.R(i) + ". Expected value " + expected.s(i) +
						" but instead found " + actual.s(i) + ".");
				}
			}
			// An expected value of "*" accepts any actual value.
			if (expected.K() != "*" && !expected.K().Equals(actual.K()))
			{
				throw new TestFailureException("Element values do not match. Expected element " + expected.N() + " to have value " + expected.K() + ", but instead found " + actual.K() + ".");
			}

			for (int i = 0; i < expected.i(); ++i)
			{
				// Both nodes are moved to child i+1 (1-based) using the expected node's path,
				// which lines up because the child counts already matched. Each path is restored
				// after the recursive call so the loop keeps its place.
				string path = expected.U();
				expected.z(path + "/[" + (i + 1) + "]");
				actual.z(path + "/[" + (i + 1) + "]");
				CompareXml(actual, expected, caseSensitive);
				expected.z(path);
				actual.z(path);
			}
		}

		/// <summary>
		/// JSON counterpart of CompareXml: name, child count and value, then children by position.
		/// caseSensitive applies only to names, and there is no "*" wildcard for values.
		/// </summary>
		private void CompareJson(JsonNode actual, JsonNode expected, bool caseSensitive)
		{
			if (!(caseSensitive || expected.K().ToLower().Equals(actual.K().ToLower())) || (caseSensitive && !(expected.K().Equals(actual.K()))))
			{
				throw new TestFailureException("Element names do not match. Expected " + expected.K() + " but found " + actual.K());
			}
			if (expected.Q() != actual.Q())
			{
				throw new TestFailureException("Children count does not match for element " + expected.K() + ".");
			}
			if (!expected.J().Equals(actual.J()))
			{
				throw new TestFailureException("Element values do not match. Expected element " + expected.K() + " to have value " + expected.J() + ", but instead found " + actual.J() + ".");
			}

			for (int i = 0; i < expected.Q(); ++i)
			{
				string path = expected.O();
				expected.G(path + "/[" + (i + 1) + "]");
				actual.G(path + "/[" + (i + 1) + "]");
				CompareJson(actual, expected, caseSensitive);
				expected.G(path);
				actual.G(path);
			}
		}

		/// <summary>
		/// Main sub-routine to initiate HTTP request.
		/// </summary>
		protected internal override void PrepareRequest()
		{
			// When HttpUtil.AK returns true for the test-file setting a live request is built and
			// sent; otherwise the else branch replays the test file through ValidateRequest.
			if (HttpUtil.AK(base.Context.Sr("__httptestfile")))
			{
				HttpRequest request = new HttpRequest(this);
				// Engine settings are passed as "Name=value" strings through request.AE before any
				// request properties are set.
				request.AE("OutBufferSize=0x10100");
				request.AE("InBufferSize=0x10100");
				request.AE("SynchronizeEvents=false");
				request.AE("SSLIncludeCertChain=True");
				// UsePlatformHTTP is read from the context with false as its default.
				bool usePlatformHttp = HttpUtil.i(base.Context.Sr("UsePlatformHTTP"), false);
				if (usePlatformHttp)
				{
					request.AE("UsePlatformHTTPClient=true");
				}
				if (this.IsAsync)
				{
					request.AE("UseManagedSecurityAPI=true");
				}
				request.O(true);

				request.AE("UserAgent=" + GetEngineBanner());

				// SoapAction is sent as the RecordToFile option and ClientCertificate as the
				// Authorization option, each wrapped in double quotes.
				if (!HttpUtil.AK(SoapAction))
				{
					request.AE("RecordToFile=\"" + SoapAction + "\"");
				}

				if (!HttpUtil.AK(ClientCertificate))
				{
					request.AE("Authorization=\"" + ClientCertificate + "\"");
				}

				// Each ValueNames entry is passed through unchanged as an option string.
				if (ValueNames != null && ValueNames.Length > 0)
				{
					for (int i = 0; i < ValueNames.Length; i++)
					{
						request.AE(ValueNames[i]);
					}
				}

				// Response text and both stores are reset before sending. This keeps cookies from
				// AddCookie (cnt) and headers parsed below (base.CookieJar) from a previous call
				// out of this one.
				FormFieldName = null;

				cnt = new NameValueStore();

				base.CookieJar = new NameValueStore();
				request.AS(base.Url);

				// base.Accept is matched against scheme names and turned into request.T codes:
				// basic 0, digest 1, none 3, ntlm 4, negotiate 5. Any other value leaves request.T
				// uncalled.
				if (!HttpUtil.AK(base.Accept))
				{
					if (StringUtil.i(base.Accept, "basic"))
					{
						request.T(0);
					}
					else if (StringUtil.i(base.Accept, "digest"))
					{
						request.T(1);
					}
					else if (StringUtil.i(base.Accept, "none"))
					{
						request.T(3);
					}
					else if (StringUtil.i(base.Accept, "ntlm"))
					{
						request.T(4);
					}
					else if (StringUtil.i(base.Accept, "negotiate"))
					{
						request.T(5);
					}
				}

				if (!HttpUtil.AK(this.AcceptCharset))
				{
					// AcceptCharset is sent as the KerberosSPN option.
					request.AE("KerberosSPN=\"" + this.AcceptCharset + "\"");
				}

				// A POST with RequestKind "querystring" is turned into a GET here, with the form
				// fields appended to the URL. The changed HttpMethod stays on the object after
				// this call, and it routes the method dispatch below to the GET branch.
				if (StringUtil.i(this.HttpMethod, "post"))
				{
					if (!HttpUtil.AK(RequestKind) && StringUtil.i(RequestKind, "querystring"))
					{
						this.HttpMethod = "get";
						request.AS(base.Url + "?" + this.BuildFormBody(FormFields));
					}
				}

				request.AE("HTTPVersion=" + base.HttpVersion);

				if (ProxyScheme != null)
				{
					// Any failure opening the proxy stream is rethrown as TestFailureException
					// carrying only the original message.
					Stream proxyStream = null;
					try
					{
						proxyStream = HttpUtil.U(base.Context, ProxyScheme);
					}
					catch (Exception ex)
					{
						throw new TestFailureException(ex.Message);
					}
					request.AJ(proxyStream);
				}
				if (FollowRedirects)
				{
					request.L(1);
				}
				else
				{
					request.L(0);
				}

				// Each QueryParameters key and its value are passed to request.m as a pair.
				if (base.QueryParameters != null && base.QueryParameters.A() > 0)
				{
					KeyEnumerator keys;
					for (keys = base.QueryParameters.e(); keys.HX(); )
					{
						string key = (string)keys.Hk();
						request.m(key, (string)base.QueryParameters.w(key));
					}
				}

				// Each header is written as name, ": ", value and CRLF, with two double-quote
				// characters when HttpUtil.AK flags the value. The joined text, shortened by two
				// characters with Substring to drop the CRLF after the last header, goes to
				// request.AW.
				if (Headers != null && Headers.A() > 0)
				{
					TextBuffer headerText = new TextBuffer();
					KeyEnumerator headerKeys;
					for (headerKeys = Headers.e(); headerKeys.HX(); )
					{
						string headerName = (string)headerKeys.Hk();
						string headerValue = (string)Headers.w(headerName);

						headerText.Sy(headerName);
						headerText.Sy(": ");

						if (HttpUtil.AK(headerValue))
						{
							headerText.Sy("\"\"");
						}
						else
						{
							headerText.Sy(headerValue);
						}

						headerText.Sy("\r\n");
					}
					request.AW(headerText.ToString().Substring(0, headerText.A() - 2));
				}

				if (!HttpUtil.AK(DownloadPath))
				{
					request.B(DownloadPath);
				}

				request.Ag(Timeout);

				if (!HttpUtil.AK(ResponseFilePath))
				{
					request.AP(ResponseFilePath);
				}

				if (!HttpUtil.AK(ContentType))
				{
					request.AK(ContentType);
				}

				if (!HttpUtil.AK(this.Referer))
				{
					request.AA(this.Referer);
				}

				// KeepAlive must be exactly the string "true"; the proxy block below runs only
				// when it is not.
				if (this.KeepAlive.Equals("true"))
				{
					request.AE("RaiseProxyReadErrors=false");
					request.AI(true);
				}

				// Proxy settings apply only when Cookie passes the HttpUtil.AK check and KeepAlive
				// is not "true". The scheme from ReadStatus maps to request.AT codes basic 0,
				// digest 1, proprietary 2, none 3, ntlm 4 and negotiate 5.
				if (!HttpUtil.AK(this.Cookie) && !this.KeepAlive.Equals("true"))
				{
					request.e(this.Cookie, RetryCount);

					string proxyAuthScheme = ReadStatus();
					if (!HttpUtil.AK(proxyAuthScheme))
					{
						if (StringUtil.i(proxyAuthScheme, "basic"))
						{
							request.AT(0);
						}
						else if (StringUtil.i(proxyAuthScheme, "digest"))
						{
							request.AT(1);
						}
						else if (StringUtil.i(proxyAuthScheme, "proprietary"))
						{
							request.AT(2);
						}
						else if (StringUtil.i(proxyAuthScheme, "none"))
						{
							request.AT(3);
						}
						else if (StringUtil.i(proxyAuthScheme, "ntlm"))
						{
							request.AT(4);
						}
						else if (StringUtil.i(proxyAuthScheme, "negotiate"))
						{
							request.AT(5);
						}
					}

					if (!HttpUtil.AK(base.ProxyUrl))
					{
						request.Ah(base.ProxyUrl);
					}

					if (!HttpUtil.AK(ProxyHost))
					{
						request.Ac(ProxyHost);
					}

					string proxyAuthorization = ReadCode();
					if (!HttpUtil.AK(proxyAuthorization))
					{
						request.AE("ProxyAuthorization=" + proxyAuthorization);
					}

					// ReadZone maps to request.Av codes auto 0, always 1, never 2 and tunnel 3;
					// other values leave it unset.
					string proxySsl = ReadZone();
					if (StringUtil.i(proxySsl, "auto"))
					{
						request.Av(0);
					}
					else if (StringUtil.i(proxySsl, "always"))
					{
						request.Av(1);
					}
					else if (StringUtil.i(proxySsl, "never"))
					{
						request.Av(2);
					}
					else if (StringUtil.i(proxySsl, "tunnel"))
					{
						request.Av(3);
					}
				}

				// Firewall settings apply only when GetSection yields a value. The user and alias
				// are set only when GetRange does, and GetQuota maps none, tunnel, socks4 and
				// socks5 to request.P codes 0 to 3.
				string firewallHost = this.GetSection();
				if (!HttpUtil.AK(firewallHost))
				{
					request.G();
					request.Q(this.GetSection());
					request.m(this.GetLimit());

					string firewallUser = this.GetRange();
					if (!HttpUtil.AK(firewallUser))
					{
						request.R(firewallUser);
						request.K(this.GetAlias());
					}
					string firewallType = this.GetQuota();
					if (StringUtil.i(firewallType, "none"))
					{
						request.P(0);
					}
					else if (StringUtil.i(firewallType, "tunnel"))
					{
						request.P(1);
					}
					else if (StringUtil.i(firewallType, "socks4"))
					{
						request.P(2);
					}
					else if (StringUtil.i(firewallType, "socks5"))
					{
						request.P(3);
					}
				}

				// Encoded once from RequestUrl; PATCH, PUT and plain POST send these bytes.
				byte[] body = HttpUtil.YL(RequestUrl, EncodingName);
				if (StringUtil.i(this.HttpMethod, "patch"))
				{
					request.J("PATCH");
					request.h(BaseUrl);
					request.AO(body);
				}
				else if (StringUtil.i(this.HttpMethod, "put"))
				{
					request.J("PUT");
					request.h(BaseUrl);
					request.AO(body);
				}
				else if (StringUtil.i(this.HttpMethod, "post"))
				{
					request.h(BaseUrl);
					if (StringUtil.i(RequestKind, "querystring"))
					{
						request.AS(base.Url + "?" + this.BuildFormBody(FormFields));
						request.J("GET");
					}
					else if (StringUtil.i(RequestKind, "multipartformdata"))
					{
						// Body layout: LF, the delimiter line, LF, the field parts (each ending in
						// delimiter and LF), then two extra bytes. The last LF is overwritten with
						// '-' and followed by '-' and LF, so the body ends with "--boundary--"
						// plus LF, even when there are no fields.
						if (HttpUtil.AK(this.Authorization))
						{
							CreateBoundary();
						}
						request.J("POST");
						request.h("multipart/form-data; boundary=\"" + this.Authorization + "\"");

						byte[] multipart = { 10 };
						int offset = multipart.Length;
						multipart = ResizeBuffer(multipart, multipart.Length + UploadData.Length + 1);
						CopyBytes(UploadData, multipart, offset);
						multipart[multipart.Length - 1] = 10;
						byte[] fields = HttpUtil.YL(BuildMultipartFields(FormFields), EncodingName);
						offset = multipart.Length;
						multipart = ResizeBuffer(multipart, multipart.Length + fields.Length);
						CopyBytes(fields, multipart, offset);
						int last = multipart.Length;
						multipart = ResizeBuffer(multipart, last + 2);
						multipart[last - 1] = 45;
						multipart[last] = 45;
						multipart[last + 1] = 10;
						request.AO(multipart);
					}
					else
					{
						request.J("POST");
						// When RequestUrl produced no bytes, the URL-encoded form fields are sent
						// instead. The content type is replaced with
						// application/x-www-form-urlencoded when request.w() gives nothing by
						// HttpUtil.AK, or a multipart type carrying this class's boundary prefix.
						if (body == null || body.Length == 0)
						{
							body = HttpUtil.YL(this.BuildFormBody(FormFields), EncodingName);
						}
						string contentType = request.w();
						if (HttpUtil.AK(contentType)
							|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
						{
							request.h("application/x-www-form-urlencoded");
						}
						request.AO(body);
					}
				}
				else if (StringUtil.i(this.HttpMethod, "get"))
				{
					request.J("GET");
				}
				else if (StringUtil.i(this.HttpMethod, "delete"))
				{
					request.J("DELETE");
				}
				else if (StringUtil.i(this.HttpMethod, "upload"))
				{
					// Upload body: the delimiter line and LF, then form-field parts only when
					// ResponseBytes is non-empty, then the file parts collected by SetField in
					// BodyBytes, and finally the same "--" and LF closing as the multipart branch.
					// Unlike that branch, it has no leading LF.
					if (HttpUtil.AK(this.Authorization))
					{
						CreateBoundary();
					}
					request.J("POST");
					request.h("multipart/form-data; boundary=\"" + this.Authorization + "\"");

					byte[] upload = new byte[0];
					upload = ResizeBuffer(upload, UploadData.Length + 1);
					CopyBytes(UploadData, upload, 0);
					upload[UploadData.Length] = 10;

					if (ResponseBytes != null && ResponseBytes.Length > 0)
					{
						int offset = upload.Length;
						byte[] fields = HttpUtil.YL(BuildMultipartFields(FormFields), EncodingName);
						upload = ResizeBuffer(upload, upload.Length + fields.Length);
						CopyBytes(fields, upload, offset);
					}

					if (BodyBytes != null && BodyBytes.Length > 0)
					{
						int offset = upload.Length;
						upload = ResizeBuffer(upload, upload.Length + BodyBytes.Length);
						CopyBytes(BodyBytes, upload, offset);
					}
					int last = upload.Length;
					upload = ResizeBuffer(upload, last + 2);
					upload[last - 1] = 45;
					upload[last] = 45;
					upload[last + 1] = 10;
					request.AO(upload);
				}

				try
				{
					request.AQ(0);

					if (!HttpUtil.AK(AuthType))
					{
						TraceLogger.B(AuthType).d(2, "[Request] {0} {1}", this.HttpMethod.ToUpper(), request.m());
					}

					// HEAD is sent through its own call here even though the method setup above
					// has no HEAD branch; any method not listed goes to request.AR.
					if (StringUtil.i(this.HttpMethod, "get"))
					{
						request.AX(request.m());
					}
					else if (StringUtil.i(this.HttpMethod, "head"))
					{
						request.Am(request.m());
					}
					else if (StringUtil.i(this.HttpMethod, "put"))
					{
						request.AL(request.m());
					}
					else
					{
						request.AR(request.m());
					}

					RequestBody = request.x();
					// Response header lines containing ": " are stored by lowercased name in
					// base.CookieJar. Set-Cookie lines are skipped, and the status line has no ":
					// " so it is skipped too.
					string[] headerLines = HttpUtil.Yp(request.P(), "\r\n");
					for (int i = 0; i < headerLines.Length; ++i)
					{
						string headerName = headerLines[i];
						if (headerName.IndexOf(": ") > -1)
						{
							string headerValue = StringUtil.m(headerName, headerName.IndexOf(": ") + 2);
							headerName = StringUtil.A(headerName, 0, headerName.IndexOf(": "));
							if (!StringUtil.i(headerName, "Set-Cookie"))
							{
								base.CookieJar.J(headerName.ToLower(), headerValue);
							}
						}
					}

					// The response is decoded with the charset from the content-type header,
					// falling back to EncodingName when there is no charset or decoding with it
					// throws.
					string charset = this.GetCharset(ReadLabel());
					if (!HttpUtil.AK(charset))
					{
						try
						{
							FormFieldName = HttpUtil.YA(RequestBody, charset);
						}
						catch (Exception)
						{
							FormFieldName = HttpUtil.YA(RequestBody, EncodingName);
						}
					}
					else
					{
						FormFieldName = HttpUtil.YA(RequestBody, EncodingName);
					}
				}
				catch (Exception ex)
				{
					// Whatever bytes were received are still decoded into the response text, so
					// they stay readable after the failure is thrown.
					FormFieldName = HttpUtil.YA(request.x(), EncodingName);
					throw new TestFailureException(ex);
				}
				finally
				{
					// When AuthType is set, the response line is logged at level 2 and full
					// request and response entries at level 3. The password is passed through
					// HttpUtil.V with "." and "*" before logging. Raw bodies are added only when
					// ValidateCertificates is set or ThreadCount is at least 4.
					if (!HttpUtil.AK(AuthType))
					{
						TraceLogger.B(AuthType).d(2, "[Response] {0}", request.R());
						TextBuffer log = new TextBuffer();
						if (!HttpUtil.AK(ClientIdentity))
						{
							log.Sy("\t[Connection: ").Sy(ClientIdentity).Sy("]\t");
						}
						log.Sy("[Request]\r\n[HTTP Headers]\r\n");
						log.Sy("HTTP Auth Scheme: ").Sy((object)request.h());
						log.Sy("\r\nUser: ").Sy(request.Q());
						log.Sy("\r\nPassword: ").Sy(HttpUtil.V(request.U(), ".", "*")).Sy("\r\n");
						// Scheme code 4 is the value the "ntlm" setting passes to request.T; the
						// note is added only when both user and password fail the HttpUtil.AK
						// check.
						if (request.h() == 4 && HttpUtil.AK(request.Q()) && HttpUtil.AK(request.U()))
						{
							log.Sy("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (statusCode == 401)
							{
								log.Sy("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						log.Sy(request.AE("SentHeaders"));
						if (ValidateCertificates || ThreadCount >= 4)
						{
							byte[] sent = request.A();
							if (sent != null)
							{
								log.Sy(HttpUtil.OS(sent));
							}
						}
						log.Sy("\r\n");
						TraceLogger.B(AuthType).V(3, log.ToString());
						log.e(0);
						if (!HttpUtil.AK(ClientIdentity))
						{
							log.Sy("\t[Connection: " + ClientIdentity + "]\t");
						}
						log.Sy("[Response]\r\n[HTTP Headers]\r\n").Sy(request.R()).Sy("\r\n").Sy(request.P());
						if (ValidateCertificates || ThreadCount >= 4)
						{
							byte[] received = request.x();
							if (received != null)
							{
								log.Sy(HttpUtil.OS(received));
							}
						}
						TraceLogger.B(AuthType).V(3, log.ToString());
					}
					// Runs after both success and failure, so the request is disposed even when
					// TestFailureException propagates.
					request.Dispose();
				}
			}
			else
			{
				ValidateRequest();
			}
		}


		/// <summary>
		/// Returns character set property from a content-type HTTP response header value.
		/// </summary>
		public string GetCharset(string contentType)
		{
			string charset = "";
			if (contentType != null && contentType != "")
			{
				// Looks for the first segment that, after trimming, starts with "charset" in any
				// case. For " charset=UTF-8" the split on '=' yields two pieces and "UTF-8" is
				// returned. A segment without exactly one '=' is passed over, and a null or empty
				// input returns "". Surrounding quotes are not removed.
				string[] parts = StringUtil.G(contentType, ";");
				for (int i = 0; i < parts.Length; ++i)
				{
					string part = parts[i].Trim();
					if (part.ToLower().StartsWith("charset"))
					{
						string[] pair = StringUtil.G(part, "=");
						if (pair.Length == 2)
						{
							charset = pair[1].Trim();
							break;
						}
					}
				}
			}
			return charset;
		}

		public override string ReadName()
		{
			// Builds a status line such as "HTTP/1.1 200 OK" from httpVersion, statusCode and
			// statusText after SetVersionStatus("1.1", 200, "OK").
			int code = 999;
			TextBuffer status = new TextBuffer();
			status.Sy("HTTP/");
			status.Sy(this.httpVersion);
			status.Sy(" ");
			code = statusCode;
			status.Sy((object)code);
			status.Sy(" ");
			status.Sy(statusText);
			return status.ToString();
		}

		public override string ReadQuery()
		{
			// Produces the same status line as ReadName from the same three fields.
			int code = 999;
			TextBuffer status = new TextBuffer();
			status.Sy("HTTP/");
			status.Sy(this.httpVersion);
			status.Sy(" ");
			code = statusCode;
			status.Sy((object)code);
			status.Sy(" ");
			status.Sy(statusText);
			return status.ToString();
		}

		public override int ReadCount()
		{
			// Returns 0 until SetStatus, SetStatusIfAllowed or SetVersionStatus stores a code.
			int code = statusCode;
			return code;
		}

		public override string ReadLabel()
		{
			// Both request paths store header names lowercased, so "content-type" finds the header
			// whatever case the server or test file used; a missing or non-string entry gives
			// null.
			object value = base.CookieJar.w("content-type");
			return value is string ? ((string)value) : null;
		}

		public override string ReadHost()
		{
			// Response text filled by PrepareRequest or ValidateRequest; it is null between the
			// reset in PrepareRequest and the decode.
			string text = FormFieldName;
			return text;
		}

		public override byte[] ReadBytes()
		{
			// Response bytes filled by PrepareRequest or ValidateRequest.
			byte[] data = RequestBody;
			return data;
		}

		/// <summary>
		/// Returns a stream for the response data. 
		/// </summary>
		///
		/// It is the responsibility of the calling class (async or otherwise)
		/// to read from the supplied stream.
		public override Stream OpenStream()
		{
			Stream stream;
			// Re-encodes the response text with EncodingName, so the bytes can differ from
			// ReadBytes when the response was decoded with a charset from its header.
			if (FormFieldName != null)
			{
				stream = new MemoryStream(HttpUtil.YL(FormFieldName, EncodingName));
			}
			else
			{
				stream = null;
			}
			return stream;
		}

		/// <summary>
		/// For each field it writes a Content-Disposition header and a blank line (LF only), the
		/// value as HttpUtil.AE returns it, LF, the delimiter line decoded from UploadData, and LF.
		/// The boundary is created on the first field if missing, and an empty store returns "".
		/// </summary>
		private string BuildMultipartFields(NameValueStore fields)
		{
			TextBuffer text = new TextBuffer();
			for (KeyEnumerator keys = fields.e(); keys.HX(); )
			{
				string name = (string)keys.Hk();
				string disposition = "Content-Disposition: form-data; name=\"" +
					name + "\"\n\n";
				if (HttpUtil.AK(this.Authorization))
				{
					CreateBoundary();
				}
				text.Sy(disposition);
				text.Sy(HttpUtil.AE((string)fields.w(name)));
				text.Sy('\n');
				text.Sy(HttpUtil.YA(UploadData, EncodingName));
				text.Sy('\n');
			}
			return text.ToString();
		}

		public override void SetField(string name, string fileName)
		{
			string file = fileName;
			string field = name;
			// A file part starts with its name, file name and an octet-stream type, followed by a
			// blank line.
			string disposition = "Content-Disposition: form-data; name=\"" +
				field + "\"; filename=\"" + file +
				"\"\nContent-Type: application/octet-stream\n\n";
			// Captured before the header is appended, so the truncation in the catch block removes
			// the header as well when the file cannot be read. BodyBytes must already be non-null.
			int offset = BodyBytes.Length;
			if (HttpUtil.AK(this.Authorization))
			{
				CreateBoundary();
			}
			byte[] header = HttpUtil.YL(disposition, EncodingName);
			BodyBytes = ResizeBuffer(BodyBytes, BodyBytes.Length + header.Length);
			CopyBytes(header, BodyBytes, offset);

			byte[] content = new byte[0];
			try
			{
				content = HttpUtil.s(base.Context, file);
			}
			catch (Exception ex)
			{
				BodyBytes = ResizeBuffer(BodyBytes, offset);
				throw new TestFailureException(ex.Message);
			}
			offset = BodyBytes.Length;
			BodyBytes = ResizeBuffer(BodyBytes, BodyBytes.Length + content.Length);
			CopyBytes(content, BodyBytes, offset);

			// Closes the part with LF, delimiter and LF. With 80 header bytes, 100 file bytes and
			// a 30-byte delimiter, BodyBytes grows from 0 to 80, 180 and 212, with LF at 180, the
			// delimiter at 181 to 210 and LF at 211.
			offset = BodyBytes.Length;
			BodyBytes = ResizeBuffer(BodyBytes, BodyBytes.Length + UploadData.Length + 2);
			BodyBytes[offset] = 10;
			CopyBytes(UploadData, BodyBytes, offset + 1);
			BodyBytes[UploadData.Length + offset + 1] = 10;
		}

		public void SetStatus(int code, string description)
		{
			// The forwarder is told first, then the code and text used by ReadName, ReadQuery and
			// ReadCount are stored.
			if (forwarder != null)
			{
				forwarder.SetStatus(code, description);
			}
			this.statusCode = code;
			this.statusText = description;
		}

		public void RecordEvent(string name, int code, string description)
		{
			if (forwarder != null)
			{
				forwarder.RecordEvent(name, code, description);
			}
		}

		public void ForwardWarning(int code, string description)
		{
			if (forwarder != null)
			{
				forwarder.ForwardWarning(code, description);
			}
		}

		public void ForwardCode(int code)
		{
			if (forwarder != null)
			{
				forwarder.ForwardCode(code);
			}
		}

		public void SetStatusIfAllowed(int code, string description)
		{
			if (forwarder != null)
			{
				forwarder.SetStatusIfAllowed(code, description);
			}
			// The forwarder is always told, but the local status is only stored when HttpUtil.G()
			// returns false.
			if (!HttpUtil.G())
			{
				this.statusCode = code;
				this.statusText = description;
			}
		}

		public void ForwardHeader(string name, string value)
		{
			if (forwarder != null)
			{
				forwarder.ForwardHeader(name, value);
			}
		}

		public void ClearCookies(string location, bool[] handled)
		{
			// The forwarder sees handled before this method sets it. With FollowRedirects on,
			// handled[0] becomes true and both stores are emptied, so handled needs at least one
			// element.
			if (forwarder != null)
			{
				forwarder.ClearCookies(location, handled);
			}
			if (FollowRedirects)
			{
				handled[0] = true;
				base.CookieJar.Clear();
				cnt.Clear();
			}
		}

		public void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (forwarder != null)
			{
				forwarder.AddCookie(name, value, expires, domain, path, secure);
			}
			// Builds the stored cookie text by appending "; expires=", "; domain=", "; path=" and
			// "; secure" only for attributes that are present.
			string cookie = value;
			if (!HttpUtil.AK(expires))
			{
				cookie += "; expires=" + expires;
			}
			if (!HttpUtil.AK(domain))
			{
				cookie += "; domain=" + domain;
			}
			if (!HttpUtil.AK(path))
			{
				cookie += "; path=" + path;
			}
			if (secure)  
			{ 
				cookie += "; secure"; 
			}
			// The first cookie for a name is stored as a plain string. A second one turns the
			// entry into a CookieList holding both, and later ones are appended to that list.
			if (cnt.ContainsKey(name))
			{
				if (cnt.w(name) is CookieList)
				{
					((CookieList)cnt.w(name)).Add(cookie);
				}
				else
				{
					CookieList cookies = new CookieList();
					cookies.Add((string)cnt.w(name));
					cookies.Add(cookie);
					cnt.m(name);
					cnt.J(name, cookies);
				}
			}
			else
			{
				cnt.J(name, cookie);
			}
		}

		public void SetVersionStatus(string version, int code, string description)
		{
			if (forwarder != null)
			{
				forwarder.SetVersionStatus(version, code, description);
			}
			// Sets all three fields that ReadName and ReadQuery combine into the status line.
			this.httpVersion = version;
			this.statusCode = code;
			this.statusText = description;
		}

		public void ForwardInt(int value)
		{
			if (forwarder != null)
			{
				forwarder.ForwardInt(value);
			}
		}

		public void ForwardChunk(int direction, long length, int kind, byte[] data)
		{
			if (forwarder != null)
			{
				forwarder.ForwardChunk(direction, length, kind, data);
			}
		}

		public void AddHeaderLine(string line)
		{
			if (forwarder != null)
			{
				forwarder.AddHeaderLine(line);
			}
			// Every header line is kept in receivedHeaders, whether or not a forwarder is set.
			this.receivedHeaders.Add(line);
		}

		public void SetResponseBody(byte[] data, string password, string user, string text, bool[] accepted)
		{
			// Any exception from FileHelper.B is swallowed, leaving accepted[0] as it was.
			// Otherwise its result replaces accepted[0] before the forwarder sees the array.
			try
			{
				accepted[0] = FileHelper.B(base.Context, data, accepted[0]);
			}
			catch (Exception)
			{
			}

			if (forwarder != null)
			{
				forwarder.SetResponseBody(data, password, user, text, accepted);
			}
			// The parameters arrive as password then user and are stored into the matching
			// Username and Password properties.
			responseBody = data;
			Username = user;
			Password = password;
		}

		public byte[] ResizeBuffer(byte[] source, int size)
		{
			// Returns a new array of the requested size holding the first min(size, source.Length)
			// bytes. Growing 5 bytes to 8 adds 3 zero bytes, and shrinking to 3 drops the rest;
			// callers rely on this for both appending and the rollback in SetField.
			byte[] result = new byte[size];
			int count = size < source.Length ? size : source.Length;
			for (int i = 0; i < count; ++i)
			{
				result[i] = source[i];
			}
			return result;
		}

		public void CopyBytes(byte[] source, byte[] target, int offset)
		{
			// Copies only what fits from offset onward. A 4-byte source into a 10-byte target at
			// offset 8 copies 2 bytes, and an offset past the end copies nothing.
			int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			for (int i = 0; i < count; ++i)
			{
				target[offset + i] = source[i];
			}
		}

		public string GetEngineBanner()
		{
			string banner = this.EngineBanner;
			return banner;
		}

		/// <summary>
		/// Receives each line given to AddHeaderLine.
		/// </summary>
		private CookieList receivedHeaders = new CookieList();
		private string statusText = "";
		/// <summary>
		/// Stays 0 until a status callback sets it.
		/// </summary>
		private int statusCode = 0;
		/// <summary>
		/// Used in the status line until SetVersionStatus replaces it.
		/// </summary>
		private string httpVersion = "1.1";
		/// <summary>
		/// When null, every forwarding method only updates local state.
		/// </summary>
		private IHttpForwarder forwarder = null;
		/// <summary>
		/// Static, so it is shared by all instances and counts replay steps across ValidateRequest
		/// calls; nothing in this class resets it.
		/// </summary>
		private static int testStep = 0;
	}
}
