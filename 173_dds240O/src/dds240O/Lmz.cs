/*
 * Kind 29 step: visits statements passing LRy.i with a gLR visitor built around the shared
 * context, recording exceptions. RegisterSteps adds this kind twice when Pe is true, so the visit
 * can run twice in one normalization.
 */
using System;
namespace dds240O
{
    internal sealed class Lmz : LRy
    {
        public Lmz(yX context, LCd<System.Exception> errors) : base((LAC)29, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            gLR visitor = new gLR(this.bxl);
            try {
                statement.jf(visitor);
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
