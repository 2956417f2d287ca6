/*
 * Holds one lock record as seven values that only the constructors set, returns each through its
 * own getter, and gives a shallow copy through Clone.
 */
namespace QueryRewriting
{
	internal sealed class LockEntry : Asn1Base
	{
		private string msIcon;
		private long mlIconSize;
		private string msTitle;
		private string msHrefs;
		private string msDispstr;
		private string msValue;
		private bool boolContainsGreenIcon;

		/// <summary>
		/// Each argument is kept as given, and the getters read it back by position: GetToken
		/// returns icon, GetTimeout icon_size, GetPath title, GetScope hrefs, GetLockType dispstr,
		/// GetOwner val and IsExclusive GreenInd.
		/// </summary>
		public LockEntry(string val, string hrefs, string icon, long icon_size, string title, string dispstr, bool GreenInd)
		{
			this.msIcon = icon;
			mlIconSize = icon_size;
			msTitle = title;
			msValue = val;
			msHrefs = hrefs;
			msDispstr = dispstr;
			boolContainsGreenIcon = GreenInd;
		}
		/**
		 * Constructor
		 */
		public LockEntry()
		{
			// Empty strings, zero and false mean no getter ever returns null on a default
			// instance.
			this.msIcon = "";
			mlIconSize = 0;
			msTitle = "";
			msValue = "";
			msHrefs = "";
			msDispstr = "";
			boolContainsGreenIcon = false;
		}
		public string GetToken()
		{
			return this.msIcon;
		}
		public long GetTimeout()
		{
			return this.mlIconSize;
		}
		public string GetPath()
		{
			return this.msTitle;
		}
		public string GetLockType()
		{
			return this.msDispstr;
		}
		public string GetScope()
		{
			return this.msHrefs;
		}
		public string GetOwner()
		{
			return this.msValue;
		}
		public bool IsExclusive()
		{
			return this.boolContainsGreenIcon;
		}
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}

}
