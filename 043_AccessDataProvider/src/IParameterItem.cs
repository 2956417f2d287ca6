/*
 * Holds a named, typed parameter whose value can be read and replaced.
 */
namespace AccessDataProvider {
    internal interface IParameterItem {
        string GetName();
        JetDataType GetDataType();
        object GetValue();
        void SetValue(object value);
    }
}
