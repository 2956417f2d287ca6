/*
 * Performs SQL updates against the service. When the statement's source is a marker node, rows go
 * out as one batch POST, and per-row results are parsed from an error response. Otherwise a single
 * PATCH upserts the record, optionally after a GET that finds the record's canonical link.
 * isSelectForUpdate decides whether ReadCanonicalLink collects that link or stops processing.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ConnectionProperties
{
	internal class UpdateCommand2 : BatchRequestProcessor, CallDefinition, ILinkVisitor
	{
		private ResultList<IItem> records = new ResultList<IItem>();
		private bool isSelectForUpdate = false;
		private string canonicalUrl;

		public void Execute(ContextHandle callContext)
		{
			ExecuteQuery(callContext);
			ValidateRequiredColumns();
		}
		
		/// <summary>
		/// Chooses the path: a marker-node source takes the batch update, anything else the upsert.
		/// </summary>
		public void ValidateRequiredColumns()
		{
			ParameterSetSource ex = ResolveRecord(query);
			
			if (ex != null)
			{
				UpdateRecord(ex);
				return;
			}
			
			Upsert();
		}
		
		/**
		 * Perform UPDATE using POST
		 */
		private void UpdateRecord(ParameterSetSource ex)
		{
			try
			{
				string retrieve = ex.GetTableName();
				BatchRequest batch = ResolveTarget(retrieve);
				BatchOperationContext batchContext = new BatchOperationContext(batch, ex.GetColumns(), query.GetUpdateTarget().GetColumns(), query.GetUpdateTarget().GetValues(), (ConnectionInfo)connection);
				
				// BuildBatchParts returns the URL first and the body second.
				string[] values = BuildBatchParts(records, batch, batchContext, "update");
				
				request.SetAttribute("postdata", values[1]);
				request.SetAttribute("url", values[0]);
				request.SetAttribute("requesttype", "POST");
				request.SetAttribute("repeatElementXpath", "/json/parts/payload");
				request.SetAttribute("content-type", "application/vnd.oracle.adf.batch+json");
				
				try
				{
					context.RunEach(new RequestExecutor(), request, this);
					MarkSuccess(records, Resolver);
				}
				catch(QueueException e)
				{
					// A batch error response is parsed for per-row results instead of failing the
					// whole call; other queue errors are rethrown and then wrapped below.
					if(IsErrorResponse(e.GetCode(), e.GetMessageText()))
					{
						ParseBatchResponse(e.GetCode(), rowIndexes, Resolver, e.GetMessageText());
					}
					else
					{
						throw;
					}
				}
			}
			catch (System.Exception e)
			{
				// Any failure, including rethrown ones, leaves as an OperationFailure.
				throw new OperationFailure(ErrorFormatter.Format(e));
			}
		}
		
		/**
		 * Perform UPSERT using PATCH
		 */
		private void Upsert()
		{
			string url;

			// When the table needs a select first, the record is read in retrieve mode and its
			// canonical URL becomes the PATCH target. If none is found, this is an error.
			if (PropertyNameValidator.ToBool(filterInfo.GetProperty("other:requiresselectforupdateanddelete"), false))
			{
				isSelectForUpdate = true;
				queryDefinition.SetRetrieveMode(true);
				queryDefinition.BuildRequest(query.GetSource(), query.GetKind());

				request.SetAttribute("url", request.GetAttribute("hosturl") + queryDefinition.GetResourcePath() + "?" + queryDefinition.GetQueryString());
				request.SetAttribute("requesttype", "GET");
				request.SetAttribute("repeatElementXpath", queryDefinition.HasLinkedEntity() ? "/json" : "/json/items");
				
				// Cleared so a link from an earlier run cannot be reused.
				canonicalUrl = null;
				context.RunEach(new RequestExecutor(), request, this);

				url = canonicalUrl;
				if (url == null)
				{
					isSelectForUpdate = false;
					throw ErrorMessages2.CreateError("500", "No canonical link was found for the record to update.");
				}
			}
			else
			{
				queryDefinition.BuildRequest(query.GetSource(), query.GetKind());
				url = request.GetAttribute("hosturl") + queryDefinition.GetResourcePath();
			}

			// Reset before the PATCH so items it returns are not read as links.
			isSelectForUpdate = false;
			string data = BuildJsonPayload(queryDefinition.GetPagingColumns());
			request.SetAttribute("postdata", data);
			request.SetAttribute("url", url);
			request.SetAttribute("requesttype", "PATCH");
			request.SetAttribute("repeatElementXpath", "/json");

			context.RunEach(new AffectedRowsOperation(new RequestExecutor()), request, this);
		}

		/// <summary>
		/// Returns the update target's source only when the statement source is a marker node, else
		/// null.
		/// </summary>
		public ParameterSetSource ResolveRecord(SqlParser parser)
		{
			ParameterSetSource source = parser.GetSource();
			if (source is MarkerNode)
			{
				return parser.GetUpdateTarget().GetSource();
			}
			
			return null;
		}
		
		public string BuildInfoXml()
		{
			SqlTextBuilder info = new SqlTextBuilder();
			info.Append("<rsb:info>");
			info.Append("</rsb:info>");
			return info.ToString();
		}

		public void ReadCanonicalLink(IItem item)
		{
			/*
				Get the canonical URL of the selected record.
				This is stored in the links_*_href whose rel is canonical.
			*/
			if (Resolver == null)
			{
				if (isSelectForUpdate)
				{
                    // Scans links_i_rel for i from 0 up to the number of matching attributes; the
                    // last canonical one wins.
                    for(int i = 0; i < item.FindAttributes("links_*_rel").Length; i++)
                    {
                        if (PropertyNameValidator.EqualsIgnoreCase(item.GetAttribute("links_" + i + "_rel"), "canonical"))
                        {
                            canonicalUrl = item.GetAttribute("links_" + i + "_href");
                        }
                    }
				}
				else
				{
					// Outside select-for-update, the first item stops processing.
					context.StopProcessing();
				}
			}
		}
	}
}
