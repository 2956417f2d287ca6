/*
 * Adapts YHz to an owner of type YMK, passing 0 as the base's third argument. The constructor
 * creates the three YSV lists that rKN, rKH and rKD return. rKo, rKS and rKw each create a fresh
 * uHu, uHH or uHK. FX and Q forward their arguments to the owner kept in elk. When the owner is
 * not a YMK, elk stays null and both callbacks do nothing.
 */
namespace frp240r
{
    internal sealed partial class YKO : YHz<uHu, uHH, uHK>
    {
        public YKO(object owner, object context)
            : base(owner, context, 0)
        {
            K = new YSV();
            r = new YSV();
            this.G = new YSV();
            elk = null;
            if (owner is YMK)
            {
                elk = (YMK)owner;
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
            YSV list = K;
            return list;
        }

        protected internal override YSV rKH()
        {
            YSV list = r;
            return list;
        }

        protected internal override YSV rKD()
        {
            YSV list = this.G;
            return list;
        }

        public override void FX(int first, int second, bool[] flags)
        {
            if (elk != null)
            {
                elk.FX(first, second, flags);
            }
        }

        /// <summary>
        /// Q forwards to the owner's J, not to a method named Q.
        /// </summary>
        public override void Q(int number, string first, string second, long length, string third, string fourth, string fifth)
        {
            if (elk != null)
            {
                elk.J(number, first, second, length, third, fourth, fifth);
            }
        }
    }
}
