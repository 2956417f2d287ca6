/*
 * Kind 22 step: runs one LRt rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmq : LRy
    {
        public Lmq(yX context, LCd<System.Exception> errors) : base((LAC)22, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRt rewriter = new LRt((LBU)null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
