/*
 * Kind 13 step: accepts any LzU or gtW, without LRy.i's column and source checks, and runs an LUs
 * visitor over an LzX wrapper, recording exceptions in the shared list.
 */
using System;
namespace dds240O
{
    internal sealed class LmF : LRy
    {
        public LmF(yX context, LCd<System.Exception> errors) : base((LAC)13, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            try {
                new LUs().OS(new LzX(statement));
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }
        }

        protected internal override bool jr(LAn statement) {
            bool applies = (object)statement is LzU || (object)statement is gtW;
            return applies;
        }
    }
}
