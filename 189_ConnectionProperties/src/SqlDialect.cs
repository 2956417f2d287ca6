/*
 * Supplies SQL text rules for a session: a shared IdentifierFormatter whose two patterns wrap
 * names in double quotes and put @ before them, quoted two-part names joined by a dot, and "<>"
 * for not-equal comparisons.
 */
namespace ConnectionProperties
{
	internal class SqlDialect : SessionHandle
	{
		public override IdentifierFormatter GetLiteralFormat()
		{
			IdentifierFormatter format = Format;
			return format;
		}
		/// <summary>
		/// Each part is quoted only when StringUtil2.Ak rejects it, and the dot is written only if
		/// the first part was; example: parts S and T give "S"."T", and T alone gives "T".
		/// </summary>
		public override string QuoteQualifiedName(FilterBuilder name)
		{
			SqlBuilder builder = new SqlBuilder();
			string schema = name.Q();
			bool isEmpty = StringUtil2.Ak(schema);
			if (!isEmpty)
			{
				builder.Av("\"");
				builder.Av(name.Q());
				builder.Av("\"");
			}
			string objectName = name.m();
			isEmpty = StringUtil2.Ak(objectName);
			if (!isEmpty)
			{
				isEmpty = (builder.k() <= 0);
				if (!isEmpty)
				{
					builder.Av(".");
				}
				builder.Av("\"");
				builder.Av(name.m());
				builder.Av("\"");
			}
			string result = builder.ToString();
			return result;
		}
		/// <summary>
		/// Returns "&lt;&gt;" only for BinaryOperator.NotEqual; any other operator, or a null
		/// expression, yields null.
		/// </summary>
		public override string GetNotEqualOperator(BinaryExpression2 expression)
		{
			string result;
			bool flag = expression == null;
			if (flag)
			{
				result = null;
			}
			else
			{
				flag = (BinaryOperator.NotEqual == expression.p());
				if (flag)
				{
					result = "<>";
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
		private static IdentifierFormatter Format = new IdentifierFormatter("\"{0}\"", "@{0}", false, true, false, false, false);
	}
}
