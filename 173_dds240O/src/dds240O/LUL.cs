/*
 * Kind 31 step: for statements passing LRy.i, it runs a gLz visitor over an LzX wrapper of the
 * statement, and any exception is added to the shared errors list so later steps still run.
 */
using System;
namespace dds240O
{
    internal sealed class LUL : LRy
    {
        public LUL(yX context, LCd<System.Exception> errors) : base((LAC)31, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            try {
                new gLz().OS(new LzX(statement));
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
