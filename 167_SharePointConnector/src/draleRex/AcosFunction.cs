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

            // Minus two is outside the valid range, so a value that cannot convert returns null
            // below.
            float value = Py.t.o(args[0], -2f);

            // Inputs outside minus one to one return null instead of NaN.
            if (-1f > value || value > 1f) {
                return null;
            }

            return System.Math.Acos(value);
        }

    }

}
