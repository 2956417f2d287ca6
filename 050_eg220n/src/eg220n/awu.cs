/*
 * Turns a parsed SQL statement on calendar tables into the pieces of a REST call: a resource path,
 * query conditions and a JSON body. awu.Execute(context, type) reads the connection and query plan
 * from the context, loads column and table metadata, and hands both to a new awy, which walks the
 * statement's WHERE tree and options into name/value conditions. awy.e joins those conditions with
 * a table-specific path template, and awu.U renders the column values that awy.Sy collects as
 * JSON. awV handles DELETE by running that pipeline and then a raw request function. awy keeps its
 * conditions, column values, key-found flag and operation type as state across calls, so Sn and Sk
 * must come before M, and M before Sy or e.
 */
using System;
using System.Collections.Generic;
namespace eg220n
{
    /// <summary>
    /// Base for statement handlers: holds what Execute loads from the function context and the awy
    /// built from the statement, and renders column values as JSON.
    /// </summary>
    class awu
    {
        /// <summary>
        /// Request element read from the context; Execute fills it, and later code writes request
        /// settings onto it as attributes.
        /// </summary>
        protected internal byX rootElement = null;
        protected internal cqP miConnection = null;
        protected internal ERD queryPlan = null;
        protected internal bmV ctx = null;
        protected internal cVG colsmeta = null;
        protected internal EGR miMetadata = null;
        /// <summary>
        /// Built in the two-argument Execute; null until that runs.
        /// </summary>
        protected internal awy miResult = null;
        /// <summary>
        /// JSON path of the error message, passed with w to cwn.sP in Execute.
        /// </summary>
        public static String[] p = { "/json/error/message" };
        public static String[] w = { "/json/error/code" };

        /// <summary>
        /// Must run before any member that reads rootElement, miConnection or queryPlan. It stores
        /// the context, takes its root element, fetches the "connection" and "query" items, and
        /// then configures the root element through cwn and awm.
        /// </summary>
        protected internal void Execute(bmV pifunctionContext)
        {
            ctx = pifunctionContext;
            rootElement = pifunctionContext.Sk();
            miConnection = (cqP)pifunctionContext.rq("connection");
            queryPlan = (ERD)pifunctionContext.rq("query");
            cwn.es(pifunctionContext.ES(), rootElement, false);
            cwn.sP(rootElement, p, w);
            awm.O(pifunctionContext, rootElement);
        }

        /// <summary>
        /// Runs the plain setup, rejects a missing plan or a plan of another statement type with a
        /// "500" error, then fetches metadata for the statement text. colsmeta and miMetadata go
        /// into the new awy before M is called, because M walks the WHERE tree and needs both.
        /// </summary>
        protected internal void Execute(bmV pifuncitonContext, EqR pieFunct)
        {
            this.Execute(pifuncitonContext);

            String query;

            if (queryPlan == null)
                throw aSS.i("500", "The SQL statement must not be empty.", new object[0]);
            if (queryPlan.M() != pieFunct)
                throw aSS.i("500", "The SQL statement '{0}' is not supported.", new object[0]);
            query = queryPlan.R().B();
            this.colsmeta = clS.D((cnP)miConnection, query);
            this.miMetadata = clS.c(pifuncitonContext, query, true);
            this.miResult = new awy();
            this.miResult.Sn(this.colsmeta);
            this.miResult.Sk(this.miMetadata);
            this.miResult.M(queryPlan.R(), queryPlan.M());

        }


        /// <summary>
        /// Builds the request body one column at a time and returns it as a string. The path comes
        /// from cwn.ir over the internal column name and the lowercased name, with underscores
        /// turned into slashes, so "start_dateTime" becomes "start/dateTime".
        /// </summary>
        public String U(EDh<awy.MJ> columns)
        {
            cfc json = new cfc();
            for (int i = 0; i < columns.Xb(); i++)
            {

                awy.MJ e = columns.Wb(i);

                string jsonPath = cwn.ir(e.S.vb("other:internalcolumnname"), e.S.B().ToLower()).Replace("_", "/");

                int jsonType = GetJsonType(e.S);
                string commaValue = e.S.vb("other:commavalue");
                string colName = e.S.B().ToLower();

                // Start and end date columns, except their timezone columns, are reformatted: type
                // 5 gets a date-only format and other types get a timestamp with offset. Empty
                // input or the literal "null" is written as null.
                if ((colName.StartsWith("startdate") || colName.StartsWith("enddate")) && !colName.EndsWith("timezone"))
                {
                    String formattedDate = e.Q;
                    string format;
                    if (e.S.Q() == 5)
                    {
                        format = "yyyy-MM-dd";
                    }
                    else
                    {
                        format = "yyyy-MM-dd'T'HH:mm:sszzz";

                    }
                    formattedDate = (String.IsNullOrEmpty(formattedDate) || cwn.@is(formattedDate, "null")) ? null : cXn.D(formattedDate).Cr(format);

                    json.Y("/JSON/" + jsonPath, formattedDate, jsonType);
                }
                else if (jsonPath.Equals("recurrence"))
                {
                    CheckAndBuildRecurrence(json, e, jsonPath);
                }
                else if (jsonPath.Equals("reminders/useDefault") && cwn.@is(e.Q, "true"))
                {
                    json.Y("/JSON/" + jsonPath, e.Q, jsonType);
                    json.Y("/JSON/reminders/overrides", "[]", cPn<cPo>.p);
                }
                else if (!string.IsNullOrEmpty(commaValue))
                {

                    // Columns whose metadata has a commavalue entry are written as indexed array
                    // elements.
                    this.CheckAndBuildJSON(json, e, jsonPath);
                }
                else
                {
                    json.Y("/JSON/" + jsonPath, e.Q, jsonType);
                }

            }

            String str = json.ToString();


            return str;
        }
        /// <summary>
        /// Splits the value on commas and writes each entry at the column path with "[index]"
        /// replaced by the entry's position. Empty entries are skipped but keep their position, so
        /// "a,,b" writes elements [0] and [2]. Values of ReminderOverrideMethods are lowercased.
        /// </summary>
        void CheckAndBuildJSON(cfc _JSON, awy.MJ csCol, String colPath)
        {
            string[] arrValues = cwn.bb(csCol.Q, ",");
            if (arrValues != null)
            {
                for (int i = 0; i < arrValues.Length; i++)
                {
                    string corPath = colPath;

                    string nColVall = cwn.@is(csCol.S.B(), "ReminderOverrideMethods") ? arrValues[i].ToLower() : arrValues[i];


                    if (!string.IsNullOrEmpty(nColVall))
                    {
                        _JSON.Y("/JSON/" + corPath.Replace("[index]", "[" + i + "]"), nColVall, cPn<cPo>.djw);
                    }


                }
            }
        }

        /// <summary>
        /// Splits the value on "|" and writes each entry as recurrence[i]; for example, two rules
        /// become recurrence[0] and recurrence[1].
        /// </summary>
        void CheckAndBuildRecurrence(cfc _JSON, awy.MJ csCol, String colPath)
        {
            string[] arrValues = cwn.bb(csCol.Q, "|");
            if (arrValues != null)
            {
                for (int i = 0; i < arrValues.Length; i++)
                {
                    _JSON.Y("/JSON/" + colPath + "[" + i + "]", arrValues[i], cPn<cPo>.djw);
                }
            }
        }
        /// <summary>
        /// Picks the JSON value type for a column. Columns flagged isAggregate always get
        /// cPn&lt;cPo&gt;.p. Otherwise column type 3 maps to djx, types 7, 8, 15 and 11 map to J,
        /// and every other type maps to djw.
        /// </summary>
        int GetJsonType(Eyh _miColumn)
        {
            int dataType;
            if (cwn.ip(_miColumn.vb("other:isAggregate"), false))
            {
                dataType = cPn<cPo>.p;
            }
            else
            {
                dataType = _miColumn.Q();
                if (dataType == 3)
                {
                    dataType = cPn<cPo>.djx;
                }
                else if (dataType == 7 || dataType == 8 || dataType == 15 || dataType == 11)
                {
                    dataType = cPn<cPo>.J;
                }
                else
                {
                    dataType = cPn<cPo>.djw;
                }
            }
            return dataType;
        }


        /// <summary>
        /// Gathers every column in the update set that is read-only, either by Z() or by the
        /// readOnly metadata flag, and throws a single error naming all of them. The builder ends
        /// with ", ", so the last two characters are cut: "A, B, " becomes "A, B".
        /// </summary>
        protected internal void CheckReadOnlyColumns(EIT<EIJ> _JSON)
        {
            aKa sb = new aKa();
            for (int x = 0; x < _JSON.M(); x++)
            {

                EIJ item = _JSON.w(x);
                Eyh columnMeta = this.colsmeta.s(item.K());

                bool readOnly = columnMeta.Z() || cwn.ip(columnMeta.vb("other:readOnly"), false);
                if (readOnly)
                {
                    sb.Ey(columnMeta.B()).Ey(", ");
                }

            }

            if (sb.e() > 0)
            {
                String commaSeparatedValues = aKK.w(sb, 0, sb.e() - 2);
                throw new cXD("500", cwn.by("These columns are read-only in [{0}] table: {1}. ",
                    new string[] { this.miMetadata.x(), commaSeparatedValues }));
            }
        }

        /// <summary>
        /// Adds attributes to the root element only when the column has an internal name. The xpath
        /// value is the given value, a slash, and the internal name passed through cwn.sn with
        /// "[index]" and "".
        /// </summary>
        public void Q(Eyh columnMeta, String _colValue)
        {
            String dbColumn = columnMeta.vb("other:internalcolumnname");
            bool emptyDbColumn = String.IsNullOrEmpty(dbColumn);

            if (!emptyDbColumn)
            {
                rootElement.Jz("commaseparatedxpaths#", _colValue + "/" + cwn.sn(dbColumn, "[index]", ""));
                rootElement.Jz("commaseparatednames#", columnMeta.B());
            }

        }
    }
    /// <summary>
    /// DELETE handler. The key conditions parsed from the WHERE clause become the item path
    /// appended to the API base URL.
    /// </summary>
    class awV : awu, cVw
    {
        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string Tz()
        {
            String errorMessage = "";
            return errorMessage;
        }
        private aSw rawFunction = new aSw();

        public void Tn(bmV pifuncitonContext)
        {

            Execute(pifuncitonContext, EqR.Delete);

            base.rootElement.Jz("url", "https://www.googleapis.com/calendar/v3" + base.miResult.e());
            base.rootElement.Jz("repeatElementXPath", "/json/items");
            base.rootElement.Jz("requesttype", "DELETE");

            pifuncitonContext.Jq((cVw)rawFunction, base.rootElement);

            base.ctx.EG().rW(null);
            this.ctx.EG().Jz("@affectedrows", "1");
            base.ctx.Sn();
        }
    }
    /// <summary>
    /// Collects what one statement means for the REST call: query or path conditions from WHERE,
    /// ORDER BY and LIMIT, column values for the body, and whether the key was given, which picks
    /// the path template.
    /// </summary>
    class awy
    {
        private cVG miColsmeta = null;
        private EGR miMetadata = null;
        /// <summary>
        /// Reused scratch value for date parsing in Sy and Sl.
        /// </summary>
        private cXn tempDate = default(cXn);
        /// <summary>
        /// Statement node passed to M; GetCalendarIdAndRem reads calendarId from it on insert.
        /// </summary>
        private EnZ connPro = null;

        /// <summary>
        /// Appends one extra condition, for callers outside this class.
        /// </summary>
        public void Ez(cwD myODATA)
        {
            allSQLConditions.Add(myODATA);
        }





        public void Sn(cVG colsmeta)
        {
            miColsmeta = colsmeta;
        }

        public void Sk(EGR metadata)
        {
            miMetadata = metadata;
        }

        /// <summary>
        /// Passes the conditions and the path templates to clS.f, then appends clS.U's rendering of
        /// the same conditions. The templates depend on myFunct and allRequiredDataPresent, so this
        /// is only meaningful after M and, for inserts and updates, Sy.
        /// </summary>
        public string e()
        {

            string idValue = clS.f(allSQLConditions, GetKeyColumnsODataNames(),
                true, true, true) + clS.U(allSQLConditions, true);
            return idValue;
        }

        /// <summary>
        /// True once a key column filter (or, on a Calendars insert, a key column value) has been
        /// seen.
        /// </summary>
        public bool M()
        {
            return allRequiredDataPresent;
        }

        /// <summary>
        /// Records the operation, then SELECT parses WHERE, LIMIT and ORDER BY, and DELETE and
        /// UPDATE parse WHERE for the key. INSERT parses nothing here; its values come later
        /// through Sy.
        /// </summary>
        public void M(EnZ connPro, EqR functionType)
        {
            myFunct = functionType;
            this.connPro = connPro;

            if (functionType == EqR.Select)
            {
                this.ProcessSelect((ERR)connPro);
            }
            if (functionType == EqR.Delete)
            {
                this.ProcessKeyCondition(connPro);
            }
            if (functionType == EqR.Update)
            {
                this.ProcessKeyCondition(connPro);
            }
        }
        /// <summary>
        /// A statement with no WHERE clause passes without a check. With one, the walk must set
        /// allRequiredDataPresent or the call throws "The Id must be specified."
        /// </summary>
        private void ProcessKeyCondition(EnZ qBase)
        {
            if (qBase.Pk() != null)
            {
                this.Sl(qBase.Pk());
                if (!allRequiredDataPresent)
                    throw aSS.i("500", "The Id must be specified.", new object[0]);
            }
        }

        /// <summary>
        /// Linear search by column name through cwn.@is; returns null when no entry matches.
        /// </summary>
        public MJ a(EDh<MJ> tr, String colName)
        {
            for (int i = 0; i < tr.Xb(); i++)
            {
                if (cwn.@is(tr.Wb(i).s, colName))
                    return (tr.Wb(i));
            }
            return null;
        }
        /// <summary>
        /// Sorts each SET or VALUES item into a body value or a path/query condition and returns
        /// the body values. A null item gives a null value, and any lookup or conversion error is
        /// rethrown as a "500" cXD. Items with no column metadata, and empty values on insert, are
        /// dropped.
        /// </summary>
        public EDh<MJ> Sy(EIT<EIJ> values)
        {
            bool isInsert = myFunct == EqR.Insert;
            using (EIS<EIJ> enumerator = values.Q())
            {
                while (enumerator.MoveNext())
                {
                    EIJ currentItem = enumerator.Current;
                    String colName = currentItem.K();
                    String colValue = null;
                    Eyh colMeta;
                    try
                    {
                        colValue = currentItem.PF() ? null : currentItem.j().i("");
                        colMeta = miColsmeta.s(colName);
                    }
                    catch (Exception whoKnows)
                    {

                        throw new cXD("500", cwn.aF(whoKnows));
                    }

                    if (colMeta != null && !(isInsert && string.IsNullOrEmpty(colValue)))
                    {
                        // On Calendars, a key column given on insert marks the key as present,
                        // which switches the insert path to the calendar list. Elsewhere a key
                        // column throws as read-only. The value still falls through to the
                        // branches below.
                        if (cwn.@is(miMetadata.x(), "Calendars") && colMeta.oe())
                        {
                            if (isInsert)
                            {
                                allRequiredDataPresent = true;
                            }
                            else
                            {
                                throw new cXD("500", cwn.by("The column {1} is read-only in the [{0}] table.", new string[] { miMetadata.x(), colMeta.B() }));
                            }
                        }
                        if (cwn.@is(miMetadata.x(), "AccessControlRules") && cwn.@is(colMeta.B(), "CalendarId"))
                        {
                            if (isInsert)
                            {
                                allSQLConditions.Add(new cwD(colName, colValue));
                            }
                            else
                            {
                                throw new cXD("500", cwn.by("The column {1} is read-only in the [{0}] table.", new string[] { miMetadata.x(), colMeta.B() }));
                            }
                        }
                        // Types 5, 17 and 6 are parsed and reformatted through cXn; type 3 values
                        // are lowercased.
                        if (colMeta.Q() == 5 || colMeta.Q() == 17 || colMeta.Q() == 6)
                        {
                            if (!String.IsNullOrEmpty(colValue) && !cwn.@is(colValue, "null"))
                            {
                                tempDate = cXn.V(colValue, false, true);
                                colValue = tempDate.Cr("");
                            }
                        }
                        else if (!(colValue == null) && colMeta.Q() == 3)
                        {
                            colValue = colValue.ToLower();
                        }

                        // sendNotification on insert or update becomes a query condition under its
                        // internal name, with its value read by cwn.ip (default false) and written
                        // out through cwn.sR.
                        if ((myFunct == EqR.Insert || myFunct == EqR.Update) && aKK.p(colName, "sendNotification"))
                        {
                            allSQLConditions.Add(new cwD(colMeta.vb("other:internalcolumnname"), cwn.sR(cwn.ip(colValue, false).ToString())));
                        }
                        else
                        {
                            // Path parameter columns become conditions keyed by internal name, or
                            // by the column name when there is none; they are not put in the body.
                            if ((myFunct == EqR.Insert || myFunct == EqR.Update) && cwn.ip(colMeta.vb("other:isPathParameter"), false))
                            {
                                string cN = colMeta.vb("other:internalcolumnname");
                                if (String.IsNullOrEmpty(cN))
                                {
                                    cN = colName;
                                }
                                allSQLConditions.Add(new cwD(cN, colValue));
                            }
                            else
                            {
                                columnValues.Add(new MJ(colName, colValue, colMeta));
                            }
                        }
                    }
                }
            }
            // Runs after the loop so that extra options are added once per statement.
            OpSpecificOptions(myFunct, allSQLConditions);
            return columnValues;
        }

        /// <summary>
        /// For events tables, inserts and updates add conferenceDataVersion=1.
        /// </summary>
        private void OpSpecificOptions(EqR withConditions, EDh<cwD> allSQLConditions)
        {
            if (withConditions == EqR.Insert || withConditions == EqR.Update)
            {
                if (cwn.ip(miMetadata.vb("other:isEventsTable"), false))
                {
                    allSQLConditions.Add(new cwD("conferenceDataVersion", "1"));
                }
            }
        }

        /// <summary>
        /// Unlike ProcessKeyCondition, a SELECT with no key in WHERE is allowed. A LIMIT of 0 or
        /// more becomes maxResults.
        /// </summary>
        private void ProcessSelect(ERR query)
        {

            if (query.Pk() != null)
            {
                this.Sl(query.Pk());
            }
            if (query.a() > -1)
            {
                allSQLConditions.Add(new cwD("maxResults", query.a().ToString()));
            }
            this.AddOrderBy(query);
        }

        /// <summary>
        /// Only plain column sort items with known metadata count, and a failed metadata lookup is
        /// ignored. Only ascending "updated" produces an orderBy condition; sorting on other
        /// columns adds nothing.
        /// </summary>
        private void AddOrderBy(ERR query)
        {
            string orderBy = "";
            using (EIS<ERw> sortItems = query.Pv().Q())
            {
                while (sortItems.MoveNext())
                {
                    ERw sortItem = sortItems.Current;
                    if (sortItem.M() is Eow)
                    {
                        Eow column = (Eow)sortItem.M();
                        Eyh colMeta = null;
                        try
                        {
                            colMeta = this.miColsmeta.s(column.K());
                        }
                        catch (cXD)
                        {
                        }
                        if (colMeta != null)
                        {
                            string colName = colMeta.B().ToLower();
                            if (sortItem.U() == Eny.Ascending)
                            {
                                if (colName.Equals("updated"))
                                {
                                    orderBy += "updated";
                                }
                                if (!String.IsNullOrEmpty(orderBy))
                                {
                                    allSQLConditions.Add(new cwD("orderBy", orderBy));
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks a WHERE node and turns supported parts into conditions, returning true only when
        /// the whole node was turned into conditions. For AND, both sides are walked; for example,
        /// Id = 'x' AND start_dateTime &lt;= '...' gives two conditions and true. Other logical
        /// nodes return false without walking their children and without being recorded.
        /// </summary>
        public bool Sl(EID nDw)
        {
            if (nDw is EIl)
            {
                EIl logicalNode = (EIl)nDw;
                Eou rator = logicalNode.c();
                bool leftHandled = false;
                bool rightHandled = false;
                if (rator == Eou.AND)
                {
                    leftHandled = this.Sl(logicalNode.N());
                    rightHandled = this.Sl(logicalNode.Y());
                }
                return leftHandled && rightHandled;
            }
            else
            {


                if (nDw is EIu)
                {
                    EIu comparison = (EIu)nDw;
                    Enc colType = comparison.j();

                    cGS coACol = new cGS();
                    cGS coAVal = new cGS();
                    // clS.Q fills the column and value holders and reports whether the comparison
                    // has a supported shape.
                    bool isSupported = clS.Q(comparison, coACol, coAVal, this.miColsmeta, colType, "other:internalcolumnname");

                    bool filterAllowed = false;
                    bool validFilter = false;
                    bool validunsupportedFilter = false;

                    if (coACol.efd != null)
                    {
                        // A column counts as filterable unless its metadata says otherwise. Key
                        // columns (oe()) accept only equality, and values in the column's
                        // unsupportedFilterValues list are refused.
                        filterAllowed = cwn.ip(coACol.efd.vb("other:filterable"), true);
                        validFilter = CheckValidFilter(colType, coACol.efd.oe());
                        validunsupportedFilter = IsSupportedFilterValue(coACol.efd, coAVal.O);
                    }

                    if (!string.IsNullOrEmpty(coAVal.O) && isSupported && filterAllowed && validFilter && validunsupportedFilter)
                    {
                        int colduwType = coACol.efd.Q();
                        string SpNam = coACol.AT().B();
                        if (aKK.p(SpNam, "singleevents"))
                        {
                            allSQLConditions.Add(new cwD("singleEvents", coAVal.O));
                            return true;
                        }
                        // Date columns of types 6 and 5 are only supported as start_dateTime with
                        // < or <= (timeMax), end_dateTime with > or >= (timeMin), or Updated with
                        // > or >= (updatedMin). The inclusive forms adjust the date through t(-1)
                        // or t(1) before formatting. Any other date comparison falls through to
                        // the unprocessed list.
                        if (colduwType == 6 || colduwType == 5)
                        {
                            tempDate = cXn.V(coAVal.O, false, true);
                            if (coACol.AF().Equals("start_dateTime") && (colType == Enc.LESS_EQUAL || colType == Enc.LESS))
                            {
                                if (colType == Enc.LESS_EQUAL)
                                {
                                    tempDate.t(-1);
                                }
                                allSQLConditions.Add(new cwD("timeMax", tempDate.Cr("")));
                                return true;
                            }
                            else if (coACol.AF().Equals("end_dateTime") && (colType == Enc.GREATER || colType == Enc.GREATER_EQUAL))
                            {
                                if (colType == Enc.GREATER_EQUAL)
                                {
                                    tempDate.t(1);
                                }
                                allSQLConditions.Add(new cwD("timeMin", tempDate.Cr("")));
                                return true;
                            }
                            else if (coACol.AF().Equals("Updated") && (colType == Enc.GREATER || colType == Enc.GREATER_EQUAL))
                            {
                                if (colType == Enc.GREATER_EQUAL)
                                {
                                    tempDate.t(1);
                                }
                                allSQLConditions.Add(new cwD("updatedMin", tempDate.Cr("")));
                                return true;
                            }
                        }
                        else
                        {
                            // The key flag is set once by a key column, except that calendarid
                            // does not count as the key on AllCalendars or AccessControlRules,
                            // where it is part of the path.
                            if (!allRequiredDataPresent)
                            {
                                allRequiredDataPresent = coACol.efd.oe() && (!cwn.@is(coACol.AT().B(), "calendarid")
                                    || !cwn.@is(miMetadata.x(), "AllCalendars")
                                    && !cwn.@is(miMetadata.x(), "AccessControlRules"));
                            }

                            allSQLConditions.Add(new cwD(coACol.AF(), coAVal.O));
                            return true;
                        }
                    }
                }

                //outbut the node for JSQL funcs
                unprocessedNodes.Add(new aSJ(nDw, EGb.Unsupported));
            }
            return false;
        }
        /// <summary>
        /// Key columns allow only EQUAL; other columns allow EQUAL and the four ordering operators.
        /// Every other operator is rejected.
        /// </summary>
        private bool CheckValidFilter(Enc sqlOpType, bool onlyEquals)
        {
            bool validFilter;
            if (onlyEquals)
            {
                validFilter = (sqlOpType == Enc.EQUAL);
            }
            else
            {
                validFilter = sqlOpType == Enc.GREATER_EQUAL || sqlOpType == Enc.GREATER
                    || sqlOpType == Enc.LESS_EQUAL || sqlOpType == Enc.LESS || sqlOpType == Enc.EQUAL;
            }

            return validFilter;
        }
        /// <summary>
        /// Chooses path templates by table. For events tables, the calendar id goes into the path,
        /// and the {id} item form is chosen only once a key was found. Calendars and
        /// AccessControlRules switch on the operation, and EventInstances switches on a true
        /// singleEvents filter. Tables not listed get one empty template.
        /// </summary>
        private string[] GetKeyColumnsODataNames()
        {
            string mdName = miMetadata.x();
            String[] odataResName;
            if (cwn.ip(miMetadata.vb("other:isEventsTable"), false))
            {
                string calId = null;
                if (cwn.@is(mdName, "AllCalendars"))
                {
                    // For AllCalendars, the calendarId condition moves out of the query conditions
                    // and into the path.
                    calId = GetCalendarIdAndRem();
                }
                else
                {
                    calId = miMetadata.vb("calendarid");
                }
                odataResName = new[] { (!allRequiredDataPresent ? "/calendars/" + cwn.sb(calId) + "/events" : "/calendars/" + cwn.sb(calId) + "/events/{id}") };
            }
            else if (cwn.@is(mdName, "Calendars"))
            {
                if (myFunct == EqR.Select)
                {
                    odataResName = new[] { "/users/me/calendarList/{id}", "/users/me/calendarList" };
                }
                else if (myFunct == EqR.Insert)
                {
                    string[] paths;
                    if (!allRequiredDataPresent)
                    {
                        paths = new[] { "/calendars" };
                    }
                    else
                    {
                        paths = new[] { "/users/me/calendarList" };
                    }
                    odataResName = paths;
                }
                else
                {
                    odataResName = new[] { "/calendars/{id}" };
                }
            }
            else if (cwn.@is(mdName, "Colors"))
            {
                odataResName = new[] { "/colors" };
            }
            else if (cwn.@is(mdName, "EventInstances"))
            {
                if (!HasSingleEventIntanceFilter())
                {
                    odataResName = new[] { "/calendars/{calendarid}/events/{eventid}/instances" };
                }
                else
                {
                    odataResName = new[] { "/calendars/{calendarid}/events/{eventid}" };
                }
            }
            else if (cwn.@is(mdName, "AccessControlRules"))
            {
                if (myFunct == EqR.Select)
                {
                    odataResName = new[] { "/calendars/{calendarid}/acl/{id}", "/calendars/{calendarid}/acl" };
                }
                else if (myFunct == EqR.Insert)
                {
                    odataResName = new[] { "/calendars/{calendarid}/acl" };
                }
                else
                {
                    odataResName = new[] { "/calendars/{calendarid}/acl/{id}" };
                }
            }
            else
            {
                odataResName = new string[] { "" };
            }
            return odataResName;
        }

        /// <summary>
        /// Reads the first singleEvents condition through cwn.iF with default true; it returns
        /// false when there is no such condition.
        /// </summary>
        private bool HasSingleEventIntanceFilter()
        {
            if (allSQLConditions != null)
            {
                using (bZl<cwD> odataValuesEtr = allSQLConditions.R())
                {
                    while (odataValuesEtr.MoveNext())
                    {
                        cwD pair = odataValuesEtr.Current;
                        if (cwn.@is(pair.S, "singleEvents"))
                        {
                            return (cwn.iF(pair.F, true));
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// On insert, the calendar id comes from the statement's values and must not be empty.
        /// Otherwise the first calendarId condition is taken and removed so it is not sent as a
        /// query parameter too. The loop breaks right after Remove because the list has changed
        /// under the enumerator. Returns "" when no such condition exists.
        /// </summary>
        private string GetCalendarIdAndRem()
        {
            string calId = "";
            if (myFunct == EqR.Insert)
            {
                calId = clS.wV(connPro.Xz(), "calendarId");
                if (String.IsNullOrEmpty(calId))
                {
                    throw aSS.i("500", "The CalendarId must be specified.", new object[0]);
                }
            }
            else
            {
                string odataName;
                using (bZl<cwD> conditions = allSQLConditions.R())
                {
                    while (conditions.MoveNext())
                    {
                        cwD pair = conditions.Current;
                        odataName = pair.S;
                        if (cwn.@is(odataName, "calendarId"))
                        {
                            calId = pair.F;
                            allSQLConditions.Remove(pair);
                            break;
                        }
                    }
                }
            }

            return calId;
        }

        /// <summary>
        /// A column with no unsupportedFilterValues list accepts any value; otherwise the value is
        /// checked against the comma-split list with cwn.sa, passing true.
        /// </summary>
        private bool IsSupportedFilterValue(Eyh colsmeta, string toCheck)
        {
            bool isSupportedValue = true;
            string[] unsupportedFilterValues = cwn.bb(colsmeta.vb("other:unsupportedFilterValues"), ",");
            if (unsupportedFilterValues != null)
            {
                isSupportedValue = !cwn.sa(unsupportedFilterValues, toCheck, true);
            }
            return isSupportedValue;
        }
        /// <summary>
        /// Returns the AllDayEvent body value, or "false" when that column was not set.
        /// </summary>
        public string p()
        {
            String allDay = this.a(columnValues, "AllDayEvent") != null ? this.a(columnValues, "AllDayEvent").Q : "false";
            return allDay;
        }

        /// <summary>
        /// Hands back the list of WHERE nodes Sl could not turn into conditions.
        /// </summary>
        public EDh<aSJ> s()
        {
            EDh<aSJ> nodes = unprocessedNodes;
            return nodes;
        }

        /// <summary>
        /// Query and path conditions from WHERE, options and path-parameter columns;
        /// GetCalendarIdAndRem may remove from it.
        /// </summary>
        EDh<cwD> allSQLConditions = new EDh<cwD>();
        EDh<awy.MJ> columnValues = new EDh<awy.MJ>();
        /// <summary>
        /// Decides between collection and item path templates in GetKeyColumnsODataNames.
        /// </summary>
        bool allRequiredDataPresent = false;
        /// <summary>
        /// None until M sets it; Sy and the path choice depend on it.
        /// </summary>
        EqR myFunct = EqR.None;
        EDh<aSJ> unprocessedNodes = new EDh<aSJ>();

        /// <summary>
        /// One column value for the request body: the column name, its text value (null for SQL
        /// NULL) and its metadata.
        /// </summary>
        public sealed class MJ
        {

            public string s;
            public string Q;
            public Eyh S;
            public MJ(string colName, string colValue, Eyh Column)
            {
                this.s = colName;
                this.Q = colValue;
                this.S = Column;
            }

        }
    }
}
