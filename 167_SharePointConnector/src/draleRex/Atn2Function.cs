/*
 * Implements ATN2 as Math.Atan2(y, x), with the first argument as y and the second as x; a null in
 * either gives null, and (1, 1) gives π/4.
 */
namespace draleRex {

    // ATN2()
    internal class Atn2Function : Py
    {
        public Atn2Function() : base("ATN2", 8, 2, 2)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null || args[1] == null) {
                return null;
            }

            double y = Py.t.J(args[0], 0d);
            double x = Py.t.J(args[1], 0d);
            return System.Math.Atan2(y, x);
        }

    }

}
