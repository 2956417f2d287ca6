/*
 * Sends one HTTP request for the component, or replays a canned exchange, and keeps the response
 * for later reads. Dc either hands off to T, which serves the request from a test file, or
 * configures a Bj client from the component's settings (authentication, proxy, firewall, cookies,
 * headers, method and body), sends it, and stores the response bytes in cjd, the decoded text in G
 * and the lowercased headers in cjf. The instance is also the BC listener given to Bj: each event
 * is first forwarded to an optional listener, then used to record the status line, cookies and
 * written headers that AD, AJ, Ao and AK report afterwards. Multipart bodies share one boundary in
 * base.x and cjh, created on first need by CreateBoundary; hR appends file parts to e before an
 * upload request is sent.
 */
using System;
using System.IO;

using Hex = soltabex.HTX;
using Hiu = soltabex.HTY;

using HeB = soltabex.HTB;

using Hwy = soltabex.HWY;

namespace soltabex {
  internal class HNR : HNe, BC {

		/// <summary>
		/// Returned by S and sent as the UserAgent setting in Dc.
		/// </summary>
		protected internal string b = "EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip";
		/// <summary>
		/// Holds the data from the most recent five-argument Q event.
		/// </summary>
		private byte[] uploadData = null;
		/// <summary>
		/// Collects every header text reported through hZ, in arrival order.
		/// </summary>
		private HTG writtenHeaders = new HTG();

		/// <summary>
		/// The status fields are filled by the u, ec and eF events and read back by AD, AJ and Ao;
		/// before any event they hold empty text and 0.
		/// </summary>
		private string statusText = "";
		private int statusCode = 0;
		/// <summary>
		/// Stays "1.1" until the u event reports the server's version.
		/// </summary>
		private string httpVersion = "1.1";

		/// <summary>
		/// Optional receiver of every forwarded event; while null, events only update this
		/// instance's state.
		/// </summary>
		private BC listener = null;

		/// <summary>
		/// Static, so it is shared by every instance: counts how many chained test-file entries
		/// have been served, so that successive T calls move one step further along a nextData
		/// chain.
		/// </summary>
		private static int testIteration = 0;

	public HNR() {
	}
	
	
		private void CreateBoundary() {
			// The current tick count makes each boundary differ from the previous one; cjh keeps
			// the encoded "--" plus boundary delimiter that the multipart builders copy between
			// parts.
			base.x = "####MelmeTro.IHttpService."+System.Convert.ToString(System.DateTime.Now.Ticks)+".MelmeTro.IHttpService####";
			cjh = Hiu.yK("--" + base.x, rr);
    }

		/// <summary>
		/// The test file holds pipe-separated option lines, with 1-based line ranges for the
		/// expected request, the response headers and the response body, plus checks on URL, method
		/// and validation mode. The submitted body s is compared with the expected request as XML,
		/// JSON or text, any mismatch throws HiC, and the response range becomes G and cjd.
		/// </summary>
		public void T() {

			string testText = Hiu.l(base.Q.MZ("__httptestfile"));
			string delimiter = "\r\n"; //file delim

			// The empty branch keeps CRLF. LF-only files use "\n", and text with no line break at
			// all gets an empty delimiter, which skips the option parsing below so every range
			// stays at -1.
			if (testText.IndexOf("\r\n") > -1) {
      }
			else if (testText.IndexOf("\n") > -1) {
				delimiter = "\n";
      }
			else
				delimiter = "";

      string validationType = "xml"; // validation type

			int headerStart = -1;
			int headerEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			bool caseSensitive = true;

			string[] lines = Hiu.yQ(testText, delimiter); //split file by newlines

			if (delimiter.Length > 0) {

				int line = 0; //working line
				int iteration = 0;

				// Starts at index 0. An entry with nextData=N points to another entry on 1-based
				// line N. The loop follows the chain until it reaches entry number testIteration,
				// then advances testIteration. Example: with testIteration 1 and the first line
				// holding nextData=4, the loop moves to index 3; if that line also has nextData,
				// its options are used and testIteration becomes 2. Options read from earlier
				// entries of the chain stay in effect unless a later entry sets them again.
				while (true) { //iterate through the file until the current request is found

					if (line >= lines.Length) {
						throw new HiC("The working line: " + line + " is greater than file lines.");
					}

					int nextData = -1;
					// Each option is trimmed, and its keyword is matched case-insensitively; the
					// text after the keyword keeps its case.
					string[] options = Hiu.yL(lines[line], '|'); //split request along pipes for configuration/validation

					for (int k = 0; k < options.Length; k++) { //iterate configuration

						options[k] = options[k].Trim();
						if (options[k].ToLower().StartsWith("requestlines=")) { //message request lines
							options[k] = options[k].Substring(13);
							// A range is written "start,end", for example RequestLines=3,5. When
							// the comma is missing or comes first, the range keeps -1.
							if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length) {
								requestStart = Hiu.qX(options[k].Substring(0, options[k].IndexOf(",")));
								requestEnd = Hiu.qX(options[k].Substring(options[k].IndexOf(",") + 1));
							}
						}
						else if (options[k].ToLower().StartsWith("responselines=")) { //expected response lines
							options[k] = options[k].Substring(14);
							if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length) {
								responseStart = Hiu.qX(options[k].Substring(0, options[k].IndexOf(",")));
								responseEnd = Hiu.qX(options[k].Substring(options[k].IndexOf(",") + 1));
							}
						}
						else if (options[k].ToLower().StartsWith("responseheaders=")) { // expected response headers
							options[k] = options[k].Substring(16);
							if (options[k].IndexOf(",") > 0 && options[k].IndexOf(",") < options[k].Length) {
								headerStart = Hiu.qX(options[k].Substring(0, options[k].IndexOf(",")));
								headerEnd = Hiu.qX(options[k].Substring(options[k].IndexOf(",") + 1));
							}
						}
						else if (options[k].ToLower().StartsWith("validaterequest=")) { // validateRequest
							validationType = options[k].Substring(16);
						}
						else if (options[k].ToLower().Equals("caseinsensitive")) { // caseinsensitive
							caseSensitive = false;
						}
						else if (options[k].ToLower().StartsWith("nextdata=")) { // iterate in this test
							nextData = Hiu.qX(options[k].Substring(9));
						}
						else if (options[k].ToLower().StartsWith("validateurl=")) {
							// The expected URL must equal base.u exactly, character for character.
							string expectedUrl = options[k].Substring(12);
							if (!expectedUrl.Equals(base.u)) {
								throw new HiC("The submitted url does not match the expected url.\r\nSubmitted " + base.u + ".\r\nExpected " + expectedUrl);
							}
						}
						else if (options[k].ToLower().StartsWith("validatehttpmethod=")) { // validate http method
							string expectedMethod = options[k].Substring(19);
							if (!Hex.W(expectedMethod, I)) {
								throw new HiC("The submitted method does not match the expected method. Submitted " + I + ". Expected " + expectedMethod + ".");
							}
						}
					}

					if (nextData != -1) { // if there is another request/response on the same line, go there unless this is the current iteration
				    			if (iteration == testIteration) {
										testIteration++;
										break;
                }
								iteration++;
								line = nextData-1;
            }
            else {
							break; //finished with this line
            }

          }
			}

				String requestText = "";
				String responseText = "";
				bool validateRequest = false;

				// BUILD STRING OF REQUEST LINES
				if (!(requestEnd <= -1 && requestStart <= -1)) {
					validateRequest = true;
					if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length) {
						for (int k = requestStart - 1; k < requestEnd; k++) { //adds to request string
							requestText = requestText + lines[k] + "\r\n";
						}
					}
					else {
						throw new HiC("There is a problem with the test. Please make sure the RequestLines are set properly.");
                	}
				}

				// BUILD HEADERS TO RETURN 
				if (!(headerEnd <= -1 && headerStart <= -1)) {
					if (headerEnd > headerStart - 1 && headerStart - 1 > -1 && headerEnd <= lines.Length) {
						for (int k = headerStart - 1; k < headerEnd; k++) { //builds expected header collection
							string headerLine = lines[k];
              try {
								// Each header line is split at its first ": ", and the name is
								// lowercased the same way Dc stores real response headers, so AK's
								// "content-type" lookup works for both. Any exception while
								// splitting is reported as badly specified ResponseHeaders.
								string headerName = Hex.C(headerLine, 0, headerLine.IndexOf(": "));
								string headerValue = Hex.X(headerLine, headerLine.IndexOf(": ")+2);
								cjf.O(headerName.ToLower(), headerValue);
              }
              catch (System.Exception) {
								throw new HiC("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
              }
            }
          }
					else {
						throw new HiC("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                	}
				}

				// BUILD STRING OF RESPONSE LINES
				if (!(responseEnd <= -1 && responseStart <= -1)) {
					if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length) {
						for (int k = responseStart - 1; k < responseEnd; k++) { //adds to response string
							responseText = responseText + lines[k] + "\r\n";
						}
					}
					else {
						throw new HiC("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                	}
				}

				//request validation
				if (validateRequest) {
					if (Hiu.qP(s)) {
						throw new HiC("Component failed to submit postdata when postdata was expected.");
          }
					if (validationType.ToLower().Equals("xml")) {
						BF actual = new BF();
						BF expected = new BF();

						// Both documents are loaded the same way and positioned on "/[1]" so that
						// the recursive comparison starts on corresponding root nodes.
						actual.z("ResolveXPathOnSet=false");
						expected.z("ResolveXPathOnSet=false");
						actual.Ys(s);
						expected.Ys(requestText);
						actual.j("/[1]");
						expected.j("/[1]");

						CompareXml(actual, expected, caseSensitive);
					}
					else if (validationType.ToLower().Equals("json")) {
						BG actual = new BG();
						BG expected = new BG();

						actual.xV(s);
						expected.xV(requestText);
						actual.xe("/");
						expected.xe("/");

						CompareJson(actual, expected, caseSensitive);
          }
					else if (validationType.ToLower().Equals("text")) {
						// Text mode ignores the caseinsensitive option; only the surrounding
						// whitespace is trimmed before the exact comparison.
						if (!requestText.Trim().Equals(s.Trim())) {
							throw new HiC("The submitted request text does not match the expected request text.");
                		}
          }
          else
						throw new HiC("Unable to validate a request of type " + validationType + ". Only XML, JSON, and TEXT are currently supported.");
		  }

				// setup response
				G = responseText;
				// The whole response range becomes both the text G and the bytes cjd, so AQ, Aw
				// and AP read it as if it had arrived from a server.
				cjd = Hiu.mc(responseText);

				// sets up output
				if (listener != null) {
					// The response bytes are replayed to the listener in chunks of at most 1024.
					// Example: 2500 bytes give chunks 0–1024, 1024–2048 and 2048–2500, the last
					// one 452 bytes long.
					int start = 0, end = 0;
					while (end < cjd.Length) {
						start = end;
						end += end + 1024 < cjd.Length ? 1024 : cjd.Length - end;

						byte[] chunk = new byte[end - start];

						for (int pos = 0; pos < chunk.Length; pos++) {
							chunk[pos] = cjd[start + pos];
						}

						listener.Q(1, end - start, 10, chunk);
					}
				}
    }

		//compares names, prefixes, attributes and values, then the children recursively
		private void CompareXml(BF actual, BF expected, bool caseSensitive) {

			// Both objects must sit on corresponding nodes. caseSensitive applies to element
			// names, prefixes, attribute names and attribute prefixes, while element values always
			// need an exact match unless the expected value is "*".
			if (!caseSensitive && !expected.m().ToLower().Equals(actual.m().ToLower()) || caseSensitive && !expected.m().Equals(actual.m()))
				throw new HiC("Element names do not match. Expected " + expected.m() + " but found " + actual.m());

			if (!caseSensitive && !expected.p().ToLower().Equals(actual.p().ToLower()) || caseSensitive && !expected.p().Equals(actual.p()))
				throw new HiC("Prefixes do not match. For element " + expected.m() + " expected prefix " + expected.p() + " but found " + actual.p());

			// Counts are compared before any content, so the child loop below never navigates to a
			// child index that is missing on one side.
			if (expected.g() != actual.g()) {
				throw new HiC("Children count does not match for element " + expected.m() + ".");
			}

			if (expected.U() != actual.U()) {
				throw new HiC("Attribute count does not match for element " + expected.m() + ".");
			}
			
			for (int k = 0; k < expected.U(); k++) {
				if (!(caseSensitive && expected.k(k).Equals(actual.k(k)) || !caseSensitive && expected.k(k).ToLower().Equals(actual.k(k).ToLower())))
					throw new HiC("Attributes do not match for element " + expected.m() + ". Expected attribute named " + expected.k(k) + " but instead found " + actual.k(k) + ".");

				if (!(caseSensitive && expected.d(k).Equals(actual.d(k)) || !caseSensitive && expected.d(k).ToLower().Equals(actual.d(k).ToLower())))
					throw new HiC("Attribute prefixes do not match for element " + expected.m() + " attribute " + expected.k(k) + ". Expected prefix " + expected.d(k) + " but instead found " + actual.d(k) + ".");

				if(!expected.m(k).Equals(actual.m(k))) //attribute values are always compared case sensitively
					throw new HiC("Attribute values do not match for element " + expected.m() + " attribute " + expected.k(k) + ". Expected value " + expected.m(k) + " but instead found " + actual.m(k) + ".");
      }

			if (expected.I() != "*" && !(expected.I().Equals(actual.I()))) //"*" matches any value
				throw new HiC("Element values do not match. Expected element " + expected.m() + " to have value " + expected.I() + ", but instead found " + actual.I() + ".");

			//check children recursively
			for (int k = 0; k < expected.g(); k++) {
				// Each child is reached by appending "/[k]" (1-based) to the current path on both
				// sides; restoring the saved path afterwards lets the next sibling be addressed
				// from the parent again.
				string path = expected.N();
				expected.j(path + "/[" + (k + 1) + "]");
				actual.j(path + "/[" + (k + 1) + "]");
				CompareXml(actual, expected, caseSensitive);
				expected.j(path);
				actual.j(path);
      }

    }

		private void CompareJson(BG actual, BG expected, bool caseSensitive) {

			// Unlike CompareXml, there is no "*" wildcard and no prefix or attribute check; the
			// value must match exactly, then children are visited with the same path
			// save-and-restore.
			if (!caseSensitive && !expected.m().ToLower().Equals(actual.m().ToLower()) || caseSensitive && !expected.m().Equals(actual.m()))
				throw new HiC("Element names do not match. Expected " + expected.m() + " but found " + actual.m());

			if (expected.Y() != actual.Y()) {
				throw new HiC("Children count does not match for element " + expected.m() + ".");
			}
			else if (!expected.d().Equals(actual.d()))
				throw new HiC("Element values do not match. Expected element " + expected.m() + " to have value " + expected.d() + ", but instead found " + actual.d() + ".");

			//check children recursively
			for (int k = 0; k < expected.Y(); k++) {
				string path = expected.T();
				expected.xe(path + "/[" + (k + 1) + "]");
				actual.xe(path + "/[" + (k + 1) + "]");
				CompareJson(actual, expected, caseSensitive);
				expected.xe(path);
				actual.xe(path);
      }
		}


		/// <summary>
		/// With a test file configured, this hands off to T and sends nothing. Otherwise it builds
		/// a Bj with this instance as its listener, applies the settings, builds the body for the
		/// method, sends the request and collects the results. The finally block logs when rL is
		/// set and disposes the client once the send has been attempted.
		/// </summary>
		protected internal override void Dc() {
			if (!Hiu.qP(base.Q.MZ("__httptestfile"))) {
				T();
				return;
			}
			Bj http = new Bj(this);

			http.lr("OutBufferSize=0x10100");
			http.lr("InBufferSize=0x10100");
			http.lr("SynchronizeEvents=false");
			http.lr("SSLIncludeCertChain=True");

			// UsePlatformHTTP is read from the settings with false as its default.
			bool usePlatformHttp = Hiu.C(base.Q.MZ("UsePlatformHTTP"), false);
			if (usePlatformHttp) {
				http.lr("UsePlatformHTTPClient=true");
      }
			if (cjl) {
				http.lr("UseManagedSecurityAPI=true");
      }
			http.l(true);

			http.lr("UserAgent=" + S());

			if (!Hiu.qP(ru)) {
				http.lr("RecordToFile=\"" + ru + "\"");
      }
			if (!Hiu.qP(rC)) {
				http.lr("Authorization=\"" + rC + "\"");
			}
			// Each entry of A is passed through unchanged as one extra setting string.
			if (A != null && A.Length > 0) {
				for (int i = 0; i < A.Length; i++) {
					http.lr(A[i]);
        }
      }
			// Clears the previous response text and creates fresh cookie and header tables, so
			// values from an earlier request don't carry over.
			G = null;

			cje = new HTz();
			cjf = new HTz();

			// Set general settings
			http.lg(base.u);

			// Maps the scheme name to a code: basic 0, digest 1, none 3, ntlm 4, negotiate 5. Any
			// other name leaves http.m uncalled.
			if (!Hiu.qP(base.a)) {
				if (Hex.W(base.a, "basic")) {
					http.m(0);
				}
				else if (Hex.W(base.a, "digest")) {
					http.m(1);
				}
				else if (Hex.W(base.a, "none")) {
					http.m(3);
				} else if (Hex.W(base.a, "ntlm")) {
					http.m(4);
				} else if (Hex.W(base.a, "negotiate")) {
					http.m(5);
        }
			}

			if (!Hiu.qP(t)) {
				http.lr("KerberosSPN=\"" + t + "\"");
			}
			
			//If post and querystring, convert postdata to query and change method

			if (Hex.W(I, "post") && (!Hiu.qP(Z) && Hex.W(Z, "querystring"))) {
				//convert query
				I = "get";
				http.lg(base.u + "?" + S(cjg));
			}

			http.lr("HTTPVersion=" + n);

			//URL Tunnel
			if (rE != null) {
				Stream tunnel = null;
				try {
					// A failure opening the tunnel stream is rethrown as HiC carrying only the
					// original message.
					tunnel = Hiu.j(base.Q, rE);
				}
				catch (System.Exception ex) {
					throw new HiC(ex.Message);
        }
				http.ln(tunnel);
            }

			if (base.c) {
				http.U(1);

            } else {
				http.U(0);
			}

			// Every stored cookie name is passed on with its value cast to string.
			if (cjc != null && (cjc.v() > 0)) {
				HTF cookies = cjc.H(); //cookie
				while (cookies.MP()) {
					string name = (string)cookies.MQ();
					http.g(name, (string)cjc.f(name));
				}
			}


			if (base.b != null && (base.b.v() > 0)) {
        // Each pair is written as "name: value" plus CRLF, with an empty value written as two
        // double quotes; the final two characters are cut off before the block is handed over.
        HeB headers = new HeB();
				HTF names = base.b.H();
				while (names.MP()) {
					string name = (string)names.MQ();
					string value = (string)base.b.f(name);
					headers.AL(name);
					headers.AL(": ");
					if (Hiu.qP(value)) {
						headers.AL("\"\"");
                    }
                    else {
						headers.AL(value);
                    }
					headers.AL("\r\n");
                }
				http.S(headers.ToString().Substring(0, headers.I() - 2));
            }

			if (!Hiu.qP(m)) {
				http.W(m);
			}

			http.lE(X);

			if (!Hiu.qP(rh)) {
				http.lm(rh);
			}
			if (!Hiu.qP(r)) {
				http.lP(r);
			}
			if (!Hiu.qP(ciz)) {
				http.q(ciz);
            }

			// When C is "true", the proxy block below is skipped entirely, even when a proxy host
			// is set.
			if (C.Equals("true")) {
				http.lr("RaiseProxyReadErrors=false");
				http.z(true);
            }

			// Set proxy settings (if any)
			if (!Hiu.qP(base.v) && !C.Equals("true")) {
				// The proxy scheme uses the same codes as the request scheme, plus proprietary as
				// 2.
				http.E(base.v, cja);
				string proxyAuthScheme = Ds();
				if (!Hiu.qP(proxyAuthScheme)) {
					if (Hex.W(proxyAuthScheme, "basic")) {
						http.Y(0);
					}
					else if (Hex.W(proxyAuthScheme, "digest")) {
						http.Y(1);
					}
					else if (Hex.W(proxyAuthScheme, "proprietary")) {
						http.Y(2);
					}
					else if (Hex.W(proxyAuthScheme, "none")) {
						http.Y(3);
					}
					else if (Hex.W(proxyAuthScheme, "ntlm")) {
						http.Y(4);
					} else if (Hex.W(proxyAuthScheme, "negotiate")) {
						http.Y(5);
					}
				}

				if (!Hiu.qP(cjb)) {
					http.lV(cjb);
				}
				if (!Hiu.qP(base.Y)) {
					http.lI(base.Y);
				}

				String proxyAuthorization = Dh();

				if (!Hiu.qP(proxyAuthorization)) {
					http.lr("ProxyAuthorization=" + proxyAuthorization);
                }


				// The proxy SSL mode maps auto, always, never and tunnel to 0 to 3; an unmatched
				// value sets nothing.
				string proxySsl = Dx();
				if (Hex.W(proxySsl, "auto")) {
					http.ll(0);
                } else if (Hex.W(proxySsl, "always")) {
					http.ll(1);
                } else if (Hex.W(proxySsl, "never")) {
					http.ll(2);
                } else if (Hex.W(proxySsl, "tunnel")) {
					http.ll(3);
                }

            }

			// The firewall is configured only when DM returns a host; a user name brings its
			// password from Do, and the type maps none, tunnel, socks4 and socks5 to 0 to 3.
			string firewallHost = DM();
			if (!Hiu.qP(firewallHost)) {
					http.H();
					http.r(DM());
					http.b(DA());
					string firewallUser = DD();
					if (!Hiu.qP(firewallUser)) {
						http.C(firewallUser);
						http.j(Do());
                    }
					string firewallType = DJ();
					if (Hex.W(firewallType, "none")) {
						http.g(0);
					} else if (Hex.W(firewallType, "tunnel")) {
						http.g(1);
                    } else if (Hex.W(firewallType, "socks4")) {
						http.g(2);
                    } else if (Hex.W(firewallType, "socks5")) {
						http.g(3);
                    }

			}
 

			// The post data s, encoded with rr, is sent as-is by PATCH and PUT. The post branches
			// may replace it.
			byte[] body = Hiu.yK(s, rr);

			// Set the request method 
			if (Hex.W(I, "patch")) {
				http.X("PATCH");
				http.H(base.F);
				http.d(body);
            }
			else if (Hex.W(I, "put")) {
				http.X("PUT");
				http.H(base.F);
				http.d(body);
            }
            else if (Hex.W(I, "post")) {
				// The configured content type F is applied first; the multipart and form branches
				// may set another one.
				http.H(base.F);
				if (Hex.W(Z, "querystring")) {
					// convert to query...
					http.lg(base.u + "?" + S(cjg));
					http.X("GET");
                }
                else if (Hex.W(Z, "multipartformdata")) {
					// Layout: a newline, the delimiter and a newline, then every form field, each
					// of which ends with the delimiter and a newline. Growing the buffer by two
					// and writing over its previous last byte turns the final "--boundary\n" into
					// "--boundary--\n".
					if (Hiu.qP(base.x)) {
						CreateBoundary();
					}
					http.X("POST");
					http.H("multipart/form-data; boundary=\"" + base.x + "\"");
					body = new byte[1];
					body[0] = 10;
					int offset = body.Length;

					body = Y(body, body.Length + cjh.Length + 1);
					a(cjh, body, offset);
					body[body.Length - 1] = 10;


					byte[] form = Hiu.yK(BuildFormData(cjg), rr);
					offset = body.Length;

					body = Y(body, body.Length + form.Length);
					a(form, body, offset);
					int last = body.Length;
					body = Y(body, last + 2);
					// Bytes 45 and 10 are the ASCII hyphen and line feed.
					body[last - 1] = 45;
					body[last] = 45;
					body[last + 1] = 10;
					http.d(body);
                }
                else {
					http.X("POST");
					// The form fields are URL-encoded only when no explicit post data was given.
					// The form content type is set when none was configured, or over the multipart
					// type left by an earlier upload or multipart post.
					if (body == null || body.Length == 0) {
						body = Hiu.yK(S(cjg), rr);
                    }

					string contentType = http.q();
					if (Hiu.qP(contentType)
						|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
						http.H("application/x-www-form-urlencoded");
                    }
					http.d(body);

                }
			}
            else if (Hex.W(I, "get")) {
				http.X("GET");
			}
            else if (Hex.W(I, "delete")) {
				http.X("DELETE");

			}
            else if (Hex.W(I, "upload")) {
				// Same layout as the multipart post, with the file parts collected in e by hR
				// placed after the form fields. The final delimiter is again closed with two
				// hyphens and a newline.
				if (Hiu.qP(base.x)) {
					CreateBoundary();
				}
				http.X("POST");
				http.H("multipart/form-data; boundary=\"" + base.x + "\"");
				byte[] upload = new byte[0];

				upload = Y(upload, cjh.Length + 1);
				a(cjh, upload, 0);
				upload[cjh.Length] = 10;

				if (V != null && V.Length > 0) {
					int offset = upload.Length;

					byte[] form = Hiu.yK(BuildFormData(cjg), rr);
					upload = Y(upload, upload.Length + form.Length);
					a(form, upload, offset);
                }

				// Every part that hR appended already ends with newline, delimiter and newline, so
				// the parts chain directly.
				if (this.e != null && this.e.Length > 0) {
					int offset = upload.Length;
					upload = Y(upload, upload.Length + this.e.Length);
					a(this.e, upload, offset);
                }
				int last = upload.Length;
				upload = Y(upload, last + 2);
				upload[last - 1] = 45;
				upload[last] = 45;
				upload[last + 1] = 10;
				http.d(upload);
			}

			try {
				http.lH(0);


				if (!Hiu.qP(rL)) {
					Hwy.C(rL).g(2, "[Request] {0} {1}", new string[] { I.ToUpper(), http.p() });
				}

				// GET, HEAD and PUT each have their own call; every other method, including POST,
				// PATCH, DELETE and upload, goes through lC.
				if (Hex.W(I, "get")) {
					http.lj(http.p());
				}
				else if (Hex.W(I, "head")) {
					http.lb(http.p());
				}
				else if (Hex.W(I, "put")) {
					http.lU(http.p());
				} else {
					http.lC(http.p());
                }

				cjd = http.T();
				// Lines without ": ", such as the status line, are skipped. Names are lowercased
				// into cjf. Set-Cookie lines are left out of cjf because cookies are collected by
				// the h event into cje.
				string[] responseHeaders = Hiu.yQ(http.U(), "\r\n");

				for (int i = 0; i < responseHeaders.Length; i++) {
					string header = responseHeaders[i];
					if (header.IndexOf(": ") > -1) {
						string value = Hex.X(header, header.IndexOf(": ") + 2);
						header = Hex.C(header, 0, header.IndexOf(": "));

						if (!(Hex.W(header, "Set-Cookie"))) {
							cjf.O(header.ToLower(), value);
						}
					}
				}

				//handle response body
				string charset = d(AK());
				if (!Hiu.qP(charset)) {
				    try {
						G = Hiu.yi(cjd, charset);
				    }
				    catch (System.Exception) {
							G = Hiu.yi(cjd, rr);
				    }
				} else {
					G = Hiu.yi(cjd, rr);
				}
      }
			catch (System.Exception ex) {
				// HiC wraps the original exception, so the cause is kept together with whatever
				// body was received.
				G = Hiu.yi(http.T(), rr); //if it fails we set the body as whatever was returned in the response
				throw new HiC(ex);
    }
            finally {
				// log the response
				if (!Hiu.qP(rL)) {
					Hwy.C(rL).g(2, "[Response] {0}", new string[] { http.b() });

					// log all on debug
					HeB log = new HeB();

					if (!Hiu.qP(rv)) {
						log.AL("\t[Connection: ").AL(rv).AL("]\t");
				    }

					log.AL("[Request]\r\n[HTTP Headers]\r\n");
					log.AL("HTTP Auth Scheme: ").AL((object)http.r());
					log.AL("\r\nUser: ").AL(http.m());
					// The password is passed through Hiu.C with "." and "*" before being logged.
					log.AL("\r\nPassword: ").AL(Hiu.C(http.a(), ".", "*")).AL("\r\n");

					// Code 4 is the value chosen for ntlm when the scheme was mapped above.
					if ((http.r() == 4) && Hiu.qP(http.m()) && Hiu.qP(http.a())) {
						log.AL("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");

						if (statusCode == 401) {
							log.AL("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
              }
        }
                   
					// Sent headers go through HideCredentials, so authorization values are not
					// written to the log.
					log.AL(HideCredentials(http.lr("SentHeaders")));

					// Raw bodies are logged only when cji is set or cjk is at least 4.
					if (cji || cjk >= 4) {
						byte[] sent = http.N();
						if (sent != null) {
							log.AL(Hiu.mD(sent));
                    }
                }
					log.AL("\r\n");

					Hwy.C(rL).H(3, log.ToString()); //log the request separately
					log.m(0); //clear stringbuilder

					if (!Hiu.qP(rv)) {
						log.AL("\t[Connection: " + rv + "]\t");
                    }
                    
					log.AL("[Response]\r\n[HTTP Headers]\r\n").AL(http.b()).AL("\r\n").AL(http.U());

					if (cji || cjk >= 4) {
						byte[] received = http.T();
						if (received != null) {
							log.AL(Hiu.mD(received));
                }
                }

					Hwy.C(rL).H(3, log.ToString());
                }
				http.Dispose();
            }

    }

		/// <summary>
		/// Rewrites every Authorization or Proxy-Authorization line, matched case-insensitively,
		/// keeping the name and colon. Example: "Authorization: Basic abc" becomes "Authorization:
		/// ***". Other lines, and null or empty input, come back unchanged.
		/// </summary>
		private static string HideCredentials(string headers) {
			if (string.IsNullOrEmpty(headers)) return headers;
			string[] lines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			for (int k = 0; k < lines.Length; k++) {
				int colon = lines[k].IndexOf(':');
				if (colon > 0) {
					string name = lines[k].Substring(0, colon).Trim();
					if (name.Equals("Authorization", StringComparison.OrdinalIgnoreCase) || name.Equals("Proxy-Authorization", StringComparison.OrdinalIgnoreCase)) {
						lines[k] = lines[k].Substring(0, colon + 1) + " ***";
					}
				}
			}
			return string.Join("\r\n", lines);
		}

		/// <summary>
		/// Returns the charset parameter of a Content-Type value, or empty text. Example:
		/// "text/html; charset=utf-8" gives "utf-8". A part whose split on "=" does not yield
		/// exactly two pieces is skipped, and the search continues.
		/// </summary>
		public string d(string contentType) {

			string charset = "";

			if (contentType != null && contentType != "") {
				string[] parts = Hex.a(contentType, ";");

				for (int k = 0; k < parts.Length; k++) {
					string part = parts[k].Trim();
					if (part.ToLower().StartsWith("charset")) {
						string[] pair = Hex.a(part, "=");
						if (pair.Length == 2) {
							charset = pair[1].Trim();
							break;
						}
					}
				}

			}

			return charset;
    }


		/// <summary>
		/// Builds the status line from the last status events. Example: version 1.1, code 200 and
		/// text "OK" give "HTTP/1.1 200 OK".
		/// </summary>
		public override string AD() {
			int code = 999;
			HeB status = new HeB();
			status.AL("HTTP/");
			status.AL(httpVersion);
			status.AL(" ");
			code = statusCode;
			status.AL(code);
			status.AL(" ");
			status.AL(statusText);
			string result = status.ToString();
			return result;
        }

		/// <summary>
		/// Produces the same text as AD.
		/// </summary>
		public override string AJ() {
			int code = 999;
			HeB status = new HeB();
			status.AL("HTTP/");
			status.AL(httpVersion);
			status.AL(" ");
			code = statusCode;
			status.AL(code);
			status.AL(" ");
			status.AL(statusText);
			string result = status.ToString();
			return result;
	}
		public override int Ao() {
			int code = statusCode;
			return code;
		}

		/// <summary>
		/// Header names are stored lowercased, so the lowercase key finds Content-Type whatever
		/// case the server used. A value that is not a string gives null.
		/// </summary>
		public override string AK() {
			object value = cjf.f("content-type");
			string contentType;
			if (value is string)
				contentType = (string)value;
			else
				contentType = null;
			return contentType;
		}

		public override string Aw() {
			string text = G;
			return text;
		}

		public override byte[] AQ() {
			byte[] data = cjd;
			return data;
		}

		/// <summary>
		/// The stream holds G encoded again with rr, not the original response bytes, and is null
		/// when there is no text.
		/// </summary>
		public override Stream AP() {
			Stream stream;
			if (G != null)
				stream = new MemoryStream(Hiu.yK(G, rr));
			else
				stream = null;
			return stream;
		}

		/// <summary>
		/// Each field becomes a Content-Disposition line, a blank line, the value after Hiu.qk, a
		/// newline, the delimiter and a newline. Example: field a=1 yields "Content-Disposition:
		/// form-data; name=\"a\"\n\n1\n--boundary\n".
		/// </summary>
		private string BuildFormData(HTz fields) {
			HeB form = new HeB();

			HTF names = fields.H();
			while (names.MP()) {
				string name = (string)names.MQ();
				string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
				if (Hiu.qP(base.x)) {
					CreateBoundary();
				}

				form.AL(disposition);
				form.AL(Hiu.qk((string)fields.f(name)));
				form.AL('\n');
				form.AL(Hiu.yi(cjh, rr));
				form.AL('\n');
			}

			string result = form.ToString();
			return result;
		}
		/// <summary>
		/// Appends one file part to e: a descriptor naming the field and the file as octet-stream,
		/// the file's bytes, then a newline, the delimiter and a newline. The upload branch of Dc
		/// copies e after the form fields.
		/// </summary>
		public override void hR(string name, string fileName) {
			string file = fileName;
			string field = name;

			//add form descriptor for attachment
			string descriptor = "Content-Disposition: form-data; name=\"" + field + "\"; filename=\"" + file + "\"\nContent-Type: application/octet-stream\n\n";
			// The length before this part is kept so that a failed file read can truncate e back
			// to it.
			int offset = e.Length;
			
			if (Hiu.qP(base.x)) {
				CreateBoundary();
            }

			byte[] descriptorBytes = Hiu.yK(descriptor, rr);
			e = Y(e, e.Length + descriptorBytes.Length);
			a(descriptorBytes, e, offset);

			//read from file and add
			byte[] content = new byte[0];
			// When the file cannot be read, the part is removed again and the error is raised.
			try {
				content = Hiu.r(base.Q, file);
			}
		    catch (System.Exception ex) {
				e = Y(e, offset);
				throw new HiC(ex);
			}
			offset = e.Length;
			e = Y(e, e.Length + content.Length);
			a(content, e, offset);

			//add form terminator
			offset = e.Length;
			// Room for the newline, the delimiter and the trailing newline that close this part.
			e = Y(e, e.Length + cjh.Length + 2);
			e[offset] = 10;
			a(cjh, e, offset+1);
			e[cjh.Length + offset + 1] = 10;
		}
		
		//
		// event handlers
		//
		public void ec(int code, string description) {
			// Each handler forwards to the listener first, then updates local state.
			if (listener != null) listener.ec(code, description);
			statusCode = code;
			statusText = description;
		}


		public void y(string text, int code, string description) {
			if (listener != null) listener.y(text, code, description);
		}


		public void eL(int code, string message) {
			if (listener != null) listener.eL(code, message);
		}


		public void hu(int progress) {
			if (listener != null) listener.hu(progress);
		}


		public void eF(int code, string description) {
			if (listener != null) listener.eF(code, description);

			// The status is taken from this event only when Hiu.r() is false.
			if (!Hiu.r()) {
				statusCode = code;
				statusText = description;
	            }
        }


			public void et(string name, string value) {
				if (listener != null) listener.et(name, value);
			}


			public void ey(string headers, bool[] cancel) {
			if (listener != null) listener.ey(headers, cancel);
			// When base.c is set, the transfer is cancelled and the header and cookie tables are
			// emptied.
			if (base.c) {
				cancel[0] = true;
				cjf.Clear();
				cje.Clear();
            }
        }


		public void h(string name, string value, string expires, string domain, string path, bool secure) {
			if (listener != null) listener.h(name, value, expires, domain, path, secure);
			// Example: value "x", path "/" and secure give "x; path=/; secure".
			string cookie = value;


			if (!Hiu.qP(expires)) {
				cookie = cookie + "; expires=" + expires;
	        }
			if (!Hiu.qP(domain)) {
				cookie = cookie + "; domain=" + domain;
	        }
			if (!Hiu.qP(path)) {
				cookie = cookie + "; path=" + path;
	        }
			if (secure)
				cookie += "; secure";

			// A repeated cookie name turns the stored string into an HTG list holding the earlier
			// value and the new one; later repeats are appended to that list.
			if (cje.ContainsKey(name)) {
				if (cje.f(name) is HTG) {
					((HTG)cje.f(name)).Add(cookie);
				}
				else {
					HTG cookies = new HTG();
					cookies.Add((string)cje.f(name));
					cookies.Add(cookie);
					cje.g(name);
					cje.O(name, cookies);
				}
            }
			else
				cje.O(name, cookie);
		}

		public void u(string version, int code, string description) {
			if (listener != null) listener.u(version, code, description);
			// The reported version feeds AD and AJ in place of the default "1.1".
			httpVersion = version;
			statusCode = code;
			statusText = description;
		}


		public void xG(int progress) {
			if (listener != null) listener.xG(progress);
	}


		public void Q(int source, long length, int status, byte[] data) {
			if (listener != null) listener.Q(source, length, status, data);
		}

		public void hZ(string header) {
			if (listener != null) listener.hZ(header);
			writtenHeaders.Add(header);
		}


		public void Q(byte[] data, string name, string value, string info, bool[] handled) {
			try {
				// Exceptions from HNx.f are swallowed, leaving handled as it was; the listener
				// then sees whatever flag results.
				handled[0] = HNx.f(base.Q, data, handled[0]); 
	        }
			catch (System.Exception) {

			}

			if (listener != null) listener.Q(data, name, value, info, handled);
				
			uploadData = data;
			// The name and value of this event are kept in rt and ra.
			ra = value;
			rt = name;
        }

		/// <summary>
		/// Returns a new array of the given length: shorter lengths truncate, longer ones zero-fill
		/// the tail. Example: [1,2,3] resized to 5 gives [1,2,3,0,0].
		/// </summary>
		public byte[] Y(byte[] source, int length) {

			byte[] result = new byte[length];

			int count = length < source.Length ? length : source.Length;
			for (int k = 0; k < count; k++) {
				result[k] = source[k];
	        }

            return result;
	    }

		/// <summary>
		/// Copies as many bytes as fit after offset. Example: 4 source bytes into a 5-byte target
		/// at offset 3 copy only 2.
		/// </summary>
		public void a(byte[] source, byte[] target, int offset) {

			int count = target.Length - offset; // size left
			count = count < source.Length ? count : source.Length;

			for (int k = 0; k < count; k++) {
				target[offset + k] = source[k];
            }
		}

		/// <summary>
		/// Supplies the UserAgent setting used by Dc.
		/// </summary>
		public string S() {
				string agent = b;
			return agent;
		}
	}
}
