namespace ConnectionProperties
{
	interface INodeInfo
	{
		NodeKind GetKind();

		CommandRequest GetKeyInfo();

		ElementList<object> GetValues();

		ConnectionProperties2<NodeKey,ElementList<object>> GetPairs();

		ConnectionProperties2<object,object> GetDefault();
    }
}
