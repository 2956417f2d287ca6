/*
 * Flattens an IEntry into a list that alternates column name and value. Names come from the
 * entry's hashtable keys when hE() is true, otherwise from hO(). A pair is dropped when
 * StringHelper.Ev holds for the name or the value, or when StringHelper.mF finds the name in the
 * skip list.
 */
using System.Collections;
using System.Collections.Generic;

namespace QueryEngine
{
	// 列名と値の組を生成します。
	sealed class NameValueCollector
	{
		public NameValueCollector(string[] valueSkipDefaultColumns)
		{
			this.valueSkipDefaultColumns = valueSkipDefaultColumns;
		}

		// 列名と値を交互に並べた配列を生成します。
		public System.Collections.Generic.List<string> CollectNames(IEntry stat)
		{
			// The buffer is reused across calls, and the returned list is a new copy of it.
			if (items == null)
			{
				items = new Off<string>(30);
			}
			else
			{
				items.Clear();
			}

			if (stat.hE())
			{ // column-valuesペアの場合
				Hashtable colValues = stat.hm();
				foreach (object column in colValues.Keys)
				{
					AppendValue((Off<string>)items, stat, (string)column, valueSkipDefaultColumns);
				}
			}
			else
			{ // column-valuesペアでない場合
				string[] columns = stat.hO();
				for (int j = 0; j < columns.Length; j++)
				{
					AppendValue((Off<string>)items, stat, columns[j], valueSkipDefaultColumns);
				}
			}

			// An empty result returns null rather than an empty list, and with hashtable input the
			// pair order follows key enumeration.
			if (items.Count > 0)
			{
				return new System.Collections.Generic.List<string>(items.ToArray());
			}
			else
			{
				return null;
			}
		}

		private static void AppendValue(Off<string> list, IEntry stat, string column, string[] valueSkipDefaultColumns)
		{
			if (!StringHelper.Ev(column)
			 && !StringHelper.mF(valueSkipDefaultColumns, column))
			{
				string val = stat.sQ(column, 0);
				if (!StringHelper.Ev(val))
				{
					list.Add(column);
					list.Add(val);
				}
			}
		}

		string[] valueSkipDefaultColumns; List<string> items;
	}

}
