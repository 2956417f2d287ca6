/*
 * Sealed message type whose constructor passes code and message unchanged to MessageBase.
 */
namespace Interop
{
	internal sealed class MessageEnvelope : MessageBase
	{
        public MessageEnvelope(int code, string message)
            : base(code, message)
        {
        }
    }
}
