/*
 * Emits one row per table describing its partition column. ro reads project, dataset and table
 * filters from the settings or from a combined Id, then lists the matching projects, datasets and
 * tables through the connection. It fetches each table's columns and passes them to
 * WritePartitionRow, which writes the row. A failure at any listing step is rethrown as PP with a
 * message naming that step.
 */
using System;
using System.Management;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
using System.Security;
using System.Security.Cryptography;
using System.Web;
using System.Runtime.CompilerServices;

namespace dbo230h
{
	internal class Exm : RO
	{
		/// <summary>
		/// The output sink that ro was last called with.
		/// </summary>
		public hmx C;
		
		public string Sp()
		{
			string result = "";
			return result;
		}
		
		private void WritePartitionRow(hmx output, SZu[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				SZu column = columns[i];
				// The first column whose other:partitionKind is not rejected by aa.SZ writes the
				// row and ends the loop. A table therefore yields at most one row, and none when
				// no column has a kind.
				string kind = column.xn("other:partitionKind");
				bool flag = !aa.SZ(kind);
				if (flag)
				{
					// Id joins the column's c(), v() and E() values with dots, for example p.d.t.
					output.Dx("Id", string.Concat(new string[]
					{
						column.c(),
						".",
						column.v(),
						".",
						column.E()
					}));
					output.Dx("ProjectId", column.c());
					output.Dx("DatasetId", column.v());
					output.Dx("TableName", column.E());
					output.Dx("ColumnName", column.O());
					output.Dx("ColumnType", SNE.X(column.I()));
					output.Dx("Kind", kind);
					output.Dx("RequireFilter", column.xn("other:partitionFilterReq"));
					output.ap();
					break;
				}
			}
		}
		
		public void ro(hmx output)
		{
			this.C = output;
			OC connection = (OC)output.Cx("connection");
			// Exu.I is applied to the settings before any value is read from them.
			Kqf settings = Exu.B(output, true);
			Exu.I(settings, null, null);
			string projectId = settings.Ca("DataProjectId");
			string datasetId = settings.Ca("DatasetId");
			string tableName = settings.Ca("TableName");
			string id = settings.Ca("Id");
			// A non-empty Id overrides the three separate filters and must split on dots into
			// exactly three parts. p.d.t sets project p, dataset d and table t, while p.d, or a
			// table name containing a dot, returns with no rows.
			bool flag = !aa.SZ(id);
			if (flag)
			{
				string[] parts = aa.BR(id, ".");
				flag = (parts.Length != 3);
				if (flag)
				{
					return;
				}
				projectId = parts[0];
				datasetId = parts[1];
				tableName = parts[2];
			}
			SlR<string> projects = new SlR<string>();
			// Without a project filter, every project the connection lists is scanned.
			flag = !aa.SZ(projectId);
			if (flag)
			{
				projects.Add(projectId);
			}
			else
			{
				try
				{
					SZG[] projectInfos = connection.fC();
					for (int i = 0; i < projectInfos.Length; i++)
					{
						SZG project = projectInfos[i];
						projects.Add(project.Q());
					}
				}
				catch (System.Exception ex)
				{
					throw new PP("GoogleBigQuery", "Failed to list projects: " + aa.KD(ex), ex);
				}
			}
			KKh<string> projectItems = projects.R();
			try
			{
				while (projectItems.MoveNext())
				{
					string currentProject = projectItems.get_Current();
					SlR<string> datasets = new SlR<string>();
					// Likewise, each project's datasets are listed when no dataset filter is set.
					flag = !aa.SZ(datasetId);
					if (flag)
					{
						datasets.Add(datasetId);
					}
					else
					{
						try
						{
							hqu[] datasetInfos = connection.fn(currentProject);
							for (int i = 0; i < datasetInfos.Length; i++)
							{
								hqu dataset = datasetInfos[i];
								datasets.Add(dataset.c());
							}
						}
						catch (System.Exception ex)
						{
							throw new PP("GoogleBigQuery", "Failed to list datasets: " + aa.KD(ex), ex);
						}
					}
					KKh<string> datasetItems = datasets.R();
					try
					{
						while (datasetItems.MoveNext())
						{
							string currentDataset = datasetItems.get_Current();
							SlR<hqi> tables = new SlR<hqi>();
							try
							{
								// The table filter is passed to the listing call when set;
								// otherwise null is passed.
								flag = aa.SZ(tableName);
								if (!flag)
								{
									hqi[] tableInfos = connection.yn(currentProject, currentDataset, tableName);
									for (int i = 0; i < tableInfos.Length; i++)
									{
										hqi value = tableInfos[i];
										tables.Add(value);
									}
								}
								else
								{
									hqi[] tableInfos = connection.yn(currentProject, currentDataset, null);
									for (int i = 0; i < tableInfos.Length; i++)
									{
										hqi value = tableInfos[i];
										tables.Add(value);
									}
								}
							}
							catch (System.Exception ex)
							{
								throw new PP("GoogleBigQuery", "Failed to list tables: " + aa.KD(ex), ex);
							}
							KKh<hqi> tableItems = tables.R();
							try
							{
								while (tableItems.MoveNext())
								{
									hqi table = tableItems.get_Current();
									try
									{
										// Columns are fetched per table using the listed table's
										// X(), c() and v(), and one failing table stops the whole
										// listing.
										this.WritePartitionRow(this.C, connection.yx(table.X(), table.c(), table.v()));
									}
									catch (System.Exception ex)
									{
										throw new PP("GoogleBigQuery", "Failed to list columns: " + aa.KD(ex), ex);
									}
								}
							}
							finally
							{
								if (tableItems != null)
								{
									((System.IDisposable)tableItems).Dispose();
								}
							}
						}
					}
					finally
					{
						if (datasetItems != null)
						{
							((System.IDisposable)datasetItems).Dispose();
						}
					}
				}
			}
			finally
			{
				if (projectItems != null)
				{
					((System.IDisposable)projectItems).Dispose();
				}
			}
		}
	}
}
