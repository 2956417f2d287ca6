/*
 * Updates worksheet rows by sending a PATCH with a values array to a Range address under the
 * worksheet, using an Id column to pick the target rows. Execute first prepares the request
 * through the inherited Initialize. When Query.i() or its G() is null, it either hands a new hsg
 * wrapping this command to query.lN or sends a single payload. Otherwise it runs SendBatch over
 * the stored rows. SendBatch gathers rows by id, derives one covering range, sends it, and writes
 * one LastResultInfo row per collected response. HandleRow numbers the returned rows and, in batch
 * mode, keeps only the responses for ids that were sent.
 */
using ExcelOnline.Settings;

namespace ExcelOnline.Settings
{
	/// <summary>
	/// Updates worksheet rows using the specified procedure.
	/// </summary>
	internal class UpdateRowsCommand : WorkbookReader, IExecutor, IResponseHandler
	{
		/// <summary>
		/// Not needed for this procedure type.
		/// </summary>
		public virtual string GetDefaultValue()
		{
			return null;
		}

		/// <summary>
		/// Executes the provided Query to the work.
		/// </summary>
		public virtual void Execute(ConnectorContext query)
		{
            Initialize(query);

			RequestNode.FT("repeatelementxpath", "/json/values[i]");

			RequestNode.FT("pushprefix", "excel");
			RequestNode.FT("requesttype", "PATCH");
			RequestNode.FT("elementpath#", "json/rowIndex");
			RequestNode.FT("elementname#", "rss:rowIndex");

            SetExternalToken(RequestNode, Sheet);

			// A null Query.i() or G() takes the non-batch path and returns. Only the other path
			// sets batchLastRow and calls SendBatch.
			if (Query.i() == null || Query.i().G() == null)
			{
				if (!hsg.A(query.Ue()))
				{
					query.lN(new hsg(this));
				}
				else
				{
					// The non-batch path validates the Id column position, builds the values
					// payload from it and sends it to the worksheet address ending in SkipToken.
					ColumnIdMap = SqlBuilder.W();
					int start = base.FindIdColumnIndex();
					ValidateRowId(start);
					string batchQuery = BuildValuesPayload(start);
					RequestNode.FT("url", GetDrivePath(null) + "/items/" + WorkbookId + "/workbook/worksheets/" + SheetId + "/" + SkipToken);
					RequestNode.FT("postdata", batchQuery);

					Context.Ks(new ODataRequestHandler(), RequestNode, this);
				}
				return;
			}

			// Set before SendBatch, so any HandleRow call from now on stores the response in
			// responseElements instead of calling Context.ag.
			batchLastRow = true;
			try
			{
				SendBatch();
			}
			catch (System.Exception e)
			{
				// Any failure in the batch, including the missing-Id error, is rethrown as a code
				// 500 ConnectorException: the batch-failed text filled with Update, followed by
				// the original message.
				throw new ConnectorException("500", ValueHelper.mC("Batch {0} failed.", "Update") + " " + ValueHelper.Wg(e));
			}
		}

		/// <summary>
		/// Once set to true it stays true for this instance, and it switches HandleRow from
		/// emitting rows to collecting them.
		/// </summary>
		private bool batchLastRow = false;
		/// <summary>
		/// Maps each requested id to its row index, so that HandleRow keeps only the responses for
		/// rows that were sent.
		/// </summary>
		private ColumnNameGenerator batchIDTable = new ColumnNameGenerator();
		private RowList<RowData> responseElements = new RowList<RowData>();
		/// <summary>
		/// The last id given out by HandleRow. -1 means none yet, so the first id comes from
		/// rss:rowIndex.
		/// </summary>
		private int lastRow = -1;

		private void SendBatch()
		{
			string requestTableName = Query.i().G().hZ().G();

			gBV sTable = Connection.FZ();

			global::RowData sStorage = sTable.d(new SelectItem(requestTableName));

			// When sStorage is null or MD() returns 0, nothing is sent and no LastResultInfo rows
			// are written.
			if (sStorage == null || sStorage.MD() == 0)
			{
				return;
			}

			SortedMap<int, RowBlock> idToNewRequestStorage = new SortedRowMap<int, RowBlock>();
			HeaderSet newBatchProcessor = new HeaderSet(sStorage, Query.i().G().wT(), Query.i().wT(), Query.i().hZ(), (IDataProvider) Connection);

			while (sStorage.Ms())
			{
				// Rows without an id column are skipped. Every other row is validated and keyed by
				// the row index of its RowBlock.
				if (sStorage.cI("id") > -1)
				{
					int id = ValueHelper.kc(sStorage.cp(sStorage.cI("id")));
					ValidateRowId(id);

					RowBlock storageRequest = BuildRowBlock(newBatchProcessor, sStorage, -1);

					idToNewRequestStorage.vp(storageRequest.GetRowIndex(), storageRequest);
					batchIDTable.o((object) id, (object) storageRequest.GetRowIndex());
				}
			}

			// If no row carried an id, the batch fails with a 500 error that names the Id column.
			if (idToNewRequestStorage.k() == 0)
			{
                throw new ConnectorException("500", "Column 'Id' is required when updating rows in Excel Online.");
            }

            // RangeTracker builds one range from the collected rows. Its Range(address=...)
            // formula is stored in SkipToken and ends the request URL.
            RangeTracker newRequest = new RangeTracker(idToNewRequestStorage);
            SkipToken = newRequest.GetRange().ToExcelRangeFormula();

            string step = BuildRangeValues(newRequest);

            // The body has the form {"values": step}, and the key text comes from ValueHelper.Iz.
            TextWriter batchQueryBuilder = new TextWriter();
			batchQueryBuilder.Us("{");
			batchQueryBuilder.Us(ValueHelper.Iz("values", true)).Us(":");
			batchQueryBuilder.Us(step);

			batchQueryBuilder.Us("}");


			string batchQuery1 = batchQueryBuilder.ToString();

			RequestNode.FT("url", GetDrivePath(null) + "/items/" + WorkbookId + "/workbook/worksheets/" + SheetId + "/" + SkipToken);
			RequestNode.FT("postdata", batchQuery1);

			Context.Ks(new ODataRequestHandler(), RequestNode, this);

			// Move batchResult into the resultInfo
			string[] batchResultPropertyNames = new string[] {"id"};
			FieldDescriptor[] columns = new FieldDescriptor[1];
			columns[0] = new FieldDescriptor("id", 11, 7);

			try
			{
				// LastResultInfo gets its id column before any result row is written to it.
				// requestTableName is passed back to Kn at the end.
				sTable.Kn("LastResultInfo");
				sTable.P(columns);
			}
			catch (System.Exception e)
			{
				throw new gpJ(ExceptionMessage.V(e));
			}

			for (int responses = 0; responses < responseElements.n(); responses++)
			{

				RowData data = Context.aY();
				RowData response = responseElements.n(responses);
				string message = response.lB("message");
				data.FT("ErrorMessage", message);
				// Success is True when message passes ValueHelper.kV and False otherwise, and the
				// message itself goes into ErrorMessage.
				data.FT("Success", ValueHelper.kV(message) ? "True" : "False");
				for (int i = 0; i < batchResultPropertyNames.Length; i++)
				{
					if (!(ValueHelper.kV(batchResultPropertyNames[i])))
					{
						data.FT(batchResultPropertyNames[i], response.lB(batchResultPropertyNames[i]));
					}
				}

				// save into the results table
				try
				{
					sTable.H("LastResultInfo", data);
				}
				catch (System.Exception e)
				{
					throw new ConnectorException("", ExceptionMessage.V(e));
				}
			}

			try
			{
				sTable.Kn(requestTableName);
			}
			catch (System.Exception e)
			{
					throw new ConnectorException("", ExceptionMessage.V(e));
			}
		}


		/// <summary>
		/// Handler for the "complete" event on update jobs.
		/// </summary>
		public virtual void HandleRow(RowData ie)
		{
			int id;

			// Only the first row takes its id from rss:rowIndex plus one. After that, ids count up
			// from the last one, so index 4 gives 5, then 6 and 7, whatever indexes the later rows
			// report.
			if (lastRow >= 0)
			{
				id = this.lastRow = this.lastRow + 1;
			}
			else
			{
				id = ValueHelper.IN(ie.lB("rss:rowIndex"), 0) + 1;
			}
			this.lastRow = id;
			Context.Dr("Id", "" + id);

			if (batchLastRow)
			{
				// Only responses whose id was sent in the batch are copied into responseElements
				// for the result table.
				if (batchIDTable.ContainsKey((object) (id)))
				{
					RowData newElement = Context.aY();
					newElement.lx(true);
					ValueHelper.id(Context.UZ(), newElement, false);
					responseElements.Add(newElement);
				}
			}
			else
			{
				Context.ag();
			}
		}
	}
}
