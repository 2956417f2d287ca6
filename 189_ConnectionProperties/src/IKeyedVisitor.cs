namespace ConnectionProperties
{
	/// <summary>
	/// The constraint limits TNode to IVisitable types.
	/// </summary>
	interface IKeyedVisitor<TNode> where TNode : IVisitable
	{
		int Visit(TNode node);

    }
}
