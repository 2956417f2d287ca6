/*
 * Sorts ColumnSpec2 rows by their "ColumnName" value using string.CompareTo, and reads that same
 * value as a row's name. A null row compares as equal. A SinkException while reading leaves the
 * comparison result at its current value or the name as "".
 */
namespace QueryEngine
{
	using System;

    internal class ColumnNameComparer : ColumnCollection<ColumnSpec2> {
        public override int CompareItems(ColumnSpec2 left, ColumnSpec2 right) {
			if (left != null && right != null)
			{
				string[] array = new string[]
				{
					"ColumnName"
				};
				int num = 0;
				try
				{
					for (int i = 0; i < array.Length; i++)
					{
						string text = left.eo(array[i]);
						string text2 = right.eo(array[i]);
						num = text.CompareTo(text2);
						if (num != 0)
						{
							break;
						}
					}
				}
				catch (SinkException)
				{
				}
				return num;
			}
			return 0;
        }
        protected internal override string GetName(ColumnSpec2 row) {
			try
			{
				string result = row.eo("ColumnName");
				return result;
			}
			catch (SinkException)
			{
			}
			return "";
        }
    }
}
