using System;

namespace ConnectionProperties
{
	/// <summary>
	/// ResolveType returns a System.Type. Resolve returns an object.
	/// </summary>
	interface ITypeResolver
	{
		Type ResolveType(string name);

		object Resolve(string name);
    }
}
