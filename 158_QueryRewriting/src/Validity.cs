/*
 * Reads and writes a not-before and not-after pair as a two-item sequence using the plain
 * time-string calls, unlike DateRange, which uses the generalized-time ones.
 */
namespace QueryRewriting
{
    internal sealed class Validity
    {
        public string NotBefore = "";
        public string NotAfter = "";

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.NotBefore = parser.ReadTimeString();
            this.NotAfter = parser.ReadTimeString();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteTimeString(this.NotBefore);
            builder.WriteTimeString(this.NotAfter);
            builder.EndSequence();
        }

    }
}
