namespace ruo200u {
    // Summary:
    //     This class encapsulates a WYt object that is responsible for connecting instances
    //     of this object to the underlying databases.
    internal sealed class WYg : WWv, WWH {
        private iC context;

        private WWv connection;

        private WYY settings;

        private string connectionName;

        private lO logger;

        private WYQ userConnection;

        // Summary:
        //     Creates a new instance of the WYg class.
        public WYg(iC context, lO log, WYY settings, string name, WYQ userConnection) {
            this.settings = settings;
            connectionName = name;
            logger = log;
            this.context = context;
            this.userConnection = userConnection;
            connection = new WYt(logger, this.settings, connectionName);
            ((WYt)connection).a(userConnection);
            ((WYt)connection).L(new WEu(this.settings, connection, this.context, this.userConnection));
        }

        // Summary:
        //     Establishes the connection.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown when the connection could not be established or when initial server
        //     settings could not be set.
        public void oU() {
            try {
                connection.oU();
            } catch (WWl ex) {
                connection.os();
                settings.I = ex.S();
                settings.L = ex.p();
                connection = new WYt(logger, settings, connectionName);
                ((WYt)connection).a(userConnection);
                ((WYt)connection).L(new WEu(settings, connection, this.context, userConnection));
                connection.oU();
            }
        }

        // Summary:
        //     Determines whether the database connection is already open.
        //
        // Returns:
        //     true if the database connection is already open; false otherwise.
        public bool ok() {
            bool isOpen = connection.ok();
            return isOpen;
        }

        // Summary:
        //     Closes the database connection and destroyes the TDSConnection object.
        public void os() {
            connection.os();
        }

        // Summary:
        //     Retrieves this connection's settings.
        //
        // Returns:
        //     This connections settings.
        public WYY oP() {
            WYY result = connection.oP();
            return result;
        }

        public WWR oy() {
            WWR result = connection.oy();
            return result;
        }

        // Summary:
        //     Writes the given string to the appropriate logFile if logging is turned on.
        public void PC(string message, int level) {
            connection.PC(message, level);
        }

        // Summary:
        //     Sets the "autocommit" mode of the connection.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered setting autocommit.
        public void Xn(bool autoCommit) {
            connection.Xn(autoCommit);
        }

        // Summary:
        //     Returns a boolean indicating whether the connection is in "autocommit" mode
        //     or not.
        public bool oA() {
            bool autoCommit = connection.oA();
            return autoCommit;
        }

        // Summary:
        //     Sets the transaction isolation mode of the connection to the given mode.
        //
        // Parameters:
        //   txnIsolation:
        //     The type of isolation mode.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while setting the isolation mode.
        public void XB(int txnIsolation) {
            connection.XB(txnIsolation);
        }

        // Summary:
        //     Retrieves the current transaction isolation level.
        //
        // Returns:
        //     The current transaction isolation level.
        public int on() {
            int level = connection.on();
            return level;
        }

        // Summary:
        //     Commits this connection's transactions.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while committing.
        public void oB() {
            connection.oB();
        }

        // Summary:
        //     Rollback's this connection's transactions.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encountered while rolling back.
        public void of() {
            connection.of();
        }

        public bool ol() {
            bool value = connection.ol();
            return value;
        }

        public void Xf(bool value) {
            connection.Xf(value);
        }

        public WEl od() {
            WEl stream = connection.od();
            return stream;
        }

        public void Xl(WEl stream) {
            connection.Xl(stream);
        }
    }
}
