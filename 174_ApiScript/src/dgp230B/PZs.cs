/*
 * Converts an IF function into a CASE function whose list is a leading null followed by all the
 * original arguments in order.
 */
namespace dgp230B {
    using System;

    internal sealed class PZs : PRR {
        public PTX TF(PTG element) {
            // The cast is unchecked; TP makes sure the element is a PLb named IF.
            PLb function = (PLb)element;

            PTk<PTX> arguments = new PTk<PTX>();

            arguments.Add(null);

            PTb<PTX> enumerator = function.y().o();
            try {
                while (enumerator.MoveNext()) {
                    arguments.Add(enumerator.Current);
                }
            } finally {
                if (enumerator != null) {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // Unlike the other rewrites, X() is always passed, whether sj() holds or not.
            PTX result = new PLb("CASE", function.X(), arguments);

            return result;
        }

        public bool TP(PTG element) {
            bool result = (element is PLb) && Ga.uQ("IF", element.U());

            return result;
        }
    }
}
