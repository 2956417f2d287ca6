/*
 * Declares two record types that add no members of their own and only pass their constructor
 * arguments to RecordBase.
 */
namespace Interop
{
	internal class NamedRecord : RecordBase
	{
		public NamedRecord(int id, string name)
			: base(id, name)
		{
		}
	}

	internal class FlexibleRecord : RecordBase
	{
		/// <summary>
		/// The parameterless form passes 0 to the base constructor.
		/// </summary>
		public FlexibleRecord()
			: base(0)
		{
		}

		public FlexibleRecord(int id, string name)
			: base(id, name)
		{
		}

		public FlexibleRecord(string text)
			: base(text)
		{
		}
	}
}
