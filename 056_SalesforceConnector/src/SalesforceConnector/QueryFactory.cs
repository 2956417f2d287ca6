/*
 * Turns a parsed statement into the text pieces of a Salesforce query: the select list, aggregate
 * calls, GROUP BY, ORDER BY and a size spec that maps aggregate names to aliases. Two factories
 * pick a plain or a relationship-aware variant, depending on whether the relationship graph has
 * any relationships. The field resolver maps each column to a ResolvedField whose Expression is
 * the text written out. The select, group and order writers all call it, and the group and order
 * writers send functions through SelectClauseWriter. When isSelectStatement is true, many
 * unsupported cases produce empty text instead of throwing, and callers treat empty text as "skip
 * this item".
 */
using System;

namespace SalesforceConnector
{
    /// <summary>
    /// Static factory; the private constructor below prevents instances.
    /// </summary>
    internal class QueryFactory
    {
        private QueryFactory() { }

        /// <summary>
        /// Returns the relationship-aware resolver only when graph is non-null and reports at least
        /// one relationship. Otherwise the plain resolver is returned, and graph and
        /// isSelectStatement are not used. Example: a graph with zero relationships gives a
        /// FieldResolver that resolves every column against the statement's own entity.
        /// </summary>
        public static FieldResolver Create(RelationshipGraph graph, ConfigProvider settings, DescribeProvider statement, bool isSelectStatement)
        {
            FieldResolver processor;

            if ((graph != null) && (graph.GetRelationshipCount() > 0))
            {
                processor = new RelationshipFieldResolver(graph, settings, statement, isSelectStatement);
            }
            else
            {
                processor = new FieldResolver(settings, statement);
            }

            return processor;
        }
    }

    /// <summary>
    /// Base resolver. The option flags are read from settings once, in the constructor, so later
    /// changes to settings do not affect an existing instance.
    /// </summary>
    internal class FieldResolver
    {
        protected internal ConfigProvider Settings;
        protected internal IQueryObject Schema;
        protected internal bool ExcludeBinaryValues;
        protected internal bool ConvertCurrency;
        protected internal bool UseDisplayNames;

        protected internal FieldResolver(ConfigProvider settings, DescribeProvider statement)
        {
            Schema = statement;
            Settings = settings;

            ConvertCurrency = settings.GetBoolSetting("AlwaysConvertCurrency", false);
            // Inverted: IncludeBinaryFieldValues defaults to true, so ExcludeBinaryValues is false
            // unless that setting is explicitly false.
            ExcludeBinaryValues = !settings.GetBoolSetting("IncludeBinaryFieldValues", true);
            // Either setting switches display-name resolution on; both must be false to keep raw
            // names.
            UseDisplayNames = settings.GetBoolSetting("UseDisplayNames", false) || settings.GetBoolSetting("StripCustomSuffix", false);
        }

        /// <summary>
        /// A COUNT(*) marker always resolves to Id. Every other column is resolved against the
        /// statement's entity, even when the column names another table. FieldName keeps the raw
        /// name, Expression holds the resolved one, and RelationshipName and Prefix are left unset.
        /// </summary>
        public virtual ResolvedField ResolveColumn(FieldDescriptor column)
        {
            ResolvedField processInfo = new ResolvedField();

            if (column is CountStarField)
            {
                processInfo.FieldName = "Id";
                processInfo.EntityName = Schema.GetEntityName();
                processInfo.Expression = "Id";
            }
            else
            {
                processInfo.FieldName = column.GetName();
                processInfo.EntityName = Schema.GetEntityName();
                processInfo.Expression = SalesforceCommand.ResolveFieldName(UseDisplayNames, MetadataHelper.GetTableColumns(Settings, Schema.GetEntityName()), column.GetName());
            }

            return processInfo;
        }
    }

    /// <summary>
    /// Used only when the graph has relationships. The alias list is taken from the graph once, at
    /// construction, and reused for every match in BuildFieldPath.
    /// </summary>
    internal class RelationshipFieldResolver : FieldResolver
    {
        private readonly RelationshipGraph graph;
        private readonly bool isSelectStatement;
		private readonly ItemList<string> aliases;

        public RelationshipFieldResolver(RelationshipGraph graph, ConfigProvider settings, DescribeProvider statement, bool isSelectStatement) : base(settings, statement)
        {
            this.graph = graph;
            this.isSelectStatement = isSelectStatement;
			aliases = graph.GetAliases();
        }

        public override ResolvedField ResolveColumn(FieldDescriptor column)
        {
            ResolvedField processInfo;

            // Any function column is rejected when the graph has at least one join. This check
            // runs before the COUNT(*) test.
            if (column is ColumnRef && graph.GetJoinCount() > 0)
            {
                throw new ConfigurationError("", "Aggregations in Parent to Child queries are not supported by Salesforce.");
            }

            if (column is CountStarField)
            {
                processInfo = new ResolvedField();
                processInfo.FieldName = "Id";
                processInfo.EntityName = Schema.GetEntityName();
                processInfo.Expression = "Id";
            }
            else
            {
                processInfo = ResolveChildColumn(column);
            }

            return processInfo;
        }

        /// <summary>
        /// The entity comes from the column's table, or from the graph's root table when the column
        /// has none. RelationshipName is always the root table name, which OrderByWriter compares
        /// with its explicit table name. Column metadata is loaded only for display names;
        /// otherwise ResolveFieldName receives null.
        /// </summary>
        public ResolvedField ResolveChildColumn(FieldDescriptor column)
        {
            ResolvedField processInfo = new ResolvedField();
            String child;
            processInfo.EntityName = column.GetTableName();
            if (processInfo.EntityName == null)
            {
                processInfo.EntityName = graph.GetRootTableName();
            }

            ColumnListBuilder childColumns;
            childColumns = null;

            if (UseDisplayNames)
            {
                child = processInfo.EntityName;
                // An alias is resolved only when the statement knows the entity; otherwise the
                // table name is used as written.
                if (Schema != null && Schema.FindEntity(child) != null)
                {
                    child = Schema.ResolveAlias(child);
                }
                childColumns = MetadataHelper.GetTableColumns(Settings, child);
            }

            processInfo.FieldName = SalesforceCommand.ResolveFieldName(UseDisplayNames, childColumns, column.GetName());
            processInfo.RelationshipName = graph.GetRootTableName();
            // Get(0) needs at least one relationship, which the factory guarantees whenever it
            // builds this resolver. The first relationship's operation picks the matching rules
            // for every relationship.
            processInfo.Expression = BuildFieldPath(processInfo.RelationshipName, graph.GetRelationships().Get(0).GetOperation(), column);
            return processInfo;
        }

        /// <summary>
        /// Builds a dotted path: the conceptual object name, an optional relationship segment
        /// (alias or description), then the field name. Relationships are tested in graph order,
        /// and within each the rules are tried top to bottom; the first match returns. Example: a
        /// Join operation where the entity matches a foreign key and MatchesPrimaryTarget is true,
        /// with objectName "Account", alias "Contacts" and field "LastName", gives
        /// "Account.Contacts.LastName".
        /// </summary>
        public string BuildFieldPath(string childTableName, QueryOperation operation, FieldDescriptor column)
        {
            // Used only to build an EntityDefinition when the column carries none; the column's
            // table wins over the statement's entity.
            string qualification = SafeStringUtil.FirstNonEmpty(column.GetTableName(), Schema.GetEntityName());
            EntityDefinition entity = column.GetEntity() ?? new EntityDefinition(qualification);
            string objectName = SalesforceCommand.ResolveConceptualName(UseDisplayNames, Settings, childTableName);
            string fieldName = SalesforceCommand.ResolveFieldName(UseDisplayNames, MetadataHelper.GetEntityColumns(Settings, entity), column.GetName());
            // The Join operation has three rules. A secondary match gives no middle segment, and a
            // foreign-key match uses the alias or the description depending on target and phase.
            if (operation == QueryOperation.Join)
            {
                foreach (QueryState cdr in graph.GetRelationships())
                {
                    if (ColumnResolver.MatchesSecondary(cdr, entity, aliases))
                    {
                        return objectName + "." + fieldName;
                    }
                    if (ColumnResolver.MatchesForeignKey(cdr, entity, aliases) && cdr.MatchesPrimaryTarget())
                    {
                        return objectName + "." + cdr.alias + "." + fieldName;
                    }
                    if (ColumnResolver.MatchesForeignKey(cdr, entity, aliases) && !cdr.IsCompletePhase())
                    {
                        return objectName + "." + cdr.description + "." + fieldName;
                    }
                }
            }
            else
            {
                // Other operations have six rules. Two of them return an empty string, which
                // callers treat as a column that is not rendered here: RenderField drops it, and
                // OrderByWriter reports it.
                foreach (QueryState cdr in graph.GetRelationships())
                {
                    if (ColumnResolver.MatchesSecondary(cdr, entity, aliases))
                    {
                        return objectName + "." + fieldName;
                    }
                    if (ColumnResolver.MatchesForeignKey(cdr, entity, aliases) && cdr.IsCompletePhase())
                    {
                        return objectName + "." + cdr.alias + "." + fieldName;
                    }
                    if (ColumnResolver.MatchesKey(cdr, entity, aliases) && cdr.MatchesSecondaryTarget())
                    {
                        return "";
                    }
                    if (ColumnResolver.MatchesKey(cdr, entity, aliases) && cdr.IsInitialPhase())
                    {
                        return objectName + "." + cdr.alias + "." + fieldName;
                    }
                    if (ColumnResolver.MatchesForeignKey(cdr, entity, aliases) && cdr.IsInitialPhase())
                    {
                        return objectName + "." + cdr.description + "." + fieldName;
                    }
                    // This rule also tests the column's own entity, which may differ from the
                    // fallback entity built above.
                    if (!cdr.IsInitialPhase() && (ColumnResolver.MatchesForeignKey(cdr, entity, aliases) || ColumnResolver.MatchesForeignKey(cdr, column.GetEntity(), aliases)))
                    {
                        return "";
                    }
                }
            }

            // No rule matched. Non-select statements throw; select statements get an empty path,
            // so the column is dropped from the output.
            if (!isSelectStatement)
            {
                throw new ConfigurationError("300", "Salesforce field name could not be found for column ["
                        + entity.GetName() + "]." + "[" + column.GetName() + "]");
            }
            else
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Plain carrier. Expression is the text writers emit. Prefix is set only by
    /// SelectListBuilder.RenderField for nested sources and is then preferred over Expression.
    /// </summary>
    internal class ResolvedField
    {
        public string Expression;
        public string EntityName;
        public string FieldName;
        public string RelationshipName;
        public string Prefix;
    }

    /// <summary>
    /// Writes aggregate calls for the select list and scalar functions for GROUP BY and ORDER BY.
    /// Columns inside them are resolved through the shared FieldResolver.
    /// </summary>
    internal class SelectClauseWriter
    {
        private readonly ConfigProvider settings;
        private readonly FieldResolver fieldResolver;
        private readonly bool isSelectStatement, useFriendlyNames;

        public SelectClauseWriter(ConfigProvider settings, FieldResolver resolver, bool isSelectStatement, bool useFriendlyNames)
        {
            this.settings = settings;
            this.useFriendlyNames = useFriendlyNames;
            this.isSelectStatement = isSelectStatement;
            this.fieldResolver = resolver;
        }

        /// <summary>
        /// Appends a comma when the buffer already has content. It then rewrites the COUNT forms in
        /// place in the function's argument list, so the caller's ColumnRef is changed, and writes
        /// NAME(args) followed by the aggregate name. Example: COUNT with no arguments and addAlias
        /// false writes "COUNT()" and returns when the owner's primary key is not aggregatable.
        /// Otherwise it adds an owner Id argument and writes "COUNT(&lt;resolved Id&gt;) " plus the
        /// name.
        /// </summary>
        public void WriteAggregate(IQueryObject query, ColumnRef function, QueryTextBuilder buffer, bool addAlias)
        {
            // Lets a rejected nested function truncate the buffer back, removing the separator
            // comma as well.
            int startLength = buffer.GetLength();
            if (buffer.GetLength() > 0)
            {
                buffer.Append(",");
            }
            EntityDefinition owner = ColumnResolver.FindOwner(query.GetSourceEntity(), null);
            string cellValue = function.GetName();
            if (SafeStringUtil.EqualsIgnoreCase(cellValue, "COUNT"))
            {
                // Reads the "aggregatable" attribute of the owner's primary key column; a missing
                // or unparsable value counts as false.
                bool isAggregatable = SafeStringUtil.ParseBool(MetadataHelper.GetTableColumns(settings, owner.GetName()).GetColumn(SalesforceCommand.GetPrimaryKeyName(useFriendlyNames, settings, owner.GetName())).GetAttribute("aggregatable"), false);

                if (function.GetArguments().Size() == 0)
                {
					if (!addAlias)
					{
						if (isAggregatable)
						{
							function.GetArguments().Add(new EntityFieldDescriptor(owner.GetName(), "Id"));
						}
						else
						{
							buffer.Append("COUNT()");
							return;
						}
					}
                }
                else if (function.GetArguments().Size() == 1)
                {
                    IReportFilterNode funcFieldExpr = function.GetArguments().Get(0);
                    if (funcFieldExpr is IReportValue)
                    {
                        // A literal of this value type is replaced by a COUNT(*) marker.
                        // funcFieldExpr still holds the old literal, so the IReportValue test just
                        // below still applies to it.
                        if (((IReportValue)funcFieldExpr).GetValueType() == 11)
                        {
                            function.GetArguments().Clear();
                            function.GetArguments().Add(new CountStarField());
                        }
                    }
                    // A single COUNT(*) or literal argument follows the same rule as no argument:
                    // Id when the key is aggregatable, bare COUNT() otherwise.
                    if (funcFieldExpr is CountStarField || funcFieldExpr is IReportValue)
                    {
						if (!addAlias)
						{
							if (isAggregatable)
							{
								function.GetArguments().Clear();
								function.GetArguments().Add(new EntityFieldDescriptor(owner, "Id"));
							}
							else
							{
								buffer.Append("COUNT()");
								return;
							}
						}
                    }
                    else if ((funcFieldExpr is EntityFieldDescriptor && SafeStringUtil.EqualsIgnoreCase(((EntityFieldDescriptor)funcFieldExpr).GetName(), "Id")) && !isAggregatable)
                    {
                        buffer.Append("COUNT()");
                        return;
                    }
                    else if (funcFieldExpr is ColumnRef)
                    {
                        ColumnRef funcExpr = (ColumnRef)funcFieldExpr;
                        // COUNT(DISTINCT x) becomes COUNT_DISTINCT(x), or COUNT_DISTINCT of the
                        // owner's Id when DISTINCT has no argument. This rewrite happens only when
                        // addAlias is false. Any other nested function directly inside COUNT
                        // throws.
                        if (SafeStringUtil.EqualsIgnoreCase(funcExpr.GetName(), "DISTINCT"))
                        {
							if (!addAlias)
							{
								cellValue = "COUNT_DISTINCT";
								function.GetArguments().Clear();
								if (funcExpr.GetArguments().Size() > 0)
								{
									IReportFilterNode argument = funcExpr.GetArguments().Get(0);
									function.GetArguments().Add(argument);
								}
								else
								{
									function.GetArguments().Add(new EntityFieldDescriptor(owner, "Id"));
								}
							}
                        }
                        else
                        {
                            throw new ConfigurationError("Distinct", funcExpr.GetName()
                                + " cannot be used with COUNT, only DISTINCT is allowed.");
                        }
                    }
                }
            }

            // Only the first argument opens "NAME("; later ones are separated by commas.
            // MINDATE is written as MIN. The closing ") " and the aggregate alias come after the
            // loop.
            bool First = true;
            EnumerableList<IReportFilterNode> arguments = function.GetArguments();
            ColumnListBuilder columns = null;
            // Metadata is loaded only for friendly names; otherwise null goes to ResolveFieldName
            // below.
            if (useFriendlyNames) {
                columns = MetadataHelper.GetEntityColumns(settings, owner);
            }
            foreach (IReportFilterNode element in arguments)
            {
                // Any argument that is not a FieldDescriptor throws, including any left after the
                // COUNT rewrites above.
                if (element is FieldDescriptor == false)
                {
                    throw new SalesforceJobException("Only column names may be specified as inputs for server side formulas.");
                }
                FieldDescriptor field = (FieldDescriptor)element;

                if (element is ColumnRef)
                {
                    // DISTINCT is allowed only under COUNT or COUNT_DISTINCT. For example,
                    // SUM(DISTINCT x) throws here.
                    if (SafeStringUtil.EqualsIgnoreCase(((FieldDescriptor)element).GetName(), "DISTINCT") && !(SafeStringUtil.EqualsIgnoreCase(cellValue, "COUNT") || SafeStringUtil.EqualsIgnoreCase(cellValue, "COUNT_DISTINCT")))
                    {
                        throw new ConfigurationError("Distinct", cellValue + " cannot be used with DISTINCT.");
                    }
                }

                if (field is ColumnRef)
                {
                    // A nested function is written through WriteFunction, after the opening
                    // "NAME(" or the separator; a rejected one drops this aggregate.
                    QueryTextBuilder nestedBuffer = new QueryTextBuilder();
                    WriteFunction(nestedBuffer, (ColumnRef)field);
                    // An empty nested buffer means WriteFunction rejected the function for a
                    // select statement. Resetting to startLength leaves the buffer as it was
                    // before this call.
                    if (nestedBuffer.GetLength() == 0)
                    {
                        buffer.SetLength(startLength);
                        return;
                    }
                    buffer.Append(!First ? "," : (SafeStringUtil.EqualsIgnoreCase(cellValue, "MINDATE") ? "MIN" : cellValue) + "(");
                    buffer.Append(nestedBuffer.ToString());
                    First = false;
                }
                else
                {
                    // A plain column is resolved through the field resolver, then passed again
                    // through ResolveFieldName with the owner's metadata before it is written.
                    string innerValue = this.fieldResolver.ResolveColumn(field).Expression;
                    if (!First)
                    {
                        buffer.Append(",");
                    }
                    else
                    {
                        if (SafeStringUtil.EqualsIgnoreCase(cellValue, "MINDATE"))
                        {
                            buffer.Append("MIN(");
                        }
                        else
                        {
                            buffer.Append(cellValue).Append("(");
                        }
                        First = false;
                    }

                    buffer.Append(SalesforceCommand.ResolveFieldName(useFriendlyNames, columns, innerValue));
                }
            }
            buffer.Append(") ");
            // The alias text from GetAggregateName follows the closing parenthesis and its
            // trailing space.
            buffer.Append(MetadataHelper.GetAggregateName(function));
        }

        /// <summary>
        /// Writes NAME(arg, arg) for functions that pass HasExcludedName. For any other function, a
        /// select statement clears the whole builder and a non-select statement throws. Because
        /// SetLength(0) clears everything, callers pass a fresh builder and treat zero length as
        /// rejection. Nested arguments share this builder, so a rejected inner function also
        /// empties the outer text.
        /// </summary>
        public void WriteFunction(QueryTextBuilder strBuilder, ColumnRef funcExpr)
        {
            if (!ColumnResolver.HasExcludedName(funcExpr))
            {
                if (isSelectStatement)
                {
                    strBuilder.SetLength(0);
                    return;
                }
                throw ErrorMessages.CreateException("500", "Unsupported function (" + funcExpr.GetName() + ").", new object[0]);
            }

            strBuilder.Append(((FieldDescriptor)funcExpr).GetName()).Append("(");

            for (int i = 0; i < funcExpr.GetArguments().Size(); i++)
            {
                if (i > 0)
                {
                    strBuilder.Append(", ");
                }
                this.WriteArgument(funcExpr.GetArguments().Get(i), strBuilder);
                // Zero length here means a nested function cleared the builder. Returning without
                // ")" leaves it empty, so the rejection reaches the caller.
                if (strBuilder.GetLength() == 0 && isSelectStatement)
                {
                    return;
                }
            }

            strBuilder.Append(")");
        }

        /// <summary>
        /// A nested function recurses through WriteFunction, a field is resolved through the field
        /// resolver, and a literal is written as its literal text. Any other node type writes
        /// nothing.
        /// </summary>
        private void WriteArgument(IReportFilterNode element, QueryTextBuilder buffer)
        {
            if (element is ColumnRef)
            {
                WriteFunction(buffer, (ColumnRef)element);
                if (buffer.GetLength() != 0 || isSelectStatement)
                {
                    return;
                }
                if (buffer.GetLength() == 0)
                    throw ErrorMessages.CreateException("500", "Unsupported function (" + ((FieldDescriptor)(ColumnRef)element).GetName() + ").", new object[0]);
            }
            else if (element is EntityFieldDescriptor)
            {
                string value = this.fieldResolver.ResolveColumn((EntityFieldDescriptor)element).Expression;
                buffer.Append(value);
            }
            else if (element is IReportValue)
            {
                buffer.Append(((IReportValue)element).GetLiteral());
            }
        }
    }

    /// <summary>
    /// Builds the comma-separated GROUP BY text from the statement's group list.
    /// </summary>
    internal class GroupByWriter
    {
        private readonly ConfigProvider settings;
        private readonly DescribeProvider statement;
        private readonly SelectClauseWriter functionWriter;
        private readonly FieldResolver fieldResolver;
        private readonly bool isSelectStatement;
        private readonly bool useFriendlyNames;

        public GroupByWriter(ConfigProvider settings, DescribeProvider statement, FieldResolver resolver, SelectClauseWriter ebSQLFunction, bool isSelectStatement, bool useFriendlyNames)
        {
            this.statement = statement;
            this.settings = settings;
            this.isSelectStatement = isSelectStatement;
            this.useFriendlyNames = useFriendlyNames;
            functionWriter = ebSQLFunction;
            fieldResolver = resolver;
        }

        /// <summary>
        /// A field must be groupable in metadata and must not also be the aggregated argument of a
        /// grouped select function; it is then written by its resolved internal name. A function is
        /// accepted only when its name is one of the calendar function names.
        /// </summary>
        public void WriteGroupExpression(QueryTextBuilder buffer, IReportFilterNode element, AggregateMetadata resolver)
        {
            if (element is EntityFieldDescriptor)
            {
                EntityFieldDescriptor nextCol = (EntityFieldDescriptor)element;
                string iName = nextCol.GetName();
                // The owner name is used both for the metadata lookup and for ResolveInternalName
                // below.
                string columnPath = ColumnResolver.GetOwnerName(nextCol, statement);
                ColumnListBuilder cd = MetadataHelper.GetTableColumns(this.settings, columnPath);
                ColumnDescriptor[] columns = cd.GetColumns();
                for (int j = 0; j < columns.Length; j++)
                {
                    ColumnDescriptor c2 = columns[j];
                    if (SafeStringUtil.EqualsIgnoreCase(c2.GetName(), iName))
                    {
                        string dataType = SalesforceCommand.GetCompoundFieldType(c2);
                        // The field is refused when isgroupable is exactly "false" or its compound
                        // type is address or location. Select statements skip it, leaving the
                        // buffer unchanged. A field not found in metadata passes this check.
                        if ("false".Equals(c2.GetAttribute("isgroupable")) || "address".Equals(dataType) || "location".Equals(dataType))
                        {
                            if (!isSelectStatement)
                            {
                                throw new ConfigurationError("500", "Field '{0}' can not be grouped in a query call.", iName);
                            }
                            return;
                        }
                        break;
                    }
                }
                // Every select function is resolved through AggregateMetadata. A resolution
                // failure is logged when a logger exists, and that function is skipped instead of
                // failing the query.
                foreach (FieldDescriptor field in statement.GetSelectFields())
                {
                    if (field is ColumnRef)
                    {
                        if (resolver != null)
                        {
                            EnumerableList<IReportFilterNode> args = ((ColumnRef)field).GetArguments();
                            string cName = ((EntityFieldDescriptor)element).GetFullName();
                            GroupingResult expr;
                            try
                            {
                                expr = resolver.Resolve((ColumnRef)field);
                            }
                            catch (Exception ex)
                            {
                                if (this.settings.GetLogger() != null)
                                {
                                    this.settings.GetLogger().Log(3, "300", ex);
                                }
                                continue;
                            }
                            // Full names are compared without case. Example: grouping by
                            // "Account.Industry" while a select function that reports aggregate
                            // and grouped has first argument "account.industry" throws.
                            if (expr.IsAggregate() && expr.IsGrouped() && args.Size() > 0 && args.Get(0) is EntityFieldDescriptor
                                    && SafeStringUtil.EqualsIgnoreCase(cName, ((EntityFieldDescriptor)args.Get(0)).GetFullName()))
                            {
                                throw new ConfigurationError("300", SafeStringUtil.Format("Grouped field '{0}' should not be aggregated.", cName));
                            }
                        }
                    }
                }
                // The display name in iName is replaced by the resolved expression before it is
                // mapped to the internal name. The ", " separator is written only after the first
                // item.
                iName = this.fieldResolver.ResolveColumn(nextCol).Expression;
                buffer.Append(buffer.GetLength() == 0 ? "" : ", ").Append(SalesforceCommand.ResolveInternalName(this.useFriendlyNames, this.settings, columnPath, iName));
            }
            else if (element is ColumnRef)
            {
                bool isDateMathingTokenDetected = false;
                // The upper-cased full name is compared with exact Equals, so only upper-case
                // entries in CalendarFunctionNames can match.
                string value = ((ColumnRef)element).GetFullName().ToUpper();
                for (int j = 0; j < SalesforceProviderSetup.CalendarFunctionNames.Length; j++)
                {
                    if (SalesforceProviderSetup.CalendarFunctionNames[j].Equals(value))
                    {
                        isDateMathingTokenDetected = true;
                        break;
                    }
                }
                // A non-calendar function throws for non-select statements and is silently left
                // out for select statements.
                if (!isDateMathingTokenDetected && !isSelectStatement)
                {
                    throw ErrorMessages.CreateException("500", "Only date aggregate functions are allowed as grouping expressions.", new object[0]);
                }
                else if (isDateMathingTokenDetected)
                {
                    QueryTextBuilder funcExprBuf = new QueryTextBuilder();
                    functionWriter.WriteFunction(funcExprBuf, (ColumnRef)element);
                    buffer.Append(buffer.GetLength() == 0 ? "" : ", ").Append(funcExprBuf.ToString());
                }
            }
        }

        /// <summary>
        /// A null group list gives an empty string. The aggregate metadata is fetched once per call
        /// and shared by all group elements.
        /// </summary>
        public string BuildGroupBy()
        {
            QueryTextBuilder strBuffer = new QueryTextBuilder();
            EnumerableList<IReportFilterNode> groupClause = statement.GetGroupBy();
            if (groupClause != null)
            {
                AggregateMetadata resolver = this.settings.GetAggregateMetadata(statement);
                foreach (IReportFilterNode element in groupClause)
                {
                    WriteGroupExpression(strBuffer, element, resolver);
                }
            }

            return strBuffer.ToString();
        }
    }

    /// <summary>
    /// Builds ORDER BY text. Unsupported child-field ordering is recorded in the shared problems
    /// list through RequireOrAdd instead of being thrown here.
    /// </summary>
    internal class OrderByWriter
    {
        private readonly ConfigProvider settings;
        private readonly DescribeProvider statement;
        private readonly SelectClauseWriter functionWriter;
        private readonly FieldResolver fieldResolver;
        private readonly bool isSelectStatement;
        private readonly bool useFriendlyNames;
        private readonly ItemList<object> problems;

        public OrderByWriter(ConfigProvider settings, DescribeProvider statement, ItemList<object> ppc, FieldResolver fieldResolver, SelectClauseWriter functionWriter, bool isSelectStatement, bool useFriendlyNames)
        {
            this.statement = statement;
            this.settings = settings;
            problems = ppc;
            this.useFriendlyNames = useFriendlyNames;
            this.isSelectStatement = isSelectStatement;
            this.functionWriter = functionWriter;
            this.fieldResolver = fieldResolver;
        }

        /// <summary>
        /// state is passed through as the explicit table name. NULLS FIRST or NULLS LAST is
        /// appended after each item that wrote something.
        /// </summary>
        public string BuildOrderBy(string state)
        {
            QueryTextBuilder orderByList = new QueryTextBuilder();
            DescribeProvider pStmt = statement;
            if (pStmt != null)
            {
                EnumerableList<IReportSortItem> orderByAPItem = pStmt.GetOrderBy();
                if (orderByAPItem != null)
                {
                    foreach (IReportSortItem item in orderByAPItem)
                    {
                        // The NULLS suffix is added only when this item actually wrote text, so
                        // skipped items get no dangling suffix.
                        int lengthBefore = orderByList.GetLength();
                        WriteOrderItem(item, orderByList, state);
                        if (item.HasNullsOrder() && orderByList.GetLength() > lengthBefore)
                        {
                            orderByList.Append(" NULLS ").Append(item.IsNullsFirst() ? "FIRST" : "LAST");
                        }
                    }
                }
            }
            return orderByList.ToString();
        }

        /// <summary>
        /// The expression is cast through object to FieldDescriptor. An expression of another type
        /// makes the cast throw InvalidCastException.
        /// </summary>
        public void WriteOrderItem(IReportSortItem orderByElement, QueryTextBuilder strBuffer, string explicitTableName)
        {
            FieldDescriptor orderItem = (FieldDescriptor)(System.Object)orderByElement.GetExpression();
            if (orderItem is ColumnRef)
            {
                QueryTextBuilder functionBuffer = new QueryTextBuilder();
                // Function items use a bare "," separator and write a direction only for
                // descending order; field items below use ", " and always write ASC or DESC.
                this.functionWriter.WriteFunction(functionBuffer, (ColumnRef)orderItem);
                if (strBuffer.GetLength() > 0)
                {
                    strBuffer.Append(",");
                }
                strBuffer.Append(functionBuffer.ToString());
                if (orderByElement.GetDirection() == SortDirection.Descending)
                {
                    strBuffer.Append(" DESC");
                }
            }
            else
            {
                string iName = orderItem.GetName();
                string tName;

                // Uses the item's table, or the statement's table when the item names none.
                tName = SafeStringUtil.FirstNonEmpty(orderItem.GetTableName(), ColumnResolver.GetTableName(statement));

                ColumnListBuilder sd = MetadataHelper.GetTableColumns(settings, tName);

                // A missing sortable attribute parses as true, so columns unknown to metadata are
                // still ordered.
                if (SafeStringUtil.ParseBool(sd.GetColumnAttribute(iName, "sortable"), true))
                {
                    // With the relationship resolver, the resolved path replaces the name only
                    // when its RelationshipName matches explicitTableName without case; otherwise
                    // the raw name stays. An empty result is reported as a problem.
                    if (fieldResolver is RelationshipFieldResolver)
                    {
                        ResolvedField resolved = fieldResolver.ResolveColumn(orderItem);
                        if (SafeStringUtil.EqualsIgnoreCase(resolved.RelationshipName, explicitTableName))
                        {
                            iName = resolved.Expression;
                        }
                        if (SafeStringUtil.IsNullOrEmpty(iName))
                        {
                            ColumnResolver.RequireOrAdd(problems, (object)orderByElement, "300", "OrderBy child field in parent-to-child relationship is not supported.", isSelectStatement);
                        }
                    }
                    if (!iName.Equals(""))
                    {
                        // With AggregateCompoundFields on, address compound fields cannot be
                        // ordered. Non-select statements throw, and select statements return
                        // without writing anything.
                        if (SafeStringUtil.ParseBool(settings.GetSetting("AggregateCompoundFields"), false))
                        {
                            ColumnDescriptor[] columns = sd.GetColumns();
                            for (int i = 0; i < columns.Length; i++)
                            {
                                ColumnDescriptor column = columns[i];
                                if (SafeStringUtil.EqualsIgnoreCase(column.GetName(), iName))
                                {
                                    string dataType = SalesforceCommand.GetCompoundFieldType(column);
                                    if ("address".Equals(dataType))
                                    {
                                        if (!isSelectStatement)
                                        {
                                            throw new ConfigurationError("500", "Field '{0}' can not be ordered in a query call.", iName);
                                        }
                                        return;

                                    }
                                    break;
                                }
                            }
                        }
                        if (strBuffer.GetLength() > 0)
                        {
                            strBuffer.Append(", ");
                        }
                        strBuffer.Append(SalesforceCommand.ResolveInternalName(useFriendlyNames, settings, explicitTableName, iName));
                        strBuffer.Append(" ").Append(orderByElement.GetDirection() == SortDirection.Ascending ? "ASC" : "DESC");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses the select-list builder by the same rule QueryFactory uses for resolvers: the
    /// grouped variant only when the graph has relationships.
    /// </summary>
    internal class ProjectionFactory
    {
        private ProjectionFactory() { }

        public static SelectListBuilder Create(FieldResolver baseResolver, SelectClauseWriter ebResolver, RelationshipGraph aggFunctionPerProcessor, ConfigProvider settings, DescribeProvider statement)
        {
            SelectListBuilder resolver;

            if ((aggFunctionPerProcessor != null) && aggFunctionPerProcessor.GetRelationshipCount() > 0)
            {
                resolver = new GroupedSelectListBuilder(baseResolver, ebResolver, aggFunctionPerProcessor, settings, statement);
            }
            else
            {
                resolver = new SelectListBuilder(baseResolver, ebResolver, settings, statement);
            }

            return resolver;
        }
    }

    /// <summary>
    /// Builds the select list and size spec. DeferredIndexes collects the positions of binary
    /// columns left out of the list.
    /// </summary>
    internal class SelectListBuilder
    {
        protected internal ConfigProvider Settings;
        protected internal DescribeProvider Schema;
        protected internal ItemList<int> DeferredIndexes;
        protected internal SelectClauseWriter SelectWriter;
        protected internal FieldResolver Projection;
        protected internal bool ExcludeBinaryValues;
        protected internal bool ConvertCurrency;
        protected internal bool UseDisplayNames;

        protected internal SelectListBuilder(FieldResolver projection, SelectClauseWriter writer, ConfigProvider settings, DescribeProvider statement)
        {
            Schema = statement;
            Settings = settings;
            DeferredIndexes = new ItemList<int>();
            ConvertCurrency = settings.GetBoolSetting("AlwaysConvertCurrency", false);
            ExcludeBinaryValues = !settings.GetBoolSetting("IncludeBinaryFieldValues", true);
            this.UseDisplayNames = settings.GetBoolSetting("UseDisplayNames", false) || settings.GetBoolSetting("StripCustomSuffix", false);
            SelectWriter = writer;
            this.Projection = projection;
        }

        /// <summary>
        /// Writes "name=alias;" for each function and lower-cases the whole result. COUNT on an
        /// owner whose primary key is not aggregatable maps to "size", matching the COUNT() form
        /// WriteAggregate emits. Example: COUNT aliased "Total" on such an owner gives
        /// "size=total;".
        /// </summary>
        public virtual string BuildSizeSpec()
        {
            EnumerableList<FieldDescriptor> selectClause = Schema.GetSelectFields();
            // A null select clause is treated as empty, giving an empty spec.
            selectClause = selectClause == null ? new EnumerableList<FieldDescriptor>() : selectClause;
            QueryTextBuilder buffer = new QueryTextBuilder();
            foreach (FieldDescriptor element in selectClause)
            {
                if (element is SelectColumn)
                {
                    // Select columns are skipped.
                }
                else if (element is ColumnRef)
                {
                    if (SafeStringUtil.EqualsIgnoreCase(element.GetName(), "Count")
                            && !(SafeStringUtil.ParseBool(MetadataHelper.GetTableColumns(Settings, SafeStringUtil.FirstNonEmpty(element.GetTableName(), ((IQueryObject)Schema).GetEntityName())).GetColumn(SalesforceCommand.GetPrimaryKeyName(this.UseDisplayNames, Settings, SafeStringUtil.FirstNonEmpty(element.GetTableName(), ((IQueryObject)Schema).GetEntityName()))).GetAttribute("aggregatable"), false)))
                    {
                        buffer.Append("size=").Append(element.GetAlias()).Append(";");
                    }
                    else
                    {
                        buffer.Append(MetadataHelper.GetAggregateName((ColumnRef)element)).Append("=").Append(element.GetAlias()).Append(";");
                    }
                }
            }
            return buffer.ToString().ToLower();
        }

        /// <summary>
        /// Renders each filtered field and drops empty results and duplicates compared in lower
        /// case. Example: "Name" then "name" keeps only the first. If everything was dropped and
        /// binary columns were deferred, "Id" is written so the list is not empty.
        /// </summary>
        public virtual string BuildSelectList()
        {
            ItemList<string> seen = new ItemList<string>();
            QueryTextBuilder selectList = new QueryTextBuilder();
            ItemList<FieldDescriptor> fields = this.FilterSelectFields(this.Schema.GetSelectFields());
            for (int i = 0; i < fields.Size(); ++i)
            {
                // i indexes the filtered list, so DeferredIndexes holds positions in that list,
                // not in the original select clause.
                string rendered = RenderField(fields.Get(i), i);
                if (!(SafeStringUtil.IsNullOrEmpty(rendered) || seen.Contains(rendered.ToLower())))
                {
                    seen.Add(rendered.ToLower());

                    if (selectList.GetLength() > 0)
                    {
                        selectList.Append(",");
                    }
                    selectList.Append(rendered);
                }
            }
            if (selectList.GetLength() == 0 && this.ExcludeBinaryValues && DeferredIndexes.Size() > 0)
            {
                selectList.Append("Id");
            }
            return selectList.ToString();
        }

        /// <summary>
        /// A SelectColumn gives null, which BuildSelectList treats as empty. A function goes
        /// through WriteAggregate with addAlias false. A field is resolved, then may be wrapped for
        /// currency, deferred as binary, dropped when empty, or replaced by a nested-source prefix.
        /// </summary>
        public virtual string RenderField(FieldDescriptor selElement, int index)
        {
            string tName = ColumnResolver.GetTableName(this.Schema);
            ColumnListBuilder tDesc = null;
            if (selElement is SelectColumn)
            {
                return null;
            }
            else if (selElement is ColumnRef)
            {
                ColumnRef function = (ColumnRef)selElement;
                QueryTextBuilder functionBuffer = new QueryTextBuilder();
                SelectWriter.WriteAggregate(Schema, function, functionBuffer, false);
                return functionBuffer.ToString();
            }
            else
            {
                ResolvedField pi = this.Projection.ResolveColumn(selElement);

                EntityDefinition fTab = selElement.GetEntity();
                if (fTab == null)
                {
                    // The lower-cased table name comes from the statement, or from the column's
                    // entity as the statement knows it. It is used only for the metadata lookup
                    // below.
                    tName = tName.ToLower();
                }
                else
                {
                    EntityDefinition entity = this.Schema.FindEntity(fTab.GetName());
                    if (entity == null)
                    {
                        entity = fTab;
                    }
                    tName = entity.GetName().ToLower();
                }

                // Metadata is loaded only when one of the three options needs it; tDesc stays null
                // otherwise.
                if (this.ExcludeBinaryValues || ConvertCurrency || UseDisplayNames)
                {
                    tDesc = MetadataHelper.GetTableColumns(this.Settings, tName);
                }

                if (ConvertCurrency)
                {
                    // Currency wrapping is applied to the resolved expression, using the column's
                    // metadata looked up by its raw name.
                    pi.Expression = ColumnResolver.WrapCurrency(tDesc.GetColumn(selElement.GetName()), pi.Expression, true);
                }

                if (this.ExcludeBinaryValues)
                {
                    // Base64 binary columns are left out, and their index is recorded so a
                    // fallback Id can be written and the grouped builder can tell them apart from
                    // child fields.
                    if (SafeStringUtil.EqualsIgnoreCase(tDesc.GetColumnAttribute(selElement.GetName(), "int_DSType"), "xsd:base64Binary"))
                    {
                        DeferredIndexes.Add(index);
                        return "";
                    }
                }

                if (SafeStringUtil.IsNullOrEmpty(pi.Expression))
                {
                    return "";
                }

                // Columns from a nested source outside a subquery get a prefix, which
                // FirstNonEmpty below prefers over the plain expression.
                if (Schema.GetSourceEntity() != null && Schema.GetSourceEntity().IsNested() && !Schema.IsSubquery())
                {
                    pi.Prefix = ColumnResolver.ResolveColumnAlias(this.Schema, selElement);
                }
                return SafeStringUtil.FirstNonEmpty(pi.Prefix, pi.Expression);
            }
        }

        /// <summary>
        /// Keeps elements in order but drops entity fields from nested entities and pseudo-columns
        /// of the statement's entity. Functions and other elements always pass.
        /// </summary>
        public virtual ItemList<FieldDescriptor> FilterSelectFields(EnumerableList<FieldDescriptor> selectClause)
        {
            ItemList<FieldDescriptor> nonAggregateFields = new ItemList<FieldDescriptor>();
            if (selectClause != null)
            {
                foreach (FieldDescriptor element in selectClause)
                {
                    if (element is EntityFieldDescriptor && element.GetEntity() != null && element.GetEntity().IsNested())
                    {
                        continue;
                    }
                    if (!(element is EntityFieldDescriptor
                            && ColumnResolver.IsPseudoColumn(this.Settings, ((IQueryObject)this.Schema).GetEntityName(), element.GetName())))
                    {
                        nonAggregateFields.Add(element);
                    }
                }
            }
            return nonAggregateFields;
        }

        public ItemList<int> GetDeferredIndexes()
        {
            return this.DeferredIndexes;
        }
    }

    /// <summary>
    /// Select builder for graphs with relationships. The child field list and join builder exist
    /// only when the graph has joins.
    /// </summary>
    internal class GroupedSelectListBuilder : SelectListBuilder
    {
        private JoinQueryBuilder joinBuilder;
        private RelationshipGraph graph;
        private ItemList<FieldDescriptor> childFields;
        /// <summary>
        /// Persists across RenderField calls on this instance, so fallback GroupField numbers keep
        /// increasing from call to call.
        /// </summary>
        private int nextGroupFieldIndex = 1;

        public GroupedSelectListBuilder(FieldResolver projection, SelectClauseWriter writer, RelationshipGraph graph, ConfigProvider settings, DescribeProvider statement) : base(projection, writer, settings, statement)
        {
            this.graph = graph;
            if (graph.GetJoinCount() > 0)
            {
                childFields = new ItemList<FieldDescriptor>();
                joinBuilder = new JoinQueryBuilder(this.UseDisplayNames, ConvertCurrency, settings, statement, graph);
            }
        }

        /// <summary>
        /// Adds to the base spec: when GROUP BY is non-empty, each table-qualified element appears
        /// once per full name as "alias=Object.Field;". The local index restarts at 1 on each call.
        /// It advances only when TruncateName returned the fallback "GroupField&lt;n&gt;"; example:
        /// a first fallback "GroupField1" moves the next one to "GroupField2".
        /// </summary>
        public override string BuildSizeSpec()
        {
            int groupFieldIndex = 1;
            ItemList<string> per = new ItemList<string>();
            EnumerableList<FieldDescriptor> selectClause = Schema.GetSelectFields();
            selectClause = selectClause == null ? new EnumerableList<FieldDescriptor>() : selectClause;
            QueryTextBuilder buffer = new QueryTextBuilder();
            foreach (FieldDescriptor element in selectClause)
            {
                if (element is SelectColumn)
                {
                    // Select columns are skipped.
                }
                else
                {
                    if (element is ColumnRef)
                    {
                        if (SafeStringUtil.EqualsIgnoreCase(element.GetName(), "Count")
                                && !(SafeStringUtil.ParseBool(MetadataHelper.GetTableColumns(Settings, SafeStringUtil.FirstNonEmpty(element.GetTableName(), ((IQueryObject)Schema).GetEntityName())).GetColumn(SalesforceCommand.GetPrimaryKeyName(this.UseDisplayNames, Settings, SafeStringUtil.FirstNonEmpty(element.GetTableName(), ((IQueryObject)Schema).GetEntityName()))).GetAttribute("aggregatable"), false)))
                        {
                            buffer.Append("size=").Append(element.GetAlias()).Append(";");
                        }
                        else
                        {
                            buffer.Append(MetadataHelper.GetAggregateName((ColumnRef)element)).Append("=").Append(element.GetAlias()).Append(";");
                        }
                    }
                    // Applies to every non-SelectColumn element, functions included; GetEntity()
                    // must be non-null for any table-qualified element reaching the append below.
                    if (!per.Contains(element.GetFullName()))
                    {
                        EnumerableList<IReportFilterNode> group = Schema.GetGroupBy();
                        if (group != null && group.Size() > 0 && !SafeStringUtil.IsNullOrEmpty(element.GetTableName()))
                        {
                            String gf = ColumnResolver.TruncateName(element.GetTableName() + "_" + element.GetName(), groupFieldIndex);
                            buffer.Append(gf + "=" + element.GetEntity().GetObjectName() + "." + element.GetName() + ";");
                            if (SafeStringUtil.EqualsIgnoreCase(gf, "GroupField" + groupFieldIndex))
                            {
                                ++groupFieldIndex;
                            }
                            per.Add(element.GetFullName());
                        }
                    }
                }
            }
            return buffer.ToString().ToLower();
        }

        /// <summary>
        /// Without joins this is the base rendering. With joins, functions throw, and fields that
        /// render empty for a reason other than binary deferral are collected for the join builder.
        /// </summary>
        public override string RenderField(FieldDescriptor selElement, int index)
        {
            string rendered;
            String ostr;
            if (graph.GetJoinCount() == 0)
            {
                rendered = base.RenderField(selElement, index);
            }
            else
            {
                if (selElement is ColumnRef && graph.GetJoinCount() > 0)
                {
                    throw new ConfigurationError("300", "Formulas on parent fields cannot be honoured properly in p2c queries and formulas of child fields cannot be appended in sub SOQL.");
                }

                rendered = base.RenderField(selElement, index);

                if (SafeStringUtil.IsNullOrEmpty(rendered) && !DeferredIndexes.Contains(index))
                {
                    this.childFields.Add(selElement);
                }
            }
            // Adds the group alias after the rendered text. The alias is always computed, and it
            // throws when GROUP BY is combined with joins, but it is appended only to non-empty text.
            ostr = GetGroupFieldAlias(selElement.GetTableName(), selElement.GetName());
            ostr = SafeStringUtil.IsNullOrEmpty(rendered) ? rendered : rendered + ostr;
            return ostr;
        }

        /// <summary>
        /// With joins, the child fields collected during the base pass are appended to the same
        /// buffer by the join builder, so the base pass must run first.
        /// </summary>
        public override string BuildSelectList()
        {
            String retSelectList;
            if (graph.GetJoinCount() == 0)
            {
                retSelectList = base.BuildSelectList();
            }
            else
            {
                QueryTextBuilder selectBuffer = new QueryTextBuilder();
                selectBuffer.Append(base.BuildSelectList());
                joinBuilder.CollectJoinColumns(childFields, selectBuffer);
                retSelectList = selectBuffer.ToString();
            }
            return retSelectList;
        }

        /// <summary>
        /// When the GROUP BY is empty and no aggregate or COUNT(*) appears, every source's Id is
        /// added. A null groupClause counts as an empty GROUP BY.
        /// </summary>
        public override ItemList<FieldDescriptor> FilterSelectFields(EnumerableList<FieldDescriptor> selectClause)
        {
            EnumerableList<IReportFilterNode> groupClause = this.Schema.GetGroupBy();
            ItemList<FieldDescriptor> nonAggregateFields = new ItemList<FieldDescriptor>();
            if (selectClause != null)
            {
                // Starts true only when GROUP BY is empty or null. A function that passes
                // HasExcludedName, or a COUNT(*) marker, clears it.
                bool hasAggregateFields = groupClause == null || groupClause.Size() == 0;
                string lastTableName = "";
                foreach (FieldDescriptor element in selectClause)
                {
                    if (element is EntityFieldDescriptor)
                    {
                        if (element.GetEntity() != null && element.GetEntity().IsNested())
                        {
                            continue;
                        }
                        // lastTableName carries over between fields, so an unqualified field is
                        // checked against the last qualified table. Example: "Contact.Email,
                        // Phone" checks Phone against Contact, and the statement's entity is used
                        // only before any qualified field.
                        if (!(SafeStringUtil.IsNullOrEmpty(element.GetTableName()) || lastTableName.Equals(element.GetTableName())))
                        {
                            lastTableName = element.GetTableName();
                        }
                        if (SafeStringUtil.IsNullOrEmpty(lastTableName))
                        {
                            lastTableName = this.Schema.GetEntityName();
                        }
                        if (ColumnResolver.IsPseudoColumn(this.Settings, lastTableName, element.GetName()))
                        {
                            continue;
                        }
                    }
                    nonAggregateFields.Add(element);

                    if (element is ColumnRef && ColumnResolver.HasExcludedName((ColumnRef)element))
                    {
                        hasAggregateFields = false;
                    }
                    else if (element is CountStarField)
                    {
                        hasAggregateFields = false;
                    }
                }

                if (hasAggregateFields)
                {
                    // One Id field is added for each source returned by CollectSources.
                    foreach (EntityDefinition source in ColumnResolver.CollectSources(this.Schema))
                    {
                        nonAggregateFields.Add(new EntityFieldDescriptor(source, "Id"));
                    }
                }
            }
            return nonAggregateFields;
        }

        /// <summary>
        /// Returns an empty string without GROUP BY and throws when GROUP BY meets joins. A
        /// table-qualified field gets " " plus its truncated name. When that name is the fallback
        /// "GroupField&lt;n&gt;", the shared counter advances.
        /// </summary>
        private string GetGroupFieldAlias(string pf, string cf)
        {
            if (Schema.GetGroupBy() == null || !(Schema.GetGroupBy().Size() > 0))
            {
                return "";
            }
            if (graph.GetJoinCount() > 0)
            {
                throw new ConfigurationError("InvalidQuery", "GROUP BY clause cannot be used with parent-to-child relationship (join) queries.");

            }
            else if (!SafeStringUtil.IsNullOrEmpty(pf))
            {
                String gf = ColumnResolver.TruncateName(pf + "_" + cf, nextGroupFieldIndex);
                if (SafeStringUtil.EqualsIgnoreCase(gf, "GroupField" + nextGroupFieldIndex))
                {
                    ++nextGroupFieldIndex;
                }

                return " " + gf;
            }
            else
            {
                return "";
            }
        }
    }
}
