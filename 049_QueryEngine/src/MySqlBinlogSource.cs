/*
 * Serves MySQL binlog change capture. It checks once that the server has log_bin ON and
 * binlog_format ROW, then reads the binary log list and master status into a BinlogStatus cached
 * under a lowercased table key. GetBinlogFile and GetBinlogPosition turn that snapshot into keys
 * through CdcResultSet.BuildCdcKey, CompareOffset classifies a stored offset against it, and
 * RemoveStatus drops it so the next call queries again. CreateReader resolves the target table and
 * projected columns from the connection handle, parses the start file and position from the first
 * supplied value, and returns a CdcResultSet positioned there.
 */
namespace QueryEngine
{
	using System;
	using QueryEngine;

	internal class MySqlBinlogSource : ICdcSource
	{

		private MySqlDataProvider provider;

		private AdapterOptions options;

		/// <summary>
		/// Set only after both variable checks pass, so a failed check is retried on the next cache
		/// miss.
		/// </summary>
		private bool variablesChecked = false;

		/// <summary>
		/// Maps keys from BuildCacheKey to BinlogStatus snapshots.
		/// </summary>
		private HeaderCollection statusCache = new HeaderCollection();

		public MySqlBinlogSource(MySqlDataProvider provider, AdapterOptions options)
		{
			this.provider = provider;
			this.options = options;
		}

		/// <summary>
		/// Swallows disposal errors so that cleanup in a finally block cannot replace the exception
		/// already propagating.
		/// </summary>
		private void CloseQuietly(DataReaderWrapper reader, ConnectionHandle connection)
		{
			if (reader != null)
			{
				try
				{
					reader.Dispose();
				}
				catch (Exception)
				{
				}
			}
			if (connection != null)
			{
				try
				{
					connection.KU();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Lowercases each part and joins them with dots, including catalog and schema only when
		/// StringUtil.yv returns false for them. For example, ("Sales", "Dbo", "Orders") gives
		/// "sales.dbo.orders". The table is always required, since ToLower is called on it
		/// directly.
		/// </summary>
		private string BuildCacheKey(string catalog, string schema, string table)
		{
			TextBuilder builder = new TextBuilder();
			if (!StringUtil.yv(catalog))
			{
				builder.NV(catalog.ToLower()).NV(".");
			}
			if (!StringUtil.yv(schema))
			{
				builder.NV(schema.ToLower()).NV(".");
			}
			builder.NV(table.ToLower());
			string result = builder.ToString();
			return result;
		}

		public BinlogStatus GetBinlogStatus(string catalog, string schema, string table)
		{
			string text = this.BuildCacheKey(catalog, schema, table);
			// On a hit none of the queries below run, so the status reflects the moment it was
			// first fetched until RemoveStatus drops the key.
			if (!this.statusCache.ContainsKey(text))
			{
				BinlogStatus value = new BinlogStatus
				{
					Schema = schema,
					Table = table
				};
				DataReaderWrapper reader = null;
				if (!this.variablesChecked)
				{
					try
					{
						string sql = "show variables like '%log_bin%'";
						reader = this.provider.ExecuteSimpleQuery(sql, null);
						while (reader.Read())
						{
							string text2 = reader.GetStringByOrdinal(1);
							// Only the row whose name matches log_bin is checked, and any value
							// other than ON aborts.
							bool flag = StringUtil.Qn(text2, "log_bin");
							if (flag)
							{
								flag = !StringUtil.Qn(reader.GetStringByOrdinal(2), "ON");
								if (flag)
								{
									throw new Exception("The variable 'log_bin' is not enabled.");
								}
							}
						}
					}
					catch (Exception ex)
					{
						// The throws inside the try are caught here too, so every check failure
						// surfaces as a SinkException tagged [MySQL CDC].
						throw new SinkException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.vb(ex), ex);
					}
					finally
					{
						this.CloseQuietly(reader, null);
					}
					try
					{
						string sql = "show variables like '%binlog%'";
						reader = this.provider.ExecuteSimpleQuery(sql, null);
						while (reader.Read())
						{
							string text3 = reader.GetStringByOrdinal(1);
							bool flag2 = StringUtil.Qn(text3, "binlog_format");
							if (flag2)
							{
								flag2 = !StringUtil.Qn(reader.GetStringByOrdinal(2), "ROW");
								if (flag2)
								{
									throw new Exception("Only support 'binlog_format=ROW', current value is: " + reader.GetStringByOrdinal(2));
								}
							}
						}
					}
					catch (Exception ex2)
					{
						throw new SinkException("[MySQL CDC]", "Binlog variables check failed, error: " + StringUtil.vb(ex2), ex2);
					}
					finally
					{
						this.CloseQuietly(reader, null);
					}
					// Reached only if both checks completed without throwing.
					this.variablesChecked = true;
				}
				try
				{
					string sql = "show binary logs";
					reader = this.provider.ExecuteSimpleQuery(sql, null);
					while (reader.Read())
					{
						value.BinlogFiles.Add(reader.GetStringByOrdinal(1));
						value.FileSizes.Add(reader.GetStringByOrdinal(2));
					}
					// Rejecting an empty list guarantees that GetBinlogFile's GetAt(0) finds an
					// element.
					bool flag3 = value.BinlogFiles.CountItems() == 0;
					if (flag3)
					{
						throw new Exception("Binlog file list is empty.");
					}
				}
				catch (Exception ex3)
				{
					throw new SinkException("[MySQL CDC]", "Failed to get binlog file list, error: " + StringUtil.vb(ex3), ex3);
				}
				finally
				{
					this.CloseQuietly(reader, null);
				}
				try
				{
					string sql = "show master status";
					reader = this.provider.ExecuteSimpleQuery(sql, null);
					// Keeps the last row read; if no row comes back, BinlogFile and BinlogPos stay
					// null.
					while (reader.Read())
					{
						value.BinlogFile = reader.GetStringByOrdinal(1);
						value.BinlogPos = reader.GetStringByOrdinal(2);
					}
				}
				catch (Exception ex4)
				{
					throw new SinkException("[MySQL CDC]", "Failed to get Master Status, error: " + StringUtil.vb(ex4), ex4);
				}
				finally
				{
					this.CloseQuietly(reader, null);
				}
				// Reached only after all queries succeeded; any failure throws before this call,
				// so nothing is cached for the key.
				this.statusCache.C(text, value);
			}
			BinlogStatus result = (BinlogStatus)this.statusCache.M(text);
			return result;
		}

		public void HandleEvent(object sender, object args)
		{
		}

		public string GetBinlogFile(string catalog, string schema, string table)
		{
			BinlogStatus status = this.GetBinlogStatus(catalog, schema, table);
			// Points at the first listed binlog file at position "0".
			string result = CdcResultSet.BuildCdcKey(status.BinlogFiles.GetAt(0), "0");
			return result;
		}

		public string GetBinlogPosition(string catalog, string schema, string table)
		{
			BinlogStatus status = this.GetBinlogStatus(catalog, schema, table);
			string result = CdcResultSet.BuildCdcKey(status.BinlogFile, status.BinlogPos);
			return result;
		}

		public string GetPositionColumnName(string catalog, string schema, string table)
		{
			string result = "log_pos";
			return result;
		}

		/// <summary>
		/// Returns SecondaryIsolation for a null offset, and TertiaryIsolation when the offset
		/// equals the current file and position key. It returns DefaultIsolation when the offset's
		/// file name appears in the server's binlog list, and SecondaryIsolation otherwise. A
		/// non-null offset must be a string, or the cast below throws.
		/// </summary>
		public int CompareOffset(string catalog, string schema, string table, object offset)
		{
			bool flag = offset == null;
			int result;
			if (flag)
			{
				result = RealDbConnectionBase.SecondaryIsolation;
			}
			else
			{
				string a = this.GetBinlogPosition(catalog, schema, table);
				flag = a.Equals(offset);
				if (flag)
				{
					result = RealDbConnectionBase.TertiaryIsolation;
				}
				else
				{
					bool flag2 = false;
					string[] array = CdcResultSet.SplitFields((string)offset);
					// Field 1 of the split key holds the binlog file name, matching what
					// BuildCdcKey receives first.
					string b2 = array[1];
					BinlogStatus status = this.GetBinlogStatus(catalog, schema, table);
					Cursor2<string> enumerator = status.BinlogFiles.CreateEnumerator();
					try
					{
						while (enumerator.MoveNext())
						{
							string a2 = enumerator.Current;
							flag = b2.Equals(a2);
							if (!flag)
							{
								continue;
							}
							flag2 = true;
							break;
						}
					}
					finally
					{
						flag = (enumerator != null);
						if (flag)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					flag = flag2;
					if (flag)
					{
						result = RealDbConnectionBase.DefaultIsolation;
					}
					else
					{
						result = RealDbConnectionBase.SecondaryIsolation;
					}
				}
			}
			return result;
		}

		public virtual DbConnection2 CreateReader(ConnectionHandle handle, DataValueCollection values)
		{
			// The table named on the handle must resolve to exactly one TABLE match, or the reader
			// cannot be built.
			QueryField field = handle.Ke().k().Z().bs();
			MySqlDataProvider dataProvider = this.provider;
			string aj = field.GetSchemaName();
			string am = field.GetTableName();
			string ao = field.GetColumnName();
			string[] array = new string[1]
			{
				"TABLE"
			};
			CacheKey[] array2 = dataProvider.GetTables(aj, am, ao, array);
			bool flag = array2 == null || array2.Length != 1 || array2[0] == null;
			if (flag)
			{
				throw new SinkException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + field.GetQualifiedName());
			}
			field = new QueryField(array2[0].GetSchema(), array2[0].GetTable(), array2[0].GetColumn());
			ColumnMetadata[] array3 = null;
			ColumnMetadata[] array4 = this.provider.GetColumns(field.GetSchemaName(), field.GetTableName(), field.GetColumnName());
			ColumnList<ColumnBase> columns = handle.Ke().k().Z().bF();
			// With no columns array3 stays null. A single ColumnProjection takes all table
			// columns. Otherwise each named column is matched to table metadata by display name,
			// and an entry is left null if no match is found.
			bool flag2 = columns != null && columns.C() > 0;
			if (flag2)
			{
				flag2 = (columns.C() == 1 && columns.t(0) is ColumnProjection);
				if (flag2)
				{
					array3 = array4;
				}
				else
				{
					array3 = new ColumnMetadata[columns.C()];
					for (int i = 0; i < array3.Length; i++)
					{
						ColumnBase column = columns.t(i);
						flag2 = (column is ColumnProjection);
						if (flag2)
						{
							// A projection mixed with named columns is rejected, since the two
							// cannot be combined into one column list.
							throw new SinkException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + field.GetQualifiedName());
						}
						string a = column.h();
						for (int j = 0; j < array4.Length; j++)
						{
							ColumnMetadata metadata = array4[j];
							flag2 = StringUtil.Qn(metadata.GetDisplayName(), a);
							if (flag2)
							{
								array3[i] = metadata;
								break;
							}
						}
					}
				}
			}
			string text = null;
			// The first value must hold a non-empty string key carrying the start file and
			// position.
			flag2 = (values != null && values.C() != 0 && values.t(0) != null && !StringUtil.yv((string)values.t(0).a()));
			if (!flag2)
			{
				throw new SinkException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
			}
			text = (string)values.t(0).a();
			// Field 1 is the file name and field 2 the position, the same layout that
			// CompareOffset reads.
			string[] array5 = CdcResultSet.SplitFields(text);
			string text2 = array5[1];
			string text3 = array5[2];
			CdcResultSet resultSet = new CdcResultSet(this.provider, field, array3, array4);
			resultSet.SetBinlogPosition(0, text2, StringUtil.Qj(text3, 4));
			return resultSet;
		}

		public void RemoveStatus(string catalog, string schema, string table, object state)
		{
			// Dropping the cached snapshot makes the next GetBinlogStatus call query the server
			// again.
			string key = this.BuildCacheKey(catalog, schema, table);
			bool flag = this.statusCache.ContainsKey(key);
			if (flag)
			{
				this.statusCache.Remove(key);
			}
		}

		public bool SupportsResume()
		{
			bool result = true;
			return result;
		}

		public bool SupportsHeartbeat()
		{
			bool result = true;
			return result;
		}

		public bool SupportsOffsetCommit()
		{
			bool result = true;
			return result;
		}

		public void FlushPending()
		{
		}
	}
}
