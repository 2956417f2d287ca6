/*
 * Serves kinds 35, 36 and 37 with one class: jK turns the stored kind into an LsA mode and runs a
 * fresh LUU rewriter in that mode on statements passing LRy.i.
 */
using System;
namespace dds240O
{
    internal sealed class LUW : LRy
    {
        public LUW(yX context, LCd<System.Exception> errors, LAC kind) : base(kind, context, errors) {
        }

        /// <summary>
        /// Kind 35 gives mode 4 and kind 36 gives mode 7; every other kind, which in practice is
        /// 37, gives mode 6.
        /// </summary>
        protected internal override void jK(LAn statement) {
            LsA mode;
            LUU rewriter;
            bool skip = !(this.b == (LAC)35);
            if (skip) {
                skip = !(this.b == (LAC)36);
                if (skip) {
                    mode = (LsA)6;
                }
                else {
                    mode = (LsA)7;
                }
            }
            else {
                mode = (LsA)4;
            }

            rewriter = new LUU((LBU)null, this.O, mode);
            rewriter.n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
