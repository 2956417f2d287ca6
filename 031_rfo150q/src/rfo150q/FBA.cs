/*
 * Forwards Gf and XH straight to an FBw instance that the constructor creates once, and returns
 * its results unchanged without adding any logic of its own.
 */
using System;
using SelneVio.cb;
using SelneVio.cf;

namespace rfo150q
{
    class FBA : BI
    {
        private FBw provider = null;

        public FBA()
            : base()
        {
            provider = new FBw();
        }

        public override FJT<String> Gf() 
        {
            FJT<String> names = provider.Gf();
            return names;
        }

        public override String XH(String name, PH context)
        {
            String result = provider.XH(name, context);
            return result;
        }
    }
}
