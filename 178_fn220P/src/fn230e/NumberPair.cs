/*
 * Holds two public, mutable integer fields, N and Y, with no other behavior.
 */
using System.Data.Common;
using System.Data.Odbc;
using System.Security.Cryptography;
using System.Net.Cache;
using System.Web;
using System.Web.Caching;
using System.Windows.Forms;
using System.Management;
using System.Resources;
using System.Transactions;

namespace fn230e {
	/// <summary>
	/// As a class, its instances are shared by reference, so changing a field shows through every
	/// holder.
	/// </summary>
	internal sealed class NumberPair {
		#region Fields (2) 

		public int N;

		public int Y;

		#endregion Fields 
	}
}
