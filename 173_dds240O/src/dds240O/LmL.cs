/*
 * Kind 6 step: runs a gLV visitor over an LzX wrapper of statements passing LRy.i; exceptions go
 * to the shared errors list rather than stopping the run.
 */
using System;
namespace dds240O
{
    internal sealed class LmL : LRy
    {
        public LmL(yX context, LCd<System.Exception> errors) : base((LAC)6, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LzX wrapper = new LzX(statement);
            try {
                new gLV().OS(wrapper);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
