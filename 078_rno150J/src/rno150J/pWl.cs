/*
 * Maps numeric ids to a fixed table of named collations, looked up by id or by a hex string.
 */
using System;

namespace rno150J
{
	internal class pWl
	{

		private static pXi[] Collations = new pXi[]
		{
			new pXi("SQL_Latin1_General_CP1_CI_AS", 38735446068L),
			new pXi("SQL_Latin1_General_CP1_CI_AI", 38737543222L),
			new pXi("Japanese_CI_AS", 73095184384L),
			new pXi("Japanese_CI_AI", 73097281536L),
			new pXi("Latin1_General_CI_AS", 38735446016L),
			new pXi("Latin1_General_CI_AI", 38737543168L)
		};

		/// <summary>
		/// Linear search; an id not in the table returns null.
		/// </summary>
		public static pXi m(long id)
		{
			int index = 0;
			pXi result;
			while (index < pWl.Collations.Length)
			{
				bool flag = id == pWl.Collations[index].v();
				if (flag)
				{
					result = pWl.Collations[index];
					return result;
				}
				index++;
			}
			result = null;
			return result;
		}

		/// <summary>
		/// Text starting with 0x or 0X goes through XFY.A(text, 2) before parsing as hex; an id
		/// missing from the table gives null, and text long.Parse rejects throws.
		/// </summary>
		public static pXi Q(string text)
		{
			bool flag = text.StartsWith("0x") || text.StartsWith("0X");
			if (flag)
			{
				text = XFY.A(text, 2);
			}
			long id = long.Parse(text, System.Globalization.NumberStyles.HexNumber);
			pXi result = pWl.m(id);
			return result;
		}
	}
}
