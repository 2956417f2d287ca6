/*
 * Implements ATAN: a null argument gives null; otherwise the result is Math.Atan of the value, in
 * radians between -π/2 and π/2.
 */
namespace draleRex {

    // ATAN()
    internal class AtanFunction : Py
    {
        public AtanFunction() : base("ATAN", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], 0d);
            return System.Math.Atan(value);
        }

    }

}
