/*
 * Holds a group of fields: two jXn collections, a few strings, a byte array, flags and references
 * to jLQ, jLK and jij objects. It forwards two virtual calls to the jij held in Q.
 */
namespace djo160V {
    internal class jLZ
    {
		/// <summary>
		/// Q starts null, so d and y throw a NullReferenceException until a caller assigns Q.
		/// Subclasses can override either method to replace the forwarding.
		/// </summary>
		protected internal virtual void  d()
		{
			Q.nY();
		}
		
		/// <summary>
		/// Passes the name and value pair through unchanged to Q.QU.
		/// </summary>
		protected internal virtual void  y(string name, string value)
		{
			Q.QU(name, value);
		}
		
		protected internal jXn b = new jXn();
		protected internal jXn F = new jXn();
		protected internal string chw = "*";
		protected internal string chx = null;
		protected internal string Y = null;
		protected internal jij Q = null;
		protected internal byte[] chy = null;
		
		private System.Exception exception = null;
		private jXn items = new jXn();
		private string name = "";
		private string value = "";
		private bool enabled = true;
		private bool pending = true;
		protected internal bool P = false;
		
		protected internal int cic = 0;
		internal jLQ T = null;
		internal jLK M = null;
		
		private System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
	}
}
