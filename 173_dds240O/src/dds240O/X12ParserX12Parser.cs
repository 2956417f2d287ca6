namespace dds240O
{
    using System;

    /// <summary>  Represents a simple X12 parser.</summary>
    /// <seealso cref="dds240O.X12Parser">
    /// </seealso>
    internal sealed class X12ParserX12Parser : X12Parser
    {
        public X12ParserX12Parser(Object d, Object c) : base(d, c) {
            
            // The base constructor has already applied mode 0. This call switches the parser to
            // mode 1, which rebinds the X12 object that the index parser uses.
            SetMode(1);
        }
    }

}
