/*
 * Runs a DELETE statement, either as a batch request or as a single HTTP DELETE. Execute rejects
 * every other statement kind, then DeleteSelected picks the batch path when GetCurrentRow yields a
 * row. When the filter's "other:requiresselectforupdateanddelete" flag is set, DeleteSingle first
 * sends a GET. ProcessLink, guided by selectingRow, picks the canonical href out of that response,
 * and the DELETE is then sent to that address. canonicalUrl and selectingRow are the state shared
 * between DeleteSingle and ProcessLink.
 */
using System;
using System.Data.Common;
using System.Data.Odbc;
using EvdeFen.ODBCm;
using System.Transactions;

namespace ConnectionProperties
{
	class DeleteRowOperation : BatchRequestProcessor, CallDefinition, ILinkVisitor
	{
		private ResultList<IItem> rows = new ResultList<IItem>();
		/// <summary>
		/// Reset to null before each lookup GET. ProcessLink sets it, and a later canonical link
		/// overwrites an earlier one.
		/// </summary>
		private string canonicalUrl = null;
		/// <summary>
		/// True only while the lookup GET runs. Outside it, and when Resolver is null, ProcessLink
		/// sends items to context.op() instead of scanning their links.
		/// </summary>
		private bool selectingRow = false;

		public void Execute(ContextHandle handle)
		{
			this.ExecuteQuery(handle);

			// Any non-Delete kind fails with code "500" and the statement text from N().
			bool unsupported =
				this.query.K() != SqlNodeKind.Delete;

			if(unsupported)
				throw ErrorMessages2.CreateError("500", "The SQL statement '{0}' is not supported.", new Object[] {
					this.query.N()});

			this.DeleteSelected();
		}

		public void DeleteSelected()
		{
			// A row is returned only when the parser's U() is a CreateRowMarker; null leads to
			// DeleteSingle.
			ParameterSetSource row = this.GetCurrentRow(this.query);

			if(row != null)
				this.DeleteBatch(row);
			else
				this.DeleteSingle();
		}

		private void DeleteBatch(ParameterSetSource row)
		{
			try
			{
				string target = row.K();
				BatchRequest batch = this.ResolveTarget(target);

				BatchOperationContext batchContext = new BatchOperationContext(
					batch,
					query,
					connection);

				// Unlike the create path, rows itself is passed in and later given to MarkSuccess.
				string[] parts = this.BuildBatchParts(
					this.rows,
					batch,
					batchContext,
					"delete");

				this.request.IB("postdata", parts[1]);
				this.request.IB("url", parts[0]);
				this.request.IB("requesttype", "POST");
				this.request.IB("repeatElementXpath", "/json/parts/payload");
				this.request.IB("content-type", "application/vnd.oracle.adf.batch+json");

				try
				{
					context.WB(new RequestExecutor(), this.request, this);
					this.MarkSuccess(this.rows, this.Resolver);
				}
				catch(QueueException e)
				{
					if(this.IsErrorResponse(
						e.O(),
						e.E()))
						this.ParseBatchResponse(
							e.O(),
							this.rowIndexes,
							this.Resolver,
							e.E());
					else
						throw;
				}
			}
			catch(Exception e)
			{
				throw new OperationFailure(
					ErrorFormatter.w(e));
			}
		}

		private void DeleteSingle()
		{
			bool requiresSelect =
				PropertyNameValidator.Kp(filterInfo.hA("other:requiresselectforupdateanddelete"), false);

			if(requiresSelect)
			{
				this.canonicalUrl = null;
				this.selectingRow = true;

				queryDefinition.H(true);

				queryDefinition.P(query.U(), query.K());

				// The lookup url is hosturl + g() + "?" + c(). The repeat path is /json when b()
				// holds and /json/items otherwise.
				this.request.IB("url", this.request.Sm("hosturl")
					+ queryDefinition.g()
					+ "?"
					+ queryDefinition.c());

				this.request.IB("requesttype", "GET");
				this.request.IB("repeatElementXpath", queryDefinition.b() ? "/json" : "/json/items");
				context.WB(new RequestExecutor(), this.request, this);

				// The DELETE targets the url captured from the GET. If no canonical link came
				// back, no DELETE is sent.
				if(this.canonicalUrl == null)
				{
					this.selectingRow = false;
					throw ErrorMessages2.CreateError("500", "No canonical link was returned for the row to delete.",
						new Object[] {});
				}

				// The DELETE goes to the captured href instead of a url built from hosturl.
				this.request.IB("url", this.canonicalUrl);
			}
			else
			{
				queryDefinition.P(query.U(), query.K());

				this.request.IB("url", this.request.Sm("hosturl")
					+ queryDefinition.g());
			}

			// Cleared on both paths before the DELETE runs, so its response items are not scanned
			// for links.
			this.selectingRow = false;

			this.request.IB("requesttype", "DELETE");
			this.request.IB("repeatElementXpath", "/json");

			context.WB(new RequestExecutor(), this.request, this);

			// A fixed count of 1 is written.
			AffectedRowsOperation.WriteAffectedRows(
				context,
				1);
		}
		
		public void ProcessLink(IItem item)
		{
			if(this.Resolver == null)
			{
				if(this.selectingRow)
				{
					// Indexes run from 0 up to the number of links_*_rel keys. For example, with
					// three keys, links_0_rel through links_2_rel are checked.
					for(int index = 0;
						index < item.Sf("links_*_rel").Length;
						index++)
							if(PropertyNameValidator.KR(item.Sm(
								"links_" + index + "_rel"),
								"canonical"))
									this.canonicalUrl = item.Sm(
										"links_" + index + "_href");
				}
				else
					context.op();
			}
		}

		public ParameterSetSource GetCurrentRow(
			SqlParser parser)
		{
			ParameterSetSource row = parser.U();
			return (row is CreateRowMarker) ?
				parser.O().F() :
				null;
		}
		
		public string BuildInfoXml()
		{
			SqlTextBuilder builder = new SqlTextBuilder();
			builder.SS("<rsb:info>");
			builder.SS("</rsb:info>");
			return builder.ToString();
		}
	}
}
