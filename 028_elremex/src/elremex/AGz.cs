namespace elremex
{
	/// <summary>
	/// This type of error is thrown when the error is associated with a node of an XML document.  
	/// </summary>
	internal class AGz : CodedException
	{
		/// <summary>
		/// The node that was being processed when this exception was thrown.  
		/// </summary>
		internal ANP bru;

		/// <summary>
		/// Default constructor. 
		/// </summary>
		/// <param name="ecode">Error code</param>
		/// <param name="message">Detailed error message </param>
		/// <param name="nodecode">The node that was being processed when this error occured</param>
		internal AGz(string ecode, string message, ANP nodecode) : base(ecode, message, getDetailFor(nodecode))
		{
			if (nodecode != null && nodecode.o != null)
			{
				C = Auc.n(nodecode.o.cmr);
				this.E = nodecode.W - nodecode.o.cmq;
			}
			bru = nodecode;
		}

		internal string C = "";
		internal int E = 0;


		private static string getDetailFor(ANP problemNode)
		{
			string s = "";
			if (problemNode != null && problemNode.o != null && problemNode.o.cmr != null)
			{
				s = "\n File: " + Auc.n(problemNode.o.cmr) + "\n Line: " + (problemNode.W - problemNode.o.cmq);
			}
			return s;
		}


	}
}
