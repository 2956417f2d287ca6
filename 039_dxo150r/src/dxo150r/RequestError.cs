/*
 * Error type over WyG, built only from a code and message.
 */
using dxo150r;

namespace dxo150r
{
    class RequestError : WyG
    {
        public RequestError(int code, string message) : base(code, message)
        {
        }
    }
}
