/*
 * Accepts one IStringStore row at a time.
 */
namespace QuickBooksAdapter {
    interface IReportSchemaHost {
        void AddRow(IStringStore row);
    }
}
