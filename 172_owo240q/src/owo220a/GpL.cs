/*
 * Runs a delete request and reports its outcome to the caller's callback. cS stores the callback
 * and calls Execute, which chooses one of three paths: send the query's own text, build a single
 * delete statement, or use a temporary table when the delete carries a SELECT. The temporary-table
 * path has a fixed order: check the key, create the table, insert the selected rows, delete by
 * joining on the key columns, then drop the table and report the count. Rows returned by the
 * single-statement paths come back through PA, which records column positions from schema rows and
 * forwards data rows with those positions.
 */
using System;

using System.Net.Sockets;

using System.Windows.Forms;




namespace owo220a {
	/// <summary>
	/// This class create and populate a temporary table based on the resultset that is returned
	/// from the two table join statement. The data for the temporary table will be used to construct
	/// delete statements.
	/// </summary>
	internal class GpL : GpY, mI, CB {
		// Table information of the query, keyed by lower-case table name.
		private VBG<string, ms> tables;

		/// <summary>
		/// Always returns null.
		/// </summary>
		public string PB() {
			string result = null;
			return result;
		}

		// Runs the delete operation.
		public void cS(VTd callback) {
			this.D(callback);
			try {
				this.Execute();
			} catch (Ad adError) {
				throw adError;
			} catch (Exception ex) {
				// Ad errors are rethrown as they are, and any other exception is wrapped in an Ad
				// with code CoreException, so callers see a single exception type.
				throw new Ad("CoreException", IF.nW(ex), ex);
			}
		}

		// Processes the result for delete.
		public void PA(VWX row) {
            string columnName;
			VCG values;
			// The first branch runs only when Ed() is non-null and IF.Uq is false for "@isschema";
			// every other row is treated as data.
			bool flag = (row.Ed() == null) || IF.Uq(row.HH("@isschema"));
			if (!flag) {
				// Schema rows carry the column names.
                columnName = row.HH("ColumnName");
                flag = !(this.columnIndexes == null);
                if (!flag) {
                    this.columnIndexes = new VCN();
                }

                // Names are lower-cased and a name already present is skipped, so a repeated
                // column keeps its first position. Each new name gets the value columnIndexes.C()
                // returns at that moment.
                flag = this.columnIndexes.ContainsKey(columnName.ToLower());
                if (!flag) {
                    this.columnIndexes.t(columnName.ToLower(), this.columnIndexes.C());
                }
			} else {
				values = (VCG)row.ER();

				// The positions gathered from earlier schema rows are passed along, so schema rows
				// must arrive before the data rows that use them.
				this.t("number of rows deleted", values, this.columnIndexes);
			}
		}

		// Chooses how the delete is executed.
		private void Execute() {
			XpR query;

			// When Y is set, the query text is sent unchanged, and the table lookup and merge
			// check are both skipped.
			bool flag = !this.Y;
			if (!flag) {
				this.ExecuteDirect();
			} else {
				try {
					// tables is filled here, before either statement-building path reads it.
					this.tables = cyq.XK(this.k.a());
				} catch (System.Exception ex) {
					throw new Ad("CoreException", IF.nW(ex), ex);
				}

				query = this.k.M();
				flag = (query.N() != null);
				if (flag) {
					// check the driver properties
					flag = !IF.Us(cyq.XH("mergedelete"), false);
					if (!flag) {
						this.ExecuteMergeDelete();
					} else {
						string code = "CoreException";
						string message = "The operation '{0}' is not supported as a batch operation.";
						string[] args =  { "DELETE" };
						throw new Ad(code, IF.sf(message, args));
					}
				} else {
					this.ExecuteDeleteStatement();
				}
			}
		}

        // Deletes through a temporary table that holds the rows of the join.
        private void ExecuteMergeDelete()
        {
            int count = 0;
            Xjm tempTable = null;
            System.Exception error = null;
            bool hasTempTableCreated = false;

            XLm query = this.k.a();
            VWX request = XBF.F();
            // The same request object is used to create, fill, delete through and drop the
            // temporary table.
            IF.Uq(this.V, request, false);

            try {
                // The key check fails by throwing inside the try. The catch below turns it into an
                // error message for M, not an exception for the caller.
                if (!this.C(query, this.tables)) {
                    throw new Ad("CoreException", "The primary was required for Merge statement.");
                }
                tempTable = this.a(query.WZ());
                // A null temporary table is recorded as an error rather than thrown, so control
                // still reaches the report below with a count of 0.
                if (tempTable == null) {
                    string code = "CoreException";
                    string message = "The temporarily table for table '{0}' already exists.";
                    string[] args = { query.j() };
                    error = new Ad(code, IF.sf(message, args));
                } else if (this.L(request, this.BuildCreateTempTable(tempTable, query))) {
                    hasTempTableCreated = true;
                    if (this.InsertIntoTempTable(tempTable, (XpR)query)) {
                        count = this.DeleteUsingTempTable(request, tempTable, query);
                    }
                }
            } catch (System.Exception ex) {
                error = ex;
            } finally {
                // The temporary table is dropped only if it was actually created, and this happens
                // whether the later steps succeed or fail.
                if (tempTable != null && hasTempTableCreated) {
                    this.z(request, tempTable);
                }
            }

            try {
                if (error != null) {
                    // The outcome is always reported through M, with the count and either the
                    // error text or null.
                    this.M(count, IF.nW(error));
                } else {
                    this.M(count, null);
                }
            } catch (System.Exception ex) {
                throw new Ad("CoreException", IF.nW(ex), ex);
            }
        }

        // Builds the delete statement and executes it.
        private void ExecuteDeleteStatement()
        {
            try {
                XLC builder = new GLE();
                // Only this path sets GLU.cyf on the builder before turning the query into SQL.
                builder.jv(GLU.cyf);
                this.V.nT("sqltext", IF.Ug(builder.jI(this.k.a()), false));

                XpG<XdY> p = this.k.a().I();

                // Parameters are bound only when the query has at least one.
                if (p != null && p.o() > 0){
                    this.o(this.V, p, this.tables);
                }
            } catch (Ad adError) {
                throw adError;
            } catch (Exception ex) {
                throw new Ad("CoreException", IF.nW(ex), ex);
            }
            // The call runs outside the try, so its exceptions reach the caller without being
            // wrapped. Passing this as the CB routes result rows to PA.
            J.fY((mI)new GjL(), this.V, (CB)this);
        }

		/**
		 * Executes the SQL operation.
		 * @throws Exception
		 */
		private void ExecuteDirect() {
			try {
                // The SQL is taken from k.o() as it stands, and no statement is built.
                this.V.nT("sqltext", IF.Ug(this.k.o(), false));
                XLm queryInfo = this.k.a();
                if (queryInfo != null) {
                    XpG<XdY> bindParams = queryInfo.I();
                    this.t(this.V, bindParams);
                }

				J.fY( (mI)new GjL(), this.V, (CB)this);
			} catch (System.Exception ex) {
				throw new Ad("CoreException", IF.nW(ex), ex);
			}
		}

        private XLm BuildCreateTempTable(Xjm tempTable, XLm query)
        {
            ms tableInfo = null;

            //Get the table from the internal table list
            String tableName = query.j();
            
            // The table is looked up by its lower-case name, matching how tables is keyed.
            if (this.tables.ContainsKey(tableName.ToLower())) {
                tableInfo = this.tables.C(tableName.ToLower());
            }

            //Now retrieve the columns for this table.
            XpW statement = new XpW((pU)new GLL());
            statement.JW(tempTable);

            XjL select = ((XpR)query).N();

            XpG<XpY> selectColumns = select.dO();
            XpG<XpB> definitions = new XpG<XpB>();
            for (int index = 0; index < selectColumns.o(); index++)
            {
                XpY selectColumn = selectColumns.b(index);

                // Each SELECT column is matched to a table column. Unmatched columns are skipped,
                // so the temporary table holds only the matched ones.
                XWA column = tableInfo.w(selectColumn.k(), selectColumn.h());

                if (column == null)
                {
                    continue;
                }

                XpB definition = new XpB();

                definition.brb = column.k();
                definition.bra = "" + column.h();
                definition.L = selectColumn.k();
                // The two numeric column properties are stored as strings by concatenating them
                // with an empty string.
                definition.a = "" + column.w();
                definition.q = XhF.L(column.o());
                definition.brc = IF.Uf(column.z());

                definitions.Add(definition);
            }

            statement.N(definitions);

            return statement;
        }

        private bool InsertIntoTempTable(Xjm tempTable, XpR query)
        {
            XoI statement = new XoI((pU)new GLL());
            statement.JW(tempTable);
            XjL select = query.N();

            //
            // Derive the bind parameters based on the SELECT clause
            //
            XpG<XpY> columns = new XpG<XpY>();
            XpG<XpY> selectColumns = select.dO(); 
            for (int index = 0; index < selectColumns.o(); index++)
            {
                XpY selectColumn = selectColumns.b(index);
                // The insert's column list reuses the SELECT column names, so the SELECT itself
                // supplies the rows of an INSERT ... SELECT.
                XpY column = new Xoh(selectColumn.k());
                columns.Add(column);
            }
            statement.JP(columns);
            statement.s(select);

           int affectedRows = 0;
           bool success = false;

           try {
            VWX request = J.EX();
            IF.Uq(this.V, request, false);

            XjI queryInfo = new XjI((XLm)statement);
            // The insert statement is placed under "query" before the call that executes it.
            J.TH("query", queryInfo);
            J.TR((mI )new Gpo(), request);

            FZ result = cyq.fK();
            VWX[] infos = result.k("LastResultInfo");
            // The loop stops at the first entry either way. A successful entry sets success and
            // reads AffectedRows with a default of 0, and an unsuccessful one throws with its
            // ErrorMessage. With no entries, success stays false and the delete is skipped.
            for (int index = 0; index < infos.Length; index++)
            {
                if (IF.Us(infos[index].HH("Success"), false))
                {
                    success = true;
                    affectedRows = IF.z(infos[index].HH("AffectedRows"), 0);
                    break;
                } else {
                    string errorMessage = infos[index].HH("ErrorMessage");

                    string code = "CoreException";
                    string message = "Insert into temporarily table '{0}' failed. Error: {1}.";
                    string[] args = { tempTable.b(), errorMessage };
                    throw new Ad(code, IF.sf(message, args));
                }            
            }
           } catch (System.Exception e) {
               // This catch also catches the Ad thrown just above, so that error reaches the
               // caller wrapped in a second Ad.
               throw new Ad("CoreException", IF.nW(e), e);
           }


           bool ret = success;

           return ret;
        }

        private int DeleteUsingTempTable(VWX request, Xjm tempTable, XLm query)
        {

            //
            // Generate the correct SQL statement.
            //
            int rowsDeleted = 0;

            try {
                Xos statement = this.BuildJoinDelete(tempTable, (XpR)query);
                XLC builder = new GLE();
                string sql = builder.jI(statement);
                request.nT("sqltext", IF.Ug(sql, false));

                
                GpW collector = new GpW();
                // Results go to a separate GpW collector rather than to this, so these rows never
                // pass through PA or change columnIndexes.
                J.fY( (mI )new GjL(), request, (CB)collector);
                XEA<VWX> rows = collector.p();
                
                for (int index = 0; index < rows.WQ(); index++) {
                    VWX row = rows.nu(index);
                    // Schema rows are skipped. If several data rows arrive, the last one's "number
                    // of rows deleted" wins, with 0 when it does not parse.
                    if (IF.Us(row.HH("@isschema"), false)) {
                        continue;
                    }
                    else {
                        rowsDeleted = IF.z(row.HH("number of rows deleted"), 0);
                    }
                }
            } catch (System.Exception e) {
               throw new Ad("CoreException", IF.nW(e), e);
            }

            int ret = rowsDeleted;

            return ret;
        }


        private Xos BuildJoinDelete(Xjm tempTable, XpR query)
        {
            Xos ret = null;
            String tableName = query.WZ().b().ToLower();

            // Returns null when the target table has no cached information, or when none of the
            // selected columns is a key column.
            if (! this.tables.ContainsKey(tableName)) {
                return ret;
            }

            XpG<XpY> selectColumns = query.N().dO();
            
            //
            // Get the columns in the table.
            //
            ms tableInfo = this.tables.C(tableName);
            
            //
            // Find all the columns that are a member of the natural keys.
            //
            XpG<XpY> keyColumns = new XpG<XpY>();
            for (int index = 0; index < selectColumns.o(); index++) { 
                if (tableInfo.Um(selectColumns.b(index).k())) {
                    keyColumns.Add(selectColumns.b(index));
                }
            }         
			
            if (keyColumns.o() == 0) {
                return ret;
            }

            Xjm table = query.WZ();

            // Aliases "Target" and "Source" tell apart the real table and the temporary table,
            // which share column names.
            Xjm target = new Xjm(table.p(), table.I(), table.b(), "Target");
            Xjm source = new Xjm(tempTable.p(), tempTable.I(), tempTable.b(), "Source");
            
            //
            // Build a join based equalities on all the natural key columns.
            //
            int keyIndex = 1;

            Xoh firstKey = (Xoh)keyColumns.b(0);
  
            XpI targetColumn = new Xoh(target, firstKey.k());
            XpI sourceColumn = new Xoh(source, firstKey.k());
            Xpp condition = new Xpd(targetColumn, XNs.EQUAL, sourceColumn);


            // Each further key column is ANDed onto the chain. For keys id and region the result
            // is (Target.id = Source.id) AND (Target.region = Source.region). A single key
            // produces only the first equality.
            for (; keyIndex < keyColumns.o() ; keyIndex++) {
                //
                // Create the join conditions.
                //
                Xoh key = (Xoh)keyColumns.b(keyIndex);

                XpI targetKey = new Xoh(target, key.k());
                XpI sourceKey = new Xoh(source, key.k());
                condition = new Xpo(condition, Xod.AND, new Xpd(targetKey, XNs.EQUAL, sourceKey));
            }

            //
            // Create a new from clause. The source is always first and the target second.
            //
            XpG<XoT> joins = new XpG<XoT>();
            // The FROM clause holds one join entry, with the temporary table as the source and the
            // real table as the delete target.
            joins.Add(new XoQ());

            Xos statement = new Xos((pU)new GLL());
            statement.U(source);
            statement.g(condition);
            statement.e(joins);
            statement.JW(target);
            
            ret = statement;

            return ret;
        }

        // Column positions of the result set, keyed by lower-case column name.
        private VCN columnIndexes = null;
    }
}
