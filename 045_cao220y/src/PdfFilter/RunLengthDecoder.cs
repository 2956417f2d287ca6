/*
 * Decoding runs the base filter first, then wraps its DecodedStream output in a RunLengthStream
 * that is returned.
 */
namespace PdfFilter
{
    internal sealed class RunLengthDecoder : FilterDecoder
    {
        public RunLengthDecoder(FilterContext context, FilterParameters parameters) : base(context, parameters)
        {
        }

        public override PdfStream Decode(PdfInputStream input, DecodeOptions options)
        {
            // The cast throws InvalidCastException if the base returns any other PdfStream type.
            DecodedStream decoded = (DecodedStream)base.Decode(input, options);
            PdfStream result = new RunLengthStream(decoded);
            return result;
        }
    }
}
