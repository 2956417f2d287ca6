/*
 * Holds child ERR nodes in insertion order and passes a visitor through vn to each child in that
 * order; vF ignores its argument and Pv returns null.
 */
namespace eg220n
{
	internal abstract class CompositeNode : ERR
	{
		protected CompositeNode() : base(null)
		{
		}

		public void AddChild(ERR child)
		{
			this.children.Add(child);
		}

		public EDh<ERR> GetChildren()
		{
			return this.children;
		}

		public override void vF(EIT<ERw> orderBy)
		{
		}

		public override EIT<ERw> Pv()
		{
			return null;
		}

		public override void vn(Enw visitor)
		{
			using (bZl<ERR> enumerator = this.children.R())
			{
				while (enumerator.MoveNext())
				{
					ERR child = enumerator.Current;
					child.vn(visitor);
				}
			}
		}

		private EDh<ERR> children = new EDh<ERR>();
	}
}
