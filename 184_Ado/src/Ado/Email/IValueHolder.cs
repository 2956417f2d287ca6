/*
 * Untyped get and set of one object value.
 */
namespace Ado.Email {
    internal interface IValueHolder {
        object Get();
        void Set(object value);
    }
}
