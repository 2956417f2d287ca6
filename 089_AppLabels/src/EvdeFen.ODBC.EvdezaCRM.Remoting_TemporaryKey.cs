/*
 * Defines two record types whose constructors pass their arguments straight on to RecordBase.
 */
namespace App.Labels
{
	internal class IndexedRecord : RecordBase
	{
		public IndexedRecord(int value, string text) : base(value, text)
		{
		}
	}

	internal class DefaultRecord : RecordBase
	{
		/// <summary>
		/// Passes only the value 0 to the base constructor, with no text.
		/// </summary>
		public DefaultRecord() : base(0)
		{
		}

		public DefaultRecord(int value, string text) : base(value, text)
		{
		}

		public DefaultRecord(string text) : base(text)
		{
		}
	}
}
