/*
 * Builds NetSuite SOAP request bodies for several platform operations and hands the returned
 * response text, with lowercase element paths, to a Bif reader. Each Yq stores its input in Y and
 * builds its body as strings. The namespace URN comes from the nsversion input, and most classes
 * throw when accountid is blank. BoE and BoC, and the BoN governance call, are the heavier cases:
 * BoE chains getCustomizationId into batched getList calls, while BoC and BoN use a BoG handler
 * that records the first failure and rethrows it afterwards. BoW reads roles from a REST endpoint
 * instead, and Bov lists the values of a named enumeration type.
 */
namespace dno220A {
    /// <summary>
    /// Looks up customizations of one type, then reads the full records for them in getList batches
    /// of up to 25 references.
    /// </summary>
    internal class BoE : BRN, Wl {
        /// <summary>
        /// Returns an empty string; the gS method of every class in this namespace does the same.
        /// </summary>
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            s("customizationtype");
            K();
            // The result of W(Y) is taken once here, before the first request, and then decides
            // for every later getList batch whether the L() header is attached.
            bool needsHeader = W(Y);
            A.M(P());
            A.G("getCustomizationId");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            // The account check runs after the action and namespace are set but before any body is
            // built, so a blank accountid throws before A.b() is reached.
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetAllCustomizations", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            string template = "    <platformMsgs:getCustomizationId>\r\n      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n    </platformMsgs:getCustomizationId>\r\n";
            // includeinactives goes through ap.Ic with default false and is written as the literal
            // "True" or "False"; customizationtype is passed through ap.Vg before it is placed in
            // the attribute.
            A.i(string.Format(template, ap.Vg(input.Jt("customizationtype")), ap.Ic(input.Jt("includeinactives"), false) ? "True" : "False"));
            A.M(d());
            string response = A.b();
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
            Bif reader = new Bif(input);
            // This first parse passes a null map and false, unlike the two-argument E used for the
            // later getList responses; the matched customizationref elements are then taken from
            // reader.W().
            reader.E(response, paths, (UEM<string, string>)null, false);
            Uvf refs = new Uvf();
            UGM found = reader.W();
            // The outer loop runs one getList call per batch while references remain. Since it
            // only enters with at least one item, the inner do-while never starts on an empty
            // list. For 60 references the batches hold 25, 25 and 10.
            while (0 < found.C()) {
                int count = 0;
                do {
                    BRp item = (BRp)found.y(0);
                    // internalId and scriptId become empty attributes when the ref lacks them. The
                    // type attribute is always the caller's customizationtype, the same for every
                    // ref in every batch.
                    refs.cw("      <platformMsgs:baseRef xsi:type=\"platformCore:CustomizationRef\" internalId=\"" + (!ap.uW(item.O.E("internalId")) ? ap.Vg(item.O.E("internalId")) : "") + "\" scriptId=\"" + (!ap.uW(item.O.E("scriptId")) ? ap.Vg(item.O.E("scriptId")) : "") + "\" type=\"" + (!ap.uW(input.Jt("customizationtype")) ? ap.Vg(input.Jt("customizationtype")) : "") + "\"/>\r\n");
                    found.N(0);
                    // When the last item has just been removed, count is forced to 25; the
                    // increment below then makes it 26, so the batch ends early. In the 10-item
                    // batch this happens after the tenth ref.
                    valid = !(found.C() == 0);
                    if (!valid) {
                        count = 25;
                    }
                    count++;
                }
                while (count < 25);
                // Per batch the header is added only when W(Y) was true before the first call; the
                // action is then switched to getList for the same connection object A.
                if (needsHeader) {
                    string header = L();
                    A.o(header);
                }
                A.G("getList");
                string body = "    <platformMsgs:getList>\r\n" + refs.ToString() + "    </platformMsgs:getList>";
                A.i(body);
                A.M(d());
                response = A.b();
                // paths is reused across batches: M(0) is applied to it and the record path is
                // added, so this batch's reader is given the getList record path.
                paths.M(0);
                paths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
                // A new reader is built for each batch response, so records from one batch are
                // parsed separately from those of the next.
                reader = new Bif(input);
                reader.E(response, paths);
                // refs is reused for the next batch; P(0) is called on it before new baseRef lines
                // are appended.
                refs.P(0);
            }
        }
    }
    /// <summary>
    /// Fetches one page of an asynchronous job's write results by jobid, using the header and
    /// account check pattern shared by the rate requests below.
    /// </summary>
    internal class BoX : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            s("jobid");
            // A blank pageindex falls back to "1", so callers only need jobid to read the first
            // page.
            string pageIndex = input.Jt("pageindex");
            bool valid = !ap.uW(pageIndex);
            if (!valid) {
                pageIndex = "1";
            }
            K();
            A.M(P());
            A.G("getAsyncResult");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            // The header is A.L() followed by r(input) and is set before the account check, so a
            // missing accountid still throws after it has been set.
            string header = A.L();
            header += r(input);
            A.o(header);
            valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetAsyncResults", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            Uvf body = new Uvf();
            // Unlike the platformMsgs prefix used elsewhere, this body declares the messages
            // namespace inline on the element, again built from nsversion.
            body.cw("    <getAsyncResult xmlns=\"urn:messages_" + ap.Vg(input.Jt("nsversion")) + ".platform.webservices.netsuite.com\">\r\n");
            body.cw("      <jobId>" + ap.Vg(input.Jt("jobid")) + "</jobId>\r\n");
            body.cw("      <pageIndex>" + ap.Vg(pageIndex) + "</pageIndex>\r\n");
            body.cw("    </getAsyncResult>\r\n");
            A.i(body.ToString());
            A.M(d());
            string response = A.b();
            Bif reader = new Bif(input);
            bool pushErrors = false;
            // valid here is true when pusherrors is blank. reader.U is called only when a value is
            // given, so a blank pusherrors leaves the reader as constructed rather than forcing
            // false.
            valid = ap.uW(input.Jt("pusherrors"));
            if (!valid) {
                pushErrors = ap.Ic(input.Jt("pusherrors"), false);
                reader.U(pushErrors);
            }
            // The writeresponse path serves both as the parse path and as the list given to
            // reader.A. The statusdetail path sits under the response element itself, not under
            // each writeresponse.
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");
            UGl<string> statusPaths = new UGl<string>();
            statusPaths.Add("/envelope/body/getasyncresultresponse/status/statusdetail");
            UGl<string> responsePaths = new UGl<string>();
            responsePaths.Add("/envelope/body/getasyncresultresponse/asyncresult/writeresponselist/writeresponse");
            reader.A(responsePaths);
            reader.W(statusPaths);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Requests budget exchange rates with an optional caller-supplied filter block and no account
    /// check.
    /// </summary>
    internal class BoM : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            string filters = "";
            // A blank filters value leaves the body with only the open and close tags. A non-blank
            // value is inserted verbatim, not through ap.Vg, so it must already be XML that fits
            // inside getBudgetExchangeRate.
            bool empty = ap.uW(input.Jt("filters"));
            if (!empty) {
                filters = input.Jt("filters");
            }
            K();
            A.M(P());
            A.G("getBudgetExchangeRate");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            string header = A.L();
            header += r(input);
            A.o(header);
            string body = "    <platformMsgs:getBudgetExchangeRate>\r\n" + filters + "    </platformMsgs:getBudgetExchangeRate>\r\n";
            A.i(body);
            A.M(d());
            string response = A.b();
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/budgetexchangeratelist/budgetexchangerate");
            Bif reader = new Bif(input);
            // The result prefix is passed to T and G(false) is called before E parses the
            // budgetexchangerate elements.
            reader.T("/envelope/body/getbudgetexchangerateresponse/getbudgetexchangerateresult/");
            reader.G(false);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Requests consolidated exchange rates using a raw filter block from the
    /// consolidatedexchangeratefilter input.
    /// </summary>
    internal class Bol : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            // The filter input is named to P with 0 here, before K() and before any request state
            // is set up.
            P("consolidatedexchangeratefilter", 0);
            K();
            A.M(P());
            A.G("getConsolidatedExchangeRate");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            string header = A.L();
            header += r(input);
            A.o(header);
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetConsolidatedExchangeRate", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            Uvf body = new Uvf();
            body.cw("    <getConsolidatedExchangeRate xmlns=\"urn:messages_" + ap.Vg(input.Jt("nsversion")) + ".platform.webservices.netsuite.com\">\r\n");
            // The filter text is appended as is, followed by CRLF, between the inline-namespace
            // open and close tags.
            body.cw(input.Jt("consolidatedexchangeratefilter") + "\r\n");
            body.cw("    </getConsolidatedExchangeRate>\r\n");
            A.i(body.ToString());
            A.M(d());
            string response = A.b();
            Bif reader = new Bif(input);
            bool pushErrors = false;
            // As in the async-result call, pusherrors is applied to the reader only when it is not
            // blank.
            valid = ap.uW(input.Jt("pusherrors"));
            if (!valid) {
                pushErrors = ap.Ic(input.Jt("pusherrors"), false);
                reader.U(pushErrors);
            }
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");
            UGl<string> statusPaths = new UGl<string>();
            // The status path here is nested under each consolidatedexchangerate element, so
            // status details are looked up per rate rather than once for the whole response.
            statusPaths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate/status/statusdetail");
            UGl<string> responsePaths = new UGl<string>();
            responsePaths.Add("/envelope/body/getconsolidatedexchangerateresponse/getconsolidatedexchangerateresult/consolidatedexchangeratelist/consolidatedexchangerate");
            reader.A(responsePaths);
            reader.W(statusPaths);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Requests currency rates with a raw currencyratefilter block, following the same steps as the
    /// consolidated-rate request.
    /// </summary>
    internal class BoR : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            P("currencyratefilter", 0);
            K();
            A.M(P());
            A.G("getCurrencyRate");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            string header = A.L();
            header += r(input);
            A.o(header);
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetCurrencyRate", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            Uvf body = new Uvf();
            body.cw("    <getCurrencyRate xmlns=\"urn:messages_" + ap.Vg(input.Jt("nsversion")) + ".platform.webservices.netsuite.com\">\r\n");
            // currencyratefilter is placed unchanged into the body, so its content must be a valid
            // XML fragment for getCurrencyRate.
            body.cw(input.Jt("currencyratefilter") + "\r\n");
            body.cw("    </getCurrencyRate>\r\n");
            A.i(body.ToString());
            A.M(d());
            string response = A.b();
            Bif reader = new Bif(input);
            bool pushErrors = false;
            valid = ap.uW(input.Jt("pusherrors"));
            if (!valid) {
                pushErrors = ap.Ic(input.Jt("pusherrors"), false);
                reader.U(pushErrors);
            }
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");
            UGl<string> statusPaths = new UGl<string>();
            // Status details are read per currencyrate element, matching the layout of the
            // consolidated-rate response.
            statusPaths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate/status/statusdetail");
            UGl<string> responsePaths = new UGl<string>();
            responsePaths.Add("/envelope/body/getcurrencyrateresponse/getcurrencyrateresult/currencyratelist/currencyrate");
            reader.A(responsePaths);
            reader.W(statusPaths);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Sends the same getCustomizationId request as BoE but stops after parsing the
    /// customizationref list, with no W(Y) step and no getList follow-up.
    /// </summary>
    internal class Boo : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            s("customizationtype");
            K();
            A.M(P());
            A.G("getCustomizationId");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetCustomizationBasicInformation", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            string template = "    <platformMsgs:getCustomizationId>\r\n      <platformMsgs:customizationType getCustomizationType=\"{0}\" />\r\n      <platformMsgs:includeInactives>{1}</platformMsgs:includeInactives>\r\n    </platformMsgs:getCustomizationId>\r\n";
            // Same rule as BoE: includeinactives defaults to false and is written as "True" or
            // "False".
            A.i(string.Format(template, ap.Vg(input.Jt("customizationtype")), ap.Ic(input.Jt("includeinactives"), false) ? "True" : "False"));
            A.M(d());
            string response = A.b();
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getcustomizationidresponse/getcustomizationidresult/customizationreflist/customizationref");
            Bif reader = new Bif(input);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Asks for the data center URLs of the given account. The account id itself is part of the
    /// request body.
    /// </summary>
    internal class Boi : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            // o(false) is called in place of the s and K steps, and no webservicesurl input is
            // read.
            o(false);
            A.G("getDataCenterUrls");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetDataCenterUrls", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            string template = "    <getDataCenterUrls xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <account>{1}</account>\r\n    </getDataCenterUrls>\r\n";
            A.i(string.Format(template, ap.Vg(input.Jt("nsversion")), ap.Vg(input.Jt("accountid"))));
            // The endpoint is a fixed web-services host rather than the value from d(), so this
            // call does not depend on a per-account domain.
            A.M("https://webservices.netsuite.com");
            string response = A.b();
            Bif reader = new Bif(input);
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getdatacenterurlsresponse/getdatacenterurlsresult/datacenterurls");
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Fetches integration governance information and parses the response as it is read, through a
    /// BoG handler.
    /// </summary>
    internal class BoN : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            K();
            // Here the header is set before the action and namespace, the reverse of the order
            // used by the other requests.
            string header = A.L();
            header += r(input);
            A.o(header);
            A.G("getIntegrationGovernanceInfo");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            A.i("    <platformMsgs:getIntegrationGovernanceInfo/>\r\n");
            A.M(d());
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getintegrationgovernanceinforesponse/getintegrationgovernanceinforesult");
            UGl<string> listNames = new UGl<string>();
            // listnames is split on commas into listNames; each piece is added as is, with no
            // trimming of spaces.
            bool empty = ap.uW(input.Jt("listnames"));
            if (!empty) {
                string listNameValue = input.Jt("listnames");
                string[] names = UvU.y(listNameValue, ",");
                for (int index = 0; index < names.Length; index++) {
                    listNames.Add(names[index]);
                }
            }
            Bif reader = new Bif(input);
            // reader.j receives the result path, a null map and true before the handler is built
            // around it; the body is parsed through the handler rather than from an A.b() string.
            reader.j(paths, (UEM<string, string>)null, true);
            BoG handler = new BoG(reader);
            A.N(handler);
            // BoG keeps the first failure it saw in Y; once A.N(handler) returns, that stored
            // exception is rethrown so a failed read does not pass silently.
            bool succeeded = handler.Y == null;
            if (!succeeded) {
                throw handler.Y;
            }
        }
    }
    /// <summary>
    /// Reads records by reference: each index of the type, basereftype and internalid inputs yields
    /// one baseRef in a single getList request.
    /// </summary>
    internal class BoC : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            P("type", 0);
            P("basereftype", 0);
            P("internalid", 0);
            int index;
            // The three lists must have equal counts. For example, 3 types with 3 base ref types
            // but 2 internal ids throws before any request is built; scriptid is not part of this
            // check.
            bool valid = input.Jn("basereftype") == input.Jn("type") && input.Jn("basereftype") == input.Jn("internalid");
            if (!valid) {
                throw BiU.A("GetList", "The number of inputs for type, baseref, and internalId must all match in order to perform a GetList call.", new object[0]);
            }
            Uvf refs = new Uvf();
            for (index = 0; index < input.Jn("type"); index++) {
                // Blank values leave the attribute out. With type and internalid of length 2 and
                // scriptid of length 1, the second baseRef has internalId but no scriptId.
                string internalIdAttribute = input.Jn("internalid") > index && !ap.uW(input.nt("internalid", index)) ? "internalId=\"" + ap.Vg(input.nt("internalid", index)) + "\"" : "";
                string scriptIdAttribute = input.Jn("scriptid") > index && !ap.uW(input.nt("scriptid", index)) ? "scriptId=\"" + ap.Vg(input.nt("scriptid", index)) + "\"" : "";
                // xsi:type is "platformCore:" plus the basereftype value. Omitted attributes leave
                // extra spaces between attributes, which XML accepts.
                refs.cw("      <platformMsgs:baseRef xsi:type=\"platformCore:" + ap.Vg(input.nt("basereftype", index)) + "\" " + internalIdAttribute + " " + scriptIdAttribute + " type=\"" + ap.Vg(input.nt("type", index)) + "\"/>\r\n");
            }
            K();
            A.M(P());
            A.G("getList");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            string header = A.L();
            header += r(input);
            A.o(header);
            string body = "    <platformMsgs:getList>\r\n" + refs.ToString() + "    </platformMsgs:getList>";
            A.i(body);
            A.M(d());
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getlistresponse/readresponselist/readresponse/record");
            UGl<string> listNames = new UGl<string>();
            bool empty = ap.uW(input.Jt("listnames"));
            if (!empty) {
                string listNameValue = input.Jt("listnames");
                string[] names = UvU.y(listNameValue, ",");
                for (index = 0; index < names.Length; index++) {
                    listNames.Add(names[index]);
                }
            }
            Bif reader = new Bif(input);
            // Each of the three reader options is set only when its input is non-blank; pushonlist
            // is passed as the raw string, the other two through ap.Ic with default false.
            empty = ap.uW(input.Jt("pushexactnetsuiteaggregates"));
            if (!empty) {
                reader.E(ap.Ic(input.Jt("pushexactnetsuiteaggregates"), false));
            }
            empty = ap.uW(input.Jt("printtags"));
            if (!empty) {
                reader.r(ap.Ic(input.Jt("printtags"), false));
            }
            empty = ap.uW(input.Jt("pushonlist"));
            if (!empty) {
                reader.IK(input.Jt("pushonlist"));
            }
            // The comma-separated listnames collected above go to reader.Id before reader.j is set
            // up with the record path.
            reader.Id(listNames);
            reader.j(paths, (UEM<string, string>)null, true);
            BoG handler = new BoG(reader);
            A.N(handler);
            // As in BoN, the first error held by the handler is rethrown after A.N returns.
            bool succeeded = handler.Y == null;
            if (!succeeded) {
                throw handler.Y;
            }
        }
    }
    /// <summary>
    /// Requests a posting transaction summary built from caller-supplied fields and filters XML
    /// plus a page index.
    /// </summary>
    internal class BoJ : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            s("fields");
            s("pageindex");
            string filters = "";
            // filters is wrapped in platformCore:filters only when given; when blank, the element
            // is left out entirely.
            bool empty = ap.uW(input.Jt("filters"));
            if (!empty) {
                filters = "      <platformCore:filters>\r\n" + input.Jt("filters") + "      </platformCore:filters>\r\n";
            }
            K();
            A.M(P());
            A.G("getPostingTransactionSummary");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            string header = A.L();
            header += r(input);
            A.o(header);
            string operationId = input.Jt("operationid");
            // fields is inserted unescaped inside platformCore:fields. The operationId element is
            // emitted only when operationid is non-blank, and pageIndex is read from the key
            // "pageIndex".
            string body = "    <platformMsgs:getPostingTransactionSummary>\r\n      <platformCore:fields>\r\n" + input.Jt("fields") + "      </platformCore:fields>\r\n" + filters + "      <platformMsgs:pageIndex>" + ap.Vg(input.Jt("pageIndex")) + "</platformMsgs:pageIndex>\r\n" + (ap.uW(operationId) ? "" : "      <platformMsgs:operationId>" + ap.Vg(operationId) + "</platformMsgs:operationId>\r\n") + "    </platformMsgs:getPostingTransactionSummary>";
            A.i(body);
            A.M(d());
            string response = A.b();
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getpostingtransactionsummaryresponse/getpostingtransactionsummaryresult/postingtransactionsummarylist/postingtransactionsummary");
            Bif reader = new Bif(input);
            // As with the budget rates, the result prefix goes to T and G(false) is called before
            // the summary elements are parsed.
            reader.T("/envelope/body/getpostingtransactionsummaryresponse/getpostingtransactionsummaryresult/");
            reader.G(false);
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Extends BoB so that the columns of a paged search definition are also read from the JSON
    /// result.
    /// </summary>
    internal class Boq : BoB, Wl, UK, UB {
        protected internal override void vB(UJv input) {
            // dlh and the extra column path are set before base.vB runs, so they are already in
            // place during the base setup.
            dlh = new BG(input);
            I.Add("/json/pagedData/searchDefinition/columns");
            base.vB(input);
        }
    }
    /// <summary>
    /// Lists the accounts and roles available to a user from the REST roles endpoint, writing one
    /// output row per role.
    /// </summary>
    internal class BoW : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("user");
            s("password");
            s("resturl");
            BS request = new BS(input.ca());
            string user = input.Jt("user");
            string password = input.Jt("password");
            // The NLAuth value puts user and password directly into the header string with no
            // encoding, and the request goes to resturl plus "/rest/roles".
            request.XX("NLAuth nlauth_email=" + user + ", nlauth_signature=" + password);
            request.iD(input.Jt("resturl") + "/rest/roles");
            UM connection = L(request);
            UU json = new UU();
            Up responseReader = new Up();
            try {
                try {
                    string content = "";
                    // If reading or parsing the body throws, the catch below tries to extract
                    // NetSuite's own error message from whatever content was read.
                    content = responseReader.P(connection);
                    json.E(content);
                } catch (System.Exception ex) {
                    string errorMessage = "";
                    try {
                        // Any failure while parsing the error body is swallowed, leaving
                        // errorMessage empty so the original exception is reported alone.
                        bool noContent = ap.uW(responseReader.f());
                        if (!noContent) {
                            json.E(responseReader.f());
                            errorMessage = ReadValue(json, "/json/error/message");
                        }
                    } catch (System.Exception) {
                    }
                    bool hasMessage = !ap.uW(errorMessage);
                    if (!hasMessage) {
                        // With no extracted message, only the original exception goes into fG;
                        // otherwise both texts are combined into one BiU error.
                        throw new fG(ap.bd(ex));
                    }
                    throw BiU.A("Core", "{0}\r\n Inner Exception: {1}", ap.bd(ex), errorMessage);
                }
            } finally {
                // connection.L() runs in the finally block, on success and on either throw path.
                connection.L();
            }
            // The JSON root is treated as an array; each element becomes a row. Paths use a
            // 1-based index, so with 2 roles the loop reads "/json/[1]/..." and then
            // "/json/[2]/...".
            json.V("/json");
            int count = json.E();
            for (int index = 0; index < count; index++) {
                input.ne("account_internalId", ReadValue(json, "/json/[" + (index + 1) + "]/account/internalId"));
                input.ne("account_name", ReadValue(json, "/json/[" + (index + 1) + "]/account/name"));
                input.ne("role_internalId", ReadValue(json, "/json/[" + (index + 1) + "]/role/internalId"));
                input.ne("role_name", ReadValue(json, "/json/[" + (index + 1) + "]/role/name"));
                input.ne("restDomain", ReadValue(json, "/json/[" + (index + 1) + "]/dataCenterURLs/restDomain"));
                input.ne("systemDomain", ReadValue(json, "/json/[" + (index + 1) + "]/dataCenterURLs/systemDomain"));
                input.ne("webservicesDomain", ReadValue(json, "/json/[" + (index + 1) + "]/dataCenterURLs/webservicesDomain"));
                // Fx is called after the seven values for one role, so each role appears as its
                // own group of outputs.
                input.Fx();
            }
        }
        /// <summary>
        /// Returns the value at a JSON path, or an empty string when any step throws, so a missing
        /// field never stops the role loop.
        /// </summary>
        private string ReadValue(UU json, string path) {
            string value = "";
            try {
                json.V(path);
                value = json.W();
                // The || short-circuits, so an empty value never reaches the last-character index.
                // Only a value that both starts and ends with a double quote is rewritten with
                // UvU.C before ap.VC.
                bool notQuoted = value.IndexOf('"') != 0 || !(value[value.Length - 1] == '"');
                if (!notQuoted) {
                    value = UvU.C(value, 1, value.Length - 1);
                }
                value = ap.VC(value);
            } catch (System.Exception) {
            }
            string result = value;
            return result;
        }
    }
    /// <summary>
    /// Lists the saved searches of one search type.
    /// </summary>
    internal class BoH : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            s("searchtype");
            string searchType = input.Jt("searchtype");
            // Only the first character is lowercased, so "CustomerSearch" becomes
            // "customerSearch".
            searchType = UvU.C(searchType, 0, 1).ToLower() + UvU.C(searchType, 1, searchType.Length);
            K();
            A.M(P());
            A.G("getSavedSearch");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetSavedSearch", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            string template = "    <getSavedSearch xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n      <record searchType=\"{1}\"/>\r\n    </getSavedSearch>\r\n";
            A.i(string.Format(template, ap.Vg(input.Jt("nsversion")), ap.Vg(searchType)));
            A.M(d());
            string response = A.b();
            Bif reader = new Bif(input);
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getsavedsearchresponse/getsavedsearchresult/recordreflist/recordref");
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Asks for the current NetSuite server time, with the usual account check.
    /// </summary>
    internal class Bop : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("webservicesurl");
            K();
            A.M(P());
            A.G("getServerTime");
            A.P("urn:messages_" + input.Jt("nsversion") + ".platform.webservices.netsuite.com");
            bool valid = !ap.uW(input.Jt("accountid"));
            if (!valid) {
                throw BiU.A("GetServerTime", "An account must be specified in order to login to NetSuite.", new object[0]);
            }
            string template = "    <getServerTime xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\"/>\r\n";
            A.i(string.Format(template, ap.Vg(input.Jt("nsversion"))));
            A.M(d());
            string response = A.b();
            Bif reader = new Bif(input);
            UGl<string> paths = new UGl<string>();
            paths.Add("/envelope/body/getservertimeresponse/getservertimeresult");
            reader.E(response, paths);
        }
    }
    /// <summary>
    /// Receives response callbacks for the streamed getList and governance calls, forwarding
    /// decoded characters to the reader and holding the first error in Y.
    /// </summary>
    internal class BoG : UK, UB, fa {
        /// <summary>
        /// Starts as "xml", so a response without a content-type header is still treated as XML.
        /// </summary>
        private string contentType = "xml";
        private aN decoder = null;
        private Bif reader = null;
        /// <summary>
        /// Holds the first error only; H, O and l all leave it unchanged once set, and the callers
        /// rethrow it after the request.
        /// </summary>
        public To Y = null;

        #region UK Members

        /// <summary>
        /// When state is 1, reader.j() is called with no arguments, and a To thrown there is kept
        /// in Y rather than propagated.
        /// </summary>
        public void I(int state) {
            bool finished = state == 1;
            if (finished) {
                try {
                    this.reader.j();
                } catch (To ex) {
                    this.Y = ex;
                }
            }
        }

        public void w(int code, string text) {
        }

        public void H(int code, string message) {
            // A code of 0 is never recorded as an error.
            bool skip = this.Y != null || code == 0;
            if (!skip) {
                this.Y = new To(code + "", message);
            }
        }

        public void p(int code, string name, string value) {
        }

        public void F(string name, bool[] flags) {
        }

        public void x(string name, string value, string scheme, string realm, string text, bool flag) {
        }

        public void O(string version, int statusCode, string reason) {
            // Only status 206 is turned into an error, because a partial response cannot be read.
            bool skip = this.Y != null || statusCode != 206;
            if (!skip) {
                this.Y = BiU.A("206", "NetSuite has returned with partial data. Unable to read the response.", new object[0]);
            }
        }

        public void l(int part, long offset, int length, byte[] data) {
            // Only part 1 is processed, and nothing more is decoded once an error has been
            // recorded.
            bool skip = part != 1 || this.Y != null;
            if (!skip) {
                bool notXml = !this.contentType.Equals("xml");
                if (notXml) {
                    // A non-XML content type seen in c() becomes an error naming that type, and
                    // the bytes are dropped.
                    this.Y = KB.A("500", "Invalid XML markup. Expected xml, but instead found [{0}].", new object[] {
                        this.contentType
                    });
                } else {
                    try {
                        // To errors are kept as they are; any other exception is wrapped in fG so
                        // that Y always holds a To-compatible value.
                        this.decoder.y(data, 0, data.Length);
                    } catch (To ex) {
                        this.Y = ex;
                    } catch (System.Exception ex) {
                        this.Y = new fG(ex);
                    }
                }
            }
        }

        public void e(string name, int code, string text) {
        }

        public void J(int code, string text) {
        }

        #endregion

        #region UB Members

        public void c(string name, string value) {
            // Any content-type value containing "xml" is stored as just "xml"; anything else is
            // stored in full so that l can report it.
            bool isContentType = ap.IO(name, "content-type");
            if (isContentType) {
                bool isXml = value.Contains("xml");
                if (isXml) {
                    this.contentType = "xml";
                } else {
                    this.contentType = value;
                }
            }
        }

        #endregion

        #region fa Members

        public void l(byte[] data, string name, string type, string encoding, bool[] flags) {
        }

        public void w(string text) {
        }

        public void H(int code) {
        }

        public void q(char[] buffer, int offset, int count) {
            // Character chunks are passed straight to the reader with their offset and count.
            this.reader.P(buffer, offset, count);
        }

        #endregion

        public BoG(Bif reader) {
            this.reader = reader;
            // The decoder is created for UTF-8 with this handler as its target, tying decoded
            // output to q above.
            this.decoder = new aN("utf-8", this);
        }
    }
    /// <summary>
    /// Writes one "value" output for each entry of the enumeration type whose name matches the type
    /// input.
    /// </summary>
    internal class Bov : BRN, Wl {
        public string gS() {
            string result = "";
            return result;
        }
        public void Yq(UJv input) {
            Y = input;
            s("type");
            i(input);
            UEM<string, BND> types = BiK.K(input.Jt("nsversion"));
            UGi keys = types.d();
            // The match ignores case on both sides: the input is lowercased here and each
            // definition's L is lowercased before the comparison.
            string typeName = input.Jt("type").ToLower();
            for (; keys.Fq();) {
                string key = (string)keys.FD();
                BND definition = types.E(key);
                bool skip = !definition.L.ToLower().Equals(typeName);
                if (!skip) {
                    // A matching definition is cast to BNX. If no definition matches, the loop
                    // ends without writing anything.
                    BNX enumDefinition = (BNX)(object)definition;
                    for (int index = 0; index < enumDefinition.P.E(); index++) {
                        input.ne("value", enumDefinition.P.K(index));
                        input.Fx();
                    }
                    // The search stops at the first matching definition, so duplicate names yield
                    // only the first one's values.
                    break;
                }
            }
        }
    }
}
