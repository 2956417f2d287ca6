/*
 * Public contract returning one ColumnInfo and one DataTypeInfo.
 */
namespace Ado.Email {
    public interface IResultSource {
        ColumnInfo GetItem();
        DataTypeInfo GetResult();
    }
}
