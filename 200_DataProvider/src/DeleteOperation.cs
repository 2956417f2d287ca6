/*
 * Base for delete operations against the storage service. Accept sets the request up as a delete
 * on the root resource, then runs ExecuteDeleteRequest. When the statement names a parameter
 * source, ExecuteDeleteRequest opens a reader over that table and hands it to HandleDeleteResult;
 * otherwise it calls the subclass's PerformDelete. It then runs the operation factory with this
 * object as event sink and writes results. Track routes each entry to ProcessDeleteEntry when a
 * source table was opened, and otherwise skips it in the context.
 */
using System;

namespace DataProvider
{
	internal abstract class DeleteOperation : S3OperationBase, IDeleteHandler, IEventSink, IIdentified
	{
		protected internal BulkRowsTableManager sourceService;
		protected internal string sourceKey;
		
		public abstract void PerformDelete();
		
		public virtual void Accept(RequestContext a)
		{
			PrepareDelete(a);
			ExecuteDeleteRequest();
		}
		
		public virtual void PrepareDelete(RequestContext a)
		{
			Initialize(a);
			httpVerb = "delete";
			resourcePath = "/";
		}
		
		public virtual void ExecuteDeleteRequest()
		{
			ColumnSchemaRow a = ResolveSourceOperation(query);
			DataReaderBase f;
			if (null != a)
			{
				sourceKey = query.AsFrom().GetTarget().GetName();
				sourceService = connection.GetSessionInfo();
				try
				{
					// An empty source name yields a null reader, which is still passed to
					// HandleDeleteResult. Any failure while opening is rethrown as ParseException.
					f = StringUtil.IsNullOrEmpty(sourceKey) ? null : sourceService.OpenReader(QualifiedName.Begin(sourceKey).Build());
				}
				catch (Exception g)
				{
					throw new ParseException(ExceptionFormatter.Format(g));
				}
				HandleDeleteResult(f);
			}
			else
			{
				PerformDelete();
			}
			
			if (null != operationFactory)
			{
				opSettings.SetUrl(operationName);
				opSettings.AddRepeatElement(resourcePath);
				opSettings.SetRequestType(httpVerb);
				this.ApplyOperationSettings((IIdentified)operationFactory, settings, this, opSettings);
			}
			
			// At most one branch writes results, in this priority: the source table, then pending
			// requests with their count, then a single affected row when hasNoSource is set. With
			// none of these, nothing is written.
			if (null != sourceService)
			{
				ConnectionHelper.BuildColumnResultSet(deleteRequests, sourceService, pendingEntries);
			}
			else if (pendingRequests.Length() > 0)
			{
				BatchResultWriter.WriteAffectedCount(context, pendingRequests.Length());
				BatchResultWriter.WriteRecords(context, pendingRequests);
			}
			else if (hasNoSource)
			{
				BatchResultWriter.WriteAffectedCount(context, 1);
			}
		}
		
		public virtual ColumnSchemaRow ResolveSourceOperation(ParsedStatement a)
		{
			ColumnSchemaRow f = a.GetNode();
			ColumnSchemaRow g;
			// Only a parameter node counts as a source. Any other node returns null and takes the
			// PerformDelete path.
			if (f is ParameterNode)
			{
				g = a.AsFrom().GetTarget();
			}
			else
			{
				g = null;
			}
			return g;
		}
		
		public virtual void HandleDeleteResult(DataReaderBase a)
		{
			throw new DetailedException("Generic Delete", "You must override this method.");
		}
		
		public virtual void ProcessDeleteEntry(AttributeCollection2 a)
		{
			throw new DetailedException("Generic Delete", "You must override this method.");
		}
		
		public virtual void Track(AttributeCollection2 a)
		{
			if (null != sourceService)
			{
				ProcessDeleteEntry(a);
			}
			else
			{
				ApplyDeleteFallback(a);
			}
		}
		
		public virtual void ApplyDeleteFallback(AttributeCollection2 a)
		{
			context.Skip();
		}
		
		public string GetIdentifier()
		{
			string a = null;
			return a;
		}
		
		protected internal ResultList<AttributeCollection2> pendingEntries = new ResultList<AttributeCollection2>();
		protected internal ConnectionSettings5[] deleteRequests = null;
		protected internal bool hasNoSource = false;
	}
}
