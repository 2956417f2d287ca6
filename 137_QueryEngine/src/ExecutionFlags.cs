/*
 * Holds an integer of bit flags: Primary 1, Secondary 2, Deferred 4, Final 8. ComputeFlags derives
 * the flags for one request from that value and the connection's options. The static instances are
 * shared presets built from the same constants.
 */
namespace QueryEngine
{
    using System;

    /**
     * Computes the execution flags for a request.
     */
    internal sealed class ExecutionFlags
    {
        public static int None = 0;
        public static int Primary = 1;
        public static int Secondary = 2;
        public static int Deferred = 4;
        public static int Final = 8;
        public static ExecutionFlags PrimaryFlags = new ExecutionFlags(Primary);
        public static ExecutionFlags NoneFlags = new ExecutionFlags(None);
        public static ExecutionFlags SecondaryFlags = new ExecutionFlags(Secondary);
        public static ExecutionFlags FinalFlags = new ExecutionFlags(Final);

        private int defaultFlags;
        private int flags;

        public ExecutionFlags(int b)
        {
            // defaultFlags keeps the starting value that ComputeFlags restores into flags.
            defaultFlags = flags = b;
        }

        protected internal ExecutionFlags() : this(None)
        {
        }

        /// <summary>
        /// Primary becomes 0 (i &amp; None) when MaxThreads is at most 1, an HTTP test file is
        /// present, or the statement is neither Select nor Execute. Deferred is then added when the
        /// connection has AsyncFetch and the statement's column set exists but is empty. Example:
        /// Primary with MaxThreads "1", AsyncFetch and zero columns gives 0 | 4 = 4.
        /// </summary>
        public int ComputeFlags(IResultSource b,
                       DbRequest f)
        {
            OperationType type = f.GetStatement().GetOperationType();

            int i = flags;

            if (flags == Primary)
            {
                if (ReadIntOrDefault(b.GetOptionString("MaxThreads"), 5) <= 1 ||
                      DbUtilities.HasHttpTestFile(b) ||
                      (type != OperationType.Select &&
                          type != OperationType.Execute))
                {
                    i = i & None;
                }
            }
            if (b is DataConnection &&
                  ((DataConnection)b).GetOptionFlag(ConnectionOption.AsyncFetch))
            {
                ColumnSet ds = f.GetStatement().GetColumnSet();
                // A null column set never adds Deferred.
                if (ds != null &&
                        ds.GetCount() <= 0)
                {
                    i |= Deferred;
                }
            }

            flags = defaultFlags; // Restore
            return i;
        }

        /// <summary>
        /// Any exception thrown while parsing gives the default f.
        /// </summary>
        protected internal static int ReadIntOrDefault(String b,
                                          int f)
        {
            try
            {
                return StringUtil.ParseInt(b, f);
            }
            catch (Exception)
            {
                return f;
            }
        }
    }
}
