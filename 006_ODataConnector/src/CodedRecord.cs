/*
 * A record type built only from a code and text, both handed to RecordBase.
 */
namespace ODataConnector
{
	internal class CodedRecord : RecordBase
	{
		public CodedRecord(int code, string text) : base(code, text)
		{
		}
	}
}
