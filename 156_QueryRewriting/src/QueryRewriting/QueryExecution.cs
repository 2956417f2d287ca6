/*
 * Pairs a command text with its bind parameters, runs it against a query source on demand, and
 * keeps the resulting request and item collection so Close can release them.
 */
using System;

namespace QueryRewriting
{
	internal class QueryExecution
	{
		public QueryExecution(ICommandText commandText, BindParameterList parameters)
		{
			this.commandText = commandText;
			this.parameters = parameters;
		}

		public IItemCollection Execute(IQuerySource source)
		{
			this.request = source.GetItem(new ConnectionSource(this.commandText, 1));
			this.items = source.GetItemOptions(this.request, this.parameters, 0);
			return this.items;
		}

		/// <summary>
		/// Releases items before the request, each in its own try, so a failure in the first does
		/// not stop the second. Calling it before Execute does nothing.
		/// </summary>
		public void Close()
		{
			try
			{
				bool hasItems = this.items != null;
				if (hasItems)
				{
					this.items.ClearItems();
				}
			}
			catch (Exception)
			{
			}
			try
			{
				bool hasRequest = this.request != null;
				if (hasRequest)
				{
					this.request.ReleaseNode();
				}
			}
			catch (Exception)
			{
			}
		}

		private readonly ICommandText commandText;

		private readonly BindParameterList parameters;

		private CacheRequest request;

		private IItemCollection items;
	}
}
