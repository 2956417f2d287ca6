/*
 * Turns an insert, update or delete into row write requests sent through R.bX with WiS. Ek loads
 * the table's column metadata and chooses the operation. It then copies either the rows returned
 * by a select or the command's literal values. AddRowColumns turns each column into JSON
 * path/value pairs, CheckRow probes for the row, and StoreLastResultInfo records the written keys
 * in "LastResultInfo". Ol reports success once, and dct.r is called at the end when undeclared
 * columns were written.
 */
namespace rho230R
{
	using System;
	using evdefen.util;
	using rho230R;

	internal class WMi : WAy, jH, LCj
	{
		/// <summary>
		/// Holds the row key values written by the current command, one per source row; it is
		/// created only in the select-driven branches.
		/// </summary>
		protected internal WtU<string> p;
		public string Om()
		{
			string hidden;

			hidden = "";
			return hidden;
		}


		public void Ek(tEV a)
		{
			LGB tableReader;
			Er cfTable;
			string tableName;

			M(a);

			tableReader = O.K().Wk();

			cfTable = null;
			tableName = null;
			// Missing metadata is tolerated only when O.K().Wd() is true; cfTable then stays null
			// and every column counts as undeclared.
			try
			{
				var t = dct.tE(tableReader.N(), tableReader.K(), tableReader.r());
				cfTable = new Er(t);
				tableName = cfTable.w(0);
			}
			catch (System.Exception e)
			{
				if (!O.K().Wd())
				{
					throw new rE(WDK.y(e));
				}
			}

			if (KO.jj(tableName))
			{
				tableName = tableReader.r();
			}

			N.UY("tablename", tableName);

			bool columnsNonDeclared = false;

			if (O.u() == LUK.uL)
			{
				N.UO("operation", "INSERT");
				// The rowkey setting only carries a fixed value here; the actual keys go into the
				// JSON body as Row[n]/key entries.
				N.UO("rowkey", "fake-row-key");
				LGK selectCommand;
				if (O.KN() != null)
				{
					selectCommand = O.KN().u();
				}
				else
				{
					selectCommand = O.KK().u();
				}
				if (selectCommand != null)
				{
					try
					{
						p = new WtU<string>();

						var wlaCfSchemas = dct.GW().N(selectCommand.H());
						// Each row returned by the select becomes JSON row ind, and each selected
						// column's value is taken from that row as a string literal.
						for (int ind = 0; ind < wlaCfSchemas.Length; ind++)
						{
							LOj<LBt> columns = new LOj<LBt>();
							using (var columnNames = selectCommand.x().P())
							{
								while (columnNames.MoveNext())
								{
									var col = columnNames.Current;
									var lt = new LHL(col, new LUS(col, new LUD(LUV.XG, wlaCfSchemas[ind].lR(col))));
									columns.Add(lt);
									if (WWx.o(col, WiL.U))
									{
										// Keeps one key per source row: the first key column
										// appends at position ind, and a later one in the same row
										// overwrites it.
										if (p.o() == ind)
											p.Add(wlaCfSchemas[ind].lR(col));
										else
											p[ind] = wlaCfSchemas[ind].lR(col);
									}
								}
							}

							// columnsNonDeclared becomes true once any row has a column missing
							// from the metadata.
							bool b = AddRowColumns(N, columns, cfTable, true, ind);
							if (!columnsNonDeclared)
							{
								columnsNonDeclared = b;
							}
						}
					}
					catch (System.Exception e)
					{
						throw new pA("", e.Message);
					}
				}
				else
				{
					bool b = AddColumns(N, O.KN() != null ? O.KN().Wq() : O.KK().Wq(), cfTable, true);
					if (!columnsNonDeclared)
					{
						columnsNonDeclared = b;
					}
				}
				R.bX(new WiS(), N, this);
				if (p != null && p.o() > 0)
				{
					StoreLastResultInfo(p);
				}
			}
			else if (O.u() == LUK.uP || O.u() == LUK.uJ)
			{
				LGK selectCommand = O.u() == LUK.uJ ? O.KK().u() : O.Kr().K();
				N.UO("operation", "UPDATE");
				N.UO("rowkey", "fake-row-key");
				if (selectCommand != null)
				{
					try
					{
						p = new WtU<string>();

						var wlaCfSchemas = dct.GW().N(selectCommand.H());
						for (int ind = 0; ind < wlaCfSchemas.Length; ind++)
						{
							LOj<LBt> columns = new LOj<LBt>();
							using (var columnNames = selectCommand.x().P())
							{
								while (columnNames.MoveNext())
								{
									var col = columnNames.Current;
									var lt = new LHL(col, new LUS(col, new LUD(LUV.XG, wlaCfSchemas[ind].lR(col))));
									columns.Add(lt);
									if (WWx.o(col, WiL.U))
									{
										if (p.o() == ind)
											p.Add(wlaCfSchemas[ind].lR(col));
										else
											p[ind] = wlaCfSchemas[ind].lR(col);
									}
								}
							}

							bool b = AddRowColumns(N, columns, cfTable, true, ind);
							if (!columnsNonDeclared)
							{
								columnsNonDeclared = b;
							}
						}
					}
					catch (System.Exception e)
					{
						throw new pA("", e.Message);
					}
				}
				else
				{
					var columns = O.u() == LUK.uJ ? O.KK().Wq() : O.Kr().Wq();
					string[] pks;
					if (O.u() == LUK.uJ)
						pks = dcu.Q(O.KK(), U);
					else
						pks = dcu.Q(O.Kr(), U);

					// Without a select, the keys come from the command through dcu.Q. Each one is
					// appended as a WiL.U column, so AddColumns treats it like any other column.
					if (pks == null || pks.Length == 0)
						throw new pA("ApacheHBaseADOModify", "A "+WiL.U+" must be specified to update a record.");
					foreach (var k in pks)
						columns.Add(new LHL(WiL.U, new LUS(WiL.U, new LUD(LUV.XG, k))));
					bool b = AddColumns(N, columns, cfTable, true);
					if (!columnsNonDeclared)
					{
						columnsNonDeclared = b;
					}
				}
				R.bX(new WiS(), N, this);
				if (p != null && p.o() > 0)
				{
					StoreLastResultInfo(p);
				}
			}
			else if (O.u() == LUK.uE)
			{
				// For deletes, the metadata call at the end depends only on the
				// ResetTableMetadataOnDelete setting.
				columnsNonDeclared = KO.Rd(N.lR("ResetTableMetadataOnDelete"), false);

				N.UO("operation", "DELETE");
				LGK selectCommand = O.Z().V();
				if (selectCommand != null)
				{
					try
					{
						p = new WtU<string>();

						var wlaCfSchemas = dct.GW().N(selectCommand.H());
						// Unlike insert and update, a select-driven delete sends one request per
						// row, and each row must have exactly one key column.
						for (int ind = 0; ind < wlaCfSchemas.Length; ind++)
						{
							String key = "";
							using (var columnNames = selectCommand.x().P())
							{
								while (columnNames.MoveNext())
								{
									var col = columnNames.Current;
									if (WWx.o(col, WiL.U))
									{
										if (!KO.jj(key))
											throw new pA("ApacheHBaseADOModify", "Only one row can be deleted at a time.");
										key = wlaCfSchemas[ind].lR(col);
										p.Add(key);
									}
								}
							}

							if (KO.jj(key))
								throw new pA("ApacheHBaseADOModify", "A "+WiL.U+" must be specified to delete a record.");

							N.UO("rowkey", key);
							R.bX(new WiS(), N, this);
						}
						if (p != null && p.o() > 0)
						{
							StoreLastResultInfo(p);
						}
					}
					catch (System.Exception e)
					{
						throw new pA("", e.Message);
					}
				}
				else
				{
					var pks = dcu.Q(O.Z(), U);
					if (pks == null || pks.Length == 0)
						throw new pA("ApacheHBaseADOModify", "A "+WiL.U+" must be specified to delete a record.");

					if (pks.Length > 1)
						throw new pA("ApacheHBaseADOModify", "Only one row can be deleted at a time.");

					// The probe runs before the delete, so a 404 surfaces as an LSM "does not
					// exist" error.
					CheckRow(N, pks[0]);
					N.UO("rowkey", pks[0]);

					R.bX(new WiS(), N, this);
				} 
			}

			// Failures of this metadata call are ignored, so they do not turn a completed write
			// into an error.
			if (columnsNonDeclared)
			{
				try
				{
					dct.r(tableReader.N(), tableReader.K(), tableReader.r());
				}
				catch (System.Exception r)
				{
				}
			}
		}


		public void Ol(WCB throughput)
		{
			// Only the first successful response writes @affectedrows and Success; every other
			// call just forwards with R.qU().
			if (KO.Rd(throughput.lR("Success"), false) && !resultWritten)
			{
				R.YX("@affectedrows", "1");
				R.qU();

				// Guard so that the result is only written once.
				resultWritten = true;

				R.YX("Success", throughput.lR("Success"));
				R.qU();
			}
			else
			{
				R.qU();
			}
		}

		private bool resultWritten = false;

		private bool AddColumns(WCB nodeInQuestion, LOj<LBt> projections, Er cfSchema, bool includeRowIdCol)
		{
			return AddRowColumns(nodeInQuestion, projections, cfSchema, includeRowIdCol, 0);
		}

		/// <summary>
		/// Returns true when any column is not found in cfSchema. The row index defaults to
		/// rowNumber.
		/// </summary>
		private bool AddRowColumns(WCB nodeInQuestion, LOj<LBt> projections, Er cfSchema, bool includeRowIdCol, int rowNumber)
		{
			bool hasRowKey = false;
			bool columnsNonDeclared = false;

			var columnNumbering = new tAG<int, int>();
			for (int i = 0; i < projections.x(); i++)
			{
				var exp = projections.L(i);

				string columnName = exp.N();

				int thisRowNumber = rowNumber;
				// A "#n" suffix overrides the row index with n minus 1. For example, "cf:a#2"
				// gives row index 1 and column name "cf:a".
				int hashChar = columnName.IndexOf("#");
				if (hashChar >= 0)
				{
					thisRowNumber = KO.RK(WWx.x(columnName, hashChar + 1), 0);
					thisRowNumber--;
					columnName = WWx.x(columnName, 0, hashChar);
				}

				bool columnExists = true;
				if (cfSchema != null && cfSchema.L(columnName))
				{
					// For declared columns, the name sent comes from the "other:sourcefield"
					// property via KO.RA, with the column name as the fallback argument.
					columnName = KO.RA(cfSchema.pR(columnName, "other:sourcefield"), columnName);
				}
				else
					columnExists = false;


				string columnValue = null;
				try
				{
					int jdbcDataType, fixedBinaryLength;
					if (columnExists)
					{
						jdbcDataType = cfSchema.e(columnName);
						fixedBinaryLength = cfSchema.f(columnName);
					}
					else
					{
						// For an undeclared column, rO classifies the value's invariant-culture
						// text. The result picks one of four type codes, and anything other than
						// datetime, double or string gets the last one. Its fixed binary length is
						// 0.
						columnValue = exp.V().H(null, System.Globalization.CultureInfo.InvariantCulture);

						var lIqaEmpty = new rB();
						lIqaEmpty.H();

						{
							lIqaEmpty.Y = true;
							lIqaEmpty.t = true;
							lIqaEmpty.G = true;
							lIqaEmpty.l = true;
							lIqaEmpty.a = true;
							lIqaEmpty.asc = true;

							var lqa = new rO(lIqaEmpty);

							lqa.e(columnName, columnValue);

							string dt = lqa.N(columnName);

							if (dt.Equals("datetime"))
							{
								jdbcDataType = 6;
							}
							else if (dt.Equals("double"))
							{
								jdbcDataType = 8;
							}
							else if (dt.Equals("string"))
							{
								jdbcDataType = 12;
							}
							else
							{
								jdbcDataType = 16;
							}
						}
						fixedBinaryLength = 0;
						columnsNonDeclared = true;
					}


					// Both paths end in WAy.g, which takes the type code and fixed binary length
					// and produces the string placed in the request.
					columnValue = WAy.g(jdbcDataType, exp.V(), fixedBinaryLength, dct);
				}
				catch (System.Exception e)
				{
					throw new pA("", WDK.y(e));
				}

				// Row key columns fill Row[n]/key and are first checked with CheckRow when
				// includeRowIdCol is set; every other column becomes the next Cell of its row.
				if (WWx.o(columnName, WiL.U))
				{
					if (includeRowIdCol)
					{
						CheckRow(nodeInQuestion, columnValue);
					}

					nodeInQuestion.UY("JSONRequestPath", "/json/Row[" + thisRowNumber + "]/key");
					nodeInQuestion.UY("JSONRequestValue", KO.jo(columnValue));

					hasRowKey = true;
				}
				else
				{
					// Cells are counted per row from 0, so columns a and b in row 0 become Cell[0]
					// and Cell[1].
					if (columnNumbering.ContainsKey(thisRowNumber))
						columnNumbering.e(thisRowNumber, columnNumbering.o(thisRowNumber) + 1);
					else
						columnNumbering.e(thisRowNumber, 0);

					nodeInQuestion.UY("JSONRequestPath", "/json/Row[" + thisRowNumber + "]/Cell[" + columnNumbering.o(thisRowNumber) + "]/column");
					nodeInQuestion.UY("JSONRequestValue", KO.jo(columnName));

					nodeInQuestion.UY("JSONRequestPath", "/json/Row[" + thisRowNumber + "]/Cell[" + columnNumbering.o(thisRowNumber) + "]/$");
					nodeInQuestion.UY("JSONRequestValue", KO.jo(columnValue));
				}
			}

			if (!hasRowKey)
				throw new pA("ApacheHBaseModify", "A RowKey must be specified when inserting or modifying a row.");

			// The sequencing error is raised only when three things hold: some index below
			// columnNumbering.e() has no cells, rowNumber is above 0, and row rowNumber has no
			// cells either. Row key columns are not counted in columnNumbering.
			for (int i = 0; i < columnNumbering.e(); i++)
			{
				if (!columnNumbering.ContainsKey(i) && rowNumber > 0 && !columnNumbering.ContainsKey(rowNumber))
					throw new pA("ApacheHBaseModify", "The columns using the # syntax are incorrectly sequenced. They must start with 1 and increment sequentially.");
			}
			return columnsNonDeclared;
		}

		private void CheckRow(WCB nodeInQuestion, string rowKeyValue)
		{
			// The probe copies the current node's settings into a fresh request, sets row_key,
			// turns pushschema off, and runs WiD.
			WCB request = this.R.qY();
			KO.LK(nodeInQuestion, request, true);

			request.UO("row_key", rowKeyValue);
			request.UO("pushschema", "FALSE");

			WCB[] responses = null;
			try
			{
				responses = R.Yh(new WiD(), request);
			}
			catch (System.Exception e)
			{
				// For update and delete, a 404 means the row is missing. Any other failure is
				// ignored and leaves responses null, which never blocks an insert.
				if ((O.u() == LUK.uP || O.u() == LUK.uE) && e.Message.Contains("404"))
				{
					throw new LSM("The row [" + rowKeyValue + "] does not exist.");
				}
			}
			// An insert is refused when the probe returns exactly one response.
			if (O.u() == LUK.uL && responses != null && responses.Length == 1)
			{
				throw new pA("ApacheHBaseModify", "The row [" + rowKeyValue + "] already exists.");
			}
		}

		private void StoreLastResultInfo(WtU<string> modifiedRows)
		{
			try
			{
				// LastResultInfo is declared with a single WiL.U column. Each stored row carries
				// the key, "true" and "1" under a column map built on the first row.
				var cols = new Lzy[]{
					new Lzy(WiL.U, 0x10, 0xff)
				};
				dct.GW().J("LastResultInfo");
				dct.GW().g(cols);

				WWL saColToInd = null;
				for (int i = 0; i < modifiedRows.o(); i++)
				{
					WCB ret = R.qY();
					var rk = modifiedRows.o(i);

					ret.ln(true);
					var row = new WtG();
					if (saColToInd == null)
					{
						int j = 0;
						saColToInd = new WWL();
						saColToInd.J(WiL.U, j++);
						saColToInd.J("Success", j++);
						saColToInd.J("AffectedRows", j++);
					}

					row.Add(rk);
					row.Add("true");
					row.Add("1");

					ret.lz(saColToInd);
					ret.kF(row);

					dct.GW().P("LastResultInfo", ret);
				}
			}
			catch (System.Exception e)
			{
				throw new pA("", e.Message);
			}
		}
	}
}
