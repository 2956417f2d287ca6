/*
 * Groups three Segments, header, body and trailer, each passed through W by Reset at construction.
 */
namespace QueryRewriting
{
    internal class RowBuffers
    {
        private Segment header = new Segment();
        private Segment body = new Segment();
        private Segment trailer = new Segment();

        public RowBuffers()
        {
            Reset();
        }

        private void Reset()
        {
            header.W();
            body.W();
            trailer.W();
        }
    }
}
