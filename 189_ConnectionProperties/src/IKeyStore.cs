namespace ConnectionProperties
{
	interface IKeyStore
	{
		/// <summary>
		/// Stores IDisposer values by string key.
		/// </summary>
		void Store(string key, IDisposer value);

		IDisposer Fetch(string key);

		void Drop(string key);

		void Clear();
    }
}
