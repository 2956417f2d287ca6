/*
 * Finds operand wrappers by a case-insensitive key built from an expression's text and title.
 */
namespace QueryEngine
{
	class WrapperCache : SyncHashtable<string, OperandWrapper>
	{
		private static string MakeKey(IExpression expression)
		{
			// For example, text "T" and title "Id" give "t->id". A null part joins as empty, so a
			// null text gives "->id".
			string key = expression.GetText() + "->" + expression.GetTitle();
			string lowered = key.ToLower();
			return lowered;
		}

		public OperandWrapper Find(IExpression expression)
		{
			OperandWrapper result;
			if (expression == null)
			{
				result = null;
			}
			else
			{
				string key = MakeKey(expression);
				result = Get(key);
			}
			return result;
		}

        public void Store(OperandWrapper wrapper)
		{
			if (wrapper == null)
			{
				return;
			}
			string key = MakeKey(wrapper);
			Put(key, wrapper);
		}
	}
}
