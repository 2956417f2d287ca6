/*
 * Kind 5 step: runs a lone LqV rewriter created for kind 5 on statements passing LRy.i, cast to
 * LzU.
 */
using System;
namespace dds240O
{
    internal sealed class Lmt : LRy
    {
        public Lmt(yX context, LCd<System.Exception> errors) : base((LAC)5, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LqV rewriter = new LqV((LAC)5, null, this.O);
            rewriter.n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
