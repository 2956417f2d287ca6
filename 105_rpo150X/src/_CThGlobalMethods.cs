/*
 * Resolves function names for scripts. Cvk records libraries imported through wK and looks a name
 * up first in prefixed imports, then in every imported library, then in the parent resolver. CvC
 * wraps a .NET type and finds a callable method on it by name and argument count.
 */
using System;

namespace rpo150X
{
	/// <summary>
	/// Resolves method names through the imported libraries before
	/// falling back to the parent resolver.
	/// </summary>
	internal sealed class Cvk : Caf
	{
		private CHM libraries;
		private Can libraryRoot;
		private Caf parent;
		private CHM imports;
		internal static char[] UJ;

		internal sealed class uX
		{
			public Can Y;
			public String F;
			public String w;
			public uX (String prefix, String qualifier, Can library)
			{
				w=prefix;
				F=qualifier;
				Y=library;
			}
		}

		public Cvk (Caf parentResolver, Can root)
		{
			imports=new CHM();
			libraries=new CHM();
			parent=parentResolver;
			libraryRoot=root;
		}

		/// <summary>
		/// Every found library is searched by full name in np. Only imports with a qualifier are
		/// also registered under a prefix, a null prefix being stored as empty.
		/// </summary>
		public void wK (String name, String qualifier, String prefix)
		{
			Can library=libraryRoot.Gx(name);
			if (library==null)
				throw new CoT("rsb:import", "Could not find the library '"+name+"'.");
			libraries.Add(library);
			if (prefix==null)
				prefix="";
			if (!Ceq.a(qualifier))
				imports.Add(new uX(prefix, qualifier, library));
		}

		private CvC FindInLibraries (String name, int argCount)
		{
			int index=0;
			while(index < libraries.N())
			{
				Can library=(Can)libraries.d(index);
				CvC found=library.nH(name, argCount);
				if (found!=null)
					return found;
				index ++;
			}
			return null;
		}

		public CvC np (String name, int argCount)
		{
			CvC result=null;
			String prefix="";
			String localName=name;
			// The name is split at its first dot. Example: after wK(lib, ns, p), np(p.fn, 2) looks
			// up ns.fn with two arguments in that library.
			int dot=name.IndexOf('.');
			if (dot > 0)
			{
				prefix=CMo.g(name, 0, dot);
				localName=CMo.X(name, dot+1);
			}
			if (prefix!=null)
				result=FindInImports(prefix, localName, argCount);
			if (result==null)
				result=FindInLibraries(name, argCount);
			if (result==null)
				result=parent.np(name, argCount);
			return result;
		}

		private CvC FindInImports (String prefix, String name, int argCount)
		{
			// Imports are scanned newest first, so a later import with the same prefix takes
			// precedence.
			int index=imports.N()-1;
			while(index >= 0)
			{
				uX import=(uX)imports.d(index);
				if (import.w.Equals(prefix))
				{
					CvC found=import.Y.nH(import.F+"."+name, argCount);
					if (found!=null)
						return found;
				}
				index --;
			}
			return null;
		}
	}

	internal sealed class CvC
	{
		public Type bub;
		public string Q;
		public string T;
		
		private CHW methodCache=null;
		
		public CvC ()
		{ }
		public System.Reflection.MethodInfo X (String name, String[] args)
		{
			if (methodCache==null)
				methodCache=new CHW();
		
			if (bub==null)
				return null;

			String key=name+":"+args.Length;
			if (methodCache.ContainsKey(key))
				return (System.Reflection.MethodInfo)methodCache.a(key);
				
			System.Reflection.MethodInfo[] methods=bub.GetMethods();
			int index=0;
			while(index < methods.Length)
			{
				System.Reflection.MethodInfo method=methods[index];
				if (method.Name.Equals(name))
				{
					System.Reflection.ParameterInfo[] parameters=method.GetParameters();
					// A method also matches when it takes one extra leading parameter of type Coa.
					// The first match is cached under name:count, such as Trim:1, and misses are
					// not cached.
					if ((parameters.Length==args.Length) ||
					    (parameters.Length==(args.Length+1) && parameters[0].ParameterType==typeof(Coa)))
					{
						methodCache.a(key, method);
						return method;
					}
				}
				index ++;
			}
			return null;			
		}	
	}
}
