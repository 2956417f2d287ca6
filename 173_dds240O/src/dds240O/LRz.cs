/*
 * Kind 4 step: for statements passing LRy.i, it builds an LBU chain by wrapping LRX in LRV and LRV
 * in LqR, then runs the outermost LqR on the statement as an LzU with the shared context.
 */
using System;
namespace dds240O
{
    internal sealed class LRz : LRy
    {
        public LRz(LAC kind, yX context, LCd<System.Exception> errors) : base(kind, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU chain = new LRX((LBU)null, this.O);
            chain = new LRV(chain, this.O);
            chain = new LqR(chain, this.O);
            chain.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
