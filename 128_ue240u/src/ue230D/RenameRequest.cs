using System;


namespace ue230D
{
	/// <summary>
	/// Contains the fields to send a rename request to the server
	/// </summary>
	internal sealed class RenameRequest : yvH
	{
		private string friendlyName = "";
		private string dn = "";
		private string newRdn = "";
		private int deleteOldRdn = 0;
	
		public RenameRequest() : this("", "", "", 0)
		{
		}
	
		public RenameRequest(string friendlyName, string dn, string newRdn, int doDeleteOldRdn)
		{
			this.friendlyName = friendlyName;
			this.dn = dn;
			this.newRdn = newRdn;
			this.deleteOldRdn = doDeleteOldRdn;
		}

		public string GetDn()
		{
			return dn;
		}
		
		public string GetNewRdn()
		{
			return newRdn;
		}
		
		public int GetDeleteOldRdn()
		{
			return deleteOldRdn;
		}
		
		public void SetDeleteOldRdn(int flag)
		{
			deleteOldRdn = flag;
		}
		
		/// <returns> 
		/// the quoted friendly name followed by the DN, or the DN alone.
		/// </returns>
		public string GetDisplayName()
		{
			string name;
			if (friendlyName.Length > 0)
			{
				// For example, friendly name "Admin" with DN "cn=a" gives "\"Admin\" <cn=a>".
				name = '\"' + friendlyName + "\" <" + dn + '>';
			}
			else
			{
				name = dn;
			}
			return name;
		}
	
		/// <summary>
		/// Compares the DN and the delete-old-RDN flag of two requests
		/// </summary>
		public override bool Equals(object other)
		{
			RenameRequest dnObj;
			bool flag;
			if (other is RenameRequest)
			{
				dnObj = (RenameRequest) other;
				// Equality ignores the friendly name and the new RDN, so two requests with
				// different targets can be equal.
				flag = (dn.Equals(dnObj.GetDn()) && (deleteOldRdn == dnObj.GetDeleteOldRdn()));
			}
			else
			{
				flag = false;
			}
			return (flag);
		}
	
		public override int GetHashCode()
		{
			// This hash follows the custom equality: DN and delete-old-RDN flag.
			return dn.GetHashCode() ^ deleteOldRdn;
		}
		
		public override object Clone()
		{
			object newobj = this.MemberwiseClone();
			return newobj;
		}
	}
}
