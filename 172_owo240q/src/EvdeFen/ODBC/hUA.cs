/*
 * Uploads one source file to a stage, retrying failed attempts, then records the outcome in a row
 * of named string columns. oj builds the provider settings once through the overridable
 * ConstructGenSetting and calls the subclass Transfer inside a retry loop. After a success it
 * writes source, target, sizes, compression and status into result. The setters and W must be
 * called before oj, because oj only reads these values. If W was never called, result stays null
 * and no row is written. A subclass sets skipped inside Transfer to turn the Uploaded status into
 * Skipped.
 */
using System;
using System.IO;
using System.Threading;

namespace EVDEFEN.ODBC
{
    internal abstract class hUA : we
    {
        /// <summary>
        /// Content to upload; subclasses hand it to their storage client in Transfer.
        /// </summary>
        protected internal TV source;
        protected internal hlY stageInfo;
        protected internal Af connection;
        protected internal String fileName;
        protected internal Boolean overwrite;
        /// <summary>
        /// Row of values aligned index by index with the column names in hlb.j; allocated by W and
        /// filled by oj.
        /// </summary>
        protected internal String[] result;
        /// <summary>
        /// Set by a subclass Transfer when it finds the target already present and overwrite is
        /// off; oj then reports Skipped.
        /// </summary>
        protected internal Boolean skipped;
        protected internal Int64 sourceSize;
        protected internal Int64 targetSize;
        protected internal String targetSuffix;
        protected internal String sourceCompression;
        protected internal String targetCompression;
        protected internal IJ logger;
        public abstract String E();
        protected internal abstract void Transfer(heX settings);

        public hUA(Boolean overwrite, String fileName, TV source, hlY stageInfo, Af connection)
        {
            this.source = source;
            this.overwrite = overwrite;
            this.stageInfo = stageInfo;
            this.fileName = fileName;
            this.connection = connection;
            // The logger is taken from the connection only when OK.ip returns false for the
            // Logfile value; otherwise it stays null, so subclasses test it for null before
            // handing it to a client.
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
            // Settings are built once, before the loop, and every retry reuses the same instance.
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
                    // Only a TU is retried. It is either the caught IT itself or, when OK.pr holds
                    // for TU, the first TU found walking down the InnerException chain. Any other
                    // IT is rethrown unchanged just below.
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
                    // i counts the attempts made, so Transfer runs at most cnt + 1 times. With cnt
                    // 3, the fourth failure is stored as failure and the loop ends.
                    if (i > cnt)
                    {
                        failure = error;
                        break;
                    }
                    // A positive value carried by the error replaces the delay, and that value
                    // stays in force for all later attempts as well.
                    if (error.x() > 0) delay = error.x();
                    // The retry is logged only when the connection has a logger and its level from
                    // Mj is at least 2.
                    if (connection.Lg() != null && connection.Mj() >= 2)
                    {
                        connection.Lg().r(2, Th.F.l("Uploader"), ZS.K("Retrying the request attempt number [{0}] after finding error: {1}", new Object[] { i, OK.pz(error) }), new Object[0]);
                    }

                    Thread.Sleep(delay);
                }
            }
            // After the attempts run out, the TU that was found is thrown rather than the IT that
            // wrapped it.
            if (failure != null) throw failure;
            if (result != null)
            {
                String target = fileName;
                // The reported target is the file name plus the suffix set through G, matching the
                // name the subclasses upload under.
                if (OK.ip(targetSuffix) == false) target += targetSuffix;
                SetValue("Source", fileName, hlb.j, result);
                SetValue("SourceSize", OK.iW(sourceSize), hlb.j, result);
                SetValue("Target", target, hlb.j, result);
                SetValue("SourceCompression", this.sourceCompression, hlb.j, result);
                SetValue("TargetCompression", targetCompression, hlb.j, result);
                // A skipped file reports a target size of "0" and a message naming the existing
                // target, in place of the measured size.
                if (this.skipped)
                {
                    SetValue("Status", "Skipped", hlb.j, result);
                    SetValue("TargetSize", "0", hlb.j, result);
                    SetValue("Message", OK.pW("File with same destination name and checksum already exists: {0}", new String[] { target }), hlb.j, result);
                }
                else
                {
                    SetValue("Status", "Uploaded", hlb.j, result);
                    SetValue("TargetSize", OK.iW(targetSize), hlb.j, result);
                }
                // The Encryption column is written only when the stage's dol flag is set;
                // otherwise it keeps whatever W left there.
                if (stageInfo.dol) SetValue("Encryption", "Encrypted", hlb.j, result);
            }
        }
        protected internal virtual heX ConstructGenSetting()
        {
            heX settings = gVq.K();
            mp.u(settings, connection);
            // Only the first entry of doo is read. When it has the smkId, queryId or
            // queryStageMasterKey keys, their values are copied into settings under internal key
            // names.
            if (stageInfo != null && stageInfo.doo != null && stageInfo.doo[0] != null)
            {
                if (stageInfo.doo[0].ContainsKey("smkId")) settings.qr("_querystagesmkid", stageInfo.doo[0].V(""));
                if (stageInfo.doo[0].ContainsKey("queryId")) settings.qr("_querystagequeryid", stageInfo.doo[0].V("queryId"));
                if (stageInfo.doo[0].ContainsKey("queryStageMasterKey")) settings.qr("_querytagemasterkey", stageInfo.doo[0].V("queryStageMasterKey"));
            }
            return settings;
        }
        public void W()
        {
            // The row is sized to the column list hlb.j, so SetValue can place each value by its
            // column position.
            result = new String[hlb.j.Length];
        }
        public void S(Boolean value)
        {
            this.overwrite = value;
        }
        public void e(Int64 value)
        {
            this.sourceSize = value;
        }
        public void V(String value)
        {
            this.sourceCompression = value;
        }
        public void K(Int64 value)
        {
            this.targetSize = value;
        }
        public void J(String value)
        {
            this.targetCompression = value;
        }
        public void G(String value)
        {
            this.targetSuffix = value;
        }

        public String[] A()
        {
            String[] item = result;
            return item;
        }

        /// <summary>
        /// Writes value at the position of name within names; a name that is absent from the list
        /// is ignored rather than raising an error.
        /// </summary>
        protected internal static void SetValue(String name, String value, String[] names, String[] values)
        {
            Int32 idx = OK.AD(names, name);
            if (idx < 0) return;
            values[idx] = value;
        }
    }
}
