/*
 * Passes its single input through to its single output unchanged, in 4096-byte chunks, until a
 * read returns zero or less.
 */
namespace DataProvider
{
    internal sealed class CopyCoder : CoderFactory
    {
        public CopyCoder() : base(0)
        {
        }

        public override void Code()
        {
            Coder input = baM(0);
            IDataSink2 output = baJ(0);
            byte[] buffer = new byte[4096];
            int count;
            while ((count = input.Read(buffer, 0, 4096)) > 0)
            {
                output.Write(buffer, 0, count);
            }
        }
    }
}
