/*
 * Sends a request body for an insert, update or delete and reads the status from the reply. Bw
 * builds the client through CreateClient, sends the request, and checks the raw reply text with
 * CheckError before it maps StatusPath under ResultPath for responseReader. Unlike ColumnsRequest
 * and ItemsRequest, it never calls SetEvents, so the base class's k callback is not handed to this
 * client.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;
using System.Threading;

namespace beldatia {
internal class ExecuteRequest
	: IntacctRequestBase
	, Ch
{
	public virtual void Bw(Fhj fh)
	{
		this.context = fh;
		this.streamRows = false;
		this.httpClient = new FNz();
		this.responseReader = new FNw(this.context);
		FgF fgF = new FgF();
		// CreateClient assigns a new FNz to httpClient, replacing the one created a few lines
		// above.
		this.CreateClient();
		if (Fmy.P())
		{
			Fmy.mR(this.context, null);
			this.httpClient.P("UsePlatformHTTPClient=true");
		}
		this.httpClient.X(this.context.jY("data"));
		this.httpClient.M(this.context.jY("url"));
		// The full reply is kept as text so CheckError can search it for errorno before any status
		// mapping is set up.
		string text = this.httpClient.I();
		this.CheckError(text, this.context);
		// The mapping is built only after CheckError has passed, so a reply that carries an error
		// never reaches responseReader.
		fgF.s(IntacctRequestBase.StatusPath, "status");
		this.responseReader.Q(fgF, IntacctRequestBase.ResultPath, false);
		this.responseReader.T();
	}

	public virtual string lw()
	{
		string info = this.GetInfo();
		return info;
	}

	protected internal virtual string GetInfo()
	{
		string info = "<rsb:info desc='Performs an INSERT, UPDATE, or DELETE operation on the Intacct data.'>" + IntacctRequestBase.ConnectionInputs + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data of the operation.'/><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
		return info;
	}
}
}
