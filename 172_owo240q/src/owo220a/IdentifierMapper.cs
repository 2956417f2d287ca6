/*
 * Returns the mapped name only when kind equals UC.apt and the mappings lookup gives a non-null
 * entry; otherwise name is returned unchanged. A null kind throws.
 */
using System;
namespace owo220a
{
internal class IdentifierMapper : k
{
	private VBG<string, string> mappings;
	protected internal IdentifierMapper()
	{
		mappings = null;
		mappings = new VBG<string, string>();
	}
	public string O(string kind, string name)
	{
		string mappedName;
		mappedName = name;
		bool skip;
		skip = !kind.Equals(UC.apt);
		string found;
		if (!skip)
		{
			found = mappings.C(name);
			skip = found == null;
			if (!skip)
			{
				mappedName = found;
			}
		}
		string result;
		result = mappedName;
		return result;
	}
	public static IdentifierMapper Instance = new IdentifierMapper();
}
}
