using System;
using System.Collections.Generic;

namespace QueryEngine {
	 /// <summary>
	 /// Collects column types and paths while an item document is walked, then writes the schema
	 /// rows followed by the buffered data rows.
	 /// </summary>
	 class SchemaReader : IWriteCallback, IPageListener {
		 private readonly ColumnTypeMap columnTypes;
		 private readonly String tableName;
		 private readonly IDocumentEditor editor;
		 /// <summary>
		 /// In nested mode column metadata comes from the walk; otherwise it comes from the
		 /// supplied column collection.
		 /// </summary>
		 private readonly bool nestedMode;
		 private readonly char separator;
		 private readonly bool useSimpleNames;
		 private SyncHashtable<string, string> keyColumns = new SyncHashtable<string, string>();
		 private readonly SqlBuilder apiPath = new SqlBuilder();
		 private readonly SqlBuilder fullPath = new SqlBuilder();
		 private readonly SqlBuilder relativePath = new SqlBuilder();
		 private readonly JsonColumnList<String> nameStack = new JsonColumnList<String>();
		 private readonly JsonColumnList<int> indexStack = new JsonColumnList<int>();
		 private ConnectionContext3 columnMeta = new ConnectionContext3();
		 private ConnectionContext3 nameMap = new ConnectionContext3();
		 private ItemList<KeyValueList> rows = new ItemList<KeyValueList>();
		 private ItemList<String> columnNames = new ItemList<String>();
		 private SyncHashtable<String, String> seenPaths = new SyncHashtable<String, String>();
		 private ConnectionContext3 requestedColumns = new ConnectionContext3();

		public ColumnTypeMap GetConnectionInfo(){
			return columnTypes;
		}

		public SchemaReader(IDocumentEditor editor, String tableName, bool nestedMode) {
			DataConnection connection = (DataConnection) editor.GetObject("connection");
            columnTypes = new ColumnTypeMap(connection);
			useSimpleNames = connection.GetBoolOption("UseSimpleNames", false);
			this.tableName = tableName;
			this.editor = editor;
			separator = DynamoDbHelper.GetSeparatorChar(connection);
			this.nestedMode = nestedMode;
		}

		public void SetAliases(SyncHashtable<String, String> keys) {
			keyColumns = keys;
		}

		/// <summary>
		/// Turns table attribute definitions into columns; slot 0 is the attribute type, slot 1 the
		/// optional index list.
		/// </summary>
		public void AddIndexColumns(SyncHashtable<String, JsonColumnList<String>> attributes) {
            KeyEnumerator keys = attributes.GetKeySnapshot();
            while (keys.HasNext()) {
                String name = (String)keys.Next();
                JsonColumnList<String> info = attributes.Get(name);
                String dynamoType = info.GetAt(0);

                String sqlType = DynamoTypeMapper.GetSqlTypeName(dynamoType);
                ConnectionContext3 meta = new ConnectionContext3();
                meta.Put("other:apiname", "\"" + name + "\"");
                meta.Put("other:relativepath", name);
                meta.Put("other:fullpath", name);

                if (info.GetCount() > 1 && !StringUtil.IsEmpty(info.GetAt(1))) {
                    meta.Put("other:index", info.GetAt(1));
                }

				columnMeta.Put(name, meta);
                nameMap.Put(name, name);
                columnTypes.AddColumn(name, sqlType, DynamoTypeMapper.GetDynamoTypeCode(dynamoType));
            }
		}

		public void AddColumns(ColumnMetadataCollection columns) {
			IColumnInfo[] infos = columns.GetAllColumns();

            for (int i = 0; i < infos.Length; i++) {
                IColumnInfo column = infos[i];

				if (!nestedMode) {
					ConnectionContext3 meta = new ConnectionContext3();
					meta.Put("other:apiname", column.GetProperty("other:apiname"));
					meta.Put("other:relativepath", column.GetProperty("other:relativepath"));
					meta.Put("other:fullpath", column.GetProperty("other:fullpath"));
					columnMeta.Put(column.GetName(), meta);
					nameMap.Put(column.GetProperty("other:fullpath"), column.GetName());
				}

                if (column.IsKey()) {
                    this.keyColumns.Put(column.GetName(), "");
                }

                columnTypes.AddColumn(column.GetName(), MetaHelper.GetTypeName(column.GetDataType()), -1);
            }
		}

		public void CollectColumnNames(NodeList<Expression> expressions) {
            IExpressionEnumerator<Expression> items = expressions.CreateEnumerator();
            try {
                while (items.MoveNext()) {
                    Expression item = items.Current;
                    // A projection clause means every column is wanted, so the explicit name list
                    // is dropped and no extra columns are forced.
                    if (item is ProjectionClause) {
                        requestedColumns.Clear();
                        break;
                    }

                    // Names are stored lower-case so they match the lower-cased detected names
                    // removed in BuildSchema.
                    requestedColumns.Put(item.GetName().ToLower(), "");
                }
            }
            finally {
                if (items != null)
                    ((System.IDisposable) items).Dispose();
            }
        }

		public void BuildSchema() {
            // Unique names are computed over all collected column names so that duplicates after
            // simplifying get distinct output names.
            ConnectionContext3 uniqueNames = DynamoDbHelper.CreateUniqueNames(columnNames);
            ConnectionContext3 remaining = (ConnectionContext3) requestedColumns.Clone();

            ColumnEnumerator<String> detected = columnTypes.GetDetectedColumns().CreateEnumerator();
            try {
                while (detected.MoveNext()) {
                    String name = detected.Current;
                    WriteColumn(name, uniqueNames);
                    remaining.Remove(name.ToLower());
                }
            }
            finally {
                if (detected != null)
                    ((System.IDisposable) detected).Dispose();
            }

			// Requested columns never seen in any item are still written as string columns (type
			// code 2, "S") so the query can reference them.
			KeyEnumerator extra = remaining.GetKeys();
            while (extra.HasNext()) {
                String name = (String)extra.Next();
                columnTypes.AddColumn(name, "string", 2);

                ConnectionContext3 meta = new ConnectionContext3();
                meta.Put("other:apiname", "\"" + name + "\"");
                meta.Put("other:relativepath", name);
                meta.Put("other:fullpath", name);
                columnMeta.Put(name, meta);
                WriteColumn(name, uniqueNames);
            }

            // Schema rows must come before data rows, and data rows are written only after nameMap
            // has the final output names.
            WritePseudoColumns();
            WriteRows();
		}

		private void WriteColumn(String name, ConnectionContext3 uniqueNames) {
			String type = columnTypes.GetColumnType(name);
			ConnectionContext3 meta = (ConnectionContext3) columnMeta.Get(name);
			editor.SetValue("@isschema", "true");
			editor.SetValue("TableName", tableName);

			// A unique-name mapping wins over simple names; otherwise the raw path is the column
			// name.
			if (uniqueNames.ContainsKey(name)) {
                editor.SetValue("ColumnName", (String)uniqueNames.Get(name));
				if (!nestedMode) {
					nameMap.Put(name, (String)uniqueNames.Get(name));
				} else	{
					nameMap.Put(meta.Get("other:fullpath"), (String)uniqueNames.Get(name));
				}
			} else if (useSimpleNames) {
				String simpleName = StringUtil.ToSimpleName(name);
                editor.SetValue("ColumnName", simpleName);
				if (!nestedMode) {
					nameMap.Put(name, simpleName);
				} else	{
					nameMap.Put(meta.Get("other:fullpath"), simpleName);
				}
			} else {
				editor.SetValue("ColumnName", name);
			}

			editor.SetValue("SystemDataType", type);
			editor.SetValue("Description", "Dynamic Column.");

			if (keyColumns != null && keyColumns.ContainsKey(name)) {
				editor.SetValue("IsKey", "true");
			}

			// Date and time columns, and every nested-mode column, are marked not filterable.
			if (StringUtil.EqualsIgnoreCase(type, "datetime") || StringUtil.EqualsIgnoreCase(type, "date") || StringUtil.EqualsIgnoreCase(type, "time") || nestedMode) {
				editor.SetValue("other:filterable", "false");
			} else {
				editor.SetValue("other:supportedoperators", "=,!=,>,<,>=,<=");
				editor.SetValue("other:filterable", "true");
			}

			if (!nestedMode) {
				editor.SetValue("other:apiname", (String)meta.Get("other:apiname"));
				editor.SetValue("other:relativepath", (String)meta.Get("other:relativepath"));
				editor.SetValue("other:fullpath", (String)meta.Get("other:fullpath"));
				editor.SetValue("other:index", (String)meta.Get("other:index"));
			}

			editor.SetValue("other:dynamodatatype", columnTypes.GetColumnTypeName(name) ?? "");
			editor.WriteRow();
		}

		private void WritePseudoColumns() {
			if (StringUtil.EqualsIgnoreCase(editor.GetOption("PseudoColumns"), "*=*")) {
				editor.SetValue("ColumnName", "SecondaryIndexName");
				editor.SetValue("SystemDataType", "string");
				editor.SetText("Description", "A column for specifying which index to use when selecting data.");
				editor.SetValue("IsReadOnly", "true");
				editor.SetValue("IsPseudoColumn", "true");
				editor.WriteRow();
			}
		}
		
		private void WriteRows() {
            ColumnEnumerator<KeyValueList> items = rows.CreateEnumerator();
            try {
                while (items.MoveNext()) {
                    KeyValueList row = items.Current;
                    // Clears values left over from the previous row so they do not leak into this
                    // one.
                    editor.GetCurrentNode().Reset(true);

                    for (int i = 0; i < row.GetNames().CountItems(); i++) {
                        String name = row.GetNames().GetAt(i);

                        // Raw attribute paths are translated to output column names; unknown names
                        // are written as they are.
                        if (nameMap.ContainsKey(name)) {
                            name = (String)nameMap.Get(name);
                        }

                        editor.SetValue(name, row.GetValues().GetAt(i));
                    }

                    editor.WriteRow();
                }
            }
            finally {
                if (items != null)
                    ((System.IDisposable) items).Dispose();
            }
        }

		/// <summary>
		/// Each name adds separator+name to the full path and separator+quoted name to the API
		/// path; PopName removes exactly those lengths.
		/// </summary>
		public void PushName(String name){
			fullPath.Append(separator).Append(name);
			apiPath.Append(separator).Append(Quote(name));
			
			if (relativePath.GetLength() > 0) {
				relativePath.Append(separator).Append(name);
			}

			nameStack.Add(name);
			// -1 marks a name level on the index stack, so PushIndex can stop collecting indexes
			// at the nearest name.
			indexStack.Add(-1);
		}

		public void PushIndex(int index) {
			indexStack.Add(index);
			fullPath.Append(separator).Append(index);
			apiPath.Append("[").Append(index).Append("]");

			// The relative path starts only at the first list index above 0; then it takes the
			// last name and all indexes since that name, e.g. name "a", indexes 0 then 2 gives
			// ".a[0][2]".
			if (relativePath.GetLength() == 0) {
				if (index > 0) {
					relativePath.Append(separator).Append(nameStack.GetAt(nameStack.GetCount() - 1));
					
					SqlBuilder indexes = new SqlBuilder();
					for(int i = indexStack.GetCount() - 1; i >= 0 ; i--) {
						if (indexStack.GetAt(i) == -1) {
							break;
						}

						indexes.Insert(0, "]").Insert(0, "" + indexStack.GetAt(i)).Insert(0, "[");
                    }

					relativePath.Append(indexes);
				}
			} else {
				relativePath.Append("[").Append(index).Append("]");
			}
		}

		public void PopIndex(int index){
			indexStack.RemoveAt(indexStack.GetCount() - 1);
			// Removes separator plus the index digits, e.g. index 12 removes 3 characters.
			fullPath.SetLength(fullPath.GetLength() - 1 - ("" + index).Length);
			// Removes "[", "]" and the digits.
			apiPath.SetLength(apiPath.GetLength() - 2 - ("" + index).Length);

			if (relativePath.GetLength() > 0) {
				relativePath.SetLength(relativePath.GetLength() - 2 - ("" + index).Length);
			}
		}

		public void PopName(String name) {
			indexStack.RemoveAt(indexStack.GetCount() - 1);
			fullPath.SetLength(fullPath.GetLength() - 1 - name.Length);
			// Removes the separator and two quote characters along with the name.
			apiPath.SetLength(apiPath.GetLength() - 3 - name.Length);

			if (relativePath.GetLength() > 0) {
				relativePath.SetLength(relativePath.GetLength() - 1 - name.Length);
			}

			nameStack.RemoveAt(nameStack.GetCount() - 1);
		}

		public void AddMappedColumn(String path, String type, int typeCode) {
			// Drops the leading separator from the full path.
			String name = LikeMatcher.Substring(fullPath, 1);

			// Each path is recorded once, keeping the first-seen column order.
			if (!seenPaths.ContainsKey(name)) {
				if (useSimpleNames) {
					columnNames.Add(StringUtil.ToSimpleName(name));
				} else {
					columnNames.Add(name);
				}
				
				seenPaths.Put(name, "");
			}

            if (!nestedMode) {
                columnTypes.SetColumnType(path, type, typeCode);
			} else {
				nameMap.Put(path, name);
				if (!columnMeta.ContainsKey(name)) {
					ConnectionContext3 meta = new ConnectionContext3();
					meta.Put("other:apiname", LikeMatcher.Substring(apiPath, 1));
					// Before any relative path exists, the innermost name is used.
					meta.Put("other:relativepath", relativePath.GetLength() == 0 ? nameStack.GetAt(nameStack.GetCount() - 1) : LikeMatcher.Substring(relativePath, 1));
					meta.Put("other:fullpath", path);					
					columnMeta.Put(name, meta);
				}
				columnTypes.SetColumnType(name, type, typeCode);
			}
		}

		private String Quote(String name) {
			String quoted = "\"" + name + "\"";
			return quoted;
		}

		public void AddRow(KeyValueList row){
			// Rows are cloned because the caller may reuse the list it passes in.
			rows.Add(row.Clone());
		}
	}
}
