/*
 * Resolves script function names for a scope that imports libraries and falls back to a parent
 * resolver. Lookup tries aliased imports first, then every imported library by the full name in
 * import order, then the parent.
 */
using System;
namespace App.Reporting
{
	internal sealed class ImportScope : ResolverBase
	{
		private ValueList libraries;
		private LibraryRegistry registry;
		private ResolverBase parent;
		private ValueList imports;
		public ImportScope(ResolverBase parent, LibraryRegistry registry)
		{
			this.imports = new ValueList();
			libraries = new ValueList();
			this.parent = parent;
			this.registry = registry;
		}
		public void AddImport(string libraryName, string prefix, string alias)
		{
			LibraryRegistry library = registry.FindLibrary(libraryName);
			if(library == null)
			{
				throw new FeedException("rsb:import", "Could not find the library '" + libraryName + "'.");
			}
			libraries.Add(library);
			// A missing alias is stored as empty, which is the alias ResolveFunction uses for
			// names without a dot, so unaliased imports also serve plain names.
			if(alias == null)
			{
				alias = "";
			}
			// An import without a prefix is searched only by full name through libraries, never
			// through the alias table.
			if(!FeedHelpers.IsNullOrEmpty(prefix))
			{
				this.imports.Add(new ImportScope.ImportEntry(alias, prefix, library));
			}
		}
		private BoundFunction FindInLibraries(string name, int argCount)
		{
			for(int i = 0; i < libraries.Count(); i++)
			{
				LibraryRegistry library = (LibraryRegistry)libraries.Get(i);
				BoundFunction function = library.FindFunction(name, argCount);
				if(function != null)
				{
					return function;
				}
			}
			return null;
		}
		public BoundFunction ResolveFunction(string name, int argCount)
		{
			BoundFunction function = null;
			string alias = "";
			string localName = name;
			int dot = name.IndexOf('.');
			// Only a dot after the first character splits the name. "db.query" gives alias "db"
			// and local name "query", while ".query" keeps an empty alias and the whole name.
			if(dot > 0)
			{
				alias = StringHelper.Substring(name, 0, dot);
				localName = StringHelper.Substring(name, dot + 1);
			}
			if(alias != null)
			{
				function = this.FindInImports(alias, localName, argCount);
			}
			if(function == null)
			{
				function = FindInLibraries(name, argCount);
			}
			if(function == null)
			{
				function = parent.ResolveFunction(name, argCount);
			}
			return function;
		}
		private BoundFunction FindInImports(string alias, string localName, int argCount)
		{
			for(int i = this.imports.Count() - 1; i >= 0; i--)
			{
				ImportScope.ImportEntry entry = (ImportScope.ImportEntry)this.imports.Get(i);
				if(!entry.Namespace.Equals(alias))
				{
					continue;
				}
				// With an import of alias "db" and prefix "sql", "db.query" is looked up as
				// "sql.query". Newer imports win because the loop runs backwards.
				string qualifiedName = entry.Prefix + "." + localName;
				BoundFunction function = entry.Library.FindFunction(qualifiedName, argCount);
				if(function != null)
				{
					return function;
				}
			}
			return null;
		}
		internal sealed class ImportEntry
		{
			public LibraryRegistry Library;
			public string Prefix;
			public string Namespace;
			public ImportEntry(string ns, string prefix, LibraryRegistry library)
			{
				this.Namespace = ns;
				Prefix = prefix;
				Library = library;
			}
		}
	}
}
