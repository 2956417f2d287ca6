/*
 * Specializes WCX by calling pXu(1) after the base constructor has set its defaults, so every
 * instance starts with that setting.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using System.Data.Odbc;
using dtC40;
using dsJ40;
using ddS40;
using ddK40;
using dtW40;
using dtu40;
using System.Security.AccessControl;
using System.Security.Principal;
using dtX40;
using dsq40;
using dde40;
using duA40;
using dtU40;
using dtM40;
using ddi40;
using ddL40;
using System.Security.Permissions;
using dnp40;
using dtj40;

namespace dds240O
{
	internal sealed class WCV : WCX
	{
		public WCV(object owner, object context) : base(owner, context)
		{
			this.pXu(1);
		}
	}
}
