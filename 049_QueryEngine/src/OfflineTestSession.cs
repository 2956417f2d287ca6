/*
 * Replays scripted HTTP exchanges from a test file, or from base64 content given in place of a
 * path, instead of contacting a server. Execute finds the current definition through
 * preProcessHTTPLines. That method's static skipDefinitions counter moves forward one definition
 * per call, so consecutive requests on the same file get consecutive definitions. opts then turns
 * the definition's options into line ranges and flags on a ValidationOptions. Execute checks the
 * url, method, headers and body against those ranges, logs the scripted status and headers to the
 * ThrottledWriter, and streams the scripted body through executeScript. A SinkException raised
 * while Execute validates or replays, or inside ConnectAndGetVerifier, resets the counter to the
 * first definition.
 */
using System;

namespace QueryEngine
{
	/// <summary>
	/// Replays an offline HTTP test definition: validates the submitted
	/// request against the definition file and returns the recorded response.
	/// </summary>
	internal class OfflineTestSession
	{
		/// <summary>
		/// Number of definitions already used from the current test file. It is static, so every
		/// session shares it and the next Execute picks the definition after the last one used;
		/// ResetNextDataCount sets it back to 0.
		/// </summary>
		private static int skipDefinitions = 0;
		/// <summary>
		/// Test file seen by the last ResetIfFileChanged call, shared by all sessions, so that
		/// switching files restarts at the first definition.
		/// </summary>
		private static string lastFilePath = "";
		/// <summary>
		/// Index, within the file's lines, of the option line of the definition being run.
		/// preProcessHTTPLines sets it and opts adds it to every relative range.
		/// </summary>
		private int workingLine;
		/// <summary>
		/// Set by Interrupt and cleared at the start of each Execute. It is only checked when the
		/// definition carries the interrupted option.
		/// </summary>
		private bool interrupted;
		private readonly HttpRequest provider;
		private readonly string filename;

		public OfflineTestSession(HttpRequest provider)
		{
			this.provider = provider;
			this.filename = provider.getFilePath();
		}

		/// <summary>
		/// Resets the definition counter when a different test file is used.
		/// </summary>
		public void ResetIfFileChanged()
		{
			// Compared with the shared path so the counter is cleared only when the file changes;
			// the path is stored either way.
			if (!filename.Equals(lastFilePath))
				ResetNextDataCount();
			lastFilePath = filename;
		}

		/// <summary>
		/// Posts to the given url and reads the verifier from the response,
		/// checking that the expected local host and port were used.
		/// </summary>
		public static string ConnectAndGetVerifier(HttpRequest request, string url, string host, int port)
		{
			// The POST response must be a JSON object with at least one member. Its top-level
			// members are stored by lowercased name with every double quote removed from the
			// values. Then localhost and localport are compared with the host and port the caller
			// used.
			string verifier;
			try
			{
				request.setUrl(url);
				HttpRequestHandler2 handler = new HttpRequestHandler2(request);
				string body = new ByteWriter().Send(handler, "POST");
				TextRequestChannel json = new TextRequestChannel();
				json.SendText(body);
				json.GoToPath("/");
				if (json.GetChildCount() == 0)
					throw new SinkException("", "There is a problem with the test file.");

				SynchronizedTable<string, string> values = new SynchronizedTable<string, string>();
				for (int i = 0; i < json.GetChildCount(); i++)
					values.Swap(json.GetChildName(i).ToLower(), StringUtil.Replace(json.GetChildValue(i), "\"", ""));

				string expectedHost = values.GetItem("localhost");
				// A missing or unparsable localport becomes 0, which then has to equal the
				// caller's port.
				int expectedPort = StringUtil.ToInt(values.GetItem("localport"), 0);
				if ("localhost".Equals(host))
					host = "127.0.0.1";
				if ("localhost".Equals(expectedHost))
					expectedHost = "127.0.0.1";
				if (!host.Equals(expectedHost))
					throw new SinkException("", "A different localhost was expected");
				if (port != expectedPort)
					throw new SinkException("", "A different port was expected");
				verifier = values.GetItem("verifier");
			}
			catch (SinkException ex)
			{
				// Any SinkException here, including the host and port mismatches above, clears the
				// definition counter and is rethrown as a new SinkException carrying only the
				// message.
				ResetNextDataCount();
				throw new SinkException("", StringUtil.GetExceptionMessage(ex));
			}
			return verifier;
		}

		public static void ResetNextDataCount()
		{
			skipDefinitions = 0;
		}

		public void Interrupt()
		{
			interrupted = true;
		}

		/// <summary>
		/// Loads the test file, parses the options of the current definition,
		/// validates the incoming request against it and returns the
		/// definition's response.
		/// </summary>
		public void Execute(ThrottledWriter context, string method, object postData)
		{
			// Cleared on every run so that an Interrupt call from an earlier request cannot
			// satisfy the interrupted check at the end.
			interrupted = false;

			string encoding = provider.getEncoding();
			string content = !StringUtil.StartsWith(filename, "base64://", true) ? StringUtil.ReadFile(filename, "utf-8") : StringUtil.DecodeBase64(StringUtil2.Substring(filename, 9));

			// CRLF is the separator by default. When text normalization is off and the content has
			// no CRLF, LF is used if present. With neither, newline is empty and the option line
			// is not parsed at all (see the check below).
			string newline = "\r\n";
			if (!provider.getTextNormalize())
			{
				if (!content.Contains("\r\n"))
				{
					if (content.Contains("\n"))
					{
						newline = "\n";
					}
					else
					{
						newline = "";
					}
				}
			}

			ValidationOptions defn = new ValidationOptions();
			string[] lines = StringUtil.Split(content, false, newline, false);
			// HeaderNames keeps every line of the file. All range values in ValidationOptions
			// become 1-based line numbers into this array.
			defn.HeaderNames = lines;

			try
			{
				if (newline.Length > 0)
				{
					// Must run before opts, because it sets workingLine, which opts adds to every
					// relative range.
					string[] options = preProcessHTTPLines(lines);
					opts(defn, options);
				}

				string ddata = "";
				string rdata = "";
				BufferedFileReader entity_stream = null;

				// check the URL
				if (!StringUtil.IsEmpty(defn.Suffix))
					validateUrl(defn);

				// GetText returns the validatehttpmethod option. A mismatch with the submitted
				// method reports the definition's line numbers.
				string expectedMethod = defn.GetText();
				if (!StringUtil.IsEmpty(expectedMethod) && !StringUtil2.Matches(expectedMethod, method))
				{
					string msg = "";
					msg += "The submitted method does not match the expected method. Submitted ";
					msg += method;
					msg += ". Expected ";
					msg += expectedMethod;
					msg += ".\r\nLines: ";
					msg += defn.BodyStartIndex;
					msg += "-";
					msg += defn.TrailerStartIndex;
					throw new TimeParseException(msg);
				}

				// The steps follow the exchange: request headers are checked and the expected body
				// is captured first, then the scripted status code is announced with LogCode(0)
				// before any response is produced.
				if (defn.IsHeaderRangeSet())
					reqHeaderExpected(defn, context);

				if (defn.HasBodyIndex())
					ddata = inCommingUrl(defn);

				if (!StringUtil.IsEmpty(defn.Prefix))
					context.LogCode(0);

				// CaseInsensitive is set by the firedisconnect option. It logs a disconnect and
				// returns before the post data is compared or any response bytes are sent.
				if (defn.CaseInsensitive)
				{
					context.LogRaw(1, "Disconnect error");
					return;
				}

				// EncodeResponse comes from the ressetconnection option and fails the request with
				// a connection reset before the status line is logged.
				if (defn.EncodeResponse)
					throw new TimeParseException("Cannot conclude ssl handshake. Cause: Connection reset.");

				if (!StringUtil.IsEmpty(defn.Prefix))
				{
					// The status line is logged as version 1.1 with the statuscode option; a value
					// that ToInt cannot parse falls back to 200.
					context.LogCount("1.1", StringUtil.ToInt(defn.Prefix, 200), "");
				}

				if (defn.HasRequestIndex())
					resHeaderExpected(defn, context);

				if (!StringUtil.IsEmpty(defn.Prefix))
				{
					context.LogCode(1);
				}

				// Scripted response lines take priority, so a streamresponse file is opened only
				// when no ResponseLines range is set. Failing to open it becomes a SinkException,
				// which resets the counter.
				if (defn.HasResponseIndex())
					rdata = response(defn);
				else if (!StringUtil.IsEmpty(defn.SourceName))
				{
					try
					{
						entity_stream = new BufferedFileReader(defn.SourceName);
					}
					catch (Exception fnfe)
					{
						throw new SinkException("HttpOfflineTestReader", "Could not access " + defn.SourceName + ": " + StringUtil.GetExceptionMessage(fnfe), fnfe);
					}
				}

				try
				{
					// Body validation runs only when the definition has a RequestLines range. The
					// expected body is then passed on to executeScript as type 0. With
					// encoderequest the body lines hold base64 and are decoded to bytes; otherwise
					// they are encoded with the provider's encoding.
					if (!StringUtil.IsEmpty(ddata))
					{
						expectedPostData(ddata, postData, defn);
						byte[] postDataBytes = defn.ValidateHeaders ? StringUtil.DecodeBase64Bytes(ddata) : StringUtil.GetBytes(ddata, encoding);
						executeScript(context, postDataBytes, null, 0, provider.getTypeHandlerBufferSize());
					}

					// Response bytes, as type 1, go to the provider's response stream, and
					// executeScript closes that stream when done. With encoderesponse the response
					// lines are base64-decoded. With neither response lines nor a stream, rdata
					// stays empty.
					if (entity_stream == null)
					{
						byte[] writeDataBytes = defn.ValidateStatus ? StringUtil.DecodeBase64Bytes(rdata) : StringUtil.GetBytes(rdata, encoding);
						executeScript(context, writeDataBytes, provider.getResponseStream(), 1, provider.getTypeHandlerBufferSize());
					}
					else
					{
						executeScript(context, entity_stream, provider.getResponseStream(), 1, provider.getTypeHandlerBufferSize());
					}
				}
				catch (Exception iox)
				{
					// Any exception while validating or replaying, including the
					// TimeParseException mismatches from expectedPostData, is wrapped as a
					// SinkException and so also resets the counter.
					throw new SinkException("HttpOfflineTestReader", StringUtil.GetExceptionMessage(iox), iox);
				}

				// With the interrupted option the run must end in an interruption. It fails as a
				// SinkException if Interrupt was never called during this run, and otherwise
				// throws TimeParseException after the response has been written.
				if (defn.ResetConnection)
				{
					if (!interrupted)
					{
						throw new SinkException("HttpOfflineTestReader", "Expected the connection to be interrupted, but interrupt() was not called");
					}
					throw new TimeParseException("Interrupted.");
				}
			}
			catch (ParseErrorInfo)
			{
				// ParseErrorInfo propagates unchanged, without the counter reset applied to
				// SinkException below.
				throw;
			}
			catch (SinkException)
			{
				ResetNextDataCount(); // Failure occurred; clear.
				throw;
			}
		}

		/// <summary>
		/// Finds the option line of the current definition, skipping the
		/// definitions that were already processed.
		/// </summary>
		private string[] preProcessHTTPLines(string[] lines)
		{
			string[] elems;

			int cnt = 0;
			workingLine = 0;
			while (true)
			{
				// workingLine can pass the end when a NextData offset points beyond the file.
				if (workingLine >= lines.Length)
					throw new TimeParseException("The working line: " + workingLine + " is greater than file lines.");

				elems = StringUtil.Split(lines[workingLine], "|");

				for (int i = 0; i < elems.Length; i++)
				{
					// convert |
					elems[i] = StringUtil.Replace(elems[i], "%7C", "|");
					// replace equals with space before it with just equals
					elems[i] = StringUtil.Replace(elems[i], " =", "=");
				}

				// Skip to next request
				if (skipDefinitions > 0 && cnt != skipDefinitions && lines[workingLine].ToLower().Contains("nextdata="))
				{
					for (int i = 0; i < elems.Length; i++)
					{
						string elem = elems[i];
						if (elem.ToLower().StartsWith("nextdata="))
						{
							workingLine += StringUtil.ParseInt(StringUtil2.Substring(elem, 9));
							cnt++;
							break;
						}
					}
				}
				else if (cnt == skipDefinitions && lines[workingLine].ToLower().Contains("nextdata="))
				{
					// Counting this definition as used makes the next call move on to the one
					// after it.
					skipDefinitions++; // increase skipped definitions
					break;
				}
				else
				{
					// A definition without NextData ends the chain, so the next call starts again
					// at the top of the file.
					ResetNextDataCount(); // request completed, clear.
					break;
				}
			}
			return elems;
		}

		/// <summary>
		/// Parses the options of the current definition.
		/// </summary>
		private void opts(ValidationOptions defn, string[] lines)
		{
			// Each option name is matched case-insensitively, but values keep their case, except
			// the three skip lists, which are taken from the lowercased text. Range options take
			// start,end relative to the option line. With the option line at index 10,
			// RequestLines=1,3 becomes 12,14, the 1-based numbers of the three lines right after
			// it. A value of -1 is kept as is, and a pair with no comma after its first character
			// is ignored.
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				string data = line.Trim();

				string datal = data.ToLower();

				if (datal.StartsWith("requestheaders="))
				{
					data = StringUtil2.Substring(data, 15);
					if (data.IndexOf(",") > 0)
					{
						defn.HeaderStartIndex = StringUtil.ParseInt(StringUtil2.Substring(data, 0, data.IndexOf(",")).Trim());
						if (defn.HeaderStartIndex != -1 && defn.HeaderStartIndex + workingLine + 1 > 0)
							defn.HeaderStartIndex += workingLine + 1;

						defn.HeaderEndIndex = StringUtil.ParseInt(StringUtil2.Substring(data, data.IndexOf(",") + 1).Trim());
						if (defn.HeaderEndIndex != -1 && defn.HeaderEndIndex + workingLine + 1 > 0)
							defn.HeaderEndIndex += workingLine + 1;
					}
				}
				else if (datal.StartsWith("requestlines="))
				{
					data = StringUtil2.Substring(data, 13);
					if (data.IndexOf(",") > 0)
					{
						defn.BodyStartIndex = StringUtil.ParseInt(StringUtil2.Substring(data, 0, data.IndexOf(",")).Trim());
						if (defn.BodyStartIndex != -1 && defn.BodyStartIndex + workingLine + 1 > 0)
							defn.BodyStartIndex += workingLine + 1;

						defn.BodyEndIndex = StringUtil.ParseInt(StringUtil2.Substring(data, data.IndexOf(",") + 1).Trim());
						if (defn.BodyEndIndex != -1 && defn.BodyEndIndex + workingLine + 1 > 0)
							defn.BodyEndIndex += workingLine + 1;
					}
				}
				else if (datal.StartsWith("responselines="))
				{
					data = StringUtil2.Substring(data, 14);
					if (data.IndexOf(",") > 0)
					{
						defn.TrailerStartIndex = StringUtil.ParseInt(StringUtil2.Substring(data, 0, data.IndexOf(",")).Trim());
						if (defn.TrailerStartIndex != -1 && defn.TrailerStartIndex + workingLine + 1 > 0)
							defn.TrailerStartIndex += workingLine + 1;

						defn.TrailerEndIndex = StringUtil.ParseInt(StringUtil2.Substring(data, data.IndexOf(",") + 1).Trim());
						if (defn.TrailerEndIndex != -1 && defn.TrailerEndIndex + workingLine + 1 > 0)
							defn.TrailerEndIndex += workingLine + 1;
					}
				}
				else if (datal.StartsWith("responseheaders="))
				{
					data = StringUtil2.Substring(data, 16);

					if (data.IndexOf(",") > 0)
					{
						defn.StatusStartIndex = StringUtil.ParseInt(StringUtil2.Substring(data, 0, data.IndexOf(",")).Trim());
						if (defn.StatusStartIndex != -1 && defn.StatusStartIndex + workingLine + 1 > 0)
							defn.StatusStartIndex += workingLine + 1;

						defn.StatusEndIndex = StringUtil.ParseInt(StringUtil2.Substring(data, data.IndexOf(",") + 1).Trim());
						if (defn.StatusEndIndex != -1 && defn.StatusEndIndex + workingLine + 1 > 0)
							defn.StatusEndIndex += workingLine + 1;
					}
				}
				else if (datal.StartsWith("validaterequest="))
				{
					// Format chooses how expectedPostData compares the body: url, xml, json, one
					// of the JSON-lines names, or text.
					defn.Format = StringUtil2.Substring(data, 16).Trim();
				}
				else if (datal.Equals("caseinsensitive"))
				{
					// Enabled is passed to the XML and JSON comparisons as caseSensitive and
					// chooses exact or case-blind text comparison, so caseinsensitive clearing it
					// relaxes case.
					defn.Enabled = false;
				}
				else if (datal.Equals("ignoreorder"))
				{
					// CheckRequestHeaders is passed to validateXML and validateJson as
					// ignoreOrder.
					defn.CheckRequestHeaders = true;
				}
				else if (datal.Equals("validaterequestheaders"))
				{
					defn.MatchAnyIndex = true;
				}
				else if (datal.Equals("encoderequest"))
				{
					// encoderequest and encoderesponse mark the request body lines and the
					// response lines as base64 text.
					defn.ValidateHeaders = true;
				}
				else if (datal.Equals("encoderesponse"))
				{
					defn.ValidateStatus = true;
				}
				else if (datal.StartsWith("statuscode="))
				{
					defn.Prefix = StringUtil2.Substring(data, 11).Trim();
				}
				else if (datal.StartsWith("validateurl="))
				{
					defn.Suffix = StringUtil2.Substring(data, 12).Trim();
				}
				else if (datal.StartsWith("validatehttpmethod="))
				{
					defn.SetText(StringUtil2.Substring(data, 19).Trim());
				}
				else if (datal.Equals("firedisconnect"))
				{
					// These flags are read by Execute, except normalizenewlines, which only
					// affects the text comparison in expectedPostData.
					defn.CaseInsensitive = true;
				}
				else if (datal.Equals("normalizenewlines"))
				{
					defn.ValidateUrl = true;
				}
				else if (datal.Equals("ressetconnection"))
				{
					defn.EncodeResponse = true;
				}
				else if (datal.Equals("interrupted"))
				{
					defn.ResetConnection = true;
				}
				else if (datal.StartsWith("skipheaders="))
				{
					// Header names to ignore, separated by commas. skipurlparameters and
					// skiprequestelements are separated by + and hold prefixes of parameters and
					// element names.
					defn.IgnoredHeaders = StringUtil.Split(StringUtil2.Substring(datal, 12), ",");
				}
				else if (datal.StartsWith("skipurlparameters="))
				{
					defn.IgnoredLines = StringUtil.Split(StringUtil2.Substring(datal, 18), "+");
				}
				else if (datal.StartsWith("skiprequestelements="))
				{
					defn.IgnoredUrls = StringUtil.Split(StringUtil2.Substring(datal, 20), "+");
				}
				else if (datal.StartsWith("streamresponse="))
				{
					// The streamresponse path is combined with the directory of the test file.
					string cwd = StringUtil.GetDirectory(filename);
					defn.SourceName = StringUtil.CombinePath(cwd, StringUtil2.Substring(data, 15));
				}
			}
		}

		/// <summary>
		/// Validates the submitted url against the expected url
		/// </summary>
		private void validateUrl(ValidationOptions defn)
		{
			// Suffix holds the validateurl option; provider.getUrl gives the submitted url.
			CompareUrlAndParameters(defn, defn.Suffix, provider.getUrl());
		}

		/// <summary>
		/// Compares the expected url and its parameters with the submitted url.
		/// </summary>
		public static void CompareUrlAndParameters(object options, string expectedUrl, string submittedUrl)
		{
			// options may be null for callers without a definition. Then no parameters are skipped
			// and the messages leave out line numbers.
			ValidationOptions defn = (ValidationOptions)options;
			ValueList<string> submitted = new ValueList<string>();
			ValueList<string> expected = new ValueList<string>();

			string expectedPath = expectedUrl;
			string submittedPath = submittedUrl;

			// Only a ? after the first character splits off a query. Each parameter is
			// URL-decoded. Empty parameters and those starting with a skipurlparameters prefix are
			// removed, and i steps back so the element moved into the freed slot is still
			// examined.
			if (expectedUrl.IndexOf('?') > 0 && expectedUrl.Length > expectedUrl.IndexOf('?'))
			{
				string keys = StringUtil2.Substring(expectedUrl, expectedUrl.IndexOf('?') + 1);
				expected = StringUtil.ToValueList(StringUtil.Split(keys, "&"));

				for (int i = 0; i < expected.Count(); i++)
				{
					if (!StringUtil.IsEmpty(expected.Get(i)) && !(defn != null && isSkippableRecordKey(defn.IgnoredLines, expected.Get(i))))
					{
						expected.Set(StringUtil.UrlDecode(expected[i]), i);
					}
					else
					{
						// we found a skip url parameter so remove it
						expected.RemoveAt(i);
						i--; // reset the index count to fix the issue with removing an element
					}
				}

				expectedPath = StringUtil2.Substring(expectedUrl, 0, expectedUrl.IndexOf('?'));
			}

			// The submitted query is split and filtered the same way.
			if (submittedPath.IndexOf('?') > 0 && submittedPath.Length > submittedPath.IndexOf('?'))
			{
				string keys2 = StringUtil2.Substring(submittedPath, submittedPath.IndexOf('?') + 1);
				submitted = StringUtil.ToValueList(StringUtil.Split(keys2, "&"));

				for (int i = 0; i < submitted.Count(); i++)
				{
					if (!StringUtil.IsEmpty(submitted.Get(i)) && !(defn != null && isSkippableRecordKey(defn.IgnoredLines, submitted.Get(i))))
					{
						submitted.Set(StringUtil.UrlDecode(submitted[i]), i);
					}
					else
					{
						// we found a skip url parameter so remove it
						submitted.RemoveAt(i);
						i--; // reset the index count to fix the issue with removing an element
					}
				}

				submittedPath = StringUtil2.Substring(submittedPath, 0, submittedPath.IndexOf('?'));
			}

			// Decoded paths are compared first, then the counts, then every expected parameter
			// must appear in the submitted list in any order. Example: expected /p?a=1&b=2&ts=5
			// with skip prefix ts, and submitted /p?b=2&a=1&ts=9, leave a=1,b=2 and b=2,a=1, which
			// pass.
			if (!StringUtil.UrlDecode(submittedPath).Equals(StringUtil.UrlDecode(expectedPath)))
			{
				throw new TimeParseException("The submitted url does not match the expected url.\r\nSubmitted " + submittedUrl + ".\r\nExpected " + expectedUrl + ((defn == null) ? "" : (".\r\nLines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex)));
			}
			if (submitted.Count() != expected.Count())
			{
				throw new TimeParseException("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + submittedUrl + ((defn == null) ? "" : (".\r\nExpected " + expectedUrl + ".\r\nLines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex)));
			}

			TextBuilder missing = new TextBuilder();
			// Missing parameters are joined with & so that a single error names all of them.
			foreach (string key in expected)
			{
				if (!submitted.Contains(key))
				{
					missing.Append(missing.GetLength() > 0 ? "&" : "").Append(key);
				}
			}
			if (missing.GetLength() > 0)
			{
				throw new TimeParseException("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + missing.ToString() + ((defn == null) ? "" : (".\r\nLines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex)));
			}
		}

		/// <summary>
		/// Returns whether the record key starts with any of the strings
		/// in the skippable array.
		/// </summary>
		private static bool isSkippableRecordKey(string[] strings, string recordKey)
		{
			// A key matches when it starts with any listed prefix; an empty list matches nothing.
			for (int i = 0; i < strings.Length; i++)
			{
				string sstr = strings[i];
				if (StringUtil.StartsWith(recordKey, sstr, true))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Validates the request headers
		/// </summary>
		private void reqHeaderExpected(ValidationOptions defn, ThrottledWriter context)
		{
			// Rejects unusable ranges: a start of 0 or less (including unset -1), an end before
			// start-1, or an end past the last line.
			if (defn.HeaderEndIndex <= defn.HeaderStartIndex - 1 || defn.HeaderStartIndex - 1 <= -1 || defn.HeaderEndIndex > defn.HeaderNames.Length)
			{
				throw new TimeParseException("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
			}

			// offHash holds the headers the provider actually sent.
			HeaderCollection offHash = provider.createUsedRequestHeadersHash();
			int skipCount = 0;
			// remaining starts at end minus start, one less than the number of lines in the range,
			// and drops for each ignored header. skipCount counts headers that were compared or
			// waived. The loop stops once remaining reaches 0, and the final check needs skipCount
			// to reach remaining. Example: three header lines that all match give remaining 2 and
			// skipCount 3, so the check passes.
			int remaining = defn.HeaderEndIndex - defn.HeaderStartIndex;

			for (int i = defn.HeaderStartIndex - 1; i < defn.HeaderEndIndex; i++)
			{
				// Have we already validated all the headers?
				if (remaining == 0)
					return;

				string line = defn.HeaderNames[i];
				// Allow for comments
				if (line.StartsWith(":"))
					continue;

				// get past HTTP/1.0 200 OK.
				if (line.IndexOf(':') < 0)
				{
					// Only a line containing HTTP, such as a request or status line, may lack a
					// colon.
					if (!line.Contains("HTTP"))
						throw new TimeParseException("The request header (" + line + ") is not valid.");
					continue;
				}

				string name = StringUtil2.Substring(line, 0, line.IndexOf(":"));
				string value_Renamed = StringUtil2.Substring(line, line.IndexOf(":") + 1).Trim();
				// Every header line is logged with its lowercased name, including ones later
				// ignored or not sent.
				context.LogMessage("HttpOfflineTestRequestHeaders:" + name.ToLower(), value_Renamed);

				// Names are lowercased to match the skipheaders list, which opts stores
				// lowercased.
				if (StringUtil.Contains(defn.IgnoredHeaders, name.ToLower()))
				{
					remaining--;
				}
				else if (StringUtil.EqualsIgnoreCase(name, "Host") || StringUtil.EqualsIgnoreCase(name, "User-Agent") || StringUtil.EqualsIgnoreCase(name, "Content-Length"))
				{
					// Host, User-Agent and Content-Length, and Accept-Encoding with exactly gzip,
					// deflate, are counted without comparing values.
					skipCount++;
				}
				else if (StringUtil.EqualsIgnoreCase(name, "Accept-Encoding") && StringUtil.EqualsIgnoreCase(value_Renamed, "gzip, deflate"))
				{
					skipCount++;
				}
				else if (offHash.ContainsKey(name))
				{
					// A scripted header the provider did not send is neither counted nor rejected,
					// so it only lowers skipCount. Sent headers are compared exactly. An OAuth
					// Authorization header is first normalized on both sides by atoh. A header
					// whose scripted value equals the sent Authorization value, ignoring case, is
					// counted without comparison.
					string reqHeader = offHash.Get(name) as string;

					if (name.Equals("Authorization") && value_Renamed.Contains("OAuth"))
					{
						value_Renamed = atoh(value_Renamed);
						reqHeader = atoh(reqHeader);
					}
					else if (StringUtil.EqualsIgnoreCase(offHash.Get("Authorization") as string, value_Renamed))
					{
						skipCount++;
						continue;
					}

					if (!reqHeader.Equals(value_Renamed))
					{
						throw new TimeParseException("The request header (" + name + ") value does not match: \r\nExpected: " + value_Renamed + "\r\nActual: " + reqHeader);
					}
					skipCount++;
				}
			}
			if (skipCount < remaining)
				throw new TimeParseException("There is a problem with the test. Please make sure all the RequestHeaders are set properly.");
		}

		/// <summary>
		/// Gets the expected request body
		/// </summary>
		private string inCommingUrl(ValidationOptions defn)
		{
			TextBuilder str = new TextBuilder();
			// Joins the RequestLines range into the expected body, adding CRLF after each line,
			// including the last, unless text normalization is on.
			if (defn.BodyEndIndex <= defn.BodyStartIndex - 1 || defn.BodyStartIndex - 1 <= -1 || defn.BodyEndIndex > defn.HeaderNames.Length)
			{
				throw new TimeParseException("There is a problem with the test. Please make sure the RequestLines are set properly.");
			}

			for (int i = defn.BodyStartIndex - 1; i < defn.BodyEndIndex; i++)
			{
				str.Append(defn.HeaderNames[i]);
				if (!provider.getTextNormalize())
					str.Append("\r\n");
			}
			return str.ToString();
		}

		/// <summary>
		/// Sends the response headers
		/// </summary>
		private void resHeaderExpected(ValidationOptions defn, ThrottledWriter context)
		{
			// Separator between name and value. A line starting with : switches it to a bare colon
			// for all later lines and is not logged itself.
			string multiHeaderName = ": ";
			if (defn.StatusEndIndex <= defn.StatusStartIndex - 1 || defn.StatusStartIndex - 1 <= -1 || defn.StatusEndIndex > defn.HeaderNames.Length)
			{
				throw new TimeParseException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
			}

			for (int i = defn.StatusStartIndex - 1; i < defn.StatusEndIndex; i++)
			{
				string line = defn.HeaderNames[i];

				if (line.StartsWith(":"))
				{
					multiHeaderName = ":";
				}
				else
				{
					try
					{
						int idx = line.IndexOf(multiHeaderName);
						string name = StringUtil2.Substring(line, 0, idx);
						string value_Renamed = StringUtil2.Substring(line, idx + multiHeaderName.Length);

						// Set-Cookie values are split at the first = into cookie name and value
						// and recorded through LogRecord, in addition to the header log.
						if (StringUtil.EqualsIgnoreCase(name, "Set-Cookie"))
						{
							int cidx = value_Renamed.IndexOf("=");
							string cookie = StringUtil2.Substring(value_Renamed, 0, cidx);
							context.LogRecord(cookie, StringUtil2.Substring(value_Renamed, cidx + 1), null, null, null, false);
						}

						context.LogMessage("HttpOfflineTestResponseHeaders:" + name.ToLower(), value_Renamed);
					}
					catch (Exception)
					{
						// Any failure while splitting a line is reported as a badly specified
						// ResponseHeaders range.
						throw new TimeParseException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
					}
				}
			}
		}

		/// <summary>
		/// Gets the expected response
		/// </summary>
		private string response(ValidationOptions defn)
		{
			TextBuilder str = new TextBuilder();
			// Same range checks and joining rule as inCommingUrl, applied to the ResponseLines
			// range.
			if (defn.TrailerEndIndex <= defn.TrailerStartIndex - 1 || defn.TrailerStartIndex - 1 <= -1 || defn.TrailerEndIndex > defn.HeaderNames.Length)
			{
				throw new TimeParseException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
			}

			for (int i = defn.TrailerStartIndex - 1; i < defn.TrailerEndIndex; i++)
			{
				str.Append(defn.HeaderNames[i]);
				if (!provider.getTextNormalize())
					str.Append("\r\n");
			}
			return str.ToString();
		}

		/// <summary>
		/// Validates what was sent against what is expected
		/// </summary>
		private void expectedPostData(string webtxt, object postData, ValidationOptions defn)
		{
			// Only called when the definition has a body, so a missing submission fails.
			if (postData == null)
				throw new TimeParseException("Component failed to submit postdata when postdata was expected.");

			// bytes is null when postData is a string, while postDataStr is built in every case
			// for the structured comparisons.
			byte[] bytes = postData as byte[];
			string postDataStr = postData is string ? (string)postData : StringUtil.BytesToString(bytes);

			string valType = defn.Format.ToLower();
			if (valType.Equals("url"))
			{
				// The URL? prefix on both sides makes the paths equal, so only the form parameters
				// are compared, in any order and with skipurlparameters applied. With
				// encoderequest the expected text is base64-decoded first.
				CompareUrlAndParameters(defn, "URL?" + (defn.ValidateHeaders ? StringUtil.DecodeBase64(webtxt).Trim() : webtxt.Trim()), "URL?" + postDataStr.Trim());
			}
			else if (valType.Equals("xml"))
			{
				XmlFlattener submitted = new XmlFlattener();
				XmlFlattener expected = new XmlFlattener();
				submitted.Configure("ResolveXPathOnSet=false");
				expected.Configure("ResolveXPathOnSet=false");

				submitted.SetXml(postDataStr);
				expected.SetXml(webtxt);

				// Both documents start at their first root element.
				submitted.GoToPath("/[1]");
				expected.GoToPath("/[1]");
				try
				{
					validateXML(submitted, expected, defn.Enabled, defn.CheckRequestHeaders, defn.IgnoredUrls);
				}
				catch (SinkException me)
				{
					throw new SinkException("", me.GetFullMessage() + " Lines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex + ".");
				}
			}
			else if (valType.Equals("json"))
			{
				TextRequestChannel submitted = new TextRequestChannel();
				TextRequestChannel expected = new TextRequestChannel();
				submitted.SendText(postDataStr);
				expected.SendText(webtxt);
				submitted.GoToPath("/");
				expected.GoToPath("/");
				try
				{
					validateJson(submitted, expected, defn.Enabled, defn.CheckRequestHeaders, defn.IgnoredUrls);
				}
				catch (SinkException me)
				{
					throw new SinkException("", me.GetFullMessage() + " Lines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex + ".");
				}
			}
			else if (valType.Equals("ndjson") || valType.Equals("ldjson") || valType.Equals("jsonlines") || valType.Equals("jsonl"))
			{
				// Each line is parsed and compared as its own JSON document. The line counts must
				// match, and the failing line's index is added to the message.
				string[] postDataStrArr = StringUtil.Split(postDataStr, true, "\n");
				string[] webtxtArr = StringUtil.Split(webtxt, true, "\n");
				if (postDataStrArr.Length != webtxtArr.Length)
					throw new TimeParseException("Unable to validate " + defn.Format + " request.  The number of submitted lines does not match the number of lines in the file.");
				for (int i = 0; i < postDataStrArr.Length; i++)
				{
					TextRequestChannel submitted = new TextRequestChannel();
					TextRequestChannel expected = new TextRequestChannel();
					submitted.SendText(postDataStrArr[i]);
					expected.SendText(webtxtArr[i]);

					submitted.GoToPath("/");
					expected.GoToPath("/");
					try
					{
						validateJson(submitted, expected, defn.Enabled, defn.CheckRequestHeaders, defn.IgnoredUrls);
					}
					catch (SinkException me)
					{
						throw new SinkException("", me.GetFullMessage() + " Lines: " + defn.BodyStartIndex + "-" + defn.TrailerStartIndex + "; Index: " + i + ".");
					}
				}
			}
			else if (valType.Equals("text"))
			{
				string postDatatod = null;
				// With encoderequest the expected lines are base64, so the submitted body is
				// base64-encoded to compare in that form. Otherwise the bytes are decoded with the
				// provider encoding, falling back to the trimmed string when that gives nothing.
				if (defn.ValidateHeaders)
				{
					if (bytes != null)
					{
						postDatatod = StringUtil.EncodeBase64(bytes);
					}
					else
					{
						postDatatod = StringUtil.EncodeBase64(postDataStr.Trim());
					}
				}
				else
				{
					postDatatod = StringUtil.GetString(bytes, provider.getEncoding());
					if (StringUtil.IsEmpty(postDatatod))
						postDatatod = postDataStr.Trim();
				}
				string webtxts = webtxt;
				// The expected text is trimmed unless normalization is on. normalizenewlines then
				// turns CRLF into LF on both sides and trims the submitted text.
				if (!provider.getTextNormalize())
					webtxts = webtxts.Trim();
				if (defn.ValidateUrl)
				{
					postDatatod = postDatatod.Replace("\r\n", "\n");
					webtxts = webtxts.Replace("\r\n", "\n");
					postDatatod = postDatatod.Trim();
				}
				// Enabled true demands an exact match; otherwise case is ignored.
				bool hash = (defn.Enabled && webtxts.Equals(postDatatod)) || (!defn.Enabled && StringUtil.EqualsIgnoreCase(webtxts, postDatatod));
				if (!hash)
				{
					throw new TimeParseException("The submitted request text does not match the expected request text.\r\nSubmitted: " + postDatatod + ".\r\nExpected: " + webtxt.Trim());
				}
			}
			else
			{
				throw new TimeParseException("Unable to validate a request of type " + defn.Format + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
			}
		}

		/// <summary>
		/// Implements a recursive depth first comparison of the expected xml
		/// with the submitted xml, validating names, prefixes, attributes,
		/// values and the number of children on each level.
		/// </summary>
		private void validateXML(XmlFlattener actual, XmlFlattener expected, bool caseSensitive, bool ignoreOrder, string[] skipTags)
		{
			// Checks one level in order: element name and prefix (case counts only when
			// caseSensitive), then child and attribute counts.
			bool namesMatch = caseSensitive ? expected.GetElementName().Equals(actual.GetElementName()) : expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower());
			if (!namesMatch)
			{
				throw new TimeParseException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName());
			}
			bool prefixesMatch = caseSensitive ? expected.GetPrefix().Equals(actual.GetPrefix()) : expected.GetPrefix().ToLower().Equals(actual.GetPrefix().ToLower());
			if (!prefixesMatch)
			{
				throw new TimeParseException("Prefixes do not match. For element " + expected.GetElementName() + " expected prefix " + expected.GetPrefix() + " but found " + actual.GetPrefix());
			}
			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw new TimeParseException("Children count does not match for element " + expected.GetElementName() + ".");
			}
			if (expected.GetAttributeCount() != actual.GetAttributeCount())
			{
				throw new TimeParseException("Attribute count does not match for element " + expected.GetElementName() + ".");
			}

			for (int i = 0; i < expected.GetAttributeCount(); i++)
			{
				string attName = expected.GetAttributeName(i);
				string attPrefix = expected.GetAttributePrefix(i);
				string attValue = expected.GetAttributeValue(i);
				string rname = null;
				string rpfx = null;
				string rval = null;

				// Each expected attribute is found among the actual ones by name and prefix,
				// ignoring case. caseSensitive then also requires the same name and prefix case,
				// and values always compare exactly.
				for (int j = 0; j < actual.GetAttributeCount(); j++)
				{
					if (StringUtil.EqualsIgnoreCase(attName, actual.GetAttributeName(j)) && StringUtil.EqualsIgnoreCase(attPrefix, actual.GetAttributePrefix(j)))
					{
						rname = actual.GetAttributeName(j);
						rpfx = actual.GetAttributePrefix(j);
						rval = actual.GetAttributeValue(j);
						break;
					}
				}

				if (rname == null)
				{
					throw new TimeParseException("Provider missing attribute [" + attName + "] for element [" + expected.GetElementName() + "]");
				}
				if (caseSensitive && !attName.Equals(rname))
				{
					throw new TimeParseException("Attributes do not match for element " + expected.GetElementName() + ". Expected attribute named " + expected.GetAttributeName(i) + " but instead found " + actual.GetAttributeName(i) + ".");
				}
				bool attPrefixMatch = caseSensitive ? attPrefix.Equals(rpfx) : StringUtil.EqualsIgnoreCase(attPrefix, rpfx);
				if (!attPrefixMatch)
				{
					throw new TimeParseException("Attribute prefixes do not match for element " + expected.GetElementName() + " attribute " + expected.GetAttributeName(i) + ". Expected prefix " + expected.GetAttributePrefix(i) + " but instead found " + actual.GetAttributePrefix(i) + ".");
				}
				if (!attValue.Equals(rval))
				{
					throw new TimeParseException("Attribute values do not match for element " + expected.GetElementName() + " attribute " + expected.GetAttributeName(i) + ". Expected value " + expected.GetAttributeValue(i) + " but instead found " + actual.GetAttributeValue(i) + ".");
				}
			}

			// The element value is waived when its name starts with a skiprequestelements prefix
			// or when the expected value is *.
			if (!(isSkippableRecordKey(skipTags, expected.GetElementName()) || expected.GetElementValue().Equals("*") || expected.GetElementValue().Equals(actual.GetElementValue())))
			{
				throw new TimeParseException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " + expected.GetElementValue() + ", but instead found " + actual.GetElementValue() + ".");
			}

			int cnt = expected.GetChildCount();
			for (int i = 0; i < cnt; i++)
			{
				// Paths are saved and restored around each child so the recursion can move both
				// cursors freely; child positions in the path are 1-based. rcc is read before
				// moving, while actual still points at the parent.
				string vp = expected.GetCurrentPath();
				string rp = actual.GetCurrentPath();

				expected.GoToPath(vp + "/[" + (i + 1) + "]");
				int rcc = actual.GetChildCount();
				actual.GoToPath(rp + "/[" + (i + 1) + "]");

				// With ignoreOrder and a different name at the same position, the scan takes the
				// first actual sibling with the expected name, ignoring case.
				if (ignoreOrder && !StringUtil.EqualsIgnoreCase(actual.GetElementName(), expected.GetElementName()))
				{
					bool found = false;
					for (int j = 0; j < rcc; j++)
					{
						actual.GoToPath(rp + "/[" + (j + 1) + "]");
						if (StringUtil.EqualsIgnoreCase(actual.GetElementName(), expected.GetElementName()))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						throw new TimeParseException("Element name not found in submitted xml. Expected " + expected.GetElementName() + " but could not find it.");
					}
				}

				validateXML(actual, expected, caseSensitive, ignoreOrder, skipTags);
				expected.GoToPath(vp);
				actual.GoToPath(rp);
			}
		}

		/// <summary>
		/// Implements a recursive depth first comparison of the expected json
		/// with the submitted json.
		/// </summary>
		private void validateJson(TextRequestChannel actual, TextRequestChannel expected, bool caseSensitive, bool ignoreOrder, string[] skipTags)
		{
			// Same depth-first scheme as validateXML, without prefixes, attributes or the *
			// wildcard.
			bool namesMatch = caseSensitive ? expected.GetElementName().Equals(actual.GetElementName()) : expected.GetElementName().ToLower().Equals(actual.GetElementName().ToLower());
			if (!namesMatch)
			{
				throw new TimeParseException("Element names do not match. Expected " + expected.GetElementName() + " but found " + actual.GetElementName());
			}
			if (expected.GetChildCount() != actual.GetChildCount())
			{
				throw new TimeParseException("Children count does not match for element " + expected.GetElementName() + ".");
			}
			if (!(isSkippableRecordKey(skipTags, expected.GetElementName()) || expected.GetElementValue().Equals(actual.GetElementValue())))
			{
				throw new TimeParseException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " + expected.GetElementValue() + ", but instead found " + actual.GetElementValue() + ".");
			}

			int cnt = expected.GetChildCount();
			for (int i = 0; i < cnt; i++)
			{
				string path = expected.GetCurrentPath();
				string rp = actual.GetCurrentPath();
				expected.GoToPath(path + "/[" + (i + 1) + "]");
				actual.GoToPath(rp + "/[" + (i + 1) + "]");

				// Children match when NameMatcher accepts the names. When both names are empty,
				// the values must also match, ignoring case.
				bool sameElement = NameMatcher.Matches(actual.GetElementName(), expected.GetElementName()) && (!actual.GetElementName().Equals("") || !expected.GetElementName().Equals("") || StringUtil.EqualsIgnoreCase(actual.GetElementValue(), expected.GetElementValue()));
				if (ignoreOrder && !sameElement)
				{
					actual.GoToPath(rp);
					int rcc = actual.GetChildCount();
					// The scan stops at the first sibling whose name matches, which must then have
					// a matching or skippable value, and leaves actual on that sibling for the
					// recursive call.
					for (int j = 0; j < rcc; j++)
					{
						actual.GoToPath(rp + "/[" + (j + 1) + "]");
						if (NameMatcher.Matches(actual.GetElementName(), expected.GetElementName()))
						{
							if (isSkippableRecordKey(skipTags, expected.GetElementName()) || StringUtil.EqualsIgnoreCase(actual.GetElementValue(), expected.GetElementValue()))
								break;
							throw new TimeParseException("Element values do not match. Expected element " + expected.GetElementName() + " to have value " + expected.GetElementValue() + ", but instead found " + actual.GetElementValue() + ".");
						}
						actual.GoToPath(rp);
					}
				}

				validateJson(actual, expected, caseSensitive, ignoreOrder, skipTags);
				expected.GoToPath(path);
				actual.GoToPath(rp);
			}
		}

		/// <summary>
		/// Replaces the variable OAuth values with constants so that
		/// Authorization headers can be compared.
		/// </summary>
		private string atoh(string str)
		{
			string one = "oauth_timestamp=\"TIMESTAMP\"";
			string two = "oauth_nonce=\"NONCE\"";
			string three = "oauth_signature=\"CONSTANT_SIGNATURE\"";
			// Only the first occurrence of each is replaced. The timestamp pattern accepts digits
			// only; nonce and signature accept any quoted text.
			str = StringUtil.RegexReplaceFirst(str, "oauth_timestamp=\"\\d*?\"", one);
			str = StringUtil.RegexReplaceFirst(str, "oauth_nonce=\".*?\"", two);
			str = StringUtil.RegexReplaceFirst(str, "oauth_signature=\".*?\"", three);
			return str;
		}

		private void executeScript(ThrottledWriter tx, byte[] bytes, IByteStream output, int type, int bufferSize)
		{
			// A null array goes through the stream overload with no input, which only logs the
			// result.
			if (bytes == null)
				executeScript(tx, (IByteStream)null, output, type, bufferSize);
			else
			{
				MemoryBodyStream bis = new MemoryBodyStream(bytes);
				executeScript(tx, bis, output, type, bufferSize);
			}
		}

		private void executeScript(ThrottledWriter tx, IByteStream sis, IByteStream output, int type, int bufferSize)
		{
			try
			{
				if (sis != null)
				{
					// A size below 1 falls back to a 102400-byte buffer.
					if (bufferSize < 1)
						bufferSize = 102400;
					byte[] buff = new byte[bufferSize];
					int rd;
					// With an output stream every chunk is written there. Otherwise chunks go to
					// the writer through LogBinary with the type, which Execute sets to 0 for the
					// request body and 1 for the response.
					while ((rd = sis.Read(buff)) != -1)
					{
						if (output != null)
						{
							// stream the bytes to the output
							output.Write(buff, 0, rd);
						}
						else
						{
							// copy the read bytes and send it off to the next level.
							byte[] bytesToSend = buff;
							// A short read is copied into an array of exactly rd bytes, so the
							// array passed on holds only the bytes read. Full reads pass the
							// shared buffer itself.
							if (rd < buff.Length)
							{
								bytesToSend = new byte[rd];
								Clock.Copy(buff, 0, bytesToSend, 0, rd);
							}

							tx.LogBinary(type, rd, 10, bytesToSend);
						}
					}
				}
				// Logged after the data, and also when there was no input.
				tx.LogResult(type);
			}
			finally
			{
				// Both streams are closed even on failure, so the provider's response stream is
				// closed after a single response.
				if (sis != null)
					sis.Close();
				if (output != null)
					output.Close();
			}
		}
	}
}
