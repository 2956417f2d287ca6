/*
 * Reads and writes a start time and an end time as a two-item sequence, using the generalized-time
 * string calls for both; Start always comes first.
 */
namespace QueryRewriting
{
    internal sealed class DateRange
    {
        public string Start = "";
        public string End = "";

        public void Decode(AsnParser parser)
        {
            parser.BeginSequence();
            this.Start = parser.ReadGeneralizedTimeString();

            this.End = parser.ReadGeneralizedTimeString();
            parser.EndSequence();
        }

        public void Encode(AsnBuilder builder)
        {
            builder.BeginSequence();
            builder.WriteGeneralizedTimeString(this.Start);
            builder.WriteGeneralizedTimeString(this.End);
            builder.EndSequence();
        }

    }
}
