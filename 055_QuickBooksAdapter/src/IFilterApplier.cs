/*
 * Applies a ComparisonFilter to a FiM target.
 */
namespace QuickBooksAdapter {
    interface IFilterApplier {
        void Apply(FiM target, ComparisonFilter filter);
    }
}
