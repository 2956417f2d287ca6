/*
 * Walks projects, datasets and tables chosen from settings or a three-part Id, then passes each
 * table's columns to WritePartitionRange. That method writes one row per table, for its first
 * column with a partition kind. INGESTION and DATE kinds run a MIN/MAX query through context.lW
 * and take the bounds from the result. RANGE kinds copy the bounds and interval from column
 * properties. The same settings object that selects the tables also carries each per-table query.
 */
namespace dbo200c {
	using System;

	internal class Tqk : Jq
	{
		/// <summary>
		/// Set from context at the start of PP and handed to WritePartitionRange.
		/// </summary>
		public fIf ejg;

		public string PV()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Both bounds of INGESTION and DATE ranges go through this one conversion, so RangeLow and
		/// RangeHigh share a format.
		/// </summary>
		private string FormatPartitionBound(string value)
		{
			string result = BA.T(value, "UNIX", true).Ae("u");
			return result;
		}

		/// <summary>
		/// Columns where DZ.Kn holds for other:partitionKind are skipped. After the first column
		/// with a kind, the row goes to context.iO().iA() and context.ij() is called, then the loop
		/// breaks, so each table gives at most one row.
		/// </summary>
		private void WritePartitionRange(fIf context, fvP settings, Nwq[] columns)
		{
			foreach (Nwq column in columns)
			{
				String kind = column.UQ("other:partitionKind");
				if (DZ.Kn(kind))
				{
					continue;
				}

				fvP row = context.iU();
				row.OY("Id", column.b() + "." + column.E() + "." + column.x());

				// INGESTION tables take their bounds from the _PARTITIONTIME pseudo column, not
				// from a named column, so column.o() is not used here.
				if (kind.Equals("INGESTION"))
				{
					// Get min - max dates and set range
					String query = "SELECT MIN(_PARTITIONTIME) AS minp, MAX(_PARTITIONTIME) AS maxp "
						+ " FROM `" + column.b() + "`.`" + column.E() + "`.`" + column.x()
						+ "` WHERE _PARTITIONTIME IS NOT NULL";
					settings.OY("UseLegacySQL", "false");
					settings.OY("Query", query);
					// The column's own project goes into settings only when DZ.Kn holds for the
					// current ProjectId value.
					if (DZ.Kn(settings.Kf("ProjectId")))
					{
						settings.OY("ProjectId", column.b());
					}
					if (DZ.Kn(settings.Kf("DatasetId")))
					{
						settings.OY("Datasetid", column.E());
					}
					// The query runs through context.lW with a new THo and the shared settings,
					// and minp and maxp are read from element 2 of the result.
					fvP tableRes = context.lW(new THo(), settings)[2];
					row.OY("RangeLow", FormatPartitionBound(tableRes.Kf("minp")));
					row.OY("RangeHigh", FormatPartitionBound(tableRes.Kf("maxp")));
					row.OY("DateResolution", column.UQ("other:partitionResolution"));
				}
				else if (kind.Equals("DATE"))
				{
					// The column name is put in backticks like the table parts, so unusual
					// characters in it stay within one identifier.
					String query = "SELECT MIN(`" + column.o() + "`) AS minp, MAX(`" + column.o() + "`) AS maxp "
						+ "FROM `" + column.b() + "`.`" + column.E() + "`.`" + column.x()
						+ "` WHERE `" + column.o() + "` IS NOT NULL";
					settings.OY("UseLegacySQL", "false");
					settings.OY("Query", query);
					if (DZ.Kn(settings.Kf("ProjectId")))
					{
						settings.OY("ProjectId", column.b());
					}
					if (DZ.Kn(settings.Kf("DatasetId")))
					{
						settings.OY("Datasetid", column.E());
					}

					// Get min - max dates and set range
					fvP tableRes = context.lW(new THo(), settings)[2];
					row.OY("RangeLow", FormatPartitionBound(tableRes.Kf("minp")));
					row.OY("RangeHigh", FormatPartitionBound(tableRes.Kf("maxp")));
					row.OY("DateResolution", column.UQ("other:partitionResolution"));
				}
				else if (kind.Equals("RANGE"))
				{
					// Set the range
					row.OY("RangeLow", column.UQ("other:partitionRangeMin"));
					row.OY("RangeHigh", column.UQ("other:partitionRangeMax"));
					row.OY("RangeInterval", column.UQ("other:partitionRangeInterval"));
				}

				// A kind other than INGESTION, DATE or RANGE still gets a row, holding only Id.
				context.iO().iA(row);
				context.ij();
				break;
			}
		}

		public void PP(fIf context)
		{
			ejg = context;
			vP connection = (vP)context.Ks("connection");

			// The table filter settings read here are the same object later passed to
			// WritePartitionRange, which adds each table's query to it.
			fvP settings = Tce.d(context, true);
			string projectId = settings.Kf("ProjectId");
			string datasetId = settings.Kf("DatasetId");
			string tableName = settings.Kf("TableName");
			string id = settings.Kf("Id");
			// An Id replaces all three separate settings. If DZ.hM gives other than three parts,
			// PP returns having written nothing.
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
			}
			else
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
					}
					else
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
										// Any failure here, including a failed MIN/MAX query
										// inside WritePartitionRange, is rethrown as Bu with a
										// columns message and ends the walk.
										WritePartitionRange(ejg, settings, connection.AC(table.r(), table.T(), table.k()));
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
