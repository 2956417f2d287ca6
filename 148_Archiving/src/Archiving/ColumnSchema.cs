/*
 * Holds column and table metadata objects, two query-tree rewriters that name and wrap columns,
 * and small support types for settings, typed lookups and error reports. The rewriters act only in
 * certain execution modes. ColumnWrapRewriter turns each ColumnInfoSource expression into a
 * ColumnWrapper with a driver-quoted name. ColumnNameRewriter gives table, view and column-wrapper
 * clauses that have no alias a generated name. ColumnDefinition, NamedValueSet, ColumnMetadata2
 * and TableSchema keep extra attributes in one flat list of alternating keys and values, which
 * AttributeHelpers builds, merges and searches with case-insensitive keys. ErrorReport is built
 * directly or through its nested builder, and when no category is given it derives one from the
 * upper 16 bits of its code.
 */
using System.Collections;
using System.Collections.Generic;

namespace Archiving
{
    /// <summary>
    /// Rewrites clauses in Select mode so that table, view and column-wrapper nodes without an
    /// alias get a name. A single counter per instance numbers the generated names across all three
    /// node kinds, so those names are distinct only within one rewriter instance.
    /// </summary>
    internal sealed class ColumnNameRewriter : ExpressionRewriter2
    {
        protected override Clause Visit(Clause clause)
        {
            // Outside Select mode every clause passes through unchanged.
            if (Mode != ExecutionMode.Select)
                return clause;

            string name;
            // A TableNode that already has an alias skips this block and reaches the later type
            // checks.
            if (clause is TableNode)
            {
                NameGenerator generator = new NameGenerator();
                if (clause.GetAlias() == null)
                {
                    // When the generator accepts the clause, the name comes from the target
                    // parameter's name after normalization. Otherwise a numbered name is used: the
                    // first fallback in a fresh rewriter is "Column0" and the next is "Column1".
                    if (generator.CanUseName(clause))
                    {
                        // The cast expects the target of an accepted unaliased TableNode to be a
                        // ParameterExpression; any other target throws InvalidCastException.
                        ParameterExpression parameter = (ParameterExpression)clause.GetTarget();
                        string parameterName = parameter.GetName();
                        name = StringHelper.Normalize(parameterName, 2);
                    }
                    else
                        name = string.Concat("Column", nextColumn++);
                    TableNode table = (TableNode)clause;
                    // A new node carrying the chosen name and the same target parameter is
                    // returned, and the original clause is left as it was.
                    return new TableNode(name, (ParameterExpression)table.GetTarget());
                }
            }

            // Views and column wrappers never try the parameter name and always take the next
            // numbered name. They share the counter with tables, so a view seen after one fallback
            // table gets "Column1".
            if (clause is ViewNode && clause.GetAlias() == null)
            {
                name = string.Concat("Column", nextColumn++);
                ViewNode view = (ViewNode)clause;
                return new ViewNode(name, (ViewInfo)view.GetTarget());
            }

            if (clause is ColumnWrapper && clause.GetAlias() == null)
            {
                name = string.Concat("Column", nextColumn++);
                ColumnWrapper wrapper = (ColumnWrapper)clause;
                // The rebuilt wrapper keeps the original ColumnInfoSource target and only gains
                // the generated name.
                return new ColumnWrapper(name, (ColumnInfoSource)wrapper.GetTarget());
            }

            return clause;
        }

        /// <summary>
        /// Starts at zero and is only incremented, once for each generated "Column" name.
        /// </summary>
        private int nextColumn = 0;
    }

    /// <summary>
    /// In Select and Derived modes, replaces each ColumnInfoSource expression with a ColumnWrapper
    /// named after the source. In any other mode, and for any other expression, the base visit
    /// runs.
    /// </summary>
    internal sealed class ColumnWrapRewriter : ExpressionRewriter2
    {
        protected override Expression Visit(Expression expression)
        {
            bool wrap = expression is ColumnInfoSource && (Mode == ExecutionMode.Select || Mode == ExecutionMode.Derived);

            if (!wrap)
                return base.Visit(expression);

            // The wrapper is returned without calling base.Visit, so nothing below a
            // ColumnInfoSource is visited in these modes.
            ColumnInfoSource source = (ColumnInfoSource)expression;
            // The quoting comes from DriverProvider.GetCurrent(), so the quoted text depends on
            // the driver that is current when the rewriter runs.
            return new ColumnWrapper(DriverProvider.GetCurrent().QuoteName(source.GetName()), false, source);
        }
    }

    /// <summary>
    /// A name with an optional flat key/value list. Two sets are equal when their names match
    /// ignoring case, whatever their values.
    /// </summary>
    public sealed class NamedValueSet : NamedValueBase
    {
        private readonly string name;

        private readonly IList<string> values;

        public NamedValueSet(string name, IList<string> values)
        {
            this.name = name;
            this.values = values;
        }

        /// <summary>
        /// Returns null for a null array; otherwise it builds one set per name, each with no
        /// values. LookupValue on those sets returns null and GetKeys returns an empty array.
        /// Example: {"a","B"} gives two sets named "a" and "B".
        /// </summary>
        public static NamedValueSet[] FromNames(string[] names)
        {
            if (names == null)
                return null;

            NamedValueSet[] result = new NamedValueSet[names.Length];
            for (int i = 0; i < names.Length; i++)
                result[i] = new NamedValueSet(names[i], null);
            return result;
        }

        public string GetName()
        {
            return name;
        }

        public string LookupValue(string key)
        {
            // Keys match ignoring case, and a key without the "OTHER:" prefix also matches an
            // entry stored under "OTHER:" plus that key.
            return AttributeHelpers.FindValue(this.values, key);
        }

        public string[] GetKeys()
        {
            return AttributeHelpers.KeysOf(this.values);
        }

        /// <summary>
        /// Only the name takes part and the values list is ignored, so two sets with the same name
        /// but different values are equal.
        /// </summary>
        public override bool Equals(object other)
        {
            if (!(other is NamedValueSet))
                return false;
            NamedValueSet set = (NamedValueSet)other;
            return NamesEqual(GetName(), set.GetName());
        }

        private bool NamesEqual(string first, string second)
        {
            // A null name equals only another null name; otherwise the case-insensitive comparison
            // decides.
            if (first == null)
                return second == null;
            return StringHelper.EqualsIgnoreCase(first, second);
        }

        /// <summary>
        /// The hash comes from the name, ignoring case, as Equals compares names alone.
        /// </summary>
        public override int GetHashCode()
        {
            return name == null ? 0 : System.StringComparer.OrdinalIgnoreCase.GetHashCode(name);
        }
    }

    /// <summary>
    /// Immutable description of a result column: names, sizes, one byte of boolean flags and an
    /// optional flat attribute list. The public constructors all funnel into the protected one.
    /// Along the way they pack the booleans with AttributeHelpers.BuildFlags and turn a Hashtable
    /// of properties into the flat list.
    /// </summary>
    public class ColumnDefinition : NamedValueBase
    {
        protected readonly int ordinal;

        protected readonly string name;

        protected readonly string typeName;

        protected readonly string tableName;

        protected readonly string aliasName;

        protected readonly int precision;

        protected readonly int scale;

        protected readonly int length;

        protected readonly int digits;

        protected readonly int rank;

        /// <summary>
        /// Bit layout from BuildFlags: 1 key, 2 unique, 4 hidden, 8 read-only, 16 expression, 32
        /// unsigned, 64 auto-increment. The Is... methods each test one of these bits.
        /// </summary>
        protected readonly byte flags;

        protected readonly string collationName;

        protected readonly string remarks;

        /// <summary>
        /// Alternates key and value, for example ["SystemDataType", "int"]; it may be null.
        /// </summary>
        protected readonly IList<string> valueList;

        /// <summary>
        /// Alias-only form with ordinal -1, empty name, type and table, precision 16, length 2000
        /// and scale 0. Flags come out as 6, because unique (2) and hidden (4) are the only true
        /// booleans.
        /// </summary>
        public ColumnDefinition(string aliasName, string baseAliasName) : this(-1, "", "", "", "", aliasName, baseAliasName, 16, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Same defaults as above (ordinal -1, flags 6) but with the caller's precision and length
        /// and no base alias.
        /// </summary>
        public ColumnDefinition(string aliasName, int precision, int length) : this(-1, "", "", "", "", aliasName, null, precision, length, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Same default flags of 6, with the ordinal and table names supplied by the caller.
        /// </summary>
        public ColumnDefinition(int ordinal, string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int length) : this(ordinal, "", "", tableName, baseTableName, aliasName, baseAliasName, precision, length, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        public ColumnDefinition(string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int length) : this(-1, "", "", tableName, baseTableName, aliasName, baseAliasName, precision, length, 0, 0, false, false, false, true, true, false, false, null, null, null)
        {
        }

        /// <summary>
        /// Copies every stored field of source except the ordinal, including its flags byte and the
        /// same valueList object; no base names are passed.
        /// </summary>
        public ColumnDefinition(int ordinal, ColumnDefinition source) : this(ordinal, source.name, source.typeName, source.tableName, null, source.aliasName, null, source.precision, source.scale, source.length, source.digits, source.rank, source.flags, source.collationName, source.remarks, source.valueList)
        {
        }

        /// <summary>
        /// Uses the table name and the alias as their own base names, and reaches scale 0 through
        /// the next constructor.
        /// </summary>
        public ColumnDefinition(int ordinal, string name, string typeName, string tableName, string aliasName, int precision, int length, int digits, int rank, bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression, string collationName, string remarks, Hashtable properties) : this(ordinal, name, typeName, tableName, tableName, aliasName, aliasName, precision, length, digits, rank, isUnsigned, isAutoIncrement, isKey, isUnique, isHidden, isReadOnly, isExpression, collationName, remarks, properties)
        {
        }

        /// <summary>
        /// Passes scale 0 onward, so callers of this form cannot set a scale.
        /// </summary>
        public ColumnDefinition(int ordinal, string name, string typeName, string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int length, int digits, int rank, bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression, string collationName, string remarks, Hashtable properties) : this(ordinal, name, typeName, tableName, baseTableName, aliasName, baseAliasName, precision, 0, length, digits, rank, isUnsigned, isAutoIncrement, isKey, isUnique, isHidden, isReadOnly, isExpression, collationName, remarks, properties)
        {
        }

        /// <summary>
        /// If properties is null or empty the attribute list stays null; otherwise a new list holds
        /// its keys and values as pairs.
        /// </summary>
        public ColumnDefinition(int ordinal, string name, string typeName, string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int scale, int length, int digits, int rank, bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression, string collationName, string remarks, Hashtable properties) : this(ordinal, name, typeName, tableName, baseTableName, aliasName, baseAliasName, precision, scale, length, digits, rank, AttributeHelpers.BuildFlags(isUnsigned, isAutoIncrement, isKey, isUnique, isHidden, isReadOnly, isExpression), collationName, remarks, AttributeHelpers.MergeAttributes(null, properties))
        {
        }

        /// <summary>
        /// Takes a ready flat list and stores that same list object.
        /// </summary>
        public ColumnDefinition(int ordinal, string name, string typeName, string tableName, string aliasName, int precision, int scale, int length, int digits, int rank, bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression, string collationName, string remarks, IList<string> valueList) : this(ordinal, name, typeName, tableName, null, aliasName, null, precision, scale, length, digits, rank, AttributeHelpers.BuildFlags(isUnsigned, isAutoIncrement, isKey, isUnique, isHidden, isReadOnly, isExpression), collationName, remarks, valueList)
        {
        }

        protected ColumnDefinition(int ordinal, string name, string typeName, string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int scale, int length, int digits, int rank, byte flags, string collationName, string remarks, IList<string> valueList)
        {
            this.ordinal = ordinal;
            this.name = name;
            this.typeName = typeName;
            this.tableName = tableName;
            this.aliasName = aliasName;
            this.precision = precision;
            // Scale becomes 1 only when precision is 1 and the given scale is 0. Example:
            // (precision 1, scale 0) stores scale 1, while (1, 2) and (10, 0) keep the given
            // scale.
            bool keepScale = this.precision != 1 && this.precision != 1 || scale != 0;
            if (!keepScale)
                this.scale = 1;
            else
                this.scale = scale;
            this.length = length;
            this.digits = digits;
            this.rank = rank;
            this.flags = flags;
            this.collationName = collationName;
            this.remarks = remarks;
            this.valueList = valueList;
        }

        /// <summary>
        /// Every field comes from the arguments except the attribute list, which is taken from
        /// source as the same list object, not a copy.
        /// </summary>
        public static ColumnDefinition CreateWith(ColumnDefinition source, int ordinal, string name, string typeName, string tableName, string baseTableName, string aliasName, string baseAliasName, int precision, int scale, int length, int digits, int rank, bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression, string collationName, string remarks)
        {
            return new ColumnDefinition(ordinal, name, typeName, tableName, baseTableName, aliasName, baseAliasName, precision, scale, length, digits, rank, AttributeHelpers.BuildFlags(isUnsigned, isAutoIncrement, isKey, isUnique, isHidden, isReadOnly, isExpression), collationName, remarks, source.valueList);
        }

        /// <summary>
        /// Keeps every field of source and builds a new attribute list from source's pairs with
        /// properties merged over them, so source's own list is not changed. Base names are passed
        /// as null. When source has no list and properties is empty, the result has no list either.
        /// </summary>
        public static ColumnDefinition CloneWithProperties(ColumnDefinition source, Hashtable properties)
        {
            return new ColumnDefinition(source.ordinal, source.name, source.typeName, source.tableName, null, source.aliasName, null, source.precision, source.scale, source.length, source.digits, source.rank, source.flags, source.collationName, source.remarks, AttributeHelpers.MergeAttributes(source.valueList, properties));
        }

        public int Ordinal()
        {
            return ordinal;
        }

        public string Name()
        {
            return name;
        }

        public string TypeName()
        {
            return typeName;
        }

        public string TableName()
        {
            return tableName;
        }

        /// <summary>
        /// Returns null in this class; it is virtual, as is DefaultExpression.
        /// </summary>
        public virtual string DefaultValue()
        {
            return null;
        }

        public string AliasName()
        {
            return aliasName;
        }

        public virtual string DefaultExpression()
        {
            return null;
        }

        public int Precision()
        {
            return precision;
        }

        public int Scale()
        {
            return scale;
        }

        public int Length()
        {
            return length;
        }

        public int Digits()
        {
            return digits;
        }

        public int Rank()
        {
            return rank;
        }

        /// <summary>
        /// Returns null without an attribute list; otherwise returns the value stored under
        /// "SystemDataType" or "OTHER:SystemDataType", matched ignoring case.
        /// </summary>
        public virtual string SystemType()
        {
            if (valueList == null)
                return null;
            return LookupValue("SystemDataType");
        }

        public bool IsUnsigned()
        {
            return (flags & 32) != 0;
        }

        public bool IsAutoIncrement()
        {
            return (flags & 64) != 0;
        }

        public bool IsKey()
        {
            return (flags & 1) != 0;
        }

        public bool IsUnique()
        {
            return (flags & 2) != 0;
        }

        public bool IsHidden()
        {
            return (flags & 4) != 0;
        }

        public bool IsReadOnly()
        {
            return (flags & 8) != 0;
        }

        public bool IsExpression()
        {
            return (flags & 16) != 0;
        }

        public string CollationName()
        {
            return collationName;
        }

        public string Remarks()
        {
            return remarks;
        }

        public string LookupValue(string key)
        {
            return AttributeHelpers.FindValue(valueList, key);
        }

        public string[] GetKeys()
        {
            return AttributeHelpers.KeysOf(valueList);
        }

        /// <summary>
        /// Returns the stored list object itself, not a copy; AttributeHelpers.ValueListOf reads
        /// the list this way.
        /// </summary>
        internal IList<string> GetValueList()
        {
            return valueList;
        }
    }

    internal class SchemaOptionsBase
    {
    }

    internal class SchemaOptionsExtension
    {
    }

    /// <summary>
    /// A numeric code paired with an optional target type. The two shared instances, Unknown (code
    /// 0) and Known (code 1), both have no type.
    /// </summary>
    internal class ValueKind
    {
        public readonly int Code;

        public readonly System.Type TargetType;

        public ValueKind(int code, System.Type targetType)
        {
            Code = code;
            TargetType = targetType;
        }

        public static ValueKind Unknown = new ValueKind(0, null);

        public static ValueKind Known = new ValueKind(1, null);
    }

    /// <summary>
    /// Reads and writes settings as string properties of one connection, converting the strings
    /// when reading.
    /// </summary>
    internal class SettingsAdapter : ISettingsStore
    {
        private DbConnection2 connection;

        public SettingsAdapter(DbConnection2 connection)
        {
            this.connection = connection;
        }

        public string ResolveKey(string key)
        {
            return connection.GetConnectionProperty(key);
        }

        /// <summary>
        /// Unlike ReadInt this has no exception handling, so StringUtil.ToBoolean alone decides
        /// what an absent or unparsable value gives.
        /// </summary>
        public bool ReadBool(string key, bool defaultValue)
        {
            return StringUtil.ToBoolean(ResolveKey(key), defaultValue);
        }

        /// <summary>
        /// Any exception from the lookup or the conversion gives defaultValue, so a failing read
        /// cannot be told apart from a missing setting.
        /// </summary>
        public int ReadInt(string key, int defaultValue)
        {
            try
            {
                return StringUtil.ToInt32(ResolveKey(key), defaultValue);
            }
            catch (System.Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Failures while setting the property are swallowed, so the caller gets no sign that the
        /// write did not happen.
        /// </summary>
        public void WriteString(string key, string value)
        {
            try
            {
                connection.SetConnectionProperty(key, value);
            }
            catch (System.Exception)
            {
            }
        }

        public DbConnection2 GetStore()
        {
            return connection;
        }
    }

    /// <summary>
    /// A Hashtable with typed read and swap helpers. Swap writes through a synchronized wrapper
    /// over this same table, while Fetch reads the table directly.
    /// </summary>
    internal class SyncHashtable<TKey, TValue> : Hashtable
    {
        private readonly Hashtable synchronizedView;

        public SyncHashtable()
        {
            // Hashtable.Synchronized returns a wrapper whose writes take a lock and land in this
            // instance, so both views share one set of entries.
            synchronizedView = Hashtable.Synchronized((Hashtable)this);
        }

        public TValue Fetch(TKey key)
        {
            // For a missing key the Hashtable indexer yields null. The cast then gives null for
            // reference types and throws for non-nullable value types.
            return (TValue)base[key];
        }

        /// <summary>
        /// Returns the previous value for the key, or default(TValue) when there was none or it was
        /// null. Example: Swap("a", x) on an empty table stores x and returns default; a second
        /// Swap("a", y) returns x.
        /// </summary>
        public virtual TValue Swap(TKey key, TValue value)
        {
            object previous = base[key];

            synchronizedView[key] = value;

            if (previous != null)
                return (TValue)previous;
            return default(TValue);
        }

        /// <summary>
        /// Builds a new SyncHashtable and adds each entry; the copy holds the same key and value
        /// objects, not deep copies.
        /// </summary>
        public override object Clone()
        {
            SyncHashtable<TKey, TValue> copy = new SyncHashtable<TKey, TValue>();

            IDictionaryEnumerator entries = GetEnumerator();
            while (entries.MoveNext())
                copy.Add(entries.Key, entries.Value);
            return copy;
        }
    }

    /// <summary>
    /// A SyncHashtable linked to an optional parent scope, so scopes form a chain that ends at a
    /// scope with no parent.
    /// </summary>
    internal class ScopedHashtable : SyncHashtable<string, object>
    {
        private readonly ScopedHashtable parent;

        public ScopedHashtable(ScopedHashtable parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Follows parent links to the top, and a scope without a parent is its own root. The
        /// parent is fixed at construction to an object that already exists, so the chain cannot
        /// loop.
        /// </summary>
        public ScopedHashtable GetRootScope()
        {
            ScopedHashtable scope = this;
            while (scope.parent != null)
                scope = scope.parent;
            return scope;
        }
    }

    /// <summary>
    /// Immutable column description in which the nullable fields hold null for unknown values.
    /// </summary>
    internal class ColumnInfo
    {
        public readonly int Ordinal;

        public readonly int Width;

        public readonly int Position;

        public readonly int Length;

        public readonly int Rank;

        public readonly string Name;

        public readonly string Caption;

        public readonly string Label;

        public readonly string Description;

        public readonly string Comment;

        public readonly int? MinValue;

        public readonly int? MaxValue;

        public readonly int? Precision;

        public readonly int? Scale;

        public readonly int? Size;

        public readonly bool? IsNullable;

        public readonly bool? IsKey;

        public readonly bool? IsIdentity;

        public readonly bool? IsHidden;

        /// <summary>
        /// Uses ordinal as the width and leaves size null; for example, ordinal 3 gives Width 3.
        /// </summary>
        public ColumnInfo(string name, int ordinal, int position, string label, string description, string comment, int length, bool? isNullable, int rank, bool? isKey, bool? isIdentity, bool? isHidden, string caption, int? minValue, int? maxValue, int? precision, int? scale) : this(name, ordinal, position, label, description, comment, length, isNullable, rank, isKey, isIdentity, isHidden, caption, minValue, maxValue, ordinal, precision, scale, null)
        {
        }

        public ColumnInfo(string name, int ordinal, int position, string label, string description, string comment, int length, bool? isNullable, int rank, bool? isKey, bool? isIdentity, bool? isHidden, string caption, int? minValue, int? maxValue, int width, int? precision, int? scale, int? size)
        {
            Name = name;
            Ordinal = ordinal;
            Position = position;
            Label = label;
            Description = description;
            Comment = comment;
            Length = length;
            IsNullable = isNullable;
            Rank = rank;
            IsKey = isKey;
            IsIdentity = isIdentity;
            IsHidden = isHidden;
            Caption = caption;
            MinValue = minValue;
            MaxValue = maxValue;
            Width = width;
            Precision = precision;
            Scale = scale;
            Size = size;
        }
    }

    /// <summary>
    /// Typed access to values keyed by ContextKey. Each getter checks the runtime type and returns
    /// its default when the key is missing or the value has another type.
    /// </summary>
    internal class TypedValueBag
    {
        /// <summary>
        /// Returns this for chaining. The first value stored under a key is kept: Put(k, "a") then
        /// Put(k, "b") leaves "a".
        /// </summary>
        public TypedValueBag Put(ContextKey key, object value)
        {
            Store(key, value);
            return this;
        }

        public string GetString(ContextKey key)
        {
            return GetStringOr(key, "");
        }

        /// <summary>
        /// A string is returned as is, and a string array is joined through StringUtil.Join with a
        /// comma separator. Any other type gives defaultValue.
        /// </summary>
        public string GetStringOr(ContextKey key, string defaultValue)
        {
            object value = Lookup(key);
            if (value is string)
                return (string)value;
            if (value is string[])
                return StringUtil.Join(",", (string[])value, true);
            return defaultValue;
        }

        public string[] GetStringArray(ContextKey key)
        {
            return GetStringArrayOr(key, new string[0]);
        }

        /// <summary>
        /// Only an actual string[] is returned; a single string stored under the key gives
        /// defaultValue, not a one-element array.
        /// </summary>
        public string[] GetStringArrayOr(ContextKey key, string[] defaultValue)
        {
            object value = Lookup(key);
            if (value is string[])
                return (string[])value;
            return defaultValue;
        }

        public bool GetBool(ContextKey key)
        {
            return GetBoolOr(key, false);
        }

        public bool GetBoolOr(ContextKey key, bool defaultValue)
        {
            object value = Lookup(key);
            if (value is bool)
                return (bool)value;
            return defaultValue;
        }

        /// <summary>
        /// The default is -1, so a missing key and a stored -1 look the same. A boxed long or short
        /// also yields -1, because only int passes the type test.
        /// </summary>
        public int GetInt(ContextKey key)
        {
            return GetIntOr(key, -1);
        }

        public int GetIntOr(ContextKey key, int defaultValue)
        {
            object value = Lookup(key);
            if (value is int)
                return (int)value;
            return defaultValue;
        }

        public object GetObject(ContextKey key)
        {
            return Lookup(key);
        }

        /// <summary>
        /// Lookup returns null both for a missing key and for a stored null, so both cases give
        /// defaultValue.
        /// </summary>
        public object GetObjectOr(ContextKey key, object defaultValue)
        {
            object value = Lookup(key);
            if (value == null)
                return defaultValue;
            return value;
        }

        private void Store(ContextKey key, object value)
        {
            // An existing key is left untouched, which is what makes the first Put win.
            if (!values.ContainsKey(key))
                values.Set(key, value);
        }

        private object Lookup(ContextKey key)
        {
            if (values.ContainsKey(key))
                return values.Get(key);
            return null;
        }

        private KeyedStore<ContextKey, object> values = new KeyedStore<ContextKey, object>();
    }

    internal class BitFieldHelper
    {
        public static int HighWord(int value)
        {
            // Shifts right 16 bits and then masks to the low 16, since >> binds tighter than &.
            // For example, 0x00030005 gives 3, and a negative input still yields a value in
            // 0..65535.
            return value >> 16 & 0xffff;
        }
    }

    /// <summary>
    /// An error with a category, code, message, source location and string details. Constructors
    /// that take no location record the caller of the constructor through CallerLocation(1).
    /// </summary>
    internal class ErrorReport
    {
        private ErrorCode category;

        private int code;

        private string message;

        private string location;

        private KeyedStore<string, string> details = new KeyedStore<string, string>();

        public ErrorReport(ErrorCode category, int code, string message, string location)
        {
            this.category = category;
            this.code = code;
            this.message = message;
            this.location = location;
        }

        /// <summary>
        /// The location argument is evaluated in this constructor, so CallerLocation(1) skips this
        /// frame and points at the code that wrote new ErrorReport(...).
        /// </summary>
        public ErrorReport(ErrorCode category, int code, string message) : this(category, code, message, CallerLocation(1))
        {
        }

        /// <summary>
        /// The category comes from the code's upper 16 bits, so any code below 0x10000 gives
        /// Unknown.
        /// </summary>
        public ErrorReport(int code, string message) : this(CategoryFromCode(code), code, message, CallerLocation(1))
        {
        }

        public ErrorReport(ErrorCode category, string message) : this(category, 0, message, CallerLocation(1))
        {
        }

        public ErrorReport(string message) : this(ErrorCode.General, 0, message, CallerLocation(1))
        {
        }

        /// <summary>
        /// Maps the upper 16 bits of code: 1 Network, 2 Security, 3 Query, 4 Configuration, 6 Data.
        /// Anything else, including 0 and 5, gives Unknown. Example: 0x00020011 has high word 2, so
        /// it maps to Security.
        /// </summary>
        public static ErrorCode CategoryFromCode(int code)
        {
            ErrorCode category;
            switch (BitFieldHelper.HighWord(code))
            {
                case 1:
                    category = ErrorCode.Network;
                    break;
                case 2:
                    category = ErrorCode.Security;
                    break;
                case 3:
                    category = ErrorCode.Query;
                    break;
                case 4:
                    category = ErrorCode.Configuration;
                    break;
                case 6:
                    category = ErrorCode.Data;
                    break;
                default:
                    category = ErrorCode.Unknown;
                    break;
            }
            return category;
        }

        /// <summary>
        /// Frame 0 is this method, so frameIndex = skipFrames + 1 skips it plus skipFrames callers;
        /// with 1, the result describes the caller's caller. Returns null when the stack is not
        /// that deep. File name and line are filled in only when debug symbols are available.
        /// </summary>
        public static string CallerLocation(int skipFrames)
        {
            int frameIndex = skipFrames + 1;
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(true);

            if (trace.FrameCount <= frameIndex)
                return null;

            System.Diagnostics.StackFrame frame = trace.GetFrame(frameIndex);
            string format = "  at {0}.{1} ({2}:{3})";
            object[] arguments = new object[4];
            arguments[0] = frame.GetMethod().DeclaringType.FullName;
            arguments[1] = frame.GetMethod().Name;
            arguments[2] = frame.GetFileName();
            arguments[3] = frame.GetFileLineNumber();
            return StringUtil.Format(format, false, arguments);
        }

        /// <summary>
        /// Returns the first line of the exception's stack trace, trimmed. If the trace has no
        /// newline the whole trace is returned untrimmed, and the result is null when the exception
        /// carries no trace, as for one never thrown.
        /// </summary>
        public static string FirstStackLine(System.Exception exception)
        {
            string line = null;
            string stackTrace = exception.StackTrace;

            if (!string.IsNullOrEmpty(stackTrace))
            {
                line = stackTrace;
                int end = line.IndexOf('\n');
                if (end != -1)
                    line = line.Substring(0, end).Trim();
            }
            return line;
        }

        /// <summary>
        /// The builder starts from this empty report and fills in its fields itself.
        /// </summary>
        protected ErrorReport()
        {
        }

        public ErrorCode Category()
        {
            return category;
        }

        public int Code()
        {
            return code;
        }

        public string Message()
        {
            return message;
        }

        public string Location()
        {
            return location;
        }

        public string GetDetail(string key)
        {
            if (details.ContainsKey(key))
                return details.Get(key);
            return null;
        }

        public ICollection<string> DetailKeys()
        {
            return details.GetKeys();
        }

        /// <summary>
        /// Writes "Category [hex code] message", with the code part left out when code is 0, then
        /// the location on a new line if present. With includeDetails, each detail follows on its
        /// own line as "key: value", indented two spaces.
        /// </summary>
        public void WriteTo(HtmlWriter writer, bool includeDetails)
        {
            writer.Append(Category().ToString());

            if (code != 0)
                writer.Append(" [").Append(StringUtil.ToHex((long)Code(), false)).Append("]");
            writer.Append(" ").Append(Message());
            if (location != null)
                writer.Append("\r\n").Append(Location());

            if (!includeDetails)
                return;

            foreach (string key in DetailKeys())
            {
                string value = details.Get(key);
                // A value containing a line break is Base64-encoded behind "(encoded) " so that
                // each detail stays on one output line. If encoding throws FormatException, the
                // raw value is written.
                if (value.Contains("\r") || value.Contains("\n"))
                {
                    try
                    {
                        value = "(encoded) " + StringUtil.Base64Encode(value);
                    }
                    catch (System.FormatException)
                    {
                    }
                }
                writer.Append("\r\n").Append("  ");
                writer.Append(key).Append(": ").Append(value);
            }
        }

        /// <summary>
        /// Returns a builder rather than a report, so the caller can add details before Build. It
        /// starts as General with code 0 and the exception's message, and a LogException also adds
        /// its category as the "exception.code" detail.
        /// </summary>
        public static ErrorReport.ErrorReportBuilder FromException(System.Exception exception)
        {
            string stackLine = FirstStackLine(exception);
            ErrorReport.ErrorReportBuilder builder = new ErrorReport.ErrorReportBuilder().SetCategory(ErrorCode.General).SetCode(0).SetMessage(StringUtil.GetExceptionMessage(exception));
            if (exception is LogException)
                builder.AddDetailIfNotNull("exception.code", ((LogException)exception).GetCategory());
            // Without a usable stack line the location stays the one the builder captured, which
            // is the frame inside FromException that created it.
            if (!StringUtil.IsBlank(stackLine))
                builder.SetLocation(stackLine);
            return builder;
        }

        /// <summary>
        /// Fills one ErrorReport in place. codeSet and categorySet record what the caller chose, so
        /// that Build can fill in the rest.
        /// </summary>
        public sealed class ErrorReportBuilder
        {
            private ErrorReport report;

            private bool codeSet;

            private bool categorySet;

            public ErrorReportBuilder()
            {
                report = new ErrorReport();
                // CallerLocation(1) from here points at the code that created the builder.
                report.location = ErrorReport.CallerLocation(1);
            }

            public ErrorReport.ErrorReportBuilder SetLocation(string location)
            {
                report.location = location;
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetCategory(ErrorCode category)
            {
                categorySet = true;
                report.category = category;
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetCode(int code)
            {
                codeSet = true;
                report.code = code;
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetMessage(string message)
            {
                report.message = message;
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetFormattedMessage(string format, params object[] arguments)
            {
                report.message = StringUtil.Format(format, true, arguments);
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetResourceMessage(ErrorMessageBase resources, string key, params object[] arguments)
            {
                report.message = HttpConstants.FormatMessage(resources, key, arguments);
                return this;
            }

            public ErrorReport.ErrorReportBuilder SetResourceKeyMessage(ResourceKeyProvider resources, string key)
            {
                // The resource string is fetched with no arguments and used as the message without
                // further formatting.
                return SetMessage(resources.GetString(key, new object[0]));
            }

            public ErrorReport.ErrorReportBuilder SetResourceFormattedMessage(ResourceKeyProvider resources, string key, params object[] arguments)
            {
                // The resource string is fetched unformatted and then formatted with the given
                // arguments through SetFormattedMessage.
                return SetFormattedMessage(resources.GetString(key, new object[0]), arguments);
            }

            /// <summary>
            /// A null value is skipped, so any detail already stored under the key is kept.
            /// </summary>
            public ErrorReport.ErrorReportBuilder AddDetailIfNotNull(string key, string value)
            {
                if (value != null)
                    report.details.Set(key, value);
                return this;
            }

            /// <summary>
            /// Values that StringUtil.IsBlank reports as blank are skipped as well.
            /// </summary>
            public ErrorReport.ErrorReportBuilder AddDetailIfNotEmpty(string key, string value)
            {
                if (!StringUtil.IsBlank(value))
                    report.details.Set(key, value);
                return this;
            }

            /// <summary>
            /// Without SetCode the code is 0. Without SetCategory the category is General for code
            /// 0 and is otherwise derived from the code, so SetCode(0x40002) alone gives
            /// Configuration. Build returns the builder's own report, so later setter calls still
            /// change it.
            /// </summary>
            public ErrorReport Build()
            {
                if (!codeSet)
                {
                    report.code = 0;
                }
                if (!categorySet)
                {
                    if (report.code == 0)
                        report.category = ErrorCode.General;
                    else
                        report.category = ErrorReport.CategoryFromCode(report.code);
                }
                return report;
            }

            /// <summary>
            /// Returns the report without the defaults that Build applies.
            /// </summary>
            public ErrorReport GetReport()
            {
                return report;
            }

            private static object[] EmptyArguments = new object[0];
        }
    }

    /// <summary>
    /// Immutable column metadata whose extra attributes are a flat key/value list searched through
    /// AttributeHelpers.
    /// </summary>
    internal sealed class ColumnMetadata2 : NamedValueBase
    {
        private readonly string name;

        private readonly string nativeType;

        private readonly string clrType;

        private readonly string catalog;

        private readonly string schema;

        private readonly string collation;

        private readonly string description;

        private readonly string defaultValue;

        private readonly string comment;

        private readonly string sqlType;

        private readonly short typeCode;

        private readonly int length;

        private readonly IList<string> attributes;

        public ColumnMetadata2(short typeCode, string name, string nativeType, string clrType, string catalog, string schema, string collation, string description, string defaultValue, string comment, string sqlType, int length, IList<string> attributes)
        {
            this.typeCode = typeCode;
            this.name = name;
            this.nativeType = nativeType;
            this.clrType = clrType;
            this.catalog = catalog;
            this.schema = schema;
            this.collation = collation;
            this.description = description;
            this.defaultValue = defaultValue;
            this.comment = comment;
            this.sqlType = sqlType;
            this.length = length;
            this.attributes = attributes;
        }

        public short GetTypeCode()
        {
            return typeCode;
        }

        public string GetName()
        {
            return name;
        }

        public string GetNativeType()
        {
            return nativeType;
        }

        public string GetClrType()
        {
            return clrType;
        }

        public string GetCatalog()
        {
            return catalog;
        }

        public string GetSchema()
        {
            return schema;
        }

        public string GetCollation()
        {
            return collation;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetDefaultValue()
        {
            return defaultValue;
        }

        public string GetComment()
        {
            return comment;
        }

        public string GetSqlType()
        {
            return sqlType;
        }

        public string FindAttribute(string key)
        {
            // Uses the same case-insensitive, "OTHER:"-aware lookup as
            // ColumnDefinition.LookupValue. Returns null when attributes is null or the key is
            // absent.
            return AttributeHelpers.FindValue(attributes, key);
        }

        public string[] AttributeNames()
        {
            return AttributeHelpers.KeysOf(attributes);
        }
    }

    internal class DiagnosticSettings
    {
    }

    internal class DiagnosticHelper
    {
    }

    /// <summary>
    /// Immutable table or view description, exposed through both public fields and getters.
    /// </summary>
    internal sealed class TableSchema : NamedValueBase
    {
        public readonly string schemaName;

        public readonly string tableName;

        public readonly string viewName;

        public readonly string catalogName;

        public readonly string remarks;

        public readonly string collation;

        public readonly bool isUnique;

        public readonly bool isReadOnly;

        public readonly int columnCount;

        public readonly int ordinalValue;

        public readonly IList<string> attributes;

        public TableSchema(string schemaName, string tableName, string viewName, string catalogName, string remarks, bool isUnique, bool isReadOnly, int columnCount, string collation, int ordinalValue, IList<string> attributes)
        {
            this.schemaName = schemaName;
            this.tableName = tableName;
            this.viewName = viewName;
            this.catalogName = catalogName;
            this.remarks = remarks;
            this.isUnique = isUnique;
            this.isReadOnly = isReadOnly;
            this.columnCount = columnCount;
            this.collation = collation;
            this.ordinalValue = ordinalValue;
            this.attributes = attributes;
        }

        /// <summary>
        /// Every value comes from the arguments except the attribute list, which is source's same
        /// list object.
        /// </summary>
        public static TableSchema CloneWithChanges(TableSchema source, string schemaName, string tableName, string viewName, string catalogName, string remarks, bool isUnique, bool isReadOnly, int columnCount, string collation, int ordinalValue)
        {
            return new TableSchema(schemaName, tableName, viewName, catalogName, remarks, isUnique, isReadOnly, columnCount, collation, ordinalValue, source.attributes);
        }

        public string GetSchemaName()
        {
            return schemaName;
        }

        public string GetTableName()
        {
            return tableName;
        }

        public string GetViewName()
        {
            return viewName;
        }

        public string GetCatalogName()
        {
            return catalogName;
        }

        public string GetRemarks()
        {
            return remarks;
        }

        public int GetColumnCount()
        {
            return columnCount;
        }

        public string GetCollation()
        {
            return collation;
        }

        public bool IsUnique()
        {
            return isUnique;
        }

        public bool IsReadOnly()
        {
            return isReadOnly;
        }

        public int GetOrdinal()
        {
            return ordinalValue;
        }

        public string FindAttribute(string key)
        {
            return AttributeHelpers.FindValue(attributes, key);
        }

        public string[] AttributeNames()
        {
            return AttributeHelpers.KeysOf(attributes);
        }
    }

    /// <summary>
    /// Every attribute list here is flat: a key at each even index and its value at the index right
    /// after it.
    /// </summary>
    internal class AttributeHelpers
    {
        /// <summary>
        /// Copies existing into a new list, then applies each property. If existing had entries and
        /// already holds the key (ignoring case, with no "OTHER:" fallback), the value is
        /// overwritten in place; otherwise the pair is appended. Returns null only when existing is
        /// null and properties is null or empty. Example: ["Size","10"] merged with {size:"12",
        /// Mode:"x"} gives ["Size","12","Mode","x"].
        /// </summary>
        public static IList<string> MergeAttributes(IList<string> existing, Hashtable properties)
        {
            // An existing list that is empty counts as having no entries, so properties are
            // appended without any lookups.
            bool hasExisting = existing != null && existing.Count > 0;

            ItemList2<string> merged = null;
            if (existing != null)
            {
                int count = existing.Count;
                merged = new ItemList2<string>(count);
                for (int i = 0; i < count; i++)
                    merged.Add(existing[i]);
            }

            if (properties != null && properties.Count > 0)
            {
                if (existing == null)
                    merged = new ItemList2<string>(properties.Count * 2);

                // Keys and values are cast to string, so a Hashtable holding other key types, or
                // non-null values of other types, makes this throw InvalidCastException.
                ArrayList keys = new ArrayList(properties.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    string key = (string)keys[i];
                    string value = (string)properties[key];
                    if (hasExisting)
                    {
                        int index = IndexOfKey(merged, key, false);
                        if (index > -1)
                        {
                            // index points at the key, and the value sits right after it.
                            merged[index + 1] = value;
                            continue;
                        }
                    }
                    merged.Add(key);
                    merged.Add(value);
                }
            }
            return merged;
        }

        /// <summary>
        /// Returns the value after the first key matching ignoring case, retrying with the "OTHER:"
        /// prefix. Returns null when pairs or key is null or when nothing matches.
        /// </summary>
        public static string FindValue(IList<string> pairs, string key)
        {
            if (pairs == null)
                return null;
            int index = IndexOfKey(pairs, key, true);
            if (index > -1)
                return pairs[index + 1];
            return null;
        }

        public static IList<string> ValueListOf(ColumnDefinition definition)
        {
            if (definition == null)
                return null;
            return definition.GetValueList();
        }

        /// <summary>
        /// Returns the keys from the even positions, for example ["a","1","b","2"] gives {"a","b"}.
        /// A null list gives the shared empty array, so callers never get null.
        /// </summary>
        public static string[] KeysOf(IList<string> pairs)
        {
            string[] keys = null;
            if (pairs != null)
            {
                keys = new string[pairs.Count / 2];
                for (int i = 0; i < pairs.Count; i += 2)
                    keys[i / 2] = pairs[i];
            }
            return keys == null ? EmptyKeys : keys;
        }

        /// <summary>
        /// Rebuilds a flat list from any NamedValueBase by asking for its keys and looking each one
        /// up, so the values follow that type's own lookup rules.
        /// </summary>
        public static IList<string> PairsOf(NamedValueBase source)
        {
            string[] keys = source.GetKeys();

            List<string> pairs = new List<string>(keys.Length * 2);

            foreach (string key in keys)
            {
                pairs.Add(key);
                pairs.Add(source.LookupValue(key));
            }
            return pairs;
        }

        /// <summary>
        /// Packs the seven booleans into one byte, using the bit values that the ColumnDefinition
        /// flag methods read. For example, key and read-only give 1 | 8 = 9.
        /// </summary>
        public static byte BuildFlags(bool isUnsigned, bool isAutoIncrement, bool isKey, bool isUnique, bool isHidden, bool isReadOnly, bool isExpression)
        {
            byte flags = 0;
            if (isKey)
                flags |= 1;
            if (isUnique)
                flags |= 2;
            if (isHidden)
                flags |= 4;
            if (isReadOnly)
                flags |= 8;
            if (isExpression)
                flags |= 16;
            if (isUnsigned)
                flags |= 32;
            if (isAutoIncrement)
                flags |= 64;
            return flags;
        }

        /// <summary>
        /// Null input gives an empty array. Elements that are already ColumnMetadata are reused,
        /// and the others are converted with their table name and alias also passed as the base
        /// names.
        /// </summary>
        public static ColumnMetadata[] ToDescriptors(ColumnDefinition[] definitions)
        {
            if (definitions == null)
                return new ColumnMetadata[0];

            ColumnMetadata[] descriptors = new ColumnMetadata[definitions.Length];
            for (int i = 0; i < definitions.Length; i++)
            {
                object definition = definitions[i];
                if (definition is ColumnMetadata)
                    descriptors[i] = (ColumnMetadata)definition;
                else
                    descriptors[i] = ColumnMetadata.FromDefinition(definitions[i].Ordinal(), definitions[i].TableName(), definitions[i].TableName(), definitions[i].AliasName(), definitions[i].AliasName(), definitions[i]);
            }
            return descriptors;
        }

        /// <summary>
        /// Scans only the even positions. When nothing matches and tryOtherPrefix is set, it
        /// retries once with "OTHER:" in front of the key, passing false so there is no further
        /// retry. Example: key "size" against ["OTHER:Size","10"] fails the first scan and matches
        /// index 0 on the retry.
        /// </summary>
        private static int IndexOfKey(IList<string> pairs, string key, bool tryOtherPrefix)
        {
            if (pairs == null || key == null)
                return -1;

            int count = pairs.Count;
            for (int i = 0; i < count; i += 2)
            {
                if (key.Equals(pairs[i], System.StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            // A key that already starts with "OTHER:" is not prefixed again.
            if (tryOtherPrefix && !HasPrefix(key, "OTHER:"))
                return IndexOfKey(pairs, "OTHER:" + key, false);
            return -1;
        }

        /// <summary>
        /// True only when value is longer than prefix, contains a colon and starts with prefix
        /// ignoring case. The bare string "OTHER:" therefore counts as not prefixed.
        /// </summary>
        private static bool HasPrefix(string value, string prefix)
        {
            if (value == null || prefix == null)
                return false;
            if (value.Length <= prefix.Length)
                return false;
            if (value.IndexOf(":") == -1)
                return false;
            return value.StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase);
        }

        private static string[] EmptyKeys = new string[0];
    }
}
