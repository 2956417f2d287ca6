/*
 * Offers one constructor only, so callers must supply both code and value.
 */
namespace QueryEngine
{
	internal class NamedRecord : RecordBase
	{
		public NamedRecord(int code, string value) : base(code, value)
		{
		}
	}
}
