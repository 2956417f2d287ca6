/*
 * Kind 19 step that runs a gLP visitor, with exceptions recorded in the shared list.
 */
using System;
namespace dds240O
{
    internal sealed class LmR : LRy
    {
        public LmR(yX context, LCd<System.Exception> errors) : base((LAC)19, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            try {
                new gLP().OS(new LzX(statement));
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }
        }

        /// <summary>
        /// Unlike LRy.i, this accepts an LzU with a non-zero Sj() count even when Sr() is null.
        /// </summary>
        protected internal override bool jr(LAn statement) {
            bool applies;
            bool isQuery = (object)statement is LzU;
            if (isQuery) {
                applies = !(statement.Sj().a() == 0);
            }
            else {
                applies = false;
            }

            return applies;
        }
    }
}
