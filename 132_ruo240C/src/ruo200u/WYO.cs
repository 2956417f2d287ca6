namespace ruo200u {
    // Summary:
    //     Encapsulates all calls made to WDG drivers for connecting to SQL Server databases.
    internal sealed class WYO {
        private iC dataContext;

        private WYQ owner;

        private static Fud<string, WWv> connections = new Fud<string, WWv>();

        // Summary:
        //     Factory constructor for SQLServerDataManager.
        //
        // Parameters:
        //   dataContext:
        //     The IDataContext object used throughout the driver.
        //
        //   context:
        //     The IDbContext object used throughout the driver.
        public WYO(iC dataContext, WYQ context) {
            this.dataContext = dataContext;
            owner = context;
        }

        public WWv S(string name) {
            Fud<string, WWv> lockTarget = default(Fud<string, WWv>);
            WWv created;
            bool lockTaken = false;
            WWv result;
            bool missing;
            try {
                System.Threading.Monitor.Enter(lockTarget = connections, ref lockTaken);
                missing = !connections.ContainsKey(name);
                if (!missing) {
                    result = connections.M(name);
                } else {
                    created = CreateConnection(dataContext);
                    connections.c(name, created);
                    result = created;
                }
            } finally {
                missing = !lockTaken;
                if (!missing) {
                    System.Threading.Monitor.Exit(lockTarget);
                }
            }

            return result;
        }

        public void p(string name) {
            bool lockTaken = false;
            Fud<string, WWv> lockTarget = default(Fud<string, WWv>);
            bool skip;
            try {
                System.Threading.Monitor.Enter(lockTarget = connections, ref lockTaken);
                skip = !connections.ContainsKey(name);
                if (!skip) {
                    connections.H(name);
                }
            } finally {
                skip = !lockTaken;
                if (!skip) {
                    System.Threading.Monitor.Exit(lockTarget);
                }
            }
        }

        private WWv CreateConnection(iC context) {
            WYY settings = WYY.F(context);
            ValidatePacketSize(settings);
            WWv connection = new WYg(context, this.dataContext.Cn(), settings, context.Cw("_userconnection"), owner);
            return connection;
        }

        // Summary:
        //     Used to create a data source that can accept TDS connections meant for publishing.
        //
        // Parameters:
        //   context:
        //     The IDataContext.
        //
        // Returns:
        //     An instance of the TDSDataSource object.
        //
        // Throws:
        //   ruo200u.WWl:
        //     Thrown if a SQLException is encoutered while creating the data source.
        public WWv F(iC context) {
            WYY settings = WYY.F(context);
            ValidatePacketSize(settings);
            WWv connection = new WYg(context, this.dataContext.Cn(), settings, "__", owner);
            connection.oU();
            WWv result = connection;
            return result;
        }

        private static void ValidatePacketSize(WYY settings) {
            bool valid = settings.djg >= 4096 && !(settings.djg > 32767);
            if (!valid) {
                throw new FKR("Connection", "Invalid Property Value For MaxTDSPacketSize", null);
            }
        }
    }
}
