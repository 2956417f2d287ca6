/*
 * Converts IIF(a, b, c) into a CASE function with the list null, a, b, c, keeping X() when sj()
 * holds. TP accepts only a PLb named IIF with exactly three arguments, which the fixed f(0)..f(2)
 * reads in TF depend on.
 */
namespace dgp230B {
    internal sealed class PZu : PRR {
        public PTX TF(PTG element) {
            PTX result;

            // Any other element is returned unchanged.
            if (!Ga.uQ("IIF", element.U())) {
                result = element;
            } else {
                PLb function = (PLb)element;

                PTk<PTX> arguments = new PTk<PTX>();

                arguments.Add(null);

                arguments.Add(function.y().f(0));
                arguments.Add(function.y().f(1));
                arguments.Add(function.y().f(2));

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

                result = Ga.uQ("IIF", function.U()) && 3 == function.y().m();
            }

            return result;
        }
    }
}
