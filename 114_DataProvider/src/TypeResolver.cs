/*
 * A lazily created singleton that resolves a type name first from ProviderBootstrap.OperationTypes
 * and then through TypeLoader.Find, holding a lock on the singleton instance during the lookup.
 * ResolveObject always returns null.
 */
using System;
using System.Threading;

namespace DataProvider
{
	internal sealed class TypeResolver : Logger
	{
		public static Logger GetInstance()
		{
			bool flag = TypeResolver.instance == null;
			if (flag)
			{
				TypeResolver.instance = new TypeResolver();
			}
			Logger result = TypeResolver.instance;
			return result;
		}

		public Type ResolveType(string name)
		{
			object lockObject;
			Monitor.Enter(lockObject = TypeResolver.instance);
			Type type;
			try
			{
				bool flag = ProviderBootstrap.OperationTypes.ContainsKey(name);
				if (flag)
				{
					type = ProviderBootstrap.OperationTypes.Lookup(name);
				}
				else
				{
					type = TypeLoader.Find(name);
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			return type;
		}

		public object ResolveObject(string name)
		{
			object result = null;
			return result;
		}

		private static Logger instance = null;
	}
}
