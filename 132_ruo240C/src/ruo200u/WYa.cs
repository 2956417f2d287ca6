using cKJ;

namespace ruo200u {
    // Summary:
    //     Wrapper around a ld object that keeps the connection and the executed statement.
    internal sealed class WYa : lC {
        private readonly ld inner;

        private readonly WWv connection;

        private WFO statement;

        // Summary:
        //     Creates a new instance of the WYa class around the given parameters.
        public WYa(iC context, udp function, WWv connection) {
            inner = new ld(context, function);
            this.connection = connection;
        }

        // Summary:
        //     Returns the IDataContext object.
        public iC UQ() {
            iC context = inner.UQ();
            return context;
        }

        // Summary:
        //     Gets the name of the JDBC function.
        public string UE() {
            string name = inner.UE();
            return name;
        }

        // Summary:
        //     Gets the JDBCFunction object.
        public udp Uz() {
            udp function = inner.Uz();
            return function;
        }

        // Summary:
        //     Sets the JDBCFunction object.
        //
        // Parameters:
        //   jdbcFunction:
        //     The JDBCFunction object.
        public void Us(udp jdbcFunction) {
            inner.Us(jdbcFunction);
        }

        // Summary:
        //     Safely closes the underlying object.
        public void sI() {
            inner.sI();
            this.statement = null;
        }

        // Summary:
        //     Closes the statement object.
        public void T() {
            bool skip = this.statement == null;
            if (!skip) {
                this.statement.p();
            }
        }

        // Summary:
        //     Sets the statement object.
        //
        // Parameters:
        //   statement:
        //     The statement object.
        public void N(WFO statement) {
            this.statement = statement;
        }

        public WWv Y() {
            WWv result = connection;
            return result;
        }
    }
}
