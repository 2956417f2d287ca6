/*
 * Reads records from the files, assets or projects APIs, with base.j choosing which. E builds the
 * resource path and the query entries. vM sends a GET, or parses a responseXml given on input, and
 * passes the body to SN with the xmlResponsePath mappings. OR adjusts the current row: it sets
 * nextPage, trims projects dates and builds a composite id in the same form that E accepts as
 * ResourceId. E sets O and crs, which vM and OR read afterwards.
 */
using System;
using evdefen.sqlserver.client;
using evdefen.sqlserver.api;
using System.Web;

namespace dxo200P {
    /// <summary>
    /// root class for get requests
    /// </summary>
    internal class SSU : SSO, Sx, DD {
        public String vH() {
            String result = "";
            return result;
        }

        private void E(RGR input, RDM url, String resourceId, OMl<String> queryParams) {
            if (Fe.Dq(this.crn)) {
                throw new vx("XeroOpsReceiveData", "Resource must be set.");
            }
            // For any base.j other than these three, no host is added, so the url begins with the
            // resource segment.
            if (base.j == Rw.esl) {
                url.lb("https://api.xero.com/").lb("files.xro/1.0/");
            }
            else if (base.j == Rw.est) {
                url.lb("https://api.xero.com/").lb("assets.xro/1.0/");
            }
            else if (base.j == Rw.esv) {
                url.lb("https://api.xero.com/").lb("projects.xro/2.0/");
            }
            String assocId = null;
            String fileId = null;
            // An Associations id takes one of three shapes. A leading slash marks an association
            // id after it, a later slash separates a file id, and no slash makes the whole value
            // the file id. An empty ResourceId takes the no-slash branch, since IndexOf returns
            // -1.
            if (base.j == Rw.esl && crn.Equals("Associations")) {
                Int32 slashIndex = resourceId.IndexOf('/');
                if (slashIndex == 0) {
                    assocId = RDj.s(resourceId, 1);
                }
                else if (slashIndex > 0) {
                    fileId = RDj.n(resourceId, 0, slashIndex);
                }
                else {
                    fileId = resourceId;
                }
                // O = 1 makes OR build row ids as fileid/objectid.
                O = 1;
            }
            if (base.j == Rw.esl && fileId != null) {
                url.lb("Files");
            }
            else if (base.j == Rw.esv) {
                // O values 2 and 3 tell OR which child id column joins projectId in the composite
                // id.
                if (crn.Equals("tasks")) {
                    url.lb("projects");
                    O = 2;
                }
                else if (crn.Equals("time")) {
                    url.lb("projects");
                    O = 3;
                }
                else {
                    url.lb(this.crn.ToLower());
                }
            }
            else {
                url.lb(this.crn);
            }
            // A file id gives the path Files/{fileId}/Associations. An association id gives
            // Associations/{assocId}, since the segment before it came from crn.
            if (base.j == Rw.esl && crn.Equals("Associations")) {
                if (fileId != null) {
                    url.lb("/").lb(fileId).lb("/Associations");
                }
                else if (assocId != null) {
                    url.lb("/").lb(assocId);
                }
                else {
                    throw new vx("Xero", "One of the Id fields given to Associations is invalid");
                }
            }
            else if (base.j == Rw.esv && (crn.Equals("tasks") || crn.Equals("time"))) {
                String parentId;
                String childId;
                // Only the first two entries of the Fe.KB result are read; a value without a slash
                // is treated as the parent id alone.
                if (resourceId.Contains("/")) {
                    String[] sep = Fe.KB(resourceId, '/');
                    parentId = sep[0];
                    childId = sep[1];
                }
                else {
                    parentId = resourceId;
                    childId = null;
                }
                Db(parentId);
                url.lb("/").lb(parentId).lb("/").lb(crn.ToLower());
                if (!(Fe.Dq(childId))) {
                    Db(childId);
                    url.lb("/").lb(childId);
                    crs = true;
                }
            }
            else if ((base.j == Rw.est && crn.Equals("AssetTypes")) ||
                    (base.j == Rw.esv && crn.Equals("projectsusers")) ){
                // these resources take no id in the path
            }
            else if (!(Fe.Dq(resourceId))) {
                Db(resourceId);
                url.lb("/").lb(resourceId);
                // crs marks a path ending in a record id, which makes vM prefer
                // SingularRepeatElement.
                crs = true;
            }
            if (!Fe.Dq(input.wU("page"))) {
                queryParams.Add(("page=" + Fe.Dk(input.wU("page"))));
            }
            // AssetStatusValue is upper-cased before it is sent as status.
            if (!Fe.Dq(input.wU("AssetStatusValue"))) {
                queryParams.Add(("status=" + Fe.Dk(input.wU("AssetStatusValue").ToUpper())));
            }
        }

        public void vM(RGR input) {
            this.DN(input);
            // This j is the Page field of this class, separate from the base.j that E uses to
            // choose the API. It is -1, the default given to Fe.hh, when Page yields nothing.
            this.j = Fe.hh(input.wU("Page"), -1);
            String k = Fe.hD(input.wU("ResourceId"), "");
            String response = input.wU("responseXml");
            String returnType = "application/json";

            // When responseXml is supplied, no request is sent and it is parsed as
            // application/json. Otherwise returnType comes from oi.H() after the call.
            if (Fe.Dq(response)) {
                OMl<String> qss = new OMl<String>();
                RDM url = new RDM();
                this.E(input, url, k, qss);
                if (qss.yw() > 0) {
                    url.lb("?");
                    for (Int32 i = 0; i < (qss.yw())
                ; i++) {
                        if (i > 0) {
                            url.lb("&");
                        }
                        url.lb(qss.xk(i));
                    }
                }
                var requestInfo = input.DF();
                requestInfo.lx(input.DS());
                this.De(requestInfo);
                var req = new RT(requestInfo);
                req.wo(url.ToString());
                req.g(this.h(url.ToString(), "GET"));
                this.p(req, crn, true);
                var oi = new RG(req);
                RN responseBuffer = new RN();
                oi.X(responseBuffer);
                try {
                    try {
                        oi.D();
                    } catch (vx ex) {
                        // On a vx from D, b is set false, the error goes to Y, and vM returns
                        // without parsing.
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
            // Only E sets crs, so when responseXml is supplied, E does not run and crs keeps its
            // previous value.
            if (crs) {
                singularRepeat = Fe.hD(input.wU("SingularRepeatElement"), singularRepeat);
            }
            RlP responseMap;
            responseMap = new RlP();
            // Paths and names pair by position, so their counts must match; entry i of each list
            // forms one responseMap entry.
            if (input.wD("xmlResponsePath") != input.wD("xmlResponseAttrName")) {
                throw new vx("XeroOpsReceiveData", "You must specify an xmlResponsePath for each xmlResponseAttrName, and vice versa.");
            }
            for (Int32 i = 0; i < (input.wD(("xmlResponsePath")))
            ; i++) {
                responseMap.C(input.Fe("xmlResponsePath", i), input.Fe("xmlResponseAttrName", i));
            }
            SN parser = new SN(input);
            ((SI)parser).Y(returnType);
            parser.u(this);
            parser.OF(responseMap);
            parser.B(true);
            try {
                parser.Y(response, singularRepeat);
            } catch (vx ex) {
                // A vx whose text contains "Unbalanced element tag" ends vM quietly; any other vx
                // is rethrown.
                if (Fe.aY(ex).Contains("Unbalanced element tag")) {
                    return;
                }
                throw ex;
            }
        }

        public void OR(RGR input) {
            if (crp) {
                base.OR(input);
            }
            else {
                Rcx row = input.DM();
                // Example: Page 3 gives nextPage "4". With Page absent, j is -1 and nextPage is
                // left alone.
                if (j > 0) {
                    row.xN("nextPage", (j + 1).ToString());
                }
                if (base.j == Rw.esv) {
                    String date = row.lS("date");
                    String deadline = row.lS("deadline");
                    // For projects rows, date and deadline keep only the text before the first T,
                    // through RDj.n.
                    if (!Fe.Dq(date)) {
                        Int32 tpos = date.IndexOf('T');
                        row.xI("date", RDj.n(date, 0, (tpos)));
                    }
                    if (!Fe.Dq(deadline)) {
                        Int32 tpos = deadline.IndexOf('T');
                        row.xI("deadline", RDj.n(deadline, 0, (tpos)));
                    }
                }
                // These composite ids use the parent/child slash form that E parses from
                // ResourceId, so a row id can be passed back to fetch that record.
                if (O == 1) {
                    row.xN("id", row.lS("fileid") + "/" + row.lS("objectid"));
                }
                else if (O == 2) {
                    row.xN("id", row.lS("projectId") + "/" + row.lS("taskId"));
                }
                else if (O == 3) {
                    row.xN("id", row.lS("projectId") + "/" + row.lS("timeEntryId"));
                }
                input.Dx();
            }
        }
        /// <summary>
        /// j holds Page. O selects the composite id form: 0 none, 1 associations, 2 tasks, 3 time.
        /// crs marks a path ending in a record id.
        /// </summary>
        protected internal Int32 j = -1;
        protected internal Int32 O = 0;
        protected internal Boolean crs = false;
    }
}
