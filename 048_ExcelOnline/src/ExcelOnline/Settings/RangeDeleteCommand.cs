/*
 * Deletes worksheet rows by posting range delete requests with shift=up to the workbook REST
 * endpoint. DeleteRange calls Initialize first, which the later steps rely on for the request
 * node, sheet and workbook ids. A plain DELETE takes one id from the WHERE clause and deletes that
 * row. Otherwise DeleteQueryRows reads ids from the table the query names and deletes each run of
 * consecutive rows, highest first. It then writes one success row per id into LastResultInfo.
 */
using System;
using System.Linq;

namespace ExcelOnline.Settings
{
	internal class RangeDeleteCommand : WorkbookReader, IExecutor
	{
		/// <summary>
		/// Always returns null.
		/// </summary>
		public string GetEmptyValue()
		{
			string result = null;
			return result;
		}

		public void DeleteRange(ConnectorContext c)
		{
			this.Initialize(c);
			// A statement that targets an explicit range is rejected before any request is built.
			bool flag = this.UsedRange != null;
			if (flag)
			{
				throw ErrorMessages.CreateError("500", "[{0}] statement with range is not supported", new object[]
				{
					"DELETE"
				});
			}
			this.SetExternalToken(this.RequestNode, this.Sheet);
			// Without a b() part carrying an H() value, the target row comes from the WHERE
			// clause; with one, the ids are read in batch from a table.
			flag = (this.Query.b() == null || this.Query.b().H() == null);
			if (flag)
			{
				this.ColumnIdMap = this.SqlBuilder.BuildWhereValues();
				flag = this.ColumnIdMap.ContainsKey("id");
				int num;
				if (flag)
				{
					// The id value is parsed with ValueHelper.kc; a WHERE clause without id fails
					// instead.
					num = ValueHelper.kc((string)this.ColumnIdMap.t("id"));
				}
				else
				{
					throw ErrorMessages.CreateError("500", "[{0}] column is required in the WHERE clause in order to perform this operation", new object[]
					{
						"id"
					});
				}
				string text = this.BuildRowAddress(num);
				// shift=up makes the rows below the deleted range move up to fill the gap.
				string uri = this.GetDrivePath(null) + "/items/" + this.WorkbookId + "/workbook/worksheets/" + this.SheetId + "/Range(address='" + text + "')/delete?shift=up";
				this.RequestNode.FT("requesttype", "POST");
				this.RequestNode.FT("url", uri);
				this.Context.DK(new ODataRequestHandler(), this.RequestNode);
				this.hsg.t(c, 1);
			}
			else
			{
				try
				{
					this.DeleteQueryRows();
				}
				catch (Exception ex)
				{
					// Any failure in the batch path is rethrown as "Batch Delete failed." followed
					// by the original error's text.
					throw new ConnectorException("500", ValueHelper.mC("Batch {0} failed.", "Delete") + " " + ValueHelper.Wg(ex));
				}
			}
		}

		private void DeleteQueryRows()
		{
			string tempTableName = ((IExpression)this.Query.b().H()).u();
			gBV batch = this.Connection.FZ();
			global::RowData rows = batch.d(new SelectItem(tempTableName));
			bool flag = rows == null || rows.MD() == 0;
			if (!flag)
			{
				RowList<int> ids = new RowList<int>();
				while (rows.Ms())
				{
					// A row is read only when the id column index is above -1.
					flag = (rows.cI("id") > -1);
					if (flag)
					{
						int num = ValueHelper.kc(rows.cp(rows.cI("id")));
						ids.Add(num);
					}
				}
				// Ids are put in ascending order and then taken in reverse so deleting a block never
				// shifts rows still waiting to be deleted.
				int[] sortedIds = new int[ids.n()];
				for (int k = 0; k < sortedIds.Length; k++)
				{
					sortedIds[k] = ids.n(k);
				}
				Array.Sort(sortedIds);
				ids.Clear();
				foreach (int sortedId in sortedIds)
				{
					ids.Add(sortedId);
				}
				ids.Reverse();
				RowList<int> group = new RowList<int>();
				for (int i = 0; i < ids.n(); i++)
				{
					group.Add(ids.n(i));
					// A run closes at the last id or when the next id is not exactly one lower;
					// for ids 7,6,5,2 the first run closes at 5, since 5-1 is 4 and not 2, giving
					// rows A5 to 7, then 2 alone.
					flag = (i >= ids.n() - 1 || ids.n(i) - 1 != ids.n(i + 1));
					if (flag)
					{
						int startRow = group.n(group.n() - 1);
						int endRow = group.n(0);
						// The run's lowest row is the start and its highest the end; the last
						// column comes from the other:columncount property of the first field of
						// foo.
						this.SkipToken = string.Concat(new object[]
						{
							"range(address='A",
							startRow,
							":",
							RangeAddress.ToColumnLetters(int.Parse(this.foo.V(0).pU("other:columncount"))),
							endRow,
							"')"
						});
						string uri = this.GetDrivePath(null) + "/items/" + this.WorkbookId + "/workbook/worksheets/" + this.SheetId + "/" + this.SkipToken + "/delete?shift=up";
						this.RequestNode.FT("url", uri);
						this.RequestNode.FT("requesttype", "POST");
						this.Context.DK(new ODataRequestHandler(), this.RequestNode);
						group.Clear();
					}
				}
				// LastResultInfo is reset with a single Id field before the results are written.
				FieldDescriptor[] name = new FieldDescriptor[]
				{
					new FieldDescriptor("Id", 11, 7)
				};
				try
				{
					batch.Kn("LastResultInfo");
					batch.P(name);
				}
				catch (Exception ex)
				{
					throw new gpJ(ExceptionMessage.V(ex));
				}
				// Each id is reported as a success, in descending order, because the list was
				// reversed for deletion.
				for (int j = 0; j < ids.n(); j++)
				{
					RowData result = this.Context.aY();
					result.FT("Success", "True");
					result.FT("Id", ids.n(j) + "");
					try
					{
						batch.H("LastResultInfo", result);
						continue;
					}
					catch (Exception ex2)
					{
						throw new ConnectorException("", ExceptionMessage.V(ex2));
					}
				}
				try
				{
					// The source table is passed to Kn only after every delete request and result
					// row has gone through.
					batch.Kn(tempTableName);
				}
				catch (Exception ex3)
				{
					throw new ConnectorException("", ExceptionMessage.V(ex3));
				}
			}
		}

		private string BuildRowAddress(int c)
		{
			// With a header row, row 1 holds the header, so the id must be at least 2; without one
			// it must be at least 1.
			bool flag = (this.HasHeaderRow() && c < 2);
			if (flag)
			{
				throw ErrorMessages.CreateError("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to true.", new object[]
				{
					"2"
				});
			}
			flag = (c < 1);
			if (flag)
			{
				throw ErrorMessages.CreateError("500", "[Id] column must be an integer value greater than [{0}] when header connection property is set to false.", new object[]
				{
					"1"
				});
			}
			// For id 5 this yields "A5:" plus the column letters for the translator's column
			// count, then "5", covering that whole row.
			return string.Concat(new object[]
			{
				"A",
				c,
				":",
				RangeAddress.ToColumnLetters(this.SqlBuilder.GetColumnCount()),
				c
			});
		}
	}
}
