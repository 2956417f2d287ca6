/*
 * Holds one parsed pair: the key as typed, its resolved keyword and its value.
 */
namespace QueryEngine
{
	internal class ConnectionStringEntry
	{
		public string RawKey;

		public string Keyword;

		public string Value;

		public ConnectionStringEntry()
		{
		}
	}
}
