/*
 * In the Adl and equM steps, each ColumnReference is returned wrapped in a new ExistsPredicate
 * holding that column. Other nodes go to the base Rewrite.
 */
namespace QueryRewriting {
	internal sealed class ColumnRewriter : BaseRewriter {
		
		protected override SchemaNode Rewrite(SchemaNode a) {
			if (((a is ColumnReference) 
						&& ((currentStep == BindingContext.Adl) 
						|| (currentStep == BindingContext.equM)))) {
				ColumnReference column = ((ColumnReference)(a));
				return (new ExistsPredicate(CodeContext.N().bH(column.i()), false, column));
			}
			return base.Rewrite(a);
		}
	}
}
