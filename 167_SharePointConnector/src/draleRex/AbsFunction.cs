/*
 * Implements ABS: a null first argument gives null; otherwise the value read through Py.t.J is
 * returned as Math.Abs of it.
 */
namespace draleRex {

    // ABS()
    internal class AbsFunction : Py
    {
        public AbsFunction() : base("ABS", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], 0d);
            return System.Math.Abs(value);
        }

    }

}
