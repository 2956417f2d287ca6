/*
 * Builder whose product is a single cdk created from the context during construction, with
 * oP(false) applied. Both request paths hand that same object to the request and return it.
 */
namespace rxo220u
{
    internal class cnO : cne<cdu, cVZ>
    {
        private cdu result;
        internal cnO(cVZ context) : base(context)
        {
        }
        /// <summary>
        /// Called from the base constructor, so the result exists before any request arrives.
        /// </summary>
        protected override void uN(cVZ context)
        {
            result = new cdk(context);
            SetOption(false);
        }
        public override cdu Jr()
        {
            cdu current = result;
            return current;
        }
        private void SetOption(bool value)
        {
            Jr().oP(value);
        }

        protected override cdu yN(cQG<cVZ> request, cVZ context)
        {
            cdu current;
            bool isList = request is cnl<cVZ>;
            if (isList)
            {
                ((cnl<cVZ>)(object)request).q(Jr());
            }
            current = Jr();
            return current;
        }
        protected override cdu ye(cnl<cVZ> request, cVZ context)
        {
            request.h(Jr());
            cdu current = Jr();
            return current;
        }
    }
}
