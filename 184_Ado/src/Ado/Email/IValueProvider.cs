/*
 * Contract returning one object, with no arguments.
 */
namespace Ado.Email {
    internal interface IValueProvider {
        object GetValue();
    }
}
