/*
 * Runs an INFER query over a bucket (with optional scope and collection) and turns the answer into
 * result rows describing inferred columns, child tables, or both. RunInference sets up the
 * settings, the lists and the state before calling ExecuteQuery with this object as the sink, so
 * the callbacks below can fill the lists. Response bytes go to reader, characters go to navigator,
 * and the resulting key, value and end events drive a small state machine. Each "properties" block
 * is handed to a fresh FlavorSchemaParser, whose maps are stored index-aligned with the Flavor
 * strings. Once the query returns, EmitSchemaRows and EmitChildTableRows read those lists.
 */
using System;
using System.Globalization;

namespace App.Counters
{
    internal class SchemaInferrer : RestRequestBase, IProcedure, bZ, IResponseSink, ITextSink
    {
        /// <summary>
        /// Column layout for schema rows, positions 0 to 6; every row built in EmitSchemaRows
        /// supplies its seven values in this order.
        /// </summary>
        private UserInputStore schemaColumns;
        /// <summary>
        /// Column layout for child-table rows, positions 0 to 5; EmitChildTableRows fills the six
        /// values in this order.
        /// </summary>
        private UserInputStore childTableColumns;
        private string childSeparator;
        private string periodsSeparator;
        private bool flattenObjects;
        private int flattenArrays;
        private bool ignoreChildAggregates;
        private bool numericStrings;
        private FlavorSchemaParser flavorParser;
        private JsonNavigator navigator;
        private JsonStreamReader reader;
        /// <summary>
        /// Position in the response: 1 at top level, 2 after a "Flavor" name, 3 inside a
        /// "properties" block, 4 inside "errors", 5 after "msg", 6 after an error message. State 6
        /// is final: no callback handles it.
        /// </summary>
        private int state;
        private bool allFlavors;
        private bool includeSchema;
        private bool includeChildTables;
        /// <summary>
        /// One entry per "Flavor" string. The flavor branches use index i here to read entry i of
        /// the three lists below, so the n-th Flavor string must come before the n-th properties
        /// block.
        /// </summary>
        private ItemList<ItemList<QueryParameter>> flavors;
        /// <summary>
        /// columnTypes, columnLabels and childPaths grow together in OnEndToken, one entry per
        /// completed properties block, so the same index refers to the same flavor in all three.
        /// </summary>
        private ItemList<KeyIndex<string, string>> columnTypes;
        private ItemList<KeyIndex<string, string>> columnLabels;
        private ItemList<KeyIndex<string, ChildPathInfo>> childPaths;

        public string GetEmptyText()
        {
            return "";
        }

        public void RunInference(ProcedureSession session)
        {
            SetRequestContext(session);
            // Both "bucket" and "mode" are required; the remaining settings are read without this
            // check.
            RequireSetting("Infer", "bucket");
            RequireSetting("Infer", "mode");
            ignoreChildAggregates = KeywordValidator.tG(session.YG("IgnoreChildAggregates"), false);
            allFlavors = KeywordValidator.tG(session.YG("allflavors"), false);
            numericStrings = KeywordValidator.tG(session.YG("NumericStrings"), true);
            // The mode list is lowercased before splitting, so "Schema,Child_Tables" turns on both
            // outputs. Unknown entries are ignored; if neither mode matches, the query still runs
            // but no rows are emitted.
            string[] modes = KeywordValidator.xJ(session.YG("mode").ToLower(), ',');
            // Both flags are reset here so a second run only reflects the modes it was given.
            includeSchema = false;
            includeChildTables = false;

            foreach (string mode in modes)
            {
                if (mode.Equals("schema"))
                    includeSchema = true;
                if (mode.Equals("child_tables"))
                    includeChildTables = true;
            }

            // The reader is given this object as its sink, and navigator also registers it through
            // navigator.j. The parsers expect "{" and "[" to arrive as keys and "}" and "]" as end
            // tokens, which is why brackets are configured to raise events.
            this.reader = new JsonStreamReader("UTF-8", this);
            navigator = new JsonNavigator();
            navigator.j(this);
            navigator.T(false);
            navigator.q(false);
            navigator.B("FireEventsOnBrackets=True");
            navigator.B("CacheContent=false");
            // The state machine must start at top level before ExecuteQuery delivers any event.
            state = 1;
            // Fresh lists on every run, so results from an earlier run never mix with this one.
            flavors = new ItemList<ItemList<QueryParameter>>();
            columnTypes = new ItemList<KeyIndex<string, string>>();
            columnLabels = new ItemList<KeyIndex<string, string>>();
            childPaths = new ItemList<KeyIndex<string, ChildPathInfo>>();
            flattenObjects = KeywordValidator.tG(session.YG("FlattenObjects"), true);
            flattenArrays = KeywordValidator.ty(session.YG("FlattenArrays"), 0);
            this.childSeparator = session.YG("ChildSeparator");
            periodsSeparator = session.YG("PeriodsSeparator");

            // The names passed here must match the positions the emit methods fill.
            this.schemaColumns = new UserInputStore();
            this.schemaColumns.t("@isschema", 0);
            this.schemaColumns.t(FlavorExprTag, 1);
            this.schemaColumns.t(FlavorValueTag, 2);
            this.schemaColumns.t("ColumnName", 3);
            this.schemaColumns.t("DataTypeName", 4);
            this.schemaColumns.t(PathSpecTag, 5);
            this.schemaColumns.t(FieldTag, 6);

            childTableColumns = new UserInputStore();
            childTableColumns.t(IsChildTableTag, 0);
            childTableColumns.t(FlavorExprTag, 1);
            childTableColumns.t(FlavorValueTag, 2);
            childTableColumns.t(ChildPathTag, 3);
            childTableColumns.t(PathSpecTag, 4);
            childTableColumns.t(IsArrayTag, 5);

            string bucket = session.YG("bucket");
            string scope = session.YG("scope");
            string collection = session.YG("collection");

            QueryBuilder query = new QueryBuilder();
            // Identifiers go inside backticks with embedded backticks doubled, so a bucket named
            // "a`b" becomes `a``b`.
            query.Ti("INFER `").Ti(QuoteIdentifier(bucket)).Ti("`");
            if (!KeywordValidator.ji(scope))
            {
                query.Ti(".`").Ti(QuoteIdentifier(scope)).Ti("`");
            }
            if (!KeywordValidator.ji(collection))
            {
                query.Ti(".`").Ti(QuoteIdentifier(collection)).Ti("`");
            }
            // The three tuning values go into the WITH object as bare JSON numbers, or as null
            // when missing or not numeric.
            query.Ti(" WITH {\"sample_size\":").Ti(NumberOrNull(session.YG("InferSampleSize"))).Ti(",");
            query.Ti("\"num_sample_values\":").Ti(NumberOrNull(session.YG("InferNumSampleValues"))).Ti(",");
            query.Ti("\"similarity_metric\":").Ti(NumberOrNull(session.YG("InferSimilarityMetric"))).Ti("}");
            string queryText = query.ToString();

            try
            {
                // ExecuteQuery receives this object as its sink; the lists read below are only
                // complete after it returns.
                this.ExecuteQuery(queryText, this);
            }
            catch (ComparisonException ex)
            {
                string message = ex.Message;
                // An empty keyspace, or a failure to sample one, ends the run without rows instead
                // of failing it; any other ComparisonException propagates.
                if (message.Contains("has no documents") || message.Contains("No documents found"))
                    return;
                if (message.Contains("Error getting random entry from keyspace"))
                    return;
                throw;
            }

            // The name chosen from the collected flavor expressions decides which branch the emit
            // methods take; null means no common name was found.
            string flavor = QueryParameter.SelectCommonName(flavors);
            if (includeSchema)
            {
                this.EmitSchemaRows(session, flavor);
            }
            if (includeChildTables)
            {
                EmitChildTableRows(session, flavor);
            }
        }

        private static string QuoteIdentifier(string name)
        {
            // Null passes through unchanged; only backticks are altered.
            return name == null ? null : name.Replace("`", "``");
        }

        private static string NumberOrNull(string value)
        {
            double number;
            // NumberStyles.Float allows surrounding whitespace, so " 500 " parses and is trimmed
            // to "500". Text such as "abc" gives the literal null, which keeps the WITH object
            // valid JSON.
            if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return value.Trim();
            return "null";
        }

        private string[] GetColumnNames(KeyIndex<string, string> map)
        {
            return KeywordValidator.ii<string>(map);
        }

        private string[] GetChildPathNames(KeyIndex<string, ChildPathInfo> map)
        {
            return KeywordValidator.ii<ChildPathInfo>(map);
        }

        private void EmitSchemaRows(ProcedureSession session, string flavor)
        {
            // With allFlavors, every flavor's columns are emitted with empty flavor columns, so a
            // column that appears in several flavors produces several rows.
            if (allFlavors)
            {
                for (int i = 0; i < columnTypes.GetCount(); i++)
                {
                    KeyIndex<string, string> types = columnTypes.ItemAt(i);
                    KeyIndex<string, string> labels = columnLabels.ItemAt(i);
                    string[] names = GetColumnNames(types);

                    foreach (string name in names)
                    {
                        ResultRow values = new ResultRow();
                        // Values 0 to 2 are the schema marker "true" and the empty flavor
                        // expression and value.
                        values.Add("true"); values.Add(""); values.Add("");
                        values.Add(name);
                        values.Add(types.r(name));
                        // A column without a label still gets an empty value so later values keep
                        // their positions.
                        if (labels.ContainsKey(name))
                        {
                            values.Add(labels.r(name));
                        }
                        else
                        {
                            values.Add("");
                        }
                        // The column name is written again in the last position, the FieldTag
                        // column.
                        values.Add(name);

                        ArgumentMap row = session.Tc();
                        row.fK(true);
                        row.fY(this.schemaColumns);
                        row.ff(values);
                        session.Te();
                    }
                }
            }
            else if ((flavor == null) && (columnTypes.GetCount() > 0))
            {
                // With no common flavor name, only the first flavor's columns are used. If
                // allFlavors is off, flavor is null and no flavor was parsed, nothing is emitted.
                KeyIndex<string, string> types = columnTypes.ItemAt(0);
                KeyIndex<string, string> labels = columnLabels.ItemAt(0);

                // generate a new set of columns
                string[] names = GetColumnNames(types);
                foreach (string name in names)
                {
                    ResultRow values = new ResultRow();
                    values.Add("true"); values.Add(""); values.Add("");

                    values.Add(name);
                    values.Add(types.r(name));
                    if (labels.ContainsKey(name))
                    {
                        values.Add(labels.r(name));
                    }
                    else
                    {
                        values.Add("");
                    }

                    values.Add(name);

                    ArgumentMap row = session.Tc();
                    row.fK(true);
                    row.fY(this.schemaColumns);
                    row.ff(values);
                    session.Te();
                }
            }
            else if (flavor != null)
            {
                // Keyed by the resolved flavor value: when two flavors resolve to the same value,
                // only the first one emits rows.
                KeyIndex<string, QueryParameter> seen = new KeyIndex<string, QueryParameter>();
                for (int i = 0; i < flavors.GetCount(); i++)
                {
                    ItemList<QueryParameter> parameters = flavors.ItemAt(i);
                    // A flavor whose parameters lack the common name is skipped, together with its
                    // column set at the same index.
                    QueryParameter match = QueryParameter.FindByName(parameters, flavor);
                    if (match == null) continue;

                    if (seen.ContainsKey(match.ResolveValue())) continue;
                    seen.g(match.ResolveValue(), match);

                    KeyIndex<string, string> types = columnTypes.ItemAt(i);
                    KeyIndex<string, string> labels = columnLabels.ItemAt(i);

                    // generate a new set of columns
                    string[] names = GetColumnNames(types);
                    foreach (string name in names)
                    {
                        ResultRow values = new ResultRow();
                        values.Add("true");
                        // Here the flavor columns carry the encoded parameter and its resolved
                        // value, so each row can be traced to the flavor that produced it.
                        values.Add(EncodeValue(match.ToString()));
                        values.Add(match.ResolveValue());

                        values.Add(name);
                        values.Add(types.r(name));
                        if (labels.ContainsKey(name))
                        {
                            values.Add(labels.r(name));
                        }
                        else
                        {
                            values.Add("");
                        }

                        values.Add(name);

                        ArgumentMap row = session.Tc();
                        row.fK(true);
                        row.fY(this.schemaColumns);
                        row.ff(values);
                        session.Te();
                    }
                }
            }
        }

        private void EmitChildTableRows(ProcedureSession session, string flavor)
        {
            // Same three-way choice as EmitSchemaRows, applied to child paths and
            // childTableColumns.
            if (allFlavors)
            {
                for (int i = 0; i < childPaths.GetCount(); i++)
                {
                    KeyIndex<string, ChildPathInfo> paths = childPaths.ItemAt(i);
                    string[] names = this.GetChildPathNames(paths);

                    foreach (string name in names)
                    {
                        ChildPathInfo info = paths.r(name);

                        ResultRow values = new ResultRow();
                        values.Add("true");
                        values.Add("");
                        values.Add("");
                        // Values 3 to 5 are the child path, its parent nesting path and whether
                        // the entry marks an array.
                        values.Add(info.FieldPath);
                        values.Add(info.ParentPath);
                        values.Add(info.IsArray ? "true" : "false");

                        ArgumentMap row = session.Tc();
                        row.fK(true);
                        row.fY(childTableColumns);
                        row.ff(values);
                        session.Te();
                    }
                }
            }
            else if ((flavor == null) && (childPaths.GetCount() > 0))
            {
                KeyIndex<string, ChildPathInfo> paths = childPaths.ItemAt(0);
                string[] names = this.GetChildPathNames(paths);

                // generate columns
                foreach (string name in names)
                {
                    ChildPathInfo info = paths.r(name);

                    ResultRow values = new ResultRow();
                    values.Add("true");
                    values.Add("");
                    values.Add("");
                    values.Add(info.FieldPath);
                    values.Add(info.ParentPath);
                    values.Add(info.IsArray ? "true" : "false");

                    ArgumentMap row = session.Tc();
                    row.fK(true);
                    row.fY(childTableColumns);
                    row.ff(values);
                    session.Te();
                }
            }
            else if (flavor != null)
            {
                // As in EmitSchemaRows, a repeated resolved value is emitted only once.
                KeyIndex<string, QueryParameter> seen = new KeyIndex<string, QueryParameter>();
                for (int i = 0; i < flavors.GetCount(); i++)
                {
                    ItemList<QueryParameter> parameters = flavors.ItemAt(i);
                    QueryParameter match = QueryParameter.FindByName(parameters, flavor);
                    if (match == null) continue;

                    if (seen.ContainsKey(match.ResolveValue())) continue;
                    seen.g(match.ResolveValue(), match);

                    KeyIndex<string, ChildPathInfo> paths = childPaths.ItemAt(i);
                    string[] names = this.GetChildPathNames(paths);

                    // generate columns
                    foreach (string name in names)
                    {
                        ChildPathInfo info = paths.r(name);

                        ResultRow values = new ResultRow();
                        values.Add("true");
                        values.Add(EncodeValue(match.ToString()));
                        values.Add(match.ResolveValue());
                        values.Add(info.FieldPath);
                        values.Add(info.ParentPath);
                        values.Add(info.IsArray ? "true" : "false");

                        ArgumentMap row = session.Tc();
                        row.fK(true);
                        row.fY(childTableColumns);
                        row.ff(values);
                        session.Te();
                    }
                }
            }
        }

        public void OnResponseData(int kind, byte[] data, int offset, int length)
        {
            // Only data of kind 1 is parsed; other kinds are dropped.
            if (kind == 1)
            {
                try
                {
                    // Parse the content in JSON
                    this.reader.N(data, offset, length);
                }
                catch (Exception ex)
                {
                    // Only the first failure is kept in PendingError; later decoding errors are
                    // ignored.
                    if (PendingError == null)
                    {
                        PendingError = new ComparisonException("Couchbase", "Failure when decoding server response: " + KeywordValidator.Mq(ex));
                    }
                }
            }
        }

        public void OnPropertyName(string name)
        {
            switch (state)
            {
                case 1:
                    // The value that follows arrives in OnStringValue, which returns the machine
                    // to state 1.
                    if (name.Equals("Flavor"))
                    {
                        state = 2;
                        break;
                    }
                    if (name.Equals("properties"))
                    {
                        // Each properties block gets its own parser built from the run's settings,
                        // so no state carries over from the previous flavor.
                        flavorParser = new FlavorSchemaParser(periodsSeparator, this.childSeparator, flattenObjects, flattenArrays, ignoreChildAggregates, numericStrings);
                        state = 3;
                        break;
                    }

                    if (name.Equals("errors"))
                    {
                        state = 4;
                        break;
                    }
                    break;

                case 3:
                    // Inside a properties block every name is forwarded, including the nested
                    // "properties", "items" and "samples" keys.
                    flavorParser.OnKey(name);
                    break;

                case 4:

                    // Inside "errors", names other than "msg" are ignored.
                    if (name.Equals("msg"))
                    {
                        state = 5;
                        break;
                    }
                    break;
            }
        }

        public void OnEndToken(string token)
        {
            switch (state)
            {
                case 3:
                    flavorParser.OnEnd(token);
                    // The parser reports completion once the properties block's outer brace
                    // closes; its maps are then stored together, keeping the three lists aligned.
                    if (flavorParser.IsComplete())
                    {
                        flavorParser.Finish();
                        columnLabels.Add(flavorParser.GetFieldLabels());
                        columnTypes.Add(flavorParser.GetFieldTypes());
                        childPaths.Add(flavorParser.GetNestedFields());
                        flavorParser = null;
                        state = 1;
                    }
                    break;
            }
        }

        public void OnStringValue(string value)
        {
            switch (state)
            {
                case 2:
                    // Moving back to state 1 immediately means only one string is taken per
                    // "Flavor" name.
                    flavors.Add(QueryParameter.ParseParameters(value));
                    state = 1;
                    break;
                case 3:
                    flavorParser.OnValue(value);
                    break;
                case 5:
                    // Moving to state 6 first stops all later events from being handled after an
                    // error message.
                    state = 6;
                    if (PendingError == null)
                    {
                        PendingError = new ComparisonException("Couchbase", "Error recevied from server: " + value);
                    }
                    break;

            }
        }

        public void OnContentType(string name, string value)
        {
            // An error is recorded when KeywordValidator.tw accepts the header name against
            // "content-type" and the value does not contain "json", unless an earlier error is
            // already pending.
            if ((KeywordValidator.tw(name, "content-type"))
                && (!value.Contains("json")))
            {
                if (PendingError == null)
                    PendingError = new ComparisonException("Couchbase", "Invalid JSON markup. Expected json, but instead found [" + value + "]");
            }
        }

        public void OnServerError(int code, string message)
        {
            // A code of 0 is not treated as an error.
            if ((code != 0) && (PendingError == null))
                PendingError = new ComparisonException(code.ToString(), message);
        }

        public void OnNotice(int code, string message) { } // empty method

        public void OnTextFragment(string text) { } // empty method

        public void OnSeparator(string text) { } // empty method

        public void OnEnd() { } // empty method

        public void OnFinished() { } // empty method

        public void OnNumberPair(int number, string text) { } // empty method

        public void OnNamedNumber(string name, int number, string text) { } // empty method

        public void OnIntegerValue(int value) { } // empty method

        public void OnPropertyValue(int index, string name, string value) { } // empty method

        public void OnBoolArray(string text, bool[] flags) { } // empty method

        public void OnTypedValue(string first, string second, string third, string fourth, string fifth, bool flag) { } // empty method

        public void OnBinaryValue(byte[] data, string first, string second, string third, bool[] flags) { } // empty method

        public void OnTextOnly(string text) { } // empty method

        public void OnCount(int count) { } // empty method

        public void OnNamedInt(string name, int number, string text) { } // empty method

        public void OnCharacters(char[] data, int offset, int length)
        {
            // Character data goes straight to navigator, which raises the events handled above.
            this.navigator.L(data, offset, length);
        }

        public SchemaInferrer() { } // constructor
    }
}
