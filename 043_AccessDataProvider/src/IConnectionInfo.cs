/*
 * Holds connection settings as get and set pairs for data source, timeout, page size, lock limit,
 * read-only flag and mode.
 */
namespace AccessDataProvider {
    internal interface IConnectionInfo {
        void SetDataSource(string dataSource);
        string GetDataSource();
        void SetTimeout(int timeout);
        int GetTimeout();
        void SetPageSize(int pageSize);
        int GetPageSize();
        void SetMaxLocks(int maxLocks);
        int GetMaxLocks();
        void SetReadOnly(bool readOnly);
        bool GetReadOnly();
        /// <summary>
        /// IsOpen and IsExclusive have no setters here, so that state comes from the implementing
        /// connection.
        /// </summary>
        bool IsOpen();
        bool IsExclusive();
        void SetMode(ConnectionMode mode);
        ConnectionMode GetMode();
    }
}
