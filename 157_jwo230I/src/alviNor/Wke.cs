/*
 * Sets which query parts the Reports table accepts through its checks: pK accepts only Rkt, the
 * other p checks return false, and Md is true for columns that have a PromptType.
 */
namespace alviNor
{
    internal class Wke : Wii
    {
        public Wke() : base("Reports")
        {
        }
        protected internal override bool pK(RLL c)
        {
            return c is Rkt;
        }
        protected internal override bool pW(RLN c)
        {
            return false;
        }
        protected internal override bool pX(RLN c)
        {
            return false;
        }
        protected internal override bool pd(RLN c)
        {
            return false;
        }
        protected internal override bool pE(Riv c)
        {
            return false;
        }
        protected internal override bool pl(RzM c)
        {
            return false;
        }
        /// <summary>
        /// Example: multipleid gives 100; any other PromptType gives 1 when J is true and -1
        /// otherwise; no PromptType gives -1.
        /// </summary>
        protected internal override int Ml(xxY c)
        {
            string pp = c.KO("other:PromptType");
            if (sR.TV(pp))
            {
                return -1;
            }
            if (sR.Rj(pp, "multipleid"))
            {
                return 100;
            }
            if (J)
            {
                return 1;
            }
            return -1;
        }
        protected internal override bool Md(xxY c)
        {
            string pp = c.KO("other:PromptType");
            return !sR.TV(pp);
        }
    }
}
