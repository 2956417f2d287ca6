/*
 * Transaction callbacks: an error, and select, clear, drop, lock and unlock of a named table, then
 * begin and commit.
 */
namespace QuickBooksAdapter {
    interface ITransactionEvents {
        void OnError(int code, string message);
        void SelectTable(string table);
        void ClearTable(string table);
        void DropTable(string table);
        void LockTable(string table);
        void UnlockTable(string table);
        void BeginTransaction();
        void Commit();
    }
}
