/*
 * Implements ACOS: a null argument or a value outside [-1, 1], including the -2 handed to Py.t.J,
 * gives null instead of the NaN that Math.Acos would return.
 */
namespace draleRex {

    // ACOS()
    internal class AcosFunction : Py
    {
        public AcosFunction() : base("ACOS", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], -2d);

            if (-1d > value || value > 1d) {
                return null;
            }

            return System.Math.Acos(value);
        }

    }

}
