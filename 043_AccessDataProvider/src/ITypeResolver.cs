/*
 * Resolves a type by name and creates an instance from a name.
 */
using System;

namespace AccessDataProvider {
    internal interface ITypeResolver {
        Type ResolveType(string name);
        object CreateInstance(string name);
    }
}
