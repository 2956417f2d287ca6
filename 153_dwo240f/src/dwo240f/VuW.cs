/*
 * Holds the URI or text that an XML object was built from and sets parser options in its
 * constructor. Is returns c(index) of the first pn entry whose m(index) matches x through JqD.t,
 * and null when x is empty or nothing matches. Ig compares the stored string exactly, so Vug can
 * reuse an object already loaded from the same input.
 */
using System;
using MelmeTro;
namespace dwo240f
{
	internal class VuW : VuJ, VuV
	{
		protected internal string y = null;

		public VuW(string xpath, bool preservewhitespace)
		{
			y = xpath;
			y(true);
			IP("ResolveXPathOnSet=False");
			IP("PreserveWhitespace=" + LA.Gi(preservewhitespace));
		}

		public string Is(string x)
		{
			if (LA.Gh(x))
				return null;

			int count = i();
			for (int index = 0; index < count; index++)
			{
				if (JqD.t(x, m(index)))
					return c(index);
			}
			return null;
		}

		public bool Ig(string uri)
		{
			return (y != null && y.Equals(uri));
		}
	}
}
