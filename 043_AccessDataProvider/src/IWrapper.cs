/*
 * Wraps one untyped value that can be read and replaced.
 */
namespace AccessDataProvider {
    internal interface IWrapper {
        object GetValue();
        void SetValue(object value);
    }
}
