/*
 * Rewrites a COALESCE call into a CASE routine. Each argument but the last is tested with IS NOT
 * against the LiteralValue.k() literal and paired with itself as the result, and the last argument
 * is the fallback.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class CoalesceRule : ISessionResolver
	{
		public SchemaNode Rewrite(NamedReference reference)
		{
			SchemaNode result;
			if (!StringUtil.nk("COALESCE", reference.GetName()))
				return reference;
			ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
			// The first CASE argument stays null, and condition/result pairs follow it.
			arguments.Add(null);
			// The cast assumes CanRewrite was checked first, which also guarantees at least two
			// arguments.
			RoutineReference routine = (RoutineReference)reference;
			// COALESCE(a, b, c) gives null, a IS NOT k, a, b IS NOT k, b, c. The loop stops before
			// the last argument, which is then appended alone as the fallback.
			for (int i = 0; i < routine.GetArguments().j() - 1; i++)
			{
				SchemaNode argument = routine.GetArguments().N(i);
				ComparisonExpression notNull = new ComparisonExpression(argument, ComparisonOp.IS_NOT, new RowMatch(LiteralValue.k()));
				arguments.Add(notNull);
				arguments.Add(argument);
			}

			arguments.Add(routine.GetArguments().N(routine.GetArguments().j() - 1));
			if (routine.IsDelimited())
				result = new RoutineReference("CASE", routine.GetAlias(), arguments);
			else
				result = new RoutineReference("CASE", arguments);
			return result;
		}

		public bool CanRewrite(NamedReference reference)
		{
			if (!(reference is RoutineReference))
				return false;
			RoutineReference routine = (RoutineReference)reference;
			return StringUtil.nk("COALESCE", routine.GetName()) && routine.GetArguments().j() > 1;
		}
	}
}
