/*
 * Maps one name string to another.
 */
namespace QuickBooksAdapter {
    interface INameMapper {
        string Map(string name);
    }
}
