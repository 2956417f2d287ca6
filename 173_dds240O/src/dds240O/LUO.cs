/*
 * Kind 33 step: for statements passing LRy.i, it runs an LqR wrapping an LRV created with its
 * extra flag set to true, using the shared context.
 */
using System;
namespace dds240O
{
    internal sealed class LUO : LRy
    {
        public LUO(yX context, LCd<System.Exception> errors) : base((LAC)33, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU chain = new LRV((LBU)null, this.O, true);
            chain = new LqR(chain, this.O);
            chain.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
