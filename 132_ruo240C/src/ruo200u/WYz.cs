namespace ruo200u {
    internal sealed class WYz {
        // Summary:
        //     Returns the IDataContext.
        protected internal nE M;

        // Summary:
        //     Creates a new instance of the WYz class with the given parameter.
        public WYz(nE context) {
            M = context;
        }

        public Rd K(WWv connection) {
            Rd handler = new WYl(M, connection, connection.od(), connection.oy());
            return handler;
        }
    }
}
