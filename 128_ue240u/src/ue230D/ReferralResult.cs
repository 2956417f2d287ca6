/*
 * Holds nine values that describe a referral result: eight strings and a numeric scope. The class
 * has no getters, so its fields are reached only through construction and cloning.
 */
namespace ue230D
{
	/// <summary>
	/// Contains the fields of a ReferralResult returned from a server
	/// </summary>
	internal sealed class ReferralResult : yvH
	{
		private string dn;
		private string filter;
		private string input;
		private string baseDN;
		private string referral;
		private string status;
		private long scope;
		private string timestamp;
		private string item;
		
		public ReferralResult(string baseDN, long scope, string filter, string input, string dn, string status, string referral, string timestamp, string item)
		{
			this.dn = dn;
			this.filter = filter;
			this.input = input;
			this.baseDN = baseDN;
			this.referral = referral;
			this.status = status;
			this.scope = scope;
			this.timestamp = timestamp;
			this.item = item;
		}

		/// <summary>
		/// Sets every string field to empty and the scope to zero, so a default instance has no
		/// null fields.
		/// </summary>
		public ReferralResult()
		{
			this.dn = "";
			filter = "";
			input = "";
			baseDN = "";
			referral = "";
			status = "";
			scope = 0;
			timestamp = "";
			item = "";
		}
		
		/// <summary>
		/// MemberwiseClone copies each field, and strings are immutable, so the copy does not share
		/// mutable state.
		/// </summary>
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
	}
}
