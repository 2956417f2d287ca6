/*
 * Names a row through its table and a string form.
 */
namespace AccessDataProvider {
    internal interface IRowLabel {
        IResultRow GetTable();

        string ToString();
    }
}
