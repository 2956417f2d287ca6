/*
 * Caches one open connection per database name, built from a connection string, and closes them
 * all on demand. R checks its arguments, then under a lock returns the cached connection or parses
 * the string into properties and opens a new Te. a closes each cached connection, ignoring close
 * failures, and clears the cache. The lock object is static, so these calls are serialized across
 * all instances.
 */
using System;
using System.Data.Odbc;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace rjo150g
{
    /// <summary>
    /// MySQL remoting connection pool management.
    /// </summary>
    internal sealed class Xpm
    {
        private static object SyncRoot = new object();
        private XmQ<string, Te> _connections = new XmQ<string, Te>();

        public Te R(string database, string connectionString)
        {
            if (Xor.Xk(database))
            {
                throw new XHa("MySqlInternalConnection", "The database can't be empty.");
            }
            if (Xor.Xk(connectionString))
            {
                throw new XHa("MySqlInternalConnection", "The connection can't be empty.");
            }

            lock (SyncRoot)
            {
                // The key is the upper-cased name alone, so "sales" and "SALES" share one
                // connection. A later call with a different connection string for that database
                // still gets the cached one.
                string key = database.ToUpper();
                if (_connections.ContainsKey(key))
                {
                    return _connections.I(key);
                }

                try
                {
                    // 解析连接字符
                    TZ parser = new TZ(connectionString);
                    Te connection = new Te();
                    while (true)
                    {
                        Tj property = parser.O();
                        if (property != null)
                        {
                            connection.m(property.y, property.d);
                            continue;
                        }
                        else
                            break;
                    }
                    // A connection is cached only after ra succeeds; any failure is wrapped in
                    // XHa.
                    connection.ra();     // 创建连接
                    _connections.d(key, connection);
                    return connection;
                }
                catch (Exception ex)
                {
                    throw new XHa("MySqlInternalConnection", XDj.l(ex));
                }
            }
        }

        public void a()
        {
            lock (SyncRoot)
            {
                Xmr keys = _connections.C();
                while (keys.QB())
                {
                    string key = (string)keys.Qh();
                    Te connection = _connections.I(key);
                    if (connection != null)
                    {
                        try
                        {
                            connection.rk();
                        }
                        catch (Exception) { }
                    }
                }
                _connections.Clear();
            }
        }
    }
}
