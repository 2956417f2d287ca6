/*
 * Serializes two id-and-payload pairs plus an extra payload with no id into one byte array. Every
 * field goes through a single uMv writer in a fixed order, and the method returns q's result.
 */
namespace dgp200P
{
    internal sealed class BinaryRecord
    {
        public byte[] ToBytes()
        {
            uMv writer = new uMv();
            writer.kb(this.FirstId);
            // A null payload counts as length 0, so null and empty arrays give the same output and
            // M is skipped.
            int num = (this.FirstData == null) ? 0 : this.FirstData.Length;
            writer.kb(num);
            bool flag = num > 0;
            if (flag)
            {
                writer.M(this.FirstData);
            }
            uMv writer2 = writer;
            writer2.kb(this.SecondId);
            int num2 = (this.SecondData == null) ? 0 : this.SecondData.Length;
            writer.kb(num2);
            bool flag2 = num2 > 0;
            if (flag2)
            {
                writer.M(this.SecondData);
            }
            // Unlike the two pairs, the extra payload writes only its length and bytes, with no id
            // before them.
            int num3 = (this.ExtraData == null) ? 0 : this.ExtraData.Length;
            writer.kb(num3);
            bool flag3 = num3 > 0;
            if (flag3)
            {
                writer.M(this.ExtraData);
            }
            return writer.q();
        }

        public int FirstId = 0;

        public byte[] FirstData;

        public int SecondId = 0;

        public byte[] SecondData;

        public byte[] ExtraData;
    }
}
