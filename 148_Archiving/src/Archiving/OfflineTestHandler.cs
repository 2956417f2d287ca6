/*
 * Replays scripted HTTP exchanges from a test file instead of a live connection. HandleRequest
 * reads a directive line from the shared static test state and turns it into a TestDirectives. It
 * then checks the submitted URL, method, headers and body against line ranges of the file and
 * writes a scripted status, headers and body to a TimedBufferWriter. Mismatches go through
 * ErrorReporter.Fail. Body checks dispatch on the ValidateRequest type to URL-parameter, XML,
 * JSON, line-delimited JSON or plain-text comparison, and the XML and JSON comparers recurse by
 * moving each reader's current path and restoring it afterwards.
 */
using System;
using System.Collections.Generic;
namespace Archiving
{
	internal class OfflineTestHandler
	{
		/// <summary>
		/// When true, HandleRequest and both LogException handlers echo the request and failure
		/// text to the console before continuing.
		/// </summary>
		public static bool Verbose = false;
		/// <summary>
		/// One instance is shared by every handler and by the static methods: the file lines come
		/// from its k field, the next directive line index from C, and ResetState acts on it.
		/// </summary>
		private static TestState testState = new TestState();
		/// <summary>
		/// Index of the directive line read last; ApplyDirectives adds workingLine + 1 to every
		/// relative range it parses.
		/// </summary>
		private int workingLine;
		/// <summary>
		/// Set by Interrupt and cleared at the start of each HandleRequest, so only a call made
		/// while that request runs satisfies the "interrupted" directive.
		/// </summary>
		private bool interrupted;
		private readonly ResponseSettings settings;
		private readonly string testFile;
		/// <summary>
		/// Used as both the trailer text and the exception message for firedisconnect and
		/// firetimeout; the firetimeout directive replaces it with "Timeout" for this instance, and
		/// nothing shown sets it back.
		/// </summary>
		private string disconnectError = "Disconnect error";
		/// <summary>
		/// The test file name is captured once here, so later changes to the settings do not move
		/// this handler to another file.
		/// </summary>
		public OfflineTestHandler(ResponseSettings d)
		{
			this.settings = d;
			this.testFile = d.gD();
		}
		public void ValidateFile()
		{
			// When the captured file differs from testState.x, testState.n() is called with no
			// arguments; nothing happens otherwise.
			bool flag = this.testFile.Equals(testState.x);
			if (!flag)
			{
				OfflineTestHandler.testState.n();
			}
		}
		/// <summary>
		/// Sets f on d, POSTs through HttpRequestHandler and parses the JSON reply. It then
		/// requires that the reply's localhost and localport entries equal g and h, and returns its
		/// "verifier" entry. On LogException the shared state is reset and, if Fail returns, an
		/// empty string is returned.
		/// </summary>
		public static string RunVerifierRequest(ResponseSettings d, string f, string g, int h)
		{
			string text;
			try
			{
				d.aY(f);
				HttpRequestHandler request = new HttpRequestHandler(d);
				string text2 = new HttpBodyReader().f(request, "POST");
				JsonTextParser fT = new JsonTextParser();
				fT.ReadAndReset(text2);
				fT.SetCurrentTag("/");
				// An empty root object means the reply carries nothing to check, so it is reported
				// at once.
				bool flag = fT.GetItemCount() == 0;
				if (flag)
				{
					ErrorReporter.GetInstance().Fail("There is a problem with the test file.");
				}
				KeyedStore<string, string> fOq = new KeyedStore<string, string>();
				int num = 0;
				while (true)
				{
					flag = num < fT.GetItemCount();
					if (!flag)
					{
						break;
					}
					// Keys are lowercased and double quotes removed from values, so the lookups
					// below use lowercase names such as "localport".
					fOq.e(fT.GetItemKey(num).ToLower(), StringUtil.WE(fT.GetItemValue(num), "\"", ""));
					num++;
				}
				string text3 = fOq.e("localhost");
				int num2 = StringUtil.Nc(fOq.e("localport"), 0);
				flag = "localhost".Equals(g);
				if (flag)
				{
					g = "127.0.0.1";
				}
				flag = "localhost".Equals(text3);
				if (flag)
				{
					text3 = "127.0.0.1";
				}
				flag = g.Equals(text3);
				if (!flag)
				{
					ErrorReporter.GetInstance().Fail("A different localhost was expected");
				}
				// The reply's localport goes through StringUtil.Nc with 0 as the second argument
				// before being compared with h.
				flag = h == num2;
				if (!flag)
				{
					ErrorReporter.GetInstance().Fail("A different port was expected");
				}
				text = fOq.e("verifier");
			}
			catch (LogException uy)
			{
				// The shared test state is reset before the failure is reported.
				OfflineTestHandler.ResetState();
				bool a = OfflineTestHandler.Verbose;
				if (a)
				{
					Console.Out.WriteLine("Verifier request failed validation: " + StringUtil.Bl(uy));
				}
				ErrorReporter.GetInstance().Fail(string.Concat(new string[]
				{
					"Verifier request failed validation: ",
					StringUtil.Bl(uy),
					". Stack Trace: ",
					StringUtil.BS(uy)
				}));
				// Reached only if Fail returns; the caller then gets an empty verifier string.
				text = "";
			}
			return text;
		}
		public static void ResetState()
		{
			// Called from both LogException handlers in this class.
			OfflineTestHandler.testState.V();
		}
		public void Interrupt()
		{
			// Has effect only between HandleRequest clearing the flag and its final check, for
			// example while the response body is being written.
			this.interrupted = true;
		}
		/// <summary>
		/// f is the HTTP method and g the submitted body, either byte[] or string. Steps run in a
		/// fixed order: directives, URL, method, request headers, request body lines, status,
		/// disconnect and reset, response headers, response body, request body check, body writes,
		/// then incomplete and interrupted checks. Any earlier Fail or throw stops the later steps.
		/// </summary>
		public void HandleRequest(TimedBufferWriter d, string f, object g)
		{
			bool a = OfflineTestHandler.Verbose;
			if (a)
			{
				// Logs the method uppercased and the same settings.Vk() value that ValidateUrl
				// compares against; string bodies get their newlines indented by two spaces.
				Console.Out.WriteLine(f.ToUpper() + " " + this.settings.Vk());
				a = (g is byte[]);
				if (a)
				{
					string text = StringUtil.Sl((byte[])g);
					Console.Out.WriteLine("  " + text);
				}
				else
				{
					a = (g is string);
					if (a)
					{
						string text = (string)g;
						text = text.Replace("\n", "\n  ");
						Console.Out.WriteLine("  " + text);
					}
				}
				Console.Out.WriteLine();
			}
			this.interrupted = false;
			string text2 = this.settings.o();
			// Called before any file line is read, so the directive reading below sees state
			// prepared for this file and settings.
			OfflineTestHandler.testState.n(this.testFile, this.settings);
			TestDirectives wa = new TestDirectives();
			// All line ranges in the directives index into this array of file lines.
			wa.e = OfflineTestHandler.testState.k;
			try
			{
				// Directives are read only when testState.p is non-empty; otherwise wa keeps its
				// defaults.
				a = (OfflineTestHandler.testState.p.Length > 0);
				if (a)
				{
					string[] wordsToValidate = this.ReadDirectiveLine();
					this.ApplyDirectives(wa, wordsToValidate);
				}
				string value = "";
				string text = "";
				CompressionStream stream = null;
				// URL validation runs only when a validateurl= directive gave an expected URL.
				a = !StringUtil.lS(wa.l);
				if (a)
				{
					this.ValidateUrl(wa);
				}
				string text3 = wa.V();
				// An empty expected method accepts any method; a mismatch message includes wa.I
				// and wa.P, the absolute first lines of the request and response ranges.
				a = (StringUtil.lS(text3) || StringHelper.w(text3, f));
				if (!a)
				{
					ErrorReporter.GetInstance().Fail(string.Concat(new object[]
					{
						"The submitted method does not match the expected method. Submitted ",
						f,
						". Expected ",
						text3,
						".\r\nLines: ",
						wa.I,
						"-",
						wa.P
					}));
				}
				a = wa.f();
				if (a)
				{
					this.ValidateRequestHeaders(wa, d);
				}
				a = wa.b();
				if (a)
				{
					value = this.ReadRequestLines(wa);
				}
				// With a statuscode= directive, WriteCode(0) comes before the disconnect checks,
				// WriteEntry follows, and WriteCode(1) comes after the response headers.
				a = !StringUtil.lS(wa.Q);
				if (a)
				{
					d.WriteCode(0);
				}
				// firedisconnect or firetimeout writes a trailer with disconnectError and throws,
				// so no status entry or body is written.
				a = (wa.g || wa.agl);
				if (a)
				{
					d.WriteTrailer(1, this.disconnectError);
					throw new FormatException(this.disconnectError);
				}
				a = wa.R;
				if (a)
				{
					// resetconnection throws before any status entry is written.
					throw new FormatException("Cannot conclude ssl handshake. Cause: Connection reset.");
				}
				a = !StringUtil.lS(wa.Q);
				if (a)
				{
					// The status text goes through StringUtil.Nc with 200 as the second argument.
					d.WriteEntry("1.1", StringUtil.Nc(wa.Q, 200), "");
				}
				a = wa.p();
				if (a)
				{
					this.WriteResponseHeaders(wa, d);
				}
				a = !StringUtil.lS(wa.Q);
				if (a)
				{
					d.WriteCode(1);
				}
				// ResponseLines wins over streamresponse; the stream is opened only when no
				// response line range is set.
				a = wa.K();
				if (a)
				{
					text = this.ReadResponseLines(wa);
				}
				else
				{
					a = !StringUtil.lS(wa.agj);
					if (a)
					{
						try
						{
							// If opening fails and Fail returns, stream stays null and the (empty)
							// text body is written instead.
							stream = new CompressionStream(wa.agj);
						}
						catch (Exception ex)
						{
							ErrorReporter.GetInstance().Fail(string.Concat(new string[]
							{
								"Could not access ",
								wa.agj,
								": ",
								StringUtil.Bl(ex),
								". Stack Trace: ",
								StringUtil.BS(ex)
							}));
						}
					}
				}
				try
				{
					// The submitted body is checked and echoed only when RequestLines produced
					// text. encoderequest picks StringUtil.Su; otherwise the text goes through
					// StringUtil.lR with settings.o(). It is written on channel 0 with
					// settings.VR() as CopyStream's buffer size.
					a = !StringUtil.lS(value);
					if (a)
					{
						this.ValidateRequestBody(value, g, wa);
						byte[] buffer = wa.W ? StringUtil.Su(value) : StringUtil.lR(value, text2);
						this.WriteBuffer(d, buffer, null, 0, this.settings.VR());
					}
					// The response body goes to channel 1; settings.Ts() is passed as CopyStream's
					// g, and a non-null g receives the chunks in place of d.WriteBlock.
					a = (stream == null);
					if (a)
					{
						byte[] buffer2 = wa.i ? StringUtil.Su(text) : StringUtil.lR(text, text2);
						this.WriteBuffer(d, buffer2, this.settings.Ts(), 1, this.settings.VR());
					}
					else
					{
						this.CopyStream(d, stream, this.settings.Ts(), 1, this.settings.VR());
					}
				}
				catch (Exception ex)
				{
					// Any exception from validating or writing the bodies is turned into a Fail
					// with its stack trace.
					ErrorReporter.GetInstance().Fail(StringUtil.Bl(ex) + ". Stack Trace: " + StringUtil.BS(ex));
				}
				// The body has already been written when incompleteresponse throws; the catch
				// below rethrows DetailedException unchanged.
				a = wa.S;
				if (a)
				{
					throw new DetailedException("Http response data is incomplete.");
				}
				a = wa.T;
				if (a)
				{
					// The directive expects Interrupt to have been called during this request;
					// without it the test fails, with it the request ends with "Interrupted.".
					a = !this.interrupted;
					if (a)
					{
						ErrorReporter.GetInstance().Fail("Expected the connection to be interrupted, but interrupt() was not called");
					}
					else
					{
						throw new FormatException("Interrupted.");
					}
				}
			}
			catch (DetailedException)
			{
				throw;
			}
			catch (LogException uy)
			{
				// Shared state is reset before the exception propagates, so a failed request does
				// not leave its state for the next one.
				OfflineTestHandler.ResetState();
				a = OfflineTestHandler.Verbose;
				if (a)
				{
					Console.Out.WriteLine("Request failed validation: " + StringUtil.Bl(uy));
				}
				throw;
			}
		}
		/// <summary>
		/// Reads the line at testState.C, splits it on "|", turns "%7C" back into "|" and " =" into
		/// "=", and sets C for the next call. Example: a directive at index 4 containing nextdata=7
		/// makes the next call read index 11; without nextdata= the next call reads index 0.
		/// </summary>
		private string[] ReadDirectiveLine()
		{
			this.workingLine = OfflineTestHandler.testState.C;
			string[] array = OfflineTestHandler.testState.k;
			bool flag = this.workingLine >= array.Length;
			if (flag)
			{
				ErrorReporter.GetInstance().Fail(string.Concat(new object[]
				{
					"The working line: ",
					this.workingLine,
					" is greater than file lines."
				}));
			}
			string[] array2 = StringUtil.WI(array[this.workingLine], "|");
			for (int i = 0; i < array2.Length; i++)
			{
				array2[i] = StringUtil.WE(array2[i], "%7C", "|");
				array2[i] = StringUtil.WE(array2[i], " =", "=");
			}
			// C is cleared before the scan, so a line with no nextdata= word sends the next
			// request back to index 0.
			OfflineTestHandler.testState.C = 0;
			string[] result = array2;
			for (int i = 0; i < array2.Length; i++)
			{
				string text = array2[i];
				bool flag2 = StringUtil.da(text, "nextdata=", true);
				if (flag2)
				{
					// Only the first nextdata= word counts because of the break; the 9 in the call
					// is the length of "nextdata=", and the offset is relative to the current
					// directive line.
					OfflineTestHandler.testState.C = this.workingLine + StringUtil.Tp(StringHelper.e(text, 9));
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Each word is trimmed and matched in lowercase against prefixes and flag names; unknown
		/// words are ignored. Ranges are "start,end" counted from the directive line and become
		/// absolute 1-based numbers by adding workingLine + 1. Example: directive at index 4 with
		/// requestlines=1,3 gives I = 6 and s = 8, so ReadRequestLines reads indices 5 to 7. A
		/// range with no comma, or with a comma first, is ignored.
		/// </summary>
		private void ApplyDirectives(TestDirectives d, string[] f)
		{
			string[] array = f;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				string value = text.Trim();
				string text2 = value.ToLower();
				bool flag = text2.StartsWith("requestheaders=");
				if (flag)
				{
					value = StringHelper.e(value, 15);
					flag = (value.IndexOf(",") > 0);
					if (flag)
					{
						d.w = StringUtil.Tp(StringHelper.b(value, 0, value.IndexOf(",")).Trim());
						// A parsed value of -1, or one whose shifted sum would be zero or less, is
						// stored without the shift, which the range checks later reject or treat
						// as given.
						flag = (d.w != -1 && d.w + this.workingLine + 1 > 0);
						if (flag)
						{
							d.w += this.workingLine + 1;
						}
						d.v = StringUtil.Tp(StringHelper.e(value, value.IndexOf(",") + 1).Trim());
						flag = (d.v != -1 && d.v + this.workingLine + 1 > 0);
						if (flag)
						{
							d.v += this.workingLine + 1;
						}
					}
					continue;
				}
				flag = text2.StartsWith("requestlines=");
				if (flag)
				{
					value = StringHelper.e(value, 13);
					flag = (value.IndexOf(",") > 0);
					if (flag)
					{
						d.I = StringUtil.Tp(StringHelper.b(value, 0, value.IndexOf(",")).Trim());
						flag = (d.I != -1 && d.I + this.workingLine + 1 > 0);
						if (flag)
						{
							d.I += this.workingLine + 1;
						}
						d.s = StringUtil.Tp(StringHelper.e(value, value.IndexOf(",") + 1).Trim());
						flag = (d.s != -1 && d.s + this.workingLine + 1 > 0);
						if (flag)
						{
							d.s += this.workingLine + 1;
						}
					}
					continue;
				}
				flag = text2.StartsWith("responselines=");
				if (flag)
				{
					value = StringHelper.e(value, 14);
					flag = (value.IndexOf(",") > 0);
					if (flag)
					{
						d.P = StringUtil.Tp(StringHelper.b(value, 0, value.IndexOf(",")).Trim());
						flag = (d.P != -1 && d.P + this.workingLine + 1 > 0);
						if (flag)
						{
							d.P += this.workingLine + 1;
						}
						d.U = StringUtil.Tp(StringHelper.e(value, value.IndexOf(",") + 1).Trim());
						flag = (d.U != -1 && d.U + this.workingLine + 1 > 0);
						if (flag)
						{
							d.U += this.workingLine + 1;
						}
					}
					continue;
				}
				flag = text2.StartsWith("responseheaders=");
				if (flag)
				{
					value = StringHelper.e(value, 16);
					flag = (value.IndexOf(",") > 0);
					if (flag)
					{
						d.H = StringUtil.Tp(StringHelper.b(value, 0, value.IndexOf(",")).Trim());
						flag = (d.H != -1 && d.H + this.workingLine + 1 > 0);
						if (flag)
						{
							d.H += this.workingLine + 1;
						}
						d.y = StringUtil.Tp(StringHelper.e(value, value.IndexOf(",") + 1).Trim());
						flag = (d.y != -1 && d.y + this.workingLine + 1 > 0);
						if (flag)
						{
							d.y += this.workingLine + 1;
						}
					}
					continue;
				}
				flag = text2.StartsWith("validaterequest=");
				if (flag)
				{
					// The value keeps its original case here; ValidateRequestBody lowercases it
					// before choosing the comparison.
					d.B = StringHelper.e(value, 16).Trim();
					continue;
				}
				flag = text2.Equals("caseinsensitive");
				if (flag)
				{
					// m true selects exact String.Equals in the body comparisons; clearing it
					// selects StringUtil.Nu or StringHelper.w instead.
					d.m = false;
					continue;
				}
				flag = text2.Equals("ignoreorder");
				if (flag)
				{
					// Sets d.d, which the XML and JSON comparers receive as h to match children by
					// name or position instead of by index alone.
					d.d = true;
					continue;
				}
				flag = text2.Equals("validaterequestheaders");
				if (flag)
				{
					d.k = true;
					continue;
				}
				flag = text2.Equals("encoderequest");
				if (flag)
				{
					d.W = true;
					continue;
				}
				flag = text2.Equals("encoderesponse");
				if (flag)
				{
					d.i = true;
					continue;
				}
				flag = text2.StartsWith("statuscode=");
				if (flag)
				{
					d.Q = StringHelper.e(value, 11).Trim();
					continue;
				}
				flag = text2.StartsWith("validateurl=");
				if (flag)
				{
					d.l = StringHelper.e(value, 12).Trim();
					continue;
				}
				flag = text2.StartsWith("validatehttpmethod=");
				if (flag)
				{
					d.V(StringHelper.e(value, 19).Trim());
					continue;
				}
				flag = text2.Equals("firedisconnect");
				if (flag)
				{
					d.g = true;
					continue;
				}
				flag = text2.Equals("firetimeout");
				if (flag)
				{
					d.agl = true;
					// Also changes the message used at disconnect time, and that change stays on
					// this handler instance.
					this.disconnectError = "Timeout";
					continue;
				}
				flag = text2.Equals("normalizenewlines");
				if (flag)
				{
					d.h = true;
					continue;
				}
				flag = text2.Equals("resetconnection");
				if (flag)
				{
					d.R = true;
					continue;
				}
				flag = text2.Equals("interrupted");
				if (flag)
				{
					d.T = true;
					continue;
				}
				flag = text2.Equals("incompleteresponse");
				if (flag)
				{
					d.S = true;
					continue;
				}
				flag = text2.StartsWith("skipheaders=");
				if (flag)
				{
					// These lists are taken from the lowercased word, so their entries are
					// lowercase; skipheaders splits on "," while the two lists below split on "+".
					d.a = StringUtil.WI(StringHelper.e(text2, 12), ",");
					continue;
				}
				flag = text2.StartsWith("skipurlparameters=");
				if (flag)
				{
					d.agm = StringUtil.WI(StringHelper.e(text2, 18), "+");
					continue;
				}
				flag = text2.StartsWith("skiprequestelements=");
				if (flag)
				{
					d.n = StringUtil.WI(StringHelper.e(text2, 20), "+");
					continue;
				}
				flag = text2.StartsWith("streamresponse=");
				if (flag)
				{
					// The stream path combines a value derived from the test file path by
					// StringUtil.Ti with the directive value in its original case.
					string path = StringUtil.Ti(this.testFile);
					d.agj = StringUtil.I(path, StringHelper.e(value, 15));
				}
			}
		}
		private void ValidateUrl(TestDirectives d)
		{
			OfflineTestHandler.ValidateUrlParameters(d, d.l, this.settings.Vk());
		}
		/// <summary>
		/// f is the expected URL or parameter string and g the actual one; d may be null, in which
		/// case no skip list is set and no line numbers are appended. When the comparer returns
		/// false, whatever it wrote into wry becomes the Fail message.
		/// </summary>
		public static void ValidateUrlParameters(object d, string f, string g)
		{
			TestDirectives wa = (TestDirectives)d;
			string text = (wa == null) ? "" : (".\r\nLines: " + wa.I + "-" + wa.P);
			UrlComparer rG = new UrlComparer();
			bool flag = wa != null;
			if (flag)
			{
				rG.P(wa.agm);
			}
			HtmlWriter wry = new HtmlWriter();
			flag = !rG.O(f, g, wry);
			if (flag)
			{
				ErrorReporter.GetInstance().Fail(wry.ToString() + text);
			}
		}
		/// <summary>
		/// Returns true on the first entry for which StringUtil.da(f, entry, true) holds; an empty
		/// list never skips.
		/// </summary>
		private static bool IsSkipped(string[] d, string f)
		{
			string[] array = d;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				bool flag = StringUtil.da(f, text, true);
				if (flag)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Walks file lines w-1 to v-1. num starts one below the number of lines (w = 5, v = 8
		/// covers four lines but needs three matches), and each skipped header lowers it; at zero
		/// the loop stops. num2 counts accepted headers, and fewer than num fails. Headers absent
		/// from the connection settings are neither counted nor failed.
		/// </summary>
		private void ValidateRequestHeaders(TestDirectives d, TimedBufferWriter f)
		{
			int num = 0;
			bool flag = d.v > d.v - 1 && d.v - 1 > -1 && d.v <= d.e.Length;
			if (flag)
			{
				ConnectionSettings wrC = this.settings.gM();
				int num2 = 0;
				num = d.v - d.w;
				for (int i = d.w - 1; i < d.v; i++)
				{
					flag = (num == 0);
					if (flag)
					{
						break;
					}
					string text = d.e[i];
					// Lines starting with ":" are passed over, and a colon-less line is accepted
					// only if it contains "HTTP", as a request line would.
					flag = text.StartsWith(":");
					if (!flag)
					{
						flag = (text.IndexOf(':') < 0);
						if (flag)
						{
							flag = !text.Contains("HTTP");
							if (flag)
							{
								ErrorReporter.GetInstance().Fail("The request header (" + text + ") is not valid.");
							}
						}
						else
						{
							string text2 = StringHelper.b(text, 0, text.IndexOf(":"));
							string text3 = StringHelper.e(text, text.IndexOf(":") + 1).Trim();
							// Every header in the range is recorded on the writer under a
							// lowercase prefixed key, even those skipped or failing below.
							f.WriteField("HttpOfflineTestRequestHeaders:" + text2.ToLower(), text3);
							flag = StringUtil.NQ(d.a, text2.ToLower());
							if (flag)
							{
								num--;
							}
							else
							{
								// Host, User-Agent and Content-Length are counted without
								// comparing values; Accept-Encoding counts only when the file
								// value matches "gzip, deflate".
								flag = (StringUtil.Nu(text2, "Host") || StringUtil.Nu(text2, "User-Agent") || StringUtil.Nu(text2, "Content-Length"));
								if (flag)
								{
									num2++;
								}
								else
								{
									flag = (StringUtil.Nu(text2, "Accept-Encoding") && StringUtil.Nu(text3, "gzip, deflate"));
									if (flag)
									{
										num2++;
									}
									else
									{
										flag = StringUtil.Nu(text2, "Cookie");
										if (flag)
										{
											// A Cookie line passes when a name from settings.gY()
											// matches "Cookie" or settings.s().e() is non-zero; it
											// is counted even if Fail returns.
											bool flag2 = false;
											ParamEnumerator wrk = this.settings.gY().aS();
											while (wrk.aT())
											{
												flag = StringUtil.Nu((string)wrk.aR(), text2);
												if (flag)
												{
													flag2 = true;
													break;
												}
											}
											flag = (flag2 || this.settings.s().e() != 0);
											if (!flag)
											{
												ErrorReporter.GetInstance().Fail("Cookie header is present in the test file but no cookies were found in the request.");
											}
											num2++;
										}
										else
										{
											flag = wrC.ContainsKey(text2);
											if (flag)
											{
												string text4 = (string)wrC.O(text2);
												// For an OAuth Authorization header both values are
												// masked before the Equals check below. For any
												// other header, a file value matching the configured
												// Authorization value is counted without comparison.
												flag = (text2.Equals("Authorization") && text3.Contains("OAuth"));
												if (flag)
												{
													text3 = this.MaskOAuthValues(text3);
													text4 = this.MaskOAuthValues(text4);
												}
												else
												{
													flag = StringUtil.Nu((string)wrC.O("Authorization"), text3);
													if (flag)
													{
														num2++;
														continue;
													}
												}
												flag = !text4.Equals(text3);
												if (flag)
												{
													ErrorReporter.GetInstance().Fail(string.Concat(new string[]
													{
														"The request header (",
														text2,
														") value does not match: \r\nExpected: ",
														text3,
														"\r\nActual: ",
														text4
													}));
												}
												else
												{
													num2++;
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// Fewer accepted headers than required, after subtracting skipped ones, fails the
				// test.
				flag = (num2 < num);
				if (flag)
				{
					ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure all the RequestHeaders are set properly.");
				}
			}
			else
			{
				ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
			}
		}
		private string ReadRequestLines(TestDirectives d)
		{
			HtmlWriter wry = new HtmlWriter();
			bool flag = d.s > d.I - 1 && d.I - 1 > -1 && d.s <= d.e.Length;
			if (flag)
			{
				for (int i = d.I - 1; i < d.s; i++)
				{
					wry.pF(d.e[i]);
					flag = this.settings.gj();
					if (!flag)
					{
						wry.pF("\r\n");
					}
				}
			}
			else
			{
				ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure the RequestLines are set properly.");
			}
			return wry.ToString();
		}
		/// <summary>
		/// The separator starts as ": "; a line beginning with ":" switches it to ":" for the
		/// following lines and is not written. Each header is recorded under a lowercase prefixed
		/// key, and Set-Cookie values are split at their first "=" into a name and value for
		/// WriteRecord. Any exception while splitting a line is reported through Fail.
		/// </summary>
		private void WriteResponseHeaders(TestDirectives d, TimedBufferWriter f)
		{
			string b = ": ";
			bool flag = d.y > d.H - 1 && d.H - 1 > -1 && d.y <= d.e.Length;
			if (flag)
			{
				for (int i = d.H - 1; i < d.y; i++)
				{
					string text = d.e[i];
					flag = text.StartsWith(":");
					if (flag)
					{
						b = ":";
					}
					else
					{
						try
						{
							int num = text.IndexOf(b);
							string text2 = StringHelper.b(text, 0, num);
							string text3 = StringHelper.e(text, num + b.Length);
							f.WriteField("HttpOfflineTestResponseHeaders:" + text2.ToLower(), text3);
							flag = StringUtil.Nu(text2, "Set-Cookie");
							if (flag)
							{
								int num2 = text3.IndexOf("=");
								string text4 = StringHelper.b(text3, 0, num2);
								f.WriteRecord(text4, StringHelper.e(text3, num2 + 1), null, null, null, false);
							}
						}
						catch (Exception ex)
						{
							ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseHeaders are specified properly. Stack Trace: " + StringUtil.BS(ex));
						}
					}
				}
			}
			else
			{
				ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
			}
		}
		/// <summary>
		/// Same range rules and CRLF handling as ReadRequestLines, using the response range P to U.
		/// </summary>
		private string ReadResponseLines(TestDirectives d)
		{
			HtmlWriter wry = new HtmlWriter();
			bool flag = d.U > d.P - 1 && d.P - 1 > -1 && d.U <= d.e.Length;
			if (flag)
			{
				for (int i = d.P - 1; i < d.U; i++)
				{
					wry.pF(d.e[i]);
					flag = this.settings.gj();
					if (!flag)
					{
						wry.pF("\r\n");
					}
				}
			}
			else
			{
				ErrorReporter.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseLines are set properly.");
			}
			return wry.ToString();
		}
		/// <summary>
		/// d is the expected body from the file, f the submitted body and g the directives. The
		/// submitted text comes from f as a string or from its bytes through StringUtil.BR, and the
		/// lowercased ValidateRequest value picks the comparison.
		/// </summary>
		private void ValidateRequestBody(string d, object f, TestDirectives g)
		{
			bool flag = f == null;
			if (flag)
			{
				ErrorReporter.GetInstance().Fail("Component failed to submit postdata when postdata was expected.");
			}
			byte[] array = (f is byte[]) ? ((byte[])f) : null;
			string text = (f is string) ? ((string)f) : StringUtil.BR(array);
			string text2 = g.B.ToLower();
			flag = text2.Equals("url");
			if (flag)
			{
				// Both sides get the same "URL?" prefix so only their parameter parts differ; the
				// expected text is passed through StringUtil.SE first when encoderequest is set.
				OfflineTestHandler.ValidateUrlParameters(g, "URL?" + (g.W ? StringUtil.SE(d).Trim() : d.Trim()), "URL?" + text.Trim());
			}
			else
			{
				flag = text2.Equals("xml");
				if (flag)
				{
					try
					{
						this.ValidateXml(text, d, g.m, g.d, g.n);
					}
					catch (LogException ex)
					{
						ErrorReporter.GetInstance().Fail(string.Concat(new object[]
						{
							ex.GetMessageText(),
							" Lines: ",
							g.I,
							"-",
							g.P,
							". Stack Trace: ",
							StringUtil.BS(ex)
						}));
					}
				}
				else
				{
					flag = text2.Equals("json");
					if (flag)
					{
						try
						{
							this.ValidateJson(text, d, g.m, g.d, g.n);
						}
						catch (LogException ex)
						{
							ErrorReporter.GetInstance().Fail(string.Concat(new object[]
							{
								ex.GetMessageText(),
								" Lines: ",
								g.I,
								"-",
								g.P,
								". Stack Trace: ",
								StringUtil.BS(ex)
							}));
						}
					}
					else
					{
						flag = (text2.Equals("ndjson") || text2.Equals("ldjson") || text2.Equals("jsonlines") || text2.Equals("jsonl"));
						if (flag)
						{
							// Both bodies are split on "\n" with the same options, the line counts
							// must agree, and each pair is compared as JSON with its index in any
							// failure message.
							string[] array2 = StringUtil.Wh(text, true, "\n");
							string[] array3 = StringUtil.Wh(d, true, "\n");
							flag = (array2.Length != array3.Length);
							if (flag)
							{
								ErrorReporter.GetInstance().Fail("Unable to validate " + g.B + " request.  The number of submitted lines does not match the number of lines in the file.");
							}
							for (int i = 0; i < array2.Length; i++)
							{
								try
								{
									this.ValidateJson(array2[i], array3[i], g.m, g.d, g.n);
								}
								catch (LogException ex)
								{
									ErrorReporter.GetInstance().Fail(string.Concat(new object[]
									{
										ex.GetMessageText(),
										" Lines: ",
										g.I,
										"-",
										g.P,
										"; Index: ",
										i,
										". Stack Trace: ",
										StringUtil.BS(ex)
									}));
								}
							}
						}
						else
						{
							flag = text2.Equals("text");
							if (flag)
							{
								// With encoderequest the submitted text comes from the bytes
								// through StringUtil.Sl, or from the trimmed string through
								// StringUtil.ST. Otherwise it comes from StringUtil.lo with
								// settings.o(), falling back to the trimmed string when that is
								// empty.
								string text3 = null;
								flag = g.W;
								if (flag)
								{
									flag = (array != null);
									if (flag)
									{
										text3 = StringUtil.Sl(array);
									}
									else
									{
										text3 = StringUtil.ST(text.Trim());
									}
								}
								else
								{
									text3 = StringUtil.lo(array, this.settings.o());
									flag = (StringUtil.lS(text3) && text != null);
									if (flag)
									{
										text3 = text.Trim();
									}
								}
								string text4 = d;
								// The expected text is trimmed unless settings.gj() is true;
								// normalizenewlines then turns CRLF into LF on both sides and
								// trims the submitted text again.
								flag = !this.settings.gj();
								if (flag)
								{
									text4 = text4.Trim();
								}
								flag = g.h;
								if (flag)
								{
									text3 = text3.Replace("\r\n", "\n");
									text4 = text4.Replace("\r\n", "\n");
									text3 = text3.Trim();
								}
								// m true requires exact Equals; m false uses StringUtil.Nu.
								bool flag2 = (g.m && text4.Equals(text3)) || (!g.m && StringUtil.Nu(text4, text3));
								flag = !flag2;
								if (flag)
								{
									ErrorReporter.GetInstance().Fail("The submitted request text does not match the expected request text.\r\nSubmitted: " + text3 + ".\r\nExpected: " + d.Trim());
								}
							}
							else
							{
								// Any other ValidateRequest value, including an empty one, fails
								// here.
								ErrorReporter.GetInstance().Fail("Unable to validate a request of type " + g.B + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// d is the submitted XML and f the expected XML. Both readers get the same option and are
		/// positioned at the root "/[1]" before the recursive comparison, and a LogException
		/// becomes a Fail with its message text.
		/// </summary>
		public void ValidateXml(string d, string f, bool g, bool h, string[] m)
		{
			InterchangeReader tMz = new InterchangeReader();
			InterchangeReader tMz2 = new InterchangeReader();
			tMz.DecodeValue("ResolveXPathOnSet=false");
			tMz2.DecodeValue("ResolveXPathOnSet=false");
			tMz.RemoveKey(d);
			tMz2.RemoveKey(f);
			tMz.SetDelimiter("/[1]");
			tMz2.SetDelimiter("/[1]");
			try
			{
				this.CompareXml(tMz, tMz2, g, h, m);
			}
			catch (LogException ex)
			{
				ErrorReporter.GetInstance().Fail(ex.GetMessageText());
			}
		}
		/// <summary>
		/// Compares the elements at the readers' current positions, with d as actual and f as
		/// expected. Prefix, name, child and attribute counts are checked first, then each
		/// attribute, then the element value unless skipped or expected as "*", and finally the
		/// children. Each child compare moves both readers and restores them to the parent position
		/// afterwards. The IgnoreOrder hint is appended only when h is false.
		/// </summary>
		private void CompareXml(InterchangeReader d, InterchangeReader f, bool g, bool h, string[] m)
		{
			string text = "";
			bool flag = !h;
			if (flag)
			{
				text = " Try using IgnoreOrder property instead.\r\n";
			}
			string text2 = f.GetRootName();
			string text3 = f.GetCharset();
			string text4 = d.GetCharset();
			flag = (!g && !StringHelper.w(text3, text4)) || (g && !text3.Equals(text4));
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Element prefixes do not match. Expected element '{0}' with prefix '{1}' but found '{2}'.", new string[]
				{
					text2,
					text3,
					text4
				}));
			}
			string text5 = d.GetRootName();
			flag = (!g && !StringHelper.w(text2, text5)) || (g && !text2.Equals(text5));
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Element names do not match. Expected element '{0}' but found element '{1}'.", new string[]
				{
					text2,
					text5
				}) + text);
			}
			int num = f.GetSectionCount();
			int num2 = d.GetSectionCount();
			flag = (num != num2);
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Child count does not match. Expected element '{0}' to have {1} child element(s) but found {2}.", new string[]
				{
					text2,
					StringUtil.lk(num),
					StringUtil.lk(num2)
				}) + text);
			}
			int num3 = f.GetFieldCount();
			int num4 = d.GetFieldCount();
			flag = (num3 != num4);
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Attribute count does not match. Expected element '{0}' to have {1} attribute(s) but found {2}.", new string[]
				{
					text2,
					StringUtil.lk(num3),
					StringUtil.lk(num4)
				}));
			}
			// For each expected attribute, actual attributes are scanned by name with
			// StringUtil.Nu, preferring one whose prefix also matches. If no prefix matches, the
			// last name match's prefix is kept and text11 stays null, so the prefix check below
			// reports it.
			for (int i = 0; i < num3; i++)
			{
				string text6 = f.GetFieldName(i);
				string text7 = f.GetFieldType(i);
				string text8 = f.GetFieldFormat(i);
				string text9 = null;
				string text10 = null;
				string text11 = null;
				for (int j = 0; j < num4; j++)
				{
					string text12 = d.GetFieldName(j);
					flag = StringUtil.Nu(text6, text12);
					if (flag)
					{
						text9 = text12;
						string text13 = d.GetFieldType(j);
						flag = StringUtil.Nu(text7, text13);
						if (flag)
						{
							text10 = text13;
							text11 = d.GetFieldFormat(j);
							break;
						}
						text10 = text13;
					}
				}
				flag = (text9 == null);
				if (flag)
				{
					throw new FormatException(StringUtil.lk("Element attribute not found. Expected element '{0}' to have attribute '{1}' but no matching attribute was found.", new string[]
					{
						text2,
						text6
					}));
				}
				flag = (g && !text6.Equals(text9));
				if (flag)
				{
					throw new FormatException(StringUtil.lk("Attributes do not match. Expected element '{0}' with attribute '{1}' but found '{2}'.", new string[]
					{
						text2,
						text6,
						text9
					}));
				}
				flag = ((!g || !text7.Equals(text10)) && (g || !StringUtil.Nu(text7, text10)));
				if (flag)
				{
					throw new FormatException(StringUtil.lk("Attribute prefixes do not match, Expected element '{0}' with attribute '{1}' to have prefix '{2}' but found '{3}'.", new string[]
					{
						text2,
						text6,
						text7,
						text10
					}));
				}
				// Attribute values always use exact Equals, whatever the case flag g is.
				flag = !text8.Equals(text11);
				if (flag)
				{
					throw new FormatException(StringUtil.lk("Attribute values do not match, Expected element '{0}' with attribute '{1}' to have value '{2}' but found '{3}'.", new string[]
					{
						text2,
						text6,
						text8,
						text11
					}));
				}
			}
			string text14 = f.GetQuoteChar();
			string text15 = d.GetQuoteChar();
			// An expected value of "*" accepts any actual value, and elements matched by the skip
			// list are not value-checked.
			flag = (!OfflineTestHandler.IsSkipped(m, text2) && !text14.Equals("*") && !text14.Equals(text15));
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Element values do not match. Expected element '{0}' to have value \r\n'{1}'\r\n, but instead found\r\n'{2}'\r\n.\r\n", new string[]
				{
					text2,
					text14,
					text15
				}) + text);
			}
			// Holds child names already compared as arrays, so a repeated name is handled once
			// rather than once per occurrence.
			HashSet<object> hashSet = new HashSet<object>();
			for (int j = 0; j < num; j++)
			{
				string text16 = f.GetSourceText();
				string text17 = d.GetSourceText();
				flag = h;
				if (flag)
				{
					string text18 = f.GetSectionName(j);
					string value = f.GetSectionLabel(j);
					flag = !value.Equals("");
					if (flag)
					{
						// The section label plus colon is removed from the child name, and the
						// stripped name must exist under the actual parent, otherwise "Element
						// XPath not found" is thrown.
						text18 = text18.Replace(value + ":", "");
					}
					string text19 = text16 + "/" + text18;
					string text20 = text17 + "/" + text18;
					flag = !d.IsPresent(text20);
					if (flag)
					{
						throw new FormatException(StringUtil.lk("Element XPath not found. Expected element '{0}' to have parent '{1}' but no matching XPath was found.", new string[]
						{
							text18,
							f.GetVersionText()
						}));
					}
					flag = hashSet.Contains(text18);
					bool flag3 = flag;
					if (!flag3)
					{
						// A second occurrence at this path marks the name as an array: num5 and
						// num6 count children with that name in expected and actual, and the sizes
						// must match.
						flag = f.IsPresent(text19 + "[2]");
						flag3 = flag;
						if (flag3)
						{
							hashSet.Add(text18);
							int num5 = num;
							int num6 = num2;
							for (int k = 0; k < num; k++)
							{
								flag = !StringUtil.Nu(f.GetSectionName(k).Replace(value + ":", ""), text18);
								flag3 = flag;
								if (flag3)
								{
									num5--;
								}
								flag = !StringUtil.Nu(d.GetSectionName(k).Replace(value + ":", ""), text18);
								flag3 = flag;
								if (flag3)
								{
									num6--;
								}
							}
							flag = (num5 == num6);
							if (flag)
							{
								HashSet<int> hashSet2 = new HashSet<int>();
								// Each expected element k is tried against every unclaimed actual
								// element l; the first compare without LogException claims l. For
								// example, if expected [A,B] against actual [B,A] raises
								// LogException for l = 1, l = 2 is claimed and the next k starts
								// again from l = 1.
								for (int k = 1; k <= num5; k++)
								{
									string text21 = text19 + "[" + k + "]";
									LogException ex = null;
									for (int l = 1; l <= num5; l++)
									{
										flag = hashSet2.Contains(l);
										if (!flag)
										{
											string text22 = text20 + "[" + l + "]";
											f.SetDelimiter(text21);
											d.SetDelimiter(text22);
											try
											{
												this.CompareXml(d, f, g, h, m);
												ex = null;
												hashSet2.Add(l);
											}
											catch (LogException ex2)
											{
												ex = ex2;
												continue;
											}
											break;
										}
									}
									flag = (ex != null);
									if (flag)
									{
										f.SetDelimiter(text21);
										throw new FormatException(StringUtil.lk("Array elements do not match. Expected array element '{0}' to have element '{1}', but no equal element was found.", new string[]
										{
											f.GetVersionText(),
											f.GetEscapeChar()
										}));
									}
								}
							}
							else
							{
								throw new FormatException(StringUtil.lk("Array length does not match. Expected array element '{0}' of size {1} but found array of size {2}.", new string[]
								{
									text18,
									StringUtil.lk(num5),
									StringUtil.lk(num6)
								}));
							}
						}
						else
						{
							// A name occurring once is compared directly at its stripped path in
							// both readers.
							f.SetDelimiter(text19);
							d.SetDelimiter(text20);
							this.CompareXml(d, f, g, h, m);
						}
					}
					else
					{
						// The restore at the loop end is skipped here, which needs nothing since
						// no reader was moved in this iteration.
						continue;
					}
				}
				else
				{
					// Without ignoreorder, children are paired strictly by position j + 1.
					f.SetDelimiter(text16 + "/[" + (j + 1) + "]");
					d.SetDelimiter(text17 + "/[" + (j + 1) + "]");
					this.CompareXml(d, f, g, h, m);
				}
				// Both readers return to the parent position so the next sibling path is built
				// from it.
				d.SetDelimiter(text17);
				f.SetDelimiter(text16);
			}
		}
		/// <summary>
		/// d is the submitted JSON and f the expected JSON; both start at the root "/", and a
		/// LogException becomes a Fail with its message text.
		/// </summary>
		public void ValidateJson(string d, string f, bool g, bool h, string[] m)
		{
			JsonTextParser fT = new JsonTextParser();
			JsonTextParser fT2 = new JsonTextParser();
			fT.ReadAndReset(d);
			fT2.ReadAndReset(f);
			fT.SetCurrentTag("/");
			fT2.SetCurrentTag("/");
			try
			{
				this.CompareJson(fT, fT2, g, h, m);
			}
			catch (LogException ex)
			{
				ErrorReporter.GetInstance().Fail(ex.GetMessageText());
			}
		}
		/// <summary>
		/// Compares paths, item counts and GetErrorText values at the current positions, skipping
		/// the value check for skip-listed paths, then recurses into children. Token type 1
		/// compares children by position, or with h by pairing each expected child with the first
		/// unclaimed actual one. Token type 0 pairs children by key. Both readers are restored
		/// after every child.
		/// </summary>
		private void CompareJson(JsonTextParser d, JsonTextParser f, bool g, bool h, string[] m)
		{
			string text = "";
			bool flag = !h;
			if (flag)
			{
				text = " Try using IgnoreOrder property instead.\r\n";
			}
			string text2 = f.GetPath();
			string text3 = d.GetPath();
			flag = (!g && !StringHelper.w(text2, text3)) || (g && !text2.Equals(text3));
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Element names do not match. Expected element '{0}' but found element '{1}'.", new string[]
				{
					text2,
					text3
				}) + text);
			}
			int num = f.GetItemCount();
			int num2 = d.GetItemCount();
			flag = (num != num2);
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Child count does not match. Expected element '{0}' to have {1} child element(s) but found {2}.", new string[]
				{
					text2,
					StringUtil.lk(num),
					StringUtil.lk(num2)
				}) + text);
			}
			string text4 = f.GetErrorText();
			string text5 = d.GetErrorText();
			flag = (!OfflineTestHandler.IsSkipped(m, text2) && !text4.Equals(text5));
			if (flag)
			{
				throw new FormatException(StringUtil.lk("Element values do not match. Expected element '{0}' to have value \r\n'{1}'\r\n, but instead found\r\n'{2}'\r\n.\r\n", new string[]
				{
					text2,
					text4,
					text5
				}) + text);
			}
			string text6 = f.GetNodeValue();
			string text7 = d.GetNodeValue();
			flag = (f.GetTokenType() == 1);
			if (flag)
			{
				HashSet<int> hashSet = new HashSet<int>();
				for (int i = 1; i <= num; i++)
				{
					string text8 = text6 + "/[" + i + "]";
					flag = h;
					if (flag)
					{
						LogException ex = null;
						for (int j = 1; j <= num; j++)
						{
							flag = hashSet.Contains(j);
							if (!flag)
							{
								f.SetCurrentTag(text8);
								string text9 = text7 + "/[" + j + "]";
								d.SetCurrentTag(text9);
								try
								{
									// The inner comparison is forced to h = true in this unordered
									// branch and to false in the ordered branch below, so the
									// ordering choice for nested levels follows the branch taken.
									this.CompareJson(d, f, g, true, m);
									ex = null;
									hashSet.Add(j);
								}
								catch (LogException ex2)
								{
									ex = ex2;
									continue;
								}
								break;
							}
						}
						flag = (ex != null);
						if (flag)
						{
							f.SetCurrentTag(text8);
							throw new FormatException(StringUtil.lk("Array elements do not match. Expected array element '{0}' to have element '{1}', but no equal element was found.", new string[]
							{
								f.GetNodeName(),
								f.GetSourceName()
							}));
						}
					}
					else
					{
						f.SetCurrentTag(text8);
						d.SetCurrentTag(text8);
						this.CompareJson(d, f, g, false, m);
					}
					d.SetCurrentTag(text7);
					f.SetCurrentTag(text6);
				}
			}
			else
			{
				flag = (f.GetTokenType() == 0);
				if (flag)
				{
					for (int i = 0; i < num; i++)
					{
						string text10 = f.GetItemKey(i);
						string text8 = text6 + "/[" + (i + 1) + "]";
						f.SetCurrentTag(text8);
						string text11 = d.GetItemKey(i);
						string text9 = text7 + "/[" + (i + 1) + "]";
						// With h, a key found at a different index is looked up among all actual
						// keys by exact Equals, and a missing key throws "Element XPath not
						// found"; without h, children are paired by index and a key mismatch
						// surfaces in the recursive name check.
						flag = (h && !text11.Equals(text10));
						if (flag)
						{
							text9 = null;
							for (int j = 0; j < num2; j++)
							{
								flag = d.GetItemKey(j).Equals(text10);
								if (flag)
								{
									text9 = text7 + "/[" + (j + 1) + "]";
									break;
								}
							}
							flag = (text9 == null);
							if (flag)
							{
								throw new FormatException(StringUtil.lk("Element XPath not found. Expected element '{0}' to have parent '{1}' but no matching XPath was found.", new string[]
								{
									text10,
									f.GetNodeName()
								}));
							}
						}
						d.SetCurrentTag(text9);
						this.CompareJson(d, f, g, h, m);
						d.SetCurrentTag(text7);
						f.SetCurrentTag(text6);
					}
				}
			}
		}
		/// <summary>
		/// Passes each value to StringUtil.Wg three times, with patterns for oauth_timestamp,
		/// oauth_nonce and oauth_signature and fixed placeholder values. ValidateRequestHeaders
		/// masks both expected and actual values this way before comparing them.
		/// </summary>
		private string MaskOAuthValues(string d)
		{
			string value = "oauth_timestamp=\"TIMESTAMP\"";
			string value2 = "oauth_nonce=\"NONCE\"";
			string value3 = "oauth_signature=\"CONSTANT_SIGNATURE\"";
			d = StringUtil.Wg(d, "oauth_timestamp=\"\\d*?\"", value);
			d = StringUtil.Wg(d, "oauth_nonce=\".*?\"", value2);
			d = StringUtil.Wg(d, "oauth_signature=\".*?\"", value3);
			return d;
		}
		/// <summary>
		/// A null buffer still reaches CopyStream with a null source, which writes only the
		/// WriteCount for channel h.
		/// </summary>
		private void WriteBuffer(TimedBufferWriter d, byte[] f, ByteBlob g, int h, int m)
		{
			bool flag = f == null;
			if (flag)
			{
				this.CopyStream(d, null, g, h, m);
			}
			else
			{
				ByteArrayStream request = new ByteArrayStream(f);
				this.CopyStream(d, request, g, h, m);
			}
		}
		/// <summary>
		/// Reads f into a buffer of m bytes (102400 when m &lt; 1) until f.c returns -1. Chunks go
		/// to g when it is non-null, otherwise to d.WriteBlock on channel h, and WriteCount(h)
		/// follows in both cases. The finally calls YT on f and g even when reading throws.
		/// </summary>
		private void CopyStream(TimedBufferWriter d, ByteBlob f, ByteBlob g, int h, int m)
		{
			try
			{
				bool flag = f != null;
				if (flag)
				{
					flag = (m < 1);
					if (flag)
					{
						m = 102400;
					}
					byte[] array = new byte[m];
					int num;
					while ((num = f.c(array)) != -1)
					{
						flag = (g != null);
						if (flag)
						{
							g.n(array, 0, num);
						}
						else
						{
							byte[] array2 = array;
							flag = (num < array.Length);
							// A short read such as 500 bytes into a 102400-byte buffer is copied
							// into an exact 500-byte array, so WriteBlock never gets stale bytes
							// past the read count.
							if (flag)
							{
								array2 = new byte[num];
								Array.Copy(array, 0, array2, 0, num);
							}
							d.WriteBlock(h, (long)num, 10, array2);
						}
					}
				}
				d.WriteCount(h);
			}
			finally
			{
				bool flag = f != null;
				if (flag)
				{
					f.YT();
				}
				bool flag2 = g != null;
				if (flag2)
				{
					g.YT();
				}
			}
		}
	}
}
