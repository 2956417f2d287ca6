/*
 * Presents at most one row with the same value in every column. It keeps only the columns for
 * which IsUnique is true. Read succeeds once when text is set. GetValue returns text converted by
 * StringUtil.Nc with a default of 0, whatever column is asked for. The row count is exactly what
 * the constructor received.
 */
namespace Archiving
{
	internal class ResultSetReader : FilterWrapper
	{
		private int rowCount;
		private ColumnDefinition[] columns;
		private string text;
		private int position;

		/// <summary>
		/// Leaves no columns and no text, so Read returns false and GetValue returns null.
		/// </summary>
		public ResultSetReader(int c)
			: this(c, (ColumnCollection)null, (string)null)
		{
		}

		public ResultSetReader(int c, ColumnCollection d, string f)
		{

            this.rowCount = c;
			ItemList2<ColumnDefinition> idqx = new ItemList2<ColumnDefinition>();
			bool num;
			if (d != null)
			{
				int num1 = 0;
				while (num1 < d.G())
				{
					num = !d.IsUnique(num1);
					if (!num)
					{
						idqx.Add(((IndexedList<ColumnDefinition>)d).f(num1));
					}
					num1++;
				}
			}
			this.columns = idqx.ToTypedArray(typeof(ColumnDefinition));
			this.text = f;
			this.position = -1;
		}

		public override bool IsEmpty()
		{
			bool flag = false;
			return flag;
		}

		/// <summary>
		/// position starts at -1. The first call moves it to 0 and returns true because the old
		/// value was below 0; later calls return false. With no text the result is always false.
		/// </summary>
		public override bool Read()
		{
			bool flag;
			if (this.text != null)
			{
				int num = this.position;
				int num1 = num + 1;
				this.position = num1;
				flag = num < 0;
			}
			else
			{
				flag = false;
			}
			return flag;
		}

		public override bool IsDbNullAt(int c)
		{
			bool flag = false;
			return flag;
		}

		public override void Close()
		{
		}

		public override ColumnDefinition[] GetColumns()
		{
			ColumnDefinition[] fWNArray = this.columns;
			return fWNArray;
		}

		public override object GetValue(int c)
		{
			object obj;
			bool flag = this.text == null;
			if (!flag)
			{
				obj = StringUtil.Nc(this.text, 0);
			}
			else
			{
				obj = null;
			}
			return obj;
		}

		/// <summary>
		/// The requested type d is ignored, and 11 is passed to the base instead.
		/// </summary>
		public override object GetFieldValue(int c, int d)
		{
			object obj = base.GetFieldValue(c, 11);
			return obj;
		}

		public override int GetFieldCount()
		{
			int length = (int)this.columns.Length;
			return length;
		}

		public override int GetRowCount()
		{
			int num = this.rowCount;
			return num;
		}

		public override void Bind(CreateProvider c)
		{
		}

		public string GetSourceText()
		{
			string str = this.text;
			return str;
		}
	}
}
