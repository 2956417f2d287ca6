/*
 * Kind 18 step: runs one LRj rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class LmV : LRy
    {
        public LmV(yX context, LCd<System.Exception> errors) : base((LAC)18, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRj rewriter = new LRj((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
