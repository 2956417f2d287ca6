/*
 * Collects a query's criteria and turns them into a Microsoft Graph v1.0 request URL, recording
 * how the response should be read. A(context) runs first: it loads the table metadata, resolves
 * the user or group owner, and looks up the reference column N and, for UPDATE and DELETE, the
 * entity id. c walks the WHERE expression into v, which r(string), A() and EnsureDateRange read.
 * r() joins the owner prefix from M() with the operation path. Both set requestType, resultType,
 * entityRequest, pathColumns and queryString, which G, HU, HH, Hv and HQ report afterwards.
 */
using System;

namespace belmelia
{
    internal class AHK : QpQ
    {
        /// <summary>
        /// Criteria values keyed by lowercased column name, filled by c and EnsureDateRange;
        /// lookups such as eventid, userid and start_datetime must use lowercase.
        /// </summary>
        public vJd<string, string> v = new vJd<string, string>();

        private vQl tableInfo = null;
        private Hzr query = null;
        internal vvU N = null;
        private string tableName = null;
        private string entityId = null;
        private string userId = null;
        private string groupId = null;
        private string requestType = "";
        private string resultType = "";
        private string queryString = "";
        private bool entityRequest = false;
        private bool supported = true;
        private HBv<string> pathColumns = new HBv<string>();
        private bool appOnly = false;

        public AHK()
        {
            i(true);
            base.A("yyyy-MM-dd'T'HH:mm:ss.fffZ");
        }

        public AHK(HYF expression)
        {
            i(true);
            base.A("yyyy-MM-dd'T'HH:mm:ss.fffZ");
            // Runs c at once, so v already holds this expression's criteria before A(context) is
            // called.
            c(expression);
        }

        public void A(QQU context)
        {
            er connection = (er)(context.Ox("connection"));
            query = (Hzr)(context.Ox("query"));
            tableName = query.s().Y();

            tableInfo = ez.W(connection, connection.Iz(), connection.aC(), tableName, true, false);
            dwh = ez.ss(connection, tableName);

            // ResolveOwner must run after dwh is assigned because it tests dwh.s("userId").
            ResolveOwner(context);

            N = AUc.k((SA)(connection), tableName);

            // BuildEntityPath falls back to an Id lookup when this id is empty, and throws when
            // both are empty.
            if (query.o() == vUl.UPDATE || query.o() == vUl.DELETE)
                entityId = ez.sB(query.s().PS(), "id");

            if (query.o() == vUl.SELECT && rH.Dm(tableName, "MessageAttachments"))
            {
                vM("ExpandAll");
            }
        }

        /// <summary>
        /// Returns the value that identifies a row. For EventInstances an eventid value wins;
        /// otherwise the id value is used, else null. With eventid=E1 and id=I1, EventInstances
        /// gives E1 and Events gives I1. M(string) returns the matching key name and must keep the
        /// same precedence.
        /// </summary>
        public string r(string table)
        {
            if (rH.Dm(table, "EventInstances") && v.ContainsKey("eventid"))
            {
                return v.b("eventid");
            }
            else
            {
                if (v.ContainsKey("id"))
                {
                    return v.b("id");
                }
                else
                {
                    return null;
                }
            }
        }

        public string M(string table)
        {
            if (rH.Dm(table, "EventInstances") && v.ContainsKey("eventid"))
            {
                return "eventid";
            }
            else
            {
                if (v.ContainsKey("id"))
                {
                    return "id";
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Produces StartDateTime=X&amp;EndDateTime=Y&amp; with a trailing ampersand, each value
        /// re-rendered through OK.h and Jv. Callers run EnsureDateRange first so both keys exist.
        /// </summary>
        public string A()
        {
            QTT builder = new QTT();
            builder.BK("StartDateTime=");
            builder.BK(OK.h(v.b("start_datetime"), false, true).Jv(""));
            builder.BK("&EndDateTime=");
            builder.BK(OK.h(v.b("end_datetime"), false, true).Jv(""));
            builder.BK("&");
            return builder.ToString();
        }

        /// <summary>
        /// Logical nodes recurse into both sides. A comparison between an HGI and a vUM, in either
        /// order, stores the value under the lowercased column name. The operator is ignored, so id
        /// &gt; 5 stores id as 5. A comparison is skipped when PE().F(null) gives null.
        /// </summary>
        public void c(HYF expression)
        {
            if (expression is Hpl)
            {
                Hpl logical = (Hpl)expression;
                c(logical.s());
                c(logical.q());
            }
            else if (expression is HpJ)
            {
                HpJ comparison = (HpJ)expression;
                if (comparison.q() is HGI && comparison.o() is vUM)
                {
                    string value = ((vUM)(comparison.o())).PE().F(null);
                    if (value != null)
                    {
                        v.k(((HGI)(comparison.q())).c().ToLower(), value);
                    }
                }
                else if (comparison.o() is HGI && comparison.q() is vUM)
                {
                    string value = ((vUM)(comparison.q())).PE().F(null);
                    if (value != null)
                    {
                        v.k(((HGI)(comparison.o())).c().ToLower(), value);
                    }
                }
            }
        }

        protected internal override bool aR(HYF left, HFF operation, HYF right)
        {
            bool result = true;

            return result;
        }

        /// <summary>
        /// C# evaluates M() before BuildOperationPath(), so wherever both set requestType or
        /// entityRequest, the operation path's values win.
        /// </summary>
        public string r()
        {
            string url = "https://graph.microsoft.com/v1.0/" + M() + BuildOperationPath();

            return url;
        }

        /// <summary>
        /// groups/{groupId}/ is used whenever groupId is set. users/{userId}/ is used when userId
        /// is set, is not "me", and dwh.s passes for userId or groupId. Otherwise the prefix is
        /// me/, unless appOnly is set or the table is users or groups; those get no prefix. For
        /// example, userId "me" with no groupId gives me/ when appOnly is false.
        /// </summary>
        protected internal string M()
        {
            string path = "";

            if (((dwh.s("userId") || dwh.s("groupId")) && !rH.Le(userId) && !"me".Equals(userId)) || !rH.Le(groupId))
            {
                entityRequest = true;
                requestType = "entityhref";

                if (!rH.Le(groupId))
                {
                    path = path + "groups/" + groupId + "/";
                }
                else
                {
                    if (!rH.Le(userId))
                    {
                        path = path + "users/" + userId + "/";
                    }
                }
            }
            else
            {
                if (!appOnly && (!rH.Dm(tableName, "users") && !(rH.Dm(tableName, "groups"))))
                {
                    path = path + "me/";
                }
            }

            if (v.ContainsKey("userid") && !rH.Le(v.b("userid")))
            {
                pathColumns.Add("userid");
            }

            return path;
        }

        private string BuildOperationPath()
        {
            vUl operation = query.o();

            if (operation == vUl.SELECT)
                return e();
            else if (operation == vUl.EXEC)
                return BuildExecPath();
            else if (operation == vUl.UPDATE || operation == vUl.DELETE)
                return BuildEntityPath();
            return "";
        }

        /// <summary>
        /// Builds the SELECT path. With a reference column N that has a value, ExpansionUrl has its
        /// {column} placeholder replaced, e.g. users/{UserId}/events with UserId u1 gives
        /// users/u1/events. If that expansion test fails, the path stays empty rather than falling
        /// back to the table name. N without a value throws when requiredReferenceId is set. In
        /// every other case the path is the lowercased table name, which the table-specific
        /// branches below then adjust.
        /// </summary>
        protected internal string e()
        {
            string path = "";
            string id = r(tableName);

            if (N != null && !rH.Le(ez.sB(query.i().PS(), N.w())))
            {
                pathColumns.Add(N.w());

                if (rH.CQ(tableInfo.dE("other:ExpansionUrl"), N.w(), true) || (rH.Dm(tableName, "GroupMembers") && rH.Dg(N.w(), "GroupId")))
                {
                    path = tableInfo.dE("other:ExpansionUrl").Replace("{" + N.w() + "}", ez.sB(query.i().PS(), N.w()));
                    this.requestType = "entityhref";
                    this.entityRequest = true;
                }
            }
            else if (N != null && rH.Le(ez.sB(query.i().PS(), N.w())) && rH.DF(tableInfo.dE("other:requiredReferenceId"), false))
            {
                throw AHS.t("500", "Column {0} is required", N.w());
            }
            else
                path = tableName.ToLower();

            // CalendarView keeps its path and carries the date range in queryString instead of the
            // path.
            if (rH.Dm(tableName, "CalendarView"))
            {
                EnsureDateRange();
                this.entityRequest = true;
                this.requestType = "entityhref";
                this.queryString = A();

                return path;
            }
            else if (rH.Dm(tableName, "ExtendedProperties"))
            {
                // ExtendedProperties needs Entity, EntityId and id. The path becomes rH.pQ(Entity)
                // + "s/" + EntityId, replacing any earlier path. The id goes to base.C with
                // singleValueExtendedProperties as an id eq clause.
                this.entityRequest = true;
                this.requestType = "entityhref";
                string entity = ez.sB(query.i().PS(), "Entity");
                string entityKey = ez.sB(query.i().PS(), "EntityId");
                if (rH.Le(entity) || rH.Le(entityKey) || rH.Le(id))
                {
                    throw AHS.t("500", "Columns {0} are required", "Entity, EntityId and Id");
                }
                path = rH.pQ(entity) + "s/" + entityKey;
                pathColumns.Add("entity");
                pathColumns.Add("entityId");
                pathColumns.Add("id");
                base.C.x.Add("singleValueExtendedProperties");
                base.C.H.Add(new QTT("id eq '" + id + "'"));
                base.C.B.Add(false);
            }
            else if (!rH.Le(id) && !rH.Dm(tableName, "ExtendedProperties"))
            {
                // Every table except MessageAttachments switches requestType to id; Users then
                // returns without appending the id.
                if (!rH.Dm(tableName, "MessageAttachments"))
                {
                    this.requestType = "id";
                }
                if (rH.Dm(tableName, "Users"))
                {
                    return path;
                }
                // EventInstances get a default date range appended as a query, e.g.
                // eventinstances?StartDateTime=X&EndDateTime=Y&, and are read as an entity set.
                if (rH.Dm(tableName, "EventInstances"))
                {
                    EnsureDateRange();
                    path = path + '?' + A();
                    this.requestType = "direct";
                    this.resultType = "EntitySet";
                }
                else
                {
                    // Other tables address a single entity as path/id; the key name from
                    // M(tableName) is recorded as a path column.
                    path = path + '/' + id;
                    this.entityRequest = true;
                    this.resultType = "Singleton";
                    if (!rH.Le(id))
                    {
                        pathColumns.Add(M(tableName));
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Fills in missing range criteria. With neither key, both values come from OK.p() and
        /// start is then shifted by L(-30). With only an end, start is OK.i(end) shifted by L(-30).
        /// With only a start, end is OK.i(start) shifted by L(30). With both keys, nothing changes.
        /// Only values created here are written back through ToString.
        /// </summary>
        private void EnsureDateRange()
        {
            OK end = null;
            OK start = null;

            if (!v.ContainsKey("start_datetime"))
            {
                if (!v.ContainsKey("end_datetime"))
                {
                    end = OK.p();
                    start = OK.p();
                }
                else
                {
                    start = OK.i(v.b("end_datetime"));
                }
                start.L(-30);
            }
            else if (!v.ContainsKey("end_datetime") && v.ContainsKey("start_datetime"))
            {
                end = OK.i(v.b("start_datetime"));
                end.L(30);
            }

            if (start != null)
            {
                v.k("start_datetime", start.ToString());
            }

            if (end != null)
            {
                v.k("end_datetime", end.ToString());
            }
        }

        /// <summary>
        /// For EXEC, the path is built from ExpansionUrl by two rH.CK calls: one with the {column}
        /// placeholder and the value from A(column, type), one with "/" plus the lowercased table
        /// name and an empty string. With no N or no value, the path is empty.
        /// </summary>
        private string BuildExecPath()
        {
            string path = "";
            string id;

            if (N != null)
            {
                id = A(N.w(), N.vU());

                if (!rH.Le(id))
                {
                    path = rH.CK(tableInfo.dE("other:ExpansionUrl"), "{" + N.w() + "}", id);
                    path = rH.CK(path, "/" + tableName.ToLower(), "");
                }
            }

            return path;
        }

        /// <summary>
        /// Zero or several matching columns, or a single match whose PB() is true, give an empty
        /// string.
        /// </summary>
        public string A(string column, string type)
        {
            string value = "";

            Hpd<HYY> columns = query.s().L(column, type);

            if (columns.r() == 1)
            {
                value = columns.o(0).PB() ? "" : columns.o(0).PQ().PE().F("");
            }

            return value;
        }

        /// <summary>
        /// Produces tablename/entityId, e.g. messages/M1; the id read in A(context) is used first,
        /// then the Id value.
        /// </summary>
        private string BuildEntityPath()
        {
            if (rH.Le(entityId))
            {
                if (!rH.Le(ez.sB(query.s().PS(), "Id")))
                {
                    entityId = ez.sB(query.s().PS(), "Id");
                }
                else
                {
                    throw AHS.t("500", "Column {0} is required", "Id");
                }
            }

            string path = tableName.ToLower() + "/" + entityId;

            return path;
        }

        /// <summary>
        /// Columns whose Z() is set reach the base method only when their includeinselect property
        /// is true.
        /// </summary>
        protected internal override void Jl(vvU column, string name, QTT builder, HBv<string> columns)
        {
            if (rH.Le(column.Z()) || rH.DF(column.dE("includeinselect"), false))
            {
                base.Jl(column, name, builder, columns);
            }
        }

        /// <summary>
        /// Owner ids come from the query's PS values when those exist, and otherwise, for UPDATE
        /// and EXEC, from the criteria. Connection properties are read only when both ids are still
        /// empty, so a query that gives only GroupId takes no UserId from the connection. An empty
        /// userId then throws when appOnly is set and dwh.s passes for userId.
        /// </summary>
        private void ResolveOwner(QQU context)
        {
            er connection = (er)(context.Ox("connection"));
            appOnly = QpH.s(connection);

            if (query.s().PS() != null)
            {
                userId = ez.sB(query.s().PS(), "UserId");
                groupId = ez.sB(query.s().PS(), "GroupId");
            }
            else if (query.o() == vUl.UPDATE || query.o() == vUl.EXEC)
            {
                userId = FindCriteriaValue("userId");
                groupId = FindCriteriaValue("groupId");
            }

            if (rH.Le(userId) && rH.Le(groupId))
            {
                userId = connection.aI("UserId");
                groupId = connection.aI("GroupId");
            }

            if (appOnly && dwh.s("userId") && rH.Le(userId))
            {
                throw AHS.t("500", "Required Input or Connection Property: [{0}] is missing, or not supported by this query.", "UserId");
            }
        }

        /// <summary>
        /// Iteration stops with null at the first column whose PQ() is null, even if a later column
        /// matches. The finally block disposes the enumerator on early returns too.
        /// </summary>
        private string FindCriteriaValue(string name)
        {
            HpO<HYY> criteria = query.s().Pg().M();
            try
            {
                while (criteria.MoveNext())
                {
                    HYY column = criteria.Current;
                    GJ value = new GJ();

                    if (column.PQ() == null)
                    {
                        return null;
                    }

                    ez.sM((vUM)(column.PQ()), value);

                    if (value.m != null && rH.Dm(name, column.c()))
                    {
                        return value.m;
                    }
                }
            }
            finally
            {
                if (criteria != null)
                {
                    ((IDisposable)criteria).Dispose();
                }
            }

            return null;
        }

        /// <summary>
        /// These accessors report state set during r(), so read them after calling it.
        /// </summary>
        public string G() => requestType;

        public string HU() => resultType;

        public bool HH() => entityRequest;

        public string[] Hv() => pathColumns.c();

        public string HQ() => queryString;

        public bool HA() => supported;

        public string Hd() => tableName;

        public Hzr HI() => query;

        public pd HO() => dwh;
    }
}
