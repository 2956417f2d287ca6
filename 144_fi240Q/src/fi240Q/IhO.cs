/*
 * Represents an e-mail entry with an optional full name, a search string and an integer index.
 * Equality and hashing use only email and index.
 */
using System;

namespace fi240Q{

  /// <summary>
  /// Summary description for IhO.
  /// </summary>
  internal sealed class IhO : Cje
	{
		public IhO() : this("","","",0)
		{}

		string fullName = "";
		string email = "";
		string search = "";
    int index = 0;

		public IhO(string fullName, string email, string search, int index) 
		{
			this.fullName = fullName;
			this.email = email;
			this.search = search;
      this.index = index;
		}

		public string getEmail()
		{
			return email;
		}

		public string getSearch()
		{
			return search;
		}

    public int getIndex()
    {
      return index;
    }

    public void setIndex(int newIndex)
    {
      index = newIndex;
    }

		public string getEmailWithFN()
		{
			string str;

			if(fullName.Length > 0)
			{
				// For fullName "A B" and email "a@x" this gives "A B" in double quotes followed by
				// <a@x>. With an empty fullName only the bare address is returned.
				str = "\"" + fullName + "\" <" + email + ">";
			}else
			{
				str = email;
			}
			return str;
		}

		public override bool Equals(object o)
		{
			bool f;

			if( o is IhO )
			{
				IhO obj = (IhO)o;
				
				// Two entries with the same email but different index are not equal, and fullName
				// and search are ignored.
				f = email.Equals(obj.getEmail()) && ( index == obj.getIndex() );
			}else
			{
				f = false;
			}

			return f;
		}

    public override int GetHashCode()
    {
      // Uses the fields Equals compares: email and index.
      return email.GetHashCode() ^ index;
    }

		public override object Clone() { return this.MemberwiseClone(); }
	}
}
