/*
 * Serves as the Btrieve implementation of IProcessor. It answers catalog, table, column and view
 * metadata queries and turns parsed DML statements into TableRequest calls on a BtrieveDatabase.
 * GetDatabase opens the database lazily and caches it in m_cConnection until CloseSession
 * disconnects it, so metadata and execution calls share one open database. GetTables stores each
 * table's id and location as the xf$id and xf$loc attributes. GetColumns reads the id back to
 * fetch field and key-segment lists, and ExecuteStatement reads the location to address the file.
 * Two nested helpers turn column references and one key comparison into FieldDefinition and
 * QueryCriteria values, built from column attributes such as xe$offset and xi$number.
 */
namespace App.Networking
{
	using System;

	internal class BtrieveSchemaProvider : IProcessor
	{
		/// <summary>
		/// The inner connection given to the constructor. It opens the database, and its kA call
		/// returns table metadata. It is also passed on to commands, the view builder and both
		/// nested helpers.
		/// </summary>
		private BtrieveConnection2 m_connection;

		/// <summary>
		/// The lazily opened database. It is null until GetDatabase runs and null again after
		/// CloseSession. ExecuteStatement reads this field directly, so it relies on GetDatabase
		/// having been called earlier in the same method.
		/// </summary>
		private BtrieveDatabase m_cConnection;

		/// <summary>
		///	Constructor without parameter.
		/// </summary>
		public BtrieveSchemaProvider() : base()
		{
		}

		/// <summary>
		/// Only this constructor sets m_connection. With the parameterless one, GetDatabase and the
		/// table lookups have no inner connection to work with.
		/// </summary>
		public BtrieveSchemaProvider(BtrieveConnection2 a_objInnerConnection) : base()
		{
			m_connection = a_objInnerConnection;
		}

		public IProcessor GetParentProvider()
		{
			IProcessor objConnection = null;
			return objConnection;
		}

		public void ReleaseCommand(ICommand a_objCommand)
		{
		}

		public int GetRowCount()
		{
			int iResult = 0;
			return iResult;
		}

		public bool IsReadOnly()
		{
			bool bSuccess = false;
			return bSuccess;
		}

		public CatalogInfo[] GetSchemaCollections()
		{
			CatalogInfo[] objResult;
			string[] strValues = new string[1];
			// The same fixed catalog name is used by GetCatalogs and GetTables, so all three
			// report one catalog.
			strValues[0] = "EvdeFen";
			objResult = CatalogInfo.D(strValues);
			return objResult;
		}

		public ICatalogInfo[] GetCatalogs(string a_sCatalog)
		{
			BtrieveDatabase objConnection = this.GetDatabase();
			ICatalogInfo[] objResult;
			ICatalogInfo[] array = new ICatalogInfo[1];
			// Reports a single catalog whose location comes from the database, opening it through
			// GetDatabase if needed. a_sCatalog is not consulted.
			array[0] = new ICatalogInfo("EvdeFen", objConnection.ResolveLocation(), null);
			objResult = array;
			return objResult;
		}

		public ITableInfo[] GetTables(string a_sCatalog, string a_sSchemaPattern, string a_sTablePattern, string[] a_sObjectTypes)
		{
			// A null type filter means all types. With a filter, the result is empty unless
			// ConnectionKeys.Yr accepts it against "TABLE", because tables are the only object
			// type listed here.
			bool bResult = a_sObjectTypes == null || ConnectionKeys.Yr(a_sObjectTypes, "TABLE");
			BtrieveDatabase objConnection;
			string sSchema;
			ObjectList<TableInfo> listTables;
			TableInfo objTable;
			ITableInfo[] objResult;
			int iIndex;
			TableInfo objDbInfo;
			ObjectList<string> objAttrs;
			ITableInfo[] return_object;
			if (!bResult)
			{
				return_object = new ITableInfo[0];
				return return_object;
			}

			objConnection = this.GetDatabase();
			// A missing schema defaults to the database location. ExecuteStatement uses the same
			// value as its default catalog.
			sSchema = a_sSchemaPattern == null ? objConnection.ResolveLocation() : a_sSchemaPattern;
			// The table pattern is treated as an exact name. Null lists every table; otherwise
			// GetTable returns one table or none, so the result has zero or one entries.
			if (a_sTablePattern == null)
			{
				listTables = objConnection.GetTables();
			}
			else
			{
				listTables = new ObjectList<TableInfo>();
				objTable = objConnection.GetTable(a_sTablePattern);
				if (objTable != null)
				{
					listTables.Add(objTable);
				}
			}

			// The array is sized from the list count before the loop, so each table fills exactly
			// one slot.
			objResult = new ITableInfo[listTables.Ij()];
			iIndex = 0;
			using (ItemEnumerator<TableInfo> tableEnumerator = listTables.N())
			{
				while (tableEnumerator.MoveNext())
				{
					objDbInfo = tableEnumerator.Current;
					// Attributes alternate key and value: xf$id with the table id, then xf$loc
					// with the description, or an empty string when it is null. GetColumns later
					// reads xf$id, and ExecuteStatement reads xf$loc.
					objAttrs = new ObjectList<string>();
					objAttrs.Add("xf$id");
					objAttrs.Add("" + objDbInfo.TableId);
					objAttrs.Add("xf$loc");
					objAttrs.Add(objDbInfo.Description ?? "");
					objResult[iIndex++] = new ITableInfo("EvdeFen", sSchema, objDbInfo.TableName, "TABLE", null, null, false, objAttrs);
				}
			}

			return objResult;
		}

		public ColumnInfo[] GetColumns(string a_sCatalog, string a_sSchemaPattern, string a_sTablePattern)
		{
			BtrieveDatabase objConnection = this.GetDatabase();
			// Tables come from kA on the inner connection. A null or empty result does not return
			// an empty array; it falls through to the 'doesn't exist' exception at the end of the
			// method.
			ITableInfo[] listTables = m_connection.kA(a_sCatalog, a_sSchemaPattern, a_sTablePattern);
			ObjectList<ColumnInfo> listCols;
			DialectOptions objFormater;
			ITableInfo objTable;
			short sTableid;
			ObjectList<KeySegment> listDbIndexs;
			ObjectList<IndexInfo> listDbFields;
			int iColumn;
			IndexInfo objDbField;
			bool bIsIndex;
			int iIndex;
			KeySegment objDbIndex;
			ColumnInfo[] return_object;
			if (listTables != null && listTables.Length > 0)
			{
				listCols = new ObjectList<ColumnInfo>();
				// The formatting options are taken once from the inner connection and shared by
				// every column built below.
				objFormater = ((ConnectionHandle)(object)m_connection).tC();
				ITableInfo[] arrayOfTables = listTables;
				for (int index = 0; index < arrayOfTables.Length; index++)
				{
				  objTable = arrayOfTables[index];
				  // The table id is read back from the xf$id attribute that GetTables stored, with
				  // 0 as the second argument. Ids of 1 or less are rejected as missing, and the
				  // message names a_sTablePattern even when several tables matched.
				  sTableid = ConnectionKeys.Q(objTable.qX("xf$id"), 0);
				  if (sTableid <= 1)
				  {
					string a_sConText = "Connection";
					string a_sCause = "The object '{0}' doesn't exist.";
					object[] a_sParams = new object[1];
					a_sParams[0] = a_sTablePattern;
					throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
				  }

				  listDbIndexs = objConnection.GetKeySegments(sTableid);
				  listDbFields = objConnection.GetIndexes(sTableid);
				  // Column positions restart at 0 for each table, and skipped fields take no
				  // position. For fields A (primary), B and C, B gets 0 and C gets 1.
				  iColumn = 0;
				  using (ItemEnumerator<IndexInfo> fieldEnumerator = listDbFields.N())
				  {
					  while (fieldEnumerator.MoveNext())
					  {
						  objDbField = fieldEnumerator.Current;
						  // Auto-increment and primary fields are left out of the column list
						  // entirely.
						  if (objDbField.IsAutoIncrement() || objDbField.IsPrimary())
						  {
							  continue;
						  }

						  // Defaults mark the column as not indexed, with position -1.
						  // ColumnFactory stores this position as xi$number, and
						  // KeyConditionResolver refuses a column whose xi$number is -1.
						  bIsIndex = false;
						  iIndex = -1;
						  if (listDbIndexs != null)
						  {
							  using (ItemEnumerator<KeySegment> segmentEnumerator = listDbIndexs.N())
							  {
								  while (segmentEnumerator.MoveNext())
								  {
									  objDbIndex = segmentEnumerator.Current;
									  // A segment matches when its SegmentOffset equals the
									  // field's KeyNumber and it passes IsNullableSegment. The
									  // first match wins and its SegmentLength becomes the
									  // position; later matches are ignored.
									  if (objDbIndex.SegmentOffset != objDbField.KeyNumber || !objDbIndex.IsNullableSegment())
									  {
										  continue;
									  }

									  bIsIndex = true;
									  iIndex = objDbIndex.SegmentLength;
									  break;
								  }
							  }
						  }

						  listCols.Add(ColumnFactory.CreateColumn(iColumn, objTable, objDbField, bIsIndex, iIndex, objFormater));
						  iColumn++;
					  }
				  }

				}

				return_object = listCols.U();
				return return_object;
			}

			{
				string a_sConText = "Connection";
				string a_sCause = "The object '{0}' doesn't exist.";
				object[] a_sParams = new object[1];
				a_sParams[0] = a_sTablePattern;
				throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
			}
		}

		public IConstraintInfo[] GetConstraints(string a_sCatalog, string a_sSchemaPattern, string a_sProcPattern)
		{
			// Returns null, unlike the neighbouring methods, which return empty arrays, so callers
			// must check for null.
			IConstraintInfo[] objResult = null;
			return objResult;
		}

		public IParameterInfo[] GetProcedureColumns(string a_sCatalog, string a_sSchemaPattern, string a_sProcPattern, int iColumnType)
		{
			return new IParameterInfo[0];
		}

		public IViewInfo[] GetViews(string a_sCatalog, string a_sSchemaPattern, string a_sTablePattern)
		{
			IViewInfo[] return_object = ViewQueryBuilder.p((ConnectionHandle)(object)m_connection, a_sCatalog, a_sSchemaPattern, a_sTablePattern);
			return return_object;
		}

		public IUserInfo[] GetUsers(string a_sCatalog, string a_sSchemaPattern, string a_sTablePattern)
		{
			return new IUserInfo[0];
		}

		public IDataTypeInfo[] GetDataTypes(string a_sCatalog, string a_sSchemaPattern, string a_sTablePattern)
		{
			return new IDataTypeInfo[0];
		}

		public ICommand CreateCommand(CommandDescriptor a_objStmt)
		{
			// Each command is bound to the inner connection and its statement descriptor.
			// ReleaseCommand does nothing, so no command is tracked here.
			ICommand objResultset = new BtrieveCommand2(m_connection, a_objStmt);
			return objResultset;
		}

		public ICommandParameter CreateParameter(ICommand objResultSet)
		{
			ICommandParameter objResult = null;
			return objResult;
		}

		public IQueryResult ExecuteStatement(ICommand a_objResultset, ExecutionOptions a_objMappings, int a_iMaxRows)
		{
			CommandDescriptor objStmt = a_objResultset.tM();
			// Getting the database first also fills m_cConnection, which every branch below reads
			// directly to build its helpers. a_objMappings and a_iMaxRows are not used.
			BtrieveDatabase objConnection = this.GetDatabase();
			ITableCursor objDML = objStmt.g().U();
			ITableName objTableName;
			string sCatalog;
			ITableInfo[] listTables;
			string sLocation;
			TableRequest objCacheTable;
			ColumnDescriptorBuilder objConverter;
			FieldDefinition objCacheColumn;
			KeyConditionResolver objConverter2;
			IQueryResult objResultSet;

			// A statement with no DML part, or one with no target table name, is rejected with a
			// message naming the statement kind.
			if (objDML == null)
			{
				throw BtrieveErrorCatalog.CreateException("Connection", "It doesn't support to statement type '{0}' yet.", new object[] { objStmt.g().N() });
			}

			objTableName = objDML.IV();
			if (objTableName == null)
			{
				throw BtrieveErrorCatalog.CreateException("Connection", "It doesn't support to statement type '{0}' yet.", new object[] { objStmt.g().N() });
			}

			// An unqualified table resolves in the database location, the same default GetTables
			// uses for its schema.
			sCatalog = objTableName.J() == null ? objConnection.ResolveLocation() : objTableName.J();
			// The resolved catalog goes in the schema slot of kA, and only the first returned
			// table is used. If no table comes back, 'doesn't exist' is raised with the name
			// written as [catalog].[table].
			listTables = m_connection.kA(null, sCatalog, objTableName.p());
			if (listTables == null || listTables.Length < 1)
			{
				throw BtrieveErrorCatalog.CreateException("Connection", "The object '{0}' doesn't exist.", new object[] { "[" + sCatalog + "].[" + objTableName.p() + "]" });
			}

			// The xf$loc value stored by GetTables addresses the file. A value rejected by
			// ConnectionKeys.SJ stops execution, and the message names the attribute key rather
			// than the table.
			sLocation = listTables[0].qX("xf$loc");
			if (ConnectionKeys.SJ(sLocation))
			{
				throw BtrieveErrorCatalog.CreateException("Connection", "The object '{0}' doesn't exist.", new object[] { "xf$loc" });
			}

			// Each branch builds a TableRequest for the file and adds one FieldDefinition per
			// column in the statement's column list. The insert branch asks for the full
			// descriptor (bCompact false); the other three ask for the compact one.
			if (objDML is IInsertStatement)
			{
				objCacheTable = new TableRequest(sLocation);
				objConverter = new ColumnDescriptorBuilder(m_connection, m_cConnection.ResolveLocation());
				using (IColumnCursor<IColumnRef> columnCursor = objDML.Is().o())
				{
					while (columnCursor.MoveNext())
					{
						objCacheColumn = objConverter.BuildColumnInfo(objDML.IV(), columnCursor.Current, false);
						objCacheTable.Fields.Add(objCacheColumn);
					}
				}

				objResultSet = objConnection.OpenCursor(objCacheTable, objDML);
			}
			else if (objDML is IUpdateStatement)
			{
				objCacheTable = new TableRequest(sLocation);
				objConverter = new ColumnDescriptorBuilder(m_connection, m_cConnection.ResolveLocation());
				using (IColumnCursor<IColumnRef> columnCursor = objDML.Is().o())
				{
					while (columnCursor.MoveNext())
					{
						objCacheColumn = objConverter.BuildColumnInfo(objDML.IV(), columnCursor.Current, true);
						objCacheTable.Fields.Add(objCacheColumn);
					}
				}

				objResultSet = objConnection.Insert(objCacheTable);
			}
			else if (objDML is ISeekStatement)
			{
				objCacheTable = new TableRequest(sLocation);
				objConverter = new ColumnDescriptorBuilder(m_connection, m_cConnection.ResolveLocation());
				using (IColumnCursor<IColumnRef> columnCursor = objDML.Is().o())
				{
					while (columnCursor.MoveNext())
					{
						objCacheColumn = objConverter.BuildColumnInfo(objDML.IV(), columnCursor.Current, true);
						objCacheTable.Fields.Add(objCacheColumn);
					}
				}

				// This branch and the delete branch also attach a key condition. The statement's
				// condition must be a single column compared with a value on an indexed column, or
				// BuildKeyCondition throws.
				objConverter2 = new KeyConditionResolver(m_connection, m_cConnection.ResolveLocation());
				objCacheTable.Query = objConverter2.BuildKeyCondition(objDML.IV(), objDML.Il());
				objResultSet = objConnection.Update(objCacheTable);
			}
			else if (objDML is IDeleteStatement)
			{
				objCacheTable = new TableRequest(sLocation);
				objConverter = new ColumnDescriptorBuilder(m_connection, m_cConnection.ResolveLocation());
				using (IColumnCursor<IColumnRef> columnCursor = objDML.Is().o())
				{
					while (columnCursor.MoveNext())
					{
						objCacheColumn = objConverter.BuildColumnInfo(objDML.IV(), columnCursor.Current, true);
						objCacheTable.Fields.Add(objCacheColumn);
					}
				}

				objConverter2 = new KeyConditionResolver(m_connection, m_cConnection.ResolveLocation());
				objCacheTable.Query = objConverter2.BuildKeyCondition(objDML.IV(), objDML.Il());
				objResultSet = objConnection.Delete(objCacheTable);
			}
			else
			{
				// Any other DML kind is rejected under the "Btrieve" context rather than
				// "Connection". Localize uses the context to decide whether to look up the
				// message.
				string a_sConText = "Btrieve";
				string a_sCause = "It doesn't support to statement type '{0}' yet.";
				object[] a_sParams = new object[1];
				a_sParams[0] = objStmt.g();
				throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
			}

			return objResultSet;
		}

		public void TestConnection()
		{
			try
			{
				BtrieveDatabase objConnection = this.GetDatabase();
				objConnection.Release();
				// The cached database is released, then its metadata file is opened directly by
				// name as a probe. Any failure is wrapped in one BtrieveException. The finally
				// block always disconnects, so the next call opens the database again.
				BtrieveStatusChecks.OpenDatabaseFile(objConnection.DatabaseName, MetaDataHelper.GetFileName(3, objConnection.MetadataVersion), -1);
			}
			catch (System.Exception ex)
			{
				throw new BtrieveException("testConnection", "Test Connection failed", ex);
			}
			finally
			{
				this.CloseSession();
			}
		}

		public void OpenSession()
		{
			// Opens and caches the database if needed, then calls Release on it. The cached object
			// stays in place until CloseSession.
			this.GetDatabase().Release();
		}

		/// <summary>
		/// Disconnects and clears the cached object, so a later GetDatabase opens it again.
		/// </summary>
		public void CloseSession()
		{
			if (m_cConnection != null)
			{
				m_cConnection.Disconnect();
				m_cConnection = null;
			}
		}

		public void ResetState()
		{
		}

		/// <summary>
		/// Commit or rollback a transaction
		/// </summary>
		/// <param name="iCompletionType"> </param>
		public void EndTransaction(bool iCompletionType)
		{
			// false goes to CommitTransaction and true to RollbackTransaction.
			if (iCompletionType == false)
			{
				this.CommitTransaction();
			}
			else if (iCompletionType == true)
			{
				this.RollbackTransaction();
			}
		}

		public void CommitTransaction()
		{
			BtrieveDatabase objConnection = this.GetDatabase();
			objConnection.BeginTransaction();
		}

		public void RollbackTransaction()
		{
			BtrieveDatabase objConnection = this.GetDatabase();
			objConnection.EndTransaction();
		}

		public void ReloadSession()
		{
			BtrieveDatabase objConnection = this.GetDatabase();
			objConnection.AbortTransaction();
		}

		public void SetCommandTimeout(int iTimeout)
		{
		}

		private BtrieveDatabase GetDatabase()
		{
			// Opens the database on first use only. Each later call returns the same object until
			// CloseSession clears the field.
			if (m_cConnection == null)
			{
				m_cConnection = BtrieveDatabase.Open(m_connection).Self();
			}

			return m_cConnection;
		}

		/// <summary>
		/// Turns the column references of one statement into FieldDefinition values. The column
		/// lookup is built on the first column and reused, so one builder must serve the columns of
		/// a single table.
		/// </summary>
		internal sealed class ColumnDescriptorBuilder
		{
			private BtrieveConnection2 m_objConnection;
			private string m_sCurrentCatalog;
			private ColumnLookup m_objColumnLookup;

			public ColumnDescriptorBuilder(BtrieveConnection2 objConnection, string a_sCurrentCatalog)
			{
				this.m_objConnection = objConnection;
				m_sCurrentCatalog = a_sCurrentCatalog;
			}

			public FieldDefinition BuildColumnInfo(ITableName a_objTable, IColumnRef a_objExpr, bool bCompact)
			{
				string sCatalog, sSchema;
				ITableName objRef;
				ColumnInfo objCol;
				FieldDefinition objCacheColumn;
				// Only plain column expressions are accepted; any other reference is reported as a
				// missing column.
				if (a_objExpr is IColumnExpression)
				{
					if (m_objColumnLookup == null)
					{
						// Catalog and schema come from the table name, and each is overridden by
						// the column's own qualifier when it has one. A catalog that is still null
						// falls back to the location given to the constructor.
						sCatalog = a_objTable.J();
						sSchema = a_objTable.p();
						objRef = a_objExpr.XW();
						if (objRef != null)
						{
							if (objRef.J() != null)
							{
								sCatalog = objRef.J();
							}

							if (objRef.p() != null)
							{
								sSchema = objRef.p();
							}
						}

						if (sCatalog == null)
						{
							sCatalog = m_sCurrentCatalog;
						}

						m_objColumnLookup = new ColumnLookup(m_objConnection.kC(null, sCatalog, sSchema));
					}

					// A name the lookup cannot resolve raises the missing-column error with the
					// table's m() text.
					objCol = m_objColumnLookup.i(a_objExpr.e());
					if (objCol == null)
					{
						string a_sConText = "Connection";
						string a_sCause = "The column '{0}' doesn't exist in the table '{1}'.";
						object[] a_sParams = new object[2];
						a_sParams[0] = a_objExpr.e();
						a_sParams[1] = a_objTable.m();
						throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
					}

					// The compact form carries only the stored attributes (offset, size, data
					// type, decimals, flags) plus eF() and a_objExpr.w().a(). The full form adds
					// four column properties in front of those and ends with ei() instead of the
					// expression's value.
					if (bCompact)
					{
						objCacheColumn = new FieldDefinition(ConnectionKeys.x(objCol.qX("xe$offset"), -1), ConnectionKeys.x(objCol.qX("xe$size"), -1), ConnectionKeys.x(objCol.qX("xe$datatype"), -1), ConnectionKeys.x(objCol.qX("xe$dec"), -1), ConnectionKeys.x(objCol.qX("xe$flags"), -1), objCol.eF(), a_objExpr.w().a());
					}
					else
					{
						objCacheColumn = new FieldDefinition(objCol.m(), objCol.i(), objCol.a(), objCol.w(), ConnectionKeys.x(objCol.qX("xe$offset"), -1), ConnectionKeys.x(objCol.qX("xe$size"), -1), ConnectionKeys.x(objCol.qX("xe$datatype"), -1), ConnectionKeys.x(objCol.qX("xe$dec"), -1), ConnectionKeys.x(objCol.qX("xe$flags"), -1), objCol.eF(), objCol.ei());
					}

					return objCacheColumn;
				}

				{
					string a_sConText = "Connection";
					string a_sCause = "The column '{0}' doesn't exist in the table '{1}'.";
					object[] a_sParams = new object[2];
					a_sParams[0] = a_objExpr.e();
					a_sParams[1] = a_objTable.m();
					throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
				}
			}
		}

		/// <summary>
		/// Turns a statement's condition into a QueryCriteria for a key lookup. Like
		/// ColumnDescriptorBuilder, it caches its column lookup after the first call.
		/// </summary>
		internal sealed class KeyConditionResolver
		{
			private BtrieveConnection2 m_objConnection;
			private string m_sCurrentCatalog;
			private ColumnLookup m_objColumnLookup;

			public KeyConditionResolver(BtrieveConnection2 objConnection, string a_sCurrentCatalog)
			{
				m_objConnection = objConnection;
				m_sCurrentCatalog = a_sCurrentCatalog;
			}

			public QueryCriteria BuildKeyCondition(ITableName a_objTable, IKeyCondition a_objExpr)
			{
				IColumnRef objSubject;
				IValueExpression objValue;
				ColumnInfo objCol;
				int number;
				QueryCriteria objCache;
				// Rejects a missing condition, any condition that is not a comparison, and any
				// comparison whose o() is not a column reference or whose T() is not a value
				// expression.
				if (a_objExpr == null)
				{
					throw BtrieveErrorCatalog.CreateException("Connection", "The statement doesn't support without condition yet.", new object[0]);
				}

				if (!(a_objExpr is IComparison))
				{
					throw BtrieveErrorCatalog.CreateException("Connection", "This condition doesn't support yet.", new object[0]);
				}

				IComparison objCompare = (IComparison)a_objExpr;
				if (objCompare.o() is IColumnRef && objCompare.T() is IValueExpression)
				{
					objSubject = (IColumnRef)objCompare.o();
					objValue = (IValueExpression)objCompare.T();
				}
				else
				{
					throw BtrieveErrorCatalog.CreateException("Connection", "This condition doesn't support yet.", new object[0]);
				}

				if (m_objColumnLookup == null)
				{
					// Unlike the builder, this lookup ignores any qualifier on the column itself
					// and uses only the table name, with the same catalog fallback.
					string sCatalog = a_objTable.J();
					string sSchema = a_objTable.p();
					if (sCatalog == null)
					{
						sCatalog = m_sCurrentCatalog;
					}

					m_objColumnLookup = new ColumnLookup(m_objConnection.kC(null, sCatalog, sSchema));
				}

				objCol = m_objColumnLookup.i(objSubject.e());
				if (objCol == null)
				{
					string a_sConText = "Connection";
					string a_sCause = "The column '{0}' doesn't exist in the table '{1}'.";
					object[] a_sParams = new object[2];
					a_sParams[0] = objSubject.e();
					a_sParams[1] = a_objTable.m();
					throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
				}

				// The column must pass ei() and carry an xi$number other than -1.
				// ColumnFactory.CreateColumn writes -1 there when GetColumns found no matching key
				// segment.
				if (!objCol.ei())
				{
					string a_sConText = "Connection";
					string a_sCause = "The column '{0}' isn't the primary key in table '{1}'.";
					object[] a_sParams = new object[2];
					a_sParams[0] = objSubject.e();
					a_sParams[1] = objCol.a();
					throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
				}

				number = ConnectionKeys.x(objCol.qX("xi$number"), -1);
				if (- 1 == number)
				{
					string a_sConText = "Connection";
					string a_sCause = "The column '{0}' isn't the index in table '{1}'.";
					object[] a_sParams = new object[2];
					a_sParams[0] = objSubject.e();
					a_sParams[1] = a_objTable.p();
					throw BtrieveErrorCatalog.CreateException(a_sConText, a_sCause, a_sParams);
				}

				// The key number leads, followed by the stored column attributes, the comparison's
				// r() and the value's text from XE().o("").
				objCache = new QueryCriteria(number, ConnectionKeys.x(objCol.qX("xe$offset"), -1), ConnectionKeys.x(objCol.qX("xe$size"), -1), ConnectionKeys.x(objCol.qX("xe$datatype"), -1), ConnectionKeys.x(objCol.qX("xe$dec"), -1), ConnectionKeys.x(objCol.qX("xe$flags"), -1), objCompare.r(), objValue.XE().o(""));
				return objCache;
			}
		}
	}
}
