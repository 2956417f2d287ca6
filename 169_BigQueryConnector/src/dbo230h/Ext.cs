/*
 * Wraps one bound table reference with an optional generated name C. E passes C to aa.PJ, together
 * with the table's T() name when xB() holds.
 */
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Ext
	{
		public readonly SOi r;
		
		public string C;
		
		internal Ext(SOi table)
		{
			this.r = table;
		}
		
		public string E()
		{
			string alias = this.r.xB() ? this.r.T() : null;
			string result = aa.PJ(this.C, alias);
			return result;
		}
	}
}
