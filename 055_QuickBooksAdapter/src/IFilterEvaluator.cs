/*
 * Evaluates a FilterNode and returns a FieldValue.
 */
namespace QuickBooksAdapter {
    interface IFilterEvaluator {
        FieldValue Evaluate(FilterNode filter);
    }
}
