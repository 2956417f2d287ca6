/*
 * Exposes the pieces of one text column of the current source row as a sequence an option-set
 * consumer can step through. On the first IsEnabled after a reload, the column value is passed to
 * StringUtil.Af. The delimiter is the scope's root path, or a comma when StringUtil.yv holds for
 * that path, and the returned strings feed the nested cursor. Format returns the piece under the
 * cursor.
 */
using System;

namespace QueryEngine
{
	internal sealed class DelimitedField : IOptionSet
	{
		private DbConnection2 source;

		private int columnIndex;

		private NameScope scope;

		private bool loaded;

		private DelimitedField.ValueCursor cursor;

		public DelimitedField(DbConnection2 sourceConnection, int index, NameScope nameScope)
		{
			this.source = sourceConnection;
			this.columnIndex = index;
			this.scope = nameScope;
		}
		/// <summary>
		/// True forces the next IsEnabled to reload from the source's current row; the cursor is
		/// rewound either way.
		/// </summary>
		public void SetEnabled(bool reload)
		{
			if (reload)
			{
				this.loaded = false;
			}
			if (this.cursor != null)
			{
				this.cursor.Reset();
			}
		}

		public bool IsReady()
		{
			bool result = this.cursor != null && this.cursor.MoveBack();
			return result;
		}
		/// <summary>
		/// Each call advances the cursor, so three pieces give true three times, then false.
		/// </summary>
		public bool IsEnabled()
		{
			bool result;
			if (!this.loaded)
			{
				this.Load();
			}
			result = (this.cursor != null && this.cursor.MoveNext());
			return result;
		}
		public string Format(string name)
		{
			string result;
			if (this.cursor != null)
			{
				result = this.cursor.Current(name);
			}
			else
			{
				result = null;
			}
			return result;
		}
		
		public ColumnDefinition2 Build(ColumnBase column)
		{
			ColumnDefinition2 result = this.scope.FindEntryFor(column);
			return result;
		}
		public bool Accepts(NameScope nameScope)
		{
			bool result = (object)this.scope == (object)nameScope;
			return result;
		}
		private string GetDelimiter()
		{
			string text = TableFunctionHelper.GetRootPath(this.scope);
			string result;
			if (StringUtil.yv(text))
			{
				result = ",";
			}
			else
			{
				result = text;
			}
			return result;
		}
		private void Load()
		{
			this.loaded = true;
			// The value is cast to string, so a non-string column value throws here.
			string text = (string)this.source.GetValue(this.columnIndex);
			string[] content = StringUtil.Af(text, this.GetDelimiter());
			this.cursor = new DelimitedField.ValueCursor(content);
		}

		
		
		private sealed class ValueCursor
		{
			private string[] values;

			private int position;

			/// <summary>
			/// A null array becomes one null entry, so the cursor still yields one step whose value
			/// is null.
			/// </summary>
			public ValueCursor(string[] items)
			{
				if (items != null)
				{
					this.values = items;
				}
				else
				{
					this.values = new string[1];
				}
				this.position = -1;
			}
			public int Count()
			{
				int result = this.values.Length;
				return result;
			}
			public bool MoveNext()
			{
				this.position++;
				bool result = this.position < this.Count();
				return result;
			}
			public bool MoveBack()
			{
				this.position--;
				bool result = this.position >= 0;
				return result;
			}
			public void Reset()
			{
				this.position = -1;
			}
			public string Current(string name)
			{
				string result;
				if (this.position < 0 || this.position >= this.Count())
				{
					result = null;
				}
				else
				{
					result = this.values[this.position];
				}
				return result;
			}
		}
	}
}
