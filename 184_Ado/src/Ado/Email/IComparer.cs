/*
 * Contract returning a bool from comparing two ColumnDefinition values.
 */
namespace Ado.Email {
    internal interface IComparer {
        bool Compare(ColumnDefinition left, ColumnDefinition right);
    }
}
