/*
 * Describes schema record types as tables. It loads metadata for the configured version and
 * collects record, search-record and search-row-basic nodes. It then pushes one row per matching
 * record, per list field, and per list nested one level inside such a list. Each row carries the
 * table name and namespace details; WriteTable adds the search name and either join column and
 * criteria lists or the full column listing from the recursive WriteColumns. When the tablename
 * input contains underscores it selects a list and sublist, kept in listName and subListName,
 * which WriteColumns reads to decide which columns are on a list.
 */
using System;
using System.Transactions;
using System.Xml.XPath;

namespace NetSuiteConnector {
	class TableRecordProcessor : RequestBase, IRecordHandler {
		public string GetLabel() {
			string label = "";
			return label;
		} // method.

		public void Execute(ConfigSource source) {
			config = source;
			ValidateConfig(source);
			string tableName = source.GetInput("tablename");
			// A name such as customer_addressbookList_addressbook splits into table customer, list
			// addressbookList and sublist addressbook. A leading underscore, at index 0, does not
			// trigger a split, and parts beyond the third are ignored.
			if (!(StringUtil.IsNullOrEmptyText(tableName)) && (tableName.IndexOf('_') > 0)) {
				string[] parts = StringUtil.Split(tableName, '_');

				if (parts.Length >= 2) {
					tableName = parts[0];
					listName = parts[1];
					if (parts.Length >= 3) {
						subListName = parts[2];
					}
				}
			}
			ItemList2<QueryNode> records = new ItemList2<QueryNode>();

			LookupTable<string, QueryNode> schema = MetadataGenerator.LoadMetadata(source.GetInput("nsversion"));
			LookupTable<string, QueryNode> searchRecords = new LookupTable<string, QueryNode>();
			LookupTable<string, QueryNode> searchRows = new LookupTable<string, QueryNode>();

			
			// Each schema entry is classified once. Nodes whose child is named Record become
			// candidate tables, while SearchRecord children go into searchRecords and
			// SearchRowBasic types into searchRows, both keyed by the node's Prefix.
			ConnectionStringCursor keys = keys = schema.GetKeys();
			while (keys.HasNext()) {
				string key = (string)keys.Next();
				QueryNode node = schema.Get(key);
				if ((node.Child != null) && (node.Child.Prefix.Equals("Record"))) {
					if (node is BranchNode) {
						// With no table name all record branches are kept; otherwise only a
						// case-insensitive match is kept. Either way, kept records are inserted in
						// sorted order.
						if (StringUtil.IsNullOrEmptyText(tableName) || TextSlicer.EqualsIgnoreCase(tableName, node.Prefix)) {
							InsertSorted(records, node);
						}
					}
				} else if ((node.Child != null) && node.Child.Prefix.StartsWith("SearchRecord")) {
					searchRecords.Put(node.Prefix, node);
				} else if (((node.Child != null) && node.Child.Prefix.StartsWith("SearchRowBasic")) || node.Prefix.EndsWith("SearchRowBasic"))  {
					searchRows.Put(node.Prefix, node);
				}
			}

			for (int i = 0; (i < records.Size()); i++) {
				BranchNode record = (BranchNode)records.Get(i);
				
				// The record itself is output only when no list was selected.
				if (StringUtil.IsNullOrEmptyText(listName)) {
					source.SetOutput("tablename", record.Prefix);
					source.SetOutput("namespaceuri", record.Source);
					source.SetOutput("schemafile", record.Label);
					source.SetOutput("namespaceprefix", record.Target);
					WriteTable(record, searchRecords, searchRows, schema);
					source.PushRow();
				}

				// List rows are considered when listing everything or when a list was named. A
				// plain table name on its own yields only the record row.
				if (StringUtil.IsNullOrEmptyText(tableName) || !(StringUtil.IsNullOrEmptyText(listName))) {
					for (int j = 0; j < record.Arguments.Size(); j++) {
						QueryNode field = record.Arguments.Get(j);
						QueryNode list = FindListElement(field, 0);
						if (list != null) {
							// With no table name every list field produces a row named
							// record_field; otherwise only the named list does.
							if (TextSlicer.EqualsIgnoreCase(listName, field.Prefix) || (StringUtil.IsNullOrEmptyText(tableName))) {
								source.SetOutput("tablename", record.Prefix + "_" + field.Prefix);
								source.SetOutput("namespaceuri", record.Source);
								source.SetOutput("schemafile", record.Label);
								source.SetOutput("namespaceprefix", record.Target);
								source.SetOutput("listname", field.Prefix);
								WriteTable(record, searchRecords, searchRows, schema);
								source.PushRow();
							}

							// One more level is searched: fields of the list's element type that
							// are themselves lists yield record_list_sublist rows. When a table
							// name was given, both the list and sublist names must match.
							if (list.Child != null) {
								QueryNode listType = list.Child;
								if (listType is BranchNode) {
									foreach(QueryNode subField in ((BranchNode)listType).Arguments) {
										if ((FindListElement(subField, 0) != null) && (StringUtil.IsNullOrEmptyText(tableName) || (TextSlicer.EqualsIgnoreCase(listName, field.Prefix) && TextSlicer.EqualsIgnoreCase(subListName, subField.Prefix)))) {
											source.SetOutput("tablename", record.Prefix + "_" + field.Prefix + "_" + subField.Prefix);
											source.SetOutput("namespaceuri", record.Source);
											source.SetOutput("schemafile", record.Label);
											source.SetOutput("namespaceprefix", record.Target);
											source.SetOutput("listname", field.Prefix + "_" + subField.Prefix);
											WriteTable(record, searchRecords, searchRows, schema);
											source.PushRow();
										}
									} // for.
								}
							} // if.
						}
					} // for.
				}
			}
		}

		/// <summary>
		/// Follows a field down to the first node whose Parent, which WriteColumns outputs as
		/// maxoccurs, is neither empty nor 1. It steps through Child links and through branches
		/// that wrap exactly one argument with a maxoccurs value. Returns null when the chain ends
		/// without such a node, and returns null at once for names ending in Address.
		/// </summary>
		private QueryNode FindListElement(QueryNode element, int level) {
		    QueryNode result = null;
			
			bool found = false;

			if (element.Prefix.EndsWith("Address")) {
				return null;
			}

			QueryNode current = element;
		    while (!found) {
				if (!(StringUtil.IsNullOrEmptyText(current.Parent) || current.Parent.Equals("1"))) {
		            // Found it.
					found = true;
					result = current;
				} else {
					if (current.Child != null) {
						current = current.Child;
						continue;
					}
					if (current is BranchNode) {
						BranchNode branch = (BranchNode)current;
						if ((branch.Arguments.Size() == 1) && !(StringUtil.IsNullOrEmptyText(branch.Arguments.Get(0).Parent))) {
							current = branch.Arguments.Get(0);
							continue;
						}
					} 
					// Could not find.
					return null;
				}
		    }
			return result;
		}

		/// <summary>
		/// Works like FindListElement but ignores the starting node, so the first step only moves
		/// down. A later node with maxoccurs other than empty or 1 returns true, while a later node
		/// with maxoccurs 1 ends the search with false.
		/// </summary>
		private bool ContainsList(QueryNode element) {
			bool result = false;

			QueryNode current = element;
		    for (int i = 0; (!result); i++) {
				if ((i > 0) && !(StringUtil.IsNullOrEmptyText(current.Parent) || current.Parent.Equals("1"))) { 
		            // Found it.
		            result = true;
		        } else if ((i > 0) && current.Parent.Equals("1")) {
					// Discontinue the search.
					result = false;
					break;
				} else {
					if (current.Child != null) {
						current = current.Child;
						continue;
					}
					if (current is BranchNode) {
						BranchNode branch = (BranchNode)current;
						if ((branch.Arguments.Size() == 1) && !(StringUtil.IsNullOrEmptyText(branch.Arguments.Get(0).Parent))) {
							current = branch.Arguments.Get(0);
							continue;
						}
					} 
					// Could not find.
					break;
				}
		    }
		
			return result;
		}

		/// <summary>
		/// Picks the search record for the table. It then either outputs that search's join column
		/// and criteria names and types (when pushtableonly is true) or writes every attribute and
		/// element of the record via WriteColumns, annotated with matching basic search criteria
		/// and columns.
		/// </summary>
		void WriteTable(BranchNode record, LookupTable<string, QueryNode> searchRecords, LookupTable<string, QueryNode> searchRows, LookupTable<string, QueryNode> schema) {
			LookupTable<string, QueryNode> criteriaFields = new LookupTable<string, QueryNode>();
			LookupTable<string, QueryNode> columnFields = new LookupTable<string, QueryNode>();
			
			string searchName = "";
	        // A searchname input overrides the record name only when tablename is also given.
	        if (!(StringUtil.IsNullOrEmptyText(config.GetInput("tablename"))) && !(StringUtil.IsNullOrEmptyText(config.GetInput("searchname")))) {
	            searchName = config.GetInput("searchname");
	        }
	        if (searchName.Equals("")) {
	            searchName = record.Prefix;
	        }
	        bool hasBasicSearch = searchRecords.ContainsKey(searchName + "SearchBasic");
	        
			BranchNode columns = null;
			BranchNode criteria = null;

	        string searchType = "";

		    // Preference order is name+SearchAdvanced, then name+Search, then name+SearchBasic.
		    // For customer with customerSearchAdvanced present, searchType is SearchAdvanced.
		    if (searchRecords.ContainsKey(searchName + "SearchAdvanced")) {
		        searchType = "SearchAdvanced";
		    } else if (searchRecords.ContainsKey(searchName + "Search")) {
		        searchType = "Search";
		    } else if (hasBasicSearch){
		        searchType = "SearchBasic";
		    }

		    string prefix = "";
		    // When no search record exists under the name, records listed in RecordTypeNames fall
		    // back to TransactionSearchAdvanced and those in ItemTypeNames to ItemSearchAdvanced.
		    if (StringUtil.IsNullOrEmptyText(searchType)) {
		        string[] typeNames = ProviderConstants2.RecordTypeNames;
		        for (int i = 0; (i < typeNames.Length); i++) {
		            string typeName = typeNames[i];
					if (typeName.Equals(record.Prefix)) {
						prefix = "TransactionSearchAdvanced";
						break;
					}
		        }
		        if (prefix.Equals("")) {
		            typeNames = ProviderConstants2.ItemTypeNames;
		            for (int i = 0; (i < typeNames.Length); i++) {
		                string typeName = typeNames[i];
						if (typeName.Equals(record.Prefix)) {
							prefix = "ItemSearchAdvanced";
							break;
						}
		            }
		        }
		    }
		    // Join lists are gathered only from advanced searches, whether named directly or
		    // reached through the fallback prefix.
		    if ((!(StringUtil.IsNullOrEmptyText(prefix)) || ("SearchAdvanced".Equals(searchType)))) {
		        string searchRecordName = prefix;
		        if (StringUtil.IsNullOrEmptyText(searchRecordName)) {
		            searchRecordName = searchName + searchType;
		        }
		        BranchNode searchRecord = (BranchNode)searchRecords.Get(searchRecordName);
		        for (int i = 0; (i < searchRecord.Arguments.Size()); i++) {
		            QueryNode field = searchRecord.Arguments.Get(i);
					if (field.Prefix.Equals("columns")) {
					    if (field.Child != null) {
					        // The columns and criteria types are either inline children or looked
					        // up in the schema by Column:Catalog.
					        columns = (BranchNode)field.Child;
					    } else {
					        columns = (BranchNode)schema.Get(field.Column + ":" + field.Catalog);
					    }
					} else if (field.Prefix.Equals("criteria")) {
					    if (field.Child != null) {
					        criteria = (BranchNode)field.Child;
					    } else {
					        criteria = (BranchNode)schema.Get(field.Column + ":" + field.Catalog);
					    }
					}
		        }
		    }

		    string joinColumnNames = "";
		    string joinColumnTypes = "";
		    string joinCriteriaNames = "";
		    string joinCriteriaTypes = "";

		    if (columns != null) {
		        for (int i = 0; (i < columns.Arguments.Size()); i++) {
		            QueryNode field = columns.Arguments.Get(i);

					// Every field except basic counts as a join, and names and types are
					// comma-joined in parallel. For example, fields basic, customerJoin and
					// itemJoin give customerJoin,itemJoin.
					if (!field.Prefix.Equals("basic")) {
					    if (!(StringUtil.IsNullOrEmptyText(joinColumnNames))) {
					        joinColumnNames += ",";
					        joinColumnTypes += ",";
					    }
					    joinColumnNames += field.Prefix;
					    joinColumnTypes += field.Catalog;
					}
		        }
		    }
		    if (criteria != null) {
		        for (int i = 0; (i < criteria.Arguments.Size()); i++) {
		            QueryNode field = criteria.Arguments.Get(i);

					if (!field.Prefix.Equals("basic")) {
					    if (!(StringUtil.IsNullOrEmptyText(joinCriteriaNames))) {
					        joinCriteriaNames += ",";
					        joinCriteriaTypes += ",";
					    }
					    joinCriteriaNames += field.Prefix;
					    joinCriteriaTypes += field.Catalog;
					}
		        }
		    }
		    // searchname is output only when a search record was found by name; the fallback
		    // prefix does not set it.
		    if (!(StringUtil.IsNullOrEmptyText(searchName)) && (!(StringUtil.IsNullOrEmptyText(searchType)))) {
		        config.SetOutput("searchname", searchName + searchType);
		    }
		    bool pushTableOnly = StringUtil.ParseBool(config.GetInput("pushtableonly"), false);
		    if (!pushTableOnly) {
		        if (hasBasicSearch) {
		            BranchNode basicSearch = (BranchNode)searchRecords.Get(searchName + "SearchBasic");

		            // Basic search fields and basic search row fields are keyed by lowercased
		            // Prefix for FindSearchField.
		            for (int i = 0; (i < basicSearch.Arguments.Size()); i++) {
		                QueryNode field = basicSearch.Arguments.Get(i);
		                criteriaFields.Put(field.Prefix.ToLower(), field);
		            }
		            if (searchRows.ContainsKey(searchName + "SearchRowBasic")) {
		                BranchNode basicRow = (BranchNode)(searchRows.Get(searchName + "SearchRowBasic"));
		                for (int i = 0; (i < basicRow.Arguments.Size()); i++) {
		                    QueryNode field = basicRow.Arguments.Get(i);
		                    columnFields.Put(field.Prefix.ToLower(), field);
		                }
		            }
		        }
		        // Attributes come from the record's Children and elements from its Arguments. Both
		        // start at an empty path and off any list.
		        WriteColumns(record.Children, "attribute", "", false, criteriaFields, columnFields, "", "", "");
		        WriteColumns(record.Arguments, "element", "", false, criteriaFields, columnFields, "", "", "");

		    } else {
		        config.SetOutput("joinColumnNames", joinColumnNames);
		        config.SetOutput("joinColumnTypes", joinColumnTypes);
		        config.SetOutput("joinCriteriaNames", joinCriteriaNames);
		        config.SetOutput("joinCriteriaTypes", joinCriteriaTypes);
		    }
		}

		/// <summary>
		/// Outputs one set of kind-prefixed # values per node: name with path, type, min and max
		/// occurs, matching criteria and search column (or the parent's), the onlist flag,
		/// enumeration values and containslist. It then recurses into the node's type chain and,
		/// for branches, into the node's own children. Paths use . before attributes and , before
		/// elements, as in addressbookList,addressbook,.
		/// </summary>
		void WriteColumns(ItemList2<QueryNode> nodes, string kind, string path, bool onList, LookupTable<string, QueryNode> criteriaFields, LookupTable<string, QueryNode> columnFields, string parentSearchColumn, string parentCriteriaType, string parentCriteriaColumn) {
		    bool parentOnList = onList;
		    for (int i = 0; (i < nodes.Size()); i++) {
		        // onList is reset for each sibling, so a list flag set for one node does not carry
		        // over to the next.
		        onList = parentOnList;
		        string criteriaType = "";
		        string criteriaColumn = "";
		        string searchColumn = "";
		        QueryNode node = nodes.Get(i);
		      
				config.SetOutput(kind + "#", path + node.Prefix);
				// The type is Owner:Alias, or just Alias when Owner is empty.
				config.SetOutput(kind + "type#", (node.Owner.Equals("") ? "" : node.Owner + ":") + node.Alias);
				config.SetOutput(kind + "minoccurs#", node.Function);
				config.SetOutput(kind + "maxoccurs#", node.Parent);

		        // Criteria and search column fall back to the parent's values, so fields nested
		        // inside a matched field inherit its mapping.
		        QueryNode criteria = FindSearchField(path, node, criteriaFields);

		        if (null != criteria) {
		            criteriaType = criteria.Alias;
		            criteriaColumn = criteria.Prefix;
					config.SetOutput(kind + "criteriatype#", criteriaType);
					config.SetOutput(kind + "criteriacolumnname#", criteriaColumn);
				} else {
					config.SetOutput(kind + "criteriatype#", parentCriteriaType);
					config.SetOutput(kind + "criteriacolumnname#", parentCriteriaColumn);
		        }

		        QueryNode column = FindSearchField(path, node, columnFields);

		        if (null != column) {
		            searchColumn = column.Prefix;
		            config.SetOutput(kind + "searchcolumn#", searchColumn);
		        } else {
		            config.SetOutput(kind + "searchcolumn#", parentSearchColumn);
		        }


		        // A node with maxoccurs other than empty or 1 puts itself and its descendants on a
		        // list, unless it is the selected list or sublist or lies directly under one. With
		        // listName addressbookList, for example, the addressbookList node keeps its
		        // parent's flag.
		        if ((!(StringUtil.IsNullOrEmptyText(node.Parent))) && (!node.Parent.Equals("1"))) {
		            if ((StringUtil.IsNullOrEmptyText(listName)) || (!TextSlicer.EqualsIgnoreCase(listName, node.Prefix) && !path.EndsWith(listName + ","))) {
		                if (!(StringUtil.IsNullOrEmptyText(subListName)) && (TextSlicer.EqualsIgnoreCase(subListName, node.Prefix) || (path.EndsWith(subListName + ",")))) {
							// Not required!
						} else {
							onList = true;
						}
					} // if.
				} // if.

				config.SetOutput(kind + "onlist#", "" + onList);
		        PathTracker values = new PathTracker();

		        // Enumeration values from the node and from its child type are joined with ", "
		        // into one values output.
		        if (node is MapNode) {
		            MapNode map = (MapNode)node;

		            for (int j = 0; (j < map.Values.Size()); j++) {
		                if (values.GetLength() == 0) {
		                    values.Append(map.Values.Get(j));
		                } else {
		                    values.Append(", " + map.Values.Get(j));
		                }
		            }
		        }

		        if ((node.Child != null) && (node.Child is MapNode)) {
		            MapNode typeMap = (MapNode)node.Child;

		            for (int j = 0; (j < typeMap.Values.Size()); j++) {
		                if (values.GetLength() == 0) {
		                    values.Append(typeMap.Values.Get(j));
		                } else {
		                    values.Append(", " + typeMap.Values.Get(j));
		                }
		            }
		        }

				config.SetOutput(kind + "values#", values.ToString());

		        bool containsList = ContainsList(node);
				config.SetOutput(kind + "containslist#", "" + containsList);


		        // Look for lists.
		        bool searching = true;

		        QueryNode current = node;
		        bool childOnList = onList;
		        // Walks down the chain of branch child types, writing each level's attributes and
		        // elements under node.Prefix. Once any level has a maxoccurs other than empty or
		        // 1, childOnList stays true for all deeper levels.
		        while (searching) {
		            // Recursively look for other lists.

		            if (current.Child != null) {
		                if (current.Child is BranchNode) {
		                    BranchNode branch = (BranchNode)current.Child;
		                    if (!((StringUtil.IsNullOrEmptyText(branch.Parent)) || (branch.Parent.Equals("1")))) {
		                        childOnList = true;
		                    }
		                    WriteColumns(branch.Children, kind, path + node.Prefix + ".", childOnList, criteriaFields, columnFields, searchColumn, criteriaType, criteriaColumn);
		                    WriteColumns(branch.Arguments, kind, path + node.Prefix + ",", childOnList, criteriaFields, columnFields, searchColumn, criteriaType, criteriaColumn);
		                    // Step down...
		                    current = branch;
		                    continue;
		                }
		                searching = false;
		                continue;
		            }

		            searching = false;
		        }

		        // A node that is itself a branch also has its own attributes and elements written,
		        // using the node's onList flag.
		        if (node is BranchNode) {
		            BranchNode branch = (BranchNode)node;
		            WriteColumns(branch.Children, kind, path + branch.Prefix + ".", onList, criteriaFields, columnFields, searchColumn, criteriaType, criteriaColumn);
		            WriteColumns(branch.Arguments, kind, path + branch.Prefix + ",", onList, criteriaFields, columnFields, searchColumn, criteriaType, criteriaColumn);
		        }
		    }
		}

		/// <summary>
		/// Looks up the lowercased path plus name. A boolean field whose name starts with is is
		/// retried without those two letters, so isInactive matches inactive.
		/// </summary>
		private QueryNode FindSearchField(string path, QueryNode node, LookupTable<string, QueryNode> fields) {
			QueryNode result = null;
			
			string key = (path + node.Prefix).ToLower();

		    if (fields.ContainsKey(key)) {
		        result = fields.Get(key);
		    } else if (node.Alias.Equals("boolean") && node.Prefix.StartsWith("is")) {
				string name = node.Prefix;
				key = (path + TextSlicer.SubstringFrom(name, 2)).ToLower();
		        if (fields.ContainsKey(key)) {
		            result = fields.Get(key);
		        }
		    }

		    return result;
		}

		/// <summary>
		/// Inserts the node before the first entry that sorts after it case-insensitively, so
		/// entries with equal names keep their arrival order. If no entry sorts after it, including
		/// when the list is empty, the node is appended.
		/// </summary>
		void InsertSorted(ItemList2<QueryNode> list, QueryNode node) {
			bool inserted = false;

			for (int i = 0; (i < list.Size()); i++) {
				QueryNode existing = list.Get(i);
				
		        if ((node.Prefix.ToLower().CompareTo(existing.Prefix.ToLower()) < 0)) {
		            list.Insert(node, i);
		            inserted = true;
		            break;
		        }
		    }

			if (!(inserted)) {
				list.Add(node);
			} // if.
		}


		/// <summary>
		/// Set only by the tablename split in Execute and read by WriteColumns. Empty means no list
		/// or sublist was selected.
		/// </summary>
		string listName = "";
		string subListName = "";
	} // class.
} // namespace.
