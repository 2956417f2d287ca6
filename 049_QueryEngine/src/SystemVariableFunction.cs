/*
 * Only @@ROWCOUNT, matched case-insensitively against the first argument, yields a value; other
 * names or an absent argument give null.
 */
namespace QueryEngine
{
	/*
	 *  @@ROWCOUNT: returns the number of rows affected by the last statement.
	 */
	internal sealed class SystemVariableFunction : SystemFunctionBase
	{
		public SystemVariableFunction() : base("SYSTEM_VARIABLE", 11, 1, 1)
		{
		}

		public override object Evaluate(EvaluationContextBase c, object[] d)
		{
			IConnectionSettings f;
			ExtraProperties h;
			string i;
			int j;
			object k;
			if (d != null && d.Length > 0)
			{
				h = null;
				if (c != null && (f = (IConnectionSettings)c.GetProvider()) != null)
				{
					h = f.GetLastResult();
				}
				i = (string)d[0];
				if (StringUtil2.EqualsIgnoreCase(i, "@@ROWCOUNT"))
				{
					// A missing last result maps to -1, and any negative count is returned as null
					// rather than a number.
					j = h != null ? h.GetRowCount() : -1;
					k = j > -1 ? (object)j : null;
					return k;
				}
			}
			k = null;
			return k;
		}
	}

}
