/*
 * Step for kinds 27 and 28: applies the rule set given at construction to every select part of an
 * LzU statement, catching and recording any exception.
 */
using System;
namespace dds240O
{
    internal sealed class LmP : LRy
    {
        private readonly LCd<Lqd> rules;

        public LmP(LAC kind, yX context, LCd<System.Exception> errors, LCd<Lqd> rules) : base(kind, context, errors) {
            this.rules = rules;
        }

        protected internal override void jK(LAn statement) {
            try {
                LmP.ApplyRules((LzU)(object)statement, this.rules);
            }
            catch (System.Exception ex) {
                this.O.Add(ex);
            }
        }

        protected internal override bool jr(LAn statement) {
            // LRy.i already implies LzU, so this accepts exactly the LzU statements, including
            // those with no columns or no source.
            bool applies = LRy.i(statement) || (object)statement is LzU;
            return applies;
        }

        /// <summary>
        /// An Lzy is split into its d() and C() parts, and each part is handled recursively, so
        /// nested combinations reach every leaf. Any other query has the gLF visitor with the rules
        /// run over it and is then cast to Lzs; for a query that is neither, the cast throws after
        /// the visitor has run, and jK records the exception. jK does not use the return value.
        /// </summary>
        private static LzU ApplyRules(LzU query, LCd<Lqd> rules) {
            Lzy combined;
            LzU left, right;
            gLF visitor;
            LzX wrapper;
            Lzs select;
            LzU result;
            bool skip = !((object)query is Lzy);
            if (skip) {
                visitor = new gLF(rules);
                wrapper = new LzX((LAn)query);
                visitor.OS(wrapper);
                select = (Lzs)(object)query;
                result = select;
            }
            else {
                combined = (Lzy)(object)query;
                left = combined.d();
                right = combined.C();
                LmP.ApplyRules(left, rules);
                LmP.ApplyRules(right, rules);
                result = query;
            }

            return result;
        }
    }
}
