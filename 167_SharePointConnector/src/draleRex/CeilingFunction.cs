/*
 * Implements CEILING: a null argument gives null; otherwise Math.Ceiling turns 2.1 into 3 and -2.1
 * into -2 before the result goes to Py.t.m with 0.
 */
namespace draleRex {

    // CEILING()
    internal class CeilingFunction : Py
    {
        public CeilingFunction() : base("CEILING", 11, 1, 255)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], 0d);
            return Py.t.m(System.Math.Ceiling(value), 0);
        }

    }

}
