namespace ConnectionProperties
{
	interface IPathLookup
	{
		void Define(string path, string name, string value);

		PathEntry Find(string path, int index);
    }
}
