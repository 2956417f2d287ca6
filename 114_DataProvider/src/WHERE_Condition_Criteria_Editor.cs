/*
 * Checks that table aliases used in joins and column references in a parsed SQL query belong to
 * declared tables, and defines small value and node types used by that query model. AliasValidator
 * walks a table's chain of joins and widens the set of visible tables one join at a time. It hands
 * each join condition to a JoinValidator built from the tables seen so far and the newly joined
 * ones. JoinValidator.ValidateRelations checks each table's source or nested table through
 * RelationChecker. Failures from collectors, validators and the relation checker are rethrown as
 * DataAccessException, carrying only the message taken from NameUtil.GetMessage.
 */
namespace DataProvider {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Windows.Forms;

    /// <summary>
    /// Visitor that raises an error when a column names a table alias not found in the collection
    /// given at construction, and walks join chains starting from a table.
    /// </summary>
    internal sealed class AliasValidator : IVisitor {
        /// <summary>
        /// Held by reference rather than copied, so later changes by the caller to this collection
        /// affect what Visit(ColumnDefinition) accepts.
        /// </summary>
        private readonly Collection<TableRef> declaredTables;

		public AliasValidator( Collection<TableRef> tables )
        : base() {
            declaredTables = tables;
        }
     
		/// <summary>Validates if a TableRelation references valid tables.</summary>
        public void Visit(TableRef table) {
            // Filled through the collector with the starting table's tables; each join's tables
            // are appended below, so a join condition can reference any table to its left.
            Collection<TableRef> visibleTables = new Collection<TableRef>();
            TableCollector collector = new TableCollector(visibleTables, new CollectorSettings());
            // Relations of the starting table are checked before collection; each later table in
            // the chain is checked at the end of its own iteration.
            JoinValidator.ValidateRelations(table);
            try {
                table.Accept(collector);
            }
            catch (Exception ex) {
                throw new DataAccessException("SqlQueryChecker", NameUtil.GetMessage(ex));
            }

            // Walks the join chain, for example A JOIN B ON x JOIN C ON y: the first pass checks x
            // against {A} and {B}, the next checks y against {A, B} and {C}, and the loop ends
            // when the current table has no join.
            while (table.HasJoin()) {
                JoinClause join = table.GetJoin();
                // Fresh per join, so it holds only the tables on the right-hand side of this join.
                Collection<TableRef> oFromSrcTables = new Collection<TableRef>();
                TableCollector joinCollector = new TableCollector(oFromSrcTables, new CollectorSettings());
                try {
                    join.GetTable().Accept(joinCollector);
                }
                catch (Exception ex) {
                    throw new DataAccessException("SqlQueryChecker", NameUtil.GetMessage(ex));
                }

                // A join without a condition skips alias checking but still has its relations
                // validated and its tables made visible.
                if (join.GetCondition() != null) {
                    JoinValidator joinValidator = new JoinValidator(visibleTables, oFromSrcTables);
                    try {
                        join.GetCondition().Accept(joinValidator);
                    }
                    catch (Exception ex) {
                        throw new DataAccessException("SqlQueryChecker", NameUtil.GetMessage(ex));
                    }
                }

                // break condition
                table = join.GetTable();

                // Runs after advancing, so the newly joined table is checked before its own join,
                // if any, is handled.
                JoinValidator.ValidateRelations(table);
                // Added only after the condition check, so a condition cannot see tables from
                // joins further to the right.
                visibleTables.AddRange(oFromSrcTables);
            }
        }

        public void Visit(CacheScope scope) {
        }

        /// <summary>
        /// A column with no table qualifier is accepted without any check.
        /// </summary>
        public void Visit(ColumnDefinition column) {
            if (null != column.GetTable()) {
                // test, if the SELECT Statement previously declared it.
                if (!ReferencesAlias(column.GetTable().GetAlias(), declaredTables)) {
                    throw ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", column.GetTable().GetAlias());
                }
            }
        }

        /// <summary>
        /// Only direct column operands of a BinaryExpression are checked; any other condition type,
        /// or operands that are not columns, pass silently.
        /// </summary>
        public void Visit(JoinBase condition) {
            if (condition is BinaryExpression) {
                BinaryExpression ro = (BinaryExpression)condition;
                if (ro.GetLeft() is ColumnDefinition) {
                    this.Visit((ColumnDefinition)ro.GetLeft());
                }

                if (ro.GetRight() is ColumnDefinition) {
                    this.Visit((ColumnDefinition)ro.GetRight());
                }
            }
        }

	    /// <summary>
	    /// Case-insensitive match of the alias against each table's alias first and then its name;
	    /// returns false for an empty collection, and stops at the first match.
	    /// </summary>
	    public static bool ReferencesAlias(String alias , Collection<TableRef> tables )
        {
            bool result = false;

            foreach (TableRef rs in tables)
            {
                if ( NameUtil.EqualsIgnoreCase(alias, rs.GetAlias()) )
                {
                    result = true;
                    break;
                }
                else if (NameUtil.EqualsIgnoreCase(alias, rs.GetName()))
                {
                    result = true;
                    break;
                }
            }
            return result;

        }
    }

    /// <summary>
    /// Visitor for a single join condition, accepting a column alias if it appears among the
    /// left-side or right-side tables; its other Visit methods do nothing.
    /// </summary>
    internal sealed class JoinValidator : IVisitor {
        private readonly Collection<TableRef> leftTables;

        private readonly Collection<TableRef> rightTables;

        public JoinValidator(Collection<TableRef> left, Collection<TableRef> right )
        : base() {
            leftTables = left;
            rightTables = right;
        }

        public void Visit(TableRef table) {
        }

        public void Visit(CacheScope scope) {
        }

        public void Visit(ColumnDefinition column) {
        }

        /// <summary>
        /// Checks only when both sides of the binary expression are columns; a comparison of a
        /// column with a literal is not examined here.
        /// </summary>
        public void Visit(JoinBase condition) {
            if (condition is BinaryExpression) {
                BinaryExpression expression = (BinaryExpression)condition;

                if (expression.GetLeft() is ColumnDefinition && expression.GetRight() is ColumnDefinition) {
                    ColumnDefinition leftColumn = (ColumnDefinition)expression.GetLeft();
                    ColumnDefinition rightColumn = (ColumnDefinition)expression.GetRight();

                    // An unqualified column, one whose table is null, is skipped; otherwise its
                    // alias must match a table in either collection.
                    if (leftColumn.GetTable() != null && !(AliasValidator.ReferencesAlias(leftColumn.GetTable().GetAlias(), leftTables) || AliasValidator.ReferencesAlias(leftColumn.GetTable().GetAlias(), rightTables))) {
                        throw ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", leftColumn.GetTable().GetAlias());
                    }

                    if (rightColumn.GetTable() != null && !(AliasValidator.ReferencesAlias(rightColumn.GetTable().GetAlias(), leftTables) || AliasValidator.ReferencesAlias(rightColumn.GetTable().GetAlias(), rightTables))) {
                        throw ErrorFactory2.Create("SqlQueryChecker", "No table found with the alias '{0}'.", rightColumn.GetTable().GetAlias());
                    }
                }
            }
        }

        /// <summary>
        /// A table with a source is checked directly; otherwise, if it has a nested table, that
        /// table is checked inside a synthetic SELECT statement; a table with neither passes.
        /// </summary>
        public static void ValidateRelations(TableRef table) {
            if (table.HasSource()) {
                SourceNode2 source = table.GetSource();

                try {
                    RelationChecker.Check(source);
                }
                catch (Exception ex) {
                    throw new DataAccessException("SqlTableRelationChecker", NameUtil.GetMessage(ex));
                }
            }
            else
                if (table.HasNestedTable()) {
                    TableRef nested = table.GetNestedTable();

                    try {
                        Collection<ColumnDefinition> columns = new Collection<ColumnDefinition>();
                        // The synthetic statement selects a single wildcard column so that
                        // RelationChecker receives a complete statement with the nested table in
                        // its FROM position.
                        columns.Add(new WildcardColumn());

                        // workaround a select * in free-query-mode
                        SelectStatement statement = new SelectStatement(columns, null, null, new Collection<FilterNode>(), new Collection<TableSource>(), false, nested, new Collection<BindingExpression>(), false, null, null, false, null);
                        // Any exception, including the checker's own, is wrapped so callers see
                        // only DataAccessException with the relation-checker key.
                        RelationChecker.Check(statement);
                    }
                    catch (Exception ex) {
                        throw new DataAccessException("SqlTableRelationChecker", NameUtil.GetMessage(ex));
                    }
                }
        }
    }

    /// <summary>
    /// Boxed SQL literal that stores its raw value alongside a type code and a ValueKind,
    /// converting the stored text on demand to int, long, double, bool or date.
    /// </summary>
    internal sealed class SqlValue : IBoxedValue {
        private int typeCode;
        private ValueKind valueKind;
        private object value;
        private CultureInfo culture;
        private DateFormatter cachedDate;

        /// <summary>
        /// Only these five codes are named; ResolveKind also maps further numeric codes without
        /// names.
        /// </summary>
        private const int BooleanType = 3;
        private const int NumberType = 8;
        private const int IntegerType = 11;
        private const int LongType = 12;
        private const int StringType = 16;

        public SqlValue( ValueKind kind, string text )
        : this(kind, text, CultureInfo.InvariantCulture) {
        }

		private string dateFormat = null;

        /// <summary>
        /// The value is always stored as the original text; parsing here only chooses the type
        /// code, and the culture is kept for later conversions.
        /// </summary>
        public SqlValue( ValueKind kind, string text, CultureInfo culture )
        : base() {
            this.valueKind = kind;
            object parsed;

            var selectedKind = kind;
            if ( selectedKind == ValueKind.Number) {
                try {
                    // For example "42" gives an int and IntegerType, "3000000000" exceeds int but
                    // fits long and gives LongType, and "1.5" makes the parse throw, so the catch
                    // selects NumberType.
                    parsed = SqlValue.ParseInteger(text, culture);

                    var iitem = parsed as int?;
                    if ( iitem != null) {
                        this.typeCode = IntegerType;
                    }
                    else {
                        var litem = parsed as long?;
                        if ( litem != null) {
                            this.typeCode = LongType;
                        }
                        else {
                            this.typeCode = NumberType;
                        }
                    }
                }
                catch (Exception) {
                    this.typeCode = NumberType;
                }
            }
            else if ( selectedKind == ValueKind.Boolean) {
                this.typeCode = BooleanType;
            }
            else {
                this.typeCode = StringType;
            }

            // Kept as text even for numbers and booleans, so getters such as GetObject convert it
            // again on each call.
            this.value = text;
            this.culture = culture;
        }
       
		/// <summary>
		/// Sets no culture, so FormatValue falls back to ToString for float, double and decimal
		/// values built this way; a null date format is replaced by an ISO-like default with
		/// milliseconds and offset.
		/// </summary>
		public SqlValue( int typeCode, Object value, String dateFormat )
        : base() {
            this.typeCode = typeCode;
            this.valueKind = SqlValue.ResolveKind(typeCode, value);
            this.value = value;

            if(dateFormat != null)    
				this.dateFormat = dateFormat ;
			else             
			   this.dateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
        }

        private SqlValue() {
        }

        public int GetTypeCode() {
            return typeCode;
        }

        public ValueKind GetValueKind() {
            return valueKind;
        }

        public Object GetRawValue() {
            return value;
        }

        public String GetText(String defaultValue) {
			return this.FormatValue(defaultValue, this.culture);
        }


        /// <summary>
        /// Order matters: a date value with a format is formatted first, then floating and decimal
        /// values use the culture's number format, and everything else uses ToString; a null value
        /// returns the default.
        /// </summary>
        public string FormatValue(string defaultValue, CultureInfo formatCulture) {
            if (value != null) {
				if ( dateFormat != null && value is DateFormatter )         
                    return ((DateFormatter)value).Format(dateFormat);
				else if ( formatCulture != null  &&  ( value is float  || value is double || value is decimal ))
				{
					 IFormatProvider rc = formatCulture.NumberFormat;
				     return ((IFormattable)value).ToString( null , rc);
				}
                else
                {
                    return value.ToString();
                }
            }
            else {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses once and caches; empty or null text returns the default without caching, so a
        /// later call parses again.
        /// </summary>
        public DateFormatter GetCachedNode(DateFormatter defaultValue) {
            if (cachedDate == null) {
                string text = this.GetText(null);
                if (NameUtil.IsNullOrEmpty(text)) {
                    return defaultValue;
                }
                cachedDate = DateFormatter.Parse(text);
            }
            return cachedDate;
        }

        public int GetInt(int defaultValue) {
            return NameUtil.ToInt(this.GetText(null), defaultValue, this.culture);
        }

        public double GetDouble(double defaultValue) {
            return NameUtil.ToDouble(this.GetText(null), defaultValue, this.culture);
        }

        public object GetObject(object defaultValue) {
            String text = this.GetText(null);

            if (text == null) {
                return defaultValue;
            }

            var code = typeCode;
            if (code == IntegerType)
                return NameUtil.ToInt(text, 0, this.culture);
            if (LongType == code)
                return NameUtil.ToLong(text, 0, this.culture);
            return NameUtil.ToDouble(text, 0.0, this.culture);
        }

        public bool GetBool(bool defaultValue) {
            return NameUtil.ToBool(this.GetText(null), defaultValue);
        }

        public static SqlValue GetNull() {
            return NullValue;
        }

        /// <summary>
        /// Null and DBNull always give ValueKind.Null whatever the code; any code not listed in the
        /// switch gives Unknown.
        /// </summary>
        private static ValueKind ResolveKind(int code, object raw) {
            if (raw == null) {
                return ValueKind.Null;
            }

            if (DBNull.Value.Equals(raw)) {
                return ValueKind.Null;
            }

            int selectedCode = code;
            switch (selectedCode) {
                    case StringType:
                    return ValueKind.String;
                    case BooleanType:
                    return ValueKind.Boolean;
                    case 2:
                    case 7:
                    case NumberType:
                    case 10:
                    case IntegerType:
                    case LongType:
                    case 15:
                    return ValueKind.Number;
                    case 5:
                    case 6:
                    case 17:
                    return ValueKind.DateTime;
                    case 1:
                    return ValueKind.Binary;
            }

            return ValueKind.Unknown;
        }

        /// <summary>
        /// Uses the invariant number format when no culture is given; parses as long first so
        /// values outside int range are returned as a boxed long rather than failing.
        /// </summary>
        private static Object ParseInteger(string text, CultureInfo formatCulture) {
            var pos = CultureInfo.InvariantCulture.NumberFormat;

            if (formatCulture != null)
                pos = formatCulture.NumberFormat;

            long number = System.Convert.ToInt64(text, pos);

            // Parses the text a second time to produce a boxed int when the long fits in int
            // range.
            if (number >= int.MinValue && number <= int.MaxValue)
                return System.Convert.ToInt32(text, pos);
            else
                return number;
        }
/// <summary>
/// Uses the private constructor so no parsing runs; all state comes from CopyFrom.
/// </summary>
public object Clone() {
            SqlValue copy = new SqlValue();
            copy.CopyFrom(this);
            return copy;
        }

        private void CopyFrom(SqlValue source) {
            typeCode = source.typeCode;
            valueKind = source.valueKind;
            value = source.value;
            // Builds a new DateFormatter from the cached one's value so the copy does not share
            // the cached instance; the raw value itself is assigned, not duplicated.
            cachedDate = source.cachedDate == null ? null : new DateFormatter(source.cachedDate.GetValue() );
            dateFormat = source.dateFormat;
            this.culture = source.culture;
        }
		/// <summary>
		/// One shared instance returned by GetNull; built from kind Null and the text "NULL", so it
		/// gets StringType and GetText returns "NULL".
		/// </summary>
		private static SqlValue NullValue = new SqlValue(ValueKind.Null, "NULL");

	}

    /// <summary>Represents a SQL * literal value.</summary>
    internal sealed class WildcardColumn : SourceMapping , IVisitorHost {
        public WildcardColumn() : base("*") {
        }

        public WildcardColumn(TableRef new_table) : base(new_table, "*") {
        }

        /// <summary>
        /// Matches only the exact string "*"; null or empty text is false.
        /// </summary>
        public override bool Equals(String text) {
            return ! NameUtil.IsNullOrEmpty(text) && text.Equals("*");
        }

        public override bool IsNullable() {
            return false;
        }

        public override SqlValue GetNullValue() {
            return SqlValue.GetNull();
        }

		/// <summary>
		/// Passes the inherited table to the constructor, then copies the remaining state from this
		/// instance.
		/// </summary>
		public override object Clone() {
			WildcardColumn source = new WildcardColumn(table);
			source.CopyFrom(this);
			return source;
		}
	}

    /// <summary>
    /// Cache scope carrying only a name; its Accept does nothing, so visitors never descend into
    /// it.
    /// </summary>
    internal class NamedExpression : CacheScope {
        private string name;

        public NamedExpression( string name, DialectOptions options )
        : base(options) {
            this.name = name;
        }

        private NamedExpression(DialectOptions options) : base(options) {
        }

        public string GetName() {
            return this.name;
        }

        /// <summary>
        /// Deliberately empty: validators such as AliasValidator never see this node or anything
        /// beneath it.
        /// </summary>
        public override void Accept(IVisitor visitor) {
        }

        public override object Clone() {
            NamedExpression new_obj = new NamedExpression((DialectOptions)null);
			new_obj.CopyFrom(this);
			return new_obj;
		}

        /// <summary>
        /// Casts the source to NamedExpression, so copying from any other CacheScope type throws
        /// InvalidCastException after the base state is copied.
        /// </summary>
        protected override void CopyFrom(CacheScope source) {
			base.CopyFrom(source);
            NamedExpression other = (NamedExpression)source;
            this.name = other.name;
        }
    }
  
    /// <summary>
    /// Immutable pairing of a source table with the table source it belongs to; both references are
    /// stored as given, including null.
    /// </summary>
    internal sealed class SourceBinding {
        private readonly SourceTable table;
        private readonly TableSource scope;

        public SourceBinding(SourceTable table, TableSource scope) {
            this.table = table;
            this.scope = scope;
        }

        public SourceTable GetTable() {
            return table;
        }

        public TableSource GetScope() {
            return scope;
        }
    }
}
