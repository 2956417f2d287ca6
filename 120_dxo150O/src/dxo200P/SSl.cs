/*
 * Reads records from the accounting and payroll APIs, and SSD is a variant for history endpoints.
 * vM collects request options from input and calls the overridable Sk for the URL. It then sends a
 * GET with an optional If-Modified-Since header, or parses a responseXML given on input, and feeds
 * the body to MM with response, array and aggregate mappings. OR numbers rows, runs the DI hook
 * and sets nextPage, either from the Page value O or, for Journals, from the current
 * JournalNumber. SSD replaces Sk with a history URL and DI with per-date sequence ids.
 */
using System;
using evdefen.sqlserver.client;
using evdefen.sqlserver.api;
using System.Web;
namespace dxo200P {
    internal class SSl : SSO, DD, SF {
        public String vH() {
            String result = "";
            return result;
        }

        protected internal virtual String Sk(RGR input, String resourceId, OMl<String> queryParams) {
            if (Fe.Dq(this.crn)) {
                throw new vx("XeroOpsReceiveData", "Resource must be set.");
            }
            String url = "https://api.xero.com/";
            Boolean idInPath = false;
            if (base.j == 0 && this.crn.Equals("CISSettings")) {
                this.Db(resourceId);
                url = url + "api.xro/2.0/Contacts/" + resourceId + "/CISSettings";
                idInPath = true;
            }
            else if (base.j == SSO.Rw.fro) {
                url = url + "payroll.xro/1.0/" + this.crn;
            }
            else if (base.j == SSO.Rw.esu) {
                url = url + "api.xro/2.0/" + this.crn;
            }
            // For a base.j other than the three handled above, url is still the bare host at this
            // point, before the id.
            if (!idInPath && !(Fe.Dq(resourceId))) {
                Db(resourceId);
                url = url + "/" + resourceId;
            }
            if (!Fe.Dq(input.wU("where"))) {
                queryParams.Add(("where=" + Fe.Dk(input.wU("where"))));
            }
            if (!Fe.Dq(input.wU("order"))) {
                queryParams.Add(("order=" + Fe.Dk(input.wU("order"))));
            }
            if (!Fe.Dq(input.wU("page"))) {
                queryParams.Add(("page=" + Fe.Dk(input.wU("page"))));
            }
            // offset is sent only when R is positive. R comes from offset in vM for Journals, so
            // an offset of 0 adds nothing, and R is -1 unless a Journals call has set it.
            if (!Fe.Dq(input.wU("offset")) && this.R > 0) {
                queryParams.Add(("offset=" + Fe.Dk(input.wU("offset"))));
            }
            // includeArchived is normalised through Fe.hn and Fe.Dw and lower-cased before Fe.Dk.
            if (!Fe.Dq(input.wU("includeArchived"))) {
                queryParams.Add(("includeArchived=" + Fe.Dk(Fe.Dw(Fe.hn(input.wU("includeArchived"), false)).ToLower())));
            }
            if (!Fe.Dq(input.wU("unitdp"))) {
                queryParams.Add(("unitdp=" + Fe.Dk(input.wU("unitdp"))));
            }
            // The resource filters are added only when isOrClause does not read as true under
            // Fe.hn with default false. crn is lower-cased, so Invoices and invoices both match.
            // Parameter names differ by resource: statusValue becomes Statuses for invoices,
            // status for purchase orders and Status for quotes.
            if (!Fe.hn(input.wU("isOrClause"), false)) {
                String resource = this.crn.ToLower();
                if (resource.Equals("invoices")) {
                    if (!Fe.Dq(input.wU("statusValue"))) {
                        queryParams.Add(("Statuses=" + Fe.Dk(input.wU("statusValue"))));
                    }
                    if (!Fe.Dq(input.wU("contact.contactidValue"))) {
                        queryParams.Add(("ContactIDs=" + Fe.Dk(input.wU("contact.contactidValue"))));
                    }
                    if (!Fe.Dq(input.wU("invoicenumberValue"))) {
                        queryParams.Add(("InvoiceNumbers=" + Fe.Dk(input.wU("invoicenumberValue"))));
                    }
                    if (!Fe.Dq(input.wU("invoiceidValue"))) {
                        queryParams.Add(("IDs=" + Fe.Dk(input.wU("invoiceidValue"))));
                    }
                }
                else if (resource.Equals("purchaseorders")) {
                    if (!Fe.Dq(input.wU("statusValue"))) {
                        queryParams.Add(("status=" + Fe.Dk(input.wU("statusValue"))));
                    }
                    if (!Fe.Dq(input.wU("datefromValue"))) {
                        queryParams.Add(("datefrom=" + Fe.Dk(input.wU("datefromValue"))));
                    }
                    if (!Fe.Dq(input.wU("datetoValue"))) {
                        queryParams.Add(("dateto=" + Fe.Dk(input.wU("datetoValue"))));
                    }
                }
                else if (resource.Equals("contacts")) {
                    if (!Fe.Dq(input.wU("contactidValue"))) {
                        queryParams.Add(("IDs=" + Fe.Dk(input.wU("contactidValue"))));
                    }
                }
                else if (resource.Equals("quotes")) {
                    if (!Fe.Dq(input.wU("statusValue"))) {
                        queryParams.Add(("Status=" + Fe.Dk(input.wU("statusValue"))));
                    }
                    if (!Fe.Dq(input.wU("contact.contactidValue"))) {
                        queryParams.Add(("ContactID=" + Fe.Dk(input.wU("contact.contactidValue"))));
                    }
                }
                else if (resource.Equals("journals")) {
                    if (!Fe.Dq(input.wU("PaymentsOnly"))) {
                        queryParams.Add(("paymentsOnly=" + Fe.Dk(input.wU("PaymentsOnly"))));
                    }
                }
            }
            return url;
        }

        /// <summary>
        /// DI is a per-row hook that OR calls before setting nextPage; it does nothing here, and
        /// SSD overrides it.
        /// </summary>
        protected internal virtual void DI(RGR input) {
        }

        public void vM(RGR input) {
            this.DN(input);
            String response = Fe.hD(input.wU("responseXML"), "");
            String url;
            String txnDateStr;
            Boolean zeroBasedJst;
            String returnType;
            // For Journals, R takes offset (0 if absent), which makes OR use JournalNumber as
            // nextPage. The change date comes from modifiedafter, falling back to createddateutc.
            // Other resources use updateddateutc.
            if (Fe.hW(input.wU("Resource"), "Journals")) {
                this.R = Fe.hh(input.wU("offset"), 0);
                txnDateStr = Fe.hD(input.wU("modifiedafter"), Fe.hD(input.wU("createddateutc"), ""));
            }
            else {
                txnDateStr = Fe.hD(input.wU("updateddateutc"), "");
            }
            // ModifiedAfterIsGMT is passed to vy.T as its second argument when the date is parsed
            // for the header.
            zeroBasedJst = Fe.hn(input.wU("ModifiedAfterIsGMT"), false);
            this.O = Fe.hh(input.wU("Page"), -1);
            String resourceId = Fe.hD(input.wU("ResourceId"), "");
            // A responseXML supplied on input skips the request and is parsed as text/xml.
            // Otherwise returnType comes from oi.H().
            returnType = "text/xml";
            if (Fe.Dq(response)) {
                OMl<String> queryParams = new OMl<String>();
                url = this.Sk(input, resourceId, queryParams);
                if (queryParams.yw() > 0) {
                    url += "?";
                    for (Int32 i = 0; i < (queryParams.yw())
                ; i++) {
                        if (i > 0) {
                            url += "&";
                        }
                        url += queryParams.xk(i);
                    }
                }
                var requestInfo = input.DF();
                requestInfo.lx(input.DS());
                this.De(requestInfo);
                var req = new RT(requestInfo);
                req.wo(url);
                req.g(this.h(url, "GET"));
                req.m("application/xml");
                // If-Modified-Since carries the date in yyyy-MM-dd'T'HH:mm:ss form; with no change
                // date, the header is left out.
                if (!(Fe.Dq(txnDateStr))) {
                    vy modifiedSince = vy.T(txnDateStr, zeroBasedJst, true);
                    req.o("If-Modified-Since", modifiedSince.OG("yyyy-MM-dd\'T\'HH:mm:ss", true));
                }
                this.p(req, crn, true);
                var oi = new RG(req);
                RN responseBuffer = new RN();
                oi.X(responseBuffer);
                try {
                    try {
                        oi.D();
                    } catch (vx ex) {
                        // A vx from D sets b false, goes to Y, and ends vM before any parsing.
                        b = false;
                        this.Y(input, ex, responseBuffer.h(), oi.b());
                        return;
                    }
                } finally {
                    oi.e();
                }
                response = responseBuffer.h();
                returnType = oi.H();
            }
            String singularRepeat = Fe.hD(input.wU("RepeatElement"), "");
            // A ResourceId means a single-record response, so SingularRepeatElement replaces
            // RepeatElement when given. SubRepeatElement follows the same rule below.
            if (!Fe.Dq(resourceId)) {
                singularRepeat = Fe.hD(input.wU("SingularRepeatElement"), singularRepeat);
            }
            RlP responseMap;
            responseMap = new RlP();
            RlP arrayMap;
            arrayMap = new RlP();
            RlP aggregateMap;
            aggregateMap = new RlP();
            // xmlResponsePath and xmlResponseAttrName pair by index. Entries whose valueFormat is
            // "aggregate" also go into aggregateMap and stay in responseMap.
            if (input.wD("xmlResponsePath") != input.wD("xmlResponseAttrName")) {
                throw new vx("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
            }
            for (Int32 i = 0; i < (input.wD(("xmlResponsePath")))
            ; i++) {
                String xpath = input.Fe("xmlResponsePath", i);
                String element = input.Fe("xmlResponseAttrName", i);
                responseMap.C(xpath, element);
                if (!(Fe.Dq(input.Fe("valueFormat", i))) && input.Fe("valueFormat", i).Equals("aggregate")) {
                    aggregateMap.C(input.Fe("xmlResponsePath", i), input.Fe("xmlResponseAttrName", i));
                }
            }
            if (input.wD("xmlArrayResponsePath") != input.wD("xmlArrayResponseAttrName")) {
                throw new vx("XeroOpsReceiveData", "You must specify an xmlArrayResponsePath for each xmlArrayResponseAttrName, and vice versa.");
            }
            // Array mappings pair by index in the same way and are handed to parser.n.
            for (Int32 i = 0; i < (input.wD(("xmlArrayResponsePath")))
            ; i++) {
                arrayMap.C(input.Fe("xmlArrayResponsePath", i), input.Fe("xmlArrayResponseAttrName", i));
            }
            MM parser = new MM(input);
            parser.g(returnType);
            parser.m((SF)(this));
            parser.n(arrayMap);
            parser.C(aggregateMap);
            parser.u(true);
            if (!Fe.Dq(input.wU("SubRepeatElement"))) {
                String re = input.wU("SubRepeatElement");
                if (!Fe.Dq(resourceId)) {
                    re = Fe.hD(input.wU("SingularSubRepeatElement"), re);
                }
                parser.h(re);
            }
            try {
                parser.T(response, responseMap, singularRepeat, true);
            } catch (vx ex) {
                // Only a vx mentioning "Unbalanced element tag" is absorbed, and vM returns; any
                // other vx is rethrown.
                if (Fe.aY(ex).Contains("Unbalanced element tag")) {
                    return;
                }
                throw ex;
            }
        }

        public void OS(OMl<Rcx> rows) {
        }

        /// <summary>
        /// Example: Page 2 gives nextPage "3". For Journals, R is at least 0, so nextPage is then
        /// replaced by the row's JournalNumber. CopyResource names a column that receives
        /// ResourceId.
        /// </summary>
        public void OR(RGR input) {
            if (this.crp) {
                base.OR(input);
            }
            else {
                // This j is the class's own row counter, hiding the base.j that Sk reads.
                this.j++;
                this.DI(input);
                var current = input.DM();
                String copyResponse = input.wU("CopyResource");
                if (!Fe.Dq(copyResponse)) {
                    input.Fb(copyResponse, input.wU("ResourceId"));
                }
                if (this.O > 0) {
                    input.Fb("nextPage", Fe.Dj(this.O + 1));
                }
                if (this.R >= 0) {
                    input.Fb("nextPage", input.DM().lS("JournalNumber"));
                }
                input.Dx();
            }
        }

        /// <summary>
        /// j counts rows, separately from base.j. O holds Page (-1 if absent), and R holds the
        /// Journals offset (-1 otherwise).
        /// </summary>
        protected internal int j = 0;
        protected internal int O = -1;
        protected internal Int32 R = -1;
    }

    internal class SSD : SSl, DD, SF {
        protected internal override String Sk(RGR input, String resourceId, OMl<String> queryParams) {
            String resource = this.crn.Replace(("History"), "");
            Db(resourceId);
            String url = "https://api.xero.com/";
            // The cast reaches SSO's j, since SSl and SSD each declare their own j.
            if (((SSO)this).j == SSO.Rw.fro) {
                url = url + "payroll.xro/1.0/" + resource + "/" + resourceId + "/history";
            }
            else if (((SSO)this).j == SSO.Rw.esu) {
                url = url + "api.xro/2.0/" + resource + "/" + resourceId + "/history";
            }
            return url;
        }

        /// <summary>
        /// Rows that share a Date get increasing numbers, which restart at 1 when Date changes. For
        /// example, Dates A, A, B with ResourceId R give Ids 1|A/R, 2|A/R, 1|B/R. Only the previous
        /// row is compared, so a Date that comes back after another also restarts at 1.
        /// </summary>
        protected internal override void DI(RGR input) {
            Rcx row = input.DM();
            if (!row.lS("Date").Equals(crr)) {
                j = 1;
                crr = row.lS("Date");
            }
            else {
                j++;
            }
            input.Fb("Id", j + "|" + crr + "/" + input.wU("ResourceId"));
            // ResourceId is also written under the column named by XeroKeyAttr.
            input.Fb(input.wU("XeroKeyAttr"), input.wU("ResourceId"));
        }
        /// <summary>
        /// j and crr carry the sequence number and the previous Date between OR calls; crr starts
        /// empty.
        /// </summary>
        private Int32 j = 0;
        private String crr = "";
    }
}
