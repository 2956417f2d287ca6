/*
 * Kind 9 step: runs a lone LqR rewriter on statements passing LRy.i, cast to LzU, with the shared
 * context.
 */
using System;
namespace dds240O
{
    internal sealed class Lmd : LRy
    {
        public Lmd(yX context, LCd<System.Exception> errors) : base((LAC)9, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            new LqR(null, this.O).n((LzU)(object)statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
