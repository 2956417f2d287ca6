/*
 * Computes per-query paging flags from a preset bit mask, narrowing the Single flag and adding
 * Deferred from connection settings and the statement's shape, then restoring its stored flags
 * before returning.
 */
using System;

namespace Archiving
{
    internal class FetchMode
    {
        private int defaultFlags;
        private int flags;

        public FetchMode(int flags)
        {
            this.defaultFlags = flags;
            this.flags = flags;
        }

        protected internal FetchMode()
            : this(FetchMode.None)
        {
        }

        /// <summary>
        /// Bit values that combine with | and &amp;; None is 0, so ANDing with it clears all flags.
        /// </summary>
        public static int None = 0;

        public static int Single = 1;

        public static int Parallel = 2;

        public static int Deferred = 4;

        public static int Cached = 8;

        public static FetchMode SingleMode = new FetchMode(FetchMode.Single);

        public static FetchMode DefaultMode = new FetchMode(FetchMode.None);

        public static FetchMode ParallelMode = new FetchMode(FetchMode.Parallel);

        public static FetchMode CachedMode = new FetchMode(FetchMode.Cached);

        public virtual int ComputeFlags(DbConnection2 connection, QueryRequest request)
        {
            PlanOwner plan = request.GetPlan();
            StatementKind kind;
            kind = plan.GetStatement().GetKind();
            int result = this.flags;
            if (this.flags == FetchMode.Single)
            {
                // Single survives only with MaxThreads above 1 (default 5), no serial paging and a
                // Select or Union statement; MaxThreads "1" or any other statement kind clears the
                // result to 0.
                if (!(StringUtil.ToInt(connection.GetStringSetting("MaxThreads"), 5) > 1 && !ConnectionFactory3.RequiresSerialPaging(connection) && (kind == StatementKind.Select || kind == StatementKind.Union)))
                {
                    result &= FetchMode.None;
                }
            }
            if (connection is EvdeFenConnection && ((EvdeFenConnection)connection).GetBoolSetting(ContextKey.DeferredPaging))
            {
                QueryBlock limit = plan.GetStatement().GetLimit();
                // Deferred is added only when the statement has a limit whose end position is 0 or
                // less.
                if (!(limit == null || limit.EndPosition() > 0))
                {
                    result |= FetchMode.Deferred;
                }
            }
            this.flags = this.defaultFlags;
            return result;
        }

        protected internal virtual PagingContext CreateContext()
        {
            PagingContext context = null;
            return context;
        }
    }
}
