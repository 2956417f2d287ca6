/*
 * Rewrites a NULLIF function element into a CASE function element built from the original two
 * arguments. TP accepts only a PLb named NULLIF (by Ga.uQ) with exactly two arguments. TF expects
 * an element that passed TP, because it reads arguments 0 and 1 without checking the count.
 */
namespace dgp230B {
    internal sealed class PZD : PRR {
        public PTX TF(PTG element) {
            PTX result;

            // Any element whose U() is not NULLIF goes back unchanged, so TF is harmless on other
            // elements.
            if (!Ga.uQ("NULLIF", element.U())) {
                result = element;
            } else {
                PLb function = (PLb)element;

                PTk<PTX> arguments = new PTk<PTX>();

                // The first CASE argument is left null, as in the other CASE rewrites here (PZe,
                // PZs, PZu), which then list alternating entries and one final entry.
                arguments.Add(null);

                // Each condition joins two PTL comparisons, one on each original argument against
                // the PNu.W() literal, using PLN value 1 here and 2 below.
                arguments.Add(new PTH(new PTL(function.y().f(0), (PMa)8, new PNe(PNu.W())), (PLN)1, new PTL(function.y().f(1), (PMa)8, new PNe(PNu.W()))));
                arguments.Add(new PNe(PNu.W()));
                arguments.Add(new PTH(new PTL(function.y().f(0), (PMa)8, new PNe(PNu.W())), (PLN)2, new PTL(function.y().f(1), (PMa)8, new PNe(PNu.W()))));
                arguments.Add(function.y().f(0));
                // This comparison of argument 0 with argument 1 pairs with argument 0 on the next
                // line, and the PNu.W() literal closes the list as the final entry.
                arguments.Add(new PTL(function.y().f(0), (PMa)6, function.y().f(1)));
                arguments.Add(function.y().f(0));
                arguments.Add(new PNe(PNu.W()));

                // When sj() holds, X() from the original is passed into the new CASE; otherwise
                // the constructor without it is used.
                if (element.sj()) {
                    result = new PLb("CASE", function.X(), arguments);
                } else {
                    result = new PLb("CASE", arguments);
                }
            }

            return result;
        }

        public bool TP(PTG element) {
            bool result;

            if (!(element is PLb)) {
                result = false;
            } else {
                PLb function = (PLb)element;

                // Both the name and an argument count of exactly 2 must match, which guarantees
                // the f(0) and f(1) reads in TF.
                result = Ga.uQ("NULLIF", function.U()) && 2 == function.y().m();
            }

            return result;
        }
    }
}
