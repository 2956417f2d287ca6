/*
 * Sends an HTTP request built from inherited settings through an nD client, or replays a canned
 * exchange from a test file, and then serves status, headers, cookies and body through the
 * overrides below. eU is the entry point: depending on Scj.Qk of the __httptestfile setting, it
 * either configures nD, builds the body for the chosen method, sends it and fills cnq, cnp and
 * cns, or calls G, which parses the test file, checks the submitted request and fills the same
 * fields. This instance is handed to nD as its nc, and the nc methods here record status, cookies
 * and certificate details before or after forwarding to eventListener. Multipart bodies are
 * assembled byte by byte with E and G around the delimiter that CreateBoundary produces. A static
 * counter makes successive G calls step through the file's data blocks.
 */
using System;

namespace dyo150f {
    internal class Sji: SjP, nc {
        /// <summary>
        /// Returned by o() and sent as the UserAgent option of every live request.
        /// </summary>
        protected internal string cob = "EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip";
        /// <summary>
        /// Last encoded certificate passed to O.
        /// </summary>
        byte[] certificateData = null;
        /// <summary>
        /// Every text passed to ht is appended here in arrival order.
        /// </summary>
        SbO recordedLines = new SbO();
        /// <summary>
        /// statusDescription, statusCode and httpVersion are filled by pc, pU and Z and read back
        /// by Nh, Nq and Na; httpVersion starts at 1.1 until Z reports one.
        /// </summary>
        string statusDescription = "";
        int statusCode = 0;
        string httpVersion = "1.1";
        /// <summary>
        /// Each nc callback below forwards to this listener when it is not null; G also feeds it
        /// replayed response chunks.
        /// </summary>
        nc eventListener = null;

        public Sji() {
        }
        
        /// <summary>
        /// Builds D from the current DateTime ticks between two fixed markers, so each call yields
        /// a new value. cnw is "--" plus D encoded with oo, the delimiter bytes written between
        /// multipart parts. The fixed prefix is what the post branch of eU checks to recognise a
        /// content type left by an earlier multipart body.
        /// </summary>
        void CreateBoundary() {
            this.D = "####MelmeTro.IHttpService." + Convert.ToString(DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            cnw = Scj.QS("--" + this.D, oo);
        }
        
        /// <summary>
        /// Replays one data block of the test file in place of a network request: header lines of
        /// options select 1-based line ranges for the expected request, response headers and
        /// response body, the submitted request is checked against the expected text, and the
        /// response lines become cnp and cnq.
        /// </summary>
        public void G() {
            string testData = Scj.S(base.C.Nb("__httptestfile"));
            // CRLF is preferred, then LF; with neither, lineBreak stays empty, the option walk
            // below is skipped, every range stays -1, and the replayed response is empty.
            string lineBreak = "\r\n";
            if(testData.IndexOf("\r\n") <= -1) {
                if(testData.IndexOf("\n") > -1) {
                    lineBreak = "\n";
                }
                else {
                    lineBreak = "";
                }
            }
            
            string validationType = "xml";
            // -1 means the range was not given; a given range holds 1-based inclusive line numbers
            // of the file.
            int headerStart = -1, headerEnd = -1, requestStart = -1, requestEnd = -1, responseStart = -1, responseEnd = -1;
            bool caseSensitive = true;
            string[] lines = Scj.Qy(testData, lineBreak);
            
            if (lineBreak.Length > 0) {
                int lineIndex = 0, callIndex = 0;
                
                while(true) {
                    if (!(lineIndex < lines.Length)) {
                        throw new ScM("The working line: " + lineIndex + " is greater than file lines.");
                    }
                        
                    int nextData = -1;
                    // Options on a header line are separated by '|', trimmed, and matched on key
                    // without regard to case; only the key is lowered, the value keeps its case.
                    string[] options = Scj.Qt(lines[lineIndex], '|');
                    
                    for(int i = 0; i < options.Length ; i++) {
                        options[i] = options[i].Trim();
                        if (options[i].ToLower().StartsWith("requestlines=")) {
                            options[i] = options[i].Substring(13);
                            // The value needs a comma after its first character: with start 3 and
                            // end 5 parsed from "3,5" the range is set, while "5" or ",5" leaves
                            // it at -1.
                            if ((options[i].IndexOf(",") > 0) && (options[i].IndexOf(",") < options[i].Length)) {
                                requestStart = Scj.Qt(options[i].Substring(0, options[i].IndexOf(",")));
                                requestEnd = Scj.Qt(options[i].Substring(options[i].IndexOf(",") + 1));
                            }
                        } else if (options[i].ToLower().StartsWith("responselines=")) {
                            options[i] = options[i].Substring(14);
                            if ((options[i].IndexOf(",") > 0) && (options[i].IndexOf(",") < options[i].Length)) {
                                responseStart = Scj.Qt(options[i].Substring(0, options[i].IndexOf(",")));
                                responseEnd = Scj.Qt(options[i].Substring(options[i].IndexOf(",") + 1));
                            }
                        } else if (options[i].ToLower().StartsWith("responseheaders=")) {
                            options[i] = options[i].Substring(16);
                            if ((options[i].IndexOf(",") > 0) && (options[i].IndexOf(",") < options[i].Length)) {
                                headerStart = Scj.Qt(options[i].Substring(0, options[i].IndexOf(",")));
                                headerEnd = Scj.Qt(options[i].Substring(options[i].IndexOf(",") + 1));
                            }
                        } else if (options[i].ToLower().StartsWith("validaterequest=")) {
                            validationType = options[i].Substring(16);
                        } else if (options[i].ToLower().Equals("caseinsensitive")) {
                            caseSensitive = false;
                        } else if (options[i].ToLower().StartsWith("nextdata=")) {
                            nextData = Scj.Qt(options[i].Substring(9));
                        } else if (options[i].ToLower().StartsWith("validateurl=")) {
                            // validateurl and validatehttpmethod check at once and throw on
                            // mismatch, before any range is read.
                            string expectedUrl = options[i].Substring(12);
                            if (!(expectedUrl.Equals(U))) {
                                throw new ScM("The submitted url does not match the expected url.\r\nSubmitted " + U + ".\r\nExpected " + expectedUrl);
                            }
                        } else if (options[i].ToLower().StartsWith("validatehttpmethod=")) {
                            string expectedMethod = options[i].Substring(19);
                            if (!(Sun.R(expectedMethod, base.m))) {
                                throw new ScM("The submitted method does not match the expected method. Submitted " + base.m + ". Expected " + expectedMethod + ".");
                            }
                        }
                    }
                    
                    //break once there is no further data block
                    if(nextData == -1) {
                        break;
                    }
                    
                    // When callIndex reaches the static counter this block serves the current
                    // call, and the counter advances so the next G call goes one block further. A
                    // last block without nextdata breaks earlier without advancing, so later calls
                    // keep replaying it.
                    if (callIndex == testCallCount) {
                        testCallCount++;
                        break;
                    }
                    else {
                        callIndex++;
                        // nextdata is a 1-based line number: NextData=20 makes lines[19] the next
                        // header line read.
                        lineIndex = nextData - 1;
                    }
                }
            }
            string requestText = "";
            string responseText = "";
            bool validateRequest = false;
            // Giving either bound turns on request validation. A valid range needs start of at
            // least 1, end of at least start and end no larger than the line count; with start 3
            // and end 5 the loop copies lines[2] to lines[4], each followed by CRLF. Any other
            // combination, including one bound alone, throws.
            if ((requestEnd > -1) || (requestStart > -1)) {
                validateRequest = true;
                if(((requestEnd > requestStart - 1) && (requestStart - 1 > -1)) && (requestEnd <= lines.Length)) {
                    for(int i = requestStart - 1; i < requestEnd; i++) {
                        requestText = requestText + lines[i] + "\r\n";
                    }
                } else {
                    throw new ScM("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }
            
            // Each header line is split at its first ": ", and the lowered name goes into cns, the
            // same map NN reads content-type from. A line without ": " raises an exception, which
            // is turned into the ScM below.
            if ((headerEnd > -1) || (headerStart > -1)) {
                if(((headerEnd > headerStart - 1) && (headerStart - 1 > -1)) && (headerEnd <= lines.Length)) {
                    for(int i = headerStart - 1; i < headerEnd; i++) {
                        string headerLine = lines[i];
                        try {
                            string headerName = Sun.n(headerLine, 0, headerLine.IndexOf(": "));
                            string headerValue = Sun.E(headerLine, headerLine.IndexOf(": ") + 2);
                            cns.u(headerName.ToLower(), headerValue);
                        } catch (Exception) {
                            throw new ScM("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else {
                    throw new ScM("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }
            
            // The same range rules as RequestLines apply; the copied lines, joined with CRLF,
            // become the replayed body.
            if ((responseEnd > -1)||(responseStart > -1)) {
                if(((responseEnd > responseStart - 1) && (responseStart - 1 > -1)) && (responseEnd <= lines.Length)) {
                    for(int i = responseStart - 1; i < responseEnd; i++) {
                        responseText = responseText + lines[i] + "\r\n";
                    }
                }
                else {
                    throw new ScM("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }
            
            if(validateRequest) {
                // With RequestLines given, a this.H that Scj.Qk flags is reported as missing
                // postdata.
                if (Scj.Qk(this.H)) {
                    throw new ScM("Component failed to submit postdata when postdata was expected.");
                }
                // Both texts are loaded into nZ with XPath resolution on set turned off and placed
                // at the same path /[1], so CompareXml starts from matching nodes.
                if(validationType.ToLower().Equals("xml")) {
                    nZ actualXml = new nZ();
                    nZ expectedXml = new nZ();
                    actualXml.Uo("ResolveXPathOnSet=false");
                    expectedXml.Uo("ResolveXPathOnSet=false");
                    actualXml.UU(this.H);
                    expectedXml.UU(requestText);
                    actualXml.aq("/[1]");
                    expectedXml.aq("/[1]");
                    this.CompareXml(actualXml, expectedXml, caseSensitive);
                } else if (validationType.ToLower().Equals("json")) {
                    nM actualJson = new nM();
                    nM expectedJson = new nM();
                    actualJson.w(this.H);
                    expectedJson.w(requestText);
                    actualJson.u("/");
                    expectedJson.u("/");
                    this.CompareJson(actualJson, expectedJson, caseSensitive);
                } else if (validationType.ToLower().Equals("text")) {
                    if (!(requestText.Trim().Equals(this.H.Trim()))) {
                        throw new ScM("The submitted request text does not match the expected request text.");
                    }
                } else {
                    // The type is matched after lowering, so XML, Xml and xml are all accepted.
                    throw new ScM("Unable to validate a request of type " + validationType + ". Only XML, JSON, and TEXT are currently supported.");
                }
            }
            
            // Without ResponseLines these are built from an empty string.
            cnp = responseText;
            cnq = Scj.Ha(responseText);
            
            if(eventListener != null) {
                int start = 0, end = 0;
                //emulate input stream
                while(end < cnq.Length) {
                    start = end;
                    end += end + 1024 < cnq.Length ? 1024 : cnq.Length - end;
                    byte[] chunk = new byte[end - start];
                    for (int i = 0; i < chunk.Length; i++) {
                        chunk[i] = cnq[start + i];
                    }
                    eventListener.k(1, end - start, 10, chunk);
                }
        	}
        }
        
        /// <summary>
        /// Compares the current nodes of both documents and then recurses into each child. Names
        /// and prefixes follow the case flag; child count, attribute count and attribute values
        /// must match exactly. The first difference throws an ScM naming the expected element.
        /// </summary>
        void CompareXml(nZ actual, nZ expected, bool caseSensitive) {
            // Case-insensitive mode compares lowered names; case-sensitive mode compares them
            // exactly; either failure throws.
            if(!(caseSensitive||expected.R().ToLower().Equals(actual.R().ToLower())) || (caseSensitive&&!expected.R().Equals(actual.R()))) {
                throw new ScM("Element names do not match. Expected " + expected.R() + " but found " + actual.R());
            }
            if(!(caseSensitive || expected.F().ToLower().Equals(actual.F().ToLower())) || (caseSensitive&&!expected.F().Equals(actual.F()))) {
                throw new ScM("Prefixes do not match. For element " + expected.R() + " expected prefix " + expected.F() + " but found " + actual.F());
            }
            if(!(expected.j() == actual.j())) {
                throw new ScM("Children count does not match for element " + expected.R() + ".");
            }
            if(!(expected.l() == actual.l())) {
                throw new ScM("Attribute count does not match for element " + expected.R() + ".");
            }
            
            // Attributes are compared by position, so the same attributes in a different order
            // fail; attribute values are always compared with case.
            for(int i = 0; i < expected.l(); i++) {
                if(!((caseSensitive && expected.M(i).Equals(actual.M(i))) || (!caseSensitive && expected.M(i).ToLower().Equals(actual.M(i).ToLower())))) {
                    throw new ScM("Attributes do not match for element " + expected.R() + ". Expected attribute named " + expected.M(i) + " but instead found " + actual.M(i) + ".");
                }
                if(!((caseSensitive && expected.w(i).Equals(actual.w(i))) || (!caseSensitive && expected.w(i).ToLower().Equals(actual.w(i).ToLower())))) {
                    throw new ScM("Attribute prefixes do not match for element " + expected.R() + " attribute " + expected.M(i) + ". Expected prefix " + expected.w(i) + " but instead found " + actual.w(i) + ".");
                }
                if(!(expected.T(i).Equals(actual.T(i)))) {
                    throw new ScM("Attribute values do not match for element " + expected.R() + " attribute " + expected.M(i) + ". Expected value " + expected.T(i) + " but instead found " + actual.T(i) + ".");
                }
            }
            
            // An expected value of "*" accepts any actual value for this element.
            if(!(expected.hX() == "*" || expected.hX().Equals(actual.hX()))) {
        		throw new ScM("Element values do not match. Expected element " + expected.R() + " to have value " + expected.hX() + ", but instead found " + actual.hX() + ".");
            }
            
            // The parent path is read from expected, both documents move to child i+1, the child
            // is compared, and both move back so the next step starts from the parent again.
            for(int i = 0; i < expected.j(); i++) {
        		string path = expected.w();
        		expected.aq(path + "/[" + (i + 1) + "]");
        		actual.aq(path + "/[" + (i + 1) + "]");
        		CompareXml(actual, expected, caseSensitive);
        		expected.aq(path);
        		actual.aq(path);
        	}
        }


        /// <summary>
        /// Same walk as CompareXml for nM nodes: name under the case flag, then child count, then
        /// an exact value match with no "*" wildcard, then each child by position.
        /// </summary>
        void CompareJson(nM actual, nM expected, bool caseSensitive) {
            if(!((caseSensitive || expected.u().ToLower().Equals(actual.u().ToLower()))) || (caseSensitive && !expected.u().Equals(actual.u()))) {
        		throw new ScM("Element names do not match. Expected " + expected.u() + " but found " + actual.u());
        	}

        	if(!(expected.K() == actual.K())) {
        		throw new ScM("Children count does not match for element " + expected.u() + ".");
        	}

        	if(!(expected.w().Equals(actual.w()))) {
        		throw new ScM("Element values do not match. Expected element " + expected.u() + " to have value " + expected.w() + ", but instead found " + actual.w() + ".");
        	}

        	for(int i = 0; i < expected.K(); i++) {
        		string path = expected.E();
        		expected.u(path + "/[" + (i + 1) + "]");
        		actual.u(path + "/[" + (i + 1) + "]");
        		CompareJson(actual, expected, caseSensitive);
        		expected.u(path);
        		actual.u(path);
        	}
        }
        
        /// <summary>
        /// Runs the request: a live exchange through nD or, depending on Scj.Qk of the test file
        /// setting, a replay through G. Response state is reset, options, credentials, headers,
        /// proxy and firewall settings are applied, the method-specific body is set, the request is
        /// sent, and response bytes, headers and decoded text are stored. Logging and disposal of
        /// nD happen in finally, whether the send succeeds or fails.
        /// </summary>
        protected internal override void eU() {
        	if(Scj.Qk(base.C.Nb("__httptestfile"))) {
                nD http = new nD((nc)this);
                // All options go to nD as name=value strings through fo before anything else is
                // set.
                http.fo("OutBufferSize=0x10100");
                http.fo("InBufferSize=0x10100");
                http.fo("SynchronizeEvents=false");
                http.fo("SSLIncludeCertChain=True");
                
                // UsePlatformHTTP is read with a default of false.
                bool usePlatformHttp = Scj.G(base.C.Nb("UsePlatformHTTP"), false);
                if(usePlatformHttp) {
                    http.fo("UsePlatformHTTPClient=true");
                }
                
                if(coa) {
                    http.fo("UseManagedSecurityAPI=true");
                }

                http.Y(true);
                http.fo("UserAgent=" + o());

                // RecordToFile and Authorization values are wrapped in double quotes.
                if(!Scj.Qk(oU)) {
                    http.fo("RecordToFile=\"" + oU + "\"");
                }

                if(!Scj.Qk(ow)) {
                    http.fo("Authorization=\"" + ow + "\"");
                }

                // Each entry of x is passed to fo as given.
                if(!(x == null || x.Length <= 0)) {
                    for(int i = 0; i < x.Length; i++) {
                        http.fo(x[i]);
                    }
                }
                
                // Clears the previous response text and replaces the cookie map cnr and header map
                // cns, so values from an earlier call do not carry over.
                cnp = null;
                cnr = new SuK();
                cns = new SuK();
                
                http.fn(U);
        
        		// Scheme names map to values 0, 1, 3, 4 and 5; a name matching none of them leaves
        		// the scheme as nD has it.
        		if(!Scj.Qk(n)) {
        			if(Sun.R(n, "basic")) {
        				http.E(0);
        			}
        			else if(Sun.R(n, "digest")) {
        				http.E(1);
        			}
        			else if(Sun.R(n, "none")) {
        				http.E(3);
        			}
        			else if(Sun.R(n, "ntlm")) {
        				http.E(4);
        			}
        			else if(Sun.R(n, "negotiate")) {
        				http.E(5);
        			}
        		}

        		if(!Scj.Qk(V)) {
        			http.fo("KerberosSPN=\"" + V + "\"");
        		}
                // A post sent as querystring turns into a get with the fields appended to the URL;
                // the change to base.m stays on this object after the call.
                if(Sun.R(base.m, "post")) {
                    if(!Scj.Qk(base.Z) && Sun.R(base.Z, "querystring")) {
                        base.m = "get";
                        http.fn(U + "?" + o(cnv));
                    }
                }                
        		http.fo("HTTPVersion=" + X);
                
        		// Any failure opening the oy stream is rethrown as an ScM carrying only the
        		// message.
        		if(!(oy == null)) {
        			System.IO.Stream stream = null;
                    try {
        				stream = Scj.C(base.C, oy);
        			} catch (Exception exception) {
        				throw new ScM(exception.Message);
        			}
                    http.fa(stream);
                }
                // b also decides, in py, whether this class accepts the reported location and
                // clears cns and cnr.
                if(b) {
                    http.ft(1);
                } else {
                    http.ft(0);
                }
                // cno headers are set one at a time through http.o, while cnl headers are joined
                // into one block for fY.
                if (!(cno == null || cno.H() <= 0)) {
                    Sue headerNames = cno.B();
                    while (headerNames.qf()) {
                        string header = (string)headerNames.qV();
                        http.o(header, (string)cno.o(header));
                    }
                }
                if (!(cnl == null || cnl.H() <= 0)) {
                    Suv headerBuilder = new Suv();
                    Sue headerNames = cnl.B();
                    while (headerNames.qf()) {
                        string header = (string)headerNames.qV();
                        string value = (string)cnl.o(header);
                        headerBuilder.Nt(header);
                        headerBuilder.Nt(": ");
                        // An empty value is written as two quote characters, so the line still
                        // carries a value.
                        if (Scj.Qk(value)) {
                            headerBuilder.Nt("\"\"");
                        }
                        else {
                            headerBuilder.Nt(value);
                        }
                        headerBuilder.Nt("\r\n");
                    }
                    // Cuts the final "\r\n" so the block does not end in a blank line.
                    http.fY(headerBuilder.ToString().Substring(0, headerBuilder.w() - 2));
                }
                if(Scj.Qk(this.e) == false) {
                    http.fx(this.e);
                }
                http.fl(this.q);

                if(Scj.Qk(oI) == false) {
        			http.fb(oI);
        		}

                if(Scj.Qk(cnm) == false) {
                    http.fi(cnm);
                }

                if(Scj.Qk(I) == false) {
                    http.fq(I);
                }
        		
        		// w is compared with the exact lowercase string "true"; the same test skips the
        		// whole proxy block below.
        		if(base.w.Equals("true")) {
                    http.fo("RaiseProxyReadErrors=false");
					http.fV(true);
                }


				// Proxy scheme names map to 0 through 5, with proprietary as 2; other names leave
				// the scheme unchanged.
				if(Scj.Qk(J) == false && base.w.Equals("true") == false) {
        			http.C(J, base.K);
        			string proxyAuthScheme = NZ();
        			if(!Scj.Qk(proxyAuthScheme)) {
        				if(Sun.R(proxyAuthScheme, "basic")) {
        					http.fd(0);
        				}
        				else if(Sun.R(proxyAuthScheme, "digest")) {
        					http.fd(1);
        				}
        				else if(Sun.R(proxyAuthScheme, "proprietary")) {
        					http.fd(2);
        				}
        				else if(Sun.R(proxyAuthScheme, "none")) {
        					http.fd(3);
        				}
        				else if(Sun.R(proxyAuthScheme, "ntlm")) {
        					http.fd(4);
        				}
        				else if(Sun.R(proxyAuthScheme, "negotiate")) {
        					http.fd(5);
        				}
        			}
	        		
                    if(Scj.Qk(this.A) == false) {
                        http.fh(this.A);
                    }
	        			
					if(Scj.Qk(g) == false) {
        				http.fR(g);
        			}

        			string proxyAuthorization = eb();
        			if(Scj.Qk(proxyAuthorization) == false) {
        				http.fo("ProxyAuthorization=" + proxyAuthorization);
        			}

                    // auto, always, never and tunnel map to 0 through 3; any other value sets
                    // nothing.
                    string proxySsl = ep();
        			if(Sun.R(proxySsl, "auto")) {
        				http.fK(0);
        			} else if(Sun.R(proxySsl, "always")) {
        				http.fK(1);
        			} else if(Sun.R(proxySsl, "never")) {
        				http.fK(2);
        			} else if(Sun.R(proxySsl, "tunnel")) {
        				http.fK(3);
        			}
        		}

        		// Firewall settings apply only when eX() passes the Scj.Qk test; credentials are
        		// set only when a user is given, and types map none, tunnel, socks4 and socks5 to
        		// 0 through 3.
        		if(Scj.Qk(eX()) == false) {
        			http.n();
        			http.n(eX());
        			http.o(eJ());

					string firewallUser = eh();
					if(Scj.Qk(firewallUser) == false) {
        				http.G(firewallUser);
        				http.i(ea());
        			}

					string firewallType = eq();
        			if(Sun.R(firewallType, "none")) {
        				http.l(0);
        			} else if(Sun.R(firewallType, "tunnel")) {
        				http.l(1);
        			} else if(Sun.R(firewallType, "socks4")) {
        				http.l(2);
        			} else if(Sun.R(firewallType, "socks5")) {
        				http.l(3);
        			}
        		}

        		// this.H encoded with oo is the body for patch and put; the post branches may
        		// replace it.
        		byte[] body = Scj.QS(this.H, oo);
                if(Sun.R(base.m, "patch")) {
                    http.ff("PATCH");
        			http.K(this.L);
        			http.fE(body);
        		}
        		else if(Sun.R(base.m, "put")) {
                    http.ff("PUT");
                    http.K(this.L);
        			http.fE(body);
        		}
                else if (Sun.R(base.m, "post")) {
                    http.K(this.L);
                    if (Sun.R(base.Z, "querystring")) {
                        http.fn(U + "?" + o(cnv));
                        http.ff("GET");
                    }
                    else if (Sun.R(base.Z, "multipartformdata")) {
                        string boundary = D;
                        if(Scj.Qk(boundary)) {
                            CreateBoundary();
                            boundary = D;
                        }
                        
        			    http.ff("POST");
                        http.K("multipart/form-data; boundary=\"" + boundary + "\"");

                        // The body is restarted here, so this.H is not sent in a multipart post.
                        body = new byte[1];
                        body[0] = (byte)10;

        			    int offset = body.Length;
                        body = E(body, body.Length + cnw.Length + 1);
                        G(cnw, body, offset);
                        body[body.Length - 1] = (byte)10;
                        byte[] formData = Scj.QS(BuildFormData(cnv), oo);
                        offset = body.Length;
                        body = E(body, body.Length + formData.Length);
                        G(formData, body, offset);
                        // The last byte is the LF after the final delimiter; it becomes '-', and
                        // two more bytes '-' and LF are added, so the body ends
                        // "--<boundary>--\n".
                        int last = body.Length;
                        body = E(body, last + 2);
                        body[last - 1] = (byte)45;
                        body[last] = (byte)45;
                        body[last + 1] = (byte)10;
                        
        			    http.fE(body);
                    }
                    else {
					    // When this.H gives no bytes, the form text from o(cnv) encoded with oo is
					    // sent instead.
					    http.ff("POST");
					    if(body == null || body.Length == 0) {
						    body = Scj.QS(o(cnv), oo);
    				    }
                        
                        string contentType = http.i();
                        // The form content type is set when no content type was given, or over the
                        // multipart type left by an earlier upload or multipart post.
                        if(Scj.Qk(contentType)
                            || contentType.StartsWith("multipart/form-data; boundary=\"####MelmeTro.IHttpService.")) {
                            http.K("application/x-www-form-urlencoded");
                        }
        			    http.fE(body);
                    }
        		}
        		else if(Sun.R(base.m, "get")) {
                    http.ff("GET");
        		}
        		else if(Sun.R(base.m, "delete")) {
                    http.ff("DELETE");
        		}
        		else if(Sun.R(base.m, "upload")) {
                    string boundary = D;
                    if(Scj.Qk(boundary)) {
                        CreateBoundary();
                        boundary = D;
                    }
                    
        			http.ff("POST");
                    http.K("multipart/form-data; boundary=\"" + boundary + "\"");

                    byte[] uploadBody = new byte[0];

                    uploadBody = E(uploadBody, cnw.Length + 1);
        			G(cnw, uploadBody, 0);
                    uploadBody[cnw.Length] = (byte)10;
                    
					if(!(cnu == null || cnu.Length <= 0)) {
        				int offset = uploadBody.Length;
        				byte[] formData = Scj.QS(BuildFormData(cnv), oo);
        				uploadBody = E(uploadBody, uploadBody.Length + formData.Length);
        				G(formData, uploadBody, offset);
        			}

					if(!(cnt == null || cnt.Length <= 0)) {
        				int offset = uploadBody.Length;
        				uploadBody = E(uploadBody, uploadBody.Length + cnt.Length);
        				G(cnt, uploadBody, offset);
                    }
                    // As in the multipart post, the final LF becomes '-' and "-\n" is added to
                    // close the last delimiter.
                    int last = uploadBody.Length;
                    uploadBody = E(uploadBody, last + 2);
                    uploadBody[last - 1] = (byte)45;
                    uploadBody[last] = (byte)45;
                    uploadBody[last + 1] = (byte)10;
                    http.fE(uploadBody);
        		}
                // get, head and put each have their own send call; post, patch, delete and upload
                // all go through fJ with the verb set above.
                try {
                    http.fU(0L);
        			if(!Scj.Qk(ok)) {
                        ScS.o(ok).Q(2, "[Request] {0} {1}", new string[] {base.m.ToUpper(), http.Q()});
        			}

        			if(Sun.R(base.m, "get")) {
        				http.fm(http.Q());
        			} else if(Sun.R(base.m, "head")) {
        				http.fG(http.Q());
        			} else if(Sun.R(base.m, "put")) {
        				http.fs(http.Q());
        			} else {
        				http.fJ(http.Q());
        			}

					// cnq holds the raw response bytes that NL returns and that the catch block
					// decodes.
					cnq = http.T();

					string[] responseHeaders = Scj.Qy(http.K(), "\r\n");
					
					// Lines without ": " are skipped; names are lowered before storing. Set-Cookie
					// lines stay out of cns, since cookies are gathered in cnr by the a callback.
					for(int i = 0; i < responseHeaders.Length; i++) {
						string headerLine = responseHeaders[i];
						if(headerLine.IndexOf(": ") > -1) {
							string headerValue = Sun.E(headerLine, headerLine.IndexOf(": ") + 2);
						    headerLine = Sun.n(headerLine, 0, headerLine.IndexOf(": "));
							
							if(!Sun.R(headerLine, "Set-Cookie")) {
								cns.u(headerLine.ToLower(), headerValue);
							}
						}
					}

					// The charset from the stored content-type decodes the body; an empty charset,
					// or one that fails, falls back to oo.
					string charset = o(NN());
					
					if(!(Scj.Qk(charset))) {
						try {
							cnp = Scj.Qw(cnq, charset);
						} catch (Exception) {
							cnp = Scj.Qw(cnq, oo);
						}
					} else {
						cnp = Scj.Qw(cnq, oo);
					}
        		} catch (Exception exception) {
        			cnp = Scj.Qw(http.T(), oo);
        			throw new ScM(exception);
        		} finally {
                    // When ok is set, request and response details are logged whether or not the
                    // send succeeded.
                    if(!Scj.Qk(ok)) {
                        ScS.o(ok).Q(2, "[Response] {0}", new string[] {http.F()});
                        
                        Suv httpHeaders = new Suv();
                        if(!Scj.Qk(oJ)) {
        					httpHeaders.Nt("\t[Connection: ").Nt(oJ).Nt("]\t");
                        }
                        httpHeaders.Nt("[Request]\r\n[HTTP Headers]\r\n");
        				httpHeaders.Nt("HTTP Auth Scheme: ").Nt(http.o());
        				httpHeaders.Nt("\r\nUser: ").Nt(http.l());
        				// The password passes through Scj.B with "." and "*" before it is written.
        				httpHeaders.Nt("\r\nPassword: ").Nt(Scj.B(http.Y(), ".", "*")).Nt("\r\n");
        				// Scheme 4 is the value set for ntlm above; with no user and password an
        				// explanatory line is logged, plus a second one after a 401 status.
        				if(http.o() == 4 && Scj.Qk(http.l()) && Scj.Qk(http.Y())) {
        					httpHeaders.Nt("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
        					if(statusCode == 401) {
        						httpHeaders.Nt("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
        					}
        				}
        				httpHeaders.Nt(http.fo("SentHeaders"));
                        // Raw request and response bytes are added only when cnx is set or cnz is
                        // at least 4.
                        if(cnx || cnz >= 4) {
        					byte[] requestData = http.j();
        					if(!(requestData == null)) {
        						httpHeaders.Nt(Scj.Hk(requestData));
        					}
        				}

						httpHeaders.Nt("\r\n");
        				ScS.o(ok).j(3, httpHeaders.ToString());

						// The builder is reused for the response block after o(0).
						httpHeaders.o(0);
                        if(!Scj.Qk(oJ)) {
        					httpHeaders.Nt("\t[Connection: " + oJ + "]\t");
        				}
        				httpHeaders.Nt("[Response]\r\n[HTTP Headers]\r\n").Nt(http.F()).Nt("\r\n").Nt(http.K());
        				if(cnx || cnz >= 4) {
        					byte[] responseData = http.T();
        					if(!(responseData == null)) {
        						httpHeaders.Nt(Scj.Hk(responseData));
        					}
        				}
        				ScS.o(ok).j(3, httpHeaders.ToString());
        			}
                    // Reached after success and failure alike.
                    http.Dispose();
        		}
            } else {
            	G();
            }
        }
        
        /// <summary>
        /// Looks through the ';' pieces of the content type for one whose trimmed text starts with
        /// "charset" in any case, and takes the trimmed part after '=' when the '=' pieces number
        /// exactly two. Null, empty or a type without a usable charset piece yields an empty
        /// string, which eU treats as "use oo".
        /// </summary>
        public string o(string contentType) {
            string charset = "";
			if(!(contentType == null || contentType == "")) {
                string[] parts = Sun.x(contentType, ";");
                
				for(int i = 0; i < parts.Length; i++) {
					string part = parts[i].Trim();
					if(part.ToLower().StartsWith("charset")) {
                        string[] pair = Sun.x(part, "=");
						if(pair.Length == 2) {
							charset = pair[1].Trim();
							break;
						}
					}
				}
			}
			return charset;
		}
        
        /// <summary>
        /// Builds "HTTP/" + version + " " + code + " " + description, for example "HTTP/1.1 200 OK"
        /// after Z reports 1.1, 200 and OK; the starting 999 is replaced by statusCode before use.
        /// Nq returns the same text.
        /// </summary>
        public override string Nh() {
            int code = 999;
            Suv builder = new Suv();
            builder.Nt("HTTP/");
            builder.Nt(httpVersion);

            builder.Nt(" ");
			code = statusCode;
			builder.Nt(code);
			builder.Nt(" ");
			builder.Nt(statusDescription);
			string result = builder.ToString();
			return result;
		}
		
        public override string Nq() {
            int code = 999;
            Suv builder = new Suv();
            builder.Nt("HTTP/");
            builder.Nt(httpVersion);

            builder.Nt(" ");
			code = statusCode;
			builder.Nt(code);
			builder.Nt(" ");
			builder.Nt(statusDescription);
			string result = builder.ToString();

			return result;
		}
		
        
        /// <summary>
        /// statusCode is 0 until a callback or the nD exchange sets it.
        /// </summary>
        public override int Na() {
            int code = statusCode;
			return code;
		}
        
        /// <summary>
        /// Reads the lowered content-type key from cns; returns null when it is missing or not a
        /// string.
        /// </summary>
        public override string NN() {
            object value = cns.o("content-type");
			string contentType = null;
			if(value is string) {
				contentType = (string)value;
			}
			return contentType;
        }
        
        /// <summary>
        /// Returns the stored text itself; it is null after the reset in eU until a response is
        /// decoded.
        /// </summary>
        public override string Ne() {
            string text = cnp;
			return text;
        }
        
        public override byte[] NL() {
        	byte[] data = cnq;
			return data;
        }
        
        /// <summary>
        /// Builds a new MemoryStream from cnp encoded with oo, not from the raw cnq bytes; null
        /// while cnp is null.
        /// </summary>
        public override System.IO.Stream NO() {
            System.IO.Stream stream;
			if(!(cnp == null)) {
				stream = new System.IO.MemoryStream(Scj.QS(cnp, oo));
			} else {
				stream = null;
			}
			return stream;
        }
        
		
        /// <summary>
        /// Writes one part per field: a Content-Disposition header ending in a blank line, the
        /// value passed through Scj.QM, LF, the delimiter, LF. The output has no leading delimiter,
        /// so callers write one first. D is created on first use when it is empty.
        /// </summary>
        string BuildFormData(SuK fields) {
            Suv builder = new Suv();
			Sue names = fields.B();

			while(names.qf()) {
				string name = (string)names.qV();
				string disposition = "Content-Disposition: form-data; name=\"" + name + "\"\n\n";
                if(Scj.Qk(this.D)) {
					CreateBoundary();
				}
				builder.Nt(disposition);
				builder.Nt(Scj.QM((string)fields.o(name)));
				builder.Nt('\n');
				builder.Nt(Scj.Qw(cnw, oo));
				builder.Nt('\n');
			}
			string result = builder.ToString();
			return result;
        }
        
        /// <summary>
        /// Appends one file part to cnt: a part header with the octet-stream content type, the file
        /// bytes read through Scj.i, then LF, delimiter, LF. Parts accumulate across calls until
        /// the upload branch of eU writes cnt into the body.
        /// </summary>
        public override void hd(string name, string fileName) {
            string file = fileName;
			string field = name;
            string disposition = "Content-Disposition: form-data; name=\"" + field + "\"; filename=\"" + file + "\"" + "\nContent-Type: application/octet-stream" + "\n\n";
			int offset = cnt.Length;
            if(Scj.Qk(this.D)) {
				CreateBoundary();
			}
			byte[] header = Scj.QS(disposition, oo);
			cnt = E(cnt, cnt.Length + header.Length);
			G(header, cnt, offset);
			byte[] content = new byte[0];
			// A file that cannot be read removes its part again and fails the request.
			try {
				content = Scj.i(base.C, file);
			} catch (Exception ex) {
				cnt = E(cnt, offset);
				throw new ScM(ex);
			}
			offset = cnt.Length;
			cnt = E(cnt, cnt.Length + content.Length);
			G(content, cnt, offset);
			// The tail adds cnw.Length + 2 bytes: LF at offset, the delimiter from offset + 1, and
			// LF as the last byte.
			offset = cnt.Length;
			cnt = E(cnt, cnt.Length + cnw.Length + 2);
			cnt[offset] = (byte)10;
			G(cnw, cnt, offset + 1);
			cnt[cnw.Length + offset + 1] = (byte)10;
        }
        
        /// <summary>
        /// The status is stored after forwarding, so Nh and Na report it afterwards.
        /// </summary>
        public void pc(int code, string description) {
            if(!(eventListener == null)) {
                eventListener.pc(code, description);
            }
            statusCode = code;
            statusDescription = description;
        }
        
        /// <summary>
        /// Only forwards to eventListener when set; nothing is stored.
        /// </summary>
        public void m(string text, int code, string description) {
            if(!(eventListener == null)) {
                eventListener.m(text, code, description);
            }
        }
        
        /// <summary>
        /// Only forwards to eventListener when set.
        /// </summary>
        public void pd(int code, string description) {
            if(!(eventListener == null)) {
                eventListener.pd(code, description);
            }
        }
        
        /// <summary>
        /// Only forwards to eventListener when set.
        /// </summary>
        public void hf(int value) {
            if(!(eventListener == null)) {
                eventListener.hf(value);
            }
        }
        
        /// <summary>
        /// The status is stored only when Scj.x() returns false.
        /// </summary>
        public void pU(int code, string description) {
            if(!(eventListener == null)) {
                eventListener.pU(code, description);
            }
            if(!(Scj.x())) {
                statusCode = code;
                statusDescription = description;
            }
        }
        
        public void ps(string name, string value) {
            if(!(eventListener == null)) {
                eventListener.ps(name, value);
            }
        }
        
        /// <summary>
        /// With b set, accept[0] is forced true and both the header and cookie maps are cleared,
        /// after the listener has had its turn.
        /// </summary>
        public void py(string location, bool[] accept) {
            if(!(eventListener == null)) {
                eventListener.py(location, accept);
            }
            if(b) {
				accept[0] = true;
                cns.Clear();
                cnr.Clear();
			}
        }
        
        /// <summary>
        /// Builds the cookie text from the value plus any expires, domain, path and secure parts,
        /// for example "abc; path=/; secure" for value abc, path / and secure. The first cookie of
        /// a name is stored as a string; a second turns the entry into an SbO holding both, and
        /// later ones are appended to that list.
        /// </summary>
        public void a(string name, string value, string expires, string domain, string path, bool secure) {
			if(!(eventListener == null)) {
				eventListener.a(name, value, expires, domain, path, secure);
			}
			
			string cookie = value;
			if(Scj.Qk(expires) == false) {
				cookie = cookie + "; expires=" + expires;
			}
			if(Scj.Qk(domain) == false) {
				cookie = cookie + "; domain=" + domain;
			}
			if(Scj.Qk(path) == false) {
				cookie = cookie + "; path=" + path;
			}
			if(secure) {
				cookie += "; secure";
			}
            
            if(cnr.ContainsKey(name)) {
                if(cnr.o(name) is SbO) {
                    ((SbO)cnr.o(name)).Add(cookie);
                }
                else {
                    SbO values = new SbO();
                    values.Add((string)cnr.o(name));
                    values.Add(cookie);
                    cnr.w(name);
                    cnr.u(name, values);
                }
                
            } else {
                cnr.u(name, cookie);
            }
		}
        
        /// <summary>
        /// Stores the version, code and description reported here; Nh and Nq print them.
        /// </summary>
        public void Z(string version, int code, string description) {
            if(!(eventListener == null)) {
                eventListener.Z(version, code, description);
            }
			httpVersion = version;
			statusCode = code;
			statusDescription = description;
        }
        
        /// <summary>
        /// Only forwards to eventListener when set.
        /// </summary>
        public void hr(int value) {
            if(!(eventListener == null)) {
                eventListener.hr(value);
            }
        }
        
        /// <summary>
        /// Only forwards to eventListener when set; G also calls the listener's k directly for
        /// replayed data.
        /// </summary>
        public void k(int direction, long bytesTransferred, int percentDone, byte[] data) {
            if (!(eventListener == null)) {
                eventListener.k(direction, bytesTransferred, percentDone, data);
            }
        }
        
        /// <summary>
        /// Each text is kept in recordedLines after forwarding.
        /// </summary>
        public void ht(string text) {
            if(!(eventListener == null)) {
                eventListener.ht(text);
            }
			recordedLines.Add(text);
        }
		
        /// <summary>
        /// Sju.o decides accept[0] first, and an exception there leaves accept[0] unchanged. The
        /// listener sees that result and may still change it. The certificate bytes, issuer and
        /// subject are stored afterwards in certificateData, on and oV.
        /// </summary>
        public void O(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            try {
				accept[0] = Sju.o(base.C, certEncoded, accept[0]);
            } catch (Exception) {
            }
            
			if(!(eventListener == null)) {
				eventListener.O(certEncoded, certSubject, certIssuer, status, accept);
			}
			
            certificateData = certEncoded;
			on = certIssuer;
			oV = certSubject;
        }

        /// <summary>
        /// Returns a new array of the given length holding the leading bytes of source; extra space
        /// is zero. E of {1,2,3} with 5 gives {1,2,3,0,0}, with 2 gives {1,2}.
        /// </summary>
        public byte[] E(byte[] source, int length) {
            byte[] result = new byte[length];
			int count = length < source.Length ? length : source.Length;
			for (int i = 0; i < count; i = i + 1) {
				result[i] = source[i];
			}
			byte[] resized = result;
			return resized;
        }

        /// <summary>
        /// Copies source into target from offset, stopping at whichever ends first. With target
        /// length 10, offset 8 and a 5-byte source, only 2 bytes are copied.
        /// </summary>
        public void G(byte[] source, byte[] target, int offset) {
            int count = target.Length - offset;
			count = count < source.Length ? count : source.Length;
			
			for (int i = 0; i < count; i = i + 1) {
				target[offset + i] = source[i];
			}
        }
        
        /// <summary>
        /// Returns cob, the value eU sends as UserAgent.
        /// </summary>
        public string o() {
			string userAgent = cob;
			return userAgent;
        }
    	
        /// <summary>
        /// Static, so one count is shared by every instance: it is the index of the data block the
        /// next G call replays, and it only advances while further blocks exist.
        /// </summary>
        static int testCallCount = 0;
    }
}
