/*
 * Turns filter trees built from comparisons, IN, LIKE, IS, AND and OR into query documents that
 * use MongoDB operators, written element by element through a BsonDocumentWriter. The abstract
 * base class holds the data source, settings and converters from construction, plus the
 * per-request schema, fields and options that Initialize stores. WriteExpression recurses through
 * logical nodes down to WriteFieldExpression, which picks a type code for the column from its
 * metadata or a schema lookup and passes the field path, operator and operand to
 * FilterWriter.WriteComparison. The static nested FilterWriter also writes projections, size
 * counts and group accumulators, and turns LIKE patterns into anchored regexes; SelectedField
 * pairs a projected name with its type code. Every BeginElement is matched by an EndElement in
 * reverse order, so nesting stays balanced.
 */
using System;
using System.Text;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DataProvider
{
    /// <summary>
    /// Defines the <see cref="QueryTranslatorBase" />
    /// </summary>
    internal abstract class QueryTranslatorBase
    {
        /// <summary>
        /// Defines the Schema
        /// </summary>
        protected internal TableRef Schema;

        /// <summary>
        /// Defines the Database
        /// </summary>
        protected internal readonly IDataSource Database = null;

        /// <summary>
        /// Defines the Request
        /// </summary>
        protected internal CacheScope Request = null;

        /// <summary>
        /// Defines the Options
        /// </summary>
        protected internal JoinBase Options;

        /// <summary>
        /// Defines the Config
        /// </summary>
        protected internal readonly ConnectionSettings Config = null;

        /// <summary>
        /// Defines the Encoder
        /// </summary>
        protected internal readonly ValueConverter Encoder = null;

        /// <summary>
        /// Defines the Decoder
        /// </summary>
        protected internal readonly ValueConverter Decoder = null;

        /// <summary>
        /// Defines the Fields
        /// </summary>
        protected internal Collection<ColumnDefinition> Fields = new Collection<ColumnDefinition>();

        /// <summary>
        /// Defines the Depth
        /// </summary>
        protected internal int Depth = -1;

        /// <summary>
        /// Defines the LastIndex
        /// </summary>
        protected internal int LastIndex = -1;

        /// <summary>
        /// Defines the IsComplete
        /// </summary>
        protected internal bool IsComplete = false;

        /// <summary>
        /// The QueryTranslatorBase
        /// </summary>
        /// <param name="dataSource">The dataSource<see cref="IDataSource"/></param>
        /// <param name="settings">The settings<see cref="ConnectionSettings"/></param>
        protected internal QueryTranslatorBase(IDataSource dataSource, ConnectionSettings settings)
        {
            // Database and Config are readonly, so they can only be set here. ComputeBsonType
            // copes with a null Database by skipping its schema lookup and keeping the caller's
            // default type.
            this.Database = dataSource;
            this.Config = settings;

            // A MongoConnection supplies separate column-side and server-side converters. Any
            // other data source uses the single ValueConverter.avf for both Encoder and Decoder.
            if (dataSource is MongoConnection)
            {
                this.Encoder = ((MongoConnection)dataSource).GetColumnCulture();
                this.Decoder = ((MongoConnection)dataSource).GetServerCulture();
            }
            else
            {
                this.Encoder = ValueConverter.avf;
                this.Decoder = ValueConverter.avf;
            }
        }

        /// <summary>
        /// The Initialize
        /// </summary>
        /// <param name="request">The request<see cref="CacheScope"/></param>
        protected internal virtual void Initialize(CacheScope request)
        {
            // Initialize must run before WriteFieldExpression, because Schema stays null until
            // SetSchema runs and WriteFieldExpression falls back to Schema whenever a column's
            // iJ() is null. Fields replaces the empty collection created with the instance. An
            // override should call this base version so that all three values are stored.
            this.Request = request;
            this.SetSchema(request.ic());
            this.SetFields(request.it());
            this.SetOptions(request.iP());
        }

        /// <summary>
        /// The WriteReadPreference
        /// </summary>
        /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
        /// <param name="mode">The mode<see cref="string"/></param>
        protected internal static void WriteReadPreference(BsonDocumentWriter writer, string mode)
        {
            // Writes {"$readPreference": {"mode": mode}}: an outer element of code 3 wrapping a
            // code 2 element that holds the mode text. It is static and uses no instance state.
            writer.BeginElement("$readPreference", 3);
            writer.BeginElement("mode", 2);
            writer.SetValue(mode);
            writer.EndElement();
            writer.EndElement();
        }

        /// <summary>
        /// Defines the DocumentPrefix
        /// </summary>
        protected internal static byte[] DocumentPrefix = { 5, 0, 0, 0, 0 };

        /// <summary>
        /// The GetOpeningBytes
        /// </summary>
        /// <returns>The <see cref="byte[]"/></returns>
        protected internal virtual byte[] GetOpeningBytes()
        {
            // Returns a reference to the one static DocumentPrefix array rather than a new array.
            // GetClosingBytes hands out the same reference unless a subclass overrides one of
            // them.
            byte[] bytes = DocumentPrefix;
            return bytes;
        }

        /// <summary>
        /// The GetClosingBytes
        /// </summary>
        /// <returns>The <see cref="byte[]"/></returns>
        protected internal virtual byte[] GetClosingBytes()
        {
            byte[] bytes = DocumentPrefix;
            return bytes;
        }

        /// <summary>
        /// The WriteFieldExpression
        /// </summary>
        /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
        /// <param name="expression">The expression<see cref="BinaryExpression"/></param>
        protected internal virtual void WriteFieldExpression(BsonDocumentWriter writer, BinaryExpression expression)
        {
            // The left side is cast straight to ColumnDefinition below, so callers must pass a
            // BinaryExpression whose left operand is a column; any other type throws
            // InvalidCastException.
            TableSource left = expression.ih();
            TableSource right = expression.iZ();

            ColumnDefinition column = (ColumnDefinition)left;

            int valueType;

            // valueType is the fallback code that ComputeBsonType starts from when the column has
            // no metadata. It comes from the right operand's value when right.iS() holds, and is
            // fixed at 16 otherwise.
            if (right.iS())
            {
                SqlValue rightValue = right.im();

                valueType = rightValue.GetTypeCode();
            }
            else
            {
                valueType = 16;
            }

            // When the left side is a ColumnExpression2 and QueryClauseFactory returns a clause
            // for it, that clause writes itself and the method returns early, skipping collection,
            // type and path resolution. A null clause falls through to normal column handling.
            if (left is ColumnExpression2)
            {
                ColumnExpression2 function = (ColumnExpression2)left;

                QueryClause clause = QueryClauseFactory.CreateFor(function.A(), function.j());
                
                if (clause != null)
                {
                    clause.AppendTo(writer);
                    return;
                }
            }

            string collection;

            // The column's own iJ() table takes precedence, and Schema from Initialize is the
            // fallback. The collection name and tableName built here are used only by the
            // ComputeBsonType lookup further down.
            if (column.iJ() != null)
            {
                collection = SearchHelpers.ResolveCollectionName(column.iJ(), this.Config);
            }
            else
            {
                collection = SearchHelpers.ResolveCollectionName(this.Schema, this.Config);
            }

            string tableName = column.iJ() != null ? column.iJ().A() : this.Schema.Y();

            int bsonType;

            // Order of preference for the type code: the metadata's "other:datasourcedatatype"
            // entry, then W().N(), both mapped through GetBsonTypeCode; if both are null, W().p()
            // goes through GetSqlTypeCode instead. A column without metadata asks the data source,
            // seeded with valueType.
            if (column.X() != null)
            {
                string dataType = column.X().W().Y("other:datasourcedatatype");

                if (dataType == null)
                {
                    dataType = column.X().W().N();
                }

                if (dataType != null)
                {
                    bsonType = SchemaReader.GetBsonTypeCode(dataType);
                }
                else
                {
                    bsonType = SchemaReader.GetSqlTypeCode(column.X().W().p());
                }
            }
            else
            {
                bsonType = FilterWriter.ComputeBsonType(this.Database, collection, tableName, column.A(), valueType);
            }

            // For the four range operators only, a string operand that NameUtil.TF matches against
            // "[]" forces code 4. WriteComparison then opens the operator element with code 4 and
            // writes no value, so x > '[]' produces {x: {"$gt": <empty code 4 element>}}.
            if (
                (expression.dU() == OperatorKind.Greater) ||
                (expression.dU() == OperatorKind.GreaterOrEqual) ||
                (expression.dU() == OperatorKind.Less) ||
                (expression.dU() == OperatorKind.LessOrEqual)
                )
            {
                SqlValue comparedValue = right.im();

                if (comparedValue.GetValueKind() == ValueKind.String && NameUtil.TF("[]", comparedValue.GetText("")))
                {
                    bsonType = 4;
                }
            }

            // The column's A() is parsed with "," and the first character of PeriodsSeparator,
            // then rebuilt joined by "." to form the field name used in the filter.
            // PeriodsSeparator must be non-empty, or indexing [0] throws IndexOutOfRangeException.
            PathNode path = PathNode.ParseDelimited(
                    column.A(),
                    column.A(),
                    ",",
                    this.Config.PeriodsSeparator[0]
                    );

            // WriteComparison chooses the element shape from the operator, so this method only has
            // to supply the field path, the operand and the type code.
            FilterWriter.WriteComparison(PathNode.BuildValue(path, "."), expression.dU(), right, bsonType, writer);
        }

        /// <summary>
        /// The BuildFieldList
        /// </summary>
        /// <param name="columns">The columns<see cref="Collection{ColumnDefinition}"/></param>
        /// <returns>The <see cref="ItemList{SelectedField}"/></returns>
        protected internal virtual ItemList<SelectedField> BuildFieldList(Collection<ColumnDefinition> columns)
        {
            // Reading [0] throws IndexOutOfRangeException if PeriodsSeparator is empty. The list
            // is built fresh on each call, so it holds no state between calls.
            char separator = this.Config.PeriodsSeparator[0];
            ItemList<SelectedField> fields = new ItemList<SelectedField>();

            for (int index = 0; index < columns.B(); index++)
            {
                ColumnDefinition column = columns.X(index);

                string name = column.A();

                object[] parts = { column.A() };

                // If NameUtil.p throws, parts keeps its one-element array holding the whole column
                // name, so the column still yields a field instead of being dropped.
                try
                {
                    parts = NameUtil.p(name, separator, true);
                }
                catch (System.Exception)
                {
                }

                String fieldName = (string)parts[0];

                // Only the first element of parts becomes the name. FindByName compares with
                // case-sensitive string.Equals, so names that differ only in case get separate
                // entries. The first occurrence wins, list order is preserved, and each new entry
                // keeps the default BsonType of 16.
                if (SelectedField.FindByName(fields, fieldName) == null)
                {
                    SelectedField field = new SelectedField();
                    field.Name = fieldName;
                    fields.Add(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// The SetSchema
        /// </summary>
        /// <param name="schema">The schema<see cref="TableRef"/></param>
        private void SetSchema(TableRef schema)
        {
            this.Schema = schema;
        }

        /// <summary>
        /// The SetFields
        /// </summary>
        /// <param name="fields">The fields<see cref="Collection{ColumnDefinition}"/></param>
        private void SetFields(Collection<ColumnDefinition> fields)
        {
            this.Fields = fields;
        }

        /// <summary>
        /// The SetOptions
        /// </summary>
        /// <param name="options">The options<see cref="JoinBase"/></param>
        private void SetOptions(JoinBase options)
        {
            this.Options = options;
        }

        /// <summary>
        /// The WriteExpression
        /// </summary>
        /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
        /// <param name="expression">The expression<see cref="TableSource"/></param>
        protected internal void WriteExpression(BsonDocumentWriter writer, TableSource expression)
        {
            // BinaryExpression leaves go through the virtual WriteFieldExpression, so subclasses
            // can change how one comparison is written. Any TableSource that is neither binary nor
            // logical writes nothing at all.
            if (expression is BinaryExpression)
            {
                this.WriteFieldExpression(writer, (BinaryExpression)expression);
            }
            else if (expression is LogicalExpression)
            {
                LogicalExpression logical = (LogicalExpression)expression;

                // For example, (a = 1 AND b > 2) becomes {"$and": {"0": {a: 1}, "1": {b: {"$gt":
                // 2}}}}. Equality is written directly under the field name, while range operators
                // nest an operator element.
                string operatorName = FilterWriter.LogicalOperatorName(logical.C());

                // The operator element uses code 4, and its two children use code 3 and are named
                // "0" and "1", the container codes that WriteTree also recurses into. r() always
                // goes under "0" and B() under "1". Nested logical nodes nest again instead of
                // being flattened, so three ANDed terms give two levels.
                writer.BeginElement(operatorName, 4);
                writer.BeginElement("0", 3);
                this.WriteExpression(writer, logical.r());
                writer.EndElement();

                writer.BeginElement("1", 3);
                this.WriteExpression(writer, logical.B());
                writer.EndElement();

                writer.EndElement();
            }
        }

        /// <summary>
        /// Defines the FilterWriter
        /// </summary>
        internal static class FilterWriter
        {
            /// <summary>
            /// The ComputeBsonType
            /// </summary>
            /// <param name="dataSource">The dataSource<see cref="IDataSource"/></param>
            /// <param name="schema">The schema<see cref="string"/></param>
            /// <param name="table">The table<see cref="string"/></param>
            /// <param name="columnName">The columnName<see cref="string"/></param>
            /// <param name="defaultType">The defaultType<see cref="int"/></param>
            /// <returns>The <see cref="int"/></returns>
            public static int ComputeBsonType(IDataSource dataSource, string schema, string table, string columnName, int defaultType)
            {
                // This default ColumnInfo, built from the caller's defaultType, is used as it
                // stands when there is no data source or when the lookup throws.
                ColumnInfo info = new ColumnInfo(columnName, defaultType, 2000);

                if (dataSource != null)
                {
                    try
                    {
                        // Any exception from fetching the column list or from Y(columnName) is
                        // swallowed, and info keeps its default.
                        ScriptText columns = BulkInserter.s(dataSource, null, schema, table);

                        info = columns.Y(columnName);
                    }
                    catch (System.Exception)
                    {
                    }
                }

                int bsonType;

                // The mapping depends on info.p(): any value other than 16 goes through
                // GetSqlTypeCode, and exactly 16 sends info.N() through GetBsonTypeCode instead.
                if (info.p() != 16)
                {
                    bsonType = SchemaReader.GetSqlTypeCode(info.p());
                }
                else
                {
                    bsonType = SchemaReader.GetBsonTypeCode(info.N());
                }

                int result = bsonType;

                return result;
            }

            /// <summary>
            /// The AdjustBsonType
            /// </summary>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="value">The value<see cref="SqlValue"/></param>
            /// <returns>The <see cref="int"/></returns>
            public static int AdjustBsonType(int bsonType, SqlValue value)
            {
                // Only code 7 can change. If the value's own type, mapped through GetSqlTypeCode,
                // differs and its text is not exactly 24 characters long, the value's type wins.
                // So 7 with text "abc" returns the value's type, while a 24-character text keeps
                // 7; any other input code comes back unchanged.
                int result = bsonType;

                int typeCode = value.GetTypeCode();

                int valueType = SchemaReader.GetSqlTypeCode(typeCode);

                if (valueType != bsonType)
                {
                    if (bsonType == 7)
                    {
                        string text = value.GetText("");

                        if (text.Length != 24)
                        {
                            result = valueType;
                        }
                    }
                }

                return result;
            }

            /// <summary>
            /// The LogicalOperatorName
            /// </summary>
            /// <param name="kind">The kind<see cref="LogicalKind"/></param>
            /// <returns>The <see cref="string"/></returns>
            public static string LogicalOperatorName(LogicalKind kind)
            {
                // Only LogicalKind.And yields "$and"; every other kind yields "$or".
                if (LogicalKind.And == kind)
                {
                    return "$and";
                }

                return "$or";
            }

            /// <summary>
            /// The ComparisonOperatorName
            /// </summary>
            /// <param name="kind">The kind<see cref="OperatorKind"/></param>
            /// <returns>The <see cref="string"/></returns>
            private static string ComparisonOperatorName(OperatorKind kind)
            {
                // Equal and Is map to "" because WriteComparison writes them as {field: value}
                // without an operator element and never calls this for them. Kinds not listed here
                // also return "", which would open an operator element with an empty name.
                if (OperatorKind.Equal == kind)
                {
                    return "";
                }
                else if (OperatorKind.Is == kind)
                {
                    return "";
                }
                else if (OperatorKind.NotEqual == kind)
                {
                    return "$ne";
                }
                else if (OperatorKind.IsNot == kind)
                {
                    return "$ne";
                }
                else if (OperatorKind.Greater == kind)
                {
                    return "$gt";
                }
                else if (OperatorKind.Less == kind)
                {
                    return "$lt";
                }
                else if (OperatorKind.GreaterOrEqual == kind)
                {
                    return "$gte";
                }
                else if (OperatorKind.LessOrEqual == kind)
                {
                    return "$lte";
                }

                return "";
            }

            /// <summary>
            /// The FormatValue
            /// </summary>
            /// <param name="value">The value<see cref="SqlValue"/></param>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="likePattern">The likePattern<see cref="bool"/></param>
            /// <returns>The <see cref="string"/></returns>
            public static string FormatValue(SqlValue value, int bsonType, bool likePattern)
            {
                // text starts as "" and stays "" when the code 9 or code 17 conversion throws,
                // since those catch blocks swallow the exception. Code 5 and the default branch
                // use GetText(null).
                string text = "";

                if (5 == bsonType)
                {
                    text = value.GetText(null);
                }
                else if (9 == bsonType)
                {
                    try
                    {
                        Object raw = value.GetRawValue();

                        // A raw DateFormatter is rendered with tO(). Any other value's text is
                        // converted by ValueConverter.avf.C with arguments 6 and 255, unwrapped
                        // with j(), turned into Unix milliseconds and written as decimal text.
                        if (raw is DateFormatter)
                        {
                            text = ($"{((DateFormatter)raw).tO()}");
                        }
                        else
                        {
                            Object converted = ValueConverter.avf.C(value.GetText(""), 6, 255);

                            text = ($"{BsonTimeConverter.ToUnixMilliseconds(ValueConverter.avf.j(converted))}");
                        }
                    }catch(System.Exception ea)
                    {
                    }
                }
                else if (17 == bsonType)
                {
                    try
                    {
                        // The code 17 branch hands the value's text to
                        // BsonTimeConverter.EncodeTimestamp and writes the result as text.
                        text = ($"{BsonTimeConverter.EncodeTimestamp(value.GetText(""))}");
                    }
                    catch (System.Exception ea)
                    {
                    }
                }
                else
                {
                    text = value.GetText(null);

                    // Only the default branch honours likePattern, so a LIKE value must arrive
                    // with a code other than 5, 9 or 17; WriteComparison always passes 11.
                    if (likePattern)
                    {
                        text = LikeToRegex(text);
                    }
                }

                return text;
            }

            /// <summary>
            /// The LikeToRegex
            /// </summary>
            /// <param name="pattern">The pattern<see cref="string"/></param>
            /// <returns>The <see cref="string"/></returns>
            private static string LikeToRegex(string pattern)
            {
                // Characters in this set are escaped for the regex.
                string specialChars = "^$[].-+*?/(){}|";

                TextBuilder builder = new TextBuilder();

                // The ^ here and the $ at the end anchor the pattern, so the whole field must
                // match. Traces: "a%b_c" gives "^a.*b.c$", and "1.5" gives "^1\.5$".
                builder.tx("^");

                Boolean escaped = false;

                for (int index = 0; index < pattern.Length; index++)
                {
                    char current = pattern[index];

                    // A backslash toggles escaped and is not emitted by itself; a second backslash
                    // in a row turns escaped off and emits one backslash. An escaped % or _
                    // therefore passes through as a literal: "50\%" gives "^50%$".
                    if (current == '\\')
                    {
                        escaped = !escaped;

                        if (!escaped)
                        {
                            builder.tx(current);
                        }

                        continue;
                    }
                    else if (specialChars.IndexOf(current) > -1)
                    {
                        builder.tx("\\");
                        builder.tx(current);
                    }
                    else if (!escaped && (current == '%'))
                    {
                        builder.tx(".*");
                    }
                    else if (!escaped && (current == '_'))
                    {
                        builder.tx(".");
                    }
                    else
                    {
                        builder.tx(current);
                    }

                    // Clearing the flag after every non-backslash character keeps an escape's
                    // effect to exactly one following character.
                    if (current != '\\')
                    {
                        escaped = false;
                    }
                }

                builder.tx("$");

                string regex = builder.ToString();

                return regex;
            }

            /// <summary>
            /// The WriteTree
            /// </summary>
            /// <param name="node">The node<see cref="QueryNode"/></param>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            public static void WriteTree(QueryNode node, BsonDocumentWriter writer)
            {
                // Offset is the type code passed to BeginElement. Codes 3 and 4 are containers
                // whose Children are written recursively in index order, and a container with no
                // children becomes an empty element. Every other code is a leaf holding node.Text.
                if (node.Offset == 3 || node.Offset == 4)
                {
                    writer.BeginElement(node.Name, node.Offset);

                    for (int index = 0; index < node.Children.G(); index++)
                    {
                        FilterWriter.WriteTree(node.Children.iJ(index), writer);
                    }

                    writer.EndElement();
                }
                else
                {
                    writer.BeginElement(node.Name, node.Offset);
                    writer.SetValue(node.Text);
                    writer.EndElement();
                }
            }

            /// <summary>
            /// The WriteComparison
            /// </summary>
            /// <param name="fieldName">The fieldName<see cref="string"/></param>
            /// <param name="kind">The kind<see cref="OperatorKind"/></param>
            /// <param name="operand">The operand<see cref="TableSource"/></param>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            public static void WriteComparison(string fieldName, OperatorKind kind, TableSource operand, int bsonType, BsonDocumentWriter writer)
            {
                // NotIn writes {field: {"$not": {"$in": [...]}}}, and In writes {field: {"$in":
                // [...]}}. Both cast the operand to InExpression, so any other operand type throws
                // InvalidCastException.
                if (OperatorKind.NotIn == kind)
                {
                    writer.BeginElement(fieldName, 3);
                    writer.BeginElement("$not", 3);

                    InExpression list = (InExpression)operand;
                    WriteInList(list.D(), bsonType, writer);

                    writer.EndElement();
                    writer.EndElement();
                }
                else if (OperatorKind.In == kind)
                {
                    writer.BeginElement(fieldName, 3);

                    InExpression list = (InExpression)operand;
                    WriteInList(list.D(), bsonType, writer);

                    writer.EndElement();
                }
                else
                {
                    SqlValue value = operand.im();

                    // A null operand, either the shared SqlValue.GetNull() instance or a value
                    // whose kind is Null, switches to code 10 for Equal, Is and the range
                    // operators. LIKE ignores this and always writes code 11.
                    if (value == SqlValue.GetNull() || ValueKind.Null == value.GetValueKind())
                    {
                        bsonType = 10;
                    }

                    if (OperatorKind.Like == kind)
                    {
                        // Code 11 with likePattern true sends FormatValue to its default branch,
                        // so name LIKE 'J%' writes {name: "^J.*$"} as a code 11 element.
                        WriteValue(fieldName, value, 11, true, writer);
                    }
                    else if (OperatorKind.Equal == kind)
                    {
                        // Only Equal with code 7 checks the value through AdjustBsonType; Is
                        // writes code 7 unchanged.
                        if (bsonType == 7)
                        {
                            bsonType = AdjustBsonType(bsonType, value);
                        }

                        WriteValue(fieldName, value, bsonType, false, writer);
                    }
                    else if (OperatorKind.Is == kind)
                    {
                        WriteValue(fieldName, value, bsonType, false, writer);
                    }
                    else
                    {
                        // NotEqual, IsNot and the range operators nest as {field: {op: value}},
                        // with the operator name from ComparisonOperatorName; for example, age >=
                        // 30 gives {age: {"$gte": 30}}. With code 4 from the "[]" case, the
                        // operator element is closed without a value.
                        writer.BeginElement(fieldName, 3);

                        string operatorName = ComparisonOperatorName(kind);
                        writer.BeginElement(operatorName, bsonType);

                        if (bsonType != 4)
                        {
                            writer.SetValue(FormatValue(value, bsonType, false));
                        }

                        writer.EndElement();
                        writer.EndElement();
                    }
                }
            }

            /// <summary>
            /// The WriteValue
            /// </summary>
            /// <param name="fieldName">The fieldName<see cref="string"/></param>
            /// <param name="value">The value<see cref="SqlValue"/></param>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="likePattern">The likePattern<see cref="bool"/></param>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            private static void WriteValue(string fieldName, SqlValue  value, int bsonType, bool likePattern, BsonDocumentWriter writer)
            {
                
                // Writes {fieldName: value} with no operator element; this is the shape used for
                // equality, IS and LIKE.
                writer.BeginElement(fieldName, bsonType);
                writer.SetValue(FormatValue(value, bsonType, likePattern));
                writer.EndElement();
            }

            /// <summary>
            /// The WriteInList
            /// </summary>
            /// <param name="items">The items<see cref="TableSource[]"/></param>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            private static void WriteInList(TableSource[] items, int bsonType, BsonDocumentWriter writer)
            {
                // Items become elements named by position, "0", "1" and so on. A Null-kind item
                // gets code 10, but FormatValue still receives the list's bsonType, so its text
                // comes from that type's branch. This check uses only GetValueKind, unlike the
                // two-part null test in WriteComparison.
                writer.BeginElement("$in", 4);

                for (int index = 0; index < items.Length; index++)
                {
                    TableSource item = items[index];
                    SqlValue value = item.im();

                    if (value.GetValueKind() != ValueKind.Null)
                    {
                        writer.BeginElement(index + "", bsonType);
                    }
                    else
                    {
                        writer.BeginElement(index + "", 10);
                    }
                    writer.SetValue(FormatValue(value, bsonType, false));
                    writer.EndElement();
                }

                writer.EndElement();
            }

            /// <summary>
            /// The WriteProjection
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="fields">The fields<see cref="ItemList{SelectedField}"/></param>
            public static void WriteProjection(BsonDocumentWriter writer, ItemList<SelectedField> fields)
            {
                // Each field becomes {name: "1"} under its own BsonType, in list order. Fields
                // built by BuildFieldList carry the default code 16.
                for (int i = 0; i < fields.G(); i++)
                {
                    SelectedField field = (SelectedField)fields.iJ(i);

                    writer.BeginElement(field.Name, field.BsonType);
                    writer.SetValue("1");
                    writer.EndElement();
                }
            }

            /// <summary>
            /// The WriteFieldEquality
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="fieldName">The fieldName<see cref="string"/></param>
            /// <param name="value">The value<see cref="string"/></param>
            public static void WriteFieldEquality(BsonDocumentWriter writer, string fieldName, string value)
            {
                // A field that NameUtil.TF matches to "_id" is written as code 16 with text "0",
                // whatever value is passed. Every other field gets code 2 with the given value.
                if (NameUtil.TF("_id", fieldName))
                {
                    writer.BeginElement(fieldName, 16);
                    writer.SetValue("0");
                    writer.EndElement();
                }
                else
                {
                    writer.BeginElement(fieldName, 2);
                    writer.SetValue(value);
                    writer.EndElement();
                }
            }

            /// <summary>
            /// The WriteSize
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="name">The name<see cref="string"/></param>
            /// <param name="field">The field<see cref="string"/></param>
            public static void WriteSize(BsonDocumentWriter writer, string name, string field)
            {
                // The three-argument overload always counts all elements, by passing countAll as
                // true.
                FilterWriter.WriteSize(writer, true, name, field);
            }

            /// <summary>
            /// The WriteSize
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="countAll">The countAll<see cref="bool"/></param>
            /// <param name="name">The name<see cref="string"/></param>
            /// <param name="field">The field<see cref="string"/></param>
            public static void WriteSize(BsonDocumentWriter writer, bool countAll, string name, string field)
            {
                // With countAll, this writes {name: {"$size": field}}. Otherwise it counts only
                // elements not equal to a code 10 value: {name: {"$size": {"$filter": {input:
                // field, as: "element", cond: {"$ne": ["$$element", <code 10>]}}}}}. "$$element"
                // refers to the "as" name, so the two strings must change together.
                writer.BeginElement(name, 3);

                if (countAll)
                {
                    writer.BeginElement("$size", 2);
                    writer.SetValue(field);
                    writer.EndElement();
                }
                else
                {
                    writer.BeginElement("$size", 3);
                    writer.BeginElement("$filter", 3);

                    writer.BeginElement("input", 2);
                    writer.SetValue(field);
                    writer.EndElement();

                    writer.BeginElement("as", 2);
                    writer.SetValue("element");
                    writer.EndElement();

                    writer.BeginElement("cond", 3);
                    writer.BeginElement("$ne", 4);

                    writer.BeginElement("0", 2);
                    writer.SetValue("$$element");
                    writer.EndElement();

                    // The code 10 element is closed with no SetValue and forms the second operand
                    // of $ne. The four EndElement calls that follow close $ne, cond, $filter and
                    // $size in that order.
                    writer.BeginElement("1", 10);
                    writer.EndElement();
                    writer.EndElement();

                    writer.EndElement();
                    writer.EndElement();
                    writer.EndElement();
                }

                writer.EndElement();
            }

            /// <summary>
            /// The WriteGroupAccumulator
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="name">The name<see cref="string"/></param>
            /// <param name="accumulator">The accumulator<see cref="string"/></param>
            /// <param name="value">The value<see cref="string"/></param>
            public static void WriteGroupAccumulator(BsonDocumentWriter writer, string name, string accumulator, string value)
            {
                // Group accumulators written through this overload always use code 2 for the
                // accumulator's value.
                FilterWriter.WriteGroupField(writer, name, accumulator, 2, value);
            }

            /// <summary>
            /// The WriteGroupField
            /// </summary>
            /// <param name="writer">The writer<see cref="BsonDocumentWriter"/></param>
            /// <param name="name">The name<see cref="string"/></param>
            /// <param name="accumulator">The accumulator<see cref="string"/></param>
            /// <param name="bsonType">The bsonType<see cref="int"/></param>
            /// <param name="value">The value<see cref="string"/></param>
            public static void WriteGroupField(BsonDocumentWriter writer, string name, string accumulator, int bsonType, string value)
            {
                // Writes {name: {accumulator: value}}: an outer code 3 element wrapping one
                // element with the given code.
                writer.BeginElement(name, 3);
                writer.BeginElement(accumulator, bsonType);
                writer.SetValue(value);
                writer.EndElement();
                writer.EndElement();
            }

            /// <summary>
            /// The AccumulatorOperator
            /// </summary>
            /// <param name="function">The function<see cref="string"/></param>
            /// <returns>The <see cref="string"/></returns>
            public static string AccumulatorOperator(string function)
            {
                // count maps to $push and count_distinct to $addToSet, which build arrays rather
                // than numbers; WriteSize's $size is one way to measure such an array. An
                // unrecognised function name returns "".
                if (NameUtil.TF("sum", function))
                {
                    return "$sum";
                }
                else if (NameUtil.TF("avg", function))
                {
                    return "$avg";
                }
                else if (NameUtil.TF("max", function))
                {
                    return "$max";
                }
                else if (NameUtil.TF("min", function))
                {
                    return "$min";
                }
                else if (NameUtil.TF("count", function))
                {
                    return "$push";
                }
                else if (NameUtil.TF("count_distinct", function))
                {
                    return "$addToSet";
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// The FindField
            /// </summary>
            /// <param name="columns">The columns<see cref="Collection{ColumnDefinition}"/></param>
            /// <param name="target">The target<see cref="ColumnDefinition"/></param>
            /// <returns>The <see cref="ColumnDefinition"/></returns>
            public static ColumnDefinition FindField(Collection<ColumnDefinition> columns, ColumnDefinition target)
            {
                ColumnDefinition result = null;

                // Columns are scanned in order, and each one is tested against target.A() first,
                // then target.W(); the first column that matches either wins. So an earlier column
                // that matches only W() beats a later column that matches A(). The result is null
                // if nothing matches, and the enumerator is disposed even on break.
                using (Enumerator2<ColumnDefinition> enumerator = columns.K())
                {
                    while (enumerator.MoveNext())
                    {
                        ColumnDefinition current = enumerator.get_Current();

                        if (NameUtil.TF(current.W(), target.A()) || NameUtil.TF(current.A(), target.A()))
                        {
                            result = current;
                            break;
                        }
                        else if (NameUtil.TF(current.W(), target.W()) || NameUtil.TF(current.A(), target.W()))
                        {
                            result = current;
                            break;
                        }
                    }
                }

                return result;
            }
        }
    }

    /// <summary>
    /// Defines the SelectedField
    /// </summary>
    internal sealed class SelectedField
    {
        /// <summary>
        /// Defines the Name
        /// </summary>
        public string Name;

        /// <summary>
        /// The FindByName
        /// </summary>
        /// <param name="fields">The fields<see cref="ItemList{SelectedField}"/></param>
        /// <param name="name">The name<see cref="string"/></param>
        /// <returns>The <see cref="SelectedField"/></returns>
        public static SelectedField FindByName(ItemList<SelectedField> fields, string name)
        {
            // This is a linear scan that returns the first entry whose Name equals name under
            // case-sensitive ordinal string.Equals, or null when none does. Because BuildFieldList
            // calls it once per column, building a list of n columns takes up to n squared
            // comparisons.
            for (int i = 0; i < fields.G(); i++)
            {
                SelectedField field = (SelectedField)fields.iJ(i);

                if (field.Name.Equals(name))
                {
                    return field;
                }
            }

            return null;
        }

        /// <summary>
        /// Defines the BsonType
        /// </summary>
        public int BsonType = 16;
    }
}
