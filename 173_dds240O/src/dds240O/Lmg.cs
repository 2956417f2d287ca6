/*
 * Kind 7 step: runs a gLm visitor over an LzX wrapper of statements passing LRy.i; exceptions go
 * to the shared errors list rather than stopping the run.
 */
using System;
namespace dds240O
{
    internal sealed class Lmg : LRy
    {
        public Lmg(yX context, LCd<System.Exception> errors) : base((LAC)7, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LzX wrapper = new LzX(statement);
            try {
                new gLm().OS(wrapper);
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
