/*
 * Rewrites predicates by swapping one specific Condition object for another. Each visited
 * condition is compared with target by reference; a match yields replacement, anything else goes
 * to QueryRewriter's own handling.
 */
namespace QueryRewriting {
    using System.Transactions;

    using fv1508m.kLC;

    using fv1508m.ke0;

    using kz6eb89;

    using fo754r;

    using jUU.zabhih;

    using jf3519l;


    using ln394l;

using System.IO;using System.Xml;using System.Data;using System.Data.Common;using System.Text.RegularExpressions;
using k6;

internal class NodeReplacer : QueryRewriter {
        private readonly Condition target;
        private readonly Condition replacement;
        public NodeReplacer(Condition target, Condition replacement) {
            this.target = target;
            this.replacement = replacement;
        }
        protected override Condition RewritePredicate(Condition condition) {
            Condition result;
            // The match is by reference, so an equal but distinct condition is left alone. The
            // replacement is returned without being visited further.
            bool other = !((object)condition == (object)this.target);
            if (!other) {
                result = this.replacement;
            } else {
                result = base.RewritePredicate(condition);
            }
            return result;
        }
    }
}
