/*
 * Declares a provider error exception whose only constructor hands an integer code and a message
 * unchanged to the lHg base.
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
	internal class ProviderErrorException : lHg
	{
		public ProviderErrorException(int code, string message) : base(code, message)
		{
		}
	}
}
