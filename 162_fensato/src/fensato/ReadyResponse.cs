/*
 * Response with no body to decode; only the header goes to the base, and input is never read.
 */
namespace fensato {
    internal sealed class ReadyResponse : EJd {
        public ReadyResponse(FrameHeader header, EJW input) : base(header) {
        }
    }
}
