/*
 * Rewrites NULLIF(a, b) into a CASE routine with a null first slot followed by condition/result
 * pairs, using k for the LiteralValue.k() literal. If both a and b are IS k, the result is k. If
 * either is IS k, the result is a. If a NE b, the result is a, and otherwise the fallback is k.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class NullIfRule : ISessionResolver
	{
		public SchemaNode Rewrite(NamedReference reference)
		{
			SchemaNode result;
			if (!StringUtil.nk("NULLIF", reference.GetName()))
				return reference;
			RoutineReference routine = (RoutineReference)reference;
			ColumnCollection<SchemaNode> arguments = new ColumnCollection<SchemaNode>();
			arguments.Add(null);
			arguments.Add(new LogicalExpression(new ComparisonExpression(routine.GetArguments().N(0), ComparisonOp.IS, new RowMatch(LiteralValue.k())), LogicalOperator.AND, new ComparisonExpression(routine.GetArguments().N(1), ComparisonOp.IS, new RowMatch(LiteralValue.k()))));
			arguments.Add(new RowMatch(LiteralValue.k()));
			arguments.Add(new LogicalExpression(new ComparisonExpression(routine.GetArguments().N(0), ComparisonOp.IS, new RowMatch(LiteralValue.k())), LogicalOperator.OR, new ComparisonExpression(routine.GetArguments().N(1), ComparisonOp.IS, new RowMatch(LiteralValue.k()))));
			arguments.Add(routine.GetArguments().N(0));
			// This pair is reached only when neither argument is IS k, so NE compares two non-k
			// values; when they are equal, the fallback k is returned.
			arguments.Add(new ComparisonExpression(routine.GetArguments().N(0), ComparisonOp.NE, routine.GetArguments().N(1)));
			arguments.Add(routine.GetArguments().N(0));
			arguments.Add(new RowMatch(LiteralValue.k()));
			if (reference.IsDelimited())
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
			// Rewrite reads arguments 0 and 1 directly, so exactly two are required.
			return StringUtil.nk("NULLIF", routine.GetName()) && 2 == routine.GetArguments().j();
		}
	}
}
