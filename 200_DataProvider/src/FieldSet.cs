/*
 * Set of expressions that BuildPredicate checks to find operands holding cached values.
 */
namespace DataProvider {
	using System.Collections.Generic;
	
	internal class FieldSet: HashSet<IExpression> {
		public FieldSet()
		{
		}
	}
}
