/*
 * Builds the column-listing request body for the table held in B under tablename, stores it in B
 * as data, and runs a new ColumnsRequest with B through m.lm. That request then fills
 * IntacctRequestBase.LastColumns.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class ListColumnsOperation
	: FBx
	, Ch
{
	private string tableName;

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
		FuB query = languageService.jE("_query");
		this.tableName = this.B.Ot("tablename");
		string data = this.X("LIST_COLUMNS", this.tableName);
		this.B.BE("data", data);
		this.m.lm((wj)new ColumnsRequest(), this.B);
	}
}
}
