/*
 * Runs an INSERT by posting a JSON body built from the statement's columns; response rows arrive
 * through yN into C, and d() then reports them.
 */
namespace fn220P
{
	internal class IyI : Iyx, Mj, tA
	{
		public void Ao(kwM context)
		{
			// F must run first because it sets p, csr and m, which the following lines use.
			F(context);
			p.x(csq.b(), csq.e());
			bool supported = fc.wI(csr.uT("other:supportsInsert"));
			if (!supported)
			{
				throw Iyv.L("500", "{0} is not supported for this table.", dl.Z(csq.e()));
			}
			G.Ry("postdata", U(p.Y(csq.b().po())));
			G.Ry("url", m + p.W());
			G.Ry("requesttype", "POST");
			G.Ry("repeatElementXPath", "/json");
			context.hj(new Iyc(), G, this);
			d();
		}

		public string yS()
		{
			string result = null;
			return result;
		}

		public void yN(kbh row)
		{
			C.Add(row);
		}
	}
}
