/*
 * Handles a deposit-add request by filling a DepositRequest through DepositRequestBase. It then
 * takes one of two paths: it runs the request and writes custom fields and result rows, or, when
 * "writetofile" is given, it marks the request "FullRequest=True" for fd.
 */
namespace QuickBooksAdapter
{
	using System;

	/// <summary>
	/// The DepositAdd converter.
	/// </summary>
	internal class DepositAddRequest : DepositRequestBase, IRequestHandler
	{
		public void Process(RequestContext bfs)
		{
			DepositRequest bt = new DepositRequest();
			try
			{
				this.Ed(bfs, bt); AddDeposit(bfs, bt);
			}
			catch (Exception e)
			{
				throw new ProcessingException(e);
			}
		}

		public string RequestName()
		{
			string reqXml = "";
			return reqXml;
		}

		private void AddDeposit(RequestContext bfs, DepositRequest bt)
		{
			AddCashBackInfo(bfs, bt);
			v(bfs, "DepositAdd", (string)null);
			if (StringHelper2.No(bfs.DZ("writetofile")))
			{
				try
				{
					try
					{
						bt.uu();
						this.Ht(bt);
					}
					catch (Exception e)
					{
						throw new ProcessingException(e);
					}
				}
				finally
				{
					v(bfs, (string)null, bt.g());
				}
				Y(bfs, "DepositAdd", (string)null);

				AddCustomFields(bfs, bt);
				AddResponseItems(bfs, bt);
			}
			else
			{
				bt.wy("FullRequest=True");
				fd(bfs, bt.g());
			}
		}

		/// <summary>
		/// Returning 0 puts DepositRequestBase in append mode: every input line is added as new,
		/// and the item_behavior and itemlineid inputs are left out.
		/// </summary>
		protected internal override int SupportsItemUpdates()
		{
			int packscope = 0;
			return packscope;
		}
	}

}
