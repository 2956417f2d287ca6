/*
 * Turns one table operation (Get, Post, Merge or Delete) into option entries on base.O for a
 * remote service and runs it through H, then filters the rows that come back. lj is the entry
 * point. It reads the action and element paths, resolves the column metadata, key column, tenant
 * and resource id, and picks the request and result handlers. For writes, BuildRequestPaths reads
 * the current record through a SQL query on m, overlays the supplied values and emits parallel
 * lists of request paths and values. The Prepare and Resolve helpers then rewrite those lists for
 * particular resources. Vk handles each returned row against state shared across calls: rowCount,
 * subRowCounter, lastParentId and the one-shot affected-rows flag.
 */
namespace dxo220r {
    using dxo12;
    using dxo145r;
    using static dxo145r.STD;
    using dxo146r;
    using dxo149;
    using dxo153;
    using dxo155;
    using dxo156;
    using dxo157r;
    using dxo175r;
    using dxo176r;
    using dxo181;
    using dxo182;
    using dxo185;
    using dxo21;
    using dxo213r;
    using dxo218;
    using static STD;
    using static es;
    using static ex;
    using static cr;
    using static dxo145r.Dw;
    using static Dw;
    /// <summary>
    /// Implements Jr and vi. lj is passed along with a result handler to H.Du, and Vk takes
    /// returned rows one at a time, so every field below lives for a single operation.
    /// </summary>
    internal class SiE : SiJ, Jr, vi {
        /// <summary>
        /// Returns an empty string in every case.
        /// </summary>
        public string Vq() {
            string result = "";
            return result;
        }
        /// <summary>
        /// Runs the whole operation in one call. It reads the settings, then resolves the tenant
        /// and resource id, then dispatches on the action. The order matters: ClassifyColumns needs
        /// repeatElement and subRepeatElement, and the action branches need resourceId and
        /// subRowIndex. At the end it hands a result handler to H.Du unless the asset merge has
        /// already consumed it.
        /// </summary>
        public void lj(XWG context) {
            J(context);
            action = base.O.nS("Action");
            repeatElement = nG.FT(base.O.nS("RepeatElement"), "");
            this.subRepeatElement = nG.FT(base.O.nS("SubRepeatElement"), "");
            // Files, Assets and Projects are treated alike. Their responses are rooted at "/"
            // rather than "/Response", and they get the SiC, SiL and Snv handlers. The root's
            // length is later cut from the front of absolute paths, so "/Response/A/B" becomes
            // "/A/B".
            usesBareRoot = j == XS.Files || j == XS.Assets || j == XS.Projects;
            if (usesBareRoot) {
                responseRoot = "/";
            }
            else {
                responseRoot = "/Response";
            }
            string resource = base.O.nS("Resource");
            // A continuation token has the form "count|token", as Vk writes it. "40|3" restores
            // rowCount to 40 and sends 3 as the page, or as the offset for Journals. Vk keeps
            // counting from the restored value, so limits and offsets span pages.
            if (!nG.FR(base.O.nS("rows@next"))) {
                string[] nextParts = nG.So(base.O.nS("rows@next"), "|");
                if (nG.FI(resource, "Journals")) {
                    this.rowCount = nG.FB(nextParts[0], 0);
                    base.O.GV("offset", nextParts[1]) ;
                }
                else {
                    this.rowCount = nG.FB(nextParts[0], 0);
                    base.O.GV("page", nextParts[1]) ;
                }
            }
            Duf criteria = this.C.U();
            DPf table = criteria.CB();
            DAO[] columnInfos = Gn.s(m, table.h(), table.X(), table.i());
            columns = new JA(columnInfos);
            // The key column is resolved before ClassifyColumns runs. Both need the columns built
            // just above, and ClassifyColumns also needs the repeat elements already read.
            keyColumn = FindKeyColumn();
            this.ClassifyColumns();
            base.O.GV("XeroKeyAttr", keyColumn) ;
            uB connection = (uB)context.nx("connection");
            // The resource id is looked up here only when the criteria is a DPY and STD.h accepts
            // the table. The criteria column it reads comes from STD.X.
            if (criteria is DPY && STD.h(connection, table.i())) {
                DPr query = (DPr)context.nx("query");
                resourceId = Gn.DD(query.U().Cq(), STD.X(connection, table.i()));
            }
            // DPY, DPz and Dkv criteria carry the tenant directly. For DMB the supplied columns
            // are scanned instead, and the first tenantid entry with a non-empty value wins.
            if (criteria is DPY || criteria is DPz || criteria is Dkv) {
                tenantId = Gn.DD(criteria.Cq(), "TenantId");
            }
            else if (criteria is DMB) {
                using (DkO<Dkn> enumerator = criteria.Cj().b()) {
                    while (enumerator.MoveNext()) {
                        Dkn item = enumerator.get_Current();
                        if (nG.FI(item.d(), "tenantid") && item.tl() != null) {
                            string value = item.tl().tP().L("");
                            if (!nG.FR(value)) {
                                tenantId = value;
                                break;
                            }
                        }
                    }
                }
            }
            if (!nG.FR(tenantId)) {
                // The tenant is checked with SiG.F before it is written to base.O. An invalid
                // tenant fails the whole call before any request is built.
                if (!SiG.F(tenantId)) {
                    throw new BL("Xero", "Provided TenantId value '" + tenantId + "' is not valid, check the Tenants view.");
                }
                base.O.GV("TenantId", tenantId) ;
            }
            bool isHistory = false;
            // For history tables the local resource switches to the History option's value, and
            // the Resource option is prefixed with "History". With History set to "Invoices",
            // Resource becomes "HistoryInvoices" and later checks compare against "Invoices".
            if (j == XS.Accounting && nG.FI(resource, "History")) {
                isHistory = true;
                resource = base.O.nS("History");
                base.O.GV("Resource", "History" + resource) ;
            }
            // The resource id is taken from the first non-empty source: the query lookup above,
            // then an "Id" criterion, then the key column. isSingleRecord is fixed from this
            // result, before the special cases below override it.
            if (nG.FR(resourceId)) {
                resourceId = Siz.GY(criteria, "Id");
            }
            if (nG.FR(resourceId)) {
                resourceId = Siz.GY(criteria, keyColumn);
            }
            isSingleRecord = !nG.FR(resourceId);
            // For file associations the id comes from ObjectId and gets a leading "/".
            // isSingleRecord was already computed, so it stays false here.
            if (nG.FR(resourceId) && j == XS.Files && resource.Equals("Associations")) {
                resourceId = Siz.GY(criteria, "ObjectId");
                if (!nG.FR(resourceId)) {
                    resourceId = "/" + resourceId;
                }
            }
            // ContactGroups written through DMB criteria drop the id but still count as
            // single-record. That switches to the singular repeat elements and stops Vk from
            // emitting a continuation token.
            if (j == XS.Accounting && resource.Equals("ContactGroups") && criteria is DMB) {
                resourceId = null;
                isSingleRecord = true;
            }
            // Project children combine two ids. ProjectId "p1" with TaskId "t7" gives "p1/t7",
            // which is single-record because it contains "/". ProjectId alone gives "p1", which is
            // not single-record. The TimeEntryId column plays the same role for the time resource.
            if (j == XS.Projects && !(criteria is DMB)) {
                string projectId = Siz.GY(criteria, "ProjectId");
                string childKey = resource.Equals("tasks") ? "TaskId" : resource.Equals("time") ? "TimeEntryId" : null;
                if (childKey != null) {
                    string childId = Siz.GY(criteria, childKey);
                    if (!nG.FR(projectId) && !nG.FR(childId)) {
                        resourceId = projectId + "/" + childId;
                    }
                    else if (!nG.FR(projectId) && nG.FR(resourceId)) {
                        resourceId = projectId;
                    }
                    isSingleRecord = resourceId is null ? false : resourceId.Contains("/");
                }
            }
            if (j == XS.Projects && resource.Equals("projectsusers")) {
                resourceId = null;
                isSingleRecord = false;
            }
            // A Get on a history table needs an id.
            if (nG.FR(resourceId) && isHistory && action.Equals("Get")) {
                throw new BL("Xero", "A " + keyColumn + " is required when using this history table");
            }
            // The singular element settings fall back to the plural values already read, so
            // leaving them unset keeps the defaults.
            if (isSingleRecord) {
                repeatElement = nG.FT(base.O.nS("SingularRepeatElement"), repeatElement);
                this.subRepeatElement = nG.FT(base.O.nS("SingularSubRepeatElement"), this.subRepeatElement);
            }
            // Sub-row ids have the form "n|parent", which Vk builds into Id. "2|abc" splits into
            // subRowIndex "2" and resourceId "abc". The else branch belongs to the outer
            // condition, so history ids are trimmed only when there is no sub-repeat element.
            // "x/y" keeps "y".
            if (!nG.FR(this.subRepeatElement) && !nG.FR(resourceId)) {
                if (resourceId.Contains("|")) {
                    int separator = resourceId.IndexOf("|");
                    subRowIndex = XvA.U(resourceId, 0, separator);
                    resourceId = XvA.a(resourceId, separator + 1);
                }
            }
            else if (isHistory && !nG.FR(resourceId)) {
                if (resourceId.Contains("/")) {
                    int separator = resourceId.IndexOf("/");
                    resourceId = XvA.a(resourceId, separator + 1);
                }
            }
            if (action.Equals("Get")) {
                if (usesBareRoot) {
                    resultHandler = new SiC();
                }
                else if (isHistory) {
                    resultHandler = new SiT();
                }
                else {
                    resultHandler = new Sii();
                }
                // A where clause is built only for Accounting and Payroll, and only when the
                // SupportsWhere option is true.
                bool supportsWhere = (j == XS.Accounting || j == XS.Payroll) && nG.Fd(base.O.nS("SupportsWhere"), false);
                bool hasSpecialFilter = nG.Fd(base.O.nS("HasSpecialFilter"), false);
                // With an id, W.DO runs only when HasSpecialFilter is set, and the where text it
                // returns is not kept. Every W.DO call in lj rethrows BL unchanged and wraps any
                // other exception in BL with the original as inner exception.
                if (!nG.FR(resourceId)) {
                    base.O.GV("ResourceId", resourceId) ;
                    if (hasSpecialFilter) {
                        try {
                            base.W.DO(this.C.Q(), columns, base.O);
                        }
                        catch (BL) {
                            throw;
                        }
                        catch (System.Exception exception) {
                            throw new BL("Xero", XEJ.L(exception), exception);
                        }
                    }
                }
                else if (supportsWhere) {
                    base.O.GV("updateddateutc", "") ;
                    string whereClause = "";
                    try {
                        whereClause = base.W.DO(this.C.Q(), columns, base.O);
                        // W.X() is stored as text so the request can read it as isOrClause.
                        base.O.GV("isOrClause", base.W.X() + "") ;
                    }
                    catch (BL) {
                        throw;
                    }
                    catch (System.Exception exception) {
                        throw new BL("Xero", XEJ.L(exception), exception);
                    }
                    if (!nG.FR(whereClause)) {
                        base.O.GV("where", whereClause) ;
                    }
                }
                else if (j == XS.Accounting || j == XS.Payroll) {
                    base.O.GV("modifiedafter", "") ;
                    base.O.GV("createddateutc", "") ;
                    try {
                        base.W.DO(this.C.Q(), columns, base.O);
                    }
                    catch (BL) {
                        throw;
                    }
                    catch (System.Exception exception) {
                        throw new BL("Xero", XEJ.L(exception), exception);
                    }
                }
                else if (j == XS.Assets && resource.Equals("Assets")) {
                    try {
                        base.W.DO(this.C.Q(), columns, base.O);
                    }
                    catch (BL) {
                        throw;
                    }
                    catch (System.Exception exception) {
                        throw new BL("Xero", XEJ.L(exception), exception);
                    }
                }
                // An unparsable OutputOffset becomes -1. Vk then treats every counted row as past
                // the offset.
                if (!nG.FR(base.O.nS("OutputOffset"))) {
                    rowOffset = nG.FB(base.O.nS("OutputOffset"), -1);
                }
                // maxRows stays -1 (no limit) for the bare-root services, or unless W.h() holds
                // and Q().tj() is positive.
                if (!usesBareRoot && base.W.h() && this.C.Q().tj() > 0) {
                    maxRows = this.C.Q().tj();
                }
                // Response paths must be on base.O before any H.Du call below, the asset passes
                // included.
                AddResponsePaths(base.O);
                // With no id and no status filter, assets are fetched three times, once per
                // status. mergeAssetStatuses makes Vk copy each row into a fresh output row.
                // resultHandler is cleared so the final H.Du does not run a fourth pass.
                if (j == XS.Assets && resource.Equals("Assets") && nG.FR(resourceId) && nG.FR(base.O.nS("AssetStatusValue"))) {
                    mergeAssetStatuses = true;
                    base.O.GV("AssetStatusValue", "Registered") ;
                    H.Du(resultHandler, base.O, this);
                    base.O.GV("AssetStatusValue", "Draft") ;
                    H.Du(resultHandler, base.O, this);
                    base.O.GV("AssetStatusValue", "Disposed") ;
                    H.Du(resultHandler, base.O, this);
                    resultHandler = null;
                }
            }
            else if (action.Equals("Post")) {
                if (!nG.FR(resourceId)) {
                    base.O.GV(keyColumn, resourceId) ;
                    if (j == XS.Files && resource.Equals("Associations")) {
                        base.O.GV("ResourceId", resourceId) ;
                        base.O.GV("Operation", "INSERT") ;
                    }
                    else {
                        base.O.GV("ResourceId", resourceId) ;
                        base.O.GV("Operation", "UPDATE") ;
                        action = "Merge";
                    }
                }
                else {
                    base.O.GV("Operation", "INSERT") ;
                }
                Jr requestHandler;
                if (usesBareRoot) {
                    requestHandler = new SiL();
                }
                else if (isHistory) {
                    requestHandler = new SiM();
                }
                else {
                    requestHandler = new Sik();
                }
                try {
                    BuildRequestPaths(base.O, this.C.Od().Cj());
                }
                catch (BL) {
                    throw;
                }
                catch (System.Exception exception) {
                    throw new BL("Xero", XEJ.L(exception), exception);
                }
                if (j == XS.Accounting) {
                    if (resource.Equals("ContactGroups")) {
                        // Only Accounting gets these rewrites. Invoice amounts are resolved only
                        // outside history tables, and every Accounting post records the line-item
                        // ids it sends.
                        PrepareContactGroupInsert(base.O, this.C.Od().Cj());
                    }
                    else if (resource.Equals("Invoices") && !isHistory) {
                        ResolveLineItemAmounts(base.O, this.C.Od().Cj(), subRowIndex);
                    }
                    CollectLineItemIds(base.O);
                }
                // Only the first response is used. Its responseXML is copied onto base.O before
                // the result handler runs at the end of lj.
                XAX[] responses = H.SO(requestHandler, base.O);
                if (!nG.FR(responses[0].nS("responseXML"))) {
                    base.O.GV("responseXML", responses[0].nS("responseXML")) ;
                }
                AddResponsePaths(base.O);
                // Makes Vk emit a single "@affectedrows" row before the returned data.
                returnAffectedRows = true;
                if (usesBareRoot) {
                    resultHandler = new SiC();
                }
                else if (isHistory) {
                    resultHandler = new SiT();
                }
                else {
                    resultHandler = new Sii();
                }
            }
            else if (action.Equals("Merge")) {
                base.O.GV("Operation", "UPDATE") ;
                if (!nG.FR(resourceId)) {
                    base.O.GV(keyColumn, resourceId) ;
                    base.O.GV("ResourceId", resourceId) ;
                }
                Jr requestHandler;
                if (usesBareRoot) {
                    requestHandler = new SiL();
                }
                else {
                    requestHandler = new Sik();
                }
                try {
                    BuildRequestPaths(base.O, this.C.OV().Cj());
                }
                catch (BL) {
                    throw;
                }
                catch (System.Exception exception) {
                    throw new BL("Xero", XEJ.L(exception), exception);
                }
                if (j == XS.Accounting) {
                    if (resource.Equals("Accounts")) {
                        PrepareAccountStatusUpdate(base.O, this.C.OV().Cj());
                    }
                    else if (resource.Equals("ContactGroups")) {
                        PrepareContactGroupUpdate(base.O, this.C.OV().Cj());
                        // Content fields of a contact group are sent only for sub-row "1". Ids
                        // like "2|g" and plain ids with an empty subRowIndex return early, with no
                        // request and no result handler.
                        if (!subRowIndex.Equals("1")) {
                            return;
                        }
                    }
                    else if (resource.Equals("Invoices")) {
                        ResolveLineItemAmounts(base.O, this.C.OV().Cj(), subRowIndex);
                    }
                }
                if (j == XS.Projects) {
                    if (resource.Equals("projects")) {
                        PrepareProjectStatusUpdate(base.O, this.C.OV().Cj());
                    }
                }
                XAX[] responses = H.SO(requestHandler, base.O);
                if (!nG.FR(responses[0].nS("responseXML"))) {
                    base.O.GV("responseXML", responses[0].nS("responseXML")) ;
                }
                returnAffectedRows = true;
                AddResponsePaths(base.O);
                if (usesBareRoot) {
                    resultHandler = new SiC();
                }
                else {
                    resultHandler = new Sii();
                }
            }
            else if (action.Equals("Delete")) {
                base.O.GV("Operation", "DELETE") ;
                if (!nG.FR(resourceId)) {
                    base.O.GV(keyColumn, resourceId) ;
                    base.O.GV("ResourceId", resourceId) ;
                }
                try {
                    BuildRequestPaths(base.O, this.C.J().Cj());
                }
                catch (System.Exception exception) {
                    throw new BL("Xero", XEJ.L(exception));
                }
                // Removing a contact from a group first needs that contact's id, which is looked
                // up from the ContactGroups table by the composite row id.
                if (j == XS.Accounting && resource.Equals("ContactGroups")) {
                    try {
                        PrepareContactGroupContactDelete(base.O, resourceId, subRowIndex);
                    }
                    catch (System.Exception exception) {
                        throw new BL("Xero", "Could not get contact ID for ContactGroup ID: " + nG.BE(exception));
                    }
                }
                returnAffectedRows = true;
                if (usesBareRoot) {
                    resultHandler = new Snv();
                }
                else {
                    resultHandler = new Snq();
                }
            }
            else {
                // Any other action is rejected before a request is made.
                throw new rz("Only Get, Post, Merge, and Delete are valid actions.");
            }
            if (resultHandler != null) {
                H.Du(resultHandler, base.O, this);
            }
        }
        /// <summary>
        /// Remembers the line-item ids sent in the request so Vk can drop returned rows for lines
        /// that already existed. The first column flagged xeroLineItemId supplies the path and the
        /// column name. Each request path has its first "[n]" removed before the suffix match, so
        /// "/A/B[0]/C" is compared as "/A/B/C". Paths without an index are skipped. Values are
        /// stored as both key and value, so the map acts as a set.
        /// </summary>
        private void CollectLineItemIds(XAX request) {
            string lineItemPath = "";
            for (int index = 0; index < columns.o(); index++) {
                string isLineItemId = columns.uq(index, "other:xeroLineItemId");
                if (nG.Fd(isLineItemId, false)) {
                    lineItemPath = columns.uq(index, "other:xpath");
                    lineItemIdColumn = columns.a(index);
                    break;
                }
            }
            if (nG.FR(lineItemPath)) {
                return;
            }
            for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                string path = request.Gl("xmlRequestPath", index);
                int open = path.IndexOf('[');
                if (open == -1) {
                    continue;
                }
                int close = path.IndexOf(']');
                string plainPath = XvA.U(path, 0, open) + XvA.a(path, close + 1);
                string value = request.Gl("xmlRequestPathValue", index);
                if (plainPath.EndsWith(lineItemPath)) {
                    lineItemIds.T(value, value) ;
                }
            }
        }
        /// <summary>
        /// Adding contacts to a group must be a request of its own. Columns are sorted into group
        /// id, contact columns and other columns, with tenantid ignored. Contacts without a group
        /// id, or mixed with other fields, are rejected. Otherwise the path lists are replaced by
        /// one aggregate: a Contact element per collected ContactID, followed by any aggregate
        /// value already present. When no contact columns are supplied, the request is left
        /// untouched.
        /// </summary>
        private void PrepareContactGroupInsert(XAX request, DkX<Dkn> values) {
            bool hasGroupId = false;
            bool hasContacts = false;
            bool hasOtherFields = false;
            using (DkO<Dkn> enumerator = values.b()) {
                while (enumerator.MoveNext()) {
                    Dkn column = enumerator.get_Current();
                    string name = column.d().ToLower();
                    if (name.Equals("tenantid")) {
                    }
                    else if (name.Equals("contactgroupid")) {
                        hasGroupId = true;
                    }
                    else if (name.StartsWith("contact_contactid")) {
                        hasContacts = true;
                    }
                    else if (name.StartsWith("contactaggregate")) {
                        hasContacts = true;
                    }
                    else {
                        hasOtherFields = true;
                    }
                }
            }
            if (hasContacts && !hasGroupId) {
                throw new BL("Xero", "ContactGroupID must be provided when inserting contacts into a group");
            }
            if (hasContacts && hasOtherFields) {
                throw new BL("Xero", "Xero does does not allow contacts to be inserted with other fields. Please insert just the fields starting with [Contact_].");
            }
            if (hasContacts) {
                string groupId = null;
                DCO<string> contactIds = new DCO<string>();
                // The last ContactGroupID path wins, and every ContactID path adds an entry in
                // request order.
                for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                    string path = request.Gl("xmlRequestPath", index);
                    string value = request.Gl("xmlRequestPathValue", index);
                    if (path.EndsWith("ContactGroupID")) {
                        groupId = value;
                    }
                    else if (path.EndsWith("ContactID")) {
                        contactIds.Add(value);
                    }
                }
                if (nG.FR(groupId)) {
                    throw new BL("Xero", "ContactGroupID cannot be NULL or empty when inserting contacts.");
                }
                // Both path lists are cleared, so the request carries only the aggregate built
                // below, under "/Contacts" and the ContactGroup#Contacts resource keyed by the
                // group id.
                request.nC("xmlRequestPath");
                request.nC("xmlRequestPathValue");
                Xvz builder = new Xvz();
                for (int index = 0; index < contactIds.Ck(); index++) {
                    builder.nZ("<Contact><ContactID>");
                    builder.nZ(nG.So(contactIds.Ge(index)));
                    builder.nZ("</ContactID></Contact>");
                }
                string aggregateValue = request.nS("xmlRequestAggregateValue");
                if (!nG.FR(aggregateValue)) {
                    builder.nZ(aggregateValue);
                }
                request.GV("xmlRequestAggregateValue", builder.ToString()) ;
                request.GV("xmlRequestAggregatePath", "/Contacts") ;
                request.GV("Operation", "INSERT") ;
                request.GV("Resource", "ContactGroup#Contacts") ;
                request.GV("ResourceId", groupId) ;
            }
        }
        /// <summary>
        /// Contact membership cannot be changed by update, so a supplied contact id is rejected.
        /// The remaining paths are reduced to at most three fixed absolute paths: id, then Name,
        /// then Status. Each keeps the last value seen for paths ending that way, and empty values
        /// are left out. position counts only the entries written, so with no name the Status pair
        /// lands at index 1.
        /// </summary>
        private void PrepareContactGroupUpdate(XAX request, DkX<Dkn> values) {
            using (DkO<Dkn> enumerator = values.b()) {
                while (enumerator.MoveNext()) {
                    Dkn column = enumerator.get_Current();
                    if (column.d().ToLower().StartsWith("contact_contactid")) {
                        throw new BL("Xero", "Contacts already within a group cannot be updated, please delete them and re-insert them");
                    }
                }
            }
            string groupId = null;
            string name = null;
            string status = null;
            for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                string path = request.Gl("xmlRequestPath", index);
                string value = request.Gl("xmlRequestPathValue", index);
                if (path.EndsWith("ContactGroupID")) {
                    groupId = value;
                }
                else if (path.EndsWith("Name")) {
                    name = value;
                }
                else if (path.EndsWith("Status")) {
                    status = value;
                }
            }
            request.nC("xmlRequestPath");
            request.nC("xmlRequestPathValue");
            int position = 0;
            if (!nG.FR(groupId)) {
                request.DS("xmlRequestPath", "/ContactGroups/ContactGroup/ContactGroupID", position) ;
                request.DS("xmlRequestPathValue", groupId, position++) ;
            }
            if (!nG.FR(name)) {
                request.DS("xmlRequestPath", "/ContactGroups/ContactGroup/Name", position) ;
                request.DS("xmlRequestPathValue", name, position++) ;
            }
            if (!nG.FR(status)) {
                request.DS("xmlRequestPath", "/ContactGroups/ContactGroup/Status", position) ;
                request.DS("xmlRequestPathValue", status, position++) ;
            }
            // ResourceId comes from the field, not from the group id parsed above.
            request.GV("ResourceId", resourceId) ;
        }
        /// <summary>
        /// groupId receives the resource id and position receives the sub-row index. They are
        /// joined in the "n|parent" form that Vk uses for Id. Position "2" with group "g1" queries
        /// Id '2|g1'. Only the first row is read, and the reader is closed in every case. A missing
        /// row or an empty contact id throws.
        /// </summary>
        private void PrepareContactGroupContactDelete(XAX request, string groupId, string position) {
            string sqlTemplate = "SELECT Contact_ContactId FROM ContactGroups WHERE Id = '{0}|{1}'";
            string sql = nG.SY(sqlTemplate, new string[] { EscapeLiteral(position), EscapeLiteral(groupId) });
            Wr statement = m.DH().uV(m, 1, sql);
            TG reader = statement.le(cqh);
            try {
                if (!reader.Pr()) {
                    throw new BL("Xero", "ContactGroup ID '" + position + "|" + groupId + "' does not exist");
                }
                string contactId = (string)reader.PG(0);
                if (nG.FR(contactId)) {
                    throw new BL("Xero", "ContactGroup ID '" + position + "|" + groupId + "' does not refer to a contact");
                }
                request.GV("Resource", "ContactGroups#Contacts") ;
                request.GV("ResourceId", groupId) ;
                request.GV("DeleteContactId", contactId) ;
            }
            finally {
                reader.PA();
            }
        }
        /// <summary>
        /// Doubles single quotes for use inside a SQL string literal, so "O'Neil" becomes
        /// "O''Neil". Null stays null.
        /// </summary>
        private static string EscapeLiteral(string value) {
            return value == null ? null : value.Replace("'", "''");
        }
        /// <summary>
        /// A status change must be sent alone. Without a Status column, paths ending "/Status" are
        /// blanked, which drops a status copied from the existing record. With Status supplied, any
        /// second supplied column throws, and every path except AccountID and Status is blanked.
        /// Blanking empties the path but keeps the value entry, so list positions stay aligned.
        /// </summary>
        private void PrepareAccountStatusUpdate(XAX request, DkX<Dkn> values) {
            bool updatesStatus = false;
            using (DkO<Dkn> enumerator = values.b()) {
                while (enumerator.MoveNext()) {
                    Dkn column = enumerator.get_Current();
                    if (nG.FI(column.d(), "Status")) {
                        updatesStatus = true;
                    }
                }
            }
            if (!updatesStatus) {
                for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                    string path = request.Gl("xmlRequestPath", index);
                    if (path.EndsWith("/Status")) {
                        request.DS("xmlRequestPath", "", index) ;
                    }
                }
            }
            else {
                if (values.i() > 1) {
                    throw new BL("Xero", "Xero does not allow Accounts.Status to be set with other fields. Please update only the Status field.");
                }
                for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                    string path = request.Gl("xmlRequestPath", index);
                    if (!path.EndsWith("/AccountID") && !path.EndsWith("/Status")) {
                        request.DS("xmlRequestPath", "", index) ;
                    }
                }
            }
        }
        /// <summary>
        /// Same rule as the account status update, but matched on the lower-case "/projectId" and
        /// "/status" path endings.
        /// </summary>
        private void PrepareProjectStatusUpdate(XAX request, DkX<Dkn> values) {
            bool updatesStatus = false;
            using (DkO<Dkn> enumerator = values.b()) {
                while (enumerator.MoveNext()) {
                    Dkn column = enumerator.get_Current();
                    if (nG.FI(column.d(), "Status")) {
                        updatesStatus = true;
                    }
                }
            }
            if (!updatesStatus) {
                for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                    string path = request.Gl("xmlRequestPath", index);
                    if (path.EndsWith("/status")) {
                        request.DS("xmlRequestPath", "", index) ;
                    }
                }
            }
            else {
                if (values.i() > 1) {
                    throw new BL("Xero", "Xero does not allow Projects.Status to be set with other fields. Please update only the Status field.");
                }
                for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                    string path = request.Gl("xmlRequestPath", index);
                    if (!path.EndsWith("/projectId") && !path.EndsWith("/status")) {
                        request.DS("xmlRequestPath", "", index) ;
                    }
                }
            }
        }
        /// <summary>
        /// At most one of LineAmount, DiscountAmount or DiscountRate may be supplied, counting only
        /// non-null values. Every line in the request is then reduced to one of the three. On the
        /// target line, the 1-based line number from subRowIndex (or -1 when absent), the supplied
        /// one is kept. On other lines DiscountAmount beats the rest, and DiscountRate beats
        /// LineAmount.
        /// </summary>
        private void ResolveLineItemAmounts(XAX request, DkX<Dkn> values, string lineNumber) {
            int targetLine = nG.FB(lineNumber, -1);
            int setCount = 0;
            bool setsDiscountRate = false;
            bool setsDiscountAmount = false;
            bool setsLineAmount = false;
            using (DkO<Dkn> enumerator = values.b()) {
                while (enumerator.MoveNext()) {
                    Dkn column = enumerator.get_Current();
                    DLi valueType = column.tl().tP().tY();
                    if (valueType == DLi.a) {
                    }
                    else if (nG.FI(column.d(), "LineItem_DiscountRate")) {
                        setsDiscountRate = true;
                        setCount++;
                    }
                    else if (nG.FI(column.d(), "LineItem_DiscountAmount")) {
                        setsDiscountAmount = true;
                        setCount++;
                    }
                    else if (nG.FI(column.d(), "LineItem_LineAmount")) {
                        setsLineAmount = true;
                        setCount++;
                    }
                }
            }
            if (setCount > 1) {
                throw new BL("Xero", "Can only set one of LineItem_DiscountAmount, LineItem_DiscountRate or LineItem_LineAmount");
            }
            int lineCount = 0;
            XTO<string, int> pathIndexes = new XTO<string, int>();
            // Skips the same root prefix that BuildRequestPaths removed from the request paths.
            string root = (j == XS.Accounting && action.Equals("Post")) ? responseRoot + "/" + insertElement
                : responseRoot;
            // The line-item prefix is subRepeatElement with the root removed. lineCount becomes
            // the highest bracket index plus one, so indexes 0 and 2 give three lines to check.
            string lineItemPath = XvA.a(this.subRepeatElement, root.Length);
            for (int index = 0; index < request.nG("xmlRequestPath"); index++) {
                string path = request.Gl("xmlRequestPath", index);
                if (!path.StartsWith(lineItemPath)) {
                    continue;
                }
                int open = path.IndexOf('[');
                int close = path.IndexOf(']');
                int line = nG.FB(XvA.U(path, open + 1, close), -1);
                if (line + 1 > lineCount) {
                    lineCount = line + 1;
                }
                pathIndexes.T(path, index) ;
            }
            for (int line = 0; line < lineCount; line++) {
                string lineAmountPath = lineItemPath + "[" + line + "]/LineAmount";
                string discountRatePath = lineItemPath + "[" + line + "]/DiscountRate";
                string discountAmountPath = lineItemPath + "[" + line + "]/DiscountAmount";
                int lineAmountIndex = pathIndexes.ContainsKey(lineAmountPath) ? pathIndexes.T(lineAmountPath) : -1;
                int discountRateIndex = pathIndexes.ContainsKey(discountRatePath) ? pathIndexes.T(discountRatePath) : -1;
                int discountAmountIndex = pathIndexes.ContainsKey(discountAmountPath) ? pathIndexes.T(discountAmountPath) : -1;
                // Bracket indexes are zero-based, so with subRowIndex "2" the target is "[1]". If
                // none of the three is supplied, the target line is left as it is.
                if (line + 1 == targetLine) {
                    if (setsLineAmount) {
                        if (discountAmountIndex > -1) {
                            request.DS("xmlRequestPath", "", discountAmountIndex) ;
                        }
                        if (discountRateIndex > -1) {
                            request.DS("xmlRequestPath", "", discountRateIndex) ;
                        }
                    }
                    else if (setsDiscountAmount) {
                        if (lineAmountIndex > -1) {
                            request.DS("xmlRequestPath", "", lineAmountIndex) ;
                        }
                        if (discountRateIndex > -1) {
                            request.DS("xmlRequestPath", "", discountRateIndex) ;
                        }
                    }
                    else if (setsDiscountRate) {
                        if (lineAmountIndex > -1) {
                            request.DS("xmlRequestPath", "", lineAmountIndex) ;
                        }
                        if (discountAmountIndex > -1) {
                            request.DS("xmlRequestPath", "", discountAmountIndex) ;
                        }
                    }
                }
                else {
                    // A line copied from the existing record with both LineAmount and DiscountRate
                    // keeps only DiscountRate. With a DiscountAmount, both others are blanked.
                    if (discountAmountIndex > -1) {
                        if (lineAmountIndex > -1) {
                            request.DS("xmlRequestPath", "", lineAmountIndex) ;
                        }
                        if (discountRateIndex > -1) {
                            request.DS("xmlRequestPath", "", discountRateIndex) ;
                        }
                    }
                    else if (discountRateIndex > -1 && lineAmountIndex > -1) {
                        request.DS("xmlRequestPath", "", lineAmountIndex) ;
                    }
                }
            }
        }
        /// <summary>
        /// Handles one returned row. rowCount is incremented before most filters, so skipped
        /// sub-rows still count toward the limit, the offset and the continuation count. A row is
        /// emitted through H.kI only once rowCount passes rowOffset.
        /// </summary>
        public void Vk(XAX row) {
            XAS source = (XAS)row;
            source.d().kZ();
            // The first row is copied aside. The current output row is then cleared and emitted as
            // a lone "@affectedrows" = 1 row, and the copy is restored into a fresh output row.
            // The flag is reset, so this happens once per operation.
            if (returnAffectedRows) {
                XAX copy = H.kq();
                copy.ne(row.wD()) ;
                nG.yw(row, copy, true);
                H.kB().nC("*") ;
                H.SH("@affectedrows", "1") ;
                H.kI();
                returnAffectedRows = false;
                row = H.kB();
                row.ne(copy.wD()) ;
                nG.yw(copy, row, true);
            }
            // For the merged asset passes, every field of the incoming row is copied into the
            // current output row, which then replaces it.
            if (mergeAssetStatuses) {
                H.kB().ne(false) ;
                string[] names = row.wP();
                for (int index = 0; index < names.Length; index++) {
                    string name = names[index];
                    H.SH(name, row.nS(name)) ;
                }
                row = H.kB();
            }
            // Rows with an empty key value are dropped before they are counted.
            if (!nG.FR(keyColumn) && nG.FR(row.nS(keyColumn))) {
                return;
            }
            // With maxRows 10 and rowOffset 5, counting stops at 15, and only rows 6 to 15 are
            // emitted.
            if (maxRows >= 0 && this.rowCount >= maxRows + rowOffset) {
                return;
            }
            this.rowCount++;
            string nextPage = row.nS("nextPage");
            // A continuation token is written only when the service gave a next page, the limit is
            // not yet reached and the query is not single-record. 12 rows and page "3" give
            // "12|3", which lj parses back.
            if (!(nG.FR(nextPage) || (this.rowCount >= maxRows + rowOffset && maxRows >= 0) || isSingleRecord)) {
                row.GV("rows@next", this.rowCount + "|" + nextPage) ;
            }
            if (!nG.FR(tenantId)) {
                row.GV("TenantId", tenantId) ;
            }
            // Sub-rows get a synthetic Id of the form "counter|parentKey". The counter restarts
            // whenever the key changes, so three lines of A give 1|A, 2|A and 3|A. This relies on
            // a parent's rows arriving together.
            if (!nG.FR(this.subRepeatElement)) {
                string parentId = nG.FT(row.nS(keyColumn), "");
                if (parentId.Equals(this.lastParentId)) {
                    subRowCounter++;
                }
                else {
                    subRowCounter = 1;
                    this.lastParentId = parentId;
                }
                row.GV("Id", subRowCounter + "|" + this.lastParentId) ;
            }
            if (!nG.FR(lineItemIdColumn)) {
                string lineItemId = row.nS(lineItemIdColumn);
                if (lineItemIds.ContainsKey(lineItemId)) {
                    return;
                }
            }
            // A Get with a sub-row index emits only the row whose counter equals it. An unparsable
            // index counts as 1.
            if (XvA.T(action, "Get") && !nG.FR(subRowIndex)) {
                if (nG.FB(subRowIndex, 1) != subRowCounter) {
                    return;
                }
            }
            if (this.rowCount > rowOffset) {
                H.kI();
            }
        }
        /// <summary>
        /// Keys ending in "#" add an entry to an indexed list on the request. Each column gets a
        /// value format plus a response path and attribute name. Columns without xPath map to
        /// repeatElement/name, except Id, which gets nothing. Relative xPaths are resolved under
        /// repeatElement. Array columns go into the separate array lists.
        /// </summary>
        private void AddResponsePaths(XAX request) {
            for (int index = 0; index < columns.o(); index++) {
                string name = nG.FT(columns.a(index), "");
                string path = nG.FT(columns.uq(index, "other:xPath"), "");
                string valueFormat = nG.FT(columns.uq(index, "other:valueformat"), "");
                if (nG.FR(path)) {
                    if (!nG.FI(name, "Id")) {
                        request.GV("valueFormat#", valueFormat) ;
                        request.GV("xmlResponsePath#", repeatElement + "/" + name) ;
                        request.GV("xmlResponseAttrName#", name) ;
                    }
                    continue;
                }
                if (!path.StartsWith("/")) {
                    path = repeatElement + "/" + path;
                }
                request.GV("valueFormat#", valueFormat) ;
                if (!arrayColumns.Contains(name.ToLower())) {
                    request.GV("xmlResponsePath#", path) ;
                    request.GV("xmlResponseAttrName#", name) ;
                }
                else {
                    request.GV("xmlArrayResponsePath#", path) ;
                    request.GV("xmlArrayResponseAttrName#", name) ;
                }
            }
        }
        /// <summary>
        /// Picks the first column flagged xeroId. Otherwise it takes the first column for which dt
        /// is true, and otherwise returns "".
        /// </summary>
        private string FindKeyColumn() {
            for (int index = 0; index < columns.o(); index++) {
                if (nG.Fd(columns.uq(index, "other:xeroId"), false)) {
                    return columns.a(index);
                }
            }
            for (int index = 0; index < columns.o(); index++) {
                if (columns.dt(index)) {
                    return columns.a(index);
                }
            }
            return "";
        }
        /// <summary>
        /// Collects lower-case names and values in two parallel lists. Line-item names carry a "#n"
        /// suffix for their 1-based line. With a resource id, the current record's non-empty values
        /// are read first, and supplied values overwrite or extend them. Required columns and
        /// aggregates are then checked, and the result is written as xmlRequestPath# and
        /// xmlRequestPathValue# pairs with line and array indexes expanded. This relies on
        /// resourceId, subRowIndex, tenantId and action already set by lj.
        /// </summary>
        private void BuildRequestPaths(XAX request, DkX<Dkn> values) {
            string root = responseRoot;
            string idColumn = "";
            string lineItemPrefix = "";
            // Renumbering applies when no sub-row was addressed and the action is Post, or Merge
            // with C.s() equal to DLY.OutputOnly. New lines are then numbered after the existing
            // ones.
            bool renumberLines = nG.FR(subRowIndex) && (XvA.T(action, "Post") || (XvA.T(action, "Merge") && this.C.s() == DLY.OutputOnly));
            if (j == XS.Accounting && action.Equals("Post")) {
                root = root + "/" + insertElement;
            }
            // The map is keyed by lower-case column name. idColumn ends up as the last column
            // flagged xeroId, while FindKeyColumn returns the first.
            XTO<string, int> columnIndexes = new XTO<string, int>();
            int index = 0;
            for (index = 0; index < columns.o(); index++) {
                columnIndexes.T(columns.a(index).ToLower(), index) ;
                if (nG.Fd(columns.uq(index, "other:xeroId"), false)) {
                    idColumn = columns.a(index);
                }
            }
            DCO<string> names = new DCO<string>();
            DCO<string> fieldValues = new DCO<string>();
            string aggregateValue = null;
            string aggregatePath = null;
            string existingLine = "1";
            int lineOffset = 0;
            if (!nG.FR(resourceId)) {
                // Line-item names are suffixed only when their path starts with this prefix.
                lineItemPrefix = nG.FR(this.subRepeatElement) ? "" : XvA.a(this.subRepeatElement, root.Length);
                string sql = "SELECT * FROM {0} WHERE {1}='{2}'";
                sql = nG.SY(sql, new string[] { request.nS("resource"), idColumn, EscapeLiteral(resourceId) });
                if (!nG.FR(tenantId)) {
                    sql += " AND TenantId='" + EscapeLiteral(tenantId) + "'";
                }
                Wr statement = m.DH().uV(m, 1, sql);
                TG reader = statement.le(cqh);
                try {
                    DAO[] readerColumns = reader.PB();
                    // Every row of the current record is read. existingLine ends as the line
                    // number of the last row whose Id has the "n|parent" form. With ids 1|A, 2|A
                    // and 3|A it ends as "3", and each line's values are stored under their own
                    // "#n" names.
                    while (reader.Pr()) {
                        for (index = 0; index < reader.Pj(); index++) {
                            if (nG.FI(readerColumns[index].tI(), "Id")) {
                                string rowId = reader.PG(index).ToString();
                                if (rowId.Contains("|")) {
                                    int separator = rowId.IndexOf("|");
                                    existingLine = XvA.U(rowId, 0, separator);
                                }
                                break;
                            }
                        }
                        for (index = 0; index < reader.Pj(); index++) {
                            string name = readerColumns[index].tI();
                            object value = reader.PG(index);
                            bool hasValue = value != null && !nG.FR(value + "");
                            if (hasValue && columnIndexes.ContainsKey(name.ToLower())) {
                                int columnIndex = columnIndexes.T(name.ToLower());
                                string path = this.GetRelativePath(columnIndex, root);
                                if (lineItemColumns.Contains(name.ToLower()) && path.StartsWith(lineItemPrefix)) {
                                    names.Add(name.ToLower() + "#" + existingLine) ;
                                }
                                else {
                                    names.Add(name.ToLower()) ;
                                }
                                int dataType = columns.X(name);
                                // Type code 3 values are lower-cased, and codes 5 and 6 are
                                // rewritten in the "yyyy-MM-dd'T'HH:mm:ss" form. This gives
                                // existing values the same text shape as the new ones.
                                if (dataType == 3) {
                                    fieldValues.Add(reader.PG(index).ToString().ToLower()) ;
                                }
                                else if (dataType == 5 || dataType == 6) {
                                    BW date = BW.W(reader.PG(index).ToString(), false, true);
                                    fieldValues.Add(date.fY("yyyy-MM-dd'T'HH:mm:ss")) ;
                                }
                                else {
                                    fieldValues.Add(reader.PG(index) + "") ;
                                }
                            }
                        }
                    }
                }
                finally {
                    reader.PA();
                }
                if (renumberLines) {
                    subRowIndex = nG.FY(nG.FB(existingLine, 1) + 1);
                    lineOffset = nG.FB(existingLine, 0);
                }
            }
            for (index = 0; index < values.i(); index++) {
                Dkn column = values.W(index);
                string name = column.d();
                string key = name;
                if (nG.FI(name, "tenantid")) {
                    continue;
                }
                // Aggregate columns are not sent as fields: the last one supplied provides the
                // aggregate value and path. Line-item columns supplied without a suffix get "#"
                // plus subRowIndex, or "#1" when it is empty.
                if (columnIndexes.ContainsKey(key.ToLower())) {
                    int columnIndex = columnIndexes.T(key.ToLower());
                    bool isAggregate = nG.Fd(columns.uq(columnIndex, "other:insertAggregate"), false);
                    if (isAggregate) {
                        aggregateValue = column.p().L(null);
                        aggregatePath = columns.uq(columnIndex, "other:xpath");
                        continue;
                    }
                    string path = this.GetRelativePath(columnIndex, root);
                    if (lineItemColumns.Contains(key.ToLower()) && path.StartsWith(lineItemPrefix)) {
                        key = key + "#" + nG.FT(subRowIndex, "1");
                    }
                }
                string fieldValue;
                try {
                    string baseName = name;
                    // Names already carrying "#n" are not in the column map, so they skip the
                    // block above. When renumbering, their line is shifted by lineOffset: "qty#1"
                    // after three existing lines becomes "qty#4".
                    if (baseName.Contains("#")) {
                        int hashIndex = baseName.IndexOf('#');
                        baseName = XvA.U(baseName, 0, hashIndex);
                        if (renumberLines) {
                            int line = nG.FB(XvA.a(name, hashIndex + 1), 0);
                            key = baseName + "#" + (line + lineOffset);
                        }
                    }
                    // Type 5 dates flagged dateasdatetime become "yyyy-MM-dd" plus "T00:00:00".
                    // Other non-array type 5 values become date only. Everything else is sent as
                    // text, and a DLi.a value becomes null.
                    bool isDate = columns.X(baseName) == 5;
                    bool dateAsDateTime = nG.Fd(columns.uq(baseName, "other:dateasdatetime"), false);
                    bool isArray = nG.Fd(columns.uq(baseName, "other:isarray"), false);
                    DLr data = column.p();
                    if (data.tY() == DLi.a) {
                        fieldValue = null;
                    }
                    else if (isDate && dateAsDateTime) {
                        fieldValue = data.J(null, System.Globalization.CultureInfo.CurrentCulture).fY("yyyy-MM-dd");
                        fieldValue += "T00:00:00";
                    }
                    else if (!isArray && isDate) {
                        fieldValue = data.J(null, System.Globalization.CultureInfo.CurrentCulture).fY("yyyy-MM-dd");
                    }
                    else {
                        fieldValue = data.L(null);
                    }
                }
                catch (System.Exception exception) {
                    throw new BL("", XEJ.L(exception));
                }
                // Post leaves out null values. On Merge, the bare-root services keep the null,
                // which is sent later as an empty value. The others send "" only for a matching
                // column whose E code is 16 and drop the field otherwise.
                if (fieldValue == null && action.Equals("Post")) {
                    continue;
                }
                if (fieldValue == null && action.Equals("Merge")) {
                    bool include = true;
                    if (!usesBareRoot) {
                        for (int position = 0; position < columns.o(); position++) {
                            if (columns.a(position).ToLower().Equals(name.ToLower())) {
                                if (columns.E(position) == 16) {
                                    fieldValue = "";
                                }
                                else {
                                    include = false;
                                }
                            }
                        }
                    }
                    if (!include) {
                        continue;
                    }
                }
                // A supplied value replaces the first entry with the same name, including one read
                // from the current record.
                int existing = names.IndexOf(key.ToLower());
                if (existing >= 0) {
                    fieldValues.W(existing, fieldValue) ;
                }
                else {
                    names.Add(key.ToLower()) ;
                    fieldValues.Add(fieldValue) ;
                }
            }
            if (XvA.T(action, "Post") && aggregateValue == null) {
                using (XvM<string> enumerator = requiredColumns.N()) {
                    while (enumerator.MoveNext()) {
                        string required = enumerator.get_Current();
                        if (!names.Contains(required.ToLower()) && !names.Contains(required.ToLower() + "#" + 1)) {
                            throw new BL("XeroADO", "Missing required column: " + required);
                        }
                    }
                }
            }
            bool hasAggregate = !nG.FR(aggregateValue);
            // When no aggregate path is configured, one is taken from subRepeatElement: its
            // trailing "/" is trimmed, and the span from the root's end to its last "/" is used.
            // With root "/Response", "/Response/A/B/C" gives "/A/B". This trim changes the field
            // itself.
            if (hasAggregate && nG.FR(aggregatePath)) {
                if (this.subRepeatElement.EndsWith("/")) {
                    this.subRepeatElement = XvA.U(this.subRepeatElement, 0, this.subRepeatElement.Length - 1);
                }
                aggregatePath = XvA.U(this.subRepeatElement, root.Length, this.subRepeatElement.LastIndexOf('/'));
            }
            // When an update carries an aggregate, existing line values are either rebuilt ahead
            // of it (renumbering) or dropped, so the aggregate is the only source of line items.
            if (!nG.FR(resourceId) && hasAggregate) {
                if (renumberLines) {
                    DCO<Ou> lines = new DCO<Ou>();
                    Xvz builder = new Xvz();
                    int shift = 0;
                    int count = names.Ck();
                    // Removing from the lists while walking them: shift is decremented on each
                    // removal, so index + shift always points at the next unvisited entry, and
                    // count stays the original length.
                    for (index = 0; index < count; index++) {
                        string name = names.Ge(index + shift);
                        int hashIndex = name.IndexOf("#");
                        if (hashIndex != -1) {
                            int lineIndex = nG.FB(XvA.a(name, hashIndex + 1), 1) - 1;
                            while (lines.Ck() <= lineIndex) {
                                lines.Add(null) ;
                            }
                            if (lines.Ge(lineIndex) == null) {
                                lines.W(lineIndex, new Ou());
                                lines.Ge(lineIndex).fk(false) ;
                            }
                            string baseName = XvA.U(name, 0, hashIndex);
                            if (columnIndexes.ContainsKey(baseName)) {
                                int columnIndex = columnIndexes.T(baseName);
                                string path = this.GetRelativePath(columnIndex, root).Replace(aggregatePath, "");
                                if (!path.StartsWith("/")) {
                                    path = "/" + path;
                                }
                                // Each line's values go into one Ou per line number, with paths
                                // made relative to the aggregate path. Their text is joined in
                                // line order in front of the supplied aggregate value.
                                lines.Ge(lineIndex).fl(path, fieldValues.Ge(index + shift)) ;
                                names.RemoveAt(index + shift);
                                fieldValues.RemoveAt(index + shift);
                                shift--;
                            }
                        }
                    }
                    using (XvM<Ou> lineEnumerator = lines.N()) {
                        while (lineEnumerator.MoveNext()) {
                            Ou lineElement = lineEnumerator.get_Current();
                            if (lineElement != null) {
                                builder.nZ(lineElement.ToString()) ;
                            }
                        }
                    }
                    builder.nZ(aggregateValue);
                    aggregateValue = builder.ToString();
                }
                else {
                    int shift = 0;
                    int count = names.Ck();
                    for (index = 0; index < count; index++) {
                        string name = names.Ge(index + shift);
                        if (name.Contains("#")) {
                            names.RemoveAt(index + shift);
                            fieldValues.RemoveAt(index + shift);
                            shift--;
                        }
                    }
                }
            }
            // With an id, the key column's path is sent with the resource id before any field
            // pairs.
            if (!nG.FR(resourceId) && columnIndexes.ContainsKey(keyColumn.ToLower())) {
                int columnIndex = columnIndexes.T(keyColumn.ToLower());
                string path = this.GetRelativePath(columnIndex, root);
                request.GV("xmlRequestPath#", path) ;
                request.GV("xmlRequestPathValue#", resourceId) ;
            }
            if (hasAggregate) {
                if (nG.FR(aggregatePath)) {
                    if (this.subRepeatElement.EndsWith("/")) {
                        this.subRepeatElement = XvA.U(this.subRepeatElement, 0, this.subRepeatElement.Length - 1);
                    }
                    aggregatePath = XvA.U(this.subRepeatElement, root.Length, this.subRepeatElement.LastIndexOf('/'));
                }
                request.GV("xmlRequestAggregatePath", aggregatePath) ;
                request.GV("xmlRequestAggregateValue", aggregateValue) ;
            }
            using (XvM<string> enumerator = names.N()) {
                while (enumerator.MoveNext()) {
                    string name = enumerator.get_Current();
                    string baseName = name;
                    // A null value is sent as an empty string.
                    string fieldValue = fieldValues.Ge(names.IndexOf(name)) == null ? "" : fieldValues.Ge(names.IndexOf(name));
                    int line = 0;
                    int hashIndex = baseName.IndexOf("#");
                    if (hashIndex >= 0) {
                        line = nG.FB(XvA.a(baseName, hashIndex + 1), 0);
                        baseName = XvA.U(baseName, 0, hashIndex);
                    }
                    if (!columnIndexes.ContainsKey(baseName.ToLower())) {
                        continue;
                    }
                    int columnIndex = columnIndexes.T(baseName.ToLower());
                    int dataType = columns.d(columnIndex).tZ();
                    bool isReadOnly = columns.d(columnIndex).eH();
                    if (isReadOnly) {
                        continue;
                    }
                    string path = this.GetRelativePath(columnIndex, root);
                    string category = nG.FT(columns.uq(columnIndex, "other:Category"), "");
                    // A category setting has the form "Element=Value". It adds a sibling element
                    // next to the column's path with that fixed value. Path "/A/B/C" with "Kind=X"
                    // also sends "/A/B/Kind" = "X".
                    if (!nG.FR(category)) {
                        string categoryPath = XvA.U(path, 0, path.LastIndexOf("/"));
                        int equalsIndex = category.LastIndexOf("=");
                        string categoryValue = XvA.a(category, equalsIndex + 1);
                        category = XvA.U(category, 0, equalsIndex);
                        categoryPath = categoryPath + "/" + category;
                        request.GV("xmlRequestPath#", categoryPath) ;
                        request.GV("xmlRequestPathValue#", categoryValue) ;
                    }
                    if (line > 0) {
                        if (aggregateValue != null) {
                            throw new BL("Xero", "Cannot provide both insert aggregate and line item values");
                        }
                        string linePath = XvA.a(this.subRepeatElement, root.Length);
                        if (path.StartsWith(linePath)) {
                            string childPath = XvA.a(path, linePath.Length + 1);
                            string itemPath = linePath + "[" + (line - 1) + "]/" + childPath;
                            request.GV("xmlRequestPath#", itemPath) ;
                            if (dataType == 3) {
                                request.GV("xmlRequestPathValue#", fieldValue.ToLower()) ;
                            }
                            else if (dataType == 6) {
                                string dateValue = BW.W(fieldValue, false, true).fY("yyyy-MM-dd'T'HH:mm:ss");
                                request.GV("xmlRequestPathValue#", dateValue) ;
                            }
                            else {
                                request.GV("xmlRequestPathValue#", fieldValue) ;
                            }
                        }
                    }
                    else if (arrayColumns.Contains(name.ToLower())) {
                        int lastSlash = path.LastIndexOf("/");
                        string parentPath = XvA.U(path, 0, lastSlash);
                        string leafName = XvA.a(path, lastSlash + 1);
                        string[] items = nG.yG(fieldValue, true, ",");
                        for (index = 0; index < items.Length; index++) {
                            string itemPath = parentPath + "[" + index + "]/" + leafName;
                            request.GV("xmlRequestPath#", itemPath) ;
                            request.GV("xmlRequestPathValue#", items[index]) ;
                        }
                    }
                    else {
                        request.GV("xmlRequestPath#", path) ;
                        if (dataType == 3) {
                            request.GV("xmlRequestPathValue#", fieldValue.ToLower()) ;
                        }
                        else if (dataType == 6) {
                            string dateValue = BW.W(fieldValue, false, true).fY("yyyy-MM-dd'T'HH:mm:ss");
                            request.GV("xmlRequestPathValue#", dateValue) ;
                        }
                        else {
                            request.GV("xmlRequestPathValue#", fieldValue) ;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a column's path with the root's length cut from the front. Without xPath it is
        /// repeatElement/name, and a relative xPath goes under repeatElement. With root "/Response"
        /// and repeatElement "/Response/R", column "Name" gives "/R/Name". This assumes these paths
        /// begin with the root.
        /// </summary>
        private string GetRelativePath(int columnIndex, string root) {
            string path = nG.FT(columns.uq(columnIndex, "other:xPath"), "");
            string name = nG.FT(columns.a(columnIndex), "");
            string result;
            if (nG.FR(path)) {
                path = XvA.a(repeatElement, root.Length) + "/" + name;
            }
            else if (path.StartsWith("/")) {
                path = XvA.a(path, root.Length);
            }
            else {
                path = XvA.a(repeatElement, root.Length) + "/" + path;
            }
            result = path;
            return result;
        }
        /// <summary>
        /// Fills requiredColumns from the Required flag. It also sorts array columns that have an
        /// xPath: those resolving under subRepeatElement become line-item columns, and the rest
        /// array columns. Both lists hold lower-case names, and array columns without an xPath land
        /// in neither.
        /// </summary>
        private void ClassifyColumns() {
            for (int index = 0; index < columns.o(); index++) {
                bool isArray = nG.Fd(columns.uq(index, "other:isarray"), false);
                bool isRequired = nG.Fd(columns.uq(index, "Required"), false);
                string name = columns.a(index);
                if (isRequired) {
                    requiredColumns.Add(name) ;
                }
                if (isArray && nG.FR(columns.uq(index, "other:xPath")) == false) {
                    string path = nG.FT(columns.uq(index, "other:xPath"), "");
                    if (!path.StartsWith("/")) {
                        path = repeatElement + "/" + path;
                    }
                    if (!nG.FR(path) && !nG.FR(this.subRepeatElement)) {
                        if (path.StartsWith(this.subRepeatElement)) {
                            lineItemColumns.Add(name.ToLower()) ;
                            continue;
                        }
                    }
                    arrayColumns.Add(name.ToLower()) ;
                }
            }
        }
        protected internal string keyColumn = "";
        protected internal string resourceId = "";
        protected internal string insertElement = "";
        /// <summary>
        /// Holds the 1-based line number as text, taken from an "n|parent" id or set by
        /// renumbering. Empty means no line was addressed.
        /// </summary>
        protected internal string subRowIndex = "";
        /// <summary>
        /// subRowCounter and lastParentId carry Vk's per-parent line counting from one row to the
        /// next.
        /// </summary>
        protected internal int subRowCounter = 1;
        protected internal string lastParentId = "";
        protected internal DCO<string> arrayColumns = new DCO<string>();
        protected internal DCO<string> lineItemColumns = new DCO<string>();
        protected internal DCO<string> requiredColumns = new DCO<string>();
        /// <summary>
        /// -1 means no limit. rowCount starts from the continuation token, so limits and offsets
        /// apply across pages.
        /// </summary>
        protected internal int maxRows = -1;
        protected internal int rowOffset = 0;
        protected internal int rowCount = 0;
        private JA columns;
        protected internal string action;
        protected internal Jr resultHandler;
        protected internal bool returnAffectedRows = false;
        protected internal bool mergeAssetStatuses = false;
        protected internal bool usesBareRoot = false;
        protected internal bool isSingleRecord = false;
        private string responseRoot;
        protected internal XTO<string, string> lineItemIds = new XTO<string, string>();
        private string tenantId;
        protected internal string repeatElement;
        protected internal string subRepeatElement;
        protected internal string lineItemIdColumn;
    }
}
