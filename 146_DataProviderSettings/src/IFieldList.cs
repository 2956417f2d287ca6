/*
 * Lists procedure parameters and reads values by name and index, or by index alone.
 */
namespace DataProviderSettings {
    internal interface IFieldList {
        ProcedureParameterInfo[] GetParameters();
        object GetValue(string name, int index);
        object GetValue(int index);
    }
}
