namespace DataProviders
{
	///<summary>
	///<para>The base class for all query builders.</para>
	///<para>For internal use only.</para>
	///</summary>
	/// <exclude/>
	public abstract class SqlDialect
	{
		/// <exclude/>
		protected SqlDialect() {
		}

		///<summary>
		///<para>Gets the source object of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual CommandParameters GetSourceObject(TokenReader reader) {
			CommandParameters result = null;
			return result;
		}

		///<summary>
		///<para>Gets the target object of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual SqlExpr GetTargetObject(TokenReader reader) {
			SqlExpr result = null;
			return result;
		}

		///<summary>
		///<para>Gets the expression combined with the target object.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual SqlExpr WithTargetObject(TokenReader reader, SqlExpr expression) {
			SqlExpr result = null;
			return result;
		}

		///<summary>
		///<para>Gets the column type name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetColumnTypeName(CommandParameters parameters) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the object name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetObjectName(SqlExpr expression) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the schema name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetSchemaName(TokenReader reader) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the table name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetTableName(Mid table) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the name of the given function.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetFunctionName(ExprNode function) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the identifier of a table.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetIdentifier(Mid table) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the literal of a token.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetLiteral(Token token) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the literal of a token in the context of the reader.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetLiteralWithContext(TokenReader reader, Token token) {
			string result = GetLiteral(token);
			return result;
		}

		///<summary>
		///<para>Gets the value literal of a token.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetValueLiteral(Token token) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Builds a string representing a join condition.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetJoinCondition(SqlExpr left, SqlExpr right) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the index name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetIndexName(QueryNode node) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the constraint of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual AlterAction GetConstraint(TokenReader reader) {
			AlterAction result = null;
			return result;
		}

		///<summary>
		///<para>Gets the constraint name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetConstraintName(AlterAction action) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the sequence of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual FieldInfo2 GetSequence(TokenReader reader) {
			FieldInfo2 result = null;
			return result;
		}

		///<summary>
		///<para>Gets the column name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetColumnName(FieldInfo2 column) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Formats a column.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string FormatColumn(FieldInfo2 column, string tableName, string alias) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Formats an alias.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string FormatAlias(string tableName, string expression, string alias) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Builds the primary key constraint statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetPrimaryKeyClause(ExprList<FieldInfo2> columns) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the view of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual SqlExpr GetView(TokenReader reader) {
			SqlExpr result = null;
			return result;
		}

		///<summary>
		///<para>Gets the view name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetViewName(SqlExpr expression) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the current format options.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual FormatOptions GetCurrentContext() {
			FormatOptions result = null;
			return result;
		}

		///<summary>
		///<para>Gets the SQL mode.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual LexOptions GetSqlMode() {
			LexOptions result = LexOptions.X;
			return result;
		}

		///<summary>
		///<para>Quotes an identifier.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string QuoteIdentifier(string name) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the parameter name.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetParameterName(BinaryExpr expression) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the keyword list.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string[] GetReservedWords() {
			string[] result = null;
			return result;
		}

		///<summary>
		///<para>Gets the table of a statement.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual Mid GetTable(TokenReader reader) {
			Mid result = null;
			return result;
		}

		///<summary>
		///<para>Gets the table of a statement, or the given default table.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual Mid GetTableOrDefault(TokenReader reader, Mid defaultTable) {
			Mid result = defaultTable;
			return result;
		}

		///<summary>
		///<para>Gets a typed expression.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual ValueExpr GetTypedExpression(TokenReader reader, SqlExpr expression, ColumnKind kind, CommandParameters parameters) {
			ValueExpr result = null;
			return result;
		}

		///<summary>
		///<para>Gets the default value.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetDefaultValue(CommandParameters parameters) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Gets the operator text of a literal.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual string GetOperatorText(Literal literal) {
			string result = null;
			return result;
		}

		///<summary>
		///<para>Applies a filter to a query node.</para>
		///<para>For internal use only.</para>
		///</summary>
		/// <exclude/>
		public virtual void ApplyFilter(TokenReader reader, QueryNode node) {
		}
	}
}
