/*
 * Tests the connection by sending the same LIST_TABLES request as ListTablesOperation, but through
 * m.Ej, with this object as the xs. Its BZ callback ignores every result, so only whether the call
 * completes or throws shows the outcome.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class TestConnectionOperation
	: FBx
	, Ch
	, xs
{
	public virtual string lw()
	{
		string info = "";
		return info;
	}

	public virtual void Bw(Fhj fh)
	{
		this.m = fh;
		this.X(this.m);
		string data = this.A("LIST_TABLES");
		this.B.BE("data", data);
		this.m.Ej((wj)new FNd(), this.B, (xs)this);
	}

	public virtual void BZ(FuB result)
	{
	}
}
}
