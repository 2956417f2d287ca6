/*
 * A group node tagged with a number. XS copies the number, copies each child through the child's
 * own XS in order, then calls vI with this.
 */
namespace eg220n
{
	internal class NumberedGroupNode : CompositeNode
	{
		public NumberedGroupNode(int number)
		{
			this.number = number;
		}

		public override object XS()
		{
			NumberedGroupNode copy = new NumberedGroupNode(this.number);
			using (bZl<ERR> enumerator = base.GetChildren().R())
			{
				while (enumerator.MoveNext())
				{
					ERR child = enumerator.Current;
					copy.AddChild((ERR)child.XS());
				}
			}
			copy.vI(this);
			return copy;
		}

		public int GetNumber()
		{
			return this.number;
		}

		private int number;
	}
}
