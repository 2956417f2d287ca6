namespace ConnectionProperties
{
	interface IPathNode
	{
		IPathNode GetChild(string name);

		PathEntry GetNode(string name, int index);
    }
}
