/*
 * Implements ATAN2 by passing the arguments unchanged to a private Atn2Function, so both names
 * give the same result.
 */
namespace draleRex {

    // ATAN2()
    internal class Atan2Function : Py
    {
        private Atn2Function inner;

        public Atan2Function() : base("ATAN2", 8, 2, 2)
        {
            this.inner = new Atn2Function();
        }

        public override object Kc(object[] args)
        {
            return this.inner.Kc(args);
        }

    }

}
