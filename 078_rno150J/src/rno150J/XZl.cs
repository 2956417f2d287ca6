using System;

namespace rno150J
{/// <summary>
	/// A SQL statement, which has the following form
	/// <pre> DESCRIBE/DESC [ &lt;db_name&gt; '.' ] &lt;table_name&gt;; </pre>
	/// <br>Query table or view columns.
	/// </summary>
	internal sealed class XZl:YY
	{
		/// <summary>
		/// Creates a new <code>DESCRIBE</code> statement to describe table. The
		/// statement has the following form
		/// <pre>DESCRIBE/DESC &lt;table_name&gt;;</pre>
		/// </summary>
		public XZl(MZ scanner)
		{
			// Reads a required name right after DESCRIBE or DESC.
			this.O	= XZY.j(scanner, true);
			if (this.O == null || this.O.Equals("")) 
			{
				throw XSY.K("sqlSyntaxException","Syntax error.");
			}
		}
	}
}
