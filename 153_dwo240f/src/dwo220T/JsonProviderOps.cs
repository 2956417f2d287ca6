/*
 * Turns a JSON provider request into attributes on an item and then runs rgn or rPr, either in one
 * ctx.Call or through a paged iterator. Init must run first, because G, D and oq read the
 * connection, query, context and inputItem fields it sets. The static helpers check repeat-element
 * JSONPaths for nesting, rewrite them for a vertical table and derive a root table name. G and D
 * each read a schema given as either an Ek or an RSBItem array, turn every column into a path and
 * name pair, and optionally hand the work to the shared queryHelper. O and oq empty and refill the
 * static ErrorInfo table through the connection.
 */
using System;
using MelmeTro;

namespace dwo220T
{
	// This class performs JSON Provider common-level ops.
	internal class JsonProviderOps {
		/// <summary>
		/// Init replaces this default with the input item's "uriseparator" attribute, passing it
		/// through Wv.wf.
		/// </summary>
		protected internal string uriSeparator = ",";
		// metadatadiscovery.uriseparator
		protected internal char pathWildcard = '*';

		protected internal gfW query = null;
		protected internal guQ parameters = null;
		protected internal Pun values = new Pun();
		protected internal MelmeTro.RSBContext context = null;
		protected internal MelmeTro.RSBItem inputItem = null;
		protected internal Mx connection = null;
		/// <summary>
		/// False by default. When true, G and D run through an iterator and pull rows with D(item,
		/// maxRows, stateStore) instead of passing the callback to ctx.Call.
		/// </summary>
		protected internal bool useIterator = false;
		/// <summary>
		/// Assigned only in the iterator branches of G and D, and dereferenced without a check by H
		/// and D(item, maxRows, stateStore), so those calls need an iterated G or D first.
		/// </summary>
		protected internal MelmeTro.RSBIterator iterator = null;
		/// <summary>
		/// Created on the first iterated call with an Ek schema and reused afterwards, so it keeps
		/// the item and query from that first call.
		/// </summary>
		protected internal QyQ queryHelper = null;
		/// <summary>
		/// Static, so every instance shares one ErrorInfo table, which O and oq empty and refill.
		/// </summary>
		protected internal static gfE errorInfoTable = new gfE("ErrorInfo");

		protected internal void Init(MelmeTro.RSBContext ctx) {
			context = ctx;
			// The casts throw InvalidCastException if the context holds an object of another type
			// under these keys.
			connection = (Mx)ctx.GetObject("connection");
			query = (gfW)ctx.GetObject("query");
			parameters = (guQ)ctx.GetObject("parameters");
			
			// inputItem is a new item rather than the context's input item; later writes, such as
			// the rowcolumnmap pairs in D, land on this copy.
			inputItem = ctx.CreateItem();
			Wv.OA(ctx.GetInputItem(), inputItem, false);
			Qyl.F(ctx, this.inputItem);
			uriSeparator = Wv.wf(inputItem.GetAttr("uriseparator"), uriSeparator);
		}
	
		protected internal static void CheckNestedPaths(gCx<string> paths, string dataModel) {
			// Turns the collection into a string array with wA and uses the array check below.
			CheckNestedPaths(paths.wA(typeof(string)), dataModel);
		}
	
		protected internal static void CheckNestedPaths(string[] paths, string dataModel) {
			// Only the Document model (case-insensitive) with at least two paths is checked. A
			// null dataModel throws NullReferenceException here.
			if (!dataModel.ToUpper().Equals("DOCUMENT") || paths.Length <= 1) {
				return;
			}
			
			// Each later path is compared only with the tracked shortest path; paths of equal
			// length are skipped. For ["$.a", "$.a.b"], "$.a.b" starts with "$.a" and throws. For
			// ["$.a.b", "$.a"], the shorter "$.a" is a prefix of the tracked path and also throws.
			// The test is a plain string prefix, so "$.ab" after "$.a" throws too.
			string shortest = "";
			for (int i = 0; i < paths.Length; i++) {
				if (i == 0) {
					shortest = paths[i];
					continue;
				}
				
				int a1 = shortest.Length;
				int a2 = paths[i].Length;
				if (a1 != a2) {
					if (a1 < a2) {
						if (paths[i].StartsWith(shortest)) {
							// It is problematic if a previously specified JSONPath is a prefix of a later JSONPath.
							throw new MelmeTro.RSBException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when using the Document Data Model.");
						}
					} else {
						if (shortest.StartsWith(paths[i])) {
							// It is problematic if a previously specified JSONPath is a prefix of a later JSONPath.
							throw new MelmeTro.RSBException("JSONProviderOpsCore", "Nested JSONPaths cannot be specified when using the Document Data Model.");
						}
					
						// A shorter path that is not a prefix becomes the new reference for the
						// remaining paths.
						shortest = paths[i];
					}
				}
			}
		}
	
		protected internal static string GetMetadataDiscoveryUri(MelmeTro.RSBItem item) {
			string getattr = item.GetAttr("metadatadiscoveryuri");
			// Falls back to the first "uri" value when Wv.gm holds for metadatadiscoveryuri and at
			// least one uri exists.
			if (Wv.gm(getattr) && item.GetAttrCount("uri") > 0) {
				getattr = item.GetAttr("uri", 0);
			}
			return getattr;
		}
		
		protected internal static string GetRootTableName(MelmeTro.RSBItem item, string uri) {
			if (Wv.gm(uri)) {
				uri = GetMetadataDiscoveryUri(item);
			}
			
			string table = item.GetAttr("roottablename");
			// A table name is derived only when the URI is not http or https and no roottablename
			// attribute is set (Wv.gm holds for it). Backslashes become forward slashes first, so
			// Windows paths split on '/' too.
			if (!Wv.gm(uri) && !uri.ToLower().StartsWith("http://") && !uri.ToLower().StartsWith("https://") && Wv.gm(table)) {
				//Try to derive the RootTableName
				string[] temp = Wv.cv(uri.Replace("\\", "/"), '/');
				if (temp.Length > 0) {
					// If the last element is "people.json" the table is "people". LastIndexOf
					// makes "a.tar.gz" give "a.tar", and a name with no dot is used whole.
					string fileName = temp[temp.Length - 1];
					int dot = fileName.LastIndexOf('.');
					if (dot >= 0) {
						table = fileName.Substring(0, dot);
					} else {
						table = fileName;
					}
				}
			}
			
			return Wv.wf(table, "JSONData");
		}

		/// <summary>
		/// Returns the repeat-element path that matches alias, or "" if none does, and rewrites the
		/// item's repeatelement attributes. With a vertical table, matching paths get it appended:
		/// "$.store.book" with alias "book" and table "author" becomes "$.store.book.author", and
		/// "$." becomes "$.author".
		/// </summary>
		protected internal static string ApplyRepeatElements(MelmeTro.RSBItem item, string paths, string tableName, string alias, string verticalTable, string dataModel) {
			string result = "";
			bool relational = dataModel.ToUpper().Equals("RELATIONAL");
			bool rootMatch = false;
			if (!Wv.gm(verticalTable)) {
				// rootMatch lets the bare root path "$." match when alias and tableName agree
				// according to PkH.W.
				rootMatch = PkH.W(alias, tableName);
			}
			
			int count = item.GetAttrCount("repeatelement");
			if (count > 0) {
				gCx<string> list = new gCx<string>();
				for (int u = 0; u < count; u++) {
					// IndexOf must be above zero, so a value whose only ';' is its first character
					// takes the single-path branch.
					if (Wv.wf(item.GetAttr("repeatelement", u), "").IndexOf(";") > 0) {
						string[] temp = Wv.IU(item.GetAttr("repeatelement", u), true, ";");
						foreach (string path in temp) {
							if (!Wv.gm(verticalTable)) {
								if (path.EndsWith("." + alias) || path.EndsWith("/" + alias) || (rootMatch && path.Equals("$."))) {
									// In this branch the last matching path wins, while the paths
									// branch below keeps the first match.
									result = path;
									// with all of these "endswith" checks, result will be set to the last one, which is the correct one.
									// it's possible there are duplicates in temp, but also not a problem.
									list.Add(path + (!(path.EndsWith(".") || path.EndsWith("/")) ? "." : "") + verticalTable);
								}
							} else {
								list.Add(path);
							}
						}
					} else {
						string path = item.GetAttr("repeatelement", u);
						if (!Wv.gm(verticalTable)) {
							if (path.EndsWith("." + alias) || path.EndsWith("/" + alias) || (rootMatch && path.Equals("$."))) {
								result = path;
								list.Add(path + (!(path.EndsWith(".") || path.EndsWith("/")) ? "." : "") + verticalTable);
							}
						} else {
							list.Add(path);
						}
					}
				}
				// The nesting check runs on the rewritten paths, so it sees the appended vertical
				// table names.
				CheckNestedPaths(list.wA(typeof(string)), dataModel);
				// The old values are cleared and the kept paths are written back from index 0, so
				// the indices stay contiguous even when paths were dropped.
				item.ClearAttrs("repeatelement");
				for (int u = 0; u < list.Pj(); u++) {
					item.SetAttr("repeatelement", list.wj(u), u);
				}
				list.Clear();
			} else {
				if (!Wv.gm(paths)) {
					// No repeatelement attributes exist in this branch, so writing from index 0
					// below needs no clear.
					string[] arr = Wv.IU(paths, true, ";");
					CheckNestedPaths(arr, dataModel);
					string specElement = "";
					if (!Wv.gm(verticalTable)) {
						// find the specified alias match among the repeat elements in order to specify the repeat element.
						foreach (string path in arr) {
							if (path.EndsWith("." + alias) || path.EndsWith("/" + alias) || (rootMatch && path.Equals("$."))) {
								result = path;
								specElement = path + (!(path.EndsWith(".") || path.EndsWith("/")) ? "." : "") + verticalTable;
								break;
							}
						}
					}
					
					// uu counts only kept paths, so skipped paths leave no gaps in the attribute
					// indices.
					int uu = 0;
					foreach (string p in arr) {
						string q = p;
						if (!Wv.gm(verticalTable)) {
							if (p.Equals(result)) {
								q += (!(p.EndsWith(".") || p.EndsWith("/")) ? "." : "") + verticalTable;
							} else if (!relational && q.StartsWith(specElement)) {
								// Outside the Relational data model, paths that start with the specified element are kept.
							} else {
								// When no path matched, specElement is "", so outside the
								// Relational model every path passes the StartsWith test and is
								// kept; under Relational all are dropped and the check below
								// throws.
								q = null;
							}
						}
						
						if (q != null) {
							item.SetAttr("repeatelement", q, uu);
							uu++;
						}
					}
					
					// Throws only when a vertical table was given and no path survived.
					if (uu == 0 && !Wv.gm(verticalTable)) {
						throw new MelmeTro.RSBException("JSONGet", "Invalid vertical table specified for the provided JSONPaths.  The vertical table must start with the last element in the JSONPath.");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Fills numbered mapping attributes from the schema and runs rgn. With useIterator it
		/// registers an iterator in the state store and pulls the first page instead of using the
		/// callback.
		/// </summary>
		public void G(MelmeTro.RSBContext ctx, object schema, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
			Ek cm = null;
			MelmeTro.RSBItem[] cs = null;
			
			if (schema is Ek) {
				cm = (Ek)schema;
			} else if (schema is MelmeTro.RSBItem[]) {
				cs = (MelmeTro.RSBItem[])schema;
			} else {
				throw new MelmeTro.RSBException("JSONProviderOps", "Invalid Schema Object Specified.");
			}
		
			// Each non-empty "RepeatElement" value is set again under the lowercase name at the
			// same index.
			for (int u = 0; u < item.GetAttrCount("RepeatElement"); u++) {
				string rpt = Wv.wf(item.GetAttr("RepeatElement", u), "");
				if (!Wv.gm(rpt)) {
					item.SetAttr("repeatelement", rpt, u);
				}
			}
			
			string rawpath = Wv.wf(item.GetAttr("RepeatElement", 0), "");
			// slash is true when the first repeat element lacks a trailing '/', so joins add one:
			// "$.items" and "$.items/" both give "$.items/name".
			bool slash = false;
			if (!rawpath.EndsWith("/")) {
				slash = true;
			}
		
			// Sub-repeat elements are renumbered from 1 as "subrepeatelement#1", "#2" and so on,
			// each with one trailing '/' removed. An attribute is written for every index.
			for (int w = 0; w < item.GetAttrCount("SubRepeatElement"); w++) {
				string rpt = Wv.wf(item.GetAttr("SubRepeatElement", w), "");
				if (!Wv.gm(rpt)) {
					if (rpt.LastIndexOf("/") == rpt.Length - 1) {
						rpt = rpt.Substring(0, rpt.Length - 1);
					}
				}
				item.SetAttr("subrepeatelement#" + (w + 1), rpt);
			}
			
			int columns = 0;
			if (cm != null) {
				columns = cm.C();
			} else {
				columns = cs.Length;
			}

			for (int i = 0; i < columns; i++) {
				string xpath = (cm != null ? Wv.wf(cm.dA(i, "other:xPath"), "") : Wv.wf(cs[i].GetAttr("other:xPath"), ""));
				if (Wv.gm(item.GetAttr("indexxpathnodes")) || Wv.wv(item.GetAttr("indexxpathnodes"), true)) {
					int itemicolumnode = xpath.IndexOf('[');
					int itemlcolumnode = xpath.IndexOf(']');
					// For "book[i]/title" the bracket text is "i", so indexparentnodes is set. A
					// numeric text accepted by Wv.aS does the same.
					if (itemicolumnode > 0 && itemicolumnode < itemlcolumnode) {
						string remove = xpath.Substring(itemicolumnode + 1, itemlcolumnode - itemicolumnode - 1);
						if (Wv.aS(remove) || remove.ToLower().Equals("i")) {
							// Set attribute indicating that we need to append indexing to the parent XPath, not the element's XPath.
							item.SetAttr("indexparentnodes", "TRUE");
						}
					} else if (itemicolumnode == 0 && xpath.Length > 2 && Wv.To(xpath.Substring(1, 2 - 1))) {
						// slash is shared by the loop, so clearing it here changes the joins for
						// every later column, not just this one.
						slash = false;
					}
				}
			
				String qualify = "";
				if (cm != null) {
					qualify = cm.G(i);
				} else {
					qualify = cs[i].GetAttr("columnname");
					// Falls back to "info:name" only when "columnname" is null.
					if (qualify == null) {
						qualify = cs[i].GetAttr("info:name");
					}
				}
				
				if (xpath.Length > 0) {
					int itembcat = xpath.IndexOf('{');
					int iecat = xpath.IndexOf('}');
					// A path of the form "{base}/price" with base="$.shop" becomes "$.shop/price";
					// "{base}" alone becomes "$.shop/" plus the column name. If Wv.gm holds for
					// the value, the path stays as written.
					if (itembcat == 0 && itembcat < iecat) {
						//{ValueName}
						//{ValueName}/relativepath
						string placeholder = xpath.Substring(itembcat + 1, iecat - itembcat - 1);
						string placevalue = item.GetAttr(placeholder);
						if (!Wv.gm(placevalue)) {
							if (iecat != xpath.Length - 1) {
								xpath = placevalue + xpath.Substring(iecat + 1);
							} else {
								xpath = placevalue;
								if (!xpath.EndsWith("/")) {
									xpath += "/";
								}
								xpath += qualify;
							}
						}
					} else {
						// Propagate the RepeatElement to the XPath if not specified otherwise.
						if (!xpath.StartsWith("/")) {
							// Paths that start with '/' are used as absolute paths; all others are
							// placed under the first repeat element.
							xpath = rawpath + (slash == true ? "/" : "") + xpath;
						}
					}
				} else {
					// remap XPath from RepeatElement
					xpath = rawpath + (slash == true ? "/" : "") + qualify;
				}
				
				string type = "";
				if (cm != null) {
					type = Wv.wf(cm.dA(i, "other:valueformat"), "").ToLower();
				} else {
					type = Wv.wf(cs[i].GetAttr("other:valueformat"), "").ToLower();
				}
				
				// The value format is compared case-insensitively. Anything other than delimited
				// or aggregate, including none, uses the element map. Path and name are always
				// written as a pair, so the two lists stay aligned.
				if (type.Equals("delimited")) {
					item.SetAttr("delimitedpath#", xpath);
					item.SetAttr("delimitedname#", qualify);
				} else if (type.Equals("aggregate")) {
					item.SetAttr("aggregatepath#", xpath);
					item.SetAttr("aggregatename#", qualify);
				} else {
					item.SetAttr("elementmappath#", xpath);
					item.SetAttr("elementmapname#", qualify);
				}
			}
		
			// Only an Ek schema goes through Qku.H and queryHelper; an item array skips both.
			if (cm != null) {
				Qku.H(query, cm, item);

				if (useIterator) {
					if (queryHelper == null) {
						queryHelper = new QyQ(item, query);
					}
					queryHelper.wZ(item, ctx);
				}
			}

			if (!useIterator) {
				ctx.Call(new rgn(), item, callback);
			} else {
				int mc = Wv.wH(item.GetAttr("pagesize"), 1000);
				iterator = ctx.Iterate(new rgn(), item);
				iterator.SetOverflowPolicy(1);
				iterator.SetTimeout(connection.dn("timeout", 60));
				// The queue holds five pages, for example 5000 entries when mc is 1000.
				iterator.SetQueueSize(mc * 5);

				gCa stateStore = (gCa)ctx.GetObject("statestore");
				goH state = new goH();
				state.G = iterator;

				// The iterator is registered under the request's iteratorid before the first page,
				// so D can remove it if pulling fails.
				stateStore.nY(item.GetAttr("iteratorid"), state);

				D(item, mc, stateStore);
			}
		}
		
		public void M(MelmeTro.RSBContext ctx, object schema, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
			// Same as D with no extra column names, so no dotted sub-column paths are added.
			D(ctx, null, schema, item, callback);
		}

		public void D(MelmeTro.RSBContext ctx, Puu<string> columnNames, object schema, MelmeTro.RSBItem item, MelmeTro.RSBCallback callback) {
			// Row format is chosen when jsonformat, upper-cased, equals "JSONROWS". There, paths
			// are not joined to the repeat element.
			bool rowsFormat = Wv.wf(item.GetAttr("jsonformat"), "JSON").ToUpper().Equals("JSONROWS");
			
			Ek cm = null;
			MelmeTro.RSBItem[] cs = null;
			
			if (schema is Ek) {
				cm = (Ek)schema;
			} else if (schema is MelmeTro.RSBItem[]) {
				cs = (MelmeTro.RSBItem[])schema;
			} else {
				throw new MelmeTro.RSBException("JSONProviderOps", "Invalid Schema Object Specified.");
			}
			
			for (int u = 0; u < item.GetAttrCount("RepeatElement"); u++) {
				string rpt = Wv.wf(item.GetAttr("RepeatElement", u), "");
				if (!Wv.gm(rpt)) {
					item.SetAttr("repeatelement", rpt, u);
				}
			}
			
			string rawpath = Wv.wf(item.GetAttr("RepeatElement", 0), "");
			bool slash = false;
			if (!rawpath.EndsWith("/")) {
				slash = true;
			}

			//GetPath
			int columns = 0;
			if (cm != null) {
				columns = cm.C();
			} else {
				columns = cs.Length;
			}
			
			PoP<string, string> hashkeys = new PoP<string, string>();
			
			for (int i = 0; i < columns; i++) {
				String xpath = (cm != null ? Wv.wf(cm.dA(i, "other:xPath"), "") : Wv.wf(cs[i].GetAttr("other:xPath"), ""));
				bool pushElementName = (cm != null ? Wv.wv(cm.dA(i, "other:pushElementName"), false) : Wv.wv(cs[i].GetAttr("other:pushElementName"), false));
				
				string qualify = "";
				if (cm != null) {
					qualify = cm.G(i);
				} else {
					qualify = cs[i].GetAttr("columnname");
					if (qualify == null) {
						qualify = cs[i].GetAttr("info:name");
					}
				}

				bool currency = false;
				// Check whether the column is a currency column.
				if (cm != null) {
					// Type code 7 marks a currency column in both schema forms. An item array
					// column without datatypename is read as "varchar".
					currency = (cm.J(qualify) == 7);
				} else {
					string typename = cs[i].GetAttr("datatypename");
					int type = grl.wX(Wv.wf(typename, "varchar"));
					currency = (type == 7);
				}
				
				if (currency) {
					item.SetAttr("currencyname#", qualify);
				}

				if (rowsFormat) {
					if (Wv.gm(xpath)) {
						xpath = qualify;
					}
				} else if (xpath.Length > 0) {
					int itembcat = xpath.IndexOf('{');
					int iecat = xpath.IndexOf('}');
					if (itembcat == 0 && itembcat < iecat) {
						//{ValueName}
						//{ValueName}/relativepath
						string placeholder = xpath.Substring(itembcat + 1, iecat - itembcat - 1);
						string placevalue = item.GetAttr(placeholder);
						if (!Wv.gm(placevalue)) {
							if (iecat != xpath.Length - 1) {
								xpath = placevalue + xpath.Substring(iecat + 1);
							} else {
								xpath = placevalue;
								if (!xpath.EndsWith("/")) {
									xpath += "/";
								}
								xpath += qualify;
							}
						}
					} else {
						// Propagate the RepeatElement to the XPath if not specified otherwise.
						if (!xpath.StartsWith("/")) {
							xpath = rawpath + (slash == true ? "/" : "") + xpath;
						}
					}
				} else {
					// remap XPath from RepeatElement
					xpath = rawpath + (slash == true ? "/" : "") + qualify;
				}

				if (pushElementName) {
					// Push-element columns go to their own attribute pair and are left out of
					// hashkeys, so they get no elementmap or rowcolumnmap entry.
					item.SetAttr("repeatnameelementmappath#", xpath);
					item.SetAttr("repeatnameelementmapname#", qualify.ToLower());
				} else {
					hashkeys.Rf(qualify.ToLower(), xpath);
				}
				if (columnNames != null) {
					foreach (string fq in columnNames) {
						// Requested names such as "tags.0.name" extend column "tags". Numeric
						// segments accepted by Wv.aS become indexes and others become steps, so
						// "$.items/tags" becomes "$.items/tags[0]/name". The prefix test is
						// case-sensitive.
						if (fq.StartsWith(qualify + ".") && !hashkeys.ContainsKey(fq)) {
							string xp = xpath;
							string[] eh = Wv.IU(fq, true, ".");
							for(int z = 1; z < eh.Length; z++) {
								if (Wv.aS(eh[z])) {
									xp = xp + "[" + eh[z] + "]";
								} else {
									xp = xp + "/" + eh[z];
								}
							}
							hashkeys.Rf(fq.ToLower(), xp);
						}
					}
				}
			}

			{
				Puz it = hashkeys.G();
				while(it.fu()) {
					string key = (string)it.iZ();
					if (rowsFormat) {
						// In row format the mappings go to the inputItem copy made in Init, not to
						// the request item.
						inputItem.SetAttr("rowcolumnmapname#", hashkeys.H(key));
						inputItem.SetAttr("rowcolumnmapalias#", key);
					} else {
						item.SetAttr("elementmappath#", hashkeys.H(key));
						item.SetAttr("elementmapname#", key);
					}
				}
			}
		
			if (cm != null) {
				Qku.H(query, cm, item);
				if (useIterator) {
					if (queryHelper == null) {
						queryHelper = new QyQ(item, query);
					}
					
					if (rowsFormat) {
						// Row format passes inputItem as well, because that is where its column
						// mappings were written.
						queryHelper.dh(item, ctx, rowsFormat, inputItem);
					} else {
						queryHelper.SK(item, ctx, rowsFormat);
					}
				}
			}

			if (!useIterator) {
				ctx.Call(new rPr(), item, callback);
			} else {
				rPr m = new rPr();
				int mc = Wv.wH(item.GetAttr("pagesize"), 1000);
				iterator = ctx.Iterate(m, item);
				iterator.SetOverflowPolicy(1);
				iterator.SetQueueSize(mc * 5);
				iterator.SetTimeout(connection.dn("timeout", 60));
				gCa stateStore = (gCa)ctx.GetObject("statestore");
				goH state = new goH();
				state.G = iterator;
				// The rPr instance is also saved under "getop", which D removes along with the
				// iterator on failure.
				Qyk getOp = new Qyk(m);
				
				stateStore.nY(item.GetAttr("iteratorid"), state);
				stateStore.nY("getop", getOp);
				
				D(item, mc, stateStore);
			}
		}
		
		public int H(MelmeTro.RSBItem item, int maxRows) {
			// Passes no state store, so a failure here leaves the state store entries in place.
			int result = D(item, maxRows, null);
			return result;
		}

		/// <summary>
		/// Pushes rows into the shared context until maxRows rows have been pushed or the iterator
		/// finishes, and returns the count. HasNext gets -1 at the start of each round and 0 once a
		/// row has been pushed in it. After each round it sleeps 1 ms. Because the count is checked
		/// after the push, a maxRows of zero or less still pushes up to one row.
		/// </summary>
		public int D(MelmeTro.RSBItem item, int maxRows, gCa stateStore) {
			int c = 0;
			bool fp = true;
			try {
				do {
					while (iterator.HasNext(fp ? -1 : 0)) {
						c++;
						iterator.Push(context);
						fp = false;
		
						if (c >= maxRows || iterator.IsFinished()) break;
					}
		
					System.Threading.Thread.Sleep(1);
		
					if (c >= maxRows || iterator.IsFinished()) break;
		
					fp = true;
				} while (true);
			} catch (MelmeTro.RSBException) {
				string s = item.GetAttr("iteratorid");
				if (stateStore != null && !Wv.gm(s)) {
					stateStore.Xc(s);
					stateStore.Xc("getop");
				}
				throw;
			}
			
			return c;
		}
		
		public void O() {
			try {
				tg cc = connection.Rl();
				cc.rh(errorInfoTable);
			} catch (Exception cm) {
				// Any failure is rethrown as an RSBException that keeps only the message.
				throw new MelmeTro.RSBException("", cm.Message);
			}
		}
		
		public void oq(rPr fp) {
			try {
				// The table is emptied first, so an empty or null result leaves ErrorInfo with no
				// rows.
				O();

				if (fp == null || fp.s() == null || fp.s().Pj() == 0) {
					return;
				}
				
				tg cc = connection.Rl();
				
				// Two text columns of size 2000, URI and Description, are passed to b before rows
				// are added.
				gnx[] cs = new gnx[2];
				cs[0] = new gnx("URI", 16, 2000);
				cs[1] = new gnx("Description", 16, 2000);
				cc.b(errorInfoTable, cs);
				
				for (int u = 0; u < fp.s().Pj(); u++) {
					Pun cstup = new Pun();
					cstup.Add(fp.s().wj(u));
					// N() is read at the same index as s(), so it must hold at least as many
					// entries.
					cstup.Add(fp.N().wj(u));
					cc.r(errorInfoTable, cstup);
				}

			} catch (Exception cm) {
				// This also re-wraps an RSBException thrown by O, again keeping only its message.
				throw new MelmeTro.RSBException("", cm.Message);
			}
		}
	}
}
