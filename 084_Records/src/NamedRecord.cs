/*
 * A sealed RecordBase subtype whose constructor only forwards the code and message to the base.
 */
namespace Records {

	internal sealed class NamedRecord : RecordBase{
		public NamedRecord(int code, string message) : base(code, message)
		{
		}
	}
}
