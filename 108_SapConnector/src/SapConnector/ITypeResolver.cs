/*
 * Declares resolving a runtime Type from a name, and resolving or testing text for a column
 * definition.
 */
using nsoftware.Sys.Internal.Public;
using System;

namespace SapConnector
{
    interface ITypeResolver
    {
        Type ResolveType(string typeName);
    }
    interface ITextResolver
    {
        string ResolveText(ColumnDefinition column);
        bool HasText(ColumnDefinition column);
    }
}
