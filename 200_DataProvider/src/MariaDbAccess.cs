/*
 * Gives MariaDB its own data access by pairing a DataAccessBase with a MySqlDataAccess built over
 * the CData MariaDB connection factory. The constructor creates that companion and passes it to p,
 * and CreateRowLoader is delegated to it. Capabilities turn on Validate and Quiet.
 */
using System;

namespace DataProvider {
    internal class MariaDbAccess : DataAccessBase {
        private MySqlDataAccess mySqlAccess;
        /// <summary>
        /// Failures from ConnectionFactory.j are rethrown with a MariaDB message, keeping the
        /// original exception as the inner exception.
        /// </summary>
        public MariaDbAccess(IDatabase itm) : base(itm) {
            if (null == mySqlAccess) {
                ConnectionFactory connectionInfo;
                try {
                    connectionInfo = ConnectionFactory.j("System.Data.CData.MariaDB");
                }
                catch (Exception ex) {
                    throw new Exception("[MariaDB] Creating CDATAMariaDBDataAccess is failed.", ex);
                }
                mySqlAccess = new MySqlDataAccess(itm, "MariaDB", connectionInfo);
                p(mySqlAccess);
            }
        }
        public override ExportSettings CreateCapabilities() {
            ave = base.CreateCapabilities();
            ave.Validate = true;
            ave.Quiet = true;
            return ave;
        }

        /// <summary>
        /// When avp is set, only names for which tA matches DATETIME count. Otherwise, any name
        /// counts.
        /// </summary>
        protected internal override bool IsDateTimeType(string str) {
            return avp ? StringUtil.tA(str, "DATETIME") : true;
        }

        public override string GetDataAccessName() { return "CDATAMariaDBDataAccess"; }
        public override string GetProviderName() { return "MariaDB"; }
        /// <summary>
        /// Ignores its arguments and returns what j gives for the MariaDB provider name.
        /// </summary>
        protected internal override ConnectionFactory CreateIdentifier(string name, string aa, ConnectionProperties<string, string> properties) {
            ConnectionFactory connectionInfo = ConnectionFactory.j("System.Data.CData.MariaDB");
            return connectionInfo;
        }

        protected internal override SchemaMappingRewriter CreateRowLoader() { return mySqlAccess.CreateRowLoader(); }

        /// <summary>
        /// Throws on every call.
        /// </summary>
        protected internal override string GetDefaultSetting(ConnectionProperties<string, string> properties) {
            throw new DetailedException("MariaDB", "The CDatMariaDB could not invoked this method.");
        }
        public static bool IsMariaDbName(string aaa) {
            return !StringUtil.vO(aaa) && (StringUtil.tN(aaa, "mariadb")
                                   || StringUtil.tN(aaa, "System.Data.CData.MariaDB"));
        }
    }
}
