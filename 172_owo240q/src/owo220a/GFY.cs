/*
 * Routes a connection's metadata lookups, statement execution, transaction control and batch
 * updates either to the wrapped inner YA or, when the "enablearrow" property is on (default
 * GLU.cyg), to its own path that sends SHOW, DESC and USE commands through GdW.j and maps the
 * returned rows, read by column position, into XWh, XsA, XsN, XWA, XsX, XWp, XsI and XsY records.
 * The metadata methods fill an empty database or schema from connProps, build their command with a
 * private helper at the end of the class, and close their BT in a finally block; most of them turn
 * a VRQ with error number 2043 into the records gathered so far. Batch calls go to a GFV created
 * on first use and are repeated after Tu clears the session token and reruns mV. The cached
 * autoCommit value, the batchUpdate object and statementInfo are the state kept between calls.
 */
using System;

namespace owo220a
{
	internal class GFY : YA, YY, Xkp, XXQ
	{
		/// <summary>
		/// Handles every call made while "enablearrow" is off, plus the OAuth helper names and the
		/// steps that always delegate, such as mu and the first half of mE and mV.
		/// </summary>
		private YA inner;
		/// <summary>
		/// Null until mH first reads the setting in "enablearrow" mode; YO updates it after it
		/// sends a change, so later mH calls skip the round trip.
		/// </summary>
		private bool? autoCommit = null;
		
		/// <summary>
		/// Created on the first Yf or mP call and set back to null by Ym(); the batch readers
		/// return 0, null or an empty array while it is null.
		/// </summary>
		private GFV batchUpdate = null;
        /// <summary>
        /// Held as dG because the constructor casts the LU it receives, so a properties object of
        /// any other type fails at construction with InvalidCastException.
        /// </summary>
        private dG connProps;
        /// <summary>
        /// Answers Tf and Tc; it is configured with the connection properties in the constructor
        /// and again whenever Pm is called.
        /// </summary>
        private GoE statementInfo;
        
        /// <summary>
        /// The same properties object is both cast and stored in connProps and passed to
        /// statementInfo.Pm, so both work from one set of settings.
        /// </summary>
        public GFY(LU connProps, YA self)
        {
            inner = self;
            statementInfo = new GoE();
            this.connProps = (dG)connProps;
            statementInfo.Pm(connProps);
		}

        public YA mG()
        {
			return inner;
        }

        public int mi()
        {
            return inner.mi();
        }

        /// <summary>
        /// In "enablearrow" mode the value is read once through GdW.jj("autocommit") and converted
        /// by IF.Us with true as fallback; later calls return the cached value until YO replaces
        /// it.
        /// </summary>
        public bool mH()
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                if (!autoCommit.HasValue)
                {
                    autoCommit = IF.Us(GdW.jj("autocommit", connProps), true);
                }
                return autoCommit.Value;
            }
            else
            {
                return inner.mH();
            }
        }

		/// <summary>
		/// Runs the database listing command and builds one XWh per row from column 1; unlike the
		/// other listings, no VRQ error code is caught here, so every failure reaches the caller
		/// after the result set is closed.
		/// </summary>
		public XWh[] mA()
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				BT rows = null;
				try
				{
					XEA<XWh> catalogs = new XEA<XWh>();
					
					// Columns are read by position, so this depends on the row layout that
					// GetDatabasesSql's command returns.
					rows = GdW.j(GetDatabasesSql(), connProps);
					for (; rows.Xu(); )
					{
						string catalog = IF.Um((string)rows.mB(1, 16), null);
                            
						catalogs.Add(new XWh(catalog, null));
					}
					return catalogs.q();
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.mA();
			}                
		}
        
		public XsA[] mB(string database)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				// An empty database argument falls back to the connection's "database" property;
				// if that is empty too, GetSchemasSql lists schemas without an IN clause.
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
				BT rows = null;
				XEA<XsA> schemas = new XEA<XsA>();
				try
				{
					rows = GdW.j(GetSchemasSql(database), connProps);
					for (; rows.Xu(); )
					{
						// Column 4 holds the schema name and column 1 the catalog, following the
						// order of the SHOW SCHEMAS result.
						string schem = IF.Um((string)rows.mB(4, 16), null);
						string catalog = IF.Um((string)rows.mB(1, 16), null);
						schemas.Add(new XsA(schem, catalog, null));
					}
					return schemas.q();
				}
				catch (VRQ ex)
				{
					// Error number 2043 is treated as an empty or partial result, returning
					// whatever rows were added before it was raised rather than failing the call.
					if (ex.N() == 2043)
					{
						return schemas.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.mB(database);
			}
		}
		
		/// <summary>
		/// Two query shapes are possible: with "includetabletypes" set, an
		/// INFORMATION_SCHEMA.TABLES query whose columns are in a fixed order, otherwise a SHOW
		/// command whose column positions move when the type filter picks out views.
		/// </summary>
		public XsN[] P(string database, string schemaPattern, string tablePattern, string[] types)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
            
				BT rows = null;
                
				XEA<XsN> metaData = new XEA<XsN>();
				bool includeTableTypes = connProps.Ym("includetabletypes", false);
				try
				{
					string sql = null;
                    
					// Filled by GetShowTablesSql: slot 0 is set when the single requested type is
					// VIEW and slot 1 when it is TABLE; both stay false for any other request.
					bool[] typesFlag = new bool[2];
					int indexCat;
					int indexSchem;
					int indexName;
					int indexType;
					int indexComment;
					if (includeTableTypes)
					{
						// These positions match the five outputs added in GetTablesQuery: catalog,
						// schema, name, type and comment.
						indexCat = 0;
						indexSchem = 1;
						indexName = 2;
						indexType = 3;
						indexComment = 4;
						sql = this.GetTablesQuery(includeTableTypes, database, schemaPattern, tablePattern, types);
					}
					else
					{
						sql = this.GetShowTablesSql(includeTableTypes, database, schemaPattern, tablePattern, types, typesFlag);
						// Example: types {"VIEW"} makes the command "SHOW VIEWS ...", typesFlag[0]
						// is true, so catalog, schema and comment are read from 3, 4 and 6; with
						// types null the command is "SHOW OBJECTS ..." and they come from 2, 3 and
						// 5.
						indexCat = typesFlag[0] ? 3 : 2;
						indexSchem = typesFlag[0] ? 4 : 3;
						indexName = 1;
						indexType = 4;
						indexComment = typesFlag[0] ? 6 : 5;
					}
					rows = GdW.j(sql, connProps);
					for (; rows.Xu(); )
					{
						string catalog = IF.Um((string)rows.mB(indexCat, 16), null);
						string schem = IF.Um((string)rows.mB(indexSchem, 16), null);
						string tableName = IF.Um((string)rows.mB(indexName, 16), null);
						string type = null;
						if (includeTableTypes)
						{
							type = IF.Um((string)rows.mB(indexType, 16), null);
						}
						else
						{
							// A SHOW VIEWS or SHOW TABLES result carries no type column that this
							// code reads, so the type is taken from the flag that chose the
							// command.
							if (typesFlag[0])
							{
								type = "VIEW";
							}
							else
							{
								if (typesFlag[1])
								{
									type = "TABLE";
								}
								else
								{
									type = IF.Um((string)rows.mB(indexType, 16), null);
								}
							}
						}

						string comment = IF.Um((string)rows.mB(indexComment, 16), null);

						if (!includeTableTypes)
						{
							// Only SHOW results have their type text passed through GLB.p;
							// INFORMATION_SCHEMA values are kept as returned.
							type = GLB.p(type);
						}
						metaData.Add(new XsN(catalog, schem, tableName, type, null, comment, false, null));
					}
					return metaData.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return metaData.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.P(database, schemaPattern, tablePattern, types);
			}
		}
	
		/// <summary>
		/// Needs three round trips in order: primary keys, then imported keys, then the columns,
		/// because each column record is marked with the key data found for it.
		/// </summary>
		public XWA[] K(string database, string schema, string table)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
				if (IF.Uq(schema))
				{
					schema = connProps.XH("schema");
				}
            
				// With "ignorecase" set, GetKeysSql and GetColumnsSql upper-case the database,
				// schema and table names before building the command.
				bool ignoreCase = connProps.Ym("ignorecase", false);
				BT rows = null;
                
				XEA<XWA> columns = new XEA<XWA>();
				try
				{
					// Keyed by GetColumnKey so that a later column row can be matched by its
					// catalog, schema, table and column names.
					VBG<string, GFB> pks = new VBG<string, GFB>();

					rows = GdW.j(GetKeysSql(database, schema, table, "PRIMARY", ignoreCase), connProps);
                    
					for (; rows.Xu(); )
					{
						// Missing cells become empty strings here, not null, so the key built from
						// them matches keys built from the column rows, where GetColumnKey also
						// writes nothing for an empty part.
						var pkk = new GFB(IF.Um((string)rows.mB(1, 16), ""), IF.Um((string)rows.mB(2, 16), ""), IF.Um((string)rows.mB(3, 16), ""), IF.Um((string)rows.mB(4, 16), ""), IF.Um((string)rows.mB(5, 16), ""), IF.Um((string)rows.mB(6, 16), ""), IF.Um((string)rows.mB(7, 16), ""));
						// A second key row for the same column key is handed to VBG.cu again; what
						// happens to the earlier entry is up to VBG.
						pks.cu(this.GetColumnKey(pkk.D, pkk.U, pkk.s, pkk.n), pkk);
					}
					VBG<string, GFE> fks = new VBG<string, GFE>();
                    
					rows = GdW.j(GetKeysSql(database, schema, table, "IMPORTED", ignoreCase), connProps);
					for (; rows.Xu(); )
					{
						GFE fkk = new GFE(IF.Um((string)rows.mB(1, 16), ""), IF.Um((string)rows.mB(2, 16), ""), IF.Um((string)rows.mB(3, 16), ""), IF.Um((string)rows.mB(4, 16), ""), IF.Um((string)rows.mB(5, 16), ""), IF.Um((string)rows.mB(6, 16), ""), IF.Um((string)rows.mB(7, 16), ""), IF.Um((string)rows.mB(8, 16), ""), IF.Um((string)rows.mB(9, 16), ""), IF.Um((string)rows.mB(10, 16), ""), IF.Um((string)rows.mB(11, 16), ""), IF.Um((string)rows.mB(12, 16), ""), IF.Um((string)rows.mB(13, 16), ""), IF.Um((string)rows.mB(14, 16), ""), IF.Um((string)rows.mB(15, 16), ""));
						// The key is built from fields D, U, c and n of the imported-key record,
						// whereas the primary-key map uses D, U, s and n.
						fks.cu(this.GetColumnKey(fkk.D, fkk.U, fkk.c, fkk.n), fkk);
					}
                    
					// Counts from 0 and goes up by one per column row, so positions follow the
					// order in which the server returns the columns.
					int ordinalPosition = 0;
					rows = GdW.j(this.GetColumnsSql(database, schema, table, ignoreCase), connProps);
					for (; rows.Xu(); )
					{
						string catalog = IF.Um((string)rows.mB(9, 16), null);
						string schem = IF.Um((string)rows.mB(1, 16), null);
						string tableName = IF.Um((string)rows.mB(0, 16), null);
						string column = IF.Um((string)rows.mB(2, 16), null);
						string colType = (string)rows.mB(3, 16);
						string autoIncr = IF.Um((string)rows.mB(10, 16), null);
						string defaultValue = IF.Um((string)rows.mB(5, 16), null);
						string comment = IF.Um((string)rows.mB(8, 16), null);
						// Nullability is true only when column 4 reads "True" by IF.Uj's
						// comparison.
						bool isNullable = IF.Uj((string)rows.mB(4, 16), "True");
						bool pkFound = false;
						string pkName = "";
						var pkk = this.GetColumnKey(catalog, schem, tableName, column);
						if (pks.ContainsKey(pkk))
						{
							pkFound = true;
							pkName = pks.C(pkk).I;
						}
						bool fkFound = false;
						string fkSchem = null;
						string fkCatalog = null;
						string fkTableName = null;
						string fkColumn = null;
						if (fks.ContainsKey(pkk))
						{
							fkFound = true;
							var fkk = fks.C(pkk);
							fkSchem = fkk.D;
							fkCatalog = fkk.U;
							fkTableName = fkk.s;
							fkColumn = fkk.n;
						}
						int columnType = 0;
						// GFN.a parses the column's type text; its parts O, u, p and R feed the
						// type code and the size arguments below.
						var sfie = GFN.a(colType);
						{
							// The "_persist_jdbc_treat_decimal_as_int" flag is passed into the
							// type-code mapping, so the same text can map to a different
							// columnType depending on that property.
							columnType = GdW.k(sfie.O, sfie.u, sfie.p, connProps.Ym("_persist_jdbc_treat_decimal_as_int", false));
						}

						// The second size argument carries sfie.R only for type codes 16 and 1,
						// and the precision and scale arguments carry sfie.u and sfie.p only for
						// code 7; every other code gets -1 for them.
						var typeinfo = connProps.cH().N(columnType, columnType == 16 || columnType == 1 ? sfie.R : -1, columnType == 7 ? sfie.u : -1, columnType == 7 ? sfie.p : -1);
						// Stored as alternating name and value entries, so each Add of a property
						// name is followed by the Add of its value.
						var metaProp = new XEA<string>();
						{
							metaProp.Add("sf_internaltype");
							metaProp.Add(sfie.O);

							metaProp.Add("sf_bindingtype");
							metaProp.Add(GdW.z(columnType, sfie.O));

							metaProp.Add("sf_autoincrement");
							metaProp.Add(IF.UV(autoIncr));
							// Precision and scale entries are added only when GFN.a found them,
							// that is when they are not -1.
							if (sfie.u != -1)
							{
								metaProp.Add("sf_numeric_precision");
								metaProp.Add(IF.UK(sfie.u));
							}
							if (sfie.p != -1)
							{
								metaProp.Add("sf_numeric_scale");
								metaProp.Add(IF.UK(sfie.p));
							}
							if (pkFound)
							{
								if (!IF.Uq(pkName))
								{
									metaProp.Add("PrimaryKeyName");
									metaProp.Add(pkName);
								}
							}
						}
                        
						// A column is marked writable when it has an auto-increment value or when
						// IF.z accepts its default against "nextval"; the same flag is passed in
						// four places of the XWA constructor.
						var colWritable = !IF.Uq(autoIncr) || IF.z(defaultValue, "nextval", true);
                        
						// The foreign-key reference is passed as a dotted name from
						// JoinQualifiedName, or null when no imported key matched the column.
						var c = new XWA(ordinalPosition, catalog, schem, tableName, column, columnType, 0, typeinfo.W, typeinfo.C, typeinfo.h, colWritable, colWritable, false, isNullable, colWritable, pkFound, colWritable, comment, this.JoinQualifiedName(fkSchem, fkCatalog, fkTableName, fkColumn), metaProp);

						columns.Add(c);
                        
						ordinalPosition += 1;
					}
					return columns.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return columns.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.K(database, schema, table);
			}
		}
		
		/// <summary>
		/// Reuses the primary-key SHOW command from K and turns each row into an XsX, reading the
		/// key sequence from column 5 with 1 as fallback.
		/// </summary>
		public XsX[] Z(string database, string schema, string table)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
				if (IF.Uq(schema))
				{
					schema = connProps.XH("schema");
				}
				XEA<XsX> primaryKeys = new XEA<XsX>();
				bool ignoreCase = connProps.Ym("ignorecase", false);
				BT rows = null;
				try
				{
					rows = GdW.j(this.GetKeysSql(database, schema, table, "PRIMARY", ignoreCase), connProps);
					for (; rows.Xu(); )
					{
						string catalog = IF.Um((string)rows.mB(1, 16), null);
						string schem = IF.Um((string)rows.mB(2, 16), null);
						string tableName = IF.Um((string)rows.mB(3, 16), null);
						string column = IF.Um((string)rows.mB(4, 16), null);
						short sequence = IF.g((string)rows.mB(5, 16), 1);
						string pkName = IF.Um((string)rows.mB(6, 16), null);
						string comment = IF.Um((string)rows.mB(7, 16), null);
						
						XsX pk = new XsX(sequence, pkName, catalog, schem, tableName, column, null);
						primaryKeys.Add(pk);
					}
					return primaryKeys.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return primaryKeys.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.Z(database, schema, table);
			}
		}

		/// <summary>
		/// A direction of 1 selects the imported keys of the table, and any other value selects its
		/// exported keys; both results share the row layout read below.
		/// </summary>
		public XWp[] T(string database, string schema, string table, int direction)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
				if (IF.Uq(schema))
				{
					schema = connProps.XH("schema");
				}
				bool ignoreCase = connProps.Ym("ignorecase", false);
				BT rows = null;
				
				XEA<XWp> foreignKeys = new XEA<XWp>();
				try
				{
					rows = GdW.j(GetKeysSql(database, schema, table, (direction == 1 ? "IMPORTED" : "EXPORTED"), ignoreCase), connProps);

					for (; rows.Xu(); )
					{
						string pkCatalog = IF.Um((string)rows.mB(1, 16), null);
						string pkSchem = IF.Um((string)rows.mB(2, 16), null);
						string pkTableName = IF.Um((string)rows.mB(3, 16), null);
						string pkColumn = IF.Um((string)rows.mB(4, 16), null);
						string fkCatalog = IF.Um((string)rows.mB(5, 16), null);
						string fkSchem = IF.Um((string)rows.mB(6, 16), null);
						string fkTableName = IF.Um((string)rows.mB(7, 16), null);
						string fkColumn = IF.Um((string)rows.mB(8, 16), null);
						// The key position is read with a different type argument and cast
						// straight to short, unlike the string columns around it.
						short keyPos = (short)rows.mB(9, 10);
						string fkName = IF.Um((string)rows.mB(12, 16), null);
						string pkName = IF.Um((string)rows.mB(13, 16), null);
						string deferrability = IF.Um((string)rows.mB(14, 16), null);
						string comment = IF.Um((string)rows.mB(15, 16), null);
						// GetDeferrability maps the deferrability text to one of the numeric codes
						// 5, 6 or 7.
						XWp fk = new XWp(keyPos, pkCatalog, pkSchem, pkTableName, pkColumn, fkCatalog, fkSchem, fkTableName, fkColumn, pkName, fkName, this.GetDeferrability(deferrability), null);
						foreignKeys.Add(fk);
					}
					return foreignKeys.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return foreignKeys.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.T(database, schema, table, direction);
			}
		}

		/// <summary>
		/// Always delegates to FY.e, whether or not "enablearrow" is on.
		/// </summary>
		public XWF[] mO(string arg0, string arg1, string arg2)
		{
			return FY.e(connProps, arg0, arg1, arg2);
		}

        /// <summary>
        /// Lists procedures through GetProceduresSql; "EnableBuiltInProcedure", true by default,
        /// decides whether the command includes built-in procedures or only user ones.
        /// </summary>
        public XsI[] mm(string database, string schemaPattern, string functionName)
		{
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
                
				BT rows = null;
                
				XEA<XsI> funcs = new XEA<XsI>();
				try
				{
					bool enableBuiltInProcedure = connProps.Ym("EnableBuiltInProcedure", true);
					rows = GdW.j(GetProceduresSql(database, schemaPattern, functionName, enableBuiltInProcedure), connProps);
					for (; rows.Xu(); )
					{
						// Column 10 fills the first XsI argument and column 2 the second, so the
						// order of these reads decides which value goes where.
						string p_schema = IF.Um((string)rows.mB(10, 16), null);
						string t_schema = IF.Um((string)rows.mB(2, 16), null);
						string funcname = IF.Um((string)rows.mB(1, 16), null);
						string comment = IF.Um((string)rows.mB(9, 16), null);
						XsI proc = new XsI(p_schema, t_schema, funcname, null, comment, null);
						funcs.Add(proc);
					}
               
					return funcs.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return funcs.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.mm(database, schemaPattern, functionName);
			}
		}

		/// <summary>
		/// Procedure parameters are built in three stages per procedure: list procedures, describe
		/// each one to get its signature and return text, then turn the return text and each
		/// argument into XsY entries.
		/// </summary>
		public XsY[] mY(string database, string schemaPattern, string functionName)
		{
			// These four names are routed to the inner object before the "enablearrow" check, so
			// they are never looked up with SHOW or DESC commands.
			if (IF.Uj(functionName, "GetSSOAuthorizationURL") || IF.Uj(functionName, "GetOAuthAccessToken") || IF.Uj(functionName, "GetOAuthAuthorizationURL") || IF.Uj(functionName, "RefreshOAuthAccessToken"))
			{
				return inner.mY(database, schemaPattern, functionName);
			}
			else if (connProps.Ym("enablearrow", GLU.cyg))
			{
				
				if (IF.Uq(database))
				{
					database = connProps.XH("database");
				}
				if (IF.Uq(schemaPattern))
				{
					schemaPattern = connProps.XH("schema");
				}
                
				BT rows = null;
				
				XEA<XsY> cols = new XEA<XsY>();
				try
				{
					bool enableBuiltInProcedure = connProps.Ym("EnableBuiltInProcedure", true);
					rows = GdW.j(GetProceduresSql(database, schemaPattern, functionName, enableBuiltInProcedure), connProps);
					
					for (; rows.Xu(); )
					{
						string p_catalog = IF.Um((string)rows.mB(10, 16), null);
						string p_schema = IF.Um((string)rows.mB(2, 16), null);
						string p_name = IF.Um((string)rows.mB(1, 16), null);
						string arguments = IF.Um((string)rows.mB(8, 16), null);
						string comment = IF.Um((string)rows.mB(9, 16), null);
						// The SHOW command is scoped by database and schema, but rows are still
						// checked for an exact match here; a row with an empty catalog or schema
						// is kept, while the name must match whenever functionName is given.
						if (!IF.Uq(database) && !IF.Uq(p_catalog) && !p_catalog.Equals(database))
						{
							continue;
						}
						if (!IF.Uq(schemaPattern) && !IF.Uq(p_schema) && !p_schema.Equals(schemaPattern))
						{
							continue;
						}
						if (!IF.Uq(functionName) && !p_name.Equals(functionName))
						{
							continue;
						}
						// The arguments column holds the name with an argument list in brackets;
						// the text between the first '(' and the first ')' becomes the type list
						// passed to DESC PROCEDURE.
						int openindex = (arguments).IndexOf('(');
						int closeindex = (arguments).IndexOf(")");
						string functionArguments = VCm.t(arguments, openindex + 1, closeindex);
						
						BT detailRS = null;
						try
						{

							detailRS = GdW.j(this.GetDescribeProcedureSql(p_catalog, p_schema, p_name, functionArguments), connProps);
							
							int status = 0;
							string retcols = null;
							// Rows are key/value pairs: "signature" adds 1 and replaces
							// functionArguments, "returns" adds 2; status equals 2 only when
							// "returns" arrives before any "signature" row, and only then does
							// reading stop early.
							for (; detailRS.Xu(); )
							{
								string k = (string)detailRS.mB(0, 16);
								string v = (string)detailRS.mB(1, 16);
								if (IF.Uj(k, "signature"))
								{
									status += 1;
									functionArguments = v;
								}
								else
								{
									if (IF.Uj(k, "returns"))
									{
										status += 2;
										retcols = v;
									}
								}
								if (status == 2)
								{
									break;
								}
                                    
							}
							// A procedure whose description gives no return text is skipped; the
							// finally block below still closes its detail result set.
							if (IF.Uq(retcols))
							{
                                
								continue;
							}
                                                   

							jG cTypeInfo = connProps.cH();

							// Return text that IF.q does not match against "TABLE" is treated as
							// one scalar return value; otherwise the bracketed list is split into
							// one entry per returned column.
							if (!IF.q(retcols, "TABLE", true))
							{
								openindex = -1;
								closeindex = -1;
								// Checking for a position above 0 ignores a bracket at the very
								// start of the text.
								if (retcols.IndexOf("(") > 0)
								{
									openindex = retcols.IndexOf("(");
								}
								if (retcols.IndexOf(")") > 0)
								{
									closeindex = retcols.IndexOf(")");
								}
                                    
								int length = -1;
								if (openindex > 0 && closeindex > 0)
								{
									// For "VARCHAR(100)" the brackets sit at 7 and 11, the text
									// between them is given to IF.z with fallback -1 to give
									// length, and retcols becomes "VARCHAR".
									length = IF.z(VCm.t(retcols, openindex + 1, closeindex), -1);
									
									retcols = VCm.t(retcols, 0, openindex);
								}

								// Only the first space-separated word is kept as the type name
								// when the return text has more words after the type.
								string[] retcolsparts = IF.Uc(retcols, true, " ");
								if (retcolsparts.Length > 1)
								{
									retcols = retcolsparts[0];
								}

								int columnType = GdW.k(retcols, 0, 0, connProps.Ym("_persist_jdbc_treat_decimal_as_int", false));
								// The length found above is used only for type code 16; other
								// codes get -1.
								var typeinfo = cTypeInfo.N(columnType, columnType == 16 ? length : -1, -1, -1);

								// Example: catalog DB, schema S and procedure P give the name
								// "[DB].[S].[P].[@P]"; the return value is named after the
								// procedure itself.
								var colName = IF.sf("[{0}].[{1}].[{2}].[@{3}]", p_catalog, p_schema, p_name, p_name);

								var metaProp = new XEA<string>();
								metaProp.Add("sf_bindingtype");
								metaProp.Add(GdW.z(columnType, retcols));

								
								var c = new XsY(0, colName, p_catalog, p_schema, p_name, p_name, 6, columnType, typeinfo.W, typeinfo.C, typeinfo.h,
									true, true, retcols, comment, metaProp);
								cols.Add(c);
							}
							else
							{
								openindex = -1;
								closeindex = -1;
								if (retcols.IndexOf("(") >= 0)
								{
									openindex = retcols.IndexOf("(");
								}
								if (retcols.IndexOf(")") > 0)
								{
									closeindex = retcols.IndexOf(")");
								}
								if (openindex >= 0 && closeindex > 0)
								{
									retcols = VCm.t(retcols, openindex + 1, closeindex);
								}
								// Example: "TABLE (ID NUMBER, NAME VARCHAR)" becomes "ID NUMBER,
								// NAME VARCHAR", then two pairs; a piece that does not split into
								// exactly two words is skipped.
								string[] funcArgsPairs = IF.Uc(retcols, true, ",");
								
								for (int j = 0; j < funcArgsPairs.Length; j++)
								{
									string[] argPairs = IF.Uc(funcArgsPairs[j], true, " ");
									if (argPairs.Length != 2)
									{
										continue;
									}
									string argDesc = argPairs[0];
									string argType = argPairs[1];
									int columnType = GdW.k(argType, 0, 0, connProps.Ym("_persist_jdbc_treat_decimal_as_int", false));
									// Type code 16 is given the fixed length 16777216 here,
									// because the table form carries no length.
									var typeinfo = cTypeInfo.N(columnType, columnType == 16 ? 16777216 : -1, -1, -1);

									var colName = IF.sf("[{0}].[{1}].[{2}].[@{3}]", p_catalog, p_schema, p_name, argDesc);
									var metaProp = new XEA<string>();
									metaProp.Add("sf_bindingtype");
									metaProp.Add(GdW.z(columnType, argType));

									var c = new XsY(0, colName, p_catalog, p_schema, p_name, argDesc, 6, columnType, typeinfo.W, typeinfo.C, typeinfo.h,
										true, true, argType, comment, metaProp);
									cols.Add(c);

								}
							}
                                
                                
							openindex = -1;
							closeindex = -1;
							// The signature may still have its surrounding brackets, either from
							// the arguments column or from the "signature" row, so they are
							// stripped before splitting into name and type pairs.
							if (functionArguments.IndexOf("(") >= 0)
							{
								openindex = functionArguments.IndexOf("(");
							}
							if (functionArguments.IndexOf(")") > 0)
							{
								closeindex = functionArguments.IndexOf(")");
							}
							if (openindex >= 0 && closeindex > 0)
							{
								functionArguments = VCm.t(functionArguments, openindex + 1, closeindex);
							}
							string[] argPairsArr = IF.Uc(functionArguments, true, ",");

							for (int j = 0; j < argPairsArr.Length; j++)
							{
								string[] argPairs = IF.Uc(argPairsArr[j], true, " ");
								if (argPairs.Length != 2)
								{
									continue;
								}
								string argName = argPairs[0];
								string argType = argPairs[1];
								int columnType = GdW.k(argType, 0, 0, connProps.Ym("_persist_jdbc_treat_decimal_as_int", false));
								
								var typeinfo = cTypeInfo.N(columnType, columnType == 16 ? 16777216 : -1, -1, -1);
								var colName = IF.sf("[{0}].[{1}].[{2}].[@{3}]", p_catalog, p_schema, p_name, argName);
								var metaProp = new XEA<string>();
								metaProp.Add("sf_bindingtype");
								metaProp.Add(GdW.z(columnType, argType));

								// Input arguments are added with 1 in the seventh position, where
								// the return entries above use 6, so a caller can tell them apart.
								cols.Add(new XsY(0, colName, p_catalog, p_schema, p_name, argName, 1, columnType, typeinfo.W, typeinfo.C, typeinfo.h,
									true, true, argType, comment, metaProp));

							}
						}
						finally
						{
							if (detailRS != null)
							{
								detailRS.XQ();
							}
						}
					}
					return cols.q();
				}
				catch (VRQ ex)
				{
					if (ex.N() == 2043)
					{
						return cols.q();
					}
					throw ex;
				}
				finally
				{
					if (rows != null)
					{
						rows.XQ();
					}
				}
			}
			else
			{
				return inner.mY(database, schemaPattern, functionName);
			}
		}

		/// <summary>
		/// A NativeQuery wrapper, when detected, takes precedence; otherwise the statement class
		/// depends on whether the parsed statement's a() value is a GLp.
		/// </summary>
		public Ls mK(XsB paramXsB)
		{
            Ls stm = GetNativeQueryStatement(paramXsB);
            
			if (stm != null)
            {
                return stm;
            }
            
            var p_meta = paramXsB.k().a();
            
            if (p_meta is GLp)
            {
                return new GTh(connProps, paramXsB);
            }
            else
            {
				return new GTG(connProps, paramXsB);
            }
			
		}
        
        public Xsk mZ(Ls paramak)
        {
			// Only a GTG created by this class answers for itself in "enablearrow" mode; every
			// other case is handled by the inner object.
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
                if (paramak is GTG)
                {
                    return ((GTG)paramak).a();
                }
			}
            return inner.mZ(paramak);
        }

		public BT mX(Ls paramak, XsG pc, int maxRows)
		{
			// The SQL text is taken from whichever part the statement kind code selects; for other
			// kinds it stays null.
			var param = paramak.cP().k();
			var _cdType = param.q();

			string sql = null;
			if (_cdType == (XdL)19)
			{
				sql = param.aX().C();
			}
			else
			{
				if (_cdType == (XdL)18)
				{
					sql = param.aw().j();
				}
				else
				{
					if (_cdType == (XdL)28)
					{
						sql = XTA.r(new XjR(param.o())).b();
					}
				}
			}

			// Calls naming one of the four OAuth helpers go to the inner object, as in mY, before
			// the "enablearrow" check.
			if (IF.Uj(sql, "GetSSOAuthorizationURL") || IF.Uj(sql, "GetOAuthAccessToken") || IF.Uj(sql, "GetOAuthAuthorizationURL") || IF.Uj(sql, "RefreshOAuthAccessToken"))
			{
				return inner.mX(paramak, pc, maxRows);
			}            
			if (connProps.Ym("enablearrow", GLU.cyg))
			{
                if (paramak is GTG)
                {
                    return ((GTG)paramak).Jd(pc, maxRows);
                }
                else
                {
					// A statement that is not a GTG is rebuilt as one from the same cP()
					// parameters so it can be run on this path.
					var stmt = new GTG(connProps, paramak.cP());
					return stmt.Jd(pc, maxRows);
                }
                
			}
			else
			{
				return inner.mX(paramak, pc, maxRows);
			}
		}
        
        /// <summary>
        /// Passing the inner test is not enough: a version query must then return at least one row,
        /// and any failure, including the missing row, is rethrown wrapped with a "Test connection
        /// failed" message.
        /// </summary>
        public void mE()
        {
            inner.mE();
            
            GTG stmt = null;
            BT rset = null;
            
            try
            {
	            XjI insN = XjI.g("select CURRENT_VERSION();");
	            XsB pb = new XsB(insN, 1);
	            stmt = new GTG(connProps, pb);
	            rset = stmt.Jd(null, 0);
	            if (!rset.Xu())
	            {
		            throw new System.Exception("Check version failed.");
	            }
            }
            catch (System.Exception ex)
            {
	            throw new System.Exception("Test connection failed, error: " + IF.nW(ex));
            }
            finally
            {
	            // The result set is closed before its statement, and each only if it was created,
	            // since the failure can happen before either exists.
	            if (rset != null)
	            {
		            rset.XQ();
	            }
	            if (stmt != null)
	            {
		            stmt.cn();
	            }
            }
        }
        
		/// <summary>
		/// Runs after the inner open; when the authentication setting reads OAuth or PKCE and
		/// "initiateoauth" is OFF, it stops before sending any session commands.
		/// </summary>
		public void mV()
		{
			inner.mV();
            
            var auth = connProps.XH("");
            
            if (IF.Uj(auth, "OAuth") || IF.Uj(auth, "PKCE"))
            {
	            var initialOAuthA = connProps.XH("initiateoauth");
	            
	            if (IF.Uj(initialOAuthA, "OFF"))
	            {
		            return;
	            }
            }
            
            VCR sql = new VCR();
            
            
            // The commands are nested: the database is selected only when a warehouse is set, and
            // the schema only when a database is set too.
            if (!IF.Uq(connProps.XH("warehouse")))
            {
                string wh = connProps.XH("warehouse");
                sql.AT("USE WAREHOUSE ").AT(GLU.cyf.U(wh));
                GdW.j(sql.ToString(), connProps);
                // The buffer is reset with I(0) so the next USE command is not appended to the
                // previous one.
                sql.I(0);
                if (!IF.Uq(connProps.XH("database")))
                {
                    string db = connProps.XH("database");
                    sql.AT("USE DATABASE ").AT(GLU.cyf.U(db));
                    GdW.j(sql.ToString(), connProps);
                    sql.I(0);
                    if (!IF.Uq(connProps.XH("schema")))
                    {
                        string sch = connProps.XH("schema");
                        sql.AT("USE SCHEMA ").AT(GLU.cyf.U(sch));
                        GdW.j(sql.ToString(), connProps);
                    }
                }
            }
        }
        
        public void mu()
        {
			inner.mu();
        }
        
        public void mQ()
        {
        }
        
        #region ITransactionControl Members

        /// <summary>
        /// Outside "enablearrow" mode this does nothing; inside it, the command is sent only when
        /// the wanted value differs from the current one, and the cache is updated only after the
        /// command returned.
        /// </summary>
        public void YO(bool paramBoolean)
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                bool existed = this.mH();
                if (paramBoolean != existed)
                {
                    GdW.j(GdW.jO("autocommit", paramBoolean ? "True" : "False"), connProps);
                    
                    autoCommit = paramBoolean;
                }
			}
		}

        /// <summary>
        /// In "enablearrow" mode the begin command is sent first, and the inner object's begin is
        /// called in both modes.
        /// </summary>
        public void ml()
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                GdW.j("begin transaction", connProps);
            }
			inner.ml();
		}

        public void mS()
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                GdW.j("commit", connProps);
            }
			inner.mS();
		}

        /// <summary>
        /// Sends the rollback command only in "enablearrow" mode; nothing is passed to the inner
        /// object here.
        /// </summary>
        public void mB()
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                GdW.j("rollback", connProps);
            }
		}
        
        #endregion

		#region IPreparedStatement Members
        
        #region IContainer Members

        public void Ym(int paramInt)
        {
        }

		#endregion

        #region IStatement Members

        /// <summary>
        /// A GTG made by this class gets its own q() call in "enablearrow" mode before the inner
        /// object is told as well.
        /// </summary>
        public void YY(Ls paramak)
        {
            if (connProps.Ym("enablearrow", GLU.cyg))
            {
                if (paramak is GTG)
                {
                    ((GTG)paramak).q();
                }
			}
			inner.YY(paramak);
		}

        #endregion
        
		#region IPreparedStatement Members

        public void Yf(XjI paramString)
        {
            // Starts at 1 and is lowered once per pass in finally; a successful call ends with 0,
            // and a Tu that renews the session raises it first, so the net stays 1 and the call is
            // tried again.
            int errorTimes = 1;
			
			do 
			{
				try
				{
					if (batchUpdate == null)
					{
						batchUpdate = new GFV(this.connProps);
					}
					batchUpdate.Yf(paramString);
					break;
				}
				catch (Ad ex1)
				{
					// Only exceptions of type Am reach the session renewal; any other Ad is
					// rethrown at once.
					if (IF.nl(ex1, typeof(Am)))
					{
						// When Tu returns false the counter drops to 0 and the loop ends without
						// rethrowing the caught exception.
						if (Tu(ex1))
						{
							errorTimes++;
						}
					}
					else
					{
						throw ex1;
					}
				}
				finally
				{
					errorTimes--;
				}
			}
			while (errorTimes > 0);
		}
        
		/// <summary>
		/// Same retry scheme as Yf: repeated for as long as Tu succeeds after an Am-type failure.
		/// </summary>
		public void mP(XjI paramString, XsG obj)
        {
            int errorTimes = 1;
            do 
			{
				try
				{
					if (batchUpdate == null)
					{
						batchUpdate = new GFV(this.connProps);
					}
					batchUpdate.mP(paramString, obj);
					break;
				}
				catch (Ad ex)
				{
					if (IF.nl(ex, typeof(Am)))
					{
						if (Tu(ex))
						{
							errorTimes++;
						}
					}
					else
					{
						throw ex;
					}
				}
				finally
				{
					errorTimes--;
				}
			}
			while (errorTimes > 0);
		}

        #endregion
        
		#region IBatchUpdate Members

        /// <summary>
        /// Discards the pending batch so the next Yf or mP starts a new GFV.
        /// </summary>
        public void Ym()
        {
            if (batchUpdate != null)
            {
                batchUpdate.Ym();
                batchUpdate = null;
            }
        }

        /// <summary>
        /// Returns an empty array when nothing was batched; otherwise the result comes from GFV.YY,
        /// repeated as in Yf while Tu renews the session.
        /// </summary>
        public int[] YY()
        {
            int errorTimes = 1;
            
            var rv = new int[] { };
            
			do 
			{
				try
				{
					if (batchUpdate == null)
					{
						return rv;
					}
					rv = batchUpdate.YY();
					break;
				}
				catch (Ad ex1)
				{
					if (IF.nl(ex1, typeof(Am)))
					{
						if (Tu(ex1))
						{
							errorTimes++;
						}
					}
					else
					{
						throw ex1;
					}
				}
				finally
				{
					errorTimes--;
				}
			}
			while (errorTimes > 0);
			
            return rv;
        }
        
        public int Yc(int  paramInt)
        {
            if (batchUpdate == null)
            {
                return 0;
            }
            return batchUpdate.Yc(paramInt);
        }
        
        public Exception YP(int paramInt)
        {
            if (batchUpdate == null)
            {
                return null;
            }
            return batchUpdate.YP(paramInt);
        }

        public int YX()
        {
            if (batchUpdate == null)
            {
                return 0;
            }
            return batchUpdate.YX();
        }

		#endregion

        #endregion

        #region IDatabase Members
        
		public Xkd Tf(XsB paramXsB)
		{
			Xkd sinfo = statementInfo.Tf(paramXsB);

			return sinfo;
		}

        public Xkd Tc(XsB paramXsB)
        {
            Xkd gin = statementInfo.Tc(paramXsB);
            
			return gin;
        }

        public LU TT()
        {
			LU props = connProps;
            
            return props;
        }

        public void Pm(LU paramLU)
        {
            statementInfo.Pm(paramLU);
        }

		/// <summary>
		/// Moves the current session token into "_persist_previous_sessiontoken", empties
		/// "_persist_sessiontoken" and reruns mV; returns true only if mV finished, and any
		/// exception from that work is swallowed, so false is returned instead.
		/// </summary>
		public bool Tu(Exception paramThrowable)
		{
            bool flag = false;
            
            if (IF.nl(paramThrowable, typeof(Am)))
                {
                    try
                    {

                        string token = connProps.XH("_persist_sessiontoken");
                        connProps.mK("_persist_previous_sessiontoken", token);
                        connProps.mK("_persist_sessiontoken", "");
                        this.mV();

                        flag = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            return flag;
		}
        
        public void TQ(Exception ex)
        {
        }

		#endregion
        
        /// <summary>
        /// Joins the non-empty parts with "." in argument order and returns null when all are
        /// empty; for example ("S", null, "T", "C") gives "S.T.C".
        /// </summary>
        private string JoinQualifiedName(string paramString1, string paramString2, string paramString3, string paramString4)
        {
        	VCR stringBuffer = new VCR();
			if (!IF.Uq(paramString1))
			{
				stringBuffer.AT(paramString1);
			}
			if (!IF.Uq(paramString2))
			{
				if (stringBuffer.F() > 0)
				{
					stringBuffer.AT(".").AT(paramString2);
				}
				else
				{
					stringBuffer.AT(paramString2);
				}
			}
			if (!IF.Uq(paramString3))
			{
				if (stringBuffer.F() > 0)
				{
					stringBuffer.AT(".").AT(paramString3);
				}
				else
				{
					stringBuffer.AT(paramString3);
				}
			}
			if (!IF.Uq(paramString4))
			{
				if (stringBuffer.F() > 0)
				{
					stringBuffer.AT(".").AT(paramString4);
				}
				else
				{
					stringBuffer.AT(paramString4);
				}
			}
			if (stringBuffer.F() > 0)
			{
				return stringBuffer.ToString();
			}
			return null;
        	
        }

        private string GetDatabasesSql()
        {
            return "SHOW DATABASES IN ACCOUNT";
        }
        
        /// <summary>
        /// With a database the command is "SHOW SCHEMAS IN " plus the name as formatted by
        /// GLU.cyf.U; without one it stays "SHOW SCHEMAS ".
        /// </summary>
        private string GetSchemasSql(string paramString)
		{
            VCR stringBuffer = new VCR();
			
			stringBuffer.AT("SHOW SCHEMAS ");
			if (!IF.Uq(paramString))
			{
				stringBuffer.AT("IN ").AT(GLU.cyf.U(paramString));
			}
			return stringBuffer.ToString();
		}
        
        
        /// <summary>
        /// The table pattern argument is not used in building the command text; only the database,
        /// schema and types decide it.
        /// </summary>
        private string GetShowTablesSql(bool paramBoolean, string paramString1, string paramString2, string paramString3, string[] paramArrayOfString, bool[] types)
		{
			VCR stringBuffer = new VCR();
			stringBuffer.AT("SHOW ");
			bool oftView = false, oftTable = false;
			// A single type only narrows the command when table types are not requested; several
			// types, none or includeTableTypes all fall back to SHOW OBJECTS with both flags
			// cleared.
			if (paramBoolean || paramArrayOfString == null || paramArrayOfString.Length != 1)
			{
				types[0] = false;
				types[1] = false;
				stringBuffer.AT("OBJECTS ");
			}
			else
			{
				if (IF.Uj(paramArrayOfString[0], "TABLE"))
				{
					oftTable = true;
				}
				else
				{
					if (IF.Uj(paramArrayOfString[0], "VIEW"))
					{
						oftView = true;
					}
				}
				
				types[0] = oftView;
				types[1] = oftTable;

				if (oftTable)
				{
					stringBuffer.AT("TABLES ");
				}
				if (oftView)
				{
					stringBuffer.AT("VIEWS ");
				}
			}
            // Scope example: database DB and schema S give "IN SCHEMA" with both names formatted
            // by GLU.cyf.U and joined by "."; DB alone gives "IN DATABASE"; no database gives "IN
            // ACCOUNT" even when a schema is set.
            if (IF.Uq(paramString1))
                {
                    stringBuffer.AT("IN ACCOUNT");
                }
                else
                {
                    if (IF.Uq(paramString2))
                    {
                        stringBuffer.AT("IN DATABASE ").AT(GLU.cyf.U(paramString1));
                    }
                    else
                    {
                        stringBuffer.AT("IN SCHEMA ").AT(GLU.cyf.U(paramString1)).AT(".").AT(GLU.cyf.U(paramString2));
                    }
                }
            return stringBuffer.ToString();
		}
        
        /// <summary>
        /// Builds a query object over INFORMATION_SCHEMA.TABLES in the given database and renders
        /// it to SQL with GLE; each non-empty name argument becomes a TABLE_CATALOG, TABLE_SCHEMA
        /// or TABLE_NAME filter.
        /// </summary>
        private string GetTablesQuery(bool paramBoolean, string paramString1, string paramString2, string paramString3, string[] paramArrayOfString)
		{
            var query = new Xjj((pU)new GLL());
			query.JW(new Xjm(paramString1, "INFORMATION_SCHEMA", "TABLES"));
            
			XpG<XpY> outputs = new XpG<XpY>();
            
			outputs.Add(new Xoh("TABLE_CATALOG"));
			outputs.Add(new Xoh("TABLE_SCHEMA"));
			outputs.Add(new Xoh("TABLE_NAME"));
			outputs.Add(new Xoh("TABLE_TYPE"));
			outputs.Add(new Xoh("COMMENT"));
            
            query.JP(outputs);
			XEA<Xpp> filters = new XEA<Xpp>();
			if (!IF.Uq(paramString1))
			{
				filters.Add(XdG.U("TABLE_CATALOG", XNs.NG, paramString1));
			}
			if (!IF.Uq(paramString2))
			{
                filters.Add(XdG.U("TABLE_SCHEMA", XNs.NG, paramString2));
			}
			if (!IF.Uq(paramString3))
			{
                filters.Add(XdG.U("TABLE_NAME", XNs.NG, paramString3));
			}
			var types = new XEA<Xpp>();
			if (paramArrayOfString != null)
			{
				// When table types are not requested, "TABLE" or "BASE TABLE" expands to every
				// name in GLB.D and "VIEW" to every name in GLB.U, and other names are dropped.
				if (!paramBoolean)
				{
					var realtypes = new XEA<string>();
					for (int i = 0; i < paramArrayOfString.Length; i++)
					{
						if (IF.Uj(paramArrayOfString[i], "TABLE") || IF.Uj(paramArrayOfString[i], "BASE TABLE"))
						{
							for (int j = 0; j < GLB.D.Length; j++)
							{
								realtypes.Add(GLB.D[j]);
							}
						}
						else
						{
							if (IF.Uj(paramArrayOfString[i], "VIEW"))
							{
								for (int j = 0; j < GLB.U.Length; j++)
								{
									realtypes.Add(GLB.U[j]);
								}
							}
						}
					}
					paramArrayOfString = realtypes.q();
				}

				for (int i = 0; i < paramArrayOfString.Length; i++)
				{
					types.Add(XdG.U("TABLE_TYPE", XNs.NG, paramArrayOfString[i]));
				}
			}
			// Type filters are grouped with Xod.NK into one condition, and the group is added only
			// when at least one type remains.
			if (types.WQ() > 0)
			{
				filters.Add(XdG.a(types, Xod.NK));
			}

			// All filters, including that type group, are joined with Xod.NJ into the single WHERE
			// condition.
			var where = XdG.a(filters, Xod.NJ);

			query.JT(where);
            
            XLC qg = new GLE();            
			string rv = qg.jI(query);
            return rv;
		}
        
        private string EscapeIdentifier(string value)
        {
            // Doubles each double quote so a name can sit between double quotes: a"b becomes a""b;
            // null is returned as null.
            return value == null ? value : value.Replace("\"", "\"\"");
        }
        
        /// <summary>
        /// Builds "SHOW &lt;kind&gt; KEYS IN ..." with double-quoted, escaped names; with
        /// ignoreCase, non-empty names are upper-cased first.
        /// </summary>
        private string GetKeysSql(string paramString1, string paramString2, string paramString3, string paramString4, bool ignoreCase )
		{
            if (ignoreCase)
			{
                paramString1 = IF.Uq(paramString1) ? paramString1 : paramString1.ToUpper();
                paramString2 = IF.Uq(paramString2) ? paramString2 : paramString2.ToUpper();
                paramString3 = IF.Uq(paramString3) ? paramString3 : paramString3.ToUpper();
			}
            
			VCR stringBuffer = new VCR();
			stringBuffer.AT("SHOW ").AT(paramString4).AT(" KEYS ").AT("IN ");
			// Scope follows which names are present: database, schema and table give a three-part
			// TABLE; database and schema give SCHEMA; a database without a schema gives DATABASE
			// even if a table is named; with no database the schema and table form shorter names,
			// and none gives ACCOUNT.
			if (!IF.Uq(paramString1))
			{
				if (!IF.Uq(paramString2))
				{
					if (!IF.Uq(paramString3))
						stringBuffer.AT("TABLE \"").AT(EscapeIdentifier(paramString1)).AT("\".\"").AT(EscapeIdentifier(paramString2)).AT("\".\"").AT(EscapeIdentifier(paramString3)).AT("\"");
					else
						stringBuffer.AT("SCHEMA \"").AT(EscapeIdentifier(paramString1)).AT("\".\"").AT(EscapeIdentifier(paramString2)).AT("\"");
				}
				else
				{
					stringBuffer.AT("DATABASE \"").AT(EscapeIdentifier(paramString1)).AT("\"");
				}
			}
			else
			{
				if (!IF.Uq(paramString2))
				{
					if (!IF.Uq(paramString3))
						stringBuffer.AT("TABLE \"").AT(EscapeIdentifier(paramString2)).AT("\".\"").AT(EscapeIdentifier(paramString3)).AT("\"");
					else
						stringBuffer.AT("SCHEMA \"").AT(EscapeIdentifier(paramString2)).AT("\"");
				}
				else
				{
					if (!IF.Uq(paramString3))
						stringBuffer.AT("TABLE \"").AT(EscapeIdentifier(paramString3)).AT("\"");
					else
						stringBuffer.AT("ACCOUNT");
				}
			}
			return stringBuffer.ToString();
		}
        
        /// <summary>
        /// Example: ("db", "s", "t", true) gives "SHOW COLUMNS IN TABLE" with DB, S and T formatted
        /// by GLU.cyf.U and joined by "."; fewer names widen the scope to schema, database or
        /// account.
        /// </summary>
        private string GetColumnsSql(string paramString1, string paramString2, string paramString3, bool ignoreCase)
		{
			if (ignoreCase)
			{
                paramString1 = IF.Uq(paramString1) ? paramString1 : paramString1.ToUpper();
                paramString2 = IF.Uq(paramString2) ? paramString2 : paramString2.ToUpper();
                paramString3 = IF.Uq(paramString3) ? paramString3 : paramString3.ToUpper();
			}

			var stringBuffer = new VCR();
			
			stringBuffer.AT("SHOW COLUMNS ");
			if (IF.Uq(paramString1))
			{
				stringBuffer.AT("IN ACCOUNT");
			}
			else
			{
				if (IF.Uq(paramString2))
				{
					stringBuffer.AT("IN DATABASE ").AT(GLU.cyf.U(paramString1));
				}
				else
				{
					if (IF.Uq(paramString3))
					{
						stringBuffer.AT("IN SCHEMA ").AT(GLU.cyf.U(paramString1)).AT(".").AT(GLU.cyf.U(paramString2));
					}
					else
					{
						stringBuffer.AT("IN TABLE ").AT(GLU.cyf.U(paramString1)).AT(".").AT(GLU.cyf.U(paramString2)).AT(".")
						.AT(GLU.cyf.U(paramString3));
					}
				}
			}

			return stringBuffer.ToString();
		}
               
		/// <summary>
		/// The procedure name is not part of the command; mY and mm filter or read the returned
		/// rows for it.
		/// </summary>
		private string GetProceduresSql(string paramString1, string paramString2, string paramString3, bool paramBoolean)
		{
			var stringBuffer = new VCR();
			stringBuffer.AT("SHOW ");
			if (paramBoolean)
			{
				stringBuffer.AT("PROCEDURES ");
			}
			else
			{
				stringBuffer.AT("USER PROCEDURES ");
			}
			if (IF.Uq(paramString1))
			{
				stringBuffer.AT("IN ACCOUNT");
			}
			else
			{
				if (IF.Uq(paramString2))
				{
					stringBuffer.AT("IN DATABASE ").AT(GLU.cyf.U(paramString1));
				}
				else
				{
					stringBuffer.AT("IN SCHEMA ").AT(GLU.cyf.U(paramString1)).AT(".").AT(GLU.cyf.U(paramString2));
				}
			}
			return stringBuffer.ToString();
		}
        
        /// <summary>
        /// Example: ("DB", "S", "P", "NUMBER") gives "DESC PROCEDURE DB.S.P(NUMBER)" with each name
        /// formatted by GLU.cyf.U; a catalog without a schema drops the prefix entirely, and the
        /// argument text is inserted as given.
        /// </summary>
        private string GetDescribeProcedureSql(string paramString1, string paramString2, string paramString3, string paramString4)
		{
			VCR stringBuffer = new VCR();
			stringBuffer.AT("DESC PROCEDURE ");
			if (IF.Uq(paramString1))
			{
				if (!IF.Uq(paramString2))
				{
					stringBuffer.AT(GLU.cyf.U(paramString2)).AT(".");
				}
			}
			else
			{
				if (!IF.Uq(paramString2))
				{
					stringBuffer.AT(GLU.cyf.U(paramString1)).AT(".").AT(GLU.cyf.U(paramString2)).AT(".");
				}
			}
			stringBuffer.AT(GLU.cyf.U(paramString3)).AT("(").AT(paramString4).AT(")");
			return stringBuffer.ToString();
		}
        
        
        /// <summary>
        /// Null and unrecognised text both map to 7, the same as "NOT DEFERRABLE".
        /// </summary>
        private int GetDeferrability(string paramString)
		{
            if (paramString == null || IF.Uj(paramString, "NOT DEFERRABLE"))
			{
				return 7;
			}
            else if (IF.Uj(paramString, "INITIALLY DEFERRED"))
            {
                return 5;
            }
			else if (IF.Uj(paramString, "INITIALLY IMMEDIATE"))
			{
				return 6;
			}
			return 7;
		}
        
        /// <summary>
        /// Ends every part with "\0", so empty parts still keep their place and ("A", "BC") cannot
        /// collide with ("AB", "C"); for example ("DB", "S", "T", "ID") gives "DB\0S\0T\0ID\0".
        /// </summary>
        private string GetColumnKey(string paramString1, string paramString2, string paramString3, string paramString4)
		{
			VCR stringBuffer = new VCR();
			if (!IF.Uq(paramString1))
			{
				stringBuffer.AT(paramString1);
			}
			stringBuffer.AT("\0");
			if (!IF.Uq(paramString2))
			{
				stringBuffer.AT(paramString2);
			}
			stringBuffer.AT("\0");
			if (!IF.Uq(paramString3))
			{
				stringBuffer.AT(paramString3);
			}
			stringBuffer.AT("\0");
			if (!IF.Uq(paramString4))
			{
				stringBuffer.AT(paramString4);
			}
			stringBuffer.AT("\0");
			return stringBuffer.ToString();
		}
        
		private Ls GetNativeQueryStatement(XsB paramXsB)
		{
			XLm param = paramXsB.k().a();
            XdL _cdType = paramXsB.k().q();
			// Only a statement of kind code 1 with exactly one output of type XdE whose source
			// passes EO() and is named "NativeQuery" is treated as a native query; anything else
			// returns null so mK builds a normal statement.
			if (param != null && _cdType == (XdL)1)
			{
				XpG<XpY> outputs = param.dO();
				if (outputs.o() == 1)
                {
					XpY q1 = outputs.b(0);
					if (q1 is XdE)
					{
						Xjm source = param.WZ();
						if (source.EO())
						{
							if (IF.Uj(source.b(), "NativeQuery"))
							{
								if ((param is XjL))
								{
									XjL select = (XjL)param;
									// Any extra clause reported by dm, du, dA or dV rejects the
									// query with the message below instead of silently ignoring
									// it.
									if (select.dm() != null || (select.du() != null && select.du().o() != 0) || (select.dA() != null && select.dA().o() != 0) || (select.dV() != null && select.dV().o() != 0))
									{
										throw WC.D("NativeQuery", "The query cannot be executed. When NativeQuery is used, only SELECT * FROM NativeQuery() is allowed.");
									}
								}
                                // The first argument of the NativeQuery source is taken as the SQL
                                // text and wrapped in a new XsB that keeps the h(), I() and N()
                                // values of the original.
                                XdY ce = (XdY)source.t().C().b(0);
                                var sql = ce.L();
                                XjI sqlO = XjI.g(sql);
                                XsB pb = new XsB(sqlO, paramXsB.h(), paramXsB.I(), paramXsB.N());
                                
								LC sss = new LC(connProps, pb);
								// The LC statement is marked with fY(true) before being returned.
								sss.fY(true);
								return sss;
							}
						}
					}
				}
			}
			return null; 
		}
	}
}
