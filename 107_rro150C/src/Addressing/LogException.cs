/*
 * Two record types that only forward their constructor arguments to RecordBase and add no members
 * of their own.
 */
namespace Addressing
{
	internal class IndexedRecord : RecordBase
	{
		public IndexedRecord(int index, string name) : base(index, name)
		{
		}
	}

	internal class NamedRecord : RecordBase
	{
		/// <summary>
		/// Passes the fixed value 0 to RecordBase.
		/// </summary>
		public NamedRecord() : base(0)
		{
		}

		public NamedRecord(int index, string name) : base(index, name)
		{
		}

		public NamedRecord(string name) : base(name)
		{
		}
	}
}
