/*
 * Adds one private string array field to a sealed partial class derived from
 * RESTODBCmConnectionBase.
 */
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Schema;
using System.Media;
using System.CodeDom;
using System.Management;
using EvdeFen.ODBCm.REST;
using System.Web;
using System.Net.Security;
using MelmeTro;

namespace dwo240f {
	internal sealed partial class RESTODBCmConnectionCore : RESTODBCmConnectionBase {
		/// <summary>
		/// Starts as null because it has no initializer, and every part of this partial class
		/// shares it.
		/// </summary>
		private string[] items;
	}
}
