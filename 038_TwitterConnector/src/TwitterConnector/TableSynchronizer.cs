/*
 * Copies data between a table and a _BACKUP table through a CacheSession created with
 * ProviderKind.SqlServer. Restore calls Backup when CacheCopier.c returns true for the backup
 * name, then runs the session.Y query built with the original table first. Sync runs the query
 * built in the reverse order, but only when CacheCopier.c returns true for the backup name. Backup
 * calls CacheCopier.W on the backup table. All three do nothing for an AltDialect provider, and
 * each ends with closeConn.
 */
using System;
using System.Data.Common;

namespace TwitterConnector
{
    class TableSynchronizer
    {
        private CacheSession session;
        private ITableNameRef _fullTableName;
        private ITableNameRef _cacheTableName;

        internal TableSynchronizer(CacheSession m, ITableNameRef adap) : base()
        {
            // The value from m.gU() wins, and adap.h() is only a fallback when it is null.
            string cacheSchema = m.gU();

            if (cacheSchema == null)
            {
                cacheSchema = adap.h();
            }

            // The new session reuses m's settings but always uses ProviderKind.SqlServer, and it
            // receives m.gU() rather than the fallback schema.
            this.session = new CacheSession(m.g(), m.S(), ProviderKind.SqlServer, m.gy(), m.gU());

            string schema = adap.m();
            string tableName = adap.i();
            // The backup name comes from TableReplicator.TruncateName with the suffix "_BACKUP",
            // and it carries no catalog or schema.
            string cacheTableName = TableReplicator.TruncateName(session.gS(), session.gy().c(), tableName, "_BACKUP");
            this._fullTableName = new ITableNameRef(adap.c(), cacheSchema, schema, tableName);
            this._cacheTableName = new ITableNameRef(null, null, cacheTableName, cacheTableName);
        }

        public void Restore()
        {
            if (!(session.gS() is AltDialect))
            {
                createIntegrationSchemaIfNotExist();

                if (CacheCopier.c(this.session, this._cacheTableName))
                {
                    // Backup runs its own setup and closeConn before Restore issues the query
                    // below.
                    Backup();
                }

                session.d(getReplicateQuery(false), false);
                session.i();

                closeConn();
            }
        }

        public void Sync()
        {
            if (!(session.gS() is AltDialect))
            {
                createIntegrationSchemaIfNotExist();

                // Sync does anything only when CacheCopier.c returns true for the backup name.
                if (CacheCopier.c(this.session, this._cacheTableName))
                {
                    // original table exist
                    if (CacheCopier.c(this.session, this._fullTableName))
                    {
                        // CacheCopier.W is applied to the original table only when CacheCopier.c
                        // also returns true for it.
                        CacheCopier.W(this.session, this._fullTableName);
                    }

                    session.d(getReplicateQuery(true), false);
                    session.i();
                }

                closeConn();
            }
        }

        public void Backup()
        {
            if (!(session.gS() is AltDialect))
            {
                createIntegrationSchemaIfNotExist();

                if (CacheCopier.c(this.session, this._cacheTableName))
                {
                    CacheCopier.W(this.session, this._cacheTableName);
                }

                closeConn();
            }
        }

        /// <summary>
        /// With false, the original table is passed to session.Y first and the backup name second;
        /// with true, the order is reversed.
        /// </summary>
        private string getReplicateQuery(bool original)
        {
            String query;
            try
            {
                if (!original)
                {
                    // original - > cache
                    query = session.Y(this._fullTableName, this._cacheTableName);
                }
                else
                {
                    // cache -> original
                    query = session.Y(this._cacheTableName, this._fullTableName);
                }
            } catch (Exception)
            {
                throw;
            }

            return query;
        }

        private void createIntegrationSchemaIfNotExist()
        {
            if (this.session.K())
            {
                this.session.a();
            }
        }

        /// <summary>
        /// closeConn calls session.X() only when session.K() is false, while
        /// createIntegrationSchemaIfNotExist calls session.a() only when it is true; each public
        /// method calls both around its work.
        /// </summary>
        private void closeConn()
        {
            if (!this.session.K())
            {
                this.session.X();
            }
        }
    }
}
