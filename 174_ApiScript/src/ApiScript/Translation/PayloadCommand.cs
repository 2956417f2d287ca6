/*
 * A BsonReader over handler d that also keeps the byte array g in payload.
 */
namespace ApiScript.Translation
{
    internal class PayloadCommand : BsonReader
    {
        private readonly byte[] payload;

        public PayloadCommand(IBsonReaderHandler d, byte[] g) : base(d)
        {
            this.payload = g;
        }
    }
}
