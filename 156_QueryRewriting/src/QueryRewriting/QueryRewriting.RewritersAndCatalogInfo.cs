/*
 * Holds query-tree rewriters plus the metadata and configuration holders used alongside them. Each
 * rewriter subclasses SqlTreeRewriter and overrides one or two hooks, reading the inherited
 * clauseKind or parentNode. Anything a rewriter leaves alone goes back to the base hook so
 * traversal continues. Next to them sit an identifier interning cache, immutable catalog, column
 * and type descriptions, typed option lookups where the first stored value wins, and hash maps
 * that chain lookups through parent scopes. Column descriptions funnel every public constructor
 * into one protected constructor that stores seven booleans as a flag byte.
 */
using System;

namespace QueryRewriting
{
    /// <summary>
    /// Decides per ORDER BY item whether to keep it or return null in its place.
    /// </summary>
    internal sealed class OrderByRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Returns the item unchanged, or null in two cases: the sort key is a one-constant call of
        /// a function NameNormalizer flags as special, or its scope has kind Null. A plain column
        /// reference is first resolved through the parent node's items, so an alias is judged by
        /// the expression it names.
        /// </summary>
        protected override OrderItem RewriteOrderBy (OrderItem item)
        {
            Expression expression = item.GetExpression();
            string name;
            ExpressionList < Expression2 > matches;
            ColumnSetNode columns;
            ProcedureCall call;
            ExpressionList < Expression2 > arguments;

            // Resolution needs exactly one match, and that match must have a scope. Zero matches,
            // several matches (a wildcard in the list also matches) or an unscoped match keep the
            // item as written.
            if (expression is ColumnReference)
            {
                name = ((ColumnReference)expression).GetName();
                // SetName must come before Collect because the matcher reads the stored name while
                // validating each item.
                aliasMatcher.SetName(name);
                matches = new ExpressionList < Expression2 > ();
                NameNormalizer.Collect < Expression2 > (parentNode.GetItems(), matches, (IValidator < Expression2 >)aliasMatcher);

                if (matches.GetCount() != 1 || !matches.Get(0).HasScope())
                {
                    return (item);
                }

                // From here on the aliased inner expression is tested, not the reference itself.
                expression = matches.Get(0).GetInnerExpression();
            }

            columns = null;

            if (expression is ProcedureCall)
            {
                columns = ((ProcedureCall)expression).GetColumns();
            }
            else if (expression is ProcedureCallNode)
            {
                // The node's inner expression is cast to ProcedureCall, so any other inner type
                // throws InvalidCastException.
                call = (ProcedureCall)((ProcedureCallNode)expression).GetInnerExpression();
                columns = call.GetColumns();
            }

            // Example: a special function called with a single constant argument yields null. The
            // same function with two arguments, or with a non-constant argument, falls through to
            // the scope test below.
            if (columns != null && NameNormalizer.IsSpecialFunction(((QueryNode)columns).GetName()))
            {
                arguments = columns.GetItems();

                if (arguments.GetCount() == 1 && NameNormalizer.IsConstant(arguments.Get(0)))
                {
                    return (null);
                }
            }

            // Applies to every expression, including calls that got past the special-function
            // test.
            if (expression.HasScope() && expression.GetScope().GetKind() == ValueKind.Null)
            {
                return (null);
            }

            return (item);
        }

        public OrderByRewriter()
        {
        }

        /// <summary>
        /// The matcher belongs to each rewriter instance and keeps the name between SetName and
        /// Collect.
        /// </summary>
        private OrderByRewriter.AliasMatcher < Expression2 > aliasMatcher = new OrderByRewriter.AliasMatcher < Expression2 > ();

        /// <summary>
        /// Validator handed to NameNormalizer.Collect; its name is replaced before each lookup.
        /// </summary>
        private sealed class AliasMatcher < TItem > : IValidator < TItem > where TItem : Expression2
        {
            private string name;

            public void SetName (string value)
            {
                this.name = value;
            }

            /// <summary>
            /// Returns 0 to accept and -1 to reject. Null is rejected, a case-insensitive name
            /// match is accepted, and any WildcardExpression is accepted whatever its name.
            /// </summary>
            public int Validate2222 (TItem item)
            {
                int result;

                if (item == null)
                {
                    result = -1;
                }
                else if (StringUtil2.EqualsIgnoreCase(this.name, item.GetName()))
                {
                    result = 0;
                }
                else if ((object)item is WildcardExpression)
                {
                    result = 0;
                }
                else
                {
                    result = -1;
                }

                return (result);
            }

            public AliasMatcher()
            {
            }
        }
    }
    /// <summary>
    /// Rewrites CASE calls in the select list and in conditions so they are compared against the
    /// literal 1.
    /// </summary>
    internal sealed class CaseConditionRewriter : SqlTreeRewriter
    {
        /// <summary>
        /// Acts only in the Select clause, on a CASE call whose argument count is even and non-zero
        /// and whose last argument is a BinaryExpression. Such a call gets two numeric literals
        /// appended, 1 then 0. Example: arguments [a, b = c] become [a, b = c, 1, 0], while an odd
        /// count such as [a, b, c] is left alone. The base hook runs on the expression either way.
        /// </summary>
        protected override Expression2 RewriteExpression (Expression2 expression)
        {
            AliasedColumn caseCall;
            ExpressionList < Expression > arguments;
            Expression last;
            Expression2 result;

            if (clauseKind == ResolveMode.Select && IsCaseExpression(expression))
            {
                caseCall = (AliasedColumn)expression;
                arguments = caseCall.GetArguments();

                if (arguments.GetCount() > 0 && arguments.GetCount() % 2 == 0)
                {
                    last = arguments.Get(arguments.GetCount() - 1);

                    if (last is BinaryExpression)
                    {
                        arguments.Add(new VariableExpression(ValueKind.Number, "1"));
                        arguments.Add(new VariableExpression(ValueKind.Number, "0"));
                    }
                }
            }

            result = base.RewriteExpression(expression);
            return (result);
        }

        /// <summary>
        /// Lets a CASE call stand as a condition by comparing it with 1, then hands the possibly
        /// new condition to the base hook.
        /// </summary>
        protected override PredicateNode RewriteCondition (PredicateNode condition)
        {
            LogicalCondition logical;
            Expression left;
            Expression right;
            BinaryExpression comparison;
            PredicateNode result;

            if (condition is LogicalCondition)
            {
                logical = (LogicalCondition)condition;
                left = this.WrapCaseCondition(logical.GetLeft());
                right = this.WrapCaseCondition(logical.GetRight());

                // A new LogicalCondition is built only when a side was actually wrapped, so
                // untouched conditions keep their identity. The logical kind is carried over
                // unchanged.
                if (!object.ReferenceEquals(left, logical.GetLeft()) || !object.ReferenceEquals(right, logical.GetRight()))
                {
                    condition = new LogicalCondition(left, logical.GetKind(), right);
                }
            }
            else if (condition is BinaryExpression)
            {
                comparison = (BinaryExpression)condition;

                // Matches only CASE IS compared with the exact instance
                // VariableExpression.GetMissing returns, by reference. Such a condition becomes
                // CASE = 1.
                if (IsCaseExpression(comparison.GetLeft()) && comparison.GetOperator() == ConditionOperator.Is && object.ReferenceEquals(comparison.GetRight(), VariableExpression.GetMissing()))
                {
                    condition = new BinaryExpression(comparison.GetLeft(), ConditionOperator.Equal, new VariableExpression(ValueKind.Number, "1"));
                }
            }

            result = base.RewriteCondition(condition);
            return (result);
        }

        /// <summary>
        /// Example: a CASE call becomes CASE = 1, while any other expression, null included, is
        /// returned as is.
        /// </summary>
        private Expression WrapCaseCondition (Expression expression)
        {
            Expression result;

            if (IsCaseExpression(expression))
            {
                result = new BinaryExpression(expression, ConditionOperator.Equal, new VariableExpression(ValueKind.Number, "1"));
            }
            else
            {
                result = expression;
            }

            return (result);
        }

        /// <summary>
        /// True only for an AliasedColumn whose function name equals CASE, ignoring case.
        /// </summary>
        private bool IsCaseExpression (Expression expression)
        {
            AliasedColumn call;
            bool result = false;

            if (expression is AliasedColumn)
            {
                call = (AliasedColumn)expression;

                if (StringUtil2.EqualsIgnoreCase("CASE", ((Expression2)call).GetFunctionName()))
                {
                    result = true;
                }
            }

            return (result);
        }

        public CaseConditionRewriter()
        {
        }
    }
    /// <summary>
    /// Maps each distinct character sequence to one shared string.
    /// </summary>
    internal sealed class IdentifierNormalizer
    {
        /// <summary>
        /// The reusable lookupKey wraps the builder, so a cache hit creates no new string. On a
        /// miss the text becomes a new string, stored under a fresh string-backed key, because
        /// lookupKey is overwritten by the next call. Every call reuses that one key, so calls on
        /// one instance must not overlap.
        /// </summary>
        public string Intern (TextBuilder text)
        {
            this.lookupKey.SetBuilder(text);
            string cached = this.cache.Get(this.lookupKey);
            string value;
            string result;

            if (cached != null)
            {
                result = cached;
            }
            else
            {
                value = text.ToString();
                this.cache.Put(new IdentifierNormalizer.CacheKey(value), value);
                result = value;
            }

            return (result);
        }

        /// <summary>
        /// Keys compare by characters, so a builder-backed probe and a stored string-backed key
        /// with the same text meet in one entry.
        /// </summary>
        private readonly PropertyDictionary < IdentifierNormalizer.CacheKey, string > cache = new PropertyDictionary < IdentifierNormalizer.CacheKey, string > ();

        private readonly IdentifierNormalizer.CacheKey lookupKey = new IdentifierNormalizer.CacheKey();

        public IdentifierNormalizer()
        {
        }

        /// <summary>
        /// Key whose characters come from either a TextBuilder or a string. Hashing and equality
        /// read characters only through CharAt, so both sources behave alike.
        /// </summary>
        private sealed class CacheKey
        {
            private TextBuilder builder;
            private string text;
            private int length;

            /// <summary>
            /// Captures the length now and clears the cached hash. Characters are read from the
            /// builder later, so the builder must not change while the key is in use.
            /// </summary>
            internal void SetBuilder (TextBuilder value)
            {
                this.builder = value;
                this.length = value.GetLength();
                this.text = null;
                this.hash = 0;
                this.hashComputed = false;
            }

            internal void SetText (string value)
            {
                this.text = value;
                this.length = value.Length;
                this.builder = null;
                this.hash = 0;
                this.hashComputed = false;
            }

            private int hash = 0;
            private bool hashComputed = false;

            internal CacheKey()
            {
            }

            internal CacheKey (string value)
            {
                this.SetText(value);
            }

            public override int GetHashCode()
            {
                // Computed once per SetBuilder or SetText as h = 31 * h + c over the characters.
                // For "ab" that is 31 * 97 + 98 = 3105.
                if (!this.hashComputed)
                {
                    this.hash = 0;

                    for (int index = 0; index < this.length; index++)
                    {
                        this.hash = 31 * this.hash + this.CharAt(index);
                    }

                    this.hashComputed = true;
                }

                return (this.hash);
            }

            public override bool Equals (object obj)
            {
                CacheKey other;

                if (!(obj is CacheKey))
                {
                    return (false);
                }

                other = (CacheKey)obj;

                // Lengths are compared first, so keys of different length never have their
                // characters read. The cached hash is not consulted.
                if (this.length != other.length)
                {
                    return (false);
                }

                for (int index = 0; index < this.length; index++)
                {
                    if (this.CharAt(index) != other.CharAt(index))
                    {
                        return (false);
                    }
                }

                return (true);
            }

            private char CharAt (int index)
            {
                char result;

                // A set text takes priority; otherwise the characters come from the builder.
                if (this.text != null)
                {
                    result = this.text[index];
                }
                else
                {
                    result = this.builder.CharAt(index);
                }

                return (result);
            }
        }
    }
    /// <summary>
    /// Marks procedure calls that appear in filter clauses.
    /// </summary>
    internal sealed class CallMarkerRewriter : SqlTreeRewriter
    {
        protected override Expression RewriteOperand (Expression operand)
        {
            ProcedureCall call;
            Expression result;

            // Only inside Where or Having is a ProcedureCall wrapped, in a ProcedureCallNode
            // holding the printed column set, false and the original call. The base hook is not
            // run on such a call, so it is not descended into. Everything else, including calls in
            // other clauses, goes to the base hook.
            if (operand is ProcedureCall && (clauseKind == ResolveMode.Where || clauseKind == ResolveMode.Having))
            {
                call = (ProcedureCall)operand;
                result = new ProcedureCallNode(Printer.GetDefault().Print(call.GetColumns()), false, call);
            }
            else
            {
                result = base.RewriteOperand(operand);
            }

            return (result);
        }

        public CallMarkerRewriter()
        {
        }
    }
    /// <summary>
    /// Catalog entry made of a name plus an optional property list, exposed through ITextResolver.
    /// </summary>
    public sealed class CatalogInfo : ITextResolver
    {
        private readonly System.Collections.Generic.IList < string > properties;
        private readonly string name;

        public CatalogInfo (string name, System.Collections.Generic.IList < string > properties)
        {
            this.name = name;
            this.properties = properties;
        }

        /// <summary>
        /// Null input gives null and an empty array gives an empty array. Each name becomes an
        /// entry with a null property list.
        /// </summary>
        public static CatalogInfo[] FromNames (string[] names)
        {
            CatalogInfo[] items;
            CatalogInfo[] result;

            if (names != null)
            {
                items = new CatalogInfo[names.Length];

                for (int index = 0; index < names.Length; index++)
                {
                    items[index] = new CatalogInfo(names[index], null);
                }

                result = items;
            }
            else
            {
                result = null;
            }

            return (result);
        }

        public string GetName()
        {
            string result = this.name;
            return (result);
        }

        public string ResolveText (string key)
        {
            string result = PropertyListHelper.FindValue(this.properties, key);
            return (result);
        }

        public string[] ResolveNames()
        {
            string[] result = PropertyListHelper.GetKeys(this.properties);
            return (result);
        }

        /// <summary>
        /// Equality looks only at the name; property lists are ignored.
        /// </summary>
        public override bool Equals (object obj)
        {
            CatalogInfo other;
            bool result;

            if (obj is CatalogInfo)
            {
                other = (CatalogInfo)obj;
                result = this.NamesEqual(this.GetName(), other.GetName());
            }
            else
            {
                result = false;
            }

            return (result);
        }

        private bool NamesEqual (string first, string second)
        {
            bool result;

            // A null first name equals only a null second name. Otherwise the comparison is left
            // to StringHelper.AreEqual.
            if (first == null)
            {
                result = second == null;
            }
            else
            {
                result = StringHelper.AreEqual(first, second);
            }

            return result;
        }

        /// <summary>
        /// Uses the name, ignoring case, so two entries that are Equal hash alike in hash-based
        /// collections.
        /// </summary>
        public override int GetHashCode()
        {
            int result = (this.name == null) ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.name);
            return (result);
        }
    }
    /// <summary>
    /// Immutable column description. Every constructor funnels into the protected one that stores
    /// the fields.
    /// </summary>
    public class ColumnInfo2 : ITextResolver
    {
        /// <summary>
        /// -1 when built through a constructor that takes no ordinal.
        /// </summary>
        protected readonly int ordinal;
        protected readonly string catalogName;
        protected readonly string schemaName;
        protected readonly string tableName;
        protected readonly string columnName;
        protected readonly int dataType;
        protected readonly int typeModifier;
        protected readonly int columnSize;
        protected readonly int precision;
        protected readonly int scale;
        /// <summary>
        /// Bit set read by the Is* methods: 1 key, 2 read-only, 4 auto-increment, 8 nullable, 16
        /// searchable, 32 hidden, 64 case-sensitive. PackFlags builds it from the seven booleans.
        /// </summary>
        protected readonly byte flags;
        protected readonly string description;
        protected readonly string defaultValue;
        protected readonly System.Collections.Generic.IList < string > properties;

        /// <summary>
        /// The short public constructors pass ordinal -1 (unless given), empty catalog and schema
        /// strings, zero precision and scale, and of the seven booleans set only nullable and
        /// searchable. This one also fixes the data type to 16 and the size to 2000.
        /// </summary>
        public ColumnInfo2 (string columnName, string baseColumnName) : this(-1, "", "", "", "", columnName, baseColumnName, 16, 2000, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null)
        {
        }

        public ColumnInfo2 (string columnName, int dataType, int columnSize) : this(-1, "", "", "", "", columnName, (string)null, dataType, columnSize, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null)
        {
        }

        public ColumnInfo2 (int ordinal, string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int columnSize) : this(ordinal, "", "", tableName, baseTableName, columnName, baseColumnName, dataType, columnSize, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null)
        {
        }

        public ColumnInfo2 (string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int columnSize) : this(-1, "", "", tableName, baseTableName, columnName, baseColumnName, dataType, columnSize, 0, 0, false, false, false, true, true, false, false, (string)null, (string)null, (System.Collections.Hashtable)null)
        {
        }

        /// <summary>
        /// Copies every stored field from source under a new ordinal. The property list object is
        /// passed straight through, so both instances share it.
        /// </summary>
        public ColumnInfo2 (int ordinal, ColumnInfo2 source) : this(ordinal, source.catalogName, source.schemaName, source.tableName, (string)null, source.columnName, (string)null, source.dataType, source.typeModifier, source.columnSize, source.precision, source.scale, source.flags, source.description, source.defaultValue, source.properties)
        {
        }

        /// <summary>
        /// Reuses the table and column names as their base names.
        /// </summary>
        public ColumnInfo2 (int ordinal, string catalogName, string schemaName, string tableName, string columnName, int dataType, int columnSize, int precision, int scale, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable, bool isSearchable, bool isHidden, bool isCaseSensitive, string description, string defaultValue, System.Collections.Hashtable properties) : this(ordinal, catalogName, schemaName, tableName, tableName, columnName, columnName, dataType, columnSize, precision, scale, isKey, isReadOnly, isAutoIncrement, isNullable, isSearchable, isHidden, isCaseSensitive, description, defaultValue, properties)
        {
        }

        /// <summary>
        /// Supplies a type modifier of 0 and continues down the chain.
        /// </summary>
        public ColumnInfo2 (int ordinal, string catalogName, string schemaName, string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int columnSize, int precision, int scale, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable, bool isSearchable, bool isHidden, bool isCaseSensitive, string description, string defaultValue, System.Collections.Hashtable properties) : this(ordinal, catalogName, schemaName, tableName, baseTableName, columnName, baseColumnName, dataType, 0, columnSize, precision, scale, isKey, isReadOnly, isAutoIncrement, isNullable, isSearchable, isHidden, isCaseSensitive, description, defaultValue, properties)
        {
        }

        /// <summary>
        /// Turns the booleans into the flag byte, and turns the Hashtable into a property list
        /// through MergeProperties with no existing list. Every Hashtable-taking constructor passes
        /// through here.
        /// </summary>
        public ColumnInfo2 (int ordinal, string catalogName, string schemaName, string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int typeModifier, int columnSize, int precision, int scale, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable, bool isSearchable, bool isHidden, bool isCaseSensitive, string description, string defaultValue, System.Collections.Hashtable properties) : this(ordinal, catalogName, schemaName, tableName, baseTableName, columnName, baseColumnName, dataType, typeModifier, columnSize, precision, scale, PropertyListHelper.PackFlags(isKey, isReadOnly, isAutoIncrement, isNullable, isSearchable, isHidden, isCaseSensitive), description, defaultValue, PropertyListHelper.MergeProperties(null, properties))
        {
        }

        public ColumnInfo2 (int ordinal, string catalogName, string schemaName, string tableName, string columnName, int dataType, int typeModifier, int columnSize, int precision, int scale, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable, bool isSearchable, bool isHidden, bool isCaseSensitive, string description, string defaultValue, System.Collections.Generic.IList < string > properties) : this(ordinal, catalogName, schemaName, tableName, (string)null, columnName, (string)null, dataType, typeModifier, columnSize, precision, scale, PropertyListHelper.PackFlags(isKey, isReadOnly, isAutoIncrement, isNullable, isSearchable, isHidden, isCaseSensitive), description, defaultValue, properties)
        {
        }

        /// <summary>
        /// All construction ends in this constructor, which stores the values as given apart from
        /// the type-modifier adjustment below.
        /// </summary>
        protected ColumnInfo2 (int ordinal, string catalogName, string schemaName, string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int typeModifier, int columnSize, int precision, int scale, byte flags, string description, string defaultValue, System.Collections.Generic.IList < string > properties)
        {
            this.ordinal = ordinal;
            this.catalogName = catalogName;
            this.schemaName = schemaName;
            this.tableName = tableName;
            this.columnName = columnName;
            this.dataType = dataType;

            // Data type 1 with modifier 0 is stored with modifier 1. For example, (1, 0) gives 1,
            // (1, 5) stays 5 and (2, 0) stays 0.
            if (this.dataType == 1 && typeModifier == 0)
            {
                this.typeModifier = 1;
            }
            else
            {
                this.typeModifier = typeModifier;
            }

            this.columnSize = columnSize;
            this.precision = precision;
            this.scale = scale;
            this.flags = flags;
            this.description = description;
            this.defaultValue = defaultValue;
            this.properties = properties;
        }

        /// <summary>
        /// Takes every value from the arguments and only the property list from source; that list
        /// is shared rather than copied.
        /// </summary>
        public static ColumnInfo2 CopyWith (ColumnInfo2 source, int ordinal, string catalogName, string schemaName, string tableName, string baseTableName, string columnName, string baseColumnName, int dataType, int typeModifier, int columnSize, int precision, int scale, bool isKey, bool isReadOnly, bool isAutoIncrement, bool isNullable, bool isSearchable, bool isHidden, bool isCaseSensitive, string description, string defaultValue)
        {
            ColumnInfo2 result = new ColumnInfo2(ordinal, catalogName, schemaName, tableName, baseTableName, columnName, baseColumnName, dataType, typeModifier, columnSize, precision, scale, PropertyListHelper.PackFlags(isKey, isReadOnly, isAutoIncrement, isNullable, isSearchable, isHidden, isCaseSensitive), description, defaultValue, source.properties);
            return (result);
        }

        /// <summary>
        /// Keeps all of source's stored fields. Only the property list is replaced, by
        /// MergeProperties of the old list and the given table.
        /// </summary>
        public static ColumnInfo2 WithProperties (ColumnInfo2 source, System.Collections.Hashtable properties)
        {
            ColumnInfo2 result = new ColumnInfo2(source.ordinal, source.catalogName, source.schemaName, source.tableName, (string)null, source.columnName, (string)null, source.dataType, source.typeModifier, source.columnSize, source.precision, source.scale, source.flags, source.description, source.defaultValue, PropertyListHelper.MergeProperties(source.properties, properties));
            return (result);
        }

        public int GetOrdinal()
        {
            int result = this.ordinal;
            return (result);
        }

        public string GetCatalogName()
        {
            string result = this.catalogName;
            return (result);
        }

        public string GetSchemaName()
        {
            string result = this.schemaName;
            return (result);
        }

        public string GetTableName()
        {
            string result = this.tableName;
            return (result);
        }

        /// <summary>
        /// Null in this class; the method is virtual so subclasses can supply a name.
        /// </summary>
        public virtual string GetTypeName()
        {
            string result = null;
            return (result);
        }

        public string GetColumnName()
        {
            string result = this.columnName;
            return (result);
        }

        public virtual string GetDisplayName()
        {
            string result = null;
            return (result);
        }

        public int GetDataType()
        {
            int result = this.dataType;
            return (result);
        }

        public int GetTypeModifier()
        {
            int result = this.typeModifier;
            return (result);
        }

        public int GetColumnSize()
        {
            int result = this.columnSize;
            return (result);
        }

        public int GetPrecision()
        {
            int result = this.precision;
            return (result);
        }

        public int GetScale()
        {
            int result = this.scale;
            return (result);
        }

        /// <summary>
        /// Null when there is no property list; otherwise whatever ResolveText finds under
        /// SystemDataType.
        /// </summary>
        public virtual string GetSystemDataType()
        {
            string result;

            if (this.properties != null)
            {
                result = this.ResolveText("SystemDataType");
            }
            else
            {
                result = null;
            }

            return (result);
        }

        public bool IsHidden()
        {
            bool result = (this.flags & 32) != 0;
            return (result);
        }

        public bool IsCaseSensitive()
        {
            bool result = (this.flags & 64) != 0;
            return (result);
        }

        public bool IsKey()
        {
            bool result = (this.flags & 1) != 0;
            return (result);
        }

        public bool IsReadOnly()
        {
            bool result = (this.flags & 2) != 0;
            return (result);
        }

        public bool IsAutoIncrement()
        {
            bool result = (this.flags & 4) != 0;
            return (result);
        }

        public bool IsNullable()
        {
            bool result = (this.flags & 8) != 0;
            return (result);
        }

        public bool IsSearchable()
        {
            bool result = (this.flags & 16) != 0;
            return (result);
        }

        public string GetDescription()
        {
            string result = this.description;
            return (result);
        }

        public string GetDefaultValue()
        {
            string result = this.defaultValue;
            return (result);
        }

        /// <summary>
        /// Same PropertyListHelper lookup that CatalogInfo uses, applied to this column's list.
        /// </summary>
        public string ResolveText (string key)
        {
            string result = PropertyListHelper.FindValue(this.properties, key);
            return (result);
        }

        public string[] ResolveNames()
        {
            string[] result = PropertyListHelper.GetKeys(this.properties);
            return (result);
        }

        internal System.Collections.Generic.IList < string > GetProperties()
        {
            System.Collections.Generic.IList < string > result = this.properties;
            return (result);
        }
    }
    internal class ReservedTypeA
    {

        public ReservedTypeA ()
        {

        }
    }
    internal class ReservedTypeB
    {

        public ReservedTypeB ()
        {

        }
    }
    /// <summary>
    /// Pairs an integer code with a result type.
    /// </summary>
    internal class ExecutionMode
    {
        public readonly int Code;
        public readonly System.Type ResultType;

        public ExecutionMode (int code, System.Type resultType)
        {
            this.Code = code;
            this.ResultType = resultType;
        }

        /// <summary>
        /// Two shared instances with codes 0 and 1, both without a result type.
        /// </summary>
        public static ExecutionMode Primary = new ExecutionMode(0, null);
        public static ExecutionMode Secondary = new ExecutionMode(1, null);
    }
    /// <summary>
    /// Configuration store that reads and writes through a connection host.
    /// </summary>
    internal class HostConfigStore : IConfigStore
    {
        private IConnectionHost host;

        /// <summary>
        /// Every accessor reads through host, and GetSettings returns that same object.
        /// </summary>
        public string GetConfig (string key)
        {
            string result = this.host.GetValue(key);
            return (result);
        }

        public bool GetFlag (string key, bool defaultValue)
        {
            // Parsing and the fallback to defaultValue are left to StringUtil2.ParseBool.
            bool result = StringUtil2.ParseBool(this.GetConfig(key), defaultValue);
            return (result);
        }

        public int GetNumber (string key, int defaultValue)
        {
            // Any exception, whether from the host read or the parse, yields defaultValue.
            try
            {
                return (StringUtil2.ParseInt(this.GetConfig(key), defaultValue));
            }
            catch (Exception)
            {
                return (defaultValue);
            }
        }

        public void SetConfig (string key, string value)
        {
            // Any exception from the host is discarded, so a failed write gives the caller no
            // signal.
            try
            {
                this.host.SetValue(key, value);
            }
            catch (Exception)
            {
            }
        }

        public IConnectionHost GetSettings()
        {
            IConnectionHost result = this.host;
            return (result);
        }
    }
    /// <summary>
    /// Hashtable subclass with typed Get and Put that holds one value per key.
    /// </summary>
    public class MultiValueMap < TKey, TValue > : System.Collections.Hashtable
    {
        /// <summary>
        /// Synchronized wrapper over this same table. Put writes through it so writes take its
        /// lock, while Get and the read inside Put go to the table directly.
        /// </summary>
        private readonly System.Collections.Hashtable syncView;

        public MultiValueMap()
        {
            this.syncView = System.Collections.Hashtable.Synchronized(this);
        }

        public TValue Get (TKey key)
        {
            // A missing key yields null cast to TValue, which throws NullReferenceException when
            // TValue is a value type.
            TValue result = (TValue)this[(object)key];
            return (result);
        }

        public virtual TValue Put (TKey key, TValue value)
        {
            // Reads the old value before writing. Returns it, or default(TValue) when the key was
            // absent or held null.
            object previous = this[(object)key];
            this.syncView[(object)key] = (object)value;
            TValue result;

            if (previous != null)
            {
                result = (TValue)previous;
            }
            else
            {
                result = default(TValue);
            }

            return (result);
        }

        public int Size()
        {
            int result = this.Count;
            return (result);
        }

        /// <summary>
        /// Builds a new MultiValueMap with the same type arguments and adds each key and value
        /// reference to it. A derived instance comes back as this base type.
        /// </summary>
        public override object Clone()
        {
            MultiValueMap < TKey, TValue > copy = new MultiValueMap < TKey, TValue > ();
            System.Collections.IDictionaryEnumerator entries = this.GetEnumerator();

            while (entries.MoveNext())
            {
                copy.Add(entries.Key, entries.Value);
            }

            object result = (object)copy;
            return (result);
        }
    }
    /// <summary>
    /// Map that defers to a parent map for keys it does not hold; a null parent marks the root.
    /// </summary>
    public class ScopedValueMap : MultiValueMap < string, object >
    {
        private readonly ScopedValueMap parent;

        public ScopedValueMap (ScopedValueMap parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Example: the root holds a = 1 and the child holds b = 2. child.Lookup("a") returns 1
        /// from the root, and child.Lookup("c") returns null. A key present with a null value stops
        /// the search and returns null.
        /// </summary>
        public object Lookup (string key)
        {
            ScopedValueMap scope = this.FindScope(key);
            object result;

            if (scope != null)
            {
                result = scope.Get(key);
            }
            else
            {
                result = null;
            }

            return (result);
        }

        /// <summary>
        /// Nearest scope, starting with this one, that contains the key, or null if no scope in the
        /// chain does.
        /// </summary>
        public ScopedValueMap FindScope (string key)
        {
            ScopedValueMap scope = this;

            while (scope != null)
            {
                if (scope.ContainsKey((object)key))
                {
                    return (scope);
                }

                scope = scope.parent;
            }

            return (null);
        }

        /// <summary>
        /// Follows parent links to the top; a map with no parent is its own root.
        /// </summary>
        public ScopedValueMap GetRoot()
        {
            ScopedValueMap scope = this;

            while (scope.parent != null)
            {
                scope = scope.parent;
            }

            return (scope);
        }
    }
    /// <summary>
    /// Immutable description of one data type. Nullable members hold null when the caller passed
    /// none.
    /// </summary>
    internal class TypeInfo
    {
        public readonly int DataType;
        public readonly int SqlDataType;
        public readonly int ColumnSize;
        public readonly int Nullable;
        public readonly int Searchable;
        public readonly string TypeName;
        public readonly string LocalTypeName;
        public readonly string LiteralPrefix;
        public readonly string LiteralSuffix;
        public readonly string CreateParams;
        public readonly System.Nullable < int > MinimumScale;
        public readonly System.Nullable < int > MaximumScale;
        public readonly System.Nullable < int > SqlDatetimeSub;
        public readonly System.Nullable < int > NumPrecRadix;
        public readonly System.Nullable < int > IntervalPrecision;
        public readonly System.Nullable < bool > CaseSensitive;
        public readonly System.Nullable < bool > UnsignedAttribute;
        public readonly System.Nullable < bool > FixedPrecScale;
        public readonly System.Nullable < bool > AutoUniqueValue;

        /// <summary>
        /// Shorter form: SqlDataType copies dataType and IntervalPrecision is null.
        /// </summary>
        public TypeInfo (string typeName, int dataType, int columnSize, string literalPrefix, string literalSuffix, string createParams, int nullable, System.Nullable < bool > caseSensitive, int searchable, System.Nullable < bool > unsignedAttribute, System.Nullable < bool > fixedPrecScale, System.Nullable < bool > autoUniqueValue, string localTypeName, System.Nullable < int > minimumScale, System.Nullable < int > maximumScale, System.Nullable < int > sqlDatetimeSub, System.Nullable < int > numPrecRadix) : this(typeName, dataType, columnSize, literalPrefix, literalSuffix, createParams, nullable, caseSensitive, searchable, unsignedAttribute, fixedPrecScale, autoUniqueValue, localTypeName, minimumScale, maximumScale, dataType, sqlDatetimeSub, numPrecRadix, default(System.Nullable<int>))
        {
        }

        public TypeInfo (string typeName, int dataType, int columnSize, string literalPrefix, string literalSuffix, string createParams, int nullable, System.Nullable < bool > caseSensitive, int searchable, System.Nullable < bool > unsignedAttribute, System.Nullable < bool > fixedPrecScale, System.Nullable < bool > autoUniqueValue, string localTypeName, System.Nullable < int > minimumScale, System.Nullable < int > maximumScale, int sqlDataType, System.Nullable < int > sqlDatetimeSub, System.Nullable < int > numPrecRadix, System.Nullable < int > intervalPrecision)
        {
            this.TypeName = typeName;
            this.DataType = dataType;
            this.ColumnSize = columnSize;
            this.LiteralPrefix = literalPrefix;
            this.LiteralSuffix = literalSuffix;
            this.CreateParams = createParams;
            this.Nullable = nullable;
            this.CaseSensitive = caseSensitive;
            this.Searchable = searchable;
            this.UnsignedAttribute = unsignedAttribute;
            this.FixedPrecScale = fixedPrecScale;
            this.AutoUniqueValue = autoUniqueValue;
            this.LocalTypeName = localTypeName;
            this.MinimumScale = minimumScale;
            this.MaximumScale = maximumScale;
            this.SqlDataType = sqlDataType;
            this.SqlDatetimeSub = sqlDatetimeSub;
            this.NumPrecRadix = numPrecRadix;
            this.IntervalPrecision = intervalPrecision;
        }
    }
    /// <summary>
    /// Typed option lookups over one dictionary where the first stored value for a key is kept.
    /// </summary>
    internal class ConfigurationMap
    {
        private PropertyDictionary < OptionKey, object > values = new PropertyDictionary < OptionKey, object > ();

        /// <summary>
        /// Never overwrites, so Set(k, "a").Set(k, "b") leaves "a". Returns this so calls can be
        /// chained.
        /// </summary>
        public ConfigurationMap Set (OptionKey key, object value)
        {
            this.PutIfAbsent(key, value);
            ConfigurationMap result = this;
            return (result);
        }

        public string GetString (OptionKey key)
        {
            string result = this.GetString(key, "");
            return (result);
        }

        /// <summary>
        /// A string comes back as is and a string array is joined with commas. Any other value or a
        /// missing key gives defaultValue, which is an empty string in the one-argument overload.
        /// </summary>
        public string GetString (OptionKey key, string defaultValue)
        {
            object value = this.Find(key);
            string result;

            if (value is string)
            {
                result = (string)value;
            }
            else if (value is string[])
            {
                result = StringUtil2.JoinStrings(",", (string[])value, true);
            }
            else
            {
                result = defaultValue;
            }

            return (result);
        }

        public string[] GetStringArray (OptionKey key)
        {
            string[] result = this.GetStringArray(key, new string[0]);
            return (result);
        }

        public string[] GetStringArray (OptionKey key, string[] defaultValue)
        {
            object value = this.Find(key);
            string[] result;

            // Only a stored string array counts; a single string gives defaultValue.
            if (value is string[])
            {
                result = (string[])value;
            }
            else
            {
                result = defaultValue;
            }

            return (result);
        }

        public bool GetBool (OptionKey key)
        {
            bool result = this.GetBool(key, false);
            return (result);
        }

        public bool GetBool (OptionKey key, bool defaultValue)
        {
            object value = this.Find(key);
            bool result;

            // Only a boxed bool counts, so a stored string such as "true" gives defaultValue.
            if (value is bool)
            {
                result = (bool)value;
            }
            else
            {
                result = defaultValue;
            }

            return (result);
        }

        public int GetInt (OptionKey key)
        {
            // -1 when the key is missing or its value is not an int.
            int result = this.GetInt(key, -1);
            return (result);
        }

        public int GetInt (OptionKey key, int defaultValue)
        {
            object value = this.Find(key);
            int result;

            // Only a boxed int counts, so a long or a string gives defaultValue.
            if (value is int)
            {
                result = (int)value;
            }
            else
            {
                result = defaultValue;
            }

            return (result);
        }

        public object GetValue (OptionKey key)
        {
            object result = this.Find(key);
            return (result);
        }

        public object GetValue (OptionKey key, object defaultValue)
        {
            object value = this.Find(key);
            object result;

            // A key stored with a null value also yields defaultValue.
            if (value == null)
            {
                result = defaultValue;
            }
            else
            {
                result = value;
            }

            return (result);
        }

        private void PutIfAbsent (OptionKey key, object value)
        {
            // The existing value wins when the key is already present.
            bool present = this.values.ContainsKey((object)key);

            if (!present)
            {
                this.values.Put(key, value);
            }
        }

        private object Find (OptionKey key)
        {
            object result;

            if (this.values.ContainsKey((object)key))
            {
                result = this.values.Get(key);
            }
            else
            {
                result = null;
            }

            return (result);
        }
    }
}
