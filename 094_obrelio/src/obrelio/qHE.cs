/*
 * Deletes one Facebook entity whose ID comes from the "Id" input. The delete first requires a
 * stored OAuth access token, and a target when "targetrequired" is "true". It then picks a request
 * handler from the table name and sends the request through J. If Facebook rejects the access
 * token, qHH.fz is called on the connection settings before the error is rethrown.
 */
using evdefen.ga;
using obrelio;
using System;
using System.Linq;

namespace obrelio
{
	class qHE : qHN,  oH, HL
	{

		public String RV()
		{
			qcA sb = new qcA();
			sb.fl("<rsb:info                     desc='Performs a Facebook delete.'>");
			sb.fl("<input name='Id'      desc='The ID of the entity to delete from Facebook.' />");
			sb.fl("<output name='id'             desc='Id of the returned entity.' />");
			sb.fl("<output name='*'              desc='Entities may be returned with many values.' />");
			sb.fl("</rsb:info>");
			String result = sb.ToString();
			return result;
		}

		/// <summary>
		/// The order of steps matters: B must assign G before J uses it, and ID is copied into X
		/// only after validation passes.
		/// </summary>
		public void dC(qWW context)
		{
			k(context);
			// Validation
			base.y();
			ValidateTarget();
			B();
			X.SetAttr("ID", f.jg("Id"));

			if (qHH.YC(cfh))
			{
				qHH.J(f, cfh, X);
			}

			try
			{
				// Call to facebook
				J(G, X, this);
			}
			catch (qrW e)
			{ // use our custom exception
				// The error is matched on message text, so the qHH.fz call runs only when the
				// message contains that exact phrase; every caught qrW is still rethrown.
				if (e.Message.Contains("Error validating access token"))
				{
					qHH.fz(cfh);
				}
				throw new qrW(e);
			}
			M();
		}

		private void ValidateTarget()
		{
			String target = "";
			if (!qrM.lx(f.jg("targetrequired")))
			{
				target = f.jg("targetrequired");
			}
			// The token check runs before the target check, so a missing token is reported even
			// when the target is also missing.
			if (qrM.lx(qHH.fb(cfh)))
			{
				throw qNs.k("OperationException", "The OAuth Access Token must be specified to perform this operation.");
			}
			if (target.Equals("true") && qrM.lx(N))
			{
				throw qNs.k("OperationException", "A target must be specified to perform this operation.");
			}
		}

		public void B()
		{
			// Set up the RequestHandler
			if( cfi.GetAttr("Table").ToLower().Equals("likes")) 
			{
				G = new qNj();
			}
			else
			{
				G = new qNi();
			}
		}

		public void dR(qAM row)
		{
			qWj item = ((qAc)row).k();
			C.Add(item);
		}

	}
}
