/*
 * Abstract base holding per-operation state: parameter collections, the RequestContext, payload,
 * output writer, connection settings and retry and busy markers. Flush and SetAttribute simply
 * forward to Context, so Context must be assigned before either is called.
 */
using System;
using System.Text;

namespace Records
{
	internal abstract class OperationBase
	{
		protected internal virtual void Flush()
		{
			Context.Flush();
		}

		protected internal virtual void SetAttribute(string name, string value)
		{
			Context.SetRequestOption(name, value);
		}

		internal ParameterCollection Attributes = new ParameterCollection();
		internal ParameterCollection Values = new ParameterCollection();
		protected internal string DefaultName = "*";
		protected internal string Label = null;
		/// <summary>
		/// Null by default, yet Flush and SetAttribute dereference it.
		/// </summary>
		protected internal RequestContext Context = null;
		protected internal byte[] Payload = null;
		private Exception _error = null;
		private ParameterCollection _extraParameters = new ParameterCollection();
		private string _prefix = "";
		private string _suffix = "";
		private bool _firstFlag = true;
		private bool _secondFlag = true;
		protected internal bool IsBusy = false;
		protected internal int Retries = 0;
		protected internal ResponseWriter Output = null;
		internal ConnectionSettings Settings = null;
		private ASCIIEncoding _encoding = new ASCIIEncoding();

		protected OperationBase()
		{
		}
	}
}
