/*
 * The first class runs a table insert against a SOAP web service. It looks up exactly one table
 * schema, builds record XML from the current row or a temporary table's rows, and sends it through
 * a synchronous or asynchronous operation. Results come back through the HZ callback into che, and
 * PushResults then emits them. The base class qvH keeps the connection inputs in R and the SOAP
 * client in d, builds authentication and preference headers, and loads and links the XSD type
 * metadata once per version. The last class builds a deleteList request from the raw record inputs
 * and parses the write responses it gets back.
 */
using System;

namespace dno150J
{
	internal class qvB : qea, kX, eF
	{
		/// <summary>
		/// PushResults writes output values through this field and then calls KF on it, so Hv must
		/// set it before any results are pushed.
		/// </summary>
		private qFM currentInput;

		public string Fv()
		{
			string info = "";
			
			return info;		
		}

		public void Hv(qFM input)
		{
			// This is stored first because the later push of results reads it back.
			this.currentInput = input;

            f(input);
			string table = (string) input.KP("table");
			string listName = "";

			// Set parameters for execute table list
			chf.Fv("tablename", table);
			chf.Fv("connectionobject", qec.b(input));
			// Get list of matching tables (should be one if optimized)
			che.Clear();
			((qFI) input).iK(new kk(), chf, this);
				
			// The lookup must match exactly one table: no match and more than one match both stop
			// the insert with an exception.
			if (che.x() == 0)
			{
				throw new qcM("Unable to find a table that matches " + ((string) input.KP("tablename")) + ".");
			}
			else if (che.x() > 1)
			{
				throw new qcM("Only one table was requested yet information for multiple tables was returned when looking for " + ((string) input.KP("tablename")) + ".");
			}
			
			// Get schema of table
			qUd schema = (qUd) che.g(0);
			table = schema.KZ("tablename");

			// A table flagged hidden is rejected before any record is built.
			if (qad.t(schema.KZ("ishidden"), true))
			{
				throw new qcM("The table [" + table + "] is currently marked as hidden. Please try setting the IncludeChildTables connection property to True.");
			}

			// The flag defaults to false when the schema value is missing or can't be read; a
			// custom table also needs its internal id when its records are built.
			bool isCustomTable = qad.t(schema.KZ("iscustomtable"), false);
			string customTableId = "";
			
			if (isCustomTable)
			{
				customTableId = ((qUd) che.g(0)).KZ("internalid");
			}
			
			// Get temporary select table
			qYH service = (qYH) input.Kd("language.service");
			// The language service's "_query" item supplies the row limit, the execution mode read
			// by lB.r and, in temp-table mode, the name of the source table.
			qUd query = service.Ki("_query");
			chf.Fv("limit", query.KZ("limit"));

			qtz records = new qtz();
			qtz columns = new qtz();
			qtz extraColumns = new qtz();
			
			qGU columnPaths = new qGU();

			// An explicit listname wins; custom tables searched with "GetList" fall back to
			// "customValueList"; in every other case listName stays empty and records are built
			// directly instead of being merged as lists.
			if (!qad.dr(schema.KZ("listname")))
			{
				listName = schema.KZ("listname");
			}
			else if (isCustomTable && schema.KZ("searchname").Equals("GetList"))
			{
				listName = "customValueList";
			}
			
			// Both branches make the same call, and only custom tables then swap the table name
			// for "CustomRecord", which is later used as the record type and the result table
			// name.
			if (isCustomTable)
			{
				v(columns, extraColumns, columnPaths, this, table);
				table = "CustomRecord";
			}
			else
			{
				v(columns, extraColumns, columnPaths, this, table);
			}
			
			string namespaceUri = schema.KZ("namespaceuri");
			lB.XB mode = lB.r(query);
			// In any mode other than TempTable, only the single current row (filled from q.SZ) is
			// sent; in TempTable mode, all rows come from the named temporary table.
			qUd[] rows = new qUd[1];
			qUd row = q.Kc();
			qad.u(q.SZ(), row, false);
			
			if (mode != lB.XB.TempTable)
			{
				rows[0] = row;
			}
			else
			{
				rows = w(query.KZ("TempSelectTable"));
			}
			string typeName = table;
			
			// A custom table with no list name is built in one step as "CustomRecord" records and
			// skips the list merging below.
			if (isCustomTable && listName.Equals(""))
			{
				records = K(columns, "CustomRecord", namespaceUri, schema.KZ("tablename"), customTableId, rows);
			}
			else
			{
				if (!qad.dr(listName))
				{
					chf.Fv("listnames", listName);
					
					// The type name is cut at the first underscore, so a table named
					// "customer_addressbook" resolves the record type "customer".
					if (table.IndexOf('_') > -1)
					{
						typeName = table.Substring(0, table.IndexOf('_'));
					}
				}
				
				qvl recordType = null;
				
				if (isCustomTable)
				{
					recordType = k("customList");
				}
				else
				{
					recordType = k(typeName);
				}
				qGU listRecords = new qGU();
				qGF enumerator = null;
				qtz entries = new qtz();
				
				if (!qad.dr(listName))
				{
					qtz listColumns = new qtz();
					qtz internalIds = new qtz();
										
					// Internal ids are collected without duplicates, so rows that share one
					// internal id are fetched as one list record and merged into it.
					for (int i = 0; i < rows.Length; i++)
					{
						if (!internalIds.Contains(rows[i].KZ("internalid")))
						{
							internalIds.Add(rows[i].KZ("internalid"));
						}
					}
					listRecords = K(columns, recordType, schema.KZ("tablename"), internalIds, listColumns, this, listName, isCustomTable);
					MergeListValues(listRecords, rows, listColumns, columnPaths, recordType, isCustomTable);
				}
				else
				{
					entries = g(columnPaths, rows, recordType, listName);
				}
				
				// Only the non-list path builds its entries with h; list records fetched above are
				// appended afterwards, so entries holds the direct entries first and then the
				// merged list records.
				if (listName.Equals(""))
				{
					h(columnPaths, table, this, extraColumns, columns, entries, null);
				}
				
				for (enumerator = listRecords.Q(); enumerator.Ky(); )
				{
					string key = ((String) enumerator.KB());
					entries.Add(listRecords.E(key));
				}
				
				records = T(columns, recordType, entries, namespaceUri, isCustomTable ? schema.KZ("internalid") : "");
			}
			
			kX operation = null;
			bool useAsync = false;
			// Asynchronous services are used only when useasyncservices is set and reads as true;
			// a missing or unreadable value keeps the synchronous operation.
			if (!qad.dr(chg.KZ("useasyncservices")))
			{
				useAsync = qad.t(chg.KZ("useasyncservices"), false);
			}
			
			// Set up table for service creation
			if (useAsync)
			{
				operation = new qlz();
			}
			else
			{
				operation = new qlO();
			}

			// In SelectRecord mode only the first built record is sent through "record#", and che
			// is cleared first so that only this call's callbacks reach PushResults.
			if (mode == lB.XB.SelectRecord)
			{
				chf.Fv("record#", ((string) records.g(0)));
				
				// Execute create record
				che.Clear();
				k(operation, input, chf, this);
				
				if (useAsync)
				{
					V(table, true);
				}
				else
				{
					PushResults();
				}
			}
			else
			{
				// Every other mode hands the whole record list to X, which receives this object as
				// its callback target.
				X(table, operation, records, this, true);
			}
		}
		
		/// <summary>
		/// Merges each row's column values into the list record fetched for it, keyed by
		/// "customList" for custom tables or by the row's internal id otherwise; rows with no
		/// fetched record are skipped. List positions in listid are 1-based, so listid 3 writes to
		/// index 2 of the record's value list.
		/// </summary>
		private void MergeListValues(qGU listRecords, qUd[] rows, qtz listColumns, qGU columnPaths, qvl recordType, bool isCustomTable)
		{
			for (int i = 0; i < rows.Length; i++)
			{
				qUd row = rows[i];
				string recordKey = isCustomTable ? "customList" : row.KZ("internalid");
				string listId = row.KZ("listid");
				string valueId = row.KZ("valueid");

				if (!listRecords.ContainsKey(recordKey))
				{
					continue;
				}
				
				qUd record = (qUd) listRecords.E(recordKey);
				string [] names = row.KJ();
				// Reset for each row: once a value row matching valueid is found, later list
				// columns of the same row reuse that index without searching again.
				int valueIndex = -1;
				
				for (int j = 0; j < names.Length; j++)
				{
					if (columnPaths.ContainsKey(names[j].ToLower()))
					{
						string path = (String) columnPaths.E(names[j].ToLower());
						qvl fieldType = recordType;
						
						// Walks the column path one underscore-separated segment at a time,
						// resolving the field type at each step; path "addressbook_addr" gives
						// t(t(recordType, "addressbook"), "addr"). An underscore at position 0 is
						// not treated as a separator, so such a path is handled as one segment.
						while (path.Length > 0)
						{
							string part = "";
							
							if (path.IndexOf('_') > 0)
							{
								part = path.Substring(0, path.IndexOf('_'));
							}
							else
							{
								part = path;
							}
							fieldType = t(fieldType, part);
							
							if (path.IndexOf('_') > 0)
							{
								path = path.Substring(part.Length + 1);
							}
							else
							{
								path = path.Substring(part.Length);
							}
						}
						kU xml = new kU();
						xml.CT("ResolveXPathOnSet=false");
						
						// The column's raw value is parsed as XML and then rendered by J against
						// the resolved field type, using prefixes bound to the connection's API
						// version.
						xml.CK(row.Fl(names[j], 0));
					
						qGU namespaces = new qGU();
												
						namespaces.k("platformMsgs", String.Format("urn:messages_{0}.platform.webservices.netsuite.com", chg.KZ("version")));
						namespaces.k("platformCore", String.Format("urn:core_{0}.platform.webservices.netsuite.com", chg.KZ("version")));
						namespaces.k("platformCommon", String.Format("urn:common_{0}.platform.webservices.netsuite.com", chg.KZ("version")));
						
						xml.CB("/[1]");
						string value = J(fieldType, "            ", xml, false, namespaces, false);
						int index = qad.dv(listId);
						record.iN(names[j], value, index - 1);
					}
					else if (listColumns.Contains(names[j].ToLower()) && !qad.dr(listId))
					{
						int index = qad.dv(listId);
						record.iN(names[j], row.Fl(names[j], 0), index - 1);
					}
					else if (listColumns.Contains(names[j].ToLower()) && !qad.dr(valueId))
					{
						if (valueIndex > -1)
						{
							record.iN(names[j], row.Fl(names[j], 0), valueIndex);
						}
						else
						{
							// Every stored valueid that equals the row's valueid receives the
							// value, and valueIndex keeps the last match for the row's remaining
							// columns.
							for (int valueRow = 0; valueRow < record.Jm("valueid"); valueRow++)
							{
							
								if (valueId.Equals(record.Fl("valueid", valueRow)))
								{
									valueIndex = valueRow;
									record.iN(names[j], row.Fl(names[j], 0), valueIndex);
								}
							}
						}
					}
					else
					{
						// Columns that are neither path-mapped nor list columns overwrite the
						// record's single value of that name.
						record.Fv(names[j], row.Fl(names[j], 0));
					}
				}
			}
		}
		
		/// <summary>
		/// Emits each result that the callback collected: the result's values are copied into the
		/// output item, the returned internal id is published when present, and KF is called on the
		/// stored input once for every result.
		/// </summary>
		private void PushResults()
		{
			for (int i = 0; i < che.x(); i++)
			{
				qUd result = (qUd) che.g(i);
				qSt source = ((qUq) result).t();
				qSt target = ((qUq) q.Km()).t();
				target.o(source.M());
				
				if (!qad.dr(result.KZ("baseref_internalid")))
				{
					this.currentInput.FF("netsuite:internalid", result.KZ("baseref_internalid"));
				}
				
				this.currentInput.KF();
			}
		}
		
		/// <summary>
		/// Callback target passed to the table lookup and to the operations; every reported result
		/// is appended to che, which the caller clears before each call whose results it reads.
		/// </summary>
		public void HZ(qUd result)
		{
			che.Add(result);
		}
		
		public qvB()
		{
		}
	}
}

namespace dno150J
{
	/// <summary>
	/// A class that holds the common elements for all NetSuite operations. 
	/// </summary>

	internal class qvH : qvn
	{
		/// <summary>
		/// The SOAP client, created on first authentication and reused after that; h resets it with
		/// b() on every call.
		/// </summary>
		protected internal qlI d = null;
		protected internal string cin = "";
		protected internal string N = "";
		protected internal string s = "";
		protected internal qtz r = new qtz();
		protected internal qGU cio = new qGU();
		
		
		
		public qvH()
		{
			cim = "";
			D(false);
		}
		
		/// <summary>
		/// Throws when the named connection input is empty; C does the same for one indexed value
		/// of a multi-valued input.
		/// </summary>
		public void E(string name)
		{
			if (qad.dr(R.KP(name)))
			{
				throw qlk.E("Core", "Specify a value for {0}", new object[] { name });
			}
		}

		public void C(string name, int index)
		{
			if (qad.dr(R.Fc(name, index)))
			{
				throw qlk.E("Core", "Specify a value for {0}", new object[] { name });
			}
		}
		
		public string t()
		{
			string url = ((string) R.KP("webservicesurl"));
			
			if (url.StartsWith("http://"))
			{						
				throw qlk.E("Core", "An HTTPS URL must be used in order to connect to NetSuite Web Services.", new object[0]);
			}
			else if (!url.StartsWith("https://"))
			{
				url = "https://" + url;
			}
			
			if (url.Substring(8).IndexOf('/') > 0)
			{
				throw qlk.E("Core", "Subdirectories cannot be specified in the Web services URL. Use only the root, for example, webservices.na1.netsuite.com.", new object[0]);
			}

            return url;
		}

        /// <summary>
        /// The SOAP endpoint is the root plus a port path ending in the version input, so version
        /// "2013_1" ends in "/services/NetSuitePort_2013_1".
        /// </summary>
        public string k()
        {
            string endpoint = t() + "/services/NetSuitePort_" + ((string)R.KP("version"));

            return endpoint;
        }
		
		/// <summary>
		/// Builds an HTTP client from a copy of the connection settings with the auth scheme forced
		/// to NONE, so the request carries no HTTP-level credentials.
		/// </summary>
		protected internal qMU Q()
		{
			qUd settings = R.Kc();
			settings.JF(R.SZ());
			settings.Fv("authscheme", "NONE");
			qMU client = new qMU(settings);
			return client;
		}
		
		public void j()
		{
			h(true);
		}
		
		/// <summary>
		/// Cookies take precedence over credentials: when the cookies input is set, no passport
		/// header is built. Cookie entries are split on ';', entries without '=' are skipped, and a
		/// value keeps everything after its first '='. Namespace prefixes are registered even when
		/// authenticate is false.
		/// </summary>
		public void h(bool authenticate)
		{
			if (d == null)
			{
				d = new qlI(R);
			}
			this.d.b();
			
			if (!qad.dr(R.KP("cookies")) && authenticate)
			{
				string[] cookies = qad.dL(((string) R.KP("cookies")), ';');
				for (int i = 0; i < cookies.Length; i++)
				{
					string cookie = cookies[i];
					
					if (cookie.IndexOf('=') == -1)
					{
						continue;
					}
					
					string name = cookie.Substring(0, cookie.IndexOf('='));
					string value = "";
					value = cookie.Substring(cookie.IndexOf('=') + 1);
					this.d.Y(name, value);
				}
			}
			else if (authenticate)
			{
				// Passport authentication needs all three of user, password and account id; the
				// role element is added only when roleid is given.
				if (qad.dr(R.KP("user")) || qad.dr(R.KP("password")) || qad.dr(R.KP("accountid")))
				{
					throw qlk.E("Core", "Specify the user, password, and account Id to authenticate to NetSuite.", new object[0]);
				}
				
				string role = "";
				
				if (!qad.dr(R.KP("roleid")))
				{
					role = "      <platformCore:role internalId=\"" + qad.dt(R.KP("roleid")) + "\"/>\r\n";
				}

                string passportFormat = "    <platformMsgs:passport>\r\n      <platformCore:email>{0}</platformCore:email>\r\n      <platformCore:password>{1}</platformCore:password>\r\n      <platformCore:account>{2}</platformCore:account>\r\n{3}    </platformMsgs:passport>\r\n";
				
				this.d.D(string.Format(passportFormat, qad.dt(R.KP("user")), qad.dt(R.KP("password")), qad.dt(R.KP("accountid")), role));
			}
			this.d.L("platformMsgs", string.Format("urn:messages_{0}.platform.webservices.netsuite.com", R.KP("version")));
			this.d.L("platformCore", string.Format("urn:core_{0}.platform.webservices.netsuite.com", R.KP("version")));
			this.d.L("platformCommon", string.Format("urn:common_{0}.platform.webservices.netsuite.com", R.KP("version")));
		}
		
		/// <summary>
		/// Returns the text of the SOAP response, prefixed with "Error Code: " and the fault
		/// detail's code when a fault code is present. A response that can't be parsed yields
		/// whatever message was set before the failure, an empty string if nothing was, instead of
		/// an exception.
		/// </summary>
		public string A(string response)
		{
			string message = "";

			try
			{
		    	kU xml = new kU();
		    	
				xml.CK(response);
				xml.CB("");
				
				message = xml.k();
				
				if (xml.Cl("/Envelope/Body/Fault/detail/[1]/code"))
				{
					xml.CB("/Envelope/Body/Fault/detail/[1]/code");
					message = "Error Code: " + xml.k() + "\r\n" + message;
				}
			}
			catch (Exception)
			{
			}
				
			return message;
		}
		
		/// <summary>
		/// Only the "webservices" service maps to a host, with sandbox choosing the sandbox host;
		/// any other name returns an empty string.
		/// </summary>
		public static string Q(string service, bool sandbox)
		{
			string host = "";
			
			if (service.Equals("webservices"))
			{
				if (sandbox)
				{
					host = "webservices.sandbox.netsuite.com";
				}
				else
				{
					host = "webservices.netsuite.com";
				}
			}
		
			return host;
		}
			
		/// <summary>
		/// Writes a message only when logfile and verbosity are both set and the verbosity (default
		/// 1) is at least the given level; failures while logging are swallowed so the caller's
		/// operation goes on.
		/// </summary>
		protected internal static void L(qFM input, string message, int level)
		{
			try
			{
				if (input != null && !qad.dr(input.KP("logfile")) && !qad.dr(input.KP("verbosity")) && qad.g(input.KP("verbosity"), 1) >= level)
				{
					qcS.k(((string) input.KP("logfile"))).x(qad.g(input.KP("verbosity"), 1), message);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Loads XSD type metadata for the version into a folder per environment and version, such
		/// as base + "production_2013_1" plus the qtO.L() suffix. Each sandbox or production
		/// version is loaded once, tracked by qle.C. Cached .xsd files are read when any exist;
		/// otherwise the WSDL is downloaded and each imported schema is fetched, cached and loaded.
		/// Type references are resolved afterwards.
		/// </summary>
		protected internal void V(qFM input)
		{
			string version = input.KP("version");
			bool useSandbox = qad.t(R.KP("usesandbox"), false);
			
			bool throwOnFileError = true;
			
			// exceptiononfilewrite defaults to true; false only turns directory creation, listing
			// and cache-write failures into log entries, while read and download failures still
			// throw.
			if (!qad.dr(input.KP("exceptiononfilewrite")))
			{
				throwOnFileError = qad.t(input.KP("exceptiononfilewrite"), true);
			}
						
			string folder = input.KP("netsuitemetadatafolder");
			
			if (qad.dr(folder))
			{
				throw qlk.E("Core", "NetsuiteMetadataFolder must be specified.", new object[0]);
			}
			else if (!folder.EndsWith(qtO.L()))
			{
				folder = folder + qtO.L();
			}
			
			if (useSandbox)
			{
				folder = folder + "sandbox_" + version + qtO.L();
			}
			else
			{
				folder = folder + "production_" + version + qtO.L();
			}
			qGd<string> loadedVersions = qle.C();
			
			// The lock serializes metadata loading, so the loaded-versions check and the marking
			// at the end act as one step across concurrent callers.
			lock(metadataLock)
			{
				try
				{
					if (!qad.dX(folder))
					{
						qad.g(qad.dI(folder));
					}
				}
				catch (Exception ex)
				{
					L(input, "Encountered an error when attempting to create a directory at " + folder + ".", 2);
					
					if (throwOnFileError)
					{
						throw new qcM(qad.XM(ex));
					}
				}
				
				string[] schemaFiles = new string[0];

				try
				{
					schemaFiles = qad.j(folder, "*.xsd");
				}
				catch (Exception ex)
				{
					L(input, "Encountered an error when attempting to list files in " + folder + ".", 2);
					
					if (throwOnFileError)
					{
						throw new qcM(qad.XM(ex));
					}
				}
				
				// The key carries a "sandbox" prefix so that sandbox and production metadata of
				// the same version are tracked separately.
				if (!loadedVersions.Contains(useSandbox ? "sandbox" + version : version))
				{
					if (schemaFiles.Length > 0)
					{
						for (int i = 0; i < schemaFiles.Length; i++)
						{
							string content = null;

							try
							{
								content = qad.M(schemaFiles[i]);
							}
							catch (Exception ex)
							{
								L(input, "Encountered an error when attempting to read from file " + schemaFiles[i] + ".", 2);
								
								throw new qcM(qad.XM(ex));
							}
							qle schemaLoader = new qle(input, version, useSandbox);
							schemaLoader.u(content, schemaFiles[i]);
						}				
					}
					else
					{				
						qMU client = this.Q();
						string url = string.Format("https://" + Q("webservices", qad.t(input.KP("usesandbox"), false)) + "/wsdl/v{0}_0/netsuite.wsdl", version);
						qtz schemaUrls = new qtz();

						try
						{
							string document = client.V(url);
							
							// An HTML page or a "Not Found" body means the WSDL for that version
							// doesn't exist, and it is reported as an invalid version.
							if (document.Trim().StartsWith("<html>") || document.Contains("Not Found"))
							{
								throw new qcM(String.Format("The url {0} was not valid. Please check the specified Version to make sure it is a valid NetSuite version. If the version was recently released, it may not be available for usage in the Web API yet.", url));
							}
						
							qlj wsdlParser = new qlj(input);
							qGd<string> paths = new qGd<string>();
							paths.Add("/definitions/types/schema/import");
							wsdlParser.k(document, paths, null, false);
							qtz imports = wsdlParser.Q();
							for (int i = 0; i < imports.x(); i++)
							{
								qvI schemaImport = (qvI) imports.g(i);
								string location = schemaImport.I.p("schemaLocation");
								schemaUrls.Add(schemaImport.I.p("schemaLocation"));
							}
						}
						catch (Exception ex)
						{
							throw new qcM(qad.XM(ex));
						}
						finally
						{
							// Each client is closed in finally when its Q() check is false, on
							// success and on failure alike.
							if (!client.Q())
							{
								client.V();
							}
						}
						
						qGU baseTypes = new qGU();
						baseTypes.k("base", "platformCore:Record");
						
						for (int i = 0; i < schemaUrls.x(); i++)
						{
							client = this.Q();

							try
							{
								url = (string) schemaUrls.g(i);
									
								// Only schema locations ending in ".xsd" are accepted; any other
								// one aborts the whole load.
								if (!url.EndsWith(".xsd"))
								{
									throw qlk.E("Core", "The URL {0} could not be parsed. The URL must end with .xsd.", new object[] { url });
								}
						
								string document = client.V(url);
								
								if (!qad.dr(folder))
								{
									string fileName = url.Substring(("http://" + Q("webservices", qad.t(R.KP("usesandbox"), false))).Length + 6).Replace("/", "_");	
									string directory = qad.dI(folder);
									
									if (!directory.EndsWith(qtO.L()))
									{
										directory += qtO.L();
									}
									
									string[] existing = null;
									
									try
									{
										existing = qad.j(directory, fileName);
									}
									catch (Exception ex)
									{
										L(input, "Encountered an error when attempting to list files in " + directory + ".", 2);
										
										throw new qcM(qad.XM(ex));
									}
									
									// A schema already cached under the same file name is not
									// overwritten, but the downloaded copy is still loaded.
									if (existing.Length == 0)
									{
									
										fileName = directory + fileName;
										
										try
										{
											qad.s(document, fileName);										
										}
										catch (Exception ex)
										{
											L(input, "Encountered an error when attempting to write to file " + fileName + ".", 2);
											
											if (throwOnFileError)
											{
												throw new qcM(qad.XM(ex));
											}
										}
									}
								}
	
								qle schemaLoader = new qle(input, version, useSandbox);
								schemaLoader.u(document, url);
							}
							catch (Exception ex)
							{
								throw new qcM(qad.XM(ex));
							}
							finally{
								if (!client.Q())
								{
									client.V();
								}
							}
						}
					}
					
					// The version is marked as loaded only after every schema has loaded, so an
					// exception above leaves it unmarked and the next call tries again.
					qle.C(useSandbox ? "sandbox" + version : version);
					
					qGU types = new qle(input, version, useSandbox).j();
					
					for (qGF enumerator = types.Q(); enumerator.Ky(); )
					{
						string key = ((String) enumerator.KB());
						o(types, ((qvl) types.E(key)));
					}
				}
			}
		}

		/// <summary>
		/// Links an element to its type: when x is unset and f is non-empty, it takes the entry
		/// keyed s + ":" + f and throws if that key is absent. It then recurses into the children
		/// of complex elements, so one call on a top-level type links its whole tree.
		/// </summary>
		protected internal void o(qGU types, qvl element)
		{
			if ((element.x == null) && !(element.f.Equals("")))
			{
				if (types.ContainsKey(element.s + ":" + element.f))
				{
					element.x = (qvl) types.E(element.s + ":" + element.f);
				}
				else
				{
					throw qlk.E("DescribeNativeLists", "The type {0} for element {1} was not recognized.", new object[] { element.f, element.T });
				}
			}
			
			if (element is qvM)
			{
				qvM complex = (qvM) element;
				
				for (int i = 0; i < complex.v.x(); i++)
				{
					qvl child = ((qvl) complex.v.g(i));
					o(types, child);
				}
			}
		}
		
		/// <summary>
		/// Reads an optional boolean input; o and k default to false, and f below defaults to true
		/// when the input is missing.
		/// </summary>
		protected internal bool o(qFM input)
		{
			if (!qad.dr(input.KP("warningAsError")))
			{
				return ((bool) qad.t(input.KP("warningAsError"), false));
			}
			else
			{
				return false;
			}
		}
		
		protected internal bool k(qFM input)
		{
			if (!qad.dr(input.KP("disableMandatoryCustomFieldValidation")))
			{
				return ((bool) qad.t(input.KP("disableMandatoryCustomFieldValidation"), false));
			}
			else
			{
				return false;
			}
		}
		
		protected internal bool f(qFM input)
		{
			if (!qad.dr(input.KP("ignoreReadOnlyFields")))
			{
				return ((bool) qad.t(input.KP("ignoreReadOnlyFields"), true));
			}
			else
			{
				return true;
			}
		}
		
		/// <summary>
		/// Builds the SOAP preferences header from the three boolean inputs, with each flag written
		/// as "true" or "false".
		/// </summary>
		protected internal string Q(qFM input)
		{
			string[] parts = new string[7];
			parts[0] = "    <platformMsgs:preferences>\r\n      <platformMsgs:warningAsError>";
			parts[1] = o(input) ? "true" : "false";
			parts[2] = "</platformMsgs:warningAsError>\r\n      <platformMsgs:disableMandatoryCustomFieldValidation>";
			parts[3] = k(input) ? "true" : "false";
			parts[4] = "</platformMsgs:disableMandatoryCustomFieldValidation>\r\n      <platformMsgs:ignoreReadOnlyFields>";
			parts[5] = f(input) ? "true" : "false";
			parts[6] = "</platformMsgs:ignoreReadOnlyFields>\r\n    </platformMsgs:preferences>\r\n";
			string preferences = String.Concat(parts);
			return preferences;
		}
		
		/// <summary>
		/// The xml describing the SSL outputs.
		/// </summary>
		public static string cim = "<output name=ssl:issuer          desc='The issuer of the SSL certificate.' /><output name=ssl:subject         desc='The subject of the SSL certificate.' /><output name=ssl:effectivedate    desc='A date before which the certificate is not valid.'/><output name=ssl:expirationdate   desc='A date after which the certificate is not valid.'/><output name=ssl:issuer           desc='The issuer of the SSL certificate.' /><output name=ssl:publickey        desc='The public key of the certificate.'/><output name=ssl:serialnum        desc='The serial number of the certificate encoded as a String.'/><output name=ssl:status#          desc='Shows the progress of the secure connection. Only returned if &apos;showsslstatus&apos; is TRUE.'/><output name=ssl:subject          desc='The subject of the SSL certificate.' />";
		private static string metadataLock = "";
	}
}
namespace dno150J
{
	internal class qvM : qvl
	{
		/// <summary>
		/// Only v is walked as the child element list during type linking.
		/// </summary>
		public qtz E = new qtz();
		public qtz v = new qtz();
		public qvM()
		{
		}
	}
}
namespace dno150J
{
	internal sealed class qvI
	{
		public qGd<qvI> x = new qGd<qvI>();
		/// <summary>
		/// Holds attribute values by name; the WSDL import step reads "schemaLocation" from it.
		/// </summary>
		public qGt<string, string> I = new qGt<string, string>();
		public qGt<string, string> q = new qGt<string, string>();
		public string ciq = null;
		public string A = "";
		public string k = "";
		public qvI N = null;
		public qvI()
		{
		}
	}
}
namespace dno150J
{
	internal class qvO : qvH, kX
	{
		
		/// <summary>
		/// Gets a description of the web service.
		/// </summary>
		/// 
		/// <returns>The xml description of the web service operation.</returns>		
		
		public string Fv()
		{
			string info = "<rsb:info desc='A list of records to delete from NetSuite.'><ns prefix='netsuite' name='http://www.melmetro.com/ns?NetsuiteOps/v1/'/><input name='webservicesurl' desc='The url for the web services the user is connecting to. For example: https://webservices.na1.netsuite.com' /><input name='resturl'   desc='The url for the rest domain the user is connecting to. For example: https://rest.na1.netsuite.com' /><input name='systemurl' desc='The url for the system domain the user is connecting to. For example: https://system.na1.netsuite.com' /><input name='roleid'    desc='The id of the role for the user.' /><input name='accountid' desc='The account associated with the user.' /><input name='user'      desc='Your netsuite user name.' /><input name='password'  desc='Your netsuite password.' /><input name='cookies'   desc='Optional cookies to pass to NetSuite in case a session is already established.' /><input name='version'   desc='The version of the NetSuite API in usage.' default='2013_1' required='true'/><input name='usesandbox'  desc='A boolean indicating if you would like to use the sandbox.' default='false'/><input name='warningAsError'  desc='A boolean indicating if warnings should be returned as errors.' default='false'/><input name='disableMandatoryCustomFieldValidation'  desc='A boolean indicating if mandatory custom field validation should be disabled.' default='false'/><input name='ignoreReadOnlyFields'  desc='A boolean indicating if you would like to use the sandbox.' default='true'/><input name='useaggregatepostfix'  desc='A boolean indicating if you would like to append the aggregate postfix to aggregate column names.' default='true'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='timeout'           desc='Timeout, in seconds, for the operation to complete. Zero (0) means no timeout.' default='60' /><input name='proxy_server'      desc='IP Address or host name of the proxy server used for the request.' source='proxy_server' /><input name='proxy_auto'        desc='Whether or not Proxy should be detected from Windows system settings. This takes precedence over other proxy settings and is not available in Java.' source='proxy_auto' value='TRUE,FALSE' default='FALSE' /><input name='proxy_port'        desc='Port number of the proxy server.' source='proxy_port' /><input name='proxy_user'        desc='User ID used to authenticate with the proxy server.' source='proxy_user' /><input name='proxy_password'    desc='Password used to authenticate with the proxy server.' source='proxy_password' /><input name='proxy_authscheme'  desc='The proxy server&apos;s authentication scheme.'  values='BASIC, DIGEST, PROPRIETARY, NONE, NTLM' def='BASIC' /><input name='proxy_authtoken'   desc='The proxy authentication token.' /><input name='proxy_ssltype'     desc='The proxy server&apos;s SSL type.'  values='AUTO, ALWAYS, NEVER, TUNNEL' def='AUTO'/><input name='firewall_server'   desc='IP Address or host name of the firewall.' source='firewall_host' /><input name='firewall_port'     desc='Port number of the firewall.' source='firewall_port' /><input name='firewall_user'     desc='User ID used to authenticate with the firewall.' source='firewall_user' /><input name='firewall_password' desc='Password used to authenticate with the firewall.' source='firewall_password' /><input name='firewall_type'     desc='The type of the firewall.' values='NONE,TUNNEL,SOCKS4,SOCKS5' source='firewall_type' default='NONE'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name='logfile'           desc='The connector will log the exchange/transferred data to this file.'/><input name=internalconfig#     desc='Sets a configuration setting on component.'/><input name='record#' desc='The complete xml entry to delete a single record.'/><input name=sslcert             desc='The SSL certificate to be accepted from the server. Any other certificate will be rejected. This can take the form of a full PEM certificate, the path to a file containing the certificate, the public key, the MD5 thunbprint or the SHA1 thumbprint. If not specified any valid certificate will be accepted.' def='TRUSTED'/><input name=showsslstatus       desc='Whether to return the list of SSL status messages.' values='FALSE,TRUE' default='FALSE'/><input name='pusherrors' desc='A boolean indicating if error messages in the response from NetSuite should be pushed instead of thrown as an Exception. This is useful when bulk inserting.' default='false'/><output name='baseref_internalid' desc='The id of the deleted record.'/><output name='*' desc='Other outputs may also be returned.'/>" + qvH.cim + "</rsb:info>";
			return info;
		}
		
		/// <summary>
		/// Deletes a list of records from NetSuite.
		/// </summary>
		
		public void Hv(qFM input)
		{
			R = input;
			
			E("webservicesurl");
			// At least the first record must be non-empty before authentication starts.
			C("record", 0);
			
			// Authenticate
			this.j();
			// The client is first pointed at the validated root URL, then at the versioned
			// endpoint just before sending.
			this.d.Y(t());

			string header = "";
			int i = 0;
			this.d.b("deleteList");

			this.d.L(String.Format("urn:messages_{0}.platform.webservices.netsuite.com", input.KP("version")));
            // The header combines the client's existing header content, which holds the passport
            // when one was built, with the preference flags.
            header = this.d.Q();
			header += this.Q(input);
			this.d.D(header);

            // The account id is checked even when cookie authentication was used, and this happens
            // after the client is set up but before any request is sent.
            if (qad.dr(input.KP("accountid")))
            {
                throw qlk.E("DeleteList", "An account must be specified in order to login to NetSuite.", new object[0]);
            }

			qGO body = new qGO();
			
			body.Jq(String.Format("    <deleteList xmlns=\"urn:messages_{0}.platform.webservices.netsuite.com\">\r\n", input.KP("version")));
			
			// Each record is appended verbatim as pre-built XML, so each input must already hold
			// one complete record entry.
			for (i = 0; i < input.Ky("record"); i++)
			{
				body.Jq(input.Fc("record", i));
			}
			
			body.Jq("    </deleteList>\r\n");
			d.E(body.ToString());

            d.Y(k());
			 
			string response = this.d.w();
			qlj parser = new qlj(input);

			bool pushErrors = false;


            // pusherrors is passed to the parser only when it is set; otherwise the parser keeps
            // its own default.
            if (!qad.dr(input.KP("pusherrors")))
            {
                pushErrors = qad.t(input.KP("pusherrors"), false);
                parser.V(pushErrors);
            }
						
			qGd<string> pushPaths = new qGd<string>();
			pushPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse/baseref");
			qGd<string> errorPaths = new qGd<string>();
			errorPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse/status/statusdetail");
			qGd<string> resultPaths = new qGd<string>();
			resultPaths.Add("/envelope/body/deletelistresponse/writeresponselist/writeresponse");
			// Result, error and push paths are set on the parser before it reads the response.
			parser.t(resultPaths);
			parser.L(errorPaths);

			parser.b(response, pushPaths);
		}
		
		public qvO()
		{
		}
	}
}
