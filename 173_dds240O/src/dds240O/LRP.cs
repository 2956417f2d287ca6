/*
 * Step for kinds 0 to 3: jK picks an LRk rewriter whose LAW mode depends on the stored kind and
 * runs it on the query. Kinds 0, 1 and 3 also give it an LRW built over the shared errors, while
 * kind 2 gives null.
 */
using System;
namespace dds240O
{
    internal sealed class LRP : LRy
    {
        public LRP(LAC kind, yX context, LCd<System.Exception> errors) : base(kind, context, errors) {
        }

        /// <summary>
        /// Mapping: kind 2 gives LAW 4, kind 1 gives 5, kind 0 gives 6, and kind 3 gives 3. Any
        /// other kind leaves rewriter null and the statement unchanged.
        /// </summary>
        protected internal override void jK(LAn statement) {
            LRk rewriter = null;
            bool skip = !((LAC)2 == this.b);
            if (skip) {
            }
            else {
                rewriter = new LRk(null, this.O, (LAW)4);
            }

            skip = !((LAC)1 == this.b);
            if (skip) {
            }
            else {
                rewriter = new LRk(new LRW((LBU)null, this.O), this.O, (LAW)5);
            }

            skip = !((LAC)0 == this.b);
            if (skip) {
            }
            else {
                rewriter = new LRk(new LRW((LBU)null, this.O), this.O, (LAW)6);
            }

            skip = !((LAC)3 == this.b);
            if (skip) {
            }
            else {
                rewriter = new LRk(new LRW((LBU)null, this.O), this.O, (LAW)3);
            }

            skip = rewriter == null;
            if (skip) {
            }
            else {
                // The cast holds because jr accepted only LzU statements, through LRy.i.
                rewriter.n((LzU)(object)statement, this.bxl);
            }
        }

        /// <summary>
        /// Accepts an LzU with a non-zero Sj() count and a non-null Sr().
        /// </summary>
        protected internal override bool jr(LAn statement) {
            bool applies = LRy.i(statement);
            return applies;
        }
    }
}
