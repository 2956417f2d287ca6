/*
 * Defines a translator base whose virtual hooks format or resolve parts of a SQL statement and by
 * default do nothing, plus one subclass that overrides only primary key constraint formatting. The
 * subclass is set up with identifier case settings and a table. It then turns the key columns of a
 * column collection into a named CONSTRAINT ... PRIMARY KEY clause, or returns null when no column
 * is a key.
 */
namespace ConnectionProperties {
    /// <summary>
    /// Almost every hook returns null, which callers presumably treat as having no translation to
    /// offer. The exceptions are FormatColumnReference, which defers to FormatColumnName,
    /// RewriteTableReference, which returns its table unchanged, GetDefaultSortOrder, which returns
    /// Unspecified, and AddParameter, which does nothing.
    /// </summary>
    public abstract class SqlTranslatorBase {
        public virtual ParameterSetSource ResolveCommand(ObjectNamePattern pattern) {
            ParameterSetSource result = null;
            return result;
        }
        public virtual FilterNode ResolveExpression(ObjectNamePattern pattern) {
            FilterNode result = null;
            return result;
        }
        public virtual FilterNode RewriteExpression(ObjectNamePattern pattern, FilterNode expression) {
            FilterNode result = null;
            return result;
        }
        public virtual string FormatCommand(ParameterSetSource command) {
            string result = null;
            return result;
        }
        public virtual string FormatExpression(FilterNode expression) {
            string result = null;
            return result;
        }
        public virtual string FormatTableName(ObjectNamePattern pattern) {
            string result = null;
            return result;
        }
        public virtual string FormatTableIdentifier(TableName table) {
            string result = null;
            return result;
        }
        public virtual string FormatLiteral(ColumnDefinition2 literal) {
            string result = null;
            return result;
        }
        public virtual string FormatQualifiedTable(TableName table) {
            string result = null;
            return result;
        }
        public virtual string FormatColumnName(ColumnReference column) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Overriding FormatColumnName alone is enough to change this result, since the pattern
        /// argument is ignored here.
        /// </summary>
        public virtual string FormatColumnReference(ObjectNamePattern pattern, ColumnReference column) {
            string result = FormatColumnName(column);
            return result;
        }
        public virtual string FormatColumnAlias(ColumnReference column) {
            string result = null;
            return result;
        }
        public virtual string FormatBinaryOperation(FilterNode left, FilterNode right) {
            string result = null;
            return result;
        }
        public virtual string FormatParameter(ElementNode parameter) {
            string result = null;
            return result;
        }
        public virtual JoinClause ResolveJoin(ObjectNamePattern pattern) {
            JoinClause result = null;
            return result;
        }
        public virtual string FormatJoinClause(JoinClause join) {
            string result = null;
            return result;
        }
        public virtual ColumnItem ResolveSelectItem(ObjectNamePattern pattern) {
            ColumnItem result = null;
            return result;
        }
        public virtual string FormatSelectItem(ColumnItem item) {
            string result = null;
            return result;
        }
        public virtual string FormatSelectItemAlias(ColumnItem item, string alias, string text) {
            string result = null;
            return result;
        }
        public virtual string FormatReplacement(string text, string oldValue, string newValue) {
            string result = null;
            return result;
        }
        public virtual string FormatPrimaryKeyConstraint(ColumnCollection<ColumnItem> columns) {
            string result = null;
            return result;
        }
        public virtual FilterNode ResolveCondition(ObjectNamePattern pattern) {
            FilterNode result = null;
            return result;
        }
        public virtual string FormatCondition(FilterNode condition) {
            string result = null;
            return result;
        }
        public virtual IdentifierCaseSettings GetDialectInfo() {
            IdentifierCaseSettings result = null;
            return result;
        }
        public virtual SortOrderKind GetDefaultSortOrder() {
            SortOrderKind result = SortOrderKind.Unspecified;
            return result;
        }
        public virtual string QuoteIdentifier(string identifier) {
            string result = null;
            return result;
        }
        public virtual string FormatTypeName(ColumnFilter column) {
            string result = null;
            return result;
        }
        public virtual string[] GetReservedWords() {
            string[] result = null;
            return result;
        }
        public virtual TableName ResolveTableReference(ObjectNamePattern pattern) {
            TableName result = null;
            return result;
        }
        /// <summary>
        /// The default passes the given table through, so a subclass that does not override this
        /// leaves table references as they are.
        /// </summary>
        public virtual TableName RewriteTableReference(ObjectNamePattern pattern, TableName table) {
            TableName result = table;
            return result;
        }
        public virtual DeclInfo BuildQueryFragment(ObjectNamePattern pattern, FilterNode expression, ComparisonOperator comparison, ParameterSetSource command) {
            DeclInfo result = null;
            return result;
        }
        public virtual string FormatCommandText(ParameterSetSource command) {
            string result = null;
            return result;
        }
        public virtual string FormatDatabaseName(ColumnDefinition database) {
            string result = null;
            return result;
        }
        public virtual void AddParameter(ObjectNamePattern pattern, ElementNode parameter) {
        }
        protected SqlTranslatorBase() {
        }
    }

    /// <summary>
    /// Formats only the primary key constraint; every other hook keeps the base class's null or
    /// pass-through default.
    /// </summary>
    internal sealed class ConstraintClauseBuilder : SqlTranslatorBase {
        private IdentifierCaseSettings _caseSettings;
        private TableName _table;
        /// <summary>
        /// Keeps the Clone() of the given settings, or of IdentifierCaseSettings.Default when none
        /// is given, so _caseSettings is never null.
        /// </summary>
        public ConstraintClauseBuilder(IdentifierCaseSettings settings) {
            if (settings == null) {
                _caseSettings = IdentifierCaseSettings.Default.Clone();
            } else {
                _caseSettings = settings.Clone();
            }
        }
        /// <summary>
        /// The table may be left unset; the constraint name then starts its hash seed with an empty
        /// table part.
        /// </summary>
        public void SetTable(TableName table) {
            _table = table;
        }
        /// <summary>
        /// Collects key columns in collection order, each name passed through the case settings; if
        /// none is a key the result is null. For table t with keys id and region it returns
        /// "CONSTRAINT pk_" + 8 hash characters + "_" + 8 GUID characters + " PRIMARY KEY(id,
        /// region)".
        /// </summary>
        public override string FormatPrimaryKeyConstraint(ColumnCollection<ColumnItem> columns) {
            SqlTextBuilder keys = new SqlTextBuilder ();
            foreach (ColumnItem column in columns) {
                if (column.IsKey) {
                    // The builder's length stands in for a "first key" flag, so ", " appears only
                    // between names.
                    if (keys.GetLength() > 0) {
                        keys.Append(", ");
                    }
                    keys.Append(_caseSettings.Apply(column.Name));
                }
            }
            string result;
            if (keys.GetLength() > 0) {
                SqlTextBuilder sql = new SqlTextBuilder ();
                sql.Append("CONSTRAINT pk_");
                // The seed joins the table's FullName, "_" and the joined key list, so the hash
                // part is the same for the same table and keys.
                string seed = string.Concat(_table != null ? _table.FullName() : "", "_", keys.ToString());
                sql.Append(PropertyNameValidator.ComputeHash(seed).Substring(0, 8));
                // The GUID part is new on each call, so two calls for the same table and keys give
                // different constraint names. Both Substring(0, 8) calls need strings of at least
                // 8 characters.
                sql.Append("_").Append(PropertyNameValidator.NewGuidText().Substring(0, 8));
                sql.Append(" PRIMARY KEY(").Append(keys.ToString()).Append(")");
                result = sql.ToString();
            } else {
                result = null;
            }
            return result;
        }
    }
}
