/*
 * Expands COALESCE into a CASE function element. Each argument except the last gets a PTL
 * condition comparing it (PMa 7) with the PNu.W() literal, followed by the argument itself, and
 * the last argument comes last. For example, COALESCE(a, b, c) gives the list null, cond(a), a,
 * cond(b), b, c.
 */
namespace dgp230B {
    internal sealed class PZe : PRR {
        public PTX TF(PTG element) {
            PTX result;

            if (!Ga.uQ("COALESCE", element.U())) {
                result = element;
            } else {
                PTk<PTX> arguments = new PTk<PTX>();
                arguments.Add(null);

                PLb function = (PLb)element;

                // The loop stops before the last argument, which is appended separately below as
                // the final entry.
                for (int index = 0; index < function.y().m() - 1; index++) {
                    PTX argument = function.y().f(index);

                    PTL condition = new PTL(argument, (PMa)7, new PNe(PNu.W()));
                    arguments.Add(condition);

                    arguments.Add(argument);
                }

                arguments.Add(function.y().f(function.y().m() - 1));

                if (function.sj()) {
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

                // More than one argument is required, so TF always builds at least one condition
                // pair.
                result = Ga.uQ("COALESCE", function.U()) && function.y().m() > 1;
            }

            return result;
        }
    }
}
