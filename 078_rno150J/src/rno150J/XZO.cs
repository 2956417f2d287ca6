using System;

namespace rno150J
{	/// <summary>
	/// A SELECT statement.
	/// </summary>
	internal sealed class XZO:MM, XZF
	{
		// the query sql
		public string	T;
		// the table name used to support nice table columns invoked by client
		public string	h;

		public XZO(MZ scanner):base(scanner)
		{
			T = null;
			if (this.O != null) 
			{
				// A table name is recorded only when the list has exactly one item and it is an
				// MO. Any other shape leaves h null, so j() returns false.
				if ( ((YY)this).u.X() == 1 
					&& ((YY)this).u.v(0) is MO ) 
				{
					h = ((MO)((YY)this).u.v(0)).C;
				}
			}
		}
		
		public string RR() { return this.T; }
		public void RR(string querySql) { this.T = querySql; }
		public bool RM() { return !pWe.E(this.O); }
		public bool j() { return ( this.h != null && !h.Equals("") );  }
	}
}
