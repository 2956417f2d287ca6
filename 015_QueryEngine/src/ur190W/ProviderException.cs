/*
 * Declares a provider exception with three constructors, each forwarding to lHg: no arguments, a
 * code with a message, or a message alone.
 */
using System.Xml.Serialization;
using System.Web;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
namespace ur190W
{
	internal class ProviderException : lHg
	{
		/// <summary>
		/// Passes a code of zero to the base.
		/// </summary>
		public ProviderException() : base(0)
		{
		}

		public ProviderException(int code, string message) : base(code, message)
		{
		}

		public ProviderException(string message) : base(message)
		{
		}
	}
}
