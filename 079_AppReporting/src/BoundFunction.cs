/*
 * Maps a script function name to a public method on TargetType and caches each hit under a key
 * like "sum:2"; misses are not cached, so they rescan the type on every call.
 */
using System;
using System.Reflection;
namespace App.Reporting
{
	internal sealed class BoundFunction
	{
		private ValueMap methodCache = null;
		public Type TargetType;
		public string DisplayName;
		public string Label;
		internal static byte[] CachedBytes;
		public MethodInfo FindMethod(string name, string[] args)
		{
			if(methodCache == null)
			{
				methodCache = new ValueMap();
			}
			if(TargetType == null)
			{
				return null;
			}
			string key = name + ":" + args.Length;
			if(methodCache.ContainsKey(key))
			{
				return (MethodInfo)methodCache.Get(key);
			}
			foreach(MethodInfo method in TargetType.GetMethods())
			{
				if(!method.Name.Equals(name))
				{
					continue;
				}
				ParameterInfo[] parameters = method.GetParameters();
				// A method fits when its parameter count equals the argument count, or is one
				// higher with a leading IRequestContext. With two args, both sum(a, b) and
				// sum(IRequestContext, a, b) fit, and the first one GetMethods yields wins.
				if(parameters.Length == args.Length || (parameters.Length == args.Length + 1 && parameters[0].ParameterType == typeof(IRequestContext)))
				{
					methodCache.Put(key, method);
					return method;
				}
			}
			return null;
		}
	}
}
