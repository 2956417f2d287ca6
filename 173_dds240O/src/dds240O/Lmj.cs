/*
 * Kind 15 step: runs one LUe rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmj : LRy
    {
        public Lmj(yX context, LCd<System.Exception> errors) : base((LAC)15, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LUe rewriter = new LUe((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
