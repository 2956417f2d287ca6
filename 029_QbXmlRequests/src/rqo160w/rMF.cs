/*
 * Adds an invoice by building a request on a dqa agent object. `at` creates a new agent for each
 * call, passes it through `Ny` and then `RunCommand`, and rethrows any failure wrapped in `dpU`.
 * `RunCommand` requires a customer name or id. It then sets the billing and shipping addresses, an
 * optional template and further details on the agent. What happens next depends on the
 * `writetofile` input. `Wp` assembles the help text that describes the accepted inputs.
 */
using System;
using System.Globalization;
using System.Web;

namespace rqo160w
{
	internal class rMF : rMW, drg
	{

		/// --------------------------------
		/// Description: This connector command adds an Invoice record to QuickBooks.
		/// --------------------------------
		public void at(rEY cRdx)
		{
			dqa cLFx;

			// A fresh agent is made on every call, so no request state carries over between
			// invocations.
			cLFx = new dqa();

			try
			{
				this.Ny(cRdx, cLFx);

				this.RunCommand(cRdx, cLFx);
			}
			catch (System.Exception cEx)
			{
				// Every exception from setup or the run is rethrown inside `dpU`, so callers only
				// need to catch one type.
				throw new dpU(cEx);
			}
		}

		/// --------------------------------
		/// Description: This function returns the help text for the remote command
		/// --------------------------------
		public string Wp()
		{
			roC cHelpText = new roC();

			cHelpText.OQ("<rsb:info               desc='Adds an Invoice in QuickBooks.'>");
			cHelpText.OQ(rUt.f);
			cHelpText.OQ(rUt.N);
			
			cHelpText.OQ("<input name=customername  desc='Customer name this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
			cHelpText.OQ("<input name=customerid  desc='Customer id this invoice is to be recorded under. Customer must exist in QuickBooks (in Customer list). Either customer or customerid must be specified.'/>");
			cHelpText.OQ("<input name=referencenumber   desc='Reference number.'/>");
			
			cHelpText.OQ("<input name='outputitem'         desc='The type of item to output. Unless otherwise specified, each output item will be a transaction.' default='transaction' values='transaction,lineitem,linkedtxn'/>");
			cHelpText.OQ("<input name='rcculture'          desc='The remote connector culture to use for converting strings to doubles. This may not match the current machine (which will change how values come back from QB).' />");
			cHelpText.OQ(B());
			
			cHelpText.OQ(rUt.p);
			cHelpText.OQ(rMW.q);
			
			cHelpText.OQ("</rsb:info>");

			string HelpText = cHelpText.ToString();
			return HelpText;
		}

		/// --------------------------------
		/// Description: This function runs the remote command
		/// --------------------------------
		private void RunCommand(rEY cRdx, dqa qbXMLAgentManager)
		{
			dqK RequestParameters = new dqK();
			
			OK(cRdx, RequestParameters);

			String customerName = cRdx.Ni("customername");
			String customerId = cRdx.Ni("customerid");
			

			System.Globalization.CultureInfo MyCulture;
			
			// This check runs before anything is placed on the agent. If `V` rejects both the name
			// and the id, error "500" is thrown and no request is built.
			if (!(V(customerName) || V(customerId)))
			{
				throw nqq.C("500", "Customer name or id is missing.", new object[0]);
			}
			

			// When both inputs pass `V`, the name wins and the id is ignored.
			if (V(customerName))
			{
				RequestParameters.MJ(customerName);
				qbXMLAgentManager.X(customerName);
			}
			else
			{
				RequestParameters.MK(customerId);
				qbXMLAgentManager.q(customerId);
			}
			
			// Each address is read by `D` under its prefix, "billing" or "shipping", together with
			// a value taken from RequestParameters.
			qbXMLAgentManager.h(D(cRdx, "billing", RequestParameters.e()));
			qbXMLAgentManager.iT(D(cRdx, "shipping", RequestParameters.cV()));
			
			if (!dLp.ST(cRdx.Ni("template")))
			{
				qbXMLAgentManager.ib(cRdx.Ni("template"));
			}
			
			this.m(cRdx, qbXMLAgentManager); 
			 
			this.w(cRdx, qbXMLAgentManager);
			
			F(cRdx, qbXMLAgentManager);
			
			// The culture defaults to the current machine's culture. A non-empty `rcculture` input
			// replaces it through `rUt.C`.
			MyCulture=System.Globalization.CultureInfo.CurrentCulture;
			
			if (!dLp.ST(cRdx.Ni("rcculture")))
			{
			  MyCulture = rUt.C(cRdx.Ni("rcculture"));
			}
			
			
			// The culture is only used in this branch, where `writetofile` is empty. The other
			// branch sets "FullRequest=True" and hands the built request string to `iL` instead.
			if(dLp.ST(cRdx.Ni("writetofile")))
			{
				qbXMLAgentManager.bM();
				
				this.D(cRdx, qbXMLAgentManager);
				
				o(cRdx, qbXMLAgentManager, MyCulture);
			}
			else 
			{
				qbXMLAgentManager.iZ("FullRequest=True"); 
				
				string qbXMLRequest = qbXMLAgentManager.bv();
				
				iL(cRdx, qbXMLRequest);
			}
		}

		/// --------------------------------
		/// Description: Report the minimum version of QB supported by this command
		/// --------------------------------
		protected internal override int Qp()
		{
			// Returning 0 imposes no minimum QuickBooks version.
			int xIgnoreQB = 0;
			return xIgnoreQB;
		}
	}
}
