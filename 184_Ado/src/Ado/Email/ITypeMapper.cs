/*
 * Contract producing a DataTypeInfo from one RowData.
 */
namespace Ado.Email {
    internal interface ITypeMapper {
        DataTypeInfo Map(RowData row);
    }
}
