/*
 * Adapts YHz, with 7 as its third argument, to an owner of type YMS. The constructor creates the
 * three YSV lists returned by rKN, rKH and rKD. The factory methods create fresh uHu, uHH and uHK
 * items. FX and Q forward to the owner in t and do nothing when the owner is not a YMS. Ap refuses
 * five property names before falling back to the base.
 */
namespace frp240r
{
    internal partial class YcP : YHz<uHu, uHH, uHK>
    {
        public YcP(object owner, object context)
            : base(owner, context, 7)
        {
            etg = new YSV();
            m = new YSV();
            this.X = new YSV();
            t = null;
            if (owner is YMS)
            {
                t = (YMS)owner;
            }
        }

        protected internal override uHu rKo()
        {
            uHu result = new uHu();
            return result;
        }

        protected internal override uHH rKS()
        {
            uHH result = new uHH();
            return result;
        }

        protected internal override uHK rKw()
        {
            uHK result = new uHK();
            return result;
        }

        protected internal override YSV rKN()
        {
            YSV list = etg;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = m;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = this.X;
            return list;
        }

        protected internal override string Ap(VXM property)
        {
            string result;
            // Any of these five names raises error 202 as an unknown property, for reads and
            // writes alike, before the base sees it.
            if (property.Y("EnableTransferAcceleration") || property.Y("UseTransferAcceleration") || property.Y("ProductToken") || property.Y("UserToken") || property.Y("UseServerSideEncryption"))
            {
                throw new uXP(202, "Unknown config property name \"" + property.u() + "\".");
            }

            result = base.Ap(property);
            return result;
        }

        public override void FX(int first, int second, bool[] flags)
        {
            if (t != null)
            {
                t.FX(first, second, flags);
            }
        }

        /// <summary>
        /// Q is relayed to the owner's J with its arguments unchanged.
        /// </summary>
        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
            if (t != null)
            {
                t.J(number, first, second, length, third, fourth, fifth);
            }
        }
    }
}
