/*
 * Gets and sets endpoint, offset, timeout, limit, read-only and shared flags, path and name, and
 * answers position and range checks.
 */
namespace BigQueryConnector
{
    internal interface IPropertyAccessor
    {
        int GetPort();
        void SetEndpoint(string host, int port);
        long GetOffset();
        void SetOffset(long offset);
        int GetTimeout();
        void SetTimeout(int timeout);
        int GetLimit();
        void SetLimit(int limit);
        /// <summary>
        /// The check methods return void, so their answers come back only through the result array.
        /// </summary>
        void Check(long position, int first, int second, int third, int fourth, bool[] result);
        void CheckRange(int start, int count, bool[] result);
        void CheckAt(long position, int count, bool[] result);
        bool IsOpen();
        bool GetReadOnly();
        void SetReadOnly(bool readOnly);
        bool IsBusy();
        bool GetShared();
        void SetShared(bool shared);
        void SetPath(string path);
        string GetName();
        void SetName(string name);
    }
}
