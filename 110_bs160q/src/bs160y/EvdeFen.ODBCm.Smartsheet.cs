/*
 * Declares two exception types whose constructors pass their arguments unchanged to the matching
 * Jxi base constructors.
 */
using bs160y;
namespace bs160y
{
    internal class DriverException : Jxi
    {
        public DriverException(int a, string b) : base(a, b)
        {
        }
        internal static byte[] Payload;
    }
    
    internal class ProviderException : Jxi
    {
        /// <summary>
        /// The parameterless form supplies zero as the single base argument.
        /// </summary>
        public ProviderException() : base(0)
        {
        }
        
        public ProviderException(int a, string b) : base(a, b)
        {
        }
        
        public ProviderException(string a) : base(a)
        {
        }
    }
}
