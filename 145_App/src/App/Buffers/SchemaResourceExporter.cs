namespace App.Buffers
{
	/// <summary>
	/// Both query passes are created with this instance, and `ProcessResourceLinks` decides between
	/// collecting links and writing rows from the `collectingLinks` flag.
	/// </summary>
	internal class SchemaResourceExporter : ResourceWriterBase, IResourceVisitor
	{
		/// <summary>
		/// Gets/sets resource links
		/// </summary>
		protected internal ColumnMap Links;
		/// <summary>
		/// Gets/sets ConnectionInfo
		/// </summary>
		private DataSession session;
		/// <summary>
		/// Gets/sets connection options
		/// </summary>
		private ExportOptions options;
		/// <summary>
		/// Gets/sets currentSchemaName being parsed
		/// </summary>
		private string schemaName;
		/// <summary>
		/// Gets/sets currentTable being parsed
		/// </summary>
		private string currentTable;
		/// <summary>
		/// Gets/sets currentLink to get table attributes
		/// </summary>
		private string currentLink;
		/// <summary>
		/// Gets/sets useSimpleNames information
		/// </summary>
		private bool useSimpleNames = false;
		/// <summary>
		/// Gets/sets whether a child table is being written
		/// </summary>
		private bool isChildTable = false;
		/// <summary>
		/// Gets/sets includeCustomObjects information
		/// </summary>
		private bool includeCustomObjects = false;
		/// <summary>
		/// Gets/sets childTables information
		/// </summary>
		private StringMap<string, string> childTables = new StringMap<string, string>();
		/// <summary>
		/// Gets/sets discriminator information to set on tables
		/// </summary>
		private ResultList<string> discriminatorNames = new ResultList<string>();
		/// <summary>
		/// Gets/sets discriminator column names
		/// </summary>
		private ColumnMap discriminatorColumns = new ColumnMap();
		/// <summary>
		/// Gets/sets discriminator column value
		/// </summary>
		private TextBuilder discriminatorValues = new TextBuilder();
		/// <summary>
		/// Gets/sets metadata mode
		/// </summary>
		protected internal string MetadataMode = "list";
		/// <summary>
		/// Gets/sets whether the metadata mode is requested
		/// </summary>
		protected internal bool UseMetadataMode = true;

		#region SetMetadataRow
		/// <summary>
		/// Does nothing unless `CatalogResolver.tj` or `CatalogResolver.tt` holds for the session.
		/// Otherwise the three hooks run, in order, before any query, so a subclass sees the schema
		/// name and catalog bounds before rows are written.
		/// </summary>
		public virtual void ExportSchema(ExportOptions exportOptions, ExportWriter writer, RequestContext context)
		{
			this.session= context.GetRequest();
			if ((CatalogResolver.tj(this.session) || CatalogResolver.tt(this.session)))
			{
				options = exportOptions;
				schemaName = this.session.Hu("SchemaName");
				this.SetSchemaName(this.schemaName);
				this.BeginCatalog();
				this.EndCatalog();
				useSimpleNames = exportOptions.bz("usesimplenames", false);
				includeCustomObjects = exportOptions.bz("includeCustomObjects", false);

				// While `collectingLinks` is still true, this pass only fills `tableLinks`; no
				// table rows come from it.
				var query = RestDataService.CreateSqlQuery(this.session, this, "/json/Resources/*/", false);
				// With `UseMetadataMode` true and the default mode, the action is `DescribeAction`
				// followed by `?metadataMode=list&include=all`; with it false, it is followed by
				// `?include=all`.
				RestDataService.ExecuteQuery( exportOptions, query, RestDataService.DescribeAction + (UseMetadataMode ? "?metadataMode=" + this.MetadataMode + "&" : "?") + "include=all", true);
				query.z();
				// Has to follow the first query: the per-table queries below must reach the
				// row-writing branch of `ProcessResourceLinks`, not the link-collecting one.
				this.collectingLinks = false;

				//get the list of all tables
				includeCustomObjects = exportOptions.bz("includeCustomObjects", false);
				bool includeCustomChildObjects = exportOptions.bz("includeCustomChildObjects", false);
				string[] tables = StringUtil.RU(this.tableLinks);
				tables = StringUtil.AV(tables);

				foreach (string table in tables)
				{
					// When `includeCustomChildObjects` is set, every recorded table takes the
					// per-table query path. Otherwise only names passing the `_c` check with
					// `includeCustomObjects` do, and the rest are written from their `Links`
					// entries.
					if (includeCustomChildObjects || (StringUtil.bH(table, "_c", false) && includeCustomObjects))
					{
						// Get the childTables and set the tableType, tableName and purpose.
						this.currentTable = table;

						var filter = new ColumnMap();
						// The filter maps the table's description annotation to a
						// `tabledescription` column, which `ProcessResourceLinks` reads as the row
						// description.
						filter.I("/json/Resources/" + this.currentTable + "/annotations/description", "tabledescription");
						// Two paths separated by `;`: the table's item links and its children, so
						// canonical links and discriminator columns arrive in the same pass.
						query = RestDataService.CreateSqlQueryWithFilter(session, this, "/json/Resources/" + this.currentTable + "/item/links/;/json/Resources/" + this.currentTable + "/children/", false, filter);
						RestDataService.ExecuteQuery( exportOptions, query, this.currentTable + "/" + RestDataService.DescribeAction, true);
						query.z();
					}
					else
					{
						//Get the base table and its child tables
						string[] linkedTables = StringUtil.ye((string)Links.U(table), ",");

						//each child of the base table
						for (var i = 0; i < linkedTables.Length; i++)
						{
							// The first entry of a `Links` value is the base table; every later
							// entry is written as its child.
							if (i != 0) isChildTable= true;

							this.AddLinkedTableRow(linkedTables[i]);

							// Reset after each row so the child flag cannot carry over to the next
							// base table.
							isChildTable = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Empty virtual hook, called with the schema name before `BeginCatalog`.
		/// </summary>
		public virtual void SetSchemaName(string name)
		{
		}

		/// <summary>
		/// Empty virtual hook; `ExportSchema` calls it and then `EndCatalog` immediately, before
		/// any table row is written.
		/// </summary>
		public virtual void BeginCatalog()
		{
		}

		public virtual void EndCatalog()
		{
		}



		/// <summary>
		/// In the collecting phase it records table self links. Afterwards it writes either the
		/// canonical table row or, when discriminators are present, rows for each discriminated
		/// child collected into `childTables`.
		/// </summary>
		public void ProcessResourceLinks(DataSession source)
		{
			DataRow row = source.fG();
			if (collectingLinks)
			{

				//Gets all the tables with self links.
				string[] hrefs = row.sE("links.href");
				for (var j = 0; j < hrefs.Length; j++)
				{
					if (StringUtil.si(row.lT("links.name", j), "self"))
					{
						string[] parts = StringUtil.ye(row.lT(hrefs[j], j), "/");
						// The table name is the next-to-last element of the array `StringUtil.ye`
						// returns for the href and `/`. An array shorter than two elements would
						// throw `IndexOutOfRangeException`.
						string tableName = parts[parts.Length - 2];
						// Only custom tables, when `includeCustomObjects` is set, and tables
						// already keyed in `Links` are kept for the second pass.
						if ((StringUtil.bH(tableName, "_c", false) && includeCustomObjects) || Links.ContainsKey(tableName)) tableLinks.I(tableName, row.lT(hrefs[j], j));
					}
				}
			}
			else
			{
				//discrColumnType exists if any discriminators exist.
				string[] discriminators = StringUtil.AV(FindColumns(row, "discrColumnType"));
				// Any column whose name `FindColumns` matches on `discrColumnType` sends the whole
				// row to discriminator handling, and then no canonical row is written for the base
				// table here.
				if (discriminators.Length > 0) ProcessDiscriminators(row);
				else
				{
					if (StringUtil.si(row.sb("rel"), "canonical"))
					{
						currentLink = row.sb("href");
						// Falls back to `currentTable` as the description when `StringUtil.Uh`
						// holds for the filtered `tabledescription` value.
						var description = (StringUtil.Uh(row.sb("tabledescription")) ? currentTable : row.sb("tabledescription"));

						// `currentLink` is kept in the field because child rows written later from
						// `childTables` use it as their select path.
						AddTableRow(this.currentTable, currentLink, "/json/Resources/" + currentTable, description);
					}
				}
			}

			this.session.fG().sM("*");
			this.session.fG().sj(new ColumnMap());

			// Each `childTables` value is `href;attributesPath;description`, as stored by
			// `ProcessDiscriminators`, so `childInfo[0..2]` pick those three parts.
			var enumerator = childTables.U();
			while (enumerator.Tk())
			{
				isChildTable = true;
				string childTable = (string)enumerator.fz();
				string[] childInfo = StringUtil.ye(childTables.K(childTable), ";");
				// The metadata path nests the child under its parent, e.g. `/json/Resources/` +
				// `currentTable` + `/children/` + attributes path.
				AddTableRow(childTable, childInfo[0], "/json/Resources/" + currentTable + "/children/" + childInfo[1], childInfo[2]);
			}
			isChildTable = false;
			// Cleared only after the loop, because `AddTableRow` reads `childTables` for the child
			// href and to choose the select path while each child row is written.
			childTables.Clear();
		}
		#endregion

		#region Processing Discriminators
		/// <summary>
		/// For every `discrColumnType` column, derives a child table named `currentTable` plus a
		/// suffix. It queues that child in `childTables` and moves any discriminator names and
		/// values gathered by `BuildTableSuffix` into `discriminatorColumns` and `TableInfos`.
		/// </summary>
		private void ProcessDiscriminators(DataRow row)
		{
			string[] columns = StringUtil.AV(FindColumns(row, "discrColumnType"));
			string[] rels = StringUtil.AV(row.sE("*.item.links.*.rel"));
			foreach (string column in columns)
			{
				string[] segments = StringUtil.ye(column, ".");
				// The column's next-to-last dotted element names the child; a rel column must
				// match it through `StringUtil.bJ` to be linked.
				string childName = segments[segments.Length - 2];
				segments[segments.Length - 1] = "annotations/description";
				string descriptionPath = StringUtil.bg(JoinPath(segments), "/", ".");
				// Must run before the rel loop, because for six-element columns it fills
				// `discriminatorNames` and `discriminatorValues`, which the loop then consumes.
				string suffix = BuildTableSuffix(column, segments, columns);
				string description = (StringUtil.Uh(row.sb(descriptionPath)) ? currentTable + suffix : row.sb(descriptionPath));

				segments[segments.Length - 1] = "attributes";
				foreach (string rel in rels)
				{
					if (StringUtil.si(row.sb(rel), "canonical") && StringUtil.bJ(rel, childName, false))
					{
						if (!StringUtil.Uh(suffix))
						{
							childTables.C(currentTable + suffix , row.sb(BuildHrefPath(rel)) + ";" + JoinPath(segments) + ";" + description);
							// Buffers are emptied after being stored, so one child's
							// discriminators never end up under the next child's key.
							if (discriminatorNames.qX() > 0)
							{
								string names = StringUtil.GR(discriminatorNames);
								discriminatorColumns.I(StringUtil.RW(currentTable + suffix ), names);
								discriminatorNames.Clear();

								TableInfos.I(StringUtil.RW(currentTable + suffix ), discriminatorValues.ToString());
								discriminatorValues.v(0);
							}
						}
					}
				}
			}
		}
		#endregion

		#region set discriminators
		/// <summary>
		/// Writes one table row. Cached provider settings come first, then the name, catalog and
		/// select annotations, then the parent annotations when `isChildTable` is set, and
		/// `session.fX` closes the row.
		/// </summary>
		private void AddTableRow(string tableName, string link, string metadataPath, string description)
		{
			string name = StringUtil.RE(global::StringHelper.K(tableName, 0, 1)) + global::StringHelper.B(tableName, 1);
			string selectPath = "";

			// Provider cache lookups use the name before `useSimpleNames` is applied, so the
			// simplified form never serves as a cache key.
			if (RestDataService.ProviderCache.ContainsKey(StringUtil.RW(name)))
			{
				string key = StringUtil.RW(name);
				this.session.jw(RestDataService.InsertAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).L, ""));
				this.session.jw(RestDataService.UpdateAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).P, ""));
				this.session.jw(RestDataService.DeleteAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).R, ""));
				this.session.jw(RestDataService.UniqueIdsAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).m, ""));

				// A cached non-empty select path marks the table as statically selected with
				// serial pagination. Such a table is reported as `VIEW`, and the computed select
				// path further down is skipped.
				selectPath = StringUtil.sN(RestDataService.ProviderCache.K(key).W, "");
				if (!StringUtil.Uh(selectPath))
				{
					this.session.jw(RestDataService.SelectAnnotation, selectPath);
					this.session.jw(RestDataService.RelativeXPathAnnotation, "/json/items/;/json");
					this.session.jw(RestDataService.HasStaticSelectPathAnnotation, "true");
					this.session.jw(RestDataService.UseSerialPaginationAnnotation, "true");
				}
			}
			// `TABLE` only when a provider entry exists and its select path is empty per
			// `StringUtil.Uh`; anything else is `VIEW`.
			this.session.jw("TableType", (RestDataService.ProviderCache.ContainsKey(StringUtil.RW(name)) && StringUtil.Uh(selectPath) ? "TABLE" : "VIEW"));
			if (useSimpleNames)
			{
				name = StringUtil.UY(name);
			}
			this.session.jw("TableName", name);

			this.session.jw("BaseCatalogName", options.Ez());
			this.session.jw("BaseSchemaName", schemaName);

			if (StringUtil.Uh(selectPath))
			{
				// While child rows are being written, `childTables` is non-empty, so the select
				// path comes from the parent's canonical link minus its last segment, not from the
				// row's own link.
				this.session.jw(RestDataService.SelectAnnotation, this.childTables.n() > 0 ? this.RemoveLastSegment(currentLink) : this.RemoveLastSegment(link));
				this.session.jw(RestDataService.RelativeXPathAnnotation, "/json/items/;" + this.BuildItemsPath(metadataPath));
			}
			this.session.jw(RestDataService.MetadataXPathAnnotation, metadataPath);
			this.session.jw("Description", description);
			// Keeps the raw `tableName`, while `TableName` above may be capitalised or simplified.
			this.session.jw(RestDataService.ActualTableNameAnnotation, tableName);
			if (this.isChildTable)
			{
				this.session.jw(RestDataService.ParentTableAnnotation, currentTable);

				this.session.jw(RestDataService.ChildHrefAnnotation, this.childTables.K(tableName));
				this.session.jw(RestDataService.ParentXPathAnnotation, "/json/Resources/" + currentTable);
				this.session.jw(RestDataService.ChildApiNameAnnotation, this.GetChildTableName(metadataPath));

				// Both maps are keyed with the same `StringUtil.RW` form used when
				// `ProcessDiscriminators` stored them.
				if (discriminatorColumns.ContainsKey(StringUtil.RW(name)))
				{
					this.session.jw(RestDataService.AggregateColumnsAnnotation, (string)discriminatorColumns.U(StringUtil.RW(name)));
				}

				if (TableInfos.ContainsKey(StringUtil.RW(name)))
				{
					this.session.jw(RestDataService.ExpandAnnotation, (string)TableInfos.U(StringUtil.RW(name)));
				}
			}
			this.session.fX();
		}

		/// <summary>
		/// Writes a row for an entry from a `Links` value. Dotted names such as `Parent.Child` have
		/// `parts[0]` as the parent, which also serves as the select path and parent table.
		/// `BuildResourcePath` gives the nested metadata path.
		/// </summary>
		private void AddLinkedTableRow(string tableName)
		{
			string[] parts = StringUtil.ye(tableName, ".");
			string selectPath = "";
			string resourcePath = BuildResourcePath(tableName);

			string name = StringUtil.RE(global::StringHelper.K(tableName, 0, 1)) + StringUtil.bg(global::StringHelper.B(tableName, 1), ".", "");
			// `UsedNames` accumulates across calls, and each issued name is passed through
			// `StringUtil.S` against it before being recorded.
			name = StringUtil.S(UsedNames, name, true);
			UsedNames.Add(name);

			if (RestDataService.ProviderCache.ContainsKey(StringUtil.RW(name)))
			{
				string key = StringUtil.RW(name);
				this.session.jw(RestDataService.InsertAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).L, ""));
				this.session.jw(RestDataService.UpdateAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).P, ""));
				this.session.jw(RestDataService.DeleteAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).R, ""));
				this.session.jw(RestDataService.UniqueIdsAnnotation, StringUtil.sN(RestDataService.ProviderCache.K(key).m, ""));
				selectPath = StringUtil.sN(RestDataService.ProviderCache.K(key).W, "");
				if (!StringUtil.Uh(selectPath))
				{
					this.session.jw(RestDataService.SelectAnnotation, selectPath);
					this.session.jw(RestDataService.RelativeXPathAnnotation, "/json/items/;/json");
					this.session.jw(RestDataService.HasStaticSelectPathAnnotation, "true");
					this.session.jw(RestDataService.UseSerialPaginationAnnotation, "true");
				}
			}
			this.session.jw("TableType", (RestDataService.ProviderCache.ContainsKey(StringUtil.RW(name)) && StringUtil.Uh(selectPath) ? "TABLE" : "VIEW"));
			if (useSimpleNames)
			{
				name = StringUtil.UY(name);
			}
			this.session.jw("TableName", name);

			this.session.jw("BaseCatalogName", options.Ez());
			this.session.jw("BaseSchemaName", schemaName);

			if (StringUtil.Uh(selectPath))
			{
				this.session.jw(RestDataService.SelectAnnotation, parts[0]);
				this.session.jw(RestDataService.RelativeXPathAnnotation, "/json/items/;" + this.BuildItemsPath(resourcePath));
			}
			this.session.jw(RestDataService.MetadataXPathAnnotation, resourcePath);
			this.session.jw(RestDataService.ActualTableNameAnnotation, tableName);
			this.session.jw("Description", StringUtil.RE(global::StringHelper.K(tableName, 0, 1)) + StringUtil.bg(global::StringHelper.B(tableName, 1), ".", ""));
			if (this.isChildTable)
			{
				this.session.jw(RestDataService.ParentTableAnnotation, parts[0]);
				this.session.jw(RestDataService.ParentXPathAnnotation, "/json/Resources/" + parts[0]);
				this.session.jw(RestDataService.ChildApiNameAnnotation, this.GetChildTableName(resourcePath));
				if (TableInfos.ContainsKey(StringUtil.RW(name)))
				{
					this.session.jw(RestDataService.ExpandAnnotation, (string)TableInfos.U(StringUtil.RW(name)));

					// Get the discriminator column names and values.
					LoadDiscriminatorNames(StringUtil.RW(name));
					this.session.jw(RestDataService.AggregateColumnsAnnotation, StringUtil.GR(discriminatorNames));

					discriminatorNames.Clear();
				}
			}
			this.session.fX();

		}

		//Get discriminator column names.
		private void LoadDiscriminatorNames(string key)
		{
			if (TableInfos.ContainsKey(key))
			{
				// A `TableInfos` value is a comma-separated list of dotted paths; the last piece
				// of each is the discriminator name, matching element 6 that
				// `CollectDiscriminatorColumns` records.
				string[] columns = StringUtil.ye((string)TableInfos.U(key), ",");
				foreach(string column in columns)
				{
					string[] segments = StringUtil.ye(column, ".");
					discriminatorNames.Add(segments[segments.Length -1]);
				}
			}
		}
		#endregion

		#region Commom utilities
		/// <summary>
		/// Builds JSON path to table
		/// </summary>
		private string BuildResourcePath(string tableName)
		{
			string[] parts = StringUtil.ye(tableName, ".");
			TextBuilder path = new TextBuilder();
			path.sT("/json/Resources/");
			for (var i = 0; i < parts.Length; i++)
			{
				// For parts `{A, B}` the pieces passed to `sT` are `/json/Resources/`, `A`,
				// `/children/`, `B`, `/`.
				if (i != 0) path.sT("/children/");
				path.sT(parts[i]);
			}
			path.sT("/");

			return path.ToString();
		}

		/// <summary>
		/// Builds JSON items paths for the child tables in a path
		/// </summary>
		private string BuildItemsPath(string path)
		{
			TextBuilder result = new TextBuilder();
			string[] segments = StringUtil.ye(path, "/");
			// Emits one entry per `children` element, each covering every `children` level up to
			// it. For pieces `{json, Resources, A, children, B, children, C}`: at `i=3` it passes
			// `/json/items/`, `B`, `/items/`, `;`; at `i=5` it passes `/json/items/`, `B`,
			// `/items/`, `C`, `/items/`, `;`.
			for (int i = 0; i < segments.Length; i++)
			{
				if (StringUtil.si(segments[i], "children"))
				{
					result.sT("/json/items/");
					for (int j = 0; j <= i; j++)
					{
						if (StringUtil.si(segments[j], "children"))
						{
							result.sT(segments[j + 1]);
							result.sT("/items/");
						}
					}
					result.sT(";");
				}
			}
			// Guarded, so a path with no `children` element leaves the result untouched.
			if (result.S() > 0) result.v(result.S() - 1);
			return result.ToString();
		}

		/// <summary>
		/// Removes the last segment of a path
		/// </summary>
		private string RemoveLastSegment(string path)
		{
			string[] segments = StringUtil.ye(path, "/");
			TextBuilder result = new TextBuilder();

			// Stops one short of the end, so for pieces `{p0, p1, p2, p3}` it passes `p0`, `/`,
			// `p1`, `/`, `p2`; with one piece or none nothing is added.
			for (var i = 0; i < segments.Length - 1; i++)
			{
				result.sT(segments[i]);
				if (i != segments.Length - 2) result.sT("/");
			}

			return result.ToString();
		}

		/// <summary>
		/// Builds the href column path for a link rel column
		/// </summary>
		private string BuildHrefPath(string rel)
		{
			string[] segments = StringUtil.ye(rel, ".");
			// For rel pieces `{p0, p1, rel}` the pieces passed are `p0`, `.`, `p1`, `.`, `href`,
			// pointing at the href column beside the rel.
			segments[segments.Length - 1] = "href";
			TextBuilder result = new TextBuilder();

			for (var i = 0; i < segments.Length; i++)
			{
				result.sT(segments[i]);
				if (i != segments.Length - 1 ) result.sT(".");
			}

			return result.ToString();
		}

		/// <summary>
		/// Returns the column names that contain the given text
		/// </summary>
		private string[] FindColumns(DataRow row, string text)
		{
			string[] names = row.fy();
			ResultList<string> matches = new ResultList<string>();
			for (var i = 0; i < names.Length; i++)
			{
				// Case-insensitive test per the `false` argument, applied to every column name of
				// the row.
				if (StringUtil.bJ(names[i], text, false))
				{
					matches.Add(names[i]);
				}
			}
			string[] result = StringUtil.AB(matches);
			return result;
		}

		/// <summary>
		/// Joins path segments with slashes
		/// </summary>
		private string JoinPath(string[] segments)
		{
			TextBuilder result = new TextBuilder();
			for (var i = 0; i < segments.Length; i++)
			{
				// Separator before every element except the first: `{a, b, c}` passes `a`, `/`,
				// `b`, `/`, `c`.
				if (i != 0) result.sT("/");
				result.sT(segments[i]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Builds the table name suffix from the path segments
		/// </summary>
		private string BuildTableSuffix(string column, string[] segments, string[] columns)
		{
			TextBuilder suffix = new TextBuilder();
			for (var i = 0; i < segments.Length; i ++)
			{
				// Even indices only. For six elements, indices 0, 2 and 4 form the suffix, and the
				// replaced last element at index 5 is left out.
				if (i % 2 == 0)
				{
					suffix.sT(segments[i]);
				}
			}
			if (segments.Length == 6)
			{
				this.CollectDiscriminatorColumns(column, columns);
			}

			// Columns nested deeper than six elements produce no suffix.
			return (segments.Length > 6) ? "" : suffix.ToString();
		}

		/// <summary>
		/// Collects the discriminator columns that belong to a column
		/// </summary>
		private void CollectDiscriminatorColumns(string column, string[] columns)
		{
			column = StringUtil.bg(column,  "discrColumnType", "");
			foreach (string candidate in columns)
			{
				if (StringUtil.bJ(candidate, column, true))
				{
					string[] segments = StringUtil.ye(candidate, ".");
					// Only eight-element candidates count. For `{s0..s7}` the pieces passed are
					// `s0.`, `s2.`, `s4.`, `s6.` (each element followed by `.`), preceded by `,`
					// when the buffer already holds text; `s6` becomes the discriminator name.
					if (segments.Length == 8)
					{
						if (discriminatorValues.S() > 0) discriminatorValues.sT(",");

						for (var j = 0; j < segments.Length; j++)
						{
							if (j % 2 == 0)
							{
								discriminatorValues.sT(segments[j]).sT(".");
							}
						}
						// `Contains` keeps each discriminator name once, even when several
						// candidates share it.
						if (!discriminatorNames.Contains(segments[6])) discriminatorNames.Add(segments[6]);
						discriminatorValues.v(discriminatorValues.S() - 1);
					}
				}
			}
		}

		/// <summary>
		/// Returns RME style child tableName from RAPI Link rel
		/// </summary>
		private string GetChildTableName(string path)
		{
			string[] segments = StringUtil.ye(path, "/");
			TextBuilder result = new TextBuilder();

			for (var i = 0; i < segments.Length; i++)
			{
				// For pieces `{..., children, B, children, C}` it passes `B`, `.`, `C`, `.`,
				// giving the child API name from each nested child level.
				if (StringUtil.si(segments[i], "children"))
				{
					result.sT(segments[i + 1]);
					result.sT(".");
				}
			}
			result.v(result.S() - 1);
			return result.ToString();
		}
		#endregion

		/// <summary>
		/// Keyed by the `StringUtil.RW` table name; values are the discriminator value lists from
		/// `CollectDiscriminatorColumns`, used as the `Expand` annotation.
		/// </summary>
		protected internal ColumnMap TableInfos = new ColumnMap();

		protected internal ResultList<string> UsedNames = new ResultList<string>();
		/// <summary>
		/// Table name to self href, filled only during link collection. `ExportSchema` then reads
		/// the names through `StringUtil.RU` and `StringUtil.AV` to drive the second pass.
		/// </summary>
		private ColumnMap tableLinks = new ColumnMap();

		/// <summary>
		/// Starts true; `ExportSchema` sets it false after the first query, and nothing in this
		/// class sets it back.
		/// </summary>
		private bool collectingLinks = true;

		public SchemaResourceExporter()
		{
		}
	}
}
