/*
 * Sends one HTTP request per call to Qp and keeps the response for the inherited accessors. When
 * BfG.s(p.Fx("")) gives text, D builds the response from that mock text and checks the submitted
 * URL, method and body against it; otherwise a Mu client is configured from the inherited fields,
 * sent with the verb picked from base.c, and its body, headers and decoded text are stored in cfu,
 * cfx and cft. The Md event methods pass each event on to listener when one is set, and record
 * status, cookies (into cfw), messages and certificate data. Multipart bodies share one boundary,
 * made lazily by SetBoundary, and file parts appended by aN to W are used by a later "upload"
 * request.
 */
using System;



using System.IO;

namespace almera
{
    /// Implementation of the HTTP interface.
    internal class Bkz : Bkj, Md
    {
      /// <summary>
      /// Returned by u(), which Qp sends as the UserAgent setting.
      /// </summary>
      protected internal string c = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";

      /// <summary>
      /// Holds the encoded certificate last passed to C.
      /// </summary>
      byte[] serverCertificate = null;

      /// <summary>
      /// Static, so every instance shares it: it counts how many NextData steps of the mock option
      /// chain earlier calls to D have used, so each call moves one step further along the chain.
      /// </summary>
      private static int mockDataIndex = 0;

      /// <summary>
      /// Collects every text passed to aU, in arrival order.
      /// </summary>
      BEi messages = new BEi();

      string statusText = "";

      /// <summary>
      /// Together with statusText and httpVersion, filled in by the j, OC and Od events and read by
      /// Ne, Na and NH; it stays 0 until one of those events arrives.
      /// </summary>
      int statusCode = 0;

      /// HTTP version of the response.
      string httpVersion = "1.1";

      /// Receiver the events are forwarded to.
      Md listener = null;

      public Bkz()
      {
      }

      /// Sets the post boundary.
      private void SetBoundary()
      {
         // The tick count makes the boundary differ between instances; base.y holds "--" plus the
         // boundary in the ee encoding, which is the delimiter line every multipart part ends
         // with.
         x = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
         base.y = BfG.BR("--" + x, ee);
      }

      /// Serves the response from the mock data and validates the submitted request against it.
      public void D()
      {
         // The mock text is line-based: an option line holds '|'-separated options, and 1-based
         // line ranges in those options point at the expected request, the response headers and
         // the response body within the same text.
         String mockData = BfG.s(p.Fx(""));

         String newLine = "\r\n";

         String requestType = "xml";

         int headersStart = -1, headersEnd = -1, responseStart = -1, requestStart = -1, requestEnd = -1, responseEnd = -1;

         bool caseSensitive = true;

         // CRLF is preferred, then LF; with neither, no option line is read, every range stays -1,
         // and the response ends up empty.
         if (mockData.IndexOf("\r\n") <= -1)
         {
            if (mockData.IndexOf("\n") > -1)
            {
               newLine = "\n";
            }
            else
            {
               newLine = "";
            }
         }

         // The collection of lines that every range below indexes into.
         String[] lines = BfG.BF(mockData, newLine);

         if (newLine.Length > 0)
         {
            int lineIndex = 0, skipped = 0;

            // Walks the chain of option lines. Options are not reset between lines, so a range set
            // on an earlier line stays unless a later line sets it again, and the URL and method
            // checks run on every line visited.
            while (true)
            {
               if (lineIndex >= lines.Length)
               {
                  throw new BfN("The working line: " + lineIndex + " is greater than file lines.");
               }

               int nextData = -1;

               // Option names are matched case-insensitively after trimming; the value keeps its
               // case. A range value such as "3,5" is split at its first comma.
               string[] options = BfG.BY(lines[lineIndex], '|');

               for (int i = 0; i < options.Length; i++)
               {
                  options[i] = options[i].Trim();

                  if (options[i].ToLower().StartsWith("requestlines="))
                  {
                     options[i] = options[i].Substring(13);

                     if (options[i].IndexOf(",") > 0 && options[i].IndexOf(",") < options[i].Length)
                     {
                        requestStart = BfG.BT(options[i].Substring(0, options[i].IndexOf(",")));
                        requestEnd = BfG.BT(options[i].Substring(options[i].IndexOf(",") + 1));
                     }
                  }
                  else if (options[i].ToLower().StartsWith("responselines="))
                  {
                     options[i] = options[i].Substring(14);

                     if (options[i].IndexOf(",") > 0 && options[i].IndexOf(",") < options[i].Length)
                     {
                        responseStart = BfG.BT(options[i].Substring(0, options[i].IndexOf(",")));
                        responseEnd = BfG.BT(options[i].Substring(options[i].IndexOf(",") + 1));
                     }
                  }
                  else if (options[i].ToLower().StartsWith("responseheaders="))
                  {
                     options[i] = options[i].Substring(16);

                     if (options[i].IndexOf(",") > 0 && options[i].IndexOf(",") < options[i].Length)
                     {
                        headersStart = BfG.BT(options[i].Substring(0, options[i].IndexOf(",")));
                        headersEnd = BfG.BT(options[i].Substring(options[i].IndexOf(",") + 1));
                     }
                  }
                  else if (options[i].ToLower().StartsWith("validaterequest="))
                  {
                     // Any value is accepted here; unsupported types are rejected only when
                     // validation runs.
                     requestType = options[i].Substring(16);
                  }
                  else if (options[i].ToLower().Equals("caseinsensitive"))
                  {
                     caseSensitive = false;
                  }
                  else if (options[i].ToLower().StartsWith("nextdata="))
                  {
                     // NextData is a 1-based line number; lineIndex becomes nextData - 1 further
                     // down.
                     nextData = BfG.BT(options[i].Substring(9));
                  }
                  else if (options[i].ToLower().StartsWith("validateurl="))
                  {
                     String expectedUrl = options[i].Substring(12);

                     // Compared exactly, case included, against this.M.
                     if (!expectedUrl.Equals(this.M))
                     {
                        throw new BfN("The submitted url does not match the expected url.\r\nSubmitted " + this.M + ".\r\nExpected " + expectedUrl);
                     }
                  }
                  else if (options[i].ToLower().StartsWith("validatehttpmethod="))
                  {
                     string expectedMethod = options[i].Substring(19);

                     if (!BvN.k(expectedMethod, base.c))
                     {
                        throw new BfN("The submitted method does not match the expected method. Submitted " + base.c + ". Expected " + expectedMethod + ".");
                     }
                  }
               }

               // A line without NextData ends the walk without moving mockDataIndex, so every
               // later call also stops on this same line.
               if (nextData == -1)
               {
                  break;
               }

               if (skipped == mockDataIndex)
               {
                  mockDataIndex++;
                  break;
               }

               skipped++;

               lineIndex = nextData - 1;
            }
         }

         String expectedRequest = "", response = "";

         bool validateRequest = false;

         // Giving RequestLines is what turns request validation on.
         if (requestEnd > -1 || requestStart > -1)
         {
            validateRequest = true;

            // The range is 1-based and inclusive and must fit within the lines: RequestLines=3,5
            // copies lines[2] to lines[4], each followed by CRLF. A start of 0, an end before the
            // start, or an end beyond the last line throws.
            if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= lines.Length)
            {
               for (int i = requestStart - 1; i < requestEnd; i++)
               {
                  expectedRequest = expectedRequest + lines[i] + "\r\n";
               }
            }
            else
            {
               throw new BfN("There is a problem with the test. Please make sure the RequestLines are set properly.");
            }
         }

         // Each header line must read "Name: value"; the name is lowercased before it goes into
         // cfx, the same way Qp stores real response headers.
         if (headersEnd > -1 || headersStart > -1)
         {
            if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= lines.Length)
            {
               for (int i = headersStart - 1; i < headersEnd; i++)
               {
                  string line = lines[i];

                  try
                  {
                     // A line without ": " leaves IndexOf at -1, and any exception raised while
                     // splitting is turned into the ResponseHeaders error below.
                     string name = BvN.n(line, 0, line.IndexOf(": "));

                     string value = BvN.q(line, line.IndexOf(": ") + 2);

                     cfx.r(name.ToLower(), value);
                  }
                  catch (System.Exception)
                  {
                     throw new BfN("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                  }
               }
            }
            else
            {
               throw new BfN("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
            }
         }

         // Same 1-based inclusive range rule as RequestLines; the lines are joined with CRLF, and
         // that becomes the response.
         if (responseEnd > -1 || responseStart > -1)
         {
            if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= lines.Length)
            {
               for (int i = responseStart - 1; i < responseEnd; i++)
               {
                  response = response + lines[i] + "\r\n";
               }
            }
            else
            {
               throw new BfN("There is a problem with the test. Please make sure the ResponseLines are set properly.");
            }
         }

         if (validateRequest)
         {
            // Once RequestLines are given, an empty submitted body fails before any comparison.
            if (BfG.By(this.N))
            {
               throw new BfN("Component failed to submit postdata when postdata was expected.");
            }

            // Matched case-insensitively: "xml", "json" and "text" are accepted, anything else
            // throws.
            if (requestType.ToLower().Equals("xml"))
            {
               MX actualXml = new MX();

               MX expectedXml = new MX();

               actualXml.X("ResolveXPathOnSet=false");

               expectedXml.X("ResolveXPathOnSet=false");

               actualXml.q(this.N);

               expectedXml.q(expectedRequest);

               // Both documents are placed on path "/[1]" so that CompareXml starts from the same
               // node in each tree.
               actualXml.o("/[1]");

               expectedXml.o("/[1]");

               CompareXml(actualXml, expectedXml, caseSensitive);
            }
            else if (requestType.ToLower().Equals("json"))
            {
               MP actualJson = new MP();

               MP expectedJson = new MP();

               actualJson.X(this.N);

               expectedJson.X(expectedRequest);

               // The JSON pair starts at "/" and is then compared recursively in the same way as
               // XML.
               actualJson.L("/");

               expectedJson.L("/");

               CompareJson(actualJson, expectedJson, caseSensitive);
            }
            else if (requestType.ToLower().Equals("text"))
            {
               // The text comparison ignores surrounding whitespace but is otherwise exact, and
               // does not use the caseinsensitive option.
               if (!expectedRequest.Trim().Equals(this.N.Trim()))
               {
                  throw new BfN("The submitted request text does not match the expected request text.");
               }
            }
            else
            {
               throw new BfN("Unable to validate a request of type " + requestType + ". Only XML, JSON, and TEXT are currently supported.");
            }
         }

         // cft keeps the response as text, and cfu holds the same response converted by BfG.qx,
         // which NN returns.
         cft = response;

         cfu = BfG.qx(response);

         if (listener != null)
         {
            int start = 0;

            // Sends the body to listener.d in chunks of at most 1024 bytes; an empty body sends
            // nothing.
            for (int end = 0; end < cfu.Length; )
            {
               start = end;

               // Example with 2500 bytes: end goes 0 → 1024 → 2048 → 2500, so the chunks are 1024,
               // 1024 and 452 bytes long.
               end += end + 1024 < cfu.Length ? 1024 : cfu.Length - end;

               byte[] chunk = new byte[end - start];

               for (int offset = 0; offset < chunk.Length; offset++)
               {
                  chunk[offset] = cfu[start + offset];
               }

               listener.d(1, end - start, 10, chunk);
            }
         }
      }

      /// Compares the submitted XML element with the expected one, recursing into the children.
      private void CompareXml(MX actual, MX expected, bool caseSensitive)
      {
         // The caseinsensitive option applies to element names, prefixes, attribute names and
         // attribute prefixes only; attribute values and element values are always compared
         // exactly.
         if (!(!caseSensitive && expected.o().ToLower().Equals(actual.o().ToLower()) || caseSensitive && expected.o().Equals(actual.o())))
         {
            throw new BfN("Element names do not match. Expected " + expected.o() + " but found " + actual.o());
         }

         if (!(!caseSensitive && expected.r().ToLower().Equals(actual.r().ToLower()) || caseSensitive && expected.r().Equals(actual.r())))
         {
            throw new BfN("Prefixes do not match. For element " + expected.o() + " expected prefix " + expected.r() + " but found " + actual.r());
         }

         // The child and attribute counts must be equal before any attribute is compared, so the
         // loop below can read index i on both sides.
         if (expected.A() != actual.A())
         {
            throw new BfN("Children count does not match for element " + expected.o() + ".");
         }

         if (expected.s() != actual.s())
         {
            throw new BfN("Attribute count does not match for element " + expected.o() + ".");
         }

         for (int index = 0; index < expected.s(); index++)
         {
            // Attributes are paired by position, not by name, so the same attributes in a
            // different order do not match.
            if (!(caseSensitive && expected.h(index).Equals(actual.h(index)) || !caseSensitive && expected.h(index).ToLower().Equals(actual.h(index).ToLower())))
            {
               throw new BfN("Attributes do not match for element " + expected.o() + ". Expected attribute named " + expected.h(index) + " but instead found " + actual.h(index) + ".");
            }

            if (!(caseSensitive && expected.u(index).Equals(actual.u(index)) || !caseSensitive && expected.u(index).ToLower().Equals(actual.u(index).ToLower())))
            {
               throw new BfN("Attribute prefixes do not match for element " + expected.o() + " attribute " + expected.h(index) + ". Expected prefix " + expected.u(index) + " but instead found " + actual.u(index) + ".");
            }

            if (!expected.t(index).Equals(actual.t(index)))
            {
               throw new BfN("Attribute values do not match for element " + expected.o() + " attribute " + expected.h(index) + ". Expected value " + expected.t(index) + " but instead found " + actual.t(index) + ".");
            }
         }

         // An expected value of "*" accepts any submitted value; this wildcard exists only for XML
         // element values.
         if (!(expected.q() == "*" || expected.q().Equals(actual.q())))
         {
            throw new BfN("Element values do not match. Expected element " + expected.o() + " to have value " + expected.q() + ", but instead found " + actual.q() + ".");
         }

         // Both cursors go down to the same child path and are restored afterwards. Example: from
         // "/[1]" with two children, "/[1]/[1]" and "/[1]/[2]" are compared, and each path is
         // built from the parent path.
         for (int child = 0; child < expected.A(); child++)
         {
            String path = expected.J();

            expected.o(path + "/[" + (child + 1) + "]");

            actual.o(path + "/[" + (child + 1) + "]");

            CompareXml(actual, expected, caseSensitive);

            expected.o(path);

            actual.o(path);
         }
      }

      /// Compares the submitted JSON element with the expected one, recursing into the children.
      private void CompareJson(MP actual, MP expected, bool caseSensitive)
      {
         // Only the element name uses the caseinsensitive option; the value check below is exact
         // and has no wildcard.
         if (!(!caseSensitive && expected.q().ToLower().Equals(actual.q().ToLower()) || caseSensitive && expected.q().Equals(actual.q())))
         {
            throw new BfN("Element names do not match. Expected " + expected.q() + " but found " + actual.q());
         }

         if (expected.b() != actual.b())
         {
            throw new BfN("Children count does not match for element " + expected.q() + ".");
         }

         if (!expected.k().Equals(actual.k()))
         {
            throw new BfN("Element values do not match. Expected element " + expected.q() + " to have value " + expected.k() + ", but instead found " + actual.k() + ".");
         }

         // Walks the children by position in both trees, restoring the parent path after each so
         // the next sibling's path is built from it.
         for (int child = 0; child < expected.b(); child++)
         {
            String path = expected.J();

            expected.L(path + "/[" + (child + 1) + "]");

            actual.L(path + "/[" + (child + 1) + "]");

            CompareJson(actual, expected, caseSensitive);

            expected.L(path);

            actual.L(path);
         }
      }

      /// <summary>
      /// Internal implementation of the SubmitRequest function.
      /// </summary>
      protected internal override void Qp()
      {
         // Any mock text switches the whole request to D, so no network client is created.
         if (!BfG.By(p.Fx("")))
         {
            D();
         }
         else
         {
            // The client sends its events back to this instance, so the Md methods below fill in
            // status, cookies and messages during the request.
            Mu client = new Mu((Md)this);

            client.rd("OutBufferSize=0x10100");

            client.rd("InBufferSize=0x10100");

            client.rd("SynchronizeEvents=false");

            client.rd("SSLIncludeCertChain=True");

            // UsePlatformHTTP is read from p.Fx with a default of false.
            bool usePlatformHttp = BfG.u(p.Fx("UsePlatformHTTP"), false);

            if (usePlatformHttp)
            {
               client.rd("UsePlatformHTTPClient=true");
            }

            if (cgb)
            {
               client.rd("UseManagedSecurityAPI=true");
            }

            client.r(true);

            client.rd("UserAgent=" + u());

            if (!BfG.By(eM))
            {
               client.rd("RecordToFile=\"" + eM + "\"");
            }

            if (!BfG.By(eO))
            {
               client.rd("Authorization=\"" + eO + "\"");
            }

            // Raw settings in base.G are passed after the fixed settings above.
            if (base.G != null && base.G.Length > 0)
            {
               for (int i = 0; i < base.G.Length; i++)
               {
                  client.rd(base.G[i]);
               }
            }

            // The response text, cookies and headers are reset for each request, so nothing from
            // an earlier response carries over.
            cft = null;

            cfw = new BEz();

            cfx = new BEz();

            client.rU(this.M);

            // Scheme names are matched with BvN.k; a name not listed here leaves client.J
            // uncalled.
            if (!BfG.By(base.q))
            {
               if (BvN.k(base.q, "basic"))
               {
                  client.J(0);
               }
               else if (BvN.k(base.q, "digest"))
               {
                  client.J(1);
               }
               else if (BvN.k(base.q, "none"))
               {
                  client.J(3);
               }
               else if (BvN.k(base.q, "ntlm"))
               {
                  client.J(4);
               }
               else if (BvN.k(base.q, "negotiate"))
               {
                  client.J(5);
               }
            }

            if (!BfG.By(cfo))
            {
               client.rd("KerberosSPN=\"" + cfo + "\"");
            }

            // For a POST with z set to "querystring", base.c itself becomes "get", so this request
            // and every later one on this instance take the GET path, with the form variables
            // appended to the URL.
            if (BvN.k(base.c, "post"))
            {
               if (!BfG.By(z) && BvN.k(z, "querystring"))
               {
                  base.c = "get";

                  client.rU(this.M + "?" + this.P(cfy));
               }
            }

            // The HTTP version sent is base.t; httpVersion is only the value reported back by the
            // j event.
            client.rd("HTTPVersion=" + base.t);

            // When eg is set, the stream BfG.i opens from it is handed to client.rW; a failure
            // opening it is rethrown as BfN with the same message.
            if (eg != null)
            {
               System.IO.Stream stream = null;

               try
               {
                  stream = BfG.i(p, eg);
               }
               catch (Exception ex)
               {
                  throw new BfN(ex.Message);
               }

               client.rW(stream);
            }

            // The same cfv flag also makes OB accept the event and clear the headers and cookies
            // collected so far.
            if (cfv)
            {
               client.q(1);
            }
            else
            {
               client.q(0);
            }

            // Custom request headers are sent by name from cfr.
            if (cfr != null && cfr.t() > 0)
            {
               BET headerNames = cfr.i();

               while (headerNames.FS())
               {
                  string headerName = (string)headerNames.FR();

                  client.o(headerName, (string)cfr.h(headerName));
               }
            }

            // Cookies are joined as "name: value" lines, and an empty value is sent as two quote
            // marks. Example: sid=abc and t="" become "sid: abc\r\nt: \"\"".
            if (cfn != null && cfn.t() > 0)
            {
               BvT cookies = new BvT();

               BET cookieNames = cfn.i();

               while (cookieNames.FS())
               {
                  string cookieName = (string)cookieNames.FR();

                  string cookieValue = (string)cfn.h(cookieName);

                  cookies.NK(cookieName);

                  cookies.NK(": ");

                  if (BfG.By(cookieValue))
                  {
                     cookies.NK("\"\"");
                  }
                  else
                  {
                     cookies.NK(cookieValue);
                  }

                  cookies.NK("\r\n");
               }

               // The final two characters, the CRLF after the last cookie, are cut before the text
               // goes to client.ri.
               client.ri(cookies.ToString().Substring(0, cookies.J() - 2));
            }

            if (!BfG.By(l))
            {
               client.n(l);
            }

            client.rt(cfs);

            if (!BfG.By(eb))
            {
               client.rl(eb);
            }

            if (!BfG.By(e))
            {
               client.rA(e);
            }

            if (!BfG.By(b))
            {
               client.rr(b);
            }

            // When base.O is "true", the explicit proxy block below is skipped entirely.
            if (base.O.Equals("true"))
            {
               client.rd("RaiseProxyReadErrors=false");

               client.rf(true);
            }

            // The proxy auth and SSL names map to fixed numbers; a name that is not listed leaves
            // the matching client call out.
            if (!BfG.By(cfp) && !base.O.Equals("true"))
            {
               client.u(cfp, cfq);

               string proxyAuthScheme = this.Nj();

               if (!BfG.By(proxyAuthScheme))
               {
                  if (BvN.k(proxyAuthScheme, "basic"))
                  {
                     client.rB(0);
                  }
                  else if (BvN.k(proxyAuthScheme, "digest"))
                  {
                     client.rB(1);
                  }
                  else if (BvN.k(proxyAuthScheme, "proprietary"))
                  {
                     client.rB(2);
                  }
                  else if (BvN.k(proxyAuthScheme, "none"))
                  {
                     client.rB(3);
                  }
                  else if (BvN.k(proxyAuthScheme, "ntlm"))
                  {
                     client.rB(4);
                  }
                  else if (BvN.k(proxyAuthScheme, "negotiate"))
                  {
                     client.rB(5);
                  }
               }

               if (!BfG.By(this.a))
               {
                  client.rV(this.a);
               }

               if (!BfG.By(Y))
               {
                  client.rE(Y);
               }

               string proxyAuthorization = Nl();

               if (!BfG.By(proxyAuthorization))
               {
                  client.rd("ProxyAuthorization=" + proxyAuthorization);
               }

               string proxySsl = NZ();

               if (BvN.k(proxySsl, "auto"))
               {
                  client.rk(0);
               }
               else if (BvN.k(proxySsl, "always"))
               {
                  client.rk(1);
               }
               else if (BvN.k(proxySsl, "never"))
               {
                  client.rk(2);
               }
               else if (BvN.k(proxySsl, "tunnel"))
               {
                  client.rk(3);
               }
            }

            // The firewall settings are applied only when Qw() gives a server; the user and
            // password go in only when a firewall user is set.
            string firewallServer = Qw();

            if (!BfG.By(firewallServer))
            {
               client.r();

               client.t(Qw());

               client.A(QO());

               string firewallUser = Qe();

               if (!BfG.By(firewallUser))
               {
                  client.G(firewallUser);

                  client.m(this.QH());
               }

               string firewallType = this.Qa();

               if (BvN.k(firewallType, "none"))
               {
                  client.k(0);
               }
               else if (BvN.k(firewallType, "tunnel"))
               {
                  client.k(1);
               }
               else if (BvN.k(firewallType, "socks4"))
               {
                  client.k(2);
               }
               else if (BvN.k(firewallType, "socks5"))
               {
                  client.k(3);
               }
            }

            // The default body is this.N encoded with ee; the PATCH, PUT and plain POST branches
            // send it, and both multipart branches replace it.
            byte[] body = BfG.BR(this.N, ee);

            // PATCH, PUT and POST send base.I as the content type, except in the multipart
            // branches, which set their own.
            if (BvN.k(base.c, "patch"))
            {
               client.W("PATCH");

               client.E(base.I);

               client.rJ(body);
            }
            else if (BvN.k(base.c, "put"))
            {
               client.W("PUT");

               client.E(base.I);

               client.rJ(body);
            }
            else if (BvN.k(base.c, "post"))
            {
               client.E(base.I);

               // Reached only when base.c was not changed to "get" above.
               if (BvN.k(z, "querystring"))
               {
                  client.rU(this.M + "?" + this.P(cfy));

                  client.W("GET");
               }
               else if (BvN.k(z, "multipartformdata"))
               {
                  // The boundary is created once and then reused by later multipart requests on
                  // this instance.
                  if (BfG.By(x))
                  {
                     SetBoundary();
                  }

                  client.W("POST");

                  client.E("multipart/form-data; boundary=\"" + x + "\"");

                  // The multipart body starts with a single LF (10) and then the delimiter line;
                  // the upload branch has no such leading LF.
                  body = new byte[] { 10 };

                  int offset = body.Length;

                  // G grows the array while keeping its contents, and q then copies the delimiter
                  // in after the LF.
                  body = G(body, body.Length + base.y.Length + 1);

                  q(base.y, body, offset);

                  body[body.Length - 1] = 10;

                  byte[] formData = BfG.BR(BuildFormData(cfy), ee);

                  offset = body.Length;

                  body = G(body, body.Length + formData.Length);

                  q(formData, body, offset);

                  // The last byte is the LF after the final delimiter: it is overwritten with '-'
                  // (45) and "-\n" is added, giving the closing "--boundary--\n". Example with
                  // a=1: "\n--B\nContent-Disposition: form-data; name=\"a\"\n\n1\n--B--\n".
                  int last = body.Length;

                  body = G(body, last + 2);

                  body[last - 1] = 45;

                  body[last] = 45;

                  body[last + 1] = 10;

                  client.rJ(body);
               }
               else
               {
                  client.W("POST");

                  // An empty POST body falls back to the URL-encoded form variables from cfy.
                  if (body == null || body.Length == 0)
                  {
                     body = BfG.BR(this.P(cfy), ee);
                  }

                  // When the value from client.v() is empty or still has the multipart boundary
                  // prefix this class makes, the form-urlencoded type is set instead.
                  string contentType = client.v();

                  if (BfG.By(contentType)
                      || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService."))
                  {
                     client.E("application/x-www-form-urlencoded");
                  }

                  client.rJ(body);
               }
            }
            else if (BvN.k(base.c, "get"))
            {
               client.W("GET");
            }
            else if (BvN.k(base.c, "delete"))
            {
               client.W("DELETE");
            }
            else if (BvN.k(base.c, "upload"))
            {
               // The upload body is the delimiter line, then the form variables (only when E is
               // non-empty), then the file parts that aN collected in W, each ending in a
               // delimiter line.
               if (BfG.By(x))
               {
                  SetBoundary();
               }

               client.W("POST");

               client.E("multipart/form-data; boundary=\"" + x + "\"");

               byte[] upload = new byte[0];

               upload = G(upload, base.y.Length + 1);

               q(base.y, upload, 0);

               upload[base.y.Length] = 10;

               if (E != null && E.Length > 0)
               {
                  int offset = upload.Length;

                  byte[] formData = BfG.BR(BuildFormData(cfy), ee);

                  upload = G(upload, upload.Length + formData.Length);

                  q(formData, upload, offset);
               }

               if (W != null && W.Length > 0)
               {
                  int offset = upload.Length;

                  upload = G(upload, upload.Length + W.Length);

                  q(W, upload, offset);
               }

               // Same closing trick as the multipart POST: the final LF becomes '-', and "-\n"
               // follows.
               int last = upload.Length;

               upload = G(upload, last + 2);

               upload[last - 1] = 45;

               upload[last] = 45;

               upload[last + 1] = 10;

               client.rJ(upload);
            }

            // Failures while sending or reading are wrapped as BfN in the catch block; the finally
            // block always logs (when eU is set) and disposes the client.
            try
            {
               client.rm(0L);

               if (!BfG.By(eU))
               {
                  BfW.v(eU).q(2, "[Request] {0} {1}", new string[] { base.c.ToUpper(), client.b() });
               }

               // GET, HEAD and PUT each have their own send call; every other verb, including
               // PATCH, DELETE, POST and upload, goes through client.rq.
               if (BvN.k(base.c, "get"))
               {
                  client.rG(client.b());
               }
               else if (BvN.k(base.c, "head"))
               {
                  client.rO(client.b());
               }
               else if (BvN.k(base.c, "put"))
               {
                  client.rH(client.b());
               }
               else
               {
                  client.rq(client.b());
               }

               // cfu holds the raw body bytes and cft the decoded text below.
               cfu = client.A();

               string[] headerLines = BfG.BF(client.X(), "\r\n");

               for (int i = 0; i < headerLines.Length; i++)
               {
                  string headerName = headerLines[i];

                  if (headerName.IndexOf(": ") > -1)
                  {
                     string headerValue = BvN.q(headerName, headerName.IndexOf(": ") + 2);

                     headerName = BvN.n(headerName, 0, headerName.IndexOf(": "));

                     if (!BvN.k(headerName, "Set-Cookie"))
                     {
                        cfx.r(headerName.ToLower(), headerValue);
                     }
                  }
               }

               // The charset is taken from the stored content-type header; an empty charset, or
               // one that fails to decode, falls back to the ee encoding.
               string charset = t(NI());

               if (!BfG.By(charset))
               {
                  try
                  {
                     cft = BfG.Bk(cfu, charset);
                  }
                  catch (System.Exception)
                  {
                     cft = BfG.Bk(cfu, ee);
                  }
               }
               else
               {
                  cft = BfG.Bk(cfu, ee);
               }
            }
            catch (System.Exception ex)
            {
               // Even on failure, whatever response body the client holds is decoded into cft
               // before the exception goes up.
               cft = BfG.Bk(client.A(), ee);

               throw new BfN(ex);
            }
            finally
            {
               // Logging runs in finally, so a failed request is logged too, with a request entry
               // and a response entry.
               if (!BfG.By(eU))
               {
                  BfW.v(eU).q(2, "[Response] {0}", new string[] { client.q() });

                  BvT log = new BvT();

                  if (!BfG.By(ep))
                  {
                     log.NK("\t[Connection: ").NK(ep).NK("]\t");
                  }

                  log.NK("[Request]\r\n[HTTP Headers]\r\n");

                  log.NK("HTTP Auth Scheme: ").NK(client.i());

                  log.NK("\r\nUser: ").NK(client.f());

                  // The password goes through BfG.A before it is written to the log.
                  log.NK("\r\nPassword: ").NK(BfG.A(client.L(), ".", "*")).NK("\r\n");

                  // The log text treats an auth scheme value of 4 as NTLM; the 401 note uses the
                  // status code recorded by the events during this request.
                  if (client.i() == 4 && BfG.By(client.f()) && BfG.By(client.L()))
                  {
                     log.NK("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");

                     if (statusCode == 401)
                     {
                        log.NK("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                     }
                  }

                  // Sent headers pass through MaskAuthorizationHeaders so credential header values
                  // do not appear in the log.
                  log.NK(MaskAuthorizationHeaders(Convert.ToString(client.rd("SentHeaders"))));

                  // Bodies are logged only when B is set or cga is 4 or higher; the same rule
                  // applies to the response body below.
                  if (B || cga >= 4)
                  {
                     byte[] requestBody = client.o();

                     if (requestBody != null)
                     {
                        log.NK(BfG.qy(requestBody));
                     }
                  }

                  log.NK("\r\n");

                  BfW.v(eU).o(3, log.ToString());

                  // The same buffer is reused for the response entry after log.t(0).
                  log.t(0);

                  if (!BfG.By(ep))
                  {
                     log.NK("\t[Connection: " + ep + "]\t");
                  }

                  log.NK("[Response]\r\n[HTTP Headers]\r\n").NK(client.q()).NK("\r\n").NK(client.X());

                  if (B || cga >= 4)
                  {
                     byte[] responseBody = client.A();

                     if (responseBody != null)
                     {
                        log.NK(BfG.qy(responseBody));
                     }
                  }

                  BfW.v(eU).o(3, log.ToString());
               }

               // The client is disposed on every path, success or failure.
               client.Dispose();
            }
         }
      }

      /// Replaces the values of authorization headers so that credentials do not reach the log.
      private static string MaskAuthorizationHeaders(string headers)
      {
         // Null and empty input are returned unchanged.
         if (string.IsNullOrEmpty(headers))
         {
            return headers;
         }

         // Only the header value is replaced. Example: "Authorization: Basic abc" becomes
         // "Authorization: ********"; the name keeps its case, and other lines are untouched.
         string[] headerLines = headers.Split(new string[] { "\r\n" }, StringSplitOptions.None);

         for (int i = 0; i < headerLines.Length; i++)
         {
            int colon = headerLines[i].IndexOf(':');

            // A line with no colon, or one that starts with a colon, is left as it is.
            if (colon > 0)
            {
               string name = headerLines[i].Substring(0, colon).Trim();

               if (name.Equals("Authorization", StringComparison.OrdinalIgnoreCase) || name.Equals("Proxy-Authorization", StringComparison.OrdinalIgnoreCase))
               {
                  headerLines[i] = headerLines[i].Substring(0, colon + 1) + " ********";
               }
            }
         }

         return string.Join("\r\n", headerLines);
      }

      /// Returns the charset named in a content type, or an empty string.
      public string t(string contentType)
      {
         string charset = "";

         // Null or empty input gives "".
         if (!(contentType == null || contentType == ""))
         {
            string[] parts = BvN.P(contentType, ";");

            for (int i = 0; i < parts.Length; i++)
            {
               string part = parts[i].Trim();

               // Parts are split on ';' and trimmed. Example: "text/html; charset=UTF-8" gives
               // "UTF-8".
               if (part.ToLower().StartsWith("charset"))
               {
                  string[] pair = BvN.P(part, "=");

                  // A charset part without exactly one '=' is skipped, and the search goes on with
                  // the next part.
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
      /// Builds the status line from the values the events recorded, such as "HTTP/1.1 200 OK";
      /// before any response it reads "HTTP/1.1 0 ".
      /// </summary>
      public override string Ne()
      {
         BvT line = new BvT();

         line.NK("HTTP/");

         line.NK(httpVersion);

         line.NK(" ");

         line.NK(statusCode);

         line.NK(" ");

         line.NK(statusText);

         return line.ToString();
      }

      /// <summary>
      /// Builds the same status line as Ne.
      /// </summary>
      public override string Na()
      {
         BvT line = new BvT();

         line.NK("HTTP/");

         line.NK(httpVersion);

         line.NK(" ");

         line.NK(statusCode);

         line.NK(" ");

         line.NK(statusText);

         return line.ToString();
      }

      public override int NH()
      {
         return statusCode;
      }

      /// <summary>
      /// Looks up the lowercased key that both D and Qp use; null when the header is absent or not
      /// stored as a string.
      /// </summary>
      public override string NI()
      {
         object contentType = cfx.h("content-type");

         if (contentType is string)
         {
            return (string)contentType;
         }

         return null;
      }

      public override string NF()
      {
         return cft;
      }

      public override byte[] NN()
      {
         return cfu;
      }

      public override System.IO.Stream NQ()
      {
         // Null until a response text exists; otherwise the text is encoded again with ee into a
         // new MemoryStream on each call.
         if (cft == null)
         {
            return null;
         }

         return new System.IO.MemoryStream(BfG.BR(cft, ee));
      }

      /// Builds the multipart form data for the given form variables.
      private string BuildFormData(BEz variables)
      {
         BvT data = new BvT();

         BET names = variables.i();

         while (names.FS())
         {
            string name = (string)names.FR();

            // Each part is its header, a blank line, the value from BfG.Br, an LF, the delimiter
            // line and another LF, so every part closes with a delimiter and the callers turn the
            // last one into the closing delimiter.
            string header = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";

            // The boundary is made before its first use, since base.y is appended just below.
            if (BfG.By(x))
            {
               SetBoundary();
            }

            data.NK(header);

            data.NK(BfG.Br((string)variables.h(name)));

            data.NK('\n');

            data.NK(BfG.Bk(base.y, ee));

            data.NK('\n');
         }

         return data.ToString();
      }

      /// <summary>
      /// Appends one file part to W: the part header, the file bytes, then LF, the delimiter and
      /// LF; W must already exist, because its length is read first.
      /// </summary>
      public override void aN(string name, string fileName)
      {
         string header = "Content-Disposition: form-data; name=\"" + name + "\"; filename=\"" + fileName + "\"\nContent-Type: application/octet-stream\n\n";

         // offset marks the length before this part, so a failed read can cut W back to it.
         int offset = W.Length;

         if (BfG.By(x))
         {
            SetBoundary();
         }

         byte[] headerBytes = BfG.BR(header, ee);

         W = G(W, W.Length + headerBytes.Length);

         q(headerBytes, W, offset);

         byte[] content = new byte[0];

         try
         {
            // A failed read cuts off the header just added, so W keeps only complete parts.
            content = BfG.v(p, fileName);
         }
         catch (System.Exception ex)
         {
            W = G(W, offset);

            throw new BfN(ex);
         }

         offset = W.Length;

         W = G(W, W.Length + content.Length);

         q(content, W, offset);

         offset = W.Length;

         // Example: W starts empty, the header is 100 bytes, the file 50 and the delimiter 60, so
         // W grows to 100, then 150, then 212, with LFs at indexes 150 and 211.
         W = G(W, W.Length + base.y.Length + 2);

         W[offset] = 10;

         q(base.y, W, offset + 1);

         W[base.y.Length + offset + 1] = 10;
      }

      /// <summary>
      /// The status code and text are recorded after listener has been notified.
      /// </summary>
      public void OC(int code, string description)
      {
         if (listener != null)
         {
            listener.OC(code, description);
         }

         statusCode = code;

         statusText = description;
      }

      /// <summary>
      /// Forwarded to listener only; nothing is recorded here.
      /// </summary>
      public void V(string name, int code, string description)
      {
         if (listener != null)
         {
            listener.V(name, code, description);
         }
      }

      public void OM(int code, string description)
      {
         if (listener != null)
         {
            listener.OM(code, description);
         }
      }

      public void aS(int value)
      {
         if (listener != null)
         {
            listener.aS(value);
         }
      }

      /// <summary>
      /// The status is recorded only when BfG.y() is false.
      /// </summary>
      public void Od(int code, string description)
      {
         if (listener != null)
         {
            listener.Od(code, description);
         }

         if (!BfG.y())
         {
            statusCode = code;

            statusText = description;
         }
      }

      public void Op(string name, string value)
      {
         if (listener != null)
         {
            listener.Op(name, value);
         }
      }

      /// <summary>
      /// listener sees the event first; after that, if cfv is true, the accept flag is forced on
      /// and the headers and cookies collected so far are cleared.
      /// </summary>
      public void OB(string location, bool[] accept)
      {
         if (listener != null)
         {
            listener.OB(location, accept);
         }

         if (cfv)
         {
            accept[0] = true;

            cfx.Clear();

            cfw.Clear();
         }
      }

      public void I(string name, string value, string expires, string domain, string path, bool secure)
      {
         if (listener != null)
         {
            listener.I(name, value, expires, domain, path, secure);
         }

         // Builds "value; expires=...; domain=...; path=...; secure", with each attribute present
         // only when it is given.
         string cookie = value;

         if (!BfG.By(expires))
         {
            cookie = cookie + "; expires=" + expires;
         }

         if (!BfG.By(domain))
         {
            cookie = cookie + "; domain=" + domain;
         }

         if (!BfG.By(path))
         {
            cookie = cookie + "; path=" + path;
         }

         if (secure)
         {
            cookie += "; secure";
         }

         // The first cookie with a name is stored as a string; a second turns the entry into a BEi
         // list holding both, and later ones are added to that list.
         if (!cfw.ContainsKey(name))
         {
            cfw.r(name, cookie);
         }
         else if (cfw.h(name) is BEi)
         {
            ((BEi)cfw.h(name)).Add(cookie);
         }
         else
         {
            BEi cookies = new BEi();

            cookies.Add((string)cfw.h(name));

            cookies.Add(cookie);

            cfw.u(name);

            cfw.r(name, cookies);
         }
      }

      /// <summary>
      /// Records the version, code and text reported for the response status line, which Ne and Na
      /// return.
      /// </summary>
      public void j(string version, int code, string description)
      {
         if (listener != null)
         {
            listener.j(version, code, description);
         }

         httpVersion = version;

         statusCode = code;

         statusText = description;
      }

      public void ax(int value)
      {
         if (listener != null)
         {
            listener.ax(value);
         }
      }

      public void d(int direction, long bytesTransferred, int percentDone, byte[] text)
      {
         if (listener != null)
         {
            listener.d(direction, bytesTransferred, percentDone, text);
         }
      }

      /// <summary>
      /// Forwards the message, then adds it to messages.
      /// </summary>
      public void aU(string message)
      {
         if (listener != null)
         {
            listener.aU(message);
         }

         messages.Add(message);
      }

      public void C(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
      {
         // BTW.P gets the first say on accepting the certificate; if it throws, accept[0] keeps
         // its incoming value, and listener can still change it afterwards.
         try
         {
            accept[0] = BTW.P(p, certEncoded, accept[0]);
         }
         catch (Exception)
         {
         }

         if (listener != null)
         {
            listener.C(certEncoded, certSubject, certIssuer, status, accept);
         }

         // The certificate, issuer (eq) and subject (ed) are stored whether or not it was
         // accepted.
         serverCertificate = certEncoded;

         eq = certIssuer;

         ed = certSubject;
      }

      /// Returns a copy of the array resized to the given length.
      public byte[] G(byte[] source, int length)
      {
         byte[] result = new byte[length];

         // Truncates or pads with zeros: G([1,2,3], 5) gives [1,2,3,0,0], and G([1,2,3], 2) gives
         // [1,2].
         int count = length < source.Length ? length : source.Length;

         for (int i = 0; i < count; i++)
         {
            result[i] = source[i];
         }

         return result;
      }

      /// Copies the source bytes into the target array starting at the given offset.
      public void q(byte[] source, byte[] target, int offset)
      {
         // Copies only what fits after offset: with a 5-byte target, offset 3 and a 4-byte source,
         // 2 bytes are copied and the rest are dropped.
         int count = target.Length - offset;

         count = count < source.Length ? count : source.Length;

         for (int i = 0; i < count; i++)
         {
            target[offset + i] = source[i];
         }
      }

      /// <summary>
      /// Returns c; Qp sends it as the UserAgent.
      /// </summary>
      public string u()
      {
         return c;
      }
   }
}
