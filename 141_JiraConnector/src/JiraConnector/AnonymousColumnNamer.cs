/*
 * Replaces select items whose m() returns null with new TableNode, ViewNode or ColumnNode
 * instances. Each replacement keeps the original yT() value and takes a generated string. Other
 * items pass through unchanged. For table items that ColumnNameRules.rq accepts, the string comes
 * from StringHelper.H applied to the source's a().
 */
namespace JiraConnector
{
	/// <summary>
	/// A rewriter that gives generated column names to select items that have none.
	/// </summary>
	sealed class AnonymousColumnNamer : RewriterBase
	{
		protected override IResultItem RewriteColumn( IResultItem item)           //' overrides ' 
		{
			if (this.azn == ModelKind.SELECT)                   //' applies only to Select ' 
			{
				if (item is TableNode)
				{
					ColumnNameRules rules = new ColumnNameRules();
					string s = null;
					if (null == item.m())
					{
						if (rules.rq(item))
						{
							IIssueSource source = (IIssueSource)item.yT();
							string name = source.a();
							s = StringHelper.H(name, 2);
						}
						else
						{
							// This is a post-increment, and one counter on this instance serves
							// all three node kinds, so the first fallback is Column0 and the next
							// is Column1.
							s = "Column" + (this.counter++);
						}
						TableNode node = (TableNode)item;
						return new TableNode(s, (IIssueSource)node.yT());
					}
				}
				if (item is ViewNode)
				{
					if (null == item.m())
					{
						string s = "Column" + (this.counter++);
						ViewNode node = (ViewNode)item;
						return new ViewNode(s, (ViewDefinition)node.yT());
					}
				}
				if (item is ColumnNode)
				{
					if (null == item.m())
					{
						string s = "Column" + (this.counter++);
						ColumnNode node = (ColumnNode)item;
						return new ColumnNode(s, (ColumnDefinition)node.yT());
					}
				}
			}
			return item;
		}

		//' Fields ' 
		private int counter = 0;
	}
}
