namespace rno150J
{	/// <summary>
	/// An UPDATE statement.
	/// </summary>
	internal sealed class XZb:SX, XZF
	{
		// the query sql
		public string	d;
		public XZb(MZ scanner):base(scanner)
		{
			d			= null;
		}
			
		public string RR() { return this.d; }
		public void RR(string querySql) { this.d = querySql; }
		/// <summary>
		/// Always true, whatever the statement holds.
		/// </summary>
		public bool RM() { return true; }
	}
}
