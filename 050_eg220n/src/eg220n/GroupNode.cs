/*
 * XS copies each child through the child's own XS, adds the copies in order to a new GroupNode,
 * then calls vI with this.
 */
namespace eg220n
{
	internal class GroupNode : CompositeNode
	{
		public override object XS()
		{
			GroupNode copy = new GroupNode();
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
	}
}
