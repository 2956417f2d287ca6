/*
 * Produces search-request XML fragments and a few flag strings that gT asks for by property name.
 * pc adds seven names, and DV answers them through GetNetsuiteValue, falling back to base.DV
 * whenever the answer is null or empty. Criteria text comes from BuildCriteria, which takes a
 * single-table or a join path; both feed comparisons through AddCriterion into cn accumulators and
 * serialise them with WriteCriteria. Column text comes from BuildColumns via WriteColumns or
 * CollectJoinColumns. The GetDeleted bounds and the predefined date list are instance state, so
 * results depend on earlier calls on the same instance.
 */
using System;
using System.Collections.Generic;

namespace dno150U
{
	/// <summary>
	/// Holds per-instance state that persists between DV calls: the predefined search date list and
	/// the two GetDeleted bounds. Once a bound is set, later requests on the same instance return
	/// it unchanged.
	/// </summary>
	class Pgq : gT
	{
		/// <summary>
		/// Internal search-type codes. The value -1 is used throughout for "no type recognised".
		/// GetSearchType maps metadata search names to these codes, and WriteCriteria and the
		/// wrappers compare against them to decide which elements to emit.
		/// </summary>
		private static int AdvancedSearch = 0,
		StandardSearch = 1,
		BasicSearch = 2,
		TransactionAdvancedSearch = 3,
		ItemAdvancedSearch = 4,
		GetAllSearch = 5;
		/// <summary>
		/// Pattern FormatSearchDate uses for literal dates. The quoted T is written as a literal
		/// letter, and FormatSearchDate appends a Z after the formatted text.
		/// </summary>
		private static string DateFormat = "yyyy-MM-dd'T'HH:mm:ss";
		/// <summary>
		/// Replaced on a BuildCriteria call when the schema offers a PrK entry for
		/// platformCoreTyp:SearchDate. FormatSearchDate reads it to spot predefined date keywords,
		/// matching without regard to case.
		/// </summary>
		private Pes predefinedSearchDates = new Pes();
		/// <summary>
		/// Filled by ReadDeletedRange from the lastModifiedDate bounds: deletedStart from &gt; or
		/// &gt;=, deletedEnd from &lt; or &lt;=. Each is re-read only while it is null or the empty
		/// string.
		/// </summary>
		private string deletedStart = null,
		deletedEnd = null;
		/// <summary>
		/// Extends the base property list so the seven names below are also requested; each one is
		/// answered by GetNetsuiteValue.
		/// </summary>
		public override PHn<string> pc()
		{
			PHn<string> properties = base.pc();
			properties.Add("NetsuiteCriteria");
			properties.Add("NetsuiteColumns");
			properties.Add("NetsuiteGetDeletedStart");
			properties.Add("NetsuiteGetDeletedEnd");
			properties.Add("NetsuiteCount");
			properties.Add("NetsuiteJoinTables");
			properties.Add("NetsuiteClientFilter");
			PHn<string> result = properties;
			return result;
		}

		/// <summary>
		/// An empty answer counts as not handled. For example, NetsuiteJoinTables on a query
		/// without joins yields "" and so goes to base.DV. NetsuiteClientFilter never falls back,
		/// because it always yields "True" or "False".
		/// </summary>
		public override string DV(string name, sj query)
		{
			string value = GetNetsuiteValue(name, query);
			if (value == null || value.Length == 0)
			{
				value = base.DV(name, query);
			}
			return value;
		}

		/// <summary>
		/// Dispatches on the property name. Criteria and columns are answered for any query. The
		/// two GetDeleted names are answered only when query.H.n() is non-null, and the count, join
		/// and client-filter names only when it is null. Every name that matches no branch ends at
		/// the final empty string.
		/// </summary>
		private string GetNetsuiteValue(string name, sj query)
		{
			// Only the GetDeleted branches use this; they hand it on to ReadDeletedRange.
			PHn<PbT> columns = query.O;
			if (PHX.d(name, "NetsuiteCriteria"))
			{
				return this.BuildCriteria(query);
			}
			else 
			{
				if (name.Equals("NetsuiteColumns"))
				{
					return this.BuildColumns(query);
				}
				else 
				{
					// When n() is non-null, names other than the two GetDeleted ones skip the else
					// chain entirely and end at the final empty string.
					if (query.H.n() != null)
					{
						if (PHX.d(name, "NetsuiteGetDeletedStart"))
						{
							// The first request for either bound walks the whole n().R tree, which
							// can set both fields at once. The request for the other bound then
							// reuses that result, unless the criteria never set it, in which case
							// the tree is walked again.
							if(this.deletedStart == null || this.deletedStart.Equals(""))
							{
								ReadDeletedRange(query.H.n().R, query.Q, columns);
							}
							return this.deletedStart;
						}
						if (PHX.d(name, "NetsuiteGetDeletedEnd"))
						{
							if(this.deletedEnd == null || this.deletedEnd.Equals(""))
							{
								ReadDeletedRange(query.H.n().R, query.Q, columns);
							}
							return this.deletedEnd;
						}
					}
					else 
					{
						// Scans the select list for a column whose e is rU.B and whose a is COUNT
						// in any case. With that column plus one more in J, H() is 2 and the
						// answer is InlineCount; with it alone the answer is CountOnly; with none
						// it is None. When H or C() is null nothing is returned here, and the call
						// ends at the empty string.
						if (PHX.d(name, "NetsuiteCount"))
						{
							if(query.H != null && query.H.C() != null)
							{
							foreach (rY column in query.H.C().J)
							{
								if (column.e == rU.B)
								{
									if ("COUNT".Equals(column.a.ToUpper()))
									{
										return (query.H.C().J.H() > 1 ? "InlineCount" : "CountOnly");
									}
								}
							}
							return "None";
						}
						}
						else 
						{
							// Returns the join list built in strict mode from the row-level
							// metadata (joincolumntypes, joincolumnnames and the searchrowbasic
							// suffix). For a query without joins the list is empty, so DV falls
							// back.
							if (PHX.d(name, "NetsuiteJoinTables"))
							{
								return GetJoinTables(query, "joincolumntypes", "joincolumnnames", "searchrowbasic", true);
							}
							else 
							{
								// Answers "True" only for a query without joins whose table's
								// listname gets past the Pcg.IY test and whose criteria name a
								// column starting with that listname plus an underscore. The
								// expression "" + bool gives the capitalised "True" or "False".
								if (PHX.d(name, "NetsuiteClientFilter"))
								{
									bool hasListCriteria = false;
									if(query.H != null && query.H.C() != null && query.H.C().R != null && (query.H.C().azj == null || query.H.C().azj.H() == 0))
									{
										PbT table = null;
										try
										{
											// Any exception from loading the table is swallowed
											// here, so the answer stays False instead of failing
											// the request.
											table = query.I(true);
										}
										catch (Exception)
										{
										}
										if (table != null && !Pcg.IY(table.Gz("listname")))
										{
											hasListCriteria = HasListCriteria(hasListCriteria, query.H.C().R, query.H.C().J, table.Gz("listname"));
										}
									}
									return "" + hasListCriteria;
								}
							}
						}
					}
					// Reached by unmatched names and by the count request when H or C() is null;
					// DV then falls back to base.
					return "";
				}
			}
		}

		/// <summary>
		/// Builds the columns element. Without joins it gathers the selected column names and lets
		/// WriteColumns emit one basic search element. With joins it groups names by table, maps
		/// each table to the search element named in the join list, and emits one element per
		/// search name. Join columns that cannot be selected are collected in rejected and reported
		/// together in a single exception at the end.
		/// </summary>
		private string BuildColumns(sj query)
		{
			string result = "";
			PHn<PbT> columns = query.O;
			PHU output = new PHU(),
			rejected = new PHU();
			// Single-table path: the join list is null or empty.
			if (query.H.C().azj == null || query.H.C().azj.H() == 0)
			{
				bool isCustomTable = false;
				PbT table = null;
				try
				{
					// Any failure to load the main table's metadata becomes a PnT with code 500.
					table = query.I(true);
				}
				catch (Exception ex)
				{
					throw new PnT("500", Pcg.lG(ex));
				}
				// A custom record table needs a recType element naming the table's internalid.
				// WriteColumns writes it right after the opening search tag.
				isCustomTable = Pcg.L(table.Gz("iscustomtable"), false);
				string recordType = "";
				if (isCustomTable)
				{
					recordType = string.Format("        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n", table.Gz("internalid"));
				}
				// Holds the names selected in the query, lowercased and without duplicates. An
				// empty list tells WriteColumns to take every non-custom column that has a search
				// column.
				PHn<string> selected = new PHn<string>();
				foreach (rY column in query.H.C().J)
				{
					// A function call contributes the table-qualified column arguments found
					// anywhere inside it.
					if (column is mO)
					{
						this.CollectNestedColumns(selected, (mO)column);
					}
					else 
					{
						// The name is lowercased first. When a dot appears after the first
						// character, the name goes to PHX.W starting just past the first dot; for
						// "t.name" the dot is at 1, so W gets start 2. A bare * is skipped, which
						// leaves selected empty for SELECT *.
						string name = column.a.ToLower();
						if (name.IndexOf('.') > 0)
						{
							name = PHX.W(name, name.IndexOf('.') + 1);
						}
						if (!name.Equals("*") && selected.Contains(name) == false)
						{
							selected.Add(name);
						}
					}
				}
				// Runs non-strict with the search name basic, so a selected column that has no
				// search column stops the output instead of throwing.
				WriteColumns(output, columns, selected, recordType, "basic", false);
			}
			else 
			{
				// Join path: maps each table name, taken from the column's M, to the names
				// selected from that table. The SortedDictionary keeps the tables in key order.
				SortedDictionary<string, PHn<string>> tableColumns = new SortedDictionary<string, PHn<string>>();
				foreach (rY column in query.H.C().J)
				{
					if (column is mO)
					{
						CollectNestedJoinColumns(tableColumns, (mO)column);
					}
					else 
					{
						// An unqualified column matters only when it is * and nothing has been
						// collected yet; any other unqualified column is ignored here.
						if (column.M == null)
						{
							if(column.a.Equals("*") && tableColumns.Count == 0)
							{
							// Each value read from the azg.M() sequence is added as a table with
							// an empty name list, which CollectJoinColumns treats as all columns
							// of that table.
							Per aliases = query.H.C().azg.M();
							while (aliases.Gl())
							{
								string aliasName = (string)aliases.GF();
								tableColumns.Add(aliasName, new PHn<string>());
							}
						}
						}
						else 
						{
							// A table-qualified name is normalised as in the single-table path and
							// added once per table.
							if (!tableColumns.ContainsKey(column.M))
							{
								tableColumns.Add(column.M, new PHn<string>());
							}
							string name = column.a.ToLower();
							if (name.IndexOf('.') > 0)
							{
								name = PHX.W(name, name.IndexOf('.') + 1);
							}
							if (!name.Equals("*") && tableColumns[column.M].Contains(name) == false)
							{
								tableColumns[column.M].Add(name);
							}
						}
					}
				}
				// The join list has the form main=basic,join=name,..., for example
				// "A=basic,B=bJoin". Each element is split at its first '=' into a table and the
				// search element that table belongs to.
				string[] joins = Pcg.aP(GetJoinTables(query, "joincolumntypes", "joincolumnnames", "searchrowbasic", true), ',');
				// Groups tables under the search name they are written in; with the example above,
				// basic maps to [A] and bJoin to [B]. Several tables may share one search name.
				SortedDictionary<string, PHn<string>> searchTables = new SortedDictionary<string, PHn<string>>();
				for (int index = 0; index < joins.Length; index++)
				{
					string tableName = joins[index].Substring(0, joins[index].IndexOf('=')),
					searchName = joins[index].Substring(joins[index].IndexOf('=') + 1);
					PHn<string> tables = null;
					if (searchTables.ContainsKey(searchName) == true)
					{
						tables = searchTables[searchName];
					}
					else 
					{
						tables = new PHn<string>();
						searchTables.Add(searchName, tables);
					}
					tables.Add(tableName);
				}
				// Search names come out in SortedDictionary key order, not in the order the joins
				// were written.
				foreach (string searchName in searchTables.Keys)
				{
					PHn<string> tables = searchTables[searchName];
					PHU search = new PHU();
					// Set from the first table in this group whose searchname is exactly
					// TransactionSearchAdvanced or ItemSearchAdvanced; it stays -1 otherwise.
					int searchType = -1;
					PHn<string> fields = new PHn<string>(),
					customFields = new PHn<string>();
					for (int index = 0; index < tables.H(); index++)
					{
						string tableName = tables.A(index);
						bool isCustomTable = false;
						PbT table = null;
						try
						{
							// Table metadata is looked up by name and the first match is used. Any
							// exception during the lookup or the iscustomtable read becomes a PnT
							// 500.
							table = query.R.e(TI.J, tableName, true, true).A(0);
							isCustomTable = Pcg.L(table.Gz("iscustomtable"), false);
						}
						catch (Exception ex)
						{
							throw new PnT("500", Pcg.lG(ex));
						}
						string tableSearchName = table.Gz("searchname");
						if (searchType == -1 && !Pcg.IY(tableSearchName))
						{
							if (tableSearchName.Equals("TransactionSearchAdvanced"))
							{
								searchType = TransactionAdvancedSearch;
							}
							else 
							{
								if (tableSearchName.Equals("ItemSearchAdvanced"))
								{
									searchType = ItemAdvancedSearch;
								}
							}
						}
						string recordType = "";
						if (isCustomTable)
						{
							// Only the FROM table (C().O) gets a recType element in its join
							// search, and only when it is a custom record table.
							if (tableName.Equals(query.H.C().O))
							{
								recordType = string.Format("        <platformCommon:recType platformCore:internalId=\"{0}\"/>\r\n", table.Gz("internalid"));
							}
						}
						// A table contributes only if columns were selected from it and query.E
						// holds its column metadata under its lowercase name. recordType is added
						// after the table's lines even when it is the empty string.
						if (tableColumns.ContainsKey(tableName) && query.E.ContainsKey(tableName.ToLower()))
						{
							CollectJoinColumns(query.E.Q(tableName.ToLower()), tableColumns[tableName], searchName, true, fields, customFields, rejected, tableName);
							fields.Add(recordType);
						}
					}
					// Transaction and item advanced searches always get a type column line, added
					// only if it is not already present.
					if ((searchType == TransactionAdvancedSearch || searchType == ItemAdvancedSearch) && !fields.Contains("        <platformCommon:type/>\r\n"))
					{
						fields.Add("        <platformCommon:type/>\r\n");
					}
					// The opening tag is written before the first entry, so plain fields come
					// first and custom fields follow inside a single customFieldList. With fields
					// [x, y] and one custom field z, the element is: open, x, y, list open, z,
					// list close, close.
					foreach (string field in fields)
					{
						if (search.g() == 0)
						{
							search.ac(string.Concat("      <platformSearch:", searchName, ">\r\n"));
						}
						search.ac(field);
					}
					int count = 0;
					foreach (string field in customFields)
					{
						if (search.g() == 0)
						{
							search.ac(string.Concat("      <platformSearch:", searchName, ">\r\n"));
						}
						if (count == 0)
						{
							search.ac("        <platformCommon:customFieldList>\r\n");
						}
						search.ac(field);
						count++;
					}
					// The customFieldList is closed only when at least one custom field opened it.
					if (customFields.H() > 0)
					{
						search.ac("        </platformCommon:customFieldList>\r\n");
					}
					// A search with no lines gets no closing tag, and no opening tag was written
					// for it either.
					if (search.g() > 0)
					{
						search.ac(string.Concat("      </platformSearch:", searchName, ">\r\n"));
					}
					output.ac(search);
				}
			}
			// All unselectable join columns are reported together, each as table.column, separated
			// by ", ".
			if (rejected.g() > 0)
			{
				throw new PnT("500", string.Concat("The columns [", rejected.ToString(), "] may not be selected in a join query."));
			}
			// No line break follows the closing columns tag, unlike the criteria wrapper.
			if (output.g() > 0)
			{
				result = string.Concat("    <platformSearch:columns>\r\n", output.ToString(), "    </platformSearch:columns>");
			}
			return result;
		}

		/// <summary>
		/// Refreshes predefinedSearchDates before any criteria are written, because the date
		/// formatting in WriteCriteria reads that list. Queries without joins go to
		/// BuildSingleTableCriteria; all others go to BuildJoinCriteria.
		/// </summary>
		private string BuildCriteria(sj query)
		{
			// The schema is chosen by version and usesandbox from query.R; usesandbox is read
			// through Pcg.L with a default of false.
			Pej schema = new PrX(query.R.U("version"), Pcg.L(query.R.U("usesandbox"), false)).X();
			if (schema.H("platformCoreTyp:SearchDate") != null && schema.H("platformCoreTyp:SearchDate") is PrK)
			{
				// The list is replaced only when the schema entry exists and is a PrK; otherwise
				// the list already on this instance stays in use.
				predefinedSearchDates = (Pes)((PrK)schema.H("platformCoreTyp:SearchDate")).f.Clone();
			}
			string criteria = "";
			if (query.H.C().azj == null || query.H.C().azj.H() == 0)
			{
				criteria = BuildSingleTableCriteria(query);
			}
			else 
			{
				criteria = BuildJoinCriteria(query);
			}
			return criteria;
		}

		/// <summary>
		/// Builds criteria for a single table. The search type comes from the table's searchname.
		/// Default criteria are seeded first, then the query's comparisons are merged into the same
		/// maps, so user values for a seeded key join the seeded cn.
		/// </summary>
		private string BuildSingleTableCriteria(sj query)
		{
			PHU result = new PHU();
			int searchType = -1;
			SortedDictionary<string, cn> fields = new SortedDictionary<string, cn>();
			PbT table = null;
			try
			{
				table = query.I(true);
			}
			catch (Exception ex)
			{
				throw new PnT("500", Pcg.lG(ex));
			}
			// The type stays -1 when the searchname matches none of the suffixes GetSearchType
			// knows.
			searchType = this.GetSearchType(table.Gz("searchname"), -1);
			this.AddDefaultCriteria(fields, searchType, table, query);
			SortedDictionary<string, cn> customFields = new SortedDictionary<string, cn>();
			PHU criteria = new PHU();
			// Only recognised, non-GetAll types process the WHERE tree; a table with no recognised
			// type yields no criteria at all.
			if (searchType > -1 && searchType != GetAllSearch)
			{
				if (query.H != null && query.H.C() != null && query.H.C().R != null)
				{
					this.AddCriterion(query.H.C().R, fields, customFields, query.Q, query.O, query.H.C().J);
				}
				bool memorized = false;
				// The memorized flag is written only for transaction advanced searches, where
				// WriteCriteria always writes it (false by default).
				if (!Pcg.IY(query.R.U("requestmemorizedtransactions")))
				{
					memorized = Pcg.L(query.R.U("requestmemorizedtransactions"), false);
				}
				WriteCriteria(criteria, fields, customFields, searchType, memorized, "basic");
			}
			else 
			{
				// For GetAll, only internalid comparisons are kept; see AddGetAllCriterion.
				if (searchType == GetAllSearch)
				{
					if (query.H.C().R != null)
					{
						this.AddGetAllCriterion(query.H.C().R, fields, query.Q, query.H.C().J);
					}
				}
			}
			// Only the three advanced types get the criteria wrapper. For standard or basic
			// searches the written criteria are not returned, the result is empty, and DV falls
			// back to base.
			if (criteria.g() > 0)
			{
				if (searchType == AdvancedSearch || searchType == TransactionAdvancedSearch || searchType == ItemAdvancedSearch)
				{
					result.ac(string.Concat("    <platformSearch:criteria>\r\n", criteria, "    </platformSearch:criteria>\r\n"));
				}
			}
			return result.ToString();
		}

		/// <summary>
		/// Builds criteria for a join query. Each comparison is assigned to a table by its prefix,
		/// resolved through the aliases. Each join entry creates or extends a Pgj keyed by search
		/// name, and the comparisons for that table are merged into it. Every Pgj is then written
		/// as its own search element inside one criteria wrapper.
		/// </summary>
		private string BuildJoinCriteria(sj query)
		{
			string result = "";
			PHU criteria = new PHU();
			// Maps a lowercase alias to its table name. When the alias fails the Pcg.IY test or is
			// already taken, the table's own lowercase name is used as the key instead.
			SortedDictionary<string, string> aliases = new SortedDictionary<string, string>();
			if (query.H.C().azg != null)
			{
				Per names = query.H.C().azg.M();
				while (names.Gl())
				{
					string tableName = (string)names.GF();
					string alias = query.H.C().azg.Q(tableName).ToLower();
					if (Pcg.IY(alias) == true || aliases.ContainsKey(alias) == true)
					{
						aliases.Add(tableName.ToLower(), tableName);
					}
					else 
					{
						aliases.Add(alias, tableName);
					}
				}
			}
			// Maps a table name to the comparisons on that table; GroupCriteriaByTable fills it.
			SortedDictionary<string, PHn<rj>> tableCriteria = new SortedDictionary<string, PHn<rj>>();
			if (query.H.C().R != null)
			{
				GroupCriteriaByTable(tableCriteria, query.H.C().R, aliases);
			}
			// Uses the criteria-level join metadata in non-strict mode, so a join that cannot be
			// matched is left out instead of throwing.
			string[] joins = Pcg.aP(GetJoinTables(query, "joincriteriatypes", "joincriterianames", "searchbasic", false), ',');
			// The check runs only when more tables carry criteria than there are join entries, for
			// example criteria on three tables with two entries. In that case every criteria table
			// must appear as a join table, or the query is rejected.
			if (tableCriteria.Count > joins.Length)
			{
				foreach (string tableName in tableCriteria.Keys)
				{
					bool found = false;
					for (int index = 0; index < joins.Length; index++)
					{
						string joinTable = joins[index].Substring(0, joins[index].IndexOf('='));
						if (tableName.Equals(joinTable))
						{
							found = true;
							break;
						}
					}
					if (found == false)
					{
						throw PrL.X("NetSuiteProviderQueryValidation", "Criteria could not be specified on the {0} table when joining from the {1} table. The query is not supported in the NetSuite Web API.", new object[]{
							tableName,
							query.H.C().O
						});
					}
				}
			}
			SortedDictionary<string, Pgj> searches = new SortedDictionary<string, Pgj>();
			for (int index = 0; index < joins.Length; index++)
			{
				string tableName = joins[index].Substring(0, joins[index].IndexOf('=')),
				searchName = joins[index].Substring(joins[index].IndexOf('=') + 1);
				PbT table = null;
				try
				{
					// The FROM table is loaded through query.I(true); a joined table is looked up
					// by name and the first match is used.
					if (!tableName.Equals(query.H.C().O))
					{
						table = query.R.e(TI.J, tableName, true, true).A(0);
					}
					else 
					{
						table = query.I(true);
					}
				}
				catch (Exception ex)
				{
					throw new PnT("500", Pcg.lG(ex));
				}
				string tableSearchName = table.Gz("searchname");
				// A table whose searchname fails the Pcg.IY test contributes no search, and its
				// comparisons are not written.
				if (!Pcg.IY(tableSearchName))
				{
					Pgj search = null;
					if (searches.ContainsKey(searchName))
					{
						search = searches[searchName];
					}
					else 
					{
						search = new Pgj();
						search.O = searchName;
						searches.Add(searchName, search);
					}
					// Unlike GetSearchType, any name that does not end in the transaction or item
					// suffix is treated as AdvancedSearch here.
					if (tableSearchName.EndsWith("TransactionSearchAdvanced"))
					{
						search.t = TransactionAdvancedSearch;
					}
					else 
					{
						if (tableSearchName.EndsWith("ItemSearchAdvanced"))
						{
							search.t = ItemAdvancedSearch;
						}
						else 
						{
							search.t = AdvancedSearch;
						}
					}
					// search.E and search.s are the field and custom-field maps of this search.
					// Defaults are seeded before the table's comparisons, and several tables
					// sharing one search name add to the same maps.
					this.AddDefaultCriteria(search.E, search.t, table, query);
					if (tableCriteria.ContainsKey(tableName))
					{
						PHn<rj> criteriaList = tableCriteria[tableName];
						if (query.H != null && query.H.C() != null && query.H.C().R != null)
						{
							foreach (rj criterion in criteriaList)
							{
								// Column metadata comes from query.E under the table's lowercase
								// name.
								this.AddCriterion(criterion, search.E, search.s, query.Q, query.E.Q(tableName.ToLower()), query.H.C().J);
							}
						}
					}
				}
			}
			// Searches are written in key order of their search names; the main table's element is
			// named basic.
			foreach (string searchName in searches.Keys)
			{
				Pgj search = searches[searchName];
				PHU output = new PHU();
				// Read again for each search; only transaction advanced searches write it.
				bool memorized = false;
				if (!Pcg.IY(query.R.U("requestmemorizedtransactions")))
				{
					memorized = Pcg.L(query.R.U("requestmemorizedtransactions"), false);
				}
				WriteCriteria(output, search.E, search.s, search.t, memorized, search.O);
				criteria.ac(output);
			}
			if (criteria.g() > 0)
			{
				result = string.Concat("    <platformSearch:criteria>\r\n", criteria, "    </platformSearch:criteria>\r\n");
			}
			return result;
		}

		/// <summary>
		/// Maps a metadata searchname to a type code by suffix. Order matters because the suffixes
		/// overlap: "XTransactionSearchAdvanced" must be tested before "XSearchAdvanced". Examples:
		/// "XSearchAdvanced" gives AdvancedSearch, "XSearch" gives StandardSearch, "XSearchBasic"
		/// gives BasicSearch, and exactly "GetAll" gives GetAllSearch. Anything else returns
		/// defaultType.
		/// </summary>
		private int GetSearchType(string searchName, int defaultType)
		{
			int searchType = defaultType;
			if (!Pcg.IY(searchName))
			{
				if (searchName.EndsWith("TransactionSearchAdvanced"))
				{
					searchType = TransactionAdvancedSearch;
				}
				else 
				{
					if (searchName.EndsWith("ItemSearchAdvanced"))
					{
						searchType = ItemAdvancedSearch;
					}
					else 
					{
						if (searchName.EndsWith("SearchAdvanced"))
						{
							searchType = AdvancedSearch;
						}
						else 
						{
							if (searchName.EndsWith("Search"))
							{
								searchType = StandardSearch;
							}
							else 
							{
								if (searchName.EndsWith("SearchBasic"))
								{
									searchType = BasicSearch;
								}
								else 
								{
									if (searchName.Equals("GetAll"))
									{
										searchType = GetAllSearch;
									}
								}
							}
						}
					}
				}
			}
			return searchType;
		}

		/// <summary>
		/// Seeds criteria implied by the table metadata. Transaction and item advanced searches get
		/// an anyOf type enum holding the table's searchtype. Item searches also get costingMethod
		/// values, without duplicates, and a subType value. A custom record FROM table gets a
		/// recType RecordRef holding its internalid. Existing entries are reused, so a second call
		/// adds values to the same cn.
		/// </summary>
		private void AddDefaultCriteria(SortedDictionary<string, cn> fields, int searchType, PbT table, sj query)
		{
			if (searchType == TransactionAdvancedSearch || searchType == ItemAdvancedSearch)
			{
				if (!Pcg.IY(table.Gz("searchtype")))
				{
					cn typeField = null;
					if (fields.ContainsKey("type"))
					{
						typeField = fields["type"];
					}
					else 
					{
						// Created with the anyOf operator, so a later multi-select comparison on
						// the same key that maps to noneOf is rejected by AddCriterion as two
						// different operators.
						typeField = new cn("type", "SearchEnumMultiSelectField", "anyOf");
						fields.Add("type", typeField);
					}
					typeField.Values.Add(table.Gz("searchtype"));
					if (searchType == ItemAdvancedSearch)
					{
						if (!Pcg.IY(table.Gz("costingmethod")))
						{
							cn costingField = null;
							if (fields.ContainsKey("costingMethod"))
							{
								costingField = fields["costingMethod"];
							}
							else 
							{
								costingField = new cn("costingMethod", "SearchEnumMultiSelectField", "anyOf");
								fields.Add("costingMethod", costingField);
							}
							// Each element of the Pcg.aP result for ',' is added only if
							// costingField does not already hold it.
							string[] methods = Pcg.aP(table.Gz("costingmethod"), ',');
							for (int index = 0; index < methods.Length; index++)
							{
								if (costingField.Values.Contains(methods[index]) == false)
								{
									costingField.Values.Add(methods[index]);
								}
							}
						}
						if (!Pcg.IY(table.Gz("subtype")))
						{
							cn subTypeField = null;
							if (fields.ContainsKey("subType"))
							{
								subTypeField = fields["subType"];
							}
							else 
							{
								subTypeField = new cn("subType", "SearchEnumMultiSelectField", "anyOf");
								fields.Add("subType", subTypeField);
							}
							subTypeField.Values.Add(table.Gz("subtype"));
						}
					}
				}
			}
			bool isCustomTable = false;
			if (!Pcg.IY(table.Gz("iscustomtable")))
			{
				isCustomTable = Pcg.L(table.Gz("iscustomtable"), false);
			}
			// Compared with the FROM table's name, so joined custom tables get no recType
			// criterion.
			if (query.H.C().O.Equals(table.Gz("tablename")) && isCustomTable)
			{
				cn recordTypeField = null;
				if (fields.ContainsKey("recType"))
				{
					recordTypeField = fields["recType"];
				}
				else 
				{
					recordTypeField = new cn("recType", "RecordRef", "");
					fields.Add("recType", recordTypeField);
				}
				recordTypeField.InternalIds.Add(table.Gz("internalid"));
			}
		}

		/// <summary>
		/// Merges one WHERE tree into the field maps. For an rm node it recurses into S and then A
		/// without reading the node's own connector, so both children land in the same maps. For a
		/// comparison it resolves aliases and metadata, then derives the field type, the target map
		/// and a record-reference attribute. It then validates the value, picks the operator and
		/// stores the value. Two operators on one scalar number or date field become a between or
		/// within range.
		/// </summary>
		private void AddCriterion(rv criterion, SortedDictionary<string, cn> fields, SortedDictionary<string, cn> customFields, PHn<TD> parameters, PHn<PbT> columns, PHn<rY> selectColumns)
		{
			if (criterion is rm)
			{
				rm logical = (rm)criterion;
				if (logical.S != null)
				{
					this.AddCriterion(logical.S, fields, customFields, parameters, columns, selectColumns);
				}
				if (logical.A != null)
				{
					this.AddCriterion(logical.A, fields, customFields, parameters, columns, selectColumns);
				}
			}
			else 
			{
				rj comparison = (rj)criterion;
				string columnName = comparison.y.J;
				// A select item whose f matches the criterion's column, ignoring case, supplies
				// its a as the column name. The loop does not stop at a match, so the last match
				// wins; function items are skipped.
				foreach (rY column in selectColumns)
				{
					if (column is mO)
					{
					}
					else 
					{
						if (column.f.ToLower().Equals(columnName.ToLower()))
						{
							columnName = column.a;
						}
					}
				}
				// Applies the same prefix handling as for selected columns: when the first dot is
				// not the first character, the name goes to PHX.W starting just past that dot.
				if (columnName.IndexOf('.') > 0)
				{
					columnName = PHX.W(columnName, columnName.IndexOf('.') + 1);
				}
				string fieldType = "";
				bool isCustom = false;
				// The first metadata row whose ColumnName matches through PHX.d decides
				// everything. A custom column switches to internalcolumnname; any other switches
				// to criteriacolumnname when present. The row's criteriatype becomes the field
				// type. With no match, fieldType stays the empty string.
				foreach (PbT column in columns)
				{
					if (column.Gz("ColumnName") != null && PHX.d(columnName, column.Gz("ColumnName")))
					{
						isCustom = Pcg.L(column.Gz("iscustom"), false);
						if (isCustom)
						{
							columnName = column.Gz("internalcolumnname");
						}
						else 
						{
							if (column.Gz("criteriacolumnname") != null)
							{
								columnName = column.Gz("criteriacolumnname");
							}
						}
						fieldType = column.Gz("criteriatype");
						break;
					}
				}
				string attribute = "";
				SortedDictionary<string, cn> target;
				// Custom fields are kept in customFields under a lowercase name. For multi-select
				// custom fields, a trailing .internalid or .externalid (11 characters) or .typeid
				// (7 characters) selects the attribute and is cut off through PHX.e. Without such
				// a suffix the attribute is name.
				if (isCustom)
				{
					columnName = columnName.ToLower();
					target = customFields;
					if (PHX.d(fieldType, "SearchMultiSelectCustomField"))
					{
						if (columnName.ToLower().EndsWith(".internalid"))
						{
							columnName = PHX.e(columnName, 0, columnName.Length - 11);
							attribute = "internalid";
						}
						else 
						{
							if (columnName.ToLower().EndsWith(".externalid"))
							{
								columnName = PHX.e(columnName, 0, columnName.Length - 11);
								attribute = "externalid";
							}
							else 
							{
								if (columnName.ToLower().EndsWith(".typeid"))
								{
									columnName = PHX.e(columnName, 0, columnName.Length - 7);
									attribute = "typeid";
								}
								else 
								{
									attribute = "name";
								}
							}
						}
					}
				}
				else 
				{
					// For a standard field, text after a comma and then text after a dot are
					// appended to attribute and cut from the name. For "entity.externalId" the dot
					// is at 6, so attribute gets PHX.W from 7 and the name becomes PHX.e up to 6.
					// With neither character present, the attribute defaults to internalId.
					target = fields;
					if (columnName.IndexOf(',') > 0)
					{
						attribute += PHX.W(columnName, columnName.IndexOf(',') + 1);
						columnName = PHX.e(columnName, 0, columnName.IndexOf(','));
					}
					if (columnName.IndexOf('.') > 0)
					{
						attribute += PHX.W(columnName, columnName.IndexOf('.') + 1);
						columnName = PHX.e(columnName, 0, columnName.IndexOf('.'));
					}
					if (attribute.Equals(""))
					{
						attribute = "internalId";
					}
				}
				// A comparison whose column had no metadata, or whose resolved name fails the
				// Pcg.IY test, is left out without an error.
				if (Pcg.IY(fieldType) == true || Pcg.IY(columnName) == true)
				{
					return;
				}
				cn field = null;
				// Boolean and string fields take a single value, so a second comparison on the
				// same key is an error. Other types reuse the existing cn.
				if (target.ContainsKey(columnName.ToLower()))
				{
					if (PHX.d(fieldType, "SearchBooleanField") || PHX.d(fieldType, "SearchStringField"))
					{
						throw PrL.X("NetSuiteProviderQueryValidation", "The column {0} can only have one value specified in the criteria.", new object[]{
							columnName
						});
					}
					field = target[columnName.ToLower()];
				}
				else 
				{
					field = new cn();
				}
				string value = "";
				// A parameterised value (J.I() is true) is looked up in the parameters by J.J and
				// concatenated into a string. A missing parameter or a null value leaves the empty
				// string, which ValidateValue rejects for number and date fields.
				if (comparison.J.I() && parameters != null)
				{
					TD parameter = sZ.g(parameters, comparison.J.J);
					if (parameter != null && parameter.k != null)
					{
						value = string.Concat(parameter.k);
					}
				}
				else 
				{
					value = comparison.J.J;
				}
				if (comparison.H != null)
				{
					throw PrL.X("NetSuiteProviderQueryValidation", "Functions can not be used to filter results at this time.", new object[0]);
				}
				// For IN with an mT list, every element is validated; otherwise the single value
				// is validated.
				if (comparison.J is mT && comparison.K.ToUpper().Equals("IN")) 
				{
					mT list = (mT)comparison.J;
					for (int index = 0; index < list.e(); index++)
					{
						ValidateValue(fieldType, list.U(index).J);
					}
				}
				else 
				{
					ValidateValue(fieldType, value);
				}
				if (Pcg.IY(field.Name))
				{
					field.Name = columnName;
				}
				// The operator is chosen before the % trimming below, because GetSearchOperator
				// reads the % positions. "abc%" gives startsWith, while "%abc%" and "%abc" give
				// contains.
				string searchOperator = GetSearchOperator(fieldType, comparison.K.ToUpper(), value, field.Name);
				field.FieldType = fieldType;
				// A leading and a trailing % are removed for LIKE and NOT LIKE. A value that is
				// just "%" is kept, because each cut needs Length > 1.
				if (comparison.K.ToUpper().Equals("LIKE") || comparison.K.ToUpper().Equals("NOT LIKE"))
				{
					if (value.IndexOf('%') == 0 && value.Length > 1)
					{
						value = PHX.W(value, 1);
					}
					if (value.LastIndexOf('%') == value.Length - 1 && value.Length > 1)
					{
						value = PHX.e(value, 0, value.Length - 1);
					}
				}
				// Multi-select fields keep one operator for all of their values and collect many
				// values. Enum types store them in Values; record references store them in the id
				// list named by attribute. An unknown attribute is rejected.
				if (PHX.d(fieldType, "SearchEnumMultiSelectField") || PHX.d(fieldType, "SearchMultiSelectField") || PHX.d(fieldType, "SearchEnumMultiSelectCustomField") || PHX.d(fieldType, "SearchMultiSelectCustomField"))
				{
					if (!Pcg.IY(field.Operator) && !field.Operator.Equals(searchOperator))
					{
						throw PrL.X("NetSuiteProviderQueryValidation", "Found two different operators when querying for {0}. All of the operators for values of {0} must be the same.", new object[]{
							columnName
						});
					}
					field.Operator = searchOperator;
					if (fieldType.Equals("SearchEnumMultiSelectField") || PHX.d(fieldType, "SearchEnumMultiSelectCustomField"))
					{
						if (comparison.J is mT) 
						{
							mT list = (mT)comparison.J;
							for (int index = 0; index < list.e(); index++)
							{
								field.Values.Add(list.U(index).J);
							}
						}
						else 
						{
							field.Values.Add(value);
						}
					}
					else 
					{
						if (comparison.J is mT) 
						{
							mT list = (mT)comparison.J;
							for (int index = 0; index < list.e(); index++)
							{
								if (PHX.d(attribute, "internalId"))
								{
									field.InternalIds.Add(list.U(index).J);
								}
								else 
								{
									if (PHX.d(attribute, "externalId"))
									{
										field.ExternalIds.Add(list.U(index).J);
									}
									else 
									{
										if (PHX.d(attribute, "type") || PHX.d(attribute, "typeId"))
										{
											field.TypeIds.Add(list.U(index).J);
										}
										else 
										{
											if (PHX.d(attribute, "name"))
											{
												field.Names.Add(list.U(index).J);
											}
											else 
											{
												throw PrL.X("NetSuiteProviderQueryValidation", "Unknown attribute or element {0} specified for the record reference {1}.", new object[]{
													attribute,
													columnName
												});
											}
										}
									}
								}
							}
						}
						else 
						{
							if (PHX.d(attribute, "internalId"))
							{
								field.InternalIds.Add(value);
							}
							else 
							{
								if (PHX.d(attribute, "externalId"))
								{
									field.ExternalIds.Add(value);
								}
								else 
								{
									if (PHX.d(attribute, "type") || PHX.d(attribute, "typeId"))
									{
										field.TypeIds.Add(value);
									}
									else 
									{
										if (PHX.d(attribute, "name"))
										{
											field.Names.Add(value);
										}
										else 
										{
											throw PrL.X("NetSuiteProviderQueryValidation", "Unknown attribute or element {0} specified for the record reference {1}.", new object[]{
												attribute,
												columnName
											});
										}
									}
								}
							}
						}
					}
				}
				else 
				{
					// Scalar fields take at most two comparisons. The first fills Operator and the
					// second fills SecondOperator, and each adds one entry to Values in that
					// order.
					if (Pcg.IY(field.Operator))
					{
						field.Operator = searchOperator;
						field.Values.Add(value);
					}
					else 
					{
						if (Pcg.IY(field.SecondOperator))
						{
							field.SecondOperator = searchOperator;
							field.Values.Add(value);
						}
						else 
						{
							throw PrL.X("NetSuiteProviderQueryValidation", "At most only two criteria may be specified for {0}.", new object[]{
								columnName
							});
						}
					}
				}
				// Two comparisons on a number field must form a range; the operator becomes
				// between and the values are ordered by double.Parse. For "> 10" then "< 5", the
				// values [10, 5] give low 10 > high 5, so k is called with 5 for index 0 and 10
				// for index 1. Date fields do the same with within, comparing through Pcg.ax. Any
				// other operator pair is rejected.
				if (Pcg.IY(field.SecondOperator) == false)
				{
					if (PHX.d(fieldType, "SearchLongField") || PHX.d(fieldType, "SearchLongCustomField") || PHX.d(fieldType, "SearchTextNumberField") || PHX.d(fieldType, "SearchTextNumberCustomField") || PHX.d(fieldType, "SearchDoubleField") || PHX.d(fieldType, "SearchDoubleCustomField"))
					{
						if (((field.Operator.Equals("greaterThan") || field.Operator.Equals("greaterThanOrEqualTo")) && (field.SecondOperator.Equals("lessThan") || field.SecondOperator.Equals("lessThanOrEqualTo"))) || ((field.Operator.Equals("lessThan") || field.Operator.Equals("lessThanOrEqualTo")) && (field.SecondOperator.Equals("greaterThan") || field.SecondOperator.Equals("greaterThanOrEqualTo"))))
						{
							field.Operator = "between";
							double low = double.Parse((string)field.Values.W(0)),
							high = double.Parse((string)field.Values.W(1));
							if (low > high)
							{
								field.Values.k(high + "", 0);
								field.Values.k(low + "", 1);
							}
						}
						else 
						{
							throw PrL.X("NetSuiteProviderQueryValidation", "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", new object[]{
								columnName
							});
						}
					}
					else 
					{
						if (PHX.d(fieldType, "SearchDateField") || PHX.d(fieldType, "SearchDateCustomField"))
						{
							if (((field.Operator.Equals("after") || field.Operator.Equals("onOrAfter")) && (field.SecondOperator.Equals("before") || field.SecondOperator.Equals("onOrBefore"))) || ((field.Operator.Equals("before") || field.Operator.Equals("onOrBefore")) && (field.SecondOperator.Equals("after") || field.SecondOperator.Equals("onOrAfter"))))
							{
								field.Operator = "within";
								string first = (string)field.Values.W(0),
								second = (string)field.Values.W(1);
								Pcw firstDate = Pcw.S(first).T(),
								secondDate = Pcw.S(second).T();
								if (Pcg.ax(firstDate.dT(), secondDate.dT()) > 0)
								{
									field.Values.k(second, 0);
									field.Values.k(first, 1);
								}
							}
							else 
							{
								throw PrL.X("NetSuiteProviderQueryValidation", "Unable to convert the specified multiple criteria for the {0}. The operators must indicate a valid range.", new object[]{
									columnName
								});
							}
						}
					}
				}
				// A new cn is registered only here, so a comparison on a new key that throws
				// earlier leaves no entry behind. Existing entries are changed in place above.
				if (target.ContainsKey(columnName.ToLower()) == false)
				{
					target.Add(columnName.ToLower(), field);
				}
			}
		}

		/// <summary>
		/// Handles GetAll criteria. After alias resolution, only comparisons on internalid (in any
		/// case) are kept, and their values are gathered into the InternalIds of the internalid
		/// entry. All other comparisons are ignored without error.
		/// </summary>
		private void AddGetAllCriterion(rv criterion, SortedDictionary<string, cn> fields, PHn<TD> parameters, PHn<rY> selectColumns)
		{
			if (criterion is rm)
			{
				rm logical = (rm)criterion;
				if (logical.S != null)
				{
					AddGetAllCriterion(logical.S, fields, parameters, selectColumns);
				}
				if (logical.A != null)
				{
					AddGetAllCriterion(logical.A, fields, parameters, selectColumns);
				}
			}
			else 
			{
				rj comparison = (rj)criterion;
				string columnName = comparison.y.J;
				foreach (rY column in selectColumns)
				{
					if (column is mO)
					{
					}
					else 
					{
						if (column.f.ToLower().Equals(columnName.ToLower()))
						{
							columnName = column.a;
						}
					}
				}
				if (columnName.ToLower().Equals("internalid"))
				{
					string value = "";
					if (comparison.J.I() && parameters != null)
					{
						TD parameter = sZ.g(parameters, comparison.J.J);
						if (parameter != null && parameter.k != null)
						{
							value = string.Concat(parameter.k);
						}
					}
					else 
					{
						value = comparison.J.J;
					}
					cn field = null;
					if (fields.ContainsKey("internalid"))
					{
						field = fields["internalid"];
					}
					else 
					{
						field = new cn();
						fields.Add("internalid", field);
					}
					field.InternalIds.Add(value);
				}
			}
		}

		/// <summary>
		/// Reads the GetDeleted bounds from the WHERE tree. For an rm node the S side is walked
		/// first, then the connector is checked (mH.S is rejected, mH.J passes), then the A side.
		/// Every comparison must be on lastModifiedDate or lastModified with &lt;, &gt;, &lt;= or
		/// &gt;=; anything else throws. For the comparisons lastModifiedDate &gt; p1 and
		/// lastModifiedDate &lt; p2, p1 gives deletedStart and p2 gives deletedEnd. A later
		/// comparison in the same direction overwrites an earlier one.
		/// </summary>
		private void ReadDeletedRange(rv criterion, PHn<TD> parameters, PHn<PbT> columns)
		{
			if (criterion == null)
			{
				return;
			}
			if (criterion is rm)
			{
				rm logical = (rm)criterion;
				this.ReadDeletedRange(logical.S, parameters, columns);
				switch (logical.l)
				{
					case mH.J:
						{
						}break;
					case mH.S:
						{
							throw PrL.X("NetSuiteProviderQueryValidation", "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", new object[0]);
						}
				}
				this.ReadDeletedRange(logical.A, parameters, columns);
			}
			else 
			{
				rj comparison = (rj)criterion;
				string columnName = comparison.y.J,
				op = comparison.K.ToUpper(),
				value = comparison.J.J;
				if ((PHX.d(columnName, "lastModifiedDate") || PHX.d(columnName, "lastModified")) && (op.Equals("<") || op.Equals(">") || op.Equals("<=") || op.Equals(">=")))
				{
					if (comparison.J.I() && parameters != null)
					{
						TD parameter = sZ.g(parameters, comparison.J.J);
						if (parameter != null && parameter.k != null)
						{
							value = parameter.k.ToString();
						}
					}
					string date = "";
					// A value that Pcw.U cannot parse is swallowed and stores the empty string.
					// That makes GetNetsuiteValue walk the tree again on the next request.
					try
					{
						Pcw parsed = Pcw.U(value, false, true);
						date = parsed.Dn("");
					}
					catch (Exception)
					{
					}
					if (op.Equals("<") || op.Equals("<="))
					{
						this.deletedEnd = date;
					}
					if (op.Equals(">") || op.Equals(">="))
					{
						this.deletedStart = date;
					}
				}
				else 
				{
					throw PrL.X("NetSuiteProviderQueryValidation", "GetDeleted query must be of the form: GETDELETED FROM TABLE WHERE lastModifiedDate > DateTime and lastModifiedDate < DateTime;", new object[0]);
				}
			}
		}

		/// <summary>
		/// Serialises one search's criteria. Fields are written in key order, followed by the
		/// custom fields inside one customFieldList. The opening tag is written only while
		/// output.g() is 0 and only for the advanced and standard types, with a memorized element
		/// for transaction advanced searches. The closing tag follows whenever anything was
		/// written.
		/// </summary>
		private void WriteCriteria(PHU output, SortedDictionary<string, cn> fields, SortedDictionary<string, cn> customFields, int searchType, bool memorized, string searchName)
		{
			SortedDictionary<string, cn>.Enumerator entries = fields.GetEnumerator();
			while (entries.MoveNext())
			{
				string key = entries.Current.Key;
				cn field = fields[key];
				string fieldType = field.FieldType;
				if (output.g() == 0)
				{
					if (searchType == AdvancedSearch || searchType == TransactionAdvancedSearch || searchType == ItemAdvancedSearch || searchType == StandardSearch)
					{
						output.ac(string.Format("      <platformSearch:{0}>\r\n", searchName));
						if (searchType == TransactionAdvancedSearch)
						{
							output.ac("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" + (memorized ? "true" : "false") + "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
						}
					}
				}
				// Boolean fields have no operator attribute. RecordRef fields write their own
				// element per value further down.
				if (PHX.d(fieldType, "SearchBooleanField"))
				{
					output.ac(string.Format("        <platformCommon:{0}>\r\n", field.Name));
				}
				else 
				{
					if (PHX.d(fieldType, "RecordRef") == false)
					{
						output.ac(string.Format("        <platformCommon:{0} platformCommon:operator=\"{1}\">\r\n", field.Name, field.Operator));
					}
				}
				// Boolean, string and enum multi-select fields write one searchValue per entry in
				// Values.
				if (PHX.d(fieldType, "SearchBooleanField") || PHX.d(fieldType, "SearchStringField") || PHX.d(fieldType, "SearchEnumMultiSelectField"))
				{
					for (int index = 0; index < field.Values.e(); index++)
					{
						output.ac(string.Format("          <platformCore:searchValue>{0}</platformCore:searchValue>\r\n", Pcg.IS((string)field.Values.W(index))));
					}
				}
				else 
				{
					// Multi-select record references pair up the four id lists by position. With
					// InternalIds [1, 2] and Names [x], count is 2: one searchValue carries
					// internalId 1 and name x, and another carries internalId 2 only.
					if (PHX.d(fieldType, "SearchMultiSelectField"))
					{
						int count = field.ExternalIds.e() > field.InternalIds.e() ? field.ExternalIds.e() : field.InternalIds.e();
						count = count > field.TypeIds.e() ? count : field.TypeIds.e();
						count = count > field.Names.e() ? count : field.Names.e();
						for (int index = 0; index < count; index++)
						{
							string internalId = field.InternalIds.e() > index ? "platformCore:internalId=\"" + Pcg.IS((string)field.InternalIds.W(index)) + "\" " : "",
							externalId = field.ExternalIds.e() > index ? "platformCore:externalId=\"" + Pcg.IS((string)field.ExternalIds.W(index)) + "\" " : "",
							type = field.TypeIds.e() > index ? "platformCore:type=\"platformCoreTyp:" + Pcg.IS((string)field.TypeIds.W(index)) + "\" " : "",
							name = field.Names.e() > index ? "<platformCore:name>" + Pcg.IS((string)field.Names.W(index)) + "</platformCore:name>" : "";
							output.ac(string.Format("            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n", internalId, externalId, type, name));
						}
					}
					else 
					{
						// RecordRef fields, such as the seeded recType, write one element per
						// position with the ids as attributes. The shared closing tag is written
						// once, after this chain.
						if (PHX.d(fieldType, "RecordRef"))
						{
							int count = field.ExternalIds.e() > field.InternalIds.e() ? field.ExternalIds.e() : field.InternalIds.e();
							count = count > field.TypeIds.e() ? count : field.TypeIds.e();
							count = count > field.Names.e() ? count : field.Names.e();
							for (int index = 0; index < count; index++)
							{
								string internalId = field.InternalIds.e() > index ? "platformCore:internalId=\"" + Pcg.IS((string)field.InternalIds.W(index)) + "\" " : "",
								externalId = field.ExternalIds.e() > index ? "platformCore:externalId=\"" + Pcg.IS((string)field.ExternalIds.W(index)) + "\" " : "",
								type = field.TypeIds.e() > index ? "platformCore:type=\"platformCoreTyp:" + Pcg.IS((string)field.TypeIds.W(index)) + "\" " : "",
								name = field.Names.e() > index ? "<platformCore:name>" + Pcg.IS((string)field.Names.W(index)) + "</platformCore:name>" : "";
								output.ac(string.Format("        <platformCommon:{0} {1}{2}{3}>{4}", field.Name, internalId, externalId, type, name ));
							}
						}
						else 
						{
							// Scalar fields carry one or two values; more than two throws. A
							// second value is written with a 2 suffix, so a between range gives
							// searchValue and then searchValue2.
							if (field.Values.e() > 2)
							{
								throw new PcK("There cannot be more than two values specified for " + field.Name);
							}
							for (int index = 0; index < field.Values.e(); index++)
							{
								string value = (string)field.Values.W(index);
								// A value that fails the Pcg.IY test or equals NULL is omitted for
								// the empty and notEmpty operators, which take no value.
								if (Pcg.IY(value) || value.Equals("NULL"))
								{
									if (field.Operator.Equals("empty") || field.Operator.Equals("notEmpty"))
									{
										continue;
									}
								}
								bool predefined = false;
								// Dates are normalised by FormatSearchDate. A predefined keyword
								// comes back prefixed with "predef=" (7 characters); the prefix is
								// cut off and the keyword is written as predefinedSearchValue.
								if (PHX.d(fieldType, "SearchDateField"))
								{
									value = FormatSearchDate(value);
									if (value.StartsWith("predef="))
									{
										value = PHX.W(value, 7);
										predefined = true;
									}
								}
								output.ac(string.Format("          <platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>{1}</platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>\r\n", (index > 0 ? "" + (index + 1) : ""), Pcg.IS(value)));
							}
						}
					}
				}
				output.ac(string.Format("        </platformCommon:{0}>\r\n", field.Name));
			}
			// Custom fields follow the standard ones in the same element. The opening search tag
			// is still written here if no standard field produced it.
			entries = customFields.GetEnumerator();
			int customCount = 0;
			while (entries.MoveNext())
			{
				string key = entries.Current.Key;
				cn field = customFields[key];
				if (output.g() == 0)
				{
					if (searchType == AdvancedSearch || searchType == TransactionAdvancedSearch || searchType == ItemAdvancedSearch || searchType == StandardSearch)
					{
						output.ac(string.Format("      <platformSearch:{0}>\r\n", searchName));
						if (searchType == TransactionAdvancedSearch)
						{
							output.ac("        <platformCommon:memorized>\r\n          <platformCore:searchValue>" + (memorized ? "true" : "false") + "</platformCore:searchValue>\r\n        </platformCommon:memorized>\r\n");
						}
					}
				}
				string fieldType = field.FieldType;
				if (customCount == 0)
				{
					output.ac("        <platformCommon:customFieldList>\r\n");
				}
				// A custom field puts field.Name in internalId and its cn field type in xsi:type;
				// boolean custom fields have no operator attribute.
				if (PHX.d(fieldType, "SearchBooleanCustomField"))
				{
					output.ac(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\">\r\n", field.Name, field.FieldType));
				}
				else 
				{
					output.ac(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\" platformCommon:operator=\"{2}\">\r\n", field.Name, field.FieldType, field.Operator));
				}
				if (PHX.d(fieldType, "SearchBooleanCustomField") || PHX.d(fieldType, "SearchStringCustomField") || PHX.d(fieldType, "SearchEnumMultiSelectCustomField"))
				{
					for (int index = 0; index < field.Values.e(); index++)
					{
						output.ac(string.Format("            <platformCore:searchValue>{0}</platformCore:searchValue>\r\n", Pcg.IS((string)field.Values.W(index))));
					}
				}
				else 
				{
					// Pairs the id lists by position as for standard multi-select fields, but
					// writes a typeId attribute and a value element instead of type and name.
					if (PHX.d(fieldType, "SearchMultiSelectCustomField"))
					{
						int count = field.ExternalIds.e() > field.InternalIds.e() ? field.ExternalIds.e() : field.InternalIds.e();
						count = count > field.TypeIds.e() ? count : field.TypeIds.e();
						count = count > field.Names.e() ? count : field.Names.e();
						for (int index = 0; index < count; index++)
						{
							string internalId = field.InternalIds.e() > index ? "platformCore:internalId=\"" + Pcg.IS((string)field.InternalIds.W(index)) + "\" " : "",
							externalId = field.ExternalIds.e() > index ? "platformCore:externalId=\"" + Pcg.IS((string)field.ExternalIds.W(index)) + "\" " : "",
							type = field.TypeIds.e() > index ? "platformCore:typeId=\"" + Pcg.IS((string)field.TypeIds.W(index)) + "\" " : "",
							name = field.Names.e() > index ? "<platformCore:value>" + Pcg.IS((string)field.Names.W(index)) + "</platformCore:value>" : "";
							output.ac(string.Format("            <platformCore:searchValue {0}{1}{2}>{3}</platformCore:searchValue>\r\n", internalId, externalId, type, name));
						}
					}
					else 
					{
						if (field.Values.e() > 2)
						{
							throw new PcK("There cannot be more than two values specified for " + field.Name);
						}
						for (int index = 0; index < field.Values.e(); index++)
						{
							string value = (string)field.Values.W(index);
							if (Pcg.IY(value) || value.Equals("NULL"))
							{
								if (field.Operator.Equals("empty") || field.Operator.Equals("notEmpty"))
								{
									continue;
								}
							}
							bool predefined = false;
							if (PHX.d(fieldType, "SearchDateCustomField"))
							{
								value = FormatSearchDate(value);
								if (value.StartsWith("predef="))
								{
									value = PHX.W(value, 7);
									predefined = true;
								}
							}
							output.ac(string.Format("            <platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>{1}</platformCore:" + (predefined ? "predefinedSearchValue" : "searchValue") + "{0}>\r\n", (index > 0 ? "" + (index + 1) : ""), Pcg.IS(value)));
						}
					}
				}
				output.ac(string.Format("          </platformCore:customField>\r\n", field.Name));
				customCount++;
			}
			// The list is closed once, after the last custom field.
			if (customCount > 0)
			{
				output.ac("        </platformCommon:customFieldList>\r\n");
			}
			if (output.g() > 0)
			{
				output.ac(string.Format("      </platformSearch:{0}>\r\n", searchName));
			}
		}

		/// <summary>
		/// Rejects values that fail the Pcg.IY test for number and date field types; all other
		/// types accept them.
		/// </summary>
		private static void ValidateValue(string fieldType, string value)
		{
			if (PHX.d(fieldType, "SearchLongField") || PHX.d(fieldType, "SearchTextNumberField") || PHX.d(fieldType, "SearchDoubleField") || PHX.d(fieldType, "SearchLongCustomField") || PHX.d(fieldType, "SearchDoubleCustomField"))
			{
				if (Pcg.IY(value))
				{
					throw new PcK("Cannot filter on an empty number.");
				}
			}
			if (fieldType.Equals("SearchDateField") || fieldType.Equals("SearchDateCustomField"))
			{
				if (Pcg.IY(value))
				{
					throw new PcK("Cannot filter on an empty DateTime.");
				}
			}
		}

		/// <summary>
		/// Turns a criteria value into search date text. If the value starts with a letter strictly
		/// inside a–z or A–Z (the end letters a, z, A and Z do not qualify), it is first matched
		/// without case against predefinedSearchDates. A match returns "predef=" plus the list's
		/// own spelling. Anything else is parsed by Pcw.S(...).T() and formatted with DateFormat
		/// plus a Z. Input that fails the Pcg.IY test gives the empty string.
		/// </summary>
		private string FormatSearchDate(string value)
		{
			string result = "";
			if (!Pcg.IY(value))
			{
				char first = value[0];
				if ((first > 'a' && first < 'z') || (first > 'A' && first < 'Z'))
				{
					string lower = value.ToLower();
					for (int index = 0; index < predefinedSearchDates.e(); index++)
					{
						if (lower.Equals(((string)predefinedSearchDates.W(index)).ToLower()))
						{
							result = "predef=" + (string)predefinedSearchDates.W(index);
							break;
						}
					}
				}
				if (result.Equals(""))
				{
					Pcw date = Pcw.S(value).T();
					result = date.Dn(DateFormat) + "Z";
				}
			}
			return result;
		}

		/// <summary>
		/// Maps an uppercased SQL-style operator to a search operator for the given field type. The
		/// IN operator is rejected for string, number and date types. The value is consulted only
		/// to detect NULL, the empty string and % positions.
		/// </summary>
		private static string GetSearchOperator(string fieldType, string op, string value, string columnName)
		{
			string result = "";
			op = op.ToUpper();
			if (PHX.d(fieldType, "SearchStringField") || PHX.d(fieldType, "SearchStringCustomField"))
			{
				if (op.Equals("LIKE"))
				{
					result = "contains";
					// startsWith needs the last % at the end and the first % not at the start.
					// "abc%" gives startsWith; "%abc%" gives contains.
					if (value.LastIndexOf('%') == value.Length - 1 && value.IndexOf('%') != 0)
					{
						result = "startsWith";
					}
				}
				else 
				{
					if (op.Equals("NOT LIKE"))
					{
						result = "doesNotContain";
						if (value.LastIndexOf('%') == value.Length - 1 && value.IndexOf('%') != 0)
						{
							result = "doesNotStartWith";
						}
					}
					else 
					{
						// IS NULL and = '' both mean empty for strings; IS NOT NULL and <> or !=
						// with '' mean notEmpty.
						if ((op.Equals("IS") && PHX.d(value, "NULL")) || (op.Equals("=") && value.Equals("")))
						{
							result = "empty";
						}
						else 
						{
							if (op.Equals("IS") || op.Equals("="))
							{
								result = "is";
							}
							else 
							{
								if ((op.Equals("IS NOT") && PHX.d(value, "NULL")) || ((op.Equals("<>") || op.Equals("!=")) && value.Equals("")))
								{
									result = "notEmpty";
								}
								else 
								{
									if (op.Equals("IS NOT") || op.Equals("<>") || op.Equals("!="))
									{
										result = "isNot";
									}
									else 
									{
										if (op.Equals("IN"))
										{
											throw new PcK("The IN operator is not supported for the column " + columnName + ".");
										}
										// Any other operator, such as <, falls back to is.
										result = "is";
									}
								}
							}
						}
					}
				}
			}
			else 
			{
				if (PHX.d(fieldType, "SearchLongField") || PHX.d(fieldType, "SearchTextNumberField") || PHX.d(fieldType, "SearchDoubleField") || PHX.d(fieldType, "SearchLongCustomField") || PHX.d(fieldType, "SearchDoubleCustomField"))
				{
					// For number types, = '' and IS NULL give empty; unrecognised operators fall
					// back to equalTo.
					if ((op.Equals("=") && value.Equals("")) || (op.Equals("IS") && PHX.d(value, "NULL")))
					{
						result = "empty";
					}
					else 
					{
						if (((op.Equals("<>") || op.Equals("!=")) && value.Equals("")) || (op.Equals("IS NOT") && PHX.d(value, "NULL")))
						{
							result = "notEmpty";
						}
						else 
						{
							if (op.Equals("="))
							{
								result = "equalTo";
							}
							else 
							{
								if (op.Equals("<>") || op.Equals("!="))
								{
									result = "notEqualTo";
								}
								else 
								{
									if (op.Equals(">"))
									{
										result = "greaterThan";
									}
									else 
									{
										if (op.Equals(">="))
										{
											result = "greaterThanOrEqualTo";
										}
										else 
										{
											if (op.Equals("<"))
											{
												result = "lessThan";
											}
											else 
											{
												if (op.Equals("<="))
												{
													result = "lessThanOrEqualTo";
												}
												else 
												{
													if (op.Equals("IN"))
													{
														throw new PcK("The IN operator is not supported for the column " + columnName + ".");
													}
													result = "equalTo";
												}
											}
										}
									}
								}
							}
						}
					}
				}
				else 
				{
					// Date types have no = '' form for empty; = maps to on, and unrecognised
					// operators also fall back to on.
					if (fieldType.Equals("SearchDateField") || fieldType.Equals("SearchDateCustomField"))
					{
						if (op.Equals("IS") && PHX.d(value, "NULL"))
						{
							result = "empty";
						}
						else 
						{
							if (op.Equals("IS NOT") && PHX.d(value, "NULL"))
							{
								result = "notEmpty";
							}
							else 
							{
								if (op.Equals(">"))
								{
									result = "after";
								}
								else 
								{
									if (op.Equals(">="))
									{
										result = "onOrAfter";
									}
									else 
									{
										if (op.Equals("<"))
										{
											result = "before";
										}
										else 
										{
											if (op.Equals("<="))
											{
												result = "onOrBefore";
											}
											else 
											{
												if (op.Equals("="))
												{
													result = "on";
												}
												else 
												{
													if (op.Equals("<>") || op.Equals("!="))
													{
														result = "notOn";
													}
													else 
													{
														if (op.Equals("IN"))
														{
															throw new PcK("The IN operator is not supported for the column " + columnName + ".");
														}
														result = "on";
													}
												}
											}
										}
									}
								}
							}
						}
					}
					else 
					{
						// For multi-select types, = and IN give anyOf; <>, != and NOT IN give
						// noneOf; everything else gives anyOf.
						if (fieldType.Equals("SearchEnumMultiSelectField") || fieldType.Equals("SearchMultiSelectField") || fieldType.Equals("SearchMultiSelectCustomField") || fieldType.Equals("SearchEnumMultiSelectCustomField"))
						{
							if (op.Equals("=") || op.Equals("IN"))
							{
								result = "anyOf";
							}
							else 
							{
								if (op.Equals("<>") || op.Equals("!=") || op.Equals("NOT IN"))
								{
									result = "noneOf";
								}
								else 
								{
									result = "anyOf";
								}
							}
						}
						else 
						{
							// Boolean types return the empty operator; every type not handled
							// above is rejected.
							if (!fieldType.Equals("SearchBooleanField") && !fieldType.Equals("SearchBooleanCustomField"))
							{
								throw new PcK("Fields of type " + fieldType + " may not currently be used as criteria for searching.");
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Emits one search element from the table's column metadata, in metadata order. A column
		/// goes in as a plain line when it has a search column, is not custom, is selected (an
		/// empty selection selects all) and its search column is not yet written. Selected custom
		/// columns go into a customFieldList written after the plain lines. A selected column that
		/// fits neither case throws when strict; otherwise output.e(0) is called and nothing more
		/// is written.
		/// </summary>
		private static void WriteColumns(PHU output, PHn<PbT> columns, PHn<string> selected, string recordType, string searchName, bool strict)
		{
			Pes added = new Pes();
			PHU customFields = new PHU();
			bool complete = true;
			foreach (PbT column in columns)
			{
				// added is keyed on the search column, so two metadata rows sharing one search
				// column produce only one line.
				if (!(Pcg.IY(column.Gz("searchcolumn")) || Pcg.L(column.Gz("iscustom"), false) || (selected.H() != 0 && selected.Contains(column.Gz("columnname").ToLower()) == false) || added.Contains(column.Gz("searchcolumn"))))
				{
					if (output.g() == 0)
					{
						output.ac(string.Concat("      <platformSearch:", searchName, ">\r\n"));
						output.ac(recordType);
					}
					output.ac(string.Format("        <platformCommon:{0}/>\r\n", column.Gz("searchcolumn")));
					added.Add(column.Gz("searchcolumn"));
				}
				else 
				{
					if (selected.Contains(column.Gz("columnname").ToLower()) && Pcg.L(column.Gz("iscustom"), false) && !added.Contains(column.Gz("searchcolumn")))
					{
						if (output.g() == 0)
						{
							output.ac(string.Concat("      <platformSearch:", searchName, ">\r\n"));
							output.ac(recordType);
						}
						string selectType = column.Gz("selecttype"),
						searchColumn = column.Gz("searchcolumn");
						// The list opens with its first custom column. The opening search tag and
						// recordType are written first if output was still empty.
						if (customFields.g() == 0)
						{
							customFields.ac("        <platformCommon:customFieldList>\r\n");
						}
						customFields.ac(string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n", searchColumn, selectType));
						added.Add(column.Gz("searchcolumn"));
					}
					else 
					{
						if (added.Contains(column.Gz("searchcolumn")))
						{
							continue;
						}
						else 
						{
							// Unselected columns are simply skipped; only a selected column
							// without a usable search column ends the loop.
							if (selected.Contains(column.Gz("columnname").ToLower()))
							{
								if (strict)
								{
									throw new PnT("500", "The column " + column.Gz("columnname") + " may not be selected in this type of query.");
								}
								complete = false;
								break;
							}
						}
					}
				}
			}
			if (complete)
			{
				if (customFields.g() > 0)
				{
					customFields.ac("        </platformCommon:customFieldList>\r\n");
				}
				output.ac(customFields.ToString());
				if (output.g() > 0)
				{
					output.ac(string.Concat("      </platformSearch:", searchName, ">\r\n"));
				}
			}
			else 
			{
				output.e(0);
			}
		}

		/// <summary>
		/// Join-table variant of WriteColumns. Instead of writing, it adds line text to the fields
		/// and customFields lists shared by every table of one search, skipping lines already
		/// present. It does not stop at an unselectable column: with record true, each such column
		/// is added to rejected as table.column, and at the end both lists are cleared.
		/// </summary>
		private static void CollectJoinColumns(PHn<PbT> columns, PHn<string> selected, string searchName, bool record, PHn<string> fields, PHn<string> customFields, PHU rejected, string tableName)
		{
			Pes added = new Pes();
			bool complete = true;
			foreach (PbT column in columns)
			{
				if (!(Pcg.IY(column.Gz("searchcolumn")) || Pcg.L(column.Gz("iscustom"), false) || (selected.H() != 0 && selected.Contains(column.Gz("columnname").ToLower()) == false) || added.Contains(column.Gz("searchcolumn"))))
				{
					string line = string.Format("        <platformCommon:{0}/>\r\n", column.Gz("searchcolumn"));
					if (fields.Contains(line) == false)
					{
						fields.Add(line);
					}
					added.Add(column.Gz("searchcolumn"));
				}
				else 
				{
					if (selected.Contains(column.Gz("columnname").ToLower()) && Pcg.L(column.Gz("iscustom"), false) && !added.Contains(column.Gz("searchcolumn")))
					{
						string selectType = column.Gz("selecttype"),
						searchColumn = column.Gz("searchcolumn"),
						line = string.Format("          <platformCore:customField platformCore:internalId=\"{0}\" xsi:type=\"platformCore:{1}\"/>\r\n", searchColumn, selectType);
						if (customFields.Contains(line) == false)
						{
							customFields.Add(line);
						}
						added.Add(column.Gz("searchcolumn"));
					}
					else 
					{
						if (added.Contains(column.Gz("searchcolumn")))
						{
							continue;
						}
						else 
						{
							if (selected.Contains(column.Gz("columnname").ToLower()))
							{
								if (record)
								{
									if (rejected.g() > 0)
									{
										rejected.ac(", ");
									}
									rejected.ac(tableName + "." + column.Gz("columnname"));
								}
								complete = false;
							}
						}
					}
				}
			}
			if (complete == false)
			{
				fields.Clear();
				customFields.Clear();
			}
		}

		/// <summary>
		/// Walks a function's U arguments and recurses into nested mO items. Each table-qualified
		/// rY argument is recorded under its M, with the same name normalisation as the join path;
		/// unqualified arguments are not recorded.
		/// </summary>
		private void CollectNestedJoinColumns(SortedDictionary<string, PHn<string>> tableColumns, mO function)
		{
			for (int index = 0; index < function.U.e(); index++)
			{
				if (function.U.W(index) is mO)
				{
					CollectNestedJoinColumns(tableColumns, (mO)function.U.W(index));
				}
				else 
				{
					if (function.U.W(index) is rY)
					{
						rY column = (rY)function.U.W(index);
						if (column.M != null)
						{
							if (tableColumns.ContainsKey(column.M) == false)
							{
								tableColumns.Add(column.M, new PHn<string>());
							}
							string name = column.a.ToLower();
							if (name.IndexOf('.') > 0)
							{
								name = PHX.W(name, name.IndexOf('.') + 1);
							}
							if (!name.Equals("*") && tableColumns[column.M].Contains(name) == false)
							{
								tableColumns[column.M].Add(name);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Assigns each comparison in the tree to one table. A side whose S is mm.B and whose name
		/// has a dot after its first character supplies PHX.e of the name up to that dot as its
		/// table. That table name is then replaced through the lowercase alias map when it is an
		/// alias. Different tables on both sides, or no table at all, leave the comparison
		/// unassigned; the same table on both sides is rejected.
		/// </summary>
		private void GroupCriteriaByTable(SortedDictionary<string, PHn<rj>> tableCriteria, rv criterion, SortedDictionary<string, string> aliases)
		{
			if (criterion is rm)
			{
				GroupCriteriaByTable(tableCriteria, ((rm)criterion).S, aliases);
				GroupCriteriaByTable(tableCriteria, ((rm)criterion).A, aliases);
			}
			else 
			{
				rj comparison = (rj)criterion;
				// Function calls on either side of a comparison are rejected.
				if (comparison.H != null || comparison.n != null)
				{
					throw new PcK("Functions may not be used to filter results at this time.");
				}
				string leftTable = "";
				if (comparison.y.S == mm.B)
				{
					string name = comparison.y.J;
					if (name.IndexOf('.') > 0)
					{
						leftTable = PHX.e(name, 0, name.IndexOf('.'));
					}
				}
				string rightTable = "";
				if (comparison.J.S == mm.B)
				{
					string name = comparison.J.J;
					if (name.IndexOf('.') > 0)
					{
						rightTable = PHX.e(name, 0, name.IndexOf('.'));
					}
				}
				string tableName = "";
				if (!leftTable.Equals("") && !rightTable.Equals(""))
				{
					if (PHX.d(leftTable, rightTable))
					{
						throw new PnT("500", "Unable to filter based on two criteria in the same table. This is not supported in the NetSuite Web API.");
					}
				}
				else 
				{
					if (leftTable.Equals("") && !rightTable.Equals(""))
					{
						if (aliases.ContainsKey(rightTable.ToLower()))
						{
							tableName = aliases[rightTable.ToLower()];
						}
						else 
						{
							tableName = rightTable;
						}
					}
					else 
					{
						if (!leftTable.Equals("") && rightTable.Equals(""))
						{
							if (aliases.ContainsKey(leftTable.ToLower()))
							{
								tableName = aliases[leftTable.ToLower()];
							}
							else 
							{
								tableName = leftTable;
							}
						}
					}
				}
				if (!tableName.Equals(""))
				{
					if (tableCriteria.ContainsKey(tableName) == false)
					{
						tableCriteria.Add(tableName, new PHn<rj>());
					}
					tableCriteria[tableName].Add(comparison);
				}
			}
		}

		/// <summary>
		/// Single-table counterpart: adds each table-qualified column argument found inside a
		/// function to selected once, lowercased and without its prefix. Unqualified arguments are
		/// not added.
		/// </summary>
		private void CollectNestedColumns(PHn<string> selected, mO function)
		{
			for (int index = 0; index < function.U.e(); index++)
			{
				if (function.U.W(index) is mO)
				{
					this.CollectNestedColumns(selected, (mO)function.U.W(index));
				}
				else 
				{
					if (function.U.W(index) is rY)
					{
						rY column = (rY)function.U.W(index);
						if (column.M != null)
						{
							string name = column.a.ToLower();
							if (name.IndexOf('.') > 0)
							{
								name = PHX.W(name, name.IndexOf('.') + 1);
							}
							if (!name.Equals("*") && selected.Contains(name) == false)
							{
								selected.Add(name);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the join list "main=basic,table=joinName,...", or returns "" when the query has
		/// no joins. typesColumn and namesColumn name parallel lists in the main table's metadata,
		/// read through Pcg.aP with ','. A join is matched by type table+suffix or by name
		/// table+"join", ignoring case, or for generic transaction and item types by the joined
		/// table's searchname. Strict mode adds checks on child and custom tables and turns an
		/// unmatched join into an error; non-strict mode leaves it out.
		/// </summary>
		private string GetJoinTables(sj query, string typesColumn, string namesColumn, string suffix, bool strict)
		{
			string joins = "";
			if(query.H != null && query.H.C() != null && query.H.C().azj != null && query.H.C().azj.H() > 0)
			{
			PbT table = null;
			try
			{
				table = query.I(true);
			}
			catch (Exception ex)
			{
				throw new PnT("500", Pcg.lG(ex));
			}
			if (strict && !Pcg.IY(table.Gz("listname")))
			{
				throw new PnT("500", "Joining from a child table is not currently supported.");
			}
			string[] types = Pcg.aP(table.Gz(typesColumn), ','),
			names = Pcg.aP(table.Gz(namesColumn), ',');
			// Both lists must be non-empty and of equal length, because a position in one list
			// names the same join in the other.
			if (types.Length == 0 || names.Length == 0)
			{
				throw new PnT("500", "Joins cannot be made on the " + query.H.C().O + " table.");
			}
			if (types.Length != names.Length)
			{
				throw new PnT("500", "There was a problem retrieving join metadata for the " + query.H.C().O + " table.");
			}
			joins += query.H.C().O + "=basic";
			for (int index = 0; index < query.H.C().azj.H(); index++)
			{
				mA join = query.H.C().azj.A(index);
				// Only LEFT and LEFT OUTER pass; the join kind is compared exactly as stored.
				if (!join.X.Equals("LEFT") && !join.X.Equals("LEFT OUTER"))
				{
					throw new PnT("500", "Only LEFT OUTER joins are supported by NetSuite.");
				}
				string joinTable = join.K,
				joinName = "";
				PbT joinInfo = null;
				try
				{
					PHn<PbT> tables = query.R.e(TI.J, joinTable, true, true);
					if (tables.H() > 0)
					{
						joinInfo = tables.A(0);
					}
				}
				catch (Exception ex)
				{
					throw new PnT("500", Pcg.lG(ex));
				}
				if (strict && !Pcg.IY(joinInfo.Gz("listname")))
				{
					throw new PnT("500", "Joining to a child table is not currently supported.");
				}
				if (strict && !Pcg.IY(joinInfo.Gz("iscustomtable")) && Pcg.L(joinInfo.Gz("iscustomtable"), false))
				{
					throw new PnT("500", "Joining to a custom record table is not currently supported.");
				}
				for (int position = 0; position < types.Length; position++)
				{
					// For example, with the suffix searchrowbasic, a join to table Contact matches
					// the type contactsearchrowbasic or the name contactjoin. The stored name is
					// used with its own case.
					if (types[position].ToLower().Equals(joinTable.ToLower() + suffix) || names[position].ToLower().Equals(joinTable.ToLower() + "join"))
					{
						joinName = names[position];
						break;
					}
					else 
					{
						// Generic transaction and item join types match only when the joined
						// table's searchname is exactly the corresponding advanced search.
						if ((types[position].ToLower().Equals("transaction" + suffix) || types[position].ToLower().Equals("item" + suffix)) && joinInfo != null)
						{
							string joinSearchName = joinInfo.Gz("searchname");
							if ((joinSearchName.Equals("ItemSearchAdvanced") && types[position].ToLower().Equals("item" + suffix)) || (joinSearchName.Equals("TransactionSearchAdvanced") && types[position].ToLower().Equals("transaction" + suffix)))
							{
								joinName = names[position];
								break;
							}
						}
					}
				}
				if (!joinName.Equals(""))
				{
					string current = joins;
					joins = current + "," + joinTable + "=" + joinName;
					continue;
				}
				if (strict)
				{
					throw new PnT("500", "Unable to find a way to join the " + query.H.C().O + " table to the " + joinTable + " table.");
				}
			}
			}
			return joins;
		}

		/// <summary>
		/// Reports whether any comparison in the tree names a column starting with listName plus an
		/// underscore, after select aliases are resolved. For example, listName "lines" matches
		/// "lines_amount", ignoring case. Once found is true the rest of the tree is not visited;
		/// for an rm node the S side is tried before A.
		/// </summary>
		private bool HasListCriteria(bool found, rv criterion, PHn<rY> selectColumns, string listName)
		{
			bool result = false;
			if (found == true)
			{
				result = true;
			}
			else 
			{
				if (criterion is rm)
				{
					if (found == false)
					{
						found = HasListCriteria(found, ((rm)criterion).S, selectColumns, listName);
					}
					if (found == false)
					{
						found = HasListCriteria(found, ((rm)criterion).A, selectColumns, listName);
					}
				}
				else 
				{
					rj comparison = (rj)criterion;
					string columnName = comparison.y.J;
					foreach (rY column in selectColumns)
					{
						if (column is mO)
						{
						}
						else 
						{
							if (column.f.ToLower().Equals(columnName.ToLower()))
							{
								columnName = column.a;
							}
						}
					}
					if (columnName.ToLower().StartsWith(listName.ToLower() + "_"))
					{
						found = true;
					}
					else 
					{
						found = false;
					}
				}
				result = found;
			}
			return result;
		}

		/// <summary>
		/// Accumulates one search field while criteria are merged. Values holds scalar and enum
		/// values in the order they were added. InternalIds, ExternalIds, TypeIds and Names are
		/// read by position for record references, so entry i of each belongs to the same
		/// searchValue. Operator is the first or only operator; SecondOperator is set only by a
		/// second scalar comparison.
		/// </summary>
		internal sealed class cn
		{
			public string Name = "",
			FieldType = "",
			Operator = "",
			SecondOperator = "";
			public Pes Values = new Pes(),
			InternalIds = new Pes(),
			ExternalIds = new Pes(),
			TypeIds = new Pes(),
			Names = new Pes();
			public cn()
			{
			}

			/// <summary>
			/// Used for seeded defaults, where the operator is preset: anyOf for the enum fields
			/// and empty for recType.
			/// </summary>
			public cn(string name, string fieldType, string searchOperator)
			{
				Name = name;
				FieldType = fieldType;
				this.Operator = searchOperator;
			}
		}
	}
}
