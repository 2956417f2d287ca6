/*
 * Result contract with Finish, a completion check, a message, result and error item lists, a
 * status builder and an Exception.
 */
namespace Ado.Email {
    internal interface IOperationResult {
        void Finish();
        bool IsCompleted();
        string GetMessage();
        ResultList<RowItem> GetResultItems();
        ResultList<RowItem> GetErrors();
        ColumnListBuilder GetStatus();
        System.Exception GetException();
    }
}
