/*
 * Builds a listing of partitioned tables. VX reads the DataProjectId, DatasetId, TableName and Id
 * filters from the output's parameters. Where a filter is empty, it lists projects, then datasets
 * per project, then tables per dataset through the connection, and it loads each table's columns.
 * AddPartitionRow writes at most one row per table, describing the first column that carries
 * partition metadata. Any listing failure is rethrown as lj with a message naming the step that
 * failed.
 */
using System;

namespace dbo220V
{
	internal class aZn : dl
	{
		/// <summary>
		/// Output of the current VX call; it is set at the start of VX and receives every row.
		/// </summary>
		public kqR i;

		public aZn()
		{
		}

		public string uT()
		{
			string str = "";
			return str;
		}

		private void AddPartitionRow(kqR output, wxa[] columns)
		{
			for (int index = 0; index < columns.Length; index++)
			{
				wxa column = columns[index];
				// Columns without partitionKind metadata are skipped; the first column that has it
				// describes the table's partitioning.
				string kind = column.hh("other:partitionKind");
				if (Uv.QK(kind))
				{
					continue;
				}
				// Id joins r(), M() and H() with dots, so proj, ds and events give
				// "proj.ds.events", the same three-part form VX accepts as its Id filter.
				output.WR("Id", string.Concat(new string[] { column.r(), ".", column.M(), ".", column.H() }));
				output.WR("ProjectId", column.r());
				output.WR("DatasetId", column.M());
				output.WR("TableName", column.H());
				output.WR("ColumnName", column.x());
				output.WR("ColumnType", wej.E(column.o()));
				output.WR("Kind", kind);
				output.WR("RequireFilter", column.hh("other:partitionFilterReq"));
				output.gQ();
				// Stopping here means a table yields one row at most, and none if no column has a
				// partition kind.
				break;
			}
		}

		public void VX(kqR output)
		{
			this.i = output;
			vw connection = (vw)output.ea("connection");
			kdZ parameters = aZj.U(output, true);
			aZj.p(parameters, null, null);
			string projectId = parameters.nB("DataProjectId");
			string datasetId = parameters.nB("DatasetId");
			string tableName = parameters.nB("TableName");
			string id = parameters.nB("Id");
			// An Id such as "proj.ds.events" overrides the three separate filters; any other part
			// count, for example "proj.ds", ends the call with no rows.
			if (!Uv.QK(id))
			{
				string[] parts = Uv.Nu(id, ".");
				if (parts.Length != 3)
				{
					return;
				}
				projectId = parts[0];
				datasetId = parts[1];
				tableName = parts[2];
			}
			wia<string> projects = new wia<string>();
			// An empty project filter means every project the connection lists is searched.
			if (!Uv.QK(projectId))
			{
				projects.Add(projectId);
			}
			else
			{
				try
				{
					wxk[] projectList = connection.QQ();
					for (int index = 0; index < projectList.Length; index++)
					{
						projects.Add(projectList[index].N());
					}
				}
				catch (Exception exception)
				{
					throw new lj("GoogleBigQuery", string.Concat("Failed to list projects: ", Uv.Rx(exception)), exception);
				}
			}
			kog<string> projectEnumerator = projects.v();
			try
			{
				while (projectEnumerator.MoveNext())
				{
					string project = projectEnumerator.Current;
					wia<string> datasets = new wia<string>();
					// An empty dataset filter means every dataset of the current project is
					// searched.
					if (!Uv.QK(datasetId))
					{
						datasets.Add(datasetId);
					}
					else
					{
						try
						{
							wpa[] datasetList = connection.Ym(project);
							for (int index = 0; index < datasetList.Length; index++)
							{
								datasets.Add(datasetList[index].k());
							}
						}
						catch (Exception exception)
						{
							throw new lj("GoogleBigQuery", string.Concat("Failed to list datasets: ", Uv.Rx(exception)), exception);
						}
					}
					kog<string> datasetEnumerator = datasets.v();
					try
					{
						while (datasetEnumerator.MoveNext())
						{
							string dataset = datasetEnumerator.Current;
							wia<wpC> tables = new wia<wpC>();
							try
							{
								// A table-name filter is passed to FT; otherwise null requests
								// every table in the dataset.
								if (!Uv.QK(tableName))
								{
									wpC[] tableList = connection.FT(project, dataset, tableName);
									for (int index = 0; index < tableList.Length; index++)
									{
										tables.Add(tableList[index]);
									}
								}
								else
								{
									wpC[] tableList = connection.FT(project, dataset, null);
									for (int index = 0; index < tableList.Length; index++)
									{
										tables.Add(tableList[index]);
									}
								}
							}
							catch (Exception exception)
							{
								throw new lj("GoogleBigQuery", string.Concat("Failed to list tables: ", Uv.Rx(exception)), exception);
							}
							kog<wpC> tableEnumerator = tables.v();
							try
							{
								while (tableEnumerator.MoveNext())
								{
									wpC table = tableEnumerator.Current;
									try
									{
										// Columns are fetched with the table's k(), r() and M();
										// an exception here aborts the whole listing rather than
										// skipping the table.
										this.AddPartitionRow(this.i, connection.Fz(table.k(), table.r(), table.M()));
									}
									catch (Exception exception)
									{
										throw new lj("GoogleBigQuery", string.Concat("Failed to list columns: ", Uv.Rx(exception)), exception);
									}
								}
							}
							finally
							{
								if (tableEnumerator != null)
								{
									((IDisposable)tableEnumerator).Dispose();
								}
							}
						}
					}
					finally
					{
						if (datasetEnumerator != null)
						{
							((IDisposable)datasetEnumerator).Dispose();
						}
					}
				}
			}
			finally
			{
				if (projectEnumerator != null)
				{
					((IDisposable)projectEnumerator).Dispose();
				}
			}
		}
	}
}
