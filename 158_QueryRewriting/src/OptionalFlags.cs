/*
 * Reads a sequence of up to two items, a boolean and then an integer. A missing item leaves its
 * default, false or -1, and the class has no Encode.
 */
namespace QueryRewriting
{
    internal sealed class OptionalFlags
    {
        public bool Enabled = false;
        public int Limit = -1;

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            if (parser.HasMoreChildren())
            {
                this.Enabled = parser.ReadBoolean();
            }

            if (parser.HasMoreChildren())
            {
                this.Limit = parser.DecodeInteger();
            }

            parser.EndSequence();
        }

    }
}
