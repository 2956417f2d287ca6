using System;
using System.Data.Common;

namespace rno150J
{
    /// <summary>
    /// This class maintains a pool of data source connections that are reused as requested. 
    /// </summary>
    internal sealed class XZW
    {
        /// <summary>
        /// Connects to the underlying data source with the connection string.
        /// </summary>
        /// <param name="database">The name of the desired database.</param>
        /// <param name="connectionString">Used to connect to the data source.</param>
        /// <returns>The connection to the specified database.</returns>
        /// <exception cref="XeW">If this method failed.</exception>
        public DX o(string database, string connectionString)
        {
            // Empty database names are rejected before the lock, so they never reach the pool.
            bool valid = !XUG.DB(database);
            if (!valid)
            {
                throw new XeW("MySqlInternalConnection", "The database can't be empty.");
            }

            valid = !XUG.DB(connectionString);
            if (!valid)
            {
                throw new XeW("MySqlInternalConnection", "The connection can't be empty.");
            }

            // syncRoot is static, so this lock serializes access across every pool instance, not
            // only this one.
            lock (syncRoot)
            {
                // The key is upper-cased, so "Sales" and "SALES" share one connection.
                string key = database.ToUpper();
                if (pool.ContainsKey(key))
                {
                    // A cached connection is returned as it is; the connection string is not
                    // compared against the one used to open it.
                    return pool.c(key);
                }
                else
                {
                    try
                    {
                        DD parser = new DD(connectionString);
                        DX connection = new DX();
                        // Every property parsed from the string is copied onto the connection
                        // until b returns null.
                        while (true)
                        {
                            DH property = parser.b();
                            if (property != null)
                            {
                                connection.E(property.U, property.a);
                            }
                            else
                            {
                                break;
                            }
                        }
                        // The connection is added to the pool only after dZ succeeds, so a failed
                        // open leaves nothing cached.
                        connection.dZ();
                        pool.c(key, connection);
                        return connection;
                    }
                    catch (Exception ex)
                    {
                        // Any failure during parsing or opening is reported as an XeW carrying the
                        // original message.
                        throw new XeW("MySqlInternalConnection", XTv.c(ex));
                    }
                }
            }
        }

        /// <summary>
        /// Closes all available connections currently in the pool.
        /// </summary>
        public void c()
        {
            lock (syncRoot)
            {
                XFG keys = pool.T();
                while (keys.Ld())
                {
                    string key = (string)keys.LY();
                    DX connection = pool.c(key);
                    if (connection != null)
                    {
                        try
                        {
                            // A failure closing one connection is ignored so the rest are still
                            // closed and the pool still cleared.
                            connection.jg();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                // The pool is cleared after closing, so the next request opens a fresh connection.
                pool.Clear();
            }
        }

        /// <summary>The database connection pool</summary>
        private XFF<string, DX> pool = new XFF<string, DX>();

        /// <summary>Lock object</summary>
        private static object syncRoot = new object();
    }
}
