/*
 * Turns a table-style Get, Post, Merge or Delete into a request against the service, then shapes
 * each returned row for output. vM is the entry point. It loads the table's column definitions,
 * finds the key column and works out the key value v and the line number x. It then picks a
 * handler and, for writes, builds the request paths. BuildRequestPaths fills the parallel
 * xmlRequestPath and xmlRequestPathValue lists, and the Prepare methods then edit those lists by
 * index, so they must run after it. vZ reads state that vM leaves behind (csm, csk, csl, csq, csn,
 * cso, csr, x, S) and keeps its own counters csi and a across the rows of one run.
 */
using System;

namespace dxo200P
{
	/// <summary>
	/// Runs Get, Post, Merge and Delete operations against the service tables and returns the resulting rows.
	/// </summary>
	internal class SMM : SMO, DD, Iv
	{

        //
        // Instance Variables
        // ===============================
        
        protected internal String M = "";
        /// <summary>
        /// Key value of the targeted record, taken from the filter or from a query mapping; empty
        /// when the statement addresses no single record. vM may rewrite it into a project/child
        /// pair or strip an "n|" prefix from it.
        /// </summary>
        protected internal String v = "";
        protected internal String F = "";
        /// <summary>
        /// Line number taken from the part of an "n|key" Id before the bar. BuildRequestPaths may
        /// replace it with the next free line number when new line items are appended.
        /// </summary>
        protected internal String x = "";
        /// <summary>
        /// Position of the current row within its run of rows that share the same key value; vZ
        /// restarts it at 1 whenever the key changes.
        /// </summary>
        protected internal int csi = 1;
        /// <summary>
        /// Key value of the previous row seen by vZ, compared against each new row to decide
        /// whether csi advances or restarts.
        /// </summary>
        protected internal String a = "";
        /// <summary>
        /// Lower-cased names of array columns that lie outside the sub-repeat element S.
        /// BuildRequestPaths splits their values on commas into indexed elements.
        /// </summary>
        protected internal OMl<string> y = new OMl<string>();
        /// <summary>
        /// Lower-cased names of array columns whose response path lies under S. Their request names
        /// get a "#row" suffix so that each line item row is addressed on its own.
        /// </summary>
        protected internal OMl<string> s = new OMl<string>();
        /// <summary>
        /// Names of columns flagged Required; a Post without an aggregate column fails if any of
        /// them is absent from the statement.
        /// </summary>
        protected internal OMl<string> csj = new OMl<string>();
        /// <summary>
        /// Row cap read from the statement; -1 means no cap. vZ stops emitting once csm reaches csk
        /// + csl.
        /// </summary>
        protected internal int csk = -1;
        /// <summary>
        /// Number of leading rows to skip, from OutputOffset; vZ only emits rows while csm is
        /// greater than this.
        /// </summary>
        protected internal int csl = 0;
        /// <summary>
        /// Running row counter. It is seeded from the first part of rows@next on a follow-up page
        /// and incremented once for every row vZ lets past its key check.
        /// </summary>
        protected internal int csm = 0;
        protected internal bool csn = false;
        /// <summary>
        /// Set during the three-pass asset fetch so that vZ rebuilds each row in csb.DM() before
        /// the usual checks.
        /// </summary>
        protected internal bool cso = false;
        /// <summary>
        /// True for the Rf, Rs and Rn kinds of base.v. These use "/" as the root path and the SSU,
        /// SSH and SSF handlers instead of the /Response-based ones.
        /// </summary>
        protected internal bool csp = false;
        /// <summary>
        /// True when the statement resolves to a single record. It switches R and S to their
        /// singular forms and stops vZ from writing a rows@next marker.
        /// </summary>
        protected internal bool csq = false;
        /// <summary>
        /// Line item ID values taken from the request paths of an invoice write; vZ drops any
        /// output row whose css column holds one of them.
        /// </summary>
        protected internal RON<String, String> csr = new RON<String, String>();
        /// <summary>
        /// Column definitions of the current table, built in vM before any helper that reads them
        /// runs.
        /// </summary>
        DN tableColumns;
        /// <summary>
        /// Action name read from the request. A Post on an existing key is turned into "Merge"
        /// here, which changes the base path and null handling in BuildRequestPaths.
        /// </summary>
        protected internal string csg;
        /// <summary>
        /// Handler passed to csb.Sw at the end of vM; left null when the asset sweep has already
        /// run its own passes.
        /// </summary>
        protected internal DD csh;
        /// <summary>
        /// "/" or "/Response" depending on csp. Every request path is built by removing this prefix
        /// (plus "/" + F for an Rm insert) from R, S or a column path.
        /// </summary>
        String rootPath;
        /// <summary>
        /// Repeat element path. Relative column paths are resolved against it, and GetRequestXPath
        /// removes the base path from its start.
        /// </summary>
        protected internal string R;
        /// <summary>
        /// Sub-repeat element path for line item arrays; empty when the table has none.
        /// BuildRequestPaths may drop its trailing "/".
        /// </summary>
        protected internal string S;
        /// <summary>
        /// Name of the column flagged other:xeroLineItemId; vZ uses it to find rows whose value is
        /// listed in csr.
        /// </summary>
        protected internal string css;


        //
        // Public Methods
        // =======================
        
        public string vH() 
        {
            // Always yields an empty string.
            string c = "";
            return c;
        }
        

        /// <summary>
        /// Runs the whole operation. It resolves columns, key and line number, then branches on
        /// Action to pick a handler and prepare the request. Writes go out through csb.FZ and are
        /// followed by a read handler, and every branch except the asset sweep and the
        /// ContactGroups early return ends in csb.Sw with the chosen handler.
        /// </summary>
        public void vM(RGR c)
        {
            B(c);
            csg = this.csc.lS("Action");
            R = Fe.hD(this.csc.lS("RepeatElement"), "");
            S = Fe.hD(this.csc.lS("SubRepeatElement"), "");
            // The root path picked here is removed from every request path later, so it must match
            // where these tables place their elements.
            csp = (base.v == SMO.Rl.Rf || base.v == SMO.Rl.Rs || base.v == SMO.Rl.Rn);
            if (csp) {
                rootPath = "/";
            }else {
                rootPath = "/Response";
            }
            String resource = this.csc.lS("Resource");
            // vZ writes rows@next as csm, a bar and the service's next page token. On a follow-up
            // call the first part restores the row counter and the second becomes the offset
            // (Journals) or page value. For example, "40|3" gives csm 40 and page 3.
            if (!Fe.Dq(this.csc.lS("rows@next")))
            {
                String[] nextParts = Fe.KK(this.csc.lS("rows@next"), "|");
                if (Fe.hW(resource, "Journals"))
                {
                    this.csm = Fe.hh(nextParts[0], 0);
                    this.csc.xI("offset", nextParts[1]);
                }
                else
                {
                    this.csm = Fe.hh(nextParts[0], 0);
                    this.csc.xI("page", nextParts[1]);
                }
            }
            // The column definitions must exist before FindKeyColumn and CollectArrayColumns run,
            // because both only scan tableColumns. CollectArrayColumns also depends on R and S,
            // which are read above.
            OxS filter = cse.o();
            OGO tableInfo = filter.yN();
            OlT[] columnDefinitions = wv.r((yy)csd, tableInfo.s(), tableInfo.E(), tableInfo.C());
            tableColumns = new DN(columnDefinitions);
            M = FindKeyColumn();
            this.CollectArrayColumns();
            this.csc.xI("XeroKeyAttr", M);
            yy connection = (yy) c.wH("connection");
            // When the query carries a mapping for this table, the key comes from that mapping
            // first and the filter lookups below only fill in what is still missing.
            if (filter is OyN && SMx.Y(connection, tableInfo.C())) {
                OyD query = (OyD)c.wH("query");
                string mapping = SMx.d(connection, tableInfo.C());
                v = wv.Nw(query.o().yb(), mapping);
            }
            bool isHistory = false;
            // For a History table on Rm, the resource name is replaced by the History value and
            // stored back as "History" plus that value. isHistory then selects the SSD and SSe
            // handlers and the "/" stripping below.
            if (base.v == SMO.Rl.Rm && Fe.hW(resource, "History")) {
                isHistory = true;
                resource = this.csc.lS("History");
                this.csc.xI("Resource", "History" + resource);
            }
            // Key lookup order while Fe.Dq(v) holds: the mapping above, then the filter's Id
            // column, then the key column M.
            if (Fe.Dq(v)) {
                v = SMv.o(filter, "Id");
            }
            if (Fe.Dq(v)) {
                v = SMv.o(filter, M);
            }
            // csq is fixed here from the key found so far; the Associations, ContactGroups and
            // project branches below adjust it for their own cases.
            csq = !Fe.Dq(v);
            // Associations on Rf are addressed by ObjectId with a leading "/", so "abc" becomes
            // "/abc" for that resource.
            if (Fe.Dq(v) && base.v == SMO.Rl.Rf && resource.Equals("Associations")) {
                v = SMv.o(filter, "ObjectId");
                if (!Fe.Dq(v))
                {
                    v = "/" + v;
                }
            }
            // A ContactGroups read with an Oal filter drops the key but is still treated as a
            // single-record request.
            if (base.v == SMO.Rl.Rm && resource.Equals("ContactGroups") && filter is Oal) {
                v = null;
                csq = true;
            }
            if (base.v == SMO.Rl.Rn && !(filter is Oal)) {
                
				/* This resource supports options that can be set as part of the key. For ex, Tasks and Time entries are filtered by project. Get hold of the parent options first
				* Then determine if the query contains the child option.
				*/
                string projectId = SMv.o(filter, "ProjectId");
                string childColumn = null;
                if (resource.Equals("tasks")) childColumn = "TaskId";
                else if (resource.Equals("time")) childColumn = "TimeEntryId";
                if (childColumn != null)
                {
                    string childId = SMv.o(filter, childColumn);
                    if (!Fe.Dq(projectId) && !Fe.Dq(childId))
                    {
                        // With both parts present, the key becomes "project/child", for example
                        // "P1/T9". With only a project and no key yet, it is just the project ID.
                        // Only the combined form contains "/", so only it counts as a single
                        // record.
                        v = projectId + "/" + childId;
                    }
                    else if (!Fe.Dq(projectId) && Fe.Dq(v))
                    {
                        v = projectId;
                    }
                    csq = (v != null && v.Contains("/"));
                }
            }
            // projectsusers never uses a key, whatever the filter held.
            if (base.v == SMO.Rl.Rn && resource.Equals("projectsusers")) {
                v = null;
                csq = false;
            }
            // History reads need a key; the message names the key column M.
            if (Fe.Dq(v) && isHistory && csg.Equals("Get")) {
                throw new vx("Xero", "A " + M + " is required when using this history table");
            }

            // Singular element paths replace R and S only when they are set. This happens after
            // CollectArrayColumns, so the column lists y and s stay classified against the plural
            // paths.
            if(csq){
                R = Fe.hD(this.csc.lS("SingularRepeatElement"), R);
                S = Fe.hD(this.csc.lS("SingularSubRepeatElement"), S);
            }
            if (!Fe.Dq(S) && !Fe.Dq(v)) {
                if (v.Contains("|")) {
                    int arrayRowId = v.IndexOf("|");
                    x = v.Substring(0, arrayRowId);
                    v = v.Substring(arrayRowId + 1);
                }
            }
            else
            {
                // This branch runs when S or v is empty. For History keys it keeps only the part
                // after the first "/", so "P1/abc" becomes "abc".
                if (isHistory && !Fe.Dq(v))
                {
                    if (v.Contains("/"))
                    {
                        int arrayRowId = v.IndexOf("/");
                        v = v.Substring(arrayRowId + 1);
                    }
                }
            }
            // A read picks its handler by table kind and then adds either the key or the
            // filter-derived parameters; nothing is sent until csb.Sw runs.
            if (csg.Equals("Get")) {
                if (csp)  {
                    csh = new SSU();
                }
                else if (isHistory)
                {
                    csh = new SSD();
                }
                else
                {
                    csh = new SSl();
                }
                if (!Fe.Dq(v))
                {
                    csc.xI("ResourceId", v);
                }
                else if (base.v == SMO.Rl.Rm && !Fe.hW(resource, "Journals")) {
                    // The updateddateutc entry is set empty before i.Y runs, so the where clause
                    // is built from a fresh value. Any failure in i.Y is rethrown as Fx carrying
                    // ReF.C of the error.
                    csc.xI("updateddateutc", "");
                    String where = "";
                    try
                    {
                        where = i.Y(cse.i(), tableColumns, csc);
                        csc.xI("isOrClause", "" + i.J());
                    }
                    catch (Exception er)
                    {
                        throw new Fx(ReF.C(er));
                    }


                    if (!Fe.Dq(where))
                    {
                        csc.xI("where", where);
                    }
                }
                else if (base.v == SMO.Rl.Rm || base.v == SMO.Rl.Rp)
                {
                    // modifiedafter and createddateutc are set empty before i.Y runs for the other
                    // Rm and Rp reads. The return value of i.Y is not used in this branch.
                    csc.xI("modifiedafter", "");
                    csc.xI("createddateutc", "");
                    try
                    {
                        i.Y(cse.i(), tableColumns, csc);
                    }
                    catch (Exception er)
                    {
                        throw new Fx(ReF.C(er));
                    }
                }
                else if (base.v == SMO.Rl.Rs && resource.Equals("Assets")) {
                    try
                    {
                        i.Y(cse.i(), tableColumns, csc);
                    }
                    catch (Exception er)
                    {
                        throw new Fx(ReF.C(er));
                    }
                }
                // OutputOffset becomes csl, the number of leading rows vZ skips.
                if (!Fe.Dq(csc.lS("OutputOffset"))) {
                    this.csl = Fe.hh(csc.lS("OutputOffset"), -1);
                }
                // The cap comes from cse.i().L() only for non-csp tables when i.B() holds and the
                // value is positive; otherwise csk stays -1 and vZ does not cap.
                if (!csp && i.B() && cse.i().L() > 0) {
                    csk = cse.i().L();
                }
                // The response paths must be registered before any handler runs, including the
                // three asset passes below.
                this.AddResponsePaths(csc);
                /**
                * If fetching assets, then when all ID and criteria filter are unspecified, fetch all assets three times with
                * a changed filter each time based on their states i.e.Registered, Draft and Disposed. 
                * This is implemented as work around to get all assets since Xero does not return all assets without any filter.
                */
                if (base.v == SMO.Rl.Rs && resource.Equals("Assets") && Fe.Dq(v) && Fe.Dq(csc.lS("AssetStatusValue")))
                {
                    // Each pass runs csb.Sw with a different AssetStatusValue, and cso makes vZ
                    // rebuild each row. csh is cleared afterwards so the final Sw call does not
                    // fetch the assets a fourth time.
                    cso = true;
                    csc.xI("AssetStatusValue", "Registered");
                    csb.Sw(csh, csc, this);
                    csc.xI("AssetStatusValue", "Draft");
                    csb.Sw(csh, csc, this);
                    csc.xI("AssetStatusValue", "Disposed");
                    csb.Sw(csh, csc, this);
                    csh = null;
                }
            }

            /**
             * Perform an insert operation when the update action is not set.
             */
            else if (csg.Equals("Post"))
            {
                // A Post that names an existing key is sent as an update. csg is switched to
                // "Merge", so BuildRequestPaths uses rootPath alone as its base path and applies
                // the Merge rules for null values. Associations are the exception and stay an
                // insert.
                if (!Fe.Dq(v)) {
                    csc.xI(M, v);
                    if (base.v == SMO.Rl.Rf && resource.Equals("Associations")) {
                        csc.xI("ResourceId", v);
                        csc.xI("Operation", "INSERT");
                    }
                    else {
                        csc.xI("ResourceId", v);
                        csc.xI("Operation", "UPDATE");
                        csg = "Merge";
                    }
                }
                else {
                    csc.xI("Operation", "INSERT");
                }
                // The write handler is chosen the same way as the read handler: SSH for csp
                // tables, SSe for history tables and SSN otherwise.
                DD xbody;
                if (csp) {
                    xbody = new SSH();
                }
                else if (isHistory)
                {
                    xbody = new SSe();
                }
                else
                {
                    xbody = new SSN();
                }
                try
                {
                    // BuildRequestPaths must run before the Prepare methods, because they rewrite
                    // the paths it creates by index. Errors are rethrown as vx.
                    BuildRequestPaths(csc, cse.m().ye());
                }
                catch (Exception er)
                {
                    throw new vx("Xero", ReF.C(er));
                }
                // ContactGroups and Invoices inserts on Rm get their paths reshaped.
                // CollectExcludedLineItems runs for every Rm insert, so line items already sent
                // can be dropped from the output.
                if (base.v == SMO.Rl.Rm)
                {
                    if (resource.Equals("ContactGroups")) {
                        PrepareContactGroupInsert(csc, cse.m().ye());
                    }
                    else if (resource.Equals("Invoices")) {
                        PrepareInvoiceLineItemUpdate(csc, cse.m().ye(), x);
                    }
                    CollectExcludedLineItems(csc);
                }
                // Only the first response entry is checked for responseXML. When it has a value,
                // it is carried over so that the read handler set below can turn it into rows.
                Rcx[] response = csb.FZ(xbody, csc);
                if (!Fe.Dq(response[0].lS("responseXML"))) {
                    csc.xI("responseXML", response[0].lS("responseXML"));
                }
                AddResponsePaths(csc);
                // csn makes the first vZ call emit the @affectedrows row before any data rows.
                csn = true;
                if (csp) {
                    csh = new SSU();
                }
                else if (isHistory)
                {
                    csh = new SSD();
                }
                else
                {
                    csh = new SSl();
                }

            }

            /** 
             * Execute a full update or partial update.
             */
            else if (csg.Equals("Merge")) {
                // An update is marked UPDATE even without a key; the key column and ResourceId are
                // added only when v is present.
                csc.xI("Operation", "UPDATE");
                if (!Fe.Dq(v)) {
                    csc.xI(M, v);
                    csc.xI("ResourceId", v);
                }
                DD ms;
                if (csp) {
                    ms = new SSH();
                }
                else
                {
                    ms = new SSN();
                }
                try
                {
                    BuildRequestPaths(csc, cse.B().ye());
                }
                catch (Exception er)
                {
                    throw new vx("Xero", ReF.C(er));
                }
                if (base.v == SMO.Rl.Rm)
                {
                    if (resource.Equals("Accounts"))
                    {
                        PrepareAccountStatusUpdate(csc, cse.B().ye());
                    }
                    else if (resource.Equals("ContactGroups"))
                    {
                        PrepareContactGroupUpdate(csc, cse.B().ye());
                        // The update request is sent only when the line number x equals "1". For
                        // any other x, vM returns before csb.FZ and before the final Sw call.
                        if (!x.Equals("1"))
                        {
                            return;
                        }
                    }
                    else if (resource.Equals("Invoices"))
                    {
                        PrepareInvoiceLineItemUpdate(csc, cse.B().ye(), x);
                    }
                }
                if (base.v == SMO.Rl.Rn)
                {
                    if (resource.Equals("projects"))
                    {
                        PrepareProjectStatusUpdate(csc, cse.B().ye());
                    }
                }

                // As with Post, only response[0] supplies responseXML for the read handler that
                // follows.
                Rcx[] response = csb.FZ(ms, csc);
                if (!Fe.Dq(response[0].lS("responseXML"))) {
                    csc.xI("responseXML", response[0].lS("responseXML"));
                }

                csn = true;
                AddResponsePaths(csc);
                if (csp) {
                    csh = new SSU();
                }
                else {
                    csh = new SSl();
                }
            }
            /** 
             * Perform a delete operation
             */
            else if (csg.Equals("Delete")) {
                // A delete sends no body. After BuildRequestPaths and, for ContactGroups, the
                // contact lookup, the SSF or SSv handler run by the final Sw call performs it.
                csc.xI("Operation", "DELETE");
                if (!Fe.Dq(v)) {
                    csc.xI(M, v);
                    csc.xI("ResourceId", v);
                }
                try
                {
                    BuildRequestPaths(csc, cse.Y().ye());
                }
                catch (Exception er)
                {
                    throw new vx("Xero", ReF.C(er));
                }
                if (base.v == SMO.Rl.Rm && resource.Equals("ContactGroups")) {
                    try
                    {
                        // Removing a contact from a group first looks up the contact through the
                        // "x|v" Id; any lookup failure is reported with the group ID.
                        PrepareContactGroupContactDelete(csc, v, x);
                    }
                    catch (Exception er)
                    {
                        throw new vx("Xero", "Could not get contact ID for ContactGroup ID: " + Fe.aY(er));
                    }
                }
                csn = true;
                if (csp) {
                    csh = new SSF();
                }
                else {
                    csh = new SSv();
                }
            }
            else {
                // Action is compared case-sensitively here, so any other spelling ends in this
                // error.
                throw new Fx("Only Get, Post, Merge, and Delete are valid actions.");
            }
            
            /**
             * Execute operation
             */
            if (csh != null) {
                // csh is null only after the asset sweep, which has already run its own passes.
                csb.Sw(csh, csc, this);
            }
            
        }


        /// <summary>
        /// Collects the values of the line item ID column from the request so that the matching rows are skipped in the output
        /// </summary>
        /// <param name="request">Request object</param>
        private void CollectExcludedLineItems(Rcx request)
        {
            // Only the first column flagged other:xeroLineItemId is used; its path and name are
            // kept for the matching below and for vZ.
            string xpath = "";
            for (int i = 0; i < tableColumns.vH(); i++)
            {
                String xeroId = tableColumns.RP(i, "other:xeroLineItemId");
                if (Fe.hn(xeroId, false)) {

                    xpath = tableColumns.RP(i, "other:xpath");
                    css = tableColumns.vq(i);
                    break;

                }
            }
            if (!Fe.Dq(xpath))
            {
                for (int i = 0; i < request.lM("xmlRequestPath"); i++)
                {
                    string curXPathCriteria = request.xP("xmlRequestPath", i); ;
                    int left = curXPathCriteria.IndexOf('[');
                    int right = curXPathCriteria.IndexOf(']');
                    if (left == -1) 
                        continue;
                    // Only the first bracket pair is removed before matching. For example,
                    // "/Invoices/Invoice/LineItems/LineItem[0]/LineItemID" becomes
                    // "/Invoices/Invoice/LineItems/LineItem/LineItemID" and is then tested against
                    // the column's path suffix. Paths without "[" are skipped.
                    String stripped = curXPathCriteria.Substring(0, left)+curXPathCriteria.Substring(right+1);
                    String value= request.xP("xmlRequestPathValue", i);
                    if (stripped.EndsWith(xpath)) {
                        // The value is used as both key and value; vZ only checks whether the key
                        // is present.
                        csr.i(value, value);
                    }
                }
            }
        }

        /// <summary>
        /// ContactContacts insert operations need to set up multiple ContactIDs
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="columns">Array created from the user's update statement</param>
        private void PrepareContactGroupInsert(Rcx request, Oxc<OxP> columns)
        {
            // Columns are sorted into three groups: the group ID, columns whose lower-cased name
            // starts with contact_contactid, and anything else. Both rules below depend on this
            // split.
            bool foundContactId = false;
            bool foundGroupId = false;
            bool foundOtherFields = false;
            {
                Oxl<OxP> walker = columns.X();
                try { while (walker.MoveNext()) { OxP item = walker.get_Current();
                    if (Fe.hW(item.s(), "contactgroupid")) 
                    {
                        foundGroupId = true;
                    } 
                    else if (item.s().ToLower().StartsWith("contact_contactid"))
                    {
                        foundContactId = true;
                    }
                    else
                    {
                        foundOtherFields = true;
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }
            // Contacts can only be added to a named group, and only when no other fields are set
            // alongside them.
            if ((foundContactId && !foundGroupId))
            {
                throw new vx("Xero", "ContactGroupID must be provided when inserting contacts into a group");
            }
            if (foundContactId && foundOtherFields)
            {
                throw new vx("Xero", "Xero does does not allow contacts to be inserted with other fields. Please insert just the fields starting with [Contact_].");
            }
            if (foundContactId)
            {
                string newContactGroupId = null;
                OMl<string> ids = new OMl<string>();
                // The group ID and every ContactID value are collected from the paths
                // BuildRequestPaths produced; the last group ID path seen wins.
                for (int i = 0; i < request.lM("xmlRequestPath"); i++)
                {
                    string xPath = request.xP("xmlRequestPath", i);
                    string value = request.xP("xmlRequestPathValue", i);
                    if (xPath.EndsWith("ContactGroupID")) {
                        newContactGroupId = value;
                    }
                    else if (xPath.EndsWith("ContactID")) {
                        ids.Add(value);
                    }
                }
                if (Fe.Dq(newContactGroupId))
                {
                    throw new vx("Xero", "ContactGroupID cannot be NULL or empty when inserting contacts.");
                }
                // The path lists are passed to lF before the rebuild, so the request ends up
                // holding only the contact entries written below.
                request.lF("xmlRequestPath");
                request.lF("xmlRequestPathValue");
                request.xI("Operation", "INSERT");
                request.xI("Resource", "ContactGroup#Contacts");
                request.xI("ResourceId", newContactGroupId);
                // The collected IDs are written at indexes 0..n-1. For example, IDs A and B give
                // "/Contacts/Contact[0]/ContactID" = A and "/Contacts/Contact[1]/ContactID" = B,
                // sent against the group ID as ResourceId.
                for (int j = 0; j < ids.yw(); j++)
                {
                    request.SI("xmlRequestPath", "/Contacts/Contact[" + j + "]/ContactID", j);
                    request.SI("xmlRequestPathValue", ids.xk(j), j);
                }
            }
        }


        /// <summary>
        /// ContactGroup update operations need to be modified
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="columns">Array created from the user's update statement</param>
        private void PrepareContactGroupUpdate(Rcx request, Oxc<OxP> columns)
        {
            {
                // Contact membership cannot be changed through an update; the statement must
                // delete and re-insert those contacts instead.
                Oxl<OxP> walker = columns.X();
                try { while (walker.MoveNext()) { OxP item = walker.get_Current();
                    if (item.s().ToLower().StartsWith("contact_contactid"))
                    {
                        throw new vx("Xero", "Contacts already within a group cannot be updated, please delete them and re-insert them");
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }

            string newContactGroupId = null;
            string newName = null;
            string newStatus = null;
            // Only the group ID, Name and Status are kept from the built paths. Each path is
            // checked against ContactGroupID first, then Name, then Status, and a later match
            // overwrites an earlier one.
            for (int i = 0; i < request.lM("xmlRequestPath"); i++)
            {
                string xPath = request.xP("xmlRequestPath", i);
                string value = request.xP("xmlRequestPathValue", i);
                if (xPath.EndsWith("ContactGroupID")) {
                    newContactGroupId = value;
                }
                else if (xPath.EndsWith("Name")) {
                    newName = value;
                }
                else if (xPath.EndsWith("Status")) {
                    newStatus = value;
                }
            }
            request.lF("xmlRequestPath");
            request.lF("xmlRequestPathValue");
            // k counts the entries actually written, so the kept fields sit at consecutive
            // indexes. For example, with Name and Status only, Name lands at 0 and Status at 1.
            int k = 0;
            if (!Fe.Dq(newContactGroupId))
            {
                request.SI("xmlRequestPath", "/ContactGroups/ContactGroup/ContactGroupID", k);
                request.SI("xmlRequestPathValue", newContactGroupId, k++);
            }
            if (!Fe.Dq(newName))
            {
                request.SI("xmlRequestPath", "/ContactGroups/ContactGroup/Name", k);
                request.SI("xmlRequestPathValue", newName, k++);
            }
            if (!Fe.Dq(newStatus))
            {
                request.SI("xmlRequestPath", "/ContactGroups/ContactGroup/Status", k);
                request.SI("xmlRequestPathValue", newStatus, k++);
            }
            request.xI("ResourceId", v);
        }


        /// <summary>
        /// ContactContacts get operations need to figure out the ContactID that needs to be deleted prior to performing a delete operation
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="contactGroupId">ContactGroup ID for which the ContactId needs to be retrieved</param>
        /// <param name="entryNumber">Entry number for the contact group ID</param>
        private void PrepareContactGroupContactDelete(Rcx request, string contactGroupId, string entryNumber)
        {
            // The lookup rebuilds the composite Id as "line|group", the same "n|key" form vZ
            // writes, and doubles quotes in both parts first.
            string query = "SELECT Contact_ContactId FROM ContactGroups WHERE Id = '{0}|{1}'";
            string conString = Fe.KJ(query, EscapeSqlLiteral(entryNumber), EscapeSqlLiteral(contactGroupId));
            wZ x_SchemaTable = csd.SD().OZ(csd, 1, conString);
            yP selectReader = x_SchemaTable.Me(csf);
            try
            {
                // Only the first row is read. A missing row, or a first column that Fe.Dq rejects,
                // stops the delete with an error naming the composite Id.
                if (!selectReader.Mv())
                {
                    throw new vx("Xero", "ContactGroup ID '" + entryNumber + "|" + contactGroupId + "' does not exist");
                }
                string contactId = selectReader.SU(0) as string;
                if (Fe.Dq(contactId))
                {
                    throw new vx("Xero", "ContactGroup ID '" + entryNumber + "|" + contactGroupId + "' does not refer to a contact");
                }
                request.xI("Resource", "ContactGroups#Contacts");
                request.xI("ResourceId", contactGroupId);
                request.xI("DeleteContactId", contactId);
            }
            finally
            {
                // The reader is passed to MF even when one of the errors above is thrown.
                selectReader.MF();
            }
        }


        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL literal
        /// </summary>
        /// <param name="value">Value to escape</param>
        private static string EscapeSqlLiteral(string value)
        {
            // Single quotes are doubled, so O'Neil becomes O''Neil; null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }


        /// <summary>
        /// For Account update operations, mark the appropriate request paths accordingly
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="columns">Array created from the user's update statement</param>

        private void PrepareAccountStatusUpdate(Rcx request, Oxc<OxP> columns)
        {
            // The check uses the statement's columns, while the blanking below works on the built
            // paths. Those paths also hold every stored field BuildRequestPaths pulled in for the
            // key.
            bool hasStatusColumn = false;
            {
                Oxl<OxP> walker = columns.X();
                try { while (walker.MoveNext()) { OxP item = walker.get_Current();
                    if (Fe.hW(item.s(), "Status"))
                    {
                        hasStatusColumn = true;
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }

            // Without a Status column, any path ending in "/Status" is blanked by index, so the
            // stored status is not sent back with the update.
            if (!hasStatusColumn) {
                for (int i = 0; i < request.lM("xmlRequestPath"); i++) {
                    string xPath = request.xP("xmlRequestPath", i);
                    if (xPath.EndsWith("/Status")) {
                        request.SI("xmlRequestPath", "", i);
                    }
                }
            }
            else {
                // Status must be the only column when columns.K() exceeds 1. The loop below then
                // blanks every path except the AccountID and Status paths.
                if (columns.K() > 1) {
                    throw new vx("Xero", "Xero does not allow Accounts.Status to be set with other fields. Please update only the Status field.");
                }
                for (int i = 0; i < request.lM("xmlRequestPath"); i++) { 
                    string xPath = request.xP("xmlRequestPath", i);
                    if (!xPath.EndsWith("/AccountID") && !xPath.EndsWith("/Status")) {
                        request.SI("xmlRequestPath", "", i);
                    }
                }
            }

        }

        /// <summary>
        /// For Projects update operations, mark the appropriate request paths accordingly
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="columns">Array created from the user's update statement</param>

        private void PrepareProjectStatusUpdate(Rcx request, Oxc<OxP> columns)
        {
            bool hasStatusColumn = false;
            {
                Oxl<OxP> walker = columns.X();
                try { while (walker.MoveNext()) { OxP item = walker.get_Current();
                    if (Fe.hW(item.s(), "Status"))
                    {
                        hasStatusColumn = true;
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }

            // Same rules as for Accounts, but the path suffixes are lower-case "/status" and
            // "/projectId".
            if (!hasStatusColumn) {
                for (int i = 0; i < request.lM("xmlRequestPath"); i++) {
                    string xPath = request.xP("xmlRequestPath", i);
                    if (xPath.EndsWith("/status")) {
                        request.SI("xmlRequestPath", "", i);
                    }
                }
            }
            else {
                if (columns.K() > 1)
                {
                    throw new vx("Xero", "Xero does not allow Projects.Status to be set with other fields. Please update only the Status field.");
                }
                for (int i = 0; i < request.lM("xmlRequestPath"); i++)
                {
                    string xPath = request.xP("xmlRequestPath", i);
                    if (!xPath.EndsWith("/projectId") && !xPath.EndsWith("/status"))
                    {
                        request.SI("xmlRequestPath", "", i);
                    }
                }
            }

        }

        /// <summary>
        /// For Invoices insert and update operations, modify the line item XPaths based on user's intent
        /// </summary>
        /// <param name="request">Request object</param>
        /// <param name="columns">Array created from the user's statement</param>
        /// <param name="lineItemNumber">Manually entered line item number</param>
        private void PrepareInvoiceLineItemUpdate(Rcx request, Oxc<OxP> columns, string lineItemNumber)
        {
            // x holds the 1-based line number being changed. When it is missing, journalId stays
            // -1, no line matches it, and every line follows the generic rules below.
            int journalId = Fe.hh(lineItemNumber, -1);
            int lineItemColumnCount = 0;
            bool foundDiscountRate = false;
            bool foundDiscountAmount = false;
            bool foundLineAmount = false;
            {
                Oxl<OxP> walker = columns.X();
                try { while (walker.MoveNext()) { OxP item = walker.get_Current();
                    // Columns whose value BuildRequestPaths treats as null (OGl.Gr) are skipped,
                    // so setting one of these fields to null does not count toward the limit.
                    if (item.GS().GO().f() == OGl.Gr) {
                        continue;    
                    }
                    if (Fe.hW(item.s(), "LineItem_DiscountRate")) {
                        foundDiscountRate = true;
                        lineItemColumnCount++;
                    }
                    else if (Fe.hW(item.s(), "LineItem_DiscountAmount")) {
                        foundDiscountAmount = true;
                        lineItemColumnCount++;
                    }
                    else if (Fe.hW(item.s(), "LineItem_LineAmount")) {
                        foundLineAmount = true;
                        lineItemColumnCount++;
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }
            // Only one of the three amount fields may carry a value in a statement.
            if (lineItemColumnCount > 1) {
                throw new vx("Xero", "Can only set one of LineItem_DiscountAmount, LineItem_DiscountRate or LineItem_LineAmount");
            }
            RON<string, int> ss = new RON<string, int>();
            int journalRowCount = 0;
            // The base path that BuildRequestPaths removes is dropped from S to form the path prefix
            // that the request paths start with.
            string basePath = (base.v == SMO.Rl.Rm && csg.Equals("Post")) ? rootPath + "/" + F : rootPath;
            // For example, with S = "/Response/Invoices/Invoice/LineItems/LineItem" and a base
            // path of "/Response", the prefix is "/Invoices/Invoice/LineItems/LineItem". This
            // matches the start of the built line item paths.
            string xpathPrefix = this.S.Substring(basePath.Length);
            for (int i = 0; i < request.lM("xmlRequestPath"); i++) {
                string xPath = request.xP("xmlRequestPath", i);
                if (!xPath.StartsWith(xpathPrefix))
                    continue;
                int left = xPath.IndexOf('[');
                int right = xPath.IndexOf(']');
                // The number inside the first brackets gives the line index. For
                // "...LineItem[2]/LineAmount", the index is 2, so at least 3 lines are scanned. ss
                // records each path's position for blanking by index.
                int lineItemIndex = Fe.hh(xPath.Substring(left + 1, right - left - 1), -1);
                if (lineItemIndex + 1 > journalRowCount) {
                    journalRowCount = lineItemIndex + 1;
                }
                ss.i(xPath, i);
            }
            for (int lineItemIndex = 0; lineItemIndex < journalRowCount; lineItemIndex++)
            {
                string sufficientlySimilarXPath = xpathPrefix + "[" + lineItemIndex + "]/LineAmount";
                string differentlySimilarXPath = xpathPrefix + "[" + lineItemIndex + "]/DiscountRate";
                string alsoDifferentlySimilarXPath = xpathPrefix + "[" + lineItemIndex + "]/DiscountAmount";
                int curXpathIndex = ss.ContainsKey(sufficientlySimilarXPath) ? ss.t(sufficientlySimilarXPath) : -1;
                int curDiscountRateXpathIndex = ss.ContainsKey(differentlySimilarXPath) ? ss.t(differentlySimilarXPath) : -1;
                int curDiscountAmountXpathIndex = ss.ContainsKey(alsoDifferentlySimilarXPath) ? ss.t(alsoDifferentlySimilarXPath) : -1;
                // On the targeted line, only the field the user set survives and the other two
                // stored amount paths are blanked.
                if ((lineItemIndex + 1) == journalId)
                {
                    if (foundLineAmount)
                    {
                        if (curDiscountAmountXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curDiscountAmountXpathIndex);
                        }
                        if (curDiscountRateXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curDiscountRateXpathIndex);
                        }
                    }
                    else if (foundDiscountAmount)
                    {
                        if (curXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curXpathIndex);
                        }
                        if (curDiscountRateXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curDiscountRateXpathIndex);
                        }
                    }
                    else if (foundDiscountRate)
                    {
                        if (curXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curXpathIndex);
                        }
                        if (curDiscountAmountXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curDiscountAmountXpathIndex);
                        }
                    }
                }
                else
                {
                    // On the other lines, the stored values compete. DiscountAmount beats both
                    // others, and DiscountRate beats LineAmount, so each line sends at most one
                    // consistent amount field.
                    if (curDiscountAmountXpathIndex > -1)
                    {
                        if (curXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curXpathIndex);
                        }
                        if (curDiscountRateXpathIndex > -1)
                        {
                            request.SI("xmlRequestPath", "", curDiscountRateXpathIndex);
                        }
                    }
                    else if (curDiscountRateXpathIndex > -1 && curXpathIndex > -1)
                    {
                        request.SI("xmlRequestPath", "", curXpathIndex);
                    }
                }
                
            }
        }


        /// <summary>
        /// Post-processes each row the handlers deliver: it adds the affected-rows row, rebuilds
        /// asset rows, drops keyless or excluded rows, numbers array rows, writes the next-page
        /// marker and applies the offset and cap.
        /// </summary>
        public void vZ(Rcx c)
        {
            Rca pC = (Rca)c;
            pC.h().Da();
            // After a write, one row with @affectedrows 1 goes out first through csb.Dx. Clearing
            // csn keeps this to a single row. c is then swapped for csb.DM(), and the values held
            // in b are passed back through Fe.cf so the checks below see them.
            if (csn) {
                Rcx b = csb.DF();
                b.la(c.Dw());
                Fe.cf(c, b, true);
                csb.DM().lF("*");
                csb.Fb("@affectedrows", "1");
                csb.Dx();
                csn = false;
                c = csb.DM();
                c.la(b.Dw());
                Fe.cf(b, c, true);
            }

            // For asset sweeps, csb.DM() is passed false through la and then receives every column
            // of c through Fb before it replaces c.
            if (cso) {
                csb.DM().la(false);
                string[] x = c.Dc();
                for (int i = 0; i < x.Length; i++) {
                    string colName = x[i];
                    csb.Fb(colName, c.lS(colName));
                }
                c = csb.DM();
            }

            // A row with no value in the key column is dropped entirely and does not count toward
            // csm.
            if (!Fe.Dq(this.M) && Fe.Dq(c.lS(this.M)))
            {
                return;
            }

            // The whole block is skipped once the cap is reached. For example, with csk 10 and csl
            // 5, rows stop being counted or emitted when csm reaches 15.
            if (!(csk >= 0 && csm >= (csk + this.csl)))
            {
                csm++;

                String nextPage = c.lS("nextPage");
                // The marker is written only when the service gave a next page, the cap is not
                // reached and the request is not a single-record lookup. vM reads it back on the
                // next call.
                if (!(Fe.Dq(nextPage) || (csm >= csk + csl && csk >= 0) || csq))
                {
                    c.xI("rows@next", csm + "|" + nextPage);
                }
                // Rows that share a key are numbered 1, 2, 3 and so on, and a new key restarts at
                // 1. Two INV-1 rows followed by an INV-2 row get Ids "1|INV-1", "2|INV-1" and
                // "1|INV-2", the form vM splits on "|".
                if (!Fe.Dq(this.S))
                {
                    String arrayName = Fe.hD(c.lS(this.M), "");
                    if (arrayName.Equals(a))
                    {
                        csi++;
                    }
                    else
                    {
                        csi = 1;
                        a = arrayName;
                    }
                    c.xI("Id", csi + "|" + a);
                }

                // Line items named in csr were already sent in the request and are left out of the
                // output.
                if (!Fe.Dq(css))
                {
                    String attrValue = c.lS(css);
                    if (csr.ContainsKey(attrValue))
                    {
                        return;
                    }
                }
                // A Get with a line number emits only the row whose position csi matches it.
                if (RDj.V(csg, "Get") && !(Fe.Dq(this.x) || Fe.hh(this.x, 1) == csi))
                {
                    return;
                }
                // Rows counted at or below the offset csl are consumed without being emitted.
                if (csm > csl)
                {
                    csb.Dx();
                }
            }
        }

        //
        // Private Methods
        // =======================

        /// <summary>
        /// This method maps simple scalars from the SSDT array to Response element attributes 
        /// </summary>
        /// <param name="request">Request object</param>
        private void AddResponsePaths(Rcx request)
        {		
            
            // Registers where each mapped column is read in the response; columns with no
            // other:xPath are left out. Every mapped column also adds a valueFormat# entry, even
            // when its format is empty.
            for (int i = 0; i < this.tableColumns.vH(); i++)
            {

                String ssdtTableFieldName = Fe.hD(this.tableColumns.vq(i), "");
                String xpath = Fe.hD(this.tableColumns.RP(i, "other:xPath"), "");
                String valueFormat = Fe.hD(this.tableColumns.RP(i, "other:valueformat"), "");
                if (!Fe.Dq(xpath))
                {
                    request.xI("valueFormat#", valueFormat);
                    // Relative paths hang off R. For example, R "/Response/Invoices/Invoice" and
                    // xPath "Total" give "/Response/Invoices/Invoice/Total".
                    if (!xpath.StartsWith("/"))
                    {
                        xpath = this.R + "/" + xpath;
                    }
                    // Columns in y are read as arrays and go under the array keys, while all
                    // others, including those in s, go under the scalar keys.
                    if (!y.Contains(ssdtTableFieldName.ToLower()))
                    {
                        request.xI("xmlResponsePath#", xpath);
                        request.xI("xmlResponseAttrName#", ssdtTableFieldName);
                    }
                    else
                    {
                        request.xI("xmlArrayResponsePath#", xpath);
                        request.xI("xmlArrayResponseAttrName#", ssdtTableFieldName);
                    }
                }
            }
        }

        /// <summary>
        /// This method checks if a XeroId column was defined in the SSDT. If not, it defaults to the IDField column and returns this value.
        /// </summary>

        private string FindKeyColumn()
        {
            string xeroId;
            // The first column flagged other:xeroId wins. If none is flagged, the first column for
            // which tableColumns.vH(i) holds is used, and if neither matches the key column is "",
            // which disables vZ's key check.
            for (int i = 0; i < tableColumns.vH(); i++)
            {
                if (Fe.hn(tableColumns.RP(i, "other:xeroId"), false))
                {
                    xeroId = tableColumns.vq(i);
                    return xeroId;
                }
            }
            for (int i = 0; i < tableColumns.vH(); i++)
            {
                if (tableColumns.vH(i))
                {
                    xeroId = tableColumns.vq(i);
                    return xeroId;
                }
            }
            return "";
        }

        /// <summary>
        /// This method iterates over the columns of the statement and constructs the XML request paths to include in the HTTP body
        /// </summary>
        /// <param name="request">Request object used to pass negotiated values to the XML processor</param>
        /// <param name="columns">Array that was created from the user's statement</param>
        private void BuildRequestPaths(Rcx request, Oxc<OxP> columns)
        {
            // Builds the parallel xmlRequestPath and xmlRequestPathValue entries. For a keyed
            // write it starts from the stored row's values, lets the statement's columns override
            // them and then writes every path, so the request carries the full record.
            String basePath = rootPath;
            String iDColumnInSSDT = "";
            String iDColumnInSSDTPath = "";
            // This holds when no line number was given and the write is an insert, or an update
            // for which cse.V() is OGP.O6. New line items are then numbered after the existing
            // ones.
            bool shouldCheckForNullArrayId = Fe.Dq(x) && (RDj.V(csg, "Post") || (RDj.V(csg, "Merge") && cse.V() == OGP.O6));
            // An Rm insert adds "/" + F to the base path; GetRequestXPath and every S prefix below
            // remove that whole base from the front.
            if (base.v == SMO.Rl.Rm && csg.Equals("Post")) {
                basePath += "/" + F;
            }
            RON<String, int> fieldIndexInSSDT = new RON<String, int>();
            // Names are matched lower-cased. The key loop does not stop early, so the last column
            // flagged other:xeroId names the WHERE column, while FindKeyColumn takes the first.
            for (int n = 0; n < this.tableColumns.vH(); n++)
            {
                fieldIndexInSSDT.i(this.tableColumns.vq(n).ToLower(), n);
                if (Fe.hn(this.tableColumns.RP(n, "other:xeroId"), false))
                {
                    iDColumnInSSDT = this.tableColumns.vq(n);
                }
            }

            OMl<string> columnNamesFromOperation = new OMl<string>();
            OMl<string> columnValuesFromOperation = new OMl<string>();
            string mergeOperationArrayId = null;
            string repeatElementXpathInLHS = "1";
            int maxArrayIndexFromProcessRequestXmlInstruction = 0;

            // When a key is given, the stored record is read back through a query on that key, and
            // its non-empty values are queued before the statement's own columns.
            if (!Fe.Dq(v))
            {
                iDColumnInSSDTPath = Fe.Dq(S) ? "" : this.S.Substring(basePath.Length);
                string query = "SELECT * FROM {0} WHERE {1}='{2}'";
                string conString = Fe.KJ(query, request.lS("resource"), iDColumnInSSDT, EscapeSqlLiteral(v));
                wZ x_SchemaTable = csd.SD().OZ(csd, 1, conString);
                yP selectReader = x_SchemaTable.Me(csf);
                try
                {
                    OlT[] colDetails = selectReader.Mx();
                    while (selectReader.Mv())
                    {
                        string arrayId;
                        // Each row's Id is checked for "n|key". Its n tags that row's array
                        // columns, and after the loop it holds the number from the last row read.
                        for (int i = 0; i < selectReader.Ma(); i++)
                        {
                            if (Fe.hW(colDetails[i].f(), "Id"))
                            {
                                arrayId = selectReader.SU(i).ToString();
                                if (arrayId.Contains("|"))
                                {
                                    int arrayRowId = arrayId.IndexOf("|");
                                    repeatElementXpathInLHS = arrayId.Substring(0, arrayRowId);
                                }
                                break;
                            }
                        }
                        for (int i = 0; i < selectReader.Ma(); i++)
                        {
                            string curColName = colDetails[i].f();
                            Object curValue = selectReader.SU(i);

                            // Only non-empty values of known columns are queued. Array columns
                            // under S get "#n", so "lineitem_quantity#2" holds row 2's stored
                            // quantity.
                            if (curValue != null && !Fe.Dq(curValue + "") && fieldIndexInSSDT.ContainsKey(curColName.ToLower()))
                            {
                                int fd = fieldIndexInSSDT.t(curColName.ToLower());
                                String xPath = GetRequestXPath(fd, basePath);
                                if (s.Contains(curColName.ToLower()) && xPath.StartsWith(iDColumnInSSDTPath))
                                {
                                    columnNamesFromOperation.Add(curColName.ToLower() + "#" + repeatElementXpathInLHS);
                                }
                                else {
                                    columnNamesFromOperation.Add(curColName.ToLower());
                                }
                                // Stored bool values are lower-cased and dates are reformatted to
                                // "yyyy-MM-dd'T'HH:mm:ss", so they match what the request expects.
                                if (Fe.hW(this.tableColumns.vU(curColName), "bool"))
                                {
                                    columnValuesFromOperation.Add(selectReader.SU(i).ToString().ToLower());
                                }
                                else if (Fe.hW(this.tableColumns.vU(curColName), "date"))
                                {
                                    columnValuesFromOperation.Add(vy.T(selectReader.SU(i).ToString(), false, true).ON("yyyy-MM-dd'T'HH:mm:ss"));
                                }
                                else
                                {
                                    columnValuesFromOperation.Add("" + selectReader.SU(i));
                                }

                            }
                        }
                    }
                }
                finally
                {
                    selectReader.MF();
                }
                // Appending starts after the last stored line. For example, a last Id of "3|INV-7"
                // gives x "4" and an offset of 3, so a user column "LineItem_Quantity#1" is keyed
                // as "#4".
                if (shouldCheckForNullArrayId)
                {
                    x = Fe.Dj(Fe.hh(repeatElementXpathInLHS, 1) + 1);
                    maxArrayIndexFromProcessRequestXmlInstruction = Fe.hh(repeatElementXpathInLHS, 0);
                }
            }
            //Add in the rest of the columns in the update statement
            for (int i = 0; i < columns.K(); i++)
            {
                OxP colDetails = columns.o(i);
                String curColName = colDetails.s();
                String colNameKey = curColName;
                if (fieldIndexInSSDT.ContainsKey(colNameKey.ToLower()))
                {

                    int indexInSSDT = fieldIndexInSSDT.t(colNameKey.ToLower());

                    // An insertAggregate column is not sent as a field. Its value becomes the
                    // aggregate ID, which is written to the aggregate path below.
                    bool insertAggregate = Fe.hn(this.tableColumns.RP(indexInSSDT, "other:insertAggregate"), false);
                    if (insertAggregate)
                    {
                        mergeOperationArrayId = colDetails.u().Y((string)null);
                        continue;
                    }
                    String xPath = GetRequestXPath(indexInSSDT, basePath);
                    if (s.Contains(colNameKey.ToLower()) && xPath.StartsWith(iDColumnInSSDTPath))
                    {
                        colNameKey = colNameKey + "#" + Fe.hD(x, "1");
                    }
                }
                String colValue;
                try
                {
                    String column = curColName;
                    // A user name such as "LineItem_Amount#2" is looked up by its base name, and
                    // its row number is shifted by the existing line count when appending.
                    if (column.Contains("#")) {
                        int index = column.IndexOf('#');
                        column = column.Substring(0, index);
                        if (shouldCheckForNullArrayId)
                        {
                            int itemIndex = Fe.hh(curColName.Substring(index + 1), 0);
                            colNameKey = column + "#" + (itemIndex + maxArrayIndexFromProcessRequestXmlInstruction);
                        }
                    }
                    bool isDateColumn = (tableColumns.vD(column) == 5);
                    bool dateAsDatetime = Fe.hn(tableColumns.RP(column, "other:dateasdatetime"), false);
                    OGc valueWalker = colDetails.u();
                    // A value kind of OGl.Gr is read as null. A date column flagged
                    // other:dateasdatetime is sent as "yyyy-MM-ddT00:00:00". Other date columns
                    // named without "#" are sent as "yyyy-MM-dd", and everything else is sent as
                    // text.
                    if (valueWalker.f() == OGl.Gr)
                    {
                        colValue = null;
                    }
                    else if (isDateColumn && dateAsDatetime)
                    {
                        colValue = valueWalker.h(null, System.Globalization.CultureInfo.CurrentCulture).ON("yyyy-MM-dd");
                        colValue += "T00:00:00";
                    }
                    else if (!curColName.Contains("#") && isDateColumn)
                    {
                        colValue = valueWalker.h(null, System.Globalization.CultureInfo.CurrentCulture).ON("yyyy-MM-dd");
                    }
                    else
                    {
                        colValue = valueWalker.Y((string)null);
                    }
                }
                catch (Exception er)
                {
                    throw new vx("Xero", ReF.C(er));
                }
                // Null values are dropped from inserts. In a non-csp update, a null column with vl
                // 16 is sent as empty and any other null column is dropped. In a csp update the
                // null is kept and later sent as empty.
                if (colValue == null)
                {
                    if (csg.Equals("Post")) {
                        continue;
                    }
                    else if (csg.Equals("Merge")) {
                        bool shouldSend = true;
                        if (!csp)
                        {
                            for (int fd = 0; fd < this.tableColumns.vH(); fd++)
                            {
                                if (this.tableColumns.vq(fd).ToLower().Equals(curColName.ToLower()))
                                {
                                    if (this.tableColumns.vl(fd) == 16)
                                    {
                                        colValue = "";
                                    }
                                    else
                                    {
                                        shouldSend = false;
                                    }
                                }
                            }
                        }
                        if (!shouldSend)    
                        {
                            continue;
                        }
                    }
                }
                // A statement value replaces a stored value already queued under the same key,
                // otherwise it is appended; this is how the update overrides the record read
                // above.
                int index1 = columnNamesFromOperation.IndexOf(colNameKey.ToLower());
                if (index1 >= 0)
                {
                    columnValuesFromOperation.r(index1, colValue);
                }
                else
                {
                    columnNamesFromOperation.Add(colNameKey.ToLower());
                    columnValuesFromOperation.Add(colValue);
                }

            }
            // Required columns may appear either plain or as their "#1" row form. The check is
            // skipped when an aggregate ID is given.
            if (RDj.V(csg, "Post") && mergeOperationArrayId == null) {
                //Verify that the required columns exist

                {
                    RlN<string> walker = csj.g();
                    try { while (walker.MoveNext()) { string column = walker.get_Current();
                        if (!columnNamesFromOperation.Contains(column.ToLower()) &&
                            !columnNamesFromOperation.Contains(column.ToLower() + "#" + 1))
                        {
                            throw new vx("XeroADO", "Missing required column: " + column);
                        }
                    }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
                }
            }
            if (!Fe.Dq(v) && !Fe.Dq(mergeOperationArrayId)) {
                throw new vx("XeroADO", "Aggregate column cannot be provided when updating or inserting with ID");
            }
            // The key column's path always carries v, even if the statement did not name the key
            // column.
            if (!Fe.Dq(v) && fieldIndexInSSDT.ContainsKey(M.ToLower())) {
                int indexInSSDT = fieldIndexInSSDT.t(M.ToLower());
                String xPath = GetRequestXPath(indexInSSDT, basePath);
                request.xI("xmlRequestPath#", xPath);
                request.xI("xmlRequestPathValue#", v);
            }
            if (!Fe.Dq(mergeOperationArrayId)) {
                if (S.EndsWith("/"))
                {
                    S = S.Substring(0, S.Length - 1);
                }
                // The aggregate path is S with the base path removed and the last segment dropped.
                // For example, S "/Response/Invoices/Invoice/LineItems/LineItem" with base
                // "/Response" gives "/Invoices/Invoice/LineItems".
                String arrayName = S.Substring(basePath.Length, S.LastIndexOf('/') - basePath.Length);
                request.xI("xmlRequestAggregatePath", arrayName);
                request.xI("xmlRequestAggregateValue", mergeOperationArrayId);
            }
            {
                RlN<String> walker = columnNamesFromOperation.g();
                try { while (walker.MoveNext()) { String curColNameInOperation = walker.get_Current();
                    String curColNameInOpKey = curColNameInOperation;
                    // A null queued value is written as an empty string.
                    string colValue = columnValuesFromOperation.xk(columnNamesFromOperation.IndexOf(curColNameInOperation)) == null ? "" : columnValuesFromOperation.xk(columnNamesFromOperation.IndexOf(curColNameInOperation));
                    int repeatElementRowNum = 0;
                    int symbolIndex = curColNameInOpKey.IndexOf("#");
                    // A "#n" suffix is split off, leaving the column name and n as its 1-based row
                    // number; names without "#" get row 0.
                    if (symbolIndex >= 0)
                    {
                        repeatElementRowNum = Fe.hh(curColNameInOpKey.Substring(symbolIndex + 1), 0);
                        curColNameInOpKey = curColNameInOpKey.Substring(0, symbolIndex);
                    }
                    if (fieldIndexInSSDT.ContainsKey(curColNameInOpKey.ToLower()))
                    {
                        int indexInSSDT = fieldIndexInSSDT.t(curColNameInOpKey.ToLower());
                        int operationDataTypeInt = this.tableColumns.vv(indexInSSDT).p();
                        bool isPartOfAggregate = this.tableColumns.vv(indexInSSDT).o();
                        // Columns that belong to the aggregate are never written as separate
                        // paths.
                        if (isPartOfAggregate)
                        {
                            continue;
                        }
                        String xPath = GetRequestXPath(indexInSSDT, basePath);
                        String category = Fe.hD(this.tableColumns.RP(indexInSSDT, "other:Category"), "");
                        // An other:Category entry adds a sibling element. For example, xPath
                        // "/A/B/Value" with category "Kind=Tax" also writes "/A/B/Kind" with the
                        // value "Tax".
                        if (!Fe.Dq(category))
                        {
                            String newXPath = xPath.Substring(0, xPath.LastIndexOf("/"));
                            int indexOfEql = category.LastIndexOf("=");
                            String categoryValue = category.Substring(indexOfEql + 1);
                            category = category.Substring(0, indexOfEql);
                            newXPath = newXPath + "/" + category;

                            request.xI("xmlRequestPath#", newXPath);
                            request.xI("xmlRequestPathValue#", categoryValue);
                        }
                        // Row-tagged values are written only when their path lies under the line
                        // item array, and such values cannot be mixed with an aggregate ID.
                        if (repeatElementRowNum > 0)
                        {
                            if (mergeOperationArrayId != null)
                            {
                                throw new vx("Xero", "Cannot provide both insert aggregate and line item values");
                            }
                            String arrayNameWithSlash = S.Substring(basePath.Length);
                            if (xPath.StartsWith(arrayNameWithSlash))
                            {
                                String itemName = xPath.Substring(arrayNameWithSlash.Length + 1);
                                // The 1-based row becomes a 0-based index, so "#2" on
                                // ".../LineItem/Quantity" gives ".../LineItem[1]/Quantity". Type
                                // code 3 is lower-cased and type code 6 is reformatted as a date.
                                xPath = arrayNameWithSlash + "[" + (repeatElementRowNum - 1) + "]/" + itemName;
                                request.xI("xmlRequestPath#", xPath);
                                if (operationDataTypeInt == 3)
                                {
                                    request.xI("xmlRequestPathValue#", colValue.ToLower());
                                }
                                else if (operationDataTypeInt == 6)
                                {
                                    String date = vy.T(colValue, false, true).ON("yyyy-MM-dd'T'HH:mm:ss");
                                    request.xI("xmlRequestPathValue#", date);
                                }
                                else
                                {
                                    request.xI("xmlRequestPathValue#", colValue);
                                }
                            }
                            continue;
                        }
                        else if (y.Contains(curColNameInOperation.ToLower()))
                        {
                            //Once we've figured out the repeating element, we need to break it down into parts

                            int lastIndexOfSlash = xPath.LastIndexOf("/");
                            String repeatElement = xPath.Substring(0, lastIndexOfSlash);
                            String repeatSubElement = xPath.Substring(lastIndexOfSlash + 1);
                            // A comma list is spread over indexed elements. For example, "a,b" on
                            // "/X/Y" gives "/X[0]/Y" = a and "/X[1]/Y" = b.
                            String[] repeatElementValues = Fe.fb(colValue, true, ",");
                            for (int j = 0; j < repeatElementValues.Length; j++)
                            {
                                String newXPath = repeatElement + "[" + j + "]/" + repeatSubElement;
                                request.xI("xmlRequestPath#", newXPath);
                                request.xI("xmlRequestPathValue#", repeatElementValues[j]);
                            }

                        }
                        else
                        {
                            // Plain columns are written to their own path with the same handling
                            // for type codes 3 and 6 as line item values.
                            request.xI("xmlRequestPath#", xPath);
                            if (operationDataTypeInt == 3)
                            {
                                request.xI("xmlRequestPathValue#", colValue.ToLower());
                            }
                            else if (operationDataTypeInt == 6)
                            {
                                String date = vy.T(colValue, false, true).ON("yyyy-MM-dd'T'HH:mm:ss");
                                request.xI("xmlRequestPathValue#", date);
                            }
                            else
                            {
                                request.xI("xmlRequestPathValue#", colValue);
                            }
                        }
                    }
                }} finally { if (walker != null) { ((IDisposable)walker).Dispose(); } }
            }


        }

        /// <summary>
        /// This method constructs the XPath from a row in SSDT's table by appending the basePath. Used for the POST and MERGE operations.
        /// </summary>
        /// <param name="columnIndex">Index of the SSDT resource table row</param>
        /// <param name="basePath">Basepath to consider in the request object when building the XmlReqeust object</param>

        private string GetRequestXPath(int columnIndex, string basePath)
        {
            // Builds a path relative to basePath. For example, with R "/Response/Invoices/Invoice"
            // and basePath "/Response", a column "Total" with no xPath gives
            // "/Invoices/Invoice/Total", and the same result comes from a relative xPath "Total".
            // R and any absolute xPath must start with basePath.
            String xPath = Fe.hD(this.tableColumns.RP(columnIndex, "other:xPath"), "");
            String ssdtColName = Fe.hD(this.tableColumns.vq(columnIndex), "");
            String xeroToSsdtPath;
            if (Fe.Dq(xPath))
            {
                xeroToSsdtPath = Fe.hD(this.R.Substring(basePath.Length) + "/" + ssdtColName, "");
            }
            else if (xPath.StartsWith("/"))
            {
                // An absolute column path only has the base path removed; for example,
                // "/Response/X/Y" becomes "/X/Y".
                xeroToSsdtPath = xPath.Substring(basePath.Length);
            }
            else
            {
                xeroToSsdtPath = Fe.hD(this.R.Substring(basePath.Length) + "/" + xPath, "");
            }
            return xeroToSsdtPath;
        }

        /// <summary>
        /// This method iterates over the table's columns to figure out required fields and create fieldsInArray and repeatableElements collections
        /// </summary>
        private void CollectArrayColumns()
        {
            // Runs once in vM, after R and S are read and before any singular swap. It fills csj
            // with required columns and splits array columns with an xPath into s or y.
            for (int i = 0; i < tableColumns.vH(); i++)
            {
                bool isRepeatingElement = Fe.hn(tableColumns.RP(i, "IsArray"), false);
                bool isRequired = Fe.hn(tableColumns.RP(i, "Required"), false);
                string colInSSDT = tableColumns.vq(i);
                if (isRequired)
                {
                    csj.Add(colInSSDT);
                }
                if (isRepeatingElement)
                {
                    if (!Fe.Dq(tableColumns.RP(i, "other:xPath")))
                    {
                        string locationInResponse = Fe.hD(tableColumns.RP(i, "other:xPath"), "");
                        // Relative array paths are resolved against R before comparing with S, the
                        // same way AddResponsePaths resolves them.
                        if (!locationInResponse.StartsWith("/"))
                        {
                            locationInResponse = R + "/" + locationInResponse;
                        }
                        if (!(Fe.Dq(locationInResponse) || Fe.Dq(S)))
                        {
                            // An array column under S is a line item field addressed by "#row".
                            // Array columns elsewhere, or all of them when S is empty, go into y
                            // and are treated as comma lists.
                            if (locationInResponse.StartsWith(S))
                            {
                                s.Add(colInSSDT.ToLower());
                                continue;
                            }
                        }
                        y.Add(colInSSDT.ToLower());
                    }
                }
            }
        }

	}
	

}
