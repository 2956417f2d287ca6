/*
 * Holds a node with four strings set by the constructors, two more strings, a flag, and two XFW
 * lists of further XRH nodes.
 */
using EvdeFen.Remote.SDK.Util;


namespace rno150J
{
	internal class XRH
	{
		public XFW<XRH> u = new XFW<XRH>();
        public XFW<XRH> j = new XFW<XRH>();
		public string T = "";
		public string h = "";
		public string A = "";
		public string P = "";
		public string K = "";
		public string v = "";
		public bool d = false;

		public XRH()
		{
		}

		public XRH(string a)
		{
			T = a;
		}

		public XRH(string a, string c, string e, string f)
		{
			T = a;
			h = c;
			A = e;
			P = f;
		}
    }
}
