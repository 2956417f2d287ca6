namespace rno150J
{/// <summary>
	/// An INSERT statement.
	/// </summary>
	internal sealed class XZT:MU, XZF
	{// the query sql
		public string	e;
		public XZT(MZ scanner):base(scanner)
		{
			e = null;
		}
			
		public string RR() { return e; }
		public void RR(string querySql) { e = querySql; }
		/// <summary>
		/// Always true, unlike SELECT, whose result depends on its name.
		/// </summary>
		public bool RM() { return true; }
	}
}
