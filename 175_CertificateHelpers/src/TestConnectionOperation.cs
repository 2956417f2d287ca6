/*
 * Tests connectivity by requesting lead id 0 through the SOAP or the REST path, chosen by the
 * Schema input, and writes success="true" to the context when the request completes. Any failure
 * is rethrown as a MarketoException2 titled "Connection failed" with the underlying message.
 */
namespace CertificateHelpers
{
    using System;

    internal class TestConnectionOperation : ConnectorBase
    {
        public TestConnectionOperation()
        {
        }

        public string GetDescription()
        {
            TextBuilder builder = new TextBuilder();
            builder.mN("<rsb:info                      desc='Test the connection to Marketo.'>");
            builder.mN("<input name='Schema'           desc='The Schema to use.' default='REST' values='REST,SOAP' />");
            builder.mN("<input name='Token'            desc='The request token for OAuth.'/>");
            builder.mN("<input name='ClientId'         desc='The client Id.'/>");
            builder.mN("<input name='ClientSecret'     desc='The client secret.'/>");
            builder.mN("<input name='RESTEndpoint'     desc='The URL of the Marketo REST web service.' />");
            builder.mN("<input name='UserID'           desc='The User Id used to authenticate to the Marketo SOAP web service.' />");
            builder.mN("<input name='EncryptionKey'    desc='The encryption key used to authenticate to the Marketo SOAP web service.' />");
            builder.mN("<input name='SOAPEndpoint'     desc='The URL of the Marketo SOAP web service.' />");
            builder.mN("<output name='success'         desc='Whether the test was successful or not.' />");
            builder.mN("</rsb:info>");
            return builder.ToString();
        }

        public void TestConnection(RequestContext context)
        {
            AttributeBag input = context.pp();
            input.CopyFrom(context.pS());
            ConnectionHelper.CopyConnectionAttributes(context, input);
            // Only "SOAP", in any letter case, selects the SOAP path; every other Schema value,
            // including REST, falls through to the REST request below.
            if (input.GetAttr("Schema").ToUpper().Equals("SOAP"))
            {
                // Success depends only on the call returning without an exception, not on whether
                // a lead with Id 0 exists.
                input.SetAttr("SoapOperation", "GetMultipleLeads");
                input.SetAttr("SOAPWhere", "Id<EQ>0");
                try
                {
                    context.Si(new MarketoLeadsConnector(), input);
                    // Context.Sm and pm run only when Si returns normally; a failure skips them
                    // and goes to the catch.
                    context.Sm("success", "true");
                    context.pm();
                    return;
                }
                catch (Exception soapError)
                {
                    throw new MarketoException2("Connection failed", soapError.Message);
                }
            }
            // QueryParamName and QueryParamValue are appended in matching order, giving the pairs
            // filterType=id, filterValues=0 and fields=id for /leads.json.
            input.SetAttr("Resource", "/leads.json");
            input.AppendAttr("QueryParamName", "filterType");
            input.AppendAttr("QueryParamValue", "id");
            input.AppendAttr("QueryParamName", "filterValues");
            input.AppendAttr("QueryParamValue", "0");
            input.AppendAttr("QueryParamName", "fields");
            input.AppendAttr("QueryParamValue", "id");
            try
            {
                // As on the SOAP path, success is written only when the request returns normally;
                // any exception becomes "Connection failed".
                context.Si(new RestQueryOperation(), input);
                context.Sm("success", "true");
                context.pm();
            }
            catch (Exception restError)
            {
                throw new MarketoException2("Connection failed", restError.Message);
            }
        }
    }
}
