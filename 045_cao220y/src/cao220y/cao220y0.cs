/*
 * Builds the request for running a stored procedure when the UseDynamicStoredProcedures setting is
 * on. F reads the parsed query from the context and loads the procedure and parameter metadata
 * into t and Y. E then collects parameter values and sorts them into binding keys and named
 * groups. It assembles a URL from a table href or base URL, the procedure name, and either URL
 * parameters for GET or an XML or JSON body otherwise. E finally records url, httpmethod, postdata
 * and response-shape settings in q and passes q to context.sI with a new CxB.
 */
namespace cao220y
{
    internal class CuC : CuD, tGa
    {
        /// <summary>
        /// Selects the parameter syntax: true gives parenthesised, comma-separated forms such as
        /// Proc(a=1,b=2) and Orders(5); false gives query-string form using ? and &amp;.
        /// </summary>
        protected internal bool v = true;
        protected internal DiB R = null;
        /// <summary>
        /// Hides the inherited d, which this class reaches as base.d; this one holds R.RM() and,
        /// when set, supplies the parameter values.
        /// </summary>
        protected internal Dkx d = null;
        /// <summary>
        /// F accepts the metadata only when t holds exactly one entry and Y is non-null; E treats
        /// t[0] as the procedure.
        /// </summary>
        protected internal DWv[] t = null;
        protected internal Dju Y = null;
        /// <summary>
        /// I, ffc and x are the three identifiers passed to base.d.VX and base.d.L. F fills them
        /// from the parsed query for Exec statements and from base.d and R for Call statements.
        /// </summary>
        protected internal string I = null;
        protected internal string ffc = null;
        protected internal string x = null;

        public string bz() { var result = ""; return result; }

        /// <summary>
        /// F runs before E, so E normally finds R, t and Y already set.
        /// </summary>
        public void bG(sns context) { this.k(context); this.F(context); this.E(context); }

        public void E(sns context)
        {
            base.d.v("insert,update,delete", "ExecProcedure");
            var useDynamic = base.d.jw("UseDynamicStoredProcedures", false);
            // With the setting absent or false, nothing is written to q and context.sI is not
            // called.
            if (!(useDynamic)) { return; }
            // Metadata is reloaded only when all three of R, t and Y are null.
            if (!(R != null || t != null || Y != null)) { this.F(context); }
            if (!(this.R.M())) { return; }
            // Stays true only while the URL base comes from fek or the url setting. Any table href
            // clears it, and the procedure name is then prefixed with its schema namespace, giving
            // NS.Proc instead of Proc.
            var unqualified = true;
            var procedure = t[0];
            // Holds the first-bound parameters whose values may form the key predicate.
            var boundParams = new Dji<Dav>();
            // Holds the non-first-bound parameters keyed by other:odataparamname.
            var groups = new sxa<string, Cup>();
            if (t != null && t.Length == 1 && Y != null)
            {
                var httpMethod = procedure.cl("");
                string keyTable = null;
                var associatedTable = procedure.cl("other:associatedtable");
                string keyParamName = null;
                DaO<Dav> parameters = null;
                // Values come from the parsed query when there is one. Otherwise each name in Y is
                // looked up in the context, and each value for which tEv.Un is false becomes a
                // String parameter.
                if (d != null) { parameters = d.Kz(); }
                else
                {
                    parameters = new DaO<Dav>();
                    for (int i = 0; i < Y.W(); i++)
                    {
                        var name = Y.D(i);
                        if (!tEv.Un(context.UV(name))) { var param = new Dka(name, new DBv(DBy.String, context.UV(name))); parameters.Add(param); }
                    }
                }
                string boundTable = null;
                Dji<string> tableOptions = null;
                // The first pass runs only when the procedure has no associated table. A
                // first-bound parameter with no associatedtable of its own, B() equal to 1, a name
                // ending in _table and a non-null yp() takes the table name from its supplied
                // value and its allowed options from other:values. The pass stops at the first
                // parameter that leaves boundTable non-empty.
                if (tEv.Un(associatedTable))
                {
                    using (var items = parameters.S())
                    {
                        while (items.MoveNext())
                        {
                            var paramName = items.Current.k();
                            if ((paramName.StartsWith("@"))) { paramName = Clm.F(paramName, 1); }
                            var paramInfo = Y.A(paramName);
                            if ((paramInfo != null))
                            {
                                var firstBound = tEv.Au(paramInfo.cl("other:isfirstbound"), false);
                                boundTable = paramInfo.cl("other:associatedtable");
                                if ((firstBound && boundTable == null && paramInfo.B() == 1 && paramInfo.k().EndsWith("_table") && items.Current.yp() != null)) { boundTable = items.Current.yp().yd().E((string)null); tableOptions = tEv.tF(tEv.cG(paramInfo.cl("other:values"), true)); }
                                if (!tEv.Un(boundTable)) { break; };
                            }
                        }
                    }
                }

                // The second pass classifies every parameter. First-bound flags are read only when
                // tEv.Un holds for associatedTable; otherwise each parameter with metadata falls
                // through to the grouping branch.
                using (var items = parameters.S())
                {
                    while (items.MoveNext())
                    {
                        var paramName = items.Current.k();
                        if ((paramName.StartsWith("@"))) { paramName = Clm.F(paramName, 1); }
                        var paramInfo = Y.A(paramName);
                        var isFirstBound = false;
                        var isCollectionParam = false;
                        if ((paramInfo != null && tEv.Un(associatedTable)))
                        {
                            isCollectionParam = paramInfo.cl("other:odataparamtype").StartsWith("Collection(");
                            isFirstBound = tEv.Au(paramInfo.cl("other:isfirstbound"), false);
                        }
                        // The chosen table must be one of the options. A miss in Contains is
                        // retried per option with tEv.Ay, and if none matches, the error lists the
                        // options passed over, joined by commas, such as A,B.
                        if (isFirstBound && tableOptions != null && !(tEv.Un(boundTable)) && !tableOptions.Contains(boundTable))
                        {
                            var found = false;
                            var available = new Clx();
                            using (var options = tableOptions.v())
                            {
                                while (options.MoveNext())
                                {
                                    var option = options.Current;
                                    if (tEv.Ay(option, boundTable)) { found = true; break; }
                                    available.mp(available.k() > 0 ? "," : "").mp(option);
                                }
                            }
                            if (!found) { throw new tmi("500", "Table option [ " + boundTable + " ] specified for " + paramInfo.k() + " not available. Please pick from the available options of [ " + available.ToString() + " ]"); }
                            boundParams.Add(items.Current);
                        }
                        else if ((isFirstBound && !(tEv.Un(boundTable)) && !(paramName.EndsWith("_table")))) { boundParams.Add(items.Current); }
                        // The first non-collection first-bound parameter sets the key table, and
                        // the first collection one sets associatedTable. A later one naming a
                        // different table is accepted only when it shares the recorded
                        // odataparamname and ends in _table, and it then replaces the key table.
                        // Otherwise the request fails as mixing two tables' keys.
                        if (isFirstBound && !(tEv.Un(boundTable)) && keyTable == null && !isCollectionParam) { keyTable = boundTable; keyParamName = paramInfo.cl("other:odataparamname"); }
                        else if (isFirstBound && !(tEv.Un(boundTable)) && associatedTable == null && isCollectionParam) { associatedTable = boundTable; keyParamName = paramInfo.cl("other:odataparamname"); }
                        else if (isFirstBound && !(tEv.Un(boundTable)) && !keyTable.Equals(boundTable))
                        {
                            if ((paramInfo.cl("other:odataparamname").Equals(keyParamName) && paramName.EndsWith("_table"))) { keyTable = boundTable; }
                            else { throw new tmi("500", "Unable to honor the request. Keys from tables [" + keyTable + "] and [" + boundTable + "] were referenced, but only one may be used at a time."); }
                        }
                        else if (!(isFirstBound))
                        {
                            // Parameters sharing an odataparamname land in one Cup, so two
                            // parameters both named Order form one group; the group's table comes
                            // from the first member's associatedtable.
                            var groupName = paramInfo.cl("other:odataparamname");
                            Cup group = null;
                            if (groups.ContainsKey(groupName)) { group = groups.v(groupName); }
                            else { group = new Cup(); group.p = paramInfo.cl("other:associatedtable"); group.t = groupName; groups.W(group.t, group); }
                            group.y.W(items.Current, paramInfo);
                        };
                    }
                }

                Clx url = new Clx(); string postData = null;
                // The URL base, in order of preference, is the associated table's href, the key
                // table's href with a key predicate, or fek and then the url setting.
                if (!(tEv.Un(associatedTable)))
                {
                    var tableInfo = tvk.A(context, associatedTable, false); url.mp(tableInfo.cl("other:TableHref")); unqualified = false;
                }
                else
                {
                    if (!(tEv.Un(keyTable)))
                    {
                        // For each keyColumns entry passing ud, some bound parameter's
                        // other:heirarchy, passed to Clm.F from just past its first dot, must
                        // match the column name under tEv.Ay. Otherwise the missing-key error
                        // names the table and column.
                        var tableInfo = tvk.A(context, keyTable, false); var keyColumns = tvk.JL(context, keyTable);
                        if (!(tableInfo != null && keyColumns != null)) { throw new tmi("500", ("Unable to find metadata for a table name matching [" + keyTable + "].")); }
                        var keyValues = new sxa<string, Dav>();
                        for (int i = 0; i < keyColumns.W(); i++)
                        {
                            if (!(keyColumns.ud(i))) { continue; }
                            var keyColumn = keyColumns.P(i);
                            Dav keyParam = null; string keyName = null;
                            using (var candidates = boundParams.v())
                            {
                                while (candidates.MoveNext())
                                {
                                    var candidate = candidates.Current;
                                    var paramName = candidate.k();
                                    if (paramName.IndexOf('@') == 0) { paramName = Clm.F(paramName, 1); }
                                    var info = Y.A(paramName);
                                    var hierarchy = info.cl("other:heirarchy");
                                    if (!(tEv.Un(hierarchy)))
                                    {
                                        var columnName = Clm.F(hierarchy, (hierarchy.IndexOf('.') + 1));
                                        hierarchy = hierarchy.Replace('.', '_');
                                        if (tEv.Ay(keyColumn.P(), columnName))
                                        {
                                            keyParam = candidate;
                                            keyName = keyColumn.P();
                                            break;
                                        }
                                    }
                                }
                            }

                            if (!(keyParam != null)) { throw new tmi("500", ("Missing primary key input for [" + keyColumn.g() + "." + keyColumn.P() + "].")); }
                            // A matched parameter whose value fails this check gives the
                            // missing-key error naming the parameter instead of the column.
                            if (tEv.Un(keyParam.yp().yd().E((string)null))) { throw new tmi("500", ("Missing primary key input for parameter [" + keyParam.k() + "].")); }
                            keyValues.W(keyName, keyParam);
                        }
                        string tableHref = tableInfo.cl("other:TableHref");
                        // The first key writes the href and an opener because url is still empty,
                        // and later keys add a separator; names go through tEv.UU and are written
                        // only for composite keys. With v true, one key gives Orders(5) and two
                        // give Orders(A=1,B=2); with v false they give Orders?5 and
                        // Orders?A=1&B=2.
                        if (keyValues.v() > 0)
                        {
                            szy keys = keyValues.Y();
                            while ((keys.aU()))
                            {
                                var keyName = (string)keys.at();
                                var keyValue = keyValues.v(keyName);
                                var paramName = keyValue.k();
                                if (paramName.IndexOf('@') == 0) { paramName = Clm.F(paramName, 1); }
                                var info = Y.A(paramName);
                                var paramType = info.cl("other:odataparamtype");
                                var literal = CRx.b(paramType, keyValue.yp().yd().E((string)null), this.D(), "", false, C(), o(), L(), feq, true);
                                if (url.k() == 0) { url.mp(tableHref).mp((v ? "(" : "?")); unqualified = false; }
                                else { if (v) { url.mp(","); } else { url.mp("&"); } }
                                if (keyValues.v() > 1) { url.mp(tEv.UU(keyName)).mp("=").mp(literal); }
                                else { url.mp(literal); }
                            }
                            if (v) { url.mp(")"); }
                        }
                        else { unqualified = false; url.mp(tableHref); }
                    }

                    else
                    {
                        if (!(tEv.Un(this.fek))) { url.mp(this.fek); }
                        else { if (!(tEv.Un(this.q.UK("url")))) { url.mp(this.q.UK("url")); } }
                    }
                }

                // A slash is added unless url.W("/") equals the last index, k() - 1.
                if (!(url.W("/") == url.k() - 1)) { url.mp('/'); }
                url.mp((unqualified ? procedure.W() : procedure.cl("other:schemanamespace") + "." + procedure.W()));
                if (v) { url.mp("("); } else { url.mp("?"); }
                // GET writes every grouped parameter into the URL as name=literal, separated by a
                // comma when v is true and by & otherwise. First-bound parameters appear only in
                // the key predicate.
                if (httpMethod.Equals("GET"))
                {
                    var keys = groups.Y();
                    var first = true;
                    while ((keys.aU()))
                    {
                        var groupName = (string)keys.at();
                        var group = groups.v(groupName);
                        var entries = group.y.Y();
                        while ((entries.aU()))
                        {
                            var param = (Dav)entries.at();
                            var info = group.y.v(param);
                            var paramType = info.cl("other:odataparamtype");
                            if ((paramType.StartsWith("Collection(")))
                            {
                                // 11 is the length of the "Collection(" prefix, and Length - 1 is
                                // the index of the closing parenthesis.
                                paramType = Clm.R(paramType, 11, (paramType.Length - 1));
                            }
                            var enumType = "";
                            var isEnum = tEv.Au(info.cl("other:isenumeration"), false);
                            if (isEnum)
                            {
                                enumType = paramType;
                            }
                            var literal = CRx.b(paramType, param.yp().yd().E((string)null), this.D(), enumType, false, C(), o(), L(), feq, true);
                            url.mp(!first ? (v ? "," : "&") : "").mp(info.cl("other:odataparamname")).mp("=").mp(literal);
                            first = false;
                        }
                    }

                }
                else
                {
                    // Non-GET requests send a body. What g returns for the first base.d.Vj entry
                    // decides XML when it contains xml and JSON otherwise, and a Vj failure is
                    // rethrown as a 500 tmi keeping the original as inner exception.
                    Clx body = new Clx(); DWQ[] tables = null;
                    try
                    {
                        tables = base.d.Vj(null, null, null);
                    }
                    catch (System.Exception ex)
                    {
                        throw new tmi("500", tEv.tM(ex), ex);
                    }
                    var format = g(tables[0]);
                    var columns = new sxa<string, CjW>();
                    var keys = groups.Y();
                    while ((keys.aU()))
                    {
                        var groupName = (string)keys.at();
                        var group = groups.v(groupName);
                        // columns is reused across groups, so it is cleared for each one.
                        columns.Clear();
                        tQC tableColumns = null; DWQ table = null; Cxm entity = null;
                        // Only groups with an associated table load its columns, taking the
                        // entity's schema namespace and name from the first column row.
                        if (!(tEv.Un(group.p)))
                        {
                            entity = new Cxm();
                            table = tvk.A(context, group.p, true);
                            tableColumns = tvk.h(context, table.P(), table.h(), group.p);
                            entity.X = tableColumns.jl(0, "other:schemanamespace");
                            entity.n = tableColumns.jl(0, "other:entityname");
                        }
                        var entries = group.y.Y();
                        while ((entries.aU()))
                        {
                            var param = (Dav)entries.at();
                            var info = group.y.v(param);
                            var hierarchy = info.cl("other:heirarchy");
                            // In such a group, a parameter with a dotted hierarchy becomes a
                            // column value. The hierarchy passes through Clm.F from just past its
                            // first dot, then has its remaining dots replaced by underscores, and
                            // must name a column of that table; a Null value becomes a null g.
                            if ((tableColumns != null && hierarchy != null && hierarchy.IndexOf('.') > -1))
                            {
                                hierarchy = Clm.F(hierarchy, (hierarchy.IndexOf('.') + 1));
                                hierarchy = hierarchy.Replace('.', '_');
                                if (!(tableColumns.k(hierarchy)))
                                {
                                    throw new tmi("500", ("Unable to determine how to reference the parameter [" + info.k() + "] against the table [" + group.p + "]."));
                                }
                                var column = this.B(context, tableColumns.u(hierarchy));
                                if (param.yp().yd().N() == DBy.Null) { column.g = null; }
                                else { column.g = param.yp().yd().E((string)null); }
                                columns.W(column.fih.ToLower(), column);
                                continue;
                            }
                            var paramType = info.cl("other:odataparamtype");
                            // Any other parameter must have an Edm., Collection(Edm. or
                            // #Collection(Edm. type. It is written straight into the body, as XML
                            // through CRx.k or as JSON through CRx.x, with a comma and CRLF
                            // between JSON entries.
                            if (tEv.Un(paramType) || (!((paramType.StartsWith("Edm.") || paramType.StartsWith("Collection(Edm.") || paramType.StartsWith("#Collection(Edm."))))) { throw new tmi("500", ("Unable to determine how to handle the parameter [" + info.k() + "].")); }
                            var value = new CjW();
                            value.fih = info.k();
                            value.n = paramType;
                            value.j = info.k();
                            value.g = param.yp().yd().E((string)null);
                            if ((format.Contains("xml"))) { body.mp(CRx.k(value, "  ")); }
                            else { body.mp(((body.k() > 0 ? ",\r\n" : (""))) + CRx.x(value, "  ", this.D())); }
                        }
                        // The group's collected columns are written as one element named after the
                        // group in XML, or as a "group": member in JSON.
                        if (tableColumns != null)
                        {
                            if ((format.Contains("xml")))
                            {
                                body.mp(("  <" + group.t + ">")); 
                                body.mp(CRx.Y("", "", "  ", null, null, columns, this.D(), C(), o(), L(), feq, "")); 
                                body.mp(("  </" + group.t + ">"));
                            }
                            else { 
                                body.mp((body.k() > 0 ? ",\r\n" : "")).mp("  \"" + group.t + "\": "); 
                                body.mp(CRx.F("", "", "  ", entity.X, entity.n, columns, this.D(), C(), o(), L(), b, feq, "storedprocedure")); 
                            };
                        }
                    }
                    // JSON bodies are wrapped in braces; XML text is sent as built.
                    if ((format.Contains("xml"))) { postData = body.ToString(); } else { postData = "{\r\n" + body.ToString() + "\r\n}"; }
                }
                // Closes the list opened after the procedure name, so a non-GET call with v true
                // ends in an empty list such as NS.Proc().
                if (v) { url.mp(")"); } int outputCount = 0;
                var primitiveCollection = false; var collectionName = ""; var returnsComplex = tEv.Au(procedure.cl("other:returnscomplextype"), false); var customPaths = tEv.Au(procedure.cl(""), false);
                // A complex return type with a returns name marks the result as a NavigationEntity
                // pushed on that name and skips the output scan.
                if (returnsComplex && !tEv.Un(procedure.cl("other:returnsname")))
                {
                    q.eG("parenttype", "NavigationEntity");
                    q.eG("pushonnavigation", procedure.cl("other:returnsname"));
                }
                else
                {
                    if (customPaths)
                    {
                        var elementName = "";
                        for (var i = 0; i < Y.W(); i++)
                        {
                            // The test reduces to u(i) being 6 or 2, and the first such entry's
                            // name becomes the element name.
                            if (!(Y.u(i) != 6 && !(Y.u(i) == 2)))
                            {
                                elementName = Y.D(i);
                                break;
                            }
                        }
                        // The element map path is set twice: once under d/ and once as the bare
                        // procedure name.
                        q.ef("setcustompaths", "/json/d/");
                        q.ef("elementmap:path", "d/" + procedure.W());
                        q.ef("elementmap:name", elementName);
                        q.eG("repeatpath", procedure.W());
                        q.ef("elementmap:path", procedure.W());
                        q.ef("elementmap:name", elementName);

                    }
                    else
                    {
                        for (int i = 0; i < Y.W(); i++)
                        {
                            // Each entry with u(i) of 6 or 2 sets parenttype: EntitySet for a
                            // flagged collection or a non-primitive collection type, and Singleton
                            // otherwise. The scan stops after the second such entry, so that
                            // entry's setting is kept.
                            if (!(Y.u(i) != 6 && !(Y.u(i) == 2))) { outputCount++; var outputParam = Y.R(i); var outputType = outputParam.cl("other:odataparamtype"); var isCollection = tEv.Au(outputParam.cl("other:iscollection"), false); if (isCollection || (outputType.StartsWith("Collection(") && !(outputType.StartsWith("Collection(Edm."))))
                                    { q.eG("parenttype", "EntitySet"); } else { q.eG("parenttype", "Singleton"); }
                                if (outputType.StartsWith("Collection(Edm.")) { primitiveCollection = true; collectionName = outputParam.cl("other:odataparamname"); }
                                if ((outputCount > 1)) { break; }
                            }
                        }
                    }
                }
                // Only a single output that is a primitive collection sets an entity path, with
                // dots turned to slashes, so NS.Values gives /NS/Values.
                if ((primitiveCollection && outputCount == 1)) { q.eG("xpathentityname", "/" + collectionName.Replace(".", "/")); }
                // postdata stays null for GET.
                q.eG("url", url.ToString()); q.eG("httpmethod", httpMethod); q.eG("postdata", postData); q.eG("addHeadersToOutput", "false");
                context.sI((tGa)new CxB(), q);
            }
        }

        protected internal void F(sns context)
        {
            // When R.M() is false, F returns leaving t and Y unchanged, and E also returns at its
            // own R.M() check.
            this.R = (DiB)context.Us("query");
            if (!(this.R.M())) { return; }
            d = this.R.RM();
            // For a statement that is neither Exec nor Call, the three identifiers keep their
            // previous values.
            if ((this.R.v() == DBQ.Exec))
            {
                this.ffc = d.Kl().D();
                this.x = d.Kl().M();
                this.I = d.N();
            }
            else
            {
                if ((this.R.v() == DBQ.Call))
                {
                    this.ffc = base.d.ew();
                    this.x = base.d.eV();
                    this.I = this.R.i();
                }
            }
            try
            {
                t = base.d.VX(ffc, x, I);
                Y = base.d.L(ffc, x, I);
                // Any failure, including this one, is rethrown wrapped in a new tEt.
                if (!(t != null && t.Length == 1 && Y != null)) { throw new tEt("Unable to retrieve metadata about the stored procedure " + I + "."); }
            }
            catch (System.Exception ex) { throw new tEt(ex); }
        }

        /// <summary>
        /// Copies one column's metadata into a new CjW for body building. J is set only when
        /// other:iscollection is present, and navigation details are copied when the column is a
        /// navigation or has a navproperty while fes is true.
        /// </summary>
        protected internal CjW B(sns context, DQi column)
        {
            var result = new CjW();
            result.fih = column.P();
            result.j = column.cl("other:internalcolumnname");
            result.q = column.g();
            result.v = column.q();
            result.n = column.cl("other:internaldatatype");
            result.h = column.cl("other:schemanamespace");
CjW created;
            if (!(tEv.Un(column.cl("other:iscollection")))) { result.J = tEv.Au(column.cl("other:iscollection"), false); }
            result.s = column.nc();
            result.l = tEv.Au(column.cl("other:isnavigation"), false);
            if ((result.l || (!tEv.Un(column.cl("other:navproperty")) && fes)))
            {
                result.t = column.cl("other:navigationentityset");
                result.f = column.cl("other:naviscollection");
                result.u = column.cl("other:navproperty");
            }
            created = result;
            return created;
        }
    }

    /// <summary>
    /// One parameter group: t is the shared odataparamname, p is the associated table of its first
    /// member, and y maps each parameter to its metadata entry for URL or body writing.
    /// </summary>
    internal sealed class Cup
    {
        public string t = null;
        public string p = null;
        public sxa<Dav, DWy> y = new sxa<Dav, DWy>();
    }
}
