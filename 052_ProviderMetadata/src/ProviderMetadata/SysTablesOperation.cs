using System;
using ProviderMetadata;


namespace ProviderMetadata
{
	internal class SysTablesOperation : JsonOps, ActionBase
	{

		/// <summary>
		/// Taken from the connection at the start of Execute and written into every reported table.
		/// </summary>
		internal string CatalogName = null;
		internal string SchemaName = null;
        /// <summary>
        /// Set from CommonSettings.S only on the compatibility path. When true, the JSONROWS and
        /// single-table layouts add other:pusherrorsinresultset.
        /// </summary>
        internal bool PushErrorsInResultSet = false;

		public string GetDescription()
		{
			string description = "";
			return description;
		}

		public void Execute(ActionContext op)
		{
			Initialize(op);
			CatalogName = connection.jv();
			SchemaName = connection.jH();
			// Nothing is reported unless ConnectionHelper.dF accepts the context.
			if (!ConnectionHelper.dF(context))
			{
				return;
			}
			if (!StringUtil.fG(schema.uu("BackwardsCompatibilityMode"), false))
			{
				// Only the first entry from CommonSettings.e is used, and a null result passes a
				// null uri.
				string[] uris = CommonSettings.e(schema.Oq("URI", 0), context, schema, true);
				AddUriTable(op, (uris == null) ? null : uris[0]);
				return;
			}
			PushErrorsInResultSet = CommonSettings.S(context, schema, uriSeparator, wildcardChar);
			AddMetadataTables(op);
		}

		/// <summary>
		/// Reports at most one table. It is named by the TableName property when Jf does not flag
		/// that property, otherwise JSONData when the schema's uri is not flagged. When neither
		/// holds, nothing is reported.
		/// </summary>
		public void AddUriTable(ActionContext op, string uri)
		{
			if (!StringUtil.Jf(connection.qN("TableName")))
			{
				context.HF("BaseCatalogName", CatalogName);
				context.HF("BaseSchemaName", SchemaName);
				context.HF("tablename", connection.qN("TableName"));
				context.HF("TableType", "TABLE");
				context.HF("other:uri", uri);
				context.gH();
			}
			else if (!StringUtil.Jf(schema.uu("uri")))
			{
				context.HF("BaseCatalogName", CatalogName);
				context.HF("BaseSchemaName", SchemaName);
				context.HF("tablename", "JSONData");
				context.HF("TableType", "TABLE");
				context.HF("other:uri", uri);
				context.gH();
			}
		}

		public void AddMetadataTables(ActionContext op)
		{
			// A metadatadiscoveryuri overwrites the schema's uri, so every later read of uri in
			// this method sees it.
			if (!StringUtil.Jf(schema.uu("metadatadiscoveryuri")))
			{
				schema.OL("uri", schema.uu("metadatadiscoveryuri"));
			}
			string relationalTable = JsonOps.GetRootTableName(schema, null);
			// The format comparison ignores case. JSONROWS needs a JSONPath and always ends in
			// exactly one table.
			if (StringUtil.fd(connection.qN("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
			{
				if (StringUtil.Jf(schema.uu("JSONPath")))
				{
					throw new ConnectorException("JSONSysTables", "A JSONPath value must be specified when using the " + connection.qN("JSONFormat").ToUpper() + " JSONFormat.");
				}
				context.HF("BaseCatalogName", CatalogName);
				context.HF("BaseSchemaName", SchemaName);
				ParamList<string> jsonPathList = ParseJsonPaths(schema.uu("jsonpath"));
				using (ItemEnumerator<string> enum_json_path = jsonPathList.i())
				{
					while (enum_json_path.MoveNext())
					{
						string jp = enum_json_path.Current;
						// Each prefix picks the target field and is cut off by its length: column:
						// is 7 characters, columnname: 11, row: 4 and rowvalue: 9. An unprefixed
						// path counts as a row path. Testing column: first is harmless because
						// "columnname:" does not begin with "column:".
						if (jp.StartsWith("column:"))
						{
							context.HF("columnspath", ToDotNotation(jp.Substring(7)));
						}
						else if (jp.StartsWith("columnname:"))
						{
							context.HF("columnnamepath", ToDotNotation(jp.Substring(11)));
						}
						else if (jp.StartsWith("row:"))
						{
							context.HF("rowspath", ToDotNotation(jp.Substring(4)));
						}
						else if (jp.StartsWith("rowvalue:"))
						{
							context.HF("rowvaluepath", ToDotNotation(jp.Substring(9)));
						}
						else
						{
							context.HF("rowspath", ToDotNotation(jp));
						}
					}
				}
				context.HF("jsonformat", connection.qN("JSONFormat").ToUpper());
				context.HF("tablename", relationalTable);
				context.HF("TableType", "TABLE");
				if (PushErrorsInResultSet)
				{
					context.HF("other:pusherrorsinresultset", "TRUE");
				}
				context.gH();
			}
			else
			{
				// Without a uri in the schema, no table is reported.
				if (StringUtil.Jf(schema.Oq("uri", 0)))
				{
					return;
				}
				string uriValue = schema.Oq("uri", 0);
				// The RELATIONAL check ignores case. titleSeperator is the text that joins path
				// segments into table names.
				bool showInTableColumns = StringUtil.fd(connection.qN("DataModel"), "DOCUMENT").ToUpper().Equals("RELATIONAL");
				string titleSeperator = StringUtil.fd(connection.qN("PathSeparator"), "_");
				QueryStringBuilder excludePathsS = new QueryStringBuilder();
				ParamList<string> jsonPathList;
				// With no jsonpath, the repeat elements found by context.sA with
				// JsonStreamTablesParser become the path list. Either way, excludePathsS gathers
				// every path in dot notation, separated by ';'.
				if (StringUtil.Jf(schema.uu("jsonpath")))
				{
					HttpRequest[] objectsOps = context.sA(new JsonStreamTablesParser(), schema, null);
					jsonPathList = new ParamList<string>();
					for (int i = 0; i < objectsOps.Length; i++)
					{
						string name = objectsOps[i].uu("repeatelement");
						jsonPathList.Add((name));
						if (excludePathsS.C() > 0)
						{
							excludePathsS.gE(";");
						}
						excludePathsS.gE(ToDotNotation(name));
					}
				}
				else
				{
					jsonPathList = ParseJsonPaths(schema.uu("jsonpath"));
					using (ItemEnumerator<string> enum_json_path = jsonPathList.i())
					{
						while (enum_json_path.MoveNext())
						{
							string path = enum_json_path.Current;
							if (excludePathsS.C() > 0)
							{
								excludePathsS.gE(";");
							}
							excludePathsS.gE(ToDotNotation(path));
						}
					}
				}
				JsonOps.ValidateRepeatPaths(jsonPathList, connection.qN("DataModel"));
				string manualTableName = connection.qN("TableName");
				// A manual TableName outside the relational model gives one table that lists every
				// path under other:jsonpath.
				if (!showInTableColumns && !StringUtil.Jf(manualTableName))
				{
					context.HF("BaseCatalogName", CatalogName);
					context.HF("BaseSchemaName", SchemaName);
					context.HF("tablename", manualTableName);
					context.HF("TableType", "TABLE");
					context.HF("other:metadatadiscoveryuri", uriValue);
					if (excludePathsS.C() > 0)
					{
						context.HF("other:jsonpath", excludePathsS.ToString());
					}
					context.gH();
				}
				else if (showInTableColumns)
				{
					// existingParents marks the names already taken during naming.
					// parentChildreUnchanged maps each final table name to its path and is the map
					// that gets reported.
					KeyedMap<string, string> existingParents = new KeyedMap<string, string>();
					KeyedMap<string, string> parentChildreUnchanged = new KeyedMap<string, string>();
					for (int i = 0; i < jsonPathList.Ym(); i++)
					{
						string jp = jsonPathList.ds(i);
						string[] parts = StringUtil.aV(jp, true, "/");
						int lastIndex = parts.Length - 1;
						string tName = StringUtil.aD(parts[lastIndex], ".", titleSeperator);
						bool lastPartIsArray = false;
						bool currentIsArray = false;
						// When the last segment equals ElementPaths.dmo, the segment before it
						// names the table and the path is treated as an array.
						if (tName.Equals(ElementPaths.dmo))
						{
							--lastIndex;
							tName = parts[lastIndex];
							lastPartIsArray = true;
						}
						// A taken top-level name gets the first free number from 2 upward, e.g.
						// with a and a2 taken it becomes a3.
						if (lastIndex == 0 && parentChildreUnchanged.ContainsKey(tName))
						{
							int folderCount = 2;
							while (parentChildreUnchanged.ContainsKey(tName + folderCount))
								++folderCount;
							tName = tName + folderCount;
						}
						if (jp.Equals("/json"))
						{
							tName = relationalTable;
						}
						// On a clash, the earlier owner is renamed from its own path by prepending
						// ancestor segments until its name is longer than the contested one, and
						// the current name gains its parent segment. The loop stops when the
						// earlier owner has the same path, when no segments remain, or when the
						// new name is free.
						while (existingParents.ContainsKey(tName) && lastIndex > 0)
						{
							existingParents.rZ(tName, "");
							if (parentChildreUnchanged.ContainsKey(tName))
							{
								string jp2 = parentChildreUnchanged.Q(tName);
								if (jp2.Equals(jp))
									break;
								string[] parent_jp_parts = StringUtil.aV(jp2, true, "/");
								int parentIndex = parent_jp_parts.Length - 1;
								string parentTableName = jp2.Equals("/json") ? tName : parent_jp_parts[parentIndex];
								if (parentTableName.Equals(ElementPaths.dmo))
								{
									--parentIndex;
									if (parentIndex > 0)
									{
										parentTableName = parent_jp_parts[parentIndex];
									}
									currentIsArray = true;
								}
								while (parentTableName.Length <= tName.Length && parentIndex > 0)
								{
									--parentIndex;
									if (parentIndex == 0)
										break;
									if (parent_jp_parts[parentIndex].Equals(ElementPaths.dmo))
									{
										// Ancestor segments equal to ElementPaths.dmo are joined
										// with _child_ rather than the separator.
										parentTableName = parent_jp_parts[parentIndex] + "_child_" + parentTableName;
									}
									else
									{
										parentTableName = parent_jp_parts[parentIndex] + titleSeperator + parentTableName;
									}
								}
								// If the earlier owner ends in an array segment, the current path
								// does not, and the owner's new name is already taken, that name
								// gets _child appended.
								if (currentIsArray && !lastPartIsArray && parentChildreUnchanged.ContainsKey(parentTableName))
								{
									parentTableName += "_child";
								}
								parentChildreUnchanged.l(tName);
								parentChildreUnchanged.rZ(parentTableName, jp2);
								existingParents.rZ(parentTableName, "");
							}
							--lastIndex;
							if (lastIndex > 0)
							{
								tName = parts[lastIndex] + titleSeperator + tName;
							}
						}
						// An array path whose name is still taken gets _child. A top-level clash
						// left after that gets a number as above.
						if (lastPartIsArray && parentChildreUnchanged.ContainsKey(tName))
						{
							tName += "_child";
						}
						if (lastIndex == 0 && parentChildreUnchanged.ContainsKey(tName))
						{
							int folderCount = 2;
							while (parentChildreUnchanged.ContainsKey(tName + folderCount))
								++folderCount;
							tName = tName + folderCount;
						}
						existingParents.rZ(tName, "");
						parentChildreUnchanged.rZ(tName, jp);
					}
					existingParents.Clear();
					KeyedMap<string, string> parentChildren = new KeyedMap<string, string>();
					// parentChildren inverts the mapping so that a parent path can be turned back
					// into its table name.
					PathEnumerator enum_parent = parentChildreUnchanged.J();
					while (enum_parent.Zk())
					{
						string childTableName = (string)enum_parent.Zc();
						string childjp = parentChildreUnchanged.Q(childTableName);
						parentChildren.rZ(childjp, (childTableName));
					}
					PathEnumerator tables = parentChildreUnchanged.J();
					while (tables.Zk())
					{
						string tableName = (string)tables.Zc();
						string jp = parentChildreUnchanged.Q(tableName);
						context.HF("BaseCatalogName", CatalogName);
						context.HF("BaseSchemaName", SchemaName);
						context.HF("tablename", tableName);
						context.HF("TableType", "TABLE");
						context.HF("other:metadatadiscoveryuri", uriValue);
						context.HF("other:jsonpath", ToDotNotation(jp));
						// excludepaths lists, in raw form, every other path that begins with this
						// table's path. The parent is the longest other path that this one extends
						// after a slash. For example, with /json/a and /json/a/b, /json/a excludes
						// /json/a/b, and /json/a/b gets /json/a and its table as parent.
						QueryStringBuilder excludePaths = new QueryStringBuilder();
						string parentJ = "";
						using (ItemEnumerator<string> enum_ep = jsonPathList.i())
						{
							while (enum_ep.MoveNext())
							{
								string ep = enum_ep.Current;
								if (ep.Equals(jp))
									continue;
								if (ep.StartsWith(jp))
								{
									if (excludePaths.C() > 0)
									{
										excludePaths.gE(";");
									}
									excludePaths.gE(ep);
								}
								else if (jp.StartsWith(ep + "/"))
								{
									if (ep.Length > parentJ.Length)
									{
										parentJ = ep;
									}
								}
							}
						}
						context.HF("other:excludepaths", excludePaths.ToString());
						if (parentChildren.ContainsKey(parentJ))
						{
							context.HF("other:parenttablename", parentChildren.Q(parentJ));
						}
						context.HF("other:parenttablepath", ToDotNotation(parentJ));
						context.gH();
					}
				}
				else
				{
					// Starts from the first path and replaces the pick with any later path that is
					// a prefix of the current pick, e.g. /json/a/b then /json/a picks /json/a.
					string jp = "";
					using (ItemEnumerator<string> enum_ep = jsonPathList.i())
					{
						while (enum_ep.MoveNext())
						{
							string ep = enum_ep.Current;
							if (jp.Length == 0)
							{
								jp = ep;
							}
							else if (jp.StartsWith(ep))
							{
								jp = ep;
							}
						}
					}
					string tableName = relationalTable;
					if (!StringUtil.Jf(jp))
					{
						// The last segment names the table. An ElementPaths.dmo segment is dropped
						// and the one before it is used, falling back to the root table name when
						// no slash is left past position 0; /json itself and an empty list also
						// get the root name.
						int lastIndex = jp.LastIndexOf('/');
						tableName = jp.Substring(lastIndex + 1);
						if (tableName.Equals(ElementPaths.dmo))
						{
							jp = jp.Substring(0, lastIndex);
							lastIndex = jp.LastIndexOf('/');
							if (lastIndex > 0)
							{
								tableName = jp.Substring(lastIndex + 1);
							}
							else
							{
								tableName = relationalTable;
							}
						}
						else if (jp.Equals("/json"))
						{
							tableName = relationalTable;
						}
					}
					context.HF("BaseCatalogName", CatalogName);
					context.HF("BaseSchemaName", SchemaName);
					context.HF("tablename", StringUtil.aD(tableName, ".", titleSeperator));
					context.HF("TableType", "TABLE");
					context.HF("other:metadatadiscoveryuri", uriValue);
					if (PushErrorsInResultSet)
					{
						context.HF("other:pusherrorsinresultset", "TRUE");
					}
					if (excludePathsS.C() > 0)
					{
						context.HF("other:jsonpath", excludePathsS.ToString());
					}
					context.gH();
				}
			}
		}

		/// <summary>
		/// Each piece StringUtil.aV yields for ';' is passed through ElementPaths.J, and a result
		/// already in the list is skipped. In JSONROWS format, a prefix ending in a colon right
		/// before $ or / is kept verbatim and only the rest is normalised. For example, row:$.items
		/// keeps row: and passes $.items on; a colon at position 0 is not treated as a prefix.
		/// </summary>
		private ParamList<string> ParseJsonPaths(string jsonpath)
		{
			string[] jp_arry = StringUtil.aV(jsonpath, true, ";");
			ParamList<string> jsonPathList = new ParamList<string>();
			string normalizedPath = null;
			string[] array = jp_arry;
			for (int j  = 0; j  < array.Length; ++j )
			{
				string jp = array[j];
				if (StringUtil.fd(connection.qN("JSONFormat"), "JSON").ToUpper().Equals("JSONROWS"))
				{
					if (jp.IndexOf(":$") > 0)
					{
						normalizedPath = jp.Substring(0, jp.IndexOf(":$") + 1) + ElementPaths.J(jp.Substring(jp.IndexOf(":$") + 1));
					}
					else if (jp.IndexOf(":/") > 0)
					{
						normalizedPath = jp.Substring(0, jp.IndexOf(":/") + 1) + ElementPaths.J(jp.Substring(jp.IndexOf(":/") + 1));
					}
					else
					{
						normalizedPath = ElementPaths.J(jp);
					}
				}
				else
				{
					normalizedPath = ElementPaths.J(jp);
				}
				if (!jsonPathList.Contains((normalizedPath)))
				{
					jsonPathList.Add((normalizedPath));
				}
			}
			return jsonPathList;
		}

		/// <summary>
		/// /json alone gives "$.". Otherwise a leading /json is dropped, and an empty remainder
		/// gives "". When the original path has a dot after its first character, the segments from
		/// StringUtil.ka are rebuilt: empty segments are skipped and dotted ones are wrapped in
		/// brackets, all before the StringUtil.aD step and the leading $.
		/// </summary>
		private string ToDotNotation(string jp)
		{
			string dotnotation;
			if (jp.Equals("/json"))
			{
				return "$.";
			}
			dotnotation = (jp.StartsWith("/json") ? jp.Substring(5) : jp);
			if (dotnotation.Length == 0)
			{
				return "";
			}
			if (jp.IndexOf('.') > 0)
			{
				string[] path_parts = StringUtil.ka(dotnotation, "/");
				dotnotation = "";
				string[] array = path_parts;
				for (int j  = 0; j  < array.Length; ++j )
				{
					string path_part = array[j];
					if (path_part.Length == 0)
					{
						continue;
					}
					dotnotation = dotnotation + "/";
					if (path_part.IndexOf(".") >= 0)
					{
						dotnotation = dotnotation + "[" + path_part + "]";
					}
					else
					{
						dotnotation = dotnotation + path_part;
					}
				}
			}
			return "$" + StringUtil.aD(dotnotation, "/", ".");
		}

	}
}
