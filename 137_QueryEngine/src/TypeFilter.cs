/*
 * Rewrites node lists. Outside the Select stage it defers to the base rewriter; in Select it keeps
 * only the Expression items, passes them to Normalizer.A and returns them cast back to G in a new
 * list, dropping the other items.
 */
using System;

namespace QueryEngine
{
	internal class TypeFilter : QueryTreeRewriter
	{
		protected override NodeList<G> Rewrite<G>(NodeList<G> list)
		{
			if (this.currentStage != ExecutionMode.Select)
			{
				return base.Rewrite<G>(list);
			}
			NodeList<Expression> expressions = new NodeList<Expression>();
			IExpressionEnumerator<G> enumerator = list.fr();
			try
			{
				while (enumerator.MoveNext())
				{
					G item = enumerator.Current;
					if (item is Expression)
					{
						expressions.Add((Expression)(object)item);
					}
				}
			}
			finally
			{
				// Each enumerator is disposed in a finally block, so an exception during iteration
				// still releases it.
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			Normalizer.A(expressions);
			NodeList<G> result = new NodeList<G>();
			IExpressionEnumerator<Expression> enumerator2 = expressions.fr();
			try
			{
				while (enumerator2.MoveNext())
				{
					Expression expression = enumerator2.Current;
					result.Add((G)(object)expression);
				}
			}
			finally
			{
				if (enumerator2 != null)
				{
					((IDisposable)enumerator2).Dispose();
				}
			}
			return result;
		}
	}
}
