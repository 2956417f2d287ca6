/*
 * Gives CodedMessageBase a sealed, internal concrete form whose only addition is a constructor.
 */
using Microsoft.VisualBasic;
using EvdeFen;
using EvdeFen.LDAP;
using System.Windows.Forms;
using System.Resources;
using System.Configuration.Install;
using System.Security.Principal;
using System.Data.Odbc;
using System.Management;

namespace RemotingInternals
{
	internal sealed class CodedMessage : CodedMessageBase
	{
		/// <summary>
		/// Both arguments reach the base constructor unchanged; nothing is checked here.
		/// </summary>
		public CodedMessage(int code, string message) : base(code, message)
		{
		}
	}
}
