/*
 * Returns a row reference for schema information.
 */
namespace AccessDataProvider {
    internal interface ISchemaSource {
        IRowReference GetReference();
    }
}
