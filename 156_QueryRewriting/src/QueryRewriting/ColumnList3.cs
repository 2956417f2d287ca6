/*
 * Holds an integer index together with a list of Expression2 entries; the one-argument constructor
 * starts it with a new empty list, and GetEntries returns that same list object.
 */
namespace QueryRewriting
{
	public class ColumnList3
	{
		public static readonly int PrimaryMode = 1;

		public static readonly int SecondaryMode = 2;

		private readonly int index;

		private readonly ExpressionList<Expression2> entries;

		public ColumnList3(int index) : this(index, new ExpressionList<Expression2>())
		{
		}

		public ColumnList3(int index, ExpressionList<Expression2> entries)
		{
			this.index = index;
			this.entries = entries;
		}

		public int GetIndex()
		{
			int result = this.index;
			return result;
		}

		public ExpressionList<Expression2> GetEntries()
		{
			ExpressionList<Expression2> result = this.entries;
			return result;
		}
	}
}
