/*
 * Checks that Marketo can be reached by running one small lead query and reporting success.
 * Execute builds the request input from the context and prepares it with RequestSetup.b. It then
 * takes the SOAP path when the Schema input equals "SOAP" in any case, and the REST path for any
 * other value. Both paths ask only for lead id 0.
 */
using          System;
using          MarketoConnector;

namespace MarketoConnector
{
	internal class ConnectionTester : ActionBase
	{
		/// <summary>
		/// Returns the rsb:info block that lists the inputs and the single success output; REST is
		/// the advertised default schema.
		/// </summary>
		public string GetDescription()
		{
			StringAccumulator builder = new StringAccumulator();
			builder.fD("<rsb:info                      desc='Test the connection to Marketo.'>");
			builder.fD("<input name='Schema'           desc='The Schema to use.' default='REST' values='REST,SOAP' />");
			builder.fD("<input name='Token'            desc='The request token for OAuth.'/>");
			builder.fD("<input name='ClientId'         desc='The client Id.'/>");
			builder.fD("<input name='ClientSecret'     desc='The client secret.'/>");
			builder.fD("<input name='RESTEndpoint'     desc='The URL of the Marketo REST web service.' />");
			builder.fD("<input name='UserID'           desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
			builder.fD("<input name='EncryptionKey'    desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
			builder.fD("<input name='SOAPEndpoint'     desc='The URL of the Marketo SOAP web service.' />");
			builder.fD("<output name='success'         desc='Whether the test was successful or not.' />");
			builder.fD("</rsb:info>");
			string description = builder.ToString();
			return description;
		}

		public void Execute(ExecutionContext context)
		{
			JsonResponse input = context.DD();
			input.CZ(context.DB());
			RequestSetup.b(context, input);
			if (input.CG("Schema").ToUpper().Equals("SOAP"))
			{
				input.Jv("SoapOperation", "GetMultipleLeads");
				input.Jv("SOAPWhere", "Id<EQ>0");
				try
				{
					context.BL(new MarketoOpsConnector(), input);
					// The success value "true" is set only after the SOAP call returns without
					// throwing.
					context.BC("success", "true");
					context.DC();
				}
				catch (Exception ex)
				{
					// Any failure is rethrown as "Connection failed" carrying the inner message,
					// so both schemas report errors the same way.
					throw new ConnectorException("Connection failed", ex.Message);
				}
			}
			else
			{
				// The REST probe queries /leads.json filtered by id 0 and asks only for the id
				// field; each QueryParamValue entry follows its QueryParamName.
				input.Jv("Resource", "/leads.json");
				input.JD("QueryParamName", "filterType");
				input.JD("QueryParamValue", "id");
				input.JD("QueryParamName", "filterValues");
				input.JD("QueryParamValue", "0");
				input.JD("QueryParamName", "fields");
				input.JD("QueryParamValue", "id");
				try
				{
					context.BL(new MarketoOpsReceiveData(), input);
					context.BC("success", "true");
					context.DC();
				}
				catch (Exception ex)
				{
					throw new ConnectorException("Connection failed", ex.Message);
				}
			}
		}
	}
}
