/*
 * Classifies the server from its name as MySQL (type 1) or MariaDB (type 2) and picks the
 * statement that reads the current binlog file and position. Any other name throws, so
 * GetBinlogStatusQuery only ever meets type 1 or 2.
 */
using System;

namespace DataProvider {
    internal class MySqlServerInfo {
        public static double BinlogStatusMinVersion = 8.4;
        private int serverType;
        private ServerVersion version;

        public MySqlServerInfo(string serverName, ServerVersion serverVersion) {
            // MySQL is tested first, so a name matching both tests counts as MySQL.
            bool flag = !StringUtil.tA(serverName, "MySQL");
            if (!flag) {
                serverType = 1;
            } else {
                flag = !StringUtil.tA(serverName, "MariaDB");
                if (!flag) {
                    serverType = 2;
                } else {
                    throw new Exception("UnSupported server: " + serverName);
                }
            }
            version = serverVersion;
        }

        public string GetBinlogStatusQuery() {
            string query;
            bool flag = (serverType != 1);
            if (!flag) {
                // version.I plus version.O divided by ten must reach 8.4: I=8 with O=4 gives 8.4
                // and the newer statement, while O=0 or a null version falls back.
                flag = (version == null || !((double)version.I + ((double)version.O / 10d) >= BinlogStatusMinVersion));
                if (!flag) {
                    query = "show binary log status";
                } else {
                    query = "show master status";
                }
            } else {
                flag = (serverType != 2);
                if (!flag) {
                    query = "show master status";
                } else {
                    query = null;
                }
            }
            return query;
        }
    }
}
