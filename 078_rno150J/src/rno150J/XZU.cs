namespace rno150J
{
	/// <summary>
	/// DELETE FROM <table_name> [WHERE <condition>];
	/// </summary>
	internal sealed class XZU:MC, XZF
	{
		// the query sql
		public string	T;

		public XZU(MZ scanner):base(scanner)
		{
			T = null;
		}
		
		public string RR() { return this.T; }
		public void RR(string querySql) { this.T = querySql; }
		/// <summary>
		/// Always true, whatever the statement holds.
		/// </summary>
		public bool RM() { return true; }
	}
}
