namespace ConnectionProperties
{
	/// <summary>
	/// Keys are INodeSequence and values are INodeListWithFlags, as fixed by the IKeyedCollection
	/// arguments.
	/// </summary>
	interface INodeMap : IKeyedCollection<INodeSequence,INodeListWithFlags>
	{
		void AddIfAbsent(INodeSequence key, INodeListWithFlags value);

		INodeListWithFlags FindValue(INodeSequence key);

		bool IsEmpty();

		void RemoveAll(ElementList<INodeSequence> keys);
    }
}
