/*
 * Supplies default behaviour for items built on XHC, so subclasses override only what they
 * support. Single-value reads funnel through DB and writes through We, which both throw here,
 * while the softer wrappers catch those failures and return null, false or nothing instead.
 */
using System;

namespace rjo150g {
	internal class XHn : XHC {
		/// <summary>
		/// Subclasses overwrite this name; it only labels the item in the error messages thrown
		/// below.
		/// </summary>
		public string e = "_dyntemp";
		public override void Dh(XHC d, bool bIncludeHidden) 
		{
			throw(new XHa("rsb:item", "CopyFrom operation is not supported by " + e));
		}
		public override string Yk(string sAttr, bool bHidden, int nIndex) 
		{
			string s;
			// Items here hold one value per attribute, so only index 1 is accepted; any other
			// index, including 0, throws.
			if (nIndex == 1) {
				s = this.DB(sAttr, bHidden);
			}
			else {
				throw(new XHa("rsb:item", "Invalid index, there is only a single value for the attribute " 
					+ sAttr+" in item "+e));
			}
			return s;
		}
		public override int DN(string sAttr, bool bHidden) 
		{
			int n = 1;
			// The count is 1 when DB returns a value and 0 when it returns null; an exception from
			// DB is not caught and reaches the caller.
			if (this.DB(sAttr, bHidden) == null) {
				n = 0;
			}
			return n;
		}
		public override string DB(string sAttr, bool bHidden) 
		{
			throw(new XHa("rsb:item", "getAttr operation is not supported by " + e));
		}
		public override Xms DF(string sAttr, bool bHidden) 
		{
			Xms sl = new Xms() ;
			string s = null;
			try {
				s = this.DB(sAttr, bHidden);
			}
			catch(Exception){}
			if (s != null) {
				sl.Add(s);
			}
			else {
				sl = null;
			}
			return sl;
		}
		public override void WY(string sAttr, Xms sll) 
		{
			// Only the first entry of the list is written; an empty or null list writes nothing.
			if (sll != null && sll.f() > 0) {
				try {
					this.We(sAttr, (string) sll.O(0));
				}
				catch(Exception){}
			}
		}
		public override void WY(string sAttr, string s) 
		{
			try {
				this.We(sAttr, s);
			}
			catch(Exception){}
		}
		public override Xms Dc(string pattern, bool bHidden) 
		{
			Xms sl = new Xms() ;
			return sl;
		}
		public override void WL(string sAttr, string attrtype) 
		{}
		public override void WD(string sAttr, string description) 
		{}
		public override bool Dz(string sAttr, string s) 
		{
			try {
				this.We(sAttr, s);
				return true;
			}
			catch(Exception){}
			return false;
		}
		public override void We(string sAttr, string s) 
		{
			throw(new XHa("rsb:item", "setAttr operation is not supported by " + e));
		}
		public override void DA(string sAttr, string s) 
		{
			throw(new XHa("rsb:item", "AppendAttr operation is not supported by " + e));
		}
		public override string Qe(string sAttr) 
		{
			string s = null;
			return s;
		}
		public override void ic(string sAttr) 
		{
			throw(new XHa("rsb:item", "ClearAttr operation is not supported by " + e));
		}
		public override Xmn iQ() 
		{
			Xmn n = new Xmn();
			return n;
		}
	
	}
}
