/*
 * Downloads one file from a stage, retrying failed attempts. index selects the file's entries in
 * the stage's per-file arrays doo and R. oj builds settings once through the overridable
 * ConstructGenSetting and calls the subclass Transfer in a retry loop that matches the one used
 * for uploads. Unlike uploads, oj writes no row itself; each Transfer builds result, and K returns
 * it afterwards.
 */
using System;
using System.Threading;

namespace EVDEFEN.ODBC
{
    internal abstract class hUm : we
    {
        protected internal Int32 index;
        protected internal hlY stageInfo;
        protected internal String destination;
        protected internal Af connection;
        protected internal String[] result;
        protected internal IJ logger;
        public abstract String E();
        protected internal abstract void Transfer(heX settings);

        protected internal hUm(Int32 index, String destination, hlY stageInfo, Af connection)
        {
            this.destination = destination;
            this.stageInfo = stageInfo;
            this.index = index;
            this.connection = connection;
            // The logger is set only when OK.ip returns false for the Logfile value, so it may be
            // null.
            if (OK.ip(connection.Ln("Logfile")) == false)
            {
                this.logger = connection.Lg();
            }
        }

        public void oj(gNV context)
        {
            Int32 i = 0;
            Exception failure = null;
            Int32 cnt = gqp.qv(connection);
            Int32 delay = gqp.qg(connection);
            // The settings are computed once, and every attempt reuses them.
            heX ii = ConstructGenSetting();
            while (true)
            {
                try
                {
                    i++;
                    Transfer(ii);
                    break;
                }
                catch (IT eK)
                {
                    // A TU is taken either from the caught IT itself or, when OK.pr holds, from
                    // the first TU in its InnerException chain; without one, the original IT is
                    // rethrown.
                    TU error = null;
                    if (eK is TU) error = (TU)eK;
                    else if (OK.pr(eK, typeof(TU)))
                    {
                        Exception inner = eK.InnerException;
                        while (inner != null)
                        {
                            if (inner is TU)
                            {
                                error = (TU)inner;
                                break;
                            }
                            inner = inner.InnerException;
                        }
                    }

                    if (error == null) throw;
                    // At most cnt + 1 attempts are made. For example, cnt 2 allows three calls to
                    // Transfer before the stored TU is thrown.
                    if (i > cnt)
                    {
                        failure = error;
                        break;
                    }
                    // A positive delay carried by the error replaces the configured delay for this
                    // retry and for every later one.
                    if (error.x() > 0) delay = error.x();
                    if (connection.Lg() != null && connection.Mj() >= 2)
                    {
                        connection.Lg().r(2, Th.F.l("Uploader"), ZS.K("Retrying the request attempt number [{0}] after finding error: {1}", new Object[] { i, OK.pz(error) }), new Object[0]);
                    }

                    Thread.Sleep(delay);
                }
            }
            if (failure != null) throw failure;
        }
        protected internal virtual heX ConstructGenSetting()
        {
            heX settings = gVq.K();
            mp.u(settings, connection);
            if (stageInfo != null && stageInfo.doo != null)
            {
                // The entry is chosen by index, and only doo itself is checked for null, so index
                // has to fall within doo.
                if (stageInfo.doo[this.index].ContainsKey("smkId")) settings.qr("_querystagesmkid", stageInfo.doo[this.index].V(""));
                if (stageInfo.doo[this.index].ContainsKey("queryId")) settings.qr("_querystagequeryid", stageInfo.doo[this.index].V("queryId"));
                if (stageInfo.doo[this.index].ContainsKey("queryStageMasterKey")) settings.qr("_querytagemasterkey", stageInfo.doo[this.index].V("queryStageMasterKey"));
            }
            return settings;
        }

        /// <summary>
        /// Stays null until a subclass Transfer has completed and built the row.
        /// </summary>
        public String[] K()
        {
            string[] item = result;
            return item;
        }
    }
}
