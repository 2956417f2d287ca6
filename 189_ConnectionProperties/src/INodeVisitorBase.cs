namespace ConnectionProperties
{
	/// <summary>
	/// Public, with one Visit overload per node type. The overload is chosen from the argument's
	/// static type at compile time.
	/// </summary>
	public interface INodeVisitorBase
	{
		void Visit(FilterBuilder node);
		void Visit(CommandContext node);
		void Visit(ColumnEntry node);
		void Visit(Condition node);
		void Visit(NodeKindMarker node);
    }
}
