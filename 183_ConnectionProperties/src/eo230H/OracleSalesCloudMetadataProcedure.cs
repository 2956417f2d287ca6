/*
 * Builds table metadata and REST request pieces for a web API whose resources sit under
 * "/resources/latest". MFb gathers resource summaries from "_internal.rsd" files. It can also
 * request a "describe" document and take its rows through qi, then writes one table row per
 * collected resource. MFp turns a parsed SQL statement into a REST path and a query string of q=,
 * onlyData, orderBy, fields or expand, and finder parts, plus lists of path values and body
 * values. MFj creates one MFp per command and asks it whether each WHERE condition and sort can be
 * pushed down, reporting the conditions MFp rejected.
 */
namespace eo230H {
    using cc350P;
    using iw233M;
    using lu422J;
    using oz333V;
    using sn320E;
    using ph440S;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Collections.Generic;
    /// <summary>
    /// Holds the state shared by one run: settings read by ig, the resources map filled by l and
    /// qi, and the current resource chosen by RequestDescribe or qi, which later steps read.
    /// </summary>
    internal class MFb :MFh, Ai, UUM {
        /// <summary>
        /// Steps run in a fixed order: ig must fill tableName, creatingSchema and apiPath before l
        /// and RequestDescribe read them, and E runs last so it emits rows for resources from both
        /// l and qi. Nothing runs when Xi.FW returns false.
        /// </summary>
        public void NX(qir context) {
            bool check = Xi.FW(context);
            if (!check) {
                return;
            }
            ig(context);
            this.l();
            // The describe request is sent when schema creation or resource discovery is on; with
            // both off, only the resources loaded by l are emitted.
            check = !creatingSchema && !discoverResources;
            if (!check) {
                RequestDescribe();
            }
            E();
        }
        protected internal override void ig(qir context) {
            base.ig(context);
            // tableName is the empty string in the first branch; RequestDescribe lower-cases it
            // during schema creation and BuildDescribeUrl appends it to the describe URL.
            tableName = Kv.Qy(context.UT("tablename")) ? "" : context.UT("tableName");
            creatingSchema = Kv.sU((string)Mpq.n(context, "CreatingSchema"), false);
            // apiPath falls back to "crmRestApi" and is later placed between the host URL or a
            // leading slash and "/resources/latest".
            apiPath = Kv.Qy(dsa.kq(MFh.t)) ? "crmRestApi" : dsa.kq(MFh.t);
            discoverResources = Kv.sU(dsa.kq(MFh.u), false);
        }
        /// <summary>
        /// Fills resources from reader entries whose names are tested against "_internal.rsd" and
        /// whose rows have info:type "summary"; the optional fields pass through Kv.sr with "" as
        /// second argument. The catch wraps both loops, so any exception ends loading and keeps
        /// whatever was stored before it.
        /// </summary>
        public void l() {
            ZG reader = new ZG(dsa, null);
            string[] names = reader.d().h();
            try {
                foreach (string name in names) {
                    if (reader.I(name) != null && Kv.wy(name, "_internal.rsd", true)) {
                        Ubq<MdC> rows = reader.S(reader.I(name));
                        foreach (MdC row in rows) {
                            if (Kv.sy(row.Dv("info:type"), "summary")) {
                                MFh.oq resource = new MFh.oq();
                                resource.a = row.Dv("info:name");
                                resource.H = Kv.sr(row.Dv("other:apiName"), "");
                                resource.M = Kv.sr(row.Dv("other:parentHref"), "");
                                resource.y = Kv.sr(row.Dv("other:href"), "");
                                resource.b = Kv.sr(row.Dv("other:keycolumnname"), "");
                                resource.e = Kv.sr(row.Dv("info:Description"), "");
                                // Keyed by the lower-cased name, the form used by the ToLower
                                // lookups in RequestDescribe and qi.
                                resources.u(resource.a.ToLower(), resource);
                            }
                        }
                    }
                }
            }
            catch (System.Exception) {}
        }
        /// <summary>
        /// During schema creation, a tableName found among the loaded resources narrows the run to
        /// that resource. It becomes current, and the map is emptied so E only emits what qi adds
        /// back. Its key column and parent href go into J and hasParent, which must be set before
        /// the xpath and URL builders below read them.
        /// </summary>
        private void RequestDescribe() {
            if (creatingSchema && resources.ContainsKey((object)tableName.ToLower())) {
                current = resources.V(tableName.ToLower());
                resources.Clear();
                J = current.b;
                hasParent = !Kv.Qy(current.M);
            }
            dsc.gg("repeatElementXpath", BuildRepeatElementXpath());
            dsc.gg("requesttype", "GET");
            dsc.gg("url", BuildDescribeUrl());
            dsb.kT((Ai)new MFX(), dsc, (UUM)this);
        }
        /// <summary>
        /// Turns one describe row into a resource. A name already present in lower case is skipped,
        /// so entries loaded by l win over describe output. Once current is set, every later row
        /// takes current's name.
        /// </summary>
        public void qi(MdC row) {
            MFh.oq resource = new MFh.oq();
            resource.a = current != null ? current.a : row.Dv("json:repeatElementName");
            if (resources.ContainsKey((object)resource.a.ToLower())) {
                return;
            }
            // Outside schema creation, a row whose name is stored exactly as given adopts that
            // stored resource as current, so its api name is copied into this and later entries.
            if (!creatingSchema && current == null && resources.ContainsKey((object)resource.a)) {
                current = resources.V(resource.a);
            }
            resource.y = BuildHref(row.Dv("json:repeatElementName"));
            // hasParent is set only in RequestDescribe together with a non-null current, so
            // current.M is never read while current is null.
            resource.M = hasParent ? current.M : null;
            // J, copied from the chosen resource's key column, overrides the finder search;
            // otherwise FindPrimaryKeyColumn scans the row.
            resource.b = Kv.Qy(J) ? FindPrimaryKeyColumn(row) : J;
            if (current != null) {
                resource.H = current.H;
            }
            // Stored under the name as given, unlike the lower-cased keys written by l.
            resources.u(resource.a, resource);
        }
        /// <summary>
        /// Writes one metadata row: catalog and schema from dsa, the resource name as TableName,
        /// and its api name, href, parent href and key column under OTHER: names from MFh. The
        /// description follows, TableType is fixed to "TABLE", and Bg comes after the last value.
        /// </summary>
        private void AddTableRow (MFh.oq resource) {
            dsb.BN().Dq(false);
            dsb.BN().DO(null);
            dsb.Mj("BaseCatalogName", dsa.kc());
            dsb.Mj("BaseSchemaName", dsa.kT());
            dsb.Mj("TableName", resource.a);
            dsb.Mj("OTHER:" + MFh.X, resource.H);
            dsb.Mj("OTHER:" + MFh.dry, resource.y);
            dsb.Mj("OTHER:" + MFh.H, resource.M);
            dsb.Mj("OTHER:" + MFh.E, resource.b);
            dsb.Mj("Description", resource.e);
            dsb.Mj("TableType", "TABLE");
            dsb.Bg();
        }
        /// <summary>
        /// Example with host H, apiPath "crmRestApi" and tableName "accounts": schema creation
        /// without current gives H/crmRestApi/resources/latest/accounts/describe?include=all. With
        /// current, the parent href (when hasParent) or the href is appended to H instead. Outside
        /// schema creation the result is H/crmRestApi/resources/latest/describe?include=all.
        /// </summary>
        private string BuildDescribeUrl() {
            string url = dsc.Dv("HOSTURL");
            if (creatingSchema) {
                if (current != null) {
                    url += hasParent ? current.M : current.y;
                }
                else {
                    url = url + "/"  + apiPath + "/resources/latest/"  + tableName;
                }
            }
            else {
                url = url + "/" + apiPath + "/resources/latest";
            }
            string result = url + "/describe?include=all";
            return result;
        }
        /// <summary>
        /// With a parent, the path follows the resource's href: the text from just past "latest/"
        /// (IndexOf plus 7, the length of that literal) goes through the regex for "/{...}"
        /// segments and the "child" to "children" step, then is appended to "/json/Resources/".
        /// Without a parent, "*" matches every element under "/json/Resources/".
        /// </summary>
        private string BuildRepeatElementXpath() {
            string xpath = "/json/Resources/";
            if (hasParent) {
                string path = current.y;
                // If the href lacks "latest/", IndexOf returns -1 and the start position becomes
                // 6.
                path = MMb.f(path, path.IndexOf("latest/") + 7);
                path = Kv.wO(path, "\\/\\{[a-zA-z0-9)]+\\}", "");
                path = Kv.wQ(path, "child", "children");
                xpath = xpath + path + "/";
                return xpath;
            }
            return xpath + "*";
        }
        /// <summary>
        /// During schema creation the chosen resource keeps its own href; otherwise the href is
        /// built from apiPath and the element name, e.g. "/crmRestApi/resources/latest/accounts".
        /// </summary>
        private string BuildHref(string name) {
            if (creatingSchema && current != null && !Kv.Qy(current.y)) {
                return current.y;
            }
            return "/" + apiPath + "/resources/latest/"  + name;
        }
        /// <summary>
        /// Always returns the empty string.
        /// </summary>
        public string qT() {
            string c = "";
            return c;
        }
        /// <summary>
        /// Checks collection_finders_name against "PrimaryKey", then collection_finders_1_name,
        /// _2_name and so on until Kv.Qy is true for a name field. It returns the matching finder's
        /// attributes name, or null. If only collection_finders_2_name matches, the result is the
        /// value of collection_finders_2_attributes_name.
        /// </summary>
        private string FindPrimaryKeyColumn(MdC row) {
            string key = "collection_finders_name";
            if (Kv.sy(row.Dv(key), "PrimaryKey")) {
                return row.Dv("collection_finders_attributes_name");
            }
            // The condition index > 0 only fails after integer overflow; the loop normally ends
            // through the break or a return.
            for (int index = 1; index > 0; index++) {
                key = "collection_finders_"  + index  + "_name";
                if (Kv.Qy(row.Dv(key))) {
                    break;
                }
                if (Kv.sy(row.Dv(key), "PrimaryKey")) {
                    return row.Dv("collection_finders_"  + index  + "_attributes_name");
                }
            }
            return null;
        }
        /// <summary>
        /// Emits one table row per resource in the map, so it must follow l and any qi calls.
        /// </summary>
        protected internal void E() {
            MMU keys = resources.o();
            while (keys.iw()) {
                AddTableRow(resources.V((string)keys.iv()));
            }
        }
        /// <summary>
        /// Key column of the resource chosen in RequestDescribe; when set it replaces
        /// FindPrimaryKeyColumn in qi.
        /// </summary>
        internal string J = null;
        private bool creatingSchema = false;
        private bool hasParent = false;
        private bool discoverResources = false;
        private string apiPath = "";
        private string tableName = null;
        /// <summary>
        /// Resources by name; keys written by l are lower case, keys written by qi are as given.
        /// </summary>
        private qnA<string, MFh.oq> resources = new qnA<string, MFh.oq> ();
        /// <summary>
        /// Resource the run is focused on, set by RequestDescribe or qi; null until then.
        /// </summary>
        private MFh.oq current = null;
    }
    /// <summary>
    /// Per-statement state: x and u must be called before H, W or AppendFields, which dereference
    /// table and tableInfo. dsw collects values that fill the resource path, dsx values for an
    /// insert or update body, and dte the conditions it rejected.
    /// </summary>
    internal class MFp {
        private string apiName;
        private string parentHref;
        private string keyColumn;
        public void x (ib value) {
            table = value;
        }
        /// <summary>
        /// apiName is turned from null into ""; GetReference returns it for columns without an
        /// other:reference value.
        /// </summary>
        public void u (qdv value) {
            tableInfo = value;
            apiName = value.Li(MFh.X);
            parentHref = value.Li(MFh.H);
            if (apiName == null) {
                apiName = "";
            }
        }
        /// <summary>
        /// With checkColumn set, the filter is dropped unless the table passes the "creationdate"
        /// check and tableInfo.n() differs from "employeeresourceattachments". BuildSelectQuery
        /// later parses a kept filter as a WHERE clause.
        /// </summary>
        public void f (string filter,bool checkColumn) {
            if (checkColumn && !(table.J("creationdate","") && !Kv.sy(tableInfo.n(),"employeeresourceattachments"))) {
                extraFilter = "";
            }
            else {
                extraFilter = filter;
            }
        }
        public Ubq<MFp.oM> f () {
            return dsw;
        }
        /// <summary>
        /// A single-item request, set in d when the own key column is compared with Equal, reads
        /// the object at /json instead of the items array.
        /// </summary>
        public string K () {
            if (singleItem) {
                return "/json";
            }
            return "/json/items";
        }
        public string J () {
            return path;
        }
        public string Y () {
            return this.queryString;
        }
        public Ubq<MFp.oM> n () {
            return dsx;
        }
        public bool G () {
            return singleItem;
        }
        /// <summary>
        /// Distinct non-empty references from the third slot of each fieldMap entry, in first-seen
        /// order; the inner scan makes it quadratic in the number of fields.
        /// </summary>
        public Mqi<string> Q () {
            Mqi<string> result = new Mqi<string> ();
            for (int index = 0; index < fieldMap.J(); index++) {
                string reference = fieldMap.p(index) [2];
                if (reference.Equals("")) {continue;}
                bool found = false;
                for (int j = 0; j < result.J(); j++) {
                    if (result.p(j).Equals(reference)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    result.Add((object)reference);
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the fieldMap list itself; entries are {column name, column path, reference} as
        /// written by AppendFields.
        /// </summary>
        public Mqi<string []> d () {
            Mqi<string []> result = fieldMap;
            return result;
        }
        /// <summary>
        /// Update and Delete run the WHERE clause through d with discarded maps, only to fill dsw,
        /// set singleItem and record rejections. For Update this happens before Y, so SET values
        /// for path columns already in dsw go to dsx. path is recomputed last for every kind, after
        /// any IsPathResolved call has overwritten it.
        /// </summary>
        public void H (UjT statement,UXb kind) {
            if (kind == UXb.Select) {
                this.queryString = BuildSelectQuery((UTF)statement);
            }
            else if (kind == UXb.Insert) {
                dsx = Y (statement.aB());
            }
            else if (kind == UXb.Update) {
                this.d((UFy)statement.ai(),new MMo(),new MMo());
                dsx = Y (statement.aB());
            }
            else if (kind == UXb.Delete) {
                this.d((UFy)statement.ai(),new MMo(),new MMo());
            }
            path = this.W();
        }
        /// <summary>
        /// Values for which Kv.Qy(literal) is true are skipped, and type-5 values are reformatted
        /// with MFh.j. Columns flagged MFh.R whose value is not yet in dsw join dsw as path values;
        /// all other values are returned for the body.
        /// </summary>
        public Ubq<MFp.oM> Y (UFq<UFG> values) {
            Ubq<MFp.oM> others = new Ubq<MFp.oM> ();
            foreach (UFG value in values) {
                ZZ literal = new ZZ();
                Xi.t((UXr)value.jF(), (Zi)literal);
                if (!Kv.Qy(literal.m)) {
                    MFp.oM item = new MFp.oM();
                    item.d = table.W(value.H());
                    if (item.d.I() == 5) {
                        dateParser = Gv.t(literal.m,false,true);
                        literal.m = dateParser.vj(MFh.j);
                    }
                    item.dtf = literal.m;
                    if (Kv.sU(item.d.Li(MFh.R),false) && !IsInPath(item.d)) {
                        dsw.Add(item);
                    }
                    else {
                        others.Add(item);
                    }
                }
            }
            return others;
        }
        /// <summary>
        /// The WHERE clause goes through d. Without one and without an extra filter, the first
        /// type-6 column flagged MFh.K gets a default lower bound of 1970-01-01T00:00:00.000. An
        /// extra filter is parsed as "Select * From tmp where ..." into the same maps. Filter
        /// entries A and B give "q=A;B&amp;onlyData=true", no filters give "onlyData=true", and
        /// orderBy, fields and finder parts follow in that order.
        /// </summary>
        private string BuildSelectQuery (UTF statement) {
            MMs builder = new MMs();
            MMo filters = new MMo();
            MMo finderParams = new MMo();
            if (statement.ai() != null) {
                this.d((UFy)statement.ai(),filters,finderParams);
            }
            else if (Kv.Qy(extraFilter)) {
                UZj [] columns = table.d();
                for (int index = 0; index < columns.Length; index++) {
                    UZj column = columns[index];
                    if (column.I() == 6 && Kv.sU(column.Li(MFh.K),false)) {
                        string name = GetColumnPath (column);
                        filters.m(name,Kv.Qz(name + ">1970-01-01T00:00:00.000"));
                        break;
                    }
                }
            }
            if (!Kv.Qy(extraFilter)) {
                UTF parsed = (UTF)UTK.o("Select * From tmp where " + extraFilter).J();
                this.d((UFy)parsed.ai(),filters,finderParams);
            }
            MMU keys = filters.d();
            while (keys.iw()) {
                builder.DX(builder.Y() == 0 ? (string)( "q=" +  filters.o(keys.iv()) ) : ( ";" +  filters.o(keys.iv()) ));
            }
            builder.DX(builder.Y() == 0 ? "onlyData=true" : "&onlyData=true");
            // Runs after d, so seenFilters already holds the columns used as path values.
            orderBy = this.BuildOrderBy((UTb)statement);
            if (!Kv.Qy(orderBy)) {
                builder.DX( "&orderBy=" + orderBy);
            }
            AppendFields((UjT)statement,builder);
            p(finderParams,builder);
            string result = builder.ToString();
            return result;
        }
        /// <summary>
        /// A * takes every column; named columns are added when Gk() is false, and all Gk() columns
        /// are added afterwards unless * was used, so each is requested once whether named or not.
        /// Columns kept by FilterPathColumns are grouped by reference and each is recorded in
        /// fieldMap.
        /// </summary>
        private void AppendFields (UjT statement,MMs builder) {
            MMo groups = new MMo();
            Ubq<UZj> selected = new Ubq<UZj> ();
            UZj [] columns = table.d();
            bool selectAll = false;
            foreach (UFG item in statement.aB()) {
                if (item is UXe) {
                    selectAll = true;
                    foreach (UZj column in columns) {
                        selected.Add(column);
                    }
                    break;
                }
                else if (item is Usy) {
                    UZj column = table.W(item.H());
                    if (!column.Gk()) {
                        selected.Add(column);
                    }
                }
            }
            if (!selectAll) {
                foreach (UZj column in columns) {
                    if (column.Gk()) {
                        selected.Add(column);
                    }
                }
            }
            // Each group keeps a comma-joined list of column paths, e.g. "Name,Status" for the
            // root group.
            foreach (UZj column in FilterPathColumns (selected)) {
                string reference = GetReference(column);
                MMs fields = (MMs)groups.o(reference);
                if (fields == null) {
                    fields = new MMs();
                    fields.DX(GetColumnPath(column));
                }
                else {
                    fields.DX( "," +  GetColumnPath(column));
                }
                groups.m(reference,fields);
                fieldMap.Add((object)new string [] {column.H(),GetColumnPath(column),reference});
            }
            // A select * with useFields turned off asks for the api name as an expand instead of
            // listing fields; with an empty api name nothing is appended.
            if (selectAll && !useFields) {
                builder.DX(Kv.Qy(tableInfo.Li(MFh.X)) ? "" : (string)( "&expand=" +  tableInfo.Li(MFh.X) ));
            }
            else {
                // Every group, the first included, is preceded by ";". Root or empty references
                // add their fields only when IsPathResolved is false for them; other references
                // add "reference:" unless PathCoversKeys holds.
                builder.DX("&fields=");
                MMU keys = groups.d();
                while (keys.iw()) {
                    string reference = (string)keys.iv();
                    MMs fields = (MMs)groups.o(reference);
                    if (Kv.Qy(reference) || reference.Equals("root")) {
                        if (!IsPathResolved(fields.ToString())) {
                            builder.DX(";").DX(fields);
                        }
                    }
                    else {
                        builder.DX(";");
                        if (!PathCoversKeys()) {
                            builder.DX(reference).DX(":");
                        }
                        builder.DX(fields);
                    }
                }
            }
        }
        /// <summary>
        /// Drops pseudo columns, and path-flagged columns whose value already sits in dsw, since
        /// that value is carried in the URL.
        /// </summary>
        private Ubq<UZj> FilterPathColumns (Ubq<UZj> columns) {
            Ubq<UZj> result = new Ubq<UZj> ();
            foreach (UZj column in columns) {
                if (Kv.sU(column.Li("IsPseudoColumn"),false)) {
                    continue;
                }
                if (Kv.sU(column.Li(MFh.R),false)) {
                    bool inPath = false;
                    foreach (MFp.oM item in dsw) {
                        if (item.d.H().Equals(column.H())) {
                            inPath = true;
                            break;
                        }
                    }
                    if (inPath) {continue;}
                }
                result.Add(column);
            }
            return result;
        }
        /// <summary>
        /// Produces "name:asc,other:desc" from the ORDER BY list using names resolved by table.W; a
        /// GX thrown for an unknown column skips that sort. With no sorts, an ascending sort on
        /// GetDefaultSortColumn is added unless seenFilters holds that name, as it does for
        /// path-value columns.
        /// </summary>
        private string BuildOrderBy (UTb statement) {
            string result = "";
            UFq<UTy> sorts = statement.jM();
            if (sorts.o() == 0) {
                string name = GetDefaultSortColumn();
                if (!seenFilters.ContainsKey((object)name)) {
                    sorts.Add(new UTy(new Usy(name),UjF.Ascending,false,false));
                }
            }
            foreach (UTy sort in sorts) {
                if (sort.J() is Usy) {
                    Usy expression = (Usy)sort.J();
                    UZj column = null;
                    try {
                        column = table.W(expression.H());
                    }
                    catch (GX) {}
                    if (column != null) {
                        string columnName =  column.H();
                        string direction = sort.d() == UjF.Ascending ? "asc" : "desc";
                        result +=  result.Length == 0 ? (string)( columnName +  ":" +  direction ) : (string)( "," +  columnName +  ":" +  direction );
                    }
                }
            }
            string value = result;
            return value;
        }
        /// <summary>
        /// Order of preference: the first root-reference column whose name is not "LastUpdateDate"
        /// by Kv.wp, then the first column from C, then table.n(0).
        /// </summary>
        private string GetDefaultSortColumn () {
            foreach (UZj column in table.d()) {
                if (Kv.sy(column.Li("other:reference"),"root") && !Kv.wp(column.H(),"LastUpdateDate",true)) {
                    return column.H();
                }
            }
            foreach (UZj column in this.C()) {
                return column.H();
            }
            return table.n(0);
        }
        /// <summary>
        /// Returns false and adds to dte for anything that cannot be pushed down. AND evaluates
        /// both sides without short-circuit, so every rejected part is recorded; other logical
        /// operators are rejected. A comparison needs a supported operator, both sides supported by
        /// Xi.d, a literal for which Kv.Qy is false and a column flagged MFh.b.
        /// </summary>
        public bool d (UFy condition,MMo filters,MMo finderParams) {
            if (condition is UFb) {
                UFb logical = (UFb)condition;
                Uss logicalOperator = logical.E();
                if (logicalOperator == Uss.And) {
                    bool left = this.d(logical.I(),filters,finderParams);
                    bool right = this.d(logical.H(),filters,finderParams);
                    return left && right;
                }
            }
            else if (condition is UFj) {
                UFj comparison = (UFj)condition;
                UpC comparisonOperator = comparison.f();
                if (!IsSupportedOperator(comparisonOperator)) {
                    return false;
                }
                ZZ column = new ZZ();
                ZZ literal = new ZZ();
                Xi.d(comparison,(Zi)column,(Zi)literal,table,comparisonOperator,(string)null);
                if (column.Mk() == Xi.Tl.Unsupported || literal.Mk() == Xi.Tl.Unsupported) {
                    dte.Add(new Mbn(condition,qdh.Unsupported));
                    return false;
                }
                if (!Kv.Qy(literal.m)) {
                    if (column.S != null && Kv.sU(column.S.Li(MFh.b),true)) {
                        // singleItem only ever turns on: an Equal comparison on a Gk() column
                        // matching the MFh.E key of tableInfo sets it, and later conditions cannot
                        // clear it.
                        if (!singleItem) {
                            singleItem = comparisonOperator == UpC.Equal && column.S.Gk()
                                && Kv.sy(column.S.H(),tableInfo.Li(MFh.E));
                        }
                        // Path-flagged columns become URL segments, so only one Equal per column
                        // is accepted; a repeat or any other operator is rejected.
                        if (Kv.sU(column.S.Li(MFh.R),false)) {
                            if (WasSeen(column.S.H()) || comparisonOperator != UpC.Equal) {
                                dte.Add(new Mbn(condition,qdh.Unsupported));
                                return false;
                            }
                            MFp.oM item = new MFp.oM();
                            item.dtf = literal.m;
                            item.d = column.S;
                            dsw.Add(item);
                        }
                        else {
                            // Columns on a child reference can only be sent as finder binding
                            // parameters; a non-empty reference without other:bindingParameter is
                            // rejected.
                            string reference = GetReference(column.S);
                            bool binding = Kv.sU(column.MO().Li("other:bindingParameter"),false);
                            if (!reference.Equals("") && !binding) {
                                dte.Add(new Mbn(condition,qdh.Unsupported));
                                return false;
                            }
                            string name = GetColumnPath(column.S);
                            string operatorText = GetOperatorText(comparisonOperator);
                            string value = literal.m;
                            int dataType = column.S.I();
                            // Types 6 and 5 are reformatted with MFh.j before use.
                            if (dataType == 6 || dataType == 5) {
                                dateParser = Gv.t(value,false,true);
                                value = dateParser.vj(MFh.j);
                            }
                            // Keyed by column path plus operator, so A > 1 and A < 5 are both
                            // accepted, but a second A > comparison is rejected.
                            if (WasSeen(name + comparisonOperator)) {
                                dte.Add(new Mbn(condition,qdh.Unsupported));
                                return false;
                            }
                            if (binding) {
                                finderParams.m(name,value);
                                return true;
                            }
                            // When filters.m hands back an earlier entry for this path, that entry
                            // is extended with " and " plus the new operator and value and stored
                            // again, so two bounds on one column share one filter.
                            string previous = (string)filters.m(name,Kv.Qz(name + operatorText + value));
                            if (previous != null) {
                                previous += Kv.Qz(" and " + operatorText + value);
                                filters.m(name,previous);
                            }
                        }
                        return true;
                    }
                }
            }
            dte.Add(new Mbn(condition,qdh.Unsupported));
            return false;
        }
        private bool IsInPath (UZj column) {
            foreach (MFp.oM existing in dsw) {
                if (existing.d.H().Equals(column.H())) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Tests and records in one call: the first call for a key returns false and stores it,
        /// every later call returns true.
        /// </summary>
        private bool WasSeen (string key) {
            if (seenFilters.ContainsKey((object)key)) {
                return true;
            }
            seenFilters.u(key,0);
            return false;
        }
        /// <summary>
        /// A Gk() value for the own MFh.E key column is appended as a segment; any other value
        /// replaces its "{name}" placeholder. Template "/r/accounts/{AccountId}/child/contacts"
        /// with AccountId=5 and own key ContactId=7 gives "/r/accounts/5/child/contacts/7". If
        /// braces remain, Xi.Fp is called when singleItem is set or the parent href passes Kv.Qy,
        /// and path falls back to the parent href.
        /// </summary>
        public string W () {
            path = tableInfo.Li(MFh.dry);
            foreach (MFp.oM item in dsw) {
                if (item.d.Gk() && Kv.sy(item.d.H(),tableInfo.Li(MFh.E))) {
                    path = path +  "/"  + item.dtf;
                }
                else {
                    path = path.Replace("{"  + item.d.H() +  "}",item.dtf);
                }
            }
            if (path.IndexOf("{") != -1 && path.IndexOf("}") != -1) {
                if (singleItem || Kv.Qy(tableInfo.Li(MFh.H))) {
                    string[] args = new string [1];
                    args[0] = path;
                    Xi.Fp(args);
                }
                path = tableInfo.Li(MFh.H);
            }
            string result = path;
            return result;
        }
        /// <summary>
        /// Also overwrites path with the raw href template, which is why H recomputes path through
        /// W afterwards. allInPath needs at least one dsw value other than the own-key value, and
        /// every such value must have a "{name}" placeholder in the template. With a column name, a
        /// dsw entry tested against that name must also exist.
        /// </summary>
        private bool IsPathResolved (string columnName) {
            path = tableInfo.Li(MFh.dry);
            bool matched = false;
            bool allInPath = false;
            bool first = true;
            foreach (MFp.oM item in dsw) {
                matched = matched || Kv.sy(item.d.H(),columnName);
                if (!(item.d.Gk() && Kv.sy(item.d.H(),tableInfo.Li(MFh.E)))) {
                    allInPath = first ? path.Contains("{"  + item.d.H() +  "}") : allInPath && path.Contains("{"  + item.d.H() +  "}");
                    first = false;
                }
            }
            bool result = Kv.Qy(columnName) ? allInPath : (!matched ? false : allInPath);
            return result;
        }
        /// <summary>
        /// Passing "" makes the result depend on allInPath alone.
        /// </summary>
        private bool PathCoversKeys () {
            return IsPathResolved("");
        }
        private bool IsSupportedOperator (UpC comparisonOperator) {
            switch (comparisonOperator) {
            case UpC.Equal:
            case UpC.GreaterThanOrEqual:
            case UpC.GreaterThan:
            case UpC.LessThanOrEqual:
            case UpC.LessThan:
            case UpC.NotEqual:
            case UpC.Like:
                return true;
            }
            return false;
        }
        /// <summary>
        /// Prefers the MFh.D path stored on the column, falling back to its name.
        /// </summary>
        private string GetColumnPath (UZj column) {
            string columnPath = column.Li(MFh.D);
            if (!Kv.Qy(columnPath)) {
                return columnPath;
            }
            return column.H();
        }
        /// <summary>
        /// "root" maps to "", the reference that d accepts for plain filters and that AppendFields
        /// writes without a "reference:" prefix.
        /// </summary>
        private string GetReference (UZj column) {
            string reference = column.Li("other:reference");
            if (reference == null) {
                return apiName;
            }
            if (reference.Equals("root")) {
                return "";
            }
            return reference;
        }
        /// <summary>
        /// LIKE is padded with spaces because d joins path, operator and value with no separator;
        /// null only arises for operators that IsSupportedOperator already rejects.
        /// </summary>
        private string GetOperatorText (UpC comparisonOperator) {
            if (UpC.Equal == comparisonOperator) {
                return "=";
            }
            if (UpC.GreaterThanOrEqual == comparisonOperator) {
                return ">=";
            }
            if (UpC.GreaterThan == comparisonOperator) {
                return ">";
            }
            if (UpC.LessThanOrEqual == comparisonOperator) {
                return "<=";
            }
            if (UpC.LessThan == comparisonOperator) {
                return "<";
            }
            if (UpC.NotEqual == comparisonOperator) {
                return "!=";
            }
            if (UpC.Like == comparisonOperator) {
                return " LIKE ";
            }
            return null;
        }
        /// <summary>
        /// Recomputes path through W, then returns element 1 of Kv.BF on "/latest" as the relative
        /// part and element 0 plus "/latest" as the base.
        /// </summary>
        public string[] x () {
            this.W();
            string[] parts = Kv.BF(path,"/latest");
            string relative = parts [1];
            string baseUrl = parts [0] + "/latest";
            string[] result = new string [] {relative, baseUrl};
            return result;
        }
        /// <summary>
        /// When false, a select * sends an expand for the api name instead of a fields list.
        /// </summary>
        public void eY (bool value) {
            useFields = value;
        }
        /// <summary>
        /// Columns for which Gk() is true, in table order.
        /// </summary>
        protected internal UZj [] C () {
            Mqi<UZj> keys = new Mqi<UZj> ();
            foreach (UZj column in table.d()) {
                if (column.Gk()) {
                    keys.Add((object)column);
                }
            }
            UZj [] result = new UZj [keys.J()];
            for (int index = 0; index < keys.J(); index++) {
                result [index] = keys.p(index);
            }
            return result;
        }
        /// <summary>
        /// Recomputed while keyColumn passes the Kv.Qy check; the loop has no break, so the last
        /// Gk() root-reference column wins.
        /// </summary>
        public string Kf () {
            if (Kv.Qy(this.keyColumn)) {
                foreach (UZj column in table.d()) {
                    if (column.Gk() && Kv.sy(column.Li("other:reference"),"root")) {
                        this.keyColumn = column.H();
                    }
                }
            }
            return this.keyColumn;
        }
        /// <summary>
        /// A "Finder" entry names the finder and is removed so it is not repeated as a parameter.
        /// Otherwise the default of a "Finder" column is used; with neither, the parameters are
        /// dropped. Finder F with a=1 and b=2 gives "&amp;finder=F;a=1;b=2".
        /// </summary>
        public void p (MMo parameters,MMs builder) {
            if (parameters.W() == 0) {
                return;
            }
            string finder;
            if (parameters.ContainsKey((object)"Finder")) {
                finder = parameters.o("Finder").ToString();
                parameters.Remove("Finder");
            }
            else if (table.J("Finder","Finder") && !Kv.Qy(table.b(table.n("Finder")).Li("other:default"))) {
                finder = table.b(table.n("Finder")).Li("other:default");
            }
            else {
                return;
            }
            builder.DX( "&finder="  + finder);
            MMU keys = parameters.d();
            while (keys.iw()) {
                string name = keys.iv().ToString();
                builder.DX( ";"  + name +  "="  + parameters.o(name));
            }
        }
        /// <summary>
        /// Returns the dte list itself, so callers see later additions.
        /// </summary>
        public Ubq<Mbn> KK () {
            Ubq<Mbn> result = dte;
            return result;
        }
        public string KJ () {
            string result = parentHref;
            return result;
        }
        private Gv dateParser = new Gv();
        private string orderBy = "";
        private ib table = null;
        private string queryString = "";
        /// <summary>
        /// Values placed in the URL path, filled by d and Y and read by W and IsPathResolved.
        /// </summary>
        public Ubq<MFp.oM> dsw = new Ubq<MFp.oM> ();
        /// <summary>
        /// Non-path values from an insert or update, set by H.
        /// </summary>
        public Ubq<MFp.oM> dsx = new Ubq<MFp.oM> ();
        private qdv tableInfo = null;
        private string path = "";
        private bool singleItem = false;
        private Mqi<string []> fieldMap = new Mqi<string []> ();
        private string extraFilter = "";
        /// <summary>
        /// Holds column names used as path values and column path plus operator for filters.
        /// </summary>
        private qnA<string, int> seenFilters = new qnA<string, int> ();
        private bool useFields = true;
        /// <summary>
        /// Conditions rejected by d, each with its kind.
        /// </summary>
        protected internal Ubq<Mbn> dte = new Ubq<Mbn> ();
        /// <summary>
        /// A column paired with its literal value text.
        /// </summary>
        public sealed class oM {
            public UZj d = null;
            public string dtf = "";
        }
    }
    /// <summary>
    /// Decides through one MFp per command which conditions and sorts can be sent in the request.
    /// </summary>
    internal class MFj :UWh {
        private ib table;
        private qdv tableInfo;
        private MFp builder;
        private UTb statement;
        /// <summary>
        /// Lookup failures are swallowed, leaving table or tableInfo null; u runs only for a
        /// non-null tableInfo, so otherwise apiName and parentHref stay null.
        /// </summary>
        protected internal override UWK Mg (UTb command) {
            statement = command;
            try {
                this.table = Xi.m(bwj,command.n());
                tableInfo = Xi.G(bwj,(string)null,(string)null,command.n(),true,true);
            }
            catch (System.Exception) {}
            builder = new MFp ();
            builder.x(this.table);
            if (tableInfo != null) {
                builder.u(tableInfo);
            }
            return base.Mg (command);
        }
        /// <summary>
        /// Tests one condition with throwaway maps; an exception counts as unhandled. On failure G
        /// reports every unsupported entry in dte, including entries recorded by earlier calls.
        /// </summary>
        protected internal override bool Ma (UFy condition) {
            bool handled = false;
            try {
                handled = builder.d(condition,new MMo(),new MMo());
            }
            catch (System.Exception) {}
            if (!handled) {
                G(qdh.Unsupported);
            }
            return handled;
        }
        /// <summary>
        /// Without a parent href every plain column sort is accepted. With one, only a sort on the
        /// key column from Kf is accepted, or any sort when Xi.Fd finds that key in the WHERE
        /// clause.
        /// </summary>
        protected internal override bool Mj (UTy sort) {
            if (!(sort.J() is Usy) || sort.J() is UXe) {
                return false;
            }
            if (!Kv.Qy(builder.KJ())) {
                string key = builder.Kf();
                if (Kv.sy(sort.W(),key)) {
                    return true;
                }
                else if (statement.ai() != null && !Kv.Qy(Xi.Fd((UFy)statement.ai(),key))) {
                    return true;
                }
            }
            else {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Passes each dte entry of the given kind to l, first replacing a UFF expression with the
        /// result of its b().
        /// </summary>
        protected internal void G (qdh kind) {
            foreach (Mbn entry in builder.KK()) {
                if (entry.k == kind) {
                    if (entry.H is UFF) {
                        entry.H = ((UFF)entry.H).b();
                    }
                    this.l(entry.H,kind);
                }
            }
        }
    }
}
