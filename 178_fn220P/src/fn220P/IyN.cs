/*
 * Runs a DELETE request for the statement's table and reports the collected response rows through
 * d(). Tables whose metadata does not enable other:supportsDelete are refused.
 */
using System;

namespace fn220P
{
	internal class IyN : Iyx, Mj, tA
	{
		public string yS()
		{
			string result = null;
			return result;
		}

		public void Ao(kwM context)
		{
			F(context);
			p.x(csq.b(), csq.e());
			bool supported = fc.wI(csr.uT("other:supportsDelete"));
			if (!supported)
			{
				throw Iyv.L("500", "{0} is not supported for this table.", dl.Z(csq.e()));
			}
			G.Ry("url", m + p.W());
			G.Ry("repeatElementXPath", "/json");
			G.Ry("requesttype", "DELETE");
			// ListItems deletes also send a Content-Type header: XML when useXML is true,
			// otherwise JSON.
			if (fc.wO(D, "ListItems"))
			{
				G.Ry("header:name", "Content-Type");
				G.Ry("header:value", fc.wI(G.TD("useXML")) ? "application/xml" : "application/json");
			}
			context.hj(new Iyc(), G, this);
			d();
		}

		public void yN(kbh row)
		{
			C.Add(row);
		}
	}
}
