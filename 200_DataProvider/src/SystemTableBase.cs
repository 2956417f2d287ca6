/*
 * Builds in-memory system tables that list catalogs, schemas and tables. Each subclass defines a
 * fixed set of column descriptors, asks the connection for metadata, and turns each metadata entry
 * into one row. SystemTableBase supplies the shared pieces: descriptor factories, extra columns
 * read from a connection setting and appended after the fixed ones, a name-to-index map, and
 * helpers that pull filter values for a column out of a SELECT statement's WHERE clause so the
 * metadata call can be narrowed. InitializeColumns must run before GetColumns or CreateRows,
 * because both read Columns. SetOptions should come before it if quoting is to apply.
 */
using System;
using System.Data;

namespace DataProvider
{
    /// <summary>
    /// Base for one system table: holds its name, its fixed descriptors and the provider options,
    /// and leaves row building to CreateRows in each subclass.
    /// </summary>
    internal abstract class SystemTableBase
    {
        /// <summary>
        /// Set once in the constructor. It is placed in every descriptor, quoted or not, and passed
        /// to ToDescriptor for reference columns.
        /// </summary>
        public readonly string TableName;
        /// <summary>
        /// Null until InitializeColumns runs. Its length is the offset where reference columns
        /// begin in both MergeColumns and FillRowValues, so both must work from this same array.
        /// </summary>
        protected internal ConnectionSettings5[] Columns;
        /// <summary>
        /// QuoteIdentifiers is read each time a descriptor is created, and the whole object is
        /// applied to every reference column in LoadReferences.
        /// </summary>
        protected internal ProviderSettings Options;

        /// <summary>
        /// Subclasses return one row per metadata entry. The shown subclasses cast builder to
        /// ConnectionWrapper2, so any other builder type fails with InvalidCastException.
        /// </summary>
        public abstract RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters);

        /// <summary>
        /// A default ProviderSettings is created here so the descriptor factories and
        /// LoadReferences work even if SetOptions is never called.
        /// </summary>
        protected internal SystemTableBase(string tableName)
        {
            this.TableName = tableName;
            this.Options = new ProviderSettings();
        }

        /// <summary>
        /// Returns the fixed columns followed by any reference columns. If there are no references,
        /// Columns itself is returned, so this depends on InitializeColumns having set it.
        /// </summary>
        public virtual ConnectionSettings5[] GetColumns(IStatementBuilder builder)
        {
            ColumnInfo[] references = LoadReferences(builder);
            ConnectionSettings5[] columns = MergeColumns(this.Columns, references);

            return columns;
        }

        /// <summary>
        /// Replaces the options object. Descriptors already built keep the quoting they were
        /// created with; only later factory calls and LoadReferences see the new value.
        /// </summary>
        public void SetOptions(ProviderSettings options)
        {
            this.Options = options;
        }

        /// <summary>
        /// Empty here. Subclasses allocate and fill Columns and then call this base version.
        /// </summary>
        public virtual void InitializeColumns()
        {
        }

        /// <summary>
        /// Null means the table has no connection setting for extra columns, and LoadReferences
        /// then returns an empty array. Subclasses return the option that names their setting.
        /// </summary>
        protected internal virtual ConnectionOption? GetProviderType()
        {
            return null;
        }

        /// <summary>
        /// Reads the extra-column setting and turns it into ColumnInfo objects that already carry
        /// the current Options.
        /// </summary>
        protected internal ColumnInfo[] LoadReferences(IStatementBuilder builder)
        {
            ConnectionOption? option = GetProviderType();

            // The setting holds either prepared column references or "name=type" definitions.
            object value = null;

            // The builder and connection casts happen only when an option exists, so a base table
            // with no option never touches the builder.
            if (option.HasValue)
            {
                ConnectionWrapper2 wrapper = (ConnectionWrapper2)builder;
                ConnectionContext connection = (ConnectionContext)wrapper.GetConnection();
                value = connection.GetSettingValue(option.Value);
            }

            // Prepared references are updated in place with SetSettings, and the same array is
            // returned rather than a copy.
            if (value is ColumnInfo[])
            {
                ColumnInfo[] references = (ColumnInfo[])value;
                for (int i = 0; i < references.Length; i++)
                {
                    references[i].SetSettings(Options);
                }
                return references;
            }
            else if (value is string[])
            {
                // Each entry is split at its first '='. For example, " Owner = varchar " gives
                // name "Owner" and type "varchar". Any later '=' stays in the type text.
                string[] definitions = (string[])value;
                ColumnInfo[] parsed = new ColumnInfo[definitions.Length];
                for (int i = 0; i < definitions.Length; i++)
                {
                    string definition = definitions[i];
                    int separator = definition.IndexOf('=');
                    if (separator > -1)
                    {
                        string name = StringSlicer.Substring(definition, 0, separator).Trim();
                        string type = StringSlicer.Substring(definition, separator + 1).Trim();
                        parsed[i] = new ColumnInfo(name, type);
                        parsed[i].SetSettings(Options);
                    }
                    else
                    {
                        // A single entry without '=' aborts the whole parse; no partial array is
                        // returned.
                        throw new DetailedException("ParseReference", ErrorFactory5.Format("CustomizedSysTableOrViewColumns value is invalid.", new object[0]));
                    }
                }
                return parsed;
            }
            else
            {
                // Any other value, null included, gives an empty array, and MergeColumns then
                // leaves the fixed columns unchanged.
                return new ColumnInfo[0];
            }
        }

        /// <summary>
        /// Appends one descriptor per reference after the fixed columns, keeping the fixed ones at
        /// their original indexes.
        /// </summary>
        protected internal ConnectionSettings5[] MergeColumns(ConnectionSettings5[] baseColumns, ColumnInfo[] references)
        {
            bool noReferences = (references == null || references.Length == 0);
            // The base array itself is returned, not a copy, so changing the result would also
            // change Columns.
            if (noReferences)
                return baseColumns;

            int count = baseColumns.Length;
            // For example, 2 fixed columns and 3 references give a 5-slot array, with the
            // references at indexes 2, 3 and 4.
            ConnectionSettings5[] merged = new ConnectionSettings5[count + references.Length];
            Clock.CopyArray(baseColumns, 0, merged, 0, count);

            for (int i = 0; i < references.Length; i++)
            {
                // Each reference descriptor is told its final position, which is what
                // FillRowValues later writes to.
                merged[count + i] = references[i].ToDescriptor(count + i, TableName);
            }
            return merged;
        }

        /// <summary>
        /// Writes the value of each reference column into a row whose fixed slots have already been
        /// set.
        /// </summary>
        protected internal void FillRowValues(ColumnInfo[] references, TypeMappingList row, IValueResolver source)
        {
            // A null or empty reference list leaves the row untouched.
            if (!(references == null || references.Length <= 0))
            {
                // The offset is Columns.Length, which matches MergeColumns' count only when
                // this.Columns was the base array there. Otherwise values land in the wrong slots.
                int count = Columns.Length;

                for (int i = 0; i < references.Length; i++)
                {
                    ColumnInfo reference = references[i];
                    string name = reference.GetTableName();
                    int index = count + i;
                    // With a source, the value is looked up by the reference's GetTableName text
                    // and converted using its GetAlias text as the type. Without one, that name
                    // text itself is stored.
                    if (source != null)
                    {
                        string type = reference.GetAlias();
                        row.SetValue(index, StringUtil.ConvertValue(source.ResolveName(name), type));
                    }
                    else
                    {
                        row.SetValue(index, name);
                    }
                }
            }
        }

        /// <summary>
        /// Same descriptor as CreateSizedColumn, plus a properties list that marks the column as a
        /// pseudo-column.
        /// </summary>
        protected internal ConnectionSettings5 CreatePseudoColumn(int index, string columnName, int size)
        {
            // Properties are stored as a flat list alternating key and value, so the pair takes
            // two entries.
            RecordList2<string> properties = new RecordList2<string>(2);
            properties.Add("IsPseudoColumn");
            properties.Add("true");

            // Argument layout: index, two fixed literal strings, the table name twice, the column
            // name twice, the DbType, then size twice. Each name is passed through
            // StringUtil.QuoteIdentifier when QuoteIdentifiers is set.
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, properties);

            return column;
        }

        /// <summary>
        /// String column of the given size with no extra properties.
        /// </summary>
        protected internal ConnectionSettings5 CreateSizedColumn(int index, string columnName, int size)
        {
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.String, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);

            return column;
        }

        /// <summary>
        /// Despite the name, this builds a DbType.Int32 column with 4 and 10 in the two size slots.
        /// </summary>
        protected internal ConnectionSettings5 CreateDateColumn(int index, string columnName)
        {
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.Int32, 0, 4, 10, 0, false, false, false, true, true, false, false, null, null, null);

            return column;
        }

        /// <summary>
        /// Builds a DbType.Int16 column with 2 and 5 in the size slots.
        /// </summary>
        protected internal ConnectionSettings5 CreateTimeColumn(int index, string columnName)
        {
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.Int16, 0, 2, 5, 0, false, false, false, true, true, false, false, null, null, null);

            return column;
        }

        /// <summary>
        /// Builds a DbType.Int64 column with 8 and 19 in the size slots.
        /// </summary>
        protected internal ConnectionSettings5 CreateStringColumn(int index, string columnName)
        {
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.Int64, 0, 8, 19, 0, false, false, false, true, true, false, false, null, null, null);

            return column;
        }

        /// <summary>
        /// Delegates to CreateDecimalColumn with the pseudo-column flag off, so it yields a Boolean
        /// column with no properties. TableListing uses it for IsUpdateable.
        /// </summary>
        protected internal ConnectionSettings5 CreatePlainColumn(int index, string columnName)
        {
            ConnectionSettings5 column = this.CreateDecimalColumn(index, columnName, false);
            return column;
        }

        /// <summary>
        /// Creates a column descriptor for a Boolean value field.
        /// </summary>
        protected internal ConnectionSettings5 CreateDecimalColumn(int index, string columnName, bool isPseudoColumn)
        {
            // Stays null unless the flag is set, so plain columns carry no properties list at all.
            RecordList2<string> properties = null;

            if (isPseudoColumn)
            {
                properties = new RecordList2<string>();
                properties.Add("IsPseudoColumn");
                properties.Add("true");
            }

            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.Boolean, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, properties);

            return column;
        }

        /// <summary>
        /// Builds a DbType.DateTime column with 8 and 0 in the size slots and 7 in the slot after
        /// them.
        /// </summary>
        protected internal ConnectionSettings5 CreateFloatColumn(int index, string columnName)
        {
            ConnectionSettings5 column = new ExtendedSettings(index, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("EvdeFen") : "EvdeFen", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier("AmazonS3") : "AmazonS3", Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName,
                Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(TableName) : TableName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName, Options.QuoteIdentifiers ? StringUtil.QuoteIdentifier(columnName) : columnName,
                (int)DbType.DateTime, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);

            return column;
        }

        /// <summary>
        /// Maps each column's lower-cased GetPassword text to its array index, so rows can find
        /// values by name. Every column must return non-null text here, or ToLower throws.
        /// </summary>
        protected internal CookieJar BuildColumnMap(ConnectionSettings5[] columns)
        {
            CookieJar map = new CookieJar();
            int i = 0;
            while (i < columns.Length)
            {
                map.Put(columns[i].GetPassword().ToLower(), i);
                i++;
            }
            return map;
        }

        /// <summary>
        /// Looks up a LIKE value for the column and records whether it contains wildcards; if there
        /// is no LIKE value, it falls back to a LIKE or equality value.
        /// </summary>
        protected internal SystemTableBase.LookupResult ResolveNamePattern(SelectStatement statement, string columnName, TypedValueList parameters)
        {
            SystemTableBase.LookupResult result = new SystemTableBase.LookupResult();
            result.Pattern = ResolveName(statement, columnName, parameters, true);
            SqlBuilder builder = new SqlBuilder();
            if (result.Pattern != null)
            {
                // The pattern is parsed with LikeSpecialChars and '\\' as escape. If
                // ContainsWildcards reports true, Escaped stays null; otherwise it takes the text
                // that call wrote into builder.
                result.Escaped = StringUtil.ContainsWildcards(StringUtil.ParsePattern(result.Pattern, LikeSpecialChars, '\\'), builder) ? null : builder.ToString();
            }
            else
            {
                // No LIKE value was found, so Pattern stays null and Escaped takes whatever LIKE
                // or equality value exists, possibly null.
                result.Escaped = this.GetSearchPattern(statement, columnName, parameters);
            }
            return result;
        }

        /// <summary>
        /// Returns the first LIKE or equality value for the column, or null.
        /// </summary>
        protected internal string GetSearchPattern(SelectStatement statement, string columnName, TypedValueList parameters)
        {
            string value = ResolveName(statement, columnName, parameters, false);
            return value;
        }

        /// <summary>
        /// Finds the filter value for a column, trying the select-list name and then its alias.
        /// </summary>
        protected internal string ResolveName(SelectStatement statement, string columnName, TypedValueList parameters, bool likeOnly)
        {
            string name, alias;
            // Only pure AND chains are used. For example, WHERE A = 1 OR TableName = 'x' returns
            // null, so the caller does not narrow its metadata call.
            if (!AllOperatorsAre(statement.GetWhere(), CompareOperator.And))
            {
                return null;
            }
            else
            {
                name = columnName;
                alias = columnName;
                // The column may be known in the WHERE clause by its real name or by its alias.
                // The first select item matching either one, ignoring case, supplies both; if none
                // matches, both stay equal to columnName.
                foreach (SqlNode item in statement.GetSelectItems())
                {
                    if (StringSlicer.EqualsIgnoreCase(columnName, item.GetAlias()) || StringSlicer.EqualsIgnoreCase(columnName, item.GetName()))
                    {
                        name = item.GetName();
                        alias = item.GetAlias();
                        break;
                    }
                }

                string value = GetConditionValue(statement, name, parameters, likeOnly);

                // The alias is tried only when the name gave nothing and the two actually differ,
                // which avoids a second identical search.
                if (value == null && !StringSlicer.EqualsIgnoreCase(name, alias))
                {
                    return GetConditionValue(statement, alias, parameters, likeOnly);
                }
                else
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// Converts each expression FlattenConditions returns for the column into text, resolving
        /// parameter markers by name. Null means that call found no conditions.
        /// </summary>
        protected internal string[] ResolveParameters(SelectStatement statement, string columnName, TypedValueList parameters)
        {
            Expression[] conditions = ConnectionHelper.FlattenConditions(statement.GetWhere(), columnName);
            if (conditions != null && conditions.Length > 0)
            {
                string[] values = new string[conditions.Length];
                for (int i = 0; i < conditions.Length; i++)
                {
                    if (NameRules.IsParameter(conditions[i]))
                    {
                        string parameterName = ((ValueExpression)conditions[i]).GetName();
                        TypedValue parameter = ConnectionHelper.FindParameterForColumn(parameters, parameterName);
                        if (parameter == null)
                        {
                            // A missing parameter aborts with error code 400 instead of leaving a
                            // gap in the array.
                            throw ErrorFactory.Create(400, ErrorFactory5.Format("Parameter {0} was not found in the parameter collection.", new object[] { parameterName }));
                        }
                        values[i] = parameter.ToText();
                    }
                    else
                    {
                        SqlValue value = conditions[i].GetValue();
                        // A SQL NULL literal becomes a null entry, which keeps the array length
                        // equal to the condition count.
                        if (value.GetKind() == LiteralKind.Null)
                        {
                            values[i] = null;
                        }
                        else
                        {
                            values[i] = value.FormatOrDefault(null);
                        }
                    }
                }
                return values;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the filter values for a column in one of two shapes: the first matching
        /// comparison inside an AND chain, or every comparison in an OR chain that tests only this
        /// column.
        /// </summary>
        protected internal string[] ResolveRestrictions(SelectStatement statement, string columnName, TypedValueList parameters)
        {
            RecordList2<Expression> conditions = null;
            // ReferencesColumn descends only through AND nodes, so a column that appears only
            // under an OR does not take this branch.
            if (ReferencesColumn(statement.GetWhere(), columnName))
            {
                conditions = CollectAndConditions(statement.GetWhere(), columnName);
            }
            else
            {
                // For example, TableName = 'a' OR TableName IN ('b','c') yields three values,
                // while adding OR SchemaName = 'x' makes CollectOrConditions return null.
                if (AllOperatorsAre(statement.GetWhere(), CompareOperator.Or))
                {
                    conditions = CollectOrConditions(statement.GetWhere(), columnName);
                }
            }

            // Null means no restriction. CrossRestrictions turns that into a single null slot,
            // which asks for all values.
            if (conditions == null || conditions.Length() == 0)
                return null;

            string[] values = new string[conditions.Length()];

            for (int i = 0; i < conditions.Length(); i++)
            {
                if (NameRules.IsParameter(conditions.GetAt(i)))
                {
                    string parameterName = ((ValueExpression)conditions.GetAt(i)).GetName();
                    TypedValue parameter = ConnectionHelper.FindParameterForColumn(parameters, parameterName);
                    if (parameter == null)
                    {
                        throw ErrorFactory.Create(400, ErrorFactory5.Format("Parameter {0} was not found in the parameter collection.", new object[] { parameterName }));
                    }
                    values[i] = parameter.ToText();
                }
                else
                {
                    SqlValue value = conditions.GetAt(i).GetValue();
                    if (value.GetKind() == LiteralKind.Null)
                    {
                        values[i] = null;
                    }
                    else
                    {
                        values[i] = value.FormatOrDefault(null);
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Builds every catalog × schema × table triple, catalog-major. For example, 2 catalogs, no
        /// schemas and 3 tables give 6 triples, each with a null schema.
        /// </summary>
        protected internal RecordList2<string[]> CrossRestrictions(string[] catalogs, string[] schemas, string[] tables)
        {
            if (catalogs == null || catalogs.Length == 0)
                catalogs = new string[1];
            if (schemas == null || schemas.Length == 0)
                schemas = new string[1];
            if (tables == null || tables.Length == 0)
                tables = new string[1];

            RecordList2<string[]> combinations = new RecordList2<string[]>();
            for (int i = 0; i < catalogs.Length; i++)
            {
                for (int j = 0; j < schemas.Length; j++)
                {
                    for (int k = 0; k < tables.Length; k++)
                    {
                        combinations.Add(new string[3] { catalogs[i], schemas[j], tables[k] });
                    }
                }
            }
            return combinations;
        }

        /// <summary>
        /// Returns true when the caller should rethrow. False means the error was logged and the
        /// caller goes on with what it has.
        /// </summary>
        protected internal bool HandleMetadataException(IStatementBuilder builder, Exception exception)
        {
            // ScriptEngineException always propagates, whatever the settings say.
            if (exception is ScriptEngineException)
            {
                return true;
            }

            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).GetConnection();
            // The setting defaults to false, so by default metadata errors are logged rather than
            // thrown.
            if (connection.GetBoolValue("ReportMetadataExceptions", false))
            {
                return true;
            }
            else
            {
                // Logged at level 1 to the SQL transcript log. Returning false lets CreateRows
                // produce an empty or partial table.
                connection.WriteLog(1, LogEntry.SqlTranscriptLog, ExceptionFormatter.Format(exception), new object[0]);
                return false;
            }
        }

        /// <summary>
        /// Fixed lookup from one set of integer type codes to another. Codes 16 and 13, and any
        /// unlisted code, give 12. For example, 11 gives 4 and 99 gives 12.
        /// </summary>
        protected internal int MapToSqlType(int typeCode)
        {
            int sqlType;
            switch (typeCode)
            {
                case 16:
                    sqlType = 12;
                    break;
                case 3:
                    sqlType = -7;
                    break;
                case 14:
                    sqlType = -6;
                    break;
                case 10:
                    sqlType = 5;
                    break;
                case 11:
                    sqlType = 4;
                    break;
                case 12:
                    sqlType = -5;
                    break;
                case 15:
                    sqlType = 7;
                    break;
                case 8:
                    sqlType = 8;
                    break;
                case 21:
                    sqlType = 2;
                    break;
                case 7:
                    sqlType = 3;
                    break;
                case 1:
                    sqlType = -3;
                    break;
                case 17:
                    sqlType = 92;
                    break;
                case 5:
                    sqlType = 91;
                    break;
                case 6:
                    sqlType = 93;
                    break;
                case 9:
                    sqlType = -11;
                    break;
                case 13:
                    sqlType = 12;
                    break;
                default:
                    sqlType = 12;
                    break;
            }

            return sqlType;
        }

        /// <summary>
        /// Inputs 0–2 keep their value, 4 maps to 3, 5 to 4, and both 3 and 6 map to 5. Any other
        /// input gives 0, which cannot be told apart from an input of 0.
        /// </summary>
        protected internal int MapRestrictionIndex(int restriction)
        {
            int index;
            switch (restriction)
            {
                case 0:
                    index = 0;
                    break;
                case 1:
                    index = 1;
                    break;
                case 2:
                    index = 2;
                    break;
                case 4:
                    index = 3;
                    break;
                case 5:
                    index = 4;
                    break;
                case 3:
                case 6:
                    index = 5;
                    break;
                default:
                    index = 0;
                    break;
            }
            return index;
        }

        /// <summary>
        /// Finds the first matching condition on the column and returns its value as text,
        /// resolving parameters.
        /// </summary>
        private string GetConditionValue(SelectStatement statement, string columnName, TypedValueList parameters, bool likeOnly)
        {
            Predicate where = statement.GetWhere();
            string name = columnName;

            ComparisonKind[] kinds;
            // With likeOnly, only LIKE conditions count; otherwise LIKE or equality. Which one
            // wins when both appear is decided by FindFirstMatch.
            if (!likeOnly)
                kinds = new ComparisonKind[] { ComparisonKind.Like, ComparisonKind.Equal };
            else
                kinds = new ComparisonKind[] { ComparisonKind.Like };

            Expression condition = ConnectionHelper.FindFirstMatch(where, name, kinds);

            if (condition == null)
                return null;

            // A parameter marker is replaced by the text of the parameter with that name, and a
            // missing parameter throws error 400.
            if (NameRules.IsParameter(condition))
            {
                string parameterName = ((ValueExpression)condition).GetName();
                TypedValue parameter = ConnectionHelper.FindParameterForColumn(parameters, parameterName);
                if (parameter == null)
                {
                    throw ErrorFactory.Create(400, ErrorFactory5.Format("Parameter {0} was not found in the parameter collection.", new object[] { parameterName }));
                }
                return parameter.ToText();
            }
            else
            {
                SqlValue value = condition.GetValue();
                if (value.GetKind() == LiteralKind.Null)
                {
                    return null;
                }
                return value.FormatOrDefault(null);
            }
        }

        /// <summary>
        /// Breadth-first walk from the WHERE root that stops at the first comparison whose left
        /// side is this column and whose kind is IN, equality or LIKE. Other comparison kinds are
        /// skipped, and null means none was found. For example, A &gt; 1 AND TableName IN ('x','y')
        /// yields x and y.
        /// </summary>
        private RecordList2<Expression> CollectAndConditions(Predicate where, string columnName)
        {
            ResultList<Expression> queue = new ResultList<Expression>();
            queue.Add(where);

            RecordList2<Expression> values = new RecordList2<Expression>();

            while (queue.GetCount() > 0)
            {
                Expression item = queue.TakeAt(0);

                if (item is ComparePredicate)
                {
                    ComparePredicate comparison = (ComparePredicate)item;
                    // Only the left side is checked, so a condition written as 'x' = TableName is
                    // not collected even though ReferencesColumn accepts it.
                    if (comparison.GetLeft() is ColumnExpression && StringUtil.EqualsIgnoreCase(columnName, ((ColumnExpression)comparison.GetLeft()).GetColumnName()))
                    {
                        if (comparison.GetKind() == ComparisonKind.In)
                        {
                            // The right side of an IN is cast to ExpressionGroup, and each of its
                            // items becomes one value.
                            Expression[] items = ((ExpressionGroup)comparison.GetRight()).GetItems();
                            int i = 0;
                            while (i < items.Length)
                            {
                                values.Add(items[i]);
                                i++;
                            }
                            return values;
                        }
                        else if (comparison.GetKind() == ComparisonKind.Equal || comparison.GetKind() == ComparisonKind.Like)
                        {
                            values.Add(comparison.GetRight());
                            return values;
                        }
                    }
                }
                else if (item is BinaryPredicate)
                {
                    BinaryPredicate binary = (BinaryPredicate)item;
                    // Children are queued left then right, so at each depth the earlier conjunct
                    // is found first.
                    queue.Add(binary.GetLeft());
                    queue.Add(binary.GetRight());
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every comparison value in the tree, but only when each leaf is an IN, equality
        /// or LIKE test on this column; any other leaf returns null, so a partial restriction is
        /// never produced.
        /// </summary>
        private RecordList2<Expression> CollectOrConditions(Predicate where, string columnName)
        {
            ResultList<Expression> queue = new ResultList<Expression>();
            queue.Add(where);

            RecordList2<Expression> values = new RecordList2<Expression>();

            while (queue.GetCount() > 0)
            {
                Expression item = queue.TakeAt(0);
                if (item is ComparePredicate)
                {
                    ComparePredicate comparison = (ComparePredicate)item;
                    if (comparison.GetLeft() is ColumnExpression && StringUtil.EqualsIgnoreCase(columnName, ((ColumnExpression)comparison.GetLeft()).GetColumnName()))
                    {
                        if (comparison.GetKind() == ComparisonKind.In)
                        {
                            Expression[] items = ((ExpressionGroup)comparison.GetRight()).GetItems();
                            int i = 0;
                            while (i < items.Length)
                            {
                                values.Add(items[i]);
                                i++;
                            }
                        }
                        else if (comparison.GetKind() == ComparisonKind.Equal || comparison.GetKind() == ComparisonKind.Like)
                        {
                            values.Add(comparison.GetRight());
                        }
                        else
                        {
                            // We don't allow anything else
                            return null;
                        }
                    }
                    else
                    {
                        // A comparison on another column means the OR cannot be read as a list of
                        // values for this one.
                        return null;
                    }
                }
                else if (item is BinaryPredicate)
                {
                    BinaryPredicate binary = (BinaryPredicate)item;
                    queue.Add(binary.GetLeft());
                    queue.Add(binary.GetRight());
                }
                else
                    // We don't allow anything else
                    return null;
            }

            return values;
        }

        /// <summary>
        /// Breadth-first check that every binary node uses the expected operator. Leaves are not
        /// checked, so a WHERE with no binary nodes passes. For example, A AND (B OR C) fails for
        /// And.
        /// </summary>
        private bool AllOperatorsAre(Predicate where, CompareOperator expected)
        {
            ResultList<Expression> queue = new ResultList<Expression>();
            queue.Add(where);

            while (queue.GetCount() > 0)
            {
                Expression item = queue.TakeAt(0);
                if (item is BinaryPredicate)
                {
                    BinaryPredicate binary = (BinaryPredicate)item;
                    if (binary.GetOperator() != expected)
                    {
                        return false;
                    }
                    queue.Add(binary.GetLeft());
                    queue.Add(binary.GetRight());
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true if the criteria expression refers to a specified column.
        /// This function searches the given criteria expression and its
        /// descendants.
        /// </summary>
        private bool ReferencesColumn(Expression criteria, string columnName)
        {
            bool found = false;
            if (criteria is BinaryPredicate)
            {
                BinaryPredicate binary = (BinaryPredicate)criteria;

                // A non-AND node ends the search in that branch only. In A AND (B OR C), A is
                // still checked, but B and C are never inspected.
                if (binary.GetOperator() != CompareOperator.And)
                {
                    return false;
                }

                found = ReferencesColumn(binary.GetLeft(), columnName);

                if (!found)
                {
                    found = ReferencesColumn(binary.GetRight(), columnName);
                }
            }
            else if (criteria is ComparePredicate)
            {
                ComparePredicate comparison = (ComparePredicate)criteria;

                // Here the column may be on either side of the comparison.
                if (comparison.GetLeft() is ColumnExpression && StringUtil.EqualsIgnoreCase(columnName, ((ColumnExpression)comparison.GetLeft()).GetColumnName()))
                {
                    found = true;
                }
                else if (comparison.GetRight() is ColumnExpression && StringUtil.EqualsIgnoreCase(columnName, ((ColumnExpression)comparison.GetRight()).GetColumnName()))
                {
                    found = true;
                }
                else
                {
                    found = false;
                }
            }
            return found;
        }

        /// <summary>
        /// Characters ParsePattern treats as LIKE metacharacters. The backslash is also passed as
        /// the escape character.
        /// </summary>
        private static char[] LikeSpecialChars = new char[] { '%', '_', '^', '[', ']', '\\' };

        /// <summary>
        /// Pattern holds a LIKE value found under a pure AND WHERE. Escaped holds plain text when
        /// that pattern has no wildcards, or the fallback LIKE or equality value when no pattern
        /// was found.
        /// </summary>
        public sealed class LookupResult
        {
            public string Pattern;
            public string Escaped;
        }
    }

    /// <summary>
    /// Catalog list: one fixed name column, plus extra columns from the CustomCatalogColumns
    /// setting.
    /// </summary>
    internal sealed class CatalogTable : SystemTableBase
    {
        public CatalogTable() : base("sys_catalogs") { }

        public override void InitializeColumns()
        {
            // The array size must cover every index constant of this class.
            Columns = new ConnectionSettings5[1];
            Columns[CatalogNameIndex] = CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);

            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            return ConnectionOption.CustomCatalogColumns;
        }

        /// <summary>
        /// Fetches every catalog without filtering by the statement and builds one row per catalog.
        /// </summary>
        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters)
        {
            ProviderEntry[] catalogs = null;

            try
            {
                catalogs = ((ConnectionContext)((ConnectionWrapper2)builder).GetConnection()).GetColumnDescriptors();
            }
            catch (Exception ex)
            {
                // When the error is swallowed, catalogs stays null and an empty list is returned.
                if (HandleMetadataException(builder, ex))
                {
                    throw;
                }
            }

            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();

            if (catalogs != null)
            {
                // References are loaded once per call and reused for every row, so their offsets
                // stay aligned with columnMap.
                ColumnInfo[] references = this.LoadReferences(builder);
                ConnectionSettings5[] columns = this.MergeColumns(this.Columns, references);
                CookieJar columnMap = this.BuildColumnMap(columns);
                foreach (ProviderEntry catalog in catalogs)
                {
                    // SetCount sizes the list before any value is set by index; unset slots are
                    // left as SetCount leaves them.
                    TypeMappingList values = new TypeMappingList(columns.Length);
                    values.SetCount(columns.Length);
                    values.SetValue(CatalogNameIndex, catalog.GetName());
                    // The catalog entry serves as the IValueResolver for the extra columns.
                    this.FillRowValues(references, values, catalog);
                    // Every row shares the one columnMap built above.
                    AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Index of the catalog name in Columns and in every row.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
    }

    /// <summary>
    /// Schema list: catalog and schema name columns, plus extra columns from the
    /// CustomSchemaColumns setting.
    /// </summary>
    internal sealed class SchemaTable : SystemTableBase
    {
        public SchemaTable() : base("sys_schemas") { }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[2];
            Columns[CatalogNameIndex] = CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
            Columns[SchemaNameIndex] = CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);

            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            return ConnectionOption.CustomSchemaColumns;
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters)
        {
            FieldGroup[] schemas = null;

            try
            {
                // The catalog filter is used only when the WHERE is a pure AND chain with a LIKE
                // or equality on CatalogName; otherwise null is passed.
                string catalogName = this.GetSearchPattern(statement, "CatalogName", parameters);
                schemas = ((ConnectionContext)((ConnectionWrapper2)builder).GetConnection()).GetTableColumns(catalogName);
            }
            catch (Exception ex)
            {
                if (HandleMetadataException(builder, ex))
                {
                    throw;
                }
            }

            RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();

            if (schemas != null)
            {
                ColumnInfo[] references = this.LoadReferences(builder);
                ConnectionSettings5[] columns = this.MergeColumns(this.Columns, references);
                CookieJar columnMap = this.BuildColumnMap(columns);
                foreach (FieldGroup schema in schemas)
                {
                    TypeMappingList values = new TypeMappingList(columns.Length);
                    values.SetCount(columns.Length);
                    // The schema entry's GetName fills CatalogName and its GetAlias fills
                    // SchemaName.
                    values.SetValue(CatalogNameIndex, schema.GetName());
                    values.SetValue(SchemaNameIndex, schema.GetAlias());
                    this.FillRowValues(references, values, schema);
                    AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>
        /// Positions of the two fixed columns, matching the order in InitializeColumns.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
    }

    /// <summary>
    /// Table list: six fixed columns, plus extra columns from the CustomTableColumns setting. One
    /// metadata call is made per catalog, schema and table combination taken from the WHERE clause.
    /// </summary>
    internal sealed class TableListing : SystemTableBase
    {
        public TableListing() : base("sys_tables") { }

        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[6];
            Columns[CatalogNameIndex] = CreateSizedColumn(CatalogNameIndex, "CatalogName", 255);
            Columns[SchemaNameIndex] = CreateSizedColumn(SchemaNameIndex, "SchemaName", 255);
            Columns[TableNameIndex] = CreateSizedColumn(TableNameIndex, "TableName", 512);
            Columns[TableTypeIndex] = CreateSizedColumn(TableTypeIndex, "TableType", 512);
            Columns[DescriptionIndex] = CreateSizedColumn(DescriptionIndex, "Description", 512);
            // IsUpdateable is a Boolean column whose values are written as the strings "true" or
            // "false".
            Columns[UpdatableIndex] = CreatePlainColumn(UpdatableIndex, "IsUpdateable");

            base.InitializeColumns();
        }

        protected internal override ConnectionOption? GetProviderType()
        {
            return ConnectionOption.CustomTableColumns;
        }

        public override RecordList2<AttributeCollection2> CreateRows(IStatementBuilder builder, SelectStatement statement, TypedValueList parameters)
        {
            ConnectionContext connection = (ConnectionContext)((ConnectionWrapper2)builder).GetConnection();
            // When this check is true, each restriction is reduced to one value, possibly null.
            // Otherwise value lists from ResolveRestrictions are used, and these may be null.
            bool singleValue = ConnectionHelper.HasColumnNamed(connection, "Tables");

            string[] catalogs;
            if (!singleValue)
            {
                catalogs = this.ResolveRestrictions(statement, "CatalogName", parameters);
            }
            else
            {
                catalogs = new string[1] { this.GetSearchPattern(statement, "CatalogName", parameters) };
            }

            string[] schemas;
            if (!singleValue)
            {
                schemas = this.ResolveRestrictions(statement, "SchemaName", parameters);
            }
            else
            {
                schemas = new string[1] { this.GetSearchPattern(statement, "SchemaName", parameters) };
            }

            string[] tables;
            if (!singleValue)
            {
                tables = this.ResolveRestrictions(statement, "TableName", parameters);
            }
            else
            {
                tables = new string[1] { this.GetSearchPattern(statement, "TableName", parameters) };
            }

            // Table types come from FlattenConditions rather than the AND/OR shapes, and the whole
            // array is passed to each call instead of being crossed with the other restrictions.
            string[] tableTypes = this.ResolveParameters(statement, "TableType", parameters);

            TableQueryOptions options = new TableQueryOptions();
            // IncludeViews comes from the connection with a default of true, while
            // IncludeDescriptions is read from the shared OperationRegistry.FormatOptions rather
            // than the connection.
            options.IncludeViews = connection.GetBoolSetting(ConnectionOption.IncludeViews, true);
            options.IncludeSystemTables = false;
            options.IncludeTables = true;
            options.LoadMetadata = true;
            options.IncludeDescriptions = OperationRegistry.FormatOptions.GetBoolSetting(ConnectionOption.IncludeDescriptions, true);

            TableCatalog catalog = new TableCatalog();
            // A table with no restrictions still gets one combination of three nulls.
            RecordList2<string[]> combinations = CrossRestrictions(catalogs, schemas, tables);

            for (int i = 0; i < combinations.Length(); i++)
            {
                string[] restriction = combinations.GetAt(i);

                // Each combination has its own try, so a swallowed failure skips only that
                // combination, and results gathered so far are kept.
                try
                {
                    catalog.AddRange(connection.GetTableRows(restriction[0], restriction[1], restriction[2], tableTypes, options));
                }
                catch (Exception ex)
                {
                    if (HandleMetadataException(builder, ex))
                    {
                        throw;
                    }
                }
            }

            // If no combination returned a table, the result is empty.
            if (catalog.Count() != 0)
            {
                RecordList2<AttributeCollection2> rows = new RecordList2<AttributeCollection2>();
                ColumnInfo[] references = this.LoadReferences(builder);
                ConnectionSettings5[] columns = this.MergeColumns(this.Columns, references);
                CookieJar columnMap = this.BuildColumnMap(columns);
                for (int i = 0; i < catalog.Count(); i++)
                {
                    ColumnKey table = catalog.GetAt(i);
                    TypeMappingList values = new TypeMappingList(columns.Length);
                    values.SetCount(columns.Length);
                    values.SetValue(CatalogNameIndex, table.GetCatalog());
                    values.SetValue(SchemaNameIndex, table.GetSchema());
                    values.SetValue(TableNameIndex, table.GetTable());
                    values.SetValue(TableTypeIndex, table.GetColumn());
                    values.SetValue(DescriptionIndex, table.GetCollation());
                    // The type already read from GetColumn is passed in, so IsUpdatable can
                    // default views to not updatable.
                    values.SetValue(UpdatableIndex, IsUpdatable(table, table.GetColumn()));

                    this.FillRowValues(references, values, table);
                    AttributeCollection2 row = new SchemaRowWrapper(new RowSource("", new RowDefinition(false, columnMap, values, null)), true);
                    rows.Add(row);
                }
                return rows;
            }
            else
            {
                // No records returned...
                return new RecordList2<AttributeCollection2>();
            }
        }

        /// <summary>
        /// Returns "true" or "false" for the IsUpdateable column.
        /// </summary>
        private static string IsUpdatable(ColumnKey table, string tableType)
        {
            // An empty type falls back to the same GetColumn value.
            if (StringUtil.IsNullOrEmpty(tableType))
            {
                tableType = table.GetColumn();
            }

            bool updatable;
            // Any type other than "VIEW", compared ignoring case, starts as updatable. For
            // example, "view" starts as false.
            if (!StringUtil.EqualsIgnoreCase("VIEW", tableType))
            {
                updatable = true;
            }
            else
            {
                updatable = false;
            }

            // The entry's own IsUpdateable text is converted by StringUtil.ToBoolean, with the
            // computed default passed as its second argument, and the result is rendered as a
            // lowercase string.
            return StringUtil.ToBoolean(table.ResolveName("IsUpdateable"), updatable) ? "true" : "false";
        }

        /// <summary>
        /// These indexes match the order in InitializeColumns and must stay below its array size of
        /// 6, because reference columns start at 6.
        /// </summary>
        public static readonly int CatalogNameIndex = 0;
        public static readonly int SchemaNameIndex = 1;
        public static readonly int TableNameIndex = 2;
        public static readonly int TableTypeIndex = 3;
        public static readonly int DescriptionIndex = 4;
        public static readonly int UpdatableIndex = 5;
    }
}
