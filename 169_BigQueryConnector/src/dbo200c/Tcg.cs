/*
 * Turns parsed SQL statements into the query text or row data the connector runs, and checks
 * whether a single-table SELECT meets a strict set of structural and per-column conditions.
 * Callers first supply metadata, schema, case and partition settings through the setters. J then
 * tests a statement, and c and a render text through visitors chosen by connection flags. The
 * getters expose the aliases, table mapping, generated flag and row count those calls leave
 * behind. The private Rewrite methods rebuild a SELECT tree recursively, qualifying columns,
 * expanding stars from metadata and reformatting date-time constants.
 */
using System;
using System.Linq;
using dbo0118;
using dbo200c;
using dbo0118.IO;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using dbo93c;
using dbo0118d;
using dbo0118.Security.Cryptography;
using System.Text.RegularExpressions;

namespace dbo200c
{
	internal class Tcg : Ae
	{

		/// <summary>
		/// Column metadata per table, keyed by lower-cased table name; J, AddTableColumns and
		/// RewriteCondition read it, so it must be set through T first.
		/// </summary>
		private fNL<string, eN> m_metadata ;
		private NJL m_tableSchema ;
		/// <summary>
		/// When false, RewriteColumn prefixes each column with its table alias or qualifier; when
		/// true, it emits the bare column name.
		/// </summary>
		private bool m_respectTableNameCase ;
		/// <summary>
		/// These three are filled only by the validator path of c, stored as null when that path
		/// yields an empty collection, and left unchanged by c's other paths.
		/// </summary>
		private Nkw<string> m_cachedSelectColumnAliases ;
		private fNL<string, string> m_cachedTableAliases ;
		private fNL<string, string> m_tableMapping ;
		private Nux m_tablesLogic ;
		/// <summary>
		/// Reset to false at the start of a, and set true only when a loads statements from
		/// metadata or materializes a client-side view.
		/// </summary>
		private bool m_sqlGenerated ;
		private bool m_requirePartitionFilter ;
		/// <summary>
		/// Count from PO on the statements a last loaded; a call that loads nothing leaves the
		/// previous count in place.
		/// </summary>
		private int m_updatedCount ;
		public Nkw<string> L()
		{
			var returned = m_cachedSelectColumnAliases ;
			return returned ;
		}
		public fNL<string, string> b()
		{
			var returned = m_cachedTableAliases ;
			return returned ;
		}
		public fNL<string, string> H()
		{
			var returned = m_tableMapping ;
			return returned ;
		}
		public bool E()
		{
			var returned = m_sqlGenerated ;
			return returned ;
		}
		public int m()
		{
			var returned = m_updatedCount ;
			return returned ;
		}
		public void T(fNL<string, eN> metadata)
		{
			m_metadata = metadata ;
		}
		public void y(NJL tableSchema)
		{
			m_tableSchema = tableSchema ;
		}
		public void H(bool respectTableNameCase)
		{
			m_respectTableNameCase = respectTableNameCase ;
		}
		public void E(bool requirePartitionFilter)
		{
			m_requirePartitionFilter = requirePartitionFilter ;
		}
		public void w(Nux tablesLogic)
		{
			m_tablesLogic = tablesLogic ;
		}
		/// <summary>
		/// Returns false for _PARTITIONTIME and _PARTITIONDATE, and for a column flagged
		/// partitionFilterReq when a partition filter is required. It also returns false for an
		/// aggregate column in a non-aggregate query and for columns of tables typed VIEW or
		/// EXTERNAL, where a missing type counts as TABLE. Every other column yields true.
		/// </summary>
		private bool checkIsPartitioned(Nwq column, bool aggregateQuery)
		{
			var colName = column . o() ;
			var isPartitionColumn = !colName.Equals("_PARTITIONTIME") && !colName.Equals("_PARTITIONDATE") ;
			if (!isPartitionColumn)
			{
				return false ;
			}
			if (m_requirePartitionFilter)
			{
				var isPartitionFilterReq = DZ.th(column.UQ("other:partitionFilterReq"), false) ;
				if (isPartitionFilterReq)
				{
					return false ;
				}
			}
			if (!aggregateQuery)
			{
				var aggregated = column.UQ("other:aggregate") ;
				if (DZ.th(aggregated, false))
				{
					return false ;
				}
			}
			var type = DZ.tE(column.UQ("other:tableType"), "TABLE").ToUpper() ;
			if (type.Equals("VIEW") || type.Equals("EXTERNAL"))
			{
				return false ;
			}
			return true ;
		}
		/// <summary>
		/// Returns true only for a SELECT with one plain FROM table and none of the tested clauses
		/// set; the first failed test returns false. If the table is in m_metadata, the list must
		/// be one star or exactly as many plain, unaliased columns as the table has, and each
		/// column must pass checkIsPartitioned. A table missing from metadata passes on the
		/// structural tests alone.
		/// </summary>
		public bool J(NSJ statement, bool aggregateQuery)
		{
			var columnsList = statement . u () ;
			if (columnsList is NSc)
			{
				var select = ((NSc)columnsList) ;
				if (select . UV () != null)
				{
					return false ;
				}
				if (select . Uf ())
				{
					return false ;
				}
				if (select . J () )
				{
					return false ;
				}
				if (select . jK () . E () > 0)
				{
					return false ;
				}
				if (select . o () != null)
				{
					return false ;
				}
				if (select . jR () . E () > 0)
				{
					return false ;
				}
				if (select . g () . E () > 1)
				{
					return false ;
				}
				if (select . I () != null)
				{
					return false ;
				}
				var from = select . UQ () ;
				if (from == null)
				{
					return false ;
				}
				if (from . o () != null)
				{
					return false ;
				}
				if (from . g () != null)
				{
					return false ;
				}
				if (from . x () != null)
				{
					return false ;
				}
				if (from . F () != null)
				{
					return false ;
				}
				// In an aggregate query, a set g is tolerated only when y is not -1.
				if (aggregateQuery == false)
				{
					if (((NSL)select) . g () != null)
					{
						return false ;
					}
				}
				else
				{
					if (((NSL)select) . g () != null && select . y () == -1)
					{
						return false ;
					}
				}
				var table = m_metadata . E (columnsList . d () . ToLower ()) ;
				if (table != null)
				{
					var selectColumns = select . UN () ;
					// Example: a table with 3 metadata columns accepts SELECT * or a list of
					// exactly 3 columns; a list of 2 fails here.
					var columnCountMatches = selectColumns . E () == table . r () ;
					var oneStarColumn = selectColumns . E () == 1 && selectColumns . u (0) is NIJ ;
					if (!columnCountMatches && !oneStarColumn)
					{
						return false ;
					}
					if (!oneStarColumn)
					{
						for (int i = 0; i < selectColumns.E(); i++)
						{
							var column = selectColumns.u(i) ;
							if (!(column is Nxv))
							{
								return false ;
							}
							if ((column is NIJ))
							{
								return false ;
							}
							if (column . jt ())
							{
								return false ;
							}
							var cName = table . T (column . E ()) ;
							if (!checkIsPartitioned(cName, aggregateQuery))
							{
								return false ;
							}
						}
					}
					else
					for (int i = 0; i < table.r(); i++)
					{
						// With a single star, every metadata column of the table is checked
						// instead of the listed ones.
						var cName = table . r (i) ;
						if (!checkIsPartitioned(cName, aggregateQuery))
						{
							return false ;
						}
					}
				}
				return true ;
			}
			else
			{
				return false ;
			}
		}
		/// <summary>
		/// Renders statement along one of three paths chosen by two connection flags. The TqD
		/// validator also refreshes the cached aliases and mapping; a TqN outputter works over a
		/// RewriteSelect copy; when the first flag is set, a TqB visitor works over the statement's
		/// own text. It works on the tree from statement.Ue(), and when Jx.v(parmLocations) is true
		/// the WHERE is first replaced by MakeWhereFalse.
		/// </summary>
		public string c(vP connection, NSJ statement, fNL<string, string> fnMapping, int parmLocations)
		{
			var po = connection . AV ("", false) ;
			var requestedParmInWhere = connection . AV ("", true) ;
			var att = (NSJ) statement . Ue () ;
			var columnsList = att . u () ;
			var transform = Jx . v (parmLocations) ;
			if (transform && columnsList is NSL)
			{
				columnsList = MakeWhereFalse((NSL)columnsList) ;
			}
			string content ;
			if (!po)
			{
				try
				{
					if (!requestedParmInWhere)
					{
						columnsList = Tco.I((NSL)columnsList) ;
						var validator = new TqD(NPD.F((Iv)new Tcu())) ;
						if (m_tablesLogic != null)
						{
							validator.p(m_tablesLogic) ;
						}
						validator.u(m_metadata) ;
						validator.m(transform) ;
						validator.x(m_requirePartitionFilter) ;
						validator.o(columnsList) ;
						content = validator.T() ;
						m_cachedSelectColumnAliases = validator.S() ;
						if (m_cachedSelectColumnAliases.UK () == 0)
						{
							m_cachedSelectColumnAliases = null ;
						}
						m_cachedTableAliases = validator.v() ;
						if (m_cachedTableAliases.S() == 0)
						{
							m_cachedTableAliases = null ;
						}
						m_tableMapping = validator.r() ;
						if (m_tableMapping.S() == 0)
						{
							m_tableMapping = null ;
						}
					}
					else
					{
						var outputter = new TqN(NPD.v("Sqlite")) ;
						outputter.d().F(true);
						outputter.b(transform) ;
						if (columnsList is NSc)
						{
							outputter.o ((NPT)RewriteSelect (fnMapping, (NSc)columnsList)) ;
						}
						else
						{
							// Raised inside the try, so the catch below rewraps it like any other
							// failure.
							throw new Bu("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT statements are supported.") ;
						}
						content = outputter.T() ;
					}
				}
				catch (System.Exception e)
				{
					// Only foD.r's rendering of the exception is passed to Bu here.
					throw new Bu("", foD.r (e)) ;
				}
			}
			else
			{
				content = att.F() ;
				var visitor = new TqB(content, m_tableSchema, connection . AV ("", false)) ;
				content = visitor.o () ;
			}
			return content ;
		}
		/// <summary>
		/// Runs the FROM part's text as a query, registers the cursor's columns for table in
		/// metadata, then copies every row in with each value converted by ToString; nulls stay
		/// null. It is used by a to fill the temporary table for client-side views.
		/// </summary>
		public void o(vP connection, fIf stmt, NSJ statement, AZ metadata, NIN table)
		{
			var query = connection . Di () . AZ (connection, 1, statement . JJ () . H () . ToString ()) ;
			Sq cursor = query . GN (m_tableSchema) ;
			Nwq[] columns = cursor . GO () ;
			metadata.c(table, columns);
			while (cursor.GP())
			{
				var row = new fwx();
				for (int i = 0; i < columns.Length; i++)
				{
					object value = cursor . Ds(i) ;
					row.Add(value != null ? value.ToString() : null);
				}
				metadata.d(table, row);
			}
		}
		/// <summary>
		/// Expands the select list for one of the four client-side views. Each star becomes that
		/// view's fixed column names, qualified by the FROM table, and other items pass through.
		/// Example: SELECT * FROM Projects yields Id, Kind, FriendlyName, NumericId and
		/// ProjectReference_ProjectId. Any other table name throws.
		/// </summary>
		public NPv<NPY> g(NSJ statement)
		{
			NPv<NPY> columns = new NPv<NPY>();
			string normalizedTableName = ((NPT)statement.JJ().H()).d().ToLower();
			string[] colNames;
			if (normalizedTableName.Equals("datasets"))
			{
				colNames = new string[]
				{
					"Id",
					"Kind",
					"FriendlyName",
					"DatasetReference_ProjectId",
					"DatasetReference_DatasetId"
				} ;
			}
			else
			{
				if (normalizedTableName.Equals("projects"))
				{
					colNames = new string[]
					{
						"Id",
						"Kind",
						"FriendlyName",
						"NumericId",
						"ProjectReference_ProjectId"
					} ;
				}
				else
				{
					if (normalizedTableName.Equals("partitionslist"))
					{
						colNames = new string[]
						{
							"Id",
							"ProjectId",
							"DatasetId",
							"TableName",
							"ColumnName",
							"ColumnType",
							"Kind",
							"RequireFilter"
						} ;
					}
					else
					{
						if (normalizedTableName.Equals("partitionsvalues"))
						{
							colNames = new string[]
							{
								"Id",
								"RangeLow",
								"RangeHigh",
								"RangeInterval"
							} ;
						}
						else
						{
							throw new Bu("GoogleBigQuery", "Unknown client-side view " + normalizedTableName) ;
						}
					}
				}
			}
			NPw<NPY> enumerator = statement.JJ().H().UN().o();
			try
			{
				while (enumerator.MoveNext())
				{
					NPY column = enumerator.Current;
					if (column is NIJ)
					{
						foreach (string col in colNames)
						{
							columns.Add(new Nxv(statement.JJ().H().UQ(), col));
						}
					}
					else
					{
						columns.Add(column);
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return columns;
		}
		/// <summary>
		/// Renders statement, first loading prepared statements for a SELECT's FROM table from
		/// connection.GD(). When NIx.b accepts the name, a lookup failure is swallowed, leaving
		/// statements null and m_sqlGenerated false. The four client-side views are instead
		/// materialized into a temporary ViewLoadTable through o. Unless the connection flag is
		/// set, a TqP visitor in MySQL dialect renders the text from those statements and the
		/// metadata; otherwise the Ue copy's raw text is returned.
		/// </summary>
		public string a(vP connection, fIf stmt, NSJ statement)
		{
			var xpoConn = connection.AV("", false) ;
			var att = (NSJ) statement.Ue() ;
			m_sqlGenerated = false ;
			Ac statements = null;
			var needStatements = statement . T () == NIY . Select && statement . JJ () . H () != null ;
			if (needStatements)
			{
				var metadata = connection . GD () ;
				var tableName = statement . JJ () . H () . UQ () ;
				if (NIx.b(tableName.S()))
				{
					try
					{
						statements = metadata.v(tableName) ;
						m_updatedCount = statements.PO() ;
						m_sqlGenerated = true;
					}
					catch (System.Exception)
					{
					}
				}
				else
				{
					if (DZ.tn(tableName.S(), "Projects") || DZ.tn(tableName.S(), "Datasets") || DZ.tn(tableName.S(), "PartitionsList") || DZ.tn(tableName.S(), "PartitionsValues"))
					{
						// Raised before the load, so the flag stays true even when the load below
						// throws.
						m_sqlGenerated = true ;
						try
						{
							var transformation = new NIN("ViewLoadTable") ;
							o(connection, stmt, statement, metadata, transformation) ;
							statements = metadata.v(transformation) ;
							m_updatedCount = statements.PO() ;
							metadata.L(transformation) ;
						}
						catch (System.Exception e)
						{
							// Unlike c, the original exception is passed to Bu as a third
							// argument.
							throw new Bu("BigQuery", DZ.dO (e), e) ;
						}
					}
				}
			}
			string content;
			if (!xpoConn)
			{
				try
				{
					var visitor = new TqP(NPD.v("MySQL")) ;
					visitor.F(statements) ;
					visitor.u(m_metadata) ;
					visitor.S(att.u()) ;
					content = visitor.T() ;
					visitor.b() ;
				}
				catch (System.Exception e)
				{
					throw new Bu("", foD.r (e)) ;
				}
			}
			else
			{
				content = att.F() ;
			}
			return content ;
		}
		/// <summary>
		/// Rebuilds a SELECT for the TqN path. It picks the FROM source: the join chain through
		/// RewriteTable when Uf is true, a FROM function, a recursively rewritten nested select, or
		/// the table as is. Columns, WHERE, HAVING, ORDER BY and GROUP BY are rewritten, and every
		/// other part is copied into a new NSc.
		/// </summary>
		private NSc RewriteSelect(fNL<string, string> fnMapping, NSc select)
		{
			NIN table = null;
			if (select.Uf())
			{
				table = RewriteTable(fnMapping, select.UQ());
			}
			else if (select.UQ().o() != null)
			{
				table = new NIN(RewriteFunction(select.UQ().o(), select.Uf()));
			}
			else if (select.UQ().g() != null)
			{
				NSc nestedSelect = RewriteSelect(fnMapping, (NSc)select.UQ().g());
				table = new NIN((NSL)nestedSelect, select.UQ().S(), select.UQ().k());
			}
			else
			{
				table = select.UQ();
			}
			NPv<NPY> columns = CollectColumns(select, select.Uf());
			// An empty expansion falls back to a single star, so the rebuilt query always has a
			// select list.
			if (columns.E() == 0)
			{
				columns.Add(new NIJ());
			}
			NPc whereCondition = (NPc)RewriteCondition((NPT)select, (NPe)select.UV(), select.Uf());
			NPv<NSv> orderBy = RewriteOrderBy((NSL)select);
			NPv<NPe> groupBy = RewriteGroupBy(select);
			NPc havingCondition = (NPc)RewriteCondition((NPT)select, (NPe)select.o(), select.Uf());
			return new NSc(columns, havingCondition, whereCondition, orderBy, groupBy, select.ji(), table, select.c(), select.jM(), ((NSL)select).g(), select.r(), select.J(), select.v());
		}
		/// <summary>
		/// Parses originalStatement and returns its select list as a comma-separated string, using
		/// each alias when non-empty and the name otherwise. For a UNION it follows E() to the
		/// leftmost branch, which must be a SELECT or it throws. It returns null for other
		/// statement kinds, an empty list or any star left after expansion. Example: columns
		/// aliased x and y give "x,y".
		/// </summary>
		public string S(string originalStatement)
		{
			NSJ originalStatementTree = NSJ . a (originalStatement) ;
			fJk columnList = new fJk () ;
			NSc select ;
			if ( ((originalStatementTree . u () is NSc) || (originalStatementTree . u () is NSm)))
			{
				if ((originalStatementTree.u() is NSc))
				{
					select = ((NSc)originalStatementTree.u()) ;
				}
				else
				{
					NSL left = ((NSm)originalStatementTree.u()).E();
					while (left is NSm)
					{
						left = ((NSm)left).E();
					}
					if (left is NSc)
					{
						select = ((NSc)left);
					}
					else
					{
						throw new Bu("GoogleBigQueryAttributeBuilder", "Invalid statement type, only SELECT or UNION statements are supported.") ;
					}
				}
				NPv<NPY> columnExpressions = CollectColumns(select, select.Uf());
				if (columnExpressions.E() == 0)
				{
					return null;
				}
				else
				{
					NPw<NPY> enumerator = columnExpressions.o();
					try
					{
						while (enumerator.MoveNext())
						{
							NPY column = enumerator.Current;
							if (column is NIJ)
							{
								return null;
							}
							if (!DZ.Kn(column.k()))
							{
								columnList.ii(column.k()).ii(",");
							}
							else
							{
								columnList.ii(column.E()).ii(",");
							}
						}
					}
					finally
					{
						if (enumerator != null)
						{
							((IDisposable)enumerator).Dispose();
						}
					}
					// Drops the trailing comma; at least one column was appended here, so there is
					// always one to remove.
					columnList.J(columnList.r() - 1);
				}
			}
			else
			{
				return null;
			}
			return columnList.ToString();
		}
		/// <summary>
		/// Takes the output table from the tree when u() has a non-empty d(); otherwise it scans
		/// the raw text for the first " FROM ", ignoring case, and takes the next word. Example:
		/// "SELECT *\nFROM Orders WHERE x" becomes "SELECT * FROM Orders WHERE x", the match is at
		/// 8, the name starts at 14 and is cut at the next space to Orders. With no match, IndexOf
		/// gives -1 and scanning starts at index 5.
		/// </summary>
		public NIN a(NSJ statement)
		{
			NIN outputTable;
			if (statement.u() != null && !DZ.Kn(statement.u().d()))
			{
				outputTable = statement.u().UQ();
			}
			else
			{
				string data = statement.F();
				string substr = " FROM ";
				string scan = data.Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
				string tableName = fJr.k(scan, scan.IndexOf(substr, StringComparison.OrdinalIgnoreCase) + substr.Length) ;
				if (tableName.IndexOf(" ") > 0)
				{
					tableName = fJr.k(tableName, 0, tableName.IndexOf(" ")) ;
				}
				if (tableName.StartsWith("[") && tableName.EndsWith("]"))
				{
					tableName = fJr.k(tableName, 1, tableName.Length - 1) ;
				}
				outputTable = new NIN(tableName) ;
			}
			return outputTable ;
		}
		/// <summary>
		/// Appends every metadata column of t, qualified with t when loadNullColumns is true and
		/// bare otherwise. When t wraps a nested select, it then appends that select's list,
		/// rewriting plain columns and functions and copying stars and other items. A table with
		/// neither adds nothing.
		/// </summary>
		private void AddTableColumns(NIN t, NSc statement, bool loadNullColumns, NPv<NPY> list)
		{
			if (m_metadata.ContainsKey(t.S().ToLower()))
			{
				var metadata = m_metadata.E(t.S().ToLower()) ;
				foreach (var col in metadata.L())
				{
					if (loadNullColumns)
					{
						list.Add(RewriteColumn(new Nxv(t, col.o()), loadNullColumns, true)) ;
					}
					else
					{
						list.Add(RewriteColumn(new Nxv(col.o()), loadNullColumns, true)) ;
					}
				}
			}
			if (t.g() != null)
			{
				NPw<NPY> enumerator = t.g().UN().o();
				try
				{
					while (enumerator.MoveNext())
					{
						NPY nextColumn = enumerator.Current;
						if (nextColumn is NIJ)
						{
							list.Add(nextColumn) ;
						}
						else
						if (nextColumn is Nxv)
						{
							list.Add(RewriteColumn((Nxv)nextColumn, loadNullColumns, true)) ;
						}
						else
						if (nextColumn is NxI)
						{
							list.Add(RewriteFunction((NxI)nextColumn, loadNullColumns)) ;
						}
						else
						{
							list.Add(nextColumn) ;
						}
					}
				}
				finally
				{
					if (enumerator != null)
					{
						((IDisposable)enumerator).Dispose();
					}
				}
			}
		}
		/// <summary>
		/// Builds q's rewritten select list. A star qualified by a table that q.ti resolves expands
		/// only that table. Any other star expands every FROM table, plus each join target when
		/// loadNullColumns is true. Plain columns and functions go through the rewrite methods, and
		/// anything else is copied.
		/// </summary>
		private NPv<NPY> CollectColumns(NSc q, bool loadNullColumns)
		{
			var columns = new NPv<NPY>() ;
			NPw<NPY> enumerator = q.UN().o();
			try
			{
				while (enumerator.MoveNext())
				{
					NPY col = enumerator.Current;
					if (col is NIJ)
					{
						NIN table = col.jD() ;
						if (table != null)
						{
							table = q.ti(table.k()) ;
						}
						if (table != null)
						{
							AddTableColumns(table, q, loadNullColumns, columns);
						}
						else
						{
							NPw<NIN> fromTables = q.g().o();
							try
							{
								while (fromTables.MoveNext())
								{
									AddTableColumns(fromTables.Current, q, loadNullColumns, columns);
								}
							}
							finally
							{
								if (fromTables != null)
								{
									((IDisposable)fromTables).Dispose();
								}
							}
							if (loadNullColumns)
							{
								NPw<NxL> joins = q.jX().o();
								try
								{
									while (joins.MoveNext())
									{
										AddTableColumns(joins.Current.w(), q, loadNullColumns, columns);
									}
								}
								finally
								{
									if (joins != null)
									{
										((IDisposable)joins).Dispose();
									}
								}
							}
						}
						// This counts the whole output list, so an unexpandable star is kept only
						// when nothing was added before it.
						if (columns.E() == 0)
						{
							columns.Add(col) ;
						}
					}
					else
					if (col is Nxv)
					{
						columns.Add(RewriteColumn((Nxv)col, loadNullColumns, true)) ;
					}
					else
					if (col is NxI)
					{
						columns.Add(RewriteFunction((NxI)col, loadNullColumns)) ;
					}
					else
					{
						columns.Add(col) ;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return columns ;
		}
		/// <summary>
		/// Returns a new function whose column arguments are rewritten with aliases kept and whose
		/// nested functions are rewritten recursively. For CAST, constant arguments whose text is
		/// -1 are dropped; other arguments are copied in order.
		/// </summary>
		private NxI RewriteFunction(NxI f, bool loadNullColumns)
		{
			var list = new NPv<NPe>() ;
			NPw<NPe> enumerator = f.F().o();
			try
			{
				while (enumerator.MoveNext())
				{
					NPe col = enumerator.Current;
					if (col is Nxv)
					{
						Nxv col2 = RewriteColumn((Nxv)col, loadNullColumns, true) ;
						list.Add(col2) ;
						continue;
					}
					if (col is NxI)
					{
						NxI function = RewriteFunction((NxI)col, loadNullColumns) ;
						list.Add(function) ;
						continue;
					}
					if (f.x().ToLower().Equals("cast") && col is NIA && ((NIA)col).g().Equals("-1"))
					{
						continue;
					}
					list.Add(col) ;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			var function2 = new NxI(f.E(), f.k(), list, f.y()) ;
			return function2 ;
		}
		/// <summary>
		/// Same rewrite with the alias always dropped; conditions and join conditions use this
		/// form.
		/// </summary>
		private Nxv RewriteColumn(Nxv col, bool loadNullColumns)
		{
			Nxv updatedCol = RewriteColumn(col, loadNullColumns, false) ;
			return updatedCol ;
		}
		/// <summary>
		/// Names the new column prefix.name. The prefix is the table's k() when jD() exists and
		/// jq() holds, otherwise the column's own qualifier J(); a null prefix, or
		/// m_respectTableNameCase set, gives the bare name. Example: column Amount with qualifier o
		/// becomes o.Amount. The alias k() is kept only when returnBuiltColsArrayWithAlias is true
		/// and jt() reports one.
		/// </summary>
		private Nxv RewriteColumn(Nxv col, bool loadNullColumns, bool returnBuiltColsArrayWithAlias)
		{
			string useTblName = null;
			if (!m_respectTableNameCase)
			{
				useTblName = col.jD() != null && col.jD().jq() ? col.jD().k() : col.J() ;
			}
			var colName = useTblName == null ? col.E() : useTblName + "." + col.E() ;
			Nxv updatedCol;
			if (returnBuiltColsArrayWithAlias)
			{
				updatedCol = col.jt() ? new Nxv(colName, col.k()) : new Nxv(colName);
			}
			else
			{
				updatedCol = new Nxv(colName);
			}
			return updatedCol ;
		}
		/// <summary>
		/// Copies a condition tree recursively: NPq nodes rebuild both sides, NxN wraps its
		/// rewritten operand, NPZ comparisons rewrite their operands, and any other node is
		/// returned unchanged.
		/// </summary>
		private NPe RewriteCondition(NPT statement, NPe updatedStatement, bool loadNullColumns)
		{
			NPe result;
			if (updatedStatement is NPq)
			{
				NPe left = ((NPq)updatedStatement).p() ;
				left = RewriteCondition(statement, left, loadNullColumns) ;
				NPe right = ((NPq)updatedStatement).u() ;
				right = RewriteCondition(statement, right, loadNullColumns) ;
				Nxm op = ((NPq)updatedStatement).m() ;
				result = new NPq(left, op, right) ;
			}
			else
			if (updatedStatement is NPZ)
			{
				NPe var = ((NPZ)updatedStatement).H() ;
				string outerTableName = null ;
				string originalProbablePrefix = null ;
				if ( (var is Nxv))
				{
					var normalCol = (Nxv)var ;
					outerTableName = normalCol.E() ;
					originalProbablePrefix = normalCol.J() ;
					if (originalProbablePrefix == null)
					{
						originalProbablePrefix = statement . d () ;
					}
					var = RewriteColumn(normalCol, loadNullColumns) ;
				}
				else
				if ( (var is NxI))
				{
					var = RewriteFunction((NxI)var, loadNullColumns) ;
				}
				NPe whereCol = ((NPZ)updatedStatement).k() ;
				// A constant compared with a named column whose metadata type is code 6 is parsed
				// through BA.r and replaced by an unquoted string constant in the form yyyy-MM-dd
				// HH:mm:ss UTC.
				if (whereCol is NIA && !((NIA)whereCol).v())
				{
					if (!DZ . Kn (outerTableName))
					{
						var fullTableName = originalProbablePrefix ;
						// An unqualified column uses statement.d() as its prefix. statement.ti
						// resolves the prefix to the lower-cased real table name; if that fails,
						// the prefix itself is the metadata key.
						if (statement . ti (originalProbablePrefix) != null)
						{
							fullTableName = statement . ti (originalProbablePrefix) . S () . ToLower () ;
						}
						var metadata = m_metadata.E(fullTableName) ;
						if (metadata != null && metadata . g (outerTableName, outerTableName) != -1)
						{
							var colType = metadata . g (outerTableName) ;
							if (colType == 6)
							{
								var dateTimeStr = ((NIA)whereCol).jB () . r ((string)null) ;
								var adjustedDateTime = BA.r(dateTimeStr, false, true) ;
								var newConstant = new NIv(NIw.String, FormatUtcDateTime(adjustedDateTime, false)) ;
								whereCol = new NIA(newConstant) ;
							}
						}
					}
				}
				else
				{
					if (whereCol is Nxv)
					{
						whereCol = RewriteColumn((Nxv)whereCol, loadNullColumns) ;
					}
					else
					if (whereCol is NxI)
					{
						whereCol = RewriteFunction((NxI)whereCol, loadNullColumns) ;
					}
				}
				NDD op = ((NPZ)updatedStatement).n() ;
				var operation = ((NPZ)updatedStatement).T() ;
				result = new NPZ(var, op, operation, whereCol) ;
			}
			else
			if (updatedStatement is NxN)
			{
				NPe expr = ((NxN)updatedStatement).y() ;
				expr = RewriteCondition(statement, expr, loadNullColumns) ;
				result = new NxN(expr) ;
			}
			else
			{
				result = updatedStatement;
			}
			return result ;
		}
		/// <summary>
		/// Rebuilds a table node and its join chain. The join condition is rewritten, and the join
		/// target is rewritten recursively when it has its own join or a nested select; x() and any
		/// nested query are rewritten too. A NATURAL join becomes INNER unless fnMapping sets
		/// gbqoImplicitJoinAsUnion to true.
		/// </summary>
		private NIN RewriteTable(fNL<string, string> fnMapping, NIN tableName)
		{
			var enableImplicitJoinAsUnion = fnMapping.E("gbqoImplicitJoinAsUnion") ;
			var useUnionForImplicitJoin = enableImplicitJoinAsUnion != null && DZ.th(enableImplicitJoinAsUnion, false) ;
			NxL join = tableName.q() ;
			var joinCondition = RewriteJoinCondition(join.v()) ;
			var joinOnTable = join.w () ;
			if (joinOnTable.q() != null)
			{
				joinOnTable = RewriteTable(fnMapping, joinOnTable) ;
			}
			else
			if (joinOnTable.g() != null)
			{
				var select = RewriteSelect(fnMapping, (NSc)joinOnTable.g()) ;
				joinOnTable = new NIN((NSL)select, joinOnTable.S(), joinOnTable.k()) ;
			}
			NIN tableStatementWithNoWhere = null ;
			if (tableName.x() != null)
			{
				tableStatementWithNoWhere = RewriteTable(fnMapping, tableName.x()) ;
			}
			NSc updatedNestedQuery = (NSc)tableName.g() ;
			if (tableName.g() != null)
			{
				updatedNestedQuery = RewriteSelect(fnMapping, (NSc)tableName.g()) ;
			}
			NDJ originalJoinType = join.o() ;
			if (originalJoinType == NDJ.NaturalJoin && !useUnionForImplicitJoin)
			{
				originalJoinType = NDJ.InnerJoin;
			}
			NxL newJoin = new NxL(originalJoinType, joinOnTable, joinCondition, join.p ()) ;
			var newTableName = new NIN(tableName.v(), tableName.E(), tableName.S(), tableName.k(), newJoin, tableStatementWithNoWhere, (NSL)updatedNestedQuery, tableName.o()) ;
			return newTableName ;
		}
		/// <summary>
		/// Null is returned as is. A comparison has its column sides rewritten without aliases, and
		/// any other node is treated as an NPq whose two sides are rewritten recursively.
		/// </summary>
		private NPc RewriteJoinCondition(NPc parentJoinCondition)
		{
			if (parentJoinCondition == null)
			{
				return parentJoinCondition ;
			}
			if (parentJoinCondition is NPZ)
			{
				NPe left = ((NPZ)parentJoinCondition).H () ;
				if (left is Nxv)
				{
					left = RewriteColumn((Nxv)left, true) ;
				}
				NPe rightSide = ((NPZ)parentJoinCondition).k() ;
				if (rightSide is Nxv)
				{
					rightSide = RewriteColumn((Nxv)rightSide, true) ;
				}
				NDD op = ((NPZ)parentJoinCondition).n() ;
				var operation = ((NPZ)parentJoinCondition).T() ;
				return new NPZ(left, op, operation, rightSide) ;
			}
			else
			{
				NPc left = (NPc)((NPq)parentJoinCondition).p() ;
				left = RewriteJoinCondition(left) ;
				NPc rightSide = (NPc)((NPq)parentJoinCondition).u() ;
				rightSide = RewriteJoinCondition(rightSide) ;
				Nxm op = ((NPq)parentJoinCondition).m() ;
				return new NPq(left, op, rightSide) ;
			}
		}
		/// <summary>
		/// Appends " UTC" to the yyyy-MM-dd HH:mm:ss form and wraps the result in single quotes
		/// when quote is true; RewriteCondition passes false.
		/// </summary>
		private static string FormatUtcDateTime(BA dateTime, bool quote)
		{
			if (quote)
			{
				return "'" + dateTime.S ("yyyy-MM-dd HH:mm:ss", true) + " UTC'" ;
			}
			return dateTime.S ("yyyy-MM-dd HH:mm:ss", true) + " UTC" ;
		}
		/// <summary>
		/// Null input returns null. Each ORDER BY expression must be a column or function, and it
		/// is rewritten with m, g and b copied; any other expression throws.
		/// </summary>
		private NPv<NSv> RewriteOrderBy(NSL orderByArgs)
		{
			if (orderByArgs == null)
			{
				return null ;
			}
			var inlClause = orderByArgs.jR () ;
			var outlClause = new NPv<NSv>() ;
			NPw<NSv> enumerator = inlClause.o();
			try
			{
				while (enumerator.MoveNext())
				{
					NSv orderByDef = enumerator.Current;
					if (orderByDef.a() is Nxv)
					{
						NSv outlOrderBy = new NSv(RewriteColumn((Nxv)orderByDef.a(), orderByArgs.Uf(), true), orderByDef.m(), orderByDef.g(), orderByDef.b()) ;
						outlClause.Add(outlOrderBy) ;
						continue;
					}
					if (orderByDef.a() is NxI)
					{
						NSv outlFunction = new NSv(RewriteFunction((NxI)orderByDef.a(), orderByArgs.Uf()), orderByDef.m(), orderByDef.g(), orderByDef.b()) ;
						outlClause.Add(outlFunction) ;
						continue;
					}
					throw new Bu("GoogleBigQueryAttributeBuilder", "Invalid Order By Clause '" + orderByDef . ToString () + "'") ;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return outlClause ;
		}
		/// <summary>
		/// Same pattern as RewriteOrderBy over the jK list; the error message shows the whole
		/// clause rather than the failing item.
		/// </summary>
		private NPv<NPe> RewriteGroupBy(NSL orderByArgs)
		{
			if (orderByArgs == null)
			{
				return null ;
			}
			NPv<NPe> inlClause = orderByArgs.jK() ;
			NPv<NPe> outlClause = new NPv<NPe>() ;
			NPw<NPe> enumerator = inlClause.o();
			try
			{
				while (enumerator.MoveNext())
				{
					NPe orderByDef = enumerator.Current;
					if (orderByDef is Nxv)
					{
						Nxv outlOrderBy = RewriteColumn((Nxv)orderByDef, orderByArgs.Uf(), true) ;
						outlClause.Add(outlOrderBy) ;
						continue;
					}
					if (orderByDef is NxI)
					{
						NxI outlFunction = RewriteFunction((NxI)orderByDef, orderByArgs.Uf()) ;
						outlClause.Add(outlFunction) ;
						continue;
					}
					throw new Bu("GoogleBigQueryAttributeBuilder", "Invalid Group By Clause '" + inlClause . ToString () + "'") ;
				}
			}
			finally
			{
				if (enumerator != null)
				{
					((IDisposable)enumerator).Dispose();
				}
			}
			return outlClause ;
		}
		/// <summary>
		/// Replaces select's WHERE in place with 0 = 1, which no row satisfies, so the query keeps
		/// its columns but returns no rows; any earlier WHERE is discarded. A select without FROM
		/// just has its WHERE cleared, and null returns null.
		/// </summary>
		private NPT MakeWhereFalse(NSL select)
		{
			if (select == null)
			{
				return null ;
			}
			if (select.UQ() == null)
			{
				select.tX(null) ;
				return select ;
			}
			var holdNotTrueInUnion = new NPZ(new NIA(new NIv(NIw.Integer, "0")), NDD.eq, new NIA(new NIv(NIw.Integer, "1"))) ;
			select.tX(holdNotTrueInUnion) ;
			return select ;
		}
	}
}
