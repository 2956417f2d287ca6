/*
 * Sends one HTTP request through an Hn object built from inherited settings, or, when the
 * "__httptestfile" setting is non-empty, replays a canned response from a test script without
 * touching the network. ad() is the entry point; on the live path it configures Hn, builds the
 * body for the chosen method, sends it, and fills A with the raw bytes, base.H with decoded text
 * and v with lowercased response headers. Hn reports back through the Hd methods below; each
 * forwards to listener when set, then records the status line, cookies in D and certificate
 * details. Multipart bodies rely on CreateBoundary having set r and cgh before any form data or
 * file part is appended.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Text.RegularExpressions;
using System.ComponentModel;
using bsjjxi;
 
namespace bs160q
{
  internal class LtH : LtY,Hd
  {
		/// <summary>
		/// Returned by F() and sent as the UserAgent option in ad().
		/// </summary>
		protected internal string cgl = "EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip";
		/// <summary>
		/// Static, so it is shared by every instance: it counts how many test steps earlier q()
		/// calls have consumed, and each call stops one step further along the script.
		/// </summary>
		static int testStep = 0;
		private byte[] serverCertificate = null;
		/// <summary>
		/// Every line passed to ir() is appended here; nothing in this class clears it.
		/// </summary>
		private LSw receivedLines = new LSw();
		/// <summary>
		/// statusText, statusCode and responseVersion are filled by E(), Lk() and Lb(), and are
		/// read by Gs(), Gi(), GT() and the NTLM log note in ad().
		/// </summary>
		private string statusText = "";
		private int statusCode = 0;
		private string responseVersion = "1.1";
		/// <summary>
		/// When non-null, every callback is forwarded to it before any local handling.
		/// </summary>
		private Hd listener = null;
		public LtH()
		{                       
		}
		/// <summary>
		/// Uses the current tick count so boundaries made at different times differ; r goes into
		/// the Content-Type header, while cgh is the "--"-prefixed delimiter line encoded with xx
		/// that is written into bodies.
		/// </summary>
		private void CreateBoundary()
		{
			r = "####MelmeTro.IHttpService."+ Convert.ToString(DateTime.Now.Ticks)+".MelmeTro.IHttpService####";
			cgh = LBL.xt("--" + r, xx);
		}
		/// <summary>
		/// Test path: reads the script named by "__httptestfile", follows its option lines to the
		/// current step, validates the submitted request against the expected lines, then publishes
		/// the scripted response as if it had been received.
		/// </summary>
		public void q()
		{
			string content = LBL.u(base.q.Uc("__httptestfile"));
			string separator = "\r\n";
			// CRLF is preferred, then LF; with neither, separator stays empty, no option line is
			// parsed, every range stays -1 and the response is empty.
			if (content.IndexOf("\r\n") <= -1)
			{
				if (content.IndexOf("\n") > -1)
				{
					separator = "\n";
				}
				else
				{
					separator = "";
				}
			}
			string validateType = "xml";
			int headersStart = -1;
			int headersEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			bool caseSensitive = true;
			string[] lines = LBL.xJ(content, separator);
			if (separator.Length > 0)
			{
				int lineIndex = 0;
				int step = 0;
				while (true)
				{
					if (lineIndex >= lines.Length)
					{
						throw new Lpa("The working line: " + lineIndex + " is greater than file lines.");
					}
					int nextData = -1;
					string[] options = LBL.xy(lines[lineIndex], '|');
					for (int j = 0; j < options.Length; j++)
					{
						string option = options[j].Trim();
						// Option names match case-insensitively through lower, but values are cut
						// from option and keep their case.
						string lower = option.ToLower();
						if (lower.StartsWith("requestlines="))
						{
							option = option.Substring(13);
							int comma = option.IndexOf(",");
							if (comma > 0 && comma < option.Length)
							{
								requestStart = LBL.BI(option.Substring(0, comma));
								requestEnd = LBL.BI(option.Substring(comma + 1));
							}
						}
						else if (lower.StartsWith("responselines="))
						{
							option = option.Substring(14);
							int comma = option.IndexOf(",");
							if (comma > 0 && comma < option.Length)
							{
								responseStart = LBL.BI(option.Substring(0, comma));
								responseEnd = LBL.BI(option.Substring(comma + 1));
							}
						}
						else if (lower.StartsWith("responseheaders="))
						{
							option = option.Substring(16);
							int comma = option.IndexOf(",");
							if (comma > 0 && comma < option.Length)
							{
								headersStart = LBL.BI(option.Substring(0, comma));
								headersEnd = LBL.BI(option.Substring(comma + 1));
							}
						}
						else if (lower.StartsWith("validaterequest="))
						{
							validateType = option.Substring(16);
						}
						else if (lower.Equals("caseinsensitive"))
						{
							caseSensitive = false;
						}
						else if (lower.StartsWith("nextdata="))
						{
							nextData = LBL.BI(option.Substring(9));
						}
						else if (lower.StartsWith("validateurl="))
						{
							string expectedUrl = option.Substring(12);
							// Compared exactly, including case, with the URL in a.
							if (!expectedUrl.Equals(a))
							{
								throw new Lpa("The submitted url does not match the expected url.\r\nSubmitted " + a + ".\r\nExpected " + expectedUrl);
							}
						}
						else if (lower.StartsWith("validatehttpmethod="))
						{
							string expectedMethod = option.Substring(19);
							// Uses Lja.w, the same comparison ad() applies to method names.
							if (!Lja.w(expectedMethod, base.k))
							{
								throw new Lpa("The submitted method does not match the expected method. Submitted " + base.k + ". Expected " + expectedMethod + ".");
							}
						}
					}
					// A line without nextdata ends the walk without advancing testStep, so every
					// later call also stops on this line.
					if (nextData == -1)
					{
						break;
					}
					if (step == testStep)
					{
						testStep++;
						break;
					}
					step++;
					// nextData is 1-based; a value beyond the file makes the next iteration throw
					// the out-of-range error above.
					lineIndex = nextData - 1;
				}
			}
			string expectedRequest = "";
			string response = "";
			bool validateRequest = false;
			if (requestEnd > -1 || requestStart > -1)
			{
				validateRequest = true;
				// Requires 1 <= start <= end <= line count; e.g. 3,5 passes for a 10-line file,
				// while 0,5 or 6,5 fails. Selected lines are joined with CRLF whatever separator
				// the script used.
				if (!(requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length))
				{
					throw new Lpa("There is a problem with the test. Please make sure the RequestLines are set properly.");
				}
				for (int j = requestStart - 1; j < requestEnd; j++)
				{
					expectedRequest += lines[j] + "\r\n";
				}
			}
			if (headersEnd > -1 || headersStart > -1)
			{
				if (!(headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length))
				{
					throw new Lpa("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
				}
				for (int j = headersStart - 1; j < headersEnd; j++)
				{
					// Each header line is split at its first ": " and stored with a lowercased
					// name; any failure while splitting is reported as a malformed ResponseHeaders
					// error.
					string headerLine = lines[j];
					try
					{
						string name = Lja.O(headerLine, 0, headerLine.IndexOf(": "));
						string value = Lja.O(headerLine, headerLine.IndexOf(": ") + 2);
						v.Y(name.ToLower(), value);
					}
					catch (Exception)
					{
						throw new Lpa("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
					}
				}
			}
			if (responseEnd > -1 || responseStart > -1)
			{
				if (!(responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length))
				{
					throw new Lpa("There is a problem with the test. Please make sure the ResponseLines are set properly.");
				}
				for (int j = responseStart - 1; j < responseEnd; j++)
				{
					response = response + lines[j] + "\r\n";
				}
			}
			// G holds the submitted body; an empty G fails validation whenever request lines were
			// given.
			if (validateRequest)
			{
				if (LBL.BH(G))
				{
					throw new Lpa("Component failed to submit postdata when postdata was expected.");
				}
				if (validateType.ToLower().Equals("xml"))
				{
					HF actualXml = new HF();
					HF expectedXml = new HF();
					actualXml.e("ResolveXPathOnSet=false");
					expectedXml.e("ResolveXPathOnSet=false");
					actualXml.u(G);
					expectedXml.u(expectedRequest);
					// Both documents are positioned on their root element before the recursive
					// comparison.
					actualXml.w("/[1]");
					expectedXml.w("/[1]");
					CompareXml(actualXml, expectedXml, caseSensitive);
				}
				else if (validateType.ToLower().Equals("json"))
				{
					HB actualJson = new HB();
					HB expectedJson = new HB();
					actualJson.O(G);
					expectedJson.O(expectedRequest);
					actualJson.e("/");
					expectedJson.e("/");
					CompareJson(actualJson, expectedJson, caseSensitive);
				}
				else if (validateType.ToLower().Equals("text"))
				{
					// Text mode ignores only leading and trailing whitespace.
					if (!expectedRequest.Trim().Equals(G.Trim()))
					{
						throw new Lpa("The submitted request text does not match the expected request text.");
					}
				}
				else
				{
					throw new Lpa("Unable to validate a request of type " + validateType + ". Only XML, JSON, and TEXT are currently supported.");
				}
			}
			// The script response stands in for a received body: base.H gets the text and A its
			// bytes from LBL.gC.
			base.H = response;
			A = LBL.gC(response);
			if (listener != null)
			{
				// Delivers A to listener in chunks of at most 1024 bytes; e.g. 2500 bytes give
				// ends of 1024, 2048 and 2500, i.e. chunks of 1024, 1024 and 452.
				int start = 0;
				int end = 0;
				while (end < A.Length)
				{
					start = end;
					end += (end + 1024) < A.Length ? 1024 : A.Length - end;
					byte[] chunk = new byte[end - start];
					for (int j = 0; j < chunk.Length; j++)
					{
						chunk[j] = A[start + j];
					}
					listener.b(1, end - start, 10, chunk);
				}
			}
		}
		/// <summary>
		/// Compares the current element of both documents in order: name, prefix, child count,
		/// attribute count, each attribute by position (so attribute order matters), then value,
		/// where an expected value of "*" matches anything. caseSensitive affects only names and
		/// prefixes; values are always compared exactly. The first mismatch throws Lpa.
		/// </summary>
		private void CompareXml(HF actual, HF expected, bool caseSensitive)
		{
			bool namesMatch = caseSensitive ? expected.Y().Equals(actual.Y()) : expected.Y().ToLower().Equals(actual.Y().ToLower());
			if (!namesMatch)
			{
				throw new Lpa("Element names do not match. Expected " + expected.Y() + " but found " + actual.Y());
			}
			bool prefixesMatch = caseSensitive ? expected.S().Equals(actual.S()) : expected.S().ToLower().Equals(actual.S().ToLower());
			if (!prefixesMatch)
			{
				throw new Lpa("Prefixes do not match. For element " + expected.Y() + " expected prefix " + expected.S() +" but found " + actual.S());
			}
			if (expected.D() != actual.D())
			{
				throw new Lpa("Children count does not match for element " + expected.Y() + ".");
			}
			if (expected.q() != actual.q())
			{
				throw new Lpa("Attribute count does not match for element " + expected.Y() + ".");
			}
			for (int j = 0; j < expected.q(); j++)
			{
				bool attributeNamesMatch = caseSensitive ? expected.R(j).Equals(actual.R(j)) : expected.R(j).ToLower().Equals(actual.R(j).ToLower());
				if (!attributeNamesMatch)
				{
					throw new Lpa("Attributes do not match for element " + expected.Y() + ". Expected attribute named " + expected.R(j) + " but instead found " + actual.R(j) + ".");
				}
				bool attributePrefixesMatch = caseSensitive ? expected.S(j).Equals(actual.S(j)) : expected.S(j).ToLower().Equals(actual.S(j).ToLower());
				if (!attributePrefixesMatch)
				{
					throw new Lpa("Attribute prefixes do not match for element " + expected.Y() + " attribute " + expected.R(j) + ". Expected prefix " + expected.S(j) + " but instead found " + actual.S(j) + ".");
				}
				if (!expected.l(j).Equals(actual.l(j)))
				{
					throw new Lpa("Attribute values do not match for element " + expected.Y() + " attribute " + expected.R(j) + ". Expected value " + expected.l(j) + " but instead found " + actual.l(j) + ".");
				}
			}
			if (expected.F() != "*" && !expected.F().Equals(actual.F()))
			{			
				throw new Lpa("Element values do not match. Expected element " + expected.Y() + " to have value " + expected.F() + ", but instead found " + actual.F() + ".");
			}
			for (int j = 0; j < expected.D(); j++)
			{
				// Both documents share one cursor, so the path is saved and restored around each
				// recursive call; without that, the next sibling would be looked up from inside
				// the previous child.
				string path = expected.l();
				expected.w(path + "/[" + (j + 1) + "]");
				actual.w(path + "/[" + (j + 1) + "]");
				CompareXml(actual, expected, caseSensitive);
				expected.w(path);
				actual.w(path);
			}
		}
		/// <summary>
		/// JSON counterpart of CompareXml: name, child count and value (always case-sensitive, no
		/// wildcard), then children by position, with the same save-and-restore of each cursor.
		/// </summary>
		private void CompareJson(HB actual, HB expected, bool caseSensitive)
		{
			bool namesMatch = caseSensitive ? expected.X().Equals(actual.X()) : expected.X().ToLower().Equals(actual.X().ToLower());
			if (!namesMatch)
			{
				throw new Lpa("Element names do not match. Expected " + expected.X() + " but found " + actual.X());
			}
			if (expected.A() != actual.A())
			{
				throw new Lpa("Children count does not match for element " + expected.X() + ".");
			}
			if (!expected.Y().Equals(actual.Y()))
			{
				throw new Lpa("Element values do not match. Expected element " + expected.X() + " to have value " + expected.Y() + ", but instead found " + actual.Y() + ".");
			}
			for (int j = 0; j < expected.A(); j++)
			{
				string path = expected.O();
				expected.e(path + "/[" + (j + 1) + "]");
				actual.e(path + "/[" + (j + 1) + "]");
				CompareJson(actual, expected, caseSensitive);
				expected.e(path);
				actual.e(path);
			}
		}
		/// <summary>
		/// Entry point: a non-empty "__httptestfile" setting runs the scripted test and sends
		/// nothing.
		/// </summary>
		protected internal override void ad()
		{                           
			if (!LBL.BH(base.q.Uc("__httptestfile")))
			{
				q();
			}
			else
			{                       
				Hn http = new Hn(this);
				http.dN("OutBufferSize=0x10100");
				http.dN("InBufferSize=0x10100");
				http.dN("SynchronizeEvents=false");
				http.dN("SSLIncludeCertChain=True");
				bool usePlatformHttp = LBL.z(base.q.Uc("UsePlatformHTTP"), false);
				if (usePlatformHttp)
				{
					http.dN("UsePlatformHTTPClient=true");
				}
				if (U)
				{
					http.dN("UseManagedSecurityAPI=true");
				}
				// Each string passed to dN is a "Name=value" configuration option for Hn.
				http.C(true);
				http.dN("UserAgent=" + F());
				if (!LBL.BH(xa))
				{
					http.dN("RecordToFile=\"" + xa + "\"");
				}
				if (!LBL.BH(xN))
				{
					http.dN("Authorization=\"" + xN + "\"");
				}
				if (Y != null && Y.Length > 0)
				{
					for (int j = 0; j < Y.Length; j++)
					{
						http.dN(Y[j]);
					}
				}
				// Clears the previous text, cookies (D) and headers (v) so values from an earlier
				// request never mix with this response.
				base.H = null;
				D = new LjO();
				v = new LjO();
				http.dv(a);                                                
				// Maps Q to the scheme codes basic 0, digest 1, none 3, ntlm 4 and negotiate 5;
				// any other value leaves Hn's default. The log below treats code 4 as NTLM.
				if (!LBL.BH(Q))
				{
					if (Lja.w(Q, "basic"))
					{
						http.R(0);
					}
					else if (Lja.w(Q, "digest"))
					{
						http.R(1);
					}
					else if (Lja.w(Q, "none"))
					{
						http.R(3);
					}
					else if (Lja.w(Q, "ntlm"))
					{
						http.R(4);
					}
					else if (Lja.w(Q, "negotiate"))
					{
						http.R(5);
					}
				}
				if (!LBL.BH(B))
				{
					http.dN("KerberosSPN=\"" + B + "\"");
				}
				// A POST whose fields go in the query string becomes a GET here; because base.k is
				// now "get", the POST branch further down is skipped for this request.
				if (Lja.w(base.k, "post"))
				{
					if (!LBL.BH(Z) && Lja.w(Z, "querystring"))
					{
						base.k = "get";
						http.dv(a + "?" + X(cgg));
					}
				}
				http.dN("HTTPVersion=" + base.i);
				// A failure while opening xy is rethrown as Lpa carrying only the message.
				if (xy != null)
				{
					Stream stream = null;                
					try
					{
						stream = LBL.B(base.q, xy);
					}
					catch (Exception ex)
					{
						throw new Lpa(ex.Message);
					}
					http.dm(stream);
				}
				// cge also makes Lv() accept every redirect.
				if (cge)
				{
					http.w(1);
				}
				else
				{
					http.w(0);
				}
				if (cgb != null && cgb.w() > 0)
				{
					Lje keys = cgb.q();
					while (keys.Uo())
					{
						string name = (string)keys.Ux();
						http.u(name, (string)cgb.l(name));
					}
				}
				// Builds one "Name: value" line per entry, with an empty value written as two
				// quote characters, and drops the last two characters, which are the final CRLF.
				if (o != null && o.w() > 0)
				{
					Lme headers = new Lme();
					Lje keys = o.q();
					while (keys.Uo())
					{
						string name = (string)keys.Ux();
						string value = (string)o.l(name);
						headers.GW(name);
						headers.GW(": ");
						if (LBL.BH(value))
						{
							headers.GW("\"\"");
						}
						else
						{
							headers.GW(value);
						}
						headers.GW("\r\n");
					}
					http.dY(headers.ToString().Substring(0, headers.X() - 2));
				}
				if (!LBL.BH(W))
				{
					http.u(W);
				}
				http.dQ(cgc);
				if (!LBL.BH(xu))
				{
					http.dH(xu);
				}
				if (!LBL.BH(x))
				{
					http.dl(x);
				}
				if (!LBL.BH(u))
				{
					http.dC(u);
				}
				// When N is "true" the proxy block below is skipped entirely.
				if (N.Equals("true"))
				{
					http.dN("RaiseProxyReadErrors=false");
					http.di(true);
				}
				// Proxy scheme codes match the server ones, plus proprietary 2; proxy SSL maps
				// auto 0, always 1, never 2 and tunnel 3.
				if (!LBL.BH(base.S) && !N.Equals("true"))
				{
					http.N(base.S, e);	
					string proxyAuthScheme = GE();
					if (!LBL.BH(proxyAuthScheme))
					{
						if (Lja.w(proxyAuthScheme, "basic"))
						{
							http.dP(0);
						}
						else if (Lja.w(proxyAuthScheme, "digest"))
						{
							http.dP(1);
						}
						else if (Lja.w(proxyAuthScheme, "proprietary"))
						{
							http.dP(2);
						}
						else if (Lja.w(proxyAuthScheme, "none"))
						{
							http.dP(3);
						}
						else if (Lja.w(proxyAuthScheme, "ntlm"))
						{
							http.dP(4);
						}
						else if (Lja.w(proxyAuthScheme, "negotiate"))
						{
							http.dP(5);
						}
					}
					if (!LBL.BH(t))
					{
						http.dR(t);
					}
					if (!LBL.BH(M))
					{
						http.dT(M);
					}
					string proxyAuthorization = Gy();
					if (!LBL.BH(proxyAuthorization))
					{
						http.dN("ProxyAuthorization=" + proxyAuthorization);
					}
					string proxySsl = GZ();
					if (Lja.w(proxySsl, "auto"))
					{
						http.dk(0);
					}
					else if (Lja.w(proxySsl, "always"))
					{
						http.dk(1);
					}
					else if (Lja.w(proxySsl, "never"))
					{
						http.dk(2);
					}
					else if (Lja.w(proxySsl, "tunnel"))
					{
						http.dk(3);
					}
				}
				// Firewall types map none 0, tunnel 1, socks4 2 and socks5 3; the password from
				// aT() is set only when a user name is given.
				string firewallServer = aM();
				if (!LBL.BH(firewallServer))
				{
					http.p();
					http.N(aM());
					http.B(aL());
					string firewallUser = @as();
					if (!LBL.BH(firewallUser))
					{
						http.m(firewallUser);
						http.J(aT());
					}
					string firewallType = ai();
					if (Lja.w(firewallType, "none"))
					{
						http.l(0);
					}
					else if (Lja.w(firewallType, "tunnel"))
					{
						http.l(1);
					}
					else if (Lja.w(firewallType, "socks4"))
					{
						http.l(2);
					}
					else if (Lja.w(firewallType, "socks5"))
					{
						http.l(3);
					}
				}
				// Encoded G is the body for PATCH, PUT and a plain POST.
				byte[] body = LBL.xt(G, xx);
				if (Lja.w(base.k, "patch"))
				{
					http.e("PATCH");
					http.S(cgd);
					http.da(body);
				}
				else if (Lja.w(base.k, "put"))
				{
					http.e("PUT");
					http.S(cgd);
					http.da(body);
				}
				else if (Lja.w(base.k, "post"))
				{
					http.S(cgd);
					if (Lja.w(Z, "querystring"))
					{
						http.dv(a + "?" + X(cgg));
						http.e("GET");
					}
					else if (Lja.w(Z, "multipartformdata"))
					{
						if (LBL.BH(r))
						{
							CreateBoundary();
						}
						http.e("POST");
						http.S("multipart/form-data; boundary=\"" + r + "\"");
						// Layout: LF, boundary line, LF, then the form fields, each already ending
						// in boundary plus LF.
						body = new byte[1];
						body[0] = 10;
						int offset = body.Length;
						body = H(body, body.Length + cgh.Length + 1);
						F(cgh, body, offset);
						body[body.Length-1] = 10;
						byte[] formData = LBL.xt(BuildFormData(cgg), xx);
						offset = body.Length;
						body = H(body, body.Length + formData.Length);
						F(formData, body, offset);
						int last = body.Length;
						// Grows the body by 2, overwrites the final LF with '-' and appends "-"
						// and LF, so the last "--r" line becomes the closing "--r--" delimiter.
						// Empty form data still works because byte 603 set an LF at the end.
						body = H(body, last + 2);
						body[last - 1] = 45;
						body[last] = 45;
						body[last + 1] = 10;
						http.da(body);
					}
					else
					{
						http.e("POST");
						// With no raw body, the URL-encoded fields X(cgg) are sent instead.
						if (body == null || body.Length == 0)
						{
							body = LBL.xt(X(cgg), xx);
						}
						string contentType = http.q();
						// Also replaces a content type that starts with the boundary prefix
						// CreateBoundary produces, so a stale multipart type is never sent with a
						// urlencoded body.
						if (LBL.BH(contentType)
							|| contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
						{
							http.S("application/x-www-form-urlencoded");
						}
						http.da(body);
					}
				}
				else if (Lja.w(base.k, "get"))
				{
					http.e("GET");
				}
				else if (Lja.w(base.k, "delete"))
				{
					http.e("DELETE");
				}
				else if (Lja.w(base.k, "upload"))
				{
					if (LBL.BH(r))
					{
						CreateBoundary();
					}
					http.e("POST");
					http.S("multipart/form-data; boundary=\"" + r + "\"");
					// Layout: boundary line and LF, the form fields when cgf is non-empty, then
					// the file parts iG() accumulated in base.I, each ending in boundary plus LF,
					// closed with the same "--" trick as the POST branch.
					body = new byte[0];
					body = H(body, cgh.Length+1);
					F(cgh, body, 0);
					body[cgh.Length] = 10;
					if (cgf != null && cgf.Length > 0)
					{
						int offset = body.Length;
						byte[] formData = LBL.xt(BuildFormData(cgg), xx);
						body = H(body, body.Length + formData.Length);
						F(formData, body, offset);
					}
					if (base.I != null && base.I.Length > 0)
					{
						int offset = body.Length;
						body = H(body, body.Length + base.I.Length);
						F(base.I, body, offset);
					}
					int last = body.Length;
					body = H(body, last + 2);
					body[last - 1] = 45;
					body[last] = 45;
					body[last + 1] = 10;
					http.da(body);
				}
				try
				{
					http.dS(0L);
					if (!LBL.BH(xc))
					{
						Lpd.e(xc).q(2,"[Request] {0} {1}",new string[] {base.k.ToUpper(),http.R()});
					}
					// The verb was already chosen with e(); here only get, head and put have
					// dedicated send calls, and every other method, including post, patch, delete
					// and upload, goes through dJ.
					if (Lja.w(base.k, "get"))
					{
						http.dG(http.R());
					}
					else if (Lja.w(base.k, "head"))
					{
						http.dx(http.R());
					}
					else if (Lja.w(base.k, "put"))
					{
						http.dB(http.R());
					}
					else
					{
						http.dJ(http.R());
					}
					A = http.O();
					string[] headerLines = LBL.xJ(http.F(), "\r\n");
					for (int j = 0; j < headerLines.Length; j++)
					{
						string line = headerLines[j];
						// Names are lowercased into v; Set-Cookie lines are skipped because
						// cookies reach D through the f() callback.
						int colon = line.IndexOf(": ");
						if (colon > -1)
						{
							string value = Lja.O(line, colon + 2);
							string name = Lja.O(line, 0, colon);
							if (!Lja.w(name, "Set-Cookie"))
							{
								v.Y(name.ToLower(), value);
							}
						}
					}
					// Decodes with the response charset when one is given and usable, otherwise
					// with xx.
					string charset = g(Gf());
					if (!LBL.BH(charset))
					{
						try
						{
							base.H = LBL.xA(A, charset);
						}
						catch (Exception)
						{
							base.H = LBL.xA(A, xx);
						}
					}
					else
					{
						base.H = LBL.xA(A, xx);
					}
				}
				catch (Exception ex)
				{
					// Keeps whatever body was received, decoded with xx, before wrapping the
					// failure in Lpa.
					base.H = LBL.xA(http.O(), xx);
					throw new Lpa(ex);
				}
				finally
				{
					// Logging runs whether the request succeeded or failed; Authorization headers
					// are masked, the password goes through LBL.V, and body bytes are logged only
					// when cgi is set or cgk is at least 4.
					if (!LBL.BH(xc))
					{
						Lpd.e(xc).q(2,"[Response] {0}",new string[] {http.e()});
						Lme log = new Lme();
						if (!LBL.BH(xS))
						{
							log.GW("\t[Connection: ").GW(xS).GW("]\t");
						}
						log.GW("[Request]\r\n[HTTP Headers]\r\n");
						log.GW("HTTP Auth Scheme: ").GW(http.t());
						log.GW("\r\nUser: ").GW(http.K());
						log.GW("\r\nPassword: ").GW(LBL.V(http.w(),".","*")).GW("\r\n");
						if (http.t() == 4 && LBL.BH(http.K()) && LBL.BH(http.w()))
						{
							log.GW("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (statusCode == 401)
							{
								log.GW("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						log.GW(MaskAuthorization(http.dN("SentHeaders")));
						if (cgi || cgk >= 4)
						{
							byte[] sentData = http.u();
							if (sentData != null)
							{
								log.GW(LBL.gH(sentData));
							}
						}
						log.GW("\r\n");
						Lpd.e(xc).A(3,log.ToString());
						// The same builder is reused for the response block after R(0).
						log.R(0);
						if (!LBL.BH(xS))
						{
							log.GW("\t[Connection: " + xS + "]\t");
						}
						log.GW("[Response]\r\n[HTTP Headers]\r\n").GW(http.e()).GW("\r\n").GW(http.F());
						if (cgi || cgk >= 4)
						{
							byte[] receivedData = http.O();
							if (receivedData != null)
							{
								log.GW(LBL.gH(receivedData));
							}
						}
						Lpd.e(xc).A(3,log.ToString());
					}
					// Always disposed, so an Hn is never reused across calls.
					http.Dispose();
				}
			}
		}
		/// <summary>
		/// Replaces the value of every Authorization or Proxy-Authorization line,
		/// case-insensitively, with eight asterisks while keeping a trailing CR; e.g.
		/// "Authorization: Basic abc\r" becomes "Authorization: ********\r".
		/// </summary>
		private static string MaskAuthorization(string headers)
		{
			if (string.IsNullOrEmpty(headers))
			{
				return headers;
			}
			return Regex.Replace(headers, @"(?im)^((?:Proxy-)?Authorization:[ \t]*).*?(\r?)$", "$1********$2");
		}
		/// <summary>
		/// Returns the value of the first ';'-separated part starting with "charset" that splits
		/// into exactly two pieces on '='; e.g. "text/html; charset=utf-8" gives "utf-8". It
		/// returns "" for null, empty or charset-free input, and quotes around the value are kept.
		/// </summary>
		public string g(string contentType)
		{
			string charset = "";
			if (contentType != null && contentType != "")
			{
				string[] parts = Lja.V(contentType, ";");
				for (int j = 0; j < parts.Length; j++)
				{
					string part = parts[j].Trim();
					if (part.ToLower().StartsWith("charset"))
					{
						string[] pair = Lja.V(part, "=");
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
		/// <summary>
		/// Builds the status line from the recorded fields, e.g. "HTTP/1.1 200 OK"; before any
		/// status callback it yields "HTTP/1.1 0 ".
		/// </summary>
		public override string Gs()
		{
			Lme builder = new Lme();
			builder.GW("HTTP/");
			builder.GW(responseVersion);
			builder.GW(" ");
			builder.GW(statusCode);
			builder.GW(" ");
			builder.GW(statusText);
			return builder.ToString();
		}
		public override string Gi()
		{
			Lme builder = new Lme();
			builder.GW("HTTP/");
			builder.GW(responseVersion);
			builder.GW(" ");
			builder.GW(statusCode);
			builder.GW(" ");
			builder.GW(statusText);
			return builder.ToString();
		}
		public override int GT()
		{
			return statusCode;
		}
		/// <summary>
		/// Returns null when no content-type header was stored or the stored value is not a string.
		/// </summary>
		public override string Gf()
		{
			object contentType = v.l("content-type");
			return contentType as string;
		}
		public override string GU()
		{
			return base.H;
		}
		public override byte[] GG()
		{
			return A;
		}
		/// <summary>
		/// Re-encodes base.H with xx, so these bytes can differ from A when the response was
		/// decoded with another charset.
		/// </summary>
		public override Stream Ga()
		{
			if (base.H == null)
			{
				return null;
			}
			return new MemoryStream(LBL.xt(base.H, xx));
		}
		/// <summary>
		/// Emits each field as a Content-Disposition header, a blank line, the value through
		/// LBL.BO, LF, the boundary line and LF; with no fields it returns "" and creates no
		/// boundary.
		/// </summary>
		private string BuildFormData(LjO fields)
		{
			Lme builder = new Lme();
			Lje keys = fields.q();
			while (keys.Uo())
			{
				string name = (string)keys.Ux();
				string header = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
				if (LBL.BH(r))
				{
					CreateBoundary();
				}
				builder.GW(header);
				builder.GW(LBL.BO((string)fields.l(name)));
				builder.GW('\n');
				builder.GW(LBL.xA(cgh, xx));
				builder.GW('\n');
			}
			return builder.ToString();
		}
		/// <summary>
		/// Appends one file part to base.I: header, file bytes, LF, boundary line, LF. base.I must
		/// already be non-null. If reading the file fails, base.I is cut back to its earlier length
		/// so no half-written part remains.
		/// </summary>
		public override void iG(string name, string fileName)
		{
			string header = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\nContent-Type: application/octet-stream\n\n";
			int offset = base.I.Length;
			if (LBL.BH(r))
			{
				CreateBoundary();
			}
			byte[] headerBytes = LBL.xt(header, xx);
			base.I = H(base.I, base.I.Length + headerBytes.Length);
			F(headerBytes, base.I, offset);
			byte[] fileBytes = new byte[0];
			try
			{
				fileBytes = LBL.p(base.q, fileName);
			}
			catch (Exception ex)
			{
				base.I = H(base.I, offset);
				throw new Lpa(ex.Message);
			}
			offset = base.I.Length;
			base.I = H(base.I, base.I.Length + fileBytes.Length);
			F(fileBytes, base.I, offset);
			offset = base.I.Length;
			base.I = H(base.I, base.I.Length + cgh.Length + 2);
			base.I[offset] = 10;
			F(cgh, base.I, offset + 1);
			base.I[cgh.Length + offset + 1] = 10;
		}
		public void Lk(int code, string description)
		{
			if (listener != null)
			{
				listener.Lk(code, description);
			}
			statusCode = code;
			statusText = description;
		}
		public void h(string text, int code, string description)
		{
			if (listener != null)
			{
				listener.h(text, code, description);
			}
		}
		public void LQ(int code, string description)
		{
			if (listener != null)
			{
				listener.LQ(code, description);
			}
		}
		public void io(int value)
		{
			if (listener != null)
			{
				listener.io(value);
			} 
		}
		/// <summary>
		/// Status is recorded only when LBL.m() returns false.
		/// </summary>
		public void Lb(int code, string description)
		{
			if (listener != null)
			{
				listener.Lb(code, description);
			}
			if (!LBL.m())
			{
				statusCode = code;
				statusText = description;
			}
		}
		public void Ld(string name, string value)
		{
			if (listener != null)
			{
				listener.Ld(name, value);
			} 
		}
		/// <summary>
		/// When cge is set the redirect is accepted after listener has had its say, and v and D are
		/// cleared so headers and cookies reflect only the final response.
		/// </summary>
		public void Lv(string location, bool[] accept)
		{
			if (listener != null)
			{
				listener.Lv(location, accept);
			}
			if (cge)
			{
				accept[0] = true;
				v.Clear();
				D.Clear();
			}
		} 
		/// <summary>
		/// Builds "value; expires=...; domain=...; path=...; secure" from the non-empty parts. The
		/// first cookie for a name is stored as a string; a second turns the entry into an LSw
		/// holding both, and later ones are appended to it.
		/// </summary>
		public void f(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (listener != null)
			{
				listener.f(name, value, expires, domain, path, secure);
			}
			string cookie = value;
			if (!LBL.BH(expires))
			{
				cookie += "; expires="+expires;
			} 
			if (!LBL.BH(domain))
			{
				cookie += "; domain="+domain;
			}
			if (!LBL.BH(path))
			{
				cookie += "; path="+path;
			}
			if (secure)
			{
				cookie += "; secure";
			}
			if (!D.ContainsKey(name))
			{
				D.Y(name, cookie);
			}
			else if (D.l(name) is LSw)
			{
				((LSw)D.l(name)).Add(cookie);
			}
			else
			{
				LSw cookies = new LSw();
				cookies.Add((string)D.l(name));
				cookies.Add(cookie);			
				D.q(name);
				D.Y(name, cookies);
			}
		}
		public void E(string version, int code, string description)
		{
			if (listener != null)
			{
				listener.E(version, code, description);
			}
			responseVersion = version;
			statusCode = code;
			statusText = description;
		} 
		public void ic(int value)
		{
			if (listener != null)
			{
				listener.ic(value);
			}
		}
		public void b(int direction, long length, int percent, byte[] data)
		{
			if (listener != null)
			{
				listener.b(direction, length, percent, data);
			} 
		}
		public void ir(string line)
		{
			if (listener != null)
			{
				listener.ir(line);
			}
			receivedLines.Add(line);
		}
		/// <summary>
		/// Ltg.S decides acceptance from the current accept value; if it throws, accept is left
		/// unchanged. listener can still override the decision, and the issuer and subject are then
		/// stored in xQ and xB.
		/// </summary>
		public void k(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			try
			{
				accept[0] = Ltg.S(base.q, certificate, accept[0]);
			}
			catch (Exception)
			{
			}
			if (listener != null)
			{
				listener.k(certificate, subject, issuer, status, accept);
			}
			serverCertificate = certificate;
			xQ = issuer;
			xB = subject;
		}
		/// <summary>
		/// Returns a copy resized to size, truncating or zero-padding; e.g. H([1,2,3], 5) gives
		/// [1,2,3,0,0]. All body building grows arrays through this call.
		/// </summary>
		public byte[] H(byte[] source, int size)
		{
			byte[] result = new byte[size];
			int count = (size < source.Length ? size : source.Length);
			for (int j = 0; j < count; j++)
			{
				result[j] = source[j];
			}
			return result;
		}
		/// <summary>
		/// Copies source into target starting at offset, clipped to the room left; e.g. 4 source
		/// bytes at offset 8 of a 10-byte target copy only 2.
		/// </summary>
		public void F(byte[] source, byte[] target, int offset)
		{
			int count = target.Length-offset;
			count = (count < source.Length ? count : source.Length);
			for (int j = 0; j < count; j++)
			{
				target[offset+j] = source[j];
			}
		}
		public string F()
		{
			return cgl;
		}
	}
}
