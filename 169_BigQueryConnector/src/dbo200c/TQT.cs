/*
 * Walks projects, datasets and tables, and for each table passes its columns to
 * WritePartitionColumn. That method writes the first column with a partition kind to the context.
 * PP reads ProjectId, DatasetId and TableName from settings, which a three-part Id replaces. When
 * DZ.Kn holds for the project or dataset, the values come from connection.Dj() or connection.DP().
 * Each stage's failure is wrapped in Bu, which ends the whole walk.
 */
namespace dbo200c {
	using System;

	internal class TqT : Jq
	{
		/// <summary>
		/// Set from context at the start of PP and passed to WritePartitionColumn.
		/// </summary>
		public fIf c;

		public string PV()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Columns where DZ.Kn holds for other:partitionKind are skipped. The break after
		/// context.ij() means each table gives at most one row, from its first column that has a
		/// kind.
		/// </summary>
		private void WritePartitionColumn(fIf context, Nwq[] columns)
		{
			foreach (Nwq column in columns)
			{
				String kind = column.UQ("other:partitionKind");
				if (DZ.Kn(kind))
				{
					continue;
				}

				// Id joins b(), E() and x() with dots, the same three-part shape PP reads from the
				// Id setting.
				context.lQ("Id", column.b() + "." + column.E() + "." + column.x());
				context.lQ("ProjectId", column.b());
				context.lQ("DatasetId", column.E());
				context.lQ("TableName", column.x());
				context.lQ("ColumnName", column.o());
				// ColumnType is the result of ZD.T on w(), not w() itself.
				context.lQ("ColumnType", ZD.T(column.w()));
				context.lQ("Kind", kind);
				context.lQ("RequireFilter", column.UQ("other:partitionFilterReq"));
				context.ij();
				break;
			}
		}

		public void PP(fIf context)
		{
			c = context;
			vP connection = (vP)context.Ks("connection");

			fvP settings = Tce.d(context, true);
			String projectId, datasetId, tableName;
			projectId = settings.Kf("ProjectId");
			datasetId = settings.Kf("DatasetId");
			tableName = settings.Kf("TableName");

			// An Id replaces all three separate settings. If DZ.hM gives other than three parts,
			// PP returns having written nothing.
			String id = settings.Kf("Id");
			if (!DZ.Kn(id))
			{
				// <FQName> - 3 parts - Project.DataSet.Table
				String[] nameparts = DZ.hM(id, ".");
				if (nameparts.Length != 3)
				{
					return;
				}
				projectId = nameparts[0];
				datasetId = nameparts[1];
				tableName = nameparts[2];
			}

			Nkw<string> projectList = new Nkw<string>();

			// When DZ.Kn holds for projectId, every value from connection.Dj() is walked;
			// otherwise only projectId is.
			if (DZ.Kn(projectId))
			{
				try
				{
					Nwc[] projects = connection.Dj();
					foreach (Nwc projectInfo in projects)
					{
						projectList.Add(projectInfo.v());
					}
				}
				catch (Exception ex)
				{
					throw new Bu("GoogleBigQuery", "Failed to list projects: " + DZ.dO(ex), ex);
				}
			} else
			{
				projectList.Add(projectId);
			}
			fwL<string> projectEnumerator = projectList.d();
			try
			{
				while (projectEnumerator.MoveNext())
				{
					string project = projectEnumerator.Current;

					Nkw<string> dsList = new Nkw<string>();
					if (DZ.Kn(datasetId))
					{
						try
						{
							NJH[] datasets = connection.DP(project);
							foreach (NJH datasetInfo in datasets)
							{
								dsList.Add(datasetInfo.m());
							}
						}
						catch (Exception ex)
						{
							throw new Bu("GoogleBigQuery", "Failed to list datasets: " + DZ.dO(ex), ex);
						}
					} else
					{
						dsList.Add(datasetId);
					}
					fwL<string> datasetEnumerator = dsList.d();
					try
					{
						while (datasetEnumerator.MoveNext())
						{
							string dataset = datasetEnumerator.Current;

							Nkw<NeN> tableList = new Nkw<NeN>();
							try
							{
								// A table name is passed to As when DZ.Kn does not hold for it;
								// otherwise As gets null.
								if (!DZ.Kn(tableName))
								{
									NeN[] tables = connection.As(project, dataset, tableName);
									foreach (NeN found in tables)
									{
										tableList.Add(found);
									}
								}
								else
								{
									NeN[] tables = connection.As(project, dataset, null);
									foreach (NeN found in tables)
									{
										tableList.Add(found);
									}
								}
							} catch (Exception ex)
							{
								throw new Bu("GoogleBigQuery", "Failed to list tables: " + DZ.dO(ex), ex);
							}

							fwL<NeN> tableEnumerator = tableList.d();
							try
							{
								while (tableEnumerator.MoveNext())
								{
									NeN table = tableEnumerator.Current;
									try
									{
										// Columns come from connection.AC with the table's r(),
										// T() and k(). A failure there or in WritePartitionColumn
										// is rethrown as Bu and stops all further tables.
										WritePartitionColumn(c, connection.AC(table.r(), table.T(), table.k()));
									}
									catch (Exception ex)
									{
										throw new Bu("GoogleBigQuery", "Failed to list columns: " + DZ.dO(ex), ex);
									}
								}
							}
							finally
							{
								if (tableEnumerator != null)
								{
									tableEnumerator.Dispose();
								}
							}
						}
					}
					finally
					{
						if (datasetEnumerator != null)
						{
							datasetEnumerator.Dispose();
						}
					}
				}
			}
			finally
			{
				if (projectEnumerator != null)
				{
					projectEnumerator.Dispose();
				}
			}
		}
	}
}
