/*
 * Declares the lookup of a Type from its name.
 */
using System;

namespace QueryEngine {
internal interface ITypeResolver {
Type ResolveType(string name);
}
}
