/*
 * Tests one cell against a stored operator and value: LIKE builds an anchored regular expression
 * from the value, and every other operator turns the sign of CsvUtil.Compare(value, cell) into a
 * boolean.
 */
namespace dzo150j
{
	internal class CsvFilter
	{
		private int column;

		private string op = "=";

		private string value = "";

		public int GetColumn()
		{
			int a = column;
			return a;
		}

		internal CsvFilter()
		{
		}

		/// <exception cref="GXX">GXX</exception>
		public bool Matches(string cell, Gaq cache)
		{
			bool f;
			if ("LIKE".Equals(op))
			{
				if (cell == null)
				{
					cell = "";
				}
				// % becomes any run of characters and ? at most one, newlines included, so the
				// pattern a% matches abc, and a? matches a or ab.
				string c = CsvUtil.Replace(value, "%", "(.|\n)*");
				c = CsvUtil.Replace(c, "?", "(.|\n)?");
				System.Text.RegularExpressions.Regex d = new System.Text.RegularExpressions.Regex("\\A" + c + "\\z",
					System.Text.RegularExpressions.RegexOptions.Multiline);
				f = d.Match(cell).Success;
			}
			else
			{
				// The stored value is the left operand, so the signs read inverted: for > with
				// value 10 and cell 25, Compare returns -1 and the cell passes.
				int e = CsvUtil.Compare(value, cell, cache);
				if ("=".Equals(op))
				{
					f = e == 0;
				}
				else if ("<>".Equals(op))
				{
					f = e != 0;
				}
				else if (">".Equals(op))
				{
					f = e < 0;
				}
				else if ("<".Equals(op))
				{
					f = e > 0;
				}
				else if (">=".Equals(op))
				{
					f = e <= 0;
				}
				else if ("<=".Equals(op))
				{
					f = e >= 0;
				}
				else
				{
					throw new GXX("Invalid operator " + op);
				}
			}
			return f;
		}
	}
}
