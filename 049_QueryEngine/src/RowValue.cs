/*
 * A row value that sends position updates to its parent when it has one. Its equality means
 * Compare returns 0 under the comparer given at construction.
 */
namespace QueryEngine
{
	internal class RowValue : RowValueBase
	{
		private ComparerSource comparer;

		public RowValue(string name, IRelation parent, ComparerSource comparer) : base(name, parent)
		{
			this.comparer = comparer;
		}

		public override void SetPosition(int value)
		{
			if (GetParent() != null)
			{
				GetParent().SetPosition(value);
			}
			else
			{
				base.SetPosition(value);
			}
		}

		public override bool Equals(object other)
		{
			return Compare((IValue)other, comparer) == 0;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public static string Tag = "ROWVALUE";
	}
}
