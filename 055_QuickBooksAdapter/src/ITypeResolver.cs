/*
 * Resolves a Type by name, and creates an instance by name.
 */
using System;

namespace QuickBooksAdapter {
    interface ITypeResolver {
        Type ResolveType(string name);
        object CreateInstance(string name);
    }
}
