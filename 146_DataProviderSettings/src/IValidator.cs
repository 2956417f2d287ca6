/*
 * Validates a dimension item and returns an integer result.
 */
namespace DataProviderSettings {
    internal interface IValidator<TItem> where TItem : IDimension {
        int Validate(TItem dim);
    }
}
