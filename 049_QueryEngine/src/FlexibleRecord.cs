/*
 * Adds no members; each constructor only calls a RecordBase constructor.
 */
namespace QueryEngine
{
	internal class FlexibleRecord : RecordBase
	{
		/// <summary>
		/// The parameterless form passes 0 to the base.
		/// </summary>
		public FlexibleRecord() : base(0)
		{
		}

		public FlexibleRecord(int code, string value) : base(code, value)
		{
		}

		public FlexibleRecord(string value) : base(value)
		{
		}
	}
}
