/*
 * Name lookups: one returns a System.Type and the other an object.
 */
namespace Ado.Email {
    internal interface ITypeResolver {
        System.Type ResolveType(string name);
        object LookupValue(string name);
    }
}
