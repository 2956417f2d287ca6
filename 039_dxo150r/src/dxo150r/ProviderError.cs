/*
 * Error type over WyG whose constructors only forward their arguments to base constructors.
 */
using dxo150r;

namespace dxo150r
{
    class ProviderError : WyG
    {
        /// <summary>
        /// Supplies zero as the code.
        /// </summary>
        public ProviderError() : base(0)
        {
        }

        public ProviderError(int code, string message) : base(code, message)
        {
        }

        public ProviderError(string message) : base(message)
        {
        }
    }
}
