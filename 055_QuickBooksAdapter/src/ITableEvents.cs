/*
 * Table callbacks on SyncBase: table creation from a catalog, a name and arrays of column names
 * and types, and headers as name and value arrays. It also covers column values, row values with a
 * last flag, indexed values, flag arrays, events, properties, status, messages, warnings, errors,
 * completion and positioned data.
 */
namespace QuickBooksAdapter {
    interface ITableEvents : SyncBase {
        void CreateTable(string catalog, string table, string[] columns, string[] types);
        void SetHeaders(string[] names, string[] values);
        void OnError(int code, string message);
        void OnColumn(string name, int type, string value);
        void OnWarning(int code, string message);
        void OnStatus(int code);
        void OnMessage(int code, string message);
        void OnProperty(string name, string value);
        void OnFlags(string name, bool[] flags);
        void OnRow(string catalog, string schema, string table, string name, string value, bool last);
        void OnValue(string name, int index, string value);
        void OnEvent(int code, string name, string value);
        void OnComplete(int code);
        void OnData(int code, long position, int length, byte[] data);
    }
}
