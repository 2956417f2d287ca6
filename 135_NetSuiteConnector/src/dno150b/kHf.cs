/*
 * Writes incoming rows to one remote table, resolving that table's metadata first and rejecting
 * zero matches, several matches or a hidden table. Rows without an internalid become new records,
 * and rows whose internalid names a parent are grouped so their list entries can be merged into
 * that parent's record by MergeListRows. From these the method builds an insert batch and an
 * update batch. When the action is vs.fT.i only the current row is written, through one handler
 * picked from the useupserts and useasyncservices settings, and ProcessInsertedRows then emits the
 * returned rows; other actions send the insert batch before the update batch. The bzw list, filled
 * by eZ, is shared by the table lookup and the sends and is cleared before each of them.
 */
using System;

namespace dno150b
{
	
	
	internal class kHf : kHY, mk, qH
	{
		/// <summary>
		/// Kept from eC so ProcessInsertedRows can emit output values through the same connection.
		/// </summary>
		private klN connection;

		public string QC() 
		{
			string b = "";
			return b;
		}
		
		
		public void eC(klN b)
		{
			this.connection = b;
			this.T(b);
			kYg languageService = (kYg)b.NI("language.service");
			koe query = languageService.Nf("_query");

			mk handler = new kWB();
			// The handler starts as kWB and is replaced by kve only when the useupserts check
			// fails; the async switch further down maps kWB, kvf and kve to kWT, kvd and kvm.
			bool condition = kJe.kx(this.P.GetAttr("useupserts")) || !kJe.b(this.P.GetAttr("useupserts"), false);
			if (!condition)
			{
				handler = new kve();
			}
			string tableName = b.NA("table");
			string listName = "";
			this.bzx.SetAttr("tablename", tableName);
			this.bzx.SetAttr("connectionobject", kHk.E(b));
			this.bzw.Clear();
			kli catalog = (kli)((object)b);
			mo options = new mo();

			catalog.fK(options, this.bzx, this);
			// After the lookup, bzw must hold exactly one table entry; no match and several
			// matches each raise a separate Insert error.
			if (this.bzw.T() == 0)
			{
				throw kvB.q("Insert", "A table could not be found that matches {0}.", new object[]
				{
					b.NA("tablename")
				});
			}
			if (this.bzw.T() > 1)
			{
				throw kvB.q("Insert", "Only one table was requested, yet information for multiple tables was returned when searching for {0}", new object[]
				{
					b.NA("tablename")
				});
			}
			koe tableInfo = (koe)this.bzw.W(0);
			tableName = tableInfo.GetAttr("tablename");
			condition = kJe.b(tableInfo.GetAttr("ishidden"), true);
			if (condition)
			{
				throw kvB.q("Insert", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[]
				{
					tableName
				});
			}
			bool isCustomTable = kJe.b(tableInfo.GetAttr("iscustomtable"), false);
			// An explicit listname attribute takes precedence; without one, a custom table whose
			// searchname is GetList uses customValueList, and any other table keeps the empty list
			// name.
			condition = !kJe.kx(tableInfo.GetAttr("listname"));
			if (condition)
			{
				listName = tableInfo.GetAttr("listname");
			}
			else
			{
				condition = (isCustomTable && tableInfo.GetAttr("searchname").Equals("GetList"));
				if (condition)
				{
					listName = "customValueList";
				}
			}
			string customInternalId = "";
			condition = isCustomTable;
			if (condition)
			{
				customInternalId = ((koe)this.bzw.W(0)).GetAttr("internalid");
			}
			this.bzx.SetAttr("limit", query.GetAttr("limit"));
			string namespaceUri = tableInfo.GetAttr("namespaceuri");
			kBd insertRecords = new kBd();
			kBd updateRecords = new kBd();
			kBd columns = new kBd();
			kBd childColumns = new kBd();
			kBc childRecords = new kBc();
			this.c(columns, childColumns, childRecords, this, tableName);
			vs.fT action = vs.X(query);
			koe[] rows = new koe[1];
			koe currentRow = this.X.Nx();
			kJe.RN(this.X.gZ(), currentRow, false);
			// A vs.fT.i action writes only the current row; every other action reads its rows from
			// the TempSelectTable named in the query.
			condition = (action == vs.fT.i);
			if (condition)
			{
				rows[0] = currentRow;
			}
			else
			{
				rows = this.o(query.GetAttr("TempSelectTable"));
			}
			// Starts at 1 and is raised to the largest value count among the listName_* attributes
			// when exactly one existing record results; for example, counts of 2 and 3 give "3" as
			// the list id.
			int maxListCount = 1;
			condition = (isCustomTable && listName.Equals(""));
			if (condition)
			{
				// A custom table with no list skips all merging, so every row goes into the insert
				// batch and the update batch stays empty.
				insertRecords = this.y(columns, "CustomRecord", namespaceUri, tableInfo.GetAttr("tablename"), customInternalId, rows);
			}
			else
			{
				string baseTableName = tableName;
				condition = !kJe.kx(listName);
				if (condition)
				{
					this.bzx.SetAttr("listnames", listName);
					// A list table name is cut at its first underscore to find the parent schema,
					// so "Parent_lines" becomes "Parent".
					condition = (tableName.IndexOf('_') > -1);
					if (condition)
					{
						baseTableName = kTu.S(tableName, 0, tableName.IndexOf('_'));
					} 
				}
				kWJ schema = null;
				if (isCustomTable)
				{
					schema = this.M("customList");
				}
				else
				{
					schema = this.M(baseTableName);
				}
				kBd existingRecords = new kBd();
				kBd newRows = new kBd();
				kBc mergedRecords = new kBc();
				kBd childRows = this.E(childRecords, rows, schema, listName);
				condition = !kJe.kx(listName);
				if (condition)
				{
					// With a list, the child rows themselves become the new rows and no parent
					// records are merged.
					newRows = childRows;
				}
				else
				{
					kBd parentIds = new kBd();
					condition = !isCustomTable;
					if (condition)
					{
						int j = 0;
						// Each row with an internalid adds that id to parentIds once, even when
						// several rows share it. An id-less row is queued as new and takes every
						// attribute of its positional entry in childRows, copied value by value at
						// the same index.
						while (j < rows.Length)
						{
							koe row = rows[j];
							condition = !kJe.kx(row.GetAttr("internalid"));
							if (condition)
							{
								condition = !parentIds.Contains(row.GetAttr("internalid"));
								if (condition)
								{
									parentIds.Add(row.GetAttr("internalid"));
								}
							}
							else
							{
								newRows.Add(row);
								condition = (childRows.T() >= newRows.T());
								if (condition)
								{
									koe lastRow = (koe)newRows.M();
									koe childRow = (koe)childRows.W(newRows.T() - 1);
									string[] attrNames = childRow.ListAttrs();
									for (int i = 0; i < attrNames.Length; i++)
									{
										for (int k = 0; k < childRow.GetAttrCount(attrNames[i]); k++)
										{
											lastRow.SetAttr(attrNames[i], childRow.GetAttr(attrNames[i], k), k);
										}
									}
								}
							}
							j++;
						}
					}
					// Merging runs only when at least one parent id was seen or the table is
					// custom.
					condition = (parentIds.T() > 0 || isCustomTable);
					if (condition)
					{
						kBd listColumns = new kBd();
						mergedRecords = this.d(columns, schema, tableInfo.GetAttr("tablename"), parentIds, listColumns, this, listName, isCustomTable);
						kBc rowsByParent = new kBc();
						for (int j = 0; j < rows.Length; j++)
						{
							koe row = rows[j];
							condition = isCustomTable;
							if (condition)
							{
								kBd parentRows = null;
								// Custom rows all share the single customList bucket, and each one
								// contributes only its value, isinactive and abbreviation
								// attributes.
								condition = (rowsByParent.L() > 0);
								if (condition)
								{
									parentRows = (kBd)rowsByParent.M("customList");
								}
								else
								{
									parentRows = new kBd();
									rowsByParent.p("customList", parentRows);
								}
								koe listValue = this.X.Nx();
								listValue.SetAttr("value", row.GetAttr("value"));
								listValue.SetAttr("isinactive", row.GetAttr("isinactive"));
								listValue.SetAttr("abbreviation", row.GetAttr("abbreviation"));
								parentRows.Add(listValue);
							}
							else
							{
								// A row whose parent id is known first receives the attributes of
								// every child row whose first internalid value matches its own,
								// and is then appended to that parent's bucket.
								condition = parentIds.Contains(row.GetAttr("internalid"));
								if (condition)
								{
									kBd parentRows = new kBd();
									condition = rowsByParent.ContainsKey(row.GetAttr("internalid"));
									if (condition)
									{
										parentRows = (kBd)rowsByParent.M(row.GetAttr("internalid"));
									}
									int k = 0;
									while (k < childRows.T())
									{
										koe childRow = (koe)childRows.W(k);
										condition = !childRow.GetAttr("internalid", 0).Equals(row.GetAttr("internalid"));
										if (!condition)
										{
											string[] attrNames = childRow.ListAttrs();
											for (int i = 0; i < attrNames.Length; i++)
											{
												for (int l = 0; l < childRow.GetAttrCount(attrNames[i]); l++)
												{
													row.SetAttr(attrNames[i], childRow.GetAttr(attrNames[i], l), l);
												}
											}
										}
										k++;
									}
									parentRows.Add(row);
									rowsByParent.p(row.GetAttr("internalid"), parentRows);
								}
							}
						}
						// Merging runs once after the loop, so the list entries of every parent
						// are appended to its existing record a single time.
						this.MergeListRows(mergedRecords, rowsByParent, listColumns);
					}
				}
				// The merged records, keyed by parent internalid, are flattened into the list that
				// feeds the update batch.
				kBH iterator = mergedRecords.i();
				while (iterator.NP())
				{
					string key = (string)iterator.Nr();
					existingRecords.Add(mergedRecords.M(key));
				}
				condition = listName.Equals("");
				if (condition)
				{
					this.d(childRecords, tableName, this, childColumns, columns, existingRecords, newRows);
				}
				else
				{
					condition = (existingRecords != null && existingRecords.T() == 1);
					if (condition)
					{
						koe listRecord = (koe)existingRecords.S(0);
						string[] listAttrs = listRecord.ListAttrs(listName + "_*");
						for (int m = 0; m < listAttrs.Length; m++)
						{
							string attrName = listAttrs[m];
							int count = listRecord.GetAttrCount(attrName);
							condition = (count > maxListCount);
							if (condition)
							{
								maxListCount = count;
							}
						}
					}
				}
				// Updates are built from the merged existing records and inserts from the new
				// rows; only custom tables pass the table's internalid.
				updateRecords = this.a(columns, schema, existingRecords, namespaceUri, isCustomTable ? tableInfo.GetAttr("internalid") : "");
				insertRecords = this.a(columns, schema, newRows, namespaceUri, isCustomTable ? tableInfo.GetAttr("internalid") : "");
			}
			bool useAsync = false;
			condition = !kJe.kx(this.P.GetAttr("useasyncservices"));
			if (condition)
			{
				useAsync = kJe.b(this.P.GetAttr("useasyncservices"), false);
			}
			condition = (action == vs.fT.i);
			if (condition)
			{
				// A single row is sent as an insert when one was built; otherwise the first update
				// record goes out with the kvf handler.
				condition = (insertRecords.T() > 0);
				if (condition)
				{
					this.bzx.SetAttr("record#", (string)insertRecords.W(0));
				}
				else
				{
					this.bzx.SetAttr("record#", (string)updateRecords.W(0));
					handler = new kvf();
				}
				condition = useAsync;
				if (condition)
				{
					condition = (handler is kWB);
					if (condition)
					{
						handler = new kWT();
					}
					condition = (handler is kvf);
					if (condition)
					{
						handler = new kvd();
					}
					condition = (handler is kve);
					if (condition)
					{
						handler = new kvm();
					}
				}
				this.bzw.Clear();
				this.T(handler, b, this.bzx, this);
				condition = !useAsync;
				if (condition)
				{
					// Synchronous sends emit their result rows right away; the list id is the
					// count from maxListCount turned into text.
					this.ProcessInsertedRows(!kJe.kx(listName), string.Concat(maxListCount));
				}
				else
				{
					this.n(tableName, true);
				}
			}
			else
			{
				// Batch actions override the handler: vs.fT.t selects kWB, vs.fT.z selects kve,
				// and any other action keeps the handler picked earlier.
				condition = (action == vs.fT.t);
				if (condition)
				{
					handler = new kWB();
				}
				else
				{
					condition = (action == vs.fT.z);
					if (condition)
					{
						handler = new kve();
					}
				}
				// Only the first batch sent is flagged true, so when there are no inserts, the
				// update batch carries the flag.
				bool firstBatch = true;
				condition = (insertRecords.T() > 0);
				if (condition)
				{
					this.S(tableName, handler, insertRecords, this, true);
					firstBatch = false;
				}
				condition = (updateRecords.T() > 0);
				if (condition)
				{
					this.S(tableName, new kvf(), updateRecords, this, firstBatch);
				}
			}
		}

		/// <summary>
		/// For each parent bucket, finds the record with that internalid or creates one with only
		/// that id. It then appends the bucket's list-column values after the values the record
		/// already holds. The starting offset is the largest value count among listColumns on the
		/// record; for example, counts of 2 and 0 give an offset of 2.
		/// </summary>
		private void MergeListRows(kBc records, kBc rowsByParent, kBd listColumns)
		{
			kBH iterator = rowsByParent.i();
			while (iterator.NP())
			{
				string internalId = (string)iterator.Nr();
				kBd rows = (kBd)rowsByParent.M(internalId);
				koe record = (koe)records.M(internalId);
				bool condition = record == null;
				if (condition)
				{
					record = this.X.Nx();
					record.SetAttr("internalid", internalId);
					records.p(internalId, record);
				}
				int offset = 0;
				for (int i = 0; i < listColumns.T(); i++)
				{
					condition = (record.GetAttrCount((string)listColumns.W(i)) > offset);
					if (condition)
					{
						offset = record.GetAttrCount((string)listColumns.W(i));
					}
				}
				for (int j = 0; j < rows.T(); j++)
				{
					koe row = (koe)rows.W(j);
					string[] attrNames = row.ListAttrs();
					int rowWidth = 1;
					for (int i = 0; i < attrNames.Length; i++)
					{
						// Row attribute names are lowercased before the lookup, so listColumns is
						// matched only by its lowercase entries.
						condition = listColumns.Contains(attrNames[i].ToLower());
						if (condition)
						{
							if (row.GetAttrCount(attrNames[i]) > rowWidth)
							{
								rowWidth = row.GetAttrCount(attrNames[i]);
							}
							for (int k = 0; k < row.GetAttrCount(attrNames[i]); k++)
							{
								// The index is offset plus k; the offset advances past the widest
								// list column of each row. For example, with offset 2 and the
								// first row holding one value, the second row writes at index 3.
								record.SetAttr(attrNames[i], row.GetAttr(attrNames[i], k), offset + k);
							}
						}
						else
						{
							// A non-list attribute is overwritten only when its first value
							// differs from the record's, so the last differing row wins.
							condition = row.GetAttr(attrNames[i]).Equals(record.GetAttr(attrNames[i]));
							if (!condition)
							{
								record.SetAttr(attrNames[i], row.GetAttr(attrNames[i]));
							}
						}
					}
					// A row with no list values still advances the offset by one, because rowWidth
					// starts at 1.
					offset += rowWidth;
				}
			}
		}

		/// <summary>
		/// Each collected result row is copied into a fresh output row. When present,
		/// baseref_internalid is passed on as netsuite:internalid, and listId is passed on as
		/// netsuite:listid when a list was written.
		/// </summary>
		private void ProcessInsertedRows(bool hasList, string listId)
		{
			int i = 0;
			while (i < this.bzw.T())
			{
				koe row = (koe)this.bzw.W(i);
				klx rowData = ((kom)row).d();
				klx resultRow = ((kom)((object)this.X.NO())).d();
				resultRow.S(rowData.d());
				bool condition = kJe.kx(row.GetAttr("baseref_internalid"));
				if (!condition)
				{
					this.connection.QQ("netsuite:internalid", row.GetAttr("baseref_internalid"));
				}
				condition = !hasList;
				if (!condition)
				{
					this.connection.QQ("netsuite:listid", listId);
				}
				this.connection.NQ();
				i++;
			}
		}
		
		
		/// <summary>
		/// Appends each row the send or lookup hands back; eC clears the list beforehand.
		/// </summary>
		public void eZ(koe b)
		{
			this.bzw.Add(b);
		}
		
		public kHf()
		{
		}
	}
}
