/*
 * Prepares the settings, URLs and headers for SOAP calls to NetSuite Web Services, and loads the
 * schema types those calls depend on. Subclasses store their settings in caa, call e (or v) to
 * build the shared request object w, and take the root and endpoint URLs from T and X. M fills a
 * cache for each version and environment under a static lock, either from local .xsd files or by
 * downloading the WSDL and every schema it imports, then links each element to its type through A.
 * C writes log lines, o extracts fault text, and A(PnY) renders the request preferences.
 */
using System;

namespace dno150U {
    /// <summary>
    /// Base for the list operations; the settings object caa must be set before any member here
    /// that reads it is called, since every check, URL and header is drawn from it.
    /// </summary>
    internal class PvF: PvH {
        /// <summary>
        /// Request object built on the first call to e and reused by later calls; it stays null
        /// until then.
        /// </summary>
        protected internal PrU w = null;
        protected internal string i = "";
        protected internal string caf = "";
        protected internal string F = "";
        protected internal Pes k = new Pes();
        protected internal Pej D = new Pej();
        /// <summary>
        /// Shared static object that M locks on, so only one thread at a time creates the metadata
        /// folder, reads or downloads schemas and links types.
        /// </summary>
        private static string metadataLock = "";
        public PvF() {
            // Empties the static cae text, shared by all instances, that the subclasses append to
            // their schema description.
            cae = "";
            U(false);
        }
        /// <summary>
        /// Throws the "Specify a value" error naming the setting when Pcg.IY holds for its value in
        /// caa; otherwise returns without effect.
        /// </summary>
        public void W(string name) {
            if (Pcg.IY(caa.GE(name))) {
                throw PrL.X("Core", "Specify a value for {0}", new object[] { name });
            }
        }
        /// <summary>
        /// Same check for one entry of an indexed setting; the subclasses use it to require record
        /// 0.
        /// </summary>
        public void d(string name, int index) {
            if (Pcg.IY(caa.iD(name, index))) {
                throw PrL.X("Core", "Specify a value for {0}", new object[] { name });
            }
        }
        public string T() {
            string url = caa.GE("webservicesurl");
            if (url.StartsWith("http://")) {
                throw PrL.X("Core", "An HTTPS URL must be used in order to connect to NetSuite Web Services.", new object[0]);
            }
            if (!url.StartsWith("https://")) {
                url = "https://" + url;
            }
			if (url.Substring(8).IndexOf('/') > 0) {
				throw PrL.X("Core", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", new object[0]);
			}
            return url;
        }
        /// <summary>
        /// Appends the port path to the root, so version 2013_1 ends the URL with
        /// "/services/NetSuitePort_2013_1"; any error from T propagates.
        /// </summary>
        public string X() {
            string url = this.T() + "/services/NetSuitePort_" + caa.GE("version");
            return url;
        }
        /// <summary>
        /// Builds a fresh PrZ from the settings in caa with authscheme forced to NONE; M takes one
        /// per download and releases it in its finally blocks.
        /// </summary>
        protected internal PrZ L() {
            PbT settings = caa.GD();
            settings.ai(caa.tz());
            settings.@is("authscheme", "NONE");
            PrZ client = new PrZ(settings);
            return client;
        }
        /// <summary>
        /// Shorthand for e(true), the form the subclasses call.
        /// </summary>
        public void v() {
             e(true);
        }
        public void e(bool useCredentials) {
            // Created once per instance; later calls reuse the same w, but w.B() still runs on
            // every call before anything is added.
            if (w == null) {
                w = new PrU(caa);
            }
            w.B();
            // Cookies take precedence: when the cookies setting is present, user, password and
            // accountid are not checked here at all.
            if (useCredentials && !Pcg.IY(caa.GE("cookies"))) {
                string[] cookies = Pcg.aP(caa.GE("cookies"), ';');
                for (int index = 0; index < cookies.Length; index++) {
                    string cookie = cookies[index];
                    // Entries without '=' are skipped; the name is the text before the first '='
                    // and the value is everything after it, so "a=b=c" sends name "a" and value
                    // "b=c".
                    if (cookie.IndexOf('=') == -1) {
                        continue;
                    }
                    string cookieName = cookie.Substring(0, cookie.IndexOf('='));
                    String cookieValue = "";
                    cookieValue = cookie.Substring(cookie.IndexOf('=') + 1);
                    w.P(cookieName, cookieValue);
                }
            } else if (useCredentials) {
                if (Pcg.IY(caa.GE("user")) || Pcg.IY(caa.GE("password")) || Pcg.IY(caa.GE("accountid"))) {
                    throw PrL.X("Core", "Specify the user, password, and account Id to authenticate to NetSuite.", new object[0]);
                }
                // The role line is included only when roleid is set; otherwise {3} in the template
                // below is filled with "" and the passport has no role element.
                string role = !Pcg.IY(caa.GE("roleid")) ? "      <platformCore:role internalId=\"" + Pcg.IS(caa.GE("roleid")) + "\"/>\r\n" : "";
                string passport = "    <platformMsgs:passport>\r\n      <platformCore:email>{0}</platformCore:email>\r\n      <platformCore:password>{1}</platformCore:password>\r\n      <platformCore:account>{2}</platformCore:account>\r\n{3}    </platformMsgs:passport>\r\n";
                // Each credential passes through Pcg.IS before it is placed in the template.
                w.U(String.Format(passport, Pcg.IS(caa.GE("user")), Pcg.IS(caa.GE("password")), Pcg.IS(caa.GE("accountid")), role));
            }
            // Runs on every call, even when useCredentials is false, pairing the prefixes used by
            // the passport and preference markup with URNs built from the version setting; version
            // 2013_1 puts "messages_2013_1", "core_2013_1" and "common_2013_1" into them.
            w.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", caa.GE("version")));
            w.v("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", caa.GE("version")));
            w.v("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", caa.GE("version")));
        }
        /// <summary>
        /// Builds readable error text from a SOAP response: the parser's text after BY("") is the
        /// base, and when Bg reports the first fault detail code, the code is put in front, so code
        /// E1 and text T give "Error Code: E1", a line break, then T.
        /// </summary>
        public string o(string response) {
            String message = "";
            try {
                UK parser = new UK();
                parser.Br(response);
                parser.BY("");
                message = parser.Y();
                if (parser.Bg("/Envelope/Body/Fault/detail/[1]/code")) {
                    parser.BY("/Envelope/Body/Fault/detail/[1]/code");
                    message = "Error Code: " + parser.Y() + "\r\n" + message;
                }
            } catch (Exception) {
            }
            return message;
        }
        /// <summary>
        /// Maps a service name to a host. Only the exact, case-sensitive name "webservices" has
        /// one, split into sandbox and production hosts; any other name yields "".
        /// </summary>
        public static string j(string name, bool useSandbox) {
            string host = "";
            if (name.Equals("webservices")) {
                if (useSandbox) {
                    host = "webservices.sandbox.netsuite.com";
                } else {
                    host = "webservices.netsuite.com";
                }
            }
            return host;
        }
        /// <summary>
        /// Writes the message only when settings is non-null, logfile and verbosity are both set,
        /// and the number Pcg.j gives for verbosity (with 1 as its second argument) is at least
        /// level. If it yields 3, M's level-2 messages are written; if it yields 1, they are
        /// dropped.
        /// </summary>
        protected internal static void C(PnY settings, string message, int level) {
            try {
                if (settings != null && !Pcg.IY(settings.GE("logfile")) && !Pcg.IY(settings.GE("verbosity")) && Pcg.j(settings.GE("verbosity"), 1) >= level) {
                    PLq.M(settings.GE("logfile")).W(Pcg.j(settings.GE("verbosity"), 1), message);
                }
            } catch (Exception) {
            }
        }
        protected internal void M(PnY settings) {
            object lockObject = null;
            string version = settings.GE("version");
            // usesandbox is read from caa, while version and the file options come from settings;
            // the subclasses set caa to the same object, so the two agree there.
            bool useSandbox = Pcg.L(caa.GE("usesandbox"), false);
            // File errors are rethrown by default. exceptiononfilewrite can suppress them for
            // folder creation, the first folder listing and schema caching, but never for reading
            // a listed file or listing the cache folder during downloads.
            bool throwOnFileError = true;
            if (!Pcg.IY(settings.GE("exceptiononfilewrite"))) {
                throwOnFileError = Pcg.L(settings.GE("exceptiononfilewrite"), true);
            }
            string metadataFolder = settings.GE("netsuitemetadatafolder");
            if (Pcg.IY(metadataFolder)) {
                throw PrL.X("Core", "NetsuiteMetadataFolder must be specified.", new object[0]);
            }
            // The folder gets the PeU.n() suffix, then a subfolder for each environment and
            // version: folder "meta", version 2013_1 and no sandbox give "meta", PeU.n(),
            // "production_2013_1", PeU.n(). Sandbox and production never share files.
            if (!metadataFolder.EndsWith(PeU.n())) {
                metadataFolder += PeU.n();
            }
            if (useSandbox) {
                metadataFolder = metadataFolder + "sandbox_" + version + PeU.n();
            } else {
                metadataFolder = metadataFolder + "production_" + version + PeU.n();
            }
            // Keys are "sandbox" plus the version, or the plain version, so "sandbox2013_1" and
            // "2013_1" are tracked apart; PrX.A below adds the key once loading finishes.
            PeT<string> loadedVersions = PrX.B();
            bool lockTaken = false;
            try {
                // lockTaken lets the finally block exit only a lock that was actually acquired.
                System.Threading.Monitor.Enter(lockObject = metadataLock, ref lockTaken);
                try {
                    if (!Pcg.Z(metadataFolder)) {
                        Pcg.k(Pcg.Ie(metadataFolder));
                    }
                } catch (Exception ex) {
                    C(settings, "Encountered an error when attempting to create a directory at " + metadataFolder + ".", 2);
                    if (throwOnFileError) {
                        throw new PcK(Pcg.lG(ex));
                    }
                }
                string[] schemaFiles = new string[0];
                try {
                    schemaFiles = Pcg.T(metadataFolder, "*.xsd");
                } catch (Exception ex) {
                    C(settings, "Encountered an error when attempting to list files in " + metadataFolder + ".", 2);
                    if (throwOnFileError) {
                        throw new PcK(Pcg.lG(ex));
                    }
                }
                // The whole load, type linking included, is skipped when the key is already in the
                // list.
                if (!loadedVersions.Contains((useSandbox ? "sandbox" + version : version))) {
                    // Cached .xsd files win over downloading; each is read and handed with its
                    // path to a fresh PrX, and a read failure is always thrown.
                    if (schemaFiles.Length > 0) {
                        for (int index = 0; index < schemaFiles.Length; index++) {
                            string content = null;
                            try {
                                content = Pcg.U(schemaFiles[index]);
                            } catch (Exception ex) {
                                C(settings, "Encountered an error when attempting to read from file " + schemaFiles[index] + ".", 2);
                                throw new PcK(Pcg.lG(ex));
                            }
                            PrX schemaReader = new PrX(settings, version, useSandbox);
                            schemaReader.H(content, schemaFiles[index]);
                        }
                    } else {
                        PrZ client = this.L();
                        // No cached files, so the WSDL is fetched from the host j picks; version
                        // 2013_1 gives the path "/wsdl/v2013_1_0/netsuite.wsdl".
                        string url = string.Format("https://" + j("webservices", Pcg.L(settings.GE("usesandbox"), false)) + "/wsdl/v{0}_0/netsuite.wsdl", version);
                        Pes schemaLocations = new Pes();
                        try {
                            string response = client.n(url);
                            // An HTML page or "Not Found" is taken as a bad version. That PcK,
                            // like any other failure in this block, is caught below and rethrown
                            // wrapped in a new PcK.
                            if (response.Trim().StartsWith("<html>") || response.Contains("Not Found")) {
                                throw new PcK(string.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", url));
                            }
                            Prc parser = new Prc(settings);
                            PeT<string> paths = new PeT<string>();
                            // Only the schema import elements of the WSDL are parsed; their
                            // schemaLocation attributes are kept in order for the downloads below.
                            paths.Add("/definitions/types/schema/import");
                            parser.J(response, paths, null, false);
                            Pes imports = parser.A();
                            for (int index = 0; index < imports.e(); index++) {
                                PvU importEntry = ((PvU)(imports.W(index)));
                                string schemaLocation = importEntry.L.Q("schemaLocation");
                                schemaLocations.Add(importEntry.L.Q("schemaLocation"));
                            }
                        } catch (Exception ex) {
                            throw new PcK(Pcg.lG(ex));
                        } finally {
                            // The client is released whether or not the fetch succeeded.
                            if (!client.e())
                                client.Y();
                        }
                        Pej baseTypes = new Pej();
                        baseTypes.v("base", "platformCore:Record");
                        // Each schema location gets its own client, released in the finally block.
                        for (int index = 0; index < schemaLocations.e(); index++) {
                            client = this.L();
                            try {
                                url = (String)(schemaLocations.W(index));
                                // A location not ending in ".xsd" is refused; like every failure
                                // in this block, it is rethrown wrapped in a PcK.
                                if (!url.EndsWith(".xsd")) {
                                    throw PrL.X("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", new object[] { url });
                                }
                                string response = client.n(url);
                                if (!Pcg.IY(metadataFolder)) {
                                    string fileName = url.Substring(("http://" + j("webservices", Pcg.L(caa.GE("usesandbox"), false))).Length + 6).Replace("/", "_");
                                    string folder = Pcg.Ie(metadataFolder);
                                    if (!folder.EndsWith(PeU.n())) {
                                        folder += PeU.n();
                                    }
                                    string[] existingFiles = null;
                                    try {
                                        // The file name is used as the listing pattern to look for
                                        // an existing copy; a listing failure here is always
                                        // thrown.
                                        existingFiles = Pcg.T(folder, fileName);
                                    } catch (Exception ex) {
                                        C(settings, "Encountered an error when attempting to list files in " + folder + ".", 2);
                                        throw new PcK(Pcg.lG(ex));
                                    }
                                    // Writes only when no such file exists, so a cached schema is
                                    // never overwritten; write failures follow throwOnFileError.
                                    if (existingFiles.Length == 0) {
                                        fileName = folder + fileName;
                                        try {
                                            Pcg.v(response, fileName);
                                        } catch (Exception ex) {
                                            C(settings, "Encountered an error when attempting to write to file " + fileName + ".", 2);
                                            if (throwOnFileError) {
                                                throw new PcK(Pcg.lG(ex));
                                            }
                                        }
                                    }
                                }
                                // The downloaded text is parsed whether or not it was cached.
                                PrX schemaReader = new PrX(settings, version, useSandbox);
                                schemaReader.H(response, url);
                            } catch (Exception ex) {
                                throw new PcK(Pcg.lG(ex));
                            } finally {
                                if (!client.e()) {
                                    client.Y();
                                }
                            }
                        }
                    }
                    // Runs after either path, marking the key as loaded before types are linked.
                    PrX.A(useSandbox ? "sandbox" + version : version);
                    // Takes the complete type map from PrX and passes every entry through A, so an
                    // unknown type reference in any schema aborts the load here.
                    Pej types = new PrX(settings, version, useSandbox).X();
                    Per enumerator = types.e();
                    while (enumerator.Gl()) {
                        string typeName = (String)(enumerator.GF());
                        this.A(types, (PvY)(types.H(typeName)));
                    }
                }
            } finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(lockObject);
                }
            }
		}
		/// <summary>
		/// Links an element to its type: when element.J is null and element.A is non-empty, the key
		/// element.u + ":" + element.A must be in types (u "platformCore" and A "Record" give
		/// "platformCore:Record"). Otherwise the DescribeNativeLists error naming A and B is
		/// thrown.
		/// </summary>
		protected internal void A(Pej types, PvY element) {
			if (element.J == null && element.A.Equals("") == false) {
				if (types.ContainsKey(element.u + ":" + element.A)) {
					element.J = ((PvY) types.H(element.u + ":" + element.A));
				} else {
					throw PrL.X("DescribeNativeLists", "The type {0} for element {1} was not recognized.", new object[] { element.A, element.B });
				}
			}
			// PvK elements recurse depth-first into every child in F. An element whose J is
			// already set is not looked up again, but its children still are.
			if (element is PvK) {
				PvK complexType = (PvK) element;
				for (int index = 0; index < complexType.F.e(); index++) {
					PvY child = ((PvY) complexType.F.W(index));
					this.A(types, child);
				}
			}
		}
        /// <summary>
        /// When warningAsError is set, Pcg.L decides, with false as its fallback; when it is
        /// absent, the result is false.
        /// </summary>
        protected internal bool n(PnY settings) {
            bool result;
            if (!Pcg.IY(settings.GE("warningAsError"))) {
                result = Pcg.L(settings.GE("warningAsError"), false);
            } else {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Same pattern for disableMandatoryCustomFieldValidation, which also falls back to false.
        /// </summary>
        protected internal bool v(PnY settings) {
            bool result;
            if (!Pcg.IY(settings.GE("disableMandatoryCustomFieldValidation"))) {
                result = Pcg.L(settings.GE("disableMandatoryCustomFieldValidation"), false);
            } else {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Unlike the other two flags, ignoreReadOnlyFields yields true when absent and passes true
        /// as the fallback to Pcg.L.
        /// </summary>
        protected internal bool d(PnY settings) {
            bool result;
            if (!Pcg.IY(settings.GE("ignoreReadOnlyFields"))) {
                result = Pcg.L(settings.GE("ignoreReadOnlyFields"), true);
            } else {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Renders the preferences header from the three flags; with none set, the block carries
        /// false, false, true.
        /// </summary>
        protected internal String A(PnY settings) {
            string preferences;
            preferences = "    <platformMsgs:preferences>\r\n      <platformMsgs:warningAsError>" + (n(settings) ? "true" : "false") + "</platformMsgs:warningAsError>\r\n      <platformMsgs:disableMandatoryCustomFieldValidation>" + (v(settings) ? "true" : "false") + "</platformMsgs:disableMandatoryCustomFieldValidation>\r\n      <platformMsgs:ignoreReadOnlyFields>" + (d(settings) ? "true" : "false") + "</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";
            return preferences;
        }
        /// <summary>
        /// Markup describing the SSL outputs, appended to each subclass's schema description; the
        /// constructor resets it to "".
        /// </summary>
        public static string cae = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
    }
}
