namespace QueryEngine {

	/// <summary>
	/// A query filter who rewrites the INDEXOF function to INSTR.
	/// </summary>
	internal	class IndexOfRewriter : DdlTypeRewriter {
		/// <summary>
		/// Identifier that defines in which function the filter works
		/// </summary>
		private		int functionId = -1;
 		
		/// <summary>
		/// Create a new instance of <see cref="IndexOfRewriter"/>
		/// </summary>
		/// <param name="data">Data model</param>
		/// <param name="i">Identifier for the function that should be rewritten</param>
		/// <param name="upperCase"></param>
		/// <param name="groupBy"></param>
		public	IndexOfRewriter(RealDbConnectionBase data, int i, bool upperCase, bool groupBy) : base(data, upperCase, groupBy) {
			this.functionId = i;
		}

		/// <summary>
		/// Rewrites a SQL function.
		/// </summary>
		/// <param name="i">SQL function</param>
		/// <returns>SQL function</returns>
		protected	override ColumnBase Rewrite(ColumnBase i) {
			// A result column whose table reference is changed by ShortenTableNameOf is rebuilt
			// around the new reference, keeping its name, alias and expression. Reference equality
			// shows whether anything changed.
			if(i is ResultColumn && i.GetTable() != null) {
				QueryField glob = RealDbConnectionBase.ShortenTableNameOf(i.GetTable(), this.functionId);
				if(!object.ReferenceEquals(glob, i.GetTable())) {
					if(i is ColumnProjection) i = new ColumnProjection(glob);
					else if(i.HasExplicitAlias()) i = new ResultColumn(glob, i.GetName(), i.GetAlias(), i.GetExpression());
					else i = new ResultColumn(glob, i.GetName(), i.GetExpression());
				} 
			}
			else if(i is RoutineReference) {
				RoutineReference i0 = (RoutineReference) i;
				// INDEXOF becomes INSTR(...) - 1. For example, an INSTR result of 3 becomes 2, and
				// 0 (not found) becomes -1. The call returns early, so the new node is not passed
				// to the base rewrite.
				if(StringUtil.EqualsIgnoreCase(i0.GetName(), "INDEXOF")) {
					RoutineReference ifunc = new RoutineReference("INSTR", i0.GetAlias(), i0.GetArguments(), i0.HasExplicitName(), i0.GetOptions());
					return new SchemaNode(new BinaryExpression(BinaryOperator.Subtract, ifunc, new ColumnRef(ValueKind.Integer, "1")));
				}
			}
			ColumnBase ret = base.Rewrite(i);
			return ret;
		}

		/// <summary>
		/// Rewrites a boolean function.
		/// </summary>
		/// <param name="a"></param>
		/// <returns>Boolean function</returns>
		protected	override QueryField Rewrite(QueryField a) {
			// The same table-name shortening is applied to boolean conditions before the base
			// rewrite.
			QueryField tmp = RealDbConnectionBase.ShortenTableNameOf(a, this.functionId);
			QueryField ret;
			if(!object.ReferenceEquals(tmp, a)) ret = base.Rewrite(tmp);
			else ret = base.Rewrite(a);
			return ret;
		}

		/// <summary>
		/// Rewrites a scalar value function.
		/// </summary>
		/// <param name="i">Function</param>
		/// <returns>Function</returns>
		protected	override ExpressionBase Rewrite(ExpressionBase i) {
			// This is the same INDEXOF to INSTR - 1 rewrite for scalar expressions, without the
			// SchemaNode wrapper.
			if(i is RoutineReference) {
				RoutineReference i0 = (RoutineReference) i;
				if(StringUtil.EqualsIgnoreCase(i0.GetName(), "INDEXOF")) {
					RoutineReference ifunc = new RoutineReference("INSTR", i0.GetAlias(), i0.GetArguments(), i0.HasExplicitName(), i0.GetOptions());
					return new BinaryExpression(BinaryOperator.Subtract, ifunc, new ColumnRef(ValueKind.Integer, "1"));
				}
			}
			ExpressionBase ret = base.Rewrite(i);
			return ret;
		}
	}
}
