/*
 * Kind 23 step: runs one LRs rewriter on statements passing LRy.i, without a cast, using the
 * shared context.
 */
using System;
namespace dds240O
{
    internal sealed class Lme : LRy
    {
        public Lme(yX context, LCd<System.Exception> errors) : base((LAC)23, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRs rewriter = new LRs((LBU)null, this.O);
            rewriter.n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
