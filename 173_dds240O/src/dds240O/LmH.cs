/*
 * Kind 17 step that accepts statements passing either LRy.i or LRy.C.
 */
using System;
namespace dds240O
{
    internal sealed class LmH : LRy
    {
        public LmH(yX context, LCd<System.Exception> errors) : base((LAC)17, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LRn rewriter;
            // LRy.i takes precedence: a query passing it gets the gLX visitor, with exceptions
            // recorded. Only otherwise does an LPj, gtW or LPg passing LRy.C get the LRn rewriter,
            // whose exceptions are not caught here.
            bool skip = !LRy.i(statement);
            if (skip) {
                skip = !LRy.C(statement);
                if (skip) {
                }
                else {
                    rewriter = new LRn((LBU)null, this.O);
                    rewriter.n(statement, this.bxl);
                }
            }
            else {
                try {
                    new gLX().OS(new LzX(statement));
                }
                catch (System.Exception ex) {
                    this.O.Add(ex);
                }
            }
        }

        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement) || LRy.C(statement);
            return applies;
        }
    }
}
