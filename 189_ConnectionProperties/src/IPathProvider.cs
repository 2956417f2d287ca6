namespace ConnectionProperties
{
	interface IPathProvider
	{
		void SetRootNode(ConnectionHandle root);
		ConnectionHandle GetRootNode();
    }
}
