/*
 * Subclass of WCj whose constructor and pOr override both call F(0) after the base work, so F(0)
 * is applied again each time base pOr runs.
 */
using System.Runtime.CompilerServices;
using dtC40;
using dsJ40;
using ddS40;
using ddK40;
using dtW40;
using dtu40;
using dtX40;
using dsq40;
using dde40;
using duA40;
using dtU40;
using System.Resources;
using dtM40;
using ddi40;
using ddL40;
using dtj40;
using System.Data.Odbc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Permissions;
using dnp40;

namespace dds240O
{
	internal sealed class WCH : WCj
	{
		public WCH(object owner, object context) : base(owner, context)
		{
			this.F(0);
		}

		public override void pOr()
		{
			base.pOr();
			this.F(0);
		}
	}
}
