namespace ConnectionProperties
{
	interface IDocumentStore
	{
		string GetId();
		IStringSource GetItems();
		IStreamWriter GetWriter();
		IStringLookupTable GetReader();
		string GetName();
		bool IsLoaded();
		bool Exists(string key);
		string GetPath(string key); 
		object GetRaw(string key);
		void SetRaw(string key, object value);
		RowCursor Find(string key, ExecutionInfo info); 
    }
}
