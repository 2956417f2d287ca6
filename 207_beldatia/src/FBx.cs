/*
 * Builds and sends XML requests to a remote web API for one connection. X(Fhj) must run first: it
 * fills B with the request settings, which G then reads to wrap one operation (inspect,
 * readByQuery, readMore, delete, a prebuilt create or update body, or a raw bulk body) in control,
 * authentication and content elements. For inserts, updates and deletes that take their rows from
 * a temporary table, C loads column metadata through M, builds batched request bodies, posts each
 * one and gathers the result rows in cex. L then writes those rows into a LastResultInfo temporary
 * table, using the key column names that M recorded.
 */
using System;
using System.Data.Common;
using System.Globalization;
using System.Management;
using System.Resources;
using System.Security.Cryptography;
namespace beldatia
{
	internal class FBx
	{
		/// <summary>
		/// Outer request template: {0} takes the control block, {1} the authentication block and
		/// {2} the content block.
		/// </summary>
		public static string q = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<request>\r\n" + "{0}  <operation>\r\n{1}" + "{2}  </operation>\r\n</request>";

		/// <summary>
		/// Control block: sender id, sender password and control id, in that order.
		/// </summary>
		public static string d = "  <control>\r\n    <senderid>{0}</senderid>\r\n    <password>{1}</password>\r\n" + "    <controlid>{2}</controlid>\r\n    <uniqueid>false</uniqueid>\r\n" + "    <dtdversion>3.0</dtdversion>\r\n  </control>\r\n";

		/// <summary>
		/// Login block; {3} and {4} take the optional client and location lines, or empty strings
		/// when those settings are empty.
		/// </summary>
		public static string ces = "    <authentication>\r\n      <login>\r\n        <userid>{0}</userid>" + "\r\n        <companyid>{1}</companyid>\r\n        <password>{2}</password>" + "\r\n{3}{4}      </login>\r\n    </authentication>\r\n";

		public static string cet = "        <clientid>{0}</clientid>\r\n";

		public static string ceu = "        <locationid>{0}</locationid>\r\n";

		/// <summary>
		/// Content wrapper into which G places exactly one function element.
		/// </summary>
		public static string U = "    <content>" + "\r\n      <function controlid=\"cd\">" + "\r\n{0}      </function>" + "\r\n    </content>" + "\r\n";

		public static string N = "        <delete>" + "\r\n          <object>{0}</object>" + "\r\n          <keys>{1}</keys>" + "\r\n        </delete>";

		public static string w = "        <inspect detail=\"1\">" + "\r\n          <object>{0}</object>\r\n        </inspect>" + "\r\n";

		/// <summary>
		/// Page size line, inserted into readByQuery only for page sizes from 1 to 99.
		/// </summary>
		public static string cev = "          <pagesize>{0}</pagesize>" + "\r\n";

		/// <summary>
		/// readByQuery template: object, fields, query filter, then the optional page size line;
		/// results are requested as JSON.
		/// </summary>
		public static string k = "        <readByQuery>" + "\r\n          <object>{0}</object>" + "\r\n          <fields>{1}</fields>" + "\r\n          <query>{2}</query>" + "\r\n{3}" + "          <returnFormat>json</returnFormat>" + "\r\n        </readByQuery>" + "\r\n";

		public static string l = "        <readMore>" + "\r\n          <object>{0}</object>" + "\r\n        </readMore>" + "\r\n";

		/// <summary>
		/// Table names that G rejects with an exception, matched through L with the case-sensitive
		/// flag off.
		/// </summary>
		public static string[] s = new string[]{"ACCTTITLEBYLOC", "APADVANCE", "APADVANCEITEM", "APDETAIL", "APPYMTENTRY", "APRECORD", "ARADVANCE", "ARADVANCEITEM", "ARDETAIL", "ARINVOICEPAYMENT", "ARRECORD", "AUDUSERTRAIL", "BANKACCOUNT", "BILLABLEEXPENSES", "BILLINGTEMPLATE", "CHECKLAYOUT", "CLOSEBOOKS", "CMDETAIL", "CMRECORD", "CNSACCOUNT", "CNSPERIOD", "COMPANYPREF", "CONTRACT", "CONTRACTDETAIL", "DOCRECALLS", "DOCUMENTPARINVGL", "DOCUMENTPARPRGL", "DOCUMENTPARSUBTOTAL", "EEDETAIL", "EERECORD", "EXPENSESAPPROVAL", "FINANCIALACCOUNT", "GLDOCDETAIL", "GLJOURNAL", "IERELATION", "INVDOCUMENTPARTOTALS", "INVRECURDOCUMENT", "ITEMVENDOR", "ITEMWAREHOUSEINFO", "KITCOSTING", "LOCATIONENTITY", "OPENBOOKS", "PODOCUMENTAPPROVAL", "PORECURDOCUMENT", "PRENTRY", "PROJECTTOTALS", "PRTAXENTRY", "PSADOCUMENT", "REPORTINGAC", "REPORTINGACHEADER", "SUBSIDIARY", "TAXADJJRNL", "TIMESHEETAPPROVAL", "USERADJBOOK", "WFPMBATCH", "ALLOCATIONITEMPRICELIST", "ALLOCATIONPRICELIST", "CONTRACTBILLINGSCHEDULE", "CONTRACTBILLINGSCHEDULEENTRY", "CONTRACTBILLINGTEMPLATE", "CONTRACTBILLINGTEMPLATEENTRY", "CONTRACTDETEAILEXPENSEDETAIL", "CONTRACTEXPENSE", "CONTRACTEXPENSE2SCHUEDLE", "CONTRACTEXPENSEDETAIL", "CONTRACTEXPENSEGLCONFIG", "CONTRACTEXPENSESCHEDULE", "CONTRACTEXPENSESCHEDULEENTRY", "CONTRACTEXPENSETEMPLATE", "CONTRACTITEMPRCLSTENTYTIER", "CONTRACTITEMPRICELIST", "CONTRACTITEMPRICELISTENTRY", "CONTRACTPRICELIST", "CONTRACTREVENUE2SCHEDULE", "CONTRACTREVENUEGLCONFIG", "CONTRACTREVENUESCHEDULE", "CONTRACTREVENUESCHEDULEENTRY", "CONTRACTREVENUETEMPLATE", "CONTRACTUSAGEBILLING"};

		public static string cew = "";

		public static string a = "ReadByQuery";

		public static string r = "ReadMore";

		public static string E = "";

		/// <summary>
		/// Number of temp-table rows packed into one bulk request in C.
		/// </summary>
		private static int DefaultBatchSize = 100;

		/// <summary>
		/// Result rows collected by C from every bulk request; FBN and FBs pass it to L.
		/// </summary>
		protected internal FQB<FuB> cex = new FQB<FuB>();

		/// <summary>
		/// Connection that must be set before X(Fhj), G, C, M or L run.
		/// </summary>
		protected internal Fhj m = null;

		/// <summary>
		/// Request settings built by X(Fhj); G and C read credentials and table names from it and
		/// store the request body under "data".
		/// </summary>
		protected internal FuB B = null;

		private sI tempStore = null;

		private Fge<string, int> resultColumns = null;

		/// <summary>
		/// Name of a column flagged iskey and of one flagged other:isDeleteKey, as last seen by M;
		/// L uses them to add key columns to the result table.
		/// </summary>
		private string keyColumn = "";

		private string deleteKeyColumn = "";

		/// <summary>
		/// Copies the connection's settings, fixes method and content type, and clamps RowScanDepth
		/// into the range 1 to 1000.
		/// </summary>
		public virtual void X(Fhj connection)
		{
			B = connection.jc();
			B.BE("method", "POST");
			Fmy.mj(connection.mZ(), B, false);
			FBC.D(connection, B);
			B.BE("contenttype", "x-intacct-xml-request");
			// 100 is passed to Fmy.F as the fallback. Example: a stored depth of 5000 is rewritten
			// as 1000 and a depth of 0 as 1.
			int depth = Fmy.F(B.Ot("RowScanDepth"), 100);
			bool valid = depth <= 1000;
			if (!valid)
			{
				B.BE("RowScanDepth", 1000.ToString());
			}
			valid = depth >= 1;
			if (!valid)
			{
				B.BE("RowScanDepth", 1.ToString());
			}
		}

		/// <summary>
		/// Convenience wrappers over G with no result id and a page size of -1, so no page size
		/// line is emitted.
		/// </summary>
		public virtual string A(string action)
		{
			string request = G(action, "", "", -1);
			return request;
		}

		public virtual string X(string action, string target)
		{
			string request = G(action, target, "", -1);
			return request;
		}

		/// <summary>
		/// Assembles the whole request XML for one action; unrecognised actions produce an empty
		/// function element.
		/// </summary>
		public virtual string G(string action, string target, string resultId, int pageSize)
		{
			string request = "";
			Fed languageService = (Fed)this.m.jg("language.service");
			FuB connection = languageService.jE("_connection");
			FuB query = languageService.jE("_query");
			// A missing query object counts as supported; otherwise a table found in s raises FhB
			// before anything else is built.
			bool supported = query == null || !(L(s, query.Ot("table"), false) > -1);
			if (!supported)
			{
				throw new FhB("IntacctException", "Table: " + query.Ot("table") + " is not supported in the Intacct API.");
			}
			string clientId = B.Ot("clientid");
			string locationId = B.Ot("locationid");
			// Client and location lines are included only when their settings are not empty by
			// Fmy.PQ.
			string clientXml = !Fmy.PQ(clientId) ? Fmy.mE(cet, clientId) : "";
			string locationXml = !Fmy.PQ(locationId) ? Fmy.mE(ceu, locationId) : "";
			// The control id is a fresh value from Fls.I() on every request.
			string control = Fmy.mE(d, B.Ot("senderid"), B.Ot("senderpassword"), Fls.I().ToString());
			string authentication = Fmy.mE(ces, B.Ot("userid"), B.Ot("companyid"), B.Ot("password"), clientXml, locationXml);
			string function = "";
			if (Fgs.J(action, "LIST_TABLES"))
			{
				function = Fmy.mE(w, "*");
			}
			else if (Fgs.J(action, "LIST_COLUMNS"))
			{
				function = Fmy.mE(w, target);
			}
			else if (Fgs.J(action, "SELECT"))
			{
				// An empty result id starts a new readByQuery; a non-empty one continues with
				// readMore, whose template holds only the object name.
				if (Fmy.PQ(resultId))
				{
					string filter = query.Ot("Query");
					string fields = query.Ot("IntacctColumns");
					// Example: a page size of 50 adds a page size line, while 0, 100 or -1 adds
					// none.
					string pageSizeXml = (pageSize > 0 && pageSize < 100) ? Fmy.mE(cev, pageSize.ToString()) : "";
					function = Fmy.mE(k, target, fields, filter, pageSizeXml);
				}
				else
				{
					function = Fmy.mE(l, target);
				}
			}
			else if (Fgs.J(action, "INSERT") || Fgs.J(action, "UPDATE"))
			{
				// Create and update bodies are not built here; they are taken whole from the
				// query's RequestXML property.
				function = query.Ot("RequestXML");
			}
			else if (Fgs.J(action, "DELETE"))
			{
				// The delete object comes from the table setting in B and the keys from the
				// query's DeleteKeys property.
				function = Fmy.mE(N, B.Ot("table"), query.Ot("DeleteKeys"));
			}
			else if (Fgs.J(action, "BULK"))
			{
				// For BULK the caller's prebuilt function text, passed as target, is used
				// verbatim.
				function = target;
			}
			string content = Fmy.mE(U, function);
			string xml = Fmy.mE(q, control, authentication, content);
			request = xml;
			return request;
		}

		/// <summary>
		/// Maps a column name to the name the API expects.
		/// </summary>
		public static string P(FgI<FuB> columns, string name)
		{
			string result;
			if (columns == null)
			{
				// With no metadata, underscores become dots and the name is lowercased. Example:
				// "CONTACT_NAME" becomes "contact.name".
				result = name.Replace("_", ".").ToLower();
			}
			else if (name.IndexOf("_") > -1)
			{
				// With metadata, only names containing an underscore are looked up; the first
				// column whose ColumnName matches supplies its internal name, and an unmatched
				// name is returned unchanged.
				foreach (FuB column in columns)
				{
					if (Fgs.J(name, column.Ot("ColumnName")))
					{
						result = column.Ot("other:internalName");
						return result;
					}
				}
				result = name;
			}
			else
			{
				result = name;
			}
			return result;
		}

		/// <summary>
		/// Reports whether the named column is a key: isKey when deleteKey is false,
		/// other:isDeleteKey when it is true.
		/// </summary>
		public static bool X(FgI<FuB> columns, string name, bool deleteKey)
		{
			bool result;
			if (columns == null)
			{
				result = false;
			}
			else
			{
				// The first column whose ColumnName matches decides the result; no metadata or no
				// match gives false.
				foreach (FuB column in columns)
				{
					if (!deleteKey)
					{
						if (Fgs.J(name, column.Ot("ColumnName")))
						{
							result = Fmy.W(column.Ot("isKey"), false);
							return result;
						}
					}
					else
					{
						if (Fgs.J(name, column.Ot("ColumnName")))
						{
							result = Fmy.W(column.Ot("other:isDeleteKey"), false);
							return result;
						}
					}
				}
				result = false;
			}
			return result;
		}

		public static bool H(FgI<FuB> columns, string name)
		{
			bool result = X(columns, name, false);
			return result;
		}

		/// <summary>
		/// Performs a bulk create, update or delete from a temporary table and returns true;
		/// returns false and does nothing when the query is a plain QUERY or has no
		/// TempSelectTable.
		/// </summary>
		protected internal virtual bool C()
		{
			bool handled = false;
			Fed languageService = (Fed)this.m.jg("language.service");
			FuB query = languageService.jE("_query");
			string operation = "";
			sI.Tx queryType = sI.F(query);
			string tempTable = query.Ot("TempSelectTable");
			// C needs a non-null query object, since its type and properties are read before this
			// check.
			if (queryType != sI.Tx.QUERY && !Fmy.PQ(tempTable))
			{
				try
				{
					tempStore.A(tempTable);
				}
				catch (Exception)
				{
				}
				if (queryType == sI.Tx.CREATE)
				{
					operation = "create";
				}
				else if (queryType == sI.Tx.UPDATE)
				{
					operation = "update";
				}
				else if (queryType == sI.Tx.DELETE)
				{
					operation = "delete";
				}
				FuB connection = languageService.jE("_connection");
				// A new store is created for each bulk run and reused later by L.
				tempStore = new sI(this.m);
				int batchSize = DefaultBatchSize;
				handled = true;
				string table = query.Ot("table");
				FgR deleteXml = new FgR();
				FQx requests = new FQx();
				// Reading the metadata here also sets keyColumn and deleteKeyColumn, which L needs
				// afterwards.
				FgF columns = M(table);
				FQx paths = new FQx();
				FQx values = new FQx();
				FuB[] rows = tempStore.y(tempTable);
				string[] tempColumns = Fmy.So(query.Ot("TempTableColumns"));
				string[] targetColumns = Fmy.So(query.Ot("BulkOperationColumns"));
				// TempTableColumns and BulkOperationColumns are paired by position, so their
				// lengths must match.
				if (tempColumns.Length != targetColumns.Length)
				{
					throw new FhB("SalesforceException", "The number of columns used for the batch query does not match the number of columns requested from the temporary table. Please check the batch query.");
				}
				if (rows.Length > 0)
				{
					int count = 0;
					// The operation name is the root path, with an empty value, of the create or
					// update XML.
					paths.Add(operation);
					values.Add("");
					for (int rowIndex = 0; rowIndex < rows.Length; rowIndex++)
					{
						if (!operation.Equals("delete"))
						{
							for (int columnIndex = 0; columnIndex < tempColumns.Length; columnIndex++)
							{
								string tempColumn = tempColumns[columnIndex];
								string targetColumn = targetColumns[columnIndex];
								string value = rows[rowIndex].Ot(tempColumn);
								// Target columns are looked up by lowercased name, matching how M
								// keys the map.
								FBB column = (FBB)columns.e(targetColumn.ToLower());
								if (!Fmy.PQ(value))
								{
									// Non-empty values are normalised by column type: datetime
									// through Fls.aK(""), date to yyyy-MM-dd, and double
									// re-printed in the invariant culture.
									if (column.p.Equals("datetime"))
									{
										Fls dateValue = Fls.P(value, false, true);
										value = dateValue.aK("");
									}
									else if (column.p.Equals("date"))
									{
										Fls dateValue = Fls.P(value, false, true);
										value = dateValue.aK("yyyy-MM-dd");
									}
									else if (column.p.Equals("double"))
									{
										// Doubles are parsed with the connection's culture setting
										// when present, otherwise the current culture. Example:
										// "1.234,5" under de-DE becomes "1234.5".
										string culture = this.m.jY("culture");
										if (!Fmy.PQ(culture))
										{
											double number = double.Parse(value, System.Globalization.CultureInfo.GetCultureInfo(culture));
											value = number.ToString(CultureInfo.InvariantCulture);
										}
										else
										{
											double number = double.Parse(value, CultureInfo.CurrentCulture);
											value = number.ToString(CultureInfo.InvariantCulture);
										}
									}
								}
								// Each row gets an indexed element under the table. Example: row 2
								// of CUSTOMER writing CONTACT.NAME gives
								// "create/CUSTOMER[2]/CONTACT/NAME".
								paths.Add(operation + "/" + table + "[" + count + "]/" + column.o.Replace(".", "/"));
								values.Add(value);
							}
						}
						else
						{
							// Deletes are built as raw XML text: the first row opens the delete,
							// object and keys elements, and later rows add a comma separator.
							if (count == 0)
							{
								deleteXml.UE("<" + operation + ">");
								deleteXml.UE("<object>" + table + "</object>");
								deleteXml.UE("<keys>");
							}
							else
							{
								deleteXml.UE(",");
							}
							for (int columnIndex = 0; columnIndex < tempColumns.Length; columnIndex++)
							{
								string tempColumn = tempColumns[columnIndex];
								string targetColumn = targetColumns[columnIndex];
								string value = rows[rowIndex].Ot(tempColumn);
								FBB column = (FBB)columns.e(targetColumn.ToLower());
								// Only the first mapped column flagged as delete key contributes
								// its escaped value for each row.
								if (column.k)
								{
									deleteXml.UE(System.Security.SecurityElement.Escape(value));
									break;
								}
							}
						}
						count++;
						// When a batch reaches batchSize rows it is closed into one request body
						// and the row counter restarts at 0.
						if (count == batchSize)
						{
							if (operation.Equals("delete"))
							{
								deleteXml.UE("</keys>");
								deleteXml.UE("</" + operation + ">");
								requests.Add(deleteXml.ToString());
							}
							else
							{
								FNx writer = new FNx(paths, values);
								writer.o(false);
								requests.Add(writer.ToString());
								paths.Clear();
								values.Clear();
							}
							count = 0;
						}
					}
					// Rows left over after the last full batch are closed and added as a final
					// request.
					if (operation.Equals("delete") && !deleteXml.ToString().Equals("<" + operation + ">"))
					{
						deleteXml.UE("</keys>");
						deleteXml.UE("</" + operation + ">");
						requests.Add(deleteXml.ToString());
					}
					else if (paths.y() > 1)
					{
						FNx writer = new FNx(paths, values);
						writer.o(false);
						requests.Add(writer.ToString());
					}
				}
				if (requests.y() > 0)
				{
					// cex is emptied before any bulk request is sent, so it holds only this run's
					// results.
					cex.Clear();
					for (int requestIndex = 0; requestIndex < requests.y(); requestIndex++)
					{
						// Each batch body is wrapped as a BULK request, posted through lj, and
						// every returned row is appended to cex.
						string request = this.X("BULK", requests.H(requestIndex).ToString());
						B.BE("data", request);
						FuB[] results = ((Fhw)this.m).lj(new FNI(), B);
						FuB[] resultRows = results;
						for (int resultIndex = 0; resultIndex < resultRows.Length; resultIndex++)
						{
							FuB result = resultRows[resultIndex];
							cex.Add(result);
						}
					}
				}
				tempStore.A(tempTable);
			}
			bool returned = handled;
			return returned;
		}

		/// <summary>
		/// Writes one row per result into the LastResultInfo temporary table: success flag, error
		/// code, error message, an empty description, and the key values.
		/// </summary>
		protected internal virtual void L(FQB<FuB> results)
		{
			if (tempStore == null)
			{
				tempStore = new sI(this.m);
			}
			// One extra key column is added, or two when the key and delete-key columns differ;
			// both default to VARCHAR of length 255.
			int columnCount = 1;
			if (!keyColumn.Equals(deleteKeyColumn))
			{
				columnCount++;
			}
			Bd[] extraColumns = new Bd[columnCount];
			extraColumns[0] = new Bd(keyColumn, "VARCHAR", 255);
			if (columnCount == 2)
			{
				extraColumns[1] = new Bd(deleteKeyColumn, "VARCHAR", 255);
			}
			try
			{
				tempStore.A("LastResultInfo");
			}
			catch (Exception)
			{
			}
			// Column positions are found by name in the list returned by T, and resultColumns maps
			// each name to its position.
			Bd[] columns = tempStore.T(extraColumns);
			resultColumns = new Fge<string, int>();
			int successIndex = -1;
			int statusCodeIndex = -1;
			int messageIndex = -1;
			int descriptionIndex = -1;
			int keyIndex = -1;
			int deleteKeyIndex = -1;
			for (int index = 0; index < columns.Length; index++)
			{
				if (columns[index].W().Equals("Success"))
				{
					successIndex = index;
				}
				else if (columns[index].W().Equals("ErrorStatusCode"))
				{
					statusCodeIndex = index;
				}
				else if (columns[index].W().Equals("ErrorMessage"))
				{
					messageIndex = index;
				}
				else if (columns[index].W().Equals("ErrorDescription"))
				{
					descriptionIndex = index;
				}
				else if (columns[index].W().Equals(keyColumn))
				{
					keyIndex = index;
				}
				else if (columns[index].W().Equals(deleteKeyColumn) && !keyColumn.Equals(deleteKeyColumn))
				{
					deleteKeyIndex = index;
				}
			}
			resultColumns.y("Success", successIndex);
			resultColumns.y("ErrorStatusCode", statusCodeIndex);
			resultColumns.y("ErrorMessage", messageIndex);
			resultColumns.y("ErrorDescription", descriptionIndex);
			if (keyIndex != -1)
			{
				resultColumns.y(keyColumn, keyIndex);
			}
			if (deleteKeyIndex != -1)
			{
				resultColumns.y(deleteKeyColumn, deleteKeyIndex);
			}
			foreach (FuB result in results)
			{
				string status = result.Ot("status");
				// The row array has 6 slots when a separate delete-key column exists and 5
				// otherwise, so every index from T must fall inside that size.
				string[] row = new string[deleteKeyIndex != -1 ? 6 : 5];
				// Success is stored as "True" only when the status field equals "success"; a
				// missing error code is stored as "0".
				row[resultColumns.W("Success")] = (status.Equals("success")).ToString();
				row[resultColumns.W("ErrorStatusCode")] = (Fmy.PQ(result.Ot("errorstatuscode")) ? "0" : result.Ot("errorstatuscode"));
				row[resultColumns.W("ErrorMessage")] = (Fmy.PQ(result.Ot("errormessage")) ? "" : result.Ot("errormessage"));
				row[resultColumns.W("ErrorDescription")] = "";
				if (keyIndex != -1)
				{
					row[resultColumns.W(keyColumn)] = result.Ot(keyColumn);
				}
				if (deleteKeyIndex != -1)
				{
					row[resultColumns.W(deleteKeyColumn)] = result.Ot(deleteKeyColumn);
				}
				tempStore.I("LastResultInfo", columns, row);
			}
		}

		/// <summary>
		/// Linear search returning the first matching index or -1; with caseSensitive false it
		/// tries Fgs.J first and then ordinal Equals.
		/// </summary>
		public static int L(string[] values, string value, bool caseSensitive)
		{
			for (int index = 0; index < values.Length; index++)
			{
				if (!caseSensitive && Fgs.J(value, values[index]))
				{
					int found = index;
					return found;
				}
				else if (value.Equals(values[index]))
				{
					int found = index;
					return found;
				}
			}
			int notFound = -1;
			return notFound;
		}

		/// <summary>
		/// Fetches the table's column metadata through lj and returns it keyed by lowercased column
		/// name.
		/// </summary>
		protected internal virtual FgF M(string table)
		{
			FgF columns = new FgF();
			Fed languageService = (Fed)this.m.jg("language.service");
			FuB connection = languageService.jE("_connection");
			FuB request = this.m.jc();
			request.BE("query:table", table);
			request.BE("sysresults", "TRUE");
			request.BE("connectionobject", connection.Ot("connectionobject"));
			FuB[] rows = ((Fhw)this.m).lj(new Cu(), request);
			for (int index = 0; index < rows.Length; index++)
			{
				FuB row = rows[index];
				FBB column = new FBB();
				column.i = row.Ot("columnname");
				column.p = row.Ot("systemdatatype");
				column.o = row.Ot("other:internalName");
				column.P = Fmy.W(row.Ot("iskey"), false);
				column.k = Fmy.W(row.Ot("other:isDeleteKey"), false);
				column.T = Fmy.W(row.Ot("isreadonly"), false);
				columns.s(column.i.ToLower(), column);
				// When several columns carry a key flag, the last one read becomes keyColumn or
				// deleteKeyColumn.
				if (column.P)
				{
					keyColumn = column.i;
				}
				if (column.k)
				{
					deleteKeyColumn = column.i;
				}
			}
			FgF result = columns;
			return result;
		}
	}
}
