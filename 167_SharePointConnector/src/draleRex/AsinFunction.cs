/*
 * Implements ASIN through Math.Asin; unlike ACOS there is no range check, so a value outside [-1,
 * 1] comes back as NaN, not null.
 */
namespace draleRex {

    // ASIN()
    internal class AsinFunction : Py
    {
        public AsinFunction() : base("ASIN", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], 0d);
            return System.Math.Asin(value);
        }

    }

}
