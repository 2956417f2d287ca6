/*
 * Supplies default behavior for each dialect hook used to parse and format SQL, so a subclass
 * overrides only the hooks it needs, as ConstraintSqlBuilder does with FormatPrimaryKeyConstraint.
 * Most parse and format methods return null. The exceptions are few: GetQualifiedName forwards to
 * FormatQualifiedName, ResolveTableReference hands back its input table, GetDefaultNullOrdering
 * returns NameFormat.Default, and ApplyColumnChange does nothing. The class holds no fields, so
 * the hooks depend on no call order.
 */
using System;

namespace DataProvider {
    public abstract class SqlDialect {

        /// <summary>
        /// Returns null without reading from tokens, so this default leaves the stream untouched.
        /// </summary>
        public virtual ColumnSchemaRow GetColumnDefinition(TokenStream tokens) {
            ColumnSchemaRow result = null;
            return result;
        }
        public virtual Expression GetTableIdentifier(TokenStream tokens) {
            Expression result = null;
            return result;
        }
        public virtual Expression ApplyTableOption(TokenStream tokens, Expression expression) {
            Expression result = null;
            return result;
        }
        public virtual string FormatDataType(ColumnSchemaRow column) {
            string result = null;
            return result;
        }
        public virtual string FormatTableIdentifier(Expression expression) {
            string result = null;
            return result;
        }
        public virtual string FormatSchemaName(TokenStream tokens) {
            string result = null;
            return result;
        }
        public virtual string FormatTableReference(QualifiedName table) {
            string result = null;
            return result;
        }
        public virtual string FormatParameter(SqlNode node) {
            string result = null;
            return result;
        }
        public virtual string FormatTableAlias(QualifiedName table) {
            string result = null;
            return result;
        }
        public virtual string FormatQualifiedName(Token token) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Ignores tokens and delegates to FormatQualifiedName, so overriding that method alone
        /// also changes this result.
        /// </summary>
        public virtual string GetQualifiedName(TokenStream tokens, Token token) {
            string result = FormatQualifiedName(token);
            return result;
        }
        public virtual string FormatSequenceName(Token token) {
            string result = null;
            return result;
        }
        public virtual string FormatRenameTable(Expression oldName, Expression newName) {
            string result = null;
            return result;
        }
        public virtual string FormatDefaultValue(SelectStatement statement) {
            string result = null;
            return result;
        }
        public virtual StatementBase GetIndexDefinition(TokenStream tokens) {
            StatementBase result = null;
            return result;
        }
        public virtual string FormatIndexDefinition(StatementBase statement) {
            string result = null;
            return result;
        }
        public virtual ColumnSpec3 GetKeyColumn(TokenStream tokens) {
            ColumnSpec3 result = null;
            return result;
        }
        public virtual string FormatKeyColumn(ColumnSpec3 column) {
            string result = null;
            return result;
        }
        public virtual string FormatKeyColumnWith(ColumnSpec3 column, string first, string second) {
            string result = null;
            return result;
        }
        public virtual string FormatEscapedValue(string value, string first, string second) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Null here yields no constraint clause; ConstraintSqlBuilder likewise returns null when
        /// no column is flagged.
        /// </summary>
        public virtual string FormatPrimaryKeyConstraint(ItemList2<ColumnSpec3> columns) {
            string result = null;
            return result;
        }
        public virtual Expression GetSchemaTable(TokenStream tokens) {
            Expression result = null;
            return result;
        }
        public virtual string FormatSchemaTableName(Expression expression) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Returns null; ConstraintSqlBuilder's constructor meets a null NameCaseOptions by using
        /// NameCaseOptions.P.T() instead.
        /// </summary>
        public virtual NameCaseOptions GetDefaultSchema() {
            NameCaseOptions options = null;
            return options;
        }
        /// <summary>
        /// The only default besides ResolveTableReference that returns something other than null.
        /// </summary>
        public virtual NameFormat GetDefaultNullOrdering() {
            NameFormat result = NameFormat.Default;
            return result;
        }
        /// <summary>
        /// Returns null rather than the unquoted name, so no quoted text is produced unless a
        /// subclass overrides this.
        /// </summary>
        public virtual string QuoteIdentifier(string name) {
            string result = null;
            return result;
        }
        public virtual string FormatLiteral(ComparePredicate predicate) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Gives null, not an empty array, when no reserved words are defined.
        /// </summary>
        public virtual string[] GetReservedWords() {
            string[] result = null;
            return result;
        }
        public virtual QualifiedName GetTableMetadata(TokenStream tokens) {
            QualifiedName result = null;
            return result;
        }
        /// <summary>
        /// Passes the table through unchanged, so a dialect without its own resolution keeps the
        /// name as parsed.
        /// </summary>
        public virtual QualifiedName ResolveTableReference(TokenStream tokens, QualifiedName table) {
            QualifiedName result = table;
            return result;
        }
        /// <summary>
        /// Returns null whatever the kind and column are.
        /// </summary>
        public virtual Predicate BuildColumnExpression(TokenStream tokens, Expression expression, ComparisonKind kind, ColumnSchemaRow column) {
            Predicate result = null;
            return result;
        }
        public virtual string FormatDefaultDataType(ColumnSchemaRow column) {
            string result = null;
            return result;
        }
        public virtual string FormatFunctionCall(ValueExpression expression) {
            string result = null;
            return result;
        }
        /// <summary>
        /// Empty by default, so the statement is left exactly as it was.
        /// </summary>
        public virtual void ApplyColumnChange(TokenStream tokens, SelectStatement statement) {
        }
    }
}
