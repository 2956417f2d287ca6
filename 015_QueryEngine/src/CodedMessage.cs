/*
 * Defines a sealed exception subtype that passes its integer code and message unchanged to
 * CryptoException's constructor.
 */
using System;

namespace QueryEngine
{
    internal sealed class CodedMessage : CryptoException
    {
        public CodedMessage(
            Int32 code,
            String message
        ) : 
            base(
                code,
                message
                )
        {
        }
    } // class
}
