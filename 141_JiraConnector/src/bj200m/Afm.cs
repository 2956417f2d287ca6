/*
 * Turns a parsed query into a REST request: sz chooses the resource path, runs BuildParameters and
 * returns the finished URL, or stores a JSON body in postBody when W() allows a POST search. sz
 * reads state that the overridden hooks fill, so those hooks must run first: sQ fills fieldList
 * from the selected columns, sE fills orderBy from sort items, and yz and O fill jqlBuilder and
 * parameters from the WHERE tree. Any condition the endpoint cannot take is added to cve instead
 * of being sent. For writes, BuildUpdateParameters fills V with column values and uses Aft to
 * check the columns an insert must contain.
 */
using System;
using System.Linq;

namespace bj200m
{
    class Afm : AAL
    {
        /// <summary>
        /// Hides the inherited y, so an unqualified y in this class means this flag, while base.y
        /// is the string passed to GetPaths as the table name. The flag picks LeadAccountId over
        /// LeadAccountName for projects, stops the username placeholder for users, and is passed to
        /// Afc when paths are mapped.
        /// </summary>
        public new bool y;

        /// <summary>
        /// GetPaths runs before BuildParameters, so the path choice sees only the parameters added
        /// by conditions, not the paging ones added later.
        /// </summary>
        public override string sz()
        {
            string[] paths = GetPaths(base.y);
            BuildParameters();
            string url = yf.W(parameters, paths, true);
            //Now append the parameters to the URL
            if (W())
            {
                postBody = BuildJsonBody(parameters);
            }
            else
            {
                string query = yf.l(parameters);
                // When the path already carries a '?', the query is joined with '&' in front of
                // ULt.A(query, 1) rather than used as it stands, so a second '?' is not added.
                if (!tX.oP(query) && url.Contains("?"))
                    query = "&" + ULt.A(query, 1);

                url = url + query;
            }

            // The path half and the query half are rewritten with opposite space pairs ("+" to
            // "%20" before the '?', "%20" to "+" after it), and commas in the query end up as
            // upper-case "%2C". The query half is put back only when the split gives exactly two
            // parts.
            string[] parts = tX.uQ(url, "?");
            url = tX.Xm(parts[0], "+", "%20");
            if (parts.Length == 2)
            {
                string s = tX.Xm(parts[1], "%20", "+");
                s = tX.Xm(s, "%2c", "%2C");
                s = tX.Xm(s, ",", "%2C");
                url = url + "?" + s;
            }

            return url;
        }

        /// <summary>
        /// In JQL mode this turns on both buildJql and nestConditions before the base handling
        /// runs, so yz writes AND/OR nodes as parenthesised groups and TranslateComparison writes
        /// JQL text instead of URL parameters.
        /// </summary>
        public override void sp(gWS t)
        {
            if (useJql)
            {
                buildJql = true;
                nestConditions = true;
            }
            base.sp(t);
        }

        /// <summary>
        /// Builds fieldList as a comma-separated list. For each column it takes fieldName first,
        /// then urlname, and the column's own name only for pseudo columns; columns with none of
        /// these are left out. The count in ht decides whether a comma goes in front. Example:
        /// columns a, b, a give "a,b".
        /// </summary>
        public override void sQ(gWR<gWX> p)
        {
            ULc f = new ULc();
            UgZ<string, bool> ht = new UgZ<string, bool>();      //add the fields automatically only once
            foreach (gWX gwu in p)
            {
                if (gwu is gfR && !(gwu is gcn))
                {
                    gLA column = yf.h(gwu.c().ToLower(), base.B);
                    string fieldName = null;
                    if (!tX.oP(column.fr("other:fieldName")))
                        fieldName = column.fr("other:fieldName");
                    else if (!tX.oP(column.fr("other:urlname")))
                        fieldName = column.fr("other:urlname");
                    else if (tX.DG(column.fr("IsPseudoColumn"), false))
                        fieldName = column.M();
                    if (!tX.oP(fieldName))
                    {
                        if (!ht.ContainsKey(fieldName))
                        {
                            f.dJ(ht.P() != 0 ? "," + fieldName : fieldName);
                            //add the field to list to avoid duplicat append
                            ht.R(fieldName, true);
                        }
                    }
                }
            }
            fieldList = f.ToString();
        }

        /// <summary>
        /// Takes over a sort item only when its column has serversideOrderBy, and returns that flag
        /// so the caller knows whether the sort was handled. A custom-field column sorts by
        /// cfclause and any other column by urlname. The direction is ASC when q.P() is 0 and DESC
        /// otherwise.
        /// </summary>
        public override bool sE(gSR q)
        {
            gLA column = yf.h(q.t(), base.B);
            bool s = tX.DG(column.fr("other:serversideOrderBy"), false);
            if (s)
            {
                if (orderBy.l() > 0)
                    orderBy.dJ(", ");

                string type = (int)q.P() == 0 ? "ASC" : "DESC";
                if (!tX.oP(column.fr("other:customFieldType")))
                    orderBy.dJ(column.fr("other:cfclause")).dJ(" ").dJ(type);
                else if (!tX.oP(column.fr("other:urlname")))
                    orderBy.dJ(column.fr("other:urlname")).dJ(" ").dJ(type);

                if (orderBy.l() > 0)
                    orderBy.rO(0, "ORDER BY ");
            }
            return s;
        }

        /// <summary>
        /// With buildJql or nestConditions set, an AND/OR node (gfA) is written as "(" left
        /// separator right ")" by recursing into both sides, and the separator is written only
        /// after a left side that produced text. The result is true only when both sides were
        /// translated, so a partly translated subtree reports false. Every other node goes to the
        /// base implementation.
        /// </summary>
        public override bool yz(gWi root, geB<AAh> q, bool rX)
        {
            bool filter = (root is gfA && (buildJql || nestConditions));
            if (filter)
            {
                gfA node = (gfA)root;
                jqlBuilder.dJ("(");
                bool leftMatched = yz(node.P(), q, rX);
                gSe nodeType = node.j();
                if (leftMatched)
                {
                    if (nodeType == gSe.z)
                    {
                        jqlBuilder.dJ(" AND ");
                    }
                    else if (nodeType == gSe.b)
                    {
                        jqlBuilder.dJ("  OR ");
                    }
                }
                bool rightMatched = yz(node.e(), q, rX);
                if (rightMatched || leftMatched)
                {
                    // For an AND whose left side matched but whose right side did not, the
                    // trailing five-character " AND " is cut off again, so the group does not end
                    // with a dangling operator.
                    if (leftMatched && rightMatched || nodeType == gSe.z)
                    {
                        if (!rightMatched)
                            jqlBuilder.W(jqlBuilder.l() - 5);
                    }
                }
                jqlBuilder.dJ(")");
                return leftMatched && rightMatched;
            }
            else
            {
                return base.yz(root, q, rX);
            }
        }

        /// <summary>
        /// When the parameter's column is marked mirror, the comparison is also recorded in p under
        /// the lower-cased column name. The result of TranslateComparison tells the caller whether
        /// the endpoint took the condition.
        /// </summary>
        public override bool O(gtO e, hQ param, hQ val, bool rX, gWi whereNode)
        {
            bool mirror = tX.DG(param.N.fr("other:mirror"), false);
            if (mirror)
            {
                this.p.R(param.N.M().ToLower(), new AAh(param.e, val.e, e, param.N));
            }
            return TranslateComparison(e, param, val, rX, whereNode);
        }

        /// <summary>
        /// Translate an individual field comparison
        /// </summary>
        private bool TranslateComparison(gtO op, hQ param, hQ val, bool negated, gWi whereNode)
        {
            string valueToCompare = val.Ef();
            bool valueIsList = false;
            bool parameterSent = false;
            // For the list operators gtO.Y and gtO.R, the items are joined into a parenthesised
            // list and each item is quoted when the parameter's type n() is 16. Example: items a
            // and b give ("a","b") for type 16 and (a,b) otherwise.
            if (op == gtO.Y || op == gtO.R)
            {
                valueIsList = true;
                ULc list = new ULc("(");
                for (int index = 0; index < val.EV().fN(); index++)
                {
                    string item = val.EV().BQ(index);
                    if (index != 0)
                        list.dJ(",");
                    if (param.EH().n() == 16)
                        list.dJ("\"").dJ(item).dJ("\"");
                    else
                        list.dJ(item);
                }
                list.dJ(")");
                valueToCompare = list.ToString();
            }
            String supportedOperator = new gfm(null, op, null).LE();
            String defaultUrlValue = param.Ef();
            gLA column = yf.h(defaultUrlValue, base.B);
            bool peqc = tX.DG(column.fr("other:isQueryParameter"), false);

            bool supportedOperatorBool = false;
            // Operator support is checked only when the column lists supportedoperators, with
            // spaces turned into underscores before yf.Bp tests op. Without such a list the
            // operator counts as unsupported, so on the read path the condition goes to cve.
            if (param.N.fr("other:supportedoperators") != null)
            {
                String operatorSupport = tX.Xm(param.N.fr("other:supportedoperators"), " ", "_");
                supportedOperatorBool = yf.Bp(operatorSupport, op);
            }

            // Any cuy other than gcX.l is a write mode; BuildParameters sends those modes to
            // BuildUpdateParameters. Here only a gtO.G comparison on a column whose gg() is true,
            // or one flagged isCUDFilter, becomes a parameter, named by cudParameterName or else
            // the column name. Every other condition returns false.
            if (cuy != gcX.l)
            {
                /* Parameterized Queries... */
                bool cudParameter = (op == gtO.G && (column.gg() || tX.DG(param.EH().fr("other:isCUDFilter"), false)));
                if (cudParameter)
                {
                    parameters.Add(new tn(tX.Dp(column.fr("other:cudParameterName"), defaultUrlValue), valueToCompare, supportedOperator));
                    parameterSent = true;
                }
            }
            else
            {
                /* Default case... */
                if (supportedOperatorBool)
                {
                    // Three routes follow: JQL text in jqlBuilder, the single "query" parameter
                    // for pass-through columns (peqc), or a URL parameter named by the column's
                    // urlname.
                    if (buildJql)
                    {
                        parameterSent = AppendJqlCondition(op, negated, valueToCompare, valueIsList, defaultUrlValue, supportedOperator, column);
                    }
                    else if (peqc)
                    {
                        /* Set in the query because this is a pass-thru parameter... */
                        parameters.Add(new tn("query", valueToCompare, supportedOperator));
                        // parameterSent is false when the result still has to be filtered locally,
                        // so the caller keeps evaluating the condition itself.
                        parameterSent = !RequiresLocalFilter(column, op);
                    }
                    else
                    {
                        // The |= only ever turns singleEntityFilter on, so one matching condition
                        // marks the whole request. Filters that IsChildFilter reports never set
                        // it.
                        singleEntityFilter |= (column.gg() || tX.DG(param.EH().fr("other:isSingleEntityFilter"), false)) && !IsChildFilter(defaultUrlValue);
                        String name = GetUrlName(column);
                        // For Groups, a gtO.BT comparison or a negated gtO.BW is sent as
                        // "exclude". The negated gtO.BW case then returns false before any
                        // parameter is added.
                        if (tX.Dm(base.y, "Groups") &&
                            (op == gtO.BT || (op == gtO.BW && negated)))
                        {
                            name = "exclude";
                            if (op == gtO.BW && negated)
                            {
                                return false;
                            }
                        }

                        // A Users query filtered by GroupName stores "/json/values" in cyv, which
                        // is exposed as protected internal.
                        if (tX.Dm(base.y, "Users") && tX.Dm(defaultUrlValue, "GroupName"))
                        {
                            cyv = "/json/values";
                        }

                        // IssueId and IssueKey with gtO.G are sent under the column name itself
                        // rather than under its urlname.
                        if ((tX.Dm(defaultUrlValue, "IssueId") || tX.Dm(defaultUrlValue, "IssueKey")) && op == gtO.G)
                        {
                            parameters.Add(new tn(defaultUrlValue, valueToCompare, supportedOperator));
                        }
                        else
                        {
                            parameters.Add(new tn(name, valueToCompare, supportedOperator));
                        }
                        parameterSent = !RequiresLocalFilter(column, op);
                    }
                }
                else
                {
                    // An unsupported operator adds the whole WHERE node to cve with gLB.x, and
                    // parameterSent stays false.
                    cve.Add(new Aem(whereNode, gLB.x));
                }
            }

            return parameterSent;
        }

        /// <summary>
        /// True when the column sets forceExecModel or op is gtO.CB, the operator that gets the
        /// wildcard conversion in JQL. In either case an nh.e entry is added to cve, the same list
        /// that holds unsupported conditions.
        /// </summary>
        private bool RequiresLocalFilter(gLA column, gtO op)
        {
            bool forceLocalML = tX.DG(column.fr("other:forceExecModel"), false);
            bool localFilter = forceLocalML || op == gtO.CB;
            if (localFilter)
            {
                cve.Add(new Aem(nh.e, gLB.x));
            }

            return localFilter;
        }

        /// <summary>
        /// Writes one condition into jqlBuilder as "name op value " and returns true. A mirror
        /// column is the exception: it is sent as a parameter named tX.os(columnName) and returns
        /// false, so the condition is still evaluated by the caller.
        /// </summary>
        private bool AppendJqlCondition(gtO op, bool negated, string value, bool isList, string columnName, string operator_, gLA column)
        {
            if (negated && tX.Dm(operator_, "LIKE"))
            {
                operator_ = "NOT LIKE";
            }

            // A column named jql with gtO.G puts its value into the JQL unchanged, padded with
            // spaces, so callers can pass raw JQL.
            if (tX.Dm(columnName, "jql") && op == gtO.G)
            {
                jqlBuilder.dJ(" ").dJ(value).dJ(" ");
            }
            else if (tX.DG(column.fr("other:mirror"), false))
            {
                parameters.Add(new tn(tX.os(columnName), value));
            }
            else
            {
                // For gtO.CB, a LIKE pattern becomes a JQL wildcard. Leading '%' characters are
                // dropped while more than one character is left, then '_' becomes '?', '%' becomes
                // '*', and a trailing '*' is ensured. Escaping runs before the swap, so the '?'
                // and '*' it produces are not escaped. Example: "%abc%" becomes "abc%" and then
                // "abc*".
                if (op == gtO.CB)
                {
                    /* Wildcard conversions */
                    while (value.StartsWith("%") && value.Length > 1)
                    {
                        value = ULt.A(value, 1);
                    }
                    value = EscapeJql(value);
                    value = tX.Xm(tX.Xm(value, "_", "?"), "%", "*");
                    if (!value.EndsWith("*"))
                    {
                        value = value + "*";
                    }
                    // Values with a non-ASCII character get a quote in front of every '*' and are
                    // escaped a second time.
                    if (HasNonAscii(value))
                    {
                        value = tX.Xm(value, "*", "\"*");
                        value = EscapeJql(value);
                    }
                }

                // The urltype property, when set, replaces the column's own type code for
                // formatting.
                int type_ = column.n();
                if (!tX.oP(column.fr("other:urltype")))
                    type_ = ZO.S(column.fr("other:urltype"));

                // Type 6 values are parsed with timeZone and formatted to the minute. Type 5
                // values are formatted as dates only. Lists go through FormatDateList, and the
                // gtO.BV and gtO.N operators keep the raw value.
                if (type_ == 6 && op != gtO.BV && op != gtO.N)
                {
                    if (op != gtO.Y && op != gtO.R)
                    {
                        mc dr = mc.P(value, timeZone);
                        if ((op == gtO.I || op == gtO.BP) && tX.DG(column.fr("other:forceExecModel"), false))
                        {
                            dr.h(1);
                        }
                        else if ((op == gtO.L || op == gtO.FL) && tX.DG(column.fr("other:forceExecModel"), false))
                        {
                            dr.h(-1);
                        }
                        else if (op == gtO.G)
                        {
                            dr.h(-1);
                            string value_ = dr.mG("yyyy-MM-dd HH:mm");
                            jqlBuilder.dJ("(").dJ(GetJqlName(column)).dJ(" ").dJ(ToJqlOperator(">")).dJ(" \"").dJ(value_).dJ("\"");
                            jqlBuilder.dJ(" AND ");
                            dr.h(2);
                            string value_2 = dr.mG("yyyy-MM-dd HH:mm");
                            jqlBuilder.dJ(GetJqlName(column)).dJ(" ").dJ(ToJqlOperator("<")).dJ(" \"").dJ(value_2).dJ("\") ");
                            return true;
                        }

                        value = dr.mG("yyyy-MM-dd HH:mm");
                    }
                    else
                    {
                        value = this.FormatDateList(value, false);
                    }
                }
                else if (type_ == 5 && op != gtO.BV && op != gtO.N)
                {
                    if (op != gtO.Y && op != gtO.R)
                    {
                        value = mc.P(value, false, true).mG("yyyy-MM-dd");
                    }
                    else
                    {
                        value = this.FormatDateList(value, true);
                    }
                }

                // Single text and date values are quoted and a null becomes NULL. List values
                // already carry their own quotes and parentheses.
                if (!isList && (type_ == 16 || type_ == 5 || type_ == 6))
                {
                    /* Just put the values in quotes */
                    if (value == null)
                        value = "NULL";
                    else
                        value = "\"" + value + "\"";
                }

                // An empty value is written as NULL, and LIKE or NOT LIKE is turned into the JQL
                // operator by ToJqlOperator.
                jqlBuilder.dJ(GetJqlName(column)).dJ(" ").dJ(ToJqlOperator(operator_)).dJ(" ").dJ(tX.oP(value) ? "NULL" : value).dJ(" ");
                return true;
            }

            return false;
        }

        /// <summary>
        /// A POST search is used only for the Issues table or an issue search, only when
        /// allowPostSearch is set, and only when cux.fT().j() is above 30.
        /// </summary>
        public bool W()
        {
            return (tX.Dm(base.y, "Issues") || issueSearch) && allowPostSearch && cux.fT().j() > 30;
        }

        /// <summary>
        /// Lists the columns an insert must contain for each table, and returns an empty Aft for
        /// any other table. od picks LeadAccountId over LeadAccountName for projects. For
        /// ProjectVersions, czg links ProjectId and ProjectKey to each other, so clearing either
        /// one in Aft.I also clears its partner.
        /// </summary>
        private static Aft GetRequiredColumns(string cn, bool od)
        {
            Aft w = new Aft();
            if (tX.Dm(cn, "ProjectVersions"))
            {
                /* Need projectId and projectKey for Project URLs... */
                w.x("ProjectId");
                w.x("ProjectKey");

                geB<String> step = new geB<string>();
                step.Add("projectKey");
                w.czg.R("projectid", step); /* Always need Key for URL... */

                step = new geB<string>();
                step.Add("projectId");
                w.czg.R("projectkey", step); /* Always need id for URL... */

            }
            else if (tX.Dm(cn, "projectcomponents"))
            {
                w.x("ProjectKey");
            }
            else if (tX.Dm(cn, "sprints"))
            {
                w.x("OriginBoardId");
            }
            else if (tX.Dm(cn, "projects"))
            {
                w.x("Key");
                w.x("Name");
                if (od)
                {
                    w.x("LeadAccountId");
                }
                else
                {
                    w.x("LeadAccountName");
                }

                w.x("ProjectTypeKey");
            }

            return w;
        }

        /// <summary>
        /// Maps LIKE to "~" and NOT LIKE to "!~"; any other operator is returned unchanged.
        /// </summary>
        private string ToJqlOperator(string supportedOperator)
        {
            if (tX.Dm(supportedOperator, "LIKE"))
            {
                return "~";
            }
            else if (tX.Dm(supportedOperator, "NOT LIKE"))
            {
                return "!~";
            }
            else
            {
                return supportedOperator;
            }
        }

        /// <summary>
        /// True for any filter on roles or projectroles, for filters other than id on the listed
        /// parent-scoped tables, and for issueid or boardid filters on comments, worklogs and
        /// epics. Such filters never set singleEntityFilter.
        /// </summary>
        private bool IsChildFilter(string defaultUrlValue)
        {
            return tX.Dm("roles", base.y) || tX.Dm("projectroles", base.y)
                    || (tX.Dm("projectcomponents", base.y) && !tX.Dm(defaultUrlValue, "id"))
                    || (tX.Dm("projectversions", base.y) && !tX.Dm(defaultUrlValue, "id"))
                    || (tX.Dm("boardsprints", base.y) && !tX.Dm(defaultUrlValue, "id"))
                    || (tX.Dm("sprintissues", base.y) && !tX.Dm(defaultUrlValue, "id"))
                    || (tX.Dm("boardissues", base.y) && !tX.Dm(defaultUrlValue, "id"))
                    || (tX.Dm("comments", base.y) && tX.Dm(defaultUrlValue, "issueid"))
                    || (tX.Dm("worklogs", base.y) && tX.Dm(defaultUrlValue, "issueid"))
                    || (tX.Dm("epics", base.y) && tX.Dm(defaultUrlValue, "boardid"));
        }

        /// <summary>
        /// In read mode (gcX.l) with JQL on, the table condition and the ordering are folded into
        /// jqlBuilder and sent as one jql parameter, and paging parameters are added. Other modes
        /// are handled by BuildUpdateParameters, with gcX.CB marking an insert.
        /// </summary>
        private void BuildParameters()
        {
            if (cuy == gcX.l)
            {
                if (useJql)
                {
                    AppendTableCondition(jqlBuilder);
                    string where_clause = jqlBuilder.ToString().ToUpper();
                    // The check runs on the upper-cased text, so a raw jql value that already has
                    // an ORDER BY does not get a second one. "ORDER BY id ASC" is added only when
                    // defaultOrder is set and sE took no sort.
                    if (!where_clause.Contains(" ORDER BY"))
                    {
                        string orderByJQL = orderBy.ToString();
                        if (defaultOrder && tX.oP(orderByJQL))
                        {
                            jqlBuilder.dJ(" ").dJ("ORDER BY id ASC");
                        }
                        else if (!tX.oP(orderByJQL))
                        {
                            jqlBuilder.dJ(" ").dJ(orderByJQL);
                        }
                    }
                    if (jqlBuilder.l() > 0)
                        parameters.Add(new tn("jql", jqlBuilder.ToString()));
                    // For issue-based tables the fields list is sent, and useJql is cleared after
                    // the jql parameter is added, so e() reports false from then on.
                    if (tX.Dm(base.y, "issues") || issueSearch || tX.Dm(base.y, "SprintIssues") || tX.Dm(base.y, "BoardIssues"))
                    {
                        useJql = false;
                        parameters.Add(new tn("fields", fieldList));
                    }
                }
                // Groups are fetched with a fixed page of 1000 and no offset. Audit uses
                // limit/offset instead of maxResults/startAt, with the values taken from cvd and
                // cvc.
                if (tX.Dm(base.y, "Groups"))
                {
                    parameters.Add(new tn("maxResults", "1000"));
                }
                else
                {
                    string maxKeyword = "maxResults";
                    string startKeyword = "startAt";
                    if (tX.Dm(base.y, "Audit"))
                    {
                        maxKeyword = "limit";
                        startKeyword = "offset";
                    }
                    parameters.Add(new tn(maxKeyword, "" + cvd));
                    parameters.Add(new tn(startKeyword, "" + cvc));
                }
            }
            else
            {
                BuildUpdateParameters(cuy == gcX.CB);
            }
            // When users are filtered by groupname, any username parameter is removed so the two
            // filters are not sent together.
            if (cuy == gcX.l && tX.Dm(base.y, "users"))
            {
                bool isGroupNameParameterPresent = HasParameter("groupname");
                if (!isGroupNameParameterPresent)
                {
                    if (!HasParameter("username") && !y)
                        parameters.Add(new tn("username", "."));  //Hack for getting all the users because of username filtering being mandatory
                }
                else
                {
                    RemoveParameter("username");
                }
            }
            // notifyUsers "false" is sent only when notifications are switched off, for an Issues
            // write in mode gcX.k or for any Worklogs write.
            if (!notifyUsers && ((tX.Dm(base.y, "Issues") && cuy == gcX.k) || (tX.Dm(base.y, "Worklogs") && cuy != gcX.l)))
            {
                /* Suppress e-mail notifications when updating an issue or worklog... */
                parameters.Add(new tn("notifyUsers", "false"));
            }
        }

        /// <summary>
        /// Adds a fixed JQL condition for issue sub-tables and leaves q untouched for any other
        /// table. Existing text is wrapped in parentheses before the AND, so an OR inside it cannot
        /// bind to the added condition. Example: "a OR b" becomes "(a OR b) AND component IS NOT
        /// EMPTY".
        /// </summary>
        private void AppendTableCondition(ULc q)
        {
            string conditions;
            if (tX.Dm(base.y, "Attachments"))
            {
                conditions = "attachments IS NOT EMPTY";
            }
            else if (tX.Dm(base.y, "Worklogs"))
            {
                conditions = "timespent IS NOT EMPTY";
            }
            else if (tX.Dm(base.y, "IssueAffectedVersions"))
            {
                conditions = "affectedVersion IS NOT EMPTY";
            }
            else if (tX.Dm(base.y, "IssueComponents"))
            {
                conditions = "component IS NOT EMPTY";
            }
            else if (tX.Dm(base.y, "IssueSubtasks"))
            {
                conditions = "issuetype NOT IN subtaskIssueTypes()";
            }
            else if (tX.Dm(base.y, "IssueFixVersions"))
            {
                conditions = "fixVersion is not EMPTY";
            }
            else
            {
                return;
            }

            if (q.l() > 0)
            {
                q.rO(0, "(").dJ(") AND ").dJ(conditions);
            }
            else
            {
                q.dJ(conditions);
            }
        }

        /// <summary>
        /// Looks up the path list for the lower-cased table in an Afc built from y and from whether
        /// any filters exist, then picks the entry for the current mode cuy. A table with no
        /// mapping falls back to "search", which also carries a fields list made of the table name
        /// and fieldList unless issueSearch is set.
        /// </summary>
        private string[] GetPaths(string table)
        {
            bool hasFilters = (parameters.fN() != 0 || p.P() != 0);
            Afc pathMap = new Afc();
            pathMap.o(y, hasFilters);
            UgZ<gcX, string[]> paths = pathMap.b.l(table.ToLower());
            string[] result;
            if (paths == null)
            {
                if (issueSearch)
                    result = new string[] { "search" };
                else
                    result = new string[] { "search?fields=" + table + "," + fieldList };
            }
            else
            {
                result = paths.l(cuy);
            }
            return result;
        }

        /// <summary>
        /// Each listed reserved character is replaced by a fixed six-character text. The strings
        /// are verbatim (@), so the backslash is kept as a literal character and is not read as a
        /// C# escape. Every other character is copied unchanged.
        /// </summary>
        private string EscapeJql(string value)
        {
            ULc buffer = new ULc();
            char[] chars = value.ToCharArray();
            for (int index = 0; index < chars.Length; index++)
            {
                char ch = chars[index];
                if (ch == '+')
                {
                    buffer.dJ(@"\u004f");
                }
                else if (ch == '-')
                {
                    buffer.dJ(@"\u00ad");
                }
                else if (ch == '&')
                {
                    buffer.dJ(@"\u0026");
                }
                else if (ch == '!')
                {
                    buffer.dJ(@"\u0021");
                }
                else if (ch == '(')
                {
                    buffer.dJ(@"\u0028");
                }
                else if (ch == ')')
                {
                    buffer.dJ(@"\u0029");
                }
                else if (ch == '{')
                {
                    buffer.dJ(@"\u007b");
                }
                else if (ch == '}')
                {
                    buffer.dJ(@"\u0079");
                }
                else if (ch == '[')
                {
                    buffer.dJ(@"\u005b");
                }
                else if (ch == ']')
                {
                    buffer.dJ(@"\u005d");
                }
                else if (ch == '^')
                {
                    buffer.dJ(@"\u005e");
                }
                else if (ch == '~')
                {
                    buffer.dJ(@"\u007e");
                }
                else if (ch == '*')
                {
                    buffer.dJ(@"\u002a");
                }
                else if (ch == '?')
                {
                    buffer.dJ(@"\u003f");
                }
                else if (ch == '"')
                {
                    buffer.dJ(@"\u005c");
                }
                else if (ch == '/')
                {
                    buffer.dJ(@"\u002f");
                }
                else if (ch == ':')
                {
                    buffer.dJ(@"\u003a");
                }
                else
                {
                    buffer.dJ(ch);
                }
            }
            string procedurestring = buffer.ToString();
            return procedurestring;
        }

        /// <summary>
        /// Compares each parameter's name m with s and stops at the first match; a null or empty
        /// list gives false.
        /// </summary>
        private bool HasParameter(string s)
        {
            if (parameters != null && parameters.fN() > 0)
            {
                foreach (tn data in parameters)
                {
                    if (tX.Dm(data.m, s))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void RemoveParameter(string x)
        {
            if (parameters != null && parameters.fN() > 0)
            {
                for (int index = 0; index < parameters.fN(); index++)
                {
                    if (tX.Dm(parameters.BQ(index).m, x))
                    {
                        parameters.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one HZ to V for each column in columns, which falls back to cux.fT() when unset,
        /// and for inserts checks the required columns. Parent keys with a value become URL
        /// parameters instead of values to write, and columns whose gr() is true are skipped.
        /// </summary>
        private void BuildUpdateParameters(bool isInsert)
        {
            if (columns == null)
                columns = cux.fT();

            Aft required = GetRequiredColumns(base.y, y);
            foreach (gWX field in columns)
            {
                hQ param = new hQ();
                yf.D(field.Uy(), param);
                HZ data = new HZ();

                gLA column = base.B.n(field.c());
                data.x = column;

                if (IsParentKey(cux.j(), column.M()) && !tX.oP(param.e))
                {
                    parameters.Add(new tn(column.M(), param.e));
                    continue;
                }

                if (!column.gr())
                {
                    // A sprint's State is never written on insert.
                    if (tX.Dm(base.y, "sprints") && cuy == gcX.CB && tX.Dm("State", column.M()))
                        continue;

                    // Type 6 values for worklog Started, for sprints and for datetime custom
                    // fields are formatted with mG(""), and a ':' in the last four characters is
                    // removed. Other type 6 values use timeZone and minute precision.
                    if (column.n() == 6 && !tX.oP(param.e))
                    {
                        if (tX.Dm(base.y, "worklogs") && tX.Dm(column.M(), "Started") || tX.Dm(base.y, "sprints") || tX.Dm(column.fr("other:customFieldType"), "datetime"))
                        {
                            mc m = mc.P(param.e, false, true);
                            var s = m.mG("");
                            if (ULt.A(s, s.Length - 4).Contains(":"))
                                s = ULt.yL(s, 0, s.LastIndexOf(":")) + ULt.A(s, s.LastIndexOf(":") + 1);
                            param.e = s;
                        }
                        else
                        {
                            mc m = mc.P(param.e, timeZone);
                            param.e = m.mG("yyyy-MM-dd HH:mm");
                        }
                    }

                    required.I(column.M());

                    // Inserts leave out empty values, while updates keep them, so an update can
                    // send an empty value.
                    if (!tX.oP(param.e) || !isInsert)
                    {
                        data.e(param.e);
                        V.Add(data);
                    }
                }
            }

            // Only inserts are checked, and o throws when any required column is still missing.
            if (cuy == gcX.CB)
            {
                required.o();
            }
        }

        /// <summary>
        /// Only issueId and issuekey on comments, worklogs, issuefixversions and attachments count
        /// as parent keys.
        /// </summary>
        private bool IsParentKey(string a, string d)
        {
            if (tX.Dm(a, "comments") || tX.Dm(a, "worklogs") || tX.Dm(a, "issuefixversions") || tX.Dm(a, "attachments"))
            {
                return tX.Dm(d, "issueId") || tX.Dm(d, "issuekey");
            }
            return false;
        }

        /// <summary>
        /// Turns a list such as ("a","b") into ("x","y"), where each item is parsed and
        /// reformatted: date only when h is true, otherwise with timeZone to the minute. A value
        /// without a comma comes back with its outer quotes and parentheses stripped but is not
        /// reformatted.
        /// </summary>
        private string FormatDateList(string s, bool h)
        {
            s = StripQuotes(s);
            s = StripParentheses(s);
            ULc buffer = new ULc();
            if (s.Contains(","))
            {
                buffer.dJ("(\"");
                string[] parts = ULt.j(s, ",");
                bool f = true;
                foreach (String part in parts)
                {
                    String value = StripQuotes(part);
                    if (!f)
                    {
                        buffer.dJ(",\"");
                    }
                    if (h)
                    {
                        value = mc.P(value, false, true).mG("yyyy-MM-dd");
                    }
                    else
                    {
                        value = mc.P(value, timeZone).mG("yyyy-MM-dd HH:mm");
                    }
                    buffer.dJ(value).dJ("\"");
                    f = false;
                }
                return buffer.dJ(")").ToString();
            }
            else
            {
                return s;
            }
        }

        private string StripQuotes(string s)
        {
            //If the String starts with a double quote then it should end with a double quote
            if (s.StartsWith("\"") && s.EndsWith("\""))
            {
                //Strip out the extra double quotes
                s = ULt.yL(s, 1, s.Length - 1);
            }
            return s;
        }

        private string StripParentheses(string s)
        {
            if (s.StartsWith("(") && s.EndsWith(")"))
            {
                //Strip out the enclosing parentheses
                s = ULt.yL(s, 1, s.Length - 1);
            }
            return s;
        }

        /// <summary>
        /// The name preference is cfclause, then urlname, then the column name. URL parameters use
        /// GetUrlName instead, which skips cfclause.
        /// </summary>
        private string GetJqlName(gLA A)
        {
            if (!tX.oP(A.fr("other:cfclause")))
            {
                return A.fr("other:cfclause");
            }
            else if (!tX.oP(A.fr("other:urlname")))
            {
                return A.fr("other:urlname");
            }
            else
            {
                return A.M();
            }
        }

        private string GetUrlName(gLA column)
        {
            string sk = !tX.oP(column.fr("other:urlname")) ? column.fr("other:urlname") : column.M();
            return sk;
        }

        /// <summary>
        /// Each parameter becomes the /JSON/&lt;name&gt; entry of ej. fields is turned into an
        /// array, maxResults and startAt are given Ap.K, and every other parameter is given Ap.O.
        /// </summary>
        private string BuildJsonBody(geB<tn> cn)
        {
            ej s = new ej();
            foreach (tn parameter in cn)
            {
                String name = parameter.m;
                String value = parameter.c;
                if (tX.Dm(name, "fields"))
                {
                    value = this.ToJsonArray(value);
                    s.o("/JSON/" + name, value, Ap.D);
                }
                else if (tX.Dm(name, "maxResults") || tX.Dm(name, "startAt"))
                {
                    s.o("/JSON/" + name, value, Ap.K);
                }
                else
                {
                    s.o("/JSON/" + name, value, Ap.O);
                }
            }
            return s.ToString();
        }

        /// <summary>
        /// Wraps the text in brackets and quotes each comma-separated part. Example: "a,b" gives
        /// ["a","b"], and an empty string gives [""].
        /// </summary>
        private string ToJsonArray(string s)
        {
            string e = "[\"" + s + "\"]";
            e = e.Replace(",", "\",\"");
            return e;
        }

        /// <summary>
        /// Returns at the first character whose code point is 128 or more; null counts as having no
        /// such character.
        /// </summary>
        private bool HasNonAscii(string cb)
        {
            if (cb == null)
                return false;

            for (var i = 0; i < cb.Length; i++)
            {
                if (char.ConvertToUtf32(cb, i) >= 128)
                    return true;
            }
            return false;
        }

        public bool n()
        {
            return issueSearch;
        }

        /// <summary>
        /// e reflects useJql after BuildParameters may have cleared it for issue tables.
        /// </summary>
        public bool e()
        {
            return useJql;
        }

        public bool v()
        {
            return singleEntityFilter;
        }

        public string Y()
        {
            return postBody;
        }

        public void HP(gWR<gWX> p)
        {
            columns = p;
        }

        public void Ho(bool b)
        {
            issueSearch = b;
        }

        public void HI(bool b)
        {
            useJql = b;
        }

        public void HD(bool b)
        {
            allowPostSearch = b;
        }

        public void HA(bool b)
        {
            notifyUsers = b;
        }

        public void HY(bool b)
        {
            nestConditions = b;
        }

        /// <summary>
        /// timeZone is passed to mc.P for minute-precision values and stays null until this is
        /// called.
        /// </summary>
        public void Hj(string b)
        {
            timeZone = b;
        }

        public void Hq(bool b)
        {
            defaultOrder = b;
        }

        /// <summary>
        /// Used for storing the WHERE clause filter parameters
        /// </summary>
        private geB<tn> parameters = new geB<tn>();

        /// <summary>
        /// Used for storing the values to be updated
        /// </summary>
        public geB<HZ> V = new geB<HZ>();

        private bool singleEntityFilter = false;

        /// <summary>
        /// Holds "/json/values" once a Users query is filtered by GroupName, and is empty
        /// otherwise.
        /// </summary>
        protected internal string cyv = "";

        private bool useJql = false;

        private bool issueSearch = false;

        private bool allowPostSearch = false;

        /// <summary>
        /// Notifications stay on unless HA(false) is called, and only then is notifyUsers=false
        /// sent.
        /// </summary>
        private bool notifyUsers = true;

        private string postBody = "";

        private string timeZone;

        private gWR<gWX> columns = null;

        /// <summary>
        /// Set only by sp when useJql is on. It makes TranslateComparison write JQL and makes yz
        /// nest conditions.
        /// </summary>
        private bool buildJql = false;

        /// <summary>
        /// Shared by yz, AppendJqlCondition and BuildParameters, and built up across calls in that
        /// order. It is never reset here.
        /// </summary>
        private ULc jqlBuilder = new ULc();

        /// <summary>
        /// Stays null until sQ runs, and is sent as the fields parameter and as part of the
        /// fallback search path.
        /// </summary>
        private string fieldList = null;

        private bool nestConditions = false;

        /// <summary>
        /// Filled by sE and used by BuildParameters only when the JQL does not already contain an
        /// ORDER BY.
        /// </summary>
        private ULc orderBy = new ULc();

        private bool defaultOrder = true;

        /// <summary>
        /// One value to write. x is its column and c its text; e passes the value through tX.os
        /// when the column's type n() is 3 and then stores it.
        /// </summary>
        public sealed class HZ
        {
            public void e(string a)
            {
                if (x != null && x.n() == 3)
                {
                    a = tX.os(a);
                }
                this.c = a;
            }

            public gLA x = null;

            public string c = "";
        }
    }
}
