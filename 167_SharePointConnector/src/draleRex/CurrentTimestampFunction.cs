/*
 * Implements CURRENT_TIMESTAMP by returning LC.S() as it is, unlike CURRENT_DATE, which rebuilds
 * it from three of its values.
 */
namespace draleRex {

    // CURRENT_TIMESTAMP()
    internal class CurrentTimestampFunction : Py
    {
        public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0)
        {
        }

        public override object Kc(object[] args)
        {
            this.b(args);
            return LC.S();
        }

    }

}
