/*
 * Base class for converters that turn a column's string value into a typed object through
 * ReadValue. Their Create methods fetch two TypeMap objects from the session, or TypeMap.eee when
 * there is no session, and Initialize stores them together with the column.
 */
using System;

namespace QueryEngine
{
	internal abstract class ValueConverter2
	{
		protected internal TypeMap ValueReader;

		protected internal TypeMap TypeMapper;

		protected internal IColumnInfo Column;

		protected internal bool KeepRawString;

		public abstract object ReadValue(string i, int j, int k);

		/// <summary>
		/// The second argument is stored as TypeMapper and the third as ValueReader.
		/// </summary>
		protected internal void Initialize(IColumnInfo column, TypeMap dtf, TypeMap tf)
		{
			Column = column;
			TypeMapper = dtf;
			ValueReader = tf;
		}

		protected internal void SetKeepRawString(bool k)
		{
			KeepRawString = k;
		}

		protected internal static TypeMap GetTypeMapper(ISessionContext i)
		{
			if (i != null)
			{
				return i.GetProfileLogFactory();
			}
			return TypeMap.eee;
		}

		protected internal static TypeMap GetValueReader(ISessionContext i)
		{
			if (i != null)
			{
				return i.GetLogFactory();
			}
			return TypeMap.eee;
		}

		/// <summary>
		/// Checks whether j equals one entry of the comma-separated list i after trimming spaces
		/// around the entry. For "DATE, TIME" and "TIME", the second entry spans positions 6 to 9,
		/// its length matches, and StringUtil.H makes the final comparison.
		/// </summary>
		protected internal static bool ContainsTypeName(string i, string j)
		{
			if (!StringUtil.wF(i) && !StringUtil.wF(j))
			{
				int k = 0;
				while (k < i.Length)
				{
					int num = i.IndexOf(",", k);
					if (num == -1)
					{
						num = i.Length;
					}
					int num2;
					for (num2 = num - 1; i[k] == ' '; k++)
					{
					}
					while (i[num2] == ' ')
					{
						num2--;
					}
					if (j.Length - 1 == num2 - k && StringUtil.H(j, 0, i, k, j.Length))
					{
						return true;
					}
					k = num + 1;
				}
			}
			return false;
		}
	}
}
