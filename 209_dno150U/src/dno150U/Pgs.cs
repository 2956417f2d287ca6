/*
 * Runs one query against a single table. It looks up the table's metadata and turns the query's
 * rows into request payloads. For a select action it runs one command and publishes what comes
 * back; for other actions it sends the requests in batches. ps drives the whole flow, and results
 * from the metadata lookup and from the select command collect in the shared list i through pz, so
 * i is cleared before each of those calls. Rows that carry a list field and an internal id are
 * merged by MergeGroups into one record per id, and the other rows become plain requests.
 */
using System;

namespace dno150U
{
	class Pgs : Pgb, Um, TX
	{
		/// <summary>
		/// Set by ps and read by PublishResults, so PublishResults depends on ps having run first.
		/// </summary>
		private PnY connection;

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		public string @is()
		{
			string result = "";
			return result;
		}

		public void ps(PnY context)
		{
			connection = context;
			d(context);
			POH languageService = ((POH)(context.Gx("language.service")));
			PbT query = languageService.Gb("_query");
			// The default command is PvL. It becomes Prg only when the useupserts setting is
			// non-empty and parses as true.
			Um command = new PvL();
			if (((Pcg.IY(byv.Gz("useupserts")) == false)
						&& (Pcg.L(byv.Gz("useupserts"), false) == true)) == true)
			{
				command = new Prg();
			}
			string tableName = context.GE("table");
			string listName = "";
			byu.@is("tablename", tableName);
			byu.@is("connectionobject", PgI.T(context));
			// Cleared so that the count checked below covers only the rows returned by this
			// lookup.
			i.Clear();
			((PnK)((object)(context))).bG(new sD(), byu, this);
			// Exactly one table must match. Zero or several matches throw, and the message shows
			// the tablename setting rather than the table value used for the lookup.
			if ((i.e() == 0))
			{
				string ch = "Insert";
				string ci = "A table could not be found that matches {0}.";
				object[] bz = new object[1];
				bz[0] = context.GE("tablename");
				throw PrL.X(ch, ci, bz);
			}
			if ((i.e() > 1))
			{
				string ck = "Insert";
				string cl = "Only one table was requested, yet information for multiple tables was returned when searching for {0}";
				object[] bz = new object[1];
				bz[0] = context.GE("tablename");
				throw PrL.X(ck, cl, bz);
			}
			PbT tableInfo = (PbT)(i.W(0));
			// From here on, the name reported by the metadata replaces the requested one.
			tableName = tableInfo.Gz("tablename");
			if ((Pcg.L(tableInfo.Gz("ishidden"), true) == true))
			{
				string co = "Insert";
				string cp = "The table {0} is currently marked as hidden. To display child tables, set the IncludeChildTables connection property to True.";
				object[] bz = new object[1];
				bz[0] = tableName;
				throw PrL.X(co, cp, bz);
			}
			bool isCustomTable = Pcg.L(tableInfo.Gz("iscustomtable"), false);
			// A listname from the metadata wins. A custom table whose searchname is GetList falls
			// back to customValueList. Otherwise listName stays empty, which turns off all list
			// handling below.
			if ((Pcg.IY(tableInfo.Gz("listname")) == false))
			{
				listName = tableInfo.Gz("listname");
			}
			else if (((isCustomTable
						&& tableInfo.Gz("searchname").Equals("GetList")) == true))
			{
				listName = "customValueList";
			}
			string customRecordId = "";
			if ((isCustomTable == true))
			{
				customRecordId = ((PbT)(i.W(0))).Gz("internalid");
			}
			byu.@is("limit", query.Gz("limit"));
			string namespaceUri = tableInfo.Gz("namespaceuri");
			Pes plainRequests = new Pes();
			Pes groupedRequests = new Pes();
			Pes fields = new Pes();
			Pes keys = new Pes();
			Pej mappings = new Pej();
			m(fields, keys, mappings, this, tableName);
			vq.Dk action = vq.H(query);
			// For a select action, the one row built from byt is the only row. For any other
			// action, the rows come from Q on the query's TempSelectTable.
			PbT[] rows = new PbT[1];
			PbT currentRow = byt.GD();
			Pcg.di(byt.tz(), currentRow, false);
			if ((action == vq.Dk._select))
			{
				rows[0] = currentRow;
			}
			else
			{
				rows = Q(query.Gz("TempSelectTable"));
			}
			// Stays 1 unless a single grouped record has fields prefixed with the list name.
			int maxLineCount = 1;
			// A custom table with no list name builds CustomRecord requests directly and skips
			// grouping, so groupedRequests stays empty.
			if (((isCustomTable == true)
						&& listName.Equals("")) == true)
			{
				plainRequests = K(fields, "CustomRecord", namespaceUri, tableInfo.Gz("tablename"), customRecordId, rows);
			}
			else
			{
				string recordType = tableName;
				if ((Pcg.IY(listName) == false))
				{
					byu.@is("listnames", listName);
					// PHX.e receives tableName and the position of its first underscore. A name
					// without an underscore keeps the full table name as the record type.
					if ((tableName.IndexOf('_') > -1))
					{
						recordType = PHX.e(tableName, 0, tableName.IndexOf('_'));
					}
				}
				PvY recordDefinition = null;
				if ((isCustomTable == true))
				{
					recordDefinition = T("customList");
				}
				else
				{
					recordDefinition = T(recordType);
				}
				Pes groupedRecords = new Pes();
				Pes plainRecords = new Pes();
				Pej recordGroups = new Pej();
				Pes baseRecords = L(mappings, rows, recordDefinition, listName);
				if ((Pcg.IY(listName) == true))
				{
					plainRecords = baseRecords;
				}
				else
				{
					Pes internalIds = new Pes();
					// A row with an internalid is recorded once for grouping. A row without one
					// becomes a plain record.
					if ((isCustomTable == false))
					{
						for (int index = 0; index < rows.Length; index++)
						{
							PbT current = rows[index];
							if ((Pcg.IY(current.Gz("internalid")) == false))
							{
								if ((internalIds.Contains(current.Gz("internalid")) == false))
								{
									internalIds.Add(current.Gz("internalid"));
								}
							}
							else
							{
								plainRecords.Add(current);
								// Copies every value of the base record at this row's position
								// within plainRecords, index by index, so multi-valued fields keep
								// their order. The copy is skipped when baseRecords has fewer
								// entries.
								if ((baseRecords.e() >= plainRecords.e()))
								{
									PbT target = (PbT)(plainRecords.I());
									PbT source = (PbT)(baseRecords.W(plainRecords.e() - 1));
									string[] names = source.Ga();
									for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
									{
										for (int valueIndex = 0; valueIndex < source.aV(names[nameIndex]); valueIndex++)
										{
											target.bK(names[nameIndex], source.iJ(names[nameIndex], valueIndex), valueIndex);
										}
									}
								}
							}
						}
					}
					// Grouping runs only when some row had an internalid or the table is custom.
					if (((internalIds.e() > 0)
								|| (isCustomTable == true)) == true)
					{
						Pes changedFields = new Pes();
						// changedFields is handed to S here and later used by MergeGroups as the
						// set of list fields.
						recordGroups = S(fields, recordDefinition, tableInfo.Gz("tablename"), internalIds, changedFields, this, listName, isCustomTable);
						Pej rowGroups = new Pej();
						for (int index = 0; index < rows.Length; index++)
						{
							PbT current = rows[index];
							if ((isCustomTable == true))
							{
								// For a custom table, every row goes into one group keyed
								// customList, keeping only value, isinactive and abbreviation.
								Pes group = null;
								if ((rowGroups.r() > 0))
								{
									group = (Pes)(rowGroups.H("customList"));
								}
								else
								{
									group = new Pes();
									rowGroups.v("customList", group);
								}
								PbT listValue = byt.GD();
								listValue.@is("value", current.Gz("value"));
								listValue.@is("isinactive", current.Gz("isinactive"));
								listValue.@is("abbreviation", current.Gz("abbreviation"));
								group.Add(listValue);
							}
							else if ((internalIds.Contains(current.Gz("internalid")) == true))
							{
								Pes group = new Pes();
								if ((rowGroups.ContainsKey(current.Gz("internalid")) == true))
								{
									group = (Pes)(rowGroups.H(current.Gz("internalid")));
								}
								for (int baseIndex = 0; baseIndex < baseRecords.e(); baseIndex++)
								{
									PbT source = (PbT)(baseRecords.W(baseIndex));
									if ((source.iJ("internalid", 0).Equals(current.Gz("internalid")) == true))
									{
										string[] names = source.Ga();
										for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
										{
											for (int valueIndex = 0; valueIndex < source.aV(names[nameIndex]); valueIndex++)
											{
												current.bK(names[nameIndex], source.iJ(names[nameIndex], valueIndex), valueIndex);
											}
										}
									}
								}
								group.Add(current);
								rowGroups.v(current.Gz("internalid"), group);
							}
						}
						// This runs once after the loop, so the rows of each group are
						// merged a single time.
						MergeGroups(recordGroups, rowGroups, changedFields);
					}
				}
				// groupedRecords gets one merged record per key, in enumeration order.
				Per enumerator = recordGroups.e();
				while (enumerator.Gl())
				{
					string key = (string)(enumerator.GF());
					groupedRecords.Add(recordGroups.H(key));
				}
				// With no list name, V handles the records. With a list and exactly one grouped
				// record, maxLineCount becomes the largest value count among fields matching
				// listName + "_*"; for example, fields with 2 and 4 values give 4.
				if ((listName.Equals("") == true))
				{
					V(mappings, tableName, this, keys, fields, groupedRecords, plainRecords);
				}
				else if (((groupedRecords != null)
							&& (groupedRecords.e() == 1)) == true)
				{
					PbT first = (PbT)(groupedRecords.v(0));
					string[] lineNames = first.ab(listName + "_*");
					foreach (string lineName in lineNames)
					{
						int lineCount = first.aV(lineName);
						if ((lineCount > maxLineCount))
						{
							maxLineCount = lineCount;
						}
					}
				}
				// Only a custom table passes its own internalid to F. Other tables pass an empty
				// string.
				groupedRequests = F(fields, recordDefinition, groupedRecords, namespaceUri, ((isCustomTable == true)
								? tableInfo.Gz("internalid") : ""));
				plainRequests = F(fields, recordDefinition, plainRecords, namespaceUri, ((isCustomTable == true)
								? tableInfo.Gz("internalid") : ""));
			}
			bool useAsync = false;
			if ((Pcg.IY(byv.Gz("useasyncservices")) == false))
			{
				useAsync = Pcg.L(byv.Gz("useasyncservices"), false);
			}
			// record# comes from the first plain request. When there are none, it comes from the
			// first grouped request, and the command switches to Prs.
			if ((action == vq.Dk._select))
			{
				if ((plainRequests.e() > 0))
				{
					byu.@is("record#", ((string)(plainRequests.W(0))));
				}
				else
				{
					byu.@is("record#", ((string)(groupedRequests.W(0))));
					command = new Prs();
				}
				// Async mode swaps each command for its counterpart: PvL to Pvc, Prs to PrT, and
				// Prg to Prv.
				if ((useAsync == true))
				{
					if (((command is PvL) == true))
					{
						command = new Pvc();
					}
					if (((command is Prs) == true))
					{
						command = new PrT();
					}
					if (((command is Prg) == true))
					{
						command = new Prv();
					}
				}
				i.Clear();
				T(command, context, byu, this);
				// Synchronous runs publish the results from i; list queries also pass maxLineCount
				// as the list id.
				if ((useAsync == false))
				{
					PublishResults((Pcg.IY(listName) == false), Convert.ToString(maxLineCount));
				}
				else
				{
					X(tableName, true);
				}
				return;
			}
			// For any other action, the command chosen at the start is kept (PvL, or Prg under the
			// upsert setting).
			if ((action == vq.Dk._update))
			{
				command = new PvL();
			}
			else if ((action == vq.Dk._insert))
			{
				command = new Prg();
			}
			// The last argument is true only for the first batch sent: the plain batch if there is
			// one, otherwise the grouped batch.
			bool firstBatch = true;
			if ((plainRequests.e() > 0))
			{
				w(tableName, command, plainRequests, this, true);
				firstBatch = false;
			}
			if ((groupedRequests.e() > 0))
			{
				w(tableName, new Prs(), groupedRequests, this, firstBatch);
			}
		}

		/// <summary>
		/// For each key in groups, folds that group's rows into a single record in results. If the
		/// key has no record yet, a new one with internalid set to the key is created.
		/// </summary>
		private void MergeGroups(Pej results, Pej groups, Pes listFields)
		{
			Per enumerator = groups.e();
			while (enumerator.Gl())
			{
				string key = ((string)(enumerator.GF()));
				Pes groupRows = ((Pes)(groups.H(key)));
				PbT merged = ((PbT)(results.H(key)));
				if ((merged == null))
				{
					merged = byt.GD();
					merged.@is("internalid", key);
					results.v(key, merged);
				}
				// Start after the longest list field already on the merged record, so merged rows follow the
				// stored values. With 3 values present, row 0 writes from index 3 and each next row starts
				// past the previous row's widest list.
				int offset = 0;
				for (int fieldIndex = 0; fieldIndex < listFields.e(); fieldIndex++)
				{
					if ((merged.aV((string)(listFields.W(fieldIndex))) > offset))
					{
						offset = merged.aV((string)(listFields.W(fieldIndex)));
					}
				}
				for (int rowIndex = 0; rowIndex < groupRows.e(); rowIndex++)
				{
					PbT groupRow = ((PbT)(groupRows.W(rowIndex)));
					string[] names = groupRow.Ga();
					// Starts at 1, so a row with no list values still moves the offset forward by
					// one slot.
					int rowWidth = 1;
					for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
					{
						// The name is lowercased before the lookup, so listFields must hold
						// lowercase names to match.
						if ((listFields.Contains(names[nameIndex].ToLower()) == true))
						{
							if ((groupRow.aV(names[nameIndex]) > rowWidth))
							{
								rowWidth = groupRow.aV(names[nameIndex]);
							}
							for (int valueIndex = 0; valueIndex < groupRow.aV(names[nameIndex]); valueIndex++)
							{
								// The index is offset plus value index. The offset advances past
								// the widest list field of each row, so neighbouring rows do not
								// overlap.
								merged.bK(names[nameIndex], groupRow.iJ(names[nameIndex], valueIndex), offset + valueIndex);
							}
						}
						else if ((groupRow.Gz(names[nameIndex]).Equals(merged.Gz(names[nameIndex])) == false))
						{
							merged.@is(names[nameIndex], groupRow.Gz(names[nameIndex]));
						}
					}
					offset += rowWidth;
				}
			}
		}

		/// <summary>
		/// Sends each result held in i through the stored connection, one Gi call per result.
		/// </summary>
		private void PublishResults(bool isList, string listId)
		{
			for (int index = 0; index < i.e(); index++)
			{
				PbT result = ((PbT)(i.W(index)));
				PnZ source = ((Pbg)((object)(result))).j();
				PnZ target = ((Pbg)((object)(byt.GV()))).j();
				target.g(source.B());
				// The internal id is set only when the result carries baseref_internalid.
				if ((Pcg.IY(result.Gz("baseref_internalid")) == false))
				{
					connection.ii("netsuite:internalid", result.Gz("baseref_internalid"));
				}
				if ((isList == true))
				{
					connection.ii("netsuite:listid", listId);
				}
				connection.Gi();
			}
		}

		/// <summary>
		/// Appends one result to the shared list i. ps clears i before passing this object to bG
		/// and T, then reads i afterwards.
		/// </summary>
		public void pz(PbT a)
		{
			i.Add(a);
		}
	}
}
