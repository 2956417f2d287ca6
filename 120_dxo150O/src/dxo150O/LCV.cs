/*
 * Resolves function names for a script scope from its imported libraries before falling back to a
 * parent resolver. pS adds a library by name, fails when the store lacks it, and records an alias
 * and prefix entry only when a prefix is given. Im splits the name at its first dot. It then tries
 * the aliased entries, newest first, as prefix.local, then each imported library with the full
 * name in import order, and finally the parent.
 */
#region Imports

using dx150O;
using dtt150O;
using System;

#endregion

namespace dxo150O
{
internal sealed class LCV : LCD

{
	private LGY libraries;
	private LCr libraryStore;
	private LCD parent;
	private LGY prefixedImports;

	public LCV(LCD parent, LCr libraryStore)
	{
		prefixedImports = new LGY();
		libraries = new LGY();
		this.parent = parent;
		this.libraryStore = libraryStore;
	}

	public void pS(string libraryName, string prefix, string alias)
	{
		LCr library = libraryStore.nq(libraryName);

		if (library == null) throw new CodedException("rsb:import", "Could not find the library '" + libraryName + "'.");
		libraries.Add(library);
		if (alias == null) alias = "";

		if (!LDC.P(prefix))
		{
			prefixedImports.Add(new ImportEntry(alias, prefix, library));
		}
	}

	private LCf FindInLibraries(string name, int argCount)
	{
		for (int index = 0; index < libraries.R(); index++)
		{
			LCr library = (LCr)libraries.i(index);
			LCf function = library.II(name, argCount);

			if (function != null) return function;
		}

		return null;
	}

	public LCf Im(string name, int argCount)
	{
		LCf function = null;
		string alias = "";
		string localName = name;
		int dot = name.IndexOf('.');

		// A leading dot (dot == 0) is not treated as an alias. For m.sqrt, an entry with alias m
		// and prefix math asks its library for math.sqrt.
		if (dot > 0)
		{
			alias = LNG.M(name, 0, dot);
			localName = LNG.F(name, dot + 1);
		}

		if (alias != null) function = FindByAlias(alias, localName, argCount);
		if (function == null) function = FindInLibraries(name, argCount);
		if (function == null) function = parent.Im(name, argCount);
		return function;
	}

	private LCf FindByAlias(string alias, string localName, int argCount)
	{
		for(int index = prefixedImports.R() - 1; index >= 0; index--)
		{
			ImportEntry entry = (ImportEntry)prefixedImports.i(index);

			if (entry.Alias.Equals(alias))
			{
				string qualifiedName = entry.Prefix + "." + localName;
				LCf function = entry.Library.II(qualifiedName, argCount);

				if (function != null) return function;
			}
		}

		return null;
	}

internal sealed class ImportEntry

{
	public LCr Library;
	public string Prefix;
	public string Alias;

	public ImportEntry(string alias, string prefix, LCr library)
	{
		Alias = alias;
		Prefix = prefix;
		Library = library;
	}
}}
}
