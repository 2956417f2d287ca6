/*
 * Stores nine values that a constructor sets once. Only three of them can be read, and the getter
 * names don't match the fields: GetLabel returns user, GetTitle returns age and GetDescription
 * returns uuid.
 */
namespace DataProvider
{
	internal sealed class DirectoryRecord : BaseComponent
	{
		private string dn;
		private string value;
		private string addr;
		private string seq;
		private long limit;
		private string scope;
		private string user;
		private string age;
		private string uuid;

		public DirectoryRecord(
			string seq_a,
			string scope_a, 
			string dn_a, 
			string addr_a, 
			string value_a, 
			long limit_a, 
			string user_a,
			string age_a,
			string uuid_a)
		{
			seq		= seq_a;
			scope	= scope_a;
			dn		= dn_a;
			addr	= addr_a;
			value	= value_a;
			limit	= limit_a;
			user	= user_a;
			age		= age_a;
			uuid	= uuid_a;
		}
	
		/// <summary>
		/// Every string defaults to empty and the limit to 0, so the getters of a default instance
		/// never return null.
		/// </summary>
		public DirectoryRecord()
		{
			seq		= "";
			scope	= "";
			dn		= "";
			addr	= "";
			value	= "";
			limit	= 0;
			user	= "";
			age		= "";
			uuid	= "";
		}
			
		public string GetLabel()
			{
				return user;
			}

		public string GetTitle()
			{
				return age;
			}		

		public string GetDescription()
			{
				return uuid;
			}

		public override object Clone()
		{
			object t = this.MemberwiseClone();
			return t;
		}
	} 
}
