/*
 * Handles one page of a select per Bw call. It takes the count of rows already passed from the
 * rows@next value, or 0 when that value is absent. It stops if that count has already reached
 * LIMIT; otherwise it builds the page request and hands it to ItemsRequest, together with the
 * table, count, limit and IntacctColumns list.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class SelectOperation
	: FBx
	, Ch
{
	private FuB connection;
	/// <summary>
	/// Static, so the count is shared by all SelectOperation instances; each Bw call overwrites it
	/// before using it.
	/// </summary>
	private static int pushedRows = 0;

	public virtual string lw()
	{
		string info = "";
		return info;
	}

	public virtual void Bw(Fhj fh)
	{
		this.m = fh;
		this.X(this.m);
		Fed languageService = (Fed)fh.jg("language.service");
		this.connection = languageService.jE("_connection");
		FuB query = languageService.jE("_query");
		string table = query.Ot("table");
		string nextPage = "";
		string columns = query.Ot("IntacctColumns");
		// Fmy.F is given -1 as its second argument. A limit of 0 or less passes the check below,
		// but ItemsRequest.mB lets rows through only for a negative limit.
		int limit = Fmy.F(query.Ot("LIMIT"), -1);
		if (!Fmy.PQ(this.m.jY("rows@next")))
		{
			nextPage = this.m.jY("rows@next");
			SelectOperation.pushedRows = Fmy.PC(nextPage);
		}
		else
		{
			SelectOperation.pushedRows = 0;
		}
		// For example, if the limit is 10 and Fmy.PC yields 10 from rows@next, no request is sent
		// and Bw returns without output.
		if (limit <= 0 || SelectOperation.pushedRows < limit)
		{
			string data = this.G("SELECT", table, nextPage, limit);
			this.B.BE("data", data);
			this.B.BE("tablename", table);
			this.B.BE("pushedrows", string.Concat((object)SelectOperation.pushedRows));
			this.B.BE("limit", string.Concat((object)limit));
			this.B.BE("columns", columns);
			this.cex.Clear();
			this.m.lm((wj)new ItemsRequest(), this.B);
		}
	}
}
}
