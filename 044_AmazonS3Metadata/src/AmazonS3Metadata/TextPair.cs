/*
 * A sealed FlattenException subtype whose constructor passes both strings, in order, to the base.
 */
namespace AmazonS3Metadata
{
    internal sealed class TextPair : FlattenException
    {
        public TextPair(string first, string second) : base(first, second)
        {
        }
    }
}
