/*
 * Quotes and checks workbook table and sheet names. EncodeTableName passes a quote before and
 * after the name, "%20" for each space, an extra "'" before each quote, and otherwise each
 * character, run through StringUtil.xx when c is true. IsRangeReference and IsRangeWithBar
 * recognize forms like Sheet!A1:B2 or Sheet#A1|B2 by finding '!' or '#' before the last ':' or
 * '|'. SplitSheetName cuts at the later of the last '!' and the last '#', and ValidateTableName
 * rejects any name containing : \ / ? * [ or ].
 */
using System;

namespace DataProviderCore 
 
{
	internal class TableNameHelper
	{
		public static string EncodeTableName(string b, bool c)
		{
			bool d = !(StringUtil.xf(b));
			if (!(d))
			{
				string y = b;
				return y;
			}
			PathCursor e = new PathCursor();
			e.ch('\'');
			for (int g = 0; g < b.Length; g++)
			{
				char i = b[g];
				bool j = i == ' ';
				if (j)
				{
					e.ch("%20");
				}
				else
				{
					bool o = i == '\'';
					if (o)
					{
						e.ch("'");
						e.ch(b[g]);
					}
					else
					{
						e.ch((c) ? StringUtil.xx(String.Concat(i)) : String.Concat(i));
					}
				}
			}
			e.ch('\'');
			string q = e.ToString();
			return q;
		}
		public static bool IsRangeReference(string b)
		{
			bool d = b != null;
			if (d)
			{
				int g = b.LastIndexOf(":");
				d = g > -1;
				if (d)
				{
					b = b.Substring(0, g);
					d = b.LastIndexOf("!") > -1 || b.LastIndexOf("#") > -1;
					if (d)
					{
						TableNameHelper.ValidateTableName(b);
						return true;
					}
				}
			}
			return false;
		}
		public static bool IsRangeWithBar(string b)
		{
			bool d = b != null;
			if (d)
			{
				int g = b.LastIndexOf("|");
				d = g > -1;
				if (d)
				{
					b = b.Substring(0, g);
					d = b.LastIndexOf("!") > -1 || b.LastIndexOf("#") > -1;
					if (d)
					{
						TableNameHelper.ValidateTableName(b);
						return true;
					}
				}
			}
			return false;
		}
		public static string[] SplitSheetName(string b)
		{
			string text = b;
            string item = null;
			// 'Data!A1:C10' gives {"Data", "A1:C10"}, and 'Data' gives {"Data", null}; a plain
			// 'a:b' has no '!' or '#', so it reaches ValidateTableName whole and throws.
			bool flag = TableNameHelper.IsRangeReference(b) || TableNameHelper.IsRangeWithBar(b);
			if (flag)
			{
				int num = b.LastIndexOf("!");
				int num2 = b.LastIndexOf("#");
				text = b.Substring(0, (num > num2) ? num : num2);
				item = b.Substring(((num > num2) ? num : num2) + 1);
			}
			TableNameHelper.ValidateTableName(text);
			return new string[]
			{
				text,
				item
			};
			
		}

		public static void ValidateTableName(string b)
		{
			string[] c = new string[]
			{
				":",
				"\\",
				"/",
				"?",
				"*",
				"[",
				"]"
			};
			string[] j = c;
			for (int k = 0; k < j.Length; k++)
			{
				string d = j[k];
				bool l = b.Contains(d);
				if (l)
				{
					throw new MetadataException("", StringUtil.xe("The table name [{0}] has invalid characters.", b));
				}
			}
		}
	}
}
