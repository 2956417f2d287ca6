/*
 * A BsonWriter over sink e that also keeps the byte array l in data.
 */
namespace ApiScript.Translation
{
    internal class ByteArrayCommand : BsonWriter
    {
        private readonly byte[] data;

        public ByteArrayCommand(IBsonWriteSink e, byte[] l) : base(e)
        {
            this.data = l;
        }
    }
}
