/*
 * Fetches one page of rows from a table and passes them on one by one, counting them so that a row
 * limit and a next-page value can be applied. Bw sets streamRows so the base class's k feeds
 * rowReader, and passes this object to rowReader as its su. Through that su role, mB handles each
 * row. Bw then maps the requested columns, sends the request, and sets hasMore when the page holds
 * exactly 100 rows. mB passes rows on until the limit is reached, tagging each one with rows@next
 * when hasMore is set.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;
using System.Threading;

namespace beldatia {
internal class ItemsRequest
	: IntacctRequestBase
	, Ch
	, su
{
	private static string ReadByQueryFunction = "ReadByQuery";

	private static string ReadMoreFunction = "ReadMore";

	/// <summary>
	/// Starts from the PushedRows input, so the count carries on from earlier pages instead of
	/// restarting at zero.
	/// </summary>
	private int pushedRows;

	/// <summary>
	/// mB treats a negative limit as no limit, and a limit of 0 lets no rows through.
	/// </summary>
	private int limit;

	/// <summary>
	/// Only when this is true does mB add rows@next to a row.
	/// </summary>
	private bool hasMore;

	public virtual void Bw(Fhj fh)
	{
		this.context = fh;
		this.streamRows = true;
		this.rowReader = new FNl(this.context);
		FgF fgF = new FgF();
		this.CreateClient();
		this.SetEvents(this);
		if (Fmy.P())
		{
			Fmy.mR(this.context, null);
			this.httpClient.P("UsePlatformHTTPClient=true");
		}
		string text = this.context.jY("TableName");
		try
		{
			this.rowReader.Q(true);
			this.pushedRows = Fmy.PC(this.context.jY("PushedRows"));
			this.limit = Fmy.PC(this.context.jY("Limit"));
			this.AddColumnMappings(fgF, IntacctRequestBase.RootPath);
			this.rowReader.C((su)this);
			this.rowReader.C(fgF, IntacctRequestBase.RootPath, false);
			this.httpClient.X(this.context.jY("data"));
			this.httpClient.M(this.context.jY("url"));
			// A page of exactly 100 rows is taken to mean more may follow; any other count ends
			// paging.
			this.hasMore = (this.rowReader.W().K() == 100);
			this.rowReader.Q();
		}
		catch (Exception ex)
		{
			// This message is the case where the reply could not be read as rows; the raw reply is
			// then checked with CheckError, which throws FhB for a server error. Any other
			// exception is wrapped in FlO.
			if (ex.Message.Equals("Invalid JSON markup."))
			{
				new IntacctRequestBase().CheckError(this.httpClient.I(), this.context);
			}
			else
			{
				throw new FlO(ex);
			}
			// Reached only when CheckError found no error, so no next page is offered.
			this.hasMore = false;
		}
	}

	/// <summary>
	/// Each entry from Fmy.X over the columns value, split on ',', is mapped to prefix plus
	/// "[name]" with "/" turned into "."; for prefix "/" and entry "A/B" the path is "/[A.B]". The
	/// mapped name is ToColumnName of the original entry.
	/// </summary>
	private void AddColumnMappings(FgF fgF, string prefix)
	{
		string[] array = Fmy.X(this.context.jY("columns"), true, ',');
		foreach (string text in array)
		{
			fgF.Add((object)(prefix + "[" + text.Replace("/", ".") + "]"), (object)this.ToColumnName(text));
		}
	}

	/// <summary>
	/// Example with limit 5 and PushedRows 3: two rows pass, with rows@next 4 and 5 when hasMore is
	/// set. Any later row reaches neither BE nor fh.jl.
	/// </summary>
	public virtual void mB(Fhj fh)
	{
		if (this.limit < 0 || this.pushedRows < this.limit)
		{
			// checked makes an overflow throw OverflowException instead of wrapping.
			this.pushedRows = checked(this.pushedRows + 1);
			if (this.hasMore)
			{
				fh.jp().BE("rows@next", this.pushedRows.ToString());
			}
			fh.jl();
		}
	}

	public virtual string lw()
	{
		string info = this.GetInfo();
		return info;
	}

	protected internal virtual string GetInfo()
	{
		string info = "<rsb:info desc='Gets items from the specified entity on the Intacct server.'>" + IntacctRequestBase.ConnectionInputs + "<input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=URL                   desc='The URL of the Intacct server.'/><input name=Data                  desc='The POST data required to get the items from the entity.'/><input name=Limit                 desc='The maximum number of items to return from the entity.'/><input name=PushedRows            desc='The total number of items retrieved from the entity so far.'/><input name=TableName             desc='The table (entity) to get the items for.' /><input name=Columns               desc='The columns being selected.' /><output name=rows@next            desc='The next page token of current result page.' /><output name=*                    desc='Entities may be returned with many values.'/></rsb:info>";
		return info;
	}
}
}
