/*
 * Kind 24 step: runs one LRW rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmn : LRy
    {
        public Lmn(yX context, LCd<System.Exception> errors) : base((LAC)24, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRW rewriter = new LRW((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
