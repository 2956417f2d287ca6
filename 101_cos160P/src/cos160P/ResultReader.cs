/*
 * Serves rows of a cached query result through the DataReaderBase surface. The constructor splits
 * incoming items into leading schema rows and data rows and builds a schema DataTable from them.
 * It then derives one ColumnInfo2 per schema row. MoveNext walks the current page and asks the
 * connection for further pages. GetValue resolves each column from a formula source, a constant, a
 * vector position or an ordinal-named attribute, then converts it to the column type. keyIndex and
 * columnSources are filled while the schema is built and read when the columns are set up.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using cos160P;
namespace cos160P
{
	internal class ResultReader : DataReaderBase
	{
		private CacheConnection connection;
		private System.Data.DataTable schemaTable = null;
		private List<HOT> rows = null;
		private System.Int32 position = -1;
		/// <summary>
		/// Rises on every MoveNext call across all pages, including the call that returns false;
		/// GetValue compares it with maxResults.
		/// </summary>
		private System.Int32 readCount = 0;
		/// <summary>
		/// Next ordinal that AddSchemaRow assigns, and the key under which a column source is
		/// stored just before its row is added.
		/// </summary>
		private System.Int32 columnCount = 0;
		private System.String culture = "";
		private ColumnInfo2[] columns = null;
		private HOT currentRow = null;
		private System.Collections.Hashtable keyIndex = new System.Collections.Hashtable();
		private List<System.String> addedColumnNames = new List<String>();
		private EntityMap<System.Int32, System.Object> columnSources = new EntityMap<System.Int32, System.Object>();
		public ResultReader(List<HOT> items, DatabaseInfo info, CacheConnection owner)
		{
			this.connection = owner;
			// culture is read before LoadRows because schema building converts attribute text with
			// it. LoadRows must run before InitColumns, which reads schemaTable, keyIndex and
			// columnSources.
			this.culture = owner.GetProperty("culture");
			this.LoadRows(items, info);
			this.InitColumns(info.bds);
		}
		public override DataTable GetScriptSchema()
		{
			DataTable result = this.schemaTable;
			return result;
		}
		/// <summary>
		/// Needs a row made current by MoveNext. The trial check runs first: with maxResults 10,
		/// reads 1 to 10 return real values, and from the 11th read on a restricted column returns
		/// the placeholder.
		/// </summary>
		public override object GetValue(System.Int32 ordinal)
		{
			ColumnInfo2 column = this.columns[ordinal];
			if (column.isTrialRestricted && this.readCount > this.connection.maxResults)
			{
				return "N/A-Trial Version";
			}
			// The first enabled source wins, in this order: tableField evaluated on the row,
			// formulaField's constant text x, a vector position, then the attribute named by the
			// ordinal's digits (ordinal 3 reads attribute "3").
			System.String text = null;
			if (column.tableField != null && column.isFormulaEnabled)
			{
				text = column.tableField.P(this.currentRow);
			}
			else
			{
				if (column.formulaField != null && column.isFieldEnabled)
				{
					text = column.formulaField.x;
				}
				else
				{
					if (((ColumnProxy)((System.Object)this.currentRow)).IsVectorItem())
					{
						System.Collections.ArrayList values = ((ColumnProxy)((System.Object)this.currentRow)).GetValues();
						if (column.vectorIndex > -1 && column.vectorIndex < values.Count)
						{
							text = (System.String)values[column.vectorIndex];
						}
					}
					else
					{
						text = this.currentRow.GetAttr(ordinal.ToString());
					}
				}
			}
			object result = ParameterResolver.q(text, column.dataType, this.culture);
			return result;
		}
		public override System.Boolean HasCurrent()
		{
			System.Boolean result = this.currentRow != null;
			return result;
		}
		public override System.Boolean MoveNext()
		{
			if (this.rows == null)
			{
				return false;
			}
			// Both counters rise before the bounds check.
			this.position++;
			this.readCount++;
			if (this.position < this.rows.Count)
			{
				this.currentRow = this.rows[this.position];
				return true;
			}
			if (base.E != null)
			{
				this.rows = (List<HOT>)this.connection.GetNextPage(this);
				if (this.rows.Count > 0)
				{
					// A vector page carries its own key layout, so keyIndex is replaced and every
					// column is remapped before any value is read.
					if (((ColumnProxy)((System.Object)this.rows[0])).IsVectorItem())
					{
						this.SetKeyIndex(((ColumnProxy)((System.Object)this.rows[0])).GetKeyIndex());
					}
					this.position = 0;
					this.currentRow = this.rows[this.position];
					this.RefreshVectorIndexes();
					return true;
				}
			}
			// With no further page, currentRow is cleared and HasCurrent turns false.
			this.currentRow = null;
			return false;
		}
		private void SetKeyIndex(System.Collections.Hashtable index)
		{
			this.keyIndex = index;
		}
		public override void Close()
		{
			this.rows = null;
			this.schemaTable = null;
			this.position = -1;
			this.currentRow = null;
		}
		public override System.Boolean GetHasRows()
		{
			System.Boolean result = this.rows.Count > 0;
			return result;
		}
		public override System.Int32 GetResultCount()
		{
			// Counts only the page now held, because MoveNext replaces rows with each new page.
			System.Int32 result = this.rows.Count;
			return result;
		}
		private void LoadRows(List<HOT> items, DatabaseInfo info)
		{
			System.String tValue = this.connection.GetMetaValue("ResultsIncludeSchema");
			this.rows = new List<HOT>();
			List<HOT> list = new List<HOT>();
			System.Boolean flag = true;
			// Marked items count as schema rows only while they lead the list; once a data row
			// appears, every later item is data. Items [S, S, D, S] give two schema rows and two
			// data rows.
			foreach (HOT current in items)
			{
				if (flag && current.GetAttr(ResultReader.SchemaMarkerAttribute) != null)
				{
					list.Add(current);
				}
				else
				{
					flag = false;
					this.rows.Add(current);
				}
			}
			if (this.rows.Count > 0 && ((ColumnProxy)((System.Object)this.rows[0])).IsVectorItem())
			{
				this.SetKeyIndex(((ColumnProxy)((System.Object)this.rows[0])).GetKeyIndex());
			}
			System.String tableName = null;
			if (items.Count > 0)
			{
				// The table name comes from the first item, which may be a schema row.
				tableName = items[0].GetAttr("TableName");
			}
			List<HOT> metadata = (List<HOT>)this.connection.BuildColumnRows(tableName, (RowList<HOT>)list, false);
			// A value of ColumnsOnly, in any case, together with a parsed statement limits the
			// schema to the selected columns; otherwise every metadata column is listed.
			if (tValue.Equals("ColumnsOnly", System.StringComparison.OrdinalIgnoreCase) && info.bds != null)
			{
				this.schemaTable = this.BuildSelectedSchema(info, metadata);
			}
			else
			{
				this.schemaTable = this.BuildSchema(metadata);
			}
		}
		private void InitColumns(QueryBase query)
		{
			System.String text = "";
			if (query != null)
			{
				text = query.l.ToLower();
			}
			System.Int32 count = this.schemaTable.Rows.Count;
			// columns[i] comes from schema row i, so GetValue ordinals match schema rows and
			// columnSources keys.
			this.columns = new ColumnInfo2[count];
			for (System.Int32 num = 0; num < count; num++)
			{
				System.Data.DataRow dataRow = this.schemaTable.Rows[num];
				System.Type type = dataRow["DataType"] as System.Type;
				System.Boolean @bool = (System.Boolean)dataRow["IsKey"];
				ColumnInfo2 column = new ColumnInfo2();
				column.columnName = (System.String)dataRow["ColumnName"];
				column.baseColumnName = (System.String)dataRow["BaseColumnName"];
				column.isTrialRestricted = (this.connection.isTruncated && type == typeof(System.String) && !@bool);
				column.dataType = type;
				// A null entry fails the is test and casts to a null ConstantSpec, which leaves
				// both sources null; only then does the key-index lookup below set a vector
				// position.
				if (this.columnSources.N(num) is ColumnSource)
				{
					column.tableField = (ColumnSource)this.columnSources.N(num);
					// Computed sources are enabled when OperationRegistry is not initialized or
					// the lowered statement name starts with sys_. A formula named SCOPE_IDENTITY
					// is always enabled.
					column.isFormulaEnabled = (!OperationRegistry.IsInitialized || text.StartsWith("sys_"));
					if (column.tableField != null)
					{
						column.isFormulaEnabled |= column.tableField.y().V.Equals("SCOPE_IDENTITY");
					}
				}
				else
				{
					column.formulaField = (ConstantSpec)this.columnSources.N(num);
					column.isFieldEnabled = (!OperationRegistry.IsInitialized || text.StartsWith("sys_"));
				}
				if (column.formulaField == null && column.tableField == null && this.keyIndex != null)
				{
					if (this.keyIndex.ContainsKey(column.baseColumnName.ToLower()))
					{
						column.vectorIndex = (System.Int32)this.keyIndex[column.baseColumnName.ToLower()];
					}
					else
					{
						if (this.keyIndex.ContainsKey(column.baseColumnName))
						{
							column.vectorIndex = (System.Int32)this.keyIndex[column.baseColumnName];
						}
					}
				}
				this.columns[num] = column;
			}
		}
		private void RefreshVectorIndexes()
		{
			// Resets every vectorIndex to -1 and remaps it from the current keyIndex, so a column
			// absent from the new keys reads as null text; the exact name is tried before the
			// lower-case one.
			ColumnInfo2[] array = this.columns;
			for (System.Int32 i = 0; i < array.Length; i++)
			{
				ColumnInfo2 column = array[i];
				column.vectorIndex = -1;
				if (column.formulaField == null && column.tableField == null && this.keyIndex != null)
				{
					if (this.keyIndex.Contains(column.baseColumnName))
					{
						column.vectorIndex = (System.Int32)this.keyIndex[column.baseColumnName];
					}
					else
					{
						if (this.keyIndex.Contains(column.baseColumnName.ToLower()))
						{
							column.vectorIndex = (System.Int32)this.keyIndex[column.baseColumnName.ToLower()];
						}
					}
				}
			}
		}
		private System.Data.DataTable BuildSelectedSchema(DatabaseInfo info, List<HOT> metadata)
		{
			System.Data.DataTable dataTable = new System.Data.DataTable();
			for (System.Int32 num = 0; num < SchemaHelper.ColumnNames.Length; num++)
			{
				System.Data.DataColumn column = new System.Data.DataColumn(SchemaHelper.ColumnNames[num], SchemaHelper.ColumnTypes[num]);
				dataTable.Columns.Add(column);
			}
			// Id is the primary key and AddSchemaRow writes the column name into it, so adding the
			// same name twice makes DataTable reject the row.
			dataTable.PrimaryKey = new System.Data.DataColumn[]
			{
				dataTable.Columns["Id"]
			};
			// Only an ExternalTable statement adds rows; any other kind gets the schema columns
			// and no rows.
			if (info.bds is ExternalTable)
			{
				// A lone * selection copies every metadata column under its own name, but only
				// when bdb is null or its M() is below 1.
				if (info.bds.bcz.Count == 1 && info.bds.bcz[0].c.Equals("*"))
				{
					HOT hot = null;
					if (info.bds.bdb == null || info.bds.bdb.M() < 1)
					{
						for (System.Int32 num = 0; num < metadata.Count; num++)
						{
							hot = metadata[num];
							System.String attr = hot.GetAttr("ColumnName");
							this.AddSchemaRow(attr, attr, dataTable, hot);
						}
					}
				}
				else
				{
					using (ColumnEnumerator<ColumnDef> enumerator = info.bds.bcz.t())
					{
						while (enumerator.MoveNext())
						{
							ColumnDef current = enumerator.Current;
							if (current.B == ColumnFlags._Column)
							{
								ConstantSpec fG = this.connection.GetCachedProcedure(current.T);
								if (fG != null)
								{
									// The type is inferred from the constant: a double whose text
									// parses as int becomes int (42) and otherwise double (4.2); a
									// boolean becomes bool; anything else stays string.
									System.String text = "string";
									if (fG.bdu == ConstantKind.EXLDoubleType)
									{
										System.Int32 num2 = -1;
										if (int.TryParse(fG.x, out num2))
										{
											text = "int";
										}
										else
										{
											text = "double";
										}
									}
									else
									{
										if (fG.bdu == ConstantKind.EXLBooleanType)
										{
											text = "bool";
										}
									}
									HOT attrs = SchemaHelper.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), info.bds.l, current.c, dataTable.Rows.Count - 1, text, false, false);
									// The source is stored under columnCount before AddSchemaRow
									// increments it, so its key equals the ordinal of the row
									// being added.
									this.columnSources.W(this.columnCount, fG);
									this.AddSchemaRow(current.T, current.c, dataTable, attrs);
								}
							}
							else
							{
								if (current.B == ColumnFlags._Measure)
								{
									ColumnSource mM = this.connection.GetCachedTableMeta(current.T);
									if (mM != null)
									{
										FormulaInfo mF = mM.y();
										// These defaults are passed on unless a NumericFormula
										// supplies Y above 0 or bca of 0 or more.
										System.String tValue = "2000";
										System.String tValue2 = 6.ToString();
										System.Boolean tValue3 = false;
										if (mF is NumericFormula)
										{
											NumericFormula tH = (NumericFormula)((System.Object)mF);
											if (tH.Y > 0)
											{
												tValue = tH.Y.ToString();
											}
											if (tH.bca >= 0)
											{
												tValue2 = tH.bca.ToString();
											}
											// IsKey is copied from an already added schema row
											// named like the formula's first key column, ignoring
											// case. With no match it stays false; with several
											// matches the last one wins.
											ColumnDef keyColumn = mM.N.R().s(0);
											foreach (System.Data.DataRow dataRow in dataTable.Rows)
											{
												if (System.String.Compare((System.String)dataRow["ColumnName"], keyColumn.c, true) == 0)
												{
													tValue3 = (System.Boolean)dataRow["IsKey"];
												}
											}
										}
										HOT attrs = SchemaHelper.BuildColumnRow(this.connection.GetCatalogName(), this.connection.GetSchemaName(), info.bds.l, current.c, tValue, dataTable.Rows.Count - 1, mF.c, tValue3, false, null, "This column is automatically generated and maps to the formula " + mF.V, null, tValue2, false, null, false);
										this.columnSources.W(this.columnCount, mM);
										this.AddSchemaRow(current.T, current.c, dataTable, attrs);
									}
								}
								else
								{
									// A plain column takes the first metadata entry whose
									// ColumnName matches current.c, ignoring case; with no match
									// the column is left out.
									for (System.Int32 num = 0; num < metadata.Count; num++)
									{
										HOT hot = metadata[num];
										if (System.String.Compare(hot.GetAttr("ColumnName"), current.c, true) == 0)
										{
											// current.T gets the vector position of current.c,
											// looked up lower-case first and then as given. An
											// unknown name gets the next index, so with {a:0, b:1}
											// it receives 2.
											if (!this.keyIndex.ContainsKey(current.T))
											{
												if (this.keyIndex.ContainsKey(current.c.ToLower()))
												{
													this.keyIndex.Add(current.T, this.keyIndex[current.c.ToLower()]);
												}
												else
												{
													if (this.keyIndex.ContainsKey(current.c))
													{
														this.keyIndex.Add(current.T, this.keyIndex[current.c]);
													}
													else
													{
														this.keyIndex.Add(current.T, this.keyIndex.Count);
													}
												}
											}
											this.AddSchemaRow(current.T, current.c, dataTable, hot);
											break;
										}
									}
								}
							}
						}
					}
				}
			}
			return dataTable;
		}
		private System.Data.DataTable BuildSchema(List<HOT> metadata)
		{
			System.Data.DataTable dataTable = new System.Data.DataTable();
			for (System.Int32 num = 0; num < SchemaHelper.ColumnNames.Length; num++)
			{
				System.Data.DataColumn column = new System.Data.DataColumn(SchemaHelper.ColumnNames[num], SchemaHelper.ColumnTypes[num]);
				dataTable.Columns.Add(column);
			}
			dataTable.PrimaryKey = new System.Data.DataColumn[]
			{
				dataTable.Columns["Id"]
			};
			// Each metadata entry becomes a row: Ordinal and ColumnOrdinal are zero-based and
			// ORDINAL_POSITION one-based, so the third entry gets 2 and 3.
			System.Int32 num2 = 0;
			foreach (HOT current in metadata)
			{
				System.String attr = current.GetAttr("ColumnName");
				System.Data.DataRow dataRow = dataTable.NewRow();
				foreach (System.Data.DataColumn dataColumn in dataTable.Columns)
				{
					System.String columnName = dataColumn.ColumnName;
					if (columnName.Equals("ColumnName") || columnName.Equals("Id"))
					{
						dataRow[columnName] = attr;
					}
					else
					{
						if (columnName.Equals("Ordinal") || columnName.Equals("ColumnOrdinal"))
						{
							dataRow[columnName] = num2;
						}
						else
						{
							if (columnName.Equals("ORDINAL_POSITION"))
							{
								dataRow[columnName] = num2 + 1;
							}
							else
							{
								dataRow[columnName] = ParameterResolver.q(current.GetAttr(columnName), dataColumn.DataType, this.culture);
							}
						}
					}
				}
				// Set after the field loop, so it overrides any converted BaseCatalogName value.
				dataRow["BaseCatalogName"] = System.DBNull.Value;
				dataTable.Rows.Add(dataRow);
				num2++;
			}
			return dataTable;
		}
		private void AddSchemaRow(System.String name, System.String baseName, System.Data.DataTable table, HOT attributes)
		{
			if (!this.addedColumnNames.Contains(baseName.ToUpper()))
			{
				this.addedColumnNames.Add(baseName.ToUpper());
			}
			// Fills the row as BuildSchema does, but uses the given name and columnCount as the
			// ordinal; BaseCatalogName is not cleared here.
			System.Data.DataRow dataRow = table.NewRow();
			foreach (System.Data.DataColumn dataColumn in table.Columns)
			{
				System.String columnName = dataColumn.ColumnName;
				if (columnName.Equals("ColumnName") || columnName.Equals("Id"))
				{
					dataRow[columnName] = name;
				}
				else
				{
					if (columnName.Equals("Ordinal") || columnName.Equals("ColumnOrdinal"))
					{
						dataRow[columnName] = this.columnCount;
					}
					else
					{
						if (columnName.Equals("ORDINAL_POSITION"))
						{
							dataRow[columnName] = this.columnCount + 1;
						}
						else
						{
							dataRow[columnName] = ParameterResolver.q(attributes.GetAttr(columnName), dataColumn.DataType, this.culture);
						}
					}
				}
			}
			table.Rows.Add(dataRow);
			this.columnCount++;
		}
		/// <summary>
		/// Attribute whose presence marks a leading item as a schema row in LoadRows.
		/// </summary>
		private static System.String SchemaMarkerAttribute = "@isschema";
	}
}
