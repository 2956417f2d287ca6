/*
 * A single boolean check that callers evaluate on demand.
 */
namespace QuickBooksAdapter {
    interface ICondition {
        bool Check();
    }
}
