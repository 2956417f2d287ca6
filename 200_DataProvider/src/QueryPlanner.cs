/*
 * Defines immutable metadata holders for field groups, schema entries, result columns and column
 * keys. Each implements IValueResolver by handing its names list to OptionListHelpers, and each
 * has static factories that build a changed copy sharing the source's names list. NamedItem ties a
 * ParsedStatement to an index and a name, drawing the name from a process-wide counter when none
 * is given. TypeCodeMapper swaps between two integer code schemes. The ScalarFunction subclasses
 * evaluate SQL scalar functions: many call ValidateArguments, return null when IsTrueValue holds
 * for an argument, then convert arguments with Functions helpers before computing.
 */
using System;
using System.Collections.Generic;
namespace DataProvider
{
    /// <summary>
    /// Exposes its values both as public readonly fields and through getters; name lookups go
    /// through the Names list.
    /// </summary>
    public sealed class FieldGroup : IValueResolver
    {
        public readonly string Name;
        public readonly string Alias;
        /// <summary>
        /// Several FieldGroup objects can hold this same list instance, because WithNames passes it
        /// on rather than copying it.
        /// </summary>
        public readonly IList<string> Names;
        public FieldGroup(string name, string alias, IList<string> names)
        {
            Name = name;
            Alias = alias;
            Names = names;
        }
        /// <summary>
        /// Builds a group with a new name and alias but the very same Names list reference, so a
        /// change made to that list through one group is seen by the other.
        /// </summary>
        public static FieldGroup WithNames(FieldGroup source, string name, string alias)
        {
            FieldGroup result = new FieldGroup(name, alias, source.Names);
            return result;
        }
        public string GetName()
        {
            string result = Name;
            return result;
        }
        public string GetAlias()
        {
            string result = Alias;
            return result;
        }
        public string ResolveName(string key)
        {
            string result = OptionListHelpers.FindOption(Names, key);
            return result;
        }
        public string[] GetNames()
        {
            string[] result = OptionListHelpers.GetKeys(Names);
            return result;
        }
    }
    /// <summary>
    /// Holds four optional format patterns. TypedValue.FormatValue picks one slot per value kind
    /// and falls back to its default pattern when that slot is null or empty, so any slot may be
    /// left null.
    /// </summary>
    public class DateFormats
    {
        public readonly string timestampFormat;
        public readonly string dateFormat;
        public readonly string timeOnlyFormat;
        public readonly string dateTimeFormat;
        public DateFormats(string timestampFormat, string dateFormat, string timeOnlyFormat, string dateTimeFormat)
        {
            this.timestampFormat = timestampFormat;
            this.dateFormat = dateFormat;
            this.timeOnlyFormat = timeOnlyFormat;
            this.dateTimeFormat = dateTimeFormat;
        }
    }
    /// <summary>
    /// Immutable description of a column's place in a table, with its own names list used for
    /// IValueResolver lookups.
    /// </summary>
    public sealed class SchemaEntry : IValueResolver
    {
        private readonly string keyName;
        private readonly string tableName;
        private readonly string schemaName;
        private readonly string catalogName;
        private readonly string columnName;
        private readonly string collation;
        private readonly bool nullable;
        private readonly IList<string> names;
        /// <summary>
        /// Shorter form: the catalog name is filled with schemaName and nullable is false.
        /// </summary>
        public SchemaEntry(string keyName, string tableName, string schemaName, string columnName, string collation, IList<string> names) : this(keyName, tableName, schemaName, schemaName, columnName, false, collation, names)
        {
        }
        /// <summary>
        /// Same as the shorter form but with an explicit nullable flag; the catalog again copies
        /// schemaName.
        /// </summary>
        public SchemaEntry(string keyName, string tableName, string schemaName, string columnName, bool nullable, string collation, IList<string> names) : this(keyName, tableName, schemaName, schemaName, columnName, nullable, collation, names)
        {
        }
        public SchemaEntry(string keyName, string tableName, string schemaName, string catalogName, string columnName, bool nullable, string collation, IList<string> names)
        {
            this.keyName = keyName;
            this.tableName = tableName;
            this.schemaName = schemaName;
            this.catalogName = catalogName;
            this.columnName = columnName;
            this.nullable = nullable;
            this.collation = collation;
            this.names = names;
        }
        /// <summary>
        /// Copies only the catalog name and the names list from source; every other field comes
        /// from the arguments.
        /// </summary>
        public static SchemaEntry WithTable(SchemaEntry source, string keyName, string tableName, string schemaName, string columnName, bool nullable, string collation)
        {
            SchemaEntry result = new SchemaEntry(keyName, tableName, schemaName, source.catalogName, columnName, nullable, collation, source.names);
            return result;
        }
        /// <summary>
        /// Takes every field from the arguments, keeping only the source's names list, which stays
        /// shared between both entries.
        /// </summary>
        public static SchemaEntry WithColumn(SchemaEntry source, string keyName, string tableName, string schemaName, string catalogName, string columnName, bool nullable, string collation)
        {
            SchemaEntry result = new SchemaEntry(keyName, tableName, schemaName, catalogName, columnName, nullable, collation, source.names);
            return result;
        }
        public string GetKeyName()
        {
            string result = keyName;
            return result;
        }
        public string GetTableName()
        {
            string result = tableName;
            return result;
        }
        public string GetSchemaName()
        {
            string result = schemaName;
            return result;
        }
        public string GetCatalogName()
        {
            string result = catalogName;
            return result;
        }
        public string GetColumnName()
        {
            string result = columnName;
            return result;
        }
        public bool IsNullable()
        {
            bool result = nullable;
            return result;
        }
        public string GetCollation()
        {
            string result = collation;
            return result;
        }
        /// <summary>
        /// Lookup is delegated to OptionListHelpers.FindOption over the names list given at
        /// construction.
        /// </summary>
        public string ResolveName(string key)
        {
            string result = OptionListHelpers.FindOption(names, key);
            return result;
        }
        public string[] GetNames()
        {
            string[] result = OptionListHelpers.GetKeys(names);
            return result;
        }
    }
    /// <summary>
    /// Immutable result-column metadata: ordinal, label, location, type details and flags, plus a
    /// names list for IValueResolver lookups. Fields are set only in the constructor; changed
    /// copies come from the two static Clone methods.
    /// </summary>
    public sealed class ColumnInfo2 : IValueResolver
    {
        private readonly int ordinal;
        private readonly string label;
        private readonly string tableName;
        private readonly string schemaName;
        private readonly string catalogName;
        private readonly string columnName;
        private readonly string dataTypeName;
        private readonly int length;
        private readonly int precision;
        private readonly int scale;
        private readonly int radix;
        private readonly int kind;
        private readonly bool unique;
        private readonly bool readOnly;
        private readonly string collation;
        private readonly string comment;
        private readonly IList<string> names;
        public ColumnInfo2(int ordinal, string label, string tableName, string schemaName, string columnName, string dataTypeName, int length, int precision, int scale, int radix, int kind, bool unique, bool readOnly, string collation, string comment, IList<string> names) : this(ordinal, label, tableName, schemaName, columnName, columnName, dataTypeName, length, precision, scale, radix, kind, unique, readOnly, collation, comment, names)
        {
        }
        public ColumnInfo2(int ordinal, string label, string tableName, string schemaName, string catalogName, string columnName, string dataTypeName, int length, int precision, int scale, int radix, int kind, bool unique, bool readOnly, string collation, string comment, IList<string> names)
        {
            this.ordinal = ordinal;
            this.label = label;
            this.tableName = tableName;
            this.schemaName = schemaName;
            this.catalogName = catalogName;
            this.columnName = columnName;
            this.dataTypeName = dataTypeName;
            this.length = length;
            this.precision = precision;
            this.scale = scale;
            this.radix = radix;
            this.kind = kind;
            this.unique = unique;
            this.readOnly = readOnly;
            this.collation = collation;
            this.comment = comment;
            this.names = names;
        }
        /// <summary>
        /// Keeps the source's column name and names list and replaces everything else, so the copy
        /// always reports the same column as its source.
        /// </summary>
        public static ColumnInfo2 CloneWithLayout(ColumnInfo2 source, int ordinal, string label, string tableName, string schemaName, string catalogName, string dataTypeName, int length, int precision, int scale, int radix, int kind, bool unique, bool readOnly, string collation, string comment)
        {
            ColumnInfo2 result = new ColumnInfo2(ordinal, label, tableName, schemaName, catalogName, source.columnName, dataTypeName, length, precision, scale, radix, kind, unique, readOnly, collation, comment, source.names);
            return result;
        }
        /// <summary>
        /// Unlike CloneWithLayout this also replaces the column name; only the names list is
        /// carried over, and it is shared rather than copied.
        /// </summary>
        public static ColumnInfo2 CloneWithOptions(ColumnInfo2 source, int ordinal, string label, string tableName, string schemaName, string catalogName, string columnName, string dataTypeName, int length, int precision, int scale, int radix, int kind, bool unique, bool readOnly, string collation, string comment)
        {
            ColumnInfo2 result = new ColumnInfo2(ordinal, label, tableName, schemaName, catalogName, columnName, dataTypeName, length, precision, scale, radix, kind, unique, readOnly, collation, comment, source.names);
            return result;
        }
        public int GetOrdinal()
        {
            int result = ordinal;
            return result;
        }
        public string GetLabel()
        {
            string result = label;
            return result;
        }
        public string GetTableName()
        {
            string result = tableName;
            return result;
        }
        public string GetSchemaName()
        {
            string result = schemaName;
            return result;
        }
        public string GetCatalogName()
        {
            string result = catalogName;
            return result;
        }
        public string GetColumnName()
        {
            string result = columnName;
            return result;
        }
        public string GetDataTypeName()
        {
            string result = dataTypeName;
            return result;
        }
        public int GetLength()
        {
            int result = length;
            return result;
        }
        public int GetPrecision()
        {
            int result = precision;
            return result;
        }
        public int GetScale()
        {
            int result = scale;
            return result;
        }
        public int GetRadix()
        {
            int result = radix;
            return result;
        }
        public int GetKind()
        {
            int result = kind;
            return result;
        }
        public bool IsUnique()
        {
            bool result = unique;
            return result;
        }
        public bool IsReadOnly()
        {
            bool result = readOnly;
            return result;
        }
        public string GetCollation()
        {
            string result = collation;
            return result;
        }
        public string GetComment()
        {
            string result = comment;
            return result;
        }
        public string ResolveName(string key)
        {
            string result = OptionListHelpers.FindOption(names, key);
            return result;
        }
        public string[] GetNames()
        {
            string[] result = OptionListHelpers.GetKeys(names);
            return result;
        }
    }
    /// <summary>
    /// Binds a ParsedStatement to an index and a name. Target and properties can be replaced later,
    /// while index and name are set only by the constructors.
    /// </summary>
    internal class NamedItem
    {
        private ParsedStatement target;
        private readonly int index;
        private ConnectionProperties<string, object> properties;
        /// <summary>
        /// Starting as empty strings means GetName and GetAlias do not return null when a
        /// constructor leaves a value unset; the first two constructors leave alias empty.
        /// </summary>
        private string name = "";
        private string alias = "";
        /// <summary>
        /// Always takes a generated name from the shared counter.
        /// </summary>
        public NamedItem(ParsedStatement target, int index)
        {
            this.target = target;
            this.index = index;
            name = NextName();
        }
        public NamedItem(ParsedStatement target, int index, string name)
        {
            this.target = target;
            this.index = index;
            // A null or empty name falls back to a generated one, so every item built here ends up
            // with a non-empty name.
            if (name != null && name.Length > 0)
            {
                this.name = name;
            }
            else
            {
                this.name = NextName();
            }
        }
        public NamedItem(ParsedStatement target, int index, string name, string alias)
        {
            this.target = target;
            this.index = index;
            // The alias is stored as given, null included; only the name gets the generated
            // fallback.
            this.alias = alias;
            if (name != null && name.Length > 0)
            {
                this.name = name;
            }
            else
            {
                this.name = NextName();
            }
        }
        public ParsedStatement GetTarget()
        {
            ParsedStatement result = target;
            return result;
        }
        /// <summary>
        /// Only the target can be swapped; index stays as constructed.
        /// </summary>
        public void SetTarget(ParsedStatement value)
        {
            target = value;
        }
        public int GetIndex()
        {
            int result = index;
            return result;
        }
        /// <summary>
        /// Properties stay null until this is called.
        /// </summary>
        public void SetProperties(ConnectionProperties<string, object> value)
        {
            properties = value;
        }
        public ConnectionProperties<string, object> GetProperties()
        {
            ConnectionProperties<string, object> result = properties;
            return result;
        }
        public string GetName()
        {
            string result = name;
            return result;
        }
        public string GetAlias()
        {
            string result = alias;
            return result;
        }
        /// <summary>
        /// Returns the current counter value as text and advances the counter. At 32767 the counter
        /// is reset to 0 before the increment, so the sequence runs 1, 2, ..., 32767 and then
        /// restarts at 1. Names therefore repeat after 32767 calls.
        /// </summary>
        private string NextName()
        {
            // The lock keeps the read, check and increment of the static counter together, since
            // all instances on all threads share it.
            lock (nameLock)
            {
                int current = nameCounter;
                if (nameCounter >= 32767)
                {
                    nameCounter = 0;
                }
                nameCounter++;
                return string.Concat((object)current);
            }
        }
        /// <summary>
        /// Starts at 1 and is reset only to 0 just before an increment, so 0 is never handed out as
        /// a name.
        /// </summary>
        private static int nameCounter = 1;
        private static object nameLock = new object();
    }
    /// <summary>
    /// Holds a source, message, numeric code and optional exception; the parameterless constructor
    /// leaves all of them null or zero. The class itself offers no accessors for them.
    /// </summary>
    public class ErrorInfo
    {
        private string message;
        private int code;
        private string source;
        private Exception exception;
        public ErrorInfo() : this(null, null, 0, null)
        {
        }
        public ErrorInfo(string source, string message, int code, Exception exception)
        {
            this.source = source;
            this.message = message;
            this.code = code;
            this.exception = exception;
        }
    }
    /// <summary>
    /// Identifies a column by catalog, schema, table and column, with alias, collation, a
    /// uniqueness flag and a names list for IValueResolver lookups.
    /// </summary>
    public sealed class ColumnKey : IValueResolver
    {
        private readonly string catalog;
        private readonly string schema;
        private readonly string table;
        private readonly string column;
        private readonly string alias;
        private readonly string collation;
        private readonly bool unique;
        private readonly IList<string> names;
        public ColumnKey(string catalog, string schema, string table, string column, string alias, string collation, bool unique, IList<string> names)
        {
            this.catalog = catalog;
            this.schema = schema;
            this.table = table;
            this.column = column;
            this.alias = alias;
            this.collation = collation;
            this.unique = unique;
            this.names = names;
        }
        /// <summary>
        /// Replaces every field except the names list, which is shared with source.
        /// </summary>
        public static ColumnKey WithColumn(ColumnKey source, string catalog, string schema, string table, string column, string alias, string collation, bool unique)
        {
            ColumnKey result = new ColumnKey(catalog, schema, table, column, alias, collation, unique, source.names);
            return result;
        }
        public string GetCatalog()
        {
            string result = catalog;
            return result;
        }
        public string GetSchema()
        {
            string result = schema;
            return result;
        }
        public string GetTable()
        {
            string result = table;
            return result;
        }
        public string GetColumn()
        {
            string result = column;
            return result;
        }
        public string GetAlias()
        {
            string result = alias;
            return result;
        }
        public string GetCollation()
        {
            string result = collation;
            return result;
        }
        public bool IsUnique()
        {
            bool result = unique;
            return result;
        }
        public string ResolveName(string key)
        {
            string result = OptionListHelpers.FindOption(names, key);
            return result;
        }
        public string[] GetNames()
        {
            string[] result = OptionListHelpers.GetKeys(names);
            return result;
        }
        /// <summary>
        /// Equality ignores column, alias, collation, unique and names, so two keys for different
        /// columns of the same table compare equal. Any object that is not a ColumnKey, including
        /// null, is unequal.
        /// </summary>
        public override bool Equals(object other)
        {
            bool result;
            if (other is ColumnKey)
            {
                ColumnKey key = (ColumnKey)other;
                result = NamesEqual(GetCatalog(), key.GetCatalog()) && NamesEqual(GetSchema(), key.GetSchema()) && NamesEqual(GetTable(), key.GetTable());
            }
            else
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// A null on the left equals only a null on the right; otherwise the comparison, including
        /// a null on the right, is left to StringSlicer.EqualsIgnoreCase.
        /// </summary>
        private bool NamesEqual(string first, string second)
        {
            bool result;
            if (first == null)
            {
                result = second == null;
            }
            else
            {
                result = StringSlicer.EqualsIgnoreCase(first, second);
            }
            return result;
        }
        /// <summary>
        /// The hash combines catalog, schema and table without regard to case, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // Seed 17 and multiplier 31 inside an unchecked block let the running hash wrap on
            // overflow instead of throwing; a null part contributes 0.
            int result = 17;
            unchecked
            {
                result = result * 31 + (catalog == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(catalog));
                result = result * 31 + (schema == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(schema));
                result = result * 31 + (table == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(table));
            }
            return result;
        }
    }
    /// <summary>
    /// Carries a statement and its rows to event handlers. The rows field is fixed at construction,
    /// while updatedRows starts null and can be assigned by any holder of the arguments.
    /// </summary>
    public sealed class ResultEventArgs2 : EventArgs
    {
        public readonly ParsedStatement source;
        public readonly ConnectionSettings5[] rows;
        public ConnectionSettings5[] updatedRows;
        public ResultEventArgs2(ParsedStatement source, ConnectionSettings5[] rows)
        {
            this.source = source;
            this.rows = rows;
        }
    }
    /// <summary>
    /// Translates between two integer code schemes by swapping four fixed pairs; every code outside
    /// those pairs passes through unchanged.
    /// </summary>
    internal class TypeCodeMapper
    {
        /// <summary>
        /// Example: 14 becomes 2, 10 becomes 18, and 7 stays 7. A round trip through
        /// MapFromStandard restores the input except for inputs 2, 18, 19 and 20: for instance 2
        /// stays 2 here but comes back as 14.
        /// </summary>
        public static int MapToStandard(int code)
        {
            switch (code)
            {
                case 14:
                    return 2;
                case 10:
                    return 18;
                case 11:
                    return 19;
                case 12:
                    return 20;
                default:
                    return code;
            }
        }
        /// <summary>
        /// Undoes MapToStandard for the four swapped codes: 2 becomes 14 and 18 becomes 10, while
        /// any other value is returned as is.
        /// </summary>
        public static int MapFromStandard(int code)
        {
            switch (code)
            {
                case 2:
                    return 14;
                case 18:
                    return 10;
                case 19:
                    return 11;
                case 20:
                    return 12;
                default:
                    return code;
            }
        }
        public TypeCodeMapper()
        {
        }
    }
    /// <summary>
    /// Returns the absolute value while keeping the argument's numeric type where it can.
    /// </summary>
    internal class AbsFunction : ScalarFunction
    {
        public AbsFunction() : base("ABS", -99, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            object value = args[0];
            // Unsigned values cannot be negative, so they are returned unchanged without
            // conversion.
            if (value is byte || value is ushort || value is uint || value is ulong)
            {
                return value;
            }
            // Math.Abs throws OverflowException for int.MinValue, and likewise for long.MinValue
            // below, because their positive value does not fit the type.
            if (value is int)
            {
                return Math.Abs((int)value);
            }
            if (value is double)
            {
                return Math.Abs((double)value);
            }
            if (value is decimal)
            {
                return Math.Abs((decimal)value);
            }
            if (value is long)
            {
                return Math.Abs((long)value);
            }
            if (value is float)
            {
                return Math.Abs((float)value);
            }
            double number = Functions.ToDouble(args[0], 0d);
            return Math.Abs(number);
        }
    }
    internal class AcosFunction : ScalarFunction
    {
        public AcosFunction() : base("ACOS", 8, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            // The fallback -2 lies outside the domain of arccosine, so whenever the conversion
            // yields it the range check below returns null.
            double number = Functions.ToDouble(args[0], -2d);
            // Inputs outside -1..1 give null rather than NaN; 0.5 passes and yields about 1.047
            // radians.
            if (-1d > number || number > 1d)
            {
                return null;
            }
            return ToNumberOrNull(Math.Acos(number));
        }
    }
    internal class AsciiFunction : ScalarFunction
    {
        public AsciiFunction() : base("ASCII", 11, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            // An empty input gives code 0; otherwise the UTF-16 code of the first character is
            // returned, so "Abc" gives 65 and non-ASCII characters give values above 127.
            string text = Functions.ToText(args[0], "\u0000");
            int code;
            if (text.Length <= 0)
            {
                code = 0;
            }
            else
            {
                code = text[0];
            }
            return code;
        }
    }
    internal class AsinFunction : ScalarFunction
    {
        public AsinFunction() : base("ASIN", 8, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            // Unlike ACOS there is no range check here; an argument outside -1..1 makes Math.Asin
            // return NaN, which is handed to ToNumberOrNull.
            double number = Functions.ToDouble(args[0], 0d);
            return ToNumberOrNull(Math.Asin(number));
        }
    }
    internal class AtanFunction : ScalarFunction
    {
        public AtanFunction() : base("ATAN", 8, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            double number = Functions.ToDouble(args[0], 0d);
            return ToNumberOrNull(Math.Atan(number));
        }
    }
    /// <summary>
    /// ATAN2 is an alias: it keeps one Atn2Function and forwards each call to it, so validation and
    /// null handling are Atn2Function's.
    /// </summary>
    internal class Atan2Function : ScalarFunction
    {
        private Atn2Function inner;
        public Atan2Function() : base("ATAN2", 8, 2, 2)
        {
            inner = new Atn2Function();
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            object result = inner.Evaluate(context, args);
            return result;
        }
    }
    internal class Atn2Function : ScalarFunction
    {
        public Atn2Function() : base("ATN2", 8, 2, 2)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]) || IsTrueValue(args[1]))
            {
                return null;
            }
            // The first argument is y and the second x, matching Math.Atan2(y, x); for y = 1 and x
            // = 1 the result is about 0.785 radians.
            double y = Functions.ToDouble(args[0], 0d);
            double x = Functions.ToDouble(args[1], 0d);
            return ToNumberOrNull(Math.Atan2(y, x));
        }
    }
    internal class CeilingFunction : ScalarFunction
    {
        public CeilingFunction() : base("CEILING", 11, 1, 255)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            double number = Functions.ToDouble(args[0], 0d);
            // Math.Ceiling rounds toward positive infinity before the int conversion: 2.1 gives
            // 3.0 and -2.5 gives -2.0.
            return Functions.ToInt32((object)Math.Ceiling(number), 0);
        }
    }
    internal class CharFunction : ScalarFunction
    {
        public CharFunction() : base("CHAR", 16, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            int code = Functions.ToInt32(args[0], -1);
            // Only codes 0 to 255 produce a character; the fallback -1 and anything out of range
            // give null. For example 65 gives "A".
            if (code < 0 || code > 255)
            {
                return null;
            }
            return string.Concat((object)(char)code);
        }
    }
    internal class CharIndexFunction : ScalarFunction
    {
        public CharIndexFunction() : base("CHARINDEX", 11, 2, 3)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]) || IsTrueValue(args[1]))
            {
                return null;
            }
            // The first argument is the text searched for and the second the text searched in, so
            // they are read in reverse order here.
            string text = Functions.ToText(args[1], null);
            string search = Functions.ToText(args[0], null);
            // An empty text or empty search string returns -1 without searching.
            if (text.Length == 0 || search.Length == 0)
            {
                return -1;
            }
            int start = 0;
            if (args.Length > 2)
            {
                // The optional start is parsed with 0 as fallback and clamped to 0..text.Length-1:
                // for a five-character text a start of 9 becomes 4 and -3 becomes 0.
                start = StringUtil.ParseInt(Functions.ToText(args[2], null), 0);
                start = Math.Min(start, text.Length - 1);
                start = Math.Max(start, 0);
            }
            return IndexOfFunction.IndexOfIgnoreCase(text, search, start);
        }
    }
    internal class CharLengthFunction : ScalarFunction
    {
        public CharLengthFunction() : base("CHAR_LENGTH", 11, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            // Strings are measured in UTF-16 characters; every other argument, null included, is
            // handed to a freshly created OctetLengthFunction.
            if (args[0] is string)
            {
                return ((string)args[0]).Length;
            }
            OctetLengthFunction octetLength = new OctetLengthFunction();
            return octetLength.Evaluate(context, args);
        }
    }
    internal class ConcatFunction : ScalarFunction
    {
        public ConcatFunction() : base("CONCAT", 16, 1, -1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            SqlBuilder builder = new SqlBuilder();
            for (int index = 0; index < args.Length; index++)
            {
                object arg = args[index];
                // One argument for which IsTrueValue holds makes the whole result null, and the
                // loop stops there without appending the rest.
                if (IsTrueValue(arg))
                {
                    return null;
                }
                // Each argument is converted with ToText using an empty-string fallback and
                // appended in order.
                builder.Append(Functions.ToText(arg, ""));
            }
            return builder.ToString();
        }
    }
    internal class ContainsFunction : ScalarFunction
    {
        public ContainsFunction() : base("CONTAINS", 11, 1, 3)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            // When IsTrueValue holds for the text, the result is 0 rather than null.
            if (IsTrueValue(args[0]))
            {
                return 0;
            }
            // A missing second argument, or one for which IsTrueValue holds, raises an exception
            // instead of giving a null result.
            if (args.Length < 2 || IsTrueValue(args[1]))
            {
                throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The parameter is not a valid value.", new object[0]), new object[0]);
            }
            string text = Functions.ToText(args[0], null);
            string search = Functions.ToText(args[1], null);
            // The result is the integer 1 or 0, not a bool.
            return ContainsIgnoreCase(text, search) ? 1 : 0;
        }
        private static bool ContainsIgnoreCase(string text, string search)
        {
            bool result;
            if (text == null)
            {
                result = false;
            }
            else
            {
                // The match ignores case under the current culture, so results can depend on the
                // thread's culture settings.
                result = text.IndexOf(search, StringComparison.CurrentCultureIgnoreCase) > -1;
            }
            return result;
        }
    }
    internal class CosFunction : ScalarFunction
    {
        public CosFunction() : base("COS", 8, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            double number = Functions.ToDouble(args[0], 0d);
            // The double is returned directly, without the ToNumberOrNull step that ACOS, ASIN,
            // ATAN, ATN2 and COT use.
            return Math.Cos(number);
        }
    }
    internal class CotFunction : ScalarFunction
    {
        public CotFunction() : base("COT", 8, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            if (IsTrueValue(args[0]))
            {
                return null;
            }
            double number = Functions.ToDouble(args[0], 0d);
            // Computed as cos/sin; at 0 the sine is 0, so the division yields positive infinity,
            // which goes to ToNumberOrNull.
            return ToNumberOrNull(Math.Cos(number) / Math.Sin(number));
        }
    }
    internal class CurrentDateFunction : ScalarFunction
    {
        public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParser now = DateTimeParser.Now();
            // Rebuilds the value from year, month and day only, dropping the time of day.
            object result = new DateTimeParser(now.GetYear(), now.GetMonth(), now.GetDay());
            return result;
        }
    }
    internal class CurrentTimeFunction : ScalarFunction
    {
        public CurrentTimeFunction() : base("CURRENT_TIME", 17, 0, 0)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParser now = DateTimeParser.Now();
            // The connection option read from the context's data source chooses the result type:
            // true gives a TimeOfDay, false (the default) a DateTimeParser built from ticks.
            bool useTimeOfDay = EvaluateBool(context.GetDataSource(), ConnectionOption.Time, false);
            if (useTimeOfDay)
            {
                return TimeOfDay.FromHmsMilliseconds(now.GetHour(), now.GetMinute(), now.GetSecond(), now.GetMillisecond());
            }
            int hour = now.GetHour() % 24;
            // Ticks are 100-nanosecond units, 10,000,000 per second and 10,000 per millisecond.
            // For 13:05:07.250 the sum is 468,000,000,000 + 3,000,000,000 + 70,000,000 + 2,500,000
            // = 471,072,500,000 before DataTypeNames.UtcTicks is added. The long literals make
            // each product 64-bit.
            long ticks = hour * 10000000L * 3600L + now.GetMinute() * 10000000L * 60L + now.GetSecond() * 10000000L + now.GetMillisecond() * 10000L + DataTypeNames.UtcTicks;
            DateTimeParser time = new DateTimeParser(ticks, false);
            // Kind 2 makes TypedValue.FormatValue format this value with the dateTimeFormat slot.
            time.SetKind(2);
            return time;
        }
    }
    internal class CurrentTimestampFunction : ScalarFunction
    {
        public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            // Returns the full current date and time, while CURRENT_DATE and CURRENT_TIME each
            // keep only part of it.
            object result = DateTimeParser.Now();
            return result;
        }
    }
    internal class DateFunction : ScalarFunction
    {
        public DateFunction() : base("DATE", 5, 1, 1)
        {
        }
        public override object Evaluate(FormulaContext context, object[] args)
        {
            ValidateArguments(args);
            DateTimeParser value = null;
            // A DateTimeParser argument is used directly; anything else goes through
            // ToDateTimeValue, and any exception it throws is swallowed so the function returns
            // null.
            if (args[0] is DateTimeParser)
            {
                value = (DateTimeParser)args[0];
            }
            else
            {
                try
                {
                    value = Functions.ToDateTimeValue(args[0], null);
                }
                catch (Exception)
                {
                }
            }
            if (value == null)
            {
                return null;
            }
            // A new value holding only year, month and day is built, so the argument itself is not
            // modified, and it is tagged with kind 1.
            value = new DateTimeParser(value.GetYear(), value.GetMonth(), value.GetDay());
            value.SetKind(1);
            return value;
        }
    }
}
