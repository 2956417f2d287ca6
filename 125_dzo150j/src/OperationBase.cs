/*
 * Base state for operations, with two overridable hooks that forward to connection: Complete calls
 * its KM method, and SetParameter passes key and value to pH. Connection starts null, so it must
 * be assigned before either hook runs.
 */
namespace dzo150j
{
	internal class OperationBase
	{
		protected Gaq inputs = new Gaq();

		protected Gaq outputs = new Gaq();

		protected string columns = "*";

		protected string table = null;

		protected string query = null;

		protected Gpa connection = null;

		protected byte[] buffer = null;

		private System.Exception error = null;

		private Gaq settings = new Gaq();

		private string name = "";

		private string description = "";

		private bool enabled = true;

		private bool valid = true;

		protected bool initialized = false;

		protected int count = 0;

		private GCu writer = null;

		private XmlReaderBase reader = null;

		private System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();

		protected virtual void Complete()
		{
			connection.KM();
		}

		protected virtual void SetParameter(string key, string value)
		{
			connection.pH(key, value);
		}
	}
}
