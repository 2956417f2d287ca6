/*
 * Kind 32 step: runs a single LBA rewriter on statements passing LRy.i, using the shared context.
 */
using System;
namespace dds240O
{
    internal sealed class LUg : LRy
    {
        public LUg(yX context, LCd<System.Exception> errors) : base((LAC)32, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU rewriter = new LBA((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
