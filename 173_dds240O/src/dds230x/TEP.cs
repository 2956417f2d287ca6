/*
 * A cloneable hXo that holds a name and a TPE owner. Clone copies both, and the copy's counter u
 * starts again at 0.
 */
using evdefen.drivers.base1;

namespace dds230x
{
	internal sealed class TEP : hXo
	{
		public TEP(string name, TPE owner)
		{
			s = name;
			mec = owner;
		}

		public override object Clone()
		{
			TEP tep = new TEP(s, mec);
			object result = tep;
			return result;
		}

		public string s = "";

		public TPE mec = null;

		public int u = 0;
	}
}
