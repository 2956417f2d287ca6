/*
 * Writes one row per partitioned table into a ConnectionContext. LoadSchema narrows the search
 * with DataProjectId, DatasetId, TableName or a three-part Id. It lists projects, datasets and
 * tables through the connection only where no filter value is given, then fetches each table's
 * columns and passes them to WritePartitionRows. Each listing step wraps its failure in a
 * BigQueryException that names the step, and each cursor is disposed in a finally block. The
 * context given to LoadSchema is kept in properties, and WritePartitionRows writes into it.
 */
using System;
using System.CodeDom.Compiler;
using System.Configuration.Provider;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using BigQueryConnector;
using ZU;
using mj;
using rq;
using z;

namespace BigQueryConnector
{
	internal class BigQuerySchemaLoader : IBigQueryActivity
	{
		public ConnectionContext properties;

		/// <summary>
		/// Always returns the empty string.
		/// </summary>
		public string GetCatalogName()
		{
			string result = "";
			return result;
		}

		/// <summary>
		/// Only the first column with a non-empty other:partitionKind produces a row, and the loop
		/// then stops. A table therefore yields at most one row, and a table without such a column
		/// yields none.
		/// </summary>
		private void WritePartitionRows(ConnectionContext target, ColumnRecord[] columns)
		{
			ColumnRecord[] array = columns;
			for (int i = 0; i < array.Length; i++)
			{
				ColumnRecord column = array[i];
				string text = column.iK("other:partitionKind");
				bool flag = !StringUtils.bJ(text);
				if (flag)
				{
					ConnectionContext row = target;
					// The Id joins project, dataset and table with dots, the same three-part form
					// LoadSchema splits when an Id filter is given.
					string name = "Id";
					string[] array2 = new string[5];
					array2[0] = column.G();
					array2[1] = ".";
					array2[2] = column.c();
					array2[3] = ".";
					array2[4] = column.I();
					row.BZ(name, string.Concat(array2));
					target.BZ("ProjectId", column.G());
					target.BZ("DatasetId", column.c());
					target.BZ("TableName", column.I());
					target.BZ("ColumnName", column.Q());
					target.BZ("ColumnType", ColumnNameUtil.y(column.U()));
					target.BZ("Kind", text);
					target.BZ("RequireFilter", column.iK("other:partitionFilterReq"));
					// YF() is called once, after every field of the row has been set.
					target.YF();
					break;
				}
			}
		}

		public void LoadSchema(ConnectionContext context)
		{
			// properties must be set before the loops run, because each table's rows are written
			// into it.
			this.properties = context;
			ConnectionCore connection = (ConnectionCore)context.qM("connection");
			ConfigRecord args = BigQueryCommand.CreateArguments(context, true);
			BigQueryCommand.ApplyDefaults(args, null, null);
			string text = args.qV("DataProjectId");
			string text2 = args.qV("DatasetId");
			string text3 = args.qV("TableName");
			string text4 = args.qV("Id");
			// An Id overrides the separate filters: "p.d.t" sets project p, dataset d and table t,
			// while "p.d" or "a.b.c.d" split into a part count other than three and return with no
			// rows written.
			bool flag = !StringUtils.bJ(text4);
			if (flag)
			{
				string[] array = StringUtils.lv(text4, ".");
				flag = (array.Length != 3);
				if (flag)
				{
					return;
				}
				text = array[0];
				text2 = array[1];
				text3 = array[2];
			}
			ConditionBatch<string> projects = new ConditionBatch<string>();
			// With a project filter only that project is searched; otherwise every project from
			// Sa() is searched, and a failure there becomes "Failed to list projects".
			bool flag2 = !StringUtils.bJ(text);
			if (flag2)
			{
				projects.Add(text);
			}
			else
			{
				try
				{
					ProjectInfo[] array2 = connection.Sa();
					for (int i = 0; i < array2.Length; i++)
					{
						ProjectInfo project = array2[i];
						projects.Add(project.r());
					}
				}
				catch (Exception ex)
				{
					throw new BigQueryException("GoogleBigQuery", "Failed to list projects: " + StringUtils.sA(ex), ex);
				}
			}
			SetCursor<string> projectCursor = projects.N();
			try
			{
				while (projectCursor.MoveNext())
				{
					string current = projectCursor.Current;
					ConditionBatch<string> datasets = new ConditionBatch<string>();
					// Datasets are listed per project, so without a dataset filter each project
					// costs one Si() call.
					flag2 = !StringUtils.bJ(text2);
					if (flag2)
					{
						datasets.Add(text2);
					}
					else
					{
						try
						{
							DatasetInfo[] array3 = connection.Si(current);
							for (int j = 0; j < array3.Length; j++)
							{
								DatasetInfo dataset = array3[j];
								datasets.Add(dataset.s());
							}
						}
						catch (Exception ex)
						{
							throw new BigQueryException("GoogleBigQuery", "Failed to list datasets: " + StringUtils.sA(ex), ex);
						}
					}
					SetCursor<string> datasetCursor = datasets.N();
					try
					{
						while (datasetCursor.MoveNext())
						{
							string current2 = datasetCursor.Current;
							ConditionBatch<TableIdentity> tables = new ConditionBatch<TableIdentity>();
							try
							{
								// The table name filter is passed to Rn when set and null
								// otherwise; both branches collect every identity returned.
								flag2 = !StringUtils.bJ(text3);
								if (flag2)
								{
									TableIdentity[] array4 = connection.Rn(current, current2, text3);
									for (int k = 0; k < array4.Length; k++)
									{
										TableIdentity item = array4[k];
										tables.Add(item);
									}
								}
								else
								{
									TableIdentity[] array5 = connection.Rn(current, current2, null);
									for (int l = 0; l < array5.Length; l++)
									{
										TableIdentity item = array5[l];
										tables.Add(item);
									}
								}
							}
							catch (Exception ex)
							{
								throw new BigQueryException("GoogleBigQuery", "Failed to list tables: " + StringUtils.sA(ex), ex);
							}
							SetCursor<TableIdentity> tableCursor = tables.N();
							try
							{
								while (tableCursor.MoveNext())
								{
									TableIdentity current3 = tableCursor.Current;
									// This catch also covers exceptions thrown by
									// WritePartitionRows, which surface as "Failed to list
									// columns".
									try
									{
										this.WritePartitionRows(this.properties, connection.Ru(current3.X(), current3.y(), current3.p()));
									}
									catch (Exception ex)
									{
										throw new BigQueryException("GoogleBigQuery", "Failed to list columns: " + StringUtils.sA(ex), ex);
									}
								}
							}
							finally
							{
								flag2 = (tableCursor != null);
								if (flag2)
								{
									((IDisposable)tableCursor).Dispose();
								}
							}
						}
					}
					finally
					{
						flag2 = (datasetCursor != null);
						if (flag2)
						{
							((IDisposable)datasetCursor).Dispose();
						}
					}
				}
			}
			finally
			{
				flag2 = (projectCursor != null);
				if (flag2)
				{
					((IDisposable)projectCursor).Dispose();
				}
			}
		}
	}
}
