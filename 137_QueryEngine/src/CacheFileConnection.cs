/*
 * Keeps a cache file path and its session, and deletes the file once it has gone unaccessed for
 * more than 30 minutes. It calls oh() on the session before the delete and os() after it. Each
 * refresh then sets the file's last access time to now, so every use through
 * GetRefreshedConnection restarts the window.
 */
using System;
using System.IO;

namespace QueryEngine {
    internal class CacheFileConnection {
        private DbSession connection;

        private string filePath;

        public CacheFileConnection(string filePath)
        {
            this.filePath = filePath;
        }

        public void RefreshFile(DbSession session, string path)
        {
            FileInfo file = new FileInfo(path);

            bool expired = false;
            if (file.Exists) {
                TimeSpan age = DateTime.Now.Subtract(file.LastAccessTime);

                // For example, a last access 45 minutes ago counts as expired, while exactly 30
                // minutes does not, since the test is strictly greater.
                expired = age.TotalMinutes > 30d;
            }

            if (expired) {
                if (session != null) {
                    session.oh();
                }

                try {
                    file.Delete();
                } catch (Exception ex) {
                    throw ErrorFactory2.g("CacheException", "The metadata used for additional design-time integration could not be loaded.", new object[] { ex.Message });
                } finally {
                    if (session != null) {
                        session.os();
                    }
                }
            }

            file = new FileInfo(path);

            if (file.Exists) {
                file.LastAccessTime = DateTime.Now;
            }
        }

        public void AssignConnection(DbSession session)
        {
            connection = session;
        }

        public DbSession GetRefreshedConnection()
        {
            RefreshFile(connection, filePath);

            return connection;
        }
    }
}
