/*
 * Carries nine fields of one result entry, filled once by a constructor and copied by Clone
 * through a shallow MemberwiseClone.
 */
namespace DataProvider{
	internal sealed class SearchResultRecord : BaseComponent
	{
		private string from;
		private string dn;
		private string snum;
		private string addr;
		private string head;
		private string subj;
		private long ttl;
		private string account;
		private string msgid;

		/// <summary>
		/// The first parameter is the address, and the argument order differs from the field order,
		/// so calls must follow this signature.
		/// </summary>
		public SearchResultRecord(string address_a, 
			long ttl_a, 
			string dn_a, 
			string snum_a,
			string from_a, 
			string subj_a, 
			string head_a, 
			string account_a,
			string msgid_a) 
		{	
			from		= from_a;
			head		= head_a;
			dn			= dn_a;
			snum		= snum_a;
			addr		= address_a;
			subj		= subj_a;
			ttl			= ttl_a;
			account		= account_a;
			msgid		= msgid_a;
		}

		/// <summary>
		/// Every string starts empty and ttl starts at 0.
		/// </summary>
		public SearchResultRecord()
		{
			from	= "";
			head	= "";
			dn		= "";
			snum	= "";
			addr	= "";
			subj	= "";
			ttl		= 0;
			account	= "";
			msgid	= "";
		}

		public override object Clone()
		{
			object t = MemberwiseClone();
			return t;
		}
	}
}
