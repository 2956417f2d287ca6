/*
 * Answers meta queries from a set of asys_* metadata tables. PrepareQuery checks the query text,
 * picks a name resolver once per instance from the connection option A(), and stores the rewritten
 * text in resolvedQuery. ExecuteCore later runs that text, so PrepareQuery must come first. When
 * the option is set, the text goes to a separate MetadataConnection. Otherwise the seven tables
 * are built in the connection's local session on first use, filled from the connection's table,
 * procedure and foreign-key metadata, and then queried there.
 */
using System;

namespace QueryEngine
{
	internal class MetaQueryCommand : QueryCommandBase
	{
		protected internal override void PrepareQuery()
		{
			base.PrepareQuery();
			string b = base.CurrentQuery.BE().V();
			CommandParameter e = CommandParameter.A(b);
			// The text is parsed only to validate it: if S() is null, the MetaQueryStatement error
			// is thrown before any resolver is made.
			bool i = !(e.S() == null);
			if (!i)
			{
				string t = "MetaQueryStatement";
				string v = "The '{0}' is invalid meta query.";
				object[] m = new object[1];
				m[0] = base.CurrentQuery.BE().V();
				throw ErrorFactory2.g(t, v, m);
			}
			// The resolver is made only on the first call and then kept, so its type is fixed by
			// the option as it stood then; ExecuteCore reads the option again on every call.
			i = !(nameResolver == null);
			if (!i)
			{
				i = !Connection.GetConnectionOptions().A();
				if (!i)
				{
					nameResolver = new BuiltSchemaQuery(Connection);
				}
				else
				{
					nameResolver = new StaticSchemaQuery(Connection);
				}
			}
			// Both execution paths run this text; it stays null until this line has run.
			this.resolvedQuery = nameResolver.ResolveName(b);
		}

		protected internal override DataReader ExecuteCore()
		{
			DataReader b;
			// Same option test as in PrepareQuery: set runs through MetadataConnection, clear runs
			// on the local session store.
			bool e = !Connection.GetConnectionOptions().A();
			if (!e)
			{
				b = this.ExecuteWithMetadataConnection();
			}
			else
			{
				b = this.ExecuteOnLocalStore();
			}
			return b;
		}

		/// <summary>
		/// On success it fills the tables if needed, prepares resolvedQuery as a select in the
		/// session, keeps the statement in base.Statement, and returns the reader lu produces with
		/// this command's Parameters.
		/// </summary>
		private DataReader ExecuteOnLocalStore()
		{
			// The session may be null; in that case nothing is populated and an empty result is
			// returned.
			DbSession b = Connection.GetConnectionInfo().j().e();
			bool z;
			try
			{
				z = b == null;
				if (!z)
				{
					this.PopulateMetadata(b);
					base.Statement = b.oG(new DbRequest(new CommandParameter(this.resolvedQuery, null, OperationType.Select), 1, null));
					base.Statement.SetAtEnd(true);
					return b.lu(base.Statement, Parameters, 0);
				}
			}
			catch (Exception e)
			{
				// After any failure, every asys_* table is dropped, each drop in its own try so
				// one failed drop does not stop the rest. MetadataTablesExist then finds no
				// tables, so the next call rebuilds them from scratch. oh() runs on the session
				// and the original exception is rethrown wrapped.
				for (int i = 0; i < MetaQueryCommand.allTableNames.Length; i++)
				{
					IResultCursor m = null;
					DataReader t = null;
					try
					{
						try
						{
							m = b.oG(new DbRequest(new CommandParameter("DROP TABLE " + MetaQueryCommand.QuoteTableName(new TableInfo(MetaQueryCommand.allTableNames[i])), null, OperationType.DropTable), 1));
							t = b.lu(m, null, 0);
						}
						catch (Exception)
						{
						}
					}
					finally
					{
						// The reader is closed before the cursor is reset, whether or not the drop
						// succeeded.
						z = t == null;
						if (!z)
						{
							t.Close();
						}
						z = m == null;
						if (!z)
						{
							m.Reset();
						}
					}
				}
				b.oh();
				throw ErrorFactory.Wrap(e);
			}
			// The empty result declares no columns either.
			return new QueryBuilder(Connection, null).T(new IColumnInfo[0], new JsonColumnList<JsonArray>()).R();
		}

		/// <summary>
		/// Runs resolvedQuery on a fresh MetadataConnection tied to this connection, at position 1,
		/// with this command's Parameters; nothing is kept between calls.
		/// </summary>
		private DataReader ExecuteWithMetadataConnection()
		{
			CommandParameter b = CommandParameter.A(this.resolvedQuery);
			MetadataConnection e = new MetadataConnection();
			e.Initialize(Connection);
			e.CurrentQuery = b;
			e.Position = 1;
			DataReader i = e.Execute(Parameters);
			return i;
		}

		/// <summary>
		/// Fills the tables only when MetadataTablesExist is false; otherwise rows from an earlier
		/// call are reused unchanged. The entry lists from Connection.I and Connection.k are
		/// handled the same way. Catalogs and schemas are included unless the options turn them
		/// off, since both default to true. Procedures follow, then foreign keys.
		/// </summary>
		private void PopulateMetadata(DbSession b)
		{
			bool e = this.MetadataTablesExist(b);
			if (!e)
			{
				this.CreateMetadataTables(b);
				MetadataRequest i = new MetadataRequest();
				i.A = false;
				i.V = Connection.GetOptionBool(ConnectionOption.IncludeCatalogs, true);
				i.W = Connection.GetOptionBool(ConnectionOption.IncludeSchemas, true);
				ITableEntry[] m = Connection.I(null, null, null, i);
				string t = Connection.GetOptionString("PseudoColumns");
				for (int v = 0; v < m.Length; v++)
				{
					// Through InsertTable these land positionally in asys_tables: W() as
					// TableName, B() as TableType, M() as CatalogName and V() as SchemaName. W()
					// also selects and filters the columns.
					string w = m[v].W();
					string z = m[v].M();
					string @as = m[v].V();
					string ba = m[v].B();
					ColumnOptions bb = new ColumnOptions();
					bb.q = true;
					bb.e = false;
					bb.c = true;
					// Only s varies, following ShowAPICallColumn (default false); the other flags
					// are fixed.
					bb.s = Connection.GetBoolOption("ShowAPICallColumn", false);
					// Columns are filtered against the PseudoColumns option read once above.
					ColumnMetadataCollection bc = new ColumnMetadataCollection(Connection.x(z, @as, w, bb)).FilterColumns(w, false, t);
					this.InsertTable(b, z, @as, w, ba, bc);
				}
				MetadataRequest bd = new MetadataRequest();
				bd.A = false;
				bd.V = Connection.GetOptionBool(ConnectionOption.IncludeCatalogs, true);
				bd.W = Connection.GetOptionBool(ConnectionOption.IncludeSchemas, true);
				ITableEntry[] be = Connection.k(null, null, null, bd);
				for (int bf = 0; bf < be.Length; bf++)
				{
					string bg = be[bf].W();
					string z = be[bf].M();
					string @as = be[bf].V();
					string ba = be[bf].B();
					ColumnOptions bb = new ColumnOptions();
					bb.q = true;
					bb.e = false;
					bb.c = true;
					bb.s = Connection.GetBoolOption("ShowAPICallColumn", false);
					ColumnMetadataCollection bc = new ColumnMetadataCollection(Connection.x(z, @as, bg, bb)).FilterColumns(bg, false, t);
					this.InsertTable(b, z, @as, bg, ba, bc);
				}
				ParameterSchema bh = Connection.QueryProcedures(null, null, null);
				// By argument order, F() becomes the procedure name, C() the catalog and W() the
				// schema of the procedure row.
				for (int bf = 0; bf < bh.g(); bf++)
				{
					string bi = bh.F(bf);
					string z = bh.C(bf);
					string @as = bh.W(bf);
					ParameterNameList bj = Connection.QueryProcedureResults(z, @as, bi);
					this.InsertProcedure(b, z, @as, bi, bj);
				}
				this.InsertForeignKeys(b);
			}
		}

		private bool MetadataTablesExist(DbSession b)
		{
			// Only asys_tables and asys_tablecolumns are checked; when both exist the other five
			// are not looked at and nothing is rebuilt.
			bool e = ColumnSpecFactory.A(b, new TableInfo(MetaQueryCommand.TablesTableName)) && ColumnSpecFactory.A(b, new TableInfo(MetaQueryCommand.TableColumnsTableName));
			return e;
		}

		/// <summary>
		/// Each CreateTable drops an existing table of that name first, so all seven tables start
		/// empty even if some survived from before.
		/// </summary>
		private void CreateMetadataTables(DbSession b)
		{
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.TablesTableName), MetaQueryCommand.TablesColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.TableColumnsTableName), MetaQueryCommand.TableColumnsColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.ProceduresTableName), MetaQueryCommand.ProceduresColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.ProcedureParametersTableName), MetaQueryCommand.ProcedureParametersColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.ConstraintsTableName), MetaQueryCommand.ConstraintsColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.ConstraintColumnsTableName), MetaQueryCommand.ConstraintColumnsColumns);
			this.CreateTable(b, this.CreateTableName(MetaQueryCommand.ForeignKeysTableName), MetaQueryCommand.ForeignKeysColumns);
		}

		/// <summary>
		/// Renders the table definition through SqlDialect from a TableIdentifier node holding the
		/// columns in array order, after dropping any existing table.
		/// </summary>
		private void CreateTable(DbSession b, TableInfo e, ColumnDefinition[] i)
		{
			bool z = !ColumnSpecFactory.A(b, e);
			if (!z)
			{
				this.ExecuteNonQuery(b, "DROP TABLE " + MetaQueryCommand.QuoteTableName(e), null);
			}
			TableIdentifier m = new TableIdentifier(null);
			m.KP(e);
			NodeList<ColumnDefinition> t = new NodeList<ColumnDefinition>();
			for (int v = 0; v < i.Length; v++)
			{
				t.Add(i[v]);
			}
			m.cl(t);
			SqlDialect w = SqlDialect.U();
			w.n(m);
			this.ExecuteNonQuery(b, w.C(), null);
		}

		private void InsertTable(DbSession b, string e, string i, string m, string t, ColumnMetadataCollection v)
		{
			this.InsertTableRow(b, e, i, m, t);
			// One asys_tablecolumns row per filtered column, then primary-key constraints for the
			// same columns.
			for (int w = 0; w < v.g(); w++)
			{
				this.InsertColumn(b, m, v, w);
			}
			this.InsertPrimaryKeys(b, m, v);
		}

		/// <summary>
		/// Each primary-key column gets its own constraint, so a key over two columns makes two
		/// constraints. Example: catalog c, schema s, table t, column id gives the name
		/// pk_c_s_t_id. That name is stored as both Id and ConstraintName, with TableName
		/// [c][s][t], plus a constraint-column row whose ColumnId is [c][s][t][id].
		/// </summary>
		private void InsertPrimaryKeys(DbSession b, string e, ColumnMetadataCollection i)
		{
			SqlBuilder m = new SqlBuilder();
			for (int t = 0; t < i.g(); t++)
			{
				bool v = !i.IsPrimaryKey(t);
				if (!v)
				{
					string w = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ConstraintsTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ConstraintsColumns));
					ExecutionContext z = new ExecutionContext();
					m.W(0);
					m.Py("pk_").Py(i.GetCatalogName(t)).Py("_").Py(i.GetSchemaName(t)).Py("_").Py(i.GetTableName(t)).Py("_").Py(i.GetColumnName(t));
					string @as = m.ToString();
					z.Add(new IParameterItem("p0", 16, @as));
					z.Add(new IParameterItem("p1", 16, MetaQueryCommand.BuildId(new string[]
					{
						i.GetCatalogName(t),
						i.GetSchemaName(t),
						i.GetTableName(t)
					})));
					z.Add(new IParameterItem("p2", 16, @as));
					z.Add(new IParameterItem("p3", 16, "PRIMARY KEY"));
					this.ExecuteNonQuery(b, w, z);
					// The same context is cleared and refilled so p0 to p2 line up with
					// ConstraintColumnsColumns.
					z.Clear();
					w = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ConstraintColumnsTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ConstraintColumnsColumns));
					z.Add(new IParameterItem("p0", 16, @as));
					z.Add(new IParameterItem("p1", 16, @as));
					z.Add(new IParameterItem("p2", 16, MetaQueryCommand.BuildId(new string[]
					{
						i.GetCatalogName(t),
						i.GetSchemaName(t),
						i.GetTableName(t),
						i.GetColumnName(t)
					})));
					this.ExecuteNonQuery(b, w, z);
				}
			}
		}

		/// <summary>
		/// Id is the four-part [catalog][schema][table][column] id, and ParentId the three-part id
		/// built the same way as the Id in InsertTableRow. The other values fill
		/// TableColumnsColumns strictly by position, so reordering either the array or these Add
		/// calls shifts values into other columns.
		/// </summary>
		private void InsertColumn(DbSession b, string e, ColumnMetadataCollection i, int m)
		{
			string t = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.TableColumnsTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.TableColumnsColumns));
			int v = i.GetDataTypeCode(m);
			ExecutionContext w = new ExecutionContext();
			w.Add(new IParameterItem("p0", 16, MetaQueryCommand.BuildId(new string[]
			{
				i.GetCatalogName(m),
				i.GetSchemaName(m),
				i.GetTableName(m),
				i.GetColumnName(m)
			})));
			w.Add(new IParameterItem("p1", 16, MetaQueryCommand.BuildId(new string[]
			{
				i.GetCatalogName(m),
				i.GetSchemaName(m),
				i.GetTableName(m)
			})));
			w.Add(new IParameterItem("p2", 16, i.GetCatalogName(m)));
			w.Add(new IParameterItem("p3", 16, i.GetSchemaName(m)));
			w.Add(new IParameterItem("p4", 16, i.GetColumnName(m)));
			w.Add(new IParameterItem("p5", 11, i.GetPrecision(m)));
			w.Add(new IParameterItem("p6", 11, i.IsIdentity(m)));
			// Codes that GetTypeName does not list are stored as varchar.
			w.Add(new IParameterItem("p7", 16, MetaQueryCommand.GetTypeName(i.GetDataTypeCode(m), "varchar")));
			w.Add(new IParameterItem("p8", 11, MetaQueryCommand.IsGeneratedColumn(m, i)));
			w.Add(new IParameterItem("p9", 11, i.IsReadOnly(m)));
			w.Add(new IParameterItem("p10", 11, MetaHelper.p(v)));
			this.ExecuteNonQuery(b, t, w);
		}

		private void InsertTableRow(DbSession b, string e, string i, string m, string t)
		{
			// Id is BuildId over catalog, schema and table, for example [c][s][t]; the remaining
			// values bind by position to TablesColumns.
			string v = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.TablesTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.TablesColumns));
			ExecutionContext w = new ExecutionContext();
			w.Add(new IParameterItem("p0", 16, MetaQueryCommand.BuildId(new string[]
			{
				e,
				i,
				m
			})));
			w.Add(new IParameterItem("p1", 16, m));
			w.Add(new IParameterItem("p2", 16, t));
			w.Add(new IParameterItem("p3", 16, e));
			w.Add(new IParameterItem("p4", 16, i));
			this.ExecuteNonQuery(b, v, w);
		}

		public void InsertProcedure(DbSession b, string e, string i, string m, ParameterNameList t)
		{
			this.InsertProcedureRow(b, e, i, m, "PROCEDURE");
			SyncHashtable<string, int> v = new SyncHashtable<string, int>();
			for (int w = 0; w < t.g(); w++)
			{
				string z = t.W(w).ToUpper();
				bool @as = !v.ContainsKey(z);
				if (!@as)
				{
					int ba = t.B(v.Get(z));
					int bb = t.B(w);
					@as = (ba != 1 || bb == 1);
					if (!@as)
					{
						v.Put(z, w);
					}
				}
				else
				{
					v.Put(z, w);
				}
			}
			KeyEnumerator bc = v.GetKeySnapshot();
			while (bc.NN())
			{
				string bd = (string)bc.NP();
				int be = v.Get(bd);
				this.InsertProcedureParameter(b, m, t, be);
			}
		}

		/// <summary>
		/// ParentId is the [catalog][schema][procedure] id from F, M and Q, the same shape as the
		/// procedure row's Id. Ordinal is passed as text built from x(m).
		/// </summary>
		private void InsertProcedureParameter(DbSession b, string e, ParameterNameList i, int m)
		{
			string t = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ProcedureParametersTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ProcedureParametersColumns));
			ExecutionContext v = new ExecutionContext();
			v.Add(new IParameterItem("p0", 16, i.W(m)));
			v.Add(new IParameterItem("p1", 16, MetaQueryCommand.BuildId(new string[]
			{
				i.F(m),
				i.M(m),
				i.Q(m)
			})));
			v.Add(new IParameterItem("p2", 16, i.F(m)));
			v.Add(new IParameterItem("p3", 16, i.M(m)));
			v.Add(new IParameterItem("p4", 16, i.Q(m)));
			v.Add(new IParameterItem("p5", 16, i.g(m)));
			v.Add(new IParameterItem("p6", 11, "" + i.x(m)));
			// Only B() equal to 1 is written as IN; every other value becomes INOUT.
			v.Add(new IParameterItem("p7", 16, (i.B(m) == 1) ? "IN" : "INOUT"));
			int w = i.A(m);
			v.Add(new IParameterItem("p8", 16, MetaQueryCommand.GetTypeName(i.A(m), "varchar")));
			v.Add(new IParameterItem("p9", 11, MetaHelper.p(w)));
			this.ExecuteNonQuery(b, t, v);
		}

		/// <summary>
		/// ProcedureType is whatever the caller passes; InsertProcedure always passes PROCEDURE.
		/// </summary>
		private void InsertProcedureRow(DbSession b, string e, string i, string m, string t)
		{
			string v = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ProceduresTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ProceduresColumns));
			ExecutionContext w = new ExecutionContext();
			w.Add(new IParameterItem("p0", 16, MetaQueryCommand.BuildId(new string[]
			{
				e,
				i,
				m
			})));
			w.Add(new IParameterItem("p1", 16, e));
			w.Add(new IParameterItem("p2", 16, i));
			w.Add(new IParameterItem("p3", 16, m));
			w.Add(new IParameterItem("p4", 16, t));
			this.ExecuteNonQuery(b, v, w);
		}

		private void InsertForeignKey(DbSession b, string e, string i, string m, string t, string v, string w, string z, string @as, string ba, int bb)
		{
			string bc = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ForeignKeysTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ForeignKeysColumns));
			ExecutionContext bd = new ExecutionContext();
			bd.Add(new IParameterItem("p0", 16, e));
			bd.Add(new IParameterItem("p1", 16, MetaQueryCommand.BuildId(new string[]
			{
				w,
				z,
				@as,
				ba
			})));
			bd.Add(new IParameterItem("p2", 16, MetaQueryCommand.BuildId(new string[]
			{
				i,
				m,
				t,
				v
			})));
			bd.Add(new IParameterItem("p3", 16, e));
			bd.Add(new IParameterItem("p4", 11, bb));
			this.ExecuteNonQuery(b, bc, bd);
			bc = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ConstraintsTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ConstraintsColumns));
			bd = new ExecutionContext();
			bd.Add(new IParameterItem("p0", 16, e));
			bd.Add(new IParameterItem("p1", 16, MetaQueryCommand.BuildId(new string[]
			{
				i,
				m,
				t
			})));
			bd.Add(new IParameterItem("p2", 16, e));
			bd.Add(new IParameterItem("p3", 16, "FOREIGN KEY"));
			this.ExecuteNonQuery(b, bc, bd);
			// The context made for the constraints insert is cleared and reused for the
			// constraint-column insert.
			bd.Clear();
			bc = MetaQueryCommand.BuildInsert(this.CreateTableName(MetaQueryCommand.ConstraintColumnsTableName), MetaQueryCommand.CreateValueList(MetaQueryCommand.ConstraintColumnsColumns));
			bd.Add(new IParameterItem("p0", 16, e));
			bd.Add(new IParameterItem("p1", 16, e));
			bd.Add(new IParameterItem("p2", 16, MetaQueryCommand.BuildId(new string[]
			{
				i,
				m,
				t,
				v
			})));
			this.ExecuteNonQuery(b, bc, bd);
		}

		/// <summary>
		/// Reads only the import-type rows of sys_foreignkeys through ExecuteQuery, which runs on
		/// Connection rather than on the local session b. Column positions are matched by name
		/// once. Any column not found keeps index -1, so its value is null in every row; a null
		/// column list leaves all nine null.
		/// </summary>
		private void InsertForeignKeys(DbSession b)
		{
			DataReader e = null;
			try
			{
				int i = -1;
				int m = -1;
				int t = -1;
				int v = -1;
				int w = -1;
				int z = -1;
				int @as = -1;
				int ba = -1;
				int bb = -1;
				e = this.ExecuteQuery("SELECT * FROM sys_foreignkeys WHERE ForeignKeyType='FOREIGNKEY_TYPE_IMPORT'", new ExecutionContext());
				IColumnInfo[] bc = e.GetColumns();
				bool bd = bc != null;
				if (bd)
				{
					for (int be = 0; be < bc.Length; be++)
					{
						IColumnInfo bf = bc[be];
						bd = !StringUtil.Ay("CatalogName", bf.mf());
						if (!bd)
						{
							m = be;
						}
						else
						{
							bd = !StringUtil.Ay("SchemaName", bf.mf());
							if (!bd)
							{
								t = be;
							}
							else
							{
								bd = !StringUtil.Ay("TableName", bf.mf());
								if (!bd)
								{
									v = be;
								}
								else
								{
									bd = !StringUtil.Ay("ColumnName", bf.mf());
									if (!bd)
									{
										w = be;
									}
									else
									{
										bd = !StringUtil.Ay("ReferencedCatalogName", bf.mf());
										if (!bd)
										{
											z = be;
										}
										else
										{
											bd = !StringUtil.Ay("ReferencedSchemaName", bf.mf());
											if (!bd)
											{
												@as = be;
											}
											else
											{
												bd = !StringUtil.Ay("ReferencedTableName", bf.mf());
												if (!bd)
												{
													ba = be;
												}
												else
												{
													bd = !StringUtil.Ay("ReferencedColumnName", bf.mf());
													if (!bd)
													{
														bb = be;
													}
													else
													{
														bd = !StringUtil.Ay("ForeignKeyName", bf.mf());
														if (!bd)
														{
															i = be;
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
				// The ordinal passed on is a running count over the whole result (0, 1, 2, ...),
				// not restarted per key.
				int bg = 0;
				while (e.HasRows())
				{
					string bh = null;
					string bi = null;
					string bj = null;
					string bk = null;
					string bl = null;
					string bm = null;
					string bn = null;
					string bo = null;
					string bp = null;
					bd = i == -1;
					if (!bd)
					{
						bh = (string)e.GetValue(i);
					}
					bd = m == -1;
					if (!bd)
					{
						bi = (string)e.GetValue(m);
					}
					bd = t == -1;
					if (!bd)
					{
						bj = (string)e.GetValue(t);
					}
					bd = v == -1;
					if (!bd)
					{
						bk = (string)e.GetValue(v);
					}
					bd = w == -1;
					if (!bd)
					{
						bl = (string)e.GetValue(w);
					}
					bd = z == -1;
					if (!bd)
					{
						bm = (string)e.GetValue(z);
					}
					bd = @as == -1;
					if (!bd)
					{
						bn = (string)e.GetValue(@as);
					}
					bd = ba == -1;
					if (!bd)
					{
						bo = (string)e.GetValue(ba);
					}
					bd = bb == -1;
					if (!bd)
					{
						bp = (string)e.GetValue(bb);
					}
					this.InsertForeignKey(b, bh, bi, bj, bk, bl, bm, bn, bo, bp, bg++);
				}
			}
			finally
			{
				// The reader is closed even when an insert throws.
				bool flag = e != null;
				if (flag)
				{
					e.Close();
				}
			}
		}

		/// <summary>
		/// Prepares the text as a cursor with oG and runs it through lu with the given parameters
		/// (null for DDL). It always closes the reader and then resets the cursor, even if either
		/// step throws. Nothing is returned, so any rows are discarded.
		/// </summary>
		private void ExecuteNonQuery(DbSession b, string e, ExecutionContext i)
		{
			IResultCursor m = null;
			DataReader t = null;
			try
			{
				m = b.oG(new DbRequest(CommandParameter.A(e), 1, null, null));
				t = b.lu(m, i, 0);
			}
			finally
			{
				bool v = t == null;
				if (!v)
				{
					t.Close();
				}
				v = (m == null);
				if (!v)
				{
					m.Reset();
				}
			}
		}

		/// <summary>
		/// Builds a statement on Connection through StatementBuilder and returns its open reader;
		/// the caller must close it, as InsertForeignKeys does.
		/// </summary>
		private DataReader ExecuteQuery(string b, ExecutionContext e)
		{
			StatementBuilder i = new StatementBuilder();
			QueryCommandBase m = i.CreateStatement(Connection, 1, b);
			DataReader t = m.Execute(e);
			return t;
		}

		private TableInfo CreateTableName(string b)
		{
			TableInfo e = new TableInfo(b);
			return e;
		}

		/// <summary>
		/// Concatenates each part in square brackets with no separator, skipping any part for which
		/// StringUtil.wF holds. Example: (c, s, t) gives [c][s][t], and if the schema part is
		/// skipped it gives [c][t].
		/// </summary>
		private static string BuildId(string[] b)
		{
			SqlBuilder e = new SqlBuilder();
			for (int i = 0; i < b.Length; i++)
			{
				bool t = StringUtil.wF(b[i]);
				if (!t)
				{
					e.Py("[").Py(b[i]).Py("]");
				}
			}
			string m = e.ToString();
			return m;
		}

		/// <summary>
		/// Same as IsNullable or IsUnique: false only for a column that is neither nullable nor
		/// unique. For example, not nullable but unique gives true.
		/// </summary>
		private static bool IsGeneratedColumn(int b, ColumnMetadataCollection e)
		{
			bool i = e.IsUnique(b);
			bool m = e.IsNullable(b);
			bool t;
			bool v = !m;
			if (v)
			{
				bool flag = !i;
				if (flag)
				{
					t = false;
				}
				else
				{
					t = true;
				}
			}
			else
			{
				t = true;
			}
			return t;
		}

		/// <summary>
		/// One dialect is made on first use and kept in a static field shared by all instances; mI
		/// renders the table name used in the DROP TABLE text.
		/// </summary>
		private static string QuoteTableName(TableInfo b)
		{
			bool i = MetaQueryCommand.cachedDialect == null;
			if (i)
			{
				MetaQueryCommand.cachedDialect = SqlDialect.U();
			}
			string e = MetaQueryCommand.cachedDialect.mI(b);
			return e;
		}

		/// <summary>
		/// The size goes into b as text only when nonzero: (Direction, VARCHAR, false, 10) gets 10,
		/// while (Ordinal, INTEGER, false, 0) gets none.
		/// </summary>
		private static ColumnDefinition Column(string b, string e, bool i, int m)
		{
			ColumnDefinition t = new ColumnDefinition();
			t.Y = b;
			t.L = e;
			t.e = i;
			bool v = m != 0;
			ColumnDefinition result;
			if (v)
			{
				t.b = "" + m;
				result = t;
			}
			else
			{
				result = t;
			}
			return result;
		}

		private static NodeList<Expression> CreateValueList(ColumnDefinition[] b)
		{
			NodeList<Expression> e = new NodeList<Expression>();
			for (int i = 0; i < b.Length; i++)
			{
				Expression m = new ColumnExpression(b[i].Y, new BoolConstant("@p" + i));
				e.Add(m);
			}
			NodeList<Expression> result = e;
			return result;
		}

		/// <summary>
		/// Renders an InsertSelect node for the table and value list through a fresh SqlDialect and
		/// returns the SQL text.
		/// </summary>
		private static string BuildInsert(TableInfo b, NodeList<Expression> e)
		{
			InsertSelect i = new InsertSelect(null);
			i.KP(b);
			i.KX(e);
			SqlDialect m = SqlDialect.U();
			m.n(i);
			string t = m.C();
			return t;
		}

		/// <summary>
		/// Unlisted codes such as 4, 13 or 14 return the fallback e, which every caller here sets
		/// to varchar.
		/// </summary>
		private static string GetTypeName(int b, string e)
		{
			string result;
			switch (b)
			{
			case 1:
				result = "binary";
				break;
			case 2:
				result = "tinyint";
				break;
			case 3:
				result = "bool";
				break;
			case 5:
				result = "date";
				break;
			case 6:
				result = "datetime";
				break;
			case 7:
				result = "decimal";
				break;
			case 8:
				result = "real";
				break;
			case 9:
				result = "uuid";
				break;
			case 10:
				result = "smallint";
				break;
			case 11:
				result = "int";
				break;
			case 12:
				result = "bigint";
				break;
			case 15:
				result = "float";
				break;
			case 16:
				result = "varchar";
				break;
			case 17:
				result = "time";
				break;
			default:
				result = e;
				break;
			}
			return result;
		}

		/// <summary>
		/// Used only by QuoteTableName; CreateTable and BuildInsert each make their own dialect.
		/// </summary>
		private static SqlDialect cachedDialect;

		/// <summary>
		/// Static initializers run in textual order, so these names must stay above allTableNames,
		/// which copies them; below it, its entries would be null.
		/// </summary>
		private static string TablesTableName = "asys_tables";

		private static string TableColumnsTableName = "asys_tablecolumns";

		private static string ConstraintsTableName = "asys_constraints";

		private static string ConstraintColumnsTableName = "asys_constraintcolumns";

		private static string ProceduresTableName = "asys_procedures";

		private static string ProcedureParametersTableName = "asys_procedureparameters";

		private static string ForeignKeysTableName = "asys_foreignkeys";

		/// <summary>
		/// The order in which ExecuteOnLocalStore drops the tables after a failure.
		/// </summary>
		protected internal static string[] allTableNames = new string[]
		{
			MetaQueryCommand.TablesTableName,
			MetaQueryCommand.TableColumnsTableName,
			MetaQueryCommand.ProceduresTableName,
			MetaQueryCommand.ProcedureParametersTableName,
			MetaQueryCommand.ConstraintsTableName,
			MetaQueryCommand.ConstraintColumnsTableName,
			MetaQueryCommand.ForeignKeysTableName
		};

		private static ColumnDefinition[] ConstraintColumnsColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ConstraintId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ColumnId", "VARCHAR", false, 200)
		};

		private static ColumnDefinition[] ConstraintsColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("TableName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ConstraintName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ConstraintType", "VARCHAR", false, 40)
		};

		private static ColumnDefinition[] ProcedureParametersColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ParentId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("CatalogName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("SchemaName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ProcedureName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ParameterName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("Ordinal", "INTEGER", false, 200),
			MetaQueryCommand.Column("Direction", "VARCHAR", false, 10),
			MetaQueryCommand.Column("DataType", "VARCHAR", false, 200),
			MetaQueryCommand.Column("Scale", "INTEGER", false, 200)
		};

		private static ColumnDefinition[] ProceduresColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("CatalogName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("SchemaName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ProcedureName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ProcedureType", "VARCHAR", false, 200)
		};

		private static ColumnDefinition[] TableColumnsColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ParentId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("CatalogName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("SchemaName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ColumnName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("Ordinal", "INTEGER", false, 0),
			MetaQueryCommand.Column("IsNullable", "INTEGER", false, 0),
			MetaQueryCommand.Column("DataType", "VARCHAR", false, 200),
			MetaQueryCommand.Column("IsDbGenerated", "INTEGER", false, 0),
			MetaQueryCommand.Column("IsOwnedByDB", "INTEGER", false, 0),
			MetaQueryCommand.Column("Scale", "INTEGER", false, 0)
		};

		private static ColumnDefinition[] TablesColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("TableName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("TableType", "VARCHAR", false, 200),
			MetaQueryCommand.Column("CatalogName", "VARCHAR", false, 200),
			MetaQueryCommand.Column("SchemaName", "VARCHAR", false, 200)
		};

		private static ColumnDefinition[] ForeignKeysColumns = new ColumnDefinition[]
		{
			MetaQueryCommand.Column("Id", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ToColumnId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("FromColumnId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("ConstraintId", "VARCHAR", false, 200),
			MetaQueryCommand.Column("Ordinal", "INTEGER", false, 200)
		};

		/// <summary>
		/// Made in the first PrepareQuery and reused on later ones.
		/// </summary>
		private INameResolver nameResolver = null;

		private string resolvedQuery = null;
	}
}
