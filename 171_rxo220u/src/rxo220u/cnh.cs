/*
 * Holds a mode and a count, with predicates for any mode set, for Fixed and for Paged, and value
 * equality on both fields.
 */
namespace rxo220u
{
    internal partial class cnh
    {
        private int count = -1;
        private cnh.YF mode = YF.None;
        public cnh(cnh.YF mode, int count)
        {
            // Only Fixed and Paged keep a count, raised to 1 when not positive: (Paged, 0) stores
            // 1, while (None, 5) keeps -1.
            bool usesCount = mode == YF.Fixed || mode == YF.Paged;
            if (usesCount)
            {
                this.count = count;
                if (this.count <= 0)
                {
                    this.count = 1;
                }
            }
            this.mode = mode;
        }
        public bool Y()
        {
            bool result = mode != YF.None;
            return result;
        }
        public bool d()
        {
            bool result = mode == YF.Fixed;
            return result;
        }
        public bool h()
        {
            bool result = mode == YF.Paged;
            return result;
        }
        public int j()
        {
            int result = count;
            return result;
        }
        public override bool Equals(object other)
        {
            bool result = other is cnh && ((cnh)other).mode == mode && ((cnh)other).count == count;
            return result;
        }
    }
}
