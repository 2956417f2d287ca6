/*
 * Implements NL by forwarding each call to Gb and KP to a private INS instance and returning
 * whatever that instance returns.
 */
using System.Web;
using System.Web.Mail;
using System.Web.Security;
using Microsoft.VisualBasic;
using System.Management;
using System.Windows.Forms;
using System.Security.Cryptography;

namespace cpo160t
{
	class IND : NL
	{
		public override IGu<string> Gb()
		{
			IGu<string> o = L.Gb ();
			return o;
		}

		public override string KP(string str, LP i)
		{
			string s = L.KP(str, i);
			return s;
		}

		private INS L = new INS();
	}
}
