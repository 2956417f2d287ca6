/*
 * Contract returning an array of ColumnInfo, with no arguments.
 */
namespace Ado.Email {
    internal interface IProvider {
        ColumnInfo[] GetItems();
    }
}
