/*
 * Holds one referral URL and a followed flag. b reads the flag, C sets it and O returns the URL.
 * Equals treats two referrals as equal when their URLs match, so a list lookup finds a referral by
 * its URL.
 */
using System;
namespace qualaria
{
	internal class Referral
	{
        private bool followed = false;
		private string url = "";
		public Referral(string a) 
		{
			url = a;
		}
		public bool b() 
		{
            bool a;
            a = followed;
            return a;
		}
		public void C(bool a) 
		{
            followed = a;
		}
		public string O() 
		{
            string a;
            a = url;
            return a;
		}
		public override int GetHashCode() 
		{
			return base.GetHashCode();
		}
		public override bool Equals(object a) 
		{
            if (a == null)
            {
                return false;
            }
            if (a == this)
            {
                return true;
            }
            Referral c = a as Referral;
            if (c == null)
            {
                return false;
            }
            return c.O().Equals(O());
		}
	}
}
