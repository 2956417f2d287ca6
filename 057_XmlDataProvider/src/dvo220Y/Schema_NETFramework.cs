/*
 * Six schema classes here turn metadata fetched through a connection-side object into rows: table
 * columns, key columns, primary keys, foreign keys, procedure parameters and indexes. Each derives
 * from nLR, passes a fixed name to the base constructor, and overrides two methods. lg lays out
 * column definitions in frr, one slot per static index constant. gx reads restriction values,
 * calls a fetch method on the object from ((nLv)source).Cp(), filters the results and writes each
 * survivor into an enZ row at those same indexes. The index constants are the only link between
 * lg's layout and gx's cells. Every gx rethrows a fetch exception only when base.F returns true,
 * and otherwise returns the rows it has, possibly none, never null.
 */
namespace dvo220Y
{
	/// <summary>
	/// Serves the sys_tablecolumns name with 21 fixed slots followed by the slots returned by
	/// this.c(gJc.TableColumns); its gx can narrow results by catalog, schema, table, column name,
	/// pseudo-column and key restrictions.
	/// </summary>
	internal sealed class TableColumnsSchema : nLR
	{
		public TableColumnsSchema() : base("sys_tablecolumns")
		{
		}

		public override void lg()
		{
			// frs counts the fixed slots and must equal the number of index constants below (0
			// through 20); frt is set before frr because frr's size on the next line is derived
			// from both.
			this.frs = 21;
			this.frt = this.c(gJc.TableColumns);
			// Only the first 21 slots are assigned in this method; with, say, 3 entries in frt,
			// frr has 24 slots and indexes 21 to 23 are not touched by the lines below.
			this.frr = new gJJ[this.frs + this.frt.Length];
			// Each slot is stored at the index of its own constant and receives that same constant
			// as its first argument, so position and argument always agree; several names, such as
			// CatalogName and ColumnName, are also the keys gx reads from restrictions.
			this.frr[TableColumnsSchema.CatalogNameIndex] = base.L(TableColumnsSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[TableColumnsSchema.SchemaNameIndex] = base.L(TableColumnsSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[TableColumnsSchema.TableNameIndex] = base.L(TableColumnsSchema.TableNameIndex,"TableName",512);
			this.frr[TableColumnsSchema.ColumnNameIndex] = base.L(TableColumnsSchema.ColumnNameIndex,"ColumnName",512);
			this.frr[TableColumnsSchema.DataTypeIndex] = this.P(TableColumnsSchema.DataTypeIndex,"DataType");
			this.frr[TableColumnsSchema.DataTypeNameIndex] = base.L(TableColumnsSchema.DataTypeNameIndex,"DataTypeName",32);
			this.frr[TableColumnsSchema.LengthIndex] = this.P(TableColumnsSchema.LengthIndex,"Length");
			this.frr[TableColumnsSchema.DisplaySizeIndex] = this.P(TableColumnsSchema.DisplaySizeIndex,"DisplaySize");
			this.frr[TableColumnsSchema.NumericScaleIndex] = this.P(TableColumnsSchema.NumericScaleIndex,"NumericScale");
			this.frr[TableColumnsSchema.IsNullableIndex] = this.X(TableColumnsSchema.IsNullableIndex,"IsNullable");
			this.frr[TableColumnsSchema.DescriptionIndex] = base.L(TableColumnsSchema.DescriptionIndex,"Description",1024);
			this.frr[TableColumnsSchema.OrdinalIndex] = this.P(TableColumnsSchema.OrdinalIndex,"Ordinal");
			this.frr[TableColumnsSchema.IsAutoIncrementIndex] = this.X(TableColumnsSchema.IsAutoIncrementIndex,"IsAutoIncrement");
			this.frr[TableColumnsSchema.IsGeneratedColumnIndex] = this.X(TableColumnsSchema.IsGeneratedColumnIndex,"IsGeneratedColumn");
			this.frr[TableColumnsSchema.IsReadOnlyIndex] = this.X(TableColumnsSchema.IsReadOnlyIndex,"IsReadOnly");
			this.frr[TableColumnsSchema.IsKeyIndex] = this.X(TableColumnsSchema.IsKeyIndex,"IsKey");
			this.frr[TableColumnsSchema.NumericPrecisionIndex] = this.P(TableColumnsSchema.NumericPrecisionIndex,"NumericPrecision");
			this.frr[TableColumnsSchema.IsHiddenIndex] = this.X(TableColumnsSchema.IsHiddenIndex,"IsHidden");
			this.frr[TableColumnsSchema.IsArrayIndex] = this.X(TableColumnsSchema.IsArrayIndex,"IsArray");
			// These two slots use j with a true argument rather than X; both names are also read
			// as restrictions in gx, where they switch pseudo-only filtering and the DataType
			// conversion.
			this.frr[TableColumnsSchema.IsPseudoColumnIndex] = this.j(TableColumnsSchema.IsPseudoColumnIndex,"IsPseudoColumn",true);
			this.frr[TableColumnsSchema.IsOdbcTypeCodeIndex] = this.j(TableColumnsSchema.IsOdbcTypeCodeIndex,"IsOdbcTypeCode",true);
			// Called last, once frs, frt and all 21 fixed slots are in place.
			base.lg();
		}

		/// <summary>
		/// The index constants fix each column's cell position both in frr and in every row gx
		/// builds; they must stay 0 to frs - 1 with no gaps or repeats, or one slot in frr would be
		/// overwritten and another left empty.
		/// </summary>
		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int ColumnNameIndex = 3;

		public static readonly int DataTypeIndex = 4;

		public static readonly int DataTypeNameIndex = 5;

		public static readonly int LengthIndex = 6;

		public static readonly int DisplaySizeIndex = 7;

		public static readonly int NumericScaleIndex = 8;

		public static readonly int IsNullableIndex = 9;

		public static readonly int DescriptionIndex = 10;

		public static readonly int OrdinalIndex = 11;

		public static readonly int IsAutoIncrementIndex = 12;

		public static readonly int IsGeneratedColumnIndex = 13;

		public static readonly int IsReadOnlyIndex = 14;

		public static readonly int IsKeyIndex = 15;

		public static readonly int NumericPrecisionIndex = 16;

		public static readonly int IsHiddenIndex = 17;

		public static readonly int IsArrayIndex = 18;

		public static readonly int IsPseudoColumnIndex = 19;

		public static readonly int IsOdbcTypeCodeIndex = 20;

		/// <summary>
		/// Fetches the columns of one catalog, schema and table through cp.b, then filters and
		/// converts them. Filters apply in this order: pseudo-column handling, the IsKey
		/// restriction, then the ColumnName filter; a column that fails any of them produces no
		/// row.
		/// </summary>
		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			// Every fetch and lookup below goes through cp; a source that is not an nLv makes this
			// cast throw InvalidCastException, outside the try block and so never passed to
			// base.F.
			JFF cp = ((nLv)source).Cp();

			string catalog = base.m(restrictions,"CatalogName",context);
			string schema = base.m(restrictions,"SchemaName",context);
			string table = base.m(restrictions,"TableName",context);
			// columnFilter carries two alternative tests: when its H member is non-null only TJ
			// against H is applied, otherwise eA against u is applied if u is non-null, and when
			// both are null every column passes.
			nLR.fl columnFilter = this.d(restrictions,"ColumnName",context);
			// pseudoOnly, keysOnly and odbcTypeCodes are computed once here and steer the
			// per-column loop: dropping non-pseudo columns, dropping non-key columns, and
			// converting the DataType cell through this.o.
			bool pseudoOnly = Jve.eu(base.m(restrictions,"IsPseudoColumn",context),false);
			bool keysOnly = Jve.eu(base.m(restrictions,"IsKey",context),false);
			bool odbcTypeCodes = Jve.eu(base.m(restrictions,"IsOdbcTypeCode",context),false);
			// The same four option values (H true, u false, s true, g true) are set in
			// KeyColumnsSchema before its own cp.b call; t is added only here, when gp returns
			// true for ShowAPICallColumn.
			JZQ columnOptions = new JZQ();
			columnOptions.H = true;
			columnOptions.u = false;
			columnOptions.s = true;
			columnOptions.g = true;
			if (cp.gp("ShowAPICallColumn",false))
			{
				columnOptions.t = true;
			}
			// naturalOrdinal decides the Ordinal cell: when true it comes from column.T(); when
			// false the columns are counted per table key in arrival order through the ordinals
			// map.
			bool naturalOrdinal = cp.gp("NaturalColumnOrdinal",true);
			gJJ[] columns = null;
			// If cp.b throws and base.F returns false, columns stays null and the method returns
			// an empty list instead of propagating the exception.
			try
			{
				columns = cp.b(catalog,schema,table,columnOptions);
			}
			catch (System.Exception pEx)
			{
				if (base.F(source,pEx))
				{
					throw;
				}
			}
			nRJ<eWP> result;
			if (columns == null)
			{
				result = new nRJ<eWP>();
			}
			else
			{
				// The PseudoColumns value read through Oy, together with the requested table name,
				// yields pseudoColumns; outside pseudo-only mode a pseudo-column is kept only when
				// ndv.yO(pseudoColumns, name) returns true.
				string pseudoColumnsSetting = cp.Oy("PseudoColumns");
				nRJ<ndM> pseudoColumns = ndv.yv(pseudoColumnsSetting,table);
				gMZ<string, int> ordinals = null;
				// ordinals exists only when natural ordinals are off; otherwise it stays null,
				// which is safe because its only use sits in the !naturalOrdinal branch of the
				// loop.
				if (!naturalOrdinal)
				{
					ordinals = new gMZ<string, int>();
				}
				nRJ<eWP> rows = new nRJ<eWP>();
				// typeInfo is fetched once per call, outside the loop, and reused for every
				// DisplaySize cell.
				Jko typeInfo = cp.Ow();
				for (int i = 0; i < columns.Length; i++)
				{
					gJJ column = columns[i];
					// isPseudo is computed before any filter because it drives both the
					// pseudo-column test and the IsPseudoColumn cell written near the end of the
					// loop.
					bool isPseudo = Jve.eu(column.xq("IsPseudoColumn"),false);
					// In pseudo-only mode the pseudoColumns list is not consulted: every column
					// marked pseudo passes and every other column is dropped.
					if (pseudoOnly)
					{
						if (!isPseudo)
						{
							continue;
						}
					}
					else if (isPseudo && !ndv.yO(pseudoColumns,column.e()))
					{
						continue;
					}
					// isKey is true when Td() is true or when Jve.Nj returns false for To(); it
					// feeds both the IsKey restriction and the typeInfo.tw call for DisplaySize,
					// while the IsKey cell itself records only Td().
					bool isKey = column.Td() || !Jve.Nj(column.To());
					if (keysOnly && !isKey)
					{
						continue;
					}
					if (columnFilter.H != null)
					{
						if (!Jve.TJ(columnFilter.H,column.e()))
						{
							continue;
						}
					}
					else
					{
						if (columnFilter.u != null && !Jve.eA(columnFilter.u,column.e()))
						{
							continue;
						}
					}
					// dataType and length are kept in locals because each is used twice: dataType
					// for the DataType cell and the tw call, length for both the Length cell and
					// the tw call.
					int dataType = column.G();
					string dataTypeName = JFe.qg(column,cp.nw());
					int length = column.n();
					int scale = column.h();
					bool isArray = Jve.eu(column.xq("IsArray"),false);
					// Each row is sized to frr.Length, so it has room for every column of frr,
					// including the trailing slots taken from frt.
					enZ row = new enZ(this.frr.Length);
					row.Ep(this.frr.Length);
					row.vw(TableColumnsSchema.CatalogNameIndex,column.c());
					row.vw(TableColumnsSchema.SchemaNameIndex,column.d());
					row.vw(TableColumnsSchema.TableNameIndex,column.o());
					row.vw(TableColumnsSchema.ColumnNameIndex,column.e());
					object dataTypeValue;
					// With odbcTypeCodes off the raw code from column.G() is stored; with it on,
					// this.o maps it first. string.Concat(object) gives the chosen value's string
					// form, or an empty string if it is null.
					if (!odbcTypeCodes)
					{
						dataTypeValue = dataType;
					}
					else
					{
						dataTypeValue = this.o(dataType);
					}
					row.vw(TableColumnsSchema.DataTypeIndex,string.Concat(dataTypeValue));
					row.vw(TableColumnsSchema.DataTypeNameIndex,dataTypeName);
					// A negative length leaves both the Length and DisplaySize cells unwritten;
					// for example, n() returning 50 writes "50" and the string form of
					// typeInfo.tw(dataType, 50, isKey).
					if (length > -1)
					{
						row.vw(TableColumnsSchema.LengthIndex,string.Concat(length));
						row.vw(TableColumnsSchema.DisplaySizeIndex,string.Concat(typeInfo.tw(dataType,length,isKey)));
					}
					// Scale and, further down, NumericPrecision follow the same rule: only values
					// of 0 or more are written.
					if (scale > -1)
					{
						row.vw(TableColumnsSchema.NumericScaleIndex,string.Concat(scale));
					}
					row.vw(TableColumnsSchema.IsNullableIndex,string.Concat(column.Tw()));
					row.vw(TableColumnsSchema.DescriptionIndex,column.Tq());
					int ordinal = 0;
					// With natural ordinals off, the first column seen for a table key gets 0
					// because ContainsKey is false; a later column of that key gets T(tableKey) +
					// 1, so a T result of 4 gives 5, and each result is passed back to fH under
					// the same key.
					if (naturalOrdinal)
					{
						ordinal = column.T();
					}
					else
					{
						// The key is built from the column's own catalog, schema and table names
						// as returned by the fetch, not from the restriction values.
						string tableKey = ncF.o(column.c(),column.d(),column.o());
						if (ordinals.ContainsKey(tableKey))
						{
							ordinal = ordinals.T(tableKey) + 1;
						}
						else
						{
							ordinal = 0;
						}
						ordinals.fH(tableKey,ordinal);
					}
					row.vw(TableColumnsSchema.OrdinalIndex,string.Concat(ordinal));
					row.vw(TableColumnsSchema.IsAutoIncrementIndex,string.Concat(column.Ty()));
					row.vw(TableColumnsSchema.IsGeneratedColumnIndex,string.Concat(column.Ts()));
					row.vw(TableColumnsSchema.IsReadOnlyIndex,string.Concat(column.Tc()));
					row.vw(TableColumnsSchema.IsKeyIndex,string.Concat(column.Td()));
					if (column.X() > -1)
					{
						row.vw(TableColumnsSchema.NumericPrecisionIndex,string.Concat(column.X()));
					}
					row.vw(TableColumnsSchema.IsHiddenIndex,string.Concat(column.Tl()));
					// These two flags are written as literal lowercase "true"/"false" strings,
					// while the other flag cells take the string form of whatever the column's
					// method returns.
					row.vw(TableColumnsSchema.IsArrayIndex,isArray ? "true" : "false");
					row.vw(TableColumnsSchema.IsPseudoColumnIndex,isPseudo ? "true" : "false");
					// base.R runs after every known cell is set and receives both the row and the
					// source column.
					base.R(row,column);
					// Each item wraps the row with an empty string for gZL and false for eWF;
					// every gx in this document builds its items this same way.
					eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
					rows.Add(item);
				}
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Serves sys_keycolumns with 12 fixed slots and none from frt; its rows come from two separate
	/// fetches, key columns through cp.b and foreign keys through cp.e, merged into one list.
	/// </summary>
	internal sealed class KeyColumnsSchema : nLR
	{
		public KeyColumnsSchema() : base("sys_keycolumns")
		{
		}

		public override void lg()
		{
			this.frs = 12;
			// An empty frt makes frr exactly 12 long, so each of its slots is assigned below.
			this.frt = new nds[0];
			this.frr = new gJJ[this.frs + this.frt.Length];
			this.frr[KeyColumnsSchema.CatalogNameIndex] = base.L(KeyColumnsSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[KeyColumnsSchema.SchemaNameIndex] = base.L(KeyColumnsSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[KeyColumnsSchema.TableNameIndex] = base.L(KeyColumnsSchema.TableNameIndex,"TableName",512);
			this.frr[KeyColumnsSchema.ColumnNameIndex] = base.L(KeyColumnsSchema.ColumnNameIndex,"ColumnName",512);
			this.frr[KeyColumnsSchema.IsKeyIndex] = this.X(KeyColumnsSchema.IsKeyIndex,"IsKey");
			this.frr[KeyColumnsSchema.IsForeignKeyIndex] = this.X(KeyColumnsSchema.IsForeignKeyIndex,"IsForeignKey");
			this.frr[KeyColumnsSchema.PrimaryKeyNameIndex] = base.L(KeyColumnsSchema.PrimaryKeyNameIndex,"PrimaryKeyName",255);
			this.frr[KeyColumnsSchema.ForeignKeyNameIndex] = base.L(KeyColumnsSchema.ForeignKeyNameIndex,"ForeignKeyName",255);
			this.frr[KeyColumnsSchema.ReferencedCatalogNameIndex] = base.L(KeyColumnsSchema.ReferencedCatalogNameIndex,"ReferencedCatalogName",512);
			this.frr[KeyColumnsSchema.ReferencedSchemaNameIndex] = base.L(KeyColumnsSchema.ReferencedSchemaNameIndex,"ReferencedSchemaName",512);
			this.frr[KeyColumnsSchema.ReferencedTableNameIndex] = base.L(KeyColumnsSchema.ReferencedTableNameIndex,"ReferencedTableName",512);
			this.frr[KeyColumnsSchema.ReferencedColumnNameIndex] = base.L(KeyColumnsSchema.ReferencedColumnNameIndex,"ReferencedColumnName",512);
			base.lg();
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int ColumnNameIndex = 3;

		public static readonly int IsKeyIndex = 4;

		public static readonly int IsForeignKeyIndex = 5;

		public static readonly int PrimaryKeyNameIndex = 6;

		public static readonly int ForeignKeyNameIndex = 7;

		public static readonly int ReferencedCatalogNameIndex = 8;

		public static readonly int ReferencedSchemaNameIndex = 9;

		public static readonly int ReferencedTableNameIndex = 10;

		public static readonly int ReferencedColumnNameIndex = 11;

		/// <summary>
		/// Returns key rows first, then foreign-key rows, each part guarded by its own try block so
		/// a swallowed failure in the first part still lets the second run.
		/// </summary>
		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			JFF cp = ((nLv)source).Cp();

			string catalog = base.m(restrictions,"CatalogName",context);
			string schema = base.m(restrictions,"SchemaName",context);
			string table = base.m(restrictions,"TableName",context);
			nRJ<eWP> result;
			// When a table name is given and nFo.xu returns true for it, nothing is fetched and an
			// empty list comes back.
			if (!Jve.Nj(table) && nFo.xu(table))
			{
				result = new nRJ<eWP>();
			}
			else
			{
				nRJ<eWP> rows = new nRJ<eWP>();
				nLR.fl columnFilter = this.d(restrictions,"ColumnName",context);
				string foreignKeyFilter = base.m(restrictions,"IsForeignKey",context);
				string keyFilter = base.m(restrictions,"IsKey",context);
				// The two restrictions decide which parts run: with both present each is read with
				// false as eu's second argument; with only IsForeignKey, key rows are excluded;
				// with only IsKey, foreign keys are excluded and IsKey is read with true instead;
				// with neither, both parts run. A request with only IsForeignKey set therefore
				// returns foreign-key rows at most.
				bool includeForeignKeys;
				bool includeKeys;
				if (foreignKeyFilter != null && keyFilter != null)
				{
					includeForeignKeys = Jve.eu(foreignKeyFilter,false);
					includeKeys = Jve.eu(keyFilter,false);
				}
				else if (foreignKeyFilter != null && keyFilter == null)
				{
					includeForeignKeys = Jve.eu(foreignKeyFilter,false);
					includeKeys = false;
				}
				else if (foreignKeyFilter == null && keyFilter != null)
				{
					includeForeignKeys = false;
					includeKeys = Jve.eu(keyFilter,true);
				}
				else
				{
					includeForeignKeys = true;
					includeKeys = true;
				}
				if (includeKeys)
				{
					JZQ columnOptions = new JZQ();
					columnOptions.H = true;
					columnOptions.u = false;
					columnOptions.s = true;
					columnOptions.g = true;
					try
					{
						gJJ[] columns = cp.b(catalog,schema,table,columnOptions);
						// The null check sits in the loop condition, so a null result from cp.b
						// simply yields no key rows.
						for (int i = 0; columns != null && i < columns.Length; i++)
						{
							gJJ column = columns[i];
							// Only columns whose Td() is true become rows; the ColumnName filter
							// then applies as in TableColumnsSchema, H first, otherwise u.
							if (column.Td())
							{
								if (columnFilter.H != null)
								{
									if (!Jve.TJ(columnFilter.H,column.e()))
									{
										continue;
									}
								}
								else
								{
									if (columnFilter.u != null && !Jve.eA(columnFilter.u,column.e()))
									{
										continue;
									}
								}
								enZ row = new enZ(this.frr.Length);
								row.Ep(this.frr.Length);
								row.vw(KeyColumnsSchema.CatalogNameIndex,column.c());
								row.vw(KeyColumnsSchema.SchemaNameIndex,column.d());
								row.vw(KeyColumnsSchema.TableNameIndex,column.o());
								row.vw(KeyColumnsSchema.ColumnNameIndex,column.e());
								// Key rows carry a fixed IsKey of true and IsForeignKey of false;
								// PrimaryKeyName is written only when Jve.Nj returns false for it,
								// and all foreign-key and referenced cells are set to null
								// explicitly.
								row.vw(KeyColumnsSchema.IsKeyIndex,"true");
								row.vw(KeyColumnsSchema.IsForeignKeyIndex,"false");
								string primaryKeyName = column.xq("PrimaryKeyName");
								if (!Jve.Nj(primaryKeyName))
								{
									row.vw(KeyColumnsSchema.PrimaryKeyNameIndex,primaryKeyName);
								}
								row.vw(KeyColumnsSchema.ForeignKeyNameIndex,null);
								row.vw(KeyColumnsSchema.ReferencedCatalogNameIndex,null);
								row.vw(KeyColumnsSchema.ReferencedSchemaNameIndex,null);
								row.vw(KeyColumnsSchema.ReferencedTableNameIndex,null);
								row.vw(KeyColumnsSchema.ReferencedColumnNameIndex,null);
								base.R(row,column);
								eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
								rows.Add(item);
							}
						}
					}
					catch (System.Exception pEx)
					{
						// Rows added before an exception stay in the list when base.F returns
						// false, so a partial set of key rows can be returned alongside the
						// foreign-key rows.
						if (base.F(source,pEx))
						{
							throw;
						}
					}
				}
				if (includeForeignKeys)
				{
					try
					{
						// Direction 1 is the value ForeignKeysSchema labels
						// FOREIGNKEY_TYPE_IMPORT; the ColumnName filter is matched against
						// foreignKey.Y(), the same value written to the ColumnName cell.
						gJL[] foreignKeys = cp.e(catalog,schema,table,1);
						for (int i = 0; foreignKeys != null && i < foreignKeys.Length; i++)
						{
							gJL foreignKey = foreignKeys[i];
							if (columnFilter.H != null)
							{
								if (!Jve.TJ(columnFilter.H,foreignKey.Y()))
								{
									continue;
								}
							}
							else
							{
								if (columnFilter.u != null && !Jve.eA(columnFilter.u,foreignKey.Y()))
								{
									continue;
								}
							}
							enZ row = new enZ(this.frr.Length);
							row.Ep(this.frr.Length);
							row.vw(KeyColumnsSchema.CatalogNameIndex,foreignKey.A());
							row.vw(KeyColumnsSchema.SchemaNameIndex,foreignKey.d());
							row.vw(KeyColumnsSchema.TableNameIndex,foreignKey.b());
							row.vw(KeyColumnsSchema.ColumnNameIndex,foreignKey.Y());
							// Foreign-key rows carry IsKey false, and their PrimaryKeyName comes
							// from foreignKey.e() rather than from xq.
							row.vw(KeyColumnsSchema.IsKeyIndex,"false");
							row.vw(KeyColumnsSchema.IsForeignKeyIndex,"true");
							row.vw(KeyColumnsSchema.PrimaryKeyNameIndex,foreignKey.e());
							row.vw(KeyColumnsSchema.ForeignKeyNameIndex,foreignKey.S());
							string referencedCatalog = foreignKey.R();
							// A null referenced catalog or schema is replaced by cp.rf() or
							// cp.rk() respectively, so those cells are null only when the
							// replacement is null too.
							row.vw(KeyColumnsSchema.ReferencedCatalogNameIndex,referencedCatalog ?? cp.rf());
							string referencedSchema = foreignKey.P();
							row.vw(KeyColumnsSchema.ReferencedSchemaNameIndex,referencedSchema ?? cp.rk());
							row.vw(KeyColumnsSchema.ReferencedTableNameIndex,foreignKey.c());
							row.vw(KeyColumnsSchema.ReferencedColumnNameIndex,foreignKey.m());
							base.R(row,foreignKey);
							eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
							rows.Add(item);
						}
					}
					catch (System.Exception pEx)
					{
						if (base.F(source,pEx))
						{
							throw;
						}
					}
				}
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Serves sys_primarykeys with six fixed slots and none from frt; gx fetches through cp.Y and
	/// applies only the ColumnName filter to the results.
	/// </summary>
	internal sealed class PrimaryKeysSchema : nLR
	{
		public PrimaryKeysSchema() : base("sys_primarykeys")
		{
		}

		public override void lg()
		{
			this.frs = 6;
			this.frt = new nds[0];
			this.frr = new gJJ[this.frs + this.frt.Length];
			this.frr[PrimaryKeysSchema.CatalogNameIndex] = base.L(PrimaryKeysSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[PrimaryKeysSchema.SchemaNameIndex] = base.L(PrimaryKeysSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[PrimaryKeysSchema.TableNameIndex] = base.L(PrimaryKeysSchema.TableNameIndex,"TableName",512);
			this.frr[PrimaryKeysSchema.ColumnNameIndex] = base.L(PrimaryKeysSchema.ColumnNameIndex,"ColumnName",512);
			this.frr[PrimaryKeysSchema.KeySeqIndex] = this.A(PrimaryKeysSchema.KeySeqIndex,"KeySeq");
			this.frr[PrimaryKeysSchema.KeyNameIndex] = base.L(PrimaryKeysSchema.KeyNameIndex,"KeyName",255);
			base.lg();
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int ColumnNameIndex = 3;

		public static readonly int KeySeqIndex = 4;

		public static readonly int KeyNameIndex = 5;

		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			JFF cp = ((nLv)source).Cp();

			string catalog = base.m(restrictions,"CatalogName",context);
			string schema = base.m(restrictions,"SchemaName",context);
			string table = base.m(restrictions,"TableName",context);
			nLR.fl columnFilter = this.d(restrictions,"ColumnName",context);
			gJP[] primaryKeys = null;
			try
			{
				// t is the only option set on keyOptions before the fetch.
				JZv keyOptions = new JZv();
				keyOptions.t = true;
				primaryKeys = cp.Y(catalog,schema,table,keyOptions);
			}
			catch (System.Exception pEx)
			{
				if (base.F(source,pEx))
				{
					throw;
				}
			}
			nRJ<eWP> result;
			// A null fetch result, whether returned by cp.Y or left after a swallowed exception,
			// gives an empty list.
			if (primaryKeys == null)
			{
				result = new nRJ<eWP>();
			}
			else
			{
				nRJ<eWP> rows = new nRJ<eWP>();
				for (int i = 0; i < primaryKeys.Length; i++)
				{
					gJP primaryKey = primaryKeys[i];
					// The filter is checked against primaryKey.Q(), the same value stored in the
					// ColumnName cell.
					if (columnFilter.H != null)
					{
						if (!Jve.TJ(columnFilter.H,primaryKey.Q()))
						{
							continue;
						}
					}
					else
					{
						if (columnFilter.u != null && !Jve.eA(columnFilter.u,primaryKey.Q()))
						{
							continue;
						}
					}
					enZ row = new enZ(this.frr.Length);
					row.Ep(this.frr.Length);
					row.vw(PrimaryKeysSchema.CatalogNameIndex,primaryKey.P());
					row.vw(PrimaryKeysSchema.SchemaNameIndex,primaryKey.V());
					row.vw(PrimaryKeysSchema.TableNameIndex,primaryKey.G());
					row.vw(PrimaryKeysSchema.ColumnNameIndex,primaryKey.Q());
					// KeySeq is stored as the string form of L() with no check for negative
					// values, unlike the length and scale cells of TableColumnsSchema.
					row.vw(PrimaryKeysSchema.KeySeqIndex,string.Concat(primaryKey.L()));
					row.vw(PrimaryKeysSchema.KeyNameIndex,primaryKey.T());
					base.R(row,primaryKey);
					eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
					rows.Add(item);
				}
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Serves sys_foreignkeys; the ForeignKeyType restriction switches between two lookup
	/// directions and, with them, which restriction names act as filters and which side of each key
	/// those filters are compared with.
	/// </summary>
	internal sealed class ForeignKeysSchema : nLR
	{
		public ForeignKeysSchema() : base("sys_foreignkeys")
		{
		}

		public override void lg()
		{
			// Fourteen fixed slots with an empty frt; KeySeq, UpdateRule and DeleteRule use A, as
			// KeySeq does in PrimaryKeysSchema.
			this.frs = 14;
			this.frt = new nds[0];
			this.frr = new gJJ[this.frs + this.frt.Length];
			this.frr[ForeignKeysSchema.CatalogNameIndex] = base.L(ForeignKeysSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[ForeignKeysSchema.SchemaNameIndex] = base.L(ForeignKeysSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[ForeignKeysSchema.TableNameIndex] = base.L(ForeignKeysSchema.TableNameIndex,"TableName",512);
			this.frr[ForeignKeysSchema.ColumnNameIndex] = base.L(ForeignKeysSchema.ColumnNameIndex,"ColumnName",512);
			this.frr[ForeignKeysSchema.PrimaryKeyNameIndex] = base.L(ForeignKeysSchema.PrimaryKeyNameIndex,"PrimaryKeyName",255);
			this.frr[ForeignKeysSchema.ForeignKeyNameIndex] = base.L(ForeignKeysSchema.ForeignKeyNameIndex,"ForeignKeyName",255);
			this.frr[ForeignKeysSchema.ReferencedCatalogNameIndex] = base.L(ForeignKeysSchema.ReferencedCatalogNameIndex,"ReferencedCatalogName",512);
			this.frr[ForeignKeysSchema.ReferencedSchemaNameIndex] = base.L(ForeignKeysSchema.ReferencedSchemaNameIndex,"ReferencedSchemaName",512);
			this.frr[ForeignKeysSchema.ReferencedTableNameIndex] = base.L(ForeignKeysSchema.ReferencedTableNameIndex,"ReferencedTableName",512);
			this.frr[ForeignKeysSchema.ReferencedColumnNameIndex] = base.L(ForeignKeysSchema.ReferencedColumnNameIndex,"ReferencedColumnName",512);
			this.frr[ForeignKeysSchema.ForeignKeyTypeIndex] = base.L(ForeignKeysSchema.ForeignKeyTypeIndex,"ForeignKeyType",20);
			this.frr[ForeignKeysSchema.KeySeqIndex] = this.A(ForeignKeysSchema.KeySeqIndex,"KeySeq");
			this.frr[ForeignKeysSchema.UpdateRuleIndex] = this.A(ForeignKeysSchema.UpdateRuleIndex,"UpdateRule");
			this.frr[ForeignKeysSchema.DeleteRuleIndex] = this.A(ForeignKeysSchema.DeleteRuleIndex,"DeleteRule");
			base.lg();
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int ColumnNameIndex = 3;

		public static readonly int PrimaryKeyNameIndex = 4;

		public static readonly int ForeignKeyNameIndex = 5;

		public static readonly int ReferencedCatalogNameIndex = 6;

		public static readonly int ReferencedSchemaNameIndex = 7;

		public static readonly int ReferencedTableNameIndex = 8;

		public static readonly int ReferencedColumnNameIndex = 9;

		public static readonly int ForeignKeyTypeIndex = 10;

		public static readonly int KeySeqIndex = 11;

		public static readonly int UpdateRuleIndex = 12;

		public static readonly int DeleteRuleIndex = 13;

		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			JFF cp = ((nLv)source).Cp();

			nLR.fl catalogFilter;
			nLR.fl schemaFilter;
			nLR.fl tableFilter;
			int keyDirection;
			// The restriction is passed through Jve.Ts into egk and read back with ToString before
			// the comparison; anything eA does not match to FOREIGNKEY_TYPE_EXPORT takes the other
			// branch with direction 1.
			string foreignKeyType = base.m(restrictions,"ForeignKeyType",context);
			egk normalized = new egk();
			Jve.Ts(foreignKeyType,normalized);
			foreignKeyType = normalized.ToString();
			if (Jve.eA("FOREIGNKEY_TYPE_EXPORT",foreignKeyType))
			{
				// In export mode the filters are read from the Referenced* restriction names and
				// later compared with R(), P() and c(); in the other mode the plain names are used
				// and compared with A(), d() and b().
				keyDirection = 2;
				catalogFilter = this.d(restrictions,"ReferencedCatalogName",context);
				schemaFilter = this.d(restrictions,"ReferencedSchemaName",context);
				tableFilter = this.d(restrictions,"ReferencedTableName",context);
			}
			else
			{
				keyDirection = 1;
				catalogFilter = this.d(restrictions,"CatalogName",context);
				schemaFilter = this.d(restrictions,"SchemaName",context);
				tableFilter = this.d(restrictions,"TableName",context);
			}
			gJL[] foreignKeys = null;
			try
			{
				// Only the u part of each filter goes to the data source; the H part is applied to
				// the results below.
				foreignKeys = cp.e(catalogFilter.u,schemaFilter.u,tableFilter.u,keyDirection);
			}
			catch (System.Exception pEx)
			{
				if (base.F(source,pEx))
				{
					throw;
				}
			}
			nRJ<eWP> result;
			if (foreignKeys == null)
			{
				result = new nRJ<eWP>();
			}
			else
			{
				nRJ<eWP> rows = new nRJ<eWP>();
				for (int i = 0; i < foreignKeys.Length; i++)
				{
					gJL foreignKey = foreignKeys[i];
					// Each H check drops a key only when the compared name is non-null and TJ
					// rejects it; a key whose compared name is null passes that filter.
					if (catalogFilter.H != null)
					{
						string catalogName = (keyDirection != 2) ? foreignKey.A() : foreignKey.R();
						if (catalogName != null && !Jve.TJ(catalogFilter.H,catalogName))
						{
							continue;
						}
					}
					if (schemaFilter.H != null)
					{
						string schemaName = (keyDirection != 2) ? foreignKey.d() : foreignKey.P();
						if (schemaName != null && !Jve.TJ(schemaFilter.H,schemaName))
						{
							continue;
						}
					}
					if (tableFilter.H != null)
					{
						string tableName = (keyDirection != 2) ? foreignKey.b() : foreignKey.c();
						if (tableName != null && !Jve.TJ(tableFilter.H,tableName))
						{
							continue;
						}
					}
					enZ row = new enZ(this.frr.Length);
					row.Ep(this.frr.Length);
					row.vw(ForeignKeysSchema.CatalogNameIndex,foreignKey.A());
					row.vw(ForeignKeysSchema.SchemaNameIndex,foreignKey.d());
					row.vw(ForeignKeysSchema.TableNameIndex,foreignKey.b());
					row.vw(ForeignKeysSchema.ColumnNameIndex,foreignKey.Y());
					row.vw(ForeignKeysSchema.PrimaryKeyNameIndex,foreignKey.e());
					row.vw(ForeignKeysSchema.ForeignKeyNameIndex,foreignKey.S());
					string referencedCatalog = foreignKey.R();
					row.vw(ForeignKeysSchema.ReferencedCatalogNameIndex,referencedCatalog ?? cp.rf());
					string referencedSchema = foreignKey.P();
					row.vw(ForeignKeysSchema.ReferencedSchemaNameIndex,referencedSchema ?? cp.rk());
					row.vw(ForeignKeysSchema.ReferencedTableNameIndex,foreignKey.c());
					row.vw(ForeignKeysSchema.ReferencedColumnNameIndex,foreignKey.m());
					// ForeignKeyType is written from keyDirection, not from the restriction text:
					// FOREIGNKEY_TYPE_IMPORT for direction 1 and FOREIGNKEY_TYPE_EXPORT for 2.
					row.vw(ForeignKeysSchema.ForeignKeyTypeIndex,(keyDirection != 2) ? "FOREIGNKEY_TYPE_IMPORT" : "FOREIGNKEY_TYPE_EXPORT");
					row.vw(ForeignKeysSchema.KeySeqIndex,string.Concat(foreignKey.U()));
					// UpdateRule and DeleteRule come from xq and fall back to the string "3" when
					// xq returns null.
					string updateRule = foreignKey.xq("UpdateRule");
					row.vw(ForeignKeysSchema.UpdateRuleIndex,updateRule ?? "3");
					string deleteRule = foreignKey.xq("DeleteRule");
					row.vw(ForeignKeysSchema.DeleteRuleIndex,deleteRule ?? "3");
					base.R(row,foreignKey);
					eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
					rows.Add(item);
				}
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Serves sys_procedureparameters with 20 fixed slots plus those from
	/// this.c(gJc.ProcedureParameters); gx fetches the parameters of one procedure through cp.n and
	/// applies only the ColumnName filter.
	/// </summary>
	internal sealed class ProcedureParametersSchema : nLR
	{
		public ProcedureParametersSchema() : base("sys_procedureparameters")
		{
		}

		public override void lg()
		{
			// frs is 20 for indexes 0 through 19; the extra slots come from this.c, as
			// TableColumnsSchema does with gJc.TableColumns.
			this.frs = 20;
			this.frt = this.c(gJc.ProcedureParameters);
			this.frr = new gJJ[this.frs + this.frt.Length];
			this.frr[ProcedureParametersSchema.CatalogNameIndex] = base.L(ProcedureParametersSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[ProcedureParametersSchema.SchemaNameIndex] = base.L(ProcedureParametersSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[ProcedureParametersSchema.ProcedureNameIndex] = base.L(ProcedureParametersSchema.ProcedureNameIndex,"ProcedureName",512);
			this.frr[ProcedureParametersSchema.ColumnNameIndex] = base.L(ProcedureParametersSchema.ColumnNameIndex,"ColumnName",512);
			this.frr[ProcedureParametersSchema.DirectionIndex] = this.P(ProcedureParametersSchema.DirectionIndex,"Direction");
			this.frr[ProcedureParametersSchema.DataTypeIndex] = this.P(ProcedureParametersSchema.DataTypeIndex,"DataType");
			this.frr[ProcedureParametersSchema.DataTypeNameIndex] = base.L(ProcedureParametersSchema.DataTypeNameIndex,"DataTypeName",32);
			this.frr[ProcedureParametersSchema.NumericPrecisionIndex] = this.P(ProcedureParametersSchema.NumericPrecisionIndex,"NumericPrecision");
			this.frr[ProcedureParametersSchema.LengthIndex] = this.P(ProcedureParametersSchema.LengthIndex,"Length");
			this.frr[ProcedureParametersSchema.NumericScaleIndex] = this.P(ProcedureParametersSchema.NumericScaleIndex,"NumericScale");
			this.frr[ProcedureParametersSchema.IsNullableIndex] = this.X(ProcedureParametersSchema.IsNullableIndex,"IsNullable");
			this.frr[ProcedureParametersSchema.IsRequiredIndex] = this.X(ProcedureParametersSchema.IsRequiredIndex,"IsRequired");
			this.frr[ProcedureParametersSchema.IsArrayIndex] = this.X(ProcedureParametersSchema.IsArrayIndex,"IsArray");
			this.frr[ProcedureParametersSchema.DescriptionIndex] = base.L(ProcedureParametersSchema.DescriptionIndex,"Description",512);
			this.frr[ProcedureParametersSchema.OrdinalIndex] = this.P(ProcedureParametersSchema.OrdinalIndex,"Ordinal");
			this.frr[ProcedureParametersSchema.ValuesIndex] = base.L(ProcedureParametersSchema.ValuesIndex,"Values",2000);
			this.frr[ProcedureParametersSchema.IsOdbcTypeCodeIndex] = this.j(ProcedureParametersSchema.IsOdbcTypeCodeIndex,"IsOdbcTypeCode",true);
			this.frr[ProcedureParametersSchema.SupportsStreamsIndex] = this.X(ProcedureParametersSchema.SupportsStreamsIndex,"SupportsStreams");
			this.frr[ProcedureParametersSchema.IsPathIndex] = this.X(ProcedureParametersSchema.IsPathIndex,"IsPath");
			this.frr[ProcedureParametersSchema.DefaultIndex] = base.L(ProcedureParametersSchema.DefaultIndex,"Default",2000);
			base.lg();
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int ProcedureNameIndex = 2;

		public static readonly int ColumnNameIndex = 3;

		public static readonly int DirectionIndex = 4;

		public static readonly int DataTypeIndex = 5;

		public static readonly int DataTypeNameIndex = 6;

		public static readonly int NumericPrecisionIndex = 7;

		public static readonly int LengthIndex = 8;

		public static readonly int NumericScaleIndex = 9;

		public static readonly int IsNullableIndex = 10;

		public static readonly int IsRequiredIndex = 11;

		public static readonly int IsArrayIndex = 12;

		public static readonly int DescriptionIndex = 13;

		public static readonly int OrdinalIndex = 14;

		public static readonly int ValuesIndex = 15;

		public static readonly int IsOdbcTypeCodeIndex = 16;

		public static readonly int SupportsStreamsIndex = 17;

		public static readonly int IsPathIndex = 18;

		public static readonly int DefaultIndex = 19;

		/// <summary>
		/// Same fetch, null and exception handling as the other gx methods; the request is narrowed
		/// by catalog, schema and procedure names, with column names filtered afterwards.
		/// </summary>
		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			JFF cp = ((nLv)source).Cp();

			string catalog = base.m(restrictions,"CatalogName",context);
			string schema = base.m(restrictions,"SchemaName",context);
			string procedure = base.m(restrictions,"ProcedureName",context);
			nLR.fl columnFilter = this.d(restrictions,"ColumnName",context);
			bool odbcTypeCodes = Jve.eu(base.m(restrictions,"IsOdbcTypeCode",context),false);
			JZX parameterOptions = new JZX();
			parameterOptions.K = true;
			parameterOptions.j = false;
			parameterOptions.p = false;
			parameterOptions.T = true;
			parameterOptions.a = true;
			gne[] parameters = null;
			try
			{
				parameters = cp.n(catalog,schema,procedure,parameterOptions);
			}
			catch (System.Exception pEx)
			{
				if (base.F(source,pEx))
				{
					throw;
				}
			}
			nRJ<eWP> result;
			if (parameters == null)
			{
				result = new nRJ<eWP>();
			}
			else
			{
				nRJ<eWP> rows = new nRJ<eWP>();
				for (int i = 0; i < parameters.Length; i++)
				{
					gne parameter = parameters[i];
					enZ row = new enZ(this.frr.Length);
					row.Ep(this.frr.Length);
					// Parameters are matched against Q(), the value written to the ColumnName
					// cell.
					if (columnFilter.H != null)
					{
						if (!Jve.TJ(columnFilter.H,parameter.Q()))
						{
							continue;
						}
					}
					else
					{
						if (columnFilter.u != null && !Jve.eA(columnFilter.u,parameter.Q()))
						{
							continue;
						}
					}
					row.vw(ProcedureParametersSchema.CatalogNameIndex,parameter.S());
					row.vw(ProcedureParametersSchema.SchemaNameIndex,parameter.V());
					row.vw(ProcedureParametersSchema.ProcedureNameIndex,parameter.A());
					row.vw(ProcedureParametersSchema.ColumnNameIndex,parameter.Q());
					row.vw(ProcedureParametersSchema.DirectionIndex,string.Concat(parameter.F()));
					object dataTypeValue;
					// The DataType cell follows the same switch as in TableColumnsSchema: the raw
					// o() value, or this.o applied to it when the IsOdbcTypeCode restriction is
					// set.
					if (!odbcTypeCodes)
					{
						dataTypeValue = parameter.o();
					}
					else
					{
						dataTypeValue = this.o(parameter.o());
					}
					row.vw(ProcedureParametersSchema.DataTypeIndex,string.Concat(dataTypeValue));
					row.vw(ProcedureParametersSchema.DataTypeNameIndex,parameter.z());
					// Unlike TableColumnsSchema, precision, length and scale are written without a
					// negative-value check, so whatever W(), i() and j() return reaches the row as
					// text.
					row.vw(ProcedureParametersSchema.NumericPrecisionIndex,string.Concat(parameter.W()));
					row.vw(ProcedureParametersSchema.LengthIndex,string.Concat(parameter.i()));
					row.vw(ProcedureParametersSchema.NumericScaleIndex,string.Concat(parameter.j()));
					row.vw(ProcedureParametersSchema.IsNullableIndex,string.Concat(parameter.h()));
					row.vw(ProcedureParametersSchema.IsRequiredIndex,string.Concat(parameter.e()));
					bool isArray = Jve.eu(parameter.xq("IsArray"),false);
					row.vw(ProcedureParametersSchema.IsArrayIndex,isArray ? "true" : "false");
					row.vw(ProcedureParametersSchema.DescriptionIndex,parameter.Bm());
					row.vw(ProcedureParametersSchema.OrdinalIndex,string.Concat(parameter.m()));
					row.vw(ProcedureParametersSchema.ValuesIndex,parameter.xq("values"));
					// SupportsStreams is true if either StreamInput or StreamOutput evaluates true
					// through eu; || stops at the first true, so StreamOutput is read only when
					// StreamInput does not.
					bool supportsStreams = Jve.eu(parameter.xq("StreamInput"),false) || Jve.eu(parameter.xq("StreamOutput"),false);
					row.vw(ProcedureParametersSchema.SupportsStreamsIndex,supportsStreams ? "true" : "false");
					bool isPath = Jve.eu(parameter.xq("IsPath"),false);
					row.vw(ProcedureParametersSchema.IsPathIndex,isPath ? "true" : "false");
					row.vw(ProcedureParametersSchema.DefaultIndex,parameter.xq("default"));
					base.R(row,parameter);
					eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
					rows.Add(item);
				}
				result = rows;
			}
			return result;
		}
	}
	/// <summary>
	/// Serves sys_indexes with ten fixed slots; gx narrows only through the catalog, schema and
	/// table passed to the fetch and writes every returned entry as a row.
	/// </summary>
	internal sealed class IndexesSchema : nLR
	{
		public IndexesSchema() : base("sys_indexes")
		{
		}

		public override void lg()
		{
			// Ten fixed slots, indexes 0 through 9, and none from frt.
			this.frs = 10;
			this.frt = new nds[0];
			this.frr = new gJJ[this.frs + this.frt.Length];
			this.frr[IndexesSchema.CatalogNameIndex] = base.L(IndexesSchema.CatalogNameIndex,"CatalogName",255);
			this.frr[IndexesSchema.SchemaNameIndex] = base.L(IndexesSchema.SchemaNameIndex,"SchemaName",255);
			this.frr[IndexesSchema.TableNameIndex] = base.L(IndexesSchema.TableNameIndex,"TableName",512);
			this.frr[IndexesSchema.IndexNameIndex] = base.L(IndexesSchema.IndexNameIndex,"IndexName",255);
			this.frr[IndexesSchema.ColumnNameIndex] = base.L(IndexesSchema.ColumnNameIndex,"ColumnName",255);
			this.frr[IndexesSchema.IsUniqueIndex] = this.X(IndexesSchema.IsUniqueIndex,"IsUnique");
			this.frr[IndexesSchema.IsPrimaryIndex] = this.X(IndexesSchema.IsPrimaryIndex,"IsPrimary");
			this.frr[IndexesSchema.TypeIndex] = this.A(IndexesSchema.TypeIndex,"Type");
			this.frr[IndexesSchema.SortOrderIndex] = base.L(IndexesSchema.SortOrderIndex,"SortOrder",255);
			// This column's name uses an underscore, Ordinal_Position, unlike the other names in
			// this file.
			this.frr[IndexesSchema.OrdinalPositionIndex] = this.A(IndexesSchema.OrdinalPositionIndex,"Ordinal_Position");
			base.lg();
		}

		public static readonly int CatalogNameIndex = 0;

		public static readonly int SchemaNameIndex = 1;

		public static readonly int TableNameIndex = 2;

		public static readonly int IndexNameIndex = 3;

		public static readonly int ColumnNameIndex = 4;

		public static readonly int IsUniqueIndex = 5;

		public static readonly int IsPrimaryIndex = 6;

		public static readonly int TypeIndex = 7;

		public static readonly int SortOrderIndex = 8;

		public static readonly int OrdinalPositionIndex = 9;

		/// <summary>
		/// Reads only catalog, schema and table from restrictions; no ColumnName filter applies
		/// here.
		/// </summary>
		public override nRJ<eWP> gx(Jvh source, nFt restrictions, gJZ context)
		{
			JFF cp = ((nLv)source).Cp();

			string catalog = base.m(restrictions,"CatalogName",context);
			string schema = base.m(restrictions,"SchemaName",context);
			string table = base.m(restrictions,"TableName",context);
			JZR indexOptions = new JZR();
			indexOptions.H = false;
			indexOptions.u = false;
			indexOptions.s = true;
			indexOptions.t = true;
			gJv[] indexes = null;
			try
			{
				indexes = cp.h(catalog,schema,table,indexOptions);
			}
			catch (System.Exception pEx)
			{
				if (base.F(source,pEx))
				{
					throw;
				}
			}
			nRJ<eWP> result;
			if (indexes == null)
			{
				result = new nRJ<eWP>();
			}
			else
			{
				nRJ<eWP> rows = new nRJ<eWP>();
				for (int i = 0; i < indexes.Length; i++)
				{
					// One row is written per fetched entry, and unlike the other gx methods here
					// no base.R call follows the cell writes.
					gJv index = indexes[i];
					enZ row = new enZ(this.frr.Length);
					row.Ep(this.frr.Length);
					row.vw(IndexesSchema.CatalogNameIndex,index.o());
					row.vw(IndexesSchema.SchemaNameIndex,index.Q());
					row.vw(IndexesSchema.TableNameIndex,index.c());
					row.vw(IndexesSchema.IndexNameIndex,index.W());
					row.vw(IndexesSchema.ColumnNameIndex,index.T());
					row.vw(IndexesSchema.IsUniqueIndex,string.Concat(index.m()));
					row.vw(IndexesSchema.IsPrimaryIndex,string.Concat(index.V()));
					row.vw(IndexesSchema.TypeIndex,string.Concat(index.A()));
					row.vw(IndexesSchema.SortOrderIndex,index.G());
					row.vw(IndexesSchema.OrdinalPositionIndex,string.Concat(index.n()));
					eWP item = new eWo(new gZL("",new eWF(false,this.fru,row,null)),true);
					rows.Add(item);
				}
				result = rows;
			}
			return result;
		}
	}
}
