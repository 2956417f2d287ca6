/*
 * Kind 20 step: runs one LRF rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmm : LRy
    {
        public Lmm(yX context, LCd<System.Exception> errors) : base((LAC)20, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRF rewriter = new LRF((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
