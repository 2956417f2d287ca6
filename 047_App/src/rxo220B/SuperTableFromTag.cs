/*
 * Reads an excel table's display name and range from table xml by passing itself to a pDR and
 * implementing pDo, whose methods here are all empty except JT. JJL must run first: it builds the
 * pDR with content caching off, entities treated as text and whitespace preserved, and hands this
 * instance to the given fbu. JJT then passes content to the pDR before the base class sees it.
 * GetName and GetRange return what JT last read.
 */
using System;
using rxo220B;

namespace rxo220B
{
	/// <summary>
	/// SuperTableFromTag reads the display name and the range
	/// of an excel table from the table xml.
	/// </summary>
	internal sealed class SuperTableFromTag : fbb, pDo
	{
		/// <summary>
		/// Stays null until JJL runs, so calling JJT earlier throws NullReferenceException.
		/// </summary>
		private pDR locker;

		/// <param name="theSupper"></param>
		public override void JJT(string theSupper) 
		{
			locker.Vq(theSupper);
			base.JJT(theSupper);
		}

		/// <param name="supper"></param>
		public override void JJL(fbu supper)
		{
			// Each JJL call builds a new pDR, so no state from an earlier run carries over.
			locker = new pDR(this, new object());
			locker.Vh("CacheContent=false");
			locker.F(false);
			locker.Vh("TreatEntityAsText=true");
			locker.W(false);
			locker.Vh("PreserveWhitespace=true");

			supper.S(this);
			base.JJL(supper);
		}
		/// <summary>
		/// Null until a table element is seen; a later table element overwrites it.
		/// </summary>
		private string name;

		public string GetName()
		{
			return name;
		}
	
		
		private string range;

		public string GetRange()
		{
			return range;
		}

		public void np(string prefix)
		{
		}

		public void nQ(string tagName)
		{
		}

		public void Js(string prefix, string nameSpace, string tagName, bool hasChild)
		{
		}

		public void nm(string prefix)
		{
		}

		public void Kn(int nestedNames, string tagContent)
		{
		}

		public void Kr(string entityName, string[] aliases)
		{
		}

		public void nn(string prefix)
		{
		}

		public void nr(string prefix)
		{
		}

		public void ng(string prefix)
		{
		}

		public void Kg(string uri, string originalUri)
		{
		}

		/// <param name="prefix"></param>
		/// <param name="nameSpace"></param>
		/// <param name="tagName"></param>
		/// <param name="selfClose"></param>
		public void JT(string prefix, string nameSpace, string tagName, bool selfClose)
		{
			// Drops everything up to the first colon, so "x:table" becomes "table".
			int index = nameSpace.IndexOf(":");
			if (index >= 0) 
			{
				nameSpace = RRR.M(nameSpace, index + 1);
			}

			// Only an element named table reads the displayName and ref values; any other element
			// leaves name and range unchanged.
			if (nameSpace.Equals("table"))
			{
				name = locker.VO("displayName");
				range = locker.VO("ref");
			}
		}

		public void KU(string tagName, string tagContent)
		{
		}
	
	}//end class SuperTableFromTag
}//end namespace
