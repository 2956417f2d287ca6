/*
 * Kind 34 step: runs an LBe rewriter that wraps an LBn, passing the statement without a cast, for
 * statements passing LRy.i.
 */
using System;
namespace dds240O
{
    internal sealed class LUd : LRy
    {
        public LUd(yX context, LCd<System.Exception> errors) : base((LAC)34, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBe rewriter = new LBe(new LBn(null, this.O), this.O);
            rewriter.n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
