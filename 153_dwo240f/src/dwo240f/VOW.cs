/*
 * Holds one column's metadata in public fields filled by VOV.gY: strings default to empty, flags
 * to false except g, which starts true, and both ints to -1. CompareTo orders by k using the
 * culture-sensitive String.Compare and casts its argument, so a non-VOW throws
 * InvalidCastException.
 */
namespace dwo240f {
using System;

using MelmeTro;

	sealed class VOW : IComparable
	{
		public String J = "";
		public String k = "";
		public String n = "";
		public String I = "";
		public String S = "";
		public String R = "";
		public String O = "";
		public String U = "";
		public bool o = false;
		public bool f = false;
		public bool s = false;
		public bool p = false;
		public bool dpl = false;
		public bool g = true;
		public int D = -1;
		public int dpm = -1;

		public int CompareTo(Object o)
		{
			return String.Compare(k, ((VOW)o).k);
		}
	}
}
