/*
 * Converts routine nodes back into evaluable expressions for the cached result, while empty column
 * references convert to null. Calls named in CacheQuery.jsonFunctionNames are rebuilt over their
 * converted arguments, and any other routine becomes a placeholder.
 */
namespace QueryEngine
{
	internal sealed class QueryNodeConverter : BindingCache
	{
		public QueryNodeConverter()
		{
		}

		protected internal override Expression2 ConvertEmpty(ColumnReference2 node)
		{
			Expression2 result = null;
			return result;
		}

		protected internal override Expression2 ConvertNode(RoutineReference routine)
		{
			string name = routine.GetName();
			ColumnList<ExpressionBase> arguments = routine.GetArguments();
			for (int index = 0; index < CacheQuery.jsonFunctionNames.Length; index++)
			{
				bool matches = StringUtil.EqualsIgnoreCase(CacheQuery.jsonFunctionNames[index], name);
				if (matches)
				{
					TypedList<Expression2> converted = new TypedList<Expression2>(arguments.GetCount());
					for (int position = 0; position < arguments.GetCount(); position++)
					{
						converted.Add(base.ConvertExpression(arguments.GetItem(position)));
					}
					// JSON_EXTRACT, JSON_COUNT, JSON_SUM, JSON_MIN and JSON_MAX become
					// CachedFunction with the routine's own spelling. JSON_AVG, XML_EXTRACT and
					// EXPR become FunctionExpression with the listed uppercase name.
					bool isGeneric = !StringUtil.EqualsIgnoreCase("JSON_EXTRACT", name) && !StringUtil.EqualsIgnoreCase("JSON_COUNT", name) && !StringUtil.EqualsIgnoreCase("JSON_SUM", name) && !StringUtil.EqualsIgnoreCase("JSON_MIN", name) && !StringUtil.EqualsIgnoreCase("JSON_MAX", name);
					Expression2 result;
					if (!isGeneric)
					{
						result = new CachedFunction(routine, name, converted);
					}
					else
					{
						result = new FunctionExpression(routine, CacheQuery.jsonFunctionNames[index], converted);
					}
					return result;
				}
			}
			// An unlisted routine yields a placeholder whose function resolves to a "Dummy"
			// definition with all counts zero.
			Expression2 dummy = new QueryNodeConverter.DummyResult();
			return dummy;
		}

		internal sealed class DummyResult : FunctionExpression
		{
			public DummyResult() : base(null, null, null)
			{
			}

			public override FunctionDefinition ResolveFunction(EvaluationContext context)
			{
				FunctionDefinition definition = new FunctionDescriptor("Dummy", 0, 0, 0);
				return definition;
			}
		}
	}
}
