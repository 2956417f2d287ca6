/*
 * Holds a display name, an address, a label and an integer rank. ToDisplayString formats the entry
 * for display. Equality uses only the address and rank, and GetHashCode combines the same two
 * fields.
 */
using System;

namespace QueryRewriting
{
	internal sealed class NamedAddress : KeyBase
	{
		public NamedAddress()
			: this("", "", "", 0)
		{
		}

		private string name = "";

		private string address = "";

		private string label = "";

		private int rank = 0;

		/// <summary>
		/// The argument order is display name, address, label, rank.
		/// </summary>
		public NamedAddress(string _addrSpec, string _mailbox, string _host, int _size)
		{
			this.name = _addrSpec;
			this.address = _mailbox;
			this.label = _host;
			this.rank = _size;
		}

		public string GetAddress()
		{
			string result = this.address;
			return result;
		}

		public string GetLabel()
		{
			string result = this.label;
			return result;
		}

		public int GetRank()
		{
			int result = this.rank;
			return result;
		}

		public void SetRank(int _s)
		{
			this.rank = _s;
		}

		/// <summary>
		/// An empty name returns the address alone. Otherwise, name N with address A gives "N"
		/// &lt;A&gt;.
		/// </summary>
		public string ToDisplayString()
		{
			bool flag = this.name.Length <= 0;
			string result;
			if (flag)
			{
				result = this.address;
			}
			else
			{
				result = "\"" + this.name + "\" <" + this.address + ">";
			}
			return result;
		}

		/// <summary>
		/// Name and label are ignored, so entries that differ only in those compare equal.
		/// </summary>
		public override bool Equals(object o)
		{
			bool flag = !(o is NamedAddress);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				NamedAddress other = (NamedAddress)o;
				result = (this.address.Equals(other.GetAddress()) && this.rank == other.GetRank());
			}
			return result;
		}

		/// <summary>
		/// Uses the fields Equals compares: address and rank.
		/// </summary>
		public override int GetHashCode()
		{
			int result = this.address.GetHashCode() ^ this.rank;
			return result;
		}

		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
	}
}
