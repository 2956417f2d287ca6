/*
 * Pushes an entry of two integers and a handler onto the state's array, or passes the handler to
 * wh once the counter reaches 100.
 */
using System.ComponentModel.Design;
using System.Data.Odbc;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;
using System.Transactions;
using System.Windows.Forms;

namespace reo220Q
{
	internal partial class SvR
	{
		private static void PushEntry(SvR.tF state, int first, int second, SvR.ob handler)
		{
			SvR.tD entry = new SvR.tD();
			// The counter rises before the check, so Q at 98 fills slot 99, while Q at 99 becomes
			// 100 and goes to wh.
			state.Q++;
			bool hasRoom = state.Q < 100;
			if (hasRoom)
			{
				state.U[state.Q] = entry;
				entry.G = first;
				entry.K = second;
				entry.q = handler;
			}
			else
			{
				SvR.wh(state, handler);
			}
		}

	}
}
