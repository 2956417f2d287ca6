/*
 * Holds an address with an optional display name, a dn string and an integer gtw. ToDisplayString
 * formats it, and equality and hashing look only at the address and gtw.
 */
namespace DataProvider{
	using System;

	internal sealed class RecipientAddress : BaseComponent
	{
		public RecipientAddress() : this("", "",  "",  0) {}
		private string name = "";
		private string addr = "";
		private string dn = "";
		private int gtw = 0;
		public RecipientAddress(string name_a, string addr_a, string dn_a, int gtw_a)
		{
			name = name_a;
			addr = addr_a;
			dn = dn_a;
			gtw = gtw_a;
		}

		public string GetAddress()
		{
			return (addr);
		}

		public string GetComment()
		{
			return (dn);
		}

		public int IsEnabled()
		{
			return gtw;
		}

		/// <summary>
		/// Writes the same gtw field that IsEnabled returns and Equals compares, so changing it on
		/// an item held in a hash-based collection changes its equality and hash.
		/// </summary>
		public void SetPriority(int val_a)
		{
			gtw = val_a;
		}

		public string ToDisplayString()
		{
			string addrVal;
			
			// For a name N and an address A this gives "N" <A>; an empty name gives A alone.
			if(name.Length > 0)
			{
				addrVal = "\"" + 
							name + 
							"\" <" + 
							addr + 
							">";
			} else
			{
				addrVal = addr;
			}
			return (addrVal);
		}

		public override bool Equals(object obj_a)
		{
            // The as-check returns false for null and for any other type before the cast.
            if (obj_a as RecipientAddress == null)
                return false;

			RecipientAddress val = (RecipientAddress)obj_a;
			return (this.addr.Equals(val.GetAddress()) && this.gtw == val.IsEnabled());
		}
		
		public override int GetHashCode()
		{
			// The hash comes from the fields that Equals compares: address and gtw.
			return addr.GetHashCode() ^ gtw;
		}


		public override object Clone()
		{
			object t = this.MemberwiseClone();
			return t;
		}						
	}
}
