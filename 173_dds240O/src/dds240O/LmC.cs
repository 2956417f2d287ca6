/*
 * Kind 14 step that runs an LUR rewriter on accepted statements with the shared context.
 */
using System;
namespace dds240O
{
    internal sealed class LmC : LRy
    {
        public LmC(yX context, LCd<System.Exception> errors) : base((LAC)14, context, errors) {
        }

        protected internal override void jK(LAn statement) {
            LBU rewriter = new LUR((LBU)null, this.O);
            rewriter.n(statement, this.bxl);
        }

        protected internal override bool jr(LAn statement) {
            LzU query;
            bool result;
            bool check = LRy.i(statement);
            if (check) {
                query = (LzU)(object)statement;
                // Rejects only an Lzs whose Sr().YI() is true and whose F() count is exactly 1.
                // For example, such an Lzs with two F() entries, or any non-Lzs query passing
                // LRy.i, is accepted.
                check = !((object)query is Lzs) || !query.Sr().YI() || !(((Lzs)(object)query).F().a() == 1);
                if (check) {
                    result = true;
                }
                else {
                    result = false;
                }
            }
            else {
                result = false;
            }

            return result;
        }
    }
}
