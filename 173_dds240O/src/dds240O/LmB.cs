/*
 * Kind 45 step: runs an LRH rewriter only when the statement passes LRy.i and its cX() list exists
 * and holds exactly one entry.
 */
using System;
namespace dds240O
{
    internal sealed class LmB : LRy
    {
        public LmB(yX context, LCd<System.Exception> errors) : base((LAC)45, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            new LRH((LBU)null, this.O).n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement) && ((LzU)(object)statement).cX() != (Lyk<LAy>)null && ((LzU)(object)statement).cX().a() == 1;
            return applies;
        }
    }
}
