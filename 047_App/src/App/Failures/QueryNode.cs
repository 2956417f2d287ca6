namespace App.Failures {
internal class QueryNode : IQueryPlan, ResultColumn, ChildNode, ColumnNode, IQueryValidator, IQueryVisitable {
	public QueryNode(FunctionCall function, ColumnNode column, Expr expression) : base((ColumnExpression)function, column, expression) {
	}

	/**
		<summary> Copy constructor </summary>
		<param name="other">
		[QueryNode] object to be copied </param>
	*/
	protected QueryNode(QueryNode other) : base((ResultColumn)other) {
	}
	/**
		<summary> Duplicate this object
		</summary>
		<returns>
		a copy of this object </returns>
	*/
	protected override QueryPlan Clone() {
		QueryPlan copy = new QueryNode(this);
		return copy;
	}

	/// <summary>
	/// Wraps this node's function in a one-element column list for the dialect to render.
	/// </summary>
	public override XmlBuilder Rebind(XmlBuilder builder) {
		SqlDialect dialect = SqlDialect.N();
		ExpressionList<ColumnExpression> columns = new ExpressionList<ColumnExpression>();
		columns.Add((FunctionCall)(object)this.PE());
		XmlBuilder result = builder.Bn(dialect.Jc(columns));
		return result;
	}

	/// <summary>
	/// No checks are made here, so every instance reports valid.
	/// </summary>
	public override bool IsValid() {
		bool valid = true;
		return valid;
	}
}

}
