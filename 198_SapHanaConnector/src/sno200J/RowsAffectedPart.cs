/*
 * ls reads w ints into counts, replacing the empty array the field starts with.
 */
using csdo910a13be17837dd3;
namespace sno200J
{
    internal sealed class RowsAffectedPart : VVB
    {
        public RowsAffectedPart(VVc packet) : base(12, packet)
        {
        }

        public override void lY()
        {
        }

        public override void ls()
        {
            this.counts = new int[this.w];
            int i = 0;
            while (i < this.w)
            {
                this.counts[i] = ByteReader.ReadInt32(I);
                i++;
            }
            R();
        }

        public int[] GetCounts()
        {
            int[] result;
            // Null or empty counts yield a fresh one-element array holding -1, so callers always
            // get at least one entry: before ls runs, or with w = 0, the result is [-1]. A
            // non-empty result is the stored array itself.
            if (this.counts == null || this.counts.Length == 0)
            {
                int[] array = new int[1];
                array[0] = -1;
                result = array;
            }
            else
            {
                result = this.counts;
            }
            return result;
        }

        private int[] counts = new int[0];
    }
}
