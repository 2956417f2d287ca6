/*
 * Record that can only be built from a code and a label.
 */
namespace App.Session
{
	internal class LabeledRecord : RecordBase
	{
		public LabeledRecord(int code, string label) : base(code, label)
		{
		}
	}
}
