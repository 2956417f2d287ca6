/*
 * Wraps one inner TreeItem and forwards label, validity, visiting and slot choice to it, while
 * subclasses reshape child lookups through AdaptKeyed and AdaptMatched. SetInner swaps the wrapped
 * item and drops the cached child list, which GetChildren rebuilds lazily.
 */
namespace XmlDataProvider
{
	internal abstract class ForwardingNode : NodeBase
	{
#region Definition
		TreeItem	                           j;
		ItemList2<TreeItem> A;
		protected abstract ResolvedNode				AdaptKeyed(ResolvedNode child);
		protected abstract ResolvedNode				AdaptMatched(ResolvedNode child);
		protected ForwardingNode(string name, ItemBase scope) : base(name, scope)
		{
		}
		protected ItemBase GetInner()
		{
			return(j);
		}
		public override void SetInner(TreeItem nav_old, TreeItem nav_new)
		{
			j = nav_new;
			// Clearing the cache makes the next GetChildren build its list around the new item.
			A = null;
		}
		public override ItemList2<TreeItem> GetChildren()
		{
			// While j is null, A stays null, null is returned, and the build is retried on every
			// call.
			if (A == null)
			{
			if (j != null)
			{
				A = new ItemList2<TreeItem>();
				A.Add(j);
			}
			}
			return(A);
		}
		public override bool IsValid()
		{
			return(j.IsValid());
		}
		public override string GetLabel()
		{
			return(j.GetLabel());
		}
		public override void Accept(Visitor traverser)
		{
			j.Accept(traverser);
		}
#endregion // Definition

#region Identify X
		protected override ResolvedNode CreateChild(Query type)
		{
			return (AdaptKeyed(j.FindChild(type)));
		}

		public override ResolvedNode MatchChild(Query type)
		{
			return (AdaptMatched(j.MatchChild(type)));
		}
#endregion // Identify X
#region Pick Case Forward
		protected override ColumnDefinition GetSlot(int min, int max)
		{
			// With no inner item, the default slot for min is used.
			return j == null ? GetDefaultSlot(min) : j.SelectSlot(min,max);
		}
#endregion // Pick Case Forward
	}
}
