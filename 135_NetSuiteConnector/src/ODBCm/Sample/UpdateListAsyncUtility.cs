/*
 * Sends NetSuite's asyncUpdateList SOAP operation for the record items in the request and streams
 * the reply. The envelope header gets the search preferences. The body wraps each "record" item as
 * given, and StreamParser posts the request and reads rows from the asyncStatusResult element.
 * Error text is taken from the status detail.
 */
using System;
using System.Text;

namespace ODBCm.Sample
{
    internal class UpdateListAsyncUtility : ODBCmUtilities, IRequestHandler
    {
        public string GetSampleBody()
        {
            string body = "";
			return body;
        }

        public void BuildRequest(Request request)
        {
            this.CurrentRequest = request;
            this.UseUrlInput("webservicesurl");

            OutputXmlRecord("record", 0);

            InitSoapEnvelope();

            soap.SetUrl(this.GenerateRequestURL());
            soap.SetMethod("asyncUpdateList");

            // The message namespace is built from the nsversion input, and the body element below
            // repeats the same namespace.
            soap.SetMethodNamespace(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", request.GetInput("nsversion")));
            string envelope = soap.GetHeader();

						envelope += AddSOAPSearchPreferences(request);
						soap.SetHeader(envelope);
						// The account check comes after the header is built but before the body,
						// so a missing accountid stops the request before anything is sent.
						if (Utils.IsNullOrEmpty(request.GetInput("accountid"))) {
							throw Errors.Create("UpdateListAsync", "An account must be specified in order to login to NetSuite.");
						}
						StringBuilder sb = new StringBuilder();
            sb.Append("    <asyncUpdateList xmlns=\"urn:messages_" + request.GetInput("nsversion") + ".platform.webservices.netsuite.com\">\r\n");
            for (int i=0; i < request.GetItemCount("record"); i++) {
            	// Each record item is appended as-is, so it must already be XML fragment text.
            	sb.Append(request.GetItem("record", i));
            }
            sb.Append("    </asyncUpdateList>\r\n");

            soap.SetBody(sb.ToString());
            // The URL is set again here. GetServiceURL's value is the one in effect when
            // GetRequest builds the request.
            soap.SetUrl(this.GetServiceURL());
            string soapReq = soap.GetRequest();

			StreamParser parser = new StreamParser(request);
			bool pushErrors = false;
			// The parser's push-errors setting is changed only when the input is present.
			// Otherwise the parser keeps its own default.
			if (!Utils.IsNullOrEmpty(request.GetInput("pusherrors"))) {
				pushErrors = Utils.ToBoolean(request.GetInput("pusherrors"), false);
				parser.SetPushErrors(pushErrors);
			}

            TypedList<string> dataPathDefs = new TypedList<string>();
			dataPathDefs.Add("/envelope/body/asyncupdatelistresponse/asyncstatusresult");

            TypedList<string> errorMessagePathDefs = new TypedList<string>();
            errorMessagePathDefs.Add("/envelope/body/asyncupdatelistresponse/status/statusdetail");

            TypedList<string> dataColumnDefs = new TypedList<string>();
			dataColumnDefs.Add("/envelope/body/asyncupdatelistresponse/asyncstatusresult");

			parser.AddColumnPathDefs(dataColumnDefs);
			parser.AddErrorMessagePathDefs(errorMessagePathDefs);

			parser.AddResponseData(soapReq, dataPathDefs);
        }
    }
}
