/*
 * Pairs a name and key with a collection of strings, and uses e to test whether another instance
 * matches.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Data.Common;
using System.Runtime.CompilerServices;

namespace alviNor
{
	internal sealed class Wzu
	{
		public readonly string M;

		public readonly string k;

		public readonly RCR<string> i;

		public Wzu(string name, string key)
		{
			M = name;
			k = key;
			i = new RCR<string>();
		}

		/// <summary>
		/// An empty collection on either side never matches, even with equal keys. Otherwise, equal
		/// keys match. Failing that, every string here must appear in other's collection, so e is
		/// one-way: {a} against {a,b} is true, the reverse false.
		/// </summary>
		public bool e(Wzu other)
		{
			if (i.iU() == 0 || other.i.iU() == 0)
			{
				return false;
			}
			if (k.Equals(other.k))
			{
				return true;
			}
			WMi<string> enumerator = i.T();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.get_Current();
					if (!other.i.Contains(current))
					{
						return false;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return true;
		}
	}
}
