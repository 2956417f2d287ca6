namespace fx200S
{
	/// <summary>
	/// Comparer for ordering the columns in proper alphanumeric order regardless of names. For example, the column named
	/// "BB" will not be sorted above the column named "C".
	/// </summary>
	internal sealed class ColumnNameComparer : System.Collections.IComparer
	{
		public int Compare(object x, object y)
		{
			string text = (string)x;
			string text2 = (string)y;
			int result;
			bool flag = text.Length == text2.Length;
			if (flag)
			{
				result = text.CompareTo(text2);
			}
			else
			{
				flag = text.Length > text2.Length;
				if (flag)
				{
					result = 1;
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}
	}
}
