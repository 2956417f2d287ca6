/*
 * Adapts YHz, with 9 as its third argument, to an owner of type Ycd. The constructor creates the
 * three YSV lists returned by rKN, rKH and rKD. The factory methods create fresh uHu, uHH and uHK
 * items. FX and Q forward to the owner in n and do nothing when the owner is not a Ycd. Ap refuses
 * five property names with error 202 and passes every other name to the base.
 */
namespace frp240r
{
    internal partial class Ycl : YHz<uHu, uHH, uHK>
    {
        public Ycl(object owner, object context)
            : base(owner, context, 9)
        {
            t = new YSV();
            this.H = new YSV();
            this.d = new YSV();
            n = null;
            if (owner is Ycd)
            {
                n = (Ycd)owner;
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
            YSV list = t;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = this.H;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = this.d;
            return list;
        }

        protected internal override string Ap(VXM property)
        {
            string result;
            // A match on any of these names throws before the base is consulted, whether the
            // property is read or written.
            if (property.Y("EnableTransferAcceleration") || property.Y("UseTransferAcceleration") || property.Y("ProductToken") || property.Y("UserToken") || property.Y("UseServerSideEncryption"))
            {
                throw new uXP(202, "Unknown config property name \"" + property.u() + "\".");
            }

            result = base.Ap(property);
            return result;
        }

        public override void FX(int first, int second, bool[] flags)
        {
            if (n != null)
            {
                n.FX(first, second, flags);
            }
        }

        /// <summary>
        /// Q is relayed to the owner's J with unchanged arguments.
        /// </summary>
        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
            if (n != null)
            {
                n.J(number, first, second, length, third, fourth, fifth);
            }
        }
    }
}
