/*
 * Public test of two objects under a comparison operator, returning the outcome as a bool.
 */
namespace DataProviderSettings {
    public interface IComparer2 {
        bool Compare(object left, object right, ComparisonOperator op);
    }
}
