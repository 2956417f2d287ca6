/*
 * Holds the small readonly-field types used while turning report queries into SOQL text, plus a
 * static helper class for resolving and formatting columns. FunctionExpression and ColumnPath
 * describe a function call and a dotted column path; GetResultType resolves a function's first
 * argument through SoqlQuery.ResolvePath against TableMetadata maps to choose a result type name.
 * TableMetadata, TableBinding and ColumnDefinition carry per-table lookup maps, NameKey joins name
 * parts with underscores, and CountMarker recognises the "$count$" sentinel. ColumnResolver's
 * static methods match entities against QueryState targets, walk entity chains to their owning
 * table, quote filter strings and wrap currency expressions.
 */
using System;

namespace SalesforceConnector
{
    /// <summary>
    /// A function call in a query: its name, its column-path arguments and an optional alias, with
    /// helpers that classify the call and choose its result type.
    /// </summary>
    internal class FunctionExpression
    {
        public readonly string FunctionName;
        public readonly string Alias;
        public readonly ColumnPath[] Arguments;

        public FunctionExpression(string functionName, ItemList<ColumnPath> arguments, string alias)
        {
            this.FunctionName = functionName;
            // Every method below reads Arguments.Length, so the array set here is used by all of
            // them.
            Arguments = arguments.Q();
            Alias = alias;
        }

        /// <summary>
        /// True only for a call with no arguments whose name matches "count" under
        /// SafeStringUtil.yA, so COUNT() qualifies but COUNT(Id) does not.
        /// </summary>
        public bool IsBareCount()
        {
            bool result = SafeStringUtil.yA(this.FunctionName, "count") && Arguments.Length == 0;
            return result;
        }

        /// <summary>
        /// The name is lowercased first, so "toLabel" and "TOLABEL" both give false; any name
        /// outside these four, aggregates included, gives true.
        /// </summary>
        public bool IsPlainFunction()
        {
            string name = this.FunctionName.ToLower();
            bool result = !name.Equals("converttimezone") && !name.Equals("convertcurrency") && !name.Equals("format") && !name.Equals("tolabel");
            return result;
        }

        /// <summary>
        /// Maps the lowercased function name to a type name string, using exact matches and prefix
        /// matches in this order and falling back to "string". Example: "CALENDAR_YEAR" becomes
        /// "calendar_year", matches the "calendar_" prefix and yields "int"; "COUNT_DISTINCT"
        /// yields "long".
        /// </summary>
        public string GetResultType(SoqlQuery query, LookupTable<string, TableMetadata> tables)
        {
            string name = this.FunctionName.ToLower();
            string result;
            if (name.Equals("format"))
            {
                result = "string";
            }
            else if (name.Equals("convertcurrency"))
            {
                result = "decimal";
            }
            else if (name.Equals("tolabel"))
            {
                result = "string";
            }
            else if (name.Equals("count") || name.Equals("count_distinct"))
            {
                result = "long";
            }
            else if (name.Equals("avg"))
            {
                result = "double";
            }
            else if (name.StartsWith("calendar_"))
            {
                result = "int";
            }
            else if (name.StartsWith("day_in_"))
            {
                result = "int";
            }
            else if (name.StartsWith("week_in_"))
            {
                result = "int";
            }
            else if (name.StartsWith("fiscal_"))
            {
                result = "int";
            }
            else if (name.Equals("hour_in_day"))
            {
                result = "int";
            }
            else if (name.Equals("sum") || name.Equals("min") || name.Equals("max") || name.Equals("converttimezone"))
            {
                // These functions take the type of the column they act on; with no argument there
                // is no column to look up, so "string" is used.
                if (Arguments.Length == 0)
                {
                    result = "string";
                }
                else
                {
                    // Only the first argument is resolved; its last path segment, lowercased, is
                    // the key looked up in the resolved table's Tables map.
                    TableMetadata table = query.ResolvePath(Arguments[0], tables, null);
                    string column = Arguments[0].LastPart().ToLower();
                    result = TypeMapper.U(table.Tables.U(column).Definition.b());
                }
            }
            else
            {
                result = "string";
            }
            return result;
        }

        /// <summary>
        /// Builds five pieces: the name, "(", the SafeStringUtil.kX result over ", " and the
        /// argument strings, ")", and the alias after a space, or nothing when Alias is null.
        /// </summary>
        public override string ToString()
        {
            string[] arguments = new string[Arguments.Length];
            for (int index = 0; index < Arguments.Length; index++)
            {
                arguments[index] = Arguments[index].ToString();
            }
            string[] parts = new string[5];
            parts[0] = this.FunctionName;
            parts[1] = "(";
            parts[2] = SafeStringUtil.kX(", ", arguments);
            parts[3] = ")";
            parts[4] = Alias == null ? "" : " " + Alias;
            string result = String.Concat(parts);
            return result;
        }
    } // end of FunctionExpression
    /// <summary>
    /// A dotted column path with an optional alias; a "_queryall" suffix on the first segment is
    /// removed and remembered in QueryAll.
    /// </summary>
    internal class ColumnPath
    {
        public readonly string[] Parts;
        public readonly string Alias;
        public readonly bool QueryAll;

        public ColumnPath(ItemList<string> parts, string alias)
        {
            Parts = parts.Q();
            Alias = alias;
            // Reads Parts[0], so the path needs at least one segment or an
            // IndexOutOfRangeException is thrown.
            QueryAll = Parts[0].ToLower().EndsWith("_queryall");
            if (QueryAll)
            {
                string lower = Parts[0].ToLower();
                // 9 is the length of "_queryall". Example: "Account_QueryAll" lowercases to a
                // 16-character string, so Substring(0, 7) keeps "Account" in its original casing.
                Parts[0] = Parts[0].Substring(0, lower.Length - 9);
            }
        }

        /// <summary>
        /// The final segment is taken as the column name, as GetResultType does when it looks up a
        /// column type.
        /// </summary>
        public string LastPart()
        {
            string result = Parts[Parts.Length - 1];
            return result;
        }

        public override string ToString()
        {
            string result;
            // The alias, when present, is appended after a single space.
            result = SafeStringUtil.kX(".", Parts) + (Alias == null ? "" : " " + Alias);
            return result;
        }
    } // end of ColumnPath
    /// <summary>
    /// Pairs a table name with a column descriptor; GetResultType reads Definition from entries of
    /// TableMetadata.Tables.
    /// </summary>
    internal class TableBinding
    {
        public readonly string TableName;
        public readonly ColumnDescriptor Definition;

        public TableBinding(string tableName, ColumnDescriptor definition)
        {
            TableName = tableName;
            Definition = definition;
        }
    } // end of TableBinding
    internal class ColumnDefinition
    {
        public readonly string ColumnName;
        public readonly string DisplayName;
        public readonly bool IsDefault;

        public ColumnDefinition(string columnName, string displayName, bool useNameField, bool isDefault)
        {
            ColumnName = columnName;
            // When useNameField is true the display name is the literal "Name" and the displayName
            // argument is ignored.
            DisplayName = useNameField ? "Name" : displayName;
            IsDefault = isDefault;
        }
    } // end of ColumnDefinition
    /// <summary>
    /// Per-table metadata; both maps are created empty here, and the map references cannot be
    /// replaced because they are readonly.
    /// </summary>
    internal class TableMetadata
    {
        public readonly string TableName;
        public readonly LookupTable<string, ColumnDefinition> Columns;
        public readonly LookupTable<string, TableBinding> Tables;

        public TableMetadata(string tableName)
        {
            TableName = tableName;
            Columns = new LookupTable<string, ColumnDefinition>();
            Tables = new LookupTable<string, TableBinding>();
        }
    } // end of TableMetadata
    internal class NameKey
    {
        public readonly string Prefix;
        public readonly string JoinedName;

        public NameKey(string prefix, ItemList<string> parts)
        {
            Prefix = prefix;
            // A null list, or one for which Pk() returns zero, leaves JoinedName null rather than
            // an empty string.
            if (parts == null || parts.Pk() == 0)
            {
                JoinedName = null;
            }
            else
            {
                QueryTextBuilder builder = new QueryTextBuilder();
                using (StringEnumerator<string> enumerator = parts.S())
                {
                    while (enumerator.MoveNext())
                    {
                        string part = enumerator.Current;
                        // An underscore is written before a part only once builder.p() is above
                        // zero.
                        if (builder.p() > 0)
                        {
                            builder.GD("_");
                        }
                        builder.GD(part);
                    }
                }
                JoinedName = builder.ToString();
            }
        }
    } // end of NameKey
    /// <summary>
    /// Carries a value, a label and a source column; IsCount recognises the "$count$" sentinel
    /// value.
    /// </summary>
    internal class CountMarker
    {
        public readonly string Value;
        public readonly string Label;
        public readonly ColumnDescriptor Source;

        public CountMarker(string value, string label, ColumnDescriptor source)
        {
            this.Value = value;
            Label = label;
            Source = source;
        }

        public bool IsCount()
        {
            // string.Equals is ordinal and case-sensitive, so only exactly "$count$" matches; a
            // null Value throws NullReferenceException.
            bool result = this.Value.Equals("$count$");
            return result;
        }
    } // end of CountMarker
    /// <summary>
    /// Static helpers only; the private constructor stops instances from being created.
    /// </summary>
    internal class ColumnResolver
    {
        private ColumnResolver()
        {
        }

        /// <summary>
        /// Casts query.PN().t() to DescribeProvider, then walks its fields and returns the j() of
        /// the first candidate whose R() or j() matches field.j() under SafeStringUtil.yA.
        /// </summary>
        public static string ResolveColumnAlias(DescribeProvider query, FieldDescriptor field)
        {
            DescribeProvider source = (DescribeProvider)query.PN().t();
            using (ExpressionEnumerator<FieldDescriptor> fields = source.PB().n())
            {
                while (fields.MoveNext())
                {
                    FieldDescriptor candidate = fields.Current;
                    string name = field.j();
                    if (SafeStringUtil.yA(name, candidate.R()) || SafeStringUtil.yA(name, candidate.j()))
                    {
                        return candidate.j();
                    }
                }
            }
            // Reached only when no candidate matched, including when the field list is empty.
            throw new ConfigurationError("", "Column alias could not be resolved.");
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the entity must match targetObject and then either
        /// the field matches targetField, or the lowercased entity name is not excluded and the
        /// field name matches the entity name. Example: entity "Account", field "Account", target
        /// "Account"/"Id", nothing excluded gives true through the second branch.
        /// </summary>
        public static bool MatchesColumn(string entityName, string fieldName, string targetObject, string targetField, ItemList<string> excluded)
        {
            bool result = SafeStringUtil.yA(entityName, targetObject) && (SafeStringUtil.yA(fieldName, targetField) || !excluded.Contains(entityName.ToLower()) && SafeStringUtil.yA(fieldName, entityName));
            return result;
        }

        /// <summary>
        /// Wraps only when convert is true, the column is non-null and yH on its "iscurrency" value
        /// with false as the second argument holds. Example: "Amount" becomes
        /// "convertCurrency(Amount)".
        /// </summary>
        public static string WrapCurrency(ColumnDescriptor column, string expression, bool convert)
        {
            string result;
            if (convert && column != null && SafeStringUtil.yH(column.FM("iscurrency"), false))
            {
                result = "convertCurrency(" + expression + ")";
            }
            else
            {
                result = expression;
            }
            return result;
        }

        public static string QuoteString(string value, ReportFilterOperator filterOperator)
        {
            // The builder starts with the opening quote; the closing quote is added after the
            // loop.
            QueryTextBuilder builder = new QueryTextBuilder("'");
            for (int index = 0; index < value.Length; index++)
            {
                char ch = value[index];
                // Single quotes are always escaped. Backslashes are escaped except for Like, where a
                // backslash and the character after it pass through unchanged, unless that character
                // is a quote or there is none. Example: O'Brien becomes 'O\'Brien'.
                if (ch == '\\' && filterOperator == ReportFilterOperator.Like && index + 1 < value.Length && value[index + 1] != '\'')
                {
                    builder.GD(ch);
                    ch = value[++index];
                }
                else if (ch == '\\' || ch == '\'')
                {
                    builder.GD('\\');
                }
                builder.GD(ch);
            }
            builder.GD("'");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Matches the entity against the primary object and field stored in the query state.
        /// </summary>
        public static bool MatchesKey(QueryState state, EntityDefinition entity, ItemList<string> excluded)
        {
            bool result = MatchesColumn(entity.U(), entity.n(), state.primaryObject, state.primaryField, excluded);
            return result;
        }

        /// <summary>
        /// Same test as MatchesKey, but against the state's secondaryObject and secondaryField.
        /// </summary>
        public static bool MatchesForeignKey(QueryState state, EntityDefinition entity, ItemList<string> excluded)
        {
            bool result = MatchesColumn(entity.U(), entity.n(), state.secondaryObject, state.secondaryField, excluded);
            return result;
        }

        /// <summary>
        /// Same test again, against the state's objectName and fieldName.
        /// </summary>
        public static bool MatchesSecondary(QueryState state, EntityDefinition entity, ItemList<string> excluded)
        {
            bool result = MatchesColumn(entity.U(), entity.n(), state.objectName, state.fieldName, excluded);
            return result;
        }

        public static bool IsPseudoColumn(ConfigProvider provider, string table, string column)
        {
            // The metadata is looked up twice; because && short-circuits, E(column) is reached
            // only when H(column) is true, and the "ispseudocolumn" value must match "true".
            bool result = MetadataHelper.Xe((IConnection)provider, table).H(column) && SafeStringUtil.yA(MetadataHelper.Xe((IConnection)provider, table).E(column).FM("ispseudocolumn"), "true");
            return result;
        }

        public static bool IsReservedName(string name)
        {
            // The three names are compared one by one with SafeStringUtil.yA; any match gives
            // true.
            bool result = SafeStringUtil.yA(name, "formulas") || SafeStringUtil.yA(name, "picklistvalues") || SafeStringUtil.yA(name, "tablerelationships");
            return result;
        }

        /// <summary>
        /// Walks recursively from an entity towards its owner, checking in order: a named match on
        /// n(), then z() to follow v(), then c() to follow t().PN(), then a non-null g() with an
        /// owner to follow g().S(); otherwise the entity itself is returned. Callers in this file
        /// pass null for owner.
        /// </summary>
        public static EntityDefinition FindOwner(EntityDefinition entity, string owner)
        {
            EntityDefinition result;
            if (!SafeStringUtil.Pd(owner) && SafeStringUtil.yA(entity.n(), owner))
            {
                result = entity;
            }
            else if (entity.z())
            {
                result = FindOwner(entity.v(), owner);
            }
            else if (entity.c())
            {
                result = FindOwner(entity.t().PN(), owner);
            }
            else if (entity.g() != null && !SafeStringUtil.Pd(owner))
            {
                result = FindOwner(entity.g().S(), owner);
            }
            else
            {
                result = entity;
            }
            return result;
        }

        public static void RequireOrAdd(ItemList<object> items, object item, string code, string message, bool condition)
        {
            // The check comes first, so a failing condition throws ConfigurationError and the item
            // is never added.
            if (!condition)
            {
                throw new ConfigurationError(code, message);
            }
            items.Add(item);
        }

        public static bool HasExcludedName(ColumnRef column)
        {
            bool found = false;
            string[] names = SalesforceProviderSetup.AggregateFunctionNames;
            // Stops at the first aggregate function name that matches the column's j() under
            // SafeStringUtil.yA.
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                if (SafeStringUtil.yA(name, ((FieldDescriptor)column).j()))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        public static string GetTableName(DescribeProvider query)
        {
            // The table name is the U() of the entity reached by FindOwner from the query's PN().
            string result = FindOwner(query.PN(), null).U();
            return result;
        }

        public static string GetOwnerName(FieldDescriptor field, DescribeProvider query)
        {
            // Starts empty and falls back to the query's table when the field is null, has no
            // PC(), or its owner name fails SafeStringUtil.Pd.
            string owner = "";
            if (field != null && field.PC() != null)
            {
                owner = FindOwner(field.PC(), null).U();
            }
            if (SafeStringUtil.Pd(owner))
            {
                owner = GetTableName(query);
            }
            return owner;
        }

        /// <summary>
        /// Checks item.t() directly when it is an EntityFieldDescriptor, or each node of a
        /// ColumnRef; the node loop has no break, so all nodes are scanned, with the same result.
        /// </summary>
        public static bool HasNamedField(string name, IReportFilterItem item)
        {
            bool found = false;
            if (item.t() is EntityFieldDescriptor)
            {
                EntityFieldDescriptor field = (EntityFieldDescriptor)item.t();
                if (SafeStringUtil.yA(name, field.p()))
                {
                    found = true;
                }
            }
            else if (item.t() is ColumnRef)
            {
                ColumnRef column = (ColumnRef)item.t();
                using (ExpressionEnumerator<IReportFilterNode> nodes = column.n().n())
                {
                    while (nodes.MoveNext())
                    {
                        IReportFilterNode node = nodes.Current;
                        if (node is EntityFieldDescriptor)
                        {
                            EntityFieldDescriptor field = (EntityFieldDescriptor)node;
                            if (SafeStringUtil.yA(name, field.p()))
                            {
                                found = true;
                            }
                        }
                    }
                }
            }
            return found;
        }

        public static string TruncateName(string name, int index)
        {
            string result;
            // Names longer than 25 characters are replaced. Example: a 30-character name with
            // index 3 becomes "GroupField3"; a name of exactly 25 characters is kept.
            if (name.Length > 25)
            {
                result = "GroupField" + index;
            }
            else
            {
                result = name;
            }
            return result;
        }

        /// <summary>
        /// The query's own owner comes first, when PN() is non-null, followed by the owners of each
        /// related entity from Po() for DescribeProvider queries.
        /// </summary>
        public static ExpressionList<EntityDefinition> CollectSources(IQueryObject query)
        {
            ExpressionList<EntityDefinition> sources = new ExpressionList<EntityDefinition>();
            if (query.PN() != null)
            {
                sources.Add(FindOwner(query.PN(), null));
            }
            if (query is DescribeProvider)
            {
                ExpressionList<RelatedEntity> related = ((DescribeProvider)query).Po();
                using (ExpressionEnumerator<RelatedEntity> entries = related.n())
                {
                    while (entries.MoveNext())
                    {
                        RelatedEntity entry = entries.Current;
                        EntityDefinition owner = FindOwner(entry.S(), null);
                        // Related owners that resolve to null are skipped; the first entry added
                        // above is not checked this way.
                        if (owner != null)
                        {
                            sources.Add(owner);
                        }
                    }
                }
            }
            return sources;
        }
    } // end of ColumnResolver
} // namespace SalesforceConnector
