using System;

namespace App.Buffers {
	/// <summary>
	/// Turns one resource definition into catalog entries. The per-table fields (resource,
	/// keyColumns, childApiName, finder types, attribute occurrences) are set in BuildCatalog and
	/// read while AddColumnDefinitions runs as the query callback, so one instance serves one table
	/// at a time.
	/// </summary>
	internal class CatalogResourceBuilder : GeneratorBase, IItemHandler {
		protected internal IntList<CatalogEntry> entries = new IntList<CatalogEntry>(); //to hold all the column definitions
		private IRequestContext requestContext; //holds the reference to the connection settings
		//the resource definition of the current table
		protected internal IQueryResult resource;
		//true if the table has a parent table
		private bool isChildTable;
		//internal property "usesimplenames" to provide simple names
		//it is false by default.
		private bool useSimpleNames = false;
		//holds the finder types found in the resource, keyed by their lower case name
		private IValueMap finderTypes = new IValueMap();

		//true if the resource has a static select path
		private bool hasStaticSelectPath;

		//true if a finder refers to attributes
		private bool hasFinderAttributes = false;

		//holds the column lists per table
		protected internal IValueMap excludedColumns = new IValueMap();
		//holds the tables which are skipped
		protected internal string[] skippedResources = new string[0];
		//holds the column names that we have created so far for the current table
		protected internal IntList<string> attributeNames = new IntList<string>();

		//holds the unique id columns
		protected internal string[] keyColumns = null;

		//holds the child api name
		private string childApiName;

		//holds the indexes of the metadata paths in which each attribute occurs
		private KeyValueMap<string, IntList<int>> attributeOccurrences = new KeyValueMap<string, IntList<int>>();

		/// <summary>
		/// Order matters: the resource annotations and keyColumns must be loaded before the
		/// describe query runs, because that query calls back into AddColumnDefinitions, which
		/// reads them.
		/// </summary>
		public virtual void BuildCatalog(IRequestContext b, IRequestTarget c, RequestContext d) {
			IRowSource request = d.GetRequest();

			//get a reference to the connection settings
			requestContext = b;
			//read the table name
			string tableName = request.Hu("TableName");
			//load the resource definition of the table
			resource = QueryFactory.g(b, b.Ez(), StringHelper.sN(request.Hu("SchemaName"), b.Mk()), tableName, true, true);

			//read the actual table name of the resource
			tableName = resource.yd(RestDataService.ActualTableNameAnnotation);

			//read the parent table of the resource
			string tableParent = StringHelper.sN(resource.yd(RestDataService.ParentTableAnnotation), "");

			//indicates if the resource is a child resource
			isChildTable = !StringHelper.Uh(resource.yd(RestDataService.ParentTableAnnotation));

			// An empty child api name yields a single empty element when split, which
			// AddColumnDefinitions treats as "no parent paths".
			childApiName = StringHelper.sN(resource.yd(RestDataService.ChildApiNameAnnotation), "");

			// keyColumns comes from a comma-separated annotation; a missing annotation becomes an
			// empty string before splitting, so the field is set before AddColumnDefinitions reads
			// it.
			keyColumns = StringHelper.ye(StringHelper.sN(resource.yd(RestDataService.UniqueIdsAnnotation), ""), ",");

			hasStaticSelectPath = StringHelper.sV(resource.yd(RestDataService.HasStaticSelectPathAnnotation), false);
			// Hook for subclasses, called after the resource annotations are read but before the
			// describe query runs.
			Initialize();

			useSimpleNames = b.bz("usesimplenames", false);

			//get the metadata path of the resource
			string metadatXpath = StringHelper.Uh(resource.yd(RestDataService.ParentXPathAnnotation)) ? resource.yd(RestDataService.MetadataXPathAnnotation) : resource.yd(RestDataService.ParentXPathAnnotation);
			ResourceDescriptor fu;
			// The describe is sent to the parent table when there is one, because a child resource
			// is described inside its parent's metadata path.
			fu = RestDataService.CreateSqlQuery(request, this, metadatXpath, true);

			if (!StringHelper.Uh(tableParent))
				RestDataService.ExecuteQuery(b, fu, tableParent + "/" + RestDataService.DescribeAction, true);
			else
				RestDataService.ExecuteQuery(b, fu, tableName + "/" + RestDataService.DescribeAction, true);
			// Finder columns are added only after the query has finished, since finderTypes and
			// hasFinderAttributes are filled during the callback.
			fu.z();

			//generate the finder columns
			if (finderTypes.n() > 0 && hasFinderAttributes) {
				// Attributes whose name matches a finder type were already removed from
				// finderTypes during attribute processing, so only finders without a matching
				// attribute get a column here.
				string[] keys = StringHelper.RU(finderTypes);
				foreach (string str in keys) {
					FinderEntry val = (FinderEntry) finderTypes.U(str);
					AddColumnWithOptions(val.q, false, val.m, str, str, str, true, "=", false, true, true, false, val.g.ToString(), false);
				}
			}

			// Resets the row shared with the callback before the column metadata is written.
			request.fG().sM("*");
			request.fG().sj(new IValueMap());

			//adding static column for child aggregates 

			if (RestDataService.ProviderCache.ContainsKey(StringHelper.RW(StringHelper.sN(resource.yd(RestDataService.ParentTableAnnotation), ""))))
				AddColumnWithOptions("CUReferenceNumber", false, "integer", "CUReferenceNumber", "CUReferenceNumber", "Maps the child aggregates with Parent tables.", false, "", false, false, false, false, "", true);

			// Writes every entry collected by the callback and by the finder loop above, in
			// insertion order.
			ColumnMetadataWriter.WriteColumns(entries, request);

		} //BuildCatalog

		/// <summary>
		/// Empty by default; a derived builder may read the already loaded resource here.
		/// </summary>
		public virtual void Initialize() {
			//to be implemented by inheriting classes
		} //Initialize

		/// <summary>
		/// This method parses the resource description and creates columns
		/// </summary>
		public virtual void AddColumnDefinitions(IRowSource b) {
			// Called back by the describe query; the row holds the whole describe document and is
			// addressed by dotted paths.
			IRowResult row = b.fG();

			//number of parent metadata paths still to be resolved
			int removeParentMetadataPath = 0;
			//parts of the child api name
			string[] temparent = new string[0];

			if (keyColumns != null) {
				temparent = StringHelper.ye(childApiName, ".");
				// For a child api name "a.b.c" this is 3: one parent level for each part. It is
				// counted down each time a UniqId column is made, which selects the path in
				// GetUniqIdPath.
				removeParentMetadataPath = !StringHelper.Uh(temparent[0]) ? temparent.Length : 0;
			}

			// One metadata path per nesting level, from the outermost to the resource itself,
			// separated by ";".
			string[] metadatalist = StringHelper.ye(GetMetadataXPaths(resource.yd("other:metadataxpath")), ";");
			bool finderflag = false;

			for (int metadataindex = 0;metadataindex < metadatalist.Length;metadataindex++) {
				string metadata = metadatalist[metadataindex];
				//if metadata is not empty, append the dot character to the value
				if (!StringHelper.si(metadata, ""))
					metadata += ".";

				//retrieve the name attribute values of all the finders
				string[] findernames = row.sE(metadata + "collection.finders.*.name");

				//loop through the finders
				for (int j = 0;j < findernames.Length;j++) {
					// Finder names that do not refer to attributes, and every finder at the last
					// level or at the top level of a child table, are looked at. Other attribute
					// finders are skipped.
					if (!StringHelper.bJ(findernames[j], "attribute", false) || metadataindex == metadatalist.Length - 1 || (isChildTable && metadataindex == 0))
					{
						//check if the retrieved value is not an attribute
						//and if the value is "PrimaryKey" and we are not at the last index
						if (!(StringHelper.bJ(findernames[j], "attribute", false) || !StringHelper.si(row.sb(findernames[j]), "PrimaryKey") || metadataindex == metadatalist.Length - 1)) {
							//fetch the index of the finder from the name path
							//collection.finders.2.attributes.*.name;
							string[] findername = StringHelper.ye(findernames[j], ".");

							//retrieve the name attribute values of all the attributes of the selected finder
							string[] findervaluenames = row.sE(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes.*.name");

							for (int k = 0;k < findervaluenames.Length;k++) {
								string finddescr = StringHelper.sN(row.sb(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes." + k + ".annotations.description"), "");

								//the parent table is the parent resource at the top level, else the last element of the path
								string[] metadataparts = StringHelper.ye(metadata, ".");
								// At the top level the path is empty, so the parent comes from the
								// annotation; otherwise the second-to-last part is used, because
								// the path ends with the "." added above.
								string parentTable = StringHelper.si(metadata, "") ? resource.yd(RestDataService.ParentTableAnnotation) : metadataparts[metadataparts.Length - 2];

								//create the dynamic column name
								string description = parentTable + row.sb(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes." + k + ".name");
								bool isJoinName = true;

								string finderValueVar1 = row.sb(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes." + k + ".name");

								//returns the data type as defined in the finder resource.
								string columntype;
								columntype = GetColumnType(row, k, metadata + "collection.finders." + findername[findername.Length - 2] + ".");

								// Each attribute of a parent's PrimaryKey finder becomes a column
								// named with the parent table as a prefix, so the same name on
								// different levels stays unique.
								AddFinderColumn(description, isJoinName, columntype, finderValueVar1, JoinFinderColumns(finderValueVar1, true, metadataparts), finddescr, true, "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN", true, hasStaticSelectPath, false);

								//fetch the key columns and check if the current column is one of them
								int keyfieldIndex = StringHelper.st(keyColumns, parentTable + row.sb(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes." + k + ".name"));

								// A parent key attribute also gets a UniqId column, filled from
								// the @context key of that level.
								if (keyfieldIndex > -1) {
									string nm = parentTable + "UniqId";
									bool blnIsJoinName = true;
									string typ = "String";
									// The post-decrement hands out 3, 2, 1 in turn for successive
									// key columns, walking from the outer levels inward.
									string phs = GetUniqIdPath(removeParentMetadataPath--, temparent);
									string val = JoinFinderColumns(row.sb(metadata + "collection.finders." + findername[findername.Length - 2] + ".attributes." + k + ".name"), true, metadataparts);
									string dsc = finddescr + " Use this column's value for insert, update and delete operations, wherever applicable, instead of " + description + ".";
									AddFinderColumn(nm, blnIsJoinName, typ, phs, val, dsc, true, "=", true, hasStaticSelectPath, false);
								}
							} //for loop
						} //if for finder index name checking

						// Finder types are collected at only one level: the top without a static
						// select path, otherwise the level past the parent parts.
						if ((metadataindex == 0 && !hasStaticSelectPath) || (hasStaticSelectPath && metadataindex == temparent.Length)) {

							// The plain "finder" entry is registered once for each call, however
							// many levels or finders are seen.
							if (!finderflag) {
								//register the default finder type
								FinderEntry typeMap = new FinderEntry();
								typeMap.m = "String";
								typeMap.q = "Finder";
								finderTypes.I("finder", typeMap);

								finderflag = true;
							}

							//if the finder refers to an attribute
							if (StringHelper.bJ(findernames[j], "attribute", false)) {
								hasFinderAttributes = true;

								string schemaName = StringHelper.RW(row.sb(findernames[j]));
								FinderEntry typeInfoModel;
								//check if key already exists
								if (finderTypes.ContainsKey(schemaName)) {
									typeInfoModel = (FinderEntry) finderTypes.U(schemaName);
								} else {
									typeInfoModel = new FinderEntry();
									typeInfoModel.m = StringHelper.sN(row.sb(StringHelper.bg(findernames[j], "name", "format")), row.sb(StringHelper.bg(findernames[j], "name", "type")));
									typeInfoModel.q = StringHelper.UG(row.sb(findernames[j]));
								}
								// Adds "finderName=attributeName" pairs, separated by ";" after
								// the first, so one type can collect several finders.
								typeInfoModel.P((typeInfoModel.g.S() == 0 ? "" : ";") + row.sb(findernames[j].Substring(0, findernames[j].IndexOf(".attributes")) + ".name") + "=" + row.sb(findernames[j]));
								finderTypes.I(schemaName, typeInfoModel);
							} //if element contains "attribute"
						}
					}
				} //j for loop
			} //main metadata loop

			// The last metadata path is the resource itself; its attributes become the main
			// columns.
			string metadata1 = metadatalist[metadatalist.Length - 1];
			//if metadata is not empty, append the dot character to the value
			if (!StringHelper.si(metadata1, ""))
				metadata1 += ".";

			//holds the attribute names of the primary key finder
			string[] findernames1 = {""};

			string[] temporaryFinders = row.sE(metadata1 + "collection.finders.*.name");
			foreach (string finderName in temporaryFinders) {
				if (StringHelper.si(row.sb(finderName), "PrimaryKey")) {
					string[] findername = StringHelper.ye(finderName, ".");

					//retrieve the name attribute values of all the attributes of the selected finder
					string[] findervaluenames = row.sE(metadata1 + "collection.finders." + findername[findername.Length - 2] + ".attributes.*.name");
					// If there are several PrimaryKey finders, the last one wins.
					findernames1 = new string[findervaluenames.Length];
					for (int k = 0;k < findervaluenames.Length;k++) {
						findernames1[k] = row.sb(findervaluenames[k]);
					}
				}
			}

			//retrieve the attributes from the resource
			string[] valuesetsattr = StringHelper.AV(row.sE(metadata1 + "attributes.*.name"));

			//counts how often each attribute name occurs in the metadata paths
			KeyValueMap<string, int> likeornodotName = new KeyValueMap<string, int>();

			for (int j = 0;j < metadatalist.Length;j++) {
				string metadata = metadatalist[j];
				// Only the parent levels are counted; the resource's own level is skipped. Nothing
				// is counted when the resource has no path.
				if (!(StringHelper.si(metadata + ".", metadata1) || StringHelper.Uh(metadata1))) {
					string[] keyFinders = row.sE(((StringHelper.Uh(metadata) ? metadata : metadata + ".") + "attributes.*.name"));
					foreach (string keyFind in keyFinders) {
						string mdp = StringHelper.RW(row.sb(keyFind));

						// The count is how many parent levels share an attribute name, which
						// getColumnName uses to prefix as many path parts.
						if (likeornodotName.n() > 0 && likeornodotName.ContainsKey(mdp)) {
							likeornodotName.C(mdp, likeornodotName.K(mdp) + 1);
						} else {
							likeornodotName.C(mdp, 1);
						}

						//create a variable to store the current index
						int attributeIndex = j;

						IntList<int> indexarray = null;

						//check if the map has the specific key
						if (!this.attributeOccurrences.ContainsKey(mdp)) {
							indexarray = new IntList<int>();
							indexarray.Add(attributeIndex);

							this.attributeOccurrences.C(mdp, indexarray);
						} else {
							indexarray = (IntList<int>) this.attributeOccurrences.K(mdp);
							indexarray.Add(j);
						}
					} //for loop
				}
			} //for loop

			//Iterate through all the attributes to generate the columns
			for (int metadata1Attr = 0;metadata1Attr < valuesetsattr.Length;metadata1Attr++) {
				string annotationsdesc = StringHelper.sN(row.sb(metadata1 + "attributes." + metadata1Attr + ".annotations.description"), "");

				//check if queryable
				bool hiddenTrue = StringHelper.sV(row.sb(metadata1 + "attributes." + metadata1Attr + ".queryable"), false);
				//check for updatable
				bool updatable = StringHelper.sV(row.sb(metadata1 + "attributes." + metadata1Attr + ".updatable"), false);
				string printname = row.sb(metadata1 + "attributes." + metadata1Attr + ".name");
				if (!StringHelper.Uh(printname)) {
					bool isPrinnamePresent = StringHelper.bi(findernames1, printname, true);
					string newID1 = StringHelper.RW(printname);

					if (finderTypes.ContainsKey(newID1)) {
						//fetch the finder mapping
						string urlvalue = ((FinderEntry) finderTypes.U(newID1)).g.ToString();

						finderTypes.Remove(newID1);
						// An attribute matching a finder type is removed from finderTypes so
						// BuildCatalog does not add it a second time, and it carries the finder
						// mapping instead.
						AddColumnWithOptions(printname, isPrinnamePresent, GetColumnType(row, metadata1Attr, metadata1), getColumnName(likeornodotName, printname, metadata1), JoinFinderColumns(printname, false, null), annotationsdesc, hiddenTrue, hiddenTrue ? "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN" : "", false, false, true, false, urlvalue, updatable);
					} else {
						AddAttributeColumn(printname, isPrinnamePresent, GetColumnType(row, metadata1Attr, metadata1), getColumnName(likeornodotName, printname, metadata1), JoinFinderColumns(printname, false, null), annotationsdesc, hiddenTrue, hiddenTrue ? "=,!=,<,>,<=,>=,Like,IS,IS_NOT,IN" : "", false, false, false, updatable);
					}

					//if the column is part of the primary key finder
					if (isPrinnamePresent) {
						int valueFound = StringHelper.st(keyColumns, printname);
						if (valueFound > -1) {
							// "OrderId" becomes "OrderUniqId"; a name not ending in "Id" gets
							// "UniqId" added.
							AddAttributeColumn(StringHelper.bJ(printname, "Id", true) ? StringHelper.bg(printname, "Id", "UniqId") : (printname) + "UniqId", true, "String", GetUniqIdPath(removeParentMetadataPath--, temparent), JoinFinderColumns(printname, false, null), annotationsdesc + " Use this column's value in insert, update and delete operations, wherever applicable, instead of " + printname, hiddenTrue, "=", false, false, false, false);
						} //if value is keyfield
					}
				} //if no attribute found at that level
			} //for loop for resource model

			//add the aggregate columns of the resource
			if (!StringHelper.Uh(resource.yd(RestDataService.AggregateColumnsAnnotation))) {
				string[] findernames = StringHelper.ye(StringHelper.sN(resource.yd(RestDataService.AggregateColumnsAnnotation), ""), ",");
				foreach (string fname in findernames) {
					AddColumn(fname, false, "String", fname, fname, fname, false, "", false, false, false, false, "", true, fname);
				}
			} else {
				//add a column for each child resource of a cached provider table
				if ((RestDataService.ProviderCache.ContainsKey(StringHelper.RW(StringHelper.sN(resource.yd(RestDataService.ParentTableAnnotation), "")))) || RestDataService.ProviderCache.ContainsKey(StringHelper.RW(resource.R()))) {
					string[] discrvalue = row.sE(metadata1 + "children.*.discrColumntype");
					foreach (string discr in discrvalue) {
						string[] lnkArrVal = StringHelper.ye(discr, ".");
						string[] mdpArrVal = StringHelper.ye(StringHelper.sN(resource.yd(RestDataService.ActualTableNameAnnotation), ""), ".");

						// Only children one or two levels deeper than the resource's own path
						// become columns, judged by the number of dotted parts.
						if ((lnkArrVal.Length == mdpArrVal.Length + 3 || lnkArrVal.Length == mdpArrVal.Length + 2)) {
							string[] links = StringHelper.ye(row.sb(StringHelper.bg(discr, "discrcolumntype", "links.0.href")), "/");

							// The child name is the second-to-last segment of its first link.
							string currentValue = links[links.Length - 2];
							//add column only if not attachments
							if (!StringHelper.bJ(currentValue, "attachments", true)) {
								AddColumn(currentValue, false, "String", currentValue, currentValue, "This column can only be used for Insert. For update and delete, use child table's operations, if applicable.", false, "", false, false, false, false, "", true, currentValue);
							}
						} //if condition
					} //discr for loop
				}
			}
		} //AddColumnDefinitions

		//this function prefixes the column name with the path elements of the attribute's occurrences
		private string getColumnName(KeyValueMap<string, int> model, string currentKey, string metadatapath) {
			string dynamicColumn = StringHelper.RW(currentKey);

			string returnValue;
			// With a count of 2 and a relative path ending ".../x/y/z/", the name becomes
			// "y.z.Name"; parts are taken from the end, each prepended.
			if ((model.n() > 0) && (model.ContainsKey(dynamicColumn)) && !StringHelper.Uh(metadatapath) && !hasStaticSelectPath) {
				int attributeCounter = model.K(dynamicColumn);
				StringBuilderWrapper tempVar = new StringBuilderWrapper();
				string[] metadataValues = StringHelper.ye(resource.yd(RestDataService.RelativeXPathAnnotation), ";");
				string[] directoryValues = StringHelper.ye(metadataValues[metadataValues.Length - 1], "/");
				int limit = directoryValues.Length - 2;
				while (attributeCounter > 0) {
					tempVar.qV(0, directoryValues[limit] + ".");
					attributeCounter--;
					limit--;
				}
				returnValue = tempVar.ToString() + currentKey;
			} else {
				returnValue = currentKey;
			}
			return returnValue;
		} //getColumnName

		//this function prefixes the column with the child api path elements
		private string JoinFinderColumns(string column, bool blnIsJoinName, string[] metadataxpath) {
			string val;

			if (!blnIsJoinName)
				val = (isChildTable && (!hasStaticSelectPath)) ? childApiName + "." + column : column;
			else {
				// An empty first path part means the top level, which needs no prefix.
				if (metadataxpath[0].Equals("")) {
					val = column;
				} else {
					StringBuilderWrapper xVal = new StringBuilderWrapper();
					string[] arr = StringHelper.ye(childApiName, ".");
					//decrement the value for each path
					int size = metadataxpath.Length - 1;
					int count = 0;
					// Each child api part covers two parts of the dotted path, so a path of 5
					// parts uses 2 child api parts.
					while (size > 0) {
						xVal.sT(arr[count]).sT(".");
						size -= 2;
						count++;
					} //while
					xVal.sT(column);
					val = xVal.ToString();
				}
			}
			return val;
		} //JoinFinderColumns

		protected internal string GetUniqIdPath(int n, string[] metadataxpath) {
			StringBuilderWrapper metadata = new StringBuilderWrapper();
			string truncatedString;
			if (n == 1) {
				metadata.sT("items.");
			} else {
				if (n == 2) {
					if (keyColumns.Length == 3) {
						metadata.sT("json.items.");
					} else {
						metadata.sT(metadataxpath[0]).sT(".items.");
					}
				} else {
					if (n == 3) {
						metadata.sT("json.items.");
					}
				}
			}
			metadata.sT("@context.key");
			truncatedString = metadata.ToString();
			return truncatedString;
		} //GetUniqIdPath

		protected internal void AddFinderColumn(string name, bool isJoinName, string ty, string ph, string val, string dsc, bool hidden, string queryable, bool updatable, bool isimplename, bool caseinsensitivecomparison) {
			AddAttributeColumn(name, isJoinName, ty, ph, val, dsc, hidden, queryable, updatable, isimplename, false, caseinsensitivecomparison);
		}

		protected internal void AddAttributeColumn(string name, bool isJoinName, string ty, string ph, string val, string dsc, bool hidden, string queryable, bool updatable, bool isimplename, bool discriminatorColumn, bool caseinsensitivecomparison) {
			AddColumnWithOptions(name, isJoinName, ty, ph, val, dsc, hidden, queryable, updatable, isimplename, discriminatorColumn, false, null, caseinsensitivecomparison);
		}

		protected internal void AddColumnWithOptions(string name, bool isJoinName, string ty, string ph, string val, string dsc, bool hidden, string queryable, bool updatable, bool isimplename, bool discriminatorColumn, bool hasAdditionalProperties, string format, bool caseinsensitivecomparison) {
			AddColumn(name, isJoinName, ty, ph, val, dsc, hidden, queryable, updatable, isimplename, discriminatorColumn, hasAdditionalProperties, format, caseinsensitivecomparison, null);
		}

		protected internal virtual void AddColumn(string name, bool isJoinName, string ty, string ph, string val, string dsc, bool hidden, string queryable, bool updatable, bool isimplename, bool discriminatorColumn, bool hasAdditionalProperties, string format, bool caseinsensitivecomparison, string actualTerm) {
			CatalogEntry.EntryBuilder mnnsEdmColumnConstruct = new CatalogEntry.EntryBuilder();

			//initialize the model
			mnnsEdmColumnConstruct.t(requestContext.Ez());
			mnnsEdmColumnConstruct.Y(resource.P());
			mnnsEdmColumnConstruct.o(resource.R());

			if (caseinsensitivecomparison)
				mnnsEdmColumnConstruct.F(RestDataService.CudColumnNameAnnotation, name);

			//assign the column name
			string columnName;
			// Capitalizes the first letter unless the column is an aggregate term and the resource
			// or provider cache uses aggregates, in which case the case is kept.
			columnName = (StringHelper.Uh(actualTerm) || (StringHelper.Uh(resource.yd(RestDataService.AggregateAnnotation)) && RestDataService.ProviderCache.n() == 0) ? StringHelper.RE(global::StringHelper.K(name, 0, 1)) : global::StringHelper.K(name, 0, 1)) + global::StringHelper.B(name, 1);

			mnnsEdmColumnConstruct.L(!RestDataService.ProviderCache.ContainsKey(StringHelper.RW(resource.R())) || !caseinsensitivecomparison);

			//add the column name to the list of created columns
			attributeNames.Add(StringHelper.RW(columnName));

			//check if usesimplenames flag is set to true
			if (useSimpleNames)
				columnName = StringHelper.UY(columnName);

			mnnsEdmColumnConstruct.A(columnName);
			// Columns listed as excluded for this table are flagged the same way as join columns.
			if (!isJoinName && excludedColumns.ContainsKey(StringHelper.RW(resource.R())) && StringHelper.bi((string[]) excludedColumns.U(StringHelper.RW(resource.R())), name, true)) {
				mnnsEdmColumnConstruct.F(true);
			} else {
				mnnsEdmColumnConstruct.F(isJoinName);
			}

			//if there is no description, use the capitalized column name
			if (StringHelper.si(dsc, "")) {
				mnnsEdmColumnConstruct.R((StringHelper.RE(global::StringHelper.K(name, 0, 1)) + global::StringHelper.B(name, 1)));
			} else {
				mnnsEdmColumnConstruct.R(dsc);
			}

			//set the type. such as string, integer and so on.
			mnnsEdmColumnConstruct.e(ty);
			mnnsEdmColumnConstruct.h(ph);

			if (!StringHelper.bi(skippedResources, resource.R(), true) && (hidden || discriminatorColumn))
				mnnsEdmColumnConstruct.F(RestDataService.FilterableAnnotation, "true");

			//set the search operators
			string lowerName = StringHelper.RW(name);
			// Operators are set when there is a queryable list or when the column is a finder
			// type. Finder and simple-name columns only allow "=".
			if (!(StringHelper.Uh(queryable) && !finderTypes.ContainsKey(lowerName))) {
				if (StringHelper.si(name, "Finder") || isimplename || (discriminatorColumn && !hidden)) {
					mnnsEdmColumnConstruct.F(RestDataService.SupportedOperatorsAnnotation, "=");
				} else {
					mnnsEdmColumnConstruct.F(RestDataService.SupportedOperatorsAnnotation, queryable);
				}
			}

			mnnsEdmColumnConstruct.F(RestDataService.AddAsQueryParamAnnotation, string.Concat(hasAdditionalProperties));

			mnnsEdmColumnConstruct.F(RestDataService.IsForeignKeyAnnotation, string.Concat(updatable));

			mnnsEdmColumnConstruct.F(RestDataService.MirrorAnnotation, string.Concat(isimplename));

			if (!StringHelper.Uh(val))
				mnnsEdmColumnConstruct.F(RestDataService.FilterNameAnnotation, val);

			mnnsEdmColumnConstruct.F(RestDataService.FinderColumnAnnotation, string.Concat(discriminatorColumn));

			mnnsEdmColumnConstruct.F(RestDataService.ExcludeSelectAnnotation, string.Concat((discriminatorColumn && finderTypes.ContainsKey(lowerName))));

			//set the finder mapping
			if (!StringHelper.Uh(format))
				mnnsEdmColumnConstruct.F(RestDataService.FinderMappingAnnotation, format);

			//set the value for actual term in case of aggregates
			if (!StringHelper.Uh(actualTerm))
				mnnsEdmColumnConstruct.F(RestDataService.AggregateAnnotation, actualTerm);

			//set the occurrences of the attribute
			if (attributeOccurrences != null) {
				// Occurrence indexes are written with a trailing comma, for example "0,2,".
				IntList<int> model = (IntList<int>) attributeOccurrences.K(StringHelper.RW(name));
				if (model != null && model.qX() > 0) {
					StringBuilderWrapper value_again = new StringBuilderWrapper();
					//iterate through the list and construct a comma separated value
					using (ItemEnumerator<int> cent_again = model.L()) {
						while (cent_again.MoveNext()) {
							int i1 = cent_again.Current;
							value_again.sT(i1).sT(",");
						}
					}
					mnnsEdmColumnConstruct.F(RestDataService.OccurrencesAnnotation, value_again.ToString());
				} //if model is not empty
			}
			//add the finalized column to the list
			entries.Add(mnnsEdmColumnConstruct.t());
		} //AddColumn

		//returns the column type of a finder attribute based on its format and type
		private string GetColumnType(IRowResult row, int k, string metadata) {
			IRowResult row_i;
			string type;
			string format;
			string fin_ftype;

			row_i = row;
			type = row_i.sb(metadata + "attributes." + k + ".type");

			row_i = row;
			format = row_i.sb(metadata + "attributes." + k + ".format");

			//check for format first and then type
			if (!StringHelper.Uh(format)) {
				// The format takes precedence; an unknown format falls back to the type. A plain
				// "number" without a format becomes double.
				if (StringHelper.si(format, "BigInt")) {
					fin_ftype = "long";
				} else if (StringHelper.si(format, "BigDecimal")) {
					fin_ftype = "decimal";
				} else {
					fin_ftype = type;
				}
			} else if (StringHelper.si(type, "number")) {
				fin_ftype = "double";
			} else {
				fin_ftype = type;
			}

			return fin_ftype;
		} //GetColumnType

		//builds the metadata paths from the xpath of the resource
		private string GetMetadataXPaths(string pth) {
			// The first four path parts are skipped. Each "children" part ends one prefix path,
			// and the final path leaves out the last part. For "/a/b/c/d/p/children/q/x", this
			// gives "p;p.children.q".
			string[] elements = StringHelper.ye(pth, "/");
			StringBuilderWrapper sbPath = new StringBuilderWrapper();
			int i = 4;
			for (;i < elements.Length;i++) {
				if (StringHelper.si(elements[i], "children")) {
					for (int j = 4;j < i;j++) {
						sbPath.sT(elements[j]);

						if (j != i - 1) {
							sbPath.sT(".");
						}
					}
					sbPath.sT(";");
				}
			}
			for (i = 4;i < elements.Length - 1;i++) {
				sbPath.sT(elements[i]);
				if (i != elements.Length - 1) {
					sbPath.sT(".");
				}
			}
			if (sbPath.S() > 0) {
				// Drops the trailing separator before converting to lower case.
				sbPath.v(sbPath.S() - 1);
			}
			return StringHelper.RW(sbPath.ToString());
		} //GetMetadataXPaths
	}
}
