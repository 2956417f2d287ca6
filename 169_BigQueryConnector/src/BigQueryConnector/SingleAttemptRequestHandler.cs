using System;
using BigQueryConnector;

namespace BigQueryConnector
{
	/// <summary>
	/// Upload data operations.
	/// </summary>
	internal abstract class SingleAttemptRequestHandler : RequestUtilities, IMessageSource
	{
		/// <summary>
		/// Query object.
		/// </summary>
		protected internal BigQueryConnection config;

		/// <summary>
		/// Performs the operation.
		/// </summary>
		public abstract void RunOnce();
		protected internal SingleAttemptRequestHandler(BigQueryConnection pluginQuery)
		{
			config = pluginQuery;
		}

		/// <summary>
		/// Progress not supported.
		/// </summary>
		public string GetTag()
		{
			string tag = null;
			return tag;
		}

		/// <summary>
		/// Runs the operation.
		/// </summary>
		/// <param name="handler">The HTTP handler.</param>
		public void Execute(HttpHandler handler)
		{
			RunOnce();
		}
	}
}
