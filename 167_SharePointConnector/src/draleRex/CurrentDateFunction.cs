/*
 * Implements CURRENT_DATE by building a new LC from the Y, z and BM values of LC.S(), whereas
 * CURRENT_TIMESTAMP returns LC.S() itself.
 */
namespace draleRex {

    // CURRENT_DATE()
    internal class CurrentDateFunction : Py
    {
        public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);
            LC now = LC.S();
            return new LC(now.Y(), now.z(), now.BM());
        }

    }

}
