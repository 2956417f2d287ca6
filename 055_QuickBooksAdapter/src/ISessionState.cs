/*
 * Session record: a backend context, an id, a settable integer status, a settable connection and
 * entity, and a Release call.
 */
namespace QuickBooksAdapter {
    interface ISessionState {
        ColumnFormatContext GetBackend();
        string SessionId();
        int Status();
        void SetStatus(int status);
        EUn GetConnection();
        void SetConnection(EUn connection);
        EUE GetEntity();
        void SetEntity(EUE entity);
        void Release();
    }
}
