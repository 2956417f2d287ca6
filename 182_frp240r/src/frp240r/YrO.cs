/*
 * Adapts YHz, with 1 as its third argument, to an owner of type YMX. The constructor creates the
 * three YSV lists returned by rKN, rKH and rKD. The factory methods create fresh uHu, uHH and uHK
 * items. FX and Q forward to the owner in o and do nothing when the owner is not a YMX. Ap refuses
 * six property names, including StorageClass, with error 202 before deferring to the base.
 */
namespace frp240r
{
    internal sealed partial class YrO : YHz<uHu, uHH, uHK>
    {
        public YrO(object owner, object context)
            : base(owner, context, 1)
        {
            this.Y = new YSV();
            this.E = new YSV();
            u = new YSV();
            o = null;
            if (owner is YMX)
            {
                o = (YMX)owner;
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
            YSV list = this.Y;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = this.E;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = u;
            return list;
        }

        protected internal override string Ap(VXM property)
        {
            string result;
            // Any of these six names throws, whether it is read or written, before the base sees
            // it.
            if (property.Y("EnableTransferAcceleration") || property.Y("UseTransferAcceleration") || property.Y("StorageClass") || property.Y("ProductToken") || property.Y("UserToken") || property.Y("UseServerSideEncryption"))
            {
                throw new uXP(202, "Unknown config property name \"" + property.u() + "\".");
            }

            result = base.Ap(property);
            return result;
        }

        public override void FX(int first, int second, bool[] flags)
        {
            if (o != null)
            {
                o.FX(first, second, flags);
            }
        }

        /// <summary>
        /// Q goes to the owner's J with its arguments unchanged.
        /// </summary>
        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
            if (o != null)
            {
                o.J(number, first, second, length, third, fourth, fifth);
            }
        }
    }
}
