/*
 * Pushes two integers and a value as one new entry onto a bounded array stack.
 */
using System.Windows.Forms;
using System.Timers;
using System.Net.Sockets;
using System.Drawing.Imaging;
using System.Resources;
using System.Security.Policy;
using cr160L;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
namespace cr160L
{
	internal partial class eNY
	{
		private static void jv(St stack, int first, int second, hr value)
		{
			SJ entry = new SJ();
			stack.A++;
			// A is raised before the check, so only slots below 100 get filled; on overflow A
			// stays incremented.
			bool hasRoom = stack.A < 100;
			if (!hasRoom)
			{
				eNY.Fj(stack, value);
				return;
			} 
			stack.s[stack.A] = entry;
			entry.O = first;
			entry.N = second;
			entry.buv = value;
		}
	}
}
