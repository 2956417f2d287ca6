/*
 * Two internal record types that only forward their constructor arguments to RecordBase.
 */
namespace AdoOperations
{
	internal class KeyedRecord : RecordBase
	{
		public KeyedRecord(int id, string name) : base(id, name)
		{
		}
	}

	internal class NamedRecord : RecordBase
	{
		/// <summary>
		/// Passes only 0 to the base constructor, supplying no name.
		/// </summary>
		public NamedRecord() : base(0)
		{
		}

		public NamedRecord(int id, string name) : base(id, name)
		{
		}

		public NamedRecord(string name) : base(name)
		{
		}
	}
}
