/*
 * Public wrapper exposing a value and whether it is null.
 */
namespace DataProviderSettings {
    public interface IMetaObject {
        object GetValue();
        bool IsNull();
    }
}
