/*
 * Kind 12 step: runs one LRL rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmk : LRy
    {
        public Lmk(yX context, LCd<System.Exception> errors) : base((LAC)12, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRL rewriter = new LRL((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
