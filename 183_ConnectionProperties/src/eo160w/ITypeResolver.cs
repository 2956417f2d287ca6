/*
 * Contract that turns a type name string into a System.Type.
 */
using System;

namespace eo160w
{
	internal interface ITypeResolver
	{
		Type Resolve(string type);
	}
}
