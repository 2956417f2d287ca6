/*
 * Fetches the field list of one table and stores it, as one row per field, in the static
 * IntacctRequestBase.LastColumns. Bw uses the base class for its client, reader and callbacks:
 * CreateClient builds httpClient, and SetEvents hands this object to the client. Because
 * streamRows is false, the base class's k passes incoming chunks to responseReader. The raw reply
 * goes through CheckError before BuildColumns runs, so a server error throws FhB rather than
 * producing a column list.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ComponentModel;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;
using System.Threading;

namespace beldatia {
internal class ColumnsRequest
	: IntacctRequestBase
	, Ch
{
	public virtual void Bw(Fhj fh)
	{
		this.context = fh;
		// False makes the base class's k hand buffered data to responseReader instead of
		// rowReader, which this class never creates.
		this.streamRows = false;
		this.responseReader = new FNw(this.context);
		this.CreateClient();
		this.SetEvents(this);
		if (Fmy.P())
		{
			Fmy.mR(this.context, null);
			this.httpClient.P("UsePlatformHTTPClient=true");
		}
		// The converted name, not the raw one, is what BuildColumns uses for the KeyColumns and
		// IgnoredColumns lookups and writes as each row's tablename.
		string text = this.ToColumnName(fh.jY("TableName"));
		// Cleared before sending, so if the request, CheckError or BuildColumns throws, no earlier
		// table's columns are left behind.
		IntacctRequestBase.LastColumns = null;
		this.responseReader.e('.');
		FgF fgF = new FgF();
		// These pairings name the values BuildColumns later reads back from each field row, such
		// as ColumnName, DataType and isReadOnly.
		fgF.s(IntacctRequestBase.FieldPath + "/Name", "ColumnName");
		fgF.s(IntacctRequestBase.FieldPath + "/externalDataName", "DataType");
		fgF.s(IntacctRequestBase.FieldPath + "/isReadOnly", "isReadOnly");
		fgF.s(IntacctRequestBase.FieldPath + "/Description", "Description");
		this.responseReader.Q(fgF, IntacctRequestBase.FieldPath, false);
		this.httpClient.X(this.context.jY("data"));
		this.httpClient.M(this.context.jY("url"));
		// CheckError throws FhB when the reply text contains an errorno element, unless it
		// contains the exact readMore failed element.
		this.CheckError(this.httpClient.I(), this.context);
		// BuildColumns throws when the reader produced no field rows, so LastColumns stays null in
		// that case.
		IntacctRequestBase.LastColumns = this.BuildColumns(this.context, text, this.responseReader.J());
	}

	public virtual string lw()
	{
		string info = this.GetInfo();
		return info;
	}

	/// <summary>
	/// The markup joins the shared ConnectionInputs with this request's own inputs and a wildcard
	/// output.
	/// </summary>
	protected internal virtual string GetInfo()
	{
		string info = "<rsb:info desc='Gets fields from the specified entity on the Intacct server.'>" + IntacctRequestBase.ConnectionInputs + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The XML request to inspect the Intacct entity.'/><input name=TableName             desc='The table (entity) to get the columns (fields) for.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
		return info;
	}
}
}
