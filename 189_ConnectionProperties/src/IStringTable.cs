namespace ConnectionProperties
{
	interface IStringTable
	{
		ConnectionProperties2<string, string> GetPairs(); 
		ElementList<string> GetKeys(); 
		/// <summary>
		/// GetValue and GetOrDefault both take a raw flag.
		/// </summary>
		string GetValue(bool raw); 
		string GetOrDefault(string key, bool raw); 
		bool ContainsKey(string key); 
		string Concat(string first, string second); 
		void Clear(); 
    }
}
