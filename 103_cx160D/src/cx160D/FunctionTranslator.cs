/*
 * Extends FNm with handling for the OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE and OFFICE365_SELECT
 * names. TranslatePseudoFunction returns an empty string on every path, so Yj always falls back to
 * base.Yj. The pseudo names therefore act only through side effects: clearing w, or rejecting LIKE
 * comparisons in the condition tree.
 */
using System;
using evdefen.tds;
using evdefen.tdsutil;

namespace cx160D
{
    class FunctionTranslator : FNm
    {
        public override FoG<string> @if()
        {
            FoG<string> m = base.@if();

            FoG<string> p = m;
            return p;
        }

        public override string Yj (string a, Tc e)
        {
            string l = TranslatePseudoFunction (a, e);
            if ((l == null) || (l.Length <= 0))
                l = base.Yj (a, e);

            return l;
        }
        
        private string TranslatePseudoFunction (string a, Tc e)
        {
            NZ node;
            string result;

            // The node is the first non-null result of R, KJ, L and z on e.V, tried in that order.
            node = e.V.R();
            if (node == null)
                node = e.V.KJ();

            if (node == null)
                node = e.V.L();

            if (node == null)
                node = e.V.z();

            if (FDq.b (a, "OFFICE365_SET_APPEND_IS_TRUE_TO_LIKE"))
                w = false;

            if (FDq.b (a, "OFFICE365_SELECT"))
                result = ValidateCondition (node, e);
            else
                result = ("");
            return result;
        }

        private string ValidateCondition (NZ a, Tc e)
        {
            string p;

            // A node with no X has no condition to walk, so nothing is checked.
            if (a.X != null)
                RejectLikeOperators (a.X, e.Q);

            p = "";
            return p;
        }

        /// <summary>
        /// Walks the condition tree depth first. A by node recurses into w and then t; any other
        /// node is treated as a bD comparison. Its operator A is compared in upper case, so
        /// "Subject like 'a%'" throws a 500 error suggesting startswith, contains or endswith
        /// instead.
        /// </summary>
        public void RejectLikeOperators (bx a, FoG<Tv> e)
        {
            by group;
            bD comparison;
            string op;

            if (a is by) {
                group = (by) a;
                RejectLikeOperators (group.w, e);
                RejectLikeOperators (group.t, e);
            }
            else {
                comparison = (bD) a;
                op = comparison.A;
                if (op.ToUpper().Equals("LIKE"))
                    throw FbW.U ("500", "Operator {0} not supported", new object[] {"'startswith', 'contains', or 'endswith'"});
            }
        }
    }
}
