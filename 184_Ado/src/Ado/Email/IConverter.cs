/*
 * Accepts tests a ColumnDefinition, and Convert turns one into RowData.
 */
namespace Ado.Email {
    internal interface IConverter {
        RowData Convert(ColumnDefinition column);
        bool Accepts(ColumnDefinition column);
    }
}
