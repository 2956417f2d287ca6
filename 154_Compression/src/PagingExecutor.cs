/*
 * Returns query results one page per call, keeping a row iterator in the state store between
 * calls. Execute checks whether the inner query can iterate. If not, it runs the query once
 * directly. Otherwise it opens the iterator on first use, and ReadPage pushes up to PageSize rows.
 * A full page gets a next link; a short or failed page closes and removes the iterator.
 */
using System.Collections.Generic;

namespace Compression
{
	internal class PagingExecutor : IRequestPart
	{

		public void Execute(IRequestContext context)
		{
			DriverConnection connection = (DriverConnection) context.GetObject("connection");
			StateStore store = (StateStore) context.GetObject("statestore");
			IteratorState state = (IteratorState) store.Get("ITERATOR");
			// PageSize defaults to 1000, which gives a 5000-row buffer below.
			int pageSize = StringUtil.ToInt(connection.GetProperty("PageSize"), 1000);
			IRequestPart query = CreateInnerQuery();
			bool useIterator = query is IIterableQuery && ((IIterableQuery) query).CanIterate(context);
			BatchResponse parameters = context.CreateParameters();
			StringUtil.CopyValues(context.GetInput(), parameters, false);
			IteratorState newState;
			if (!useIterator)
			{
				parameters.SetValue("RSBITERATOR_IN_USE", "false");
				context.Invoke(query, context.GetInput());
			}
			else
			{
				if (state == null)
				{
					parameters.SetValue("RSBITERATOR_IN_USE", "true");
					parameters.SetValue("rows@next", (string)null);
					newState = new IteratorState();
					newState.Iterator = context.OpenIterator(query, parameters);
					newState.Iterator.SetBufferSize(pageSize * 5);
					newState.Iterator.SetThreadCount(1);
					newState.Iterator.SetTimeout(StringUtil.ToInt(connection.GetProperty("Timeout"), 120));
					store.Set("ITERATOR", newState);
					state = newState;
				}
				ReadPage(state.Iterator, context, pageSize);
			}
		}

		protected internal virtual IRequestPart CreateInnerQuery()
		{
			IRequestPart query = new FeedQueryProcessor();
			return query;
		}

		public string GetDescription()
		{
			string description = null;
			return description;
		}

		/// <summary>
		/// A call after an exactly full final page reads zero rows, and that closes the iterator.
		/// </summary>
		private static void ReadPage(RowIterator iterator, IRequestContext context, int pageSize)
		{
			int count = 0;
			CodedException error = null;
			bool flag;
			try
			{
				while (iterator.HasNext() && count < pageSize)
				{
					count++;
					BatchResponse row = iterator.Next();
					// The last row of a full page gets an ITERATOR-prefixed next link unless it
					// already has one, so the caller asks for another page.
					flag = count != pageSize || !StringUtil.IsEmpty(row.GetValue("rows@next"));
					if (!flag)
					{
						row.SetValue("rows@next", "ITERATOR:" + StringUtil.NewGuid());
					}
					flag = !row.HasError();
					if (!flag)
					{
						context.GetOutput().SetError(true);
						context.GetOutput().SetErrorCode(row.GetErrorCode());
						context.GetOutput().SetErrorMessage(row.GetErrorMessage());
					}
					else
					{
						StringUtil.CopyValues(row, context.GetOutput(), false);
					}
					context.Push();
				}
			}
			catch (CodedException ex)
			{
				error = ex;
			}
			// The iterator state survives only a full page without error. A caught error is
			// rethrown after cleanup.
			flag = count >= pageSize && error == null;
			if (!flag)
			{
				iterator.Close();
				StateStore store = (StateStore) context.GetObject("statestore");
				store.Remove("ITERATOR");
				flag = error == null;
				if (!flag)
				{
					throw error;
				}
			}
		}
	}
}
