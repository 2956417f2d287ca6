/*
 * Kind 16 step: builds an LBs rewriter that is given the statement both at construction and when
 * run, for statements passing LRy.i.
 */
using System;
namespace dds240O
{
    internal sealed class LmX : LRy
    {
        public LmX(yX context, LCd<System.Exception> errors) : base((LAC)16, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBs rewriter = new LBs((LBU)null, this.O, statement);
            rewriter.n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
