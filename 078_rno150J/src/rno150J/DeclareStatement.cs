/*
 * Parses a variable name that must begin with "@", skips a following "as" token, and takes the
 * next token's text as DataType, reporting a missing name or an empty type through parser.H.
 */
namespace rno150J {
    using System;

    internal sealed class DeclareStatement : YY
    {
        public string VariableName = null;
        public string DataType = null;

        public DeclareStatement(MZ parser)
        {
            string text = parser.A().F;
            if (text.StartsWith("@"))
            {
                this.VariableName = text;
                MS ms = parser.A();
                if (ms.Equals("as"))
                {
                    ms = parser.A();
                }
                // A null or empty token text here means no type followed the name.
                this.DataType = ms.F;
                if ((this.DataType == null) || (this.DataType.Length <= 0))
                {
                    parser.H("Expected valid data type.");
                }
            }
            else
            {
                parser.H("Expected variable name.");
            }
        }
    }
}
