/*
 * Wraps ComparerBase over an initially empty array, where every pair compares equal and no item
 * has a key.
 */
namespace QueryEngine
{
	internal class ItemCollection : ComparerBase<IForeignKeyInfo>
	{
		public ItemCollection() : base(new IForeignKeyInfo[0])
		{
		}

		public IForeignKeyInfo[] ToArray()
		{
			return this.u.V();
		}

		public override int Compare(IForeignKeyInfo x, IForeignKeyInfo y)
		{
			return 0;
		}

		protected internal override string GetKey(IForeignKeyInfo key)
		{
			return null;
		}
	}
}
