/*
 * Holds a function binding and finds its .NET method by reflection. A returns the first public
 * method of o whose name matches and whose parameter count equals the argument count, or is one
 * more when the first parameter is LVW. A found method is cached under a key such as sum:2, a miss
 * is not cached, and a null o gives null.
 */
#region Imports

using dx150O;
using dtt150O;
using System;
using System.Reflection;

#endregion

namespace dxo150O
{
internal sealed class LCf

{
	public System.Type o;
	public string I;
	public string e;
	private LGA methodCache = null;

	public LCf()
	{
	}

	public System.Reflection.MethodInfo A(string name, string[] args)
	{
		string key;
		System.Reflection.MethodInfo[] methods;
		int index;
		System.Reflection.MethodInfo method;
		ParameterInfo[] parameters;
		System.Reflection.MethodInfo result;

		if (methodCache == null) methodCache = new LGA();

		if (o == null)
		{
			result = null;
		}
		else
		{
			key = name + ":" + args.Length;

			if (methodCache.ContainsKey(key))
			{
				result = (System.Reflection.MethodInfo)methodCache.x(key);
			}
			else
			{
				methods = o.GetMethods();

				for(index = 0; index < methods.Length; index++)
				{
					method = methods[index];

					if (method.Name.Equals(name))
					{
						parameters = method.GetParameters();

						if (parameters.Length == args.Length ||
							(parameters.Length == args.Length + 1 && parameters[0].ParameterType == typeof(LVW)))
						{
							methodCache.g(key, method);
							return method;
						}
					}
				}

				result = null;
			}
		}

		return result;
	}
}
}
