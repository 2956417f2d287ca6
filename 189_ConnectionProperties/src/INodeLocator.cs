namespace ConnectionProperties
{
	interface INodeLocator
	{
		INodeInfo Locate(CommandHandle handle);

		INodeInfo LocateKey(CommandRequest request);

		ConnectionHandle GetRoot();

		void SetRoot(ConnectionHandle root);
    }
}
