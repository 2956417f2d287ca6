/*
 * Implements COT as cosine divided by sine, in radians; at 0 the sine is 0, so the double division
 * gives positive infinity instead of throwing.
 */
namespace draleRex {

    // COT()
    internal class CotFunction : Py
    {
        public CotFunction() : base("COT", 8, 1, 1)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);

            if (args[0] == null) {
                return null;
            }

            double value = Py.t.J(args[0], 0d);
            return System.Math.Cos(value) / System.Math.Sin(value);
        }

    }

}
