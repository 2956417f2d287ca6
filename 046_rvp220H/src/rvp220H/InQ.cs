/*
 * Resolves names to instances of five kinds of pluggable types through the registry returned by
 * context.J(), and resolves function methods with a process-wide cache. P, S, K and o each pass a
 * kind number from 1 to 4 to Load, which probes several name variants. For each candidate,
 * CreateInstance builds an instance with Activator and keeps it only when GetKind maps it back to
 * the requested kind. q looks up kind 5 by the exact name without that search, and r reads kind-1
 * entries to find a MethodInfo. When a lookup finds nothing, the caller throws an SFC with an rsb
 * error code.
 */
namespace rvp220H
{
	using System;
	using System.Collections;
	using System.Reflection;

	internal sealed class InQ
	{
		/// <summary>
		/// Guards methodCache, which is static and so shared by every InQ instance and every
		/// thread.
		/// </summary>
		private static object syncRoot = new object();

		/// <summary>
		/// Maps the key built in r to a resolved MethodInfo. Entries are never removed.
		/// </summary>
		private static Hashtable methodCache = new Hashtable();

		public InQ()
		{
		}

		public ell P(string name, IlQ context)
		{
			object instance = this.Load(name, 1, context);
			ell result;
			if (instance == null) {
				throw new SFC("rsb:load_operation", "The operation '" + name + "' could not be found.");
			}
			result = (ell)instance;
			return result;
		}

		public CjM S(string name, IlQ context)
		{
			object instance = this.Load(name, 2, context);
			CjM result;
			if (instance == null) {
				throw new SFC("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			result = (CjM)instance;
			return result;
		}

		public CuK K(string name, IlQ context)
		{
			// K and o report misses with the same rsb:load_formatter code as S. Only the kind
			// number and the cast differ.
			object instance = this.Load(name, 3, context);
			CuK result;
			if (instance == null) {
				throw new SFC("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			result = (CuK)instance;
			return result;
		}

		public Cuh o(string name, IlQ context)
		{
			object instance = this.Load(name, 4, context);
			Cuh result;
			if (instance == null) {
				throw new SFC("rsb:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			result = (Cuh)instance;
			return result;
		}

		public Ill q(string name, IlQ context)
		{
			// Unlike the other loaders, q passes the name to cM exactly as given, with no alias
			// and no namespace prefixes.
			ISQ entry = context.J().cM(name, 5);
			Ill result;
			if (entry == null || entry.c == null) {
				throw new SFC("rsb:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
			}
			result = (Ill)this.CreateInstance(entry, 5);
			return result;
		}

		/// <summary>
		/// Example keys: type A, method B and parameter types int and string give A.B:2:int,string.
		/// Null parameter types give A.B:0, while an empty array gives A.B:0:, so the two stay
		/// distinct.
		/// </summary>
		public MethodInfo r(string typeName, string methodName, string[] parameterTypes, IlQ context)
		{
			// The key holds the parameter count and the parameter types, so each overload has
			// its own cache entry.
			string key = typeName + "." + methodName + ":" + (parameterTypes == null ? "0" : parameterTypes.Length + ":" + string.Join(",", parameterTypes));
			// The lock covers only the cache read and the later write, not the lookup. If two
			// threads miss on the same key, both resolve it and the later store replaces the
			// earlier one.
			lock (syncRoot) {
				if (methodCache.ContainsKey(key)) {
					return (MethodInfo)methodCache[key];
				}
			}

			// Function types are looked up as kind 1, the same kind number Load uses for
			// operations.
			ISQ entry = context.J().cM(typeName, 1);
			if (entry == null || entry.c == null) {
				throw new SFC("rsb:load_function", "The function type '" + typeName + "' could not be found.");
			}
			MethodInfo method = entry.u(methodName, parameterTypes);
			if (method == null) {
				throw new SFC("rsb:load_function", "The function '" + methodName + "' could not be found.");
			}
			lock (syncRoot) {
				// Only successful lookups are cached, so a missing type or method is searched for
				// and thrown again on every call.
				methodCache[key] = method;
			}
			return method;
		}

		/// <summary>
		/// Search order: "MelmeTro." plus the alias, then the bare alias. Formatter kinds then try
		/// the Formatters namespace, and after that ItemFormatters for kind 3 or FeedFormatters for
		/// kind 4. Each namespace is tried with the alias, the lowercased alias and the lowercased
		/// original name. Returns null if nothing matches.
		/// </summary>
		private object Load(string name, int kind, IlQ context)
		{
			ISQ entry = null;
			ISv registry = context.J();
			// Ctt.A may return null, in which case the given name serves as the alias.
			string alias = Ctt.A(name);
			if (alias == null) {
				alias = name;
			}

			entry = registry.cM("MelmeTro." + alias, kind);
			// Every probe builds an instance even when GetKind then rejects it, so a registered
			// type of the wrong kind costs one constructor call per probe.
			object instance = this.CreateInstance(entry, kind);
			if (instance == null) {
				entry = registry.cM(alias, kind);
				instance = this.CreateInstance(entry, kind);
				if (instance == null) {
					entry = registry.cM(alias, kind);
					instance = this.CreateInstance(entry, kind);
					if (instance == null && (kind == 2 || kind == 3 || kind == 4)) {
						instance = this.CreateInstance(registry.cM("MelmeTro.Formatters." + alias, kind), kind);
						if (instance == null) {
							instance = this.CreateInstance(registry.cM("MelmeTro.Formatters." + alias.ToLowerInvariant(), kind), kind);
						}

						if (instance == null) {
							// The lowercased original name differs from the previous probe only
							// when Ctt.A mapped the name to a different alias.
							instance = this.CreateInstance(registry.cM("MelmeTro.Formatters." + name.ToLowerInvariant(), kind), kind);
						}

						if (instance == null && kind == 3) {
							instance = this.CreateInstance(registry.cM("MelmeTro.ItemFormatters." + alias, kind), kind);
							if (instance == null) {
								instance = this.CreateInstance(registry.cM("MelmeTro.ItemFormatters." + alias.ToLowerInvariant(), kind), kind);
							}

							if (instance == null) {
								instance = this.CreateInstance(registry.cM("MelmeTro.ItemFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
						else if (instance == null && kind == 4) {
							instance = this.CreateInstance(registry.cM("MelmeTro.FeedFormatters." + alias, kind), kind);
							if (instance == null) {
								instance = this.CreateInstance(registry.cM("MelmeTro.FeedFormatters." + alias.ToLowerInvariant(), kind), kind);
							}

							if (instance == null) {
								instance = this.CreateInstance(registry.cM("MelmeTro.FeedFormatters." + name.ToLowerInvariant(), kind), kind);
							}
						}
					}
				}
			}

			object result = instance;
			return result;
		}

		private object CreateInstance(ISQ entry, int kind)
		{
			object instance = null;
			object result;
			if (entry == null) {
				result = null;
			}
			else {
				if (entry.c != null) {
					// Activator.CreateInstance needs a public parameterless constructor. An
					// exception from it is not caught here, so it ends the whole search in Load.
					instance = Activator.CreateInstance(entry.c);
				}

				if (instance != null && this.GetKind(instance) == kind) {
					result = instance;
				}
				else {
					result = null;
				}
			}

			return result;
		}

		private int GetKind(object instance)
		{
			int kind;
			// The tests run in a fixed order, so an object implementing several of these types
			// gets the first match (Cuh before CuK, for example) and can only be loaded under that
			// kind. Anything else gets -1, which no request matches.
			if (instance is ell) {
				kind = 1;
			}
			else if (instance is CjM) {
				kind = 2;
			}
			else if (instance is Cuh) {
				kind = 4;
			}
			else if (instance is CuK) {
				kind = 3;
			}
			else if (instance is Ill) {
				kind = 5;
			}
			else {
				kind = -1;
			}

			return kind;
		}
	}
}
