/*
 * Exception type that hands its error code and description unchanged to its base.
 */
namespace dlo220N {
    internal class ProtocolErrorException : fRo {
        public ProtocolErrorException(int errc, string desc)
            : base(errc, desc) {
        }
    }
}
