/*
 * Holds the per-run state of a connector and turns fetched rows into output records. Configure
 * fills Context, Connection, Query, Entity, SearchTerms and Target, so it must run before the
 * other members, and LoadColumns must run before MapFieldValues or ProcessRecords, which read
 * Columns. ProcessRecords drops rows outside the from/to window, rewrites date and time columns,
 * stamps target and search terms, and emits each row through the context. Paging state lives in
 * the context key "rows@next" as "nextpage|count": SetNextPageUrl reads the part before the bar
 * and ProcessRecords reads and rewrites the count after it.
 */
namespace Annotations {
    internal abstract class ConnectorBase {
        #region Vars
        protected internal RecordList Results = new RecordList();
        protected internal Record2[] Columns = new Record2[0];
        protected internal ExecutionContext Context = null;
        protected internal Record2 Entity = null;
        protected internal Record2 Connection = null;
        protected internal Record2 Query = null;
        protected internal Record2 OverrideValues = null;
        protected internal DataQuery Request = null;
        protected internal string Target = "";
        protected internal string SearchTerms = "";
        protected internal int Limit = 0;
        /// <summary>
        /// Nine context keys that CopyStandardFields copies onto a record.
        /// </summary>
        protected internal static string[] StandardFieldNames = { "Target", "Period", "FromDateTime", "ToDateTime", "offset", "Mailbox", "Distance", "TaggedUser", "LocationUser" };
        #endregion
        #region Initialize
        protected internal void Initialize(ExecutionContext context) {
            Configure(context, true);
        }
        /// <summary>
        /// Initialize is this call with fullSetup true. An Entity set beforehand is kept; only a
        /// null one is taken from the context.
        /// </summary>
        protected internal void Configure(ExecutionContext context, bool fullSetup) {
            Context = context;
            ServiceProvider service = (ServiceProvider)Context.Qx("language.service");
            Connection = service.QQ("_connection");
            Query = service.QQ("_query");
            if (Entity == null) {
                Entity = context.QQ();
            }
            StringHelper.c(context.QY(), Entity, false);
            ConnectionHelper.d(context, Connection, Entity, fullSetup);
            SearchTerms = ConnectionHelper.u(Context, Connection);
            Target = ConnectionHelper.f(Context, Connection);
        }
        protected internal void SetNextPageUrl(Record2 request) {
            if (!StringHelper.Um(Context.Qh("rows@next"))) {
                // Only the text before the first "|" is used, so "rows@next" of "p2|25" sets URL
                // to "p2".
                request.Yz("URL", StringHelper.lO(Context.Qh("rows@next"), "|")[0]);
            }
        }
        #endregion
        #region Get
        /// <summary>
        /// Reuses the existing list by clearing it, creating one only when Results is null; the
        /// host call is skipped when Context is null.
        /// </summary>
        protected internal void PrepareResults(DataQuery query, Record2 request, ExecutionOptions options) {
            if (Results == null) {
                Results = new RecordList();
            } else {
                Results.Clear();
            }
            if (Context != null) {
                ((IConnectorHost)Context).EP(query, request, options);
            }
        }
        protected internal void ReadLimit() {
            // The connection's value is the default and a query "Limit" replaces it. Limit 0 means
            // no cap, since every check below also needs Limit > 0.
            Limit = ConnectionHelper.N(Connection);
            if (!StringHelper.Um(Query.JF("Limit"))) {
                Limit = StringHelper.Ug(Query.JF("Limit"));
            }
        }
        #endregion
        #region SetSchema
        public void LoadColumns() {
            // Both keys are set on Entity before the host lookup so it can read them.
            Entity.Yz(FieldNames.C, Connection.JF(FieldNames.C));
            Entity.Yz("query:table", Query.JF("Table"));
            // The columns are copied element by element into a new Columns array.
            Record2[] columns = ((IConnectorHost)Context).Yg(new AggregateQuery(), Entity);
            Columns = new Record2[columns.Length];
            for (int index = 0; index < columns.Length; index++) {
                Columns[index] = columns[index];
            }
        }
        protected internal void MapFieldValues() {
            for (int index = 0; index < Columns.Length; index++) {
                Record2 column = Columns[index];
                // Read-only columns and any named target, accountid or id in any letter case are
                // never mapped.
                if (StringHelper.lT(column.JF("IsReadOnly"), false) || column.JF("ColumnName").ToLower().Equals("target") || column.JF("ColumnName").ToLower().Equals("accountid") || column.JF("ColumnName").ToLower().Equals("id")) {
                    continue;
                }
                if (Entity.JF(column.JF("ColumnName")) != null) {
                    Entity.Yz("FieldName#", column.JF("other:internalcolumnname"));
                    Entity.Yz("FieldType#", column.JF("DataType"));
                    Entity.Yz("Fieldvalue#", Entity.JF(column.JF("ColumnName")));
                }
            }
        }
        #endregion
        #region Query
        public void ProcessRecords() {
            int count = 0;
            // The count resumes from the part after "|", so the limit spans pages; int.Parse
            // throws if that part is not an integer.
            if (!StringHelper.Um(Context.Qh("rows@next"))) {
                count = int.Parse(StringHelper.lO(Context.Qh("rows@next"), "|")[1]);
            }
            DateParser parser = new DateParser();
            // A context value takes precedence over the entity's, for both ends of the window.
            string fromText = Context.Qh("fromdatetime") == null ? Entity.JF("fromdatetime") : Context.Qh("fromdatetime");
            string toText = Context.Qh("todatetime") == null ? Entity.JF("todatetime") : Context.Qh("todatetime");
            DateParser fromDate = null, toDate = null;
            if (!StringHelper.Um(fromText)) {
                fromDate = parser.M(fromText);
            }
            if (!StringHelper.Um(toText)) {
                toDate = parser.M(toText);
            }
            // The placeholder key is never used, because the loop below runs only when
            // OverrideValues is non-null, and then the keys are replaced.
            string[] overrideKeys = { "" };
            if (OverrideValues != null) {
                overrideKeys = OverrideValues.Qw();
            }
            for (int index = 0; index < this.Results.d(); index++) {
                Record record = (Record)this.Results.p(index);
                string recordTime = record.p("created_time");
                // Falls back to updated_time; a row with neither time passes the window filter.
                if (StringHelper.Um(recordTime)) {
                    recordTime = record.p("updated_time");
                }
                if (!StringHelper.Um(recordTime)) {
                    if (fromDate != null && recordTime != null) {
                        DateParser recordDate = parser.M(recordTime);
                        // The row is skipped when fromDate.u gives a positive result, or below
                        // when toDate.u gives zero or less.
                        if (fromDate.u(recordDate) > 0) {
                            continue;
                        }
                    }
                    if (toDate != null && recordTime != null) {
                        DateParser recordDate = parser.M(recordTime);
                        if (toDate.u(recordDate) <= 0) {
                            continue;
                        }
                    }
                }
                for (int columnIndex = 0; columnIndex < Columns.Length; columnIndex++) {
                    Record2 column = Columns[columnIndex];
                    string internalName = column.JF("other:internalcolumnname");
                    // Columns without an internal name are left untouched.
                    if (!StringHelper.Um(internalName)) {
                        string value = record.p(internalName);
                        string dataType = column.JF("DataType").ToLower();
                        // Date and datetime values are rewritten only when Uv passes, while time
                        // values are always rewritten; ll falls back to 0 for the number.
                        if ((dataType.Equals("datetime") || dataType.Equals("date")) && !StringHelper.Um(value) && StringHelper.Uv(value)) {
                            DateParser date = DateParser.LL(StringHelper.ll(value, 0L));
                            value = date.QU() + " " + date.Qx();
                        } else if (dataType.Equals("time")) {
                            DateParser date = DateParser.LL(StringHelper.ll(value, 0L));
                            value = date.H("");
                        }
                        record.YA(column.JF("ColumnName"), value);
                    }
                }
                if (OverrideValues != null) {
                    for (int keyIndex = 0; keyIndex < overrideKeys.Length; keyIndex++) {
                        // The override values are written into the context again for every row.
                        Context.YC(overrideKeys[keyIndex], OverrideValues.JF(overrideKeys[keyIndex]));
                    }
                }
                if (!StringHelper.Um(Target)) {
                    record.YA("target", Target);
                }
                if (!StringHelper.Um(SearchTerms)) {
                    record.YA("searchterms", SearchTerms);
                }
                Record output = ((IRecordWrapper)Context.QF()).y();
                output.H(record.e());
                count++;

                if (!StringHelper.Um(output.u("Nextpage", 1))) {
                    bool hasMore = true;
                    // Example: Limit 10 and count reaching 10 leaves "rows@next" unchanged instead
                    // of pointing at a further page, and the break below ends the loop.
                    if (Limit > 0 && Limit - count <= 0) {
                        hasMore = false;
                    }
                    if (hasMore) {
                        Context.YC("rows@next", $"{output.u("Nextpage", 1)}|{count}");
                    }
                }
                Context.QJ();
                // With "rows@next" of "x|8" and Limit 10, only two more rows are emitted.
                if (count >= Limit && Limit > 0) {
                    break;
                }
            }
        }
        public static void CopyStandardFields(Record2 target, ExecutionContext context) {
            for (int index = 0; index < StandardFieldNames.Length; index++) {
                string fieldName = StandardFieldNames[index];
                // Only fields for which Um gives false are copied, so other values on target are
                // kept.
                if (!StringHelper.Um(context.Qh(fieldName))) {
                    target.Yz(fieldName, context.Qh(fieldName));
                }
            }
        }
        #endregion
    }
}
