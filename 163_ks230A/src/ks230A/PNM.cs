/*
 * PNH subclass tagged with PNj.Sv that carries a PoN of Por expressions, which b() returns as is.
 */
namespace ks230A {
using System.Data.Common;


    internal class PNM : PNH
    {
        public PNM(PoN<Por> collectionExpressions) : base(PNj.Sv)
        {
            this.expressions = collectionExpressions;
        }

        public PoN<Por> b()
        {
            PoN<Por> a = this.expressions;

            return a;
        }

        private PoN<Por> expressions;
    }

}
