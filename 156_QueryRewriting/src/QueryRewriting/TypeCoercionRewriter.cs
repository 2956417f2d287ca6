/*
 * For an AbstractTerm, an Equal with p() false becomes a new AbstractTerm built from U() and A()
 * with false and In. A NotEqual with p() true becomes that same In term wrapped in a WrapperNode.
 * These results skip the base rewriter, while every other condition goes to it.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class TypeCoercionRewriter : SqlTreeRewriter
	{
		protected sealed override PredicateNode RewriteCondition(PredicateNode d)
		{
			bool re = !(d is AbstractTerm);
			if (!re)
			{
				AbstractTerm qK = (AbstractTerm)d;
				re = qK.G() != ConditionOperator.Equal || qK.p();
				if (!re)
				{
					return new AbstractTerm(qK.U(), qK.A(), false, ConditionOperator.In);
				}
				re = qK.G() != ConditionOperator.NotEqual || !qK.p();
				if (!re)
				{
					return new WrapperNode(new AbstractTerm(qK.U(), qK.A(), false, ConditionOperator.In));
				}
			}
			return base.RewriteCondition(d);
		}
	}
}
