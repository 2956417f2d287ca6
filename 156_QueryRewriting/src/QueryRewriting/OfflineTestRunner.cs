/*
 * Replays recorded HTTP exchanges from a text test file in place of a live connection. ProcessTest
 * reads one pipe-separated directive line from the static store and turns it into a TestDirectives
 * object whose line ranges point into the same file. It then checks the submitted URL, method,
 * headers and body against those ranges and writes a status, response headers and a body to the
 * DeadlineRecorder. XML and JSON bodies are compared by walking two navigators in step, either by
 * position or, in ignore-order mode, by name with trial matching of repeated items. Mismatches go
 * through Assertion, while the disconnect, timeout, reset, interrupt and incomplete-response
 * directives end the call by throwing.
 */
using System;
using System.Collections.Generic;

namespace QueryRewriting
{
	internal class OfflineTestRunner
	{
		/// <summary>
		/// When true, ProcessTest prints the method, the context's Ne value and the post data
		/// before doing anything else, and it also prints the message of any LogException before
		/// rethrowing it.
		/// </summary>
		public static bool Verbose = false;

		/// <summary>
		/// Static, so every runner instance works on the same store; ParseDirectiveLine reads its g
		/// as the directive line to parse and writes g back, which is how successive calls move
		/// through the file.
		/// </summary>
		private static TestFileStore store = new TestFileStore();
		/// <summary>
		/// Zero-based index of the directive line last parsed; ApplyDirectives adds workingLine + 1
		/// to every range it reads, so ParseDirectiveLine must run first.
		/// </summary>
		private int workingLine;

		/// <summary>
		/// Cleared at the start of every ProcessTest and set by Interrupt; only read when the
		/// "interrupted" directive is present.
		/// </summary>
		private bool interrupted = false;

		private readonly TestContext context;
		private readonly string testFileName;
		/// <summary>
		/// Sent with WriteContentTag and used as the exception text for firedisconnect and
		/// firetimeout; firetimeout changes it to "Timeout" and no code sets it back, so later
		/// calls on the same runner keep that text.
		/// </summary>
		private string disconnectMessage = "Disconnect error";

		/// <summary>
		/// The test file name is taken from the context once here and is later compared with the
		/// store by CheckSession and passed to store.R on every ProcessTest.
		/// </summary>
		public OfflineTestRunner(TestContext context)
		{
			this.context = context;
			this.testFileName = context.AB();
		}

		/// <summary>
		/// Compares this runner's file name with the store's L using ordinal Equals; only a
		/// mismatch leads to the call to c on the shared store, and a matching name leaves the
		/// store as it is.
		/// </summary>
		public void CheckSession()
		{
			bool sameFile = this.testFileName.Equals(store.L);
			if (!sameFile)
			{
				store.c();
			}
		}

		/// <summary>
		/// Static because the store is static; ProcessTest calls it when a LogException escapes, so
		/// one failed request affects every runner that shares the store.
		/// </summary>
		public static void ResetTestFile()
		{
			store.S();
		}

		/// <summary>
		/// Only a call made while ProcessTest is running counts, because ProcessTest clears the
		/// flag before it does any work.
		/// </summary>
		public void Interrupt()
		{
			this.interrupted = true;
		}

		public void ProcessTest(DeadlineRecorder connection, string method, object postData)
		{
			// Byte post data is printed through vq; string post data has each newline followed by
			// two spaces, so "a\nb" prints as "  a" and "  b" under the request line.
			if (OfflineTestRunner.Verbose)
			{
				System.Console.Out.WriteLine(method.ToUpper() + " " + this.context.Ne());
				if (postData is byte[])
				{
					string str = StringUtil2.vq((byte[])postData);
					System.Console.Out.WriteLine("  " + str);
				}
				else if (postData is string)
				{
					string str = (string)postData;
					str = str.Replace("\n", "\n  ");
					System.Console.Out.WriteLine("  " + str);
				}
				System.Console.Out.WriteLine();
			}
			// Reset here so that an Interrupt call from an earlier request cannot satisfy this
			// request's "interrupted" check.
			this.interrupted = false;
			string encoding = this.context.S();

			// store.R runs before store.h and store.afo are read, and the directive object keeps
			// the store's line array in D, so every later range lookup indexes that array.
			store.R(this.testFileName, this.context);
			TestDirectives test = new TestDirectives();
			test.D = store.afo;
			try
			{
				// When store.h is empty, no directive line is parsed and test keeps the values its
				// constructor gave it.
				if (store.h.Length > 0)
				{
					string[] terms = this.ParseDirectiveLine();
					this.ApplyDirectives(test, terms);
				}

				string requestsText = "";
				string responseText = "";
				TestFileReader responseStream = null;

				// The steps below run in a fixed order: URL, method, request headers and request
				// lines are checked before anything is written, then the status, headers and body
				// are sent, and the incomplete and interrupted checks come last.
				if (!StringUtil2.CZ(test.afr))
				{
					this.ValidateUrl(test);
				}
				string expectedMethod = test.N();
				if(!StringUtil2.CZ(expectedMethod) && !StringHelper.F(expectedMethod, method))
				{
					Assertion.GetInstance().FailNotEqual("The submitted method does not match the expected method.\r\nLines: " + test.I + "-" + test.U, expectedMethod, method);
				}


				if(test.t())
				{
					this.ValidateRequestHeaders(test, connection);
				}

				if(test.k())
				{
					requestsText = this.ReadRequestLines(test);
				}

				// With a status code set, WriteContentEnd(0) is written before the disconnect and
				// reset checks, so it is recorded even when one of them throws straight after.
				if(!StringUtil2.CZ(test.R))
				{
					connection.WriteContentEnd(0);
				}

				// firedisconnect and firetimeout both send tag 1 with the current
				// disconnectMessage and then throw with that same text; nothing after this point
				// runs for those tests.
				if(test.L || test.afv)
				{
					connection.WriteContentTag(1, this.disconnectMessage);
					throw new EncodingException(this.disconnectMessage);
				}

				if(test.W)
				{
					throw new EncodingException("Cannot conclude ssl handshake. Cause: Connection reset.");
				}

				// The status line is written only when a status code is set, with 200 and ""
				// passed to uB and uX alongside R and afq.
				if(!StringUtil2.CZ(test.R))
				{
					connection.WriteContentIndexed("1.1", StringUtil2.uB(test.R, 200), StringUtil2.uX(test.afq, ""));
				}

				// Response headers sit between the status line and WriteContentEnd(1), so
				// WriteResponseHeaders must not be moved after the end marker.
				if(test.c())
				{
					this.WriteResponseHeaders(test, connection);
				}

				if(!StringUtil2.CZ(test.R))
				{
					connection.WriteContentEnd(1);
				}

				// The body comes from the responselines range when that range is set; otherwise a
				// streamresponse file is opened, and a failure to open it is reported with the
				// file name and the exception text.
				if(test.l())
				{
					responseText = this.ReadResponseLines(test);
				}
				else
				{
					if(!StringUtil2.CZ(test.y))
					{
						try
						{
							responseStream = new TestFileReader(test.y);
						}
						catch(System.Exception e)
						{
							Assertion.GetInstance().FailWithError(ExceptionConverter.WrapWithRecord(e, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithMessage("Could not access " + test.y + ": " + StringUtil2.xq(e)).BuildRecord()));
						}
					}
				}

				// Any exception raised from here to the end of the writes, including one from
				// ValidateRequest or the recorder, is passed to FailWithError rather than leaving
				// through the outer handlers.
				try
				{
					if(!StringUtil2.CZ(requestsText))
					{
						this.ValidateRequest(requestsText, postData, test);

						// encoderequest (aft) selects vl for the bytes, and the default path
						// passes the context's encoding to gl; the response below makes the same
						// choice with encoderesponse (Q).
						byte[] requestsBytes = test.aft ? StringUtil2.vl(requestsText) : StringUtil2.gl(requestsText, encoding);
						// Request bytes are written with index 0 and no repeater, and the response
						// uses index 1 with the context's VO stream, so CopyContent sends the two
						// to different places.
						this.WriteContent(connection, requestsBytes, null, 0, this.context.NK());
					}

					if(responseStream == null)
					{
						// responseText starts as "", so a test with neither responselines nor
						// streamresponse still writes an empty body and its count; WriteContent
						// also handles a null byte array.
						byte[] responseBytes = test.Q ? StringUtil2.vl(responseText) : StringUtil2.gl(responseText, encoding);
						this.WriteContent(connection, responseBytes, this.context.VO(), 1, this.context.NK());
					}
					else
					{
						this.CopyContent(connection, responseStream, this.context.VO(), 1, this.context.NK());
					}
				}
				catch(System.Exception e)
				{
					Assertion.GetInstance().FailWithError(e);
				}

				// incompleteresponse is thrown only after the full body has been written, so the
				// recorder already holds the data when the exception arrives.
				if(test.h)
				{
					throw new IncompleteResponseException("Http response data is incomplete.");
				}

				// With the "interrupted" directive, the test fails if Interrupt was not called
				// during this request; if it was called, the request ends with an
				// EncodingException instead.
				if(test.F)
				{
					if (!this.interrupted)
					{
						Assertion.GetInstance().Fail("Expected the connection to be interrupted, but interrupt() was not called");
					}
					else
					{
						throw new EncodingException("Interrupted.");
					}
				}
			}
			catch(IncompleteResponseException) { throw; }
			catch(LogException e)
			{
				// IncompleteResponseException is rethrown by its own handler just above, so it
				// never reaches this store reset; a LogException resets the shared store and is
				// rethrown with "throw;" to keep its stack trace.
				OfflineTestRunner.ResetTestFile();
				if(OfflineTestRunner.Verbose)
				{
					System.Console.Out.WriteLine("Request failed validation: " + StringUtil2.xq(e));
				}
				throw;
			}


		}

		/// <summary>
		/// Reads the directive line at the store's g, splits it on "|", and records in g where the
		/// next call should read.
		/// </summary>
		private string[] ParseDirectiveLine()
		{
			this.workingLine = store.g;
			string[] lines = store.afo;
			if (this.workingLine >= lines.Length)
			{
				Assertion.GetInstance().Fail("The working line: " + this.workingLine + " is greater than file lines.");
			}
			string[] pairs = StringUtil2.ky(lines[this.workingLine], "|");
			for (int i = 0; i < pairs.Length; i++)
			{
				pairs[i] = StringUtil2.Uf(pairs[i], "%7C", "|");
				pairs[i] = StringUtil2.Uf(pairs[i], " =", "=");
			}
			// g is cleared first and set only by the first piece that matches "nextdata=". For
			// example, with workingLine 4 and a nextdata value of 10, the next call parses index
			// 14; without such a piece g stays 0.
			store.g = 0;
			for (int j = 0; j < pairs.Length; j++)
			{
				string pair = pairs[j];
				if (StringUtil2.UU(pair, "nextdata=", true))
				{
					store.g = this.workingLine + StringUtil2.CG(StringHelper.N(pair, "nextdata=".Length));
					break;
				}
			}
			return pairs;
		}

		/// <summary>
		/// Each term is trimmed and matched on a lower-case copy, and unknown terms are ignored. A
		/// later term of the same kind overwrites an earlier one. Most values keep their case
		/// because they are cut from value, but skipheaders, disallowedheaders, skipurlparameters
		/// and skiprequestelements are cut from lower and are therefore lower case.
		/// </summary>
		private void ApplyDirectives(TestDirectives test, string[] terms)
		{
			for (int i = 0; i < terms.Length; i++)
			{
				string term = terms[i];
				string value = term.Trim();
				string lower = value.ToLower();
				if (lower.StartsWith("requestheaders="))
				{
					value = StringHelper.N(value, "requestheaders=".Length);
					// A range needs a comma after at least one character: "requestheaders=5" or
					// ",5" leaves both fields unchanged.
					if (value.IndexOf(",") > 0)
					{
						test.afp = StringUtil2.CG(StringHelper.Y(value, 0, value.IndexOf(",")).Trim());
						// Ranges are relative to the directive line: a result other than -1 is
						// shifted by workingLine + 1 when the sum stays positive. For example,
						// with workingLine 4, a start of 1 becomes 6; a start of -3 becomes 2; -1
						// stays -1, which the range checks later reject.
						if (test.afp != -1 && test.afp + this.workingLine + 1 > 0)
						{
							test.afp += this.workingLine + 1;
						}
						test.M = StringUtil2.CG(StringHelper.N(value, value.IndexOf(",") + 1).Trim());
						if (test.M != -1 && test.M + this.workingLine + 1 > 0)
						{
							test.M += this.workingLine + 1;
						}
					}
				}
				else
				{
					if (lower.StartsWith("requestlines="))
					{
						value = StringHelper.N(value, "requestlines=".Length);
						if (value.IndexOf(",") > 0)
						{
							test.I = StringUtil2.CG(StringHelper.Y(value, 0, value.IndexOf(",")).Trim());
							if (test.I != -1 && test.I + this.workingLine + 1 > 0)
							{
								test.I += this.workingLine + 1;
							}
							test.g = StringUtil2.CG(StringHelper.N(value, value.IndexOf(",") + 1).Trim());
							if (test.g != -1 && test.g + this.workingLine + 1 > 0)
							{
								test.g += this.workingLine + 1;
							}
						}
					}
					else
					{
						if (lower.StartsWith("responselines="))
						{
							value = StringHelper.N(value, "responselines=".Length);
							if (value.IndexOf(",") > 0)
							{
								test.U = StringUtil2.CG(StringHelper.Y(value, 0, value.IndexOf(",")).Trim());
								if (test.U != -1 && test.U + this.workingLine + 1 > 0)
								{
									test.U += this.workingLine + 1;
								}
								test.s = StringUtil2.CG(StringHelper.N(value, value.IndexOf(",") + 1).Trim());
								if (test.s != -1 && test.s + this.workingLine + 1 > 0)
								{
									test.s += this.workingLine + 1;
								}
							}
						}
						else
						{
							if (lower.StartsWith("responseheaders="))
							{
								value = StringHelper.N(value, "responseheaders=".Length);
								if (value.IndexOf(",") > 0)
								{
									test.A = StringUtil2.CG(StringHelper.Y(value, 0, value.IndexOf(",")).Trim());
									if (test.A != -1 && test.A + this.workingLine + 1 > 0)
									{
										test.A += this.workingLine + 1;
									}
									test.b = StringUtil2.CG(StringHelper.N(value, value.IndexOf(",") + 1).Trim());
									if (test.b != -1 && test.b + this.workingLine + 1 > 0)
									{
										test.b += this.workingLine + 1;
									}
								}
							}
							else
							{
								if (lower.StartsWith("validaterequest="))
								{
									// The request-body type is kept as written; ValidateRequest
									// lowers it before choosing url, xml, json, the JSON-lines
									// names or text.
									test.i = StringHelper.N(value, "validaterequest=".Length).Trim();
								}
								else
								{
									if (lower.Equals("caseinsensitive"))
									{
										// The d field acts as the case-sensitive flag in the body
										// comparisons, so this term turns case-sensitive matching
										// off.
										test.d = false;
									}
									else
									{
										if (lower.Equals("ignoreorder"))
										{
											test.afs = true;
										}
										else
										{
											if (lower.Equals("validaterequestheaders"))
											{
												test.afu = true;
											}
											else
											{
												if (lower.Equals("encoderequest"))
												{
													test.aft = true;
												}
												else
												{
													if (lower.Equals("encoderesponse"))
													{
														test.Q = true;
													}
													else
													{
														if (lower.StartsWith("statuscode="))
														{
															test.R = StringHelper.N(value, "statuscode=".Length).Trim();
														}
														else
														{
															if (lower.StartsWith("statusmessage="))
															{
																test.afq = StringHelper.N(value, "statusmessage=".Length).Trim();
															}
															else
															{
																if (lower.StartsWith("validateurl="))
																{
																	test.afr = StringHelper.N(value, "validateurl=".Length).Trim();
																}
																else
																{
																	if (lower.StartsWith("validatehttpmethod="))
																	{
																		test.t(StringHelper.N(value, "validatehttpmethod=".Length).Trim());
																	}
																	else
																	{
																		if (lower.Equals("firedisconnect"))
																		{
																			test.L = true;
																		}
																		else
																		{
																			if (lower.Equals("firetimeout"))
																			{
																				test.afv = true;
																				// This also changes the text used by later
																				// firedisconnect tests on this runner, since
																				// disconnectMessage is an instance field.
																				this.disconnectMessage = "Timeout";
																			}
																			else
																			{
																				if (lower.Equals("normalizenewlines"))
																				{
																					test.p = true;
																				}
																				else
																				{
																					if (lower.Equals("resetconnection"))
																					{
																						test.W = true;
																					}
																					else
																					{
																						if (lower.Equals("interrupted"))
																						{
																							test.F = true;
																						}
																						else
																						{
																							if (lower.Equals("incompleteresponse"))
																							{
																								test.h = true;
																							}
																							else
																							{
																								if (lower.StartsWith("skipheaders="))
																								{
																									// The four list directives use different separators:
																									// skipheaders uses commas, disallowedheaders uses
																									// semicolons, and skipurlparameters and
																									// skiprequestelements use "+".
																									test.afw = StringUtil2.ky(StringHelper.N(lower, "skipheaders=".Length), ",");
																								}
																								else
																								{
																									if (lower.StartsWith("disallowedheaders="))
																									{
																										test.afz = StringUtil2.ky(StringHelper.N(lower, "disallowedheaders=".Length), ";");
																									}
																									else
																									{
																										if (lower.StartsWith("skipurlparameters="))
																										{
																											test.afx = StringUtil2.ky(StringHelper.N(lower, "skipurlparameters=".Length), "+");
																										}
																										else
																										{
																											if (lower.StartsWith("skiprequestelements="))
																											{
																												test.afy = StringUtil2.ky(StringHelper.N(lower, "skiprequestelements=".Length), "+");
																											}
																											else
																											{
																												if (lower.StartsWith("streamresponse="))
																												{
																													// The stream file is resolved against the test
																													// file's own path, and the name keeps its case.
																													string[] paths = StringUtil2.S(this.testFileName);
																													test.y = StringUtil2.X(paths, StringHelper.N(value, "streamresponse=".Length));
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
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Compares the validateurl value from the test file with the context's Ne value.
		/// </summary>
		private void ValidateUrl(TestDirectives test)
		{
			OfflineTestRunner.CompareUrl(test, test.afr, this.context.Ne());
		}

		/// <summary>
		/// Takes an object so that it can be called with null; a null test gives no location suffix
		/// and no ignored parameters. ValidateRequest also uses it for url bodies by putting "URL?"
		/// in front of both sides.
		/// </summary>
		public static void CompareUrl(object incoming, string url, string command)
		{
			TestDirectives test = (TestDirectives) incoming;
			string location = (test == null) ? "" : (".\r\nLines: " + test.I + "-" + test.U);
			UrlMatcher matcher = new UrlMatcher();
			if (test != null)
			{
				matcher.WithIgnoredParameters(test.afx);
			}
			TextBuilder message = new TextBuilder();
			bool matches = matcher.AssertUrlMatches(url, command, message);
			if (!matches)
			{
				Assertion.GetInstance().Fail(message + location);
			}
		}

		/// <summary>
		/// Returns true on the first skip entry that UU matches against the value; an empty array
		/// never skips anything.
		/// </summary>
		private static bool IsSkipped(string[] skip, string value)
		{
			for (int i = 0; i < skip.Length; i++)
			{
				string skipVal = skip[i];
				if (StringUtil2.UU(value, skipVal, true))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Checks run only when the end index M is at least 1 and no larger than D's length. The
		/// loop covers M - afp + 1 lines but expects M - afp validated headers. For example, afp 6
		/// and M 8 read D[5] to D[7] and expect 2.
		/// </summary>
		private void ValidateRequestHeaders(TestDirectives test, DeadlineRecorder connection)
		{
			int expectedCount = 0;
			if (test.M > test.M - 1 && test.M - 1 > -1 && test.M <= test.D.Length)
			{
				FPS headers = this.context.Ag();
				int validated = 0;
				expectedCount = test.M - test.afp;
				TextBuilder unmatched = new TextBuilder();
				for (int i = test.afp - 1; i < test.M; i++)
				{
					// Each skipped header lowers expectedCount, and the loop stops once it reaches
					// 0, so lines after that point are neither written nor checked.
					if (expectedCount == 0)
					{
						break;
					}
					string line = test.D[i];
					// Lines starting with ":" are passed over, and a line without a colon is
					// accepted only when it contains "HTTP".
					if (!line.StartsWith(":"))
					{
						if (line.IndexOf(':') < 0)
						{
							if (!line.Contains("HTTP"))
							{
								Assertion.GetInstance().Fail("The request header (" + line + ") is not valid.");
							}
						}
						else
						{
							string name = StringHelper.Y(line, 0, line.IndexOf(":"));
							string value = StringHelper.N(line, line.IndexOf(":") + 1).Trim();
							// Every header in the range is written to the connection under a
							// lower-case name before any skip or comparison, so skipped headers
							// are still recorded.
							connection.WriteContentPair("HttpOfflineTestRequestHeaders:" + name.ToLower(), value);
							if (StringUtil2.uo(test.afw, name.ToLower()))
							{
								expectedCount--;
							}
							else
							{
								// Host, User-Agent and Content-Length are counted without
								// comparing values, and Accept-Encoding is counted only with the
								// value "gzip, deflate"; any other Accept-Encoding value goes on
								// to the later branches.
								if (StringUtil2.uQ(name, "Host") || StringUtil2.uQ(name, "User-Agent") || StringUtil2.uQ(name, "Content-Length"))
								{
									validated++;
								}
								else
								{
									if (StringUtil2.uQ(name, "Accept-Encoding") && StringUtil2.uQ(value, "gzip, deflate"))
									{
										validated++;
									}
									else
									{
										if (StringUtil2.uQ(name, "Cookie"))
										{
											bool found = false;
											Cursor cursor = this.context.AJ().I();
											while (cursor.xi())
											{
												if (StringUtil2.uQ((string)cursor.xC(), name))
												{
													found = true;
													break;
												}
											}
											// A Cookie line fails only when no context key matches
											// the name and the context's M().Y() is 0; it is
											// counted as validated either way.
											if (!found && this.context.M().Y() == 0)
											{
												Assertion.GetInstance().Fail("Cookie header is present in the test file but no cookies were found in the request.");
											}
											validated++;
										}
										else if (StringUtil2.uQ(name, "Accept"))
										{
											string acceptValue = "";
											Cursor cursor = headers.I();
											while (cursor.xi())
											{
												string key = (string)cursor.xC();
												if (StringUtil2.uQ(name, key))
												{
													acceptValue = (string)headers.S(key);
													break;
												}
											}
											if (!StringUtil2.uQ(acceptValue, value))
											{
												Assertion.GetInstance().Fail("Accept header value mismatch, expected: " + value + " but found: " + acceptValue);
											}
											validated++;
										}
										else
										{
											if (headers.ContainsKey(name))
											{
												string submittedValue = (string)headers.S(name);
												if (name.Equals("Authorization") && value.Contains("OAuth"))
												{
													value = this.NormalizeOAuth(value);
													submittedValue = this.NormalizeOAuth(submittedValue);
												}
												else
												{
													// For any name other than Authorization, a submitted
													// Authorization value that uQ matches this expected
													// value counts the header and moves to the next line
													// without the Equals comparison.
													if (StringUtil2.uQ((string)headers.S("Authorization"), value))
													{
														validated++;
														continue;
													}
												}
												if (!submittedValue.Equals(value))
												{
													Assertion.GetInstance().FailNotEqual("The request header (" + name + ") value does not match.", value, submittedValue);
												}
												else
												{
													validated++;
												}
											}
											else
											{
												// Headers absent from the submitted set are
												// collected only for the failure message; they do
												// not change either count.
												unmatched.Md(name).Md(" ");
											}
										}
									}
								}
							}
						}
					}
				}
				// For example, if expectedCount is 3 and only two headers validated, the names in
				// unmatched are reported together in one failure.
				if (validated < expectedCount)
				{
					Assertion.GetInstance().Fail("There were test file headers that did not validate against the submitted request: " + unmatched);
				}
				return;
			}
			// Without a valid header range, the disallowedheaders list is checked instead: any
			// listed name found among the submitted header names (each passed through Ct) fails
			// the test. Only when neither is given is the test itself reported as wrong.
			if (test.afz.Length > 0)
			{
				ResultList<string> disallowed = new ResultList<string>();
				Cursor cursor = this.context.Ag().I();
				HashSet<string> submittedNames = new HashSet<string>();
				while (cursor.xi())
				{
					submittedNames.Add(StringUtil2.Ct((string)cursor.xC()));
				}
				string[] disallowedHeaders = test.afz;
				foreach (string header in disallowedHeaders)
				{
					if (submittedNames.Contains(header))
					{
						disallowed.Add(header);
					}
				}
				if (disallowed.ra() > 0)
				{
					Assertion.GetInstance().Fail("Disallowed headers were present in the submitted request: " + StringUtil2.gj(disallowed, ";"));
					return;
				}
			}
			else
			{
				Assertion.GetInstance().Fail("There is a problem with the test. Please make sure the RequestHeaders are set properly.");
			}
		}

		/// <summary>
		/// With the range check passed, indexes I - 1 to g - 1 are joined. For example, I 6 and g 8
		/// join D[5], D[6] and D[7], each followed by "\r\n" unless the context's Af() is true,
		/// including after the last line.
		/// </summary>
		private string ReadRequestLines(TestDirectives test)
		{
			TextBuilder builder = new TextBuilder();
			if (test.g > test.I - 1 && test.I - 1 > -1 && test.g <= test.D.Length)
			{
				for (int i = test.I - 1; i < test.g; i++)
				{
					builder.Md(test.D[i]);
					if (!this.context.Af())
					{
						builder.Md("\r\n");
					}
				}
			}
			else
			{
				Assertion.GetInstance().Fail("There is a problem with the test. Please make sure the RequestLines are set properly.");
			}
			return builder.ToString();
		}

		/// <summary>
		/// The separator starts as ": ". A line beginning with ":" is not sent and switches the
		/// separator to ":" for every following line. For example, "Content-Type: text/xml" gives
		/// the name Content-Type and the value text/xml.
		/// </summary>
		private void WriteResponseHeaders(TestDirectives test, DeadlineRecorder connection)
		{
			string separator = ": ";
			if (test.b > test.A - 1 && test.A - 1 > -1 && test.b <= test.D.Length)
			{
				for (int i = test.A - 1; i < test.b; i++)
				{
					string line = test.D[i];
					if (line.StartsWith(":"))
					{
						separator = ":";
					}
					else
					{
						try
						{
							int index = line.IndexOf(separator);
							string name = StringHelper.Y(line, 0, index);
							string value = StringHelper.N(line, (index + separator.Length));
							connection.WriteContentPair("HttpOfflineTestResponseHeaders:" + name.ToLower(), value);
							// A Set-Cookie value is split at its first "=" into a cookie name and
							// the rest, and is also written as a record with null and false for
							// the remaining arguments.
							if (StringUtil2.uQ(name, "Set-Cookie"))
							{
								int equalsIndex = value.IndexOf("=");
								string cookieName = StringHelper.Y(value, 0, equalsIndex);
								connection.WriteContentRecord(cookieName, StringHelper.N(value, equalsIndex + 1), null, null, null, false);
							}
						}
						catch(System.Exception e)
						{
							Assertion.GetInstance().FailWithError(ExceptionConverter.WrapWithRecord(e, new EvdeFen.Sql.ErrorRecord.ErrorRecordBuilder().WithMessage("There is a problem with the test. Please make sure the ResponseHeaders are specified properly. " + StringUtil2.xq(e)).BuildRecord()));
						}
					}
				}
			}
			else
			{
				Assertion.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
			}
		}

		/// <summary>
		/// Works like ReadRequestLines over the U to s range, with the same trailing "\r\n" rule.
		/// </summary>
		private string ReadResponseLines(TestDirectives test)
		{
			TextBuilder builder = new TextBuilder();
			if (test.s > test.U - 1 && test.U - 1 > -1 && test.s <= test.D.Length)
			{
				for (int i = test.U - 1; i < test.s; i++)
				{
					builder.Md(test.D[i]);
					if (!this.context.Af())
					{
						builder.Md("\r\n");
					}
				}
			}
			else
			{
				Assertion.GetInstance().Fail("There is a problem with the test. Please make sure the ResponseLines are set properly.");
			}
			return builder.ToString();
		}

		/// <summary>
		/// Post data may be a string or a byte array; byte data is turned into text with xy for the
		/// structured types, while the text type rebuilds its own copy from the bytes.
		/// </summary>
		private void ValidateRequest(string requestsText, object postData, TestDirectives test)
		{
			if (postData == null)
			{
				Assertion.GetInstance().Fail("Component failed to submit postdata when postdata was expected.");
			}
			byte[] postBytes = (postData is byte[]) ? ((byte[])postData) : null;
			string submitted = (postData is string) ? ((string)postData) : StringUtil2.xy(postBytes);
			string type = test.i.ToLower();
			if (type.Equals("url"))
			{
				// With encoderequest set, the expected text goes through va before the "URL?"
				// prefix is added, so the two sides compare in the same form.
				OfflineTestRunner.CompareUrl(test, "URL?" + (test.aft ? StringUtil2.va(requestsText).Trim() : requestsText.Trim()), "URL?" + submitted.Trim());
				return;
			}
			if (type.Equals("xml"))
			{
				string location = " Lines: " + test.I + "-" + test.g + ".";
				// The submitted body is passed first and the file text second, which matches
				// CompareXml's parameter order even though its names read the other way.
				this.CompareXml(submitted, requestsText, test.d, test.afs, test.afy, location);
				return;
			}
			if (type.Equals("json"))
			{
				string location = " Lines: " + test.I + "-" + test.g + ".";
				this.CompareJson(submitted, requestsText, test.d, test.afs, test.afy, location);
				return;
			}
			if (type.Equals("ndjson") || type.Equals("ldjson") || type.Equals("jsonlines") || type.Equals("jsonl"))
			{
				string[] submittedLines = StringUtil2.Ue(submitted, true, "\n");
				string[] expectedLines = StringUtil2.Ue(requestsText, true, "\n");
				// Lines are paired by index, so any difference in line count fails before the
				// per-line JSON comparisons; each failure message carries the zero-based line
				// index.
				if (submittedLines.Length != expectedLines.Length)
				{
					Assertion.GetInstance().FailNotEqual("Unable to validate " + test.i + " request. The number of submitted lines does not match the number of lines in the file.", StringUtil2.CJ(submittedLines.Length), StringUtil2.CJ(expectedLines.Length));
				}
				for (int i = 0; i < submittedLines.Length; i++)
				{
					string location = " Lines: " + test.I + "-" + test.g + "; JSON line index: " + i + ".";
					this.CompareJson(submittedLines[i], expectedLines[i], test.d, test.afs, test.afy, location);
				}
				return;
			}
			if (type.Equals("text"))
			{
				string submittedText = null;
				// Under encoderequest, the submitted text is rebuilt with vq from bytes or vt from
				// the trimmed string. Otherwise the bytes are read with gD in the context's
				// encoding, falling back to the trimmed string when that result is empty.
				if (test.aft)
				{
					if (postBytes != null)
					{
						submittedText = StringUtil2.vq(postBytes);
					}
					else
					{
						submittedText = StringUtil2.vt(submitted.Trim());
					}
				}
				else
				{
					submittedText = StringUtil2.gD(postBytes, this.context.S());
					if (StringUtil2.CZ(submittedText) && submitted != null)
					{
						submittedText = submitted.Trim();
					}
				}
				string expectedText = requestsText;
				// The expected text is trimmed only when the context's Af() is false;
				// normalizenewlines turns "\r\n" into "\n" on both sides but trims only the
				// submitted side.
				if (!this.context.Af())
				{
					expectedText = expectedText.Trim();
				}
				if(test.p)
				{
					submittedText = submittedText.Replace("\r\n", "\n");
					expectedText = expectedText.Replace("\r\n", "\n");
					submittedText = submittedText.Trim();
				}
				// Case-sensitive mode uses ordinal Equals and the other mode uses uQ; the failure
				// shows the trimmed file text, not the normalised one.
				bool matches = (test.d && expectedText.Equals(submittedText)) || (!test.d && StringUtil2.uQ(expectedText, submittedText));
				if (!matches)
				{
					Assertion.GetInstance().FailNotEqual("The submitted request text does not match the expected request text. Lines: " + test.I + "-" + test.g + ".", requestsText.Trim(), submittedText);
					return;
				}
			}
			else
			{
				Assertion.GetInstance().Fail("Unable to validate a request of type " + test.i + ". Only XML, JSON, NDJSON, URL and TEXT are currently supported.");
			}
		}

		/// <summary>
		/// Both navigators start at "/[1]" with ResolveXPathOnSet off. A MismatchException becomes
		/// a FailNotEqual with its stored values, and a LogException becomes a plain failure;
		/// either way locationDetails is appended.
		/// </summary>
		public void CompareXml(string requestsText, string responseText, bool CaseSensitive, bool IgnoreOrder, string[] skipElements, string locationDetails)
		{
			XmlNavigator submitted = new XmlNavigator();
			XmlNavigator expected = new XmlNavigator();
			submitted.MI("ResolveXPathOnSet=false");
			expected.MI("ResolveXPathOnSet=false");
			submitted.Mb(requestsText);
			expected.Mb(responseText);
			submitted.Z("/[1]");
			expected.Z("/[1]");
			try
			{
				this.CompareXmlNode(submitted, expected, CaseSensitive, IgnoreOrder, skipElements);
			}
			catch(MismatchException e)
			{
				Assertion.GetInstance().FailNotEqual(e.D + locationDetails, e.M, e.I);
			}
			catch(LogException e)
			{
				Assertion.GetInstance().Fail(e.GetMessage() + locationDetails);
			}
		}

		/// <summary>
		/// Checks run in this order: element prefix, name, child count, attribute count,
		/// attributes, value, then children. Any difference throws at once. The navigators are
		/// moved by the recursion, and the caller's positions are restored after each child.
		/// </summary>
		private void CompareXmlNode(XmlNavigator submittedNode, XmlNavigator expectedNode, bool CaseSensitive, bool IgnoreOrder, string[] skipElements)
		{
			string hint = IgnoreOrder ? "" : " Try using IgnoreOrder property instead.\r\n";
			string name = expectedNode.b();
			string expectedPrefix = expectedNode.cu();
			string submittedPrefix = submittedNode.cu();
			if ((!CaseSensitive && !StringHelper.F(expectedPrefix, submittedPrefix)) || (CaseSensitive && !expectedPrefix.Equals(submittedPrefix)))
			{
				throw new MismatchException("The prefix of element '" + name + "' does not match." + hint, expectedPrefix, submittedPrefix);
			}
			string submittedName = submittedNode.b();
			if ((!CaseSensitive && !StringHelper.F(name, submittedName)) || (CaseSensitive && !name.Equals(submittedName)))
			{
				throw new MismatchException("Element name does not match. " + hint, name, submittedName);
			}
			int childCount = expectedNode.t();
			int submittedChildCount = submittedNode.t();
			if (childCount != submittedChildCount)
			{
				throw new MismatchException("The child count of the element '" + name + "' does not match." + hint, StringUtil2.CJ(childCount), StringUtil2.CJ(submittedChildCount));
			}
			int attributeCount = expectedNode.N();
			int submittedAttributeCount = submittedNode.N();
			if (attributeCount != submittedAttributeCount)
			{
				throw new MismatchException("The attribute count of the element '" + name + "' does not match." + hint, StringUtil2.CJ(attributeCount), StringUtil2.CJ(submittedAttributeCount));
			}
			for (int i = 0; i < attributeCount; i++)
			{
				string attributeName = expectedNode.J(i);
				string attributePrefix = expectedNode.X(i);
				string attributeValue = expectedNode.O(i);
				string matchedName = null;
				string matchedPrefix = null;
				string matchedValue = null;
				// The scan keeps the last submitted attribute whose name matches and stops at the
				// first one whose prefix also matches, so a prefix mismatch is still reported
				// against a name match.
				for (int j = 0; j < submittedAttributeCount; j++)
				{
					string candidateName = submittedNode.J(j);
					if (StringUtil2.uQ(attributeName, candidateName))
					{
						matchedName = candidateName;
						string candidatePrefix = submittedNode.X(j);
						if (StringUtil2.uQ(attributePrefix, candidatePrefix))
						{
							matchedPrefix = candidatePrefix;
							matchedValue = submittedNode.O(j);
							break;
						}
						matchedPrefix = candidatePrefix;
					}
				}
				if (matchedName == null)
				{
					throw new EncodingException(StringUtil2.gB("Element attribute not found. Expected element '{0}' to have attribute '{1}' but no matching attribute was found.", new string[]
					{
						name,
						attributeName
					}));
				}
				if (CaseSensitive && !attributeName.Equals(matchedName))
				{
					throw new MismatchException("The attribute of the element '" + name + "' does not match.", attributeName, matchedName);
				}
				if ((CaseSensitive && !attributePrefix.Equals(matchedPrefix)) || (!CaseSensitive && !StringUtil2.uQ(attributePrefix, matchedPrefix)))
				{
					throw new MismatchException("The prefix '" + attributeName + "' of the attribute in the element '" + name + "' does not match.", attributePrefix, matchedPrefix);
				}
				// Attribute values always use ordinal Equals, even when CaseSensitive is false.
				if (!attributeValue.Equals(matchedValue))
				{
					throw new MismatchException("The value of the attribute '" + attributeName + "' in the element '" + name + "' does not match.", attributeValue, matchedValue);
				}
			}
			string expectedValue = expectedNode.ck();
			string submittedValue = submittedNode.ck();
			// An expected value of "*" accepts any submitted value, and element names on the skip
			// list are not value-checked, though their children still are.
			if (!OfflineTestRunner.IsSkipped(skipElements, name) && !expectedValue.Equals("*") && !expectedValue.Equals(submittedValue))
			{
				throw new MismatchException("The value of the element '" + name + "' does not match." + hint, expectedValue, submittedValue);
			}
			HashSet<object> handled = new HashSet<object>();
			for (int i = 0; i < childCount; i++)
			{
				// The parent paths are read again on every pass because the previous child's
				// recursion left the navigators on that child until the restore at the end of the
				// loop.
				string expectedParent = expectedNode.Y();
				string submittedParent = submittedNode.Y();
				if (IgnoreOrder)
				{
					string childName = expectedNode.H(i);
					string childPrefix = expectedNode.W(i);
					// The child's prefix is removed from its name, so the path by name finds a
					// child whatever prefix it carries.
					if (!childPrefix.Equals(""))
					{
						childName = childName.Replace(childPrefix + ":", "");
					}
					string expectedPath = expectedParent + "/" + childName;
					string submittedPath = submittedParent + "/" + childName;
					if (!submittedNode.MA(submittedPath))
					{
						throw new EncodingException(StringUtil2.gB("Element XPath not found. Expected element '{0}' to have parent '{1}' but no matching XPath was found.", new string[]
						{
							childName,
							expectedNode.V()
						}));
					}
					if (handled.Contains(childName))
					{
						continue;
					}
					// A second child with the same name marks a repeated group, which is handled
					// once through the handled set; a single child is compared directly by path.
					if (expectedNode.MA(expectedPath + "[2]"))
					{
						handled.Add(childName);
						int expectedSize = childCount;
						int submittedSize = submittedChildCount;
						// The same-named children are counted on both sides over childCount
						// indexes, which the earlier child-count check made equal for both nodes.
						for (int j = 0; j < childCount; j++)
						{
							if (!StringUtil2.uQ(expectedNode.H(j).Replace(childPrefix + ":", ""), childName))
							{
								expectedSize--;
							}
							if (!StringUtil2.uQ(submittedNode.H(j).Replace(childPrefix + ":", ""), childName))
							{
								submittedSize--;
							}
						}
						if (expectedSize != submittedSize)
						{
							throw new MismatchException("The size of the array '" + childName + "' does not match.", StringUtil2.CJ(expectedSize), StringUtil2.CJ(submittedSize));
						}
						HashSet<int> matched = new HashSet<int>();
						// Matching is greedy: each expected item takes the first unclaimed
						// submitted item that compares equal. For example, expected A,B against
						// submitted B,A: A fails with index 1 and claims index 2, then B claims
						// index 1.
						for (int j = 1; j <= expectedSize; j++)
						{
							string newExpectedXPath = expectedPath + "[" + j + "]";
							Exception failure = null;
							for (int k = 1; k <= expectedSize; k++)
							{
								if (!matched.Contains(k))
								{
									string newSubmittedXPath = submittedPath + "[" + k + "]";
									try
									{
										expectedNode.Z(newExpectedXPath);
										submittedNode.Z(newSubmittedXPath);
										this.CompareXmlNode(submittedNode, expectedNode, CaseSensitive, true, skipElements);
										failure = null;
										matched.Add(k);
										break;
									}
									catch(LogException ex2)
									{
										failure = ex2;
									}
									catch(MismatchException ex3)
									{
										failure = ex3;
									}
								}
							}
							// When no submitted item matches, the expected navigator is moved back
							// to the failing item so that the message names it.
							if (failure != null)
							{
								expectedNode.Z(newExpectedXPath);
								throw new EncodingException(StringUtil2.gB("Array elements do not match. Expected array element '{0}' to have element '{1}', but no equal element was found.", new string[]
								{
									expectedNode.V(),
									expectedNode.cc()
								}));
							}
						}
					}
					else
					{
						expectedNode.Z(expectedPath);
						submittedNode.Z(submittedPath);
						this.CompareXmlNode(submittedNode, expectedNode, CaseSensitive, true, skipElements);
					}
				}
				else
				{
					// Without IgnoreOrder, children are paired strictly by position, "/[1]",
					// "/[2]" and so on under each parent.
					expectedNode.Z(expectedParent + "/[" + (i + 1) + "]");
					submittedNode.Z(submittedParent + "/[" + (i + 1) + "]");
					this.CompareXmlNode(submittedNode, expectedNode, CaseSensitive, false, skipElements);
				}
				submittedNode.Z(submittedParent);
				expectedNode.Z(expectedParent);
			}
		}

		/// <summary>
		/// Loads both JSON texts, starts at "/" and reports failures the same way CompareXml does;
		/// the first argument is the submitted body and the second the expected text.
		/// </summary>
		public void CompareJson(string requestBody, string responseText, bool CaseSensitive, bool IgnoreOrder, string[] skipElements, string locationDetails)
		{
			JsonNavigator submitted = new JsonNavigator();
			JsonNavigator expected = new JsonNavigator();
			submitted.c(requestBody);
			expected.c(responseText);
			submitted.bW("/");
			expected.bW("/");
			try
			{
				this.CompareJsonNode(submitted, expected, CaseSensitive, IgnoreOrder, skipElements);
			}
			catch(MismatchException e)
			{
				Assertion.GetInstance().FailNotEqual(e.D + locationDetails, e.M, e.I);
			}
			catch(LogException e)
			{
				Assertion.GetInstance().Fail(e.GetMessage() + locationDetails);
			}
		}

		private void CompareJsonNode(JsonNavigator submittedMatch, JsonNavigator expectedMatch, bool CaseSensitive, bool IgnoreOrder, string[] skipElements)
		{
			string hint = IgnoreOrder ? "" : " Try using IgnoreOrder property instead.\r\n";
			string name = expectedMatch.m();
			string submittedName = submittedMatch.m();
			if ((!CaseSensitive && !StringHelper.F(name, submittedName)) || (CaseSensitive && !name.Equals(submittedName)))
			{
				throw new MismatchException("Element name does not match." + hint, name, submittedName);
			}
			int childCount = expectedMatch.w();
			int submittedChildCount = submittedMatch.w();
			if (childCount != submittedChildCount)
			{
				throw new MismatchException("The child count of the '" + name + "' element does not match." + hint, StringUtil2.CS(childCount), StringUtil2.CS(submittedChildCount));
			}
			string expectedValue = expectedMatch.B();
			string submittedValue = submittedMatch.B();
			// Unlike the XML walk, there is no "*" wildcard here; only the skip list lets a value
			// differ.
			if (!OfflineTestRunner.IsSkipped(skipElements, name) && !expectedValue.Equals(submittedValue))
			{
				throw new MismatchException("The value of the element '" + name + "' does not match." + hint, expectedValue, submittedValue);
			}
			string expectedPath = expectedMatch.D();
			string submittedPath = submittedMatch.D();
			// An X() of 1 compares child items by index under "/[i]". Any value other than 0 or 1
			// ends the walk after the value check, and 0 walks named children.
			if (expectedMatch.X() == 1)
			{
				HashSet<int> matched = new HashSet<int>();
				for (int i = 1; i <= childCount; i++)
				{
					string itemPath = expectedPath + "/[" + i + "]";
					if (!IgnoreOrder)
					{
						// In ordered mode both navigators are moved to the same item path, built
						// from the expected node's path.
						expectedMatch.bW(itemPath);
						submittedMatch.bW(itemPath);
						this.CompareJsonNode(submittedMatch, expectedMatch, CaseSensitive, IgnoreOrder, skipElements);
					}
					else
					{
						Exception failure = null;
						// In ignore-order mode each expected item takes the first unclaimed
						// submitted item that compares equal, the same greedy rule as the XML
						// array matching.
						for (int j = 1; j <= submittedChildCount; j++)
						{
							if (!matched.Contains(j))
							{
								expectedMatch.bW(itemPath);
								string newSubmittedXPath = submittedPath + "/[" + j + "]";
								submittedMatch.bW(newSubmittedXPath);
								try
								{
									this.CompareJsonNode(submittedMatch, expectedMatch, CaseSensitive, true, skipElements);
									failure = null;
									matched.Add(j);
									break;
								}
								catch(LogException ex2)
								{
									failure = ex2;
								}
								catch(MismatchException ex3)
								{
									failure = ex3;
								}
							}
						}
						if (failure != null)
						{
							expectedMatch.bW(itemPath);
							throw new EncodingException(StringUtil2.gB("Array elements do not match. Expected array element '{0}' to have element '{1}', but no equal element was found.", new string[]
							{
								expectedMatch.U(),
								expectedMatch.R()
							}));
						}
					}
					submittedMatch.bW(submittedPath);
					expectedMatch.bW(expectedPath);
				}
				return;
			}
			if (expectedMatch.X() != 0)
			{
				return;
			}
			for (int k = 0; k < childCount; k++)
			{
				string childName = expectedMatch.A(k);
				string expectedChildPath = expectedPath + "/[" + (k + 1) + "]";
				expectedMatch.bW(expectedChildPath);
				string submittedChildName = submittedMatch.A(k);
				string submittedChildPath = submittedPath + "/[" + (k + 1) + "]";
				// Children are paired by position unless IgnoreOrder is set and the names differ;
				// then the first submitted child with exactly the same name is used, even when
				// CaseSensitive is false.
				if (IgnoreOrder && !submittedChildName.Equals(childName))
				{
					submittedChildPath = null;
					for (int l = 0; l < submittedChildCount; l++)
					{
						if (submittedMatch.A(l).Equals(childName))
						{
							submittedChildPath = submittedPath + "/[" + (l + 1) + "]";
							break;
						}
					}
					if (submittedChildPath == null)
					{
						throw new EncodingException(StringUtil2.gB("Element XPath not found. Expected element '{0}' to have parent '{1}' but no matching XPath was found.", new string[]
						{
							childName,
							expectedMatch.U()
						}));
					}
				}
				submittedMatch.bW(submittedChildPath);
				this.CompareJsonNode(submittedMatch, expectedMatch, CaseSensitive, IgnoreOrder, skipElements);
				submittedMatch.bW(submittedPath);
				expectedMatch.bW(expectedPath);
			}
		}

		/// <summary>
		/// The expected and submitted Authorization values both pass through the same three Ui
		/// calls with fixed placeholder text before ValidateRequestHeaders compares them. The
		/// timestamp pattern allows only digits between the quotes, while the nonce and signature
		/// patterns take any characters up to the next quote.
		/// </summary>
		private string NormalizeOAuth(string header)
		{
			string str = "oauth_timestamp=\"TIMESTAMP\"";
			string str3 = "oauth_nonce=\"NONCE\"";
			string str4 = "oauth_signature=\"CONSTANT_SIGNATURE\"";
			header = StringUtil2.Ui(header, "oauth_timestamp=\"\\d*?\"", str);
			header = StringUtil2.Ui(header, "oauth_nonce=\".*?\"", str3);
			return StringUtil2.Ui(header, "oauth_signature=\".*?\"", str4);
		}

		/// <summary>
		/// A null byte array still goes through CopyContent with no source, so the content count is
		/// written and the repeater handling in its finally block still runs.
		/// </summary>
		private void WriteContent(DeadlineRecorder connection, byte[] b, StreamAdapter stream, int num, int num2)
		{
			if (b == null)
			{
				this.CopyContent(connection, null, stream, num, num2);
				return;
			}
			ByteArraySource source = new ByteArraySource(b);
			this.CopyContent(connection, source, stream, num, num2);
		}

		/// <summary>
		/// Reads the source in chunks of num2 bytes, or 102400 bytes when num2 is below 1, until
		/// ReadInto returns -1. Each chunk goes to the repeater when one is given and to the
		/// connection otherwise, and WriteContentCount(num) follows once reading ends without an
		/// exception.
		/// </summary>
		private void CopyContent(DeadlineRecorder connection, StreamAdapter stream, StreamAdapter repeater, int num, int num2)
		{
			try
			{
				if (stream != null)
				{
					if (num2 < 1)
					{
						num2 = 102400;
					}
					byte[] buffer = new byte[num2];
					int read;
					while ((read = stream.ReadInto(buffer)) != -1)
					{
						if (repeater != null)
						{
							repeater.WriteBlock(buffer, 0, read);
						}
						else
						{
							// A short read is copied into an array of exactly that size because
							// the connection receives the whole array. For example, 300 bytes read
							// into a 102400-byte buffer become a 300-byte chunk.
							byte[] chunk = buffer;
							if (read < buffer.Length)
							{
								chunk = new byte[read];
								ArrayCopier.Y(buffer, 0, chunk, 0, read);
							}
							connection.WriteContentChunk(num, (long)read, 10, chunk);
						}
					}
				}
				connection.WriteContentCount(num);
			}
			finally
			{
				// The source is always closed. The repeater is closed unless UD finds
				// "CloseStreamAfterTransfer=False" in the context's options; a null or empty
				// option list always closes it.
				if (stream != null)
				{
					stream.CloseStream();
				}
				if (repeater != null)
				{
					IList<string> options = this.context.O();
					if (options == null || options.Count == 0 || !StringUtil2.UD(options, "CloseStreamAfterTransfer=False", true))
					{
						repeater.CloseStream();
					}
				}
			}
		}
	}
}
