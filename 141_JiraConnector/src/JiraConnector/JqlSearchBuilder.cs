/*
 * Turns a query or write request into a route plus an ordered list of QueryParameter entries, and
 * for search reads into a JQL string or a JSON request body. Callers first set options through the
 * setters. ApplyOptions, BuildFieldList, AppendOrderBy, TryBuildWhere and AddMirrorFilter then
 * fill fieldList, orderBy, jql, dht and parameters. BuildUrl comes last: it calls ResolveRoutes,
 * then PrepareParameters, which adds jql, fields and paging entries for reads, or calls
 * BuildRowValues to fill Rows for writes. It then places the parameters in the query string, or in
 * requestBody when NeedsMultiplePages holds. Any filter that can't be sent adds a FilterNotice to
 * dhx, and the filter method returns false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JiraConnector
{
    /// <summary>
    /// Holds all the state for one request. No method here resets jql, orderBy, Rows or parameters
    /// as a whole, so building a second request on the same instance would carry over the earlier
    /// text and entries.
    /// </summary>
    internal class JqlSearchBuilder : JqlQueryBase
    {
        /// <summary>
        /// When this and useNewSearchEndpoint are both set, ResolveRoutes uses the "search/jql"
        /// fallback, PrepareParameters leaves out the startAt-style key, and AddEntityCondition may
        /// add "id is not EMPTY". On its own it blocks the default "username" parameter, and
        /// BuildRowValues passes it to GetFieldSpec as useAccountIds.
        /// </summary>
        public bool UsesCursorPaging;
        /// <summary>
        /// When true, ResolveRoutes' fallback route drops its "?fields=" suffix. PrepareParameters
        /// then sends fieldList as a "fields" parameter in raw mode, and NeedsMultiplePages treats
        /// the request like an Issues search.
        /// </summary>
        private bool fieldsDisabled;
        /// <summary>
        /// Set through SetStrictMode. When true, IsOperatorSupported and CanCombine reject
        /// restricted operators and restricted logic on columns whose other:strictFiltering
        /// attribute passes the tA test.
        /// </summary>
        private bool strictMode;

        /// <summary>
        /// PrepareParameters later passes this text to tV together with base.U, and the result
        /// becomes base.U.
        /// </summary>
        public void SetMaxResultsText(string text) { this.maxResultsText = text; }

        /// <summary>
        /// The order of steps matters. Routes are resolved before PrepareParameters adds its
        /// entries, so ResolveRoutes only sees parameters added by filters, AddParameter or dht.
        /// The nextPageToken entry is added after the paging entries. The query-text normalisation
        /// runs last, on whichever URL was built.
        /// </summary>
        public override string BuildUrl()
        {
            string[] routes = ResolveRoutes(this.dhs);
            PrepareParameters();
            // nextPageToken defaults to null and is set only through SetNextPageToken. It becomes
            // a parameter only when it fails the Kp test.
            if (!StringHelpers.Kp(this.nextPageToken))
            {
                this.parameters.Add(new QueryParameter("nextPageToken", this.nextPageToken));
            }
            // The base URL is formed from the parameters and routes before the
            // body-or-query-string decision, so both branches start from the same url.
            string url = FieldRegistry.H(this.parameters, routes, true);

            // For large Issues searches the parameters go into requestBody through BuildJsonBody,
            // which callers read back with GetPlaceholder. The url then gets no extra query text
            // here.
            if (NeedsMultiplePages())
            {
                requestBody = BuildJsonBody(this.parameters);
            }
            else
            {
                string params_ = FieldRegistry.R(this.parameters, true, true, true);
                if (!StringHelpers.Kp(params_) && url.Contains("?")) //second check is for safety, which means invalid url format
                {
                    // The "&" prefix is used because the url already holds a "?" from the route.
                    // StringHelper.H is called with position 1 on the rendered parameters.
                    params_ = "&" + StringHelper.H(params_, 1);
                }
                url += params_;
            }

            // The URL is split on "?". The path part goes through Ur with "+" and "%20", and the
            // query part goes through Ur with "%20"/"+" and ","/"%2C". The query is rejoined only
            // when the split yields exactly two parts.
            string[] parts = StringHelpers.Vn(url, "?");
            url = StringHelpers.Ur(parts[0], "+", "%20");
            if (parts.Length == 2)
            {
                // if we have a query, normalize the query. Spaces are like Punctuation,
                // need to be encoded as %20 but EvdeFen-Ultralight's HttpRequest class can't tell the difference
                // so we encode them as + and withIn the HttpRequest class they're decoded as %20
                string norm_query = StringHelpers.Ur(parts[1], "%20", "+");
                norm_query = StringHelpers.Ur(norm_query, ",", "%2C");
                url = url + "?" + norm_query;
            }

            string result = url;
            return result;
        }

        /// <summary>
        /// When fieldsApplied was set before this call, useRawFields is forced on. This makes
        /// TryBuildWhere build JQL and PrepareParameters emit the jql and fields entries, so
        /// SetFieldsApplied must be called before ApplyOptions to have this effect.
        /// </summary>
        public override void ApplyOptions(SearchContext context)
        {

            
                if (fieldsApplied)
                {
                    this.useRawFields = true;
                }
            
            base.ApplyOptions(context);
        }

        /// <summary>
        /// Builds fieldList, the comma-joined field names that ResolveRoutes appends after
        /// "?fields=" and PrepareParameters sends as "fields". Each call overwrites the previous
        /// list.
        /// </summary>
        public override void BuildFieldList(IRecordSource<IResultItem> columns)
        {
            
                TextBuffer sb = new TextBuffer();
                ErrorPathMap<string, bool> colNames = new ErrorPathMap<string, bool>();
                foreach (IResultItem column in columns)
                {
                    // Only custom-field columns are considered, and any column that is also a
                    // SystemField is skipped.
                    if (column is CustomField && !(column is SystemField))
                    {
                        // Names are chosen in a fixed priority: other:fieldName first, then
                        // other:urlname, and only for pseudo columns the data type name. A column
                        // that yields no name adds nothing.
                        ColumnMetadata ca = FieldRegistry.Z(column.R().ToLower(), base.c);
                        string name = null;
                        if (!StringHelpers.Kp(ca.GetAttribute("other:fieldName")))
                        {
                            name = ca.GetAttribute("other:fieldName");
                        }
                        else if (!StringHelpers.Kp(ca.GetAttribute("other:urlname")))
                        {
                            name = ca.GetAttribute("other:urlname");
                        }
                        else if (StringHelpers.tn(ca.GetAttribute("IsPseudoColumn"), false))
                        {
                            name = ca.GetDataTypeName();
                        }
                        // colNames keeps each name only once. The U() != 0 test decides whether a
                        // leading comma goes before the name, so the first name has none.
                        if (!StringHelpers.Kp(name) && !colNames.ContainsKey(name))
                        {
                            sb.gh((colNames.U() != 0 ? "," + name : name));
                            colNames.R(name, true);
                        }
                    }
                }
                this.fieldList = sb.ToString();
            
        }

        /// <summary>
        /// Returns true only when the sort column is a CustomField whose other:serversideOrderBy
        /// attribute passes the tn test. That tells the caller the sort was handed to the server.
        /// Every other ordering returns false and adds nothing to orderBy.
        /// </summary>
        public override bool AppendOrderBy(OrderClause ordering)
        {

                if (ordering.e() is CustomField)
                {
                    ColumnMetadata mtd = FieldRegistry.Z(ordering.n(), base.c);
                    bool canPass = StringHelpers.tn(mtd.GetAttribute("other:serversideOrderBy"), false);
                    if (canPass)
                    {
                        //separate this column from a previous ORDER BY column
                        if (this.orderBy.W() > 0)
                        {
                            this.orderBy.gh(", ");
                        }
                        // "ASC" is chosen only when K() cast to int is 0. Every other value gives
                        // "DESC".
                        string dir = ((int)ordering.K() == 0) ? "ASC" : "DESC";
                        if (!StringHelpers.Kp(mtd.GetAttribute("other:customFieldType")))
                        {
                            // When other:customFieldType is set, the text taken is other:cfclause,
                            // not customFieldType. Otherwise other:urlname is used. When neither
                            // applies, nothing is appended, yet canPass is still returned.
                            this.orderBy.gh(mtd.GetAttribute("other:cfclause")).gh(" ").gh(dir);
                        }
                        else if (!StringHelpers.Kp(mtd.GetAttribute("other:urlname")))
                        {
                            this.orderBy.gh(mtd.GetAttribute("other:urlname")).gh(" ").gh(dir);
                        }
                        // The "ORDER BY " prefix goes in through sM at index 0 only when the text
                        // doesn't already start with it, so it appears once however many columns
                        // are added. PrepareParameters later adds this text to jql.
                        if (this.orderBy.W() > 0 && !this.orderBy.ToString().StartsWith("ORDER BY "))
                        {
                            this.orderBy.sM(0, "ORDER BY ");
                        }
                    }
                    return canPass;
                }
                else
                {
                    return false;
                }



        }

        
        /// <summary>
        /// Walks the filter tree recursively and returns the JQL for it. Every branch that can't be
        /// expressed records a FilterNotice with NoticeKind.comment in dhx and returns "".
        /// TryBuildWhere turns that notice into a false result, even though the rest of the JQL is
        /// still used. The same usedColumns list is shared across the whole walk.
        /// </summary>
        private string BuildCondition(IFilterNode node, bool negate, EntryList<ColumnMetadata> usedColumns)
        {
            if (node is BinaryFilter)
            {
                // Both children are built before CanCombine runs. Building them first puts their
                // leaf columns into usedColumns, which CanCombine inspects.
                string left = BuildCondition(((BinaryFilter)node).K(), negate, usedColumns), right = BuildCondition(((BinaryFilter)node).p(), negate, usedColumns);
                if (this.CanCombine(usedColumns, (BinaryFilter)node))
                {
                    // hasListFilter is only ever ORed in, so once a restricted logic node is
                    // combined it stays true for the instance.
                    this.hasListFilter |= IsRestrictedLogic((BinaryFilter)node);

                    // When both sides produced text, they are joined with the upper-cased BJ
                    // operator text. When only one side did, that side alone is wrapped in
                    // parentheses. When neither did, control falls through to the notice at the
                    // end.
                    if (!StringHelpers.Kp(left) && !StringHelpers.Kp(right))
                    {
                        return "(" + left + " " + FieldRegistry.BJ((BinaryFilter)node).ToUpper() + " " + right + ")";
                    }
                    else if (!StringHelpers.Kp(left))
                    {
                        return "(" + left + ")";
                    }
                    else if (!StringHelpers.Kp(right))
                    {
                        return "(" + right + ")";
                    }
                }
            }
            else if (node is UnaryFilter)
            {
                // The child is always built with negate true, whatever was passed in.
                // BuildComparison only uses negate to turn LIKE into NOT LIKE.
                return BuildCondition(((UnaryFilter)node).p(), true, usedColumns);
            }
            else
            {
                // Any node that is neither BinaryFilter nor UnaryFilter is cast to FilterClause,
                // so another node type would throw InvalidCastException here.
                FilterClause clause = (FilterClause)node;
                OperatorKind op = clause.Y();
                FilterContext nxt = new FilterContext(), valc = new FilterContext();
                // FieldRegistry.o fills nxt with the column side and valc with the value side,
                // using the other:internalname attribute. When it returns false, the clause falls
                // through to the notice.
                if (FieldRegistry.o(clause, nxt, valc, base.c, op, "other:internalname"))
                {
                    string name = nxt.Ps();
                    ColumnMetadata ct = FieldRegistry.Z(name, base.c);
                    // Support is checked against the nxt.bks metadata, while ct is looked up by
                    // name. IsOperatorSupported also applies the strict-mode rule.
                    bool supported = this.IsOperatorSupported(nxt.bks, op);
                    if (supported)
                    {
                        // Mirror columns never appear in the JQL. Their value becomes a query
                        // parameter named by KB(name), and "" is returned, so a binary parent
                        // keeps only its other side.
                        if (StringHelpers.tn(ct.GetAttribute("other:mirror"), false))
                        {
                            this.parameters.Add(new QueryParameter(StringHelpers.KB(name), valc.Ps()));
                            return "";
                        }

                        // Columns flagged other:forceExecModel, and every LIKE, add a
                        // NoticeCodes.w notice. The condition is still emitted, but TryBuildWhere
                        // will return false.
                        if (this.RequiresLocalFiltering(ct, op))
                        {
                            this.dhx.Add(new FilterNotice(NoticeCodes.w, NoticeKind.comment));
                        }
                                    
                        this.hasListFilter |= IsRestrictedOperator(op);
                        // The column is recorded before returning so that CanCombine at any parent
                        // can see whether a strict column was used.
                        usedColumns.Add(ct);
                        return this.BuildComparison(op, negate, valc, FilterClause.rI(op), ct);

                    }
                }
            }

            // Reached for unsupported operators, for clauses FieldRegistry.o can't resolve, for
            // binary nodes rejected by CanCombine, and for binary nodes where neither side
            // produced text.
            this.dhx.Add(new FilterNotice(node, NoticeKind.comment));
            return "";
        }

        /// <summary>
        /// A column with no other:supportedoperators attribute supports nothing. Otherwise the
        /// attribute goes through Ur with " " and "_" before uK is checked. In strict mode the
        /// operator must also not be restricted, unless the column isn't strict-filtering.
        /// </summary>
        private bool IsOperatorSupported(ColumnMetadata column, OperatorKind op)
        {
            if (column.GetAttribute("other:supportedoperators") != null)
            {
                string qs = StringHelpers.Ur(column.GetAttribute("other:supportedoperators"), " ", "_");
                return FieldRegistry.uK(qs, op) && (!this.strictMode || !IsStrictFiltering(column) || !IsRestrictedOperator(op));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rejects a logic node only when strictMode is on, the node's operator is restricted (for
        /// example OR), and any column used so far is strict-filtering. usedColumns is shared
        /// across the whole tree, so a strict column from a sibling subtree visited earlier also
        /// blocks this node.
        /// </summary>
        private bool CanCombine(EntryList<ColumnMetadata> columns, BinaryFilter logic)
        {
            if (this.strictMode && IsRestrictedLogic(logic))
            {
                foreach (ColumnMetadata it in columns)
                {
                    if (IsStrictFiltering(it))
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// In raw-fields or disabled mode, the criteria are built into jql here. The result is
        /// false when dhx holds any comment notice, including notices added by earlier calls,
        /// because dhx is not cleared. Otherwise the base class handles the criteria.
        /// </summary>
        public override bool TryBuildWhere(IFilterNode criteria, EntryList<MirrorEntry> physrefs, bool negate)
        {
            
            
                if (this.useRawFields || this.disabled)
                {
                    // Each call starts a fresh usedColumns list, so the strict-mode checks only
                    // see columns from this criteria tree.
                    this.jql.gh(BuildCondition(criteria, negate, new EntryList<ColumnMetadata>()));

                    foreach (FilterNotice warning in this.dhx)
                    {
                        if (warning.m == NoticeKind.comment)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                else
                {
                    return base.TryBuildWhere(criteria, physrefs, negate);
                }




        }


        /// <summary>
        /// Mirror columns are remembered in dht, keyed by the lower-cased data type name, together
        /// with both context values, the operator and the metadata. Because dht is not empty
        /// afterwards, ResolveRoutes treats the request as having sub-columns. The filter itself is
        /// always handed to AddFilter.
        /// </summary>
        public override bool AddMirrorFilter(OperatorKind useType, FilterContext nbs, FilterContext keys, bool useCom, IFilterNode crit)
        {

                if (StringHelpers.tn(nbs.bks.GetAttribute("other:mirror"), false))
                {
                    //remember the column that is mirrored with another column
                    this.dht.R(nbs.bks.GetDataTypeName().ToLower(), new MirrorEntry(nbs.o, keys.o, useType, nbs.bks));
                }
                return AddFilter(useType, nbs, keys, useCom, crit);



        }

        /// <summary>
        /// True only for an update on IssueCustomFieldOptions filtered by OptionId. In that case
        /// AddFilter leaves the value out of the parameters but still reports the filter as
        /// handled.
        /// </summary>
        private bool IsOptionIdUpdate(string name)
        {
            return base.s == QueryMode.update && (StringHelpers.tQ(this.dhs, "IssueCustomFieldOptions") && StringHelpers.tQ(name, "OptionId"));
        }

        /// <summary>
        /// The URL-parameter path for filters, used when JQL is not being built. In query mode, a
        /// supported operator becomes one or more QueryParameter entries, with special names per
        /// entity. In other modes, only equality filters on read-only columns or other:isCUDFilter
        /// columns become parameters. The return value says whether the server will apply the
        /// filter.
        /// </summary>
        private bool AddFilter(OperatorKind op, FilterContext nbs, FilterContext keys, bool useCom, IFilterNode crit)
        {
            string name = nbs.Ps();
            // A FilterClause with null sides is created only to get the operator text from G().
            string oper = new FilterClause(null, op, null).G();
            ColumnMetadata ct = FieldRegistry.Z(name, base.c);
            bool isQueryParameter = StringHelpers.tn(ct.GetAttribute("other:isQueryParameter"), false);
            bool supported = false;
            // Unlike IsOperatorSupported, this check ignores strictMode.
            if (nbs.bks.GetAttribute("other:supportedoperators") != null)
            {
                string qs = StringHelpers.Ur(nbs.bks.GetAttribute("other:supportedoperators"), " ", "_");
                supported = FieldRegistry.uK(qs, op);
            }

            string value = keys.Ps();
            if (op == OperatorKind.IN || op == OperatorKind.NOT_IN)
            {
                if (!(StringHelpers.tp(new string[] { "Workflows", "IssuePriorities" }, this.dhs) && op == OperatorKind.IN && supported))
                {
                    value = BuildValueList(ct, keys);
                }
            }

            if (base.s == QueryMode.query)
            {
                if (supported)
                {
                    if (isQueryParameter)
                    {
                        // Columns flagged other:isQueryParameter always go under the fixed name
                        // "query", whatever the column is called.
                        this.parameters.Add(new QueryParameter("query", value, oper));
                    }
                    else
                    {
                        // singleEntityRequired is only ever ORed in. It is set for read-only
                        // columns or other:isSingleEntityFilter columns, unless CanUseJql lists
                        // this entity and column pair.
                        this.singleEntityRequired |= (ct.IsReadOnly() || StringHelpers.tn(nbs.Py().GetAttribute("other:isSingleEntityFilter"), false)) && !CanUseJql(name);
                        string param = GetParameterName(ct);
                        if (StringHelpers.tQ(this.dhs, "Groups"))
                        {
                            // For Groups, a NOT_EQUAL is sent under "exclude", while a NOT_LIKE
                            // with useCom is refused outright, without a notice.
                            if (op == OperatorKind.NOT_EQUAL)
                            {
                                param = "exclude";
                            }
                            else if (op == OperatorKind.NOT_LIKE && useCom)
                            {
                                //Unsupported for Groups. Only JQL can support.
                                return false;
                            }
                        }

                        // A group filter on GroupsUsers or Users changes ResultPath to
                        // "/json/values", which callers read as the result location for this
                        // request.
                        if (StringHelpers.tp(new string[] { "GroupsUsers", "Users" }, this.dhs) && StringHelpers.Un(new string[] { "GroupName", "GroupId" }, name, true))
                        {
                            this.ResultPath = "/json/values";
                        }

                        // Equality on IssueId or IssueKey is sent under the column's own name,
                        // skipping GetParameterName, except on the three user entities.
                        if ((StringHelpers.tQ(name, "IssueId") || StringHelpers.tQ(name, "IssueKey")) && op == OperatorKind.EQUAL && !StringHelpers.tp(new string[] { "Users", "IssuesUsers", "ProjectsUsers" }, this.dhs))
                        {
                            this.parameters.Add(new QueryParameter(name, value, oper));
                        }
                        else
                        {
                            // For WorklogDeleted, an upper bound on "since" is converted to a
                            // "UNIXMILIS" value and sent with "=". The offset argument is 1 for <
                            // and 0 for <=.
                            if (StringHelpers.tQ(ct.GetAttribute("other:urlname"), "since") && StringHelpers.tQ(this.dhs, "WorklogDeleted") && (op == OperatorKind.SMALLER_EQUAL || op == OperatorKind.SMALLER))
                            {
                                value = ShiftAndFormatDate(value, 0, op == OperatorKind.SMALLER_EQUAL ? 0 : 1, "UNIXMILIS", false);
                                this.parameters.Add(new QueryParameter("since", value, "="));
                            }
                            else
                            {
                                if (StringHelpers.tp(new string[] { "Workflows", "IssuePriorities" }, this.dhs) && op == OperatorKind.IN)
                                {
                                    //workflow is a little special, using its special query filter to export all of them
                                    foreach (string p in keys.Pq())
                                    {
                                        this.parameters.Add(new QueryParameter(param, p, "="));
                                    }
                                }
                                else
                                {
                                    // GroupsUsers accepts only one GroupId or GroupName parameter.
                                    // A second one adds a notice and fails the filter instead of
                                    // adding a conflicting entry.
                                    if (StringHelpers.tQ(this.dhs, "GroupsUsers") && (StringHelpers.tQ(param, "GroupId") || StringHelpers.tQ(param, "GroupName")))
                                    {
                                        foreach (QueryParameter par in this.parameters)
                                        {
                                            if (StringHelpers.tp(new string[] { "GroupId", "GroupName" }, par.w))
                                            {
                                                this.dhx.Add(new FilterNotice(crit, NoticeKind.comment));
                                                return false;
                                            }
                                        }
                                    }

                                    this.parameters.Add(new QueryParameter(param, value, oper));
                                }
                            }
                        }
                    }

                    // Even after a parameter is added, a forceExecModel column or a LIKE returns
                    // false with a NoticeCodes.w notice, so the caller still filters locally.
                    bool localOnly = RequiresLocalFiltering(ct, op);
                    if (localOnly) this.dhx.Add(new FilterNotice(NoticeCodes.w, NoticeKind.comment));
                    return !localOnly;
                }
                else
                {
                    this.dhx.Add(new FilterNotice(crit, NoticeKind.comment));
                    return false;
                }
            }
            else
            {
                //for insert, update and delete, only populate the query parameters
                bool isCudFilter = op == OperatorKind.EQUAL
                                    && (ct.IsReadOnly()
                                    || StringHelpers.tn(nbs.Py().GetAttribute("other:isCUDFilter"), false));
                // Only EQUAL qualifies in write modes. The parameter name comes from tE with
                // other:cudParameterName and the column name.
                if (isCudFilter && !this.IsOptionIdUpdate(name))
                {
                    string parName = StringHelpers.tE(ct.GetAttribute("other:cudParameterName"), name);
                    this.parameters.Add(new QueryParameter(parName, value, oper));
                }
                // isCudFilter is returned even when IsOptionIdUpdate kept the value out of
                // parameters.
                return isCudFilter;
            }
        }

        /// <summary>
        /// Compares the BJ text of the logic node with RestrictedOperators, passing true to Un.
        /// </summary>
        private bool IsRestrictedLogic(BinaryFilter logic)
        {
            return StringHelpers.Un(RestrictedOperators, FieldRegistry.BJ(logic), true);
        }

        /// <summary>
        /// Same test for a single operator, using the BY text of the operator.
        /// </summary>
        private bool IsRestrictedOperator(OperatorKind op)
        {
            return StringHelpers.Un(RestrictedOperators, FieldRegistry.BY(op), true);
        }

        /// <summary>
        /// This reads other:strictFiltering through tA, while the other flag attributes in this
        /// class are read through tn.
        /// </summary>
        private bool IsStrictFiltering(ColumnMetadata md)
        {
            return StringHelpers.tA(md.GetAttribute("other:strictFiltering"), false);
        }

        /// <summary>
        /// Renders IN or NOT_IN values as a parenthesised, comma-separated list. The buffer starts
        /// with "(", "," goes before every value but the first, and ")" ends it. A ProjectId column
        /// forces type 11 whatever GetSize returns.
        /// </summary>
        private string BuildValueList(ColumnMetadata mtd, FilterContext keys)
        {
            TextBuffer q = new TextBuffer("("); int type = mtd.GetSize(); string urltype = mtd.GetDataTypeName();
            if (StringHelpers.tQ(urltype, "ProjectId"))
            {
                type = 11;
            }
            for (int i = 0; i < keys.Pq().IN(); i++)
            {
                string kv = keys.Pq().Ik(i);
                // Values are rewritten only in raw-fields mode. "key" and "id" types are
                // lower-cased, and a projectId value goes through H and KW.
                if (this.useRawFields)
                {
                    if (StringHelpers.tQ("key", urltype) || StringHelpers.tQ("id", urltype))
                    {
                        kv = kv.ToLower();
                    }
                    else if (StringHelpers.tQ(urltype, "projectId") && !StringHelpers.Kp(kv))
                    {
                        kv = StringHelpers.KW((int)StringHelpers.H(kv, 0d));
                    }
                }

                if (i != 0) q.gh(",");
                // Only type 16 wraps each value in double quotes. Every other type is written
                // bare.
                if (type == 16)
                {
                    q.gh("\"").gh(kv).gh("\"");
                }
                else
                {
                    q.gh(kv);
                }
            }

            q.gh(")");

            return q.ToString();
        }

        /// <summary>
        /// LIKE always counts as needing local filtering, as does any column flagged
        /// other:forceExecModel. So every LIKE leaf also adds a notice in BuildCondition and
        /// AddFilter.
        /// </summary>
        private bool RequiresLocalFiltering(ColumnMetadata ct, OperatorKind op)
        {
            return StringHelpers.tn(ct.GetAttribute("other:forceExecModel"), false) || op == OperatorKind.LIKE;
        }

        /// <summary>
        /// Builds one JQL comparison of the form clause, operator, value. A "jql"-typed column with
        /// EQUAL inserts its value as raw JQL. LIKE values become wildcard patterns. DateTime (type
        /// 6) and Date (type 5) values are reformatted. Single string or date values are quoted,
        /// and a missing value becomes NULL.
        /// </summary>
        private string BuildComparison(OperatorKind op, bool negate, FilterContext values, string jqlOperator, ColumnMetadata column)
        {
            TextBuffer q = new TextBuffer();
            // Only LIKE changes under negation. Other operators pass through as given by
            // jqlOperator.
            if (negate && StringHelpers.tQ(jqlOperator, "LIKE")) jqlOperator = "NOT LIKE";

            string urltype = column.GetDataTypeName();
            string vStr = values.Ps();
            bool hasSublist = op == OperatorKind.IN || op == OperatorKind.NOT_IN;

            if (StringHelpers.tQ(urltype, "jql") && op == OperatorKind.EQUAL)
            {
                q.gh(vStr);
            }
            else
            {
                if (op == OperatorKind.LIKE)
                {
                    vStr = ToWildcardPattern(vStr);
                    // An empty pattern after conversion returns "", so BuildCondition's parent
                    // drops this side.
                    if (StringHelpers.Un(new string[] { "*", "?*" }, vStr, true)) return "";   //this means the key didn't convert to a proper JQL filter so skip it
                }

                int type = column.GetSize();
                if (StringHelpers.tQ(urltype, "ProjectId"))
                {
                    type = 11;
                    // For a ProjectId column, a single value goes through H and KW. List values
                    // are handled in BuildValueList instead.
                    if (!hasSublist && !StringHelpers.Kp(vStr)) vStr = StringHelpers.KW((int)StringHelpers.H(vStr, 0d));
                }
                // An other:urltype attribute overrides both GetSize and the ProjectId forcing,
                // through UrlTypeMapper.Q.
                if (!StringHelpers.Kp(column.GetAttribute("other:urltype"))) type = UrlTypeMapper.Q(column.GetAttribute("other:urltype"));
                if (hasSublist) vStr = BuildValueList(column, values);
                if (type == 6)
                {
                    //special process for DateTime field type
                    vStr = FormatDateTimeValue(vStr, op, values, column, q);
                    // For DateTime IN and EQUAL, the formatted text already holds complete range
                    // conditions from AppendDateRange, so it is returned without the clause name
                    // and operator.
                    if (op == OperatorKind.IN)
                    {
                        return vStr;
                    }
                    else if (op == OperatorKind.EQUAL)
                    {
                        return vStr;
                    }
                }
                else if (type == 5)
                {
                    //special process for Date field type
                    vStr = FormatDateValue(op, values, column, q);

                }

                // List values are already formatted, so only single values of types 16, 5 or 6 are
                // quoted here. A null value becomes the bare word NULL.
                if (!hasSublist && (type == 16 || type == 5 || type == 6))
                {
                    if (vStr == null)
                    {
                        vStr = "NULL";
                    }
                    else
                    {
                        vStr = "\"" + vStr + "\"";
                    }
                }

                // LIKE and NOT LIKE become "~" and "!~" through ToJqlOperator. A value that passes
                // Kp is written as NULL.
                q.gh(GetClauseName(column)).gh(" ").gh(ToJqlOperator(jqlOperator)).gh(" ").gh(StringHelpers.Kp(vStr) ? "NULL" : vStr);
            }

            return q.ToString();
        }

        /// <summary>
        /// Converts a SQL-style LIKE value into a JQL text pattern. Leading "%" characters are
        /// stripped while more than one character remains. All 18 ReservedChars are removed,
        /// including any "*" or "?" the caller typed. Ur then receives the pairs ("_", "?") and
        /// ("%", "*").
        /// </summary>
        private string ToWildcardPattern(string val)
        {
            while (val.StartsWith("%") && val.Length > 1)
            {
                val = StringHelper.H(val, 1);
            }
            val = RemoveReservedChars(val);
            //https://confluence.atlassian.com/jirasoftwarecloud/search-syntax-for-text-fields-946236086.html
            //https://developer.atlassian.com/cloud/jira/platform/rest/#api-api-2-search-get
            val = StringHelpers.Ur(StringHelpers.Ur(val, "_", "?"), "%", "*");
            // The pattern always ends in "*". For example, "abc" becomes "abc*", while a value
            // that already ends in "*" is left alone.
            if (!val.EndsWith("*")) val += "*";
            // When any character has a code point of 128 or more (for example "é", which is 233),
            // the "*" characters go through Ur with "\"*" and then EscapeWildcards.
            if (this.HasNonAscii(val))
            {
                val = StringHelpers.Ur(val, "*", "\"*");
                val = EscapeWildcards(val);
            }
            return val;
        }

        /// <summary>
        /// Chooses how a DateTime comparison is rendered. Lists go to FormatDateList. For columns
        /// flagged other:forceExecModel, &gt; and &gt;= shift the value by +1 day and &lt; and
        /// &lt;= shift it by -1 day. EQUAL becomes a two-day range. Everything else is formatted
        /// unshifted, as "yyyy-MM-dd HH:mm" in timeZoneId.
        /// </summary>
        private string FormatDateTimeValue(string value, OperatorKind op, FilterContext values, ColumnMetadata column, TextBuffer q)
        {
            if (op == OperatorKind.IN || op == OperatorKind.NOT_IN)
            {
                return this.FormatDateList(false, op, values, column, q);
            }
            else
            {
                bool onlyDateMode = StringHelpers.tn(column.GetAttribute("other:forceExecModel"), false);
                if ((op == OperatorKind.BIGGER_EQUAL || op == OperatorKind.BIGGER) && onlyDateMode)
                {
                    return FormatDate(value, 1, "yyyy-MM-dd HH:mm", true);
                }
                else if ((op == OperatorKind.SMALLER_EQUAL || op == OperatorKind.SMALLER) && onlyDateMode)
                {
                    //Worklog&Audit Don't support datetime filter precisely. We give a time range to ensure the expected data returned.
                    return FormatDate(value, -1, "yyyy-MM-dd HH:mm", true);
                }
                else if (op == OperatorKind.EQUAL)
                {
                    // The range text is also written into q, and its ToString is returned.
                    // BuildComparison returns this value directly for EQUAL.
                    return AppendDateRange(value, q, column).ToString();
                }
            }

            return FormatDate(value, 0, "yyyy-MM-dd HH:mm", true);
        }

        /// <summary>
        /// Date-only values use "yyyy-MM-dd" with no zone conversion, while DateTime values are
        /// converted to timeZoneId. Lists go through FormatDateList in date-only mode.
        /// </summary>
        private string FormatDateValue(OperatorKind op, FilterContext values, ColumnMetadata column, TextBuffer q)
        {
            if (op != OperatorKind.IN && op != OperatorKind.NOT_IN)
            {
                return FormatDate(values.Ps(), 0, "yyyy-MM-dd", false);
            }
            return this.FormatDateList(true, op, values, column, q);
        }

        private string FormatDate(string value, int days, string format, bool convertZone)
        {
            return ShiftAndFormatDate(value, days, 0, format, convertZone);
        }

        /// <summary>
        /// Parses the value with DateFormatter.D, then applies the whole-day shift through AddDays,
        /// which corrects times that fall into a local daylight-saving gap. Any offset goes through
        /// Q. Zone conversion uses timeZoneId, which defaults to "GMT".
        /// </summary>
        private string ShiftAndFormatDate(string value, int days, int offset, string format, bool convertZone)
        {
            DateFormatter date = DateFormatter.D(value, false, true);
            if (days != 0)
            {
                AddDays(date, days);
            }
            if (offset != 0) date.Q(offset);
            if (convertZone)
            {
                return DateFormatter.U(date, this.timeZoneId).Ov(format);
            }
            else
            {
                return date.Ov(format);
            }
        }

        /// <summary>
        /// Turns an equality on a DateTime into an exclusive window from one day before to one day
        /// after the value. Both bounds use "yyyy-MM-dd HH:mm" converted to timeZoneId. The result
        /// has the form (name &gt; "low" AND name &lt; "high"), with the clause name used twice.
        /// </summary>
        private TextBuffer AppendDateRange(string value, TextBuffer buffer, ColumnMetadata column)
        {
            string s = "({0} > \"{1}\" AND {0} < \"{2}\")";
            string[] b = new string[] { GetClauseName(column), FormatDate(value, -1, "yyyy-MM-dd HH:mm", true), FormatDate(value, 1, "yyyy-MM-dd HH:mm", true) };
            buffer.gh(StringHelpers.VZ(s, b));
            return buffer;
        }

        /// <summary>
        /// Applies only to the Issues entity or when fieldsDisabled is set. It is true when
        /// C(parameters) has more than 5000 characters, or, with fetchAllPages set, when W() of
        /// dhr.yI() exceeds 30. BuildUrl then switches to a JSON body.
        /// </summary>
        public bool NeedsMultiplePages()
        {
            if (StringHelpers.tQ("Issues", this.dhs) || this.fieldsDisabled)
            {
                if (FieldRegistry.C(this.parameters).Length > 5000)
                {
                    return true;
                }
                else if (this.fetchAllPages)
                {
                    return this.dhr.yI().W() > 30;
                }
            }
            return false;
        }

        /// <summary>
        /// Lists, per entity, the columns handed to a CombinationBuilder. The second array passed
        /// to AddGroup names the other columns given alongside that one. BuildRowValues removes
        /// each column it builds a value for and, on insert, calls BuildCombinations. Unknown
        /// entities get an empty builder.
        /// </summary>
        protected internal static CombinationBuilder GetFieldSpec(string entity, bool useAccountIds)
        {
            CombinationBuilder nza = new CombinationBuilder();
            if (StringHelpers.tQ("Projects", entity))
            {
                nza.AddGroup("Key");
                nza.AddGroup("Name");
                nza.AddGroup("ProjectTypeKey");
                if (useAccountIds)
                {
                    nza.AddGroup("LeadAccountId");
                }
                else
                {
                    nza.AddGroup("LeadAccountName");
                }
            }
            else if (StringHelpers.tQ("ProjectComponents", entity))
            {
                nza.AddGroup("ProjectKey");
            }
            else if (StringHelpers.tp(new string[] { "ProjectRoleActors", "RoleActors" }, entity))
            {
                // useAccountIds receives UsesCursorPaging from BuildRowValues. It switches the
                // role-actor columns between account-id names and user or group names.
                if (useAccountIds)
                {
                    nza.AddGroup("ActorUserAccountId", new string[] { "ActorGroupGroupId", "ActorGroupName" });
                    nza.AddGroup("ActorGroupGroupId", new string[] { "ActorUserAccountId", "ActorGroupName" });
                    nza.AddGroup("ActorGroupName", new string[] { "ActorUserAccountId", "ActorGroupGroupId" });
                }
                else
                {
                    if (StringHelpers.tQ(entity, "ProjectRoleActors"))
                    {
                        nza.AddGroup("UserName", new string[] { "GroupName" });
                        nza.AddGroup("GroupName", new string[] { "UserName" });
                    }
                    else
                    {
                        nza.AddGroup("UserKey", new string[] { "GroupName" });
                        nza.AddGroup("GroupName", new string[] { "UserKey" });
                    }
                }
            }
            else if (StringHelpers.tQ("ProjectVersions", entity))
            {
                nza.AddGroup("ProjectId", new string[] { "ProjectKey" });
                nza.AddGroup("ProjectKey", new string[] { "ProjectId" });
            }
            else if (StringHelpers.tQ("Sprints", entity))
            {
                nza.AddGroup("OriginBoardId");
            }
            else if (StringHelpers.tQ("CustomFieldContext", entity))
            {
                nza.AddGroup("CustomFieldId");
            }
            return nza;
        }

        /// <summary>
        /// Maps only the two LIKE spellings to the JQL text operators "~" and "!~". Every other
        /// operator text is returned unchanged.
        /// </summary>
        private string ToJqlOperator(string oper)
        {
            if (StringHelpers.tQ(oper, "LIKE")) return "~";
            if (StringHelpers.tQ(oper, "NOT LIKE")) return "!~";
            return oper;
        }

        /// <summary>
        /// Lists the entity and column pairs for which a read-only or single-entity filter does not
        /// set singleEntityRequired in AddFilter. Most entities here qualify for any column except
        /// "id". Comments, worklogs, watchers and votes qualify only for issueid or accountid.
        /// Epics qualify only for boardid, and permissiongrants only for permissionschemeid.
        /// </summary>
        private bool CanUseJql(string name)
        {
            if (StringHelpers.tQ("roles", this.dhs)
                                || StringHelpers.tQ("projectroles", this.dhs)
                                || (StringHelpers.tQ("projectcomponents", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("projectversions", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("boardsprints", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("sprintissues", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("boardissues", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("issuechangelogs", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("customfieldcontext", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("workflows", this.dhs) && !StringHelpers.tQ(name, "id"))
                                || (StringHelpers.tQ("comments", this.dhs) && StringHelpers.tQ(name, "issueid"))
                                || (StringHelpers.tQ("worklogs", this.dhs) && StringHelpers.tQ(name, "issueid"))
                                || (StringHelpers.tQ("watchers", this.dhs) && StringHelpers.tQ(name, "issueid"))
                                || (StringHelpers.tQ("watchers", this.dhs) && StringHelpers.tQ(name, "accountid"))
                                || (StringHelpers.tQ("votes", this.dhs) && StringHelpers.tQ(name, "issueid"))
                                || (StringHelpers.tQ("votes", this.dhs) && StringHelpers.tQ(name, "accountid"))
                                || (StringHelpers.tQ("epics", this.dhs) && StringHelpers.tQ(name, "boardid")))
            {
                return true;
            }
            return StringHelpers.tQ("permissiongrants", this.dhs) && StringHelpers.tQ(name, "permissionschemeid");
        }

        /// <summary>
        /// Adds the entries that depend on the request mode. In query mode it adds the jql, fields
        /// and paging entries. In other modes it builds Rows through BuildRowValues. It then
        /// applies user-entity parameter rules and the notifyUsers flag. BuildUrl calls it after
        /// ResolveRoutes, so none of these entries affect route selection.
        /// </summary>
        private void PrepareParameters()
        {

            //Decide if need to conver the query from regular URL mode to JQL mode
            if (base.s == QueryMode.query)
            {
                if (this.useRawFields)
                {
                    // The entity condition goes in before the sort, so any ORDER BY stays at the
                    // end of the JQL.
                    this.AddEntityCondition(this.jql);
                    // An upper-cased copy is searched for " ORDER BY", so JQL that already carries
                    // a sort, such as raw text from a "jql"-typed column, is not given a second
                    // one.
                    string s = this.jql.ToString().ToUpper();
                    if (!s.Contains(" ORDER BY"))
                    {
                        string sortString = this.orderBy.ToString();
                        // With useDefaultOrder on (the default) and no sort from AppendOrderBy,
                        // "ORDER BY id ASC" is added so paging runs over a fixed order.
                        if (this.useDefaultOrder && StringHelpers.Kp(sortString))
                        {
                            this.jql.gh(" ").gh("ORDER BY id ASC");
                        }
                        else if (!StringHelpers.Kp(sortString))
                        {
                            this.jql.gh(" ").gh(sortString);
                        }
                    }
                    if (this.jql.W() > 0) this.parameters.Add(new QueryParameter("jql", this.jql.ToString()));

                    if (StringHelpers.tQ(this.dhs, "issues") || this.fieldsDisabled || StringHelpers.tQ(this.dhs, "SprintIssues") || StringHelpers.tQ(this.dhs, "BoardIssues"))
                    {
                        // fieldsApplied is cleared once the fields entry is added, so
                        // IsFieldsApplied reports false after BuildUrl for these entities.
                        this.fieldsApplied = false;
                        this.parameters.Add(new QueryParameter("fields", this.fieldList));
                    }
                }

                if (StringHelpers.tQ(this.dhs, "Groups"))
                {
                    // Groups always requests a fixed page size of "1000" and never sends an offset
                    // key.
                    this.parameters.Add(new QueryParameter("maxResults", "1000"));
                }
                //WorklogDeleted and FiltersUsers ignore paging. 
                else if (StringHelpers.tp(new string[]{ "WORKLOGDELETED", "FILTERSUSERS"}, this.dhs.ToUpper()))
                {
                    //do nothing
                }
                else
                {
                    // Most entities page with "maxResults" and "startAt". Audit uses "limit" and
                    // "offset". The offset value is dhw.
                    string key1 = "maxResults", key2 = "startAt";

                    if (StringHelpers.tQ(this.dhs, "Audit"))  //Audit log uses special limit and offset
                    {
                        key1 = "limit";
                        key2 = "offset";
                    }
                    else if (StringHelpers.tQ(this.dhs, "Workflows"))
                    {
                        // For Workflows, base.U is set to 50 before the tV call, which receives
                        // base.U as its second argument.
                        base.U = 50; // don't know how this actually relates to pagination so can't arbitrarily increase.
                    }
                    base.U = StringHelpers.tV(this.maxResultsText, base.U);    //try to save some memory and time
                    this.parameters.Add(new QueryParameter(key1, (base.U).ToString()));
                    // The offset key is left out only when cursor paging and the new search
                    // endpoint are both on. In that case BuildUrl's nextPageToken does the paging.
                    if (!(this.UsesCursorPaging && useNewSearchEndpoint)) this.parameters.Add(new QueryParameter(key2, this.dhw));
                }
            }
            else
            {
                this.BuildRowValues(base.s == QueryMode.insert);
            }

            if (base.s == QueryMode.query)
            {  //only due when we are reading it.
                if (StringHelpers.tp(new string[] { "Users", "GroupsUsers", "IssuesUsers", "ProjectsUsers" }, this.dhs))
                {
                    // When no group parameter is present, "username" with "." is added unless one
                    // exists or cursor paging is on. When a group parameter is present, "username"
                    // is removed.
                    if (!this.HasParameter("groupname") && !this.HasParameter("groupId"))
                    {
                        if (!this.HasParameter("username") && !UsesCursorPaging) this.parameters.Add(new QueryParameter("username", "."));
                    }
                    else
                    {
                        // A group filter combined with issueKey or projectKey records a notice and
                        // drops both group parameters, so those filters are left for local
                        // evaluation.
                        if (this.HasParameter("issueKey") || this.HasParameter("projectKey"))
                        {
                            this.dhx.Add(new FilterNotice(NoticeCodes.w, NoticeKind.comment));
                            this.RemoveParameter("groupname");
                            this.RemoveParameter("groupId");
                        }
                        this.RemoveParameter("username");
                    }
                    // An issueKey or projectKey search without accountId or query gets "query"
                    // with "*".
                    if ((this.HasParameter("issueKey") || this.HasParameter("projectKey")) && !this.HasParameter("accountId") && !this.HasParameter("query"))
                    {
                        this.parameters.Add(new QueryParameter("query", "*"));
                    }
                }
            }
            // "notifyUsers=false" is sent only when notifyUsers was turned off, and only for
            // Issues updates or any Worklogs write.
            if (!notifyUsers && ((StringHelpers.tQ(this.dhs, "Issues") && base.s == QueryMode.update) || (StringHelpers.tQ(this.dhs, "Worklogs") && base.s != QueryMode.query)))
            {
                this.parameters.Add(new QueryParameter("notifyUsers", "false"));
            }
        }

        /// <summary>
        /// Adds an entity-specific condition for child entities read through the issue search, such
        /// as requiring issues that have attachments, worklogs, versions or components. When jql
        /// already has text, "(" goes in through sM at index 0, followed by ") AND " and the
        /// condition, so the earlier filter is grouped before the AND.
        /// </summary>
        private void AddEntityCondition(TextBuffer query)
        {
            string condition;
            if (StringHelpers.tQ(this.dhs, "Attachments"))
            {
                condition = "attachments IS NOT EMPTY";
            }
            else if (StringHelpers.tQ(this.dhs, "Worklogs"))
            {
                condition = "timespent IS NOT EMPTY";
            }
            else if (StringHelpers.tQ(this.dhs, "IssueAffectedVersions"))
            {
                condition = "affectedVersion IS NOT EMPTY";
            }
            else if (StringHelpers.tQ(this.dhs, "IssueComponents"))
            {
                condition = "component IS NOT EMPTY";
            }
            else if (StringHelpers.tQ(this.dhs, "IssueSubtasks"))
            {
                condition = "issuetype NOT IN subtaskIssueTypes()";
            }
            else if (StringHelpers.tQ(this.dhs, "IssueFixVersions"))
            {

                condition = "fixVersion is not EMPTY";
            }
            else if (StringHelpers.tQ(this.dhs, "Comments"))
            {
                condition = "(comment ~ \"a*\" OR comment !~ \"a*\")";
            }
            else if (UsesCursorPaging && useNewSearchEndpoint && query.W() == 0)
            {
                condition = "id is not EMPTY";
            } else {
                return;
            }

            if (query.W() > 0)
                query.sM(0, "(").gh(") AND ").gh(condition);
            else
                query.gh(condition);
        }

        /// <summary>
        /// Picks the path for the entity and mode. JiraRouteTable builds its table from four flags:
        /// cursor paging, whether any parameters or mirror entries exist, whether Users or
        /// IssuesUsers carry issueKey or projectKey, and the new-endpoint flag. Entities with no
        /// table entry fall back to the search route. A listed entity with no route for base.s
        /// throws.
        /// </summary>
        private string[] ResolveRoutes(string entity)
        {
            bool hasSubColumns = this.parameters.IN() != 0
                                || this.dht.U() != 0;

            bool usersWithSearchingParams = (StringHelpers.tQ(entity, "Users") || StringHelpers.tQ(entity, "IssuesUsers"))
                                && (this.HasParameter("issueKey") || this.HasParameter("projectKey"));


            JiraRouteTable q = new JiraRouteTable();
            q.BuildRoutes(this.UsesCursorPaging, hasSubColumns, usersWithSearchingParams, this.useNewSearchEndpoint);
            ErrorPathMap<QueryMode, string[]> tuple = q.Routes.R(entity.ToLower());
            string[] result;

            if (tuple == null)
            {
                // The fallback route appends "?fields=", the entity name and fieldList, unless
                // fieldsDisabled is set.
                string path = this.UsesCursorPaging && this.useNewSearchEndpoint ? "search/jql" : "search";
                if (this.fieldsDisabled)
                {
                    result = new string[] { path };
                }
                else
                {
                    result = new string[] { path + "?fields=" + entity + "," + this.fieldList};
                }
            }
            else
            {
                result = tuple.R(base.s);
                if (result == null)
                {
                    string oper = FieldRegistry.BA(base.s);
                    // The error names the operation text from BA and the entity. 393217 is passed
                    // as is.
                    throw JiraErrors.CreateError(393217, "The \"{0}\" operation is not supported for the \"{1}\" entity!", new object[] { oper, entity });
                }
            }

            // FiltersUsers never requires a single entity, clearing any flag AddFilter set during
            // filter building.
            if (StringHelpers.tQ(entity, "FiltersUsers"))
            {
                this.singleEntityRequired = false;
            }

            return result;
        }

        /// <summary>
        /// Keeps every character that is not one of the 18 ReservedChars, in its original order.
        /// Each kept character is passed to w.gh.
        /// </summary>
        private string RemoveReservedChars(string v)
        {
            TextBuffer w = new TextBuffer();
            char[] c = v.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                char d = c[i];
                bool excl = false;
                foreach (char w2 in ReservedChars)
                {
                    if (w2 == d)
                    {
                        excl = true;
                        break;
                    }
                }
                if (!excl) w.gh(d);
            }
            return w.ToString();
        }

        private string EscapeWildcards(string v)
        {
            TextBuffer w = new TextBuffer();
            char[] c = v.ToCharArray();
            for (int i = 0; i < c.Length; i++)
            {
                char d = c[i];
                if (d == '*')
                {
                    w.gh("\\u002a");
                }
                else if (d == '?')
                {
                    w.gh("\\u003f");
                }
                else if (d == '"')
                {
                    w.gh("\\u005c");
                }
                else
                {
                    w.gh(d);
                }
            }
            return w.ToString();
        }

        /// <summary>
        /// Returns false when parameters is null or IN() is 0. Otherwise each entry's w is tested
        /// against name with tQ.
        /// </summary>
        private bool HasParameter(string name)
        {
            if (this.parameters != null && this.parameters.IN() > 0)
            {
                foreach (QueryParameter parameter in this.parameters)
                {
                    if (StringHelpers.tQ(parameter.w, name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Calls RemoveAt on entries whose w passes tQ with name.
        /// </summary>
        private void RemoveParameter(string name)
        {
            if (this.parameters != null && this.parameters.IN() > 0)
            {
                for (int i = 0; i < this.parameters.IN(); i++)
                {
                    if (StringHelpers.tQ(this.parameters.Ik(i).w, name))
                    {
                        this.parameters.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Entries added here before BuildUrl count toward ResolveRoutes' sub-column flag and may
        /// appear in the JSON body.
        /// </summary>
        public void AddParameter(QueryParameter parameter)
        {
            this.parameters.Add(parameter);
        }

        /// <summary>
        /// Builds the write payload. Each column value is read into a FilterContext through um.
        /// Values of path columns (from IsPathParameter) become QueryParameter entries. Other
        /// non-auto-increment columns become ResultRow entries in Rows. DateTime values (GetSize 6)
        /// are reformatted first. resultSource defaults to dhr.yI() when SetResultSource was not
        /// called.
        /// </summary>
        private void BuildRowValues(bool isInsert)
        {
            if (this.resultSource == null)
            {
                this.resultSource = this.dhr.yI();
            }
            CombinationBuilder spec = GetFieldSpec(this.dhs, this.UsesCursorPaging);
            foreach (IResultItem column in this.resultSource)
            {
                FilterContext cs = new FilterContext();
                FieldRegistry.um((IIssueSource)column.yF(), cs);

                JqlSearchBuilder.ResultRow kind = new JqlSearchBuilder.ResultRow();
                ColumnMetadata ct = FieldRegistry.Z(column.R(), base.c);
                kind.Definition = ct;

                if (this.IsPathParameter(dhr.m(), ct.GetDataTypeName()) && !StringHelpers.Kp(cs.o))
                {
                    this.parameters.Add(new QueryParameter(ct.GetDataTypeName(), cs.o));
                }
                else
                {
                    if (!ct.IsAutoIncrement())
                    {
                        // A sprint insert skips its State column entirely, so it adds neither a
                        // row nor a spec.Remove call.
                        if (StringHelpers.tQ(this.dhs, "sprints")
                            && base.s == QueryMode.insert
                            && StringHelpers.tQ("State", ct.GetDataTypeName()))
                        {
                            //ignore the State column. Use RESTful API to change its valued.                            
                        }
                        else
                        {
                            if (ct.GetSize() == 6 && !StringHelpers.Kp(cs.o))
                            {
                                // Worklog Started, sprint dates and datetime custom fields use
                                // "yyyy-MM-dd'T'HH:mm:ss.fffzzz" without zone conversion. The zzz
                                // specifier yields an offset such as +05:00, and the next lines
                                // call StringHelper.H and Y around its last ":".
                                if ((StringHelpers.tQ(this.dhs, "worklogs") && StringHelpers.tQ(ct.GetDataTypeName(), "Started"))
                                    || StringHelpers.tQ(this.dhs, "sprints")
                                    || StringHelpers.tQ(ct.GetAttribute("other:customFieldType"), "datetime"))
                                {
                                    string t = FormatDate(cs.o, 0, "yyyy-MM-dd'T'HH:mm:ss.fffzzz", false);
                                    if (StringHelper.H(t, t.Length - 4).Contains(":"))
                                    {
                                        t = StringHelper.Y(t, 0, t.LastIndexOf(":")) + StringHelper.H(t, t.LastIndexOf(":") + 1);
                                    }
                                    cs.o = t;
                                }
                                else
                                {
                                    // Other DateTime columns use "yyyy-MM-dd HH:mm", converted to
                                    // timeZoneId.
                                    cs.o = FormatDate(cs.o, 0, "yyyy-MM-dd HH:mm", true);
                                }
                            }
                            // The column is removed from the spec before the value check below, so
                            // it counts as supplied even when its row is then skipped.
                            spec.Remove(ct.GetDataTypeName());
                            // A row is kept when the value fails the Kp test, for any update or
                            // delete, or for the Products column on the user entities.
                            if (!StringHelpers.Kp(cs.o) || isInsert == false || (StringHelpers.tp(new string[] { "Users", "IssuesUsers", "ProjectsUsers" }, this.dhs) && (StringHelpers.tQ(column.R(),"Products"))))
                            {
                                //EvdeFen may give us some default values which are not filled by user,skip these columns,Since JIRA will throw 400 error
                                kind.SetValue(cs.o);
                                this.Rows.Add(kind);
                            }
                        }
                    }
                }
            }
            // Combinations are built only for inserts, after every column has been removed from
            // spec.
            if (base.s == QueryMode.insert)
            {
                spec.BuildCombinations();

            }
        }

        /// <summary>
        /// Lists the columns that are sent as URL parameters for the given entity rather than as
        /// row values. IssueId and IssueKey are path columns only for Comments, Worklogs,
        /// IssueFixVersions and Attachments. Any entity not listed has no path columns.
        /// </summary>
        private bool IsPathParameter(string entity, string column)
        {
            if (StringHelpers.Un(new string[] { "Comments", "Worklogs", "IssueFixVersions", "Attachments" }, entity, true))
            {
                return StringHelpers.Un(new string[] { "IssueId", "IssueKey" }, column, true);
            }
            else if (StringHelpers.tQ("IssueCustomFieldOptions", entity))
            {
                return StringHelpers.Un(new string[] { "Context", "CustomFieldId" }, column, true);
            }
            else if (StringHelpers.tQ("RoleActors", entity))
            {
                return StringHelpers.tQ("RoleId", column);
            }
            else if (StringHelpers.tQ("ProjectRoleActors", entity))
            {
                return StringHelpers.Un(new string[] { "RoleId", "ProjectId","ProjectKey" }, column, true);
            }
            return false;
        }

        /// <summary>
        /// In DateTime mode, each IN value becomes an AppendDateRange window written into buffer,
        /// with " OR " between windows. Every other case renders a quoted list. Each value is
        /// formatted as "yyyy-MM-dd" without zone conversion for Date, or as "yyyy-MM-dd HH:mm" in
        /// timeZoneId for DateTime.
        /// </summary>
        private string FormatDateList(bool dateOnly, OperatorKind op, FilterContext values, ColumnMetadata column, TextBuffer buffer)
        {
            //Date Type need extra process
            if (op == OperatorKind.IN && !dateOnly)
            {
                string total = "";
                int amount = values.Pq().IN();
                for (int i = 0; i < amount; i++)
                {
                    string input = values.Pq().Ik(i);
                    total = AppendDateRange(input, buffer, column).ToString();
                    if (i != amount - 1)
                    {
                        buffer.gh(" OR ");
                    }
                }
                return total;
            }
            else
            {
                TextBuffer total = new TextBuffer();
                // The list opens with "(\"", later values start with ",\"", each value ends with
                // "\"", and ")" closes it.
                total.gh("(\"");
                bool first = true;
                foreach (string raw in values.Pq())
                {
                    string input = raw;
                    if (!first)
                    {
                        total.gh(",\"");
                    }
                    if (dateOnly)
                    {
                        input = FormatDate(input, 0, "yyyy-MM-dd", false);
                    }
                    else
                    {
                        input = FormatDate(input, 0, "yyyy-MM-dd HH:mm", true);
                    }
                    total.gh(input).gh("\"");
                    first = false;
                }
                return total.gh(")").ToString();
            }
        }

        /// <summary>
        /// Chooses the JQL field name in priority order: other:cfclause, then other:urlname, then
        /// the data type name.
        /// </summary>
        private string GetClauseName(ColumnMetadata column)
        {
            if (!StringHelpers.Kp(column.GetAttribute("other:cfclause")))
            {
                return column.GetAttribute("other:cfclause");
            }
            else if (!StringHelpers.Kp(column.GetAttribute("other:urlname")))
            {
                return column.GetAttribute("other:urlname");
            }
            else
            {
                return column.GetDataTypeName();
            }
        }

        /// <summary>
        /// URL parameters never use other:cfclause. They use other:urlname when set, otherwise the
        /// data type name.
        /// </summary>
        private string GetParameterName(ColumnMetadata column)
        {
            string w;
            if (!StringHelpers.Kp(column.GetAttribute("other:urlname")))
            {
                w = column.GetAttribute("other:urlname");
            }
            else
            {
                w = column.GetDataTypeName();
            }
            return w;
        }

        /// <summary>
        /// Writes each parameter under "/JSON/" plus its name. "fields" is first converted to an
        /// array text and written with JsonKind.W. "maxResults" and "startAt" use JsonKind.d, and
        /// every other entry uses JsonKind.l.
        /// </summary>
        private string BuildJsonBody(EntryList<QueryParameter> parameterList)
        {
            JsonBuilder ue = new JsonBuilder();
            foreach (QueryParameter param in parameterList)
            {
                string b = param.w;
                string c = param.G;
                if (StringHelpers.tQ(b, "fields"))
                {
                    c = this.ToJsonArray(c);
                    ue.Q("/JSON/" + b, c, JsonKind.W);
                }
                else if (StringHelpers.tQ(b, "maxResults") || StringHelpers.tQ(b, "startAt"))
                {
                    ue.Q("/JSON/" + b, c, JsonKind.d);
                }
                else
                {
                    ue.Q("/JSON/" + b, c, JsonKind.l);
                }
            }

            return ue.ToString();
        }

        /// <summary>
        /// Splits a comma list into quoted array text: a,b becomes ["a","b"]. A null list
        /// concatenates as empty text, giving [""].
        /// </summary>
        private string ToJsonArray(string list)
        {
            string i = "[\"" + list + "\"]";
            i = i.Replace(",", "\",\"");
            return i;
        }

        /// <summary>
        /// A null string counts as ASCII. Each index is passed to char.ConvertToUtf32, and the
        /// first code point of 128 or more returns true.
        /// </summary>
        private bool HasNonAscii(string v)
        {
            if (v == null) return false;
            int i = 0;
            while (i < v.Length)
            {
                if (char.ConvertToUtf32(v, i) >= 128) {
                    return true;
                }
                i++;
            }
            return false;
        }

        public bool IsFieldsDisabled()
        {
            return this.fieldsDisabled;
        }

        public bool IsFieldsApplied()
        {
            return this.fieldsApplied;
        }

        public bool IsSingleEntityRequired()
        {
            return this.singleEntityRequired;
        }

        /// <summary>
        /// requestBody is set only when BuildUrl took the multi-page branch. Otherwise it keeps its
        /// initial "".
        /// </summary>
        public string GetPlaceholder()
        {
            return this.requestBody;
        }

        public SearchContext GetContext()
        {
            return this.dhr;
        }

        public bool HasListFilter()
        {
            return this.hasListFilter;
        }

        public void SetResultSource(IRecordSource<IResultItem> v)
        {
            this.resultSource = v;
        }

        public void SetFieldsDisabled(bool v)
        {
            this.fieldsDisabled = v;
        }

        public void SetFieldsApplied(bool v)
        {
            this.fieldsApplied = v;
        }

        public void SetFetchAllPages(bool v)
        {
            this.fetchAllPages = v;
        }

        public void SetNotifyUsers(bool v)
        {
            this.notifyUsers = v;
        }

        /// <summary>
        /// disabled, like useRawFields, sends TryBuildWhere down the JQL-building path.
        /// </summary>
        public void SetDisabled(bool v)
        {
            this.disabled = v;
        }

        public void SetUseNewSearchEndpoint(bool v)
        {
            this.useNewSearchEndpoint = v;
        }

        /// <summary>
        /// Used by every zone-converting date format in this class. The default is "GMT".
        /// </summary>
        public void SetTimeZoneId(string v)
        {
            this.timeZoneId = v;
        }

        public void SetUseDefaultOrder(bool v)
        {
            this.useDefaultOrder = v;
        }

        public void SetNextPageToken(string v)
        {
            this.nextPageToken = v;
        }

        public void SetUseRawFields(bool v)
        {
            this.useRawFields = v;
        }

        /// <summary>
        /// The parameter value becomes strictMode, which IsOperatorSupported and CanCombine read.
        /// </summary>
        public void SetStrictMode(bool inMemoryFiltering)
        {
            this.strictMode = inMemoryFiltering;
        }

        /// <summary>
        /// Shifts the date by whole days through K. When the shifted time is invalid in the
        /// machine's local zone (inside a daylight-saving gap), the rule whose DateStart and
        /// DateEnd strictly enclose it supplies DaylightDelta. That delta is added for forward
        /// shifts and subtracted otherwise. This uses TimeZoneInfo.Local, not timeZoneId.
        /// </summary>
        private DateFormatter AddDays(DateFormatter date, int days)
        {
            date.K(days);
            //When we add days with Time shows inconsist with JIRS on Daylight Time
            DateTime time = date.bm();
            TimeZoneInfo localZone = TimeZoneInfo.Local;
            if (localZone.IsInvalidTime(time))
            {
                TimeZoneInfo.AdjustmentRule[] rules = localZone.GetAdjustmentRules();
                foreach (TimeZoneInfo.AdjustmentRule rule in rules)
                {
                    if (time > rule.DateStart && time < rule.DateEnd)
                    {
                        date.S(time.Add(days > 0 ? rule.DaylightDelta : -rule.DaylightDelta));
                        break;
                    }
                }
            }
            return date;
        }

        /// <summary>
        /// Defaults to true. Only a false value makes PrepareParameters add the "notifyUsers"
        /// entry.
        /// </summary>
        private bool notifyUsers = true;
        /// <summary>
        /// One column value for a write request, built by BuildRowValues and collected in Rows.
        /// </summary>
        public sealed class ResultRow
        {
            /// <summary>
            /// When Definition's GetSize() is 3, the value goes through KB before it is stored.
            /// </summary>
            public void SetValue(string value)
            {
                if (this.Definition != null && this.Definition.GetSize() == 3)
                {
                    value = StringHelpers.KB(value);
                }
                this.Value = value;
            }

            public ColumnMetadata Definition = null;
            public string Value = "";

            public ResultRow() { this.Value = ""; this.Definition = null; }
        }
        public EntryList<JqlSearchBuilder.ResultRow> Rows = new EntryList<ResultRow>();
        /// <summary>
        /// Starts as "" and is set to "/json/values" by AddFilter for group filters on user
        /// entities.
        /// </summary>
        protected internal string ResultPath = "";
        /// <summary>
        /// The ordered request parameters. Filters add to it first, then PrepareParameters, then
        /// BuildUrl's nextPageToken. Its order is the order rendered into the query string or JSON
        /// body.
        /// </summary>
        private readonly EntryList<QueryParameter> parameters = new EntryList<QueryParameter>();
        /// <summary>
        /// Set by AddFilter for read-only or single-entity filters not covered by CanUseJql, and
        /// cleared for FiltersUsers in ResolveRoutes.
        /// </summary>
        private bool singleEntityRequired = false;
        private bool fieldsApplied = false;
        private bool fetchAllPages = false;
        private string requestBody = "";
        private IRecordSource<IResultItem> resultSource = null;
        /// <summary>
        /// Selects JQL building in TryBuildWhere and the jql and fields entries in
        /// PrepareParameters. ApplyOptions can force it on.
        /// </summary>
        private bool useRawFields = false;
        /// <summary>
        /// The JQL built by TryBuildWhere. PrepareParameters adds the entity condition and sort
        /// before sending it as "jql".
        /// </summary>
        private readonly TextBuffer jql = new TextBuffer();
        private string fieldList = null; //Fields used to replace '*all' in the search endpoint
        private bool disabled = false;
        /// <summary>
        /// The sort clause from AppendOrderBy. It is merged into jql only in raw-fields query mode.
        /// </summary>
        private readonly TextBuffer orderBy = new TextBuffer();
        private string timeZoneId = "GMT";
        private bool useDefaultOrder = true;
        private string maxResultsText = "";
        private bool useNewSearchEndpoint = false;
        private string nextPageToken = null;
        /// <summary>
        /// Set when JQL building combines restricted logic or uses a restricted operator, and never
        /// cleared afterwards.
        /// </summary>
        private bool hasListFilter = false;
        
        /// <summary>
        /// Characters stripped from LIKE values before the "_" and "%" wildcards are converted.
        /// </summary>
        private static char[] ReservedChars = new char[18] { '+', '-', '&', '!', '(', ')', '{', '}', '[', ']', '^', '~', '*', '?', '"', '/', ':', '\\' };
        /// <summary>
        /// Operator names compared with the BJ and BY text in IsRestrictedLogic and
        /// IsRestrictedOperator. These operators are the ones refused on strict-filtering columns
        /// in strict mode.
        /// </summary>
        private static string[] RestrictedOperators = new string[8] { "OR", "IN", "NOT_IN", "BIGGER", "SMALLER", "BIGGER_EQUAL", "SMALLER_EQUAL", "NOT_EQUAL" };
    }
}
