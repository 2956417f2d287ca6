/*
 * Turns a parsed statement into named parameters and a result text for an endpoint. Callers set
 * the schema, request, mode and item key, then call Dispatch, which picks a path by mode. A select
 * applies the select items, WHERE, grouping, projection and ordering; an update reads the WHERE; a
 * delete reads the WHERE and the column values; an attach reads only the column values. WHERE
 * conditions that can be mapped become Parameters entries keyed by lower-case column name, and
 * those that cannot are added to Failures. Every path ends in CreateResultText, which a subclass
 * must override.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace QueryEngine
{
    internal class QueryBuilder
    {
        protected internal ColumnSet Schema;
        /// <summary>
        /// The parsed statement; ApplyResponse also casts it to ColumnDef for grouping, projection
        /// and ordering.
        /// </summary>
        protected internal ColumnSpec Request;
        protected internal ColumnKind Mode;
        protected internal MetadataRecord Options;
        protected internal string ItemKey;
        protected internal string Result;
        protected internal string SortOrder;
        protected internal int Level;
        /// <summary>
        /// Shared by filter conditions and column values, both of which key their entries by
        /// lower-case column name.
        /// </summary>
        protected internal AliasMap<string, QueryParameter> Parameters = new AliasMap<string, QueryParameter>();
        protected internal bool IsSubQuery = false;
        /// <summary>
        /// Defaults to false, so columns whose resolved text is null are skipped unless
        /// SetExcludeMissing(true) was called.
        /// </summary>
        private bool keepMissing = false;
        /// <summary>
        /// Conditions that could not be turned into parameters, each tagged with the
        /// decomposition-error level and holding the whole refused term.
        /// </summary>
        protected internal ValueList<PendingFilter> Failures = new ValueList<PendingFilter>();
        /// <summary>
        /// Lower-case names of the columns already filtered in the current WHERE pass. It is
        /// cleared before each pass that Dispatch drives, but not when ApplyCondition is called
        /// directly, as the handlers do.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<string> filteredNames = new System.Collections.Generic.HashSet<string>();

        /// <summary>
        /// Constructor to initialize all variable internals.
        /// </summary>
        public QueryBuilder()
        {
        }
        
        /// <summary>
        /// This function sets the appropriate parseCore with the primary table and reqType
        /// </summary>
        public virtual void Dispatch()
        {
            // Modes other than select, attach, delete and update leave Result as it was.
            if (Mode == ColumnKind.SELECT)
            {
                ApplyResponse(Request);
                return;
            }
            if (Mode == ColumnKind.ATTACH)
            {
                ProcessSimple();

                return;
            }

            if (Mode == ColumnKind.DELETE)
            {
                ProcessWithDetails();

                return;
            }

            if (Mode == ColumnKind.UPDATE)
            {
                // An update only reads the WHERE into Parameters; no column values are loaded.
                ProcessCollection();
            }
        }

        /// <summary>
        /// This function sets the appropriate parseCore for update
        /// </summary>
        public virtual void ProcessCollection()
        {
            if (Request.GetWhere() != null)
            {
                ValueList<QueryParameter> v = new ValueList<QueryParameter>();
                filteredNames.Clear();
                this.ApplyCondition(Request.GetWhere(), v, false);
            }

            Result = this.CreateResultText();
        }

        /// <summary>
        /// This function sets the appropriate parseCore for delete
        /// </summary>
        public virtual void ProcessWithDetails()
        {
            if (Request.GetWhere() != null)
            {
                ValueList<QueryParameter> v = new ValueList<QueryParameter>();
                filteredNames.Clear();
                ApplyCondition(Request.GetWhere(), v, false);
            }

            // Column values are loaded after the WHERE, into the same Parameters map.
            LoadAll();

            Result = this.CreateResultText();
        }

        /// <summary>
        /// This function sets the appropriate parseCore for attach
        /// </summary>
        public virtual void ProcessSimple()
        {
            LoadAll();

            Result = this.CreateResultText();
        }

        /// <summary>
        /// Fills the parameter list with the columns and values of the request
        /// </summary>
        public virtual void LoadAll()
        {
            LoadEntries(Parameters);
        }

        /// <summary>
        /// This function fills the conditionList with the needed portion of the parse tree data
        /// </summary>
        public virtual void LoadEntries(AliasMap<string, QueryParameter> target)
        {
            INode node;
            SchemaRequestState state = null;
            QueryParameter parameter;

            // Columns are loaded in the request's order, and the enumerator is disposed even when
            // a cast or lookup throws.
            IReferenceEnumerator<INode> s = Request.GetColumns().Iterate();

            try
            {
                while (s.MoveNext())
                {
                    node = s.Current;

                    // A fresh state for each column keeps one column's resolved text from carrying
                    // over to the next.
                    state = new SchemaRequestState();

                    // A column with no value is skipped; later columns are still loaded.
                    if (node.GetValue() == null)
                    {
                        continue;
                    }

                    // The value must be a ParameterMarker; any other kind of value makes this cast
                    // throw.
                    ConnectionHelper.ResolveValue((ParameterMarker)node.GetValue(), state);

                    if (state.Text == null && !keepMissing)
                    {
                        continue;
                    }

                    parameter = new QueryParameter();

                    // The schema's column name, not the spelling used in the request, becomes the
                    // parameter name and, lower-cased, its key.
                    ColumnDefinition column = Schema.Find(node.GetColumnName());

                    parameter.SetName(column.GetName());
                    parameter.SetColumn(column);
                    parameter.SetValue(state.Text);

                    //
                    // Parse and fix the date...
                    //

                    this.FormatDate(parameter);

                    target.Put(parameter.GetName().ToLower(), parameter);
                }
            }
            finally
            {
                if (s != null)
                {
                    s.Dispose();
                }
            }
        }

        /// <summary>
        /// Before inserting data into content, we need to check the data type.
        /// If the data type is a date or a datetime, the value needs to be converted.
        /// </summary>
        public virtual void FormatDate(QueryParameter parameter)
        {
            string value = parameter.GetValue();
            int dataType = parameter.Column().GetDataType();

            // Only non-null values of data types 5 and 6 are reparsed and written in the
            // yyyy-MM-dd'T'HH:mm:ssZ pattern; other values are set back unchanged.
            if (value != null && (dataType == 5 || (dataType == 6)))
            {
                DateTimeValue date = DateTimeValue.Parse(value, false, true);

                value = date.Format("yyyy-MM-dd'T'HH:mm:ssZ");
            }

            parameter.SetValue(value);
        }

        /// <summary>
        /// The parse tree is passed in before each plan execution
        /// By the base class with this information, you can create a where clause
        /// </summary>
        public virtual void ApplyResponse(ColumnSpec request)
        {
            // Select items are offered to IsIncluded one by one, and its answers are not used
            // here.
            ApplyFilters(request.GetColumns());

            if (request.GetWhere() != null)
            {
                ValueList<QueryParameter> v = new ValueList<QueryParameter>();
                filteredNames.Clear();
                ApplyCondition(request.GetWhere(), v, false);
            }

            // These steps cast the request to ColumnDef, so a select request must be a ColumnDef.
            if (((ColumnDef)request).GetGroupBy() != null)
            {
                this.ApplyGroup(((ColumnDef)request).GetGroupBy());
            }

            if (((ColumnDef)request).GetProjection() != null)
            {
                this.ApplyProjection(((ColumnDef)request).GetProjection());
            }

            if (((ColumnDef)request).GetOrderBy() != null)
            {
                IReferenceEnumerator<IOrderItem> s = ((ColumnDef)request).GetOrderBy().Iterate();
                try
                {
                    while (s.MoveNext())
                    {
                        IOrderItem item = s.Current;
                        // Ordering items are applied in the statement's order, and their return
                        // values are ignored.
                        this.ApplyOrdering(item);
                    }
                }
                finally
                {
                    if (s != null)
                    {
                        s.Dispose();
                    }
                }
            }

            Result = this.CreateResultText();
        }

        /// <summary>
        /// Override this function to create a where clause with your inherited class
        /// </summary>
        public virtual string CreateResultText()
        {
            // Every Dispatch path ends here, so a subclass that does not override this method
            // fails on every request.
            throw new ConnectionException("Generic Core", "You must override this method.");
        }

        /// <summary>
        /// The list of conditions that will come with the parse tree passed in
        /// </summary>
        public virtual void ApplyFilters(IReferenceList<INode> items)
        {
            INode item;

            IReferenceEnumerator<INode> f = items.Iterate();

            try
            {
                while (f.MoveNext())
                {
                    item = f.Current;
                    IsIncluded(item);
                }
            }
            finally
            {
                if (f != null)
                {
                    f.Dispose();
                }
            }
        }

        /// <summary>
        /// Read a condition, return false if you want to stop filter parsing
        /// Override this to handle condition specific needs
        /// </summary>
        public virtual bool IsIncluded(INode item)
        {
            bool included = true;

            return included;
        }

        // Main loop to parse all conditions
        public virtual bool ApplyCondition(ITerm term, ValueList<QueryParameter> conditions, bool negated)
        {
            // Only AND pairs are decomposed; any other operator is added whole as a Failure entry
            // and returns false.
            if (term is IPairTerm)
            {
                IPairTerm geq = (IPairTerm)term;
                FilterOperator2 us = geq.GetOperator();
                ValueList<QueryParameter> leftList = new ValueList<QueryParameter>();
                bool bLhs;
                bool bRhs = false;
                bLhs = false;
                if (us == FilterOperator2.And)
                {
                    // Both sides are evaluated before their results are combined, so the right
                    // side still adds its parameter when the left side fails; a = 1 AND b = 2
                    // returns true only if both are added.
                    bLhs = ApplyCondition(geq.GetLeft(), leftList, negated);
                    bRhs = ApplyCondition(geq.GetRight(), conditions, negated);
                }
                else
                {
                    Failures.Add(new PendingFilter(term, global::QueryEngine.Level.KonotoriOdataDecompositionError));
                }
                // For OR and any other operator the result is false and nothing below the pair is
                // visited.
                return bRhs && bLhs;
            }
            else if (term is IWrapTerm)
            {
                // A wrapped term is passed on with negated set, so its conditions are refused by
                // TryAddParameter and end up in Failures; NOT (a = 1) therefore returns false.
                return ApplyCondition(((IWrapTerm)term).GetOperand(), conditions, true);
            }


            // Any term that is neither a pair nor a wrapper is taken as a binary comparison, and
            // another term type makes this cast throw.
            ISpanTerm condition = (ISpanTerm)term; 

            // A function call on the left, such as Contains(name, 'x') = 'true', goes to the
            // Contains handler. The function name is upper-cased before the check. Other functions
            // go to ApplyBasicFilter, which refuses them here without recording a failure.
            if (condition.GetLeft() is IGroupTerm)
            {
                string upOp = condition.GetFunctionName().ToUpper();

                if ("CONTAINS" == upOp) 
                {
                    return ApplyContainsFilter(condition);
                }
                else 
                {
                    return ApplyBasicFilter(condition);
                }
            }

            // The comparison operator decides the Macro branch and is also the category stored
            // with the parameter.
            ColumnCategory dataType = condition.GetOperator();

            SchemaRequestState lhs = new SchemaRequestState();
            SchemaRequestState rhs = new SchemaRequestState();

            // Macro comparisons go to ApplyNamedCondition, whose base version returns false and
            // records nothing.
            if (ColumnCategory.Macro == dataType)
            {
                return this.ApplyNamedCondition(condition, lhs, rhs, Schema, dataType, "other:internalname", condition.GetText());
            }

            // Operands are resolved into lhs and rhs using the other:internalname attribute name,
            // and the pair is offered as a parameter only when that succeeds.
            if (ConnectionHelper.ResolveOperands(condition, lhs, rhs, Schema, dataType, "other:internalname"))
            {
                return AddCondition(dataType, lhs, rhs, negated, term);
            }

            // A comparison whose operands cannot be resolved is recorded whole.
            Failures.Add(new PendingFilter(term, global::QueryEngine.Level.KonotoriOdataDecompositionError));

            return false;
        }

        public virtual bool ApplyNamedCondition(ISpanTerm condition, SchemaRequestState lhs, SchemaRequestState rhs, ColumnSet schema, ColumnCategory category, string attributeName, string text)
        {
            bool bParsed = false;

            return bParsed;
        }

        /// <summary>
        /// The parameter's name is lhs.Text and its value rhs.Text, while its key is the schema
        /// column name in lower case. Because filteredNames.Add is checked last, a condition
        /// refused as negated or unsupported does not mark the column as used.
        /// </summary>
        public virtual bool TryAddParameter(ColumnCategory category, SchemaRequestState lhs, SchemaRequestState rhs, bool negated)
        {
            bool added = true;

            // A filter is accepted only when it is not negated and the column is marked filterable
            // and lists the operator among its supported ones.
            if (negated || !StringHelper.ToBoolean(lhs.Table.GetAttribute("other:filterable"), false) || !ConnectionHelper.SupportsOperator(lhs.Table.GetAttribute("other:supportedoperators"), category) || !filteredNames.Add(lhs.Table.GetName().ToLower()))
            {
                added = false;
            }
            else
            {
                // Parameters are keyed by lower-case column name; a second condition on the same
                // column is not added and is recorded in Failures instead.
                Parameters.Put(lhs.Table.GetName().ToLower(), new QueryParameter(lhs.Text, rhs.Text, category, lhs.Table));
            }

            return added;
        }

        public virtual bool AddCondition(ColumnCategory category, SchemaRequestState lhs, SchemaRequestState rhs, bool negated, ITerm term)
        {
            bool added = TryAddParameter(category, lhs, rhs, negated);

            if (!added)
            {
                // The whole term is recorded, and ReportFailures later reads it from the failure
                // list.
                Failures.Add(new PendingFilter(term, global::QueryEngine.Level.KonotoriOdataDecompositionError));
            }

            return added;
        }

        /// <summary>
        /// Handles a function call condition other than Contains.
        /// </summary>
        public virtual bool ApplyBasicFilter(ISpanTerm condition)
        {
            bool applied = false;

            return applied;
        }

        /// <summary>
        /// Implement Contains... the function call could have multiple fields.
        /// </summary>
        public virtual bool ApplyContainsFilter(ISpanTerm condition)
        {
            SchemaRequestState lhs = new SchemaRequestState();
            SchemaRequestState rhs = new SchemaRequestState();
            IReferenceList<ITerm> arguments = ((IGroupTerm)condition.GetLeft()).GetArguments();
            // The first argument must be a column, resolved with the other:filtername attribute
            // name, and the second a parameter value; other argument kinds make these casts throw.
            ConnectionHelper.ResolveColumn((ColumnExpr)arguments.Get(0), lhs, Schema, "other:filtername");
            ConnectionHelper.ResolveValue((ParameterMarker)arguments.Get(1), rhs);
            // The right-hand side is read as a boolean that defaults to true. A false value marks
            // the condition as negated, so Contains(name, 'x') = 'false' is refused and recorded
            // as a failure.
            bool matchCase = StringHelper.ToBoolean((string)((ParameterMarker)condition.GetRight()).GetValue(), true);
            bool added = AddCondition(ColumnCategory.Contains, lhs, rhs, !matchCase, condition);

            return added;
        }

        /// <summary>
        /// The base versions of ordering, grouping and projection accept every item and record
        /// nothing.
        /// </summary>
        public virtual bool ApplyOrdering(IOrderItem item)
        {
            bool applied = true;

            return applied;
        }

        public virtual bool ApplyGroup(ITerm term)
        {
            bool applied = true;

            return applied;
        }

        public virtual bool ApplyProjection(ITerm term)
        {
            bool applied = true;

            return applied;
        }

        /// <summary>
        /// The parse tree is passed in before each plan execution
        /// </summary>
        public void SetRequest(ColumnSpec request)
        {
            // Every mode reads the request, so it must be set before Dispatch.
            Request = request;
        }

        public void SetSchema(ColumnSet schema)
        {
            // Supplies column lookups for LoadEntries and for operand resolution.
            Schema = schema;
        }

        public virtual void SetOptions(MetadataRecord options)
        {
            Options = options;
        }

        /// <summary>
        /// The primary table return from parser
        /// </summary>
        public void SetItemKey(string key)
        {
            ItemKey = key;
        }

        /// <summary>
        /// The request type
        /// </summary>
        public void SetMode(ColumnKind mode)
        {
            Mode = mode;
        }

        public void SetExcludeMissing(bool value)
        {
            // A true argument makes LoadEntries keep columns whose resolved text is null.
            keepMissing = value;
        }

        /// <summary>
        /// The where portion of the criteria which comes from parsing the parse tree
        /// </summary>
        /// <returns></returns>
        public string GetResult()
        {
            string functionReturnValue = Result;

            return functionReturnValue;
        }

        /// <summary>
        /// The dictionary needed for columns in a BODY situation
        /// </summary>
        /// <returns></returns>
        public AliasMap<string, QueryParameter> GetParameters()
        {
            // Returns the live map, so changes a caller makes, such as replacing temporary-table
            // values, are seen by later reads.
            AliasMap<string, QueryParameter> functionReturnValue = Parameters;
            return functionReturnValue;
        }

        public virtual void SetSortOrder(string sortOrder)
        {
            SortOrder = sortOrder;
        }

        public virtual void SetLevel(int level)
        {
            this.Level = level;
        }

        /// <summary>
        /// The FilterUnsupported Exception list
        /// </summary>
        /// <returns></returns>
        public ValueList<PendingFilter> GetFailures()
        {
            ValueList<PendingFilter> functionReturnValue = Failures;
            return functionReturnValue;
        }

        /// <summary>
        /// Builds the query string with all the columns and values
        /// </summary>
        public static string BuildQueryString(AliasMap<string, QueryParameter> parameters, string[] outputColumns = null, bool includeEquals = false
        , bool useInternalNames = false, bool appendRemaining = false)
        {
            // Shorthand that neither removes unmatched keys nor sorts them.
            string functionReturnValue = BuildQueryStringFor(parameters, outputColumns, includeEquals, useInternalNames, appendRemaining, false);

            return functionReturnValue;
        }

        /// <summary>
        /// Builds the query string with all the columns and values
        /// </summary>
        public static string BuildQueryStringFor(AliasMap<string, QueryParameter> parameters, string[] outputColumns = null, bool includeEquals = false, bool useInternalNames = false, bool appendRemaining = false, bool removeUnmatched = false)
        {
            string functionReturnValue = BuildQueryStringFull(parameters, outputColumns, includeEquals, useInternalNames, appendRemaining, removeUnmatched, false);

            return functionReturnValue;
        }

        /// <summary>
        /// Builds the query string with all the columns and values
        /// </summary>
        public static string BuildQueryStringFull(AliasMap<string, QueryParameter> parameters, string[] outputColumns = null, bool includeEquals = false
        , bool useInternalNames = false, bool appendRemaining = false, bool removeUnmatched = false, bool sortKeys = false)
        {
            ValueList<ColumnTriple> triples = new ValueList<ColumnTriple>();

            string[] unsortedKeys;

            // With sortKeys, the keys are copied into an array of Size() entries and sorted, so
            // the output order no longer follows the map's own order.
            if (sortKeys)
            {
                unsortedKeys = new string[parameters.Size()];

                IValueHolder dicIterator1 = parameters.GetKeys();

                int i = 0;

                while (dicIterator1.MoveNext())
                {
                    unsortedKeys[i] = (string)dicIterator1.GetCurrent();
                    i += 1;
                }

                unsortedKeys = StringHelper.Sort(unsortedKeys);

                foreach (string strCol in unsortedKeys)
                {
                    AddTriple(triples, useInternalNames, parameters.Get(strCol));
                }
            }
            else
            {
                IValueHolder dicIterator = parameters.GetKeys();

                while (dicIterator.MoveNext())
                {
                    QueryParameter nut = parameters.Get((string)dicIterator.GetCurrent());

                    AddTriple(triples, useInternalNames, nut);
                }
            }

            // All parameters are formatted with the output column list. With appendRemaining, the
            // remaining text is appended and the triple list is replaced by an empty one.
            string strReturn = ConnectionHelper.FormatQuery(triples, outputColumns, useInternalNames, includeEquals);

            if (appendRemaining)
            {
                strReturn += ConnectionHelper.FormatRemaining(triples, true);

                triples = new ValueList<ColumnTriple>();
            }

            // Keys that match no triple's Name are collected first and removed afterwards, so the
            // map is not changed while its keys are being iterated.
            if (removeUnmatched)
            {
                ValueList<string> indexesToRemove = new ValueList<string>();
                IValueHolder colIterator = parameters.GetKeys();

                while (colIterator.MoveNext())
                {
                    bool bRemove = true;
                    string column = (string)colIterator.GetCurrent();

                    ItemEnumerator<ColumnTriple> triplesIterator = triples.Iterate();

                    try
                    {
                        while (triplesIterator.MoveNext())
                        {
                            ColumnTriple triple = triplesIterator.Current;

                            if (StringHelper.EqualsIgnoreCase(column, triple.Name))
                            {
                                bRemove = false;
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (triplesIterator != null)
                        {
                            triplesIterator.Dispose();
                        }
                    }

                    if (bRemove)
                    {
                        indexesToRemove.Add(column);
                    }
                }

                ItemEnumerator<string> removeIndexesIterator = indexesToRemove.Iterate();
                try
                {
                    while (removeIndexesIterator.MoveNext())
                    {
                        string strIndex = removeIndexesIterator.Current;

                        parameters.Remove(strIndex);
                    }
                }
                finally
                {
                    if (removeIndexesIterator != null)
                    {
                        removeIndexesIterator.Dispose();
                    }
                }
            }

            return strReturn;
        }

        /// <summary>
        /// A parameter without a column uses its own name for both names in the triple. With a
        /// column and useInternalNames, a non-empty other:internalname attribute replaces the first
        /// name, while the third stays the column's schema name.
        /// </summary>
        private static void AddTriple(ValueList<ColumnTriple> triples, bool useInternalNames, QueryParameter parameter)
        {
            if (parameter.Column() == null)
            {
                triples.Add(new ColumnTriple(parameter.GetName(), parameter.GetValue(), parameter.GetName(), ""));
            }
            else
            {
                string name = parameter.GetName();

                if (useInternalNames)
                {
                    string internalName = parameter.Column().GetAttribute("other:internalname");

                    if (!StringHelper.IsNullOrEmpty(internalName)) 
                    {
                        name = internalName;
                    }
                }

                triples.Add(new ColumnTriple(name, parameter.GetValue(), parameter.Column().GetName(), ""));
            }
        }

        /// <summary>
        /// Builds name=value pairs after a ?, joined by &amp;, with each value URL-encoded and the
        /// names left as they are. Values 1 and 2 for parameters a and b give ?a=1&amp;b=2, and an
        /// empty list gives an empty string.
        /// </summary>
        public virtual string BuildUrlQuery(ValueList<QueryParameter> parameters)
        {
            TextBuilder builder = new TextBuilder();

            int count = parameters.Size();

            if (count > 0)
            {
                builder.Append("?");
            }

            for (int i = 0; i < count; i++)
            {
                QueryParameter nut = parameters.Get(i);

                string s = nut.GetName() + "=" + StringHelper.UrlEncode(nut.GetValue());

                builder.Append((i == count - 1) ? s : s + "&");
            }

            string functionReturnValue = builder.ToString();

            return functionReturnValue;
        }
    }
}
