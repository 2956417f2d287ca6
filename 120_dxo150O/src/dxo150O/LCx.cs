/*
 * Resolves function names against one library: Im first asks typeSource for a type under the
 * upper-cased name and wraps a found type in an LCf, and otherwise asks the library; pS does
 * nothing.
 */
#region Imports

using dx150O;
using dtt150O;
using System;
using dxo150O;

#endregion

namespace dxo150O
{
internal sealed class LCx : LCD

{
	private LCr library;
	private sx typeSource;

	public LCx(LCr library, sx typeSource)
	{
		this.library = library;
		this.typeSource = typeSource;
	}

	public void pS(string libraryName, string prefix, string alias)
	{
	}

	public LCf Im(string name, int argCount)
	{
		System.Type type;
		LCf function;

		if (typeSource != null)
		{
			type = typeSource.ma(name.ToUpper());

			if (type != null)
			{
				function = new LCf();
				function.o = type;
				return function;
			}
		}

		return library.II(name, argCount);
	}
}
}
