/*
 * Turns a PTR whose PNe literal name starts with "@@" into a SYSTEM_VARIABLE function element. Its
 * single argument is a PNe of kind PNO.mF holding the full name, "@@" included.
 */
namespace dgp230B {
    using System;

    internal sealed class PZO : PRR {
        public PTX TF(PTG element) {
            // The cast is unchecked; TP's PQa.m test is what makes it hold.
            PNe literal = (PNe)element.sM();

            PTk<PTX> arguments = new PTk<PTX>();

            arguments.Add(new PNe(PNO.mF, literal.D()));

            PTX result;
            if (element.sj()) {
                result = new PLb("SYSTEM_VARIABLE", element.X(), arguments);
            } else {
                result = new PLb("SYSTEM_VARIABLE", arguments);
            }

            return result;
        }

        public bool TP(PTG element) {
            bool result = false;

            if (element is PTR) {
                PTR reference = (PTR)element;

                if (PQa.m(reference.sM())) {
                    PNe literal = (PNe)reference.sM();

                    string name = literal.D();
                    // A null name is rejected before StartsWith, which would otherwise throw.
                    result = name != null && name.StartsWith("@@");
                }
            }

            return result;
        }
    }
}
