/*
 * Either sends one UPDATE request body through ExecuteRequest or, when C() returns true, passes
 * cex to L instead. The choice is stored in the static isBulk, which is shared by all instances
 * and overwritten on every call.
 */
using System.Windows.Forms;
using System.Security.Principal;
using System.ServiceProcess;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.XPath;

namespace beldatia {
internal class UpdateOperation
	: FBx
	, Ch
{
	public virtual string lw()
	{
		string info = "";
		return info;
	}

	public virtual void Bw(Fhj fh)
	{
		base.m = fh;
		this.X(base.m);
		UpdateOperation.isBulk = this.C();
		if (!UpdateOperation.isBulk)
		{
			string data = this.X("UPDATE", (string)null);
			this.B.BE("data", data);
			base.m.lm((wj)new ExecuteRequest(), this.B);
		}
		else
		{
			this.L(this.cex);
		}
	}

	private static bool isBulk = false;
}
}
