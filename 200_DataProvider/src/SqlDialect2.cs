/*
 * Overrides escaping and primary key text of SqlDialect. FormatEscapedValue returns its input as
 * is when either delimiter is an empty string, and uses a double quote for both when either is
 * null. It hands each character to the builder, a second time when it equals the first character
 * of sTo. FormatPrimaryKeyConstraint takes only columns whose Unsigned flag is set, passing each
 * Label through QuoteName, and can defer to the base class.
 */
namespace DataProvider
{
	class SqlDialect2 : SqlDialect
	{
		public override string FormatEscapedValue(string s, string sFrom, string sTo)
		{
			if (StringUtil.vO(s))
				return s;

			if ((sFrom != null && sFrom.Length == 0) || (sTo != null && sTo.Length == 0))
				return s;
			if (sTo == null || sFrom == null)
			{
				sTo = "\"";
				sFrom = "\"";
			}

			var cDelimLeft = sFrom[0];
			var cDelimRight = sTo[0];

			var sb = new SqlBuilder();

			for (int i = 0; i < s.Length; i++)
			{
				var c = s[i];
				if (c == cDelimRight)
					sb.NM(c);
				sb.NM(c);
			}
			var sResult = sb.ToString();

			return sResult;
		}		

		public override string FormatPrimaryKeyConstraint(ItemList2<ColumnSpec3> lstColumns)
		{
			SqlBuilder sb = new SqlBuilder();
			foreach (var c in lstColumns)
				if (c.Unsigned)
				{
					if (sb.I() > 0)
						sb.NM(", ");
					sb.NM(QuoteName(c.Label));
				}
			if (sb.I() > 0)
			{
				sb.ab(0, "PRIMARY KEY(");
				sb.NM(")");
				sb.NM(" ENABLED");
				return sb.ToString();
			}
			return base.FormatPrimaryKeyConstraint(lstColumns);
		}

		private string QuoteName(string s)
		{
			return nameQuoting.I(this.FormatEscapedValue(s, "\"", "\""));
		}
		static NameCaseOptions nameQuoting = new NameCaseOptions("\"{0}\"", "?", true, false, true, false, false);

	}
}
