/*
 * Prepares a batch query command. It applies the SharePoint connection settings, passes dlh plus
 * "_api" as the "url" value, and when the query has a filter, builds an OperationContext from it.
 * The query is rejected unless at least one of that context's columns satisfies Z. The work runs
 * between base.y and base.hv, so a rejected query never reaches base.hv.
 */
namespace SharePointConnector
{
	internal class BatchQueryBuilder : xGw, ICommand
	{
		public void Configure(IRequestContext context)
		{
			base.y(context);
			dlj =  false;
			SharePointAuthHelper.ConfigureConnection((IDataContext)((FeedReaderBase)this).N, context, dlg);
			dlg.bl( "url" , dlh +  "_api" );
			QueryStatement query = (QueryStatement)context.Yl("query");
			OperationContext operation;
			if (query.pp().L() != null)
			{
				operation =  null ;
				try
				{
					string filter = query.pp().L().XF().x();
					RequestMessage request = ((FeedReaderBase)this).N.we().Q(QueryDefinition.y(filter).r());
					operation = new OperationContext(request, query.pp().L().Xb(), query.pp().Xb(), query.pp().XF(), (IDataContext)((FeedReaderBase)this).N);
				}
				catch (System.Exception ex)
				{
					// Any failure while turning the filter into a request is rethrown as a
					// ClientException carrying the formatted message.
					throw new ClientException(ExceptionFormatter.k(ex));
				}
				bool hasKey =  false;
				foreach (ColumnDefinition column in operation.Y)
				{
					if (column.Z())
					{
						hasKey =  true;
					    break;
					}
				}
				if (! hasKey) {
                    throw mh.S("", mh.J("Unable to execute the batch query. The filter must only compare primary keys with an '='. The column [{0}] is either not a primary key or not compared with an '='.", new object[0]), new object[0]);
                }
			}
			base.hv(context);
		}

		string ICommand.sR()
		{
			string result = this.S();
			return result;
		}
	}
}
