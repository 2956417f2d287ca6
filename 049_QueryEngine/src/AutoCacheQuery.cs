using System;

namespace QueryEngine
{
	internal class AutoCacheQuery : CacheableQueryBase
	{
		protected internal override void PrepareSelect()
		{
			
			base.PrepareSelect();
			// Rewriting runs only when epx.S() is false. The base class skips its own
			// PrepareSelect in that same case.
			if (!epx.S())
			{

				// A rewrite is needed only if at least one of these six parts of F is non-null;
				// otherwise F is left as it is.
				if (F.Z() != null || F.cT() != null || F.co() != null || F.cg() != null || F.cr() != null || F.cN() != null)
				{

					// AliasVisitor runs first, so the tables that DataTypeMapper.X reads below
					// come from the alias-processed F.
					new AliasVisitor(V).ProcessQuery(F);
					
					BaseProvider aqu = v();
					SynchronizedTable<string, ColumnCollection2> mf = new SynchronizedTable<string, ColumnCollection2>();
					// Walks the provider chain from v() inward through GetInner and stops at the
					// first ScriptedMetadataProvider. If there is none, mf stays empty and
					// PseudoColumnRewriter still runs with it.
					for (; aqu != null; aqu = aqu.GetInner())
					{
						if (aqu is ScriptedMetadataProvider)
						{
							try
							{
								// A new ScriptedMetadataProvider over V is used for the lookups.
								// aqu only decides, by its type, whether lookups happen at all.
								ScriptedMetadataProvider qb = new ScriptedMetadataProvider(V, null);
								ColumnList<QueryField> tables = DataTypeMapper.X(F.B());
								if (tables != null)
								{
									using (ItemSequence<QueryField> items = tables.n())
									{
										while (items.MoveNext())
										{
											QueryField t = items.Current;
											ColumnMetadata[] k = qb.GetIndexes(t.GetSchemaName(), t.GetTableName(), t.GetColumnName());
											if (k != null)
											{
												// Keyed by GetColumnName. A table whose GetIndexes
												// returns null gets no entry.
												mf.Swap(t.GetColumnName(), new ColumnCollection2(k));
											}
										}
									}
								}
							}
							catch (System.Exception)
							{
							}
							// Any exception in the lookup is swallowed and keeps the entries added
							// so far. The break ends the walk after the first
							// ScriptedMetadataProvider, whether or not its lookup succeeded.
							break;
						}
					}
					new PseudoColumnRewriter(V, mf).ProcessQuery(F);
				}
			}
		}
		
		protected internal override DbConnection2 WrapPlan(DbConnection2 plan)
		{
			// The base wraps the plan first. Then ept, F and the wrapped plan are passed to
			// V.KG().J, and that same plan object is returned.
			plan = base.WrapPlan(plan);
			ExtraProperties mz = V.KG();
			mz.J(ept, F, plan);
			return plan;
		}
		
		protected internal override DbConnection2 BuildResultSet()
		{
			int scanMode = R();
			BaseProvider provider = v();
			// Q is reused only when Q and epp are both non-null and Q's session g() equals F.g()
			// under an ordinal, case-sensitive comparison.
			if (this.Q != null && epp != null && String.Equals(this.Q.Ke().GetSession().g(), F.g(), StringComparison.Ordinal))
			{
				return provider.yj(this.Q, epo, scanMode);
			}
			
			SessionContext si = new SessionContext(F, E(), (string)null, null);
			// With MetadataOnly reported true by j.Gy, the session context carries W() under the
			// key "DataMetadata".
			if (j.Gy(SettingKey.MetadataOnly, false))
			{
				SynchronizedTable<string, object> si_prop = new SynchronizedTable<string, object>();
				si_prop.Swap("DataMetadata", this.W());
				si.SetValues(si_prop);
			}
			// Q is replaced before use, so the next call can reuse it through the check above.
			this.Q = Gb(provider, si);
			return provider.yj(this.Q, epo, scanMode);
		}
		
		public override bool mH()
		{
			bool rtn = false;
			
			if (F.Z() != null)
			{
				DataTypeMapper.k(F.Z());
			}
			// Captures the tree reference so the end of the method can detect, by reference and
			// not by content, whether any step replaced F.B().
			IQueryNode oldSql = F.B();
			
			OnCommandBound(F);
			// Expression resolution runs only for an ept with a column name that StringUtil.yv
			// rejects and no group spec, with Transformation on and epx.S() false. R is called
			// only if the resolved text differs from F.
			if (ept != null && !StringUtil.yv(ept.GetColumnName()) && !ept.HasGroupSpec() && V.Gy(SettingKey.Transformation, false) && !epx.S())
			{
				SqlText newSource = ExpressionResolver.i(F, this);
				if (!newSource.Equals(F))
				{
					rtn = true;
					R(newSource);
				}
			}
			
			// When pushdown is allowed and the root of bx() is a condition, root.p(true) decides
			// the outcome. If it holds, the clause is cleared with xG(null) and F is re-applied
			// through R. Otherwise G becomes 2, the value ExecuteQuery tests with
			// ColumnFlagHelper.TestFlagTwo.
			if (this.CanPushDownSpm())
			{
				// CanPushDownSpm has already checked that F.Z() and its bx() are non-null.
				ColumnMeta root = F.Z().bx().be();
				
				if (root.n() == ValueKind.Condition)
				{
					if (root.p(true))
					{
						F.Z().xG(null);
						
						R(F);
						
						rtn = true;
					}
					else
					{
						G = 2;
					}
				}
			}
			
			if (F.Z() != null)
			{
				// A Y() of zero on F.Z() also sets G to 2.
				if (F.Z().Y() == 0)
				{
					G = 2;
				}
			}

			// base.B() runs only when the tree was replaced.
			if (!ReferenceEquals(oldSql, F.B()))
			{
				rtn = true;
				base.B();
			}
			
			// The non-short-circuit OR makes base.mH run even after a local change.
			rtn |= base.mH();
			
			return rtn;
		}
		
		public override bool mG()
		{
			
			bool sortExists = V.Gy(SettingKey.SortPushDown, false);
			// Returns false only when epx.S() is false, SortPushDown is off, F.Z() exists, and
			// either bs() is null or DataTypeMapper.Y accepts its column name. This is the same
			// condition that sends ExecuteQuery to ForwardingQueryProvider.
			if (!epx.S() && !sortExists && F.Z() != null && (F.Z().bs() == null || DataTypeMapper.Y(F.Z().bs().GetColumnName())))
			{
				return false;
			}
			
			return true;
		}
		
		private bool CanPushDownSpm()
		{
			// BasicPushDown defaults to true, unlike the other settings here, which are read with
			// a false default. Missing parts refuse pushdown, as does a grouped root field of
			// bs(); otherwise bx().bQ() decides.
			bool doit = V.Gy(SettingKey.BasicPushDown, true);
			if (!doit)
			{
				return false;
			}
			
			ColumnSource fromss = F.Z();
			if (fromss == null || fromss.bx() == null)
			{
				return false;
			}
			
			if (fromss.bs() != null && fromss.bs().GetRootField() != null && fromss.bs().GetRootField().HasGroupSpec())
			{
				return false;
			}
			
			if (fromss.bx().bQ())
			{
				return true;
			}
			return false;
		}
	}

	internal sealed class ExportQuery : AutoCacheQuery
	{
		
		protected internal override void PrepareSelect()
		{
			NamedQueryBlock l = F.ci();
			this.exportTable = l.GetPrimaryField2();
			
			exportTarget = l.GetSourceName();
			string target = exportTarget;
			QueryField table = this.exportTable;
			// The target falls back from the source name to the primary field's schema, table and
			// then column name, taking the first one that StringUtil.yv rejects.
			if (StringUtil.yv(target))
			{
				target = table.GetSchemaName();
				if (StringUtil.yv(target))
				{
					target = table.GetTableName();
					if (StringUtil.yv(target))
					{
						target = table.GetColumnName();
					}
				}
			}
			// Only a target containing "://" is split into scheme and connection. Without one,
			// exportScheme stays unset and the statement runs as a normal select.
			string[] srvTable = SplitUrl(target);
			if (srvTable != null && srvTable.Length == 2)
			{
				exportScheme = srvTable[0];
				exportConnection = srvTable[1];
			}
			
			// With a scheme, F is reprinted from the block. With no SqlDialect setting the
			// "Sqlite" printer is used. A SqlDialect2 value goes to both the printer and SqlText.
			// Any other value is cast to a dialect name string.
			if (!StringUtil.yv(exportScheme))
			{
				object srvobj = j.HN(SettingKey.SqlDialect);
				if (null == srvobj)
				{
					F = SqlText.g(FormulaPrinter.B("Sqlite").MW(l.ToQueryBlock()));
				}
				else if (srvobj is SqlDialect2)
				{
					F = SqlText.S(FormulaPrinter.M((SqlDialect2) srvobj).MW(l.ToQueryBlock()), (SqlDialect2) srvobj);
				}
				else
				{
					F = SqlText.g(FormulaPrinter.B((string) srvobj).MW(l.ToQueryBlock()));
				}
			}
			base.PrepareSelect();
		}
		
		protected internal override void mP()
		{
			base.mP();
			
			// After the base checks, a statement with D set is rejected unless j.xb reports
			// SelectIntoFlag.
			if (this.D && !j.xb(CacheOperationFlags.SelectIntoFlag))
			{
				throw ErrorFactory.q("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"SELECT INTO"});
			}
		}
		
		protected internal override DbConnection2 ExecuteQuery()
		{
			DbConnection2 cwfscan = base.ExecuteQuery();

			// Without a scheme, the base result is returned as is and is not disposed here.
			if (StringUtil.yv(exportScheme))
			{
				return cwfscan;
			}
			
			try
			{
				ConnectionSettings matchCollection;
				ConnectionStringWriter buf = new ConnectionStringWriter();
				ConnectionStringParser sr2;
				sr2 = new ConnectionStringParser(exportConnection);

				// Re-adds every parsed pair, with Value as the key and Description as the value,
				// then appends OutputBom from j.Vz (default true).
				while (null != (matchCollection = sr2.ReadNextPair()))
				{
					buf.AddKeyValue(matchCollection.Value, matchCollection.Description);
				}
				buf.AddKeyValue("OutputBom", StringUtil.cs(j.Vz("OutputBom", true)));
				
				exportConnection = buf.ToConnectionString();
				
				BaseProvider exportProvider = CreateExportProvider(exportScheme, exportConnection);
				exportProvider.rr();
				
				ColumnMetadata[] ffel = cwfscan.GetColumns();
				SqlText to = SqlText.g(BuildCreateTableSql(exportTable, ffel));
				// CREATE TABLE runs once and its result is disposed at once. Q is replaced by this
				// handle.
				this.Q = Gb(exportProvider, new SessionContext(to, 1, (string)null, null));
				DbConnection2 insert = exportProvider.yj(this.Q, null, 0);
				insert.Dispose();
				
				SqlText to2 = SqlText.g(BuildInsertSql(exportTable, ffel));
				SessionContext to_2 = new SessionContext(to2, 1, (string)null, null);
				// The insert is prepared once through Pj and PA, then executed for every source
				// row with rud rebound.
				ConnectionHandle id_2 = exportProvider.Pj(to_2);
				exportProvider.PA(id_2);
				
				DataValueCollection rud = CreateParameters(ffel);
				int count = 0;
				for (; cwfscan.MoveNext(); )
				{
					// Parameter i takes source column i. This works because BuildInsertSql and
					// CreateParameters both walk ffel in the same order.
					for (int tmpI_0 = 0; tmpI_0 < rud.C(); tmpI_0++)
					{
						rud.t(tmpI_0).SetValue(cwfscan.GetValue(tmpI_0));
					}
					
					DbConnection2 input = exportProvider.yj(id_2, rud, 0);
					// For example, three source rows that each insert one row give a count of 3.
					count += input.GetAffectedRows();
					input.Dispose();
				}
				exportProvider.rP();
				
				return new ResultSetBuilder(j, null).ApplyLimit(count).GetResultSet();
			}
			finally
			{
				// The source result is disposed whether the export succeeds or throws.
				cwfscan.Dispose();
			}
		}
		
		/// <summary>
		/// For each column, cm.GetTableName() fills cd.u. Max length and store index are
		/// concatenated into strings for cd.o and cd.i. GetPrecision is mapped through ToSqlType.
		/// </summary>
		private static string BuildCreateTableSql(QueryField tableSchema, ColumnMetadata[] columnMetaList)
		{
			FormulaPrinter mb = FormulaPrinter.C();
			mb.R(new CreateTableStatement2(null));
			mb.MB(tableSchema);
			ColumnList<ColumnDefinition2> ml = new ColumnList<ColumnDefinition2>();
			int j = 0;
			for (; j < columnMetaList.Length; j++)
			{
				ColumnMetadata cm = columnMetaList[j];
				ColumnDefinition2 cd = new ColumnDefinition2();
				cd.u = cm.GetTableName();
				cd.o = string.Concat(cm.GetMaxLength());
				cd.i = string.Concat(cm.GetStoreIndex());
				
				cd.fey = ToSqlType(cm.GetPrecision());
				cd.G = cm.IsHidden();
				
				ml.Add(cd);
			}
			mb.f(ml);
			
			return mb.p();
		}
		
		/// <summary>
		/// Any code outside the twelve listed cases falls back to VARCHAR, the same result as 16.
		/// </summary>
		private static string ToSqlType(int type)
		{
			switch (type)
			{
				
				case 16: 
					return "VARCHAR";
				
				
				case 11: 
					return "INT";
				
				
				case 12: 
					return "BIGINT";
				
				
				case 10: 
					return "SMALLINT";
				
				
				case 3: 
					return "BIT";
				
				
				case 15: 
					return "FLOAT";
				
				
				case 8: 
					return "DOUBLE";
				
				
				case 7: 
					return "DECIMAL";
				
				
				case 6: 
					return "TIMESTAMP";
				
				
				case 5: 
					return "DATE";
				
				
				case 17: 
					return "TIME";
				
				
				case 1: 
					return "BINARY";
				
				
				default: 
					return "VARCHAR";
				}
		}
		
		/// <summary>
		/// Every column is paired with a "?" placeholder, and the same list is passed to both q and
		/// t.
		/// </summary>
		private static string BuildInsertSql(QueryField tableSchema, ColumnMetadata[] columnMetaList)
		{
			FormulaPrinter mb = FormulaPrinter.C();
			mb.g(new InsertStatement(null));
			mb.MB(tableSchema);
			ColumnList<ColumnBase> vl = new ColumnList<ColumnBase>();
			int j = 0;
			for (; j < columnMetaList.Length; j++)
			{
				ColumnMetadata cm = columnMetaList[j];
				vl.Add(new ResultColumn(cm.GetTableName(), new ColumnRef("?")));
			}
			mb.q(vl);
			mb.t(vl);
			
			return mb.p();
		}
		
		/// <summary>
		/// Builds one DataValue per column, in array order, starting with a null value, so index i
		/// matches the i-th placeholder.
		/// </summary>
		private static DataValueCollection CreateParameters(ColumnMetadata[] colMetaDataList)
		{
			DataValueCollection psmd = new DataValueCollection();
			int j = 0;
			for (; j < colMetaDataList.Length; j++)
			{
				ColumnMetadata cm = colMetaDataList[j];
				psmd.Add(new DataValue(cm.GetTableName(), cm.GetPrecision(), (object) null));
			}
			return psmd;
		}
		
		private static BaseProvider CreateExportProvider(string url, string conStr)
		{
			// The full string is stored under "_connection" and each pair under its Name. A parse
			// exception stops reading but keeps the pairs already stored.
			DataConnection fac = new DriverConstants("Data Export Provider");
			fac.Ve("_connection", conStr);
			ConnectionStringParser sr = new ConnectionStringParser(conStr);
			while (true)
			{
				try
				{
					ConnectionSettings matchCollection;
					if (null == (matchCollection = sr.ReadNextPair()))
					{
						break;
					}
					fac.Ve(matchCollection.Name, matchCollection.Description);
				}
				catch (System.Exception)
				{
					break;
				}
			}

			// url here is the scheme part. Only a scheme that StringUtil2.k matches with "csv"
			// yields a provider; any other scheme throws SinkException.
			if (StringUtil2.k(url, "csv"))
			{
				return new CsvConnection(fac, null);
			}
			else
			{
				throw new SinkException("", ErrorFactory.R("Invalid database URL: '{0}'", new object[]{url}));
			}
		}
		
		private static string[] SplitUrl(string url)
		{
			if (url != null)
			{
				// The search uses a lowercased copy but slices the original, so the parts keep
				// their case. A null string, or one without "://", gives null.
				string c = url.ToLower();
				int i = c.IndexOf("://");
				if (i > - 1)
				{
					return new string[2] { StringUtil2.C(url, 0, i), StringUtil2.C(url, i + 3, url.Length) };
				}
			}
			return null;
		}
		
		/// <summary>
		/// These four fields are set in PrepareSelect and read in ExecuteQuery. exportConnection is
		/// rewritten there with the OutputBom pair added.
		/// </summary>
		private QueryField exportTable;
		
		private string exportTarget;
		
		private string exportScheme;
		
		private string exportConnection;
	}
}
