/*
 * Protocol error that always carries code 310 along with the given message.
 */
namespace Archiving {

	internal sealed class EntryFailedException : ProtocolException {
		public EntryFailedException(string message) : base(310, message) {}
	}
}
