namespace JiraConnector
{
	/// <summary>
	/// A rewriter that wraps column definitions in column nodes for select models.
	/// </summary>
	sealed class ColumnNodeFactory : RewriterBase
	{
		protected override IFilterNode RewriteColumn( IFilterNode node)      //' overrides ' 
		{
			// Late-evaluated selects also get column nodes here, unlike the unaliased-name
			// rewriter, which acts on plain selects only.
			if (node is ColumnDefinition && 
				(this.azn == ModelKind.SELECT || this.azn == ModelKind.SELECT_LATEVAL))
			{
				ColumnDefinition column = (ColumnDefinition)node;
				// Anything else goes to the base rewriter.
				return new ColumnNode(NodeFactory.K().KV(column.t()), false, column);
			}
			return base.RewriteColumn(node);
		}
	}
}
