/*
 * Turns a record of two integers and three optional byte blocks into a byte array by handing kSe,
 * in a fixed order, Version, each block's length and non-empty contents, and Code between the
 * first and second blocks.
 */
namespace dbo200c
{
    internal sealed class SerializedRecord
    {
        public byte[] FirstBlock;

        public byte[] SecondBlock;

        public byte[] ThirdBlock;

        public byte[] ToBytes()
        {
            kSe writer = new kSe();
            writer.sw(Version);
            int length;
            int secondLength;
            byte[] result;
            // Null and empty blocks both give length 0 and skip the contents.
            length = FirstBlock == null ? 0 : FirstBlock.Length;
            writer.sw(length);
            if (length > 0)
                writer.u(FirstBlock);
            writer.sw(Code);
            secondLength = SecondBlock == null ? 0 : SecondBlock.Length;
            writer.sw(secondLength);
            if (secondLength > 0)
                writer.u(SecondBlock);
            length = ThirdBlock == null ? 0 : ThirdBlock.Length;
            writer.sw(length);
            if (length > 0)
                writer.u(ThirdBlock);
            result = writer.r();
            return result;
        }

        public int Version = 0;

        public int Code = 0;
    }
}
