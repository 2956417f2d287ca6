/*
 * During the criteria and projection phases, turns each ColumnDefinition2 whose r() is false into
 * a numbered parameter added to the current node's M() list. It recurses into ExpressionList2
 * items and projection alias sources; everything else goes to the base ConditionRewriter.
 */
namespace QueryEngine {
		internal class ExpressionRewriter2 : ConditionRewriter {
		#region Protected Methods
		protected override SqlExpression Rewrite(SqlExpression expression)
		{
			if(((this.phase == ConditionRewriter.ParameterMode.Criteria) 
						|| (this.phase == ConditionRewriter.ParameterMode.Projection))) {
				if((expression is ColumnDefinition2)) {
					ColumnDefinition2 column = ((ColumnDefinition2)(expression));
					if((column.r() == false)) {
						// The name is built from M().r() before the add: if it returns 2, the new
						// parameter is "@3".
						string name = ("@" + (this.currentNode.M().r() + 1));
						ColumnDefinition2 parameter = new ColumnDefinition2(name, column.Evaluate());
						this.currentNode.M().Add(parameter);
						return parameter;
					}
				}
				else if((expression is ExpressionList2)) {
					SqlExpression[] items = ((ExpressionList2)(expression)).GetItems();
					// Items are replaced in place, and the same list object is returned.
					for(int i = 0; (i < items.Length); i = (i + 1)) {
						SqlExpression arg = items[i];
						items[i] = this.Rewrite(arg);
					}
					return expression;
				}
			}
			return base.Rewrite(expression);
		}
		protected override NamedExpression Rewrite(NamedExpression node)
		{
			if((this.phase == ConditionRewriter.ParameterMode.Projection)) {
				if((node is CommandType)) {
					CommandType alias = ((CommandType)(node));
					if((alias.Source() != null)) {
						SqlExpression expression = this.Rewrite(alias.Source());
						// A new alias node is made only when its source actually changed;
						// otherwise the base rewrite handles the original node.
						if((expression != alias.Source())) {
							return new CommandType(alias.Name(), expression);
						}
					}
				}
			}
			return base.Rewrite(node);
		}
	
		#endregion
	}
}
