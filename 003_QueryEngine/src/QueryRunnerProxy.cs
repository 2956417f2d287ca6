namespace QueryEngine
{
    using System;
    using System.Data.Common;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    /// <summary>
    /// Forwards paging calls to the first IPageTracker found on the connection chain. When none is
    /// found, every call is a no-op that returns empty, zero or null.
    /// </summary>
    internal class QueryRunnerProxy : IPageTracker
    {
        private IPageTracker inner;
        private ConnectionBase connection;

        public QueryRunnerProxy(ConnectionBase a)
        {
            this.connection = a;
            // A failure while searching the chain leaves inner null, so the proxy runs in no-op
            // mode instead of failing construction.
            try
            {
                this.inner = FindTracker(a);
            }
            catch (Exception)
            {
            }
        }

        public void Track(CacheQuery a)
        {
            if (this.inner != null)
            {
                this.inner.Track(a);
            }
        }

        public void TrackWithRows(CacheQuery a, ResultList<QueryParameter> b)
        {
            if (this.inner != null)
            {
                this.inner.TrackWithRows(a, b);
            }
        }

        public void Reset()
        {
            if (this.inner != null)
            {
                this.inner.Reset();
            }
        }

        public int[] GetPageIndexes()
        {
            return ((this.inner == null) ? new int[0] : this.inner.GetPageIndexes());
        }

        public int GetPageSize(int a)
        {
            if (this.inner != null)
            {
                return this.inner.GetPageSize(a);
            }
            return 0;
        }

        public Exception GetPageError(int a)
        {
            if (this.inner != null)
            {
                return this.inner.GetPageError(a);
            }
            return null;
        }

        public ResultList<QueryParameter> GetPageRows(int a)
        {
            if (this.inner != null)
            {
                return this.inner.GetPageRows(a);
            }
            return null;
        }

        public int GetPageCount()
        {
            return ((this.inner == null) ? 0 : this.inner.GetPageCount());
        }

        private static IPageTracker FindTracker(ConnectionBase a)
        {
            // Walks from the native connection through each Clone() result until it finds a
            // tracker or the chain returns null.
            for (IExecutionContext emd = a.GetNativeConnection(); emd != null; emd = emd.Clone())
            {
                if (emd is IPageTracker)
                {
                    return (IPageTracker) emd;
                }
            }
            return null;
        }
    }
}
