/*
 * Runs an UPDATE. When the statement's target is a UXq, W returns statement.hP().f() as the key
 * and the change goes out as a batch POST built by J; otherwise it is sent as a PATCH. Rows
 * arriving in qi are emitted only when dsh is null.
 */
using eo230H;
using System;

namespace eo230H
{
	internal class MFT : MFh, Ai, UUM
	{
		private Mqi<MdC> batchRows = new Mqi<MdC>();

		public void NX(qir context) {
			m(context);
			G();
		}

		public void G()
		{
			UjT key = this.W(dse);
			if (key != null)
			{
				this.UpdateWithBatch(key);
			}
			else
			{
				UpdateWithPatch();
			}
		}
		private void UpdateWithBatch(UjT key)
		{
			try
			{
				string table = key.n();
				Ce schema = I(table);
				Cl criteria = new Cl(schema, key.aB(), dse.hP().aB(), dse.hP().aD(), dsa);
				// J returns the url in element 0 and the request body in element 1.
				string[] request = J(batchRows, schema, criteria, "update");
				dsc.gg("postdata", request[1]);
				dsc.gg("url", request[0]);
				dsc.gg("requesttype", "POST");
				dsc.gg("repeatElementXpath", "/json/parts/payload");
				dsc.gg("content-type", "application/vnd.oracle.adf.batch+json");
				try
				{

					dsb.kT(new MFX(), dsc, this);
					p(batchRows, dsh);
				}
				catch (GX error)
				{
					// Errors that this.n accepts are handled by p with dsg and dsh. Others rethrow
					// and, like any exception in this method, reach the outer catch and become a
					// KW.
					if (this.n(error.o(), error.n()))
					{
						p(error.o(), dsg, dsh, error.n());
					}
					else
					{
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				throw new KW(MWn.d(ex));
			}
		}

		private void UpdateWithPatch()
		{
			dsd.H(dse.J(), dse.A());
			string url = dsc.Dv("hosturl") + dsd.J();
			string body = V(dsd.n());

			dsc.gg("postdata", body);
			dsc.gg("url", url);
			dsc.gg("requesttype", "PATCH");
			dsc.gg("repeatElementXpath", "/json");

			dsb.kT(new Mpn(new MFX()), dsc, this);
		}
		public UjT W(UTK statement)
		{
			// look for an instance (that'll be the key)
			UjT target = statement.J();
			if (target is UXq)
			{
				return statement.hP().f();
			}

			return null;
		}



		public string qT()
		{
			MMs info = new MMs();
			info.DX("<rsb:info>");
			info.DX("</rsb:info>");
			return info.ToString();
		}


		public void qi(MdC row)
		{
			if (dsh == null)
			{
				dsb.Bg();
			}
		}

	}
}
