/*
 * Evaluation context for queries over a kL connection. It hands out the connection, a primary
 * metadata object from WN(), a secondary one from WB(), a resolver, table definitions matched by
 * name, and a lazily built map of current date and time values. AA runs a query either through the
 * staged SQL set by o or through the connection's executor for queryContext. AM releases IA values
 * stored through hq.c before the map is cleared.
 */
using System;
using MelmeTro;

namespace dwo240f
{
    internal class hE : hq
    {
        private kL connection = null;
        private gYX queryContext = null;
        private DDW[] tableDefinitions = null;
        private ggk resolver = null;
        private DEg secondaryMetadata = null;
        private DEg primaryMetadata = null;
        private string stagedSql = null;
        private hL progressSource = null;

        /// <summary>
        /// The resolver and the primary metadata are both built over connection.WN().
        /// AcceptDateTimeStringFromSource, false by default, is read once here and reported by AP.
        /// </summary>
        public hE(kL connection, gYX queryContext, DDW[] tableDefinitions)
        {
            this.connection = connection;

            this.queryContext = queryContext;
            this.tableDefinitions = tableDefinitions;
            resolver = new ggk(connection.WN());
            primaryMetadata = new DEg(connection.WN());
            secondaryMetadata = new DEg(connection.WB());

            this.bki = this.connection.Jg("AcceptDateTimeStringFromSource", false);
        }

        /// <summary>
        /// Only COMPLEXQUERY_STAGEDSQL is kept; every other setting is ignored. Once stagedSql is
        /// non-null, AA takes the staged path for every later query.
        /// </summary>
        public void o(DDP setting, object value)
        {
            if (DDP.COMPLEXQUERY_STAGEDSQL == setting)
            {
                stagedSql = (string)value;
            }
        }

        /// <summary>
        /// Returns -1 until v has attached a progress source, then whatever that source's AT
        /// reports.
        /// </summary>
        public int d()
        {
            int result = -1;
            if (progressSource != null)
            {
                result = progressSource.AT();
            }
            return result;
        }

        /// <summary>
        /// Calls Ag on each stored IA value before base.AM clears the map; each failure is
        /// swallowed so one value cannot stop the rest from being released.
        /// </summary>
        public override void AM()
        {
            if (this.bkj != null)
            {
                foreach (object o in this.bkj.Values)
                {
                    if (o is IA)
                    {
                        try
                        {
                            ((IA)o).Ag();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            base.AM();
        }

        public override kE Au()
        {
            return this.connection;
        }

        public override DJJ AB()
        {
            return this.primaryMetadata;
        }

        public override DJJ AN()
        {
            return this.secondaryMetadata;
        }

        public override hr Ar()
        {
            return this.connection.Wr();
        }

        /// <summary>
        /// Finds a definition by the reference's name: DJW items compare by BE(), the others by
        /// U(), using LA.NL. The first match wins; no definitions or no match gives null.
        /// </summary>
        public override DDW AO(gXg reference)
        {
            if (tableDefinitions != null)
            {
                string name = reference.K();
                foreach (DDW item in tableDefinitions)
                {
                    string itemName = null;
                    if (item is DJW)
                    {
                        itemName = item.BE();
                    }
                    else
                    {
                        itemName = item.U();
                    }

                    if (LA.NL(name, itemName))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public override gLX AA(gXD query)
        {
            if (stagedSql != null)
            {
                return gMP.c((gMP)this.connection.Wk(null), connection.Wk(), queryContext, query, stagedSql);
            }
            return (connection.Wk(queryContext).LJ(query));

        }

        public override bool AP()
        {
            return bki;
        }

        public override DPL<string, object> AC()
        {
            InitializeDateTimeValues();
            return bkk;
        }
        public override ggr Ak()
        {
            return resolver;
        }

        /// <summary>
        /// Built on first call only. If ggT construction throws, bkk stays null and the next call
        /// retries; if a later evaluation throws, the partly filled map is kept and is not rebuilt.
        /// </summary>
        private void InitializeDateTimeValues()
        {
            if (bkk == null)
            {
                try
                {
                    ggC evaluationContext = new ggT(connection, null);
                    this.bkk = new DPL<string, object>();
                    // Each value is evaluated once, so every AC call on this context returns the
                    // same time snapshot.
                    this.bkk.e("CURRENT_TIMESTAMP", new DVr().Wq(evaluationContext, null));
                    this.bkk.e("CURRENT_DATE", new DVB().Wq(evaluationContext, null));
                    this.bkk.e("CURRENT_TIME", new DVN().Wq(evaluationContext, null));
                    this.bkk.e("SYSDATETIME", new DqP().Wq(evaluationContext, null));
                    this.bkk.e("SYSUTCDATETIME", new DqC().Wq(evaluationContext, null));
                    this.bkk.e("GETDATE", new DWh().Wq(evaluationContext, null));
                    this.bkk.e("GETUTCDATE", new DWZ().Wq(evaluationContext, null));
                }
                catch (Exception)
                {
                }
            }
        }


        internal void v(hL source)
        {
            this.progressSource = source;
        }
    }
}
