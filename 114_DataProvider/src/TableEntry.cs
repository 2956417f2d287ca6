/*
 * Holds one cached table: its name, an optional column set and its rows as property bags. The
 * columns may start out null; SetKeys fills them in from inserted keys, and GetColumnInfos falls
 * back to the first row's property names while they stay null. GetRows returns a new list with the
 * same row objects, so callers can filter it without changing the entry.
 */
using System;

namespace DataProvider
{
	internal sealed class TableEntry
	{
		private string name;

		private ScriptText columns;

		private ItemList<IPropertyBag> rows;

		public TableEntry(string name, ItemList<ColumnInfo> columns, ItemList<IPropertyBag> rows)
		{
			this.name = name;
			if (columns != null)
			{
				this.columns = new ScriptText(columns.o());
			}
			else
			{
				this.columns = null;
			}
			this.rows = rows;
		}

		/// <summary>
		/// Adds ColumnInfo(name, name) for each key not already present, and calls E() only when
		/// something was added. Null keys are ignored.
		/// </summary>
		public void SetKeys(ItemList<string> keys)
		{
			if (keys == null)
			{
				return;
			}
			if (columns == null)
			{
				columns = new ScriptText();
			}
			bool flag = false;
			Cursor<string> e = keys.u();
			try
			{
				while (e.MoveNext())
				{
					string current = e.Current;
					if (!columns.K(current))
					{
						columns.f(new ColumnInfo(current, current));
						flag = true;
					}
				}
			}
			finally
			{
				if (e != null)
				{
					((IDisposable)e).Dispose();
				}
			}
			if (flag)
			{
				columns.E();
			}
		}

		public string GetName()
		{
			return name;
		}

		public ColumnInfo[] GetColumnInfos()
		{
			if (columns != null)
			{
				return columns.an();
			}
			ItemList<ColumnInfo> list = new ItemList<ColumnInfo>();
			// With no columns and no rows, the result is an empty array.
			if (rows.G() > 0)
			{
				string[] array = rows.iJ(0).tJ();
				foreach (string text in array)
				{
					list.Add(new ColumnInfo(text, text));
				}
			}
			return list.M(typeof(ColumnInfo));
		}

		public ItemList<IPropertyBag> GetRows()
		{
			ItemList<IPropertyBag> val = new ItemList<IPropertyBag>();
			Cursor<IPropertyBag> enumerator = rows.u();
			try
			{
				while (enumerator.MoveNext())
				{
					IPropertyBag current = enumerator.Current;
					val.Add(current);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return val;
		}

		public void AddRow(IPropertyBag row)
		{
			rows.Add(row);
		}
	}
}
