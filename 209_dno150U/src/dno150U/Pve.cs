/*
 * Creates NetSuite records for the table named by the context's "table" value and sends them
 * through a synchronous or an asynchronous service. ps first finds exactly one table description,
 * which the pz callback gathers into i. It then picks a builder from whether the table is custom
 * and has a list name: K for plain custom records, S with FillListRecords for list tables, or L
 * then V, with F building the final records. Rows come either from the current output row or from
 * TempSelectTable, depending on the query type.
 */
namespace dno150U {
	using System;
	using System.Windows.Forms;
	using System.Xml.Schema;
	using System.CodeDom;
	using System.Web;
	using System.Management;

	/// <summary>Inserts records into NetSuite tables, including custom records and custom lists.</summary>
	internal class Pve : Pgb, Um, TX {
		/// <summary>
		/// Set by ps so that PushResults, which takes no context argument, can write and push
		/// output rows.
		/// </summary>
		private PnY currentContext;
		internal static int[] I;

		public Pve() {
		}
		
		public string @is() {
			string result = "";
			return result;
		}
		
		/// <summary>Builds the records for the requested table and submits them to NetSuite.</summary>
		/// <param name="context">- The call context.</param>
		public void ps(PnY context) {
			currentContext= context; 
			d(context);
			
			string tableName= context.GE("table");
			string listName= "";
			
			byu.@is("tablename", tableName);
			byu.@is("connectionobject", PgI.T(context));
			// bG feeds each table description to pz, which adds it to i. i is cleared first so the
			// count reflects only this lookup; zero results and more than one both throw.
			i.Clear();
			((dno150U.PnK)(context)).bG(new dno150U.sD(), byu, this);
			bool skip= !(i.e() == 0);
			if (!skip) {
				throw new dno150U.PcK("Unable to find a table that matches " + context.GE("tablename") + ".");
			}
			skip= i.e() <= 1;
			if (!skip) {
				throw new dno150U.PcK("Only one table was requested yet information for multiple tables was returned when looking for " + context.GE("tablename") + ".");
			}
			
			PbT table= (PbT)i.W(0);
			tableName= table.Gz("tablename");
			skip= !Pcg.L(table.Gz("ishidden"), true);
			// A table flagged hidden ends the call with an error that points to the
			// IncludeChildTables connection property.
			if (!skip) {
				throw new PcK("The table [" + tableName + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
			}
			bool isCustomTable= Pcg.L(table.Gz("iscustomtable"), false);
			string customRecordId= "";
			skip= !isCustomTable;
			if (!skip) {
				customRecordId= ((PbT)i.W(0)).Gz("internalid");
			}
			POH languageService = (POH)context.Gx("language.service");
			PbT query= languageService.Gb("_query");
			byu.@is("limit", query.Gz("limit"));
			Pes records= new Pes();
			Pes fields= new Pes();
			Pes otherFields= new Pes();
			Pej columnPaths= new Pej();
			// The list name comes from the table description. A custom table whose searchname is
			// "GetList" and that has no list name falls back to "customValueList".
			skip= Pcg.IY(table.Gz("listname"));
			if (!skip) {
				listName= table.Gz("listname");
			}
			else {
				skip= !isCustomTable || !table.Gz("searchname").Equals("GetList");
				if (!skip) {
					listName= "customValueList";
				}
			}
			// Both branches call m the same way. Custom tables then switch tableName to
			// "CustomRecord", while the real name stays in the table's "tablename" value for later
			// calls.
			skip= !isCustomTable;
			if (!skip) {
				this.m(fields, otherFields, columnPaths, this, tableName);
				tableName= "CustomRecord";
			}
			else {
				this.m(fields, otherFields, columnPaths, this, tableName);
			}
			string namespaceUri= table.Gz("namespaceuri");
			vq.Dk queryType= vq.H(query);
			PbT[] rows= new PbT[1];
			PbT currentRow= byt.GD();
			Pcg.di(byt.tz(), currentRow, false);
			// For query type eYd the rows come from TempSelectTable through Q. Every other type
			// sends the single current output row, which Pcg.di fills from byt.tz() first.
			skip= queryType == vq.Dk.eYd;
			if (!skip) {
				rows[0]= currentRow;
			}
			else {
				rows= this.Q(query.Gz("TempSelectTable"));
			}
			string schemaName= tableName;
			// Custom tables without a list name go straight to K as CustomRecord objects; all
			// other tables take the schema path below.
			skip= !isCustomTable || !listName.Equals("");
			if (!skip) {
				records= this.K(fields, "CustomRecord", namespaceUri, table.Gz("tablename"), customRecordId, rows);
			}
			else {
				skip= Pcg.IY(listName);
				if (!skip) {
					byu.@is("listnames", listName);
					// With a list name, the schema is looked up by the text PHX.e cuts from
					// tableName between 0 and its first underscore. A name without an underscore
					// is used whole, and custom tables use the "customList" schema instead.
					skip= tableName.IndexOf('_') <= -1;
					if (!skip) {
						schemaName= dno150U.PHX.e(tableName, 0, tableName.IndexOf('_'));
					}
				}
				PvY schema= null;
				skip= !isCustomTable;
				if (!skip) {
					schema= this.T("customList");
				}
				else {
					schema = this.T(schemaName);
				}

				Pej listRecords = new Pej();

				Per enumerator = null;
				Pes entries = new Pes();

				skip= Pcg.IY(listName);
				if (!skip) {
					Pes listColumns = new Pes();
					Pes internalIds= new Pes();
					int index= 0;
					// Gathers each distinct internalid across the rows, so S is asked for each
					// list once even when several rows share it.
					while (index < rows.Length) {
						skip= internalIds.Contains(rows[index].Gz("internalid"));
						if (!skip) {
							internalIds.Add(rows[index].Gz("internalid"));
						}
						index++;
					}
					
					listRecords= this.S(fields, schema, table.Gz("tablename"), internalIds, listColumns, this, listName, isCustomTable);
					// listColumns starts empty here, is passed through S and is then read by
					// FillListRecords to pick out columns that address list entries.
					this.FillListRecords(listRecords, rows, listColumns, columnPaths, schema, isCustomTable);
				}
				else {
					entries= this.L(columnPaths, rows, schema, listName);
				}
				// V runs only when there is no list name; with a list name, the list records
				// appended below carry the values instead.
				skip= !listName.Equals("");
				if (!skip) {
					this.V(columnPaths, tableName, this, otherFields, fields, entries, null);
				}
				// listRecords is still empty when no list name was set, so this loop adds entries
				// only for list tables. F receives the table's internalid only for custom tables.
				enumerator = listRecords.e();
				while (enumerator.Gl()) {
					string key= (string)enumerator.GF();
					entries.Add(listRecords.H(key));
				}
				records= this.F(fields, schema, entries, namespaceUri, isCustomTable ? table.Gz("internalid") : "");
			}
			
			//send the request to NetSuite to create a record for each object in the array
			Um service= null;
			bool useAsync= false;
			// useasyncservices selects PrT when Pcg.L reads it as true, and Prs otherwise,
			// including when it is absent.
			skip= Pcg.IY(byv.Gz("useasyncservices"));
			if (!skip) {
				useAsync = Pcg.L(byv.Gz("useasyncservices"), false);
			}
			skip = !useAsync;
			if (!skip) {
				service = new dno150U.PrT();
			}
			else {
				service = new dno150U.Prs();
			}
			// Query type w sends only records[0], under "record#". Asynchronous results then go to
			// X and synchronous ones are copied out by PushResults; every other type hands the
			// whole record set to w.
			skip= !(queryType == vq.Dk.w);
			if (!skip) {
				byu.@is("record#", (string)records.W(0));
				i.Clear();
				this.T(service, context, byu, this);

 				skip= !useAsync;
 				if (!skip) {
 					this.X(tableName, true);
 				}
 				else {
 					this.PushResults();
 				}
			}
			else {
				this.w(tableName, service, records, this, true);
			}
		}

		/// <summary>Fills the list records with the column values of the rows, resolving custom list values where needed.</summary>
		private void FillListRecords(Pej listRecords, PbT[] rows, Pes listColumns, Pej columnPaths, PvY schema, bool isCustomTable) {
			PbT listRecord;
			string[] columnNames;
			string path;
			foreach (PbT row in rows) {
				// Custom tables share one list record keyed "customList", while other rows are
				// matched by internalid. Rows whose key has no record are skipped.
				string key= isCustomTable ? "customList" : row.Gz("internalid");
				string listId= row.Gz("listid");
				string valueId= row.Gz("valueid");
				bool skip= listRecords.ContainsKey(key);
				if (!skip) {
					continue;
				}
				
				//set internalids only if the custom list is already within the structure
				listRecord = (PbT)listRecords.H(key);
				columnNames= row.Ga();
				// valueIndex restarts at -1 for each row and, once a stored valueid matches, is
				// reused for that row's later value columns.
				int valueIndex= -1;
				int index = 0;
				while (index < columnNames.Length) {
					skip= !columnPaths.ContainsKey(columnNames[index].ToLower());
					if (!skip) {
						path= (string)columnPaths.H(columnNames[index].ToLower());
						PvY element= schema;
						// Walks the schema one underscore-separated segment at a time, so a path
						// "a_b_c" visits a, then b, then c, leaving element at the column's node.
						// A path whose first underscore is at position 0 counts as one segment.
						while (path.Length > 0) {
							string part= "";
							skip= path.IndexOf('_') <= 0;
							if (!skip) {
								part= dno150U.PHX.e(path, 0, path.IndexOf('_'));
							}
							else {
								part= path;
							}
							element= this.r(element, part);
							skip= path.IndexOf('_') <= 0;
							if (!skip) {
								path= dno150U.PHX.W(path, part.Length + 1);
							}
							else {
								path= dno150U.PHX.W(path, part.Length);
							}
						}

						// The raw column value is serialized through UK and H against the node
						// found above. The platformMsgs, platformCore and platformCommon
						// namespaces are built from the connection's "version" value.
						UK writer= new UK();
						writer.BB("ResolveXPathOnSet=false");
						writer.Br(row.iJ(columnNames[index], 0));

						Pej namespaces= new Pej();
						namespaces.v("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", byv.Gz("version")));
                        namespaces.v("platformCore",string.Format("urn:core_{0}.platform.webservices.netsuite.com",byv.Gz("version")));
                        namespaces.v("platformCommon",string.Format("urn:common_{0}.platform.webservices.netsuite.com",byv.Gz("version")));
                        
						writer.BY("/[1]");

						string listValue = H(element, "            ", writer, false, namespaces, false);

						// listid is one-based while bK takes a zero-based position, so listid "3"
						// writes to position 2.
						int listPosition= Pcg.Ij(listId);
						listRecord.bK(columnNames[index], listValue, listPosition-1);
					}
					else {
						skip= !listColumns.Contains(columnNames[index].ToLower()) || Pcg.IY(listId);
						if (!skip) {
							int listPosition= Pcg.Ij(listId);
							listRecord.bK(columnNames[index],row.iJ(columnNames[index],0), listPosition - 1);
						}
						else {
							skip= !listColumns.Contains(columnNames[index].ToLower()) || Pcg.IY(valueId);
							if (!skip) {
								skip= valueIndex <= -1;
								if (!skip) {
									listRecord.bK(columnNames[index], row.iJ(columnNames[index], 0), valueIndex);
								}
								else {
									// Scans every stored valueid and writes the value at each
									// position whose valueid equals this row's.
									for (int position= 0; position < listRecord.aV("valueid"); position++) {
										skip= !valueId.Equals(listRecord.iJ("valueid", position));
										if (!skip) {
											valueIndex = position;
											listRecord.bK(columnNames[index], row.iJ(columnNames[index], 0), valueIndex);
										}
									}
								}
							}
							else {
								// Columns that are neither mapped by path nor list columns
								// carrying an id are set as plain single values.
								listRecord.@is(columnNames[index], row.iJ(columnNames[index], 0));
							}
						}
					}
					index++;
				}
			}
		}
		
		/// <summary>Copies each returned record into the output row and pushes it.</summary>
		private void PushResults() {
			// Each result that pz gathered in i is copied into the output row and tagged with
			// "baseref_internalid" when present. It is then pushed through the context that ps
			// stored.
			int index = 0;
			while (index < i.e()) {
				PbT result = (PbT)i.W(index);
				PnZ source= ((Pbg)result).j();
				PnZ target= ((Pbg)byt.GV()).j();
				target.g(source.B());

				bool skip= Pcg.IY(result.Gz("baseref_internalid"));
				if (!skip) {
					currentContext.ii("netsuite:internalid", result.Gz("baseref_internalid"));
				}
				currentContext.Gi();
				index++;
			}
		}

		/// <summary>
		/// Callback for both bG and the service call: each returned row is appended to i, which the
		/// caller clears beforehand.
		/// </summary>
		public void pz(PbT c) {
			i.Add(c);
		}
	}
}
