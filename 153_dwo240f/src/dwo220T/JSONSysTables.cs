/*
 * Qyz lists the tables a JSON source exposes. Qzj tests the connection. Qyz.Exec stores the
 * catalog and schema names, then stops unless lC.RN(dtw) is true. It then either writes one row
 * through W (BackwardsCompatibilityMode) or records pushErrorsInResultSet and calls D. D takes its
 * paths from the JSONPath attribute, split by SplitJsonPaths, or from the repeatelement of each
 * item that dtw.GetFeed returns. It names one table per path or one for all paths, and turns paths
 * into "$" form through ToJsonPath. Qzj.Exec looks for schemas in two ways, wraps any failure in
 * Wg, and pushes a success row only if nothing was thrown.
 */
using System;

namespace dwo220T
{
	/// <summary>
	///  Provides information on the available tables.
	/// </summary>
	class Qyz : Qyt, MelmeTro.RSBOperation
	{
		internal string catalogName;
		internal string schemaName;
		/// <summary>
		/// Set only in the non-compatible branch of Exec. D reads it for the JSONROWS row and the
		/// single document-model row; relational rows and the root-TableName row never carry it.
		/// </summary>
		internal bool pushErrorsInResultSet = false;
		
		public string Info()
		{
			string srvTxt = "<op name=\"JSONSysTables\"> \n" + 
				"<title language=\"en\">JSONSysTables</title>\n" + 
				"<desc language=\"en\">Outputs information on the available tables.</desc>\n" +
				"<returns type=\"schema\">\n" +
				" <column name=\"TableName\" type=\"System.String\" required=\"false\"><purpose language=\"en\">Name of the table.</purpose></column>\n" +
				" <column name=\"BaseCatalogName\" type=\"System.String\" required=\"false\"><purpose language=\"en\">The catalog name of the table.</purpose></column>\n" +
				" <column name=\"BaseSchemaName\" type=\"System.String\" required=\"false\"><purpose language=\"en\">The schema name of the table.</purpose></column>" +
			    " <column name=\"TableType\" type=\"System.String\" required=\"false\"><purpose language=\"en\">TABLE|VIEW</purpose></column>\n" +
			    " <column name=\"Description\" type=\"System.String\" required=\"false\"><purpose language=\"en\">Description of the table.</purpose></column>\n" +
			    "</returns>\n" +
				"<params>\n" +
				"</params>\n" +
				"</op>\n";
				return (srvTxt);
		}
		
		public void Exec(MelmeTro.RSBContext ctx)
		{ 
			oX(ctx);
			// Both W and D copy these two fields into every row they push, so they must be set
			// before either runs.
			catalogName = U.SS(); schemaName = U.SR();
			bool isJSON = lC.RN(dtw);
			// When lC.RN returns false, the operation ends here and pushes no rows.
			if (!isJSON) return;
			
			if (Wv.wv(I.GetAttr("BackwardsCompatibilityMode"),false)) 
			{
				// Only the first URI returned is passed on; a null array passes a null uri to W.
				string[] uris = QtM.D(I.GetAttr("URI", 0), dtw, I, true);
				W(ctx, uris != null ? uris[0] : null); 
			}
			else
			{
				// Must be assigned before D, which reads the field while building rows.
				pushErrorsInResultSet = QtM.Q(dtw, I, x, j);
			//pushes a row per table
			D(ctx); 
			}
		}
		
		public void W(MelmeTro.RSBContext ctx, string uri)
		{
			// W pushes at most one row. It uses the TableName value when Wv.gm is false for it.
			// Otherwise it uses the fixed name JSONData, but only if Wv.gm is false for the uri
			// attribute. In the remaining case nothing is pushed.
			if (!Wv.gm(U.nA("TableName"))) 
			{	
				dtw.SetOutput("BaseCatalogName", catalogName);
				dtw.SetOutput("BaseSchemaName", schemaName);
				dtw.SetOutput("tablename", U.nA("TableName"));
				dtw.SetOutput("TableType", "TABLE");
				dtw.SetOutput("other:uri", uri);					
				dtw.PushItem();
			}
			else
			{
				if (!Wv.gm(I.GetAttr("uri")))
				{
					dtw.SetOutput("BaseCatalogName", catalogName);
					dtw.SetOutput("BaseSchemaName", schemaName);
					dtw.SetOutput("tablename", "JSONData");
					dtw.SetOutput("TableType", "TABLE");
					dtw.SetOutput("other:uri", uri);
					dtw.PushItem();
				}
			}
		}

		///<summary>Pushes a row per table that it Supports.</summary>
		public void D(MelmeTro.RSBContext ctx)
		{
			string aliasName, uri, AddPath, path;
			bool dataModelIsRelational, IsDiscoverySchema;
			string pathSep;
			gCx<string> jsonPaths;
			Pkl excludePaths = new Pkl(); 
			MelmeTro.RSBItem[] itms;
			int i;
			// This overwrites the uri attribute, so the later uri reads and the
			// other:metadatadiscoveryuri outputs carry the discovery URI.
			if (!Wv.gm(I.GetAttr("metadatadiscoveryuri")))
				I.SetAttr("uri", I.GetAttr("metadatadiscoveryuri"));
			// aliasName names the JSONROWS table, the "/json" root path, and the fallback name in
			// the document model.
			aliasName = Qyt.N(I, null);
			if (Wv.wf(U.nA("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS")) 
			{
				// JSONROWS needs an explicit JSONPath, because rows are never discovered in this
				// branch.
				if (Wv.gm(I.GetAttr("JSONPath")))
					throw new MelmeTro.RSBException("JSONSysTables", "A JSONPath value must be specified when using the " + U.nA("JSONFormat").ToUpper() + " JSONFormat.");
				dtw.SetOutput("BaseCatalogName", catalogName);
				dtw.SetOutput("BaseSchemaName", schemaName);
				
				// Each entry is routed by its prefix, and the count given to PkH.x equals that
				// prefix's length: column: 7, columnname: 11, row: 4, rowvalue: 9. An entry
				// without a prefix sets rowspath. Later entries overwrite earlier outputs with the
				// same key.
				using (Pkx<string> jpaths = SplitJsonPaths(I.GetAttr("jsonpath")).Q())
					while (jpaths.MoveNext())
					{
						string s = jpaths.Current;
						if (s.StartsWith("column:"))
							dtw.SetOutput("columnspath", ToJsonPath(PkH.x(s, 7)));
						else if (s.StartsWith("columnname:"))
							dtw.SetOutput("columnnamepath", ToJsonPath(PkH.x(s, 11)));
						else if (s.StartsWith("row:"))
							dtw.SetOutput("rowspath", ToJsonPath(PkH.x(s, 4)));
						else if (s.StartsWith("rowvalue:"))
							dtw.SetOutput("rowvaluepath", ToJsonPath(PkH.x(s, 9)));
						else
							dtw.SetOutput("rowspath", ToJsonPath(s));
					}
				dtw.SetOutput("jsonformat", U.nA("JSONFormat").ToUpper());
				dtw.SetOutput("tablename", aliasName);
				dtw.SetOutput("TableType", "TABLE");
				if (pushErrorsInResultSet)
					dtw.SetOutput("other:pusherrorsinresultset", "TRUE");
				dtw.PushItem();
			}
			else
			{
				// Without a uri at index 0, the non-JSONROWS branch pushes nothing.
				if (Wv.gm(I.GetAttr("uri", 0)))
					return;
				uri = I.GetAttr("uri", 0);
				dataModelIsRelational = Wv.wf(U.nA("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
				pathSep = Wv.wf(U.nA("PathSeparator"), "_");
				//Without a JSONPath the paths are discovered from the document; otherwise only the given paths are used.
				if (Wv.gm(I.GetAttr("jsonpath"))) 
				{
					// In discovery, each feed item's repeatelement becomes a path. Its ToJsonPath
					// form is joined into excludePaths with ";" between entries.
					itms = dtw.GetFeed(new rPC(), I, null);
					jsonPaths = new gCx<string>();
					for (i = 0; i < itms.Length; i++)
					{
						path = itms[i].GetAttr("repeatelement");
						jsonPaths.Add(path);
						if (excludePaths.H() > 0)
							excludePaths.hA(";");
						excludePaths.hA(ToJsonPath(path));
					}
				}
				else
				{
					// Given paths are already de-duplicated by SplitJsonPaths, so each appears
					// once in excludePaths.
					jsonPaths = SplitJsonPaths(I.GetAttr("jsonpath"));
					using (Pkx<string> jpaths = jsonPaths.Q())
						while (jpaths.MoveNext())
						{
							string s = jpaths.Current;
							if (excludePaths.H() > 0)
								excludePaths.hA(";");
							excludePaths.hA(ToJsonPath(s));
						}
				}
				Qyt.t(jsonPaths, U.nA("DataModel"));
				string rootTableName = U.nA("TableName");
				// A TableName outside the relational model yields one row under that name,
				// carrying all the paths in other:jsonpath.
				if (!dataModelIsRelational && !Wv.gm(rootTableName))
				{
					dtw.SetOutput("BaseCatalogName", catalogName);
					dtw.SetOutput("BaseSchemaName", schemaName);
					dtw.SetOutput("tablename", rootTableName);
					dtw.SetOutput("TableType", "TABLE");
					dtw.SetOutput("other:metadatadiscoveryuri", uri);
					if (excludePaths.H() > 0)
						dtw.SetOutput("other:jsonpath", excludePaths.ToString());
					dtw.PushItem();
				}
				else
				{
					if (dataModelIsRelational)
					{
						// aliasedPaths records every name ever used, including names later given
						// up. flatTableToQualifyPath maps each current table name to its full
						// path. An earlier path can be renamed when a later one collides with it.
						PoP<string, string> aliasedPaths = new PoP<string, string>();
						PoP<string, string> flatTableToQualifyPath = new PoP<string, string>();
						for (i = 0; i < jsonPaths.Pj(); i++)
						{
							path = jsonPaths.wj(i);
							string[] segments = Wv.IU(path, true, "/");
							int currPos = segments.Length - 1;
							AddPath = Wv.Is(segments[currPos], ".", pathSep);
							IsDiscoverySchema = false;
							bool existingIsDiscoverySchema = false;
							// A final segment equal to rj.Q is skipped: the name comes from the
							// segment before it, and the path is flagged for the "_child" rules
							// below.
							if (AddPath.Equals(rj.Q))
							{
								currPos--;
								AddPath = segments[currPos];
								IsDiscoverySchema = true;
							}
							// Top-level collisions get a numeric suffix starting at 2. If "a" and
							// "a2" are taken, the new name is "a3".
							if (currPos == 0 && flatTableToQualifyPath.ContainsKey(AddPath))
							{
								int rangeIndex = 2;
								while (flatTableToQualifyPath.ContainsKey(AddPath + rangeIndex))
									rangeIndex++;
								AddPath = AddPath + rangeIndex;
							}
							if (path.Equals("/json"))
								AddPath = aliasName;
							
							// On a collision, the earlier holder is renamed by prefixing its own
							// parent segments until the name is longer than the contested one. The
							// new path is prefixed with its next parent segment. Example with "_":
							// /json/a/x is first named x; then /json/b/x collides, so the first
							// becomes a_x and the second b_x.
							while (aliasedPaths.ContainsKey(AddPath) && currPos > 0)
							{
								// The contested name stays recorded, so no later path can take it
								// again.
								aliasedPaths.Rf(AddPath, "");
								
								if (flatTableToQualifyPath.ContainsKey(AddPath))
								{	
									string existingPath = flatTableToQualifyPath.H(AddPath);
									// A repeated path keeps its current name instead of being
									// renamed against itself.
									if (existingPath.Equals(path))
										break;
									string[] existing = Wv.IU(existingPath, true, "/");
									int currPos1 = existing.Length - 1;
									string lastExistingPathSegment = existingPath.Equals("/json") ? AddPath : existing[currPos1];
									if (lastExistingPathSegment.Equals(rj.Q))
									{
										currPos1--;
										
										if (currPos1 > 0)
											lastExistingPathSegment = existing[currPos1];
										existingIsDiscoverySchema = true;
									}
									while (lastExistingPathSegment.Length <= AddPath.Length && currPos1 > 0)
									{
										currPos1--;
										if (currPos1 == 0)
											break;
										if (existing[currPos1].Equals(rj.Q))
											lastExistingPathSegment = existing[currPos1] + "_child_" + lastExistingPathSegment;
										else
											lastExistingPathSegment = existing[currPos1] + pathSep + lastExistingPathSegment;
									}
									if (!IsDiscoverySchema && existingIsDiscoverySchema && flatTableToQualifyPath.ContainsKey(lastExistingPathSegment))
										lastExistingPathSegment = lastExistingPathSegment + "_child";
									// The earlier table is moved from its old key to the qualified
									// key; its path is unchanged.
									flatTableToQualifyPath.e(AddPath);
									flatTableToQualifyPath.Rf(lastExistingPathSegment, existingPath);
									aliasedPaths.Rf(lastExistingPathSegment, "");
								}
								currPos--;
								if (currPos > 0)
									AddPath = segments[currPos] + pathSep + AddPath;
							}
							if (IsDiscoverySchema && flatTableToQualifyPath.ContainsKey(AddPath))
								AddPath = AddPath + "_child";
							if (currPos == 0 && flatTableToQualifyPath.ContainsKey(AddPath))
							{
								int rangeIndex = 2;
								while (flatTableToQualifyPath.ContainsKey(AddPath + rangeIndex))
									rangeIndex++;
								AddPath = AddPath + rangeIndex;
							}
							aliasedPaths.Rf(AddPath, "");
							flatTableToQualifyPath.Rf(AddPath, path);
						}
						// Push a table for each path.
						aliasedPaths.Clear();
						// The reverse map lets each row report its parent table's final name.
						PoP<string, string> pathToAlias = new PoP<string, string>();
						Puz evt = flatTableToQualifyPath.G();
						while (evt.fu())
						{
							AddPath = (string)evt.iZ();
							pathToAlias.Rf(flatTableToQualifyPath.H(AddPath), AddPath);
						}
						evt = flatTableToQualifyPath.G();
						while (evt.fu())
						{
							AddPath = (string)evt.iZ();
							path = flatTableToQualifyPath.H(AddPath);
							dtw.SetOutput("BaseCatalogName", catalogName);
							dtw.SetOutput("BaseSchemaName", schemaName);
							dtw.SetOutput("tablename", AddPath);
							dtw.SetOutput("TableType", "TABLE");
							dtw.SetOutput("other:metadatadiscoveryuri", uri);
							dtw.SetOutput("other:jsonpath", ToJsonPath(path));
							// excludepaths gathers the other paths that start with this one.
							// parenttablename holds the path, not the name, of the longest other
							// path that is this path's prefix followed by "/". Example: for
							// /json/a/b among /json/a and /json/a/b/c, it excludes /json/a/b/c and
							// the parent is /json/a.
							Pkl excludepaths = new Pkl(); string parenttablename = "";
							using (Pkx<string> evt2 = jsonPaths.Q())
								while (evt2.MoveNext())
								{
									string s = evt2.Current;
									if (!s.Equals(path))
										if (s.StartsWith(path))
										{
											if (excludepaths.H() > 0)
												excludepaths.hA(";");
											excludepaths.hA(s);
										}
										else if (path.StartsWith(s + "/"))
											if (s.Length > parenttablename.Length)
												parenttablename = s;
								}
							dtw.SetOutput("other:excludepaths", excludepaths.ToString());
							if (pathToAlias.ContainsKey(parenttablename))
								dtw.SetOutput("other:parenttablename", pathToAlias.H(parenttablename));
							// With no parent, the path is empty, and ToJsonPath returns an empty
							// string.
							dtw.SetOutput("other:parenttablepath", ToJsonPath(parenttablename));
							dtw.PushItem();
						}
					}
					else
					{
						// One table is pushed for the outermost of the paths.
						path = "";
						// The first path is the starting point; a later path replaces it only if
						// it is a prefix of the current one. Example: /json/a/b then /json/a gives
						// /json/a, while unrelated paths keep the first one.
						using (Pkx<string> jpaths = jsonPaths.Q())
							while (jpaths.MoveNext())
							{
								string s = jpaths.Current;
								if (path.Length == 0)
									path = s;
								else if (path.StartsWith(s))
									path = s;
							}
						AddPath = aliasName;
						
						if (!Wv.gm(path))
						{
							// The name is the last segment. If that segment equals rj.Q, the
							// segment before it is used, and aliasName is used when no earlier
							// slash is left past position 0.
							int pathIdx = path.LastIndexOf('/');
							AddPath = PkH.x(path, pathIdx + 1);
							if (AddPath.Equals(rj.Q))
							{
								path = PkH.Sl(path, 0, pathIdx);
								pathIdx = path.LastIndexOf('/');
								if (pathIdx > 0)
									AddPath = PkH.x(path, pathIdx + 1);
								else
									AddPath = aliasName;
							}
							else if (path.Equals("/json"))
								AddPath = aliasName;
						}
						
						dtw.SetOutput("BaseCatalogName", catalogName);
						dtw.SetOutput("BaseSchemaName", schemaName);
						dtw.SetOutput("tablename", Wv.Is(AddPath, ".", pathSep));
						dtw.SetOutput("TableType", "TABLE");
						dtw.SetOutput("other:metadatadiscoveryuri", uri);
						if (pushErrorsInResultSet)
							dtw.SetOutput("other:pusherrorsinresultset", "TRUE");
						if (excludePaths.H() > 0)
							dtw.SetOutput("other:jsonpath", excludePaths.ToString());
						dtw.PushItem();
					}
				}
			}
		}
		
		/// <summary>
		/// Given the JSONPath attribute string, splits the string on ";" characters and returns the list of splits.
		/// Each split is normalized; with the JSONROWS format a prefix before ":$" or ":/" is kept as it is. Duplicates are skipped.
		/// </summary>
		/// <param name="jsonPath">The value of the JSONPath attribute.</param>
		/// <returns>The JSONPaths from the JSONPath.</returns>
		private gCx<string> SplitJsonPaths(string jsonPath)
		{
			string[] pathsWithJsonPath = Wv.IU(jsonPath, true, ";");
			
			gCx<string> jsonPaths = new gCx<string>();
			foreach (string s in pathsWithJsonPath)
			{
				string v;
				if (Wv.wf(U.nA("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
				{
					// The search requires index > 0, so a ":$" or ":/" at the very start is not
					// treated as a prefix. Example: "row:$.x" keeps "row:" and passes only "$.x"
					// to rj.lm.
					if (s.IndexOf(":$") > 0)
						v = PkH.Sl(s, 0, s.IndexOf(":$") + 1) + rj.lm(PkH.x(s, s.IndexOf(":$") + 1));
					else if (s.IndexOf(":/") > 0)
						v  = PkH.Sl(s, 0, s.IndexOf(":/") + 1) + rj.lm(PkH.x(s, s.IndexOf(":/") + 1));
					else
						v = rj.lm(s);
				}
				else
					v = rj.lm(s);
				// Duplicates are compared after normalization; the first occurrence and its order
				// are kept.
				if (!jsonPaths.Contains(v))
					jsonPaths.Add(v);
			}
			return jsonPaths;
		}
		
		private string ToJsonPath(string elementPath)
		{
			string key, result;
			string[] keys;		
			
			// The bare root "/json" maps to "$." directly.
			if (elementPath.Equals("/json"))
				result = "$.";
			else
			{
				// A leading "/json" is stripped, so "/json/a/b.c" becomes the key "/a/b.c".
				key = elementPath.StartsWith("/json") ? PkH.x(elementPath, 5) : elementPath;
				if (key.Length == 0)
					result = "";
				else
				{
					// Bracketing is triggered by a dot anywhere in the full path after index 0,
					// but each segment is checked separately. Empty segments are dropped, so
					// "/a/b.c" is rebuilt as "/a/[b.c]" before the final Wv.Is call.
					if (elementPath.IndexOf('.') > 0)
					{
						keys = Wv.cN(key, "/");
						key = "";
						foreach (string s in keys)
						{
							if (s.Length == 0)
								continue;
							key += "/";
							if (s.IndexOf(".") >= 0)
								key = key + "[" + s + "]";
							else
								key += s;
						}
					}
					result = "$" + Wv.Is(key, "/", ".");
				}
			}
			return result;
		}

	}

	/// <summary>
	///  Tests a connection to the provider's underlying data source.
	/// </summary>
	class Qzj : Qyt, MelmeTro.RSBOperation
	{
		public string Info()
		{
			string srvTxt = "<op name=\"JSONTestConnection\"> \n" + 
				"<title language=\"en\">JSONTestConnection</title>\n" + 
				"<desc language=\"en\">Tests a connection to the provider's underlying data source.</desc>\n" +
				"<params>\n" +
				"</params>\n" +
				"</op>\n";
				return (srvTxt);
		}
		
		public void Exec(MelmeTro.RSBContext ctx)
		{
			oX(ctx);
			QtM.Q(dtw, I, x, j);
			
			string Location = I.GetAttr("uri", 0);
			try
			{
				// U.lA is tried only when U.lc returns null or an empty array. The first schema
				// found is the one opened through U.lZ.
				gui[] schemas = U.lc(U.SS(), U.SR(), null);
				
				if (schemas == null || schemas.Length == 0)
				{ 
					schemas = U.lA(U.SS(), U.SR(), null);
				}
				
				if (schemas != null && schemas.Length > 0)
				{
					
					U.lZ(schemas[0].D(), schemas[0].N(), schemas[0].H());
				}
				else
				{
					if (Wv.gm(Location)) {
						// With no schema from either lookup, the call fails only when Wv.gm holds
						// for the uri attribute.
						throw new MelmeTro.RSBException("TestConnection", "URI or DataSource must be set if schemas are not available in " + U.te());
					}
				}
			}
			catch (Exception e)
			{
				// This also wraps the RSBException thrown just above, so callers receive a Wg
				// either way.
				throw new Wg(e);
			}
			// Reached only when nothing above threw.
			dtw.SetOutput("success", "true");
			dtw.PushItem();
		}
	}
}
