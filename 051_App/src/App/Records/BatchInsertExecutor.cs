using System;

namespace App.Records {
	/*<summary>
	* Google Sheets specific executor that inserts rows in parallel batches
	*</summary>
	*/
	internal class BatchInsertExecutor: ICommandHandler, IJobListener {

		private string primaryKey;
		private readonly RowData batchResults = new RowData();

		public string GetSheetRange() {
			return null;
		}

		/*<summary>
		* This is the entry point into this class.  It splits the rows to insert into
		* batches, runs the batches and assigns ids to the inserted rows.
		* <param name='context'> the context holding the connection and the query </param>
		*</summary>
		*/
		public void ExecuteInsert(ICommandContext context) {
			//do some housekeeping of the class vars
			ServiceConnection connection = (ServiceConnection)context.GetObject("connection");
			Query query = (Query)context.GetObject("query");

			SelectExpression select = query.GetTarget().GetSource();
			this.primaryKey = SheetUtils.GetPrimaryKey(connection);
		
			//inserting the primary key column is not supported
			if (SheetUtils.ContainsName(query.GetStatement().GetColumns(), this.primaryKey)) {
				// Ids come from sheet row positions, so callers may not supply the primary key
				// column.
				throw ErrorMessages2.CreateException("500", "Inserts with ID or Primary Key is not supported", new object[0]);
			}

			if (select != null)  {
				string selectText = select.GetText();
				QueryEngine engine = connection.GetEngine();

				IRowSource source = null;
				try {
					source = StringUtil.IsNullOrEmpty(selectText) ? null : engine.Execute(new SqlStatement(selectText));
				} catch (Exception e) {
					throw new DocsCommandException(ExceptionFormatter.Format(e));
				}

				//get the batch interval/size to use when sending data in
				int batchSize = StringUtil.ToInt(connection.GetProperty("BatchSize"), 200);
				//seed 200 as the default value.
				if (batchSize < 1) {
					// Zero, negative or unreadable sizes fall back to 200.
					batchSize = 200;
				}

				int position = 0;

				//build the result structure for the target table
				Result result = NodeHelper.BuildResult((IColumnSet)connection, query.GetTarget().GetName());

				//is the first row a header row?
				bool hasHeader = connection.GetBool("Header", true);
				this.AddMissingColumns(query, result, hasHeader);

				RowData[] allRows = BatchBuilder.CollectRows(source, new ValueRowBuilder(source, query, (IColumnSet)connection, result, true));
				int rowCount = allRows.Length;

				if (rowCount < batchSize) {
					// Fewer rows than the batch size shrink the single batch so no empty slots are
					// sent.
					batchSize = rowCount;
				}

				int batchCount = 0;

				RowData[] batch = new RowData[batchSize];

				//how many shreds do I need?
				int shredCount = (int)Math.Ceiling((double)rowCount/batchSize);

				//incremental batch process remaining rows
				bool hasRemainder = (rowCount - (batchSize*shredCount) == 0)?false:true;

				// MaxThreads bounds how many batches run at once; it defaults to 5.
				JobQueue queue = new JobQueue(this, StringUtil.ToInt(connection.GetProperty("MaxThreads"), 5));
				//chunk out the query
				try {
					foreach (RowData row in allRows) {
						batch[position] = row;

						position++;

						if (position == batchSize) {
							ICommandContext jobContext = new ContextFactory().Create();
							jobContext.SetObject("connection", connection);
							jobContext.SetObject("query", query);
							
							//pass on to thread the index of the batch that corresponds to this thread
							queue.Enqueue(new InsertBatchJob(jobContext, batch, batchCount + ""));
							
							batchCount++;
							position = 0;

							//reset the size of the shred for the last portion since chances are, its remaining elements won't fill into to the desired number of batch sizes desired
							if (hasRemainder && batchCount == shredCount-1) {
                                // Before the last batch the array is resized to the leftover, e.g.
                                // 450 - 2*200 = 50, so the loop still reaches position ==
                                // batchSize.
                                batchSize = rowCount - (batchCount * batchSize);
                            }

                            batch = new RowData[batchSize];
						}
					} //end for each

					// Waits until every enqueued batch has reported results through
					// OnJobCompleted; a failed batch also stores error rows, so the count still
					// completes.
					do {
						//give threads a chance to run
						try {
							System.Threading.Thread.Sleep(millisecondsTimeout: 100);
						} catch (System.Exception e) {
						}
					} while (this.batchResults.Size() < batchCount);
				} finally {
					// The queue is shut down even when enqueuing or waiting throws.
					queue.Shutdown();
				}

				// With no rows keys is empty and AssignIds writes an empty result.
				this.AssignIds(connection);
			} else {
				//get table name
                this.primaryKey = SheetUtils.GetPrimaryKey(connection);

				HttpRequest request = RowFactory.Create();
                request.SetParameters(context.GetParameters());
                context.RunCommand(new InsertCommand(BatchBuilder.BuildRows(query, this.primaryKey, "id")));
			}
		}

		/*<summary>
	 	* Assign sequential ids, counted from the first id returned by the inserts, to the
	 	* rows returned by every batch (none if no insert returned one) and write these rows
	 	* to the result.
		* <param name='connection'> the connection </param>
	 	*</summary>
		*/
		private void AssignIds(ServiceConnection connection) {
			string[] keys = StringUtil.GetKeys(this.batchResults);

			// Ids are sequential, one per row across all batches in key order, counted from the
			// first row that returned an id.
			int id = 0;
			bool found = false;
			int before = 0;
			foreach (string key in keys) {
				foreach (HttpRequest source in (ResultList<HttpRequest>)this.batchResults.Get(key)) {
					string value = source.GetValue("Id");
					if (!found && !StringUtil.IsNullOrEmpty(value)) {
						id = int.Parse(value) - before;
						found = true;
					}
					before++;
				}
			}
			ResultList<HttpRequest> rows = new ResultList<HttpRequest>();

            try {
                foreach (string key in keys) {
					foreach (HttpRequest source in (ResultList<HttpRequest>)this.batchResults.Get(key)) {
						HttpRequest row = RowFactory.Create();
                        row.SetDirty(true);
                        StringUtil.CopyValues(source, row, false);
                        if (found) {
                            row.SetValue("Id", StringUtil.IntToString(id++));
                        }
                        rows.Add(row);
                    }
                }
            } catch(System.Exception k) {
                throw new CommandException("500", StringUtil.GetMessage(k));
            }
			NodeHelper.WriteResults((ColumnDefinition[])null, connection.GetEngine(), rows);
		}

		 /*<summary>
	 	* This method adds the columns of the insert statement that are missing from the table
	 	* structure, keyed by their column index.
	 	* <param name='a'> the query holding the sql statement </param>
	 	* <param name='c'> the table structure </param>
	 	* <param name='d'> if the column doesn't exist, should we throw an exception and halt the query? </param>
	 	*</summary>
		*/
		private void AddMissingColumns(Query a, Result c, bool d) {
			Item n;
			string t;

			ItemEnumerator<Item> ad = a.GetStatement().GetColumns().GetItems();

			try
			{
				while (ad.MoveNext())
				{
					n = ad.Current;
					t = n.GetName();

					// Star items and columns already in the table are left as they are.
					if (!(c.HasColumn(t, t) || n is AllColumnsItem)) {
						if (d) {
							throw ErrorFactory.Create("400", "The column [{0}] does not exist", new object[] {t});
						}

						RowData k = new RowData();
						// The ordinal is the column letter's number plus one, matching the
						// minus-two shift used when the payload is built.
						k.Put("ordinal", "" + (RangeAddress.ColumnNameToNumber(t) + 1));
						c.AddColumn(new ColumnDefinition(new ColumnDefinition(t, 16, 255), k));
					}
				}
			} finally {
				if (ad != null) {
					((IDisposable)ad).Dispose();
				}
			}
		}

		public void OnRunStarted(IJobQueue queue) {
			//do nothing
		}

		public void OnRunStopped(IJobQueue queue) {
			//do nothing
		}

		public void OnRunCancelled(IJobQueue queue) {
			//do nothing
		}

		public void OnJobStarting(IJobQueue queue, JobBase job) {
			//do nothing
		}

		public void OnJobCompleted(IJobQueue queue, JobBase job) {
            // Keyed by batch index so the results of each batch stay grouped; the count of keys
            // ends the wait loop.
            this.batchResults.Put(job.GetBatchId(), ((InsertBatchJob)job).GetResults());
		}

		public void OnJobFailed(IJobQueue queue, JobBase job, System.Exception error) {
			//do nothing
		}
	}

	internal sealed class InsertBatchJob: JobBase, IAsyncJob {
		private RowData[] rows;
		private string batchId;
		private ICommandContext context;

		private readonly ResultList<HttpRequest> results = new ResultList<HttpRequest>();

		internal InsertBatchJob(ICommandContext context, RowData[] rows, string batchId) {
			this.rows = rows;
			this.context = context;
            this.batchId = batchId;
		}

		public ResultList<HttpRequest> GetResults() {
			return this.results;
		}

		public int GetRowCount() {
			return this.rows.Length;
		}

		public string GetBatchId() {
            return this.batchId;
		}

		public void ExecuteBatch(IJobQueue queue) {
			IColumnSet connection = (IColumnSet)this.context.GetObject("connection");

			CommandException error = null;

			try {
				BatchRunner runner = new BatchRunner(connection, this);
				runner.Run();

				if (runner.GetErrors().GetCount() > 0) {
					error = runner.GetErrors().GetAt(0);
				}
			} catch (System.Exception ex) {
				if (ex is CommandException) {
					error = (CommandException)ex;
				} else {
					error = new CommandException("500", StringUtil.GetMessage(ex));
				}
			}

			if (error != null) {
				if (connection.GetLogger() != null) {
					connection.GetLogger().Log(3, "500", error.GetMessage());
				}

				// On failure every row of the batch gets an error result, so the row count still
				// matches the input.
				for (int i = 0; i < this.GetRowCount(); i++) {
					HttpRequest row = RowFactory.Create();
					row.SetDirty(true);
					row.SetValue("Success", "false");
					row.SetValue("ErrorStatusCode", error.GetCode());
					row.SetValue("ErrorMessage", error.GetMessage());
					row.SetValue("ErrorDescription", error.GetMessage());
					row.SetValue("AffectedRows", "0");

					this.results.Add(row);
				}
			}
		}

		public void FetchRows() {
			HttpRequest request = RowFactory.Create();

			foreach (HttpRequest k in this.context.RunCommandRows(new InsertCommand(this.rows), request)) {
				this.results.Add(k);
			}
		}

		public IRowSink<HttpRequest> GetAsyncResult() {
			return null;
		}
	}
}
