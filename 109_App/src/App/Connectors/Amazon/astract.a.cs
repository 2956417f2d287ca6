/*
 * Root of the Amazon operation classes. It holds input and output lookup tables, the context that
 * results go to, and per-call state such as the payload, retry count, response info and body. It
 * also has two virtual hooks that subclasses can override.
 */
using System;
using System.Text;
using System.Web;
namespace App.Connectors.Amazon
{
	abstract class OperationBase
	{
		internal LookupTable Inputs = new LookupTable();
		internal LookupTable Outputs = new LookupTable();
		protected internal string WildcardName = "*";
		protected internal string ReturnName = null;
		protected internal ConnectorContext Context = null;
		protected internal byte[] Payload = null;
		private Exception error = null;
		private LookupTable properties = new LookupTable();
		private string message = "";
		private string location = "";
		private bool firstPass = true;
		private bool enabled = true;
		protected internal bool Finished = false;
		protected internal int RetryCount = 0;
		protected internal ResponseInfo Info = null;
		internal ResponseStream Body = null;
		private System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
		/// <summary>
		/// Context starts null and nothing here assigns it, so it has to be set before Flush or
		/// SetOutput is called, or the call throws NullReferenceException.
		/// </summary>
		protected internal virtual void Flush()
		{
			Context.Af();
		}
		protected internal virtual void SetOutput(String name, String value)
		{
			Context.fN(name, value);
		}
	}
}
