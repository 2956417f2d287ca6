/*
 * Holds a ColumnFormatContext, can be closed, and runs Fzj commands with the same Execute
 * signature as that context.
 */
namespace QuickBooksAdapter {
    interface IConnectionHost {
        void Close();
        ColumnFormatContext GetContext();
        object Execute(Fzj command);
    }
}
