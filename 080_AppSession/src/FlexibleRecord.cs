/*
 * Record buildable three ways; each constructor just forwards its arguments to RecordBase.
 */
namespace App.Session
{
	internal class FlexibleRecord : RecordBase
	{
		public FlexibleRecord() : base(0)
		{
		}
		public FlexibleRecord(int code, string label) : base(code, label)
		{
		}
		public FlexibleRecord(string text) : base(text)
		{
		}
	}
}
