/*
 * Several RSB operations share this file. doZ.XQ copies connection settings onto an item. dyH
 * works out a table's repeat elements and uri, then calls dSf or dSG with itself as callback. dyU
 * pushes one listing row per table, naming each table from its xpath segments. dyB loads content
 * from a uri or from text and hands it to cwa, holding any parse error in H until loading ends.
 * dyS reads values from a stored document through map:* entries. Exec in dyH and dyU calls
 * N(context) before it reads the inherited k, U and cvv.
 */
using System;
using MelmeTro;
namespace dwo200f
{
	internal class doZ
	{
		/// <summary>
		/// Each block writes the connection value only when Hv.xz holds for the item's own
		/// attribute and fails for the connection's value. An item attribute for which Hv.xz fails
		/// is never replaced here.
		/// </summary>
		public static void XQ(MelmeTro.RSBContext context, MelmeTro.RSBItem item)
		{
			ro connection = (ro) context.GetObject("connection");
			ok.E(item, connection);
			// connectionid skips the item-side test the other settings use, so it is set whenever
			// the connection's _userconnection passes Hv.xz.
			if (!Hv.xz(connection.QC("_userconnection")))
			{
				item.SetAttr("connectionid", connection.QC("_userconnection"));
			}
			// Location is only tested here; the value written comes from connection.pH().
			if (Hv.xz(item.GetAttr("filelocation")) && !Hv.xz(connection.QC("Location")))
			{
				item.SetAttr("filelocation", connection.pH());
			}
			if (Hv.xz(item.GetAttr("backwardscompatibilitymode")) && !Hv.xz(connection.QC("BackwardsCompatibilityMode")))
			{
				item.SetAttr("backwardscompatibilitymode", connection.QC("BackwardsCompatibilityMode"));
			}
			if (Hv.xz(item.GetAttr("uriseparator")) && !Hv.xz(connection.QC("URISeparator")))
			{
				item.SetAttr("uriseparator", connection.QC("URISeparator"));
			}
			if (Hv.xz(item.GetAttr("uri")) && !Hv.xz(connection.QC("URI")))
			{
				item.SetAttr("uri", connection.QC("URI"));
			}
			// dxj.s runs after the uri-related attributes above are filled and before the ones
			// below, so it sees uri, uriseparator and filelocation but none of the later settings.
			dxj.s(context, item, connection);
			if (Hv.xz(item.GetAttr("xpath")) && !Hv.xz(connection.QC("XPath")))
			{
				item.SetAttr("xpath", connection.QC("XPath"));
			}
			if (Hv.xz(item.GetAttr("flattenarrays")) && !Hv.xz(connection.QC("FlattenArrays")))
			{
				item.SetAttr("flattenarrays", connection.QC("FlattenArrays"));
			}
			if (Hv.xz(item.GetAttr("flattenobjects")) && !Hv.xz(connection.QC("FlattenObjects")))
			{
				item.SetAttr("flattenobjects", connection.QC("FlattenObjects"));
			}
			if (Hv.xz(item.GetAttr("qualifycolumns")) && !Hv.xz(connection.QC("QualifyColumns")))
			{
				item.SetAttr("qualifycolumns", connection.QC("QualifyColumns"));
			}
			if (Hv.xz(item.GetAttr("datamodel")) && !Hv.xz(connection.QC("DataModel")))
			{
				// The value is upper-cased before it is compared with dyf's K, Q and o and before
				// it is stored. Any other value throws before datamodel is set, and the settings
				// after this block are then left untouched.
				string dataModel = connection.QC("DataModel").ToUpper();
				if (!dataModel.ToUpper().Equals(dyf.K) && !dataModel.ToUpper().Equals(dyf.Q) && !dataModel.ToUpper().Equals(dyf.o))
				{
					throw new MelmeTro.RSBException("JSONStreamTablesParser", "Invalid DataModel Specified: " + dataModel);
				}
				item.SetAttr("datamodel", dataModel);
			}
			if (Hv.xz(item.GetAttr("pushattributes")) && !Hv.xz(connection.QC("PushAttributes")))
			{
				item.SetAttr("pushattributes", connection.QC("PushAttributes"));
			}
			if (Hv.xz(item.GetAttr("rowscandepth")) && !Hv.xz(connection.QC("RowScanDepth")))
			{
				item.SetAttr("rowscandepth", connection.QC("RowScanDepth"));
			}
			if (Hv.xz(item.GetAttr("pagesize")) && !Hv.xz(connection.QC("PageSize")))
			{
				item.SetAttr("pagesize", connection.QC("PageSize"));
			}
			if (Hv.xz(item.GetAttr("typedetectionscheme")) && !Hv.xz(connection.QC("typedetectionscheme")))
			{
				item.SetAttr("typedetectionscheme", connection.QC("typedetectionscheme"));
			}
			if (Hv.xz(item.GetAttr("metadatadiscoveryuri")) && !Hv.xz(connection.QC("MetadataDiscoveryURI")))
			{
				item.SetAttr("metadatadiscoveryuri", connection.QC("MetadataDiscoveryURI"));
			}
			if (Hv.xz(item.GetAttr("tableidentificationoptions")) && !Hv.xz(connection.QC("TableIdentificationOptions")))
			{
				// TableIdentificationOptions, PushKeyColumn and PrefixColumns are stored
				// upper-cased; the other settings are stored as the connection returns them.
				item.SetAttr("tableidentificationoptions", connection.QC("TableIdentificationOptions").ToUpper());
			}
			if (Hv.xz(item.GetAttr("pushkeycolumn")) && !Hv.xz(connection.QC("PushKeyColumn")))
			{
				item.SetAttr("pushkeycolumn", connection.QC("PushKeyColumn").ToUpper());
			}
			if (Hv.xz(item.GetAttr("keycolumnname")) && !Hv.xz(connection.QC("KeyColumnName")))
			{
				item.SetAttr("keycolumnname", connection.QC("KeyColumnName"));
			}
			if (Hv.xz(item.GetAttr("columnprefixdelimiter")) && !Hv.xz(connection.QC("ColumnPrefixDelimiter")))
			{
				item.SetAttr("columnprefixdelimiter", connection.QC("ColumnPrefixDelimiter"));
			}
			if (Hv.xz(item.GetAttr("prefixcolumns")) && !Hv.xz(connection.QC("PrefixColumns")))
			{
				item.SetAttr("prefixcolumns", connection.QC("PrefixColumns").ToUpper());
			}
			if (Hv.xz(item.GetAttr("pathdelimiter")) && !Hv.xz(connection.QC("PathDelimiter")))
			{
				item.SetAttr("pathdelimiter", connection.QC("PathDelimiter"));
			}
			if (Hv.xz(item.GetAttr("identifyaggregates")) && !Hv.xz(connection.QC("IdentifyAggregates")))
			{
				item.SetAttr("identifyaggregates", connection.QC("IdentifyAggregates"));
			}
			if (Hv.xz(item.GetAttr("enablepaging")) && !Hv.xz(connection.QC("enablepaging")))
			{
				item.SetAttr("enablepaging", connection.QC("enablepaging"));
			}
			if (Hv.xz(item.GetAttr("sorttablecolumns")) && !Hv.xz(connection.QC("sorttablecolumns")))
			{
				item.SetAttr("sorttablecolumns", connection.QC("sorttablecolumns"));
			}
			if (Hv.xz(item.GetAttr("sorttablecolumnsordinal")) && !Hv.xz(connection.QC("sorttablecolumnsordinal")))
			{
				item.SetAttr("sorttablecolumnsordinal", connection.QC("sorttablecolumnsordinal"));
			}
			if (Hv.xz(item.GetAttr("includeresourcecolumns")) && !Hv.xz(connection.QC("includeresourcecolumns")))
			{
				item.SetAttr("includeresourcecolumns", connection.QC("includeresourcecolumns"));
			}
			if (Hv.xz(item.GetAttr("generateschemaoptions")) && !Hv.xz(connection.QC("generateschemaoptions")))
			{
				item.SetAttr("generateschemaoptions", connection.QC("generateschemaoptions"));
			}
			if (Hv.xz(item.GetAttr("ignorecontenttype")) && !Hv.xz(connection.QC("IgnoreContentType")))
			{
				item.SetAttr("ignorecontenttype", connection.QC("IgnoreContentType"));
			}
			if (Hv.xz(item.GetAttr("accept")) && !Hv.xz(connection.QC("Accept")))
			{
				item.SetAttr("accept", connection.QC("Accept"));
			}
			if (Hv.xz(item.GetAttr("acceptcontenttype")) && !Hv.xz(connection.QC("AcceptContentType")))
			{
				item.SetAttr("acceptcontenttype", connection.QC("AcceptContentType"));
			}
			if (Hv.xz(item.GetAttr("encodepostdata")) && !Hv.xz(connection.QC("encodepostdata")))
			{
				item.SetAttr("encodepostdata", connection.QC("encodepostdata"));
			}
		}
	}
	/// <summary>
	/// Acts as both operation and callback. Exec fills k and passes this to cvv.Call, so each item
	/// the called operation produces comes back through FireItem.
	/// </summary>
	internal class dyH : dyf, MelmeTro.RSBOperation, MelmeTro.RSBCallback
	{
		/// <summary>
		/// Set in Exec before cvv.Call and read by FireItem, so they must be filled before the call
		/// is made.
		/// </summary>
		internal string catalogName;
		internal string schemaName;

		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			N(context);
			// When ok.Fn fails for cvv, Exec returns before any call is made, and no rows are
			// produced.
			if (!ok.Fn(cvv))
			{
				return;
			}
			catalogName = U.Qe();
			schemaName = U.QM();
			// Hv.ol gets false as its second argument here, and its result picks v or p.
			if (Hv.ol(k.GetAttr("BackwardsCompatibilityMode"), false))
			{
				v(context);
			}
			else
			{
				p(context);
			}
		}

		public void v(MelmeTro.RSBContext context)
		{
			// The connection's rowscandepth fills the attribute only when k has none that passes
			// Hv.xz.
			if (Hv.xz(k.GetAttr("rowscandepth")) && !Hv.xz(U.QC("rowscandepth")))
			{
				k.SetAttr("rowscandepth", U.QC("rowscandepth"));
			}

			k.SetAttr("getallrepeatelementtags", "TRUE");
			if (!Hv.xz(k.GetAttr("xpath")))
			{
				int index = 0;
				// Each string Hv.FV returns for xpath with the ";" argument becomes repeatelement
				// at index 0, 1, 2 and so on, in order.
				string[] xpaths = Hv.FV(k.GetAttr("xpath"), true, ";");
				foreach (string xpath in xpaths)
				{
					k.SetAttr("repeatelement", xpath, index);
					index++;
				}
			}

			// The uri from dxj.N replaces "URI" only when Hv.xz fails for it; otherwise k keeps
			// the uri it already had.
			if (dxj.D(k.GetAttr("uri")))
			{
				string uri = dxj.N(cvv, k, "XML,TXT", cvv.GetInput("tablename"));
				if (!Hv.xz(uri))
				{
					k.SetAttr("URI", uri);
				}
			}

			cvv.Call((MelmeTro.RSBOperation)new dSf(), k, (MelmeTro.RSBCallback)this);
		}

		public void p(MelmeTro.RSBContext context)
		{
			string discoveryUri = k.GetAttr("metadatadiscoveryuri");
			// flag holds when DataModel (K when the setting is absent) upper-cased equals o.
			// Dotted table names are then read as root, middle and last parts.
			bool flag = Hv.om(U.QC("DataModel"), K).ToUpper().Equals(o);
			string tableName = Hv.om(k.GetAttr("tablename"), "");
			string xpath = null;
			if (flag)
			{
				string excludePaths = null;
				string parentTableName = null;
				string parentTablePath = null;
				string rootName = "";
				string lastName = "";
				string childName = "";
				string middleName = "";
				if (flag)
				{
					// For "root.mid.leaf", firstDot is 4 and lastDot is 8. So lastName is read
					// from position 9, rootName between 0 and 4, childName from 5 and middleName
					// between 5 and 8. A name with no dot, or one whose only dot is at position 0,
					// leaves all four empty.
					int lastDot = tableName.LastIndexOf('.');
					if (lastDot > 0)
					{
						lastName = qyo.D(tableName, lastDot + 1);
						int firstDot = tableName.IndexOf('.');
						rootName = qyo.b(tableName, 0, firstDot);
						childName = qyo.D(tableName, firstDot + 1);
						if (firstDot < lastDot)
						{
							middleName = qyo.b(tableName, firstDot + 1, lastDot);
						}
					}
				}

				bool found = false;
				// Any failure in the lookup is swallowed. Fields assigned before the failure keep
				// their new values, and found is set only when every step ran.
				try
				{
					pSi definition = ok.T(context, (!Hv.xz(lastName)) ? lastName : tableName, false);
					discoveryUri = definition.de("metadatadiscoveryuri");
					Hv.ol(definition.de("pusherrorsinresultset"), false);
					xpath = definition.de("xpath");
					excludePaths = definition.de("excludepaths");
					parentTableName = definition.de("parenttablename");
					parentTablePath = definition.de("parenttablepath");
					k.SetAttr("repeatelement", xpath);
					if (!Hv.xz(excludePaths))
					{
						// Each entry Hv.DJ returns from excludepaths with separator dyf.a is
						// stored as excludecolumnpaths at its own index.
						string[] paths = Hv.DJ(excludePaths, dyf.a);
						for (int i = 0; i < paths.Length; i++)
						{
							k.SetAttr("excludecolumnpaths", paths[i], i);
						}
					}

					k.SetAttr("parenttablepath", parentTablePath);
					found = true;
				}
				catch (System.Exception)
				{
				}

				// If the definition gave no xpath, the root part is tried next, then k's own
				// xpath. With still no xpath the call throws.
				if (Hv.xz(xpath) && !Hv.xz(rootName))
				{
					try
					{
						pSi rootDefinition = ok.T(context, rootName, false);
						discoveryUri = rootDefinition.de("metadatadiscoveryuri");
						Hv.ol(rootDefinition.de("pusherrorsinresultset"), false);
						xpath = rootDefinition.de("xpath");
					}
					catch (System.Exception)
					{
					}
					if (Hv.xz(xpath))
					{
						xpath = k.GetAttr("xpath");
					}

					if (Hv.xz(xpath))
					{
						throw new MelmeTro.RSBException("XMLGet", "Vertically flattening tables defined in RSD files is not permitted.  A XMLPath must be specified to vertically flatten this table.");
					}
					string parentPath = dyf.m(k, xpath, rootName, childName, Hv.om(U.QC("DataModel"), K));
					// For "root.mid.leaf", ".mid" is appended to the path dyf.m returns. A name
					// with only one dot has an empty middleName and keeps that path as it is.
					k.SetAttr("parenttablepath", (!Hv.xz(middleName)) ? (parentPath + "." + middleName) : parentPath);
				}
				else if (!found)
				{
					// A failed lookup with no root part to fall back on ends here, before the
					// repeatelement check, and nothing is called.
					return;
				}
			}
			else
			{
				string baseName = "";
				string remainder = "";
				// Outside the o data model only the first dot counts. "a.b.c" gives the text
				// between 0 and 1 as baseName and the text from 2 as remainder.
				int dot = tableName.IndexOf('.');
				if (dot > 0)
				{
					baseName = qyo.b(tableName, 0, dot);
					remainder = qyo.D(tableName, dot + 1);
				}

				try
				{
					pSi definition = ok.T(context, (!Hv.xz(baseName)) ? baseName : tableName, false);
					discoveryUri = definition.de("metadatadiscoveryuri");
					Hv.ol(definition.de("pusherrorsinresultset"), false);
					xpath = definition.de("xpath");
				}
				catch (System.Exception)
				{
				}

				if (Hv.xz(xpath))
				{
					xpath = k.GetAttr("xpath");
				}

				dyf.m(k, xpath, baseName, remainder, Hv.om(U.QC("DataModel"), K));
			}
			// Every path above must leave at least one repeatelement on k before the call can go
			// ahead.
			if (k.GetAttrCount("repeatelement") == 0)
			{
				throw new MelmeTro.RSBException("XMLGet", "Unable to identify table.  Ensure that the table name and XPath are set correctly.");
			}
			// Without a discovery uri from a definition or from k, dxj.x is run and k's first uri
			// takes its place.
			if (Hv.xz(discoveryUri))
			{
				dxj.x(cvv, k, l, cvu);
				discoveryUri = k.GetAttr("uri", 0);
			}
			k.SetAttr("uri", discoveryUri);
			k.SetAttr("getallrepeatelementtags", "TRUE");
			cvv.Call((MelmeTro.RSBOperation)new dSG(), k, (MelmeTro.RSBCallback)this);
		}

		/// <summary>
		/// Adds the catalog and schema names captured in Exec to cvv's output, then pushes. This
		/// happens once for every callback item.
		/// </summary>
		public void FireItem(MelmeTro.RSBItem item)
		{
			cvv.SetOutput("BaseCatalogName", catalogName);
			cvv.SetOutput("BaseSchemaName", schemaName);
			cvv.PushItem();
		}
	}
	/// <summary>
	/// Pushes one row per discovered table. base.k is written throughout because this class's
	/// method k hides the inherited member k.
	/// </summary>
	internal class dyU : dyf, MelmeTro.RSBOperation
	{
		internal string catalogName;
		internal string schemaName;
		internal bool pushErrorsInResultSet = false;
		public string Info()
		{
			string info = "";
			return info;
		}

		public void Exec(MelmeTro.RSBContext context)
		{
			N(context);
			catalogName = U.Qe();
			schemaName = U.QM();
			if (Hv.ol(base.k.GetAttr("BackwardsCompatibilityMode"), false))
			{
				// A null array from dxj.k passes null to f; otherwise only the first uri is used.
				string[] uris = dxj.k(base.k.GetAttr("URI", 0), cvv, base.k, true);
				f(context, (uris == null) ? null : uris[0]);
			}
			else
			{
				// The result of dxj.x is kept so the single-table row in k can carry
				// pusherrorsinresultset.
				pushErrorsInResultSet = dxj.x(cvv, base.k, l, cvu);
				k(context);
			}
		}

		/// <summary>
		/// Pushes at most one row: named by the TableName setting, or "XMLData" when k has both uri
		/// and xpath. Otherwise nothing is pushed.
		/// </summary>
		public void f(MelmeTro.RSBContext context, string uri)
		{
			if (!Hv.xz(U.QC("TableName")))
			{
				cvv.SetOutput("tablename", U.QC("TableName"));
				cvv.SetOutput("other:uri", uri);
				s();
				cvv.PushItem();
			}
			else if (!Hv.xz(base.k.GetAttr("uri")) && !Hv.xz(base.k.GetAttr("xpath")))
			{
				cvv.SetOutput("tablename", "XMLData");
				cvv.SetOutput("other:uri", uri);
				s();
				cvv.PushItem();
			}
		}

		public void k(MelmeTro.RSBContext context)
		{
			// A metadatadiscoveryuri on k replaces uri before the test below, so it takes
			// priority.
			if (!Hv.xz(base.k.GetAttr("metadatadiscoveryuri")))
			{
				base.k.SetAttr("uri", base.k.GetAttr("metadatadiscoveryuri"));
			}

			if (Hv.xz(base.k.GetAttr("uri", 0)))
			{
				return;
			}
			string discoveryUri = base.k.GetAttr("uri", 0);
			bool multipleTables = Hv.om(U.QC("DataModel"), dyf.K).ToUpper().Equals(o);
			qyl joinedPaths = new qyl();
			pjk<string> paths;
			// Without an XPath setting, paths are gathered from the repeatelement of each item
			// that dSl feeds back. Otherwise they come from E over k's xpath.
			if (Hv.xz(U.QC("XPath")))
			{
				MelmeTro.RSBItem[] feed = cvv.GetFeed((MelmeTro.RSBOperation)new dSl(), base.k, (MelmeTro.RSBItem)null);
				paths = new pjk<string>();
				for (int i = 0; i < feed.Length; i++)
				{
					string repeatElement = feed[i].GetAttr("repeatelement");
					paths.Add(repeatElement);
				}
			}
			else
			{
				paths = E(base.k.GetAttr("xpath"));
			}
			string[] pathArray = Hv.bQ(paths.E(typeof(string)));
			// The paths are joined with dyf.a between entries. Paths "/a/b" and "/a/c" give
			// "/a/b", then dyf.a, then "/a/c".
			foreach (string path in pathArray)
			{
				if (joinedPaths.PX() > 0)
				{
					joinedPaths.CZ(dyf.a);
				}

				joinedPaths.CZ(path);
			}

			dyf.XQ(paths, U.QC("DataModel"));
			// A fixed TableName outside the o data model yields a single row carrying every path.
			if (!multipleTables && !Hv.xz(U.QC("TableName")))
			{
				cvv.SetOutput("tablename", U.QC("TableName"));
				cvv.SetOutput("other:metadatadiscoveryuri", discoveryUri);
				if (joinedPaths.PX() > 0)
				{
					cvv.SetOutput("other:xpath", joinedPaths.ToString());
				}

				s();
				cvv.PushItem();
				return;
			}
			if (multipleTables)
			{
				qpy<string, string> usedNames = new qpy<string, string>();
				qpy<string, string> tables = new qpy<string, string>();
				string currentPath;
				// The name is taken from the last segment. When two paths share a name, both are
				// prefixed with earlier segments. For [a,x,item] then [b,y,item], the first is
				// renamed "x_item" and the second becomes "y_item". "item" stays in usedNames, so
				// a third path ending in item is also prefixed.
				for (int j = 0; j < paths.dP(); j++)
				{
					currentPath = paths.XM(j);
					string[] parts = Hv.FV(currentPath, true, "/");
					int index = 0;
					string name = "xml";
					if (parts.Length > 0)
					{
						index = parts.Length - 1;
						name = parts[index];
					}

					// A path ending in the element marker takes its name from the segment before
					// it. A path of only the marker keeps the name "xml".
					if (name.Equals(jl.J) && index > 0)
					{
						index--;
						name = parts[index];
					}
					else if (name.Equals(jl.J))
					{
						name = "xml";
					}

					while (usedNames.ContainsKey(name) && index > 0)
					{
						usedNames.b(name, "");
						if (tables.ContainsKey(name))
						{
							string otherPath = tables.D(name);
							if (otherPath.Equals(currentPath))
							{
								break;
							}
							string[] otherParts = Hv.FV(otherPath, true, "/");
							int otherIndex = otherParts.Length - 1;
							string otherName = otherParts[otherIndex];
							if (otherName.Equals(jl.J))
							{
								otherIndex--;
								otherName = otherIndex < 0 ? name : otherParts[otherIndex];
							}

							// The other table's name grows until it is longer than the current
							// candidate, or until it runs out of segments.
							while (otherName.Length <= name.Length && otherIndex > 0)
							{
								otherIndex--;
								otherName = otherParts[otherIndex] + "_" + otherName;
							}

							tables.A(name);
							tables.b(otherName, otherPath);
							usedNames.b(otherName, "");
						}

						index--;
						name = parts[index] + "_" + name;
					}

					// Only when no segments are left and the name is still taken does a number get
					// added, counting up from 2: "item2", then "item3".
					if (index == 0 && tables.ContainsKey(name))
					{
						int suffix = 2;
						while (tables.ContainsKey(name + suffix))
						{
							suffix++;
						}

						name += suffix;
					}

					usedNames.b(name, "");
					tables.b(name, currentPath);
				}

				usedNames.Clear();
				// Reverse map from path to table name, used to find each table's parent by name.
				qpy<string, string> tablesByPath = new qpy<string, string>();
				qoZ keys = tables.x();
				while (keys.Pn())
				{
					string key = (string)keys.Py();
					tablesByPath.b(tables.D(key), key);
				}

				keys = tables.x();
				while (keys.Pn())
				{
					string table = (string)keys.Py();
					currentPath = tables.D(table);
					cvv.SetOutput("tablename", table);
					cvv.SetOutput("other:metadatadiscoveryuri", discoveryUri);
					cvv.SetOutput("other:xpath", currentPath);
					qyl excludePaths = new qyl();
					string parentPath = "";
					using (qyH<string> enumerator = paths.b())
					{
						while (enumerator.MoveNext())
						{
							string other = enumerator.Current;
							if (other.Equals(currentPath))
							{
								continue;
							}
							// Paths starting with this table's path are listed as exclusions,
							// joined with dyf.a. Those ending in "/" plus jl.J go through qyo.b
							// with end position other.Length - 2 instead.
							if (other.StartsWith(currentPath))
							{
								if (excludePaths.PX() > 0)
								{
									excludePaths.CZ(dyf.a);
								}

								if (other.EndsWith("/" + jl.J))
								{
									excludePaths.CZ(qyo.b(other, 0, other.Length - 2));
									continue;
								}

								excludePaths.CZ(other);
							}
							else if (currentPath.StartsWith(other + "/") && other.Length > parentPath.Length)
							{
								parentPath = other;
							}
						}
					}

					cvv.SetOutput("other:excludepaths", excludePaths.ToString());
					// parenttablename is written only when the parent path is itself one of the
					// tables.
					if (tablesByPath.ContainsKey(parentPath))
					{
						cvv.SetOutput("other:parenttablename", tablesByPath.D(parentPath));
					}

					cvv.SetOutput("other:parenttablepath", parentPath);
					s();
					cvv.PushItem();
				}

				return;
			}
			// rootPath starts as the first path and is replaced by any later path it starts with.
			// ["/a/b", "/a"] ends at "/a".
			string rootPath = "";
			using (qyH<string> enumerator = paths.b())
			{
				while (enumerator.MoveNext())
				{
					string path = enumerator.Current;
					if (rootPath.Length == 0)
					{
						rootPath = path;
					}
					else if (rootPath.StartsWith(path))
					{
						rootPath = path;
					}
				}
			}

			string tableName = "XMLData";
			if (!Hv.xz(rootPath))
			{
				// The table name is the text after the last '/'. Empty text gives "xml". A marker
				// segment is dropped and the segment before it is used, falling back to "xml" for
				// a root with nothing before it.
				int slash = rootPath.LastIndexOf('/');
				tableName = qyo.D(rootPath, slash + 1);
				if (Hv.xz(tableName))
				{
					tableName = "xml";
				}
				else if (tableName.Equals(jl.J))
				{
					rootPath = qyo.b(rootPath, 0, slash);
					slash = rootPath.LastIndexOf('/');
					if (slash > 0 || rootPath.Length > 1)
					{
						tableName = qyo.D(rootPath, slash + 1);
					}
					else
					{
						tableName = "xml";
					}
				}
			}

			cvv.SetOutput("tablename", tableName);
			cvv.SetOutput("other:metadatadiscoveryuri", discoveryUri);
			if (pushErrorsInResultSet)
			{
				cvv.SetOutput("other:pusherrorsinresultset", "TRUE");
			}

			if (joinedPaths.PX() > 0)
			{
				cvv.SetOutput("other:xpath", joinedPaths.ToString());
			}

			s();
			cvv.PushItem();
		}

		/// <summary>
		/// Each entry from Hv.FV over dyf.a passes through jl.an, and an entry equal to one already
		/// collected is skipped, so each value appears once.
		/// </summary>
		private pjk<string> E(string xpath)
		{
			string[] parts = Hv.FV(xpath, true, dyf.a);
			pjk<string> paths = new pjk<string>();
			foreach (string part in parts)
			{
				string item = jl.an(part, true);
				if (!paths.Contains(item))
				{
					paths.Add(item);
				}
			}

			pjk<string> result = paths;
			return result;
		}

		/// <summary>
		/// Columns every pushed listing row shares; TableType is always "TABLE".
		/// </summary>
		private void s()
		{
			cvv.SetOutput("BaseCatalogName", catalogName);
			cvv.SetOutput("BaseSchemaName", schemaName);
			cvv.SetOutput("TableType", "TABLE");
		}
	}
	/// <summary>
	/// Loads content for cwa. H holds the first error caught from cwa and is thrown from p's
	/// finally block once loading ends. closed lets m turn failures during loading into a quiet
	/// stop.
	/// </summary>
	internal class dyB
	{
		internal dyo cvz;
		internal jc cwa;
		public static string P = "pxml";
		public static string Y = "/";
		protected internal dkH w = null;
		protected internal MelmeTro.RSBException H = null;
		private bool closed = false;
		protected internal bool S = true;
		protected internal bool M = false;
		/// <summary>
		/// Read only on the uriType 13 path when S is false: "BASE64", "HTML" and "XML" each pick a
		/// transform, and any other value leaves the content as decoded.
		/// </summary>
		protected internal string q = "NONE";
		protected internal void p(MelmeTro.RSBContext context)
		{
			ro connection = (ro)context.GetObject("connection");
			string fileLocation = context.GetInput("filelocation");
			string uri = context.GetInput("uri");
			string text = context.GetInput("text");
			bool skipParsing = !Hv.ol(context.GetInput("parsedata"), true);
			// At least one of uri and text is required; when both are given, uri wins and text is
			// ignored.
			if (Hv.xz(uri) && Hv.xz(text))
			{
				throw new Hk("The uri or text attribute must be specified.");
			}

			bool failed = false;
			M = false;
			if (!Hv.xz(uri))
			{
				try
				{
					int uriType = dxd.q(uri, connection);
					// uriType 0 means the uri could not be resolved; 11 and 12 route through dyo,
					// and 13 resolves against filelocation.
					if (uriType == 0)
					{
						throw new Hk("Could not resolve URI " + uri + ", check that a file exists there");
					}

					if (uriType == 13)
					{
						uri = Hv.f(fileLocation, Hv.b(uri));
						if (!S)
						{
							byte[] buffer = Hv.J(context, uri);
							bool[] detected = new bool[1];
							int[] offset = new int[1];
							// The detected encoding defaults to "utf-8". When detected[0] stays
							// false, offset 0 is used so no leading bytes are skipped.
							string encoding = dyx.A(buffer, "utf-8", detected, offset);
							if (!detected[0])
							{
								offset[0] = 0;
							}
							string content = Hv.C(buffer, offset[0], buffer.Length - offset[0], encoding);
							if (q.Equals("BASE64"))
							{
								content = Hv.ba(content);
							}
							else if (q.Equals("HTML"))
							{
								content = Hv.KJ(content);
							}
							else if (q.Equals("XML"))
							{
								content = Hv.Kp(content);
							}
							i(content);
							v();
							// This return still runs the finally block, which calls Release and v
							// again, or throws H if i or v stored an error.
							return;
						}
					}

					MelmeTro.RSBItem requestItem = context.CreateItem();
					Hv.iL(context.GetInputItem(), requestItem, false);
					requestItem.SetAttr("URI", uri);
					ok.E(requestItem, connection);
					dxj.s(context, requestItem, connection);
					dxq request = new dxq(context, requestItem);
					// cwa takes precedence as handler; dyy is used only when there is no cwa and
					// parsedata is false.
					if (cwa != null)
					{
						request.E((dS)cwa);
					}
					else if (skipParsing)
					{
						request.E((dS)new dyy(this));
					}

					if (uriType == 11 || uriType == 12)
					{
						cvz = new dyo(request, cwa);
						w = dkm.A().nu(request, cvz);
					}
					else if (uriType == 13)
					{
						w = dkm.A().nu(request, (dS)new dyx(request));
					}
					else
					{
						w = dkm.A().uI(request);
					}

					dBN callback = new dBN(request.m(), request.r());
					w.Pg((MelmeTro.RSBCallback)callback);
				}
				catch (System.Exception ex)
				{
					// After m has closed the loader, the failure is dropped and loading ends
					// normally. Otherwise RSBExceptions are rethrown as is and other exceptions
					// are wrapped in Hk.
					failed = true;
					if (closed)
					{
						failed = false;
					}
					else
					{
						if (ex is MelmeTro.RSBException)
						{
							throw;
						}
						throw new Hk(ex);
					}
				}
				finally
				{
					// On failure or with no stored error, the loader is released and cwa finished.
					// A stored H is thrown only after a run that did not fail.
					if (failed || H == null)
					{
						Release();
						v();
					}
					else
					{
						throw H;
					}
				}
				return;
			}
			i(text);
			v();
		}

		/// <summary>
		/// Sets closed before anything else, so a p still running treats its failure as a stop. A
		/// second call returns at once, and all exceptions here are swallowed.
		/// </summary>
		public void m()
		{
			if (closed)
			{
				return;
			}
			try
			{
				closed = true;
				v();
				if (w != null)
				{
					w.FK();
				}
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// An RSBException from cwa is kept in H instead of thrown, so p can raise it after
		/// cleanup.
		/// </summary>
		public void i(string text)
		{
			try
			{
				if (cwa != null)
				{
					cwa.q(text);
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				H = ex;
			}
		}

		/// <summary>
		/// Other exceptions are wrapped in Hk, so H always holds an RSBException or an Hk.
		/// </summary>
		public void v()
		{
			try
			{
				if (cwa != null)
				{
					cwa.w();
				}
			}
			catch (MelmeTro.RSBException ex)
			{
				H = ex;
			}
			catch (System.Exception ex2)
			{
				H = new Hk(ex2);
			}
		}

		private void Release()
		{
			if (w != null)
			{
				w.FQ();
			}
		}
	}
	internal class dyS : MelmeTro.RSBOperation
	{
		public string Info()
		{
			string info = "";
			return info;
		}

		/// <summary>
		/// Reads values from the document stored under the handle input. Each map:* entry names an
		/// output column and the path to read it from.
		/// </summary>
		public void Exec(MelmeTro.RSBContext context)
		{
			dyN document = dSp.J(context, context.GetInput("handle"));
			qyj mappings = Hv.AJ(context.GetInputItem(), "map:*");
			if (mappings.E() == 0)
			{
				throw new MelmeTro.RSBException("DOMGet", "At least one entry for map:* required by DOMGet operation");
			}

			qoN<string> elements = new qoN<string>();
			// An empty repeatelement adds an empty prefix; every other one adds the elements dGv.p
			// finds. With no repeatelement at all, a single empty prefix reads from the document
			// root.
			if (context.GetInputCount("repeatelement") > 0)
			{
				bool recurse = Hv.oJ(context.GetInput("recursenodes"), false);
				for (int i = 0; i < context.GetInputCount("repeatelement"); i++)
				{
					string repeatElement = Hv.om(context.GetInput("repeatelement", i), "");
					if (Hv.xz(repeatElement))
					{
						elements.Add("");
					}
					else
					{
						elements.T(dGv.p(document, repeatElement, recurse));
					}
				}
			}
			else
			{
				elements.Add("");
			}

			bool itemMode = Hv.of(Hv.om(context.GetInput("repeatmode"), "ITEM"), "ITEM");
			for (int j = 0; j < elements.b(); j++)
			{
				string prefix = elements.v(j);
				// A non-empty prefix gets a trailing "/" so the mapping path joins onto it.
				if (!Hv.xz(prefix) && !prefix.EndsWith("/"))
				{
					prefix += "/";
				}

				qoZ keys = mappings.q();
				while (keys.Pn())
				{
					string column = (string)keys.Py();
					string mapping = (string)mappings.b(column);
					string value = dSp.E(document, prefix + mapping);
					// In ITEM mode, each element is its own row and null values are not set.
					// Otherwise one row is built, holding column values at index j, with null
					// written as "". Two elements and a column "name" give two rows in ITEM mode
					// but one row with name[0] and name[1] in other modes.
					if (itemMode)
					{
						if (value != null)
						{
							context.SetOutput(column, value);
						}
					}
					else
					{
						context.SetOutput(column, (value == null) ? "" : value, j);
					}
				}

				if (itemMode)
				{
					context.PushItem();
				}
			}

			if (!itemMode)
			{
				context.PushItem();
			}
		}
	}
}
