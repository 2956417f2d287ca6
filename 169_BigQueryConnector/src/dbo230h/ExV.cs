/*
 * An immutable record of two strings and two flags, each set once by the constructor and exposed
 * as a public readonly field.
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
	internal sealed class Exv
	{
		public readonly string V;
		
		public readonly string p;
		
		public readonly bool elh;
		
		public readonly bool eli;
		
		public Exv(string first, string second, bool firstOption, bool secondOption)
		{
			this.V = first;
			this.p = second;
			this.elh = firstOption;
			this.eli = secondOption;
		}
	}
}
