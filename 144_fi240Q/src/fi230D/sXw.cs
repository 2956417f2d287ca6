#pragma warning disable 1591

using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CDS = CSHelper.CSUtils;
using fi7C0D = System.Reflection.Assembly;
namespace fi230D
{
	/// <summary>Entry in the certificate roster of a certificate store.
	/// </summary>
	internal sealed class sXw
	{
		/// <summary>Subject name of the certificate.</summary>
		internal string L = "";
		/// <summary>Abbreviated issuer name.</summary>
		internal string Y = "";
		/// <summary>MD5 thumbprint of cert (computed once).</summary>
		internal string n = "";
		/// <summary>SHA1 thumbprint of cert (computed once).</summary>
		internal string A = "";
		/// <summary>SHA256 thumbprint of cert (computed once).</summary>
		internal string X = "";
		/// <summary>X.509v3 certificate.</summary>
		internal sHf m = null;
		/// <summary>Signing cert flag.</summary>
		internal bool k = false;

		/// <summary>Constructor.</summary>
		public sXw() { }

		// gets the certificate's MD5 thumbprint
		// Return type: String
		public string U()
		{
			// Each thumbprint is computed only when first requested and then cached. An empty
			// value means it has not been computed yet. An entry with no certificate always
			// returns an empty string.
			if (n.Length == 0 && m != null)
				n = FENNEVEL.HH("MD5", m.f());
			return n;
		}

		// gets the certificate's SHA1 thumbprint
		// Return type: String
		public string H()
		{
			if (A.Length == 0 && m != null)
				A = FENNEVEL.HH("SHA1", m.f());
			return A;
		}

		// gets the certificate's SHA256 thumbprint
		// Return type: String
		public string O()
		{
			if (X.Length == 0 && m != null)
				X = FENNEVEL.HH("SHA256", m.f());
			return X;
		}
	}
}
