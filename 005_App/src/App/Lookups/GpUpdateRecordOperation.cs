/*
 * Builds a Dynamics GP "Update" request from an XML record supplied by the caller, on top of
 * GpOperationBase. GetDescriptionXml describes the inputs and outputs. PrepareRecord reads and
 * checks the record before the base steps t and w run. BuildRequestBody formats the stored record
 * into the request template and assigns the result to W. WriteOutputs reports success and the text
 * held in j.
 */
using App.Lookups;

namespace App.Lookups
{
	internal class GpUpdateRecordOperation : GpOperationBase, IOperation
	{
		/// <summary>
		/// {0} appears in both the opening and the closing tag names, so both tags read Update
		/// followed by the same value. {1}, {2} and {3} are placed one after another as the
		/// element's content.
		/// </summary>
		private static string RequestTemplate = "<Update{0} xmlns=\"http://schemas.microsoft.com/dynamics/gp/2010/01\">{1}{2}{3}</Update{0}>";
        /// <summary>
        /// Starts empty and is set only by PrepareRecord. BuildRequestBody formats whatever it
        /// holds at the moment it runs.
        /// </summary>
        private string record = "";
		public GpUpdateRecordOperation() : base()
		{
		}

		public string GetDescriptionXml()
		{
			TextBuilder buffer = new TextBuilder();
			buffer.sK("<rsb:info desc='Update a record in Dynamics GP.'>");
			buffer.sK(GpOperationBase.X);
			buffer.sK(GpOperationBase.E);
			buffer.sK(GpOperationBase.s);
			buffer.sK(GpOperationBase.cbg);
			buffer.sK(GpOperationBase.Q);
			// record is the only input marked required here, and PrepareRecord enforces this by
			// throwing on an empty value.
			buffer.sK("<input name='record' desc='A xml document to update record into Dynamics GP, related to gpObject.' required='true'/>");
			buffer.sK("<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' />");
            buffer.sK("<input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server’s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server’s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/>");
            buffer.sK("<input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/>");
			buffer.sK("<output name='success'  desc='Whether or not the record was updated.' />");
			buffer.sK("</rsb:info>");
			string responseMessage = buffer.ToString();
			return responseMessage;
		}

		/// <summary>
		/// Reads the "record" input through request.gB and rejects it when CodecHelper.pe reports
		/// it empty. An empty record throws before t or w is called, so the base steps only run
		/// with a record that passed the check.
		/// </summary>
		public void PrepareRecord(IExecutionContext request)
		{
            this.record = request.gB("record");
			bool isEmpty = CodecHelper.pe(this.record);
if(isEmpty)
{
    throw new GpException("Criteria is null or empty.");
}
            t(request);
			this.w();
		}

		protected internal override void BuildRequestBody()
		{
			GpUpdateRecordOperation operation = this;
            string template = RequestTemplate;
            object[] e = new object[4];
            // this.k fills both tag-name slots. record, Y() and H follow in that order as the
            // element content.
            e[0] = this.k;
e[1] = record;
e[2] = Y();
e[3] = H;
operation.W=string.Format(template, e);
		}

		protected internal override void WriteOutputs()
		{
// success is written as true without any test. This method does not inspect j before writing it as
// the response.
ResultWriter.yv("success", "true");
			ResultWriter.yv("response", j);
			ResultWriter.Lj();
		}
	}
}
