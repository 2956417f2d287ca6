/*
 * Loads a type or creates an instance by type name.
 */
using System;

namespace DataProviderSettings {
    internal interface ITypeLoader {
        Type LoadType(string name);
        object CreateInstance(string name);
    }
}
