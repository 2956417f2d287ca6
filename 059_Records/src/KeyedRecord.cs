/*
 * A sealed record type whose constructor passes its key and name directly to RecordBase.
 */
namespace Records
{
	sealed class KeyedRecord : RecordBase
	{
		public KeyedRecord (int key, string name) : base(key, name)
		{
		}
	}
}
