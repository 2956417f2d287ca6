/*
 * Kind 11 step: runs one Lqm rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class LmI : LRy
    {
        public LmI(yX context, LCd<System.Exception> errors) : base((LAC)11, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU rewriter = new Lqm((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
