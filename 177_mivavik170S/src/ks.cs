using System;
using EvdeFen.Sql;
namespace mivavik170S
{
	internal abstract class ks : Ub
	{

		// Cache
		protected internal int J = 0;



		protected internal abstract EvdeFen.Sql.IResultSet mA();


		protected ks()
		{
		}

		/// <summary>
		/// J is set only while still 0, autocache is on and GetGetDeleted() is null: it becomes 3,
		/// or 2 for a select when CacheQueryResult is off. A mode set earlier through p is kept.
		/// </summary>
		public override void x(nn connection, EvdeFen.Sql.SqlParser parser, int flags)
		{
			if (J == 0 && connection.h("autocache", false) && parser.GetGetDeleted() == null) 
			{
				J = 3;
				if (parser.GetSelect() != null && !connection.h("CacheQueryResult", false))
				{
					J = 2;
				}
			}			


			base.x(connection, parser, flags);
            
            

		}

		/// <summary>
		/// Any nonzero mode set here stops x from choosing one automatically.
		/// </summary>
		public void p(int cacheMode)
		{
			J = cacheMode;
		}

		/// <summary>
		/// Fails with code 240 when there is no connection and with code 201 when h.n() is false.
		/// </summary>
		protected internal override void AF()
		{
			if (base.h == null)
			{
				throw nb.h(240);
			}
			
			
			if (!base.h.n())
			{
				throw nb.h(201);
			} 


		}



	
	    /// <summary>
	    /// Mode 2 requires ReplicationTimeCheckColumns to be configured; without it, the error is
	    /// logged at level 1 and thrown.
	    /// </summary>
	    protected internal override void Ak()
		{
			if (J == 2 && IsW.W.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, new string[0]).Length == 0)
			{
				base.h.HF(HJ.t("Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.", new Object[0]), 1);

				throw new RU("SelectStatement", "Auto Cache is not supported in this provider unless you also set CacheQueryResult. This is because incremental updates are not possible.");
			}
			
			
			
			base.Ak();
	    	
		}

		/// <summary>
		/// The order of checks decides the result. Empty results come first, then a cache read,
		/// which is skipped in mode 1. A failed cache read is only logged, and execution falls
		/// through to the later paths.
		/// </summary>
		protected internal override EvdeFen.Sql.IResultSet Ax()
		{
			EvdeFen.Sql.IResultSet result = null;


			if (JP.L(B) && !IsW.W.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportSchemaOnlyQuery, false))
			{
				EvdeFen.Sql.SqlParser subPr = X();
				return new Fz(new AAE<AHA>(), subPr.GetStatement(), base.h, (Ub)this);
			}
			else if (s)
			{
				EvdeFen.Sql.SqlParser subPr = X();
				return new Fz(new AAE<AHA>(), subPr.GetStatement(), base.h, (Ub)this);
			}



			if (J != 1 && c())
			{
				try
				{
					return h();
				}
				catch (Exception e)
				{
					base.h.HF(HU.i("Cache failed: {0}", new object[]
					{
						Rz.XK(e)
					}), 1);
				}
			}

			
			
			

			// Unless SupportNoTableQuery is on, a select with an empty table name gets one row
			// with column "X" set to "X", wrapped in JO.
			if (!IsW.W.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportNoTableQuery, false) && alj.GetSelect() != null && alj.GetSelect().GetTableName().Equals(""))
			{
				AAE<AHA> data2 = new AAE<AHA>();
				AHA row2 = PA.a();
				row2.mm("X", "X");
				data2.Add(row2);

				EvdeFen.Sql.SqlParser subPr2 = r("Disable");
				return new JO(new Fz(data2, subPr2.GetStatement(), base.h, (Ub)this), subPr2.GetStatement(), base.h);
			}
			
			
			
			// Load data directly 
			if (J == 3)
			{


				EvdeFen.Sql.IResultSet ors = mA();
				// The cache copy through G is skipped only for a select statement that gs.f
				// accepts.
				if (!(alj.GetStatement() is EvdeFen.Sql.SqlSelectStatement) || !gs.f((EvdeFen.Sql.SqlSelectStatement)alj.GetSelect()))
				{
				    ors = G(base.h.AP().alv, ors);
				}
				return ors;
			}
			
			
			
			// Maintain Cache
			if (J == 2)
			{
				// Replication runs first, so the rewritten query reads current cached tables.
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables = EvdeFen.Sql.SqlUtilities.GetSourceTables(alj.GetStatement());
				
				ReplicateTables(tables);
				
				
// This code guarantees that the caching result is used for a MIN/MAX, etc query.		
				
				JI resolver = new JI();
				
				EvdeFen.Sql.SqlParser s2 = (EvdeFen.Sql.SqlParser)alj.Clone();
				
				VR nameOptions = VR.j(base.h.M(false));
				
				
				int count = tables.Size();
				AAz<string, string> columnMap = new AAz<string, string>();
				
				gR nrr = new gR();	
				
				// For each column of each source table, the alias "fullName[column]" passed
				// through Rz.bn is mapped to the name from Jn.I. Each column is also registered
				// with gR, which rewrites the cloned parser.
				for (int index = 0; index < count; index++) 
				{
		
					EvdeFen.Sql.SqlTable table = tables.Get(index);
					Hs dt = Un.y((EvdeFen.Sql.IDataConnection)base.h, table.GetCatalog(), table.GetSchema(), table.GetName());
					
					int colCount = 0;
					colCount = dt.W();
					
					
					for (int j2 = 0; j2 < colCount; j2++)
					{
						EvdeFen.Sql.ColumnInfo columnInfo = ((Jq<EvdeFen.Sql.ColumnInfo>)(dt)).D(j2);
				        String column = Jn.I(columnMap, table, columnInfo.GetColumnName(), nameOptions.m, !nameOptions.o);
				        String colAlias = Rz.bn(table.GetFullName() + "[" + columnInfo.GetColumnName() + "]");
				        columnMap.j(colAlias, column);
						
						nrr.G(table.GetCatalog(), table.GetSchema(), table.GetName(), columnInfo.GetColumnName());
						nrr.l(table.GetCatalog(), table.GetSchema(), table.GetName(), columnInfo.GetColumnName(), column);
						
					}
					
				}


				nrr.Modify(s2);

				gI nr2 = new gI();
				nr2.a(1);
				nr2.Modify(s2);

				// The clone is run through JI on the connection returned by h.n(false), using the
				// parameters S.
				resolver.x(base.h, s2, 1);
				resolver.W(base.h.n(false));


				result = resolver.Al(S);
				return result;
					
			}



			
			
			
			
			return mA();
			
		}

	    public override void Normalize(EvdeFen.Sql.SqlParser parser)
	    {
			base.Normalize(parser);
	    }

		/// <summary>
		/// Replicates only the listed tables, with a tolerance from CacheTolerance (default 600).
		/// When both W.W and W.C are rejected by Rz.bp, both are set to AP().o(). It runs with an
		/// empty parameter collection.
		/// </summary>
		private void ReplicateTables(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlTable> tables)
		{
			EvdeFen.Sql.SqlReplicateStatement sqlReplicateStatement = new EvdeFen.Sql.SqlReplicateStatement(null);
			sqlReplicateStatement.SetIncludedTables(tables);
			kl jdbcReplicateOperation = new kl();
			jdbcReplicateOperation.x(base.h, new EvdeFen.Sql.SqlParser(sqlReplicateStatement), 1);
			jdbcReplicateOperation.P = base.h.p("CacheTolerance", 600);
			
			if (Rz.bp(jdbcReplicateOperation.W.W) && Rz.bp(jdbcReplicateOperation.W.C))
			{		
				jdbcReplicateOperation.W.C = base.h.AP().o();
				jdbcReplicateOperation.W.W = base.h.AP().o();
			}

			jdbcReplicateOperation.Al(new EvdeFen.Sql.QueryParameterCollection());
		}

		/// <summary>
		/// Runs only when cacheCreate is given and the select has a non-empty table name; otherwise
		/// results is returned as is. Metadata is copied by index, so the expanded column list must
		/// be at least as long as the metadata array.
		/// </summary>
		protected internal EvdeFen.Sql.IResultSet G(cR cacheCreate, EvdeFen.Sql.IResultSet results)
		{
			if (cacheCreate != null && alj.GetSelect() != null && !Rz.bp(alj.GetSelect().GetTableName()))
			{

				// 1.  Create a copy of the query for the ResultSetCreate object but add a part of the query that selects against the temporary table.
				String tempTable = Ez.Y(alj.GetSelect().GetTableName());

				EvdeFen.Sql.SqlSelectStatement tableSelect = new EvdeFen.Sql.SqlSelectStatement(null);


				EvdeFen.Sql.SqlParser subPrResult = UU.h(alj, this);

				tableSelect.SetColumns((EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)subPrResult.GetSelect().GetColumns().Clone());

				EvdeFen.Sql.SqlTable fromTable = new EvdeFen.Sql.SqlTable(tempTable);
				tableSelect.SetTable(fromTable);
				

				EvdeFen.Sql.SqlParser sqlParser2 = new EvdeFen.Sql.SqlParser(null, tableSelect, EvdeFen.Sql.StatementType.SELECT);

				// Copy the metadata to the new query
				EvdeFen.Sql.ColumnInfo[] metadata = results.GetMetadata();

				for (int i = 0; i < metadata.Length; i++)
				{
					EvdeFen.Sql.SqlColumn column = sqlParser2.GetSelect().GetColumns().Get(i);
					EvdeFen.Sql.SqlColumnMeta m = new EvdeFen.Sql.SqlColumnMeta(metadata[i]);
					column.SetMetadata(m);

				}


				// Set the parameters on the ResultSetCreate object
				bool updateCacheAndDestroy = cacheCreate.W().A;
				bool suspendReplication = cacheCreate.W().K;
				bool serializeTypes = cacheCreate.W().B;
				// When the A flag is set, u is called on the temporary table before L sets it up.
				if (updateCacheAndDestroy)
				{
					cacheCreate.u(new EvdeFen.Sql.SqlTable(tempTable));
				}
				
				// Pass in the metadata of the record set
				cacheCreate.L(new EvdeFen.Sql.SqlTable(tempTable), sqlParser2.GetStatement(), metadata, serializeTypes, suspendReplication);

				// Each result set is passed to cacheCreate.K and completion to cacheCreate.j. If
				// building the wrapper throws, j(false) is called and the unwrapped results are
				// returned.
				try
				{
					return new Fq(results, delegate (EvdeFen.Sql.IResultSet rs)
                    {
                        cacheCreate.K(rs);
                    },
					delegate (bool cancelled)
                    {
                        cacheCreate.j(cancelled);
                    });
					
					
				}
				catch (Exception)
				{
					// Exception happened, remove the table
				    cacheCreate.j(false);
					return results;
				}
			}
			else
			{
				return results;
			}
		}

		/// <summary>
		/// Asks the connection context's DB cache y for this operation's result; this is called
		/// only after c() has checked that y is set.
		/// </summary>
		protected internal EvdeFen.Sql.IResultSet h()
		{
			Ul iConnContext = base.h.AP();
			Uy iDBCache = iConnContext.y;

			EvdeFen.Sql.IResultSet results = iDBCache.o(this);

			return results;
			
		}

		
		protected internal EvdeFen.Sql.SqlParser X()
		{
			EvdeFen.Sql.SqlParser result = r(null);
			return result;
		}

		
		/// <summary>
		/// AR() runs before anything else. An asterisk select is expanded through UU.h. If the
		/// first column has no metadata, a describe-table visitor fills it in, using an empty-named
		/// table when a is null; the name check can then fail only if GetName() returns null.
		/// </summary>
		protected internal EvdeFen.Sql.SqlParser r(string mode)
		{
			AR();
			EvdeFen.Sql.SqlParser sqlParser = alj;
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = alj.GetStatement().GetColumns();
			if (alj.GetSelect() != null && alj.GetSelect().IsAsteriskQuery())
			{
				sqlParser = UU.h(alj, this);
			}
			if (columns.Size() > 0 && columns.Get(0).GetMetadata() == null)
			{
				EvdeFen.Sql.SqlTable table = a;
				if (table == null)
				{
					table = new EvdeFen.Sql.SqlTable("");
				}
				if (table != null && table.GetName() != null)
				{
					WH jdbcDescribeTable = new WH(base.h);
					jdbcDescribeTable.E(mode);
					jdbcDescribeTable.o(alj, T);
					Eq ebq = new Eq(base.h, (JR)jdbcDescribeTable, table.GetCatalog(), table.GetSchema(), table.GetName(), T);
					sqlParser.GetStatement().Accept(ebq);
				}
			}

			return sqlParser;
		}

	    /// <summary>
	    /// True only with a DB cache, offline off, JP.L(B) false, and a select without joins.
	    /// </summary>
	    protected internal bool c()
	    {
			bool offline = base.h.h("offline", false);
			
			Ul iConnContext = base.h.AP();
			
			// If offline is set to true, then we know we are in offline mode.
			// Or if the DBCache object is not set in Connection properties.
			// Or we check if we have children already - so we don't go through this logic for replicate SELECT statements
			//    which append information to the select statement.
			bool result = ((iConnContext.y != null) && (!offline) && (!JP.L(B)) && alj.GetSelect() != null && !(alj.GetSelect().GetJoins().Size() > 0));
			
			return result;
	    	
	    }
	    
	    
	
	}
}
