/*
 * Handles insert, update and upsert requests for one table. FE checks the request, turns the input
 * into rows, and picks the writer objects by request type and settings. It then passes the rows to
 * Q or f. For list-backed tables, rows are grouped by internalid or by a searchable key, merged
 * with looked-up records through CollectRows and mixResult, and sent as a second batch. Each
 * result reported through GT is appended to C, which WriteResults turns into output rows with an
 * affected-row count.
 */
using System;
using System.Data.Common;
using System.Linq;
using EvdeFen.Sdk.ODBC;


namespace EvdeFen.Sdk.ODBC.Netsuite
{
	internal class NetSuiteUpdater : qmf, Vc, Aey
	{
		/// <summary>
		/// Set at the start of FE and read by WriteResults, so WriteResults depends on FE having
		/// run first.
		/// </summary>
		private hKf output;
		public string GD()
		{
			string legacyConnectionString = "";
			return legacyConnectionString;
		}

		public void FE(hKf h)
		{

			output = h;
			J(h);
			Vc orig = null;
			Vc safins = null;
			// UseUpserts defaults to false; when it is true, an Insert request takes the same
			// writer type as Update.
			bool myBoolean = N.iA("UseUpserts", false);

			if (Y.l() == RequestType.Insert && !myBoolean)
			{
				orig = new quq();
			}
			else if (Y.l() == RequestType.Update || (Y.l() == RequestType.Insert && myBoolean))
			{
				orig = new qLh();
			}
			else
			{
				throw qyc.X("500", "Unsupported request: {0}.", new object[] { Y.O() });
			}
			string listName = "";
			if (wn.er("Address", Y.k().Y()))
			{
				throw qyc.X("500", "Address is not available for insert/update/delete operations. Use the appropriate child tables such as Customer_addressbookList to insert/update/delete addressses.", new object[] { Y.O() });
			}
			hem sbe = yX.s((cq)h.jU("connection"), null, null, Y.k().Y(), true, true);

			if (sbe.I())
			{

				throw qyc.X("Insert", "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.", new object[] { sbe.u() });
			}
			// Filled by g when rows come from a data object, then passed on to f and Q.
			hXJ<int, int> infaConnectorChildCounts = new hXJ<int, int>();
			bool isousterm = wn.ee(sbe.hL("other:iscustomtable"), false);
			bool appendExisting = false;
			// An explicit list name wins; a custom table whose search name is GetList falls back
			// to customValueList.
			if (!wn.sT(sbe.hL("other:listname")))
			{
				listName = sbe.hL("other:listname");
			}
			else if (isousterm && "GetList".Equals(sbe.hL("other:searchname")))
			{
				listName = "customValueList";
			}

			string extId = "";
			if (isousterm)
			{
				extId = wn.eu(sbe.hL("other:internalid"), "");
			}

            string nsUri = wn.eu(sbe.hL("other:namespaceuri"), "");

            qhu<AZb> allColumns = new qhu<AZb>();

			qhu<string> extIDs = new qhu<string>();

            hXJ<string, string> cachedId = new hXJ<string, string>();
            this.X(allColumns, extIDs, cachedId, h, sbe.u());

            bool preExisting = false;
            // Read from a connection value; it only stays true when the request carries a data
            // object, because the branch below resets it otherwise.
            if (!wn.sT(N.oG(qyP.ak)))
            {
                preExisting = wn.ee(N.oG(qyP.ak), false);
            }

            qeR[] rows = new qeR[1];
            AuR dataObj = null;
            string listDataObj = null;
            ARI<AmA> handle = null;
            // Without a data object, a single row is built from the request through qJR. Otherwise
            // g expands the data object into rows and sets appendExisting, which later stops
            // WriteResults from running.
            if (Y.l() == RequestType.Insert && Y.tO().p() == null || Y.l() == RequestType.Update && Y.tl().p() == null)
            {
                preExisting = false;
                qJR get = new qJR();
                get.u(Y.k().hV().O(), yX.s((cq)N, null, null, Y.k().Y(), true, true));

                get.s(Y.k().hV().O(), yX.n(h, Y.k().Y()));

                get.Y(N);
                rows[0] = get.l(Y.k(), this.c);
            }
            else
            {
                if (Y.l() == RequestType.Insert)
                {
                    dataObj = Y.tO().p().hV();
                    handle = Y.tO().p().hA();
                    listDataObj = dataObj.v();
                }
                else
                {
                    dataObj = Y.tl().p().hV();
                    handle = Y.tl().p().hA();
                    listDataObj = dataObj.v();
                }
                rows = g(dataObj, infaConnectorChildCounts, true, handle, Y.k().hA());
                appendExisting = true;
            }

			// With preExisting set, the writers are swapped: quq becomes qut, qyZ becomes qLe and
			// qLh becomes qLq, and the second writer is qLe instead of qyZ.
			if (preExisting)
			{
				safins = new qLe();
				if (orig is quq)
				{
					orig = new qut();
				}
				if (orig is qyZ)
				{
					orig = new qLe();
				}
				if (orig is qLh)
				{
					orig = new qLq();
				}
			}
			else
			{
				safins = new qyZ();
			}


			int maxChildCount = 1;

			// A custom table without a list name is written whole as a CustomRecord through f,
			// skipping the lookup and merge steps below.
			if (isousterm && listName.Equals(""))
			{
				String type = "CustomRecord";
				f(Y.k().hA(), type, nsUri, sbe.u(), extId, rows, orig, (Aey)this, wn.sT(listName), infaConnectorChildCounts, preExisting, appendExisting, rows.Length);
			}
			else
			{

				String avr = sbe.u();
				// For list tables the type name is the table name up to its first underscore, so
				// Customer_addressbookList gives Customer.
				if (!wn.sT(listName))
				{
					dhh.PP("listnames", listName);
					if (sbe.u().IndexOf('_') > -1)
					{
						avr = sbe.u().Substring(0, (sbe.u().IndexOf('_')));
					}
				}

				qLL q = null;
				if (isousterm)
				{
					q = I("customList");
				}
				else
				{
					q = I(avr);
				}

				qhu<qeR> updatedRows1 = new qhu<qeR>();
				qhu<qeR> updatedRows = new qhu<qeR>();
				hXJ<string, qeR> getBack = new hXJ<string, qeR>();
				// dirtyRows is matched to other rows by position in the loops below and in
				// CollectRows.
				qhu<qeR> dirtyRows = this.v(cachedId, rows, q, listName);

				qhu<string> allIDs = new qhu<string>();

				// Set by the first row that has no internalid but has externalid or tranid. If
				// that row has both, tranid wins because the inner loop keeps the last match, and
				// both values are added to searchAbleList.
				int searchByIndex = -1;

				if (wn.sT(listName))
				{
					updatedRows = dirtyRows;
				}
				else
				{
					qhu<string> searchAbleList = new qhu<string>();
					String[] searchable = { "externalid", "tranid" };
					if (!isousterm)
					{
						for (int i = 0; i < rows.Length; i++)
						{
							qeR row = rows[i];

							if (!wn.sT(row.jQ("internalid")))
							{
								if (!(allIDs.Contains(row.jQ("internalid"))))
								{
									allIDs.Add(row.jQ("internalid"));
								}
							}
							else if ((searchByIndex != -1 && !wn.sT(row.jQ(searchable[searchByIndex])))
									|| !wn.sT(row.jQ("externalid")) || !wn.sT(row.jQ("tranid")))
							{
								if (searchByIndex != -1)
								{
									if (!(allIDs.Contains(row.jQ(searchable[searchByIndex]))))
									{
										searchAbleList.Add(row.jQ(searchable[searchByIndex]));
									}
								}
								else
								{
									for (int j = 0; j < searchable.Length; j++)
									{
										if (!wn.sT(row.jQ(searchable[j])))
										{
											searchByIndex = j;
											searchAbleList.Add(row.jQ(searchable[j]));
										}
									}
								}
							}
							else
							{
								// A row with no key goes straight to updatedRows. It receives
								// every value, at every child index, from the dirty row whose
								// index equals its position in updatedRows.
								updatedRows.Add(row);

                                if (dirtyRows.C() >= updatedRows.C())
								{
									qeR upd = updatedRows.r();
									qeR original = dirtyRows.f(updatedRows.C() - 1);
									String[] columns = original.yy();
									for (int j = 0; j < columns.Length; j++)
									{
                                        String col = columns[j];
                                        for (int k = 0; k < original.jh(col); k++)
                                        {
                                            upd.oE(col, original.PN(col, k), k);
                                        }
									}
								}
							}
						}
					}
					else if (listName.Equals("customValueList"))
					{
						// For a custom value list, the table's own internalid is the only lookup
						// key.
						allIDs.Add(extId);
					}

					if (allIDs.C() > 0 || isousterm || searchByIndex > -1)
					{
						qhu<string> foundColumns = new qhu<string>();
						if (allIDs.C() > 0)
						{
							// With internalids, A fills getBack. Without them, O is called with a
							// null list to gather foundColumns only, and getBack stays empty.
							getBack = this.A(allColumns, q, sbe, allIDs, foundColumns, this, listName, isousterm);
						}
						else
						{
							this.O(isousterm, (AXI<string>)null, foundColumns, allColumns, q, listName);
						}

						hXJ<string, qhu<qeR>> tempDic = new hXJ<string, qhu<qeR>>();
						for (int i = 0; i < rows.Length; i++)
						{
							qeR row = rows[i];
							// Custom list rows are cut down to value, isinactive and abbreviation
							// and gathered under the single key customList.
							if (isousterm)
							{
								qhu<qeR> e1 = null;
								if (tempDic.a() > 0)
								{
									e1 = tempDic.M("customList");
								}
								else
								{
									e1 = new qhu<qeR>();
									tempDic.H("customList", e1);
								}
								qeR recordData = this.c.yB();
								recordData.PP("value", row.jQ("value"));
								recordData.PP("isinactive", row.jQ("isinactive"));
								recordData.PP("abbreviation", row.jQ("abbreviation"));
								e1.Add(recordData);
							}
							else
							{
								CollectRows(i, allIDs, "internalid", row, tempDic, dirtyRows);
								if (searchByIndex > -1)
								{
									CollectRows(i, searchAbleList, searchable[searchByIndex], row, tempDic, dirtyRows);
								}
							}
						}
						// The merge key column is the chosen searchable column, or internalid when
						// none was chosen.
						mixResult(getBack, tempDic, foundColumns, (searchByIndex > -1 ? searchable[searchByIndex] : "internalid"));
					}
				}
				// Records merged by internalid form the second batch, updatedRows1; records merged
				// by externalid or tranid join updatedRows.
				if (allIDs.C() > 0)
				{
					updatedRows1 = nU(getBack);
				}
				else if (searchByIndex > -1)
				{
					qhu<qeR> aggregated = nU(getBack);
					foreach (qeR jo in aggregated)
					{
						updatedRows.Add(jo);
					}
				}
				if (listName.Equals(""))
				{
					d(cachedId, sbe.u(), (Aey)this, extIDs, allColumns, updatedRows1, updatedRows);
				}
				else
				{
					// For list tables with exactly one merged record, maxChildCount becomes the
					// largest value count among its listName_* columns, and WriteResults reports
					// it as listid.
					if (updatedRows1 != null && updatedRows1.C() == 1)
					{
						qeR mock = updatedRows1.l(0);
						string[] columns = mock.jB(listName + "_*");
						foreach (string column in columns)
						{
							int pos = mock.jh(column);
							if (pos > maxChildCount)
							{
								maxChildCount = pos;
							}
						}

					}
				}
				// C is cleared so it holds only the results reported through GT during the two Q
				// calls.
				C.Clear();

				// updatedRows goes with the first writer and updatedRows1 with the second; the
				// table's internalid is passed only for custom tables.
				Q(allColumns, q, updatedRows, nsUri, isousterm ? wn.eu(sbe.hL("other:internalid"), "") : "", "", orig, sbe.u(), this, wn.sT(listName), listDataObj, infaConnectorChildCounts, preExisting, appendExisting, rows.Length);
				Q(allColumns, q, updatedRows1, nsUri, isousterm ? wn.eu(sbe.hL("other:internalid"), "") : "", "", safins, sbe.u(), this, wn.sT(listName), listDataObj, infaConnectorChildCounts, preExisting, appendExisting, rows.Length);
			}

			if (!appendExisting)
			{
				WriteResults(!wn.sT(listName), string.Concat(maxChildCount));
			}
		}

		/// <summary>
		/// Merges each group in dirty into the searchResult record with the same key, creating a
		/// record that holds only the key column when none exists. Columns named in searchAbleList
		/// are child columns and their values are appended after the record's existing ones. For
		/// example, a record with 2 values and a row with 3 puts them at indexes 2, 3 and 4, and
		/// the next row starts at 5. Other columns overwrite the record only when the row's value
		/// is non-null and differs.
		/// </summary>
		private void mixResult(hXJ<string, qeR> searchResult, hXJ<string, qhu<qeR>> dirty, qhu<string> searchAbleList, string searchby)
		{
			string[] columns = null;
			qhI keysToSearch = dirty.f();
			while (keysToSearch.TG())
			{
				string key = (string)keysToSearch.TF();
				qhu<qeR> rows = dirty.M(key);
				qeR record = searchResult.M(key);
				if (record == null)
				{
					record = this.c.yB();
					if (rows.l(0).yT())
					{
						record.jD(true);
						record.jw(rows.l(0).yE());
					}
					record.PP(searchby, key);
					searchResult.H(key, record);
					//if not found, save it anyway.
				}

				//since there is no childCount info from dirty rows, we need to find
				//the max number.

				int maxChildCount = 0;
				for (int i = 0; i < searchAbleList.C(); i++)
				{
					if (record.jh(searchAbleList.f(i)) > maxChildCount)
					{
						maxChildCount = record.jh(searchAbleList.f(i));
					}
				}

				for (int i = 0; i < rows.C(); i++)
				{
					qeR retRow = rows.f(i);
					int rowWidth = 1;
					// The first row's column list is reused for later rows unless a row's yT() is
					// true.
					if (columns == null)
					{
						columns = retRow.yy();
					}
					else if (retRow.yT())
					{
						columns = retRow.yy();
					}
					for (int j = 0; j < columns.Length; j++)
					{
						if (searchAbleList.Contains(columns[j].ToLower()))
						{
							if (retRow.jh(columns[j]) > rowWidth)
							{
								rowWidth = retRow.jh(columns[j]);
							}
							for (int k = 0; k < retRow.jh(columns[j]); k++)
							{
								record.oE(columns[j], retRow.PN(columns[j], k), (maxChildCount + k));
							}
						}
						else
						{
							if (retRow.jQ(columns[j]) != null)
							{
								if (!retRow.jQ(columns[j]).Equals(record.jQ(columns[j])))
								{
									record.PP(columns[j], retRow.jQ(columns[j]));
								}
							}
						}
					}
					maxChildCount += rowWidth;
				}
			}
		}

		/// <summary>
		/// Adds thisRow to the tempDic group for its identifier value. Empty values are skipped,
		/// and for internalid so are values missing from searchAbleList. If the dirty row at the
		/// same index i has the same first identifier value, its values are first copied into
		/// thisRow.
		/// </summary>
		private void CollectRows(int i, qhu<string> searchAbleList, string identifier, qeR thisRow, hXJ<string, qhu<qeR>> tempDic, qhu<qeR> dirtyRows)
		{
			//if not exist or ID empty then skip.
			if ((searchAbleList.Contains(thisRow.jQ(identifier)) || !identifier.Equals("internalid"))
					&& !wn.sT(thisRow.jQ(identifier)))
			{
				qhu<qeR> temp = new qhu<qeR>();
				if (tempDic.ContainsKey(thisRow.jQ(identifier)))
				{
					temp = tempDic.M(thisRow.jQ(identifier));
				}
				if (dirtyRows.C() > i)
				{
					qeR check = dirtyRows.f(i);
					if (check.PN(identifier, 0).Equals(thisRow.jQ(identifier)))
					{
						String[] columns = check.yy();
						for (int j = 0; j < columns.Length; j++)
						{
							for (int k = 0; k < check.jh(columns[j]); k++)
							{
								thisRow.oE(columns[j], check.PN(columns[j], k), k);
							}
						}
					}
				}

				temp.Add(thisRow);
				tempDic.H(thisRow.jQ(identifier), temp);
			}
		}

		private void WriteResults(bool hasList, string listId)
		{
			output.NB("@affectedrows", string.Concat(C.C()));
			output.yK();
			for (int j = 0; j < C.C(); j++)
			{
				qeR result = C.f(j);
				output.yQ().jD(true);
				if (j == 0)
				{
					output.yQ().jw(result.yE());
				}
				output.yQ().jj(result.yV());
				if (!wn.sT(result.jQ("baseref_internalid")))
				{
					output.NB("internalid", result.jQ("baseref_internalid"));
				}
				if (hasList)
				{
					output.NB("listid", listId);
				}
				output.yK();
			}
		}

		/// <summary>
		/// Each result row passed back through the Aey callback is appended to C.
		/// </summary>
		public void GT(qeR h)
		{
			C.Add(h);
		}
	}
}
