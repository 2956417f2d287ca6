/*
 * Contract to find, create and register Fw type definitions by name, and to check whether a type
 * name is registered for an assembly name.
 */
namespace eo160w
{
	internal interface ITypeRegistry
	{
		Fw FindType(string typeName);

		Fw CreateType(string typeName);

		void RegisterType(Fw typeDef);

		bool IsRegistered(string typeName, string assemblyName);
	}
}
