namespace ConnectionProperties
{
	interface IVisitable
	{
		void Accept(INodeVisitorBase visitor);
    }
}
